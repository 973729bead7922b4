using System;
using System.Xml;

using GenericBase.Communication;
using GenericBase.BaseClasses.Xml;
using GenericBase.BaseClasses;
using GenericBase.Channel;

namespace GenericBase.Communication
{
    /// <summary>
    /// Summary description for CWMODBUSXMLConverter.
    /// </summary>
    public class CWMODBUSXMLConverter : CWBaseXMLConverter
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CWMODBUSXMLConverter()
        {
        }

        /// <summary>
        /// Get function to return the ModBus Protocol ID. 
        /// </summary>
        /// <returns>String with protocol ID</returns>
        public override string ProtocolId()
        {
            // Fixed protocol identifier string returned to the frame application for this
            // converter; it is not derived from any other value in this class.
            return "700EDD89-FA39-4417-8EAD-EF92B28CE192";
        }

        /// <summary>
        /// Build a connect request message for the generic dtm layer
        /// </summary>
        /// <returns>The ConnectRequest XML document</returns>
        public override string ConnectRequest()
        {
            string sXMLReq;

            // The bus address is written with Convert.ToString, so BusAddress 5 gives
            // modbusAddress="5". The tag attribute is a fixed run of spaces.
            sXMLReq = "<?xml version=\"1.0\"?>" +
                       "<FDT xmlns=\"x-schema:FDTModBusCommunicationSchema.xml\"" +
                       " xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                       "<ConnectRequest fdt:tag=\"        \">" +
                       "<ModbusAddress modbusAddress=\"" + Convert.ToString(this.CommModule.BusAddress) + "\"/>" +
                       "</ConnectRequest>" +
                       "</FDT>";

            return sXMLReq;
        }

	    /// <summary>
	    /// Converting Connect Response from Base XML to appplication specific XML
	    /// </summary>
	    /// <param name="bResult">true, if response otherwise false</param>
	    /// <param name="CInfo">Connection information</param>
	    /// <returns>XML Conversion</returns>
	    public override string ConvertConnectResponse( bool bResult, BaseConnectInfo CInfo) {
            string sResponse;

	        // XML Document succesfully created
	        if (bResult) {
		        // On success the reference from CInfo is put into the communicationReference
		        // attribute without escaping. It must not contain quotes, ampersands or angle
		        // brackets, or the document is no longer well-formed.
		        sResponse =
		            "<?xml version=\"1.0\"?>\r\n" +
		            "<FDT xmlns=\"x-schema:FDTModBusCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\r\n";

		        sResponse +=
                    "<ConnectResponse fdt:tag=\"\" " +
		            "communicationReference=\"" + CInfo.CommRef + "\">";

		        sResponse +=
		                "</ConnectResponse>";
		        sResponse +=
		                "</FDT>";

	        } else {

		        // Every failure is reported as noConnection, and no ConnectResponse element is
		        // sent in that case.
		        sResponse =
		            "<?xml version=\"1.0\"?>\r\n" +
			        "<FDT xmlns=\"x-schema:FDTModBusCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\r\n";

		        sResponse +=
		            "<fdt:CommunicationError communicationError=\"noConnection\" tag=\"\"/>";
		        sResponse +=
		            "</FDT>";

	        }

	        return ( sResponse);

        }


        /// <summary>
        /// Convert a DisconnectResponse into a more general response
        /// </summary>
        /// <param name="bResult"></param>
        /// <param name="CInfo"></param>
        /// <returns></returns>
        public override string ConvertDisconnectResponse(bool bResult, BaseConnectInfo CInfo)
        {
            string sResponse;

            if (bResult)
            {
                // The response element has no communicationReference attribute, unlike the connect
                // response.
                sResponse =
                    "<?xml version=\"1.0\"?>\r\n" +
                    "<FDT xmlns=\"x-schema:FDTModBusCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\r\n";

                sResponse +=
                    "<DisconnectResponse fdt:tag=\"\">";

                sResponse +=
                    "</DisconnectResponse>";
                sResponse +=
                    "</FDT>";

            }
            else  
            {
                // A failed disconnect is reported with the same noConnection error as a failed
                // connect.
                sResponse =
                    "<?xml version=\"1.0\"?>\r\n" +
                    "<FDT xmlns=\"x-schema:FDTModBusCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\r\n";

                sResponse +=
                    "<fdt:CommunicationError communicationError=\"noConnection\" tag=\"\"/>";
                sResponse +=
                    "</FDT>";
            }

            return (sResponse);
        }

