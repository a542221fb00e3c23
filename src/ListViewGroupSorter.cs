using System.Collections;
using System.Windows.Forms;

namespace WindowsInitiate
{
    /// <summary>
    /// Orders list groups by their header text; Descending reverses the order.
    /// </summary>
    public class ListViewGroupSorter : IComparer
    {
        private readonly SortOrder _order;

        public ListViewGroupSorter(SortOrder order)
        {
            _order = order;
        }

        public int Compare(object x, object y)
        {
            int result = string.Compare(((ListViewGroup)x).Header, ((ListViewGroup)y).Header);
            return _order == SortOrder.Descending ? -result : result;
        }
    }
}
