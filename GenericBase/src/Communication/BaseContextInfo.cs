/*
 * Base context that can be attached to a transaction, holding the originating invoke id and a
 * communication reference. Any value a constructor is not given becomes an empty string, not null.
 */
namespace GenericBase.Communication
{
    public class BaseContextInfo
    {
        public BaseContextInfo()
        {
            OriginInvokeId = "";
            CommRef = "";
        }

        public BaseContextInfo(string invokeId)
        {
            OriginInvokeId = invokeId;
            CommRef = "";
        }

        public BaseContextInfo(string invokeId, string commRef)
        {
            OriginInvokeId = invokeId;
            CommRef = commRef;
        }

        public string OriginInvokeId { get; set; }
        public string CommRef { get; set; }
    }
}
