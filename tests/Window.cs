/*
 * Wraps a shown MainForm for tests and looks up its controls by name. After each change it pumps
 * the message queue so the form's event handlers run before any assertion reads the controls.
 * Disposing the wrapper disposes the form.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace WindowsInitiate.Tests
{
    /// <summary>
    /// The main window as the program builds it, shown, with its named controls at hand.
    /// </summary>
    public sealed class Window : IDisposable
    {
        public readonly MainForm Form = new MainForm();

        public Window()
        {
            Form.Show();
            // DoEvents lets the messages raised by showing the form be handled before the caller
            // reads any control.
            Application.DoEvents();
        }

        public TreeView Tree { get { return (TreeView)Form.Controls["mTree"]; } }

        public ListView List { get { return (ListView)Form.Controls["driveList"]; } }

        /// <summary>
        /// The tree has a single top node, and its children are the disks.
        /// </summary>
        public TreeNode Root { get { return Tree.Nodes[0]; } }

        public string Label(string name)
        {
            return Form.Controls[name].Text;
        }

        public string[] Column(int column)
        {
            return List.Items.Cast<ListViewItem>().Select(item => item.SubItems[column].Text).ToArray();
        }

        public void Select(TreeNode node)
        {
            Tree.SelectedNode = node;
            Application.DoEvents();
        }

        public void ClickColumn(int column)
        {
            // OnColumnClick is protected, so reflection is used to raise the ColumnClick event as
            // a header click would.
            typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(List, new object[] { new ColumnClickEventArgs(column) });
        }

        public void Dispose()
        {
            Form.Dispose();
        }
    }
}