        /// <summary>
        /// Gets a String with a valid Disconnect Request
        /// </summary>
        /// <returns></returns>
        public override string DisconnectRequest()
        {
            string sXMLReq;

            // The reference comes from the communication module, not from a transaction context.
            sXMLReq = "<?xml version=\"1.0\"?>" +
                       "<FDT xmlns=\"x-schema:FDTModBusCommunicationSchema.xml\"" +
                       " xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                       "<DisconnectRequest communicationReference=\"" + this.CommModule.CommunicationReference + "\"/>" +
                       "</FDT>";

            return sXMLReq;
        }

        /// <summary>
        /// <para>
        /// This function converts a transaction request, i.e. a command, into an appropriate 
        /// XML document based on the received command or data exchange request.
        /// The data of the requests were also unmarhsled to set the specifi information 
        /// within the base transaction info. Outgoing requests will be send by the communication 
        /// layer to the device. The received data information will also be stored within the
        /// channel information.
        /// </para>
        /// <para>
        /// For FDT 1.2 compatibility the error code, exception code and data response 
        /// is initialized within the unmarshaling function
        /// </para>
        /// </summary>
        /// <param name="TInfo">The transaction information, the context in terms of the model</param>
        /// <returns>true, if request is valid otherwise false</returns>
        public override bool ConvertTransactionRequest(BaseTransactionInfo TInfo) {
            // Always returns true. Failures show up only as exceptions from the cast or the frame
            // builders.
            bool bResult = true;

            // A document is built only for a transaction that has no prepared request document;
            // one passed in with a document keeps it. The cast needs a ModBusTransactionInfo and
            // throws InvalidCastException for any other transaction type that has an empty
            // request.
            if (TInfo.FieldbusFrameRequest.Length == 0) {
			    ModBusTransactionInfo MTInfo = (ModBusTransactionInfo)TInfo;

			    // Diagnostic frames carry the sub function and MEI frames carry the MEI type.
			    // Every other command carries a register start and quantity.
			    switch (MTInfo.ModbusCommandType) {
			    case MODBUS_COMMAND.DIAGNOSTIC:
				    // Request frames take the module's communication reference. Responses built
				    // later use the transaction's context reference instead.
				    MTInfo.FieldbusFrameRequest = BuildModBusTransactionDiagnosticFrame(MTInfo.ModbusCommandType, true, MTInfo.ModbusAddress, 
												    MTInfo.SubFunction, MTInfo.DataRequest,  
												    MTInfo.ModbusErrorCode, MTInfo.ModbusExceptionCode, 
                                                    this.CommModule.CommunicationReference);
				    break;
			    case MODBUS_COMMAND.ENCAPSULATED_INTERFACE_TRANSPORT:
				    MTInfo.FieldbusFrameRequest = BuildModBusTransactionMEIFrame(MTInfo.ModbusCommandType, true, MTInfo.ModbusAddress, 
												    MTInfo.MEIType, MTInfo.DataRequest,  
												    MTInfo.ModbusErrorCode, MTInfo.ModbusExceptionCode,
                                                    this.CommModule.CommunicationReference);
				    break;
			    default:
				    MTInfo.FieldbusFrameRequest = BuildModBusTransactionFrame(MTInfo.ModbusCommandType, true, MTInfo.ModbusAddress, 
												    MTInfo.StartingAddress, MTInfo.Quantity, MTInfo.DataRequest,  
												    MTInfo.ModbusErrorCode, MTInfo.ModbusExceptionCode, 
                                                    this.CommModule.CommunicationReference);
				    break;
			    }
            }

		    return( bResult);
        }

