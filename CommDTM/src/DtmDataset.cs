/*
 * Reads typed values from the OFFLINE dataset of the wrapped business object. Each getter casts
 * the OBJID to int, fetches the object, and returns one typed property of it; GetUIntValue also
 * passes its Int value through Convert.ToUInt32.
 */
using System;
using GenericBase.BaseClasses;
using GenericBase.BusinessObject;

namespace CommDTM
{
    /// <summary>
    /// Typed reads from the OFFLINE dataset, keyed by OBJID.
    /// </summary>
    public class DtmDataset
    {
        private readonly CWBaseBusinessObject _bo;

        public DtmDataset(CWBaseBusinessObject bo)
        {
            _bo = bo;
        }

        public uint GetUIntValue(OBJID varId)
        {
            return Convert.ToUInt32(_bo.GetObject(DATASET.OFFLINE, (int)varId).Int);
        }

        public UInt16 GetUShortValue(OBJID varId)
        {
            return _bo.GetObject(DATASET.OFFLINE, (int)varId).UShort;
        }

        public string GetStringValue(OBJID varId)
        {
            return _bo.GetObject(DATASET.OFFLINE, (int)varId).String;
        }
    }
}
