/*
 * Groups the enumerations whose members are written to and read from XML under fixed names. With
 * XmlSerializer, each XmlEnumAttribute sets the exact text used, so a C# member can be renamed
 * without changing documents, while editing an attribute string changes the format. Text that
 * matches no attribute string, including a match that differs only in case, makes XmlSerializer
 * fail with InvalidOperationException. Integer values are implicit and follow declaration order
 * from zero, so inserting or reordering members changes stored numbers but not the XML text.
 */
using System.Xml.Serialization;

namespace CommDTM.Xml.FDTDataTypesSchema
{
    public class Enumerations
    {
        /// <summary>
        /// HighHighAlarm is 0 and LowAlarm is 3, following declaration order.
        /// </summary>
        public enum AlarmTypes
        {
            [XmlEnumAttribute("highHighAlarm")]
            HighHighAlarm,
            [XmlEnumAttribute("highAlarm")]
            HighAlarm,
            [XmlEnumAttribute("lowLowAlarm")]
            LowLowAlarm,
            [XmlEnumAttribute("lowAlarm")]
            LowAlarm,
        }

        /// <summary>
        /// The XML texts are camelCase forms of the member names, for example ModuleSlot is written
        /// as moduleSlot.
        /// </summary>
        public enum ChannelModes
        {
            [XmlEnumAttribute("communication")]
            Communication,
            [XmlEnumAttribute("moduleSlot")]
            ModuleSlot,
            [XmlEnumAttribute("processValue")]
            ProcessValue,
        }

        /// <summary>
        /// Five identifiers with values 0 to 4; PowerDistribution is the zero default.
        /// </summary>
        public enum ClassificationDomainIds
        {
            [XmlEnumAttribute("powerDistribution")]
            PowerDistribution,
            [XmlEnumAttribute("motionControl")]
            MotionControl,
            [XmlEnumAttribute("measurement")]
            Measurement,
            [XmlEnumAttribute("operatorInterface")]
            OperatorInterface,
            [XmlEnumAttribute("modulesAndControllers")]
            ModulesAndControllers,
        }

