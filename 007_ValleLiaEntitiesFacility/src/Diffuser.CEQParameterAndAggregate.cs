/*
 * Fills a Diffuser's properties from an imported CEQItem, and builds its display name, tooltip
 * text and aggregation rows. CEQDiffuser_SetParameter picks a branch by the item's BECodeL and
 * copies sizes from either PartsNames text or ShapeDatas values into named properties. It takes
 * orientation vectors from the facility, then stores a PartsAlignmentInfo and calls
 * SetChainedItem. The aggregation path reads those same properties back: GetAggregateData gathers
 * the non-null rows from the diffuser, box, neck and chamber helpers, and GetAggregateDataDiffuser
 * builds the Size text from properties such as 略号, 縦サイズ and 横サイズ. Appellation also depends on 略号,
 * which the import sets from the first PartsNames entry.
 */
using System;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 設備／制気口のオブジェクトのクラス
    /// </summary>
    public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
    {

        #region Zone

        /// <summary>
        /// 各種制気口属性文字列の設定
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool CEQDiffuser_SetParameter(CEQItem item)
        {
            // point2 becomes the alignment Vector and point the alignment Normal at the end; each
            // branch that orients the part fills them, and they stay at their default when no
            // branch matches.
            CEQFacilityItem facility = null;
            int beCode = 0;
            Point point;
            Point point2;
            bool result = false;
            // 目的に応じた情報
            Purpose pp = item.Facility.Purpose;
            // hantei is true only when the facility has a Purpose whose FlowDirection is Return; a
            // null Purpose leaves it false, so the outlet keeps 吹出口.
            bool hantei = false;
            if (pp is not null)
            {
                hantei = pp.FlowDirection == EnumFlowDirection.Return;
            }

            point2 = default;
            point = default;
            // end is an offset added to the facility BasePoint to give the alignment point; only
            // code 107 assigns it, and other codes leave it at its default value.
            Point end = default;
            string[] partsnames;
            // Every code starts as a supply outlet; the branches below switch it to an intake
            // (吸込口) only when the purpose flow is Return.
            SetPropertyValue("給排の区別", "吹出口");
            // BECodeL selects the branch. An unmatched code writes no sizes and leaves result
            // false, but it still reaches the PartsNames and alignment steps after the chain.
            beCode = item.BECodeL;

            // 吹出口の属性
            if (beCode is 101 or 102)
            {
                // Codes 101 and 102 copy the frame values WB, LB, HB and DB straight from
                // ShapeDatas, passing 0.0 as the fallback. The Vector is the facility MajorVector
                // and the Normal is its NormalVector.
                result = true;
                if (hantei)
                {
                    SetPropertyValue("給排の区別", "吸込口");
                }

                SetPropertyValue("FW(外枠の横)", item.Diffuser.ShapeDatas.GetDouble("WB", 0.0).ToString());
                SetPropertyValue("FH(外枠の縦)", item.Diffuser.ShapeDatas.GetDouble("LB", 0.0).ToString());
                SetPropertyValue("FD(外枠の厚み)", item.Diffuser.ShapeDatas.GetDouble("HB", 0.0).ToString());
                SetPropertyValue("FD(外枠の直径)", item.Diffuser.ShapeDatas.GetDouble("DB", 0.0).ToString());
                SetPropertyValue("FH(外枠の厚み)", item.Diffuser.ShapeDatas.GetDouble("HB", 0.0).ToString());
                facility = item.Facility;
                point2 = facility.MajorVector;
                point = facility.NormalVector;
            }
            else if (beCode == 103 || beCode == 104)
            {
                // Codes 103 and 104 share this branch, and it orients them the same way as 101 and
                // 102.
                result = true;
                if (hantei)
                {
                    SetPropertyValue("給排の区別", "吸込口");
                }

                // ポリドラックスチェアの場合（2022年9月21日）
                var TmpDiffuser = item.Diffuser;

                //椅座空調
                if (TmpDiffuser.PartsNamesUse)
                {
                    SetPropertyValue("長さ", StringConvert.ToDouble(TmpDiffuser.PartsNames[2]).ToString());
                }
                else
                {
                    SetPropertyValue("長さ", item.Diffuser.ShapeDatas.GetDouble("LN", 0.0).ToString());
                    SetPropertyValue("幅", item.Diffuser.ShapeDatas.GetDouble("WN", 0.0).ToString());
                }

                // Each frame value is half the gap between the outer and inner size, for example
                // WB 700 and WN 600 give (700 - 600) * 0.5 = 50. These margins are written in both
                // the PartsNames and the ShapeDatas case.
                SetPropertyValue("FW(外枠の横)", ((item.Diffuser.ShapeDatas.GetDouble("WB", 0.0) - item.Diffuser.ShapeDatas.GetDouble("WN", 0.0)) * 0.5).ToString());
                SetPropertyValue("FH(外枠の縦)", ((item.Diffuser.ShapeDatas.GetDouble("LB", 0.0) - item.Diffuser.ShapeDatas.GetDouble("LN", 0.0)) * 0.5).ToString());
                SetPropertyValue("FD(外枠の厚み)", item.Diffuser.ShapeDatas.GetDouble("HB", 0.0).ToString());
                facility = item.Facility;
                point2 = facility.MajorVector;
                point = facility.NormalVector;
            }
            else if (beCode == 105)
            {
                result = true;
                if (hantei)
                {
                    SetPropertyValue("給排の区別", "吸込口");
                }

                // Codes 105 and 108 set no sizes and only orient the part: the Vector is the
                // facility normal reversed by * -1.0, and the Normal is MinorVector.
                point2 = item.Facility.NormalVector * -1.0;
                point = item.Facility.MinorVector;
            }
            else if (beCode == 106)
            {
                result = true;
                if (hantei)
                {
                    SetPropertyValue("給排の区別", "吸込口");
                }

                // FBD(2022年10月7日 変更)
                var TmpDiffuser = item.Diffuser;

                //角型FBD
                if (TmpDiffuser.PartsNamesUse)
                {
                    // PartsNames entries 2 and 3 give the horizontal and vertical sizes. This case
                    // leaves the frame margins unwritten, unlike the ShapeDatas case below.
                    var W = StringConvert.ToDouble(TmpDiffuser.PartsNames[2]);
                    var L = StringConvert.ToDouble(item.Diffuser.PartsNames[3]);
                    SetPropertyValue("横サイズ", W.ToString());
                    SetPropertyValue("縦サイズ", L.ToString());
                }
                else
                {
                    // 横サイズ comes from LN and 縦サイズ from WN, but the margins pair WB with WN and LB
                    // with LN, for example LB 500 and LN 400 give FH (500 - 400) * 0.5 = 50.
                    var W = TmpDiffuser.ShapeDatas.GetDouble("LN", 0.0);
                    SetPropertyValue("横サイズ", W.ToString());
                    var L = item.Diffuser.ShapeDatas.GetDouble("WN", 0.0);
                    SetPropertyValue("縦サイズ", L.ToString());
                    var FW = item.Diffuser.ShapeDatas.GetDouble("WB", 0.0);
                    SetPropertyValue("FW(外枠の横)", ((FW - item.Diffuser.ShapeDatas.GetDouble("WN", 0.0)) * 0.5).ToString());
                    var FH = item.Diffuser.ShapeDatas.GetDouble("LB", 0.0);
                    SetPropertyValue("FH(外枠の縦)", ((FH - item.Diffuser.ShapeDatas.GetDouble("LN", 0.0)) * 0.5).ToString());
                    var FD = item.Diffuser.ShapeDatas.GetDouble("HB", 0.0);
                    SetPropertyValue("FD(外枠の厚み)", FD.ToString());
                }

                facility = item.Facility;
                point2 = facility.MajorVector;
                point = facility.NormalVector;
            }
            else if (beCode == 107)
            {
                result = true;
                if (hantei)
                {
                    SetPropertyValue("給排の区別", "吸込口");
                }

                var TmpDiffuser = item.Diffuser;
                // h is declared outside the if/else because the end offset below needs it in both
                // cases.
                double h;

                if (TmpDiffuser.PartsNamesUse)
                {
                    var w = StringConvert.ToDouble(TmpDiffuser.PartsNames[2]);
                    h = StringConvert.ToDouble(item.Diffuser.PartsNames[3]);
                    SetPropertyValue("幅", w.ToString());
                    SetPropertyValue("高さ", h.ToString());
                }
                else
                {
                    double w = TmpDiffuser.ShapeDatas.GetDouble("LN", 0.0);
                    // A zero inner size falls back to the outer one, so LN 0 with LB 300 gives 幅
                    // 300. 高さ uses the same fallback from WN to WB.
                    if (w == 0.0)
                    {
                        w = item.Diffuser.ShapeDatas.GetDouble("LB", 0.0);
                    }

                    SetPropertyValue("幅", w.ToString());
                    h = item.Diffuser.ShapeDatas.GetDouble("WN", 0.0);
                    if (h == 0.0)
                    {
                        h = item.Diffuser.ShapeDatas.GetDouble("WB", 0.0);
                    }
                    SetPropertyValue("高さ", h.ToString());
                    // The margins still subtract the raw WN and LN, so a zero inner size gives a
                    // margin equal to half the outer size.
                    SetPropertyValue("FW(外枠の横)", ((item.Diffuser.ShapeDatas.GetDouble("WB", 0.0) - item.Diffuser.ShapeDatas.GetDouble("WN", 0.0)) * 0.5).ToString());
                    SetPropertyValue("FH(外枠の縦)", ((item.Diffuser.ShapeDatas.GetDouble("LB", 0.0) - item.Diffuser.ShapeDatas.GetDouble("LN", 0.0)) * 0.5).ToString());
                    SetPropertyValue("FD(外枠の厚み)", item.Diffuser.ShapeDatas.GetDouble("HB", 0.0).ToString());
                }


                facility = item.Facility;
                point2 = facility.NormalVector;
                point = facility.MinorVector;
                // The alignment point is moved from BasePoint by half the height along
                // MinorVector, reversed; h 200 gives an offset of MinorVector * -100.
                end = facility.MinorVector * h * -0.5;
            }
            else if (beCode == 108)
            {
                result = true;
                if (hantei)
                {
                    SetPropertyValue("給排の区別", "吸込口");
                }

                point2 = item.Facility.NormalVector * -1.0;
                point = item.Facility.MinorVector;
            }
            else if (beCode == 109)
            {
                result = true;
                if (hantei)
                {
                    SetPropertyValue("給排の区別", "吸込口");
                }

                var TmpDiffuser = item.Diffuser;

                //角型布
                if (TmpDiffuser.PartsNamesUse)
                {
                    var W = StringConvert.ToDouble(TmpDiffuser.PartsNames[2]);
                    var H = StringConvert.ToDouble(item.Diffuser.PartsNames[3]);
                    // Code 109 writes parametric values instead of properties. With PartsNames,
                    // each outer size is the inner size plus 20.0, so W 600 gives W2 620; the
                    // ShapeDatas case reads LB and WB directly.
                    SetParametricValue("W(幅)", W.ToString());
                    SetParametricValue("H(高さ)", H.ToString());
                    SetParametricValue("W2(外枠の幅)", (W + 20.0).ToString());
                    SetParametricValue("H2(外枠の高さ)", (H + 20.0).ToString());
                }
                else
                {
                    var W = TmpDiffuser.ShapeDatas.GetDouble("LN", 0.0);
                    SetParametricValue("W(幅)", W.ToString());
                    var H = item.Diffuser.ShapeDatas.GetDouble("WN", 0.0);
                    SetParametricValue("H(高さ)", H.ToString());
                    var W2 = item.Diffuser.ShapeDatas.GetDouble("LB", 0.0);
                    SetParametricValue("W2(外枠の幅)", W2.ToString());
                    var H2 = item.Diffuser.ShapeDatas.GetDouble("WB", 0.0);
                    SetParametricValue("H2(外枠の高さ)", H2.ToString());
                }

                var D2 = item.Diffuser.ShapeDatas.GetDouble("HB", 0.0);
                // Depth is HC plus HB in both cases, for example HC 30 and HB 20 give D 50.
                var D = item.Diffuser.ShapeDatas.GetDouble("HC", 0.0) + D2;
                SetParametricValue("D(厚み)", D.ToString());
                point2 = item.Facility.NormalVector * -1.0;
                point = item.Facility.MinorVector;
            }
            else if (beCode == 110)
            {
                result = true;
                if (hantei)
                {
                    SetPropertyValue("給排の区別", "吸込口");
                }

                var TmpDiffuser = item.Diffuser;

                //角型ライン
                if (TmpDiffuser.PartsNamesUse)
                {
                    // Code 110 takes 横 and 縦 from PartsNames entries 2 and 3, or else from the
                    // outer sizes LB and WB.
                    var W = StringConvert.ToDouble(TmpDiffuser.PartsNames[2]);
                    var L = StringConvert.ToDouble(item.Diffuser.PartsNames[3]);
                    SetPropertyValue("横", W.ToString());
                    SetPropertyValue("縦", L.ToString());
                }
                else
                {
                    var W = TmpDiffuser.ShapeDatas.GetDouble("LB", 0.0);
                    SetPropertyValue("横", W.ToString());
                    var L = item.Diffuser.ShapeDatas.GetDouble("WB", 0.0);
                    SetPropertyValue("縦", L.ToString());
                }

                var H = item.Diffuser.ShapeDatas.GetDouble("HB", 0.0);
                // 高さ is HA plus HB, for example HA 100 and HB 50 give 150.
                var Height = item.Diffuser.ShapeDatas.GetDouble("HA", 0.0) + H;
                SetPropertyValue("高さ", Height.ToString());
                var point4 = item.Facility.NormalVector * item.Diffuser.ShapeDatas.GetDouble("HA", 0.0);
                // NormalVector scaled by HA is added to the facility BasePoint through
                // op_AdditionAssignment. This happens before BasePoint is read for the alignment
                // point at the end of the method.
                item.Facility.BasePoint.op_AdditionAssignment(point4);
                SetPropertyValue("Taper", "False");
                facility = item.Facility;
                point2 = facility.MajorVector;
                point = facility.NormalVector;
            }
            else if (beCode == 111)
            {
                result = true;
                // Code 111 ignores hantei and always overwrites the initial 吹出口 with 排煙口(二重線),
                // whatever the flow direction.
                SetPropertyValue("給排の区別", "排煙口(二重線)");
                var TmpDiffuser = item.Diffuser;

                //角型スモーク
                if (TmpDiffuser.PartsNamesUse)
                {
                    var W = StringConvert.ToDouble(TmpDiffuser.PartsNames[2]);
                    var L = StringConvert.ToDouble(item.Diffuser.PartsNames[3]);
                    SetPropertyValue("横サイズ", W.ToString());
                    SetPropertyValue("縦サイズ", L.ToString());
                }
                else
                {
                    // This branch uses LA and WA as the inner sizes instead of LN and WN; the
                    // margins pair WB with WA and LB with LA, for example WB 450 and WA 400 give
                    // 25.
                    var W = TmpDiffuser.ShapeDatas.GetDouble("LA", 0.0);
                    SetPropertyValue("横サイズ", W.ToString());
                    var L = item.Diffuser.ShapeDatas.GetDouble("WA", 0.0);
                    SetPropertyValue("縦サイズ", L.ToString());
                    var FW = item.Diffuser.ShapeDatas.GetDouble("WB", 0.0);
                    SetPropertyValue("FW(外枠の横)", ((FW - item.Diffuser.ShapeDatas.GetDouble("WA", 0.0)) * 0.5).ToString());
                    var FH = item.Diffuser.ShapeDatas.GetDouble("LB", 0.0);
                    SetPropertyValue("FH(外枠の縦)", ((FH - item.Diffuser.ShapeDatas.GetDouble("LA", 0.0)) * 0.5).ToString());
                    var FD = item.Diffuser.ShapeDatas.GetDouble("HB", 0.0);
                    SetPropertyValue("FD(外枠の厚み)", FD.ToString());
                }

                facility = item.Facility;
                point2 = facility.MajorVector;
                point = facility.NormalVector;
            }
            else if (beCode == 112)
            {
                result = true;
                if (hantei)
                {
                    SetPropertyValue("給排の区別", "吸込口");
                }

                facility = item.Facility;
                // Code 112 sets no sizes; its Vector is NormalVector and its Normal is MajorVector
                // reversed.
                point2 = facility.NormalVector;
                point = facility.MajorVector * -1.0;
            }

            var CEQDiffuserItem = item.Diffuser;
            partsnames = CEQDiffuserItem.PartsNames;
            // The PartsNames summary is written only when the array is non-null and has at least
            // four entries, for matched and unmatched codes alike.
            if (partsnames != null && partsnames.Length >= 4)
            {
                string str;
                if (CEQDiffuserItem.PartsNamesUse)
                {
                    str = "○";
                }
                else
                {
                    str = "×";
                }

                // The debug property is ○ or × (showing whether PartsNamesUse is set) followed by
                // the first four entries joined by commas; entries A, B, C and D with
                // PartsNamesUse on give ○A,B,C,D.
                string str_analyze_able = str + partsnames[0] + "," + partsnames[1] + "," + partsnames[2] + "," + partsnames[3];
                SetPropertyValue("BE-Bridge_symbol_Debug", str_analyze_able);
                string str_able = item.Diffuser.PartsNames[0];
                // 略号 is written only when the first entry is non-empty, so any earlier value is
                // kept when the entry is empty; Appellation and the aggregate Size both read it.
                if (!string.IsNullOrEmpty(str_able))
                {
                    SetPropertyValue("略号", str_able);
                }
            }

            PartsAlignmentInfo partsAlignmentInfo = default;
            // The scale is fixed at 1.0 and the point is BasePoint plus end; for codes 110 and 107
            // this includes their offsets.
            partsAlignmentInfo.Scale = 1.0;
            partsAlignmentInfo.Vector = point2;
            partsAlignmentInfo.Normal = point;
            var BasePoint = item.Facility.BasePoint;
            Point point3 = end;
            Point BasePoint_end = BasePoint + point3;
            partsAlignmentInfo.Point = BasePoint_end;
            base.PartsAlignmentInfo = partsAlignmentInfo;
            // SetChainedItem is called only after base.PartsAlignmentInfo has been assigned.
            SetChainedItem();
            // True means BECodeL matched a known code; false still leaves 給排の区別, the PartsNames
            // properties and the alignment applied.
            return result;
        }

        #endregion

        #region public member

        /// <summary>
        /// 形状編集の可否
        /// </summary>
        /// <returns>システム定義のパーツオブジェクト種類固有の場合は真</returns>
        protected override bool EnablePropertySingleScaleEntity
        {
            get
            {
                // Always true for this part type.
                return true;
            }
        }


        /// <summary>
        /// Appellationが存在する場合は変換する
        /// </summary>
        /// <returns>表示名称</returns>
        public override string Appellation
        {
            get
            {
                string str3;
                // When 略号 is non-empty, the base name is returned unchanged. Otherwise each double
                // space becomes a single one: "A  B" becomes "A B", and a run of four spaces
                // becomes two because Replace does not rescan its output.
                string str = base.Appellation;
                // Appellationの置き換えをキャンセル
                if (!string.IsNullOrEmpty(GetPropertyValue("略号")))
                {
                    str3 = str;
                    return str3;
                }
                var Replace = str.Replace("  ", " ");
                string str_vv = Replace;
                return str_vv;
            }
        }


        /// <summary>
        /// 設備／制気口を取得する機能
        /// </summary>
        /// <returns>データベースファイルに保存できるプロパティ</returns>
        public override string EntityType
        {
            get
            {
                // Returns EntityTypeName; the Aggregate translation keys below are built from this
                // value.
                return EntityTypeName;
            }
        }

        /// <summary>
        /// 詳細表示用のテキストを返す機能
        /// </summary>
        /// <value>マウス ツールチップ用の文字列</value>
        /// <returns>マウス ツールチップ用の文字列</returns>
        public override string ToolTipMessage
        {
            get
            {
                // Outside plan mode, the text is the floor name followed by the height. A "+" is
                // inserted only for a non-negative height, since a negative one already carries
                // its minus sign: floor FL with 300 gives FL+300, and with -50 gives FL-50.
                string str = "";
                string propertyText;
                if (!Application.PlanMode)
                {
                    var propertyInfo2 = Application.PropertyInfos["Route.BaseFloorName"];
                    var str3 = GetPropertyText(propertyInfo2);
                    var propertyInfo = Application.PropertyInfos["Route.Height"];
                    // The "mm" unit is removed so the value can be parsed for the sign test.
                    var str2 = GetPropertyText(propertyInfo).Replace("mm", "");
                    if (StringConvert.ToDouble(str2) >= 0.0)
                    {
                        str = str + str3 + "+" + str2;
                    }
                    else
                    {
                        str += str3 + str2;
                    }

                    // Anemo and Pan types also show the box bottom height in parentheses, using
                    // the same sign rule, for example (ボックス下端FL+200).
                    if (IsAnemo() || IsPan())
                    {
                        var propertyInfo3 = Application.PropertyInfos["Route.BoxBottomHeight"];
                        str = str + "(ボックス下端" + str3;
                        propertyText = GetPropertyText(propertyInfo3).Replace("mm", "");
                        if (StringConvert.ToDouble(propertyText) >= 0.0)
                        {
                            str = str + "+" + propertyText + ")";
                        }
                        else
                        {
                            str = str + propertyText + ")";
                        }
                    }

                    str = str + GetFabricateToolTipText();
                    str = str + GetAddToolTipMessage();
                }

                // The extended debug text is appended in both modes, so in plan mode the tooltip
                // holds only this text or is empty.
                if (Application.PartsOptionSettings.ExtendedInfoToolTip)
                {
                    str += GetDebugToolTipMessage();
                }

                string str_v = str;
                return str_v;
            }

        }

        /// <summary>
        /// パーツ集計への対応
        /// </summary>
        /// <returns></returns>
        public override bool EnableAggregate
        {
            get
            {
                // Always true, so these parts take part in aggregation.
                return true;
            }
        }

        /// <summary>
        /// 更新レイヤ再作図が必要な場合ここでtrueを返す(削除後も再作図をおこなう)
        /// </summary>
        public override bool UpdateDrawEntityInUpdateDrawLayer
        {
            get
            {
                // Always true, so the update layer is redrawn for this part, also after it is
                // deleted.
                return true;
            }
        }

        /// <summary>
        /// PipeOrDuct
        /// </summary>
        /// <returns></returns>
        public override string AggregateBunruiKey
        {
            get
            {
                // Used with AggregateGroupKey to get the AssortGroup name in
                // GetAggregateDataDiffuser.
                return "PipeOrDuct";
            }
        }

        /// <summary>
        /// 集計用のデータについて
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="aggregateFile"></param>
        /// <returns></returns>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile? aggregateFile)
        {
            // Returns null, not an empty array, when an aggregate file is given and does not
            // contain this part's group key; a null file skips the check.
            if (!(aggregateFile is null) && !aggregateFile.ContainsGroupKey(AggregateGroupKey))
            {
                return null;
            }

            AggregateData aggregateData;
            // Rows are added in a fixed order (diffuser, box, neck, chamber), and any helper that
            // returns null is skipped, so the array holds zero to four rows.
            List<AggregateData> list = new();
            aggregateData = GetAggregateDataDiffuser(arg);
            if (aggregateData is not null)
            {
                list.Add(aggregateData);
            }

            aggregateData = GetAggregateDataBox(arg);
            if (aggregateData is not null)
            {
                list.Add(aggregateData);
            }

            aggregateData = GetAggregateDataNeck(arg);
            if (aggregateData is not null)
            {
                list.Add(aggregateData);
            }

            aggregateData = GetAggregateDataChamber(arg);
            if (aggregateData is not null)
            {
                list.Add(aggregateData);
            }

            return list.ToArray();
        }

        /// <summary>
        /// 集計用のデータについて
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public AggregateData GetAggregateDataDiffuser(AggregateArg arg)
        {
            AggregateDataPipeDuct aggregateDataPipeDuct = null;
            // A row is built for Anemo, Pan, Register, Linear and Smoke only when 制気口の表示 is true,
            // and for Gallery only when チャンバーの表示 is false. Every "2" variant, Nozzle, Panker,
            // Bendcap, Hood and WeatherCover always gets one; any other case returns null.
            if (((IsAnemo() || IsPan() || IsRegister() || IsLinear() || IsSmoke()) && StringConvert.ToBoolean(GetPropertyValue("制気口の表示"))) || (IsGallery() && !StringConvert.ToBoolean(GetPropertyValue("チャンバーの表示"))) || (((IsNozzle() || IsPanker() || IsBendcap() || IsHood() || IsAnemo2() || IsPan2() || IsRegister2() || IsLinear2() || IsSmoke2() || IsGallery2() || IsWeatherCover()))))
            {
                aggregateDataPipeDuct = new AggregateDataPipeDuct();
                aggregateDataPipeDuct.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);
                aggregateDataPipeDuct.GroupKey = AggregateGroupKey;
                // The layer name stays empty when no layer is found for LayerID.
                var l = FindLayer(LayerID);
                var n = "";
                if (l is not null)
                {
                    n = l.Name;
                }

                aggregateDataPipeDuct.Layer = n;
                aggregateDataPipeDuct.Floor = BaseFloorAggregate;
                var purpose = GetPurpose();
                string displayPurposeType;
                // With no purpose, SystemPurpose and Purpose become 未設定, PurposeKey is empty and
                // PurposeOrder is 0.
                if (purpose is null)
                {
                    displayPurposeType = "未設定";
                }
                else
                {
                    displayPurposeType = purpose.DisplayPurposeType;
                }

                aggregateDataPipeDuct.SystemPurpose = displayPurposeType;
                string str;
                if (purpose is null)
                {
                    str = "未設定";
                }
                else
                {
                    str = purpose.Name;
                }

                aggregateDataPipeDuct.Purpose = str;
                string str2;
                if (purpose is null)
                {
                    str2 = "";
                }
                else
                {
                    // PurposeKey is Category, "|" and PurposeType, for example category X and type
                    // Y give X|Y.
                    str2 = "|";
                    str2 = purpose.Category + str2;
                    str2 += purpose.PurposeType;
                }

                aggregateDataPipeDuct.PurposeKey = str2;
                int purposeOrder;
                if (purpose is null)
                {
                    purposeOrder = 0;
                }
                else
                {
                    purposeOrder = Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
                }

                aggregateDataPipeDuct.PurposeOrder = purposeOrder;
                aggregateDataPipeDuct.FullID = PartsID.FullID;
                aggregateDataPipeDuct.Insulation = GetAggregateInsulation();
                // Each diffuser counts as one unit.
                aggregateDataPipeDuct.Value = 1.0;
                SetAggregateCustomPropertyZoneData(arg, aggregateDataPipeDuct);
                // A non-empty 略号 prefixes the size with a trailing space, for example AB and
                // 300×600 give "AB 300×600".
                var str3 = GetPropertyValue("略号");
                if (!string.IsNullOrEmpty(str3))
                {
                    str3 += " ";
                }

                var pr = GetPartsIDLanguage();
                // Anemo and Pan types, including their "2" variants, use PartsItemName as the
                // size; the other types are tested in turn below.
                if (!IsAnemo() && !IsAnemo2())
                {
                    if (!IsPan() && !IsPan2())
                    {
                        if (IsRegister())
                        {
                            aggregateDataPipeDuct.Item = GetPartsIDLanguageTranslateText((EntityType + ".Aggregate"));
                            string propertyValue;
                            // Register and Smoke put 縦サイズ first, while Register2 and Smoke2 put
                            // 横サイズ first; 縦 300 and 横 600 give 300×600 for the first pair and
                            // 600×300 for the second.
                            string ppropertyValue = GetPropertyValue("縦サイズ");
                            string sign = "×";
                            propertyValue = GetPropertyValue("横サイズ");
                            aggregateDataPipeDuct.Size = str3 + ppropertyValue + sign + propertyValue;

                        }
                        else if (IsRegister2())
                        {
                            aggregateDataPipeDuct.Item = GetPartsIDLanguageTranslateText((EntityType + ".Aggregate"));
                            string propertyValue;
                            string ppropertyValue = GetPropertyValue("横サイズ");
                            string sign = "×";
                            propertyValue = GetPropertyValue("縦サイズ");
                            aggregateDataPipeDuct.Size = str3 + ppropertyValue + sign + propertyValue;
                        }
                        else if (IsLinear() || IsLinear2())
                        {
                            aggregateDataPipeDuct.Item = GetPartsIDLanguageTranslateText((EntityType + ".Aggregate"));
                            string dimension = "L";
                            // Linear sizes are the length followed by L, for example 1200L.
                            aggregateDataPipeDuct.Size = str3 + GetPropertyValue("長さ") + dimension;
                        }
                        else if (IsNozzle())
                        {
                            aggregateDataPipeDuct.Item = GetPartsIDLanguageTranslateText((EntityType + ".Aggregate"));
                            aggregateDataPipeDuct.Size = str3 + PartsItemName;
                        }
                        else if (IsPanker())
                        {
                            aggregateDataPipeDuct.Item = GetPartsIDLanguageTranslateText((EntityType + ".Aggregate"));
                            aggregateDataPipeDuct.Size = str3 + PartsItemName;
                        }
                        else if (IsBendcap())
                        {
                            aggregateDataPipeDuct.Item = GetPartsIDLanguageTranslateText((EntityType + ".Aggregate"));
                            aggregateDataPipeDuct.Size = str3 + PartsItemName;
                        }
                        else if (IsSmoke())
                        {
                            aggregateDataPipeDuct.Item = GetPartsIDLanguageTranslateText((EntityType + ".Aggregate"));
                            string propertyValue;
                            string ppropertyValue = GetPropertyValue("縦サイズ");
                            string sign = "×";
                            propertyValue = GetPropertyValue("横サイズ");
                            aggregateDataPipeDuct.Size = str3 + ppropertyValue + sign + propertyValue;
                        }
                        else if (IsSmoke2())
                        {
                            aggregateDataPipeDuct.Item = GetPartsIDLanguageTranslateText((EntityType + ".Aggregate"));
                            string propertyValue;
                            string ppropertyValue = GetPropertyValue("横サイズ");
                            string sign = "×";
                            propertyValue = GetPropertyValue("縦サイズ");
                            aggregateDataPipeDuct.Size = str3 + ppropertyValue + sign + propertyValue;
                        }
                        else if (IsGallery())
                        {
                            // The Gallery item is the fixed text ガラリ rather than a translated key.
                            // Its size is チャンバー長さ×チャンバー高さ followed by H, for example 500×300H.
                            aggregateDataPipeDuct.Item = "ガラリ";
                            string propertyValue;
                            propertyValue = GetPropertyValue("チャンバー長さ");
                            string sign = "×";
                            string ppropertyValue = GetPropertyValue("チャンバー高さ");
                            string dimension = "H";

                            aggregateDataPipeDuct.Size = str3 + propertyValue + sign + ppropertyValue + dimension;

                        }
                        else if (IsGallery2())
                        {
                            // The Gallery2 item is PartsItemName, and its size is 幅×高さ followed by
                            // H.
                            aggregateDataPipeDuct.Item = PartsItemName;
                            string sign = "×";
                            string dimension = "H";
                            aggregateDataPipeDuct.Size = str3 + GetPropertyValue("幅") + sign + GetPropertyValue("高さ") + dimension;

                            // Only when the part has no purpose of its own, GetGallery2Purpose is
                            // tried. All four purpose fields are then recomputed from it with the
                            // same null rules as above.
                            if (purpose is null)
                            {
                                purpose = GetGallery2Purpose();
                                if (purpose is null)
                                {
                                    displayPurposeType = "未設定";
                                }
                                else
                                {
                                    displayPurposeType = purpose.DisplayPurposeType;
                                }

                                aggregateDataPipeDuct.SystemPurpose = displayPurposeType;
                                if (purpose is null)
                                {
                                    str = "未設定";
                                }
                                else
                                {
                                    str = purpose.Name;
                                }

                                aggregateDataPipeDuct.Purpose = str;
                                if (purpose is null)
                                {
                                    str2 = "";
                                }
                                else
                                {
                                    str2 = "|";
                                    str2 = purpose.Category + str2;
                                    str2 += purpose.PurposeType;
                                }

                                aggregateDataPipeDuct.PurposeKey = str2;
                                if (purpose is null)
                                {
                                    purposeOrder = 0;
                                }
                                else
                                {
                                    purposeOrder = Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
                                }

                                aggregateDataPipeDuct.PurposeOrder = purposeOrder;
                            }
                        }
                        else if (IsHood())
                        {
                            string str4;
                            // HoodTaper chooses between the .Aggregate.HoodTaper and the
                            // .Aggregate translation key.
                            if (HoodTaper == true)
                            {
                                str4 = (EntityType + ".Aggregate.HoodTaper");
                            }
                            else
                            {
                                str4 = (EntityType + ".Aggregate");
                            }

                            str4 = GetPartsIDLanguageTranslateText(str4);
                            aggregateDataPipeDuct.Item = str4;
                            string propertyValue;
                            propertyValue = GetPropertyValue("横");
                            string sign1 = "×";
                            string pppropertyValue = GetPropertyValue("縦");
                            string sign2 = "×";

                            string ppropertyValue = GetPropertyValue("高さ");
                            string dimension = "H";
                            // The hood size is 横×縦×高さ followed by H; 600, 400 and 150 give
                            // 600×400×150H.
                            aggregateDataPipeDuct.Size = str3 + propertyValue + sign1 + pppropertyValue + sign2 + ppropertyValue + dimension;
                        }
                        else if (IsWeatherCover())
                        {
                            aggregateDataPipeDuct.Item = GetPartsIDLanguageTranslateText((EntityType + ".Aggregate"));
                            aggregateDataPipeDuct.Size = str3 + PartsItemName;
                        }
                    }
                    else
                    {
                        aggregateDataPipeDuct.Item = GetPartsIDLanguageTranslateText((EntityType + ".Aggregate"));
                        aggregateDataPipeDuct.Size = str3 + PartsItemName;
                    }
                }
                else
                {
                    aggregateDataPipeDuct.Item = GetPartsIDLanguageTranslateText((EntityType + ".Aggregate"));
                    aggregateDataPipeDuct.Size = str3 + PartsItemName;
                }
            }

            // Null when the display condition above fails, which tells GetAggregateData to skip
            // the diffuser row.
            return aggregateDataPipeDuct;
        }

        #endregion
    }

}
