/*
 * Fans out changes to one data object's attributes to attached SDK callback modules, and manages
 * the per-object observers that feed them. SDKObserver keeps a table of modules keyed by handles
 * from a static counter. It counts attached and enabled modules and tells its parent
 * SDKObjectObserver when the first module is enabled, the last is disabled, or the last is
 * detached. Each subclass broadcasts one attribute (availability, the Available value, handling or
 * icon index). It does so by cloning the module table, calling each enabled module not flagged for
 * removal, and then running RemoveDirtyObservers, which applies detaches made during the loop.
 * SDKObserverManager keeps one SDKObjectObserver per object ID and access mode, or per channel
 * when one is given, and routes show, attach, enable, disable and detach calls to it.
 * GetObjectObserver has to come before Attach, because Attach only counts entries that already
 * exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SDKTYPELIBLib;
using GenericBase.DataBase;
using GenericBase.BaseClasses;
using GenericBase.BusinessObject;
using GenericBase.FdtStateMachine;
using GenericBase.Tracer;
using JobManagement;

namespace CustomSDKManagement.Management
{
    /// <summary>
    /// Base for one attribute observer. Initialize needs a non-null parent and SetDataObject a
    /// non-null DTM module before modules are enabled or broadcasts run, because m_Parent, the
    /// tracer and m_DataObject are used in those paths without null checks.
    /// </summary>
    public abstract class SDKObserver : ISDKObserver
    {
        /// <summary>
        /// Bookkeeping for one attached module: the caller's own handle (passed back on every
        /// update), its callback, whether it is enabled, and whether it is waiting for deferred
        /// removal.
        /// </summary>
        protected internal class ModuleInfoType
        {
            public int hCallback;
            public ISDKObserverCallback pModuleCB;
            public bool bEnabled, bToRemove;
        }

        /// <summary>
        /// Delegate to ExecuteCall, created once in the constructor and handed to every queued
        /// single-update job.
        /// </summary>
        private readonly delAsyncJobExecute _JobExecuter;

        /// <summary>
        /// Static, so handles are unique across every observer instance and subclass, not per
        /// observer. The first handle returned is 1.
        /// </summary>
        private static int LastHandle = 0;

        /// <summary>
        /// m_bUpdating is true while a broadcast walks ModulesUpdate, so Detach defers removal.
        /// m_bDirty records that a deferred removal is pending. m_bUpdated records that a value has
        /// been broadcast, which subclasses use to force the first notification.
        /// </summary>
        protected bool m_bUpdating, m_bDirty, m_bUpdated;
        protected CWGenericDataType m_DataObject;

        /// <summary>
        /// m_lEnabledCounter counts modules with bEnabled set. m_lAttachedCounter counts modules in
        /// Modules, including flagged ones until RemoveDirtyObservers drops them.
        /// </summary>
        protected long m_lEnabledCounter, m_lAttachedCounter;
        protected CWTracer Tracer { get; private set; }

        /// <summary>
        /// Modules maps the handle returned by Attach to a ModuleInfoType. ModulesUpdate is a
        /// shallow Hashtable clone taken for a broadcast, so both tables share the same
        /// ModuleInfoType objects; it is set back to null after each broadcast.
        /// </summary>
        protected Hashtable Modules, ModulesUpdate;
        /// <summary>
        /// Parent notified on the first enable, the last disable and the last detach; set to null
        /// when the last module is removed.
        /// </summary>
        private SDKObjectObserver m_Parent;
        /// <summary>
        /// Handle this observer got from the parent's Attach, passed back to the parent's Enable,
        /// Disable and Detach.
        /// </summary>
        private int m_hObserver;

        private CWBaseDTM _DTMModule;

        public abstract void ShowObject(CWGenericDataType changedObject);

        public SDKObserver()
        {
            Modules = new Hashtable();
            _JobExecuter = ExecuteCall;
        }

        /// <summary>
        /// Does nothing; subclasses implement the abstract overload that takes the changed data
        /// object.
        /// </summary>
        public void ShowObject(enumSDKAccessType AccessType, Object pObject)
        {

        }

        /// <summary>
        /// Registers with the parent and keeps the handle it returns. With a null parent nothing is
        /// registered and m_Parent stays unset, so a first Enable must not be reached in that
        /// state.
        /// </summary>
        public void Initialize(int hObserver, SDKObjectObserver pSDKObjectObserver)
        {
            if (pSDKObjectObserver != null)
            {
                m_Parent     = pSDKObjectObserver;
                m_hObserver  = m_Parent.Attach(hObserver, this);
            }
        }

        /// <summary>
        /// Stores the observed object and DTM module and takes the tracer from the module;
        /// DTMModule must be non-null here because its Tracer is read directly.
        /// </summary>
        public void SetDataObject(CWGenericDataType DataObject, CWBaseDTM DTMModule)
        {
            this.m_DataObject = DataObject;
            this._DTMModule = DTMModule;
            this.Tracer = DTMModule.Tracer;
        }

        /// <summary>
        /// Registers a module and returns a new handle from the shared counter, storing the
        /// caller's hObserver as hCallback for later updates. The module starts disabled and gets
        /// no values until Enable. For example, if two different observers each attach one module
        /// in turn, they return 1 and 2, not 1 and 1.
        /// </summary>
        public int Attach(int hObserver, ISDKObserverCallback pSDKObserverCallback)
        {
            LastHandle++;
            ModuleInfoType pModule = new ModuleInfoType {hCallback = hObserver, pModuleCB = pSDKObserverCallback, bEnabled = false, bToRemove = false};
            Modules.Add(LastHandle, pModule);
            m_lAttachedCounter++;
            return LastHandle;
        }

        /// <summary>
        /// Enables a known, disabled module; unknown handles and repeat calls change nothing. The
        /// post-increment compares the old count with zero, so only the 0→1 step enables this
        /// observer at the parent. With modules A and B, enabling A (0→1) calls m_Parent.Enable and
        /// enabling B (1→2) does not.
        /// </summary>
        public virtual void Enable(int hCallback)
        {
            if (Modules.Contains(hCallback))
            {
                var pModule = (ModuleInfoType)Modules[hCallback];
                if (pModule.bEnabled == false)
                {
                    pModule.bEnabled = true;
                    if ((m_lEnabledCounter++) == 0)
                    {
                        m_Parent.Enable(m_hObserver);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a module, disabling it first so the enabled count and the parent stay
        /// consistent. Outside a broadcast the entry is dropped at once, and when the attached
        /// count reaches zero the observer detaches from the parent and clears m_Parent. During a
        /// broadcast the entry is only flagged and m_bDirty set, and RemoveDirtyObservers completes
        /// the removal after the loop.
        /// </summary>
        public virtual void Detach(int hCallback)
        {
            if (Modules.Contains(hCallback))
            {
                ModuleInfoType pModule = (ModuleInfoType)Modules[hCallback];
                if (pModule.bEnabled)
                {
                    Disable(hCallback);
                }
                if (!m_bUpdating)
                {
                    if (--m_lAttachedCounter == 0)
                    {
                        m_Parent.Detach(m_hObserver);
                        m_Parent = null;
                    }
                    Modules.Remove(hCallback);
                }
                else
                {
                    pModule.bToRemove = true;
                    m_bDirty = true;
                    // This branch runs only while m_bUpdating is set, after the broadcasting
                    // subclass has assigned ModulesUpdate. The clone shares its ModuleInfoType
                    // objects with Modules, so both views of the entry carry the flag.
                    if (ModulesUpdate.Contains(hCallback))
                    {
                        pModule = (ModuleInfoType)ModulesUpdate[hCallback];
                        pModule.bToRemove = true;
                        m_bDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Disables a known, enabled module. The pre-decrement makes the 1→0 step disable this
        /// observer at the parent. Unknown or already disabled handles are ignored, so this path
        /// never takes the count below zero.
        /// </summary>
        public virtual void Disable(int hCallback)
        {
            if (Modules.Contains(hCallback))
            {
                var pModule = (ModuleInfoType)Modules[hCallback];
                if (pModule.bEnabled)
                {
                    pModule.bEnabled = false;
                    if ((--m_lEnabledCounter) == 0)
                    {
                        m_Parent.Disable(m_hObserver);
                    }
                }
            }
        }

        /// <summary>
        /// Delivers a value to one module asynchronously by queuing a job on the DTM module's job
        /// manager; ExecuteCall runs the callback when the job executes. With no DTM module set,
        /// the value is dropped.
        /// </summary>
        internal void Update(ModuleInfoType ModuleData, Object newValue)
        {
            _DTMModule?.JobManager.QueueJob(new SDKJobs.SDKJobSingleUpdate(ModuleData, newValue, _JobExecuter));
        }

        /// <summary>
        /// Finishes a broadcast. When a Detach was deferred, it walks a copy of Modules so flagged
        /// entries can be removed from the original during the walk, and detaches from the parent
        /// when the count hits zero. For example, with three modules and one flagged, the count
        /// goes 3→2 and the parent stays attached. ModulesUpdate is cleared in every case.
        /// </summary>
        internal void RemoveDirtyObservers()
        {
            if (m_bDirty)
            {
                Hashtable ModuleRemoveList = (Hashtable)Modules.Clone();
                m_bDirty = false;
                IDictionaryEnumerator enumerator = ModuleRemoveList.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (((ModuleInfoType)enumerator.Value).bToRemove)
                    {
                        if (--m_lAttachedCounter == 0)
                        {
                            m_Parent.Detach(m_hObserver);
                            m_Parent = null;
                        }
                        Modules.Remove(enumerator.Key);
                    }
                }
            }
            ModulesUpdate = null;
        }

        /// <summary>
        /// Job callback for queued single updates: passes the job's data to the module's callback
        /// with the module's own handle. Other job types are ignored, callback exceptions are
        /// traced with the data object's name instead of propagating, and true is returned in every
        /// case.
        /// </summary>
        private bool ExecuteCall(AsyncJob Job, bool bSynchronous)
        {
            if (Job is SDKJobs.SDKJobSingleUpdate)
            {
                var pJob = Job as SDKJobs.SDKJobSingleUpdate;
                try
                {
                    pJob.ModuleData.pModuleCB.Update(pJob.ModuleData.hCallback, pJob.Data);
                }
                catch (Exception exception)
                {
                    Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of " + m_DataObject.Name, exception);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Broadcasts availability. ShowObject always reports true, Update reports a supplied value,
    /// and a newly enabled module receives true at once.
    /// </summary>
    public class SDKObserverAvailable : SDKObserver
    {
        public SDKObserverAvailable()
        {
        }

        public override void ShowObject(CWGenericDataType changedObject)
        {
            // Set before the loop so that any Detach triggered by a callback only flags its entry.
            m_bUpdating = true;
            // The loop walks a copy, so a callback that calls Attach adds to Modules without
            // changing the collection being enumerated.
            ModulesUpdate = (Hashtable)Modules.Clone();
            IDictionaryEnumerator enumerator = ModulesUpdate.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var pModule = (ModuleInfoType)enumerator.Value;
                // Skips disabled modules and modules flagged by a Detach earlier in the same loop.
                if (pModule.bEnabled && pModule.bToRemove == false)
                {
                    try
                    {
                        // Reports true whatever changedObject contains; the object only triggers
                        // the notification.
                        pModule.pModuleCB.Update(pModule.hCallback, true);
                    }
                    catch (Exception exception)
                    {
                        Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of available attribute of " + m_DataObject.Name, exception);
                    }
                }
            }
            m_bUpdating = false;
            // Applies removals deferred by Detach calls made during the loop, and clears
            // ModulesUpdate.
            RemoveDirtyObservers();
        }

        /// <summary>
        /// Pushes the value to a module the moment it becomes enabled. base.Enable raises the
        /// counter only for a known, disabled module, so the before/after comparison limits the
        /// push to real enables: enabling the same handle twice sends true once.
        /// </summary>
        public override void Enable(int hCallback)
        {
            long lCountBefore = m_lEnabledCounter;
            base.Enable(hCallback);
            if (lCountBefore < m_lEnabledCounter)
            {
                var pModule = (ModuleInfoType)Modules[hCallback];
                try
                {
                    pModule.pModuleCB.Update(pModule.hCallback, true);
                }
                catch (Exception exception)
                {
                    Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of available attribute of " + m_DataObject.Name, exception);
                }

            }
        }

        public override void Disable(int hCallback)
        {
            base.Disable(hCallback);
        }

        public override void Detach(int hCallback)
        {
            base.Detach(hCallback);
        }

        /// <summary>
        /// Broadcasts a supplied availability value. There is no change check, so every call
        /// notifies all enabled modules, and m_bUpdated is set before the loop.
        /// </summary>
        public void Update(bool bValue)
        {
            ModulesUpdate = (Hashtable)Modules.Clone();
            IDictionaryEnumerator enumerator = ModulesUpdate.GetEnumerator();
            m_bUpdated = true;
            m_bUpdating = true;
            while (enumerator.MoveNext())
            {
                var pModule = (ModuleInfoType) enumerator.Value;
                if (pModule.bEnabled && pModule.bToRemove == false)
                {
                    try
                    {
                        pModule.pModuleCB.Update(pModule.hCallback, bValue);
                    }
                    catch (Exception exception)
                    {
                        Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of available attribute of " + m_DataObject.Name, exception);
                    }
                }
            }
            m_bUpdating = false;
            RemoveDirtyObservers();
        }
    }

    /// <summary>
    /// Tracks the data object's Available value. ShowObject broadcasts it only on the first call.
    /// After that, changes come through Update, which is registered with the data object's
    /// Available delegate while at least one module is enabled.
    /// </summary>
    public class SDKObserverCustom01 : SDKObserver
    {
        public SDKObserverCustom01()
        {
        }

        public override void ShowObject(CWGenericDataType changedObject)
        {
            // Only the first call broadcasts; once this method or Update has set m_bUpdated, later
            // calls skip the loop.
            if (m_bUpdated == false)
            {
                m_bUpdated = true;
                m_bUpdating = true;
                ModulesUpdate = (Hashtable)Modules.Clone();
                IDictionaryEnumerator enumerator = ModulesUpdate.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var pModule = (ModuleInfoType)enumerator.Value;
                    if (pModule.bEnabled && pModule.bToRemove == false)
                    {
                        try
                        {
                            pModule.pModuleCB.Update(pModule.hCallback, changedObject.Available);
                        }
                        catch (Exception exception)
                        {
                            Tracer.Exception(TRACE_MODULE.SDK, exception);
                        }
                    }
                }
            }
            // Runs even when nothing was broadcast, so a pending deferred removal is still applied
            // and ModulesUpdate cleared.
            m_bUpdating = false;
            RemoveDirtyObservers();
        }

        /// <summary>
        /// Pushes the object's current Available value to a newly enabled module, then subscribes
        /// Update when this is the first enabled module (count now 1). With modules A and B,
        /// enabling A subscribes, while enabling B only pushes the value.
        /// </summary>
        public override void Enable(int hCallback)
        {
            long lCountBefore = m_lEnabledCounter;
            base.Enable(hCallback);
            if (lCountBefore < m_lEnabledCounter)
            {
                var pModule = (ModuleInfoType) Modules[hCallback];
                try
                {
                    pModule.pModuleCB.Update(pModule.hCallback, m_DataObject.Available);
                }
                catch (Exception exception)
                {
                    Tracer.Exception(TRACE_MODULE.SDK, exception);
                }
                if (m_lEnabledCounter == 1)
                {
                    m_DataObject.AddAvailableDelegate(Update);
                }
            }
        }

        /// <summary>
        /// Unsubscribes once no module is enabled. A call that disabled nothing while the count is
        /// already zero also reaches RemoveAvailableDelegate.
        /// </summary>
        public override void Disable(int hCallback)
        {
            base.Disable(hCallback);
            if (m_lEnabledCounter == 0)
            {
                m_DataObject.RemoveAvailableDelegate(Update);
            }
        }

        /// <summary>
        /// Unsubscribes once Modules is empty. A Detach during a broadcast only flags the entry, so
        /// Count stays above zero then. The Disable inside base.Detach may already have
        /// unsubscribed if this was the last enabled module.
        /// </summary>
        public override void Detach(int hCallback)
        {
            base.Detach(hCallback);
            if (Modules.Count == 0)
            {
                m_DataObject.RemoveAvailableDelegate(Update);
            }
        }

        /// <summary>
        /// Delegate target for Available changes: broadcasts the value to every enabled module with
        /// no change check, and marks the observer updated so later ShowObject calls skip their
        /// loop.
        /// </summary>
        public void Update(bool bValue)
        {
            ModulesUpdate = (Hashtable)Modules.Clone();
            IDictionaryEnumerator enumerator = ModulesUpdate.GetEnumerator();
            m_bUpdated = true;
            m_bUpdating = true;
            while (enumerator.MoveNext())
            {
                var pModule = (ModuleInfoType)enumerator.Value;
                if (pModule.bEnabled && pModule.bToRemove == false)
                {
                    try
                    {
                        pModule.pModuleCB.Update(pModule.hCallback, bValue);
                    }
                    catch (Exception exception)
                    {
                        Tracer.Exception(TRACE_MODULE.SDK, exception);
                    }
                }
            }
            m_bUpdating = false;
            RemoveDirtyObservers();
        }
    }

    /// <summary>
    /// Tracks the Handling value and notifies modules only when it differs from the last broadcast
    /// value or nothing has been broadcast yet. Update is subscribed to the data object's handling
    /// delegate while any module is enabled.
    /// </summary>
    public class SDKObserverHandling : SDKObserver
    {
        /// <summary>
        /// Last value broadcast, used for change detection and sent to newly enabled modules.
        /// </summary>
        private HANDLING m_OldValue = HANDLING.NOTHING;
        public SDKObserverHandling()
        {
        }

        public override void ShowObject(CWGenericDataType changedObject)
        {
            // Broadcasts only when the handling value differs from the cached one, or on the first
            // call (m_bUpdated false). This means the first call still notifies when the value
            // equals the initial HANDLING.NOTHING.
            if (changedObject.Handling != m_OldValue || m_bUpdated == false)
            {
                // Cached before the loop, so a callback that re-enters ShowObject or Update with
                // the same value sees no change and does not broadcast again.
                m_OldValue = changedObject.Handling;
                m_bUpdated = true;
                m_bUpdating = true;
                ModulesUpdate = (Hashtable)Modules.Clone();
                IDictionaryEnumerator enumerator = ModulesUpdate.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var pModule = (ModuleInfoType)enumerator.Value;
                    if (pModule.bEnabled && pModule.bToRemove == false)
                    {
                        try
                        {
                            pModule.pModuleCB.Update(pModule.hCallback, changedObject.Handling);
                        }
                        catch (Exception exception)
                        {
                            Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of handling attribute of " + m_DataObject.Name, exception);
                        }
                    }
                }
                m_bUpdating = false;
                RemoveDirtyObservers();
            }
        }

        /// <summary>
        /// Pushes the cached value to a newly enabled module and subscribes Update when it is the
        /// first enabled one, using the same counter check as the other observers.
        /// </summary>
        public override void Enable(int hCallback)
        {
            long lCountBefore = m_lEnabledCounter;
            base.Enable(hCallback);
            if (lCountBefore < m_lEnabledCounter)
            {
                var pModule = (ModuleInfoType)Modules[hCallback];
                try
                {
                    // Sends the cached value. Before the first ShowObject or Update this is
                    // HANDLING.NOTHING.
                    pModule.pModuleCB.Update(pModule.hCallback, (int)m_OldValue);
                }
                catch (Exception exception)
                {
                    Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of handling attribute of " + m_DataObject.Name, exception);
                }
                if (m_lEnabledCounter == 1)
                {
                    m_DataObject.AddHandlingDelegate(Update);
                }
            }
        }

        /// <summary>
        /// Unsubscribes once no module is enabled.
        /// </summary>
        public override void Disable(int hCallback)
        {
            base.Disable(hCallback);
            if (m_lEnabledCounter == 0)
            {
                m_DataObject.RemoveHandlingDelegate(Update);
            }
        }

        /// <summary>
        /// Unsubscribes once Modules is empty; entries flagged during a broadcast still count until
        /// RemoveDirtyObservers runs.
        /// </summary>
        public override void Detach(int hCallback)
        {
            base.Detach(hCallback);
            if (Modules.Count == 0)
            {
                m_DataObject.RemoveHandlingDelegate(Update);
            }
        }

        /// <summary>
        /// Delegate target for handling changes, with the same change test as ShowObject. For
        /// example, with NOTHING cached and m_bUpdated set, a call with NOTHING returns at once,
        /// while any other value is cached and sent.
        /// </summary>
        public void Update(HANDLING newValue)
        {
            if (newValue != m_OldValue || m_bUpdated == false)
            {
                ModulesUpdate = (Hashtable)Modules.Clone();
                IDictionaryEnumerator enumerator = ModulesUpdate.GetEnumerator();
                m_OldValue = newValue;
                m_bUpdated = true;
                m_bUpdating = true;
                while (enumerator.MoveNext())
                {
                    var pModule = (ModuleInfoType) enumerator.Value;
                    if (pModule.bEnabled && pModule.bToRemove == false)
                    {
                        try
                        {
                            pModule.pModuleCB.Update(pModule.hCallback, newValue);
                        }
                        catch (Exception exception)
                        {
                            Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of handling attribute of " + m_DataObject.Name, exception);
                        }
                    }
                }
                m_bUpdating = false;
                RemoveDirtyObservers();
            }
        }
    }

    /// <summary>
    /// Applies the same pattern to the icon index. m_OldValue starts at 0, so a module enabled
    /// before the first broadcast receives 0. The first ShowObject or Update still broadcasts even
    /// when the index is 0, because m_bUpdated is false.
    /// </summary>
    public class SDKObserverIcon : SDKObserver
    {
        private int m_OldValue;

        public SDKObserverIcon()
        {
        }

        public override void ShowObject(CWGenericDataType changedObject)
        {
            if (m_bUpdated == false || changedObject.IconIndex != m_OldValue)
            {
                m_OldValue = changedObject.IconIndex;
                m_bUpdated = true;
                m_bUpdating = true;
                ModulesUpdate = (Hashtable)Modules.Clone();
                IDictionaryEnumerator enumerator = ModulesUpdate.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var pModule = (ModuleInfoType)enumerator.Value;
                    if (pModule.bEnabled && pModule.bToRemove == false)
                    {
                        try
                        {
                            pModule.pModuleCB.Update(pModule.hCallback, changedObject.IconIndex);
                        }
                        catch (Exception exception)
                        {
                            Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of icon attribute of " + m_DataObject.Name, exception);
                        }
                    }
                }
                m_bUpdating = false;
                RemoveDirtyObservers();
            }
        }

        /// <summary>
        /// Pushes the cached index to a newly enabled module and subscribes Update when it is the
        /// first enabled one.
        /// </summary>
        public override void Enable(int hCallback)
        {
            long lCountBefore = m_lEnabledCounter;
            base.Enable(hCallback);
            if (lCountBefore < m_lEnabledCounter)
            {
                var pModule = (ModuleInfoType)Modules[hCallback];
                try
                {
                    pModule.pModuleCB.Update(pModule.hCallback, m_OldValue);
                }
                catch (Exception exception)
                {
                    Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of icon attribute of " + m_DataObject.Name, exception);
                }
                if (m_lEnabledCounter == 1)
                {
                    m_DataObject.AddIconDelegate(Update);
                }
            }
        }

        /// <summary>
        /// Unsubscribes once no module is enabled.
        /// </summary>
        public override void Disable(int hCallback)
        {
            base.Disable(hCallback);
            if (m_lEnabledCounter == 0)
            {
                m_DataObject.RemoveIconDelegate(Update);
            }
        }

        /// <summary>
        /// Unsubscribes once Modules is empty.
        /// </summary>
        public override void Detach(int hCallback)
        {
            base.Detach(hCallback);
            if (Modules.Count == 0)
            {
                m_DataObject.RemoveIconDelegate(Update);
            }
        }

        /// <summary>
        /// Delegate target for icon changes. It caches the value and sets m_bUpdated before the
        /// loop, so re-entrant calls with the same index are ignored.
        /// </summary>
        public void Update(int newValue)
        {
            if (newValue != m_OldValue || m_bUpdated == false)
            {
                ModulesUpdate = (Hashtable)Modules.Clone();
                IDictionaryEnumerator enumerator = ModulesUpdate.GetEnumerator();
                m_OldValue = newValue;
                m_bUpdated = true;
                m_bUpdating = true;
                while (enumerator.MoveNext())
                {
                    var pModule = (ModuleInfoType) enumerator.Value;
                    if (pModule.bEnabled && pModule.bToRemove == false)
                    {
                        try
                        {
                            pModule.pModuleCB.Update(pModule.hCallback, newValue);
                        }
                        catch (Exception exception)
                        {
                            Tracer.Exception(TRACE_MODULE.SDK, "Exception within update of icon attribute of " + m_DataObject.Name, exception);
                        }
                    }
                }
                m_bUpdating = false;
                RemoveDirtyObservers();
            }
        }
    }

    /// <summary>
    /// Keeps one SDKObjectObserver per object ID and access mode and, for channel requests, one per
    /// channel, together with an enabled flag and an attach count, and forwards changed data
    /// objects to them.
    /// </summary>
    public class SDKObserverManager
    {
        /// <summary>
        /// Entry for one object observer: enabled flag, number of outstanding Attach calls, and its
        /// channel, which is null for the business object's own data.
        /// </summary>
        private class ObjectObserverInfo
        {
            public SDKObjectObserver ObjectObserver;
            public bool bEnabled, bToRemove;
            public long lAttachedCounter;
            public CustomSDKManagement.Channel.CustomChannelGui Channel;
        }

        /// <summary>
        /// Four tables indexed by access mode. Slot (int)AccessMode maps ID to an
        /// ObjectObserverInfo for unchanneled observers. Slot (int)AccessMode + 2 maps ID to an
        /// ArrayList with one ObjectObserverInfo per channel. The layout needs (int)AccessMode to
        /// be 0 or 1.
        /// </summary>
        private readonly Hashtable[] ObjectObserver;

        private CWCustomBusinessObject m_BO;

        public SDKObserverManager()
        {
            ObjectObserver      = new Hashtable[4];
            ObjectObserver[1]   = new Hashtable();
            ObjectObserver[0]   = new Hashtable();
            ObjectObserver[2]   = new Hashtable();
            ObjectObserver[3]   = new Hashtable();
        }

        /// <summary>
        /// Keeps the business object used to look up data objects and to start or stop observing
        /// values. The cast requires a CWCustomBusinessObject; the method always returns true.
        /// </summary>
        internal bool Initialize(CWBaseBusinessObject BOModule)
        {
            m_BO = (CWCustomBusinessObject) BOModule;
            return true;
        }

        internal void Release()
        {
        }

        /// <summary>
        /// Returns the observer for the requested object, creating and initializing it on the first
        /// request. Without a channel the lookup is by ID. With a channel, the ID's list is
        /// searched for an entry whose Channel matches, so each channel gets its own observer over
        /// that channel's data. Creating an observer does not count as an attach.
        /// </summary>
        public ISDKObjectObserver GetObjectObserver(SDKObjectID pDDObject)
        {
            ObjectObserverInfo pObserverInfo = null;
            if(pDDObject.Channel == null)
            {
                if (ObjectObserver[(int) pDDObject.AccessMode].Contains(pDDObject.ID))
                {
                    pObserverInfo = (ObjectObserverInfo) ObjectObserver[(int) pDDObject.AccessMode][pDDObject.ID];
                }
                else
                {
                    pObserverInfo = new ObjectObserverInfo
                        {
                            bEnabled = false, 
                            lAttachedCounter = 0, 
                            bToRemove = false, 
                            Channel = pDDObject.Channel,
                            ObjectObserver = new SDKObjectObserver()
                        };
                    // Parameters are looked up in ONLINE. Every other access mode reads
                    // from OFFLINE.
                    if (pDDObject.AccessMode != enumSDKAccessType.SDK_AN_PARAMETER)
                    {
                        pObserverInfo.ObjectObserver.Initialize(this, m_BO.DTMModule, pDDObject.AccessMode, pDDObject.ID, m_BO.GetObject(DATASET.OFFLINE, pDDObject.ID), null);
                    }
                    else
                    {
                        pObserverInfo.ObjectObserver.Initialize(this, m_BO.DTMModule, pDDObject.AccessMode, pDDObject.ID, m_BO.GetObject(DATASET.ONLINE, pDDObject.ID), null);
                    }
                    ObjectObserver[(int) pDDObject.AccessMode].Add(pDDObject.ID, pObserverInfo);
                }
            }
            else
            {
                // Creates the per-ID list on first use, so the search below always has a list to
                // walk.
                if (!ObjectObserver[(int) pDDObject.AccessMode + 2].Contains(pDDObject.ID))
                {
                    ObjectObserver[(int) pDDObject.AccessMode + 2].Add(pDDObject.ID, new ArrayList());
                }

                bool bFound = false;
                // The loop keeps going after a match. Entries are only added when none matches, so
                // at most one entry per channel exists.
                foreach (ObjectObserverInfo pObserverInfoLocal in (ArrayList) ObjectObserver[(int) pDDObject.AccessMode + 2][pDDObject.ID])
                {
                    if (pObserverInfoLocal.Channel == pDDObject.Channel)
                    {
                        bFound = true;
                        pObserverInfo = pObserverInfoLocal;
                    }
                }
                if (!bFound)
                {
                    pObserverInfo = new ObjectObserverInfo
                        {
                            bEnabled = false,
                            lAttachedCounter = 0,
                            bToRemove = false,
                            Channel = pDDObject.Channel,
                            ObjectObserver = new SDKObjectObserver()
                        };
                    // Uses the same data-set choice as the unchanneled case, but reads from the
                    // channel and passes the channel to the observer.
                    if (pDDObject.AccessMode != enumSDKAccessType.SDK_AN_PARAMETER)
                    {
                        pObserverInfo.ObjectObserver.Initialize(this, m_BO.DTMModule, pDDObject.AccessMode, pDDObject.ID, pDDObject.Channel.GetObject(DATASET.OFFLINE, pDDObject.ID), pDDObject.Channel);
                    }
                    else
                    {
                        pObserverInfo.ObjectObserver.Initialize(this, m_BO.DTMModule, pDDObject.AccessMode, pDDObject.ID, pDDObject.Channel.GetObject(DATASET.ONLINE, pDDObject.ID), pDDObject.Channel);
                    }
                    ((ArrayList) ObjectObserver[(int) pDDObject.AccessMode + 2][pDDObject.ID]).Add(pObserverInfo);
                }
            }

            // Every path above assigns pObserverInfo, so this yields the observer.
            return pObserverInfo?.ObjectObserver;
        }

        /// <summary>
        /// Forwards a changed data object to the unchanneled observer for its ID and access mode,
        /// and to every channel observer under that ID, enabled or not. A null object is ignored.
        /// </summary>
        internal void ShowObject(SDKTYPELIBLib.enumSDKAccessType AccessType, GenericBase.DataBase.CWGenericDataType changedObject)
        {
            if (changedObject != null)
            {
                if (ObjectObserver[(int) AccessType].Contains(changedObject.ID))
                {
                    ((ObjectObserverInfo) ObjectObserver[(int) AccessType][changedObject.ID]).ObjectObserver.ShowObject(changedObject);
                }
                if (ObjectObserver[(int) AccessType + 2].Contains(changedObject.ID))
                {
                    foreach (ObjectObserverInfo infos in (ArrayList) ObjectObserver[(int) AccessType + 2][changedObject.ID])
                    {
                        infos.ObjectObserver.ShowObject(changedObject);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing; the overload without a channel already reaches the channel observers
        /// registered under the object's ID.
        /// </summary>
        internal void ShowObject(CustomSDKManagement.Channel.CustomChannelGui Channel, enumSDKAccessType AccessType, CWGenericDataType changedObject)
        {

        }

        /// <summary>
        /// Counts an attach on an existing entry. An ID or channel that GetObjectObserver has not
        /// created is ignored.
        /// </summary>
        internal void Attach(int hCallback, enumSDKAccessType enAccessMode, CustomSDKManagement.Channel.CustomChannelGui Channel)
        {
            if (Channel == null)
            {
                if (ObjectObserver[(int) enAccessMode].Contains(hCallback))
                {
                    ((ObjectObserverInfo) ObjectObserver[(int) enAccessMode][hCallback]).lAttachedCounter++;
                }
            }
            else
            {
                if (ObjectObserver[(int) enAccessMode + 2].Contains(hCallback))
                {
                    foreach (ObjectObserverInfo pObserverInfo in (ArrayList) ObjectObserver[(int) enAccessMode + 2][hCallback])
                    {
                        if (pObserverInfo.Channel == Channel)
                        {
                            pObserverInfo.lAttachedCounter++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the entry enabled and pushes the object's current data (ONLINE for parameters,
        /// OFFLINE otherwise) to the observer right away. For unchanneled entries it also starts
        /// value observation on the business object in the same data set; channel entries get only
        /// the initial push.
        /// </summary>
        internal void Enable(int hCallback, enumSDKAccessType enAccessMode, CustomSDKManagement.Channel.CustomChannelGui Channel)
        {
            if (Channel == null)
            {
                if (ObjectObserver[(int) enAccessMode].Contains(hCallback))
                {
                    var pObserverInfo = (ObjectObserverInfo) ObjectObserver[(int) enAccessMode][hCallback];
                    pObserverInfo.bEnabled = true;
                    if (enAccessMode == enumSDKAccessType.SDK_AN_PARAMETER)
                    {
                        pObserverInfo.ObjectObserver.ShowObject(m_BO.GetObject(DATASET.ONLINE, hCallback));
                        m_BO.StartObserveValue(DATASET.ONLINE, hCallback);
                    }
                    else
                    {
                        pObserverInfo.ObjectObserver.ShowObject(m_BO.GetObject(DATASET.OFFLINE, hCallback));
                        m_BO.StartObserveValue(DATASET.OFFLINE, hCallback);
                    }
                }
            }
            else
            {
                if (ObjectObserver[(int) enAccessMode + 2].Contains(hCallback))
                {
                    foreach (ObjectObserverInfo pObserverInfo in (ArrayList) ObjectObserver[(int) enAccessMode + 2][hCallback])
                    {
                        if (pObserverInfo.Channel == Channel)
                        {
                            pObserverInfo.bEnabled = true;
                            if (enAccessMode == enumSDKAccessType.SDK_AN_PARAMETER)
                                pObserverInfo.ObjectObserver.ShowObject(pObserverInfo.Channel.GetObject(DATASET.ONLINE, hCallback));
                            else
                                pObserverInfo.ObjectObserver.ShowObject(pObserverInfo.Channel.GetObject(DATASET.OFFLINE, hCallback));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the enabled flag. Only unchanneled entries stop value observation on the business
        /// object, matching Enable, which starts it only for them.
        /// </summary>
        internal void Disable(int hCallback, enumSDKAccessType enAccessMode, CustomSDKManagement.Channel.CustomChannelGui Channel)
        {
            if (Channel == null)
            {
                if (ObjectObserver[(int) enAccessMode].Contains(hCallback))
                {
                    ((ObjectObserverInfo) ObjectObserver[(int) enAccessMode][hCallback]).bEnabled = false;
                    if (enAccessMode == enumSDKAccessType.SDK_AN_PARAMETER)
                    {
                        m_BO.StopObserveValue(DATASET.ONLINE, hCallback);
                    }
                    else
                    {
                        m_BO.StopObserveValue(DATASET.OFFLINE, hCallback);
                    }
                }
            }
            else
            {
                if (ObjectObserver[(int) enAccessMode + 2].Contains(hCallback))
                {
                    foreach (ObjectObserverInfo pObserverInfo in (ArrayList) ObjectObserver[(int) enAccessMode + 2][hCallback])
                    {
                        if (pObserverInfo.Channel == Channel)
                        {
                            pObserverInfo.bEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undoes one Attach. Unchanneled entries stop observation if enabled, release the observer
        /// and are removed when the count reaches zero. Matching channel entries are released and
        /// counted down the same way, without stopping observation, and the ID's list is dropped
        /// once it is empty. Release is called on every Detach, not only the last.
        /// </summary>
        internal void Detach(int hCallback, enumSDKAccessType enAccessMode, CustomSDKManagement.Channel.CustomChannelGui Channel)
        {
            if (Channel == null)
            {
                if (ObjectObserver[(int) enAccessMode].Contains(hCallback))
                {
                    var pObserverInfo = (ObjectObserverInfo) ObjectObserver[(int) enAccessMode][hCallback];
                    // Observation runs only for an enabled entry, so it is stopped only then.
                    if (pObserverInfo.bEnabled)
                    {
                        if (enAccessMode == enumSDKAccessType.SDK_AN_PARAMETER)
                        {
                            m_BO.StopObserveValue(DATASET.ONLINE, hCallback);
                        }
                        else
                        {
                            m_BO.StopObserveValue(DATASET.OFFLINE, hCallback);
                        }
                    }
                    pObserverInfo.ObjectObserver.Release();
                    // Attach and Detach must be paired: the entry is removed only when the count
                    // returns exactly to zero, so two Attach calls need two Detach calls.
                    if ((--pObserverInfo.lAttachedCounter) == 0)
                    {
                        ObjectObserver[(int) enAccessMode].Remove(hCallback);
                    }
                }
            }
            else
            {
                if (ObjectObserver[(int) enAccessMode + 2].Contains(hCallback))
                {
                    var infoList = (ArrayList) ObjectObserver[(int) enAccessMode + 2][hCallback];
                    IEnumerator enumerator = infoList.GetEnumerator();
                    bool bBreak = false;
                    // bBreak ends the walk right after infoList.Remove and before the next
                    // MoveNext, because advancing an ArrayList enumerator after the list changed
                    // throws InvalidOperationException.
                    while (!bBreak && enumerator.MoveNext())
                    {
                        var pObserverInfo = (ObjectObserverInfo) enumerator.Current;
                        if (pObserverInfo.Channel == Channel)
                        {
                            pObserverInfo.ObjectObserver.Release();
                            if ((--pObserverInfo.lAttachedCounter) == 0)
                            {
                                infoList.Remove(pObserverInfo);
                                bBreak = true;
                            }
                        }
                    }
                    // Dropping the empty list lets a later GetObjectObserver for this ID start a
                    // fresh one.
                    if (infoList.Count == 0)
                    {
                        ObjectObserver[(int) enAccessMode + 2].Remove(hCallback);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Observer whose ShowObject ignores changes, so its modules only get the base attach, enable
    /// and queued-update handling.
    /// </summary>
    public class SDKObserverMenuItems : SDKObserver
    {
        public override void ShowObject(CWGenericDataType changedObject)
        {
        }

        public SDKObserverMenuItems()
        {
        }
    }
}
