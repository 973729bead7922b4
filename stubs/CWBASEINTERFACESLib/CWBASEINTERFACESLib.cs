// Stand-in for the interop assembly CWBASEINTERFACESLib (type library CWBASEINTERFACES: the contract between a DTM and
// its GUI container), which cannot be had here. Interfaces only, with the signatures of the project classes that implement them.
namespace CWBASEINTERFACESLib
{
	public interface ICWGUIConnProvider
	{
		ICWGUIConnector GetGuiConnector();
	}

	public interface ICWGUIConnector
	{
		bool OnInit(string invokeId, string functionCall);
		string GetInnerControlGUID(string invokeId, string functionCall);
		void OnInnerControlCreated(string invokeId, object ctlInner);
		bool OnPrepareToRelease(string invokeId);
		void OnError(string invokeId, string Message);
	}

	public interface ICWGUIConnector2
	{
		void SetGuiInformer(string invokeId, ICWGUIInformer pInformer);
	}

	public interface ICWGUIInformer
	{
		void SetCustomLock(byte colBGRed, byte colBGGreen, byte colBGBlue, string bstrImagePath, bool bTransparent);
		void SetStatusPart(int iPart, int idIcon, string bstrText);
		void SetCustomStatusPart(int iPart, string bstrIconPath, string bstrText, int nWidth);
		void OnStateChanged(int iState);
		void SetLock(bool bLock);
	}

	public interface ICWGUILicense
	{
		void SetLicenseStatus(bool bShowStatus, int iStatusHeight, bool bUseExternBitmap, string bstrImagePath, int iTextXPos, string bstrText, int colFGRed, int colFGGreen, int colFGBlue, int colBGRed, int colBGGreen, int colBGBlue, string strFontName, int iFontHeight, bool bBold, bool bItalic);
	}
}
