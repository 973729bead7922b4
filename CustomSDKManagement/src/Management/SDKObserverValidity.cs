/*
 * Forwards a data object's validity flag to enabled module callbacks and caches the last flag
 * sent. ShowObject and Update broadcast on the first call and afterwards only when the flag flips.
 * Enable gives the cached flag to a newly enabled callback and hooks Update to validity changes
 * for the first one. Disable and Detach unhook once no callback is enabled or attached.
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

	public class SDKObserverValidity : SDKObserver {
		/// <summary>
		/// Defaults to true, so a callback enabled before any validity arrives is told the object
		/// is valid.
		/// </summary>
		private bool m_OldValue = true;

		public SDKObserverValidity() {}

		public override void ShowObject(CWGenericDataType changedObject) {
			// Broadcasts on the first call or when the flag differs from the cache; the cache is
			// updated before callbacks run.
			if (!m_bUpdated || changedObject.Validity != m_OldValue) {
				m_OldValue = changedObject.Validity;
				m_bUpdated = true;
				m_bUpdating = true;

				ModulesUpdate = (Hashtable)Modules.Clone();
				ModuleInfoType Info;
				IDictionaryEnumerator Enm = ModulesUpdate.GetEnumerator();

				while (Enm.MoveNext()) {
					Info = (ModuleInfoType)Enm.Value;
					if (Info.bEnabled && !Info.bToRemove) {
						try { Info.pModuleCB.Update(Info.hCallback, changedObject.Validity); }
						catch (Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of validity attribute of "+m_DataObject.Name, exp); }
					}
				}

				m_bUpdating = false;
				RemoveDirtyObservers();
			}
		}

		public override void Enable(int hCallback) {
			long id = m_lEnabledCounter;
			base.Enable(hCallback);
			// The body runs only if the base call raised the counter; the first enabled callback
			// also subscribes Update to validity changes.
			if (id < m_lEnabledCounter) {

				ModuleInfoType Info = (ModuleInfoType)Modules[hCallback];
				try { Info.pModuleCB.Update(Info.hCallback, m_OldValue); }
				catch (Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of validity attribute of "+m_DataObject.Name, exp); }

				if (m_lEnabledCounter == 1)
					m_DataObject.AddValidityDelegate(new ValidityChanged(Update));
			}
		}

		public override void Disable(int hCallback) {
			base.Disable(hCallback);

			if (m_lEnabledCounter == 0)
				m_DataObject.RemoveValidityDelegate(new ValidityChanged(Update));
		}

		public override void Detach(int hCallback) {
			base.Detach(hCallback);
			if (Modules.Count == 0)
				m_DataObject.RemoveValidityDelegate(new ValidityChanged(Update));
		}

		public void Update(bool newValue) {
			// Before the first broadcast, even a value equal to the default true is sent, because
			// m_bUpdated is still false.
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
						catch(Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of validity attribute of "+m_DataObject.Name, exp); }
					}
				}

				m_bUpdating = false;
				RemoveDirtyObservers();
			}
		}
	}
}
