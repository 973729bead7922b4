/*
 * Passes a data object's array of valid enum indices to enabled module callbacks and caches the
 * last array. ShowObject sends at most once and only for a non-null array. Update forwards each
 * non-null array it gets. Enable replays the cache to a newly enabled callback if one exists, and
 * hooks Update for the first enabled callback. Disable and Detach unhook when none remain.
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

	public class SDKObserverValidEnumItems : SDKObserver {
		/// <summary>
		/// Stays null until a non-null index array arrives; while it is null, Enable skips the
		/// replay.
		/// </summary>
		private int[] m_OldValue = null;

		public SDKObserverValidEnumItems() {}

		public override void ShowObject(CWGenericDataType changedObject) {
			// A null array leaves m_bUpdated false, so a later ShowObject can still send once the
			// object has indices.
			if (!m_bUpdated && changedObject.ValidEnums != null) {
				m_OldValue = changedObject.ValidEnums;
				m_bUpdated = true;
				m_bUpdating = true;

				ModulesUpdate = (Hashtable)Modules.Clone();
				ModuleInfoType Info;
				IDictionaryEnumerator Enm = ModulesUpdate.GetEnumerator();

				while (Enm.MoveNext()) {
					Info = (ModuleInfoType)Enm.Value;
					if (Info.bEnabled && !Info.bToRemove) {
						try { Info.pModuleCB.Update(Info.hCallback, changedObject.ValidEnums); }
						catch (Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of enum items attribute of "+m_DataObject.Name, exp); }
					}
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
				// No array has arrived yet, so the new callback is sent nothing rather than null.
				if (m_OldValue != null) {
					try { Info.pModuleCB.Update(Info.hCallback, m_OldValue); }
					catch (Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of enum items attribute of "+m_DataObject.Name, exp); }
				}
				if (m_lEnabledCounter == 1)
					m_DataObject.AddValidEnumsDelegate(new ValidEnumsChanged(Update));
			}
		}

		public override void Disable(int hCallback) {
			base.Disable(hCallback);

			if (m_lEnabledCounter == 0)
				m_DataObject.RemoveValidEnumsDelegate(new ValidEnumsChanged(Update));
		}

		public override void Detach(int hCallback) {
			base.Detach(hCallback);
			if (Modules.Count == 0)
				m_DataObject.RemoveValidEnumsDelegate(new ValidEnumsChanged(Update));
		}

		public void Update(int[] newIndices) {
			// Null arrays are dropped; any non-null array is forwarded with no comparison to the
			// previous one.
			if (newIndices != null) {
				ModulesUpdate = (Hashtable)Modules.Clone();
				ModuleInfoType Info;
				IDictionaryEnumerator Enm = ModulesUpdate.GetEnumerator();

				m_OldValue = newIndices;
				m_bUpdated = true;
				m_bUpdating = true;

				while (Enm.MoveNext()) {
					Info = (ModuleInfoType)Enm.Value;
					if (Info.bEnabled && !Info.bToRemove) {
						try { Info.pModuleCB.Update(Info.hCallback, newIndices); }
						catch(Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of enum items attribute of "+m_DataObject.Name, exp); }
					}
				}

				m_bUpdating = false;
				RemoveDirtyObservers();
			}
		}
	}
}
