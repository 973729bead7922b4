/*
 * Declares three delegates that share one signature: an invoke id and a fieldbus frame string in,
 * a bool out.
 */
namespace GenericBase.Channel
{
  public delegate bool DelegateAsyncConnectRequest(string invokeId, string fieldbusFrame);
  public delegate bool DelegateDisconnectRequest(string invokeId, string fieldbusFrame);
  public delegate bool DelegateTransactionRequest(string invokeId, string fieldbusFrame);
}
