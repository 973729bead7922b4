/*
 * Decodes the identity response of HART command 0 into typed properties. The base check runs
 * first, then fields are read from fixed byte offsets. Extra fields are read only when the
 * reported protocol major revision is at least 6, and more when it is at least 7. Derived
 * properties combine the stored bytes into the expanded device type, the 24-bit device ID and the
 * 5-byte long address.
 */
using GenericBase.Communication;
using System;
using System.Linq;

namespace CommDTM.TransactionManager.Infrastructure
{
    public class HartCmd0 : HartBaseCmd
    {
        public const byte COMMAND = 0;
        public byte ManufacturerId { get; private set; }
        public byte DeviceTypeId { get; private set; }

        /// <summary>
        /// BitConverter uses machine byte order, so on little-endian hosts DeviceTypeId is the low
        /// byte: manufacturer 0x26 and device type 0x0A give 0x260A.
        /// </summary>
        public ushort ExpandedDeviceType => BitConverter.ToUInt16(new byte[] { this.DeviceTypeId, this.ManufacturerId }, 0);
        public byte MinimumRequestPreambles { get; private set; }
        public byte HartProtocolMajorRevisionNumber { get; private set; }
        public byte DeviceRevisionLevel { get; private set; }
        public byte SoftwareRevisionLevel { get; private set; }
        public byte HardwareRevisionLevel { get; private set; }
        public byte PhysicalSignalingCode { get; private set; }
        public byte Flags { get; private set; }
        public byte[] DeviceIdBytes { get; private set; }
        /// <summary>
        /// DeviceIdBytes[0] becomes the most significant byte, so 0x01, 0x02, 0x03 give 0x010203 on
        /// little-endian hosts; fewer than three bytes give 0.
        /// </summary>
        public uint DeviceId => DeviceIdBytes == null || this.DeviceIdBytes.Length < 3
            ? 0
            : BitConverter.ToUInt32(new byte[] { this.DeviceIdBytes[2], this.DeviceIdBytes[1], this.DeviceIdBytes[0], 0 }, 0);

        public byte? MinimumResponsePreambles { get; private set; }
        public byte? LastDeviceVariableCode { get; private set; }
        public UInt16? ConfigurationChangeCounter { get; private set; }
        public byte? ExtendedFieldDeviceStatus { get; private set; }

        //Rev 7 infos
        public UInt16? ManufacturerIdentificationCode { get; private set; }
        public UInt16? PrivateLabelDistributor { get; private set; }
        public Byte? DeviceProfile { get; private set; }

        /// <summary>
        /// Keeps only the low 6 bits of the manufacturer byte. Reading this before a successful
        /// parse throws, because DeviceIdBytes is still null.
        /// </summary>
        public byte[] LongAddress => new byte[] { (byte)(this.ManufacturerId & 0x3F), this.DeviceTypeId, this.DeviceIdBytes[0], this.DeviceIdBytes[1], this.DeviceIdBytes[2] };

        public HartCmd0() : base(COMMAND)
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

                // Byte 0 of the data is not read. Each First throws when the data is too short,
                // and the catch turns that into false; fields set before that point keep their new
                // values.
                this.ManufacturerId = data.Skip(1).Take(1).First();
                this.DeviceTypeId = data.Skip(2).Take(1).First();
                this.MinimumRequestPreambles = data.Skip(3).Take(1).First();
                this.HartProtocolMajorRevisionNumber = data.Skip(4).Take(1).First();
                this.DeviceRevisionLevel = data.Skip(5).Take(1).First();
                this.SoftwareRevisionLevel = data.Skip(6).Take(1).First();
                // Byte 7 holds two fields: for 0x29 the top five bits give hardware revision 5 and
                // the low three bits give signaling code 1.
                this.HardwareRevisionLevel = (byte)((data.Skip(7).Take(1).First() >> 3) & 0x1F);
                this.PhysicalSignalingCode = (byte)(data.Skip(7).Take(1).First() & 0x07);
                this.Flags = data.Skip(8).Take(1).First();
                this.DeviceIdBytes = data.Skip(9).Take(3).ToArray();
                if (this.HartProtocolMajorRevisionNumber >= 6)
                {
                    this.MinimumResponsePreambles = data.Skip(12).Take(1).First();
                    this.LastDeviceVariableCode = data.Skip(13).Take(1).First();
                    // Two-byte fields arrive most significant byte first and are reversed for
                    // BitConverter, which here assumes a little-endian host.
                    this.ConfigurationChangeCounter = BitConverter.ToUInt16(data.Skip(14).Take(2).Reverse().ToArray(), 0);
                    this.ExtendedFieldDeviceStatus = data.Skip(16).Take(1).First();
                }
                if (this.HartProtocolMajorRevisionNumber >= 7)
                {
                    this.ManufacturerIdentificationCode = BitConverter.ToUInt16(data.Skip(17).Take(2).Reverse().ToArray(), 0);
                    this.PrivateLabelDistributor = BitConverter.ToUInt16(data.Skip(19).Take(2).Reverse().ToArray(), 0);
                    this.DeviceProfile = data.Skip(21).Take(1).First();
                }


                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
