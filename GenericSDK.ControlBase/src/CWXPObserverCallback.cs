/*
 * Receives observer updates for a CWBaseSDKControl and routes current-value changes to it. The
 * variable index picks the target: USER_LEVEL (0) converts the value to an int and passes it on as
 * a user level, and DATA_SET_LOCK (1) passes the int to the data-set-lock handler. Other attribute
 * types are only logged, and other indexes are ignored.
 */
using System;

using SDKTYPELIBLib;

namespace GenericSDK.ControlBase
{
     internal class CWXPObserverCallback : IXPObserverCallback
     {
          internal enum enHandles {USER_LEVEL, DATA_SET_LOCK};
          internal const string _cstrUserLevel      = "__DDC__FDTUserLevel";
          internal const string _cstrDataSetLock    = "__DDC__DATASETLOCKSTATE";

          #region General Methods
          private readonly CWBaseSDKControl _Parent;
          internal CWXPObserverCallback(CWBaseSDKControl parent)
          {
               this._Parent = parent;
          }
          #endregion

          #region Callback Methods
          public void OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
          {
               switch (enObserver)
               {
                    case enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_CURRENT_VALUE:    // Current Value
                         switch ((enHandles)iVariable)   
                         {
                              case enHandles.USER_LEVEL:
                                   // Convert.ToInt32 accepts any convertible value, such as a
                                   // boxed short or a numeric string; a value that cannot be
                                   // converted throws to the caller.
                                   this._Parent.Handle_UserLevelUpdate((CWBaseSDKControl.enUserLevel)Convert.ToInt32(newValue));
                                   break;
                              case enHandles.DATA_SET_LOCK:
                                   this._Parent.Handle_DataSetLock(Convert.ToInt32(newValue));
                                   break;
                         }
                         break;
                    default:
                         CWLog.LogDebugInfo("Unhandled case in OnUpdate");
                         break;
               }
          }
          #endregion
     }
}
