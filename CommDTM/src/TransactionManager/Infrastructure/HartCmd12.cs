/*
 * Reads the first 24 data bytes of a command 12 response as packed ASCII, giving up to 32
 * characters. It stores them as Message with trailing spaces removed; a failed base check or a
 * decoding error returns false.
 */
using GenericBase.Communication;
using System.Linq;

namespace CommDTM.TransactionManager.Infrastructure
{
    public class HartCmd12 : HartBaseCmd
    {
        public const byte COMMAND = 12;
        public string Message { get; private set; } = string.Empty;

        public HartCmd12() : base(COMMAND)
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
                this.Message = ConvertPackedASCIIToString(data.Take(24).ToArray()).TrimEnd();
                return true;
            }
            catch
            {
                return false;
            }

        }
    }
}
