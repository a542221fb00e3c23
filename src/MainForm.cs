/*
 * Hosts the disk tree, the partition list and the detail labels, and hands them to an Initiate
 * built once the controls exist. Initiate fills the tree on load and fills the list on each tree
 * selection. The form itself keeps only the list's sort state, which a new selection resets, and
 * lets a left drag anywhere on its surface move the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsInitiate
{
    /// <summary>
    /// The main window: the disk tree, the partition list and the detail labels, which Initiate
    /// fills.
    /// </summary>
    public class MainForm : Form
    {
        private TreeView mTree;
        private ListView driveList;
        private ImageList imageList;
        private Label tSpdn;
        private Label tSc;
        private Label tSh;
        private Label tSspt;
        private Label tSbps;
        private Label tSds;
        private Label tPdn;
        private Label tC;
        private Label tH;
        private Label tSpt;
        private Label tBps;
        private Label tS;
        private Label tTsc;
        private readonly Initiate _initiate;
        /// <summary>
        /// One comparer serves every click, so its SOrder still holds the last direction when the
        /// next click decides whether to flip.
        /// </summary>
        private readonly ListViewItemComparer _comparer = new ListViewItemComparer();
        /// <summary>
        /// -1 names no column, so the first click on any column sorts ascending.
        /// </summary>
        private int _sortColumn = -1;

        public MainForm()
        {
            // This must run first, because the controls it creates are what Initiate receives.
            InitializeComponent();
            _initiate = new Initiate(ref mTree, ref driveList, ref tSpdn, ref tSc, ref tSh, ref tSspt, ref tSbps, ref tSds,
                                     ref tPdn, ref tC, ref tH, ref tSpt, ref tBps, tS, tTsc);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Labels 0 to 5 stack at x 284 and the rest at x 500, 22 pixels apart; tTsc, at index 12,
        /// lands at (500, 416).
        /// </summary>
        private void InitializeComponent()
        {
            mTree = new TreeView();
            driveList = new ListView();
            imageList = new ImageList();
            tSpdn = new Label();
            tSc = new Label();
            tSh = new Label();
            tSspt = new Label();
            tSbps = new Label();
            tSds = new Label();
            tPdn = new Label();
            tC = new Label();
            tH = new Label();
            tSpt = new Label();
            tBps = new Label();
            tS = new Label();
            tTsc = new Label();
            SuspendLayout();
            // 
            // imageList: blank placeholders; 1 is the partition image, Icons the drive images.
            // 
            for (int i = 0; i < 4; i++)
                imageList.Images.Add(new Bitmap(16, 16));
            // 
            // mTree
            // 
            mTree.Name = "mTree";
            mTree.ImageList = imageList;
            mTree.Location = new Point(12, 12);
            mTree.Size = new Size(260, 420);
            mTree.Nodes.Add("Computer");
            mTree.AfterSelect += MTreeAfterSelect;
            // 
            // driveList
            // 
            driveList.Name = "driveList";
            driveList.View = View.Details;
            driveList.SmallImageList = imageList;
            driveList.Location = new Point(284, 12);
            driveList.Size = new Size(640, 260);
            driveList.ColumnClick += DriveListColumnClick;
            // 
            // detail labels: captions on the left, values on the right
            // 
            Label[] labels = { tSpdn, tSc, tSh, tSspt, tSbps, tSds, tPdn, tC, tH, tSpt, tBps, tS, tTsc };
            string[] names = { "tSpdn", "tSc", "tSh", "tSspt", "tSbps", "tSds", "tPdn", "tC", "tH", "tSpt", "tBps", "tS", "tTsc" };
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].Name = names[i];
                labels[i].Location = i < 6 ? new Point(284, 284 + 22 * i) : new Point(500, 284 + 22 * (i - 6));
                labels[i].Size = new Size(200, 20);
            }
            // 
            // MainForm
            // 
            ClientSize = new Size(936, 444);
            Controls.Add(mTree);
            Controls.Add(driveList);
            Controls.AddRange(labels);
            Name = "MainForm";
            Text = "Security";
            Load += MainFormLoad;
            MouseDown += MainFormMouseDown;
            ResumeLayout(false);
        }

        #endregion

        private void MainFormLoad(object sender, EventArgs e)
        {
            _initiate.FillTree(ref mTree);
        }

        /// <summary>
        /// A new selection lists new rows, unsorted.
        /// </summary>
        private void MTreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            driveList.ListViewItemSorter = null;
            _sortColumn = -1;
            _initiate.DriveTreeAfterSelect(e);
        }

        /// <summary>
        /// Sorts on the clicked column, numerically for the sector columns; the same column again
        /// flips the order.
        /// </summary>
        private void DriveListColumnClick(object sender, ColumnClickEventArgs e)
        {
            string header = driveList.Columns[e.Column].Text;
            // A click on the same column while ascending flips to descending; anything else,
            // including a third click, returns to ascending.
            _comparer.SOrder = e.Column == _sortColumn && _comparer.SOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            _comparer.Column = _sortColumn = e.Column;
            _comparer.ColumnDataType = header == "Start Sector" || header == "Sector Count" ? "Numeric" : "Text";
            driveList.ListViewItemSorter = _comparer;
            driveList.Sort();
        }

        /// <summary>
        /// A left-button drag on the window's surface moves the window as if on its caption.
        /// </summary>
        private void MainFormMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            Initiate.ReleaseCapture();
            Initiate.SendMessage(Handle, Initiate.WmNclbuttondown, Initiate.HtCaption, 0);
        }
    }
}
