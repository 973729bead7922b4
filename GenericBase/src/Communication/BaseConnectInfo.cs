/*
 * Carries a connect request alongside a transaction. It holds the originating invoke id, the
 * callback to notify and the connect request document.
 */
using System;
using Jigfdt.Fdt100;

namespace GenericBase.Communication
{
    public class BaseConnectInfo : BaseContextInfo
    {
        public BaseConnectInfo(IFdtCommunicationEvents callBack, string invokeId, string strConnectRequestDoc)
        {
            OriginInvokeId = invokeId;
            Callback = callBack;
            ConnectRequestDoc = strConnectRequestDoc;
            // Each instance gets a fresh GUID string as its reference, unlike the base class,
            // which leaves CommRef empty.
            CommRef = Guid.NewGuid().ToString();
        }
        public IFdtCommunicationEvents Callback { get; set; }
        public string ConnectRequestDoc { get; set; }
    }
}
