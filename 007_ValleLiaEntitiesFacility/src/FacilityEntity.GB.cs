/*
 * Builds the drawing primitives, symbol sizes, entity lists, tooltip text and trackers that
 * facility parts use for pipes and ducts. Pipe bodies become cylinders and centerlines become
 * lines stretched past both ends. Vertical single-line sizes combine a symbol-size table lookup
 * with the surface scale and two entity scales. Route nodes are resolved to entities, with
 * single-line pipes and ducts replaced by their single-line entities. Trackers are created only
 * outside unit charts, and they pass this entity's ID and the surface's layout and viewport to
 * their commands.
 */
using System;
using System.Collections;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Primitives.Line;
using Primitive = ValleLia.Primitives.Primitive;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// FacilityEntity members that the facility parts call on their base class.
    /// </summary>
    public abstract partial class FacilityEntity
    {
        #region 作図

        /// <summary>
        /// 配管の円柱プリミティブを取得する。
        /// </summary>
        /// <param name="s">始点</param>
        /// <param name="length">長さ</param>
        /// <param name="radius">半径(保温を含む)</param>
        /// <param name="vector">管軸方向</param>
        /// <param name="divS">始点側が切断されている(端面を描かない)</param>
        /// <param name="divE">終点側が切断されている(端面を描かない)</param>
        protected Primitive GetPrimitivesPipe(Point s, double length, double radius, Point vector, bool divS, bool divE, IDrawingSurface drawingSurface)
        {
            // The axis is normalised so that the lower face's normal is a unit vector, and the
            // perpendicular from Vertical orients that circle. The cylinder's length comes only
            // from Depth.
            Point axis = vector.UnitVector();
            Cylinder cylinder = new Cylinder();
            cylinder.Depth = length;
            cylinder.ShapeOfLower.Center = s;
            cylinder.ShapeOfLower.Normal = axis;
            cylinder.ShapeOfLower.Vector = axis.Vertical();
            cylinder.ShapeOfLower.Radius = radius;
            // A cut end hides its end face, so joined pipe pieces do not draw a disc at the joint.
            cylinder.HideShapeOfLower = divS;
            cylinder.HideShapeOfUpper = divE;
            return cylinder;
        }

        /// <summary>
        /// 配管芯線のプリミティブを取得する。
        /// </summary>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <param name="extendS">延長距離(始点側)</param>
        /// <param name="extendE">延長距離(終点側)</param>
        protected Primitive GetPrimitivesPipeCenterline(Point s, Point e, double extendS, double extendE, short centerPenColor, short centerPenWidth, short centerPenPattern)
        {
            Line line = new Line();
            // The direction is a unit vector, so the extensions are plain lengths. For example,
            // s=(0,0), e=(10,0), extendS=2 and extendE=3 give a line from (-2,0) to (13,0).
            Point vector = (e - s).UnitVector();
            line.Shape.S = s - vector * extendS;
            line.Shape.E = e + vector * extendE;
            line.PenColor = centerPenColor;
            line.PenWidth = centerPenWidth;
            line.PenPattern = centerPenPattern;

            // 流体中心線
            SetRouteCenterLineHLAttribute(line);
            return line;
        }

        #endregion

        #region 単線

        /// <summary>
        /// 縦配管の単線記号サイズ。用途の記号キーに対応する縦管(竪)の記号サイズを使い、
        /// 無い用途は「一般(竪)」を使う。
        /// </summary>
        public double GetVerticalPipeSingleSize(IDrawingSurface drawingSurface)
        {
            // A missing surface or a scale of zero or less gives size 0. This check also keeps the
            // 1 / mat below from dividing by zero.
            if (drawingSurface == null) return 0;
            var mat = drawingSurface.TransformScale;
            if (mat <= 0) return 0;

            string key = GetSymbolScaleKey();
            // Only the listed keys get the "(竪)" suffix, so "排水" becomes "排水(竪)". Any other key,
            // including an empty one, uses "一般(竪)".
            switch (key)
            {
                case "一般":
                case "排水":
                case "排水2":
                case "排水3":
                case "汚水":
                case "冷媒":
                case "スパイラル":
                case "スパイラル1":
                case "スパイラル2":
                case "スパイラル3":
                    key += "(竪)";
                    break;
                default:
                    key = "一般(竪)";
                    break;
            }
            // The table size is read at the inverse of the surface scale and then multiplied by
            // both entity scales. For example, a base of 2 with SingleScaleVerticalPipe 1.5 and a
            // viewport single scale of 2 gives 6.
            var baseSize = SingleLineSetting.get_PurposeSymbolSize(key).GetSymbolSize(1 / mat);
            var size2 = this.SingleScaleVerticalPipe * baseSize;
            return this.get_SingleScale(drawingSurface.ViewportID) * size2;
        }

        #endregion

        #region ルート

        /// <summary>
        /// ノードのエンティティを返す。単線表示の配管・ダクトは単線エンティティに置き換える。
        /// </summary>
        protected DbEntities GetEntities(IEnumerable nodes, Viewport viewport)
        {
            // A null node list gives an empty collection, never null.
            DbEntities dbEntities = new DbEntities();
            if (nodes == null)
            {
                return dbEntities;
            }
            // Every element is cast to ContainerNode, so an element of another type throws
            // InvalidCastException.
            foreach (ContainerNode node in nodes)
            {
                // Nodes whose ID does not resolve to a FacilityEntity add nothing.
                if (node == null || !(FindEntity(node.ID) is FacilityEntity facilityEntity))
                {
                    continue;
                }
                // The exact-type comparison means subclasses of Pipe or Duct keep their own
                // entity. Substitution also needs a viewport in which single depiction is
                // possible.
                if (viewport != null && facilityEntity.canSingleDepiction(viewport) && (facilityEntity.GetType() == typeof(Pipe) || facilityEntity.GetType() == typeof(Duct)))
                {
                    for (int i = 0; i < node.SingleIDCount; i++)
                    {
                        // IDs are checked before adding, so single-line entities shared by several
                        // nodes are added once. IDs that resolve to nothing are skipped.
                        if (!dbEntities.Contains(node.get_SingleID(i)))
                        {
                            DbEntity dbEntity = FindEntity(node.get_SingleID(i));
                            if (dbEntity != null)
                            {
                                dbEntities.Add(dbEntity);
                            }
                        }
                    }
                }
                else if (!dbEntities.Contains(facilityEntity.ID))
                {
                    dbEntities.Add(facilityEntity);
                }
            }
            return dbEntities;
        }

        #endregion

        #region ツールチップ

        /// <summary>
        /// 配管作成トラッカーのツールチップ(接続口のサイズと用途)
        /// </summary>
        protected string GetRootInfoToolTipText(short chainedItemNo)
        {
            // An unknown port number gives no tooltip.
            ChainedItem item = get_ChainedItem(chainedItemNo);
            if (item == null)
            {
                return null;
            }
            string size = item.Size != null ? item.Size.GetSizeText() : null;
            string purpose = item.GetDisplayPurposeName();
            // The result has two lines, size and then purpose. A missing or empty value in either
            // line is replaced by the Text04 text.
            return LanguageText.FacilityEntity.Text02 + (string.IsNullOrEmpty(size) ? LanguageText.FacilityEntity.Text04 : size)
                + "\n" + LanguageText.FacilityEntity.Text03 + (string.IsNullOrEmpty(purpose) ? LanguageText.FacilityEntity.Text04 : purpose);
        }

        #endregion

        #region トラッカー

        /// <summary>
        /// 配管追加作成用トラッカーの作成
        /// </summary>
        protected Tracker CreatePipeCreateTracker(IDrawingSurface drawingSurface, UInt32 id, Int16 chaindItemNo, Point disppoint, Point argpoint)
        {
            // Unit charts never offer pipe creation.
            if (this.IsUnitChart())
            {
                return null;
            }
            // The ID is cast to Int32, so values above Int32.MaxValue turn negative in the command
            // argument.
            return this.CreatePipeCreateTracker(drawingSurface, "Cmd.Facility.PipingCreate", (Int32)id, chaindItemNo, disppoint, argpoint);
        }

        /// <summary>
        /// スパイラルダクト追加作成用トラッカーの作成。作成コマンドは接続口のサイズ分類から
        /// スパイラルダクトを作るので、配管作成と同じコマンドを使う。
        /// </summary>
        protected Tracker CreateSpiralCreateTracker(IDrawingSurface drawingSurface, UInt32 id, Int16 chaindItemNo, Point disppoint, Point argpoint)
        {
            // This delegates entirely, so it keeps the same unit-chart rule.
            return this.CreatePipeCreateTracker(drawingSurface, id, chaindItemNo, disppoint, argpoint);
        }

        /// <summary>
        /// 基点から配管作成トラッカーを出すかどうか。分岐口(3)だけを持ち、それが未接続の時。
        /// </summary>
        protected virtual bool IsBasePointToPipeCreateTracker(ContainerNode node)
        {
            // Port 3 must exist, port 4 must not exist, and port 3 must not be connected at its
            // end.
            ChainedItem third = get_ChainedItem(3);
            if (third == null || get_ChainedItem(4) != null || third.ConnectEnd)
            {
                return false;
            }
            // With no node, the tracker is offered. Otherwise it is offered only if the node's
            // ports do not already include port 3.
            return node == null || !node.PortNo.Contains(third.No);
        }

        /// <summary>
        /// 編集トラッカー(移動・平面回転・立面回転)を出すかどうか。単線図では出さない。
        /// 分岐に載る部品(くさびノード)は立面回転ができる。
        /// </summary>
        protected virtual void IsCreateEditTracker(IDrawingSurface drawingSurface, ContainerNode node, ref bool isEnabledMove, ref bool isEnabledRotateInPlan, ref bool isEnabledRotateV, ref bool isInvisibleRotateV)
        {
            // In a unit chart the three enabled flags are cleared, while isInvisibleRotateV is
            // left as the caller set it.
            if (this.IsUnitChart())
            {
                isEnabledMove = false;
                isEnabledRotateInPlan = false;
                isEnabledRotateV = false;
                return;
            }
            // Outside unit charts the flags keep the caller's values; a wedge node only forces
            // vertical rotation on.
            if (node != null && node.IsWedgeNode())
            {
                isEnabledRotateV = true;
            }
        }

        /// <summary>
        /// 立面回転トラッカーの作成。回転コマンドに基点と角度を渡し、ハンドルは角度の方向に置く。
        /// </summary>
        protected Tracker CreateRotateVTracker(IDrawingSurface drawingSurface, Point point, double angle)
        {
            // A null rotate tracker is passed through unchanged, so callers must check for null.
            Tracker tracker = CreateRotateTracker(drawingSurface, point, angle);
            if (tracker == null)
            {
                return null;
            }
            tracker.ClientColorNo = SystemColorNo.Item63;
            return tracker;
        }

        /// <summary>
        /// 非表示範囲の端点移動トラッカーの作成
        /// </summary>
        /// <param name="point">端点</param>
        /// <param name="index">非表示範囲の番号</param>
        /// <param name="side">"S" 始点 / "E" 終点</param>
        protected Tracker CreateHideAreaMoveTracker(IDrawingSurface drawingSurface, Point point, int index, string side)
        {
            // The fields are joined with "|" in a fixed order: layout, viewport, point, entity ID,
            // range index and side. The point is written using its string form.
            string arg = String.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|{5}",
                drawingSurface.LayoutID,
                drawingSurface.ViewportID,
                point,
                ID,
                index,
                side);
            Tracker tracker = CreateBasicTracker(drawingSurface, point, "Cmd.Facility.HideAreaMove", arg);
            if (tracker == null)
            {
                return null;
            }
            tracker.ClientColorNo = SystemColorNo.Item63;
            tracker.CursorName = "Move";
            // Point mode together with the Move cursor makes the tracker drag a single end of the
            // hide range.
            tracker.Mode = TrackerMode.Point;
            return tracker;
        }

        #endregion
    }
}
