/*
 * Provides the observer classes that connect an SDK parameter to callbacks. CWGenericObserver
 * holds what every observer shares: Initialize stores the component manager, SDK manager, label
 * module and language, and registers a CSDKLabelModuleCBWrapper with the label module, keeping the
 * returned handle for the later detach. CWLabelModuleObserver keeps a table of label-module
 * observations, and CWSingleObserver keeps a table of standard attribute observers. Both record
 * entries at construction, attach whatever is still pending in Initialize, and forward updates to
 * their callback with a caller-chosen index. Derived Release overrides stop their observations
 * before the base detaches from the label module.
 */
using System;

using SDKTYPELIBLib;
using JobManagement;

namespace GenericSDK.ControlBase
{
     /// <summary>
     /// Summary description for CWGenericObserver.
     /// 
     /// This class supports the handling of the common LabelModules (Update, ReleaseLabelModule) and
     /// common informations (LanguageID, interfaces) needed in all derived classes 
     /// </summary>
     public abstract class CWGenericObserver: ISDKObserverCallback, ISDKLabelModuleCB, IXPComponent
      {
          /// <summary>
          /// Registered with the label module in Initialize, so label callbacks are routed back to
          /// this object, possibly through a UI thread or a job queue.
          /// </summary>
          private CSDKLabelModuleCBWrapper _SDKLabelModuleCBWrapper = null;
          /// <summary>
          /// Receives attribute value changes; the derived classes read hObserver as an observation
          /// type enum.
          /// </summary>
          public abstract void Update(int hObserver, object varNewValue);
          
          protected string CurrentLanguage {get; private set;} = null;

          protected IXPComponentManager ComponentManager {get; private set;} = null;

          protected ISDKManager SDKManager {get; private set;} = null;

          protected ISDKLabelModule SDKLabelModule {get; private set;} = null;

          /// <summary>
          /// Stays -1 until Initialize attaches to a label module; a detach is only attempted when
          /// the value is positive.
          /// </summary>
          protected int LabelModuleHandle {get; private set;} = -1;

          /// <summary>
          /// With no control to marshal to and no job manager, label callbacks run directly on
          /// whatever thread the label module calls from.
          /// </summary>
          public CWGenericObserver()
          {
               _SDKLabelModuleCBWrapper = new CSDKLabelModuleCBWrapper(null, this);
          }

          public CWGenericObserver(System.Object ControlToInvoke)
          {
               _SDKLabelModuleCBWrapper = new CSDKLabelModuleCBWrapper(ControlToInvoke, this);
          }

          /// <summary>
          /// Setting the job manager on the wrapper makes label updates go through the job queue
          /// instead of a control.
          /// </summary>
          public CWGenericObserver(System.Object ControlToInvoke, JobManager JobManager)
               : this(ControlToInvoke)
          {
               _SDKLabelModuleCBWrapper.JobManager = JobManager;
          }

          /// <summary>
          /// Called back by the label module through the wrapper; detaches this object's
          /// registration if one exists and forgets the module.
          /// </summary>
          public void ReleaseLabelModule()
          {
               if (SDKLabelModule != null && LabelModuleHandle > 0)
                    SDKLabelModule.Detach(LabelModuleHandle);
               SDKLabelModule = null;
          }
          
          #region LabelModule Matter
          /// <summary>
          /// The default ignores label text; derived classes override this to forward it.
          /// </summary>
          public virtual void Update(int hHandle, string bstrCurrentLabel){}
          #endregion

          #region IXPComponent - Matter
          /// <summary>
          /// Always returns true here. Derived Initialize overrides call this first and attach
          /// their pending observations only afterwards, because those need SDKLabelModule,
          /// LabelModuleHandle and CurrentLanguage set.
          /// </summary>
          public virtual bool Initialize(IXPComponentManager pComponentManager, ISDKManager pManager, ISDKLabelModule pLabelModule, string strCurrentLanguage)
          {
               this.CurrentLanguage = strCurrentLanguage;
               this.ComponentManager= pComponentManager;
               this.SDKManager   = pManager;
               this.SDKLabelModule   = pLabelModule;
               if (this.SDKLabelModule != null)
                    LabelModuleHandle = this.SDKLabelModule.Attach(_SDKLabelModuleCBWrapper, "CWGenericObserver");
               return true;
          }