        /// <summary>
        /// <para>
        /// This function converts a FDT response into a transaction request or command
        /// The transaction part of the classes are also initialized. The response could be a wait
        /// response as well:
        /// https://wiki.fdtassociation.org/Clause_19.28_ModBus_Encapsulated_Interface#Instantiating_the_communication_stack_and_connecting_to_a_Master
        /// </para>
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="invokeId"></param>
        /// <param name="strXMLDoc"></param>
        /// <returns></returns>
        public override BaseTransactionInfo ConvertTransactionRequest(CWChannel channel, string invokeId, string strXMLDoc) {
            // Returns null when the document holds none of the request elements checked below, so
            // callers must test for null.
            ModBusTransactionInfo TInfo = null;

            // Select one of the possible transaction requests
            string sRequestNodeName = "";
            MODBUS_COMMAND modCommand = MODBUS_COMMAND.UNDEFINED;

            XmlSeeker XMLSeeker = new XmlSeeker(strXMLDoc);

            // The elements are checked in this order and the first match wins. A document carrying
            // two request elements is treated as the earlier type.
            if (XMLSeeker.SelectSingleNode("//x:FDT/x:ReadHoldingRegisterRequest") != null) {
                modCommand = MODBUS_COMMAND.READ_HOLDING_REGISTER;
                sRequestNodeName = "x:ReadHoldingRegisterRequest";
            } else if (XMLSeeker.SelectSingleNode("//x:FDT/x:ReadInputRegisterRequest") != null) {
                modCommand = MODBUS_COMMAND.READ_INPUT_REGISTER;
                sRequestNodeName = "x:ReadInputRegisterRequest";
            } else if (XMLSeeker.SelectSingleNode("//x:FDT/x:WriteSingleRegisterRequest") != null) {
                modCommand = MODBUS_COMMAND.WRITE_SINGLE_REGISTER;
                sRequestNodeName = "x:WriteSingleRegisterRequest";
            } else if (XMLSeeker.SelectSingleNode("//x:FDT/x:WriteMultipleRegisterRequest") != null) {
                modCommand = MODBUS_COMMAND.WRITE_MULTIPLE_REGISTER;
                sRequestNodeName = "x:WriteMultipleRegisterRequest";
            } else if (XMLSeeker.SelectSingleNode("//x:FDT/x:EncapsulatedInterfaceTransportRequest") != null) {
                modCommand = MODBUS_COMMAND.ENCAPSULATED_INTERFACE_TRANSPORT;
                sRequestNodeName = "x:EncapsulatedInterfaceTransportRequest";
            } else if (XMLSeeker.SelectSingleNode("//x:FDT/x:UserDefinedRequest") != null) {
                modCommand = MODBUS_COMMAND.USER_DEFINED;
                sRequestNodeName = "x:UserDefinedRequest";
            }

            if (modCommand != MODBUS_COMMAND.UNDEFINED) {
                string communicationReference = "";

                // Every attribute below is optional, and a missing one keeps its default. An
                // absent communication reference becomes the empty string, and absent numbers
                // become zero.
                XmlNode XmlNode = XMLSeeker.SelectSingleNode("//x:FDT/" + sRequestNodeName + "/@communicationReference");
                if (XmlNode != null) {
                    communicationReference = XmlNode.InnerXml;
                }

                // Common information
                byte modbusAddress = 0;
                XmlNode = XMLSeeker.SelectSingleNode("//x:FDT/" + sRequestNodeName + "/@modbusAddress");
                if (XmlNode != null) {
                    // Parsed as decimal. Text that is not a number throws FormatException, and
                    // values outside 0 to 255 throw OverflowException; neither is caught in this
                    // method.
                    modbusAddress = Convert.ToByte(XmlNode.InnerXml, 10);
                }

                ushort registerStart = 0;
                XmlNode = XMLSeeker.SelectSingleNode("//x:FDT/" + sRequestNodeName + "/@modbusRegisterStart");
                if (XmlNode != null) {
                    // Parsed as decimal. Values outside 0 to 65535 throw OverflowException, which
                    // is not caught here.
                    registerStart = Convert.ToUInt16(XmlNode.InnerXml, 10);
                }

                ushort registerQuantity = 0;
                XmlNode = XMLSeeker.SelectSingleNode("//x:FDT/" + sRequestNodeName + "/@modbusRegisterQuantity");
                if (XmlNode != null) {
                    // Same range rule as the start register: 0 to 65535, decimal only.
                    registerQuantity = Convert.ToUInt16(XmlNode.InnerXml, 10);
                }

                // Client request
                byte[] dataRequest = null;
                XmlNode = XMLSeeker.SelectSingleNode("//x:FDT/" + sRequestNodeName + "/fdt:CommunicationData/@byteArray");
                if (XmlNode != null) {
                    // Stays null when no CommunicationData is present. The frame builders then
                    // write an empty byteArray attribute.
                    dataRequest = BaseFunctions.ConvertStringToByteArray(XmlNode.InnerXml);
                }

                // Client error code
                ushort nErrorCode = 0;
                XmlNode = XMLSeeker.SelectSingleNode("//x:FDT/" + sRequestNodeName + "/x:CommunicationError/@errorCode");
                if (XmlNode != null) {
                    // Read from an unprefixed CommunicationError child, the same form the frame
                    // builders write.
                    nErrorCode = XmlConvert.ToUInt16(XmlNode.InnerXml);
                }

                // Client exception code
                byte byExceptionCode = 0;
                XmlNode = XMLSeeker.SelectSingleNode("//x:FDT/" + sRequestNodeName + "/x:CommunicationError/@exceptionCode");
                if (XmlNode != null) {
                    // Parsed as a byte even though the transaction stores a uint, so values above
                    // 255 throw here.
                    byExceptionCode = XmlConvert.ToByte(XmlNode.InnerXml);
                }

                // Encapsulated Interface Transport
                byte modbusMeiType = 0;
                // Read for every request type but used only for encapsulated interface transport.
                // Likewise, the sub function below is used only for diagnostics.
                XmlNode = XMLSeeker.SelectSingleNode("//x:FDT/" + sRequestNodeName + "/@modbusMEIType");
                if (XmlNode != null) {
                    modbusMeiType = Convert.ToByte(XmlNode.InnerXml, 10);
                }

                // Diagnostic
                ushort subFunction = 0;
                XmlNode = XMLSeeker.SelectSingleNode("//x:FDT/" + sRequestNodeName + "/@modbusSubFunction");
                if (XmlNode != null) {
                    subFunction = Convert.ToUInt16(XmlNode.InnerXml, 10);
                }

                // Build the transaction
                switch (modCommand) {
                // Each constructor resets the error and exception codes to zero. That is why the
                // parsed codes are copied in only after this switch.
                case MODBUS_COMMAND.DIAGNOSTIC:
                    TInfo = new ModBusTransactionInfo(channel, modbusAddress, subFunction, dataRequest,
                                                        new BaseContextInfo(invokeId, communicationReference));
                    break;
                case MODBUS_COMMAND.ENCAPSULATED_INTERFACE_TRANSPORT:
                    TInfo = new ModBusTransactionInfo(channel, modbusAddress, modbusMeiType, dataRequest,
                                                        new BaseContextInfo(invokeId, communicationReference));
                    break;
                default:
                    TInfo = new ModBusTransactionInfo(channel, modCommand, modbusAddress, registerStart,
                                                        registerQuantity, dataRequest,
                                                        new BaseContextInfo(invokeId, communicationReference));
                    break;
	            }

                // Fill in the corresponding information
                TInfo.ModbusErrorCode = nErrorCode;
                TInfo.ModbusExceptionCode = byExceptionCode;
            }

            return TInfo;
        }
        /// <summary>
        /// <para>
        /// This function converts a transaction response into a Base XML response document.
        /// This document could be a FDT wait response as well
        /// </para>
        /// </summary>
        /// <param name="TInfo">The transaction information in terms of the generic model</param>
        /// <returns>true, if request is valid otherwise false</returns>
        public override bool ConvertTransactionResponse( BaseTransactionInfo TInfo) {
	        // Always returns true. Failures show up only as exceptions from the cast or the frame
	        // builders.
	        bool    bResult = true;

            if (TInfo.FieldbusFrameResponse.Length == 0) {
			    ModBusTransactionInfo MTInfo = (ModBusTransactionInfo)TInfo;

			    // The response frames use the transaction's context reference, so they carry the
			    // reference of the request they answer.
			    switch (MTInfo.ModbusCommandType) {
			    case MODBUS_COMMAND.DIAGNOSTIC:
				    MTInfo.FieldbusFrameResponse = BuildModBusTransactionDiagnosticFrame( MTInfo.ModbusCommandType, 
																		    false,
																		    MTInfo.ModbusAddress,
																		    MTInfo.SubFunction,
																		    MTInfo.DataResponse,
																		    MTInfo.ModbusErrorCode,
																		    MTInfo.ModbusExceptionCode,
																            MTInfo.ContextInfo.CommRef);
				    break;
			    case MODBUS_COMMAND.ENCAPSULATED_INTERFACE_TRANSPORT:
				    MTInfo.FieldbusFrameResponse = BuildModBusTransactionMEIFrame( MTInfo.ModbusCommandType, 
																		    false,
																		    MTInfo.ModbusAddress,
																		    MTInfo.MEIType,
																		    MTInfo.DataResponse,
																		    MTInfo.ModbusErrorCode,
																		    MTInfo.ModbusExceptionCode,
																            MTInfo.ContextInfo.CommRef);
				    break;
			    default:
				    MTInfo.FieldbusFrameResponse = BuildModBusTransactionFrame( MTInfo.ModbusCommandType, 
																    false,
																    MTInfo.ModbusAddress,
																    MTInfo.StartingAddress,
																    MTInfo.Quantity,
																    MTInfo.DataResponse,
																    MTInfo.ModbusErrorCode,
																    MTInfo.ModbusExceptionCode,
                                                                    MTInfo.ContextInfo.CommRef);
				    break;
			    }

            }

	        return( bResult);

        }

