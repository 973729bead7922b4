/*
 * One object plays the SDK manager, its data-dictionary processing and the label module, so a
 * control can be wired to it alone. Attribute and label observations share one dictionary, and
 * their handles come from one counter that label clients also use. A label observation stores its
 * type n as Kind -1-n, so Push and PushLabel can pick their targets by name and kind without
 * mixing the two. RequestModule completes at once with the fake itself as the module, and menu
 * calls are logged as text for Calls and Writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SDKTYPELIBLib;

namespace GuiControls.Tests
{
    /// <summary>
    /// Test double of the DTM's SDK manager (part 009) and of the label module (part 004): names
    /// resolve to object ids, attribute and label observations are recorded so that a test can
    /// push values to them as the manager would, and menu writes are recorded as text.
    /// </summary>
    internal sealed class FakeSdk : ISDKManager, ISDKDDProcessing, ISDKLabelModule2
    {
        private sealed class Id : ISDKDDObjectID
        {
            public string Name;
            public enumSDKAccessType AccessMode { get; set; }
            public int ID { get; set; }
        }

        /// <summary>
        /// One record for both kinds; only the callback that fits the kind is set.
        /// </summary>
        private sealed class Observation
        {
            public string Name;
            /// <summary>
            /// Stored as an int so attribute kinds and encoded label types fit in one field.
            /// </summary>
            public int Kind;      // attribute kind, or -1-n for a label-module observation of type n
            public int Cookie;
            public ISDKObserverCallback Callback;
            public ISDKLabelModuleCB LabelCallback;
        }

        private sealed class AttrObserver : ISDKObserver
        {
            /// <summary>
            /// Holds the fake so the observer can write into the shared observation dictionary and
            /// handle counter.
            /// </summary>
            public FakeSdk Sdk; public string Name; public int Kind;
            public int Attach(int hObserver, ISDKObserverCallback pCallback)
            {
                // The subscriber's own handle is kept as Cookie and given back in Update, while
                // the caller gets the new shared handle.
                Sdk.m_Observations.Add(++Sdk.m_LastHandle, new Observation { Name = Name, Kind = Kind, Cookie = hObserver, Callback = pCallback });
                return Sdk.m_LastHandle;
            }
            /// <summary>
            /// Enabling and disabling are not tracked: Push reaches every attached observation.
            /// </summary>
            public void Enable(int hObserver) { }
            public void Disable(int hObserver) { }
            /// <summary>
            /// Expects the handle that Attach returned.
            /// </summary>
            public void Detach(int hObserver) => Sdk.m_Observations.Remove(hObserver);
        }

        private sealed class ObjObserver : ISDKObjectObserver
        {
            public FakeSdk Sdk; public string Name;
            public ISDKObserver GetAttributeObserver(string strProgID) => null;
            /// <summary>
            /// A new observer on every call; identity does not matter because all of them write
            /// into the same dictionary.
            /// </summary>
            public ISDKObserver GetStdAttributeObserver(enumSDKStdAttributeObserver enAttribute) =>
                new AttrObserver { Sdk = Sdk, Name = Name, Kind = (int)enAttribute };
        }

        private readonly Dictionary<int, Observation> m_Observations = new Dictionary<int, Observation>();
        private readonly Dictionary<int, ISDKLabelModuleCB> m_LabelClients = new Dictionary<int, ISDKLabelModuleCB>();
        /// <summary>
        /// Starts at 0, and it is pre-incremented, so the first handle is 1.
        /// </summary>
        private int m_LastHandle;

        /// <summary>Names that do not resolve to an object id.</summary>
        public readonly HashSet<string> Unknown = new HashSet<string>();

        /// <summary>The menu calls in order, e.g. "Execute Menu/Var=1".</summary>
        public readonly List<string> Calls = new List<string>();

        /// <summary>The values executed, e.g. "Var=1" (menu brackets left out).</summary>
        public IEnumerable<string> Writes => Calls.Where(c => c.StartsWith("Execute ")).Select(c => c.Substring(c.IndexOf('/') + 1));

        /// <summary>
        /// Counts attribute and label observations together, so a test can check that everything
        /// was detached.
        /// </summary>
        public int ObservationCount => m_Observations.Count;

        /// <summary>Pushes a value to every attached observer of the attribute, as the manager does.</summary>
        public void Push(string name, enumSDKStdAttributeObserver kind, object value)
        {
            // Iterates over a copy so a callback can detach while values are being pushed.
            foreach (var o in m_Observations.Values.ToList().Where(o => o.Name == name && o.Kind == (int)kind))
                o.Callback.Update(o.Cookie, value);
        }

        /// <summary>Pushes a label-module text (label, item list ...) to its observations.</summary>
        public void PushLabel(string name, GenericSDK.ControlBase.enumLabelModuleObserverType type, string text)
        {
            // The label type is encoded the same way Observe stores it: type 0 matches Kind -1.
            foreach (var o in m_Observations.Values.ToList().Where(o => o.Name == name && o.Kind == -1 - (int)type))
                o.LabelCallback.Update(o.Cookie, text);
        }

        #region ISDKManager
        public ISDKDDProcessing DDProcessing => this;
        public ISDKDDInformation DDInformation => null;
        /// <summary>
        /// An empty name, or one listed in Unknown, resolves to no id.
        /// </summary>
        public ISDKDDObjectID GetObjectID(enumSDKAccessType enAccessType, string bstrVarName) =>
            string.IsNullOrEmpty(bstrVarName) || Unknown.Contains(bstrVarName) ? null : new Id { Name = bstrVarName, AccessMode = enAccessType };
        /// <summary>
        /// The observer is built from the name alone, so two ids with the same name reach the same
        /// observations.
        /// </summary>
        public ISDKObjectObserver GetObjectObserver(ISDKDDObjectID pDDObject) => new ObjObserver { Sdk = this, Name = ((Id)pDDObject).Name };
        public void RequestModule(string moduleID, ISDKAsyncStatus pSDKAsyncObject)
        {
            // The result is set before the status, so whatever reacts to completion already finds
            // the module in Result.
            pSDKAsyncObject.Result = this;
            pSDKAsyncObject.Status = enumSDKAsyncStatus.SDK_STATUS_COMPLETE;
        }
        public void FdtPrint(string xmlDocument, ISDKAsyncStatus pAsyncStatus) => throw new NotSupportedException();
        public ISDKCommServer CreateCommunicationObject() => throw new NotSupportedException();
        public void LockGUI() => throw new NotSupportedException();
        public void UnlockGUI() => throw new NotSupportedException();
        public void Print(object PrintData, int lType, ISDKAsyncStatus pAsyncStatus) => throw new NotSupportedException();
        public string GetInstanceRelatedPath() => throw new NotSupportedException();
        public string GetProjectRelatedPath() => throw new NotSupportedException();
        public enumSDKQueryDisconnectResult DestroyModule(string moduleID) => throw new NotSupportedException();
        #endregion

        #region ISDKDDProcessing
        /// <summary>
        /// A missing id is logged as "null", e.g. "StartMenu null".
        /// </summary>
        private static string N(ISDKDDObjectID id) => id == null ? "null" : ((Id)id).Name;
        public void StartMenu(ISDKDDObjectID m, ISDKAsyncStatus s) => Calls.Add("StartMenu " + N(m));
        public void EnterMenuObject(ISDKDDObjectID m, ISDKDDObjectID e, ISDKAsyncStatus s) => Calls.Add($"Enter {N(m)}/{N(e)}");
        /// <summary>
        /// Menu "Menu", element "Var" and value 1 are logged as "Execute Menu/Var=1".
        /// </summary>
        public void ExecuteMenuObject(ISDKDDObjectID m, ISDKDDObjectID e, object v, ISDKAsyncStatus s) => Calls.Add($"Execute {N(m)}/{N(e)}={v}");
        public void ExitMenuObject(ISDKDDObjectID m, ISDKDDObjectID e, ISDKAsyncStatus s) => Calls.Add($"Exit {N(m)}/{N(e)}");
        public void ExitMenu(ISDKDDObjectID m, ISDKAsyncStatus s) => Calls.Add("ExitMenu " + N(m));
        /// <summary>
        /// Write-as-one, edit-display and record processing, and the id lookups, are not supported
        /// here.
        /// </summary>
        public void StartWriteAsOne(ISDKDDObjectID a, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void EnterWriteAsOneObject(ISDKDDObjectID a, ISDKDDObjectID e, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void ExecuteWriteAsOneObject(ISDKDDObjectID a, ISDKDDObjectID e, object v, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void ExitWriteAsOneObject(ISDKDDObjectID a, ISDKDDObjectID e, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void ExitWriteAsOne(ISDKDDObjectID a, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void StartEditDisplay(ISDKDDObjectID a, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void EnterEditDisplayObject(ISDKDDObjectID a, ISDKDDObjectID e, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void ExecuteEditDisplayObject(ISDKDDObjectID a, ISDKDDObjectID e, object v, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void ExitEditDisplayObject(ISDKDDObjectID a, ISDKDDObjectID e, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void ExitEditDisplay(ISDKDDObjectID a, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void StartRecord(ISDKDDObjectID a, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void EnterRecordObject(ISDKDDObjectID a, ISDKDDObjectID e, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void ExecuteRecordObject(ISDKDDObjectID a, ISDKDDObjectID e, object v, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void ExitRecordObject(ISDKDDObjectID a, ISDKDDObjectID e, ISDKAsyncStatus s) => throw new NotSupportedException();
        public void ExitRecord(ISDKDDObjectID a, ISDKAsyncStatus s) => throw new NotSupportedException();
        public ISDKDDObjectID GetDDObjectIDFromName(enumSDKAccessType a, string n) => throw new NotSupportedException();
        public ISDKDDObjectID GetDDObjectIDFromID(enumSDKAccessType a, int id) => throw new NotSupportedException();
        #endregion

        #region ISDKLabelModule2
        public int Attach(ISDKLabelModuleCB pCallback, string bstrModuleName)
        {
            // Takes its handle from the counter the observations use, so a client handle never
            // equals an observation handle.
            m_LabelClients.Add(++m_LastHandle, pCallback);
            return m_LastHandle;
        }
        public void Detach(int hModuleHandle) => m_LabelClients.Remove(hModuleHandle);
        /// <summary>
        /// Observations of both kinds share one dictionary, so this also removes an attribute
        /// observation with that handle.
        /// </summary>
        public void StopObservation(int lObservationHandle) => m_Observations.Remove(lObservationHandle);

        private int Observe(int type, int module, string parameter, int cookie, out int handle)
        {
            // The module handle must come from Attach. Language, scope and the bool flags are
            // ignored, and every start reports 0.
            m_Observations.Add(handle = ++m_LastHandle, new Observation { Name = parameter, Kind = -1 - type, Cookie = cookie, LabelCallback = m_LabelClients[module] });
            return 0;
        }
        // the observation types of GenericSDK.ControlBase.enumLabelModuleObserverType
        public int StartLabelObservation(int h, enumSDKAccessType a, string p, string l, string s, int c, out int o) => Observe(0, h, p, c, out o);
        public int StartValidEnumListObservation(int h, enumSDKAccessType a, string p, string l, string s, bool b, int c, out int o) => Observe(1, h, p, c, out o);
        public int StartEnumListObservation(int h, enumSDKAccessType a, string p, string l, string s, int c, out int o) => Observe(2, h, p, c, out o);
        public int StartTooltipObservation(int h, enumSDKAccessType a, string p, string l, string s, int c, out int o) => Observe(3, h, p, c, out o);
        /// <summary>
        /// A help-file observation has no parameter, so it is stored under the empty name, and
        /// PushLabel with "" reaches it.
        /// </summary>
        public int StartHelpFileObservation(int h, string l, int c, out int o) => Observe(4, h, "", c, out o);
        public int StartHelpTopicObservation(int h, enumSDKAccessType a, string p, string l, string s, int c, out int o) => Observe(5, h, p, c, out o);
        public int StartCurrentEnumItemObservation(int h, enumSDKAccessType a, string p, string l, string s, bool b, int c, out int o) => Observe(6, h, p, c, out o);
        #endregion
    }
}