          /// <summary>
          /// Detaches from the label module before clearing the references, since Detach needs both
          /// the module and the handle; derived Release overrides run their own cleanup before
          /// calling this.
          /// </summary>
          public virtual void Release()
          {
               if ((this.SDKLabelModule != null) && (LabelModuleHandle > 0))
                    this.SDKLabelModule.Detach(LabelModuleHandle);
               this.SDKLabelModule  = null;
               this.SDKManager   = null;
               this.ComponentManager= null;
               _SDKLabelModuleCBWrapper = null;
          }
          #endregion

          #region IXPComponent Callback Methods
          /// <summary>
          /// Only records the new language; derived classes restart their label observations with
          /// it.
          /// </summary>
          public virtual void OnLanguageIDChange(string strLangID)
          {
               this.CurrentLanguage = strLangID;
          }
          #endregion
     }

     /// <summary>
     /// Observes label-module data for one parameter and reports each change to an
     /// IXPLabelModuleObserverCallback, together with the variable id given at construction.
     /// </summary>
     public class CWLabelModuleObserver : CWGenericObserver
     {
          private     IXPLabelModuleObserverCallback    m_Callback;
          private     int                               m_VariableId;
          private     System.Collections.Hashtable      m_LabelModuleObserverList;
          private     string                            m_ParameterName = "";
          private     enumSDKAccessType                 m_enAccess;
          /// <summary>
          /// Scope passed to every label-module start call that takes one; both constructors
          /// replace this default with the caller's scope.
          /// </summary>
          private     string                            m_Scope = "GLOBAL";
          /// <summary>
          /// Set by Initialize: true only if every observation still pending at that point
          /// attached.
          /// </summary>
          public bool RequiredObserversAttached {get; private set;} = false;

          /// <summary>
          /// The callback is also handed to the base as the object to marshal onto, so label
          /// callbacks are posted to its thread only when it is a Control with a created handle.
          /// </summary>
          public CWLabelModuleObserver(enumSDKAccessType enAccess, string scope,
               string                              ParameterName, 
               IXPLabelModuleObserverCallback      pCallback,
               int                                 variableid,
               params enumLabelModuleObserverType[]     listLabelModuleObserverType) : base(pCallback)
          {
               m_ParameterName         = ParameterName;
               m_enAccess              = enAccess;
               m_Callback              = pCallback;
               m_VariableId            = variableid;
               this.m_Scope             = scope;

               // Each listed observation type is recorded and an attach is tried, which fails
               // until Initialize supplies the label module; Initialize then attaches the pending
               // ones.
               m_LabelModuleObserverList = new System.Collections.Hashtable();
               foreach (enumLabelModuleObserverType enLabelModuleObs in listLabelModuleObserverType)
                    AddLabelModuleObserver(enLabelModuleObs);

          }

          public CWLabelModuleObserver(enumSDKAccessType enAccess, string scope,
               string                              ParameterName, 
               IXPLabelModuleObserverCallback      pCallback,
               int                                 variableid,
               JobManager                          JobManager,
               params enumLabelModuleObserverType[]     listLabelModuleObserverType)
               : base(pCallback, JobManager)
          {
               m_ParameterName         = ParameterName;
               m_enAccess              = enAccess;
               m_Callback              = pCallback;
               m_VariableId            = variableid;
               this.m_Scope             = scope;

               m_LabelModuleObserverList = new System.Collections.Hashtable();
               foreach (enumLabelModuleObserverType enLabelModuleObs in listLabelModuleObserverType)
                    AddLabelModuleObserver(enLabelModuleObs);
          }

          /// <summary>
          /// Adds one observation type; a type already in the table is ignored and returns false. A
          /// true result says the entry was added, not that the attach succeeded.
          /// </summary>
          public bool AddLabelModuleObserver(enumLabelModuleObserverType enObserver)
          {
               bool                   bResult = false;
               if (!m_LabelModuleObserverList.Contains(enObserver))
               {
                    LabelModuleObserverData obsData = new LabelModuleObserverData(enObserver);
                    m_LabelModuleObserverList.Add(enObserver, obsData);

                    AttachLabelModuleObserver(obsData);

                    bResult = true;
               }
               return bResult;
          }

