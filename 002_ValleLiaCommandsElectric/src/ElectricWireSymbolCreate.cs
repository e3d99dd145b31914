/*
 * Places electric wire height-change symbols (up, down or pass-through arrows) as Machine
 * entities, either on their own or linked to an existing ElectricWire. OnInitialize builds the
 * option panels (direction, heights and floors, article mark, mark detail, construction division,
 * board and circuit) and wires their events to each other. The point selector then drives
 * OnMovePoint, which builds a temporary preview, and OnSelectChangedPoint, which commits the
 * placement; both go through CreateElectricWireSymbol. A pick near a wire end links the symbol to
 * that end, and a pick in the middle divides the wire and links both parts, after ErrorCheck
 * validates the height. A reference (spuit) mode copies parameters from an existing wire or wire
 * symbol into the panels, and the mark dialogs add new entries to the command's
 * ArticleMarkSetting.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 配線記号の作業
    /// </summary>
    public class ElectricWireSymbolCreate : ElectricCommand
    {
        /// <summary>
        /// 点選択
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// 配線記号作成パネル
        /// </summary>
        private ElectricWireSymbolCreatePanel panel;

        /// <summary>
        /// 配線記号高さ設定パネル
        /// </summary>
        private ElectricWireSymbolCreateHeightPanel panelHeight;

        /// <summary>
        /// 配線記号記号設定パネル
        /// </summary>
        private WiringCreateArticleMarkPanel panelArticleMark;

        /// <summary>
        /// 配線記号記号詳細設定パネル
        /// </summary>
        private ArticleMarkDetailPanel panelArticleMarkDetail;

        /// <summary>
        /// 配線記号工事設定パネル
        /// </summary>
        private WiringCreateFloorPanel panelFloor;

        /// <summary>
        /// 配線記号設定パネル
        /// </summary>
        private ElectricWireSymbolCreateSettingPanel panelSetting;

        /// <summary>
        /// コンテキストパネル
        /// </summary>
        private ContextPanel contextPanel;

        /// <summary>
        /// 初期化時の各パネル処理中であるかを判別する
        /// </summary>
        private bool isInitializeEnd;

        /// <summary>
        /// 参照元エンティティ
        /// </summary>
        private DbEntity spuitEntity;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ElectricWireSymbolCreate()
        {
            // Turns on the base command's hidden-line update for automatic wiring, both during
            // normal placement and during editing.
            EnabledUpdateAutoWiringHiddenLine = true;
            EnabledUpdateAutoWiringHiddenLineInEdit = true;
        }

        /// <summary>
        /// コマンドの開始
        /// </summary>
        /// <param name="cmd">コマンド実行時の入力コマンドを登録した文字配列です。</param>
        /// <param name="args">コマンド実行時の入力引数を登録した文字配列です。</param>
        /// <param name="selectEntity">客先図面でコマンド開始時に選択されている部材</param>
        /// <returns>正常終了する場合はTrue、終了しない場合はFalse</returns>
        public override bool OnInitialize(string[] cmd, string[] args, ValleLia.Commands.SelectEntity selectEntity)
        {
            // Held false while the panels below are built, so OnChangePanel skips
            // SetOperationMessage and RepeatTemp for any events raised during setup; the end of
            // this method sets it to true.
            this.isInitializeEnd = false;

            // Only a single pre-selected entity is kept as the reference source. With zero or
            // several entities selected nothing is kept, and OnStart applies the kept one only if
            // IsSpuitingEntity accepts it.
            this.spuitEntity = null;
            if (selectEntity != null && selectEntity.Count == 1)
            {
                this.spuitEntity = selectEntity[0].Entity;
            }
            // The caller's selection is cleared whenever it exists, even when one entity was kept
            // as the reference source, so the command starts with no selection.
            if (selectEntity != null)
            {
                selectEntity.Clear();
            }

            // Single point selection: every mouse move and click reaches the command as a
            // SelectedPoint through OnMovePoint and OnSelectingPoint.
            this.selectPoint = new SelectPoint();
            this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Point;

            // The layer panel is filled with the application's default layer names for the given
            // key, with the active layer as its value type.
            this.AddLayerPanel(LayerPanelValueType.Active, ValleLia.Application.get_DefaultLayerNames("部材"));
            // The design panel exposes color, width, pattern, scale and pen width;
            // SetElectricWireSymbolAttribute later reads Color, Width and Pattern from it for the
            // symbol's pens.
            this.AddDesignPanel(DesignPanelValueType.Color | DesignPanelValueType.Width | DesignPanelValueType.Pattern | DesignPanelValueType.Scale | DesignPanelValueType.PenWidth, true, true, true, false, false);
            // Main direction panel: its buttons raise ChangePanel, and its LabelType decides which
            // heights ErrorCheck checks and which height parameters SetElectricWireSymbolAttribute
            // writes.
            this.panel = new ElectricWireSymbolCreatePanel(this);
            this.panel.ChangePanel += this.OnChangePanel;
            this.panel.ConfigureWiringMarkClick += this.OnConfigureWiringMarkClicked;
            this.AddPanel(this.panel, 20);

            // The height panel is created with the current label type so its fields start out
            // matching the direction; later direction changes reach it through the LabelReNew
            // subscription further down.
            this.panelHeight = new ElectricWireSymbolCreateHeightPanel(this, this.panel.LabelType());
            this.AddPanel(this.panelHeight, 20);

            this.panelArticleMark = new WiringCreateArticleMarkPanel(this);
            // The panel receives a Clone of the command's setting, not the instance itself;
            // UpdateArticleMarkSetting and the configure handler later replace it.
            this.panelArticleMark.ArticleMarkSetting = this.ArticleMarkSetting.Clone();
            this.panelArticleMark.ConfigureClick += this.OnArticleMarkConfigureClicked;
            this.panelArticleMark.SpuitButtonClick += this.OnSpuitButtonClicked;
            this.AddPanel(this.panelArticleMark, 20);
            // Subscribed only after the panel is added, so OnArticleMarkChanged reacts to mark
            // changes made from here on and not to the panel's own setup.
            this.panelArticleMark.ArticleChanged += this.OnArticleMarkChanged;

            // The selected mark's name and detail seed the detail panel; when the selected ID has
            // no entry, an empty name and a null detail are passed instead.
            string name = "";
            ArticleMarkDetail detail = null;
            if (this.ArticleMarkSetting.Infos[this.panelArticleMark.ArticleMarkID] != null)
            {
                name = this.ArticleMarkSetting.Infos[this.panelArticleMark.ArticleMarkID].Name;
                detail = this.ArticleMarkSetting.Infos[this.panelArticleMark.ArticleMarkID].Detail;
            }
            this.panelArticleMarkDetail = new ArticleMarkDetailPanel(this, name, detail);
            // Editing the mark detail makes the mark panel rebuild its combo box.
            this.panelArticleMarkDetail.ArticleMarkDetailChanged += this.panelArticleMark.MarkComboBoxReNew;
            this.AddPanel(this.panelArticleMarkDetail, 20);
            // Called once directly, with the mark panel as sender, to set the detail panel's
            // initial enabled state; the EnableCheckClick subscriptions below repeat it on each
            // toggle.
            this.panelArticleMarkDetail.EnableArticleMarkDetailPanel(this.panelArticleMark, null);
            this.panelArticleMarkDetail.DropDownAddSettingClickedEvent += this.OnAddSettingButtonClicked;
            this.panelArticleMarkDetail.DropDownCopyAndAddSettingClickedEvent += this.OnCopyAndAddSettingButtonClicked;

            // The construction division panel is given the mark panel so its division list can
            // follow the selected mark.
            this.panelFloor = new WiringCreateFloorPanel(this, this.panelArticleMark);
            this.AddPanel(this.panelFloor, 20);
            this.panelFloor.EnableConstructDivisionCheck(this.panelArticleMark, null);
            // Toggling the mark check box runs three handlers in subscription order: the detail
            // panel's material name, the detail panel's enabled state, then the construction
            // division check.
            this.panelArticleMark.EnableCheckClick += this.panelArticleMarkDetail.SetArticleDetailPanelMaterialName;
            this.panelArticleMark.EnableCheckClick += this.panelArticleMarkDetail.EnableArticleMarkDetailPanel;
            this.panelArticleMark.EnableCheckClick += this.panelFloor.EnableConstructDivisionCheck;
            // Fills the mark combo box once now; afterwards ConstructChanged triggers the same
            // rebuild whenever the construction division changes.
            this.panelArticleMark.MarkComboBoxReNew(this.panelFloor, null);
            this.panelFloor.ConstructChanged += this.panelArticleMark.MarkComboBoxReNew;
            this.panelArticleMark.ArticleChanged += this.panelFloor.ConstructDivisionComboBoxReNew;

            // Direction changes in the main panel relabel the height panel's fields.
            this.panel.LabelReNew += this.panelHeight.OnLabelReNew;

            this.panelSetting = new ElectricWireSymbolCreateSettingPanel(this);
            // The circuit settings panel offers the names of the drawing's electric boards.
            this.panelSetting.BoardNameList = this.GetElectricBoardNames();
            this.AddPanel(this.panelSetting, 20);

            // From here on direction changes update the operation message and the preview.
            this.isInitializeEnd = true;
            return true;
        }

        /// <summary>
        /// 初期化時の開始処理
        /// </summary>
        public override void OnStart()
        {
            // 参照元を復元する
            if (this.IsSpuitingEntity(this.spuitEntity))
            {
                // false skips the parameter dialog, so every reference parameter is applied to the
                // panels.
                this.SpuitedEntityToPanel(this.spuitEntity, false);
            }

            // Activating the point selector starts placement; the operation message names the
            // current direction type.
            this.SelectItem = this.selectPoint;
            this.SetOperationMessage();
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public override void OnEnd()
        {
            // Drops any picked point when the command ends.
            this.selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Backキー押下されたときの処理
        /// </summary>
        public override void OnBack()
        {
            // The preview is discarded first, so CommandEnd or Undo works only on committed
            // entities.
            this.CancelUpdateEntities();
            this.selectPoint.SelectByEnter = false;
            // FlushCount of zero means nothing was committed in this run, so Back ends the
            // command; otherwise Back undoes the last placement and stays in the command.
            if (this.FlushCount == 0)
            {
                this.CommandEnd();
            }
            else
            {
                // 一つ戻す
                this.Undo();

                // 記号詳細パネルのパラメータを保存しておき、Undoの実行後、
                // 記号詳細パネルを記号指定パネルで指定された記号に戻してから、
                // 記号詳細パネルのパラメータを復元する
                var detail = this.panelArticleMarkDetail.Detail.Clone();
                var isCheckedDetail = this.panelArticleMarkDetail.IsCheckedDetail;

                // After the undo, the construction division and mark panels are reloaded from the
                // command's current settings, and OnArticleMarkChanged resets the detail panel to
                // the selected mark's default and clears its override check.
                this.panelFloor.SetConstructDivisionSetting(this.ConstructDivisionSetting.Clone());
                this.panelArticleMark.ArticleMarkSetting = this.ArticleMarkSetting.Clone();
                this.OnArticleMarkChanged(null, null);
                // Only when the user had overridden the detail are the saved override flag and
                // values put back; otherwise the defaults set just above remain.
                if (isCheckedDetail)
                {
                    // 記号を指定で表示されている記号の詳細を上書きしているものを復元する
                    this.panelArticleMarkDetail.IsCheckedDetail = isCheckedDetail;
                    this.panelArticleMarkDetail.Detail = detail;
                    this.panelArticleMarkDetail.UpdateDetailPanelEnable();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Backキー押下されたときの処理
        /// </summary>
        /// <param name="status">Backキー押下可能なを設定するCommandStatus</param>
        public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
        {
            // Back is always enabled: with nothing committed it ends the command, otherwise it
            // undoes.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Enterキーが押下されたときの処理
        /// </summary>
        /// <param name="status">CommandStatus</param>
        public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
        {
        }

        /// <summary>
        /// Enterキーが押下されたときの処理
        /// </summary>
        public override void OnEnter()
        {
            // 描画更新キャンセル
            this.CancelUpdateEntities();
            // Enter discards the preview and ends the command; committed placements remain.
            this.selectPoint.SelectByEnter = false;
            // 終了をセットする
            this.CommandEnd();
        }

        /// <summary>
        /// 図面マウス移動時の処理
        /// </summary>
        /// <param name="tempItem">配置中のSelectedPointクラスのインスタンス（引数は、SelectPointクラスでSelectionMode="Point"のときのみ有効）</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // 描画更新キャンセル
            this.CancelUpdateEntities();
            // Each move discards the previous preview and rebuilds it. With nothing in the
            // selection, ErrorCheck runs in move mode, so a bad height only hides the link and
            // shows no message box.
            this.selectPoint.SelectByEnter = false;
            this.CreateElectricWireSymbol(tempItem);
        }

        /// <summary>
        /// 図面マウスクリック時の処理
        /// </summary>
        /// <param name="tempItem">配置中のSelectedPointクラスのインスタンス（引数は、SelectPointクラスでSelectionMode="Point"のときのみ有効）</param>
        /// <returns>選択を進めるかどうか。選択を進めるときはTrue、選択を終了するときはFalse</returns>
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            // The symbol floor (Floor2 for pass-through, otherwise Floor1) is checked against the
            // layer. A non-zero result returns true, which continues the selection instead of
            // ending it, so no placement is committed; zero returns false and ends the selection,
            // which leads to OnSelectChangedPoint.
            if (this.CheckLayerIDAndFloor(this.GetSymbolFloor()) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 図面マウス左クリックが確定したときの処理
        /// </summary>
        public override void OnLeavePoint()
        {
            // 描画更新キャンセル
            this.CancelUpdateEntities();
            // Clears the preview state once the click is confirmed; the symbol is built in
            // OnSelectChangedPoint.
            this.selectPoint.SelectByEnter = false;
        }

        /// <summary>
        /// 図面マウス左クリックが確定して、選択が終了するときの処理
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // 描画更新キャンセル
            this.CancelUpdateEntities();
            // SelectByEnter is reset before the rebuild; CreateElectricWireSymbol sets it again
            // only when it links the symbol to a wire.
            this.selectPoint.SelectByEnter = false;
            // 配線記号作成
            if (this.CreateElectricWireSymbol(null))
            {
                // Only a successful placement records the height and circuit number name in the
                // panels' histories before the entities are flushed.
                this.panelHeight.AddHeightHistory();
                this.panelSetting.AddCircuiteNumberNameHistory();
                // 描画更新
                this.FlushUpdateEntities();
            }
            else
            {
                // A failed placement discards everything built for it, including any wire division
                // or linkage made on the way.
                this.CancelUpdateEntities();
            }

            this.selectPoint.SelectByEnter = false;
            // Clearing the selection lets the next click start a new placement within the same
            // command.
            this.selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテキストメニューに表示するコマンドを追加するときの処理
        /// </summary>
        /// <param name="contextForm">コンテキストメニューを表すContextFormクラスのインスタンス</param>
        public override void OnShownContextForm(ValleLia.Commands.ContextForm contextForm)
        {
            // Builds a second set of panels for the context menu. Each copies its values from the
            // matching main panel through InitContextPanel, and the contextPanel field is kept so
            // the configure handlers can push new settings into these copies later.
            this.contextPanel = new ContextPanel();

            var panel = new ElectricWireSymbolCreatePanel(this);
            panel.InitContextPanel(this.panel);
            this.contextPanel.AddControl(panel);

            this.contextPanel.AddSeparator();

            // Created with the main panel's label type, like the main height panel, so its fields
            // match the current direction.
            var panelHeight = new ElectricWireSymbolCreateHeightPanel(this, this.panel.LabelType());
            panelHeight.InitContextPanel(this.panelHeight);
            this.contextPanel.AddControl(panelHeight);

            this.contextPanel.AddSeparator();

            var panelArticleMark = new WiringCreateArticleMarkPanel(this);
            // The context mark panel also gets its own Clone of the command's setting.
            panelArticleMark.ArticleMarkSetting = this.ArticleMarkSetting.Clone();
            panelArticleMark.InitContextPanel(this.panelArticleMark);
            this.contextPanel.AddControl(panelArticleMark);

            string name = "";
            if (this.ArticleMarkSetting.Infos[this.panelArticleMark.ArticleMarkID] != null)
            {
                name = this.ArticleMarkSetting.Infos[this.panelArticleMark.ArticleMarkID].Name;
            }
            // The context detail panel starts from the main detail panel's current detail, which
            // may be an override, not the stored mark's default.
            var panelArticleMarkDetail = new ArticleMarkDetailPanel(this, name, this.panelArticleMarkDetail.Detail);
            // Detail edits in the context copy rebuild the mark combo boxes of both the main and
            // the context mark panels.
            panelArticleMarkDetail.ArticleMarkDetailChanged += this.panelArticleMark.MarkComboBoxReNew;
            panelArticleMarkDetail.ArticleMarkDetailChanged += panelArticleMark.MarkComboBoxReNew;
            panelArticleMarkDetail.InitContextPanel(this.panelArticleMarkDetail);
            this.contextPanel.AddControl(panelArticleMarkDetail);
            panelArticleMarkDetail.EnableArticleMarkDetailPanel(panelArticleMark, null);

            // Both add-setting actions route to the same command handlers as the main detail
            // panel, which read the main panels' values.
            panelArticleMarkDetail.DropDownAddSettingClickedEvent += this.OnAddSettingButtonClicked;
            panelArticleMarkDetail.DropDownCopyAndAddSettingClickedEvent += this.OnCopyAndAddSettingButtonClicked;

            var panelFloor = new WiringCreateFloorPanel(this, panelArticleMark);
            panelFloor.InitContextPanel(this.panelFloor);
            this.contextPanel.AddControl(panelFloor);
            panelFloor.EnableConstructDivisionCheck(panelArticleMark, null);

            var panelSetting = new ElectricWireSymbolCreateSettingPanel(this);
            panelSetting.InitContextPanel(this.panelSetting);
            this.contextPanel.AddControl(panelSetting);

            // The same event wiring as in OnInitialize, but among the context copies. Here
            // ArticleChanged also updates the copy's material name and default detail directly
            // instead of going through OnArticleMarkChanged.
            panelArticleMark.EnableCheckClick += panelArticleMarkDetail.SetArticleDetailPanelMaterialName;
            panelArticleMark.EnableCheckClick += panelArticleMarkDetail.EnableArticleMarkDetailPanel;
            panelArticleMark.EnableCheckClick += panelFloor.EnableConstructDivisionCheck;
            panelArticleMark.MarkComboBoxReNew(panelFloor, null);
            panelFloor.ConstructChanged += panelArticleMark.MarkComboBoxReNew;
            panelArticleMark.ArticleChanged += panelArticleMarkDetail.SetArticleDetailPanelMaterialName;
            panelArticleMark.ArticleChanged += panelArticleMarkDetail.UpdateDefaultArticleMarkDetail;
            panelArticleMark.ArticleChanged += panelFloor.ConstructDivisionComboBoxReNew;

            panel.LabelReNew += panelHeight.OnLabelReNew;

            // Hands the finished panel to the context form for display.
            contextForm.Panel = this.contextPanel;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 既設のエンティティ参照イベント実行可否判定
        /// </summary>
        /// <param name="key">Keyが保存されている文字列</param>
        /// <param name="entity">エンティティ</param>
        /// <returns>実行する場合はTrue、実行しない場合はFalse</returns>
        public override bool OnSpuitingEntity(string key, ValleLia.Databases.DbEntity entity)
        {
            // Only electric wires and machines flagged as wire symbols can be referenced.
            return this.IsSpuitingEntity(entity);
        }

        /// <summary>
        /// 参照が完了したときの処理
        /// </summary>
        /// <param name="key">Keyが保存されている文字列</param>
        /// <param name="entity">選択したエンティティ</param>
        public override void OnSpuitedEntity(string key, ValleLia.Databases.DbEntity entity)
        {
            // true shows the parameter dialog, so the user picks which values to copy.
            this.SpuitedEntityToPanel(entity, true);
            // Releases the reference toggle once the values are applied.
            this.panelArticleMark.SpuitButtonChecked = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 参照キャンセル時の処理
        /// </summary>
        /// <param name="key">Keyが保存されている文字列</param>
        public override void OnCancelSpuitEntity(string key)
        {
            // Cancelling a reference also releases the toggle, keeping the button in step with the
            // spuit state.
            this.panelArticleMark.SpuitButtonChecked = false;
            GC.KeepAlive(this);
        }

        #region 内部処理

        /// <summary>
        /// 参照元が配線記号かを判別する
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>配線記号の場合はTrue、違う場合はFalse</returns>
        private bool IsSpuitingEntity(DbEntity entity)
        {
            // A null entity fails both the type test and the Machine cast, so it returns false.
            if (entity is ElectricWire)
            {
                return true;
            }

            var m = entity as Machine;
            if (m != null && m.IsElectricWireSymbol())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 参照したエンティティからパネル項目を設定する
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <param name="selectDialog">パネルの値をダイアログで選択するかどうか</param>
        private void SpuitedEntityToPanel(DbEntity entity, bool selectDialog)
        {
            // The keys the user checked last time (SpuitCheckKeys) preselect the matching
            // parameters.
            List<ReferenceParameter> referenceParameters = this.CreateReferenceParameter(entity, this.panelArticleMark.SpuitCheckKeys);

            if (selectDialog)
            {
                var f = new ReferenceEntityParameterDialog("ElectricWireSymbolCreate.", this.Colors, this.Widths, this.Patterns, referenceParameters);
                // Cancelling the dialog leaves every panel and SpuitCheckKeys unchanged.
                if (ValleLia.Application.ModalDialog.Show(f) != DialogResult.OK)
                {
                    return;
                }
            }
            else
            {
                // 既定は全チェックをON状態にして反映する
                foreach (var referenceParameter in referenceParameters)
                {
                    referenceParameter.Check = true;
                }
            }

            // info starts as the currently selected mark and is replaced when a checked
            // ArticleMarkInfoID selects an existing entry. The detail keys below compare against
            // it, and CreateReferenceParameter adds the ID before them, so they see the updated
            // mark.
            var checkedKeys = new List<string>();
            var info = this.ArticleMarkSetting.Infos[this.panelArticleMark.ArticleMarkID];
            foreach (var referenceParameter in referenceParameters)
            {
                if (referenceParameter.Check)
                {
                    // Each checked parameter is routed by Key1 to the matching panel property; a
                    // key that matches no branch is only recorded in checkedKeys.
                    if (referenceParameter.Key1 == "LayerID")
                    {
                        // The layer value is stored as text and converted to a numeric layer ID.
                        this.SetLayer(StringConvert.ToUInt32(referenceParameter.ParamValue));
                    }
                    else if (referenceParameter.Key1 == "BoardName")
                    {
                        this.panelSetting.BoardName = referenceParameter.ParamValue;
                    }
                    else if (referenceParameter.Key1 == "CircuitType")
                    {
                        this.panelSetting.CircuitType = StringConvert.ToEnum<ElectricCircuitType>(referenceParameter.ParamValue);
                    }
                    else if (referenceParameter.Key1 == "CircuitNumberName")
                    {
                        this.panelSetting.CircuitNumberName = referenceParameter.ParamValue;
                    }
                    else if (referenceParameter.Key1 == "CircuitNumberSubScript")
                    {
                        this.panelSetting.CircuitNumberSubScript = referenceParameter.ParamValue;
                    }
                    else if (referenceParameter.Key1 == "CircuitNumberSubScript2")
                    {
                        this.panelSetting.CircuitNumberSubScript2 = referenceParameter.ParamValue;
                    }
                    else if (referenceParameter.Key1 == "CircuitNumberSubScript3")
                    {
                        this.panelSetting.CircuitNumberSubScript3 = referenceParameter.ParamValue;
                    }
                    else if (referenceParameter.Key1 == "ConstructDivisionID")
                    {
                        // Setting a division ID also turns the division option on, so the
                        // referenced division takes effect.
                        this.panelFloor.IsConstructDivision = true;
                        this.panelFloor.ConstructDivisionID = StringConvert.ToUInt32(referenceParameter.ParamValue);
                    }
                    else if (referenceParameter.Key1 == "ArticleMarkInfoID")
                    {
                        uint id = StringConvert.ToUInt32(referenceParameter.ParamValue);
                        // ID 0 means the source has no mark, so mark selection is switched off.
                        // Any other ID is selected even when this drawing's setting has no entry
                        // for it; info then keeps its previous value.
                        if (id == 0)
                        {
                            this.panelArticleMark.MarkChecked = false;
                        }
                        else
                        {
                            this.panelArticleMark.ArticleMarkID = id;
                            this.panelArticleMark.MarkChecked = true;
                            if (this.ArticleMarkSetting.Infos[id] != null)
                            {
                                info = this.ArticleMarkSetting.Infos[id];
                            }
                        }
                        this.SetArticleDetailPanelMaterialName();
                    }
                    else if (referenceParameter.Key1 == "ArticleMarkEmptyPlumbing")
                    {
                        // The detail override is switched on when the referenced flag differs from
                        // the mark's default, or whenever no mark info exists, so the referenced
                        // value is what gets placed.
                        bool flag = StringConvert.ToBoolean(referenceParameter.ParamValue);
                        this.panelArticleMarkDetail.IsCheckedEmptyFlag = flag;
                        if (info == null || flag != info.Detail.EmptyPlumbing)
                        {
                            this.panelArticleMarkDetail.IsCheckedDetail = true;
                        }
                        this.panelArticleMarkDetail.UpdateDetailPanelEnable();
                    }
                    else if (referenceParameter.Key1 == "ArticleMarkPowerLines")
                    {
                        this.panelArticleMarkDetail.PowerLines = referenceParameter.ParamValue;
                        if (info != null)
                        {
                            // The default count is converted the same way the symbol stores it,
                            // and an empty result is treated as "0" before the comparison, so a
                            // referenced "0" then matches and does not switch the override on.
                            string val = StringConvert.ToString<short>(info.Detail.PowerLines);
                            if (string.IsNullOrEmpty(val))
                            {
                                val = "0";
                            }
                            if (referenceParameter.ParamValue != val)
                            {
                                this.panelArticleMarkDetail.IsCheckedDetail = true;
                            }
                        }
                        else
                        {
                            this.panelArticleMarkDetail.IsCheckedDetail = true;
                        }
                        this.panelArticleMarkDetail.UpdateDetailPanelEnable();
                    }
                    else if (referenceParameter.Key1 == "ArticleMarkEarthLines")
                    {
                        // Same rule as the power line count: a value different from the mark's
                        // default, or no mark info at all, switches the detail override on.
                        this.panelArticleMarkDetail.EarthLines = referenceParameter.ParamValue;
                        if (info != null)
                        {
                            string val = StringConvert.ToString<short>(info.Detail.EarthLines);
                            if (string.IsNullOrEmpty(val))
                            {
                                val = "0";
                            }
                            if (referenceParameter.ParamValue != val)
                            {
                                this.panelArticleMarkDetail.IsCheckedDetail = true;
                            }
                        }
                        else
                        {
                            this.panelArticleMarkDetail.IsCheckedDetail = true;
                        }
                        this.panelArticleMarkDetail.UpdateDetailPanelEnable();
                    }
                    else if (referenceParameter.Key1 == "ArticleMarkSubscript")
                    {
                        // The subscript is compared as plain text with the mark's default.
                        this.panelArticleMarkDetail.SubScript = referenceParameter.ParamValue;
                        if (info == null || referenceParameter.ParamValue != info.Detail.Subscript)
                        {
                            this.panelArticleMarkDetail.IsCheckedDetail = true;
                        }
                        this.panelArticleMarkDetail.UpdateDetailPanelEnable();
                    }
                    // Only checked keys are recorded; they preselect the dialog the next time a
                    // reference is made.
                    checkedKeys.Add(referenceParameter.Key1);
                }
            }
            this.panelArticleMark.SpuitCheckKeys = checkedKeys;
        }

        /// <summary>
        /// 配置する記号の種類に応じて操作メッセージを設定する
        /// </summary>
        private void SetOperationMessage()
        {
            string t;
            // The message names the direction: up, down, pass-through, and any other symbol type
            // is described as a height change.
            if (this.panel.IsUpSymbol())
            {
                t = "Up";
            }
            else if (this.panel.IsDnSymbol())
            {
                t = "Down";
            }
            else if (this.panel.IsUpDnSymbol())
            {
                t = "Penetration";
            }
            else
            {
                t = "Height change";
            }
            this.OperationMessage = string.Format("Specify position to place {0}.", t);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配線記号の高さのエラーチェック
        /// </summary>
        /// <param name="realSymbolHeight">指定記号高さ</param>
        /// <param name="isOnMovePoint">マウス移動中かを判別するフラグ</param>
        /// <returns>記号配置できる場合はTrue、出来ない場合はFalse</returns>
        private bool ErrorCheck(double realSymbolHeight, bool isOnMovePoint)
        {
            // Label type 0 is the up arrow and 1 the down arrow (per the branch comments); any
            // other value is pass-through. The single directions compare only with Height2, and
            // pass-through needs Height1 >= Height2 and the symbol between them. e.g. Height1
            // 3000, Height2 1000: 2000 passes, 3500 and 500 fail.
            int labelType = this.panel.LabelType();
            if (labelType == 0)
            {
                // 上向き矢印の場合は指定した記号高さが線の上端高さより高いとエラー
                if (realSymbolHeight > this.GetHeight2())
                {
                    // During mouse moves only false is returned, so the preview fails without a
                    // message box on every move.
                    if (!isOnMovePoint)
                    {
                        ValleLia.Application.Message.Error("Specified symbol height is higher than top end height of wire.");
                    }
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else if (labelType == 1)
            {
                // 下向き矢印の場合は指定した記号高さが線の下端高さより低いとエラー
                if (realSymbolHeight < this.GetHeight2())
                {
                    if (!isOnMovePoint)
                    {
                        ValleLia.Application.Message.Error("Specified symbol height is lower than bottom end height of wire.");
                    }
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else
            {
                // 通過の場合は線の下端高さが上端高さより高いとエラー
                if (this.GetHeight1() < this.GetHeight2())
                {
                    if (!isOnMovePoint)
                    {
                        ValleLia.Application.Message.Error("Cannot specify height if wire bottom end height higher than wire top end height.");
                    }
                    GC.KeepAlive(this);
                    return false;
                }
                // 配線記号の高さが線の上端高さまたは線の下端高さの範囲外にならないかどうか
                if (realSymbolHeight > this.GetHeight1())
                {
                    if (!isOnMovePoint)
                    {
                        ValleLia.Application.Message.Error("Specified symbol height is higher than top end height of wire.");
                    }
                    GC.KeepAlive(this);
                    return false;
                }
                if (realSymbolHeight < this.GetHeight2())
                {
                    if (!isOnMovePoint)
                    {
                        ValleLia.Application.Message.Error("Specified symbol height is lower than bottom end height of wire.");
                    }
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 配線記号を作成するメソッド
        /// </summary>
        /// <param name="p">図面上でクリックした点、変更点がある場合はSelectedPoint型のインスタンス。まだ不定な点がある場合はNothing</param>
        private bool CreateElectricWireSymbol(SelectedPoint p)
        {
            // errorCheckFlag stays false unless a wire branch runs ErrorCheck; nearestPointID only
            // receives a value from PointsLerp.
            bool errorCheckFlag = false;
            int nearestPointID = 0;

            // A point already in the selection overrides the argument, so OnSelectChangedPoint can
            // pass null. With neither, nothing is built and the result is false.
            if (this.selectPoint.Count > 0)
            {
                p = this.selectPoint[0];
            }
            if (p == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // 配線記号シンボルの作成
            Machine wireSymbolEntity = this.CreateElectricWireSymbolEntity();
            // A null symbol returns false before any tooltip is set.
            if (wireSymbolEntity == null)
            {
                return false;
            }

            // The picked direction is used only when the pick plane's normal is parallel to Z; any
            // other plane orients the symbol along X.
            Point vector = Point.XVector;
            if (p.Normal.IsParallel(Point.ZVector))
            {
                vector = p.Vector;
            }

            // 配線記号シンボルの属性を登録して、仮描画リストに登録する
            double x = p.Point.X;
            double y = p.Point.Y;
            // First placed at the picked XY with the panel-derived height and floor. This
            // stand-alone placement stays unless a wire point is chosen and passes the height
            // check.
            this.SetElectricWireSymbolAttribute(wireSymbolEntity, this.GetLayerID(), new Point(x, y, this.GetSymbolHeight()), this.GetSymbolFloor(), vector, Point.ZVector);

            bool iscut = false;

            ElectricWire wire = null;
            // The entity under the cursor is tried first; if it is not a wire, a wire near the
            // point is searched for.
            if (p.SearchEntity != null)
            {
                wire = p.SearchEntity as ElectricWire;
            }
            if (wire == null)
            {
                wire = this.FindElectricWireEntity(p);
            }

            if (wire != null)
            {
                // 配線位置を探す
                double t = 0;
                // t is the projection parameter along the wire: t <= 0 means the start, t >= 1 the
                // end, anything between divides the wire (e.g. 0.4). A false result skips linking
                // entirely, so the symbol stays where it was first placed.
                if (wire.GetPointsProjectInterpolater(p.Viewport, p.Point, true, ref t, false, true))
                {
                    // 射影点を計算する
                    Point basePoint = default(Point);
                    // point is the projected position on the wire, including the wire's Z; that Z,
                    // not the panel height, is what ErrorCheck checks here.
                    Point point = wire.PointsLerp(p.Viewport, t, true, ref basePoint, ref nearestPointID);

                    // An end that already has a linked symbol is left alone; iscut then stays
                    // false and the final check uses the stand-alone height instead.
                    if (t <= 0)
                    {
                        // 始点
                        // 始点記号が登録済みなら登録しない
                        if (!wire.IsLinkedSymbolS)
                        {
                            // 始点に関連付ける
                            iscut = true;
                            // 図面のマウス左クリックが確定時だけ確認
                            errorCheckFlag = this.ErrorCheck(point.Z, this.selectPoint.Count == 0);
                            if (errorCheckFlag)
                            {
                                // 属性と始点関連付け登録
                                this.SetElectricWireSymbolAttribute(wireSymbolEntity, wire.LayerID, point, wire.BaseFloorName);
                                wire.AddSymbolLinkageItem(true, wireSymbolEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);
                                // 配線ギャップをクリアして、線の端点を再計算させる
                                if (p.Viewport != null)
                                {
                                    // Only with a viewport: the start gaps are cleared, and for a
                                    // two-point wire the start XY is moved to the symbol while the
                                    // wire's own Z is kept.
                                    wire.StartGaps = null;
                                    if (wire.Points.Count == 2)
                                    {
                                        var oldPoint = wire.StartPoint;
                                        var newPoint = new Point(point.X, point.Y, oldPoint.Z);
                                        wire.StartPoint = newPoint;
                                    }
                                }
                                // Set only after a successful link; each entry handler resets it
                                // to false before the next rebuild.
                                this.selectPoint.SelectByEnter = true;
                            }
                        }
                    }
                    else if (t >= 1)
                    {
                        // 終点
                        // 終点記号が登録済みなら登録しない
                        if (!wire.IsLinkedSymbolE)
                        {
                            // 終点に関連付ける
                            iscut = true;
                            // 図面のマウス左クリックが確定時だけ確認
                            errorCheckFlag = this.ErrorCheck(point.Z, this.selectPoint.Count == 0);
                            if (errorCheckFlag)
                            {
                                // 属性と終点関連付け登録
                                this.SetElectricWireSymbolAttribute(wireSymbolEntity, wire.LayerID, point, wire.BaseFloorName);
                                wire.AddSymbolLinkageItem(false, wireSymbolEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);
                                // 配線ギャップをクリアして、線の端点を再計算させる
                                if (p.Viewport != null)
                                {
                                    wire.EndGaps = null;
                                    if (wire.Points.Count == 2)
                                    {
                                        var oldPoint = wire.EndPoint;
                                        var newPoint = new Point(point.X, point.Y, oldPoint.Z);
                                        wire.EndPoint = newPoint;
                                    }
                                }
                                this.selectPoint.SelectByEnter = true;
                            }
                        }
                    }
                    else
                    {
                        // 線分割
                        iscut = true;
                        // 図面のマウス左クリックが確定時だけ確認
                        errorCheckFlag = this.ErrorCheck(point.Z, this.selectPoint.Count == 0);
                        if (errorCheckFlag)
                        {
                            // 属性と分断後の線の関連付け登録
                            var newWire = wire.Divide(t, true);
                            if (newWire != null)
                            {
                                this.SetElectricWireSymbolAttribute(wireSymbolEntity, wire.LayerID, point, wire.BaseFloorName);
                                // GetPlanePoint maps the projected point onto each wire before it
                                // becomes their shared end point.
                                var divisionPoint = wire.GetPlanePoint(point);
                                wire.EndPoint = divisionPoint;
                                wire.AddSymbolLinkageItem(false, wireSymbolEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);

                                var divisionPoint2 = newWire.GetPlanePoint(point);
                                newWire.StartPoint = divisionPoint2;
                                newWire.AddSymbolLinkageItem(true, wireSymbolEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);
                                // 配線ギャップをクリアして、分断した線の端点を再計算させる
                                if (p.Viewport != null)
                                {
                                    // As with end linking, gaps at the cut are cleared and
                                    // two-point parts get the symbol's XY with their own Z.
                                    wire.EndGaps = null;
                                    if (wire.Points.Count == 2)
                                    {
                                        var oldPoint = wire.EndPoint;
                                        var newPoint = new Point(point.X, point.Y, oldPoint.Z);
                                        wire.EndPoint = newPoint;
                                    }
                                    newWire.StartGaps = null;
                                    if (newWire.Points.Count == 2)
                                    {
                                        var oldPoint = newWire.StartPoint;
                                        var newPoint = new Point(point.X, point.Y, oldPoint.Z);
                                        newWire.StartPoint = newPoint;
                                    }
                                }

                                // 分断した配線間に経路情報の文字を割り当てる
                                var viewport = p.Viewport;
                                // Route information texts are redistributed between the two parts.
                                ElectricWire.AssignRouteInfomationTexts(this.Database, viewport, wire, newWire);
                                this.selectPoint.SelectByEnter = true;
                            }
                        }
                    }
                }
            }

            // ツールチップに記号高さを表示する
            var currentPoint = wireSymbolEntity.BasePoint;
            this.selectPoint.ToolTipText = this.GetTooltipText(currentPoint.Z, wireSymbolEntity.BaseFloorName);

            // When a wire position was chosen, the height check made there decides the result.
            if (iscut)
            {
                // 線に関連付けた場合はその判定結果を返す
                GC.KeepAlive(this);
                return errorCheckFlag;
            }

            // 移動中と図面マウスクリック確定時を区分けしてエラー判定処理を行う
            bool isNotEditDivide = this.selectPoint.Count == 0;
            var currentPoint2 = wireSymbolEntity.BasePoint;
            bool isEdit2 = this.ErrorCheck(currentPoint2.Z, isNotEditDivide);

            GC.KeepAlive(this);
            return isEdit2;
        }

        /// <summary>
        /// 配線記号の属性を設定するオーバーロードメソッド
        /// </summary>
        /// <param name="wireSymbolEntity">配線記号エンティティ</param>
        /// <param name="layerID">レイヤID</param>
        /// <param name="basePoint">基準点</param>
        /// <param name="symbolFloor">配線記号の配置床</param>
        /// <param name="vector">図形方向ベクトル</param>
        /// <param name="normal">図形配置平面の法線方向</param>
        private void SetElectricWireSymbolAttribute(Machine wireSymbolEntity, uint layerID, Point basePoint, string symbolFloor, Point vector, Point normal)
        {
            // 部材に設定する共通使用属性と部品位置合わせ情報を設定する
            wireSymbolEntity.LayerID = layerID;
            // Pen settings are copied only when a design panel exists; otherwise the symbol's pens
            // are not changed here.
            if (this.DesignPanel != null)
            {
                wireSymbolEntity.PenColor = this.DesignPanel.Color;
                wireSymbolEntity.PenWidth = this.DesignPanel.Width;
                wireSymbolEntity.PenPattern = this.DesignPanel.Pattern;
                wireSymbolEntity.SinglePenWidth = this.DesignPanel.Width;
                wireSymbolEntity.SinglePenPattern = this.DesignPanel.Pattern;
            }
            // Alignment info is built with scale 1 and the given point, vector and normal, then
            // assigned as a whole.
            var alignmentInfo = default(ValleLia.Databases.PartsAlignmentInfo);
            alignmentInfo.Point = basePoint;
            alignmentInfo.Scale = 1;
            alignmentInfo.Vector = vector;
            alignmentInfo.Normal = normal;
            wireSymbolEntity.PartsAlignmentInfo = alignmentInfo;
            wireSymbolEntity.BaseFloorName = symbolFloor;
            // 配線記号の基本情報を初期化する
            wireSymbolEntity.InitElectricWireSymbol(this.panel.GetSymbolShapeType(), this.panel.GetBaseShapeType(), this.panel.GetArrowDirType());
            // The arrow shape is cast through int to ElectricWireSymbolData.ArrowShapeType and
            // stored by its enum name.
            int shapeType = (int)this.panel.GetArrowShapeType();
            wireSymbolEntity.SetParameter("SingleElectricWireSymbolArrowType", ((ElectricWireSymbolData.ArrowShapeType)shapeType).ToString());

            int btnCheck = this.panel.LabelType();

            // Height2 is converted to a height relative to the symbol floor by
            // GetReviceHeightFromFloor before it is stored.
            double subFloorLevel = this.FloorHeightSetting.GetReviceHeightFromFloor(this.GetHeight2(), symbolFloor);
            // Up stores only the upper height and down only the lower height, both taken from
            // Height2; pass-through stores Height1 as upper and Height2 as lower.
            if (btnCheck == 0)
            {
                // 配線記号が上矢印の場合 上端高さを属性登録する
                wireSymbolEntity.SetParameter("ElectricWireSymbolUpperHeight", subFloorLevel.ToString());
            }
            else if (btnCheck == 1)
            {
                // 配線記号が下矢印の場合 下端高さを属性登録する
                wireSymbolEntity.SetParameter("ElectricWireSymbolLowerHeight", subFloorLevel.ToString());
            }
            else
            {
                // 配線記号が通過矢印の場合 上端高さを属性登録する
                double height = this.FloorHeightSetting.GetReviceHeightFromFloor(this.GetHeight1(), symbolFloor);
                wireSymbolEntity.SetParameter("ElectricWireSymbolUpperHeight", height.ToString());
                // 下端高さを属性登録する
                wireSymbolEntity.SetParameter("ElectricWireSymbolLowerHeight", subFloorLevel.ToString());
            }

            // 記号を指定する場合は記号の属性を登録する
            if (this.panelArticleMark.MarkChecked)
            {
                uint adIds;
                adIds = this.panelArticleMark.ArticleMarkID;
                // uint.MaxValue as the selected ID writes no mark parameters even when marking is
                // on.
                if (adIds != uint.MaxValue)
                {
                    wireSymbolEntity.SetParameter("ArticleMarkInfoID", adIds.ToString());

                    // Detail source: the detail panel when the override is checked and the ID is
                    // non-zero, else the stored detail for the ID, else an empty detail. e.g. ID 0
                    // with the override checked uses the stored entry for 0, if any.
                    ArticleMarkDetail empty = ArticleMarkDetail.CreateEmptyMarkDetail();
                    if (adIds != 0 && this.panelArticleMarkDetail.IsCheckedDetail)
                    {
                        empty = this.panelArticleMarkDetail.Detail;
                    }
                    else if (this.panelArticleMark.ArticleMarkSetting.Infos[adIds] != null)
                    {
                        empty = this.panelArticleMark.ArticleMarkSetting.Infos[adIds].Detail;
                    }

                    wireSymbolEntity.SetParameter("ArticleMarkEmptyPlumbing", empty.EmptyPlumbing.ToString());
                    wireSymbolEntity.SetParameter("ArticleMarkPowerLines", StringConvert.ToString<short>(empty.PowerLines));
                    wireSymbolEntity.SetParameter("ArticleMarkEarthLines", StringConvert.ToString<short>(empty.EarthLines));
                    wireSymbolEntity.SetParameter("ArticleMarkSubscript", empty.Subscript);
                }
            }

            // 工事区分は指定有無に関係なく属性登録する
            wireSymbolEntity.SetParameter("ConstructDivisionID", this.panelFloor.ConstructDivisionID.ToString());

            // Board and circuit parameters come from the settings panel's current circuit number
            // info.
            var cInfo = this.panelSetting.CircuitNumberInfo;
            wireSymbolEntity.SetParameter("BoardName", cInfo.ParentBoardName);
            wireSymbolEntity.SetParameter("CircuitType", cInfo.CircuitType.ToString());
            wireSymbolEntity.SetParameter("CircuitNumberName", cInfo.CircuitNumberName);
            wireSymbolEntity.SetParameter("CircuitNumberSubScript", cInfo.CircuitNumberSubScript);
            wireSymbolEntity.SetParameter("CircuitNumberSubScript2", cInfo.CircuitNumberSubScript2);
            wireSymbolEntity.SetParameter("CircuitNumberSubScript3", cInfo.CircuitNumberSubScript3);

            // シャフト指定を属性登録する
            wireSymbolEntity.SetParameter("IsShaft", this.panelHeight.IsShaft.ToString());
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配線記号の属性を設定するオーバーロードメソッド
        /// </summary>
        /// <param name="wireSymbolEntity">配線記号エンティティ</param>
        /// <param name="layerID">レイヤID</param>
        /// <param name="basePoint">基準点</param>
        /// <param name="symbolFloor">配線記号の配置床</param>
        private void SetElectricWireSymbolAttribute(Machine wireSymbolEntity, uint layerID, Point basePoint, string symbolFloor)
        {
            // 記号の配置方向とnormalを利用する
            Point vector = Point.XVector;
            Point normal = Point.ZVector;
            if (wireSymbolEntity != null)
            {
                vector = wireSymbolEntity.Vector;
                normal = wireSymbolEntity.Normal;
            }
            this.SetElectricWireSymbolAttribute(wireSymbolEntity, layerID, basePoint, symbolFloor, vector, normal);
        }

        /// <summary>
        /// 指示する高さを小数点一桁で丸め、ツールチップに表示する文字列を生成する
        /// </summary>
        /// <param name="realHeight"></param>
        /// <param name="floor"></param>
        /// <returns></returns>
        private string GetTooltipText(double realHeight, string floor)
        {
            // Converts the absolute height to one relative to floor, rounds to one decimal and
            // prefixes "+" for zero or positive values. e.g. floor "2F" with relative 1200.04
            // gives "2F+1200"; -350.26 gives "2F-350.3".
            double height = this.FloorHeightSetting.GetReviceHeightFromFloor(realHeight, floor);
            height = Calc.Round(height, 1);
            string heightText;
            if (height >= 0)
            {
                heightText = "+";
            }
            else
            {
                heightText = "";
            }

            string text = floor + heightText + height.ToString();
            GC.KeepAlive(this);
            return text;
        }

        /// <summary>
        /// 配線記号高さのツールチップを取得する
        /// </summary>
        private string GetTooltipText()
        {
            // Tooltip for the panel-derived height and floor rather than a placed symbol.
            return this.GetTooltipText(this.GetSymbolHeight(), this.GetSymbolFloor());
        }

        /// <summary>
        /// 記号の階を取得する
        /// </summary>
        private string GetSymbolFloor()
        {
            // Pass-through symbols use the second floor; every other type uses the first.
            if (this.panel.IsUpDnSymbol())
            {
                GC.KeepAlive(this);
                return this.panelHeight.Floor2;
            }
            else
            {
                GC.KeepAlive(this);
                return this.panelHeight.Floor1;
            }
        }

        /// <summary>
        /// 記号の高さを取得する
        /// </summary>
        private double GetSymbolHeight()
        {
            // Pass-through symbols sit halfway between both heights, e.g. Height1 3000 and Height2
            // 1000 give 2000; other types use Height1.
            if (this.panel.IsUpDnSymbol())
            {
                GC.KeepAlive(this);
                return (this.GetHeight1() + this.GetHeight2()) * 0.5;
            }
            else
            {
                return this.GetHeight1();
            }
        }

        /// <summary>
        /// 記号始点高さを取得する
        /// </summary>
        private double GetHeight1()
        {
            // Absolute height is the panel's Height1 plus the level of Floor1, e.g. level 4000
            // plus 1200 gives 5200. If GetFloorLevel leaves the level unset, it stays 0 and the
            // panel value is used as is.
            double height = 0;
            this.FloorHeightSetting.GetFloorLevel(this.panelHeight.Floor1, ref height);
            double currentHeight = this.panelHeight.Height1 + height;
            GC.KeepAlive(this);
            return currentHeight;
        }

        /// <summary>
        /// 記号終点高さを取得する
        /// </summary>
        private double GetHeight2()
        {
            // Same as GetHeight1, using Floor2 and Height2.
            double height = 0;
            this.FloorHeightSetting.GetFloorLevel(this.panelHeight.Floor2, ref height);
            double currentHeight = this.panelHeight.Height2 + height;
            GC.KeepAlive(this);
            return currentHeight;
        }

        /// <summary>
        /// 参照元の部材からパラメータを作成する
        /// </summary>
        /// <param name="entity">参照元の部材</param>
        /// <param name="checkOnKeys">チェックONにするキーのリスト</param>
        /// <returns>作成したパラメータのリスト</returns>
        private List<ReferenceParameter> CreateReferenceParameter(DbEntity entity, List<string> checkOnKeys)
        {
            // With no entity there is nothing to read, so null is returned instead of a list.
            if (entity == null)
            {
                return null;
            }

            var referenceParameters = new List<ReferenceParameter>();
            ReferenceParameter p;

            string key1 = "LayerID";
            // The layer is read under the common group, mark and division keys under ElWire, board
            // and circuit keys under ElParentBoard; a key the entity cannot supply yields null and
            // is skipped.
            p = this.CreateReferenceParameter(entity, "Common", key1);
            if (p != null)
            {
                // Preselected when the key was checked the last time a reference was made.
                p.Check = checkOnKeys.Contains(key1);
                referenceParameters.Add(p);
            }

            string key11 = "ArticleMarkInfoID";
            p = this.CreateReferenceParameter(entity, "ElWire", key11);
            if (p != null)
            {
                p.Check = checkOnKeys.Contains(key11);
                referenceParameters.Add(p);

                // Detail parameters are listed only for a positive mark ID. They get no Check from
                // checkOnKeys, so their state comes from the dialog or the all-on default.
                if (StringConvert.ToInt16(p.ParamValue) > 0)
                {
                    string key12 = "ArticleMarkEmptyPlumbing";
                    p = this.CreateReferenceParameter(entity, "ElWire", key12);
                    if (p != null)
                    {
                        referenceParameters.Add(p);
                        // 空配管でない場合だけ、電線数と接地線数のパラメータを作る
                        if (!StringConvert.ToBoolean(p.ParamValue))
                        {
                            string key13 = "ArticleMarkPowerLines";
                            p = this.CreateReferenceParameter(entity, "ElWire", key13);
                            if (p != null)
                            {
                                // ParentKey ties the line counts to the empty-plumbing entry.
                                p.ParentKey = "ElWire.ArticleMarkEmptyPlumbing";
                                referenceParameters.Add(p);
                            }

                            string key14 = "ArticleMarkEarthLines";
                            p = this.CreateReferenceParameter(entity, "ElWire", key14);
                            if (p != null)
                            {
                                p.ParentKey = "ElWire.ArticleMarkEmptyPlumbing";
                                referenceParameters.Add(p);
                            }
                        }
                        else
                        {
                            // For empty plumbing, stored application parameters starting with this
                            // command's prefix plus each line-count key are removed.
                            string key = "ElectricWireSymbolCreate.";
                            string target;
                            target = "ElWire.ArticleMarkPowerLines";
                            ValleLia.Application.Parameters.RemoveStartsWith(key + target);
                            target = "ElWire.ArticleMarkEarthLines";
                            ValleLia.Application.Parameters.RemoveStartsWith(key + target);
                        }
                    }

                    string key15 = "ArticleMarkSubscript";
                    p = this.CreateReferenceParameter(entity, "ElWire", key15);
                    if (p != null)
                    {
                        referenceParameters.Add(p);
                    }
                    else
                    {
                        // CreateReferenceParameterで作成できない場合は独自に作る
                        p = new ReferenceParameter("ElWire", key15);
                        // The name comes from the application's property info when available, and
                        // the value text only when the entity has the parameter; the entry is
                        // added even when both lookups fail.
                        var info = ValleLia.Application.PropertyInfos[p.Key];
                        if (info != null)
                        {
                            p.Name = info.Name;
                        }
                        if (entity.GetParameter(p.Key1, ref p.ParamValue))
                        {
                            p.Value = entity.GetPropertyText(p.Key);
                        }
                        referenceParameters.Add(p);
                    }
                }
            }

            // Construction division, like the layer, is offered whether or not the source has a
            // mark.
            string key2 = "ConstructDivisionID";
            p = this.CreateReferenceParameter(entity, "ElWire", key2);
            if (p != null)
            {
                p.Check = checkOnKeys.Contains(key2);
                referenceParameters.Add(p);
            }

            string key31 = "BoardName";
            p = this.CreateReferenceParameter(entity, "ElParentBoard", key31);
            if (p != null)
            {
                p.Check = checkOnKeys.Contains(key31);
                referenceParameters.Add(p);
            }
            string key32 = "CircuitType";
            p = this.CreateReferenceParameter(entity, "ElParentBoard", key32);
            if (p != null)
            {
                p.Check = checkOnKeys.Contains(key32);
                referenceParameters.Add(p);
            }
            string key33 = "CircuitNumberName";
            p = this.CreateReferenceParameter(entity, "ElParentBoard", key33);
            if (p != null)
            {
                p.Check = checkOnKeys.Contains(key33);
                referenceParameters.Add(p);
            }
            string key34 = "CircuitNumberSubScript";
            p = this.CreateReferenceParameter(entity, "ElParentBoard", key34);
            if (p != null)
            {
                p.Check = checkOnKeys.Contains(key34);
                referenceParameters.Add(p);
            }
            string key35 = "CircuitNumberSubScript2";
            p = this.CreateReferenceParameter(entity, "ElParentBoard", key35);
            if (p != null)
            {
                p.Check = checkOnKeys.Contains(key35);
                referenceParameters.Add(p);
            }
            string key36 = "CircuitNumberSubScript3";
            p = this.CreateReferenceParameter(entity, "ElParentBoard", key36);
            if (p != null)
            {
                p.Check = checkOnKeys.Contains(key36);
                referenceParameters.Add(p);
            }

            GC.KeepAlive(this);
            return referenceParameters;
        }

        /// <summary>
        /// 記号設定を図面に保存して、記号指定パネルに反映する
        /// </summary>
        private void UpdateArticleMarkSetting()
        {
            // Unlike elsewhere, the panel receives the command's own setting instance here. The
            // save to the drawing entity sits between cancel and flush, so any preview is
            // discarded and the change is committed.
            this.panelArticleMark.ArticleMarkSetting = this.ArticleMarkSetting;
            this.CancelUpdateEntities();
            var settingEntity = (ValleLia.Entities.Facility.ArticleMarkSetting)this.FindEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting));
            settingEntity.Set(this.ArticleMarkSetting);
            this.FlushUpdateEntities();
        }

        /// <summary>
        /// 記号詳細パネルに指定中の記号名を表示する
        /// </summary>
        private void SetArticleDetailPanelMaterialName()
        {
            // The name is shown only for a checked, non-zero mark with an existing entry; every
            // other case clears it.
            if (this.panelArticleMark.ArticleMarkID != 0 && this.panelArticleMark.MarkChecked)
            {
                var info = this.ArticleMarkSetting.Infos[this.panelArticleMark.ArticleMarkID];
                if (info != null)
                {
                    this.panelArticleMarkDetail.MaterialName = info.Name;
                    GC.KeepAlive(this);
                    return;
                }
            }
            this.panelArticleMarkDetail.MaterialName = "";
            GC.KeepAlive(this);
        }
        #endregion

        #region イベント
        /// <summary>
        /// 配線記号設定ボタンを押下時の処理
        /// </summary>
        private void OnConfigureWiringMarkClicked(object sender, EventArgs e)
        {
            // The preview is discarded before the dialog opens, and RepeatTemp runs afterwards
            // whatever the dialog returned.
            this.CancelUpdateEntities();
            this.WiringMarkSettingConfigure(ValleLia.Application.MainForm, 2);
            this.RepeatTemp();
        }

        /// <summary>
        /// 点選択の[上向き][下向き][通過]ボタン押下時に設定を変更する
        /// </summary>
        private void OnChangePanel(object sender, EventArgs e)
        {
            // Ignored until OnInitialize finishes, so panel setup does not trigger a preview.
            if (this.isInitializeEnd)
            {
                // [上向き][下向き][通過]ボタンで記号の方向表記が変わるため、操作メッセージを変更する
                this.SetOperationMessage();
                this.RepeatTemp();
            }
        }

        /// <summary>
        /// 記号指示パネルの設定値が変更されたときの処理
        /// </summary>
        private void OnArticleMarkChanged(object sender, EventArgs e)
        {
            // Mark-dependent controls are disabled when no mark is in use: ID 0, marking
            // unchecked, or an empty mark setting. e.g. ID 5, checked, with entries present
            // enables both.
            bool isNotSelectZero = this.panelArticleMark.ArticleMarkID == 0 || !this.panelArticleMark.MarkChecked || this.ArticleMarkSetting.Infos.Count == 0;
            this.panelFloor.SetEnabledCheckBoxConstructisonDivision(!isNotSelectZero);
            this.panelArticleMarkDetail.Enabled = !isNotSelectZero;

            // An unknown ID leaves Detail and DefaultDetail as they were, but the override check
            // is cleared in every case.
            var info = this.ArticleMarkSetting.Infos[this.panelArticleMark.ArticleMarkID];
            if (info != null)
            {
                this.panelArticleMarkDetail.Detail = info.Detail;
                this.panelArticleMarkDetail.DefaultDetail = info.Detail;
            }
            this.panelArticleMarkDetail.IsCheckedDetail = false;

            this.panelArticleMarkDetail.UpdateDetailPanelEnable();
            this.SetArticleDetailPanelMaterialName();
        }

        /// <summary>
        /// 記号設定ボタンを押下時の処理
        /// </summary>
        private void OnArticleMarkConfigureClicked(object sender, EventArgs e)
        {
            // The preview is discarded before the settings dialog opens.
            this.CancelUpdateEntities();

            uint gId = this.panelArticleMark.ArticleGroupID;
            uint mId = this.panelArticleMark.ArticleMarkID;
            // gId and mId are passed by reference: the dialog starts from the panel's selection
            // and returns the one chosen there.
            if (this.ArticleMarkSettingConfigure(ValleLia.Application.MainForm, ref gId, ref mId) == DialogResult.OK)
            {
                // 工事区分を反映する
                this.panelFloor.SetConstructDivisionSetting(this.ConstructDivisionSetting.Clone());
                // 保存された記号設定を複製して反映する
                this.panelArticleMark.ArticleMarkSetting = this.ArticleMarkSetting.Clone();
                // 設定画面で選択されたグループIDと記号ID
                this.panelArticleMark.ArticleGroupID = gId;
                this.panelArticleMark.ArticleMarkID = mId;
                // コンテキストパネルにも反映する
                var cp = this.contextPanel;
                // Context copies exist only after the context form has been shown; their division
                // and mark panels are found by type among its controls.
                if (cp != null)
                {
                    foreach (Control c in cp.Controls)
                    {
                        var p = c as WiringCreateFloorPanel;
                        if (p != null)
                        {
                            p.SetConstructDivisionSetting(this.ConstructDivisionSetting.Clone());
                        }
                        var p2 = c as WiringCreateArticleMarkPanel;
                        if (p2 != null)
                        {
                            p2.ArticleMarkSetting = this.ArticleMarkSetting.Clone();
                            p2.ArticleGroupID = gId;
                            p2.ArticleMarkID = mId;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 記号選択の参照元を選択
        /// </summary>
        private void OnSpuitButtonClicked(object sender, EventArgs e)
        {
            // The button toggles: a second click while referencing cancels, otherwise a reference
            // is started.
            if (this.panelArticleMark.SpuitButtonChecked)
            {
                // 参照中の場合はキャンセル
                this.CancelSpuit();
                this.panelArticleMark.SpuitButtonChecked = false;
            }
            else
            {
                // 参照
                this.StartSpuit("Choose electrical wire to reference.");
                this.panelArticleMark.SpuitButtonChecked = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 新規に記号詳細情報を追加する
        /// </summary>
        private void OnAddSettingButtonClicked(object sender, EventArgs e)
        {
            // Adds a new detail entry without copying the selected mark's name and materials.
            this.AddArticleMarkSetting(sender, false);
        }

        /// <summary>
        /// 選択された記号詳細の設定値を新規の記号詳細にコピーして情報を追加する
        /// </summary>
        private void OnCopyAndAddSettingButtonClicked(object sender, EventArgs e)
        {
            // Adds a new detail entry that copies the selected mark's name and materials.
            this.AddArticleMarkSetting(sender, true);
        }

        /// <summary>
        /// 記号詳細情報の設定・更新処理
        /// </summary>
        /// <param name="sender">イベントを呼んだ側のインスタンス</param>
        /// <param name="isCopy">新規に記号詳細情報を作る時、選択されている記号詳細を複写するか判定するフラグ</param>
        private void AddArticleMarkSetting(object sender, bool isCopy)
        {
            // The dialog edits baseSetting, a Clone; the confirmed result is then inserted into
            // the command's own ArticleMarkSetting separately.
            ValleLia.Tools.ArticleMarkSetting baseSetting = this.ArticleMarkSetting.Clone();
            ArticleMarkInfo baseInfo = baseSetting.Infos[this.panelArticleMark.ArticleMarkID];
            // Nothing happens when the selected mark ID has no entry.
            if (baseInfo == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // The new entry takes its counts, empty flag and subscript from the detail panel; with
            // isCopy it also takes the selected mark's name and material IDs, otherwise an empty
            // name and list.
            ArticleMarkDetail detail = this.panelArticleMarkDetail.Detail;
            string name = "";
            var materialIDs = new List<uint>();

            if (isCopy)
            {
                name = baseInfo.Name;
                materialIDs = baseInfo.MaterialIDs;
            }

            // 記号詳細パネルの値で編集対象の記号情報を追加する
            var newInfoID = baseSetting.AddInfo(this.panelArticleMark.ArticleGroupID, name, detail.PowerLines, detail.EarthLines, detail.EmptyPlumbing, detail.Subscript, this.panelFloor.ConstructDivisionID, materialIDs);
            var editInfoIDs = new UInt32Collection();
            editInfoIDs.Add(newInfoID);

            // 部材で使用されているIDを取得する
            DbEntities entities = null;
            // IDs used by at least one entity are passed to the dialog.
            Dictionary<uint, DbEntities> usingSubsetEnts = this.GetUsingSubsetEnts(ref entities);
            var usingIDs = new UInt32Collection();
            foreach (uint id in usingSubsetEnts.Keys)
            {
                if (usingSubsetEnts[id].Count > 0)
                {
                    usingIDs.Add(id);
                }
            }

            // 記号詳細の設定ダイアログを作成する
            var editDialog = new ArticleMarkSettingEditDialog(false, baseSetting, editInfoIDs, this.panelArticleMark.ArticleGroupID, usingIDs);
            editDialog.CustomPatterns = this.Patterns.CustomPatterns;
            editDialog.ConstructDivisionSetting = this.ConstructDivisionSetting;
            // The dialog starts from the panel's division when that option is on, else from the
            // selected mark's division.
            if (this.panelFloor.IsConstructDivision)
            {
                editDialog.ConstructionID = this.panelFloor.ConstructDivisionID;
            }
            else
            {
                editDialog.ConstructionID = baseInfo.ConstructionID;
            }

            string cSize;
            cSize = "Cmd.Electric.ArticleMarkSettingPanel.EditDialog.Size";
            // Restores the dialog's saved window size under this key before showing it.
            ValleLia.Application.Parameters.GetWindowSize(cSize, editDialog);

            // 設定を行うためにウィンドウを表示
            if (ValleLia.Application.ModalDialog.Show(editDialog) == DialogResult.OK)
            {
                List<uint> newInfoMaterialIDs = editDialog.GetCurrentMaterialIDs();

                // 編集したグループを取得する。新規グループの場合は追加する
                uint gId = this.ArticleMarkSetting.Groups.Find(editDialog.GroupName);
                if (gId == 0 && editDialog.IsNewGroup())
                {
                    gId = this.ArticleMarkSetting.AddGroup(editDialog.GroupName);
                }

                // 指定中の記号の次に追加する
                uint mId = 0;
                foreach (var o in this.ArticleMarkSetting.Groups[gId].Order)
                {
                    mId += 1;
                    if (o == this.panelArticleMark.ArticleMarkID)
                    {
                        break;
                    }
                }
                var newMarkID = this.ArticleMarkSetting.InsertInfo(mId, gId, editDialog.Name, editDialog.PowerLines, editDialog.EarthLines, editDialog.EmptyPlumbing, editDialog.Subscript, editDialog.ConstructionID, newInfoMaterialIDs);

                // 記号設定を保存する
                this.UpdateArticleMarkSetting();

                // 追加した記号を指定する
                this.panelArticleMark.ArticleGroupID = gId;
                this.panelArticleMark.ArticleMarkID = newMarkID;

                // 記号詳細のチェックを消す
                this.panelArticleMarkDetail.IsCheckedDetail = false;
                this.panelArticleMarkDetail.UpdateDetailPanelEnable();

                // 新規の記号設定情報をコンテキストパネルに反映する
                var cp = this.contextPanel;
                if (cp != null)
                {
                    // Each context mark panel updates from the main mark panel.
                    foreach (Control c in cp.Controls)
                    {
                        var p = c as WiringCreateArticleMarkPanel;
                        if (p != null)
                        {
                            p.UpdateDetailBySettingButtons(this.panelArticleMark);
                        }
                    }
                }
            }
            // The window size is saved whether the dialog was confirmed or cancelled.
            string cSize2;
            cSize2 = "Cmd.Electric.ArticleMarkSettingPanel.EditDialog.Size";
            ValleLia.Application.Parameters.SetWindowSize(cSize2, editDialog);
            GC.KeepAlive(this);
        }
        #endregion
    }
}
