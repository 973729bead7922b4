/*
 * Arranges up to three child control slots side by side for a host that drives the
 * ISTDGUIModuleLayout interface. SetControls records each slot's main control, an optional
 * read-only twin that copies its position, and an x offset. SetLayout places the slots left to
 * right from the label and value widths, and GetDimension reports the widths this control asks
 * for. RefreshLayout applies the requested widths here and then asks the host callback to lay out
 * again; OnRelease hands that callback back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GenericSDK.ControlBase
{
	public class CWEmbeddedSDKControl : CWBaseSDKControl, STDGUITYPELIBLib.ISTDGUIModuleLayout
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components;

		private STDGUITYPELIBLib.ISTDGUIModuleLayoutCB m_pModuleLayoutCB;

		/// <summary>
		/// Gap in pixels after the first slot and after the value plus unit.
		/// </summary>
		readonly private int _ciXCtrlSpacing = 5;

		private int _iXFstCtrlOffset;
		private int _iXSndCtrlOffset;
		private int _iXTrdCtrlOffset;

		private Control _ctrlFst;
		private Control _ctrlFstReadOnly;
		private Control _ctrlSnd;
		private Control _ctrlSndReadOnly;
		private Control _ctrlTrd;
		private Control _ctrlTrdReadOnly;
		public int RequestedTotalHeight { get; set; } = 23;

		public CWEmbeddedSDKControl()
			: base()
		{
			InitializeComponent();
		}

		public CWEmbeddedSDKControl(bool bConnectToLabelModule)
			: base(bConnectToLabelModule)
		{
			InitializeComponent();
		}
		#region Public Methods
		/// <summary>
		/// All shorter overloads forward to the nine-argument form, using zero offsets and null
		/// slots.
		/// </summary>
		public void SetControls(Control ctrlFst, Control ctrlFstReadOnly)
		{
			SetControls(ctrlFst, ctrlFstReadOnly, 0, null, null, 0, null, null, 0);
		}
		public void SetControls(Control ctrlFst, Control ctrlFstReadOnly, Control ctrlSnd, Control ctrlSndReadOnly)
		{
			SetControls(ctrlFst, ctrlFstReadOnly, 0, ctrlSnd, ctrlSndReadOnly, 0, null, null, 0);
		}

		public void SetControls(Control ctrlFst, Control ctrlFstReadOnly,
			Control ctrlSnd, Control ctrlSndReadOnly,
			Control ctrlTrd, Control ctrlTrdReadOnly)
		{
			SetControls(ctrlFst, ctrlFstReadOnly, 0, ctrlSnd, ctrlSndReadOnly, 0, ctrlTrd, ctrlTrdReadOnly, 0);
		}

		public void SetControls(Control ctrlFst, Control ctrlFstReadOnly, int iXFstCtrlOffset)
		{
			SetControls(ctrlFst, ctrlFstReadOnly, iXFstCtrlOffset, null, null, 0, null, null, 0);
		}

		public void SetControls(Control ctrlFst, Control ctrlFstReadOnly, int iXFstCtrlOffset,
			Control ctrlSnd, Control ctrlSndReadOnly, int iXSndCtrlOffset)
		{
			SetControls(ctrlFst, ctrlFstReadOnly, iXFstCtrlOffset, ctrlSnd, ctrlSndReadOnly, iXSndCtrlOffset, null, null, 0);
		}

		public void SetControls(Control ctrlFst, Control ctrlFstReadOnly, int iXFstCtrlOffset,
			Control ctrlSnd, Control ctrlSndReadOnly, int iXSndCtrlOffset,
			Control ctrlTrd, Control ctrlTrdReadOnly, int iXTrdCtrlOffset)
		{
			// Throws only when all three main controls are null; read-only twins may be null in
			// any slot.
			if ((ctrlFst == null) && (ctrlSnd == null) && (ctrlTrd == null))
			{
				throw (new Exception("CWEmbeddedSDKControl doesn't make sense without referencing any control\n"));
			}

			_ctrlFst = ctrlFst;
			_ctrlFstReadOnly = ctrlFstReadOnly;
			_iXFstCtrlOffset = iXFstCtrlOffset;
			_ctrlSnd = ctrlSnd;
			_ctrlSndReadOnly = ctrlSndReadOnly;
			_iXSndCtrlOffset = iXSndCtrlOffset;
			_ctrlTrd = ctrlTrd;
			_ctrlTrdReadOnly = ctrlTrdReadOnly;
			_iXTrdCtrlOffset = iXTrdCtrlOffset;
		}

		public int RequestedFstCtrlWidth { get; set; }

		public int RequestedSndCtrlWidth { get; set; }

		/// <summary>
		/// Passes zero as the unit width. Until SetLayoutCallback has run, m_pModuleLayoutCB is
		/// null and only the local layout happens.
		/// </summary>
		public void RefreshLayout()
		{
			((STDGUITYPELIBLib.ISTDGUIModuleLayout)this).SetLayout(RequestedFstCtrlWidth, RequestedSndCtrlWidth, 0);
			m_pModuleLayoutCB?.Layout();
		}
		#endregion
		#region Member functions	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
		}
		#endregion

		#region Specific member functions
		protected override void OnInitialized()
		{
			base.OnInitialized();
		}

		/// <summary>
		/// Tells the host to drop its layout link before the base release runs.
		/// </summary>
		protected override void OnRelease()
		{
			if (m_pModuleLayoutCB != null)
			{
				m_pModuleLayoutCB.ReleaseLayout();
				m_pModuleLayoutCB = null;
			}
			base.OnRelease();
		}
		#endregion
		#endregion

		/// <summary>
		/// Offsets shift a control without moving the running x. Example: label 100, value 80, unit
		/// 0, zero offsets and a third control 16 wide give lefts 0, 105 and 190 and a total width
		/// of 206.
		/// </summary>
		void STDGUITYPELIBLib.ISTDGUIModuleLayout.SetLayout(int nLenLabel, int nLenValue, int nLenUnit)
		{
			int iX = 0;
			try
			{
				// A zero or negative length skips its slot, and the third control is skipped too
				// when the value length is not positive.
				if (nLenLabel > 0)
				{
					if (_ctrlFst != null)
					{
						_ctrlFst.Left = iX + _iXFstCtrlOffset;
						_ctrlFst.Width = nLenLabel;
					}
					if (_ctrlFstReadOnly != null)
					{
						_ctrlFstReadOnly.Left = _ctrlFst.Left;
						_ctrlFstReadOnly.Width = _ctrlFst.Width;
					}

					iX += nLenLabel + _ciXCtrlSpacing;
				}
				if (nLenValue > 0)
				{
					if (_ctrlSnd != null)
					{
						_ctrlSnd.Left = iX + _iXSndCtrlOffset;
						_ctrlSnd.Width = nLenValue;
					}
					if (_ctrlSndReadOnly != null)
					{
						_ctrlSndReadOnly.Left = _ctrlSnd.Left;
						_ctrlSndReadOnly.Width = _ctrlSnd.Width;
					}

					// The unit width only widens the gap before the third control; no control here
					// takes that width.
					iX += nLenValue + nLenUnit + _ciXCtrlSpacing;

					if (_ctrlTrd != null)
					{
						_ctrlTrd.Left = iX + _iXTrdCtrlOffset;
						iX += _ctrlTrd.Width;
					}
					if (_ctrlTrdReadOnly != null)
					{
						// The third twin keeps its own width; only its left edge is copied.
						_ctrlTrdReadOnly.Left = _ctrlTrd.Left;
					}

				}
				// Width changes only when both lengths are positive.
				if ((nLenLabel > 0) && (nLenValue > 0))
				{
					Width = iX;
				}
			}
			catch (Exception ex)
			{
				CWLog.Log(string.Format("exception: {0}", ex.ToString()));
			}
		}

		void STDGUITYPELIBLib.ISTDGUIModuleLayout.SetLayoutCallback(STDGUITYPELIBLib.ISTDGUIModuleLayoutCB pModuleLayoutCB)
		{
			m_pModuleLayoutCB = pModuleLayoutCB;
		}

		/// <summary>
		/// The value length includes one spacing gap, so a requested 80 is reported as 85. Height
		/// defaults to 23.
		/// </summary>
		void STDGUITYPELIBLib.ISTDGUIModuleLayout.GetDimension(out int nLenLabel, out int nLenValue, out int nLenUnit, out int nHeight)
		{
			nLenLabel = RequestedFstCtrlWidth;
			nLenValue = RequestedSndCtrlWidth + _ciXCtrlSpacing;
			nLenUnit = 0;
			nHeight = RequestedTotalHeight;
		}

		void STDGUITYPELIBLib.ISTDGUIModuleLayout.ReleaseLayout()
		{
			m_pModuleLayoutCB = null;
		}
	}
}
