using System;
using System.Windows.Forms;

namespace CommDTM.UI.Display
{
    /// <summary>
    /// Names one cell of a list view: the row and the index of its sub item.
    /// </summary>
    public class SubItemEventArgs : EventArgs
    {
        public SubItemEventArgs(ListViewItem item, int subItem)
        {
            Item = item;
            SubItem = subItem;
        }

        public ListViewItem Item { get; }

        public int SubItem { get; }
    }

    /// <summary>
    /// Raised when an in-place edit ends; the cell already holds the text the user left in it.
    /// </summary>
    public class SubItemEndEditingEventArgs : SubItemEventArgs
    {
        public SubItemEndEditingEventArgs(ListViewItem item, int subItem) : base(item, subItem)
        {
        }
    }
}
