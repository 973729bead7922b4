using System;
using System.Linq;
using System.Runtime.InteropServices;
using SDKTYPELIBLib;

namespace GenericSDK.ModuleBase
{
    /// <summary>
    /// This callback interface provides the capability to receive
    /// standard observers from tools coming from the SDK Manager.
    /// It is used in the Class Framework especially by the observer
    /// classes.
    /// </summary>
    [ComVisible(false)]
    public interface IXPObserverCallback
    {
        /// <summary>
        /// Called when an observer updates it's value.
        /// </summary>
        /// <param name="iVariable">Index of the observer.</param>
        /// <param name="enObserver">Observer type.</param>
        /// <param name="newValue">Value of the observer.</param>
        void OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);
    }
}
