/*
 * Classifies facility entities by purpose, by entity-type string and by parts data, and builds an
 * upright, centred text label for route information. Purpose checks ask GetPurpose and give false
 * when it returns null. Material checks compare EntityType against fixed type-string lists, and an
 * electrical box counts as a member of every electrical family. The three EqualsMaterial overloads
 * run the same family tests on both sides in the same order. Many virtual checks return false here
 * so that subclasses can override them.
 */
using System;
using System.Linq;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        /// <summary>
        /// Returns null for null or empty text, and also when the route's upper vector, once in
        /// surface coordinates, lies along Z, because no in-plane reading direction can then be
        /// taken. Otherwise the label is placed at info.Point.
        /// </summary>
        public Primitive GetTextPrimitive(
          ExpandRouteInfo info,
          string text,
          IDrawingSurface drawingSurface)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            Point zvector = Point.ZVector;
            Matrix transformMatrix = drawingSurface.TransformMatrix;
            // UpperVector is moved into surface coordinates so the parallel test is made against
            // the viewing axis. A vector along view Z would shrink to zero length once Z is
            // cleared below.
            Point pararight = info.UpperVector * transformMatrix;
            if (pararight.IsParallel(zvector))
                return null;
            ValleLia.Primitives.Text textPrimitive = new ValleLia.Primitives.Text();
            Point point1 = new Point();
            point1 = Point.ZVector;
            // The normal starts as view Z and is mapped back to model space further down, so the
            // text faces the viewer.
            textPrimitive.Normal = point1;
            textPrimitive.Vector = info.UpperVector;
            textPrimitive.Vector = textPrimitive.Vector * drawingSurface.TransformMatrix;
            // Clearing Z and normalising leaves the on-screen direction of the route. For example,
            // (0.6, 0, 0.8) becomes (1, 0, 0).
            textPrimitive.Vector.Z = 0.0;
            textPrimitive.Vector = textPrimitive.Vector.UnitVector();
            // Orients the text so it reads upright. A vector near +Y is kept, and one near -Y is
            // flipped to +Y. Any other vector is flipped when its component along X is negative,
            // so text runs left to right: (-1, 0, 0) becomes (1, 0, 0).
            if (!Point.YVector.IsNearXY(textPrimitive.Vector))
            {
                Point point2 = -textPrimitive.Vector;
                if (Point.YVector.IsNearXY(point2))
                {
                    textPrimitive.Vector = textPrimitive.Vector * -1.0;
                }
                else
                {
                    Point point3 = Point.XVector;
                    if (point3.ComponentsOfVector(textPrimitive.Vector) < 0.0)
                    {
                        textPrimitive.Vector = textPrimitive.Vector * -1.0;
                    }
                }
            }
            // The chosen direction and the normal go back through the reverse matrix and are
            // renormalised, because the primitive stores model-space vectors while the choice was
            // made in view space.
            textPrimitive.Vector = textPrimitive.Vector * drawingSurface.TransformReverseMatrix;
            textPrimitive.Vector = textPrimitive.Vector.UnitVector();
            textPrimitive.Normal = textPrimitive.Normal * drawingSurface.TransformReverseMatrix;
            textPrimitive.Normal = textPrimitive.Normal.UnitVector();
            textPrimitive.Point = info.Point;
            textPrimitive.TypeOfText = ValleLia.Primitives.Text.DrawingType.type6;
            textPrimitive.Decoration = ValleLia.Primitives.Text.DecorationType.None;
            // The size comes from GetFlowDispSize with scaling off and magnification 1. Both
            // fitting and position are centred on info.Point.
            ValleLia.Drawing.Text.Setting setting = new ValleLia.Drawing.Text.Setting();
            setting.FamilyName = "ＭＳ ゴシック";
            setting.Fitting = ValleLia.Drawing.Text.Alignment.Center;
            setting.Position = ValleLia.Drawing.Text.Alignment.Center;
            setting.Scaling = false;
            setting.Size = this.GetFlowDispSize();
            setting.String = text;
            setting.Magnification = 1.0;
            textPrimitive.Setting = setting;
            // Background is drawn, and the HL_None flags exempt the label from each hidden-line
            // and mesh-hiding pass so it stays visible over the route.
            textPrimitive.Background = true;
            textPrimitive.HL_NoneHiddenLine = true;
            textPrimitive.HL_NoneHideMesh = true;
            textPrimitive.HL_NoneGapHideMesh = true;
            textPrimitive.HL_NoneCrossLineMesh = true;
            textPrimitive.HL_NoneHideMeshInEntity = true;
            textPrimitive.HL_NoneCrossLineMeshInEntity = true;
            //このプリミティブが同一エンティティ同士の隠線処理をしないようにする。
            textPrimitive.HL_NotHiddenInEntity = true;
            return textPrimitive;
        }

        /// <summary>
        /// Each purpose check returns false when the entity has no purpose and otherwise defers to
        /// the matching Purpose test. The duct, pipe and electric variants are virtual so
        /// subclasses can replace them.
        /// </summary>
        public virtual bool IsDuctPurpose()
        {
            Purpose purpose = this.GetPurpose();
            return purpose != null && purpose.IsDuct();
        }

        public virtual bool IsPipePurpose()
        {
            Purpose purpose = this.GetPurpose();
            return purpose != null && purpose.IsPipe();
        }

        public virtual bool IsElPurpose()
        {
            Purpose purpose = this.GetPurpose();
            return purpose != null && purpose.IsElectric();
        }

        /// <summary>
        /// The electrical sub-purpose checks below follow the same null-guarded pattern and cannot
        /// be overridden.
        /// </summary>
        public bool IsElRackPurpose()
        {
            Purpose purpose = this.GetPurpose();
            return purpose != null && purpose.IsElRack();
        }

        public bool IsElDuctPurpose()
        {
            Purpose purpose = this.GetPurpose();
            return purpose != null && purpose.IsElDuct();
        }

        public bool IsElLacewayPurpose()
        {
            Purpose purpose = this.GetPurpose();
            return purpose != null && purpose.IsElLaceway();
        }

        public bool IsElBusductPurpose()
        {
            Purpose purpose = this.GetPurpose();
            return purpose != null && purpose.IsElBusduct();
        }

        public bool IsElCablePipePurpose()
        {
            Purpose purpose = this.GetPurpose();
            return purpose != null && purpose.IsElCablePipe();
        }

        public bool IsElPipePurpose()
        {
            Purpose purpose = this.GetPurpose();
            return purpose != null && purpose.IsElPipe();
        }

        public bool IsElWirePurpose()
        {
            Purpose purpose = this.GetPurpose();
            return purpose != null && purpose.IsElWire();
        }

        public bool IsElMachinePurpose()
        {
            Purpose purpose = this.GetPurpose();
            return purpose != null && purpose.IsElMachine();
        }

        /// <summary>
        /// Type tests use exact GetType equality, so subclasses of SingleLine, Joint or Chamber do
        /// not match. Junction status comes from the container node's Movement when there is one.
        /// Without a container, it is taken from the entity itself, but only in composite drawing;
        /// otherwise the answer is false. Junctions qualify only as Joint or Chamber.
        /// </summary>
        public bool IsUpPurposeLayer(bool isCompositeDrawing)
        {
            if (typeof(SingleLine) == this.GetType())
                return true;

            bool isSlave = false;
            ContainerNode containerNode = this.ContainerNode;
            if (containerNode == null)
            {
                if (!isCompositeDrawing)
                    return false;

                isSlave = this.IsJunction();
            }
            else
            {
                isSlave = containerNode.Movement.IsJunction();
            }

            if (isSlave)
            {
                if (typeof(Joint) == this.GetType())
                    return true;
                if (typeof(Chamber) == this.GetType())
                    return true;
                return false;
            }

            //インプレ機器であればfalseを返す
            if (this.IsInpreMachine())
                return false;

            //スプリンクラーであればfalseを返す
            if (this.IsPipe_Sprinkler())
                return false;

            return true;
        }
        /// <summary>
        /// Treated as non-composite drawing, so an entity with no container node gives false unless
        /// it is exactly a SingleLine.
        /// </summary>
        public bool IsUpPurposeLayer()
        {
            return this.IsUpPurposeLayer(false);
        }
        /// <summary>
        /// A layer name without a backslash matches when it contains the purpose name or the
        /// unset-purpose literal. With a backslash, only the segment after the last backslash is
        /// compared, and exactly: for "A\B", backslashIndex is 1 and segmentStart is 2, so "B" is
        /// compared. A name ending in a backslash skips the comparison. When nothing matches, the
        /// result depends on LayerCategory.
        /// </summary>
        public virtual bool IsDefaultPurposeLayer()
        {
            if (!string.IsNullOrEmpty(this.LayerName))
            {
                int backslashIndex = this.LayerName.LastIndexOf("\\");
                int segmentStart = backslashIndex + 1;
                if (backslashIndex < 0)
                {
                    Purpose purpose1 = this.GetPurpose();
                    // && binds tighter than ||, so the unset-purpose literal is tested even when
                    // GetPurpose returns null.
                    if (purpose1 != null && this.LayerName.Contains(purpose1.Name) || this.LayerName.Contains("用途未設定"))
                        return true;
                }
                else if (this.LayerName.Length > segmentStart)
                {
                    Purpose purpose = this.GetPurpose();
                    if (purpose != null && this.LayerName.Substring(segmentStart) == purpose.Name || this.LayerName.Substring(segmentStart) == "用途未設定")
                        return true;
                }
            }
            // Any layer category other than Unclassified counts as default even when the name test
            // failed.
            return this.LayerCategory != ValleLia.Drawing.Layer.LayerCategory.Unclassified;
        }
        /// <summary>
        /// True only for a non-empty PartsShapeType other than "J". A null or empty shape type
        /// gives false.
        /// </summary>
        public bool IsPossibleInsert()
        {
            bool canInsert = false;
            if (!string.IsNullOrEmpty(this.PartsShapeType))
            {
                if (this.PartsShapeType != "J")
                    canInsert = true;
            }
            return canInsert;
        }
        public bool IsMoveByRoute()
        {
            // True only when the property value equals this exact literal. Any other returned
            // value gives false.
            return this.GetPropertyValue("ルートに合わせて移動する") == "はい";
        }
        /// <summary>
        /// The type checks below all default to false, and subclasses of the matching kind override
        /// them.
        /// </summary>
        public virtual bool IsRoute()
        {
            return false;
        }
        public virtual bool IsFreeChainedItemParts()
        {
            return false;
        }
        
        public virtual bool IsNeck()
        {
            return false;
        }
        public virtual bool IsFlexibleDuct()
        {
            return false;
        }
        public virtual bool IsFlexiblePipe()
        {
            return false;
        }
        public virtual bool IsRefrigerantPipe()
        {
            return false;
        }
        public virtual bool IsCopperRefrigerantPipe()
        {
            return false;
        }
        public virtual bool IsRectDuct()
        {
            return false;
        }
        public virtual bool IsRectMetalDuct()
        {
            return false;
        }
        public virtual bool IsCircleDuct()
        {
            return false;
        }

        public virtual bool IsPipeDuct()
        {
            return false;
        }

        public virtual bool IsRectCardboardDuct()
        {
            return false;
        }
        public virtual bool IsPolygonCardboardDuct()
        {
            return false;
        }

        /// <summary>
        /// The answer comes from PartsSubSetPipe, based only on this entity's parts folder.
        /// </summary>
        public bool IsRouteJoinTypePipe()
        {
            return PartsSubSetPipe.IsRouteJoinTypePipe(this.GetPartsFolder());
        }

        /// <summary>
        /// True when this entity and the subset fall in the same family. The families are checked
        /// in order: duct, pipe, rack, busduct, electrical duct, laceway, electrical pipe, then
        /// cable pipe. A null subset gives false. This entity's electrical family checks all accept
        /// an electrical box, so for an electrical box any subset that reports one of those
        /// families matches, for example a busduct subset at the busduct step.
        /// </summary>
        public bool EqualsMaterial(PartsSubSet subset)
        {
            if (subset == null)
                return false;
            if (this.IsDuct() && subset.IsDuct())
                return true;
            if (this.IsPipe() && subset.IsPipe())
                return true;
            if (this.IsElRack() && subset.IsElRack())
                return true;
            if (this.IsElBusduct() && subset.IsElBusduct())
                return true;
            if (this.IsElDuct() && subset.IsElDuct())
                return true;
            if (this.IsElLaceway() && subset.IsElLaceway())
                return true;
            if (this.IsElPipe() && subset.IsElPipe())
                return true;
            return this.IsElCablePipe() && subset.IsElCablePipe();
        }

        /// <summary>
        /// Applies the same family order to a Purpose. A null purpose gives false, so an entity
        /// without a purpose never matches.
        /// </summary>
        public bool EqualsMaterial(Purpose purpose)
        {
            if (purpose == null)
                return false;
            if (this.IsDuct() && purpose.IsDuct())
                return true;
            if (this.IsPipe() && purpose.IsPipe())
                return true;
            if (this.IsElRack() && purpose.IsElRack())
                return true;
            if (this.IsElBusduct() && purpose.IsElBusduct())
                return true;
            if (this.IsElDuct() && purpose.IsElDuct())
                return true;
            if (this.IsElLaceway() && purpose.IsElLaceway())
                return true;
            if (this.IsElPipe() && purpose.IsElPipe())
                return true;
            return this.IsElCablePipe() && purpose.IsElCablePipe();
        }

        /// <summary>
        /// Compares two entities with the same rule. Both sides use their own, possibly overridden,
        /// IsDuct and IsPipe.
        /// </summary>
        public bool EqualsMaterial(FacilityEntity facilityEntity)
        {
            if (facilityEntity == null)
                return false;
            if (this.IsDuct() && facilityEntity.IsDuct())
                return true;
            if (this.IsPipe() && facilityEntity.IsPipe())
                return true;
            if (this.IsElRack() && facilityEntity.IsElRack())
                return true;
            if (this.IsElBusduct() && facilityEntity.IsElBusduct())
                return true;
            if (this.IsElDuct() && facilityEntity.IsElDuct())
                return true;
            if (this.IsElLaceway() && facilityEntity.IsElLaceway())
                return true;
            if (this.IsElPipe() && facilityEntity.IsElPipe())
                return true;
            return this.IsElCablePipe() && facilityEntity.IsElCablePipe();
        }

        /// <summary>
        /// Looks up the shared EntityInfos table by EntityType. A missing entry gives false instead
        /// of failing.
        /// </summary>
        public virtual bool IsDuct()
        {
            ValleLia.Tools.EntityInfo entityInfo = ValleLia.Application.EntityInfos[this.EntityType];
            return entityInfo != null && entityInfo.IsDuct;
        }

        /// <summary>
        /// Excludes only the exact Diffuser type. A subclass of Diffuser still counts as a duct
        /// here.
        /// </summary>
        public bool IsDuctNotDiffuser()
        {
            ValleLia.Tools.EntityInfo entityInfo = ValleLia.Application.EntityInfos[this.EntityType];
            return entityInfo != null && entityInfo.IsDuct && !this.IsDiffuser();
        }

        public bool IsDiffuser()
        {
            return typeof(Diffuser) == this.GetType();
        }

        public virtual bool CanSetAirVolumeDiffuser()
        {
            return false;
        }

        public virtual bool IsPipe()
        {
            // Machine-like entities are rejected before the table lookup, so a machine never
            // counts as pipe even when the table marks its type as pipe.
            if (this.IsLikeMachine())
                return false;
            ValleLia.Tools.EntityInfo entityInfo = ValleLia.Application.EntityInfos[this.EntityType];
            return entityInfo != null && entityInfo.IsPipe;
        }

        public bool IsPipeBox()
        {
            // Only these three chamber type strings count as pipe boxes. The match is exact and
            // case-sensitive.
            if (this.EntityType == "Facility.Chamber.BsUnit" || this.EntityType == "Facility.Chamber.RefrigerantHeader" || this.EntityType == "Facility.Chamber.SplitController")
                return true;
            else
                return false;
        }

        public virtual bool IsElectric()
        {
            // For the system joint type, electrical status comes from the assigned purpose instead
            // of the type table, so it changes with the purpose.
            if (this.EntityType == "Facility.Joint.System")
            {
                Purpose purpose = this.GetPurpose();
                return purpose != null && purpose.IsElectric();
            }
            else
            {
                ValleLia.Tools.EntityInfo entityInfo = ValleLia.Application.EntityInfos[this.EntityType];
                if (entityInfo != null && entityInfo.IsElectric)
                    return true;
                else
                    return false;
            }
        }

        public bool IsElBox()
        {
            // 電気ボックスの汎用品はラックまたはダクトに含める
            return this.EntityType == "Facility.Chamber.ElBox";
        }

        /// <summary>
        /// True for an exact match with one of the rack-family type strings, or for an electrical
        /// box.
        /// </summary>
        public bool IsElRack()
        {
            if (!(this.EntityType == "Facility.ElRack.Rack" || this.EntityType == "Facility.ElRackBend.RackElbow" || this.EntityType == "Facility.ElRackBranch.RackBranch" || this.EntityType == "Facility.ElRackSplitter.RackSplitter" || this.EntityType == "Facility.ElRackSpBranch.RackSpBranch" || this.EntityType == "Facility.ElRackStraight.RackFitting" || this.EntityType == "Facility.ElRackSpBranch.RackFittingSpBranch" || this.EntityType == "Facility.ElRackBend.RackFittingElbow" || this.IsElBox()))
                return false;
            else
                return true;
        }

        /// <summary>
        /// The busduct family includes the busduct box types under both ElRackStraight and
        /// RectJoint, plus the electrical box.
        /// </summary>
        public bool IsElBusduct()
        {
            if (!(this.EntityType == "Facility.ElRack.Busduct" || this.EntityType == "Facility.ElRackSplitter.BusductSplitter" || this.EntityType == "Facility.ElRackStraight.BusductFitting" || this.EntityType == "Facility.ElRackStraight.BusductBox" || this.EntityType == "Facility.RectJoint.BusductJoint" || this.EntityType == "Facility.RectJoint.BusductBox" || this.IsElBox()))
                return false;
            else
                return true;
        }

        /// <summary>
        /// The electrical duct family lists the straight, elbow, branch, splitter and fitting
        /// types, plus the electrical box.
        /// </summary>
        public bool IsElDuct()
        {
            if (!(this.EntityType == "Facility.ElRack.Duct" || this.EntityType == "Facility.ElRackBend.DuctElbow" || this.EntityType == "Facility.ElRackBranch.DuctBranch" || this.EntityType == "Facility.ElRackSplitter.DuctSplitter" || this.EntityType == "Facility.ElRackStraight.DuctFitting" || this.IsElBox()))
                return false;
            else
                return true;
        }

        public bool IsElLaceway()
        {
            // The junction box type string counts as laceway here.
            if (!(this.EntityType == "Facility.ElRack.Laceway" || this.EntityType == "Facility.ElRackBend.LacewayElbow" || this.EntityType == "Facility.ElRackSplitter.LacewaySplitter" || this.EntityType == "Facility.ElRackSplitter.JunctionBox" || this.EntityType == "Facility.ElRackStraight.LacewayFitting" || this.IsElBox()))
                return false;
            else
                return true;
        }

        public bool IsElCablePipe()
        {
            // The single-line cable pipe type belongs to this family together with the pipe and
            // bend types.
            if (!(this.EntityType == "Facility.Pipe.ElCablePipe" || this.EntityType == "Facility.PipeBend.ElCablePipeBend" || this.EntityType == "Facility.SingleLine.SingleElCablePipe" || this.IsElBox()))
                return false;
            else
                return true;
        }

        public bool IsElPipe()
        {
            // Flexible pipe, the electrical joint and the single-line electrical pipe all count as
            // electrical pipe.
            if (!(this.EntityType == "Facility.Pipe.ElPipe" || this.EntityType == "Facility.Pipe.ElFlexiblePipe" || this.EntityType == "Facility.Joint.ElJoint" || this.EntityType == "Facility.PipeBend.ElFlexiblePipeBend" || this.EntityType == "Facility.ElPipeBend.Elbow" || this.EntityType == "Facility.SingleLine.SingleElPipe" || this.IsElBox()))
                return false;
            else
                return true;
        }

        public virtual bool IsElPipeThin()
        {
            // Thin classification comes from PartsID, covering thin pipe or thin joint. An
            // electrical box passes regardless.
            if (!this.PartsID.IsElPipeThin() && !this.PartsID.IsElPipeThinJoint() && !this.IsElBox())
                return false;
            else
                return true;
        }

        public virtual bool IsElPipeThick()
        {
            // Thick covers both thick PartsID checks and thick joints. An electrical box passes
            // regardless.
            if (!this.PartsID.IsElPipeThick() && !this.PartsID.IsElPipeThick2() && !this.PartsID.IsElPipeThickJoint() && !this.IsElBox())
                return false;
            else
                return true;
        }

        public virtual bool IsElFlexibleFreeSizePipe()
        {
            // 電気ボックスの汎用品はラックまたはダクトに含めるので例外的にIsElFlexibleFreeSizePipeのサイズチェックをパス
            if (this.IsElBox())
                return true;

            // Only the two flexible-pipe type strings go on to the size test.
            if (!(this.EntityType == "Facility.Pipe.ElFlexiblePipe" || this.EntityType == "Facility.PipeBend.ElFlexiblePipeBend"))
                return false;

            // The size category is read from chained item 1. A null item or a null size gives
            // false instead of an exception.
            return this.get_ChainedItem(1) != null
                && this.get_ChainedItem(1).Size != null
                && this.get_ChainedItem(1).Size.IsElFlexibleFreeSizePipeCategory();
        }

        public virtual bool IsElFlexibleFreeSizePipeOther()
        {
            // A free-size flexible pipe whose PartsID is not a flexible pipe. An electrical box
            // qualifies unless its PartsID says flexible pipe.
            return this.IsElFlexibleFreeSizePipe()
                && !this.PartsID.IsElFlexiblePipe();
        }

        public virtual bool IsElFlexibleFixSizePipe()
        {
            // 電気ボックスの汎用品はラックまたはダクトに含めるので例外的にIsElFlexibleFixSizePipeのサイズチェックをパス
            if (this.IsElBox())
                return true;

            if (!(this.EntityType == "Facility.Pipe.ElFlexiblePipe" || this.EntityType == "Facility.PipeBend.ElFlexiblePipeBend"))
                return false;
            // Same guards as the free-size test, but checks the fixed-size category.
            return this.get_ChainedItem(1) != null
                && this.get_ChainedItem(1).Size != null
                && this.get_ChainedItem(1).Size.IsElFlexibleFixSizePipeCategory();
        }

        public bool IsElFixSizeBusduct()
        {
            // Requires the busduct type and only the presence of the fixed size-list property,
            // whatever its value.
            return !(this.EntityType == "Facility.ElRack.Busduct") ? false : this.ContainsProperty("固定サイズリスト(バスダクト)");
        }

        public bool IsElOutdoorBusduct()
        {
            // Requires the busduct type and an exact match of the installation-class property with
            // the outdoor literal.
            return this.EntityType == "Facility.ElRack.Busduct" && this.GetPropertyValue("設置区分(バスダクト)") == "屋外";
        }

        public bool IsElSchneiderBusduct()
        {
            // Requires the busduct type and only the presence of this size-list property.
            return !(this.EntityType == "Facility.ElRack.Busduct") ? false : this.ContainsProperty("シュナイダーサイズリスト(バスダクト)");
        }

        public bool IsElOtherBusduct()
        {
            // Requires the busduct type and only the presence of the other size-list property. A
            // busduct with several of these properties passes each matching check.
            return !(this.EntityType == "Facility.ElRack.Busduct") ? false : this.ContainsProperty("その他サイズリスト(バスダクト)");
        }
    }

}