        /// <summary>
        /// <para>
        /// This function converts a general error transaction response into a Base XML 
        /// response document. This document could be a FDT communcationr error response.
        /// </para>
        /// </summary>
        /// <param name="TInfo">The transaction information in terms of the generic model</param>
        /// <param name="error">The communication error type</param>
        /// <returns>true, if request is valid otherwise false</returns>
        public override bool ConvertFailedTransactionResponse( BaseTransactionInfo TInfo, COMMUNICATION_ERROR error) {
	        bool    bResult = true;
	
	        // Replaces any response document already set on the transaction; the request document
	        // is not touched.
	        TInfo.FieldbusFrameResponse = 
				"<?xml version=\"1.0\"?>" + 
				"<FDT xmlns=\"x-schema:FDTModBusCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" + 
					GetCommErrorTag(error, "", "", "") + 
				"</FDT>";		

	        return( bResult);
        }

        /// <summary>
        /// <para>
        /// This function is used to distribute incomming asynchorn transaction responses within
        /// the generic dtm layer. These responses have to distributed to the different dialogues and are 
        /// thread safed readed by the correct component
        /// </para>
        /// </summary>
        /// <param name="TBaseInfo">The transaction information in terms of the generic model</param>
        /// <returns>true, if request is valid otherwise false</returns>
	    public override bool ConvertIFdtCommunicationEvent_OnTransactionResponse(BaseTransactionInfo TBaseInfo) {
		    // Stays false only when reading the response document throws. A response without data
		    // or error attributes still returns true.
		    bool    bResult = false;
		    ModBusTransactionInfo TInfo = (ModBusTransactionInfo)TBaseInfo;

            // The element name follows the command: READ_HOLDING_REGISTER gives
            // "x:ReadHoldingRegisterResponse". A command with no name fragment gives "x:Response".
            string sResponseNodeName = "x:" + GetCommandTypeFragment(TInfo.ModbusCommandType) + "Response";

		    try {

                XmlSeeker XMLSeeker = new XmlSeeker(TInfo.FieldbusFrameResponse);

			    // Get the ModBus Data
			    XmlNode xmlNode = XMLSeeker.SelectSingleNode("//x:FDT/" + sResponseNodeName + "/fdt:CommunicationData/@byteArray");
			    if (xmlNode != null) {
                    // DataResponse is left unchanged when the response has no CommunicationData
                    // element.
                    TInfo.DataResponse = BaseFunctions.ConvertStringToByteArray(xmlNode.InnerText);
                }

			    // Get the ModBus Error Code
			    xmlNode = XMLSeeker.SelectSingleNode("//x:FDT/" + sResponseNodeName + "/x:CommunicationError/@errorCode");
			    if (xmlNode != null) {
                    TInfo.ModbusErrorCode = XmlConvert.ToUInt16(xmlNode.InnerXml);
			    }

			    // Get the ModBus Exception Code
			    xmlNode = XMLSeeker.SelectSingleNode("//x:FDT/" + sResponseNodeName + "/x:CommunicationError/@exceptionCode");
			    if (xmlNode != null) {
                    TInfo.ModbusExceptionCode = XmlConvert.ToByte(xmlNode.InnerXml);
			    }

			    bResult = true;
		    } catch (Exception exc) {
			    // The exception is discarded, so the false result is the only sign of failure.
			    // Fields assigned before the failure keep their new values.
			    exc.ToString();
		    }

		    return( bResult);
	    }

