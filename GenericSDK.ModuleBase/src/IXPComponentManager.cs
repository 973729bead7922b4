using System.Runtime.InteropServices;
using SDKTYPELIBLib;

namespace GenericSDK.ModuleBase
{
    /// <summary>
    /// Components are kept under string names, and the name is the key for add, remove and lookup.
    /// CWSingleObserver.Initialize receives this manager as its first argument.
    /// </summary>
    [ComVisible(false)]
    public interface IXPComponentManager
    {
        /// <summary>
        /// Init the manager object.
        /// </summary>
        /// <param name="pManager">ISDKManager instance</param>
        /// <param name="pLabelModule">the label module</param>
        /// <param name="strLanguageID">id to set</param>
        bool Initialize(ISDKManager pManager, ISDKLabelModule pLabelModule, string strLanguageID);

        /// <summary>
        /// Cleans up the component handling for this instance.
        /// </summary>
        void Release();

        /// <summary>
        /// Is called when ever language ID changes.
        /// </summary>
        /// <param name="strLanguageID">new language ID</param>
        void OnLanguageIDChange(string strLanguageID);

        /// <summary>
        /// Adds the specified component (if not already attached)
        /// </summary>
        /// <param name="strComponentName">name of the component inside this manager</param>
        /// <param name="pNewObserver">component to add</param>
        /// <returns>true, if successfully added</returns>
        bool AddComponent(string strComponentName, IXPComponent pNewObserver);

        /// <summary>
        /// Removes the specified component.
        /// </summary>
        /// <param name="strComponentName">name of the component inside this manager</param>
        /// <returns>true, if successful removed</returns>
        bool RemoveComponent(string strComponentName);

        /// <summary>
        /// Gets the specified component.
        /// </summary>
        /// <param name="strComponentName">name of the requested component</param>
        /// <returns>reference to the component, if available or null otherwise</returns>
        IXPComponent GetComponent(string strComponentName);
    }
}
