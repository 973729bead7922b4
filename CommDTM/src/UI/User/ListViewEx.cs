using System;
using System.Drawing;
using System.Windows.Forms;
using CommDTM.UI.Display;

namespace CommDTM.UI.User
{
    /// <summary>
    /// A details list view whose cells can be edited in place: a click (or double click) on a cell
    /// raises SubItemClicked, StartEditing lays an editor control over that cell, and Enter or
    /// leaving the editor writes its text into the cell and raises SubItemEndEditing. Escape
    /// restores the cell's text before SubItemEndEditing is raised.
    /// </summary>
    public class ListViewEx : ListView
    {
        private Control editor;
        private ListViewItem editItem;
        private int editSubItem;
        private string editOriginalText;

        public event SubItemEventHandler SubItemClicked;

        public event SubItemEndEditingEventHandler SubItemEndEditing;

        /// <summary>
        /// True: a double click starts editing; false: a single click does.
        /// </summary>
        public bool DoubleClickActivation { get; set; }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!DoubleClickActivation)
            {
                RaiseSubItemClicked(e.Location);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (DoubleClickActivation)
            {
                RaiseSubItemClicked(e.Location);
            }
        }

        private void RaiseSubItemClicked(Point location)
        {
            ListViewHitTestInfo hit = HitTest(location);
            if (hit.Item != null && hit.SubItem != null)
            {
                SubItemClicked?.Invoke(this, new SubItemEventArgs(hit.Item, hit.Item.SubItems.IndexOf(hit.SubItem)));
            }
        }

        /// <summary>
        /// Shows the editor over the given cell with the cell's text and gives it the focus.
        /// </summary>
        public void StartEditing(Control editor, ListViewItem item, int subItem)
        {
            EndEditing(true);

            item.EnsureVisible();
            Rectangle bounds = item.SubItems[subItem].Bounds;
            if (subItem == 0)
            {
                // The first sub item's bounds span the whole row.
                bounds.Width = Columns[0].Width;
            }
            bounds.Intersect(ClientRectangle);

            Control parent = editor.Parent ?? this;
            Point location = parent.PointToClient(PointToScreen(bounds.Location));
            editor.Bounds = new Rectangle(location, bounds.Size);
            editor.Text = item.SubItems[subItem].Text;

            this.editor = editor;
            editItem = item;
            editSubItem = subItem;
            editOriginalText = editor.Text;

            editor.Leave += Editor_Leave;
            editor.KeyPress += Editor_KeyPress;
            editor.Visible = true;
            editor.BringToFront();
            editor.Focus();
        }

        private void Editor_Leave(object sender, EventArgs e)
        {
            EndEditing(true);
        }

        private void Editor_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter || e.KeyChar == (char)Keys.Escape)
            {
                e.Handled = true;
                EndEditing(e.KeyChar == (char)Keys.Enter);
            }
        }

        /// <summary>
        /// Ends a running edit: the cell takes the editor's text, or keeps its former text when
        /// the edit is not accepted.
        /// </summary>
        public void EndEditing(bool acceptChanges)
        {
            if (editor == null)
            {
                return;
            }

            Control endedEditor = editor;
            ListViewItem item = editItem;
            editor = null;
            editItem = null;

            endedEditor.Leave -= Editor_Leave;
            endedEditor.KeyPress -= Editor_KeyPress;
            endedEditor.Visible = false;

            item.SubItems[editSubItem].Text = acceptChanges ? endedEditor.Text : editOriginalText;
            SubItemEndEditing?.Invoke(this, new SubItemEndEditingEventArgs(item, editSubItem));
        }
    }
}
