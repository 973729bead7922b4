/*
 * Defines the abstract base for FDT jobs queued through AsyncJob, and the enumeration that tags
 * each kind of job. Both constructors forward the job type id, executor and description to
 * AsyncJob, with the enum member name and a colon placed before the description. They also record
 * the member in JobIdentifier. Derived job classes choose the numeric id and the enum member, and
 * add their own payload properties. The overload with a priority passes an explicit AsyncJob
 * priority, while the other lets AsyncJob use its own.
 */
using JobManagement;

namespace GenericBase.FdtStateMachine.FDTJob
{
  public abstract class clsFDTJob : AsyncJob
  {
        #region ENUMS

        /// <summary>
        /// Values are set explicitly and run from 1 to 55 without gaps. ToString of the chosen
        /// member becomes the start of every job description.
        /// </summary>
        internal enum enumJob
        {
            FDTJobGetInformation = 1,
            FDTJobOnFunctionChanged = 2,
            FDTJobOnPreparedToRelease = 3,
            FDTJobOnPreparedToReleaseCommunication = 4,
            FDTJobPrepareToDelete = 5,
            FDTJobPrepareToRelease = 6,
            FDTJobPrepareToReleaseCommunication = 7,
            FDTJobReleaseCommunication = 8,
            FDTJobUnlockDataset = 9,
            FDTJobTriggerShutDown = 10, // Used when ar application shuts down to allow the DTM to release various things such as a GatewayLib.Gateway
            FDTJobSaveRequest = 11, // iDtmParameter.SaveRequest, IFdtParameter12.SaveRequest 
            FDTJobConfig = 12,  // IPropertiesConfig.Config, IDtmProperties.ShowConfigurationDialog
            FDTJobGetActiveXGuid = 13, // IPropertiesConfig.ActiveXGuid
            FDTJobGetActiveXProgId = 14, // IPropertiesConfig.ActiveXProgId
            FDTJobGetDocumentation = 15, // IDocuments.GetDocumentation
            FDTJobGetFunctions = 16, // IFdtFunctions.GetFunctions
            FDTJobGetParameters = 17, // iDtmParameter.GetParameters
            FDTJobInitNew = 18, // iDtmInitialize.InitNew, IDtmProperties.AddDtmFromCatalog
            FDTJobOnAbort = 19, // IFdtParameter12.OnAbort
            FDTJobOnApplicationClosed = 20, // iDtmInitialize.OnApplicationClosed
            FDTJobOnChildParameterChanged = 21, // iDtmInformation.OnChildParameterChanged
            FDTJobChannelScanRequest = 22, // IFdtChannel.ScanRequest
            FDTJobChannelValidateAddChild = 23, // IFdtChannel.ValidateAddChild
            FDTJobChannelAddChild = 24, // IFdtChannel.AddChild
            FDTJobChannelValidateRemoveChild = 25, // IFdtChannel.ValidateRemoveChild
            FDTJobChannelRemoveChild = 26, // IFdtChannel.RemoveChild
            FDTJobChannelOnAbort = 27, // IFdtChannel.OnAbort
            FDTJobSetCommunication = 28, // IFdtCommunication.SetCommunication, IDtmProperties.SetCommunication
            FDTJobSetLanguage = 29, // IFDTLanguage.SetGUILanguageCulture
            FDTJobPrivateDialogEnabled = 30, // iDtmDynamic.PrivateDialogEnabled
            FDTJobOnOnlineStateChange = 31, // iDtmDynamic.OnOnlineStateChange
            FDTJobConnectRequest = 32, // iDtmCommunication.ConnectRequest
            FDTJobChannelConnectRequest = 33, // IFdtCommChannel.ConnectRequest
            FDTJobDisconnectRequest = 34, // iDtmCommunication.DisconnectRequest
            FDTJobChannelDisconnectRequest = 35, // IFdtCommChannel.DisconnectRequest
            FDTJobTransactionRequest = 36, // iDtmCommunication.TransactionRequest
            FDTJobChannelOnTransactionResponse = 37, // IFdtCommChannel.OnTransactionResponse
            FDTJobInvokeFunctionRequest = 38, // iDtmFunction.InvokeFunctionRequest
            FDTJobOnConnectResponse = 39, // IFdtCommunication.OnConnectResponse
            FDTJobOnDisconnectResponse = 40, // IFdtCommunication.OnDisconnectResponse
            FDTJobOnLockDataset = 41, // IFdtDynamic.OnLockDataset
            FDTJobOnParameterChanged = 42, // IFdtDynamic.OnParameterChanged
            FDTJobOnTransactionResponse = 43, // iDtmCommunication.OnTransactionResponse
            FDTJobOnUnlockDataset = 44, // IFdtDynamic.OnUnlockDataset
            FDTJobSetParameters = 45, // iDtmParameter.SetParameters
            FDTJobChannelTransactionRequest = 46, // IFdtCommChannel.TransactionRequest
            FDTJobChannelGetParameters = 47, // iDtmParameter.GetParameters
            FDTJobChannelSetParameters = 48, // iDtmParameter.SetParameters
            FDTJobEnvironment = 49, // iDtmInformation.GetEnvironment, iDtmInformation.SetEnvironment
            FDTJobOnDownloadFinished = 50, // IFdtParameter.OnDownloadFinished
            FDTJobOnUploadFinished = 51, // IFdtParameter.OnUploadFinished
            FDTJobOnInvokedFunctionFinished = 52, // iDtmFunction.OnInvokedFunctionFinished
            FDTJobChannelOnConnectResponse = 53, // iDtmCommunication.OnConnectResponse
            FDTJobChannelOnDisconnectResponse = 54, // iDtmCommunication.OnDisconnectResponse
            FDTJobOnProgress = 55, // FDTJobOnProgress
        }

        #endregion ENUMS

        #region Constructors
        /// <summary>
        /// Builds the base description as enum name, colon, then the caller's text. For example,
        /// FDTJobOnConnectResponse with an empty description gives "FDTJobOnConnectResponse:". The
        /// priority goes to AsyncJob unchanged.
        /// </summary>
        internal clsFDTJob(AsyncJob.enumPriority ePriority, int iJobTypeID, string strJobTypeDescription, delAsyncJobExecute delExecutor, enumJob eJob) :
            base(ePriority, iJobTypeID, (eJob.ToString() + ":" + strJobTypeDescription), delExecutor)
        {                          
            JobIdentifier = eJob;
        }

        /// <summary>
        /// Same as the overload above, but only the id, description and executor are forwarded, so
        /// AsyncJob decides the priority.
        /// </summary>
        internal clsFDTJob(int iJobTypeID, string strJobTypeDescription, delAsyncJobExecute delExecutor, enumJob eJob) :
            base(iJobTypeID, (eJob.ToString() + ":" + strJobTypeDescription), delExecutor)
        {
            JobIdentifier = eJob;
        }

        #endregion Constructors

        #region Properties ************************************************************************

        /// <summary>
        /// Set once in the constructor. It is kept separate from the numeric job type id passed to
        /// AsyncJob, and two job classes may share one id while differing here.
        /// </summary>
        internal enumJob JobIdentifier { get; }

        #endregion Properties *********************************************************************
   }
}