          /// <summary>
          /// Stops the observation if it is active, then removes the entry; returns false when the
          /// type was never added.
          /// </summary>
          public bool RemoveLabelModuleObserver(enumLabelModuleObserverType enObserver)
          {
               bool bResult = false;
               if (m_LabelModuleObserverList.Contains(enObserver))
               {
                    DetachLabelModuleObserver((LabelModuleObserverData)m_LabelModuleObserverList[enObserver]);

                    m_LabelModuleObserverList.Remove(enObserver);
                    bResult = true;
               }
               return bResult;
          }

          /// <summary>
          /// Starts the SDK observation for one entry and stores the handle it returns. Entries
          /// whose Handle is already positive are left alone, and the method returns false when
          /// nothing was started.
          /// </summary>
          private bool AttachLabelModuleObserver(LabelModuleObserverData obsData)
          {
               bool bResult = false;
               switch (obsData.ObserverType)
               {
                    case enumLabelModuleObserverType.Label:       //(LABEL)
                         // The plain label goes through ISDKLabelModule and its result is not
                         // checked, so this case counts as attached whenever the module exists.
                         if (SDKLabelModule != null && obsData.Handle <= 0)
                         {
                              SDKLabelModule.StartLabelObservation(LabelModuleHandle,
                                                  m_enAccess,
                                                  m_ParameterName,
                                                  CurrentLanguage,
                                                  m_Scope,
                                                  0,
                                                  out int iLabelHandle);
                              obsData.Handle = iLabelHandle;
                              bResult = true;
                         }
                         break;
                    // The remaining types need ISDKLabelModule2; if the module doesn't implement
                    // it, they stay pending and report false. Each passes its own observer type as
                    // an argument and keeps the handle only on a zero (S_OK) result.
                    case enumLabelModuleObserverType.EnumItemList:  //LIST... 
                         ISDKLabelModule2 SDKLabelModule2 = SDKLabelModule as ISDKLabelModule2;
                         if (SDKLabelModule2 != null && obsData.Handle <= 0)
                         {
                              int res = SDKLabelModule2.StartEnumListObservation(LabelModuleHandle, m_enAccess, m_ParameterName, CurrentLanguage, m_Scope, (int)obsData.ObserverType, out int iAttachHandle);
                              if (res == 0/*S_OK*/)
                              {
                                   obsData.Handle = iAttachHandle;
                                   bResult = true;
                              }
                         }
                         break;
                    case enumLabelModuleObserverType.ValidEnumItemList:  //ALTERANTIVE_LIST 
                         SDKLabelModule2 = SDKLabelModule as ISDKLabelModule2;
                         if (SDKLabelModule2 != null && obsData.Handle <= 0)
                         {
                              // Passes false for the extra flag, while the current-enum-item case
                              // passes true.
                              int res = SDKLabelModule2.StartValidEnumListObservation(LabelModuleHandle, m_enAccess, m_ParameterName, CurrentLanguage, m_Scope, false, (int)obsData.ObserverType, out int iAttachHandle);
                              if (res == 0/*S_OK*/)
                              {
                                   obsData.Handle = iAttachHandle;
                                   bResult = true;
                              }
                         }
                         break;
                    case enumLabelModuleObserverType.Tooltip:  //TOOLTIPS 
                         SDKLabelModule2 = SDKLabelModule as ISDKLabelModule2;
                         if (SDKLabelModule2 != null && obsData.Handle <= 0)
                         {
                              int res = SDKLabelModule2.StartTooltipObservation(LabelModuleHandle, m_enAccess, m_ParameterName, CurrentLanguage, m_Scope, (int)obsData.ObserverType, out int iAttachHandle);
                              if (res == 0/*S_OK*/)
                              {
                                   obsData.Handle = iAttachHandle;
                                   bResult = true;
                              }
                         }
                         break;
                    case enumLabelModuleObserverType.HelpFile:  //HELP_FILE 
                         SDKLabelModule2 = SDKLabelModule as ISDKLabelModule2;
                         if (SDKLabelModule2 != null && obsData.Handle <= 0)
                         {
                              // Help file observation depends only on the language; no access
                              // type, parameter name or scope is passed.
                              int res = SDKLabelModule2.StartHelpFileObservation(LabelModuleHandle, CurrentLanguage, (int)obsData.ObserverType, out int iAttachHandle);
                              if (res == 0/*S_OK*/)
                              {
                                   obsData.Handle = iAttachHandle;
                                   bResult = true;
                              }
                         }
                         break;
                    case enumLabelModuleObserverType.HelpTopic:  //HELP_TOPIC 
                         SDKLabelModule2 = SDKLabelModule as ISDKLabelModule2;
                         if (SDKLabelModule2 != null && obsData.Handle <= 0)
                         {
                              int res = SDKLabelModule2.StartHelpTopicObservation(LabelModuleHandle, m_enAccess, m_ParameterName, CurrentLanguage, m_Scope, (int)obsData.ObserverType, out int iAttachHandle);
                              if (res == 0/*S_OK*/)
                              {
                                   obsData.Handle = iAttachHandle;
                                   bResult = true;
                              }
                         }
                         break;
                    case enumLabelModuleObserverType.CurrentEnumItem:  //VALID_ENUM_ITEM
                         SDKLabelModule2 = SDKLabelModule as ISDKLabelModule2;
                         if (SDKLabelModule2 != null && obsData.Handle <= 0)
                         {
                              int res = SDKLabelModule2.StartCurrentEnumItemObservation(LabelModuleHandle, m_enAccess, m_ParameterName, CurrentLanguage, m_Scope, true, (int)obsData.ObserverType, out int iAttachHandle);
                              if (res == 0/*S_OK*/)
                              {
                                   obsData.Handle = iAttachHandle;
                                   bResult = true;
                              }
                         }
                         break;
               }

               return bResult;
          }
          /// <summary>
          /// Stops an active observation and resets Handle to 0, which the attach checks treat as
          /// pending, so the entry can be attached again.
          /// </summary>
          private void DetachLabelModuleObserver(LabelModuleObserverData obsData)
          {
               switch (obsData.ObserverType)
               {
                    case enumLabelModuleObserverType.Label:       //(LABEL)
                         if (SDKLabelModule != null && obsData.Handle > 0)
                         {
                              SDKLabelModule.StopObservation((int)obsData.Handle);
                              obsData.Handle = 0;
                         }
                         break;
                    case enumLabelModuleObserverType.EnumItemList:  //LIST... 
                    case enumLabelModuleObserverType.ValidEnumItemList:  //ALTERANTIVE_LIST 
                    case enumLabelModuleObserverType.Tooltip:  //TOOLTIPS 
                    case enumLabelModuleObserverType.HelpFile:  //HELP_FILE 
                    case enumLabelModuleObserverType.HelpTopic:  //HELP_TOPIC 
                    case enumLabelModuleObserverType.CurrentEnumItem:  //VALID_ENUM_ITEM
                         ISDKLabelModule2 SDKLabelModule2 = SDKLabelModule as ISDKLabelModule2;
                         if (SDKLabelModule2 != null && obsData.Handle > 0)
                         {
                              SDKLabelModule2.StopObservation((int)obsData.Handle);
                              obsData.Handle = 0;
                         }
                         break;
               }
          }

