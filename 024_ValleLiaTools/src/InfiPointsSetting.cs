/*
 * Holds an enabled flag, a CAD file name, a relative-path flag and a base point, and copies them
 * between instances. It persists them two ways: as named keys through a SettingsProvider
 * (Load/Save), or as a fixed binary sequence on a stream (Read/Write). Save may store the file
 * name relative to a base folder and records this in a separate Relative key, which Load reads to
 * turn the name back into an absolute path against the same folder. Write always emits the base
 * point, while Read takes it only for versions at or above a threshold.
 */
using System;
using System.IO;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// 無限点設定クラス
	/// </summary>
	public class InfiPointsSetting
	{
		/// <summary>
		/// 無限点を有効にする
		/// </summary>
		public Boolean Enabled = false;

		/// <summary>
		/// 無限点CAD図ファイル名
		/// </summary>
		public String FileName;

		/// <summary>
		/// 相対指定を常にする
		/// </summary>
		public Boolean RelativePath = false;

		/// <summary>
		/// 基準点
		/// </summary>
		public Point BasePoint;

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public InfiPointsSetting()
		{
		}

		#endregion


		#region InfiPointsSetting のコピー

		/// <summary>
		/// InfiPointsSetting のコピー
		/// </summary>
		public InfiPointsSetting Clone()
		{
			InfiPointsSetting s = new InfiPointsSetting();
			// Clone builds a fresh instance and fills it through Copy, so both transfer all four
			// fields in the same way.
			s.Copy(this);
			return s;
		}
		/// <summary>
		/// InfiPointsSetting のコピー
		/// </summary>
		/// <param name="source">コピー元</param>
		public void Copy(InfiPointsSetting source)
		{
			this.Enabled = source.Enabled;
			this.FileName = source.FileName;
			this.RelativePath = source.RelativePath;
			this.BasePoint = source.BasePoint;
		}

		#endregion

		#region レジストリ/ファイル 入出力

		/// <summary>
		/// ファイルから設定情報を読み込む
		/// </summary>
		/// <param name="setting">SettingProvider</param>
		/// <param name="baseFolder">ファイル名Baseのフォルダー</param>
		/// <param name="service">サービス名</param>
		public void Load(SettingsProvider setting, string baseFolder, string service)
		{
			{
				Boolean value = false;
				setting.GetValue("InfiPointsSetting.Enabled", ref value);
				this.Enabled = value;
			}
			{
				string value = "";
				setting.GetValue("InfiPointsSetting.FileName", ref value);
				this.FileName = value;
			}
			{
				Boolean value = false;
				setting.GetValue("InfiPointsSetting.RelativePath", ref value);
				this.RelativePath = value;
			}
			{
				Point value = Point.Empty;
				setting.GetValue("InfiPointsSetting.BasePoint", ref value);
				Point p = value;
				this.BasePoint = p;
			}
			{
				// The Relative key, written by Save, says whether the stored name is relative. It
				// is seeded with RelativePath before the lookup. When it is true, the name is
				// resolved against baseFolder, and the stored name is kept if resolution returns
				// null.
				Boolean value = this.RelativePath;
				setting.GetValue("InfiPointsSetting.Relative", ref value);

				if (value)
				{
					string strAbsWork = StringConvert.MakeAbsolutePath(baseFolder, this.FileName);

					if (strAbsWork != null)
					{
						this.FileName = strAbsWork;
					}
				}
			}
		}

		/// <summary>
		/// ファイルに設定情報を書き込む
		/// </summary>
		/// <param name="setting">SettingProvider</param>
		/// <param name="baseFolder">ファイル名Baseのフォルダー</param>
		/// <param name="service">サービス名</param>
		public void Save(SettingsProvider setting, string baseFolder, string service)
		{
			string strRel;

			Boolean blnRelative = false;
			string strFileName = this.FileName;

			if (this.RelativePath)          // 常に相対指定
			{
				// If MakeRelativePath returns null, the absolute name is saved and Relative stays
				// false, so Load will not try to resolve it.
				strRel = StringConvert.MakeRelativePath(baseFolder, strFileName);
				if (strRel != null)
				{
					strFileName = strRel;
					blnRelative = true;
				}
			}

			setting.SetValue("InfiPointsSetting.Enabled", this.Enabled);
			setting.SetValue("InfiPointsSetting.FileName", strFileName);
			setting.SetValue("InfiPointsSetting.RelativePath", this.RelativePath);
			setting.SetValue("InfiPointsSetting.Relative", blnRelative);
			Point P = this.BasePoint;
			setting.SetValue("InfiPointsSetting.BasePoint", P);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ストリームから情報を読み込む
		/// </summary>
		/// <param name="stream">Stream</param>
		/// <param name="version">バージョン</param>
		public void Read(Stream stream, UInt32 version)
		{
			// The reader is left undisposed because disposing a BinaryReader closes the stream it
			// wraps, which the caller still owns.
			BinaryReader br = new BinaryReader(stream);
			this.Enabled = br.ReadBoolean();
			this.FileName = br.ReadString();
			this.RelativePath = br.ReadBoolean();
			// Older streams stop after RelativePath, and BasePoint then keeps whatever value it
			// had before Read.
			if (version >= 0x0B000003)
			{
				this.BasePoint.X = br.ReadDouble();
				this.BasePoint.Y = br.ReadDouble();
				this.BasePoint.Z = br.ReadDouble();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ストリームに情報を書き込む
		/// </summary>
		/// <param name="stream">Stream</param>
		public void Write(Stream stream)
		{
			BinaryWriter bw = new BinaryWriter(stream);
			bw.Write(this.Enabled);
			// BinaryWriter.Write(string) rejects null, so a null name is stored as an empty string
			// and comes back from Read as empty, not null. The field order here must match Read.
			bw.Write(this.FileName ?? "");
			bw.Write(this.RelativePath);
			bw.Write(this.BasePoint.X);
			bw.Write(this.BasePoint.Y);
			bw.Write(this.BasePoint.Z);

			GC.KeepAlive(this);
		}

		#endregion
	}
}
