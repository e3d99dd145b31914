/*
 * Builds fabrication records for pipes and ducts from drawing entities, with lengths, weight,
 * size, joint methods, bend geometry and the fittings attached along each run. YFabricatePipe.Set
 * reads one FacilityEntity and hands nipples to SetNipple. For a Pipe it also creates one
 * YFabricateWedgeJoint per attached fitting, each placed by its distance along the bend route.
 * Both classes compare with tolerances, and Equals sorts the fitting lists before comparing them,
 * so records from separate entities can be found equal and merged. Clone copies a record field by
 * field, copying the lists rather than sharing them.
 */
using System;
using System.Collections.Generic;//Dictionary
using System.Data;//DataTable
using System.Xml.Serialization;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;

using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    #region 配管部材結合点
    /// <summary>
    /// One fitting attached to a run, kept as its joint data plus its distance from the start of
    /// the run; the CompareTo order is what YFabricatePipe relies on when it sorts its Wedges.
    /// </summary>
    public class YFabricateWedgeJoint : IComparable //ダクト・配管の接続部品　フレキダクト、フレキ管なし
    {
        /// <summary>
        /// Holds the joint position, and after Set that position is in the run's fabrication
        /// coordinates rather than drawing coordinates.
        /// </summary>
        public YFabricateJoint Joint;//Vector,Entityring
        /// <summary>
        /// Length walked along the bend route up to the fitting, summing real lengths of earlier
        /// segments plus the projected distance into the segment that holds it.
        /// </summary>
        public double DistanceToStart;//開始位置から接続位置までの距離
        public uint BranchPipeID = 0;//枝管エンティティのイレース有りのID、枝管でないときは０
        public YFabricateWedgeJoint()
        {
            Joint = new YFabricateJoint();
        }
        public YFabricateWedgeJoint Clone()
        {
            YFabricateWedgeJoint jnt = new YFabricateWedgeJoint();
            // The joint is cloned rather than shared, so changing the copy's Vector leaves the
            // source untouched.
            jnt.Joint = Joint.Clone();
            jnt.DistanceToStart = DistanceToStart;
            jnt.BranchPipeID = BranchPipeID;
            return jnt;
        }
        /// <summary>
        /// Distances match within 0.01 and positions must be near. The branch ID is only checked
        /// for being zero or non-zero, so two fittings on different branch routes still count as
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return (false);
            YFabricateWedgeJoint yobj = obj as YFabricateWedgeJoint;
            if (yobj == null)
                return (false);
            if (!Calc.IsNearValue(yobj.DistanceToStart, DistanceToStart, 0.01))
                return (false);
            if (!yobj.Joint.Vector.IsNear(Joint.Vector))
                return (false);
            if (!yobj.Joint.Equals(Joint))
                return (false);
            if (BranchPipeID != 0)
            {
                if (yobj.BranchPipeID == 0)
                    return (false);
            }
            else
            {
                if (yobj.BranchPipeID != 0)
                    return (false);
            }
            return (true);
        }
        /// <summary>
        /// Fills the record from a fitting on the given pipe and returns what Joint.Set reported.
        /// Position and distance are still written even when that result is false.
        /// </summary>
        public bool Set(FacilityEntity joint, Pipe pipe, Matrix toMat)//toMat基準座標の開始点を原点とする
        {
            if (joint == null || pipe == null)
                return (false);

            bool ret = Joint.Set(joint);//Entityは配管の子エンティティでも良い
            // Moves the fitting's vector into the frame given by toMat; the comment on the
            // signature says its origin is the run's start point.
            Point pt = joint.Vector * toMat;
            Joint.Vector = pt;

            DbEntities dbs = pipe.GetBendRouteEntities();

            // Without a container node the distance is left as it was, which is 0 for a fresh
            // instance.
            ContainerNode nd = joint.GetContainerNode();
            if (nd != null)
            {
                uint pipeid = pipe.ID;
                // The parent route node, when it has a non-zero ID, names the segment to search
                // for instead of the passed pipe's own ID.
                ContainerNode nd2 = nd.GetWedgeParentRouteNode();//開始管が存在しなくてもdispに存在するとき有り
                if (nd2 != null && nd2.ID != 0)
                    pipeid = nd2.ID;

                ContainerNode nd3 = nd.GetWedgeBranchRouteNode();
                if (nd3 != null && nd3.ID != 0)
                    BranchPipeID = nd3.ID;

                DistanceToStart = 0;
                DbEntity found = null;
                // Walks the route entities in order, adding each pipe's real length and each
                // bend's length until the target segment is reached. Example: a 1000 pipe and a
                // 150 bend before the target give 1150 before the projection step. If the target
                // is never found, the total covers every segment and no projection is added.
                foreach (DbEntity ent in dbs.Values)
                {
                    Pipe wpipe;
                    PipeBend bend;
                    ElPipeBend elbend;
                    FacilityEntity wpart = ent as FacilityEntity;
                    if (wpart == null)
                        continue;

                    if (wpart.ID == pipeid)
                    {
                        found = ent;
                        break;
                    }

                    wpipe = ent as Pipe;
                    if (wpipe != null)
                    {
                        DistanceToStart += wpipe.LengthRealLines;
                        continue;
                    }
                    bend = ent as PipeBend;
                    if (bend != null)
                    {
                        DistanceToStart += bend.Length;
                        continue;
                    }
                    elbend = ent as ElPipeBend;
                    if (elbend != null)
                    {
                        DistanceToStart += elbend.Length;
                        continue;
                    }
                }
                if (found != null)
                {
                    // If the found segment is not a Pipe, the start and end of the pipe passed in
                    // are used for the projection.
                    Pipe dummy = found as Pipe;
                    if (dummy != null)
                        pipe = dummy;

                    Point baseP = pipe.StartPoint;
                    Point endP = pipe.EndPoint;

                    Point vp = joint.BasePoint;
                    // Projects the fitting's base point onto the segment's line, so only the
                    // distance along the segment counts. Example: a projection 200 from the
                    // segment start makes the earlier 1150 into 1350.
                    Point rP = Line.Project(baseP, endP, vp);
                    DistanceToStart += baseP.Distance(rP);
                }
            }
            GC.KeepAlive(this);
            return (ret);
        }
        /// <summary>
        /// Orders fittings by distance from the start, ascending. Near-equal distances fall back to
        /// X, then Y, then Z of the joint position. Returns -1 for null or for any other type.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj == null) 
                return (-1);

            if (obj.GetType() == typeof(YFabricateWedgeJoint))
            {
                YFabricateWedgeJoint item = (YFabricateWedgeJoint)obj;//昇順

                if (Calc.IsNearValue(DistanceToStart, item.DistanceToStart))
                {
                    if (!Calc.IsNearValue(Joint.Vector.X, item.Joint.Vector.X))
                    {
                        int ret = Joint.Vector.X.CompareTo(item.Joint.Vector.X);
                        GC.KeepAlive(this);
                        return (ret);
                    }
                    else if (!Calc.IsNearValue(Joint.Vector.Y, item.Joint.Vector.Y))
                    {
                        int ret = Joint.Vector.Y.CompareTo(item.Joint.Vector.Y);
                        GC.KeepAlive(this);
                        return (ret);
                    }
                    else if (!Calc.IsNearValue(Joint.Vector.Z, item.Joint.Vector.Z))
                    {
                        int ret = Joint.Vector.Z.CompareTo(item.Joint.Vector.Z);
                        GC.KeepAlive(this);
                        return (ret);
                    }
                    GC.KeepAlive(this);
                    return (0);
                }
                int res = DistanceToStart.CompareTo(item.DistanceToStart);
                GC.KeepAlive(this);
                return (res);
            }
            GC.KeepAlive(this);
            return (-1);
        }
    }
    #endregion
    #region 配管
    /// <summary>
    /// Fabrication record for one straight pipe, bent pipe, duct or nipple, filled by Set or
    /// SetNipple and compared with Equals.
    /// </summary>
    public class YFabricatePipe//ダクト・配管
    {
        /// <summary>
        /// Index passed to get_ChainedItem for the item chained at the start end.
        /// </summary>
        private const short ChainBefore = 1;//開始側の接続
        /// <summary>
        /// Index passed to get_ChainedItem for the item chained at the end end.
        /// </summary>
        private const short ChainAfter = 2;//終了側の接続

        public string Name;//
        public string Code;//部材コード
        public double LengthCenterLines;//中心線長さ
        public double LengthCenterLinesToFlange;//フランヂ含む中心線長さ
        public double LengthRealLines;//実線長さ（曲り管展開長さ）
        public double WeighRatio;//長さあたり重量
        /// <summary>
        /// For a nipple WeighRatio is already the piece weight. Otherwise it is scaled by the real
        /// length, e.g. 2500 × 4.0 × 0.001 = 10.0.
        /// </summary>
        public double WeightKg { get { return (Nipple ? WeighRatio : LengthRealLines * WeighRatio * 0.001); } }//重量

        public double Size;//配管口径mmを代表口径mmの2倍で割った値
        public uint ID;//元の配管の連絡ID[XDATA ValleLia02]
        public string PartsFullID;//section or big groupname + "." + small group name + "." + parts name

        
        public string SizeWithUnit;//表示単位付口径、参考値として使用

        public bool Nipple;//ニップルの時true(配管と異なり、中心線長さ寸法が無い)

        public string MethodWeld;//溶接
        public string MethodFlare;//joint type 2(Flange)
        public string MethodGrooving;//joint type 7(Grooving)
        public string MethodExpansion;//Spiral pipe
        public string MethodClincher;//Spiral Duct clincher flange
        public string MethodBend;//曲げ型枠寸法が作成できないときtrue
        public string MethodBurring;//label 'burring pipe

        public Point StartPoint;//配管の開始点
        public Point EndPoint;//配管の終了点
        public bool Bend;//曲げ配管の時true(配管と異なり、中心線長さ寸法が無い)
        /// <summary>
        /// Stays null when the pipe has no fittings; it is created only when GetWedges returns
        /// entries.
        /// </summary>
        public List<YFabricateWedgeJoint> Wedges;

        //5.0
        public List<Point> BendVectors;//曲げ配管のキー寸法
        /// <summary>
        /// One radius per PipeBend on the route, in route order.
        /// </summary>
        public List<double> BendRadii;//曲げ配管の芯半径
        //5.0

        public bool ConnectEndBefore;//配管の開始端部に付くリーダー　リーダー配置で関係　フレキ管部材のソケット部分のリーダー配置でソケットが表現できなくなるときに使用
        public bool ConnectEndNext;//配管の終了端部に付くリーダー　リーダー配置で関係　フレキ管部材のソケット部分のリーダー配置でソケットが表現できなくなるときに使用

        public YFabricatePipe()
        {
        }
        /// <summary>
        /// roundType 0 uses Calc.Round, 1 rounds up and 2 rounds down, all at the given digits. Any
        /// other value returns the length unchanged.
        /// </summary>
        public static double GetLength(double lengthOrg, int digits, int roundType)
        {
            double length = lengthOrg;
            switch ((int)roundType)
            {
            case 0://None
                    length = Calc.Round(lengthOrg, digits);
                    break;
            case 1://Up
                    length = Calc.RoundUp(lengthOrg, digits);
                    break;
            case 2://Down
                    length = Calc.RoundDown(lengthOrg, digits);
                    break;
            }
            return (length);
        }
        /// <summary>
        /// Resets the fields that Set fills conditionally. ID, StartPoint, EndPoint, SizeWithUnit,
        /// Bend, BendVectors and BendRadii are not reset here.
        /// </summary>
        public virtual void Clear()
        {
            Name = "";
            Code = "";
            LengthCenterLines = 0;
            LengthCenterLinesToFlange = 0;
            LengthRealLines = 0;
            WeighRatio = 0;
            Size = 0;
            PartsFullID = "";

            Wedges = null;

            Nipple = false;


            ConnectEndBefore = false;
            ConnectEndNext = false;

            MethodWeld = null;
            MethodFlare = null;
            MethodGrooving = null;
            MethodExpansion = null;
            MethodClincher = null;
            MethodBend = null;
            MethodBurring = null;
        }
        /// <summary>
        /// Clears the record, then fills it from the entity; a null entity leaves it cleared and a
        /// nipple goes through SetNipple. Values the entity does not supply keep the cleared
        /// defaults.
        /// </summary>
        public virtual void Set(FacilityEntity fent)
        {
            string val = null;
            Clear();
            if (fent == null) return;
            if (fent.IsNipple())
            {
                SetNipple(fent);
                return;
            }

            val = null;
            ID = fent.ID;

            Pipe pipe;
            int digits, roundType;

            // The spiral-duct subclass reads its own rounding settings and takes its name from a
            // different parts field.
            bool sprial = this is YFabricatePipeForSpiralDuct;
            if (sprial)
            {
                digits = Settings.GetInt32("Fabricate.SpiralDuct.Length.Digits", 0);//(未登録なら:0)
                roundType = Settings.GetInt32("Fabricate.SpiralDuct.Length.RoundType", 0);//(未登録なら:0)
            }
            else
            {
                digits = Settings.GetInt32("Fabricate.Length.Digits", 0);//(未登録なら:0)
                roundType = Settings.GetInt32("Fabricate.Length.RoundType", 0);//(未登録なら:0)
            }
            // A bend-route value takes priority over the straight value of the same length, and
            // the chosen value is rounded with the settings above.
            if (fent.GetParameter("BendLengthCenterLines", ref val))
            {
                LengthCenterLines = GetLength(StringConvert.ToDouble(val), digits, roundType);
            }
            else if (fent.GetParameter("LengthCenterLines", ref val))
            {
                LengthCenterLines = GetLength(StringConvert.ToDouble(val), digits, roundType);
            }
            if (fent.GetParameter("BendLengthCenterLinesToFlange", ref val))
            {
                LengthCenterLinesToFlange = GetLength(StringConvert.ToDouble(val), digits, roundType);
            }
            else if (fent.GetParameter("LengthCenterLinesToFlange", ref val))
            {
                LengthCenterLinesToFlange = GetLength(StringConvert.ToDouble(val), digits, roundType);
            }
            if (fent.GetParameter("BendLengthRealLines", ref val))
            {
                LengthRealLines = GetLength(StringConvert.ToDouble(val), digits, roundType);
            }
            else if (fent.GetParameter("LengthRealLines", ref val))
            {
                LengthRealLines = GetLength(StringConvert.ToDouble(val), digits, roundType);
            }

            // Weight per length comes from property data rounded with Calc.Round when that data is
            // present. Otherwise the parts data value is passed to WeightSettings.GetWeight, with
            // 0 passed when there is none.
            if (fent.ContainsPropertyDatas("単位重量"))
            {
                fent.GetPartsData("単位重量", ref val);
                double length = StringConvert.ToDouble(val);
                WeighRatio = length;
                WeighRatio = Calc.Round(length);
            }
            else if (fent.GetPartsData("単位重量", ref val))//Dat File
            {
                WeighRatio = ValleLia.Application.WeightSettings.GetWeight(fent.PartsID.FullID, StringConvert.ToDouble(val));
            }
            else
            {
                WeighRatio = ValleLia.Application.WeightSettings.GetWeight(fent.PartsID.FullID, 0);
            }
            if (sprial)
            {
                if (fent.GetPartsData("材料名", ref val))//Dat File
                    Name = val;
            }
            else
            {
                if (fent.GetPartsData("名称", ref val))//Dat File
                    Name = val;
            }
            if (fent.GetPartsData("略号", ref val))//Dat File
                Code = val;

            if (fent.GetParameter("PipeSize", ref val))
                Size = StringConvert.ToDouble(val);

            if (fent.GetParameter("FormatedSize", ref val))
                SizeWithUnit = val;

            pipe = fent as Pipe;

            if (pipe != null)
            {
                // Start and end come from the joint-to-joint line rather than from the pipe's own
                // points.
                StartPoint = pipe.GetJointToJointLine().S;
                EndPoint = pipe.GetJointToJointLine().E;

                if (pipe.get_ChainedItem(ChainBefore) != null &&
                    pipe.get_ChainedItem(ChainBefore).ConnectEnd)
                    ConnectEndBefore = true;

                if (pipe.get_ChainedItem(ChainAfter) != null &&
                    pipe.get_ChainedItem(ChainAfter).ConnectEnd)
                    ConnectEndNext = true;


                // The same frame is used for fitting positions and for bend vectors, so both are
                // expressed relative to the run.
                Matrix toMat = pipe.GetFablicateBaseMatrix();
                DbEntities dbs = pipe.GetWedges();
                if (dbs != null && dbs.Count > 0)
                {
                    Wedges = new List<YFabricateWedgeJoint>();
                    foreach (DbEntity ent in dbs.Values)
                    {
                        FacilityEntity wedge = ent as FacilityEntity;
                        if (wedge == null)
                            continue;
                        YFabricateWedgeJoint jnt = new YFabricateWedgeJoint();
                        // A fitting is listed only when its Set reports success.
                        if (jnt.Set(wedge, pipe, toMat))
                            Wedges.Add(jnt);
                    }
                }
                DbEntities bends = pipe.GetBendRouteEntities();//曲げ配管の時のベンドルートエンティティを取得。


                BendVectors = new List<Point>();
                BendRadii = new List<double>();
                // Only the first straight segment may set ConnectEndBefore, and it can only set it
                // to true. ConnectEndNext is rewritten for every segment, so the last segment
                // decides it, even over the value read from the pipe above.
                bool first = false;
                foreach (DbEntity ent in bends.Values)
                {
                    Pipe p = ent as Pipe;
                    if (p != null)
                    {
                        Point baseP = p.StartPoint;
                        Point endP = p.EndPoint;
                        Point vp = (endP - baseP) * toMat;
                        BendVectors.Add(vp);

                        if (first == false)//最後の始端部のコネクトはあてにならない場合があるため不採用
                        {
                            if (p.get_ChainedItem(ChainBefore) != null &&
                                p.get_ChainedItem(ChainBefore).ConnectEnd)
                                ConnectEndBefore = true;
                            first = true;
                        }
                        if (p.get_ChainedItem(ChainAfter) != null &&
                            p.get_ChainedItem(ChainAfter).ConnectEnd)
                        {
                            ConnectEndNext = true;
                        }
                        else
                        {
                            ConnectEndNext = false;
                        }
                    }
                    else
                    {
                        PipeBend bend = ent as PipeBend;
                        if (bend != null)
                        {
                            BendRadii.Add(bend.BendRadius);
                        }
                    }
                }
            }
            else
            {
                // A non-pipe entity takes its start and end from its container node's movement
                // line; with no node they stay as they were.
                ContainerNode CntnrNode = fent.GetContainerNode();
                if (CntnrNode != null)
                {
                    Line line = CntnrNode.Movement.GetLine();
                    StartPoint = line.S;
                    EndPoint = line.E;
                }
            }

            if (pipe != null)
            {
                // Spiral duct is never treated as bent. Bend routes and flexible, refrigerant and
                // flexible-duct pipes are; any other type leaves Bend unchanged.
                if (pipe.EntityTypeName == "Facility.Pipe.SpiralDuct")
                    Bend = false;
                else if (pipe.IsBendRoute() ||
                    pipe.EntityTypeName == "Facility.Pipe.FlexiblePipe" ||
                    pipe.EntityTypeName == "Facility.Pipe.RefrigerantPipe" ||
                    pipe.EntityTypeName == "Facility.Pipe.FlexibleDuct")
                    Bend = true;
            }



            if (fent.PartsID != null)
            {
                PartsFullID = fent.PartsID.FullID;
            }
            // The joint method values are copied as-is from the entity, and Equals compares them
            // by string equality.
            MethodWeld = fent.MethodDBWeld;
            MethodFlare = fent.MethodDBFlare;
            MethodGrooving = fent.MethodDBGrooving;
            MethodExpansion = fent.MethodDBExpansion;
            MethodClincher = fent.MethodDBClincher;
            MethodBend = fent.MethodDBBend;
            MethodBurring = fent.MethodDBBurring;

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Fills a nipple record: no lengths, a piece weight taken from the 重量 parameter, and a
        /// size from the item chained at the start end when there is one.
        /// </summary>
        public void SetNipple(FacilityEntity fent)
        {
            string val = null;
            Clear();
            if (fent == null) return;
            val = null;
            ID = fent.ID;
            Nipple = true;
            LengthCenterLines = 0;
            LengthRealLines = 0;

            if (fent.GetParameter("重量", ref val))//[摘要]
            {
                WeighRatio = StringConvert.ToDouble(val);
            }
            if (fent.GetPartsData("通称", ref val))//Dat File
                Name = val;
            if (fent.GetPartsData("略号", ref val))//Dat File
                Code = val;
            if (fent.get_ChainedItem(ChainBefore) != null)
                Size = fent.get_ChainedItem(ChainBefore).Size.Value1;
            SizeWithUnit = fent.GetFabricateSizeText();

            if (fent.PartsID != null)
            {
                PartsFullID = fent.PartsID.FullID;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ID is not copied; Bend, BendVectors and BendRadii are copied so a clone of a bent pipe
        /// compares equal to its source.
        /// </summary>
        public virtual YFabricatePipe Clone()
        {
            YFabricatePipe fpipe = new YFabricatePipe();
            fpipe.Name = Name;
            fpipe.Code = Code;
            fpipe.LengthCenterLines = LengthCenterLines;
            fpipe.LengthCenterLinesToFlange = LengthCenterLinesToFlange;
            fpipe.LengthRealLines = LengthRealLines;
            fpipe.WeighRatio = WeighRatio;
            fpipe.Size = Size;
            fpipe.SizeWithUnit = SizeWithUnit;
            fpipe.StartPoint = StartPoint;
            fpipe.EndPoint = EndPoint;
            fpipe.PartsFullID = PartsFullID;
            fpipe.Nipple = Nipple;
            fpipe.ConnectEndBefore = ConnectEndBefore;
            fpipe.ConnectEndNext = ConnectEndNext;
            fpipe.Bend = Bend;
            if (BendVectors != null)
                fpipe.BendVectors = new List<Point>(BendVectors);
            if (BendRadii != null)
                fpipe.BendRadii = new List<double>(BendRadii);
            if (Wedges != null)
            {
                fpipe.Wedges = new List<YFabricateWedgeJoint>();
                for (int i = 0; i < Wedges.Count; i++)
                    fpipe.Wedges.Add(Wedges[i].Clone());
            }

            fpipe.MethodWeld = MethodWeld;
            fpipe.MethodFlare = MethodFlare;
            fpipe.MethodGrooving = MethodGrooving;
            fpipe.MethodExpansion = MethodExpansion;
            fpipe.MethodClincher = MethodClincher;
            fpipe.MethodBend = MethodBend;
            fpipe.MethodBurring = MethodBurring;

            return (fpipe);
        }
        /// <summary>
        /// Two records match when names, codes, part IDs, flags and method strings are equal and
        /// lengths, weight and size are near. LengthCenterLinesToFlange, points, SizeWithUnit and
        /// ID are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return (false);
            YFabricatePipe yobj = obj as YFabricatePipe;
            if (yobj == null)
                return (false);
            if (Nipple != yobj.Nipple)
                return (false);

            if (Name != yobj.Name)
                return (false);
            if (Code != yobj.Code)
                return (false);
            if (!Calc.IsNearValue(LengthCenterLines, yobj.LengthCenterLines, 0.01))
                return (false);
            if (!Calc.IsNearValue(LengthRealLines, yobj.LengthRealLines, 0.01))
                return (false);
            if (!Calc.IsNearValue(WeighRatio, yobj.WeighRatio))
                return (false);
            if (!Calc.IsNearValue(Size, yobj.Size))
                return (false);
            if (PartsFullID != yobj.PartsFullID)
                return (false);
            if (ConnectEndBefore != yobj.ConnectEndBefore)
                return (false);
            if (ConnectEndNext != yobj.ConnectEndNext)
                return (false);

            // Both Wedges lists are sorted in place, which changes their order for later callers
            // too. They are then compared item by item, and a null list is treated the same as an
            // empty one.
            if (Wedges != null && yobj.Wedges != null)
            {
                if (Wedges.Count != yobj.Wedges.Count)
                    return (false);
                Wedges.Sort();
                yobj.Wedges.Sort();
                for (int i = 0; i < Wedges.Count; i++)
                {
                    if (!Wedges[i].Equals(yobj.Wedges[i]))
                        return (false);
                }
            }
            else if (Wedges == null && yobj.Wedges != null && yobj.Wedges.Count > 0)
            {
                return (false);
            }
            else if (Wedges != null && Wedges.Count > 0 && yobj.Wedges == null)
            {
                return (false);
            }
            if (Bend != yobj.Bend)
                return (false);
            // For bent pipes both sides need both bend lists, with equal counts and matching
            // items; if either list is missing on either side the records are unequal.
            if (Bend)
            {
                if (BendVectors != null && BendRadii != null)
                {
                    if (yobj.BendVectors != null && yobj.BendRadii != null)
                    {
                        if (BendVectors.Count != yobj.BendVectors.Count)
                            return (false);
                        if (BendRadii.Count != yobj.BendRadii.Count)
                            return (false);
                        for (int i = 0; i < BendVectors.Count; i++)
                        {
                            Point pt = yobj.BendVectors[i];
                            if (!BendVectors[i].IsNear(pt))
                                return (false);
                        }
                        for (int i = 0; i < BendRadii.Count; i++)
                        {
                            if (!Calc.IsNearValue(BendRadii[i], yobj.BendRadii[i], 0.01))
                                return (false);
                        }
                    }
                    else
                    {
                        return (false);
                    }
                }
                else
                {
                    return (false);
                }
            }

            if (MethodWeld != yobj.MethodWeld)
                return (false);
            if (MethodFlare != yobj.MethodFlare)
                return (false);
            if (MethodGrooving != yobj.MethodGrooving)
                return (false);
            if (MethodExpansion != yobj.MethodExpansion)
                return (false);
            if (MethodClincher != yobj.MethodClincher)
                return (false);
            if (MethodBend != yobj.MethodBend)
                return (false);
            if (MethodBurring != yobj.MethodBurring)
                return (false);
            return (true);
        }
        /// <summary>
        /// Sorts the fittings by distance and returns their branch IDs in that order, with 0 for
        /// fittings that are not branches; returns an empty list when there are no fittings.
        /// </summary>
        public List<uint> GetWedgeBranchRouteIDs()//branch pipe
        {
            List<uint> lst = new List<uint>();
            if (Wedges != null)
            {
                Wedges.Sort();
                foreach (YFabricateWedgeJoint wedge in Wedges)
                {
                    lst.Add(wedge.BranchPipeID);
                }
            }
            GC.KeepAlive(this);
            return (lst);
        }

    }
    #endregion

}
