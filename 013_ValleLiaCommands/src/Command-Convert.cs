/*
 * Holds version-upgrade conversions that the Command class runs on drawing entities. Each method
 * walks a DbEntities list (or the whole database), keeps one entity type by cast and skips the
 * rest, then rewrites that type's data or adds or deletes entities. Several conversions have
 * ForDatabaseConvert and ForCompositeDrawing (and sometimes ForLibraryPaste) forms that share one
 * worker. The database form scans the open drawing via FindEntities; the others take only the
 * newly brought-in entities. Version-gated dispatchers compare the stored version against
 * ascending thresholds, so an older drawing gets every later step in order. User-visible notes are
 * appended to a by-ref convertMessage string, separated by newlines.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static ValleLia.Application;

namespace ValleLia.Commands {
  public abstract partial class Command {

    #region 02.08.00 : ３次元データ指定権限指示書 202109 STARTS
    /// <summary>
    /// 03.01.00.02 : SU継手のラップジョイントスタブエンドの品番修正
    /// </summary>
    /// <param name="entities"></param>
    /// <param name="convertMessage"></param>
    private void ConvertSUSRapJoint03010002(DbEntities entities, ref string convertMessage) {
      // Parallel arrays: the index where an old item ID sits in myKarishoOld picks its replacement
      // from myKarishoNew. For example, "30×32" at index 2 becomes "40×32", and "75×80" at index 6
      // becomes "80×80".
      string[] myKarishoOld = new string[] { "20×20", "25×25", "30×32", "40×40", "50×50", "60×65", "75×80" };
      string[] myKarishoNew = new string[] { "25×20", "30×25", "40×32", "50×40", "60×50", "75×65", "80×80" };

      // Collects joints whose stub-end container nodes must be fixed separately. These are joints
      // remapped by the older conversion and joints that own a container.
      DbEntities targetEntities = new DbEntities();
      // Set as soon as any joint matches an old item ID, whether it was rewritten directly or
      // deferred to its container. The user message at the end depends on it.
      bool isConvert = false;
      foreach(DbEntity entity in entities) {
        Joint target = entity as Joint;
        if(target == null)
          continue;
        if(target.IsUnitChart())
          continue;

        // Read before the older remap and re-read if that remap succeeds. A joint moved from
        // folder 100 or 101 into 120 or 121 is then checked against the new folder.
        string folderFullID = target.PartsID.FolderFullID_Original;
        // First brings joints from folders 100 and 101 into 120 and 121 using the table in
        // ConvertSURapJointfrom2015_03010002. Only after that does the item-ID table below apply.
        if(ConvertSURapJointfrom2015_03010002(target)) {
          // 品番を変換した継手はコンテナチェックが必要なので保持しておく
          folderFullID = target.PartsID.FolderFullID_Original;
          targetEntities.Add(entity);
        }

        // 継手品番を修正対象か確認
        if(folderFullID != "GUID\\2-01-01-06-002\\120" && folderFullID != "GUID\\2-01-01-06-002\\121")
          continue;

        // 継手品番を判定
        for(int selCnt = 0; selCnt < myKarishoOld.Length; selCnt++) {
          // Only an exact string match on ItemID counts. Once an index matches, the other entries
          // cannot also match, because the old IDs are all distinct.
          if(target.PartsID.ItemID != myKarishoOld[selCnt])
            continue;

          isConvert = true;
          // A ContainerID of 0 means no container. In that case only the joint's own PartsID is
          // rebuilt, keeping its sheet and folder and swapping in the new item ID.
          if(target.ContainerID == 0) {
            // 新アイテムで変換を実施するものは、新アイテムを作成する
            string newItemID = myKarishoNew[selCnt];
            string folderID = target.PartsID.FolderID;
            target.PartsID = new PartsID(target.PartsID.SheetID, folderID, newItemID);
          }
          else {
            // コンテナを持っている場合は個別修正を行うのでエンティティを保持しておく
            targetEntities.Add(entity);
          }
        }
      }

      // スタブエンド修正
      // コンテナIDの収集
      Dictionary<uint, DbEntities> contaierIDCheckEntities = Container.GetContainerEntities(targetEntities);

      // ラップジョイントがぶら下がっているスタブエンドモデルを個別修正する
      uint key;
      Container container;

      // Each key is a container ID from Container.GetContainerEntities, mapped to the joints
      // collected for it. IDs that FindEntity cannot resolve to a Container are skipped.
      for(Dictionary<uint, DbEntities>.KeyCollection.Enumerator enumerator = contaierIDCheckEntities.Keys.GetEnumerator(); enumerator.MoveNext(); ) {
        key = enumerator.Current;
        container = FindEntity(key) as Container;
        if(container == null) {
          continue;
        }

        foreach(DbEntity entity in contaierIDCheckEntities[key]) {
          Joint target = entity as Joint;
          if(target == null)
            continue;
          // container is passed by ref, so GetContainerNode may replace the reference used later
          // by UpdateContainer.
          ContainerNode node = target.GetContainerNode(ref container);
          if(node == null)
            continue;
          // Only edge nodes are rewritten. Joints whose node is missing or not an edge are left
          // unchanged, but they are still passed to UpdateContainer.
          if(!node.IsEdgeNode())
            continue;

          // ラップジョイントの継手品番からスタブエンドの品番を決定する
          // 継手品番を判定
          for(int selCnt = 0; selCnt < myKarishoOld.Length; selCnt++) {
            // チェック対象がスタブエンドを使用するラップジョイント継手なら置き換える
            if(target.PartsID.ItemID == myKarishoOld[selCnt]) {
              // 品番入れ替え
              string newItemID = myKarishoNew[selCnt];
              string folderID = target.PartsID.FolderID;
              PartsID newPartsID = new PartsID(target.PartsID.SheetID, folderID, newItemID);

              // スタブエンドの品番を新アイテムにする
              node.SetWorkFullPath(newPartsID.FullID);
              // Marks the node so the container update knows its full ID changed. The path was set
              // just above from the new PartsID's FullID.
              node.FlagOr = ContainerNode.WorkFlag.FullIDChanged;
              break;
            }
          }
        }
        // Called once per resolved container, after all of its joints' nodes have been edited.
        container.UpdateContainer(contaierIDCheckEntities[key], 0);
      }

      // 是正できた場合はスタブエンド修正メッセージを表示する
      if(isConvert) {
        // Adds a newline only when earlier conversions already wrote a message, so the first note
        // has no leading blank line.
        if(!string.IsNullOrEmpty(convertMessage))
          convertMessage += "\n";
        convertMessage += "・ＳＵ継手のラップジョイントスタブエンド\n    (サイズ記入文字の型番が変わります)";
      }

      // GC.KeepAlive keeps this command object reachable until this point of the method.
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 継手品番をSURapJointコンバート前の継手品番に対応した品番へ変換
    /// </summary>
    /// <param name="joint"></param>
    /// <returns></returns>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool ConvertSURapJointfrom2015_03010002(Joint joint) {
      // Keys are full original IDs in folders 100 and 101; values are the same size in folders 120
      // and 121. The smaller sizes get a reduced second dimension, e.g. "…\100\40×40" becomes
      // "…\120\40×32", while 80×80 and larger keep both dimensions. The table is built again on
      // every call.
      Dictionary<string, string> partsIDString = new Dictionary<string, string> {
      {"GUID\\2-01-01-06-002\\100\\20×20", "GUID\\2-01-01-06-002\\120\\20×15" },
      {"GUID\\2-01-01-06-002\\100\\25×25", "GUID\\2-01-01-06-002\\120\\25×20" },
      {"GUID\\2-01-01-06-002\\100\\30×30", "GUID\\2-01-01-06-002\\120\\30×25" },
      {"GUID\\2-01-01-06-002\\100\\40×40", "GUID\\2-01-01-06-002\\120\\40×32" },
      {"GUID\\2-01-01-06-002\\100\\50×50", "GUID\\2-01-01-06-002\\120\\50×40" },
      {"GUID\\2-01-01-06-002\\100\\60×60", "GUID\\2-01-01-06-002\\120\\60×50" },
      {"GUID\\2-01-01-06-002\\100\\75×75", "GUID\\2-01-01-06-002\\120\\75×65" },
      {"GUID\\2-01-01-06-002\\100\\80×80", "GUID\\2-01-01-06-002\\120\\80×80" },
      {"GUID\\2-01-01-06-002\\100\\100×100", "GUID\\2-01-01-06-002\\120\\100×100" },
      {"GUID\\2-01-01-06-002\\100\\125×125", "GUID\\2-01-01-06-002\\120\\125×125" },
      {"GUID\\2-01-01-06-002\\100\\150×150", "GUID\\2-01-01-06-002\\120\\150×150" },
      {"GUID\\2-01-01-06-002\\100\\200×200", "GUID\\2-01-01-06-002\\120\\200×200" },
      {"GUID\\2-01-01-06-002\\100\\250×250", "GUID\\2-01-01-06-002\\120\\250×250" },
      {"GUID\\2-01-01-06-002\\100\\300×300", "GUID\\2-01-01-06-002\\120\\300×300" },

      {"GUID\\2-01-01-06-002\\101\\20×20", "GUID\\2-01-01-06-002\\121\\20×15" },
      {"GUID\\2-01-01-06-002\\101\\25×25", "GUID\\2-01-01-06-002\\121\\25×20" },
      {"GUID\\2-01-01-06-002\\101\\30×30", "GUID\\2-01-01-06-002\\121\\30×25" },
      {"GUID\\2-01-01-06-002\\101\\40×40", "GUID\\2-01-01-06-002\\121\\40×32" },
      {"GUID\\2-01-01-06-002\\101\\50×50", "GUID\\2-01-01-06-002\\121\\50×40" },
      {"GUID\\2-01-01-06-002\\101\\60×60", "GUID\\2-01-01-06-002\\121\\60×50" },
      {"GUID\\2-01-01-06-002\\101\\75×75", "GUID\\2-01-01-06-002\\121\\75×65" },
      {"GUID\\2-01-01-06-002\\101\\80×80", "GUID\\2-01-01-06-002\\121\\80×80" },
      {"GUID\\2-01-01-06-002\\101\\100×100", "GUID\\2-01-01-06-002\\121\\100×100" },
      {"GUID\\2-01-01-06-002\\101\\125×125", "GUID\\2-01-01-06-002\\121\\125×125" },
      {"GUID\\2-01-01-06-002\\101\\150×150", "GUID\\2-01-01-06-002\\121\\150×150" },
      {"GUID\\2-01-01-06-002\\101\\200×200", "GUID\\2-01-01-06-002\\121\\200×200" },
      {"GUID\\2-01-01-06-002\\101\\250×250", "GUID\\2-01-01-06-002\\121\\250×250" },
      {"GUID\\2-01-01-06-002\\101\\300×300", "GUID\\2-01-01-06-002\\121\\300×300" }
      };

      // Joints whose original full ID is not a key are left untouched, and false tells the caller
      // nothing changed.
      if(!partsIDString.ContainsKey(joint.PartsID.FullID_Original)) {
        GC.KeepAlive(this);
        return false;
      }

      PartsID partsIDConnectSU = new PartsID(partsIDString[joint.PartsID.FullID_Original]);

      // The mapped ID is resolved through GetPartsIDByLanguage for the joint's current parts
      // language before it replaces the joint's PartsID.
      joint.PartsID = partsIDConnectSU.GetPartsIDByLanguage(joint.PartsID.GetPartsLanguage());

      GC.KeepAlive(this);
      return true;
    }
    #endregion 02.08.00 : ３次元データ指定権限指示書 202109 ENDS

    /// <summary>
    /// 03.01.00.02 : 干渉チェック時の配管除外リストが投影図と吹出線が全角明朝のみになっている。
    /// </summary>
    private void ConvertInterference03010002(DbEntities entities) {
      // InterferenceExcludeのInterferenceNoを０にしてリストを設定し直し、
      // 設定できなかったエンティティは削除対象とする。
      DbEntities copyExcludes = new DbEntities();
      foreach(DbEntity entity in entities) {
        // Uses an exact type comparison, so subclasses of InterferenceExclude are not processed
        // here.
        if(entity.GetType() == typeof(InterferenceExclude)) {
          InterferenceExclude exclude = entity as InterferenceExclude;
          exclude.InterferenceNo = 0;
          // The list is rebuilt with InterferenceNo reset to 0. Entries whose SetList returns
          // false are gathered and removed together by DeleteEntities after the walk.
          if(!exclude.SetList(true)) {
            copyExcludes.Add(entity);
          }
        }
      }

      // 削除対象のエンティティを削除する
      DeleteEntities(copyExcludes);
    }



    /// <summary>
    /// 03.01.00.02 : 回線番号文字と容器間の配管接続表示用直線の関連付けの修正
    /// </summary>
    private void ConvertCircuitNumberText03010002(DbEntities entities, ref string convertMessage) {
      foreach(DbEntity target in entities) {
        RouteInfomationText targetText = target as RouteInfomationText;
        if(targetText == null)
          continue;

        if(!targetText.IsCircuitNumberText())
          continue;

        // Only circuit-number texts are passed on. The link rewrite itself happens inside
        // RouteInfomationText.
        targetText.ConvertCircuitNumberTextLink03010002();
      }

      GC.KeepAlive(this);

    }

    /// <summary>
    /// 03.01.00.02 : レイヤーの非検索色を現在の設定値に変更する。
    /// </summary>
    private void ConvertNotSearchColor03010002(DbEntities entities) {
      foreach(DbEntity target in entities) {
        Layer layer = target as Layer;
        if(layer == null)
          continue;

        // Overwrites each layer's own values with the application-wide settings, so any per-layer
        // value is replaced.
        layer.UseNotSearchColor = Application.StaticSettings.IsUseNonSearchColor;
        layer.NotSearchColor = Application.StaticSettings.NonSearchColor;
      }

      GC.KeepAlive(this);

    }

    #region 03.01.00.02 : 管理項目版数更新タスク 202111 STARTS
    /// <summary>
    /// 帳票対応
    /// 03.01.00.02 : 元図面の管理項目設定情報の設定対象をUIと同様にフルキーで処理できるように変更
    /// </summary>
    /// <param name="entities"></param>
    private void ConvertCustomProperty03000102CN(DbEntities entities) {
      // 設定されている値をマスターの値に当てはめる

      foreach(var entity in entities) {
        ValleLia.Entities.Drawing.CustomPropertySettings settings = entity as ValleLia.Entities.Drawing.CustomPropertySettings;
        if(settings == null)
          continue;

        // Settings entities that return no list are skipped. They are not written back below
        // either.
        var customPropertySettings = settings.GetCustomPropertySettings();
        if(customPropertySettings == null)
          continue;
        // 図面の設定を検索する
        foreach(CustomPropertySetting setting in customPropertySettings) {
          StringCollection target = new StringCollection();
          foreach(string item in setting.TargetList) {
            EntityInfo found = null;
            // The order of EntityInfos.Values decides which entry wins when several display names
            // share the prefix.
            foreach(EntityInfo info in Application.EntityInfos.Values) {
              // 表示名の前方一致で検索し、最初に見つかった要素を採用する
              if(info.DisplayFullName.StartsWith(item)) {
                found = info;
                break;
              }
            }
            if(found != null) {
              // 設定されていた要素の階層数の分だけ、見つかった要素のFullKeyを採用する
              string[] sourceKeys = item.Split('.');
              // The key is cut to as many dot-separated segments as the stored item has. For
              // example, item "A.B" matched to FullKey "x.y.z" gives "x.y".
              string[] foundDeveloperKeys = found.FullKey.Split('.');
              var setKey = "";
              // Stops at the shorter of the two segment arrays, so a FullKey with fewer segments
              // than the item is used whole.
              for(int i = 0; i < sourceKeys.Length && i < foundDeveloperKeys.Length; i++) {
                if(!string.IsNullOrEmpty(setKey))
                  setKey += ".";
                setKey += foundDeveloperKeys[i];
              }

              // Items with no matching EntityInfo, or that produce an empty key, are dropped from
              // the rebuilt list.
              if(!string.IsNullOrEmpty(setKey))
                target.Add(setKey);
            }
          }

          // The old targets are replaced wholesale by the keys rebuilt above, so a setting whose
          // items all fail to match ends up with an empty list.
          setting.TargetList.Clear();
          setting.TargetList.AddRange(target);
        }

        // Writes the edited list back to the settings entity; editing the returned list alone is
        // not relied on.
        settings.SetCustomPropertySettings(customPropertySettings);
      }

      GC.KeepAlive(this);
    }
    #endregion 03.01.00.02 ENDS



    /// <summary>
    /// 02.08.00 : SHシリーズの部分分岐がバージョンアップすると消えてしまう。
    /// </summary>
    private void ConvertPartsSubset(DbEntities subsetEntities, Dictionary<string, PartsSubSetInfo> partsSubSetInfos) {
      // Starts with the subset infos for the fixed names below (Japanese, Chinese and English
      // entries), then loses every name the drawing already has. What is left gets created.
      Dictionary<string, PartsSubSetInfo> checkPartsSubSetInfos = new Dictionary<string, PartsSubSetInfo>();


      // 部分分岐情報取得
      string[] partsSubSetInfoKeys = {
        "鋼管(黒)＋ねじ/フランジ",
        "鋼管(白)＋ねじ/フランジ",
        "ステンレス管＋コマ・サスフィット",
        "ステンレス管＋Zlok継手",
        "ダクタイル鋳鉄管(フランジ7.5K形)",
        "ダクタイル鋳鉄管(フランジ10K形)",
          "焊接钢管＋螺纹/法兰",
          "镀锌钢管＋螺纹/法兰",
          "不锈钢管＋马・不锈钢配件",
          "不锈钢管＋Zlok管件",
          "球墨铸铁管(法兰型7.5K)",
          "球墨铸铁管(法兰型10K)",
          "Steel pipe (non galvanised) + screw / flange", 
        "Steel pipe (galvanised) + screw / flange",
          "Stainless steel pipe + TOP brand SUS fitting", 
          "Stainless steel pipe + Zlok fitting", 
          "Ductile cast iron pipe (flange type 7.5K)", 
        "Ductile cast iron pipe (flange type 10K)",
        };

      int index = 0;
      while(index < partsSubSetInfoKeys.Length) {

        string skey = partsSubSetInfoKeys[index];

        // Names missing from partsSubSetInfos are skipped. Each stored entry is a Clone() of the
        // supplied info.
        if(partsSubSetInfos.ContainsKey(skey))
          checkPartsSubSetInfos.Add(skey, partsSubSetInfos[partsSubSetInfoKeys[index]].Clone());
        index++;
        if(index >= partsSubSetInfoKeys.Length) {
          break;
        }
      }

      // DWGに必要としている部分分岐情報のエンティティ追加
      foreach(DbEntity entity in subsetEntities) {
        PartsSubSet target = entity as PartsSubSet;
        if(target == null)
          continue;

        // Matching is by the PartsSubSet entity's Name against the fixed list's exact strings.
        if(checkPartsSubSetInfos.ContainsKey(target.Name)) {
          checkPartsSubSetInfos.Remove(target.Name);
        }
      }

      //DWGに必要としているエンティティの追加
      foreach(string key in checkPartsSubSetInfos.Keys) {
        // One new PartsSubSet is created through CreateEntity for each name not found in the
        // drawing.
        PartsSubSet target = CreateEntity(typeof(PartsSubSet)) as PartsSubSet;
        target.SetPartsSubSetInfo(checkPartsSubSetInfos[key]);
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// DWGに不足している指定の用途情報のエンティティを追加する。
    /// </summary>
    private DbEntities ConvertPurpose(DbEntities purposeEntities, Dictionary<string, PurposeInfo> purposeInfos, string[] addPurposeArr) {
      DbEntities addEntities = new DbEntities();

      // 用途情報の設定値結果配列
      HashSet<string> checkPurposeInfos = new HashSet<string>();
      // A HashSet, so a name repeated in addPurposeArr yields at most one new Purpose.
      checkPurposeInfos.UnionWith(addPurposeArr);

      // DWGに必要としている用途情報のエンティティ追加
      foreach(DbEntity entity in purposeEntities) {
        Purpose target = entity as Purpose;
        if(target == null)
          continue;

        if(checkPurposeInfos.Contains(target.Name)) {
          checkPurposeInfos.Remove(target.Name);
        }
      }

      //DWGに追加を必要としている用途情報のエンティティ追加
      foreach(string key in checkPurposeInfos) {
        // Names with no PurposeInfo in purposeInfos are silently skipped. The caller receives only
        // the entities actually created.
        if(purposeInfos.ContainsKey(key)) {
          Purpose target = CreateEntity(typeof(Purpose)) as Purpose;
          target.SetPurposeInfo(purposeInfos[key]);
          addEntities.Add(target);
        }
      }

      GC.KeepAlive(this);
      return addEntities;
    }

    private void ConvertPurpose(DbEntities purposeEntities, Dictionary<string, PurposeInfo> purposeInfos) {
      // Works on a new Dictionary built from purposeInfos, so removing found names does not alter
      // the caller's dictionary.
      Dictionary<string, PurposeInfo> checkPurposeInfos = new Dictionary<string, PurposeInfo>(purposeInfos);

      // DWGの用途情報エンティティの確認
      foreach(DbEntity entity in purposeEntities) {
        Purpose target = entity as Purpose;
        if(target == null)
          continue;

        if(checkPurposeInfos.ContainsKey(target.Name)) {
          checkPurposeInfos.Remove(target.Name);
        }
      }

      //DWGに存在しなかった用途情報のエンティティ追加
      foreach(string key in checkPurposeInfos.Keys) {
        Purpose target = CreateEntity(typeof(Purpose)) as Purpose;
        target.SetPurposeInfo(checkPurposeInfos[key]);
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 02.08.00 : フェイント線のフェイント元に8728が追加されていると、投影図にフェイントが表示されない。
    /// </summary>
    private void ConvertHiddenLineOf03010002() {
      // Walks every entity in the database rather than a passed list. Only FacilityEntity
      // instances are converted.
      foreach(DbEntity dbEntity in database.Entities) {
        FacilityEntity entity = dbEntity as FacilityEntity;
        if(entity == null) {
          continue;
        }
        entity.ConvertHiddenLineOfRouteCenterLine();
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 03.01.00.02 : ３次元データ指定権限指示書（暫定対応）
    /// </summary>
    /// <param name="entities"></param>
    private void ConvertMeasureMargin03010002(DbEntities entities) {

      foreach(DbEntity target in entities) {

        Measure measure = target as Measure;
        if(measure == null) {
          continue;
        }
        // Measureエンティティのマージンを変換する
        measure.MeasureMarginConvert03010002();
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// ３次元データ指定権限指示書（8789) 202109 IFC企検の取り込み
    /// </summary>
    private void ConvertIfcInformation03010002(DbEntities entities) {
      foreach(DbEntity entity in entities) {
        IfcInformation ifcInfo;
        Entity target = entity as Entity;
        if(target == null) {
          continue;
        }

        // 自動選択チェックを外す
        ifcInfo = target.GetIfcInformation();
        if(ifcInfo == null) {
          continue;
        }

        // Auto-select is switched off and the info is written back through SetIfcInformation.
        // Entities without IFC info are skipped.
        ifcInfo.IsAutoSelect = false;
        target.SetIfcInformation(ifcInfo);
      }
      GC.KeepAlive(this);
    }


    /// <summary>
    /// 3次元データ指定権限指示書（8808)
    /// </summary>
    private void ConvertRouteInformationTextOnStandPipeMark03010002(DbEntities entities) {
      foreach(DbEntity entity in entities) {
        RouteInfomationText target = entity as RouteInfomationText;
        if(target == null) {
          continue;
        }
        // Only texts attached to stand pipes get their origin format converted.
        if(!target.ForStandPipe) {
          continue;
        }

        target.ConvertOriginFormatForStandPipeMark03010002();
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 04.00.01.00 : 図面変換時の部分分岐の最適化
    /// </summary>
    private void ConvertDrawing04000100ForDatabaseConvert(DatabaseConvertOpenMode openMode) {
      // Optimization runs only when the database is opened in Normal mode; other open modes skip
      // it.
      if(openMode == DatabaseConvertOpenMode.Normal) {
        DbEntities subsetEntities = FindEntities(typeof(PartsSubSet));
        PartsSubSetOptimize(subsetEntities);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Composite drawing and the plain entity-list form both optimize the given entities with no
    /// open-mode check.
    /// </summary>
    private void ConvertDrawing04000100ForCompositeDrawing(DbEntities newEntities) {
      PartsSubSetOptimize(newEntities);
    }

    private void ConvertPartsSubSet04000100(DbEntities entities) {
      PartsSubSetOptimize(entities);
    }

    /// <summary>
    /// 04.00.01.05 : 部分分岐の変換
    /// </summary>
    private void ConvertDrawing04000105ForDatabaseConvert() {
      ConvertPartsSubSet04000105(FindEntities(typeof(PartsSubSet)));
      GC.KeepAlive(this);
    }

    private void ConvertDrawing04000105ForCompositeDrawing(DbEntities newEntities) {
      ConvertPartsSubSet04000105(newEntities);
    }

    /// <summary>
    /// Brings entities pasted from a library written by an older version up to date: the
    /// conversions of each period run in order, each one only for the versions before it (each
    /// checks the version itself). Their messages are gathered in convertMessage.
    /// </summary>
    protected void ConvertForLibraryPaste(uint version, DbEntities newEntities, ref string convertMessage) {
        // Only the 2011, 2013 and 2016 to 2018 steps receive convertMessage; the others run
        // without reporting.
        ConvertDrawingBefore2011ForLibraryPaste(version, newEntities, ref convertMessage);
        ConvertDrawingBefore2013ForLibraryPaste(version, newEntities, ref convertMessage);
        ConvertDrawingBefore2015ForLibraryPaste(version, newEntities);
        ConvertDrawingBefore2016ForLibraryPaste(version, newEntities, ref convertMessage);
        ConvertDrawingBefore2017ForLibraryPaste(version, newEntities, ref convertMessage);
        ConvertDrawingBefore2018ForLibraryPaste(version, newEntities, ref convertMessage);
        ConvertDrawingBefore2020ForLibraryPaste(version, newEntities);
        ConvertDrawingBefore2021ForLibraryPaste(version, newEntities);
        ConvertDrawingBefore2022ForLibraryPaste(version, newEntities);
        ConvertDrawingBefore2023ForLibraryPaste(version, newEntities);
        ConvertDrawingBefore2024ForLibraryPaste(version, newEntities);
        GC.KeepAlive(this);
    }

    private void ConvertDrawing04000105ForLibraryPaste(DbEntities newEntities) {
      ConvertPartsSubSet04000105(newEntities);
    }

    private void ConvertPartsSubSet04000105(DbEntities entities) {
      foreach(DbEntity entity in entities) {
        PartsSubSet target = entity as PartsSubSet;
        if(target == null) {
          continue;
        }
        target.EntityConvert04000105();
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 04.00.01.07 : 取込ファイル種別の変換
    /// </summary>
    private void ConvertDrawing04000107ForDatabaseConvert() {
      DbEntities entities = FindEntities();
      // Passing null for the ID list means no CEQ/IFC layer IDs are supplied to
      // IsImportFileTypeOfOldFactIFCorCEQ.
      ConvertImportFileType04000107(entities, null);
    }

    private void ConvertImportFileType04000107(DbEntities entities) {
      ConvertImportFileType04000107(entities, null);
    }

    private void ConvertImportFileType04000107(DbEntities entities, UInt32Collection ceqAndIfcIDs) {
      // The code list is fetched once and shared by every entity's check.
      System.Collections.Specialized.StringCollection codes = FacilityEntity.GetCodesNotOldFactIFCorCEQ();
      foreach(DbEntity entity in entities) {
        FacilityEntity target = entity as FacilityEntity;
        if(target == null) {
          continue;
        }
        // Entities that fail the check keep their existing ImportFileType; this method never
        // clears the value.
        if(target.IsImportFileTypeOfOldFactIFCorCEQ(codes, ceqAndIfcIDs)) {
          target.ImportFileType = Entity.ImportFileTypes.OldFactIFCorCEQ;
        }
      }
      GC.KeepAlive(this);
    }

    private UInt32Collection ConvertGetCEQandIFCLayerFilenameIDs04000107(ReplacedInformation replacedInfo, DbEntities oldEntities, DbEntities oldLayerEntities) {
      UInt32Collection axCommon = new UInt32Collection();

      // ＣＥＱ、ＩＦＣのレイヤーのＩＤを抽出
      foreach(DbEntity entity in oldLayerEntities) {
        if(!(entity is Layer)) {
          continue;
        }

        if(string.IsNullOrEmpty(((Layer)entity).Filename)) {
          continue;
        }

        // Layers whose file name ends in .ceq or .ifc qualify, compared case-insensitively under
        // the current culture. Layers with no file name were skipped just above.
        if(!((Layer)entity).Filename.EndsWith(".ceq", StringComparison.CurrentCultureIgnoreCase)
          && !((Layer)entity).Filename.EndsWith(".ifc", StringComparison.CurrentCultureIgnoreCase)) {
          continue;
        }
        axCommon.Add(entity.ID);
      }

      // ＣＥＱ、ＩＦＣのレイヤーを持つエンティティの新しいＩＤを抽出
      if(axCommon.Count > 0) {
        UInt32Collection replacedIDs = new UInt32Collection();

        foreach(DbEntity entity in oldEntities) {
          // Keeps only old entities that sit on one of the collected CEQ/IFC layers.
          if(!axCommon.Contains(entity.LayerID)) {
            continue;
          }

          // A new ID of 0 is treated as having no replacement, so that entity is left out.
          uint newID = replacedInfo.GetNewID(entity.ID);
          if(newID == 0) {
            continue;
          }

          replacedIDs.Add(newID);
        }

        if(replacedIDs.Count > 0) {
          GC.KeepAlive(this);
          return replacedIDs;
        }
      }
      // Null, not an empty collection, is returned when no matching layer or mapped ID exists.
      // This is the same value the one-argument overload passes on.
      return null;
    }

    private void ConvertDrawingBefore2018ForDatabaseConvert(uint version, DatabaseConvertOpenMode openMode, ref LocalSettingsData defaultData, ref string convertMessage3) {
      // The thresholds ascend and each check is a separate if, so a version below the first one
      // runs all three steps in order.
      if(version < 0x04010000u) {
        ConvertDrawing04010000ForDatabaseConvert(openMode, ref defaultData);
      }
      if(version < 0x05000004u) {
        ConvertBlinkPartition05000004(FindEntities());
      }
      if(version < 0x05000100u) {
        ConvertDrawing05000100ForDatabaseConvert(openMode, ref convertMessage3);
      }
    }

    private void ConvertDrawingBefore2018ForCompositeDrawing(uint version, DbEntities newEntities, ref string convertMessage3) {
      // Runs per-entity converters on only the new entities, while the database form hands these
      // periods to whole-drawing methods.
      if(version < 0x04010000u) {
        ConvertHoodAirVolume04010000(newEntities);
        ConvertPipeBend04010000(newEntities);
        ConvertPartsSubSet04010000(newEntities);
      }
      if(version < 0x05000004u) {
        ConvertBlinkPartition05000004(newEntities);
      }
      if(version < 0x05000100u) {
        ConvertPurposeID05000100(newEntities);
        ConvertParts05000100(newEntities, ref convertMessage3);
        ConvertCubeLean05000100(newEntities);
        ConvertRectDuctTypeSize05000100(newEntities);
      }
    }

  }
}
