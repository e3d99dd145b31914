/*
 * Keeps, in a small XML file, the locations of three folders: per-user data, shared data and
 * temporary files. Each folder is stored as a pair: the folder in use before, and the folder to
 * use next. An empty string always stands for the default folder. Format turns a default path into
 * "" before storing, and Resolve turns "" back into the default path before comparing. ShouldCopy*
 * reports a pending move when a resolved pair differs. Reset and RoadRebroLocalSettings set such
 * pairs and save at once, while changes made through the properties need an explicit Save. The
 * constructor reads the file immediately.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace ValleLia.Forms
{
	/// <summary>
	/// 環境ファイル（パソコンアカウントごと／パソコンごとに共通）とキャッシュの保存先の設定。
	/// 設定ファイルは保存先に左右されない決まった場所（ローカル・アプリケーション・データの会社名\製品名）に置く。
	/// 既定の保存先は空文字で記録する。Before* は移す前の保存先、After* は次の起動から使う保存先で、
	/// 両者が違う間は、次の起動で Before から After へ中身を移す（ShouldCopy*）。
	/// </summary>
	public class LocalFileSaveDirectorySetting
	{
		private const string RootName = "LocalFileSaveDirectorySetting";

		/// <summary>
		/// 設定ダイアログでの既定の保存先の表示
		/// </summary>
		private const string InitialSettingPlaceHolder = LanguageText.LocalFileSaveDirectorySettingPanel.InitialSettingPlaceHolder;

		private readonly string companyName;
		private readonly string productName;
		private readonly string settingFileName;

		public LocalFileSaveDirectorySetting(string companyName, string productName, bool academic)
		{
			// Null names become empty strings so that Path.Combine still works.
			this.companyName = companyName ?? string.Empty;
			this.productName = productName ?? string.Empty;
			// アカデミック版は製品版と別の設定ファイルを使う
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), this.companyName, this.productName);
			settingFileName = Path.Combine(folder, academic ? "LocalFileSaveDirectorySetting.Academic.xml" : "LocalFileSaveDirectorySetting.xml");
			Reload();
		}

		public string BeforeLocalDataDirectory { get; set; }
		public string AfterLocalDataDirectory { get; set; }
		public string BeforeCommonDataDirectory { get; set; }
		public string AfterCommonDataDirectory { get; set; }
		public string BeforeTemporaryDirectory { get; set; }
		public string AfterTemporaryDirectory { get; set; }

		public string DefaultLocalDataDirectoryPath
		{
			// Example: company "A" and product "B" give LocalApplicationData\A\B, which is also
			// the folder holding the settings file.
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, productName); }
		}

		public string DefaultCommonDataDirectoryPath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), companyName, productName); }
		}

		public string DefaultTemporaryDirectoryPath
		{
			// Unlike the other two defaults, this one uses only the product name, placed under the
			// user's temp folder.
			get { return Path.Combine(Path.GetTempPath(), productName); }
		}

		public bool ShouldCopyLocalDataDirectory
		{
			get { return ShouldCopy(BeforeLocalDataDirectory, AfterLocalDataDirectory, DefaultLocalDataDirectoryPath); }
		}

		public bool ShouldCopyCommonDataDirectory
		{
			get { return ShouldCopy(BeforeCommonDataDirectory, AfterCommonDataDirectory, DefaultCommonDataDirectoryPath); }
		}

		public bool ShouldCopyTemporaryDirectory
		{
			get { return ShouldCopy(BeforeTemporaryDirectory, AfterTemporaryDirectory, DefaultTemporaryDirectoryPath); }
		}

		public bool IsDefaultLocalDataDirectory(string path)
		{
			return IsDefault(path, DefaultLocalDataDirectoryPath);
		}

		public bool IsDefaultCommonDataDirectory(string path)
		{
			return IsDefault(path, DefaultCommonDataDirectoryPath);
		}

		public bool IsDefaultTemporaryDirectory(string path)
		{
			return IsDefault(path, DefaultTemporaryDirectoryPath);
		}

		/// <summary>
		/// 記録する形にする（既定の保存先は空文字、それ以外は末尾の区切りを除いた完全パス）
		/// </summary>
		public string FormattedLocalDataForXml(string path)
		{
			return Format(path, DefaultLocalDataDirectoryPath);
		}

		public string FormattedCommonDataForXml(string path)
		{
			return Format(path, DefaultCommonDataDirectoryPath);
		}

		public string FormattedTemporaryForXml(string path)
		{
			return Format(path, DefaultTemporaryDirectoryPath);
		}

		/// <summary>
		/// 設定ファイルを読み直す（無ければすべて既定）
		/// </summary>
		public void Reload()
		{
			XElement root = null;
			// A missing file, or one that is not valid XML, leaves root null, and every value then
			// reads as "" (the default). Only XmlException is caught here; other errors from
			// loading propagate.
			if (File.Exists(settingFileName))
			{
				try
				{
					root = XDocument.Load(settingFileName).Root;
				}
				catch (System.Xml.XmlException)
				{
					root = null;
				}
			}
			BeforeLocalDataDirectory = Read(root, "BeforeLocalDataDirectory");
			AfterLocalDataDirectory = Read(root, "AfterLocalDataDirectory");
			BeforeCommonDataDirectory = Read(root, "BeforeCommonDataDirectory");
			AfterCommonDataDirectory = Read(root, "AfterCommonDataDirectory");
			BeforeTemporaryDirectory = Read(root, "BeforeTemporaryDirectory");
			AfterTemporaryDirectory = Read(root, "AfterTemporaryDirectory");
		}

		/// <summary>
		/// 設定ファイルに書く
		/// </summary>
		public void Save()
		{
			XElement root = new XElement(RootName,
				new XElement("BeforeLocalDataDirectory", BeforeLocalDataDirectory ?? string.Empty),
				new XElement("AfterLocalDataDirectory", AfterLocalDataDirectory ?? string.Empty),
				new XElement("BeforeCommonDataDirectory", BeforeCommonDataDirectory ?? string.Empty),
				new XElement("AfterCommonDataDirectory", AfterCommonDataDirectory ?? string.Empty),
				new XElement("BeforeTemporaryDirectory", BeforeTemporaryDirectory ?? string.Empty),
				new XElement("AfterTemporaryDirectory", AfterTemporaryDirectory ?? string.Empty));
			// Creates the folder on first save; Directory.CreateDirectory does nothing if the
			// folder already exists.
			Directory.CreateDirectory(Path.GetDirectoryName(settingFileName));
			new XDocument(root).Save(settingFileName);
		}

		/// <summary>
		/// すべて既定の保存先に戻す。既定でない保存先があった時だけ、今の保存先を移す前の保存先として記録して保存し、true を返す。
		/// </summary>
		public bool Reset()
		{
			bool changed = false;
			// Example: After "D:\Data" becomes Before "D:\Data" with After "", so
			// ShouldCopyLocalDataDirectory turns true and the next start moves the data back to
			// the default. Entries that are already default are left untouched, including their
			// Before value.
			if (!IsDefaultLocalDataDirectory(AfterLocalDataDirectory))
			{
				BeforeLocalDataDirectory = AfterLocalDataDirectory;
				AfterLocalDataDirectory = string.Empty;
				changed = true;
			}
			if (!IsDefaultCommonDataDirectory(AfterCommonDataDirectory))
			{
				BeforeCommonDataDirectory = AfterCommonDataDirectory;
				AfterCommonDataDirectory = string.Empty;
				changed = true;
			}
			if (!IsDefaultTemporaryDirectory(AfterTemporaryDirectory))
			{
				BeforeTemporaryDirectory = AfterTemporaryDirectory;
				AfterTemporaryDirectory = string.Empty;
				changed = true;
			}
			if (changed)
				Save();
			return changed;
		}

		/// <summary>
		/// 読み込んだ環境設定（LocalFilaSaveDirectorySetting.Common／Local／Temporary、既定は空文字か「初期設定」）の保存先を取り込む。
		/// 今の保存先と違うものがあれば、移す前の保存先として今の保存先を記録して保存し、true を返す。
		/// </summary>
		public bool RoadRebroLocalSettings(ValleLia.Application.LocalSettingsData settings, string commonData, string localData, string temporary)
		{
			bool changed = false;
			string value = Imported(settings, "LocalFilaSaveDirectorySetting.Common");
			// Example: an imported value of "" resolves to the default common path. If the running
			// common folder is "E:\Shared", the two differ, so Before becomes "E:\Shared" and
			// After becomes "". A missing key (null) leaves that folder unchanged.
			if (value != null && !SamePath(Resolve(value, DefaultCommonDataDirectoryPath), commonData))
			{
				BeforeCommonDataDirectory = FormattedCommonDataForXml(commonData);
				AfterCommonDataDirectory = FormattedCommonDataForXml(value);
				changed = true;
			}
			value = Imported(settings, "LocalFilaSaveDirectorySetting.Local");
			if (value != null && !SamePath(Resolve(value, DefaultLocalDataDirectoryPath), localData))
			{
				BeforeLocalDataDirectory = FormattedLocalDataForXml(localData);
				AfterLocalDataDirectory = FormattedLocalDataForXml(value);
				changed = true;
			}
			value = Imported(settings, "LocalFilaSaveDirectorySetting.Temporary");
			if (value != null && !SamePath(Resolve(value, DefaultTemporaryDirectoryPath), temporary))
			{
				BeforeTemporaryDirectory = FormattedTemporaryForXml(temporary);
				AfterTemporaryDirectory = FormattedTemporaryForXml(value);
				changed = true;
			}
			if (changed)
				Save();
			return changed;
		}

		/// <summary>
		/// 読み込んだ設定の値（キーが無ければ null、「初期設定」は空文字）
		/// </summary>
		private static string Imported(ValleLia.Application.LocalSettingsData settings, string key)
		{
			if (settings == null || settings.LocalSettings == null || !settings.LocalSettings.ContainsKey(key))
				return null;
			string value = settings.LocalSettings[key] ?? string.Empty;
			// The placeholder that the settings dialog shows for the default folder is mapped to
			// "", the stored form of the default.
			return value == InitialSettingPlaceHolder ? string.Empty : value;
		}

		private static string Read(XElement root, string name)
		{
			XElement element = root != null ? root.Element(name) : null;
			// A missing element reads as "" (the default), not null.
			return element != null ? element.Value : string.Empty;
		}

		private static string Resolve(string path, string defaultPath)
		{
			return string.IsNullOrEmpty(path) ? defaultPath : path;
		}

		private static bool IsDefault(string path, string defaultPath)
		{
			// Example: with default "C:\X", both "" and "C:\X\" count as default.
			return string.IsNullOrEmpty(path) || SamePath(path, defaultPath);
		}

		private static string Format(string path, string defaultPath)
		{
			if (IsDefault(path, defaultPath))
				return string.Empty;
			// Example: "D:\Cache\" is stored as "D:\Cache".
			return Trim(path);
		}

		private static bool ShouldCopy(string before, string after, string defaultPath)
		{
			// Example: before "" and after "D:\Data" resolve to the default path and "D:\Data",
			// which differ, so a copy is due. Before "" with after equal to the default path
			// resolve to the same folder and give false.
			return !SamePath(Resolve(before, defaultPath), Resolve(after, defaultPath)) && !string.IsNullOrEmpty(before + after);
		}

		private static string Trim(string path)
		{
			// Strips every trailing \ or /, so "D:\Data\\" becomes "D:\Data".
			return path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		}

		private static bool SamePath(string a, string b)
		{
			// Two empty values match. An empty value never matches a non-empty path, not even the
			// default, so callers must resolve "" first.
			if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
				return string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b);
			// Case is ignored, so "d:\data" and "D:\Data\" count as the same folder here.
			return string.Equals(Trim(a), Trim(b), StringComparison.OrdinalIgnoreCase);
		}
	}
}
