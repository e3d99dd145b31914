/*
 * Implements the Machine entity's behaviour on top of its base class: per-viewport offsets,
 * aggregate rows, named parameter reads and writes, property ID lists, persistence through the
 * dictionary reader and writer, and drawing marks. Many methods first test IsEndOfUse and then
 * IsElectricWireSymbol, hand those cases to their dedicated variants, and only then run the
 * general machine path. The singleOffsets dictionary maps viewport IDs to points and is the main
 * shared state. Copy, Read, Write, ReplacedEntityID and CopyViewportInfo all rebuild or edit it.
 * In this file only Copy and Read create it, so every other reader first checks it for null. Read
 * consumes the same key names that Write produces, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using PartsItem = ValleLia.Databases.PartsItem;

namespace ValleLia.Entities.Facility;

/// <summary>
/// 設備クラス
/// </summary>
public partial class Machine : FacilityEntity, IModifyOnAxis, IModifyRectangleEdge, IMachineParamChange, IModifyPieceRotate,
    IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustMachine, IDesignSymbolRotateAngle
{
    /// <summary>
    /// (Eng) Reset the single offset of the viewport.
    /// (Jpn) ビューポートの単独設置情報を解除します
    /// </summary>
    /// <param name="viewID">(Eng) viewport ID / (Jpn) ビューポートの識別ID</param>
    public override void ResetSingleOffset(uint viewID)
    {
        // A null dictionary means no viewport has an offset, so nothing happens. Backup is called
        // only when an entry for viewID really exists and is about to be removed.
        if (null != singleOffsets)
        {
            if (singleOffsets.ContainsKey(viewID))
            {
                //BackUpを取る
                Backup();
                singleOffsets.Remove(viewID);
            }
        }
    }
    /// <summary>
    /// This overload resets everything. It calls Backup unconditionally, sets DefaultSingleOffset
    /// to Point.Empty and empties the dictionary. The dictionary instance is kept rather than set
    /// to null.
    /// </summary>
    public override void ResetSingleOffset()
    {
        //BackUpを取る
        Backup();

        DefaultSingleOffset = Point.Empty;
        if (null != singleOffsets)
        {
            singleOffsets.Clear();
        }
    }

    /// <summary>
    /// (Eng) Get whether the viewport has a single offset.
    /// (Jpn) ビューポートの単独設置情報があるか取得
    /// </summary>
    /// <param name="viewID">(Eng) viewport ID / (Jpn) ビューポートの識別ID</param>
    /// <returns>(Eng) if exist "true". / (Jpn) 単独設置情報がある場合は「True」</returns>
    public override bool IsSingleOffset(uint viewID)
    {
        // The result is true only when the dictionary exists and holds viewID as a key. A null
        // dictionary counts the same as a missing entry.
        if (null != singleOffsets)
        {
            if (singleOffsets.ContainsKey(viewID))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// (Eng)check for exist style single point.
    /// (Jpn)設備の単独設置データが存在するか取得する	 
    /// </summary>
    /// <returns>(Eng) if exist "true". / (Jpn) 単独設置データがある場合は「True」</returns>
    public override bool IsSingleOffsetExistByViewport()
    {
        // The result is true when at least one viewport has an entry. Both a null dictionary and
        // an empty one give false.
        if (null != singleOffsets)
        {
            if (singleOffsets.Count != 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 単独設置情報の基礎点を変更します。
    /// </summary>
    /// <param name="scale">[新しい位置]/[元の位置]</param>
    public override void ScalingSingleOffset(double scale)
    {
        // Backup is taken before any offset is changed. The default offset is scaled even when the
        // dictionary is null.
        Backup();
        if (null != singleOffsets)
        {
            // The keys are copied to an array first, so the loop does not enumerate the live key
            // collection while values are written back through the indexer.
            foreach (uint viewID in singleOffsets.Keys.ToArray())
            {
                // Each per-viewport offset and DefaultSingleOffset are multiplied by the same
                // ratio. Per the parameter doc, the ratio is the new position divided by the old
                // one, so all offsets keep their proportions to each other.
                singleOffsets[viewID] *= scale;
            }
        }

        DefaultSingleOffset *= scale;

        //(GC.KeepAlive(値)の追加機能)
        //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
        //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
        GC.KeepAlive(this);
    }

    #region <<<< クラスメソッド >>>>>

    /// <inheritdoc />
    public override bool IsAvailableOnDesignSymbolList()
    {
        //機器オブジェクトであれば、配置図記号表示
        if (base.IsAvailableOnDesignSymbolList())
        {
            // Anything the base already accepts stays on the list. The machine and group-key
            // checks below apply only to entities the base rejected.
            return true;
        }

        //設備の場合
        if (IsMachine() == false)
        {
            // A non-machine entity rejected by the base is excluded. A machine entity is included
            // only when its AggregateGroupKey is one of the electric group keys.
            return false;
        }

        //電気・弱電の集計グループの場合は配置図記号表示
        return ValleLia.Tools.AggregateInfos.IsElectricGroupKey(this.AggregateGroupKey);
    }

    /// <inheritdoc />
    public override bool IsAlwaysPaintPrimitiveSolid(string key)
    {
        // Painterでソリッドを描く場合は線幅と色付きの線で描く
        if (key.StartsWith("EmergencyLightingEllipseAarea"))
        {
            // The first test is a prefix match, so every key beginning with that text is affected.
            // The second test needs the exact key "SpeakerRangeCircle". These two cases return
            // false and every other key returns true.
            return false;
        }
        else if (key == "SpeakerRangeCircle")
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    #endregion

    /// <summary>
    /// 機器の一部要素（パーツの見栄え変更情報）を全て解除する。
    /// </summary>
    public override void ClearPartsAlignmentInfo()
    {
        // PartsAlignmentInfo is read into a local, both fields are reset, and the local is
        // assigned back as a whole at the end. SetParameter uses the same read-modify-write
        // pattern for these fields.
        PartsAlignmentInfo work = PartsAlignmentInfo;

        //盤の寸法補正を解除
        work.Scale = 1.0;

        // パーツの左右反転を解除
        work.ReverseX = false;

        PartsAlignmentInfo = work;
    }

    #region <<<< プロパティ >>>>>
    /// <summary>
    /// 文字列形式での属性情報名称、属性情報名称+属性情報記号を取得する。
    /// </summary>
    public override string EntityType
    {
        get
        {
            // This returns the same text as ToString, namely EntityTypeName.
            return EntityTypeName;
        }
    }

    /// <inheritdoc />
    public override string ToolTipMessage
    {
        get
        {
            // Wire-symbol machines get their own tooltip text. All other machines use the base
            // tooltip.
            if (IsElectricWireSymbol())
            {
                return this.ToolTipMessage_ElectricWireSymbol;
            }
            else
            {
                return base.ToolTipMessage;
            }
        }
    }

    /// <inheritdoc />
    public override bool EnableAggregate
    {
        get
        {
            // Machine always reports itself as aggregatable, whatever its kind.
            return true;
        }
    }

    /// <inheritdoc />
    public override string AggregateModelNumber
    {
        get
        {
            // This passes false, so the aggregate model number is read without ignoring external
            // properties.
            return GetAggregateModelNumber(false);
        }
    }

    /// <inheritdoc />
    public override bool EnabledPropertyElectricAttribute
    {
        get
        {
            //●建築の場合は属性を削除する
            if (IsArchitecture())
            {
                // The architecture test comes first, so an architecture entity hides the attribute
                // whatever its group key. The "Mount" comparison is an exact, case-sensitive
                // string match. All remaining cases fall through to the base rule.
                return false;
            }

            //集計グループキーが"Mount"の時に属性情報を表示させない
            string key = @"Mount";
            if (this.AggregateGroupKey == key)
            {
                return false;
            }

            return base.EnabledPropertyElectricAttribute;
        }
    }
    #endregion

    #region <<<< メソッド >>>>>
    /// <summary>
    /// 集計型番を取得する。
    /// </summary>
    /// <param name="ignoreExternalProperty">外部プロパティを無視するなら <see langword="true"/>。</param>
    /// <returns>
    /// 集計型番。
    /// </returns>
    public override string GetAggregateModelNumber([MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty)
    {
        // The value is looked up under the "型番" key with an empty default, and the caller's flag
        // is forwarded unchanged.
        return GetAggregateValue("型番", "", ignoreExternalProperty);
    }

    /// <inheritdoc />
    public override ValleLia.Tools.StringCollection GetAggregateKeys()
    {
        //▼表示図記号（集計上でのパーツ（機器）ではない。）の場合
        if (IsEndOfUse())
        {
            // The order of the tests decides which branch wins. An entity that is both end-of-use
            // and a wire symbol takes the end-of-use keys.
            return GetAggregateKeys_EndOfUse();
        }
        //▼IF（使用終了線記号）の場合
        else if (IsElectricWireSymbol())
        {
            return GetAggregateKeys_ElectricWireSymbol();
        }
        //▼照明器具・設備記号・器具配置専用の場合
        else if (IsLikeMachine())
        {
            // Like-machine entities get five fixed keys in this order: the three group keys, then
            // MachineName, then ModelNumber. The group names match the Group1 to Group3 names that
            // GetParameter answers.
            var groupKeys = new ValleLia.Tools.StringCollection();
            groupKeys.Add("Group1");
            groupKeys.Add("Group2");
            groupKeys.Add("Group3");
            groupKeys.Add("MachineName");
            groupKeys.Add("ModelNumber");

            //(GC.KeepAlive(値)の追加機能)
            //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
            //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
            GC.KeepAlive(this);

            return groupKeys;
        }

        //▼上記以外
        return base.GetAggregateKeys();
    }

    /// <inheritdoc />
    public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile, AggregateZones zones)
    {
        //▲IF（使用終了線記号）の場合
        if (IsElectricWireSymbol())
        {
            // Wire symbols build their rows before the parts-item check, so they do not need a
            // parts item.
            return GetAggregateData_ElectricWireSymbol(arg, aggregateFile, zones);
        }

        //(集計データを生成して配信)
        //パーツ部材情報が存在しない場合は、下記不要なので落とす
        if (GetPartsItem() == null)
        {
            // With no parts item the method returns null, not an empty array. Callers must handle
            // both a null result and a one-element array.
            return null;
        }

        //既存の集計方法
        //(集計上のグループを決める)
        var groupKey = AggregateGroupKey;
        // When aggregateFile is null there is no group filtering, and any group key produces a
        // row. When a file is given, a group key the file does not contain gives null.
        if (aggregateFile != null)
        {
            //集計上でのグループでの集計対象情報ではない時
            if (!aggregateFile.ContainsGroupKey(groupKey))
            {
                //(GC.KeepAlive(値)の追加機能)
                //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
                //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
                GC.KeepAlive(this);

                return null;
            }
        }

        // 集計データ
        var result = new AggregateData[1];

        // ●建築機器の場合
        if (this.IsArchitecture())
        {
            //▼建築における機器オブジェクトの場合
            var detailArchitecture = new AggregateDataArchitecture();

            // 戻り値にセット
            result[0] = detailArchitecture;

            // ▼//集計上でのグループ情報
            detailArchitecture.GroupKey = this.AggregateGroupKey;

            // ▼集計グループ（集計上でのグループ名称を取得する）
            detailArchitecture.AssortGroup =
                this.GetAggregateGroupName(AggregateBunruiKey, this.AggregateGroupKey);

            //▼FacilityEntityから継承したプロパティ情報
            var layer = this.FindLayer(this.LayerID);
            // FindLayer may find no layer. The layer name then stays empty instead of failing. The
            // machine branch below repeats the same rule.
            string layerName = "";
            if (layer != null)
            {
                layerName = layer.Name;
            }

            //▼レイヤー名を集計情報にセット
            detailArchitecture.Layer = layerName;

            //▼フロア名を集計情報にセット
            detailArchitecture.Floor = this.BaseFloorAggregate;

            //▼グループ１を集計情報にセット
            detailArchitecture.Group1 = this.AggregateGroup1;

            // ▼設備名を集計情報にセット
            detailArchitecture.MachineName = this.AggregateMachineName;

            // ▼型番を集計情報にセット
            detailArchitecture.ModelNumber = this.AggregateModelNumber;

            //▼建築は数量を1固定とする
            detailArchitecture.Value = 1;

            // カスタム集計項目を設定する
            SetAggregateCustomPropertyZoneData(arg, detailArchitecture);
        }
        else
        {
            //▼設備の場合
            var detail = new AggregateDataMachine();

            // 戻り値にセット
            result[0] = detail;

            // ▼//集計上でのグループ情報
            detail.GroupKey = this.AggregateGroupKey;

            // ▼集計グループ（集計上でのグループ名称を取得する）
            detail.AssortGroup =
                this.GetAggregateGroupName(AggregateBunruiKey, this.AggregateGroupKey);

            //▼FacilityEntityから継承したプロパティ情報
            var layer = this.FindLayer(this.LayerID);
            string layerName = "";
            if (layer != null)
            {
                layerName = layer.Name;
            }

            //▼レイヤー名を集計情報にセット
            detail.Layer = layerName;

            //▼フロア名を集計情報にセット
            detail.Floor = this.BaseFloorAggregate;

            //▼グループ１を集計情報にセット
            detail.Group1 = this.AggregateGroup1;

            //▼グループ２を集計情報にセット
            detail.Group2 = this.AggregateGroup2;

            //▼グループ３を集計情報にセット
            detail.Group3 = this.AggregateGroup3;

            // ▼設備名を集計情報にセット
            detail.MachineName = this.AggregateMachineName;

            // ▼型番を集計情報にセット
            detail.ModelNumber = this.AggregateModelNumber;

            //▼機器番号を集計情報にセット
            detail.PartsCode = this.PartsCode;
            // The placeholder text is used only when aggregateFile is given. Without a file, the
            // raw PartsCode is kept even if it is null or blank. For example, a PartsCode of "  "
            // with a file gives "[機器番号未設定]".
            if (aggregateFile != null)
            {
                if (string.IsNullOrWhiteSpace(this.PartsCode))
                {
                    detail.PartsCode = "[機器番号未設定]";
                }
            }

            //▼回路番号を集計情報にセット
            detail.CircuitNumber = this.ElCircuitNumberName;
            // The circuit number follows the same rule: it gets a placeholder only when a file is
            // present and the name is blank.
            if (aggregateFile != null)
            {
                if (string.IsNullOrWhiteSpace(this.ElCircuitNumberName))
                {
                    detail.CircuitNumber = "[回路番号未設定]";
                }
            }

            // The value stays empty for entities without blink partitions, so with a file they get
            // the placeholder. Without a file, BlinkPartition is never assigned at all.
            string value = "";
            if (this.IsBlinkPartitionEntity())
            {
                value = GetPropertyValue("ElAppliances.BlinkPartition", "");
            }

            //▼点滅区分を集計情報にセット
            if (aggregateFile != null)
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    detail.BlinkPartition = value;
                }
                else
                {
                    detail.BlinkPartition = "[点滅区分未設定]";
                }
            }

            //▼設備は数量を1固定とする
            detail.Value = 1;

            //▼カスタム集計項目を設定する
            SetAggregateCustomPropertyZoneData(arg, detail);

            //▼部材情報の集計を行うか
            if (IsMachineAggregate())
            {
                // パーツ部材情報ゾーンを設定する
                SetAggregatePartsInformationData(arg, detail);
            }
        }

        // 副符号記号情報の集計
        this.AddSymbolSubScriptAggregateNotes(result);

        // Subscript symbol notes are added after either branch has filled result[0]. Architecture
        // rows and machine rows therefore both get them.
        return result;
    }

    /// <inheritdoc />
    public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
    {
        // PartsID is null-checked before the box tests. Meter, valve and watering-plug boxes map
        // to the valve classes under schema Ver4. Under other schema versions they map to
        // IfcDistributionElement with no TypeClass set.
        if (PartsID != null && (PartsID.IsMeterBox() || PartsID.IsValveBox() || PartsID.IsWateringPlugBox()))
        {
            var entityClass = new IfcEntityClass(schemaVersion);
            if (schemaVersion == IfcSchemaVersionInfo.Versions.Ver4)
            {
                entityClass.EntityClass = "IfcValve";
                entityClass.TypeClass = "IfcValveType";
            }
            else
            {
                entityClass.EntityClass = "IfcDistributionElement";
            }
            // The entity infos are initialised only after the class names are set. For parts that
            // are not boxes, the base class decides.
            entityClass.InitIfcEntityInfos();

            //(GC.KeepAlive(値)の追加機能)
            //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
            //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
            GC.KeepAlive(this);

            return entityClass;
        }
        return base.GetIfcEntityClass(representationType, schemaVersion);
    }
    /// <summary>
    /// オブジェクトのコピーを作成する
    /// </summary>
    /// <returns></returns>
    public override DbEntity Clone()
    {
        // Clone builds a fresh Machine and fills it through Copy. The copy therefore gets the base
        // members as well as the machine-specific ones.
        var copy = new Machine();
        copy.Copy(this);
        return copy;
    }

    /// <summary>
    /// 指定エンティティからメンバを複製
    /// </summary>
    /// <param name="sourceEntity">複製元エンティティ</param>
    public override void Copy(DbEntity sourceEntity)
    {
        base.Copy(sourceEntity);

        // When the source is not a Machine, only the base members are copied. The machine-specific
        // fields keep their current values.
        var source = sourceEntity as Machine;
        if (source == null)
        {
            return;
        }

        this.singleOffset = source.singleOffset;

        // The target's own dictionary is created if missing and then cleared. Entries are copied
        // one by one, so the two entities never share a dictionary instance and old entries do not
        // survive.
        if (singleOffsets == null)
        {
            singleOffsets = new Dictionary<uint, Point>();
        }

        singleOffsets.Clear();

        if (source.singleOffsets != null)
        {
            foreach (var id in source.singleOffsets.Keys)
            {
                var p = source.singleOffsets[id];
                singleOffsets[id] = p;
            }
        }
        this.isDefaultSingleOffsetSimplePaperScale = source.isDefaultSingleOffsetSimplePaperScale;

        this.singlePlaneDisp = source.SinglePlaneDisp;

        // The main ratio is copied into the existing object. The optional H ratio is cloned when
        // the source has one, and set to null otherwise.
        this.symbolRatioByViewScale.Copy(source.symbolRatioByViewScale);
        SymbolRatioByViewScale ratio = source.symbolRatioByViewScaleH;
        if (ratio != null)
        {
            this.symbolRatioByViewScaleH = ratio.Clone();
        }
        else
        {
            this.symbolRatioByViewScaleH = null;
        }

        // The wire-symbol data is cleared first. It is rebuilt as a new instance only when the
        // source has one, so the copy never refers to the source's object.
        this.electricWireSymbolData = null;
        if (source.ElectricWireSymbolData != null)
        {
            this.electricWireSymbolData = new ElectricWireSymbolData();
            this.electricWireSymbolData.Copy(source.ElectricWireSymbolData);
        }

        this.designSymbolRotateAngle = source.designSymbolRotateAngle;
    }

    /// <inheritdoc />
    public override void Read(DictionaryReader reader)
    {
        // Base members are read first, then the machine fields under their own keys.
        base.Read(reader);

        reader.ReadPoint("SingleOffset", ref this.singleOffset);

        // A new dictionary replaces the old one on every Read, so entries from before the load are
        // dropped.
        singleOffsets = new Dictionary<uint, Point>();

        int count = 0;
        reader.ReadInt32("SingleOffsetsCount", ref count);
        // Entries are stored under indexed keys. For example, a count of 2 reads SingleOffsetID.0
        // and SingleOffset.0, then SingleOffsetID.1 and SingleOffset.1. A repeated ID overwrites
        // the earlier entry, and a count of 0 leaves the dictionary empty.
        for (int i = 0; i < count; i++)
        {
            uint id = 0;
            Point singleOffset = new Point(0, 0, 0);
            reader.ReadID("SingleOffsetID." + i, ref id);
            reader.ReadPoint("SingleOffset." + i, ref singleOffset);
            singleOffsets[id] = singleOffset;
        }

        reader.ReadBoolean("IsDefaultSingleOffsetSimplePaperScale", ref this.isDefaultSingleOffsetSimplePaperScale);
        reader.ReadBoolean("SinglePlaneDisp", ref this.singlePlaneDisp);
        bool existsElectricWireSymbolData = false;
        reader.ReadBoolean("ElectricWireSymbolData", ref existsElectricWireSymbolData);
        // The wire-symbol data is created only when the flag reads true. Otherwise the field keeps
        // whatever it held before Read.
        if (existsElectricWireSymbolData)
        {
            var electricWireSymbolData = new ElectricWireSymbolData();
            this.electricWireSymbolData = electricWireSymbolData;
            electricWireSymbolData.Read(reader, "Machine");
        }

        //場コードオブジェクトの場コードに指定された尺標情報
        this.symbolRatioByViewScale.Read(reader, "SymbolRatioByViewScale.");
        var ratio = new SymbolRatioByViewScale();
        // The H ratio is assigned only when its Read reports success. Otherwise the existing
        // symbolRatioByViewScaleH stays in place.
        if (ratio.Read(reader, "SymbolRatioByViewScaleH."))
        {
            this.symbolRatioByViewScaleH = ratio;
        }

        reader.ReadDouble("DesignSymbolRotateAngle", ref this.designSymbolRotateAngle);
    }

    /// <inheritdoc />
    public override void Write(DictionaryWriter writer)
    {
        base.Write(writer);

        writer.WritePoint("SingleOffset", this.singleOffset);

        if (singleOffsets != null)
        {
            // The index i numbers the entries in enumeration order and ends equal to the number
            // written. The count written afterwards therefore matches the indices Read walks. A
            // null dictionary writes a count of 0.
            int i = 0;
            foreach (uint id in singleOffsets.Keys)
            {
                writer.WriteID("SingleOffsetID." + i, id);
                Point singleOffset = singleOffsets[id];
                writer.WritePoint("SingleOffset." + i, singleOffset);
                i++;
            }
            writer.WriteInt32("SingleOffsetsCount", i);
        }
        else
        {
            writer.WriteInt32("SingleOffsetsCount", 0);
        }

        writer.WriteBoolean("IsDefaultSingleOffsetSimplePaperScale", this.isDefaultSingleOffsetSimplePaperScale);
        writer.WriteBoolean("SinglePlaneDisp", this.singlePlaneDisp);

        // The flag and the data, under the "Machine" prefix, are written only when the data
        // exists. This is the same order Read consumes them in.
        if (this.electricWireSymbolData != null)
        {
            writer.WriteBoolean("ElectricWireSymbolData", true);
            this.electricWireSymbolData.Write(writer, "Machine");
        }

        this.symbolRatioByViewScale.Write(writer, "SymbolRatioByViewScale.");
        // The H ratio is written only when single-size-axis properties are enabled and the ratio
        // exists.
        if (this.EnablePropertySingleSizeAxis)
        {
            if (null != this.symbolRatioByViewScaleH)
            {
                this.symbolRatioByViewScaleH.Write(writer, "SymbolRatioByViewScaleH.");
            }
        }

        writer.WriteDouble("DesignSymbolRotateAngle", this.designSymbolRotateAngle);
    }
    /// <summary>
    /// 文字列名称で、機器に情報を取得する。
    /// </summary>
    /// <param name="name">名称</param>
    /// <param name="value">出力時の型番</param>
    /// <returns>true:成功</returns> 
    public override bool GetParameter(string name, ref string value)
    {
        // ▼表示図記号（集計上でのパーツ（機器）ではない。）の場合
        //▼集計上でのパーツ（機器）ではない。
        if (IsEndOfUse())
        {
            // End-of-use entities and wire symbols answer through their own parameter tables and
            // never reach the cases below.
            return GetParameter_EndOfUse(name, ref value);
        }
        //▼IF（使用終了線記号）の場合
        else if (IsElectricWireSymbol())
        {
            return GetParameter_ElectricWireSymbol(name, ref value);
        }

        // 数量数計算方式名称(常に空を返す)
        if (StringConvert.GetParameterName(name) == "PurposeType")
        {
            // Only this check normalises the name through GetParameterName; the later checks
            // compare the name as given. PurposeType always gives an empty string and returns
            // true.
            value = "";

            //(GC.KeepAlive(値)の追加機能)
            //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
            //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
            GC.KeepAlive(this);
            return true;
        }

        // 名称を取得する
        if (base.GetParameter(name, ref value))
        {
            // The base class is asked first, so any name it handles never reaches the
            // machine-specific cases.
            return true;
        }
        else if (name == "Machine")
        {
            // 属性内容設定時のみ指定される名称
            value = this.get_PartsSystemData("名称");
            // "Machine" returns the "名称" entry of the parts system data.
            return true;
        }

        PartsItem workPartsItem;
        if (name == "Group1")
        {
            // Each group name returns true even when there is no parts item, and value is then
            // left unchanged. For example, GetParameter("Group2", ref v) with no parts item
            // returns true and v keeps its old text.
            workPartsItem = this.GetPartsItem();
            if ((null == workPartsItem) == false)
            {
                // 集計グループ(Group1)
                value = workPartsItem.GetPropertyValue("大分類");
            }

            return true;
        }
        else if (name == "Group2")
        {
            workPartsItem = this.GetPartsItem();
            if ((null == workPartsItem) == false)
            {
                // 集計グループ(Group2)
                value = workPartsItem.GetPropertyValue("中分類");
            }

            return true;
        }
        else if (name == "Group3")
        {
            workPartsItem = this.GetPartsItem();
            if ((null == workPartsItem) == false)
            {
                // 集計グループ(Group3)
                value = workPartsItem.GetPropertyValue("小分類");
            }

            return true;
        }
        else if (name == "BasePoint")
        {
            // 部品基礎点を文字列配列形式に変換
            Point work = this.BasePoint;
            // The base point is converted with Point.ToString. SetParameter parses the same text
            // back with Point.Parse.
            value = work.ToString();
            return true;
        }
        else if (name == "FormatedSize")
        {
            // 寸法文字列(寸法W x 奥行D)
            value = this.Appellation;
            return true;
        }
        else if (name == "PartsReverse")
        {
            // 盤の寸法左右反転
            PartsAlignmentInfo partsAlignmentInfo = this.PartsAlignmentInfo;
            bool reverseX = partsAlignmentInfo.ReverseX;
            // The bool and double values become text through ToString. SetParameter converts them
            // back through StringConvert.
            value = reverseX.ToString();
            return true;
        }
        else if (name == "PartsScale")
        {
            // 盤の寸法倍率
            PartsAlignmentInfo partsAlignmentInfo = this.PartsAlignmentInfo;
            double scale = partsAlignmentInfo.Scale;
            value = scale.ToString();
            return true;
        }
        else if (name == "SinglePlaneDisp")
        {
            // 片上面表示か
            bool isEnableDisp = this.SinglePlaneDisp;
            value = isEnableDisp.ToString();
            return true;
        }
        else if (name == "DesignSymbolRotateAngle")
        {
            //配置図記号の回転角度（ラジアン単位）
            double rotateAngle = this.DesignSymbolRotateAngle;
            // The angle is reported in radians, as stored.
            value = rotateAngle.ToString();
            return true;
        }

        //(GC.KeepAlive(値)の追加機能)
        //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
        //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
        GC.KeepAlive(this);

        // Any name not handled above, or by the base class, returns false.
        return false;
    }

    /// <summary>
    /// 文字列で名称、値を設定します
    /// </summary>
    /// <param name="name">名称</param>
    /// <param name="value">値</param>
    /// <returns>成功時は<c>true</c></returns>
    public override bool SetParameter(string name, string value)
    {
        //▼集計上でのパーツ（機器）ではない。
        if (IsEndOfUse())
        {
            // The dispatch order is the same as in GetParameter: end-of-use entities first, then
            // wire symbols.
            return SetParameter_EndOfUse(name, value);
        }
        //▼IF（使用終了線記号）の場合
        else if (IsElectricWireSymbol())
        {
            return SetParameter_ElectricWireSymbol(name, value);
        }

        PartsID partsId = this.PartsID;
        if (partsId.IsRefrigerantPipeRackStand())
        {
            // These checks run before base.SetParameter, so a rejected value never reaches the
            // base class. For a rack stand, X must be at least twice parameter ①. For example,
            // with ① = 150, X = 250 is rejected because 250 < 300, while X = 300 is accepted.
            if (name == "パラメータＸ")
            {
                double parameterIType = GetParameterDouble("パラメータ①");
                if (StringConvert.ToDouble(value) < parameterIType * 2)
                {
                    //(GC.KeepAlive(値)の追加機能)
                    //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
                    //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
                    GC.KeepAlive(this);

                    return false;
                }
            }
            else if (name == "パラメータＹ")
            {
                // Y must be strictly positive. Both 0 and negative values return false.
                if (StringConvert.ToDouble(value) <= 0)
                {
                    //(GC.KeepAlive(値)の追加機能)
                    //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
                    //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
                    GC.KeepAlive(this);

                    return false;
                }
            }
        }
        else if (partsId.IsPipeCoverStraightRectangle() || partsId.IsPipeCoverStraightCircle())
        {
            // The checked parameter depends on the shape: Z for a rectangular pipe cover and Y for
            // a circular one. The value must be greater than 0.
            if ((partsId.IsPipeCoverStraightRectangle() && name == "パラメータＺ") || (partsId.IsPipeCoverStraightCircle() && name == "パラメータＹ")) // 耐火被覆付直管_矩形 or 耐火被覆付直管_円形
            {
                if (0 >= StringConvert.ToDouble(value))
                {
                    // パラメータが0以下ならば不正
                    //(GC.KeepAlive(値)の追加機能)
                    //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
                    //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
                    GC. KeepAlive(this);

                    return false;
                }
            }
        }

        // パラメータの設定を行う
        if (base.SetParameter(name, value))
        {
            // The base class gets the name first. Only names it does not handle are tried below.
            return true;
        }

        // handled becomes false only in the final else, so any name matched below returns true.
        bool handled = true;
        if (name == "BasePoint")
        {
            //  部品基礎点を登録
            Point work = Point.Parse(value);
            // The text is expected in the form GetParameter produces for BasePoint.
            BasePoint = work;
        }
        else if (name == "PartsReverse")
        {
            //▼IF（使用終了線記号）の場合
            if (IsElectricWireSymbol())
            {
                //(GC.KeepAlive(値)の追加機能)
                //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
                //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
                GC. KeepAlive(this);

                return true;
            }
            //盤の寸法左右反転
            PartsAlignmentInfo partsAlignmentInfo = this.PartsAlignmentInfo;
            // The alignment info is changed on a local copy and assigned back, the same pattern
            // ClearPartsAlignmentInfo uses.
            partsAlignmentInfo.ReverseX = StringConvert.ToBoolean(value);
            PartsAlignmentInfo = partsAlignmentInfo;
        }
        else if (name == "PartsScale")
        {
            //盤の寸法倍率
            PartsAlignmentInfo partsAlignmentInfo = this.PartsAlignmentInfo;
            partsAlignmentInfo.Scale = StringConvert.ToDouble(value);
            PartsAlignmentInfo = partsAlignmentInfo;
        }
        else if (name == "SinglePlaneDisp")
        {
            //片上面表示
            this.SinglePlaneDisp = StringConvert.ToBoolean(value);
        }
        else if (name == "DesignSymbolRotateAngle")
        {
            // 配置図記号の回転角度（ラジアン単位）
            this.DesignSymbolRotateAngle = StringConvert.ToDouble(value);
        }
        else
        {
            // An unknown name changes nothing and returns false.
            handled = false;
        }

        //(GC.KeepAlive(値)の追加機能)
        //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
        //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
        GC. KeepAlive(this);

        return handled;
    }

    /// <inheritdoc />
    public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
    {
        //▼集計上でのパーツ（機器）ではない。
        if (IsEndOfUse())
        {
            // End-of-use entities and wire symbols build their whole ID list elsewhere.
            return GetPropertyIDs_EndOfUse(arg);
        }
        //▼IF（使用終了線記号）の場合
        else if (IsElectricWireSymbol())
        {
            return GetPropertyIDs_ElectricWireSymbol(arg);
        }

        // The base list is edited in place. Purpose.PurposeMark and SingleMark.SingleScale are
        // removed, and the fixed geometry, format and single-mark IDs are added.
        System.Collections.Specialized.StringCollection ids = base.GetPropertyIDs(arg);
        // "用途記号"を非表示
        ids.Remove("Purpose.PurposeMark");

        // パーツの左右反転を追加
        ids.Add("Geometry.PartsReverse");

        // パーツの寸法補正を追加(設備用)
        ids.Add("Geometry.PartsScale");

        // 寸法文字列を追加
        ids.Add("FormatedString.FormatedSize");

        // 片上面表示かを追加
        ids.Add("SingleMark.SinglePlaneDisp");

        // 配置図記号の回転角度（ラジアン単位）を追加
        if (IsDesignSymbol())
        {
            // The rotate-angle ID appears only for design symbols.
            ids.Add("SingleMark.DesignSymbolRotateAngle");
        }

        // 単独表示倍率を削除
        ids.Remove("SingleMark.SingleScale");
        // 設備記号表示倍率Hを追加
        if (this.EnablePropertySingleScale)
        {
            // When single scaling is enabled, the list gets either the W/H pair or the single
            // SymbolRatio ID, never both. When it is disabled, none of them is added.
            if (this.EnablePropertySingleSizeAxis)
            {
                ids.Add("SingleMark.SymbolRatioW");
                ids.Add("SingleMark.SymbolRatioH");
            }
            else
            {
                ids.Add("SingleMark.SymbolRatio");
            }
        }

        //(GC.KeepAlive(値)の追加機能)
        //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
        //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
        GC. KeepAlive(this);

        // The edited list is merged with the external parts property IDs before it is returned.
        return UnionExternalPartsPropertyIDs(ids);
    }

    /// <inheritdoc />
    public override void ReplacedEntityID(ReplacedInformation info)
    {
        //▼集計上でのパーツ（機器）ではない。
        if (IsEndOfUse())
        {
            // End-of-use entities use only the base replacement and skip the offset remapping
            // below.
            base.ReplacedEntityID(info);
            return;
        }
        //▼IF（使用終了線記号）の場合
        else if (IsElectricWireSymbol())
        {
            ReplacedEntityID_ElectricWireSymbol(info);
            return;
        }

        //部材登録など、既存のエンティティを上書きした場合、
        //スナップ付けされている入力点情報を更新する。
        base.ReplacedEntityID(info);

        // 単独設置情報
        if (this.singleOffsets != null && this.singleOffsets.Count > 0)
        {
            // existCopy records whether the old dictionary had an entry for the copied viewport.
            bool existCopy = false;

            // 単独設置情報のビューポートIDを入れ替える(コピーの場合なければViewPortSameNamesのID、ＣＡＤの場合も同じ処理）
            Dictionary<uint, Point> work = this.singleOffsets;
            // The old entries are kept in work and the field gets an empty dictionary. Only
            // entries whose ID appears in info.Dictionary carry over, under their mapped ID. For
            // example, {5:A, 9:B} with the mapping {5→12} and CopyViewportID 9 gives {12:A}, with
            // copySingleOffset = B and existCopy true.
            this.singleOffsets = new Dictionary<uint, Point>(); ;
            Point copySingleOffset = new Point();
            foreach (uint id in work.Keys)
            {
                if (id == info.CopyViewportID)
                {
                    copySingleOffset = work[id];
                    existCopy = true;
                }
                if (info.Dictionary.ContainsKey(id))
                {
                    Point setSingleOffset = work[id];
                    this.singleOffsets[info.Dictionary[id]] = setSingleOffset;
                }
            }

            // A CopyViewportID of 0 skips the same-name handling entirely.
            if (info.CopyViewportID != 0)
            {
                // If the copied viewport had an offset, every nonzero same-name ID receives it.
                // Continuing the example with ViewportSameNameIDs {20, 0}, the result is {12:A,
                // 20:B}.
                if (existCopy == true)
                {
                    // コピーした独自ビューポートを持つ
                    // コピーが含まれているリストの場合はコピー時の値で設置座標を初期化
                    foreach (uint id in info.ViewportSameNameIDs)
                    {
                        if (id != 0)
                        {
                            this.singleOffsets[id] = copySingleOffset;
                        }
                    }
                }
                else
                {
                    // 独自ビューポートを持たない
                    // コピーが含まれているリストの場合は該当ビューポートを削除
                    foreach (uint id in info.ViewportSameNameIDs)
                    {
                        // Without an offset for the copied viewport, every nonzero same-name ID
                        // loses any offset it had.
                        if (id != 0)
                        {
                            if (this.singleOffsets.ContainsKey(id))
                            {
                                this.singleOffsets.Remove(id);
                            }
                        }
                    }
                }
            }
        }

        //(GC.KeepAlive(値)の追加機能)
        //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
        //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
        GC. KeepAlive(this);
    }

    /// <inheritdoc />
    public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
    {
        //▼集計上でのパーツ（機器）ではない。
        if (IsEndOfUse())
        {
            base.CopyViewportInfo(sourceViewportID, copyViewportID);
            return;
        }
        //▼IF（使用終了線記号）の場合
        else if (IsElectricWireSymbol())
        {
            CopyViewportInfo_ElectricWireSymbol(sourceViewportID, copyViewportID);
            return;
        }

        // The base copies its own viewport data first. Backup runs in PreviousEntityOnly mode
        // before the offsets change.
        base.CopyViewportInfo(sourceViewportID, copyViewportID);
        Backup(BackupHiddenLinesMode.PreviousEntityOnly);

        // 単独設置情報
        if (this.singleOffsets != null)
        {
            // コピー対象から削除する
            if (this.singleOffsets.ContainsKey(copyViewportID))
            {
                // The target entry is removed first, so the Add below cannot hit a duplicate key.
                // If the source has no entry, the target ends up with none.
                this.singleOffsets.Remove(copyViewportID);
            }

            // コピー先に追加する
            if (this.singleOffsets.ContainsKey(sourceViewportID))
            {
                Point data = this.singleOffsets[sourceViewportID];
                this.singleOffsets.Add(copyViewportID, data);
            }
        }

        //(GC.KeepAlive(値)の追加機能)
        //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
        //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
        GC.KeepAlive(this);
    }

    /// <inheritdoc />
    public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
    {
        // The base handler has priority. The access-door handler runs only when the base did not
        // handle the linkage.
        if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2))
        {
            return true;
        }

        //▼アクセスドアの連携
        else if (this.NotifyLinkage_AccessDoor(linkageName, senderEntity, parameter1, parameter2))
        {
            return true;
        }

        return false;
    }

    /// <inheritdoc />
    public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
    {
        // Deletion follows the same order: the base first, then the access-door handler.
        if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
        {
            return true;
        }

        //▼アクセスドアの連携削除
        else if (this.NotifyDeletedLinkage_AccessDoor(linkageName, senderEntity, parameter1, parameter2))
        {
            return true;
        }

        return false;
    }

    /// <inheritdoc />
    public override void AfterNotifyLinkedEntity()
    {
        // アクセスドア情報が設定しているか?
        this.AfterNotifyLinkedEntity_AccessDoor();
    }

    /// <inheritdoc />
    public override uint GetExpSelArticleMarkMaterial()
    {
        //▲IF（使用終了線記号）の場合
        if (this.IsElectricWireSymbol())
        {
            if (ElectricWireSymbolArticleMarkInfoID == uint.MaxValue)
            {
                return uint.MaxValue;
            }

            return ElectricWireSymbolArticleMarkInfoID;
        }

        // Only wire symbols report their article-mark material ID. Every other machine returns
        // uint.MaxValue.
        return uint.MaxValue;
    }

    /// <inheritdoc />
    public override ArticleMarkDetail GetExpSelArticleMark()
    {
        // The wire-symbol detail is returned without checking IsElectricWireSymbol, unlike
        // GetExpSelArticleMarkMaterial.
        return ElectricWireSymbolArticleMarkDetail;
    }

    /// <inheritdoc />
    public override uint GetExpSelConstruct()
    {
        // The construct division ID is likewise returned for every machine.
        return ElectricWireSymbolConstructDivisionID;
    }

    /// <inheritdoc />
    public override void GetParameterForRebroScript(List<Tuple<string, string>> @params, uint viewportID)
    {
        // Parameters are appended in a fixed order: PartsID, Layer, Height, Floor and SD, then the
        // optional EquipNum, BranchNum and Rotate. Height uses the "0.##" format, so 2400.456
        // becomes "2400.46" and 3000 becomes "3000".
        @params.Add(Tuple.Create<string, string>("PartsID", this.PartsID.FullID));
        //レイヤ名
        @params.Add(Tuple.Create<string, string>("Layer", this.LayerName));
        //高さ
        @params.Add(Tuple.Create<string, string>("Height", this.BasePoint.Z.ToString("0.##")));
        //フロア
        @params.Add(Tuple.Create<string, string>("Floor", this.BaseFloorName));
        //SD
        if (IsSingle(viewportID))
        {
            // SD is "Single" when IsSingle is true for this viewport, and "Double" otherwise.
            @params.Add(Tuple.Create<string, string>("SD", "Single"));
        }
        else
        {
            @params.Add(Tuple.Create<string, string>("SD", "Double"));
        }

        // A null or empty code omits the entry entirely instead of adding an empty value.
        if (!string.IsNullOrEmpty(this.PartsCode))
        {
            // 機器番号
            @params.Add(Tuple.Create<string, string>("EquipNum", this.PartsCode));
        }

        if (!string.IsNullOrEmpty(this.PartsSubCode))
        {
            // 枝番
            @params.Add(Tuple.Create<string, string>("BranchNum", this.PartsSubCode));
        }

        // 設備の向き
        var zAxis = Point.ZVector;
        var normal = this.Normal;
        // Rotate is added only when the normal is near the Z vector. The angle is the XY angle of
        // Vector, formatted with "0.##".
        if (normal.IsNear(zAxis))
        {
            Point basePoint = this.Vector;
            double angle = basePoint.AngleXY();
            @params.Add(Tuple.Create<string, string>("Rotate", angle.ToString("0.##")));
        }
    }

    /// <summary>
    /// (Eng)Clculate the drawing entity.
    /// (Jpn)描画エンティティを計算する
    /// </summary>
    /// <param name="drawingSurface">(Eng)drawing area info
    /// (Jpn)描画領域情報</param>
    /// <returns>(Eng)Drawing entity
    /// (Jpn)描画エンティティ</returns>
    public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
    {
        // When the base produces no entity, no marks are added and null is returned.
        var entity = base.CreateDrawEntity(drawingSurface);
        if (entity == null)
        {
            return null;
        }

        // 挿入点
        Point basePoint = this.BasePoint;
        // The point is multiplied by the surface matrix first and then by the surface scale.
        // Without a surface, model coordinates are used as they are.
        if (drawingSurface != null)
        {
            Matrix matrix = drawingSurface.TransformMatrix;
            basePoint *= matrix;
            basePoint *= drawingSurface.TransformScale;
        }

        // 入力点
        var point = new GdiPointItem();
        // The insertion point becomes a hidden Mark01 mark that carries the entity's pen color.
        // The search-point marks below do not copy the color.
        point.Hide = true;
        point.PenColor = this.PenColor;             // 色情報を複写しておく
        System.Drawing.PointF pointf1 = (System.Drawing.PointF)basePoint;
        point.Point = pointf1;
        point.Type = PointMark.Type.Mark01;
        entity.AddGdiItem(point);

        //関連
        if (this.canSingleDepiction(drawingSurface) == false && SearchPoints != null)
        {
            // Search-point marks are added only when single depiction is not possible and
            // SearchPoints exists. Each point is transformed the same way as the base point.
            for (var i = 0; i < SearchPoints.Count; i++)
            {
                Point snap = SearchPoints[i];
                if (drawingSurface != null)
                {
                    Matrix matrix = drawingSurface.TransformMatrix;
                    snap *= matrix;
                    snap *= drawingSurface.TransformScale;
                }

                point = new GdiPointItem();
                point.Hide = true;
                System.Drawing.PointF pointf2 = (System.Drawing.PointF)snap;
                point.Point = pointf2;
                point.Type = PointMark.Type.Mark01;
                entity.AddGdiItem(point);
            }
        }

        //(GC.KeepAlive(値)の追加機能)
        //ガベージ コレクターによるオブジェクトの不適切なコレクションを回避, 
        //処理の最後にはオブジェクトが確実にガベージ コレクションの対象となる。 
        GC. KeepAlive(this);

        return entity;
    }

    /// <summary>
    /// (Eng)Calculate the hidden entity.
    /// (Jpn)隠れエンティティを計算する
    /// </summary>
    /// <param name="drawingSurface">(Eng)drawing area info
    /// (Jpn)描画領域情報</param>
    /// <param name="gap">(Eng)gap (m unit)
    /// (Jpn)隙間（m単位）</param>
    /// <returns>(Eng)Hidden entity
    /// (Jpn)隠れエンティティ</returns>
    public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
    {
        //▼集計上でのパーツ（機器）ではない。
        //▼IF（使用終了線記号）の場合
        if (IsEndOfUse() || IsElectricWireSymbol())
        {
            // End-of-use entities and wire symbols produce no hidden entity. All other machines
            // use the base result.
            return null;
        }

        return base.CreateHiddenEntity(drawingSurface, gap);
    }

    /// <inheritdoc />
    public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
    {
        //▼IF（使用終了線記号）の場合
        if (IsElectricWireSymbol())
        {
            // Wire symbols compute their own snap points. All other machines use the base points.
            return CreateSearchPoints_ElectricWireSymbol(drawingSurface);
        }

        return base.CreateSearchPoints(drawingSurface);
    }
    #endregion

    /// <summary>
    /// "EntityType" の文字列を表現する.
    /// </summary>
    /// <returns>"EntityType"を返す</returns>
    public override string ToString()
    {
        // This returns the same text as the EntityType property.
        return EntityTypeName;
    }
}
