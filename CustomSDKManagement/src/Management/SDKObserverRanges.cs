/*
 * Relays a data object's range values to module callbacks, with each entry multiplied by the
 * object's scaling factor. ShowObject pushes the ranges. Enable replays the cached ranges to a
 * newly enabled callback, and hooks Update to range changes when the first callback becomes
 * enabled. Disable or Detach unhook once no callback is enabled or attached. Each broadcast walks
 * a clone of Modules, skips disabled or removal-marked entries, logs callback exceptions and calls
 * RemoveDirtyObservers after m_bUpdating is cleared.
 */
namespace CustomSDKManagement.Management {
	using System;
	using System.Collections;

	using SDKTYPELIBLib;
	using GenericBase;
	using GenericBase.BaseClasses;
	using GenericBase.DataBase;
	using GenericBase.Tracer;
	using DO = GenericBase.DataBase.CWGenericDataType;

	public class SDKObserverRanges : SDKObserver {
		/// <summary>
		/// Last scaled ranges that were sent, replayed to callbacks enabled later; null until
		/// ShowObject or Update runs.
		/// </summary>
		private object[] m_OldValue;

		public SDKObserverRanges() {}

		public override void ShowObject(CWGenericDataType changedObject) {
			// Unlike the other attribute observers, ShowObject makes no change check here: the
			// ranges are rescaled and sent every time.
			m_OldValue = ScaleRanges(changedObject.Ranges);
			m_bUpdated = true;
			m_bUpdating = true;

			// The loop runs over a clone so callbacks can change Modules without breaking the
			// enumerator.
			ModulesUpdate = (Hashtable)Modules.Clone();
			ModuleInfoType Info;
			IDictionaryEnumerator Enm = ModulesUpdate.GetEnumerator();

			while (Enm.MoveNext()) {
				Info = (ModuleInfoType)Enm.Value;
				if (Info.bEnabled && !Info.bToRemove) {
					try { Info.pModuleCB.Update(Info.hCallback, m_OldValue); }
					catch (Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of ranges attribute of "+m_DataObject.Name, exp); }
				}
			}

			m_bUpdating = false;
			RemoveDirtyObservers();
		}

		public override void Enable(int hCallback) {
			long id = m_lEnabledCounter;
			base.Enable(hCallback);
			// Runs only if the base call raised the counter, so enabling an already enabled handle
			// sends nothing and subscribes nothing.
			if (id < m_lEnabledCounter) {

			    ModuleInfoType Info = (ModuleInfoType)Modules[hCallback];
			    try { Info.pModuleCB.Update(Info.hCallback, m_OldValue); }
			    catch (Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of ranges attribute of "+m_DataObject.Name, exp); }

				// A counter of 1 means this is the first enabled callback, so the range
				// notification is hooked once.
				if (m_lEnabledCounter == 1)
					m_DataObject.AddRangeDelegate(new RangeChanged(Update));
			}
		}

		public override void Disable(int hCallback) {
			base.Disable(hCallback);

			if (m_lEnabledCounter == 0)
				m_DataObject.RemoveRangeDelegate(new RangeChanged(Update));
		}

		public override void Detach(int hCallback) {
			base.Detach(hCallback);
			if (Modules.Count == 0)
				m_DataObject.RemoveRangeDelegate(new RangeChanged(Update));
		}

		public void Update(object[] newValue) {
			newValue = ScaleRanges(newValue);
			if (newValue != m_OldValue || !m_bUpdated) {
				ModulesUpdate = (Hashtable)Modules.Clone();
				ModuleInfoType Info;
				IDictionaryEnumerator Enm = ModulesUpdate.GetEnumerator();

				m_OldValue = newValue;
				m_bUpdated = true;
				m_bUpdating = true;

				while (Enm.MoveNext()) {
					Info = (ModuleInfoType)Enm.Value;
					if (Info.bEnabled && !Info.bToRemove) {
					    try { Info.pModuleCB.Update(Info.hCallback, newValue); }
					    catch(Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of ranges attribute of "+m_DataObject.Name, exp); }
					}
				}

				m_bUpdating = false;
				RemoveDirtyObservers();
			}
		}

		/// <summary>
		/// Returns a new array with each element passed through GetScaledValue, and returns a null
		/// input as null. Example: with factor 0.5 and TYPE_INT, ranges {0, 200} become decimals
		/// {0, 100.0}.
		/// </summary>
		private object[] ScaleRanges(object[] Ranges) {
			object[] ret = Ranges;

			if (Ranges != null) {
				ret = new object[Ranges.Length];
				for (int i=0; i<ret.Length; i++)
					ret[i] = GetScaledValue(Ranges[i]);
			}
			return ret;
		}

		private object GetScaledValue(object objValue) {
			object oValue = objValue;

			// A null value, no scaling factor or an unlisted data type leaves the value unchanged;
			// integer types give a decimal and TYPE_FLOAT gives a float.
			if ((objValue != null) && (m_DataObject.ScalingFactor != null)) {
				switch (m_DataObject.DataType) {
					case DATATYPES.TYPE_BYTE    : oValue = (decimal)(Convert.ToByte(objValue) * Convert.ToDecimal(m_DataObject.ScalingFactor)); break;
					case DATATYPES.TYPE_INT     : oValue = (decimal)(Convert.ToInt32(objValue) * Convert.ToDecimal(m_DataObject.ScalingFactor)); break;
					case DATATYPES.TYPE_USHORT  : oValue = (decimal)(Convert.ToUInt16(objValue) * Convert.ToDecimal(m_DataObject.ScalingFactor)); break;
					case DATATYPES.TYPE_SHORT   : oValue = (decimal)(Convert.ToInt16(objValue) * Convert.ToDecimal(m_DataObject.ScalingFactor)); break;
					case DATATYPES.TYPE_FLOAT   : oValue = (Convert.ToSingle(objValue) * Convert.ToSingle(m_DataObject.ScalingFactor)); break;				
				}
			}
			return oValue;
		}
	}
}
