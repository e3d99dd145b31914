/*
 * Declares opaque blittable structs named for Direct3D 9 types, so unsafe code can hold typed
 * pointers to them, as the batch classes do.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IDirect3DTexture9 { private long handle; }

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IDirect3DIndexBuffer9 { private long handle; }

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IDirect3DDevice9 { private long handle; }

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IDirect3DVertexBuffer9 { private long handle; }

/// <summary>
/// Fixed at 64 bytes; only its leading eight bytes have a field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
public struct _D3DPRESENT_PARAMETERS_ { private long data; }
