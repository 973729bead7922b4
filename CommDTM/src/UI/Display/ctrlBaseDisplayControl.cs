using System;
using System.ComponentModel;
using GuiControls.Controls;
using GuiControls.Interfaces;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;
using System.Drawing;

namespace CommDTM.UI.Display
{
    /// <summary>
    /// Display usercontrol that has all operations which allows a simple display to work
    /// </summary>
    /// <overview>
    /// This class keeps track of the variables of the display that have been changed and raises
    /// a change notification whenever the set of changed variables grows or shrinks.
    /// </overview>
    public class ctrlBaseDisplayControl : BaseDisplayControl
    {
        #region Onchange handling

        /// <summary>
        /// Occurs when the value of the display has changed
        /// </summary>
        public event DelegateOnChanged OnChanged;
        #endregion
        #region Class Data

        /// <summary>
        /// Disposed only when not null.
        /// </summary>
        readonly System.ComponentModel.Container components;
        /// <summary>
        /// Holds the names of the currently changed variables, each name at most once.
        /// </summary>
        readonly ArrayList m_ChangedVars;
        #endregion
        #region Constructor
        /// <summary>
        /// Runs with an empty display name and no border.
        /// </summary>
        ctrlBaseDisplayControl() : this("", false) { }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="displayname">name of the display</param>
        /// <param name="showborder">invoke with true to draw the border of the display in the color of the semantic</param>
        public ctrlBaseDisplayControl(string displayname, bool showborder = false)
            : base(displayname, showborder)
        {
            InitializeComponent();
            m_ChangedVars = new ArrayList();
        }
        #endregion

        #region Tracer Interface Implementation
        /// <summary>
        /// clean up any resources being used
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// This methods contains the initialization code for this display control
        /// </summary>
        void InitializeComponent()
        {
            SuspendLayout();
            //
            // ctrlBaseDisplayControl
            //
            Name = "ctrlBaseDisplayControl";
            Size = new System.Drawing.Size(508, 200);
            ResumeLayout(false);
        }
        #endregion

        #region Non Client Stuff
        /// <summary>
        /// Field order matches the Win32 RECT layout: left, top, right, bottom.
        /// </summary>
        private struct WinAPI_RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        private struct WinAPI_NCCALCSIZE_PARAMS
        {
            public WinAPI_RECT rgrc0;
            public WinAPI_RECT rgrc1;
            public WinAPI_RECT rgrc2;
            public IntPtr lppos;
        }

        [DllImport("User32.dll")]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("User32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
                                                int X, int Y,
                                                int cx, int cy, UInt32 uFlags);


        #endregion

        #region OnChanged handling
        /// <summary>
        /// The source must implement IBaseVariable. Variables are tracked by VariableName, so two
        /// variables with the same name count as one.
        /// </summary>
        protected void OnVarChanged(object source, bool changeflag)
        {
            var variable = source as IBaseVariable;

            var count = m_ChangedVars.Count;
            if (changeflag)
            {
                if (!m_ChangedVars.Contains(variable.VariableName))
                    m_ChangedVars.Add(variable.VariableName);
            }
            else
            {
                if (m_ChangedVars.Contains(variable.VariableName))
                    m_ChangedVars.Remove(variable.VariableName);
            }
            // Raised only when the set grows or shrinks, so repeating the same flag for the same
            // variable raises nothing.
            if (count != m_ChangedVars.Count) OnChanged?.Invoke(this, changeflag);
        }
        #endregion
        #region Visible region operations
        /// <summary>
        /// Gets/sets the clip rectangle of this control
        /// </summary>
        public Rectangle ClipRectangle
        {
            get => m_ClipRectangle;
            set
            {
                m_ClipRectangle = value;
                // Repaints so the new clip rectangle takes effect at once.
                Invalidate();
            }
        }

        Rectangle m_ClipRectangle = Rectangle.Empty;
        #endregion
    }
}
