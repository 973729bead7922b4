// Stand-in for the FDT 1.2 interfaces (namespace Jigfdt.Fdt100) of the FDT interface assembly, which cannot be had here.
// Interfaces only, with the members the project uses: a project class that implements one decides its signatures,
// the frame-side ones (IFdtContainer, IDtmEvents, IDtmScanEvents, IFdtTopology, IFdtActiveX, IFdtDialog) take theirs from the call sites.
namespace Jigfdt.Fdt100
{
	// ---- implemented by the DTM ----

	public interface IFdtDTM
	{
	}

	/// <summary>
	/// IDtm and the other interfaces here have no COM identity (no ComImport or Guid attribute),
	/// unlike the FDT 1.2 interfaces, which are COM interfaces with fixed IIDs, so a COM object
	/// from a real frame or DTM cannot be cast to or called through these types.
	/// </summary>
	public interface IDtm : IFdtDTM
	{
		bool Config(string userInfo);
		bool Environment(string systemTag, IFdtContainer container);
		string GetFunctions(string operationState);
		bool InitNew(string deviceType);
		bool InvokeFunctionRequest(string invokeId, string functionCall);
		bool PrepareToDelete();
		bool PrepareToRelease();
		bool PrepareToReleaseCommunication();
		bool PrivateDialogEnabled(bool enabled);
		bool ReleaseCommunication();
		bool SetCommunication(IFdtCommunication communication);
		bool SetLanguage(int languageId);
	}

	public interface IDtmParameter
	{
		string GetParameters(string parameterPath);
		bool SetParameters(string parameterPath, string FdtXmlDocument);
	}

	public interface IDtmInformation
	{
		string GetInformation();
	}

	public interface IDtmActiveXInformation
	{
		string GetActiveXGuid(string functionCall);
		string GetActiveXProgId(string functionCall);
	}

	public interface IDtmDocumentation
	{
		string GetDocumentation(string strXMLFDTFunctionCall);
	}

	public interface IDtmChannel
	{
		IFdtChannelCollection GetChannels();
	}

	public interface IDtmOnlineParameter
	{
		bool UploadRequest(string invokeId, string parameterPath);
		bool DownloadRequest(string invokeId, string parameterPath);
		bool CancelAction(string invokeId);
	}

	public interface IDtmActiveXControl
	{
		bool Init(string invokeId, string functionCall, IDtm dtm);
		bool PrepareToRelease();
	}

	/// <summary>Notifications from the frame to the DTM.</summary>
	public interface IFdtEvents
	{
		void OnChildParameterChanged(string systemTag);
		void OnLockDataSet(string systemTag, string userName);
		void OnParameterChanged(string systemTag, string parameter);
		bool OnUnlockDataSet(string systemTag, string userName);
	}

	public interface IFdtCommunicationEvents
	{
		void OnConnectResponse(string invokeId, string response);
		void OnDisconnectResponse(string invokeId, string response);
		void OnTransactionResponse(string invokeId, string response);
		void OnAbort(string communicationReference);
	}

	public interface IFdtChannel
	{
		string GetChannelParameters(string parameterPath, string protocolId);
		bool SetChannelParameters(string parameterPath, string protocolId, string XmlDocument);
		string GetChannelPath();
	}

	public interface IFdtChannelCollection
	{
		System.Collections.IEnumerator GetEnumerator();
		int Count { get; }
		IFdtChannel get_Item(ref object pvarIndex);
	}

	public interface IFdtCommunication
	{
		void Abort(string fieldbusFrame);
		bool ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame);
		bool DisconnectRequest(string invokeId, string fieldbusFrame);
		string GetSupportedProtocols();
		bool SequenceBegin(string fieldbusFrame);
		bool SequenceStart(string fieldbusFrame);
		bool SequenceEnd(string fieldbusFrame);
		bool TransactionRequest(string invokeId, string fieldbusFrame);
	}

	public interface IFdtChannelSubTopology
	{
		bool ScanRequest(string invokeId);
		void OnAddChild(string childsystemTag);
		void OnRemoveChild(string childsystemTag);
		bool ValidateAddChild(string childsystemTag);
		bool ValidateRemoveChild(string childsystemTag);
	}

	/// <summary>Spelt as the project's implementer spells it.</summary>
	public interface IFdtChannelSubTopology2
	{
		string SetChildrenAdresses(string dtmDeviceList);
	}

	public interface IFdtChannelScan
	{
		bool ScanRequest(string invokeId, string request);
		bool CancelAction(string invokeId);
	}

	public interface IFdtChannelActiveXInformation
	{
		string GetChannelFunctions(string operationState);
		string GetChannelActiveXGuid(string functionCall);
		string GetChannelActiveXProgId(string functionCall);
	}

	public interface IFdtFunctionBlockData
	{
		string GetFBInstanceData(string systemTag);
		bool SelectFBInstance(string systemTag);
	}

	// ---- implemented by the frame ----

	public interface IFdtContainer
	{
		string GetXmlSchemaPath();
		bool LockDataSet(string systemTag);
		bool UnlockDataSet(string systemTag);
		bool SaveRequest(string systemTag);
	}

	public interface IDtmEvents
	{
		void OnApplicationClosed(string invokeId);
		void OnDownloadFinished(string invokeId, bool success);
		void OnErrorMessage(string systemTag, string errorMessage);
		void OnFunctionChanged(string systemTag);
		void OnInvokedFunctionFinished(string invokeId, bool success);
		void OnOnlineStateChanged(string systemTag, bool onlineState);
		void OnParameterChanged(string systemTag, string parameter);
		void OnPreparedToRelease(string systemTag);
		void OnPreparedToReleaseCommunication(string systemTag);
		void OnProgress(string systemTag, string title, short percent, bool show);
		void OnScanResponse(string invokeId, string response);
		void OnUploadFinished(string invokeId, bool success);
	}

	public interface IDtmScanEvents
	{
		void OnScanResponse(string invokeId, string response);
	}

	public interface IFdtTopology
	{
		string CreateChild(string deviceInfo, string channelPath);
		bool DeleteChild(string systemTag, string channelPath);
		bool MoveChild(string systemTag, string destinationPath);
		string GetParentNodes(string systemTag);
		string GetChildNodes(string systemTag, string channelPath);
		IDtm GetDtmForSystemTag(string systemTag);
		bool ReleaseDtmForSystemTag(string systemTag);
		string GetDtmInfoList();
	}

	public interface IFdtActiveX
	{
		bool OpenActiveXControlRequest(string systemTag, string functionCall);
		void CloseActiveXControlRequest(string invokeId);
	}

	public interface IFdtDialog
	{
		string UserDialog(string systemTag, string userDialog);
	}
}
