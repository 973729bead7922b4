namespace CommDTM.UI.Container
{
  #region Imports

  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;
  using Microsoft.Win32;
  using CommDTM.UI.Controls;
  using GuiControls.Containers;

  #endregion
  
  /// <summary>
  /// Base container with a header, a main panel and a button bar.
  /// </summary>
  [ComVisible(true)]
  public class ctrlBaseContainer : FDTGuiControlContainer
  {
    #region Private Fields

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private readonly System.ComponentModel.Container components = null;

    private Panel panel1;
    private Panel pnlButtons;
    private GuiControls.Controls.BaseButton btDefault;
    private GuiControls.Controls.BaseButton btApply;
    private GuiControls.Controls.BaseButton btDiscard;
    private GuiControls.Controls.BaseButton btClose;
    private CommDTM.UI.Controls.ctrlHeaderControl ctrlHeaderControl1;

    private readonly string m_LastValidateFailVariable;

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="lastvalidatefailvariable">Name of the variable that stores what variable failed last time validation was carried out.</param>
    /// <param name="handledisplays">Indicates whether the Display scanning should be handled by this container or not.</param>
    public ctrlBaseContainer(string lastvalidatefailvariable, bool handledisplays) : base(handledisplays) 
    {
      InitializeComponent();

      // A null or empty name turns validation off: ValidateValues then returns true without
      // calling BeforeValidateValues.
      m_LastValidateFailVariable = lastvalidatefailvariable;

      // These must come after InitializeComponent, which sets UseValidity to true on every button
      // and would overwrite them.
      this.btClose.UseValidity = false;
      this.btApply.UseValidity = false;
      this.btDefault.UseValidity = false;
      this.btDiscard.UseValidity = false; 
    }

    /// <summary>
    /// Passes no variable name, so validation is always skipped.
    /// </summary>
    public ctrlBaseContainer()
      : this(null, true)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="lastvalidatefailvariable">Name of the variable that stores what variable failed last time validation was carried out.</param>
    public ctrlBaseContainer(string lastvalidatefailvariable)
      : this(lastvalidatefailvariable, true)
    {
    }

    #endregion

    #region Overidden Methods
    /// <summary>
    /// This function is called by COM to register the User Control in the repository,
    /// e.g. in Automation it will find the global Automation part and add it into the repository
    /// /// </summary>
    /// <param name="t">Type t of user control. We will retrieve the Guid out of the type so
    /// the programmer has to make sure that he has registered a valid GUID for the user control.</param>
    [ComRegisterFunction()]
    private static void ComRegister(System.Type t)
    {
      // Build SubKey Tree Representation
      string strSubKey = @"CLSID\" + t.GUID.ToString("B");

      // The CLSID key of the registered type is opened, not created, so it must already exist when
      // this runs.
      using (RegistryKey rkCLSIDSubKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(strSubKey, true))
      {
        // Control
        rkCLSIDSubKey.CreateSubKey("Control").Close();

        // MiscStatus
        using (RegistryKey rkMiscStatus = rkCLSIDSubKey.CreateSubKey("MiscStatus"))
        {
          rkMiscStatus.SetValue(String.Empty, "131457");
        }

        // TypeLib
        using (RegistryKey rkTypeLib = rkCLSIDSubKey.CreateSubKey("TypeLib"))
        {
          Guid libidGuid = Marshal.GetTypeLibGuidForAssembly(t.Assembly);
          rkTypeLib.SetValue(String.Empty, libidGuid.ToString("B"));
        }

        // Version
        using (RegistryKey rkVersion = rkCLSIDSubKey.CreateSubKey("Version"))
        {
          Version version = t.Assembly.GetName().Version;
          string strVersion = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", version.Major, version.Minor);
          // An unversioned assembly (0.0.x.x) registers as 1.0.
          if (strVersion == "0.0") strVersion = "1.0";
          rkVersion.SetValue(String.Empty, strVersion);
        }
      }
    }

    [ComUnregisterFunction()]
    private static void ComUnregister(System.Type t)
    {
      string keyName = @"CLSID\" + t.GUID.ToString("B");

      // Removes the type's whole CLSID tree; DeleteSubKeyTree throws if the key is absent.
      Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(keyName);
    }
    #endregion

    #region Dipose / Private/ Public
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.panel1 = new System.Windows.Forms.Panel();
      this.pnlMain = new System.Windows.Forms.Panel();
      this.ctrlHeaderControl1 = new CommDTM.UI.Controls.ctrlHeaderControl();
      this.pnlButtons = new System.Windows.Forms.Panel();
      this.btDefault = new GuiControls.Controls.BaseButton();
      this.btApply = new GuiControls.Controls.BaseButton();
      this.btDiscard = new GuiControls.Controls.BaseButton();
      this.btClose = new GuiControls.Controls.BaseButton();
      this.PanelContainer.SuspendLayout();
      this.panel1.SuspendLayout();
      this.pnlButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // PanelContainer
      // 
      this.PanelContainer.Controls.Add(this.panel1);
      this.PanelContainer.Size = new System.Drawing.Size(754, 383);
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.pnlMain);
      this.panel1.Controls.Add(this.ctrlHeaderControl1);
      this.panel1.Controls.Add(this.pnlButtons);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new Point(0, 0);
      this.panel1.Margin = new Padding(2, 2, 2, 2);
      this.panel1.Name = "panel1";
      this.panel1.Size = new Size(754, 383);
      this.panel1.TabIndex = 41;
      // 
      // panelMain
      // 
      this.pnlMain.BackColor = System.Drawing.SystemColors.Control;
      this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlMain.Location = new System.Drawing.Point(0, 83);
      this.pnlMain.Name = "panelMain";
      this.pnlMain.Size = new System.Drawing.Size(754, 263);
      this.pnlMain.TabIndex = 43;
      // 
      // ctrlHeaderControl1
      // 
      this.ctrlHeaderControl1.Dock = System.Windows.Forms.DockStyle.Top;
      this.ctrlHeaderControl1.Location = new System.Drawing.Point(0, 0);
      this.ctrlHeaderControl1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
      this.ctrlHeaderControl1.Name = "ctrlHeaderControl1";
      this.ctrlHeaderControl1.Size = new System.Drawing.Size(754, 83);
      this.ctrlHeaderControl1.TabIndex = 42;
      // 
      // pnlButtons
      // 
      this.pnlButtons.Controls.Add(this.btDefault);
      this.pnlButtons.Controls.Add(this.btApply);
      this.pnlButtons.Controls.Add(this.btDiscard);
      this.pnlButtons.Controls.Add(this.btClose);
      this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnlButtons.Location = new System.Drawing.Point(0, 346);
      this.pnlButtons.Name = "pnlButtons";
      this.pnlButtons.Size = new System.Drawing.Size(754, 37);
      this.pnlButtons.TabIndex = 41;
      this.pnlButtons.Visible = false;
      // 
      // btDefault
      // 
      this.btDefault.AccessType = SDKTYPELIBLib.enumSDKAccessType.enumSDKAccessType_PersistWrite;
      this.btDefault.Enabled = false;
      this.btDefault.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
      this.btDefault.Location = new System.Drawing.Point(6, 8);
      this.btDefault.Name = "btDefault";
      this.btDefault.Size = new System.Drawing.Size(86, 22);
      this.btDefault.TabIndex = 41;
      this.btDefault.Text = "#Default#";
      this.btDefault.UseValidity = true;
      this.btDefault.UseValueColor = false;
      this.btDefault.ValueColor = System.Drawing.SystemColors.Control;
      this.btDefault.VariableName = "ButtonDefault";
      this.btDefault.Click += new System.EventHandler(this.btDefault_Click);
      // 
      // btApply
      // 
      this.btApply.AccessType = SDKTYPELIBLib.enumSDKAccessType.enumSDKAccessType_PersistWrite;
      this.btApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btApply.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
      this.btApply.Location = new System.Drawing.Point(482, 8);
      this.btApply.Name = "btApply";
      this.btApply.Size = new System.Drawing.Size(86, 22);
      this.btApply.TabIndex = 42;
      this.btApply.Text = "#Apply#";
      this.btApply.UseValidity = true;
      this.btApply.UseValueColor = false;
      this.btApply.ValueColor = System.Drawing.SystemColors.Control;
      this.btApply.VariableName = "ButtonApply";
      this.btApply.Click += new System.EventHandler(this.btApply_Click);
      // 
      // btDiscard
      // 
      this.btDiscard.AccessType = SDKTYPELIBLib.enumSDKAccessType.enumSDKAccessType_PersistWrite;
      this.btDiscard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btDiscard.Enabled = false;
      this.btDiscard.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
      this.btDiscard.Location = new System.Drawing.Point(572, 8);
      this.btDiscard.Name = "btDiscard";
      this.btDiscard.Size = new System.Drawing.Size(86, 22);
      this.btDiscard.TabIndex = 43;
      this.btDiscard.Text = "#Discard#";
      this.btDiscard.UseValidity = true;
      this.btDiscard.UseValueColor = false;
      this.btDiscard.ValueColor = System.Drawing.SystemColors.Control;
      this.btDiscard.VariableName = "ButtonDiscard";
      this.btDiscard.Click += new System.EventHandler(this.btDiscard_Click);
      // 
      // btClose
      // 
      this.btClose.AccessType = SDKTYPELIBLib.enumSDKAccessType.enumSDKAccessType_PersistWrite;
      this.btClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btClose.Enabled = false;
      this.btClose.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
      this.btClose.Location = new System.Drawing.Point(664, 8);
      this.btClose.Name = "btClose";
      this.btClose.Size = new System.Drawing.Size(86, 22);
      this.btClose.TabIndex = 44;
      this.btClose.Text = "#Close#";
      this.btClose.UseValidity = true;
      this.btClose.UseValueColor = false;
      this.btClose.ValueColor = System.Drawing.SystemColors.Control;
      this.btClose.VariableName = "ButtonClose";
      this.btClose.Click += new System.EventHandler(this.btClose_Click);
      // 
      // ctrlBaseContainer
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Name = "ctrlBaseContainer";
      this.Size = new Size(754, 403);
      this.PanelContainer.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.pnlButtons.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Guard first: with no variable name, neither the pre-validation hook nor the check runs.
    /// </summary>
    private bool ValidateValues()
    {
      if (string.IsNullOrEmpty(m_LastValidateFailVariable))
      {
        return true;
      }

      BeforeValidateValues();

      return ValidateValues(m_LastValidateFailVariable);
    }

    private void btApply_Click(object sender, EventArgs e)
    {
      OnButtonClick_Apply(sender, e);
    }

    protected virtual void OnButtonClick_Apply(object sender, EventArgs e)
    {
      // Nothing is written if validation fails.
      if (ValidateValues())
      {
        WriteValues();
      }
    }

    private void btClose_Click(object sender, EventArgs e)
    {
      OnButtonClick_Close(sender, e);
    }

    protected virtual void OnButtonClick_Close(object sender, EventArgs e)
    {
      // Values are written before the UI closes. A failed validation keeps the UI open with
      // nothing saved.
      if (ValidateValues())
      {
        WriteValues();
        CloseUI();
      }
    }

    private void btDiscard_Click(object sender, EventArgs e)
    {
      OnButtonClick_Discard(sender, e);
    }

    protected virtual void OnButtonClick_Discard(object sender, EventArgs e)
    {
      DiscardUnsavedChanges();
    }

    private void btDefault_Click(object sender, EventArgs e)
    {
      OnButtonClick_Default(sender, e);
    }

    /// <summary>
    /// Does nothing here; pages override it, as the log page does to clear its log.
    /// </summary>
    protected virtual void OnButtonClick_Default(object sender, EventArgs e)
    {
      
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);

      // Skips layout until the buttons exist.
      if (btClose != null)
      {
        // Right-aligns Close, Discard and Apply with 4-pixel gaps; Default is not moved. At width
        // 754 with 86-wide buttons: Close 664, Discard 574, Apply 484. At a width of 94 or less,
        // Close sits at 4 and the others move to negative positions.
        btClose.Left = (this.Width > btClose.Width + 8) ? this.Width - btClose.Width - 4 : 4;
        btDiscard.Left = btClose.Left - btDiscard.Width - 4;
        btApply.Left = btDiscard.Left - btApply.Width - 4;
      }
    }
    /// <summary>
    /// Gets the main panel holding controls.
    /// </summary>
    protected Panel pnlMain { get; private set; }

    /// <summary>
    /// Performs any adjustment of values before before validation is carried out.
    /// </summary>
    protected virtual void BeforeValidateValues()
    {
      
    }
    #endregion

    #region Protected Methods


    /// <summary>
    /// Performs any 'Default' actions. E.g. Resetting values to their defualt values.
    /// </summary>
    protected virtual void ResetToDefaults()
    {
      
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Sets the variable names for buttons.
    /// </summary>
    /// <param name="varclose">Name of the variable that stores the caption to use on the 'Close' button.</param>
    /// <param name="varapply">Name of the variable that stores the caption to use on the 'Apply' button.</param>
    /// <param name="vardiscard">Name of the variable that stores the caption to use on the 'Discard' button.</param>
    /// <param name="vardefault">Name of the variable that stores the caption to use on the 'Default' button.</param>
    public void SetButtonVariables(string varclose, string varapply, string vardiscard, string vardefault)
    {
      // A null or empty name hides its button. The bar shows only if at least one name is given,
      // so four empty names hide it.
      bool showpanel = false;
      if (!string.IsNullOrEmpty(varclose))
      {
        showpanel = true;
        btClose.VariableName = varclose;
        btClose.Visible = true;
      }
      else
      {
        btClose.Visible = false;
      }

      if (!string.IsNullOrEmpty(varapply))
      {
        showpanel = true;
        btApply.VariableName = varapply;
        btApply.Visible = true;
      }
      else
      {
        btApply.Visible = false;
      }

      if (!string.IsNullOrEmpty(vardiscard))
      {
        showpanel = true;
        btDiscard.VariableName = vardiscard;
        btDiscard.Visible = true;
      }
      else
      {
        btDiscard.Visible = false;
      }

      if (!string.IsNullOrEmpty(vardefault))
      {
        showpanel = true;
        btDefault.VariableName = vardefault;
        btDefault.Visible = true;
      }
      else
      {
        btDefault.Visible = false;
      }

      pnlButtons.Visible = showpanel;
    }

    #endregion
  }
}
