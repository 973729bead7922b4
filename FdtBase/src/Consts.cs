/*
 * Holds the library's string constants: a scope name and three message identifiers for an
 * incompatible device and for write and read errors.
 */
namespace FdtBase {
	using System.Runtime.InteropServices;
		using System;
	
		[ComVisibleAttribute(false)]
		internal  class Consts {
			public const String CLANG_SCOPE = "FdtBase";
			
#region MessageIds
			public const String CMSG_DEVICENOTCOMPATIBLE = "MsgDeviceNotCompatible";
			public const String CMSG_WRITEERROR = "MsgWriteError";
			public const String CMSG_READERROR = "MsgReadError";
#endregion
		};
}
