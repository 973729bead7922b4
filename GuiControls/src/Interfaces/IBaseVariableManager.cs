/*
 * Declares how a variable manager is set up with a component manager, a display manager and a
 * writer, how it is locked and unlocked, and how it is told of connection status changes.
 */
using GenericSDK.ControlBase;
using SDKTYPELIBLib;
using System.Runtime.InteropServices;

namespace GuiControls.Interfaces
{
    [ComVisible(false)]
    public interface IBaseVariableManager
    {
        void InitializeControl(IXPComponentManager componentmanager, IBaseDisplayManager displaymanager, IBaseVariableWriter variablewriter);

        void Lock();
        void Unlock();

        void OnConnectionStatusChange(enumSDKConnectionState iStatus);
    }
}
