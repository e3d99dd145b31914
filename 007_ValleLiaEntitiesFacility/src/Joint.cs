/*
 * Holds a pipe or duct fitting entity and the rules that place and reshape it. The static
 * CEQDuct_SetParameter takes an imported item and, by its code, sets the facility's node base
 * point and the directions of its connect points, then may set the "T16" duct parameter. The
 * instance methods read the "記号", "LooseFlangeThickness" and "LooseFlangeTubeThickness" properties
 * to tell fitting kinds apart. They also rebuild single-line display primitives and move chained
 * item 2 and the "Expansion_" and "Move_" primitives when a loose flange or a variable-length
 * chain changes. Many methods end with GC.KeepAlive(this) before they return.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 管・ダクト継手情報を保持するクラス
    /// </summary>
    [Serializable]
    public partial class Joint : FacilityEntity, IDordeNoExport, IYFabricateListUpForValveJoint
    {
        #region メンバー変数
        /// <summary>
        /// 一体化継手は、表示しない設定か否か。
        /// </summary>
        private bool nonAggregateOption;
        private string systematicNameValveJoint;
        private short systematicNumValveJoint;
        #endregion

        #region コンスト、デストラク
        /// <summary>
        /// Sets the two valve-joint fields to an empty name and -1 rather than leaving them at
        /// their type defaults, so a new joint starts with these explicit values.
        /// </summary>
        public Joint() : base()
        {
            systematicNameValveJoint = string.Empty;
            systematicNumValveJoint = -1;
        }
        #endregion

        #region 個別オブジェクトパラメーター設定
        /// <summary>
        /// Sets up the item's facility geometry from its codes: the node base point and the connect
        /// vectors, with connect 0 mostly facing against MajorVector. Returns true when a pattern
        /// matched and false otherwise, and an unmatched code leaves the facility untouched.
        /// Connect items are reached by fixed index, so each branch expects the facility to have at
        /// least as many connect items as it indexes (up to four for code 14).
        /// </summary>
        public static bool CEQDuct_SetParameter(CEQItem item)
        {
            CEQFacilityItem f;

            bool isPatern = false;
            CEQDuctItem duct = item.Duct;
            var belongFacility = item.Facility;
            // For codes "1101" and "1103", the node sits ahead of connect 0 along the major axis,
            // and connect 1 turns away from the axis by the "RA" angle, which defaults to 90 when
            // the shape data has no value.
            if (item.BECode == "1101" || item.BECode == "1103")
            {
                isPatern = true;

                Double la = duct.ShapeDatas.GetDouble("RA", 90.0);
                // The offset is MajorVector scaled by the "LA" shape value. For example, connect 0
                // at (0,0,0), a unit major vector along X and LA 200 give a node base point of
                // (200,0,0).
                Point vZ = belongFacility.MajorVector * duct.ShapeDatas.get_Double("LA");
                Point ptR = item.Facility.ConnectItems[0].Point + vZ;
                item.Facility.NodeBasePoint = ptR;
                Point vA2R = item.Facility.MajorVector * -1;
                item.Facility.ConnectItems[0].Vector = vA2R;
                f = item.Facility;
                f.ConnectItems[1].Vector = f.MajorVector;
                f = item.Facility;
                // Connect 1 first takes MajorVector and is then turned about NormalVector by la,
                // so the order of these two steps matters.
                f.ConnectItems[1].Vector.RotateV(f.NormalVector, la);
            }
            else if (item.BECode == "1201")
            {
                isPatern = true;
                CEQConnectItem[] connectItems = item.Facility.ConnectItems;
                // The node base point is the midpoint of connect 0 and connect 1. For example,
                // (0,0,0) and (100,0,0) give (50,0,0).
                Point ptInit = (connectItems[0].Point + connectItems[1].Point) / 2;
                item.Facility.NodeBasePoint = ptInit;
                Point vA2R = item.Facility.MajorVector * -1;
                item.Facility.ConnectItems[0].Vector = vA2R;
                f = item.Facility;
                f.ConnectItems[1].Vector = f.MajorVector;

                CEQConnectItem[] linkCon = item.Facility.ConnectItems;
                // The Valvavan value of the offset from connect 0 to connect 1 against MinorVector
                // is stored under "パラメータＸ" as the text of its absolute value, so -30 and 30 both
                // give "30".
                Double len = Point.Valvavan(linkCon[1].Point - linkCon[0].Point, item.Facility.MinorVector);
                String Name = "パラメータＸ";
                item.Duct.Parameters[Name] = System.Math.Abs(len).ToString();
            }
            else if (item.BECode == "1302")
            {
                isPatern = true;
                CEQConnectItem[] connectItems = item.Facility.ConnectItems;
                Point ptInit = (connectItems[0].Point + connectItems[1].Point) / 2;
                item.Facility.NodeBasePoint = ptInit;
                Point vA2R = item.Facility.MajorVector * -1;
                item.Facility.ConnectItems[0].Vector = vA2R;
                f = item.Facility;
                f.ConnectItems[1].Vector = f.MajorVector;
            }
            else if (item.BECodeL == 14)
            {
                isPatern = true;

                Point vA2R = item.Facility.MajorVector * -1;
                item.Facility.ConnectItems[0].Vector = vA2R;
                f = item.Facility;
                f.ConnectItems[1].Vector = f.MajorVector;
                f = item.Facility;
                f.ConnectItems[2].Vector = f.MajorVector;
                f = item.Facility;
                f.ConnectItems[3].Vector = f.MajorVector;

                Double Omega1 = duct.ShapeDatas.GetDouble("RB", 90.0);
                Double Omega2 = duct.ShapeDatas.GetDouble("RD", 90.0);
                f = item.Facility;
                f.ConnectItems[1].Vector.RotateV(f.NormalVector, (180.0 - Omega1));
                f = item.Facility;
                f.ConnectItems[3].Vector.RotateV(f.NormalVector, -(180.0 - Omega2));

                // The node base point is the start point of the crossing found between the main
                // axis through connect 0 and the line through connect 1 along its rotated vector.
                // It therefore depends on the rotation above having been done first.
                Point pt0 = belongFacility.ConnectItems[0].Point + belongFacility.MajorVector;
                Point pt2 = belongFacility.ConnectItems[1].Point + item.Facility.ConnectItems[1].Vector;
                ValleLia.Math.Line crossLineG00G20 = default(ValleLia.Math.Line);
                CEQConnectItem[] linkCon = belongFacility.ConnectItems;
                ValleLia.Math.Line.GetCrossPoint(linkCon[0].Point, pt0, linkCon[1].Point, pt2, ref crossLineG00G20);
                item.Facility.NodeBasePoint = crossLineG00G20.S;
            }
            else if (item.BECodeL == 15)
            {
                // For BECodeL 15, the small code picks the layout, and any small code other than 1
                // to 6 returns false without touching the duct parameters.
                int caseNum = item.BECodeS;
                switch (caseNum)
                {
                    case 1:
                    case 2:
                    case 6:
                        isPatern = true;
                        item.Facility.ConnectItems[0].Vector = item.Facility.MajorVector * -1;
                        item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;

                        Double Omega11 = duct.ShapeDatas.GetDouble("RB", 90.0);
                        // Cases 1, 2 and 6 turn connect 1 by 180 minus "RB", where an RB of 90
                        // gives a right-angle branch. Connect 2 stays along the major axis, and
                        // the node is found by the same line crossing used for code 14.
                        item.Facility.ConnectItems[1].Vector.RotateV(item.Facility.NormalVector, 180.0 - Omega11);
                        item.Facility.ConnectItems[2].Vector = item.Facility.MajorVector;

                        Point p0 = belongFacility.ConnectItems[0].Point + belongFacility.MajorVector;
                        Point p2 = belongFacility.ConnectItems[1].Point + item.Facility.ConnectItems[1].Vector;
                        ValleLia.Math.Line crossLine = default(ValleLia.Math.Line);
                        CEQConnectItem[] crossItems = belongFacility.ConnectItems;
                        ValleLia.Math.Line.GetCrossPoint(crossItems[0].Point, p0, crossItems[1].Point, p2, ref crossLine);
                        item.Facility.NodeBasePoint = crossLine.S;
                        break;
                    case 3:
                        isPatern = true;
                        item.Facility.ConnectItems[0].Vector = item.Facility.MajorVector * -1;
                        item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
                        // Case 3 turns connect 1 by +90 and connect 2 by -90 about the normal, so
                        // the two branches point to opposite sides.
                        item.Facility.ConnectItems[1].Vector.RotateV(item.Facility.NormalVector, 90.0);
                        item.Facility.ConnectItems[2].Vector = item.Facility.MajorVector;
                        item.Facility.ConnectItems[2].Vector.RotateV(item.Facility.NormalVector, -90.0);

                        Point p2B = belongFacility.ConnectItems[0].Point + belongFacility.MajorVector;
                        CEQConnectItem[] connecItems = belongFacility.ConnectItems;
                        // Here the node base point is the projection of connect 1's point onto the
                        // axis line through connect 0, not a crossing of two lines.
                        Point crossPt2 = ValleLia.Math.Line.Project(connecItems[0].Point, p2B, connecItems[1].Point);
                        item.Facility.NodeBasePoint = crossPt2;
                        break;
                    case 4:
                    case 5:
                        isPatern = true;
                        item.Facility.ConnectItems[0].Vector = item.Facility.MajorVector * -1;
                        item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
                        // Cases 4 and 5 turn connect 1 by 45. The node is the start of the
                        // crossing between the line through connect 0 along its vector and the
                        // line through connect 1 along its rotated vector.
                        item.Facility.ConnectItems[1].Vector.RotateV(item.Facility.NormalVector, 45.0);
                        item.Facility.ConnectItems[2].Vector = item.Facility.MajorVector;
                        CEQConnectItem conA = item.Facility.ConnectItems[0];
                        Point ptupA = conA.Point + conA.Vector;
                        ValleLia.Math.Line linepA = new ValleLia.Math.Line(item.Facility.ConnectItems[0].Point, ptupA);
                        CEQConnectItem conB = item.Facility.ConnectItems[1];
                        Point ptupB = conB.Point + conB.Vector;
                        ValleLia.Math.Line linepB = new ValleLia.Math.Line(item.Facility.ConnectItems[1].Point, ptupB);
                        ValleLia.Math.Line crossPlin = default(ValleLia.Math.Line);
                        linepA.GetCrossPoint(linepB, ref crossPlin);
                        item.Facility.NodeBasePoint = crossPlin.S;
                        break;
                    default:
                        // An unlisted small code leaves the method here, so the "T16" thickness
                        // check below is skipped as well.
                        return false;
                }
            }
            else if (item.BECodeL == 18)
            {
                int caseNum = item.BECodeS;
                switch (caseNum)
                {
                    case 2:
                        isPatern = true;
                        CEQConnectItem[] c20 = item.Facility.ConnectItems;
                        // BECodeL 18 case 2 puts the node at the midpoint of connects 0 and 1.
                        // Cases 3 and 4 put it on connect 0, and case 4 sets only connect 0's
                        // vector.
                        item.Facility.NodeBasePoint = (c20[0].Point + c20[1].Point) / 2;
                        Point vtQK = item.Facility.MajorVector * -1;
                        item.Facility.ConnectItems[0].Vector = vtQK;
                        item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
                        break;
                    case 3:
                        isPatern = true;
                        item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
                        Point vt = item.Facility.MajorVector * -1;
                        item.Facility.ConnectItems[0].Vector = vt;
                        item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
                        break;
                    case 4:
                        isPatern = true;
                        item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
                        Point vt2 = item.Facility.MajorVector * -1;
                        item.Facility.ConnectItems[0].Vector = vt2;
                        break;
                    default:
                        return false;
                }
            }
            else
            {
                // Any code matched by no branch returns isPatern, which is still false here,
                // before the thickness rule runs.
                return isPatern;
            }

            // "T16" is set to "true" only for Thickness2 from 1.5 (or near it) up to, but not
            // including, 5. For example, 1.5 and 4.9 set it, while 1.4 and 5.0 leave the parameter
            // as it was.
            if (item.Duct.Thickness2 > 1.5 || Calc.IsNearValue(item.Duct.Thickness2, 1.5))
            {
                if (item.Duct.Thickness2 < 5)
                {
                    duct.Parameters["T16"] = "true";
                }
            }
            return isPatern;
        }
        #endregion

        #region Properties
        /// <summary>
        /// 集計しない設定か否か。
        /// </summary>
        public override bool NonAggregateOption
        {
            get
            {
                // When the application's PolykanOption is off, the getter reports true whatever
                // the stored field holds. The field value only counts while that option is on.
                if (!ValleLia.Application.Info.PolykanOption)
                {
                    // GC.KeepAlive keeps this object reachable until this point, so it is not
                    // collected while the method is still using it.
                    GC.KeepAlive(this);
                    return true;
                }
                return nonAggregateOption;
            }
            set
            {
                // Backup is called only when the value actually changes, and before the new value
                // is stored. Setting the same value again does nothing.
                if (nonAggregateOption != value)
                {
                    Backup();
                    nonAggregateOption = value;
                }
            }
        }
        /// <summary>
        /// 継手が未設定であることを示す表示テキストを取得する。
        /// </summary>
        public string UnsetFittingText
        {
            get
            {
                // The text comes from the parts translation lookup for the key
                // "Facility.Joint.System", so its wording follows that lookup and not this code.
                return GetPartsIDLanguageTranslateText(@"Facility.Joint.System");
            }
        }
        #endregion

        #region パブリック・メソッド
        /// <summary>
        /// このエンティティがポリパイプ継手かを判断する。
        /// </summary>
        /// <returns></returns>
        public bool IsPolyPipe()
        {
            // A joint counts as a poly-pipe fitting only when it has a parts item, that item has a
            // parent folder, and the folder key list has at least three entries. A missing link at
            // any step gives false.
            Databases.PartsItem parts = GetPartsItem();
            if (parts != null)
            {
                Databases.PartsFolder parentFolder = parts.ParentFolder;
                if (parentFolder != null)
                {
                    List<String> keys = parentFolder.DefaultFolderKey;
                    if (keys != null && keys.Count >= 3)
                    {
                        // Only the third folder key entry is compared, and it must equal one of
                        // the two folder names exactly.
                        if (parts.ParentFolder.DefaultFolderKey[2] == "架橋ポリエチレン管用継手" || parts.ParentFolder.DefaultFolderKey[2] == "ポリブテン管用継手")
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                        return false;
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// このエンティティがレジューサかを判断する。
        /// </summary>
        /// <returns></returns>
        public bool IsSingleReducer()
        {
            // The fitting kind is read from the "記号" property and compared as exact text, so a
            // different spelling gives false.
            bool isTrue = (GetPropertyValue("記号") == "レジューサ");
            GC.KeepAlive(this);
            return isTrue;
        }
        /// <summary>
        /// このエンティティがソケットまたはユニオンかを判断する。
        /// </summary>
        /// <returns></returns>
        public bool IsSingleSocketOrUnion()
        {
            String propertyName = GetPropertyValue("記号");
            bool isTrue = (propertyName == "ソケット" || propertyName == "ユニオン");
            GC.KeepAlive(this);
            return isTrue;
        }
        /// <summary>
        /// このエンティティがフランジかを判断する。
        /// </summary>
        /// <returns></returns>
        public bool IsSingleFlange()
        {
            bool isTrue = (GetPropertyValue("記号") == "フランジ");
            GC.KeepAlive(this);
            return isTrue;
        }
        /// <summary>
        /// 単線タイプ表示では、フランジ表示線を描くかを判断する。
        /// </summary>
        public bool IsSingleFlangeDisplay()
        {
            // The flange line is drawn whenever the FlangeDisplay setting is on. With it off, it
            // is hidden only for a joint inside a container (ContainerID not 0) that is not a
            // design symbol.
            if (SingleLineSetting.FlangeDisplay)
            {
                return true;
            }
            if ((ContainerID != 0) && !IsDesignSymbol())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 単線タイプ表示では、ソケット表示線を描くかを判断する。
        /// </summary>
        public bool IsSingleSocketDisplay()
        {
            // The socket line is hidden only when the SocketDisplay setting is off and the joint
            // is not a design symbol. Either condition alone keeps it visible.
            if (!SingleLineSetting.SocketDisplay && !IsDesignSymbol())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 単線スパイラルスクリバー筒表示データを取得する。
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public Primitives.Primitives GetSpiralScerveSinglePrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            Primitives.Primitives primitives;

            // Chained items 1 and 2 must both exist, or no primitives are built and null is
            // returned.
            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
            {
                primitives = new Primitives.Primitives();

                Point Z = Point.ZVector;
                // The joint vector is transformed into view space first, so the parallel test
                // against the Z vector depends on the current drawing surface.
                Point vector = this.Vector * drawingSurface.TransformMatrix;
                bool parallel = false;
                if (vector.IsParallel(Z, ref parallel))
                {
                    // The mark size scales inversely with the surface scale. For example, a mark
                    // scale of 10 and a TransformScale of 2 give l = 10 × 0.4 = 4.
                    Double scale = 0.8 / drawingSurface.TransformScale;
                    Double l = this.GetMarkScale(drawingSurface) * scale;

                    Point pt1 = get_ChainedItem(1).Point;
                    Point pt2 = get_ChainedItem(2).Point;
                    // The ref flag from IsParallel chooses which end gets the open arc and which
                    // end gets the optional circle. The straight line then starts or ends shifted
                    // by l along YVector so that it meets the arc.
                    if (!parallel)
                    {
                        Point vyy = YVector;
                        Point vFW = Vector;
                        Primitives.Arc arcY2 = GetArc(pt1, vFW, vyy, l, 30, 300);
                        primitives.Add(@"Arc_1", arcY2);
                        if (get_ChainedItem(2).ConnectEnd)
                        {
                            Point vyy2 = YVector;
                            Point vFW2 = Vector;
                            Primitives.Circle cir = GetCircle(pt2, vFW2, vyy2, l);
                            primitives.Add(@"Pipe_2", cir);
                        }
                        // The endpoint pt2 is moved back by YVector × l before Line1 is added, so
                        // the line stops at the arc edge rather than at the chain point.
                        Point offset = YVector * l;
                        pt2 = get_ChainedItem(2).Point - offset;
                    }
                    else
                    {
                        if (get_ChainedItem(1).ConnectEnd)
                        {
                            Point vyy = YVector;
                            Point vFW = Vector;
                            Primitives.Circle cir = GetCircle(pt1, vFW, vyy, l);
                            primitives.Add(@"Pipe_1", cir);
                        }
                        Point offset = YVector * l;
                        pt1 = get_ChainedItem(1).Point + offset;
                        Point vyy2 = -YVector;
                        Point vFW2 = Vector;
                        Primitives.Arc arcY = GetArc(pt2, vFW2, vyy2, l, 30, 300);
                        primitives.Add(@"Arc_2", arcY);
                    }
                    primitives.Add(@"Line1", GetLine(pt1, pt2));
                }
                else
                {
                    // When the joint is not parallel to the view axis, it is drawn as two straight
                    // ends, two arcs and a joining line, using a larger size factor of 2.0 over
                    // the surface scale.
                    Double baseSc = 2.0 / drawingSurface.TransformScale;
                    Double l = this.GetMarkScale(drawingSurface) * baseSc;

                    Point vyy = YVector;
                    // The chain offset is split into its YVector and Vector components. l1 is the
                    // Y component divided by a fixed factor, and lc is what remains of the forward
                    // component after l1. Half of lc, minus l times a second factor, is the
                    // straight length lh left at each end.
                    Double dLen = (get_ChainedItem(2).Point - get_ChainedItem(1).Point).ComponentsOfVector(vyy);
                    Double l1 = dLen / 0.5773502691896257;
                    Point vFW = Vector;
                    Double l2 = (get_ChainedItem(2).Point - get_ChainedItem(1).Point).ComponentsOfVector(vFW);
                    Double lc = l2 - l1;
                    Double lr = lc * 0.5;
                    Double lh = lr - l * 0.25881904510252074;
                    // When the arcs would not fit, lh is held at 0 and l is shrunk to fit. For
                    // example, with l = 10 and lr = 2, lh = 2 - 2.59 is negative, so lh becomes 0
                    // and l becomes about 7.73.
                    if (lh < 0)
                    {
                        lh = 0;
                        l = lr / 0.25881904510252074;
                    }

                    Point ofs1v = get_ChainedItem(1).Vector * lh;
                    Point pt1v = get_ChainedItem(1).Point - ofs1v;
                    Point ofs2v = get_ChainedItem(2).Vector * lh;
                    Point pt2v = get_ChainedItem(2).Point - ofs2v;
                    // The end straight lines are added only when some straight length remains, so
                    // a clamped lh of 0 leaves just the arcs and Line3.
                    if (lh > 0)
                    {
                        primitives.Add(@"Line1", GetLine(get_ChainedItem(1).Point, pt1v));
                        primitives.Add(@"Line2", GetLine(get_ChainedItem(2).Point, pt2v));
                    }

                    Point vh = -YVector;
                    Point vnk = Normal;
                    Point lhj = YVector * l;
                    Point pt1j = pt1v + lhj;
                    // The two arcs start at the ends of the straight parts, offset by l along
                    // +YVector and -YVector, and they are drawn from different start angles and
                    // axis pairs.
                    Primitives.Arc arc1_1 = GetArc(pt1j, vnk, vh, l, 0, 30);
                    Point vArc2 = Vector;
                    Point vh2 = Normal;
                    Point offset = YVector * l;
                    Point pt2s = pt2v - offset;
                    Primitives.Arc arc1_2 = GetArc(pt2s, vh2, vArc2, l, 90, 30);

                    primitives.Add(@"Arc1", arc1_1);
                    primitives.Add(@"Arc2", arc1_2);
                    // Line3 joins the end points of the two arcs, so it must be built after both
                    // arcs exist.
                    Point ptL3E1 = arc1_2.Shape.E;
                    Point ptL3E2 = arc1_1.Shape.E;
                    primitives.Add(@"Line3", GetLine(ptL3E2, ptL3E1));
                }

                // Every primitive built above takes the single-line pen pattern and width, so the
                // per-branch code does not set pens.
                foreach (Primitive primitive in primitives.Values)
                {
                    primitive.SetPenPattern(SinglePenPattern);
                    primitive.SetPenWidth(SinglePenWidth);
                }
                GC.KeepAlive(this);
                return primitives;
            }
            // Reached only when chained item 1 or 2 is missing.
            return null;
        }
        /// <summary>
        /// このエンティティが緩みフランジかを判断する。
        /// </summary>
        /// <returns></returns>
        public bool IsLooseFlange(ref double looseFlangeThickness, ref double looseFlangeTubeThickness)
        {
            // Both outputs are reset to 0 first, so a false result always leaves them at 0.
            looseFlangeThickness = 0;
            looseFlangeTubeThickness = 0;
            if (!IsLooseFlange(ref looseFlangeThickness))
            {
                return false;
            }
            looseFlangeTubeThickness = GetLooseFlangeTubeThickness();
            return true;
        }
        /// <summary>
        /// このエンティティが緩みフランジかを判断する。
        /// </summary>
        /// <returns></returns>
        public bool IsLooseFlange(ref double looseFlangeThickness)
        {
            String looseFlangeThicknessOld = null;
            looseFlangeThickness = 0;
            // Only a flange can be a loose flange. The "LooseFlangeThickness" property must also
            // exist and be non-empty, or the result is false with a thickness of 0.
            if (!IsFlange())
            {
                return false;
            }
            looseFlangeThicknessOld = null;
            if (!TryGetPropertyValue("LooseFlangeThickness", ref looseFlangeThicknessOld))
            {
                return false;
            }
            if (string.IsNullOrEmpty(looseFlangeThicknessOld))
            {
                GC.KeepAlive(this);
                return false;
            }
            looseFlangeThickness = StringConvert.ToDouble(looseFlangeThicknessOld);
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// このエンティティが緩みフランジかを判断する。
        /// </summary>
        /// <returns></returns>
        public bool IsLooseFlange()
        {
            // Wraps the ref overload and discards the thickness it reads.
            double t = 0;
            return IsLooseFlange(ref t);
        }
        /// <summary>
        /// 継手が緩みフランジの継手である場合、裏当て金分の厚さを取得する。
        /// </summary>
        /// <returns></returns>
        public double GetLooseFlangeTubeThickness()
        {
            String strValue;
            double result = 0;
            // A missing or empty "LooseFlangeTubeThickness" property gives 0 rather than an error.
            strValue = this.GetPropertyValue("LooseFlangeTubeThickness");
            if (!string.IsNullOrEmpty(strValue))
            {
                result = StringConvert.ToDouble(strValue);
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 継手が緩みフランジの継手である場合、面間補正値分の厚さを取得する。
        /// </summary>
        public double GetLooseFlangeCorrectionFactor()
        {
            // Returns the depth of the first "Expansion_" cylinder that the primitives enumeration
            // yields, less the tube thickness. For example, a depth of 12 and a tube thickness of
            // 3 give 9. Non-loose flanges and joints with no such cylinder give 0.
            if (IsLooseFlange())
            {
                Primitives.Primitives prims = this.GetPrimitives();
                foreach (String key in prims.Keys)
                {
                    if (key.StartsWith(@"Expansion_"))
                    {
                        Primitive prim = prims[key];
                        double looseFlangeTubeThickness = GetLooseFlangeTubeThickness();
                        Cylinder cylinder = prim as Cylinder;
                        if (cylinder != null)
                        {
                            GC.KeepAlive(this);
                            return cylinder.Depth - looseFlangeTubeThickness;
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// 継手が緩みフランジの継手である場合、裏当て金分の厚さを変更する。
        /// </summary>
        public bool SetLooseFlangeTubeThickness(double looseFlangeThickness, ref Point basePointMoveVector)
        {
            double t1 = 0;
            double t2 = 0;
            // The move vector is reset to Point.Empty first, so it stays empty unless chained item
            // 2 is actually moved.
            basePointMoveVector = Point.Empty;

            if (!IsLooseFlange(ref t1, ref t2))
            {
                return false;
            }
            // A new value near the current tube thickness changes nothing, yet the method still
            // returns true because the joint is a loose flange.
            if (!Calc.IsNearValue(t2, looseFlangeThickness))
            {
                this.SetPropertyValue(@"LooseFlangeTubeThickness", looseFlangeThickness.ToString());
                ChainedItem ci = GetChainedItem((short)2);
                if (ci != null)
                {
                    Point pt1 = ci.Point;
                    // Chained item 2 is placed from its center point along its vector by flange
                    // thickness plus the new tube thickness. For example, t1 = 10 and a new value
                    // of 3 put it 13 out, with Length set to 13 as well.
                    ci.Point = ci.CenterPoint + (ci.Vector * (t1 + looseFlangeThickness));
                    ci.Length = t1 + looseFlangeThickness;
                    UpdateChainedItem(ci);
                    // The returned move vector is the old point minus the new one. For example,
                    // moving from 15 to 13 along X gives (2,0,0) for the caller to shift the base
                    // point by.
                    Point ptMc = pt1 - ci.Point;
                    basePointMoveVector = ptMc;
                }
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// 緩みフランジ分のチェーンアイテムを変更する。
        /// </summary>
        /// <param name="item"></param>
        /// <param name="looseFlangeThickness"></param>
        /// <param name="looseFlangeTubeThickness"></param>
        public void ChangeLooseFlangeItem(ChainedItem item, double looseFlangeThickness, double looseFlangeTubeThickness)
        {
            // Places the item at its center point plus its vector times the sum of both
            // thicknesses, and sets Length to that sum. Unlike SetLooseFlangeTubeThickness, it
            // does not call UpdateChainedItem.
            double chainedLength = (looseFlangeThickness + looseFlangeTubeThickness);
            item.Point = item.CenterPoint + (item.Vector * chainedLength);
            item.Length = chainedLength;

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 緩みフランジ分のチェーンアイテムを変更する。
        /// </summary>
        /// <param name="item"></param>
        public void ChangeLooseFlangeItem(ChainedItem item)
        {
            // Acts only on chained item number 2 of a loose flange, taking both thicknesses from
            // the properties. A null item or any other number is ignored.
            if ((item != null) && item.No == 2)
            {
                double t1 = 0;
                double t2 = 0;
                if (IsLooseFlange(ref t1, ref t2))
                {
                    ChangeLooseFlangeItem(item, t1, t2);
                }
            }
        }
        /// <summary>
        /// プリミティブリストの再構築
        /// </summary>
        /// <param name="primitives"></param>
        public void ReviceMutationPrimitives(Primitives.Primitives primitives)
        {
            // Passes each keyed primitive to ReviceMutationPrimitive. The key decides how that
            // primitive is adjusted.
            foreach (String key in primitives.Keys)
            {
                Primitive prim = primitives[key];
                ReviceMutationPrimitive(key, prim);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// プリミティブ一つづつの調整
        /// </summary>
        /// <param name="key"></param>
        /// <param name="prim"></param>
        public void ReviceMutationPrimitive(String key, Primitive prim)
        {
            Point offset = new Point();

            // For a loose flange, only "Expansion_" cylinders change, with their depth set to the
            // tube thickness. The method then returns, so the variable-length adjustment below
            // never runs for loose flanges.
            if (IsLooseFlange())
            {
                if (key.StartsWith(@"Expansion_"))
                {
                    double looseFlangeTubeThickness = GetLooseFlangeTubeThickness();
                    if (prim.GetType() == typeof(Cylinder))
                    {
                        ((Cylinder)prim).Depth = looseFlangeTubeThickness;
                    }
                }
                GC.KeepAlive(this);
                return;
            }
            // Only "Move_" and "Expansion_" keys are adjusted. The key gives the chain number, and
            // 0 means no chain, so the primitive is left alone.
            if (key.StartsWith(@"Move_") || key.StartsWith(@"Expansion_"))
            {
                short ChainNo = GetMutationChainNo(key);
                if (ChainNo == 0)
                {
                    return;
                }
                Double diffX = GetMutationLength(ChainNo);
                // A change in length under 0.001 counts as none and leaves the primitive
                // untouched.
                if (diffX < 0.001)
                {
                    return;
                }
                if (key.StartsWith(@"Move_"))
                {
                    // "Move_" primitives shift back against the chain's vector by the length
                    // change. For example, a change of 20 along a +X chain moves them by
                    // (-20,0,0).
                    offset = -items[ChainNo].Vector * diffX;
                    prim.Move(offset);
                }
                else if (prim.GetType() == typeof(CylinderBend))
                {
                    CylinderBend pt = prim as CylinderBend;
                    Point vt = items[ChainNo].Vector;
                    // For bent and various cylinders, the straight part whose face normal is
                    // parallel to the chain vector is shortened. The lower end is also moved along
                    // its normal by the same amount. The exact type checks mean subclasses of
                    // these shapes are not matched.
                    if (pt.ShapeOfLower.Normal.IsParallel(vt))
                    {
                        pt.StraightOfLower -= diffX;
                        offset = pt.ShapeOfLower.Normal * diffX;
                        pt.Move(offset);
                    }
                    else
                    {
                        pt.StraightOfUpper -= diffX;
                    }
                }
                else if (prim.GetType() == typeof(CylinderVarious))
                {
                    CylinderVarious pt = prim as CylinderVarious;
                    Point ptvt = items[ChainNo].Vector;
                    if (pt.ShapeOfLower.Normal.IsParallel(ptvt))
                    {
                        pt.StraightOfLower -= diffX;
                        offset = pt.ShapeOfLower.Normal * diffX;
                        pt.Move(offset);
                    }
                    else
                    {
                        pt.StraightOfUpper -= diffX;
                    }
                }
                else if (prim.GetType() == typeof(Cylinder))
                {
                    Cylinder pt = prim as Cylinder;
                    pt.Depth -= diffX;

                    ValleLia.Math.Circle vt = pt.ShapeOfUpper;
                    ChainedItem item = items[ChainNo];
                    // A plain cylinder's depth drops by the change, for example from 100 to 80
                    // when the change is 20. It is moved back only when its lower face is nearer
                    // the chain point than its upper face, so the far face stays put.
                    if (pt.ShapeOfLower.Center.Distance(item.Point) < vt.Center.Distance(item.Point))
                    {
                        offset = -items[ChainNo].Vector * diffX;
                        pt.Move(offset);
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 長さ可変継手で、チェーン長が既定の最大長のままかを判定する。
        /// </summary>
        /// <returns></returns>
        public bool IsDefaultLengthMutationJoint(ref short no, ref double max, ref double min)
        {
            // The out parameter no gets the variable chain number even when the result is false. A
            // chain number of 0 or below means the joint is not variable-length.
            short mutationNo = GetMutationChainedItemNo(ref max, ref min);
            no = mutationNo;
            if (mutationNo > 0)
            {
                ChainedItem chainedItem = GetChainedItem(mutationNo);
                if (chainedItem != null)
                {
                    // A "SetMutationLength" property equal to true's text marks a length set on
                    // purpose, so the joint is not treated as still at its default.
                    if (GetPropertyValue(@"SetMutationLength", false.ToString()) == true.ToString())
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    double length = chainedItem.Length;
                    // チェーン長は、端部の突き出しを含まないのでオス長を含む長さを取得する。
                    if (chainedItem.InsertTypeName == @"オス")
                    {
                        length = chainedItem.InsertLength + length;
                    }
                    // The default length is the maximum. For example, a max of 150 with a chain
                    // length of 120 and a male insert of 30 gives 150 and returns true.
                    if (Calc.IsNearValue(max, length))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 長さ可変継手で、チェーン長が既定の最大長のままかを判定する。
        /// </summary>
        /// <returns></returns>
        public bool IsDefaultLengthMutationJoint()
        {
            double max = 0, min = 0;
            short no = 0;
            return IsDefaultLengthMutationJoint(ref no, ref max, ref min);
        }
        /// <summary>
        /// このオブジェクトが可変継手かの判定
        /// </summary>
        /// <returns></returns>
        public bool IsMutationJoint()
        {
            // A joint is variable-length when a variable chain number above 0 is found.
            return (GetMutationChainedItemNo() > 0);
        }
        /// <summary>
        /// ノードを使用した継手で、ステンレス薄肉管区分とそれ以外の区分が混在し、サイズが異なるフランジかの判定
        /// </summary>
        /// <returns></returns>
        public bool IsDifferentSizeSusthinPipeCategoryFlange()
        {
            ContainerNode node = GetContainerNode();
            // The check applies only to a joint in a non-main container node whose movement is a
            // notch and whose main node's movement is a proxy. Any other joint gives false.
            if (node == null || !node.Movement.IsNotch() || node.IsMainNode())
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!node.GetMainNode().Movement.IsProxy())
            {
                GC.KeepAlive(this);
                return false;
            }
            ChainedItem item = GetChainedItem((short)1);
            ChainedItem item2B = GetChainedItem((short)2);
            if (((item == null || item2B == null) || (item.Size == null)) || (item2B.Size == null))
            {
                return false;
            }
            // Exactly one of the two chain sizes must be in the Susthin pipe category. That size
            // is converted to the other size's category through the document's size table, and the
            // Value1 numbers are then compared exactly. When both or neither are in that category,
            // the result is false.
            if (item.Size.IsSusthinPipeCategory() && !item2B.Size.IsSusthinPipeCategory())
            {
                Size size = item2B.Size;
                Size size2 = item.Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), size.Category);
                double item2BValue = item2B.Size.Value1;
                if (size2.Value1 != item2BValue)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if (!item.Size.IsSusthinPipeCategory() && item2B.Size.IsSusthinPipeCategory())
            {
                Size size3 = item.Size;
                Size size4 = item2B.Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), size3.Category);
                double itemValue = item.Size.Value1;
                if (size4.Value1 != itemValue)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// GUID\2-01-01-04-515\123\50×50
        /// GUID\2-01-01-04-516\123\50×50
        /// 切りしろは前後5ミリ。
        /// </summary>
        /// <returns></returns>
        public bool Convert06000008()
        {
            // Only these two exact original parts IDs are adjusted, and any other ID returns
            // false.
            String strPartsID1 = @"GUID\2-01-01-04-515\123\50×50";
            String strPartsID22 = @"GUID\2-01-01-04-516\123\50×50";
            if (PartsID.FullID_Original == strPartsID1 || PartsID.FullID_Original == strPartsID22)
            {
                ChainedItem item1 = GetChainedItem((short)1);
                ChainedItem item2 = GetChainedItem((short)2);
                if (item1 != null && item2 != null)
                {
                    // Both chain ends are pulled back 5 against their vectors and their lengths
                    // cut by 5. For example, a length of 50 becomes 45. Nothing here records that
                    // this ran, so each successful call subtracts another 5.
                    Point offset = item1.Vector * 5.0;
                    Point newPoint1 = item1.Point - offset;
                    item1.Point = newPoint1;
                    item1.Length -= 5.0;

                    offset = item2.Vector * 5.0;
                    Point newPoint2 = item2.Point - offset;
                    item2.Point = newPoint2;
                    item2.Length -= 5.0;

                    UpdateChainedItem(item1);
                    UpdateChainedItem(item2);
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
