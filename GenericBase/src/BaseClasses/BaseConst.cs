using System;

namespace GenericBase.BaseClasses
{
  //-------------------------------------------------------------------------------------------
  #region STATUS

  [Flags]
  public enum STATUS
  {
    /// <summary>
    /// Flag values; NOTHING is 0, so HasFlag(NOTHING) returns true for every value.
    /// </summary>
    NOTHING = 0,
    CHECKED = 1 << 0,
    ENABLED_OFFLINE = 1 << 1,
    ENABLED_ONLINE = 1 << 2,
    /// <summary>
    /// ENABLED is 6 (2|4): test (s &amp; ENABLED) == ENABLED to need both modes, or != 0 to need
    /// either.
    /// </summary>
    ENABLED = ENABLED_ONLINE | ENABLED_OFFLINE,
    SEPARATOR = 1 << 3,
    HIDDEN = 1 << 4,
    READONLY = 1 << 5
  };

  #endregion
  #region STATUS_LICENCE
  /// <summary>
  /// enumeration of licences status
  /// </summary>
  public enum enumLicenseStatus
  {
    /// <summary>
    /// Hidden is 0, the value of an enumLicenseStatus field that was never assigned.
    /// </summary>
    Hidden = 0,
    /// <summary>
    /// the license is allowed for all modules
    /// </summary>
    OnlineLicense = 1,
    /// <summary>
    /// the license is allowed for test only, printing and online operations are prohibited
    /// </summary>
    TestLicense = 2,
    /// <summary>
    /// default license
    /// </summary>
    DefaultLicense = 3
  }

  #endregion // STATUS_LICENCE


  #region fdtTypes enumeration

  /// <summary>
  /// represents the classification identifier see fdtEDD-API.pdf Schnittstellenbeschreiben EDD_API.doc (4.7.4.1 [Type: fdtTypes] enumeration (fdtTypeDef.h) ) 
  /// </summary>
  public enum enumFDTClassificationId
  {
    /// <summary>
    /// invalid item or not defined
    /// </summary>
    notset = 0,
    /// <summary>
    /// field device is used for flow
    /// </summary>
    flow = 1,
    /// <summary>
    /// field device is used for level
    /// </summary>
    level = 2,
    /// <summary>
    /// field device is used for pressure
    /// </summary>
    pressure = 3,
    /// <summary>
    /// field device is used for temperature
    /// </summary>
    temperature = 4,
    /// <summary>
    /// field device is a valve
    /// </summary>
    valve = 5,
    /// <summary>
    /// field device is a positioner
    /// </summary>
    positioner = 6,
    /// <summary>
    /// field device is an actuator
    /// </summary>
    actuator = 7,
    /// <summary>
    /// Explicit values run without gaps from 0 to 61; keep each number when adding or reordering
    /// members.
    /// </summary>
    nc_rc = 8,
    encoder = 9,
    speedDrive = 10,
    hmi = 11,
    analogInput = 12,
    analogOutput = 13,
    digitalInput = 14,
    digitalOutput = 15,
    electrochemicalAnalyser = 16,

    dtmSpecific = 17,
    universal = 18,
    analyser = 19,
    remoteIO = 20,
    analogCombinedIO = 21,
    digitalCombinedIO = 22,
    recorder = 23,
    controller = 24,
    angle = 25,
    limitSwitch = 26,
    converter = 27,
    motor = 28,
    switchboard = 29,
    circuitBreaker = 30,
    powerMonitoring = 31,
    distributionPanel = 32,
    contactor = 33,
    protectionStarter = 34,
    softStarter = 35,
    drive = 36,
    axisControl = 37,
    motorControlCenter = 38,
    controlValve = 39,
    electrical = 40,
    density = 41,
    quality = 42,
    speedOrRotaryFrequency = 43,
    radiation = 44,
    weightMass = 45,
    distanceOrPositionPresence = 46,
    pushButton = 47,
    joystick = 48,
    keypad = 49,
    pilotLight = 50,
    stackLight = 51,
    display = 52,
    combinedButtonsAndLights = 53,
    operatorStation = 54,
    generalInput = 55,
    generalOutput = 56,
    combinedInputOutput = 57,
    relay = 58,
    timer = 59,
    scanner = 60,
    programmableController = 61
  };

