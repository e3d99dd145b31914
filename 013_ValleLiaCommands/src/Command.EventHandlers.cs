/*
 * Routes drawing-panel input, ribbon operations and lifecycle calls either to the current
 * selection item or to virtual hooks that subclasses override. Static entry points create commands
 * and query their status by reflection from a command id array: cmd[1] names both the assembly and
 * the namespace segment, and cmd[2] names the type. The run methods set document and database,
 * call OnInitialize, and then wrap OnStart/OnEnd. For commands that are not sub-commands, Start
 * and End pair BeginBackup with EndBackup. End clears document and database, so they must be set
 * again before the instance is reused. Mouse and key events check the layer first and give
 * CurrentSelectItem priority over the command's own hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Document = ValleLia.Databases.Document;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// Nothing is cached: each read builds a fresh CommandStatus, asks the main form to fill it
        /// for the fixed command key, and returns its Checked flag.
        /// </summary>
        public bool IsShowSelectedHvacMeasurePanelForDuctulator
        {
            get
            {
                CommandStatus status = new CommandStatus();
                Application.MainForm.OnCommandStatus("Main.HvacMeasureBar||Ductulator", status);
                bool result = status.Checked;
                return result;
            }
        }

        #region オーバーライド可能な処理

        public virtual void OnStart() { }

        public virtual void OnEnd() { }

        /// <summary>
        /// The default returns true. Cancel() closes the context form and then returns this value
        /// unchanged to its caller.
        /// </summary>
        public virtual bool OnCancel()
        {
            return true;
        }

        public virtual void OnStop() { }

        /// <summary>
        /// Restart calls this after re-adding the rubber items and trackers. By default it replays
        /// the option-settings hook and then the current-layout hook, so overrides of either also
        /// run on restart.
        /// </summary>
        public virtual void OnRestart()
        {
            OnOptionSettingsChanged();
            OnCurrentLayoutChanged();
        }

        public virtual void OnModeChanged() { }

        public virtual void OnEnter() { }

        public virtual void OnEnterStatus(CommandStatus status) { }

        public virtual void OnBack() { }

        public virtual void OnBackStatus(CommandStatus status) { }

        public virtual void OnDoubleClick(DrawingPanel drawingPanel, Point point) { }

        /// <summary>
        /// Builds a context form at the clicked point and hooks its Closed event to
        /// Closed_ContextForm. It lets subclasses fill the form, may move the cursor onto it, shows
        /// it owned by the panel's form, and finally adds a ContextBar when entities are selected.
        /// </summary>
        public virtual void OnContext(DrawingPanel drawingPanel, Point point)
        {
            // The form's Location is in screen coordinates, so the panel-relative point is
            // converted first.
            contextFormStartPoint = drawingPanel.PointToScreen(point);
            contextForm = new ContextForm();
            contextForm.Location = contextFormStartPoint;
            contextForm.Closed += new EventHandler(Closed_ContextForm);
            // Subclass items are added only when no spuit is active and the layer check passes;
            // otherwise the form gets at most the ContextBar added below.
            if (spuitItem == null && IsLayerSelectedOrDisable())
                OnShownContextForm(contextForm);
            contextForm.UpdateBounds();
            if (Application.StaticSettings.MoveMouseCursorOnContextForm)
            {
                Point location = contextForm.Location;
                // The 22 by 11 offset is in logical units and is converted through DpiHelper, so
                // the cursor lands at the same logical spot inside the form at any display
                // scaling.
                location.Offset(Application.DpiHelper.ToDevice(22), Application.DpiHelper.ToDevice(11));
                Cursor.Position = location;
            }
            contextForm.Show(drawingPanel.ParentForm);

            SelectEntity selectEntity = selectItem as SelectEntity;
            // The count includes external entities, so the bar appears when at least one entity is
            // selected, internal or external.
            if (selectEntity != null && selectEntity.Count + selectEntity.ExternalCount > 0)
            {
                ContextBar contextBar = new ContextBar();
                contextBar.SetParent(contextForm);
                contextBar.SetupButton(selectEntity);
                contextBar.Show(contextForm);
            }
        }

        public virtual void OnShownContextForm(ContextForm contextForm) { }

        public virtual void OnUpdateTracker() { }

        public virtual void OnMouseDown(DrawingPanel drawingPanel, Point point) { }

        public virtual void OnMouseDrag(DrawingPanel drawingPanel, Point point) { }

        public virtual void OnMouseUp(DrawingPanel drawingPanel, Point point) { }

        /// <summary>
        /// The default hides the panel's tooltip on every move; an override that does not call base
        /// leaves any shown tooltip in place.
        /// </summary>
        public virtual void OnMouseMove(DrawingPanel drawingPanel, Point point)
        {
            if (drawingPanel != null)
                drawingPanel.HideToolTip();
        }

        public virtual void OnMouseLeave(DrawingPanel drawingPanel) { }

        public virtual void OnMouseHover(DrawingPanel drawingPanel) { }

        public virtual void OnMouseDragingRightDown(DrawingPanel drawingPanel, Point point) { }

        public virtual void OnSetCursor(DrawingPanel drawingPanel, Point point)
        {
            drawingPanel.Cursor = Application.Cursors["Default"];
        }

        public virtual void OnOperation(string operation, string value) { }

        public virtual void OnOperationStatus(string operation, CommandStatus status) { }

        public virtual void OnOperationDropDown(string operation, Rectangle bounds) { }

        /// <summary>
        /// Returning true by default accepts every entity offered for selection.
        /// </summary>
        public virtual bool OnSelectingEntity(DbEntity entity)
        {
            return true;
        }

        public virtual DbEntities OnSelectTogetherEntity(DbEntity entity, bool cancel)
        {
            return null;
        }

        public virtual void OnSelectChangedEntity() { }

        public virtual void OnChangedTrackerParam() { }

        public virtual void OnUpdateInterferencePanel() { }

        public virtual void OnUpdateMarkerPanel() { }

        public virtual void OnBlankClicked() { }

        public virtual void OnMoveSpace(SelectedSpace tempItem) { }

        public virtual void OnLeaveSpace() { }

        public virtual void OnSelectSpace(SelectedSpace item) { }

        public virtual bool OnSelectingSpace(SelectedSpace tempItem)
        {
            return true;
        }

        public virtual void OnSelectTracker(SelectedTracker item) { }

        public virtual void OnMoveViewport(SelectedViewport tempItem) { }

        public virtual void OnLeaveViewport() { }

        public virtual void OnSelectViewport(SelectedViewport item) { }

        public virtual void OnMoveViewportClipBox(SelectedViewportClipBox tempItem) { }

        public virtual void OnLeaveViewportClipBox() { }

        public virtual void OnSelectViewportClipBox(SelectedViewportClipBox item) { }

        public virtual void OnMovePoint(SelectedPoint tempItem) { }

        public virtual void OnLeavePoint() { }

        public virtual bool OnSelectingPoint(SelectedPoint tempItem)
        {
            return true;
        }

        public virtual void OnSelectChangedPoint() { }

        public virtual void OnMoveAngle(SelectedAngle tempItem) { }

        public virtual void OnLeaveAngle() { }

        public virtual void OnSelectAngle(SelectedAngle item) { }

        public virtual void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem) { }

        public virtual void OnLeaveAngleOnPlane() { }

        public virtual void OnSelectAngleOnPlane(SelectedAngleOnPlane item) { }

        public virtual void OnMoveVector(SelectedVector tempItem) { }

        public virtual void OnLeaveVector() { }

        public virtual void OnSelectVector(SelectedVector item) { }

        public virtual void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem) { }

        public virtual void OnLeaveVectorOnAxis() { }

        public virtual void OnSelectVectorOnAxis(SelectedVectorOnAxis item) { }

        public virtual void OnMoveVectorOnPlane(SelectedVectorOnPlane tempItem) { }

        public virtual void OnLeaveVectorOnPlane() { }

        public virtual void OnSelectVectorOnPlane(SelectedVectorOnPlane item) { }

        public virtual void OnMoveScale(SelectedScale tempItem) { }

        public virtual void OnLeaveScale() { }

        public virtual void OnSelectScale(SelectedScale item) { }

        public virtual void OnMoveSearchPoint(SelectedSearchPoint tempItem) { }

        public virtual void OnLeaveSearchPoint() { }

        public virtual void OnSelectSearchPoint(SelectedSearchPoint item) { }

        public virtual void OnMoveLine(SelectedLine tempItem) { }

        public virtual void OnLeaveLine() { }

        public virtual void OnSelectChangedLine() { }

        public virtual bool OnSpuitingEntity(string key, DbEntity entity)
        {
            return true;
        }

        public virtual void OnSpuitedEntity(string key, DbEntity entity) { }

        public virtual void OnCancelSpuitEntity(string key) { }

        public virtual bool OnSpuitingEntityHeight(string key, DbEntity entity)
        {
            return true;
        }

        public virtual void OnSpuitedEntityHeight(string key, string baseFloorName, double height) { }

        public virtual void OnCancelSpuitEntityHeight(string key) { }

        public virtual void OnSpuitedHeight(string key, double height) { }

        public virtual void OnCancelSpuitHeight(string key) { }

        public virtual void OnSpuitedDistance(string key, double distance) { }

        public virtual void OnCancelSpuitDistance(string key) { }

        public virtual void OnSpuitedLine(string key, SelectedLine item) { }

        public virtual void OnCancelSpuitLine(string key) { }

        public virtual void OnDrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource) { }

        public virtual void OnDrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics) { }

        public virtual void OnLayerChanged() { }

        public virtual void OnLayerMaskStateChanged() { }

        public virtual void OnDesignChanged(DesignPanel.DesignItemType type) { }

        public virtual void OnDrawingPlaneChanged(uint id) { }

        public virtual void OnOptionSettingsChanged() { }

        /// <summary>
        /// Passes the checked IDs to every control on the ribbon page that implements
        /// IReflectableChildPanel. The field is copied to a local so the null test and the loop use
        /// the same page.
        /// </summary>
        public virtual void OnOptionSettingsReflected(StringCollection checkedIDs)
        {
            RibbonPage page = ribbonPage;
            if (page != null)
            {
                foreach (IReflectableChildPanel childPanel in page.GetControls().OfType<IReflectableChildPanel>())
                    childPanel.ReflectParameters(checkedIDs);
            }
        }

        public virtual void OnInterferenceSettingsChanged() { }

        /// <summary>
        /// By default layout creation is delegated to CreateLayout with the same arguments.
        /// </summary>
        public virtual void OnCreateLayout(CreateLayoutArgs e)
        {
            CreateLayout(e);
        }

        public virtual void OnCurrentLayoutChanged() { }

        public virtual void OnCurrentViewportChanged() { }

        public virtual void OnChangeFlag() { }

        public virtual void OnNext() { }

        public virtual void OnPrev() { }

        public virtual void OnTrackerMouseEnter(Tracker tracker) { }

        public virtual void OnTrackerMouseLeave(Tracker tracker) { }

        public virtual void OnSetHvacSize(string[] args) { }

        public virtual void OnSetHvacSizeStatus(string[] args, CommandStatus status) { }

        public virtual void OnEntityTreeAfterSelect() { }

        public virtual void OnSetParameter(string paramID, string value) { }

        public virtual void OnSetPoint(string paramID, string value) { }

        /// <summary>
        /// Null means the command supplies no tooltip text of its own.
        /// </summary>
        public virtual string GetToolTipText()
        {
            return null;
        }

        #endregion

        #region コマンド入口処理

        /// <summary>
        /// Returns null after showing an error box when creation fails. The namespace string
        /// doubles as the assembly name. For example, cmd {"A","Hvac","Draw"} loads type
        /// "ValleLia.Commands.Hvac.Draw" from assembly "ValleLia.Commands.Hvac"; cmd[0] is not
        /// used.
        /// </summary>
        public static Command CreateInstance(string[] cmd)
        {
            Command command = null;

            // cmd must have at least three parts: these index reads happen before the try, so a
            // short array is not caught below.
            string nameSpace = "ValleLia.Commands." + cmd[1];
            string typeName = nameSpace + "." + cmd[2];
            try
            {
                // The cast is inside the try, so a type that is not a Command is reported the same
                // way as a missing assembly or type.
                command = (Command)AppDomain.CurrentDomain.CreateInstanceAndUnwrap(nameSpace, typeName);
            }
            catch (Exception ex)
            {
                string message = string.Format("コマンド（{0}）の作成ができませんでした。\n{1}", typeName, ex.Message);
                Application.MessageBox.Show(message, "システムエラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                command = null;
            }

            return command;
        }

        /// <summary>
        /// Returns false when cmd is too short, the type cannot be found, or the type has no public
        /// static OnCommandStatus in one of the forms the commands declare; true means the status
        /// method was invoked. The five-argument form is asked first; then the shorter forms:
        /// (string[] cmd, SelectEntity, CommandStatus), (SelectEntity, string[] cmd, CommandStatus),
        /// (string cmd3, SelectEntity, CommandStatus) with the command's fourth part (cmd[3], ""
        /// when none), (SelectEntity, bool ductMode, CommandStatus) with whether that part is
        /// "Duct", and (SelectEntity, CommandStatus).
        /// </summary>
        public static bool OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
        {
            if (cmd.Length < 3)
                return false;

            string nameSpace = "ValleLia.Commands." + cmd[1];
            string typeName = nameSpace + "." + cmd[2];
            // This uses the same convention as CreateInstance, with the namespace doubling as the
            // assembly name. With this overload, Type.GetType returns null rather than throwing
            // when the type is not found.
            string typeNameWithNamespace = typeName + ", " + nameSpace;
            Type type = Type.GetType(typeNameWithNamespace);
            if (type == null)
                return false;

            Type[] types = new Type[] {
                typeof(string[]),
                typeof(string[]),
                typeof(Database),
                typeof(SelectEntity),
                typeof(CommandStatus)
            };

            // The match needs these exact parameter types on a public static method; instance
            // methods or differently typed parameters are not found.
            MethodInfo methodInfo = type.GetMethod("OnCommandStatus", BindingFlags.Public | BindingFlags.Static, null, types, null);
            if (methodInfo != null)
            {
                object[] parameters = new object[] {
                    cmd,
                    args,
                    database,
                    selectEntity,
                    status
                };

                methodInfo.Invoke(null, parameters);
                return true;
            }

            // The fourth part of the id is optional; for {"A","Hvac","Draw"} it is "", so the bool
            // form would receive false.
            string cmd3 = (cmd.Length >= 4) ? cmd[3] : "";
            // Both argument sets are built up front. shortForms[i] holds the arguments for the
            // signature in shortTypes[i], so the two arrays must stay parallel and in the same
            // order.
            object[][] shortForms = new object[][] {
                new object[] { cmd, selectEntity, status },
                new object[] { selectEntity, cmd, status },
                new object[] { cmd3, selectEntity, status },
                new object[] { selectEntity, cmd3 == "Duct", status },
                new object[] { selectEntity, status },
            };
            Type[][] shortTypes = new Type[][] {
                new Type[] { typeof(string[]), typeof(SelectEntity), typeof(CommandStatus) },
                new Type[] { typeof(SelectEntity), typeof(string[]), typeof(CommandStatus) },
                new Type[] { typeof(string), typeof(SelectEntity), typeof(CommandStatus) },
                new Type[] { typeof(SelectEntity), typeof(bool), typeof(CommandStatus) },
                new Type[] { typeof(SelectEntity), typeof(CommandStatus) },
            };
            // The first signature the type declares wins. A type declaring several of these forms
            // only ever has the earliest one in this list invoked.
            for (int i = 0; i < shortForms.Length; i++)
            {
                methodInfo = type.GetMethod("OnCommandStatus", BindingFlags.Public | BindingFlags.Static, null, shortTypes[i], null);
                if (methodInfo != null)
                {
                    methodInfo.Invoke(null, shortForms[i]);
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region コマンドの実行方法

        /// <summary>
        /// Prepares the command for interactive use. Returns false when OnInitialize rejects it,
        /// after removing any rubber items, trackers and panels it created. On that path document
        /// and database stay assigned.
        /// </summary>
        public bool Initialize(string[] cmd, string[] args, Document document, Database database, SelectEntity selectEntity)
        {
            this.document = document;
            this.database = database;
            if (cmd != null)
                this.id = string.Join(".", cmd);

            if (selectEntity != null)
            {
                // The shared selection is reset for this command: its mode is cleared, external
                // entities are dropped unless this command allows them, and new picks are
                // appended.
                selectEntity.ClearMode();
                if (EnabledSelectExternal == false)
                    selectEntity.ClearExternal();
                selectEntity.EnabledSelectExternal = EnabledSelectExternal;
                selectEntity.AppendMode = true;
            }

            if (OnInitialize(cmd, args, selectEntity) == false)
            {
                ClearRubberItem();
                ClearTracker();
                ClearPanel();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the whole command without interaction through Start and End, so the backup pair and
        /// cleanup happen as in normal use. Returns BatchError afterwards. On a failed
        /// initialisation it returns BatchError if that is non-zero, otherwise -1, so callers see a
        /// non-zero code for every failure set there.
        /// </summary>
        public int BatchRun(string[] cmd, string[] args, Document document, Database database)
        {
            runType = RunTypes.Batch;

            this.document = document;
            this.database = database;
            if (cmd != null)
                this.id = string.Join(".", cmd);

            if (OnInitialize(cmd, args, null) == false)
            {
                ClearRubberItem();
                ClearTracker();
                ClearPanel();
                return BatchError != 0 ? BatchError : -1;
            }

            Start();
            End();
            return this.BatchError;
        }

        /// <summary>
        /// Calls OnStart and OnEnd directly, bypassing Start/End. There is no backup, no
        /// message-stock clearing, and no rubber, tracker or panel cleanup. Document and database
        /// are cleared only after a successful run.
        /// </summary>
        public bool InterruptRun(string[] cmd, string[] args, Document document, Database database)
        {
            runType = RunTypes.Interrupt;

            this.document = document;
            this.database = database;
            if (cmd != null)
                this.id = string.Join(".", cmd);

            if (OnInitialize(cmd, args, null) == false)
                return false;

            OnStart();
            OnEnd();

            this.document = null;
            this.database = null;

            return true;
        }

        /// <summary>
        /// No document is set on this path, so hooks must work from the database alone. The backup
        /// pair is always opened here, whether or not IsSubCommand is set.
        /// </summary>
        public bool ExternalRun(string[] cmd, string[] args, Database database)
        {
            runType = RunTypes.External;

            this.database = database;
            if (cmd != null)
                this.id = string.Join(".", cmd);

            if (OnInitialize(cmd, args, null) == false)
                return false;

            Application.Message.Stock.Clear();
            database.BeginBackup(this.Name);
            OnStart();
            OnEnd();
            // this.database is the same object passed in above, so the backup is closed on the
            // database it was opened on.
            this.database.EndBackup(true, false, false);
            Application.Message.Stock.Clear();

            this.database = null;

            return true;
        }

        /// <summary>
        /// Sub-commands skip BeginBackup so their changes fall inside the parent command's backup;
        /// End skips EndBackup on the same condition, so the two stay paired.
        /// </summary>
        public void Start()
        {
            Application.Message.Stock.Clear();
            if (this.IsSubCommand == false)
                database.BeginBackup(this.Name);
            OnStart();
        }

        /// <summary>
        /// The order matters. The context form is closed before OnEnd. OnEnd still sees the
        /// selection, rubber items and trackers, which are removed only afterwards. EndBackup
        /// follows that cleanup.
        /// </summary>
        public void End()
        {
            CloseContextForm();
            OnEnd();
            this.SelectItem = null;
            ClearRubberItem();
            ClearTracker();
            ClearPanel();
            if (this.IsSubCommand == false)
                database.EndBackup(true, false, false);
            if (DelayUpdateEntityTree)
                ((ValleLia.Drawing.Document)this.document).EntityTreePanel.UpdatePanel();
            Application.Message.Stock.Clear();

            document = null;
            database = null;
        }

        public bool Cancel()
        {
            CloseContextForm();
            return OnCancel();
        }

        /// <summary>
        /// Removes rubber items and trackers from the document after OnStop but keeps them in this
        /// command's lists, so Restart can add the same objects back.
        /// </summary>
        public void Stop()
        {
            OnStop();

            foreach (IRubberItem rubberItem in rubberItems.List)
                ((ValleLia.Drawing.Document)document).RemoveRubberItem(rubberItem);
            foreach (Tracker tracker in trackers.List)
                ((ValleLia.Drawing.Document)document).RemoveTracker(tracker);
        }

        public void Restart()
        {
            // These are re-added before OnRestart, so the hook sees the command's rubber items and
            // trackers in place.
            foreach (IRubberItem rubberItem in rubberItems.List)
                ((ValleLia.Drawing.Document)document).AddRubberItem(rubberItem);
            foreach (Tracker tracker in trackers.List)
                ((ValleLia.Drawing.Document)document).AddTracker(tracker);

            OnRestart();
        }

        public void Activated()
        {
            SelectItem item = selectItem;
            if (item != null)
                item.Activated();
        }

        /// <summary>
        /// selectItem must be null or a SelectEntity; any other type fails at the direct cast.
        /// </summary>
        public void ReSelectByObjectStart()
        {
            SelectEntity selectEntity = (SelectEntity)this.selectItem;
            if (selectEntity != null)
            {
                selectEntity.ReSelecting();
                // For a command entered from an object selection, an empty re-selection ends the
                // command with a warning instead of running it.
                if (selectEntity.Count + selectEntity.ExternalCount <= 0 && this.EnterByObjectStart)
                {
                    Application.MessageBox.ShowWarning("処理可能な要素が選択されていません。", this.Name);
                    CommandEnd();
                    return;
                }
                this.OnSelectChangedEntity();
                // OnEnter runs only while the database is still set, i.e. when nothing above has
                // ended the command and cleared it.
                if (this.database != null && this.EnterByObjectStart)
                    this.OnEnter();
            }
        }

        #endregion

        #region 図面パネルイベント処理

        /// <summary>
        /// MouseDown is the only input handler that tells the user about a failed layer check; the
        /// other handlers return silently.
        /// </summary>
        public void MouseDown(DrawingPanel drawingPanel, Point point)
        {
            if (!IsLayerSelectedOrDisable())
            {
                Application.MessageBox.ShowError("レイヤーが設定されていません。");
                return;
            }

            SelectItem item = CurrentSelectItem;
            if (item != null)
            {
                // In the viewport bar, a selection item working in Object drawing mode gets no
                // input. The same test appears in the other mouse handlers and shows the "No"
                // cursor in SetCursor.
                if (drawingPanel.IsViewportBar && item.GetSelectDrawingMode() == DrawingMode.Object)
                    return;

                // When a selection item is active it consumes the event, and the command's own
                // OnMouseDown is not called.
                item.MouseDown(drawingPanel, point);
                return;
            }

            OnMouseDown(drawingPanel, point);
        }

        public void MouseDrag(DrawingPanel drawingPanel, Point point)
        {
            if (!IsLayerSelectedOrDisable())
                return;

            SelectItem item = CurrentSelectItem;
            if (item != null)
            {
                if (drawingPanel.IsViewportBar && item.GetSelectDrawingMode() == DrawingMode.Object)
                    return;

                item.MouseDrag(drawingPanel, point);
                return;
            }

            OnMouseDrag(drawingPanel, point);
        }

        public void MouseUp(DrawingPanel drawingPanel, Point point)
        {
            if (!IsLayerSelectedOrDisable())
                return;

            SelectItem item = CurrentSelectItem;
            if (item != null)
            {
                if (drawingPanel.IsViewportBar && item.GetSelectDrawingMode() == DrawingMode.Object)
                    return;

                item.MouseUp(drawingPanel, point);
                return;
            }

            OnMouseUp(drawingPanel, point);
        }

        public void MouseMove(DrawingPanel drawingPanel, Point point)
        {
            if (!IsLayerSelectedOrDisable())
                return;

            SelectItem item = CurrentSelectItem;
            if (item != null)
            {
                if (drawingPanel.IsViewportBar && item.GetSelectDrawingMode() == DrawingMode.Object)
                    return;

                item.MouseMove(drawingPanel, point);
                return;
            }

            OnMouseMove(drawingPanel, point);
        }

        /// <summary>
        /// While a context form is open, leave events are dropped, so moving the pointer onto that
        /// form does not reach the selection item or OnMouseLeave.
        /// </summary>
        public void MouseLeave(DrawingPanel drawingPanel)
        {
            if (contextForm != null)
                return;

            if (!IsLayerSelectedOrDisable())
                return;

            SelectItem item = CurrentSelectItem;
            if (item != null)
            {
                if (drawingPanel.IsViewportBar && item.GetSelectDrawingMode() == DrawingMode.Object)
                    return;

                item.MouseLeave(drawingPanel);
                return;
            }

            OnMouseLeave(drawingPanel);
        }

        /// <summary>
        /// Unlike the other mouse handlers, hover has no viewport-bar check and reaches the
        /// selection item in any drawing mode.
        /// </summary>
        public void MouseHover(DrawingPanel drawingPanel)
        {
            if (!IsLayerSelectedOrDisable())
                return;

            SelectItem item = CurrentSelectItem;
            if (item != null)
                item.MouseHover(drawingPanel);
            else
                OnMouseHover(drawingPanel);
        }

        public void MouseDragingRightDown(DrawingPanel drawingPanel, Point point)
        {
            if (!IsLayerSelectedOrDisable())
                return;

            SelectItem item = CurrentSelectItem;
            if (item != null)
            {
                if (drawingPanel.IsViewportBar && item.GetSelectDrawingMode() == DrawingMode.Object)
                    return;
                item.MouseDragingRightDown(drawingPanel, point);
            }
            else
                OnMouseDragingRightDown(drawingPanel, point);
        }

        /// <summary>
        /// Double-clicks always go to the command hook, never to the selection item.
        /// </summary>
        public void DoubleClick(DrawingPanel drawingPanel, Point point)
        {
            if (!IsLayerSelectedOrDisable())
                return;

            OnDoubleClick(drawingPanel, point);
        }

        /// <summary>
        /// There is no layer check here; OnContext does its own, limited to whether subclass items
        /// are added.
        /// </summary>
        public void Context(DrawingPanel drawingPanel, Point point)
        {
            this.OnContext(drawingPanel, point);
        }

        /// <summary>
        /// Keys reach only an active selection item; with none, the key is ignored because there is
        /// no command-level key hook.
        /// </summary>
        public void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e)
        {
            if (!IsLayerSelectedOrDisable())
                return;

            SelectItem item = CurrentSelectItem;
            if (item != null)
                item.KeyDown(drawingPanel, e);
        }

        public void KeyPress(DrawingPanel drawingPanel, KeyPressEventArgs e)
        {
            if (!IsLayerSelectedOrDisable())
                return;

            SelectItem item = CurrentSelectItem;
            if (item != null)
                item.KeyPress(drawingPanel, e);
        }

        public void SetCursor(DrawingPanel drawingPanel, Point point)
        {
            SelectItem item = CurrentSelectItem;
            if (item != null)
            {
                if (drawingPanel.IsViewportBar && item.GetSelectDrawingMode() == DrawingMode.Object)
                    drawingPanel.Cursor = Application.Cursors["No"];
                else
                    item.SetCursor(drawingPanel, point);
            }
            else
            {
                OnSetCursor(drawingPanel, point);
            }
        }

        /// <summary>
        /// "No" is returned when no selection item is active; otherwise the item chooses the cursor
        /// key.
        /// </summary>
        public string GetShadingSelectCursorKey()
        {
            SelectItem item = CurrentSelectItem;
            if (item == null)
                return "No";
            string result = item.GetShadingSelectCursorKey();
            return result;
        }

        #endregion

        #region フォーム イベント処理

        /// <summary>
        /// Resolves an operation in priority order: the spuit operations start a spuit, ChangeFlag
        /// goes to OnChangeFlag when enabled, and Next/Prev go to the command when the selection
        /// item does not claim them. Everything else goes to the item or to OnOperation.
        /// </summary>
        public void Operation(string operation, string value)
        {
            if (operation == "SpuitHeight")
            {
                StartSpuitHeight();
                return;
            }
            else if (operation == "SpuitDistance")
            {
                StartSpuitDistance();
                return;
            }
            else 
            {
                if (operation == "ChangeFlag")
                {
                    if (EnabledChangeFlag)
                    {
                        OnChangeFlag();
                        return;
                    }
                    // When change-flag is disabled, ChangeFlag is treated as Next from here on,
                    // including when it reaches the item or OnOperation.
                    operation = "Next";
                }

                if (EnabledNextPrev)
                {
                    if (operation == "Next" || operation == "Prev")
                    {
                        // The selection item is asked first. For example, with EnabledNextPrev
                        // true, a "Prev" that the item does not report enabled runs OnPrev; if the
                        // item reports it enabled, "Prev" falls through to item.Operation below.
                        CommandStatus status = new CommandStatus();

                        SelectItem item = CurrentSelectItem;
                        if (item != null)
                            item.OperationStatus(operation, status);

                        if (status.Enabled == false)
                        {
                            if (operation == "Next")
                                OnNext();
                            else
                                OnPrev();
                            return;
                        }
                    }
                }

                {
                    SelectItem item = CurrentSelectItem;
                    if (item != null)
                        item.Operation(operation, value);
                    else
                        OnOperation(operation, value);
                }
            }
        }

        /// <summary>
        /// Mirrors the routing in Operation so button states match what a press would do. Spuit
        /// operations are always enabled, and ChangeFlag is rewritten to Next when change-flag is
        /// disabled.
        /// </summary>
        public void OperationStatus(string operation, CommandStatus status)
        {
			if (operation == "SpuitHeight" || operation == "SpuitDistance")
            {
                status.Enabled = true;
            }
            else
            {
                if (operation == "ChangeFlag")
                {
                    if (this.EnabledChangeFlag)
                    {
                        status.Enabled = true;
                        return;
                    }
                    operation = "Next";
                }

                if (this.EnabledNextPrev)
                {
                    if (operation == "Next" || operation == "Prev")
                    {
                        // Next/Prev show as enabled whenever EnabledNextPrev is set, because
                        // Operation then handles them either through OnNext/OnPrev or through the
                        // selection item.
                        status.Enabled = true;
                        return;
                    }
                }

                SelectItem item = CurrentSelectItem;
                if (item != null)
                    item.OperationStatus(operation, status);
                else
                    OnOperationStatus(operation, status);
            }
        }

        /// <summary>
        /// Spuit operations, and ChangeFlag while change-flag is enabled, open no drop-down.
        /// Otherwise the same ChangeFlag-to-Next rewrite applies before the item or the hook gets
        /// the request.
        /// </summary>
        public void OperationDropDown(string operation, Rectangle bounds, Form owner)
        {
			if (operation == "SpuitHeight" || operation == "SpuitDistance")
            {
            }
            else
            {
                if (operation == "ChangeFlag")
                {
                    if (EnabledChangeFlag)
                        return;
                    operation = "Next";
                }

                SelectItem item = CurrentSelectItem;
                if (item != null)
                    item.OperationDropDown(operation, bounds, owner);
                else
                    OnOperationDropDown(operation, bounds);
            }
        }

        /// <summary>
        /// A selection item that returns true from Enter has consumed the key, and OnEnter is
        /// skipped.
        /// </summary>
        public void Enter()
        {
            CloseContextForm();

            SelectItem item = CurrentSelectItem;
            if (item != null && item.Enter())
                return;

            OnEnter();
        }

        public void EnterStatus(CommandStatus status)
        {
            SelectItem item = CurrentSelectItem;
            if (item != null && item.EnterStatus(status))
                return;

            OnEnterStatus(status);
        }

        /// <summary>
        /// Back is resolved in order: the selection item, then an active spuit (which is
        /// cancelled), then OnBack. Each step stops the chain.
        /// </summary>
        public void Back(bool ctrl)
        {
            CloseContextForm();

            SelectItem item = CurrentSelectItem;
            if (item != null && item.Back(ctrl))
                return;

            if (spuitItem != null)
            {
                CancelSpuit();
                return;
            }

            OnBack();
        }

        /// <summary>
        /// Follows the same order as Back; an active spuit alone makes Back available.
        /// </summary>
        public void BackStatus(bool ctrl, CommandStatus status)
        {
            SelectItem item = CurrentSelectItem;
            if (item != null && item.BackStatus(ctrl, status))
                return;

            if (spuitItem != null)
            {
                status.Enabled = true;
                return;
            }

            OnBackStatus(status);
        }

        public void ModeChanged()
        {
            SelectItem item = CurrentSelectItem;
            if (item != null)
                item.ModeChanged();

            // The height panel is usable only in Space drawing mode and is disabled in every other
            // mode.
            if (heightPanel != null)
                heightPanel.Enabled = SelectDrawingMode == DrawingMode.Space ? true : false;

            OnModeChanged();
        }

        /// <summary>
        /// Before the hook runs, base-floor panels save into the previous layout and then load from
        /// the new one. Both loops need the database to be set whenever a ribbon page exists.
        /// </summary>
        public void CurrentLayoutChanged(uint beforeLayoutID)
        {
            if (ribbonPage != null)
            {
                Control[] controls = ribbonPage.GetControls();
                for (int i = 0; i < controls.Length; i++)
                {
                    Control control = controls[i];
                    IBaseFloorOfCommandChildPanel childPanel = control as IBaseFloorOfCommandChildPanel;
                    if (childPanel != null && control.Visible)
                    {
                        // Only visible panels write back. Each one receives the value the previous
                        // panel stored for the old layout, updates it by reference and stores it
                        // again, so with several visible panels the last write wins.
                        string baseFloorOld = this.database.get_BaseFloor(beforeLayoutID);
                        childPanel.UpdateBaseFloor(ref baseFloorOld);
                        this.database.set_BaseFloor(beforeLayoutID, baseFloorOld);
                    }
                }

                // Every base-floor panel, visible or not, takes the current base floor of the
                // now-current layout.
                for (int i = 0; i < controls.Length; i++)
                {
                    IBaseFloorOfCommandChildPanel childPanel = controls[i] as IBaseFloorOfCommandChildPanel;
                    if (childPanel != null)
                    {
                        Database database = this.database;
                        childPanel.AcquireBaseFloor(database.CurrentBaseFloor);
                    }
                }
            }

            OnCurrentLayoutChanged();
        }

        /// <summary>
        /// The context form is closed first so it does not stay open over the size change.
        /// </summary>
        public void SetHvacSize(string[] args)
        {
            CloseContextForm();
            OnSetHvacSize(args);
        }

        public void SetHvacSizeStatus(string[] args, CommandStatus status)
        {
            OnSetHvacSizeStatus(args, status);
        }

        public void EntityTreeAfterSelect()
        {
            OnEntityTreeAfterSelect();
        }

        #endregion
    }
}
