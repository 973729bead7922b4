/*
 * Tests for the SDK control base. TestControl records every lifecycle hook and, through Recorder,
 * every observer update into one shared list, so a test can check what happened and in what order.
 * FakeManager and FakeLabelModule stand in for the manager and the label module, and tests push
 * values through them the way the real side would. The order of calls matters: a language set
 * before Initialize is the one label observations start in, and hooks fire only once the module
 * request has been answered. Separate tests cover the async status object and the component
 * manager on their own.
 */
using System.Collections.Generic;
using SDKTYPELIBLib;
using Xunit;

namespace GenericSDK.ControlBase.Tests
{
    /// <summary>A control as the GUI parts derive it: it registers its observers once initialized.</summary>
    internal class TestControl : CWBaseSDKControl
    {
        /// <summary>
        /// Counters for OnInitialized and OnRelease; the tests expect exactly 1, or 0 when the
        /// module request is never answered.
        /// </summary>
        public int Initialized, Released;
        /// <summary>
        /// Stays null until OnLock or OnUnlock first runs, so a test can tell an unlocked control
        /// from one whose lock hooks never ran.
        /// </summary>
        public bool? Locked;
        /// <summary>
        /// Written both by the control's own hooks and by every Recorder it hands out, so one list
        /// shows language, connection and observer events in the order they arrived.
        /// </summary>
        public readonly List<string> Seen = new List<string>();

        /// <summary>
        /// The tests built with true expect Initialize to request "LabelModule" from the manager.
        /// The tests built with false use a manager that never answers, yet the lock observers and
        /// init parameters are still in place after Initialize.
        /// </summary>
        public TestControl(bool bConnectToLabelModule) : base(bConnectToLabelModule) { }

        /// <summary>
        /// Exposes the protected component manager so a test can check that it is null after
        /// Disconnect.
        /// </summary>
        public new IXPComponentManager ComponentManager => base.ComponentManager;

        protected override void OnInitialized()
        {
            Initialized++;
            // Observer id 1 for the value of VarBaudRate: sending 9600 on the manager's value
            // observer is recorded as "1 0 9600".
            ComponentManager.AddComponent("1", new CWSingleObserver(enumSDKAccessType.ACCESS_READ, "VarBaudRate", Recorder, 1,
                enumSDKStdAttributeObserver.SDKSTDOBSERVER_VALUE));
            // Label observer id 2 in scope GLOBAL; the fake label module appends "/" and the
            // language, which gives "2 Label Baud rate/de".
            ComponentManager.AddComponent("2", new CWLabelModuleObserver(enumSDKAccessType.ACCESS_READ, "GLOBAL", "VarBaudRate", Recorder, 2,
                enumLabelModuleObserverType.Label));
        }
        protected override void OnRelease() { Released++; }
        protected override void OnLock() { Locked = true; }
        protected override void OnUnlock() { Locked = false; }
        protected override void OnLangIDChange(string lang) { Seen.Add("lang " + lang); }
        /// <summary>
        /// CurrentConnectionState still holds the previous state while the hook runs, which is why
        /// the record reads "SDK_CONNECTION_ONLINE-&gt;SDK_CONNECTION_LOST".
        /// </summary>
        protected override void OnConnectionStateChange(enumSDKConnectionState state) { Seen.Add(CurrentConnectionState + "->" + state); }

        /// <summary>
        /// Each read builds a new Recorder, but all of them share Seen, so both observers write
        /// into the same list.
        /// </summary>
        public Recorder Recorder => new Recorder { Seen = Seen };
    }

    /// <summary>Observer callbacks go to a plain object, so that no window handle is needed.</summary>
    internal class Recorder : IXPObserverCallback, IXPLabelModuleObserverCallback
    {
        public List<string> Seen;
        // The kind is written as a number: the enum has several names for one value.
        public void OnUpdate(int id, enumSDKStdAttributeObserver kind, object value) { Seen.Add(id + " " + (int)kind + " " + value); }
        /// <summary>
        /// Label kinds are written by name, e.g. "2 Label Baud rate/de".
        /// </summary>
        public void OnUpdate(int id, enumLabelModuleObserverType kind, object value) { Seen.Add(id + " " + kind + " " + value); }
    }

    public class ControlBaseTests
    {
        /// <summary>
        /// Result is set before Status because the async status reports at the moment its status
        /// becomes complete. The expected "5 module True" in the async status test shows the result
        /// is already there by then.
        /// </summary>
        private static FakeManager ManagerAnswering(enumSDKAsyncStatus status, object result)
        {
            return new FakeManager { AnswerRequest = s => { s.Result = result; s.Status = status; } };
        }

