/*
 * Reads a command 20 response as plain 8-bit ASCII rather than packed ASCII. The first 32 data
 * bytes become LongTag after trailing NUL and space characters are removed.
 */
using System;
using System.Linq;
using System.Text;
using GenericBase.Communication;

namespace CommDTM.TransactionManager.Infrastructure
{
    public class HartCmd20 : HartBaseCmd
    {
        public const byte COMMAND = 20;
        public string LongTag { get; private set; } = string.Empty;

        public HartCmd20() : base(COMMAND)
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
                // Fewer than 32 bytes do not throw here; Take simply returns the bytes that exist.
                LongTag = Encoding.ASCII.GetString(data.Take(32).ToArray()).TrimEnd('\0', ' ');
                return true;
            }
            catch
            {
                return false;
            }

        }
    }
}
