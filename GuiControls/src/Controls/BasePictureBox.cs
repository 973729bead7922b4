/*
 * Shows an image whose file path comes from a variable. InitializeControl registers one observer
 * for the variable's value and validity. Updates are moved to the UI thread, where DoOnUpdate
 * passes the value to SetBitmap or toggles visibility. SetBitmap loads a file only when the path
 * differs from the last one, which GetValue returns. Lock and Unlock set m_bLocked, and
 * updateLockStatus derives Enabled from it and m_bReadonly.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SDKTYPELIBLib;

using GenericSDK.ControlBase;

using GuiControls.Interfaces;
using GuiControls.Classes;


namespace GuiControls.Controls
{
	/// <summary>
	/// Zusammenfassung für BasePictureBox.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class BasePictureBox : System.Windows.Forms.PictureBox, IBaseVariableManager, IBaseVariable
	{
	private IContainer components;
	/// <summary>
	/// Never changes after construction, so Enabled follows the lock state alone.
	/// </summary>
	readonly private bool m_bReadonly = false;
	private bool m_bLocked = false;

	private SDKTYPELIBLib.enumSDKAccessType m_SDKAccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_READ;
	/// <summary>
	/// Access type passed to the observer; it differs from m_SDKAccessType only after
	/// InitializeControl resolves ACCESS_UNDEFINED.
	/// </summary>
	private SDKTYPELIBLib.enumSDKAccessType m_UsedSDKAccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_READ;

	/// <summary>
	/// Last path requested, whether or not it loaded; SetBitmap compares against it to skip
	/// repeated loads.
	/// </summary>
	private string m_BitmapFilename = "";

	public string VariableName { get; set; } = "";

	public bool UseValidity { get; set; } = true;

	#region Construction and Destruction
	private IXPComponentManager m_ComponentManager = null;
	private ArrayList m_SdkIdList = null;

	private ObserverCallbackHelper m_ObserverCallbackHelper = null;

	public BasePictureBox()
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

		// ACCESS_UNDEFINED, set only through AccessType, makes the parent container decide the
		// access type.
		if (m_UsedSDKAccessType == SDKTYPELIBLib.enumSDKAccessType.ACCESS_UNDEFINED)
		{
			m_UsedSDKAccessType = CToolFunctions.GetContainerAccessType(Parent);
		}

		if(VariableName != "")
		{
			int iObserverId = SDKComponentObserverDesc.GetNextId();
			AddObserver(iObserverId, new CWSingleObserver(m_UsedSDKAccessType, VariableName,
				m_ObserverCallbackHelper, iObserverId,
				new enumSDKStdAttributeObserver[] {
					enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALUE,
					enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALIDITY
				}));
		}
	}

	void IBaseVariableManager.Lock()
	{
		// Disable Handling
		this.m_bLocked = true; 
		this.updateLockStatus();
	}

	void IBaseVariableManager.Unlock()
	{
		// Enable Handling
		this.m_bLocked = false; 
		this.updateLockStatus();
	}
	#endregion

		#region ObserverCallbackHandling
		private delegate void DoOnUpdateDelegate(int iVariable,
			enumSDKStdAttributeObserver enObserver, object newValue);

		private void DoOnUpdate(int iVariable,
			enumSDKStdAttributeObserver enObserver, object newValue)
		{
			switch(enObserver)
			{
				case enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALUE:
				{
					// Any value is turned into a path with ToString, and the result of SetBitmap
					// is ignored here.
					string sBitmapFilename = newValue.ToString();
					SetBitmap(sBitmapFilename);
					break;
				}

				case enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALIDITY:
					if(UseValidity)
					{
						// Validity maps straight to visibility, so an invalid variable hides the
						// picture.
						this.Visible = Convert.ToBoolean(newValue);
					}
					break;
			}
		}

		private void OnObserverUpdate(int iVariable,
			enumSDKStdAttributeObserver enObserver, object newValue)
		{
			// Updates are dropped once the control is disposed; cross-thread calls are queued to
			// the UI thread with BeginInvoke.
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
	bool IBaseVariable.UseHandling { get { return true; } set { ; } }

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

	public SDKTYPELIBLib.enumSDKAccessType AccessType
	{
		set
		{
			m_SDKAccessType = value;
			m_UsedSDKAccessType = value;
		}

		get { return m_SDKAccessType; }
	}

	[System.ComponentModel.DefaultValue(enumWriteValueMode.UseContainerSetting)]
	public enumWriteValueMode WriteValueMode { get { return enumWriteValueMode.UseContainerSetting; } set {;} }

	[System.ComponentModel.DefaultValue(false)]
	public bool ShowToBeWrittenState { get { return false; } set {;} }
	public enumSDKLabelUsage LabelUsage { get; set; }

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
		value = m_BitmapFilename;
		return true;
	}

	/// <summary>
	/// Only string values are accepted; anything else, including null, returns false without
	/// changing the image.
	/// </summary>
	public bool SetValue(object value)
	{
		bool rc = false;
		string sBitmapFilename = value as string;

		if(sBitmapFilename != null)
		{
			rc = SetBitmap(sBitmapFilename);
		}

		return rc;
	}
	#endregion


	private void AddObserver(int id, IXPComponent comp)
	{
		String strId = id.ToString();
		m_SdkIdList.Add(strId);
		m_ComponentManager.AddComponent(strId, comp);
	}

	/// <summary>
	/// Enabled is false while locked or read-only.
	/// </summary>
	private void updateLockStatus()
	{
		this.Enabled = !this.m_bReadonly && !this.m_bLocked;
	}

	/// <summary>
	/// Returns true when the path equals the last one or the file loads. It returns false when the
	/// file is missing or Bitmap throws, and the previous image then stays.
	/// </summary>
	private bool SetBitmap(string filename)
	{
		bool rc = false;

		if(filename != m_BitmapFilename)
		{
			// Stored before loading, so a path that failed once is not retried until a different
			// path has come in between.
			m_BitmapFilename = filename;

			if(System.IO.File.Exists(filename))
			{
				try
				{
					this.Image = new System.Drawing.Bitmap(filename);
					rc = true;
				}
				catch (Exception)
				{
				}
			}
		}
		else
		{
			// Same path as before, so nothing is reloaded even if the file changed on disk.
			rc = true;
		}
		return rc;
	}
	}
}
