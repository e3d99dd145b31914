/*
 * Declares value types marked NativeCppClass, each holding one private field that nothing reads.
 * The Size given in StructLayout, not the field, sets how many bytes each type occupies.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;


[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HHOOK__ {
	private int unused;
};


[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HINSTANCE__ {
	private int unused;
};


[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HWND__ {
	private int unused;
};


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IBindCtx {
	private long unused;
};


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICLRRuntimeHost {
	private long unused;
};


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICorRuntimeHost {
	private long unused;
};


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IFileDialog {
	private long unused;
};

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IShellItem {
	private long unused;
};


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IUnknown {
	private long unused;
};


/// <summary>
/// An 8-byte field, padded out to 16 bytes by the declared size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _EXCEPTION_POINTERS {
    private long unused;
};


/// <summary>
/// One 4-byte int field, but Size = 16 makes the struct occupy 16 bytes; the explicit size pads
/// past the field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct _GUID {
   private int unused;
};

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct __s_GUID {
    private int unused;
};

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct OpaqueNativeStruct {
    private long unused;
};


namespace ModuleSupport {
	/// <summary>
	/// Same 8-byte layout as the global types above, but declared inside the ModuleSupport
	/// namespace.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct LanguageSupport {
		private long unused;
	};
}
