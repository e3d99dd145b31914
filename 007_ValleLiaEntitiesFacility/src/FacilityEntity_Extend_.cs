/*
 * Extends FacilityEntity with fabrication numbering data and processing-cost values.
 * Per-numbering-type records live in the yFabricateDatas dictionary, keyed by the string
 * YFabricateData.get_SystematicDicKey returns for a NumberingTypeFlag. Every typed getter returns
 * a fixed default when the dictionary or the key is absent. Every setter first compares with its
 * getter, then calls Backup, creates the dictionary and record on demand, and writes one field.
 * Free-form text such as the origin names and stored method totals sits in the Settings of the
 * first record. The ShowMethod properties either read those stored totals or sum lists from the
 * method lookups, while the MethodDB setters store an override in methodDB and pass it to a
 * connected Joint or Pipe.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    #region FacilityEntity

    //*****************************************************************************

    /// <summary>
    /// FacilityEntiteの拡張用
    /// </summary>
    public abstract partial class FacilityEntity : global::ValleLia.Entities.PartsEntity
          , global::ValleLia.Entities.IMove, global::ValleLia.Entities.IRotate, global::ValleLia.Entities.IScale, global::ValleLia.Entities.IReverse
          , global::ValleLia.Entities.IDeleteRange, global::ValleLia.Entities.IModifyPieceMove, global::ValleLia.Entities.IModifyPieceRotate, global::ValleLia.Entities.IModifyPieceDelete
          , global::ValleLia.Entities.IContainerMove, global::ValleLia.Entities.IRouteInfomation, global::ValleLia.Entities.IBaseFloorName
          , global::ValleLia.Entities.IPrivateViewport,IElBoard
          , ISymbolSubscript, ISharedViewport
    {

        /** 
         * プライベート変数 
         *  
         */




        /// <summary>
        ///  互換連番文字列
        /// </summary>
        public string get_YSystematicName_Number(YFabricateData.NumberingTypeFlag numberingType)
        {
            // The full systematic name is read only as a fallback source; a sub code that is
            // neither null nor empty is returned as it stands.
            var systematicSubCode = this.get_YSystematicName(numberingType);

            var systematicSubCode2 = this.get_YSystematicSubCode(numberingType);
            // Fallback when no sub code is stored: take the text after the last hyphen of the
            // name. Traced: "K-12" gives "12", "K-3-7" gives "7", "K-" gives "", and a name
            // without a hyphen, or an empty or null name, also gives "".
            if (string.IsNullOrEmpty(systematicSubCode2))
            {
                if (!string.IsNullOrEmpty(systematicSubCode) && systematicSubCode.Contains("-"))
                {
                    // Catches a name ending in a hyphen, such as "K-", so that nothing after it is
                    // taken.
                    if (systematicSubCode.LastIndexOf("-") == systematicSubCode.Length - 1)
                    {
                        return "";
                    }
                    return systematicSubCode.Substring(systematicSubCode.LastIndexOf("-") + 1);
                }

                return "";
            }

            return systematicSubCode2;
        }

        /// <summary>
        ///  互換枝番文字列
        /// </summary>
        public string get_YSystematicSubCode(YFabricateData.NumberingTypeFlag numberingType)
        {
            // Returns null, not an empty string, when the dictionary is missing or holds no record
            // for this numbering type's key. This lets callers tell an absent record from a stored
            // empty sub code.
            var dic_key = YFabricateData.get_SystematicDicKey(numberingType);
            if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
            {
                return this.yFabricateDatas[dic_key].SystematicSubCode;
            }
            return null;
        }
        /// <summary>
        /// Writes the sub code into the record for numberingType. Because the guard compares
        /// against the getter, writing null when no record exists is a no-op with no Backup.
        /// Writing "" in that state creates a record, since "" differs from null.
        /// </summary>
        public void set_YSystematicSubCode(YFabricateData.NumberingTypeFlag numberingType, string value)
        {
            if (this.get_YSystematicSubCode(numberingType) != value)
            {
                {
                    // Backup runs before any mutation, including the lazy creation of the
                    // dictionary or record, and only when the value really changes.
                    this.Backup();
                    // The dictionary is created lazily; the same get-or-create pattern recurs in
                    // every setter below.
                    if (!(this.yFabricateDatas != null))
                    {
                        this.yFabricateDatas = new Dictionary<string, YFabricateData>();
                    }
                    var dic_key = YFabricateData.get_SystematicDicKey(numberingType);
                    // A new YFabricateData with its default field values is added first; only the
                    // sub code is then overwritten on it, leaving its other fields at those
                    // defaults.
                    if (!this.yFabricateDatas.ContainsKey(dic_key))
                    {
                        var sState = new YFabricateData();
                        this.yFabricateDatas.Add(dic_key, sState);
                    }

                    yFabricateDatas[dic_key].SystematicSubCode = value;
                }
            }
        }
        /// <summary>
        ///  連番
        /// </summary>
        public short get_YSystematicNumber(YFabricateData.NumberingTypeFlag numberingType)
        {
            // An absent dictionary or record reads as 0.
            var dic_key = YFabricateData.get_SystematicDicKey(numberingType);
            if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
            {
                return this.yFabricateDatas[dic_key].SystematicNumber;
            }
            return 0;
        }
        /// <summary>
        /// Same get-or-create write as set_YSystematicSubCode. Since an absent record reads as 0,
        /// calling set_YSystematicNumber(t, 0) on an entity without a record changes nothing and
        /// creates no record. Any other value, say 5, backs up, creates the record and stores 5.
        /// </summary>
        public void set_YSystematicNumber(YFabricateData.NumberingTypeFlag numberingType, short value)
        {
            if (this.get_YSystematicNumber(numberingType) != value)
            {
                {
                    this.Backup();
                    if (!(this.yFabricateDatas != null))
                    {
                        this.yFabricateDatas = new Dictionary<string, YFabricateData>();
                    }
                    var dic_key = YFabricateData.get_SystematicDicKey(numberingType);
                    if (!this.yFabricateDatas.ContainsKey(dic_key))
                    {
                        var sState = new YFabricateData();
                        this.yFabricateDatas.Add(dic_key, sState);
                    }

                    yFabricateDatas[dic_key].SystematicNumber = value;
                }
            }
        }

        /// <summary>
        /// 接続枝番
        /// </summary>
        /// <returns></returns>
        public short get_YSystematicJointNumber(YFabricateData.NumberingTypeFlag numberingType)
        {
            // An absent dictionary or record reads as -1 rather than 0, so a stored joint number
            // of 0 stays distinguishable from no record.
            var dic_key = YFabricateData.get_SystematicDicKey(numberingType);
            if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
            {
                return this.yFabricateDatas[dic_key].SystematicJointNumber;
            }
            return -1;
        }
        /// <summary>
        /// Setting -1 on an entity without a record is a no-op because it equals the absent
        /// default, while setting 0 backs up and creates a record.
        /// </summary>
        public void set_YSystematicJointNumber(YFabricateData.NumberingTypeFlag numberingType, short value)
        {
            if (this.get_YSystematicJointNumber(numberingType) != value)
            {
                {
                    this.Backup();
                    if (!(this.yFabricateDatas != null))
                    {
                        this.yFabricateDatas = new Dictionary<string, YFabricateData>();
                    }
                    var dic_key = YFabricateData.get_SystematicDicKey(numberingType);
                    if (!this.yFabricateDatas.ContainsKey(dic_key))
                    {
                        var sState = new YFabricateData();
                        this.yFabricateDatas.Add(dic_key, sState);
                    }

                    yFabricateDatas[dic_key].SystematicJointNumber = value;
                }
            }
        }


        /// <summary>
        /// ダクト互換unit数値
        /// </summary>
        public bool YFablicateDuctUnit
        {
            get
            {
                // The duct and spiral-duct flags are always read from and written to the record
                // under the NoSet key, whatever numbering type other members use.
                var dic_key = YFabricateData.get_SystematicDicKey(YFabricateData.NumberingTypeFlag.NoSet);
                if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
                {
                    return this.yFabricateDatas[dic_key].DuctUnit;
                }
                return false;
            }
            set
            {
                // Assigning false when no NoSet record exists does nothing, because the getter
                // already reports false.
                if (this.YFablicateDuctUnit != value)
                {
                    {
                        this.Backup();
                        if (!(this.yFabricateDatas != null))
                        {
                            this.yFabricateDatas = new Dictionary<string, YFabricateData>();
                        }
                        var dic_key = YFabricateData.get_SystematicDicKey(YFabricateData.NumberingTypeFlag.NoSet);
                        if (!this.yFabricateDatas.ContainsKey(dic_key))
                        {
                            var sState = new YFabricateData();
                            this.yFabricateDatas.Add(dic_key, sState);
                        }

                        yFabricateDatas[dic_key].DuctUnit = value;
                    }
                }
            }
        }

        /// <summary>
        /// スパイラルダクト互換unit数値
        /// </summary>
        public bool YFablicateSpiralDuctUnit
        {
            get
            {
                var dic_key = YFabricateData.get_SystematicDicKey(YFabricateData.NumberingTypeFlag.NoSet);
                if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
                {
                    return this.yFabricateDatas[dic_key].SpiralDuctFabricate;
                }
                return false;
            }
            set
            {
                // Same NoSet-record write as YFablicateDuctUnit, storing into SpiralDuctFabricate
                // instead of DuctUnit.
                if (this.YFablicateSpiralDuctUnit != value)
                {
                    {
                        this.Backup();
                        if (!(this.yFabricateDatas != null))
                        {
                            this.yFabricateDatas = new Dictionary<string, YFabricateData>();
                        }
                        var dic_key = YFabricateData.get_SystematicDicKey(YFabricateData.NumberingTypeFlag.NoSet);
                        if (!this.yFabricateDatas.ContainsKey(dic_key))
                        {
                            var sState = new YFabricateData();
                            this.yFabricateDatas.Add(dic_key, sState);
                        }

                        yFabricateDatas[dic_key].SpiralDuctFabricate = value;
                    }
                }
            }
        }

        /// <summary>
        /// 配管互換unit数値
        /// </summary>
        public bool YFablicatePipeUnit
        {
            get
            {
                // Reads PipeNumberingType of the NoSet record. PipeUnit or NoSet yields true, so a
                // record whose pipe type was never changed counts as a pipe unit; no record at all
                // yields false.
                var dic_key = YFabricateData.get_SystematicDicKey(YFabricateData.NumberingTypeFlag.NoSet);
                if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
                {
                    return this.yFabricateDatas[dic_key].PipeNumberingType == YFabricateData.NumberingTypeFlag.PipeUnit || this.yFabricateDatas[dic_key].PipeNumberingType == YFabricateData.NumberingTypeFlag.NoSet;
                }
                return false;
            }
        }

        /// <summary>
        /// 配管互換組立て性数値
        /// </summary>
        public bool YFablicatePipeFabricate
        {
            get
            {
                // NoSet also yields true here, so a NoSet value reports true for both
                // YFablicatePipeUnit and YFablicatePipeFabricate at once. PipeUnit makes only the
                // former true, PipeFabricate only this one, and PipeGroup or PipeSingle makes both
                // false.
                var dic_key = YFabricateData.get_SystematicDicKey(YFabricateData.NumberingTypeFlag.NoSet);
                if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
                {
                    return this.yFabricateDatas[dic_key].PipeNumberingType == YFabricateData.NumberingTypeFlag.PipeFabricate || this.yFabricateDatas[dic_key].PipeNumberingType == YFabricateData.NumberingTypeFlag.NoSet;
                }
                return false;
            }
        }
        /// <summary>
        /// 配管互換群数値
        /// </summary>
        public bool YFablicatePipeGroup
        {
            get
            {
                // Unlike the unit and fabricate checks, the group check looks in the record keyed
                // by PipeGroup. It is true only for an exact PipeGroup value there; NoSet does not
                // count.
                var dic_key = YFabricateData.get_SystematicDicKey(YFabricateData.NumberingTypeFlag.PipeGroup);
                if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
                {
                    return this.yFabricateDatas[dic_key].PipeNumberingType == YFabricateData.NumberingTypeFlag.PipeGroup;
                }
                return false;
            }
        }
        /// <summary>
        /// 配管互換単体数値
        /// </summary>
        public bool YFablicatePipeSingle
        {
            get
            {
                // Looks in the PipeSingle-keyed record and requires an exact PipeSingle value,
                // mirroring YFablicatePipeGroup.
                var dic_key = YFabricateData.get_SystematicDicKey(YFabricateData.NumberingTypeFlag.PipeSingle);
                if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
                {
                    return this.yFabricateDatas[dic_key].PipeNumberingType == YFabricateData.NumberingTypeFlag.PipeSingle;
                }
                return false;
            }
        }

        /// <summary>
        /// 展開図位置指定値
        /// </summary>
        public YFabricateData.UnitChartFlag get_YUnitChartUse(YFabricateData.NumberingTypeFlag numberingType)
        {
            // An absent record reads as UnitChartFlag.NoSet.
            var dic_key = YFabricateData.get_SystematicDicKey(numberingType);
            if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
            {
                return this.yFabricateDatas[dic_key].UnitChartUse;
            }
            return YFabricateData.UnitChartFlag.NoSet;
        }

        /// <summary>
        /// 展開図位置指定値 接続前に配置 of the default numbering (NoSet), as the fabrication
        /// numbering reads it.
        /// </summary>
        public bool UnitChartUseBeforeJoint
        {
            // Both shortcut properties always query the NoSet record.
            get { return get_YUnitChartUseBeforeJoint(YFabricateData.NumberingTypeFlag.NoSet); }
        }

        /// <summary>
        /// 展開図位置指定値 接続後に配置 of the default numbering (NoSet).
        /// </summary>
        public bool UnitChartUseNextJoint
        {
            get { return get_YUnitChartUseNextJoint(YFabricateData.NumberingTypeFlag.NoSet); }
        }

        /// <summary>
        /// 展開図位置指定値 接続前に配置
        /// </summary>
        public bool get_YUnitChartUseBeforeJoint(YFabricateData.NumberingTypeFlag numberingType)
        {
            // True for Both or Before only. NoSet is not counted here, whereas
            // get_YUnitChartUseNextJoint counts it, so a record holding NoSet places the chart
            // after the joint and not before. With no record at all, both methods return false.
            var dic_key = YFabricateData.get_SystematicDicKey(numberingType);
            if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
            {
                return this.yFabricateDatas[dic_key].UnitChartUse == YFabricateData.UnitChartFlag.Both
                       || this.yFabricateDatas[dic_key].UnitChartUse == YFabricateData.UnitChartFlag.Before;
            }
            return false;
        }

        /// <summary>
        /// 展開図位置指定値 接続後に配置
        /// </summary>
        public bool get_YUnitChartUseNextJoint(YFabricateData.NumberingTypeFlag numberingType)
        {
            // Next is the default side: Both, Next or NoSet yields true, and Before alone yields
            // false.
            var dic_key = YFabricateData.get_SystematicDicKey(numberingType);
            if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
            {
                return this.yFabricateDatas[dic_key].UnitChartUse == YFabricateData.UnitChartFlag.Both
                       || this.yFabricateDatas[dic_key].UnitChartUse == YFabricateData.UnitChartFlag.Next
                       || this.yFabricateDatas[dic_key].UnitChartUse == YFabricateData.UnitChartFlag.NoSet;
            }
            return false;
        }

        /// <summary>
        /// 配管互換グループ単体の値
        /// </summary>
        public YFabricateData.NumberingTypeFlag get_YSystematicNumberingType(YFabricateData.NumberingTypeFlag numberingType)
        {
            // Reads the PipeNumberingType of the record under numberingType's key; an absent
            // record reads as NoSet.
            var dic_key = YFabricateData.get_SystematicDicKey(numberingType);
            if (this.yFabricateDatas != null && this.yFabricateDatas.ContainsKey(dic_key))
            {
                return this.yFabricateDatas[dic_key].PipeNumberingType;
            }
            return YFabricateData.NumberingTypeFlag.NoSet;
        }

        /// <summary>
        /// Setting NoSet where no record exists is a no-op, since the getter already returns NoSet;
        /// any other value creates the record.
        /// </summary>
        public void set_YSystematicNumberingType(YFabricateData.NumberingTypeFlag numberingType, YFabricateData.NumberingTypeFlag value)
        {
            if (this.get_YSystematicNumberingType(numberingType) != value)
            {
                {
                    this.Backup();
                    if (!(this.yFabricateDatas != null))
                    {
                        this.yFabricateDatas = new Dictionary<string, YFabricateData>();
                    }
                    var dic_key = YFabricateData.get_SystematicDicKey(numberingType);
                    if (!this.yFabricateDatas.ContainsKey(dic_key))
                    {
                        var sState = new YFabricateData();
                        this.yFabricateDatas.Add(dic_key, sState);
                    }

                    yFabricateDatas[dic_key].PipeNumberingType = value;
                }
            }
        }

        /// <summary>
        /// yFabricateDatas数
        /// </summary>
        public int YFabricateDatasCount
        {
            get
            {
                // A dictionary that was never created counts as 0 entries.
                if (this.yFabricateDatas == null)
                {
                    return 0;
                }
                return this.yFabricateDatas.Count;
            }
        }

        /// <summary>
        /// The base implementation returns an empty string, and derived types can override it with
        /// their own size text.
        /// </summary>
        public virtual string FabricateDuctUnitSizeText
        {
            get { return ""; }
        }


        /// <summary>
        /// 元となったエンティティ型名
        /// </summary>
        public string OriginEntityTypeName
        {
            get
            {
                // Returns null when there is no first record, or when that record has no Settings.
                // Returns "" when settings exist but hold no such key, so null and "" mean
                // different things to callers.
                var fablicateSet = this.FablicateSettings;

                if (fablicateSet == null)
                {
                    return null;
                }
                return fablicateSet.GetString("OriginEntityTypeName", "");
            }
            set
            {
                // Compared through the getter, so assigning null while no settings exist does
                // nothing.
                if (this.OriginEntityTypeName != value)
                {
                    {
                        this.Backup();
                        // CreateTopFabricateData supplies the record whose Settings holds the
                        // value. If it returns null, nothing is written, although Backup has
                        // already run.
                        var yFData = this.CreateTopFabricateData();
                        if (yFData != null)
                        {
                            // Settings is created on demand, so the first string written creates
                            // it.
                            if (yFData.Settings == null)
                            {
                                yFData.Settings = new SettingsProvider();
                            }
                            yFData.Settings.SetString("OriginEntityTypeName", value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 元となった呼称
        /// </summary>
        public string OriginAppellation
        {
            get
            {
                var fablicateSet = this.FablicateSettings;

                if (fablicateSet == null)
                {
                    return null;
                }

                return fablicateSet.GetString("OriginAppellation", "");
            }
            set
            {
                // Same flow as OriginEntityTypeName, under the key "OriginAppellation".
                if (this.OriginAppellation != value)
                {
                    {
                        this.Backup();
                        var yFData = this.CreateTopFabricateData();
                        if (yFData != null)
                        {
                            if (yFData.Settings == null)
                            {
                                yFData.Settings = new SettingsProvider();
                            }
                            yFData.Settings.SetString("OriginAppellation", value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Settings of the record chosen by TopFabricateData, or null when there is no
        /// record. The Origin and ShowMethod properties all read through it.
        /// </summary>
        public SettingsProvider FablicateSettings
        {
            get
            {
                var yFData = this.TopFabricateData;
                if (yFData == null)
                {
                    return null;
                }
                return yFData.Settings;
            }
        }

        /// <summary>
        /// YFabricatedataを取得
        /// </summary>
        public YFabricateData get_FabricateData(YFabricateData.NumberingTypeFlag numberingType)
        {
            // Unlike the typed getters, this returns the whole record, or null when the dictionary
            // or key is missing. Since YFabricateData is a class, the result is the stored
            // instance itself, not a copy.
            if (this.yFabricateDatas == null)
            {
                return null;
            }
            var dic_key = YFabricateData.get_SystematicDicKey(numberingType);
            if (!this.yFabricateDatas.ContainsKey(dic_key))
            {
                return null;
            }
            return this.yFabricateDatas[dic_key];
        }

        /// <summary>
        /// Picks the first record in Dictionary enumeration order, breaking after one item.
        /// Dictionary&lt;TKey,TValue&gt; does not define that order by contract, so the holder of
        /// the shared Settings is whichever entry the dictionary yields first.
        /// </summary>
        private YFabricateData TopFabricateData
        {
            get
            {
                if (this.yFabricateDatas == null)
                {
                    return null;
                }

                YFabricateData yFData = null;
                foreach (var dKey in this.yFabricateDatas.Keys)
                {
                    yFData = this.yFabricateDatas[dKey];
                    break;
                }
                return yFData;
            }
        }

        // メソッド単価
        /// <summary>
        /// 溶接系の計算結果
        /// </summary>
        public string ShowMethodWeld
        {
            get
            {
                // Three sources are checked in order. An entity for which IsUnitChart holds
                // returns the text stored under "ShowMethodWeld" in FablicateSettings, or ""
                // without settings. A pipe bend sums GetBendMethodWeldDB, and anything else sums
                // GetMethodWeldDB(false, true, null).
                string clm = "";
                if (this.IsUnitChart())
                {
                    if (this.FablicateSettings != null)
                    {
                        clm = this.FablicateSettings.GetString("ShowMethodWeld", "");
                    }
                }
                else if (this.IsPipeBend())
                {
                    var methodSet = this.GetBendMethodWeldDB();
                    // A null list gives null, an empty list leaves "", and a non-empty list gives
                    // the sum as text. For example, values 1.5 and 2 give "3.5", formatted with
                    // double.ToString under the current culture.
                    if (methodSet == null)
                    {
                        clm = null;
                    }
                    else if (methodSet.Count > 0)
                    {
                        double sum = 0;
                        for (int i = 0; i < methodSet.Count; i++)
                        {
                            sum += methodSet[i];
                        }
                        clm = sum.ToString();
                    }
                }
                else
                {
                    // Same null, empty and sum rules as the bend branch.
                    var methodSet = this.GetMethodWeldDB(false, true, null);
                    if (methodSet == null)
                    {
                        clm = null;
                    }
                    else if (methodSet.Count > 0)
                    {
                        double sum = 0;
                        for (int i = 0; i < methodSet.Count; i++)
                        {
                            sum += methodSet[i];
                        }
                        clm = sum.ToString();
                    }
                }
                return clm;
            }
        }
        /// <summary>
        /// 拡張系の計算結果
        /// </summary>
        public string ShowMethodFlare
        {
            get
            {
                // Same result rules as ShowMethodWeld, but without the pipe-bend branch. Unit
                // charts return the stored "ShowMethodFlare" text; otherwise the sum of
                // GetAllDefaultMethodFlare is returned, with null for a null list and "" for an
                // empty one.
                string clm = "";
                if (this.IsUnitChart())
                {
                    if (this.FablicateSettings != null)
                    {
                        clm = this.FablicateSettings.GetString("ShowMethodFlare", "");
                    }
                }
                else
                {
                    var methodSet = this.GetAllDefaultMethodFlare(null);
                    if (methodSet == null)
                    {
                        clm = null;
                    }
                    else if (methodSet.Count > 0)
                    {
                        double sum = 0;
                        for (int i = 0; i < methodSet.Count; i++)
                        {
                            sum += methodSet[i];
                        }
                        clm = sum.ToString();
                    }
                }
                return clm;
            }
        }

        public string ShowMethodGrooving
        {
            get
            {
                // Follows the ShowMethodFlare pattern, using the "ShowMethodGrooving" key and
                // GetAllDefaultMethodGrooving.
                string clm = "";
                if (this.IsUnitChart())
                {
                    if (this.FablicateSettings != null)
                    {
                        clm = this.FablicateSettings.GetString("ShowMethodGrooving", "");
                    }
                }
                else
                {
                    var methodSet = this.GetAllDefaultMethodGrooving(null);
                    if (methodSet == null)
                    {
                        clm = null;
                    }
                    else if (methodSet.Count > 0)
                    {
                        double sum = 0;
                        for (int i = 0; i < methodSet.Count; i++)
                        {
                            sum += methodSet[i];
                        }
                        clm = sum.ToString();
                    }
                }
                return clm;
            }
        }

        public string ShowMethodExpansion
        {
            get
            {
                // Follows the ShowMethodFlare pattern, using the "ShowMethodExpansion" key and
                // GetAllDefaultMethodExpansion.
                string clm = "";
                if (this.IsUnitChart())
                {
                    if (this.FablicateSettings != null)
                    {
                        clm = this.FablicateSettings.GetString("ShowMethodExpansion", "");
                    }
                }
                else
                {
                    var methodSet = this.GetAllDefaultMethodExpansion(null);
                    if (methodSet == null)
                    {
                        clm = null;
                    }
                    else if (methodSet.Count > 0)
                    {
                        double sum = 0;
                        for (int i = 0; i < methodSet.Count; i++)
                        {
                            sum += methodSet[i];
                        }
                        clm = sum.ToString();
                    }
                }
                return clm;
            }
        }

        public string ShowMethodClincher
        {
            get
            {
                // Follows the ShowMethodFlare pattern, using the "ShowMethodClincher" key and
                // GetAllDefaultMethodClincher.
                string clm = "";
                if (this.IsUnitChart())
                {
                    if (this.FablicateSettings != null)
                    {
                        clm = this.FablicateSettings.GetString("ShowMethodClincher", "");
                    }
                }
                else
                {
                    var methodSet = this.GetAllDefaultMethodClincher(null);
                    if (methodSet == null)
                    {
                        clm = null;
                    }
                    else if (methodSet.Count > 0)
                    {
                        double sum = 0;
                        for (int i = 0; i < methodSet.Count; i++)
                        {
                            sum += methodSet[i];
                        }
                        clm = sum.ToString();
                    }
                }
                return clm;
            }
        }
        public string ShowMethodBend
        {
            get
            {
                // Follows the ShowMethodFlare pattern, using the "ShowMethodBend" key and
                // GetAllDefaultMethodBend; pipe bends take no separate branch here.
                string clm = "";
                if (this.IsUnitChart())
                {
                    if (this.FablicateSettings != null)
                    {
                        clm = this.FablicateSettings.GetString("ShowMethodBend", "");
                    }
                }
                else
                {
                    var methodSet = this.GetAllDefaultMethodBend(null);
                    if (methodSet == null)
                    {
                        clm = null;
                    }
                    else if (methodSet.Count > 0)
                    {
                        double sum = 0;
                        for (int i = 0; i < methodSet.Count; i++)
                        {
                            sum += methodSet[i];
                        }
                        clm = sum.ToString();
                    }
                }
                return clm;
            }
        }
        public string ShowMethodBurring
        {
            get
            {
                // Follows the ShowMethodFlare pattern, using the "ShowMethodBurring" key and
                // GetAllDefaultMethodBurring.
                string clm = "";
                if (this.IsUnitChart())
                {
                    if (this.FablicateSettings != null)
                    {
                        clm = this.FablicateSettings.GetString("ShowMethodBurring", "");
                    }
                }
                else
                {
                    var methodSet = this.GetAllDefaultMethodBurring(null);
                    if (methodSet == null)
                    {
                        clm = null;
                    }
                    else if (methodSet.Count > 0)
                    {
                        double sum = 0;
                        for (int i = 0; i < methodSet.Count; i++)
                        {
                            sum += methodSet[i];
                        }
                        clm = sum.ToString();
                    }
                }
                return clm;
            }
        }
        #region データベース参照データ
        public string MethodDBWeld
        {
            // Returns the stored weld override text, or null when no methodDB exists yet.
            get { return this.methodDB?.Weld; }
            set
            {
                // The empty branch makes the setter a no-op in two cases: "reset" while nothing is
                // stored, or a non-reset value equal to a stored non-null value. Any other
                // assignment, including "" while nothing is stored, runs the update below.
                if ((value == "reset" && this.MethodDBWeld == null)
                    || (value != "reset" && this.MethodDBWeld != null && this.MethodDBWeld == value))
                {
                }
                else
                {
                    // Backup(true) is called before the fabrication clear and the value change, so
                    // both happen after the backup.
                    this.Backup(true);

                    // 同じ連番、または同じ型は連番削除(配管<=>継手は連番削除しない、分類１までが同じ場合は連番保持)
                    if (CheckEqualSystematicNumber())
                    {
                        // When CheckEqualSystematicNumber holds, the fabrication data is cleared
                        // and the message shown before the new value is written.
                        this.ClearFabricate();
                        this.ShowClearSystematicNumberMsg();
                    }

                    var dbVal = value;
                    if (value == "reset"){
                        dbVal = null;
                    }
                    else if (value != "")
                    {
                        var val = ValleLia.Math.StringConvert.ToDouble(value);
                        dbVal = val.ToString();
                    }

                    // methodDB is created only when a value is written; the getter tolerates its
                    // absence.
                    if (this.methodDB == null)
                    {
                        this.methodDB = new MethodDB();
                    }
                    this.methodDB.Weld = dbVal;
                    ///コネクトエンティティをセットする
                    if (this.GetType() == typeof(Pipe))
                    {
                        // Propagation from a pipe applies only when the runtime type is exactly
                        // Pipe, so a subclass does not match, and only when
                        // StartPoint.IsNear(EndPoint) holds. Each entity from
                        // GetConnectEntity(null, false) whose type is exactly Joint receives the
                        // same normalised value through SetMethodWeldDB, including null after a
                        // reset.
                        var pipe = this as Pipe;
                        var ep = pipe.EndPoint;
                        var sp = pipe.StartPoint;
                        if (sp.IsNear(ep))
                        {
                            //継ぎ手にパイプの値参照を設定
                            //ここではパイプのエンドポイントにある継ぎ手
                            var vCe = this.GetConnectEntity(null, false);
                            for (int i = 0; i < vCe.Count; i++)
                            {
                                if (vCe[i].GetType() == typeof(Joint))
                                {
                                    vCe[i].SetMethodWeldDB(dbVal);
                                }
                            }
                        }
                    }
                    //継ぎ手ならばパイプの設定
                    else if (this.GetType() == typeof(Joint))
                    {
                        // The Joint branch mirrors the pipe branch. It asks GetConnectEntity(null,
                        // true) and passes the value through SetMethodWeldDB to each connected
                        // object that is exactly a Pipe whose start and end points satisfy IsNear.
                        var vCe = this.GetConnectEntity(null, true);
                        for (int i = 0; i < vCe.Count; i++)
                        {
                            if (vCe[i].GetType() == typeof(Pipe))
                            {
                                var pipe = vCe[i] as Pipe;
                                if (pipe != null)
                                {
                                    var ep = pipe.EndPoint;
                                    var sp = pipe.StartPoint;
                                    if (sp.IsNear(ep))
                                    {
                                        pipe.SetMethodWeldDB(dbVal);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public string MethodDBFlare
        {
            // Returns the stored flare override text, or null when no methodDB exists.
            get { return this.methodDB?.Flare; }
            set
            {
                // Follows MethodDBWeld step for step: the same no-op cases, Backup(true), the
                // fabrication clear, normalisation of "reset", "" and numbers, then a write to
                // methodDB.Flare.
                if ((value == "reset" && this.MethodDBFlare == null)
                    || (value != "reset" && this.MethodDBFlare != null && this.MethodDBFlare == value))
                {
                }
                else
                {
                    this.Backup(true);

                    // 同じ連番、または同じ型は連番削除(配管<=>継手は連番削除しない、分類１までが同じ場合は連番保持)
                    if (CheckEqualSystematicNumber())
                    {
                        this.ClearFabricate();
                        this.ShowClearSystematicNumberMsg();
                    }

                    var dbVal = value;
                    if (value == "reset"){
                        dbVal = null;
                    }
                    else if (value != "")
                    {
                        var val = ValleLia.Math.StringConvert.ToDouble(value);
                        dbVal = val.ToString();
                    }

                    if (this.methodDB == null)
                    {
                        this.methodDB = new MethodDB();
                    }
                    this.methodDB.Flare = dbVal;
                    ///コネクトエンティティをセットする
                    if (this.GetType() == typeof(Pipe))
                    {
                        var pipe = this as Pipe;
                        var ep = pipe.EndPoint;
                        var sp = pipe.StartPoint;
                        if (sp.IsNear(ep))
                        {
                            //継ぎ手にパイプの値参照を設定
                            //ここではパイプのエンドポイントにある継ぎ手
                            var vCe = this.GetConnectEntity(null, false);
                            for (int i = 0; i < vCe.Count; i++)
                            {
                                if (vCe[i].GetType() == typeof(Joint))
                                {
                                    // Joints attached to a qualifying pipe receive the flare value
                                    // through SetMethodFlareDB.
                                    vCe[i].SetMethodFlareDB(dbVal);
                                }
                            }
                        }
                    }
                    //継ぎ手ならばパイプの設定
                    else if (this.GetType() == typeof(Joint))
                    {
                        var vCe = this.GetConnectEntity(null, true);
                        for (int i = 0; i < vCe.Count; i++)
                        {
                            if (vCe[i].GetType() == typeof(Pipe))
                            {
                                var pipe = vCe[i] as Pipe;
                                if (pipe != null)
                                {
                                    var ep = pipe.EndPoint;
                                    var sp = pipe.StartPoint;
                                    if (sp.IsNear(ep))
                                    {
                                        // Qualifying pipes attached to this joint receive the
                                        // flare value through SetMethodFlareDB.
                                        pipe.SetMethodFlareDB(dbVal);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        public string MethodDBGrooving
        {
            // Returns the stored grooving override text, or null when no methodDB exists.
            get { return this.methodDB?.Grooving; }
            set
            {
                // Follows MethodDBWeld step for step, writing methodDB.Grooving and propagating
                // through SetMethodGroovingDB to an exact Joint or an exact Pipe whose end points
                // satisfy IsNear.
                if ((value == "reset" && this.MethodDBGrooving == null)
                    || (value != "reset" && this.MethodDBGrooving != null && this.MethodDBGrooving == value))
                {
                }
                else
                {
                    this.Backup(true);

                    // 同じ連番、または同じ型は連番削除(配管<=>継手は連番削除しない、分類１までが同じ場合は連番保持)
                    if (CheckEqualSystematicNumber())
                    {
                        this.ClearFabricate();
                        this.ShowClearSystematicNumberMsg();
                    }

                    var dbVal = value;
                    if (value == "reset"){
                        dbVal = null;
                    }
                    else if (value != "")
                    {
                        // As in the other setters, non-empty text is stored as double.ToString of
                        // the parsed value, never as the raw input.
                        var val = ValleLia.Math.StringConvert.ToDouble(value);
                        dbVal = val.ToString();
                    }

                    if (this.methodDB == null)
                    {
                        this.methodDB = new MethodDB();
                    }
                    this.methodDB.Grooving = dbVal;
                    ///コネクトエンティティをセットする
                    if (this.GetType() == typeof(Pipe))
                    {
                        var pipe = this as Pipe;
                        var ep = pipe.EndPoint;
                        var sp = pipe.StartPoint;
                        if (sp.IsNear(ep))
                        {
                            //継ぎ手にパイプの値参照を設定
                            //ここではパイプのエンドポイントにある継ぎ手
                            var vCe = this.GetConnectEntity(null, false);
                            for (int i = 0; i < vCe.Count; i++)
                            {
                                if (vCe[i].GetType() == typeof(Joint))
                                {
                                    vCe[i].SetMethodGroovingDB(dbVal);
                                }
                            }
                        }
                    }
                    //継ぎ手ならばパイプの設定
                    else if (this.GetType() == typeof(Joint))
                    {
                        var vCe = this.GetConnectEntity(null, true);
                        for (int i = 0; i < vCe.Count; i++)
                        {
                            if (vCe[i].GetType() == typeof(Pipe))
                            {
                                var pipe = vCe[i] as Pipe;
                                if (pipe != null)
                                {
                                    var ep = pipe.EndPoint;
                                    var sp = pipe.StartPoint;
                                    if (sp.IsNear(ep))
                                    {
                                        pipe.SetMethodGroovingDB(dbVal);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

    }

    #endregion
}
