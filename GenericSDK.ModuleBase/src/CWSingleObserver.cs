/*
 * Observes standard attributes of one SDK parameter, identified by access type and name, and
 * reports their changes to an IXPObserverCallback together with a fixed index. Each requested
 * attribute gets an AttrObserverData entry keyed by its type and is attached through the
 * parameter's ISDKObjectObserver; the label attribute instead goes through the label module when
 * one is set. The object observer is obtained in Initialize, which then attaches every entry still
 * lacking an observer. Release disables and detaches everything.
 */
using System.Collections;
using GenericSDK.ControlBase;
using SDKTYPELIBLib;

namespace GenericSDK.ModuleBase
{
    public class CWSingleObserver : CWGenericObserver
    {
        private readonly string _ParameterName;
        private readonly enumSDKAccessType _enAccess;
        private readonly IXPObserverCallback _Callback;
        private readonly int _Index;

        private ISDKObjectObserver _ObjectObserver;
        /// <summary>
        /// Keyed by enumSDKStdAttributeObserver with AttrObserverData values, so each attribute
        /// type appears at most once; it is null after Release, so AddAttribute and RemoveAttribute
        /// must not be called then.
        /// </summary>
        private System.Collections.Hashtable _htAttrObservers;
        /// <summary>
        /// -1 means no label observation is running; the checks use &gt; 0, so a handle of 0 would
        /// also count as none.
        /// </summary>
        private int _LabelObservationHandle = -1;

        private CSDKObserverCallbackWrapper _SDKObserverCallbackWrapper;

        protected CWSingleObserver(enumSDKAccessType enAccess, string ParameterName, params enumSDKStdAttributeObserver[] listAttrObserver)
        {
            _ParameterName = ParameterName;
            _enAccess = enAccess;
            _Callback = null;
            _Index = -1;
            _htAttrObservers = new System.Collections.Hashtable();
            foreach (enumSDKStdAttributeObserver enAttr in listAttrObserver)
                AddAttribute(enAttr);

            // The wrapper is given this object as its inner callback, so SDK updates delivered to
            // the wrapper come back to this object.
            _SDKObserverCallbackWrapper = new CSDKObserverCallbackWrapper((object)null, (ISDKObserverCallback)this);
        }

        public CWSingleObserver(enumSDKAccessType enAccess, string ParameterName, IXPObserverCallback pCallback, int index, params enumSDKStdAttributeObserver[] listAttrObserver) : base(pCallback)
        {
            _ParameterName = ParameterName;
            _enAccess = enAccess;
            _Callback = pCallback;
            _Index = index;
            _htAttrObservers = new Hashtable();
            foreach (enumSDKStdAttributeObserver enAttr in listAttrObserver)
                AddAttribute(enAttr);

            _SDKObserverCallbackWrapper = new CSDKObserverCallbackWrapper(pCallback, (ISDKObserverCallback)this);
        }

        public bool RequiredObserversAttached { get; private set; }

        /// <summary>
        /// Returns true only if the attribute was new and attached at once. A new entry whose
        /// attach fails stays in the table for Initialize to retry, and a duplicate returns false
        /// without changes.
        /// </summary>
        public bool AddAttribute(enumSDKStdAttributeObserver enObserver)
        {
            var bResult = false;

            if (!_htAttrObservers.ContainsKey((object)enObserver))
            {
                var objData = new AttrObserverData(enObserver);
                _htAttrObservers.Add(enObserver, objData);
                bResult = AttachAttribute(objData);
            }

            return bResult;
        }

        public bool RemoveAttribute(enumSDKStdAttributeObserver enObserver)
        {
            var bResult = false;
            if (_htAttrObservers.ContainsKey((object)enObserver))
            {
                var objData = (AttrObserverData)_htAttrObservers[(object)enObserver];
                DetachAttribute(objData);
                _htAttrObservers.Remove(enObserver);
                bResult = true;
            }

            return bResult;
        }

        public override bool Initialize(IXPComponentManager pComponentManager, ISDKManager pManager, ISDKLabelModule pLabelModule, string strLangID)
        {
            var bResult = base.Initialize(pComponentManager, pManager, pLabelModule, strLangID);

            if (bResult)
            {
                // If no object ID is found, _ObjectObserver stays null and non-label attributes
                // cannot attach, but the base result is still returned.
                var pID = pManager.GetObjectID(_enAccess, _ParameterName);
                if (pID != null)
                {
                    _ObjectObserver = pManager.GetObjectObserver(pID);
                    bResult = true;
                }

                //the observers need to be attached one at a time because otherwise a single 
                //observer A could prevent attaching B
                RequiredObserversAttached = true;
                // Iterates a shallow copy of the table; the AttrObserverData values are shared, so
                // the Observer and Handle set by AttachAttribute land in the stored entries.
                foreach (System.Collections.DictionaryEntry entry in (Hashtable)_htAttrObservers.Clone())
                {
                    var objData = (AttrObserverData)entry.Value;
                    // Label entries attached through the label module keep Observer null, so they
                    // are attached again here on every Initialize.
                    if (objData.Observer == null)
                    {
                        if (!AttachAttribute(objData))
                            RequiredObserversAttached = false;
                    }
                }
            }

            return bResult;
        }

