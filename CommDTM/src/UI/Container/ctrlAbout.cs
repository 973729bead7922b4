namespace CommDTM.UI.Container
{
  using System;
  using System.ComponentModel;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;
  using CommDTM.UI.Display;
  using GuiControls.Containers;

  /// <summary>
  /// Container showing the about information.
  /// </summary>
  [ComVisible(true)]
  [ProgId("LORVINOR.HART.CommDTM.AboutControl")]
  [Guid("60A2B719-B248-4573-A9FC-4863480FADD3")]
  public class ctrlAbout : ctrlBaseContainer
  {
    #region Private Fields

    private ctrlDisplayAbout ctrlDisplayAbout;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private readonly Container components = null;

    #endregion

    #region COM Registration
    
    /// <summary>
    /// This function is called by COM to register the User Control in the repository,
    /// e.g. in Automation it will find the global Automation part and add it into the repository
    /// /// </summary>
    /// <param name="t">Type t of user control. We will retrieve the Guid out of the type so
    /// the programmer has to make sure that he has registered a valid GUID for the user control.
    /// The language idetnifier is determined through the current culture</param>
    [ComRegisterFunction()]
    private static void ComRegister(System.Type t)
    {
      FDTGuiContainer.ComRegisterGui(t);
    }

    [ComUnregisterFunction()]
    private static void ComUnregister(System.Type t)
    {
      FDTGuiContainer.ComUnregisterGui(t);
    }

    #endregion

    #region Constructors
    
    /// <summary>
    /// Default Constructor
    /// </summary>
    public ctrlAbout ()
      : base("")
    {
      // The empty name given to the base turns validation off, so Close and Apply write values
      // without any check.
      InitializeComponent();

      BackColor = UiConsts.CCOLOR_DEFBACKCOLOR;

      // Variable names are the enum member names as text, so renaming a DianavLocID or OBJID
      // member changes which variable is read.
      this.ctrlDisplayAbout.SetDisplayName(DianavLocID.MenuAbout.ToString());
      this.ctrlDisplayAbout.VariableDevice = OBJID.VarDtmName.ToString();
      this.ctrlDisplayAbout.VariableVersion = OBJID.VarDtmVersion.ToString();
      this.ctrlDisplayAbout.VariableBuildDate = OBJID.VarDtmBuildDate.ToString();
      this.ctrlDisplayAbout.VariableInstallPath = OBJID.VarDtmInstallPath.ToString();
      // The label and the device field both show the same name variable.
      this.ctrlDisplayAbout.VariableLabelDevice = OBJID.VarDtmName.ToString();
      this.ctrlDisplayAbout.VariableManufacturer = OBJID.VarDtmManufacturer.ToString();
    }
    #endregion 

    #region Public Methods

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if (disposing)
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #endregion

    #region Region Controls Initialization

    private void InitializeComponent()
    {
      this.ctrlDisplayAbout = new ctrlDisplayAbout();
      this.pnlMain.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlMain
      // 
      this.pnlMain.Controls.Add(this.ctrlDisplayAbout);
      this.pnlMain.Margin = new Padding(2, 2, 2, 2);
      this.pnlMain.Size = new System.Drawing.Size(859, 291);
      // 
      // ctrlDisplayAbout
      // 
      this.ctrlDisplayAbout.AutoScroll = true;
      this.ctrlDisplayAbout.AutoScrollMinSize = new System.Drawing.Size(683, 240);
      this.ctrlDisplayAbout.ClipRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
      this.ctrlDisplayAbout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ctrlDisplayAbout.Location = new System.Drawing.Point(0, 0);
      this.ctrlDisplayAbout.Margin = new Padding(2, 2, 2, 2);
      this.ctrlDisplayAbout.Name = "ctrlDisplayAbout";
      this.ctrlDisplayAbout.Size = new System.Drawing.Size(855, 287);
      this.ctrlDisplayAbout.TabIndex = 4;
      this.ctrlDisplayAbout.TabStop = false;
      // 
      // ctrlAbout
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Margin = new Padding(2, 2, 2, 2);
      this.Name = "ctrlAbout";
      this.Size = new System.Drawing.Size(859, 400);
      this.pnlMain.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion  

    #region Protected Methods  
    protected override void OnLoad(System.EventArgs e)
    {
      base.OnLoad(e);

      // Made visible after the base load has run, so the display appears only once the container
      // is loaded.
      this.ctrlDisplayAbout.Visible = true;
    }
    #endregion
  }
}