          #region IXPComponent - Interface Methods
          /// <summary>
          /// Attaches every entry not yet attached. RequiredObserversAttached starts true and turns
          /// false on any failure, for example when the module lacks ISDKLabelModule2 and an
          /// enum-list entry is pending. Entries that attached earlier don't affect the flag.
          /// </summary>
          public override bool Initialize(IXPComponentManager pComponentManager, ISDKManager pManager, ISDKLabelModule pLabelModule, string strLangID)
          {
               bool bResult = base.Initialize(pComponentManager, pManager, pLabelModule, strLangID);
               if (bResult)
               {
                    RequiredObserversAttached = true;
                    // Iterates over a copy of the table, so the loop is unaffected if the table
                    // changes while observations start.
                    foreach (System.Collections.DictionaryEntry entry in (System.Collections.Hashtable)m_LabelModuleObserverList.Clone())
                    {
                         LabelModuleObserverData obsData = (LabelModuleObserverData)entry.Value;
                         if (obsData.Handle <= 0)
                         {
                              if (!AttachLabelModuleObserver(obsData))
                                   RequiredObserversAttached = false;
                         }
                    }
               }
               return bResult;
          }

          /// <summary>
          /// Stops observations while SDKLabelModule is still set; calling base.Release first would
          /// clear it, and every detach would be skipped.
          /// </summary>
          public override void Release()
          {
               foreach (System.Collections.DictionaryEntry entry in m_LabelModuleObserverList)
               {
                    LabelModuleObserverData obsData = (LabelModuleObserverData)entry.Value;
                    DetachLabelModuleObserver(obsData);
               }
               m_LabelModuleObserverList.Clear();
               base.Release ();
          }
          #endregion

