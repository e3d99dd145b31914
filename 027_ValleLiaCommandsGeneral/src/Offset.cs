/*
 * Implements an interactive offset command that runs in two phases: the user first picks one
 * entity, then picks a point. While the point is being picked, `OnMovePoint` recomputes a pending
 * update from the current position. Confirming a point flushes that update and resets the command
 * to entity picking. `SelectItem` switches between `selectEntity` and `selectPoint`, and every
 * phase change hides the rubber items and refreshes the operation message. The private helpers
 * work on parameter values along a figure, where 0 to 1 covers the figure and closed figures wrap
 * by ±1. `CreateTrimmingFigures_GetInpCrossList` builds a sorted, bracketed list of crossing
 * parameters, and the two `GetCrossPoint` helpers choose from that list a cut parameter and a
 * direction.
 */
namespace ValleLia.Commands.General
{
    using System.Collections.Generic;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Tools;
    using Math = System.Math;
    using Line = ValleLia.Primitives.Line;
    using Point = ValleLia.Math.Point;

    public partial class Offset : Command
    {
        /// <summary>
        /// Entity selection handed in by the framework in `OnInitialize`; restricted to a single
        /// entity and used as `SelectItem` during the first phase.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Point selection for the second phase; `OnSelectChangedPoint` commits as soon as it holds
        /// one point, then clears it.
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// Rubber container that owns `rubberLine`; it is hidden whenever the command returns to
        /// entity picking or the pointer leaves.
        /// </summary>
        private RubberOfPrimitive rubberItem;
        private Line rubberLine;

        /// <summary>
        /// Options panel shown in the command's panel area; the context form builds its own
        /// `OffsetPanel` and initialises it from this one.
        /// </summary>
        private OffsetPanel panel;
        private bool isSteelMode;

        /// <summary>
        /// Created only when `Application.Debug` is set and null otherwise, so every access to it
        /// is null-checked; its presence is also passed to each `OffsetPanel` constructor.
        /// </summary>
        private RubberOfPrimitive debugRubberItem;

        private const double Tan8 = 0.14054083470239145;
        private const double MinimumCrossAngle = 5;

        /// <summary>
        /// Same key is given to `AddLayerPanel` here and to `SetLayerInitial` in `OnStart`, so the
        /// layer panel and the initial layer stay in step.
        /// </summary>
        private const string LayerInitialKey = @"図形\2D図形\";

        public Offset()
        {
        }

        /// <summary>
        /// Sets up the selections, the rubber preview and the panels, and always returns true.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any entity selected before the command started is dropped, so the first phase always
            // starts with an empty selection.
            if (selectEntity.Count != 0)
            {
                selectEntity.Clear();
            }

            this.selectEntity = selectEntity;
            selectEntity.SetSingleSelect();

            this.selectPoint = new SelectPoint
                                   {
                                       CheckLayerAndBaseFloor = true,
                                   };

            this.rubberLine = new Line
                                  {
                                      PenColor = 7,
                                      PenPattern = 2,
                                      PenWidth = 1
                                  };

            // The rubber item gets the system rubber colour as a fixed colour before the line is
            // added and the item is registered.
            this.rubberItem = new RubberOfPrimitive();
            var color = Application.SystemColors.Rubber;
            this.rubberItem.SetFixColor(color);
            this.rubberItem.Add(this.rubberLine);
            this.AddRubberItem(this.rubberItem);

            // The debug rubber item is registered empty; only its existence matters here, and it
            // is passed on through the `OffsetPanel` flag.
            if (Application.Debug)
            {
                this.debugRubberItem = new RubberOfPrimitive();
                color = Application.SystemColors.Rubber;
                this.debugRubberItem.SetFixColor(color);
                this.AddRubberItem(this.debugRubberItem);
            }

            this.AddLayerPanel(LayerPanelValueType.InitialImized, LayerInitialKey);
            this.AddDesignPanel(DesignPanelValueType.Output, true, true, true, false, true);
            this.panel = new OffsetPanel(this.debugRubberItem != null);
            this.AddPanel(this.panel, 20);
            this.AddHeightPanel("Figure2D");

            return true;
        }

        /// <summary>
        /// Entering the command starts in the entity phase with both previews hidden.
        /// </summary>
        public override void OnStart()
        {
            this.rubberItem.Visible = false;
            var rubberItem = this.debugRubberItem;
            if (rubberItem != null)
            {
                rubberItem.Visible = false;
            }

            this.SelectItem = this.selectEntity;
            this.SetOperationMessage();
            this.SetLayerInitial(LayerInitialKey);
        }

