using GenericBase.BaseClasses;
using GenericBase.Channel;
using System.Runtime.InteropServices;

namespace GenericBase.Communication
{
  [ComVisible(false)]
  public interface ITransactionCallback
  {
    /// <summary>
    /// Event for finishing of the transaction processing
    /// </summary>
    void OnTransactionResponse(BaseTransactionInfo TInfo);
    /// <summary>
    /// The new state arrives as an argument rather than being read from TBlock.
    /// </summary>
    void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState);
  }

}
