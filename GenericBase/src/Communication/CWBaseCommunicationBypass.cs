using System.Reflection;
using GenericBase.BaseClasses;

namespace GenericBase.Communication
{
	/// <summary>
	/// Base class for Bypass communication modules
	/// </summary>
	public abstract class CWBaseCommunicationBypass : ITransactionCallback
	{
		/// <summary>
		/// baseComm is stored as given, with no null check.
		/// </summary>
		public CWBaseCommunicationBypass(CWBaseComm baseComm)
		{
			// Assigned only here; the property has no setter, so the module is fixed for the
			// object's lifetime.
			CommModule = baseComm;
		}

		/// <summary>
		/// Reference to the Communication Module.
		/// </summary>
		public CWBaseComm CommModule { get; }

		/// <summary>
		/// Called when Transaction response is received.
		/// </summary>
		/// <param name="TInfo"></param>
		public abstract void OnTransactionResponse(BaseTransactionInfo TInfo);

		/// <summary>
		/// Called when Transaction Block state changes.
		/// </summary>
		/// <param name="TBlock"></param>
		/// <param name="blockState"></param>
		public abstract void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState);
	}
}
