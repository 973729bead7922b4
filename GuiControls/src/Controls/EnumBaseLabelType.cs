/*
 * Declares five label type choices, from plain label to value, unit and text forms.
 */
namespace GuiControls.Controls
{
    public enum EnumBaseLabelType
    {
        Label,
        Value,
        Unit,
        ValueEnum,
        ValueText
    }
}
