/*
 * Declares writing a new variable value for an access type and display name, with an optional
 * async status, plus a callback for change notifications.
 */
using SDKTYPELIBLib;
using System.Runtime.InteropServices;

namespace GuiControls.Interfaces
{
    [ComVisible(false)]
    public interface IBaseVariableWriter
    {
        bool WriteVariable(enumSDKAccessType accesstype, string displayname, string variablename, object newvalue);
        bool WriteVariable(enumSDKAccessType accesstype, string displayname, string variablename, object newvalue, ISDKAsyncStatus status);
        void OnChanged(object sender, bool changed);
    }
}
