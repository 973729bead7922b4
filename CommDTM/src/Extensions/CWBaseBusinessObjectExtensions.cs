/*
 * Converts a business object's stored DTM settings into HartPortSettings for the HART master
 * client. ToHartPortSettings wraps the object in a DtmDataset, reads each value by OBJID and
 * passes the numeric codes through private mappers. The mappers turn codes into client enums or
 * clamp numbers into range. An enumeration code outside the known ones falls back to the first
 * entry of its mapping rather than throwing.
 */
using System;
using GenericBase.BusinessObject;
using HartMaster.Client;

namespace CommDTM.Extensions
{
    internal static class CWBaseBusinessObjectExtensions
    {
        public static HartPortSettings ToHartPortSettings(this CWBaseBusinessObject businessObject)
        {
            if (businessObject == null)
            {
                throw new ArgumentNullException("businessObject");
            }

            // The port number and the timeout are read as ushort; every other setting is read as a
            // uint code.
            DtmDataset dataset = new DtmDataset(businessObject);
            HartPortSettings settings = new HartPortSettings
            {
                ComPortNumber = dataset.GetUShortValue(OBJID.VarSerialInterface),

                // SerialSettings
                BaudRate = MapBaudRate(dataset.GetUIntValue(OBJID.VarBaudRate)),
                Parity = MapParity(dataset.GetUIntValue(OBJID.VarParity)),
                StopBits = MapStopBits(dataset.GetUIntValue(OBJID.VarNumofStopBits)),
                RtsControl = MapRtsControl(dataset.GetUIntValue(OBJID.VarRts)),
                DtrControl = MapDtrControl(dataset.GetUIntValue(OBJID.VarDtr)),

                Role = MapMasterRole(dataset.GetUIntValue(OBJID.VarMasterType)),
                Retries = MapRetries(dataset.GetUIntValue(OBJID.VarRetries)),
                PreambleCount = (byte)dataset.GetUIntValue(OBJID.VarPreambleCount),

                TimeoutMilliseconds = MapTimeout(dataset.GetUShortValue(OBJID.VarCommunicationTimeout))
            };
            return settings;
        }

        /// <summary>
        /// Codes 0 to 5 select 1200, 2400, 9600, 19200, 38400 and 57600 baud; any other code, such
        /// as 7, gives 1200.
        /// </summary>
        private static uint MapBaudRate(uint baudRateCode)
        {
            switch (baudRateCode)
            {
                case 0: return 1200;
                case 1: return 2400;
                case 2: return 9600;
                case 3: return 19200;
                case 4: return 38400;
                case 5: return 57600;
                default: return 1200;
            }
        }

        private static Parity MapParity(uint parityCode)
        {
            switch (parityCode)
            {
                case 0: return HartMaster.Client.Parity.None;
                case 1: return HartMaster.Client.Parity.Odd;
                case 2: return HartMaster.Client.Parity.Even;
                default: return HartMaster.Client.Parity.None;
            }
        }

        /// <summary>
        /// Code 1 means two stop bits and code 2 means one and a half, so the codes do not follow
        /// the size of the count.
        /// </summary>
        private static StopBits MapStopBits(uint stopBitsCode)
        {
            switch (stopBitsCode)
            {
                case 0: return StopBits.One;
                case 1: return StopBits.Two;
                case 2: return StopBits.OnePointFive;
                default: return StopBits.One;
            }
        }

        private static RtsControl MapRtsControl(uint rtsControlCode)
        {
            switch (rtsControlCode)
            {
                case 0: return RtsControl.Disabled;
                case 1: return RtsControl.Enabled;
                case 2: return RtsControl.Handshake;
                case 3: return RtsControl.Toggle;
                default: return RtsControl.Disabled;
            }
        }

        private static DtrControl MapDtrControl(uint dtrControlCode)
        {
            switch (dtrControlCode)
            {
                case 0: return DtrControl.Disabled;
                case 1: return DtrControl.Enabled;
                case 2: return DtrControl.Handshake;
                default: return DtrControl.Disabled;
            }
        }

        /// <summary>
        /// Only code 0 selects the primary master; every other code, not just 1, selects secondary.
        /// </summary>
        private static MasterRole MapMasterRole(uint masterTypeCode)
        {
            if (masterTypeCode == 0)
            {
                return MasterRole.Primary;
            }
            else
            {
                return MasterRole.Secondary;
            }
        }

        /// <summary>
        /// Clamps the value to a byte: 3 stays 3, while 255 or more, such as 300, becomes 255.
        /// </summary>
        private static byte MapRetries(uint retries)
        {
            if (retries < Byte.MaxValue)
            {
                return (byte)retries;
            }
            else
            {
                return Byte.MaxValue;
            }
        }

        /// <summary>
        /// Converts seconds to milliseconds and caps the result at 65535. For example, 30 s gives
        /// 30000, while 66 s gives 66000, which is capped to 65535. The product cannot overflow
        /// int, because 65535 * 1000 is about 65.5 million.
        /// </summary>
        private static int MapTimeout(ushort timeoutSeconds)
        {
            int timeoutMs = timeoutSeconds * 1000;
            if (timeoutMs <= ushort.MaxValue)
            {
                return timeoutMs;
            }
            else
            {
                return ushort.MaxValue;
            }
        }
    }
}
