using System;

using GenericBase.Communication;

namespace FdtBase.Job
{
   /// <summary>
   /// delegate for an onconnect response
   /// </summary>
   public delegate void OnConnectDisconnectResponseDelegate (Boolean result, BaseConnectInfo cinfo);
}
