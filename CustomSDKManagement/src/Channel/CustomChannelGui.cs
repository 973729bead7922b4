/*
 * Adapts a generic channel to the GUI connector interfaces. Each ICWGUIConnector and
 * ICWGUIConnector2 call is forwarded to the DTM module's Components object; when that object is
 * missing, a trace entry is written instead. When the created inner control is an SDK module, it
 * is wrapped in a CSDKChannelProxy, which the channel keeps and releases on dispose. Successful
 * value writes and explicit ShowObject requests go to m_XPManager, using the INFO access type for
 * the ONLINE dataset and PARA for the others. While no manager is set, nothing is shown.
 */
namespace CustomSDKManagement.Channel
{
	using System;
	using GenericBase.Channel;
	using CustomSDKManagement.Management;

	/// <summary>
	/// Basisklasse für einen Kanal für GUI-Module.
	/// </summary>
	public abstract class CustomChannelGui : 
		CWCustomChannel, CWBASEINTERFACESLib.ICWGUIConnector, CWBASEINTERFACESLib.ICWGUIConnector2
	{
		
		#region implementierung
		#region member variables

		/// <summary>
		/// Receives display requests. Every use checks it for null first, so while it is null,
		/// writes still succeed but nothing is shown.
		/// </summary>
		private CustomSDKManager m_XPManager;
		
		/// <summary>
		/// Set by OnInnerControlCreated only when the inner control is an SDK module; its
		/// components are released in Dispose.
		/// </summary>
		private CSDKChannelProxy _SDKChannelProxy;

		#endregion // member variables
		#region constructor / destructor
		//Constructor
		public CustomChannelGui(string ChannelName,
		                    GenericBase.FdtStateMachine.CWBaseDTM DTMModule, 
							GenericBase.Communication.CWBaseComm CommModule, 
							GenericBase.BusinessObject.CWBaseBusinessObject BOModule,
							bool bAsyncMode,
							params string[] SupportedProtocols) 
			: base(ChannelName, DTMModule, CommModule, BOModule, bAsyncMode, SupportedProtocols) 
		{
		}

		public CustomChannelGui(string ChannelName,
			GenericBase.FdtStateMachine.CWBaseDTM DTMModule, 
			GenericBase.Communication.CWBaseComm CommModule, 
			GenericBase.BusinessObject.CWBaseBusinessObject BOModule,
			bool bAsyncMode) 
			: base(ChannelName, DTMModule, CommModule, BOModule, bAsyncMode) 
		{
		}

		/// <summary>
		/// Marked obsolete with the error flag set, so any code calling it fails to compile;
		/// cleanup belongs in Dispose instead.
		/// </summary>
		[Obsolete("That function is not supported any longer. Override Dispose function instead.", true)]
		protected override void OnRelease()
		{ }

		/// <summary>
		/// Cleanup.
		/// </summary>
		/// <param name="Disposing"></param>
		protected override void Dispose(bool Disposing)
		{	
			// The Disposed guard makes repeated Dispose calls do nothing here, including the base
			// call.
			if(!Disposed)
			{
				if (Disposing)
				{
					// Proxy components are released only on explicit disposal; the references
					// below are dropped in both cases.
					_SDKChannelProxy?.ReleaseComponents();
				}
				_SDKChannelProxy = null;
				m_XPManager = null;
				base.Dispose(Disposing);
			}
		}

		#endregion // constructor / destructor
		#region generic base channel implementation

		/// <summary>
		/// Only successful writes are shown. ONLINE maps to the INFO access type;
		/// every other dataset maps to PARA.
		/// </summary>
		public override bool WriteValue(GenericBase.BaseClasses.DATASET enDataSet, int ValueId, object newValue)
		{
			// The base write runs first; a failed write returns false and triggers no display.
			bool bResult = base.WriteValue(enDataSet, ValueId, newValue);
			if (bResult && m_XPManager!=null)
			{
				// Shows the DataSet entry stored for ValueId after the write, not the raw newValue
				// argument.
				m_XPManager.ShowObject(this,
					(enDataSet == GenericBase.BaseClasses.DATASET.ONLINE) ? SDKTYPELIBLib.enumSDKAccessType.SDK_ACCESS_TYPE_INFO : SDKTYPELIBLib.enumSDKAccessType.SDK_ACCESS_TYPE_PARA,
					DataSet[ValueId]);
			}
			return bResult;
		}

		#endregion ////////////////////////////////////////////////////////////////////////////////
		#region implementation of ICWGUIConnector
		
		/// <summary>
		/// The channel itself serves as its GUI connector, so callers reach the forwarding methods
		/// below.
		/// </summary>
		protected override CWBASEINTERFACESLib.ICWGUIConnector HandlerICWGuiConnector_GetGuiConnector()
		{
			return (CWBASEINTERFACESLib.ICWGUIConnector)this;
		}

		public void ShowObject(SDKTYPELIBLib.enumSDKAccessType AccessType, GenericBase.DataBase.CWGenericDataType changedObject)
		{
			if (m_XPManager!=null)
			{
				m_XPManager.ShowObject(this, AccessType, changedObject);
			}
		}

		#endregion ///////////////////////////////////////////////////////////////////
		#region CSDKModule support

		/// <summary>
		/// Only ids present in DataSet are shown, through the two-argument manager overload. The
		/// result is true in every case, including an unknown ValueId or a missing manager.
		/// </summary>
		public virtual bool ShowObject(GenericBase.BaseClasses.DATASET enDataSet, int ValueId)
		{
			if(DataSet.Contains(ValueId))
			{
				if (this.m_XPManager!=null)
				{
					m_XPManager.ShowObject(
						(enDataSet==GenericBase.BaseClasses.DATASET.ONLINE) ? SDKTYPELIBLib.enumSDKAccessType.SDK_ACCESS_TYPE_INFO : SDKTYPELIBLib.enumSDKAccessType.SDK_ACCESS_TYPE_PARA,
						DataSet[ValueId]);
				}
			}
			return true;
		}

		#endregion ///////////////////////////////////////////////////////////////////
		#region implementation of ICWGUIConnector
		#region Implementation of CWBASEINTERFACESLib.ICWGUIConnector


		public bool OnInit(string strInvokeId, string strFunctionCall)
		{
			bool bResult = false;
			// This is a direct cast, not 'as'. If Components is null, the trace branch runs and
			// false is returned; an object lacking the interface raises an exception instead.
			CWBASEINTERFACESLib.ICWGUIConnector gui = (CWBASEINTERFACESLib.ICWGUIConnector)(DTMModule.Components);

			if(gui!=null)
			{
				bResult = gui.OnInit(strInvokeId, strFunctionCall);
			}
			else
			{
				DTMModule.Tracer?.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, 
					GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "OnInit: Invalid GUIConector");
			}
			return bResult;
		}