        /// <summary>
        /// Sixty-one identifiers with values 0 to 60, from Flow up to ProgrammableController.
        /// Appending at the end keeps existing numbers, but inserting in the middle shifts every
        /// later one.
        /// </summary>
        public enum ClassificationIds
        {
            [XmlEnumAttribute("flow")]
            Flow,
            [XmlEnumAttribute("level")]
            Level,
            [XmlEnumAttribute("pressure")]
            Pressure,
            [XmlEnumAttribute("temperature")]
            Temperature,
            [XmlEnumAttribute("valve")]
            Valve,
            [XmlEnumAttribute("positioner")]
            Positioner,
            [XmlEnumAttribute("actuator")]
            Actuator,
            [XmlEnumAttribute("ncRc")]
            NcRc,
            [XmlEnumAttribute("encoder")]
            Encoder,
            [XmlEnumAttribute("speedDrive")]
            SpeedDrive,
            [XmlEnumAttribute("hmi")]
            Hmi,
            [XmlEnumAttribute("analogInput")]
            AnalogInput,
            [XmlEnumAttribute("analogOutput")]
            AnalogOutput,
            [XmlEnumAttribute("digitalInput")]
            DigitalInput,
            [XmlEnumAttribute("digitalOutput")]
            DigitalOutput,
            [XmlEnumAttribute("electrochemicalAnalyser")]
            ElectrochemicalAnalyser,
            /// <summary>
            /// The text dtmSpecific is also used in CommunicationErrors and DataTypes, but each is
            /// a separate member with its own number, here 16.
            /// </summary>
            [XmlEnumAttribute("dtmSpecific")]
            DtmSpecific,
            [XmlEnumAttribute("universal")]
            Universal,
            [XmlEnumAttribute("analyser")]
            Analyser,
            /// <summary>
            /// Written as remoteIO although the member is RemoteIo. AnalogCombinedIo and
            /// DigitalCombinedIo likewise use an upper-case IO in XML, so only those exact texts
            /// deserialize.
            /// </summary>
            [XmlEnumAttribute("remoteIO")]
            RemoteIo,
            [XmlEnumAttribute("analogCombinedIO")]
            AnalogCombinedIo,
            [XmlEnumAttribute("digitalCombinedIO")]
            DigitalCombinedIo,
            [XmlEnumAttribute("recorder")]
            Recorder,
            [XmlEnumAttribute("controller")]
            Controller,
            [XmlEnumAttribute("angle")]
            Angle,
            [XmlEnumAttribute("limitSwitch")]
            LimitSwitch,
            [XmlEnumAttribute("converter")]
            Converter,
            [XmlEnumAttribute("motor")]
            Motor,
            [XmlEnumAttribute("switchboard")]
            Switchboard,
            [XmlEnumAttribute("circuitBreaker")]
            CircuitBreaker,
            [XmlEnumAttribute("powerMonitoring")]
            PowerMonitoring,
            [XmlEnumAttribute("distributionPanel")]
            DistributionPanel,
            [XmlEnumAttribute("contactor")]
            Contactor,
            [XmlEnumAttribute("protectionStarter")]
            ProtectionStarter,
            [XmlEnumAttribute("softStarter")]
            SoftStarter,
            [XmlEnumAttribute("drive")]
            Drive,
            [XmlEnumAttribute("axisControl")]
            AxisControl,
            [XmlEnumAttribute("motorControlCenter")]
            MotorControlCenter,
            [XmlEnumAttribute("controlValve")]
            ControlValve,
            [XmlEnumAttribute("electrical")]
            Electrical,
            [XmlEnumAttribute("density")]
            Density,
            [XmlEnumAttribute("quality")]
            Quality,
            [XmlEnumAttribute("speedOrRotaryFrequency")]
            SpeedOrRotaryFrequency,
            [XmlEnumAttribute("radiation")]
            Radiation,
            [XmlEnumAttribute("weightMass")]
            WeightMass,
            [XmlEnumAttribute("distanceOrPositionPresence")]
            DistanceOrPositionPresence,
            [XmlEnumAttribute("pushButton")]
            PushButton,
            [XmlEnumAttribute("joystick")]
            Joystick,
            [XmlEnumAttribute("keypad")]
            Keypad,
            [XmlEnumAttribute("pilotLight")]
            PilotLight,
            [XmlEnumAttribute("stackLight")]
            StackLight,
            [XmlEnumAttribute("display")]
            Display,
            [XmlEnumAttribute("combinedButtonsAndLights")]
            CombinedButtonsAndLights,
            [XmlEnumAttribute("operatorStation")]
            OperatorStation,
            [XmlEnumAttribute("generalInput")]
            GeneralInput,
            [XmlEnumAttribute("generalOutput")]
            GeneralOutput,
            [XmlEnumAttribute("combinedInputOutput")]
            CombinedInputOutput,
            [XmlEnumAttribute("relay")]
            Relay,
            [XmlEnumAttribute("timer")]
            Timer,
            [XmlEnumAttribute("scanner")]
            Scanner,
            [XmlEnumAttribute("programmableController")]
            ProgrammableController,
        }

        /// <summary>
        /// Eleven kinds with values 0 to 10. The zero value, and so the default of an unassigned
        /// field, is Abort, not UnknownError, which is 6.
        /// </summary>
        public enum CommunicationErrors
        {
            [XmlEnumAttribute("abort")]
            Abort,
            [XmlEnumAttribute("busy")]
            Busy,
            [XmlEnumAttribute("invalidCommunicationReference")]
            InvalidCommunicationReference,
            [XmlEnumAttribute("noConnection")]
            NoConnection,
            [XmlEnumAttribute("noParallelServices")]
            NoParallelServices,
            [XmlEnumAttribute("noPendingRequest")]
            NoPendingRequest,
            [XmlEnumAttribute("unknownError")]
            UnknownError,
            [XmlEnumAttribute("timeout")]
            Timeout,
            [XmlEnumAttribute("dtmSpecific")]
            DtmSpecific,
            [XmlEnumAttribute("notSupportedFeature")]
            NotSupportedFeature,
            [XmlEnumAttribute("sequenceTimeExpired")]
            SequenceTimeExpired,
        }

        /// <summary>
        /// Supported is 0 and so is the default of an unset field.
        /// </summary>
        public enum CommunicationTypes
        {
            [XmlEnumAttribute("supported")]
            Supported,
            [XmlEnumAttribute("required")]
            Required,
        }

