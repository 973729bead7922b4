namespace GenericBase.FdtStateMachine {
	using System;
	using GenericBase.BusinessObject;
	using GenericBase.Communication;
	using GenericBase.Tracer;

	/// <summary>
	/// The basic implementation of a IComponent interface based component class.<br />
	/// Every component to be part of the global IComponent design principle has to be derived from this class.
	/// </summary>
	public abstract class BaseComponent : IComponent {
		/// <summary>Reference to the DTM module containing this component.</summary>
		protected CWBaseDTM DTMModule { get; private set; } = null;

		/// <summary>Reference to the communication module containing this component.</summary>
		protected CWBaseComm CommModule { get; private set; } = null;

		/// <summary>Reference to the business object module containing this component.</summary>
		protected CWBaseBusinessObject BOModule { get; private set; } = null;

		/// <summary>Reference to the tracer module containing the tracing output.</summary>
		protected CWTracer Tracer { get; private set; } = null;

		/// <summary>
		/// All references stay null until InitializeComponent. That call sets them before
		/// OnInitialized runs and traces its exceptions through the Tracer passed in.
		/// </summary>
		public BaseComponent() {
		}

		/// <summary>
		/// This function collects all interfaces of the GenericBase modules and stores them in private member variables.
		/// </summary>
		/// <param name="DTMModule">Reference to the DTM module containing this component.</param>
		/// <param name="CommModule">Reference to the communication module containing this component.</param>
		/// <param name="BOModule">Reference to the business object module containing this component.</param>
		/// <param name="Tracer">Reference to the tracer module containing the tracing output.</param>
		public void InitializeComponent(CWBaseDTM DTMModule,
										CWBaseComm CommModule,
										CWBaseBusinessObject BOModule,
										CWTracer Tracer) {
			this.DTMModule = DTMModule;
			this.CommModule = CommModule;
			this.BOModule = BOModule;
			this.Tracer = Tracer;
			try {
				this.OnInitialized();
			} catch (Exception ex) {
				Tracer.Exception(TRACE_MODULE.GENERICBASE, ex);
			}
		}

		/// <summary>
		/// This function releases the stored component interfaces stored in the private member variables and calls the overrideable OnRelease function.
		/// </summary>
		public void ReleaseComponent() {
			try {
				// Runs before the references are cleared, so overrides can still use them.
				this.OnRelease();
			} catch (Exception ex) {
				// Tracer is not among the cleared references, so it stays available here and after
				// release.
				this.Tracer.Exception(TRACE_MODULE.GENERICBASE, ex);
			}
			// After this, a second ReleaseComponent reaches OnRelease with null modules.
			this.DTMModule = null;
			this.CommModule = null;
			this.BOModule = null;
		}

		/// <summary>
		/// This function is called after the component interfaces have been set.<br />
		/// This function should be overridden in the derived classes to implement the possibly needed member operation for the required (member) initialization operations.
		/// </summary>
		protected virtual void OnInitialized() {
		}

		/// <summary>
		/// This function is called at the end of the ReleaseComponent function to release the component interfaces stored in the private member variables.<br />
		/// This function should be overridden in the derived classes to implement the member release operation for the required cleanup operations.
		/// </summary>
		protected virtual void OnRelease() {
		}
	}
}
