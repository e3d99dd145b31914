/*
 * Builds the drawing primitives for a pipe or duct joint and supplies the joint's data for the CEQ
 * export and for the IFC shape key. GetPrimitives chooses between a symbol (single-line) path and
 * a full-shape path, and passes a container node by reference so that node lookups done once can
 * be reused. The CEQ members pick a record layout from the port count implied by the "形状タイプ"
 * property, order the connected nodes, and write one point per connection. UnOutPutCEQParts can
 * stop a pipe joint from producing any record.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Joint : FacilityEntity, IDordeNoExport, IYFabricateListUpForValveJoint
    {
        /// <summary>
        /// Returns "question" primitives when the parts ID asks for them, or when no parts item
        /// with parts or property data exists. Otherwise it takes the symbol path when
        /// canSingleDepiction holds and the full-shape path when it does not. Both paths end with
        /// T16 hatching and the origin cross-mark primitives. thisNode may arrive null; it is
        /// resolved lazily and handed back to the caller.
        /// </summary>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode)
        {
            // Set by GetMarkPoint through its ref argument; when true, the mark interpolation and
            // notch offsets below are skipped and the interpolater stays at 1.0.
            bool MarkUnnecessary = false;
            ValleLia.Primitives.Primitives primitives;
            PartsItem partsItem = GetPartsItem();
            // Checked before the parts item is examined, so a question-display parts ID wins even
            // when a valid parts item exists.
            if (PartsID.IsQuestionDispPartsID())
            {
                GC.KeepAlive(this);
                return GetQuestionPrimitives(drawingSurface);
            }
            if (partsItem != null)
            {
                // A parts item counts as usable only if it has parts or non-empty property data;
                // otherwise control drops to the question primitives at the end.
                if (partsItem.Parts.Count != 0 || !partsItem.IsEmptyPropertyDatas())
                {
                    Container container = null;
                    PartsAlignmentInfo partsAlignmentInfo = PartsAlignmentInfo;
                    bool JointIsUnvisibleMark = false;
                    if (canSingleDepiction(drawingSurface))
                    {
                        // A joint hidden in this viewport still yields a dummy point, so the
                        // entity keeps a position without a visible symbol.
                        if (get_SingleHide(drawingSurface.ViewportID))
                        {
                            GC.KeepAlive(this);
                            return GetPrimitivesDummyPoint();
                        }
                        // From here on partsItem holds the symbol parts item rather than the
                        // full-shape one, and the rest of the symbol path draws from it.
                        partsItem = GetSymbolPartsItem();
                        if (partsItem == null)
                        {
                            // With no symbol item, a spiral S-curve gets its own single-line
                            // drawing; other joints fall through to the container or cube-cross
                            // handling.
                            if (PartsID != null && PartsID.IsSpiralScurve())
                            {
                                GC.KeepAlive(this);
                                return GetSpiralScerveSinglePrimitives(drawingSurface);
                            }
                            //(加工データ作成で渡された場合の対処　OR継手リストをクリックして登録された場合の対処）
                            bool isJunction = IsEqualsPartsData("形状タイプ", "J") || IsEqualsPartsData("動作タイプ", "Junction");
                            // A joint inside a container that is not a junction by either the
                            // "形状タイプ" or the "動作タイプ" property draws no symbol of its own. It
                            // returns null for an "S(S)" movement shape and a dummy point
                            // otherwise.
                            if ((ContainerID != 0) && !isJunction)
                            {
                                // The node is fetched only when the caller did not supply one;
                                // when lookup fails a dummy point is returned instead of
                                // dereferencing null.
                                if (thisNode == null)
                                {
                                    thisNode = GetContainerNode();
                                    if (thisNode == null)
                                    {
                                        return GetPrimitivesDummyPoint();
                                    }
                                }
                                if (thisNode.Movement.ShapeType == "S(S)")
                                {
                                    GC.KeepAlive(this);
                                    return null;
                                }
                                return GetPrimitivesDummyPoint();
                            }


                            // The original parts item is fetched again because partsItem was
                            // replaced by the null symbol item above.
                            PartsItem prtsItm = GetPartsItem();
                            if (prtsItm == null)
                            {
                                return null;
                            }
                            ValleLia.Primitives.Primitives prims = prtsItm.GetPrimitives(partsAlignmentInfo, ValueParameter, drawingSurface);


                            // The full-shape primitives are wrapped by GetCubeCross for the
                            // single-line view when no symbol exists.
                            return GetCubeCross(prims, drawingSurface);
                        }
                        container = null;
                        // GetMarkPoint can fill container and thisNode through ref, so the later
                        // lookups of those values reuse its result.
                        Point point = GetMarkPoint(drawingSurface, ref container, ref thisNode, ref MarkUnnecessary);
                        partsAlignmentInfo.Point = point; //一般部品、スパイダーORパーツDBに登録されたマーク原点に設定される
                        double interpolater = 1.0;
                        Point point2 = new Point(0.0, 0.0, 0.0);
                        // When a mark is needed, the point is refined in three steps: interpolate
                        // the mark, correct it for a notch, then add the vertical offset vector.
                        // That order matters because each step starts from the previous step's
                        // point.
                        if (!MarkUnnecessary)
                        {
                            interpolater = GetMarkInterpolater(drawingSurface, ref container, ref thisNode);
                            point = GetNochMarkPoint(drawingSurface, container, thisNode, partsAlignmentInfo.Point, interpolater);
                            partsAlignmentInfo.Point = point;  //ノッチの場合は補正した座標系
                            // A mark too small or too large at this interpolated scale is replaced
                            // by a dummy point at the corrected position.
                            if (IsHideMarkScale(drawingSurface, interpolater))
                            {
                                return GetPrimitivesDummyPoint(partsAlignmentInfo.Point);
                            }
                            //ノッチ回転時の補正量
                            point2 = GetVerticalSymbolOffsetVector(drawingSurface, container, thisNode, interpolater);
                            // A non-empty offset flags the mark so that
                            // CorrectSymbolByVerticalPipe is skipped later, which keeps the
                            // position from being corrected twice.
                            if (!point2.IsEmpty())
                            {
                                JointIsUnvisibleMark = true;
                            }
                            partsAlignmentInfo.Point += point2;
                        }
                        // The screen Z axis is mapped back into model space through the inverse
                        // transform, and the free-joint elbow test is made against that direction.
                        Matrix drawingSurfaceInv = drawingSurface.TransformReverseMatrix;
                        Point zvec = Point.ZVector * drawingSurfaceInv;
                        bool isFreeJointElbow = IsFleeJointElbow(zvec);
                        string part3JointType = PartsShapeType;
                        // Defaults to port 2. It is replaced only for a "T…" joint whose second
                        // neighbour is a C-type joint, and isTypeD is set only when the port found
                        // there is 1 or 2.
                        short preChainedItemNO = 2;
                        bool isTypeD = false;
                        if (part3JointType != null && part3JointType.StartsWith("T"))
                        {
                            if (thisNode == null)
                            {
                                thisNode = GetContainerNode(ref container);
                            }
                            var nodes = Container.GetJointwithCleanoutNodes(thisNode, Database); //製品記号C(掃除口付きエルボ）の部品を2管の平面板で取得
                            // Needs at least two nodes because nodes[1] is read; the port number
                            // of nodes[0] on this node becomes the barb that is moved to "Barb2_"
                            // later.
                            if (nodes != null && nodes.Count > 1 && nodes[1].IsJointC())
                            {
                                preChainedItemNO = (short)thisNode.GetPortNo(nodes[0]);
                                if (preChainedItemNO == 1 || preChainedItemNO == 2)
                                {
                                    isTypeD = true;
                                }
                            }
                        }
                        // C:掃除口付きエルボ
                        if (part3JointType != null && part3JointType.StartsWith("C"))
                        {
                            // "C…" and "L-45…" joints both run the zero-length cleanout check.
                            // Here a match returns only a dummy point, because the
                            // elbow-with-cleanout symbol is drawn elsewhere.
                            if (thisNode == null)
                            {
                                thisNode = GetContainerNode(ref container);
                            }
                            bool isVerticalSide = false;
                            bool italF = Container.IsCToL45OfZeroLength(thisNode, Database, ref isVerticalSide); //掃除口付45ﾟエルボから掃除管が出ているか
                            if (italF)
                            {
                                // The symbol path is reused with its item ID swapped for the fixed
                                // cleanout-elbow item name, so the lookup stays in the same parts
                                // folder.
                                PartsID nextPartsID = new PartsID(GetSymbolPartsPath());
                                if (!nextPartsID.IsEmpty() && !nextPartsID.IsEmptyItemID())
                                {
                                    nextPartsID.ItemID = "掃除口付45ﾟエルボ";// 掃除口付45ﾟエルボ名
                                    PartsItem partsItem2 = GetPartsItem(nextPartsID.FullID); //掃除管なしの掃除付きエルボの平面図をDBから取得
                                    if (partsItem2 != null && partsItem2.Parts.Count > 0)
                                    {
                                        ValleLia.Primitives.Primitives prim = new ValleLia.Primitives.Primitives();
                                        prim.Add("point", GetDummyPointPrimitive(partsAlignmentInfo.Point));
                                        GC.KeepAlive(this);
                                        return prim;
                                    }
                                }
                            }
                        }

                        //'掃除管付45ﾟｴﾙﾎﾞ'の平面図が出ないように,独自の平面図を生成
                        string sProcessType = PartsShapeType;
                        // For a 45° elbow that meets the same zero-length cleanout condition, the
                        // symbol is swapped for the cleanout-elbow item instead of being
                        // suppressed.
                        if (sProcessType != null && sProcessType.StartsWith("L-45"))
                        {
                            if (thisNode == null)
                            {
                                thisNode = GetContainerNode(ref container);
                            }
                            bool isVerticalSide = false;
                            bool italF = Container.IsCToL45OfZeroLength(thisNode, Database, ref isVerticalSide);
                            if (italF)
                            {
                                PartsID nextPartsID = new PartsID(GetSymbolPartsPath());
                                if (!nextPartsID.IsEmpty() && !nextPartsID.IsEmptyItemID())
                                {
                                    nextPartsID.ItemID = "掃除口付45ﾟエルボ";// 掃除口付45ﾟエルボ名
                                    PartsItem partsItem2 = GetPartsItem(nextPartsID.FullID);
                                    if ((partsItem2 != null) && partsItem2.Parts.Count > 0)
                                    {
                                        // The 45° elbow is drawn with the cleanout-elbow symbol
                                        // and never as a free-joint elbow, because isFreeJointElbow is
                                        // cleared.
                                        partsItem = partsItem2;
                                        isFreeJointElbow = false;
                                        if (isVerticalSide)
                                        {
                                            // On the vertical side the symbol direction becomes
                                            // the negated bisector of Vector and YVector. For
                                            // example Vector (1,0,0) and YVector (0,1,0) average
                                            // to (0.5,0.5,0), which normalises to about
                                            // (0.707,0.707,0) and is then negated; the normal is
                                            // flipped as well.
                                            Point dirZDestination = (partsAlignmentInfo.Vector + partsAlignmentInfo.YVector) * 0.5; //ベクトル方向指示線相当
                                            Point dirZ = -dirZDestination.UnitVector();
                                            partsAlignmentInfo.Vector = dirZ;

                                            Point dirYOld = -partsAlignmentInfo.Normal; //法線方向指示線
                                            partsAlignmentInfo.Normal = dirYOld;
                                        }
                                    }
                                }
                            }
                        }

                        // The barb threshold compares against a percentage. A single scale of 0.5
                        // with interpolater 1.0 gives 50, and IsDeleteBarb decides from that
                        // number whether the straight barb parts are dropped.
                        double barbScalePercent = (get_SingleScale(drawingSurface.ViewportID) * interpolater) * 100.0;
                        bool deleteBarbStraightPart = SingleLineSetting.IsDeleteBarb(barbScalePercent);
                        // Default flange length is twice the interpolater (2.0 at interpolater
                        // 1.0); it is replaced only if GetSingleLength finds a flange length.
                        double xLenght = interpolater * 2.0;
                        double interpolaterInv = 1.0 / drawingSurface.TransformScale;
                        // The mark scale is divided by the surface scale so the symbol keeps its
                        // on-screen size. A mark scale of 1, surface scale of 2 and interpolater
                        // of 1 give 0.5.
                        partsAlignmentInfo.Scale = GetMarkScale(drawingSurface) * interpolaterInv * interpolater;

                        // Free-joint elbows are generated procedurally from the "拡張単線距離②" length,
                        // while all other joints draw the symbol parts item with the adjusted
                        // alignment.
                        if (isFreeJointElbow)
                        {
                            bool isSewage = (GetSymbolScaleKey() == "汚水") ? true : false; //汚水(絞り弁)
                            bool isDuct = IsDuct(); //ダクトであれば破線に
                            double length = StringConvert.ToDouble(partsItem.GetPropertyValue("拡張単線距離②"));

                            //フリージョイントの単線表記用
                            primitives = GetFreeJointElbowSinglePrimitives(drawingSurface, length, isSewage, isDuct, deleteBarbStraightPart, interpolater);
                            // Procedural primitives are not built from partsAlignmentInfo, so the
                            // notch offset already added there is applied here by moving them.
                            if (!point2.IsEmpty()) //ノッチ回転時はﾊﾟｰﾂ原点をノッチにあわせて移動
                            {
                                primitives.Move(point2);
                            }
                        }
                        else
                        {
                            primitives = partsItem.GetPrimitives(partsAlignmentInfo, ValueParameter, drawingSurface);
                        }
                        if (primitives != null)
                        {
                            // solidAll forces every primitive to a solid pen. singleReducerAll forces
                            // only polylines to a solid pen.
                            bool solidAll = false;
                            bool singleReducerAll = false; //C工事仕様(掃除管なし)の破線を黒に
                                                           //記号を取得
                            string jointSymbol = GetPropertyValue("記号");
                            //フリージョイントまたは
                            //継手バーブを実線のみにする
                            if (SingleLineSetting.UseSolidLineJointBarb)
                            {
                                // The branches are tried in order and only the first match sets
                                // the pen flags. With UseSolidLineJointBarb off, both flags stay
                                // false and pen patterns are left untouched.
                                if (IsPurposeJointMarkSewage())
                                {
                                    //汚水記号の場合、継手線を実線で表記
                                    solidAll = true;
                                }
                                //ダクト配管用のイメージ＆継手記号がレジューサではなかった場合
                                else if (IsDuct() && jointSymbol != "レジューサ")
                                {
                                    solidAll = false;
                                }
                                //継手記号がレジューサだった場合
                                else if (!string.IsNullOrEmpty(jointSymbol) && jointSymbol == "レジューサ")
                                {
                                    // For a reducer symbol, polylines are always forced solid.
                                    // Reducer single types 2, 3 and 4 leave the other primitives
                                    // alone; any other type makes them solid too, unless barbs are
                                    // hidden at this scale or their straight parts are being
                                    // deleted.
                                    singleReducerAll = true;
                                    switch (SingleLineSetting.ReducerSingleType)
                                    {
                                        case 2:
                                        case 3:
                                        case 4:
                                            solidAll = false;
                                            break;

                                        default:
                                            //Jointの被覆を消去
                                            if (!IsHideBarb(drawingSurface.TransformScale) && !deleteBarbStraightPart)
                                            {
                                                solidAll = true;
                                            }
                                            break;
                                    }
                                }
                                //ダクト配管用のイメージではない場合 かつ ダクト被覆を消去
                                else if (!IsHideBarb(drawingSurface.TransformScale))
                                {
                                    // Barbs are made solid only when their straight parts are
                                    // kept, so a deleted barb never changes pen state.
                                    solidAll = !deleteBarbStraightPart;
                                }
                            }

                            // Flange display also needs chained items, because the flange barb
                            // numbers come from them.
                            bool flangeDisp = IsSingleFlangeDisplay() && ChainedItems != null;  //フランジ単線表記
                            List<short> listTubeEdgeMark = null;        //単線表記の端末マーク

                            //単線表記のフランジ表記の条件がTrueの場合
                            if (flangeDisp && ChainedItems != null)
                            {
                                xLenght = GetSingleLength(xLenght, drawingSurface); //フランジの長さ取得、取得できなかった場合は上記で取得済みの値が入る
                                listTubeEdgeMark = ChainedItems.GetNumbers_forFlangeConnectType();
                                // Without any flange-connected port numbers, flange display is
                                // turned off, so the barbs go through the normal keep, move or
                                // delete rules.
                                if (listTubeEdgeMark == null || listTubeEdgeMark.Count == 0)
                                {
                                    flangeDisp = false;
                                }
                            }

                            // Primitives are copied into a new collection so that barbs can be
                            // renamed or dropped by key while the source collection is enumerated.
                            ValleLia.Primitives.Primitives priResult = new ValleLia.Primitives.Primitives();
                            // needPoint stays true only when every key that is added without a
                            // "Barb2_" rename starts with "Pipe_". Renamed or dropped barbs leave
                            // it unchanged, and keys of five characters or fewer always clear it.
                            bool needPoint = true; //位置を表すダミープリミティブが無条件で必要かのフラグ
                            foreach (string Key in primitives.Keys)
                            {
                                string keyName = Key;
                                Primitive prim = primitives[Key];
                                //フリージョイントまたは継手バーブを実線にした場合は、ポリラインを黒実線にする
                                if (solidAll || (singleReducerAll && prim.GetType() == typeof(Polyline)))
                                {
                                    prim.SetPenPattern(1);
                                }
                                // Only keys longer than five characters are inspected by prefix.
                                // "Barb_3" gives "Barb_", while a five-character key such as
                                // "Barb_" itself is added unchanged.
                                if (keyName.Length > 5)
                                {
                                    string keyStr = keyName.Substring(0, 5);
                                    //異径継手で、フランジ表記がOFFまたは主管の端末マークに含まれていない場合はバーブをSecond（Base）のバーブに配置
                                    if (!flangeDisp && keyStr.Equals("Barb_") && !(keyName.StartsWith("Barb_UpDn")) && isTypeD && GetBarbChainedItemNo(keyName) == preChainedItemNO)
                                    {
                                        // For a D-type tee without flange display, the barb on
                                        // port preChainedItemNO is re-keyed, for example "Barb_2"
                                        // becomes "Barb2_2", and is added without further checks.
                                        Primitive changePri = primitives[keyName];
                                        string subStr = keyName.Replace("Barb_", "Barb2_");
                                        priResult.Add(subStr, changePri);
                                        continue;
                                    }

                                    //単線表記かつ、フランジ表記がONのとき、
                                    if (flangeDisp)
                                    {
                                        // Only barbs whose port number is in the flange list get
                                        // their line replaced by a flange of length xLenght; other
                                        // keys pass through unchanged.
                                        short barbItemNo = GetBarbChainedItemNo(keyName);
                                        if (listTubeEdgeMark.Contains(barbItemNo)) //フランジ化
                                        {
                                            ExchangeBarbLineToFlangeLength(prim, xLenght);
                                        }
                                    }
                                    //継手バーブの被覆を消去
                                    else if (deleteBarbStraightPart && keyStr.Equals("Barb_") && !(keyName.StartsWith("Barb_UpDn")))
                                    {
                                        // Straight barb parts are dropped when the scale deletes
                                        // them; "Barb_UpDn…" keys are always kept.
                                        continue;
                                    }
                                    priResult.Add(keyName, prim);
                                    //主管パイプが1件もない場合は、ダミーマーク書を出す。（ダミーマーク出力は一番最後に表記したい・・・SVGのz-indexはなし）
                                    if (keyStr.Equals("Pipe_") == false)
                                    {
                                        needPoint = false;
                                    }
                                }
                                else
                                {
                                    priResult.Add(keyName, prim);
                                    needPoint = false;
                                }
                            }

                            //垂直配管のシンボルの位置補正
                            if (!JointIsUnvisibleMark)
                            {
                                // The correction works on the source primitives, whose entries are
                                // the same objects just copied into priResult.
                                CorrectSymbolByVerticalPipe(primitives, drawingSurface, false);
                            }

                            // When only pipe primitives were produced, a dummy point at BasePoint
                            // is added last under the key "point" so the joint still has a
                            // locatable position.
                            if (needPoint)
                            {
                                Point partsPartsOriginPoint = BasePoint;
                                string keyCenter = "point";
                                priResult.Add(keyCenter, GetDummyPointPrimitive(partsPartsOriginPoint));
                            }
                            primitives = priResult;
                        }
                    }
                    else
                    {
                        // Full-shape path: mutation correction runs first, then solid painting,
                        // insulation, vertical arcs, shrimp-bend revision and centre lines, in
                        // that order.
                        primitives = partsItem.GetPrimitives(partsAlignmentInfo, ValueParameter, drawingSurface);
                        ReviceMutationPrimitives(primitives);
                        // When the joint is not painted on this surface, the fill of every solid
                        // primitive is zeroed but the primitive stays in the collection.
                        var NonePaint = IsNonePaintJoint(drawingSurface);
                        bool flagCube = false;
                        {
                            foreach (var key in primitives.Keys)
                            {
                                var p = primitives[key];
                                // flagCube records whether any solid primitive type exists; the
                                // insulation solids below are added only when none was found.
                                if (p.GetType() == typeof(Cube) || p.GetType() == typeof(CubeBend) || p.GetType() == typeof(CubeVarious) || p.GetType() == typeof(CubeLean) || p.GetType() == typeof(Cylinder) || p.GetType() == typeof(CylinderBend) || p.GetType() == typeof(CylinderSwell) || p.GetType() == typeof(CylinderVarious) || p.GetType() == typeof(CylinderPenne) || p.GetType() == typeof(CylinderLean) || p.GetType() == typeof(CubeCylinder) || p.GetType() == typeof(PolyfaceSolid) || p.GetType() == typeof(EllipticCylinder) || p.GetType() == typeof(RegularPolygon) || p.GetType() == typeof(CylinderBarrel) || p.GetType() == typeof(Lens) || p.GetType() == typeof(RegularPrism) || p.GetType() == typeof(EllipsoidHalf))
                                {
                                    if (NonePaint)
                                    {
                                        p.Paint = 0;
                                    }
                                    flagCube = true;
                                }
                            }
                        }
                        if (!flagCube && InsulationThickness > 0 && IsInsulationDisp(drawingSurface))
                        {
                            {
                                // Insulation is taken from a separate solid-only view mask. Each
                                // primitive is marked NoneShowPart, and only solid types are
                                // merged in under their own keys.
                                var pri = partsItem.GetPrimitives(partsAlignmentInfo, Part.ViewMaskFlags.VIEW_MASK_INSULATINON_SOLID, ValueParameter);
                                foreach (var key in pri.Keys)
                                {
                                    var P = pri[key];
                                    P.NoneShowPart = true;
                                    if (P.GetType() == typeof(Cube) || P.GetType() == typeof(CubeBend) || P.GetType() == typeof(CubeVarious) || P.GetType() == typeof(CubeLean) || P.GetType() == typeof(Cylinder) || P.GetType() == typeof(CylinderBend) || P.GetType() == typeof(CylinderSwell) || P.GetType() == typeof(CylinderVarious) || P.GetType() == typeof(CylinderPenne) || P.GetType() == typeof(CylinderLean) || P.GetType() == typeof(CubeCylinder) || P.GetType() == typeof(PolyfaceSolid) || P.GetType() == typeof(EllipticCylinder) || P.GetType() == typeof(RegularPolygon) || P.GetType() == typeof(CylinderBarrel) || P.GetType() == typeof(Lens) || P.GetType() == typeof(RegularPrism) || P.GetType() == typeof(EllipsoidHalf))
                                    {
                                        if (NonePaint)
                                        {
                                            //Indexを変えないように、NoneShowPart=trueでShowできないから塗りをへらす。
                                            P.Paint = 0;
                                        }
                                        primitives.Add(key, P);
                                    }
                                }
                            }
                        }
                        //垂直継手
                        if (Database.PipeCenterLine.AddVertical && (drawingSurface.Type != DrawingSurfaceType.Detail) && (drawingSurface.Type != DrawingSurfaceType.ImageOnly))
                        {
                            //形状タイプ
                            string part1JointType = PartsShapeType;
                            //子チップがそもそもなかったり、形状タイプがない場合は飛ばす
                            if ((ChainedItems != null) && ChainedItems.Count > 0 && !string.IsNullOrEmpty(part1JointType))
                            {
                                // Arcs are added only for "T…" and "B…" joints, and only on ports
                                // that are pipe-sized.
                                if (part1JointType.StartsWith("T") || part1JointType.StartsWith("B"))
                                {
                                    foreach (ChainedItem item in ChainedItems.Dictionary.Values)
                                    {
                                        if (item.Size.IsPipeType())
                                        {
                                            ChainedItem targetItem = null;
                                            if (part1JointType.StartsWith("B"))
                                            {
                                                // For "B…" joints only port 1 is used, and only when
                                                // it points up (Z near 1) after the surface
                                                // transform.
                                                if (item.No == 1)
                                                {
                                                    var matrix = drawingSurface.TransformMatrix;
                                                    Point point3 = item.Vector * matrix;

                                                    //XY平面投影面の上方向きソケットに限る
                                                    if (Calc.IsNearValue(point3.Z, 1))
                                                    {
                                                        targetItem = new ChainedItem();
                                                        targetItem.Copy(item);
                                                        // A copy is changed so that the stored chained item
                                                        // keeps its length and size. Its length is shortened
                                                        // by the parent route radius and its size is taken
                                                        // from port 2 when port 2 has one.
                                                        double parentLen = GetParentRouteRadius(targetItem.Length);
                                                        //上方ソケットへの立ち上がり配管接続部分を未処理とすることで、分岐下配管部からの下方延長配管のつなぎを無理矢理表現する
                                                        targetItem.Length = targetItem.Length - parentLen;
                                                        ChainedItem secondItem = get_ChainedItem(2);
                                                        if (secondItem != null && secondItem.Size != null)
                                                        {
                                                            targetItem.Size.Copy(secondItem.Size);
                                                        }
                                                    }
                                                }
                                            }
                                            else if (item.No > 2)
                                            {
                                                // For "T…" joints, ports numbered above 2 that point
                                                // down (Z near -1) get an arc from the original
                                                // chained item.
                                                var matrix = drawingSurface.TransformMatrix;
                                                Point point4 = item.Vector * matrix;

                                                //XY平面投影面の下方向きソケットに限る
                                                if (Calc.IsNearValue(point4.Z, -1))
                                                {
                                                    targetItem = item;
                                                }
                                            }
                                            if (targetItem != null)
                                            {
                                                Primitive priArc = GetDownArcPrimitive(targetItem);
                                                if (priArc != null)
                                                {
                                                    // The arc key carries the port number, for example
                                                    // "ChainedItemArc3", so arcs on different ports do
                                                    // not share a key.
                                                    primitives.Add("ChainedItemArc" + item.No.ToString(), priArc);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Spiral shrimp bends get an extra revision pass after the vertical arcs
                        // have been added.
                        if (PartsID.IsSpiralShrimpBend())
                        {
                            ReviseShrimpBendPrimitives(primitives, drawingSurface);
                        }
                        //接続口の位置を示す中心線を表示
                        GetCenterLinePrimitives(primitives, drawingSurface);
                    }
                    //プリミティブにT16専用のハッチング情報を設定
                    if (T16)
                    {
                        // T16 hatching applies to both paths; a "C" shape type gets cap hatching
                        // and all others get plain hatching on every primitive.
                        if (GetPropertyValue("形状タイプ") == "C")
                        {
                            foreach (var key in primitives.Keys)
                            {
                                SetT16HatchCap(primitives[key], drawingSurface);
                            }
                        }
                        else
                        {
                            foreach (var key in primitives.Keys)
                            {
                                SetT16Hatch(primitives[key]);
                            }
                        }
                    }
                    //パーツ原点が閾値を超えた時の原点マーク表示（×マーク）
                    System.Drawing.Color errColor = new System.Drawing.Color();
                    // The cross-mark primitives are built from a line with BasePoint at both ends,
                    // and all of them are appended to the result.
                    Point pointS = BasePoint;
                    Point pointE = BasePoint;
                    ValleLia.Math.Line line = new ValleLia.Math.Line(pointE, pointS);
                    ValleLia.Primitives.Primitives markPrims = GetCheckApertureCrossMarkPrimitives(drawingSurface, true, false, line, errColor, errColor);
                    foreach (string key in markPrims.Keys)
                    {
                        primitives.Add(key, markPrims[key]);
                    }

                    GC.KeepAlive(this);
                    return primitives;
                }
            }
            GC.KeepAlive(this);
            return GetQuestionPrimitives(drawingSurface);
        }
        /// <summary>
        /// Convenience overload; starts with no node so the full overload looks it up only if a
        /// branch needs it.
        /// </summary>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            ContainerNode thisNode = null;
            return GetPrimitives(drawingSurface, ref thisNode);
        }
        public override bool EnablePropertyDoubleSingle => true;
        public override bool EnablePropertySingleID => true;
        /// <summary>
        /// While the size is unfixed, a fixed placeholder label replaces the parts item name from
        /// the base class.
        /// </summary>
        public override string PartsItemName
        {
            get
            {
                if (UnfixedSize)
                {
                    return "[サイズ未定]";
                }
                return base.PartsItemName;
            }
        }
        /// <summary>
        /// Spiral S-curves always count as real-size single-line drawings; other joints defer to
        /// the base class.
        /// </summary>
        public override bool IsRealSizeSingle()
        {
            if (PartsID != null && PartsID.IsSpiralScurve())
            {
                GC.KeepAlive(this);
                return true;
            }
            return base.IsRealSizeSingle();
        }
        /// <summary>
        /// For a module, a "MutationLength" change that the base class marks as an unconditional
        /// remake is reduced to a size remake; every other flag passes through unchanged.
        /// </summary>
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            ContainerNode.WorkFlag workFlag = base.GetContainerNodeWorkFlag(name);
            if (workFlag == ContainerNode.WorkFlag.RemakeUnconditional)
            {
                if (IsModule && name == "MutationLength")
                {
                    GC.KeepAlive(this);
                    return ContainerNode.WorkFlag.RemakeSize;
                }
            }
            return workFlag;
        }
        /// <summary>
        /// Pipe is checked before duct, and inside each one the shape type picks the layout. An
        /// exact "C" gives 1 port, L/B/S give 2, T/Y give 3, X/Z give 4, and anything else uses the
        /// other format.
        /// </summary>
        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // A null base record stops the export of this entity before any shape type is read.
            string[] CEQData = GetCEQFormatBase(ceqFile);
            if (CEQData == null)
                return null;
            string jointType = GetPropertyValue("形状タイプ");
            if (IsPipe())
            {
                // When UnOutPutCEQParts returns true, the pipe branch is skipped entirely and the
                // method returns null.
                if (UnOutPutCEQParts(ceqFile) == false)
                {
                    // Poly-header entity types use their own format whatever their shape type is.
                    if (EntityType == "Facility.Joint.PolyHeaderParts" || EntityType == "Facility.Joint.PolyHeader")
                    {
                        GC.KeepAlive(this);
                        return GetCEQFormatPipePolyHeader(CEQData, ceqFile);
                    }
                    else
                    {
                        // Only an exact "C" is treated as one port here, so a longer type such as
                        // "C…" falls through to the prefix tests and ends in the other format
                        // unless it matches the product symbol below.
                        if (jointType == "C")
                        {
                            GC.KeepAlive(this);
                            return GetCEQFormatPipe1Port(CEQData, ceqFile);
                        }
                        else if (GetPropertyValue("製品記号") == "C(水抜き穴)")
                        {
                            GC.KeepAlive(this);
                            return GetCEQFormatPipe1Port(CEQData, ceqFile);
                        }

                        else if (jointType.StartsWith("L") || jointType.StartsWith("B") || jointType.StartsWith("S"))
                        {
                            GC.KeepAlive(this);
                            return GetCEQFormatPipe2Port(CEQData, ceqFile);
                        }
                        else if (jointType.StartsWith("T") || jointType.StartsWith("Y"))
                        {
                            GC.KeepAlive(this);
                            return GetCEQFormatPipe3Port(CEQData, ceqFile);
                        }
                        else if (jointType.StartsWith("X") || jointType.StartsWith("Z"))
                        {
                            GC.KeepAlive(this);
                            return GetCEQFormatPipe4Port(CEQData, ceqFile);
                        }
                        else
                        {
                            return GetCEQFormatPipeOther(CEQData, ceqFile);
                        }
                    }
                }
            }
            else if (IsDuct())
            {
                // Ducts use the same prefix table as pipes, but without the poly-header,
                // product-symbol and suppression checks.
                if (jointType == "C")
                {
                    GC.KeepAlive(this);
                    return GetCEQFormatDuct1Port(CEQData, ceqFile);
                }
                else if (jointType.StartsWith("L") || jointType.StartsWith("B") || jointType.StartsWith("S"))
                {
                    GC.KeepAlive(this);
                    return GetCEQFormatDuct2Port(CEQData, ceqFile);
                }
                else if (jointType.StartsWith("T") || jointType.StartsWith("Y"))
                {
                    GC.KeepAlive(this);
                    return GetCEQFormatDuct3Port(CEQData, ceqFile);
                }
                else if (jointType.StartsWith("X") || jointType.StartsWith("Z"))
                {
                    GC.KeepAlive(this);
                    return GetCEQFormatDuct4Port(CEQData, ceqFile);
                }
                else
                {
                    return GetCEQFormatDuctOther(CEQData, ceqFile);
                }
            }
            // Reached when the joint is neither pipe nor duct, or when a pipe joint is suppressed.
            return null;
        }
        /// <summary>
        /// Returns four nodes for ports 1 to 4, with ports 1 and 2 swapped when reverse is true.
        /// Indices 1 to 4 of the chains are read, so the chain array must hold at least five
        /// entries.
        /// </summary>
        public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
        {
            CEQExportChain[] chains = GetCEQNodeChains();
            if (nodeBefore != null)
            {
                string jointType = GetPropertyValue("形状タイプ"); //'S'と'S(水撃ち防止器）'があるため、多少有効。一般部品は'1001'
                // Reversal is considered only for two-port shape types whose ports 1 and 2 both
                // have a node, a chained item and a size.
                if (jointType.StartsWith("L") || jointType.StartsWith("B") || jointType.StartsWith("S"))
                {
                    ChainedItem item1 = chains[1].Item;
                    if (chains[1].Node != null && item1 != null)
                    {
                        Size size1 = item1.Size;
                        if (size1 != null)
                        {
                            ChainedItem item2 = chains[2].Item;
                            if (chains[2].Node != null && item2 != null && item2.Size != null)
                            {
                                double value1 = size1.Value1;
                                // Only equal Value1 sizes on both ends allow a swap. Reverse
                                // becomes true when the previous node is on port 1 and this is a
                                // parent call, or on port 2 and it is not. It is never set back to
                                // false.
                                if (value1 == chains[2].Item.Size.Value1)
                                {
                                    if (chains[1].Node.ID == nodeBefore.ID)
                                    {
                                        if (isParent)
                                        {
                                            reverse = true;
                                        }
                                    }
                                    else if (chains[2].Node.ID == nodeBefore.ID && !isParent)
                                    {
                                        reverse = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            ContainerNode[] nodes = new ContainerNode[4];
            if (reverse == false)
            {
                nodes[0] = chains[1].Node;
                nodes[1] = chains[2].Node;
            }
            else
            {
                nodes[0] = chains[2].Node;
                nodes[1] = chains[1].Node;
            }
            // Ports 3 and 4 never take part in the swap, so branch order is fixed.
            nodes[2] = chains[3].Node;
            nodes[3] = chains[4].Node;
            GC.KeepAlive(this);
            return nodes;
        }
        /// <summary>
        /// True for the same T/Y/X/Z prefixes that select the three- and four-port export formats.
        /// </summary>
        public override bool IsCEQJunction()
        {
            string jointType = GetPropertyValue("形状タイプ");
            if (jointType.StartsWith("T") ||
                jointType.StartsWith("Y") ||
                jointType.StartsWith("X") ||
                jointType.StartsWith("Z"))
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Writes "point,block number" for a connection that is recorded in this entity's export
        /// items, and "point,0" otherwise.
        /// </summary>
        public override string GetCEQFormatChains(CEQExportFile ceqFile, CEQExportChain chain)
        {
            string sResult;
            string[] ceqBeCode = GetCEQBeCode(ceqFile);

            ContainerNode node = chain.Node; //繋がる管を取得
            // A connection counts only if the node exists and its ID is among this entity's items
            // in the export file's entity info.
            if (node != null && ceqFile.EntityInfoDict[this.ExternalID].Items.ContainsKey(node.ID)) //実際に繋がる管がある場合
            {
                FacilityEntity chainedEntity = FindFacilityEntity(chain.Node.ID);
                Point partZero = chain.Item.Point; //繋がる管と同じ0部分のルートポントを処理済みとするので、ここではルートポイントが入る、
                                                   //継手側で0部分のルートポイントが被ることがないよう調整を行う
                if (!chain.UnionChip && chainedEntity != null && chainedEntity.ChainedItems != null)
                {
                    // Unless the chip is a union or the BE code is "B17", the point is moved to
                    // the connected entity's chained item that lies closest to this joint's port.
                    if (ceqBeCode[0] != "B17") //「レジューサー」の場合は除外
                    {
                        bool useOtherSide = false;
                        // The first non-null chip always becomes partZero; a later chip replaces
                        // it only when strictly closer. With the port at (0,0) and chips at (5,0)
                        // then (2,0), the result is (2,0), and on a tie the earlier chip stays.
                        foreach (ChainedItem otherChip in chainedEntity.ChainedItems.Dictionary.Values) //「さや管」の場合は形状が変わることには御注意を。
                        {
                            if (otherChip != null)
                            {
                                if (useOtherSide)
                                {
                                    double len = (chain.Item.Point).Distance(partZero);
                                    if (len <= (chain.Item.Point).Distance(otherChip.Point))
                                    {
                                        continue;
                                    }
                                }
                                useOtherSide = true;
                                partZero = otherChip.Point;
                            }
                        }
                    }
                }

                // The point uses the nearest chip found, while the block number comes from the
                // connected node ID.
                sResult = (GetCEQPoint(ceqFile, partZero) + ",") + ceqFile.GetItemBlockNo(this.ExternalID, chain.Node.ID);
            }
            else //実際に繋がる管がない場合（実際は「製品記号」で判断すべきだが）
            {
                // Unconnected ports are written at the joint's own port point with block number 0.
                sResult = GetCEQPoint(ceqFile, chain.Item.Point) + ",0";
            }
            GC.KeepAlive(this);
            return sResult;
        }
        /// <summary>
        /// Returns true as soon as any port from 1 to 19 has a "貫通" system value of "あり", or when a
        /// burring entity is exported with IFC property set version 2.1 or later.
        /// </summary>
        public override bool UnOutPutCEQParts(CEQExportFile ceqFile)
        {
            int index;
            string value = null;
            // With no chained items, the port checks and the burring check are both skipped and
            // the parts are output.
            if (ChainedItems == null)
                return false;
            foreach (ChainedItem chip in ChainedItems.Dictionary.Values)
            {
                short chainNo = chip.No;
                value = null;
                // Port numbers map to index port minus 1, and only indexes 0 to 18 of ChainNumbers
                // are read; other ports are ignored.
                index = chainNo - 1;
                if (0 <= index && index <= 18)
                {
                    if (GetPartsSystemData("貫通" + ChainNumbers[index], ref value))
                    {
                        if (value == "あり")
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }

            if (ceqFile.IFCPsetVersion >= 2.1)
            {
                if (EntityType == "Facility.Burring.Burring")
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Adds nothing to the base behaviour; parameters and the size flag are passed straight
        /// through.
        /// </summary>
        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {
            base.SetSpotPartsParameters(@params, isSetSize);
        }

        /// <summary>
        /// Builds a key of the form FullID, then one "|name+value" per parametric value, then
        /// "|[ReverseX]" plus the flag. Mutation joints and joints with no parts item return an
        /// empty string.
        /// </summary>
        public override string GetIfcShapeID()
        {
            if (IsMutationJoint()) //継手が可変長の場合
            {
                return "";
            }
            string result = "";
            PartsItem sourcePartsItem = GetPartsItem();
            if (sourcePartsItem != null)
            {
                result = PartsID.FullID;
                if (sourcePartsItem.IsParametric)
                {
                    string parmV = null;
                    // Each parametric key is joined to its value with no separator, and a value
                    // that cannot be found adds just the key.
                    foreach (string key in sourcePartsItem.ParametricValues.Keys)
                    {
                        parmV = null;
                        TryGetParametricValue(key, ref parmV);
                        result = result + "|" + key + parmV;
                    }
                }
                PartsAlignmentInfo sourcePartsAlignmentInfo = PartsAlignmentInfo;
                // ReverseX is always appended, so mirrored placements of the same part get
                // different keys.
                result = result + "|" + "[ReverseX]" + sourcePartsAlignmentInfo.ReverseX;
            }
            GC.KeepAlive(this);
            return result;
        }

    }
}
