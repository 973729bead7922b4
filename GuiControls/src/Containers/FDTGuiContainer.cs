/*
 * Hosts a COM-visible WinForms control for an FDT DTM user interface, with a fill panel for
 * derived content above an eight-panel status bar. IDtmActiveXControl.Init gets a GUI connector
 * from the DTM and passes the invoke id to its OnInit. It then registers this control as the
 * informer and runs the OnActiveXControlInit hook. PrepareToRelease hands the same invoke id back
 * and drops the connector. While a connector is held, the status-part and connection-state
 * callbacks are queued through the hidden invoker helper and shown on the status panels, with
 * icons read from embedded resources. Static helpers add and remove the COM control registry keys
 * for a given type.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CWBASEINTERFACESLib;
using Jigfdt.Fdt100;
using Microsoft.Win32;

#pragma warning disable SA1600 // Elements must be documented
namespace GuiControls.Containers
{
	/// <summary>
	/// Container for FDT ActiveX control.
	/// </summary>
	[Guid("E75C57F7-1219-4026-8EFB-DFDCAED76F03")]
	[ProgId("GuiControls.FDTUICONTAINER")]
	[ComVisible(true)]
	public class FDTGuiContainer : UserControl, IDtmActiveXControl, ICWGUIInformer, ICWGUILicense
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Panel 0 of the status bar. DoOnStateChanged writes the connection text and icon here,
		/// and DoSetStatusPart part 0 also targets it.
		/// </summary>
		private StatusBarPanel m_ConnectPanel;
		private StatusBarPanel m_Panel1;
		private StatusBarPanel m_Panel2;
		private StatusBarPanel m_Panel3;
		private StatusBarPanel m_Panel4;
		private StatusBarPanel m_Panel5;
		private StatusBarPanel m_Panel6;
		private StatusBarPanel m_Panel7;
		/// <summary>
		/// Sum of the widths of the panels left of m_Panel6, plus a 2-pixel gap for each, as built
		/// by the constructor: 122 + 24 + 122 + 24 + 24 + 24 = 340. OnResize uses it to stretch
		/// m_Panel6.
		/// </summary>
		private int m_Panel6Left = 0;
		protected Panel PanelContainer;

		/// <summary>
		/// Writes the Control, MiscStatus, TypeLib and Version subkeys under
		/// HKEY_CLASSES_ROOT\CLSID\{guid of t}. The CLSID key is opened rather than created, so it
		/// must already exist.
		/// </summary>
		protected static void ComRegisterGui(Type t)
		{
			string keyName = "CLSID\\" + t.GUID.ToString("B");
			using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey(keyName, true))
			{
				RegistryKey ctrlkey = rk.CreateSubKey("Control");
				ctrlkey.Close();
				using (RegistryKey key3 = rk.CreateSubKey("MiscStatus"))
				{
					key3.SetValue("", "131457");
				}
				using (RegistryKey key4 = rk.CreateSubKey("TypeLib"))
				{
					// The TypeLib default value is the type library guid of the assembly declaring
					// t, in braces format.
					Guid typeLibGuidForAssembly = Marshal.GetTypeLibGuidForAssembly(t.Assembly);
					key4.SetValue("", typeLibGuidForAssembly.ToString("B"));
				}
				using (RegistryKey key5 = rk.CreateSubKey("Version"))
				{
					Version asmversion = t.Assembly.GetName().Version;
					string version = $"{asmversion.Major}.{asmversion.Minor}";
					if (version == "0.0")
					{
						version = "1.0";
					}
					key5.SetValue("", version);
				}
			}
		}

		/// <summary>
		/// Deletes the whole CLSID key of t, including every subkey written by ComRegisterGui.
		/// DeleteSubKeyTree throws if the key does not exist.
		/// </summary>
		protected static void ComUnregisterGui(Type t)
		{
			string keyName = "CLSID\\" + t.GUID.ToString("B");
			Registry.ClassesRoot.DeleteSubKeyTree(keyName);
		}

		public FDTGuiContainer()
		{
			StatusBar myStatusBar = new StatusBar();
			PanelContainer = new System.Windows.Forms.Panel();
			SuspendLayout();
			// 
			// myStatusBar
			// 
			myStatusBar.Location = new System.Drawing.Point(0, 130);
			myStatusBar.Name = "StatusBar";
			myStatusBar.ShowPanels = true;
			myStatusBar.Size = new Size(456, 20);
			myStatusBar.TabIndex = 0;
			// 
			// m_ConnectPanel
			// 
			m_ConnectPanel = new System.Windows.Forms.StatusBarPanel();
			m_ConnectPanel.Width = 120;
			myStatusBar.Panels.Add(m_ConnectPanel);
			// Each panel left of m_Panel6 adds its width plus 2 pixels to m_Panel6Left; m_Panel6
			// and m_Panel7 are not counted.
			m_Panel6Left = m_Panel6Left + m_ConnectPanel.Width + 2;
			m_Panel1 = new System.Windows.Forms.StatusBarPanel();
			m_Panel1.Width = 22;
			myStatusBar.Panels.Add(m_Panel1);
			m_Panel6Left = m_Panel6Left + m_Panel1.Width + 2;
			m_Panel2 = new System.Windows.Forms.StatusBarPanel();
			m_Panel2.Width = 120;
			myStatusBar.Panels.Add(m_Panel2);
			m_Panel6Left = m_Panel6Left + m_Panel2.Width + 2;
			// 
			// m_Panel3
			// 
			m_Panel3 = new System.Windows.Forms.StatusBarPanel();
			m_Panel3.Width = 22;
			myStatusBar.Panels.Add(m_Panel3);
			m_Panel6Left = m_Panel6Left + m_Panel3.Width + 2;
			// 
			// m_Panel4
			// 
			m_Panel4 = new System.Windows.Forms.StatusBarPanel();
			m_Panel4.Width = 22;
			myStatusBar.Panels.Add(m_Panel4);
			m_Panel6Left = m_Panel6Left + m_Panel4.Width + 2;
			// 
			// m_Panel5
			// 
			m_Panel5 = new System.Windows.Forms.StatusBarPanel();
			m_Panel5.Width = 22;
			myStatusBar.Panels.Add(m_Panel5);
			m_Panel6Left = m_Panel6Left + m_Panel5.Width + 2;
			// 
			// m_Panel6
			// 
			m_Panel6 = new System.Windows.Forms.StatusBarPanel();
			m_Panel6.Width = 22;
			myStatusBar.Panels.Add(m_Panel6);
			// 
			// m_Panel7
			// 
			m_Panel7 = new System.Windows.Forms.StatusBarPanel();
			m_Panel7.Width = 28;
			myStatusBar.Panels.Add(m_Panel7);
			// 
			// PanelContainer
			// 
			PanelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			PanelContainer.Location = new System.Drawing.Point(0, 0);
			PanelContainer.Name = "panelContainer";
			PanelContainer.Size = new System.Drawing.Size(456, 130);
			PanelContainer.TabIndex = 1;
			// The fill panel is added before the status bar, so the bar, later in the collection,
			// is docked first along the bottom and the panel fills what remains. base.Controls is
			// needed because this class's Controls property points into PanelContainer.
			base.Controls.Add(PanelContainer);
			base.Controls.Add(myStatusBar);
			ResumeLayout(false);
			InitializeComponent();

			// Invoke, BeginInvoke and InvokeRequired on this control all forward to this helper,
			// and Dispose releases it.
			m_InvokeHelper = new Forms.frmHiddenInvokerHelper();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
				m_InvokeHelper?.Dispose();
				m_InvokeHelper = null;
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			// 
			// CWFDTGuiContainer
			// 
			Name = "CWFDTGuiContainer";
			Size = new System.Drawing.Size(456, 150);
			ResumeLayout(false);
		}

		/// <summary>
		/// Set only by Init and reset to null by PrepareToRelease or any failed Init. The informer
		/// callbacks check it and drop updates while it is null.
		/// </summary>
		public ICWGUIConnector GuiConnector { get; private set; } = null;

		#region IDtmActiveXControl Members

		public string InvokeId { get; private set; } = "";
		/// <summary>
		/// Returns false when dtm does not offer ICWGUIConnProvider, when no connector comes back,
		/// when OnInit or OnActiveXControlInit returns false, or when any step throws. Each failure
		/// after the connector was fetched resets GuiConnector to null.
		/// </summary>
		bool IDtmActiveXControl.Init(string invokeId, string functionCall, IDtm dtm)
		{
			bool bRetVal = false;
			ICWGUIConnProvider guiConnProvider = dtm as ICWGUIConnProvider;
			if (guiConnProvider != null)
			{
				try
				{
					GuiConnector = guiConnProvider.GetGuiConnector();
					if (GuiConnector != null)
					{
						InvokeId = invokeId;
						bRetVal = GuiConnector.OnInit(invokeId, functionCall);
						if (bRetVal)
						{
							(GuiConnector as ICWGUIConnector2)?.SetGuiInformer(invokeId, this);
						}
						else
						{
							MessageBox.Show("IDtmActiveXControl.Init failed: GuiConnector.OnInit failed");
							GuiConnector = null;
						}
					}

					// Mark the component ready
					if (bRetVal)
					{
						// The derived hook runs only after the connector accepted OnInit, so
						// overrides can use GuiConnector; returning false undoes the connection.
						bRetVal = OnActiveXControlInit();
						if (!bRetVal)
						{
							GuiConnector = null;
						}
					}
				}
				catch (Exception ex)
				{
					GuiConnector = null;
					bRetVal = false;
					MessageBox.Show("IDtmActiveXControl.Init failed: " + ex.Message);
				}
			}

			return bRetVal;
		}

		/// <summary>
		/// With no connector held this reports true. Otherwise it returns the connector's answer
		/// for the stored InvokeId and drops the connector either way, so later callbacks are
		/// ignored.
		/// </summary>
		bool IDtmActiveXControl.PrepareToRelease()
		{
			bool bRetVal = false;
			try
			{
				bRetVal = true;
				if (GuiConnector != null)
				{
					bRetVal = GuiConnector.OnPrepareToRelease(InvokeId);
					GuiConnector = null;
				}
			}
			catch (Exception ex)
			{
				GuiConnector = null;
				bRetVal = false;
				MessageBox.Show("IDtmActiveXControl.PrepareToRelease failed: " + ex.Message);
			}

			return bRetVal;
		}

		#endregion

		#region SetCustomLock method

		void ICWGUIInformer.SetCustomLock(byte colBGRed, byte colBGGreen, byte colBGBlue, string bstrImagePath, bool bTransparent)
		{

		}

		#endregion

		#region SetStatusPart method

		private delegate void DelegateSetStatusPart(int iPart, int idIcon, string bstrText);

		/// <summary>
		/// Runs through BeginInvoke, so disposal or release may have happened after the call was
		/// queued; both are checked again here. Parts 0 to 7 pick a panel, any other part is
		/// ignored, and exceptions are swallowed.
		/// </summary>
		private void DoSetStatusPart(int iPart, int idIcon, string bstrText)
		{
			if (IsDisposed || GuiConnector == null)
			{
				return;
			}
			try
			{
				StatusBarPanel panel = null;

				switch (iPart)
				{
					case (0):
						panel = m_ConnectPanel;
						break;
					case (1):
						panel = m_Panel1;
						break;
					case (2):
						panel = m_Panel2;
						break;
					case (3):
						panel = m_Panel3;
						break;
					case (4):
						panel = m_Panel4;
						break;
					case (5):
						panel = m_Panel5;
						break;
					case (6):
						panel = m_Panel6;
						break;
					case (7):
						panel = m_Panel7;
						break;
				}
				if (panel != null)
				{
					// An icon id of 3, for example, loads the resource
					// GuiControls.Resources.ICON_3.ico; if no such resource exists, the panel's
					// icon is cleared.
					SetPanel(panel, bstrText, "ICON_" + idIcon.ToString() + ".ico");
				}
			}
			catch (Exception)
			{

			}
		}

		void ICWGUIInformer.SetStatusPart(int iPart, int idIcon, string bstrText)
		{
			if (IsDisposed)
			{
				return;
			}
			if (GuiConnector != null)
			{
				// Within this class BeginInvoke resolves to the new method below, so the call is
				// queued through m_InvokeHelper rather than through this control's own handle.
				BeginInvoke(new DelegateSetStatusPart(DoSetStatusPart), new object[] { iPart, idIcon, bstrText });
			}
		}
		#endregion

		#region SetCustomStatusPart method

		void ICWGUIInformer.SetCustomStatusPart(int iPart, string bstrIconPath, string bstrText, int nWidth)
		{
		}

		#endregion

		#region SetState

		private delegate void DelegateOnStateChanged(int iState);

		/// <summary>
		/// Maps states 7, 8, 9 and 12 to connect-panel text and icons. Any other state shows "No
		/// connection" and also clears the text and icon of m_Panel1.
		/// </summary>
		private void DoOnStateChanged(int iState)
		{
			if (IsDisposed || GuiConnector == null)
			{
				return;
			}
			try
			{
				switch (iState)
				{
					case (7):
						SetPanel(m_ConnectPanel, "Connecting...", "connect.ico");
						break;
					case (8):
						SetPanel(m_ConnectPanel, "Connected", "connected.ico");
						break;
					case (9):
						SetPanel(m_ConnectPanel, "Disconnecting...", "end_connection.ico");
						break;
					case (12):
						SetPanel(m_ConnectPanel, "Checking device...", "connect.ico");
						break;
					default:
						SetPanel(m_ConnectPanel, "No connection", "no_connection.ico");
						SetPanel(m_Panel1, "", "");
						break;
				}
			}
			catch (Exception)
			{

			}
		}

		void ICWGUIInformer.OnStateChanged(int iState)
		{
			if (IsDisposed)
			{
				return;
			}
			if (GuiConnector != null)
			{
				BeginInvoke(new DelegateOnStateChanged(DoOnStateChanged), new object[] { iState });
			}
		}

		#endregion

		#region SetLock method
		void ICWGUIInformer.SetLock(bool bLock)
		{

		}

		#endregion

		#region ICWGUILicense Members
		void ICWGUILicense.SetLicenseStatus(bool bShowStatus, int iStatusHeight, bool bUseExternBitmap, string bstrImagePath, int iTextXPos, string bstrText, int colFGRed, int colFGGreen, int colFGBlue, int colBGRed, int colBGGreen, int colBGBlue, string strFontName, int iFontHeight, bool bBold, bool bItalic)
		{

		}

		#endregion

		/// <summary>
		/// Keeps m_Panel6 filling the space left of m_Panel7. At the designed width of 456 with
		/// m_Panel6Left at 340, it becomes 456 - 340 - 30 = 86 pixels.
		/// </summary>
		protected override void OnResize(System.EventArgs evtArgs)
		{
			base.OnResize(evtArgs);
			if (m_Panel6 != null)
			{
				try
				{
					if ((this.Width - m_Panel6Left) > 0)
					{
						m_Panel6.Width = this.Width - m_Panel6Left - 30;
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// An empty iconname, or a name with no matching embedded resource under
		/// GuiControls.Resources, leaves the panel without an icon.
		/// </summary>
		private void SetPanel(StatusBarPanel panel, string text, string iconname)
		{
			Icon panelIcon = null;
			panel.Text = text;

			if (iconname != "")
			{
				Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("GuiControls.Resources." + iconname);
				if (resource != null)
				{
					panelIcon = new Icon(resource);
				}
			}
			panel.Icon = panelIcon;
		}

		/// <summary>
		/// Called at the end of a successful Init. The base version accepts; a derived class can
		/// return false to make Init fail.
		/// </summary>
		protected virtual bool OnActiveXControlInit()
		{
			return true;
		}
		#region InvokeHelper
		// Wrapping UI-Thread switch for simplicity
		private Forms.frmHiddenInvokerHelper m_InvokeHelper;

		public new void Invoke(Delegate method)
		{
			m_InvokeHelper.Invoke(method);
		}
		public new void Invoke(Delegate method, params object[] args)
		{
			m_InvokeHelper.Invoke(method, args);
		}

		public new IAsyncResult BeginInvoke(Delegate method)
		{
			return m_InvokeHelper.BeginInvoke(method);
		}

		public new IAsyncResult BeginInvoke(Delegate method, params object[] args)
		{
			return m_InvokeHelper.BeginInvoke(method, args);
		}

		/// <summary>
		/// Hides UserControl.Controls, so children added by derived classes or callers go into
		/// PanelContainer above the status bar.
		/// </summary>
		public new Control.ControlCollection Controls
		{
			get { return PanelContainer.Controls; }
		}

		public new bool InvokeRequired
		{
			get { return m_InvokeHelper.InvokeRequired; }
		}
		#endregion
	}
}
#pragma warning restore SA1600 // Elements must be documented
