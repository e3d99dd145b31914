/*
 * Lets the user edit the clip boxes of a drawing viewport entity interactively: pick a box, then
 * drag its face handles, rotate it, move it, or type sizes and floor heights into panels.
 * OnInitialize builds the selectors, the preview rubber and the panels, and can preselect a
 * viewport and box from the arguments. SetViewportClipBox then creates eight handles for every
 * viewport showing the layout. A handle click switches SelectItem to an axis, angle or vector
 * selector, whose move callbacks preview the result through the GetNewArea overloads and whose
 * select callbacks commit it through EditBox. The shared state is viewportEntity, indexClipBox,
 * clickTrackerNo and reversedTopBottom, which the previews, commits and panel refreshes all read.
 */
using System;
using System.Collections.Specialized;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Layout = ValleLia.Drawing.Layout;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Works as a small state machine over SelectItem. The box selector is the resting state, and
    /// the axis, angle and vector selectors are entered by clicking a handle and left again on
    /// select or Back.
    /// </summary>
    public class ViewportClipEdit:Command
    {
        /// <summary>
        /// Entity whose Clip is being edited. It stays null until a box is picked or a viewport ID
        /// is passed in the arguments, and while it is null the rubber is hidden and the Edit*
        /// properties do nothing.
        /// </summary>
        private ValleLia.Entities.Drawing.Viewport viewportEntity;

        /// <summary>
        /// Position in the list from Clip.GetBoxItems(); -1 means no box is chosen. Any
        /// out-of-range value makes EditBox return an empty Box and EditBoxItem return null, so the
        /// edit paths skip their work.
        /// </summary>
        private int indexClipBox;

        /// <summary>
        /// One ClipTracker per viewport that should show handles. It stays null until
        /// InitializeTracker first runs and is rebuilt whenever the box or layout changes.
        /// </summary>
        private System.Collections.Generic.List<ClipTracker> trackers;

        private SelectViewportClipBox selectViewportClipBox;
        private SelectVectorOnAxis selectVectorOnAxis;
        private SelectVector selectVector;
        private SelectAngle selectAngle;

        /// <summary>
        /// Number of the handle last clicked, 0 to 7. The GetNewArea overloads read it to pick the
        /// face to move (0 to 5), to rotate (6) or to move the whole box (7), so it must be set
        /// before those selectors report values.
        /// </summary>
        private int clickTrackerNo;
        /// <summary>
        /// True when the user entered the first floor height above the second. GetNewArea then
        /// stores the names swapped, SetPanelHeight swaps them back for display, and a new box
        /// selection clears it.
        /// </summary>
        bool reversedTopBottom;

        /// <summary>
        /// Preview of the box being edited. Every SetClipRangeRubber overload ends up setting or
        /// hiding it.
        /// </summary>
        private RubberOfClipBox rubber;
        private ViewportClipCommandPanel commandPanel;
        private ViewportClipSetHeightPanel heightPanel;
        private ViewportClipSetContextPanel contextPanel;
        private ViewportClipSetDispPanel dispPanel;
        private ViewportClipSetTargetPanel targetPanel;
        /// <summary>
        /// Set only when the command starts with four cmd parts and a viewport ID. In that mode
        /// Back with nothing left to undo ends the command instead of returning to box selection.
        /// </summary>
        private bool contextMode;

        /// <summary>
        /// Holds the eight handles drawn for one viewport. Indices 0 to 5 are face handles matching
        /// the box's six planes, 6 is the rotation handle and 7 is the move handle.
        /// </summary>
        private class ClipTracker
        {
            private ValleLia.Drawing.Viewport viewport;
            private System.Collections.Generic.List<Tracker> trackers;
            
            public ClipTracker(ValleLia.Drawing.Viewport viewport)
            {
                this.viewport = viewport;
                trackers=new System.Collections.Generic.List<Tracker>();
                for (int i=0; i<8; i++)
                {
                    Tracker tracker=new Tracker();
                    // Each handle is bound to its viewport and that viewport's layout, so it is
                    // drawn and hit-tested only there.
                    tracker.LayoutID=viewport.LayoutID;
                    tracker.Viewport=viewport;
                    if (i==6)
                    {
                        tracker.CursorName="Rotate";
                        tracker.ClientColorNo=SystemColorNo.ClipTrackerRotation;
                        tracker.Type=TrackerType.Rectangle;
                    }
                    else if (i==7)
                    {
                        tracker.CursorName="Move";
                        tracker.ClientColorNo=SystemColorNo.ClipTrackerMove;
                        tracker.Type=TrackerType.Plus;
                    }
                    else
                    {
                        // Face handles keep the default shape and colour and only get the
                        // axis-drag cursor.
                        tracker.CursorName="ModifyOnAxis";
                    }
                    trackers.Add(tracker);
                }
            }

            /// <summary>
            /// Returns null for any number outside 0 to 7 instead of throwing. InitializeTracker
            /// tests for null before wiring click handlers.
            /// </summary>
            [System.Runtime.CompilerServices.IndexerName("Tracker")]
            public Tracker this[int no]
            {
                get
                {
                    if (no<trackers.Count && no>=0)
                    {
                        return trackers[no];
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            /// <summary>
            /// Write-only switch for all eight handles at once. SetTrackerPosition afterwards hides
            /// single face handles again where they face the view.
            /// </summary>
            public bool Visible
            {
                set
                {
                    if (trackers!=null && trackers.Count>0)
                    {
                        foreach (Tracker tracker in trackers)
                        {
                            tracker.Visible=value;
                        }
                    }
                }
            }

            public ValleLia.Drawing.Viewport Viewport
            {
                get {return viewport;}
            }


        }

        /// <summary>
        /// trackers starts as null so the first InitializeTracker call knows there are no old
        /// handles to remove.
        /// </summary>
        public ViewportClipEdit()
        {
            trackers=null;
        }

        #region EditBox, EditBoxItem, EditClip

        /// <summary>
        /// Box of the selected item. Reading it gives a fresh empty Box when no viewport or valid
        /// index exists, and callers test IsEmpty() to detect that.
        /// </summary>
        private Box EditBox
        {
            get
            {
                if (viewportEntity!=null)
                {
                    System.Collections.Generic.List<ViewportClip.BoxItem> boxes=viewportEntity.Clip.GetBoxItems();
                    if (indexClipBox>=0 && indexClipBox<boxes.Count)
                    {
                        return boxes[indexClipBox].Box;
                    }
                }

                return new Box();
            }

            set
            {
                if (viewportEntity!=null)
                {
                    // The edited list is stored back with SetBoxItems and the clip is reassigned
                    // to the entity. Section view marks are refreshed only after that, because
                    // UpdateSectionViewMark works from the viewport's new clip. The flush that
                    // follows is what OnBack later undoes through FlushCount and Undo.
                    ViewportClip newClip=viewportEntity.Clip;
                    System.Collections.Generic.List<ViewportClip.BoxItem> boxes=newClip.GetBoxItems();
                    if (indexClipBox>=0 && indexClipBox<boxes.Count)
                    {
                        boxes[indexClipBox].Box=value;
                        newClip.SetBoxItems(boxes);
                        viewportEntity.Clip=newClip;

                        UpdateSectionViewMark();

                        FlushUpdateEntities();
                        Message.Debug("クリップが更新されました。");
                    }
                }
            }
        }

        /// <summary>
        /// Like EditBox, but reads and replaces the whole BoxItem, including its floor names and
        /// floor offsets. HeightPanelChanged commits through it.
        /// </summary>
        private ViewportClip.BoxItem EditBoxItem
        {
            get
            {
                if (viewportEntity!=null)
                {
                    System.Collections.Generic.List<ViewportClip.BoxItem> boxes=viewportEntity.Clip.GetBoxItems();
                    if (indexClipBox>=0 && indexClipBox<boxes.Count)
                    {
                        return boxes[indexClipBox];
                    }
                }

                return null;
            }

            set
            {
                if (viewportEntity!=null)
                {
                    ViewportClip newClip=viewportEntity.Clip;
                    System.Collections.Generic.List<ViewportClip.BoxItem> boxes=newClip.GetBoxItems();

                    if (indexClipBox>=0 && indexClipBox<boxes.Count)
                    {
                        boxes[indexClipBox]=value;
                        newClip.SetBoxItems(boxes);
                        viewportEntity.Clip=newClip;

                        UpdateSectionViewMark();

                        FlushUpdateEntities();
                        Message.Debug("クリップが更新されました。");
                    }
                }
            }
        }

        /// <summary>
        /// The entire clip of the viewport, or null when no viewport is chosen. Several methods use
        /// a non-null EditClip as the sign that a viewport is selected, and the property panels
        /// commit through its setter.
        /// </summary>
        private ViewportClip EditClip
        {
            get
            {
                if (viewportEntity!=null)
                {
                    return viewportEntity.Clip;
                }
                else
                {
                    return null;
                }
            }

            set
            {
                if (viewportEntity!=null)
                {
                    viewportEntity.Clip=value;

                    UpdateSectionViewMark();

                    FlushUpdateEntities();
                    Message.Debug("クリップが更新されました。");
                }
            }
        }

        #endregion EditBox, EditBoxItem, EditClip

        #region OnCommandStatus

        /// <summary>
        /// Menu state check. With only one argument the command is always enabled. With a viewport
        /// ID it is enabled only when that ID finds a Viewport entity whose Cliping is true. For
        /// example, args {"x","0"} parses to ID 0 and leaves the command disabled.
        /// </summary>
        public static void OnCommandStatus(Databases.Database database, string[] args, CommandStatus status)
        {
            status.Exists=true;
            status.Enabled=false;

            if (args.Length>=2)
            {
                uint viewportID=StringConvert.ToUInt32(args[1]);
                if (viewportID!=0)
                {
                    ValleLia.Entities.Drawing.Viewport viewport=database.FindEntity(viewportID) as ValleLia.Entities.Drawing.Viewport;
                    if (viewport!=null && viewport.Cliping)
                    {
                        status.Enabled=true;
                    }
                }
            }
            else
            {
                status.Enabled=true;
            }
        }

        #endregion OnCommandStatus

        #region OnInitialize

        /// <summary>
        /// Returns false, so the command does not start, when cmd has fewer than three parts or
        /// when a given viewport ID is not in Viewports. cmd[2] is passed to the command panel.
        /// args[1] is a viewport ID and args[2] an optional box index.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any earlier entity selection is cleared; this command picks clip boxes through its
            // own selector.
            selectEntity.Clear();

            if (cmd.Length<3)
            {
                return false;
            }

            // ItemSelector
            selectVectorOnAxis=new SelectVectorOnAxis();
            selectViewportClipBox=new SelectViewportClipBox();
            selectVector=new SelectVector();
            selectAngle=new SelectAngle();

            // RubberItem
            RubberOfClipBox rubber;
            rubber=new RubberOfClipBox();
            this.rubber=rubber;
            this.AddRubberItem(rubber);

            // CommandPanel
            commandPanel=new ViewportClipCommandPanel(cmd[2]);
            commandPanel.ViewportClipSetButtonClick+=ViewportClipSetButton_ButtonClick;
            commandPanel.ViewportClipDivideButtonClick+=ViewportClipDivideButton_ButtonClick;
            commandPanel.ViewportClipResetButtonClick+=ViewportClipResetButton_ButtonClick;
            AddPanel(commandPanel, 20);

            heightPanel=new ViewportClipSetHeightPanel(true);
            heightPanel.ParamChanged+=HeightPanelChanged;
            heightPanel.ParamDetailChanged+=HeightPanelDetailChanged;
            heightPanel.ParamTextChanged+=HeightPanelTextChanged;
            heightPanel.ParamTextDetailChanged+=HeightPanelTextDetailChanged;
            heightPanel.ViewportBarButtonClick+=ShowViewportBar;
            heightPanel.Initialize(this.FloorHeightSetting, this.Settings);
            // Panels that edit values stay disabled until a box or viewport is known.
            // SetPanelHeight and SetViewportClipBox enable them later.
            heightPanel.Enabled=false;
            AddPanel(heightPanel, 20);

            targetPanel=new ViewportClipSetTargetPanel();
            targetPanel.ParamChanged+=PropertyPanelChanged;
            targetPanel.Enabled=false;
            AddPanel(targetPanel, 20);

            dispPanel=new ViewportClipSetDispPanel();
            dispPanel.ParamChanged+=PropertyPanelChanged;
            dispPanel.Enabled=false;
            AddPanel(dispPanel, 20);

            // OperationMessage
            indexClipBox=-1;
            SelectItem=selectViewportClipBox;

            // 引数に対象を指定して編集モードに入る場合
            this.contextMode=false;
            // Four cmd parts plus a viewport ID mean context mode. The box selector is limited to
            // that viewport, and the three button handlers later read the same ID back from the
            // selector.
            if (cmd.Length==4 && args.Length>=2)
            {
                uint viewportID=StringConvert.ToUInt32(args[1]);

                if (this.Viewports.Contains(viewportID)==false)
                {
                    return false;
                }

                this.contextMode=true;
                selectViewportClipBox.ViewportID=viewportID;
                viewportEntity=this.FindEntity(viewportID) as ValleLia.Entities.Drawing.Viewport;

                // 対象が指定された場合処理
                if (args.Length>=3)
                {

                    // The index is not range-checked here. A value outside the clip's box list
                    // simply leaves EditBox empty, so no handles are placed.
                    this.indexClipBox=StringConvert.ToInt32(args[2]);

                    SetViewportClipBox();
                }
                else
                {
                    // When the viewport's clip has exactly one box, that box is chosen without
                    // asking. With several boxes the user must still pick one.
                    if (this.Viewports[viewportID].Clip.GetBoxes().Count==1)
                    {
                        this.indexClipBox=0;

                        SetViewportClipBox();
                    }
                }

                // The target and display panels show clip-wide properties, so they can be filled
                // as soon as the viewport is known, even before a box is chosen.
                targetPanel.SetClipPropertyToPanel(EditClip);
                dispPanel.SetClipPropertyToPanel(EditClip);

                targetPanel.Enabled=true;
                dispPanel.Enabled=true;
            }
            else if (args.Length>=2) // 欠番のためﾃﾞﾌｧｲﾝ編集から起動する処理
            {
                // Same start-up as context mode, but contextMode stays false and the selector's
                // ViewportID is not set. Only the Divide button falls back to viewportEntity in
                // that case.
                uint viewportID=StringConvert.ToUInt32(args[1]);

                if (this.Viewports.Contains(viewportID)==false)
                {
                    return false;
                }

                viewportEntity=this.FindEntity(viewportID) as ValleLia.Entities.Drawing.Viewport;

                // 対象が指定された場合処理
                if (args.Length>=3)
                {
                    this.indexClipBox=StringConvert.ToInt32(args[2]);

                    SetViewportClipBox();
                }

                targetPanel.SetClipPropertyToPanel(EditClip);
                dispPanel.SetClipPropertyToPanel(EditClip);

                targetPanel.Enabled=true;
                dispPanel.Enabled=true;
            }

            return true;
        }

        #endregion OnInitialize

        #region OnStart

        /// <summary>
        /// Shows the prompt that matches whichever selector OnInitialize left active.
        /// </summary>
        public override void OnStart()
        {
            SetOperationMessage();
        }

        #endregion OnStart

        #region OnEnd

        public override void OnEnd()
        {
        }

        #endregion OnEnd

        #region OnSelectViewportClipBox

        /// <summary>
        /// A new box resets reversedTopBottom, because that flag describes how the previous box's
        /// floor names were entered.
        /// </summary>
        public override void OnSelectViewportClipBox(SelectedViewportClipBox item)
        {
            viewportEntity=this.FindEntity(item.Viewport.ID) as ValleLia.Entities.Drawing.Viewport;
            indexClipBox=item.Index;

            reversedTopBottom=false;

            SetViewportClipBox();
            SetOperationMessage();
        }

        #endregion OnSelectViewportClipBox

        #region OnMoveAngle

        /// <summary>
        /// Preview only: the rotated box is drawn as rubber and nothing is written to the entity.
        /// </summary>
        public override void OnMoveAngle(SelectedAngle tempItem)
        {
            SetClipRangeRubber(tempItem.Normal, tempItem.Vector, tempItem.Angle);
        }

        #endregion OnMoveAngle

        #region OnLeaveAngle

        /// <summary>
        /// Angle 0 makes GetNewArea return the stored box unchanged, so the rubber falls back to
        /// the current clip.
        /// </summary>
        public override void OnLeaveAngle()
        {
            SetClipRangeRubber(Point.ZVector, Point.XVector, 0d);
        }

        #endregion OnLeaveAngle

        #region OnSelectAngle

        /// <summary>
        /// A zero angle commits nothing. In every case the command then returns to box selection
        /// and refreshes the handles, the rubber and the panels, so a rejected value still leaves a
        /// consistent screen.
        /// </summary>
        public override void OnSelectAngle(SelectedAngle item)
        {
            if (item.Angle!=0)
            {
                StringCollection errs=new StringCollection();
                Box newArea=GetNewArea(item.Normal, item.Vector, item.Angle, errs);
                if (errs.Count>0)
                {
                    // GetNewArea may add several messages; only the last one is shown, and the box
                    // stays as it was.
                    MessageBox.ShowError(errs[errs.Count-1], this.Name);
                }
                else
                {
                    EditBox=newArea;
                }
            }

            SelectItem=selectViewportClipBox;
            SetOperationMessage();
            SetTrackerPosition();
            SetClipRangeRubber(0d);
            SetPanelHeight();

            targetPanel.Enabled=true;
            dispPanel.Enabled=true;
        }

        #endregion OnSelectAngle

        #region OnMoveVector

        /// <summary>
        /// Preview of the moved box while the pointer moves. Handle 7 must be the last click for
        /// the preview to show any movement.
        /// </summary>
        public override void OnMoveVector(SelectedVector tempItem)
        {
            SetClipRangeRubber(tempItem.Vector);
        }

        #endregion OnMoveVector

        #region OnLeaveVector

        /// <summary>
        /// An empty vector gives back the stored box, resetting the preview.
        /// </summary>
        public override void OnLeaveVector()
        {
            Point vector=Point.Empty;
            SetClipRangeRubber(vector);
        }

        #endregion OnLeaveVector

        #region OnSelectVector

        /// <summary>
        /// Commits the move through EditBox unless the picked vector is empty, then restores box
        /// selection as OnSelectAngle does.
        /// </summary>
        public override void OnSelectVector(SelectedVector item)
        {
            if (item.Vector.IsEmpty()==false)
            {
                StringCollection errs=new StringCollection();
                Box newArea=GetNewArea(item.Vector, errs);

                if (errs.Count>0)
                {
                    MessageBox.ShowError(errs[errs.Count-1], this.Name);
                }
                else
                {
                    EditBox=newArea;
                }
            }

            SelectItem=selectViewportClipBox;
            SetOperationMessage();
            SetTrackerPosition();
            SetClipRangeRubber(0d);
            SetPanelHeight();

            targetPanel.Enabled=true;
            dispPanel.Enabled=true;
        }

        #endregion OnSelectVector

        #region OnMoveVectorOnAxis

        /// <summary>
        /// Value is the signed distance along the clicked face's normal. The preview grows or
        /// shrinks the box from that face.
        /// </summary>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            SetClipRangeRubber(tempItem.Value);
        }

        #endregion OnMoveVectorOnAxis

        #region OnLeaveVectorOnAxis

        public override void OnLeaveVectorOnAxis()
        {
            SetClipRangeRubber(0d);
        }

        #endregion OnLeaveVectorOnAxis

        #region OnSelectVectorOnAxis

        /// <summary>
        /// A zero value commits nothing. Any nonzero value is resized by GetNewArea(double) and
        /// written through EditBox when no error was reported.
        /// </summary>
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
        {
            if (item.Value!=0)
            {
                StringCollection errs=new StringCollection();
                Box newArea=GetNewArea(item.Value, errs);
                if (errs.Count>0)
                {
                    MessageBox.ShowError(errs[errs.Count-1], this.Name);
                }
                else
                {
                    EditBox=newArea;
                }
            }

            SelectItem=selectViewportClipBox;
            SetOperationMessage();
            SetTrackerPosition();
            SetClipRangeRubber(0d);
            SetPanelHeight();

            targetPanel.Enabled=true;
            dispPanel.Enabled=true;
        }

        #endregion OnSelectVectorOnAxis

        #region OnEnter

        /// <summary>
        /// Each change has already been written and flushed when it was made, so Enter only ends
        /// the command.
        /// </summary>
        public override void OnEnter()
        {
            CommandEnd();
        }

        #endregion OnEnter

        #region OnEnterStatus

        /// <summary>
        /// Enter is disabled while a face is being dragged along its axis, and enabled in every
        /// other state.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled=(SelectItem!=selectVectorOnAxis);
        }

        #endregion OnEnterStatus

        #region OnBack

        /// <summary>
        /// Back works in three levels. First it abandons an unfinished handle operation. Otherwise
        /// it undoes the last flushed edit. When nothing is flushed it either ends the command in
        /// context mode or rebuilds the handles for the current box.
        /// </summary>
        public override void OnBack()
        {
            if (SelectItem==selectVectorOnAxis || SelectItem==selectAngle || SelectItem==selectVector)
            {
                // Drops changes that were not flushed yet, so the stored clip stays as it was
                // before the handle was clicked.
                CancelUpdateEntities();

                SelectItem=selectViewportClipBox;
                SetTrackerPosition();
                SetClipRangeRubber(0d);
                SetPanelHeight();

                targetPanel.Enabled=true;
                dispPanel.Enabled=true;
            }
            else
            {
                if (this.FlushCount>0)
                {
                    // After Undo the entity holds the earlier clip, so handles, rubber and panels
                    // are reloaded from it.
                    Undo();

                    SetTrackerPosition();
                    SetClipRangeRubber(0d);
                    SetPanelHeight();
                }
                else
                {
                    if (this.contextMode)
                    {
                        CommandEnd();
                    }
                    else
                    {
                        SetViewportClipBox();
                        SetOperationMessage();
                    }
                }
            }
        }

        #endregion OnBack

        #region OnBackStatus

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled=true;
        }

        #endregion OnBackStatus

        #region OnShownContextForm

        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context panel wraps the three existing panels and copies their current enabled
            // flags. Its events go to the same handlers, so edits made there take the same commit
            // paths.
            contextPanel=new ViewportClipSetContextPanel(heightPanel, targetPanel, dispPanel, true, heightPanel.Enabled, targetPanel.Enabled, dispPanel.Enabled);
            contextPanel.HeightParamChanged+=HeightPanelChanged;
            contextPanel.SetParamChanged+=PropertyPanelChanged;

            contextForm.Panel=contextPanel;
        }

        #endregion OnShownContextForm

        #region OnDrawWindowRubber

        /// <summary>
        /// Outlines the edited viewport's Range with a 5-pixel rubber pen, only on the drawing
        /// panel showing that viewport's layout. A rectangle with zero width or height is not
        /// drawn. The pen is disposed after drawing.
        /// </summary>
        public override void OnDrawWindowRubber(DrawingPanel drawingPanel, System.Drawing.Graphics graphics)
        {
            if (viewportEntity!=null)
            {
                uint layoutID=viewportEntity.LayoutID;
                if (drawingPanel.LayoutID==layoutID)
                {
                    System.Drawing.RectangleF range=viewportEntity.Range;
                    System.Drawing.Rectangle rectangle=drawingPanel.RectangleToWindow(range);

                    System.Drawing.Pen pen=new System.Drawing.Pen(Application.SystemColors.Rubber, 5f);

                    if (rectangle.Width>0 && rectangle.Height>0)
                    {
                        graphics.DrawRectangle(pen, rectangle);
                    }

                    pen.Dispose();
                }
            }
        }

        #endregion OnDrawWindowRubber

        #region OnCurrentLayoutChanged

        /// <summary>
        /// The set of viewports that need handles depends on the current layout, so the handles are
        /// rebuilt and placed again.
        /// </summary>
        public override void OnCurrentLayoutChanged()
        {
            if (EditClip!=null)
            {
                InitializeTracker();
                SetTrackerPosition();
                SetClipRangeRubber(0d);
            }
        }

        #endregion OnCurrentLayoutChanged

        #region OnUpdateTracker

        /// <summary>
        /// Rebuilds handles on request, but only once a viewport is chosen.
        /// </summary>
        public override void OnUpdateTracker()
        {
            if (EditClip!=null)
            {
                InitializeTracker();
                SetTrackerPosition();
                SetClipRangeRubber(0d);
            }
        }

        #endregion OnUpdateTracker

        #region HeightPanelTextDetailChanged

        /// <summary>
        /// Live preview while detail values are typed: width, height, depth and base point from the
        /// panel replace those of the current box. Only the rubber and the handles move; nothing is
        /// committed.
        /// </summary>
        private void HeightPanelTextDetailChanged(object sender, EventArgs e)
        {
            Box editBox=EditBox;

            if (editBox.IsEmpty()==false)
            {
                Box newBox=EditBox;
                newBox.Width=heightPanel.ClipWidth;
                newBox.Height=heightPanel.ClipHeight;
                newBox.Depth=heightPanel.ClipDepth;
                newBox.Center=heightPanel.ClipBasePoint;

                SetClipRangeRubber(newBox);
                SetTrackerPosition(newBox);
                Invalidate();
            }
        }

        #endregion HeightPanelTextDetailChanged

        #region HeightPanelDetailChanged

        /// <summary>
        /// Same preview as the text variant, then commits. The box is validated through
        /// GetNewArea(Box). On error the panel is reloaded from the stored box before the message
        /// is shown, so the rejected values do not stay visible.
        /// </summary>
        private void HeightPanelDetailChanged(object sender, EventArgs e)
        {
            Box editBox=EditBox;

            if (editBox.IsEmpty()==false)
            {
                Box newBox=EditBox;
                newBox.Width=heightPanel.ClipWidth;
                newBox.Height=heightPanel.ClipHeight;
                newBox.Depth=heightPanel.ClipDepth;
                newBox.Center=heightPanel.ClipBasePoint;

                SetClipRangeRubber(newBox);
                SetTrackerPosition(newBox);
                Invalidate();

                StringCollection errs=new StringCollection();
                Box newArea=GetNewArea(newBox, errs);
                if (errs.Count>0)
                {
                    SetPanelHeight();

                    MessageBox.ShowError(errs[errs.Count-1], this.Name);
                }
                else
                {
                    this.EditBox=newArea;
                }
            }
        }

        #endregion HeightPanelDetailChanged

        #region HeightPanelTextChanged

        /// <summary>
        /// Preview driven by floor names and heights. It returns early when no box item exists,
        /// because SetClipRangeRubber then returns null.
        /// </summary>
        private void HeightPanelTextChanged(object sender, EventArgs e)
        {
            Box editBox=EditBox;

            if (editBox.IsEmpty()==false)
            {
                ViewportClip.BoxItem newBox=SetClipRangeRubber(heightPanel.FloorName1, heightPanel.FloorName2, heightPanel.Height1, heightPanel.Height2);
                if (newBox==null)
                {
                    return;
                }

                SetTrackerPosition(newBox.Box);
                Invalidate();
            }
        }

        #endregion HeightPanelTextChanged

        #region HeightPanelChanged

        /// <summary>
        /// Commits floor-based heights through EditBoxItem, which also saves the floor names.
        /// SetPanelHeight runs afterwards so the panel shows the stored order, which may be swapped
        /// by reversedTopBottom.
        /// </summary>
        private void HeightPanelChanged(object sender, EventArgs e)
        {
            Box editBox=EditBox;

            if (editBox.IsEmpty()==false)
            {
                ViewportClip.BoxItem newBox=SetClipRangeRubber(heightPanel.FloorName1, heightPanel.FloorName2, heightPanel.Height1, heightPanel.Height2);
                if (newBox==null)
                {
                    return;
                }

                SetTrackerPosition(newBox.Box);
                Invalidate();

                StringCollection errs=new StringCollection();
                // Unlike the preview, this call passes errs. An equal-height request on a box
                // whose depth is already zero reports an error instead of committing.
                ViewportClip.BoxItem newArea=GetNewArea(heightPanel.FloorName1, heightPanel.FloorName2, heightPanel.Height1, heightPanel.Height2, errs);

                if (newArea==null)
                {
                    return;
                }

                if (errs.Count>0)
                {
                    MessageBox.ShowError(errs[errs.Count-1], this.Name);
                }
                else
                {
                    EditBoxItem=newArea;
                }

                SetPanelHeight();
            }
        }



        #endregion HeightPanelChanged

        #region ShowViewportBar

        /// <summary>
        /// Opens a viewport bar for the edited viewport, or for the current viewport when none is
        /// chosen. Entity IDs are gathered without clipping, so the bar shows the full contents.
        /// SetViewportClipBox runs afterwards so the viewport in the new bar also gets handles.
        /// </summary>
        private void ShowViewportBar(object sender, EventArgs e)
        {
            ValleLia.Drawing.Viewport viewport=this.CurrentViewport;
            if (viewportEntity!=null)
            {
                viewport=this.Viewports[viewportEntity.ID];
            }
            if (viewport==null)
            {
                return;
            }

            int barNo=this.CurrentViewportBarNo;
            // The bar uses View(0,0,0), except when the viewport already has exactly that view;
            // then elevation 90 is used so the bar shows a different view.
            View view=new View(0, 0, 0);
            if (viewport.View==view)
            {
                view.Elevation=90;
            }

            UInt32Collection viewportIDs=new UInt32Collection();
            UInt32CollectionDictionary drawEntityIDs=new UInt32CollectionDictionary();
            this.Database.GetDrawEntityIDsWithoutClip(viewport, viewportIDs, drawEntityIDs);

            PointArray drawPoints=new PointArray();
            Point basePoint=Point.Empty;
            ShowViewportBar(barNo, viewportIDs, drawEntityIDs, viewport, view, basePoint, 0.02, drawPoints, false);

            SetViewportClipBox();
        }

        #endregion ShowViewportBar

        #region PropertyPanelChanged

        /// <summary>
        /// Copies both property panels into the clip and writes it back through EditClip, which
        /// updates section marks and flushes.
        /// </summary>
        private void PropertyPanelChanged(object sender, EventArgs e)
        {
            ViewportClip clip=EditClip;

            if (clip!=null)
            {
                targetPanel.GetClipPropertyFromPanel(clip);
                dispPanel.GetClipPropertyFromPanel(clip);

                EditClip=clip;
            }
        }

        #endregion PropertyPanelChanged

        #region TrackerClicked

        /// <summary>
        /// One fixed-number handler per handle index. InitializeTracker wires handler i to handle i
        /// of every ClipTracker, so a click in any viewport reports the same number.
        /// </summary>
        private void TrackerClickedEvent0(Tracker tracker, TrackerEventArgs e)
        {
            TrackerClicked(0);
        }

        private void TrackerClickedEvent1(Tracker tracker, TrackerEventArgs e)
        {
            TrackerClicked(1);
        }

        private void TrackerClickedEvent2(Tracker tracker, TrackerEventArgs e)
        {
            TrackerClicked(2);
        }

        private void TrackerClickedEvent3(Tracker tracker, TrackerEventArgs e)
        {
            TrackerClicked(3);
        }

        private void TrackerClickedEvent4(Tracker tracker, TrackerEventArgs e)
        {
            TrackerClicked(4);
        }

        private void TrackerClickedEvent5(Tracker tracker, TrackerEventArgs e)
        {
            TrackerClicked(5);
        }

        private void TrackerClickedEvent6(Tracker tracker, TrackerEventArgs e)
        {
            TrackerClicked(6);
        }

        private void TrackerClickedEvent7(Tracker tracker, TrackerEventArgs e)
        {
            TrackerClicked(7);
        }

        /// <summary>
        /// Stores the handle number for the GetNewArea overloads, hides all handles and disables
        /// the height panel while the handle operation runs. It then picks the selector: 7 moves
        /// from the box centre, 6 rotates about the centre starting from the handle's on-screen
        /// angle, and 0 to 5 drag along the clicked face's normal through that face's centre.
        /// </summary>
        private void TrackerClicked(int no)
        {
            clickTrackerNo=no;

            Box editBox=EditBox;

            foreach (ClipTracker tracker in trackers)
            {
                tracker.Visible=false;
            }
            heightPanel.Enabled = false;
            targetPanel.Enabled=true;
            dispPanel.Enabled=true;

            if (no==7)
            {
                selectVector.SetBasePoint(this.DrawingMode, editBox.Center);
                this.SelectItem=selectVector;
            }
            else if (no==6)
            {
                // Taken in the current viewport, so the angle selector starts where the rotation
                // handle is drawn there.
                double angle=GetRotateTrackerAngle(editBox.Normal, editBox.Vector, this.CurrentViewport);
                selectAngle.SetViewportByPaperAngle(this.CurrentViewport, editBox.Center, angle, SelectAngle.AngleRangeMode.B2P_If_2P_zero_then_0_else_2P_Sandwiched);
                this.SelectItem=selectAngle;
            }
            else
            {
                Rectangle plane=editBox.get_Plane(no);
                Rectangle axisPlane=editBox.get_Plane(no);
                selectVectorOnAxis.SetAxis(this.DrawingMode, axisPlane.Center, plane.Normal);
                this.SelectItem=selectVectorOnAxis;
            }

            SetOperationMessage();
            this.SetRedrawRubber();
        }

        #endregion TrackerClicked

        #region InitializeTracker

        /// <summary>
        /// Removes all old handles and collects the viewports to serve: every viewport in the
        /// current layout, plus viewport bars 0 to 9 whose layout is active. It then creates one
        /// ClipTracker per viewport and registers its handles. With no viewportEntity the list
        /// stays empty, so no handles appear.
        /// </summary>
        private void InitializeTracker()
        {
            System.Collections.Generic.List<TrackerEventHandler> clickHandlers=new System.Collections.Generic.List<TrackerEventHandler>();
            clickHandlers.Add(TrackerClickedEvent0);
            clickHandlers.Add(TrackerClickedEvent1);
            clickHandlers.Add(TrackerClickedEvent2);
            clickHandlers.Add(TrackerClickedEvent3);
            clickHandlers.Add(TrackerClickedEvent4);
            clickHandlers.Add(TrackerClickedEvent5);
            clickHandlers.Add(TrackerClickedEvent6);
            clickHandlers.Add(TrackerClickedEvent7);

            if (trackers==null)
            {
                trackers=new System.Collections.Generic.List<ClipTracker>();
            }
            else
            {
                foreach (ClipTracker tracker in trackers)
                {
                    tracker.Visible=false;
                    for (int i=7; i>=0; i--)
                    {
                        // Removal runs from index 7 down to 0, the same order in which the handles
                        // were added below.
                        this.RemoveTracker(tracker[i]);
                    }
                }
                trackers.Clear();
            }

            if (viewportEntity!=null)
            {
                ViewportList viewports=new ViewportList();
                if (this.CurrentLayout!=null && this.CurrentLayout.ViewportList!=null)
                {
                    foreach (ValleLia.Drawing.Viewport viewport in this.CurrentLayout.ViewportList.List)
                    {
                        viewports.Add(viewport);
                    }
                }
                for (int i=0; i<10; i++)
                {
                    ValleLia.Drawing.Viewport viewportForBar=this.Viewports.GetViewportBar(i);
                    if (viewportForBar!=null)
                    {
                        Layout layout=viewportForBar.Layout;
                        if (layout!=null && layout.IsActive)
                        {
                            viewports.Add(viewportForBar);
                        }
                    }
                }

                foreach (ValleLia.Drawing.Viewport viewport in viewports.List)
                {
                    ClipTracker newTracker=new ClipTracker(viewport);
                    // New handles stay hidden until SetTrackerPosition gives them a place.
                    newTracker.Visible=false;

                    for (int i=0; i<8; i++)
                    {
                        if (newTracker[i]!=null)
                        {
                            // The null test guards against the indexer's out-of-range result. With
                            // indices 0 to 7, every handle gets its click handler.
                            newTracker[i].Clicked+=clickHandlers[i];
                        }
                    }
                    trackers.Add(newTracker);
                }

                foreach (ClipTracker tracker in trackers)
                {
                    for (int i=7; i>=0; i--)
                    {
                        AddTracker(tracker[i]);
                    }
                }
            }
        }

        #endregion InitializeTracker

        #region SetTrackerPosition

        /// <summary>
        /// Places the handles of every viewport on the given box. Face handle i goes to the centre
        /// of plane i, the rotation handle is offset from the centre, and the move handle sits on
        /// the centre. A face whose normal is parallel to the viewport normal points straight at
        /// the view, and its handle is hidden.
        /// </summary>
        private void SetTrackerPosition(Box box)
        {
            if (trackers!=null && trackers.Count!=0)
            {
                foreach (ClipTracker tracker in trackers)
                {
                    tracker.Visible=true;

                    for (int i=0; i<6; i++)
                    {
                        tracker[i].Point=box.get_PlaneCenter(i);
                        Rectangle plane=box.get_Plane(i);
                        if (tracker.Viewport.Normal.IsParallel(plane.Normal))
                        {
                            tracker[i].Visible=false;
                            continue;
                        }

                        // A flat box (depth near zero) puts faces 0 and 1 at the same point. The
                        // two handles are pushed 8 units apart along the box normal projected into
                        // the viewport, face 1 in the reversed direction. For example, a projected
                        // angle of 0 gives offsets (8,0) for face 0 and (-8,0) for face 1. Y is
                        // negated before it is stored as the offset height.
                        if (Calc.IsNearZero(box.Depth) && (i==0 || i==1))
                        {
                            Matrix matrix=tracker.Viewport.TransformMatrix;
                            Point normal=box.Normal*matrix;
                            if (i!=0)
                            {
                                normal.Reverse();
                            }

                            double angle=normal.AngleXY();
                            Point baseOffset=new Point(8, 0, 0);
                            baseOffset.RotateZ(angle);
                            baseOffset.Round(0);
                            int offsetX=(int)baseOffset.X;
                            tracker[i].Offset.Width=offsetX;
                            int offsetY=-(int)baseOffset.Y;
                            tracker[i].Offset.Height=offsetY;
                        }
                        else
                        {
                            // When a face centre lands on the box centre, because the box has no
                            // extent along that face's normal, the handle is pushed 8 units out
                            // along the projected plane normal. Otherwise it sits exactly on the
                            // face centre.
                            if (box.Center.IsNear(tracker[i].Point))
                            {
                                Matrix matrix=tracker.Viewport.TransformMatrix;
                                Rectangle boxPlane=box.get_Plane(i);
                                Point boxNormal=boxPlane.Normal*matrix;
                                double angle=boxNormal.AngleXY();
                                Point baseOffset=new Point(8, 0, 0);
                                baseOffset.RotateZ(angle);
                                baseOffset.Round(0);
                                int offsetX=(int)baseOffset.X;
                                tracker[i].Offset.Width=offsetX;
                                int offsetY=-(int)baseOffset.Y;
                                tracker[i].Offset.Height=offsetY;
                            }
                            else
                            {
                                tracker[i].Offset.Width = 0;
                                tracker[i].Offset.Height = 0;
                            }
                        }
                    }

                    // The rotation handle sits 24 units from the centre in the direction from
                    // GetRotateTrackerAngle for this viewport, so it does not cover the move
                    // handle at the centre.
                    double rotateAngle=GetRotateTrackerAngle(box.Normal, box.Vector, tracker.Viewport);
                    Point rotateOffset=new Point(24, 0, 0);
                    rotateOffset.RotateZ(rotateAngle);
                    rotateOffset.Round(0);
                    tracker[6].Point=box.Center;
                    int rotateOffsetX=(int)rotateOffset.X;
                    tracker[6].Offset.Width=rotateOffsetX;
                    int rotateOffsetY=-(int)rotateOffset.Y;
                    tracker[6].Offset.Height=rotateOffsetY;

                    tracker[7].Point=box.Center;
                }
            }
        }

        /// <summary>
        /// Uses the stored box and does nothing while no box is selected.
        /// </summary>
        private void SetTrackerPosition()
        {
            Box box=EditBox;

            if (box.IsEmpty()==false)
            {
                SetTrackerPosition(box);
            }
        }

        #endregion SetTrackerPosition

        #region GetRotateTrackerAngle

        /// <summary>
        /// Turns the box orientation into a screen angle. Normal and vector are first multiplied by
        /// the surface's transform. When the transformed normal has no Z part, its own XY angle is
        /// used. Otherwise the cross product of normal and vector gives the direction. For example,
        /// a normal of (1,0,0) after the transform gives angle 0.
        /// </summary>
        private double GetRotateTrackerAngle(Point normal, Point vector, IDrawingSurface drawingSurface)
        {
            if (drawingSurface!=null)
            {
                normal.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
                vector.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
            }

            double angle;
            if (Calc.IsNearZero(normal.Z))
            {
                angle=normal.AngleXY();
            }
            else
            {
                Point plusZ=Point.Cross(normal, vector);
                angle=plusZ.AngleXY();
            }

            return angle;
        }

        #endregion GetRotateTrackerAngle

        #region SetClipRangeRubber

        /// <summary>
        /// Previews the box built from floor names and heights. It returns the built item so
        /// callers can place handles, or null when there is no viewport or no box item. errs is
        /// null, so validation messages are dropped while previewing.
        /// </summary>
        private ViewportClip.BoxItem SetClipRangeRubber(string floorName1, string floorName2, double height1, double height2)
        {
            if (viewportEntity==null)
            {
                rubber.Visible=false;
                return null;
            }
            else
            {
                ViewportClip.BoxItem newBox=GetNewArea(floorName1, floorName2, height1, height2, null);
                if (newBox==null)
                {
                    return null;
                }
                else
                {
                    SetClipRangeRubber(newBox.Box);
                    return newBox;
                }
            }
        }

        /// <summary>
        /// Rotation preview. GetNewArea leaves the box unrotated unless handle 6 was the last click
        /// and the angle is nonzero.
        /// </summary>
        private void SetClipRangeRubber(Point normal, Point vector, double angle)
        {
            if (viewportEntity==null)
            {
                rubber.Visible=false;
            }
            else
            {
                Box newBox=GetNewArea(normal, vector, angle, null);
                SetClipRangeRubber(newBox);
            }
        }

        /// <summary>
        /// Move preview. Only handle 7 actually shifts the box.
        /// </summary>
        private void SetClipRangeRubber(Point vector)
        {
            if (viewportEntity==null)
            {
                rubber.Visible=false;
            }
            else
            {
                Box newBox=GetNewArea(vector, null);
                SetClipRangeRubber(newBox);
            }
        }

        /// <summary>
        /// Face-drag preview. Calls with 0d are used throughout to redraw the stored box, because a
        /// value that rounds to 0 returns EditBox unchanged.
        /// </summary>
        private void SetClipRangeRubber(double value)
        {
            if (viewportEntity==null)
            {
                rubber.Visible=false;
            }
            else
            {
                Box newBox=GetNewArea(value, null);
                SetClipRangeRubber(newBox);
            }
        }

        /// <summary>
        /// Every preview overload ends here. Without a viewport the rubber is hidden instead of
        /// showing a stale box.
        /// </summary>
        private void SetClipRangeRubber(Box box)
        {
            if (viewportEntity==null)
            {
                rubber.Visible=false;
            }
            else
            {

                rubber.SetBox(box);
                rubber.Visible=true;
            }
        }

        #endregion SetClipRangeRubber

        #region SetPanelHeight

        /// <summary>
        /// Loads the panels from the stored clip, but only while the box selector is active and a
        /// clip exists. Floor names and heights are given bottom-first, or top-first when
        /// reversedTopBottom is set, so the panel repeats the order the user typed. In every other
        /// state the height panel is disabled and cleared.
        /// </summary>
        private void SetPanelHeight()
        {
            ViewportClip editClip=this.EditClip;
            if (editClip!=null && this.SelectItem==selectViewportClipBox)
            {
                heightPanel.Enabled=true;

                ViewportClip.BoxItem editBoxItem=this.EditBoxItem;
                if (editBoxItem!=null)
                {
                    if (reversedTopBottom)
                    {
                        heightPanel.SetHeight(editBoxItem.BaseFloorName2, editBoxItem.BaseFloorName, editBoxItem.GetFloorTop(this.FloorHeightSetting), editBoxItem.GetFloorBottom(this.FloorHeightSetting));
                    }
                    else
                    {
                        heightPanel.SetHeight(editBoxItem.BaseFloorName, editBoxItem.BaseFloorName2, editBoxItem.GetFloorBottom(this.FloorHeightSetting), editBoxItem.GetFloorTop(this.FloorHeightSetting));
                    }
                    heightPanel.SetDetail(editBoxItem.Box);
                    if (contextPanel!=null)
                    {
                        if (reversedTopBottom)
                        {
                            contextPanel.SetHeight(editBoxItem.GetFloorTop(this.FloorHeightSetting), editBoxItem.GetFloorBottom(this.FloorHeightSetting));
                        }
                        else
                        {
                            contextPanel.SetHeight(editBoxItem.GetFloorBottom(this.FloorHeightSetting), editBoxItem.GetFloorTop(this.FloorHeightSetting));
                        }
                    }
                }

                targetPanel.SetClipPropertyToPanel(editClip);
                dispPanel.SetClipPropertyToPanel(editClip);
            }
            else
            {
                heightPanel.Enabled=false;
                heightPanel.SetHeight(null, null, 0, 0);
            }
        }

        #endregion SetPanelHeight

        #region SetOperationMessage

        /// <summary>
        /// Prompt for each selector. In box selection the text depends on whether a clip is already
        /// chosen, since handles can only be clicked then.
        /// </summary>
        private void SetOperationMessage()
        {
            if (this.SelectItem==selectViewportClipBox)
            {
                if (EditClip == null)
                {
                    OperationMessage="変更するクリップを指定します";
                }
                else
                {
                    OperationMessage="変更するクリップ､もしくは変更するハンドルをクリックします";
                }
            }
            else if (this.SelectItem==selectVectorOnAxis)
            {
                OperationMessage="変更する位置を指定します";
            }
            else if (this.SelectItem==selectAngle)
            {
                OperationMessage="回転角を指定します";
            }
            else if (this.SelectItem==selectVector)
            {
                OperationMessage="移動先を指定します";
            }
        }

        #endregion SetOperationMessage

        #region SetViewportClipBox

        /// <summary>
        /// Full refresh after the box changes. InitializeTracker must run before
        /// SetTrackerPosition, which only moves handles that already exist.
        /// </summary>
        private void SetViewportClipBox()
        {
            InitializeTracker();

            SetTrackerPosition();
            SetClipRangeRubber(0d);

            SetPanelHeight();

            targetPanel.Enabled=true;
            dispPanel.Enabled=true;
        }

        #endregion SetViewportClipBox

        #region GetNewAreas

        /// <summary>
        /// Validation only; the box itself is returned unchanged on every path, and callers decide
        /// from errs. No check runs while no box item is selected. A negative width, height or
        /// depth is an error. A width or height near zero is an error only when errs is given,
        /// while a zero depth is allowed as a flat clip.
        /// </summary>
        private Box GetNewArea(Box box, StringCollection errs)
        {
            if (EditBoxItem==null)
            {
                return box;
            }

            if (box.Width<0 || box.Height<0 || box.Depth<0)
            {
                if (errs!=null)
                {
                    errs.Add("縦・横・高さの値を0未満にすることはできません。");
                }

                return box;
            }
            else if ((Calc.IsNearZero(box.Width) || Calc.IsNearZero(box.Height)) && errs!=null)
            {
                errs.Add("高さ以外の値を0にすることはできません。");
                return box;
            }
            return box;
        }

        /// <summary>
        /// Rounds the vector to two decimals and moves the box only when handle 7 was clicked. For
        /// example, (0.004,0,0) rounds to empty and returns the stored box unchanged.
        /// </summary>
        private Box GetNewArea(Point vector, StringCollection errs)
        {
            Box newArea=EditBox;
            Point newVector=vector;
            newVector.Round(2);

            if (newVector.IsEmpty())
            {
                return newArea;
            }

            if (clickTrackerNo==7)
            {
                newArea.Move(newVector);
            }
            return newArea;
        }

        /// <summary>
        /// Rotates about the given normal by the angle, around the box's own centre: the box is
        /// moved so its centre is at the origin, rotated, and moved back. Only handle 6 rotates. An
        /// empty vector or a zero angle returns the stored box.
        /// </summary>
        private Box GetNewArea(Point normal, Point vector, double angle, StringCollection errs)
        {
            Box newArea=EditBox;

            if (!vector.IsEmpty() && !Calc.IsNearZero(angle))
            {
                if (clickTrackerNo==6)
                {
                    Matrix matrix=Matrix.RotationV(normal, angle);
                    Point oldCenter=newArea.Center;
                    Point vector1 = -oldCenter;
                    newArea.Move(vector1);
                    newArea.Rotate(matrix);
                    newArea.Move(oldCenter);
                }

                return newArea;
            }
            else
            {
                return newArea;
            }
        }

        private Box GetNewArea(double value, StringCollection errs)
        {
            Box newArea=EditBox;

            // The value is rounded to two decimals first. A drag of 0.004 therefore counts as no
            // change.
            double newValue=Calc.Round(value, 2);
            if (newValue==0)
            {
                return newArea;
            }

            Point oldCenter=newArea.get_PlaneCenter(clickTrackerNo);
            Rectangle plane=newArea.get_Plane(clickTrackerNo);
            Point normal=plane.Normal;

            // Handles 0 and 1, and any number not listed, change depth. The depth never goes below
            // 0: with depth 3 and value -5, the value is clamped to -3 and depth becomes 0. For
            // handle 1 the centre also moves by the whole value along the face normal; for handle
            // 0 it stays in place.
            switch (clickTrackerNo)
            {
                case 0:
                case 1:
                default:
                {
                    double depth=newArea.Depth;
                    if (depth+newValue<=0)
                    {
                        newValue=-depth;
                    }
                    newArea.Depth=depth+newValue;
                    if (clickTrackerNo==1)
                    {
                        Point offset=normal*newValue;
                        newArea.Center.op_AdditionAssignment(offset);
                    }
                    break;
                }
                // Handles 2 and 4 change height, and the centre moves by half the value along the
                // face normal so the opposite face stays put. For example, height 10 and value +4
                // give height 14 with the centre moved 2 toward the dragged face.
                case 2:
                case 4:
                {
                    double height=newArea.Height+newValue;
                    // Dragging through the opposite face collapses the height. A box that is
                    // already flat cannot lose a second dimension and reports an error. Otherwise
                    // it becomes a flat box on the opposite face: height takes the width, width
                    // takes the depth, and depth becomes 0. YVector is read before Normal and
                    // Vector are reassigned.
                    if (height<=0)
                    {
                        if (Calc.IsNearZero(newArea.Depth))
                        {
                            if (errs!=null)
                            {
                                errs.Add("複数方向の範囲を無限にすることはできません。");
                            }

                            return newArea;
                        }
                        else
                        {
                            Point normalV=newArea.Normal;
                            Point newCenter;
                            if (clickTrackerNo==2)
                            {
                                newCenter=newArea.get_PlaneCenter(4);
                                newArea.Center=newCenter;
                            }
                            else
                            {
                                newCenter=newArea.get_PlaneCenter(2);
                                newArea.Center=newCenter;
                            }

                            newArea.Height=newArea.Width;
                            newArea.Width=newArea.Depth;
                            newArea.Depth=0;

                            Point yVector=newArea.YVector;
                            newArea.Normal=yVector;
                            newArea.Vector=normalV;
                        }
                        return newArea;
                    }

                    newArea.Height=height;

                    Point offsetV=normal*newValue*0.5;
                    newArea.Center.op_AdditionAssignment(offsetV);
                    break;
                }
                // Handles 3 and 5 mirror handles 2 and 4 for width. A collapse turns the box into
                // a flat one: width takes the height, height takes the depth, the old Vector
                // becomes the normal, and the old YVector becomes the vector.
                case 3:
                case 5:
                {
                    double width=newArea.Width+newValue;
                    if (width<=0)
                    {
                        if (Calc.IsNearZero(newArea.Depth))
                        {
                            if (errs!=null)
                            {
                                errs.Add("複数方向の範囲を無限にすることはできません。");
                            }

                            return newArea;
                        }
                        else
                        {
                            Point vector=newArea.Vector;
                            Point newCenter;
                            if (clickTrackerNo==3)
                            {
                                newCenter=newArea.get_PlaneCenter(5);
                                newArea.Center=newCenter;
                            }
                            else
                            {
                                newCenter=newArea.get_PlaneCenter(3);
                                newArea.Center=newCenter;
                            }

                            newArea.Width=newArea.Height;
                            newArea.Height=newArea.Depth;
                            newArea.Depth=0;

                            Point yVector=newArea.YVector;
                            newArea.Vector=yVector;
                            newArea.Normal=vector;
                        }
                        return newArea;
                    }

                    newArea.Width=width;

                    Point offsetV=normal*newValue*0.5;
                    newArea.Center.op_AdditionAssignment(offsetV);
                    break;
                }
            }

            return newArea;
        }

        /// <summary>
        /// Builds a new box item from two floor names with offsets, using FloorHeightSetting to
        /// turn each into an absolute height. Returns null when no box is selected. Equal heights
        /// mean a flat clip at that height. Different heights keep the box geometry and only change
        /// the floor names and the top and bottom offsets.
        /// </summary>
        private ViewportClip.BoxItem GetNewArea(string floorName1, string floorName2, double height1, double height2, StringCollection errs)
        {
            Box editBox=EditBox;
            ViewportClip.BoxItem editBoxItem = EditBoxItem;
            if (editBoxItem==null)
            {
                return null;
            }

            double floorHeight1=this.FloorHeightSetting.GetHeight(floorName1, height1);
            double floorHeight2=this.FloorHeightSetting.GetHeight(floorName2, height2);

            ViewportClip.BoxItem newBoxItem=new ViewportClip.BoxItem();
            newBoxItem.Box=editBoxItem.Box;

            if (floorHeight1==floorHeight2)
            {
                // A box that is already flat cannot be flattened along a second direction. It gets
                // an error, and the item keeps the old box and names.
                if (editBox.Depth==0)
                {
                    if (errs!=null)
                    {
                        errs.Add("複数方向の範囲を無限にすることはできません。");
                    }
                }
                else
                {
                    if (reversedTopBottom)
                    {
                        newBoxItem.BaseFloorName2=floorName1;
                        newBoxItem.BaseFloorName=floorName2;
                    }
                    else
                    {
                        newBoxItem.BaseFloorName=floorName1;
                        newBoxItem.BaseFloorName2=floorName2;
                    }

                    // Finds the plane whose normal points most upward. A tie with the current best
                    // sets the index to -1. For example, Z values 0, 0, 1, 0, -1, 0 give -1 at
                    // plane 1, then plane 2 wins with 1, so maxIndex is 2.
                    double maxZ;
                    int maxIndex;
                    Rectangle rect=editBox.get_Plane(0);
                    double zValue=rect.Normal.Z;
                    maxZ=zValue;
                    maxIndex=0;
                    for (int i=1; i<6; i++)
                    {
                        Rectangle plane=editBox.get_Plane(i);
                        zValue=plane.Normal.Z;
                        if (Calc.IsNearValue(zValue, maxZ))
                        {
                            maxIndex=-1;
                        }
                        else if (zValue>maxZ)
                        {
                            maxIndex=i;
                            maxZ=zValue;
                        }
                    }

                    // When a side plane (2 to 5) is the uppermost, the box is turned so its depth
                    // becomes width or height and the depth axis points sideways. The centre is
                    // shifted by half the old depth. With maxIndex 0, 1 or -1 the orientation is
                    // kept.
                    if (maxIndex>=2)
                    {
                        Point vector=editBox.Vector;
                        Point normal=editBox.Normal;
                        Point yVector=editBox.YVector;
                        double spreadDepth=editBox.Depth;
                        double halfDepth=spreadDepth*0.5;
                        Point offsetV;
                        switch (maxIndex)
                        {
                            case 3:
                            case 5:
                            {
                                editBox.Width=spreadDepth;
                                editBox.Normal=vector;
                                editBox.Vector=normal;

                                offsetV=editBox.Vector*halfDepth;
                                editBox.Center.op_AdditionAssignment(offsetV);
                                break;
                            }
                            case 2:
                            case 4:
                            {
                                editBox.Height=spreadDepth;
                                editBox.Normal=yVector;

                                Point offset=editBox.YVector*halfDepth;
                                editBox.Center.op_SubtractionAssignment(offset);

                                break;
                            }
                        }
                    }

                    // The flat box is placed at the first floor height with depth 0. Since the
                    // heights are equal, either height would give the same result.
                    editBox.Center.Z=floorHeight1;

                    editBox.Depth=0;
                    newBoxItem.Box=editBox;
                }
            }
            else
            {
                // The lower height always becomes BaseFloorName and the bottom offset. For
                // example, heights 3000 and 0 set reversedTopBottom, so floorName1 is stored as
                // BaseFloorName2 and height1 as the top.
                reversedTopBottom=floorHeight1>floorHeight2;
                if (reversedTopBottom)
                {
                    newBoxItem.BaseFloorName2=floorName1;
                    newBoxItem.BaseFloorName=floorName2;
                    newBoxItem.SetFloorTop(this.FloorHeightSetting, height1);
                    newBoxItem.SetFloorBottom(this.FloorHeightSetting, height2);
                }
                else
                {
                    newBoxItem.BaseFloorName=floorName1;
                    newBoxItem.BaseFloorName2=floorName2;
                    newBoxItem.SetFloorBottom(this.FloorHeightSetting, height1);
                    newBoxItem.SetFloorTop(this.FloorHeightSetting, height2);
                }
            }

            return newBoxItem;
        }

        #endregion GetNewAreas

        #region UpdateSectionViewMark

        /// <summary>
        /// Each section view mark linked to the viewport recomputes itself from the new clip. Marks
        /// that report false are collected and deleted in a single call.
        /// </summary>
        private void UpdateSectionViewMark()
        {
            if (viewportEntity!=null)
            {
                Databases.DbEntities list=new Databases.DbEntities();
                foreach (uint id in viewportEntity.SectionViewMarkIDs)
                {
                    SectionViewMark sectionViewMark=this.FindEntity(id) as SectionViewMark;
                    if (sectionViewMark!=null)
                    {
                        if (sectionViewMark.UpdateForViewportClip()==false)
                        {
                            list.Add(sectionViewMark);
                        }
                    }

                }

                if (list.Count!=0)
                {
                    DeleteEntities(list);
                }
            }
        }

        #endregion UpdateSectionViewMark

        #region ViewportClipSetButton_ButtonClick

        /// <summary>
        /// Starts the clip-set command. In context mode the selector's viewport ID is appended
        /// after ".ViewMenu|", so the new command opens on the same viewport.
        /// </summary>
        private void ViewportClipSetButton_ButtonClick(object sender, EventArgs e)
        {
            string command="Cmd.Drawing.ViewportClipSet";

            uint viewportID = this.selectViewportClipBox.ViewportID;

            if (viewportID!=0)
            {
                command = command + string.Format(".ViewMenu|{0}", viewportID);
            }

            Application.MainForm.OnCommand(command);
        }

        #endregion ViewportClipSetButton_ButtonClick

        #region ViewportClipDivideButton_ButtonClick

        /// <summary>
        /// Starts the clip-divide command. It appends the selector's viewport ID, or else the
        /// edited entity's ID, plus the box index when one is chosen. The fallback path appends the
        /// ID without the ".ViewMenu" part.
        /// </summary>
        private void ViewportClipDivideButton_ButtonClick(object sender, EventArgs e)
        {
            string command="Cmd.Drawing.ViewportClipDivide";

            uint viewportID = this.selectViewportClipBox.ViewportID;

            if (viewportID!=0)
            {
                command = command + string.Format(".ViewMenu|{0}", viewportID);

                int viewportClipBoxIndex = this.indexClipBox;
                if (viewportClipBoxIndex != -1)
                {
                    command = command + string.Format("|{0}", viewportClipBoxIndex);
                }
            }
            else
            {
                ValleLia.Entities.Drawing.Viewport viewport=this.viewportEntity;
                if (viewport!=null)
                {
                    uint viewportID2=viewport.ID;
                    command = command + string.Format("|{0}", viewportID2);

                    int viewportClipBoxIndex = this.indexClipBox;
                    if (viewportClipBoxIndex != -1)
                    {
                        command = command + string.Format("|{0}", viewportClipBoxIndex);
                    }
                }
            }

            Application.MainForm.OnCommand(command);
        }

        #endregion ViewportClipDivideButton_ButtonClick

        #region ViewportClipResetButton_ButtonClick

        /// <summary>
        /// Starts the clip-reset command, passing the context viewport ID after
        /// ".ViewMenu.RibbonMenu|" when there is one.
        /// </summary>
        private void ViewportClipResetButton_ButtonClick(object sender, EventArgs e)
        {
            string command="Cmd.Drawing.ViewportClipReset";

            uint viewportID = this.selectViewportClipBox.ViewportID;

            if (viewportID!=0)
            {
                command = command + string.Format(".ViewMenu.RibbonMenu|{0}", viewportID);
            }

            Application.MainForm.OnCommand(command);
        }

        #endregion ViewportClipResetButton_ButtonClick


    }
}
