/*
 * Static helpers for offline object 44, which holds the address assignment state as the enum
 * member's name and starts as Idle. ToValue parses the text back into the enum and throws on null
 * or on an unknown name.
 */
using System;
using CommDTM.Helpers;
using GenericBase.BaseClasses;

namespace CommDTM.Variables
{
	internal abstract class VarDeviceAddressAssignmentState
	{
		public static void Init(DtmBo dtmBo)
		{
			dtmBo.AddObjectInt(44, DeviceAddressAssignmentState.Idle.ToString(), "", PERSISTENT.NOTHING, true, null, false);
		}

		public static DeviceAddressAssignmentState ToValue(object newValue)
		{
			return (DeviceAddressAssignmentState)Enum.Parse(typeof(DeviceAddressAssignmentState), newValue.ToString());
		}

		public static void WriteValue(DtmBo dtmBo, DeviceAddressAssignmentState value)
		{
			dtmBo.WriteValue(DATASET.OFFLINE, 44, value);
		}

		public static DeviceAddressAssignmentState GetValue(DtmBo dtmBo)
		{
			return ToValue(dtmBo.GetObject(DATASET.OFFLINE, 44).Value);
		}
	}
}