        /// <summary>
        /// Decode the communcationReference value in a transaction response string
        /// </summary>
        /// <param name="strXMLTransactionDoc"></param>
        /// <returns></returns>
        public override string GetCommRefInTransaction(string strXMLTransactionDoc)
        {
            // Only a DataExchangeRequest element is searched. The empty string is returned when
            // that element or its attribute is absent.
            string sCommRef = "";

            XmlSeeker XMLSeeker = new XmlSeeker(strXMLTransactionDoc);

            // Parse for a candidate transction response
            XmlNode xmlNode = XMLSeeker.SelectSingleNode("//x:FDT/x:DataExchangeRequest/@communicationReference");
            if (xmlNode != null)
            {
                sCommRef = xmlNode.InnerXml;
            }

            return sCommRef;
        }

        /// <summary>
        /// Build the ModBus transaction frame
        /// </summary>
        /// <param name="modCommandType"></param>
        /// <param name="bIsRequestFrame"></param>
        /// <param name="modAddress"></param>
        /// <param name="modRegister"></param>
        /// <param name="modRegisterQuantity"></param>
        /// <param name="data"></param>
        /// <param name="errorCode"></param>
        /// <param name="exceptionCode"></param>
        /// <param name="communicationReference"></param>
        /// <returns></returns>
	    public string BuildModBusTransactionFrame(MODBUS_COMMAND modCommandType, bool bIsRequestFrame, byte modAddress, ushort modRegister, 
											    ushort modRegisterQuantity, byte[] data, ushort errorCode, uint exceptionCode, string communicationReference) {
		    // Builds a <NameRequest> or <NameResponse> element with every number written in
		    // decimal. A WRITE_SINGLE_REGISTER request with address 17, start 100 and quantity 1
		    // gives <WriteSingleRegisterRequest communicationReference="..." modbusAddress="17"
		    // modbusRegisterStart="100" modbusRegisterQuantity="1">.
		    string s;

		    // Create the protocol specific XML command frame

		    s =   "<?xml version=\"1.0\"?>";
		    s += "<FDT xmlns=\"x-schema:FDTModBusCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";

            if (bIsRequestFrame) {
                s = s + "<" + GetCommandTypeFragment(modCommandType) + "Request ";
            } else {
                s = s + "<" + GetCommandTypeFragment(modCommandType) + "Response ";
            }
		    // The reference is inserted without escaping. It must not contain quotes, ampersands
		    // or angle brackets, or the document is no longer well-formed.
		    s = s + "communicationReference=\"" + communicationReference + "\" ";

		    // Modbus specific information
		    s = s + "modbusAddress=\"" + Convert.ToString(modAddress) + "\" ";

		    s = s + "modbusRegisterStart=\"" + Convert.ToString(modRegister) + "\" ";

		    s = s + "modbusRegisterQuantity=\"" + Convert.ToString(modRegisterQuantity) + "\">";

		    // A nonzero error code takes precedence: the data is left out and the exception code
		    // is written beside it. Zero means no error. CommunicationError stays in the default
		    // namespace while CommunicationData takes the fdt prefix, matching the x: and fdt:
		    // paths used when these documents are read back.
		    if (errorCode != 0) {
			    // Error case
                s = s + "<CommunicationError errorCode=\"" + XmlConvert.ToString(errorCode) + "\" ";
                s = s + "exceptionCode=\"" + XmlConvert.ToString(exceptionCode) + "\" />";
		    } else if (data != null) {
			    // Data bytes
                s = s + "<fdt:CommunicationData byteArray=\"" + BaseFunctions.ConvertByteArrayToString(data) + "\"/>";
		    } else  {
 			    // Empty data bytes
			    s += "<fdt:CommunicationData byteArray=\"\"/>";
		    }

            // The closing tag must repeat the name chosen for the opening tag, so both use the
            // same flag and fragment.
            if (bIsRequestFrame) {
                s = s + "</" + GetCommandTypeFragment(modCommandType) + "Request>";
            } else {
                s = s + "</" + GetCommandTypeFragment(modCommandType) + "Response>";
            }
		    s += "</FDT>";

		    return( s);
        }

