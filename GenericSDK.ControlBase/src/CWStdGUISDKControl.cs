/*
 * Specializes the embedded layout control for a label, value and status row. The first slot holds
 * a LinkLabel wired to a CWBaseGUILinkLabel, the second holds the value control and its read-only
 * twin, and the third holds a status picture. Whenever the label text changes, its measured width
 * becomes the requested first width and the layout is refreshed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using API = GenericSDK.ControlBase.CWWinAPI;

/// <summary>
/// Base for all Windows control implementations to represent an
/// embedded SDK control instance that implements the STDGUITYPELIBLib.ISTDGUIModuleLayout.
/// 
/// </summary>
namespace GenericSDK.ControlBase
{
	public class CWStdGUISDKControl : CWEmbeddedSDKControl
	{
		private LinkLabel _ctrlLinkLabel;
		private CWBaseGUILinkLabel _GUILinkLabel;

		public CWStdGUISDKControl()
			: base()
		{
		}

		public CWStdGUISDKControl(bool bConnectToLabelModule)
			: base(bConnectToLabelModule)
		{
		}
		#region Public Methods
		public void SetControls(LinkLabel ctrlLinkLabel, string strLabelParamName,
			Control ctrlValue, Control ctrlValueReadOnly, PictureBox ctrlStatus)
		{
			SetControls(ctrlLinkLabel, strLabelParamName, 0,
				ctrlValue, ctrlValueReadOnly, 0,
				ctrlStatus, 0);
		}

		public void SetControls(LinkLabel ctrlLinkLabel, string strLabelParamName, int iXLinkLabelCtrlOffset,
				Control ctrlValue, Control ctrlValueReadOnly, int iXValueCtrlOffset,
				PictureBox ctrlStatus, int iXPictureBoxOffset)
		{
			// Both the link label and the value control are required, but the status picture may
			// be null. One parameter name serves as label, value and tooltip variable.
			if ((ctrlLinkLabel == null) || (ctrlValue == null))
			{
				throw (new Exception("CWEmbeddedSDKControl doesn't make sense without referencing both link label and value controls\n"));
			}
			_ctrlLinkLabel = ctrlLinkLabel;
			_ctrlLinkLabel.TextChanged += new EventHandler(CtrlLabel_TextChanged);

			_GUILinkLabel = new CWBaseGUILinkLabel(this, _ctrlLinkLabel,
				strLabelParamName, strLabelParamName, strLabelParamName);
			ComponentManager.AddComponent("CWBaseGUILinkLabel", _GUILinkLabel);

			SetControls(ctrlLinkLabel, null, iXLinkLabelCtrlOffset,
				ctrlValue, ctrlValueReadOnly, iXValueCtrlOffset,
				ctrlStatus, null, iXPictureBoxOffset);
		}
		#endregion
		#region event functions
		//EventHandler
		void CtrlLabel_TextChanged(object sender, EventArgs e)
		{
			if (_ctrlLinkLabel != null)
			{
				// Example: text measuring 57.8 with an edge metric of 2 gives 57 + 1 + 4 = 62.
				SizeF textSize = CreateGraphics().MeasureString(_ctrlLinkLabel.Text, _ctrlLinkLabel.Font);
				RequestedFstCtrlWidth = (int)textSize.Width + 1 + API.GetSystemMetrics(API.SM_CXEDGE) * 2;
				RefreshLayout();
			}
		}
		#endregion
	}
}