        [Fact]
        public void InitializeConnectsTheLabelModuleThroughTheAsyncStatusAndQueryDisconnectReleases()
        {
            var labels = new FakeLabelModule();
            var manager = ManagerAnswering(enumSDKAsyncStatus.SDK_STATUS_COMPLETE, labels);
            var control = new TestControl(true);
            // Called before Initialize, so the label observation starts in "de", as the "/de"
            // suffix shows.
            control.OnLanguageIDChange("de");

            control.Initialize("Page01", 7, "", manager);

            // Exactly one module request, and only because the control was built with true.
            Assert.Equal(new[] { "LabelModule" }, manager.RequestedModules);
            Assert.Equal(1, control.Initialized);
            Assert.Equal("Page01", control.ModuleID);
            Assert.Equal(7, control.FunctionID);
            // Observers added in OnInitialized are running: values from the manager, labels from the label module.
            manager.Observer("VarBaudRate", enumSDKStdAttributeObserver.Value).Send(9600);
            // Reaches the label observation started for observer id 2.
            labels.Send("Baud rate");
            Assert.Equal(new[] { "1 0 9600", "2 Label Baud rate/de" }, control.Seen);
            // User level and data set lock are observed on their current value.
            Assert.Single(manager.Observer("__DDC__FDTUserLevel", enumSDKStdAttributeObserver.Value).Enabled);
            Assert.Single(manager.Observer("__DDC__DATASETLOCKSTATE", enumSDKStdAttributeObserver.Value).Enabled);

            // With nothing pending the control answers OK. Disconnect then runs OnRelease once,
            // drops the component manager and ends every value observer and label observation, and
            // the asserts below check each of these.
            Assert.Equal(enumSDKQueryDisconnectResult.SDK_QUERY_OK, control.QueryDisconnect());
            control.Disconnect();

            Assert.Equal(1, control.Released);
            Assert.Null(control.ComponentManager);
            Assert.Empty(manager.Observer("VarBaudRate", enumSDKStdAttributeObserver.Value).Attached);
            Assert.Empty(labels.Observations);
            Assert.Empty(labels.Attached);
        }

        [Fact]
        public void AModuleJustStartedAnswersPendingWithItsResultAndAFailedRequestStillConnects()
        {
            var labels = new FakeLabelModule();
            var pending = new TestControl(true);
            // SDK_STATUS_ASYNC with the result already filled in still counts as answered:
            // OnInitialized runs and one label observation starts.
            pending.Initialize("A", 1, "", ManagerAnswering(enumSDKAsyncStatus.SDK_STATUS_ASYNC, labels));
            Assert.Equal(1, pending.Initialized);
            Assert.Single(labels.Observations);

            var failed = new TestControl(true);
            // A failed request with a null result still lets the control finish initializing, just
            // without a label module.
            failed.Initialize("B", 2, "", ManagerAnswering(enumSDKAsyncStatus.SDK_STATUS_FAILED, null));
            Assert.Equal(1, failed.Initialized);

            var unanswered = new TestControl(true);
            // The default AnswerRequest does nothing, so the status never changes and
            // OnInitialized is never reached.
            unanswered.Initialize("C", 3, "", new FakeManager());
            Assert.Equal(0, unanswered.Initialized);
        }

        private class Callback : IXPAsyncStatusCallback
        {
            public readonly List<string> Results = new List<string>();
            /// <summary>
            /// A null value prints as nothing, which gives the double space in "6  False".
            /// </summary>
            public void OnAsyncResult(int id, object value, bool success) { Results.Add(id + " " + value + " " + success); }
        }

        [Fact]
        public void AsyncStatusReportsOnceWhenDoneAndNothingAfterRelease()
        {
            var cb = new Callback();
            // Id 5 comes back as the first argument of OnAsyncResult.
            var status = new CWBaseAsyncStatus(5, cb);
            status.Status = enumSDKAsyncStatus.SDK_STATUS_ASYNC;    // pending, no result yet
            status.Result = "module";
            // Setting COMPLETE after the result reports once with success true; the repeated
            // COMPLETE on the next line adds no second entry.
            status.Status = enumSDKAsyncStatus.SDK_STATUS_COMPLETE;
            status.Status = enumSDKAsyncStatus.SDK_STATUS_COMPLETE;
            Assert.Equal(new[] { "5 module True" }, cb.Results);

            var failed = new CWBaseAsyncStatus(6, cb);
            // FAILED reports at once, with no result and success false.
            failed.Status = enumSDKAsyncStatus.SDK_STATUS_FAILED;
            var released = new CWBaseAsyncStatus(7, cb);
            // After Release, a later COMPLETE reports nothing, so id 7 never shows up.
            released.Release();
            released.Status = enumSDKAsyncStatus.SDK_STATUS_COMPLETE;
            Assert.Equal(new[] { "5 module True", "6  False" }, cb.Results);
        }