        /// <summary>
        /// Build the ModBus diagnostic transaction frame
        /// </summary>
        /// <param name="modCommandType"></param>
        /// <param name="bIsRequestFrame"></param>
        /// <param name="modAddress"></param>
        /// <param name="subFunction"></param>
        /// <param name="data"></param>
        /// <param name="errorCode"></param>
        /// <param name="exceptionCode"></param>
        /// <param name="communicationReference"></param>
        /// <returns></returns>
        public string BuildModBusTransactionDiagnosticFrame(MODBUS_COMMAND modCommandType, bool bIsRequestFrame, byte modAddress, ushort subFunction,
											byte[] data, ushort errorCode, uint exceptionCode, string communicationReference) {
		    // Same layout as the register frame, but it carries modbusSubFunction instead of a
		    // start and quantity. The error-over-data rule and the unescaped reference apply here
		    // too.
		    string s;

		    // Create the protocol specific XML command frame

		    s =   "<?xml version=\"1.0\"?>";
		    s += "<FDT xmlns=\"x-schema:FDTModBusCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";

            if (bIsRequestFrame) {
                s = s + "<" + GetCommandTypeFragment(modCommandType) + "Request ";
            } else {
                s = s + "<" + GetCommandTypeFragment(modCommandType) + "Response ";
            }
		    s = s + "communicationReference=\"" + communicationReference + "\" ";

		    // Diagnostic specific information
		    s = s + "modbusAddress=\"" + Convert.ToString(modAddress) + "\" ";
		    s = s + "modbusSubFunction=\"" + Convert.ToString(subFunction) + "\" ";
		    s += ">";

		    if (errorCode != 0) {
			    // Error case
			    s = s + "<CommunicationError errorCode=\"" + XmlConvert.ToString(errorCode) + "\" ";
			    s = s + "exceptionCode=\"" + XmlConvert.ToString(exceptionCode) + "\" />";
		    } else if (data != null) {
			    // Data bytes
			    s = s + "<fdt:CommunicationData byteArray=\"" + BaseFunctions.ConvertByteArrayToString(data) + "\"/>";
		    } else  {
 			    // Empty data bytes
			    s += "<fdt:CommunicationData byteArray=\"\"/>";
		    }

            if (bIsRequestFrame) {
                s = s + "</" + GetCommandTypeFragment(modCommandType) + "Request>";
            } else {
                s = s + "</" + GetCommandTypeFragment(modCommandType) + "Response>";
            }
		    s += "</FDT>";

		    return( s);
        }