        private bool AttachAttribute(AttrObserverData obsData)
        {
            bool bResult;
            //handle the label observer separately
            if (obsData.ObserverType != enumSDKStdAttributeObserver.stdAttrObsLabel)
            {
                bResult = AttachAttrObserverRoutine(obsData);
            }
            else
            {
                if (SDKLabelModule != null)
                {
                    // Any running label observation is stopped first, so reattaching does not
                    // leave two observations open.
                    if (_LabelObservationHandle > 0)
                        SDKLabelModule.StopObservation(_LabelObservationHandle);
                    int hHandle;
                    SDKLabelModule.StartLabelObservation(LabelModuleHandle, _enAccess, _ParameterName,
                                                         CurrentLanguage, "GLOBAL", (int)enumSDKStdAttributeObserver.stdAttrObsLabel,
                                                         out hHandle);
                    _LabelObservationHandle = hHandle;
                    bResult = true;
                }
                else
                    bResult = AttachAttrObserverRoutine(obsData);
            }

            return bResult;
        }

        private bool AttachAttrObserverRoutine(AttrObserverData obsData)
        {
            var bResult = false;
            // Does nothing and returns false before Initialize has set _ObjectObserver, or when
            // the entry is already attached, so one attribute never gets two attachments.
            if (_ObjectObserver != null && obsData.Observer == null)
            {
                ISDKObserver pObserver;
                pObserver = _ObjectObserver.GetStdAttributeObserver(obsData.ObserverType);
                if (pObserver != null)
                {
                    // The attribute type is given as the first Attach argument; Update treats its
                    // hObserver as that same attribute type when reporting to the callback.
                    var hHandle = pObserver.Attach((int)obsData.ObserverType, _SDKObserverCallbackWrapper);
                    obsData.Observer = pObserver;
                    obsData.Handle = hHandle;
                    pObserver.Enable(hHandle);
                    bResult = true;
                }
            }
            return bResult;
        }

        private void DetachAttribute(AttrObserverData obsData)
        {
            // Mirrors AttachAttribute: a non-label entry, or a label entry when no label module is
            // set, may have been attached as an SDK observer and is disabled then detached. A
            // label entry with a label module has its observation stopped instead.
            if (obsData.ObserverType != enumSDKStdAttributeObserver.stdAttrObsLabel || SDKLabelModule == null)
            {
                if (obsData.Observer != null)
                {
                    obsData.Observer.Disable(obsData.Handle);
                    obsData.Observer.Detach(obsData.Handle);
                }
            }
            else
            {
                if (SDKLabelModule != null)
                {
                    SDKLabelModule.StopObservation(_LabelObservationHandle);
                    _LabelObservationHandle = -1;
                }
            }
        }

        public override void Release()
        {
            if (_htAttrObservers != null)
            {
                foreach (System.Collections.DictionaryEntry entry in _htAttrObservers)
                {
                    var objData = (AttrObserverData)entry.Value;
                    if (objData.Observer != null)
                    {
                        objData.Observer.Disable(objData.Handle);
                        objData.Observer.Detach(objData.Handle);
                    }
                }

                _htAttrObservers.Clear();
                _htAttrObservers = null;
            }

            // The label observation is stopped separately, since label entries attached through
            // the label module have no Observer to detach.
            if (SDKLabelModule != null && _LabelObservationHandle > 0)
            {
                SDKLabelModule.StopObservation(_LabelObservationHandle);
                _LabelObservationHandle = -1;
            }

            _ObjectObserver = null;
            _SDKObserverCallbackWrapper = null;
            base.Release();
        }

        public override void OnLanguageIDChange(string strLangID)
        {
            base.OnLanguageIDChange(strLangID);

            // Only a running label observation is restarted; the new handle is written straight
            // into _LabelObservationHandle through out.
            if (SDKLabelModule != null && _LabelObservationHandle > 0)
            {
                SDKLabelModule.StopObservation(_LabelObservationHandle);
                SDKLabelModule.StartLabelObservation(LabelModuleHandle, _enAccess, _ParameterName,
                                                     strLangID, "GLOBAL", (int)enumSDKStdAttributeObserver.stdAttrObsLabel,
                                                     out _LabelObservationHandle);
            }
        }

        /// <summary>
        /// Reports the attribute change with this instance's _Index; with no callback, as after the
        /// protected constructor, updates are dropped.
        /// </summary>
        public override void Update(int hObserver, object varNewValue)
        {
            if (_Callback != null)
                _Callback.OnUpdate(_Index, (enumSDKStdAttributeObserver)hObserver, varNewValue);
        }

        public override void Update(int hObserver, string bstrCurrentLabel)
        {
            if (_Callback != null)
                _Callback.OnUpdate(_Index, (enumSDKStdAttributeObserver)hObserver, bstrCurrentLabel);
        }

        public class AttrObserverData
        {
            public AttrObserverData(enumSDKStdAttributeObserver enObserver)
            {
                ObserverType = enObserver;
                Observer = null;
                Handle = -1;
            }

            public ISDKObserver Observer { get; set; }
            public enumSDKStdAttributeObserver ObserverType { get; }
            public int Handle { get; set; }
        }
    }
}