  #endregion
  #region PERSISTENT enumeration

  /// <summary>
  /// identify if a value shoud be stored in the FDT frame
  /// </summary>
  [Flags]
  public enum PERSISTENT
  {
    /// <summary>
    /// value should not be stored
    /// </summary>
    NOTHING = 0,
    /// <summary>
    /// the current value for the field should be stored in the FDT frame
    /// </summary>
    VALUE = 1,
    /// <summary>
    /// all values for the field
    /// </summary>
    ALL = 0xFFFF,
  };

  #endregion
  //-------------------------------------------------------------------------------------------
  #region USERLEVEL

  public enum USERLEVEL
  {
    /// <summary>
    /// Implicit values 0 to 4 rise with the level, so comparing numbers compares levels; inserting
    /// a member shifts every later value.
    /// </summary>
    USER_LEVEL_OBSERVER,		//	= 0
    USER_LEVEL_OPERATOR,		//	= 1
    USER_LEVEL_MAINTENENCE,	//	= 2
    USER_LEVEL_PLANNING_ENGINEER,	//	= 3
    USER_LEVEL_ADMINISTRATOR	//	= 4
  };


  #endregion
  //-------------------------------------------------------------------------------------------
  #region MESSAGE-BOX

  public enum MSGBOXTYPE
  {
    UNKNOWN,
    EXCLAMATION,
    INFORMATION,
    QUESTION,
    STOP
  };

  public enum MSGBOXBTNGROUP
  {
    UNKNOWN,
    ABORT_RETRY_IGNORE,
    OK,
    OK_CANCEL,
    RETRY_CANCEL,
    YES_NO,
    YES_NO_CANCEL
  };

  #endregion
  //-------------------------------------------------------------------------------------------
  #region PROTOCOL

  public enum PROT
  {
    PINFO,
    PERROR,
    PTRACE
  };


  #endregion
  //-------------------------------------------------------------------------------------------
  #region OBJECT_STATUS Erweitert

  public enum OBJECT_STATUS
  {
    /// <summary>
    /// Implicit numbering after UNDEFINED = 0 makes ERROR 1 and RED 14; inserting a member shifts
    /// every later value.
    /// </summary>
    UNDEFINED = 0,
    ERROR,
    TO_BE_WRITTEN,
    DEFAULT,
    VALID_OFFLINE,
    VALID_DYN_START,
    VALID_1,
    VALID_2,
    COM_ERROR,
    COM_WARNING,
    BLANK,
    GREY,
    GREEN,
    YELLOW,
    RED
  }

  #endregion

  #region Storage
  public enum STORAGE_STATE
  {
    /// <summary>
    /// TRANSIENT is 0, so an unset STORAGE_STATE reads as TRANSIENT.
    /// </summary>
    TRANSIENT = 0,
    PERSISTENT = 1
  };

  #endregion


  // Transaction related constants
  #region TRANSACTION TYPE
  public enum TRANSACTION_TYPE
  {
    STANDARD = 0,
    DOWNLOAD = 1,
    UPLOAD = 2,
    VALIDATE = 3
  } ;
  public enum TRANSACTION_PRIORITY
  {
    /// <summary>
    /// A lower number means a higher priority, so an ascending sort puts HIGHEST first.
    /// </summary>
    HIGHEST = 0,
    HIGH = 1,
    NORMAL = 2,
    LOW = 3,
    LOWEST = 4
  } ;
  public enum TBLOCK_STATE
  {
    /// <summary>
    /// Only ABORTED, CANCELLED and NONE are negative; WAITING through ZOMBIE are 0 to 3.
    /// </summary>
    ABORTED = -3,
    CANCELLED = -2,
    NONE = -1,
    WAITING = 0,
    RUNNING = 1,
    FINISHED = 2,
    ZOMBIE = 3
  } ;
  [Flags]
  public enum TBLOCK_ATTRIBUTES: int
  { 
    /// <summary>
    /// Combine with |; (a &amp; NOTHING) is always 0, so test for NOTHING with ==.
    /// </summary>
    NOTHING = 0x00,
    WAIT_UNTIL_FINISHED = 0x01
  } ;

  #endregion
}
