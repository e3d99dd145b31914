/*
 * Holds assembly-wide state: the multisample type and quality chosen at device creation, and
 * HGlobal helpers. malloc always asks for at least one byte, and free ignores null.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// このアセンブリの大域の値と関数: デバイスを作った時の深度ステンシルとマルチサンプルの形式、ヒープ
/// </summary>
internal static unsafe class Module1
{
	/// <summary>深度ステンシルの形式 (D24S8 の時だけ穴あきを描ける)</summary>
	internal static _D3DFORMAT g_AutoDepthStencilFormat = _D3DFORMAT.D3DFMT_UNKNOWN;
	internal static _D3DMULTISAMPLE_TYPE g_MultiSampleType = _D3DMULTISAMPLE_TYPE.D3DMULTISAMPLE_NONE;
	internal static uint g_MultiSampleQuality;

	internal static void* malloc(long size)
	{
		return (void*)Marshal.AllocHGlobal((IntPtr)Math.Max(1, size));
	}

	internal static void free(void* p)
	{
		if (p != null)
			Marshal.FreeHGlobal((IntPtr)p);
	}
}
