/*
 * Pairs the text shown in a list or combo box with a separate value; ToString returns the text, so
 * bound controls display it.
 */
using System.Runtime.InteropServices;

namespace GuiControls.Classes
{
    [ComVisible(false)]
    public class ComboItem
    {
        public ComboItem(string itemtext, string itemvalue)
        {
            ItemText = itemtext;
            ItemValue = itemvalue;
        }

        public override string ToString()
        {
            return ItemText;
        }

        // Properties

        public string ItemText { get; }

        public string ItemValue { get; }
    }
}
