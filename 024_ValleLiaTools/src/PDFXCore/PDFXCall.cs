/*
 * Declares fixed-size value types for unmanaged C++ classes, so managed code can hold and pass
 * them by value with the exact byte size. Each struct uses sequential layout, NativeCppClass to
 * mark it as unmanaged, an explicit Size and a single private field. The Size, not the field, sets
 * how many bytes a value takes, so changing a Size changes every copy and every interop signature
 * that carries it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PDFXCore
{
    #region
    /// <summary>
    /// Size = 8 equals the width of the one long field, so each of these handle-sized structs
    /// carries exactly eight bytes and no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct IPXC_ActionsList
    {
        long handle;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct IPXC_Action
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_Bookmark
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_OCContext
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_Content
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IIXC_Inst
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_Inst
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IAUX_Inst
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXS_Inst
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IBitSet
	{
		long handle;
	}

	/// <summary>
	/// Size = 48 reserves 48 bytes although only one 8-byte double is declared; the other 40 bytes
	/// exist in the layout but no field names them. UnsafeValueType marks the type as holding an
	/// unmanaged buffer.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 48)]
	[NativeCppClass]
	[UnsafeValueType]
	public struct PXC_Matrix
	{
		double value;
	}

	/// <summary>
	/// Same pattern with 32 bytes: the 8-byte double covers the first quarter.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct PXC_Rect
	{
		double value;
	}

	/// <summary>
	/// 48 bytes with a single 8-byte long, leaving 40 unnamed bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 48)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct PXC_Destination
	{
		long value;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
    internal struct IIXC_Page
    {
        long handle;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_Document
	{
		long handle;
	}

	/// <summary>
	/// Only this struct and PXC_Matrix are public; the rest stay internal to the assembly.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	public struct IPXC_Page
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IProgressMon
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_ContentCreator
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_DocAuthCallback
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_DocumentInfo
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_Font
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_Image
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_PageRenderParams
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_Pages
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_DocumentProps
	{
		long handle;
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IPXC_UndoRedoData
	{
		long handle;
	}
    #endregion
}

namespace std
{
	/// <summary>
	/// Each std type reserves 24 bytes while declaring one 8-byte long.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	[NativeCppClass]
	internal struct exception
	{
		long value;
	}

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	[NativeCppClass]
	internal struct bad_alloc
	{
		long value;
	}

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	[NativeCppClass]
	internal struct bad_array_new_length
	{
		long value;
	}
}