		public string GetInnerControlGUID(string strInvokeId, string strFunctionCall)
		{
			// An empty string is returned when no connector is available.
			string strResult = string.Empty;
			CWBASEINTERFACESLib.ICWGUIConnector gui = (CWBASEINTERFACESLib.ICWGUIConnector)(DTMModule.Components);

			if(gui!=null)
			{
				strResult = gui.GetInnerControlGUID(strInvokeId, strFunctionCall);
			}
			else
			{
				DTMModule.Tracer?.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, 
					GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "GetInnerControlGUID: Invalid GUIConector");
			}
			return strResult;
		}

		public void OnInnerControlCreated(string strInvokeId, object oInner)
		{
			CWBASEINTERFACESLib.ICWGUIConnector gui = (CWBASEINTERFACESLib.ICWGUIConnector)(DTMModule.Components);

			if(gui!=null)
			{
				object oInnerControl;
				// check for SDK Module => Initialize Proxy
				if( oInner is SDKTYPELIBLib.ISDKModule )
				{
					// The proxy sits between the connector and the SDK module and receives this
					// channel as its owner; it is kept so Dispose can release it.
					this._SDKChannelProxy = new CSDKChannelProxy(DTMModule, (SDKTYPELIBLib.ISDKModule)(oInner), this);
					oInnerControl = this._SDKChannelProxy;
				}
				else
				{	// pass inner control
					oInnerControl = oInner;
				}

				// The connector receives the proxy when one was created, otherwise the original
				// inner object.
				gui.OnInnerControlCreated(strInvokeId, oInnerControl);
			}
			else
			{
				DTMModule.Tracer?.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, 
					GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "OnInnerControlCreated: Invalid GUIConector");
			}
			return;
		}

		public bool OnPrepareToRelease(string strInvokeId)
		{
			bool bResult = false;
			CWBASEINTERFACESLib.ICWGUIConnector gui = (CWBASEINTERFACESLib.ICWGUIConnector)(DTMModule.Components);

			if(gui!=null)
			{
				bResult = gui.OnPrepareToRelease(strInvokeId);
			}
			else
			{
				DTMModule.Tracer?.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, 
					GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "OnPrepareToRelease: Invalid GUIConector");
			}
			return bResult;
		}

		public void OnError(string strInvokeId, string strMessage)
		{
			CWBASEINTERFACESLib.ICWGUIConnector gui = (CWBASEINTERFACESLib.ICWGUIConnector)(DTMModule.Components);

			if(gui!=null)
			{
				gui.OnError(strInvokeId, strMessage);
			}
			else
			{
				DTMModule.Tracer?.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, 
					GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "OnError: Invalid GUIConector");
			}
			return;
		}

		public void SetGuiInformer(string strInvokeId, CWBASEINTERFACESLib.ICWGUIInformer pInformer)
		{
			// Casts to the second interface, which only SetGuiInformer needs.
			CWBASEINTERFACESLib.ICWGUIConnector2 gui = (CWBASEINTERFACESLib.ICWGUIConnector2)(DTMModule.Components);

			if(gui!=null)
			{
				gui.SetGuiInformer(strInvokeId, pInformer);
			}
			else
			{
				DTMModule.Tracer?.Trace(GenericBase.Tracer.TRACE_MODULE.CHANNEL, 
					GenericBase.Tracer.TRACE_LEVEL.ALWAYS, "SetGuiInformer: Invalid GUIConector2");
			}
			return;
		}

		#endregion // Implementation of CWBASEINTERFACESLib.ICWGUIConnector

		#endregion ///////////////////////////////////////////////////////////////////
		#endregion // implementierung
	}
}
