/*
 * Holds the setup for one control binding: a variable name fixed at construction, plus the value
 * control and label control tied to it, which stay replaceable afterwards.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GuiControls.Controls
{
    [ComVisible(false)]
    /// <summary>
    /// Class for single control setup declaration data.
    /// </summary>
    public class SDKComponentDesc
    {
        public Control ValueControl { get; set; }

        public Control LabelControl { get; set; }

        public string VariableName { get; }

        public SDKComponentDesc(string variablename, Control valuectrl, Control labelctrl)
        {
            VariableName = variablename;
            ValueControl = valuectrl;
            LabelControl = labelctrl;
        }
    }
}
