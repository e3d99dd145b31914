/*
 * Holds one named set of IFC export options and persists it through a SettingsProvider, either
 * into a given provider under a key prefix or into a file. Saving to a file runs Save(fileName),
 * Write, Save(key, provider) and then provider.Write. Loading runs back through Load(fileName),
 * Read, provider.Read and Load(key, provider). Both directions use the same fixed key, so the key
 * names on each side must stay in step. ExportSaveSets is a list of these sets; it saves a count
 * and then each set under an indexed key, and loads them back in the same layout.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace ValleLia.Tools.IFCdirect
{
	/// <summary>
	/// IFCdirect出力設定を保存する時の情報を記録するクラス
	/// </summary>
	public class ExportSaveSet : ICloneable
	{
		// static settings

		// version
		public double version;

		// name
		public string settingName;

		// comment
		public string comment;

		// settings

		// output filter
		public bool EnableExternal;
		/// <summary>
		/// Each flag is saved and loaded under its own field name. In the constructor all of them
		/// default to true except EnableArchitecture and EnableSpace.
		/// </summary>
		public bool EnablePipe;
		public bool EnableDuct;
		public bool EnableDiffuser;
		public bool EnableElectric;
		public bool EnableMachine;
		public bool EnableSteel;
		public bool EnableArchitecture;
		public bool EnableSleeve;
		public bool Enable3DGeneral;
		public bool EnableSpace;
		public bool EnableFireCompartment;
		public bool EnableCGColor;

		// 形状に掃引ソリッドを使用するか
		public bool ShapeTypeSwept;

		// StringTypeSJis 日本語出力
		public bool StringTypeSJis;

		// 形状データの分割数
		public int DivideLevel;

		//IFCファイルのPsetのバージョン
		public double PsetVersion;

		// Pset出力定義
		public ExportSettings_Pset PsetSettings;

		//断熱線
		public InsulationDrawings InsulationDrawing;

		//IFCスキーマバージョン
		public IfcSchemaVersionInfo.Versions IFCSchemaVersion;


		#region コンストラクタ / クローン

		/// <summary>
		/// 対応スキーマ コンストラクタ
		/// </summary>
		public ExportSaveSet()
		{
			version = 1.0;
			settingName = "";
			comment = "";
			EnableExternal = true;
			EnablePipe = true;
			EnableDuct = true;
			EnableDiffuser = true;
			EnableElectric = true;
			EnableMachine = true;
			EnableSteel = true;
			EnableArchitecture = false;
			EnableSleeve = true;
            Enable3DGeneral = true;
            EnableSpace = false;
            EnableFireCompartment = true;
            EnableCGColor = true;
			ShapeTypeSwept = true;
			StringTypeSJis = false;
			DivideLevel = 3;
			PsetVersion = 2.0;
            PsetSettings = new ExportSettings_Pset();
			InsulationDrawing = InsulationDrawings.None;
			IFCSchemaVersion = IfcSchemaVersionInfo.Versions.IFC4_0;
		}

		/// <summary>
		/// ディープコピー
		/// </summary>
		/// <returns></returns>
		public virtual object Clone()
		{
			// MemberwiseClone copies every value field and shares the strings, which are
			// immutable. PsetSettings is then replaced with its own clone, so editing the copy's
			// Pset settings does not touch this instance.
			ExportSaveSet result = this.MemberwiseClone() as ExportSaveSet;
			result.PsetSettings	= this.PsetSettings.Clone();
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 深いコピー
		/// </summary>
		/// <returns></returns>
		public ExportSaveSet DeepCopy()
		{
			// Gives the same result as Clone, typed as ExportSaveSet.
			ExportSaveSet result = this.Clone() as ExportSaveSet;
			return result;
		}
		#endregion

		#region SettingProvider持ちな共通関数

		/// <summary>
		/// クラスの設定を指定したSettingsProviderに保存
		/// </summary>
		/// <param name="setting"></param>
		/// <param name="key"></param>
		/// <returns>true:成功 false:失敗</returns>
		public bool Save(string key, SettingsProvider setting)
		{

			// Returns false only when setting is null; otherwise every field is written and the
			// result is true.
			if (setting == null)
				return false;

			// Key names here must match those read in Load(key, setting), since a key renamed on
			// one side only is not found by the other. PsetSettings writes its own entries using
			// the same prefix.
			setting.SetValue(key + ".version", this.version);

			setting.SetValue(key + ".SettingName", this.settingName);

			setting.SetValue(key + ".Comment", this.comment);

			setting.SetValue(key + ".EnableExternal", this.EnableExternal);

			setting.SetValue(key + ".EnablePipe", this.EnablePipe);

			setting.SetValue(key + ".EnableDuct", this.EnableDuct);

			setting.SetValue(key + ".EnableDiffuser", this.EnableDiffuser);

			setting.SetValue(key + ".EnableElectric", this.EnableElectric);

			setting.SetValue(key + ".EnableMachine", this.EnableMachine);

			setting.SetValue(key + ".EnableSteel", this.EnableSteel);

			setting.SetValue(key + ".EnableArchitecture", this.EnableArchitecture);

			setting.SetValue(key + ".EnableSleeve", this.EnableSleeve);

			setting.SetValue(key + ".Enable3DGeneral", this.Enable3DGeneral);

			setting.SetValue(key + ".EnableSpace", this.EnableSpace);

            setting.SetValue(key + ".EnableFireCompartment", this.EnableFireCompartment);

			setting.SetValue(key + ".EnableCGColor", this.EnableCGColor);

			setting.SetValue(key + ".ShapeTypeSwept", this.ShapeTypeSwept);

			setting.SetValue(key + ".StringTypeSJis", this.StringTypeSJis);

			setting.SetValue(key + ".DivideLevel", this.DivideLevel);

			setting.SetValue(key + ".PsetVersion", this.PsetVersion);

			this.PsetSettings.Save(setting, key);

			setting.SetValue(key + ".InsulationDrawing", this.InsulationDrawing);

			setting.SetValue(key + ".IFCSchemaVersion", this.IFCSchemaVersion);

			System.GC.KeepAlive(this);
			return true;
		}

		#endregion
		#region ファイル書き込み

		/// <summary>
		/// インスタンスの情報をファイルに保存
		/// </summary>
		/// <param name="fileName">保存するファイル名</param>
		/// <returns></returns>
		public bool Save(string fileName)
		{
			FileStream stream = null;
			bool result = false;

			try
			{
				// FileMode.Create replaces any existing file. Any exception is caught and only
				// makes the method return false, and the stream is closed in finally either way.
				stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
				Write(stream);

				// Set as soon as Write returns without throwing; the bool that Write returns is
				// not consulted.
				result = true;
			}
			catch (Exception e)
			{
				string m = e.StackTrace;
			}

			finally
			{
				if (stream != null)
					stream.Close();
			}

            System.GC.KeepAlive(this);
            return result;
		}
        #endregion

        #region SettingProvider持ちな共通関数

        /// <summary>
        /// クラスの設定を指定したSettingsProviderから読み込み
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Load(string key, SettingsProvider setting)
		{
			if (setting == null)
				return false;

			double dummy_double = 1.0;
			string dummy_string = null;
			bool dummy_bool = false;
			int dummy_int = 0;

			// Each field is first reset to its default, and the ref variable is preset to the same
			// value. A key that GetValue does not report as found therefore leaves the default in
			// place.
			this.version = 1.0;
			dummy_double = 1.0;
			if (setting.GetValue(key + ".version", ref dummy_double))
				this.version = dummy_double;

			this.settingName = "";
			dummy_string = "";
			if (setting.GetValue(key + ".SettingName", ref dummy_string))
				this.settingName = dummy_string;

			this.comment = "";
			dummy_string = "";
			if (setting.GetValue(key + ".Comment", ref dummy_string))
				this.comment = dummy_string;

			// These defaults match the constructor except EnableExternal, which falls back to
			// false here instead of true.
			this.EnableExternal = false;
			dummy_bool = false;
			if (setting.GetValue(key + ".EnableExternal", ref dummy_bool))
				this.EnableExternal = dummy_bool;
			this.EnablePipe = true;
			dummy_bool = true;
			if (setting.GetValue(key + ".EnablePipe", ref dummy_bool))
				this.EnablePipe = dummy_bool;
			this.EnableDuct = true;
			dummy_bool = true;
			if (setting.GetValue(key + ".EnableDuct", ref dummy_bool))
				this.EnableDuct = dummy_bool;
			this.EnableDiffuser = true;
			dummy_bool = true;
			if (setting.GetValue(key + ".EnableDiffuser", ref dummy_bool))
				this.EnableDiffuser = dummy_bool;
			this.EnableElectric = true;
			dummy_bool = true;
			if (setting.GetValue(key + ".EnableElectric", ref dummy_bool))
				this.EnableElectric = dummy_bool;
			this.EnableMachine = true;
			dummy_bool = true;
			if (setting.GetValue(key + ".EnableMachine", ref dummy_bool))
				this.EnableMachine = dummy_bool;
			this.EnableSteel = true;
			dummy_bool = true;
			if (setting.GetValue(key + ".EnableSteel", ref dummy_bool))
				this.EnableSteel = dummy_bool;
			this.EnableArchitecture = false;
			dummy_bool = false;
			if (setting.GetValue(key + ".EnableArchitecture", ref dummy_bool))
				this.EnableArchitecture = dummy_bool;
			this.EnableSleeve = true;
			dummy_bool = true;
			if (setting.GetValue(key + ".EnableSleeve", ref dummy_bool))
				this.EnableSleeve = dummy_bool;
			this.Enable3DGeneral = true;
			dummy_bool = true;
			if (setting.GetValue(key + ".Enable3DGeneral", ref dummy_bool))
				this.Enable3DGeneral = dummy_bool;
			this.EnableSpace = false;
			dummy_bool = false;
			if (setting.GetValue(key + ".EnableSpace", ref dummy_bool))
				this.EnableSpace = dummy_bool;
            this.EnableFireCompartment = true;
            dummy_bool = true;
            if (setting.GetValue(key + ".EnableFireCompartment", ref dummy_bool))
                this.EnableFireCompartment = dummy_bool;
			this.EnableCGColor = true;
			dummy_bool = true;
            if (setting.GetValue(key + ".EnableCGColor", ref dummy_bool))
				this.EnableCGColor = dummy_bool;
			this.ShapeTypeSwept = true;
			dummy_bool = true;
			if (setting.GetValue(key + ".ShapeTypeSwept", ref dummy_bool))
				this.ShapeTypeSwept = dummy_bool;
			this.StringTypeSJis = false;
			dummy_bool = false;
			if (setting.GetValue(key + ".StringTypeSJis", ref dummy_bool))
				this.StringTypeSJis = dummy_bool;
			this.DivideLevel = 3;
			dummy_int = 3;
			if (setting.GetValue(key + ".DivideLevel", ref dummy_int))
				this.DivideLevel = dummy_int;
			this.PsetVersion = 2.0;
			dummy_double = 2.0;
			if (setting.GetValue(key + ".PsetVersion", ref dummy_double))
				this.PsetVersion = dummy_double;

			// PsetSettings is loaded in place rather than replaced, so it must already exist at
			// this point.
			this.PsetSettings.Load(setting, key);

			// Enums are read through GetEnum with an explicit fallback instead of the ref pattern.
			this.InsulationDrawing = setting.GetEnum(key + ".InsulationDrawing", InsulationDrawings.None);

			this.IFCSchemaVersion = setting.GetEnum(key + ".IFCSchemaVersion", IfcSchemaVersionInfo.Versions.IFC4_0);

			System.GC.KeepAlive(this);
			return true;
		}
		#endregion

		#region ファイル読み込み


		/// <summary>
		/// ファイルからの情報を設定
		/// </summary>
		/// <param name="fileName">読み込むファイル名</param>
		/// <returns></returns>
		public bool Load(string fileName)
		{
			FileStream stream = null;
			// Starts true and turns false only on an exception; the bool that Read returns is not
			// consulted.
			bool result = true;

			try
			{
				stream = File.Open(fileName, FileMode.Open, FileAccess.Read);
				Read(stream);
			}
			catch (Exception e)
			{
				string m = e.StackTrace;
				result = false;
			}

			finally
			{
				if (stream != null)
					stream.Close();
			}
            System.GC.KeepAlive(this);
            return result;
		}
		#endregion
		#region インスタンスの書き込み / 読み込み

		/// <summary>
		/// インスタンスの内容を書き込む
		/// </summary>
		/// <param name="stream">書き込み先</param>
		/// <returns></returns>
		public bool Write(Stream stream)
		{
            // A fresh provider is filled and then serialized, so the stream holds only this set's
            // keys, under the fixed prefix that Read expects.
            SettingsProvider setting = new SettingsProvider();

			if (!Save("Cmd.IFCdirect.ExportSaveSet", setting))
				return false;

			setting.Write(stream);

			System.GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// インスタンスの内容を読み込む
		/// </summary>
		/// <param name="stream">読み込み先</param>
		/// <returns></returns>
		public bool Read(Stream stream)
		{
            // Must use the same prefix as Write; otherwise Load finds none of the keys and every
            // field keeps its default.
            SettingsProvider setting = new SettingsProvider();
            setting.Read(stream);

			System.GC.KeepAlive(this);
			return Load("Cmd.IFCdirect.ExportSaveSet", setting);
		}

		#endregion
	}

	/// <summary>
	/// IFCdirect出力設定保存セットのコレクションクラス
	/// </summary>
	public class ExportSaveSets : List<ExportSaveSet>
	{
        /// <summary>
        /// Builds a new list on each access, in list order, so editing the returned list does not
        /// rename any set.
        /// </summary>
        public List<string> settingNames
        {
            get
            {
                List<string> result = new List<string>();
                for (int i = 0; i < this.Count; i++)
                {
                    result.Add(this[i].settingName);
                }
                return result;
            }
        }

		#region ClassSync

        /// <summary>
        /// Each item is cloned, so the copy shares no set objects or Pset settings with this list.
        /// </summary>
        public ExportSaveSets Clone()
        {
            ExportSaveSets result = new ExportSaveSets();

            foreach (ExportSaveSet item in this)
            {
                ExportSaveSet newItem = item.Clone() as ExportSaveSet;
				result.Add(newItem);
            }

            return result;
        }

        #endregion

		#region SettingProvider持ちな共通関数

		/// <summary>
		/// クラスをSettingsProviderに書き込む
		/// </summary>
		/// <param name="setting"></param>
		/// <param name="key"></param>
        /// <returns>true:成功 false:失敗</returns>
		public bool Save(string key, SettingsProvider setting)
		{
			if (setting == null)
				return false;

			// The layout is the count under key.SaveSetCount, then set i under
			// key.ExportSaveSet.i, numbered from 0 in list order. Load reads the same layout.
			int count = this.Count;
			setting.SetValue(key + ".SaveSetCount", count);

            int i = 0;
            foreach (ExportSaveSet item in this)
            {
                item.Save(key + ".ExportSaveSet." + i, setting);
                i++;
            }

			return true;
		}
		#endregion
		#region ファイル書き込み


		/// <summary>
		/// Follows the same pattern as a single set: the file is replaced, exceptions only produce
		/// false, and the stream is closed in finally.
		/// </summary>
		public bool Save(string fileName)
		{
			FileStream stream = null;
			bool result = false;

			try
			{
				stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
				Write(stream);

				result = true;
			}
			catch (Exception e)
			{
				string m = e.StackTrace;
			}

			finally
			{
				if (stream != null)
					stream.Close();
			}

			return result;
		}
		#endregion

		#region SettingProvider持ちな共通関数

		/// <summary>
		/// クラスをSettingsProviderから読み込む
		/// </summary>
		/// <param name="setting"></param>
		/// <param name="key"></param>
        /// <returns>true:成功 false:失敗</returns>
		public bool Load(string key, SettingsProvider setting)
		{
			if (setting == null)
				return false;

            // Existing sets are discarded first, so afterwards the list holds only what is read
            // from the provider.
            this.Clear();

            int count = 0;
            string countName = key + ".SaveSetCount";
            setting.GetValue(countName, ref count);

            for (int i = 0; i < count; i++)
            {
                ExportSaveSet item = new ExportSaveSet();
                // Each new set starts from constructor defaults, and its Load overwrites them key
                // by key; the bool it returns is ignored.
                item.Load(key + ".ExportSaveSet." + i, setting);
                this.Add(item);
            }
            return true;
		}

		#endregion
		#region ファイル読み込み

		/// <summary>
		/// The result turns false only when opening or reading the file throws.
		/// </summary>
		public bool Load(string fileName)
		{
			FileStream stream = null;
			bool result = true;

			try
			{
				stream = File.Open(fileName, FileMode.Open, FileAccess.Read);
				Read(stream);
			}
			catch (Exception e)
			{
				string m = e.StackTrace;
				result = false;
			}

			finally
			{
				if (stream != null)
					stream.Close();
			}

			return result;
		}
		#endregion
		#region インスタンスの書き込み / 読み込み


		public bool Write(Stream stream)
		{
            SettingsProvider setting = new SettingsProvider();
            // Under this prefix a set's keys become Cmd.IFCdirect.ExportSaveSet.0.version and so
            // on. These differ from the Cmd.IFCdirect.ExportSaveSet.version used by a single set's
            // Write, so the two kinds of file are not interchangeable.
            if (!Save("Cmd.IFCdirect", setting))
				return false;

			setting.Write(stream);
			return true;
		}

		public bool Read(Stream stream)
		{
            SettingsProvider setting = new SettingsProvider();
            setting.Read(stream);

			return Load("Cmd.IFCdirect", setting);
		}
		#endregion
	}
}
