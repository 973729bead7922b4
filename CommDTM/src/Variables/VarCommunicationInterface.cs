/*
 * Reads offline object 10 as text and parses it into one of three interface kinds. Enum.Parse here
 * is case-sensitive and throws ArgumentException for any other text.
 */
using GenericBase.BaseClasses;
using GenericBase.BusinessObject;

namespace CommDTM.Variables
{
	internal sealed class VarCommunicationInterface
	{
		internal enum CommunicationInterfaceType
		{
			HARTModem,
			HARTMultiplexerModem,
			HARTExtendedModem
		}

		public static CommunicationInterfaceType GetValue(CWBaseBusinessObject dtmBo)
		{
			string communicationInterfaceType = dtmBo.GetObject(DATASET.OFFLINE, 10).Value.ToString();
			return (CommunicationInterfaceType)System.Enum.Parse(typeof(CommunicationInterfaceType), communicationInterfaceType);
		}
	}
}
