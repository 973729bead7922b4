/*
 * Appends log messages from one variable to a list box. The variable's value carries a
 * one-character toggle prefix followed by the message, and a new line is added only when that
 * prefix changes, so repeating the same value adds nothing. InitializeControl registers a single
 * value observer, OnObserverUpdate moves callbacks to the UI thread, and DoOnUpdate does the
 * parsing and appending. Lock and Unlock just disable and enable the list.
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
	/// Zusammenfassung für BaseLogListBox.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class BaseLogListBox : System.Windows.Forms.ListBox, IBaseVariableManager, IBaseVariable
	{

	private IContainer components;

	public string VariableName { get; set; } = "";

	public SDKTYPELIBLib.enumSDKAccessType AccessType { get; set; } = SDKTYPELIBLib.enumSDKAccessType.ACCESS_READ;

	public bool UseValidity { get; set; } = true;

	#region Construction and Destruction
	private IXPComponentManager m_ComponentManager = null;
	private ArrayList m_SdkIdList = null;

	/// <summary>
	/// Prefix of the last value seen; a change in it marks a new message.
	/// </summary>
	private string m_ToggleString = "";
	/// <summary>
	/// True until the first value update, which only records the toggle, so a message already
	/// present at startup is not logged.
	/// </summary>
	private bool m_FirstCallFlag = true;

	private ObserverCallbackHelper m_ObserverCallbackHelper = null;

	public BaseLogListBox()
	{
		InitializeComponent();
		m_SdkIdList = new ArrayList();
		m_ObserverCallbackHelper = new ObserverCallbackHelper(new OnObserverUpdateDelegate(OnObserverUpdate));
	}
	/// <summary> 
	/// Die verwendeten Ressourcen bereinigen.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			// Each registered observer is removed, but only if InitializeControl ran and set the
			// component manager.
			if ((m_ComponentManager != null) &&
				(m_SdkIdList != null))
			{
				// Deregister all Observers
				for (int i = 0; i < m_SdkIdList.Count; i++)
				{
					m_ComponentManager.RemoveComponent((String) m_SdkIdList[i]);
				}
			}

			if(m_ObserverCallbackHelper != null)
			{
				m_ObserverCallbackHelper.Dispose();
			}

			if(components != null)
			{
				components.Dispose();
			}
		}

		m_SdkIdList = null;
		m_ObserverCallbackHelper = null;
		m_ComponentManager = null;

		base.Dispose( disposing );
	}

	#region Vom Komponenten-Designer generierter Code
	/// <summary>
	/// Erforderliche Methode für die Designerunterstützung. 
	/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
	/// </summary>
	private void InitializeComponent ()
	{
		this.components = new System.ComponentModel.Container();
	}
	#endregion
	#endregion


	#region IBaseVariableManager Member			
	void IBaseVariableManager.OnConnectionStatusChange(enumSDKConnectionState iStatus)
	{;}

	void IBaseVariableManager.InitializeControl(IXPComponentManager componentmanager,
		IBaseDisplayManager displaymanager, IBaseVariableWriter variablewriter)
	{
		m_ComponentManager = componentmanager;

		// With no variable name nothing is registered and the list stays empty.
		if(VariableName != "")
		{
			int id = SDKComponentObserverDesc.GetNextId();
			AddObserver(id, new CWSingleObserver(
				AccessType, VariableName,
				m_ObserverCallbackHelper, id,
				new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALUE }));
		}
	}

	void IBaseVariableManager.Lock()
	{
		// Disable Handling
		this.Enabled = false;
	}

	void IBaseVariableManager.Unlock()
	{
		// Enable Handling
		this.Enabled = true;
	}
	#endregion

		#region ObserverCallbackHandling
		private delegate void DoOnUpdateDelegate(int iVariable,
			enumSDKStdAttributeObserver enObserver, object newValue);

		private void DoOnUpdate(int iVariable,
			enumSDKStdAttributeObserver enObserver, object newValue)
		{
			// Example: a first update "Aready" stores toggle "A" without adding anything; a next
			// "Bdone" adds "done" and selects it; another "Bdone" adds nothing. An empty value
			// gives toggle "" and no item.
			if(enObserver == enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALUE)
			{
				string NewToggleString = "";

				string sValue = newValue.ToString();

				if(sValue.Length > 0)
				{
					NewToggleString = sValue.Substring(0,1);
					// A one-character value leaves an empty message, which changes the toggle but
					// adds no item.
					sValue = (sValue.Length > 1)?sValue.Substring(1):"";
				}

				if(m_ToggleString != NewToggleString)
				{
					m_ToggleString = NewToggleString;
		
					if(!m_FirstCallFlag && sValue != "")
					{
						// Carriage returns are shown as <CR> so a message stays on one line, and
						// the new item becomes the selected one.
						this.SelectedIndex = this.Items.Add(sValue.Replace("\r", "<CR>"));
					}
				}
				
				m_FirstCallFlag = false;
			}
		}

		private void OnObserverUpdate(int iVariable,
			enumSDKStdAttributeObserver enObserver, object newValue)
		{
			// Updates are dropped once the control is disposed; otherwise they are marshalled to
			// the UI thread.
			if (!this.IsDisposed)
			{
				if (this.InvokeRequired) 
				{
                    BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), 
						new object[] { iVariable, enObserver, newValue }); 
				}
				else
				{
					DoOnUpdate(iVariable, enObserver, newValue);
				}
			}
		}
		#endregion

	#region IBaseVariable Member			
	[System.ComponentModel.DefaultValue(true)]
	bool IBaseVariable.UseHandling { get; set; }


	[System.ComponentModel.DefaultValue(enumHandling.ReadWrite)]
	enumHandling IBaseVariable.Handling { get { return enumHandling.ReadWrite; } set { ; } }

	event DelegateOnChanged IBaseVariable.OnChanged
	{
		add { }
		remove { }
	}

	public bool ValidateVariable()
	{
		return false;
	}

	[System.ComponentModel.DefaultValue(false)]
	public bool ShowToBeWrittenState { get { return false; } set {;} }
	public enumSDKLabelUsage LabelUsage { get { return enumSDKLabelUsage.Text; } set {;} }

	[System.ComponentModel.DefaultValue(enumWriteValueMode.UseContainerSetting)]
	public enumWriteValueMode WriteValueMode { get { return enumWriteValueMode.AutoWrite; } set {;} }

	public bool WriteValue()
	{
		return true;
	}

	public bool DiscardUnsavedChanges()
	{
		return false;
	}

	/// <summary>
	/// The list has no single value, so GetValue and SetValue always report failure.
	/// </summary>
	public bool GetValue(ref object value)
	{
		return false;
	}

	public bool SetValue(object value)
	{
		return false;
	}
	#endregion

	/// <summary>
	/// Needs the component manager from InitializeControl; the string id is kept so Dispose can
	/// remove the observer.
	/// </summary>
	private void AddObserver(int id, IXPComponent comp)
	{
		String strId = id.ToString();
		m_SdkIdList.Add(strId);
		m_ComponentManager.AddComponent(strId, comp);
	}
	}
}
