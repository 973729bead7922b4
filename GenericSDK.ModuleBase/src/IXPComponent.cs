using System.Runtime.InteropServices;
using SDKTYPELIBLib;

namespace GenericSDK.ModuleBase
{
    /**
     * Generic Component in the SDK Class Framework
     * @ingroup CPP_CLASS_MODULE
     */
    /// <summary>
    /// Base class for Class Framework components.
    /// </summary>
    [ComVisible(false)]
    public interface IXPComponent
    {
        /// <summary>
        /// Initializes the instance of the component.
        /// </summary>
        /// <param name="pComponentManager">Component manager instance (managing this component).</param>
        /// <param name="pManager">SDK Manager interface (see <see cref="ISDKManager"/>).</param>
        /// <param name="pLabelModule">Label module.</param>
        /// <param name="strCurrentLanguage">IEC 639 language ID to be used for initialization.</param>
        bool Initialize(IXPComponentManager pComponentManager, ISDKManager pManager, ISDKLabelModule pLabelModule,
                        string strCurrentLanguage);

        /// <summary>
        /// Called when the user changes the language in the APL.
        /// </summary>
        /// <param name="strLanguageID">new language id</param>
        void OnLanguageIDChange(string strLanguageID);

        /// <summary>
        /// Releases this component.
        /// </summary>
        void Release();
    }
}
