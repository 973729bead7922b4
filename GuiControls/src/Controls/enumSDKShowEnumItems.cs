/*
 * Numbered choices, zero to three, for which enum items are shown.
 */
namespace GuiControls.Controls
{
    public enum enumSDKShowEnumItems
    {
        None = 0,
        ValidItems = 1,
        AllItems = 2,
        UseItemVariable = 3,
    }
}
