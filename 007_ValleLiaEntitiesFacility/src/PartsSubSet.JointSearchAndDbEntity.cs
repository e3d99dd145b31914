/*
 * Chooses the connecting part for a pair of chained pipe or duct elements, in the special cases
 * handled before and after the regular joint lookup, and gives a parts subset its entity
 * behaviour: clone, copy, dictionary read and write, parameters, part conversion, ordering and
 * equality. ExceptionJointPartsPath and ExceptionJointPartsPathAfter each clear the output path
 * and return true when they settle the joint themselves; a true result can carry an empty path,
 * meaning no part is placed. GetBendPartsPath and GetlimitAngleSocketPartsPath walk the joints
 * list in order and take the first node whose Find returns 0 with a part ID. The shared fields
 * name, pipes, joints, option and comment are rebuilt by Read and Copy and saved by Write under
 * the keys "Name", "PCount", "P.n", "JCount", "J.n", "Option" and "Comment".
 */
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 管材サブセットクラス
    /// </summary>
    public partial class PartsSubSet : SystemEntity, IComparable
    {
        #region 継手部品検索

        /// <summary>
        /// ２本配管の接続部品を検索する（特別なケース）
        /// </summary>
        /// <param name="jointType">継手種別</param>
        /// <param name="items">チェーンの要素（上流要素［inPipe］と下流要素［outPipe］）</param>
        /// <param name="parentNo">親部品位置 1 平行部品追加時を除き必ず 1 or 2 が入る</param> 
        /// <param name="path">継手部品IDのフルパス</param>
        /// <param name="reverse">部品ベースポイントを逆転させる(エルボ L- T- X-)</param>
        /// <returns>継手部品が見つかったか</returns>
        private bool ExceptionJointPartsPath(ref string jointType, ChainedItems items, ref short parentNo, ref string path, ref bool reverse)
        {
            // The path is cleared first, so every return, true or false, starts from an empty
            // path. Without both the PipeRoute.None and PipeRoute.End elements and at least one
            // pipe, the method returns false and leaves jointType and parentNo unchanged.
            path = "";
            if (items[PipeRoute.None] != null && items[PipeRoute.End] != null && Pipes != null && Pipes.Count > 0)
            {
                // ダクトでS継手の場合
                if (Pipes[0].IsDuct() && jointType == "S")
                {
                    // ダクト検査口ですべきか
                    if ((items[PipeRoute.None].Size.IsRectMetalDuctCategory() && items[PipeRoute.End].Size.IsRectCardboardDuctCategory())
                        || (items[PipeRoute.None].Size.IsRectCardboardDuctCategory() && items[PipeRoute.End].Size.IsRectMetalDuctCategory()))
                    {
                        // The flange is chosen only when one side is a rectangular metal duct, the
                        // other is rectangular cardboard, and the two ends pass both the
                        // size-table full-overlap test and the partial-overlap test with zero
                        // tolerance.
                        if (items[PipeRoute.None].IsLapOver_Full(items[PipeRoute.End], Size.GetSizeTable(DocumentSettings))
                            && items[PipeRoute.None].IsLapOver_Part(items[PipeRoute.End], 0.0))
                        {
                            path = PartsID.GetDuctCardboardRectFlangePartsID(GetJointLanguage()).FullID;
                            // The base point is reversed only when the metal side is the End
                            // element. For example, None cardboard and End metal gives reverse
                            // true, and None metal and End cardboard gives false.
                            reverse = items[PipeRoute.End].Size.IsRectMetalDuctCategory();
                            // GC.KeepAlive(this) keeps this instance reachable up to this point.
                            // It changes no result, and it appears before most returns in the
                            // file.
                            GC.KeepAlive(this);
                            return (true);
                        }
                    }
                }

                // ダクトサイズ変更異形管
                if (Pipes[0].IsDuct())
                {
                    // Only straight joints, plain "S" or "S(H)", can become a hopper between a
                    // rectangular duct and a polygon-cardboard or spiral duct.
                    if (jointType == "S" || jointType == "S(H)")
                    {
                        if ((items[PipeRoute.None].Size.IsPolygonCardboardDuctCategory() || items[PipeRoute.None].Size.IsSpiralDuctCategory())
                            && items[PipeRoute.End].Size.IsRectDuctCategory()
                            || (items[PipeRoute.None].Size.IsRectDuctCategory()
                            && (items[PipeRoute.End].Size.IsPolygonCardboardDuctCategory() || items[PipeRoute.End].Size.IsSpiralDuctCategory())))
                        {
                            // This narrows the outer test so that a cardboard duct must take part.
                            // A rectangular metal duct against a spiral duct passes the outer test
                            // but fails here, so it falls through to the later checks instead of
                            // getting a hopper.
                            if ((items[PipeRoute.None].Size.IsRectCardboardDuctCategory()
                                && (items[PipeRoute.End].Size.IsPolygonCardboardDuctCategory() || items[PipeRoute.End].Size.IsSpiralDuctCategory()))
                                || (items[PipeRoute.End].Size.IsRectCardboardDuctCategory()
                                    && (items[PipeRoute.None].Size.IsPolygonCardboardDuctCategory() || items[PipeRoute.None].Size.IsSpiralDuctCategory()))
                                || (items[PipeRoute.None].Size.IsPolygonCardboardDuctCategory() && items[PipeRoute.End].Size.IsRectDuctCategory())
                                || (items[PipeRoute.End].Size.IsPolygonCardboardDuctCategory() && items[PipeRoute.None].Size.IsRectDuctCategory()))
                            {
                                // A hopper is used only when the two ends partly overlap.
                                // Otherwise the question part is set, and the method still returns
                                // true so that the caller stops searching.
                                if (items[PipeRoute.None].IsLapOver_Part(items[PipeRoute.End], 0.0))
                                {
                                    path = PartsID.GetDuctCardboardRectPolygonHopperPartsID(GetJointLanguage()).FullID;
                                    // The base point is reversed when the rectangular side is the
                                    // End element, which mirrors the flange case above.
                                    reverse = items[PipeRoute.End].Size.IsRectDuctCategory();
                                }
                                else
                                {
                                    path = PartsID.GetQuestionPartsID(GetJointLanguage()).FullID;
                                }
                                GC.KeepAlive(this);
                                return (true);
                            }
                        }
                    }
                }

                // ダクトで補助部材が必要なサイズがある
                if (Pipes[0].IsDuct() && jointType == "S")
                {
                    // For a straight duct joint between two elements of the same size category
                    // that overlap fully and partly, this block always returns. The other cases
                    // from here on are reached only when the categories differ or the ends do not
                    // overlap.
                    if (items[PipeRoute.None].Size.Category == items[PipeRoute.End].Size.Category)
                    {
                        if (items[PipeRoute.None].IsLapOver_Full(items[PipeRoute.End], Size.GetSizeTable(DocumentSettings))
                            && items[PipeRoute.None].IsLapOver_Part(items[PipeRoute.End], 0.0))
                        {
                            // A gasket connection ends the search either way. The path is set only
                            // if IsUseGasket is true, so with gaskets off the result is true with
                            // an empty path.
                            if (items[PipeRoute.None].IsGasketConnectType())
                            {
                                if (IsUseGasket())
                                {
                                    path = PartsID.GetDuctGasketPartsID(GetJointLanguage()).FullID;
                                }

                                GC.KeepAlive(this);
                                return (true);
                            }
                            else if (IsRectCardboardDuct() || IsPolygonCardboardDuct())		// ダンボールダクトは通常の部品を代用する
                            {
                                // Cardboard ducts return true with an empty path, so no extra part
                                // is placed for this straight joint.
                                return (true);
                            }
                            else
                            {
                                // Any other same-category overlapping straight duct returns false
                                // here, so the polygon, circle, S(H) and El-rack checks below
                                // never run for it.
                                return (false);
                            }
                        }
                    }
                }

                // ダクトで方形ダクトにハッキリしない部材がある
                if (Pipes[0].IsPolygonCardboardDuct()) // 変形ダクトの場合
                {
                    // Bend joint types return false at once, with the path still empty, so no
                    // question part is shown for them.
                    if (jointType.StartsWith("B")) // ベンドは部材が見つからなくても矢印で表示しない
                    {
                        GC.KeepAlive(this);
                        return (false);
                    }
                    else if (jointType != "C" && jointType != "S" && jointType != "L-90" && jointType != "T-90" && jointType != "X-90")
                    {
                        // For polygon-cardboard ducts, any joint type outside C, S, L-90, T-90 and
                        // X-90 gets the question part.
                        path = PartsID.GetQuestionPartsID(GetJointLanguage()).FullID;
                        GC.KeepAlive(this);
                        return (true);
                    }
                    // Every element's vector must be either parallel or perpendicular to the Z
                    // axis. One vector tilted, say, 45° from Z fails both tests and makes the
                    // whole joint a question part.
                    foreach (ChainedItem item in items.Values)
                    {
                        Point wkVector = Point.ZVector;
                        if (!wkVector.IsParallel(item.Vector))
                        {
                            Point wkVector2 = Point.ZVector;
                            if (!wkVector2.IsVertical(item.Vector))
                            {
                                path = PartsID.GetQuestionPartsID(GetJointLanguage()).FullID;
                                GC.KeepAlive(this);
                                return (true);
                            }
                        }
                    }
                    // Once all vectors are axis-aligned, a polygon-cardboard duct always gets the
                    // cardboard box part. Because this branch returns on every path, nothing below
                    // runs for polygon-cardboard pipes.
                    path = PartsID.GetDuctCardboardBoxPartsID(GetJointLanguage()).FullID;
                    GC.KeepAlive(this);
                    return (true);
                }
                else if (items[PipeRoute.None].Size.IsCircleDuctCategory() || items[PipeRoute.End].Size.IsCircleDuctCategory()) // 上下流のうちのどちらかでも角型なら角型の材料には変えない
                {
                    // This test is an else-if after the polygon branch. When either side is a
                    // circular duct and the two size types differ, a joint type starting with "S"
                    // becomes the question part; other joint types fall through.
                    SizeType wkType = items[PipeRoute.End].Size.Type;
                    if (items[PipeRoute.None].Size.Type != wkType)
                    {
                        if (jointType.StartsWith("S"))
                        {
                            path = PartsID.GetQuestionPartsID(GetJointLanguage()).FullID;
                            GC.KeepAlive(this);
                            return (true);
                        }
                    }
                }

                // 上下流のうちのどちらかでも角型なら角型の材料には変えない
                if (items[PipeRoute.None].Size.IsRectDuctCategory() || items[PipeRoute.End].Size.IsRectDuctCategory())
                {
                    // 変形管などの迂闊なものを変えない
                    if (jointType == "S(H)")
                    {
                        // jointType is passed by ref, so the caller sees "S(H)" turned into "S"
                        // when the pair is not parallel and of the same size. The method may still
                        // return false after making this change.
                        if (!items.IsParallelSameSize(Size.GetSizeTable(DocumentSettings), true))
                        {
                            jointType = "S";
                        }
                        else if ((items[PipeRoute.None].Size.IsRectMetalDuctCategory() && items[PipeRoute.End].Size.IsRectCardboardDuctCategory())
                            || (items[PipeRoute.End].Size.IsRectMetalDuctCategory() && items[PipeRoute.None].Size.IsRectCardboardDuctCategory()))
                        {
                            jointType = "S";
                            // When the pair is parallel and of the same size but mixes metal and
                            // cardboard rectangular ducts, the joint becomes "S" and the caller's
                            // parentNo is reset to 0.
                            parentNo = 0;
                        }
                    }
                }

                // エルボ 材料が設定されていない場合は需要なフリーな材料から作る
                if (items[PipeRoute.None].Size.IsElRackCategory() && items[PipeRoute.End].Size.IsElRackCategory() && jointType.StartsWith("L"))
                {
                    // An elbow from the El-rack fitting set is chosen only when both elements are
                    // in the El-rack category, the joint type starts with "L", the chain has a
                    // vertical El element, this subset is an El rack and it has at least one
                    // joint.
                    if (items.GetVerticalElChainedItem() != null && IsElRack())
                    {
                        if (joints != null && joints.Count > 0)
                        {
                            path = PartsID.GetElRackFittingElbowPartsID().GetPartsIDByLanguage(GetJointLanguage()).FullID;
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }

            // Reached when no special case applies. The caller gets false with an empty path,
            // though jointType and parentNo may have been changed above.
            GC.KeepAlive(this);
            return (false);
        }

        /// <summary>
        /// ２本配管の接続部品を検索する（特別なケースを除いた場合に判断する分岐滅）
        /// </summary>
        /// <param name="partsID">継手部品ID</param>
        /// <param name="jointType">継手種別</param>
        /// <param name="items">チェーンの要素（上流要素［inPipe］と下流要素［outPipe］）</param>
        /// <param name="usePacking">パッキン使用の有無</param>
        /// <param name="noUseFreeJoint">自由なエルボを利用するか</param>
        /// <param name="path">継手部品IDのフルパス</param>
        /// <param name="reverse">部品ベースポイントを逆転させる(エルボ L- T- X-)</param>
        /// <returns>継手部品が見つかったか</returns>
        private bool ExceptionJointPartsPathAfter(PartsID partsID, string jointType, ChainedItems items, bool usePacking, bool noUseFreeJoint, ref string path, ref bool reverse)
        {
            // The path is reset first. The End element may be missing only for joint types
            // starting with "C"; otherwise the method returns false.
            path = "";
            if (items[PipeRoute.None] != null)
            {
                if (jointType.StartsWith("C") || items[PipeRoute.End] != null)
                {
                    string wkCategory;
                    // This block runs only in plan mode. A straight or "U" joint whose two vectors
                    // are not parallel is tried as a socket within its limit angle (for "S" only),
                    // then as a bend. If neither is found, it is forced to an elbow lookup by
                    // clearing partsID and setting jointType to "L".
                    if (ValleLia.Application.PlanMode)
                    {
                        // 管の場合、真っ直ぐなのにエルボ等のパーツが存在していた場合
                        // 強制的にL継手へ変更する
                        if (jointType == "S" || jointType == "U")
                        {
                            if (!items[PipeRoute.None].Vector.IsParallel(items[PipeRoute.End].Vector))
                            {
                                double limitAngle = 0.0;
                                if (jointType == "S")
                                {
                                    if (GetlimitAngleSocketPartsPath(items, ref path, ref limitAngle))
                                    {
                                        // The deviation from straight is |180 − Revise360(angle
                                        // between the vectors)|. For example, an angle of 175°
                                        // gives 5; with a limit of 6 the socket is accepted, and
                                        // at 7° of deviation it is not.
                                        double wkAngle = System.Math.Abs(180.0 - Angle.Revise360(items[PipeRoute.None].Vector.Angle(items[PipeRoute.End].Vector)));
                                        if (wkAngle < limitAngle || Angle.IsNear(limitAngle, wkAngle))
                                        {
                                            GC.KeepAlive(this);
                                            return (true);
                                        }
                                    }
                                }

                                // If the socket test set a path but was rejected, GetBendPartsPath
                                // clears it again before searching for a bend.
                                if (GetBendPartsPath(items, ref path)) // 管モードであってもベンドは選択
                                {
                                    return (true);
                                }
                                else
                                {
                                    // These are local copies, so the caller's values are
                                    // untouched. Because of this change, the S/U check after the
                                    // partsID block does not run again for this pair.
                                    partsID = null;
                                    jointType = "L";
                                }
                            }
                        }
                    }

                    // 指定した部品が無い場合（サイズ替えを使った場合）
                    if (partsID == null || partsID.IsQuestionDispPartsID())
                    {
                        // The language of the given part wins when partsID is non-null and not
                        // empty; otherwise the subset's joint language is used.
                        SpotPartsTreeLanguage wkLanguage = GetJointLanguage();
                        if (partsID != null && !partsID.IsEmpty())
                        {
                            wkLanguage = partsID.GetPartsLanguage();
                        }
                        // A straight joint between elements of the same size type that overlap
                        // fully and partly ends here when the connection is packing, weld or
                        // route-join.
                        if (jointType == "S")
                        {
                            SizeType wkType = items[PipeRoute.End].Size.Type;
                            if (items[PipeRoute.None].Size.Type == wkType)
                            {
                                if (items[PipeRoute.None].IsLapOver_Full(items[PipeRoute.End], Size.GetSizeTable(DocumentSettings))
                                    && items[PipeRoute.None].IsLapOver_Part(items[PipeRoute.End], 0.0))
                                {
                                    if (items[PipeRoute.None].IsPackingConnectType())
                                    {
                                        wkCategory = "鋼管系";
                                        // The size is converted to the "鋼管系" category, and its
                                        // Value1, written with ToString, selects the packing part
                                        // size.
                                        Size wkSize = items[PipeRoute.None].Size.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), wkCategory);
                                        if (usePacking)
                                        {
                                            // The inner packing part is used when the End element
                                            // has a flare connection or the None element has an
                                            // inner-packing connection; otherwise the ordinary
                                            // packing part is used. With usePacking false, the
                                            // method returns true and no part is placed.
                                            if (ChainedItem.IsFlareConnectType(items[PipeRoute.End].ConnectTypeName)
                                                || items[PipeRoute.None].IsInnerPackingConnectType())
                                            {
                                                path = items[PipeRoute.None].GetInnerPackingPartsID(wkLanguage, wkSize.Value1.ToString()).FullID;
                                            }
                                            else
                                            {
                                                path = items[PipeRoute.None].GetPackingPartsID(wkLanguage, wkSize.Value1.ToString()).FullID;
                                            }
                                        }
                                        GC.KeepAlive(this);
                                        return (true);
                                    }
                                    else if (items[PipeRoute.None].IsWeldConnectType())
                                    {
                                        // A weld point part is placed only when the container uses
                                        // welding. Its size comes from converting with the
                                        // application-wide size table, not the document's table.
                                        if (Container.IsUseWeld())
                                        {
                                            wkCategory = "鋼管系";
                                            double wkValue1 = items[PipeRoute.None].Size.ExchangeSizeCategory(ValleLia.Application.SizeTable, wkCategory).Value1;
                                            path = PartsID.GetPipeWeldPointPartsID(wkLanguage, wkValue1.ToString()).FullID;
                                        }
                                        GC.KeepAlive(this);
                                        return (true);
                                    }
                                    else if (IsRouteJoinTypePipe(items[PipeRoute.None].Size))
                                    {
                                        // A route-join pipe settles the joint with an empty path.
                                        GC.KeepAlive(this);
                                        return (true);
                                    }
                                }
                            }
                        }

                        if (jointType.StartsWith("L"))
                        {
                            // A separate variable holds the socket path, so a socket that fails
                            // the angle test leaves path empty for the free-joint checks that
                            // follow.
                            string wkForceLimitAnglePath = null;
                            double wkLimitAngle = 0.0;
                            if (GetlimitAngleSocketPartsPath(items, ref wkForceLimitAnglePath, ref wkLimitAngle))
                            {
                                double wkAngle = System.Math.Abs(180.0 - Angle.Revise360(items[PipeRoute.None].Vector.Angle(items[PipeRoute.End].Vector)));
                                if (wkAngle < wkLimitAngle || Angle.IsNear(wkLimitAngle, wkAngle))
                                {
                                    path = wkForceLimitAnglePath;
                                    GC.KeepAlive(this);
                                    return (true);
                                }
                            }
                        }

                        // 最伏せもしくは端末記号の場合かつ、くせ管自身ではない場合※くせ管などは設計者が作ってから詳細図に貼り付ける物なので簡略化は不要
                        if (!noUseFreeJoint && ValleLia.Application.PlanMode && !items[PipeRoute.None].Size.IsElCategory()
                            && !IsRectCardboardDuct() && !IsPolygonCardboardDuct())
                        {
                            // Free-angle folder parts are chosen only in plan mode, when free
                            // joints are allowed, and for elements that are neither El category
                            // nor cardboard ducts. The first matching prefix among L, T, X, S and
                            // C wins, and each branch picks the duct folder or the pipe folder
                            // from the None element's category.
                            if (jointType.StartsWith("L"))
                            {
                                reverse = false;
                                if (items[PipeRoute.None].Size.IsDuctCategory())
                                {
                                    path = PartsID.GetFreeAngleDuctElbowFolderPartsID(wkLanguage).FullID;
                                }
                                else
                                {
                                    path = PartsID.GetFreeAnglePipeElbowFolderPartsID(wkLanguage).FullID;
                                }
                                GC.KeepAlive(this);
                                return (true);
                            }
                            else if (jointType.StartsWith("T"))
                            {
                                reverse = false;
                                if (items[PipeRoute.None].Size.IsDuctCategory())
                                {
                                    path = PartsID.GetFreeAngleDuctTFolderPartsID(wkLanguage).FullID;
                                }
                                else
                                {
                                    path = PartsID.GetFreeAnglePipeTFolderPartsID(wkLanguage).FullID;
                                }
                                GC.KeepAlive(this);
                                return (true);
                            }
                            else if (jointType.StartsWith("X"))
                            {
                                reverse = false;
                                if (items[PipeRoute.None].Size.IsDuctCategory())
                                {
                                    path = PartsID.GetFreeAngleDuctCrossFolderPartsID(wkLanguage).FullID;
                                }
                                else
                                {
                                    path = PartsID.GetFreeAnglePipeCrossFolderPartsID(wkLanguage).FullID;
                                }
                                GC.KeepAlive(this);
                                return (true);
                            }
                            else if (jointType.StartsWith("S") && !items[PipeRoute.None].IsEqualsSize(items[PipeRoute.End], Size.GetSizeTable(DocumentSettings))
                                && !items[PipeRoute.None].Size.IsRefrigerantPipeCategory()) // フレアー接続の場合、フレアー配管に縮小サイズのチケットがないため
                            {
                                // A reducer is used only for a straight joint whose two sizes
                                // differ and which is not a refrigerant pipe.
                                reverse = false;
                                if (items[PipeRoute.None].Size.IsDuctCategory())
                                {
                                    path = PartsID.GetFreeAngleDuctReducerFolderPartsID(wkLanguage).FullID;
                                }
                                else
                                {
                                    path = PartsID.GetFreeAnglePipeReducerFolderPartsID(wkLanguage).FullID;
                                }
                                GC.KeepAlive(this);
                                return (true);
                            }
                            else if (partsID != null && partsID.IsQuestionDispPartsID() && jointType.StartsWith("C"))
                            {
                                // A cap is used only when a question-display part was given; a
                                // null partsID with a "C" joint gets no free cap.
                                reverse = false;
                                if (items[PipeRoute.None].Size.IsDuctCategory())
                                {
                                    path = PartsID.GetFreeAngleDuctCapFolderPartsID(wkLanguage).FullID;
                                }
                                else
                                {
                                    path = PartsID.GetFreeAnglePipeCapFolderPartsID(wkLanguage).FullID;
                                }
                                GC.KeepAlive(this);
                                return (true);
                            }
                        }
                    }

                    // This runs whatever partsID is. In plan mode, non-parallel S or U joints were
                    // already settled above or changed to "L", so in practice this re-runs only
                    // outside plan mode.
                    if (jointType == "S" || jointType == "U")
                    {
                        if (!items[PipeRoute.None].Vector.IsParallel(items[PipeRoute.End].Vector))
                        {
                            double limitAngle = 0.0;
                            if (jointType == "S")
                            {
                                if (GetlimitAngleSocketPartsPath(items, ref path, ref limitAngle))
                                {
                                    double wkAngle = System.Math.Abs(180.0 - Angle.Revise360(items[PipeRoute.None].Vector.Angle(items[PipeRoute.End].Vector)));
                                    if (wkAngle < limitAngle || Angle.IsNear(limitAngle, wkAngle))
                                    {
                                        GC.KeepAlive(this);
                                        return (true);
                                    }
                                }
                            }
                            // The bend search result is returned directly, so a non-parallel S or
                            // U joint never reaches the elbow-socket or clamp checks below; it
                            // returns false when no bend exists.
                            return GetBendPartsPath(items, ref path);
                        }
                    }

                    // For elbows, the overload that takes partsID also searches that part's 形状タイプ.
                    // If a hit lies in the same folder as partsID, the search aborts, and the
                    // given part is kept when the method returns false.
                    string wkForceAnglePath = null;
                    if (jointType.StartsWith("L"))
                    {
                        double wkLimitAngle = 0.0;
                        if (GetlimitAngleSocketPartsPath(items, partsID, ref wkForceAnglePath, ref wkLimitAngle))
                        {
                            double wkAngle = System.Math.Abs(180.0 - Angle.Revise360(items[PipeRoute.None].Vector.Angle(items[PipeRoute.End].Vector)));
                            if (wkAngle < wkLimitAngle || Angle.IsNear(wkLimitAngle, wkAngle))
                            {
                                path = wkForceAnglePath;
                                GC.KeepAlive(this);
                                return (true);
                            }
                        }
                    }

                    // クランプT部にて分岐数分パーツを出現させないために同じジョイントでも図面にしない（未使用でも需要が少ない機能は廃止）
                    if (partsID != null && partsID.IsElRackJointClampSType() && items[PipeRoute.None].IsEqualsSize(items[PipeRoute.End], Size.GetSizeTable(DocumentSettings))
                        && items[PipeRoute.None].IsLapOver_Part(items[PipeRoute.End], 0.0))
                    {
                        // Clamp S-type joints with equal sizes that partly overlap map to the
                        // El-rack no-draw folder, keeping the given part's SheetID and ItemID, so
                        // the part is not drawn once for each branch.
                        PartsID wkPartsID = PartsID.GetElRackFittingNoDrawFolderPartsID();
                        wkPartsID.SheetID = partsID.SheetID;
                        wkPartsID.ItemID = partsID.ItemID;
                        path = wkPartsID.FullID;
                        GC.KeepAlive(this);
                        return (true);
                    }

                    // Returning false with an empty path lets the caller fall back to its regular
                    // lookup.
                    return (false);
                }
            }

            // Reached when the None element is missing, or when End is missing for a joint type
            // that does not start with "C".
            GC.KeepAlive(this);
            return (false);
        }

        /// <summary>
        /// ベンド部品のパスを取得する
        /// </summary>
        /// <param name="items"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool GetBendPartsPath(ChainedItems items, ref string path)
        {
            // These locals are passed by ref into every Find call and carry over between nodes,
            // but only the part ID and the return code decide the result.
            int wkBoundaryNo = 0;
            double wkFitness = 0;
            PartsID wkPartsID = null;

            path = "";

            if (joints != null && joints.Count > 0)
            {
                foreach (PartsSubSetJoint wrkJoint in joints)
                {
                    // Only "L" nodes whose joint data is a pipe bend are candidates, visited in
                    // joint order and then node order.
                    List<PartsSubSetJointTypeNode> wkNodes = wrkJoint["L"];
                    if (wkNodes != null && wkNodes.Count > 0)
                    {
                        foreach (PartsSubSetJointTypeNode wkNode in wkNodes)
                        {
                            PartsSubSetJointData wkJointData = wkNode.JointData;
                            if (wkJointData != null && wkJointData.IsPipeBend())
                            {
                                wkPartsID = null;
                                // A return code of 0 with a non-null part ID counts as a match,
                                // and the first match wins. The part ID is reset before each call,
                                // so a stale ID from an earlier node cannot be taken.
                                int wkRet = (int)wkJointData.Find(Size.GetSizeTable(DocumentSettings), items, 0, ref wkPartsID, ref wkFitness, true, ref wkBoundaryNo);
                                if (wkRet == 0 && wkPartsID != null)
                                {
                                    // 管継手部品IDフルパス
                                    path = wkPartsID.FullID;
                                    GC.KeepAlive(this);
                                    return (true);
                                }
                            }
                        }
                    }
                }
            }

            // No joints, no bend nodes or no match give false with an empty path.
            GC.KeepAlive(this);
            return (false);
        }

        /// <summary>
        /// 最大角度のソケットパーツパスを取得する
        /// </summary>
        /// <param name="items">継手[L]定義</param>
        /// <param name="checkedPartsID">左右入れ替えで作った部品を元の材料に戻す時に指定：null 指定不要</param>
        /// <param name="path">試算化材料</param>
        /// <param name="limitAngle">許容角度</param>
        /// <returns></returns>
        private bool GetlimitAngleSocketPartsPath(ChainedItems items, PartsID checkedPartsID, ref string path, ref double limitAngle)
        {
            int wkBoundaryNo = 0;
            double wkFitness = 0;
            PartsID wkPartsID = null;

            // Both outputs are reset, so a false result always leaves an empty path and a limit of
            // 0.
            path = "";
            limitAngle = 0.0;

            if (joints != null && joints.Count > 0)
            {
                // クエスチョンマークも取得できるようにデフォルトは管
                List<string> types = new List<string>();
                // "S" nodes are always searched, so a question part defined among the straight
                // joints can also be found.
                types.Add("S");

                // 強制的に他のジョイント形状にするには左右入れ替え設定を行う
                if (checkedPartsID != null && !checkedPartsID.IsQuestionPartsID())
                {
                    // A non-question check part adds its 形状タイプ as a second type to search, unless
                    // that type is empty or already "S".
                    string typeValue = GetPartsProperty(checkedPartsID, "形状タイプ");
                    if (!string.IsNullOrEmpty(typeValue) && typeValue != "S")
                    {
                        types.Add(typeValue);
                    }
                }

                // The search order is each joint in turn, its "S" nodes first and then the extra
                // type's nodes.
                foreach (PartsSubSetJoint wrkJoint in joints)
                {
                    foreach (string type in types)
                    {
                        List<PartsSubSetJointTypeNode> wkNodes = wrkJoint[type];
                        if (wkNodes != null && wkNodes.Count > 0)
                        {
                            foreach (PartsSubSetJointTypeNode wkNode in wkNodes)
                            {
                                PartsSubSetJointData wkJointData = wkNode.JointData;
                                if (wkJointData != null)
                                {
                                    wkPartsID = null;
                                    int wkRet = (int)wkJointData.Find(Size.GetSizeTable(DocumentSettings), items, 0, ref wkPartsID, ref wkFitness, true, ref wkBoundaryNo);
                                    if (wkRet == 0 && wkPartsID != null)
                                    {
                                        // With an extra type present, a hit in the same folder as
                                        // checkedPartsID stops the whole search with false, not
                                        // just this node. The caller then keeps the part it
                                        // already had.
                                        if (types.Count > 1 && wkPartsID.IsEqualFolder(checkedPartsID))
                                        {
                                            GC.KeepAlive(this);
                                            return (false);
                                        }

                                        // 管継手部品IDフルパス
                                        string wkValue = GetPartsProperty(wkPartsID, "ソケットの許容角度");
                                        // A hit without an allowed-angle property is skipped, and
                                        // the search moves on to the next node.
                                        if (!string.IsNullOrEmpty(wkValue))
                                        {
                                            // The property value is doubled before callers compare
                                            // it with the deviation from straight. For example, a
                                            // value of 3 gives a limit of 6, which accepts a 5°
                                            // deviation.
                                            limitAngle = StringConvert.ToDouble(wkValue) * 2;
                                            path = wkPartsID.FullID;
                                            GC.KeepAlive(this);
                                            return (true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return (false);
        }

        /// <summary>
        /// 最大角度のソケットパーツパスを取得する
        /// </summary>
        /// <param name="items">継手[L]定義</param>
        /// <param name="path">試算化材料</param> 
        /// <param name="limitAngle">許容角度</param>
        /// <returns></returns>
        private bool GetlimitAngleSocketPartsPath(ChainedItems items, ref string path, ref double limitAngle)
        {
            // Passing null skips the extra shape type and the same-folder abort, so only "S" nodes
            // are searched.
            return (GetlimitAngleSocketPartsPath(items, null, ref path, ref limitAngle));
        }

        #endregion

        #region クラス定義

        /// <summary>
        /// 集計ツリーコンボボックスリストのコンパレータ
        /// </summary>
        public partial class TreeComboBoxSorter : IComparer
        {
            /// <summary> ソート条件  </summary>
            private PartsSubSetOrder order;

            /// <summary>
            /// コンストラクターです
            /// </summary>
            public TreeComboBoxSorter(PartsSubSetOrder order)
            {
                // Stores the sort condition given by the caller.
                this.order = order;
            }
        }

        #endregion

        #region DbEntity

        /// <summary>
        /// 文字列に変換する
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Returns Name unchanged.
            return Name;
        }

        /// <summary>
        /// エンティティの種類を表す文字列を返す
        /// </summary>
        /// <returns>エンティティの種類を表す文字列</returns>
        public override string EntityType { get { return "Facility.PartsSubSet.PartsSubSet"; } }

        /// <summary>
        /// ツリー再作成が必要
        /// </summary>
        public override bool IsNeedForEntityTreeRecreate { get { return (true); } }

        /// <summary>
        /// エンティティを複製する
        /// </summary>
        /// <returns>複製されたエンティティ</returns>
        public override DbEntity Clone()
        {
            // 複製作成
            PartsSubSet entity = new PartsSubSet();
            // このオブジェクトのプロパティをコピーする
            entity.Copy(this);
            // Everything the clone holds comes from Copy, so any field Copy does not set keeps the
            // value the parameterless constructor gave it.
            return (entity);
        }

        /// <summary>
        /// エンティティをコピーする
        /// </summary>
        /// <param name="sourceEntity">コピー元エンティティ</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base state is copied first. Subset fields are copied only when the source is a
            // PartsSubSet; for any other entity, only the base state changes.
            base.Copy(sourceEntity);

            // 継承されたプロパティのコピー
            PartsSubSet entity = sourceEntity as PartsSubSet;
            if (entity != null)
            {
                name = entity.name;
                // Entries present before the copy are cleared through the Pipes property. Then one
                // new child, owned by this subset and filled by the child's Copy, is appended to
                // pipes for each source child, so the source's child objects are never added
                // themselves.
                Pipes.Clear();
                if (entity.pipes != null)
                {
                    foreach (PartsSubSetPipe wrkPrtPipe in entity.pipes)
                    {
                        PartsSubSetPipe wkPrtPipe = new PartsSubSetPipe(this);
                        wkPrtPipe.Copy(wrkPrtPipe);
                        pipes.Add(wkPrtPipe);
                    }
                }
                // Joints are rebuilt the same way as pipes. A source with null joints leaves the
                // list empty after Clear.
                Joints.Clear();
                if (entity.joints != null)
                {
                    foreach (PartsSubSetJoint wrkPrtJoint in entity.joints)
                    {
                        PartsSubSetJoint wkPrtJoint = new PartsSubSetJoint(this);
                        wkPrtJoint.Copy(wrkPrtJoint);
                        joints.Add(wkPrtJoint);
                    }
                }
                if (option == null)
                {
                    option = new SettingsProvider();
                }
                // The option becomes a clone of the source's Option, whatever option held before.
                option = entity.Option.Clone();
                // The comment string is copied by reference, which is safe to share because
                // strings cannot change.
                comment = entity.comment;
            }
        }

        /// <summary>
        /// ファイルから読み出す
        /// </summary>
        /// <param name="reader">読み出し用クラス</param>
        public override void Read(DictionaryReader reader)
        {
            // 継承されたプロパティの読み出し処理
            base.Read(reader);

            // このクラスのメンバ変数を読み出す処理

            // ユーザー配管部品管理名
            reader.ReadString("Name", ref name);

            // 管配管部品数
            int pCount = 0;
            // With "PCount" present, exactly that many pipes are read under the prefixes "P.0",
            // "P.1", and so on. Without it, pipes becomes null.
            if (reader.ReadInt32("PCount", ref pCount))
            {
                pipes = new List<PartsSubSetPipe>();
                for (int p = 0; p < pCount; p++)
                {
                    PartsSubSetPipe wkPrtPipe = new PartsSubSetPipe(this);
                    wkPrtPipe.Read(reader, "P." + p);
                    pipes.Add(wkPrtPipe);
                }
            }
            else
            {
                pipes = null;
            }

            // 管配管部品が無い場合NGであるが、継手配管部品が読み込まれた場合は、旧バージョンよりＯｋ
            // ただし、継手と混合する場合は、読み込みがＮＧとなる
            if (pipes == null || pipes.Count == 0)
            {
                // A subset with no pipes is still accepted. It is only reported through the debug
                // message when debug mode is on.
                if (ValleLia.Application.Debug)
                {
                    ValleLia.Application.Message.Debug("管材のない材料サブセットが読み込まれました");
                }
            }

            // 継手配管部品数
            int jCount = 0;
            // Joints are read the same way under "J.0", "J.1", and so on, driven by "JCount".
            if (reader.ReadInt32("JCount", ref jCount))
            {
                joints = new List<PartsSubSetJoint>();
                for (int p = 0; p < jCount; p++)
                {
                    PartsSubSetJoint wkPrtJoint = new PartsSubSetJoint(this);
                    wkPrtJoint.Read(reader, "J." + p);
                    joints.Add(wkPrtJoint);
                }
            }
            else
            {
                joints = null;
            }

            // An empty joint list is stored as null, so after Read, joints is either null or
            // non-empty. The search helpers above rely on this with their null-and-count checks.
            if (joints == null || joints.Count == 0)
            {
                joints = null;
                // Electric subsets skip the debug report because they need no joints.
                if (!IsElectric()) // 電気配管の場合は継手が必要ないため
                {
                    // 管材のみのサブセットがけっこう多かった
                    if (ValleLia.Application.Debug)
                    {
                        ValleLia.Application.Message.Debug("継手のない材料サブセットが読み込まれました");
                    }
                }
            }

            // オプションの読み出し
            bool optionOn = false;
            // Without a true "Option" flag, option is set to null rather than kept from before.
            reader.ReadBoolean("Option", ref optionOn);
            if (optionOn)
            {
                SettingsProvider wkOption = new SettingsProvider();
                option = wkOption;
                wkOption.Read(reader, "Option.");
            }
            else
            {
                option = null;
            }
            // The comment is read last, matching the order in which Write saves it.
            reader.ReadString("Comment", ref comment);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ファイルに書き出す
        /// </summary>
        /// <param name="writer">書き込み用クラス</param>
        public override void Write(DictionaryWriter writer)
        {
            // 継承されたプロパティの書き込み処理
            base.Write(writer);

            // このクラスのメンバ変数を書き込む処理
            writer.WriteString("Name", name);

            // 管配管部品数
            if (pipes != null)
            {
                // "PCount" is written whenever pipes is non-null, even when it is 0, so Read
                // rebuilds an empty list rather than null.
                writer.WriteInt32("PCount", pipes.Count);
                for (int p = 0; p < pipes.Count; p++)
                {
                    if (pipes[p] != null)
                    {
                        pipes[p].Write(writer, "P." + p);
                    }
                }
            }

            // 継手配管部品数
            if (joints != null && joints.Count > 0)
            {
                // "JCount" is written only for a non-empty list, which matches Read storing an
                // empty joint list as null.
                writer.WriteInt32("JCount", joints.Count);
                for (int p = 0; p < joints.Count; p++)
                {
                    if (joints[p] != null)
                    {
                        joints[p].Write(writer, "J." + p);
                    }
                }
            }

            // オプションの書込み
            if (option != null)
            {
                // The "Option" flag tells Read whether to create a SettingsProvider and read it
                // under the "Option." prefix.
                writer.WriteBoolean("Option", true);
                option.Write(writer, "Option.");
            }
            else
            {
                writer.WriteBoolean("Option", false);
            }

            // The comment is written last, after the option block.
            writer.WriteString("Comment", comment);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメータ値を文字列で取得する
        /// </summary>
        /// <param name="name">パラメータ名(\"ParameterList\"を指定した場合はパラメータのリストを返す。)</param>
        /// <param name="value">パラメータの値</param>
        /// <returns>取得結果</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // The base class answers first; this class adds only "Name".
            if (base.GetParameter(name, ref value)) return (true);

            bool ret = false;
            switch (name)
            {
                case "Name":
                    value = Name;
                    ret = true;
                    break;
            }

            return (ret);
        }

        /// <summary>
        /// パラメータに値を設定する
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">パラメータの値</param>
        /// <returns>設定結果</returns>
        public override bool SetParameter(string name, string value)
        {
            // Only the base class can set anything; every other name returns false.
            if (base.SetParameter(name, value)) return (true);

            bool ret = false;

            GC.KeepAlive(this);
            return (ret);
        }

        /// <summary>
        /// プロパティ一覧を取得する
        /// </summary>
        /// <param name="arg">コールバック引数</param>
        /// <returns>プロパティ一覧</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // The property list is exactly the base class's list.
            StringCollection ids = base.GetPropertyIDs(arg);

            GC.KeepAlive(this);
            return (ids);
        }

        /// <summary>
        /// プロパティの状態を取得する
        /// </summary>
        /// <param name="propertyID">プロパティID</param>
        /// <returns>プロパティの状態</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // The state comes straight from the base class.
            return (base.GetPropertyState(propertyID));
        }

        /// <summary>
        ///  全ての部品情報を指定した言語の部品に変換する
        /// </summary>
        /// <param name="language">言語設定</param>
        public override void ConvertParts(SpotPartsTreeLanguage language)
        {
            // Backup is called before any child is converted, then each pipe and each joint
            // converts itself to the language.
            Backup();
            if (Pipes != null)
            {
                foreach (PartsSubSetPipe wrkPrtPipe in Pipes)
                {
                    wrkPrtPipe.ConvertParts(language);
                }
            }
            if (Joints != null)
            {
                foreach (PartsSubSetJoint wrkPrtJoint in Joints)
                {
                    wrkPrtJoint.ConvertParts(language);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ファイル内に格納された部品を置き換える
        /// </summary>
        /// <param name="infos">パスのコンバート設定情報</param>
        public override void ConvertParts(PathConvertInfos infos)
        {
            // Unlike the language overload, this path conversion calls no Backup before changing
            // the children.
            if (Pipes != null)
            {
                foreach (PartsSubSetPipe wrkPrtPipe in Pipes)
                {
                    wrkPrtPipe.ConvertParts(infos);
                }
            }
            if (Joints != null)
            {
                foreach (PartsSubSetJoint wrkPrtJoint in Joints)
                {
                    wrkPrtJoint.ConvertParts(infos);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// このオブジェクトを指定したオブジェクトと比較する
        /// </summary>
        /// <param name="obj">比較検査をされる対象のオブジェクト</param>
        /// <Returns>比較した結果が等価なら０ ０以上ならobjの方がソート順序が後ろ </Returns>
        public virtual int CompareTo(Object obj)
        {
            // The exact type must be PartsSubSet, so a subclass instance gets -1. Two subsets are
            // ordered by Name using string.CompareTo, which is culture-sensitive.
            if (obj.GetType() == typeof(PartsSubSet))
            {
                PartsSubSet wkPrtSubSet = obj as PartsSubSet;
                int reInt = Name.CompareTo(wkPrtSubSet.Name);
                GC.KeepAlive(this);
                return (reInt);
            }
            GC.KeepAlive(this);
            return (-1);
        }

        /// <summary>
        /// このオブジェクトと指定したオブジェクトの等価性をチェックする
        /// </summary>
        /// <param name="objA">等価性チェック対象オブジェクト１</param>
        /// <param name="objB">等価性チェック対象オブジェクト２</param>
        /// <returns>True チェック結果が等しい False チェック結果が異なる</returns>
        public static new bool Equals(System.Object objA, System.Object objB)
        {
            // Two nulls are equal, and exactly one null is unequal.
            if (objA == null)
            {
                return (objB == null); // どちらもnullだったらTrue、違うならFalse
            }

            if (objB == null) // ２つ目がnullだったらFalse
            {
                return (false);
            }

            // The same instance is equal without any field comparison.
            if (System.Object.ReferenceEquals(objA, objB))   // 同一オブジェクトだったらTrue
            {
                return (true);
            }

            PartsSubSet partsSubSet1 = objA as PartsSubSet;
            if (partsSubSet1 != null)
            {
                // Only objA's instance Equals decides the result, so a non-PartsSubSet objA is
                // never equal to anything but itself.
                return partsSubSet1.Equals(objB); // 等価性は一本目のオブジェクトで考える
            }

            return (false);
        }

        /// <summary>
        /// このオブジェクトと指定したオブジェクトの等価性をチェックする
        /// </summary>
        /// <param name="obj">検査をされる対象のオブジェクト</param>
        /// <Returns>True チェック結果が等しい False チェック結果が異なる</Returns> 
        public override bool Equals(System.Object obj)
        {
            // Equality fails fast in this order: Name, pipe count, joint count, Option via
            // SettingsProvider.Equal, then each pipe and joint in the same position. Reordered
            // children therefore compare unequal, and the comment is never compared.
            PartsSubSet partsSubSet = obj as PartsSubSet;
            if (partsSubSet == null)
            {
                return (false);
            }

            if (Name != partsSubSet.Name)
            {
                GC.KeepAlive(this);
                return (false);
            }

            if (Pipes.Count != partsSubSet.Pipes.Count)
            {
                GC.KeepAlive(this);
                return (false);
            }

            if (Joints.Count != partsSubSet.Joints.Count)
            {
                GC.KeepAlive(this);
                return (false);
            }

            if (!SettingsProvider.Equal(Option, partsSubSet.Option))
            {
                GC.KeepAlive(this);
                return (false);
            }

            // Pipes are compared by position, so two subsets with the same pipes in a different
            // order are not equal.
            for (int c = 0; c < Pipes.Count; c++)
            {
                if (!Pipes[c].Equals(partsSubSet.Pipes[c]))
                {
                    return (false);
                }
            }

            // Joints are compared by position in the same way.
            for (int c = 0; c < Joints.Count; c++)
            {
                if (!Joints[c].Equals(partsSubSet.Joints[c]))
                {
                    GC.KeepAlive(this);
                    return (false);
                }
            }

            // All checks passed.
            return (true);
        }

        #endregion
    }
}
