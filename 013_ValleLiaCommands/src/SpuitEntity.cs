/*
 * Implements an eyedropper-style pick step for a command: as the pointer moves over a drawing
 * panel, it finds one entity under the pointer, highlights it, and on mouse release passes it back
 * to the owning command. MouseMove records the active panel and pointer, and
 * ChangedActiveMousePoint either keeps the current hit while it stays under the pointer or runs
 * SearchEntity again. The private search fields hold that hit and are shared by the search,
 * cycling, drawing, status bar and tooltip code. The "Next" and "Prev" operations build a
 * candidate list on first use and step through it, so overlapping entities can be reached. The
 * command decides which entities qualify through OnSelectingEntity and receives the pick through
 * OnSelectedEntity.
 */
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PointF = ValleLia.Math.PointF;
using Zone = ValleLia.Entities.General.Zone;

namespace ValleLia.Commands
{
    /// <summary>
    /// Public fields configure the pick. The private search fields keep the hit between pointer
    /// events, and the base-class overrides at the end drive everything.
    /// </summary>
    public class SpuitEntity : SelectItem
    {
        /// <summary>
        /// Selects what GetTooltipText shows for the current hit. None yields an empty string,
        /// which makes UpdateToolTip hide the tooltip.
        /// </summary>
        public enum TooltipTextTypes : int
        {
            None = 0,
            BoardName = 1,
            CircuitNumber = 2,
            // Names the electric commands use: the board pick shows the board name, the circuit pick the circuit number.
            ZeroColor = BoardName,
            Display1SegmentOrRectZoom = CircuitNumber,
        }

        /// <summary>
        /// Returned by GetSelectDrawingMode. Model searches only inside the viewport under the
        /// pointer; any other value searches the layout's paper entities.
        /// </summary>
        public DrawingMode DrawingMode;
        public string Type;
        public string Key;
        public string OperationMessage;
        /// <summary>
        /// A null or empty value falls back to the "Dropper" cursor in SetCursor.
        /// </summary>
        public string CursorName;
        /// <summary>
        /// None, or any value without a case in GetTooltipText, leaves the tooltip hidden.
        /// </summary>
        public TooltipTextTypes TooltipTextType;
        public int StartedRibbonSelectedIndex;

