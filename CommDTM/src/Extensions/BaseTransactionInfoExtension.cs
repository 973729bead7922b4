using GenericBase.Communication;
using GenericBase.Tracer;

namespace CommDTM.Extensions
{
    /// <summary>
    /// Adds a <see cref="Trace"/> method to <see cref="BaseTransactionInfo"/>.
    /// </summary>
    internal static class BaseTransactionInfoExtension
    {
        /// <summary>
        /// Writes the transaction (invoke id, communication reference, error and both frames) to
        /// the tracer of the DTM that owns the channel. Level 0 traces always, 1 frequently and 2
        /// rarely. Nothing is written for a transaction without a channel.
        /// </summary>
        public static void Trace(this BaseTransactionInfo transactionInfo, string location, int level)
        {
            transactionInfo.Channel?.DTMModule.Tracer.Trace(TRACE_MODULE.COMMUNICATION, (TRACE_LEVEL)(1 << level),
                $"{location} [InvokeID: {transactionInfo.InvokeID}] [CommRef: {transactionInfo.CommRef}] [CommError: {transactionInfo.CommError}] [Request: {transactionInfo.FieldbusFrameRequest}] [Response: {transactionInfo.FieldbusFrameResponse}]");
        }
    }
}