        [Fact]
        public void LockFollowsUserLevelDataSetLockAndLockGUI()
        {
            var manager = new FakeManager();
            var control = new TestControl(false);
            control.Initialize("A", 1, "", manager);
            var userLevel = manager.Observer("__DDC__FDTUserLevel", enumSDKStdAttributeObserver.Value);
            var dataSetLock = manager.Observer("__DDC__DATASETLOCKSTATE", enumSDKStdAttributeObserver.Value);

            // Level 2 with no data set lock leaves the control unlocked. Locked becomes false
            // rather than staying null, so OnUnlock really ran.
            userLevel.Send(2);
            Assert.False(control.Locked);
            dataSetLock.Send(1);
            Assert.True(control.Locked);
            userLevel.Send(3);                // a data set being loaded keeps the lock
            Assert.True(control.Locked);
            dataSetLock.Send(0);
            Assert.False(control.Locked);
            // LockGUI holds the lock even when the data set lock reports 0, and only UnlockGUI
            // lifts it.
            control.LockGUI();
            dataSetLock.Send(0);
            Assert.True(control.Locked);
            control.UnlockGUI();
            Assert.False(control.Locked);
            // The minimum user level locks by itself, and UnlockGUI cannot lift that lock.
            userLevel.Send((int)CWBaseSDKControl.enUserLevel.LEVELMIN);
            Assert.True(control.Locked);
            control.UnlockGUI();
            Assert.True(control.Locked);
        }

        [Fact]
        public void LanguageAndConnectionChangesReachTheControlOnlyOnceInitialized()
        {
            var labels = new FakeLabelModule();
            var control = new TestControl(true);
            // Before Initialize neither change reaches the hooks, yet the connection state is
            // still kept: the later record starts from SDK_CONNECTION_ONLINE.
            control.OnConnectionStatusChange("", enumSDKConnectionState.SDK_CONNECTION_ONLINE);
            control.OnLanguageIDChange("de");
            Assert.Empty(control.Seen);

            control.Initialize("A", 1, "", ManagerAnswering(enumSDKAsyncStatus.SDK_STATUS_COMPLETE, labels));
            control.OnConnectionStatusChange("", enumSDKConnectionState.SDK_CONNECTION_LOST);
            control.OnLanguageIDChange("en");
            labels.Send("Baud rate");   // the label observation was started again in the new language

            Assert.Equal(new[] { "SDK_CONNECTION_ONLINE->SDK_CONNECTION_LOST", "lang en", "2 Label Baud rate/en" }, control.Seen);
        }

        [Fact]
        public void InitStringParametersAreReadByKey()
        {
            var control = new TestControl(false);
            // The init string is a list of Key=Value pairs separated by semicolons. Values come
            // back unchanged, brackets, "::" and "/" included, and a missing key gives null.
            control.Initialize("A", 1, "HelpApplication=hh.exe;HelpParameter=[HELPFILEPATHNAME]::/x.htm", new FakeManager());
            Assert.Equal("hh.exe", control.GetInitParameter("HelpApplication"));
            Assert.Equal("[HELPFILEPATHNAME]::/x.htm", control.GetInitParameter("HelpParameter"));
            Assert.Null(control.GetInitParameter("AdditionalFiles"));
        }

        /// <summary>
        /// Logs every call; AddsOnInitialize lets one component add another while it is being
        /// initialized.
        /// </summary>
        private class Component : IXPComponent
        {
            public readonly List<string> Log;
            public IXPComponent AddsOnInitialize;
            public Component(List<string> log) { Log = log; }
            public bool Initialize(IXPComponentManager m, ISDKManager mgr, ISDKLabelModule lm, string lang)
            {
                Log.Add("init " + lang);
                // Checks that the manager also initializes a component added while it is going
                // through its components.
                if (AddsOnInitialize != null) m.AddComponent("added", AddsOnInitialize);
                return true;
            }
            public void OnLanguageIDChange(string lang) { Log.Add("lang " + lang); }
            public void Release() { Log.Add("release"); }
        }

        [Fact]
        public void ComponentManagerInitializesEarlyAndLateComponentsAndReleasesRemovedOnes()
        {
            var log = new List<string>();
            var added = new Component(log);
            var early = new Component(log) { AddsOnInitialize = added };
            var manager = new CWComponentManager();

            Assert.True(manager.AddComponent("early", early));
            // A duplicate key is refused and the first component stays registered.
            Assert.False(manager.AddComponent("early", new Component(log)));
            // Adding before Initialize does not initialize anything yet.
            Assert.Empty(log);
            manager.Initialize(new FakeManager(), null, "de");
            Assert.Equal(new[] { "init de", "init de" }, log);     // early, and the one it added
            Assert.Same(added, manager.GetComponent("added"));

            // The language change reaches both components. "late", added after Initialize, is
            // initialized at once in the current language "en", and removing "early" releases it.
            manager.OnLanguageIDChange("en");
            Assert.True(manager.AddComponent("late", new Component(log)));
            Assert.True(manager.RemoveComponent("early"));
            Assert.False(manager.RemoveComponent("early"));
            Assert.Null(manager.GetComponent("early"));
            Assert.Equal(new[] { "init de", "init de", "lang en", "lang en", "init en", "release" }, log);

            manager.Release();
            // The six entries above, plus one release each for "added" and "late".
            Assert.Equal(8, log.Count);   // "added" and "late" released
            Assert.Null(manager.GetComponent("late"));
        }
    }
}