        /// <summary>
        /// Default is the first member, so it is also the C# default and is written as default when
        /// a field is left unset.
        /// </summary>
        public enum DataSetStates
        {
            [XmlEnumAttribute("default")]
            Default,
            [XmlEnumAttribute("validModified")]
            ValidModified,
            [XmlEnumAttribute("invalidModified")]
            InvalidModified,
            [XmlEnumAttribute("allDataLoaded")]
            AllDataLoaded,
        }

        /// <summary>
        /// Four members differ from their XML text beyond case: FloatingPoint is float,
        /// DoublePrecision is double, SignedInteger is int and UnsignedInteger is unsigned.
        /// Searching the code for the XML text will not find them.
        /// </summary>
        public enum DataTypes
        {
            [XmlEnumAttribute("byte")]
            Byte,
            [XmlEnumAttribute("float")]
            FloatingPoint,
            [XmlEnumAttribute("double")]
            DoublePrecision,
            [XmlEnumAttribute("int")]
            SignedInteger,
            [XmlEnumAttribute("unsigned")]
            UnsignedInteger,
            [XmlEnumAttribute("enumerator")]
            Enumerator,
            [XmlEnumAttribute("bitEnumerator")]
            BitEnumerator,
            [XmlEnumAttribute("index")]
            Index,
            [XmlEnumAttribute("ascii")]
            Ascii,
            [XmlEnumAttribute("packedAscii")]
            PackedAscii,
            [XmlEnumAttribute("password")]
            Password,
            [XmlEnumAttribute("bitString")]
            BitString,
            [XmlEnumAttribute("hexString")]
            HexString,
            [XmlEnumAttribute("date")]
            Date,
            [XmlEnumAttribute("time")]
            Time,
            [XmlEnumAttribute("dateAndTime")]
            DateAndTime,
            [XmlEnumAttribute("duration")]
            Duration,
            [XmlEnumAttribute("binary")]
            Binary,
            [XmlEnumAttribute("structured")]
            Structured,
            [XmlEnumAttribute("dtmSpecific")]
            DtmSpecific,
        }

        /// <summary>
        /// Device is 0, Diagnosis 1 and Oem 2.
        /// </summary>
        public enum DeviceGraphicStates
        {
            [XmlEnumAttribute("device")]
            Device,
            [XmlEnumAttribute("diagnosis")]
            Diagnosis,
            [XmlEnumAttribute("oem")]
            Oem,
        }

        /// <summary>
        /// Four classifications with values 0 to 3; Help is the default.
        /// </summary>
        public enum DocumentClassifications
        {
            [XmlEnumAttribute("help")]
            Help,
            [XmlEnumAttribute("technicalDocumentation")]
            TechnicalDocumentation,
            [XmlEnumAttribute("orderingInformation")]
            OrderingInformation,
            [XmlEnumAttribute("miscellaneous")]
            Miscellaneous,
        }

        /// <summary>
        /// Full is 0 and Partial is 1.
        /// </summary>
        public enum LevelsOfSupport
        {
            [XmlEnumAttribute("full")]
            Full,
            [XmlEnumAttribute("partial")]
            Partial,
        }

        /// <summary>
        /// Input is 0 and Output is 1.
        /// </summary>
        public enum SignalTypes
        {
            [XmlEnumAttribute("input")]
            Input,
            [XmlEnumAttribute("output")]
            Output,
        }

        /// <summary>
        /// Ok is the zero value, so an unset Status field is serialized as ok.
        /// </summary>
        public enum Status
        {
            [XmlEnumAttribute("ok")]
            Ok,
            [XmlEnumAttribute("warning")]
            Warning,
            [XmlEnumAttribute("error")]
            Error,
            [XmlEnumAttribute("invalid")]
            Invalid,
        }

        /// <summary>
        /// Persistent is the zero value and so the default.
        /// </summary>
        public enum StorageStates
        {
            [XmlEnumAttribute("persistent")]
            Persistent,
            [XmlEnumAttribute("transient")]
            Transient,
        }

        /// <summary>
        /// LastValue is 0 and LowerRange is 3; an unset field is written as lastValue.
        /// </summary>
        public enum SubstituteTypes
        {
            [XmlEnumAttribute("lastValue")]
            LastValue,
            [XmlEnumAttribute("lastValidValue")]
            LastValidValue,
            [XmlEnumAttribute("upperRange")]
            UpperRange,
            [XmlEnumAttribute("lowerRange")]
            LowerRange,
        }
    }
}
