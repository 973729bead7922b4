/*
 * Shows one variable's label, value or unit as label text and keeps it current through observers
 * registered with a component manager. InitializeControl picks the observers from LabelType and
 * registers each under a fresh id via AddObserver, and Dispose removes those same ids again.
 * Observer callbacks come in through ObserverCallbackHelper, are moved onto the UI thread, and end
 * in DoOnUpdate or DoOnUpdateLabelModule, which both feed SetLabelValue. SetLabelValue maps raw
 * data to an enum text when an item list is known, stores the result in m_Value, and SetText shows
 * m_Value followed by Supplement. Validity updates toggle Visible when UseValidity is set.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using SDKTYPELIBLib;

using GenericSDK.ControlBase;

using GuiControls.Interfaces;
using GuiControls.Classes;

namespace GuiControls.Controls
{
	/// <summary>
	/// Zusammenfassung für BaseLabel.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class BaseLabel : System.Windows.Forms.Label, IBaseVariableManager, IBaseVariable
	{
		private IContainer components;
		private SDKTYPELIBLib.enumSDKAccessType m_SDKAccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_READ;
		/// <summary>
		/// Access type actually passed to the observers; it equals m_SDKAccessType until
		/// InitializeControl replaces ACCESS_UNDEFINED with the parent container's type.
		/// </summary>
		private SDKTYPELIBLib.enumSDKAccessType m_UsedSDKAccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_READ;

		public EnumBaseLabelType LabelType { get; set; }

		private string m_Supplement = "";

		/// <summary>
		/// Text appended after the value, such as a colon after a caption; setting it redraws at
		/// once, so a value "Speed" with Supplement ":" shows "Speed:".
		/// </summary>
		public string Supplement
		{
			get { return m_Supplement; }
			set
			{
				m_Supplement = value;
				SetText();
			}
		}

		[System.ComponentModel.DefaultValue("GLOBAL")]
		public string Scope { get; set; } = "GLOBAL";

		public string VariableName { get; set; } = "";

		[System.ComponentModel.DefaultValue(false)]
		public bool OnlyLabelObserver { get; set; } = false;

		public bool UseValidity { get; set; } = true;

		#region Construction and Destruction
		IXPComponentManager m_ComponentManager = null;
		/// <summary>
		/// String ids of every observer this label registered, kept so Dispose can remove each one
		/// from the component manager.
		/// </summary>
		private ArrayList m_SdkIdList = null;

		/// <summary>
		/// Parallel arrays built from an enum item list: entry i of m_ItemDataList is a raw value
		/// and entry i of m_ItemLabelList the text shown for it. Both stay null until the first
		/// item list arrives.
		/// </summary>
		private string[] m_ItemDataList = null;
		private string[] m_ItemLabelList = null;
		/// <summary>
		/// Last value after enum mapping and without Supplement; GetValue returns this rather than
		/// Text.
		/// </summary>
		private string m_Value = "";

		private ObserverCallbackHelper m_ObserverCallbackHelper = null;

		public BaseLabel()
		{
			InitializeComponent();
			m_SdkIdList = new ArrayList();
			// Both callbacks are wired here, so the helper exists before InitializeControl hands
			// it to any observer.
			m_ObserverCallbackHelper = new ObserverCallbackHelper(new OnObserverUpdateDelegate(OnObserverUpdate),
			                                                      new OnLabelObserverUpdateDelegate(OnLabelObserverUpdate));
		}

		/// <summary>
		/// Clean up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Observers are removed only if InitializeControl has run and set the component
				// manager.
				if ((m_ComponentManager != null) &&
				    (m_SdkIdList != null))
				{
					// Deregister all Observers
					for (int i = 0; i < m_SdkIdList.Count; i++)
					{
						m_ComponentManager.RemoveComponent((String)m_SdkIdList[i]);
					}
				}

				if (m_ObserverCallbackHelper != null)
				{
					m_ObserverCallbackHelper.Dispose();
				}

				if (components != null)
				{
					components.Dispose();
				}
			}

			// References are dropped whether or not disposing is true.
			m_SdkIdList = null;
			m_ItemDataList = null;
			m_ItemLabelList = null;
			m_ComponentManager = null;
			m_ObserverCallbackHelper = null;

			base.Dispose(disposing);
		}

		#region Component Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
		#endregion


		#region IBaseVariableManager Member
		void IBaseVariableManager.OnConnectionStatusChange(enumSDKConnectionState iStatus)
		{
		}

		void IBaseVariableManager.InitializeControl(IXPComponentManager componentmanager,
		                                            IBaseDisplayManager displaymanager,
		                                            IBaseVariableWriter variablewriter)
		{
			int id = 0;

			m_ComponentManager = componentmanager;

			// ACCESS_UNDEFINED can only come from the AccessType setter and means the parent
			// container decides the access type, so Parent must already be set when this runs.
			if (m_UsedSDKAccessType == SDKTYPELIBLib.enumSDKAccessType.ACCESS_UNDEFINED)
			{
				m_UsedSDKAccessType = CToolFunctions.GetContainerAccessType(Parent);
			}

			// With no variable name no observer is registered and the label keeps its static text.
			if (VariableName != "")
			{
				// Unit and Value/ValueEnum labels watch the variable's unit or value plus
				// validity; every other type watches the variable's label through the label
				// module, plus validity. OnlyLabelObserver suppresses each single-variable
				// observer, so a Unit or Value label then registers nothing.
				switch(LabelType)
				{
					case EnumBaseLabelType.Unit:
						if(!OnlyLabelObserver)
						{
							id = SDKComponentObserverDesc.GetNextId();
							AddObserver(id, new CWSingleObserver(m_UsedSDKAccessType, VariableName,
							                                     m_ObserverCallbackHelper, id,
							                                     new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.SDKSTDOBSERVER_Unit, enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALIDITY }
							                                    ));
						}
						break;
					case EnumBaseLabelType.Value:
					case EnumBaseLabelType.ValueEnum:
						if(!OnlyLabelObserver)
						{
							id = SDKComponentObserverDesc.GetNextId();
							AddObserver(id, new CWSingleObserver(m_UsedSDKAccessType, VariableName,
							                                     m_ObserverCallbackHelper, id,
							                                     new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALUE, enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALIDITY }
							                                    ));
						}
						break;

					default:
						id = SDKComponentObserverDesc.GetNextId();
						AddObserver(id, new CWLabelModuleObserver(m_UsedSDKAccessType, Scope, VariableName,
						                                          m_ObserverCallbackHelper, id,
						                                          new enumLabelModuleObserverType[] { enumLabelModuleObserverType.Label }
						                                         ));
						if(!OnlyLabelObserver)
						{
							id = SDKComponentObserverDesc.GetNextId();
							AddObserver(id, new CWSingleObserver(m_UsedSDKAccessType, VariableName,
							                                     m_ObserverCallbackHelper, id,
							                                     new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALIDITY }
							                                    ));
						}
						break;
				}

				// The item list is requested even when OnlyLabelObserver is set, so SetLabelValue
				// can translate raw values into their display texts.
				if (LabelType == EnumBaseLabelType.ValueEnum)
				{
					id = SDKComponentObserverDesc.GetNextId();
					AddObserver(id, new CWLabelModuleObserver(m_UsedSDKAccessType, Scope, VariableName,
					                                          m_ObserverCallbackHelper, id,
					                                          new enumLabelModuleObserverType[] { enumLabelModuleObserverType.EnumItemList }
					                                         ));
				}
			}
		}

		void IBaseVariableManager.Lock()
		{
		}

		void IBaseVariableManager.Unlock()
		{
		}
		#endregion


		#region IBaseVariable Member			
		event DelegateOnChanged IBaseVariable.OnChanged
		{
			add { }
			remove { }
		}

		[System.ComponentModel.DefaultValue(true)]
		bool IBaseVariable.UseHandling { get { return true; } set { ; } }

		[System.ComponentModel.DefaultValue(enumHandling.ReadWrite)]
		enumHandling IBaseVariable.Handling { get { return enumHandling.ReadWrite; } set { ; } }

		public bool ValidateVariable()
		{
			return false;
		}

		public SDKTYPELIBLib.enumSDKAccessType AccessType
		{
			set
			{
				m_SDKAccessType = value;
				m_UsedSDKAccessType = value;
			}

			get { return m_SDKAccessType; }
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool ShowToBeWrittenState { get { return false; } set { ; } }
		public enumSDKLabelUsage LabelUsage { get { return enumSDKLabelUsage.Text; } set { ; } }

		[System.ComponentModel.DefaultValue(enumWriteValueMode.UseContainerSetting)]
		public enumWriteValueMode WriteValueMode { get { return enumWriteValueMode.AutoWrite; } set { ; } }

		public bool WriteValue()
		{
			return true;
		}

		public bool DiscardUnsavedChanges()
		{
			return false;
		}

		public bool GetValue(ref object value)
		{
			value = m_Value;

			return true;
		}

		/// <summary>
		/// value must not be null, since ToString is called on it; the text goes through the same
		/// enum mapping as observer updates.
		/// </summary>
		public bool SetValue(object value)
		{
			SetLabelValue(value.ToString());

			return true;
		}

		#endregion

		/// <summary>
		/// Needs m_ComponentManager, so it only works during or after InitializeControl; the id is
		/// recorded before registering so Dispose can undo it.
		/// </summary>
		private void AddObserver(int id, IXPComponent comp)
		{
			String strId = id.ToString();
			m_SdkIdList.Add(strId);
			m_ComponentManager.AddComponent(strId, comp);
		}

		private void SetText()
		{
			this.Text = m_Value + m_Supplement;
		}

		private void SetLabelValue(string data)
		{
			// Linear search for the first entry equal to data; with no list or no match the raw
			// text is shown unchanged.
			if(LabelType == EnumBaseLabelType.ValueEnum && m_ItemDataList != null)
			{
				for(int i=0; i<m_ItemDataList.Length; i++)
				{
					if(m_ItemDataList[i] == data)
					{
						data = m_ItemLabelList[i];
						break;
					}
				}
			}

			m_Value = data;

			SetText();
		}
		
		#region ObserverCallbackHandling
		private delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);
		private delegate void DoOnUpdateLabelModuleDelegate(int iVariable, enumLabelModuleObserverType enObserver, object newValue);

		/// <summary>
		/// Runs on the UI thread. Value, unit and display value all just replace the shown text, so
		/// which observer was registered decides what the label shows.
		/// </summary>
		private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
		{
			switch (enObserver)
			{
				case enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALUE:
				case enumSDKStdAttributeObserver.SDKSTDOBSERVER_Unit:
				case enumSDKStdAttributeObserver.SDKSTDOBSERVER_DisplayValue:
					SetLabelValue(newValue.ToString());
					break;

				case enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALIDITY:
					if(UseValidity)
					{
						// Validity maps straight to visibility, so an invalid variable hides the
						// label.
						this.Visible = Convert.ToBoolean(newValue);
					}
					break;
			}
		}

		/// <summary>
		/// Called from the observer side, possibly on another thread. Updates on a disposed control
		/// are dropped, and cross-thread calls are queued to the UI thread with BeginInvoke, which
		/// returns without waiting.
		/// </summary>
		private void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
		{
			if (!this.IsDisposed)
			{
				if (this.InvokeRequired)
				{
					this.BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), new object[] {iVariable, enObserver, newValue});
				}
				else
				{
					DoOnUpdate(iVariable, enObserver, newValue);
				}
			}
		}

		private void DoOnUpdateLabelModule(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
		{
			switch(enObserver)
			{
				case enumLabelModuleObserverType.Label:
					// A label-module text is routed as a display value so it passes through
					// SetLabelValue and gets Supplement appended.
					DoOnUpdate(iVariable, enumSDKStdAttributeObserver.SDKSTDOBSERVER_DisplayValue, newValue);
					break;

				// The '|'-separated list is walked twice: first to count items and size both
				// arrays, then to fill them. Each item is split with NextString at '=' into the
				// raw value stored in m_ItemDataList, and the remaining text is stored in
				// m_ItemLabelList.
				case enumLabelModuleObserverType.EnumItemList:
				{
					int i=0;
					string sValueList = (string)newValue;
					string sItem;

					// Get number of Elements
					while(sValueList != "")
					{
						i++;
						CToolFunctions.NextString(ref sValueList, "|");
					}

					m_ItemLabelList = new string[i];
					m_ItemDataList = new string[i];

					// Fill List
					i = 0;
					// Reloaded from newValue because the counting pass only ended once sValueList
					// was empty.
					sValueList = (string)newValue;

					while(sValueList != "")
					{
						sItem = CToolFunctions.NextString(ref sValueList, "|");

						m_ItemDataList[i] = CToolFunctions.NextString(ref sItem, "=");

						m_ItemLabelList[i] = sItem;
						++i;
					}

					// Re-applies the current value so a value that arrived before the list is now
					// shown with its mapped text.
					SetLabelValue(m_Value);
					break;
				}
			}
		}

		private void OnLabelObserverUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
		{
			// Same disposal check and UI-thread marshalling as OnObserverUpdate, for label-module
			// updates.
			if (!this.IsDisposed)
			{
				if (this.InvokeRequired)
				{
					this.BeginInvoke(new DoOnUpdateLabelModuleDelegate(DoOnUpdateLabelModule),
					                 new object[] { iVariable, enObserver, newValue });
				}
				else
				{
					DoOnUpdateLabelModule(iVariable, enObserver, newValue);
				}
			}
		}
		#endregion

	}
}
