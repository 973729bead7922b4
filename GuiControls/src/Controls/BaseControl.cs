using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using GenericSDK.ControlBase;
using Jigfdt.Classes;
using GuiControls.Interfaces;
using SDKTYPELIBLib;

namespace GuiControls.Controls
{
    // -----------------------------------------------------------------------------    
    /// <summary>
    /// A class to define a base control to be used in various containers
    /// </summary>
    // -----------------------------------------------------------------------------    
    [ComVisible(false)]
    public class BaseControl : UserControl, IBaseVariableManager
    {
        #region private constants
        /// <summary>
        /// Border width in pixels. It sets both the inset applied in WM_NCCALCSIZE and the pen
        /// width in PaintNonClientArea, so the drawn frame exactly fills the strip taken from the
        /// client area.
        /// </summary>
        private const int CBORDERWIDTH = 1;
        #endregion


        #region types
        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Delegate for updating a labels text
        /// </summary>
        // -----------------------------------------------------------------------------    
        public delegate void OnLabelUpdateDelegate(string variablename, string label);

        /// <summary>
        /// Field order must match the Win32 RECT, because Marshal.PtrToStructure copies the fields
        /// in declaration order.
        /// </summary>
        private struct WinAPI_RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Only rgrc0 is read back and changed. The other members exist so the layout is the same
        /// size as NCCALCSIZE_PARAMS.
        /// </summary>
        private struct WinAPI_NCCALCSIZE_PARAMS
        {
            public WinAPI_RECT rgrc0;
            public WinAPI_RECT rgrc1;
            public WinAPI_RECT rgrc2;
            public IntPtr      lppos;
        }

        /// <summary>
        /// SWP_FRAMECHANGED and SWP_DRAWFRAME are both 32, so combining them sets a single bit.
        /// </summary>
        private struct WinAPI_SWP
        {
            public const int SWP_NOSIZE     =  1;
            public const int SWP_NOMOVE     =  2;
            public const int SWP_NOZORDER   =  4;
            public const int SWP_NOACTIVATE = 16;
            public const int SWP_FRAMECHANGED = 32;
            public const int SWP_DRAWFRAME = 32;
        }
        #endregion


        // private members
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created in the constructor with only a label-module callback. It is disposed in Dispose
        /// so no further updates reach a dead control.
        /// </summary>
        private GuiControls.Classes.ObserverCallbackHelper m_ObserverCallbackHelper = null;
        /// <summary>
        /// Value/label pairs collected by AddSDKComponent. Only entries present when
        /// InitializeControl runs are handed to the component manager.
        /// </summary>
        private System.Collections.ArrayList m_SDKComponentList = new System.Collections.ArrayList();
        /// <summary>
        /// Label observers. The list keeps every entry, and InitializeControl registers each entry
        /// it holds.
        /// </summary>
        private System.Collections.ArrayList m_SDKComponentObserverList = new System.Collections.ArrayList();


        /// <summary>
        /// Default constructor
        /// </summary>
        public BaseControl() : base()
        {
            InitializeComponent();

            // The value callback is null: this control only reacts to label-module updates, which
            // are routed to OnLabelObserverUpdate.
            m_ObserverCallbackHelper = new GuiControls.Classes.ObserverCallbackHelper(null, OnLabelObserverUpdate);
        }
        /// <summary>
        /// Chains to the default constructor, so the callback helper exists before the border flag
        /// is applied.
        /// </summary>
        public BaseControl(bool showborder) : this()
        {
            // ShowBorder is only read when the frame is recalculated (WM_NCCALCSIZE) and when the
            // non-client area is painted.
            ShowBorder = showborder;
        }

