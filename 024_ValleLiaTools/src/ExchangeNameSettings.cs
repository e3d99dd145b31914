/*
 * Holds one named set of part-name switching rules, kept as seven dictionaries (pipes, joints,
 * valves, saya-kan, ceiling caps, fireproof kits and UB penetration kits), each mapping a part ID
 * to an ExchangeNameSetting. The dictionaries are filled either from one Shift-JIS CSV file per
 * category, through the Load*CSV methods, or from a SettingsProvider through Load, and are written
 * back through Save. Load and Save can run unnumbered or numbered; the numbered forms set
 * settingNo for the duration of the call so every key they read or write carries a ".n" suffix.
 * Lookups search the categories in a fixed order, pipes first, so an ID present in two categories
 * resolves to the earlier one. Exchange and ExchangeByFolder build on those lookups to turn a part
 * ID or folder plus a field key into a replacement name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// 切り替え設定（ファイル1つの集合）
	/// </summary>
	public class ExchangeNameSettings
	{
		/// <summary>
		/// Display name of this set. It is written by Copy and Load, read by Save and ToString, and
		/// is null until one of those or the Name setter assigns it.
		/// </summary>
		private string name;
		/// <summary>
		/// Each category dictionary is created in the constructor. Only the private Load(string,
		/// ref ...) can replace the instance, and it does so only when the field is null, so the
		/// public properties below normally keep handing out the same live objects.
		/// </summary>
		private Dictionary<string, ExchangeNameSetting> joints;//Key:部品ID,Value:名称設定
		private Dictionary<string, ExchangeNameSetting> pipes;//Key:部品ID,Value:名称設定
		private Dictionary<string, ExchangeNameSetting> valves;//Key:部品ID,Value:名称設定
		private Dictionary<string, ExchangeNameSetting> sayaKan;//Key:部品ID,Value:名称設定
		private Dictionary<string, ExchangeNameSetting> ceilingCap;//Key:部品ID,Value:名称設定
		private Dictionary<string, ExchangeNameSetting> fireproof;//Key:部品ID,Value:名称設定
		private Dictionary<string, ExchangeNameSetting> uBpenet;//Key:部品ID,Value:名称設定
		/// <summary>
		/// Key suffix for the settings store. It is "" normally and ".n" only while Load(int, ...)
		/// or Save(int, ...) runs, then reset to "", so the unnumbered Load/Save and the
		/// per-category methods use unsuffixed keys when called directly.
		/// </summary>
		private string settingNo;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ExchangeNameSettings()
		{
			// All seven dictionaries start empty, so lookups, Contains and Save work before
			// anything is loaded. Save writes Count 0 for each empty category.
			joints = new Dictionary<string, ExchangeNameSetting>();
			pipes = new Dictionary<string, ExchangeNameSetting>();
			valves = new Dictionary<string, ExchangeNameSetting>();
			sayaKan = new Dictionary<string, ExchangeNameSetting>();
			ceilingCap = new Dictionary<string, ExchangeNameSetting>();
			fireproof = new Dictionary<string, ExchangeNameSetting>();
			uBpenet = new Dictionary<string, ExchangeNameSetting>();
			settingNo = "";
		}

		/// <summary>
		/// 名前
		/// </summary>
		public string Name
		{
			// name is not initialised by the constructor, so this returns null on a fresh
			// instance.
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// 継手切り替え設定
		/// </summary>
		public void set_Joint(string path, ExchangeNameSetting value)
		{
			// The indexer assignment adds or silently replaces the entry for path. The same
			// pattern applies to every set_ method and to the this[] indexer.
			joints[path] = value;
		}

		/// <summary>
		/// 配管切り替え設定
		/// </summary>
		public void set_Pipe(string path, ExchangeNameSetting value)
		{
			pipes[path] = value;
		}

		/// <summary>
		/// 弁類切り替え設定
		/// </summary>
		public void set_Valve(string path, ExchangeNameSetting value)
		{
			valves[path] = value;
		}

		/// <summary>
		/// さや管切り替え設定
		/// </summary>
		public void set_SayaKan(string path, ExchangeNameSetting value)
		{
			sayaKan[path] = value;
		}
		/// <summary>
		/// Returns the live dictionary rather than a copy, so callers that add or remove entries
		/// change this object directly. The same holds for every dictionary property below.
		/// </summary>
		public Dictionary<string, ExchangeNameSetting> SayaKan
		{
			get
			{
				return sayaKan;
			}
		}

		/// <summary>
		/// さや管部材切り替え設定
		/// </summary>
		public void set_CeilingCap(string path, ExchangeNameSetting value)
		{
			ceilingCap[path] = value;
		}

		public Dictionary<string, ExchangeNameSetting> CeilingCap
		{
			get
			{
				return ceilingCap;
			}
		}

		/// <summary>
		/// 防火区画処理キット切り替え設定
		/// </summary>
		public void set_Fireproof(string path, ExchangeNameSetting value)
		{
			fireproof[path] = value;
		}

		public Dictionary<string, ExchangeNameSetting> Fireproof
		{
			get
			{
				return fireproof;
			}
		}

		/// <summary>
		/// UB貫通処理キット切り替え設定
		/// </summary>
		public ExchangeNameSetting this[string path]
		{
			// The indexer is write-only and always targets the UB penetration dictionary. Reading
			// by path has to go through UBpenet or GetUBpenetExchangeName.
			set
			{
				uBpenet[path] = value;
			}
		}

		public Dictionary<string, ExchangeNameSetting> UBpenet
		{
			get
			{
				return uBpenet;
			}
		}

		/// <summary>
		/// Live pipes/joints/valves dictionaries. Edits made through these are what Save, Exchange
		/// and ExchangeByFolder will see.
		/// </summary>
		public Dictionary<string, ExchangeNameSetting> Joints
		{
			get { return joints; }
		}
		public Dictionary<string, ExchangeNameSetting> Pipes
		{
			get { return pipes; }
		}
		public Dictionary<string, ExchangeNameSetting> Valves
		{
			get { return valves; }
		}

		/// <summary>
		/// クリア
		/// </summary>
		public void Clear()
		{
			// Empties all seven categories but leaves name and settingNo unchanged.
			joints.Clear();
			pipes.Clear();
			valves.Clear();
			sayaKan.Clear();
			ceilingCap.Clear();
			fireproof.Clear();
			uBpenet.Clear();
		}

		/// <summary>
		/// 名称切替設定取得
		/// </summary>
		/// <param name="partsFullID">部品フルID</param>
		/// <param name="isValve">弁類データか否か</param>
		/// <returns>名称切替データ(存在しないときはnullを返す)</returns>
		public ExchangeNameSetting GetExchangeName(string partsFullID, ref bool isValve)
		{
			// isValve is reset first, so it comes back true only when the ID was found in the
			// valves dictionary and not in pipes or joints, which are checked earlier.
			isValve = false;
			// The check order is pipes, joints, valves, saya-kan, ceiling cap, fireproof, UB
			// penetration. An ID registered in both pipes and valves therefore returns the pipe
			// setting with isValve false.
			if (pipes.ContainsKey(partsFullID))
			{
				return GetPipeExchangeName(partsFullID);
			}
			else if (joints.ContainsKey(partsFullID))
			{
				return GetJointExchangeName(partsFullID);
			}
			else if (valves.ContainsKey(partsFullID))
			{
				isValve = true;
				return GetValveExchangeName(partsFullID);
			}
			else if (sayaKan.ContainsKey(partsFullID))
			{
				return GetSayaKanExchangeName(partsFullID);
			}
			else if (ceilingCap.ContainsKey(partsFullID))
			{
				return GetCeilingCapExchangeName(partsFullID);
			}
			else if (fireproof.ContainsKey(partsFullID))
			{
				return GetFireproofExchangeName(partsFullID);
			}
			else if (uBpenet.ContainsKey(partsFullID))
			{
				return GetUBpenetExchangeName(partsFullID);
			}
			else
			{
				// Null here means the ID is in none of the seven categories. Exchange relies on
				// that to report failure.
				return null;
			}
		}

		/// <summary>
		/// 配管切替設定取得
		/// </summary>
		/// <param name="partsFullID"></param>
		/// <returns></returns>
		public ExchangeNameSetting GetPipeExchangeName(string partsFullID)
		{
			// Each Get*ExchangeName method returns the stored setting or null when the ID is
			// absent, so they never throw for unknown keys. They do throw if partsFullID is null,
			// because Dictionary rejects null keys.
			if (pipes.ContainsKey(partsFullID))
			{
				return pipes[partsFullID];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 継手切替設定取得
		/// </summary>
		/// <param name="partsFullID"></param>
		/// <returns></returns>
		public ExchangeNameSetting GetJointExchangeName(string partsFullID)
		{
			if (joints.ContainsKey(partsFullID))
			{
				return joints[partsFullID];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 弁類切替設定取得
		/// </summary>
		/// <param name="partsFullID"></param>
		/// <returns></returns>
		public ExchangeNameSetting GetValveExchangeName(string partsFullID)
		{
			if (valves.ContainsKey(partsFullID))
			{
				return valves[partsFullID];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// さや管切替設定取得
		/// </summary>
		/// <param name="partsFullID"></param>
		/// <returns></returns>
		public ExchangeNameSetting GetSayaKanExchangeName(string partsFullID)
		{
			if (sayaKan.ContainsKey(partsFullID))
			{
				return sayaKan[partsFullID];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// さや管部材切替設定取得
		/// </summary>
		/// <param name="partsFullID"></param>
		/// <returns></returns>
		public ExchangeNameSetting GetCeilingCapExchangeName(string partsFullID)
		{
			if (ceilingCap.ContainsKey(partsFullID))
			{
				return ceilingCap[partsFullID];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 防火区画処理キット切替設定取得
		/// </summary>
		/// <param name="partsFullID"></param>
		/// <returns></returns>
		public ExchangeNameSetting GetFireproofExchangeName(string partsFullID)
		{
			if (fireproof.ContainsKey(partsFullID))
			{
				return fireproof[partsFullID];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// UB貫通処理キット切替設定取得
		/// </summary>
		/// <param name="partsFullID"></param>
		/// <returns></returns>
		public ExchangeNameSetting GetUBpenetExchangeName(string partsFullID)
		{
			if (uBpenet.ContainsKey(partsFullID))
			{
				return uBpenet[partsFullID];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 指定キーを持つかどうか
		/// </summary>
		/// <param name="partsFullID" >部品フルID</param >
		/// <returns></returns>
		public bool Contains(string partsFullID)
		{
			// True when the ID is in at least one category. This matches exactly the cases where
			// GetExchangeName returns a stored entry.
			return pipes.ContainsKey(partsFullID) || joints.ContainsKey(partsFullID) || valves.ContainsKey(partsFullID)
				|| sayaKan.ContainsKey(partsFullID) || ceilingCap.ContainsKey(partsFullID) || fireproof.ContainsKey(partsFullID) || uBpenet.ContainsKey(partsFullID);
		}

		/// <summary>
		/// 指定キーを持つかどうか
		/// </summary>
		/// <param name="partsFullID" >部品フルID</param >
		/// <returns></returns>
		public bool ContainsPipe(string partsFullID)
		{
			return pipes.ContainsKey(partsFullID);
		}

		/// <summary>
		/// 指定キーを持つかどうか
		/// </summary>
		/// <param name="partsFullID" >部品フルID</param >
		/// <returns></returns>
		public bool ContainsJoint(string partsFullID)
		{
			return joints.ContainsKey(partsFullID);
		}

		/// <summary>
		/// 指定キーを持つかどうか
		/// </summary>
		/// <param name="partsFullID" >部品フルID</param >
		/// <returns></returns>
		public bool ContainsValve(string partsFullID)
		{
			return valves.ContainsKey(partsFullID);
		}

		/// <summary>
		/// 指定キーを持つかどうか
		/// </summary>
		/// <param name="partsFullID" >部品フルID</param >
		/// <returns></returns>
		public bool ContainsSayaKan(string partsFullID)
		{
			return sayaKan.ContainsKey(partsFullID);
		}

		/// <summary>
		/// 指定キーを持つかどうか
		/// </summary>
		/// <param name="partsFullID" >部品フルID</param >
		/// <returns></returns>
		public bool ContainsCeilingCap(string partsFullID)
		{
			return ceilingCap.ContainsKey(partsFullID);
		}

		/// <summary>
		/// 指定キーを持つかどうか
		/// </summary>
		/// <param name="partsFullID" >部品フルID</param >
		/// <returns></returns>
		public bool ContainsFireproof(string partsFullID)
		{
			return fireproof.ContainsKey(partsFullID);
		}

		/// <summary>
		/// 指定キーを持つかどうか
		/// </summary>
		/// <param name="partsFullID" >部品フルID</param >
		/// <returns></returns>
		public bool ContainsUBpenet(string partsFullID)
		{
			return uBpenet.ContainsKey(partsFullID);
		}

		/// <summary>
		/// クローン生成
		/// </summary>
		/// <returns></returns>
		public ExchangeNameSettings Clone()
		{
			// A fresh instance is filled through Copy, so the clone gets its own dictionaries and
			// its own ExchangeNameSetting objects rather than sharing the source's.
			ExchangeNameSettings clone = new ExchangeNameSettings();
			clone.Copy(this);
			return clone;
		}

		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="source">コピー元</param>
		public void Copy(ExchangeNameSettings source)
		{
			// Copies name but not settingNo. Each category is cleared and rebuilt, so entries that
			// exist only in this object are dropped.
			name = source.name;
			pipes.Clear();
			foreach (string key in source.pipes.Keys)
			{
				ExchangeNameSetting s = source.pipes[key];
				// Every entry is rebuilt as a new ExchangeNameSetting filled by its own Copy, so
				// later edits to the source's settings objects do not show up here through shared
				// references.
				ExchangeNameSetting setting = new ExchangeNameSetting();
				setting.Copy(s);
				pipes[key] = setting;
			}
			joints.Clear();
			foreach (string key in source.joints.Keys)
			{
				ExchangeNameSetting s = source.joints[key];
				ExchangeNameSetting setting = new ExchangeNameSetting();
				setting.Copy(s);
				joints[key] = setting;
			}
			valves.Clear();
			foreach (string key in source.valves.Keys)
			{
				ExchangeNameSetting s = source.valves[key];
				ExchangeNameSetting setting = new ExchangeNameSetting();
				setting.Copy(s);
				valves[key] = setting;
			}
			sayaKan.Clear();
			foreach (string key in source.sayaKan.Keys)
			{
				ExchangeNameSetting s = source.sayaKan[key];
				ExchangeNameSetting setting = new ExchangeNameSetting();
				setting.Copy(s);
				sayaKan[key] = setting;
			}
			ceilingCap.Clear();
			foreach (string key in source.ceilingCap.Keys)
			{
				ExchangeNameSetting s = source.ceilingCap[key];
				ExchangeNameSetting setting = new ExchangeNameSetting();
				setting.Copy(s);
				ceilingCap[key] = setting;
			}
			fireproof.Clear();
			foreach (string key in source.fireproof.Keys)
			{
				ExchangeNameSetting s = source.fireproof[key];
				ExchangeNameSetting setting = new ExchangeNameSetting();
				setting.Copy(s);
				fireproof[key] = setting;
			}
			uBpenet.Clear();
			foreach (string key in source.uBpenet.Keys)
			{
				ExchangeNameSetting s = source.uBpenet[key];
				ExchangeNameSetting setting = new ExchangeNameSetting();
				setting.Copy(s);
				uBpenet[key] = setting;
			}
		}

		/// <summary>
		/// 配管用CSVファイルよりロードする
		/// </summary>
		/// <param name="filename">CSVファイル名(フルパス)</param>
		/// <returns></returns>
		public bool LoadPipeCSV(string filename)
		{
			try
			{
				// The dictionary is cleared before the file is opened. Any failure, including a
				// wrong title line, leaves pipes empty or holding only the rows read before the
				// error.
				pipes.Clear();
				System.Text.Encoding enc = System.Text.Encoding.GetEncoding(932); //Shift-JIS
				TextReader reader = new StreamReader(filename, enc);
				// The first line is the title and must start with the pipe marker text. An empty
				// file or a file of another category is rejected with false.
				string line = reader.ReadLine();
				if (!String.IsNullOrEmpty(line) && line.StartsWith("品番切り替え(配管)"))
				{
					line = reader.ReadLine();
					// The second line is a header. When it ends with the 備考 column, SetCSV is told
					// to expect that extra column. A missing or empty header leaves the flag
					// false.
					bool csvVersion1 = false;//備考があるか
					if (!String.IsNullOrEmpty(line))
					{
						csvVersion1 = line.EndsWith("備考");
						// Only a non-empty header is consumed. An empty second line falls into the
						// loop below, where its empty first field makes it skipped as a blank row.
						line = reader.ReadLine();
					}
					// Reads data rows until end of file. Each row is split on plain commas, so
					// quoted fields containing commas are split too.
					while (line != null)
					{
						string[] buf = line.Split(',');
						if (buf == null || buf.Length < 1)
						{
							break;
						}
						// The first column, after TrimCSV, is the part ID and the dictionary key.
						// Rows whose ID comes out empty are skipped rather than ending the load.
						string partsID = ExchangeNameSetting.TrimCSV(buf[0]);
						if (String.IsNullOrEmpty(partsID))
						{
							line = reader.ReadLine();
							continue;
						}

						ExchangeNameSetting setting = new ExchangeNameSetting();
						setting.Type = ExchangeNameSetting.SettingType.Pipe;
						setting.SetCSV(buf, csvVersion1);
						// A repeated part ID replaces the earlier row's setting, so the last row
						// in the file wins.
						pipes[partsID] = setting;

						line = reader.ReadLine();
					}
					reader.Close();
				}
				else
				{
					// Rejected title line: the reader is closed and false is returned. pipes has
					// already been cleared.
					reader.Close();
					return false;
				}
			}
			catch (Exception)
			{
				// Every exception, from opening the file, obtaining code page 932, reading, or
				// from SetCSV, is turned into false.
				return false;
			}
			// True is returned even when the file held only the title and header lines, leaving
			// the category empty.
			return true;
		}

		/// <summary>
		/// 継手用CSVファイルよりロードする
		/// </summary>
		/// <param name="filename">CSVファイル名(フルパス)</param>
		/// <returns></returns>
		public bool LoadJointCSV(string filename)
		{
			try
			{
				// Same clear-then-read pattern as LoadPipeCSV, but the header drives the column
				// layout through GetCSVVariableHeader.
				joints.Clear();
				System.Text.Encoding enc = System.Text.Encoding.GetEncoding(932); //Shift-JIS
				TextReader reader = new StreamReader(filename, enc);
				string line = reader.ReadLine();
				if (!String.IsNullOrEmpty(line) && line.StartsWith("品番切り替え(継手)"))
				{
					line = reader.ReadLine();
					int maxAttachCnt = 0;
					List<int> attachCntList = new List<int>();
					int maxSubPartsCnt = 0;
					List<int> subPartsCntList = new List<int>();
					if (!String.IsNullOrEmpty(line))
					{
						// The header is split so the numbered accessory-name and
						// accessory-part-number columns can be located. Their highest number and
						// the list of numbers are handed to SetJointCSV for every row.
						string[] braceCaption = line.Split(',');
						// If the header is empty or missing, both counts stay 0 and both lists
						// stay empty when SetJointCSV runs.
						GetCSVVariableHeader(braceCaption, "付属品の名称", ref maxAttachCnt, attachCntList);
						GetCSVVariableHeader(braceCaption, "付属品の品番", ref maxSubPartsCnt, subPartsCntList);
						line = reader.ReadLine();
					}
					while (line != null)
					{
						string[] buf = line.Split(',');
						if (buf == null || buf.Length < 1)
						{
							break;
						}
						string partsID = ExchangeNameSetting.TrimCSV(buf[0]);
						if (String.IsNullOrEmpty(partsID))
						{
							line = reader.ReadLine();
							continue;
						}

						ExchangeNameSetting setting = new ExchangeNameSetting();
						setting.Type = ExchangeNameSetting.SettingType.Joint;
						// All rows share the layout taken from the single header line, so rows
						// with more accessory columns than the header declares are read with the
						// header's counts.
						setting.SetJointCSV(maxAttachCnt, attachCntList, maxSubPartsCnt, subPartsCntList, buf);
						joints[partsID] = setting;

						line = reader.ReadLine();
					}
					reader.Close();
				}
				else
				{
					reader.Close();
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 弁類用CSVファイルよりロードする
		/// </summary>
		/// <param name="filename">CSVファイル名(フルパス)</param>
		/// <returns></returns>
		public bool LoadValveCSV(string filename)
		{
			try
			{
				// Valve, saya-kan, ceiling-cap, fireproof and UB-kit loaders differ only in title
				// text, target dictionary and SettingType. None of them inspects its header line.
				valves.Clear();
				System.Text.Encoding enc = System.Text.Encoding.GetEncoding(932); //Shift-JIS
				TextReader reader = new StreamReader(filename, enc);
				string line = reader.ReadLine();
				if (!String.IsNullOrEmpty(line) && line.StartsWith("品番切り替え(弁類)"))
				{
					line = reader.ReadLine();
					// A non-empty header line is skipped unread, and SetCSV is always called with
					// false, so no 備考 column is expected in these files.
					if (!String.IsNullOrEmpty(line))
					{
						line = reader.ReadLine();
					}
					while (line != null)
					{
						string[] buf = line.Split(',');
						if (buf == null || buf.Length < 1)
						{
							break;
						}
						string partsID = ExchangeNameSetting.TrimCSV(buf[0]);
						if (String.IsNullOrEmpty(partsID))
						{
							line = reader.ReadLine();
							continue;
						}

						ExchangeNameSetting setting = new ExchangeNameSetting();
						setting.Type = ExchangeNameSetting.SettingType.Valve;
						setting.SetCSV(buf, false);
						valves[partsID] = setting;

						line = reader.ReadLine();
					}
					reader.Close();
				}
				else
				{
					reader.Close();
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// さや管用CSVファイルよりロードする
		/// </summary>
		/// <param name="filename">CSVファイル名(フルパス)</param>
		/// <returns></returns>
		public bool LoadSayaKanCSV(string filename)
		{
			try
			{
				sayaKan.Clear();
				System.Text.Encoding enc = System.Text.Encoding.GetEncoding(932); //Shift-JIS
				TextReader reader = new StreamReader(filename, enc);
				string line = reader.ReadLine();
				if (!String.IsNullOrEmpty(line) && line.StartsWith("品番切り替え(さや管)"))
				{
					line = reader.ReadLine();
					if (!String.IsNullOrEmpty(line))
					{
						line = reader.ReadLine();
					}
					while (line != null)
					{
						string[] buf = line.Split(',');
						if (buf == null || buf.Length < 1)
						{
							break;
						}
						string partsID = ExchangeNameSetting.TrimCSV(buf[0]);
						if (String.IsNullOrEmpty(partsID))
						{
							line = reader.ReadLine();
							continue;
						}

						ExchangeNameSetting setting = new ExchangeNameSetting();
						setting.Type = ExchangeNameSetting.SettingType.SayaKan;
						setting.SetCSV(buf, false);
						sayaKan[partsID] = setting;

						line = reader.ReadLine();
					}
					reader.Close();
				}
				else
				{
					reader.Close();
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// さや管部材用CSVファイルよりロードする
		/// </summary>
		/// <param name="filename">CSVファイル名(フルパス)</param>
		/// <returns></returns>
		public bool LoadCeilingCapCSV(string filename)
		{
			try
			{
				ceilingCap.Clear();
				System.Text.Encoding enc = System.Text.Encoding.GetEncoding(932); //Shift-JIS
				TextReader reader = new StreamReader(filename, enc);
				string line = reader.ReadLine();
				// The ceiling-cap loader accepts either of two title texts, so files with either
				// heading fill the same dictionary.
				if (!string.IsNullOrEmpty(line) && (line.StartsWith("品番切り替え(さや管部材)") || line.StartsWith("品番切り替え(さや管継手)")))
				{
					line = reader.ReadLine();
					if (!String.IsNullOrEmpty(line))
					{
						line = reader.ReadLine();
					}
					while (line != null)
					{
						string[] buf = line.Split(',');
						if (buf == null || buf.Length < 1)
						{
							break;
						}
						string partsID = ExchangeNameSetting.TrimCSV(buf[0]);
						if (String.IsNullOrEmpty(partsID))
						{
							line = reader.ReadLine();
							continue;
						}

						ExchangeNameSetting setting = new ExchangeNameSetting();
						setting.Type = ExchangeNameSetting.SettingType.CeilingCap;
						setting.SetCSV(buf, false);
						ceilingCap[partsID] = setting;

						line = reader.ReadLine();
					}
					reader.Close();
				}
				else
				{
					reader.Close();
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 防火区画処理キット用CSVファイルよりロードする
		/// </summary>
		/// <param name="filename">CSVファイル名(フルパス)</param>
		/// <returns></returns>
		public bool LoadFireproofCSV(string filename)
		{
			try
			{
				fireproof.Clear();
				System.Text.Encoding enc = System.Text.Encoding.GetEncoding(932); //Shift-JIS
				TextReader reader = new StreamReader(filename, enc);
				string line = reader.ReadLine();
				if (!String.IsNullOrEmpty(line) && line.StartsWith("品番切り替え(防火区画処理キット)"))
				{
					line = reader.ReadLine();
					if (!String.IsNullOrEmpty(line))
					{
						line = reader.ReadLine();
					}
					while (line != null)
					{
						string[] buf = line.Split(',');
						if (buf == null || buf.Length < 1)
						{
							break;
						}
						string partsID = ExchangeNameSetting.TrimCSV(buf[0]);
						if (String.IsNullOrEmpty(partsID))
						{
							line = reader.ReadLine();
							continue;
						}

						ExchangeNameSetting setting = new ExchangeNameSetting();
						setting.Type = ExchangeNameSetting.SettingType.Fireproof;
						setting.SetCSV(buf, false);
						fireproof[partsID] = setting;

						line = reader.ReadLine();
					}
					reader.Close();
				}
				else
				{
					reader.Close();
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// UB貫通処理キット用CSVファイルよりロードする
		/// </summary>
		/// <param name="filename">CSVファイル名(フルパス)</param>
		/// <returns></returns>
		public bool LoadUBpenetCSV(string filename)
		{
			try
			{
				uBpenet.Clear();
				System.Text.Encoding enc = System.Text.Encoding.GetEncoding(932); //Shift-JIS
				TextReader reader = new StreamReader(filename, enc);
				string line = reader.ReadLine();
				if (!String.IsNullOrEmpty(line) && line.StartsWith("品番切り替え(UB貫通キット)"))
				{
					line = reader.ReadLine();
					if (!String.IsNullOrEmpty(line))
					{
						line = reader.ReadLine();
					}
					while (line != null)
					{
						string[] buf = line.Split(',');
						if (buf == null || buf.Length < 1)
						{
							break;
						}
						string partsID = ExchangeNameSetting.TrimCSV(buf[0]);
						if (String.IsNullOrEmpty(partsID))
						{
							line = reader.ReadLine();
							continue;
						}

						ExchangeNameSetting setting = new ExchangeNameSetting();
						setting.Type = ExchangeNameSetting.SettingType.UBpenet;
						setting.SetCSV(buf, false);
						uBpenet[partsID] = setting;

						line = reader.ReadLine();
					}
					reader.Close();
				}
				else
				{
					reader.Close();
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 切替設定の表記の取得
		/// </summary>
		/// <param name="settingType">設定種別</param>
		/// <param name="dic">辞書</param>
		/// <param name="settings">設定データ</param>
		/// <param name="type">部材分類区分</param>
		private void Load(string settingType, ref Dictionary<string, ExchangeNameSetting> dic, SettingsProvider settings, ExchangeNameSetting.SettingType type)
		{
			string partsID = null;

			// dic is passed by ref so a null field can be replaced with a new dictionary.
			// Otherwise the existing instance is emptied and reused, which keeps references handed
			// out earlier by the properties valid.
			if (dic == null)
			{
				dic = new Dictionary<string, ExchangeNameSetting>();
			}
			else
			{
				dic.Clear();
			}

			int cnt = 0;
			// Keys have the form ExNameSettings.<type><settingNo>.Count. For Load(3, s) on pipes
			// this is "ExNameSettings.Pipe.3.Count". cnt starts at 0, so if the provider leaves it
			// unchanged no entries are read.
			settings.GetValue("ExNameSettings." + settingType + ".Count", ref cnt);

			for (int no = 0; no < cnt; no++)
			{
				partsID = "";
				// Entry n is read from ExNameSettings.<type>.<n>.PartsID, e.g.
				// "ExNameSettings.Pipe.3.0.PartsID" for the first pipe entry of set 3.
				settings.GetValue("ExNameSettings." + settingType + "." + no + ".PartsID", ref partsID);

				string id = partsID;
				// Slots whose PartsID is empty are skipped, so fewer than cnt entries may be
				// loaded. Repeated IDs keep the later slot's setting.
				if (!String.IsNullOrEmpty(id))
				{
					ExchangeNameSetting setting = new ExchangeNameSetting();
					setting.Type = type;
					// The setting reads its own fields under the same per-entry prefix that Save
					// passes to ExchangeNameSetting.Save, so the two must keep matching key
					// layouts.
					setting.Load("ExNameSettings." + settingType + "." + no, settings);

					dic[id] = setting;
				}
			}
		}

		/// <summary>
		/// 切替設定の表記の取得
		/// </summary>
		/// <param name="no">設定NO.</param>
		/// <param name="settings">設定データ</param>
		public void Load(int no, SettingsProvider settings)
		{
			// Numbered sets insert ".n" after ExNameSettings for the name and after the category
			// for the lists. Set 2's name is read from "ExNameSettings.2.Name".
			settingNo = "." + no;
			Load(settings);
			// Resets the suffix so later unnumbered calls use plain keys. If Load throws, the
			// suffix is not reset.
			settingNo = "";
		}

		/// <summary>
		/// 切替設定の表記の取得
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void Load(SettingsProvider settings)
		{
			string value = "";
			// With settingNo empty the name key is "ExNameSettings.Name". The value starts as ""
			// and is assigned to name whatever the provider returns.
			settings.GetValue("ExNameSettings" + settingNo + ".Name", ref value);
			name = value;

			// Each category is reloaded in turn, clearing what was there, so after this call the
			// object holds only what the store contains.
			LoadPipe(settings);
			LoadJoint(settings);
			LoadValve(settings);
			LoadSayaKan(settings);
			LoadCeilingCap(settings);
			LoadFireproof(settings);
			LoadUBpenet(settings);
		}

		/// <summary>
		/// 切替設定の表記の保存
		/// </summary>
		/// <param name="settingType">設定種別</param>
		/// <param name="dic">辞書</param>
		/// <param name="settings">設定データ</param>
		private void Save(string settingType, ref Dictionary<string, ExchangeNameSetting> dic, SettingsProvider settings)
		{
			// A null or empty dictionary writes only Count 0. Entry keys left from an earlier,
			// larger save stay in the store but fall outside the new Count, so Load ignores them.
			if (dic != null && dic.Count > 0)
			{
				string partsID;

				// Count is written before the entries, and entries are numbered 0 to Count-1 in
				// dictionary enumeration order. The numbers are positions, not stable IDs.
				settings.SetValue("ExNameSettings." + settingType + ".Count", dic.Count);

				int no = 0;
				foreach (string id in dic.Keys)
				{
					partsID = id;
					settings.SetValue("ExNameSettings." + settingType + "." + no + ".PartsID", partsID);
					// Each setting stores its fields under ExNameSettings.<type>.<n>, the prefix
					// the private Load later passes back to ExchangeNameSetting.Load.
					dic[id].Save("ExNameSettings." + settingType + "." + no, settings);
					no++;
				}
			}
			else
			{
				settings.SetValue("ExNameSettings." + settingType + ".Count", 0);
			}
		}

		/// <summary>
		/// 切替設定の表記の保存
		/// </summary>
		/// <param name="no">設定NO.</param>
		/// <param name="settings">設定データ</param>
		public void Save(int no, SettingsProvider settings)
		{
			// Mirrors Load(int, ...): keys carry ".n" only for the length of this call.
			settingNo = "." + no;
			Save(settings);
			settingNo = "";
		}

		/// <summary>
		/// 切替設定の表記の保存
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void Save(SettingsProvider settings)
		{
			// Writes the name first, then all seven categories, under the current suffix. A null
			// name is passed to the provider as is.
			string value = name;
			settings.SetValue("ExNameSettings" + settingNo + ".Name", value);

			SavePipe(settings);
			SaveJoint(settings);
			SaveValve(settings);
			SaveSayaKan(settings);
			SaveCeilingCap(settings);
			SaveFireproof(settings);
			SaveUBpenet(settings);
		}

		/// <summary>
		/// 切替設定表記(配管)
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void LoadPipe(SettingsProvider settings)
		{
			// Calling this directly outside Load(int, ...) uses the unsuffixed "Pipe" keys. The
			// other per-category Load/Save methods follow the same rule.
			Load("Pipe" + settingNo, ref pipes, settings, ExchangeNameSetting.SettingType.Pipe);
		}

		/// <summary>
		/// 切替設定表記(配管部材)
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void SavePipe(SettingsProvider settings)
		{
			Save("Pipe" + settingNo, ref pipes, settings);
		}

		/// <summary>
		/// 切替設定表記
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void LoadJoint(SettingsProvider settings)
		{
			Load("Joint" + settingNo, ref joints, settings, ExchangeNameSetting.SettingType.Joint);
		}

		/// <summary>
		/// 切替設定表記
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void SaveJoint(SettingsProvider settings)
		{
			Save("Joint" + settingNo, ref joints, settings);
		}

		/// <summary>
		/// 切替設定表記
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void LoadValve(SettingsProvider settings)
		{
			Load("Valve" + settingNo, ref valves, settings, ExchangeNameSetting.SettingType.Valve);
		}

		/// <summary>
		/// 切替設定表記
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void SaveValve(SettingsProvider settings)
		{
			Save("Valve" + settingNo, ref valves, settings);
		}

		/// <summary>
		/// 切替設定表記(さや管)
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void LoadSayaKan(SettingsProvider settings)
		{
			Load("SayaKan" + settingNo, ref sayaKan, settings, ExchangeNameSetting.SettingType.SayaKan);
		}

		/// <summary>
		/// 切替設定表記(さや管)
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void SaveSayaKan(SettingsProvider settings)
		{
			Save("SayaKan" + settingNo, ref sayaKan, settings);
		}

		/// <summary>
		/// 切替設定表記(天井キャップ)
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void LoadCeilingCap(SettingsProvider settings)
		{
			Load("CeilingCap" + settingNo, ref ceilingCap, settings, ExchangeNameSetting.SettingType.CeilingCap);
		}

		/// <summary>
		/// 切替設定表記(天井キャップ)
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void SaveCeilingCap(SettingsProvider settings)
		{
			Save("CeilingCap" + settingNo, ref ceilingCap, settings);
		}

		/// <summary>
		/// 切替設定表記(防火区画処理キット)
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void LoadFireproof(SettingsProvider settings)
		{
			Load("Fireproof" + settingNo, ref fireproof, settings, ExchangeNameSetting.SettingType.Fireproof);
		}

		/// <summary>
		/// 切替設定表記(防火区画処理キット)
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void SaveFireproof(SettingsProvider settings)
		{
			Save("Fireproof" + settingNo, ref fireproof, settings);
		}

		/// <summary>
		/// 切替設定表記(UB貫通処理キット)
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void LoadUBpenet(SettingsProvider settings)
		{
			Load("UBpenet" + settingNo, ref uBpenet, settings, ExchangeNameSetting.SettingType.UBpenet);
		}

		/// <summary>
		/// 切替設定表記(UB貫通処理キット)
		/// </summary>
		/// <param name="settings">設定データ</param>
		public void SaveUBpenet(SettingsProvider settings)
		{
			Save("UBpenet" + settingNo, ref uBpenet, settings);
		}

		/// <summary>
		/// 切替設定の数取得
		/// </summary>
		/// <param name="settings">設定データ</param>
		/// <returns></returns>
		public static int GetSettingsCount(SettingsProvider settings)
		{
			int count = 0;
			// Fixed key with no settingNo suffix, separate from every key Load and Save touch.
			// Callers manage this count themselves. It reads 0 if the provider leaves count
			// unchanged.
			settings.GetValue("ExNameSettings.Count", ref count);
			return count;
		}

		/// <summary>
		/// 切替設定の数設定
		/// </summary>
		/// <param name="settings">設定データ</param>
		/// <param name="count">個数</param>
		public static void SetSettingsCount(SettingsProvider settings, int count)
		{
			settings.SetValue("ExNameSettings.Count", count);
		}

		/// <summary>
		/// 部品調達名切り替え
		/// </summary>
		/// <param name="partsID">部品ID</param>
		/// <param name="key">変換対象のキー</param>
		/// <param name="name">変換後の名称の格納先</param>
		/// <returns></returns>
		public bool Exchange(string partsID, string key, ref string name)
		{
			// Resolves the part through GetExchangeName, which also reports whether the hit came
			// from the valves category, and that changes which key selects the popular name.
			bool valve = false;
			ExchangeNameSetting setting = GetExchangeName(partsID, ref valve);
			if (setting == null)
			{
				return false;
			}
			// Supported keys are PartsItemName, 名称, 通称 (略号 for valves) and DrawingNote. Any other
			// key returns false without touching name.
			if (key == "PartsItemName")
			{
				name = setting.PartsName;
			}
			else if (key == "名称")
			{
				name = setting.Name;
			}
			else if ((!valve && key == "通称") || (valve && key == "略号"))//弁類のときには略号を通称として取得する
			{
				// The [NullString] marker means the name is deliberately blank. It returns true
				// with an empty name, unlike an empty PopularName, which returns false below.
				if (setting.PopularName == "[NullString]")
				{
					name = "";
					return true;
				}
				else
				{
					name = setting.PopularName;
				}
			}
			else if (key == "DrawingNote")
			{
				name = setting.DrawingNote;
			}
			else
			{
				return false;
			}
			// name has already been overwritten at this point, so a false result can still leave
			// name set to "" or null from the setting.
			return !string.IsNullOrEmpty(name);
		}

		/// <summary>
		/// フォルダIDを指定して部品調達名切り替え
		/// </summary>
		/// <param name="folderID">フォルダID</param>
		/// <param name="key">変換対象のキー</param>
		/// <param name="name">変換後の名称の格納先</param>
		/// <returns></returns>
		public bool ExchangeByFolder(string folderID, string key, ref string name)
		{
			// An empty folderID is rejected before the backslash is appended, since "\" alone
			// would match any key starting with a backslash.
			if (string.IsNullOrEmpty(folderID))
			{
				return false;
			}
			// The trailing backslash makes the prefix match whole folders. Folder "A\B" matches
			// key "A\B\x" but not "A\BC\x".
			folderID = folderID + @"\";
			ExchangeNameSetting setting = null;
			// Only pipes, joints and valves are searched, in that order. Keys in the other four
			// categories can't be found by folder.
			Dictionary<string, ExchangeNameSetting>[] dics = new Dictionary<string, ExchangeNameSetting>[3]
			{
				pipes, joints, valves
			};
			bool valve = false;
			// The null check at the top of each pass stops the search once a match is found. valve
			// then still holds the value from the pass that found it, true only when the match
			// came from valves (i == 2).
			for (int i = 0; i < 3; i++)
			{
				if (setting != null)
				{
					break;
				}
				valve = i == 2;
				foreach (string path in dics[i].Keys)
				{
					// The first key in enumeration order that starts with the folder prefix wins.
					// If several parts share the folder, which one is returned depends on
					// dictionary order.
					if (path.StartsWith(folderID))
					{
						setting = dics[i][path];
						break;
					}
				}
			}
			if (setting == null)
			{
				return false;
			}
			// Same key handling as Exchange, except there is no DrawingNote branch, so that key
			// returns false here.
			if (key == "PartsItemName")
			{
				name = setting.PartsName;
			}
			else if (key == "名称")
			{
				name = setting.Name;
			}
			else if ((!valve && key == "通称") || (valve && key == "略号"))//弁類のときには略号を通称として取得する
			{
				if (setting.PopularName == "[NullString]")
				{
					name = "";
					return true;
				}
				name = setting.PopularName;
			}
			else
			{
				return false;
			}
			// As in Exchange, true requires a non-empty resolved name, apart from the [NullString]
			// case above.
			return !string.IsNullOrEmpty(name);
		}

		/// <summary>
		/// To Strings
		/// </summary>
		/// <returns></returns>
		public override String ToString()
		{
			// Returns the set's name, which may be null on an instance that was never named or
			// loaded.
			return name;
		}

		/// <summary>
		/// CSVヘッダ部分の可変変数のMAX取得
		/// </summary>
		/// <param name="captions">ヘッダ</param>
		/// <param name="prefix">接頭辞</param>
		/// <param name="max">最大値</param>
		/// <param name="list">リスト</param>
		private void GetCSVVariableHeader(string[] captions, string prefix, ref int max, List<int> list)
		{
			// max is reset and the list cleared on every call. When list is null, max stays 0 and
			// nothing is scanned.
			max = 0;
			if (list != null)
			{
				string caption;
				bool varEnd = false;
				list.Clear();
				// Scans header captions left to right for the numbered columns named by prefix.
				// For "部品ID,付属品の名称1,付属品の名称2,付属品の品番1" with prefix 付属品の名称, list becomes [1, 2], max
				// 2, and the scan stops at 付属品の品番1.
				for (int i = 0; i < captions.Length; i++)
				{
					caption = ExchangeNameSetting.TrimCSV(captions[i]);
					// Columns that don't start with prefix are skipped until at least one numbered
					// column has been accepted. After that, the first such column ends the scan,
					// so only the first run of numbered columns counts.
					if (!caption.StartsWith(prefix))
					{
						if (varEnd)
						{
							break;//変数部分終了
						}
					}
					else
					{
						// Replace strips every occurrence of prefix, and the rest must parse as an
						// integer. A bare prefix column or a non-numeric suffix fails TryParse and
						// is treated like a non-matching column.
						caption = caption.Replace(prefix, "");
						int cnt;
						if (!int.TryParse(caption, out cnt))
						{
							if (varEnd)
							{
								break;//変数部分終了
							}
						}
						else if (cnt < 1)
						{
							if (varEnd)
							{
								break;//変数部分終了
							}
						}
						else
						{
							// Only numbers of 1 or more are accepted. They are recorded in header
							// order, gaps and repeats included, and max is the largest of them,
							// not the count of columns.
							varEnd = true;
							max = System.Math.Max(cnt, max);
							list.Add(cnt);
						}
					}
				}
			}
		}
	}
}
