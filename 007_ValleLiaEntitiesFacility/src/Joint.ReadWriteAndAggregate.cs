/*
 * Builds the CEQ export field arrays for joints and reads joint data for tooltips, property
 * lookups, dictionary storage and aggregate rows. The CEQ helpers fill a caller-supplied format
 * array in place: one variant for duct joints with four connected chains and one for other duct
 * joints. Another helper reorders pipe chains so the larger diameter of each pair comes first.
 * Another builds the multi-connection string for certain electrical parts. Read, Write and Copy
 * carry the same three joint fields, and GetParameter answers from them only when they hold a name
 * and a positive number. GetAggregateData combines GetParameter, the aggregate key properties and
 * part properties into one main row, and can add option and sub-item rows copied from it.
 */
using System;
using System.Collections.Generic;
using ValleLia;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility {
  /// <summary>
  /// 継手
  /// </summary>
  public partial class Joint : FacilityEntity, IDordeNoExport, IYFabricateListUpForValveJoint {

    /// <summary>
    /// Fills fields 4 to 36 of the given format array for a joint with four connected chains and
    /// returns that same array. It returns null, writing nothing, unless chain items 1 to 4 are all
    /// present, so chains must have at least five entries and format at least 37. Sizes are written
    /// in the chain order 1, 3, 2, 4 as DA, DB, DC, DD, and the chain fields 27 to 30 and
    /// thicknesses in field 35 follow that same order.
    /// </summary>
    private string[] GetCEQFormatDuct4Port(string[] format, CEQExportFile ceqFile) {

      this.GetPropertyValue("形状タイプ");
      CEQExportChain[] chains = this.GetCEQExportChains(ceqFile);

      if(chains[1].Item != null && chains[2].Item != null && chains[3].Item != null && chains[4].Item != null) {

        format[4] = "14";

        double insideSize = chains[1].Item.Size.Inside;

        // The type flag compares chains 1 and 2 exactly, with no tolerance: inside sizes 300 and
        // 300 give "1", while 300 and 250 give "2".
        if(insideSize == chains[2].Item.Size.Inside)
          format[5] = "1";
        else
          format[5] = "2";

        format[6] = "DA=" + chains[1].Item.Size.Inside;
        format[7] = "DB=" + chains[3].Item.Size.Inside;

        format[8] = "DC=" + chains[2].Item.Size.Inside;
        format[9] = "DD=" + chains[4].Item.Size.Inside;


        // The NC and LC properties are written only for the unequal case, each defaulting to "0"
        // when the property is absent; the equal case writes bare "0" in both fields.
        if(format[5] == "2") {

          format[10] = "NC=" + GetPropertyValue("BE-BridgeサイズNC", "0");

          format[11] = "LC=" + GetPropertyValue("BE-BridgeサイズLC", "0");

        } else {
          format[10] = "0";
          format[11] = "0";
        }
        format[12] = "0";
        format[13] = "0";
        format[14] = "0";
        format[15] = "0";
        format[16] = "0";
        format[17] = "0";
        format[18] = "0";
        format[19] = "0";
        format[20] = "0";
        format[21] = "0";

        format[22] = GetCEQFormatDuctIntegratedInfo(ceqFile);
        format[23] = GetCEQFormatDuctMaterial(ceqFile);

        format[24] = "";

        uint id = ceqFile.ViewportID;
        string code = base.GetCEQSingleCode(ceqFile.FileVersion, id);

        format[25] = code;

        // For file version 2, the position is the centre of the four chain connection points, each
        // projected onto the line through BasePoint along Normal. Other versions use chain 1's
        // connection point unchanged.
        if(ceqFile.FileVersion == 2) {
          //部品座標（面の中心localpoint）
          PointArray temp = new PointArray();

          //正面
          Point temp2 = this.BasePoint + this.Normal;
          Point temp3 = Line.Project(this.BasePoint, temp2, chains[1].Item.Point);
          temp.Add(temp3);

          //左
          temp2 = this.BasePoint + this.Normal;
          temp3 = Line.Project(this.BasePoint, temp2, chains[2].Item.Point);
          temp.Add(temp3);

          //裏
          temp2 = this.BasePoint + this.Normal;
          temp3 = Line.Project(this.BasePoint, temp2, chains[3].Item.Point);
          temp.Add(temp3);

          //右
          temp2 = this.BasePoint + this.Normal;
          temp3 = Line.Project(this.BasePoint, temp2, chains[4].Item.Point);
          temp.Add(temp3);

          Point temp4 = temp.CenterPoint;

          format[26] = GetCEQPoint(ceqFile, temp4);


        } else {
          format[26] = GetCEQPoint(ceqFile, chains[1].Item.Point);
        }
        format[27] = GetCEQFormatChains(ceqFile, chains[1]);
        format[28] = GetCEQFormatChains(ceqFile, chains[3]);
        format[29] = GetCEQFormatChains(ceqFile, chains[2]);
        format[30] = GetCEQFormatChains(ceqFile, chains[4]);

        //座標系
        format[31] = this.Vector.ToCEQString();
        format[32] = this.YVector.ToCEQString();

        //用途コード

        format[33] = this.GetCEQPurposeCode(ceqFile);

        format[34] = this.GetCEQAirVolume();

        const string otherOption = ",";
        // Joins the four chain construction values with commas in chain order 1, 3, 2, 4, giving a
        // text such as "a,b,c,d".
        string thickness = chains[1].Construction + otherOption + chains[3].Construction + otherOption + chains[2].Construction + otherOption + chains[4].Construction;

        format[35] = thickness;

        double ductThickness = 0;

        // A PipeDuctJoint keeps a thickness of 0, so its field 36 becomes "0,0,0".
        if(this.EntityType != "Facility.Joint.PipeDuctJoint")
          ductThickness = this.GetDuctThickness();

        const string base9 = ",";
        // The one duct thickness is repeated three times; for example, 0.8 gives "0.8,0.8,0.8".
        format[36] = ductThickness + base9 + ductThickness + base9 + ductThickness;

        GC.KeepAlive(this);
        return format;

      } else {
        return null;
      }
    }

    /// <summary>
    /// Fills the same field layout for duct joints that take no chain data and returns the array,
    /// never null. The type is "18", the size and chain fields are "0", and the position is
    /// BasePoint. The thickness fields get the fixed texts "-1,-1,-1,-1" and "0,0,0".
    /// </summary>
    private string[] GetCEQFormatDuctOther(string[] format, CEQExportFile ceqFile) {

      format[4] = "18";

      format[5] = "0";
      format[6] = "0";
      format[7] = "0";
      format[8] = "0";
      format[9] = "0";
      format[10] = "0";
      format[11] = "0";
      format[12] = "0";
      format[13] = "0";
      format[14] = "0";
      format[15] = "0";
      format[16] = "0";
      format[17] = "0";
      format[18] = "0";
      format[19] = "0";
      format[20] = "0";
      format[21] = "0";

      format[22] = GetCEQFormatDuctIntegratedInfo(ceqFile);
      format[23] = GetCEQFormatDuctMaterial(ceqFile);

      format[24] = "";

      uint id = ceqFile.ViewportID;
      string code = base.GetCEQSingleCode(ceqFile.FileVersion, id);

      format[25] = code;

      format[26] = GetCEQPoint(ceqFile, this.BasePoint);
      format[27] = "0";
      format[28] = "0";
      format[29] = "0";
      format[30] = "0";

      //座標系
      format[31] = this.Vector.ToCEQString();
      format[32] = this.YVector.ToCEQString();

      //用途コード

      format[33] = this.GetCEQPurposeCode(ceqFile);

      format[34] = this.GetCEQAirVolume();

      format[35] = "-1,-1,-1,-1";

      format[36] = "0,0,0";

      return format;
    }

    /// <summary>
    /// Reorders the chain array in place so that, within the pairs (1,2) and (3,4), the larger
    /// inside diameter comes first. Processing stops at the first pair that lacks an item, so pair
    /// (3,4) is left alone when pair (1,2) is incomplete. Diameters that are near-equal under
    /// Calc.IsNearValue are never swapped.
    /// </summary>
    private void ReviseOrderPipeCEQExportChains(CEQExportChain[] chains) {
      for(int i = 2; i <= 4; i = i + 2) {
        if(chains[(i - 1)].Item == null || chains[i].Item == null)
          return;

        ChainedItem item = chains[i].Item;
        Size size = item.Size;

        //直径値が一致している場合は、比較をしない
        if(!Calc.IsNearValue(chains[(i - 1)].Item.Size.Inside, size.Inside)) {
          // Reached only when the diameters differ. If the first is not larger, the pair is
          // swapped: chain 1 at 50 and chain 2 at 65 end as 65 then 50.
          if(!(chains[(i - 1)].Item.Size.Inside > chains[i].Item.Size.Inside)) {
            CEQExportChain temp = chains[(i - 1)];
            chains[(i - 1)] = chains[i];
            chains[i] = temp;
          }
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Returns "0" for IFC Pset versions below 2.1 and for any classification other than B01 / 01
    /// or 02 / 25. bun needs three entries when its first entry is "B01" and its second is "01" or
    /// "02". For the matching case it returns the joined machine-chain segments instead. That
    /// result is an empty string, not "0", when every machine chain after index 0 is null.
    /// </summary>
    private string GetCEQFormatPipeMultiConnect(CEQExportFile ceqFile, string[] bun) {

      if(ceqFile.IFCPsetVersion < 2.1) {
        GC.KeepAlive(this);
        return "0";
      }

      //電気機器部品
      if(bun[0] == "B01") {
        //動力設備機器、発電機設備
        if(bun[1] == "01" || bun[1] == "02") {
          if(bun[2] == "25") {
            CEQExportChain[] chains = this.GetCEQExportMachineChains(ceqFile);

            string s1List = "";

            // Index 0 is skipped. Each non-null chain adds a segment holding point text, inside
            // size, outside size, vector text and a block number, separated by commas and ended
            // with "|".
            for(int i = 1; i < chains.Length; i++) {
              CEQExportChain machineChain = chains[i];
              if(machineChain == null)
                continue;

              string s1 = "";
              s1 += machineChain.Item.Point.ToCEQString() + ",";
              s1 += machineChain.Item.Size.Inside + ",";
              s1 += machineChain.Item.Size.Outside + ",";
              s1 += machineChain.Item.Vector.ToCEQString() + ",";
              ContainerNode node = machineChain.Node;
              if(node != null) {
                // The block number is looked up in the export file by this entity's ExternalID and
                // the connected node's ID; chains without a node write 0.
                s1 = s1 + ceqFile.GetItemBlockNo(this.ExternalID, node.ID);

              } else
                s1 += "0";

              s1 += "|";
              s1List += s1;
            }

            GC.KeepAlive(this);
            return s1List;
          }
        }
      }

      GC.KeepAlive(this);
      return "0";
    }

    #region PropertyReader

    /// <summary>
    /// ツールチップメッセージ (読み取り専用)
    /// </summary>
    public override string ToolTipMessage {
      // In plan mode the text is empty unless the extended-info option adds the debug message,
      // which is appended in either mode.
      get {

        string msg = "";

        if(Application.PlanMode == false) {
          PropertyInfo info_0 = Application.PropertyInfos["Route.BaseFloorName"];
          msg = this.GetPropertyText(info_0);

          PropertyInfo info_1 = Application.PropertyInfos["Route.Height"];
          // Height has "mm" stripped and gets a "+" when it is not negative. For example, floor
          // "1F" with "1200mm" gives "1F+1200", while "-300" is appended as "1F-300".
          string height = this.GetPropertyText(info_1, "a").Replace("mm", "");
          if(StringConvert.ToDouble(height) >= 0)
            msg = msg + ("+" + height);
          else
            msg = msg + (height);


          string question = this.GetQuestionError();
          // A question-error text is set off from the floor and height line by a blank line, that
          // is, two newline characters.
          if(!string.IsNullOrEmpty(question))
            msg = msg + ("\n"
          + ("\n" + question));

          msg = msg + (this.GetFabricateToolTipText());

          msg = msg + (this.GetAddToolTipMessage());


        }


        if(Application.PartsOptionSettings.ExtendedInfoToolTip == true) {
          msg = msg + (this.GetDebugToolTipMessage());
        }

        GC.KeepAlive(this);
        return msg;

      }
    }

    /// <summary>
    /// ヘッドライン情報をツールチップに表示するかどうか (読み取り専用)
    /// </summary>
    public override bool HideAppellationInToolTipText {
      get {
        bool result;
        // True only in plan mode for parts that are not design symbols.
        if(Application.PlanMode == true && this.IsDesignSymbol() == false)
          result = true;
        else
          result = false;
        return result;
      }
    }

    /// <summary>
    /// 選択バーのタイプ (読み取り専用)
    /// </summary>
    public override SelectBarType SelectBarType {
      get {
        return SelectBarType.ParentEntity;
      }
    }

    /// <summary>
    /// 寸法プロパティが単一かどうか (読み取り専用)
    /// </summary>
    public override bool EnablePropertySingleSize {
      get {
        return true;
      }
    }

    /// <summary>
    /// 集計を行うかどうか (読み取り専用)
    /// </summary>
    public override bool EnableAggregate {
      get {
        bool result;
        // Aggregation is turned off only for the "Facility.Joint.System" entity type.
        result = this.EntityType != "Facility.Joint.System";
        GC.KeepAlive(this);
        return result;
      }
    }
    #endregion

    #region インターフェイス基本情報
    /// <summary>
    /// The clone goes through Copy, so it gets the base state plus the three joint fields.
    /// </summary>
    public override DbEntity Clone() {
      Joint entity = new Joint();
      entity.Copy(this);
      return entity;
    }

    /// <summary>
    /// オブジェクトをコピーする
    /// </summary>
    /// <param name="sourceEntity">コピー元エンティティ</param>
    public override void Copy(DbEntity sourceEntity) {

      base.Copy(sourceEntity);

      // When the source is not a Joint, only the base copy takes place and the joint fields keep
      // their current values.
      Joint source = sourceEntity as Joint;
      if(source != null) {
        this.nonAggregateOption = source.nonAggregateOption;
        this.systematicNameValveJoint = source.systematicNameValveJoint;
        this.systematicNumValveJoint = source.systematicNumValveJoint;
      }
    }
    #endregion

    #region ファイル
    /// <summary>
    /// データを辞書から読み込む
    /// </summary>
    /// <param name="reader">辞書リーダ</param>
    public override void Read(DictionaryReader reader) {
      // Base data is read first, then the joint keys, which must match the key names used in
      // Write.
      base.Read(reader);
      reader.ReadBoolean("NonAggregateOption", ref this.nonAggregateOption);

      //無くても問題無いので最後に
      this.systematicNameValveJoint = string.Empty;
      reader.ReadString("SystematicNameForValveJoint", ref this.systematicNameValveJoint);

      this.systematicNumValveJoint = -1;
      reader.ReadInt16("SystematicNumberForValveJoint", ref this.systematicNumValveJoint);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// データを辞書に保管する
    /// </summary>
    /// <param name="writer">辞書ライタ</param>
    public override void Write(DictionaryWriter writer) {
      // Writes the same three keys that Read reads back, after the base data.
      base.Write(writer);
      writer.WriteBoolean("NonAggregateOption", this.nonAggregateOption);

      writer.WriteString("SystematicNameForValveJoint", this.systematicNameValveJoint);
      writer.WriteInt16("SystematicNumberForValveJoint", this.systematicNumValveJoint);
      GC.KeepAlive(this);
    }
    #endregion

    #region アプリケーション
    /// <summary>
    /// プロパティの文字列を取得する
    /// </summary>
    /// <param name="name">プロパティ名</param>
    /// <param name="value">値文字列</param>
    /// <returns>取得できれば真</returns>
    public override bool GetParameter(string name, ref string value) {
      // Checks run in a fixed order: weight, purpose code, note, then the systematic name and
      // number. Next comes the base class, and only after that the names handled below. The first
      // match returns true.
      string baseName = PartsEntity.GetParameterNameWithoutUnit(name);
      if(string.Compare(baseName, "重量") == 0) {
        //プロパティ値の設定されていない部品は、重量設定から重量を取得する
        double weight = StringConvert.ToDouble(this.GetPropertyValue("重量"));
        // A weight is looked up from the weight settings only when no property data exists for the
        // unit-stripped name; the part's own "重量" value is passed in with the full parts ID.
        // Otherwise the name falls through to the base class.
        if(this.ContainsPropertyDatas(baseName) == false) {
          double val = Application.WeightSettings.GetJointWeight(this.PartsID.FullID, weight);
          value = val.ToString();
          GC.KeepAlive(this);
          return true;
        }
      }

      if(name == "PurposeCode") {
        value = this.GetPurposeCode();
        return true;
      }

      // "備考" wins over "DrawingNote". When both are empty, value is left holding the DrawingNote
      // text and the lookup falls through to the later checks.
      if(((name == "DrawingNote") == true) || ((name == "備考") == true)) {
        string temp = this.GetPropertyValue("備考");
        value = temp;

        if(!string.IsNullOrEmpty(temp)) {
          GC.KeepAlive(this);
          return true;
        }

        string temp2 = this.GetPropertyValue("DrawingNote");
        value = temp2;
        if(!string.IsNullOrEmpty(temp2)) {
          GC.KeepAlive(this);
          return true;
        }
      }

      if(string.CompareOrdinal(name, "SystematicName") == 0) {
        // The name is returned only when a number above 0 is also stored, and the number only when
        // a name is stored, so both must be set for either to answer.
        if(string.IsNullOrEmpty(this.systematicNameValveJoint) == false && this.systematicNumValveJoint > 0) {
          value = this.systematicNameValveJoint;
          return true;
        }
      } else if(string.CompareOrdinal(name, "SystematicNumber") == 0) {
        if(string.IsNullOrEmpty(this.systematicNameValveJoint) == false) {
          short sysNum = this.systematicNumValveJoint;
          if(sysNum > 0) {
            value = sysNum.ToString();
            GC.KeepAlive(this);
            return true;
          }
        }
      }

      // The base class takes precedence over every name below, so those branches answer only for
      // names the base does not resolve.
      if(base.GetParameter(name, ref value))
        return true;

      bool isFound = false;

      if(string.Compare(name, "PartsSubSetCode") == 0) {
        isFound = true;
        value = this.GetPropertyValue("略号");
      } else if(string.Compare(name, "PipeSize") == 0 || Application.SizeTable.ContainsPropertyName(name) == true || string.Compare(name, "AirVolumeMeasurementPortSize") == 0) {//流量測定口特殊対応
        isFound = true;

        // An unfixed size always reports the unfixed-size text, even for the measurement-port
        // size.
        if(this.UnfixedSize) {
          value = UnfixedSizeText;

        } else {
          value = this.GetPropertySize();


          //流量測定口特殊対応 : 50が本体サイズ設定されているなら25を
          if(string.Compare(name, "AirVolumeMeasurementPortSize") == 0) {
            if(value == "50") {
              value = "25";

            } else {
              value = "50";

            }



          }
        }

      } else if(string.Compare(name, "Joint") == 0) {
        isFound = true;
        value = this.GetPropertyValue("名称");
      } else if(string.Compare(name, "OldFormatedSize") == 0) {//@note後方互換用 削除しない
        isFound = true;
        value = this.FormatedSize;
      } else if(string.Compare(name, "FormatedSize") == 0) {
        isFound = true;
        value = this.FormatedSize;

      } else if(string.Compare(name, "NonAggregateOption") == 0) {
        bool val = this.NonAggregateOption;
        value = val.ToString();
        isFound = true;
      } else if(string.Compare(name, "OptionNames") == 0) {
        value = this.OptionNames;
        isFound = true;
      } else if(string.Compare(name, "Options") == 0) {
        value = this.Options;
        isFound = true;
      } else if(string.Compare(name, "UnsetFittingText") == 0) {
        value = this.UnsetFittingText;
        isFound = true;

      } else if(string.Compare(name, "T16") == 0) {
        bool val = this.T16;
        value = val.ToString();
        isFound = true;
      } else if(string.Compare(name, "MutationLength") == 0) {
        double val = this.GetMutationLength();
        value = val.ToString();
        isFound = true;
      } else if(string.Compare(name, "LooseFlangeTubeThickness") == 0) {
        double val = this.GetLooseFlangeTubeThickness();
        value = val.ToString();
        isFound = true;
      }

      GC.KeepAlive(this);
      // False means no branch matched; value may still have been changed by the note branch above.
      return isFound;
    }
    #endregion || プロパティ・PropertyReader ||

    #region 集計

    /// <summary>
    /// 集計分類キー (読み取り専用)
    /// </summary>
    public override string AggregateBunruiKey {
      // Electric joints are aggregated under "Electric", and every other joint under "PipeOrDuct".
      get {
        if(this.IsElectric())
          return "Electric";

        return "PipeOrDuct";
      }
    }
    /// <summary>
    /// 集計グループ化キー (読み取り専用)
    /// </summary>
    public override string AggregateGroupKey {
      // Entity types not listed here get an empty group key. Electric joints split into thin and
      // thick conduit groups.
      get {
        string groupKey = "";
        switch(this.EntityType) {
          case "Facility.Joint.Joint":
          case "Facility.Joint.PolyHeader":
          case "Facility.Joint.PolyHeaderParts":
            groupKey = "Joint";
            break;

          case "Facility.Joint.SpiralDuctJoint":
            groupKey = "SpiralDuctJoint";
            break;

          case "Facility.Joint.PipeDuctJoint":
            groupKey = "PipeDuctJoint";
            break;

          case "Facility.Joint.AirVolumeMeasurementPort":
            groupKey = "AirVolumeMeasurementPort";
            break;

          case "Facility.Joint.ElJoint":
            if(this.IsElPipeThin()) {
              groupKey = "ElPipe.ElThin";
            } else {
              groupKey = "ElPipe.ElThick";
            }
            break;
        }
        return groupKey;
      }
    }

    /// <summary>
    /// 集計時に使用する型番 (読み取り専用)
    /// </summary>
    public override string AggregateModelNumber {
      get {

        // Poly-pipe joints and poly headers use the name. Other joints use the base model number,
        // or the "略号" property when that is empty.
        if(!this.IsPolyPipe()) {
          if(this.EntityType != "Facility.Joint.PolyHeader") {//ポリエチレン管ヘッダは型番に名称を記入
            string modelNumber = base.AggregateModelNumber;
            if(!string.IsNullOrEmpty(modelNumber)) {
              GC.KeepAlive(this);
              return modelNumber;
            }
            return this.GetPropertyValue("略号");
          }
        }


        GC.KeepAlive(this);
        return this.GetPropertyValue("名称");
      }
    }

    /// <summary>
    /// 集計時に使用する品目 (読み取り専用)
    /// </summary>
    public override string AggregateSize {
      get {
        // For a spiral S-curve with both end chains, the size text is built from the start inside
        // size plus the absolute offsets of the end point along the start's Vector and YVector.
        // For example, 200, 500 and 150.5 give "200×500L×150.5H". Otherwise the base size is used,
        // then PartsItemName.
        if(this.EntityType == "Facility.Joint.SpiralDuctJoint") {
          if(this.PartsID.IsSpiralScurve()) {
            ChainedItem start = this.get_ChainedItem(1);
            ChainedItem end = this.get_ChainedItem(2);
            if((start != null) && (end != null)) {
              Point temp = end.Point - start.Point;
              double size = start.Size.Inside;
              double length = System.Math.Abs(temp.ComponentsOfVector(start.Vector));
              double height = System.Math.Abs(temp.ComponentsOfVector(start.YVector));
              string text = string.Format("{0:0}×{1:0.##}L×{2:0.##}H", size, length, height);
              GC.KeepAlive(this);
              return text;
            }
          }
        }
        string size1 = base.AggregateSize;
        if(!string.IsNullOrEmpty(size1)) {
          GC.KeepAlive(this);
          return size1;
        }

        return this.PartsItemName;

      }
    }

    /// <summary>
    /// 集計データを取得する
    /// </summary>
    /// <param name="arg">集計引数 - AggregateMan.GetAggregateDataから受け取ったもの</param>
    /// <param name="aggregateFile">標準集計情報ファイル - 標準集計情報ファイルに定義されていないエンティティのみ抽出する時に指定する</param>
    /// <returns>集計データ</returns>
    public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile) {
      // When a standard aggregate file is given, only joints whose group key it lacks are
      // extracted; a listed key returns null.
      if(aggregateFile != null && (aggregateFile.ContainsGroupKey(this.AggregateGroupKey) == false)) {
        GC.KeepAlive(this);
        return null;
      }

      List<AggregateData> list = new List<AggregateData>();

      // An electric joint yields a single row with a count of 1. Its material depends on thick or
      // thin conduit, and its size comes from the "PipeSize" lookup in GetParameter.
      if(this.IsElectric()) {
        if(aggregateFile != null && aggregateFile.ContainsGroupKey(this.AggregateGroupKey) == false) {
          GC.KeepAlive(this);
          return null;
        }

        AggregateDataElectric elec = new AggregateDataElectric();
        list.Add(elec);

        elec.AssortGroup = this.GetAggregateGroupName("Electric", this.AggregateGroupKey);
        Layer l = this.FindLayer(this.LayerID);
        elec.Layer = (l == null) ? "" : l.Name;
        elec.GroupKey = this.AggregateGroupKey;

        elec.ItemCategory = this.GetAggregateItemCategory();

        if(this.IsElPipeThick())
          elec.ElectricMaterial = "厚鋼電線管" + "/" + "電線管用付属品";
        else
          elec.ElectricMaterial = "薄鋼電線管" + "/" + "電線管用付属品";


        string pipeSize = null;
        this.GetParameter("PipeSize", ref pipeSize);
        elec.SizeElectric = pipeSize;
        elec.Floor = this.BaseFloorAggregate;

        //RoundName、Category等のカスタマイズ
        this.SetAggregateCustomPropertyZoneData(arg, elec);

        elec.Value = 1;
      } else {
        // A value of -1 means no count property. Only counts above 1 switch the item, model
        // number, size and unit fields to comma-separated lists built from indexed properties 0 to
        // count-1.
        int valueCount = -1;

        string strValueCount = this.GetPropertyValue("拾い集計の点数");
        if(!string.IsNullOrEmpty(strValueCount))
          valueCount = StringConvert.ToInt32(strValueCount);

        AggregateDataPipeDuct data_0 = new AggregateDataPipeDuct();
        list.Add(data_0);

        data_0.GroupKey = this.AggregateGroupKey;

        data_0.AssortGroup = this.GetAggregateGroupName(this.AggregateBunruiKey, this.AggregateGroupKey);
        Layer l = this.FindLayer(this.LayerID);
        data_0.Layer = (l == null) ? "" : l.Name;


        data_0.Floor = this.BaseFloorAggregate;

        Purpose purpose = this.GetPurpose();
        data_0.SystemPurpose = (purpose == null) ? "未設定" : purpose.DisplayPurposeType;
        data_0.Purpose = (purpose == null) ? "未設定" : purpose.Name;
        data_0.PurposeKey = (purpose == null) ? "" : purpose.Category + "|" + purpose.PurposeType;
        data_0.PurposeOrder = (purpose == null) ? 0 : Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);

        // Airflow measurement ports and design symbols take their name as the item and get no
        // model number from this method.
        if(!this.IsAirVolumeMeasurementPort() && !this.IsDesignSymbol()) {
          string item = this.AggregateItem;
          string modelNumber = this.AggregateModelNumber;

          if(valueCount > 1) {
            string emptyText = "";
            item = emptyText;
            modelNumber = emptyText;

            // A comma is added only after a non-empty list, so empty entries at the start vanish
            // but later ones stay as gaps. For example, items "A","","B" give "A,,B", while
            // "","A","B" give "A,B".
            for(int j = 0; j < valueCount; j++) {
              if(!string.IsNullOrEmpty(item)) {
                item = item + ",";
              }

              string tempStr = this.GetPropertyValue("拾い集計_品目・材料_" + j);
              if(!string.IsNullOrEmpty(tempStr)) {
                item = item + tempStr;
              }

              if(!string.IsNullOrEmpty(modelNumber)) {
                modelNumber = modelNumber + ",";
              }

              tempStr = this.GetPropertyValue("拾い集計_型番_" + j);
              if(!string.IsNullOrEmpty(tempStr)) {
                modelNumber = modelNumber + tempStr;
              }
            }
          }
          data_0.Item = item;
          data_0.ModelNumber = modelNumber;

        } else {
          data_0.Item = this.GetPropertyValue("名称");
        }


        string formatedSize = this.AggregateSize;

        // The size list is built the same way from the indexed parts-name properties, replacing
        // AggregateSize.
        if(valueCount > 1) {
          formatedSize = "";

          for(int j = 0; j < valueCount; j++) {
            if(!string.IsNullOrEmpty(formatedSize)) {
              formatedSize = formatedSize + ",";
            }
            formatedSize = formatedSize + this.GetPropertyValue("拾い集計_パーツ名_" + j);
          }
        }
        data_0.Size = formatedSize;


        if(this.EntityType == "Facility.Joint.SpiralDuctJoint") {
          data_0.Thickness = this.GetDuctThickness();
        }

        //コードより取得した継手半本
        if(StringConvert.ToBoolean(this.GetPropertyValue("HalfMate", "False")) == true) {
          data_0.Value = 0.5;
        } else {
          data_0.Value = 1;
        }

        if(valueCount > 1) {
          string unitText = "";
          // Unlike the item list, a comma is placed before every entry after the first, so
          // positions are kept. An empty unit takes the group's default unit; for example, units
          // "m" and "" give "m," followed by the default.
          for(int j = 0; j < valueCount; j++) {
            if(j >= 1) {
              unitText = unitText + ",";
            }
            if(!string.IsNullOrEmpty(this.GetPropertyValue("拾い集計_単位_" + j))) {
              unitText = unitText + this.GetPropertyValue("拾い集計_単位_" + j);
            } else { //初期値を与える
              unitText = unitText + Application.AggregateInfos.GetUnit(this.AggregateGroupKey);
            }
          }
          data_0.Unit = unitText;
        } else {
          // With no list, the unit is set only when unit property 0 exists, otherwise the row
          // keeps its default unit.
          if(!string.IsNullOrEmpty(this.GetPropertyValue("拾い集計_単位_0"))) {
            data_0.Unit = this.GetPropertyValue("拾い集計_単位_0");
          }
        }

        //当アプリケーション独自
        data_0.Destination = this.Destination;

        //RoundName、Category等のカスタマイズ
        this.SetAggregateCustomPropertyZoneData(arg, data_0);


        //単位重量
        double weight;
        // UnitWeight is set only when a weight value exists.
        if(this.GetWeight().HasValue) {
          weight = this.GetWeight().Value;
          data_0.UnitWeight = weight.ToString();
        }

        data_0.FullID = this.PartsID.FullID;

        data_0.Insulation = this.GetAggregateInsulation();

        SpotPartsTreeLanguage partsTreeLanguage = this.PartsID.GetPartsLanguage();

        // Rows for exchange-name output are added only when the joint is not marked
        // NonAggregateOption and the argument carries settings. Each row copies the main row, so
        // it keeps its floor, purpose and count.
        if((this.NonAggregateOption == false) && (arg.ExchangeNameSettings != null)) {//配部材変換出力用
          ExchangeNameSetting setting = null;
          if(this.PartsID != null && arg.ExchangeNameSettings.ContainsJoint(this.PartsID.FullID))
            setting = arg.ExchangeNameSettings.Joints[this.PartsID.FullID];

          if(setting != null && setting.Options != null) {
            string str = Application.get_ValueLists(partsTreeLanguage)["AggregateOptionName"].get_NameOfValue("継手付属品");
            // One option row is made per index up to the longer of the two lists. A missing name
            // uses the localized accessory name, and a missing size becomes empty.
            for(int i = 0; i < setting.Options.Count || i < setting.NamesOfOption.Count; i++) {
              AggregateDataPipeDuct optData;
              optData = new AggregateDataPipeDuct();
              optData.Copy(data_0);
              optData.GroupKey = "JointOption";

              if(i < setting.NamesOfOption.Count)
                optData.ModelNumber = setting.NamesOfOption[i];
              else
                optData.ModelNumber = str;


              if(i < setting.Options.Count)
                optData.Size = setting.Options[i];
              else
                optData.Size = "";


              list.Add(optData);
            }
          }

          // Up to five sub-item rows are added, one for each AggregateSubItem1 to
          // AggregateSubItem5 property present. Only the model number changes; the group key stays
          // that of the main row.
          for(int i = 1; i <= 5; i += 1) {
            if((this.ContainsProperty("AggregateSubItem" + i))) {
              AggregateDataPipeDuct datasub;
              datasub = new AggregateDataPipeDuct();
              datasub.Copy(data_0);
              datasub.ModelNumber = (this.GetPropertyValue("AggregateSubItem" + i));
              list.Add(datasub);
            }
          }
        }

        // Destination option rows are added on their own, apart from the exchange settings, so
        // both sets can appear in one result.
        if((this.NonAggregateOption == false) && this.IsDestinationOptionsEnable() == true) {//配部材変換出力用
          DestinationData destinationData = this.GetDestinationData();
          if(destinationData != null) {
            IList<string> names = destinationData.OptionNames;
            IList<string> values = destinationData.Options;
            int maxIndex = System.Math.Max(names.Count, values.Count);
            string str = Application.get_ValueLists(partsTreeLanguage)["AggregateOptionName"].get_NameOfValue("継手付属品");

            for(int i = 0; i < maxIndex; i++) {
              AggregateDataPipeDuct optData;
              optData = new AggregateDataPipeDuct();
              optData.Copy(data_0);
              optData.GroupKey = "JointOption";

              // Here an empty name also falls back to the localized accessory name, and every
              // option row counts 1 even when the main row counts 0.5.
              if(i < names.Count && !string.IsNullOrEmpty(names[i]) == true)
                optData.ModelNumber = names[i];
              else
                optData.ModelNumber = str;


              if(i < values.Count)
                optData.Size = values[i];
              else
                optData.Size = "";

              optData.Value = 1;

              list.Add(optData);
            }

          }
        }
      }
      GC.KeepAlive(this);
      // The main row is always first, followed by exchange option rows, sub-item rows and
      // destination option rows in that order.
      return list.ToArray();

    }
    #endregion
  }
}
