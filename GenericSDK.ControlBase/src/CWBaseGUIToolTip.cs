/*
 * Shows a native Win32 tooltip over a WinForms control, with its text supplied by a label module
 * observation. Initialize, reached through IXPComponent, attaches a callback wrapper and starts
 * observing the tooltip variable. Update stores the text, and each ActivateToolTip call rebuilds
 * the tooltip window from it. A registry flag, read once and then cached, can append the label's
 * variable name. OnLanguageIDChange restarts the observation, and Release detaches from the module
 * and destroys the window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using API = GenericSDK.ControlBase.CWWinAPI;

namespace GenericSDK.ControlBase
{
	public class CWBaseGUIToolTip : NativeWindow, IXPComponent, SDKTYPELIBLib.ISDKLabelModuleCB
	{
		#region Types and constants
		/// <summary>
		/// VAR_TOOLTIP is the cookie passed when observation starts and matched again in Update.
		/// </summary>
		private enum OBSERVER
		{
			VAR_TOOLTIP,
			_MAX_,
		}

		private const string _cRegistryKeyForShowVariableName = @"SOFTWARE\DDConverter\EDD";
		private const string _cRegistryItemForShowVariableName = "ShowVariableName";

		/// <summary>
		/// Sent with TTM_SETMAXTIPWIDTH, so longer text wraps at 270 pixels.
		/// </summary>
		private const int _ciMaxTTTLength = 270;

		#endregion

		#region Members
		private bool _bRequestToShowVariableNameInToolTip;
		private bool _bRequestToShowVariableNameInToolTipSet;
		private SDKTYPELIBLib.ISDKManager _SDKManager;
		private SDKTYPELIBLib.ISDKLabelModule _SDKLabelModule;
		private string _strToolTipText;
		readonly private string _strVariableNameForLabel;
		readonly private string _strVariableNameForToolTip;
		private CSDKLabelModuleCBWrapper _SDKLabelModuleCBWrapper;

		private int _iLabelModuleHandle = (-1);
		private string _strCurrentLanguage = "";
		private int _iAttachToolTipHandle = (-1);
		#endregion
		public CWBaseGUIToolTip(CWBaseSDKControl ParentControl,
			string strVariableNameForLabel, string strVariableNameForToolTip)
		{
			_strVariableNameForLabel = strVariableNameForLabel;
			_strVariableNameForToolTip = strVariableNameForToolTip;
			_SDKLabelModuleCBWrapper = new CSDKLabelModuleCBWrapper(ParentControl, this);
		}
		#region Public Methods
		/// <summary>
		/// The first call reads ShowVariableName under the HKLM key, and any non-zero value means
		/// true. The finally block caches the result even when reading throws, so a missing key
		/// gives false for the object's whole lifetime.
		/// </summary>
		public bool ShowVariableNameInToolTip()
		{
			bool bShowVariableNameInToolTip = false;
			if (_bRequestToShowVariableNameInToolTipSet)
			{
				return _bRequestToShowVariableNameInToolTip;
			}
			try
			{
				try
				{
					object oRequest;
					RegistryKey rkRequest;
					rkRequest = Registry.LocalMachine.OpenSubKey(_cRegistryKeyForShowVariableName);
					oRequest = rkRequest.GetValue(_cRegistryItemForShowVariableName);
					if ((oRequest != null) && (Convert.ToInt32(oRequest) != 0))
					{
						bShowVariableNameInToolTip = true;
					}
				}
				catch (Exception ex)
				{
					CWLog.Log(string.Format("exception: {0}", ex.ToString()));
				}

			}
			finally
			{
				_bRequestToShowVariableNameInToolTipSet = true;
				_bRequestToShowVariableNameInToolTip = bShowVariableNameInToolTip;

			}
			return bShowVariableNameInToolTip;
		}

		/// <summary>
		/// With text "Max pressure" and the flag set, the result is that text, a blank line, then
		/// "Variable: " and the label variable; with empty text only the variable line remains.
		/// </summary>
		private string CompleteToolTipText()
		{
			string strToolTipText = (_strToolTipText != null) ? _strToolTipText : (string.Empty);
			if (ShowVariableNameInToolTip())
			{
				if (strToolTipText != "")
					strToolTipText += "\n\n";
				strToolTipText += "Variable: " + this._strVariableNameForLabel;
			}
			return strToolTipText;
		}
		/// <summary>
		/// Any existing tooltip window is destroyed first, so hiding needs only bShow false and
		/// showing always starts fresh. Empty text creates no window and returns false.
		/// </summary>
		public bool ActivateToolTip(Control ctrlParent, bool bShow)
		{
			bool bActivateSuccessful = false;

			try
			{
				// Destroy an old tooltip
				DestroyHandle();

				if (bShow)
				{
					// Create a new tooltip
					string strToolTipText = CompleteToolTipText();
					if (strToolTipText != string.Empty)
					{
						// The popup is owned by ctrlParent. TTS_NOPREFIX keeps ampersands literal,
						// and TTS_ALWAYSTIP shows the tip even when the form is inactive.
						var cp = new CreateParams
						{
							ClassName = "tooltips_class32",
							Style = (unchecked((int)API.WS_POPUP) | API.TTS_NOPREFIX | API.TTS_ALWAYSTIP),
							Parent = ctrlParent.Handle
						};
						CreateHandle(cp);
						API.SetWindowPos(this.Handle, API.HWND_TOPMOST, 0, 0, 0, 0, (uint)(API.SETWINDOWPOSFLAGS.SWP_NOSIZE | API.SETWINDOWPOSFLAGS.SWP_NOMOVE | API.SETWINDOWPOSFLAGS.SWP_NOACTIVATE));

						// Create the toolinfo structure
						API.TOOLINFO ti;
						ti = new API.TOOLINFO();
						ti.cbSize = Marshal.SizeOf(ti);
						// TTF_SUBCLASS lets the tooltip watch the control's mouse messages itself.
						// The tool rectangle is the control's whole client area.
						ti.uFlags = API.TTF_SUBCLASS | API.TTF_TRANSPARENT;
						ti.hwnd = ctrlParent.Handle;
						ti.lpszText = strToolTipText;
						API.GetClientRect(ctrlParent.Handle, ref ti.rect);

						// Setup the tooltip
						IntPtr pTOOLINFO = Marshal.AllocHGlobal(Marshal.SizeOf(ti));
						Marshal.StructureToPtr(ti, pTOOLINFO, false);
						API.SendMessage(this.Handle, API.TTM_ADDTOOL, 0, pTOOLINFO);
						ti = (API.TOOLINFO)Marshal.PtrToStructure(pTOOLINFO, typeof(API.TOOLINFO));
						API.SendMessage(this.Handle, API.TTM_SETMAXTIPWIDTH, 0, new IntPtr(_ciMaxTTTLength));
						API.SendMessage(this.Handle, API.TTM_TRACKACTIVATE, 1, pTOOLINFO);
						Marshal.FreeHGlobal(pTOOLINFO);

						bActivateSuccessful = true;
					}
				}
				else
				{
					// Destroying is all required
					bActivateSuccessful = true;
				}
			}
			catch (Exception ex)
			{
				CWLog.Log(string.Format("exception: {0}", ex.ToString()));
			}

			return bActivateSuccessful;
		}
		#endregion
		#region IXPComponent Members

		/// <summary>
		/// An exception is logged and gives false, but the object does not release itself.
		/// </summary>
		bool IXPComponent.Initialize(IXPComponentManager pComponentManager,
			SDKTYPELIBLib.ISDKManager pManager, SDKTYPELIBLib.ISDKLabelModule pLabelModule,
			string strCurrentLanguage)
		{
			bool bInitializationSuccessful = false;
			try
			{
				_SDKManager = pManager;
				_strCurrentLanguage = strCurrentLanguage;

				_SDKLabelModule = pLabelModule;
				if (_SDKLabelModule != null)
				{
					_iLabelModuleHandle = _SDKLabelModule.Attach(_SDKLabelModuleCBWrapper, "CWBaseGUILinkLabel");
				}

				StartLabelObservation();

				bInitializationSuccessful = true;
			}
			catch (Exception ex)
			{
				CWLog.Log(string.Format("exception: {0}", ex.ToString()));
			}
			return bInitializationSuccessful;
		}
		void IXPComponent.Release()
		{
			((SDKTYPELIBLib.ISDKLabelModuleCB)this).ReleaseLabelModule();

			if (_SDKLabelModuleCBWrapper != null)
			{
				_SDKLabelModuleCBWrapper.Dispose();
				_SDKLabelModuleCBWrapper = null;
			}

			DestroyHandle();

			_SDKManager = null;
		}

		void IXPComponent.OnLanguageIDChange(string strLangID)
		{
			StopLabelObservation();
			_strCurrentLanguage = strLangID;
			StartLabelObservation();
		}
		#endregion

		#region ISDKLabelModuleCB Members
		/// <summary>
		/// Observation is stopped and Detach is called only when a valid attach handle exists; the
		/// module reference is dropped in either case.
		/// </summary>
		void SDKTYPELIBLib.ISDKLabelModuleCB.ReleaseLabelModule()
		{
			if ((_SDKLabelModule != null) && _iLabelModuleHandle >= 0)
			{
				StopLabelObservation();
				_SDKLabelModule.Detach(_iLabelModuleHandle);
				_iLabelModuleHandle = (-1);
			}
			_SDKLabelModule = null;
		}
		/// <summary>
		/// Only the VAR_TOOLTIP cookie is handled, and null text is stored as empty. New text
		/// appears on the next ActivateToolTip.
		/// </summary>
		void SDKTYPELIBLib.ISDKLabelModuleCB.Update(int hHandle, string strCurrentLabel)
		{
			try
			{
				switch ((OBSERVER)hHandle)
				{
					case (OBSERVER.VAR_TOOLTIP):
						_strToolTipText = (strCurrentLabel != null) ? strCurrentLabel : (string.Empty);
						break;

					default:
						break;
				}

			}
			catch (Exception ex)
			{
				CWLog.Log(string.Format("exception: {0}", ex.ToString()));
			}

		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Needs both a module and a non-negative attach handle, so nothing is observed if Attach
		/// never ran.
		/// </summary>
		private void StartLabelObservation()
		{
			if (_SDKLabelModule != null && _iLabelModuleHandle >= 0)
			{
				_SDKLabelModule.StartTooltipObservation(
						_iLabelModuleHandle,
						SDKTYPELIBLib.enumSDKAccessType.SDK_ACCESS_PUBLIC,
						_strVariableNameForToolTip,
						_strCurrentLanguage,
						"GLOBAL",
						(int)OBSERVER.VAR_TOOLTIP,
						out _iAttachToolTipHandle);
			}
		}
		private void StopLabelObservation()
		{
			if (_SDKLabelModule != null && _iLabelModuleHandle >= 0)
			{
				if (_iAttachToolTipHandle >= 0)
				{
					_SDKLabelModule.StopObservation(_iAttachToolTipHandle);
					_iAttachToolTipHandle = (-1);
				}
			}
		}
		#endregion
	}
}
