using System.Xml.XPath;
using System.Windows.Forms;

using GenericBase.Tracer;
using GenericBase.Communication;

using FdtBase.General;

namespace FdtBase.Job
{
   /// <summary>
   /// delegate for an ontransaction response
   /// </summary>
   public delegate void OnTransactionResponseDelegate (BaseTransactionInfo data);
}
