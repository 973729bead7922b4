/*
 * Forwards a data object's unit text to enabled module callbacks and caches the last text sent.
 * ShowObject and Update broadcast only on the first call or when the text differs from the cache.
 * Enable hands the cached text to a newly enabled callback and hooks Update to unit changes for
 * the first one. Disable and Detach unhook once no callback is enabled or attached.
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

	public class SDKObserverUnit : SDKObserver {
		/// <summary>
		/// Starts empty, so a callback enabled before any unit arrives receives an empty string.
		/// </summary>
		private string m_OldValue = "";

		public SDKObserverUnit() {}

		public override void ShowObject(CWGenericDataType changedObject) {
			// The string comparison is by value, so an identical unit text after the first
			// broadcast is not resent.
			if (!m_bUpdated || changedObject.Unit != m_OldValue) {
				m_OldValue = changedObject.Unit;
				m_bUpdated = true;
				m_bUpdating = true;

				// The loop walks a clone of Modules; entries disabled or marked for removal are
				// skipped and removed afterwards by RemoveDirtyObservers.
				ModulesUpdate = (Hashtable)Modules.Clone();
				ModuleInfoType Info;
				IDictionaryEnumerator Enm = ModulesUpdate.GetEnumerator();

				while (Enm.MoveNext()) {
					Info = (ModuleInfoType)Enm.Value;
					if (Info.bEnabled && !Info.bToRemove) {
						try { Info.pModuleCB.Update(Info.hCallback, changedObject.Unit); }
						catch (Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of unit attribute of "+m_DataObject.Name, exp); }
					}
				}

				m_bUpdating = false;
				RemoveDirtyObservers();
			}
		}

		public override void Enable(int hCallback) {
			long id = m_lEnabledCounter;
			base.Enable(hCallback);
			// The body runs only when the base call raised the counter, so a repeated Enable
			// neither resends nor subscribes twice.
			if (id < m_lEnabledCounter) {

				ModuleInfoType Info = (ModuleInfoType)Modules[hCallback];
				try { Info.pModuleCB.Update(Info.hCallback, m_OldValue); }
				catch (Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of unit attribute of "+m_DataObject.Name, exp); }

				if (m_lEnabledCounter == 1)
					m_DataObject.AddUnitDelegate(new UnitChanged(Update));
			}
		}

		public override void Disable(int hCallback) {
			base.Disable(hCallback);

			if (m_lEnabledCounter == 0)
				m_DataObject.RemoveUnitDelegate(new UnitChanged(Update));
		}

		public override void Detach(int hCallback) {
			base.Detach(hCallback);
			if (Modules.Count == 0)
				m_DataObject.RemoveUnitDelegate(new UnitChanged(Update));
		}

		/// <summary>
		/// Same test as ShowObject: the first call always broadcasts, and later calls broadcast
		/// only for a different text.
		/// </summary>
		public void Update(string newValue) {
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
						catch(Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of unit attribute of "+m_DataObject.Name, exp); }
					}
				}

				m_bUpdating = false;
				RemoveDirtyObservers();
			}
		}
	}
}
