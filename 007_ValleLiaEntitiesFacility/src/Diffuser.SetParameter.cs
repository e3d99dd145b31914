/*
 * Handles property edits for air outlets and inlets by name, checks hood sizes, builds the list of
 * editable property IDs, remaps per-viewport center-line flags when viewports are copied, and
 * builds export grouping keys. SetParameter first handles names whose meaning depends on the
 * outlet kind, sometimes by renaming and calling itself again. It then passes the name to the base
 * class, and only if the base rejects it does it handle names backed by this class's own fields.
 * GetPropertyIDs lists the names SetParameter accepts, and CheckParameters checks the hood sizes
 * that turning on Taper fills in. hideCenterLineViews, which maps a viewport ID to a flag, is
 * written by SetParameter and rekeyed by ReplacedEntityID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Specialized;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Drawing;
using ValleLia;
using ValleLia.Forms;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
  /// <summary>
  /// 吹出口、吸込口
  /// </summary>
  public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
  {
    /// <summary>
    /// プロパティ設定が可能であるか
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public override bool SetParameter(string name, string value)
    {
      // For smoke outlets, the separate supply/exhaust name is passed back through this method
      // under the shared name, so it goes through the normal path below.
      if (IsSmoke() || IsSmoke2())
      {
        if (name == "給排の区別(排煙口)")
        {
          return SetParameter("給排の区別", value);
        }
      }

      // The three display flags for box, chamber and outlet are tied in pairs. Turning one off is
      // ignored unless its partner is on, and "True" is always accepted, so a pair is never both
      // off. The method returns true even when the value is ignored.
      if (name == "ボックスの表示")
      {
        if (StringConvert.ToBoolean(GetPropertyValue("制気口の表示")) || value == "True")
        {
          SetPropertyValue("ボックスの表示", value);
          // When the box is turned on with no insulation, the thickness becomes 20. Because it is
          // then greater than 0, the next block also runs in the same call.
          if (value == "True" && InsulationThickness == 0)
          {
            InsulationThickness = 20; //ボックスの表示 保温厚みのデフォルト値を20にする
          }
          // Takes the current viewport off the list of viewports that exclude insulation, so the
          // box insulation shows there.
          if (value == "True" && InsulationThickness > 0)
          {
            //施工図表示で保温を除外していた場合は除外を解除
            InsulationDispViewportIDRemove(CurrentViewportID); 
          }
        }
        return true;
      }
      // Turning the chamber off is accepted only while the outlet display is on.
      if (name == "チャンバーの表示")
      {
        //（制気口の表示）がオフの場合はチャンバーの表示も処理しない
        if (StringConvert.ToBoolean(this.GetPropertyValue("制気口の表示")) || value == "True")
        {
          SetPropertyValue("チャンバーの表示", value);
        }
        return true;
      }
      if (name == "制気口の表示")
      {
        // For these outlets the outlet display is paired with the chamber display; for the rest it
        // is paired with the box display.
        if (this.IsGallery())
        {
          if (StringConvert.ToBoolean(GetPropertyValue("チャンバーの表示")) || value == "True")
          {
            SetPropertyValue("制気口の表示", value);
          }
        }
        else
        {
          if (StringConvert.ToBoolean(GetPropertyValue("ボックスの表示")) || value == "True")
          {
            SetPropertyValue("制気口の表示", value);
          }
        }
        return true;
      }
      if (name == "ボックス高さサイズ(側面)")
      {
        double boxH = StringConvert.ToDouble(GetPropertyValue("ボックス高さ"));
        // A side-view box height only overwrites ボックス高さ when it is larger; a smaller value leaves
        // the box height unchanged. The branch does not return, so the name itself still reaches
        // base.SetParameter further down.
        if (StringConvert.ToDouble(value) > boxH)
        {
          base.SetParameter("ボックス高さ", value);
        }
      }
      // 課題No.14 リニアディフューザーのパラメトリック変更
      else if ((name == "幅" && this.IsLinear2()) || ((name == "縦サイズ") && (this.IsRegister2() || this.IsSmoke2())))
      {
        // A height-type size change is spread to the container route, to connection port 1's H
        // through a recursive call, and to chained item 1's second size value. None of these
        // branches return, so the base class still stores the original name and value.
        Container container = FindEntity(ContainerID) as Container;
        if (container != null)
        {
          //ダクトサイズ【縦】と【横】を合わせて変更すると、
          //同時に単独口【縦】に値が入る
          container.ChangeRouteSizeContainer(
              this,
              "Duct_RealH",
              value,
              new short[] { 1 }
          );
        }
        // 単独口ダクトサイズH1
        SetParameter("接続口①H", value);

        // 接続口１のダクト寸法(H1)を設定
        var item = get_ChainedItem(1);
        // Extended chained items and items with no Size are left alone, so only a plain connection
        // follows the outlet size.
        if (item != null && !item.IsExtend())
        {
          if (item.Size != null)
          {
            item.Size.Value2 = StringConvert.ToDouble(value);
            // 制気口の高さ値が更新された場合は、ダクトの接続位置も付随して更新する
            if (this.IsLinear2())
            {
              // For linear diffusers the duct is offset by the negative outlet height. For
              // example, an outlet height of 150 gives item.Length = -150.
              double newLength = -StringConvert.ToDouble(GetPropertyValue("制気口の高さ"));
              item.Length = newLength;
            }
            
            // Pushes the changed chained item back so the connected duct picks up the new size and
            // position.
            UpdateChainedItem(item);
          }
        }
      }
      // 課題No.14 リニアディフューザーのパラメトリック変更
      else if ((name == "長さ" && this.IsLinear2()) || ((name == "横サイズ") && (this.IsRegister2() || this.IsSmoke2())))
      {
        Container container = FindEntity(ContainerID) as Container;
        if (container != null)
        {
          //ダクトサイズ【縦】と【横】を合わせて変更すると、
          //同時に単独口【横】に値が入る
          container.ChangeRouteSizeContainer(
              this,
              "Duct_RealW",
              value,
              new short[] { 1 }
          );
        }
        // 単独口ダクトサイズW1
        SetParameter("接続口①W", value);

        // 接続口１のダクトの寸法(W1)を設定
        var item = get_ChainedItem(1);
        // Same rule as the height branch: an extended item or one with no Size is skipped.
        if (item != null && !item.IsExtend())
        {
          if (item.Size != null)
          {
            item.Size.Value1 = StringConvert.ToDouble(value);
            // 制気口の高さ値が更新された場合は、ダクトの接続位置も付随して更新する
            if (this.IsLinear2())
            {
              double newLength = -StringConvert.ToDouble(GetPropertyValue("制気口の高さ"));
              item.Length = newLength;
            }

            UpdateChainedItem(item);
          }
        }
      }
      // 課題No.14 リニアディフューザーのパラメトリック変更
      else if (name == "FW(外枠の横)")
      {
        // The frame sizes are stored here only for these four kinds. For other kinds the value
        // still goes on to the checks below and to the base class.
        if (this.IsRegister2() || this.IsSmoke2() || this.IsLinear2() || this.IsGallery2())
        {
          SetPropertyValue("FW(外枠の横)", value);
        }
      }
      // 課題No.14 リニアディフューザーのパラメトリック変更
      else if (name == "FH(外枠の縦)")
      {
        if (this.IsRegister2() || this.IsSmoke2() || this.IsLinear2() || this.IsGallery2())
        {
          SetPropertyValue("FH(外枠の縦)", value);
        }
      }
      // 課題No.14 リニアディフューザーのパラメトリック変更
      else if (name == "FD(外枠の厚み)")
      {
        if (this.IsRegister2() || this.IsSmoke2() || this.IsLinear2() || this.IsGallery2())
        {
          SetPropertyValue("FD(外枠の厚み)", value);
        }
      }
      else if (name == "接続サイズ：縦" && IsWeatherCover())
      {
        // 接続口サイズH
        SetParameter("ChainedSize_1_DuctH", value);
      }
      else if (name == "接続サイズ：横" && IsWeatherCover())
      {
        // 接続口サイズW
        SetParameter("ChainedSize_1_DuctW", value);
      }
      // 課題No.45 Reverse値の更新
      else if (name == "PartsReverse")
      {
        // PartsAlignmentInfo is read, its ReverseX is changed, and it is assigned back so the
        // property setter receives the change.
        var pa = PartsAlignmentInfo;
        pa.ReverseX = StringConvert.ToBoolean(value);
        PartsAlignmentInfo = pa;
      }
      else if (IsHood())
      {
        // Hood names W/H/D are forwarded to the shared 横/縦/高さ names and return at once with their
        // result.
        if (name == "W(横)")
        {
          return SetParameter("横", value);
        }
        else if (name == "H(縦)")
        {
          return SetParameter("縦", value);
        }
        else if (name == "D(厚み)")
        {
          return SetParameter("高さ", value);
        }
        else if (name == "Taper")
        {
          bool oldTaper = HoodTaper;
          HoodTaper = StringConvert.ToBoolean(value);
          // Taper sizes are filled in only when Taper switches from off to on. Turning it off, or
          // setting it on again, keeps the stored values.
          if (oldTaper == false && HoodTaper == true)
          {
            double w2 = StringConvert.ToDouble(GetParameter("W2(横)"));
            double h2 = StringConvert.ToDouble(GetParameter("H2(縦)"));
            double l1 = StringConvert.ToDouble(GetParameter("L1(長さ)"));
            double l2 = StringConvert.ToDouble(GetParameter("L2(長さ)"));
            double x = StringConvert.ToDouble(GetParameter("横"));
            double y = StringConvert.ToDouble(GetParameter("縦"));
            double z = StringConvert.ToDouble(GetParameter("高さ"));
            // When all four taper values are zero, each one gets a default. W2 and H2 start from a
            // third of the outer size, and L1 and L2 from a quarter of the depth, each passed
            // through Calc.Revise with 20. For example, 横 = 600 gives 200 before Revise, and 高さ =
            // 400 gives 100 for both L1 and L2.
            if (h2 + w2 + l1 + l2 == 0)
            {
              double a = Calc.Revise(x / 3.0, 20);
              SetPropertyValue("W2(横)", a.ToString());
              double h2Value = Calc.Revise(y / 3.0, 20);
              SetPropertyValue("H2(縦)", h2Value.ToString());
              double c = z * 0.25;
              double d = Calc.Revise(c, 20);
              SetPropertyValue("L1(長さ)", d.ToString());
              double e = Calc.Revise(c, 20);
              SetPropertyValue("L2(長さ)", e.ToString());
            }
            // These checks use the values read before the defaults were written. They bring W2, H2
            // and L1 + L2 back within the outer size, which are the rules CheckParameters
            // enforces.
            if (w2 > x)
            {
              double a = Calc.Revise(x / 3.0, 20);
              SetPropertyValue("W2(横)", a.ToString());
            }
            if (h2 > y)
            {
              double h2Value = Calc.Revise(y / 3.0, 20);
              SetPropertyValue("H2(縦)", h2Value.ToString());
            }
            if (z < l2 + l1)
            {
              double c = z * 0.25;
              double d = Calc.Revise(c, 20);
              SetPropertyValue("L1(長さ)", d.ToString());
              double e = Calc.Revise(c, 20);
              SetPropertyValue("L2(長さ)", e.ToString());
            }
          }
          return true;
        }
      }
      else if (name == "AirVolume")
      {
        // Air volume is accepted only when CanSetAirVolumeDiffuser allows it. Otherwise false is
        // returned and the base class is never asked.
        if (CanSetAirVolumeDiffuser())
        {
          AirVolumeInput = StringConvert.ToDouble(value);
          return true;
        }
        return false;
      }
      // For these kinds the frame names accepted depend on 種別: square frames take W/H/D, round
      // frames take diameter and thickness. Any other 種別 stores nothing here.
      if (IsAnemo2() || IsPan2())
      {
        string kind = GetPropertyValue("種別");
        if (kind == "角型")
        {
          if (name == "FW(外枠の横)")
          {
            SetPropertyValue("FW(外枠の横)", value);
          }
          else if (name == "FH(外枠の縦)")
          {
            SetPropertyValue("FH(外枠の縦)", value);
          }
          else if (name == "FD(外枠の厚み)")
          {
            SetPropertyValue("FD(外枠の厚み)", value);
          }
        }
        else if (kind == "丸型")
        {
          if (name == "FD(外枠の直径)")
          {
            SetPropertyValue("FD(外枠の直径)", value);
          }
          else if (name == "FH(外枠の厚み)")
          {
            SetPropertyValue("FH(外枠の厚み)", value);
          }
        }
      }
      if (IsGallery2())
      {
        if (name == "高さ")
        {
          // 単独口ダクトサイズH1
          SetParameter("接続口①H", value);

          // Changing the gallery height also moves chained item 1's point to half the height along
          // Normal from BasePoint. For example, a height of 400 puts it 200 from the base point.
          // The container is then told about the size change.
          ChainedItem item = GetChainedItem(1);
          if (item != null && !item.IsExtend())
          {
            if (item.Size != null)
            {
              item.Size.Value2 = StringConvert.ToDouble(value);
              Point tmp = Normal * item.Size.Value2 * 0.5;
              Point point = BasePoint + tmp;
              item.Point = point;

              Container container = FindEntity(ContainerID) as Container;
              if (container != null)
              {
                container.ChangeDiffuserSizeContainer(this, item);
              }
              UpdateChainedItem(item);
            }
          }
        }
        else if (name == "幅")
        {
          // 単独口ダクトサイズW1
          SetParameter("接続口①W", value);

          ChainedItem item = GetChainedItem(1);
          if (item != null && !item.IsExtend())
          {
            if (item.Size != null)
            {
              item.Size.Value1 = StringConvert.ToDouble(value);
              UpdateChainedItem(item);
            }
          }
        }
      }
      // Names the base class accepts end here, so the fallback names below run only for names the
      // base class rejects.
      if (base.SetParameter(name, value))
      {
        return true;
      }

      bool b = false;
      // The flag is kept per viewport. The map is created on first use, and Backup runs before the
      // change.
      if (name == "HideCenterLine")
      {
        Backup();
        if (hideCenterLineViews == null)
        {
          hideCenterLineViews = new Dictionary<UInt32, bool>();
        }
        hideCenterLineViews[CurrentViewportID] = StringConvert.ToBoolean(value);
        b = true;
      }
      // Anemo and pan outlets are handled by the else-if chain below; among the other kinds, only
      // register, smoke and linear accept BoxTopHeight here.
      if (!IsAnemo() && !IsPan())
      {
        if ((IsRegister() || IsSmoke() || IsLinear()) && name == "BoxTopHeight")
        {
          b = true;
          double height = StringConvert.ToDouble(value);
          PartsAlignmentInfo pa = PartsAlignmentInfo;
          // The entered height goes through FloorHeightSetting for the base floor, and then the
          // part's Z is subtracted. For example, if GetHeight gives 3000 and Z is 2700, ボックス高さ
          // becomes 300.
          height = FloorHeightSetting.GetHeight(BaseFloorName, height) - pa.Point.Z;
          Backup();
          SetPropertyValue("ボックス高さ", height.ToString());
        }
      }
      else if (name == "BoxBottomHeight")
      {
        // For anemo and pan outlets the bottom height sets the neck length. For example, with
        // GetHeight = 3000, Z = 2500 and an outlet height of 100, the neck becomes 400.
        b = true;
        double diffHight = StringConvert.ToDouble(GetPropertyValue("制気口の高さ"));
        double height = StringConvert.ToDouble(value);
        PartsAlignmentInfo pa = PartsAlignmentInfo;
        height = FloorHeightSetting.GetHeight(BaseFloorName, height) - pa.Point.Z - diffHight;
        Backup();
        SetPropertyValue("ネックの長さ", height.ToString());
      }
      else if (name == "BoxTopHeight")
      {
        b = true;
        double diffHight = StringConvert.ToDouble(GetPropertyValue("制気口の高さ"));
        double boxHeight = StringConvert.ToDouble(GetPropertyValue("ボックス高さサイズ"));
        double height = StringConvert.ToDouble(value);
        PartsAlignmentInfo pa = PartsAlignmentInfo;
        // The top height also subtracts the box height. For example, with GetHeight = 3000, Z =
        // 2500, an outlet height of 100 and a box height of 200, the neck becomes 200.
        height = FloorHeightSetting.GetHeight(BaseFloorName, height) - pa.Point.Z - diffHight - boxHeight;
        Backup();
        SetPropertyValue("ネックの長さ", height.ToString());
      }
      //後ろ吹き排気口よりBOXを手動で設置する
      if (name == "IsManualDiffuserWithBox")
      {
        IsManualDiffuserWithBox = StringConvert.ToBoolean(value);
        b = true;
      }
      //後ろ吹き排気口BOX 保温 有り
      else if (name == "WithBoxInsulation")
      {
        WithBoxInsulation = StringConvert.ToBoolean(value);
        b = true;
      }
      //後ろ吹き排気口BOX 保温 有り
      else if (name == "WithBoxInsulationThickness")
      {
        // Box sizes and thickness go through Calc.Round before they are stored.
        WithBoxInsulationThickness = Calc.Round(StringConvert.ToDouble(value));
        b = true;
      }
      //後ろ吹き排気口BOX 保温 有り
      else if (name == "WithBoxInsulationType")
      {
        WithBoxInsulationType = StringConvert.ToBoolean(value);
        b = true;
      }
      //後ろ吹き排気口BOX 外形H
      else if (name == "WithBoxHeightSize_W")
      {
        WithBoxHeightSizeW = Calc.Round(StringConvert.ToDouble(value));
        b = true;
      }
      //後ろ吹き排気口BOX 外形D
      else if (name == "WithBoxDepthSize_H")
      {
        WithBoxDepthSizeH = Calc.Round(StringConvert.ToDouble(value));
        b = true;
      }
      //後ろ吹き排気口BOX 外形W
      else if (name == "WithBoxWidthSize_L")
      {
        WithBoxWidthSizeL = Calc.Round(StringConvert.ToDouble(value));
        b = true;
      }
      //排煙区域IDの更新
      else if (name == "SmokeExhaustAreaIDForProperty")
      {
        // The ID is the text after the first '|'. For example, "A|12" gives 12. With no '|',
        // IndexOf returns -1, so the whole string is parsed.
        string strID = value.Substring(value.IndexOf('|') + 1);
        SmokeExhaustAreaID = StringConvert.ToUInt32(strID);
        b = true;
      }

      return b;
    }
    /// <summary>
    /// 設定可能なパラメータのチェック
    /// </summary>
    /// <param name="errs"></param>
    /// <returns></returns>
    public override bool CheckParameters(StringCollection errs)
    {
      // The base result is kept, and each failed hood rule below sets it to false and adds its own
      // message, so every broken rule is reported at once.
      bool result = base.CheckParameters(errs);
      if (this.IsHood())
      {
        double h = StringConvert.ToDouble(GetPropertyValue("高さ"));
        double l2 = StringConvert.ToDouble(GetPropertyValue("L2(長さ)"));
        double l1 = StringConvert.ToDouble(GetPropertyValue("L1(長さ)"));
        // The rules apply only while Taper is on; a missing Taper value reads as "False".
        if (StringConvert.ToBoolean(GetPropertyValue("Taper", "False")))
        {
          if (h < l1 + l2)
          {
            result = false;
            errs.Add("D(厚み)はL1(長さ)とL2(長さ)の合計値以上である必要があります");
          }
          double w = StringConvert.ToDouble(GetPropertyValue("横"));
          if (w < StringConvert.ToDouble(GetPropertyValue("W2(横)")))
          {
            result = false;
            errs.Add("W(横)とW2(横)の関係は、W(横)がW2(横)以上である必要があります");
          }
          double v = StringConvert.ToDouble(GetPropertyValue("縦"));
          if (v < StringConvert.ToDouble(GetPropertyValue("H2(縦)")))
          {
            result = false;
            errs.Add("H(縦)とH2(縦)の関係は、H(縦)がH2(縦)以上である必要があります");
          }
        }
      }
      return result;
    }
    /// <summary>
    /// 編集可能なプロパティにだけアイテムを追加
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
    {
      // Property IDs are category-prefixed, and each addition here is a name SetParameter handles.
      var  result = base.GetPropertyIDs(arg);

      // This mirrors SetParameter: anemo and pan outlets expose both box heights, while register,
      // smoke and linear outlets expose only the top height.
      if (!IsAnemo() && !IsPan())
      {
        if ((IsRegister() || IsSmoke() || IsLinear()))
        {
          result.Add("Route.BoxTopHeight");
        }
      }
      else
      {
        result.Add("Route.BoxTopHeight");
        result.Add("Route.BoxBottomHeight");
      }
      // 課題No.14 リニアディフューザーのパラメトリック変更
      if (this.IsSmoke() || this.IsSmoke2())
      {
        // Smoke outlets swap the shared supply/exhaust entry for their own name, which
        // SetParameter maps back.
        result.Remove("Parts.給排の区別");
        result.Add("Parts.給排の区別(排煙口)");
      }
      // 課題No.14 リニアディフューザーのパラメトリック変更
      if (IsNozzle() || IsBendcap() || IsGallery() || IsHood() || IsPanker() || IsWeatherCover())
      {
        // These kinds have no box, so the box display entry is hidden.
        result.Remove("Parts.ボックスの表示");
      }

      if (IsHood())
      {
        result.Remove("Parts.給排の区別");
        result.Add("Parts.W(横)");
        result.Add("Parts.H(縦)");
        result.Add("Parts.D(厚み)");
        result.Add("Parts.Taper");
        result.Add("Parts.W2(横)");
        result.Add("Parts.H2(縦)");
        result.Add("Parts.L1(長さ)");
        result.Add("Parts.L2(長さ)");
      }
      else if (IsGallery() || IsGallery2())
      {
        result.Remove("Parts.給排の区別");
      }

      // 課題No.45 Reverse値の更新（新規追加）
      result.Add("Geometry.PartsReverse");
      result.Add("Parts.HideCenterLine");
      result.Add("DiffuserWithBox.IsManualDiffuserWithBox");
      // Box entries appear only when a box is present. Insulation entries are left out when the
      // connected box is cardboard, and shown when there is no connected box.
      if (IsHaveBox())
      {
        //周囲がダンボール時 保温有無・保温厚み・外内区分も非表示を追加
        var chanber = GetConnectedBox();
        if (chanber == null || !(chanber.IsCardboardDuctBox()))
        {
        result.Add("DiffuserWithBox.WithBoxInsulation");
        result.Add("DiffuserWithBox.WithBoxInsulationThickness");
        result.Add("DiffuserWithBox.WithBoxInsulationType");
        }
        result.Add("DiffuserWithBox.WithBoxHeightSize_W");
        result.Add("DiffuserWithBox.WithBoxWidthSize_L");
        result.Add("DiffuserWithBox.WithBoxDepthSize_H");
        var neckType = SizeType.Pipe;
        // Neck size and parent ID entries appear only for boxes that were not placed by hand. The
        // neck entries also depend on TryGetNeckSizeType succeeding: round ducts get one size,
        // others get W and H.
        if (!IsManualDiffuserWithBox)
        {
          if (TryGetNeckSizeType(ref neckType))
          {
            if (neckType == SizeType.CircleDuct)
            {
              //円形BOXの場合
              result.Add("DiffuserWithBox.WithBoxNeckSize");
            }
            else
            {
              //角型BOXの場合
              result.Add("DiffuserWithBox.WithBoxNeckSizeW");
              result.Add("DiffuserWithBox.WithBoxNeckSizeH");
            }
          }
          result.Add("Identification.ParentDiffuserID");
        }
      }

      //翻訳倍率プロパティの処理
      result.Remove("SingleMark.SingleScale");
      // The single scale entry is always removed, and per-axis or single symbol ratios are added
      // in its place when enabled.
      if (EnablePropertySingleScale)
      {
        if (EnablePropertySingleSizeAxis)
        {
          result.Add("SingleMark.SymbolRatioW");
          result.Add("SingleMark.SymbolRatioH");
        }
        else
        {
          result.Add("SingleMark.SymbolRatio");
        }
      }

      //排煙口の場合
      if (IsEnabledSmokeExhaustArea)
      {
        result.Add("Calculation.SmokeExhaustAreaIDForProperty");
        result.Add("Calculation.AdjacentSmokeExhaustAreaNames");
      }

      // External parts' property IDs are merged into the final list.
      return base.UnionExternalPartsPropertyIDs(result);
    }

    /// <summary>
    /// ビューポートコピー時の対応
    /// </summary>
    /// <param name="info"></param>
    public override void ReplacedEntityID(ReplacedInformation info)
    {
      // The base class remaps its own IDs first; this method then rekeys the per-viewport
      // center-line flags.
      base.ReplacedEntityID(info);
      if (hideCenterLineViews != null)
      {
        bool hideVp0 = false;
        // Keys are copied first because the loop removes and adds dictionary entries while it
        // runs.
        List<UInt32> keys = new List<uint>();
        foreach (UInt32 key in hideCenterLineViews.Keys)
        {
          keys.Add(key);
        }
        bool newValue = false;
        for (int i = 0; i < keys.Count; i++)
        {
          uint copyVpID = info.CopyViewportID;
          // The flag for the copy source viewport is saved before it is rekeyed, so it can be
          // given to same-name viewports later.
          if (keys[i] == copyVpID)
          {
            // コピー元、コピー先のビューポートIDが一致する場合、
            // 値が0のIDの場合、先に更新する。
            newValue = hideCenterLineViews[keys[i]];
            hideVp0 = true;
          }

          // Keys with a mapping move to the new ID; keys without one are dropped.
          if (info.Dictionary.TryGetValue(keys[i], out UInt32 value))
          {
            bool hide = hideCenterLineViews[keys[i]];
            hideCenterLineViews.Remove(keys[i]);
            hideCenterLineViews[value] = hide;
          }
          else
          {
            //対象のパーツが追加されていないなどの場合はIDマッピング情報がないのでここで消す
            hideCenterLineViews.Remove(keys[i]);
          }
        }
        // A copy source of 0 leaves same-name viewports alone. Otherwise they get the saved flag,
        // or lose their entry if the source had none; viewport 0 is never touched.
        if (info.CopyViewportID != 0)
        {
          //追加したビューポートのIDが0以外

          //課題070339
          if (hideVp0)
          {
            foreach (uint id in info.ViewportSameNameIDs)
            {
              //同名のビューポートに対してゼロ番目の属性をセットする
              if (id != 0)
              {
                hideCenterLineViews[id] = newValue;
              }
            }
          }
          else
          {
            foreach (uint id in info.ViewportSameNameIDs)
            {
              //同名のビューポートに対してゼロ番目の属性を消す
              if (id != 0)
              {
                if (hideCenterLineViews.ContainsKey(id))
                {
                  hideCenterLineViews.Remove(id);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// エクスポート時の選択肢表示のグループ名を返却する
    /// </summary>
    /// <returns></returns>
    public override string GetExpSelGroup()
    {
      // The folder ID groups export choices, so every part in one folder shares a group.
      return PartsID.FolderFullID;
    }
    /// <summary>
    /// エクスポート時の選択肢表示メソッド
    /// 同じ選択項目で統一化したい場合は、このメソッドの戻り値を同じ値にする
    /// </summary>
    /// <returns></returns>
    public override string GetExpSelItem()
    {
      // The full part ID is joined with the size values, so parts of one kind and size share one
      // export choice. For example, sizes 300 and 600 add "300600".
      string str = PartsID.FullID;
      if (IsRegister2())
      {
        str += GetPropertyValue("縦サイズ");
        str += GetPropertyValue("横サイズ");
      }
      else if (IsLinear2())
      {
        str += GetPropertyValue("長さ");
        str += GetPropertyValue("幅");
      }
      else if (IsGallery2())
      {
        str += GetPropertyValue("幅");
        str += GetPropertyValue("高さ");
      }
      else if (IsSmoke2())
      {
        str += GetPropertyValue("縦サイズ");
        str += GetPropertyValue("横サイズ");
      }
      else if (IsHood())
      {
        str += GetPropertyValue("縦");
        str += GetPropertyValue("横");
        str += GetPropertyValue("高さ");
      }
      else if (this.IsWeatherCover())
      {
        // Weather covers start from the folder ID instead of the full ID, so cover parts in the
        // same folder with equal W and H share one choice.
        str = PartsID.FolderFullID;
        str += GetParametricValue("W(幅)");
        str += GetParametricValue("H(高さ)");
      }
      return str;
    }
  }
}
