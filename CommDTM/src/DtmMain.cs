/*
 * Implements the COM-visible HART communication DTM that a frame application creates and queries.
 * The constructor builds the shared components in order: the communication object, the business
 * object, the SDK manager, and then the label module, which is found through the SDK manager. The
 * frame then calls the overrides for channels, parameters, functions, type information and
 * documentation. Each override reads its data from BOModule, which is cast to DtmBo or BaseBo.
 * Most overrides trace entry and exit and catch exceptions, reporting failure through their return
 * value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CommDTM.DeviceDescription;
using CommDTM.Helpers;
using CommDTM.Variables;
using CustomSDKManagement.Management;
using FdtBase.BusinessObject;
using FdtBase.Dtm;
using FdtBase.General;
using Jigfdt.Fdt100;
using GenericBase.BaseClasses;
using GenericBase.Channel;
using GenericBase.Communication;
using GenericBase.BusinessObject;
using GenericBase.FdtStateMachine;
using GenericBase.Tracer;
using ParameterInfo = GenericBase.BaseClasses.ParameterInfo;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Windows.Forms;

namespace CommDTM
{
	/// <summary>
	/// FDT interface DtmMain.
	/// </summary>
	[ComVisible(true)]
    [Guid("DCF7B102-9155-41B6-9D4B-AAFEA71F06D4")]
    [ProgId("LORVINOR.HART.CommDTM.DtmMain")]
    public class DtmMain : FdtBase.Dtm.CommDTM
    {
        /// <summary>
        /// Supplies the company, version and date strings reused by CalculateParameters and
        /// HandleIDtmInformation_GetInformation.
        /// </summary>
        private readonly DtmInfo dtmInfo;

        #region Com registration methods

	    /// <summary>
	    /// Called by COM registration; it passes the same two identifiers as UnregisterClass, so
	    /// the two calls stay mirror images.
	    /// </summary>
	    [ComRegisterFunction]
		public static void RegisterClass(string key)
		{
            DTMStaticHelpers.RegisterAll("DCF7B102-9155-41B6-9D4B-AAFEA71F06D4", "{036D1490-387B-11D4-86E1-00E0987270B9}");
		}

        [ComUnregisterFunction]
        private static void UnregisterClass(string key)
        {
            DTMStaticHelpers.UnregisterAll("DCF7B102-9155-41B6-9D4B-AAFEA71F06D4", "{036D1490-387B-11D4-86E1-00E0987270B9}");
        }

        #endregion

        /// <summary>
		/// DtmMain's constructor
		/// </summary>
		public DtmMain()
		{
			// Any exception here is only traced, so construction still succeeds and later steps
			// after the failing one are skipped.
			try
			{
				Tracer.TraceIn();
				
				Configuration.ExportMode = EXPORT.ALL;
	
				// The business object gets a callback that forwards its error texts to the frame
				// as error message events.
				if (!InitializeComponents(new DtmComm(), new DtmBo(DtmDataPath, message =>
				    {
				        Events.OnErrorMessage(message);
				    })))
				{
					Events.OnErrorMessage("Environment could not be initialized!");
				}

                //module info
				dtmInfo = new DtmInfo();

                //register SDKManager module
                Components.AddComponent("SDKManager", new CustomSDKManager());

			    //load LabelModule
                LoadLabelModule(Components);
				
				Tracer.TraceOut();
			}
			catch (Exception e)
			{
				Tracer.Exception(TRACE_MODULE.DTM1, e);
			}
		}

        /// <summary>
        /// Finds the SDK manager by the name "SDKManager", so the constructor must register it
        /// before calling this; otherwise the lookup is null and the "not available" message is
        /// shown.
        /// </summary>
        private static void LoadLabelModule(ComponentManager componentmanager)
        {
            //load label module
            bool bSuccess = false;
            String sInfo = String.Empty;
            // Module.GenericLabel.dll is expected in the same directory as the calling assembly.
            string sDll = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            try
            {
                ICompModuleProvider2 icmp = componentmanager.GetComponent("SDKManager") as ICompModuleProvider2;
                if (icmp != null)
                {
                    Type t = Assembly.LoadFrom(Path.Combine(sDll, "Module.GenericLabel.dll")).GetType("Module.GenericLabel.LabelModuleBase");

                    if (t != null)
                    {
                        // StartModule decides success; if it returns false without an exception,
                        // sInfo stays empty and no message box appears.
                        bSuccess = icmp.StartModule("LabelModule", t, String.Empty, 0);
                    }
                    else
                    {
                        sInfo = "Type LabelModuleBase not found";
                    }
                }
                else
                {
                    sInfo = "ICompModuleProvider not available";
                }
            }
            catch (Exception e) { sInfo = e.Message; }

            // A box is shown only when a reason was recorded, that is a missing provider, a
            // missing type or an exception text.
            if (!bSuccess && !String.IsNullOrEmpty(sInfo))
            {
                MessageBox.Show("Error loading LabelModule. Error: " + sInfo);
            }
        }

        /// <summary>
        /// Looks up a localized text using the enum member's name as the key, and returns
        /// defaultValue when the lookup falls back.
        /// </summary>
        private string DianavLoc(DianavLocID locID, string defaultValue)
        {
            return ((BaseBo)BOModule).GetLangString(locID.ToString(), defaultValue);
        }
        
		/// <summary>
		/// Create channels
		/// </summary>
		/// <returns>Overall result</returns>
        protected override bool InitializeChannels(string deviceName)
		{
			bool bResult = false;
			try
			{
				Tracer.TraceIn();
				
				// Creates exactly one channel, named "Channel", that accepts every HART bus
				// category, passed as GUID strings.
				ChannelName = "Channel";

				FdtBase.DeviceDescription.DeviceDescriptor deviceDescriptor = ((DtmBo)BOModule).DeviceDescriptorList.GetDescriptionByName(DtmDeviceName);
				AddChannel(new DtmChannel(ChannelName, this, CommModule, BOModule, BusCategories.Hart.Select(item => item.Id.ToString()).ToArray()));

	            // True is returned whenever AddChannel did not throw; deviceName and the fetched
	            // descriptor do not change the result.
	            bResult = true;

				Tracer.TraceOut();
			}
			catch (Exception e)
			{
				Tracer.Exception(TRACE_MODULE.DTM1, e);
			}

			return bResult;
		}

		/// <summary>
		/// ChannelName property
		/// </summary>
        public string ChannelName { get; private set; } = string.Empty;

		/// <summary>
		/// CalculateParameters
		/// </summary>
		/// <param name="ParameterInfo">ParameterInfo to fill with data</param>
		/// <returns>Overall result</returns>
        protected override bool CalculateParameters(ref ParameterInfo ParameterInfo)
        {
            bool bResult = false;
            try
            {
                Tracer.TraceIn();
                
                // Converts the integer language ids from the localization source into LANGUAGE_ID
                // values one by one; an empty list adds no languages below.
                LANGUAGE_ID[] LangIdList = ((IEnumerable<int>)((BaseBo)BOModule).DianavLoc.GetSupportedLanguages()).Select(id => (LANGUAGE_ID)id).ToArray();

                // The parameter block is declared read-only and carries the same company, version
                // and date as the type information.
                ParameterInfo.Initialize(DtmDeviceName, 
                    dtmInfo.CDEV_COMPANY, 
                    DTMACCESS.READONLY, 
                    dtmInfo.CDEVDTM_VERSION, 
                    dtmInfo.CDEV_DATE);

                ParameterInfo.Description = DianavLoc(DianavLocID.LabelDeviceDescription, String.Empty);
                
                foreach (LANGUAGE_ID langId in LangIdList)
                {
                    ParameterInfo.AddLanguage(langId);
                }
                
                // Each HART bus category is announced as supported, using its GUID string and
                // display name.
                foreach (BusCategory busCategory in BusCategories.Hart)
                {
                    ParameterInfo.AddBusCategory(busCategory.Id.ToString(), busCategory.DispayName, COMMTYPE.SUPPORTED);
                }

                //device image
                ParameterInfo.DeviceIconPath = DtmDataPath + "\\" + m_DeviceIconFile;
                
                bResult = true;
                
                Tracer.TraceOut();
            }
            catch (Exception e)
            {
                Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
            
            return bResult;
        }
	        
        /// <summary>
        /// The icon file name is joined to DtmDataPath both here and in the type information, so it
        /// must exist in that directory.
        /// </summary>
        private readonly string m_DeviceIconFile = "CommDTM.ico";

        /// <summary>
		/// CalculateFunctions
		/// </summary>
		/// <param name="FuncInfo">FunctionInfo to fill with data</param>
		/// <returns>Overall result</returns>
        protected override bool CalculateFunctions(ref FunctionInfo FuncInfo)
        {
            bool bResult = false;
            try
            {
                Tracer.TraceIn();
                
                // Function ids act as keys that the frame sends back on invocation: 100
                // configuration, 200 slot assignment, 210 device assignment, 400 communication
                // log, 300 about and 190 help. The last argument names the ProgId of the control
                // that serves the window.
                FuncInfo.AddStandardFunction(APPLIDS.CONFIGURATION, string.Empty, string.Empty, 100, ((DtmBo)BOModule).IsUiFunctionOpen(100) ? STATUS.ENABLED : STATUS.ENABLED, FEATURE.HASGUI | FEATURE.PRINTABLE, string.Empty, string.Empty, DATASET.OFFLINE, "LORVINOR.HART.CommDTM.ConfigCtrl");

                FuncInfo.AddUserFunction(((BaseBo)BOModule).GetLangString(DianavLocID.LabelReassignAddress.ToString(), "#SlotAssignment#"), string.Empty, string.Empty, 200, ((DtmBo)BOModule).IsUiFunctionOpen(200) ? STATUS.ENABLED : STATUS.ENABLED, FEATURE.HASGUI, string.Empty, string.Empty, DATASET.OFFLINE, "LORVINOR.HART.CommDTM.AdrAssignCtrl");
                
                // Unlike the other entries, this one is not offered while not open: hidden, which IsFunctionAvailable
                // still lets its window be opened (with no status at all its control could never be handed out).
                FuncInfo.AddUserFunction(((BaseBo)BOModule).GetLangString(DianavLocID.LabelDeviceAssignAddress.ToString(), "#DeviceAssignment#"), string.Empty, string.Empty, 210, ((DtmBo)BOModule).IsUiFunctionOpen(210) ? STATUS.ENABLED : STATUS.HIDDEN, FEATURE.HASGUI, string.Empty, string.Empty, DATASET.OFFLINE, "LORVINOR.HART.CommDTM.DevAdrAssignCtrl");
                
				FuncInfo.AddUserFunction(((BaseBo)BOModule).GetLangString(DianavLocID.LabelCommunicationLog.ToString(), "#CommunicationLog#"), string.Empty, string.Empty, 400, ((DtmBo)BOModule).IsUiFunctionOpen(400) ? STATUS.ENABLED : STATUS.ENABLED, FEATURE.HASGUI, string.Empty, string.Empty, DATASET.OFFLINE, "LORVINOR.HART.CommDTM.CommLogControl");

                FuncInfo.AddUserFunction(DianavLoc(DianavLocID.MenuAbout, "#About#"), string.Empty, string.Empty, 300, ((DtmBo)BOModule).IsUiFunctionOpen(300) ? STATUS.ENABLED : STATUS.ENABLED, FEATURE.HASGUI, string.Empty, string.Empty, DATASET.OFFLINE, "LORVINOR.HART.CommDTM.AboutControl");

                // Help is offered only when the device descriptor names a help file, and it has no
                // control because HandleIDtm_InvokeFunctionRequest handles id 190 itself.
                if (!string.IsNullOrEmpty(((DtmBo)BOModule).DeviceDescriptor.HelpFilename))
                {
                    FuncInfo.AddUserFunction(((BaseBo)BOModule).GetLangString(OBJID.MenuHelp.ToString(), "#Help#"), string.Empty, string.Empty, 190, STATUS.ENABLED, FEATURE.HASGUI | FEATURE.PRINTABLE, string.Empty, string.Empty, DATASET.OFFLINE);
                }

                bResult = true;

                Tracer.TraceOut();
            }
            catch (Exception e)
            {
                Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
            return bResult;
        }

        /// <summary>
        /// HandleIDtm_PrivateDialogEnabled
        /// </summary>
        /// <param name="enabled">PrivateDialog</param>
        /// <returns>Success</returns>
        protected override bool HandleIDtm_PrivateDialogEnabled(bool enabled)
        {
            // The base handler runs first, and its result is returned even though the business
            // object is always told about the new setting.
            bool bResult = base.HandleIDtm_PrivateDialogEnabled(enabled);
            ((DtmBo)BOModule).SetPrivateDialogEnabled(enabled);

            return bResult;
        }

        /// <summary>
        /// HandleIDtm_SetCommunication
        /// </summary>
        /// <param name="communication">IFdtCommunication</param>
        /// <returns>bResult</returns>
        protected override bool HandleIDtm_SetCommunication(IFdtCommunication communication)
        {
            // Attaching a communication is refused, with an error naming the port, when the
            // configured serial port is not valid; the base handler is then never reached.
            DataItemSerialInterface varSerialInterface = (DataItemSerialInterface)((DtmBo)BOModule).GetDataItem(OBJID.VarSerialInterface);
            bool bResult = varSerialInterface.IsPortValid;
            if (!bResult)
            {
                ((DtmBo)BOModule).ErrorMessage(ErrorMessage.MsgCommunicationPortNotValid.ToString(), varSerialInterface.PortName);
            }
            else
            {
                bResult = base.HandleIDtm_SetCommunication(communication);
            }
            
            return bResult;
        }

        /// <summary>
        /// HandleIDtm_GetFunctions
        /// </summary>
        /// <param name="operationState">operationState</param>
        /// <param name="FktInfo">FktInfo</param>
        /// <returns>bResult</returns>
        protected override bool HandleIDtm_GetFunctions(string operationState, ref string FktInfo)
        {
            // The function list is recalculated before the base builds the reply, so statuses such
            // as the hidden or enabled state of id 210 match the current state.
            bool bResult = false;

            try
            {
                Tracer.TraceIn();

                // Reread function- and parameter access dependend on new state
                bResult = RecalculateFunctions(false);

                if (bResult)
                {
                    bResult = base.HandleIDtm_GetFunctions(operationState, ref FktInfo);
                }

                Tracer.TraceOut();
            }
            catch (Exception e)
            {
                Tracer.Exception(TRACE_MODULE.DTM1, e);
            }

            return bResult;
        }

        /// <summary>
        /// Only function 190 is handled here; any other id returns false and raises no finished
        /// event.
        /// </summary>
        protected override bool HandleIDtm_InvokeFunctionRequest(string invokeId, long functionId, string functionCall)
        {
            bool bResult = false;

            try
            {
                Tracer.TraceIn();

                bool bHandled = false;

                if (functionId == 190)
                {
                    // The language id is written in hexadecimal and replaces $(LCID) in the help
                    // file name; for example, 1031 becomes "407".
                    string sLangId = LanguageId.ToString("X", CultureInfo.InvariantCulture);
                    bResult = ToolFunctions.RunShellExecute(((BaseBo)BOModule).DeviceDescriptor.HelpFilename.Replace("$(LCID)", sLangId));

                    bHandled = true;
                }

                if (bHandled)
                {
                    // The finished event reports the shell execute result for the same invokeId.
                    Events.OnInvokedFunctionFinished(invokeId, bResult);
                }

                Tracer.TraceOut();
            }
            catch (Exception e)
            {
                Tracer.Exception(TRACE_MODULE.DTM1, e);
            }

            return bResult;
        }

        /// <summary>
        /// HandleIDtmInformation_GetInformation (FDT2)
        /// </summary>
		/// <param name="DtmInfo">DtmInfo</param>
        protected override void HandleIDtmInformation_GetInformation(ref InformationInfo DtmInfo)
        {
            try
            {
                Tracer.TraceIn();

                LANGUAGE_ID[] LangIdList = ((IEnumerable<int>)((BaseBo)BOModule).DianavLoc.GetSupportedLanguages()).Select(id => (LANGUAGE_ID)id).ToArray();

                foreach (BusCategory busCategory in BusCategories.Hart)
                {
                    // One schema path per HART bus category is set to
                    // DtmDataPath\Schemas\<category GUID>.
                    DtmInfo.ForceSchemaPathSupport = true;
                    string schemaPath = Path.Combine(Path.Combine(DtmDataPath, "Schemas"), busCategory.Id.ToString());
                    DtmInfo.AddSchemaPath(busCategory.Id.ToString(), schemaPath);
                }

                // Initialize is called only after the schema paths have been added.
                DtmInfo.Initialize("HART Communication DTM", 
                    dtmInfo.CDEV_COMPANY, 
                    DTMACCESS.READONLY, 
                    dtmInfo.CDEVDTM_VERSION, 
                    dtmInfo.CDEV_DATE);

                //device types
                foreach (string sDevice in ((BaseBo)BOModule).DeviceDescriptorList.GetDeviceNameList() ?? new string[0])
                {
                    // Removes every character that is not an ASCII letter, a digit or whitespace;
                    // for example, "HART-Modem (USB)" becomes "HARTModem USB".
                    string de = Regex.Replace(sDevice, "[^0-9a-zA-Z\\s]", string.Empty);
                    
                    // The cast gives null when the descriptor is not a CommDTMDeviceDescriptor,
                    // and GetDTMInfo receives that null.
                    CommDTMDeviceDescriptor dd = ((BaseBo)BOModule).DeviceDescriptorList.GetDescriptionByName(sDevice) as CommDTMDeviceDescriptor;
                    DeviceTypeInfo deviceType = DtmConsts.GetDTMInfo(de, dd, DtmDataPath, LangIdList, dtmInfo.CDEV_COMPANY, dtmInfo.CDEVDTM_VERSION, dtmInfo.CDEV_DATE);
                    deviceType.SetIcon(Path.Combine(DtmDataPath, m_DeviceIconFile));
                    DtmInfo.AddDeviceType(deviceType);
                }


                Tracer.TraceOut();
            }
            catch (Exception e)
            {
                Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
        }
        	
		/// <summary>
		/// HandleIDtmDocumentation_GetDocumentation
		/// </summary>
		/// <param name="strXMLFDTFunctionCall">Contains the device identification of the sender</param>
        /// <param name="functionId">Function id</param>
		/// <param name="strXMLFDTDocumentation">Telegram</param>
		/// <returns>Overall result</returns>
        protected override bool HandleIDtmDocumentation_GetDocumentation(string strXMLFDTFunctionCall, int functionId, ref string strXMLFDTDocumentation)
		{
			bool bResult = false;
            try
            {
                Tracer.TraceIn();

                // Documentation always comes from the print menu of the external modem
                // configuration, whatever functionId is given.
                var pm = ((BaseBo)BOModule).GetPrintMenu(OBJID.MenuConfigurationExtModem.ToString());
                if (pm != null)
                {
                    strXMLFDTDocumentation = pm.GetPrintXml(this);
                    // Success requires the print XML to be non-empty; when no menu is found, the
                    // out string is left untouched and false is returned.
                    bResult = !string.IsNullOrEmpty(strXMLFDTDocumentation);
                }

                Tracer.TraceOut();
            }
            catch (Exception e)
            {
                Tracer.Exception(TRACE_MODULE.DTM1, e);
            }
            
			return bResult;
		}
    }
}
