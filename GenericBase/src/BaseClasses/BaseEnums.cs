namespace GenericBase.BaseClasses
{

    /// <summary>
    /// READWRITE is 3, which equals READONLY | WRITEONLY (1 | 2), although the enum is not marked
    /// [Flags].
    /// </summary>
    public enum HANDLING
	{
         NOTHING = 0,
         READONLY = 1,
         WRITEONLY = 2,
         READWRITE = 3
	}

    /// <summary>
    /// There is no member with value 0, so default(DTMACCESS) is an unnamed value.
    /// </summary>
    public enum DTMACCESS
	{
         READONLY = 1,
         WRITEONLY = 2,
         READWRITE = 3,
	}

	public enum DTM_TYPE
	{
		DEVICE_DTM = 0,
		GATEWAY_DTM = 1,
		COMMUNICATION_DTM = 2
	}

    public enum GUI_CONTAINER
	{
         CONTAINER1 = 0,
         CONTAINER2 = 1,
         CONTAINER3 = 2,
         /// <summary>
         /// FDT 1.2.1 requested
         /// </summary>
         CONTAINER7 = 3
	}

	/// <summary>
	/// Enumerator for the type of the communication
	/// REQUIRED = communication necessary
	/// SUPPORTED = communication maybe used
	/// BOTH = required and supported must be interpreted seperately
	/// </summary>
	public enum COMMTYPE
	{
		REQUIRED = 0,
		SUPPORTED = 1,
		BOTH = 2
	}

    /// <summary>
    /// Values run consecutively from 1001 to 1037, so a new entry would continue at 1038.
    /// </summary>
    public enum FDT_STATUS_ICONS
	{
        /// <summary>
        /// device wear requiring maintenance
        /// </summary>
        IDI_WARTUNGSBEDARF = 1001,

        /// <summary>
        /// device not operational
        /// </summary>
        IDI_AUSFALL = 1002,

        /// <summary>
        /// communication problems on selfdiagnostics
        /// </summary>
        IDI_COMMUNICATION_PROBLEMS = 1003,

        /// <summary>
        /// configuration symbol
        /// </summary>
        IDI_CONFIGURATION = 1004,

        /// <summary>
        /// open connection to device with no device data download (communication only)
        /// </summary>
        IDI_CONNECT = 1005,

        /// <summary>
        /// device data downloaded
        /// </summary>
        IDI_CONNECTED = 1006,

        /// <summary>
        /// not all device data downloaded
        /// </summary>
        IDI_DEVICE_SPECIFIC_LOGIN_FUNCTION = 1007,

        /// <summary>
        /// connected without connection launch
        /// </summary>
        IDI_DIRECT_MODE = 1008,

        /// <summary>
        /// registers selected for continuous observation and registration
        /// </summary>
        IDI_DISPLAY_MEASURED_VALUE = 1009,

        /// <summary>
        /// curves dlogging compting through ftd interface at time intervals in selected cycle on a trand diagram
        /// </summary>
        IDI_DISPLAY_TREND = 1010,

        /// <summary>
        /// e.g., for hart: unit and service unit
        /// </summary>
        IDI_DYNAMIC_VALUE1 = 1011,

        /// <summary>
        /// e.g., for hart: tertiary unit
        /// </summary>
        IDI_DYNAMIC_VALUE2 = 1012,

        /// <summary>
        /// e.g., for hart: 2nd  and 3nd tertiary unit
        /// </summary>
        IDI_DYNAMIC_VALUE3 = 1013,

        /// <summary>
        /// e.g., for hart: three above mentioned variables
        /// </summary>
        IDI_DYNAMIC_VALUE4 = 1014,

        /// <summary>
        /// device online without effect
        /// </summary>
        IDI_END_CONNECTION = 1015,

        /// <summary>
        /// transfer of all downloaded device data to the file
        /// </summary>
        IDI_EXPORT_DEVICE_DATA = 1016,

        /// <summary>
        /// initiate a status query
        /// </summary>
        IDI_FUNKTIONSKONTROLLE = 1017,

        /// <summary>
        /// toggle symbol for device and device topology (topology scan) on display with open, i.e., opened tree
        /// </summary>
        IDI_HIDETREE = 1018,

        /// <summary>
        /// the export procedure reverses import of device data from an interactive file into the device
        /// </summary>
        IDI_IMPORT_DEVICE_DATA = 1019,

        /// <summary>
        /// values that may be imperfect, e.g., out of range for range limits
        /// </summary>
        IDI_INSECURE_VALUE = 1020,

        /// <summary>
        /// values that are definitely wrong, e.g., under- or over manipulated
        /// </summary>
        IDI_INVALID_VALUE = 1021,

        /// <summary>
        /// no device status (info, warning or fault) exists
        /// </summary>
        IDI_KEINE_MELDUNG = 1022,

        /// <summary>
        /// all device data are uploaded, similar to ftd 1.0, this mode is fast (substantially faster than reading values in)
        /// </summary>
        IDI_LOAD_VALUES = 1023,

        /// <summary>
        /// all device data are uploaded inclusive diagnosis
        /// </summary>
        IDI_LOAD_DIAGNOSIS = 1024,

        /// <summary>
        /// no online connection exists
        /// </summary>
        IDI_NO_CONNECTION = 1025,

        /// <summary>
        /// the symbol always means starting a calibration
        /// </summary>
        IDI_START_CALIBRATION = 1026,

        /// <summary>
        /// the symbol always means starting a reset
        /// </summary>
        IDI_START_RESET = 1027,

        /// <summary>
        /// the symbol always means starting a simulation
        /// </summary>
        IDI_START_SIMULATION = 1028,

        /// <summary>
        /// all values are set in the device that were provided with the downloaded device data
        /// </summary>
        IDI_STORE_VALUES = 1029,

        /// <summary>
        /// changed values are identical with values from process
        /// </summary>
        IDI_VALUE_EQUAL_TO_SOURCE = 1030,

        /// <summary>
        /// user has changed values after the download
        /// </summary>
        IDI_VALUE_CHANGED_BY_USER = 1031,

        /// <summary>
        /// changed values are identical with values from process
        /// </summary>
        IDI_VALUE_NOT_EQUAL_TO_SOURCE = 1032,

        /// <summary>
        /// no communication is requested
        /// </summary>
        IDI_VALUES_FROM_DATABASE = 1033,

        /// <summary>
        /// access to a password that may not be displayed and therefore has not been transferred with the dat
        /// </summary>
        IDI_VALUES_FROM_DEVICE_WITH_PASSWORD = 1034,

        /// <summary>
        /// device data were downloaded completely from the device
        /// </summary>
        IDI_VALUES_FROM_DEVICE = 1035,

        /// <summary>
        /// no download occurred but values are marked with password settings (imported from device)
        /// </summary>
        IDI_VALUES_WITH_PASSWORD = 1036,

        IDI_ADJUST_SET_VALUE = 1037
	}

	public enum COMMUNICATION_ERROR
	{
		NONE = -1, //specific to .NET FDT, not defined in FDT spec.
		ABORT = 0,
		BUSY = 1,
		INVALID_COMMREF = 2,
		NO_CONNECTION = 3,
		NO_PARALLEL_SERVICE = 4,
		NO_PENDING_REQUEST = 5,
		UNKNOWN_ERROR = 6,
		TIMEOUT = 7,
		DTM_SPECIFIC = 8
	}

    /// <summary>
    /// Values are consecutive, but their numeric order is not grouped by meaning. A test such as
    /// state &gt; ONLINE also matches DESTROYED, ZOMBIE and ONLINE_VALIDATING.
    /// </summary>
    public enum FDT_STATE
	{
         NOTLOADED = 0,
         NEWCREATED = 1,
         EXISTINGCREATED = 2,
         NEWENABLED = 3,
         RUNNING = 4,
         CONFIGURED = 5,
         COMMUNICATIONSET = 6,
         GOINGONLINE = 7,
         ONLINE = 8,
         GOINGOFFLINE = 9,
         DESTROYED = 10,
         ZOMBIE = 11,
         ONLINE_VALIDATING = 12,
	}

    /// <remarks>
    /// Remarks: the integer result user level is used in various gui parts like license checks
    /// </remarks>
    public enum INTERNAL_VARS
	{
        FDT_USER_LEVEL = -1,
        WAITING_TRANSACTIONS = -2,
        LOCK_DATASET = -3,
	}

    public enum MSGBOXBTN
	{
         NONE = 0,
         ABORT = 1,
         RETRY = 2,
         IGNORE = 3,
         OK = 4,
         CANCEL = 5,
         YES = 6,
         NO = 7
	}

    /// <summary>
    /// Enumeration for available languages consisting Microsoft LangID with $keybordlayout
    /// </summary>
    /// <seealso href="http://www.microsoft.com/globaldev/reference/lcid-all.mspx" />
    public enum LANGUAGE_ID
    {
	/// <summary>
	/// The values are Windows LCIDs: sublanguage shifted left by 10, ORed with the primary
	/// language. ENGLISH_US is (1 &lt;&lt; 10) | 9 = 1033, and CHINESE_CN is (2 &lt;&lt; 10) | 4 =
	/// 2052.
	/// </summary>
	AFRIKAANS = 1078, 
	ALBANIAN = 1052,
	ARABIC_SA = 1025,
	ARMENIAN = 1067, 
	AZERI = 1068,
	BASQUE = 1069,
	BELARUSIAN = 1059,
	BULGARIAN = 1026,
	CATALAN = 1027,
	CHINESE_CN = 2052,
	CHINESE_TW = 1028, 
	CROATIAN = 1050,
	CZECH = 1029,
	DANISH = 1030,
	DUTCH_NL = 1043,
	ENGLISH_US = 1033,
	ESTONIAN = 1061,
	FARSI = 1065,
	FINNISH = 1035,
	FAROESE = 1080,
	FRENCH_FR = 1036,
	GAELIC_GD = 1084,
	GERMAN_GER = 1031,
	GREEK = 1032,
	HEBREW = 1037,
	HINDI = 1081,
	HUNGARIAN = 1038,
	ICELANDIC = 1039,
	INDONESIAN = 1057,
	ITALIEN_IT = 1040,
	JAPANESE = 1041,
	KOREAN = 1042,
	LATVIAN = 1062,
	LITHUANIAN = 1063,
	FYRO_MACEDONIA = 1071,
	MALAY_MY = 1086,
	MALTESE = 1082,
	MARATHI = 1102,
	NORWEGIAN_NO = 1044,
	POLISH = 1045,
	PORTUGESE_PT = 2070,
	RAETO_RM = 1047,
	ROMANIAN = 1048,
	RUSSIAN = 1049,
	SANKRIT = 1103,
	SETSUANA = 1074,
	SLOVENIAN = 1060,
	SLOVAK = 1051,
	SORBIAN = 1070,
	SPANISH_ES = 1034,
	SWAHILI = 1089,
	SWEDISH_SE = 1053,
	TAMIL = 1097, 
	TATAR = 1092,
	THAI = 1054,
	TURKISH = 1055,
	TSONGA = 1073,
	UKRAINIAN = 1058,
	URDU = 1056,
	UZBEK = 1091,
	VIETNAMESE = 1066,
	XHOSA = 1076,
	YIDDISH = 1085,
	ZULU = 1077
    }

    /// <summary>
    /// Values are implicit, from SAVE = 0 to INSTANTIATION = 4. Inserting a member in the middle
    /// renumbers everything after it.
    /// </summary>
    public enum LICENSE_OPERATION
	{
         SAVE,
         PRINT,
         ONLINE,
         MODULE,
         INSTANTIATION
	}

    /// <summary>
    /// These numeric codes are separate from the dataType strings, such as "byte" and "int", read
    /// from the parameter XML.
    /// </summary>
    public enum DATATYPES
	{
         /// <summary>
         /// Undefined
         /// </summary>
         TYPE_UNDEFINED = -1,
         /// <summary>
         /// Byte
         /// </summary>
         TYPE_BYTE = 0,
         /// <summary>
         /// Integer
         /// </summary>
         TYPE_INT = 1,
         /// <summary>
         /// Float
         /// </summary>
         TYPE_FLOAT = 2,
         /// <summary>
         /// String
         /// </summary>
         TYPE_STRING = 3,
         /// <summary>
         /// Unsigned Short
         /// </summary>
         TYPE_USHORT = 4,
         /// <summary>
         /// Short
         /// </summary>
         TYPE_SHORT = 5,
	}

    public enum APPLIDS
	{
        /// <summary>
        /// There is no member with value 0, so default(APPLIDS) is neither UNDEFINED nor any named
        /// application.
        /// </summary>
        UNDEFINED = -1,
        ADJUSTSETVALUE = 1,
        ASSETMANAGEMENT = 2,
        AUDITTRAIL = 3,
        MANAGEMENT = 4,
        CONFIGURATION = 5,
        DIAGNOSIS = 6,
        FORCE = 7,
        OBSERVE = 8,
        OFFLINECOMPARE = 9,
        OFFLINEPARAMETERIZE = 10,
        ONLINECOMPARE = 11,
        ONLINEPARAMETERIZE = 12
	}

    public enum BUSCATEGORIES
	{
         FDT_DTM = 0, 
         FDT_DEVICE = 1, 
         FDT_MODULE = 2, 
         FDT_CHANNEL = 3, //only for FDT 1.2
         FDT_COMMUNICATION = 4,//only for FDT 1.2
         FDT_PRESENTATIONCONTROL = 5,//only for FDT 1.2
         FDT_PRESENTATION = 6,//only for FDT 1.2
         FDT_PROFIBUS_DPV0 = 7,
         FDT_HART = 8,
         FDT_PROFIBUS_DPV1 = 9
	}

	/// <summary>
	/// Members must stay powers of two so they combine without overlap, e.g. HASGUI | PRINTABLE =
	/// 3. The next free flag is 8.
	/// </summary>
	[System.Flags]
	public enum FEATURE
	{
		NOTHING = 0, //only for .Net
		HASGUI = 1,
		PRINTABLE = 2,
		NOT_RESIZABLE = 4
	}

	/// <summary>
	/// This is not a flags enum. ALL_DATA_LOADED is 3, the same number as VALID_MODIFIED |
	/// INVALID_MODIFIED, so these values cannot be combined bitwise without ambiguity.
	/// </summary>
	public enum DATASET_STATE
	{
		DEFAULT = 0, // Standardwert (VALID_MODIFIED = FALSE, INVALID_MODIFIED = FALSE, ALL_DATA_LOADED = FALSE)
		VALID_MODIFIED = 1, // gültige Editier-Daten
		INVALID_MODIFIED = 2, // ungültige Editier-Daten
		ALL_DATA_LOADED = 3, // alle Gerätedaten wurden bereits geladen
	}

	public enum EXPORT
	{
		EXPLICIT = 0,
		IMPLICIT = 1,
		NOTHING = 2,
		ALL = 3
	}

    public enum DATASET
	{
         ONLINE = 0,
         OFFLINE = 1
	}

}
