/*
 * Direct3D creates Device instances and provides static helpers shared by the renderers.
 * CreateDevise returns an initialized device or null, and CreateEmptyDevise returns an
 * uninitialized one. GetErrorMessage turns HRESULT codes into readable names, and
 * OutPutDebugMessage forwards text to the application's message stock. GetFaceItem caches one
 * FaceItem per font, style, direction and string in a static dictionary under a lock; CreateBitmap
 * renders such strings with GDI+.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices.ComTypes;
using static ValleLia.Shading.DirectX;

namespace ValleLia.Shading.DirectX12
{
	/// <summary>
	/// Direct3Dクラス
	/// ・デバイスの生成
	/// </summary>
	public partial class Direct3D : IDirect3D
	{
		#region メンバー

		// 文字
		public class FaceItem
		{
			public ValleLia.Math.PointArray Vertices;
			public List<short> Indices;
			public double XMin;
			public double XMax;
		}
		/// <summary>
		/// The glyph cell size in pixels. CreateBitmap uses it for the font height and to size the
		/// bitmap.
		/// </summary>
		public const int TextValvavanSize = 96;
		/// <summary>
		/// This cache is static, so every Direct3D instance shares it. GetFaceItem adds entries and
		/// never removes them.
		/// </summary>
		static Dictionary<string, FaceItem> faceItemDictionary = new Dictionary<string, FaceItem>();

		/// <summary>
		/// Renders the string in white on black into a 32bpp ARGB bitmap. The caller receives the
		/// bitmap and must dispose it.
		/// </summary>
		static Bitmap CreateBitmap(string familyName, bool bold, bool italic, bool vertical, string @string)
		{
			// For horizontal text, width leaves one glyph cell of slack beyond the string length and
			// height is two cells, so the text drawn at a half-cell offset fits; vertical text swaps
			// the two. Example: horizontal "AB" gives a 288 x 192 bitmap.
			Bitmap bitmap = vertical
				? new Bitmap(TextValvavanSize * 2, (@string.Length + 1) * TextValvavanSize, System.Drawing.Imaging.PixelFormat.Format32bppArgb)
				: new Bitmap((@string.Length + 1) * TextValvavanSize, TextValvavanSize * 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
			g.Clear(System.Drawing.Color.Black);
			// Bold replaces Regular, and italic is OR-ed in, so bold plus italic gives Bold |
			// Italic.
			System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
			style = bold ? System.Drawing.FontStyle.Bold : style;
			if (italic)
				style |= System.Drawing.FontStyle.Italic;
			// Font size is in pixels, so a glyph is one TextValvavanSize cell tall whatever the screen
			// DPI.
			System.Drawing.Font font = new System.Drawing.Font(familyName, TextValvavanSize, style, System.Drawing.GraphicsUnit.Pixel);
			System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
			System.Drawing.StringFormat strFormat = new System.Drawing.StringFormat();
			if (vertical)
				strFormat.FormatFlags = System.Drawing.StringFormatFlags.DirectionVertical | System.Drawing.StringFormatFlags.NoClip;
			else
				strFormat.FormatFlags = System.Drawing.StringFormatFlags.NoClip;
			// The text is drawn at a half-cell offset, (48, 48), which matches the extra slack in
			// the bitmap size.
			System.Drawing.PointF point = new System.Drawing.Point(TextValvavanSize / 2, TextValvavanSize / 2);
			g.DrawString(@string, font, brush, point, strFormat);
			// The brush, font and graphics are disposed, but the bitmap stays open for the caller.
			brush.Dispose();
			font.Dispose();
			g.Dispose();
			return bitmap;
		}



		public virtual bool EnabledPerforatedEntity { get { return true; } }
		#endregion

		#region インスタンス生成メソッド


		public virtual bool IsDirectX12 { get { return true; } }

		/// <summary>
		/// IDeviceを生成する
		/// </summary>
		/// <param name="shadingPanel"></param>
		/// <returns></returns>
		public virtual IDevice CreateDevise(ShadingPanel shadingPanel)
		{
			// Returns null when Initialize fails, so callers must check the result.
			Device device = new Device();
			if (device.Initialize(shadingPanel))
				return device;
			else
				return null;
		}

		/// <summary>
		/// 空のIDeviceの生成
		/// </summary>
		/// <param name="shadingPanel"></param>
		/// <returns></returns>
		public virtual IDevice CreateEmptyDevise(ShadingPanel shadingPanel)
		{
			// Returns a device without calling Initialize.
			Device device = new Device();
			return device;
		}
		#endregion

		#region エラーメッセージメソッド
		/// <summary>
		/// エラーメッセージを得る
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		public static string GetErrorMessage(int result)
		{
			string str;
			// Codes are compared in order, and each known code formats as its name plus the hex
			// value. For example, 0x887A0005 gives "DXGI_ERROR_DEVICE_REMOVED(887A0005)". Unknown
			// codes give "ERROR(hex)".
			if (result == DXGI_ERROR_DEVICE_REMOVED)
				str = string.Format("DXGI_ERROR_DEVICE_REMOVED({0:X})", DXGI_ERROR_DEVICE_REMOVED);
			else if (result == DXGI_ERROR_DEVICE_HUNG)
				str = string.Format("DXGI_ERROR_DEVICE_HUNG({0:X})", DXGI_ERROR_DEVICE_HUNG);
			else if (result == DXGI_ERROR_DEVICE_RESET)
				str = string.Format("DXGI_ERROR_DEVICE_RESET({0:X})", DXGI_ERROR_DEVICE_RESET);
			else if (result == DXGI_ERROR_DRIVER_INTERNAL_ERROR)
				str = string.Format("DXGI_ERROR_DRIVER_INTERNAL_ERROR({0:X})", DXGI_ERROR_DRIVER_INTERNAL_ERROR);
			else if (result == DXGI_ERROR_INVALID_CALL)
				str = string.Format("DXGI_ERROR_INVALID_CALL({0:X})", DXGI_ERROR_INVALID_CALL);
			else if (result == E_OUTOFMEMORY)
				str = string.Format("E_OUTOFMEMORY({0:X})", E_OUTOFMEMORY);
			else if (result == E_INVALIDARG)
				str = string.Format("E_INVALIDARG({0:X})", E_INVALIDARG);
			else if (result == E_FAIL)
				str = string.Format("E_FAIL({0:X})", E_FAIL);
			else
				str = string.Format("ERROR({0:X})", result);
			return str;
		}

		public static void OutPutDebugMessage(string message, int hr)
		{
			// The code is appended in decimal, so E_FAIL shows as " (-2147467259)".
			ValleLia.Application.Message.IdleStock(message + string.Format(" ({0})", hr));
		}

		public static void OutPutDebugMessage(string message)
		{
			ValleLia.Application.Message.IdleStock(message);
		}
		#endregion

		#region 文字

		/// <summary>
		/// テクスチャーサーフェイスを取得する
		/// </summary>
		/// <param name="familyName"></param>
		/// <param name="bold"></param>
		/// <param name="italic"></param>
		/// <param name="vertical"></param>
		/// <param name="string"></param>
		/// <returns></returns>
		public static FaceItem GetFaceItem(string familyName, bool bold, bool italic, bool vertical, string @string)
		{
			// The lock makes the lookup, the creation and the insert one step, so threads never
			// create the same entry twice.
			lock (faceItemDictionary)
			{
				// Booleans format as "True" or "False". For example, the key for ("Serif", true,
				// false, false, "AB") is "Serif,True,False,False,AB".
				string key = string.Format("{0},{1},{2},{3},{4}", familyName, bold, italic, vertical, @string);
				if (!faceItemDictionary.ContainsKey(key))
					faceItemDictionary[key] = CreateFaceItem(familyName, bold, italic, vertical, @string);
				return faceItemDictionary[key];
			}
		}
		/// <summary>
		/// テクスチャーサーフェイスを取得する
		/// </summary>
		/// <param name="familyName"></param>
		/// <param name="bold"></param>
		/// <param name="italic"></param>
		/// <param name="vertical"></param>
		/// <param name="character"></param>
		/// <returns></returns>
		public static FaceItem GetFaceItem(string familyName, bool bold, bool italic, bool vertical, char character)
		{
			// A single character becomes a one-character string, so it shares cache entries with
			// the string overload.
			string @string = "";
			@string += character;
			return GetFaceItem(familyName, bold, italic, vertical, @string);
		}

		/// <summary>
		/// unchecked keeps the 32-bit HRESULT pattern as a negative int, so it compares directly
		/// with int results.
		/// </summary>
		private const int DXGI_ERROR_DEVICE_REMOVED = unchecked((int)0x887A0005);

		private const int DXGI_ERROR_DEVICE_HUNG = unchecked((int)0x887A0006);

		private const int DXGI_ERROR_DEVICE_RESET = unchecked((int)0x887A0007);

		private const int DXGI_ERROR_DRIVER_INTERNAL_ERROR = unchecked((int)0x887A0020);

		private const int DXGI_ERROR_INVALID_CALL = unchecked((int)0x887A0001);

		private const int E_OUTOFMEMORY = unchecked((int)0x8007000E);

		private const int E_INVALIDARG = unchecked((int)0x80070057);

		private const int E_FAIL = unchecked((int)0x80004005);

		#endregion
	}
}
