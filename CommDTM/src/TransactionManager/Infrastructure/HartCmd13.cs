/*
 * Decodes a command 13 response. Bytes 0–5 unpack to an 8-character Tag and bytes 6–17 to a
 * 16-character Descriptor. Bytes 18, 19 and 20 give the day, the month and the years after 1900.
 */
using GenericBase.Communication;
using System;
using System.Linq;

namespace CommDTM.TransactionManager.Infrastructure
{
    public class HartCmd13 : HartBaseCmd
    {
        public const byte COMMAND = 13;
        public string Tag { get; private set; } = string.Empty;
        public string Descriptor { get; private set; }=string.Empty;
        public DateTime Date { get; private set; }=DateTime.MinValue;

        public HartCmd13() : base(COMMAND)
        {

        }

        public override bool ParseResponse(HARTTransactionInfo hartTransaction)
        {
            if (!base.ParseResponse(hartTransaction))
            {
                return false;
            }

            var data = hartTransaction.DataResponse;
            try
            {
                Tag = ConvertPackedASCIIToString(data.Take(6).ToArray()).TrimEnd();
                Descriptor = ConvertPackedASCIIToString(data.Skip(6).Take(12).ToArray()).TrimEnd();
                // A short buffer or an impossible date throws and returns false, but Tag and
                // Descriptor are already assigned by then.
                Date = new DateTime(1900 + data[20], data[19], data[18]);
                return true;
            }
            catch
            {
                return false;
            }

        }
    }
}
