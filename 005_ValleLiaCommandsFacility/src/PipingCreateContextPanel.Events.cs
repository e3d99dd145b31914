/*
 * Event handlers and setup helpers keep this piping-creation panel's controls in step with several
 * backing setting panels (angle, insulation and flow, height, size, layer, alignment, condition)
 * and with static DuctJoint and Canvas defaults. User edits flow one way: a handler reads the
 * changed control, writes the value to the matching backing panel or static default, and often
 * then raises an event for outside listeners through a raise_ method. Refreshes flow the other
 * way: the setup and reset helpers copy items, values and enabled or visible states from the
 * backing panels into the controls. The flags eventStarted, noEventLayerSelectedChanged,
 * noEventSizeTextChanged, noEventTypeSelected and noEventKubunSelectedChanged are set or cleared
 * around these programmatic writes, so the change events those writes cause return early and do
 * not echo back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Commands.Drawing;
using ValleLia.Math;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Facility {
    public partial class PipingCreateContextPanel2 : UserControl, IMoveFocusByEnterKey {

        #region Private Method

        /// <summary>
        /// 角度設定情報を設定.
        /// </summary>
        private void SetupAngleSettingPanel() {
            // Returns without touching the slope and bend boxes when no angle setting panel is
            // attached. Otherwise it applies the panel's enabled rules first and then fills both
            // combo boxes from it.
            var panel = this.angleSettingPanel;
            if (panel == null) {
                return;
            }

            // 使用可否設定.
            panel.ChangeEnabledComboBox(slopeComboBox, bendComboBox);
            // コンボボックスにアイテムを追加.
            panel.CopyToSlopeComboBox(slopeComboBox);
            panel.CopyToBendComboBox(bendComboBox);

            // The help icon mirrors the bend box, so it is hidden or greyed out whenever the bend
            // box is.
            this.helpIcon.Visible = this.bendComboBox.Visible;
            this.helpIcon.Enabled = this.bendComboBox.Enabled;

            // GC.KeepAlive only keeps this control reachable up to this call; it changes no state.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 保温情報を設定.
        /// </summary>
        private void SetupInsulationAndFlowPanel() {

            // With no insulation panel, or a hidden one, the whole row (panel6) is hidden and the
            // controls below it are pulled up by its height.
            var panel = insulationAndFlowPanel;
            if (panel == null || !panel.Visible) {
                panel6.Visible = false;
                // レイアウト処理.
                var deltaY = this.panel6.Height;

                // Example: with panel6 40 px high, panel3 at Top 200 moves to 160, the tab control
                // moves up 40, and a control 500 px tall shrinks to 460.
                this.panel3.Top = this.panel3.Top - deltaY;
                this.tabControl.Top = this.tabControl.Top - deltaY;

                this.Height -= deltaY;
                return;
            }

            var value = "AutoInsulation";
            // The insulation type list comes from the application's value list stored under this
            // key.
            this.insulationTypeValueBox.Items.AddRange(Application.ValueLists[value]);

            // The thickness choices are the insulation panel's history of thickness values.
            this.insulationThicknessValueBox.Items.AddRange(this.insulationAndFlowPanel.GetThicknessHistories());

            this.flowDisplayCheckBox.Enabled = this.insulationAndFlowPanel.FlowEnable;

            this.insulationCheckBox.Enabled = this.insulationAndFlowPanel.InsulationEnable;
            // Enabled rules: the type box and the display check need insulation to be both allowed
            // and attached, and the thickness box also needs automatic insulation off. For
            // example, enable=true, attach=true and auto=true leave only the thickness box
            // disabled.
            this.insulationTypeValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach;
            this.insulationThicknessValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable
                    && this.insulationAndFlowPanel.InsulationAttach && !this.insulationAndFlowPanel.IsAutoInsulation;
            this.insulationDisplayCheckBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach;

            this.flowDisplayCheckBox.Checked = this.insulationAndFlowPanel.FlowDisplay;

            this.insulationCheckBox.Checked = this.insulationAndFlowPanel.InsulationAttach;

            var autoInsulation = this.insulationAndFlowPanel.IsAutoInsulation;
            // The bool is matched by its string form against the item values. A negative not-found
            // index is clamped to 0, so the first item is selected.
            this.insulationTypeValueBox.SelectedIndex = System.Math.Max(this.insulationTypeValueBox.IndexOfValue(autoInsulation.ToString()), 0);

            this.insulationThicknessValueBox.ValueDouble = this.insulationAndFlowPanel.InsulationThickness;

            this.insulationDisplayCheckBox.Checked = this.insulationAndFlowPanel.InsulationDisplay;
            
            this.flowReverseCheckBox.Checked = this.insulationAndFlowPanel.FlowReverse;
            // Reverse is enabled only while flow display is checked, using the value just assigned
            // above.
            this.flowReverseCheckBox.Enabled = this.flowDisplayCheckBox.Checked;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 高さ情報を設定.
        /// </summary>
        private void ResetHeightControls() {

            // Re-reads every height-related control from the height panel. The height handlers
            // queue it with BeginInvoke, so it runs after the handler that changed the value has
            // returned.
            var panel = this.heightPanel;
            if (panel == null) {
                return;
            }

            // eventStarted stays off during the reset, so the change events raised by the Reset
            // calls return early instead of writing back to heightPanel and queuing another reset.
            // A null heightPanel returns before this line and leaves the flag unchanged.
            this.eventStarted = false;

            panel.ResetToHeightComboBox(this.heightComboBox);
            panel.ResetToBaseFloorComboBox(this.baseFloorComboBox);
            panel.ResetToOffSetHeightTextBoxWithHeadline(this.offSetHeightTextBoxWithHeadline);
            panel.ResetToOffSetHeightFlatComboBox(this.offSetHeightFlatComboBox);
            panel.ResetToIntervalComboBox(this.intervalComboBox);

            // label1 is the reference for the group of four level-up controls. They are written
            // only when label1's enabled state differs from the panel's, and all four then take
            // the same value.
            if (this.label1.Enabled != panel.EnabledLevelUpControl) {
                this.label1.Enabled = panel.EnabledLevelUpControl;
                this.helpIcon3.Enabled = panel.EnabledLevelUpControl;
                this.offSetHeightTextBoxWithHeadline.Enabled = panel.EnabledLevelUpControl;
                this.offSetHeightFlatComboBox.Enabled = panel.EnabledLevelUpControl;
            }

            // Visibility follows the same pattern, using label1's Visible state as the reference
            // for the group.
            if (this.label1.Visible != panel.VisibleLevelUpControl) {
                this.label1.Visible = panel.VisibleLevelUpControl;
                this.helpIcon3.Visible = panel.VisibleLevelUpControl;
                this.offSetHeightTextBoxWithHeadline.Visible = panel.VisibleLevelUpControl;
                this.offSetHeightFlatComboBox.Visible = panel.VisibleLevelUpControl;
            }

            // 角度設定パネルのリセット.
            this.ResetAngleSettingPanel();

            // The flag is turned back on only after the angle reset as well, so the slope and bend
            // handlers are also silenced during that reset.
            this.eventStarted = true;
        }

        /// <summary>
        /// 角度設定パネル情報をリセットする.
        /// </summary>
        private void ResetAngleSettingPanel() {
            // The order here is the reverse of SetupAngleSettingPanel: items are reset first and
            // the enabled rules are applied afterwards.
            var panel = this.angleSettingPanel;
            if (panel == null) {
                return;
            }

            // コンボボックスにアイテムを追加.
            panel.ResetToSlopeComboBox(this.slopeComboBox);
            panel.ResetToBendComboBox(this.bendComboBox);

            // 使用可否設定.
            panel.ChangeEnabledComboBox(this.slopeComboBox, this.bendComboBox);
            this.helpIcon.Visible = this.bendComboBox.Visible;
            this.helpIcon.Enabled = this.bendComboBox.Enabled;

            GC.KeepAlive(this);

        }

        #endregion

        #region 

        /// <summary>
        /// オフセット長を設定.
        /// </summary>
        private void SetOffsetLength() {
            // When the alignment group is disabled, the offset box is always disabled.
            if (!this.alignmentPanel.Enabled) {
                this.offsetLengthTextBox.Enabled = false;
                return;
            }

            // For these six joint types the offset box is enabled only when Alignment is positive,
            // so 0 disables it and 1 enables it. For any other type its enabled state is left as
            // it was.
            if (ParamType == ParamTypeFlags.Hopper
                || ParamType == ParamTypeFlags.CubeCylinderHopper
                || ParamType == ParamTypeFlags.Scurve
                || ParamType == ParamTypeFlags.Scurve2
                || ParamType == ParamTypeFlags.CardboardRectHopper
                || ParamType == ParamTypeFlags.CardboardRectScurve) {
                this.offsetLengthTextBox.Enabled = Alignment > 0;
            }

            GC.KeepAlive(this);
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// 曲りチェックボックスが変更した時に実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AngleSettingPanel_BendEnabledChanged(object sender, EventArgs e) {
            // Raised by the angle panel when bend use is toggled. The bend box follows EnabledBend
            // and the help icon follows the bend box.
            this.bendComboBox.Enabled = this.angleSettingPanel.EnabledBend;
            this.helpIcon.Visible = this.bendComboBox.Visible;
            this.helpIcon.Enabled = this.bendComboBox.Enabled;

            GC.KeepAlive(this);

        }

        /// <summary>
        /// ディビジョン変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DivisionComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // A new division changes the layer list. The layer combo is refilled with
            // noEventLayerSelectedChanged set, so LayerComboBox_SelectedChanged ignores the
            // selection changes the refill causes.
            this.layerPanel.LayerDivision = this.divisionComboBox.Value;
            this.noEventLayerSelectedChanged = true;
            this.layerPanel.CopyLayerComboBoxData(this.layerComboBox);
            this.noEventLayerSelectedChanged = false;

            // The local subset combo is then re-synced from the size panel's current selection.
            this.partsSubSetComboBox.SelectedPath = this.sizePanel.PartsSubSetComboBox.SelectedPath;

            GC.KeepAlive(this);

        }

        /// <summary>
        /// 配管レイヤーが変更したときに実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LayerComboBox_SelectedChanged(object sender, EventArgs e) {
            // This flag is set while the layer list is refilled programmatically after a division
            // or category change.
            if (this.noEventLayerSelectedChanged) {
                return;
            }
            // The location subset combo is reset only when none of the subset, plan subset or
            // wiring material controls is visible.
            if (!this.partsSubSetComboBox.Visible && !this.comboBoxWithHeadlinePlanSubset.Visible && (!this.wiringMaterialValueBox.Visible))
            {
                this.ResetLocationPartsSubSetComboBox();
            }
            // An empty or null layer name clears the selected layer; otherwise the layer is chosen
            // by name.
            if (string.IsNullOrEmpty(this.layerComboBox.SelectedLayerName)) {
                this.layerPanel.SelectedLayer = null;
            }
            else {
                this.layerPanel.LayerName = this.layerComboBox.SelectedLayerName;
            }
            this.partsSubSetComboBox.SelectedPath = this.sizePanel.PartsSubSetComboBox.SelectedPath;

            // 部門別継手呼称選択変更時の処理
            this.SetupPartsSubSetComboBox();

            // When the level-up label is hidden, panel2 is moved to panel4's location. p and p1
            // both hold panel4.Location, so panel2 ends up exactly there.
            if (!this.label1.Visible) {
                Point p;
                Point p1 = this.panel4.Location;
                p = this.panel4.Location;
                this.panel2.Location = new Point(p.X, p1.Y);
            }

            // The insulation and flow checks are refreshed for the new layer with eventStarted
            // off, so their own handlers do not fire back. Only values are copied here, not
            // enabled states.
            this.eventStarted = false;
            var panel = this.insulationAndFlowPanel;
            if (panel != null) {
                this.flowDisplayCheckBox.Checked = panel.FlowDisplay;
                this.insulationCheckBox.Checked = this.insulationAndFlowPanel.InsulationAttach;
                var autoInsulation = this.insulationAndFlowPanel.IsAutoInsulation;
                this.insulationTypeValueBox.SelectedIndex = System.Math.Max(this.insulationTypeValueBox.IndexOfValue(autoInsulation.ToString()), 0);
                this.insulationThicknessValueBox.ValueDouble = this.insulationAndFlowPanel.InsulationThickness;
                this.insulationDisplayCheckBox.Checked = this.insulationAndFlowPanel.InsulationDisplay;
            }
            this.eventStarted = true;
        }

        /// <summary>
        /// 部門別継手呼称選択変更時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PartsSubSetComboBox_SelectedChanged(object sender, EventArgs e) {
            // Ignores selection changes made while the panel is being set up programmatically.
            if (!this.eventStarted) {
                return;
            }
            // The path is pushed to the size panel before the event is raised, so listeners
            // already see the size panel holding the new path.
            this.sizePanel.PartsSubSetComboBox.SelectedPath = this.partsSubSetComboBox.SelectedPath;

            // イベントを呼び出す.
            this.raise_PartsSubSetSelectedChanged(this, e);

            // Size, height and alignment controls are rebuilt with events off. The insulation
            // block then refreshes only enabled states, using the same rules as
            // SetupInsulationAndFlowPanel.
            this.eventStarted = false;
            this.SetupSizeControls(false);
            this.SetupHeightControls(false);
            this.SetupAlignmentControls();

            var panel = this.insulationAndFlowPanel;
            if (panel != null) {
                this.insulationCheckBox.Enabled = panel.InsulationEnable;
                this.insulationTypeValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach;
                this.insulationThicknessValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable
                        && this.insulationAndFlowPanel.InsulationAttach && !this.insulationAndFlowPanel.IsAutoInsulation;
                this.insulationDisplayCheckBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach;
            }
            this.eventStarted = true;
        }

        /// <summary>
        /// サイズ１変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Size1ComboBox_TextChanged(object sender, EventArgs e) {

            // noEventSizeTextChanged guards against re-entry: the writes to size1ComboBox below
            // can raise this handler again, and that nested call returns at once.
            if (!this.eventStarted || this.noEventSizeTextChanged) {
                return;
            }

            if (this.sizePanel != null) {
                this.noEventSizeTextChanged = true;
                this.sizePanel.Size1Text = this.size1ComboBox.Text;
                // If the combo shows the literal "メイン管と同じ" but the size panel's Size1Text differs
                // after the assignment, the panel did not keep that text. Both size values and the
                // size check are then reloaded from the panel.
                if (this.size1ComboBox.Text == "メイン管と同じ" && this.sizePanel.Size1Text != "メイン管と同じ") {
                    this.size1ComboBox.ValueDouble = this.sizePanel.Size1;
                    this.size2ComboBox.ValueDouble = this.sizePanel.Size2;
                    this.sizeCheckBox.Checked = this.sizePanel.SizeCheckBoxChecked;
                }
                // The Size2 box, its label and the WH change button share one enabled rule taken
                // from the size panel.
                this.size2ComboBox.Enabled = this.sizePanel.IsEnabledSize2ComboBox();
                this.size2Label.Enabled = this.sizePanel.IsEnabledSize2ComboBox();
                this.whChangeButton.Enabled = this.sizePanel.IsEnabledSize2ComboBox();
                this.noEventSizeTextChanged = false;
            }
            // イベントを呼び出す.
            this.raise_SizeTextChanged(this, e);
        }

        /// <summary>
        /// サイズ２変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Size2ComboBox_TextChanged(object sender, EventArgs e) {

            if (!this.eventStarted) {
                return;
            }

            if (this.sizePanel != null) {
                // Size2 needs no re-entry guard, since it writes nothing back into the combo
                // boxes.
                this.sizePanel.Size2Text = this.size2ComboBox.Text;
            }
            // イベントを呼び出す.
            this.raise_SizeTextChanged(this, e);
        }

        /// <summary>
        /// ダクトレータボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DuctulatorButton_ButtonClick(object sender, EventArgs e) {

            // The parent form is closed before the size panel handles the click.
            this.ParentForm.Close();

            this.sizePanel.OnDuctulatorButtonClick();

            GC.KeepAlive(this);

        }

        /// <summary>
        /// WHセッティング時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WHChangeButton_ButtonClick(object sender, EventArgs e) {

            // After the size panel processes the click, both size lists are recopied and their
            // texts are set from the panel's resulting Size1Text and Size2Text.
            this.sizePanel.WHChangeButtonButtonClick();
            this.sizePanel.CopyToSize1ComboBox(this.size1ComboBox);
            this.sizePanel.CopyToSize2ComboBox(this.size2ComboBox);
            this.size1ComboBox.Text = this.sizePanel.Size1Text;
            this.size2ComboBox.Text = this.sizePanel.Size2Text;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 高さ変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeightComboBox_TextChanged(object sender, EventArgs e) {

            if (!this.eventStarted) {
                return;
            }

            // With a null heightPanel the write is skipped, but the event is still raised and the
            // reset is still queued.
            if (this.heightPanel != null) {
                this.heightPanel.RouteHeightText = this.heightComboBox.RouteHeightText;
            }

            // イベントを呼び出す.
            this.raise_HeightTextChanged(this, e);
            // BeginInvoke posts ResetHeightControls to this control's message queue, so the reset
            // runs after this handler has finished rather than inside it.
            this.BeginInvoke(new InvokeDelegate(this.ResetHeightControls));
        }

        /// <summary>
        /// 高さ変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeightComboBox_VerticalAlignmentChanged(object sender, EventArgs e) {

            if (!this.eventStarted) {
                return;
            }

            if (this.heightPanel != null) {
                this.heightPanel.VerticalAlignment = this.heightComboBox.VerticalAlignment;
            }

            // イベントを呼び出す.
            this.raise_HeightTextChanged(this, e);
            this.BeginInvoke(new InvokeDelegate(this.ResetHeightControls));
        }

        /// <summary>
        /// 基準フロア変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseFloorComboBox_SelectedChanged(object sender, EventArgs e) {

            // Unlike the other height handlers, a base floor change raises HeightTextChanged but
            // queues no ResetHeightControls.
            if (!this.eventStarted) {
                return;
            }

            if (this.heightPanel != null) {
                this.heightPanel.BaseFloorName = this.baseFloorComboBox.SelectedText;
            }
            // イベントを呼び出す.
            this.raise_HeightTextChanged(this, e);

        }

        /// <summary>
        /// 勾配変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SlopeComboBox_TextChanged(object sender, EventArgs e) {

            if (!this.eventStarted) {
                return;
            }

            if (this.angleSettingPanel != null) {
                // Slope edits go only to the angle panel; no event is raised for them.
                this.angleSettingPanel.SetSlopeByUserOperation(this.slopeComboBox.Text);
            }

            GC.KeepAlive(this);

        }

        /// <summary>
        /// 曲り変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BendComboBox_TextChanged(object sender, EventArgs e) {

            if (!this.eventStarted) {
                return;
            }

            if (this.angleSettingPanel != null) {
                // Bend edits are passed to the angle panel and are also announced through
                // BendTextChanged.
                this.angleSettingPanel.SetBendByUserOperation(this.bendComboBox.Text);
            }

            // イベントを呼び出す.
            this.raise_BendTextChanged(this, e);
        }

        /// <summary>
        /// コネクトチェックボックス変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NoConnectCheckBox_CheckedChanged(object sender, EventArgs e) {

            // Forwards the check change directly, with no eventStarted guard.
            this.raise_NoConnectCheckedChanged(this, e);
        }

        /// <summary>
        /// 芯を使う変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RouteBaseCheckBox_CheckedChanged(object sender, EventArgs e) {
            // Copies this control's RouteBase property into the condition panel on every change.
            this.conditionPanel.RouteBase = this.RouteBase;

            GC.KeepAlive(this);

        }

        /// <summary>
        /// 形状一覧のインデックス変更時 (プレビュー用). 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TypeListBox_HilightChanged(object sender, EventArgs e) {

            // The highlight preview is raised only while ParamType is None and type events are not
            // suppressed.
            if (this.noEventTypeSelected || this.ParamType != ParamTypeFlags.None) {
                return;
            }

            // イベントを呼び出す.
            this.raise_TypeHilightChanged(this, e);
        }

        /// <summary>
        /// 形状一覧のインデックス変更時.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TypeListBox_SelectedIndexChanged(object sender, EventArgs e) {

            if (this.noEventTypeSelected) {
                return;
            }
            // With no highlighted type, the selection is restored from backupSelectedType and no
            // event is raised.
            if(this.HilightType == null) {
                this.SelectedType = this.backupSelectedType;
            } else {

                if (this.ParamType == ParamTypeFlags.None) {
                    // For ParamType None the choice is final. noEventTypeSelected is set and is
                    // not cleared in this method, so later list events are ignored, and the parent
                    // form is closed if there is one.
                    this.noEventTypeSelected = true;

                    // イベントを呼び出す.
                    this.raise_TypeSelectedChanged(this, e);

                    if (this.ParentForm != null) {
                        this.ParentForm.Close();
                    }
                }
                else {
                    this.raise_TypeSelectedChanged(this, e);
                    if (!string.IsNullOrEmpty(this.HilightType)) {
                        // For pipe kinds 1 to 3, the height panel's target type is chosen from the
                        // first '|'-separated token of HilightType. This needs at least two
                        // tokens.
                        if (this.heightPanel.PipeKind == 1 || this.heightPanel.PipeKind == 2 || this.heightPanel.PipeKind == 3) {
                            string type;
                            var tokens = this.HilightType.Split('|');
                            if (tokens != null && tokens.Length > 1) {
                                type = tokens[0];
                                // Example: "X101|..." takes the branch case, while "X110|..." or
                                // an empty first token such as "|..." takes the bump case. Other
                                // suffixes leave TargetType unchanged. Either listed case then
                                // recopies the two offset-height controls from the height panel.
                                if (type.EndsWith("101") || type.EndsWith("114") || type.EndsWith("117")) {
                                    // 枝配線の時.
                                    this.heightPanel.TargetType = PipingCreateSettingPanel.DuctTargetType.DuctBranch;
                                    this.heightPanel.CopyToOffSetHeightTextBoxWithHeadline(this.offSetHeightTextBoxWithHeadline);
                                    this.heightPanel.CopyToOffSetHeightFlatComboBox(this.offSetHeightFlatComboBox);
                                }
                                else if (string.IsNullOrEmpty(type) || type.EndsWith("109") || type.EndsWith("120") || type.EndsWith("110")) {
                                    // チーズ　レジューサ　べベルの時.
                                    this.heightPanel.TargetType = PipingCreateSettingPanel.DuctTargetType.DuctBump;
                                    this.heightPanel.CopyToOffSetHeightTextBoxWithHeadline(this.offSetHeightTextBoxWithHeadline);
                                    this.heightPanel.CopyToOffSetHeightFlatComboBox(this.offSetHeightFlatComboBox);
                                }

                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 方向転換チェックボックス変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReverseCheckBox_CheckedChanged(object sender, EventArgs e) {

            this.raise_ReverseCheckedChanged(this, e);

        }

        /// <summary>
        /// アライメント変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlignmentRadioButton_CheckedChanged(object sender, EventArgs e) {

            // The offset box's enabled state is recomputed first. The condition panel receives the
            // new Alignment only while the alignment group is enabled.
            this.SetOffsetLength();

            // アライメント.
            if (this.alignmentPanel.Enabled) {
                this.conditionPanel.Alignment = this.Alignment;
            }

            GC.KeepAlive(this);

        }

        #region DuctJoint Setting

        /// <summary>
        /// エルボCR変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ElbowCurvatureTextBox_TextChanged(object sender, System.EventArgs e) {

            if (!this.eventStarted) {
                return;
            }
            // DuctJoint defaults are static and set through the type, so the new value applies to
            // every later use of these defaults, not only to this panel. SettingChanged then
            // notifies listeners.
            DuctJoint.DefaultElbowCurvature = this.elbowCurvatureTextBox.ValueDouble;

            this.raise_SettingChanged(this, e);
        }

        /// <summary>
        /// 丸エルボCR変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SilentElbowCurvatureTextBox_TextChanged(object sender, EventArgs e) {

            if (!this.eventStarted) {
                return;
            }
            SilentElbow.DefaultSilentElbowCurvature = this.silentElbowCurvatureTextBox.ValueDouble;

            this.raise_SettingChanged(this, e);
        }

        /// <summary>
        /// ベベル長変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BumpHopperLengthTextBox_TextChanged(object sender, EventArgs e) {

            if (!this.eventStarted) {
                return;
            }
            DuctJoint.DefaultBumpHopperLength = this.bumpHopperLengthTextBox.ValueDouble;

            this.raise_SettingChanged(this, e);
        }

        /// <summary>
        /// ベベルゴー変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BumpHopperTumorTextBox_TextChanged(object sender, EventArgs e) {

            if (!this.eventStarted) {
                return;
            }
            DuctJoint.DefaultBumpHopperTumor = this.bumpHopperTumorTextBox.ValueDouble;

            this.raise_SettingChanged(this, e);
        }

        /// <summary>
        /// ホッパ長変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HopperLengthTextBox_TextChanged(object sender, EventArgs e) {

            if (!this.eventStarted) {
                return;
            }
            // CubeCylinderHopper keeps its own length default; every other type writes the general
            // hopper default.
            if (this.ParamType == ParamTypeFlags.CubeCylinderHopper) {
                DuctJoint.DefaultCubeCylinderHopperLength = this.hopperLengthTextBox.ValueDouble;
            }
            else {
                DuctJoint.DefaultHopperLength = this.hopperLengthTextBox.ValueDouble;
            }
            this.raise_SettingChanged(this, e);
        }

        /// <summary>
        /// ホッパ角度変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HopperAngleComboBox_TextChanged(object sender, EventArgs e) {

            if (!this.eventStarted) {
                return;
            }
            // Same split as the hopper length: CubeCylinderHopper has a separate limit-angle
            // default.
            if (this.ParamType == ParamTypeFlags.CubeCylinderHopper) {
                DuctJoint.DefaultCubeCylinderHopperLimitAngle = this.hopperAngleComboBox.ValueDouble;
            }
            else {
                DuctJoint.DefaultHopperLimitAngle = this.hopperAngleComboBox.ValueDouble;
            }
            this.raise_SettingChanged(this, e);
        }

        /// <summary>
        /// 長さを固定変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HopperLengthModeRadioButton_CheckedChanged(object sender, EventArgs e) {
            if (!this.eventStarted) {
                return;
            }
            // Each mode enables only its own input: length mode enables the length box and angle
            // mode enables the angle box.
            this.hopperLengthTextBox.Enabled = this.hopperLengthModeRadioButton.Checked;
            this.hopperAngleComboBox.Enabled = this.hopperAngleModeRadioButton.Checked;
            if (this.ParamType == ParamTypeFlags.CubeCylinderHopper) {
                // Length mode is stored as the length button's checked state.
                DuctJoint.DefaultCubeCylinderHopperLengthMode = this.hopperLengthModeRadioButton.Checked;
            }
            else {
                DuctJoint.DefaultHopperLengthMode = this.hopperLengthModeRadioButton.Checked;
            }
            this.raise_SettingChanged(this, e);
        }

        /// <summary>
        /// 角度を固定変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HopperAngleModeRadioButton_CheckedChanged(object sender, EventArgs e) {
            if (!this.eventStarted) {
                return;
            }
            this.hopperLengthTextBox.Enabled = this.hopperLengthModeRadioButton.Checked;
            this.hopperAngleComboBox.Enabled = this.hopperAngleModeRadioButton.Checked;
            if (this.ParamType == ParamTypeFlags.CubeCylinderHopper) {
                // Length mode is stored here as the inverse of the angle button. When the two
                // buttons are mutually exclusive, both handlers therefore write the same
                // length-mode value.
                DuctJoint.DefaultCubeCylinderHopperLengthMode = !this.hopperAngleModeRadioButton.Checked;
            }
            else {
                DuctJoint.DefaultHopperLengthMode = !this.hopperAngleModeRadioButton.Checked;
            }
            this.raise_SettingChanged(this, e);
        }

        /// <summary>
        /// S字長変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScurveLengthTextBox_TextChanged(object sender, EventArgs e) {

            if (!this.eventStarted) {
                return;
            }

            DuctJoint.DefaultScurveLength = this.scurveLengthTextBox.ValueDouble;

            this.raise_SettingChanged(this, e);
        }

        /// <summary>
        /// オフセット長変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OffsetLengthTextBox_TextChanged(object sender, EventArgs e) {

            if (!this.eventStarted) {
                return;
            }

            // The DuctJoint offset default is updated only for these six types, while the
            // condition panel always receives the offset. For a type outside the list, only
            // conditionPanel.OffsetLength changes.
            if (this.ParamType == ParamTypeFlags.Hopper
                || this.ParamType == ParamTypeFlags.CubeCylinderHopper
                || this.ParamType == ParamTypeFlags.Scurve
                || this.ParamType == ParamTypeFlags.Scurve2
                || this.ParamType == ParamTypeFlags.CardboardRectHopper
                || this.ParamType == ParamTypeFlags.CardboardRectScurve) {
                DuctJoint.DefaultOffSetLEngth = this.offsetLengthTextBox.ValueDouble;
            }
            this.conditionPanel.OffsetLength = this.offsetLengthTextBox.ValueDouble;
            this.raise_SettingChanged(this, e);
        }

        #endregion

        /// <summary>
        /// 区分コンボボックス変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxKubun_SelectedChanged(object sender, EventArgs e) {
            // This flag is set while the category combo is filled programmatically.
            if (this.noEventKubunSelectedChanged) {
                return;
            }
            // Item 0 maps to LayerKubun true and any other item maps to false. The layer controls
            // are then rebuilt with layer-change events suppressed.
            this.layerPanel.LayerKubun = (this.comboBoxKubun.Selected == 0);
            this.noEventLayerSelectedChanged = true;
            this.SetupLayerControls(false);
            this.noEventLayerSelectedChanged = false;
        }

        /// <summary>
        /// Y分岐角度変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void branch2LengthYTextBox_TextChanged(object sender, EventArgs e) {
            if (!this.eventStarted) {
                return;
            }
            // The branch length defaults use the same guarded pattern as the joint settings: write
            // the static default, then raise SettingChanged.
            DuctJoint.DefaultBranch2LengthY = this.branch2LengthYTextBox.ValueDouble;

            this.raise_SettingChanged(this, e);

        }

        
        /// <summary>
        /// C字横曲がり・現場合わせ変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void branch2LengthCXTextBox_TextChanged(object sender, EventArgs e) {
            if (!this.eventStarted) {
                return;
            }
            DuctJoint.DefaultBranch2LengthCX = this.branch2LengthCXTextBox.ValueDouble;

            this.raise_SettingChanged(this, e);

        }

        /// <summary>
        /// C字たて曲がり・現場合わせ変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void branch2LengthCYTextBox_TextChanged(object sender, EventArgs e) {
            if (!this.eventStarted) {
                return;
            }
            DuctJoint.DefaultBranch2LengthCY = this.branch2LengthCYTextBox.ValueDouble;

            this.raise_SettingChanged(this, e);
        }

        /// <summary>
        /// 配管条件パネル側サーバル変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sizeCheckBox_CheckedChanged(object sender, System.EventArgs e) {

            if (!this.eventStarted) {
                return;
            }

            if (this.sizePanel != null) {
                // The plan-size check is pushed to the size panel and announced first. The size
                // controls are then rebuilt with events off, so the refreshed size boxes do not
                // re-enter the size handlers.
                this.sizePanel.SetPlanSizeCheckBox(this.sizeCheckBox.Checked);
            }

            this.raise_SizeTextChanged(this, e);

            this.eventStarted = false;

            this.SetupSizeControls(false);

            this.eventStarted = true;
        }

        private void offSetHeightFlatComboBox_SelectedChanged(object sender, EventArgs e) {
            if (!this.eventStarted) {
                return;
            }
            if (this.heightPanel != null) {
                // The flat combo's Selected value becomes the height panel's level-up alignment.
                // As with the other height edits, a full reset is queued.
                this.heightPanel.LevelUpAlignment = this.offSetHeightFlatComboBox.Selected;
            }
            this.raise_HeightTextChanged(this, e);
            this.BeginInvoke(new InvokeDelegate(this.ResetHeightControls));

        }

        private void offSetHeightTextBoxWithHeadline_TextChanged(object sender, EventArgs e) {
            if (!this.eventStarted) {
                return;
            }

            if (this.heightPanel != null) {
                // The level-up height is read as a number from the text box; the reset queued
                // below then refreshes all height controls from the panel.
                this.heightPanel.LevelUpHeight = this.offSetHeightTextBoxWithHeadline.ValueDouble;
            }

            this.raise_HeightTextChanged(this, e);
            this.BeginInvoke(new InvokeDelegate(this.ResetHeightControls));
        }

        private void scurve2LengthTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!this.eventStarted) {
                return;
            }

            // The S-curve 2, circle hopper and circle elbow defaults follow the same guarded
            // write-then-notify pattern.
            DuctJoint.DefaultScurve2Length = this.scurve2LengthTextBox.ValueDouble;

            this.raise_SettingChanged(this, e);
        }

        private void circleHopperLengthTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!this.eventStarted) {
                return;
            }

            DuctJoint.DefaultCircleHopperLength = this.circleHopperLengthTextBox.ValueDouble;

            this.raise_SettingChanged(this, e);
        }

        private void circleElbowCurvatureTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!this.eventStarted) {
                return;
            }

            DuctJoint.DefaultCircleDuctCurvature = this.circleElbowCurvatureTextBox.ValueDouble;

            this.raise_SettingChanged(this, e);
        }

        private void canvasCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.eventStarted) {
                return;
            }

            // The length box is usable only while canvas mode is checked. Both canvas values go to
            // static Canvas defaults.
            this.canvasLengthTextBoxWithHeadline.Enabled = this.canvasCheckBox.Checked;
            Canvas.DefaultCanvasMode = this.canvasCheckBox.Checked;

            this.raise_SettingChanged(this, e);
        }

        private void canvasLengthTextBoxWithHeadline_TextChanged(object sender, EventArgs e)
        {
            if (!this.eventStarted) {
                return;
            }

            Canvas.DefaultCanvasLength = this.canvasLengthTextBoxWithHeadline.ValueDouble;

            this.raise_SettingChanged(this, e);
        }

        /// <summary>
        /// 作図条件パネル側平面サイズコンボボックス変更時.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxWithHeadlinePlanSubset_SelectedIndexChanged(object sender, EventArgs e) {
            if (!this.eventStarted) {
                return;
            }

            if (this.sizePanel != null) {
                // The plan subset index is applied to the size panel, and the resulting path is
                // mirrored into the local subset combo. Nothing is raised here.
                this.sizePanel.SetPlanPartsSubSelectedIndex(this.comboBoxWithHeadlinePlanSubset.SelectedIndex);
                this.partsSubSetComboBox.SelectedPath = this.sizePanel.PartsSubSetComboBox.SelectedPath;
            }

            GC.KeepAlive(this);

        }

        /// <summary>
        /// Flatボタン変更時.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void flatButton1_ButtonClick(object sender, EventArgs e) {
            // Acts only when button 1 is off: it turns on, button 2 turns off, and because button
            // 1 is then checked the type list moves to index 0. Clicking a button that is already
            // on does nothing.
            if (!this.flatButton1.Checked) {
                this.flatButton1.Checked = !this.flatButton1.Checked;
                this.flatButton2.Checked = !this.flatButton1.Checked;
                if (this.flatButton1.Checked) {
                    this.typeListBox.SelectedIndex = 0;

                } else {
                    this.typeListBox.SelectedIndex = 1;
                }

            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Flatボタン変更時.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void flatButton2_ButtonClick(object sender, EventArgs e) {
            // Mirror of flatButton1: turning button 2 on turns button 1 off, so the type list
            // moves to index 1.
            if (!this.flatButton2.Checked) {
                this.flatButton2.Checked = !this.flatButton2.Checked;
                this.flatButton1.Checked = !this.flatButton2.Checked;
                if (this.flatButton1.Checked) {
                    this.typeListBox.SelectedIndex = 0;

                } else {
                    this.typeListBox.SelectedIndex = 1;
                }

            }

            GC.KeepAlive(this);

        }

        /// <summary>
        /// 昇降アップダウン上をクリックした時に実行.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void flatButtonUp_Click(object sender, EventArgs e) {
            // プロパティからチェック状態を得る.
            if (this.updnPanel != null && this.updnPanel.UpDownFlag != 1) {
                // 上がクリックされていなかったら.
                this.updnPanel.UpDownFlag = 1;
                // UpDownFlag has three states: 1 for up, -1 for down and 0 for neither. Example:
                // from 0 an up click gives 1, a second up click gives 0, and a down click from 1
                // gives -1.
                this.UpDownFlag = 1;
            }
            else {
                // 上がクリックされていたら上下ボタンともにオフにする.
                if (this.updnPanel != null) {
                    this.updnPanel.UpDownFlag = 0;
                }
                // With no updnPanel the first test fails, so every up click lands here and sets
                // the local flag to 0.
                this.UpDownFlag = 0;
            }

            // イベントを実行.
            this.raise_UpDownChanged(this, e);
        }

        /// <summary>
        /// 昇降アップダウン下をクリックした時に実行.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void flatButtonDn_Click(object sender, EventArgs e) {
            // プロパティからチェック状態を得る.
            if (this.updnPanel != null && this.updnPanel.UpDownFlag != -1) {
                // ボタンがクリックされていなかったら.
                this.updnPanel.UpDownFlag = -1;
                // Down uses the same toggle: -1 when not already down, otherwise 0 on both the
                // panel and this control.
                this.UpDownFlag = -1;
            }
            else {
                // ボタンがクリックされていたら上下ボタンともにオフにする.
                if (this.updnPanel != null) {
                    this.updnPanel.UpDownFlag = 0;
                }
                this.UpDownFlag = 0;
            }

            // イベントを実行.
            this.raise_UpDownChanged(this, e);
        }

        /// <summary>
        /// 昇降アップダウン高さを合わせるボタンをクリックした時に実行.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void flatButtonSameHeight_ButtonClick(object sender, EventArgs e) {
            // プロパティからチェック状態を得る.
            this.flatButtonSameHeight.Checked = !this.flatButtonSameHeight.Checked;
            // The same-height button toggles its own check and raises the event on every click,
            // with no eventStarted guard.
            this.raise_SameHeightButtonClicked(this, e);
        }
        #endregion
    }
}
