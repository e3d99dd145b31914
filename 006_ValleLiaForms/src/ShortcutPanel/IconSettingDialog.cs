/*
 * Saves images as PNG icon files in the library's LibraryImages folder and returns the file path.
 * Both the file and the image overloads end in the keyed overload, which creates the folder and
 * writes key.png. The other two overloads only load the image or create a new key.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ValleLia.Forms.ShortcutPanel
{
	/// <summary>
	/// ライブラリのユーザー・アイコンのファイルを作る（LibraryImages フォルダに PNG で保存）
	/// </summary>
	public static class IconSettingDialog
	{
		/// <summary>
		/// ユーザー・アイコンの保存先
		/// </summary>
		private static string UserImageFolder
		{
			get { return ShortcutPanel.LibraryPath + @"LibraryImages\"; }
		}

		/// <summary>
		/// 画像ファイルを読み込み、新しい名前でユーザー・アイコンとして保存する。読めなければ null。
		/// </summary>
		public static string CreateUserImageFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
				return null;
			// Image.FromFile throws OutOfMemoryException for a file GDI+ cannot read as an image.
			// The loaded image is disposed once its PNG copy has been written.
			try
			{
				using (Image image = Image.FromFile(fileName))
				{
					return CreateUserImageFile(image);
				}
			}
			catch (OutOfMemoryException)
			{
				// 画像でないファイル
				return null;
			}
		}

		/// <summary>
		/// 画像を新しい名前でユーザー・アイコンとして保存する
		/// </summary>
		public static string CreateUserImageFile(Image image)
		{
			if (image == null)
				return null;
			// The "N" format gives 32 hex digits without hyphens, so every call gets a new key.
			return CreateUserImageFile(Guid.NewGuid().ToString("N"), image);
		}

		/// <summary>
		/// 画像を指定した名前でユーザー・アイコンとして保存する（同じ名前は上書き）
		/// </summary>
		public static string CreateUserImageFile(string key, Image image)
		{
			if (image == null || string.IsNullOrEmpty(key))
				return null;
			Directory.CreateDirectory(UserImageFolder);
			// The key is lower-cased, so keys that differ only in case write to the same file and
			// overwrite each other.
			string path = UserImageFolder + key.ToLowerInvariant() + ".png";
			using (Bitmap bitmap = new Bitmap(image))
			{
				bitmap.Save(path, ImageFormat.Png);
			}
			return path;
		}
	}
}
