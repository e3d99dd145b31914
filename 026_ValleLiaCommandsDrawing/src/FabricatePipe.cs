/*
 * Builds fabrication data for pipes and spiral ducts from design entities. FabricatePipe.Set reads
 * the following from a FacilityEntity and hands nipples to SetNipple: rounded lengths, unit
 * weight, names, sizes, joint-to-joint end points, socket connection flags and method strings. For
 * pipes it also collects route segment vectors, bend radii and wedge joints. Each wedge is a
 * FabricateWedgeJoint whose Set measures its distance along the bend route from the route start
 * and records any branch pipe ID. Wedges sort by that distance, which lets FabricatePipe.Equals
 * compare wedge lists regardless of order and lets GetWedgeBranchRouteIDs list branches in route
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Commands;
using ChainedItem = ValleLia.Entities.FacilityItems.ChainedItem;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 加工用の杭情報
    /// </summary>
    public class FabricateWedgeJoint : IComparable
    {

        #region メンバ
        /// <summary>
        /// After Set, the joint's Vector is held in fabrication coordinates, and both Equals and
        /// CompareTo read that transformed Vector.
        /// </summary>
        public FabricateJoint Joint;  //杭

        /// <summary>
        /// Sum of the lengths of the route segments met before the wedge's own segment, plus the
        /// projected offset along that segment; CompareTo sorts on this first.
        /// </summary>
        public double DistanceToStart;  //配管始点からの距離

        /// <summary>
        /// Zero means no branch route; Equals only checks whether each side has a non-zero ID, not
        /// whether the IDs match.
        /// </summary>
        public uint BranchPipeID;   //この杭を打つ配管ID

        #endregion メンバ
        /// <summary>
        /// DistanceToStart keeps its default of 0 until Set walks the route.
        /// </summary>
        public FabricateWedgeJoint()
        {
            Joint = new FabricateJoint();
            BranchPipeID = 0;
        }

        public FabricateWedgeJoint Clone()
        {
            FabricateWedgeJoint dst = new FabricateWedgeJoint();

            // The Joint is duplicated through Joint.Clone instead of being shared by reference
            // with the source.
            dst.Joint = Joint.Clone();

            dst.DistanceToStart = this.DistanceToStart;

            dst.BranchPipeID = this.BranchPipeID;

            return dst;
        }

        /// <summary>
        /// Equal means: distances within Calc tolerance, joint vectors near each other,
        /// Joint.Equals true, and the same presence or absence of a branch ID.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            FabricateWedgeJoint dst = obj as FabricateWedgeJoint;

            if (dst == null)
            {
                return false;
            }

            if (!Calc.IsNearValue(dst.DistanceToStart, this.DistanceToStart))
            {
                return false;
            }

            if (!dst.Joint.Vector.IsNear(this.Joint.Vector))
            {
                return false;
            }

            if (!dst.Joint.Equals(this.Joint))
            {
                return false;
            }

            // Two wedges with different non-zero branch IDs, for example 5 and 9, still pass this
            // check.
            if (this.BranchPipeID != 0 && dst.BranchPipeID == 0)
            {
                return false;
            }
            else
            if (dst.BranchPipeID != 0 && this.BranchPipeID == 0)
            {
                return false;
            }

            return true;
        }

        /// <param name="joint">図面上のJoint</param>
        /// <param name="pipe">杭が設定された配管</param>
        /// <param name="toMat">図面の座標を加工用の座標に変換するマトリクス</param>
        public bool Set(FacilityEntity joint
            , Pipe pipe
            , Matrix toMat)
        {
            // With a null joint or pipe, nothing is changed and false is returned.
            if (joint != null && pipe != null)
            {
                // The result of Joint.Set becomes the return value; distance and branch ID below
                // are filled in whatever it returns.
                bool ret = this.Joint.Set(joint);

                // Only the stored Vector is converted with toMat; the projection further down uses
                // the untransformed BasePoint and segment end points.
                Point p = joint.Vector * toMat;

                this.Joint.Vector = p;

                DbEntities ents = pipe.GetBendRouteEntities();

                ContainerNode pn = joint.GetContainerNode();

                // Without a container node, DistanceToStart and BranchPipeID keep whatever values
                // they already had.
                if(pn != null)
                {
                    // The distance is measured to the segment with this ID, which defaults to the
                    // given pipe and is replaced by the wedge's parent route node when that node
                    // has a non-zero ID.
                    uint fromID = pipe.ID;

                    ContainerNode cn = pn.GetWedgeParentRouteNode();

                    if(cn != null)
                    {
                        if (cn.ID != 0)
                        {
                            fromID = cn.ID;
                        }
                    }

                    // A non-zero branch route node ID marks this wedge as the start of a branch
                    // pipe.
                    ContainerNode cn2 = pn.GetWedgeBranchRouteNode();

                    if (cn2 != null)
                    {
                        if (cn2.ID != 0)
                        {
                            this.BranchPipeID = cn2.ID;
                        }
                    }

                    // Reset so that repeated calls of Set do not add to an earlier sum.
                    this.DistanceToStart = 0;

                    // Every segment yielded before the matching ID is counted as lying before the
                    // wedge, so the result depends on the enumeration order of ents.Values.
                    foreach (DbEntity ent in ents.Values)
                    {
                        FacilityEntity fent = ent as FacilityEntity;

                        if (fent != null)
                        {
                            if (fent.ID == fromID)
                            {
                                Pipe p2 = ent as Pipe;

                                if (p2 != null)
                                {
                                    // If the matching entity is not a Pipe, the start and end
                                    // points of the pipe passed in are used instead.
                                    pipe = p2;
                                }

                                Point start = pipe.StartPoint;

                                Point end = pipe.EndPoint;

                                Point b = joint.BasePoint;

                                // The wedge base point is projected onto the segment's line.
                                // Example: a preceding pipe of 1000 and a bend of 150, then a
                                // projection 200 from this segment's start, give DistanceToStart
                                // 1350.
                                Point p3 = Line.Project(start, end, b);

                                this.DistanceToStart += start.Distance(p3);

                                // Segments after the matching one are not counted.
                                break;
                            }

                            // A preceding Pipe adds LengthRealLines, a PipeBend or ElPipeBend adds
                            // its Length, and any other entity type adds nothing.
                            Pipe p4 = ent as Pipe;

                            if (p4 == null)
                            {
                                PipeBend p5 = ent as PipeBend;

                                if (p5 == null)
                                {
                                    ElPipeBend p6 = ent as ElPipeBend;

                                    if (p6 != null)
                                    {
                                        this.DistanceToStart += p6.Length;
                                    }
                                }
                                else
                                {
                                    this.DistanceToStart += p5.Length;
                                }
                            }
                            else
                            {
                                this.DistanceToStart += p4.LengthRealLines;
                            }
                        }
                    }
                }

                return ret;
            }

            return false;
        }

        /// <summary>
        /// Orders wedges for List.Sort: by DistanceToStart, then by the X, Y and Z of Joint.Vector.
        /// Values within Calc tolerance count as equal at each step.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj == null)
            {
                return -1;
            }

            // An exact type check, so null, other types and subclasses all return -1.
            if (obj.GetType() != typeof(FabricateWedgeJoint))
            {
                return -1;
            }

            FabricateWedgeJoint f = (FabricateWedgeJoint)obj;

            // Example: two wedges both at distance 500, with X of 10 and 30, sort by X and the
            // first wedge comes first.
            if (Calc.IsNearValue(this.DistanceToStart , f.DistanceToStart))
            {
                if (!Calc.IsNearValue(Joint.Vector.X , f.Joint.Vector.X))
                {
                    return Joint.Vector.X.CompareTo(f.Joint.Vector.X);
                }
                else
                if (!Calc.IsNearValue(Joint.Vector.Y , f.Joint.Vector.Y))
                {
                    return Joint.Vector.Y.CompareTo(f.Joint.Vector.Y);
                }
                else
                if (!Calc.IsNearValue(Joint.Vector.Z , f.Joint.Vector.Z))
                {
                    return Joint.Vector.Z.CompareTo(f.Joint.Vector.Z);
                }

                return 0;
            }

            // Distances outside tolerance decide the order directly, smaller distance first.
            return this.DistanceToStart.CompareTo(f.DistanceToStart);
        }
    }

    /// <summary>
    /// 加工データ
    /// </summary>
    /// <remarks>管・スパイラルダクトの加工データ</remarks>
    public class FabricatePipe
    {
        #region プロパティ

        public string Name;  //名称

        public string Code; //略号

        public double LengthCenterLines; //中心線長さ

        public double LengthCenterLinesToFlange; //中心線フランジ間長さ

        public double LengthRealLines; //芯々寸法長さ

        /// <summary>
        /// For a pipe this is a per-length ratio used by WeightKg; for a nipple SetNipple stores
        /// the whole weight here.
        /// </summary>
        public double WeighRatio; //重さ

        public double Size; //口径

        /// <summary>
        /// Copied from the design entity's ID by Set and SetNipple; Clear leaves it unchanged.
        /// </summary>
        public uint ID;  //加工データ管理用の配管オブジェクトID

        public string PartsFullID; //配管の部材ID

        public string SizeWithUnit; //口径の文字列表現

        /// <summary>
        /// Selects how WeightKg reads WeighRatio and is compared first in Equals.
        /// </summary>
        public bool Nipple; //ニップルの場合true,配管の場合false

        //メソッド系のプロパティ 設計画面と同じ
        /// <summary>
        /// 被覆方法
        /// </summary>
        /// <remarks>溶接・フレア・メカニカル</remarks>
        public string MethodWeld;

        /// <summary>
        /// 被覆方法
        /// </summary>
        /// <remarks>溶接・フレア・メカニカル</remarks>
        public string MethodFlare;

        /// <summary>
        /// 被覆方法
        /// </summary>
        /// <remarks>溶接・フレア・メカニカル</remarks>
        public string MethodGrooving;

        /// <summary>
        /// 被覆方法
        /// </summary>
        /// <remarks>溶接・フレア・メカニカル</remarks>
        public string MethodExpansion;

        /// <summary>
        /// 被覆方法
        /// </summary>
        /// <remarks>溶接・フレア・メカニカル</remarks>
        public string MethodClincher;

        /// <summary>
        /// ベンディング加工方法
        /// </summary>
        /// <remarks>人力・マシン</remarks>
        public string MethodBend;

        /// <summary>
        /// ベンディング加工方法
        /// </summary>
        /// <remarks>人力・マシン</remarks>
        public string MethodBurring;

        //自身が持つ端点、末端ジョイントのまで
        public Point StartPoint;

        //自身が持つ終端点、終端ジョイント点まで
        public Point EndPoint;

        //屈曲配管
        public bool Bend;


        //杭 null可能
        public List<FabricateWedgeJoint> Wedges;

        //頂点座標 null可能
        public List<Point> BendVectors;

        //曲げ半径
        public List<double> BendRadii;

        //接続方向のみ記録する
        //自身が始点側のソケットを持っているかどうか
        public bool ConnectEndBefore;

        //自身が終点側のソケットを持っているかどうか
        public bool ConnectEndNext;

        /// <summary>
        /// For a pipe, weight is LengthRealLines × WeighRatio / 1000, e.g. 2500 × 3.2 × 0.001 =
        /// 8.0; for a nipple WeighRatio is returned as it is.
        /// </summary>
        public double WeightKg
        {
            get
            {
                if (!Nipple)
                {
                    return LengthRealLines * WeighRatio * 0.001;
                }
                else
                {
                    return WeighRatio;
                }
            }
        }

        #endregion プロパティ

        #region メソッド
        /// <summary>
        /// Fields stay at their defaults, with Wedges, BendVectors and BendRadii null, until Set or
        /// SetNipple fills them.
        /// </summary>
        public FabricatePipe()
        {

        }

        /// <summary>
        /// 切り上げ切り捨てを考慮して 指定した小数点以下の桁に切り上げ切り捨てる
        /// </summary>
        /// <param name="lengthOrg">未加工配管の長さ</param>
        /// <param name="digits">小数点以下の桁</param>
        /// <param name="roundType">端数処理のタイプ 四捨五入 切り上げ 切り捨て</param>
        /// <returns>加工配管の長さ</returns>
        public static double GetLength(double lengthOrg, int digits, int roundType)
        {
            // Starting from the input means a roundType other than 0 (round), 1 (round up) or 2
            // (round down) returns the length unrounded.
            double ret = lengthOrg;

            switch (roundType)
            {
                case 0:
                    {
                        ret = Calc.Round(lengthOrg, digits);
                    }
                    break;

                case 1:
                    {
                        ret = Calc.RoundUp(lengthOrg, digits);
                    }
                    break;

                case 2:
                    {
                        ret = Calc.RoundDown(lengthOrg, digits);
                    }
                    break;
            }

            return ret;
        }

        /// <summary>
        /// ID, SizeWithUnit, StartPoint, EndPoint, Bend, BendVectors and BendRadii are not reset
        /// here, so a reused instance keeps them until Set overwrites them.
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
        /// 設計配管から情報を作る
        /// </summary>
        /// <param name="fent">設計配管</param>
        public virtual void Set(FacilityEntity fent)
        {
            // Clear runs first, so a null entity leaves a cleared object rather than old data.
            Clear();

            if (fent == null)
            {
                return;
            }

            // Nipples take a separate path and skip all of the pipe logic below.
            if (fent.IsNipple())
            {
                SetNipple(fent);
                return;
            }

            string buf = null;

            this.ID = fent.ID;

            // The runtime type picks the settings keys for rounding and the parts field used for
            // Name.
            bool spiralDuct = (this as FabricatePipeForSpiralDuct) != null;

            int round;

            int roundType;

            if (spiralDuct)
            {
                round = Application.Settings.GetInt32("Fabricate.SpiralDuct.Length.Digits", 0);

                roundType = Application.Settings.GetInt32("Fabricate.SpiralDuct.Length.RoundType", 0);
            }
            else
            {
                // Both settings default to 0, which means rounding to whole units with ordinary
                // rounding.
                round = Application.Settings.GetInt32("Fabricate.Length.Digits", 0);

                roundType = Application.Settings.GetInt32("Fabricate.Length.RoundType", 0);
            }

            //ウエルド長さ
            if (fent.GetParameter("BendLengthCenterLines", ref buf))
            {
                // Each length prefers its Bend-prefixed parameter, which covers the whole bent
                // route, and falls back to the plain one; a missing parameter leaves the value at
                // 0.
                LengthCenterLines = GetLength(StringConvert.ToDouble(buf), round, roundType);
            }
            else
            if (fent.GetParameter("LengthCenterLines", ref buf))
            {
                LengthCenterLines = GetLength(StringConvert.ToDouble(buf), round, roundType);
            }

            if (fent.GetParameter("BendLengthCenterLinesToFlange", ref buf))
            {
                LengthCenterLinesToFlange = GetLength(StringConvert.ToDouble(buf), round, roundType);
            }
            else
            if (fent.GetParameter("LengthCenterLinesToFlange", ref buf))
            {
                LengthCenterLinesToFlange = GetLength(StringConvert.ToDouble(buf), round, roundType);
            }

            if (fent.GetParameter("BendLengthRealLines", ref buf))
            {
                LengthRealLines = GetLength(StringConvert.ToDouble(buf), round, roundType);
            }
            else
            if (fent.GetParameter("LengthRealLines", ref buf))
            {
                LengthRealLines = GetLength(StringConvert.ToDouble(buf), round, roundType);
            }

            // When 単位重量 is in the property data, the parts value is rounded and used; otherwise
            // the weight settings look up a value by parts ID, using the parts value or 0 as the
            // default.
            if (fent.ContainsPropertyDatas("単位重量"))
            {
                fent.GetPartsData("単位重量", ref buf);

                double dbuf = StringConvert.ToDouble(buf);

                this.WeighRatio = dbuf;
                // This overwrites the unrounded value assigned on the line above.
                this.WeighRatio = Calc.Round(dbuf);
            }
            else
            if (fent.GetPartsData("単位重量", ref buf))
            {
                this.WeighRatio = Application.WeightSettings.GetWeight(fent.PartsID.FullID, StringConvert.ToDouble(buf));
            }
            else
            {
                this.WeighRatio = Application.WeightSettings.GetWeight(fent.PartsID.FullID, 0);
            }

            if (spiralDuct)
            {
                // A spiral duct takes its name from 材料名 and a pipe from 名称; if the field is
                // missing, Name stays empty.
                if (fent.GetPartsData("材料名", ref buf))
                {
                    Name = buf;
                }
            }
            else
            if (fent.GetPartsData("名称", ref buf))
            {
                Name = buf;
            }

            if (fent.GetPartsData("略号", ref buf))
            {
                Code = buf;
            }

            if (fent.GetParameter("PipeSize", ref buf))             //口径
            {
                Size = StringConvert.ToDouble(buf);
            }

            if (fent.GetParameter("FormatedSize", ref buf))
            {
                this.SizeWithUnit = buf;
            }

            Pipe pipe = fent as Pipe;

            if (pipe != null)       //直管
            {
                // This matrix converts drawing coordinates into the fabrication frame for both
                // wedge vectors and bend vectors.
                Matrix mat2 = (pipe as Pipe).GetFablicateBaseMatrix();

                //端点の距離を取得する．
                Line line = pipe.GetJointToJointLine();

                // The end points run from joint to joint, not along the raw segment ends.
                this.StartPoint = line.S;

                this.EndPoint = line.E;

                // These flags only record whether a socket connects at each end; the connected
                // item itself is not stored.
                ChainedItem join = fent.get_ChainedItem(SocketConnector.HeadIn);

                if (join != null)
                {
                    if (join.ConnectEnd)
                    {
                        this.ConnectEndBefore = true;
                    }
                }

                ChainedItem join2 = fent.get_ChainedItem(SocketConnector.HeadOut);

                if (join2 != null)
                {
                    if (join2.ConnectEnd)
                    {
                        this.ConnectEndNext = true;
                    }
                }

                //杭
                DbEntities dic = pipe.GetWedges();

                if (dic != null)
                {
                    // Wedges remains null when the pipe has no wedge entities, which Equals treats
                    // the same as an empty list.
                    if (dic.Count > 0)
                    {
                        this.Wedges = new List<FabricateWedgeJoint>();

                        foreach (DbEntity ent in dic.Values)
                        {
                            FacilityEntity join3 = ent as FacilityEntity;

                            if (join3 != null)
                            {
                                FabricateWedgeJoint wedge = new FabricateWedgeJoint();

                                // A wedge is kept only when its Set succeeds.
                                if (wedge.Set(join3, pipe, mat2))
                                {
                                    this.Wedges.Add(wedge);
                                }
                            }
                        }
                    }
                }

                //頂点座標を求める．
                DbEntities dic2 = pipe.GetBendRouteEntities();

                // These lists are built for every pipe, bent or not; Equals compares them only
                // when Bend is true.
                this.BendVectors = new List<Point>();

                this.BendRadii = new List<double>();

                // The flag makes only the first Pipe segment in the route able to set
                // ConnectEndBefore.
                bool first = false;

                foreach (DbEntity ent in dic2.Values)
                {
                    Pipe pent = ent as Pipe;

                    if (pent != null)
                    {
                        Point spt = pent.StartPoint;

                        Point sptConv = spt;

                        Point ept = pent.EndPoint;

                        Point eptConv = ept;

                        // Only the segment direction (end minus start) is stored, converted by
                        // mat2; the absolute position is dropped.
                        Point v = eptConv - sptConv;

                        Point vConv = v * mat2;

                        this.BendVectors.Add(vConv);

                        if (!first)
                        {
                            ChainedItem pentChainS = pent.get_ChainedItem(SocketConnector.HeadIn);

                            if (pentChainS != null)
                            {
                                if (pentChainS.ConnectEnd)
                                {
                                    this.ConnectEndBefore = true;
                                }
                            }

                            first = true;
                        }

                        ChainedItem pentChainE = pent.get_ChainedItem(SocketConnector.HeadOut);

                        // Each Pipe segment overwrites this flag, so the last one in the route
                        // decides ConnectEndNext, including clearing a true set earlier from the
                        // pipe's own HeadOut.
                        if (pentChainE != null && pentChainE.ConnectEnd)
                        {
                            this.ConnectEndNext = true;
                        }
                        else
                        {
                            this.ConnectEndNext = false;
                        }
                    }
                    else
                    {
                        PipeBend bent = ent as PipeBend; //直管以外の円弧の場合

                        // Only PipeBend arcs add a radius; other non-pipe route entities are
                        // skipped here.
                        if (bent != null)
                        {
                            this.BendRadii.Add(bent.BendRadius);
                        }
                    }
                }
            }                
            else
            {
                //エルボ系
                ContainerNode cn = fent.GetContainerNode();

                // Non-pipe entities take their end points from the container node's movement line,
                // and their bend lists and wedges stay as they were.
                if (cn != null)
                {
                    Line line = cn.Movement.GetLine();

                    this.StartPoint = line.S;

                    this.EndPoint = line.E;
                }
            }
            
            if (pipe != null)
            {
                // Bent routes and the flexible and refrigerant pipe types are flagged as bent,
                // which turns on the bend-list comparison in Equals.
                if (pipe.IsBendRoute() || pipe.EntityTypeName == "Facility.Pipe.FlexiblePipe" || pipe.EntityTypeName == "Facility.Pipe.RefrigerantPipe")
                {
                    this.Bend = true;
                }
            }

            if (fent.PartsID != null)
            {
                PartsFullID = fent.PartsID.FullID;
            }

            //メソッド系プロパティ
            this.MethodWeld = fent.MethodDBWeld;
            // Method strings are copied as they are, nulls included, and Equals compares them one
            // by one.
            this.MethodFlare = fent.MethodDBFlare;
            this.MethodGrooving = fent.MethodDBGrooving;
            this.MethodExpansion = fent.MethodDBExpansion;
            this.MethodClincher = fent.MethodDBClincher;
            this.MethodBend = fent.MethodDBBend;
            this.MethodBurring = fent.MethodDBBurring;
        }

        /// <summary>
        /// Builds nipple data: lengths stay 0, the whole weight comes from 重量, the name comes from
        /// 通称, and the size comes from the inlet socket.
        /// </summary>
        public void SetNipple(FacilityEntity fent)
        {
            string buf = null;

            // Clear runs here too, so a direct call does not need Set first.
            this.Clear();

            if (fent == null)
            {
                return;
            }

            this.ID = fent.ID;
            this.Nipple = true;
            //ウエルド長さだが あまり意味はない。

            this.LengthCenterLines = 0;

            this.LengthRealLines = 0;

            // WeightKg returns this value unchanged because Nipple is true.
            if (fent.GetParameter("重量", ref buf))
            {
                this.WeighRatio = StringConvert.ToDouble(buf);
            }
            if (fent.GetPartsData("通称", ref buf))
            {
                Name = buf;
            }
            if (fent.GetPartsData("略号", ref buf))
            {
                Code = buf;
            }

            if (fent.get_ChainedItem(SocketConnector.HeadIn) != null)
            {
                // Size is Value1 of the HeadIn socket's size and stays 0 when there is no inlet
                // socket.
                this.Size = fent.get_ChainedItem(SocketConnector.HeadIn).Size.Value1;
            }

            string sizeText = fent.GetFabricateSizeText();

            this.SizeWithUnit = sizeText;

            if (fent.PartsID != null)
            {
                PartsFullID = fent.PartsID.FullID;
            }
        }

        /// <summary>
        /// Always builds a plain FabricatePipe, so overrides are what keep a subclass type in a
        /// copy.
        /// </summary>
        public virtual FabricatePipe Clone()
        {
            FabricatePipe dst = new FabricatePipe();

            dst.Name = this.Name;
            dst.Code = this.Code;
            dst.LengthCenterLines = this.LengthCenterLines;
            dst.LengthCenterLinesToFlange = this.LengthCenterLinesToFlange;
            dst.LengthRealLines = this.LengthRealLines;
            dst.WeighRatio = this.WeighRatio;
            dst.Size = this.Size;
            dst.SizeWithUnit = this.SizeWithUnit;

            dst.StartPoint = this.StartPoint;
            dst.EndPoint = this.EndPoint;

            dst.PartsFullID = this.PartsFullID;

            dst.ID = this.ID;

            dst.Bend = this.Bend;

            if (this.BendVectors != null)
            {
                // New lists are made, so adding or removing items in the copy does not change this
                // instance's lists.
                dst.BendVectors = new List<Point>(this.BendVectors);
            }

            if (this.BendRadii != null)
            {
                dst.BendRadii = new List<double>(this.BendRadii);
            }

            dst.Nipple = this.Nipple;
            dst.ConnectEndBefore = this.ConnectEndBefore;
            dst.ConnectEndNext = this.ConnectEndNext;

            if (this.Wedges != null)
            {
                // Each wedge is cloned, so the copy's wedges are separate FabricateWedgeJoint
                // objects.
                dst.Wedges = new List<FabricateWedgeJoint>();

                for (int i = 0; i < this.Wedges.Count; i++)
                {
                    dst.Wedges.Add(this.Wedges[i].Clone());
                }
            }

            //メソッド系プロパティ
            dst.MethodWeld = this.MethodWeld;
            dst.MethodFlare = this.MethodFlare;
            dst.MethodGrooving = this.MethodGrooving;
            dst.MethodExpansion = this.MethodExpansion;
            dst.MethodClincher = this.MethodClincher;
            dst.MethodBend = this.MethodBend;
            dst.MethodBurring = this.MethodBurring;

            return dst;
        }

        /// <summary>
        /// LengthCenterLinesToFlange, ID, SizeWithUnit, StartPoint and EndPoint are not compared;
        /// numeric fields use Calc tolerance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            FabricatePipe dst = obj as FabricatePipe;

            if (dst == null)
            {
                return false;
            }

            // Cheap field checks come first so most unequal pairs return before the list work.
            if (this.Nipple != dst.Nipple)
            {
                return false;
            }

            if (this.Name != dst.Name)
            {
                return false;
            }
            if (this.Code != dst.Code)
            {
                return false;
            }

            if (!Calc.IsNearValue(this.LengthCenterLines , dst.LengthCenterLines))
            {
                return false;
            }

            if (!Calc.IsNearValue(this.LengthRealLines, dst.LengthRealLines))
            {
                return false;
            }

            if (!Calc.IsNearValue(this.WeighRatio , dst.WeighRatio))
            {
                return false;
            }


            if (!Calc.IsNearValue(this.Size, dst.Size))
            {
                return false;
            }

            if (this.PartsFullID != dst.PartsFullID)
            {
                return false;
            }

            if (this.ConnectEndBefore != dst.ConnectEndBefore)
            {
                return false;
            }

            if (this.ConnectEndNext != dst.ConnectEndNext)
            {
                return false;
            }

            if (this.Wedges != null)
            {
                if ( dst.Wedges != null)
                {
                    if (this.Wedges.Count != dst.Wedges.Count)
                    {
                        return false;
                    }

                    // Both lists are sorted in place with CompareTo before the pairwise check,
                    // which reorders the Wedges of both objects.
                    this.Wedges.Sort();

                    dst.Wedges.Sort();

                    for (int i = 0; i < this.Wedges.Count; i++)
                    {
                        if (!this.Wedges[i].Equals(dst.Wedges[i]))
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                // A null list and an empty list count as equal, but null against a non-empty list
                // does not.
                if (dst.Wedges != null)
                {
                    if (dst.Wedges.Count > 0)
                    {
                        return false;
                    }
                }
            }

            if (this.Wedges != null)
            {
                if (this.Wedges.Count > 0)
                {
                    if (dst.Wedges == null)
                    {
                        return false;
                    }
                }
            }

            if (this.Bend != dst.Bend)
            {
                return false;
            }


            // Bend vectors and radii are compared index by index, so order counts and both sides
            // need non-null lists of equal length.
            if (this.Bend)
            {
                if (this.BendVectors == null || this.BendRadii == null || dst.BendVectors == null || dst.BendRadii == null)
                {
                    return false;
                }

                if (this.BendVectors.Count != dst.BendVectors.Count)
                {
                    return false;
                }

                if (this.BendRadii.Count != dst.BendRadii.Count)
                {
                    return false;
                }

                for (int i = 0; i < this.BendVectors.Count; i++)
                {
                    Point dp = dst.BendVectors[i];
                    Point thisp = this.BendVectors[i];

                    if (!thisp.IsNear(dp))
                    {
                        return false;
                    }
                }

                for (int i = 0; i < this.BendRadii.Count; i++)
                {
                    if (!Calc.IsNearValue(this.BendRadii[i], dst.BendRadii[i]))
                    {
                        return false;
                    }
                }
            }

            // Plain string equality, so null and an empty string count as different.
            if (this.MethodWeld != dst.MethodWeld)
            {
                return false;
            }
            if (this.MethodFlare != dst.MethodFlare)
            {
                return false;
            }
            if (this.MethodGrooving != dst.MethodGrooving)
            {
                return false;
            }
            if (this.MethodExpansion != dst.MethodExpansion)
            {
                return false;
            }
            if (this.MethodClincher != dst.MethodClincher)
            {
                return false;
            }
            if (this.MethodBend != dst.MethodBend)
            {
                return false;
            }
            if (this.MethodBurring != dst.MethodBurring)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// この配管に打たれた杭の枝配管IDを取得する
        /// </summary>
        /// <returns>枝配管IDの一覧</returns>
        public List<uint> GetWedgeBranchRouteIDs()
        {
            // When Wedges is null an empty list is returned.
            List<uint> ret = new List<uint>();

            List<FabricateWedgeJoint> wedges = this.Wedges;

            if (wedges != null)
            {
                // Sorting in place leaves Wedges in distance order for later callers as well.
                wedges.Sort();

                foreach (FabricateWedgeJoint wedge in wedges)
                {
                    // Wedges without a branch contribute 0, so the result has one entry for each
                    // wedge, in route order.
                    ret.Add(wedge.BranchPipeID);
                }

                return ret;
            }

            return ret;
        }
        #endregion メソッド
    }
}
