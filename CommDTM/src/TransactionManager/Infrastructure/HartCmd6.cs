/*
 * Builds a command 6 request whose only data byte is the given short address; responses get only
 * the base class check.
 */
namespace CommDTM.TransactionManager.Infrastructure
{
    public class HartCmd6 : HartBaseCmd
    {
        public const byte COMMAND = 6;

        public HartCmd6(byte shortaddress) : base(COMMAND)
        {
            this.ShortAddress = shortaddress;
            this.RequestData= new byte[] { ShortAddress };
        }

        public byte ShortAddress { get; }
    }
}