          #region IXPComponent Callback Methods
          public override void OnLanguageIDChange(string strLangID)
          {
               // The base call updates CurrentLanguage first, so the re-attach below starts each
               // observation in the new language; the detach resets Handle to 0 so the attach
               // check lets it through.
               base.OnLanguageIDChange (strLangID);
               if (SDKLabelModule != null)
               {
                    foreach (System.Collections.DictionaryEntry entry in m_LabelModuleObserverList)
                    {
                         LabelModuleObserverData obsData = (LabelModuleObserverData)entry.Value;

                         // Detach Observer
                         DetachLabelModuleObserver(obsData);

                         // Attach Attach again (to get new label)
                         AttachLabelModuleObserver(obsData);
                    }
               }
          }
          #endregion

          /// <summary>
          /// hObserver is read as the label-module observer type and passed on with the variable
          /// id; nothing is sent when no callback was given.
          /// </summary>
          public override void Update(int hObserver, object varNewValue)
          {
               m_Callback?.OnUpdate(m_VariableId, (enumLabelModuleObserverType)hObserver, varNewValue);
          }

          public override void Update(int hObserver, string bstrCurrentLabel)
          {
               m_Callback?.OnUpdate(m_VariableId, (enumLabelModuleObserverType)hObserver, bstrCurrentLabel);
          }

          /// <summary>
          /// Bookkeeping for one observation type: Handle is -1 before the first attach, holds the
          /// SDK handle while attached, and is 0 after a detach.
          /// </summary>
          private class LabelModuleObserverData
          {
               public enumLabelModuleObserverType ObserverType {get;}   = enumLabelModuleObserverType.Label;
               public int Handle {get; set;} = -1;

               public LabelModuleObserverData(enumLabelModuleObserverType enObserver)
               {
                    this.ObserverType = enObserver;
               }
          }
     }

     /// <summary>
     /// Observes standard attributes of one parameter through the SDK object observer and forwards
     /// every change to an IXPObserverCallback, with the index given at construction.
     /// </summary>
     public class CWSingleObserver : CWGenericObserver
     {
          public bool RequiredObserversAttached {get; private set;} = false;

          private              string                             _ParameterName;
          private              enumSDKAccessType                  _enAccess;

          private              IXPObserverCallback                _Callback      = null;
          private              int                                _Index;
          /// <summary>
          /// Obtained in Initialize from the parameter's object ID. It is null before that, or when
          /// the ID isn't found, and then no object-observer attribute can attach.
          /// </summary>
          private              ISDKObjectObserver                 _ObjectObserver = null;
          private              System.Collections.Hashtable       _htAttrObservers;
          /// <summary>
          /// Handle of the single label-module observation, used only for the LABEL_MODULE
          /// attribute; -1 when none has been started.
          /// </summary>
          private              int                                _LabelObservationHandle = -1;
          private              CSDKObserverCallbackWrapper        _SDKObserverCallbackWrapper = null;

          /// <summary>
          /// For derived classes that override Update themselves: no callback is stored, and the
          /// index is -1.
          /// </summary>
          protected CWSingleObserver(enumSDKAccessType enAccess, string ParameterName, params enumSDKStdAttributeObserver[] listAttrObserver)
          {
               _ParameterName = ParameterName;
               _enAccess = enAccess;
               _Callback = null;
               _Index = -1;
               _htAttrObservers = new System.Collections.Hashtable();
               foreach (enumSDKStdAttributeObserver enAttrObs in listAttrObserver)
                    AddAttribute(enAttrObs);
               // The wrapper can be created after the attributes are recorded, since no attach
               // reaches it before Initialize supplies the object observer.
               _SDKObserverCallbackWrapper = new CSDKObserverCallbackWrapper(null, this);
          }

          public CWSingleObserver(enumSDKAccessType enAccess, string ParameterName, IXPObserverCallback pCallback, int index, params enumSDKStdAttributeObserver[] listAttrObserver) : base(pCallback)
          {
               _ParameterName = ParameterName;
               _enAccess = enAccess;
               _Callback = pCallback;
               _Index = index;
               _htAttrObservers = new System.Collections.Hashtable();
               foreach (enumSDKStdAttributeObserver enAttrObs in listAttrObserver)
                    AddAttribute(enAttrObs);
               _SDKObserverCallbackWrapper = new CSDKObserverCallbackWrapper(pCallback, this);
          }

