using System;

namespace GenericBase.License
{
    #region Flags enumerations

    /// <summary>
    /// enumeration to specify the license operation(s) who should be checked 
    /// </summary>
    [Flags]
    public enum enumLicenceModuleOperations
    {
        /// <summary>
        /// pass this value if the instantiation 
        /// of an activeX should be licensed.
        /// </summary>
        Instantiate = 0x00000001,
        /// <summary>
        /// pass this value if you want to know whether the 
        /// application is licenced to work online.
        /// </summary>
        WorkOnline = 0x00000002,
        /// <summary>
        /// pass this value if the status of save should be tested.
        /// </summary>
        Save = 0x00000004,
        /// <summary>
        /// pass this value if the status of print should be tested.
        /// </summary>
        Print = 0x00000008,
        /// <summary>
        /// pass this value if all operations should be tested.
        /// </summary>
        All = 0x000000FF
    }

    #endregion
}
