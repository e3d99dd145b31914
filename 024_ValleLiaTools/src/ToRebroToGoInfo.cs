/*
 * Holds the options for one drawing export run and saves or restores them through a
 * SettingsProvider under a key prefix chosen by the caller. Each field is stored as the prefix
 * plus a fixed name. Each list is stored as a ".Count" key plus numbered items, so every Load
 * method must read exactly the names its Save counterpart writes. The constructor fills in preset
 * values by calling Load with a null provider, which Load replaces with a new one. The output
 * subfolder paths are all built from the normalized root directory, and a static helper replaces
 * the characters listed in DisabledChars.
 */
namespace ValleLia.Tools
{
  using System;
  using System.Collections.Generic;
  using Path = System.IO.Path;


  public class ToRebroToGoInfo
  {
    /// <summary>
    /// One selected entity tree, stored as the prefix plus "ProcessName", "KindName" and "Path".
    /// HierarchyPath uses the shorter "Path" key, so Load and Save must change together or saved
    /// values stop reloading.
    /// </summary>
    public class EntityTreeInfo
    {
      /// <summary>
      /// 検索プロセス名
      /// </summary>
      public string ProcessName;
      /// <summary>
      /// エンティティ区分名
      /// </summary>
      public string KindName;
      /// <summary>
      /// 図形選択パス
      /// </summary>
      public string HierarchyPath;
      /// <summary>
      /// Assigns the three string fields from source, which must not be null.
      /// </summary>
      public void Copy(EntityTreeInfo source)
      {
        ProcessName = source.ProcessName;
        KindName = source.KindName;
        HierarchyPath = source.HierarchyPath;
      }
      /// <summary>
      /// Each local is preset to "" before GetValue, so a field becomes "" whenever GetValue does
      /// not assign its ref argument. With key "A.EntityTreeInfos.0." the keys read are
      /// "A.EntityTreeInfos.0.ProcessName", "A.EntityTreeInfos.0.KindName" and
      /// "A.EntityTreeInfos.0.Path".
      /// </summary>
      public void Load(SettingsProvider settings, string key)
      {
        string text;
        string key2;
        string val4 = "";
        key2 = key + "ProcessName";
        settings.GetValue(key2, ref val4);
        ProcessName = val4;
        text = "";
        string key3;
        key3 = key + "KindName";
        settings.GetValue(key3, ref text);
        KindName = text;
        // Reset before each lookup so the previous field's value cannot carry over when the next
        // GetValue leaves text unassigned.
        text = "";
        string key4;
        key4 = key + "Path";
        settings.GetValue(key4, ref text);
        HierarchyPath = text;
        GC.KeepAlive(this);
      }
      /// <summary>
      /// Writes the same three keys that Load reads. Nothing is inserted between key and the field
      /// name, so the prefix must end with its own separator.
      /// </summary>
      public void Save(SettingsProvider settings, string key)
      {
        string value = ProcessName;
        string key2;
        key2 = key + "ProcessName";
        settings.SetValue(key2, value);
        string value2 = KindName;
        string key3;
        key3 = key + "KindName";
        settings.SetValue(key3, value2);
        string value3 = HierarchyPath;
        string key4;
        key4 = key + "Path";
        settings.SetValue(key4, value3);
        GC.KeepAlive(this);
      }
      /// <summary>
      /// An entry's text form is its process name, which is null if it was never assigned.
      /// </summary>
      public override string ToString()
      {
        return ProcessName;
      }
    }

    /// <summary>
    /// List of EntityTreeInfo kept under the prefix plus "EntityTreeInfos": one ".Count" key, then
    /// items at "{prefix}EntityTreeInfos.{i}.".
    /// </summary>
    public class EntityTreeInfos
    {
      private List<EntityTreeInfo> list;
      /// <summary>
      /// Set once Load finds a stored count or Save writes one, and never reset to false.
      /// </summary>
      private bool existsSetting;

