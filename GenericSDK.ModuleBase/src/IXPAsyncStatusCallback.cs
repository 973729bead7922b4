namespace GenericSDK.ModuleBase
{
    /// <summary>
    /// Implemented by class using CAsyncRequestHandler.
    /// Async requests and send in CAsyncRequestHandler via the AsyncWrite/AsyncProcess
    /// methods. The response is received by this method.
    /// </summary>
    public interface IXPAsyncStatusCallback
    {
        /// <summary>
        /// Called when async status changes.
        /// </summary>
        /// <param name="AsyncObjectID">Async object ID 
        /// (see <see cref="CAsyncRequestHandler.AsyncWrite"/>).</param>
        /// <param name="Value">Current value of async object
        /// (see <see cref="CAsyncRequestHandler.AsyncWrite"/>).</param>
        /// <param name="bSuccess">Shows if the async request was sucessful. 
        /// (see <see cref="CAsyncRequestHandler.AsyncWrite"/>).</param>
        void OnAsyncResult(int AsyncObjectID, object Value, bool bSuccess);
    }
}