        /// <summary>
        /// Build the ModBus encapsulated interface transport frame
        /// </summary>
        /// <param name="modCommandType"></param>
        /// <param name="bIsRequestFrame"></param>
        /// <param name="modAddress"></param>
        /// <param name="modMEIType"></param>
        /// <param name="data"></param>
        /// <param name="errorCode"></param>
        /// <param name="exceptionCode"></param>
        /// <param name="communicationReference"></param>
        /// <returns></returns>
        public string BuildModBusTransactionMEIFrame(MODBUS_COMMAND modCommandType, bool bIsRequestFrame, byte modAddress, byte modMEIType,
											byte[] data, ushort errorCode, uint exceptionCode, string communicationReference) {
		    // Same layout as the register frame, but it carries modbusMEIType instead of a start
		    // and quantity. The error-over-data rule and the unescaped reference apply here too.
		    string s;

		    // Create the protocol specific XML command frame

		    s =   "<?xml version=\"1.0\"?>";
		    s += "<FDT xmlns=\"x-schema:FDTModBusCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";

            if (bIsRequestFrame) {
                s = s + "<" + GetCommandTypeFragment(modCommandType) + "Request ";
            } else {
                s = s + "<" + GetCommandTypeFragment(modCommandType) + "Response ";
            }
		    s = s + "communicationReference=\"" + communicationReference + "\" ";

		    // MEI specific information
		    s = s + "modbusAddress=\"" + Convert.ToString(modAddress) + "\" ";
		    s = s + "modbusMEIType=\"" + Convert.ToString(modMEIType) + "\" ";
		    s += ">";

		    if (errorCode != 0) {
			    // Error case
			    s = s + "<CommunicationError errorCode=\"" + XmlConvert.ToString(errorCode) + "\" ";
			    s = s + "exceptionCode=\"" + XmlConvert.ToString(exceptionCode) + "\" />";
		    } else if (data != null) {
			    // Data bytes
			    s = s + "<fdt:CommunicationData byteArray=\"" + BaseFunctions.ConvertByteArrayToString(data) + "\"/>";
		    } else  {
 			    // Empty data bytes
			    s += "<fdt:CommunicationData byteArray=\"\"/>";
		    }

            if (bIsRequestFrame) {
                s = s + "</" + GetCommandTypeFragment(modCommandType) + "Request>";
            } else {
                s = s + "</" + GetCommandTypeFragment(modCommandType) + "Response>";
            }
		    s += "</FDT>";

		    return( s);
        }

