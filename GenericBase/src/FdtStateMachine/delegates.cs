/*
 * Declares void callback signatures for ActiveX open or close (with function id, instance id and
 * instance count) and for communication, FDT state, language and online changes.
 */
using GenericBase.BaseClasses;

namespace GenericBase.FdtStateMachine
{
    public delegate void DelegateActiveXChange(bool bOpened, int functionId, string instanceId, int nInstances);
    public delegate void DelegateCommunicationStateChanged(bool bHasCommunication);
    public delegate void DelegateStateChanged(FDT_STATE oldState, FDT_STATE newState);
    public delegate void DelegateLanguageChanged(int iLanguageId);
    public delegate void DelegateOnlineStateChanged(bool bIsOnline);

}
