/*
 * Declares what a display host offers to controls: switching displays, writing and validating
 * values, access type and default write-mode settings, job and method control, tooltips and error
 * messages.
 */
using JobManagement;
using SDKTYPELIBLib;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GuiControls.Interfaces
{
    [ComVisible(false)]
    public interface IBaseDisplayManager
    {
        bool ShowDisplay(string displayname);
        string ActiveDisplay { get; }

        bool WriteValues();
        bool ValidateValues(string errorvariable);
        enumSDKAccessType AccessType { get; set; }

        string WriteMenuName { get; }
        void SetWriteMenu(string menuname);

        JobManager JobManager { get; }
        bool CloseUI();
        bool StartMethod(string method);
        bool DiscardUnsavedChanges();
        /// <summary>
        /// Returns success as a bool and passes the value read back through the ref argument.
        /// </summary>
        bool GetCurrentValue(string variablename, ref object value);
        enumWriteValueMode DefaultWriteValueMode { get; set; }
        void SetTooltip(Control control, string text);
        string KeyEnterTooltip { get; }
        ToolTip ToolTip { get; }
        void ShowErrorMessage(string text);
    }
}
