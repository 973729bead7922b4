/*
 * Defines a three-valued block result and a sequential list of Modbus command identifiers.
 */
namespace GenericBase.Communication
{
  //0-> Faux, 1-> Vrai, 2->Pas reponse
  public enum BLOCK_RESULT
  {
    FALSE = 0,
    TRUE = 1,
    UNKNOWN = 2
  };

  /// <summary>
  /// These numbers are local identifiers, not the Modbus protocol's function codes; for example,
  /// READ_COILS_STATUS is 10 here.
  /// </summary>
  public enum MODBUS_COMMAND
  {
    UNDEFINED = 0,
    READ_INPUT_REGISTER = 1,
    READ_HOLDING_REGISTER = 2,
    WRITE_SINGLE_REGISTER = 3,
    WRITE_MULTIPLE_REGISTER = 4,
    READ_EXCEPTION_STATUS = 5,
    DIAGNOSTIC = 6,
    READ_DEVICE_IDENTIFICATION = 7,
    ENCAPSULATED_INTERFACE_TRANSPORT = 8,
    USER_DEFINED = 9,
    READ_COILS_STATUS = 10,
    READ_INPUT_STATUS = 11,
    WRITE_SINGLE_COIL = 12,
    WRITE_MULTIPLE_COILS = 13
  };
}
