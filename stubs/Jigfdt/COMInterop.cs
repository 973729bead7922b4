// Stand-in for the COM persistence interfaces (namespace Jigfdt.COMInterop) of the FDT interface assembly, which cannot be had here.
// Members as CWBaseDTM implements or calls them. UCOMIStream and STATSTG are System.Runtime.InteropServices' own.
using System;
using System.Runtime.InteropServices;

namespace Jigfdt.COMInterop
{
	public interface UCOMIPersist
	{
		void GetClassID(out Guid pClassID);
	}

	public interface UCOMIPersistStreamInit
	{
		void GetClassID(out Guid pClassID);
		[PreserveSig]
		int IsDirty();
		void Load([In] UCOMIStream pstm);
		void Save([In] UCOMIStream pstm, [In, MarshalAs(UnmanagedType.Bool)] bool fClearDirty);
		void GetSizeMax(out long pcbSize);
		void InitNew();
	}

	public interface UCOMIErrorLog
	{
	}

	public interface UCOMIPropertyBag
	{
		void Read(string pszPropName, out object pVar, UCOMIErrorLog pErrorLog);
		void Write(string pszPropName, ref object pVar);
	}

	public interface UCOMIPersistPropertyBag
	{
		void Load(UCOMIPropertyBag pPropBag, UCOMIErrorLog pErrorLog);
		void Save(UCOMIPropertyBag pPropBag, bool fClearDirty, bool fSaveAllProperties);
	}
}
