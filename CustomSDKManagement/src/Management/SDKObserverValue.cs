/*
 * Forwards a data object's value to enabled module callbacks after preparing it: numbers are
 * scaled and padded strings trimmed. ShowObject and Update broadcast on the first call or when the
 * prepared value differs from the cache. Delivery to each callback goes through the Update(Info,
 * value) overload. Enable replays the cache to a newly enabled callback and adds Update to
 * ValueGUIDelegates for the first one. Disable and Detach remove it when none remain.
 */
namespace CustomSDKManagement.Management {
	using System;
	using System.Collections;

	using SDKTYPELIBLib;
	using GenericBase;
	using GenericBase.BaseClasses;
	using GenericBase.DataBase;
	using DO = GenericBase.DataBase.CWGenericDataType;

	public class SDKObserverValue : SDKObserver {
		/// <summary>
		/// Last prepared value; null before anything arrives, and that null is what an
		/// early-enabled callback is given.
		/// </summary>
		private object m_OldValue;

		public SDKObserverValue() {}

		public override void ShowObject(CWGenericDataType changedObject) {
			object newVal = PreUpdateValue(changedObject.Value);
			// Broadcasts on the first call or when the prepared value differs from the cached one.
			if (!m_bUpdated || newVal != m_OldValue) {

				m_OldValue = newVal;
				m_bUpdated = true;
				m_bUpdating = true;

				ModulesUpdate = (Hashtable)Modules.Clone();
				ModuleInfoType Info;
				IDictionaryEnumerator Enm = ModulesUpdate.GetEnumerator();

				while (Enm.MoveNext()) {
					Info = (ModuleInfoType)Enm.Value;
					// There is no inline try/catch: the Update(Info, value) overload delivers to
					// the single callback.
					if (Info.bEnabled && !Info.bToRemove)
						Update(Info, m_OldValue);
				}

				m_bUpdating = false;
				RemoveDirtyObservers();
			}
		}

		public override void Enable(int hCallback) {
			long id = m_lEnabledCounter;
			base.Enable(hCallback);
			if (id < m_lEnabledCounter) {
				ModuleInfoType Info = (ModuleInfoType)Modules[hCallback];
			    Update(Info, m_OldValue);

				// Subscription here uses += on ValueGUIDelegates instead of the Add/Remove methods
				// used for the other attributes.
				if (m_lEnabledCounter == 1)
					m_DataObject.ValueGUIDelegates += new ValueChanged(Update);
			}
		}

		public override void Disable(int hCallback) {
			base.Disable(hCallback);

			if (m_lEnabledCounter == 0)
				m_DataObject.ValueGUIDelegates -= new ValueChanged(Update);
		}

		public override void Detach(int hCallback) {
			base.Detach(hCallback);
			if (Modules.Count == 0)
				m_DataObject.ValueGUIDelegates -= new ValueChanged(Update);
		}

		public void Update(object updateValue) {
			object newVal = PreUpdateValue(updateValue);
			if (newVal != m_OldValue || !m_bUpdated) {
				ModulesUpdate = (Hashtable)Modules.Clone();
				ModuleInfoType Info;
				IDictionaryEnumerator Enm = ModulesUpdate.GetEnumerator();

				m_OldValue = newVal;
				m_bUpdated = true;
				m_bUpdating = true;

				while (Enm.MoveNext()) {
					Info = (ModuleInfoType)Enm.Value;
					if (Info.bEnabled && !Info.bToRemove)
						Update(Info, newVal);
				}

				m_bUpdating = false;
				RemoveDirtyObservers();
			}
		}

		/// <summary>
		/// Scales numbers as the ranges observer does, then trims trailing padding characters from
		/// strings when the padding size is positive. Example: TYPE_SHORT 12 with factor 0.1
		/// becomes decimal 1.2; null stays null.
		/// </summary>
		private object PreUpdateValue(object objValue) {
			object oValue = objValue;

			if (objValue != null) {
				if (m_DataObject.ScalingFactor != null) {
					switch (m_DataObject.DataType) {
						case DATATYPES.TYPE_BYTE    : oValue = (decimal)(Convert.ToByte(objValue) * Convert.ToDecimal(m_DataObject.ScalingFactor)); break;
						case DATATYPES.TYPE_INT     : oValue = (decimal)(Convert.ToInt32(objValue) * Convert.ToDecimal(m_DataObject.ScalingFactor)); break;
						case DATATYPES.TYPE_USHORT  : oValue = (decimal)(Convert.ToUInt16(objValue) * Convert.ToDecimal(m_DataObject.ScalingFactor)); break;
						case DATATYPES.TYPE_SHORT   : oValue = (decimal)(Convert.ToInt16(objValue) * Convert.ToDecimal(m_DataObject.ScalingFactor)); break;
						case DATATYPES.TYPE_FLOAT   : oValue = (Convert.ToSingle(objValue) * Convert.ToSingle(m_DataObject.ScalingFactor)); break;				
					}
				}
				// The trim works from objValue rather than oValue; for TYPE_STRING the scaling
				// switch has no case, so both hold the same value.
				if (m_DataObject.DataType == DATATYPES.TYPE_STRING && m_DataObject.PaddingSize > 0)
					oValue = Convert.ToString(objValue).TrimEnd(m_DataObject.PaddingChar);
			}

			return oValue;
		}
	}
}