        /// <summary>
        /// Build the Modbus abort frame
        /// </summary>
        /// <param name="sCommRef"></param>
        /// <returns></returns>
        public string BuildModbusAbortFrame(string sCommRef)
        {
            // The reference is inserted unescaped, so the same character limits as in the
            // transaction frames apply.
            return "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:FDTModBusCommunicationSchema.xml\"" +
                " xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                "<Abort " + "communicationReference=\"" + sCommRef + "\" >" +
                "</Abort>" +
                "</FDT>";
        }

        /// <summary>
        /// Returns the command type fragment within the transaction document 
        /// </summary>
        /// <param name="command">The modbus command to be tested</param>
        /// <returns>The command type for the specific modbus command</returns>
        private string GetCommandTypeFragment(MODBUS_COMMAND command) {
            // Starts as null; += on a null string yields just the appended text. Commands not
            // listed, such as UNDEFINED, return null, which concatenation turns into an element
            // named only "Request" or "Response".
            string s = null;

		    switch(command) {
		    case MODBUS_COMMAND.READ_HOLDING_REGISTER:
                s += "ReadHoldingRegister";
			    break;
		    case MODBUS_COMMAND.READ_INPUT_REGISTER:
                s += "ReadInputRegister";
			    break;
		    case MODBUS_COMMAND.WRITE_SINGLE_REGISTER:
                s += "WriteSingleRegister";
			    break;
		    case MODBUS_COMMAND.WRITE_MULTIPLE_REGISTER:
                s += "WriteMultipleRegister";
			    break;
		    case MODBUS_COMMAND.READ_EXCEPTION_STATUS:
                s += "ReadExceptionStatus";
			    break;
		    case MODBUS_COMMAND.READ_DEVICE_IDENTIFICATION:
                s += "ReadDeviceIdentification";
			    break;
		    case MODBUS_COMMAND.DIAGNOSTIC:
                s += "Diagnostic";
			    break;
		    case MODBUS_COMMAND.ENCAPSULATED_INTERFACE_TRANSPORT:
                s += "EncapsulatedInterfaceTransport";
			    break;
		    case MODBUS_COMMAND.USER_DEFINED:
                s += "UserDefined";
			    break;
            }

	        return( s);
        }
    }
}
