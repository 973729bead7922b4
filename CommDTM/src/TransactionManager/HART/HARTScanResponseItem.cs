using CommDTM.TransactionManager.Infrastructure;

namespace CommDTM.TransactionManager.HART
{
	/// <summary>
	/// Represents a HART Short Device Frame found during scan.
	/// </summary>
	public class HARTScanResponseItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HARTScanResponseItem"/> class.
		/// </summary>
		/// <param name="address">The slave address.</param>
		/// <param name="cmd0response">The command 0 response.</param>
		/// <param name="cmd13response">The command 13 response.</param>
		/// <param name="cmd12response">The command 12 response.</param>
		/// <param name="cmd20response">The command 20 response.</param>
		public HARTScanResponseItem(byte address, HartCmd0 cmd0response, HartCmd13 cmd13response, HartCmd12 cmd12response, HartCmd20 cmd20response)
		{
			// No argument is checked for null. The scan document builders read CMD0response and
			// CMD13response for every item, and CMD12response or CMD20response depending on
			// protocol revision.
			this.Address = address;
			this.CMD0response = cmd0response;
			this.CMD13response = cmd13response;
			this.CMD12response = cmd12response;
			this.CMD20response = cmd20response;
		}

		/// <summary>
		/// Gets the slave device address.
		/// </summary>
		public byte Address { get; }

		/// <summary>
		/// Gets the command 0 command response.
		/// </summary>
		public HartCmd0 CMD0response { get; }

		/// <summary>
		/// Gets the command 13 command response.
		/// </summary>
		public HartCmd13 CMD13response { get; }

		/// <summary>
		/// Gets the command 12 command response.
		/// </summary>
		public HartCmd12 CMD12response { get; }

		/// <summary>
		/// Gets the command 20 command response.
		/// </summary>
		public HartCmd20 CMD20response { get; }
	}
}
