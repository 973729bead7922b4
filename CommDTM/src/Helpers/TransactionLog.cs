/*
 * Plain record of one HART transaction: invoke ID, address, command, raw frames and payloads,
 * status bytes, error and description. Timestamp defaults to the local time at which the instance
 * is created, not to the time of the transaction.
 */
using System;
using HartMaster.Client;

namespace CommDTM.Helpers
{
    public class TransactionLog
    {
        public string InvokeID { get; set; }

        public DateTime Timestamp { get; set; } = DateTime.Now;

        public byte[] HartAddress { get; set; }

        public byte Cmd { get; set; }

        public byte[] HartFrameRequestData { get; set; }

        public byte[] HartFrameResponseData { get; set; }

        public byte[] RequestData { get; set; }

        public byte[] ResponseData { get; set; }

        public byte[] State { get; set; }

        public ErrorCode Error { get; set; }

        public string Description { get; set; }

        public bool IsPrimaryMaster { get; set; }
    }
}
