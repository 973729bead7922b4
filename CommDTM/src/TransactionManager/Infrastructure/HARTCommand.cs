namespace CommDTM.TransactionManager.Infrastructure
{
    /// <summary>
    /// The HART commands the scan and the polling-address change send. Each value is the command
    /// number, so it compares directly with HARTTransactionInfo.Command.
    /// </summary>
    public enum HARTCommand
    {
        Cmd0 = HartCmd0.COMMAND,
        Cmd6 = HartCmd6.COMMAND,
        Cmd12 = HartCmd12.COMMAND,
        Cmd13 = HartCmd13.COMMAND,
        Cmd20 = HartCmd20.COMMAND,
    }
}
