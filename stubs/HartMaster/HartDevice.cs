// Stand-in for the HART field devices on the modem's loop. Each device comes from HartDevices.xml in the
// master's working folder; it answers commands 0, 6, 12, 13 and 20 from its own data in HART layouts,
// any other command with response code 64, and stays silent on frames not meant for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace HartMaster
{
    /// <summary>
    /// The device file: the devices on the loop. Command 6 writes it back.
    /// </summary>
    [XmlRoot("HartDevices")]
    public class HartDeviceFile
    {
        private const string FileName = "HartDevices.xml";

        [XmlElement("Device")]
        public List<HartDevice> Devices { get; set; } = new List<HartDevice>();

        public static HartDeviceFile Load()
        {
            using (var stream = File.OpenRead(FileName))
            {
                var file = (HartDeviceFile)new XmlSerializer(typeof(HartDeviceFile)).Deserialize(stream);
                file.Devices.ForEach(device => device.File = file);
                return file;
            }
        }

        public void Save()
        {
            using (var stream = File.Create(FileName))
            {
                new XmlSerializer(typeof(HartDeviceFile)).Serialize(stream, this);
            }
        }
    }

    public class HartDevice
    {
        private const byte Preambles = 5;
        private bool configurationChanged;

        [XmlAttribute] public byte PollingAddress { get; set; }
        [XmlAttribute] public byte Revision { get; set; }
        /// <summary>Manufacturer id (8 bits), from HART 7 the 16-bit manufacturer id code.</summary>
        [XmlAttribute] public ushort Manufacturer { get; set; }
        /// <summary>Device type (8 bits), from HART 7 the 16-bit expanded device type.</summary>
        [XmlAttribute] public ushort DeviceType { get; set; }
        [XmlAttribute] public int DeviceId { get; set; }
        [XmlAttribute] public string Tag { get; set; } = string.Empty;
        [XmlAttribute] public string Descriptor { get; set; } = string.Empty;
        [XmlAttribute] public string Message { get; set; } = string.Empty;
        [XmlAttribute] public string LongTag { get; set; } = string.Empty;
        [XmlAttribute(DataType = "date")] public DateTime Date { get; set; }

        [XmlIgnore] internal HartDeviceFile File { get; set; }

        private byte[] LongAddress => new[]
        {
            (byte)((Revision >= 7 ? DeviceType >> 8 : Manufacturer) & 0x3F), (byte)DeviceType,
            (byte)(DeviceId >> 16), (byte)(DeviceId >> 8), (byte)DeviceId
        };

        /// <summary>
        /// Takes the bytes on the loop; returns the reply with preambles, or null to stay silent.
        /// </summary>
        public byte[] Receive(byte[] line)
        {
            var frame = line.SkipWhile(b => b == 0xFF).ToArray();
            if (frame.Length < 5 || (frame[0] & 0x7F) != 0x02)
            {
                return null;
            }
            var addressLength = frame[0] == 0x82 ? 5 : 1;
            if (frame.Length < addressLength + 4 || frame.Length < addressLength + 4 + frame[2 + addressLength]
                || frame.Take(addressLength + 4 + frame[2 + addressLength]).Aggregate(0, (x, b) => x ^ b) != 0)
            {
                return null;
            }
            var command = frame[1 + addressLength];
            var address = frame.Skip(1).Take(addressLength).ToArray();
            address[0] &= 0xBF;
            var mine = addressLength == 5
                ? (address[0] & 0x3F) == LongAddress[0] && address.Skip(1).SequenceEqual(LongAddress.Skip(1))
                : (address[0] & 0x3F) == PollingAddress && (command == 0 || Revision < 6);
            if (!mine)
            {
                return null;
            }

            byte responseCode;
            var data = Execute(command, frame.Skip(3 + addressLength).Take(frame[2 + addressLength]).ToArray(), out responseCode);
            var reply = new List<byte>(Enumerable.Repeat((byte)0xFF, Preambles)) { (byte)(frame[0] | 0x04) };
            reply.AddRange(address);
            reply.AddRange(new[] { command, (byte)(data.Length + 2), responseCode, (byte)(configurationChanged ? 0x40 : 0) });
            reply.AddRange(data);
            reply.Add((byte)reply.Skip(Preambles).Aggregate(0, (x, b) => x ^ b));
            return reply.ToArray();
        }

        private byte[] Execute(byte command, byte[] request, out byte responseCode)
        {
            responseCode = 0;
            switch (command)
            {
                case 0:
                    return Identity();
                case 6:
                    if (request.Length == 0)
                    {
                        responseCode = 5;
                        return new byte[0];
                    }
                    if (request[0] > (Revision < 6 ? 15 : 63))
                    {
                        responseCode = 2;
                        return new byte[0];
                    }
                    PollingAddress = request[0];
                    configurationChanged = true;
                    File.Save();
                    // From HART 6 the reply adds the loop current mode; the one-byte request implies it.
                    return Revision < 6 ? new[] { PollingAddress }
                        : new[] { PollingAddress, request.Length > 1 ? request[1] : (byte)(PollingAddress == 0 ? 1 : 0) };
                case 12:
                    return PackedAscii(Message, 24);
                case 13:
                    return PackedAscii(Tag, 6).Concat(PackedAscii(Descriptor, 12))
                        .Concat(new[] { (byte)Date.Day, (byte)Date.Month, (byte)(Date.Year - 1900) }).ToArray();
                case 20 when Revision >= 6:
                    var longTag = new byte[32];
                    Encoding.GetEncoding("iso-8859-1").GetBytes(LongTag, 0, Math.Min(LongTag.Length, 32), longTag, 0);
                    return longTag;
                default:
                    responseCode = 64;
                    return new byte[0];
            }
        }

        /// <summary>
        /// Command 0: 12 bytes for HART 5, 17 for HART 6 and 22 for HART 7.
        /// </summary>
        private byte[] Identity()
        {
            var data = new List<byte>
            {
                254, Revision >= 7 ? (byte)(DeviceType >> 8) : (byte)Manufacturer, (byte)DeviceType,
                Preambles, Revision, 1 /* device revision */, 2 /* software revision */, 0x18 /* hardware revision 3, Bell 202 */, 0 /* flags */,
                (byte)(DeviceId >> 16), (byte)(DeviceId >> 8), (byte)DeviceId
            };
            if (Revision >= 6)
            {
                // response preambles, last device variable code, configuration change counter, extended status
                data.AddRange(new byte[] { Preambles, 3, 0, 0, 0 });
            }
            if (Revision >= 7)
            {
                // manufacturer id code, private label distributor code, device profile (process automation)
                data.AddRange(new[] { (byte)(Manufacturer >> 8), (byte)Manufacturer, (byte)(Manufacturer >> 8), (byte)Manufacturer, (byte)1 });
            }
            return data.ToArray();
        }

        /// <summary>
        /// Packed ASCII: four 6-bit characters in three bytes, upper case, padded with spaces.
        /// </summary>
        private static byte[] PackedAscii(string text, int length)
        {
            var chars = (text ?? string.Empty).ToUpperInvariant().PadRight(length * 4 / 3).Take(length * 4 / 3).ToArray();
            var packed = new byte[length];
            for (var i = 0; i < chars.Length; i += 4)
            {
                var bits = chars.Skip(i).Take(4).Aggregate(0, (x, c) => x << 6 | (c & 0x3F));
                packed[i / 4 * 3] = (byte)(bits >> 16);
                packed[i / 4 * 3 + 1] = (byte)(bits >> 8);
                packed[i / 4 * 3 + 2] = (byte)bits;
            }
            return packed;
        }
    }
}
