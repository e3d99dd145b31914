/*
 * Answers classification and size questions for a parts subset, mostly by passing the call to the
 * first entry of the `pipes` list. Pipe-kind predicates and size lookups return false, null, 0.0
 * or an empty list when that list is null or empty. Some checks pick the pipe entry matching a
 * given `Size` through `FindPartsSubSetPipe`, and `GetSizeAll` merges the sizes of all entries of
 * `Pipes`. Joint-based queries (`IsRectJoint`, `GetPriorityType`) scan `joints` instead.
 * `IsPriorityTypeToWedge` combines the kind checks with the joint priority type into one decision.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
  /// <summary>
  /// 部材サブ
  /// </summary>
  public partial class PartsSubSet : SystemEntity, IComparable
  {
    /// <summary>
    /// スクリント起動時のバックアップ
    /// </summary>
    public void SetBackup()
    {
      Backup();
    }

    /// <summary>
    /// 資材ルートが一致しているか
    /// </summary>
    public bool HaveRouteMaterialPath(string materialPath)
    {
      // Plain string equality, so the match is exact and case-sensitive, and a null folder ID
      // matches only a null path.
      return GetPipeFolderFullID() == materialPath;
    }

    #region 「配管区分時」

    /// <summary>
    /// ダクトであるか
    /// </summary>
    public bool IsDuct()
    {
      // Only `pipes[0]` is consulted, so a subset whose entries differ in kind is classified by
      // its first entry alone; a null or empty list gives false.
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsDuct();
      return false;
    }

    /// <summary>
    /// 角ダクトであるか
    /// </summary>
    public bool IsRectDuct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsRectDuct();
      return false;
    }

    /// <summary>
    /// 板金ダクトであるか
    /// </summary>
    public bool IsRectMetalDuct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsRectMetalDuct();
      return false;
    }

    /// <summary>
    /// スパイラルダクトであるか
    /// </summary>
    public bool IsSpiraDuct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsSpiraDuct();
      return false;
    }

    /// <summary>
    /// 配管タイプのダクトであるか
    /// </summary>
    public bool IsPipeDuct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsPipeDuct();
      return false;
    }

    /// <summary>
    /// 丸ダクトであるか
    /// </summary>
    public bool IsCircleDuct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsCircleDuct();
      return false;
    }

    /// <summary>
    /// 角ダンボールダクトであるか
    /// </summary>
    public bool IsRectCardboardDuct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsRectCardboardDuct();
      return false;
    }

    /// <summary>
    /// 多角形ダンボールダクトであるか
    /// </summary>
    public bool IsPolygonCardboardDuct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsPolygonCardboardDuct();
      return false;
    }

    /// <summary>
    /// ダクトでルート区分に変換できるか
    /// </summary>
    public bool IsRouteToRouteTypeDuct()
    {
      // True only when the first entry reports a rectangular or a circular duct; any other duct
      // kind gives false.
      return IsRectDuct() || IsCircleDuct();
    }

    /// <summary>
    /// ダクトでのフレキ区分か
    /// </summary>
    public bool IsShapeFlexible()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsShapeFlexible();
      return false;
    }

    /// <summary>
    /// ニューホープか
    /// </summary>
    public bool IsNewhope()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsNewhope();
      return false;
    }

    /// <summary>
    /// 電気であるか
    /// </summary>
    public bool IsElectric(bool reMoveElCablePipe)
    {
      // A non-electric subset gives false and an electric one that is not a cable-pipe set gives
      // true. For a cable-pipe set, passing false keeps it (true), while passing true keeps it
      // only when it has no wiring material.
      if (!IsElectric())
        return false;
      if (!IsElCablePipe())
        return true;
      // For example, with `reMoveElCablePipe` true and a wiring material present, the result is
      // false, so such cable-pipe sets are left out of electric checks.
      return !reMoveElCablePipe || GetWiringMaterial() == null;
    }

    /// <summary>
    /// 電気であるか
    /// </summary>
    public bool IsElectric()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElectric();
      return false;
    }

    /// <summary>
    /// 電気の角ダクトであるか
    /// </summary>
    public bool IsElRect()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElRect();
      return false;
    }

    /// <summary>
    /// 電気のラックであるか
    /// </summary>
    public bool IsElRack()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElRack();
      return false;
    }

    /// <summary>
    /// 電気のダクトであるか
    /// </summary>
    public bool IsElDuct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElDuct();
      return false;
    }

    /// <summary>
    /// 電気のラセウェイであるか
    /// </summary>
    public bool IsElLaceway()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElLaceway();
      return false;
    }

    /// <summary>
    /// 電気のバスダクトであるか
    /// </summary>
    public bool IsElBusduct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElBusduct();
      return false;
    }

    /// <summary>
    /// 電気の規定寸法バスダクトか
    /// </summary>
    public bool IsElFixSizeBusduct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElFixSizeBusduct();
      return false;
    }

    /// <summary>
    /// 電気の屋外バスダクトであるか
    /// </summary>
    public bool IsElOutdoorBusduct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElOutdoorBusduct();
      return false;
    }

    /// <summary>
    /// 電気のシュナイダーバスダクトであるか
    /// </summary>
    public bool IsElSchneiderBusduct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElSchneiderBusduct();
      return false;
    }

    /// <summary>
    /// 電気のその他バスダクトであるか
    /// </summary>
    public bool IsElOtherBusduct()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElOtherBusduct();
      return false;
    }
    /// <summary>
    /// 電気の配管であるか
    /// </summary>
    public bool IsElPipe()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElPipe();
      return false;
    }

    /// <summary>
    /// 電気の薄鋼管であるか
    /// </summary>
    public bool IsElPipeThin()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElPipeThin();
      return false;
    }

    /// <summary>
    /// 電気の厚鋼管であるか
    /// </summary>
    public bool IsElPipeThick()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElPipeThick();
      return false;
    }

    /// <summary>
    /// 電気の可とう管（自由径）であるか
    /// </summary>
    public bool IsElFlexibleFreeSizePipe()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElFlexibleFreeSizePipe();
      return false;
    }

    /// <summary>
    /// 電気の可とう管（定寸）であるか
    /// </summary>
    public bool IsElFlexibleFixSizePipe()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElFlexibleFixSizePipe();
      return false;
    }

    /// <summary>
    /// [Webカタログ] 本体デフォルト電線管ｾｯﾄ
    /// </summary>
    public bool IsElCablePipe(bool reMoveElCablePipe)
    {
      // Same rule as the one-argument `IsElectric` overload applies to cable-pipe sets: when
      // removal is asked for, only those without a wiring material count.
      if (!IsElCablePipe())
        return false;
      return !reMoveElCablePipe || this.GetWiringMaterial() == null;
    }

    /// <summary>
    /// [Webカタログ] 本体デフォルト電線管ｾｯﾄ
    /// </summary>
    public bool IsElCablePipe()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElCablePipe();
      return false;
    }

    /// <summary>
    /// 電線であるか
    /// </summary>
    public bool IsElWire()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElWire();
      return false;
    }

    /// <summary>
    /// 電気機器であるか
    /// </summary>
    public bool IsElMachine()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsElMachine();
      return false;
    }

    #endregion

    #region 「ダクト、配管共通」

    /// <summary>
    /// 配管であるか
    /// </summary>
    public bool IsPipe()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsPipe();
      return false;
    }

    /// <summary>
    /// 冷媒管であるか
    /// </summary>
    public bool IsRefrigerantPipe()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsRefrigerantPipe();
      return false;
    }

    /// <summary>
    /// 強型冷媒管であるか
    /// </summary>
    public bool IsRefrigerantPipe2()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsRefrigerantPipe2();
      return false;
    }

    /// <summary>
    /// 強型冷媒用区分3であるか
    /// </summary>
    public bool IsRefrigerantPipe3()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsRefrigerantPipe3();
      return false;
    }

    /// <summary>
    /// カップ型管であるか(ブロンズ,亜鉛メッキ)
    /// </summary>
    public bool IsCupTypePipe(Size size)
    {
      // Unlike the kind checks above, the answer comes from the entry matching `size`; when no
      // entry matches, the result is false.
      PartsSubSetPipe partsSubSetPipe = FindPartsSubSetPipe(size);
      if (partsSubSetPipe == null)
        return false;
      return partsSubSetPipe.IsCupTypePipe();
    }

    /// <summary>
    /// ルート毎にジョイン種類を保持する配管
    /// </summary>
    public bool IsRouteJoinTypePipe(Size size)
    {
      PartsSubSetPipe partsSubSetPipe = FindPartsSubSetPipe(size);
      if (partsSubSetPipe == null)
        return false;
      return partsSubSetPipe.IsRouteJoinTypePipe();
    }

    /// <summary>
    /// フランジ管であるか
    /// </summary>
    public bool IsFlangedPipe(Size size)
    {
      PartsSubSetPipe partsSubSetPipe = FindPartsSubSetPipe(size);
      if (partsSubSetPipe == null)
        return false;
      return partsSubSetPipe.IsFlangedPipe();
    }

    /// <summary>
    /// スプリンクラー消火設備のフレキであるか
    /// </summary>
    public bool IsSprinklerFlex()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsSprinklerFlex();
      return false;
    }

    /// <summary>
    /// ドレンホースであるか
    /// </summary>
    public bool IsDrainHose()
    {
      if (!(pipes == null) && pipes.Count != 0)
        return pipes[0].IsDrainHose();
      return false;
    }

    /// <summary>
    /// 対象と同じ部材カテゴリーであるか
    /// </summary>
    public bool IsEqualsMaterialCategory(PartsSubSet partsSubSet)
    {
      // The first category that holds for this subset picks the branch, and only that category is
      // then checked on the other subset. A subset that is both pipe and duct is compared as a
      // pipe only, so swapping the two arguments can change the result.
      if (partsSubSet == null)
        return false;
      if (IsPipe())
      {
        if (partsSubSet.IsPipe())
          return true;
      }
      else if (IsDuct())
      {
        if (partsSubSet.IsDuct())
          return true;
      }
      else if (IsElRack())
      {
        if (partsSubSet.IsElRack())
          return true;
      }
      else if (IsElDuct())
      {
        if (partsSubSet.IsElDuct())
          return true;
      }
      else if (IsElBusduct())
      {
        if (partsSubSet.IsElBusduct())
          return true;
      }
      else if (IsElLaceway())
      {
        if (partsSubSet.IsElLaceway())
          return true;
      }
      else if (IsElPipe())
      {
        if (partsSubSet.IsElPipe())
          return true;
      }
      else if (IsElCablePipe() && partsSubSet.IsElCablePipe())
        return true;
      return false;
    }

    /// <summary>
    /// サイズ区分を取得する
    /// </summary>
    public string GetSizeCategory()
    {
      // Returns an empty string when there are no pipe entries or the first entry reports no
      // category.
      string value = null;
      if (GetSizeCategory(ref value))
        return value;
      return "";
    }

    /// <summary>
    /// サイズ区分を取得する
    /// </summary>
    public bool GetSizeCategory(ref string value)
    {
      if (pipes != null && pipes.Count != 0)
        return pipes[0].GetSizeCategory(ref value);
      return false;
    }

    /// <summary>
    /// 同じサイズ区分であるか
    /// </summary>
    public bool IsEqualsSizeCategory(string category)
    {
      // When the lookup fails, the result is false even if `category` is null.
      string value = null;
      if (GetSizeCategory(ref value))
      {
        if (value == category)
          return true;
      }
      return false;
    }

    /// <summary>
    /// 初期サイズを取得する
    /// </summary>
    public Size GetDefaultPlanSize()
    {
      // Null rather than a default size when there are no pipe entries, so callers must check the
      // result.
      if (pipes == null || pipes.Count == 0)
        return null;
      return pipes[0].GetDefaultPlanSize();
    }

    /// <summary>
    /// 出ダクト寸法を取得する
    /// </summary>
    public Size GetOutSize(Size inSize)
    {
      if (pipes == null || pipes.Count == 0)
        return null;
      return pipes[0].GetOutSize(inSize);
    }

    /// <summary>
    /// 存在する全サイズを取得する
    /// </summary>
    public List<string> GetSizeAll()
    {
      // Reads `Pipes` rather than `pipes`. An empty list gives null, and a single entry's sizes
      // are returned as they are, without conversion, sorting or filtering.
      if (Pipes.Count == 0)
        return null;
      if (Pipes.Count == 1)
        return Pipes[0].GetSizeAll();
      int index = 0;
      List<double> doubleList = new List<double>();
      for (; index < Pipes.Count; ++index)
      {
        foreach (string str in Pipes[index].GetSizeAll())
        {
          double sizeValue = StringConvert.ToDouble(str);
          // Sizes from earlier entries are kept only when that entry has no `Condition` or its
          // `Condition` matches the value; the last entry's sizes are always kept.
          if (index == Pipes.Count - 1 || Pipes[index].Condition == null || Pipes[index].Condition.IsMatch(sizeValue))
            doubleList.Add(sizeValue);
        }
      }
      // Sorting puts equal values next to each other, and the loop below removes duplicates by
      // comparing each value only with the previous one. For example, suppose the first entry
      // gives 20, 25 and 32 and its Condition accepts only 20 and 25, and the last entry gives 25
      // and 40. The result is "20", "25", "40".
      doubleList.Sort();
      List<string> stringList = new List<string>();
      // Because `previous` starts at 0.0, a size of 0 is skipped unless a negative size came
      // before it.
      double previous = 0.0;
      foreach (double current in doubleList)
      {
        if (current != previous)
        {
          double text = current;
          // Values are rebuilt with `double.ToString()`, so the returned text may differ from the
          // source strings, for example "25.0" comes back as "25".
          stringList.Add(text.ToString());
          previous = current;
        }
      }
      return stringList;
    }

    /// <summary>
    /// 規定寸法データを取得する
    /// </summary>
    public List<string> GetElPipeSizeList()
    {
      if (pipes == null || pipes.Count == 0)
        return null;
      // Also guards a null first entry, which the kind checks above do not.
      if (pipes[0] == null)
        return null;
      return pipes[0].GetElPipeSizeList();
    }

    /// <summary>
    /// 規定寸法データがあるか
    /// </summary>
    public bool HasElPipeSizeList()
    {
      if (pipes == null || pipes.Count == 0)
        return false;
      if (pipes[0] == null)
        return false;
      return pipes[0].HasElPipeSizeList();
    }

    /// <summary>
    /// 規定寸法バスダクトデータを取得する
    /// </summary>
    public List<BusductSizeInfo> GetBusductSizeList()
    {
      if (pipes == null || pipes.Count == 0)
        return null;
      if (pipes[0] == null)
        return null;
      return pipes[0].GetBusductSizeList();
    }

    /// <summary>
    /// 規定寸法バスダクトがあるか
    /// </summary>
    public bool HasBusductSizeList()
    {
      if (pipes == null || pipes.Count == 0)
        return false;
      if (pipes[0] == null)
        return false;
      return pipes[0].HasBusductSizeList();
    }

    /// <summary>
    /// サイズキーを取得する
    /// </summary>
    public double GetBusducSizeKey()
    {
      // 0.0 stands for "no key" when there are no pipe entries.
      if (pipes == null || pipes.Count == 0)
        return 0.0;
      return pipes[0].GetBusducSizeKey();
    }

    /// <summary>
    /// 角ダクト継手であるか
    /// </summary>
    public bool IsRectJoint()
    {
      // True only when there is at least one joint and each joint is rectangular; a null or empty
      // joint list gives false.
      if (joints != null && joints.Count != 0)
      {
        foreach (PartsSubSetJoint joint in joints)
        {
          if (!joint.IsRectJoint())
            return false;
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// 厚み変更を判定する情報が存在しているか
    /// </summary>
    public DuctThicknessList GetCheckforChangeDuctThicknessList(bool noDefaultList)
    {
      // Only rectangular or polygon cardboard ducts and refrigerant pipes get data; any other kind
      // gets a new empty list. Refrigerant pipes take the out-size list path, and `noDefaultList`
      // is passed only there.
      if (!IsRectCardboardDuct() && !IsPolygonCardboardDuct() && !IsRefrigerantPipe())
        return new DuctThicknessList();
      if (pipes != null && pipes.Count != 0)
      {
        if (IsRefrigerantPipe())
          return pipes[0].GetRefrigerantPipeOutSizeList(noDefaultList);
        return pipes[0].GetDuctThicknessList();
      }
      return new DuctThicknessList();
    }

    /// <summary>
    /// 厚み変更を判定する情報が存在しているか
    /// </summary>
    public DuctThicknessList GetCheckforChangeDuctThicknessList()
    {
      // Keeps the default lists, since false is passed for `noDefaultList`.
      return GetCheckforChangeDuctThicknessList(false);
    }

    /// <summary>
    /// 厚み変更情報が変わっているか
    /// </summary>
    public bool IsEqualsDuctThicknessList(DuctThicknessList bakThicknessList)
    {
      // The current list is always built with default lists included, because the parameterless
      // overload is used.
      DuctThicknessList thicknessListforChange = this.GetCheckforChangeDuctThicknessList();
      if (thicknessListforChange != null && bakThicknessList != null)
        return thicknessListforChange.IsEquals(bakThicknessList);
      // If either list is null, the result is true ("unchanged"), so a missing backup never
      // reports a change.
      return true;
    }

    /// <summary>
    /// ワイヤーで優先結ぶタイプであるか
    /// </summary>
    public bool IsPriorityTypeToWedge(Size keySize, bool planMode, uint subsetID)
    {
      // For ducts this branch alone decides the result, and the joint priority type is never read.
      if (IsDuct())
      {
        // 板金ダクト断面矩形の平行展開図モードはワイヤーしない
        if (IsRectMetalDuct() && !planMode)
          return true;

        // 建材ダクトをワイヤーしない判定
        if (IsRectCardboardDuct())
        {
          // The entity found by `subsetID` counts only when it is a `PartsSubSet` that is not a
          // rectangular cardboard duct; if it is not found or is another type, the result falls
          // through to false.
          if (FindEntity(subsetID) is PartsSubSet entity && !entity.IsRectCardboardDuct())
            return true;
        }
        return false;
      }

      // 電気ワイヤーはワイヤーしない
      if (IsElectric())
        return false;

      // 「冷媒管」はワイヤーを処理に含めない
      if (IsRefrigerantPipe())
        return false;

      // Reached only for non-duct, non-electric, non-refrigerant subsets; the result is true only
      // when the joints matching `keySize` resolve to "B".
      if (GetPriorityType(keySize) == "B")
        return true;
      return false;
    }

    #endregion

    #region 「継手が保持するサイズ」

    /// <summary>
    /// 優先種類を取得する
    /// </summary>
    public string GetPriorityType(ChainedItems items)
    {
      // A null `items` means every joint with type nodes is considered. The B and T flags build up
      // across joints, and the method returns at the first joint after which exactly one of them
      // has been seen.
      if (joints == null)
        return "";
      bool hasB = false;
      bool hasT = false;
      foreach (PartsSubSetJoint joint in joints)
      {
        if (joint.JointTypeNodes != null && (items == null || joint.IsMatch(items)))
        {
          foreach (string key in joint.JointTypeNodes.Keys)
          {
            if (!hasB && key.StartsWith("B"))
              hasB = true;
            if (!hasT && key.StartsWith("T"))
              hasT = true;
          }
          // Once both prefixes have appeared, neither return can fire again, so the result becomes
          // "". For example, a first joint with keys "B1" and "T1" gives "", while a first joint
          // with only "B1" gives "B".
          if (hasB)
          {
            if (!hasT)
              return "B";
          }
          else if (hasT)
            return "T";
        }
      }
      return "";
    }

    /// <summary>
    /// 優先種類を取得する
    /// </summary>
    public string GetPriorityType(Size keySize)
    {
      // Wraps `keySize` in a one-item chain numbered 1 for joint matching. A null size leaves the
      // chain null, so all joints are scanned without matching.
      ChainedItems chainedItems = null;
      if (keySize != null)
      {
        chainedItems = new ChainedItems();
        chainedItems.Add(new ChainedItem()
        {
          No = 1,
          Size = keySize
        });
      }
      return GetPriorityType(chainedItems);
    }

    #endregion
  }
}
