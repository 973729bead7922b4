/*
 * Binds a WinForms LinkLabel to an SDK label module so that its text, help file and help topic
 * follow the current language. Initialize attaches a callback wrapper to the module, hooks hover,
 * leave and click on the label, sets the menu font, creates and registers a tooltip component, and
 * starts the observations. The module then calls Update with each observed string. Hovering shows
 * the tooltip, and clicking builds a help command line from init parameters, the data path and the
 * stored file and topic, then starts it as a process. OnLanguageIDChange restarts the
 * observations, and Release undoes what Initialize set up.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using API = GenericSDK.ControlBase.CWWinAPI;

namespace GenericSDK.ControlBase
{
	public class CWBaseGUILinkLabel : IXPComponent, SDKTYPELIBLib.ISDKLabelModuleCB
	{
		#region Types and constants
		/// <summary>
		/// These values are passed as the cookie when an observation starts and come back as
		/// hHandle in Update, which is how the three strings are told apart; the Tooltip entry
		/// carries the text shown in the link.
		/// </summary>
		private enum enumLabelModuleObserver
		{
			Tooltip = 0,
			HelpFile,
			HelpTopic
		}

		/// <summary>
		/// Marks a handle that was never obtained or has been released; StopLabelObservation stops
		/// only observers whose handle differs from it.
		/// </summary>
		private const int _ciInvalidHandler = -1;

		public const string _cstrInitStringKeyHelpApplication = "HelpApplication";
		public const string _cstrInitStringKeyHelpParameter = "HelpParameter";

		public const string _cstrInitStringPatternHelpApplication = "[HELPAPPLICATION]";
		public const string _cstrInitStringPatternHelpFilePathName = "[HELPFILEPATHNAME]";
		public const string _cstrInitStringPatternHelpMenuId = "[HELPMENUID]";
		public const string _cstrInitStringPatternHelpTopic = "[HELPTOPIC]";

		public const string _cstrDefaultHelpApplication = "IExplore.exe";
		public const string _strDefaultHelpMenuId = "/Dummy";

		public const string _cstrAnchorsValueID = "EQTOID";
		public const string _cstrAnchorsValueTopic = "EQTOHELPTOPIC";
		public const string _cstrDefaultTopicSeparator = "#";

		private const string _cstrHelpParameterSeparator = "\\";

		public const string _cstrGlobalScope = "GLOBAL";
		private const string _cstrComponentIdToolTip = (nameof(CWBaseGUIToolTip));
		private const string _cstrComponentIdLinkLabel = (nameof(CWBaseGUILinkLabel));
		/// <summary>
		/// Removes a trailing underscore-plus-digits suffix and any trailing whitespace from the
		/// help topic, so "Pressure_12 " becomes the anchor "Pressure".
		/// </summary>
		private const string _cstrRegExpression1 = "^(.*)_\\d+\\s*$";
		private const string _cstrRegExpression2 = "$1";
		#endregion
		#region Members
		private CWBaseSDKControl _ParentControl;

		private SDKTYPELIBLib.ISDKManager _SDKManager;
		private SDKTYPELIBLib.ISDKLabelModule _SDKLabelModule;
		private IXPComponentManager _ComponentManager;
		readonly private string _strVariableNameForToolTip;

		private CWBaseGUIToolTip _ctrlToolTip;
		private LinkLabel _ctrlLinkLabel;
		private CSDKLabelModuleCBWrapper _SDKLabelModuleCBWrapper;

		private object _oSyncAccess;
		private int _iLabelModuleHandle = (_ciInvalidHandler);
		private string _strCurrentLanguage = string.Empty;

		private int _iTooltipObserverHandle = _ciInvalidHandler;
		private int _iHelpFileObserverHandle = _ciInvalidHandler;
		private int _iHelpTopicObserverHandle = _ciInvalidHandler;
		/// <summary>
		/// Set by Update, or reset by StartLabelObservation when the module lacks ISDKLabelModule2;
		/// both are read only when the link is clicked.
		/// </summary>
		private string _strHelpFileName = string.Empty;
		private string _strHelpTopic = string.Empty;
		#endregion
		#region Constructors and destructors		
		/// <summary>
		/// Throws when the parent or the link label is null. Only the label and tooltip variable
		/// names are kept from the three name arguments.
		/// </summary>
		public CWBaseGUILinkLabel(CWBaseSDKControl ParentControl, LinkLabel ctrlLinkLabel,
			string strVariableNameForLabel, string strVariableNameForValue, string strVariableNameForToolTip)
		{
			if (ParentControl == null)
				throw (new Exception("CWBaseGUILinkLabel doesn't make sense without reference to parent control\n"));
			if (ctrlLinkLabel == null)
				throw (new Exception("CWBaseGUILinkLabel doesn't make sense without referencing any control\n"));
			_ParentControl = ParentControl;
			_ctrlLinkLabel = ctrlLinkLabel;
			LabelID = strVariableNameForLabel;
			_strVariableNameForToolTip = strVariableNameForToolTip;
			// The wrapper, not this instance, is what gets attached to the label module.
			_SDKLabelModuleCBWrapper = new CSDKLabelModuleCBWrapper(ParentControl, this);
			_oSyncAccess = new object();
		}
		#endregion
		#region Properties
		public string LabelID { get; }
		#endregion
		#region Public methods
		/// <summary>
		/// If any step throws, the exception is logged, Release runs and false is returned. The
		/// font step has its own catch and cannot fail the call.
		/// </summary>
		public virtual bool Initialize(
			IXPComponentManager pComponentManager,
			SDKTYPELIBLib.ISDKManager pManager,
			SDKTYPELIBLib.ISDKLabelModule pLabelModule,
			string strCurrentLanguage)
		{
			bool bInitializationSuccessful = false;
			try
			{
				_SDKManager = pManager;
				_ComponentManager = pComponentManager;
				_strCurrentLanguage = strCurrentLanguage;

				_SDKLabelModule = pLabelModule;
				if (_SDKLabelModule != null)
				{
					// The handle returned by Attach identifies this client in every later
					// observation call and in Detach.
					_iLabelModuleHandle = _SDKLabelModule.Attach(_SDKLabelModuleCBWrapper, _cstrComponentIdLinkLabel);
				}

				_ctrlLinkLabel.MouseHover += new EventHandler(_ctrlLinkLabel_MouseHover);
				_ctrlLinkLabel.MouseLeave += new EventHandler(_ctrlLinkLabel_MouseLeave);
				_ctrlLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(_ctrlLinkLabel_LinkClicked);

				// set the font of all LinkLabels to the system-configured menu font
				API.NONCLIENTMETRICS _NonCleintMetrics = new API.NONCLIENTMETRICS
				{
					cbSize = Marshal.SizeOf(typeof(API.NONCLIENTMETRICS))
				};

				try
				{
					// get the menu font.
					if (API.SystemParametersInfo(API.uSPIi.SPI_GETNONCLIENTMETRICS, _NonCleintMetrics.cbSize, ref _NonCleintMetrics, 0))
					{
						// Font.FromLogFont turns the menu LOGFONT filled in by
						// SystemParametersInfo into a managed font; if the call fails the label
						// keeps its existing font.
						_ctrlLinkLabel.Font = System.Drawing.Font.FromLogFont(_NonCleintMetrics.lfMenuFont);
					}
				}
				catch (Exception e)
				{
					CWLog.Log(string.Format("exception: {0}", e.ToString()));
					// Do nothing, the system-configured font is not so important
				}

				// The tooltip is registered under the tooltip component id, and Release removes it
				// under the same id.
				_ctrlToolTip = new CWBaseGUIToolTip(_ParentControl, LabelID, _strVariableNameForToolTip);
				_ComponentManager?.AddComponent(_cstrComponentIdToolTip, _ctrlToolTip);

				StartLabelObservation();

				bInitializationSuccessful = true;

			}
			catch (Exception e)
			{
				CWLog.Log(string.Format("exception: {0}", e.ToString()));
				Release();
			}
			return bInitializationSuccessful;
		}
		/// <summary>
		/// Detaches from the module first, then disposes the wrapper, unhooks the handlers and
		/// drops references. Each step checks for null, so a repeated call skips whatever is
		/// already gone.
		/// </summary>
		public virtual void Release()
		{
			((SDKTYPELIBLib.ISDKLabelModuleCB)this).ReleaseLabelModule();

			if (_SDKLabelModuleCBWrapper != null)
			{
				_SDKLabelModuleCBWrapper.Dispose();
				_SDKLabelModuleCBWrapper = null;
			}

			if(_ctrlLinkLabel != null)
			{
				// A new delegate over the same method and target compares equal, so -= removes the
				// handlers added in Initialize.
				_ctrlLinkLabel.MouseHover -= new EventHandler(_ctrlLinkLabel_MouseHover);
				_ctrlLinkLabel.MouseLeave -= new EventHandler(_ctrlLinkLabel_MouseLeave);
				_ctrlLinkLabel.LinkClicked -= new LinkLabelLinkClickedEventHandler(_ctrlLinkLabel_LinkClicked);
				_ctrlLinkLabel = null;
			}

			if(_ctrlToolTip != null)
			{
				_ComponentManager?.RemoveComponent(_cstrComponentIdToolTip);
				_ctrlToolTip = null;
			}

			_SDKManager = null;
			_ComponentManager = null;
			_oSyncAccess = null;
		}

		/// <summary>
		/// Every observer is stopped before the language changes, so the restarted observations ask
		/// for text in the new language.
		/// </summary>
		public virtual void OnLanguageIDChange(string strLangID)
		{
			StopLabelObservation();
			_strCurrentLanguage = strLangID;
			StartLabelObservation();
		}
		#endregion
		#region Event handler

		void _ctrlLinkLabel_MouseHover(object sender, EventArgs e)
		{
			_ctrlToolTip?.ActivateToolTip(_ctrlLinkLabel, true);
		}
		void _ctrlLinkLabel_MouseLeave(object sender, EventArgs e)
		{
			_ctrlToolTip?.ActivateToolTip(null, false);
		}
		/// <summary>
		/// Help opens only when the manager implements ISDKUserInteraction and PrivateDialogEnabled
		/// returns true. The link is marked visited either way.
		/// </summary>
		void _ctrlLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			lock (_oSyncAccess)
			{
				bool bAllowRequestHelp = false;
				if (_SDKManager is SDKTYPELIBLib.ISDKUserInteraction)
				{
					bAllowRequestHelp = ((SDKTYPELIBLib.ISDKUserInteraction)_SDKManager).PrivateDialogEnabled();
				}

				if (bAllowRequestHelp)
				{
					string strHelpApplication;

					// A configured HelpApplication value may contain [HELPAPPLICATION], which is
					// replaced by IExplore.exe; with no value IExplore.exe is used as is.
					strHelpApplication = _ParentControl.GetInitParameter(_cstrInitStringKeyHelpApplication);
					if (strHelpApplication != null)
					{
						strHelpApplication = strHelpApplication.Replace(_cstrInitStringPatternHelpApplication, _cstrDefaultHelpApplication);
					}
					else
					{
						strHelpApplication = _cstrDefaultHelpApplication;
					}

					string strPath = string.Empty;
					if (_SDKManager != null)
					{
						SDKTYPELIBLib.ISDKDDInformation ddInformation = _SDKManager.DDInformation;
						if (ddInformation != null)
						{
							strPath = ddInformation.DataPath;
						}
					}

					string strHelpFilePathName;
					// With data path D and help file H.htm this gives D\H.htm; with no data path
					// the bare file name is used.
					if (strPath != string.Empty)
					{
						strHelpFilePathName = strPath + "\\" + _strHelpFileName;
					}
					else
					{
						strHelpFilePathName = _strHelpFileName;
					}

					string strHelpParameter;
					// With no topic the file path alone is the parameter. With a topic and a
					// HelpParameter template, the path, menu id and topic placeholders are filled
					// in; with no template the anchor follows a '#'.
					if (_strHelpTopic == string.Empty)
					{
						strHelpParameter = strHelpFilePathName;
					}
					else
					{
						strHelpParameter = _ParentControl.GetInitParameter(_cstrInitStringKeyHelpParameter);
						if (strHelpParameter != null)
						{
							strHelpParameter = strHelpParameter.Replace(_cstrInitStringPatternHelpFilePathName, strHelpFilePathName);
							strHelpParameter = strHelpParameter.Replace(_cstrInitStringPatternHelpMenuId, _strDefaultHelpMenuId);
							strHelpParameter = strHelpParameter.Replace(_cstrInitStringPatternHelpTopic, _strHelpTopic);
						}
						else
						{
							string strHelpPageAnchor = System.Text.RegularExpressions.Regex.Replace(_strHelpTopic, _cstrRegExpression1, _cstrRegExpression2);
							// For path D\H.htm and topic Pressure_12 this gives D\H.htm#Pressure.
							strHelpParameter = strHelpFilePathName + _cstrDefaultTopicSeparator + strHelpPageAnchor;
						}
					}
					if (strHelpParameter != string.Empty)
					{
						// An empty help application means the parameter itself is passed to
						// Process.Start as the thing to open.
						try
						{
							// open the help process
							if (strHelpApplication != string.Empty)
								Process.Start(strHelpApplication, strHelpParameter);
							else
								Process.Start(strHelpParameter);
						}
						catch (Exception ex)
						{
							// Launch failures are logged and, when the manager supports it, shown
							// through ErrorMessage, so the exception does not leave the click
							// handler.
							CWLog.Log(string.Format("exception: {0}", ex.ToString()));
							(_SDKManager as SDKTYPELIBLib.ISDKUserInteraction)?.ErrorMessage(_cstrComponentIdLinkLabel, ex.ToString());
						}
					}
				}
				_ctrlLinkLabel.LinkVisited = true;
			}
		}
		#endregion

		#region ISDKLabelModuleCB Members

		/// <summary>
		/// Observers are stopped while the module reference is still held. Detach follows, and the
		/// handle is reset so that a later call does nothing.
		/// </summary>
		void SDKTYPELIBLib.ISDKLabelModuleCB.ReleaseLabelModule()
		{
			if (_SDKLabelModule != null)
			{
				StopLabelObservation();
				_SDKLabelModule.Detach(_iLabelModuleHandle);
				_iLabelModuleHandle = (_ciInvalidHandler);

				_SDKLabelModule = null;
			}
		}
		/// <summary>
		/// Each value is routed by the cookie given at start. Label text passes through UpdateLabel
		/// into the link, the help file and topic are only stored for the next click, and unknown
		/// cookies are ignored.
		/// </summary>
		void SDKTYPELIBLib.ISDKLabelModuleCB.Update(int hHandle, string strCurrentLabel)
		{
			switch ((enumLabelModuleObserver)hHandle)
			{
				case enumLabelModuleObserver.Tooltip:
				{
					UpdateLabel(ref strCurrentLabel);
					if (_ctrlLinkLabel != null)
					{
						_ctrlLinkLabel.Text = strCurrentLabel;
					}
					break;
				}
				case enumLabelModuleObserver.HelpFile:
				{
					_strHelpFileName = strCurrentLabel;
					break;
				}
				case enumLabelModuleObserver.HelpTopic:
				{
					_strHelpTopic = strCurrentLabel;
					break;
				}
			}
		}
		#endregion

		#region Internal methods
		/// <summary>
		/// Null becomes empty and any non-empty text gets a trailing colon, so "Pressure" shows as
		/// "Pressure:". Subclasses can override this formatting.
		/// </summary>
		public virtual void UpdateLabel(ref string label)
		{
			if (label == null)
				label = string.Empty;

			if (label != string.Empty)
				label = label + ":";
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Label observation is requested whenever a module exists, but help file and topic
		/// observation need ISDKLabelModule2. Without it no help file is known and the label id
		/// serves as the topic.
		/// </summary>
		private void StartLabelObservation()
		{
			if (_SDKLabelModule != null)
			{
				_SDKLabelModule.StartLabelObservation(
						_iLabelModuleHandle,
						SDKTYPELIBLib.enumSDKAccessType.SDK_ACCESS_PUBLIC,
						LabelID,
						_strCurrentLanguage,
						_cstrGlobalScope,
						(int)enumLabelModuleObserver.Tooltip,
						out _iTooltipObserverHandle);

				SDKTYPELIBLib.ISDKLabelModule2 SDKLabelModule2 = _SDKLabelModule as SDKTYPELIBLib.ISDKLabelModule2;
				if (SDKLabelModule2 != null)
				{
					SDKLabelModule2.StartHelpFileObservation(
							_iLabelModuleHandle,
							_strCurrentLanguage,
							(int)enumLabelModuleObserver.HelpFile,
							out _iHelpFileObserverHandle);
					SDKLabelModule2.StartHelpTopicObservation(
							_iLabelModuleHandle,
							SDKTYPELIBLib.enumSDKAccessType.SDK_ACCESS_PUBLIC,
							LabelID,
							_strCurrentLanguage,
							_cstrGlobalScope,
							(int)enumLabelModuleObserver.HelpTopic,
							out _iHelpTopicObserverHandle);
				}
				else
				{
					_strHelpFileName = string.Empty;
					_strHelpTopic = LabelID;
				}
			}
		}

		/// <summary>
		/// Each observer is stopped only if its handle was obtained, then reset, so a second call
		/// stops nothing again.
		/// </summary>
		private void StopLabelObservation()
		{
			if (_SDKLabelModule != null)
			{
				if (_iTooltipObserverHandle != _ciInvalidHandler)
				{
					_SDKLabelModule.StopObservation(_iTooltipObserverHandle);
					_iTooltipObserverHandle = _ciInvalidHandler;
				}
				if (_iHelpFileObserverHandle != _ciInvalidHandler)
				{
					_SDKLabelModule.StopObservation(_iHelpFileObserverHandle);
					_iHelpFileObserverHandle = _ciInvalidHandler;
				}
				if (_iHelpTopicObserverHandle != _ciInvalidHandler)
				{
					_SDKLabelModule.StopObservation(_iHelpTopicObserverHandle);
					_iHelpTopicObserverHandle = _ciInvalidHandler;
				}
			}
		}
		#endregion
	}
}
