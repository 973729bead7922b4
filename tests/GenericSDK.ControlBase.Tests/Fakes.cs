/*
 * Test doubles for the manager and the label module that record subscriptions and let a test push
 * values as the real side would. FakeManager creates one FakeObjectObserver per variable name and,
 * through it, one FakeObserver per attribute kind, both only on first use. Because of this, a test
 * calling Observer(...) gets the same instance the control subscribed to. FakeObserver hands out
 * handles as the cookie plus 100 and subtracts 100 again in Enable, Disable and Detach, so
 * Attached and Enabled are indexed by each subscriber's own cookie. FakeLabelModule takes attach
 * and observation handles from one counter and tags every text it sends with the observation's
 * language.
 */
using System;
using System.Collections.Generic;
using SDKTYPELIBLib;

namespace GenericSDK.ControlBase.Tests
{
    // Test doubles for the manager side (part 009 in the program) and the label module (part 004).

    internal class FakeObserver : ISDKObserver
    {
        /// <summary>
        /// Keyed by the cookie the subscriber passed to Attach, not by the handle it got back.
        /// </summary>
        public readonly Dictionary<int, ISDKObserverCallback> Attached = new Dictionary<int, ISDKObserverCallback>();
        public readonly HashSet<int> Enabled = new HashSet<int>();
        /// <summary>
        /// Cookie 1 gives handle 101; Enable(101) then records 1, which matches the key in
        /// Attached.
        /// </summary>
        public int Attach(int hObserver, ISDKObserverCallback pCallback) { Attached[hObserver] = pCallback; return hObserver + 100; }
        public void Enable(int h) { Enabled.Add(h - 100); }
        public void Disable(int h) { Enabled.Remove(h - 100); }
        public void Detach(int h) { Attached.Remove(h - 100); }
        /// <summary>What the manager does when the attribute changes: every enabled subscriber gets its cookie back.</summary>
        public void Send(object value)
        {
            // The keys are copied first so that a callback can attach or detach during the loop.
            // Subscribers that are attached but not enabled get nothing.
            foreach (var cookie in new List<int>(Attached.Keys))
                if (Enabled.Contains(cookie)) Attached[cookie].Update(cookie, value);
        }
    }

    internal class FakeObjectObserver : ISDKObjectObserver
    {
        public readonly Dictionary<enumSDKStdAttributeObserver, FakeObserver> Kinds = new Dictionary<enumSDKStdAttributeObserver, FakeObserver>();
        /// <summary>
        /// Named attribute observers are not supported and give null.
        /// </summary>
        public ISDKObserver GetAttributeObserver(string strProgID) { return null; }
        public ISDKObserver GetStdAttributeObserver(enumSDKStdAttributeObserver kind)
        {
            // Created on first request, so every later call for the same kind returns the same
            // observer.
            if (!Kinds.ContainsKey(kind)) Kinds[kind] = new FakeObserver();
            return Kinds[kind];
        }
    }

    internal class FakeId : ISDKDDObjectID
    {
        public string Name;
        public enumSDKAccessType AccessMode { get; set; }
        public int ID { get; set; }
    }

    internal class FakeManager : ISDKManager
    {
        /// <summary>
        /// By default a request is never answered, which leaves the module status untouched.
        /// </summary>
        public Action<ISDKAsyncStatus> AnswerRequest = s => { };
        public readonly List<string> RequestedModules = new List<string>();
        public readonly Dictionary<string, FakeObjectObserver> Objects = new Dictionary<string, FakeObjectObserver>();

        public FakeObserver Observer(string name, enumSDKStdAttributeObserver kind)
        {
            // Goes through the same lookups the control uses, so the test holds the observer the
            // control attached to.
            return (FakeObserver)GetObjectObserver(new FakeId { Name = name }).GetStdAttributeObserver(kind);
        }

        /// <summary>
        /// Every call makes a new id, but GetObjectObserver keys on Name, so ids with equal names
        /// share observers.
        /// </summary>
        public ISDKDDObjectID GetObjectID(enumSDKAccessType enAccessType, string bstrVarName) { return new FakeId { Name = bstrVarName, AccessMode = enAccessType }; }
        public ISDKObjectObserver GetObjectObserver(ISDKDDObjectID id)
        {
            string name = ((FakeId)id).Name;
            if (!Objects.ContainsKey(name)) Objects[name] = new FakeObjectObserver();
            return Objects[name];
        }
        /// <summary>
        /// The answer is given synchronously, inside RequestModule itself.
        /// </summary>
        public void RequestModule(string moduleID, ISDKAsyncStatus status) { RequestedModules.Add(moduleID); AnswerRequest(status); }
        public ISDKDDProcessing DDProcessing { get { return null; } }
        public ISDKDDInformation DDInformation { get { return null; } }
        /// <summary>
        /// The members below are not used by these tests and throw if called.
        /// </summary>
        public void FdtPrint(string xmlDocument, ISDKAsyncStatus s) { throw new NotImplementedException(); }
        public ISDKCommServer CreateCommunicationObject() { throw new NotImplementedException(); }
        public void LockGUI() { throw new NotImplementedException(); }
        public void UnlockGUI() { throw new NotImplementedException(); }
        public void Print(object PrintData, int lType, ISDKAsyncStatus s) { throw new NotImplementedException(); }
        public string GetInstanceRelatedPath() { throw new NotImplementedException(); }
        public string GetProjectRelatedPath() { throw new NotImplementedException(); }
        public enumSDKQueryDisconnectResult DestroyModule(string moduleID) { throw new NotImplementedException(); }
    }

    internal class FakeLabelModule : ISDKLabelModule
    {
        public readonly Dictionary<int, ISDKLabelModuleCB> Attached = new Dictionary<int, ISDKLabelModuleCB>();
        /// <summary>Running observations: handle -> (callback, cookie, parameter, language).</summary>
        public readonly Dictionary<int, Tuple<ISDKLabelModuleCB, int, string, string>> Observations = new Dictionary<int, Tuple<ISDKLabelModuleCB, int, string, string>>();
        /// <summary>
        /// Shared by Attach and StartLabelObservation, so an attach handle and an observation
        /// handle never coincide.
        /// </summary>
        private int _next = 1;

        public int Attach(ISDKLabelModuleCB cb, string name) { Attached[_next] = cb; return _next++; }
        public void Detach(int h) { Attached.Remove(h); }
        public int StartLabelObservation(int hModule, enumSDKAccessType a, string parameter, string lang, string scope, int cookie, out int h)
        {
            h = _next++;
            // The module handle must come from Attach; an unknown handle throws
            // KeyNotFoundException.
            Observations[h] = Tuple.Create(Attached[hModule], cookie, parameter, lang);
            return 0;
        }
        public int StartTooltipObservation(int m, enumSDKAccessType a, string p, string l, string s, int c, out int h) { throw new NotImplementedException(); }
        public int StartEnumListObservation(int m, enumSDKAccessType a, string p, string l, string s, int c, out int h) { throw new NotImplementedException(); }
        /// <summary>
        /// Removes the observation, so later sends no longer reach it.
        /// </summary>
        public void StopObservation(int h) { Observations.Remove(h); }
        /// <summary>What the label module does when a text is ready: the callback gets the cookie back.</summary>
        public void Send(string text)
        {
            // Works on a copy of the observations, so a callback may stop one while this runs.
            // "Baud rate" sent to an observation in "de" arrives as "Baud rate/de".
            foreach (var o in new List<Tuple<ISDKLabelModuleCB, int, string, string>>(Observations.Values))
                o.Item1.Update(o.Item2, text + "/" + o.Item4);
        }
    }
}
