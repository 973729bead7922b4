namespace CommDTM.UI.Container
{
  using System;
  using System.ComponentModel;
  using System.Runtime.InteropServices;
  using CommDTM.UI.Display;
  using GuiControls.Containers;

  /// <summary>
  /// Container showing the communication log.
  /// </summary>
  [ComVisible(true)]
  [ProgId("LORVINOR.HART.CommDTM.CommLogControl")]
  [Guid("AED90701-728F-46AC-B6A3-13621D2D1AFC")]
  public class ctrlCommunicationLog : ctrlBaseContainer
  {
    #region Private Fields

    private ctrlDisplayCommunicationLog ctrlDisplayCommunicationLog;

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

    public ctrlCommunicationLog () : base("")
    {
      // The empty name given to the base turns validation off, so Close writes and closes without
      // a check.
      InitializeComponent();
      BackColor = UiConsts.CCOLOR_DEFBACKCOLOR;

      // Only Close and Default are shown; Apply and Discard get empty names and are hidden.
      // Default takes its caption from the ButtonClean variable and clears the log.
      SetButtonVariables(OBJID.ButtonClose.ToString(), string.Empty, string.Empty, OBJID.ButtonClean.ToString());
    }

    #endregion 

    #region Public Methods

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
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
      this.ctrlDisplayCommunicationLog = new CommDTM.UI.Display.ctrlDisplayCommunicationLog();
      this.pnlMain.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlMain
      // 
      this.pnlMain.Controls.Add(this.ctrlDisplayCommunicationLog);
      this.pnlMain.Size = new System.Drawing.Size(456, 263);
      // 
      // ctrlDisplayCommunicationLog
      // 
      this.ctrlDisplayCommunicationLog.AutoScroll = true;
      this.ctrlDisplayCommunicationLog.AutoScrollMinSize = new System.Drawing.Size(511, 337);
      this.ctrlDisplayCommunicationLog.ClipRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
      this.ctrlDisplayCommunicationLog.DataPath = null;
      this.ctrlDisplayCommunicationLog.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ctrlDisplayCommunicationLog.LangId = null;
      this.ctrlDisplayCommunicationLog.Location = new System.Drawing.Point(0, 0);
      this.ctrlDisplayCommunicationLog.Margin = new System.Windows.Forms.Padding(0);
      this.ctrlDisplayCommunicationLog.Name = "ctrlDisplayCommunicationLog";
      this.ctrlDisplayCommunicationLog.Size = new System.Drawing.Size(452, 259);
      this.ctrlDisplayCommunicationLog.TabIndex = 4;
      this.ctrlDisplayCommunicationLog.TabStop = false;
      // 
      // ctrlCommunicationLog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Name = "ctrlCommunicationLog";
      this.Size = new System.Drawing.Size(456, 372);
      this.pnlMain.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion  

    #region Protected Methods

    protected override void OnLoad(System.EventArgs e)
    {
      base.OnLoad(e);
      // The display is made visible after the base load has run.
      this.ctrlDisplayCommunicationLog.Visible = true;
    }

    protected override void OnButtonClick_Default(object sender, EventArgs e)
    {
      // Replaces the base's empty Default handler: clears the log and neither validates nor writes
      // values.
      ctrlDisplayCommunicationLog.CleanLog();
    }

    #endregion    
  }
}
