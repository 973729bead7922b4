/*
 * Declares the contracts for components that watch SDK values. These are observer kinds for label
 * data, callbacks for attribute, label and async updates, and the component and component manager
 * interfaces. A component manager is initialized with the SDK manager, a label module and a
 * language. It keeps components by name and passes on language changes. Each component is
 * initialized with its manager, the same SDK objects and the current language.
 */
namespace GenericSDK.ControlBase
{
    using System.Runtime.InteropServices;
    using SDKTYPELIBLib;

    /// <summary>
    /// Each member names which kind of label-module data an IXPLabelModuleObserverCallback update
    /// carries.
    /// </summary>
    [ComVisible(false)]
    public
    enum enumLabelModuleObserverType
    {
        Label,
        ValidEnumItemList,
        EnumItemList,
        Tooltip,
        HelpFile,
        HelpTopic,
        CurrentEnumItem,
    }
    
    [ComVisible(false)]
    public 
    interface IXPObserverCallback
    {
        void OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);
    }
    

    [ComVisible(false)]
    public 
    interface IXPLabelModuleObserverCallback
    {
        /// <summary>
        /// The same shape as IXPObserverCallback, but the observer kind comes from
        /// enumLabelModuleObserverType instead of the SDK's standard attribute observers.
        /// </summary>
        void OnUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue);
    }
    
    /// <summary>
    /// interface IXPAsyncStatusCallback.
    /// </summary>
    public
    interface IXPAsyncStatusCallback
    {
        /// <summary>
        /// This interface lacks ComVisible(false), so its COM visibility follows the assembly
        /// default, unlike the other types here.
        /// </summary>
        void OnAsyncResult(int AsyncObjectID, object Value, bool bSuccess);
    }

    [ComVisible(false)]
    public
    interface IXPComponent
    {
        /// <summary>
        /// Returns false when the component could not be set up.
        /// </summary>
        bool Initialize(
                                IXPComponentManager pComponentManager,
                                ISDKManager pManager,
                                ISDKLabelModule pLabelModule,
                                string strCurrentLanguage
                            );
        void OnLanguageIDChange(string strLanguageID);

        void Release();
    }

    [ComVisible(false)]
    public
    interface IXPComponentManager
    {
        bool Initialize(
                                    ISDKManager pManager,
                                    ISDKLabelModule pLabelModule,
                                    string strLanguageID
                                );
        void Release();

        void OnLanguageIDChange(string strLanguageID);

        /// <summary>
        /// Components are looked up by strComponentName, and GetComponent and RemoveComponent take
        /// the same name.
        /// </summary>
        bool AddComponent(string strComponentName, IXPComponent pNewObserver);

        bool RemoveComponent(string strComponentName);

        IXPComponent GetComponent(string strComponentName);
    }
}
