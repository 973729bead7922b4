using System;
using System.Collections;
using GenericBase.FdtStateMachine;

namespace GenericBase.BaseClasses
{
        /// <summary>
        /// Holds a tree of function groups. The root comes from the internal constructor and is a
        /// standard group. Sub-groups come from CreateFunctionGroup and are either standard groups
        /// (_bStandardFunction true) or user groups (false).
        /// </summary>
        public class FunctionInfo
	{
		#region Public Classes
		/// <summary>
		/// Immutable once built. For standard functions the label field holds the appId element
		/// built by GetApplicationElement, not display text.
		/// </summary>
		public class FunctionEntry
		{
			#region Private Members 

			private readonly string _strLabel;
			private readonly string _strFdtName;
			private readonly string _strHelp;
			#endregion

			#region Public Members 
			public bool IsStandardFunction { get; }
			public int FunctionId { get; }
			public STATUS Status { get; }
			public FEATURE Feature { get; }
			public string ProgID { get; }
			public string InitString { get; }
			public DATASET DataSet{ get; }
		    public string GuiProgId { get;}
			#endregion

			#region Constructor
			internal FunctionEntry(bool bStandardFunction, string label, string fdtName, string help, int functionId,
				 STATUS iStatus, FEATURE iFeature, string strProgId, string strInitString, DATASET dataset,string strGuiProgId)
			{
				IsStandardFunction = bStandardFunction;
				_strLabel = label;
				_strFdtName = fdtName;
				_strHelp = help;
				FunctionId = functionId;
				Status = iStatus;
				Feature = iFeature;
				ProgID = strProgId;
				InitString = strInitString;
				DataSet = dataset;    
		        GuiProgId = strGuiProgId;
			} 
			#endregion

			#region Public Methods
			/// <summary>
			/// An entry with an empty label yields an empty string. This covers separators and
			/// standard functions whose applId maps to no appId element.
			/// </summary>
			internal string GetFunctionEntryFragment(CWBaseDTM DTMModule, bool bHasCommmunication)
			{
				var returnValue = "";

				if (_strLabel != "")
				{
					if (IsStandardFunction)
					{
						returnValue = "<StandardFunction ";
					}
					else
					{
						returnValue = "<Function ";
						string strLabel = null;
						// The resource lookup is keyed by the function id as decimal text. If the
						// resource is unusable or returns null or empty, the default label passed
						// at creation is used.
						if (DTMModule.Resource.IsUsable)
						{
						  strLabel = DTMModule.Resource.GetResourceLabel("DTMFunctions", FunctionId.ToString());
						}

						if(strLabel != null && strLabel.Length>0)
						{
                            returnValue += "label=\"" + strLabel + "\" ";
						}
						else
						{
                            returnValue += "label=\"" + _strLabel + "\" ";
						}
					}

					returnValue += "fdt:name=\"" + _strFdtName + "\" ";
					returnValue += "help=\"" + _strHelp + "\" ";
					returnValue += "functionId=\"" + FunctionId + "\" ";

					// A user function with FEATURE.NOTHING gets no hasGUI, printable or resizable
					// attribute. A standard function always gets the printable and resizable
					// attributes but never hasGUI.
					if (Feature != FEATURE.NOTHING || IsStandardFunction)
					{
						if (IsStandardFunction == false)
						{
							if ((Feature & FEATURE.HASGUI) > 0)

								returnValue += "hasGUI=\"1\" ";
							else
								returnValue += "hasGUI=\"0\" ";
						}

						if ((Feature & FEATURE.PRINTABLE) > 0)
						{
							// Printable is "1" only when PRINTABLE is set and the status enables
							// the current mode. For example, a status with only
							// ENABLED_OFFLINE gives "0" while communication is present.
							if (((Status & STATUS.ENABLED_ONLINE) > 0 && bHasCommmunication) ||
								 ((Status & STATUS.ENABLED_OFFLINE) > 0 && !bHasCommmunication))
							{
								if (IsStandardFunction)
									returnValue += "printableStandardFunction=\"1\" ";
								else
									returnValue += "printable=\"1\" ";
							}
							else
							{
								if (IsStandardFunction)
									returnValue += "printableStandardFunction=\"0\" ";
								else
									returnValue += "printable=\"0\" ";
							}
						}
						else
						{
							if (IsStandardFunction)
								returnValue += "printableStandardFunction=\"0\" ";
							else
								returnValue += "printable=\"0\" ";
						}

						if ((Feature & FEATURE.NOT_RESIZABLE) > 0)
						{
							if (IsStandardFunction)
								returnValue += "resizableStandardFunction=\"0\" ";
							else
								returnValue += "resizable=\"0\" ";
						}
						else
						{
							if (IsStandardFunction)
								returnValue += "resizableStandardFunction=\"1\" ";
							else
								returnValue += "resizable=\"1\" ";
						}
					}

					returnValue += ">";

					returnValue += GetStatusElement(Status, bHasCommmunication);

					// For standard functions the stored label is the appId element, so it is
					// written as a child after Status.
					if (IsStandardFunction)
						returnValue += _strLabel;

					if (IsStandardFunction)
						returnValue += "</StandardFunction>";
					else
						returnValue += "</Function>";
				}

				return returnValue;
			} 
			#endregion
		}
		#endregion