        /// <summary>
        /// Ending the command clears the entity selection and the preview primitives.
        /// </summary>
        public override void OnEnd()
        {
            this.selectEntity.Clear();
            this.rubberItem.Clear();
        }

        /// <summary>
        /// A mode change discards the pending update and both selections and returns to entity
        /// picking, so no half-finished pick carries over.
        /// </summary>
        public override void OnModeChanged()
        {
            this.CancelUpdateEntities();
            this.rubberItem.Visible = false;
            var rubberItem = this.debugRubberItem;
            if (rubberItem != null)
            {
                rubberItem.Visible = false;
            }

            this.selectEntity.Clear();
            this.selectPoint.Clear();
            this.SelectItem = this.selectEntity;
            this.SetOperationMessage();
        }

        /// <summary>
        /// Enter with no entity selected ends the command; otherwise it moves on to point picking
        /// for the selected entity.
        /// </summary>
        public override void OnEnter()
        {
            if (this.selectEntity.Count == 0)
            {
                this.CommandEnd();
            }
            else
            {
                this.SelectItem = this.selectPoint;
                this.SetOperationMessage();
            }
        }

        /// <summary>
        /// Enter is only offered during entity picking; in point picking the point click itself
        /// commits.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = this.SelectItem == this.selectEntity;
        }

        /// <summary>
        /// Back has three levels: from point picking it returns to entity picking, otherwise it
        /// undoes the last flushed offset, and with nothing flushed it ends the command.
        /// </summary>
        public override void OnBack()
        {
            if (this.SelectItem == this.selectPoint)
            {
                this.CancelUpdateEntities();
                this.rubberItem.Visible = false;
                var rubberItem = this.debugRubberItem;
                if (rubberItem != null)
                {
                    rubberItem.Visible = false;
                }

                var isSteel = false;
                // A steel entity jumps straight to point picking when selected, so its selection
                // is dropped on the way back; for other entities the selection is kept, and Enter
                // continues with it.
                if (this.selectEntity.Count == 1 && this.IsEnabledSelectEntity(this.selectEntity[0].Entity, ref isSteel) && isSteel)
                {
                    this.selectEntity.Clear();
                }

                this.SelectItem = this.selectEntity;
                this.SetOperationMessage();
            }
            else if (this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// Back is always available because `OnBack` handles every state, ending the command as its
        /// last resort.
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// Builds the context-form panel from a fresh `OffsetPanel` that copies its state from
        /// `this.panel`, followed by the height panel.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            var etpl = new ContextPanel();
            var etp = new OffsetPanel(this.debugRubberItem != null);

            etp.InitContextPanel(this.panel);

            etpl.AddControl(etp);
            this.AddHeightPanelToContextPanel(etpl);

            contextForm.Panel = etpl;
        }

        /// <summary>
        /// Accepts an entity only if `IsEnabledSelectEntity` allows it and, when an entity is
        /// already selected, only if both have the same steel flag; for example, with a steel
        /// entity held, a non-steel candidate is refused.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            var inpIsSteelMode = false;
            if (this.IsEnabledSelectEntity(entity, ref inpIsSteelMode))
            {
                var oldItem = this.selectEntity;
                if (oldItem.Count != 0)
                {
                    var isSteel = false;
                    this.IsEnabledSelectEntity(oldItem[0].Entity, ref isSteel);
                    if (inpIsSteelMode == isSteel)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A single steel entity skips the Enter step and switches to point picking at once; other
        /// entities wait for `OnEnter`.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            if (this.selectEntity.Count == 1)
            {
                var wkIsSteelMode = false;
                if (this.IsEnabledSelectEntity(this.selectEntity[0].Entity, ref wkIsSteelMode) && wkIsSteelMode)
                {
                    this.SelectItem = this.selectPoint;
                    this.SetOperationMessage();
                }
            }
        }

        /// <summary>
        /// Each pointer move cancels the previous pending update before computing a new one, so the
        /// previews never pile up.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            this.CancelUpdateEntities();
            this.OffsetEntities(tempItem);
        }

        public override void OnLeavePoint()
        {
            this.CancelUpdateEntities();
            this.rubberItem.Visible = false;
            var rubberItem = this.debugRubberItem;
            if (rubberItem != null)
            {
                rubberItem.Visible = false;
            }
        }

        /// <summary>
        /// Commits the picked point: the update is recomputed from that point and flushed (which
        /// makes it undoable from `OnBack`), then both selections are cleared for the next entity.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (this.selectPoint.Count == 1)
            {
                this.CancelUpdateEntities();
                this.OffsetEntities(this.selectPoint[0]);
                this.FlushUpdateEntities();

                this.selectPoint.Clear();
                this.selectEntity.Clear();
                this.SelectItem = this.selectEntity;
                this.SetOperationMessage();
                this.rubberItem.Visible = false;
                var rubberItem = this.debugRubberItem;
                if (rubberItem != null)
                {
                    rubberItem.Visible = false;
                }
            }
        }

        /// <summary>
        /// Chooses the cut parameter and direction on `figure1` for the first figure of a chain.
        /// `inpCrossList` must come from `CreateTrimmingFigures_GetInpCrossList`, with its first
        /// and last entries being the bracketing values. On return, `inpCrossPoint` is the cut,
        /// `inpLastCross` is the end left behind (0 or 1, or the cut itself on a closed figure),
        /// and `isReverse` tells which side is kept. The method returns true only when the list
        /// holds exactly two entries, meaning no crossing lies inside the figure.
        /// </summary>
        private bool CreateTrimmingFigures_GetCrossPointFirst(TieFigure figure1, TieFigure figure2, List<double> inpCrossList,
                                                   double inpSelectPoint, ref double inpCrossPoint,
                                                              ref double inpLastCross, ref double inpLastCrossNext,
                                                              ref bool isReverse, bool isLastIndex, bool isTrimmed)
        {
            var result = inpCrossList.Count == 2;
            // Direction defaults to forward; every branch that sets it is guarded by `!isTrimmed`,
            // so trimmed calls always keep forward.
            isReverse = false;
            if (inpCrossList.Count == 2)
            {
                if (isLastIndex)
                {
                    if (!isTrimmed)
                    {
                        // At the last index, the incoming `inpLastCross` decides the direction: a
                        // value above 0.5 means the previous step left the figure's far end, so
                        // the figure is walked backwards.
                        isReverse = inpLastCross > 0.5;
                    }
                }
                else
                {
                    // With no inner crossing, the direction comes from which endpoints of the two
                    // figures lie closest. Index 0 is start1–start2, 1 is start1–end2, 2 is
                    // end1–start2 and 3 is end1–end2. On a tie the earlier pair wins, because the
                    // comparison is strict.
                    var figurePoints1 = new[]
                                        {
                                            figure1.StartPoint,
                                            figure1.EndPoint
                                        };
                    var figurePoints2 = new[]
                                        {
                                            figure2.StartPoint,
                                            figure2.EndPoint
                                        };
                    var points = new List<double>();
                    points.Add(figurePoints1[0].DistanceXY(figurePoints2[0]));
                    points.Add(figurePoints1[0].DistanceXY(figurePoints2[1]));
                    points.Add(figurePoints1[1].DistanceXY(figurePoints2[0]));
                    points.Add(figurePoints1[1].DistanceXY(figurePoints2[1]));
                    var minIndex = -1;
                    var minValue = 0.0;  // 警告回避用
                    for (var i = 0; i < points.Count; i++)
                    {
                        if (minIndex == -1 || points[i] < minValue)
                        {
                            minValue = points[i];
                            minIndex = i;
                        }
                    }

                    // An odd index means `figure2`'s end point is the nearer one, so the next
                    // figure is reported as starting from its end (1) rather than its start (0).
                    if (minIndex % 2 == 1 && !isTrimmed)
                    {
                        inpLastCrossNext = 1; 
                    }
                    else
                    {
                        inpLastCrossNext = 0;
                    }

                    if (!isTrimmed)
                    {
                        // Indices 2 and 3 mean `figure1`'s end meets `figure2`, so the walk is
                        // forward. For example, end1 touching start2 gives index 2, not reversed,
                        // `inpLastCrossNext` 0, `inpCrossPoint` 1 and `inpLastCross` 0.
                        if (minIndex > 1)
                        {
                            isReverse = false;
                        }
                        else
                        {
                            isReverse = true;
                        }
                    }
                }

                if (isReverse)
                {
                    inpCrossPoint = 0;
                }
                else
                {
                    inpCrossPoint = 1.0;
                }

                if (isReverse)
                {
                    inpLastCross = 1.0;
                }
                else
                {
                    inpLastCross = 0;
                }
            }
            else if (inpCrossList.Count == 3)
            {
                // Three entries mean one inner crossing at index 1. A pick past it reverses the
                // walk; for example, `[0, 0.4, 1]` with a pick at 0.7 gives reverse and a cut at
                // 0.4 (unless it is the last index).
                if (!isTrimmed)
                {
                    if (inpSelectPoint > inpCrossList[1])
                    {
                        isReverse = true;
                    }
                    else
                    {
                        isReverse = false;
                    }
                }

                if (isLastIndex)
                {
                    if (isReverse)
                    {
                        inpCrossPoint = 0.0;
                    }
                    else
                    {
                        inpCrossPoint = 1.0;
                    }
                }
                else
                {
                    inpCrossPoint = inpCrossList[1];
                }

                // On a closed figure, the end left behind is the cut itself, because both
                // directions from it lead back around; an open figure leaves the end at 1 or 0.
                if (figure1.Closed)
                {
                    inpLastCross = inpCrossPoint;
                }
                else
                {
                    if (isReverse)
                    {
                        inpLastCross = 1.0;
                    }
                    else
                    {
                        inpLastCross = 0.0;
                    }
                }
            }
            else if (inpCrossList.Count >= 4)
            {
                // In trimmed mode the cut is the last inner crossing (second-to-last entry);
                // `isReverse` is still false here, so at the last index the cut is 1.0.
                if (isTrimmed)
                {
                    if (isLastIndex)
                    {
                        if (isReverse)
                        {
                            inpCrossPoint = 0.0;
                        }
                        else
                        {
                            inpCrossPoint = 1.0;
                        }
                    }
                    else
                    {
                        inpCrossPoint = inpCrossList[inpCrossList.Count - 2];
                    }

                    if (figure1.Closed)
                    {
                        inpLastCross = inpCrossPoint;
                    }
                    else
                    {
                        if (isReverse)
                        {
                            inpLastCross = 1.0;
                        }
                        else
                        {
                            inpLastCross = 0.0;
                        }
                    }
                }
                else
                {
                    // For a closed figure, `wkList` is extended by one lap on each side: the last
                    // inner crossing minus 1 is put in front, and the first inner crossing plus 1
                    // is put at the end. For example, `[0, 0.2, 0.6, 0.9, 1]` becomes `[-0.1, 0.2,
                    // 0.6, 0.9, 1.2]`. An open figure keeps its bracketing values instead.
                    var wkList = new List<double>();
                    if (figure1.Closed)
                    {
                        wkList.Add(inpCrossList[inpCrossList.Count - 2] - 1.0);
                    }
                    else
                    {
                        wkList.Add(inpCrossList[0]);
                    }

                    for (var j = 1; j < inpCrossList.Count - 1; j++)
                    {
                        wkList.Add(inpCrossList[j]);
                    }

                    if (figure1.Closed)
                    {
                        wkList.Add(inpCrossList[1] + 1.0);
                    }
                    else
                    {
                        wkList.Add(inpCrossList[inpCrossList.Count - 1]);
                    }

                    var minIndex = -1;
                    var minValue = 0.0;  // 警告回避用
                    var minMinus = false;
                    // Finds the entry nearest to the pick; `minMinus` records whether it lies
                    // below the pick, which later means a reverse walk.
                    for (var j = 0; j < wkList.Count; j++)
                    {
                        var wk = wkList[j] - inpSelectPoint;
                        var wkAbs = Math.Abs(wk);
                        if (minIndex == -1 || wkAbs < minValue)
                        {
                            minIndex = j;
                            minValue = wkAbs;
                            minMinus = wk < 0;
                        }
                    }

                    // On an open figure, the nearest entry being the end bracket means the pick is
                    // past the last crossing: the walk is reversed, and the cut is the crossing
                    // before that bracket.
                    if (!figure1.Closed && minIndex == wkList.Count - 1)
                    {
                        isReverse = true;
                        if (isLastIndex)
                        {
                            inpCrossPoint = 0;
                        }
                        else
                        {
                            inpCrossPoint = wkList[minIndex - 1];
                        }

                        inpLastCross = 1.0;
                    }
                    else if (!figure1.Closed && minIndex == 0)
                    {
                        isReverse = false;
                        if (isLastIndex)
                        {
                            inpCrossPoint = 1.0;
                        }
                        else
                        {
                            inpCrossPoint = wkList[1];
                        }

                        inpLastCross = 0.0;
                    }
                    else
                    {
                        if (minMinus)
                        {
                            isReverse = true;
                        }
                        else
                        {
                            isReverse = false;
                        }

                        // A wrapped value is brought back into 0..1. For the closed example with a
                        // pick at 0.02, the nearest entry is -0.1 (below the pick, so reverse),
                        // and the cut becomes 0.9.
                        var minTemp = wkList[minIndex];
                        inpCrossPoint = minTemp;
                        if (minTemp < 0.0)
                        {
                            inpCrossPoint = minTemp + 1.0;
                        }
                        else if (minTemp > 1.0)
                        {
                            inpCrossPoint = minTemp - 1.0;
                        }

                        if (isReverse)
                        {
                            inpLastCross = 1.0;
                        }
                        else
                        {
                            inpLastCross = 0.0;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Chooses the cut parameter and direction on a later figure of a chain, using
        /// `inpLastCross`, where the previous step ended on this figure. It fills `inpCrossPoint`
        /// and `isReverse`. It returns true when the list has no inner crossing, or when an open
        /// figure's single crossing lies behind `inpLastCross` and the cut falls back to an end.
        /// </summary>
        private bool CreateTrimmingFigures_GetCrossPoint(TieFigure figure1, TieFigure figure2, List<double> inpCrossList,
                                                          double inpLastCross, double inpSelectPoint,
                                                          ref double inpCrossPoint, ref bool isReverse, bool isLastIndex, bool isTrimmed)
        {
            var result = inpCrossList.Count == 2;
            var figurePoints1 = new[]
                                    {
                                        figure1.StartPoint,
                                        figure1.EndPoint
                                    };

            isReverse = false;
            if (inpCrossList.Count == 2)
            {
                // With no inner crossing, an open figure is walked from the last cross toward the
                // pick, so a last cross beyond the pick means reverse.
                if (!figure1.Closed && !isTrimmed)
                {
                    if (inpLastCross > inpSelectPoint)
                    {
                        isReverse = true;
                    }
                    else
                    {
                        isReverse = false;
                    }
                }

                // A closed figure without inner crossings is cut where the previous step ended.
                if (figure1.Closed)
                {
                    inpCrossPoint = inpLastCross;
                }
                else
                {
                    if (isReverse)
                    {
                        inpCrossPoint = 0;
                    }
                    else
                    {
                        inpCrossPoint = 1.0;
                    }
                }
            }
            else if (inpCrossList.Count == 3)
            {
                // Trimmed mode does not look at direction; the cut is the single crossing, or 1.0
                // at the last index.
                if (isTrimmed)
                {
                    if (isLastIndex)
                    {
                        inpCrossPoint = 1.0;
                    }
                    else
                    {
                        inpCrossPoint = inpCrossList[1];
                    }
                }
                else if (figure1.Closed)
                {
                    if (inpSelectPoint > inpLastCross)
                    {
                        if (inpCrossList[1] > inpLastCross && inpCrossList[1] < inpSelectPoint)
                        {
                            isReverse = true;
                        }
                    }
                    else
                    {
                        if ((inpCrossList[1] > inpLastCross) || (inpCrossList[1] < inpSelectPoint))
                        {
                            isReverse = true;
                        }
                    }

                    inpCrossPoint = inpCrossList[1];
                }
                else
                {
                    // On an open figure, the direction again points from the last cross toward the
                    // pick.
                    if (inpLastCross > inpSelectPoint)
                    {
                        isReverse = true;
                    }
                    else
                    {
                        isReverse = false;
                    }

                    if (isLastIndex)
                    {
                        if (isReverse)
                        {
                            inpCrossPoint = 0;
                        }
                        else
                        {
                            inpCrossPoint = 1.0;
                        }
                    }
                    else
                    {
                        var wkMinPoint = inpCrossList[1];
                        inpCrossPoint = wkMinPoint;
                        // A crossing behind the last cross in the walking direction cannot be cut,
                        // so the figure's end is used instead and true is returned. For example, a
                        // last cross of 0.3, a pick of 0.6 and a crossing at 0.2 give a forward
                        // walk with a cut at 1.0.
                        if ((isReverse && (wkMinPoint > inpLastCross)) || (!isReverse && (wkMinPoint < inpLastCross)))
                        {
                            result = true;

                            if (isReverse)
                            {
                                inpCrossPoint = 0;
                            }
                            else
                            {
                                inpCrossPoint = 1.0;
                            }
                        }
                    }
                }
            }
            else if (inpCrossList.Count >= 4)
            {
                // Trimmed mode takes the last inner crossing, or 1.0 at the last index.
                if (isTrimmed)
                {
                    if (isLastIndex)
                    {
                        inpCrossPoint = 1.0;
                    }
                    else
                    {
                        inpCrossPoint = inpCrossList[inpCrossList.Count - 2];
                    }
                }
                else if (figure1.Closed)
                {
                    // 交点の値リストの作成。端点、起点などが隣接しているときに前後の値から除外する。のでその必要があったら除外。
                    var wkList = new List<double>();
                    // Only the inner crossings are copied, leaving out the bracketing entries; the
                    // last cross is added and the list is sorted, so it can be treated as cyclic
                    // points around the closed figure.
                    for (var j = 1; j < inpCrossList.Count - 1; j++)
                    {
                        wkList.Add(inpCrossList[j]);
                    }

                    wkList.Add(inpLastCross);
                    wkList.Sort();
                    var crossPoint = wkList[0];
                    // Each entry from the second up to the one before last is compared with the
                    // entry before it, and entries whose points coincide are removed.
                    for (var j = 1; j < wkList.Count - 1; j++)
                    {
                        var wkCrossPoint = wkList[j];
                        var wkPoint = figure1.LerpXY(crossPoint);
                        var wkPoint2 = figure1.LerpXY(wkList[j]);
                        if (wkPoint2.IsNearXY(wkPoint))
                        {
                            wkList.RemoveAt(j);
                            j--;
                        }

                        crossPoint = wkCrossPoint;
                    }

                    // Parameters near 0 and near 1 on a closed figure both map to its start point,
                    // so when both the first and last entries land there, the last one is dropped
                    // as a duplicate.
                    var wkPoint3 = figure1.LerpXY(wkList[0]);
                    if (figurePoints1[0].IsNearXY(wkPoint3))
                    {
                        var wkPoint4 = figure1.LerpXY(wkList[wkList.Count - 1]);
                        if (figurePoints1[0].IsNearXY(wkPoint4))
                        {
                            wkList.RemoveAt(wkList.Count - 1);
                        }
                    }

                    var targetIndex = -1;
                    // 使いたいポイントを前後のポイントにしている場合は向きが簡単にわかるのでわかっておく。
                    for (var j = 0; j < wkList.Count; j++)
                    {
                        if (Calc.IsNearValue(wkList[j], inpLastCross) || Calc.IsNearValue(Math.Abs(wkList[j] - inpLastCross), 1))
                        {
                            targetIndex = j;
                            break;
                        }
                    }

                    var crossStart = -1;    // 開始タイミングを探す。
                    // `crossStart` is the index of the interval `[wkList[j], wkList[j+1])` that
                    // holds the pick; the last index covers the wrap-around interval, from the
                    // final entry past 1 to the first entry.
                    for (var j = 0; j < wkList.Count; j++)
                    {
                        if (j == wkList.Count - 1 || (j + 1) <= 0)
                        {
                            if (inpSelectPoint >= wkList[j] || inpSelectPoint < wkList[0])
                            {
                                crossStart = j;
                                break;
                            }
                        }
                        else if (inpSelectPoint >= wkList[j] && inpSelectPoint < wkList[j + 1])
                        {
                            crossStart = j;
                            break;
                        }
                    }

                    if (crossStart != -1)
                    {
                        // `low` and `hi` are the cyclic neighbours of `targetIndex`.
                        var low = targetIndex + 1;
                        if (low >= wkList.Count)
                        {
                            low -= wkList.Count;
                        }

                        var hi = targetIndex - 1;
                        if (hi < 0)
                        {
                            hi += wkList.Count;
                        }

                        // A pick in the interval right after the target walks forward to the next
                        // crossing; a pick in the interval right before it walks backward to the
                        // previous one. For example, with `[0.1, 0.4, 0.7]` and a last cross of
                        // 0.4, a pick at 0.5 gives forward with a cut at 0.7, and a pick at 0.2
                        // gives reverse with a cut at 0.1.
                        if (crossStart == targetIndex)
                        {
                            isReverse = false;
                            inpCrossPoint = wkList[low];
                        }
                        else if (crossStart == hi)
                        {
                            isReverse = true;
                            inpCrossPoint = wkList[hi];
                        }
                        else
                        {
                            // Otherwise the cut is the crossing after the target, and the forward
                            // distances to it, from the last cross and from the pick, are
                            // compared, each wrapped into (0, 1]. For example, with `[0.1, 0.3,
                            // 0.6, 0.8]`, a last cross of 0.3 and a pick of 0.9, the distances are
                            // 0.3 and 0.7, so the walk is reversed.
                            var wk1 = wkList[low];
                            inpCrossPoint = wk1;
                            var wkLow = wk1 - inpLastCross;
                            if (wkLow <= 0.0)
                            {
                                wkLow += 1.0;
                            }

                            var wkHi = wk1 - inpSelectPoint;
                            if (wkHi <= 0.0)
                            {
                                wkHi += 1.0;
                            }

                            if (wkHi <= wkLow)
                            {
                                isReverse = false;
                            }
                            else
                            {
                                isReverse = true;
                            }
                        }
                    }
                    else
                    {
                        // When no interval holds the pick, the cut is placed just before the last
                        // cross.
                        inpCrossPoint = inpLastCross - 0.001;
                    }
                }
                else
                {
                    // On an open figure with several crossings, the inner crossings are sorted,
                    // and the walk first heads from the last cross toward the pick.
                    var wkList = new List<double>();
                    for (var j = 1; j < inpCrossList.Count - 1; j++)
                    {
                        wkList.Add(inpCrossList[j]);
                    }

                    wkList.Sort();

                    if (inpLastCross > inpSelectPoint)
                    {
                        isReverse = true;
                    }
                    else
                    {
                        isReverse = false;
                    }

                    var minIndex = -1;
                    var minValue = 0.0;  // 警告回避用
                    // Looks for the crossing nearest the pick that lies strictly on the chosen
                    // side of the last cross. If none is found, the direction is flipped and the
                    // search runs once more. For example, `[0.2, 0.5, 0.8]` with a last cross of
                    // 0.5 and a pick of 0.7 gives forward with a cut at 0.8.
                    for (var i = 0; i < 2; i++)
                    {
                        for (var j = 0; j < wkList.Count; j++)
                        {
                            var wk = wkList[j];
                            if (isReverse && wk >= inpLastCross)
                            {
                                continue;
                            }

                            if (!isReverse && wk <= inpLastCross)
                            {
                                continue;
                            }

                            var abs = Math.Abs(wk - inpSelectPoint);
                            if (minIndex == -1 || minValue > abs)
                            {
                                minIndex = j;
                                minValue = abs;
                            }
                        }

                        if (minIndex != -1)
                        {
                            break;
                        }

                        if (!(isReverse))
                        {
                            isReverse = true;
                        }
                        else
                        {
                            isReverse = false;
                        }
                    }

                    // If neither pass finds a crossing, `inpCrossPoint` keeps the value the caller
                    // passed in.
                    if (minIndex != -1)
                    {
                        var minTemp = wkList[minIndex];
                        inpCrossPoint = minTemp;
                    }

                    // At the last index, the figure is cut at its own end in the final direction,
                    // whatever crossing was found.
                    if (isLastIndex)
                    {
                        if (isReverse)
                        {
                            inpCrossPoint = 0.0;
                        }
                        else
                        {
                            inpCrossPoint = 1.0;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the sorted list of crossing parameters on `figure1` that the two `GetCrossPoint`
        /// helpers read. Values that are exact duplicates, or whose points lie near any point in
        /// `crossedPoints`, are skipped. The list is bracketed so that index 0 and the last index
        /// are boundary entries and the inner entries are the crossings. For example, values 0.6
        /// and 0.3 give `[0, 0.3, 0.6, 1]`.
        /// </summary>
        private List<double> CreateTrimmingFigures_GetInpCrossList(TieFigure figure1, TieFigure figure2, PointArray crossedPoints,
                                                            List<double> inpOnList, List<double> inpExList, double inpSelectPoint,
                                                            double inpLastCross, bool isFirstMode, bool isTrimmed)
        {
            var inpCrossList = new List<double>();
            for (var i = 0; i < inpOnList.Count; i++)
            {
                var onValue = inpOnList[i];
                if (inpCrossList.Contains(onValue))
                {
                    continue;
                }

                var exist = false;
                var figurePoint = figure1.LerpXY(onValue);
                foreach (Point crossedPoint in crossedPoints)
                {
                    exist = crossedPoint.IsNearXY(figurePoint) || exist;
                }

                if (exist)
                {
                    continue;
                }

                inpCrossList.Add(onValue);
                // In trimmed mode, only the first accepted value from `inpOnList` is kept.
                if (isTrimmed)
                {
                    break;
                }
            }

            // `inpExList` is consulted only when `inpOnList` gave nothing usable, and then every
            // usable value from it is taken.
            if (inpCrossList.Count == 0)
            {
                for (var i = 0; i < inpExList.Count; i++)
                {
                    var exValue = inpExList[i];
                    if (inpCrossList.Contains(exValue))
                    {
                        continue;
                    }

                    var exist = false;
                    var figurePoint = figure1.LerpXY(exValue);
                    foreach (Point crossedPoint in crossedPoints)
                    {
                        exist = crossedPoint.IsNearXY(figurePoint) || exist;
                    }

                    if (exist)
                    {
                        continue;
                    }

                    inpCrossList.Add(exValue);
                }
            }

            inpCrossList.Sort();
            // With no crossing, the list becomes `[0, 1]`. Otherwise a 0 is put in front, or the
            // first value is repeated when it is not above 0, and a 1 is added at the end, or the
            // last value is repeated when it is not below 1.
            if (inpCrossList.Count == 0)
            {
                inpCrossList.Add(0.0);
                inpCrossList.Add(1.0);
            }
            else
            {
                if (inpCrossList[0] > 0.0)
                {
                    inpCrossList.Insert(0, 0.0);
                }
                else
                {
                    inpCrossList.Insert(0, inpCrossList[0]);
                }

                if (inpCrossList[inpCrossList.Count - 1] < 1.0)
                {
                    inpCrossList.Add(1.0);
                }
                else
                {
                    inpCrossList.Add(inpCrossList[inpCrossList.Count - 1]);
                }
            }

            var zeroUnderCount = 0;
            var oneOverCount = 0;
            var zeroToOneCount = 0;
            // Values exactly 0 or 1 fall in none of the three counts.
            for (var i = 0; i < inpCrossList.Count; i++)
            {
                if (inpCrossList[i] < 0.0)
                {
                    zeroUnderCount++;
                }
                else if (inpCrossList[i] > 1.0)
                {
                    oneOverCount++;
                }
                else if (inpCrossList[i] > 0.0 && inpCrossList[i] < 1.0)
                {
                    zeroToOneCount++;
                }
            }

            // When some crossing lies strictly inside the figure, every value outside 0..1 is
            // removed from both ends, and 0 and 1 are restored if fewer than three entries remain.
            // For example, `[-0.5, -0.5, 0.4, 1]` becomes `[0.4, 1]` and then `[0, 0.4, 1]`.
            if (zeroToOneCount > 0)
            {
                if (zeroUnderCount > 0)
                {
                    for (var i = zeroUnderCount; i > 0; i--)
                    {
                        inpCrossList.RemoveAt(0);
                    }
                }

                if (oneOverCount > 0)
                {
                    for (var i = oneOverCount; i > 0; i--)
                    {
                        inpCrossList.RemoveAt(inpCrossList.Count - 1);
                    }
                }

                if (inpCrossList.Count < 3)
                {
                    if (!inpCrossList.Contains(0.0))
                    {
                        inpCrossList.Insert(0, 0.0);
                    }

                    if (!inpCrossList.Contains(1.0))
                    {
                        inpCrossList.Add(1.0);
                    }
                }
            }
            else
            {
                // With no crossing strictly inside the figure, each side loses one fewer entry
                // than it has outside values, and removal stops once the list would drop below
                // four entries. The side trimmed first is the one away from the pick: compared
                // with 0.5 on the first figure, or with the last cross on later figures. For
                // example, `[-0.5, -0.5, -0.2, 1.3, 1.3]` with a pick at 0.7 becomes `[-0.2, 1.3,
                // 1.3]`, and with a pick at 0.3 it becomes `[-0.5, -0.2, 1.3]`.
                if (isFirstMode)
                {
                    if (inpSelectPoint > 0.5)
                    {
                        for (var i = zeroUnderCount - 1; i > 0; i--)
                        {
                            if (inpCrossList.Count >= 4)
                            {
                                inpCrossList.RemoveAt(0);
                            }
                        }

                        for (var i = oneOverCount - 1; i > 0; i--)
                        {
                            if (inpCrossList.Count >= 4)
                            {
                                inpCrossList.RemoveAt(inpCrossList.Count - 1);
                            }
                        }
                    }
                    else
                    {
                        for (var i = oneOverCount - 1; i > 0; i--)
                        {
                            if (inpCrossList.Count >= 4)
                            {
                                inpCrossList.RemoveAt(inpCrossList.Count - 1);
                            }
                        }

                        for (var i = zeroUnderCount - 1; i > 0; i--)
                        {
                            if (inpCrossList.Count >= 4)
                            {
                                inpCrossList.RemoveAt(0);
                            }
                        }
                    }
                }
                else
                {
                    if (inpSelectPoint > inpLastCross)
                    {
                        for (var i = zeroUnderCount - 1; i > 0; i--)
                        {
                            if (inpCrossList.Count >= 4)
                            {
                                inpCrossList.RemoveAt(0);
                            }
                        }

                        for (var i = oneOverCount - 1; i > 0; i--)
                        {
                            if (inpCrossList.Count >= 4)
                            {
                                inpCrossList.RemoveAt(inpCrossList.Count - 1);
                            }
                        }
                    }
                    else
                    {
                        for (var i = oneOverCount - 1; i > 0; i--)
                        {
                            if (inpCrossList.Count >= 4)
                            {
                                inpCrossList.RemoveAt(inpCrossList.Count - 1);
                            }
                        }

                        for (var i = zeroUnderCount - 1; i > 0; i--)
                        {
                            if (inpCrossList.Count >= 4)
                            {
                                inpCrossList.RemoveAt(0);
                            }
                        }
                    }
                }
            }

            return inpCrossList;
        }
    }
}
