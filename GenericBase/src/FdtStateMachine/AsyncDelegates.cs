namespace GenericBase.FdtStateMachine
{
  /// <summary>
  /// This is a delegate for void functions which are called in the <b>Synchronous Mode</b>.
  /// </summary>
  public delegate void AsyncVoid();

  /// <summary>
  /// This is a delegate for boolean functions which are called in the <b>Synchronous Mode</b>.
  /// </summary>
  public delegate bool AsyncBool();
}
