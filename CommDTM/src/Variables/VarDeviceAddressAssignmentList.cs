/*
 * Static helpers for offline object 40, which stores a list of address assignments as a serialized
 * string. Init registers the object holding a serialized empty list. ToValue turns null, empty,
 * non-string or undeserializable values into an empty list instead of throwing. WriteValue
 * serializes a copy made by ToList.
 */
using System.Collections.Generic;
using System.Linq;
using CommDTM.Helpers;
using GenericBase.BaseClasses;

namespace CommDTM.Variables
{
	internal abstract class VarDeviceAddressAssignmentList
	{
		public static void Init(DtmBo dtmBo)
		{
			string emptyList = DtmSerialization.Serialize(new List<AddressAssignment>());
			dtmBo.AddObjectInt(40, emptyList, "", PERSISTENT.NOTHING, true, null, false);
		}

		public static List<AddressAssignment> ToValue(object value)
		{
			string serializedvalue = value as string;
			try
			{
				return string.IsNullOrEmpty(serializedvalue) ? new List<AddressAssignment>() : DtmSerialization.Deserialize<List<AddressAssignment>>(serializedvalue);
			}
			catch
			{
				return new List<AddressAssignment>();
			}
		}

		public static void WriteValue(DtmBo dtmBo, List<AddressAssignment> list)
		{
			List<AddressAssignment> writelist = list.ToList();
			string serializedvalue = DtmSerialization.Serialize(writelist);
			dtmBo.WriteValue(DATASET.OFFLINE, 40, serializedvalue);
		}

		public static List<AddressAssignment> GetValue(DtmBo dtmBo)
		{
			return ToValue(dtmBo.GetObject(DATASET.OFFLINE, 40).Value);
		}
	}
}
