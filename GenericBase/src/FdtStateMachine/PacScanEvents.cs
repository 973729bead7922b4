/*
 * Forwards scan responses to the container's IDtmScanEvents when the container implements it, and
 * otherwise does nothing.
 */
using System;
using Jigfdt.Fdt100;

namespace GenericBase.FdtStateMachine
{
	/// <summary>
	/// This class forwards scan responses to the IDtmScanEvents (FDT 1.2) interface of the container.
	/// </summary>
	public class PacScanEvents
	{
		#region Fields
		private IDtmScanEvents	_DtmScanEvents;
		#endregion

		#region Constructor
		internal PacScanEvents(IFdtContainer pContainer)
		{
			_DtmScanEvents = pContainer as IDtmScanEvents;
		}
		#endregion		

		#region Methods
		internal void Release()
		{
			_DtmScanEvents=null;
		}
		internal virtual void OnScanResponse(string strInvokeId, string strDocument)
		{
			// The local copy means a concurrent Release cannot null the reference between the
			// check and the call. Exceptions are dropped silently.
			IDtmScanEvents	DtmScanEvents= _DtmScanEvents;
			if(null != DtmScanEvents)
			{
				try
				{
					DtmScanEvents.OnScanResponse(strInvokeId, strDocument);
				}
				catch(Exception)
				{}
			}
		}
		#endregion
	}
}
