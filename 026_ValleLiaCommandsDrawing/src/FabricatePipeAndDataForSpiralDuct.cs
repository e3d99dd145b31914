/*
 * Provides the spiral-duct versions of the fabrication-table pipe record and of the data record
 * that pairs a pipe with its two end joints. FabricatePipeForSpiralDuct adds duct thickness to the
 * inherited set, clone and comparison. FabricateDataForSpiralDuct creates its pipe and both end
 * joints as spiral-duct types. Its Set methods ask a pipe entity's GetJoints for the joint chains
 * at its ends and pass a matching chain to FabricateJointForSpiralDuct.Set. Clone and Equals
 * delegate to the pipe and the joints and cast the joints to the spiral-duct type.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using System.Collections.Generic;
using System.Runtime.InteropServices;
// A purpose's FlowDirection values under the name this file gives them.
using FlowDirection = ValleLia.Commands.Drawing.PipeFlowDirection;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 製作表用情報管クラス　スパイラルダクト版
    /// </summary>
    public class FabricatePipeForSpiralDuct : FabricatePipe
    {
        /// <summary>
        /// 厚さ
        /// </summary>
        public double Thickness = 0.0;

        /// <summary>
        /// クリア
        /// </summary>
        public override void Clear()
        {
            // Base fields are reset before the thickness.
            base.Clear();

            this.Thickness = 0.0;
        }

        /// <summary>
        /// クローンクラス作成
        /// </summary>
        public override FabricatePipe Clone()
        {
            // Copies each listed field into a new instance.
            var fp = new FabricatePipeForSpiralDuct();
            fp.Name = this.Name;
            fp.Code = this.Code;
            fp.LengthCenterLines = this.LengthCenterLines;
            fp.LengthRealLines = this.LengthRealLines;
            fp.WeighRatio = this.WeighRatio;
            fp.Size = this.Size;
            fp.SizeWithUnit = this.SizeWithUnit;
            fp.StartPoint = this.StartPoint;
            fp.EndPoint = this.EndPoint;
            fp.PartsFullID = this.PartsFullID;
            fp.ConnectEndBefore = this.ConnectEndBefore;
            fp.ConnectEndNext = this.ConnectEndNext;
            fp.Thickness = this.Thickness;
            return fp;
        }

        /// <summary>
        /// 等値比較
        /// </summary>
        public override bool Equals(object obj)
        {
            // Name, Code, PartsFullID, the connect-end flags and Thickness must match exactly.
            // Lengths, weight ratio and size use Calc.IsNearValue tolerance. StartPoint, EndPoint
            // and SizeWithUnit are not compared.
            if (obj == null)
            {
                return false;
            }
            var otherFabricatePipe = obj as FabricatePipeForSpiralDuct;
            if (otherFabricatePipe == null)
            {
                return false;
            }

            // 値を比較
            var name = otherFabricatePipe.Name;
            var code = otherFabricatePipe.Code;
            var lengthCenterLines = otherFabricatePipe.LengthCenterLines;
            var lengthRealLines = otherFabricatePipe.LengthRealLines;
            var weighRatio = otherFabricatePipe.WeighRatio;
            var size = otherFabricatePipe.Size;
            var fullID = otherFabricatePipe.PartsFullID;
            var conectEndBefore = otherFabricatePipe.ConnectEndBefore;
            var conectEndNext = otherFabricatePipe.ConnectEndNext;
            var thickness = otherFabricatePipe.Thickness;

            if (this.Name != name)
            {
                return false;
            }
            if (this.Code != code)
            {
                return false;
            }
            if (!Calc.IsNearValue(this.LengthCenterLines, lengthCenterLines))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.LengthRealLines, lengthRealLines))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.WeighRatio, weighRatio))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.Size, size))
            {
                return false;
            }
            if (this.PartsFullID != fullID)
            {
                return false;
            }
            if (this.ConnectEndBefore != conectEndBefore)
            {
                return false;
            }
            if (this.ConnectEndNext != conectEndNext)
            {
                return false;
            }

            if (this.Thickness != thickness)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 配管部品パーツよりセットする
        /// </summary>
        public override void Set(FacilityEntity fent)
        {
            // The base fill runs first; thickness is then read from the same entity.
            base.Set(fent);
            Thickness = fent.GetDuctThickness();
        }
    }

    /// <summary>
    /// Data record holding one spiral-duct pipe and the joints at its before and next ends.
    /// </summary>
    public class FabricateDataForSpiralDuct : FabricateData
    {
        /// <summary>
        /// 製作表情報
        /// </summary>
        public FabricateDataForSpiralDuct() : base()
        {
            // Replaces the base-created objects with spiral-duct types. The casts in the typed
            // properties, Clone, Equals and SetFlexibleDuct rely on this.
            this.Pipe = new FabricatePipeForSpiralDuct();
            this.BeforeJoint = new FabricateJointForSpiralDuct();
            this.NextJoint = new FabricateJointForSpiralDuct();
        }

        /// <summary>
        /// 端部の継ぎ手を取得するための情報
        /// </summary>
        public FabricateJointForSpiralDuct BeforeJointForSpiralDuct
        {
            get
            {
                // Yields null if a joint of another type was assigned through the base BeforeJoint
                // property.
                return this.BeforeJoint as FabricateJointForSpiralDuct;
            }
            set
            {
                this.BeforeJoint = value;
            }
        }

        /// <summary>
        /// 端部の継ぎ手を取得するための情報
        /// </summary>
        public FabricateJointForSpiralDuct NextJointForSpiralDuct
        {
            get
            {
                return this.NextJoint as FabricateJointForSpiralDuct;
            }
            set
            {
                this.NextJoint = value;
            }
        }

        /// <summary>
        /// 配管部品パーツと継手パーツよりセット
        /// </summary>
        public override bool Set(FacilityEntity fent, FacilityEntity pipe)
        {
            if (fent == null || pipe == null) 
            {
                return false;
            }

            List<FacilityEntity> entities = null;
            List<FacilityEntity> overEntities = null;
            PartsSubSetPipeJoiningMethod prevMethod = null, nextMethod = null;
            FacilityEntity prevJoint = null, nextJoint = null;
            Matrix prevTrans = default(Matrix), nextTrans = default(Matrix);
            List<FacilityEntity> over = null, jugged = null;
            // GetJoints fills the ref lists. As used below, entities pairs with nextJoint,
            // nextMethod, nextTrans and over, and overEntities pairs with prevJoint, prevMethod,
            // prevTrans and jugged.
            if (pipe.GetJoints(ref entities, ref overEntities, ref nextMethod, ref prevMethod, ref nextJoint, ref prevJoint,
                ref nextTrans, ref prevTrans, ref over, ref jugged, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Standard, true))
            {
                if (entities != null)
                {
                    // When fent is in the first chain, that whole chain is set on BeforeJoint and
                    // the method returns at the first matching ID.
                    foreach (var en in entities)
                    {
                        if (en.ID == fent.ID)
                        {
                            BeforeJoint.Set(entities, nextJoint, nextMethod, nextTrans, over);

                            // このデータでセットした継ぎ手は重なり継ぎ手は必要ないのでクリアする
                            if (BeforeJoint.FollowJoints != null && BeforeJoint.FollowJoints.Count > 0)
                            {
                                // Runs only when follow joints exist; the matched ID is passed to
                                // ClearFollowJoints and the overlapping joints are cleared.
                                BeforeJoint.ClearFollowJoints(en.ID);
                                BeforeJoint.ClearOverJoints();
                            }

                            return true;
                        }
                    }

                    // The second chain is searched only after no match in the first chain, and
                    // only when the first list was non-null.
                    foreach (var en in overEntities)
                    {
                        if (en.ID == fent.ID)
                        {
                            BeforeJoint.Set(overEntities, prevJoint, prevMethod, prevTrans, jugged);

                            // このデータでセットした継ぎ手は重なり継ぎ手は必要ないのでクリアする
                            if (BeforeJoint.FollowJoints != null && BeforeJoint.FollowJoints.Count > 0)
                            {
                                BeforeJoint.ClearFollowJoints(en.ID);
                                BeforeJoint.ClearOverJoints();
                            }

                            return true;
                        }
                    }
                }
            }
            // False when GetJoints fails or fent's ID is found in neither chain; NextJoint is
            // never filled by this overload.
            return false;
        }

        /// <summary>
        /// 継手パーツよりセット
        /// </summary>
        public override void Set(FacilityEntity fent, [MarshalAs(UnmanagedType.U1)]bool forceJoint)
        {
            if (fent != null)
            {
                // A route entity is treated as a pipe unless forceJoint is true; any other entity,
                // or a forced one, is set as a joint only.
                if (!forceJoint && fent.IsRoute())
                {
                    // ルート配管の切り出しの場合
                    this.Pipe.Set(fent);
                    var reversedFlow = false;
                    var purpose = fent.GetPurpose();
                    if (purpose != null)
                    {
                        // For backward flow, the connect-end flags are swapped so that before and
                        // next follow the flow. The same flag later swaps which joint receives
                        // which chain.
                        reversedFlow = purpose.FlowDirection == FlowDirection.Back;
                        if (reversedFlow)
                        {
                            var tmp = this.Pipe.ConnectEndBefore;
                            this.Pipe.ConnectEndBefore = this.Pipe.ConnectEndNext;
                            this.Pipe.ConnectEndNext = tmp;
                        }
                    }

                    // An end that is not connected, on an entity that is not a join-type route
                    // pipe, gets the fixed processing-method label on its joint.
                    if (!this.Pipe.ConnectEndBefore && !fent.IsRouteJoinTypePipe())
                    {
                        var method = "開先加工";
                        this.BeforeJoint.ProcessingMethod = method;
                    }
                    if (!this.Pipe.ConnectEndNext && !fent.IsRouteJoinTypePipe())
                    {
                        var method = "開先加工";
                        this.NextJoint.ProcessingMethod = method;
                    }

                    List<FacilityEntity> entities = null;
                    List<FacilityEntity> overEntities = null;
                    PartsSubSetPipeJoiningMethod prevMethod = null, nextMethod = null;
                    FacilityEntity prevJoint = null, nextJoint = null;
                    Matrix prevTrans = default(Matrix), nextTrans = default(Matrix);
                    List<FacilityEntity> over = null, jugged = null;
                    if (fent.GetJoints(ref entities, ref overEntities, ref nextMethod, ref prevMethod, ref nextJoint, ref prevJoint, 
                        ref nextTrans, ref prevTrans, ref over, ref jugged, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Standard, true))
                    {
                        // Normal flow sets the first chain on BeforeJoint and the second on
                        // NextJoint; reversed flow swaps the two targets.
                        if (!reversedFlow)
                        {
                            if (entities != null)
                            {
                                this.BeforeJoint.Set(entities, nextJoint, nextMethod, nextTrans, over);
                            }
                            if (overEntities != null)
                            {
                                this.NextJoint.Set(overEntities, prevJoint, prevMethod, prevTrans, jugged);
                            }
                        }
                        else
                        {
                            if (entities != null)
                            {
                                this.NextJoint.Set(entities, nextJoint, nextMethod, nextTrans, over);
                            }
                            if (overEntities != null)
                            {
                                this.BeforeJoint.Set(overEntities, prevJoint, prevMethod, prevTrans, jugged);
                            }
                        }
                    }
                }
                else
                {
                    // Only BeforeJoint is filled from the entity itself; the pipe record and
                    // NextJoint keep their values.
                    this.BeforeJoint.Set(fent);
                }
            }
        }

        /// <summary>
        /// 結合ダクト(フレキシブルダクト)よりセット
        /// </summary>
        public bool SetFlexibleDuct(DbEntities fents, FacilityEntity pipe)
        {
            // Works like Set(fent, pipe), except a chain matches when any of its entity IDs is
            // contained in fents.
            if (fents == null || pipe == null)
            {
                return false;
            }

            List<FacilityEntity> entities = null;
            List<FacilityEntity> overEntities = null;
            PartsSubSetPipeJoiningMethod prevMethod = null, nextMethod = null;
            FacilityEntity prevJoint = null, nextJoint = null;
            Matrix prevTrans = default(Matrix), nextTrans = default(Matrix);
            List<FacilityEntity> over = null, jugged = null;
            if (pipe.GetJoints(ref entities, ref overEntities, ref nextMethod, ref prevMethod, ref nextJoint, ref prevJoint,
                ref nextTrans, ref prevTrans, ref over, ref jugged, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Standard, true))
            {
                if (entities != null)
                {

                    foreach (var en in entities)
                    {
                        if (fents.Contains(en.ID))
                        {
                            BeforeJoint.Set(entities, nextJoint, nextMethod, nextTrans, over);

                            // このデータでセットした継ぎ手は重なり継ぎ手は必要ないのでクリアする
                            if (BeforeJoint.FollowJoints != null && BeforeJoint.FollowJoints.Count > 0)
                            {
                                BeforeJoint.ClearFollowJoints(en.ID);
                                BeforeJoint.ClearOverJoints();
                            }

                            return true;
                        }
                    }

                    foreach (var en in overEntities)
                    {
                        if (fents.Contains(en.ID))
                        {
                            BeforeJoint.Set(overEntities, prevJoint, prevMethod, prevTrans, jugged);

                            // このデータでセットした継ぎ手は重なり継ぎ手は必要ないのでクリアする
                            if (BeforeJoint.FollowJoints != null && BeforeJoint.FollowJoints.Count > 0)
                            {
                                BeforeJoint.ClearFollowJoints(en.ID);
                                BeforeJoint.ClearOverJoints();
                            }

                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 継手パーツよりセット
        /// </summary>
        public void SetFlexibleDuct(DbEntities fents)
        {
            // Delegates to the before joint, and the success flag it returns is discarded.
            if (fents != null)
            {
                (BeforeJoint as FabricateJointForSpiralDuct).SetFlexibleDuct(fents);
            }
        }

        /// <summary>
        /// 情報データのクローン作成
        /// </summary>
        public override FabricateData Clone()
        {
            var fd = new FabricateDataForSpiralDuct();
            // Pipe.Clone is virtual, so the spiral-duct pipe clones itself with its thickness.
            fd.Pipe = this.Pipe.Clone();
            fd.BeforeJoint = (this.BeforeJoint as FabricateJointForSpiralDuct).Clone() as FabricateJointForSpiralDuct;
            fd.NextJoint = (this.NextJoint as FabricateJointForSpiralDuct).Clone() as FabricateJointForSpiralDuct;

            return fd;
        }

        /// <summary>
        /// 等値比較
        /// </summary>
        public override bool Equals(object obj)
        {
            // Compares the pipe, then the before joint, then the next joint, stopping at the first
            // difference.
            if (obj == null)
            {
                return false;
            }
            var otherFabricateData = obj as FabricateDataForSpiralDuct;
            if (otherFabricateData == null)
            {
                return false;
            }

            // 値を比較
            var otherPipe = otherFabricateData.Pipe;
            var otherBeforeJoint = otherFabricateData.BeforeJoint as FabricateJointForSpiralDuct;
            var otherNextJoint = otherFabricateData.NextJoint as FabricateJointForSpiralDuct;
            if (!this.Pipe.Equals(otherPipe))
            {
                return false;
            }
            if (!(this.BeforeJoint as FabricateJointForSpiralDuct).Equals(otherBeforeJoint))
            {
                return false;
            }
            if (!(this.NextJoint as FabricateJointForSpiralDuct).Equals(otherNextJoint))
            {
                return false;
            }

            return true;
        }
    }
}