		#region Private Members
		/// <summary>
		/// Set to null by Release, so the object must not be used after that.
		/// </summary>
		private CWBaseDTM _DTMModule;

		readonly private ArrayList _ArrayFunctions;
		readonly private ArrayList _ArraySubFunctions;

		readonly private string _strLabel;
		readonly private string _strHelp;
		readonly private string _strFdtName;
		readonly private APPLIDS _ApplId;
		readonly private STATUS _enStatus = 0;
		readonly private bool _bStandardFunction = true;

		readonly private bool _bIsRoot = false;
		/// <summary>
		/// The communication-change event updates only the root's copy. Sub-groups keep the value
		/// from their creation, but XML built from the root passes the root's flag down.
		/// </summary>
		private bool _bHasCommunication = false;

		#endregion

		#region Constructor/Destructor.
		internal FunctionInfo(CWBaseDTM DTMModule)
		{
			_DTMModule = DTMModule;
			_bStandardFunction = true;

			_ArrayFunctions = new ArrayList();
			_ArraySubFunctions = new ArrayList();

			_strLabel = "";
			_ApplId = APPLIDS.UNDEFINED;
			_strHelp = "";
			_strFdtName = "";
			_enStatus = STATUS.NOTHING;
			_bIsRoot = true;

			// Only these states count as having communication. Any other state starts as offline.
			if ((DTMModule.CurrentState == FDT_STATE.COMMUNICATIONSET) ||
				(DTMModule.CurrentState == FDT_STATE.GOINGONLINE) || 
				(DTMModule.CurrentState == FDT_STATE.ONLINE_VALIDATING) ||
				(DTMModule.CurrentState == FDT_STATE.ONLINE) ||
				(DTMModule.CurrentState == FDT_STATE.GOINGOFFLINE))
				_bHasCommunication = true;
			

			// Only this constructor subscribes, which is why Release unsubscribes only when
			// _bIsRoot is set.
			_DTMModule.Delegates.DelegateCommunicationStateChanged += OnCommunicationStateChange;
		}

		// only used by CreateFunctionGroup	
		protected FunctionInfo(CWBaseDTM DTMModule, APPLIDS applId, string strHelp, string strFdtName,
			STATUS enStatus, bool bHasCommunication)
		{
			_DTMModule = DTMModule;
			_bStandardFunction = true;

			_ArrayFunctions = new ArrayList();
			_ArraySubFunctions = new ArrayList();

			_strLabel = "";
			_ApplId = applId;
			_strHelp = strHelp;
			_strFdtName = strFdtName;
			_enStatus = enStatus;
			_bIsRoot = false;

			_bHasCommunication = bHasCommunication;
		}

		protected FunctionInfo(CWBaseDTM DTMModule, string strDefaultLabel, string strHelp, string strFdtName,
			STATUS enStatus, bool bHasCommunication)
		{
			_DTMModule = DTMModule;
			_bStandardFunction = false;

			_ArrayFunctions = new ArrayList();
			_ArraySubFunctions = new ArrayList();

			_strLabel = strDefaultLabel;
			_ApplId = APPLIDS.UNDEFINED;
			_strHelp = strHelp;
			_strFdtName = strFdtName;
			_enStatus = enStatus;
			_bIsRoot = false;

			_bHasCommunication = bHasCommunication;
		}

