/*
 * A Windows Forms button bound to a named SDK variable. InitializeControl stores the managers and
 * registers observer components with the component manager under numeric string ids, which Dispose
 * removes again. Observer callbacks arriving on other threads are marshalled to the UI thread
 * before they change text, tooltip, back colour, visibility or enabled state. A click writes the
 * value 1 to the variable through the variable writer. Several IBaseVariable members only return
 * false or a constant.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using GenericSDK.ControlBase;
using GuiControls.Classes;
using GuiControls.Interfaces;

using SDKTYPELIBLib;

namespace GuiControls.Controls
{
	[ComVisible(false)]
	public class BaseButton : Button, IBaseVariableManager, IBaseVariable
	{
		private delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, Object newValue);
		private delegate void DoOnLabelUpdateDelegate(int iVariable, enumLabelModuleObserverType enObserver, Object newValue);

		private System.ComponentModel.Container components;

		private IXPComponentManager m_ComponentManager;
		private IBaseDisplayManager m_DisplayManager;
		private IBaseVariableWriter m_VariableWriter;

		/// <summary>
		/// Set only for the duration of a click, so WriteValue writes once per click and otherwise
		/// does nothing.
		/// </summary>
		private bool m_Changed;
		/// <summary>
		/// Readonly comes from the handling observer or the Handling property, locked from Lock and
		/// Unlock; updateLockStatus enables the button only when neither is set.
		/// </summary>
		private bool m_bReadonly;
		private bool m_bLocked;

		/// <summary>
		/// Back colour captured at construction; value updates switch between this and ValueColor.
		/// </summary>
		private readonly Color m_DefColor;

		/// <summary>
		/// String ids of the observer components registered by AddObserver, kept so Dispose can
		/// remove them from the component manager.
		/// </summary>
		private ArrayList m_SdkIdList = null;

		/// <summary>
		/// Routes observer callbacks to OnObserverUpdate and OnLabelObserverUpdate; disposed with
		/// the button.
		/// </summary>
		private ObserverCallbackHelper m_ObserverCallbackHelper = null;

		[DefaultValue("GLOBAL")]
		public string Scope { get; set; }
		[DefaultValue(true)]
		public bool UseHandling { get; set; }
		[DefaultValue(false)]
		public bool OnlyLabelObserver { get; set; }
		public string VariableName { get; set; }
		public Color ValueColor { get; set; }
		public bool UseValidity { get; set; }

		/// <summary>
		/// m_SDKAccessType is what the AccessType property reports, m_UsedSDKAccessType is what
		/// observers and writes use. Both start as GLOBAL, so the container lookup in
		/// InitializeControl runs only after AccessType is set to UNDEF.
		/// </summary>
		private enumSDKAccessType m_SDKAccessType = enumSDKAccessType.GLOBAL;
		private enumSDKAccessType m_UsedSDKAccessType = enumSDKAccessType.GLOBAL;

		public BaseButton()
		{
			InitializeComponent();
			Scope = "GLOBAL";
			UseHandling = true;
			VariableName = "";
			ValueColor = Color.Empty;
			UseValidity = true;
			m_DefColor = BackColor;
			m_SdkIdList = new ArrayList();
			m_ObserverCallbackHelper = new ObserverCallbackHelper(OnObserverUpdate, OnLabelObserverUpdate);
		}

		/// <summary>
		/// Observers are removed from the component manager before the callback helper is disposed;
		/// the references are cleared in either case.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (m_ComponentManager != null)
				{
					if (m_SdkIdList != null)
					{
						for (int i = 0; i < m_SdkIdList.Count; i++)
						{
							m_ComponentManager.RemoveComponent((string)m_SdkIdList[i]);
						}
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
			m_SdkIdList = null;
			m_ObserverCallbackHelper = null;
			m_VariableWriter = null;
			m_ComponentManager = null;
			m_DisplayManager = null;
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		void IBaseVariableManager.OnConnectionStatusChange(enumSDKConnectionState iStatus)
		{
		}

		/// <summary>
		/// With an empty VariableName nothing is registered. Otherwise a standard observer for
		/// value, handling and visibility changes is added unless OnlyLabelObserver is set, and a
		/// label observer is always added, each under a fresh id from
		/// SDKComponentObserverDesc.GetNextId.
		/// </summary>
		void IBaseVariableManager.InitializeControl(IXPComponentManager componentmanager, IBaseDisplayManager displaymanager, IBaseVariableWriter variablewriter)
		{
			m_ComponentManager = componentmanager;
			m_DisplayManager = displaymanager;
			m_VariableWriter = variablewriter;
			if (m_UsedSDKAccessType == enumSDKAccessType.UNDEF)
			{
				m_UsedSDKAccessType = CToolFunctions.GetContainerAccessType(Parent);
			}
			if (VariableName != "")
			{
				if (!OnlyLabelObserver)
				{
					int id = SDKComponentObserverDesc.GetNextId();
					enumSDKStdAttributeObserver[] observerStdAttributes = { enumSDKStdAttributeObserver.eCOValueChanged, enumSDKStdAttributeObserver.eCOHandlingChanged, enumSDKStdAttributeObserver.eCOVisibilityChanged };
					AddObserver(id, new CWSingleObserver(m_UsedSDKAccessType, VariableName, m_ObserverCallbackHelper, id, observerStdAttributes));
				}
				int id2 = SDKComponentObserverDesc.GetNextId();
				enumLabelModuleObserverType[] LabelObserverStdAttributes = { enumLabelModuleObserverType.Label };
				AddObserver(id2, new CWLabelModuleObserver(m_UsedSDKAccessType, Scope, VariableName, m_ObserverCallbackHelper, id2, LabelObserverStdAttributes));
			}
		}
		void IBaseVariableManager.Lock()
		{
			m_bLocked = true;
			updateLockStatus();
		}

		void IBaseVariableManager.Unlock()
		{
			m_bLocked = false;
			updateLockStatus();
		}

		/// <summary>
		/// Runs on the UI thread and applies one attribute change: label text per LabelUsage, back
		/// colour when UseValueColor is on, read-only state when UseHandling is on, visibility when
		/// UseValidity is on.
		/// </summary>
		private void DoOnUpdate(Int32 iVariable, enumSDKStdAttributeObserver enObserver, Object newValue)
		{
			switch (enObserver)
			{
				case enumSDKStdAttributeObserver.eCOLabelTextChanged:
					switch (LabelUsage)
					{
						case enumSDKLabelUsage.Text:
							Text = newValue.ToString();
							break;

						case enumSDKLabelUsage.Tooltip:
							if (m_DisplayManager != null)
							{
								m_DisplayManager.SetTooltip(this, newValue.ToString());
							}
							break;

						case enumSDKLabelUsage.TextAndTooltip:
							Text = newValue.ToString();
							if (m_DisplayManager != null)
							{
								m_DisplayManager.SetTooltip(this, newValue.ToString());
							}
							break;
					}
					break;
				case enumSDKStdAttributeObserver.eCOValueChanged:
					if (UseValueColor)
					{
						if (ValueColor != m_DefColor)
						{
							// Example: with ValueColor red, a value converting to true paints the
							// button red and false restores m_DefColor; nothing changes when
							// ValueColor equals the default colour.
							base.BackColor = Convert.ToBoolean(newValue) ? ValueColor : m_DefColor;
						}
					}
					break;
				case enumSDKStdAttributeObserver.eCOHandlingChanged:
					if (UseHandling)
					{
						// Any other handling type makes the button writable again.
						if ((enumSDKHandlingType)newValue == enumSDKHandlingType.SDK_HANDLING_READONLY)
						{
							m_bReadonly = true;
							updateLockStatus();
						}
						else
						{
							m_bReadonly = false;
							updateLockStatus();
						}
					}
					break;
				case enumSDKStdAttributeObserver.eCOVisibilityChanged:
					if (UseValidity)
					{
						Visible = Convert.ToBoolean(newValue);
					}
					break;
				case enumSDKStdAttributeObserver.eCOLabelChanged:
					((IXPLabelModuleObserverCallback)this).OnUpdate(iVariable, enumLabelModuleObserverType.Label, newValue);
					break;
			}
		}

		/// <summary>
		/// Calls from a non-UI thread are queued with BeginInvoke so the control is touched only on
		/// its own thread; after disposal updates are dropped.
		/// </summary>
		private void OnObserverUpdate(Int32 iVariable, enumSDKStdAttributeObserver enObserver, Object newValue)
		{
			if (!IsDisposed)
			{
				if (InvokeRequired)
				{
					BeginInvoke((DoOnUpdateDelegate)DoOnUpdate, new object[] { iVariable, enObserver, newValue });
				}
				else
				{
					DoOnUpdate(iVariable, enObserver, newValue);
				}
			}
		}

		/// <summary>
		/// LabelUsage picks Text, the tooltip through the display manager, or both; other
		/// LabelUsage values are ignored and the observer type is not checked.
		/// </summary>
		private void DoOnLabelUpdate(Int32 iVariable, enumLabelModuleObserverType enObserver, Object newValue)
		{
			switch (LabelUsage)
			{
				case enumSDKLabelUsage.Text:
					Text = newValue.ToString();
					break;

				case enumSDKLabelUsage.Tooltip:
					if (m_DisplayManager != null)
					{
						m_DisplayManager.SetTooltip(this, newValue.ToString());
					}
					break;

				case enumSDKLabelUsage.TextAndTooltip:
					Text = newValue.ToString();
					if (m_DisplayManager != null)
					{
						m_DisplayManager.SetTooltip(this, newValue.ToString());
					}
					break;
			}
		}

		private void OnLabelObserverUpdate(Int32 iVariable, enumLabelModuleObserverType enObserver, Object newValue)
		{
			if (!IsDisposed)
			{
				if (InvokeRequired)
				{
					BeginInvoke((DoOnLabelUpdateDelegate)DoOnLabelUpdate, new object[] { iVariable, enObserver, newValue });
				}
				else
				{
					DoOnLabelUpdate(iVariable, enObserver, newValue);
				}
			}
		}

		/// <summary>
		/// Setting Handling changes the same readonly flag as the handling observer, so whichever
		/// comes last decides.
		/// </summary>
		[DefaultValue(enumHandling.ReadWrite)]
		public enumHandling Handling
		{
			get
			{
				if (m_bReadonly) return enumHandling.ReadOnly;
				return enumHandling.ReadWrite;
			}
			set
			{
				m_bReadonly = (value == enumHandling.ReadOnly);
				updateLockStatus();
			}
		}

		event DelegateOnChanged IBaseVariable.OnChanged
		{
			add { }
			remove { }
		}

		public bool ValidateVariable()
		{
			return false;
		}

		/// <summary>
		/// Setting it also overrides the access type used for observers and writes; set it before
		/// InitializeControl, since observers take m_UsedSDKAccessType when registered.
		/// </summary>
		public enumSDKAccessType AccessType
		{
			get
			{
				return m_SDKAccessType;
			}
			set
			{
				m_SDKAccessType = value;
				m_UsedSDKAccessType = value;
			}
		}

		[DefaultValue(enumWriteValueMode.UseContainerSetting)]
		public enumWriteValueMode WriteValueMode
		{
			get
			{
				return enumWriteValueMode.UseContainerSetting;
			}
			set
			{
			}
		}

		[DefaultValue(false)]
		public bool ShowToBeWrittenState
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public enumSDKLabelUsage LabelUsage { get; set; }

		/// <summary>
		/// Writes the constant 1 to VariableName under the display manager's WriteMenuName and
		/// clears m_Changed whatever the result; returns true without writing when nothing changed
		/// or no writer is set.
		/// </summary>
		public bool WriteValue()
		{
			bool bRes;
			if (m_Changed && m_VariableWriter != null)
			{
				bRes = m_VariableWriter.WriteVariable(m_UsedSDKAccessType, m_DisplayManager.WriteMenuName, VariableName, 1);
				m_Changed = false;
			}
			else
			{
				bRes = true;
			}
			return bRes;
		}

		public bool UseValueColor { get; set; }

		public bool DiscardUnsavedChanges()
		{
			return false;
		}

		public bool GetValue(ref object value)
		{
			return false;
		}

		public bool SetValue(object value)
		{
			return false;
		}

		protected override void OnParentBackColorChanged(EventArgs e)
		{
			base.OnParentBackColorChanged(e);
			if (Parent != null)
			{
				BackColor = Parent.BackColor;
			}
		}

		/// <summary>
		/// Click handlers from base.OnClick run first, then a single write of 1.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			m_Changed = true;
			WriteValue();
			m_Changed = false;
		}

        /// <summary>
        /// The id is recorded before the component is added, so Dispose removes each id that was
        /// passed on.
        /// </summary>
        private void AddObserver(int id, IXPComponent comp)
        {
            string strID = id.ToString();
			m_SdkIdList.Add(strID);
			m_ComponentManager.AddComponent(strID, comp);
        }

		private void updateLockStatus()
		{
			Enabled = (!m_bReadonly && !m_bLocked);
		}
	}
}
