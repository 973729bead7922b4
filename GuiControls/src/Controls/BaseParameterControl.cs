/*
 * Combines a caption, a state indicator and a value display for one variable into a single row.
 * Setting VariableName or AccessType forwards the value to all three children, which register
 * their own observers; this control itself registers none. The caption label shows the variable's
 * label with a trailing colon and the value label shows its value. OnResize splits the width 3:7
 * between them around the fixed-width state indicator, and Text reads and writes the caption.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SDKTYPELIBLib;

using GenericSDK.ControlBase;


using GuiControls.Interfaces;
using GuiControls.Controls;

namespace GuiControls.Controls
{
	/// <summary>
	/// Zusammenfassung für BaseParameterControl.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class BaseParameterControl : BaseControl, IBaseVariable
	{
		private readonly IContainer components = null;

		private BaseLabel lblVarValue;
		private BaseLabel lblVarLabel;
		private BaseStateInfo stateInfo;

		public EnumBaseLabelType LabelType { get; set; }

		public bool UseValidity { get; set; } = true;

		private string m_SDKVariable= "";
		private SDKTYPELIBLib.enumSDKAccessType m_SDKAccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_READ;

		#region Construction and Destruction
		public BaseParameterControl()
		{
			// Run after InitializeComponent so these settings override the designer's: the value
			// label becomes a Value label and the caption gets its colon.
			InitializeComponent();
			lblVarLabel.LabelType = EnumBaseLabelType.Label;
			lblVarLabel.Supplement = ":";
			lblVarValue.LabelType = EnumBaseLabelType.Value;
		}

		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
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

		#region Component Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblVarLabel = new BaseLabel();
			this.lblVarValue = new BaseLabel();
			this.stateInfo = new BaseStateInfo();

			this.SuspendLayout();
			// 
			// lblVarLabel
			// 
			this.lblVarLabel.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_READ;
			this.lblVarLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
			                                                System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblVarLabel.LabelType = EnumBaseLabelType.Label;
			this.lblVarLabel.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
			this.lblVarLabel.Location = new System.Drawing.Point(8, 0);
			this.lblVarLabel.Name = "lblVarLabel";
			this.lblVarLabel.Size = new System.Drawing.Size(192, 24);
			this.lblVarLabel.Supplement = "";
			this.lblVarLabel.TabIndex = 0;
			this.lblVarLabel.Text = "TEST";
			this.lblVarLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblVarLabel.UseValidity = true;
			this.lblVarLabel.VariableName = "";
			// 
			// lblVarValue
			// 
			this.lblVarValue.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_READ;
			this.lblVarValue.LabelType = EnumBaseLabelType.Label;
			this.lblVarValue.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
			this.lblVarValue.Location = new System.Drawing.Point(260, 0);
			this.lblVarValue.Name = "lblVarValue";
			this.lblVarValue.Size = new System.Drawing.Size(136, 24);
			this.lblVarValue.Supplement = "";
			this.lblVarValue.TabIndex = 1;
			this.lblVarValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblVarValue.UseValidity = true;
			this.lblVarValue.VariableName = "";
			// 
			// stateInfo
			// 
			this.stateInfo.AccessType = SDKTYPELIBLib.enumSDKAccessType.ACCESS_READ;
			this.stateInfo.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
			this.stateInfo.Location = new System.Drawing.Point(216, 0);
			this.stateInfo.Name = "stateInfo";
			this.stateInfo.Size = new System.Drawing.Size(24, 24);
			this.stateInfo.TabIndex = 2;
			this.stateInfo.UseValidity = true;
			this.stateInfo.VariableName = "";

			this.Controls.Add(this.stateInfo);
			this.Controls.Add(this.lblVarValue);
			this.Controls.Add(this.lblVarLabel);
			this.Name = "BaseParameterControl";
			this.Size = new System.Drawing.Size(400, 24);
			this.ResumeLayout(false);
		}
		#endregion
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

		/// <summary>
		/// Forwarded to every child so each one can register its observers when it is initialized.
		/// </summary>
		public string VariableName
		{
			set
			{
				m_SDKVariable = value;
				lblVarLabel.VariableName = value;
				lblVarValue.VariableName = value;
				stateInfo.VariableName = value;
			}

			get { return m_SDKVariable; }
		}

		public SDKTYPELIBLib.enumSDKAccessType AccessType
		{
			set
			{
				m_SDKAccessType = value;
				lblVarLabel.AccessType = value;
				lblVarValue.AccessType = value;
				stateInfo.AccessType = value;

			}

			get { return m_SDKAccessType; }
		}

		[System.ComponentModel.DefaultValue(true)]
		public bool ShowToBeWrittenState { get { return true; } set {;} }
		public enumSDKLabelUsage LabelUsage
		{
			get { return lblVarValue.LabelUsage; }
			set { lblVarValue.LabelUsage = value; }
		}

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

		public bool GetValue(ref object value)
		{
			// The value comes from the value label's shown text; SetValue writes that text
			// directly, and the next observer update on the value label replaces it.
			value = lblVarValue.Text;

			return true;
		}

		public bool SetValue(object value)
		{
			lblVarValue.Text = value.ToString();

			return true;
		}
		#endregion



		#region Override Methods
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// Layout is skipped while the children do not exist yet.
			if(stateInfo != null)
			{
				// Example: Width 400 with a 24-pixel indicator gives width 37, so the caption is
				// 111 wide, the indicator sits at 111 and the value label at 135 with width 259;
				// integer division leaves up to 9 pixels unused at the right.
				int width = (Width - stateInfo.Width)/10;
				stateInfo.Height = Height;
				lblVarLabel.Height = Height;
				lblVarValue.Height = Height;

				lblVarLabel.Left  = 0;
				lblVarLabel.Width = 3*width;

				lblVarValue.Width = 7*width;

				stateInfo.Left = lblVarLabel.Width;
				lblVarValue.Left = stateInfo.Left + stateInfo.Width;
			}
		}

		/// <summary>
		/// Text stands for the caption, not this container's own text.
		/// </summary>
		public override string Text
		{
			set { lblVarLabel.Text = value; }
			get { return lblVarLabel.Text; }
		}

		#endregion
	}
}