		internal void Release()
		{
			// Children are released first, before this node drops its module reference.
			foreach (FunctionInfo temp in _ArraySubFunctions) temp.Release();

			if (_bIsRoot)
				_DTMModule.Delegates.DelegateCommunicationStateChanged -= OnCommunicationStateChange;

			_DTMModule = null;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// this method creates a group of functions which can either be arranged in the 
		/// root group or as subgroup. 
		/// </summary>
		/// <param name="applId">Application ID of the groupentry</param>
		/// <param name="strHelp">Help text of the group</param>
		/// <param name="strFdtName">Name of the group that is searchable witin the FdtLabel database</param>
		/// <param name="enStatus">Status of the group</param>
		/// <returns>the created group</returns>
		public FunctionInfo CreateFunctionGroup(APPLIDS applId, string strHelp, string strFdtName, STATUS enStatus)
		{
			FunctionInfo FuncInfo = null;
			try
			{
				// Standard groups can only be created under the root. On any other group, or if an
				// exception is swallowed, the result is null.
				if (_bIsRoot)
				{
					FuncInfo = new FunctionInfo(_DTMModule, applId, strHelp, strFdtName, enStatus, _bHasCommunication);
					_ArraySubFunctions.Add(FuncInfo);
				}
			}
			catch
			{
				FuncInfo = null;
			}

			return FuncInfo;
		}

		/// <summary>
		/// Use by rule of thumb to provide groups which are not predefined in this version
		/// as there were Engineering or Media or something...
		/// </summary>
		/// <param name="strDefaultLabel"></param>
		/// <param name="strHelp"></param>
		/// <param name="strFdtName"></param>
		/// <param name="enStatus"></param>
		/// <returns></returns>
		public FunctionInfo CreateFunctionGroup(string strDefaultLabel, string strHelp, string strFdtName, STATUS enStatus)
		{
			FunctionInfo FuncInfo;

			try
			{
			// User groups can be nested under any group, including other user groups. They inherit
			// the creator's current communication flag.
			FuncInfo = new FunctionInfo(_DTMModule, strDefaultLabel, strHelp, strFdtName, enStatus, _bHasCommunication);
				_ArraySubFunctions.Add(FuncInfo);
			}
			catch
			{
				FuncInfo = null;
			}

			return FuncInfo;
		}

		/// <summary>
		/// adds a standard function, which means thats the functions are atomic
		/// they are globally available and we have a fixed guid for them known by the host. 
		/// </summary>
		/// <param name="applId">application id of the function</param>
		/// <param name="strFdtName">name of the function which is searchable within the FdtLabel database</param>
		/// <param name="strHelp">help text of the entry.</param>
		/// <param name="iFunctionId">function id which is unique within the DTM and known by the host</param>
		/// <param name="enStatus">function status of the function status</param>
		/// <param name="strInnerProgId">inner prog id of the function</param>
		/// <param name="strInitString">init string of the function</param>
		/// <param name="enDataset">dataset of the function (online/offline/downport)</param>
		/// <returns>true if function has ben successfully added</returns>
		public bool AddStandardFunction(APPLIDS applId, string strFdtName, string strHelp, int iFunctionId,
			STATUS enStatus, string strInnerProgId, string strInitString, DATASET enDataset)
		{
			// Defaults to HASGUI | PRINTABLE. For standard functions only PRINTABLE and RESIZABLE
			// affect the XML, and IsFunctionAvailable ignores the features.
			return AddStandardFunction(applId, strFdtName, strHelp, iFunctionId, enStatus,
				FEATURE.HASGUI | FEATURE.PRINTABLE, strInnerProgId, strInitString, enDataset, "");
		}

		/// <summary>
		/// see: AddStandardFunction above
		/// </summary>
		/// <param name="applId"></param>
		/// <param name="strFdtName"></param>
		/// <param name="strHelp"></param>
		/// <param name="iFunctionId"></param>
		/// <param name="enStatus"></param>
		/// <param name="enFeature">behavior of functions, see feature!</param>
		/// <param name="strInnerProgId"></param>
		/// <param name="strInitString"></param>
		/// <param name="enDataset"></param>
		/// <returns></returns>
		public bool AddStandardFunction(APPLIDS applId, string strFdtName, string strHelp, int iFunctionId,
			STATUS enStatus, FEATURE enFeature, string strInnerProgId, string strInitString, DATASET enDataset)
		{
			return AddStandardFunction(applId, strFdtName, strHelp, iFunctionId, enStatus,
				enFeature, strInnerProgId, strInitString, enDataset, "");
		}

        /// <summary>
        /// see: AddStandardFunction above. The guiProgID will be used if the function should be visualized in a GUI window per IE.
        /// </summary>
        /// <param name="applId"></param>
        /// <param name="strFdtName"></param>
        /// <param name="strHelp"></param>
        /// <param name="iFunctionId"></param>
        /// <param name="enStatus"></param>
        /// <param name="enFeature">behavior of functions, see feature!</param>
        /// <param name="strInnerProgId"></param>
        /// <param name="strInitString"></param>
        /// <param name="enDataset"></param>
        /// <param name="strGuiProgId"></param>
        /// <returns></returns>
        public bool AddStandardFunction(APPLIDS applId, string strFdtName, string strHelp, int iFunctionId,
			STATUS enStatus, FEATURE enFeature, string strInnerProgId, string strInitString, DATASET enDataset, string strGuiProgId)
		{
			bool bRet = false;
			// Rejected inside user groups. Also rejected when the id already exists in this group
			// or any group below it. Ids in parent or sibling groups are only checked when called
			// on the root.
			if (_bStandardFunction && (null == GetFunctionEntry(iFunctionId)))
			{
				// The label slot receives the appId element. An applId without a mapping gives ""
				// and the entry then produces no XML.
				_ArrayFunctions.Add(new FunctionEntry(true, GetApplicationElement(applId), strFdtName, strHelp,
					iFunctionId, enStatus, enFeature, strInnerProgId, strInitString, enDataset,strGuiProgId));
				bRet = true;
			}
			return bRet;
		}

		/// <summary>
		/// adds a function wich is not known by the host and can have different names and 
		/// guids. They behave like any function. 
		/// Therefore the defaultname is shown in a treeview module and not the entry of the 
		/// .fdx file.
		/// </summary>
		/// <param name="strDefaultLabel">defaultname of the function</param>
		/// <param name="strFdtName">name of the function which is searchable within the FdtLabel database</param>
		/// <param name="strHelp">help text of the entry.</param>
		/// <param name="iFunctionId">function id which is unique within the DTM and known by the host</param>
		/// <param name="enStatus">function status of the function status</param>
		/// <param name="enFeature">add the time function to other function!</param>
		/// <param name="strInnerProgId">inner prog id of the function</param>
		/// <param name="strInitString">init string of the function</param>
		/// <param name="enDataset">dataset of the function (online/offline/downport)</param>
		/// <returns>true if function has ben successfully added</returns>
		public bool AddUserFunction(string strDefaultLabel, string strFdtName, string strHelp,
			int iFunctionId, STATUS enStatus, FEATURE enFeature, string strInnerProgId, string strInitString,
			DATASET enDataset)
		{
			return AddUserFunction(strDefaultLabel, strFdtName, strHelp, iFunctionId,
				enStatus, enFeature, strInnerProgId, strInitString, enDataset, "");
		}

		/// <summary>
		/// See: AddUserFunction above. The guiProgID will be used if the function should be visualized in a GUI window per IE.
		/// </summary>
		/// <param name="strDefaultLabel"></param>
		/// <param name="strFdtName"></param>
		/// <param name="strHelp"></param>
		/// <param name="iFunctionId"></param>
		/// <param name="enStatus"></param>
		/// <param name="enFeature">add the time function to other function!</param>
		/// <param name="strInnerProgId"></param>
		/// <param name="strInitString"></param>
		/// <param name="enDataset"></param>
		/// <param name="strGuiProgId"></param>
		/// <returns></returns>
		public bool AddUserFunction(string strDefaultLabel, string strFdtName, string strHelp,
			int iFunctionId, STATUS enStatus, FEATURE enFeature, string strInnerProgId, string strInitString,
			DATASET enDataset, string strGuiProgId)
		{
			var bRet = false;

			// The duplicate check has the same scope as for standard functions. There is no
			// restriction on the group kind.
			if (null == GetFunctionEntry(iFunctionId))
			{
				_ArrayFunctions.Add(new FunctionEntry(false, strDefaultLabel, strFdtName, strHelp,
					iFunctionId, enStatus, enFeature, strInnerProgId, strInitString, enDataset, strGuiProgId));
				bRet = true;
			}

			return bRet;
		}

		/// <summary>
		/// adds a separator for menu purpose
		/// </summary>
		/// <returns></returns>
		public bool AddSeparator()
		{
			// Uses id -1 and an empty label. There is no duplicate check, so several separators
			// can share -1, and the empty label means GetFunctionEntryFragment emits nothing for
			// them.
			_ArrayFunctions.Add(new FunctionEntry(false, "", "", "", -1, STATUS.SEPARATOR, FEATURE.NOTHING, "", "", DATASET.OFFLINE,""));
			return true;
		}

		/// <summary>
		/// clears all functions and subgroups of this group.
		/// </summary>
		public void ClearAll()
		{
			// Sub-groups are dropped without Release. Sub-groups never subscribe to the
			// communication event, so no handler stays attached.
			_ArrayFunctions.Clear();
			_ArraySubFunctions.Clear();
			return;
		}
		 
		/// <summary>
		/// gets the function entry by iteration over array entries
		/// </summary>
		/// <param name="FunctionId"></param>
		/// <returns></returns>
		public FunctionEntry GetFunctionEntry(int FunctionId)
		{
			FunctionEntry returnValue = null;

			// Own entries are searched before sub-groups, depth first, and the first match wins.
			foreach (FunctionEntry Function in _ArrayFunctions)
			{
				if (Function.FunctionId == FunctionId)
				{
					returnValue = Function;
					break;
				}
			}

			if (returnValue == null)
			{
				foreach (FunctionInfo FuncInfo in _ArraySubFunctions)
				{
					returnValue = FuncInfo.GetFunctionEntry(FunctionId);

					if (returnValue != null)
						break;
				}
			}
			return returnValue;
		}
		#endregion

		#region private Event Handler
		/// <summary>
		/// This method handles the communications changed event. 
		/// </summary>
		/// <param name="bHasCommunication"></param>
		internal void OnCommunicationStateChange(bool bHasCommunication)
		{ 
			// The flag is set before the notification, so a handler that rebuilds the function XML
			// sees the new state.
			_bHasCommunication = bHasCommunication;
			_DTMModule.Events.OnFunctionChanged();
		}
		#endregion

		#region internals
		/// <summary>
		/// this mthos checks wether a function is available and returns it´s guiprogid.
		/// </summary>
		/// <param name="iFunctionId">functionid which is unique in the DTM</param>
		/// <param name="bAsGUIFunction">shall tell to avoid getting non GUI entries as we have no GUI currently.</param>
		/// <param name="guiprogid">gui prog id if the function runs in a window</param>
		/// <returns>true if function is available true for the host.</returns>
		internal bool IsFunctionAvailable(int iFunctionId, bool bAsGUIFunction, out string guiprogid)
		{
			bool bRet = false;
			FunctionEntry Function = GetFunctionEntry(iFunctionId);

			guiprogid = "";

			if (null != Function)
			{
				// A user function matches only when its HASGUI bit equals the requested GUI mode.
				// A standard function matches only GUI requests.
				if ((((!Function.IsStandardFunction) &&
					((Function.Feature & FEATURE.HASGUI) != 0) == bAsGUIFunction) ||
					 (Function.IsStandardFunction && bAsGUIFunction)))
				{
					// HIDDEN counts as available in both modes. guiprogid stays "" whenever the
					// result is false.
					if ((((Function.Status & STATUS.ENABLED_ONLINE) > 0) && _bHasCommunication) ||
					   (((Function.Status & STATUS.ENABLED_OFFLINE) > 0) && !_bHasCommunication) ||
						((Function.Status & STATUS.HIDDEN) > 0))
					{
                        guiprogid = Function.GuiProgId;
						bRet = true;
					}
				}
			}

			return bRet;
		}

		/// <summary>
		/// used to create the Xml function info entry for the host.
		/// </summary>
		/// <returns></returns>
		internal string GetFunctionInfo()
		{
			string returnValue;
			// With no entries and no groups, a self-closed Functions element is returned.
			if ((_ArrayFunctions.Count > 0) || (_ArraySubFunctions.Count > 0))
			{
				returnValue = "<?xml version=\"1.0\"?>";
				returnValue += "<FDT xmlns=\"x-schema:DTMFunctionsSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" ";
				returnValue += "xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\">";
				returnValue += "<Functions label=\"Functions\" fdt:name=\"\" help=\"\">";

				foreach (FunctionEntry FunctionEntry in _ArrayFunctions)
				{
					returnValue += FunctionEntry.GetFunctionEntryFragment(_DTMModule, _bHasCommunication);
				}

				foreach (FunctionInfo FuncInfo in _ArraySubFunctions)
				{
					// Sub-groups render with the root's current flag, not with their own copy.
					returnValue += FuncInfo.GetFunctionInfoFragment(_bHasCommunication);
				}

				returnValue += "</Functions>";
				returnValue += "</FDT>";
			}
			else
			{
				returnValue = "<?xml version=\"1.0\" ?><FDT xmlns=\"x-schema:DTMFunctionsSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\" >\t\t<Functions label=\"Functions\" fdt:name=\"\" help=\"\"/></FDT>";
			}

			return returnValue;
		}

	    /// <summary>
		/// used th create the xml function fragment
		/// </summary>
		/// <param name="bHasCommmunication"></param>
		/// <returns></returns>
		internal string GetFunctionInfoFragment(bool bHasCommmunication)
		{
			string returnValue;
			// A user group becomes a Functions element with a label. A standard group becomes
			// StandardFunctions with appId and Status children before its entries. With
			// APPLIDS.UNDEFINED the appId part is empty.
			if (_bStandardFunction == false)
			{
				returnValue = "<Functions label=\"" + _strLabel + "\" fdt:name=\"" + _strFdtName +
					"\" help=\"" + _strHelp + "\">";
			}
			else
			{
				returnValue = "<StandardFunctions fdt:name=\"" + _strFdtName +
					"\" help=\"" + _strHelp + "\">";

				returnValue += GetApplicationElement(_ApplId);
				returnValue += GetStatusElement(_enStatus, bHasCommmunication);
			}

			foreach (FunctionEntry FunctionEntry in _ArrayFunctions)
			{
				returnValue += FunctionEntry.GetFunctionEntryFragment(_DTMModule, bHasCommmunication);
			}

			foreach (FunctionInfo FuncInfo in _ArraySubFunctions)
			{
				returnValue += FuncInfo.GetFunctionInfoFragment(bHasCommmunication);
			}

			if (_bStandardFunction == false)
				returnValue += "</Functions>";
			else
				returnValue += "</StandardFunctions>";

			return returnValue;
		}
		#endregion

		#region Private Methods
		private string GetApplicationElement(APPLIDS applId)
		{
			string returnValue = "<appId:ApplicationId applicationId=\"";

			switch (applId)
			{
				case APPLIDS.ADJUSTSETVALUE:
					returnValue += "fdtAdjustSetValue";
					break;
				case APPLIDS.ASSETMANAGEMENT:
					returnValue += "fdtAssetManagement";
					break;
				case APPLIDS.CONFIGURATION:
					returnValue += "fdtConfiguration";
					break;
				case APPLIDS.DIAGNOSIS:
					returnValue += "fdtDiagnosis";
					break;
				case APPLIDS.FORCE:
					returnValue += "fdtForce";
					break;
				case APPLIDS.OBSERVE:
					returnValue += "fdtObserve";
					break;
				case APPLIDS.OFFLINECOMPARE:
					returnValue += "fdtOfflineCompare";
					break;
				case APPLIDS.OFFLINEPARAMETERIZE:
					returnValue += "fdtOfflineParameterize";
					break;
				case APPLIDS.ONLINECOMPARE:
					returnValue += "fdtOnlineCompare";
					break;
				case APPLIDS.ONLINEPARAMETERIZE:
					returnValue += "fdtOnlineParameterize";
					break;
				default:
					returnValue = "";
					break;
			}

			if (returnValue != "")
			{
				returnValue += "\"/>";
			}

			return returnValue;
		}

		/// <summary>
		/// enabled follows the same online/offline rule as printable. toggle is always "0".
		/// </summary>
		private static string GetStatusElement(STATUS iStatus, bool bShowOnlineFunctions)
		{
			string returnValue = "<Status ";

			if ((iStatus & STATUS.CHECKED) > 0)
				returnValue += "checked=\"1\" ";
			else
				returnValue += "checked=\"0\" ";

			if (((iStatus & STATUS.ENABLED_ONLINE) > 0 && bShowOnlineFunctions)
			  || ((iStatus & STATUS.ENABLED_OFFLINE) > 0 && !bShowOnlineFunctions))
				returnValue += "enabled=\"1\" ";
			else
				returnValue += "enabled=\"0\" ";

			returnValue += "toggle=\"0\" ";

			if ((iStatus & STATUS.HIDDEN) > 0)
				returnValue += "hidden=\"1\" ";
			else
				returnValue += "hidden=\"0\" ";

			if ((iStatus & STATUS.SEPARATOR) > 0)
				returnValue += "separator=\"1\" ";
			else
				returnValue += "separator=\"0\" ";

			returnValue += "/>";

			return returnValue;
		}
		#endregion
	}
}
