using System;
using System.Runtime.InteropServices;

namespace ValleLia.Shading
{
	/// <summary>
	/// 位置と法線の頂点構造体
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct POSITION_NORMAL
	{
		/// <summary>
		/// Sequential layout of six floats, 24 bytes: position x, y, z then normal Nx, Ny, Nz, for
		/// passing as raw vertex data.
		/// </summary>
		public float x, y, z;
		public float Nx, Ny, Nz;
	}
}
