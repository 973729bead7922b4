/*
 * Forwards each asynchronous result from the status base class to _EventOnAsyncResult, queuing it
 * onto the owning SDK control's UI thread when that control's window exists and otherwise calling
 * subscribers directly on the thread that raised it.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace GenericSDK.ControlBase
{
	internal class CWAsyncConnectLabelModule : CWBaseAsyncStatus
	{
		private CWBaseSDKControl _BaseControl;

		internal CWAsyncConnectLabelModule(CWBaseSDKControl baseControl) : base(0, null)
		{
			_BaseControl = baseControl;
		}
		public override void Release()
		{
			_BaseControl = null;
			base.Release();
		}

		/// <summary>
		/// Only the value and success flag reach subscribers. BeginInvoke queues the call and
		/// returns without waiting for it.
		/// </summary>
		protected override void OnAsyncResult(int AsyncObjectID, object oValue, bool bSuccess)
		{
			if (_EventOnAsyncResult != null)
			{
				bool bBeginInvoked = false;

				ISynchronizeInvoke isyncBaseControl = _BaseControl as ISynchronizeInvoke;
				if (isyncBaseControl != null)
				{
					Control ctrlBaseControl = _BaseControl as Control;
					// BeginInvoke needs a window handle, so until the control is created the event
					// is raised synchronously on the caller's thread instead.
					if ((ctrlBaseControl != null) && (ctrlBaseControl.Created == true))
					{
						bBeginInvoked = true;
						isyncBaseControl.BeginInvoke(_EventOnAsyncResult, new object[] { oValue, bSuccess });
					}
				}
				if (!bBeginInvoked)
				{
					_EventOnAsyncResult(oValue, bSuccess);
				}
			}
		}

		#region Events
		internal delegate void delOnAsyncResult(object Value, bool bSuccess);
		internal event delOnAsyncResult _EventOnAsyncResult;
		#endregion
	}
}