        #region user code
        /// <summary>
        /// Returns a DC for the whole window, including the non-client strip. Each call must be
        /// paired with ReleaseDC.
        /// </summary>
        [DllImport("User32.dll", SetLastError = false)]
        static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("User32.dll", SetLastError = false)]
        static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// Used only from OnResize to force the frame to be recalculated.
        /// </summary>
        [DllImport("user32.dll")]
        #region member function declarations
        static extern bool SetWindowPos(
          IntPtr hWnd,            // window handle
          IntPtr hWndInsertAfter, // placement-order handle
          Int32  X,               // horizontal position
          Int32  Y,               // vertical position
          Int32  cx,              // width
          Int32  cy,              // height
          uint   uFlags           // window-positioning options
        );
        #endregion
        #endregion

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Flag to determine if the contols size is user changeable
        /// </summary>
        ///
        /// <returns>
        /// Flag
        /// </returns>
        // -----------------------------------------------------------------------------    
        public virtual bool IsSizeable()
        {
            return true;
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to be overridden to be informed when the initialization has been
        /// completed
        /// </summary>
        // -----------------------------------------------------------------------------    
        protected virtual void OnInitialised()
        {
            // needs to be implemented by derived class(es)
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to be overridden to be informed of connection status changes
        /// </summary>
        ///
        /// <param name="iStatus">
        /// new connection status
        /// </param>
        // -----------------------------------------------------------------------------    
        protected virtual void OnConnectionStatusChange(enumSDKConnectionState iStatus)
        {
            // needs to be implemented by derived class(es)
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method used to set the border of the composite control visible or invisible.
        /// The one and only use case for this method is when the control is placed inside
        /// a container that already has a border. In this case one should use this method 
        /// to set the border of the sub control invisible in order not to have borders
        /// within borders.
        /// </summary>
        /// 
        /// <param name="flag">
        /// if true show border
        /// </param>
        // -----------------------------------------------------------------------------    
        public void SetBorderVisible(bool flag)
        {
            // This only changes the flag. The client inset follows at the next WM_NCCALCSIZE,
            // which OnResize triggers.
            ShowBorder = flag;
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to write a variable immediately (if SetValue API is available) 
        /// </summary>
        ///
        /// <param name="accesstype">
        /// The accestype of the variable
        /// </param>
        /// <param name="displayname">
        /// displayname of the variable
        /// </param>
        /// <param name="variablename">
        /// name of the variable
        /// </param>
        /// <param name="newvalue">
        /// The value to be writte
        /// </param>
        ///
        /// <returns>
        /// if writing was successful
        /// </returns>
        // -----------------------------------------------------------------------------    
        public bool WriteVariable(enumSDKAccessType accesstype,
                                  string displayname,
                                  string variablename,
                                  object newvalue)
        {
            bool flag = false;
            // The writer is looked up through the parent chain. When none is found, nothing is
            // written and false is returned.
            IBaseVariableWriter writer = CToolFunctions.GetVariableWriter(Parent);

            if (writer != null)
            {
                flag = writer.WriteVariable(accesstype,
                                            displayname,
                                            variablename,
                                            newvalue);
            }

            return flag;
        }


        /// <summary>
        /// Method to add a label observer component
        /// </summary>
        ///
        /// <param name="varname">
        /// variablenname
        /// </param>
        /// <param name="dlgtfunc">
        /// callback that will be executed if the label value changes
        /// </param>
        public void AddSDKLabelObserver(string varname, OnLabelUpdateDelegate dlgtfunc)
        {
            // The descriptor's Id is given to the observer, and DoOnUpdateLabelModule matches
            // incoming iVariable values against it.
            SDKComponentObserverDesc obsdesc = new SDKComponentObserverDesc(varname, dlgtfunc);
            m_SDKComponentObserverList.Add(obsdesc);

            // ComponentManager stays null until InitializeControl, so an observer added earlier is
            // registered there instead.
            if (ComponentManager != null)
            {
                // Scope is fixed to "GLOBAL" and only Label is requested, so callbacks carry
                // the label value and nothing else.
                ComponentManager.AddComponent(obsdesc.VariableName,
                                              new CWLabelModuleObserver(enumSDKAccessType.enumSDKUser,
                                                                        "GLOBAL",
                                                                        obsdesc.VariableName,
                                                                        m_ObserverCallbackHelper,
                                                                        obsdesc.Id,
                                                                        new enumLabelModuleObserverType[] {enumLabelModuleObserverType.Label})
                                             );
            }
        }

        /// <summary>
        /// Method to add an SDK value (and label) component
        /// </summary>
        ///
        /// <param name="varname">
        /// variablenname
        /// </param>
        /// <param name="valuectrl">
        /// control that manages the (variables) value
        /// </param>
        /// <param name="labelctrl">
        /// control that manages the (variables) label
        /// </param>
        public void AddSDKComponent(string varname, Control valuectrl, Control labelctrl)
        {
            // Merge rule: when exactly one control is given, the first entry with the same name
            // and an empty matching slot is completed. When both or neither are given, a new entry
            // is always added. Example: AddSDKValueComponent("x", box) then
            // AddSDKLabelComponent("x", lbl) gives one entry holding both. Calling
            // AddSDKValueComponent("x", ...) twice gives two entries.
            bool done = false;

            // check if the component is already registered (For example for label and value)
            if ((valuectrl == null) || (labelctrl == null))
            {
                // Entries are checked in insertion order; the first one with a free slot wins.
                foreach (SDKComponentDesc desc in m_SDKComponentList)
                {
                    // variable names must match (obviously)
                    if (desc.VariableName == varname)
                    {
                        // check the values
                        if ((valuectrl != null) && (desc.ValueControl == null))
                        {
                            desc.ValueControl = valuectrl;
                            done = true;
                        }

                        // check the labels
                        if ((!done)&&(labelctrl != null) && (desc.LabelControl == null))
                        {
                            desc.LabelControl = labelctrl;
                            done = true;
                        }

                        // we found it - leave the loop
                        if (done)
                            break;
                    }
                }
            }

            // if we didn't find a component - generate one
            if (!done)
            {
                // With both controls null, the entry holds no controls at all.
                SDKComponentDesc acdesc = new SDKComponentDesc(varname,
                                                                valuectrl,
                                                                labelctrl);
                m_SDKComponentList.Add(acdesc);
            }
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to add a value component
        /// </summary>
        ///
        /// <param name="varname">
        /// variablenname
        /// </param>
        /// <param name="ctrl">
        /// control that manages the (variables) value
        /// </param>
        // -----------------------------------------------------------------------------    
        public void AddSDKValueComponent(string varname, Control ctrl)
        {
            AddSDKComponent(varname, ctrl, null);
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to add a label component
        /// </summary>
        ///
        /// <param name="varname">
        /// variablenname
        /// </param>
        /// <param name="ctrl">
        /// control that manages the (variables) label
        /// </param>
        // -----------------------------------------------------------------------------    
        public void AddSDKLabelComponent(string varname, Control ctrl)
        {
            AddSDKComponent(varname, null, ctrl);
        }


        // -----------------------------------------------------------------------------    
        /// <summary>
        /// The protperty to retrieve the display control manager used be the sub control(s)
        /// </summary>
        // -----------------------------------------------------------------------------    
        public IBaseDisplayManager DisplayManager { get; private set; }


        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Property that defines whether a border is shown or not
        /// </summary>
        // -----------------------------------------------------------------------------    
        public bool ShowBorder { get; private set; }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// The Component Manager used
        /// </summary>
        // -----------------------------------------------------------------------------    
        public IXPComponentManager ComponentManager { get; private set; }


        #region overrides
        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Overridden dispose method
        /// </summary>
        ///
        /// <param name="disposing">
        /// True if disposing, otherwise false
        /// </param>
        // -----------------------------------------------------------------------------    
        protected override void Dispose(bool disposing)
        {
            // The helper is disposed before the component container so that no callback runs into
            // half-released members.
            if (disposing)
            {
                if (m_ObserverCallbackHelper != null)
                {
                    m_ObserverCallbackHelper.Dispose();
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            // The references are cleared even on the finalizer path. Any later AddSDK* call on
            // this instance then fails on the null lists.
            m_ObserverCallbackHelper = null;
            m_SDKComponentList       = null;
            m_SDKComponentObserverList = null;

            ComponentManager         = null;
            DisplayManager           = null;

            // The base call comes last, so the handle and child controls still exist while the
            // members above are released.
            base.Dispose(disposing);
        }
        #endregion


        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to add a variable to the Component manager
        /// </summary>
        ///
        /// <param name="sdkcompdesc">
        /// Sdk comonent descriptor
        /// </param>
        // -----------------------------------------------------------------------------    
        private void AddToComponentManager(SDKComponentDesc sdkcompdesc)
        {
            // Either control may be null when only the value or only the label was registered for
            // this name.
            ComponentManager.AddComponent(sdkcompdesc.VariableName,
                                          new CWControlObserver(enumSDKAccessType.enumSDKUser,
                                                                sdkcompdesc.VariableName,
                                                                sdkcompdesc.LabelControl,  true, true,
                                                                sdkcompdesc.ValueControl, true, true)
                                         );
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to init all sub controls
        /// </summary>
        ///
        /// <param name="ctrlcontainer">
        /// The controls container of the (sub) controls to be initialized
        /// </param>
        // -----------------------------------------------------------------------------    
        private void InitControls(Control ctrlcontainer,
                                  IBaseVariableWriter variablewriter)
        {
            // Walks the subtree depth-first. A manager receives this control's managers and
            // writer; a BaseControl initialises its own children itself.
            foreach(Control ctrl in ctrlcontainer.Controls)
            {
                IBaseVariableManager mancontrol = ctrl as IBaseVariableManager;

                if (mancontrol != null)
                {
                    mancontrol.InitializeControl(ComponentManager,
                                                 DisplayManager,
                                                 variablewriter);
                }

                if (!(ctrl is BaseControl))
                {
                    InitControls(ctrl, variablewriter);
                }
            }
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Required class for propperly setting up the interface
        /// </summary>
        // -----------------------------------------------------------------------------    
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            // 
            // BaseControl
            // 
            this.Name = "BaseControl";
        }

        #region overrides
        /// <summary>
        /// Message method
        /// </summary>
        ///
        /// <param name="m">
        /// Message 
        /// </param>
        protected override void WndProc(ref Message m)
        {
            const int WM_NCCALCSIZE    = 0x0083;
            const int WM_NCPAINT       = 0x0085;

            const int WM_HSCROLL       = 0x0114;
            const int WM_VSCROLL       = 0x0115;

            switch (m.Msg)
            {
                // the WM_NCCALCSIZE message is used to remove the border as determined for
                // the client area - which leaves a border free non client and a client area
                // including a border
                case WM_NCCALCSIZE:

                    // With wParam 0, lParam points to a single RECT, which is shrunk the same way.
                    if (m.WParam == (IntPtr)0)
                    {
                        WinAPI_RECT r = (WinAPI_RECT)Marshal.PtrToStructure(m.LParam, typeof(WinAPI_RECT));
                        if (ShowBorder)
                        {
                            r.Top    += CBORDERWIDTH;
                            r.Bottom -= CBORDERWIDTH;
                            r.Left   += CBORDERWIDTH;
                            r.Right  -= CBORDERWIDTH;
                        }
                        Marshal.StructureToPtr(r, m.LParam, false);
                    }
                    // With wParam 1, lParam points to NCCALCSIZE_PARAMS and rgrc0 is shrunk.
                    else if (m.WParam == (IntPtr)0x0001)
                    {
                        // This is a copy of the native struct. The change only takes effect once
                        // it is written back by StructureToPtr below.
                        WinAPI_NCCALCSIZE_PARAMS p = (WinAPI_NCCALCSIZE_PARAMS)Marshal.PtrToStructure(m.LParam, typeof(WinAPI_NCCALCSIZE_PARAMS));

                        // Adjust the standard client size values to account for
                        // the drawing of a 1 px sized border
                        if (ShowBorder)
                        {
                            // Example: a 100×50 window gets a 98×48 client area starting at (1,1),
                            // leaving a 1 px frame on each side for PaintNonClientArea.
                            p.rgrc0.Top    += CBORDERWIDTH;
                            p.rgrc0.Bottom -= CBORDERWIDTH;
                            p.rgrc0.Left   += CBORDERWIDTH;
                            p.rgrc0.Right  -= CBORDERWIDTH;
                        }

                        // fDeleteOld is false because the struct holds only ints and one IntPtr,
                        // with nothing to release.
                        Marshal.StructureToPtr(p, m.LParam, false);
                    }

                    break;


                // the WM_NCPAINT message is used to paint the non client area
                case WM_NCPAINT:
                    // Window-DC coordinates start at the outer corner of the control, not at the
                    // client origin.
                    IntPtr hDC   = GetWindowDC(m.HWnd);
                    try
                    {
                        using (var ncGraphic = Graphics.FromHdc(hDC))
                        {
                            PaintNonClientArea(ncGraphic);
                        }
                    }
                    finally
                    {
                        // The DC comes from GetWindowDC and must be released here after painting.
                        ReleaseDC(m.HWnd, hDC);
                    }

                    break;

        
                // the WM_HSCROLL and WM_VSCROLL messages cause the control to be repainted
                // while its content is scrolled
                case WM_HSCROLL:
                case WM_VSCROLL:
                    // Passing false repaints this control only, not its children.
                    Invalidate(false);

                    break;

            }
    
            // Default processing runs for every message, after the handling above.
            base.WndProc(ref m);
    
        }

        /// <summary>
        /// Resize method
        /// </summary>
        ///
        /// <param name="e">
        /// Event arguments
        /// </param>
        protected override void OnResize(EventArgs e)
        {
            // NOMOVE and NOSIZE make the zero position and size arguments ignored. The call exists
            // only to resend WM_NCCALCSIZE so the border inset follows the new size.
            uint flags = (WinAPI_SWP.SWP_NOMOVE     |
                          WinAPI_SWP.SWP_NOSIZE     |
                          WinAPI_SWP.SWP_FRAMECHANGED|
                          WinAPI_SWP.SWP_DRAWFRAME  |
                          WinAPI_SWP.SWP_NOACTIVATE |
                          WinAPI_SWP.SWP_NOZORDER);

            // Reading Handle creates the window handle if it does not exist yet.
            SetWindowPos(Handle, IntPtr.Zero, 0, 0, 0, 0, flags);

            base.OnResize(e);
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Non client paint method
        /// </summary>
        ///
        /// <param name="graphic">
        /// Graphics context
        /// </param>
        // -----------------------------------------------------------------------------    
        private void PaintNonClientArea(Graphics graphic)
        {
            // The size guard skips drawing when Width-1 or Height-1 would be 0. Example: a 10×5
            // control draws the rectangle 0,0,9,4 over its outermost pixels.
            if (ShowBorder && Width > 1 && Height > 1)
            {
                // draw border around the client area
                var borderPen = new Pen(Color.Black, CBORDERWIDTH);

                graphic.DrawRectangle(borderPen, 0, 0, Width - 1, Height - 1);
                borderPen.Dispose();
            }
        }
        #endregion

        #region overrides (IBaseVariableManager members)
        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to be informed of connection status changes
        /// </summary>
        ///
        /// <param name="iStatus">
        /// new connection status
        /// </param>
        // -----------------------------------------------------------------------------    
        void IBaseVariableManager.OnConnectionStatusChange(enumSDKConnectionState iStatus)
        {
            OnConnectionStatusChange(iStatus);
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to initialize an IBaseVariableManager
        /// </summary>
        ///
        /// <param name="componentmanager">
        /// The component manager to be used
        /// </param>
        /// <param name="displaymanager">
        /// The display manager to be used 
        /// </param>
        // -----------------------------------------------------------------------------    
        void IBaseVariableManager.InitializeControl(IXPComponentManager componentmanager,
                                                    IBaseDisplayManager displaymanager,
                                                    IBaseVariableWriter variablewriter)
        {
            // Both managers are stored before registration because AddToComponentManager
            // dereferences ComponentManager. A null manager fails as soon as any entry exists.
            ComponentManager = componentmanager;
            DisplayManager = displaymanager;

            // register all variables at the component manager
            foreach (SDKComponentDesc desc in m_SDKComponentList)
            {
                AddToComponentManager(desc);
            }

            foreach (SDKComponentObserverDesc desc in this.m_SDKComponentObserverList)
            {
                ComponentManager.AddComponent(desc.VariableName,
                    new CWLabelModuleObserver(enumSDKAccessType.enumSDKUser,
                                                "GLOBAL",
                                                desc.VariableName,
                                                m_ObserverCallbackHelper,
                                                desc.Id,
                                                new enumLabelModuleObserverType[] {enumLabelModuleObserverType.Label})
                    );
            }

            // initialize all sub controls to, this also allows child controls to initialize this
            // or another component manager respectively
            InitControls(this, variablewriter);

            OnInitialised();
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to lock all (sub)controls
        /// </summary>
        // -----------------------------------------------------------------------------    
        void IBaseVariableManager.Lock()
        {
            // Only direct children are visited. Nested managers pass the call on through their own
            // Lock.
            foreach (Control ctrl in Controls)
            {
                IBaseVariableManager cntrl = ctrl as IBaseVariableManager;
                if (cntrl != null)
                {
                    cntrl.Lock();
                }
            }
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to unlock all (sub)controls
        /// </summary>
        // -----------------------------------------------------------------------------    
        void IBaseVariableManager.Unlock()
        {
            // Same direct-child walk as Lock.
            foreach (Control ctrl in Controls)
            {
                IBaseVariableManager cntrl = ctrl as IBaseVariableManager;
                if (cntrl != null)
                {
                    cntrl.Unlock();
                }
            }
        }

        #endregion // IBaseVariableManager Members

        #region internal member functions
        private delegate void DoOnUpdateLabelModuleDelegate(int                        iVariable, 
                                                            enumLabelModuleObserverType enObserver, 
                                                            object                     newValue);

        /// <summary>
        /// The loop does not stop at the first match, so every descriptor with this Id is notified.
        /// newValue must be a string or null, or the cast throws. The callback runs synchronously
        /// on the calling (UI) thread.
        /// </summary>
        private void DoOnUpdateLabelModule(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
        {
            foreach (SDKComponentObserverDesc desc in m_SDKComponentObserverList)
            {
                if (iVariable == desc.Id)
                {
                    if (desc.LabelObserverDlgt != null)
                        desc.LabelObserverDlgt(desc.VariableName, (string)newValue);
                }
            }
        }

        /// <summary>
        /// Updates can arrive on a non-UI thread. They are ignored after disposal and otherwise
        /// posted to the UI thread without waiting.
        /// </summary>
        private void OnLabelObserverUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue)
        {
            if (IsDisposed == false)
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new DoOnUpdateLabelModuleDelegate(DoOnUpdateLabelModule), new object[] { iVariable, enObserver, newValue });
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
