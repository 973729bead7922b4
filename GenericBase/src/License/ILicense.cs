namespace GenericBase.License
{
    /// <summary>
    /// Properties/Methods providing license information.
    /// </summary>
    public interface ILicense
    {
        /// <summary>
        /// Property indicating whether the application is licensed.
        /// </summary>
        bool IsLicensed
        {
            // Every licence property is get-only, so callers can read the licence state but never
            // set it through this interface.
            get;
        }
        /// <summary>
        /// Property indicating whether the application is licensed 
        /// to test only.
        /// </summary>
        bool TestLicense
        {
            get;
        }
        /// <summary>
        /// Property indicating whether the application has a default license.
        /// </summary>
        bool DefaultLicense
        {
            get;
        }
        /// <summary>
        /// Property indicating whether the application is licensed 
        /// to work online.
        /// </summary>
        bool OnlineLicense
        {
            // OnlineLicense and OnlineAllowed are two separate properties, and nothing in this
            // interface ties their values together.
            get;
        }
        /// <summary>
        /// Property indicating whether the application is not licensed.
        /// </summary>
        bool DemoLicense
        {
            // DemoLicense is its own bool; the interface does not make the licence flags mutually
            // exclusive.
            get;
        }
        /// <summary>
        /// Property indicating whether the application is licensed 
        /// to save a project.
        /// </summary>
        bool SaveAllowed
        {
            get;
        }
        /// <summary>
        /// Property indicating whether the application is licensed 
        /// to print a project.
        /// </summary>
        bool PrintAllowed
        {
            get;
        }
        /// <summary>
        /// Property indicating whether the application is licensed 
        /// to work online.
        /// </summary>
        bool OnlineAllowed
        {
            get;
        }
        /// <summary>
        /// Method indicating whether a module is licensed according 
        /// to its program ID and version.
        /// </summary>
        bool IsModuleLicensed(string strModuleProgId, string strModuleVersion);
        /// <summary>
        /// Method indicating whether a module is licensed according 
        /// to its program ID and version and operations.
        /// </summary>
        bool IsModuleLicensed(enumLicenceModuleOperations enModuleOperation,
                        string strModuleProgId, string strModuleVersion);
    }
}
