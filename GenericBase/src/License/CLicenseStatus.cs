namespace GenericBase.License {
	using System;
	using System.Drawing;
	using CWBASEINTERFACESLib;
	using GenericBase.FdtStateMachine;
	using GenericBase.Tracer;

	/// <summary>
	/// This class provides the functionality to display a license status at the lower left corner of a DTM.
	/// </summary>
	/// <remarks>
	/// For proper operation, this module has to be instatiated inside the DTM constructor and the module
	/// needs to receive the GUILicense interface of the HostApp so that it will be available for the
	/// InitController method of the BaseCW is called later on. In this method the GUILicense interface will
	/// be forwarded to the license status module. This module will then call the SetLicenseStatus method in
	/// the DTM, where the parameters stored in the license status module (i.e. variables of type
	/// CLicenseStatus) can be transferred to the license status module of the HostApp via the method
	/// SetLicenseStatus of the required GUILicense interface.
	/// </remarks>
	public class CLicenseStatus : IDisposable {
		/// <summary>
		/// 0 until the first Dispose. CompareExchange lets only one caller run Release, even under
		/// concurrent calls.
		/// </summary>
		private int _iExecutedDispose = 0;

		private CWBaseDTM _DTMModule = null;
		private ICWGUILicense _GUILicense = null;

		private const int _ciDefaultDynamicHeight = -1;                         // standard height of status display
		private const int _ciLeftTextXPos = 70;                                 // default x-pos of text in the status display
		private const string _strDefaultText = "The text for the license status not defined!";
		private const string _strDefaulFontName = "Tahoma";                     // default font name of the text
		private const int _ciDefaultFontHeight = 14;                            // default font height of the text
		private const string _cstrVendorPatternToReplace = "[VENDOR]";

		private string _strText = _strDefaultText;                              // text to display in license status area

		public int Height { get; set; } = _ciDefaultDynamicHeight;              // > 0: status display is shown
																				// ResID_PanelVisualInfo.DynamicHeight: use default height
																				// else: no status display shown

		public int TextXPos { get; set; } = _ciLeftTextXPos;                    // x-pos of text in status display

		public Color ColorFg { get; set; } = Color.FromArgb(195, 1, 1);         // red
		public Color ColorBg { get; set; } = Color.FromArgb(255, 237, 118);     // yellowish

		public string FontName { get; set; } = _strDefaulFontName;              // font name of text
		public int FontHeight { get; set; } = _ciDefaultFontHeight;             // font height of the text

		public CLicenseStatus(CWBaseDTM DTMModule) {
			this._DTMModule = DTMModule;
		}

		~CLicenseStatus() {
			// Runs the same reference release as Dispose.
			this.Release(false);
		}

		#region IDisposable implementation

		public void Dispose() {
			if (System.Threading.Interlocked.CompareExchange(ref _iExecutedDispose, 1, 0) == 0) {
				// ok, the dispose can be executed
				// the following Release methods have to ignore the released objects via an exception or do a released check
				if (Release(true)) {
					// The finalizer is suppressed only after a successful release, so a failed one
					// gets another try at finalization.
					GC.SuppressFinalize(this);
				}
			}
		}

		/// <summary>
		/// Free the references.
		/// </summary>
		/// <param name="bCalledFromDisposing">Flag to determine whether the method was called from the Dispose or from the destructor</param>
		/// <returns>True if the object itself was able to free and release its used references.</returns>
		protected virtual bool Release(bool bCalledFromDisposing) {
			bool fResult;
			try {
				this._GUILicense = null;
				this._DTMModule = null;
				fResult = true;
			} catch {
				fResult = false;
			}
			return fResult;
		}

		#endregion IDisposable implementation

		#region public properties

		public ICWGUILicense GUILicense { set { this._GUILicense = value; } }

		public bool ShowStatus { get; set; }

		public bool UseExternBitmap { get; set; }

		public string ImagePath { get; set; }

		public string Text {
			get { return this._strText; }
			// Null resets to the default text, so Text is never null when SetLicenseStatus calls
			// Replace on it.
			set { this._strText = (value != null ? value : _strDefaultText); }
		}

		public bool BoldFont { get; set; }

		public bool ItalicFont { get; set; }

		#endregion public properties

		#region public methods

		/// <summary>
		/// This method calls the GUILicense.SetLicenseStatus method to store the license status parameters in the visual HostApp.
		/// </summary>
		public void SetLicenseStatus() {
			// Before construction completes or after Release, nothing is sent.
			if (this._DTMModule != null) {
				// The replacement is stored back, so after the first call the placeholder is gone
				// and a later vendor change needs Text set again. A null vendor removes the
				// placeholder.
				this._strText = this._strText.Replace(_cstrVendorPatternToReplace, this._DTMModule.Parameter.Vendor);
				if (this._GUILicense != null) {
					try {
						// Colours go over as separate R, G, B bytes, and alpha is not passed.
						this._GUILicense.SetLicenseStatus(ShowStatus, Height, UseExternBitmap, ImagePath, TextXPos, _strText, ColorFg.R, ColorFg.G, ColorFg.B, ColorBg.R, ColorBg.G, ColorBg.B, FontName, FontHeight, BoldFont, ItalicFont);
					} catch (Exception ex) {
						// Errors from the host call are traced and not rethrown.
						if (this._DTMModule != null && this._DTMModule.Tracer != null) {
							this._DTMModule.Tracer.Exception(TRACE_MODULE.GENERICBASE, "Exception within handling of SetLicenseStatus", ex);
						}
					}
				}
			}
		}

		#endregion public methods
	}
}