          public CWSingleObserver(enumSDKAccessType enAccess, string ParameterName, IXPObserverCallback pCallback, int index, JobManager JobManager, params enumSDKStdAttributeObserver[] listAttrObserver) 
               : base(pCallback, JobManager)
          {
               _ParameterName = ParameterName;
               _enAccess = enAccess;
               _Callback = pCallback;
               _Index = index;
               _htAttrObservers = new System.Collections.Hashtable();
               _SDKObserverCallbackWrapper = new CSDKObserverCallbackWrapper(pCallback, this) 
                    { JobManager = JobManager };
               foreach (enumSDKStdAttributeObserver enAttrObs in listAttrObserver)
                    AddAttribute(enAttrObs);
          }

          /// <summary>
          /// Records one attribute and tries to attach it; a duplicate returns false without any
          /// change. Before Initialize the attach fails, but the entry stays in the table, and
          /// Initialize retries every entry whose Observer is still null.
          /// </summary>
          public bool AddAttribute(enumSDKStdAttributeObserver enObserver)
          {
               bool                   bResult = false;
               if (!_htAttrObservers.Contains(enObserver))
               {
                    AttrObserverData      obsData = new AttrObserverData(enObserver);
                    _htAttrObservers.Add(enObserver, obsData);
                    bResult = AttachAttribute(obsData);
               }
               return bResult;
          }

          public bool RemoveAttribute(enumSDKStdAttributeObserver enObserver)
          {
               bool bResult = false;
               if (_htAttrObservers.Contains(enObserver))
               {
                    DetachAttribute((AttrObserverData) _htAttrObservers[enObserver]);
                    _htAttrObservers.Remove(enObserver);
                    bResult = true;
               }
               return bResult;
          }
          
          /// <summary>
          /// Looks up the parameter by access type and name to get its object observer, then
          /// attaches pending attributes. The result is the base result: a missing object ID
          /// doesn't fail Initialize, but it leaves RequiredObserversAttached false whenever an
          /// object-observer attribute is pending.
          /// </summary>
          public override bool Initialize(IXPComponentManager pComponentManager, ISDKManager pManager, ISDKLabelModule pLabelModule, string strLangID)
          {
               bool bResult = base.Initialize(pComponentManager, pManager, pLabelModule, strLangID);
               if (bResult)
               {
                    ISDKDDObjectID objID = pManager.GetObjectID(this._enAccess, this._ParameterName);
                    if (objID != null)
                    {
                         _ObjectObserver   = pManager.GetObjectObserver(objID);
                         bResult = true;
                    }

                    RequiredObserversAttached = true;
                    foreach (System.Collections.DictionaryEntry entry in (System.Collections.Hashtable)_htAttrObservers.Clone())
                    {
                         AttrObserverData obsData = (AttrObserverData)entry.Value;
                         if (obsData.Observer == null)
                         {
                              if(!AttachAttribute(obsData))
                                   RequiredObserversAttached = false;
                         }
                    }
               }
               return bResult;
          }

          /// <summary>
          /// Routes LABEL_MODULE to the label module when one exists; every other attribute, and
          /// LABEL_MODULE without a module, goes to the object observer.
          /// </summary>
          private bool AttachAttribute(AttrObserverData obsData)
          {
               bool bResult = false;

               if (obsData.ObserverType != enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_LABEL_MODULE || SDKLabelModule == null)
               {
                    bResult = AttachAttrObserverRoutine(obsData);
               }
               else if (SDKLabelModule != null)
               {
                    // Scope is fixed to GLOBAL here and the result isn't checked. The handle lands
                    // in the single _LabelObservationHandle field, and the duplicate check in
                    // AddAttribute keeps that to one entry.
                    SDKLabelModule.StartLabelObservation(LabelModuleHandle,
                                        _enAccess,
                                        _ParameterName,
                                        CurrentLanguage,
                                        "GLOBAL",
                                        (int)obsData.ObserverType,
                                        out _LabelObservationHandle);
                    bResult = true;
               }

               return bResult;
          }

