/*
 * Handles the panel, tracker and dialog events of the spot parts placement command, and keeps the
 * shared placement settings in createArg in step with them. When a base point is picked,
 * OnBasePointChanged puts one tracker on each alignment item of the entity, plus extra sprinkler
 * points in some cases. Clicking a tracker stores its index through OnTrackerClicked, and
 * GetAlignmentPoint later turns that index into an offset from the chosen point to the base point.
 * Panel handlers copy panel values into createArg and redraw through RepeatTemp, OnMovePoint or
 * the rubber polygon. ShowDialog resets the selection state and runs the modal dialog. It then
 * either rebuilds createArg and every panel in ShowDialog_OK, hands control to another command in
 * ShowDialog_GoTo, or ends the command.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
    // 部材配置
    public partial class SpotPartsCreate : Command
    {
        /// <summary>
        /// Returns entity.BasePoint minus the point of the chosen alignment item. When entity is
        /// null, or when no alignment items come back, it returns a default-constructed Point
        /// instead. The alignment key and height filter depend on connect mode and on whether a
        /// first chained item has been selected.
        /// </summary>
        protected Point GetAlignmentPoint(FacilityEntity entity)
        {
            SpotCreateAlignmentItem[] items;
            SpotPartsCreateArg arg;
            int length;
            Point point;
            point = new Point();
            if (entity == null)
            {
                return point;
            }
            arg = this.createArg;
            if (arg.IsConnectMode)
            {
                // In connect mode with a first chained item picked, the height filter is always
                // HeaderAndConnectAndInside, whatever AlignmentHeight is set to.
                if (this.selectedChainedItems[0] != null)
                {
                    // An empty alignment key in the spot info falls back to the literal key
                    // "Connect". Otherwise the spot info's own key is used.
                    if (string.IsNullOrEmpty(arg.SpotInfo.AlignmentKey))
                    {
                        items = entity.GetAlignmentItems(this.cmdSelectedPoint.Viewport, "Connect", SpotCreateAlignmentHeights.HeaderAndConnectAndInside);
                    }
                    else
                    {
                        items = entity.GetAlignmentItems(this.cmdSelectedPoint.Viewport, this.createArg.SpotInfo.AlignmentKey, SpotCreateAlignmentHeights.HeaderAndConnectAndInside);
                    }
                }
                else
                {
                    // In connect mode with no chained item picked yet, the lookup is the same as
                    // in normal mode.
                    items = entity.GetAlignmentItems(this.cmdSelectedPoint.Viewport, arg.SpotInfo.AlignmentKey, arg.AlignmentHeight);
                }
            }
            else
            {
                items = entity.GetAlignmentItems(this.cmdSelectedPoint.Viewport, arg.SpotInfo.AlignmentKey, arg.AlignmentHeight);
            }
            if (items != null)
            {
                int alignmentIndex;
                SpotPartsCreateArg currentArg;
                int connectAlignmentIndex;
                // A null or empty item array skips the index lookup and falls through to the
                // default point below.
                length = items.Length;
                if (length != 0)
                {
                    int itemCount = length;
                    currentArg = this.createArg;
                    // The stored index can be negative or larger than the item count, for example
                    // after tracker indices added for sprinkler points. Taking the remainder,
                    // adding the length and taking the remainder again always lands in
                    // 0..length-1. For example, with length 4, index -1 gives -1, then 3, then 3,
                    // and index 9 gives 1, then 5, then 1.
                    alignmentIndex = currentArg.AlignmentIndex;
                    alignmentIndex %= length;
                    alignmentIndex += length;
                    alignmentIndex %= length;
                    // In connect mode, ConnectAlignmentIndex replaces the normalized index
                    // whenever it is below the item count. For example, with 3 items a
                    // ConnectAlignmentIndex of 1 picks item 1, and 5 keeps the normalized
                    // AlignmentIndex.
                    if (currentArg.IsConnectMode)
                    {
                        connectAlignmentIndex = currentArg.ConnectAlignmentIndex;
                        alignmentIndex = ((itemCount > connectAlignmentIndex) ? connectAlignmentIndex : alignmentIndex);
                    }
                    SpotCreateAlignmentItem spotCreateAlignmentItem = items[alignmentIndex];
                    // The offset runs from the alignment point to the base point, so placing the
                    // part at (pick + offset) puts the chosen alignment point on the pick. For
                    // example, base (100,50) and item (120,50) give (-20,0).
                    point = entity.BasePoint - spotCreateAlignmentItem.Point;
                    // GC.KeepAlive only keeps this object reachable up to this call; it does not
                    // change the result.
                    GC.KeepAlive(this);
                    return point;
                }
            }
            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// Tracker click handler wired in OnBasePointChanged. Each tracker's CursorName was built
        /// from PrmName.get_PassPoints(index), and is parsed back here into AlignmentIndex with 0
        /// passed as the fallback argument. The index is then stored in Application.Parameters so
        /// the next placement of the same part starts from it.
        /// </summary>
        protected void OnTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            SpotPartsCreateArg spotPartsCreateArg;
            PartsItem partsItem;
            string text;
            int alignmentIndex;
            SpotPartsCreateArg spotPartsCreateArg2;
            string keySuffix;
            int alignmentIndex2;
            this.createArg.AlignmentIndex = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 0);
            // For this tree dialog name the index is stored per part under FullID +
            // ".AlignmentIndex". For any other tree it is stored per folder under FolderFullID, so
            // all parts in that folder share one stored index. OnBasePointReset removes the same
            // key.
            if (this.Arg.SelectTreeDialogName == "汎用記号[部材]")
            {
                spotPartsCreateArg = this.createArg;
                alignmentIndex = spotPartsCreateArg.AlignmentIndex;
                text = ".AlignmentIndex";
                partsItem = spotPartsCreateArg.PartsItem;
                ValleLia.Application.Parameters.set_Int32(partsItem.FullID + text, alignmentIndex);
            }
            else
            {
                spotPartsCreateArg2 = this.createArg;
                alignmentIndex2 = spotPartsCreateArg2.AlignmentIndex;
                keySuffix = ".AlignmentIndex";
                partsItem = spotPartsCreateArg2.PartsItem;
                ValleLia.Application.Parameters.set_Int32(partsItem.FolderFullID + keySuffix, alignmentIndex2);
            }
            // Once an index is chosen the handles are removed. Picking then goes back to the
            // placement point, or for MultiPoints and MultiLines to the base point selector.
            base.ClearTracker();
            SpotPartsAlignmentPanel.SpotTypes spotType = this.spotType;
            if (spotType != SpotPartsAlignmentPanel.SpotTypes.MultiPoints && spotType != SpotPartsAlignmentPanel.SpotTypes.MultiLines)
            {
                base.SelectItem = this.cmdSelectPoint;
            }
            else
            {
                base.SelectItem = this.cmdSelectBasePoint;
            }
        }

        /// <summary>
        /// Called by panels and also directly from ShowDialog_OK with null arguments. It first
        /// takes the floor name from the height panel unless room height is chosen, then redraws
        /// the preview for whichever selector is active.
        /// </summary>
        protected void OnPanelChanged(object @object, EventArgs args)
        {
            SpotPartsHeightPanel spotPartsHeightPanel;
            SelectPoint selectPoint;
            SelectLine selectLine;
            SelectPoint selectPoint2;
            if (this.heightPanel != null)
            {
                spotPartsHeightPanel = this.heightPanel;
                if (!spotPartsHeightPanel.IsRoomHeight)
                {
                    this.createArg.FloorName = this.heightPanel.FloorName;
                }
            }
            // While the placement point is being picked, the preview is moved to the last selected
            // point so the new panel values show at once.
            if (base.SelectItem == this.cmdSelectPoint)
            {
                this.OnMovePoint(this.cmdSelectedPoint);
            }
            else
            {
                selectPoint2 = this.cmdSelectBasePoint;
                if (base.SelectItem == selectPoint2)
                {
                    // When selecting a base point, the preview is only redrawn after an entity
                    // exists.
                    if (this.fEntity != null)
                    {
                        this.OnMovePoint(this.cmdSelectedPoint);
                    }
                }
                else
                {
                    selectLine = this.cmdSelectLine;
                    if (base.SelectItem == selectLine)
                    {
                        // For line selection the rubber polygon around the selected entity is
                        // rebuilt instead of a moved preview.
                        this.AddRubberPolygonForSelectEntity();
                        this.Invalidate();
                    }
                    else
                    {
                        selectPoint = this.cmdSelectPartsCodePoint;
                        if (base.SelectItem == selectPoint)
                        {
                            // Parts-code point selection moves the preview using its own selected
                            // point rather than cmdSelectedPoint.
                            this.OnMovePoint(this.cmdSelectedPartsCodePoint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a base point is fixed. If no entity exists yet, one is created first, with
        /// pending updates cancelled, Enter selection off and IsSpot false. Then one tracker is
        /// laid out for each alignment item so the user can click the point to align to.
        /// </summary>
        protected void OnBasePointChanged(object sender, EventArgs e)
        {
            if (this.fEntity == null)
            {
                base.CancelUpdateEntities();
                this.cmdSelectPoint.SelectByEnter = false;
                this.createArg.IsSpot = false;
                this.CreateEntity();
                if (this.createArg.AddRouteInfomationText)
                {
                    this.CreateRouteInfomationText();
                }
            }
            SpotPartsCreateArg spotPartsCreateArg = this.createArg;
            // This reads fEntity without a null check, so it relies on CreateEntity having set
            // fEntity when it was null.
            SpotCreateAlignmentItem[] alignmentItems = this.fEntity.GetAlignmentItems(this.cmdSelectedPoint.Viewport, spotPartsCreateArg.SpotInfo.AlignmentKey, spotPartsCreateArg.AlignmentHeight);
            if (alignmentItems != null)
            {
                if (alignmentItems.Length != 0)
                {
                    // Clearing SelectItem stops point picking while the handles are shown;
                    // OnTrackerClicked restores a selector after a click.
                    base.SelectItem = null;
                    base.ClearTracker();
                    Trackers trackers = new Trackers();
                    int itemIndex = 0;
                    // The guarded do-while visits each alignment item once, from index 0 to
                    // Length-1.
                    if (itemIndex < alignmentItems.Length)
                    {
                        do
                        {
                            SpotCreateAlignmentItem spotCreateAlignmentItem = alignmentItems[itemIndex];
                            Tracker tracker = new Tracker();
                            // The layout starts as the current layout but is replaced by the
                            // selected point's layout when one exists, so the handles appear where
                            // the point was picked.
                            tracker.LayoutID = base.CurrentLayout.LayoutID;
                            SelectedPoint selectedPoint = this.cmdSelectedPoint;
                            if (selectedPoint != null)
                            {
                                tracker.LayoutID = selectedPoint.Layout.ID;
                            }
                            // The cursor name carries the item index, which is how
                            // OnTrackerClicked learns which handle was clicked.
                            tracker.CursorName = PrmName.get_PassPoints(itemIndex);
                            tracker.Clicked += new TrackerEventHandler(this.OnTrackerClicked);
                            tracker.ToolTipText = "";
                            // The tooltip stays empty unless debugging is on and this named debug
                            // flag is set. It then shows the item index and its ChainedItemNo.
                            if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("SpotCreate作成作業"))
                            {
                                string closeBracket = "]";
                                string separator = "、";
                                int chainedItemNo = spotCreateAlignmentItem.ChainedItemNo;
                                string chainedItemNoLabel = "ChainedItemNo[";
                                string text = "Index[";
                                int shownIndex = itemIndex;
                                tracker.ToolTipText = text + shownIndex + closeBracket + separator + chainedItemNoLabel + chainedItemNo + closeBracket;
                            }
                            tracker.ClientColorNo = SystemColorNo.AltWireframe;
                            tracker.Viewport = this.cmdSelectedPoint.Viewport;
                            tracker.Point = spotCreateAlignmentItem.Point;
                            trackers.Add(tracker);
                            itemIndex++;
                        }
                        while (itemIndex < alignmentItems.Length);
                    }
                    // Extra sprinkler handles are only considered on the sprinkler alignment
                    // panel, and only when the spot type's enum name starts with "InRange".
                    if (this.IsSprinklerAlignmentPanel)
                    {
                        string inRangePrefix = "InRange";
                        SpotPartsAlignmentPanel.SpotTypes panelSpotType = this.alignmentPanel.SpotType;
                        string panelSpotTypeName = panelSpotType.ToString();
                        if (panelSpotTypeName.StartsWith(inRangePrefix))
                        {
                            // A nonzero result from CheckSprinklerPitchOverwise replaces the
                            // alignment handles. The list is cut down to the first handle and one
                            // handle is added per sprinkler alignment point.
                            int pitchCheck = this.CheckSprinklerPitchOverwise();
                            if (pitchCheck != 0)
                            {
                                // Handles are removed from the end until one remains. Since there
                                // was at least one alignment item, exactly one is left.
                                if (trackers.Count > 1)
                                {
                                    do
                                    {
                                        int index = trackers.Count - 1;
                                        trackers.List.RemoveAt(index);
                                    }
                                    while (trackers.Count > 1);
                                }
                                Point basePoint = this.fEntity.BasePoint;
                                PointArray sprinklerAlignmentPoints = this.GetSprinklerAlignmentPoints(basePoint);
                                // count is 1 here because of the trimming above, so sprinkler
                                // handles are numbered from 1. For example, points p0 equal to the
                                // base point, then p1 and p2, give handles with indices 2 and 3
                                // and no index 1.
                                int count = trackers.Count;
                                int pointIndex = 0;
                                if (0 < sprinklerAlignmentPoints.Count)
                                {
                                    do
                                    {
                                        Point basePoint2 = this.fEntity.BasePoint;
                                        // A sprinkler point at the entity's base point gets no
                                        // handle but still uses up an index. Later handles keep
                                        // index pointIndex + count, so the numbering can have gaps.
                                        if (!(sprinklerAlignmentPoints[pointIndex] == basePoint2))
                                        {
                                            Tracker tracker2 = new Tracker();
                                            tracker2.LayoutID = base.CurrentLayout.LayoutID;
                                            SelectedPoint selectedPoint = this.cmdSelectedPoint;
                                            if (selectedPoint != null)
                                            {
                                                tracker2.LayoutID = selectedPoint.Layout.ID;
                                            }
                                            tracker2.CursorName = PrmName.get_PassPoints(pointIndex + count);
                                            tracker2.Clicked += new TrackerEventHandler(this.OnTrackerClicked);
                                            tracker2.ToolTipText = "";
                                            tracker2.ClientColorNo = SystemColorNo.AltWireframe;
                                            tracker2.Viewport = this.cmdSelectedPoint.Viewport;
                                            tracker2.Point = sprinklerAlignmentPoints[pointIndex];
                                            trackers.Add(tracker2);
                                        }
                                        pointIndex++;
                                    }
                                    while (pointIndex < sprinklerAlignmentPoints.Count);
                                }
                            }
                        }
                    }
                    // Handles are registered with the command only after the whole list is built,
                    // then the view is redrawn.
                    base.AddTrackers(trackers);
                    this.Invalidate();
                }
                else
                {
                    // With no alignment items, no handles are shown and SelectItem keeps its
                    // previous value.
                    GC.KeepAlive(this);
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Restores AlignmentIndex to the spot info's default and deletes the stored index. The key
        /// is chosen by the same dialog-name rule as OnTrackerClicked, so later placements start
        /// from the default again.
        /// </summary>
        protected void OnBasePointReset(object sender, EventArgs e)
        {
            SpotPartsCreateArg spotPartsCreateArg = this.createArg;
            spotPartsCreateArg.AlignmentIndex = spotPartsCreateArg.SpotInfo.AlignmentIndex;
            PartsItem partsItem;
            string text;
            if (this.Arg.SelectTreeDialogName == "汎用記号[部材]")
            {
                text = ".AlignmentIndex";
                partsItem = this.createArg.PartsItem;
                ValleLia.Application.Parameters.Remove(partsItem.FullID + text);
            }
            else
            {
                text = ".AlignmentIndex";
                partsItem = this.createArg.PartsItem;
                ValleLia.Application.Parameters.Remove(partsItem.FolderFullID + text);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Flips the X-reverse flag and rebuilds the temporary preview so the mirrored part shows
        /// at once.
        /// </summary>
        protected void OnReverse(object sender, EventArgs e)
        {
            SpotPartsCreateArg spotPartsCreateArg = this.createArg;
            // reversed is 1 when IsXReverse was false and 0 when it was true, so the flag is
            // inverted.
            int reversed = (!spotPartsCreateArg.IsXReverse) ? 1 : 0;
            spotPartsCreateArg.IsXReverse = (reversed != 0);
            base.RepeatTemp();
        }

        /// <summary>
        /// Syncs the spot type and sprinkler circle settings from the alignment panel and redraws.
        /// Unlike OnAlignmentPanelSpotTypeChanged, it leaves the selectors and rubber items alone.
        /// </summary>
        protected void OnAlignmentPanelChanged(object @object, EventArgs args)
        {
            SpotPartsAlignmentPanel.SpotTypes spotTypes;
            PartsConnectPanel partsConnectPanel;
            byte b;
            spotTypes = this.alignmentPanel.SpotType;
            this.spotType = spotTypes;
            partsConnectPanel = this.partsConnectPanel;
            if (partsConnectPanel != null)
            {
                // Connecting to other items is only offered in Free mode; every other spot type
                // disables it on the connect panel.
                b = (byte)((spotTypes == SpotPartsAlignmentPanel.SpotTypes.Free) ? 1 : 0);
                partsConnectPanel.EnabledConnect = (b != 0);
            }
            this.createArg.ShowSprayWaterCircle = this.alignmentPanel.ShowSprayWaterCircle;
            this.createArg.SprayWaterCircleRadius = this.alignmentPanel.SprayWaterCircleRadius;
            base.RepeatTemp();
        }

        /// <summary>
        /// Handles a change of spot type. The previous type is kept so the state it used can be
        /// cleared before the selector for the new type is chosen. The range polygon flag and
        /// rubber item are always reset first.
        /// </summary>
        protected void OnAlignmentPanelSpotTypeChanged(object @object, EventArgs args)
        {
            SpotPartsAlignmentPanel.SpotTypes previousSpotType = this.spotType;
            SpotPartsAlignmentPanel.SpotTypes spotTypes;
            byte b;
            SpotPartsCreateSprinklerDesignPanel spotPartsCreateSprinklerDesignPanel;
            int topPlaneOnly;
            SpotPartsAlignmentPanel.SpotTypes spotType;
            PartsConnectPanel partsConnectPanel;
            SelectPoint selectPoint;
            spotTypes = this.alignmentPanel.SpotType;
            this.spotType = spotTypes;
            partsConnectPanel = this.partsConnectPanel;
            if (partsConnectPanel != null)
            {
                b = (byte)((spotTypes == SpotPartsAlignmentPanel.SpotTypes.Free) ? 1 : 0);
                partsConnectPanel.EnabledConnect = (b != 0);
            }
            this.setRangePolygon = false;
            this.rubberItem.Clear();
            selectPoint = this.cmdSelectPartsCodePoint;
            // While a parts-code point is being picked, only the base point is reset and the
            // preview refreshed. The selector and the per-mode state stay as they are.
            if (base.SelectItem == selectPoint)
            {
                this.rubberItem.ViewportName = null;
                this.cmdSelectPoint.SetBasePoint();
                this.OnSelectChangedPoint();
            }
            else
            {
                // Leaving MultiLines discards the collected points. Leaving MultiPoints or
                // TypicalPoint clears the point selector and resets its base point instead.
                if (previousSpotType == SpotPartsAlignmentPanel.SpotTypes.MultiLines)
                {
                    this.multiPoints.Clear();
                }
                else
                {
                    if (previousSpotType == SpotPartsAlignmentPanel.SpotTypes.MultiPoints ||
                        previousSpotType == SpotPartsAlignmentPanel.SpotTypes.TypicalPoint)
                    {
                        this.cmdSelectPoint.Clear();
                        this.cmdSelectPoint.SetBasePoint();
                    }
                }
                spotType = this.spotType;
                // MultiLines switches to line selection, with the rubber item tied to the same
                // literal viewport name that the top-plane-only point modes use below.
                if (spotType == SpotPartsAlignmentPanel.SpotTypes.MultiLines)
                {
                    base.SelectItem = this.cmdSelectLine;
                    this.rubberItem.ViewportName = "#####_CommonTopPlane_$$$$$";
                }
                else
                {
                    // Free and BlankRange always start from an empty point selector, whatever the
                    // previous type was.
                    if (spotType == SpotPartsAlignmentPanel.SpotTypes.Free ||
                        spotType == SpotPartsAlignmentPanel.SpotTypes.BlankRange)
                    {
                        this.cmdSelectPoint.Clear();
                        this.cmdSelectPoint.SetBasePoint();
                    }
                    base.SelectItem = this.cmdSelectPoint;
                    spotType = this.spotType;
                    // Only MultiPoints and TypicalPoint limit point picking to the common top
                    // plane, and the rubber viewport follows that setting.
                    if (spotType != SpotPartsAlignmentPanel.SpotTypes.MultiPoints && spotType != SpotPartsAlignmentPanel.SpotTypes.TypicalPoint)
                    {
                        topPlaneOnly = 0;
                    }
                    else
                    {
                        topPlaneOnly = 1;
                    }
                    this.cmdSelectPoint.CommonTopPlaneOnly = (topPlaneOnly != 0);
                    if (this.cmdSelectPoint.CommonTopPlaneOnly)
                    {
                        this.rubberItem.ViewportName = "#####_CommonTopPlane_$$$$$";
                    }
                    else
                    {
                        this.rubberItem.ViewportName = null;
                    }
                }
                spotPartsCreateSprinklerDesignPanel = this.sprinklerDesignPanel;
                if (spotPartsCreateSprinklerDesignPanel != null)
                {
                    spotType = this.spotType;
                    // Sprinkler area creation is enabled only for MultiLines, MultiPoints and
                    // TypicalPoint.
                    if (spotType == SpotPartsAlignmentPanel.SpotTypes.MultiLines ||
                        spotType == SpotPartsAlignmentPanel.SpotTypes.MultiPoints ||
                        spotType == SpotPartsAlignmentPanel.SpotTypes.TypicalPoint)
                    {
                        b = 1;
                    }
                    else
                    {
                        b = 0;
                    }
                    spotPartsCreateSprinklerDesignPanel.EnabledAreaCreate = (b != 0);
                }
                // The angle and pitch are updated for the new type before the selection-changed
                // handling runs.
                this.UpdateAnglePitch();
                this.OnSelectChangedPoint();
            }
        }

        protected void OnBaseFloorPanelChanged(object @object, EventArgs args)
        {
            // Copies the base floor from the design symbol height panel into createArg without
            // redrawing.
            this.createArg.FloorName = this.designSymbolHeightPanel.BaseFloorName;
            GC.KeepAlive(this);
        }

        protected void OnCalcClicked(object @object, EventArgs args)
        {
            this.ShowCalcDialog();
        }

        /// <summary>
        /// The speaker range is copied only when the speaker panel exists. No redraw is triggered
        /// here.
        /// </summary>
        protected void OnSpeakerPanelChanged(object @object, EventArgs args)
        {
            SpotPartsSpeakerRangePanel spotPartsSpeakerRangePanel = this.speakerRangePanel;
            if (spotPartsSpeakerRangePanel != null)
            {
                this.createArg.ShowSpeakerRange = spotPartsSpeakerRangePanel.ShowSpeakerRange;
                this.createArg.SpeakerRangeRadius = this.speakerRangePanel.Radius;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Symbol subscripts are editable only in single mode, and only when subscripts are enabled
        /// and an alignment panel exists. The layer panel's single mode follows the same panel,
        /// then the preview is rebuilt.
        /// </summary>
        protected void OnSingleDoublePanelChanged(object @object, EventArgs args)
        {
            if (this.IsSubScriptEnabled() && this.alignmentPanel != null)
            {
                this.alignmentPanel.SetSymbolSubscriptEditable(this.singleDoublePanel.IsSingle);
            }
            if (base.LayerPanel != null)
            {
                SpotPartsSingleDoublePanel spotPartsSingleDoublePanel = this.singleDoublePanel;
                if (spotPartsSingleDoublePanel != null)
                {
                    base.LayerPanel.SingleMode = spotPartsSingleDoublePanel.IsSingle;
                }
            }
            base.RepeatTemp();
        }

        protected void OnSpotPartsAlignmentSubscriptSettingDialogChanged(object @object, EventArgs args)
        {
            base.RepeatTemp();
        }

        /// <summary>
        /// When the event comes from an add-mark panel, its state is copied into createArg. Any
        /// other sender toggles the stored add-mark panel and writes the toggled value back to it.
        /// For example, IsAddMark true gives AddRouteInfomationText false, and the panel is then
        /// set to false as well.
        /// </summary>
        protected void AddMarkChecked(object sender, EventArgs e)
        {
            DesignSymbolAddMarkPanel senderPanel = sender as DesignSymbolAddMarkPanel;
            if (senderPanel != null)
            {
                createArg.AddRouteInfomationText = senderPanel.IsAddMark;
            }
            else
            {
                DesignSymbolAddMarkPanel designSymbolAddMarkPanel2 = this.designSymbolAddMarkPanel;
                if (designSymbolAddMarkPanel2 != null)
                {
                    int addText = ((!designSymbolAddMarkPanel2.IsAddMark) ? 1 : 0);
                    createArg.AddRouteInfomationText = (addText != 0);
                    this.designSymbolAddMarkPanel.IsAddMark = createArg.AddRouteInfomationText;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True exactly when a symbol panel has been created. MarshalAs U1 makes the bool a single
        /// byte when marshalled.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsSymbolMode()
        {
            int symbolMode;
            if (this.symbolPanel == null)
            {
                symbolMode = 0;
            }
            else
            {
                symbolMode = 1;
            }
            return symbolMode != 0;
        }

        /// <summary>
        /// True exactly when a design symbol panel exists. The method is virtual, so a derived
        /// command may decide differently.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected virtual bool IsDesignSymbolMode()
        {
            int designSymbolMode;
            if (this.designSymbolPanel == null)
            {
                designSymbolMode = 0;
            }
            else
            {
                designSymbolMode = 1;
            }
            return designSymbolMode != 0;
        }

        /// <summary>
        /// Runs the placement dialog. First it clears rubber items, trackers, point and line
        /// selectors and collected points so nothing from an earlier placement survives. Then it
        /// reshows the dialog with the current rotation and parts codes, and branches on the
        /// result.
        /// </summary>
        internal void ShowDialog(object @object, EventArgs args)
        {
            rubberItem.Clear();
            base.ClearTracker();
            cmdSelectPoint.Clear();
            cmdSelectPoint.SetBasePoint();
            cmdSelectLine.Clear();
            multiPoints.Clear();
            SpotPartsCreateArg spotPartsCreateArg = createArg;
            // Current settings are pushed into the dialog only when a previous placement left a
            // createArg behind.
            if (spotPartsCreateArg != null)
            {
                dialog.SetRotateMatrix(spotPartsCreateArg.RotateMatrix);
                SpotPartsPartsCodePanel spotPartsPartsCodePanel = partsCodePanel;
                if (spotPartsPartsCodePanel != null)
                {
                    dialog.SetPartsCode(spotPartsPartsCodePanel.PartsCode);
                    dialog.SetPartsSubCode(partsCodePanel.PartsSubCode);
                }
                if (simulationDiffuserPanel != null)
                {
                    dialog.SetSimulationDiffuser();
                }
                dialog.OnReShow();
            }
            base.CancelUpdateEntities();
            cmdSelectPoint.SelectByEnter = false;
            dialog.SetLibraryMsg();
            DialogResult dialogResult;
            // When a script is running, the modal dialog is skipped and the result is taken as OK,
            // so the dialog's current selection is used as it stands.
            if (ValleLia.Application.Script.Start)
            {
                dialogResult = DialogResult.OK;
            }
            else
            {
                dialogResult = ValleLia.Application.ModalDialog.Show(dialog);
            }
            SpotPartsCreateDialog form = dialog;
            string key = "Cmd.Parts.SpotPartsCreateDialog.";
            // The window size is saved after every close, whatever the result.
            ValleLia.Application.Parameters.SetWindowSize(key, form);
            bool showOK = false;
            // Retry is the result used to create a local user part for LP luminous or LP machine
            // parts. Success continues as OK, and failure becomes Cancel, which ends the command.
            // Retry with neither flag set also ends the command.
            if (dialogResult == DialogResult.Retry)
            {
                SpotPartsCommandArg arg = Arg;
                if (arg.IsLpLuminousUserParts)
                {
                    if (CreateUserPartsLpLuminousLocal())
                    {
                        showOK = true;
                    }
                    else
                    {
                        dialogResult = DialogResult.Cancel;
                    }
                }
                else if (arg.IsLpMachineUserParts)
                {
                    if (CreateUserPartsLpMachineLocal())
                    {
                        showOK = true;
                    }
                    else
                    {
                        dialogResult = DialogResult.Cancel;
                    }
                }
            }
            else if (dialogResult == DialogResult.OK)
            {
                showOK = true;
            }
            else if (dialogResult == DialogResult.Abort)
            {
                ShowDialog_GoTo();
                return;
            }
            if (showOK)
            {
                ShowDialog_OK();
                return;
            }
            // Ignore only reaches ShowDialog_Debug when debugging and this named debug flag are
            // both on. Any other unhandled result ends the command.
            if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("自動配置の制限解除") && dialogResult == DialogResult.Ignore)
            {
                ShowDialog_Debug();
                return;
            }
            base.CommandEnd();
        }

        /// <summary>
        /// Starts placement from the dialog's choice. It rebuilds createArg, caches revision sheets
        /// and configures every panel. It ends by refreshing the preview and the selector. The
        /// order matters: createArg is replaced first, and each panel setter and OnPanelChanged
        /// read that new object.
        /// </summary>
        private void ShowDialog_OK()
        {
            panel.MsgText = "";
            lastFlushCount = base.FlushCount;
            panel.ButtonImage = dialog.GetButtonImage();
            SpotPartsCreateArg spread = GetSpotPartsCreateArg();
            createArg = spread;

            // Both connect arrays are sized from the new ConnectItemCount, so earlier chained
            // selections are dropped.
            selectedChainedItems = new ChainedItem[spread.ConnectItemCount];
            selectedRoutes = new FacilityEntity[spread.ConnectItemCount];

            // Machine-category parts take their scale from a stored parameter, with 2.0 when none
            // is stored.
            if (spread.PartsItem != null && spread.PartsItem.IsMachineCategory)
            {
                double scale = ValleLia.Application.Parameters.GetDouble("Cmd.Parts.SpotPartsCreate.PartsScale", 2.0);
                createArg.Scale = scale;
            }
            SpotPartsCommandArg arg = Arg;
            // For LP user parts, the chosen part's FullID is remembered under the command's
            // parameter key plus ".MakerPartsID".
            if ((arg.IsLpLuminousUserParts || arg.IsLpMachineUserParts) && createArg.PartsItem != null)
            {
                PartsItem partsItem = createArg.PartsItem;
                string parametersKey = Arg.ParametersKey;
                string text = ".MakerPartsID";
                ValleLia.Application.Parameters.set_String(parametersKey + text, partsItem.FullID);
            }
            // A part that needs a revision and whose sheet and revision are not cached yet gets
            // its parent sheet marked for caching. The part path with its revision,
            // "FullID\\RevisionID", is added to the temporary items, and the sheet is added to the
            // cache. The design symbol part below follows the same steps.
            if (createArg.PartsItem != null && createArg.PartsItem.IsNeedRevision())
            {
                PartsItem revisionItem = createArg.PartsItem;
                PartsItem parentSheet = createArg.PartsItem;
                if (!base.CachePartsSheets.ContainsSheet(parentSheet.SheetID, revisionItem.SheetRevisionID))
                {
                    createArg.PartsItem.ParentSheet.SetCacheData(true);
                    PartsItem revisionItem2 = createArg.PartsItem;
                    string pathSeparator = "\\";
                    base.AddPartsItemToTemporary(createArg.PartsItem.FullID + pathSeparator + revisionItem2.SheetRevisionID);
                    base.CachePartsSheets.Add(createArg.PartsItem.ParentSheet, true);
                }
            }
            PartsItem designSymbolPartsItem = createArg.DesignSymbolPartsItem;
            if (designSymbolPartsItem != null && designSymbolPartsItem.IsNeedRevision())
            {
                PartsItem designRevisionItem = createArg.DesignSymbolPartsItem;
                PartsItem parentSheet2 = createArg.DesignSymbolPartsItem;
                if (!base.CachePartsSheets.ContainsSheet(parentSheet2.SheetID, designRevisionItem.SheetRevisionID))
                {
                    createArg.DesignSymbolPartsItem.ParentSheet.SetCacheData(true);
                    PartsItem designRevisionItem2 = createArg.DesignSymbolPartsItem;
                    string designPathSeparator = "\\";
                    base.AddPartsItemToTemporary(createArg.DesignSymbolPartsItem.FullID + designPathSeparator + designRevisionItem2.SheetRevisionID);
                    base.CachePartsSheets.Add(createArg.DesignSymbolPartsItem.ParentSheet, true);
                }
            }
            // Light distribution data from the dialog, when present, is written to file for the
            // command.
            LightDistributionData lightDistributionData = createArg.LightDistributionData;
            if (lightDistributionData != null)
            {
                base.LpLightDistributionDatas.SetLightDistributionDataToFile(lightDistributionData);
            }
            // The panel message prefers the arg's own text. Otherwise it uses the part's named
            // property, with an empty string as the default.
            if (!string.IsNullOrEmpty(createArg.PanelMsgText))
            {
                panel.MsgText = createArg.PanelMsgText;
            }
            else
            {
                PartsItem partsItem = createArg.PartsItem;
                if (partsItem != null)
                {
                    panel.MsgText = partsItem.GetPropertyValue("名称", "");
                }
            }
            // The diffuser box part and offset are read only when the box is checked; otherwise
            // the previous values in the arg are left unchanged.
            createArg.DiffuserBoxChecked = dialog.GetDiffuserBoxChecked();
            if (createArg.DiffuserBoxChecked)
            {
                createArg.DiffuserBoxPartsItem = dialog.GetDiffuserBoxPartsItem();
                Point diffuserBoxOffset = dialog.GetDiffuserBoxOffset();
                createArg.DiffuserBoxOffset = diffuserBoxOffset;
            }
            // Ends the command with a message if the dialog gave no spot info or no part.
            SpotPartsCreateArg arg2 = createArg;
            if (arg2.SpotInfo == null)
            {
                ValleLia.Application.MessageBox.Show("配置情報の呼び出しに失敗しました。", "部材配置");
                base.CommandEnd();
                return;
            }
            if (arg2.PartsItem == null)
            {
                ValleLia.Application.MessageBox.Show("部材の呼び出しに失敗しました。", "部材配置");
                base.CommandEnd();
                return;
            }
            // DrawMark 0 to 3 chooses one of four diffuser mark parts from the cache. Any other
            // value leaves DiffuserMarkPartsItem unchanged.
            if (arg2.IsDiffuserMark)
            {
                int drawMark = arg2.DrawMark;
                switch (drawMark)
                {
                    case 0:
                        createArg.DiffuserMarkPartsItem = base.CachePartsSheets.GetPartsItem(PartsID.GetDiffuserBalloon1FolderPartsID());
                        break;
                    case 1:
                        createArg.DiffuserMarkPartsItem = base.CachePartsSheets.GetPartsItem(PartsID.GetDiffuserBalloon2FolderPartsID());
                        break;
                    case 2:
                        createArg.DiffuserMarkPartsItem = base.CachePartsSheets.GetPartsItem(PartsID.GetDiffuserSuction1FolderPartsID());
                        break;
                    case 3:
                        createArg.DiffuserMarkPartsItem = base.CachePartsSheets.GetPartsItem(PartsID.GetDiffuserSuction2FolderPartsID());
                        break;
                }
            }
            // Both flags start false. SetSymbolPanel may set either one and SetDesignSymbolPanel
            // the second, and SetDesignPanel then reads both.
            bool pdf = false;
            bool pdf2 = false;
            SetSymbolPanel(createArg, ref pdf, ref pdf2);
            SetDesignSymbolPanel(createArg, ref pdf2);
            // A dialog with a rotatable preview supplies the rotation to save. Otherwise the
            // stored rotation for this part ID is loaded straight into the arg's RotateMatrix
            // field by reference.
            if (dialog.HasRotatablePreview())
            {
                SaveRotateMatrix(createArg);
            }
            else
            {
                SpotPartsCreateArg spotPartsCreateArg = createArg;
                dialog.LoadRotateMatrix(spotPartsCreateArg.PartsItem.PartsID, ref spotPartsCreateArg.RotateMatrix);
            }
            SetAlignmentPanel(createArg);
            SetBaseFloorPanel(createArg);
            LoadLayerPanelInfo(createArg);
            SetHeightPanel(createArg);
            SetSingleDoublePanel(createArg);
            SetSymbolHiddenLinePanel(createArg);
            SetPartsCodePanel(createArg);
            SetSpeakerRangePanel(createArg);
            SetElBoardSubPanel(createArg);
            SetDiffuserPanel(createArg);
            SetDlgSymbolBaseFloorPanel(createArg);
            SetDesignPanel(createArg, pdf, pdf2);
            SetDesignSymbolAddMarkPanel(createArg);
            SetPartsConnectPanel(createArg);
            EmergencyLightingItemList emergencyLightingItemList = new EmergencyLightingItemList();
            // The emergency lighting list is replaced only when data is found for this placement;
            // otherwise the previous list stays.
            if (GetEmergencyLightingData(createArg, emergencyLightingItemList))
            {
                this.emergencyLightingItemList = emergencyLightingItemList;
            }
            // The panel refresh is forced once with null arguments, and then the selector is
            // chosen.
            OnPanelChanged(this, null);
            UpdateSelectItem();
            // The LP user-part flags are cleared so the next dialog result is not taken as a
            // user-part creation again.
            Arg.IsLpLuminousUserParts = false;
            Arg.IsLpMachineUserParts = false;
        }

        /// <summary>
        /// Handles an Abort close by starting another command based on the dialog's close action.
        /// MeasureInterrupt also sets retryShowDlg and starts the measure command, then, like any
        /// action not named in the outer switch, reaches the default branch. It returns false only
        /// for a user-part edit on a part that is not a user part, or a design symbol edit with no
        /// ID; every other path returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ShowDialog_GoTo()
        {
            if (dialog.DialogCloseAction == SpotPartsCreateDialog.DialogCloseActions.MeasureInterrupt)
            {
                retryShowDlg = true;
                ValleLia.Application.MainForm.OnCommand("Cmd.Drawing.Measure");
            }
            SpotPartsCreateDialog closingDialog = dialog;
            switch (closingDialog.DialogCloseAction)
            {
                case SpotPartsCreateDialog.DialogCloseActions.ConvertStemToUserParts:
                    {
                        string stemFileName = closingDialog.StemFileName;
                        // Commands are a name followed by "|"-separated arguments, here the stem
                        // file name.
                        string[] array = new string[3]
                        {
                            "Cmd.Facility.ConvertStemToUserParts.SpotPartsCreate",
                            "|",
                            stemFileName
                        };
                        ValleLia.Application.MainForm.OnCommand(string.Concat(array));
                    }
                    break;
                case SpotPartsCreateDialog.DialogCloseActions.RebroFamilyToUserParts:
                    {
                        cmdRedirect = true;
                        string text = "Cmd.Parts.RevitFamilyImport";
                        string[] selectedOpenRebroLinkFamilyFromRevitFileNames = closingDialog.SelectedOpenRebroLinkFamilyFromRevitFileNames;
                        // Every selected file name is appended after a "|". For example, files a
                        // and b give "Cmd.Parts.RevitFamilyImport|a|b".
                        for (int i = 0; i < selectedOpenRebroLinkFamilyFromRevitFileNames.Length; i++)
                        {
                            string str = selectedOpenRebroLinkFamilyFromRevitFileNames[i];
                            text += "|" + str;
                        }
                        ValleLia.Application.MainForm.OnCommand(text);
                    }
                    break;
                default:
                    {
                        // The default branch always replaces createArg with a new arg filled by
                        // the dialog, and sets cmdRedirect before looking at the sub-action.
                        string treeFolderFullPath = closingDialog.GetTreeFolderFullPath();
                        cmdRedirect = true;
                        SpotPartsCreateArg spotPartsCreateArg = new SpotPartsCreateArg();
                        createArg = spotPartsCreateArg;
                        dialog.GetSpotPartsCreateArg(spotPartsCreateArg);
                        SpotPartsCreateDialog spotPartsCreateDialog = dialog;
                        var action = spotPartsCreateDialog.DialogCloseAction;
                        string[] editCommandParts;
                        switch (action)
                        {
                            case SpotPartsCreateDialog.DialogCloseActions.UserPartsAdd:
                                {
                                    string[] arrayAdd = new string[3]
                                    {
                                        "Cmd.Parts.UserPartsCreate.UserPartsAdd",
                                        "|",
                                        treeFolderFullPath
                                    };
                                    ValleLia.Application.MainForm.OnCommand(string.Concat(arrayAdd));
                                    break;
                                }
                            case SpotPartsCreateDialog.DialogCloseActions.UserPartsEdit:
                                {
                                    PartsItem partsItem = spotPartsCreateDialog.GetPartsItem();
                                    // Editing is only started for a part that exists and is a user
                                    // part; otherwise the method returns false with no command
                                    // started.
                                    if (partsItem != null && partsItem.IsUserParts())
                                    {
                                        editCommandParts = new string[5]
                                        {
                                            "Cmd.Parts.UserPartsCreate.UserPartsEdit",
                                            "|",
                                            treeFolderFullPath,
                                            "|",
                                            partsItem.FullID
                                        };
                                        ValleLia.Application.MainForm.OnCommand(string.Concat(editCommandParts));
                                        break;
                                    }
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            case SpotPartsCreateDialog.DialogCloseActions.DesignSymbolAddNew:
                                {
                                    string addCommand = "Cmd.Parts.DesignSymbolCreate.DesignSymbolAdd";
                                    string[] addCommandParts = new string[3]
                                    {
                                        addCommand,
                                        "|",
                                        treeFolderFullPath
                                    };
                                    ValleLia.Application.MainForm.OnCommand(string.Concat(addCommandParts));
                                    break;
                                }
                            case SpotPartsCreateDialog.DialogCloseActions.DesignSymbolAddCopy:
                                {
                                    SpotPartsCreateDialog.DesignSymbolCopyAddArgClass designSymbolCopyAddArg = spotPartsCreateDialog.DesignSymbolCopyAddArg;
                                    // The copy arguments are taken and then cleared on the dialog,
                                    // so they are used for only one command.
                                    spotPartsCreateDialog.DesignSymbolCopyAddArg = null;
                                    // SrcDlgType is cast to PartsSheetFileTypes so that the enum
                                    // member's name is passed as the last argument.
                                    string srcDialogType = ((PartsSheetFileTypes)designSymbolCopyAddArg.SrcDlgType).ToString();
                                    PartsID srcPartsID = designSymbolCopyAddArg.SrcPartsID;
                                    string dstTreePath = designSymbolCopyAddArg.DstTreePath;
                                    string addCopyCommand = "Cmd.Parts.DesignSymbolCreate.DesignSymbolAdd";
                                    string[] addCopyCommandParts = new string[7]
                                    {
                                        addCopyCommand,
                                        "|",
                                        dstTreePath,
                                        "|",
                                        srcPartsID.FullID,
                                        "|",
                                        srcDialogType
                                    };
                                    ValleLia.Application.MainForm.OnCommand(string.Concat(addCopyCommandParts));
                                    break;
                                }
                            case SpotPartsCreateDialog.DialogCloseActions.DesignSymbolEdit:
                                // Both a null ID and an empty ID skip the edit command and return
                                // false.
                                if (!(createArg.DesignSymbolItemID == null) && !createArg.DesignSymbolItemID.IsEmpty())
                                {
                                    PartsID designSymbolItemID = createArg.DesignSymbolItemID;
                                    string separator = "|";
                                    string editSymbolCommand = "Cmd.Parts.DesignSymbolCreate.DesignSymbolEdit";
                                    string[] editSymbolCommandParts = new string[5]
                                    {
                                        editSymbolCommand,
                                        "|",
                                        treeFolderFullPath,
                                        separator,
                                        designSymbolItemID.FullID
                                    };
                                    ValleLia.Application.MainForm.OnCommand(string.Concat(editSymbolCommandParts));
                                    break;
                                }
                                GC.KeepAlive(this);
                                return false;
                        }
                        break;
                    }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Builds a fresh placement arg from the dialog's getters. RotateMatrix comes from the
        /// command's Arg and ViewMatrix is always the identity. The dialog's own
        /// GetSpotPartsCreateArg runs last, so any field it sets replaces the value assigned above.
        /// </summary>
        private SpotPartsCreateArg GetSpotPartsCreateArg()
        {
            SpotPartsCreateArg obj = new SpotPartsCreateArg();
            obj.ID = base.ID;
            obj.PartsItem = dialog.GetPartsItem();
            obj.SpotInfo = dialog.GetPartsSpotInfo();
            obj.Parameter = dialog.GetSpotPartsParameters();
            obj.ChainedItems = dialog.GetChainedItems();
            obj.Properties = dialog.GetProperties();
            obj.PartsCode = dialog.GetPartsCode();
            obj.PartsSubCode = dialog.GetPartsSubCode();
            obj.IsChangeSize = dialog.IsChangeSize();
            obj.SingleType = dialog.GetSingleType();
            obj.NonAggregate = dialog.GetNonAggregate();
            Matrix defaultMatrix = dialog.GetDefaultMatrix();
            obj.DefaultMatrix = defaultMatrix;
            obj.RotateMatrix = Arg.RotateMatrix;
            var viewMatrix = Matrix.Identity;
            obj.ViewMatrix = viewMatrix;
            obj.IsParametric = dialog.IsParametric();
            obj.IsPartsRotate = dialog.IsPartsRotate();
            obj.IsConnectMode = dialog.IsConnectMode();
            obj.ConnectItemCount = dialog.GetConnectItemCount();
            obj.ConnectAlignmentIndex = dialog.GetConnectAlignmentIndex();
            obj.IsReverseLeftSide = dialog.IsReverseLeftSide();
            obj.UserPartsLayerName = dialog.GetLayerName();
            obj.Ifc4EntityClass = dialog.GetIfc4EntityClass();
            dialog.GetSpotPartsCreateArg(obj);
            GC.KeepAlive(this);
            return obj;
        }
    }
}
