/*
 * Edits the tile pattern of one selected hatch through a side panel and an optional base-point
 * pick, previewing every change on the hatch itself. OnCommandStatus enables the command only when
 * exactly one hatch is selected and its pattern code matches an entry in the application's tile
 * pattern list. OnInitialize loads the hatch's current settings into the panel, and ChangeTile
 * copies the panel values, plus a base point when one is given, back onto the hatch and rebuilds
 * its pattern lines. Each handler calls CancelUpdateEntities before reapplying, and OnEnter
 * reapplies once more and flushes before ending.
 */
using System;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
    public class HatchPatternEdit : Command
    {
        // サブ画面
        HatchPatternEditPanel panel;

        // 頂点選択
        SelectEntity selectEntity;
        SelectPoint selectPoint;
        SelectedPoint selectedPoint;
        ValleLia.Entities.General.Hatch targetEntity;

        public static void OnCommandStatus(SelectEntity selectEntity, ValleLia.Tools.CommandStatus status)
        {
            // Starts disabled so that every early return below leaves the command unavailable.
            status.Enabled = false;

            // ハッチ１個のみ
            if (selectEntity.Count != 1)
            {
                return;
            }

            ValleLia.Entities.General.Hatch hatch = selectEntity[0].Entity as ValleLia.Entities.General.Hatch;
            if (hatch == null)
            {
                return;
            }

            // A hatch with no pattern code, or whose code matches no entry in TilePatternList,
            // cannot be edited by this command.
            if (string.IsNullOrEmpty(hatch.PatternCode))
            {
                return;
            }

            bool ok = false;
            foreach (ValleLia.Tools.TilePattern pattern in ValleLia.Application.TilePatterns.TilePatternList)
            {
                if (pattern.Code == hatch.PatternCode)
                {
                    ok = true;
                    break;
                }
            }

            if (!ok)
            {
                return;
            }
            status.Enabled = true;
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // パレット初期化
            if (selectEntity.Count != 1)
            {
                return false;
            }

            targetEntity = selectEntity[0].Entity as ValleLia.Entities.General.Hatch;
            if (targetEntity == null)
            {
                return false;
            }

            this.selectEntity = selectEntity;
            panel = new HatchPatternEditPanel();
            // The panel is seeded before PanelChanged is subscribed, so a change event raised
            // while loading the initial values is not handled.
            panel.SetPatternParameters(targetEntity.PatternCode, targetEntity.PatternAngle, targetEntity.PatternParameters, targetEntity.FixedPattern);
            this.AddPanel(panel);
            panel.PanelChanged += new EventHandler(PanelChanged);

            // 頂点選択
            selectPoint = new SelectPoint();
            return true;
        }

        public override void OnStart()
        {
            // A null SelectItem means tracker mode: the base point is shown as a clickable tracker
            // rather than being picked directly.
            SelectItem = null;
            CreateTrackers();
            SetOperationMessage();
        }

        // Enter
        public override void OnEnter()
        {
            // Pending previews are discarded and the final state is applied once before flushing;
            // if no point was ever picked, selectedPoint is null and the hatch keeps its existing
            // base point.
            this.CancelUpdateEntities();
            ChangeTile(selectedPoint);

            // 更新
            this.FlushUpdateEntities();
            this.CommandEnd();
        }

        public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = true;
        }

        // Back
        public override void OnBack()
        {
            this.CommandEnd();
        }

        public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // マウス移動
            this.CancelUpdateEntities();
            // Each mouse move drops the previous preview and previews the pattern with the hovered
            // point as the base point.
            ChangeTile(tempItem);
        }

        // 頂点選択移動
        public override void OnLeavePoint()
        {
            this.CancelUpdateEntities();
            // Leaving the pick reverts the preview to the last confirmed point, or to the hatch's
            // own base point if none.
            ChangeTile(selectedPoint);
        }

        public override void OnSelectChangedPoint()
        {
            this.CancelUpdateEntities();
            // With nothing picked, the only effect is that the preview is discarded.
            if (selectPoint.Count == 0)
            {
                return;
            }

            SelectedPoint selectedPoint = selectPoint[0];
            this.selectedPoint = selectedPoint;

            ChangeTile(selectedPoint);

            // After a pick the command returns to tracker mode, and the tracker is recreated at
            // the new point.
            SelectItem = null;

            CreateTrackers();
            SetOperationMessage();
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            HatchPatternEditPanel panel = new HatchPatternEditPanel();
            // The context form gets its own panel instance initialised from the command's panel.
            panel.InitContextPanel(this.panel);
            contextForm.Panel = panel;
        }

        // サブ画面
        void PanelChanged(object sender, EventArgs args)
        {
            this.CancelUpdateEntities();
            // While a point pick is active the refresh goes through RepeatTemp; otherwise the last
            // confirmed point is reapplied.
            if (SelectItem != null)
            {
                RepeatTemp();
            }
            else
            {
                ChangeTile(selectedPoint);
            }
        }

        // トラッカー
        private void TrackerClicked(ValleLia.Drawing.Tracker tracker, ValleLia.Drawing.TrackerEventArgs args)
        {
            // Picking restarts empty with the hatch's current base point as reference, and the
            // tracker is removed while picking.
            selectPoint.Clear();
            ValleLia.Math.Point basePoint = targetEntity.PatternBasePoint;
            selectPoint.SetBasePoint(basePoint);

            SelectItem = selectPoint;

            ClearTracker();
            SetOperationMessage();
        }

        // コマンドエディット用の状態表示
        private void SetOperationMessage()
        {
            if (SelectItem == null)
            {
                OperationMessage = "";
                return;
            }

            OperationMessage = "";
        }

        // トラッカー作成
        private void CreateTrackers()
        {
            ValleLia.Drawing.Tracker tracker = new ValleLia.Drawing.Tracker();
            tracker.Clicked += new ValleLia.Drawing.TrackerEventHandler(TrackerClicked);
            tracker.Type = ValleLia.Drawing.TrackerType.Normal;
            tracker.ClientColorNo = ValleLia.Tools.SystemColorNo.MaxColors;
            tracker.ToolTipText = "";
            // The tracker is placed on the layout and viewport of the selected hatch.
            tracker.LayoutID = selectEntity[0].Layout.ID;
            tracker.Viewport = selectEntity[0].Viewport;
            tracker.Name = "PatternBasePoint";

            // The tracker sits at the last picked point if there is one, else at the hatch's
            // current base point.
            if (selectedPoint == null)
            {
                ValleLia.Math.Point basePoint = targetEntity.PatternBasePoint;
                tracker.Point = basePoint;
            }
            else
            {
                tracker.Point = selectedPoint.Point;
            }
            this.AddTracker(tracker);
        }

        /// <summary>
        /// Writes the panel's code, name, angle, fixed flag and parameters onto the hatch,
        /// optionally moves its base point, then clears and rebuilds one pattern line per tile part
        /// before realigning the pattern to the base point.
        /// </summary>
        private void ChangeTile(SelectedPoint point)
        {
            // ハッチに反映
            ValleLia.Tools.TilePatternInfo patternInfo = panel.PatternInfo;
            targetEntity.PatternCode = patternInfo.Code;
            targetEntity.HatchName = patternInfo.Name;
            targetEntity.PatternAngle = panel.Angle;
            targetEntity.FixedPattern = panel.FixedPattern;
            targetEntity.SetPatternParameters(patternInfo.Paramerters);

            if (point != null)
            {
                targetEntity.PatternBasePoint = point.Point;
            }

            targetEntity.ClearPattern();

            for (int i = 0; i < patternInfo.Parts.Count; i++)
            {
                ValleLia.Tools.TilePartInfo partInfo = patternInfo.Parts[i];

                if (partInfo.Patterns.Count >= 2)
                {
                    // 距離がとれる
                    double[] distances = new double[partInfo.Patterns.Count];
                    for (int j = 0; j < partInfo.Patterns.Count; j++)
                    {
                        // Even-index entries keep their sign and odd-index entries are negated, so
                        // Patterns {5, 2, 1, 2} becomes distances {5, -2, 1, -2}.
                        if (j % 2 == 0)
                        {
                            distances[j] = partInfo.Patterns[j];
                        }
                        else
                        {
                            double p = -partInfo.Patterns[j];
                            distances[j] = p;
                        }
                    }
                    targetEntity.AddPattern(partInfo.Angle, partInfo.Offset, partInfo.Pitch, distances);
                }
                else
                {
                    // 距離なし
                    double[] distances = new double[0];
                    // A part with zero or one entry is added with an empty distance array, so a
                    // single entry is not passed on.
                    targetEntity.AddPattern(partInfo.Angle, partInfo.Offset, partInfo.Pitch, distances);
                }
            }

            // 基点と柄の座標位置差
            targetEntity.AdjustPatternBasePoint();
        }
    }
}
