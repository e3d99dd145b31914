/*
 * Provides the shared base for commands that edit drawing viewports: it tracks the selected
 * viewport entities, snapshots and restores their parameters, rescales or fits them, and aligns
 * one view's position to another's. OnInitialize must run first, because it creates the selection
 * list, the backup dictionary and the rubber list that every other instance member reads. A
 * typical flow picks a viewport with SetStartupViewport, snapshots it with
 * BackupViewportParameter, and then edits it through ReScaleViewport, ViewportFit or
 * AlignmentViewport. ReturnViewportParameterToBackup undoes those edits from the snapshot. During
 * alignment, CreateAlignmentRubber draws a dotted guide line and an arrow computed by
 * GetOffsetVector, and ClearAlignmentRubber removes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ビューポートコマンド
    /// </summary>
    public abstract class ViewportCommand : Command
    {
        /// <summary>
        /// ビュー
        /// </summary>
        protected Entities.Drawing.Viewport viewport = null;

        /// <summary>
        /// 選択されたビュー
        /// </summary>
        protected List<Entities.Drawing.Viewport> selectedViewportEntities = null;

        /// <summary>
        /// 位置揃え補助線
        /// </summary>
        protected List<RubberOfPrimitive> alignmentRubberItems = null;

        /// <summary>
        /// 一時保管するビューポートリスト
        /// Key=ビューポートのデータベースID
        /// </summary>
        protected Dictionary<uint, ViewportParameter> backupViewport = null;

        /// <summary>
        /// 一時保管用ビューポートパラメータクラス
        /// </summary>
        protected class ViewportParameter
        {
            /// <summary>
            /// Snapshot fields for one viewport, filled by BackupViewportParameter and read back by
            /// ReturnViewportParameterToBackup, ResizeViewportByScale and
            /// UpdateViewportHollowEdges; RangeX and RangeY repeat Range.X and Range.Y, and
            /// ViewportID and RangeX/RangeY are not written back.
            /// </summary>
            public int ViewportID;
            public RectangleF Range;
            public double Scale;
            public Point Center;
            public float RangeX;
            public float RangeY;
            public Point Offset;
            public Point SavedOffset;
            public float MarginLeft;
            public float MarginTop;
            public float MarginRight;
            public float MarginBottom;
            public double Rotate;
            /// <summary>
            /// Rectangles cut out of the view, later filtered by UpdateViewportHollowEdges and
            /// scaled by ResizeViewportByScale.
            /// </summary>
            public List<RectangleF> HollowRangeList;
        }

        /// <summary>
        /// コマンドの初期化処理
        /// </summary>
        /// <param name="cmd">コマンド文字列</param>
        /// <param name="args">コマンド引数</param>
        /// <param name="selectEntity">選択オブジェクト保存コレクションクラスインスタンス</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Starts each run with an empty selection and fresh collections, so nothing from an
            // earlier run of the same command instance is carried over.
            selectEntity.Clear();
            selectedViewportEntities = new List<Entities.Drawing.Viewport>();
            backupViewport = new Dictionary<uint, ViewportParameter>();
            alignmentRubberItems = new List<RubberOfPrimitive>();
            return true;
        }

        /// <summary>
        /// SelectPoint項目にレイアウトのビューポートの頂点情報を登録
        /// ※呼び出し先でSelectPointオブジェクトでのclearAdditionalPointの呼び出しは不要
        /// </summary>
        /// <param name="selectPoint">マウス座標表示ポップアップウィンドウオブジェクト</param>
        /// <param name="layout">対象レイアウト</param>
        public static void AddAdditionalPointOfViewOnLayout(ref SelectPoint selectPoint, ValleLia.Drawing.Layout layout)
        {
            // Passing 0 as the excluded ID means no viewport is skipped, because the overload only
            // skips when the ID is non-zero.
            AddAdditionalPointOfViewOnLayout(ref selectPoint, layout, 0);
        }
        public static void AddAdditionalPointOfViewOnLayout(ref SelectPoint selectPoint, ValleLia.Drawing.Layout layout, uint excludeViewportID)
        {
            // A null layout leaves the selectPoint untouched, including any additional points it
            // already holds.
            if (layout != null)
            {
                // Clearing here is why callers need not call ClearAdditionalPoint themselves
                // before adding the corner and center points.
                selectPoint.ClearAdditionalPoint();
                foreach (ValleLia.Drawing.Viewport viewport in layout.ViewportList.List)
                {
                    if (excludeViewportID != 0 && viewport.ID == excludeViewportID)
                        continue;
                    AddAdditionalPoint(ref selectPoint, viewport);
                }
            }
        }

        public void AddAdditionalPointOfViewOnLayoutExcludeSelectedViewport(ref SelectPoint selectPoint, ValleLia.Drawing.Layout layout)
        {
            // Unlike the static overload, this skips every selected viewport that belongs to this
            // layout, so a view cannot snap to its own corners while it is being edited.
            if (layout != null)
            {
                selectPoint.ClearAdditionalPoint();
                List<uint> deleteID = new List<uint>();
                foreach (Entities.Drawing.Viewport viewportEntity in selectedViewportEntities)
                {
                    // Only selected entities on this layout are collected; selections on other
                    // layouts cannot match any viewport in this list.
                    if (layout.ID == viewportEntity.LayoutID)
                    {
                        deleteID.Add(viewportEntity.ID);
                    }
                }
                foreach (ValleLia.Drawing.Viewport viewport in layout.ViewportList.List)
                {
                    if (deleteID.Contains(viewport.ID))
                        continue;
                    AddAdditionalPoint(ref selectPoint, viewport);
                }
            }
        }

        /// <summary>
        /// 選択ポップアップウィンドウに追加補助点を追加
        /// </summary>
        /// <param name="selectPoint">選択ポップアップウィンドウオブジェクト</param>
        private static void AddAdditionalPoint(ref SelectPoint selectPoint, ValleLia.Drawing.Viewport viewport)
        {
            // Adds five snap points in a fixed order: (X+W, Y+H), (X, Y+H), (X, Y), (X+W, Y) and
            // the center. For a range of (10, 20, 100, 50) this gives (110,70), (10,70), (10,20),
            // (110,20) and (60,45), all with Z 0.
            RectangleF viewRange = viewport.Range;
            double x = viewRange.X;
            double y = viewRange.Y;
            double width = viewRange.Width;
            double height = viewRange.Height;
            double right = width + x;
            double bottom = height + y;
            Point pos = new Point(right, bottom, 0.0);
            selectPoint.AddAdditionalPoint(pos);
            pos = new Point(x, bottom, 0.0);
            selectPoint.AddAdditionalPoint(pos);
            pos = new Point(x, y, 0.0);
            selectPoint.AddAdditionalPoint(pos);
            pos = new Point(right, y, 0.0);
            selectPoint.AddAdditionalPoint(pos);
            pos = new Point(width * 0.5 + x, height * 0.5 + y, 0.0);
            selectPoint.AddAdditionalPoint(pos);
        }
        
        /// <summary>
        /// コマンドライン引数からスタートアップビューの設定
        /// </summary>
        /// <param name="args">スタートアップビューの設定</param>
        protected bool SetStartupViewport(string[] args)
        {
            uint viewportID;
            // Picks the viewport ID in this order: with two or more args, the second arg is
            // parsed; with exactly one arg, the current viewport is used; with no args, or one arg
            // and no current viewport, the method fails.
            int count = args.Length;
            if (count >= 2)
                viewportID = StringConvert.ToUInt32(args[1]);
            else if (count == 1 && CurrentViewport != null)
                viewportID = CurrentViewport.ID;
            else
                return false;

            // An ID of 0, such as an unparseable argument, fails before any lookup.
            if (viewportID == 0)
                return false;

            Entities.Drawing.Viewport viewportEntity = FindEntity(viewportID) as Entities.Drawing.Viewport;
            // The viewport field is assigned even when the lookup does not yield a Viewport
            // entity, so after a false return it may be null.
            viewport = viewportEntity;
            if (viewportEntity == null)
                return false;

            // 選択されたビューポートを記録
            selectedViewportEntities.Add(viewportEntity);

            // The entity is already in selectedViewportEntities when the lock check fails, so a
            // locked view stays selected even though false is returned and a warning is shown.
            if (viewport.Lock)
            {
                ValleLia.Application.MessageBox.ShowWarning("ビューが固定されているため編集できません。", Name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 対象ビューポートのパラメータをバックアップ
        /// </summary>
        protected void BackupViewportParameter()
        {
            // Replaces the dictionary, so only the current selection is backed up. Dictionary.Add
            // throws ArgumentException if the same viewport ID appears twice in the selection.
            backupViewport = new Dictionary<uint, ViewportParameter>();
            foreach (Entities.Drawing.Viewport viewportEntity in selectedViewportEntities)
            {
                ViewportParameter param = new ViewportParameter();
                param.Range = viewportEntity.Range;
                param.Scale = viewportEntity.Scale;
                param.Center = viewportEntity.Center;
                param.RangeX = viewportEntity.Range.X;
                param.RangeY = viewportEntity.Range.Y;
                param.Offset = viewportEntity.Offset;
                param.SavedOffset = viewportEntity.SavedOffset;
                param.MarginLeft = viewportEntity.MarginLeft;
                param.MarginTop = viewportEntity.MarginTop;
                param.MarginRight = viewportEntity.MarginRight;
                param.MarginBottom = viewportEntity.MarginBottom;
                param.Rotate = viewportEntity.Rotate;
                // The list reference is stored, not a copy of its rectangles.
                param.HollowRangeList = viewportEntity.HollowRangeList;
                backupViewport.Add(viewportEntity.ID, param);
            }
        }

        /// <summary>
        /// 対象ビューポートのパラメータをバックアップから戻す
        /// </summary>
        protected void ReturnViewportParameterToBackup()
        {
            // Selected entities that were added after the last backup have no entry and are left
            // unchanged.
            foreach (Entities.Drawing.Viewport viewportEntity in selectedViewportEntities)
            {
                if (backupViewport.ContainsKey(viewportEntity.ID))
                {
                    ViewportParameter param = backupViewport[viewportEntity.ID];
                    viewportEntity.Range = param.Range;
                    viewportEntity.Scale = param.Scale;
                    viewportEntity.Center = param.Center;
                    viewportEntity.Offset = param.Offset;
                    viewportEntity.SavedOffset = param.SavedOffset;
                    viewportEntity.MarginLeft = param.MarginLeft;
                    viewportEntity.MarginTop = param.MarginTop;
                    viewportEntity.MarginRight = param.MarginRight;
                    viewportEntity.MarginBottom = param.MarginBottom;
                    viewportEntity.Rotate = param.Rotate;
                    viewportEntity.HollowRangeList = param.HollowRangeList;
                }
            }
        }

        /// <summary>
        /// ビュー抜きリストの更新
        /// ビューポート範囲が表示されるように更新
        /// </summary>
        /// <param name="viewportEntity">ビューポートエンティティ</param>
        protected void UpdateViewportHollowEdges(Entities.Drawing.Viewport viewportEntity, ref string errmsg)
        {
            // errmsg is empty on return unless every part of the view would be hollowed out.
            errmsg = "";
            // Works from the backed-up hole list, so BackupViewportParameter must run first; with
            // no backup the entity is not changed.
            if (backupViewport.ContainsKey(viewportEntity.ID))
            {
                List<RectangleF> okList = new List<RectangleF>();
                var region = new Region(viewportEntity.Range);
                foreach (RectangleF area in backupViewport[viewportEntity.ID].HollowRangeList)
                {
                    // Keeps only holes that still touch the current range and subtracts each from
                    // a region that starts as the whole range.
                    if (viewportEntity.Range.IntersectsWith(area))
                    {
                        okList.Add(area);
                        region.Exclude(area);
                        // Region.IsVisible is false only when no part of the range is left after
                        // the exclusions, so the edit is rejected and the hole list is not
                        // replaced.
                        if (!region.IsVisible(viewportEntity.Range))
                        {
                            errmsg = "ビューがすべて抜かれる座標は指定できません。";
                            return;
                        }
                    }
                }
                // The list is replaced only when some holes were dropped; equal counts mean every
                // backed-up hole still intersects.
                if (viewportEntity.HollowRangeList.Count != okList.Count)
                    viewportEntity.HollowRangeList = okList;
            }
        }

        /// <summary>
        /// ビューの尺度の変更
        /// </summary>
        protected void ReScaleViewport()
        {
            // ビューが複数かつ尺度が異なる場合は、ダイアログの初期値を設定しない
            bool isSameScale = true;
            // Each selected scale is compared with the scale of the viewport field, which
            // SetStartupViewport set; one mismatch leaves the dialog without a preset scale.
            if (selectedViewportEntities.Count > 1)
            {
                foreach (Entities.Drawing.Viewport viewportEntity in selectedViewportEntities)
                {
                    if (viewport.Scale != viewportEntity.Scale)
                    {
                        isSameScale = false;
                        break;
                    }
                }
            }

            ViewportScaleDialog dialog = new ViewportScaleDialog();
            if (isSameScale)
                dialog.Scale = viewport.Scale;
            // A cancelled dialog or a scale of 0 changes nothing, which also keeps the ratio in
            // ResizeViewportByScale from dividing by zero on a later call.
            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                double scale = dialog.Scale;
                if (scale != 0.0)
                {
                    foreach (Entities.Drawing.Viewport viewportEntity in selectedViewportEntities)
                    {
                        // The old scale is kept so that ResizeViewportByScale can derive the size
                        // ratio after the new scale has been assigned.
                        double viewscale = viewportEntity.Scale;
                        viewportEntity.Scale = scale;
                        if (dialog.ReSizeViewByScale)
                        {
                            ResizeViewportByScale(viewportEntity, viewscale);
                        }
                        // The scroll offset is saved after rescaling and resizing, so it reflects
                        // the final geometry; all entities are flushed once after the loop.
                        viewportEntity.SaveOffsetByCurrentScrollPosition();
                    }
                    FlushUpdateEntities();
                }
            }
        }

        /// <summary>
        /// スケールによるビューポートのリサイズ
        /// ビューポートサイズ、範囲、オフセットを尺度から計算
        /// </summary>
        protected void ResizeViewportByScale(Entities.Drawing.Viewport viewportEntity, double backupScale)
        {
            // ratio is new scale over old scale; the entity's Scale must already hold the new
            // value. For old 1 and new 2, the ratio is 2.
            double ratio = viewportEntity.Scale / backupScale;

            // ビューポートの外接矩形
            RectangleF backup = viewportEntity.Range;
            // Only width and height are scaled; Range.X and Range.Y stay, and the visible shift
            // comes from LocationX and LocationY below.
            RectangleF rc = viewportEntity.Range;
            float x = viewportEntity.LocationX;
            float y = viewportEntity.LocationY;
            rc.Width = (float)(rc.Width * ratio);
            rc.Height = (float)(rc.Height * ratio);
            List<RectangleF> backupHollowRangeList = viewportEntity.HollowRangeList;
            viewportEntity.Range = rc;
            // Reads the backed-up center through the dictionary indexer, which throws if
            // BackupViewportParameter did not record this viewport.
            viewportEntity.Center = backupViewport[viewportEntity.ID].Center;
            
            // Half of the size change. For a width going from 100 to 200, deltX is (100 − 200) ×
            // 0.5 = −50.
            double deltX = (backup.Width - rc.Width) * 0.5;
            double deltY = (backup.Height - rc.Height) * 0.5;
            float offsetX = (float)deltX;
            float offsetY = (float)deltY;

            // Left-based alignments negate the horizontal shift (−50 becomes 50), and Top, Bottom
            // and Center cancel it. Other alignments keep deltX as it is.
            if (viewportEntity.BaseAlignment == ValleLia.Entities.Drawing.Viewport.Alignment.LeftBottom
             || viewportEntity.BaseAlignment == ValleLia.Entities.Drawing.Viewport.Alignment.LeftTop
             || viewportEntity.BaseAlignment == ValleLia.Entities.Drawing.Viewport.Alignment.Left)
            {
                offsetX = -offsetX;
            }
            else if (viewportEntity.BaseAlignment == ValleLia.Entities.Drawing.Viewport.Alignment.Bottom
                  || viewportEntity.BaseAlignment == ValleLia.Entities.Drawing.Viewport.Alignment.Top
                  || viewportEntity.BaseAlignment == ValleLia.Entities.Drawing.Viewport.Alignment.Center)
            {
                offsetX = 0.0f;
            }

            // Top-based alignments negate the vertical shift; Left, Right and Center cancel it.
            // Center is in both cancelling groups, so a centered view keeps its location.
            if (viewportEntity.BaseAlignment == ValleLia.Entities.Drawing.Viewport.Alignment.RightTop
             || viewportEntity.BaseAlignment == ValleLia.Entities.Drawing.Viewport.Alignment.LeftTop 
             || viewportEntity.BaseAlignment == ValleLia.Entities.Drawing.Viewport.Alignment.Top)
            {
                offsetY = -offsetY;
            }
            else if (viewportEntity.BaseAlignment == ValleLia.Entities.Drawing.Viewport.Alignment.Left 
                  || viewportEntity.BaseAlignment == ValleLia.Entities.Drawing.Viewport.Alignment.Right 
                  || viewportEntity.BaseAlignment == ValleLia.Entities.Drawing.Viewport.Alignment.Center)
            {
                offsetY = 0.0f;
            }
            viewportEntity.LocationX = (float)(offsetX + x);
            viewportEntity.LocationY = (float)(offsetY + y);

            int count = backupHollowRangeList.Count;
            for (int i = 0; i < count; ++i)
            {
                RectangleF hole = backupHollowRangeList[i];

                // Each hole corner is scaled about the old location (x, y) by the same ratio and
                // then shifted like the view. With x = 0, ratio 2 and offset 50, a hole at X 10
                // moves to 20 + 50 = 70 and its width doubles.
                hole.X = (float)((hole.X - x) * ratio + x);
                hole.Y = (float)((hole.Y - y) * ratio + y);
                hole.Offset(offsetX, offsetY);
                hole.Width = (float)(hole.Width * ratio);
                hole.Height = (float)(hole.Height * ratio);
                backupHollowRangeList[i] = hole;
            }
            // The hole list is edited in place through its reference and then reassigned to the
            // entity.
            viewportEntity.HollowRangeList = backupHollowRangeList;
        }

        /// <summary>
        /// ビューポートの注釈をビューの拡大縮小を反映する
        /// </summary>
        protected void ViewportFit()
        {
            foreach (Entities.Drawing.Viewport viewportEntity in selectedViewportEntities)
            {
                // Fits each selected view and stores its new scroll offset; all entities are
                // flushed once after the loop.
                viewportEntity.Fit(true);
                viewportEntity.SaveOffsetByCurrentScrollPosition();
            }
            FlushUpdateEntities();
        }

        /// <summary>
        /// ビューポートの位置揃え
        /// </summary>
        /// <param name="targetView">基準となるビュー</param>
        protected void AlignmentViewport(ValleLia.Drawing.Viewport targetView)
        {
            // With nothing selected, nothing is changed and no redraw is requested.
            if (selectedViewportEntities.Count < 1)
                return;

            foreach (Entities.Drawing.Viewport viewportEntity in selectedViewportEntities)
            {
                Point offsetVector = new Point();
                // If any offset cannot be computed, the method returns at once: views handled
                // earlier keep their new offsets, and no layout redraw is requested.
                if (!GetOffsetVector(viewportEntity, targetView, ref offsetVector))
                    return;

                Point offset = viewportEntity.Offset;
                viewportEntity.Offset = offset + offsetVector;
            }
            SetRedrawLayout();
        }

        protected static bool CheckAlignmentViewport(ValleLia.Drawing.Viewport alignmentView, bool showMessage)
        {
            // Locked views are always rejected. showMessage only controls whether the reason is
            // reported.
            if (alignmentView.Lock)
            {
                if (showMessage)
                    ValleLia.Application.Message.Error("固定されたビューは指定できません。");
                return false;
            }

            Point viewDirection = alignmentView.Normal;
            Point viewY = alignmentView.Vector;
            // Both the normal and the view's Vector must lie along coordinate axes, which rules
            // out isometric views and rotations that are not multiples of an axis.
            if (!(viewDirection.IsAxisVector() && viewY.IsAxisVector()))
            {
                if (showMessage)
                    ValleLia.Application.Message.Error("アイソメや回転したビューは指定できません。");

                return false;
            }
            return true;
        }

        /// <summary>
        /// ビューのアイソメ・回転チェック
        /// ビュー回転はZ軸の回転のみとする
        /// </summary>
        protected bool CheckAlignmentViewport(ValleLia.Drawing.Viewport alignmentView)
        {
            return CheckAlignmentViewport(alignmentView, true);
        }

        /// <summary>
        /// ビュー位置合わせ対象のビューのアイソメ・回転チェック
        /// Z軸の回転のみ可
        /// </summary>
        protected bool CheckAlignmentTargetViewport(ValleLia.Drawing.Viewport targetView, ref string reason)
        {
            // Each selected view is checked against the target, and the first failure sets reason
            // and stops. An empty selection passes.
            reason = "";
            foreach (Entities.Drawing.Viewport viewportEntity in selectedViewportEntities)
            {
                // Scales are compared with a tolerance through IsNearValue, not with exact
                // equality.
                if (!ValleLia.Math.Calc.IsNearValue(targetView.Scale, viewportEntity.Scale))
                {
                    reason = "縮尺が異なる場合は、位置を揃えることができません。";
                    return false;
                }

                ValleLia.Drawing.Viewport viewport = base.Viewports[viewportEntity.ID];
                if (viewport == null)
                {
                    reason = "ビューの情報が取得できませんでした。";
                    return false;
                }

                Point zAxis = Point.ZVector;
                Point localZVector = targetView.VectorToModel(zAxis);
                // Maps the model Z axis through the target view and fails only when the result has
                // a Z part that is not near zero and is also not parallel to Z, which marks an
                // isometric target.
                if (!ValleLia.Math.Calc.IsNearZero(localZVector.Z) && !localZVector.IsParallel(Point.ZVector))
                {
                    reason = "アイソメビューと位置を揃えることはできません。";
                    return false;
                }

                // 両方のビューの表示範囲チェック
                double yMin = viewport.Range.Y;
                double yMax = yMin + viewport.Range.Height;
                double targetYMin = targetView.Range.Y;
                double targetYMax = targetYMin + targetView.Range.Height;
                // Fails only when both the Y extents and the X extents are disjoint. For Y ranges
                // [0,10] and [20,30] with X ranges [0,10] and [5,15], the X ranges overlap, so the
                // check passes.
                if ((yMax < targetYMin) || (targetYMax < viewport.Range.Y))
                {
                    double xMin = viewport.Range.X;
                    double xMax = xMin + viewport.Range.Width;
                    double targetXMin = targetView.Range.X;
                    double targetXMax = targetXMin + targetView.Range.Width;
                    if ((xMax < targetXMin) || (targetXMax < viewport.Range.X))
                    {
                        reason = "ビューの表示範囲が完全に外れています。両方のビューで一部でも表示範囲が重なる部分が必要です。";
                        return false;
                    }
                }
            }
            return true;
        }

        protected bool CheckAlignmentTargetViewport(ValleLia.Drawing.Viewport targetView)
        {
            string reason = null;
            return CheckAlignmentTargetViewport(targetView, ref reason);
        }

        /// <summary>
        /// 移動元ビューと対象ビューのリファレンスとなる一致を判断し対象ビューへのオフセットベクトルを取得
        /// アイソメ・回転チェック不要
        /// </summary>
        /// <param name="viewportEntity">ビューポートエンティティ</param>
        /// <param name="targetView">ビュー</param>
        /// <param name="vector">対象ビューへのオフセットベクトル</param>
        /// <param name="isAlignmentX">Y方向を合わせた場合true、X方向を合わせた場合false</param>
        /// <returns>true:取得成功</returns>
        protected bool GetOffsetVector(Entities.Drawing.Viewport viewportEntity, ValleLia.Drawing.Viewport targetView, ref Point vector, ref bool isAlignmentX)
        {
            // A null target view or an unresolved viewport returns false and leaves vector and
            // isAlignmentX untouched.
            if (targetView == null)
                return false;

            ValleLia.Drawing.Viewport viewport = base.Viewports[viewportEntity.ID];
            if (viewport == null)
            {
                return false;
            }

            // 対象ビューの中心点の用紙上の位置と、X、Y、Zを取得
            Point sourceOrigin = targetView.Center;
            // Both origins start from the target view's center. One is mapped to paper through the
            // moving view and the other through the target view, so their difference is how far
            // the same model point appears apart on the sheet.
            sourceOrigin = viewport.PointToPaper(sourceOrigin);

            Point targetOrigin = targetView.Center;
            targetOrigin = targetView.PointToPaper(targetOrigin);

            // Z is dropped so the offset stays on the paper plane.
            sourceOrigin.Z = 0.0;
            targetOrigin.Z = 0.0;
            Point sourceX = Point.XVector;
            sourceX = viewport.VectorToPaper(sourceX);
            Point targetX = Point.XVector;
            targetX = targetView.VectorToPaper(targetX);
            Point sourceY = Point.YVector;
            sourceY = viewport.VectorToPaper(sourceY);
            Point targetY = Point.YVector;
            targetY = targetView.VectorToPaper(targetY);
            Point sourceZ = Point.ZVector;
            sourceZ = viewport.VectorToPaper(sourceZ);
            Point targetZ = Point.ZVector;
            targetZ = targetView.VectorToPaper(targetZ);
            
            // 対象ビューの向きと同じものがあるか？
            bool isAlignedX = (!sourceX.IsEmptyXY() && !targetX.IsEmptyXY() && sourceX.IsParallel(targetX));
            bool isAlignedY = (!sourceY.IsEmptyXY() && !targetY.IsEmptyXY() && sourceY.IsParallel(targetY));
            bool isAlignedZ = (!sourceZ.IsEmptyXY() && !targetZ.IsEmptyXY() && sourceZ.IsParallel(targetZ));

            int count = 0;
            if (isAlignedX)
                ++count;
            if (isAlignedY)
                ++count;
            if (isAlignedZ)
                ++count;

            // 対象ビューの向きがひとつしか一致しない場合
            if (count == 1)
            {
                if (isAlignedX)
                {
                    Point vectorTarget = targetOrigin - sourceOrigin;
                    vector = sourceX * vectorTarget.ComponentsOfVector(sourceX);
                }
                else if (isAlignedY)
                {
                    Point vectorTarget = targetOrigin - sourceOrigin;
                    vector = sourceY * vectorTarget.ComponentsOfVector(sourceY);
                }
                else if (isAlignedZ)
                {
                    Point vectorTarget = targetOrigin - sourceOrigin;
                    vector = sourceZ * vectorTarget.ComponentsOfVector(sourceZ);
                }
            }
            else
            {
                // With zero, two or three matching axes, a pure X or pure Y paper offset is chosen
                // from the layout of the two ranges. Only this branch writes isAlignmentX.
                RectangleF sourceRect = viewport.Range;
                if (sourceRect.IntersectsWith(targetView.Range))
                {
                    // ビューが重なってる場合、重なった部分で縦長ならY、横長ならX
                    sourceRect.Intersect(targetView.Range);
                    // For an overlap 40 wide and 10 tall, isAlignmentX is true and the vector is
                    // (dx, 0, 0).
                    isAlignmentX = (sourceRect.Width >= sourceRect.Height);
                }
                else
                {
                    // ビューが重なってない場合、X軸で判断し、
                    // 移動元ビューの同じX軸線上に対象ビューがあればYを、なければXを選択
                    Point start = new Point(0, viewport.Range.Y, 0);
                    Point end = new Point(0, viewport.Range.Height + viewport.Range.Y, 0);
                    ValleLia.Math.Line line = new ValleLia.Math.Line(end, start);

                    Point start2 = new Point(0, targetView.Range.Y, 0);
                    Point end2 = new Point(0.0, targetView.Range.Height + targetView.Range.Y, 0);
                    ValleLia.Math.Line line2 = new ValleLia.Math.Line(end2, start2);

                    isAlignmentX = (!line.IsCrossOverLine(line2));
                }
                if (isAlignmentX)
                {
                    Point vector2 = new Point(targetOrigin.X - sourceOrigin.X, 0.0, 0.0);
                    vector = vector2;
                }
                else
                {
                    Point vector2 = new Point(0.0, targetOrigin.Y - sourceOrigin.Y, 0.0);
                    vector = vector2;
                }
            }
            return true;
        }

        protected bool GetOffsetVector(Entities.Drawing.Viewport viewportEntity, ValleLia.Drawing.Viewport targetView, ref Point vector)
        {
            // Callers of this overload only need the vector, so the axis choice is discarded.
            bool isAlignmentX = true;
            return GetOffsetVector(viewportEntity, targetView, ref vector, ref isAlignmentX);
        }

        /// <summary>
        /// 揃え補助線の作成
        /// </summary>
        protected void CreateAlignmentRubber(SelectedViewport tempItem)
        {
            // Removes the previous guides first, so at most one set of guides is shown for the
            // current target.
            ClearAlignmentRubber();

            Entities.Drawing.Viewport targetView = FindEntity(tempItem.Viewport.ID) as Entities.Drawing.Viewport;
            // When the hovered view is itself selected, no guides are drawn.
            if (selectedViewportEntities.Contains(targetView))
                return;

            foreach (Entities.Drawing.Viewport viewportEntity in selectedViewportEntities)
            {
                RubberOfPrimitive rubberItem = new RubberOfPrimitive();
                Color color = ValleLia.Application.SystemColors.Rubber;
                rubberItem.SetFixColor(color);
                // The rubber item is registered before the offset is computed, so it is already
                // added if the viewport lookup below returns early.
                AddRubberItem(rubberItem);

                Point offsetVector = new Point();
                bool isAlignmentX = true;
                // The return value is ignored. On failure, offsetVector stays the default Point,
                // and isAlignmentX stays true.
                GetOffsetVector(viewportEntity, tempItem.Viewport, ref offsetVector, ref isAlignmentX);

                ValleLia.Drawing.Viewport viewport = base.Viewports[viewportEntity.ID];
                if (viewport == null)
                {
                    return;
                }
                rubberItem.ViewportID = viewport.ID;

                Point normal = offsetVector;
                // The guide line runs perpendicular to the offset, across the direction of motion.
                normal.RotateZ(90.0);

                Point vectorOffset = offsetVector;
                // The arrow length is clamped to half the view's width (X alignment) or height (Y
                // alignment). With width 100 and an offset of length 80 pointing to −X, the arrow
                // becomes (−50, 0, 0).
                if (isAlignmentX)
                {
                    double width = viewport.Range.Width * 0.5;
                    if (vectorOffset.Length() > width)
                    {
                        if (vectorOffset.X < 0.0)
                        {
                            vectorOffset = new Point(-width, 0.0, 0.0);
                        }
                        else
                        {
                            vectorOffset = new Point(width, 0.0, 0.0);
                        }
                    }
                }
                else
                {
                    double height = viewport.Range.Height * 0.5;
                    if (vectorOffset.Length() > height)
                    {
                        if (vectorOffset.Y < 0.0)
                        {
                            vectorOffset = new Point(0.0, -height, 0.0);
                        }
                        else
                        {
                            vectorOffset = new Point(0.0, height, 0.0);
                        }
                    }
                }

                // The base point is the center of the view's range on paper, so both the line and
                // the arrow start from the middle of the view.
                double margin1 = viewport.Range.Height * 0.5;
                double y = viewport.Range.Y + margin1;
                double margin2 = viewport.Range.Width * 0.5;
                Point basePoint = new Point(viewport.Range.X + margin2, y, 0.0);

                Point vector = viewport.VectorToModel(normal);
                Point lineStart = viewport.PointToModel(basePoint);
                AddViewportAlignmentXlineRubber(rubberItem, lineStart, vector);

                // Dividing by the view scale turns the paper-length arrow into model units before
                // it is drawn in model space.
                Point s = viewport.VectorToModel(vectorOffset) / viewport.Scale;
                Point position = viewport.PointToModel(basePoint);
                AddViewportAlignmentArrowRubber(rubberItem, position, s, viewport);
                rubberItem.Visible = true;
                alignmentRubberItems.Add(rubberItem);
            }
        }

        /// <summary>
        /// 位置揃え補助線の消去
        /// </summary>
        protected void ClearAlignmentRubber()
        {
            ClearRubberItem();
            // Walks backward so removing the current item does not shift items that have not been
            // visited yet. Each item is hidden and, if it is IDisposable, disposed.
            for (int i = alignmentRubberItems.Count - 1; i >= 0; --i)
            {
                RubberOfPrimitive rubberItem = alignmentRubberItems[i];
                rubberItem.Visible = false;
                alignmentRubberItems.Remove(rubberItem);
                IDisposable disp = rubberItem as IDisposable;
                if (disp != null)
                {
                    disp.Dispose();
                }
            }
        }

        /// <summary>
        /// 位置揃え補助線の表示切り替え
        /// </summary>
        /// <param name="isVisible">表示フラグ</param>
        protected void SetVisibleAlignmentRubber(bool isVisible)
        {
            // Only toggles visibility; the items stay in the list until ClearAlignmentRubber runs.
            foreach (RubberOfPrimitive rubberItem in alignmentRubberItems)
            {
                rubberItem.Visible = isVisible;
            }
        }

        /// <summary>
        /// 位置揃え補助線の矢印表示用リニアーの追加
        /// </summary>
        protected void AddViewportAlignmentXlineRubber(RubberOfPrimitive rubberItem, Point startPoint, Point vector)
        {
            // Builds a white dotted line, one pixel wide, through startPoint along vector, and
            // adds it to the rubber item.
            Xline xline = new Xline();
            xline.PenColor = (int)ValleLia.Tools.Colors.DefaultColor.PenColor.WHITE;
            xline.PenPattern = (int)ValleLia.Tools.Colors.DefaultColor.PenPattern.DOTTED_LINE;
            xline.PenWidth = 1;
            xline.StartPoint = startPoint;
            xline.Vector = vector;
            xline.IsBoth = true;
            rubberItem.Add(xline);
        }

        /// <summary>
        /// 矢印表示ビューポートの矢印部分追加
        /// </summary>
        protected void AddViewportAlignmentArrowRubber(RubberOfPrimitive rubberItem, Point sp, Point vector, ValleLia.Drawing.Viewport view)
        {
            PaintArea pa = new PaintArea();
            pa.PenColor = (int)ValleLia.Tools.Colors.DefaultColor.PenColor.WHITE;
            pa.PenWidth = 1;
            pa.PenPattern = (int)ValleLia.Tools.Colors.DefaultColor.PenPattern.CONTINUOUS;
            pa.Paint = PaintFlags.VIEWPORT;
            Point viewZVector = view.VectorToModel(Point.ZVector);
            // The arrow's local axes are xVector along the offset and yVector across it, within
            // the view plane, from the cross product with the view's Z direction.
            Point yVector = Point.Cross(viewZVector, vector).UnitVector();
            Point xVector = vector.UnitVector();
            // The arrow is centered on the offset's midpoint. That point is passed in paper
            // coordinates to ProjectXY, with a second point one yVector step away and the view
            // center, and the result is mapped back to model space.
            Point spCenter = sp + vector * 0.5;
            Point viewCenter = view.PointToPaper(view.Center);
            Point yVectorPaper = view.VectorToPaper(yVector);
            Point dst1 = view.PointToPaper(spCenter);
            Point dst2 = dst1 + yVectorPaper;
            spCenter = ValleLia.Math.Line.ProjectXY(view.PointToPaper(spCenter), dst2, viewCenter);
            spCenter = view.PointToModel(spCenter);

            // For a vector of length 40: arrowLength 20, head half-width 10, shaft half-width 5.
            // The tip sits 20 ahead of the center and the shaft ends 20 behind it, so the arrow
            // spans the full 40.
            double arrowWidth = vector.Length() * 0.5;
            double arrowLength = vector.Length() * 0.5;
            double headHalfWidth = arrowWidth * 0.5;
            double shaftHalfWidth = arrowWidth * 0.25;
            // Seven outline points: the tip, one head corner, the shaft start and the tail corner
            // on that side, then the mirrored tail corner, shaft start and head corner.
            pa.Points.Clear();
            pa.Points.Add(spCenter + xVector * arrowLength);
            pa.Points.Add(spCenter + yVector * -headHalfWidth);
            pa.Points.Add(spCenter + yVector * -shaftHalfWidth);
            pa.Points.Add(spCenter + yVector * -shaftHalfWidth + xVector * -arrowLength);
            pa.Points.Add(spCenter + yVector * shaftHalfWidth + xVector * -arrowLength);
            pa.Points.Add(spCenter + yVector * shaftHalfWidth);
            pa.Points.Add(spCenter + yVector * headHalfWidth);
            // One flag per point, all false, so every edge of the outline is straight.
            pa.IsSplines.Clear();
            pa.IsSplines.Add(false);
            pa.IsSplines.Add(false);
            pa.IsSplines.Add(false);
            pa.IsSplines.Add(false);
            pa.IsSplines.Add(false);
            pa.IsSplines.Add(false);
            pa.IsSplines.Add(false);
            rubberItem.Add(pa);
        }
    }
}
