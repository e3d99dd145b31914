/*
 * Models a duct silencer with two chained ends, 1 and 2, that normally share end 1's
 * cross-section. A data list holds the chamber length at index 0 and the neck length at index 1,
 * and a separate insulation thickness is kept. SetChainedItem starts both ends at one point and
 * pushes each out by half the length along its own vector. The size and length setters call
 * Backup, change the ends or the data, then call ReSetChainedItem. GetParameter and SetParameter
 * map property names to sizes, heights and moves, and the drawing, fabrication, CEQ, aggregate,
 * IFC and point-export members read these values. Read and Write add only the two data values to
 * the base record.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ダクト部品名 : 消音器
    /// </summary>
    [Serializable]
    public class Silencer : DuctParts, IMeasure, IDordeNoExport
    {
        /// <summary>
        /// Default chamber length. InitializeData uses it, Read applies it before stored values,
        /// and SetSpotPartsParameters uses it when its settings carry no SilencerLength. It ends up
        /// in data[0], which the Length property reads and writes.
        /// </summary>
        private const double defaultLength = 1500; // 消音室の長さ
        /// <summary>
        /// Default neck length, stored at data[1]. The 3D drawing takes this length off each end of
        /// the body and draws a plain neck there, so with the defaults the hatched body is 1500 - 2
        /// × 100 = 1300 long.
        /// </summary>
        private const double defaultNeckLength = 100;  // ネック部長さ
        /// <summary>
        /// Default insulation thickness. The 3D body is drawn this much larger than the duct on
        /// every side, so a 500 × 400 duct gets a 550 × 450 body and a 300 round duct a radius of
        /// 175.
        /// </summary>
        private const double defaultInsulationThickness = 25;

        #region コンストラクタ
        public Silencer()
            : base()
        {
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// Width of the part, read from end 1 only. With fewer than two chained items, or none, the
        /// getter returns 0 and the setter does nothing.
        /// </summary>
        public double DuctW
        {
            get
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                    return get_ChainedItem(1).Size.Value1;
                else
                    return 0;
            }
            set
            {
                // The setter skips an unchanged value, so Backup and ReSetChainedItem run only on
                // a real change. Both ends get the new width so they keep one shared
                // cross-section.
                if (DuctW != value && ChainedItems != null && ChainedItems.Count >= 2)
                {
                    // Backup is taken before either end is touched, so it still sees the old width
                    // on both ends.
                    Backup();
                    get_ChainedItem(1).Size.Value1 = value;
                    get_ChainedItem(2).Size.Value1 = value;
                    ReSetChainedItem();
                }
            }
        }
        /// <summary>
        /// Height counterpart of DuctW: it reads Value2 of end 1 and keeps the same two-item guard,
        /// change check and write to both ends.
        /// </summary>
        public double DuctH
        {
            get
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                    return get_ChainedItem(1).Size.Value2;
                else
                    return 0;
            }
            set
            {
                if (DuctH != value && ChainedItems != null && ChainedItems.Count >= 2)
                {
                    Backup();
                    get_ChainedItem(1).Size.Value2 = value;
                    get_ChainedItem(2).Size.Value2 = value;
                    ReSetChainedItem();
                }
            }
        }
        /// <summary>
        /// Diameter counterpart of DuctW: it reads end 1's Size.Diameter and writes the new value
        /// to both ends under the same guard.
        /// </summary>
        public double DuctD
        {
            get
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                    return get_ChainedItem(1).Size.Diameter;
                else
                    return 0;
            }
            set
            {
                if (DuctD != value && ChainedItems != null && ChainedItems.Count >= 2)
                {
                    Backup();
                    get_ChainedItem(1).Size.Diameter = value;
                    get_ChainedItem(2).Size.Diameter = value;
                    ReSetChainedItem();
                }
            }
        }
        /// <summary>
        /// Chamber length, kept in data[0] as a boxed double. The getter casts it directly, so data
        /// must already hold a double at index 0, which InitializeData and Read both set up.
        /// </summary>
        public double Length
        {
            get
            {
                return (Double)data[0];
            }
            set
            {
                // An unchanged value returns early. Otherwise Backup runs before data[0] changes
                // and ReSetChainedItem runs after it, the same order the size setters use.
                if (Length != value)
                {
                    Backup();
                    data[0] = value;
                    ReSetChainedItem();
                }
            }
        }
        /// <summary>
        /// True only when end 1 exists and its size is not in a rectangular duct category. A
        /// missing end 1 gives false, so branches that test this take the rectangular path.
        /// </summary>
        public bool IsCircle
        {
            get
            {
                if (get_ChainedItem(1) != null && get_ChainedItem(1).Size.IsRectDuctCategory() == false)
                    return true;
                else
                    return false;
            }
        }
        public override bool IsSizeSwap()
        {
            // Width and height are judged by how vertical the part's normal and Y vector are; only
            // the absolute Z components matter, so a flipped axis gives the same answer.
            double normalZ = System.Math.Abs(Normal.Z);
            double yVectorZ = System.Math.Abs(YVector.Z);

            // When neither the normal nor the Y vector has a vertical component, the sizes count
            // as swapped.
            if (ValleLia.Math.Calc.IsNearZero(normalZ) && 
                ValleLia.Math.Calc.IsNearZero(yVectorZ))
                return true;

            // Otherwise the sizes swap when the Y vector is more vertical than the normal. For
            // example, Normal (1,0,0) with YVector (0,0,1) gives 0 < 1, which is true, while
            // Normal (0,0,1) with YVector (0,1,0) gives false. Duct_W and Duct_H in GetParameter
            // and SetParameter use this result to exchange Value1 and Value2.
            return normalZ < yVectorZ;
        }
        #endregion

        #region サイズ未定状態で使用するメンバ
        public override bool EnablePropertyAutoInsulation
        {
            get
            {
                // Automatic insulation is off for this part, here and in IsAutoInsulation; the
                // thickness is set through InitializeData and SetParameter instead.
                return false;
            }
        }
        public override string FabricateDuctUnitSizeText
        {
            get
            {
                // Builds the unit size text from parameter text rather than raw numbers, so it
                // follows the same width/height swap as GetParameter. For example, width 500,
                // height 400 and length 1500 give "500×400×1500L", and a round part of 300 gives
                // "300φ×1500L".
                string plus;
                string newW;
                string newH;
                string newL;

                newH = null;
                newW = null;
                newL = null;

                if (IsCircle)
                {
                    newW = null;

                    if (GetParameter("Duct_Phi", ref newW) && GetParameter("SilencerLength", ref newL))
                        return newW + "φ×" + newL + "L";
                }
                else
                {
                    newW = null;
                    newH = null;
                    newL = null;

                    if (GetParameter("Duct_W", ref newW) && GetParameter("Duct_H", ref newH) && GetParameter("SilencerLength", ref newL))
                    {
                        plus = "×";
                        return newW + plus + newH + plus + newL + "L";
                    }
                }
                // If any parameter lookup fails, the getter returns an empty string instead of a
                // partial text.
                return "";
            }
        }
        #endregion

        #region 部品情報の更新等で使用するメンバ
        public override bool IsAutoInsulation
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// 圧力計算及び風量計算
        /// </summary>
        /// <param name="reverseFlow">
        /// 線要素の始点から終点ではなく、終点から始点へ風量計算を行います。
        /// </param>
        public override bool GetStaticPressureResults(ContainerNode node, ContainerNode beforeNode, ContainerNode nextNode, bool reverseFlow, ValleLia.Tools.StaticPressureResults results)
        {
            Point pnt;

            // The base call fills the shared result collection first; this part then appends
            // exactly one result of its own.
            base.GetStaticPressureResults(node, beforeNode, nextNode, reverseFlow, results);

            results.ObjectType = StaticPressureResults.ObjectTypes.Duct;

            StaticPressureResult result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);

            // The rubber start and end points are taken only when at least two points come back.
            // With fewer, the result keeps whatever CreatePressureResult gave it.
            PointArray pToken = GetStaticPressureResultRubberPointsForShapeTypeS(node, beforeNode, nextNode);

            if (pToken.Count >= 2)
            {
                pnt = pToken[0];
                result.RubberS = pnt;

                pnt = pToken[1];
                result.RubberE = pnt;
            }

            result.ResultType = StaticPressureResult.ResultTypes.Silencer;
            result.ObjectName = "消音器";

            // The coefficient is fixed at zero rather than derived from size or length.
            result.Coefficient = 0;

            results.Add(result);

            // Reports success once the result has been added.
            return true;
        }
        public override bool IsUseT16()
        {
            return false;
        }
        /// <summary>
        /// 部品途中の経路変更種類に"？"を使用するパーツかどうかを取得します。
        /// サイズが変更されたり、接続コネクタ種類が変わる部品の場合は、途中の経路変更部品には"？"を使用します。
        /// </summary>
        public override bool IsQuestionParts()
        {
            // A missing end forces the question-mark form. With both ends present, the answer
            // follows the same kink test that GetPrimitives uses to choose between the silencer
            // drawing and the question primitives.
            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
                return IsKinkChainedItem(ChainedItems);
            else
                return true;
        }
        /// <summary>
        /// 最小補間に表示する部品種類かどうかを返します。
        /// </summary>
        public override bool IsAutoInterpolateMark()
        {
            return true;
        }
        public override string GetFabricateSizeText()
        {
            string plus;
            string newL;
            // Only the circular case is built here, as diameter, φ, length and L. A rectangular
            // part, or a round one whose lookups fail, falls back to the base text.
            string newW = null;

            newL = null;
            if (IsCircle && GetParameter("Duct_Phi", ref newW) && GetParameter("SilencerLength", ref newL))
            {
                plus = "L";
                return newW + "φ×" + newL + plus;
            }
            else
                return base.GetFabricateSizeText();
        }
        public override FabricateDuctUnit GetFabricateDuctUnit()
        {
            return new FabricateDuctUnitOfSilencer(this);
        }
        public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_PartsInfos()
        {
            // Returns three rows of (label, code, text). The first is the part ID row, with the
            // fixed code "208" and the entity name. The shape and direction rows that follow both
            // carry code "0" and the text "なし".
            List<Tuple<string, string, string>> list = new List<Tuple<string, string, string>>();

            string value0;
            string value1 = "208";

            value0 = "部材ID";
            list.Add(new Tuple<string, string, string>(value0, value1, EntityName));

            list.Add(new Tuple<string, string, string>("形状", "0", "なし"));
            list.Add(new Tuple<string, string, string>("向き", "0", "なし"));

            return list;
        }
        public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters()
        {
            // Builds the fabrication parameters as (label, value, third) rows in a fixed order: W,
            // H, L, LN, G. Despite the local variable names, every row's third element is an empty
            // string.
            string unit;

            ValleLia.Entities.FacilityItems.Size fixedSize;

            double ductW;
            double ductH;
            double ductL;
            double dcsp;

            string value1;
            string value2;
            string value3;
            string value5;
            string value6;

            string value7 = "";

            List<Tuple<string, string, string>> lst = new List<Tuple<string, string, string>>();

            // When IsFabricateDuctSizeSwap is true, the width and height from end 1 are exchanged
            // before they are written, so a 500 × 400 end is exported as W 400 and H 500.
            bool isReverseFlow = IsFabricateDuctSizeSwap();

            // Sizes come from end 1 only, since it holds the cross-section that SetChainedItem
            // copies to end 2.
            fixedSize = get_ChainedItem(1).Size;
            ductW = fixedSize.Value1;
            ductH = fixedSize.Value2;

            if (isReverseFlow)
                ValleLia.Math.Calc.Swap<double>(ref ductW, ref ductH);

            value1 = "W";
            unit = "";
            lst.Add(new Tuple<string, string, string>(value1, ductW.ToString(), unit));

            value2 = ductH.ToString();
            value3 = "";
            unit = "H";

            lst.Add(new Tuple<string, string, string>(unit, value2, value3));

            // L is the Length property as stored in data[0], written with plain ToString.
            ductL = Length;
            value5 = "";
            value6 = "L";
            lst.Add(new Tuple<string, string, string>(value6, ductL.ToString(), value5));

            value7 = "";
            // The neck length goes through GetParameter; if that lookup fails, the LN value stays
            // an empty string.
            GetParameter("SilencerNeckLength", ref value7);
            lst.Add(new Tuple<string, string, string>("LN", value7, ""));

            // G carries the insulation thickness, the same value the 3D drawing adds around the
            // duct.
            dcsp = InsulationThickness;

            lst.Add(new Tuple<string, string, string>("G", dcsp.ToString(), ""));

            return lst;
        }
        /// <summary>
        /// 思い部材か否かの取得
        /// </summary>
        /// <returns></returns>
        public override bool IsShowSingleMark()
        {
            return true;
        }
        #endregion

        #region 書き出しファイルの制御
        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // Builds the export record on top of the base record and returns null whenever the
            // base does.
            string purposeCode;

            string[] record = GetCEQFormatBase(ceqFile);

            if (record == null)
                return null;

            CEQExportChain[] chains = GetCEQExportChains(ceqFile);

            if (ceqFile.EntityInfoDict[ExternalID].Items[base.ID].Reverse)
            {
                CEQExportChain tempChain = chains[1];
                chains[1] = chains[2];
                chains[2] = tempChain;
            }

            // Field 4 takes one code for round silencers and another for rectangular ones; field 5
            // is 0 in both cases.
            if (IsCircle)
            {
                record[4] = "18";
                record[5] = "0";
            }
            else
            {
                record[4] = "7";
                record[5] = "0";
            }
            // Fields 6 to 32 are written as "0", except field 24, which is left empty.
            record[6] = "0";
            record[7] = "0";
            record[8] = "0";
            record[9] = "0";
            record[10] = "0";
            record[11] = "0";
            record[12] = "0";
            record[13] = "0";
            record[14] = "0";
            record[15] = "0";
            record[16] = "0";
            record[17] = "0";
            record[18] = "0";
            record[19] = "0";
            record[20] = "0";
            record[21] = "0";
            record[22] = "0";
            record[23] = "0";
            record[24] = "";
            record[25] = "0";
            record[26] = "0";
            record[27] = "0";
            record[28] = "0";
            record[29] = "0";
            record[30] = "0";
            record[31] = "0";
            record[32] = "0";
            // 用途コード
            purposeCode = this.GetCEQPurposeCode(ceqFile); // 33
            record[33] = purposeCode;
            // 風量 
            record[34] = this.GetCEQAirVolume(); // 34
            // ノード連結
            record[35] = "-1,-1,-1,-1"; //35 ノード連結情報1,2
            // ノードデータ
            record[36] = "0,0,0"; // 36

            return record;
        }
        public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
        {
            // Returns the two end nodes in export order and may set reverse. A previous node that
            // matches end 1 reverses a parent registration, and one that matches end 2 reverses a
            // non-parent one. This method only ever sets reverse to true, so a value passed in as
            // true stays true.
            CEQExportChain[] chains = GetCEQNodeChains();

            if (nodeBefore != null)
            {
                // 前パーツの最終ノードと比較
                if (chains[1].Node != null && chains[1].Node.ID == nodeBefore.ID)
                {
                    // 逆方向登録
                    if (isParent)
                        reverse = true;
                }
                else if (chains[2].Node != null && chains[2].Node.ID == nodeBefore.ID && !isParent)
                {
                    // 逆方向登録
                    reverse = true;
                }
            }

            // Forward order is end 1 then end 2, and reversed order swaps them. Either slot may
            // hold null when its chain carries no node.
            ContainerNode[] nodes = new ContainerNode[2];
            if (!reverse)
            {
                // 正方向配管
                nodes[0] = chains[1].Node;
                nodes[1] = chains[2].Node;
            }
            else
            {
                // 逆方向配管
                nodes[0] = chains[2].Node;
                nodes[1] = chains[1].Node;
            }

            return nodes;
        }
        #endregion

        #region Primitive
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // The silencer shape is drawn only when both ends exist and do not form a kink. The
            // question primitives are drawn instead when an end is missing, when the ends kink, or
            // when GetPrimitivesSilencer returns null because data holds fewer than two values.
            ValleLia.Primitives.Primitives prims = null;

            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
            {
                if (!IsKinkChainedItem(ChainedItems))
                    prims = GetPrimitivesSilencer(drawingSurface);

                if (prims == null)
                    return GetQuestionPrimitives(drawingSurface);
                else
                {
                    // Round silencers drawn in full 3D also get a centre line, added to the same
                    // collection.
                    if (IsCircle && canSingleDepiction(drawingSurface) == false)
                        GetCenterLinePrimitives(prims, drawingSurface);

                    return prims;
                }
            }
            else
                return GetQuestionPrimitives(drawingSurface);
        }
        #endregion

        #region Object Data
        public override void CreateChainedItem()
        {
            // Creates the base chained items only when none exist, so ends already set by
            // SetChainedItem or read from storage are kept.
            if (items == null || items.Count == 0)
                base.CreateChainedItem();
        }
        public override void InitializeData()
        {
            // Sets the default thickness and replaces the whole data list with the default length
            // at index 0 and the default neck length at index 1.
            InsulationThickness = defaultInsulationThickness;

            Data = GetDataList(defaultLength, defaultNeckLength);
        }
        public override string EntityType
        {
            get
            {
                return EntityTypeName;
            }
        }
        public override string Appellation
        {
            get
            {
                // Parts whose size is not yet fixed show a fixed name with an undecided-size tag
                // instead of the base name.
                if (UnfixedSize)
                    return "消音器 [サイズ未定]";
                else
                    return base.Appellation;
            }
        }
        public override bool EnableAggregate
        {
            get
            {
                return true;
            }
        }
        public override string DuctShapeType
        {
            get
            {
                // Shape label from both ends: 角 when both are rectangular types, 丸 when neither
                // is, 角丸 for a mix, and null when an end is missing.
                if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
                {
                    if (get_ChainedItem(1).Size.IsRectDuctType() && get_ChainedItem(2).Size.IsRectDuctType())
                        return "角";
                    else if (get_ChainedItem(1).Size.IsRectDuctType() == false && get_ChainedItem(2).Size.IsRectDuctType() == false)
                        return "丸";
                    else
                        return "角丸";
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// 集計を行うためのデータを作成して返します。
        /// </summary>
        public override ValleLia.Tools.AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // Returns a single aggregate row that counts this silencer once, with Value set to 1.
            AggregateDataPipeDuct data;
            ValleLia.Drawing.Layer layer;
            Purpose purposeInfo;

            string value;

            // A file that lacks the Silencer group gets nothing; a null file skips this check and
            // the row is built.
            if (aggregateFile != null && !aggregateFile.ContainsGroupKey("Silencer"))
                return null;

            value = null;
            AggregateData[] arrayOfAggregateData = new AggregateData[]
            {
                (data = new AggregateDataPipeDuct())
            };

            data.GroupKey = "Silencer";
            data.AssortGroup = base.GetAggregateGroupName(base.AggregateBunruiKey, base.AggregateGroupKey);

            layer = base.FindLayer(base.LayerID);
            data.Layer = layer == null ? "" : layer.Name;
            data.Floor = base.BaseFloorAggregate;

            purposeInfo = base.GetPurpose();

            // Without a purpose, the row is labelled 未設定, with an empty key and order 0. Otherwise
            // the key is the category and the purpose type joined by "|", and the order comes from
            // the application purpose list.
            data.SystemPurpose = purposeInfo == null ? "未設定" : purposeInfo.DisplayPurposeType;
            data.Purpose = purposeInfo == null ? "未設定" : purposeInfo.Name;
            data.PurposeKey = purposeInfo == null ? "" : purposeInfo.Category + "|" + purposeInfo.PurposeType;
            data.PurposeOrder = purposeInfo == null ? 0 : Application.PurposeList.GetOrderIndex(
                    purposeInfo.Category, purposeInfo.PurposeType);

            data.Item = PartsItemName;

            value = null;
            // The length text comes from the SilencerLength parameter. Only if that lookup fails
            // is Length rounded through Calc.Round to zero decimals.
            if (!GetParameter("SilencerLength", ref value))
                value = ValleLia.Math.Calc.Round(Length, 0).ToString();

            // Size text: parts with an unfixed size show the undecided tag and the length, round
            // ones the diameter text of ends 1 and 2 with φ, and rectangular ones width × height ×
            // length, for example 500×400×1500L.
            if (UnfixedSize)
                data.Size = "[サイズ未定]" + "×" + value + "L";

            else if (IsCircle == true)
            {
                data.Size = GetDuctPhi("", new short[] { 1, 2 }) + "φ×" + value + "L";
            }
            else
            {
                data.Size = GetDuctW("", new short[] { 1, 2 }) + "×" + GetDuctH("", new short[] { 1, 2 }) + "×" + value + "L";
            }

            SetAggregateCustomPropertyZoneData(arg, data);

            data.FullID = PartsID.FullID;
            data.Insulation = GetAggregateInsulation();
            data.Value = 1;

            return arrayOfAggregateData;
        }
        #endregion

        #region IDbTransaction Members
        public override DbEntity Clone()
        {
            // Clone creates a new Silencer and fills it through Copy, which adds nothing beyond
            // the base copy.
            Silencer entity = new Silencer();
            entity.Copy(this);
            return entity;
        }

        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
        }

        public override void Read(DictionaryReader reader)
        {
            // After the base read, the data list is reset to the defaults, and each stored value
            // replaces its default only when its key is present. A record without NeckLength
            // therefore gets 100.
            base.Read(reader);
            data = GetDataList(defaultLength, defaultNeckLength);
            double d = 0;
            if (reader.ReadDouble("SilencerLength", ref d))
                data[0] = d;
            if (reader.ReadDouble("NeckLength", ref d))
                data[1] = d;
        }
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            // Each value is written only when the list is long enough and the entry is not null.
            // An entry that is missing is left out, and Read later restores its default.
            if (data.Count > 0 && data[0] != null)
            {
                double d = (Double)data[0];
                writer.WriteDouble("SilencerLength", d);
            }
            if (data.Count > 1 && data[1] != null)
            {
                double d = (Double)data[1];
                writer.WriteDouble("NeckLength", d);
            }
        }
        /// <summary>
        /// パラメータセットを行います
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            // Resolves a parameter name to text in stages. Height, Height_Meter and BaseFloorName
            // are handled first, then the base is asked, then the silencer-specific names. When
            // the base recognises the name, its answer is returned at once, so the base decides
            // every name outside that first group.
            string v0 = null;
            string sy = null;
            string sx = null;
            string s3 = null;
            string s2 = null;

            bool ret = false;

            // GetUnfixedSizeText may change name through ref before any comparison. Its return
            // value is passed as the unfixed-size text to GetDuctW, GetDuctH and GetDuctPhi and
            // checked in SilencerSize.
            string usName = GetUnfixedSizeText(ref name);

            if (name == "Height")
            {
                ret = true;
                value = Calc.RoundEntity(get_Height(1)).ToString();
            }
            else if (name == "Height_Meter")
            {
                ret = true;
                // Height_Meter scales the rounded height by 0.001, so 2700 gives 2.7.
                value = (Calc.RoundEntity(get_Height(1)) * 0.001).ToString();
            }
            else if (name == "BaseFloorName")
            {
                ret = true;
                value = get_BaseFloorName(1);
            }
            else if (base.GetParameter(name, ref value))
                return true;

            // pv1 is the name with its unit part removed; only the two insert-allowance branches
            // compare against it.
            string pv1 = GetParameterNameWithoutUnit(name);

            if (name == "SilencerLength")
            {
                ret = true;
                value = Length.ToString();
            }
            else if (name == "SilencerNeckLength")
            {
                ret = true;
                // The neck length is read from data index 1 through get_Data and cast to double,
                // so it is not rounded.
                value = ((double)get_Data(1)).ToString();
            }
            else if (name == "InnerThickness")
            {
                ret = true;
                value = InsulationThickness.ToString();
            }
            else if (name == "Duct_W")
            {
                ret = true;
                // For a round part, both Duct_W and Duct_H return end 1's diameter. For a
                // rectangular part, width and height swap according to IsSizeSwap, and the values
                // are read from ends 1 and 2.
                if (IsCircle)
                    value = GetDuctPhi(usName, new short[] { 1 });
                else
                {
                    if (IsSizeSwap())
                        value = GetDuctH(usName, new short[] { 1, 2 });
                    else
                        value = GetDuctW(usName, new short[] { 1, 2 });
                }
            }
            else if (name == "Duct_H")
            {
                ret = true;
                if (IsCircle)
                    value = GetDuctPhi(usName, new short[] { 1 });
                else
                {
                    if (IsSizeSwap())
                        value = GetDuctW(usName, new short[] { 1, 2 });
                    else
                        value = GetDuctH(usName, new short[] { 1, 2 });
                }
            }
            else if (name == "Duct_Phi")
            {
                ret = true;
                value = GetDuctPhi(usName, new short[] { 1 });
            }
            else if (name == "TopHeight")
            {
                ret = true;
                value = Calc.RoundEntity(get_TopHeight(1)).ToString();
            }
            else if (name == "BottomHeight")
            {
                ret = true;
                value = Calc.RoundEntity(get_BottomHeight(1)).ToString();
            }
            else if (name == "TopHeight_Meter")
            {
                ret = true;
                value = (Calc.RoundEntity(get_TopHeight(1)) * 0.001).ToString();
            }
            else if (name == "BottomHeight_Meter")
            {
                ret = true;
                value = (Calc.RoundEntity(get_BottomHeight(1)) * 0.001).ToString();
            }
            else if (name == "Height1")
            {
                ret = true;
                value = Calc.RoundEntity(get_Height(1)).ToString();
            }
            else if (name == "Height2")
            {
                ret = true;
                value = Calc.RoundEntity(get_Height(2)).ToString();
            }
            else if (name == "VerticalHeight1")
            {
                ret = true;
                value = Calc.RoundEntity(get_Height(1)).ToString();
            }
            else if (name == "VerticalHeight2")
            {
                ret = true;
                value = Calc.RoundEntity(get_Height(2)).ToString();
            }
            else if (name == "TopHeight1")
            {
                ret = true;
                value = Calc.RoundEntity(get_TopHeight(1)).ToString();
            }
            else if (name == "TopHeight2")
            {
                ret = true;
                value = Calc.RoundEntity(get_TopHeight(2)).ToString();
            }
            else if (name == "BottomHeight1")
            {
                ret = true;
                value = Calc.RoundEntity(get_BottomHeight(1)).ToString();
            }
            else if (name == "BottomHeight2")
            {
                ret = true;
                value = Calc.RoundEntity(get_BottomHeight(2)).ToString();
            }
            else if (name == "BaseFloorName1")
            {
                ret = true;
                value = get_BaseFloorName(1);
            }
            else if (name == "BaseFloorName2")
            {
                ret = true;
                value = get_BaseFloorName(2);
            }
            else if (name == "Height1_Flow")
            {
                ret = true;
                // In the _Flow names, when IsReverseFlowDirection is true the digit matches the
                // end. Otherwise 1_Flow reads end 2 and 2_Flow reads end 1. Each branch calls this
                // method again with the plain name, so rounding and fallbacks are shared.
                if (IsReverseFlowDirection() == true)
                    GetParameter("Height1", ref value);
                else
                    GetParameter("Height2", ref value);
            }
            else if (name == "Height2_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    GetParameter("Height2", ref value);
                else
                    GetParameter("Height1", ref value);
            }
            else if (name == "VerticalHeight1_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    GetParameter("VerticalHeight1", ref value);
                else
                    GetParameter("VerticalHeight2", ref value);
            }
            else if (name == "VerticalHeight2_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    GetParameter("VerticalHeight2", ref value);
                else
                    GetParameter("VerticalHeight1", ref value);
            }
            else if (name == "TopHeight1_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    GetParameter("TopHeight1", ref value);
                else
                    GetParameter("TopHeight2", ref value);
            }
            else if (name == "TopHeight2_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    GetParameter("TopHeight2", ref value);
                else
                    GetParameter("TopHeight1", ref value);
            }
            else if (name == "BottomHeight1_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    GetParameter("BottomHeight1", ref value);
                else
                    GetParameter("BottomHeight2", ref value);
            }
            else if (name == "BottomHeight2_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    GetParameter("BottomHeight2", ref value);
                else
                    GetParameter("BottomHeight1", ref value);
            }
            else if (name == "BaseFloorName1_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    GetParameter("BaseFloorName1", ref value);
                else
                    GetParameter("BaseFloorName2", ref value);
            }
            else if (name == "BaseFloorName2_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    GetParameter("BaseFloorName2", ref value);
                else
                    GetParameter("BaseFloorName1", ref value);
            }
            else if (name == "SilencerSize")
            {
                ret = true;

                // SilencerSize joins the duct size and the length, for example 300φ×1500L for a
                // round part or 500×400×1500L for a rectangular one.
                if (IsCircle == true)
                {
                    GetParameter("Duct_Phi", ref value);

                    // φ is added only when the diameter text differs from usName, so the
                    // unfixed-size text from GetUnfixedSizeText goes out without the mark.
                    if (value != usName)
                        value += "φ";
                }
                else
                {
                    v0 = null;
                    sy = null;
                    GetParameter("Duct_W", ref v0);
                    GetParameter("Duct_H", ref sy);
                    value = v0 + "×" + sy;
                }

                sx = null;
                GetParameter("SilencerLength", ref sx);
                value = value + "×" + sx + "L";
            }
            else if (pv1 == "差込み代①")
            {
                s3 = null;

                // For insert allowance 1, a stored property value comes first, then end 1's
                // InsertLength, and "0" when end 1 is missing. The method returns true in all
                // three cases.
                if (base.TryGetPropertyValue(pv1, ref s3))
                    value = s3;
                else if (get_ChainedItem(1) != null)
                    value = get_ChainedItem(1).InsertLength.ToString();
                else
                    value = "0";

                return true;
            }
            else if (pv1 == "差込み代②")
            {
                s2 = null;

                // Insert allowance 2 follows the same order with end 2 and also returns true
                // whichever source is used.
                if (base.TryGetPropertyValue(pv1, ref s2))
                    value = s2;
                else if (get_ChainedItem(2) != null)
                    value = get_ChainedItem(2).InsertLength.ToString();
                else
                    value = "0";

                return true;
            }
            return ret;
        }
        public override bool SetParameter(string name, string value)
        {
            // Applies a parameter. Height is handled before the base; the base then gets the next
            // chance and returns at once if it accepts. The names below run only after the base
            // declines, and the method returns false for names nothing here handles.
            string pv1 = GetParameterNameWithoutUnit(name);

            bool ret = false;

            ChainedItem ci2;
            ChainedItem ci1;
            Point tOV2;
            Point tOV1;
            Point tOV0sy;
            Point tOV0sx;
            Point tOV0;
            Point tOVd;
            Point tOVs2;
            Point tOVs1;

            if (name == "Height")
            {
                ret = true;
                // Height and the other non-vertical height names move the whole part by the
                // difference between the target and the current value. For example, a current
                // height of 2500 at end 1 and a value of "2700" shift BasePoint up by 200.
                BasePoint = BasePoint +
                    new Point(0, 0, StringConvert.ToDouble(value) - get_Height(1));
            }
            else if (base.SetParameter(name, value))
                return true;

            if (name == "TopHeight")
            {
                ret = true;
                tOV0 = new Point(0, 0, StringConvert.ToDouble(value) - get_TopHeight(1));
                BasePoint = BasePoint + tOV0;
            }
            else if (name == "BottomHeight")
            {
                ret = true;
                tOV0sx = new Point(0, 0, StringConvert.ToDouble(value) - get_BottomHeight(1));
                BasePoint = BasePoint + tOV0sx;
            }
            else if (name == "Height1")
            {
                ret = true;
                tOV0sy = new Point(0, 0, StringConvert.ToDouble(value) - get_Height(1));
                BasePoint = BasePoint + tOV0sy;
            }
            else if (name == "Height2")
            {
                ret = true;
                tOV1 = new Point(0, 0, StringConvert.ToDouble(value) - get_Height(2));
                BasePoint = BasePoint + tOV1;
            }
            else if (name == "VerticalHeight1")
            {
                ret = true;
                tOV2 = new Point(0, 0, StringConvert.ToDouble(value) - get_Height(1));
                // Vertical heights move the part through NodeMoveOnlyContainer rather than by
                // shifting BasePoint.
                NodeMoveOnlyContainer(tOV2);
            }
            else if (name == "VerticalHeight2")
            {
                ret = true;
                tOVd = new Point(0, 0, StringConvert.ToDouble(value) - get_Height(2));
                NodeMoveOnlyContainer(tOVd);
            }
            else if (name == "TopHeight1")
            {
                ret = true;
                tOVs1 = new Point(0, 0, StringConvert.ToDouble(value) - get_TopHeight(1));
                BasePoint = BasePoint + tOVs1;
            }
            else if (name == "TopHeight2")
            {
                ret = true;
                tOVs2 = new Point(0, 0, StringConvert.ToDouble(value) - get_TopHeight(2));
                BasePoint = BasePoint + tOVs2;
            }
            else if (name == "BottomHeight1")
            {
                ret = true;
                BasePoint =
                    BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - get_BottomHeight(1));
            }
            else if (name == "BottomHeight2")
            {
                ret = true;
                BasePoint =
                    BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - get_BottomHeight(2));
            }
            else if (name == "SilencerLength")
            {
                double valueD = StringConvert.ToDouble(value);
                // A length of zero or below is ignored and reported as not handled, so data[0]
                // keeps its old value.
                if (valueD > 0)
                {
                    ret = true;
                    Length = valueD;
                }
            }
            else if (name == "SilencerNeckLength")
            {
                ret = true;
                set_Data(1, StringConvert.ToDoublePositive(value));
            }
            else if (name == "InnerThickness")
            {
                ret = true;
                InsulationThickness = StringConvert.ToDoublePositive(value);
            }
            else if (name == "Duct_W")
            {
                ret = true;
                
                // As in GetParameter, Duct_W writes the height when IsSizeSwap is true, so the
                // name keeps matching what the getter shows. Both ends are written.
                if (IsSizeSwap())
                    SetDuctH(value, new short[] { 1, 2 });
                else
                    SetDuctW(value, new short[] { 1, 2 });
            }
            else if (name == "Duct_H")
            {
                ret = true;

                if (IsSizeSwap())
                    SetDuctW(value, new short[] { 1, 2 });
                else
                    SetDuctH(value, new short[] { 1, 2 });
            }
            else if (name == "Duct_Phi")
            {
                ret = true;
                // The diameter is written to both ends at once.
                SetDuctPhi(value, new short[] { 1, 2 });
            }
            else if (name == "Height1_Flow")
            {
                ret = true;
                // The _Flow names map to end 1 or end 2 exactly as in GetParameter and call this
                // method again with the plain name.
                if (IsReverseFlowDirection() == true)
                    SetParameter("Height1", value);
                else
                    SetParameter("Height2", value);
            }
            else if (name == "Height2_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    SetParameter("Height2", value);
                else
                    SetParameter("Height1", value);
            }
            else if (name == "VerticalHeight1_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    SetParameter("VerticalHeight1", value);
                else
                    SetParameter("VerticalHeight2", value);
            }
            else if (name == "VerticalHeight2_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    SetParameter("VerticalHeight2", value);
                else
                    SetParameter("VerticalHeight1", value);
            }
            else if (name == "TopHeight1_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    SetParameter("TopHeight1", value);
                else
                    SetParameter("TopHeight2", value);
            }
            else if (name == "TopHeight2_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    SetParameter("TopHeight2", value);
                else
                    SetParameter("TopHeight1", value);
            }
            else if (name == "BottomHeight1_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    SetParameter("BottomHeight1", value);
                else
                    SetParameter("BottomHeight2", value);
            }
            else if (name == "BottomHeight2_Flow")
            {
                ret = true;
                if (IsReverseFlowDirection() == true)
                    SetParameter("BottomHeight2", value);
                else
                    SetParameter("BottomHeight1", value);
            }
            else if (pv1 == "差込み代①")
            {
                // The insert allowance is stored as a millimetre property and also copied into the
                // end's InsertLength, after which UpdateChainedItem is called with that end. If
                // the end is missing, only the property is kept.
                SetPropertyValue(pv1, value, "mm", PartsDataTypes.ReadWrite);

                ci1 = get_ChainedItem(1);
                if (ci1 != null)
                {
                    ci1.InsertLength = StringConvert.ToDouble(value);
                    UpdateChainedItem(ci1);
                }

                ret = true;
            }
            else if (pv1 == "差込み代②")
            {
                SetPropertyValue(pv1, value, "mm", PartsDataTypes.ReadWrite);

                ci2 = get_ChainedItem(2);
                if (ci2 != null)
                {
                    ci2.InsertLength = StringConvert.ToDouble(value);
                    UpdateChainedItem(ci2);
                }

                ret = true;
            }

            return ret;
        }
        /// <summary>
        /// 登録されたパラメータの内容チェック
        /// </summary>
        /// <param name="errs">エラーが発生したプロパティのリスト</param>
        /// <returns>エラーが発生するかどうか</returns>
        public override bool CheckParameters(System.Collections.Specialized.StringCollection errs)
        {
            return base.CheckParameters(errs);
        }
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            string item;
            // Builds the property list: silencer lengths and thickness, then size IDs by shape,
            // then height IDs by layout. It then removes the hatch settings and merges in external
            // part properties.
            StringCollection ids = base.GetPropertyIDs(arg);
            ids.Add("Duct.SilencerLength");
            ids.Add("Duct.SilencerNeckLength");
            ids.Add("Duct.InnerThickness");
            if (IsCircle)
            {
                ids.Add("Route.Duct_Phi");
            }
            else
            {
                ids.Add("Route.Duct_W");
                ids.Add("Route.Duct_H");
            }

            // When both ends sit at the same Z and their sizes are equal under the document's size
            // table, single top and bottom heights are offered. Otherwise per-end floor names are
            // offered, plus vertical or horizontal per-end heights.
            double ci2Z = get_ChainedItem(2).Point.Z;
            if (Calc.IsNearValue(get_ChainedItem(1).Point.Z, ci2Z) &&
                get_ChainedItem(1).Size.IsEquals(get_ChainedItem(2).Size, Size.GetSizeTable(this.DocumentSettings)))
            {
                ids.Add("Route.TopHeight");
                ids.Add("Route.BottomHeight");
            }
            else
            {
                ids.Add("Route.BaseFloorName1_Flow");
                ids.Add("Route.BaseFloorName2_Flow");

                if (IsVerticalParts())
                {
                    ids.Add("Route.VerticalHeight1_Flow");
                    ids.Add("Route.VerticalHeight2_Flow");
                }
                else
                {
                    ids.Add("Route.Height1_Flow");
                    ids.Add("Route.Height2_Flow");
                    ids.Add("Route.TopHeight1_Flow");
                    ids.Add("Route.TopHeight2_Flow");
                    ids.Add("Route.BottomHeight1_Flow");
                    ids.Add("Route.BottomHeight2_Flow");
                }
            }

            // このパーツは指定した網目のスタイルを使用しない
            ids.Remove("Design.HatchStyleType");
            ids.Remove("Design.HatchPitch");
            ids.Remove("Design.HatchWidth");

            // The insert allowances are added here only for round parts whose end 1 is male (オス),
            // and only if not already present, so neither ID is listed twice.
            if (IsCircle)
            {
                item = "オス";
                if (get_ChainedItem(1).InsertTypeName == item)
                {
                    if (!ids.Contains("Parts.ParameterWithUnit_差込み代①[mm]"))
                        ids.Add("Parts.ParameterWithUnit_差込み代①[mm]");
                    if (!ids.Contains("Parts.ParameterWithUnit_差込み代②[mm]"))
                        ids.Add("Parts.ParameterWithUnit_差込み代②[mm]");
                }
            }

            return UnionExternalPartsPropertyIDs(ids);
        }
        /// <summary>
        /// プロパティの状態を判定して返します。
        /// </summary>
        /// <param name="propertyID">状態を判定するプロパティを指定します。</param>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // Only properties that the base leaves Normal are reconsidered. Each
            // silencer-specific, size, height and fabricate numbering ID in the chain below then
            // becomes ReadOnly.
            PropertyState ret = base.GetPropertyState(propertyID);

            if (ret == PropertyState.Normal)
            {
                if (propertyID == "Duct.SilencerLength")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Duct.SilencerNeckLength")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Duct.InnerThickness")
                    ret = PropertyState.ReadOnly;

                else if (propertyID == "Route.Duct_W")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.Duct_H")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.Duct_Phi")
                    ret = PropertyState.ReadOnly;

                else if (propertyID == "Route.TopHeight")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.BottomHeight")
                    ret = PropertyState.ReadOnly;

                else if (propertyID == "Route.Height1_Flow")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.Height2_Flow")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.VerticalHeight1_Flow")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.VerticalHeight2_Flow")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.TopHeight1_Flow")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.TopHeight2_Flow")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.BottomHeight1_Flow")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.BottomHeight2_Flow")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.BaseFloorName1_Flow")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.BaseFloorName2_Flow")
                    ret = PropertyState.ReadOnly;

                else if (propertyID == "Parts.ParameterWithUnit_差込み代①[mm]" ||
                    propertyID == "Parts.ParameterWithUnit_差込み代②[mm]")
                {
                    // The insert allowances are ReadOnly when end 1 is male and Normal otherwise.
                    // Since GetPropertyIDs lists them only for male round ends, they normally show
                    // as read-only.
                    string item = "オス";
                    if (get_ChainedItem(1).InsertTypeName == item)
                        ret = PropertyState.ReadOnly;
                    else
                        ret = PropertyState.Normal;
                }

                else if (propertyID == "Fabricate.NumberingIndividualName")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingIndividualNumber")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingFabricateName")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingFabricateNumber")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingPrefabName")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingPrefabNumber")
                    ret = PropertyState.ReadOnly;
            }

            // Any Parts. property that ended up ReadOnly is passed to
            // GetExternalPartsPropertyState, which may give it a different state.
            if (ret == PropertyState.ReadOnly && propertyID.StartsWith("Parts."))
                ret = GetExternalPartsPropertyState(propertyID, PropertyState.ReadOnly);

            return ret;
        }
        #endregion

        #region Parts
        /// <summary>
        /// 部品展開時の部品グループ名を返します。
        /// </summary>
        /// <returns></returns>
        public override string GetExpSelGroup()
        {
            // The group key is the folder ID plus True or False from IsCircle, so round and
            // rectangular silencers fall into separate groups.
            return PartsID.FolderFullID + @"\" + IsCircle.ToString();
        }
        /// <summary>
        /// 部品展開時の部品アイテム名を返します。
        /// </summary>
        /// <returns></returns>
        public override string GetExpSelItem()
        {
            // The item key appends end 1's sizes. A rectangular 500 × 400 end gives
            // FullID\500\400, a round one appends only Value1, and with no end 1 the bare FullID
            // is returned.
            string result = PartsID.FullID;
            if (get_ChainedItem(1) != null)
            {
                if (get_ChainedItem(1).Size.IsRectDuctType())
                {
                    result += @"\" + get_ChainedItem(1).Size.Value1;
                    result += @"\" + get_ChainedItem(1).Size.Value2;
                }
                else
                    result += @"\" + get_ChainedItem(1).Size.Value1;
            }
            return result;
        }
        #endregion

        #region IFC制御
        public override IfcEntityClass GetIfcEntityClass(string representationType,
            IfcSchemaVersionInfo.Versions schemaVersion)
        {
            // Round silencers add a ROUND PredefinedType key and then call InitIfcEntityInfos;
            // rectangular ones return the base class unchanged.
            IfcEntityClass iec = base.GetIfcEntityClass(representationType, schemaVersion);

            if (IsCircle)
            {
                iec.AddTypeClassKey("PredefinedType", "ROUND", true);
                iec.InitIfcEntityInfos();
            }
            return iec;
        }
        #endregion

        #region 任意位置機能
        SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            // Builds snap points for views where the viewport normal IsVertical to end 2's vector,
            // as chosen by the public overload. It returns null if an end is missing.
            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
            {
                SpotCreateAlignmentItems result;

                // By default, end 2's normal is the offset direction for top and bottom, with
                // Value2 as its extent, and its Y vector is the side direction, with Value1. If
                // the part's YVector is not vertical to the viewport normal, the two directions
                // and sizes trade places.
                Point ci2VectorYT = get_ChainedItem(2).Normal;
                Point ci2VectorYV = get_ChainedItem(2).YVector;

                int n = 0;
                Point ci2PointT = get_ChainedItem(1).Point;
                Point ci2PointV = get_ChainedItem(2).Point;
                double p = get_ChainedItem(1).Size.Value2;
                double q = get_ChainedItem(2).Size.Value2;
                double p0 = get_ChainedItem(1).Size.Value1;
                double q0 = get_ChainedItem(2).Size.Value1;
                Point vn = viewport.Normal;
                if (YVector.IsVertical(vn) == false)
                {
                    ci2VectorYT = get_ChainedItem(2).YVector;
                    ci2VectorYV = get_ChainedItem(2).Normal;
                    p = get_ChainedItem(1).Size.Value1;
                    q = get_ChainedItem(2).Size.Value1;
                    p0 = get_ChainedItem(1).Size.Value2;
                    q0 = get_ChainedItem(2).Size.Value2;
                }
                // The offset direction is flipped when its component along the viewport normal is
                // negative, so Top and Bottom shift to the same side of the view whichever way the
                // end faces.
                if (ci2VectorYT.ComponentsOfVector(viewport.Normal) < 0)
                    ci2VectorYT.Reverse();
                // Top and Bottom shift both end points (end 1 into ci2PointT, end 2 into
                // ci2PointV) by half the extent; for an extent of 400 that is 200.
                if (alignmentHeight == SpotCreateAlignmentHeights.Top)
                {
                    ci2PointT += ci2VectorYT * p * 0.5;
                    ci2PointV += ci2VectorYT * q * 0.5;
                }
                if (alignmentHeight == SpotCreateAlignmentHeights.Bottom)
                {
                    ci2PointT -= ci2VectorYT * p * 0.5;
                    ci2PointV -= ci2VectorYT * q * 0.5;
                }
                // The side points lie at half of each end's other size on either side of that
                // end's point.
                Point symbolTopPoint = ci2PointT + ci2VectorYV * p0 * 0.5;
                Point symbolBottomPoint = ci2PointT - ci2VectorYV * p0 * 0.5;

                Point bottomPoint1 = ci2PointV - ci2VectorYV * q0 * 0.5;
                Point topPoint1 = ci2PointV + ci2VectorYV * q0 * 0.5;

                // The side points get sub index 0, end 1's point is marked Center, and end 2's
                // point is marked Edge. The midpoint of the two end points is added last with
                // index 0.
                result = new SpotCreateAlignmentItems();
                result.AddItem(n, symbolTopPoint);
                result.AddItem(n, bottomPoint1);

                result.AddItem((int)SpotCreateAlignmentSubs.Center, ci2PointT);
                result.AddItem(n, symbolBottomPoint);
                result.AddItem(n, topPoint1);
                result.AddItem((int)SpotCreateAlignmentSubs.Edge, ci2PointV);

                Point wkP = (ci2PointT + ci2PointV) / 2;
                result.AddItem(0, wkP);

                return result.ToArray();
            }
            else
                return null;
        }
        public override SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, string alignmentKey, SpotCreateAlignmentHeights alignmentHeight)
        {
            // Design symbols use the base behaviour. Otherwise the view direction against end 2's
            // vector picks one of the two local builders, and null comes back if an end is
            // missing.
            if (IsDesignSymbol())
                return base.GetAlignmentItems(viewport, alignmentKey, alignmentHeight);

            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
            {
                if (viewport.Normal.IsVertical(get_ChainedItem(2).Vector))
                    return GetAlignmentItems(viewport, alignmentHeight);
                else
                    return GetAlignmentItemsUpOrDown(viewport, alignmentHeight);
            }
            else
                return null;
        }
        #endregion

        #region Chained Item
        /// <summary>
        /// 接続パーツの配列（経路）を設定します
        /// </summary>
        /// <param name="chains"></param>
        public override void SetChainedItem(ChainedItems chains)
        {
            // Rebuilds the two ends from the given chain. Both new ends start at end 1's point,
            // and each is pushed out by half the chamber length along its own vector. With
            // opposite vectors and a Length of 1500, the ends end up 750 either side of that
            // point.
            Backup();
            items = new ChainedItems();
            ChainedItem ci1 = MakeChainedItem(1, chains[1]);
            ChainedItem ci2 = MakeChainedItem(2, chains[2]);

            // If either end cannot be made, the method logs and returns, leaving items as a new,
            // empty collection.
            if (ci1 == null || ci2 == null)
            {
                // ダクト接続情報が無く、ここで生成できない場合は
                // 呼び出し元でダクト生成を行います
                Message.Debug("消音器のチェインアイテム設定がおかしい");
                return;
            }

            // CircleToRectChainedItem runs before the kink test and before any size is copied
            // between the ends.
            CircleToRectChainedItem(ci1, ci2, null, null);

            // A kinked pair is added exactly as made. This method does not equalise its sizes,
            // move its points or change its insert settings.
            if (IsKinkChainedItem(new ChainedItem[] { ci1, ci2 }) == false)
            {
                // 曲がり判定でなかったら、サイズを統一する
                PartsItem pi = GetSymbolPartsItem();

                // End 2 takes end 1's width, height and point, so both ends share one
                // cross-section and one start point before they are pushed apart.
                ci2.Size.Value1 = ci1.Size.Value1;
                ci2.Size.Value2 = ci1.Size.Value2;
                ci2.Point = ci1.Point;

                double length = Length * 0.5;
                ci1.Length = length;
                ci1.Point += ci1.Vector * length;
                // Single-line lengths come from the symbol parts item's 単線距離 properties, and only
                // when that item exists.
                if (pi != null)
                    ci1.SingleLength = StringConvert.ToDouble(pi.GetPropertyValue("単線距離①"));
                // Spiral-duct ends become male insert connections, using the stored allowance or
                // 50 when none is stored. For all other ends, the connection type, insert type and
                // allowance are cleared to empty and 0.
                if (ci1.Size.IsSpiralDuctCategory())
                {
                    ci1.ConnectTypeName = "差込み(円形)";
                    ci1.InsertTypeName = "オス";
                    string s0 = null;
                    if (TryGetPropertyValue("差込み代①", ref s0))
                    {
                        ci1.InsertLength = StringConvert.ToDouble(s0);
                    }
                    else
                        ci1.InsertLength = 50;
                }
                else
                {
                    ci1.ConnectTypeName = "";
                    ci1.InsertTypeName = "";
                    ci1.InsertLength = 0;
                }

                length = Length * 0.5;
                ci2.Length = Length * 0.5;
                ci2.Point += ci2.Vector * length;
                if (pi != null)
                    ci2.SingleLength = StringConvert.ToDouble(pi.GetPropertyValue("単線距離②"));
                if (ci2.Size.IsSpiralDuctCategory())
                {
                    ci2.ConnectTypeName = "差込み(円形)";
                    ci2.InsertTypeName = "オス";
                    string s0 = null;
                    if (TryGetPropertyValue("差込み代②", ref s0))
                    {
                        ci2.InsertLength = StringConvert.ToDouble(s0);
                    }
                    else
                        ci2.InsertLength = 50;
                }
                else
                {
                    ci2.ConnectTypeName = "";
                    ci2.InsertTypeName = "";
                    ci2.InsertLength = 0;
                }
            }
            items.Add(ci1);
            items.Add(ci2);
        }
        #endregion

        #region スポット作成用パラメータ制御
        public override SettingsProvider GetSpotPartsParameters()
        {
            // Collects the settings needed to recreate this silencer at a spot: shape as Circle or
            // Rect, fixed sizes, length, neck length and insulation thickness. The variable s is
            // shared across lookups, but each key is set only when its own lookup succeeds.
            SettingsProvider setting = new SettingsProvider();

            string s = null;
            s = "";

            if (IsCircle)
            {
                setting.set_String("形状", "Circle");
                // Sizes are read under names prefixed with FixedSizePropertyKey, not under the
                // plain size names.
                if (GetParameter(FixedSizePropertyKey + "Duct_Phi", ref s))
                    setting.set_String("Duct_Phi", s);
            }
            else
            {
                setting.set_String("形状", "Rect");
                if (GetParameter(FixedSizePropertyKey + "Duct_W", ref s))
                    setting.set_String("Duct_W", s);
                if (GetParameter(FixedSizePropertyKey + "Duct_H", ref s))
                    setting.set_String("Duct_H", s);
            }

            if (GetParameter("SilencerLength", ref s))
                setting.set_String("SilencerLength", s);

            if (GetParameter("SilencerNeckLength", ref s))
                setting.set_String("SilencerNeckLength", s);

            if (GetParameter("InsulationThickness", ref s))
                setting.set_String("InsulationThickness", s);

            return setting;
        }
        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {
            // Applies spot settings; null settings change nothing. The shape is round when either
            // the IsCircle flag is set or 形状 is "Circle", which is what GetSpotPartsParameters
            // writes.
            if (@params != null)
            {
                ChainedItems chains;

                bool isCircle = @params.GetBoolean("IsCircle", false) || @params.GetString("形状", "") == "Circle";
                double phi = 0;
                double height;
                double width;

                if (isCircle)
                {
                    // Missing sizes fall back to a diameter of 400, or to 500 wide by 400 high.
                    phi = @params.GetDouble("Duct_Phi", 400);
                    height = phi;
                    width = phi;
                }
                else
                {
                    height = @params.GetDouble("Duct_H", 400);
                    width = @params.GetDouble("Duct_W", 500);
                }

                // Length is set before any ends are built, so SetChainedItem spaces new ends by
                // this value.
                Length = @params.GetDouble("SilencerLength", defaultLength);

                // When there are no ends yet, two are made at the alignment point. End 1 faces
                // against the alignment vector and end 2 along it; both share size and normal and
                // have ConnectEnd set, and SetChainedItem then separates them by the length.
                if (ChainedItems.Count == 0)
                {
                    chains = new ChainedItems();

                    ChainedItem ci1 = new ChainedItem();
                    Size size = new Size();
                    ci1.Size = size;

                    // Round ends get the spiral duct category, while rectangular ones take their
                    // category from the 接続口種類 property.
                    if (isCircle)
                        size.Category = "スパイラルダクト系";
                    else
                        ci1.Size.Category = GetPropertyValue("接続口種類");

                    // A round part stores its diameter in both Value1 and Value2.
                    ci1.Size.Value1 = width;
                    ci1.Size.Value2 = height;
                    ci1.Vector = -PartsAlignmentInfo.Vector;
                    ci1.Normal = PartsAlignmentInfo.Normal;
                    ci1.No = 1;
                    ci1.Point = PartsAlignmentInfo.Point;
                    ci1.ConnectEnd = true;

                    ChainedItem ci2 = new ChainedItem();
                    ci2.Copy(ci1);
                    ci2.Vector = PartsAlignmentInfo.Vector;
                    ci2.No = 2;
                    ci2.ConnectEnd = true;

                    chains.Add(ci1);
                    chains.Add(ci2);

                    SetChainedItem(chains);
                }
                else
                {
                    // Existing ends are resized only when isSetSize is true. The change goes
                    // through SetParameter, so the same width/height swap rules apply.
                    if (isSetSize)
                    {
                        if (isCircle)
                            SetParameter("Duct_Phi", phi.ToString());
                        else
                        {
                            SetParameter("Duct_W", width.ToString());
                            SetParameter("Duct_H", height.ToString());
                        }
                    }
                }

                // Neck length and insulation thickness are applied on every call, taken from the
                // settings or from the defaults of 100 and 25.
                double n = defaultNeckLength;
                SetParameter("SilencerNeckLength",
                    @params.GetString("SilencerNeckLength", n.ToString()));

                n = defaultInsulationThickness;
                SetParameter("InsulationThickness",
                    @params.GetString("InsulationThickness", n.ToString()));
            }
        }
        #endregion

        #region 類似通り芯機能用パラメーター制御
        public override bool IsNearShape(Entity entity)
        {
            // Two silencers are near in shape when the base agrees, both are round or both
            // rectangular, and their length and neck length match within Calc.IsNearValue.
            // Anything that is not a Silencer, or data with fewer than two values on either side,
            // is not near.
            Silencer target = entity as Silencer;
            if (target == null)
                return false;

            if (base.IsNearShape(entity) == false)
                return false;

            if (IsCircle != target.IsCircle)
                return false;

            // 両方の図形が同じならば値の比較を行う
            if (Data.Count >= 2
                && target.Data.Count >= 2)
            {
                for (int i = 0; i < 2; i++)
                {
                    double tv = (Double)target.get_Data(i);
                    if (Calc.IsNearValue((Double)get_Data(i), tv) == false)
                        return false;
                }

                return true;
            }
            else
                return false;
        }

        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity,
            IDrawingSurface drawingSurface)
        {
            // Same test as IsNearShape, but built on the base overlap check that takes a drawing
            // surface.
            Silencer target = dbEntity as Silencer;
            if (target == null)
                return false;

            if (base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface) == false)
                return false;

            if (IsCircle != target.IsCircle)
                return false;

            // 両方の図形が同じならば値の比較を行う
            if (Data.Count >= 2
                && target.Data.Count >= 2)
            {
                for (int i = 0; i < 2; i++)
                {
                    double tv = (Double)target.get_Data(i);
                    if (Calc.IsNearValue((Double)get_Data(i), tv) == false)
                        return false;
                }

                return true;
            }
            else
                return false;
        }
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            // Forwards to the overload above with a null drawing surface.
            return IsNearShapeForOverlapEntity(dbEntity, null);
        }
        #endregion

        #region IMeasureys Members
        public virtual bool MeasureMove(MeasureArg arg)
        {
            // Moves and resizes the silencer along its length from a measured drag between two
            // named points. It returns false when the names are equal, a point lookup fails, the
            // axis is not X, or MeasureMoveRectangle rejects the change.
            string sBasePoint = null;

            if (arg.BasePointName == arg.MovePointName)
                return false;

            // Backup runs before the point lookups, so it happens even when a later check returns
            // false.
            Backup();

            sBasePoint = null;
            if (!GetParameter(arg.BasePointName, ref sBasePoint))
                return false;
            
            // Both names are parameter names whose text values are parsed as points.
            Point basePoint = Point.Parse(sBasePoint);

            if (!GetParameter(arg.MovePointName, ref sBasePoint))
                return false;

            Point testPoint = Point.Parse(sBasePoint);

            // 計算用の四角形である消音器の長さ方向のベクトルを計算
            Point v0 = Vector;
            Point n0 = Normal;

            // Only a measure along the X axis, as judged by arg from the part's Normal and Vector,
            // is accepted.
            if (arg.GetAxisType(n0, v0) != MeasureArg.AxisTypes.AXIS_X)
                return false;

            Rectangle rect = new Rectangle();

            // The working rectangle is centred half of end 1's Value1 away from BasePoint, against
            // the normal. Its width is the chamber length and its height is Value1.
            Point rectCenter = (Normal * get_ChainedItem(1).Size.Value1 * 0.5);
            Point BasePoint0 = BasePoint - rectCenter;

            rect.Center = BasePoint0;
            rect.Width = Length;
            rect.Height = get_ChainedItem(1).Size.Value1;

            rect.Normal = Normal;
            rect.Vector = Vector;

            if (!arg.MeasureMoveRectangle(ref rect, basePoint, testPoint))
                return false;

            // 新しく生成された四角形の中心点を、各パーツの配置ルール
            // に当はめ返却
            Point b0 = BasePoint;
            // The moved rectangle's centre is shifted back by the same half-size offset and
            // BasePoint is subtracted, which gives the move vector; an unchanged rectangle yields
            // zero.
            Point n1 = (Normal) * (get_ChainedItem(1).Size.Value1 * 0.5);
            Point ret = rect.Center + n1 - b0;

            // 移動・サイズ変更実行
            Container container = FindEntity(ContainerID) as Container;
            // The move and the length change happen only through the owning container. Without
            // one, the method still returns true, with nothing changed beyond the Backup.
            if (container != null)
            {
                DbEntities des = new DbEntities();
                des.Add(this);

                container.MoveContainer(des, ret);
                // The new length is applied after the container move, and ReplaceContainer is then
                // called with the ExtentChanged flag.
                Length = rect.Width;
                container.ReplaceContainer(ID, ContainerNode.WorkFlag.ExtentChanged);
            }
            return true;
        }

        #endregion

        #region 任意位置UpOrDown取得
        /// <summary>
        /// 消音器の任意位置を取得します。
        /// z軸が変更された消音器の場合です。
        /// </summary>
        /// <param name="viewport"></param>
        /// <param name="alignmentHeight"></param>
        /// <returns></returns>
        SpotCreateAlignmentItem[] GetAlignmentItemsUpOrDown(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            // Builds snap points for views where the viewport normal is not vertical to end 2's
            // vector. Each end point is moved back by half its Value1 along its Y vector, and the
            // top and bottom points lie half its Value2 along its normal on either side.
            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
            {
                SpotCreateAlignmentItems result;

                Point v0 = get_ChainedItem(1).YVector * get_ChainedItem(1).Size.Value1 * 0.5;
                Point p0 = get_ChainedItem(1).Point - v0;

                Point topPoint01 = p0 + (get_ChainedItem(1).Normal * get_ChainedItem(1).Size.Value2 * 0.5);
                Point bottomPoint01 = p0 - (get_ChainedItem(1).Normal * get_ChainedItem(1).Size.Value2 * 0.5);

                Point v1 = get_ChainedItem(2).YVector * get_ChainedItem(2).Size.Value1 * 0.5;
                Point _p0 = get_ChainedItem(2).Point - v1;

                Point topPoint02 = _p0 + (get_ChainedItem(2).Normal * get_ChainedItem(2).Size.Value2 * 0.5);
                Point bottomPoint02 = _p0 - (get_ChainedItem(2).Normal * get_ChainedItem(2).Size.Value2 * 0.5);

                result = new SpotCreateAlignmentItems();

                // Only rectangular silencers get the face and end points; a round one returns just
                // the midpoint of the two shifted end points.
                if (!IsCircle)
                {

                    result.AddItem(0, topPoint01);
                    result.AddItem(0, bottomPoint01);

                    result.AddItem((int)SpotCreateAlignmentSubs.Center, p0);

                    result.AddItem(0, topPoint02);
                    result.AddItem(0, bottomPoint02);
                    result.AddItem((int)SpotCreateAlignmentSubs.Edge, _p0);
                }

                Point c0 = (p0 + _p0) / 2;
                result.AddItem(0, c0);

                return result.ToArray();
            }
            else
                return null;
        }
        #endregion

        #region Primitive取得
        /// <summary>
        /// 消音器のPrimitiveの取得
        /// </summary>
        ValleLia.Primitives.Primitives GetPrimitivesSilencer(IDrawingSurface drawingSurface)
        {
            // Builds the drawing: a full body with necks when single-line depiction is off, or the
            // symbol from the parts item when it is on. With fewer than two data values it returns
            // null, and GetPrimitives draws question primitives instead.
            if (data.Count < 2)
                return null;

            ValleLia.Primitives.Primitives prims;

            bool sDepiction = canSingleDepiction(drawingSurface);
            double flangeCheckSize = 0;
            double flangeWidth = 0;
            double flangeHeight = 0;
            double wTol;
            double dcsp;

            // The flange check size from end 1 sets where the rectangular necks begin.
            GetFlangeSize(get_ChainedItem(1), ref flangeCheckSize, ref flangeWidth, ref flangeHeight);
            wTol = InsulationThickness;
            dcsp = (Double)data[1];

            prims = new ValleLia.Primitives.Primitives();

            if (!sDepiction)
            {
                if (IsCircle)
                {
                    // The radius is half of Value1 for a round duct type, otherwise half of
                    // Value2, plus the insulation thickness; a 300 duct with 25 of insulation
                    // gives 175.
                    double r;

                    if (get_ChainedItem(1).Size.IsCircleDuctType())
                        r = get_ChainedItem(1).Size.Value1 * 0.5 + wTol;
                    else
                        r = get_ChainedItem(1).Size.Value2 * 0.5 + wTol;
                    
                    {
                        Cylinder ductCy = new Cylinder();
                        // The body starts one neck length in from end 1 and is Length minus two
                        // necks deep, for example 1500 - 2 × 100 = 1300. It extends along the
                        // reversed end 1 vector, away from the end.
                        ductCy.Depth = Length - dcsp * 2;
                        ductCy.ShapeOfLower.Center = get_ChainedItem(1).Point -
                            (get_ChainedItem(1).Vector * dcsp);
                        ductCy.ShapeOfLower.Normal = -get_ChainedItem(1).Vector;
                        ductCy.ShapeOfLower.Vector = get_ChainedItem(1).YVector;
                        ductCy.ShapeOfLower.Radius = r;
                        ductCy.HideShapeOfLower = false;
                        ductCy.HideShapeOfUpper = false;
                        ductCy.HatchStyle = 1;
                        ductCy.HatchPitch = DrawingSettings.GetSingle("StaticSettings.Facility.SilentElbowHatchPitch", 1);
                        ductCy.HatchWidth = DrawingSettings.GetInt16("StaticSettings.Facility.SilentElbowHatchWidth", 1);
                        prims.Add("duct", ductCy);
                    }
                    // Round necks are drawn at each end point, one neck length deep, at the bare
                    // duct radius without insulation, and only when the neck length is positive.
                    if (dcsp > 0)
                    {
                        Cylinder rCy = new Cylinder();
                        rCy.Depth = dcsp;
                        rCy.ShapeOfLower.Center = get_ChainedItem(1).Point;
                        rCy.ShapeOfLower.Radius = get_ChainedItem(1).Size.Value1 * 0.5;
                        rCy.ShapeOfLower.Normal = -get_ChainedItem(1).Vector;
                        rCy.ShapeOfLower.Vector = get_ChainedItem(1).YVector;
                        rCy.HideShapeOfLower = false;
                        rCy.HideShapeOfUpper = false;
                        prims.Add("neck1", rCy);

                        Cylinder _rCy = new Cylinder();
                        _rCy.Depth = dcsp;
                        _rCy.ShapeOfLower.Center = get_ChainedItem(2).Point;
                        _rCy.ShapeOfLower.Radius = get_ChainedItem(2).Size.Value1 * 0.5;
                        _rCy.ShapeOfLower.Normal = -get_ChainedItem(2).Vector;
                        _rCy.ShapeOfLower.Vector = get_ChainedItem(2).YVector;
                        _rCy.HideShapeOfLower = false;
                        _rCy.HideShapeOfUpper = false;
                        prims.Add("neck2", _rCy);
                    }
                }
                else
                {
                    Cube ductCu = new Cube();
                    ductCu.Depth = Length - dcsp * 2;
                    ductCu.ShapeOfLower.Center = get_ChainedItem(1).Point -
                        (get_ChainedItem(1).Vector * dcsp);
                    ductCu.ShapeOfLower.Normal = -get_ChainedItem(1).Vector;
                    ductCu.ShapeOfLower.Vector = get_ChainedItem(1).YVector;
                    // The rectangular body adds insulation on both sides, so 500 × 400 with 25
                    // becomes 550 × 450.
                    double wdth = wTol * 2;
                    ductCu.ShapeOfLower.Width = get_ChainedItem(1).Size.Value1 + wdth;
                    ductCu.ShapeOfLower.Height = get_ChainedItem(1).Size.Value2 + wdth;
                    ductCu.HatchStyle = 1;
                    ductCu.HatchPitch = DrawingSettings.GetSingle("StaticSettings.Facility.SilentElbowHatchPitch", 1);
                    ductCu.HatchWidth = DrawingSettings.GetInt16("StaticSettings.Facility.SilentElbowHatchWidth", 1);
                    ductCu.HideShapeOfLower = false;
                    ductCu.HideShapeOfUpper = false;
                    prims.Add("duct", ductCu);

                    // Flanges are drawn at both ends before the necks are added.
                    CreateFlangePrimitiveWithT16(prims, "FlangeS", get_ChainedItem(1), drawingSurface);
                    CreateFlangePrimitiveWithT16(prims, "FlangeE", get_ChainedItem(2), drawingSurface);

                    {
                        // Rectangular necks begin after the flange check size and cover the rest
                        // of the neck length. With a neck of 100 and a check size of 30 they are
                        // 70 deep; none are drawn when the difference is zero or below.
                        double _d = dcsp - flangeCheckSize;

                        if (_d > 0)
                        {
                            Cube ductCu1 = new Cube();
                            ductCu1.Depth = _d;
                            ductCu1.ShapeOfLower.Center = get_ChainedItem(1).Point -
                                (get_ChainedItem(1).Vector * flangeCheckSize);
                            ductCu1.ShapeOfLower.Width = get_ChainedItem(1).Size.Value1;
                            ductCu1.ShapeOfLower.Height = get_ChainedItem(1).Size.Value2;
                            ductCu1.ShapeOfLower.Normal = -get_ChainedItem(1).Vector; 
                            ductCu1.ShapeOfLower.Vector = get_ChainedItem(1).YVector;
                            // The outer face of each rectangular neck is hidden and the inner face
                            // is shown.
                            ductCu1.HideShapeOfLower = true;
                            ductCu1.HideShapeOfUpper = false;
                            prims.Add("neck1", ductCu1);

                            Cube ductCu2 = new Cube();
                            ductCu2.Depth = _d;
                            ductCu2.ShapeOfLower.Center = get_ChainedItem(2).Point -
                                (get_ChainedItem(2).Vector * flangeCheckSize);
                            ductCu2.ShapeOfLower.Width = get_ChainedItem(2).Size.Value1;
                            ductCu2.ShapeOfLower.Height = get_ChainedItem(2).Size.Value2;
                            ductCu2.ShapeOfLower.Normal = -get_ChainedItem(2).Vector;
                            ductCu2.ShapeOfLower.Vector = get_ChainedItem(2).YVector;
                            ductCu2.HideShapeOfLower = true;
                            ductCu2.HideShapeOfUpper = false;
                            prims.Add("neck2", ductCu2);
                        }
                    }
                }
            }
            else
            {
                // A silencer hidden in this viewport's single-line view is drawn only as a dummy
                // point at BasePoint.
                if (get_SingleHide(drawingSurface.ViewportID))
                {
                    ValleLia.Primitives.Primitives prims1 = new ValleLia.Primitives.Primitives();

                    prims1.Add("DummyPoint",
                        GetDummyPointPrimitive(BasePoint));

                    return prims1;
                }

                PartsItem p = GetSymbolPartsItem();

                if (p != null)
                {
                    PartsAlignmentInfo pa = PartsAlignmentInfo;
                    ContainerNode ctNode = null;

                    bool outside = false;
                    Container container = null;

                    // The mark point replaces the alignment point. The interpolation factor stays
                    // 1 when GetMarkPoint reports the point as outside.
                    Point vBase = GetMarkPoint(drawingSurface, ref container, ref ctNode, ref outside);

                    pa.Point = vBase;
                    double markInterpolater = 1;

                    if (outside == false)
                        markInterpolater = GetMarkInterpolater(drawingSurface, ref container, ref ctNode);

                    // When IsHideMarkScale reports the mark as hidden at this factor, a dummy
                    // point at the mark point is drawn instead.
                    if (IsHideMarkScale(drawingSurface, markInterpolater))
                    {
                        ValleLia.Primitives.Primitives prims1 = new ValleLia.Primitives.Primitives();
                        prims1.Add("DummyPoint",
                            GetDummyPointPrimitive(pa.Point));
                        return prims1;
                    }

                    // In paper mode, the scale is the mark scale divided by the surface transform
                    // scale, times the interpolation factor. Otherwise it is the viewport single
                    // scale times SingleScale times the alignment scale.
                    if (SinglePaperMode)
                    {
                        double rate = 1 / drawingSurface.TransformScale;
                        pa.Scale = GetMarkScale(drawingSurface) * rate * markInterpolater;
                    }
                    else
                        pa.Scale = get_SingleScale(drawingSurface.ViewportID) * SingleScale * pa.Scale;

                    pa.ScaleX = SingleScaleX;
                    pa.ScaleY = SingleScaleY;
                    pa.ScaleZ = SingleScaleZ;

                    prims = p.GetPrimitives(
                        pa,
                        ValueParameter, drawingSurface);

                    // An empty symbol result gets a point, so the entity still has something to
                    // draw.
                    if (prims != null && prims.Count == 0)
                    {
                        prims.Add("point",
                            GetDummyPointPrimitive(BasePoint));
                    }
                    return prims;
                }
            }
            // Reached in single-line mode when there is no symbol parts item; the empty collection
            // is returned rather than null.
            return prims;
        }
        #endregion

        #region IDordeNoExport メンバ
        /// <summary>
        /// SPIDER+ 連携データ書き出し時の配置点を取得します。
        /// </summary>
        public virtual Point DordeNoBasePoint
        {
            get
            {
                // External entities report BasePoint offset by ExternalBasePoint; all others
                // report the plain BasePoint.
                if (this.IsExternal)
                {
                    Point vec = this.ExternalBasePoint;

                    return this.BasePoint + vec;
                }
                else
                    return this.BasePoint;
            }
        }

        /// <summary>
        ///  SPIDER+ 連携データ書き出し時のデータ内容を作成して文字列配列で返します。
        /// </summary>
        /// <param name="type">IDordeNoExport.DordeNoExportType</param>
        /// <param name="exportCurrentLayout"></param>
        /// <param name="exportCurrentViewport"></param>
        /// <returns></returns>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type,
            Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            // Only entity exports produce a record; every other export type gets null.
            if (type != IDordeNoExport.DordeNoExportType.Entity)
                return null;

            // Of the ten slots, only 0, 1, 3 and 4 are filled, with the GUID, the appellation, the
            // purpose name (or empty) and the floor name; the rest stay null.
            string[] recordItems = new string[10];

            recordItems[0] = GUID;
            recordItems[1] = Appellation;

            Purpose purpose = GetPurpose();
            recordItems[3] = (purpose != null) ? (purpose.Name) : ("");
            recordItems[4] = BaseFloorName;

            return recordItems;
        }
        #endregion
    }
}
