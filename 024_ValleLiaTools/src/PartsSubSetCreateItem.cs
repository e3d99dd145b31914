/*
 * Holds one parts-subset configuration: a name-keyed set of subset infos, an optional display
 * order and optional different-material connection settings, and moves it between SettingsProvider
 * key/value stores, files and streams. Reading runs file → stream → SettingsProvider → Load, and
 * Load picks the older or newer stored layout from the Version key; writing runs the same path in
 * reverse through Save. When the order and the connection settings are both null, Save writes the
 * older layout with no Version key, so that state is the switch between the two formats. The
 * remaining public methods upgrade a loaded configuration in place. Most clone named subsets from
 * a source item through AddSubset, which also decides where each new name goes in the order;
 * others rewrite stored part paths through PathConvertInfos tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace ValleLia.Tools {
  /// <summary>
  /// パーツ部分セット作成アイテム
  /// </summary>
  public class PartsSubSetCreateItem {
    /// <summary>
    /// バージョン(v20_4_4_15以前では記録されていない・省略されるので、存在しない場合は1とみなす)
    /// </summary>
    public const int Version = 2;

    /// <summary>
    /// パーツ部分セット情報群
    /// </summary>
    public PartsSubSetInfos PartsSubSetInfos;

    /// <summary>
    /// パーツ部分セット並び
    /// </summary>
    public PartsSubSetOrder PartsSubSetOrder;

    /// <summary>
    /// 異材料継ぎ手の設定
    /// </summary>
    public SettingsProvider DifferentConnections;

    #region==============初期化==============

    /// <summary>
    /// 初期化
    /// </summary>
    public PartsSubSetCreateItem() {
      // The info set is created here so that Load, Copy and every upgrade method can call into it
      // without a null check. The order starts null, and that null is what makes Save choose the
      // older layout.
      PartsSubSetInfos = new PartsSubSetInfos();
      // A null order, together with null connection settings, makes Save write the older layout
      // without a Version key. Upgrade methods that add to the order need an order to be set
      // first.
      PartsSubSetOrder = null;
    }

    #endregion

    #region==============読み込み==============

    /// <summary>
    /// 設定を読み込む
    /// </summary>
    /// <param name="setting">設定</param>
    /// <param name="loadDefaultOrder">デフォルトの順番を読み込むか</param>
    /// <returns>true:読み込み成功</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(SettingsProvider setting, [MarshalAs(UnmanagedType.U1)] bool loadDefaultOrder) {
      // A null store is rejected before any field changes, so the item keeps its earlier contents
      // and false is returned.
      if(setting == null) {
        return false;
      }

      // Stores in the older layout carry no Version key. GetValue then leaves the preset 1 in
      // place, which sends such stores to the first branch below.
      int version = 1;
      setting.GetValue("Version", ref version);

      // Older layout: the subset infos are read with the index-free overload, no order is stored,
      // and connection settings exist only when an explicit flag key says so.
      if(version == 1) {
        this.PartsSubSetInfos.Load(setting);

        // The flag defaults to false, so a store without the flag key produces no connection
        // settings.
        bool isExistDifferentConnections = false;
        setting.GetValue("IsExistDifferentConnections", ref isExistDifferentConnections);
        if(isExistDifferentConnections) {
          this.DifferentConnections = new SettingsProvider();
          // Copies only connection keys into a fresh store: the count as an int, every other key
          // with the different-material prefix as a string, and the two material-conversion type
          // keys as strings. All other keys in the store are ignored.
          foreach(string key in setting.Keys) {
            // The count key also begins with the different-material prefix. This exact-match test
            // must therefore come before the StartsWith branch, or the count would be copied as a
            // string.
            if(key == "StaticSettings.Facility.DifferentMaterialCount") {
              int value = 0;
              setting.GetValue(key, ref value);
              this.DifferentConnections.SetValue<int>(key, value);
            } else if(key.StartsWith("StaticSettings.Facility.DifferentMaterial")) {
              string value = setting[key];
              this.DifferentConnections.SetValue<string>(key, value);
            }
            // 配管設備の材料変換種別、空調設備の材料変換種別
            else if(key == "StaticSettings.Facility.SusPartsChangeType" || key == "StaticSettings.Facility.SusDifferentConnectionType") {
              string value = setting[key];
              this.DifferentConnections.SetValue<string>(key, value);
            }
          }
        } else {
          // Clearing the field here stops a connection store loaded earlier from surviving into an
          // older-layout load that has none.
          this.DifferentConnections = null;
        }

        // A null order after loading tells Save to write the older layout again, unless connection
        // settings are present.
        this.PartsSubSetOrder = null;

      } else {
        // Newer layout: the subset infos and the order are read with index 0, which matches the
        // index Save passes when it writes them.
        this.PartsSubSetInfos.Load(setting, 0);

        this.PartsSubSetOrder = new PartsSubSetOrder();
        // This branch always creates a new order object, so after a newer-layout load the order is
        // non-null even if the store held no order keys.
        this.PartsSubSetOrder.Load(setting, 0, loadDefaultOrder);

        // Connection keys are first gathered into a temporary store, because in this layout the
        // count key decides whether they exist, not a flag.
        SettingsProvider tmpSettings = new SettingsProvider();
        bool tmpExistDifferentConnections = false;
        foreach(string key in setting.Keys) {
          if(key == "StaticSettings.Facility.DifferentMaterialCount") {
            int value = 0;
            setting.GetValue(key, ref value);
            tmpSettings.SetValue<int>(key, value);
            // Only the count key marks connection settings as present. Prefixed rows or
            // conversion-type keys found without a count are collected and then dropped.
            tmpExistDifferentConnections = true;
          } else if(key.StartsWith("StaticSettings.Facility.DifferentMaterial")) {
            string value = setting[key];
            tmpSettings.SetValue<string>(key, value);
          }
          // 配管設備の材料変換種別、空調設備の材料変換種別
          else if(key == "StaticSettings.Facility.SusPartsChangeType" || key == "StaticSettings.Facility.SusDifferentConnectionType") {
            string value = setting[key];
            tmpSettings.SetValue<string>(key, value);
          }
        }

        // When no count key was found the field is not assigned, so any connection store already
        // on this item stays as it was.
        if(tmpExistDifferentConnections) {
          this.DifferentConnections = tmpSettings;
        }
      }

      // The results of the nested Load calls are not inspected, so any non-null store returns
      // true.
      return true;
    }

    /// <summary>
    /// 設定を読み込む
    /// </summary>
    /// <param name="setting">設定</param>
    /// <returns>true:読み込み成功</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(SettingsProvider setting) {
      // Loads with the default order included. Load(string) and Read(Stream) apply the same
      // default.
      return this.Load(setting, true);
    }
    /// <summary>
    /// ファイルを読み込む
    /// </summary>
    /// <param name="filename">ファイル名</param>
    /// <param name="loadDefaultOrder">デフォルトの順番を読み込むか</param>
    /// <returns>true:読み込み成功</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(string filename, [MarshalAs(UnmanagedType.U1)] bool loadDefaultOrder)
    {
      // bf becomes true only after open, read and close have all finished without throwing.
      bool bf = false;
      try{
	      // With FileMode.Open a missing file throws. The empty catch turns that into a false
	      // return instead of an exception for the caller.
	      FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
	      // The bool from Read is not checked, so success here only means that no exception was
	      // thrown.
	      this.Read(stream, loadDefaultOrder);
	      stream.Close();

	      bf = true;
      }catch{
      }
      GC.KeepAlive(this);
      return bf;
    }

    /// <summary>
    /// ファイルを読み込む
    /// </summary>
    /// <param name="filename">ファイル名</param>
    /// <returns>true:読み込み成功</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(string filename)
    {
      // Same as the two-argument overload, with the default order loaded.
      return this.Load(filename, true);
    }
    /// <summary>
    /// 設定を保存する
    /// </summary>
    /// <param name="setting">設定</param>
    /// <returns>true:書きこみ成功</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(SettingsProvider setting) {
      // A null store returns false and nothing is written.
      if(setting == null) {
        return false;
      }

      // With neither an order nor connection settings, only the subset infos are written and no
      // Version key is stored. A later Load then finds no Version and takes the version-1 path,
      // which expects no order.
      if(this.PartsSubSetOrder == null && this.DifferentConnections==null) {
        this.PartsSubSetInfos.Save(setting);

      } else {
        // Writing Version (currently 2) makes Load take the newer branch when this store is read
        // back.
        setting.SetValue("Version", Version);

        // Index 0 pairs with the index-0 Load calls in the newer branch of Load.
        this.PartsSubSetInfos.Save(setting, 0);

        // The order can still be null here when only the connection settings forced the newer
        // layout. On reload, Load then creates an order and reads it from a store that holds no
        // order keys.
        if(this.PartsSubSetOrder != null) {
          this.PartsSubSetOrder.Save(setting, 0);
        }

        SettingsProvider diffCon = this.DifferentConnections;
        if(diffCon != null) {
          // Connection keys are merged into the target store under their own names, which is where
          // the newer branch of Load looks for them.
          setting.AddByNewly(diffCon);
        }
      }
      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// ファイルを保存する
    /// </summary>
    /// <param name="filename">ファイル名</param>
    /// <returns>true:書き込み成功</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(string filename)
    {
      // Returns false instead of throwing when the file cannot be created or written.
      bool bf = false;
      try{
	      // FileMode.Create replaces any existing file with the same name.
	      FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
	      // The return value of Write is not checked, so bf only shows that no exception occurred.
	      this.Write(stream);
	      stream.Close();
	      bf = true;
      }catch{
      }
      GC.KeepAlive(this);
      return bf;
    }

    /// <summary>
    /// ストリームから読みこむ
    /// </summary>
    /// <param name="stream">ストリーム</param>
    /// <param name="loadDefaultOrder">デフォルトの順番を読み込むか</param>
    /// <returns>true:読み込み成功</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Read(Stream stream, [MarshalAs(UnmanagedType.U1)] bool loadDefaultOrder) {
      // The whole stream is first parsed into a temporary store and then passed to Load, so both
      // layouts are handled in one place.
      SettingsProvider setting = new SettingsProvider();
      setting.Read(stream);
      return this.Load(setting, loadDefaultOrder);
    }

    /// <summary>
    /// ストリームから読みこむ
    /// </summary>
    /// <param name="stream">ストリーム</param>
    /// <returns>true:読み込み成功</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Read(Stream stream) {
      // Same as the two-argument Read, with the default order loaded.
      SettingsProvider setting = new SettingsProvider();
      setting.Read(stream);
      return this.Load(setting, true);
    }

    /// <summary>
    /// ストリームに書き込む
    /// </summary>
    /// <param name="stream">ストリーム</param>
    /// <returns>true:書き込み成功</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Write(Stream stream)
    {
      bool bf = false;
      // The item is serialized into an empty store, and the store then writes itself to the
      // stream. The stream is not closed here, so the caller still owns it.
      SettingsProvider setting = new SettingsProvider();
      // Save returns false only for a null store, and the store created just above is never null,
      // so bf is always true here.
      bf = this.Save(setting);
      setting.Write(stream);
      GC.KeepAlive(this);
      return bf;
    }

    #endregion
    #region==============旧の形式==============

    /// <summary>
    /// 旧の部分セット順を開く
    /// </summary>
    /// <param name="setting">設定</param>
    /// <returns>true:読み込み成功</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load_OldOrder(SettingsProvider setting) {
      // Creates an order when needed, so an order stored in the older separate format can be
      // merged into an item that was loaded without one.
      if(this.PartsSubSetOrder==null) {
        this.PartsSubSetOrder = new PartsSubSetOrder();
      }
      // This overload takes no default-order flag, unlike the newer path in Load, and its result
      // is returned unchanged.
      bool result = this.PartsSubSetOrder.Load(setting, 0);
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// 旧の異材料継ぎ手を開く
    /// </summary>
    /// <param name="setting">設定</param>
    /// <returns>true:読み込み成功</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load_OldDifferentConnections(SettingsProvider setting) {
      // The connection store is created before scanning, so after this call it is non-null even
      // when the scanned store held no connection keys.
      if(this.DifferentConnections == null) {
        this.DifferentConnections = new SettingsProvider();
      }
      bool existDifferentConnections = false;
      // Only the count key and keys with the different-material prefix are copied. The two
      // material-conversion type keys that Load handles are not taken from this older format.
      foreach(string key in setting.Keys) {
        if(key == "StaticSettings.Facility.DifferentMaterialCount") {
          int value = 0;
          setting.GetValue(key, ref value);
          this.DifferentConnections.SetValue<int>(key, value);
          // The return value tells the caller whether a count key was present, not whether any
          // rows were copied.
          existDifferentConnections = true;
        } else if(key.StartsWith("StaticSettings.Facility.DifferentMaterial")) {
          string value = setting[key];
          this.DifferentConnections.SetValue<string>(key, value);
        }
      }
      GC.KeepAlive(this);
      return existDifferentConnections;
    }

    #endregion

    #region==============コピー==============

    /// <summary>
    /// コピー
    /// </summary>
    /// <param name="source">コピー元</param>
    public void Copy(PartsSubSetCreateItem source) {
      // The info set is copied into the existing object instead of being replaced, so it must be
      // non-null on this item, which the constructor ensures.
      this.PartsSubSetInfos.Copy(source.PartsSubSetInfos);
      PartsSubSetOrder partsSubSetOrder = source.PartsSubSetOrder;
      if(partsSubSetOrder != null) {
        // The order and the connection store are each taken through Clone rather than assigned
        // directly. A null value in the source clears the field here, so this item ends up with
        // the same null and non-null shape as the source.
        this.PartsSubSetOrder = partsSubSetOrder.Clone();
      } else {
        this.PartsSubSetOrder = null;
      }
      SettingsProvider diff = source.DifferentConnections;
      if(diff != null) {
        this.DifferentConnections = diff.Clone();
      } else {
        this.DifferentConnections = null;
      }
    }

    /// <summary>
    /// クローンを生成する
    /// </summary>
    /// <returns></returns>
    public PartsSubSetCreateItem Clone() {
      // A fresh item already has an empty info set and a null order. Copy then overwrites all
      // three fields from this item.
      PartsSubSetCreateItem clone = new PartsSubSetCreateItem();
      clone.Copy(this);
      return clone;
    }

    #endregion

    #region==============電気配線・器具==============

    /// <summary>
    /// 電気配線・器具の部分セットを追加
    /// </summary>
    /// <param name="subSetName0">既存の配線部分セットを退避した名前(既存が無い場合は変更しない)</param>
    /// <param name="subSetName1">既存の器具部分セットを退避した名前(既存が無い場合は変更しない)</param>
    public void AddElPartsSubset(ref string subSetName0, ref string subSetName1) {
      // If a subset named 配線 already exists, a free name is built by appending "(2)" again and
      // again, so the tried names are 配線(2), then 配線(2)(2), and so on. The last name tried is
      // written back through subSetName0.
      string newName = "配線";
      if(this.PartsSubSetInfos.Infos.ContainsKey(newName)) {
        do {
          newName += "(2)";
          subSetName0 = newName;
        } while(this.PartsSubSetInfos.Infos.ContainsKey(newName));
      }
      // A non-empty subSetName0, whether set just above or passed in by the caller, keeps a copy
      // of the existing 配線 subset under that name and appends the name to the order. The indexer
      // lookup needs 配線 to be present, and the order must be non-null.
      if(!string.IsNullOrEmpty(subSetName0)) {
        PartsSubSetInfo newSub = this.PartsSubSetInfos.Infos["配線"].Clone();
        string name = subSetName0;
        newSub.Name = name;
        this.PartsSubSetInfos.Infos[name] = newSub;
        this.PartsSubSetOrder.Add(newSub.Name);
      }

      // A new 配線 subset with one pipe entry pointing at the wire folder then replaces whatever was
      // stored under 配線, and its name is appended to the order.
      PartsSubSetInfo subElWire = new PartsSubSetInfo();
      PartsSubSetPipeInfo pipeElWire = new PartsSubSetPipeInfo();
      pipeElWire.SheetID = PartsID.GetElWireFolderPartsID().SheetID;
      pipeElWire.FolderID = PartsID.GetElWireFolderPartsID().FolderID;
      subElWire.Name = "配線";
      subElWire.Pipes.Add(pipeElWire);
      this.PartsSubSetInfos.Infos[subElWire.Name] = subElWire;
      this.PartsSubSetOrder.Add(subElWire.Name);

      // The same steps of moving the old entry aside and then replacing it run for 器具. The moved
      // name is reported through subSetName1, and the new subset points at the machine folder.
      newName = "器具";
      if(this.PartsSubSetInfos.Infos.ContainsKey(newName)) {
        do {
          newName += "(2)";
          subSetName1 = newName;
        } while(this.PartsSubSetInfos.Infos.ContainsKey(newName));
      }
      if(!string.IsNullOrEmpty(subSetName1)) {
        PartsSubSetInfo newSub = this.PartsSubSetInfos.Infos["器具"].Clone();
        string name = subSetName1;
        newSub.Name = name;
        this.PartsSubSetInfos.Infos[name] = newSub;
        this.PartsSubSetOrder.Add(newSub.Name);
      }

      PartsSubSetInfo subElMachine = new PartsSubSetInfo();
      PartsSubSetPipeInfo pipeElMachine = new PartsSubSetPipeInfo();
      pipeElMachine.SheetID = PartsID.GetElMachineFolderPartsID().SheetID;
      pipeElMachine.FolderID = PartsID.GetElMachineFolderPartsID().FolderID;
      subElMachine.Name = "器具";
      subElMachine.Pipes.Add(pipeElMachine);
      this.PartsSubSetInfos.Infos[subElMachine.Name] = subElMachine;
      this.PartsSubSetOrder.Add(subElMachine.Name);
      GC.KeepAlive(this);
    }

    #endregion
    #region==============バージョンアップ==============

    /// <summary>
    /// 2015の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void Add2015Subset(PartsSubSetCreateItem source) {
      // Copies every source subset whose name this item lacks and appends each name at the end of
      // the order. Names already present are left alone. The order must be non-null whenever at
      // least one name is missing.
      foreach(string subKey in source.PartsSubSetInfos.Infos.Keys) {
        if(!this.PartsSubSetInfos.Infos.ContainsKey(subKey)) {
          this.PartsSubSetInfos.Infos[subKey] = source.PartsSubSetInfos.Infos[subKey].Clone();
          this.PartsSubSetOrder.Add(subKey);
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 2016の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void Add2016Subset(PartsSubSetCreateItem source) {
      //部分セット順
      int groupSubSetIndex = this.PartsSubSetOrder.IndexOfGroup("銅管");
      // The group is moved only when 銅管 is found at index 0 or above. Otherwise the group order is
      // left as it is.
      if(0 <= groupSubSetIndex) {
        // The existing 冷媒用銅管 group is removed first so it is not listed twice. It is then inserted
        // right after 銅管, using the index taken before the removal.
        this.PartsSubSetOrder.RemoveGroupName("冷媒用銅管");
        this.PartsSubSetOrder.InsertGroup(groupSubSetIndex + 1, "冷媒用銅管");
      }

      //部分セット
      this.AddSubset(source, "消火用硬質塩化ビニル外面被覆鋼管(SGP)＋VF継手", "排水用タールエポキシ塗装鋼管＋ドレネジ");
      // Each call names the subset added by the previous call as its anchor. When the first anchor
      // exists, the new subsets end up chained one after another in the order.
      this.AddSubset(source, "消火用硬質塩化ビニル外面被覆鋼管(STPG)＋20K VF継手", "消火用硬質塩化ビニル外面被覆鋼管(SGP)＋VF継手");
      this.AddSubset(source, "耐熱性塩ビ管(HTVP)＋HTDV継手", "塩ビ管(VU)＋VU-DV継手");
      this.AddSubset(source, "医療設備用銅管", "銅管(Mタイプ)");
      this.AddSubset(source, "ダクタイル鋳鉄管(K形)", "ダクタイル鋳鉄管(GX形)");
      //空調冷媒用銅管
      this.AddSubset(source, "空調冷媒用銅管", "医療設備用銅管");
    }

    /// <summary>
    /// 2017の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void Add2017Subset(PartsSubSetCreateItem source) {
      // Placed after 厚鋼電線管 when that name is in the order. After that, every other source subset
      // this item lacks is appended at the end.
      this.AddSubset(source, "電気可とう管", "厚鋼電線管");

      // 残り部分セットのコピー
      foreach(string subKey in source.PartsSubSetInfos.Infos.Keys) {
        if(!this.PartsSubSetInfos.Infos.ContainsKey(subKey)) {
          this.PartsSubSetInfos.Infos[subKey] = source.PartsSubSetInfos.Infos[subKey].Clone();
          this.PartsSubSetOrder.Add(subKey);
        }
      }
      GC.KeepAlive(this);
    }

    // 2018年
    // 20_5_5_X対象

    /// <summary>
    /// 2018の電気設備用部分セットを追加する
    /// </summary>
    /// <param name="source">部分セットアイテム</param>
    public void Add2018ElSubset(PartsSubSetCreateItem source) {
      {
        // The calls run in sequence, and each names the subset added by the call before it as its
        // anchor. When 厚鋼電線管 is present, the conduit subsets therefore form one contiguous run
        // after it.
        this.AddSubset(source, "ねじなし電線管(E管)", "厚鋼電線管");
      }
      {
        this.AddSubset(source, "硬質塩化ビニル電線管(VE管)", "ねじなし電線管(E管)");
      }
      {
        this.AddSubset(source, "耐衝撃性硬質塩化ビニル電線管(HIVE管)", "硬質塩化ビニル電線管(VE管)");
      }
      {
        this.AddSubset(source, "ケーブル保護用合成樹脂被覆鋼管(PE管 G形)", "耐衝撃性硬質塩化ビニル電線管(HIVE管)");
      }
      {
        this.AddSubset(source, "ケーブル保護用合成樹脂被覆鋼管(PE管 C形)", "ケーブル保護用合成樹脂被覆鋼管(PE管 G形)");
      }
      {
        this.AddSubset(source, "ケーブル保護用合成樹脂被覆鋼管(PE管 E形)", "ケーブル保護用合成樹脂被覆鋼管(PE管 C形)");
      }
      {
        this.AddSubset(source, "波付硬質合成樹脂管(FEP管)", "ケーブル保護用合成樹脂被覆鋼管(PE管 E形)");
      }
      {
        this.AddSubset(source, "合成樹脂可とう電線管(CD管)", "波付硬質合成樹脂管(FEP管)");
      }
      {
        this.AddSubset(source, "合成樹脂可とう電線管(PF管)", "合成樹脂可とう電線管(CD管)");
      }
      {
        this.AddSubset(source, "金属製可とう電線管", "合成樹脂可とう電線管(PF管)");
      }
      {
        this.AddSubset(source, "ビニル被覆金属製可とう電線管", "金属製可とう電線管");
      }
      {
        this.AddSubset(source, "配管用炭素鋼鋼管(白)", "ビニル被覆金属製可とう電線管");
      }
      {
        this.AddSubset(source, "配管用炭素鋼鋼管(黒)", "配管用炭素鋼鋼管(白)");
      }
      {
        // Both flags are false, so if 電気可とう管 already exists here nothing is added, not even a
        // numbered copy.
        this.AddSubset(source, "電気可とう管", "配管用炭素鋼鋼管(黒)", false, false);
      }
      {
        // These two use anchors outside the chain above, so each is placed next to its own
        // neighbour in the order.
        this.AddSubset(source, "排水用ノンタールエポキシ塗装鋼管＋MD継手", "耐熱性塩ビライニング鋼管＋耐熱ねじ込み継手");
      }
      {
        this.AddSubset(source, "排水用ノンタールエポキシ塗装鋼管＋ドレネジ", "排水用塩ビライニング鋼管（DVLP）＋MD継手");
      }
    }

    /// <summary>
    /// 2018年の継ぎ手のパーツIDに変更する
    /// </summary>
    public void ChangeJointPartsID2018() {
      // Each Add pairs a stored path with its replacement. The same table is applied both to the
      // subsets and to the connection rows below.
      PathConvertInfos infos = new PathConvertInfos();

      // 空調系を設定
      infos.Add("JPハウジング形管継手_ヴィクトリックジョイント", "ハウジング形管継手_ヴィクトリックジョイント(2017年)");
      infos.Add("GUID\\2-01-01-06-002\\102", "GUID\\2-01-01-06-002\\131");
      infos.Add("GUID\\2-01-01-06-002\\106", "GUID\\2-01-01-06-002\\132");
      infos.Add("GUID\\2-01-01-06-005\\114", "GUID\\2-01-01-06-005\\151");
      infos.Add("GUID\\2-01-01-06-005\\115", "GUID\\2-01-01-06-005\\152");
      infos.Add("GUID\\2-01-01-06-005\\134", "GUID\\2-01-01-06-005\\157");
      infos.Add("GUID\\2-01-01-06-005\\132", "GUID\\2-01-01-06-005\\158");
      infos.Add("GUID\\2-01-01-06-005\\104", "GUID\\2-01-01-06-005\\153");
      infos.Add("GUID\\2-01-01-06-005\\105", "GUID\\2-01-01-06-005\\154");
      infos.Add("GUID\\2-01-01-06-005\\113", "GUID\\2-01-01-06-005\\155");
      infos.Add("GUID\\2-01-01-06-005\\140", "GUID\\2-01-01-06-005\\156");
      infos.Add("GUID\\2-01-01-08-001", "GUID\\2-01-01-08-006");

      // 全部分セットを走査して継ぎ手のパーツIDを変更する
      foreach(string subKey in this.PartsSubSetInfos.Infos.Keys) {
        // Every subset is converted, whatever its category.
        this.PartsSubSetInfos.Infos[subKey].ConvertJointPartsID(infos);
      }

      // 異材料継ぎ手を走査して継ぎ手のパーツIDを変更する
      // (Changeメソッド内部でIEnumeratorを使用しているので走査中に値を変更できないので、クローンで対処)
      if(this.DifferentConnections != null) {
        // Keys are read from a clone, while values are read from and written back to the original
        // store.
        SettingsProvider clone = this.DifferentConnections.Clone();
        foreach(string key in clone.Keys) {
          // The count key is skipped because it holds a number. Keys without the
          // different-material prefix, such as the conversion-type keys, are left as they are.
          if(key == "StaticSettings.Facility.DifferentMaterialCount"
              || !key.StartsWith("StaticSettings.Facility.DifferentMaterial")) {
            continue;
          }

          // 値を変更
          string newValue = this.DifferentMaterialConvertJointPartsID(this.DifferentConnections[key], infos);
          this.DifferentConnections.SetValue<string>(key, newValue);
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 2018年の配管の接合方法の名前を変更する
    /// </summary>
    public void ChangePipeJoiningMethod2018() {
      // Only the six subsets named here are converted. Every other subset keeps its joining-method
      // paths.
      string[] subNames = new string[] {
          // 配管用炭素鋼鋼管(黒)＋ねじ
          "鋼管(黒)＋ねじ",
          // 配管用炭素鋼鋼管(黒)＋溶接3種
          "鋼管(黒)＋溶接",
          // 配管用炭素鋼鋼管(黒)＋ねじ/溶接
          "鋼管(黒)＋ねじ/溶接",
          // 配管用炭素鋼鋼管(黒)＋ねじ/フランジ
          "鋼管(黒)＋ねじ/フランジ",
          // 配管用炭素鋼鋼管Sch40(黒)＋ねじ/溶接
          "鋼管(黒Sch40)＋ねじ/溶接",
          // 配管用炭素鋼鋼管Sch80(黒)＋ねじ/溶接
          "鋼管(黒Sch80)＋ねじ/溶接"};

      // すべての接合パス、接合方法の名前を変更するための変換情報
      PathConvertInfos infos = new PathConvertInfos();
      // Three entries cover the plain sheet path and its CN- and EN-prefixed forms, so subsets
      // stored under any of these are converted.
      infos.Add("GUID\\2-01-01-02-002", "GUID\\2-01-01-02-005");
      infos.Add("GUID\\CN-2-01-01-02-002", "GUID\\CN-2-01-01-02-005");
      infos.Add("GUID\\EN-2-01-01-02-002", "GUID\\EN-2-01-01-02-005");

      // 部分セットを検索する
      PartsSubSetInfo partsubItem = null;
      for(int i = 0; i < subNames.Length; ++i) {
        // Names missing from this item are skipped without error.
        if(this.PartsSubSetInfos.Infos.TryGetValue(subNames[i], out partsubItem)) {
          // 検索できたら
          // 配管の接合方法のパス、接合方法の名前を変更する
          partsubItem.ConvertPipeJoiningMethod(infos);
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 2016年の部分セットの名称を変更する
    /// </summary>
    /// <param name="layerCreateItems">レイヤ作成アイテムス</param>
    /// <param name="purposeCreateItem">配置作成アイテム</param>
    public void ChangeName2016Subset(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItem) {
      //現場冷媒銅管(2管式)
      ChangeSubsetName(layerCreateItems, purposeCreateItem, "冷媒管(2管式)", "冷媒用銅管(2管式)", true);

      //現場冷媒銅管(3管式)
      ChangeSubsetName(layerCreateItems, purposeCreateItem, "冷媒管(3管式)", "冷媒用銅管(3管式)", true);
    }

    /// <summary>
    /// 2016年の配管の接合方法の名前を変更する
    /// </summary>
    public void ConvertPipeJoiningMethod2016() {
      // This table is applied to the joining-method paths of all subsets in one call through the
      // info set, unlike the joint conversions above, which loop over subsets here.
      PathConvertInfos info = new PathConvertInfos();

      // 変換情報
      info.Add("GUID\\2-01-01-06-002\\100", "GUID\\2-01-01-06-002\\120");
      info.Add("GUID\\2-01-01-06-002\\101", "GUID\\2-01-01-06-002\\121");

      // 配管の接合方法を走査して名前を変更する
      this.PartsSubSetInfos.ConvertPipeJoiningMethod(info);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 言語用のシートIDに変換
    /// </summary>
    public void SheetIDByLanguage() {
      // Only the info set is converted. The order and the connection rows are not touched.
      this.PartsSubSetInfos.SheetIDByLanguage();
      GC.KeepAlive(this);
    }
    #endregion
    #region==============二つ以上の部分セットを作成==============

    /// <summary>
    /// 結線図出力用の電気の部分セットを作成する
    /// </summary>
    /// <param name="electricMaterials">電気の材料達</param>
    /// <param name="defaultData">デフォルトデータ</param>
    public void CreateElectricPartsSubSet(ElectricMaterials electricMaterials, PartsSubSetCreateItem defaultData) {
      PartsSubSetInfos defaultPartsSubSetInfos = defaultData.PartsSubSetInfos;
      PartsSubSetInfos thisPartsSubSetInfos = this.PartsSubSetInfos;
      List<PartsSubSetInfo> resultPartsSubsets = new List<PartsSubSetInfo>();
      List<string> constructSubsets = new List<string>(electricMaterials.Count); // 施工部分セット(ルートが最大なので)

      foreach(ElectricMaterial item in electricMaterials) {
        PartsSubSetInfo resultPartsSubset = null;

        foreach(string subName in thisPartsSubSetInfos.Infos.Keys) {
          PartsSubSetInfo partsSubSetInfo = thisPartsSubSetInfos.Infos[subName];
          if(partsSubSetInfo == null || partsSubSetInfo.Pipes.Count == 0) {
            continue;
          }

          string category = partsSubSetInfo.Pipes[0].PipeSizeCategory;
          if(!this.IsElCategory(category)) {
            continue;
          }

          string folderID = partsSubSetInfo.Pipes[0].FolderID;
          if(new PartsID(partsSubSetInfo.Pipes[0].SheetID, folderID).FolderFullID != item.Route.GUID) {
            continue;
          }

          // 見つけた
          resultPartsSubset = partsSubSetInfo.Clone();
          break;
        }

        if(resultPartsSubset == null) {
          // 見つからなかったので、既定データを走査
          foreach(string subName in defaultPartsSubSetInfos.Infos.Keys) {
            PartsSubSetInfo partsSubSetInfo = defaultPartsSubSetInfos.Infos[subName];
            if(partsSubSetInfo == null || partsSubSetInfo.Pipes.Count == 0) {
              continue;
            }

            string category = partsSubSetInfo.Pipes[0].PipeSizeCategory;
            if(!this.IsElCategory(category)) {
              continue;
            }

            string folderID = partsSubSetInfo.Pipes[0].FolderID;
            if(new PartsID(partsSubSetInfo.Pipes[0].SheetID, folderID).FolderFullID != item.Route.GUID) {
              continue;
            }

            // 見つけた
            resultPartsSubset = partsSubSetInfo.Clone();
            constructSubsets.Add(partsSubSetInfo.Name);
            break;
          }

          if(resultPartsSubset == null) {
            continue;
          }
          resultPartsSubsets.Add(resultPartsSubset);
        }
      }

      if(resultPartsSubsets.Count > 0) {
        for(int i = 0; i < resultPartsSubsets.Count; ++i) {
          PartsSubSetInfo subItem = resultPartsSubsets[i];
          this.PartsSubSetInfos.Infos[subItem.Name] = subItem;
          // 部分セット順が無い場合
          if(this.PartsSubSetOrder == null) {
            continue;
          }
          // 部分セットが存在しない場合
          PartsSubSetOrder defaultSubOrder = defaultData.PartsSubSetOrder;
          if(defaultSubOrder == null) {
            continue;
          }

          int index = defaultSubOrder.IndexOf(subItem.Name);
          if(index != -1 && this.PartsSubSetOrder.Count >= index) {
            this.PartsSubSetOrder.Insert(index, subItem.Name);
          } else {
            this.PartsSubSetOrder.Add(subItem.Name);
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 電気系の種別かどうか
    /// </summary>
    /// <param name="category">種別</param>
    /// <returns>true:電気系の種別</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsElCategory(string category) {
      if(string.IsNullOrEmpty(category)) {
        GC.KeepAlive(this);
        return false;
      }
      if(category == "ケーブルラック系"
          || category == "ケーブルダクト系"
          || category == "レースウェイ系"
          || category == "バスダクト系"
          || category == "ケーブル系"
          || category == "厚鋼電線管系"
          || category == "薄鋼電線管系"
          || category == "電気可とう管系"
          || category == "樹脂被覆薄鋼電線管系"
          || category == "金属製可とう電線管系"
          || category == "鋼管(電線管)系"
          || category == "波付硬質ポリエチレン電線管系") {
        GC.KeepAlive(this);
        return true;
      }

      return false;
    }
    #endregion
    #region==============2018年度版v20_5_5_x==============

    /// <summary>
    /// 2018SP1の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AddPartsSubSet2018SP1(PartsSubSetCreateItem source) {
      #region==============ダクト==============

      {
        // ダンボールダクト(矩形)
        this.AddSubset(source, "ダンボールダクト(矩形)", "");
      }
      {
        // ダンボールダクト(六角形)
        this.AddSubset(source, "ダンボールダクト(六角形)", "");
      }
      {
        // ダンボールダクト(八角形)
        this.AddSubset(source, "ダンボールダクト(八角形)", "");
      }
      {
        // ダンボールダクト(十二角形)
        this.AddSubset(source, "ダンボールダクト(十二角形)", "");
      }

      #endregion
    }

    /// <summary>
    /// 2018SP1の継ぎ手のパーツIDに変更する
    /// </summary>
    public void ChangeJointPartsID2018SP1() {
      PathConvertInfos infos = new PathConvertInfos();

      // 空調系を設定
      infos.Add("GUID\\2-01-01-06-005\\114", "GUID\\2-01-01-06-005\\151");
      infos.Add("GUID\\2-01-01-06-005\\115", "GUID\\2-01-01-06-005\\152");
      infos.Add("GUID\\2-01-01-06-005\\134", "GUID\\2-01-01-06-005\\157");
      infos.Add("GUID\\2-01-01-06-005\\132", "GUID\\2-01-01-06-005\\158");
      infos.Add("GUID\\2-01-01-06-005\\104", "GUID\\2-01-01-06-005\\153");
      infos.Add("GUID\\2-01-01-06-005\\105", "GUID\\2-01-01-06-005\\154");
      infos.Add("GUID\\2-01-01-06-005\\113", "GUID\\2-01-01-06-005\\155");
      infos.Add("GUID\\2-01-01-06-005\\140", "GUID\\2-01-01-06-005\\156");

      // 全部分セットを走査して継ぎ手のパーツIDを変更する
      foreach(string subKey in this.PartsSubSetInfos.Infos.Keys) {
        this.PartsSubSetInfos.Infos[subKey].ConvertJointPartsID(infos);
      }

      // 異材料継ぎ手を走査して継ぎ手のパーツIDを変更する
      // (Changeメソッド内部でIEnumeratorを使用しているので走査中に値を変更できないので、クローンで対処)
      if(this.DifferentConnections != null) {
        SettingsProvider clone = this.DifferentConnections.Clone();
        foreach(string key in clone.Keys) {
          if(key == "StaticSettings.Facility.DifferentMaterialCount"
              || !key.StartsWith("StaticSettings.Facility.DifferentMaterial")) {
            continue;
          }

          // 値を変更
          string newValue = this.DifferentMaterialConvertJointPartsID(this.DifferentConnections[key], infos);
          this.DifferentConnections.SetValue<string>(key, newValue);
        }
      }

      GC.KeepAlive(this);
    }

    #endregion
    #region==============2018年度版v20_5_5_x(SP1)REV1==============

    /// <summary>
    /// SP1REV1の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AddPartsSubSet2018SP1REV1(PartsSubSetCreateItem source) {
      #region==============排水管==============

      {
        // 消音継ぎ手⇒VU継手 部分セットの追加
        this.AddSubset(source, "音ナイン(VU)+VU継手", "");
      }
      {
        // 消音継ぎ手(リブ付き)⇒DV継手 部分セットの追加
        this.AddSubset(source, "音ナイン(VP)+DV継手", "");
      }
      {
        // 耐火消音継ぎ手⇒VU継手 部分セットの追加
        this.AddSubset(source, "耐火音ナイン(VU)+VU継手", "");
      }
      {
        // 耐火消音継ぎ手(リブ付き)⇒DV継手 部分セットの追加
        this.AddSubset(source, "耐火音ナイン(VP)+DV継手", "");
      }

      #endregion
    }

    #endregion
    #region==============2018年度版v20_5_5_x(SP1)REV2==============

    /// <summary>
    /// 常にある部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AlwaysAddPartsSubSet2020(PartsSubSetCreateItem source) {
      // 配管関連

      // 厚鋼電線管(溶融亜鉛めっき) の追加
      AddSubset(source, "厚鋼電線管(溶融亜鉛めっき)", "厚鋼電線管", true, true);

      // ねじなし電線管(E管) の追加
      AddSubset(source, "ねじなし電線管(E管)", "厚鋼電線管(溶融亜鉛めっき)", true, true);

      // 硬質塩化ビニル電線管(VE管) の追加
      AddSubset(source, "硬質塩化ビニル電線管(VE管)", "ねじなし電線管(E管)", true, true);

      // 耐衝撃性硬質塩化ビニル電線管(HIVE管) の追加
      AddSubset(source, "耐衝撃性硬質塩化ビニル電線管(HIVE管)", "硬質塩化ビニル電線管(VE管)", true, true);

      // ケーブル保護用合成樹脂被覆鋼管(PE管 G形) の追加
      AddSubset(source, "ケーブル保護用合成樹脂被覆鋼管(PE管 G形)", "耐衝撃性硬質塩化ビニル電線管(HIVE管)", true, true);

      // ケーブル保護用合成樹脂被覆鋼管(PE管 C形) の追加
      AddSubset(source, "ケーブル保護用合成樹脂被覆鋼管(PE管 C形)", "ケーブル保護用合成樹脂被覆鋼管(PE管 G形)", true, true);

      // ケーブル保護用合成樹脂被覆鋼管(PE管 E形) の追加
      AddSubset(source, "ケーブル保護用合成樹脂被覆鋼管(PE管 E形)", "ケーブル保護用合成樹脂被覆鋼管(PE管 C形)", true, true);

      // 波付硬質合成樹脂管(FEP管) の追加
      AddSubset(source, "波付硬質合成樹脂管(FEP管)", "ケーブル保護用合成樹脂被覆鋼管(PE管 E形)", true, true);

      // 合成樹脂可とう電線管(CD管) の追加
      AddSubset(source, "合成樹脂可とう電線管(CD管)", "波付硬質合成樹脂管(FEP管)", true, true);

      // 合成樹脂可とう電線管(PF管) の追加
      AddSubset(source, "合成樹脂可とう電線管(PF管)", "合成樹脂可とう電線管(CD管)", true, true);

      // 金属製可とう電線管 の追加
      AddSubset(source, "金属製可とう電線管", "合成樹脂可とう電線管(PF管)", true, true);

      // ビニル被覆金属製可とう電線管 の追加
      AddSubset(source, "ビニル被覆金属製可とう電線管", "金属製可とう電線管", true, true);

      // 配管用炭素鋼鋼管(白) の追加
      AddSubset(source, "配管用炭素鋼鋼管(白)", "ビニル被覆金属製可とう電線管", true, true);

      // 配管用炭素鋼鋼管(黒) の追加
      AddSubset(source, "配管用炭素鋼鋼管(黒)", "配管用炭素鋼鋼管(白)", true, true);

      // 防爆形フレキシブルフィッチング を追加
      AddSubset(source, "防爆形フレキシブルフィッチング", "配管用炭素鋼鋼管(黒)", true, true);

      // パイプのファイル位置変更
      {
        // 鋼管(白)＋ねじ[防災用]
        string[] subNames = {"鋼管(白)＋ねじ[防災用]"};

        // すべての接合パス、接合方法の名前を変更するための変換情報
        PathConvertInfos infos = new PathConvertInfos();
        // Rewrites joint paths in 鋼管(白)＋ねじ[防災用] only, again for the plain, CN- and EN-prefixed
        // sheet paths.
        infos.Add("GUID\\2-01-01-01-002\\120", "GUID\\2-01-01-01-002\\180");
        infos.Add("GUID\\CN-2-01-01-01-002\\120", "GUID\\CN-2-01-01-01-002\\180");
        infos.Add("GUID\\EN-2-01-01-01-002\\120", "GUID\\EN-2-01-01-01-002\\180");

        // 部分セットを検索する
        PartsSubSetInfo partsubItem = null;
        for(int i = 0; i < subNames.Length; ++i) {
          // A missing subset is skipped, so on an item without it this block changes nothing.
          if(this.PartsSubSetInfos.Infos.TryGetValue(subNames[i], out partsubItem)) {
            partsubItem.ConvertJointPartsID(infos);
          }
        }
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 2020の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AddPartsSubSet2020(PartsSubSetCreateItem source) {
      // 配管関連
      AddSubset(source, "ステンレス管＋SUSメイト", "ステンレス管＋コマ・サスフィット", true, true);
      // Anchored at a subset that AddPartsSubSet2018SP1REV1 adds. If that anchor is absent,
      // placement falls back to the source's own order index.
      AddSubset(source, "フネンパイプ(VU)＋フネン管継手", "耐火音ナイン(VP)+DV継手", true, true);
      AddSubset(source, "フネンパイプ(VP)＋フネン管継手", "フネンパイプ(VU)＋フネン管継手", true, true);
      AddSubset(source, "塩ビ管(VP)＋透明DV継手", "塩ビ管(VP)＋DV継手/TS継手", true, true);

      // スパイラルダクト関連
      AddSubset(source, "スパイラルダクト(低圧) 亜鉛鉄板 - 栗本鐵工所", "スパイラルダクト(高圧) ガルバリウム鋼板", true, true);
      // From here each duct subset uses the previous one as its anchor, so the group keeps the
      // source's relative order as one block.
      AddSubset(source, "スパイラルダクト(低圧) ステンレス鋼板 - 栗本鐵工所", "スパイラルダクト(低圧) 亜鉛鉄板 - 栗本鐵工所", true, true);
      AddSubset(source, "スパイラルダクト(低圧) ガルバリウム鋼板 - 栗本鐵工所", "スパイラルダクト(低圧) ステンレス鋼板 - 栗本鐵工所", true, true);
      AddSubset(source, "スパイラルダクト(高圧) 亜鉛鉄板 - 栗本鐵工所", "スパイラルダクト(低圧) ガルバリウム鋼板 - 栗本鐵工所", true, true);
      AddSubset(source, "スパイラルダクト(高圧) ステンレス鋼板 - 栗本鐵工所", "スパイラルダクト(高圧) 亜鉛鉄板 - 栗本鐵工所", true, true);
      AddSubset(source, "スパイラルダクト(高圧) ガルバリウム鋼板 - 栗本鐵工所", "スパイラルダクト(高圧) ステンレス鋼板 - 栗本鐵工所", true, true);
      AddSubset(source, "スパイラルダクト(低圧) 亜鉛鉄板 - フカガワ", "スパイラルダクト(高圧) ガルバリウム鋼板 - 栗本鐵工所", true, true);
      AddSubset(source, "スパイラルダクト(低圧) ステンレス鋼板 - フカガワ", "スパイラルダクト(低圧) 亜鉛鉄板 - フカガワ", true, true);
      AddSubset(source, "スパイラルダクト(低圧) ガルバリウム鋼板 - フカガワ", "スパイラルダクト(低圧) ステンレス鋼板 - フカガワ", true, true);
      AddSubset(source, "スパイラルダクト(高圧) 亜鉛鉄板 - フカガワ", "スパイラルダクト(低圧) ガルバリウム鋼板 - フカガワ", true, true);
      AddSubset(source, "スパイラルダクト(高圧) ステンレス鋼板 - フカガワ", "スパイラルダクト(高圧) 亜鉛鉄板 - フカガワ", true, true);
      AddSubset(source, "スパイラルダクト(高圧) ガルバリウム鋼板 - フカガワ", "スパイラルダクト(高圧) ステンレス鋼板 - フカガワ", true, true);
    }

    /// <summary>
    /// 2020SP1の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AddPartsSubSet2020SP1(PartsSubSetCreateItem source) {
      #region==============空調配管==============

      // 断熱ドレン継手を追加
      AddSubset(source, "断熱ドレンパイプ＋断熱ドレン継手", "ACドレンパイプ+ACドレン継手", true, false);

      #endregion
    }

    /// <summary>
    /// 2020SP1年の継ぎ手のパーツIDに変更する
    /// (ルースフランジの変更)
    /// </summary>
    public void ChangeJointPartsID2020SP1() {
      // false asks for the table in the forward direction, from the earlier paths to the later
      // ones.
      PathConvertInfos looseFlangeInfos = PartsSubSetCreateItem.GetLooseFlangePartsID2020SP1(false);

      // 全部分セットを走査して継ぎ手のパーツIDを変更する
      foreach(string subKey in this.PartsSubSetInfos.Infos.Keys) {
        // Applied to every subset, as in the other joint conversions.
        this.PartsSubSetInfos.Infos[subKey].ConvertJointPartsID(looseFlangeInfos);
      }

      // 異材料継ぎ手を走査して継ぎ手のパーツIDを変更する
      // (Changeメソッド内部でIEnumeratorを使用しているので走査中に値を変更できないので、クローンで対処)
      if(this.DifferentConnections != null) {
        // Same clone-then-write pattern as ChangeJointPartsID2018, here with the loose-flange
        // table.
        SettingsProvider clone = this.DifferentConnections.Clone();
        foreach(string key in clone.Keys) {
          if(key == "StaticSettings.Facility.DifferentMaterialCount"
              || !key.StartsWith("StaticSettings.Facility.DifferentMaterial")) {
            continue;
          }

          // 値を変更
          string newValue = this.DifferentMaterialConvertJointPartsID(this.DifferentConnections[key], looseFlangeInfos);
          this.DifferentConnections.SetValue<string>(key, newValue);
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// ルースフランジのファイル位置情報 を取得する
    /// </summary>
    /// <param name="toOldPartsID">変換先のパーツIDが変更前のフォーマットかどうか
    /// <para>true : 変更前のフォーマット (old)</para>
    /// <para>false : 変更後のフォーマット (new)</para>
    /// </param>
    /// <returns>ファイル位置情報</returns>
    public static PathConvertInfos GetLooseFlangePartsID2020SP1([MarshalAs(UnmanagedType.U1)] bool toOldPartsID) {
      // 変換情報
      PathConvertInfos infos = new PathConvertInfos();
      // Nine pairs are listed for each of three sheet folders, plus one pair for a fourth folder,
      // 28 in all. The key is the path before the change and the value is the path after it.
      infos.Add("GUID\\2-01-01-02-002\\128", "GUID\\2-01-01-02-002\\148");
      infos.Add("GUID\\2-01-01-02-002\\129", "GUID\\2-01-01-02-002\\149");
      infos.Add("GUID\\2-01-01-02-002\\146", "GUID\\2-01-01-02-002\\150");
      infos.Add("GUID\\2-01-01-02-002\\130", "GUID\\2-01-01-02-002\\151");
      infos.Add("GUID\\2-01-01-02-002\\131", "GUID\\2-01-01-02-002\\152");
      infos.Add("GUID\\2-01-01-02-002\\145", "GUID\\2-01-01-02-002\\153");
      infos.Add("GUID\\2-01-01-02-002\\132", "GUID\\2-01-01-02-002\\154");
      infos.Add("GUID\\2-01-01-02-002\\133", "GUID\\2-01-01-02-002\\155");
      infos.Add("GUID\\2-01-01-02-002\\147", "GUID\\2-01-01-02-002\\156");

      infos.Add("GUID\\2-01-01-02-003\\128", "GUID\\2-01-01-02-003\\148");
      infos.Add("GUID\\2-01-01-02-003\\129", "GUID\\2-01-01-02-003\\149");
      infos.Add("GUID\\2-01-01-02-003\\146", "GUID\\2-01-01-02-003\\150");
      infos.Add("GUID\\2-01-01-02-003\\130", "GUID\\2-01-01-02-003\\151");
      infos.Add("GUID\\2-01-01-02-003\\131", "GUID\\2-01-01-02-003\\152");
      infos.Add("GUID\\2-01-01-02-003\\145", "GUID\\2-01-01-02-003\\153");
      infos.Add("GUID\\2-01-01-02-003\\132", "GUID\\2-01-01-02-003\\154");
      infos.Add("GUID\\2-01-01-02-003\\133", "GUID\\2-01-01-02-003\\155");
      infos.Add("GUID\\2-01-01-02-003\\147", "GUID\\2-01-01-02-003\\156");

      infos.Add("GUID\\2-01-01-02-005\\128", "GUID\\2-01-01-02-005\\148");
      infos.Add("GUID\\2-01-01-02-005\\129", "GUID\\2-01-01-02-005\\149");
      infos.Add("GUID\\2-01-01-02-005\\146", "GUID\\2-01-01-02-005\\150");
      infos.Add("GUID\\2-01-01-02-005\\130", "GUID\\2-01-01-02-005\\151");
      infos.Add("GUID\\2-01-01-02-005\\131", "GUID\\2-01-01-02-005\\152");
      infos.Add("GUID\\2-01-01-02-005\\145", "GUID\\2-01-01-02-005\\153");
      infos.Add("GUID\\2-01-01-02-005\\132", "GUID\\2-01-01-02-005\\154");
      infos.Add("GUID\\2-01-01-02-005\\133", "GUID\\2-01-01-02-005\\155");
      infos.Add("GUID\\2-01-01-02-005\\147", "GUID\\2-01-01-02-005\\156");

      infos.Add("GUID\\2-01-01-02-006\\100", "GUID\\2-01-01-02-006\\101");

      // 旧のパーツIDに戻す場合は、変換元と変換先を入れ替える
      if(toOldPartsID) {
        // The reversed table uses each value as a key and each key as a value. No two values above
        // are equal, so the reversed table also has 28 entries.
        PathConvertInfos newInfos = new PathConvertInfos();
        foreach(string key in infos.Keys) {
          newInfos.Add(infos[key], key);
        }
        return newInfos;
      }
      // 戻さない場合はそのまま
      return infos;
    }
    #endregion
    #region==============2018年度版v20_5_5_x(SP1)REV3==============

    /// <summary>
    /// 2020SP1REV3の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AddPartsSubSet2020SP1REV3(PartsSubSetCreateItem source) {
      // ロクスジョイントの接合方法を、対象のステンレス管の部分セットに追加

      // 追加に必要になる接合方法情報
      PartsSubSetPipeJoiningMethodInfo JoiningMethodInfo = null;

      // ロクスジョイントの情報を取得
      List<string> loksNames = this.GetTuscalJointPathAndSubSetNames();
      // The helper list holds the joint path at index 0 and the target subset names after it. The
      // path is looked up in the source, and the names are applied to this item.
      JoiningMethodInfo = source.GetPartsSubSetPipeJoiningMethod(loksNames[0]);

      // If no source subset holds that joint path, nothing is changed.
      if(JoiningMethodInfo == null) {
        GC.KeepAlive(this);
        return;
      }

      // 対象の部分セットを走査して追加する
      for(int tarNamesIndex = 1; tarNamesIndex < loksNames.Count; ++tarNamesIndex) {
        // Starting at index 1 skips the joint path. Target names missing from this item are
        // ignored inside the helper.
        this.AddSubsetPartsSubSetPipeJoiningMethod(loksNames[tarNamesIndex], JoiningMethodInfo);
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 配管の接合方法情報を取得する
    /// </summary>
    /// <param name="jointPath">接合方法のパス</param>
    /// <returns>配管の接合情報</returns>
    public PartsSubSetPipeJoiningMethodInfo GetPartsSubSetPipeJoiningMethod(string jointPath) {
      // 見つかるまで全部分セットを回す
      foreach(string subKey in this.PartsSubSetInfos.Infos.Keys) {
        // Subsets are scanned in the key enumeration order of the info set and the first match is
        // returned, so when several subsets hold the path, that order decides which one supplies
        // the info.
        PartsSubSetPipeJoiningMethodInfo info = this.PartsSubSetInfos.Infos[subKey].GetPartsSubSetPipeJoiningMethodInfo(jointPath);
        if(info == null) {
          continue;
        }

        // 見つけたら
        GC.KeepAlive(this);
        return info;
      }

      // 見つからなかった
      return null;
    }

    /// <summary>
    /// 接合方法名やパスを定義する
    /// </summary>
    /// <returns>接合方法名やパスのリスト</returns>
    public List<string> GetTuscalJointPathAndSubSetNames() {
      #region==============接合方法に関連する情報を定義==============

      // The list mixes two kinds of entry: element 0 is a joint path and elements 1 to 15 are
      // subset names. AddPartsSubSet2020SP1REV3 relies on these positions.
      List<string> info = new List<string>();

      // ロクスジョイントのパス
      info.Add("GUID\\2-01-01-06-009\\102");

      // ステンレス鋼管(Sch10S)＋溶接
      info.Add("ステンレス管(Sch10S)＋溶接");

      // ステンレス鋼管(Sch20S)＋溶接
      info.Add("ステンレス管(Sch20S)＋溶接");

      // ステンレス鋼管(Sch40)＋溶接
      info.Add("ステンレス管(Sch40)＋溶接");

      // 大口径ステンレス鋼管(Sch10S)＋溶接
      info.Add("大口径ステンレス管(Sch10S)＋溶接");

      // 大口径ステンレス鋼管(Sch20S)＋溶接
      info.Add("大口径ステンレス管(Sch20S)＋溶接");

      // 大口径ステンレス鋼管(Sch40)＋溶接
      info.Add("大口径ステンレス管(Sch40)＋溶接");

      // ステンレス鋼管＋SU継手
      info.Add("ステンレス管＋SU継手");

      // ステンレス鋼管＋ナイスジョイント
      info.Add("ステンレス管＋ナイスジョイント");

      // ステンレス鋼管＋モルコジョイント
      info.Add("ステンレス管＋モルコジョイント");

      // ステンレス鋼管＋BKジョイント
      info.Add("ステンレス管＋BKジョイント");

      // ステンレス管＋Zlok継手
      info.Add("ステンレス管＋Zlok継手");

      // ステンレス管＋コマ・サスフィット継手
      info.Add("ステンレス管＋コマ・サスフィット");

      // ステンレス鋼管+SUSメイト
      info.Add("ステンレス管＋SUSメイト");

      // ステンレス鋼管＋ストロングジョイント
      info.Add("ステンレス管＋ストロングジョイント");

      // ステンレス鋼管＋パワフルジョイント
      info.Add("ステンレス管＋パワフルジョイント");

      #endregion

      GC.KeepAlive(this);
      return info;
    }
    #endregion
    #region==============2018年度版v20_5_5_x(SP1)REV4==============

    /// <summary>
    /// 2021のバスダクト部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AlwaysAddPartsSubSet2021(PartsSubSetCreateItem source) {
      // バスダクト(シュナイダー)
      AddSubset(source, "バスダクト(シュナイダー)", "", true, true);

      // 三相・３線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)
      AddSubset(source, "三相・３線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)", "", true, true);

      // 三相・４線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)
      AddSubset(source, "三相・４線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)", "", true, true);

      // 単相・３線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)
      AddSubset(source, "単相・３線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)", "", true, true);
    }

    /// <summary>
    /// 2021の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AddPartsSubSet2021(PartsSubSetCreateItem source) {
      #region==============空調配管==============

      // 断熱ドレン継手を追加
      this.AddSubset(source, "断熱ドレンパイプ＋断熱ドレン継手", "ACドレンパイプ+ACドレン継手", true, false);

      #endregion

      #region==============配管==============

      // ステンレス管＋ストロングジョイントを追加
      this.AddSubset(source, "ステンレス管＋ストロングジョイント", "ステンレス管＋SUSメイト", true, false);

      // ステンレス管＋パワフルジョイントを追加
      this.AddSubset(source, "ステンレス管＋パワフルジョイント", "ステンレス管＋ストロングジョイント", true, false);

      // 耐熱性塩ビライニング鋼管＋UXW継手を追加
      this.AddSubset(source, "耐熱性塩ビライニング鋼管(WHTLP)＋UXW継手", "耐熱性塩ビライニング鋼管＋耐熱ねじ込み継手", true, false);

      // ステンレス管＋BKジョイントⅡを追加
      this.AddSubset(source, "ステンレス管＋BKジョイントⅡ", "ステンレス管＋パワフルジョイント", true, false);

      // 水道配水用ポリエチレン管(AW受口付)＋EF継手を追加
      this.AddSubset(source, "水道配水用ポリエチレン管(AW受口付)+EF継手", "水道配水用ポリエチレン管(EF受口付)+EF継手", true, false);
      #endregion
    }
    #endregion

    #region==============2018年度版v20_5_5_x(SP1)REV8==============

    /// <summary> 
    /// オリジナル2021REV8の部分セットを追加する
    /// </summary> 
    /// <param name="source">コピー元</param> 
    public void AddPartsSubSet2021REV8(PartsSubSetCreateItem source) {
      // 三相・3線式-SS-T型シャフトスター(屋内型・アルミ導体) 
      AddSubset(source, "三相・３線式-SS-T型シャフトスター(屋内型・アルミ導体)", "", true, true);

      // 単相・3線式-SS-T型シャフトスター(屋内型・アルミ導体)
      AddSubset(source, "単相・３線式-SS-T型シャフトスター(屋内型・アルミ導体)", "", true, true);
    }
    #endregion

    #region==============2022年対応==============

    /// <summary>
    /// オリジナル2022の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AlwaysAddPartsSubSet2022(PartsSubSetCreateItem source) {
      // 電気ラックに継ぎ手図面不要の追加
      this.AddSubsetPartsSubSetPipeJoiningMethodToElRack(source);

      // 塗装仕上げ(ZM)
      {
        // Each of the five finish subsets is added with an empty anchor, so it goes to the
        // source's own order index when that index is in range, or else to the end. With overwrite
        // set, an existing subset of the same name is replaced and keeps its order position.
        this.AddSubset(source, "塗装仕上げ(ZM)", "", true, true);
      }
      {
        this.AddSubset(source, "溶融亜鉛メッキ(Z35)", "", true, true);
      }
      {
        this.AddSubset(source, "高耐食性メッキ鋼板(ZA)", "", true, true);
      }

      // アルミニウム製(AL)
      this.AddSubset(source, "アルミニウム製(AL)", "", true, true);

      // ステンレス製(SUS)
      this.AddSubset(source, "ステンレス製(SUS)", "", true, true);
    }

    /// <summary>
    /// オリジナル2022の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AddPartsSubSet2022(PartsSubSetCreateItem source) {
      #region==============配管関連の部分セット追加
      // ステンレス管＋KKベストを追加
      this.AddSubset(source, "ステンレス管＋KKベスト", "ステンレス管＋パワフルジョイント", true, false);
      #endregion
    }
    #endregion
    #region==============2022年対応追加分==============

    /// <summary>
    /// オリジナル2022追加分REV3の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AddPartsSubSet2022REV3(PartsSubSetCreateItem source) {
      // 配管関連

      // 消火用ポリエチレンパイプ+EF継手 の追加
      AddSubset(source, "消火用ポリエチレンパイプ+EF継手", "ガス用ポリエチレン管", true, false);

      // 建築設備用ポリエチレンパイプ+EF継手 の追加
      AddSubset(source, "建築設備用ポリエチレンパイプ+EF継手", "消火用ポリエチレンパイプ+EF継手", true, false);

      // 建築設備用ポリエチレンパイプ(受口付)+EF継手 の追加
      AddSubset(source, "建築設備用ポリエチレンパイプ(受口付)+EF継手", "建築設備用ポリエチレンパイプ+EF継手", true, false);
    }

    /// <summary>
    /// オリジナル2022追加分REV4の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AddPartsSubSet2022REV4(PartsSubSetCreateItem source) {
      // 配管関連

      // エスロハイパーAW+EF継手 の追加
      AddSubset(source, "エスロハイパーAW+EF継手", "建築設備用ポリエチレンパイプ(受口付)+EF継手", true, false);

      // エスロハイパーAW(EF受口付)+EF継手 の追加
      AddSubset(source, "エスロハイパーAW(EF受口付)+EF継手", "エスロハイパーAW+EF継手", true, false);

      // エスロハイパーAW(AW受口付)+EF継手 の追加
      AddSubset(source, "エスロハイパーAW(AW受口付)+EF継手", "エスロハイパーAW(EF受口付)+EF継手", true, false);

      // エスロハイパーAWHP+EF継手 の追加
      AddSubset(source, "エスロハイパーAWHP+EF継手", "エスロハイパーAW(AW受口付)+EF継手", true, false);

      // エスロハイパーAWHP(受口付)+EF継手 の追加
      AddSubset(source, "エスロハイパーAWHP(受口付)+EF継手", "エスロハイパーAWHP+EF継手", true, false);

      // クウチョウハイパーCH+EF継手 の追加
      AddSubset(source, "クウチョウハイパーCH+EF継手", "エスロハイパーAWHP(受口付)+EF継手", true, false);

      // クウチョウハイパーCH(受口付)+EF継手 の追加
      AddSubset(source, "クウチョウハイパーCH(受口付)+EF継手", "クウチョウハイパーCH+EF継手", true, false);

      // エスロハイパーAW消火管+EF継手 の追加
      AddSubset(source, "エスロハイパーAW消火管+EF継手", "クウチョウハイパーCH(受口付)+EF継手", true, false);

      // エスロハイパーAW消火管(受口付)+EF継手 の追加
      AddSubset(source, "エスロハイパーAW消火管(受口付)+EF継手", "エスロハイパーAW消火管+EF継手", true, false);

      // エスロハイパーAW高圧消火管+EF継手 の追加
      AddSubset(source, "エスロハイパーAW高圧消火管+EF継手", "エスロハイパーAW消火管(受口付)+EF継手", true, false);

      // 雨水ハイパーRD+EF継手 の追加
      AddSubset(source, "雨水ハイパーRD+EF継手", "エスロハイパーAW高圧消火管+EF継手", true, false);
    }
    #endregion

    #region==============2023年対応==============

    /// <summary>
    /// 2023_1の部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void AddPartsSubSet2023(PartsSubSetCreateItem source) {
      // 塩ビライニングダクト系部分セットを追加

      // フランジダクト系
      {
        // 低圧
        {
          // 塩ビライニング鋼板
          this.AddSubset(source, "フランジダクト(低圧) 塩ビライニング鋼板", "フランジダクト(低圧) ガルバリウム鋼板", true, false);
        }

        // 高圧
        {
          // 塩ビライニング鋼板
          this.AddSubset(source, "フランジダクト(高圧) 塩ビライニング鋼板", "フランジダクト(高圧) ガルバリウム鋼板", true, false);
        }
      }

      // 共板ダクト系
      {
        // 低圧
        {
          // 塩ビライニング鋼板
          this.AddSubset(source, "共板ダクト(低圧) 塩ビライニング鋼板", "共板ダクト(低圧) ガルバリウム鋼板", true, false);
        }

        // 高圧
        {
          // 塩ビライニング鋼板
          this.AddSubset(source, "共板ダクト(高圧) 塩ビライニング鋼板", "共板ダクト(高圧) ガルバリウム鋼板", true, false);
        }
      }
    }

    /// <summary>
    /// ダクト1本の長さを設定する
    /// v20_5_7_17～2022_SP4形式のダクトのみ対象。
    /// ダクト1本の長さを設定する。
    /// </summary>
    public void SetDuctCutLength2023() {
      // 全部分セットを走査するまで回す
      foreach(string subKey in this.PartsSubSetInfos.Infos.Keys) {
        PartsSubSetInfo subtItem = this.PartsSubSetInfos.Infos[subKey];
        // Null entries and subsets without pipes are skipped. Only the first pipe of each subset
        // is examined and changed.
        if(subtItem == null) {
          continue;
        }
        if(subtItem.Pipes == null || subtItem.Pipes.Count <= 0) {
          continue;
        }
        // 長さが設定済みの場合はスキップする。
        if(subtItem.Pipes[0].GetCutLength() != 0) {
          // A nonzero cut length is kept, so running this step again does not overwrite values
          // that are already set.
          continue;
        }
        string folderID = subtItem.Pipes[0].FolderID;  // フォルダID
        PartsID partsiD = new PartsID(subtItem.Pipes[0].SheetID, folderID);
        // Flange ducts get 1820 and ducts matched by IsTdcDuct get 1740. Any other folder keeps
        // its zero length.
        if(PartsID.IsFlangeDuct(partsiD)) {
          subtItem.Pipes[0].SetCutLength(1820);
        } else if(PartsID.IsTdcDuct(partsiD)) {
          subtItem.Pipes[0].SetCutLength(1740);
        }
      }

      GC.KeepAlive(this);
    }
    #endregion
    #region==============2024年対応==============

    /// <summary>
    /// 2024_R5.5_2のドレンの部分セットを変換する
    /// </summary>
    /// <param name="source">コピー元</param>
    public void ConvertACDrainPipe2024(PartsSubSetCreateItem source) {
      // コピー元のACドレン配管の部分セットから"差込み接着接合(VP)"の接合方法を取得する
      PartsSubSetPipeJoiningMethodInfo joiningMethod = null;
      // Only the first source subset named ACドレンパイプ+ACドレン継手 is inspected. The loop stops after it
      // whether or not the method was found.
      foreach(string key in source.PartsSubSetInfos.Infos.Keys) {
        PartsSubSetInfo item = source.PartsSubSetInfos.Infos[key];

        if(item.Name != "ACドレンパイプ+ACドレン継手") {
          continue;
        }

        // If that subset has no pipes or no joining methods, joiningMethod stays null, and the
        // insertion step below is skipped for every subset.
        if(item != null && item.Pipes != null && item.Pipes.Count > 0 && item.Pipes[0].JoiningMethods != null) {
          for(int i = 0; i < item.Pipes[0].JoiningMethods.Count; i++) {
            if(item.Pipes[0].JoiningMethods[i].Method == "差込み接着接合(VP)") {
              joiningMethod = item.Pipes[0].JoiningMethods[i];
              break;
            }
          }
        }
        break;
      }

      foreach(string subKey in this.PartsSubSetInfos.Infos.Keys) {
        PartsSubSetInfo itemNew = this.PartsSubSetInfos.Infos[subKey];

        // Subsets without a first pipe are skipped for both the material change and the insertion.
        if(itemNew == null || itemNew.Pipes == null || itemNew.Pipes.Count <= 0) {
          continue;
        }

        // 対象1(ドレン配管の配管材料が硬質塩化ビニル管であった場合にACドレン管に変更する)
        if(PartsID.RemoveSheetIDLanguagePrifix(itemNew.Pipes[0].SheetID) == "1-01-01-03-007"
            && itemNew.Pipes[0].FolderID == "100"
            && itemNew.Pipes[0].JoiningMethods != null) {
          // Every joining method of a matching first pipe whose material is 硬質塩化ビニル管 is relabelled
          // ACドレン管. The sheet test removes any language prefix first, so prefixed sheets match the
          // same way.
          for(int j = 0; j < itemNew.Pipes[0].JoiningMethods.Count; j++) {
            if(itemNew.Pipes[0].JoiningMethods[j].PipeMaterial == "硬質塩化ビニル管") {
              itemNew.Pipes[0].JoiningMethods[j].PipeMaterial = "ACドレン管";
            }
          }
        }

        // ACドレン配管の接合方法に"差込み接着接合(VP)"が無い場合は先頭に追加する
        if(joiningMethod != null && itemNew.Name == "ACドレンパイプ+ACドレン継手" && itemNew.Pipes[0].JoiningMethods != null) {
          // The method is inserted at position 0 only when no entry with that name exists, so
          // repeated runs add it only once.
          bool flg = false;
          for(int i = 0; i < itemNew.Pipes[0].JoiningMethods.Count; i++) {
            if(itemNew.Pipes[0].JoiningMethods[i].Method == "差込み接着接合(VP)") {
              flg = true;
            }
          }
          if(!flg) {
            itemNew.Pipes[0].JoiningMethods.Insert(0, joiningMethod);
          }
        }
      }

      // 対象2(異材料継ぎ手に 配管材料が硬質塩化ビニル管 から ACドレン管変更する行の追加)
      if(source.DifferentConnections != null) {
        // Rows are read from the source's connection store, not from this item's, and only rows
        // starting with the 硬質塩化ビニル管→ACドレン管 marker are appended.
        foreach(string key in source.DifferentConnections.Keys) {
          if(key == "StaticSettings.Facility.DifferentMaterialCount" || !key.StartsWith("StaticSettings.Facility.DifferentMaterial")) {
            continue;
          }
          string thisValue = source.DifferentConnections[key];
          // 硬質塩化ビニル管から ACドレン管変更する
          if(!thisValue.StartsWith("S$硬質塩化ビニル管$ACドレン管")) {
            continue;
          }

          int count = 0;
          // thisの行数を取得する
          // 行数が記録されていない場合は、DifferentMaterialの行を順に走査して数える。
          if(this.DifferentConnections == null) {
            // With no store yet, the count starts at zero, so the first appended row becomes
            // DifferentMaterial1.
            this.DifferentConnections = new SettingsProvider();
          } else {
            // A stored count is used when present. Otherwise rows are counted by reading
            // DifferentMaterial1, DifferentMaterial2 and so on until a value is missing or empty.
            // For example, rows 1 to 3 present and row 4 absent gives 3.
            if(this.DifferentConnections.ContainsKey("StaticSettings.Facility.DifferentMaterialCount")) {
              int intValue = 0;
              this.DifferentConnections.GetValue("StaticSettings.Facility.DifferentMaterialCount", ref intValue);
              count = intValue;
            } else {
              string value = "";
              string key1 = "StaticSettings." + "Facility." + "DifferentMaterial" + (1); // 変数を連結して文字列を組み立てる
              this.DifferentConnections.GetValue(key1, ref value);
              string thisDefValue = value;
              while(!string.IsNullOrEmpty(thisDefValue)) {
                count++;
                value = "";
                key1 = "StaticSettings." + "Facility." + "DifferentMaterial" + (count + 1); // 変数を連結して文字列を組み立てる
                this.DifferentConnections.GetValue(key1, ref value);
                thisDefValue = value;
              }
            }
          }

          // Continuing that example, the row is written as DifferentMaterial4 and the count key is
          // set to 4. The next matching source row then reads the updated count and goes to row 5.
          count++;
          string alteredKey = "StaticSettings." + "Facility." + "DifferentMaterial" + count.ToString();
          this.DifferentConnections.SetValue(alteredKey, thisValue);
          string countKey = "StaticSettings.Facility.DifferentMaterialCount";
          string value1 = count.ToString();
          this.DifferentConnections.SetValue(countKey, value1);
        }
      }

      GC.KeepAlive(this);
    }
    #endregion


    #region==============部分セットの変換関連( 20_5_0対象 )==============

    /// <summary>
    /// 対象の部分セットを変換種別に従って全て更新する
    /// </summary>
    /// <param name="source">コピー元</param>
    /// <param name="partsSubSetDic">部分セット名と変換種別</param>
    public void PartsSubSetConvert(PartsSubSetCreateItem source, Dictionary<string, PartsSubSetCreateItem.ConvertTypes> partsSubSetDic) {
      foreach(string subkey in partsSubSetDic.Keys) {
        // 追加をしたい部分セットのオーダーを取得する
        int beforTargetIndex = source.PartsSubSetOrder.IndexOf(subkey) - 1;
        string beforeKey = "";
        // The anchor is the name just before this entry in the source order. A name at index 0, or
        // one missing from the source order, gets an empty anchor, so AddSubset places it by index
        // or at the end.
        if(0 <= beforTargetIndex) {
          // 追加したい部分セットの前の位置にあるキーを取得する
          beforeKey = source.PartsSubSetOrder[beforTargetIndex];
        }

        // The three conversion types map to AddSubset flags. NotUpdate (both off) skips names that
        // already exist, Rename adds a numbered copy, and Update replaces the existing subset.
        if(partsSubSetDic[subkey] == PartsSubSetCreateItem.ConvertTypes.NotUpdate) {
          // 名前が被った場合は追加しない
          this.AddSubset(source, subkey, beforeKey, false, false);
        }
        else if(partsSubSetDic[subkey] == PartsSubSetCreateItem.ConvertTypes.Rename) {
          // 部分セットを追加する。
          // 名前が被った場合は番号を付けて追加する
          this.AddSubset(source, subkey, beforeKey, true, false);

        } else if(partsSubSetDic[subkey] == PartsSubSetCreateItem.ConvertTypes.Update) {
          // 部分セットを追加する。
          // 強制上書き
          this.AddSubset(source, subkey, beforeKey, true, true);
        }
      }
    }

    /// <summary>
    /// 部分セット配下の配管の接合部を定義に追加
    /// </summary>
    /// <param name="addSubsetName">追加先の部分セット名</param>
    /// <param name="joiningMethod">追加する接合方法</param>
    private void AddSubsetPartsSubSetPipeJoiningMethod(string addSubsetName, PartsSubSetPipeJoiningMethodInfo joiningMethod) {
      // The target is found by scanning the keys. A name that is not present leaves subtItem null,
      // and nothing is added.
      PartsSubSetInfo subtItem = null;
      // 配管の接合部を追加したい部分セットを探す
      foreach(string subKey in this.PartsSubSetInfos.Infos.Keys) {
        if(subKey != addSubsetName) {
          continue;
        }
        // 見つかった
        subtItem = this.PartsSubSetInfos.Infos[subKey];
        break;
      }
      if(subtItem != null) {
        // Only the first matching subset receives the method, since the keys are unique.
        subtItem.AddPipeJoiningMethod(joiningMethod);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 電気ラックに継ぎ手図面不要の追加
    /// </summary>
    /// <param name="source">コピー元</param>
    private void AddSubsetPartsSubSetPipeJoiningMethodToElRack(PartsSubSetCreateItem source) {
      // The first phase finds, in the source, the first electric-rack subset that holds the
      // no-drawing joint path. The second phase adds that joining method to every electric-rack
      // subset of this item.
      PartsSubSetPipeJoiningMethodInfo joiningMethod = null;
      // "電気ラック"配下の配管の接合部を探す
      foreach(string subKey in source.PartsSubSetInfos.Infos.Keys) {
        PartsSubSetInfo subtItem1 = source.PartsSubSetInfos.Infos[subKey];
        if(subtItem1 == null) {
          continue;
        }

        // 電気ラック
        if(!(new PartsID(subtItem1.GetPipeFolderFullID())).IsElRack()) {
          continue;
        }

        // 0-継ぎ手図面不要のパスがあるかを探す
        joiningMethod = subtItem1.GetPartsSubSetPipeJoiningMethodInfo(PartsID.GetElRackFittingNoDrawFolderPartsID().FolderFullID);
        // Stops at the first rack subset that has the path. Racks without it are passed over.
        if(joiningMethod != null) {
          break;
        }
      }
      // When no source rack holds the path, this item is left unchanged.
      if(joiningMethod == null) {
        GC.KeepAlive(this);
        return;
      }

      // 電気ラック配下の部分セットに配管の接合部を追加
      foreach(string subKey in this.PartsSubSetInfos.Infos.Keys) {
        PartsSubSetInfo subtItem2 = this.PartsSubSetInfos.Infos[subKey];
        if(subtItem2 == null) {
          continue;
        }

        // 電気ラック
        if(!(new PartsID(subtItem2.GetPipeFolderFullID())).IsElRack()) {
          continue;
        }
        // Called for each matching rack subset without first checking for an existing entry.
        subtItem2.AddPipeJoiningMethod(joiningMethod);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    /// <param name="strKey">追加したい部分セットのキー</param>
    /// <param name="beforeKey">追加したい部分セットの前の位置にあるキー</param>
    /// <param name="rename">名前が被った場合に番号を付けて追加するか</param>
    /// <param name="overwriteElectrical">名前が被った場合でも上書きして追加するか</param>
    private void AddSubset(PartsSubSetCreateItem source, string strKey, string beforeKey, [MarshalAs(UnmanagedType.U1)] bool rename, [MarshalAs(UnmanagedType.U1)] bool overwriteElectrical) {

      // 追加をしたい部分セットのオーダーを取得する
      int targetIndex = source.PartsSubSetOrder.IndexOf(strKey);

      // 部分セットのキー
      string subKey = strKey;

      // Both this item's order and the source order must be non-null, because the source index is
      // read before any check. Collision handling runs only without overwrite. With overwrite the
      // key stays strKey, so an existing subset of that name is replaced.
      if(!overwriteElectrical) {
        // 上書きしない場合
        if(this.PartsSubSetInfos.Infos.ContainsKey(strKey)) {
          // 名前が被った場合は番号を付けた名前を探す
          int count = 2;
          bool found = false;
          while(true) {
            // Trial names start at strKey(2). With rename off, the first trial counts as a
            // failure. With rename on, names up to strKey(8) are tried, because the loop leaves
            // once count passes 9 and never tests strKey(9). For example, if X and X(2) exist,
            // X(3) is used.
            subKey = strKey + "(" + count + ")";
            count++;
            if(!rename)
              break;

            if(count > 9)
              break;
            if(!this.PartsSubSetInfos.Infos.ContainsKey(subKey)) {
              found = true;
              break;
            }
          }
          // If no free name is found, or rename is off, the subset is not added at all and the
          // order is left unchanged.
          if(!found) {
            GC.KeepAlive(this);
            return;
          }
        }
      }

      // 追加させたい部分セットのキーを検索する
      foreach(string tempKey in source.PartsSubSetInfos.Infos.Keys) {
        // Because the source keys are scanned, a strKey missing from the source adds nothing, even
        // after a free name was chosen.
        if(tempKey != strKey)
          continue;

        this.PartsSubSetInfos.Infos[subKey] = source.PartsSubSetInfos.Infos[tempKey].Clone();
        // The clone's Name is reset to the stored key, so a numbered copy carries its numbered
        // name.
        this.PartsSubSetInfos.Infos[subKey].Name = subKey;

        // With overwrite, a name already in the order keeps its position, although the info was
        // still replaced above.
        if(overwriteElectrical && this.PartsSubSetOrder.Contains(subKey)) {
          // すでに部分セットオーダーに登録されていた場合は何もしない
          continue;
        }
        // Placement goes directly after beforeKey when the order contains it, and appends when
        // that anchor is the last entry. Otherwise the name goes to strKey's index in the source
        // order if that index is below this order's count, else to the end. For example, source
        // index 5 with only 3 names here appends.
        if(this.PartsSubSetOrder.Contains(beforeKey)) {
          // 存在して居たら、取得する
          int partsets = this.PartsSubSetOrder.IndexOf(beforeKey);
          if(partsets == this.PartsSubSetOrder.Count - 1) {
            // 追加したい部分セットの部分名を1つ前の部分セットの次の位置に追加する
            this.PartsSubSetOrder.Add(subKey);
          } else {
            // 追加したい部分セットの部分名を1つ前の部分セットの次の位置に挿入する
            this.PartsSubSetOrder.Insert(partsets + 1, subKey);
          }
        } else {
          // 存在しなかった場合
          if(targetIndex >= 0 && targetIndex < this.PartsSubSetOrder.Count) {
            // コピー元と同じ位置に挿入する
            this.PartsSubSetOrder.Insert(targetIndex, subKey);
          } else {
            // 部分セットオーダーに追加する
            this.PartsSubSetOrder.Add(subKey);
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 部分セットを追加する
    /// </summary>
    /// <param name="source">コピー元</param>
    /// <param name="strKey">追加したい部分セットのキー</param>
    /// <param name="beforeKey">追加したい部分セットの前の位置にあるキー</param>
    private void AddSubset(PartsSubSetCreateItem source, string strKey, string beforeKey) {
      // Defaults: make a numbered copy on a name clash and never overwrite.
      this.AddSubset(source, strKey, beforeKey, true, false);
    }

    /// <summary>
    /// 部分セットの名称を変更する
    /// </summary>
    /// <param name="layerCreateItems">レイヤ作成アイテムス</param>
    /// <param name="purposeCreateItem">配置作成アイテム</param>
    /// <param name="strKey">現在の部分セット名</param>
    /// <param name="newKey">新しい部分セット名</param>
    /// <param name="changePipeName">配管の表示名も変更する</param>
    private void ChangeSubsetName(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItem, string strKey, string newKey, [MarshalAs(UnmanagedType.U1)] bool changePipeName) {
      // 部分セットを探す
      if(!this.PartsSubSetInfos.Infos.ContainsKey(strKey)) {
        // 存在しなかった
        GC.KeepAlive(this);
        // An absent old name also leaves layers and placements untouched.
        return;
      }
      string subKey;

      // 部分セットを保持する
      PartsSubSetInfo partssubInfo = this.PartsSubSetInfos.Infos[strKey];

      // 新しい部分セット名の部分セットが存在するか
      subKey = newKey;
      // Looks for a free name, starting with newKey itself and then newKey(2), newKey(3) and so on
      // up to newKey(999). The check below gives up if even the last name tried is taken.
      int count = 2;
      while(this.PartsSubSetInfos.Infos.ContainsKey(subKey)) {
        subKey = newKey + "(" + count + ")";
        count++;
        if(count >= 1000)
          break;
      }

      if(this.PartsSubSetInfos.Infos.ContainsKey(subKey)) {
        // 使える名前が見つからなかった
        GC.KeepAlive(this);
        return;
      }

      // 部分セット名を変更する
      partssubInfo.Name = subKey;

      // 配管の表示名もを変更する
      if(changePipeName && 0 < partssubInfo.Pipes.Count && partssubInfo.Pipes[0].Name == strKey) {
        // The first pipe's display name changes only when it equalled the old subset name, and it
        // gets newKey without any number suffix.
        partssubInfo.Pipes[0].Name = newKey;
      }

      // 部分セットを追加する
      this.PartsSubSetInfos.Infos.Remove(strKey);
      // The same info object is removed under the old key and stored under the new one, so
      // anything holding that object sees the new Name.
      this.PartsSubSetInfos.Infos[subKey] = partssubInfo;

      // 部分セット順
      if(this.PartsSubSetOrder != null) {
        int orderIndex = this.PartsSubSetOrder.IndexOf(strKey);
        if(orderIndex >= 0) {
          // The new name takes the old name's exact position in the order.
          this.PartsSubSetOrder.RemoveAt(orderIndex);
          this.PartsSubSetOrder.Insert(orderIndex, subKey);
        }
      }

      // レイヤ
      foreach(LayerCreateItem item in layerCreateItems.Items) {
        // Every layer and placement that still points at the old name is moved to the final name,
        // including any number suffix, so lookups by subset name keep resolving.
        foreach(LayerInfo layerinfo in item.LayerInfos.Infos.Values) {
          // 旧の部分セット名を参照している場合、変更する
          if(layerinfo.PartsSubSetName == strKey) {
            layerinfo.PartsSubSetName = subKey;
          }
        }
      }

      // 配置
      foreach(PurposeInfo purposeInfo in purposeCreateItem.PurposeInfos.Infos.Values) {
        if(purposeInfo.SubSetName == strKey) {
          purposeInfo.SubSetName = subKey;
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 異材料継ぎ手の行の継ぎ手のパーツIDを変換する
    /// </summary>
    /// <param name="strDifferentMaterial">異材料継ぎ手の行の文字列</param>
    /// <param name="infos">パーツID変換情報</param>
    /// <returns>異材料継ぎ手の行の文字列</returns>
    private string DifferentMaterialConvertJointPartsID(string strDifferentMaterial, PathConvertInfos infos) {
      // Null or empty rows are returned unchanged.
      if(string.IsNullOrEmpty(strDifferentMaterial)) {
        GC.KeepAlive(this);
        return strDifferentMaterial;
      }

      // 一行を"|"で分割する。
      string[] strValues = strDifferentMaterial.Split('|');
      int defLength = strValues.Length;
      // The first |-separated segment is copied as it is. Only the later segments are split into
      // $-separated fields and passed through the table.
      string strRowData = strValues[0];
      for(int row = 1; row < defLength; row++) {
        // 列を"$"で分割する。
        string[] strSDKJ = strValues[row].Split('$');
        strValues[row] = "";
        for(int i = 0; i < strSDKJ.Length; i++) {
          // パーツIDを変換して連結し直す
          strSDKJ[i] = infos.Convert(strSDKJ[i]);
          // A $ is added before a field only once the rebuilt segment is non-empty, so fields are
          // joined with single separators. For example, H|A$B|C becomes H|A'$B'|C', where each
          // primed value is what Convert returns.
          if(!string.IsNullOrEmpty(strValues[row])) {
            strValues[row] += "$";
          }
          strValues[row] += strSDKJ[i];
        }
        // Segments are joined back with | in their original order, so the row keeps its number of
        // segments.
        strRowData += "|" + strValues[row];
      }
      GC.KeepAlive(this);
      return strRowData;
    }
    #endregion

    /// <summary>
    /// 部分セットの変換種別
    /// </summary>
    public enum ConvertTypes : int {
      /// <summary>
      /// 名前が被った場合は追加しない
      /// </summary>
      NotUpdate = 0,

      /// <summary>
      /// 名前が被った場合は番号を付けて追加する
      /// </summary>
      Rename = 1,

      /// <summary>
      /// 強制上書き
      /// </summary>
      Update = 2,
      // 呼び出し側が使う項目
    }
  }
}
