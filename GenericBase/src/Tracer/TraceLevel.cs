/*
 * Defines bit-flag enums for trace verbosity and source module, so values combine with bitwise OR.
 */
using System;

namespace GenericBase.Tracer
{
  #region TRACE_LEVEL

  [Flags]
  public enum TRACE_LEVEL
  {
    OFF = 0,
    ALWAYS = 1 << 0,
    FREQUENTLY = 1 << 1,
    /// <summary>
    /// AVERAGED is 3, which sets both the ALWAYS bit and the FREQUENTLY bit.
    /// </summary>
    AVERAGED = ALWAYS | FREQUENTLY,
    RARELY = 1 << 2
  }

  #endregion

  #region TRACE_MODULE

  [Flags]
  public enum TRACE_MODULE
  {
    FDT = 1 << 0,
    SDK = 1 << 1,
    COMMUNICATION = 1 << 2,
    GENERICBASE = 1 << 3,
    JOB = 1 << 4,
    CHANNEL = 1 << 5,
    /// <summary>
    /// DTM entries start at bit 16, which leaves bits 6 to 15 unassigned.
    /// </summary>
    DTM1 = 1 << 16,
    DTM2 = 1 << 17,
    DTM3 = 1 << 18,
    DTM4 = 1 << 19
  }

  #endregion
}
