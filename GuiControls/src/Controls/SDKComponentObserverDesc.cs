using System.Runtime.InteropServices;

namespace GuiControls.Controls
{
    /// <summary>
    /// Each instance takes a fresh id from the static counter that BaseTextBox observers also draw
    /// from, so their ids do not collide.
    /// </summary>
    [ComVisible(false)]
    /// <summary>
    /// Class for single control subscription setup declaration data.
    /// </summary>
    public class SDKComponentObserverDesc
    {
        public BaseControl.OnLabelUpdateDelegate LabelObserverDlgt { get; }

        public int Id{ get; }

        public string VariableName { get; }

        public SDKComponentObserverDesc(string variablename, BaseControl.OnLabelUpdateDelegate labelobserverdlgt)
        {
            VariableName = variablename;
            Id = GetNextId();
            LabelObserverDlgt = labelobserverdlgt;
        }

        private static int IdCount = 1;

        /// <summary>
        /// Returns the current count and then increments it, starting at 1: the controls and
        /// containers take an id of 0 as "no observer".
        /// </summary>
        public static int GetNextId()
        {
            return IdCount++;
        }
    }
}
