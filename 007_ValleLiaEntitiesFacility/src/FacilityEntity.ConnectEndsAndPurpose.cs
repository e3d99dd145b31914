/*
 * Works out where a facility entity's dimension marks and single-line symbols sit on a drawing
 * surface, keeps the connect-end and weld connect-type state of its chained items, and looks up
 * the parts subset and purpose that apply to it. The mark-point and offset methods hand the final
 * placement to the owning Container, which is found by ContainerID. Callers can pass the container
 * and node by ref so later calls reuse them. The single-length methods turn a raw length into
 * drawing units through GetMarkScale and the surface TransformScale. In single-paper or
 * vertical-duct mode they then rescale the length along the entity's local axes, and may add a
 * back length for a vertical pipe or use duct H/W symbol sizes. The public methods that change
 * chained items go through Backup before the change.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 機器システム線基本エンティティ(部品表データの取得など)を提供します。
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        #region メソッド
        /// <summary>
        /// 配管寸法を表すテキスト座標を取得します。
        /// </summary>
        public Point GetMarkPoint(IDrawingSurface drawingSurface, ref Container container, ref ContainerNode node, ref bool adjustment)
        {
            // Starts from the entity's own MarkPoint, which is returned unchanged unless the shape
            // type is S or C and IsInpreMachine is false. The adjustment flag is reset first, so a
            // true left over from the caller's earlier call cannot survive; only
            // container.GetMarkPoint can set it again.
            var point = MarkPoint;
            adjustment = false;

            //ＩＳＯＦａｂ寸法記入用遡面取得
            if (this.PartsShapeType is "S" or "C")
            {
                if (!IsInpreMachine())
                {
                    // For a single-flange joint, the provisional point is pulled back from chain
                    // point 2 along that item's vector by the 0.7 single length. For example, if
                    // GetSingleLength returns 3.5, the point becomes item.Point - item.Vector *
                    // 3.5. If chain 2 is missing, MarkPoint is kept.
                    if (this is Joint j && j.IsSingleFlange())
                    {
                        ChainedItem? item = this.get_ChainedItem(2);
                        if (item != null)
                        {
                            Point vector = item.Vector * GetSingleLength(0.7, drawingSurface);
                            point = item.Point - vector;
                        }
                    }

                    // The caller's container is reused only when its ID matches ContainerID.
                    // Otherwise it is looked up again and written back through ref, so the next
                    // call with the same variable skips the lookup. The lookup gives null when the
                    // entity is not a Container, and then the provisional point is returned as is.
                    if (container == null || container.ID != ContainerID)
                    {
                        container = base.FindEntity(ContainerID) as Container;
                    }
                    if (container != null)
                    {
                        // The node is cached the same way, keyed on this entity's ID, so a node
                        // that belongs to another entity is never passed to the container.
                        if (node == null || node.ID != ID)
                        {
                            node = GetContainerNode(ref container);
                        }
                        // The container has the last word: it gets the provisional point and may
                        // return a different one and set adjustment.
                        point = container.GetMarkPoint(this, node, drawingSurface, point, ref adjustment);
                    }
                }
            }
            return point;
        }

        /// <summary>
        /// 高さ寸法記入線から実体までの移動ベクトルを取得します。
        /// </summary>
        public Point GetVerticalSymbolOffsetVector(IDrawingSurface drawingSurface, Container container, ContainerNode node, double intr)
        {
            // A null node is looked up here, but a node with a different ID is kept as given.
            // Container is a value parameter here, so anything GetContainerNode assigns to it
            // stays local and the caller does not get it back.
            if (node == null)
            {
                node = GetContainerNode(ref container);
            }
            if (container != null && node != null)
            {
                return container.GetVerticalSymbolOffsetVector(node.Movement.ShapeType, node, this, drawingSurface, intr);
            }
            // A zero vector is returned when either the container or the node is unavailable.
            var v = Point.Empty;
            GC.KeepAlive(this);
            return v;
        }

        /// <summary>
        /// Delegates to the container without checking the node. Without a container, the caller's
        /// default point comes back unchanged.
        /// </summary>
        public Point GetNochMarkPoint(IDrawingSurface drawingSurface, Container container, ContainerNode node, Point defPoint, double interpolater)
        {
            if (container != null)
            {
                var v = container.GetNochMarkPoint(node, drawingSurface, defPoint, interpolater);
                GC.KeepAlive(this);
                return v;
            }
            GC.KeepAlive(this);
            return defPoint;
        }

        /// <summary>
        /// Returns the input vector scaled by a length. Outside single-paper and vertical-duct
        /// mode, that length is simply GetSingleLength(length). In that mode, the length can be
        /// replaced by a duct symbol size, rescaled per local axis and extended by a back length,
        /// while the direction stays that of vector.
        /// </summary>
        public virtual Point GetSingleMoveVector(Point vector, double length, IDrawingSurface drawingSurface)
        {
            double backLength = 0;
            double len = GetSingleLength(length, drawingSurface);
            if (this.SinglePaperMode || this.EnablePropertySingleSizeVerticalDuct)
            {
                // The vertical-pipe branch takes precedence: when it applies, the duct branch
                // below is not evaluated even if the vertical-duct property is also set.
                if (EnablePropertySingleSizeVerticalPipe && !IsInpreMachine())
                {
                    ChainedItem? otherVertPipeItem = null;
                    // The view's Z axis mapped back into model coordinates by the reverse
                    // transform. A chained item parallel to it is one that runs along the viewing
                    // direction.
                    Matrix transformReverseY = drawingSurface.TransformReverseMatrix;
                    Point transformRevVectorY = Point.ZVector * transformReverseY;
                    if (ChainedItems != null && ChainedItems.Count > 0)
                    {
                        foreach (var i in ChainedItems.Dictionary.Values)
                        {
                            if (i.Vector.IsParallel(transformRevVectorY))
                            {
                                otherVertPipeItem = i;
                                break;
                            }
                        }
                    }
                    if (otherVertPipeItem != null)
                    {
                        double transScaleXY = drawingSurface.TransformScale;

                        // Half the vertical pipe symbol size in drawing units, less the 0.8 single
                        // length. For example, a size of 10 at TransformScale 2 gives 2.5, and if
                        // GetSingleLength(0.8) is 1 the back length is 1.5. In this branch only
                        // backLength changes; len keeps its converted value.
                        backLength = GetVerticalPipeSingleSize(drawingSurface) * 0.5 / transScaleXY - (this.GetSingleLength(.8, drawingSurface));
                        //初期ベクトルを基準ベクトルに変換(透視図対応)
                        Matrix offTrn = drawingSurface.TransformReverseMatrix;
                        // Projects the vector into view space, drops its depth component and maps
                        // it back, which gives its counterpart lying in the view plane.
                        Point stdVector = vector * drawingSurface.TransformMatrix;
                        stdVector.Z = 0.0; 
                        stdVector *= offTrn;

                        //基準ベクトルのなす角[°]
                        double offAngle = stdVector.Angle(vector);
                        //訂正係数
                        double offVal = System.Math.Cos(Angle.ToRadian(offAngle));
                        //訂正
                        if (!Calc.IsNearZero(offVal))
                        {
                            // Dividing by the cosine lengthens the back length for tilted vectors:
                            // at 60° the cosine is 0.5, so 1.5 becomes 3. When the cosine is near
                            // zero the division is skipped and the uncorrected value stays.
                            backLength /= offVal;
                        }
                    }
                }
                else if (this.EnablePropertySingleSizeVerticalDuct)
                {
                    ChainedItem? otherDuctItem = null;
                    Matrix transformReverseY = drawingSurface.TransformReverseMatrix;
                    Point transformRevVectorY = Point.ZVector * transformReverseY;
                    if (ChainedItems != null && ChainedItems.Count > 0)
                    {
                        foreach (var i in ChainedItems.Dictionary.Values)
                        {
                            if (i.Vector.IsParallel(transformRevVectorY))
                            {
                                otherDuctItem = i;
                                break;
                            }
                        }
                    }
                    if (otherDuctItem != null)
                    {
                        // hDir is true when the vertical duct's YVector is not horizontal on this
                        // surface. Together with which duct axis the move vector is parallel to,
                        // it decides whether the H or the W symbol size is used. A vector parallel
                        // to the duct's Normal takes H when hDir is false and W when it is true; a
                        // vector parallel to its YVector takes the opposite.
                        bool hDir = false;
                        Point otherYVector = otherDuctItem.YVector;
                        if (IsHorizontalVector(otherYVector, drawingSurface))
                            hDir = false;
                        else
                            hDir = true;

                        if (otherDuctItem.Normal.IsParallel(vector))
                        {
                            if (!hDir)
                            {
                                // Example trace: TransformScale 2, symbol size 10,
                                // SingleScaleVerticalDuctH 1, viewport single scale 1 and
                                // SingleScale 1 give 1 * 5 = 5, then 5 / 2 = 2.5, then 2.5 and len
                                // = 2.5. The caller's length argument plays no part once len is
                                // replaced here.
                                double step = 1d / drawingSurface.TransformScale;
                                string purpose = "ダクトH(竪)";
                                double sizeValue = this.SingleLineSetting.get_PurposeSymbolSize(purpose).GetSymbolSize(step);
                                //↓パラメータの変更
                                double directDuctH = this.SingleScaleVerticalDuctH * (sizeValue * 0.5);
                                double directDuctHScl = directDuctH / drawingSurface.TransformScale;
                                double directSingleScl = this.get_SingleScale(drawingSurface.ViewportID) * directDuctHScl;

                                len = (SingleScale * directSingleScl);
                            }
                            else
                            {
                                // Same trace as the H case above, but with the W purpose size and
                                // SingleScaleVerticalDuctW.
                                double step = 1d / drawingSurface.TransformScale;
                                string purpose = "ダクトW(竪)";
                                double sizeValue = this.SingleLineSetting.get_PurposeSymbolSize(purpose).GetSymbolSize(step);
                                //↓パラメータの変更
                                double directDuctW = this.SingleScaleVerticalDuctW * (sizeValue * 0.5);
                                double directDuctWScl = directDuctW / drawingSurface.TransformScale;
                                double directSingleScl = this.get_SingleScale(drawingSurface.ViewportID) * directDuctWScl;

                                len = (SingleScale * directSingleScl);
                            }
                        }
                        else if (otherDuctItem.YVector.IsParallel(vector))
                        {
                            if (!hDir)
                            {
                                double step = 1d / drawingSurface.TransformScale;
                                string purpose = "ダクトW(竪)";
                                double sizeValue = this.SingleLineSetting.get_PurposeSymbolSize(purpose).GetSymbolSize(step);
                                //↓パラメータの変更
                                double directDuctW = this.SingleScaleVerticalDuctW * (sizeValue * 0.5);
                                double directDuctWScl = directDuctW / drawingSurface.TransformScale;
                                double directSingleScl = this.get_SingleScale(drawingSurface.ViewportID) * directDuctWScl;
                                len = (SingleScale * directSingleScl);
                            }
                            else
                            {
                                double step = 1d / drawingSurface.TransformScale;
                                string purpose = "ダクトH(竪)";
                                double sizeValue = this.SingleLineSetting.get_PurposeSymbolSize(purpose).GetSymbolSize(step);
                                //↓パラメータの変更
                                double directDuctH = this.SingleScaleVerticalDuctH * (sizeValue * 0.5);
                                double directDuctHScl = directDuctH / drawingSurface.TransformScale;
                                double directSingleScl = this.get_SingleScale(drawingSurface.ViewportID) * directDuctHScl;
                                len = (SingleScale * directSingleScl);
                            }
                        }
                    }
                }

                // ベクトル方向実変位からレイアウト格子単位単純結果取得
                Point sumV = vector * len;
                // The displacement is split onto the entity's Vector, YVector and Normal axes,
                // each part is scaled by SingleScaleX, Y or Z, and the parts are recombined. Only
                // the length of that sum is used. For example, a displacement of 4 along Vector
                // with SingleScaleX 0.5 gives 2, to which backLength is added.
                double vecVX = sumV.ComponentsOfVector(this.Vector) * (this.SingleScaleX);
                double vecVY = sumV.ComponentsOfVector(this.YVector) * (this.SingleScaleY);
                double vecVZ = sumV.ComponentsOfVector(this.Normal) * (this.SingleScaleZ);
                Point posZ = (this.Normal * vecVZ);
                Point posY = (this.YVector * vecVY);
                Point posX = (this.Vector * vecVX);

                Point vertSumV = posX + posY + posZ;

                len = (vertSumV.Length() + backLength);
            }
            Point v = vector * len;
            GC.KeepAlive(this);
            return v;
        }

        /// <summary>
        /// Builds the move vector for one chain number, starting from that item's stored
        /// SingleLength. A missing chain number yields a zero vector.
        /// </summary>
        public virtual Point GetSingleMoveVector(short no, double addLen, IDrawingSurface drawingSurface)
        {

            ChainedItem? item = this.get_ChainedItem(no);
            if (item != null)
            {
                Matrix transformReverseY = drawingSurface.TransformReverseMatrix;
                Point transformRevVectorY = Point.ZVector * transformReverseY;

                double length = item.SingleLength;

                // Looks for a chained item along the view axis, first in one sense and then the
                // reversed one, within Calc.PartsSettingAngle. A negative result means none was
                // found.
                short ae = this.ChainedItems.FindVector(transformRevVectorY, Calc.PartsSettingAngle);

                if (ae < 0)
                {
                    Point revVect = -transformRevVectorY;
                    ae = this.ChainedItems.FindVector(revVect, Calc.PartsSettingAngle);
                }

                // The parts-sheet override applies only when another chain, not the requested one,
                // runs along the view axis. A found index of 0 is treated the same as none.
                if (ae > 0 && no != ae)
                {
                    // 部品表シートから配管単線距離取得
                    PartsItem? item1 = this.GetSymbolPartsItem();
                    // The property is chosen by chain number 1 to 3; any other number leaves the
                    // property string empty. A near-zero parsed value keeps the item's stored
                    // length.
                    if (item1 != null)
                    {
                        string propertyValue = "";
                        if (no == 1)
                            propertyValue = item1.GetPropertyValue("拡張単線距離①");
                        else if (no == 2)
                            propertyValue = item1.GetPropertyValue("拡張単線距離②");
                        else if (no == 3)
                            propertyValue = item1.GetPropertyValue("拡張単線距離③");
                        double newLength = StringConvert.ToDouble(propertyValue);
                        if (!Calc.IsNearZero(newLength))
                            length = newLength;
                    }
                    else if (GetType() == typeof(FreeJoint))
                    {
                        string propertyValue = "";
                        if (no == 1)
                            propertyValue = this.GetPropertyValue("拡張単線距離①");
                        else if (no == 2)
                            propertyValue = this.GetPropertyValue("拡張単線距離②");
                        else if (no == 3)
                            propertyValue = this.GetPropertyValue("拡張単線距離③");

                        double newLength = StringConvert.ToDouble(propertyValue);
                        if (!Calc.IsNearZero(newLength))
                            length = newLength;
                    }
                }
                GC.KeepAlive(this);
                // addLen is added to the raw length before the vector overload converts it, so it
                // is in the same unconverted units as SingleLength.
                return GetSingleMoveVector(item.Vector, length + addLen, drawingSurface);
            }
            var v = Point.Empty;
            GC.KeepAlive(this);
            return v;
        }

        /// <summary>
        /// Converts a raw length to drawing units as mark scale times length divided by
        /// TransformScale. For example, mark scale 2, length 0.8 and TransformScale 4 give 0.4. A
        /// null surface or a scale that is zero or negative gives 0 instead of dividing.
        /// </summary>
        public virtual double GetSingleLength(double singleLength, IDrawingSurface drawingSurface)
        {
            if (drawingSurface != null && drawingSurface.TransformScale > 0)
            {
                double mp = GetMarkScale(drawingSurface);
                double size = mp * singleLength;
                double result = (size / drawingSurface.TransformScale);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 0d;
        }

        /// <summary>
        /// The chain-number form of the single-length conversion; an unknown chain number gives 0.
        /// noRevVertical true skips the back length and the duct size overrides, but the per-axis
        /// rescale is still applied in single-paper or vertical-duct mode.
        /// </summary>
        public virtual double GetSingleLength(short chainNo, double singleLength, IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool noRevVertical)
        {
            if (!items.ContainsKey(chainNo))
            {
                GC.KeepAlive(this);
                return 0;
            }
            singleLength = GetSingleLength(singleLength, drawingSurface);
            if (this.SinglePaperMode || this.EnablePropertySingleSizeVerticalDuct)
            {
                double backLength = 0d;
                if (noRevVertical == false)
                {
                    // Unlike the vector overload, the pipe branch also requires HaveVerticalPipe,
                    // and it multiplies both terms by the mark interpolater.
                    if (EnablePropertySingleSizeVerticalPipe && !IsInpreMachine() && HaveVerticalPipe(drawingSurface))
                    {
                        double ip = GetMarkInterpolater(drawingSurface);
                        double orgPicofs = GetSingleLength(0.8, drawingSurface) * ip;//パイプ部分の半径
                        double transScale = GetVerticalPipeSingleSize(drawingSurface) * 0.5;
                        // Example: pipe size 10 gives 5, divided by TransformScale 2 gives 2.5,
                        // times an interpolater of 1 stays 2.5; subtracting an offset of 1 leaves
                        // 1.5. The cosine correction below then works as in the vector overload.
                        backLength = transScale / drawingSurface.TransformScale * ip - orgPicofs;
                        //初期ベクトルを基準ベクトルに変換(透視図対応)
                        Point srcV = get_ChainedItem(chainNo).Vector;
                        Matrix offTrn = drawingSurface.TransformReverseMatrix;
                        Point stdVector = srcV * drawingSurface.TransformMatrix;
                        stdVector.Z = 0.0;
                        stdVector *= offTrn;
                        //基準ベクトルのなす角[°]
                        double offAngle = stdVector.Angle(srcV);
                        //訂正係数
                        double offVal = System.Math.Cos(Angle.ToRadian(offAngle));
                        //訂正
                        if (!Calc.IsNearZero(offVal))
                        {
                            backLength /= offVal;
                        }
                    }
                    else if (this.EnablePropertySingleSizeVerticalDuct)
                    {

                        ChainedItem? otherDuctItem = null;
                        Matrix transformReverseY = drawingSurface.TransformReverseMatrix;
                        Point transformRevVectorY = Point.ZVector * transformReverseY;
                        foreach (var i in ChainedItems.Dictionary.Values)
                        {
                            if (i.Vector.IsParallel(transformRevVectorY))
                            {
                                otherDuctItem = i;
                                break;
                            }
                        }

                        if (otherDuctItem != null)
                        {
                            bool hDir = false;
                            Point otherYVector = otherDuctItem.YVector;
                            if (IsHorizontalVector(otherYVector, drawingSurface))
                                hDir = false;
                            else
                                hDir = true;

                            // The chain's own vector decides between H and W here, with the same
                            // mapping as in GetSingleMoveVector.
                            Point vector = items[chainNo].Vector;
                            if (otherDuctItem.Normal.IsParallel(vector))
                            {
                                if (!hDir)
                                {
                                    double step = 1d / drawingSurface.TransformScale;
                                    string purpose = "ダクトH(竪)";
                                    double sizeValue = this.SingleLineSetting.get_PurposeSymbolSize(purpose).GetSymbolSize(step);
                                    //↓パラメータの変更
                                    double directDuctH = this.SingleScaleVerticalDuctH * (sizeValue * 0.5);
                                    double directDuctHScl = directDuctH / drawingSurface.TransformScale;
                                    double directSingleScl = this.get_SingleScale(drawingSurface.ViewportID) * directDuctHScl;

                                    singleLength = (SingleScale * directSingleScl);
                                }
                                else
                                {
                                    double step = 1d / drawingSurface.TransformScale;
                                    string purpose = "ダクトW(竪)";
                                    double sizeValue = this.SingleLineSetting.get_PurposeSymbolSize(purpose).GetSymbolSize(step);
                                    //↓パラメータの変更
                                    double directDuctW = this.SingleScaleVerticalDuctW * (sizeValue * 0.5);
                                    double directDuctWScl = directDuctW / drawingSurface.TransformScale;
                                    double directSingleScl = this.get_SingleScale(drawingSurface.ViewportID) * directDuctWScl;

                                    singleLength = (SingleScale * directSingleScl);
                                }
                            }
                            else if (otherDuctItem.YVector.IsParallel(items[chainNo].Vector))
                            {
                                if (!hDir)
                                {
                                    double step = 1d / drawingSurface.TransformScale;
                                    string purpose = "ダクトW(竪)";
                                    double sizeValue = this.SingleLineSetting.get_PurposeSymbolSize(purpose).GetSymbolSize(step);
                                    //↓パラメータの変更
                                    double directDuctW = this.SingleScaleVerticalDuctW * (sizeValue * 0.5);
                                    double directDuctWScl = directDuctW / drawingSurface.TransformScale;
                                    double directSingleScl = this.get_SingleScale(drawingSurface.ViewportID) * directDuctWScl;
                                    singleLength = (SingleScale * directSingleScl);
                                }
                                else
                                {
                                    double step = 1d / drawingSurface.TransformScale;
                                    string purpose = "ダクトH(竪)";
                                    double sizeValue = this.SingleLineSetting.get_PurposeSymbolSize(purpose).GetSymbolSize(step);
                                    //↓パラメータの変更
                                    double directDuctH = this.SingleScaleVerticalDuctH * (sizeValue * 0.5);
                                    double directDuctHScl = directDuctH / drawingSurface.TransformScale;
                                    double directSingleScl = this.get_SingleScale(drawingSurface.ViewportID) * directDuctHScl;
                                    singleLength = (SingleScale * directSingleScl);
                                }
                            }

                            //パラメータ拡大率直接記述
                            if (IsSilentElbow())
                            {
                                // A silent elbow gets 1.4 times the duct size: 5 becomes 2 + 5 =
                                // 7. This applies only when a duct chain along the view axis was
                                // found.
                                singleLength = singleLength * 2.0 / 5.0 + singleLength;
                            }
                        }
                    }
                }
                //ベクトル方向実変位からレイアウト格子単位単純結果取得
                Point sumV = items[chainNo].Vector * singleLength;
                double vecVX = sumV.ComponentsOfVector(this.Vector) * (this.SingleScaleX);
                double vecVY = sumV.ComponentsOfVector(this.YVector) * (this.SingleScaleY);
                double vecVZ = sumV.ComponentsOfVector(this.Normal) * (this.SingleScaleZ);
                Point posZ = (this.Normal * vecVZ);
                Point posY = (this.YVector * vecVY);
                Point posX = (this.Vector * vecVX);

                Point vertSumV = posX + posY + posZ;

                singleLength = vertSumV.Length() + backLength;
            }
            GC.KeepAlive(this);
            return singleLength;
        }

        /// <summary>
        /// Uses the chain's stored SingleLength as the raw length, after the same unknown-chain
        /// guard.
        /// </summary>
        public virtual double GetSingleLength(short chainNo, IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool noRevVertical)
        {
            if (!items.ContainsKey(chainNo))
            {
                GC.KeepAlive(this);
                return 0;
            }
            double v = GetSingleLength(chainNo, items[chainNo].SingleLength, drawingSurface, noRevVertical);
            GC.KeepAlive(this);
            return v;
        }

        /// <summary>
        /// Keeps the vertical back-length and duct corrections switched on.
        /// </summary>
        public virtual double GetSingleLength(short chainNo, IDrawingSurface drawingSurface)
        {
            return this.GetSingleLength(chainNo, drawingSurface, false);
        }

        /// <summary>
        /// The base class never removes an area, so GetRemoveAreaByExchangeBarb returns 0 unless a
        /// subclass overrides this.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsRemoveAreaByExchangeBarb(IDrawingSurface drawingSurface)
        {
            return false;
        }

        /// <summary>
        /// Gives the length to remove for one chain, or 0 in these cases: removal is not enabled,
        /// the chain is missing or its vector is empty, the chain runs parallel or perpendicular to
        /// the view axis, the view axis has a positive component along the chain, the chain's slope
        /// in view space is within PartsSettingAngle, or the view axis is not close to a model X, Y
        /// or Z axis.
        /// </summary>
        public double GetRemoveAreaByExchangeBarb(short itemNo, IDrawingSurface drawingSurface)
        {
            if (!IsRemoveAreaByExchangeBarb(drawingSurface))
                return 0d;

            Point itemVec = Point.Empty;
            if (ChainedItems != null)
            {
                if (ChainedItems.ContainsKey(itemNo))
                    itemVec = ChainedItems[itemNo].Vector;
            }

            if (itemVec.IsEmpty())
            {
                GC.KeepAlive(this);
                return 0d;
            }
            Matrix transformReverseY = drawingSurface.TransformReverseMatrix;
            Point transformRevVectorY = Point.ZVector * transformReverseY;

            if (itemVec.IsParallel(transformRevVectorY) || itemVec.IsVertical(transformRevVectorY))
                return 0;

            if (transformRevVectorY.ComponentsOfVector(itemVec) > 0)
            {
                GC.KeepAlive(this);
                return 0;
            }
            Matrix transform = drawingSurface.TransformMatrix;
            Point preitemVec = itemVec * transform;
            Point itemUnitVec = preitemVec.UnitVector();
            // Slope of the chain in view space as Z over its XY length. For example, a unit vector
            // with Z 0.6 and XY length 0.8 gives a tangent of 0.75, about 36.9°, which is then
            // compared with PartsSettingAngle.
            double zz = itemUnitVec.Z;
            double xyTan = zz / itemUnitVec.LengthXY();

            if (Angle.ToDegree(System.Math.Abs(System.Math.Atan(xyTan))) > Calc.PartsSettingAngle)
            {
                // Requires an axis-aligned view: one component of the mapped view axis must have
                // an absolute value near 1.
                if (Calc.IsNearValue(System.Math.Abs(transformRevVectorY.X), 1.0) || Calc.IsNearValue(System.Math.Abs(transformRevVectorY.Y), 1.0) || Calc.IsNearValue(System.Math.Abs(transformRevVectorY.Z), 1.0))
                {
                    // The base size is the 0.8 single length. posX is the horizontal direction
                    // perpendicular to the chain, and posY is perpendicular to both the chain and
                    // posX. The base length is laid along posY, and the XY extent of that is
                    // measured.
                    Point newSolBase = Point.XVector * GetSingleLength(0.8, drawingSurface);
                    //ベクトル方向実変位からレイアウト格子単位単純結果取得
                    Point vX = itemUnitVec.UnitVectorXY();
                    Point vY = Point.ZVector;
                    Point posX = Point.Cross(vX, vY);
                    Point posY = Point.Cross(itemUnitVec, posX.UnitVectorXY());
                    Point newSolPos = posY.UnitVector() * newSolBase.X;
                    double baseLength = newSolPos.DistanceXY(Point.Empty);
                    //ローカルXY面で平面図上サイズ割出
                    double prodLength = (1.0 / itemUnitVec.DistanceXY(Point.Empty)) * baseLength;
                    GC.KeepAlive(this);
                    return prodLength;
                }
            }
            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// コンテナ上での結合始終端属性を更新します。
        /// </summary>
        public void ReplaceConnectEnd(ContainerNode node)
        {
            // A missing node, or one belonging to another entity, is replaced by a fresh lookup.
            // Without any node, every chained item is marked as a connect end. With a node, the
            // end flag is cleared only on the parent port and each branch port it lists; other
            // chains keep their flags.
            if (node == null || node.ID != ID)
            {
                node = GetContainerNode();
            }
            if (node == null)
            {
                SetConnectEnd(true);
            }
            else
            {
                SetConnectEnd(node.PortNo.Parent, false);
                for (int i = 0; i < node.PortNo.Branches.Count; i++)
                {
                    SetConnectEnd(node.PortNo[i], false);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// An unknown chain number is ignored and takes no backup. Marking an extended chain as an
        /// end removes that chain instead, and the removal backs up again and runs CheckLink.
        /// </summary>
        public virtual void SetConnectEnd(short no, [MarshalAs(UnmanagedType.U1)] bool endflag)
        {
            if (items != null && items.ContainsKey(no))
            {
                base.Backup();

                if (endflag && IsExtendChainedItemNo(no))
                {
                    //拡張エンドを始終エンドに設定した時は拡張部分を削除
                    RemoveChainedItem(no);
                }
                else
                {
                    //既に設定ずみでも全て結合エンド設定処理を行う。
                    items.SetConnectEnd(no, endflag);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// With no chained items, nothing is backed up or changed. Otherwise every item gets the
        /// same end flag.
        /// </summary>
        public void SetConnectEnd([MarshalAs(UnmanagedType.U1)] bool endflag)
        {
            if (ChainedItems == null || ChainedItems.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            base.Backup();
            //既に設定ずみでも全て結合エンド設定処理を行う。
            ChainedItems.SetConnectEnd(endflag);
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool SetWeldConnectType(PartsSubSet subset, ChainedItem item)
        {
            if (item != null && !item.IsPackingConnectType())
            {
                string name;
                string jointGroupID = subset.GetJointGroupID(item.Size.Value1);
                if (Database.CachePartsSheets.JointGroups.ContainsKey(jointGroupID))
                {
                    var collection = Database.CachePartsSheets.JointGroups[jointGroupID];
                    if (collection != null)
                    {
                        foreach (var jointGroupItem in collection)
                        {
                            string folderID = jointGroupItem.FolderID;
                            string sheetID = jointGroupItem.SheetID;
                            PartsFolder? folder = base.Database.CachePartsSheets.GetPartsFolder(sheetID, folderID);
                            if (folder != null)
                            {
                                name = folder.GetPropertyValue("接合工法タイプ");
                                item.ConnectTypeName = name;
                                if (!string.IsNullOrEmpty(name))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                item.InsertTypeName = "";
                bool isWeld = item.IsWeldConnectType();
                GC.KeepAlive(this);
                return isWeld;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Turns an item whose current type passes IsDelWeldConnectType into "突合せ溶接". Items of any
        /// other type, and unknown numbers, are left alone without a backup.
        /// </summary>
        public void SetWeldConnectType(short no)
        {
            ChainedItem? item;

            if (this.items != null && this.items.ContainsKey(no))
            {
                item = items[no];
                if (item.IsDelWeldConnectType())
                {
                    Backup();
                    item.ConnectTypeName = "突合せ溶接";
                }
            }
        }

        /// <summary>
        /// The inverse of SetWeldConnectType(short): a weld-type item becomes "突合せ溶接(差込み)".
        /// </summary>
        public void SetDelWeldConnectType(short no)
        {
            ChainedItem? item;

            if (this.items != null && this.items.ContainsKey(no))
            {
                item = items[no];
                if (item.IsWeldConnectType())
                {
                    Backup();
                    item.ConnectTypeName = "突合せ溶接(差込み)";
                }
            }
        }

        /// <summary>
        /// 取り合いチェーンを削除します。
        /// </summary>
        public void RemoveChainedItem(short no)
        {
            if (items != null)
            {
                if (items.ContainsKey(no))
                {
                    base.Backup();

                    // CheckLink runs only after an item was actually removed, so link state is
                    // refreshed against the reduced chain set. An unknown number changes nothing
                    // and takes no backup.
                    this.ChainedItems.Remove(no);

                    CheckLink();
                }
            }
        }

        /// <summary>
        /// 指定番号の取り合い点を指定の値に更新します。
        /// </summary>
        public virtual void UpdateChainedItem(ChainedItem item)
        {
            // The backup is taken before the update, so the previous item state can be restored.
            base.Backup();
            items.Update(item);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The base defaults say an entity is neither a flat nor a vertical route and always
        /// displays its primitive; subclasses override them.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsFlatRoute()
        {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsVerticalRoute()
        {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsDisplayPrimitive([MarshalAs(UnmanagedType.U1)] bool spaceCheck)
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsDisplayPrimitive()
        {
            // The parameterless form checks without the space check.
            return IsDisplayPrimitive(false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsRouteZeroLength()
        {
            // Only the exact types Pipe, Duct and PipeBend are tested; subclasses and all other
            // entities report false.
            if (!(GetType() == typeof(Pipe) || GetType() == typeof(Duct) || GetType() == typeof(PipeBend)))
            {
                GC.KeepAlive(this);
                return false;
            }
            bool zero = Calc.IsNearZero(GetRouteLength());
            GC.KeepAlive(this);
            return zero;
        }
        public double GetRouteLength()
        {
            if (!(GetType() == typeof(Pipe) || GetType() == typeof(Duct) || GetType() == typeof(PipeBend)))
            {
                GC.KeepAlive(this);
                return 0;
            }

            // The route length is the straight distance between the points of chains 1 and 2, for
            // the same three exact types. It is 0 when either item is null.
            ChainedItem? ci1 = items[1];
            ChainedItem? ci2 = items[2];
            if (ci1 != null && ci2 != null)
            {
                Line ln = new Line(ci1.Point, ci2.Point);
                double double1 = ln.Length();
                GC.KeepAlive(this);
                return double1;
            }
            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// The subset ID comes from the container node. 0 means no node, and GetPartsSubSet also
        /// treats 0 as no subset.
        /// </summary>
        public uint GetPartsSubSetID(ref Container container)
        {
            ContainerNode? node = GetContainerNode(ref container);
            if (node != null)
            {
                uint result = node.PartsSubSetID;
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 0U;
        }

        public uint GetPartsSubSetID()
        {
            // Starting from a null container makes the node lookup find the container itself.
            Container? container = null;
            return GetPartsSubSetID(ref container);
        }

        public virtual PartsSubSet? GetPartsSubSet()
        {
            Container? container = null;
            return GetPartsSubSet(ref container);
        }

        public PartsSubSet? GetPartsSubSet(ref Container container)
        {
            uint subSetID = GetPartsSubSetID(ref container);
            // A zero ID gives null without a search. A found entity that is not a PartsSubSet also
            // gives null.
            if (subSetID != 0U)
            {
                return FindEntity(subSetID) as PartsSubSet;
            }
            return null;
        }

        public Purpose? GetLayerPurpose()
        {
            // Uses the purpose of the entity's layer, unlike GetPurpose, which uses the entity's
            // own PurposeID. A missing layer or a purpose ID of 0 gives null.
            Layer? layer = base.Database.Layers.FindLayer(LayerID);
            if (layer == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            uint purposeID = layer.PurposeID;
            if (purposeID == 0U)
            {
                return null;
            }
            return base.FindEntity(purposeID) as Purpose;
        }

        public Purpose? GetPurpose()
        {
            return FindEntity(PurposeID) as Purpose;
        }

        /// <summary>
        /// The purpose accessors below return an empty string rather than null when no Purpose
        /// entity is found.
        /// </summary>
        public string GetPurposeName()
        {
            Purpose? p = GetPurpose();
            if (p != null)
            {
                string v = p.Name;
                GC.KeepAlive(this);
                return v;
            }
            GC.KeepAlive(this);
            return "";
        }

        public string GetSystemPurpose()
        {
            Purpose? p = GetPurpose();
            if (p != null)
            {
                string v = p.PurposeType;
                GC.KeepAlive(this);
                return v;
            }
            GC.KeepAlive(this);
            return "";
        }

        public string GetPurposeCode()
        {
            Purpose? p = GetPurpose();
            if (p != null)
            {
                string v = p.GetNoteTextCode();
                GC.KeepAlive(this);
                return v;
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// Without a chained-item collection, the size type defaults to Pipe.
        /// </summary>
        public virtual SizeType GetSizeType()
        {
            if (ChainedItems != null)
            {
                SizeType v = ChainedItems.GetSizeType();
                GC.KeepAlive(this);
                return v;
            }
            GC.KeepAlive(this);
            return SizeType.Pipe;
        }

        public string GetPartsSubSetElCablePipeName()
        {
            string name = GetPartsSubSetName();
            if (string.IsNullOrEmpty(name))
            {
                GC.KeepAlive(this);
                return name;
            }
            // Cuts the subset name at its first "(". For example, "CV(22)" becomes "CV", a name
            // with no bracket is returned whole, and a name that starts with "(" becomes empty.
            int bracketIndex = name.IndexOf("(");
            if (bracketIndex < 0)
            {
                GC.KeepAlive(this);
                return name;
            }
            string value = name.Substring(0, bracketIndex);
            GC.KeepAlive(this);
            return value;
        }

        public string GetPartsSubSetName()
        {
            // An empty string covers three cases: no node, a subset ID of 0, or an ID that does
            // not resolve to a PartsSubSet.
            ContainerNode? node = GetContainerNode();
            if (node != null && node.PartsSubSetID > 0)
            {
                PartsSubSet? subSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
                if (subSet != null)
                {
                    string v = subSet.Name;
                    GC.KeepAlive(this);
                    return v;
                }
            }
            GC.KeepAlive(this);
            return "";
        }
        #endregion
    }
}
