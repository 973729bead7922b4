/*
 * An async-status job that hands its result to subscribers of _EventOnAsyncResult. When the
 * container control's window exists, the result is posted to its UI thread with BeginInvoke;
 * otherwise the handlers run directly on the calling thread. Release drops the container
 * reference.
 */
using System.Windows.Forms;
using GenericSDK.ControlBase;
using GuiControls.Containers;
using GuiControls.Interfaces;

namespace GuiControls.Jobs
{
	internal class JobConnectLabelModule : CWBaseAsyncStatus
	{
		private FDTSDKGuiContainer _BaseControl = null;

		internal delegate void delOnAsyncResult(object Value, bool bSuccess);
		internal event delOnAsyncResult _EventOnAsyncResult;

		internal JobConnectLabelModule(FDTSDKGuiContainer baseControl)
			: base(0, null)
		{
			_BaseControl = baseControl;
		}

		public override void Release()
		{
			_BaseControl = null;
			base.Release();
		}

		protected override void OnAsyncResult(int AsyncObjectID, object Value, bool bSuccess)
		{
			if (_EventOnAsyncResult != null)
			{
				bool bDone = false;
				if (_BaseControl.Created)
				{
					bDone = true;
					_BaseControl.BeginInvoke(_EventOnAsyncResult, new object[] { Value, bSuccess });
				}
				if (!bDone)
					_EventOnAsyncResult(Value, bSuccess);
			}
		}
	}
}
