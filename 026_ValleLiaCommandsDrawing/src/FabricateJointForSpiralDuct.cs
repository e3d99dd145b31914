/*
 * Builds spiral-duct joint records for the fabrication table from facility entities. Both
 * single-entity Set overloads fill the inherited joint data through SetFabricateJoint. They then
 * copy the systematic numbers, duct thickness, duct unit and nipple flag, and take a code from
 * SetCodeForSpiralDuct. The list-taking Set makes one entity of a joint chain this instance's own
 * joint and wraps the rest, plus any overlapping joints, in new instances under FollowJoints and
 * OverJoints. SetFlexibleDuct records a flexible duct as direction-and-length pairs taken from its
 * pipes and bends. Clone copies nested joints recursively, and Equals compares size, weight,
 * thickness, code, duct unit, segment lengths, names and overlapping joints.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 製作表用情報継手クラス　スパイラルダクト版
    /// </summary>
    public class FabricateJointForSpiralDuct : FabricateJoint
    {
        /// <summary>
        /// One entry per flexible-duct segment: Item1 is the end-minus-start direction vector and
        /// Item2 the segment length. It is null after Clear, and each Set overload creates an empty
        /// list if none exists.
        /// </summary>
        private List<Tuple<Point, double>> flexibleDuctBend;
        /// <summary>
        /// Duct unit taken from the source entity; null until a Set succeeds. Clone copies it
        /// through its own Clone, and Equals compares it with IsEquals.
        /// </summary>
        private FabricateDuctUnit fabricateDuctUnit = null;

        /// <summary>
        /// システマティック用番号
        /// </summary>
        public int SystematicNumber;

        /// <summary>
        /// システマティック用継手番号
        /// </summary>
        public uint SystematicJointNumber = 0;

        /// <summary>
        /// 厚さ
        /// </summary>
        public double Thickness = 0.0;

        /// <summary>
        /// ニップルか否か
        /// </summary>
        public bool IsNipple = false;

        /// <summary>
        /// フレキシブルダクト
        /// </summary>
        public bool IsFlexibleDuct = false;

        /// <summary>
        /// フレキシブルダクトベントリスト
        /// </summary>
        public List<Tuple<Point, double>> FlexibleDuctBend
        {
            // Returns the held list itself rather than a copy, so items a caller adds become part
            // of this joint's data.
            get { return flexibleDuctBend; }
        }

        /// <summary>
        /// 製作情報ダクトユニット
        /// </summary>
        public FabricateDuctUnit FabricateSpiralDuctUnit
        {
            get { return fabricateDuctUnit; }
        }

        /// <summary>
        /// クリア
        /// </summary>
        public override void Clear()
        {
            // Base fields are reset first and the spiral-duct fields afterwards. SystematicNumber
            // goes to -1 here, whereas a newly constructed instance starts at 0.
            base.Clear();

            this.flexibleDuctBend = null;
            this.SystematicNumber = -1;
            this.SystematicJointNumber = 0;
            this.Thickness = 0.0;
            IsNipple = false;
            IsFlexibleDuct = false;
        }

        /// <summary>
        /// 配管部品パーツと継ぎ手パーツよりセット
        /// </summary>
        public override void Set(List<FacilityEntity> fents, FacilityEntity pipe, PartsSubSetPipeJoiningMethod jMethod, Matrix pipeMat, List<FacilityEntity> overJoints)
        {
            // A null list returns at once, leaving even Method unchanged.
            if (fents == null)
            {
                return;
            }

            // With a null jMethod, Method and ConnectTypeName keep their previous values.
            if (jMethod != null)
            {
                this.Method = jMethod.Method;

                // 突合せのみ継手なし
                if (fents.Count == 0)
                {
                    // An empty entity list with a joining method gives only this fixed connection
                    // type name; no joint data is set.
                    ConnectTypeName = "突合せ溶接";
                }
            }

            // 前のジョイントセットをセットする。なければ突合せ
            FacilityEntity topJoint = null;
            bool overSet = false;
            if (fents.Count > 0)
            {
                // The last entity in the chain is the candidate for this instance's own joint.
                topJoint = fents[fents.Count-1];
                var cn = topJoint.GetContainerNode();
                // overSet is true when the candidate has no container node, or its node is not its
                // own parent, and neither the pipe is a nipple nor the candidate a nipple notch.
                // In that case the candidate is not set here and becomes a follow joint like the
                // others. Example with three entities: if overSet is false, entity 2 is set on
                // this instance and entities 0 and 1 go to FollowJoints. If it is true, all three
                // go to FollowJoints.
                if ((cn == null || cn != cn.ParentNode) && !pipe.IsNipple() && !topJoint.IsNippleNotch())
                {
                    overSet = true;
                }
                else
                {
                    this.Set(fents[fents.Count-1], pipe, jMethod, pipeMat);
                }
            }

            // 他の継手をセットする
            for (var i = 0; i < fents.Count; i++)
            {
                // Skips the last entity only when it has already been set on this instance.
                if (i == fents.Count-1 && !overSet)
                {
                    break;
                }

                // FollowJoints is created lazily, so it stays null when the chain holds a single
                // entity that became this instance's own joint.
                if (this.FollowJoints == null)
                {
                    this.FollowJoints = new List<FabricateJoint>();
                }

                var fj = new FabricateJointForSpiralDuct();
                // Entities whose Set returns false are dropped without notice.
                if (fj.Set(fents[i], pipe, jMethod, pipeMat))
                {
                    this.FollowJoints.Add(fj);
                }
            }

            // 重なり継手をセットする
            if (overJoints != null)
            {
                // Each overlapping joint is built with the same pipe, joining method and matrix as
                // the main chain.
                for (var i = 0; i < overJoints.Count; i++)
                {
                    if (this.OverJoints == null)
                    {
                        this.OverJoints = new List<FabricateJoint>();
                    }
                    var fj = new FabricateJointForSpiralDuct();
                    if (fj.Set(overJoints[i], pipe, jMethod, pipeMat))
                    {
                        this.OverJoints.Add(fj);
                    }
                }
            }
        }

        /// <summary>
        /// 継手パーツよりセット
        /// </summary>
        public override bool Set(FacilityEntity fent)
        {
            // When the base fill fails, none of the spiral-duct fields are touched.
            if (!this.SetFabricateJoint(fent))
            {
                return false;
            }

            // An existing list is kept, so segments recorded earlier on this instance remain.
            if (this.flexibleDuctBend == null)
            {
                this.flexibleDuctBend = new List<Tuple<Point, double>>();
            }

            this.SystematicNumber = fent.SystematicNumber;
            this.SystematicJointNumber = (uint)fent.SystematicJointNumber;
            this.Thickness = fent.GetDuctThickness();
            // Called after Thickness is assigned because SetCodeForSpiralDuct overwrites it with
            // -1 for VAV/CAV, canvas and damper entities. Swapping these two lines would lose that
            // marker.
            this.SetCodeForSpiralDuct(fent);
            this.fabricateDuctUnit = fent.GetFabricateDuctUnit();
            this.IsNipple = fent.IsNipple();

            return true;
        }

        /// <summary>
        /// 配管部品パーツと継手パーツよりセット
        /// </summary>
        public override bool Set(FacilityEntity fent, FacilityEntity pipe, PartsSubSetPipeJoiningMethod jMethod, Matrix pipeMat)
        {
            // Same steps as the single-entity overload, except the base fill also receives the
            // pipe, joining method and pipe matrix.
            if (!this.SetFabricateJoint(fent, pipe, jMethod, pipeMat))
            {
                return false;
            }

            if (this.flexibleDuctBend == null)
            {
                this.flexibleDuctBend = new List<Tuple<Point, double>>();
            }

            this.SystematicNumber = fent.SystematicNumber;
            this.SystematicJointNumber = (uint)fent.SystematicJointNumber;
            this.Thickness = fent.GetDuctThickness();
            this.SetCodeForSpiralDuct(fent);
            this.fabricateDuctUnit = fent.GetFabricateDuctUnit();
            this.IsNipple = fent.IsNipple();

            return true;
        }

        /// <summary>
        /// 結合ダクト(フレキシブルダクト)よりセット
        /// </summary>
        public bool SetFlexibleDuct(DbEntities fents)
        {
            // Clears first, so flexibleDuctBend starts null and IsFlexibleDuct false. The result
            // then reflects only this entity set.
            Clear();

            if (fents == null)
            {
                return false;
            }

            FacilityEntity fent = null;
            // Only Pipe and PipeBend entities contribute; all others are ignored.
            foreach (DbEntity dbEntity in fents)
            {
                if (dbEntity is Pipe pipe)
                {
                    // The first segment, in enumeration order, with a positive SystematicNumber
                    // becomes the entity that supplies the joint data.
                    if (fent == null && pipe.SystematicNumber > 0)
                    {
                        fent = pipe;
                    }

                    if (FlexibleDuctBend == null)
                    {
                        flexibleDuctBend = new List<Tuple<Point, double>>();
                    }

                    Point p0 = pipe.StartPoint;
                    Point p1 = pipe.EndPoint;
                    // Only this vector's magnitude is used later by Equals; its direction is
                    // stored but not compared.
                    Point toDirection = p1 - p0;
                    FlexibleDuctBend.Add(new Tuple<Point, double>(toDirection, pipe.Length));
                    IsFlexibleDuct = true;
                }
                else if (dbEntity is PipeBend bend)
                {
                    if (fent == null && bend.SystematicNumber > 0)
                    {
                        fent = bend;
                    }

                    if (FlexibleDuctBend == null)
                    {
                        flexibleDuctBend = new List<Tuple<Point, double>>();
                    }

                    // For a bend, the segment runs from the point of chained item 1 to the point
                    // of chained item 2.
                    var p0 = bend.get_ChainedItem(1).Point;
                    var p1 = bend.get_ChainedItem(2).Point;
                    var  toDirection =  p1 - p0;

                    FlexibleDuctBend.Add(new Tuple<Point, double>(toDirection, bend.Length));
                    IsFlexibleDuct = true;
                }
            }

            // Returns false when no segment has a positive systematic number. The segments and
            // IsFlexibleDuct collected above remain set in that case.
            if (fent == null)
            {
                return false;
            }

            if (!this.SetFabricateJoint(fent))
            {
                return false;
            }

            this.SystematicNumber = fent.SystematicNumber;
            this.SystematicJointNumber = (uint)fent.SystematicJointNumber;
            this.Thickness = fent.GetDuctThickness();
            this.SetCodeForSpiralDuct(fent);
            this.fabricateDuctUnit = fent.GetFabricateDuctUnit();
            // A flexible duct is never marked as a nipple, whatever the chosen entity reports.
            this.IsNipple = false;

            return true;
        }

        /// <summary>
        /// クローンクラス作成
        /// </summary>
        public override FabricateJoint Clone()
        {
            var fj = new FabricateJointForSpiralDuct();
            fj.Name = this.Name;
            fj.Code = this.Code;
            fj.Size = this.Size;
            fj.ShapeType = this.ShapeType;
            fj.Weight = this.Weight;
            fj.ID = this.ID;
            fj.ProcessingMethod = this.ProcessingMethod;
            fj.Angle = this.Angle;
            fj.PortNo = this.PortNo;
            fj.ConnectTypeName = this.ConnectTypeName;
            fj.JointName = this.JointName;
            fj.LongName = this.LongName;
            fj.SizeWithUnit = this.SizeWithUnit;
            fj.Method = this.Method;
            fj.Wedge = this.Wedge;
            fj.Flange = this.Flange;
            fj.Vector = this.Vector;
            // Follow and overlapping joints are cloned recursively, so the clone gets its own
            // joint tree.
            if (this.FollowJoints != null)
            {
                fj.FollowJoints = new List<FabricateJoint>();
                for (var i = 0; i < this.FollowJoints.Count; i++)
                {
                    var fjClone = this.FollowJoints[i] as FabricateJointForSpiralDuct;
                    fj.FollowJoints.Add(fjClone.Clone());
                }
            }
            if (this.OverJoints != null)
            {
                fj.OverJoints = new List<FabricateJoint>();
                for (var i = 0; i < this.OverJoints.Count; i++)
                {
                    var fjClone = this.OverJoints[i] as FabricateJointForSpiralDuct;
                    fj.OverJoints.Add(fjClone.Clone());
                }
            }
            // The clone gets a new list holding the same tuple instances; Tuple itself cannot be
            // modified after creation.
            if (this.flexibleDuctBend != null)
            {
                var otl = new List<Tuple<Point, double>>();
                fj.flexibleDuctBend = otl;
                otl.AddRange(this.flexibleDuctBend);
            }
            fj.IsFlexibleDuct = this.IsFlexibleDuct;
            fj.Thickness = this.Thickness;
            // The duct unit is cloned as well, so the copy does not share it with this instance.
            var fdu = this.fabricateDuctUnit;
            if (fdu != null)
            {
                var fduClone = fdu as FabricateDuctUnit;
                fj.fabricateDuctUnit = fduClone.Clone();
            }
            fj.SystematicNumber = this.SystematicNumber;
            fj.SystematicJointNumber = this.SystematicJointNumber;
            fj.IsNipple = this.IsNipple;

            return fj;
        }

        /// <summary>
        /// 等値比較
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var other = obj as FabricateJointForSpiralDuct;
            if (other == null)
            {
                return false;
            }

            if (this.Size != other.Size)
            {
                return false;
            }
            // Weight is compared with Calc.IsNearValue tolerance, while Size, Thickness and Code
            // must match exactly.
            if (!Calc.IsNearValue(this.Weight, other.Weight))
            {
                return false;
            }
            if (this.Thickness != other.Thickness)
            {
                return false;
            }
            if (this.Code != other.Code)
            {
                return false;
            }
            // Two null duct units count as equal; if only one side is null, the joints are
            // unequal.
            if (this.fabricateDuctUnit != null && other.fabricateDuctUnit != null)
            {
                var fdu = other.fabricateDuctUnit;
                if (!this.fabricateDuctUnit.IsEquals(fdu))
                {
                    return false;
                }
            }
            else if (this.fabricateDuctUnit != null || other.fabricateDuctUnit != null)
            {
                return false;
            }
            // A bend list on only one side makes the joints unequal.
            if (this.flexibleDuctBend != null && other.flexibleDuctBend == null
                || this.flexibleDuctBend == null && other.flexibleDuctBend != null)
            {
                return false;
            }

            if (this.flexibleDuctBend != null)
            {
                if (this.flexibleDuctBend.Count != other.flexibleDuctBend.Count)
                {
                    return false;
                }
                bool v1 = true;
                // Compares segments by index, using the magnitude of each direction vector and the
                // length. Two segments of equal length pointing different ways therefore compare
                // equal. Once v1 becomes false it stays false for the rest of the loop.
                for (var i = 0; i < this.flexibleDuctBend.Count; i++)
                {
                    if (!Calc.IsNearValue(this.flexibleDuctBend[i].Item1.Length(),
                        other.flexibleDuctBend[i].Item1.Length()))
                    {
                        v1 = false;
                    }
                    else
                    {
                        v1 = v1 && Calc.IsNearValue(this.flexibleDuctBend[i].Item2,
                            other.flexibleDuctBend[i].Item2);
                    }
                }

                if (!v1)
                {
                    return false;
                }
            }
            if (this.JointName != other.JointName)
            {
                return false;
            }
            if (this.LongName != other.LongName)
            {
                return false;
            }
            // Overlapping joints must match one to one in the same order. FollowJoints, ID, Method
            // and ConnectTypeName are not compared.
            if (this.OverJoints != null)
            {
                if (other.OverJoints != null && this.OverJoints.Count == other.OverJoints.Count)
                {
                    for (var i = 0; i < this.OverJoints.Count; i++)
                    {
                        if (!this.OverJoints[i].Equals(other.OverJoints[i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (other.OverJoints != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 指定した重なり継手IDを含んでいるかどうか
        /// </summary>
        public bool ContainsOverJointID(uint id)
        {
            // Linear scan of the overlapping joints by ID; returns false when there are none.
            if (this.OverJoints != null)
            {
                for (var i = 0; i < this.OverJoints.Count; i++)
                {
                    if (this.OverJoints[i].ID == id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// コードをセットする
        /// </summary>
        public void SetCodeForSpiralDuct(FacilityEntity fent)
        {
            // Size is taken from AggregateSize for every entity type before a code is chosen.
            Size = fent.AggregateSize;

            // コードをセットする
            if (fent.IsSilentElbow() == true)
            {
                // With T16 set, the thickness from GetDuctThicknessT16 is appended in parentheses
                // after a "t". For example, item name A with thickness 0.8 gives "A(t0.8)".
                if (fent.T16)
                {
                    var thickness = fent.GetDuctThicknessT16();
                    Code = fent.PartsItemName + "(t" + thickness.ToString() + ")";
                }
                else
                {
                    Code = fent.PartsItemName;
                }
            }
            else if (fent.IsSilencer() == true)
            {
                Code = fent.PartsItemName;
            }
            else if (fent.EntityType == "Facility.AirVolume.VAV" || fent.EntityType == "Facility.AirVolume.CAV")
            {
                Code = fent.PartsItemName;
                // -1 is written to Thickness for VAV/CAV, canvas and damper entities, replacing
                // the duct thickness set by the caller.
                Thickness = -1.0;
            }
            else if (fent.IsCanvas())
            {
                if (fent.IsDesignSymbol() == true)
                {
                    Code = fent.DesignSymbolName;
                }
                else
                {
                    Code = fent.PartsItemName;
                }
                Thickness = -1.0;
            }
            else if (fent.EntityType == "Facility.ShortPipe.ShortPipe")
            {
                // Code is assigned only when the entity really is a ShortPipe instance. Otherwise
                // the previous Code is kept.
                string code = fent.GetPartsIDLanguageTranslateText("Facility.ShortPipe.ShortPipe");
                if (fent is ShortPipe shortPipe)
                {
                    if (shortPipe.InnerFlange)
                    {
                        if (fent.T16)
                        {
                            var thickness = fent.GetDuctThicknessT16();
                            // An inner flange appends a fixed label in parentheses, joined to the
                            // T16 thickness when T16 is set.
                            code += string.Format("({0}・t" + thickness.ToString() + ")", "内法兰");
                        }
                        else
                        {
                            code += string.Format("({0})", "内法兰");
                        }
                    }
                    else
                    {
                        if (fent.T16)
                        {
                            var thickness = fent.GetDuctThicknessT16();
                            code += "(t" + thickness.ToString() + ")";
                        }
                    }
                    Code = code;
                }
            }
            else if (fent.IsEdgeWovenWire())
            {
                var code = fent.DesignSymbolName;
                // An empty or null design symbol name falls back to a named parameter value.
                if (string.IsNullOrEmpty(code))
                {
                    Code = fent.GetParameter("名称");
                }
                else
                {
                    Code = code;
                }
            }
            else if (fent.IsNipple() == true)
            {
                Code = fent.AggregateModelNumber;
            }
            else
            {
                string partsSubSetCode = null;
                // The PartsSubSetCode parameter is used when the entity has one; otherwise the
                // aggregate item is used.
                if (fent.GetParameter("PartsSubSetCode", ref partsSubSetCode))
                {
                    Code = partsSubSetCode;
                }
                else
                {
                    Code = fent.AggregateItem;
                }
                if (fent.EntityType == "Facility.Damper.Damper")
                {
                    Thickness = -1.0;
                }
            }
        }
    }
}
