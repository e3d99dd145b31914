/*
 * Splits beam penetration areas (openings) at two picked points, leaving a gap between the two
 * resulting parts. The areas come from the selection taken in OnStart. OnInitialize stores that
 * selection, creates the point picker and adds the panel whose Length sets both the minimum
 * remaining width and the gap offset. While the cursor moves, DivideEntities previews the split
 * from the cursor plus any picked point. When a second point is picked, OnSelectChangedPoint runs
 * the split for real, commits or reports an error, and ends the command. DivideEntitie shortens
 * each original area, creates a second area for the far part and registers it with an interference
 * group entity, while GetDividePoint works out the cut positions in paper space.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// 開口を分割するを実行するクラスです。
    /// </summary>
    public class DivideBeamPenetrationArea : Command
    {
        /// <summary>
        /// Selection handed over at initialization; its entities are snapshotted into the entities
        /// field in OnStart and the selection is cleared after the split.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Collects the picked points; once it holds more than one point, the split is executed.
        /// </summary>
        private SelectPoint selectPoint;
        private DivideBeamPenetrationAreaPanel panel;
        /// <summary>
        /// Snapshot of the selected entities that both the preview and the final split iterate.
        /// </summary>
        private DbEntities entities;

        /// <summary>
        /// 新しいインスタンスを作成します。
        /// </summary>
        public DivideBeamPenetrationArea()
        {
        }

        /// <summary>
        /// コマンドを初期化します。
        /// </summary>
        /// <param name="cmd">起動されたコマンド名。</param>
        /// <param name="args">追加パラメータ。</param>
        /// <param name="selectEntity">パラメータとして指定されたエンティティ。</param>
        /// <returns>
        /// コマンドの実行を継続する場合は Ture、そうでない場合は False を返します。
        /// </returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // True when the command started with a preselection; OnBack uses it to request
            // reselection when the command ends without any commit.
            this.ObjectStart = selectEntity.Count > 0;
            this.selectEntity = selectEntity;

            SelectPoint selectPoint = new SelectPoint();
            this.selectPoint =  selectPoint;
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.SelectedPoint;

            DivideBeamPenetrationAreaPanel panel = new DivideBeamPenetrationAreaPanel();
            this.panel = panel;

            // The panel must be added here because GetDividePoint reads its Length on every
            // preview and split.
            this.AddPanel(panel, 20);
            return true;
        }

        public override void OnStart()
        {
            if(Application.get_Debug("ラバー色表示"))
                this.RubberColorInRubberEntities = true;

            // Taken once, so selection changes after start do not change which areas are split.
            this.entities = this.selectEntity.GetEntities();
            this.OperationMessage = "I specify two points of the area to divide.";
            this.SelectItem = this.selectPoint;
        }

        public override void OnEnd()
        {
            // 作成中の更新を完了させる
            this.CancelUpdateEntities();

            // 選択点のクリア
            this.selectPoint.Clear();
        }

        /// <summary>
        /// Preview: each cursor move first cancels the previous uncommitted result so that previews
        /// never stack. With no picked point the list holds only the cursor, and DivideEntitie
        /// returns without changes.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            if (Application.get_Debug("ラバーOFF"))
            {
                return;
            }
            // 作成中の更新を完了させる
            this.CancelUpdateEntities();
            this.DivideEntities(tempItem);
        }

        public override void OnLeavePoint()
        {
            // 作成中の更新を完了させる
            this.CancelUpdateEntities();
            // Redraws so that the cancelled preview disappears once the cursor leaves.
            this.Invalidate();
        }

        public override void OnSelectChangedPoint()
        {
            // Two points picked; DivideEntities gets null, so only the picked points are used, not
            // the cursor.
            if (this.selectPoint.Count > 1)
            {
                // 作成中の更新を完了させる
                this.CancelUpdateEntities();

                // Commits only when at least one area was actually split; otherwise nothing is
                // flushed and an error is shown.
                if (this.DivideEntities(null))
                {
                    this.FlushUpdateEntities();
                    this.Invalidate();
                }
                else
                {
                    Message.Error("Not able to divide it.");
                }

                // Runs whether or not the split succeeded, so each run of the command performs at
                // most one split.
                this.selectEntity.Clear();
                this.CommandEnd();
            }
        }

        public override void OnEnter()
        {
            this.CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnBack()
        {
            // Undoes the last committed split if there is one; otherwise it leaves the command.
            if (this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                if (this.ObjectStart)
                    this.ReSelectOnEnd = true;
                this.CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// Builds the point list with the cursor point first, if given, followed by the picked
        /// points in order. The viewport comes from the last point added, so the picked points'
        /// viewport wins over the cursor's.
        /// </summary>
        private bool DivideEntities(SelectedPoint tempItem)
        {
            PointArray pts = new PointArray();
            Viewport viewport = null;
            if(tempItem != null)
            {
                pts.Add(tempItem.Point);
                viewport = tempItem.Viewport;
            }
            if (this.selectPoint.Count > 0)
            {
                for (int i = 0; i < this.selectPoint.Count; i++)
                {
                    var itemPoint = this.selectPoint[i].Point;
                    pts.Add(itemPoint);
                    viewport = this.selectPoint[i].Viewport;
                }
            }
            return DivideEntitie(viewport, pts);
        }

        /// <summary>
        /// Returns true (no error) when there is nothing to do: a null list, anything other than
        /// exactly two points, no viewport, or no entities. It returns false only when two points
        /// were given and no area could be split.
        /// </summary>
        private bool DivideEntitie(Viewport viewport, PointArray points)
        {
            if (points == null)
            { 
                return true;
            }
            if(points.Count == 2 && viewport != null)
            {
                if (entities == null || entities.Count == 0)
                {
                    return true;
                }

                // 生成対象となる板継ぎのグループを選択する
                DbEntities bpaGroups = this.FindEntities(typeof (InterferenceBeamPenetrationArea));
                InterferenceBeamPenetrationArea interferenceBeamPenetrationArea = null;
                if (bpaGroups != null && bpaGroups.Count > 0)
                {
                    // The loop breaks after the first value, so only one group is used.
                    foreach (var i in bpaGroups.Values)
                    {
                        interferenceBeamPenetrationArea = i as InterferenceBeamPenetrationArea;
                        break;
                    }
                }
                else
                {
                    interferenceBeamPenetrationArea = (InterferenceBeamPenetrationArea)this.CreateEntity(typeof(InterferenceBeamPenetrationArea));
                }


                // 分割が行われたかのフラグ
                bool isDivided = false;
            
                // 開口を分割する
                foreach (var item in entities.Values)
                {
                    // Only BeamPenetrationArea entities are split; other selected entities are
                    // skipped.
                    if (item is BeamPenetrationArea originalBeamPenetrationArea)
                    {
                        // The split runs along the line from the left centre point to the right
                        // centre point of the area.
                        var sPoint = originalBeamPenetrationArea.CenterPointOfLeft;
                        var ePoint = originalBeamPenetrationArea.CenterPointOfRight;
                        // Fresh copies for each area, because GetDividePoint overwrites them
                        // through ref with positions specific to this area.
                        var selPoint0 = points[0];
                        var selPoint1 = points[1];
                        if (GetDividePoint(viewport, sPoint, ePoint, ref selPoint0, ref selPoint1))
                        {

                            // 開口を生成する
                            var entity = this.CreateEntity(item);
                            if(entity is BeamPenetrationArea clonedBeamPenetrationArea)
                            {
                                isDivided = true;
                                // 元の開口を開口の終点を境にして分割する
                                var basePoint = (sPoint + selPoint0) * 0.5;
                                originalBeamPenetrationArea.BasePoint = basePoint;
                                originalBeamPenetrationArea.Width = sPoint.Distance(selPoint0);

                                // 生成された開口を開口の始点を境にして分割する
                                var basePoint2 = (ePoint + selPoint1) * 0.5;
                                clonedBeamPenetrationArea.BasePoint = basePoint2;
                                clonedBeamPenetrationArea.Width = ePoint.Distance(selPoint1);
                                // Copies to the new area only the first linkage item of the
                                // original that is not the new area itself and that FindEntity
                                // resolves, then stops.
                                foreach(var beamLinkageItem in originalBeamPenetrationArea.GetLinkageItems())
                                {
                                    var id = beamLinkageItem.ID;
                                    if(id != clonedBeamPenetrationArea.ID)
                                    {
                                        var entity2 = this.FindEntity(id);
                                        if(entity2 != null)
                                        {
                                            clonedBeamPenetrationArea.AddBeamLinkageItem(entity2);
                                            break;
                                        }
                                    }
                                }

                                // リンケージアイテムを変更する
                                interferenceBeamPenetrationArea.AddLinkageItem(PrmName.get_InterferenceTagets((int)clonedBeamPenetrationArea.ID), clonedBeamPenetrationArea, null, null);
                            }
                        }
                    }
                }
                return isDivided;
            }
    
            return true;
        }

        /// <summary>
        /// Maps both area ends and both picked points to paper coordinates through the viewport, so
        /// that picks made in a view are measured in the drawing plane. It then projects the picks
        /// onto the area line and turns them into ratios, where 0 is the start and 1 is the end. It
        /// returns false unless both cuts fall inside the area and leave enough width at each end.
        /// </summary>
        private bool GetDividePoint(Viewport viewport, Point sPoint, Point ePoint, ref Point selPoint0,ref Point selPoint1)
        {
            // 開口の投影線を作成する
            var toMatrix = viewport.ToPaperMatrix;
            Point wp1 = ePoint * toMatrix;
            toMatrix = viewport.ToPaperMatrix;
            Point wp0 = sPoint * toMatrix;
            Line projectionLine = new Line(wp0, wp1);
            // Flattens the line into the XY plane, because the projection and distance calls below
            // work in XY only.
            projectionLine.S.Z = 0;
            projectionLine.E.Z = 0;

            // 実距離を図面投影面の距離に変換する
            toMatrix = viewport.ToPaperMatrix;
            Point wp2 = selPoint0 * toMatrix;

            // 分割する位置を投影線までの位置を計算する
            Point wpDividePoint0 = projectionLine.ProjectXY(wp2);

            toMatrix = viewport.ToPaperMatrix;
            Point wp3 = selPoint1 * toMatrix;

            // 分割する位置を投影線までの位置を計算する
            Point wpDividePoint1 = projectionLine.ProjectXY(wp3);

            var ratio0 = projectionLine.GetProjectInterpolaterXY(wpDividePoint0);
            var ratio1 = projectionLine.GetProjectInterpolaterXY(wpDividePoint1);

            // 分割線が開口の内側に無ければ、分割線の再計算を行わない
            if (ratio0 > 0 && ratio0 < 1 && ratio1 > 0 && ratio1 < 1)
            {
                if (ratio0 > ratio1)
                {
                    // Sorts the cuts so that ratio0 is the one nearer the start, whatever order
                    // the points were picked in.
                    Calc.Swap(ref ratio0, ref ratio1);
                }

                // 分割線の始点から分割線分だけ内側になければ分割しない
                Point lerpPoint0 = projectionLine.Lerp(ratio0);
                var bpaMinWidth = this.panel.Length;
                // Rejects cuts that leave less than Length before the first cut. Example: a
                // projected length of 2000 with ratio0 = 0.1 gives 200, which is below the default
                // of 300.
                if (projectionLine.S.DistanceXY(lerpPoint0) < bpaMinWidth)
                {
                    return false;
                }

                // 分割線の終点から分割線分だけ内側になければ分割しない
                Point lerpPoint1 = projectionLine.Lerp(ratio1);
                var bpaMinWidth2 = this.panel.Length;
                // Same minimum check for the part after the second cut.
                if (projectionLine.E.DistanceXY(lerpPoint1) < bpaMinWidth2)
                {
                    return false;
                }

                // 分割線分だけ開口線を外側に移動する
                Point offset = projectionLine.Vector * this.panel.Length;
                wpDividePoint0 = projectionLine.Lerp(ratio0) - offset;
                Point offset2 = projectionLine.Vector * this.panel.Length;
                wpDividePoint1 = projectionLine.Lerp(ratio1) + offset2;

                // 移動した分割線分を線分に対しての内分率を求める
                ratio0 = projectionLine.GetProjectInterpolaterXY(wpDividePoint0);
                ratio1 = projectionLine.GetProjectInterpolaterXY(wpDividePoint1);

                // 割り当てられた内分率を線分の位置に戻します。
                Point point2 = Line.Lerp(sPoint, ePoint, ratio0);
                selPoint0 = point2;
                Point point3 = Line.Lerp(sPoint, ePoint, ratio1);
                selPoint1 = point3;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
