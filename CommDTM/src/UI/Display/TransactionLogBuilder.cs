using System;
using System.Globalization;
using System.Text;
using CommDTM.Helpers;

namespace CommDTM.UI.Display
{
    /// <summary>
    /// Turns one TransactionLog record into the lines the communication log shows: a heading with
    /// time, master, address, command and invoke id, then the frames, payloads, status bytes and
    /// outcome. Byte arrays are written as hex pairs; a missing array leaves its line empty.
    /// </summary>
    public class TransactionLogBuilder
    {
        private readonly TransactionLog log;

        public TransactionLogBuilder(TransactionLog log)
        {
            this.log = log;
        }

        private static string Hex(byte[] data)
        {
            return data == null ? string.Empty : BitConverter.ToString(data).Replace("-", " ");
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff}  {1} master  address {2}  command {3}  invoke id {4}",
                log.Timestamp, log.IsPrimaryMaster ? "Primary" : "Secondary", Hex(log.HartAddress), log.Cmd, log.InvokeID));
            text.AppendLine("  Request frame:  " + Hex(log.HartFrameRequestData));
            text.AppendLine("  Request data:   " + Hex(log.RequestData));
            text.AppendLine("  Response frame: " + Hex(log.HartFrameResponseData));
            text.AppendLine("  Response data:  " + Hex(log.ResponseData));
            text.AppendLine("  Status:         " + Hex(log.State));
            text.AppendLine("  Result:         " + log.Error + (string.IsNullOrEmpty(log.Description) ? string.Empty : " - " + log.Description));
            return text.ToString();
        }
    }
}
