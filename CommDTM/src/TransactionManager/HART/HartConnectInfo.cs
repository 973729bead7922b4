using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using CommDTM.Xml.FDTDataTypesSchema;
using CommDTM.Xml.FDTHARTCommunicationSchema;
using GenericBase.BaseClasses;
using GenericBase.Communication;
using HartMaster.Client;

namespace CommDTM.TransactionManager.HART
{
	/// <summary>
	/// Represents a HART connection details and details CommunicationResponse.
	/// </summary>
	public class HartConnectInfo : BaseConnectInfo
	{
		/// <summary>
		/// ConnectResponse details.
		/// </summary>
		private readonly ConnectResponse connectResponse;

		/// <summary>
		/// CommunicationError details.
		/// </summary>
		private CommunicationError communicationError;

		/// <summary>
		/// Gets the known device TAG.
		/// </summary>
		public string Tag
		{
			get
			{
				return this.connectResponse.Tag;
			}
		}

		/// <summary>
		/// Gets the HART Device Short Address.
		/// </summary>
		public byte ShortAddress
		{
			get
			{
				return this.connectResponse.ShortAddress.ShortAddr;
			}
		}

		/// <summary>
		/// Gets or sets the HART Device Long Address or null if long address is not known.
		/// </summary>
		public byte[] LongAddress
		{
			get
			{
				return this.connectResponse.LongAddress?.GetByteArray();
			}

			set
			{
				if (value != null && value.Length != 5)
				{
					throw new ArgumentOutOfRangeException(nameof(value), LongAddress, "Long address must be exactly 5 bytes long.");
				}

				// Byte order is 0 manufacturer, 1 device type, then 2..4 device address. Null
				// clears the long address.
				this.connectResponse.LongAddress = value == null ? null : new LongAddress()
				{
					ManufacturerId = value[0],
					DeviceTypeId = value[1],
					Address1 = value[2],
					Address2 = value[3],
					Address3 = value[4]
				};
			}
		}

