/*
 * Caches LightDistributionData objects in a dictionary keyed by unique key. Files are looked up
 * first in the Lorvolin folder, then in the standard folder, and entries are persisted to XML
 * files and to a SettingsProvider under "LpLightDistributionDatas." keys. When two versions
 * compete, LastDate decides which one is kept. Only the file lookup takes a lock on the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ValleLia.Tools
{
	public class LightDistributionDatas : Dictionary<string, LightDistributionData>
	{
		public LightDistributionDatas()
		{
		}

		//
		//XMLファイルの一覧データを探して CLDs に突っ込み、なかったら null
		//
		public LightDistributionData GetLightDistributionDataFromFile(string folderPathStandard, string folderPathLorvolin, string uniqueKey, SpotPartsTreeLanguage language)
		{
			if (string.IsNullOrEmpty(uniqueKey))
			{
				return null;
			}

			// Non-JP requests skip the cache both on read and on write, so they always go to disk.
			lock (this)
			{
				bool standardFile = false;
				if (language == SpotPartsTreeLanguage.JP)
				{
					// 日本語なら記憶しているコレクションを探す
					// ないなと思ったら今シーズンのファイルを探す
					// なくて なら Standardフォルダの 去年のファイルを探す
					if (ContainsKey(uniqueKey))
					{
						return this[uniqueKey];
					}
				}

				// ファイルは「今シーズンの」から探す
				LightDistributionData dat;
				// Folder and file name are joined by plain concatenation, so each folder path must
				// end with a separator.
				string path = folderPathLorvolin + LightDistributionData.GetFileName(uniqueKey);
				if (!File.Exists(path))
				{
					standardFile = true;
					// 次に「去年の」を探す
					path = folderPathStandard + LightDistributionData.GetFileName(uniqueKey);
					if (!File.Exists(path))
					{
						return null;
					}
				}

				dat = new LightDistributionData();
				if (!dat.LoadXml(path))
				{
					return null;
				}
				// Entries loaded from the standard folder are flagged, so the save methods below
				// never write them to files.
				dat.StandardData = standardFile;

				if (language == SpotPartsTreeLanguage.JP)
				{
					this[uniqueKey] = dat;
				}
				return dat;
			}
		}
		public LightDistributionData GetLightDistributionDataFromFile(string folderPathStandard, string folderPathLorvolin, string uniqueKey)
		{
			return GetLightDistributionDataFromFile(folderPathStandard, folderPathLorvolin, uniqueKey, SpotPartsTreeLanguage.JP);
		}

		//
		//記憶しているコレクションに照明器具を加える
		//
		public bool SetLightDistributionDataToFile(LightDistributionData data)
		{
			LightDistributionData dat = null;
			if (data == null)
			{
				return false;
			}
			string key = data.UniqueKey;
			if (string.IsNullOrEmpty(key))
			{
				return false;
			}
			dat = null;
			if (TryGetValue(key, out dat))
			{
				DateTime currentChangeDate = dat.LastDate;
				// Equal dates are rejected, so an entry replaces a cached one only when its date
				// is strictly newer. An entry without LAST_DATE never replaces an existing one.
				if (data.LastDate <= currentChangeDate)
				{
					return false;
				}
			}
			this[key] = data;
			return true;
		}

		//
		//指定の folderPath フォルダに照明器具データを記録し、記憶用コレクションにも加える
		//
		public bool SetLightDistributionDataToFile(string folderPath, LightDistributionData data)
		{
			if (data == null)
			{
				return false;
			}
			string key = data.UniqueKey;
			if (string.IsNullOrEmpty(key))
			{
				return false;
			}

			//フォルダの作成
			if (!Directory.Exists(folderPath))
			{
				// The folder is created even for standard data that is then not written.
				Directory.CreateDirectory(folderPath);
			}

			//Standardデータはファイルに記録できない
			if (!data.StandardData)
			{
				string path = folderPath + data.GetFileName();

				//ファイルがあったら中身を新しいものにする
				if (File.Exists(path))
				{
					LightDistributionData dat;
					if (ContainsKey(key))
					{
						dat = this[key];
					}
					else
					{
						dat = new LightDistributionData();
						dat.LoadXml(path);
					}

					DateTime currentChangeDate = data.LastDate;
					// When the cached or on-disk version is newer, true is returned without saving
					// or caching. On equal dates the incoming data overwrites the file.
					if (dat.LastDate > currentChangeDate)
					{
						return true;
					}
				}

				//ファイルに記録する
				// そんなに大量に加わらないから、毎回ファイル書き込み
				if (!data.SaveXml(path))
				{
					return false;
				}
			}

			//記憶用コレクションに記録
			this[key] = data;
			return true;
		}

		//
		//レジストリに記録された器具情報を記憶用コレクションに読み込む
		//
		public void Load(SettingsProvider setting)
		{
			//メモリ上をクリア
			string key;
			string value;
			Clear();

			//レジストリ内の記憶個数
			int maxCount = 0;
			setting.GetValue("LpLightDistributionDatas.Count", ref maxCount);
			int i = 0;
			if (0 < maxCount)
			{
				do
				{
					key = "";
					setting.GetValue("LpLightDistributionDatas." + i + ".Key", ref key);

					value = "";
					setting.GetValue("LpLightDistributionDatas." + i + ".Value", ref value);

					// Entries with an empty key or value are skipped. The stored key is used as
					// is, not recomputed from UniqueKey. Malformed XML makes LoadFromString throw.
					if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
					{
						LightDistributionData data = new LightDistributionData();
						data.LoadFromString(value);
						this[key] = data;
					}

					i++;
				} while (i < maxCount);
			}
		}

		//
		//記憶用コレクションの器具情報をレジストリに記録する
		//
		public void Save(SettingsProvider setting)
		{
			int index = 0;
			string key;
			string value;

			//先に出ていない可能性もあるので古いデータは全部消す
			setting.RemoveStartsWith("LpLightDistributionDatas.");
			foreach (string ky in Keys)
			{
				key = ky;
				setting.SetValue("LpLightDistributionDatas." + index + ".Key", key);
				value = ((XmlDocument)this[key].Document).OuterXml;
				setting.SetValue("LpLightDistributionDatas." + index + ".Value", value);
				index++;
			}
			setting.SetValue("LpLightDistributionDatas.Count", index);
		}

		public void SaveFile(string folder)
		{
			//フォルダの作成
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}

			//値を走査
			foreach (LightDistributionData val in Values)
			{
				if (!val.StandardData)
				{
					string path = folder + val.GetFileName();
					// Existing files are never overwritten; only entries missing on disk are
					// written.
					if (!File.Exists(path))
					{
						val.SaveXml(path);
					}
				}
			}
		}

		//
		//他の一覧データを統合する
		//
		public void Marge(LightDistributionDatas datas)
		{
			if (datas == null || datas.Count == 0)
			{
				return;
			}

			string key;

			//統合元の一覧データを記憶する
			foreach (LightDistributionData dat in datas.Values)
			{
				if (dat.StandardData)
				{
					continue;
				}
				key = dat.UniqueKey;
				if (string.IsNullOrEmpty(key))
				{
					continue;
				}
				if (ContainsKey(key))
				{
					// Ties go to the incoming data, unlike the single-argument
					// SetLightDistributionDataToFile, which needs a strictly newer date. Standard
					// entries and entries without a key are never taken over.
					if (this[key].LastDate > dat.LastDate)
					{
						//統合元のほうが新しくないので吸収しない
						continue;
					}
				}
				this[key] = dat;
			}
		}
	}
}
