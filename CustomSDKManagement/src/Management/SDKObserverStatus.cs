/*
 * Keeps enabled module callbacks told of a data object's status, caching the latest one so a newly
 * enabled callback gets it at once. ShowObject sends the status only while nothing has yet marked
 * the observer updated. After that, changes arrive through Update. Update is hooked when the first
 * callback is enabled and unhooked when none stay enabled or attached.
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

	/// <summary>
	/// Forwards the object's status to enabled modules. Modules enabled before any status arrives
	/// receive UNDEFINED.
	/// </summary>
	public class SDKObserverStatus : SDKObserver {
		private OBJECT_STATUS _LastValue = OBJECT_STATUS.UNDEFINED;

		public SDKObserverStatus() {}

		public override void ShowObject(CWGenericDataType changedObject) {
			// Once Update or an earlier ShowObject has set m_bUpdated, later ShowObject calls do
			// nothing.
			if (!m_bUpdated) {
				_LastValue = changedObject.Status;
				m_bUpdated = true;
				m_bUpdating = true;

				// The loop walks a clone so callbacks may alter Modules; m_bUpdating brackets the
				// loop, and RemoveDirtyObservers runs only after it is cleared.
				ModulesUpdate = (Hashtable)Modules.Clone();
				ModuleInfoType Info;
				IDictionaryEnumerator Enm = ModulesUpdate.GetEnumerator();

				while (Enm.MoveNext()) {
					Info = (ModuleInfoType)Enm.Value;
					if (Info.bEnabled && !Info.bToRemove) {
						try { Info.pModuleCB.Update(Info.hCallback, changedObject.Status); }
						catch (Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of status attribute of "+m_DataObject.Name, exp); }
					}
				}

				m_bUpdating = false;
				RemoveDirtyObservers();
			}
		}

		public override void Enable(int hCallback) {
			long id = m_lEnabledCounter;
			base.Enable(hCallback);
			// Only when the base call raised the enabled counter: send the cached status, and on
			// the first enabled callback subscribe to status changes.
			if (id < m_lEnabledCounter) {

				ModuleInfoType Info = (ModuleInfoType)Modules[hCallback];
				try { Info.pModuleCB.Update(Info.hCallback, _LastValue); }
				catch (Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of status attribute of "+m_DataObject.Name, exp); }

				if (m_lEnabledCounter == 1)
					m_DataObject.AddStatusDelegate(new StatusChanged(Update));
			}
		}

		public override void Disable(int hCallback) {
			base.Disable(hCallback);

			if (m_lEnabledCounter == 0)
				m_DataObject.RemoveStatusDelegate(new StatusChanged(Update));
		}

		public override void Detach(int hCallback) {
			base.Detach(hCallback);
			if (Modules.Count == 0)
				m_DataObject.RemoveStatusDelegate(new StatusChanged(Update));
		}

		/// <summary>
		/// There is no comparison with the cached status here: every notification is forwarded,
		/// even a repeat of the same status.
		/// </summary>
		public void Update(OBJECT_STATUS newValue) {
			ModulesUpdate = (Hashtable)Modules.Clone();
			ModuleInfoType Info;
			IDictionaryEnumerator Enm = ModulesUpdate.GetEnumerator();

			_LastValue = newValue;
			m_bUpdated = true;
			m_bUpdating = true;

			while (Enm.MoveNext()) {
				Info = (ModuleInfoType)Enm.Value;
				if (Info.bEnabled && !Info.bToRemove) {
					try { Info.pModuleCB.Update(Info.hCallback, newValue); }
					catch(Exception exp) { Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of status attribute of "+m_DataObject.Name, exp); }
				}
			}

			m_bUpdating = false;
			RemoveDirtyObservers();
		}
	}
}
