/*
 * Orders ListView rows by the text of one column, parsed as a decimal or a date or left as a
 * string depending on ColumnDataType, and reverses the order unless SOrder is ascending. Column
 * and ColumnDataType should be set before sorting starts.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace WindowsInitiate
{
    public class ListViewItemComparer : IComparer
    {
        private int _column;
        public int Column
        {
            get
            {
                return _column;
            }
            set
            {
                _column = value;
            }
        }

        /// <summary>
        /// "Numeric" and "DateTime" select parsed comparisons; any other value, including null,
        /// compares the raw text.
        /// </summary>
        private string _columnDataType;

        public string ColumnDataType
        {
            get
            {
                return _columnDataType;
            }
            set
            {
                _columnDataType = value;
            }
        }

        private SortOrder _sortorder = SortOrder.Ascending;

        public SortOrder SOrder
        {
            get
            {
                return _sortorder;
            }
            set
            {
                _sortorder = value;
            }
        }

        /// <summary>
        /// A null item sorts before any non-null item; casting an object that is not a ListViewItem
        /// throws InvalidCastException.
        /// </summary>
        public int Compare(object x, object y)
        {
            ListViewItem itemX = (ListViewItem)x;
            ListViewItem itemY = (ListViewItem)y;
            if (itemX == null && itemY == null) return 0;
            else if (itemX == null) return -1;
            else if (itemY == null) return 1;
            int result;
            decimal dec1, dec2;
            DateTime dat1, dat2;
            string string1, string2;
            switch (_columnDataType)
            {
                case "Numeric":
                    // decimal.Parse throws a FormatException on text such as an empty cell, so
                    // every row in a Numeric column must hold a number in the current culture's
                    // format.
                    dec1 = decimal.Parse(itemX.SubItems[_column].Text);
                    dec2 = decimal.Parse(itemY.SubItems[_column].Text);
                    result = decimal.Compare(dec1, dec2);
                    break;
                case "DateTime":
                    dat1 = DateTime.Parse(itemX.SubItems[_column].Text);
                    dat2 = DateTime.Parse(itemY.SubItems[_column].Text);
                    result = DateTime.Compare(dat1, dat2);
                    break;
                default:
                    string1 = itemX.SubItems[_column].Text;
                    string2 = itemY.SubItems[_column].Text;
                    // Culture-sensitive, case-sensitive comparison of the cell text.
                    result = string.Compare(string1, string2);
                    break;
            }
            // Any order other than Ascending, including None, flips the sign, so a result of 1
            // becomes -1.
            if(_sortorder == SortOrder.Ascending) return result;
            return -result;
        }
    }
}