      /// <summary>
      /// True until a count has been loaded or saved. This tells a list that was never stored apart
      /// from a stored empty one, because a saved Count of 0 still marks the list as existing.
      /// </summary>
      public bool IsFresh
      {
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        get
        {
          return !existsSetting;
        }
      }
      /// <summary>
      /// A public GetEnumerator lets foreach walk the list. The enumerator runs over the live list,
      /// so calling Add during enumeration makes the next MoveNext throw InvalidOperationException.
      /// </summary>
      public IEnumerator<EntityTreeInfo> GetEnumerator()
      {
        IEnumerator<EntityTreeInfo> result = list.GetEnumerator();
        GC.KeepAlive(this);
        return result;
      }
      public EntityTreeInfos()
      {
        list = new List<EntityTreeInfo>();
      }
      /// <summary>
      /// Null entries are dropped silently, so the list never holds null.
      /// </summary>
      public void Add(EntityTreeInfo info)
      {
        if (info != null)
        {
          list.Add(info);
        }
        GC.KeepAlive(this);
      }
      /// <summary>
      /// If the ".Count" key is missing, the method returns and leaves both the list and IsFresh
      /// unchanged. Otherwise items are appended to whatever the list already holds. Example: key
      /// "K." with Count 2 reads items under "K.EntityTreeInfos.0." and "K.EntityTreeInfos.1.".
      /// </summary>
      public void Load(SettingsProvider settings, string key)
      {
        string key2;
        key2 = key + "EntityTreeInfos";
        if (!settings.ContainsKey(key2 + ".Count"))
        {
          GC.KeepAlive(this);
          return;
        }
        existsSetting = true;
        EntityTreeInfo val;
        // Stays 0 if GetValue does not assign it, and a zero or negative count loads no items.
        int count = 0;
        string key3;
        key3 = key2 + ".Count";
        settings.GetValue(key3, ref count);
        int index = 0;
        if (0 < count)
        {
          do
          {
            val = new EntityTreeInfo();
            // The item prefix ends with a period so EntityTreeInfo.Load can append field names
            // directly.
            val.Load(settings, string.Format("{0}.{1}.", key2, index));
            list.Add(val);
            index++;
          }
          while (index < count);
        }
        GC.KeepAlive(this);
      }
      /// <summary>
      /// RemoveStartsWith first clears every key under the list prefix, so items beyond the new
      /// count from an earlier, longer save are gone. Example: saving one item after three leaves
      /// only Count 1 and item 0.
      /// </summary>
      public void Save(SettingsProvider settings, string key)
      {
        string key2;
        key2 = key + "EntityTreeInfos";
        settings.RemoveStartsWith(key2);
        int count = list.Count;
        string key3;
        key3 = key2 + ".Count";
        settings.SetValue(key3, count);
        int index = 0;
        if (0 < count)
        {
          string format;
          format = "{0}.{1}.";
          do
          {
            list[index].Save(settings, string.Format(format, key2, index));
            index++;
          }
          while (index < count);
        }
        // Marks the list as stored even when it was saved empty.
        existsSetting = true;
      }
    }