          /// <summary>
          /// Does nothing and returns false when there is no object observer yet or the entry is
          /// already attached.
          /// </summary>
          private bool AttachAttrObserverRoutine(AttrObserverData obsData)
          {
               bool bResult = false;
               if (_ObjectObserver != null && obsData.Observer == null)
               {
                    ISDKObserver observer = _ObjectObserver.GetStdAttributeObserver(obsData.ObserverType);
                    if (observer != null)
                    {
                         // The attribute type is passed as the first Attach argument; the Update
                         // overrides read hObserver as this same enum.
                         int iAttachHandle = observer.Attach((int)obsData.ObserverType, _SDKObserverCallbackWrapper);

                         obsData.Observer = observer;
                         obsData.Handle   = iAttachHandle;
                         // The observer and handle are stored before Enable, so the entry already
                         // describes the attachment if updates start at once.
                         observer.Enable(iAttachHandle);

                         bResult = true;
                    }
               }
               return bResult;
          }

          /// <summary>
          /// Follows AttachAttribute's routing; for object observers it disables before detaching,
          /// the reverse of the attach order.
          /// </summary>
          private void DetachAttribute(AttrObserverData obsData)
          {
               if (obsData.ObserverType != enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_LABEL_MODULE || SDKLabelModule == null)
               {
                    if (obsData.Observer != null)
                    {
                         obsData.Observer.Disable(obsData.Handle);
                         obsData.Observer.Detach(obsData.Handle);
                    }
               }
               else if (SDKLabelModule != null)
               {
                    SDKLabelModule.StopObservation(_LabelObservationHandle);
                    _LabelObservationHandle = -1;
               }
          }

          /// <summary>
          /// Disables and detaches every entry holding an object observer, then sets the table to
          /// null, so AddAttribute or Initialize must not be called on this instance after Release.
          /// </summary>
          public override void Release()
          {
               if (_htAttrObservers != null)
               {
                    foreach (System.Collections.DictionaryEntry entry in _htAttrObservers)
                    {
                         AttrObserverData  obsData = (AttrObserverData)entry.Value;
                         if (obsData.Observer != null)
                         {
                              obsData.Observer.Disable(obsData.Handle);
                              obsData.Observer.Detach(obsData.Handle);
                         }
                    }
                    _htAttrObservers.Clear();
                    _htAttrObservers = null;
               }

               _ObjectObserver     = null;
               _SDKObserverCallbackWrapper = null;
               // The base then detaches from the label module and clears the shared references.
               base.Release();
          }

          #region IXPComponent - Callback methods
          /// <summary>
          /// Restarts the label-module observation in the new language, but only when one is
          /// active; object-observer attributes are not touched.
          /// </summary>
          public override void OnLanguageIDChange(string strLangID)
          {
               base.OnLanguageIDChange (strLangID);
               if (SDKLabelModule != null && _LabelObservationHandle > 0)
               {
                    SDKLabelModule.StopObservation(_LabelObservationHandle);
                    SDKLabelModule.StartLabelObservation(LabelModuleHandle,
                                        _enAccess,
                                        _ParameterName,
                                        strLangID,
                                        "GLOBAL",
                                        (int)enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_LABEL_MODULE,
                                        out _LabelObservationHandle);
               }
          }
          #endregion

          /// <summary>
          /// Forwards to the callback with the index given at construction, reading hObserver as
          /// the attribute type; without a callback, as with the protected constructor, nothing
          /// happens.
          /// </summary>
          public override void Update(int hObserver, object varNewValue)
          {
               _Callback?.OnUpdate(_Index, (enumSDKStdAttributeObserver)hObserver, varNewValue);
          }

          public override void Update(int hObserver, string bstrCurrentLabel)
          {
               _Callback?.OnUpdate(_Index, (enumSDKStdAttributeObserver)hObserver, bstrCurrentLabel);
          }
          
          /// <summary>
          /// Observer stays null until attached through the object observer; LABEL_MODULE entries
          /// handled by the label module keep it null.
          /// </summary>
          public class AttrObserverData
          {
               public ISDKObserver Observer {get; set;}= null;
               public enumSDKStdAttributeObserver ObserverType {get;}
               public int Handle {get; set;}= -1;
               public AttrObserverData(enumSDKStdAttributeObserver enObserver)
               {
                    this.ObserverType = enObserver;
                    this.Observer = null;
                    this.Handle = -1;
               }
          }
     }
}
