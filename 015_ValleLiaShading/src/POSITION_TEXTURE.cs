using System;
using System.Runtime.InteropServices;

namespace ValleLia.Shading
{
	/// <summary>
	/// 位置とテクスチャ座標の頂点構造体
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct POSITION_TEXTURE
	{
		/// <summary>
		/// Sequential layout of five floats, 20 bytes: position x, y, z then texture tu, tv, for
		/// passing as raw vertex data.
		/// </summary>
		public float x, y, z;
		public float tu, tv;
	}
}
