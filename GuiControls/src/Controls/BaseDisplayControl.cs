using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GenericSDK.ControlBase;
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
    public class BaseDisplayControl : BaseControl
    {
        private readonly IContainer components;

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to set the visible display name of a display page
        /// </summary>
        ///
        /// <param name="displayname">
        /// The displayname
        /// </param>
        // -----------------------------------------------------------------------------    
        public void SetDisplayName(string displayname)
        {
            // The name is stored before the virtual hook runs, so overrides can read DisplayName.
            DisplayName = displayname;
            OnSetDisplayName(displayname);
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to write all (unsaved) Values
        /// </summary>
        ///
        /// <returns>
        /// true if no error occurs
        /// </returns>
        // -----------------------------------------------------------------------------    
        public virtual bool WriteValues()
        {
            // Only direct children are written. A failure does not stop the loop, so every child
            // gets a write attempt. With no IBaseVariable children the result is true.
            bool flag = true;

            foreach (Control ctrl in Controls)
            {
                IBaseVariable basectrl = ctrl as IBaseVariable;
                if (basectrl != null)
                {
                    if (basectrl.WriteValue() == false)
                    {
                        flag = false;
                    }
                }
            }
            return flag;
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to discard all unsaved changes
        /// </summary>
        ///
        /// <returns>
        /// true if successful
        /// </returns>
        // -----------------------------------------------------------------------------    
        public bool DiscardUsavedChanges()
        {
            // Returns true when at least one direct child discarded something, and false when none
            // did or there are no such children.
            bool flag = false;

            foreach (Control ctrl in Controls)
            {
                IBaseVariable basectrl = ctrl as IBaseVariable;
                if (basectrl != null)
                {
                   if (basectrl.DiscardUnsavedChanges())
                    {
                        flag = true;
                    }

                }
            }
            return flag;
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to retrieve a current value of a variable on the display
        /// </summary>
        ///
        /// <param name="variablename">
        /// name of the variable
        /// </param>
        /// <param name="value">
        /// current value
        /// </param>
        ///
        /// <returns>
        /// true if variable is found
        /// </returns>
        // -----------------------------------------------------------------------------    
        public bool GetCurrentValue(string variablename, ref object value)
        {
            // Only direct children are searched. A child with the matching name whose GetValue
            // fails does not end the search; the first one that succeeds wins.
            bool flag = false;

            foreach (Control ctrl in Controls)
            {
                IBaseVariable basectrl = ctrl as IBaseVariable;
                if (basectrl != null)
                {
                    if (basectrl.VariableName == variablename)
                    {
                        if (basectrl.GetValue(ref value))
                        {
                            flag = true;
                            break;
                        }
                    }
                }
            }
            return flag;
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to respond on changes of the displaname
        /// </summary>
        ///
        /// <param name="displayname">
        /// The new displayname
        /// </param>
        // -----------------------------------------------------------------------------    
        protected virtual void OnSetDisplayName(string displayname)
        {
            // no default implementation
        }


        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Property to read the current displayname of the display
        /// </summary>
        // -----------------------------------------------------------------------------    
        public string DisplayName { get; private set; }


        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Default constructor
        /// </summary>
        // -----------------------------------------------------------------------------    
        public BaseDisplayControl() : this("", false)
        {
            // default constructor -  partner constructor below
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Constructor
        /// </summary>
        ///
        /// <param name="displayname">
        /// The display name
        /// </param>
        // -----------------------------------------------------------------------------    
        public BaseDisplayControl(string displayname) : this(displayname, false)
        {
            // default constructor -  partner constructor below
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Constructor
        /// </summary>
        ///
        /// <param name="displayname">
        /// The display name
        /// </param>
        // -----------------------------------------------------------------------------    
        public BaseDisplayControl(String displayname, bool showborder) : base(showborder)
        {
            InitializeComponent();

            // prevent flickering
            SetStyle(ControlStyles.ResizeRedraw, true);
            // AllPaintingInWmPaint only takes effect together with UserPaint. With double
            // buffering, together they avoid a separate background erase.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);

            // The constructor sets the name directly, so OnSetDisplayName is only called through
            // SetDisplayName.
            DisplayName = displayname;
        }

        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Method to cleanup resources used by this class
        /// </summary>
        ///
        /// <param name="disposing">
        /// if true then unmanaged will be freed as well
        /// </param>
        // -----------------------------------------------------------------------------    
        protected override void Dispose(bool disposing)
        {
            // originally generated code
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }


        #region Component Designer generated code
        // -----------------------------------------------------------------------------    
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        // -----------------------------------------------------------------------------    
        private void InitializeComponent()
        {
            //
            // BaseDisplayControl
            //
            Name = "BaseDisplayControl";
        }

        #endregion // Component Designer generated code
    }

}
