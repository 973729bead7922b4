namespace CommDTM.UI.Container
{
  #region Imports

  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Runtime.InteropServices;
  using CommDTM.UI.Display;
  using GuiControls.Containers;
  using SDKTYPELIBLib;

  #endregion

  /// <summary>
  /// Container showing the address assignment list.
  /// </summary>
  [ComVisible(true)]
  [ProgId("LORVINOR.HART.CommDTM.AdrAssignCtrl")]
  [Guid("98BF1032-EB57-455C-BDF2-E6C582B0653D")]
  public class ctrlAddressAssignmentList : ctrlBaseContainer
  {
    #region Private Fields

    private ctrlDisplayAddressAssignmentList ctrlDisplayAddressAssignmentList;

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
    ///  Constructor
    /// </summary>
    public ctrlAddressAssignmentList()
      : base("MenuAddressAssignmentList")
    {
      // Unlike the other pages, this one passes a variable name to the base. Apply and Close
      // therefore call BeforeValidateValues and validate against that name before writing.
      InitializeComponent();

      BackColor = UiConsts.CCOLOR_DEFBACKCOLOR;

      // A close requested by the display goes straight to CloseUI.
      ctrlDisplayAddressAssignmentList.CloseRequested += ctrlDisplayAddressAssignmentList_CloseRequested;

      // The display name is the enum member name as text.
      ctrlDisplayAddressAssignmentList.SetDisplayName(OBJID.MenuAddressAssignmentList.ToString());
    }

    #endregion 

    #region Public Methods

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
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
      this.ctrlDisplayAddressAssignmentList = new CommDTM.UI.Display.ctrlDisplayAddressAssignmentList();
      this.pnlMain.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlMain
      // 
      this.pnlMain.Controls.Add(this.ctrlDisplayAddressAssignmentList);
      this.pnlMain.Size = new System.Drawing.Size(456, 263);
      // 
      // ctrlDisplayAddressAssignmentList
      // 
      this.ctrlDisplayAddressAssignmentList.ClipRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
      this.ctrlDisplayAddressAssignmentList.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ctrlDisplayAddressAssignmentList.Location = new System.Drawing.Point(0, 0);
      this.ctrlDisplayAddressAssignmentList.Name = "ctrlDisplayAddressAssignmentList";
      this.ctrlDisplayAddressAssignmentList.Size = new System.Drawing.Size(452, 259);
      this.ctrlDisplayAddressAssignmentList.TabIndex = 4;
      this.ctrlDisplayAddressAssignmentList.TabStop = false;
      // 
      // ctrlAddressAssignmentList
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Name = "ctrlAddressAssignmentList";
      this.Size = new System.Drawing.Size(456, 372);
      this.pnlMain.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion  

    #region Protected Methods

    protected override void OnLoad(System.EventArgs e)
    {
      base.OnLoad(e);
      this.ctrlDisplayAddressAssignmentList.Visible = true;
    }

    protected override void OnInitialized()
    {
      this.ctrlDisplayAddressAssignmentList.SDKManager = SDKManager;
      base.OnInitialized();
    }

    protected override void OnLock()
    {
      // The display is locked before the base handler runs, so it follows the container's lock
      // state.
      this.ctrlDisplayAddressAssignmentList.Locked = true;

      base.OnLock();
    }

    protected override void OnUnlock()
    {
      // Unlocked in the same order as locking: the display first, then the base.
      this.ctrlDisplayAddressAssignmentList.Locked = false;

      base.OnUnlock();
    }

    #endregion    

    #region Private Methods

    private void ctrlDisplayAddressAssignmentList_CloseRequested(object sender, EventArgs e)
    {
      // Closes without validating or writing values, unlike the Close button of the base
      // container.
      CloseUI();
    }
    #endregion
  }
}
