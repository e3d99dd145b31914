/*
 * Computes a pipe's share of zone aggregation and builds its records for CEQ export. The
 * length-center flag and the five processing-method collectors feed a zone's PropertySaveZoneData.
 * Each collector either takes per-position default values or a single value parsed from the
 * entity's method string. It keeps only positions that belong to this pipe and lie on the zone's
 * center line. The export side builds either one fixed-slot record or a list of records. For the
 * list, the route's points are split into chunks, and each chunk is linked to its neighbours
 * through block numbers. Helpers order neighbour nodes, share out faked length by real length,
 * classify flexible pipes, test bend coverage and find center-line points at joints.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using Info = ValleLia.Application.Info;
using System;
using static ValleLia.Application;

namespace ValleLia.Entities.Facility;

public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
{
    /// <summary>
    /// Picks the rule by EntityType, and the first matching group wins. Pipe, flexible pipe and
    /// refrigerant pipe follow arg.IsLengthCenterPipe, and a circle duct is always true. Spiral
    /// duct, pipe duct and polygon cardboard duct follow arg.IsLengthCenterSpiral, and every other
    /// type is false.
    /// </summary>
    private bool GetLengthCenterDuctFlag(AggregateArg arg)
    {
        // 配管
        if (EntityType == "Facility.Pipe.Pipe" || EntityType == "Facility.Pipe.FlexiblePipe"
                                               || EntityType == "Facility.Pipe.RefrigerantPipe")
        {
            return arg.IsLengthCenterPipe;
        }

        // ダクト
        if (EntityType == "Facility.Pipe.CircleDuct")
        {
            return true;
        }

        if (EntityType == "Facility.Pipe.SpiralDuct" || EntityType == "Facility.Pipe.PipeDuct" ||
            IsPolygonCardboardDuct())
        {
            return arg.IsLengthCenterSpiral;
        }

        return false;
    }

    /// <summary>
    /// Has two paths. With an empty MethodDBGrooving, the defaults at their positions are added
    /// with the fixed flag false. Otherwise the string is parsed to one value and added with the
    /// flag true, but only when the bend start point belongs to this pipe and lies in the zone.
    /// </summary>
    private void GetAggregateProcessingMethodGrooving(FacilityEntity fEntity, Line centerZoneLine,
        AggregateZone zone, PropertySaveZoneData propSvZoneData)
    {
        var targetID = (uint)0;
        var pipe = fEntity as Pipe;
        var methodPos = new List<KeyValuePair<uint, Point>>();
        if (string.IsNullOrEmpty(fEntity.MethodDBGrooving))
        {
            // The call fills methodPos alongside the returned values, and entry i of methodlst is
            // read as the value for position i of methodPos.
            var methodlst = pipe?.GetAllDefaultMethodGrooving(methodPos);
            if (methodlst == null || methodlst.Count == 0)
            {
                return;
            }

            if (pipe != null)
            {
                for (var i = 0; i < methodPos.Count; i++)
                {
                    var pos = methodPos[i].Value;
                    // Positions owned by another entity ID, or off the zone's center line, are
                    // skipped.
                    if (pipe.ID != methodPos[i].Key || !centerZoneLine.IsOnLine(pos))
                    {
                        continue;
                    }

                    // A position at either end of the zone line is kept only when IsPointInZone
                    // accepts it. A position strictly inside the line is kept without that test.
                    if ((centerZoneLine.S.IsNear(pos) || centerZoneLine.E.IsNear(pos)) &&
                        !pipe.IsPointInZone(zone, pos, true))
                    {
                        continue;
                    }

                    propSvZoneData.AddMethodGrooving(methodlst[i], false);
                }
            }

            return;
        }

        {
            var method = StringConvert.ToDouble(fEntity.MethodDBGrooving);
            if (pipe != null)
            {
                // GetBendStartPoint returns a point and sets targetID to the ID of the entity that
                // owns it. A mismatch with this pipe's ID means no value is recorded here.
                var pos = pipe.GetBendStartPoint(ref targetID);
                if (pipe.ID != targetID || !centerZoneLine.IsOnLine(pos))
                {
                    return;
                }

                if ((centerZoneLine.S.IsNear(pos) || centerZoneLine.E.IsNear(pos)) &&
                    !pipe.IsPointInZone(zone, pos, true))
                {
                    return;
                }

                propSvZoneData.AddMethodGrooving(method, true);
            }
        }
    }

    /// <summary>
    /// Same two-path selection as the grooving collector, writing through AddMethodExpansion and
    /// reading MethodDBExpansion.
    /// </summary>
    private void GetAggregateProcessingMethodExpansion(FacilityEntity fEntity, Line centerZoneLine,
        AggregateZone zone, PropertySaveZoneData propSvZoneData)
    {
        var targetID = (uint)0;
        var pipe = fEntity as Pipe;
        var methodPos = new List<KeyValuePair<uint, Point>>();
        if (string.IsNullOrEmpty(fEntity.MethodDBExpansion))
        {
            var methodlst = pipe?.GetAllDefaultMethodExpansion(methodPos);
            if (methodlst == null || methodlst.Count == 0)
            {
                return;
            }

            if (pipe != null)
            {
                for (var i = 0; i < methodPos.Count; i++)
                {
                    var pos = methodPos[i].Value;
                    if (pipe.ID != methodPos[i].Key || !centerZoneLine.IsOnLine(pos))
                    {
                        continue;
                    }

                    if ((centerZoneLine.S.IsNear(pos) || centerZoneLine.E.IsNear(pos)) &&
                        !pipe.IsPointInZone(zone, pos, true))
                    {
                        continue;
                    }

                    propSvZoneData.AddMethodExpansion(methodlst[i], false);
                }
            }

            return;
        }

        {
            var method = StringConvert.ToDouble(fEntity.MethodDBExpansion);
            if (pipe != null)
            {
                var pos = pipe.GetBendStartPoint(ref targetID);
                if (pipe.ID != targetID || !centerZoneLine.IsOnLine(pos))
                {
                    return;
                }

                if ((centerZoneLine.S.IsNear(pos) || centerZoneLine.E.IsNear(pos)) &&
                    !pipe.IsPointInZone(zone, pos, true))
                {
                    return;
                }

                propSvZoneData.AddMethodExpansion(method, true);
            }
        }
    }

    /// <summary>
    /// Same two-path selection as the grooving collector, writing through AddMethodClincher and
    /// reading MethodDBClincher.
    /// </summary>
    private void GetAggregateProcessingMethodClincher(FacilityEntity fEntity, Line centerZoneLine,
        AggregateZone zone, PropertySaveZoneData propSvZoneData)
    {
        var targetID = (uint)0;
        var pipe = fEntity as Pipe;
        var methodPos = new List<KeyValuePair<uint, Point>>();
        if (string.IsNullOrEmpty(fEntity.MethodDBClincher))
        {
            var methodlst = pipe?.GetAllDefaultMethodClincher(methodPos);
            if (methodlst == null || methodlst.Count == 0)
            {
                return;
            }

            if (pipe != null)
            {
                for (var i = 0; i < methodPos.Count; i++)
                {
                    var pos = methodPos[i].Value;
                    if (pipe.ID != methodPos[i].Key || !centerZoneLine.IsOnLine(pos))
                    {
                        continue;
                    }

                    if ((centerZoneLine.S.IsNear(pos) || centerZoneLine.E.IsNear(pos)) &&
                        !pipe.IsPointInZone(zone, pos, true))
                    {
                        continue;
                    }

                    propSvZoneData.AddMethodClincher(methodlst[i], false);
                }
            }

            return;
        }

        {
            var method = StringConvert.ToDouble(fEntity.MethodDBClincher);
            if (pipe != null)
            {
                var pos = pipe.GetBendStartPoint(ref targetID);
                if (pipe.ID != targetID || !centerZoneLine.IsOnLine(pos))
                {
                    return;
                }

                if ((centerZoneLine.S.IsNear(pos) || centerZoneLine.E.IsNear(pos)) &&
                    !pipe.IsPointInZone(zone, pos, true))
                {
                    return;
                }

                propSvZoneData.AddMethodClincher(method, true);
            }
        }
    }

    /// <summary>
    /// Unlike the other collectors, the default path applies only to PipeBend entities and filters
    /// by ID alone, with no test against the zone line. The fixed path needs a Pipe and applies the
    /// same position checks as the others.
    /// </summary>
    private void GetAggregateProcessingMethodBend(FacilityEntity fEntity, Line centerZoneLine,
        AggregateZone zone, PropertySaveZoneData propSvZoneData)
    {
        var targetID = (uint)0;
        var methodPos = new List<KeyValuePair<uint, Point>>();
        if (string.IsNullOrEmpty(fEntity.MethodDBBend))
        {
            // ベンド弯曲度数
            if (fEntity is not PipeBend pipeBend)
            {
                return;
            }

            var methodlst = pipeBend.GetAllDefaultMethodBend(methodPos);
            // methodlst is dereferenced without a null test, unlike the other collectors.
            if (methodlst.Count == 0)
            {
                return;
            }

            for (var i = 0; i < methodPos.Count; i++)
            {
                if (pipeBend.ID != methodPos[i].Key)
                {
                    continue;
                }

                propSvZoneData.AddMethodBend(methodlst[i], false);
            }

            return;
        }

        {
            var pipe = fEntity as Pipe;
            if (pipe == null)
            {
                return;
            }

            var pos = pipe.GetBendStartPoint(ref targetID);
            if (pipe.ID != targetID || !centerZoneLine.IsOnLine(pos))
            {
                return;
            }

            if ((centerZoneLine.S.IsNear(pos) || centerZoneLine.E.IsNear(pos)) && !pipe.IsPointInZone(zone, pos, true))
            {
                return;
            }

            var currentMethod = 0.0;
            var isCurrentFixed = false;
            // The fixed value is added only when the zone data holds no bend method yet. A value
            // already stored stays in place, whether it is a default or fixed.
            if (!propSvZoneData.TryGetMethodBend(ref currentMethod, ref isCurrentFixed))
            {
                var method = StringConvert.ToDouble(fEntity.MethodDBBend);
                propSvZoneData.AddMethodBend(method, true);
            }
        }
    }

    /// <summary>
    /// Same two-path selection as the grooving collector. The difference is that each position is
    /// first projected onto the center line, so a point off the axis is tested and matched by its
    /// foot on the line.
    /// </summary>
    private void GetAggregateProcessingMethodBurring(FacilityEntity fEntity, Line centerZoneLine,
        AggregateZone zone, PropertySaveZoneData propSvZoneData)
    {
        var targetID = (uint)0;
        var pipe = fEntity as Pipe;
        var methodPos = new List<KeyValuePair<uint, Point>>();
        if (string.IsNullOrEmpty(fEntity.MethodDBBurring))
        {
            var methodlst = pipe?.GetAllDefaultMethodBurring(methodPos);
            if (methodlst == null || methodlst.Count == 0)
            {
                return;
            }

            if (pipe != null)
            {
                for (var i = 0; i < methodPos.Count; i++)
                {
                    var pos = methodPos[i].Value;
                    // Testing the projected point lets positions that are off the axis still count
                    // when their foot lies within the zone line.
                    var posc = centerZoneLine.Project(pos);
                    if (pipe.ID != methodPos[i].Key || !centerZoneLine.IsOnLine(posc))
                    {
                        continue;
                    }

                    if ((centerZoneLine.S.IsNear(posc) || centerZoneLine.E.IsNear(posc)) &&
                        !pipe.IsPointInZone(zone, posc, true))
                    {
                        continue;
                    }

                    propSvZoneData.AddMethodBurring(methodlst[i], false);
                }
            }

            return;
        }

        {
            var method = StringConvert.ToDouble(fEntity.MethodDBBurring);
            if (pipe != null)
            {
                var pos = pipe.GetBendStartPoint(ref targetID);
                var posc = centerZoneLine.Project(pos);
                if (pipe.ID != targetID || !centerZoneLine.IsOnLine(posc))
                {
                    return;
                }

                if ((centerZoneLine.S.IsNear(posc) || centerZoneLine.E.IsNear(posc)) &&
                    !pipe.IsPointInZone(zone, posc, true))
                {
                    return;
                }

                propSvZoneData.AddMethodBurring(method, true);
            }
        }
    }

    /// <summary>
    ///     実際線分realLineを仮想線分centerLineに射影し、重なる区間を返す
    /// </summary>
    private Line GetAggregateRealLineFromCenterLine(Line realLine, Line centerLine)
    {
        // Both ends of the real line are projected onto the center line, and Line.Empty is
        // returned when the projected segment does not overlap it. If both projections fall on the
        // center line, the real line itself is returned. If only one does, that end of the center
        // line is replaced by the real, unprojected end. If neither does, the center line is
        // returned as it is. Example: center (0,0)-(10,0) with real (4,0)-(15,0) gives
        // (4,0)-(10,0).
        var realSProj = centerLine.Project(realLine.S);
        var realEProj = centerLine.Project(realLine.E);
        if (!Line.IsCrossOverLine(centerLine.S, centerLine.E, realSProj, realEProj))
        {
            return Line.Empty;
        }

        var isCernterLineS = centerLine.IsOnLine(realSProj);
        var isCernterLineE = centerLine.IsOnLine(realEProj);
        if (isCernterLineS)
        {
            if (!isCernterLineE)
            {
                centerLine.S = realLine.S;
            }
            else
            {
                centerLine = realLine;
            }
        }
        else if (isCernterLineE)
        {
            centerLine.E = realLine.E;
        }

        return centerLine;
    }

    /// <summary>
    /// Produces a record only for displayed primitives, and a null base format propagates as null.
    /// The record is dispatched to the pipe, duct or electric builder in that order, and any other
    /// kind yields null.
    /// </summary>
    public override string[] GetCEQFormat(CEQExportFile ceqFile)
    {
        if (IsDisplayPrimitive())
        {
            var format = GetCEQFormatBase(ceqFile);
            if (format == null)
            {
                return null;
            }

            if (IsPipe())
            {
                return GetCEQFormatPipe(format, ceqFile);
            }

            if (IsDuct())
            {
                return GetCEQFormatDuct(format, ceqFile);
            }

            if (IsElectric())
            {
                return GetCEQFormatElectric(format, ceqFile);
            }
        }

        return null;
    }

    private string[] GetCEQFormatPipe(string[] format, CEQExportFile ceqFile)
    {
        // Entries 1 and 2 of chains are used throughout as the start and end connections. They
        // supply sizes, points, construction values and the midpoint.
        var chains = GetCEQExportChains(ceqFile);

        // 開始側と終端側の入れ替え処理
        if (ceqFile.EntityInfoDict[ExternalID].Items[ID].Reverse)
        {
            // When the export data marks this item Reverse, start and end swap. Every later field
            // that reads chains[1] or chains[2] then uses the exchanged order.
            var twist = chains[1];
            chains[1] = chains[2];
            chains[2] = twist;
        }

        var arrayBeCode = GetCEQBeCode(ceqFile);
        format[4] = arrayBeCode[0];
        format[5] = arrayBeCode[1];
        format[6] = arrayBeCode[2];

        var viewportID = ceqFile.ViewportID;
        var sviewportIDValue = GetCEQSingleCode(ceqFile.FileVersion, viewportID);
        format[7] = sviewportIDValue;
        // [9],[10]
        format[8] = "0";
        // Fields 9 and 10 carry start and end size text, and the layout depends on the code in
        // fields 4 to 6. A06/15 or 16/01 gives ",MillimeterInside". The listed A05 codes give
        // "Inside,,". Every other code gives "MillimeterInside,Outside", for example "25,34" for
        // sizes 25 and 34.
        if (format[4] == "A06" && (format[5] == "15" || format[5] == "16") && format[6] == "01")
        {
            format[9] = ",";
            format[9] += (chains[1].Item).Size.MillimeterInside;

            format[10] = ",";
            format[10] += (chains[2].Item).Size.MillimeterInside;
        }
        else if (format[4] == "A05" && (
                     format[5] == "01" && format[6] == "04" ||
                     format[5] == "02" && (format[6] == "04" || format[6] == "11" || format[6] == "21"))
                )
        {
            var strTemp = ",,";
            var strTemp2 = (chains[1].Item).Size.Inside + strTemp;
            format[9] = strTemp2;

            var strTemp1 = ",,";
            var strTemp3 = (chains[2].Item).Size.Inside + strTemp1;
            format[10] = strTemp3;
        }
        else
        {
            var chainS = (chains[1].Item).Size;
            var strTemp = ",";
            var chainSp = (chains[1].Item).Size;
            format[9] = chainSp.MillimeterInside + strTemp + chainS.Outside;

            var chainEp = (chains[2].Item).Size;
            var strTemp1 = ",";
            var chainE = (chains[2].Item).Size;
            format[10] = chainE.MillimeterInside + strTemp1 + chainEp.Outside;
        }

        // [11],[12]
        format[11] = "0";
        format[12] = "0";
        // [13]～[23]
        format[13] = "0";
        format[14] = "0";
        format[15] = "0";
        format[16] = "0";
        format[17] = "0";
        format[18] = "0";
        format[19] = "0";
        format[20] = "0";
        format[21] = "0";
        format[22] = "0";
        format[23] = "0";
        // Branch values replace fields 17 to 23 only when IFCPsetVersion is at least 2.1 and the
        // returned array is non-empty. A non-empty array is then read at indices 0 to 6.
        if (ceqFile.IFCPsetVersion >= 2.1)
        {
            var values = GetCEQExportChainsPipeBranch(ceqFile);
            if (0 < values.Length)
            {
                format[17] = values[0];
                format[18] = values[1];
                format[19] = values[2];
                format[20] = values[3];
                format[21] = values[4];
                format[22] = values[5];
                format[23] = values[6];
            }
        }

        // Files before version 7 write "0" here and later versions write an empty string. Field 36
        // follows the same rule.
        if (ceqFile.FileVersion < 7)
        {
            format[24] = "0";
        }
        else
        {
            format[24] = "";
        }

        // [25]
        format[25] = "0";
        format[26] = "0";

        {
            var src = (chains[1].Item).Point;
            var spe = (chains[2].Item).Point;
            // Field 27 is the midpoint of the start and end chain points, converted by
            // GetCEQPoint.
            var feeds = (src + spe) / 2;

            var dockingPoint = GetCEQPoint(ceqFile, feeds);
            format[27] = dockingPoint;

            format[28] = GetCEQFormatChains(ceqFile, chains[1]);
            format[29] = GetCEQFormatChains(ceqFile, chains[2]);

            format[30] = "0";
            format[31] = "0";
            var stringifyTemp = ",-1,-1";
            var tempL2 = chains[2].Construction;
            var tempL1 = chains[1].Construction;
            // Example: start construction 1 and end construction 2 give "1,2,-1,-1".
            var strTemp = $"{tempL1},{tempL2}{stringifyTemp}";
            format[32] = strTemp;
            format[33] = "0";
        }

        // 共通項目
        format[34] = GetCEQPurposeCode(ceqFile);
        format[35] = GetCEQFlowVolume();
        if (ceqFile.FileVersion < 7)
        {
            format[36] = "0";
        }
        else
        {
            format[36] = "";
        }

        return format;
    }

    /// <summary>
    /// Splits the route into several records. It returns null for cable pipes, for union parents or
    /// children, and when no points are found. It also returns null when fewer than two points
    /// remain after collinear points are removed, which happens from version 3. Refrigerant pipes
    /// before version 5, electric items before version 5, and kinds that are not pipe, duct or
    /// electric also get null.
    /// </summary>
    public string[][] GetCEQFormats(CEQExportFile ceqFile)
    {
        // 可撓管エレメントの変換処理は対象外
        if (IsElCablePipe())
        {
            return null;
        }

        if (ceqFile.EntityInfoDict[ExternalID].Items[ID].UnionID > 0 ||
            0 < ceqFile.EntityInfoDict[ExternalID].Items[ID].UnionChildIDs.Count) // 対象外
        {
            return null;
        }

        // ポインﾄﾘｽト生成
        var chains = GetCEQExportChains(ceqFile);
        var connectedPointArray = new PointRArray();
        GetCEQPoints(connectedPointArray, chains, ceqFile);
        if (connectedPointArray.Count == 0)
        {
            return null;
        }

        // このﾀｲﾐﾝｸﾞで一直線上のポイントは除去しておく
        if (3 <= ceqFile.FileVersion)
        {
            connectedPointArray.RemoveOnLinePoint();
        }

        if (connectedPointArray.Count < 2)
        {
            return null;
        }

        // Maximum points per record: pipes and ducts use 2 before version 3, 12 from version 3 and
        // 9999 from version 5. Electric uses 12, or 9999 when IsIfcLoad is set.
        var divNum_numberOfPipes = 2;
        string eleType;

        if (IsPipe())
        {
            if (ceqFile.FileVersion < 5 && IsRefrigerantPipe())
            {
                return null;
            }

            if (3 <= ceqFile.FileVersion)
            {
                divNum_numberOfPipes = 12;
            }

            if (5 <= ceqFile.FileVersion)
            {
                divNum_numberOfPipes = 9999;
            }

            eleType = "P";
        }
        else
        {
            if (IsDuct())
            {
                if (3 <= ceqFile.FileVersion)
                {
                    divNum_numberOfPipes = 12;
                }

                if (5 <= ceqFile.FileVersion)
                {
                    divNum_numberOfPipes = 9999;
                }

                eleType = "D";
            }
            else
            {
                if (IsElectric())
                {
                    if (ceqFile.FileVersion < 5)
                    {
                        // Electricは未対応
                        return null;
                    }

                    divNum_numberOfPipes = !ceqFile.IsIfcLoad ? 12 : 9999;
                    eleType = "E";
                }
                else
                {
                    return null;
                }
            }
        }

        var formatList = new List<string[]>();
        var times = 0;
        var divChainNo = 0;
        // i is the exclusive end index of the current chunk, and divChainNo is its start. After
        // each record both advance by the chunk size, then step back one while points remain, so
        // each chunk shares its first point with the previous chunk's last. Example: size 12 with
        // 20 points gives points 0 to 11, then 11 to 19, then ends. Any chunk therefore has at
        // least two points, which the vectors below need at indices 1 and Count-2.
        for (var i = divNum_numberOfPipes;
             divChainNo < connectedPointArray.Count;)
        {
            // 分割したポイントを一時保存するための配列
            var pArray = new PointRArray();

            for (var j = divChainNo; divChainNo < i && j < connectedPointArray.Count; j++)
            {
                pArray.Add(connectedPointArray.get_Item(j), connectedPointArray.get_Radius(j));
                if (j + 1 >= i)
                {
                    // j+1 をしているので一時保存結果を含めて最大数になれば終了
                    break;
                }
            }

            var format = GetCEQFormatBase(ceqFile);
            if (format == null)
            {
                return null;
            }

            int sequentialsNo = 0;
            if (IsPipe())
            {
                sequentialsNo = ceqFile.SequentialNoPipe;
            }
            else if (IsDuct())
            {
                sequentialsNo = ceqFile.SequentialNoDuct;
            }
            else if (IsElectric())
            {
                sequentialsNo = ceqFile.SequentialNoElectric;
            }

            // Links to the neighbouring records are built from the kind letter and the sequence
            // number, minus or plus one. For example, P with sequence 42 gives P00041 and P00043.
            var elSingleNo = string.Concat(eleType, (sequentialsNo - 1).ToString("00000"));
            var elSingleNoNext = string.Concat(eleType, (sequentialsNo + 1).ToString("00000"));
            var startVector = (pArray.get_Item(1) - pArray.get_Item(0)).UnitVector();
            var endVector = (pArray.get_Item(pArray.Count - 1) - pArray.get_Item(pArray.Count - 2)).UnitVector();
            // The first record links back to the start node's block number, or "0" when there is
            // none, and takes the reversed start chain vector. Later records get a new format[0]
            // built from the kind, the sequence number and the current time to the minute. The
            // second record links back to this entity's own block number.
            if (times == 0)
            {
                // 先頭:ヘッダ
                var startNode = chains[1].Node;
                elSingleNo = startNode == null ? "0" : ceqFile.GetItemBlockNo(ExternalID, startNode.ID);
                startVector = chains[1].Item.Vector * -1;
            }
            else
            {
                // 1が対象
                if (times == 1)
                {
                    elSingleNo = ceqFile.GetItemBlockNo(ExternalID, ID);
                }

                var strEleNo = $"{eleType}{sequentialsNo:00000}NS{DateTime.Now:yyyyMMddHHmm}";
                format[0] = strEleNo;
            }

            // 終端:ヘッダ
            if (i >= connectedPointArray.Count)
            {
                var endNode = chains[2].Node;
                elSingleNoNext = endNode == null ? "0" : ceqFile.GetItemBlockNo(ExternalID, endNode.ID);
                endVector = chains[2].Item.Vector;
            }

            // Pipe/Duct/Electric
            if (IsPipe())
            {
                // Pipe
                GetCEQFormatsPipe(ceqFile, chains, format, pArray, elSingleNo, elSingleNoNext, startVector,
                    endVector);
            }
            else
            {
                if (IsDuct())
                {
                    // Duct
                    GetCEQFormatsDuct(ceqFile, chains, format, pArray, elSingleNo, elSingleNoNext, startVector,
                        endVector);
                }
                else
                {
                    if (IsElectric())
                    {
                        // Electric
                        GetCEQFormatsElectric(ceqFile, chains, format, pArray, elSingleNo, elSingleNoNext,
                            startVector, endVector);
                    }
                }
            }

            // Each kind-specific filler writes into format in place, and only then is format added
            // to the list.
            formatList.Add(format);
            divChainNo += divNum_numberOfPipes;
            i += divNum_numberOfPipes;
            if (divChainNo < connectedPointArray.Count)
            {
                divChainNo--;
                i--;
            }

            times++;
        }

        return formatList.ToArray();
    }

    public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore,
        ref bool reverse)
    {
        // reverse is only ever set to true here, so a true value passed in stays true and swaps
        // the order. It is set when nodeBefore is the start node and isParent is true, or when it
        // is the end node and isParent is false.
        var chains = GetCEQNodeChains();
        if (nodeBefore != null)
        {
            if (chains[1].Node != null && chains[1].Node.ID == nodeBefore.ID)
            {
                if (isParent)
                {
                    reverse = true;
                }
            }
            else
            {
                if (chains[2].Node != null && chains[2].Node.ID == nodeBefore.ID && !isParent)
                {
                    reverse = true;
                }
            }
        }

        var tCurach = new ContainerNode[2];
        if (!reverse)
        {
            tCurach[0] = chains[1].Node;
            tCurach[1] = chains[2].Node;
        }
        else
        {
            tCurach[0] = chains[2].Node;
            tCurach[1] = chains[1].Node;
        }

        return tCurach;
    }

    /// <summary>
    /// Shares FakedLengthLines out by real length. Pipes contribute their real bend line, and
    /// PipeBend and ElPipeBend contribute their Length. The exact-type test returns 0 as soon as
    /// any other type appears, including subclasses.
    /// </summary>
    private double GetFakedLengthByRatio(DbEntities dbEntities)
    {
        if (!HaveFakedLength())
        {
            return 0;
        }

        var lengthReal = 0.0;
        foreach (DbEntity b in dbEntities)
        {
            var kind = b.GetType();
            if (kind == typeof(Pipe))
            {
                var realLine = GetBendLengthRealLine(b);
                lengthReal += realLine.Length();
            }
            else if (kind == typeof(PipeBend))
            {
                lengthReal += ((PipeBend)b).Length;
            }
            else if (kind == typeof(ElPipeBend))
            {
                lengthReal += ((ElPipeBend)b).Length;
            }
            else
            {
                return 0;
            }
        }

        // The divisor is the route's real length without faked length, and a near-zero divisor
        // returns 0. Near-equal totals return the full value. Example: FakedLengthLines 300, with
        // entities of 400 out of a route of 1000, gives 120.
        var length = GetBendLengthRealLinesWithoutFakedLength(GetBendRouteEntities());
        if (Calc.IsNearZero(length))
        {
            return 0;
        }

        if (Calc.IsNearValue(lengthReal, length))
        {
            return FakedLengthLines;
        }

        return FakedLengthLines * lengthReal / length;
    }

    /// <summary>
    /// True for flexible ducts, refrigerant pipes, flexible pipes and both electric flexible kinds.
    /// Otherwise it is true only when chained items exist and report the bend connect type.
    /// </summary>
    public bool IsCEQFlexiblePipe()
    {
        var flagfrPipe = false;
        if (IsFlexibleDuct())
        {
            flagfrPipe = true;
        }
        else if (IsRefrigerantPipe())
        {
            flagfrPipe = true;
        }
        else if (IsFlexiblePipe())
        {
            flagfrPipe = true;
        }
        else if (IsElFlexibleFreeSizePipe())
        {
            flagfrPipe = true;
        }
        else if (IsElFlexibleFixSizePipe())
        {
            flagfrPipe = true;
        }
        else if (ChainedItems != null)
        {
            if (ChainedItems.IsBendConnectType())
            {
                flagfrPipe = true;
            }
        }

        return flagfrPipe;
    }

    /// <summary>
    /// True only when the Polykan option is on, the pipe is a poly pipe, and the setting at that
    /// path reads false.
    /// </summary>
    public bool IsCenterLengthBendByRealLength()
    {
        if (Info.PolykanOption && IsPolyPipe())
        {
            string strPath = "PolyCenterLengthSettings.PolyCenterLength";
            if (!Settings.GetBoolean(strPath, true))
            {
                return true;
            }
        }

        return false;
    }

    private int IsBendCover(Point point)
    {
        // Uses this pipe's own start and end points as the segment for the three-argument check.
        var s = StartPoint;
        var e = EndPoint;
        return IsBendCover(point, s, e);
    }

    /// <summary>
    /// Returns 1 or 2 only when both ends are chained, the point lies off the s-e line, and the
    /// chained item at the nearer end is a bend connect type. Otherwise it returns 0, and a tie in
    /// distance is treated as nearer to end 2.
    /// </summary>
    private int IsBendCover(Point point, Point s, Point e)
    {
        if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
        {
            if (!Line.IsOnLine(s, e, point))
            {
                if (point.Distance(s) < point.Distance(e))
                {
                    if (get_ChainedItem(1).IsBendConnectType())
                    {
                        return 1;
                    }
                }
                else
                {
                    if (get_ChainedItem(2).IsBendConnectType())
                    {
                        return 2;
                    }
                }
            }
        }

        return 0;
    }

    /// <summary>
    ///     ジョイント部で繋がった部材から中心線上の点を取得する
    /// </summary>
    /// <param name="jointNode">ジョイント部ノード</param>
    /// <param name="point">該当しない場合に返す点</param>
    public Point GetCenterLinesNoFakePoint(ContainerNode jointNode, Point point)
    {
        if (jointNode == null)
        {
            return point;
        }

        // The joint is resolved to its main node, and a null node or ID 0 falls back to the given
        // point. The checks below run in order and the first match wins.
        jointNode = jointNode.GetMainNode();
        if (jointNode != null && jointNode.ID != 0)
        {
            var pe = FindEntity(jointNode.ID) as FacilityEntity;
            // A flange with exactly one parent or branch connection and an end-side chained item
            // returns that item's point.
            if (jointNode.ParentNodeCount + jointNode.BranchNodeCount == 1 && pe != null && pe.IsFlange() &&
                pe.get_ChainedItem(2) != null)
            {
                return pe.get_ChainedItem(2).Point;
            }

            // A duct part on a reversed route returns its own center line point.
            if (pe is DuctParts pipe && pipe.IsReverseRouteEntity())
            {
                return pipe.CenterLinePoint;
            }

            // For a poly header, the result is Plane.Project applied to the header's base point,
            // this pipe's Vector and the given point.
            if (pe != null && pe.IsPolyHeader())
            {
                var direction = Vector;
                return Plane.Project(pe.BasePoint, direction, point);
            }
        }

        return point;
    }
}