        /// <summary>
        /// Returns false when the entity has no base floor, leaving both ref values untouched.
        /// Otherwise it sets baseFloorName and returns true even when no height source is found;
        /// entityHeight then stays 0. Sources are tried in order: a route facility's "Height[0.5]"
        /// parameter or its RelativeHeight, a CommonEntity's HeightFromBaseFloor, the "Height"
        /// parameter, and finally the BasePoint Z.
        /// </summary>
        public bool GetBaseFloorNameAndEntityHeight(ValleLia.Databases.DbEntity entity, ref string baseFloorName, ref double entityHeight)
        {
            string aValue;
            aValue = null;
            if (!entity.EnabledBaseFloor)
            {
                return false;
            }
            baseFloorName = entity.BaseFloor;

            string heightValue;
            ValleLia.Entities.CommonEntity entItem;

            // Default kept when none of the sources below yields a value.
            entityHeight = 0d;


            var entFacility = entity as ValleLia.Entities.Facility.FacilityEntity;
            if (entFacility != null && entFacility.IsRoute())
            {
                heightValue = "";
                if (entFacility.GetParameter("Height[0.5]", ref heightValue))
                {
                    entityHeight = ValleLia.Math.Calc.Round(ValleLia.Math.StringConvert.ToDouble(heightValue));
                }
                else
                {
                    // if entity not refresh, (for example device in inside line)
                    entityHeight = ValleLia.Math.Calc.Round(entFacility.RelativeHeight);
                }
            }
            else
            {
                entItem = entity as ValleLia.Entities.CommonEntity;

                if ((entItem != null))
                {
                    // Taken as it is, without the rounding applied to the other sources.
                    entityHeight = entItem.HeightFromBaseFloor;
                }
                else
                {
                    aValue = "";
                    if (entity.GetParameter("Height", ref aValue))
                    {

                        entityHeight = ValleLia.Math.Calc.Round(ValleLia.Math.StringConvert.ToDouble(aValue));
                    }
                    else
                    {
                        // Last resort: the parsed base point is rounded, and its Z is turned into
                        // a height relative to the base floor through the document's floor height
                        // setting.
                        if ((entity.GetParameter("BasePoint", ref aValue)))
                        {
                            ValleLia.Math.Point aPoint = ValleLia.Math.Point.Empty;
                            if (ValleLia.Math.Point.TryParse(aValue, ref aPoint))
                            {
                                aPoint.Round();

                                string baseFloor;
                                baseFloor = baseFloorName;
                                double height;
                                height = aPoint.Z;
                                entityHeight = ((ValleLia.Tools.Document)this.Command.Document).FloorHeightSetting.GetReviceHeightFromFloor(height, baseFloor);

                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reports whether Alt is held. The search loops read the same key state directly and pass
        /// it to IsSearchEntity.
        /// </summary>
        bool IsNotUseLayerBySearch()
        {
            return Application.ModifierKeys.Alt;
        }

        #region エンティティ検索 --------------------------------

        /// <summary>
        /// Panel and client pointer last seen by MouseMove. MouseLeave clears the panel, which
        /// stops searching, highlighting and tooltip updates.
        /// </summary>
        DrawingPanel activeDrawingPanel;
        System.Drawing.Point activeMousePoint;

        /// <summary>
        /// Describe the current hit: the mode and layout it was found in, the viewport for model
        /// searches (null for paper), the pick rectangle, and the entity ID, where 0 means no hit.
        /// </summary>
        DrawingMode searchDrawingMode;
        bool searchIsCancelMode;
        PointF searchPoint;
        RectangleF searchRange;
        ValleLia.Drawing.Layout searchLayout;
        ValleLia.Drawing.Viewport searchViewport;
        UInt32 searchDrawEntityID;
        /// <summary>
        /// Candidates for Next/Prev, built lazily on first use and null until then. The position
        /// indexes the entry now held in searchDrawEntityID.
        /// </summary>
        List<UInt32> searchDrawEntityIDList;
        Int32 searchDrawEntityIDListPosition;

        /// <summary>
        /// Dropping the hit makes OperationStatus disable Next/Prev and makes DrawSearchEntity draw
        /// nothing. Mode, range and list position are left as they are and are rewritten by the
        /// next search.
        /// </summary>
        void ResetSearch()
        {
            this.searchLayout = null;
            this.searchViewport = null;
            this.searchDrawEntityID = 0;
            this.searchDrawEntityIDList = null;
        }

        /// <summary>
        /// True while the current hit still lies under the pointer, in the view or layout it was
        /// found in.
        /// </summary>
        bool IsEnableSearchEntity()
        {
            return IsEnableSearchDrawEntityID(this.searchDrawEntityID);
        }

        /// <summary>
        /// True while every entity of the cycling list still lies under the pointer.
        /// </summary>
        bool IsEnableSearchEntityList()
        {
            // Any candidate no longer under the pointer ends cycling, so the caller starts a fresh
            // search.
            foreach (UInt32 id in this.searchDrawEntityIDList)
            {
                if (!IsEnableSearchDrawEntityID(id))
                {
                    return false;
                }
            }
            // An empty list also counts as invalid.
            return this.searchDrawEntityIDList.Count > 0;
        }

        /// <summary>
        /// Rebuilds the pick rectangle at the current pointer, using the viewport variant when the
        /// hit came from a model search, and looks the ID up in the same draw list. No panel, no
        /// layout, ID 0 or an entity missing from the list all give false.
        /// </summary>
        bool IsEnableSearchDrawEntityID(UInt32 id)
        {
            if (this.activeDrawingPanel == null || this.searchLayout == null || id == 0)
            {
                return false;
            }
            RectangleF range;
            ValleLia.Drawing.DrawEntities drawEntities;
            if (this.searchViewport != null)
            {
                range = GetSearchRange(this.activeDrawingPanel, this.activeMousePoint, this.searchViewport);
                drawEntities = this.searchViewport.DrawEntities;
            }
            else
            {
                range = GetSearchRange(this.activeDrawingPanel, this.activeMousePoint);
                drawEntities = this.searchLayout.DrawEntities;
            }
            var drawEntity = drawEntities[id];
            return drawEntity != null && drawEntity.Intersects(range, this.activeDrawingPanel.Scale);
        }

        /// <summary>
        /// Finds the first qualifying entity at the current pointer. When there is no panel, no
        /// layout, no viewport in Model mode, or no match, the whole search state is reset, so
        /// searchDrawEntityID ends as 0.
        /// </summary>
        void SearchEntity()
        {
            searchDrawingMode = GetSelectDrawingMode();

            // Any old candidate list belongs to the previous pointer position, so Next/Prev must
            // rebuild it.
            this.searchDrawEntityIDList = null;

            if (this.activeDrawingPanel != null)
            {
                searchPoint = this.activeDrawingPanel.PointToPaper(this.activeMousePoint);

                searchLayout = Database.Layouts[this.activeDrawingPanel.LayoutID];

                if (searchLayout != null)
                {
                    if (searchDrawingMode == DrawingMode.Model)
                    {
                        searchViewport = searchLayout.FindViewport(searchPoint);

                        if (searchViewport != null)
                        {
                            searchRange = GetSearchRange(this.activeDrawingPanel, this.activeMousePoint, searchViewport);

                            SearchDrawEntityID(searchViewport.DrawEntities, searchRange);

                            if (searchDrawEntityID != 0)
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        searchViewport = null;

                        searchRange = GetSearchRange(this.activeDrawingPanel, this.activeMousePoint);

                        SearchDrawEntityID(searchLayout.DrawEntities, searchRange);

                        if (searchDrawEntityID != 0)
                        {
                            return;
                        }
                    }
                }
            }

            ResetSearch();
        }

        /// <summary>
        /// Steps forward through the candidates. The list is built on first use with the current
        /// hit at index 0, so the first Next lands on index 1. For [A, B, C], positions go 0→1→2→0,
        /// and a one-entry list stays on 0.
        /// </summary>
        void NextSearchEntity()
        {
            if (this.activeDrawingPanel != null)
            {
                if (this.searchDrawEntityIDList == null)
                {
                    // A model hit is only ever kept together with its viewport, and NextTempItem
                    // calls this only while a hit exists, so searchViewport is set here.
                    if (searchDrawingMode == DrawingMode.Model)
                    {
                        SearchDrawEntityIDList(searchViewport.DrawEntities, searchRange);
                    }
                    else
                    {
                        SearchDrawEntityIDList(searchLayout.DrawEntities, searchRange);
                    }

                    if (this.searchDrawEntityIDList == null)
                    {
                        ResetSearch();
                        return;
                    }
                    else if (this.searchDrawEntityIDList.Count <= 0)
                    {
                        ResetSearch();
                        return;
                    }
                    this.searchDrawEntityIDListPosition = 0;
                }

                this.searchDrawEntityIDListPosition++;

                if (this.searchDrawEntityIDListPosition >= this.searchDrawEntityIDList.Count)
                {
                    this.searchDrawEntityIDListPosition = 0;
                }

                this.searchDrawEntityID = this.searchDrawEntityIDList[this.searchDrawEntityIDListPosition];
            }
        }

        /// <summary>
        /// Mirror of NextSearchEntity. From index 0 the first Prev wraps to the last candidate, so
        /// for [A, B, C] positions go 0→2→1→0.
        /// </summary>
        void PrevSearchEntity()
        {
            if (this.activeDrawingPanel != null)
            {
                if (this.searchDrawEntityIDList == null)
                {
                    if (searchDrawingMode == DrawingMode.Model)
                    {
                        SearchDrawEntityIDList(searchViewport.DrawEntities, searchRange);
                    }
                    else
                    {
                        SearchDrawEntityIDList(searchLayout.DrawEntities, searchRange);
                    }

                    if (this.searchDrawEntityIDList == null)
                    {
                        ResetSearch();
                        return;
                    }
                    else if (this.searchDrawEntityIDList.Count <= 0)
                    {
                        ResetSearch();
                        return;
                    }
                    this.searchDrawEntityIDListPosition = 0;
                }

                this.searchDrawEntityIDListPosition--;

                if (this.searchDrawEntityIDListPosition < 0)
                {
                    this.searchDrawEntityIDListPosition = this.searchDrawEntityIDList.Count - 1;
                }

                this.searchDrawEntityID = this.searchDrawEntityIDList[this.searchDrawEntityIDListPosition];
            }
        }

        /// <summary>
        /// Walks the draw list from Tail back through Prev and stops at the first entity that
        /// passes all checks. It must pass IsSearchEntity with the Alt state, intersect the range
        /// at the panel scale, be a DbEntity and be accepted by the command. The found ID, or 0, is
        /// stored in searchDrawEntityID.
        /// </summary>
        void SearchDrawEntityID(ValleLia.Drawing.DrawEntities drawEntities, RectangleF range)
        {
            UInt32 entityID = 0;

            searchDrawEntityID = 0;

            var drawEntity = drawEntities.Tail;

            if (drawEntity != null)
            {
                for (; ; )
                {
                    bool b = Application.ModifierKeys.Alt;
                    if (drawEntity.IsSearchEntity(range, this.activeDrawingPanel.Scale, b))
                    {
                        if (drawEntity.Intersects(range, this.activeDrawingPanel.Scale))
                        {
                            var dbEntity = drawEntity.Entity as ValleLia.Databases.DbEntity;
                            if (dbEntity != null)
                            {
                                if (OnSelectingEntity(dbEntity))
                                {
                                    entityID = dbEntity.ID;
                                    break;
                                }
                            }
                        }
                    }

                    drawEntity = drawEntity.Prev;
                    if (drawEntity == null)
                    {
                        break;
                    }
                }

            }

            searchDrawEntityID = entityID;
        }

        /// <summary>
        /// Collects candidates in the same tail-to-head order and with the same filters as
        /// SearchDrawEntityID. The current hit seeds the list, so it sits at index 0 and the
        /// Contains check keeps it from being added twice.
        /// </summary>
        void SearchDrawEntityIDList(ValleLia.Drawing.DrawEntities drawEntities, RectangleF range)
        {
            this.searchDrawEntityIDList = new List<UInt32>();

            if (this.searchDrawEntityID != 0)
            {
                this.searchDrawEntityIDList.Add(this.searchDrawEntityID);
            }

            DrawingMode searchMode = GetSelectDrawingMode();

            var drawEntity = drawEntities.Tail;

            if (drawEntity != null)
            {
                for (; ; )
                {
                    if (!this.searchDrawEntityIDList.Contains(drawEntity.ID))
                    {
                        bool b = Application.ModifierKeys.Alt;
                        if (drawEntity.IsSearchEntity(range, this.activeDrawingPanel.Scale, b))
                        {
                            if (drawEntity.Intersects(range, this.activeDrawingPanel.Scale))
                            {
                                var dbEntity = drawEntity.Entity as ValleLia.Databases.DbEntity;
                                if (dbEntity != null)
                                {
                                    if (OnSelectingEntity(dbEntity))
                                    {
                                        this.searchDrawEntityIDList.Add(dbEntity.ID);
                                    }
                                }
                            }
                        }
                    }

                    // Checked after each step, so the walk stops as soon as the 100th ID is in the
                    // list.
                    if (this.searchDrawEntityIDList.Count >= 100)
                    {
                        break;
                    }

                    drawEntity = drawEntity.Prev;
                    if (drawEntity == null)
                    {
                        break;
                    }
                }
            }
        }

        #endregion --------------------------------

        /// <summary>
        /// Runs on mouse release and hands the highlighted entity to the command; with no hit, the
        /// command is not called. The reset afterwards makes the next move start a fresh search.
        /// </summary>
        void Select()
        {
            if (this.searchDrawEntityID != 0)
            {
                var entity = Database.FindEntity(this.searchDrawEntityID);

                OnSelectedEntity(entity);
            }

            ResetSearch();

            UpdateStatusBarPoint();
            UpdateToolTip();
        }

        /// <summary>
        /// A kept hit survives pointer moves while it stays under the pointer, so a choice made
        /// with Next/Prev is not lost on small movements. Once it, or any listed candidate, leaves
        /// the pick rectangle, a fresh search replaces it. With drag true the search is skipped;
        /// MouseMove always passes false.
        /// </summary>
        void ChangedActiveMousePoint(bool drag)
        {
            if (!drag)
            {
                if (this.searchDrawEntityID != 0)
                {
                    if (searchDrawEntityIDList == null)
                    {
                        if (!IsEnableSearchEntity())
                        {
                            SearchEntity();
                        }
                    }
                    else
                    {
                        if (!IsEnableSearchEntityList())
                        {
                            SearchEntity();
                        }
                    }
                }
                else
                {
                    SearchEntity();
                }
            }

            // The rubber redraw lets DrawSearchEntity move the highlight to the current hit.
            if (this.activeDrawingPanel != null)
            {
                this.activeDrawingPanel.SetRedrawRubber();
            }

            UpdateStatusBarPoint();
            UpdateToolTip();
        }

        /// <summary>
        /// Bound to the "Next" operation. Does nothing until a hit exists, matching
        /// OperationStatus, and redraws so the highlight moves to the new candidate.
        /// </summary>
        void NextTempItem()
        {
            if (this.searchDrawEntityID != 0)
            {
                NextSearchEntity();

                if (this.activeDrawingPanel != null)
                {
                    this.activeDrawingPanel.SetRedrawRubber();
                }

                UpdateStatusBarPoint();
                UpdateToolTip();
            }
        }

        /// <summary>
        /// Backward counterpart of NextTempItem, bound to the "Prev" operation.
        /// </summary>
        void PrevTempItem()
        {
            if (this.searchDrawEntityID != 0)
            {
                PrevSearchEntity();

                if (this.activeDrawingPanel != null)
                {
                    this.activeDrawingPanel.SetRedrawRubber();
                }

                UpdateStatusBarPoint();
                UpdateToolTip();
            }
        }

        /// <summary>
        /// In Model mode the pointer goes to paper coordinates, then to model coordinates of the
        /// viewport under it. Off any viewport, with no layout, or with no active panel, the
        /// parameterless overload is used. Paper mode shows the paper coordinate.
        /// </summary>
        void UpdateStatusBarPoint()
        {
            if(this.activeDrawingPanel != null)
            {
                if (GetSelectDrawingMode() == DrawingMode.Model)
                {
                    var layout = Database.Layouts[this.activeDrawingPanel.LayoutID];

                    if (layout != null)
                    {
                        System.Drawing.PointF aPPoint = this.activeDrawingPanel.PointToPaper(this.activeMousePoint);

                        var viewport = layout.FindViewport(aPPoint);
                        if (viewport != null)
                        {
                            ValleLia.Math.Point aMPoint = viewport.PointToModel((ValleLia.Math.Point)aPPoint);
                            SetStatusBarPointText(DrawingMode.Model, viewport, aMPoint);
                        }
                        else
                        {
                            SetStatusBarPointText();
                        }
                    }
                    else
                    {
                        SetStatusBarPointText();
                    }
                }
                else
                {
                    ValleLia.Math.Point aPPoint = (ValleLia.Math.Point)this.activeDrawingPanel.PointToPaper(this.activeMousePoint);

                    SetStatusBarPointText(DrawingMode.Paper, null, aPPoint);
                }
            }
            else
            {
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// Needs the active panel to show or hide anything, which is why MouseLeave calls it before
        /// clearing the panel.
        /// </summary>
        void UpdateToolTip()
        {
            if(this.activeDrawingPanel != null)
            {
                string text = GetTooltipText();

                if (string.IsNullOrEmpty(text))
                {
                    this.activeDrawingPanel.HideToolTip();
                }
                else
                {
                    this.activeDrawingPanel.ShowToolTip(text);
                }
            }
        }

        /// <summary>
        /// Board-name mode shows the zone name of a board-territory zone or the board name of an
        /// electric board block. Any other entity, or None, yields an empty string.
        /// </summary>
        string GetTooltipText()
        {
            string result = string.Empty;

            ValleLia.Databases.DbEntity dbEntity;
            FacilityEntity facilityEntity;
            Zone zone;

            switch (this.TooltipTextType)
            {
                case TooltipTextTypes.BoardName:
                    UInt32 entID = this.searchDrawEntityID;
                    dbEntity = Database.FindEntity(entID);

                    zone = dbEntity as Zone;                    // ゾーン線の場合
                    if ((zone != null) && (zone.IsBoardTerritory)) return zone.ZoneName;

                    facilityEntity = dbEntity as ValleLia.Entities.Facility.FacilityEntity; // 盤ブロックの場合
                    if ((facilityEntity != null) && (facilityEntity.IsElBoard())) return facilityEntity.ElBoardName;

                    break;
                case TooltipTextTypes.CircuitNumber:

                    return GetTooltipTextOfCircuitNumber();

            }
            return result;
        }

        /// <summary>
        /// Reads board and circuit data from an electric wire or from a circuit-number facility
        /// block. Board "P1", circuit "3" and subscripts "", "a", "b" give "P1", a line break, "3",
        /// then "[a" and " b", then "]", so the result is "P1" and "3[a b]" on two lines.
        /// </summary>
        string GetTooltipTextOfCircuitNumber()
        {
            string result = string.Empty;

            string boardName, circuitNumberName, cnSubScript, cnSubScript2, cnSubScript3;

            uint entID = this.searchDrawEntityID;
            var dbEntity = Database.FindEntity(entID);

            boardName = null;
            circuitNumberName = null;
            cnSubScript = null;
            cnSubScript2 = null;
            cnSubScript3 = null;

            // 回路番号線の場合
            var ew = dbEntity as ValleLia.Entities.Facility.ElectricWire;
            if ((ew != null))
            {
                boardName = ew.BoardName;
                circuitNumberName = ew.CircuitNumberName;
                cnSubScript = ew.CircuitNumberSubScript;
                cnSubScript2 = ew.CircuitNumberSubScript2;
                cnSubScript3 = ew.CircuitNumberSubScript3;
            }


            // 回路番号ブロックの場合
            var facilityEntity = dbEntity as ValleLia.Entities.Facility.FacilityEntity;
            if ((facilityEntity != null) && (facilityEntity.IsCircuitNumberEntity()))
            {
                boardName = facilityEntity.ElParentBoardName;
                circuitNumberName = facilityEntity.ElCircuitNumberName;
                cnSubScript = facilityEntity.ElCircuitNumberSubScript;
                cnSubScript2 = facilityEntity.ElCircuitNumberSubScript2;
                cnSubScript3 = facilityEntity.ElCircuitNumberSubScript3;
            }

            result = "";

            if (!string.IsNullOrEmpty(boardName))
            {
                result += boardName;
            }    

            // Subscripts are only written after a circuit number. A board name alone is returned
            // without a line break.
            if (!string.IsNullOrEmpty(circuitNumberName))
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += "\r\n";
                }
                result += circuitNumberName;


                // Counts subscripts written so far: the first one opens the bracket, later ones
                // are joined with a space, and a nonzero count closes it.
                var qualifier = 0;

                if (!string.IsNullOrEmpty((cnSubScript)))
                {
                    result += ("[" + cnSubScript);
                    qualifier = 1;
                }

                if (!string.IsNullOrEmpty((cnSubScript2)))
                {
                    if (qualifier > 0)
                    {
                        result += (" " + cnSubScript2);
                    }
                    else
                    {
                        result += ("[" + cnSubScript2);
                    }
                    qualifier++;
                }


                if (!string.IsNullOrEmpty((cnSubScript3)))
                {
                    if (qualifier > 0)
                    {
                        result += (" " + cnSubScript3);
                    }
                    else
                    {
                        result += ("[" + cnSubScript3);
                    }
                    qualifier++;
                }

                if (qualifier > 0) result += ("]");


            }

            return result;
        }

        /// <summary>
        /// Highlights the hit only on the panel it was found in, and only while that panel still
        /// shows the same layout. Model hits are drawn through DrawSearchModel, paper hits through
        /// DrawSearchPaper.
        /// </summary>
        void DrawSearchEntity(DrawingPanel drawingPanel, ValleLia.Drawing.DrawingResource drawingResource)
        {
            if ((this.searchDrawEntityID != 0) && (this.activeDrawingPanel == drawingPanel))
            {
                if (searchLayout.ID != drawingPanel.LayoutID)
                {
                    return;
                }

                // The graphics state is saved and restored around the highlight so its changes do
                // not carry into later rubber drawing; UpdateClipBounds then refreshes the
                // resource's clip bounds.
                var s = drawingResource.Graphics.Save();

                if (this.searchViewport != null)
                {
                    this.searchLayout.DrawSearchModel(drawingResource, 0, this.searchDrawEntityID);
                }
                else
                {
                    this.searchLayout.DrawSearchPaper(drawingResource, false, this.searchDrawEntityID);
                }

                drawingResource.Graphics.Restore(s);

                drawingResource.UpdateClipBounds();
            }
        }

        /// <summary>
        /// Lets the command accept or reject each candidate during searches; with no command,
        /// nothing can be picked. The height-pick name routes to the height-specific callbacks, as
        /// OnSelectedEntity does.
        /// </summary>
        bool OnSelectingEntity(ValleLia.Databases.DbEntity entity)
        {
            if (this.Command == null) return false;
            if (Name == "Spuit.Entity.Command.Height")
            {
                return this.Command.SpuitingEntityHeight(entity);
            }
            return this.Command.SpuitingEntity(entity);
        }

        /// <summary>
        /// Reports the final pick using the same name test as OnSelectingEntity; with no command,
        /// the pick is dropped.
        /// </summary>
        void OnSelectedEntity(ValleLia.Databases.DbEntity entity)
        {
            if (this.Command != null)
            {
                if (Name == "Spuit.Entity.Command.Height")
                {
                    this.Command.SpuitedEntityHeight(entity);
                }
                else
                {
                    this.Command.SpuitedEntity(entity);
                }
            }
        }

        #region オペレーションイベント

        /// <summary>
        /// The mode is fixed by the DrawingMode field, so switching is refused.
        /// </summary>
        internal override bool IsEnableDrawingModeChange()
        {
            return false;
        }

        internal override DrawingMode GetSelectDrawingMode()
        {
            return this.DrawingMode;
        }

        internal override string GetOperationMessage()
        {
            return this.OperationMessage;
        }
        /// <summary>
        /// Start and Activated both show the select-entity panel, so it is shown again whenever the
        /// step becomes active.
        /// </summary>
        internal override void Start()
        {
            ((ValleLia.Drawing.Document)this.Command.Document).ShowSelectEntityPanel();
        }

        /// <summary>
        /// Only requests a redraw of the active panel; the search state is kept.
        /// </summary>
        internal override void End()
        {
            if (this.activeDrawingPanel != null)
            {
                this.activeDrawingPanel.SetRedrawRubber();
            }
        }

        internal override void Activated()
        {
            ((ValleLia.Drawing.Document)this.Command.Document).ShowSelectEntityPanel();
        }

        internal override void ModeChanged()
        {

        }

        internal override void MouseDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {

        }

        internal override void MouseDrag(DrawingPanel drawingPanel, System.Drawing.Point point)
        {

        }

        /// <summary>
        /// MouseDown and MouseDrag do nothing, so the pick is the hit kept by the last MouseMove at
        /// the moment of release.
        /// </summary>
        internal override void MouseUp(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            Select();
        }

        /// <summary>
        /// On a switch to another panel, the old panel is redrawn to drop its highlight and the
        /// search is reset, since the hit belongs to the old panel's layout.
        /// </summary>
        internal override void MouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (this.activeDrawingPanel != drawingPanel)
            {
                if (this.activeDrawingPanel != null)
                {
                    this.activeDrawingPanel.SetRedrawRubber();
                }

                ResetSearch();
            }

            this.activeDrawingPanel = drawingPanel;
            this.activeMousePoint = point;


            ChangedActiveMousePoint(false);
        }

        /// <summary>
        /// Order matters: the status bar and tooltip are refreshed while the panel is still set, so
        /// UpdateToolTip can hide the tooltip, and the panel is cleared last.
        /// </summary>
        internal override void MouseLeave(DrawingPanel drawingPanel)
        {
            if (this.activeDrawingPanel != null)
            {
                this.activeDrawingPanel.SetRedrawRubber();
            }

            ResetSearch();

            UpdateStatusBarPoint();
            UpdateToolTip();
            this.activeDrawingPanel = null;
        }

        internal override void MouseDragingRightDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {

        }

        internal override void KeyDown(DrawingPanel drawingPanel, System.Windows.Forms.KeyEventArgs e)
        {

        }

        /// <summary>
        /// In Model mode the pick cursor, CursorName or "Dropper" when empty, shows only over a
        /// viewport, and "No" shows elsewhere, matching where SearchEntity can find anything. Paper
        /// mode always shows the pick cursor.
        /// </summary>
        internal override void SetCursor(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (GetSelectDrawingMode() == DrawingMode.Model)
            {
                ValleLia.Drawing.Layout aLayout = Database.Layouts[drawingPanel.LayoutID];

                if (aLayout != null)
                {
                    PointF aPaperPoint = drawingPanel.PointToPaper(point);
                    if (aLayout.FindViewport(aPaperPoint) != null)
                    {
                        if (string.IsNullOrEmpty(this.CursorName))
                        {
                            string key; key = "Dropper";
                            drawingPanel.Cursor = Application.Cursors[key];
                        }
                        else
                        {
                            string name; name = this.CursorName;
                            drawingPanel.Cursor = Application.Cursors[name];
                        }
                    }
                    else
                    {
                        string key; key = "No";
                        drawingPanel.Cursor = Application.Cursors[key];
                    }
                }
                else
                {
                    string key; key = "No";
                    drawingPanel.Cursor = Application.Cursors[key];
                }
            }
            else
            {
                if (string.IsNullOrEmpty(this.CursorName))
                {
                    string key; key = "Dropper";
                    drawingPanel.Cursor = Application.Cursors[key];
                }
                else
                {
                    string name; name = this.CursorName;
                    drawingPanel.Cursor = Application.Cursors[name];
                }
            }
        }

        /// <summary>
        /// Other operation names are ignored.
        /// </summary>
        internal override void Operation(string operation, string value)
        {
            switch (operation)
            {
                case "Next":
                    NextTempItem();
                    break;
                case "Prev":
                    PrevTempItem();
                    break;
            }
        }

        /// <summary>
        /// Next and Prev are enabled only while a hit exists, the same condition NextTempItem and
        /// PrevTempItem check.
        /// </summary>
        internal override void OperationStatus(string operation, ValleLia.Tools.CommandStatus status)
        {
            switch (operation)
            {
                case "Next":
                    status.Enabled = !(this.searchDrawEntityID == 0);
                    break;
                case "Prev":
                    status.Enabled = !(this.searchDrawEntityID == 0);
                    break;
            }
        }

        /// <summary>
        /// Enter is accepted with no effect, while EnterStatus shows it disabled.
        /// </summary>
        internal override bool Enter()
        {
            return true;
        }

        internal override bool EnterStatus(ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = false;
            return true;
        }

        /// <summary>
        /// Back is refused in both the action and its status query.
        /// </summary>
        internal override bool Back(bool ctrl)
        {
            return false;
        }

        internal override bool BackStatus(bool ctrl, ValleLia.Tools.CommandStatus status)
        {
            return false;
        }

        /// <summary>
        /// Draws the hover highlight; the window rubber draws nothing.
        /// </summary>
        internal override void DrawLayoutRubber(DrawingPanel drawingPanel, ValleLia.Drawing.DrawingResource drawingResource)
        {
            DrawSearchEntity(drawingPanel, drawingResource);
        }

        internal override void DrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics)
        {
            
        }

        #endregion

    }
}
