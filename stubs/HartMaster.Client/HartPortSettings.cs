// Stand-in for the port settings of the HART master client library: the serial and master settings
// that OpenPort hands to the master process and that PortOptions reports back.
using System.IO;

namespace HartMaster.Client
{
    public enum MasterRole { Primary, Secondary }

    public enum Parity { None, Odd, Even }

    public enum StopBits { One, Two, OnePointFive }

    public enum RtsControl { Disabled, Enabled, Handshake, Toggle }

    public enum DtrControl { Disabled, Enabled, Handshake }

    /// <summary>
    /// Serial port and HART master settings of one session.
    /// </summary>
    public class HartPortSettings
    {
        public ushort ComPortNumber { get; set; } = 1;
        public uint BaudRate { get; set; } = 1200;
        public Parity Parity { get; set; } = Parity.Odd;
        public StopBits StopBits { get; set; } = StopBits.One;
        public RtsControl RtsControl { get; set; } = RtsControl.Toggle;
        public DtrControl DtrControl { get; set; } = DtrControl.Enabled;
        public MasterRole Role { get; set; } = MasterRole.Primary;
        public byte Retries { get; set; } = 3;
        public int TimeoutMilliseconds { get; set; } = 2000;

        /// <summary>
        /// Number of 0xFF preambles the master puts before each request (HART allows 2..20).
        /// </summary>
        public byte PreambleCount { get; set; } = 5;

        internal byte[] ToBytes()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(ComPortNumber);
            writer.Write(BaudRate);
            writer.Write((byte)Parity);
            writer.Write((byte)StopBits);
            writer.Write((byte)RtsControl);
            writer.Write((byte)DtrControl);
            writer.Write((byte)Role);
            writer.Write(Retries);
            writer.Write(TimeoutMilliseconds);
            writer.Write(PreambleCount);
            return stream.ToArray();
        }

        internal static HartPortSettings FromBytes(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));
            return new HartPortSettings
            {
                ComPortNumber = reader.ReadUInt16(),
                BaudRate = reader.ReadUInt32(),
                Parity = (Parity)reader.ReadByte(),
                StopBits = (StopBits)reader.ReadByte(),
                RtsControl = (RtsControl)reader.ReadByte(),
                DtrControl = (DtrControl)reader.ReadByte(),
                Role = (MasterRole)reader.ReadByte(),
                Retries = reader.ReadByte(),
                TimeoutMilliseconds = reader.ReadInt32(),
                PreambleCount = reader.ReadByte()
            };
        }
    }
}
