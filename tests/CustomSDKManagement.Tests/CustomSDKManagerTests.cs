/*
 * Tests the SDK manager as a component of a small communication DTM. TestDtm gives the DTM a
 * communication object that refuses to connect and a business object holding one variable, PV, and
 * both manager accessors cast the same registered component. Modules are started from a type
 * through the provider interface, log every manager call they receive, and are then requested or
 * destroyed by name. Observers attached to PV's standard attributes report through Callback; their
 * updates are queued, so tests must pump the message loop with PumpUntil before the updates
 * arrive.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using CustomSDKManagement.Management;
using GenericBase.BaseClasses;
using GenericBase.BusinessObject;
using GenericBase.Communication;
using GenericBase.DataBase;
using GenericBase.FdtStateMachine;
using SDKTYPELIBLib;
using Xunit;

namespace CustomSDKManagement.Tests
{
    // A DTM joined from part 001's classes as DtmMain (part 002) joins them: communication and
    // business object first, then the SDK manager registered as component "SDKManager".
    internal class TestDtm : CWCommDTM
    {
        /// <summary>
        /// The field initializer creates this business object before the constructor body runs, so
        /// the same instance is handed to InitializeComponents and read directly by the tests.
        /// </summary>
        public readonly CWCustomBusinessObject Bo = new TestBo();
        /// <summary>
        /// The object id that PV is added under; tests use it to read the stored value back from
        /// the offline data set.
        /// </summary>
        public readonly int PvId = 1;

        public TestDtm()
        {
            InitializeComponents(new TestComm(), Bo);
            // The observer test reads the value 1, the unit mbar and the range 0 to 10 back from
            // these arguments. Nothing is persisted.
            Bo.AddObject(PvId, new CWGenericDataType("PV", 1, "mbar", 0, 10, PERSISTENT.NOTHING), null);
            Components.AddComponent("SDKManager", new CustomSDKManager());
        }

        public CustomSDKManager Manager => (CustomSDKManager)Components.GetComponent("SDKManager");
        /// <summary>
        /// Manager and Provider are two interface views of the single component registered under
        /// the name SDKManager.
        /// </summary>
        public ICompModuleProvider2 Provider => (ICompModuleProvider2)Components.GetComponent("SDKManager");
        protected override void HandleIDtmInformation_GetInformation(ref InformationInfo DtmInfo) { }
        /// <summary>
        /// Both overrides are required by the base class. Information is left unchanged, and
        /// parameter calculation always reports success.
        /// </summary>
        protected override bool CalculateParameters(ref ParameterInfo ParameterInfo) => true;
    }

    internal class TestBo : CWCustomBusinessObject
    {
        public TestBo() { SetDataSet(new CWBaseDataSet(), new CWBaseDataSet()); }
    }

    internal class TestComm : CWBaseCommunicationComm
    {
        public TestComm() : base(false) { }
        /// <summary>
        /// Connect and disconnect requests are refused by returning false.
        /// </summary>
        public override bool ConnectRequest() => false;
        public override bool DisconnectRequest() => false;
    }

    public class TestModule : ISDKModule
    {
        /// <summary>
        /// Set by every constructor call, so it holds the instance the manager last created from
        /// the type. Tests have no other handle to that instance, and as static state it carries
        /// over from one test to the next.
        /// </summary>
        public static TestModule Last;
        /// <summary>
        /// Manager calls in the order they arrive, one string per call. Tests compare this list
        /// with exact expected sequences.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        public ISDKManager Manager;
        public TestModule() { Last = this; }
        /// <summary>
        /// Keeps the manager that was passed in, so the test can check that it is the same instance
        /// that started the module.
        /// </summary>
        public void Initialize(string moduleID, int lFunctionId, string init, ISDKManager mgr) { Calls.Add("Initialize " + lFunctionId + " " + init); Manager = mgr; }
        /// <summary>
        /// Always agrees to disconnect. The destroy test expects this query to be logged just
        /// before Disconnect.
        /// </summary>
        public enumSDKQueryDisconnectResult QueryDisconnect() { Calls.Add("QueryDisconnect"); return enumSDKQueryDisconnectResult.SDK_QUERY_OK; }
        public void Disconnect() { Calls.Add("Disconnect"); }
        public void OnConnectionStatusChange(string BusID, enumSDKConnectionState iStatus) { Calls.Add("Connection " + (int)iStatus); }
        public void OnLanguageIDChange(string lang) { Calls.Add("Language " + lang); }
        public enumSDKQueryDisconnectResult QueryDestroyModule(string moduleID) => enumSDKQueryDisconnectResult.SDK_QUERY_OK;
        public void LockGUI() { }
        public void UnlockGUI() { }
        public object GetPersistentData() => null;
        public void SetPersistentData(object varData) { }
        public bool OnIdle(int lCount) => false;
        public bool OnPrint(ref object PrintData, int lType) => false;
        public object GetModuleKey() => null;
        public bool OnFdtPrint(ref string xmlDocument) => false;
    }

    /// <summary>
    /// Holder for asynchronous results. RequestModule answers through it: the module goes into
    /// Result and Status becomes complete.
    /// </summary>
    internal class AsyncStatus : ISDKAsyncStatus
    {
        public object WorkerData { get; set; }
        public object Result { get; set; }
        public object OwnerData { get; set; }
        public string ErrorInformation { get; set; }
        public enumSDKAsyncStatus Status { get; set; }
    }

    // Records the last value each cookie received.
    internal class Callback : ISDKObserverCallback
    {
        /// <summary>
        /// Keyed by the cookie given to Attach. Observe uses each attribute kind as the cookie, so
        /// each attribute keeps its own last value, and the tests read key 0 as the value
        /// attribute's slot.
        /// </summary>
        public readonly Dictionary<int, object> Values = new Dictionary<int, object>();
        /// <summary>
        /// Counts every update, repeats of the same value included, so a test can tell whether any
        /// update arrived at all.
        /// </summary>
        public int Count;
        public void Update(int hObserver, object objNewValue) { Values[hObserver] = objNewValue; Count++; }
    }

    public class CustomSDKManagerTests
    {
        /// <summary>
        /// Objects are looked up with online access, but the tests read written values back from
        /// the offline data set.
        /// </summary>
        private const enumSDKAccessType Access = enumSDKAccessType.enumACCESS_ONLINE;

        // Queued observer updates run on this thread's message loop (the DTM's job manager).
        private static bool PumpUntil(Func<bool> done, int ms = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            // Between checks, DoEvents runs the pending messages, which is where queued observer
            // updates are delivered.
            while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
            // The condition is checked once more after the loop, so a condition that comes true at
            // the deadline still counts. With a condition that never holds, the method simply
            // pumps the loop for the given time.
            return done();
        }

        /// <summary>
        /// Attaches the callback with the attribute kind as its cookie and enables it at once. The
        /// handle that Attach returns is what Enable and Detach take.
        /// </summary>
        private static int Observe(ISDKObjectObserver observer, enumSDKStdAttributeObserver kind, Callback cb)
        {
            ISDKObserver attr = observer.GetStdAttributeObserver(kind);
            int h = attr.Attach((int)kind, cb);
            attr.Enable(h);
            return h;
        }

        [Fact]
        public void StartModuleStartsAModuleTypeAndInitialisesItWithTheManager()
        {
            var dtm = new TestDtm();
            // Starting creates a TestModule from the type through its parameterless constructor,
            // which is how TestModule.Last is set.
            Assert.True(dtm.Provider.StartModule("LabelModule", typeof(TestModule), "init", 0));
            TestModule module = TestModule.Last;
            Assert.Same(dtm.Manager, module.Manager);
            // Connection state and language come before Initialize; a non-GUI module gets function id -1.
            Assert.Equal(new[] { "Connection " + (int)enumSDKConnectionState.SDK_CONNECTION_OFFLINE, "Language en", "Initialize -1 init" }, module.Calls);

            // A second start under the same name returns the running module, and RequestModule hands it out.
            Assert.True(dtm.Provider.StartModule("LabelModule", typeof(TestModule), "init", 0));
            Assert.Same(module, TestModule.Last);
            // Still three calls: the second start sent no connection, language or Initialize
            // notice again.
            Assert.Equal(3, module.Calls.Count);
            var status = new AsyncStatus();
            // RequestModule returns nothing; its answer comes through the status object passed in.
            dtm.Manager.RequestModule("LabelModule", status);
            Assert.Same(module, status.Result);
            Assert.Equal(enumSDKAsyncStatus.SDK_STATUS_COMPLETE, status.Status);

            Assert.Equal(enumSDKQueryDisconnectResult.SDK_QUERY_OK, dtm.Manager.DestroyModule("LabelModule"));
            // Entries 3 and 4 of the log show that destroying queries the module first and only
            // then disconnects it.
            Assert.Equal(new[] { "QueryDisconnect", "Disconnect" }, module.Calls.GetRange(3, 2));
        }

        [Fact]
        public void ATypeThatIsNotAnSDKModuleIsNotStarted()
        {
            var dtm = new TestDtm();
            // List<int> does not implement ISDKModule, so the start fails. Destroying that name
            // afterwards reports SDK_QUERY_FAILED, since no module is held under it.
            Assert.False(dtm.Provider.StartModule("Other", typeof(List<int>), "", 0));
            Assert.Equal(enumSDKQueryDisconnectResult.SDK_QUERY_FAILED, dtm.Manager.DestroyModule("Other"));
        }

        [Fact]
        public void ObserversDeliverTheBusinessObjectAndAWrittenValueReachesIt()
        {
            var dtm = new TestDtm();
            // Limits PV's valid enumeration items to 1 and 3 before any observer is attached. The
            // valid-items observer reports exactly these two. A write of 7 is refused further
            // down: 7 lies inside the 0 to 10 range but is not one of them.
            dtm.Bo.GetObject(DATASET.OFFLINE, dtm.PvId).SetValidEnums(1, 3);
            ISDKDDObjectID id = dtm.Manager.GetObjectID(Access, "PV");
            Assert.NotNull(id);
            dtm.Provider.StartModule("M", typeof(TestModule), "", 0);   // activates observers and processing
            ISDKObjectObserver observer = dtm.Manager.GetObjectObserver(id);

            var cb = new Callback();
            Observe(observer, enumSDKStdAttributeObserver.enumSDKStdAttribObs_Value, cb);
            Observe(observer, enumSDKStdAttributeObserver.enumSDKStdAttribObs_Validity, cb);
            Observe(observer, enumSDKStdAttributeObserver.enumSDKStdAttribObs_Status, cb);
            Observe(observer, enumSDKStdAttributeObserver.enumSDKStdAttribObs_Unit, cb);
            Observe(observer, enumSDKStdAttributeObserver.enumSDKStdAttribObs_Ranges, cb);
            Observe(observer, enumSDKStdAttributeObserver.enumSDKStdAttribObs_ValidEnumItems, cb);

            // Only the value's slot (cookie 0) is waited for. The other five attributes are read
            // right after without waiting, so their updates must have arrived by the time the
            // value's did.
            Assert.True(PumpUntil(() => cb.Values.ContainsKey(0)));
            Assert.Equal(1, cb.Values[(int)enumSDKStdAttributeObserver.enumSDKStdAttribObs_Value]);
            Assert.Equal(true, cb.Values[(int)enumSDKStdAttributeObserver.enumSDKStdAttribObs_Validity]);
            Assert.Equal(OBJECT_STATUS.BLANK, cb.Values[(int)enumSDKStdAttributeObserver.enumSDKStdAttribObs_Status]);
            Assert.Equal("mbar", cb.Values[(int)enumSDKStdAttributeObserver.enumSDKStdAttribObs_Unit]);
            // Ranges arrive as an object array holding the lower and upper limit, the 0 and 10
            // given when PV was added.
            Assert.Equal(new object[] { 0, 10 }, (object[])cb.Values[(int)enumSDKStdAttributeObserver.enumSDKStdAttribObs_Ranges]);
            Assert.Equal(new[] { 1, 3 }, (int[])cb.Values[(int)enumSDKStdAttributeObserver.enumSDKStdAttribObs_ValidEnumItems]);

            // The written value is in the business object as soon as this call returns. The
            // callback sees it only after the queued update is pumped.
            dtm.Manager.DDProcessing.ExecuteMenuObject(id, id, 3, new AsyncStatus());
            Assert.Equal(3, dtm.Bo.GetObject(DATASET.OFFLINE, dtm.PvId).Value);
            Assert.True(PumpUntil(() => 3.Equals(cb.Values[0])));

            // A value the business object rejects is not written; the observers are shown the old one again.
            cb.Values.Remove(0);
            // The old slot was removed just before, so the wait below can succeed only on an
            // update sent after this refused write, and that update carries 3 again.
            dtm.Manager.DDProcessing.ExecuteMenuObject(id, id, 7, new AsyncStatus());
            Assert.Equal(3, dtm.Bo.GetObject(DATASET.OFFLINE, dtm.PvId).Value);
            Assert.True(PumpUntil(() => cb.Values.ContainsKey(0)));
            Assert.Equal(3, cb.Values[0]);
        }

        [Fact]
        public void UnknownVariableHasNoObjectIdAndADetachedObserverGetsNoUpdates()
        {
            var dtm = new TestDtm();
            // A name the business object does not hold gives null, not an exception.
            Assert.Null(dtm.Manager.GetObjectID(Access, "NoSuchVariable"));

            dtm.Provider.StartModule("M", typeof(TestModule), "", 0);
            ISDKDDObjectID id = dtm.Manager.GetObjectID(Access, "PV");
            var cb = new Callback();
            ISDKObserver value = dtm.Manager.GetObjectObserver(id).GetStdAttributeObserver(enumSDKStdAttributeObserver.enumSDKStdAttribObs_Value);
            // Cookie 0, the slot read as the value attribute's.
            int h = value.Attach(0, cb);
            value.Enable(h);
            // Once enabled, the observer sends at least one update carrying the current value,
            // before any write is made.
            Assert.True(PumpUntil(() => cb.Count > 0));

            value.Detach(h);
            PumpUntil(() => false, 300);   // lets updates queued before the detach run
            // The count is taken after the queue has drained, so only updates caused by the write
            // below could raise it.
            int before = cb.Count;
            dtm.Manager.DDProcessing.ExecuteMenuObject(id, id, 5, new AsyncStatus());
            Assert.Equal(5, dtm.Bo.GetObject(DATASET.OFFLINE, dtm.PvId).Value);
            // Waits the full 500 ms and expects the count to stay unchanged. The write reached the
            // business object, as checked above, but not the detached callback.
            Assert.False(PumpUntil(() => cb.Count > before, 500));
        }
    }
}