    /// <summary>
    /// 出力対象図形
    /// </summary>
    public EntityTreeInfos OutputEntityTreeInfos;
    /// <summary>
    /// システムチェック図のみが選択された場合「true」
    /// </summary>
    public bool IsSelectLayout;
    /// <summary>
    /// 除外するシステムチェック図IDのコレクション（システムチェック図が選択された時に処理される）
    /// </summary>
    public UInt32Collection SkipLayoutIDs;
    /// <summary>
    /// 図形フィルタが有効なら「true」
    /// </summary>
    public bool IsSizeFilterEnabled;
    /// <summary>
    /// 図形フィルタコンボボックスの選択項目
    /// </summary>
    public string SizeFilter;
    /// <summary>
    /// 部材1が選択されていたら「true」
    /// </summary>
    public bool IsMark1;
    /// <summary>
    /// 部材2が選択されていたら「true」
    /// </summary>
    public bool IsMark2;
    /// <summary>
    /// 部材3が選択されていたら「true」
    /// </summary>
    public bool IsMark3;
    /// <summary>
    /// 部材4が選択されていたら「true」
    /// </summary>
    public bool IsMark4;
    /// <summary>
    /// 図面出力での色使いの状態（"black":白黒／"color":カラー／"7N":7N相当色）
    /// </summary>
    public string ColorType;
    /// <summary>
    /// 図面出力で背景黒色塗りをしているかどうか
    /// </summary>
    public bool Paint;
    /// <summary>
    /// 検索範囲以外の階で描画されているエンティティをカラー出力で、登録済みのレイヤ色を使って描画するかどうか
    /// </summary>
    public bool NotUseNonSearchLayerColor;
    /// <summary>
    /// 外部参照のオブジェクトをカラー出力で、それぞれの参照元の階で登録済みのレイヤ色を使って描画するかどうか
    /// </summary>
    public bool NotUseExternalColor;
    /// <summary>
    /// 分割メッシュの数（モデルファイル出力で使用）
    /// </summary>
    public int DivideLevel;
    /// <summary>
    /// 元の形状に対する形状置き換えの精度（0:軽い<->3:重い）
    /// </summary>
    public int ShapeLevel;
    /// <summary>
    /// 細かい形状を生成するかどうか
    /// </summary>
    public bool MicroShape;
    /// <summary>
    /// ここより小さなムクの外部参照のラスター画像を出力する（0: しない<->3:最も小さなものも含めて出力する）
    /// </summary>
    public int ImageLevel;
    /// <summary>
    /// 文字をビューワで使うフォントで表示するなら「false」、
    /// インストールされたフォントを使うなら「true」
    /// </summary>
    public bool EmbedFont;
    /// <summary>
    /// 置換対象とする使用不可文字
    /// </summary>
    public const string DisabledChars = "&$@=;: +,?\\^`><{}][#%~|";
    /// <summary>
    /// Exit codes: 0 means success and every failure kind has its own negative value, so each code
    /// identifies exactly one outcome.
    /// </summary>
    public const int ExitCode_Ok = 0;
    public const int ExitCode_FileError = -100;
    public const int ExitCode_NoOutputEntity = -101;
    public const int ExitCode_NoRebroDrawing = -102;
    public const int ExitCode_FailToOpenDrawing = -103;
    public const int ExitCode_FailToOutputProperties = -104;
    public const int ExitCode_FailToOutputRouteInfo = -105;
    public const int ExitCode_FailToExportVizit = -106;
    public const int ExitCode_FailToOutputIreb = -107;
    public const int ExitCode_FailToOutputPartsInfo = -108;
    public const int ExitCode_FailToOutputGroupInfo = -109;
    public const int ExitCode_FailToOutputLayerInfo = -110;
    public const int ExitCode_FailToOutputExternalRefInfo = -111;
    public const int ExitCode_FailToOutputViewpointInfo = -112;
    public const int ExitCode_FailToOutputFloorInfo = -113;
    public const int ExitCode_FailToExecIrebConverter = -114;
    public const int ExitCode_FailToOutputPDF = -115;
    /// <summary>
    /// シェーディングパネルの初期化失敗
    /// </summary>
    public const int ExitCode_FailToInitializeShadingPanel = -116;
    public const int ExitCode_ServerError = -200;
    public const int ExitCode_FailToCreateDir = -201;
    public const int ExitCode_Unknown = -999;
    /// <summary>
    /// 入力ファイルとして指定されたレブロ図面ファイル
    /// </summary>
    string inputRebDrawingPath = null;
    /// <summary>
    /// 出力ファイルのルートディレクトリ
    /// </summary>
    string outputRootDir = null;
    /// <summary>
    /// iRebコンバータのパス
    /// </summary>
    string irebConverterPath = null;
    public ToRebroToGoInfo()
    {
      // Must be created before Load runs, because Load calls OutputEntityTreeInfos.Load. Load with
      // a null provider substitutes a new SettingsProvider, so each field takes the preset written
      // in the Load helpers unless that provider supplies a value.
      this.OutputEntityTreeInfos = new EntityTreeInfos();
      this.Load(null, "");
    }
    /// <summary>
    /// The getters of these three path properties return "" while the backing field is null, so
    /// callers never receive null from them.
    /// </summary>
    public string InputRebDrawingPath
    {
      get
      {
        string result;
        if (inputRebDrawingPath != null)
        {
          result = inputRebDrawingPath;
          return result;
        }
        result = "";
        return result;
      }
      set
      {
        // Stored as given, with no trimming and no trailing separator, unlike OutputRootDir.
        inputRebDrawingPath = value;
      }
    }
    public string OutputRootDir
    {
      get
      {
        string result;
        if (outputRootDir != null)
        {
          result = outputRootDir;
          return result;
        }
        result = "";
        return result;
      }
      set
      {
        // NormalizePath trims the value and adds a trailing backslash, so " D:\out " becomes
        // "D:\out\" and blank or null input becomes "".
        outputRootDir = this.NormalizePath(value);
      }
    }
    public string IrebConverterPath
    {
      get
      {
        string result;
        if (irebConverterPath != null)
        {
          result = irebConverterPath;
          return result;
        }
        result = "";
        return result;
      }
      set
      {
        // Stored unnormalized, like InputRebDrawingPath.
        irebConverterPath = value;
      }
    }
    /// <summary>
    /// プロパティファイル格納ディレクトリパス
    /// </summary>
    public string PropertyInfoDir
    {
      get
      {
        string fullPath;
        // Reads the field rather than the OutputRootDir property, so until OutputRootDir is set
        // the field is null and Path.Combine throws ArgumentNullException. With root "D:\out\" the
        // result is "D:\out\PropertyInfo\"; with root "" it is the relative "PropertyInfo\".
        fullPath = Path.Combine(this.outputRootDir, "PropertyInfo\\");
        GC.KeepAlive(this);
        return fullPath;
      }
    }
    /// <summary>
    /// 部材情報ファイル格納ディレクトリパス
    /// </summary>
    public string PartsInfoDir
    {
      get
      {
        string fullPath;
        // Built the same way as PropertyInfoDir, as the root plus a fixed subfolder with a
        // trailing backslash, and it has the same precondition that the root is set. The folder
        // getters below follow the same rule.
        fullPath = Path.Combine(this.outputRootDir, "PartsInfo\\");
        GC.KeepAlive(this);
        return fullPath;
      }
    }
    /// <summary>
    /// カメラ情報ファイル格納ディレクトリパス
    /// </summary>
    public string ViewpointInfoDir
    {
      get
      {
        string fullPath;
        fullPath = Path.Combine(this.outputRootDir, "ViewpointInfo\\");
        GC.KeepAlive(this);
        return fullPath;
      }
    }
    /// <summary>
    /// グループ情報ファイル格納ディレクトリパス
    /// </summary>
    public string GroupInfoDir
    {
      get
      {
        string fullPath;
        fullPath = Path.Combine(this.outputRootDir, "GroupInfo\\");
        GC.KeepAlive(this);
        return fullPath;
      }
    }
    /// <summary>
    /// レイヤ情報ファイル格納ディレクトリパス
    /// </summary>
    public string LayerInfoDir
    {
      get
      {
        string fullPath;
        fullPath = Path.Combine(this.outputRootDir, "LayerInfo\\");
        GC.KeepAlive(this);
        return fullPath;
      }
    }
    /// <summary>
    /// 階情報ファイル格納ディレクトリパス
    /// </summary>
    public string FloorInfoDir
    {
      get
      {
        string fullPath;
        fullPath = Path.Combine(this.outputRootDir, "FloorInfo\\");
        GC.KeepAlive(this);
        return fullPath;
      }
    }
    /// <summary>
    /// ルート情報ファイル格納ディレクトリパス
    /// </summary>
    public string RouteInfoDir
    {
      get
      {
        string fullPath;
        fullPath = Path.Combine(this.outputRootDir, "RouteInfo\\");
        GC.KeepAlive(this);
        return fullPath;
      }
    }
    /// <summary>
    /// 2次元図面格納ディレクトリパス
    /// </summary>
    public string DrawingDir
    {
      get
      {
        string fullPath;
        fullPath = Path.Combine(this.outputRootDir, "Drawing\\");
        GC.KeepAlive(this);
        return fullPath;
      }
    }
    /// <summary>
    /// 3次元モデルファイル格納ディレクトリパス
    /// </summary>
    public string ThreeDimDir
    {
      get
      {
        string fullPath;
        fullPath = Path.Combine(this.outputRootDir, "3D\\");
        GC.KeepAlive(this);
        return fullPath;
      }
    }
    /// <summary>
    /// DisabledCharsで定義した文字を「_」に置換する
    /// </summary>
    public static string ReplaceDisabledCharsOnServer(string filename)
    {
      // Replaces the characters one at a time. A null filename throws NullReferenceException on
      // the first Replace. Example: "a b#c.reb" becomes "a_b_c.reb"; the period survives because
      // it is not in DisabledChars.
      int index = 0;
      char[] array = DisabledChars.ToCharArray();
      if (0 < array.Length)
      {
        do
        {
          char oldChar = array[index];
          filename = filename.Replace(oldChar, '_');
          index++;
        }
        while (index < array.Length);
      }
      return filename;
    }
    /// <summary>
    /// 設定を復元する
    /// </summary>
    public void Load(SettingsProvider settings, string key)
    {
      bool val;
      string key2;

      // A null provider or key falls back to an empty prefix and a new provider, so Load always
      // assigns every field. Save writes nothing in the same case.
      if (settings == null || key == null)
      {
        key = "";
        settings = new SettingsProvider();
      }
      // EntityTreeInfos.Load appends to the existing list rather than replacing it.
      this.OutputEntityTreeInfos.Load(settings, key);

      // Defaults to true when no value is read, unlike most flags here.
      bool selectLayout = true;
      key2 = key + "SelectLayout";
      settings.GetValue(key2, ref selectLayout);
      this.IsSelectLayout = selectLayout;
      this.LoadSkipLayoutIDs(settings, key);
      this.LoadFilterInfo(settings, key);
      this.LoadOutputSetting(settings, key);
      this.LoadPrecisionSetting(settings, key);
      // EmbedFont defaults to false.
      val = false;
      string key3;
      key3 = key + "EmbedFont";
      settings.GetValue(key3, ref val);
      this.EmbedFont = val;
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 設定を保存する
    /// </summary>
    public void Save(SettingsProvider settings, string key)
    {
      // Unlike Load, a null provider or key saves nothing instead of substituting defaults.
      if (settings == null || key == null)
      {
        GC.KeepAlive(this);
        return;
      }
      // Every part uses the same key prefix, and each helper writes exactly the keys its Load
      // counterpart reads.
      this.OutputEntityTreeInfos.Save(settings, key);
      string key2 = key + "SelectLayout";
      settings.SetValue(key2, this.IsSelectLayout);
      this.SaveSkipLayoutIDs(settings, key);
      this.SaveFilterInfo(settings, key);
      this.SaveOutputSetting(settings, key);
      this.SavePrecisionSetting(settings, key);
      bool value = this.EmbedFont;
      string key3 = key + "EmbedFont";
      settings.SetValue(key3, value);
      GC.KeepAlive(this);
    }
    /// <summary>
    /// エンティティ系統図の区分名が入っているユーザー設定の名称を置換する
    /// </summary>
    public static void ReplaceSettingName(SettingsProvider settings, string oldname, string newname)
    {
      // Does nothing for a null provider, an empty name or two identical names.
      if (settings == null || string.IsNullOrEmpty(oldname) || string.IsNullOrEmpty(newname) || oldname == newname)
      {
        return;
      }
      EntityTreeInfos infos;
      IEnumerator<EntityTreeInfo> enumerator;
      // Only entries stored under this fixed prefix are renamed.
      string text = "Cmd.Drawing.RebroToGoSetting.";
      infos = new EntityTreeInfos();
      // Loads into a fresh list, so nothing carries over from any existing instance.
      infos.Load(settings, text);
      enumerator = infos.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          EntityTreeInfo val = enumerator.Current;
          // Only an exact, case-sensitive match is renamed. Changing an item's field does not
          // change the list, so the enumerator stays valid.
          if (val.KindName == oldname)
          {
            val.KindName = newname;
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          enumerator.Dispose();
        }
      }
      // Saved even when nothing matched. If no list was stored, this writes a ".Count" of 0 under
      // the prefix.
      infos.Save(settings, text);
    }
    private string NormalizePath(string value)
    {
      string result;
      if (value != null)
      {
        value = value.Trim();
      }
      if (string.IsNullOrEmpty(value))
      {
        result = "";
        GC.KeepAlive(this);
        return result;
      }
      // Only a backslash counts as a trailing separator, so "D:\out/" becomes "D:\out/\".
      if (!value.EndsWith("\\"))
      {
        value += "\\";
      }
      result = value;
      GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// 保存されていたものを復元する
    /// </summary>
    private void LoadSkipLayoutIDs(SettingsProvider settings, string key)
    {
      // A new collection replaces the previous one on every load, so stored IDs are never merged
      // with the current ones.
      SkipLayoutIDs = new UInt32Collection();

      uint layoutID;
      int count = 0;

      // The count and the items sit directly under the prefix, as "SkipLayoutID.Count" and
      // "SkipLayoutID.0", "SkipLayoutID.1" and so on.
      string text = key + "SkipLayoutID.Count";
      settings.GetValue(text, ref count);
      int index = 0;
      if (0 < count)
      {
        do
        {
          int itemIndex = index;
          layoutID = 0;
          string prefix = "SkipLayoutID.";
          string key3;
          key3 = key + prefix + itemIndex.ToString();
          settings.GetValue(key3, ref layoutID);
          // Zero counts as no ID. An item that is stored as 0, or left at its 0 preset by
          // GetValue, is dropped. Example: Count 3 with stored values 5, 0, 7 loads {5, 7}.
          if (layoutID != 0)
          {
            this.SkipLayoutIDs.Add(layoutID);
          }
          index++;
        }
        while (index < count);
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 除外するシステムチェック図IDを保存する
    /// </summary>
    private void SaveSkipLayoutIDs(SettingsProvider settings, string key)
    {
      // Removing every key under "SkipLayoutID." drops the old count and any items beyond the new
      // count before they are rewritten.
      settings.RemoveStartsWith(key + "SkipLayoutID.");
      int index;
      int count;
      // SkipLayoutIDs must be non-null here. Load always creates it, but if a caller assigns null,
      // the call to ToArray throws.
      uint[] array = this.SkipLayoutIDs.ToArray();
      count = array.Length;
      uint value;
      string key3 = key + "SkipLayoutID.Count";
      settings.SetValue(key3, count);
      index = 0;
      if (0 < count)
      {
        do
        {
          int itemIndex = index;
          value = array[index];
          string text = "SkipLayoutID.";
          string key4;
          key4 = key + text + itemIndex.ToString();
          settings.SetValue(key4, value);
          index++;
        }
        while (index < count);
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 図形フィルタ情報を復元する
    /// </summary>
    private void LoadFilterInfo(SettingsProvider settings, string key)
    {
      // SizeFilter is a string even though its key is "SizeFilterIndex". It stays null when
      // GetValue leaves the null preset unassigned.
      bool val = default;
      string key2;

      bool val2 = false;
      key2 = key + "SizeFilterEnabled";
      settings.GetValue(key2, ref val2);
      IsSizeFilterEnabled = val2;

      string key3;
      string text = null;
      key3 = key + "SizeFilterIndex";
      settings.GetValue(key3, ref text);
      SizeFilter = text;
      // All four mark flags default to true.
      val = true;
      string key4;
      key4 = key + "Mark1";
      settings.GetValue(key4, ref val);
      IsMark1 = val;

      val = true;
      string key5;
      key5 = key + "Mark2";
      settings.GetValue(key5, ref val);
      IsMark2 = val;

      val = true;
      string key6;
      key6 = key + "Mark3";
      settings.GetValue(key6, ref val);
      IsMark3 = val;

      val = true;
      string key7;
      key7 = key + "Mark4";
      settings.GetValue(key7, ref val);
      IsMark4 = val;

      GC.KeepAlive(this);
    }
    /// <summary>
    /// 図形フィルタ情報を保存する
    /// </summary>
    private void SaveFilterInfo(SettingsProvider settings, string key)
    {
      string key2;

      bool value = IsSizeFilterEnabled;
      key2 = key + "SizeFilterEnabled";
      settings.SetValue(key2, value);
      // A null SizeFilter removes the key instead of writing null, so the next Load gets null back
      // through its preset.
      if (SizeFilter != null)
      {
        string value2;
        value2 = SizeFilter;

        string key3;
        key3 = key + "SizeFilterIndex";
        settings.SetValue(key3, value2);
      }
      else
      {
        settings.Remove(key + "SizeFilterIndex");
      }
      bool value3 = IsMark1;

      string key4;
      key4 = key + "Mark1";
      settings.SetValue(key4, value3);

      bool value4 = IsMark2;

      string key5;
      key5 = key + "Mark2";
      settings.SetValue(key5, value4);

      bool value5 = IsMark3;

      string key6;
      key6 = key + "Mark3";
      settings.SetValue(key6, value5);

      bool value6 = IsMark4;

      string key7;
      key7 = key + "Mark4";
      settings.SetValue(key7, value6);

      GC.KeepAlive(this);
    }
    /// <summary>
    /// 出力条件を復元する
    /// </summary>
    private void LoadOutputSetting(SettingsProvider settings, string key)
    {
      string key2;
      // Presets: ColorType "color", Paint true, NotUseNonSearchLayerColor false,
      // NotUseExternalColor true.
      string val = "color";
      key2 = key + "ColorType";
      settings.GetValue(key2, ref val);
      ColorType = val;

      bool val2 = true;
      string key3;
      key3 = key + "Paint";
      settings.GetValue(key3, ref val2);
      Paint = val2;
      val2 = false;
      string key4;
      key4 = key + "NotUseNonSearchLayerColor";
      settings.GetValue(key4, ref val2);
      NotUseNonSearchLayerColor = val2;
      val2 = true;
      string key5;
      key5 = key + "NotUseExternalColor";
      settings.GetValue(key5, ref val2);
      NotUseExternalColor = val2;

      GC.KeepAlive(this);
    }
    /// <summary>
    /// 出力条件を保存する
    /// </summary>
    private void SaveOutputSetting(SettingsProvider settings, string key)
    {
      string key2;

      // A null or empty ColorType is written as "color", matching Load's preset, so an empty value
      // comes back as "color".
      if (!string.IsNullOrEmpty(this.ColorType))
      {
        string value;
        value = this.ColorType;

        key2 = key + "ColorType";
        settings.SetValue(key2, value);
      }
      else
      {
        string text = "color";
        string key3;
        key3 = key + "ColorType";
        settings.SetValue(key3, text);
      }
      bool value2 = this.Paint;

      string key4;
      key4 = key + "Paint";
      settings.SetValue(key4, value2);
      bool value3 = this.NotUseNonSearchLayerColor;

      string key5;
      key5 = key + "NotUseNonSearchLayerColor";
      settings.SetValue(key5, value3);
      bool value4 = this.NotUseExternalColor;

      string key6;
      key6 = key + "NotUseExternalColor";
      settings.SetValue(key6, value4);
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 精度条件を復元する
    /// </summary>
    private void LoadPrecisionSetting(SettingsProvider settings, string key)
    {
      bool val = default;
      int val2 = default;
      string key2;
      // Presets: DivideLevel 3, ShapeLevel 2, ImageLevel 2, MicroShape false. No range check is
      // applied, so a stored value outside the documented 0–3 scales passes through unchanged.
      val2 = 3;
      key2 = key + "DivideLevel";
      settings.GetValue(key2, ref val2);
      DivideLevel = val2;
      val2 = 2;
      string key3;
      key3 = key + "ShapeLevel";
      settings.GetValue(key3, ref val2);
      ShapeLevel = val2;

      val2 = 2;
      string key4;
      key4 = key + "ImageLevel";
      settings.GetValue(key4, ref val2);
      ImageLevel = val2;

      val = false;
      string key5;
      key5 = key + "MicroShape";
      settings.GetValue(key5, ref val);
      MicroShape = val;

      GC.KeepAlive(this);
    }
    /// <summary>
    /// 精度条件を保存する
    /// </summary>
    private void SavePrecisionSetting(SettingsProvider settings, string key)
    {
      string key2;
      string key3;
      // The four values are written as they are, with nothing clamping them.
      int value = this.DivideLevel;
      key2 = key + "DivideLevel";
      settings.SetValue(key2, value);
      int value2 = this.ShapeLevel;

      key3 = key + "ShapeLevel";
      settings.SetValue(key3, value2);
      int value3 = this.ImageLevel;

      string key4;
      key4 = key + "ImageLevel";
      settings.SetValue(key4, value3);

      bool value4 = this.MicroShape;
      string key5;
      key5 = key + "MicroShape";
      settings.SetValue(key5, value4);

      GC.KeepAlive(this);
    }
  }
}