		/// <summary>
		/// Gets or sets the preamble count used by commander if it does not know the device or null if there was not specified any preamble number.
		/// </summary>
		public byte? PreambleCount
		{
			get
			{
				// Any stored count outside 2..20 reads as null. For example, 0 or 21 both read as
				// null.
				return ((this.connectResponse.PreambleCount >= 2) && (this.connectResponse.PreambleCount <= 20)) ? this.connectResponse.PreambleCount : (byte?)null;
			}

			set
			{
				// Null or out-of-range values are ignored silently and leave the previous count in
				// place.
				if (value.HasValue && (value >= 2) && (value <= 20))
				{
					this.connectResponse.PreambleCount = value.Value;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the answering device should become primary master or not.
		/// </summary>
		public bool PrimaryMaster
		{
			get
			{
				return this.connectResponse.PrimaryMaster;
			}

			set => this.connectResponse.PrimaryMaster = value;
		}

		/// <summary>
		/// Gets the communication error type or COMMUNICATION_ERROR.NONE (-1) if there was not any communication error.
		/// </summary>
		public COMMUNICATION_ERROR CommunicationError
		{
			get { return this.communicationError == null ? COMMUNICATION_ERROR.NONE : (COMMUNICATION_ERROR)this.communicationError.CommunicationErrorType; }
		}

		/// <summary>
		/// Gets the communication error description or null if not available.
		/// </summary>
		public string ErrorDescription
		{
			get { return this.communicationError == null ? null : this.communicationError.Descriptor; }
		}

		/// <summary>
		/// Gets the communication error code or null if not available.
		/// </summary>
		public byte[] ErrorCode
		{
			get { return this.communicationError == null ? null : this.communicationError.ErrorCode; }
		}

		/// <summary>
		/// Sets the communication error details.
		/// </summary>
		/// <param name="errorType">The error type.</param>
		/// <param name="description">The error description.</param>
		/// <param name="errorCode">The error code.</param>
		public void SetCommunicationError(COMMUNICATION_ERROR errorType, string description = null, byte[] errorCode = null)
		{
			// Passing NONE clears any earlier error, and description and errorCode are ignored.
			if (errorType == COMMUNICATION_ERROR.NONE)
			{
				this.communicationError = null;
				return;
			}

			this.communicationError = new CommunicationError() { CommunicationErrorType = (Enumerations.CommunicationErrors)errorType, Descriptor = description, ErrorCode = errorCode };
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HartConnectInfo"/> class from base <see cref="BaseConnectInfo"/> object created by HART DD Connect method.
		/// </summary>
		/// <param name="info">The connection request info passed to Connect method.</param>
		/// <exception cref="HartMaster.Client.DataValidationException">Connect request being read is not valid.</exception>
		public HartConnectInfo(BaseConnectInfo info)
			: base(info.Callback, info.OriginInvokeId, info.ConnectRequestDoc)
		{
			// A malformed document makes XDocument.Parse throw. The search matches on local name
			// only, so ConnectRequest is found under any namespace or prefix.
			var root = XDocument.Parse(info.ConnectRequestDoc).Root;
			var xConnectRequest = root.Descendants()
				.FirstOrDefault(e => e.Name.LocalName == "ConnectRequest");
			if (xConnectRequest == null)
			{
				throw new InvalidOperationException("No ConnectRequest element found.");
			}

			// Requests in this namespace go through typed deserialization. Any other namespace is
			// read attribute by attribute below.
			if (xConnectRequest.Name.NamespaceName == "x-schema:FDTHARTCommunicationSchema.xml")
			{
				// DD v3.0
				var fdt = Fdt.Deserialize(info.ConnectRequestDoc);
				var request = fdt.ConnectRequest;
				// CommRef must be in GUID string form, or the Guid constructor throws
				// FormatException.
				this.connectResponse = new ConnectResponse()
				{
					CommunicationReference = new System.Guid(this.CommRef),
					ShortAddress = request.ShortAddress,
					LongAddress = request.LongAddress,
					Tag = request.Tag
				};

				return;
			}

			var addressingMode = xConnectRequest.Attribute("addressingMode")?.Value;
			// A missing attribute passes null to byte.Parse, which throws. All five long address
			// bytes must therefore be present and in 0..255, even when addressingMode is
			// shortAddress.
			var shortAddress = byte.Parse(xConnectRequest.Attribute("shortAddress")?.Value, CultureInfo.InvariantCulture);
			var longAddress1 = byte.Parse(xConnectRequest.Attribute("longAddressByte1")?.Value, CultureInfo.InvariantCulture);
			var longAddress2 = byte.Parse(xConnectRequest.Attribute("longAddressByte2")?.Value, CultureInfo.InvariantCulture);
			var longAddress3 = byte.Parse(xConnectRequest.Attribute("longAddressByte3")?.Value, CultureInfo.InvariantCulture);
			var longAddress4 = byte.Parse(xConnectRequest.Attribute("longAddressByte4")?.Value, CultureInfo.InvariantCulture);
			var longAddress5 = byte.Parse(xConnectRequest.Attribute("longAddressByte5")?.Value, CultureInfo.InvariantCulture);
			var tag = xConnectRequest.Attribute("shortTag")?.Value;
			this.connectResponse = new ConnectResponse()
			{
				CommunicationReference = new System.Guid(this.CommRef),
				ShortAddress = new ShortAddress()
				{
					ShortAddr = shortAddress
				},
				Tag = tag
			};

			// The long address is attached only when addressingMode is exactly "longAddress".
			// Otherwise the parsed bytes are dropped.
			if (addressingMode == "longAddress")
			{
				this.connectResponse.LongAddress = new LongAddress()
				{
					ManufacturerId = longAddress1,
					DeviceTypeId = longAddress2,
					Address1 = longAddress3,
					Address2 = longAddress4,
					Address3 = longAddress5
				};
			}
		}

		/// <summary>
		/// Converts this object to ConnectResponse XML string.
		/// </summary>
		/// <returns>ConnectResponse document as string.</returns>
		public string BuildConnectResponseFrame()
		{
			// An error response carries only the error element, so the preamble check below does
			// not apply to it.
			if (this.CommunicationError != COMMUNICATION_ERROR.NONE)
			{
				var fdt = new Fdt()
				{
					CommunicationError = this.communicationError
				};

				return fdt.Serialize();
			}
			else
			{
				// A successful response needs a count in 2..20 to have been set, or to be held by
				// the response.
				if (this.PreambleCount == null)
				{
					throw new DataValidationException("Preamble count must be between 2 and 20.");
				}

				var fdt = new Fdt()
				{
					ConnectResponse = this.connectResponse
				};

				return fdt.Serialize();
			}
		}
	}
}
