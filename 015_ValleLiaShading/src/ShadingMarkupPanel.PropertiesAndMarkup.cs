/*
 * Exposes the markup panel's state as properties backed by its own controls, plus the methods that
 * run a markup session. The MarkupMode property reads and writes the checked state of a group of
 * tool buttons. Setting it calls UpdateSubPagePanel, which ends drawing on the sub panel held in
 * currentPage and starts drawing on the one matching the checked button; SetSelectPage does the
 * same for editing a selected item through selectPage. AcquireParameters and UpdateParameters load
 * and store the mode, the author and status lists and the group expansion flags under
 * "ShadingMarkup." keys in Application.Parameters. SetMarkupText raises nextRouteInfoChecked, and
 * a later UpdateRouteInfoChecked call consumes it to turn route-info reading back on.
 * SetSceneComments fills the comment grid with each row's Tag holding its SceneComment, and
 * GetSceneComments rebuilds a collection from those tags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;
using ValleLia;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Shading
{
    /// <summary>
    /// シェーディングのマークアップ操作を行うパネル。
    /// ShadingMarkupPanelの役割、概要は以下となる。
    /// (1)メニュー(ボタンチェック状態変更)。
    /// (2)アクセス(ボタン、パネル)。
    /// (3)パラメータ取得/保存。
    /// (4)設定・クリア。
    /// (5)各マークアップサブパネルのプロパティの状態。
    /// (6)一時的な視点移動のオン/オフ。
    /// (7)経路情報読込のオン/オフ。
    /// </summary>
    public partial class ShadingMarkupPanel : UserControl, IHelpTopic, IMoveFocusByEnterKey
    {

        #region プロパティ

        public string SceneName
        {
            get { return this.sceneNameTextBox.Text; }
            set { this.sceneNameTextBox.Text = value; }
        }
		 
        public string Comment
        {
            get { return this.commentTextBox.Text; }
            set { this.commentTextBox.Text = value; }
        }


        public string Status
        {
            get { return this.comboBoxWithHeadlineStatus.Text; }
            set
            {
                // A null value leaves the combo box exactly as it is, so callers can pass null to
                // mean "no change".
                if (value == null)
                {
                    ;
                }
                else
                {
                    // A listed value is selected by index so that SelectedIndex stays in step with
                    // the text; an empty or unlisted value is written as free text instead.
                    if (!String.IsNullOrEmpty(value) && this.comboBoxWithHeadlineStatus.Items.Contains(value))
                    {
                        this.comboBoxWithHeadlineStatus.SelectedIndex =
                            this.comboBoxWithHeadlineStatus.Items.IndexOf(value);
                    }
                    else
                    {
                        this.comboBoxWithHeadlineStatus.Text = value;
                    }
                }
            }
        }

        /// <summary>
        /// The enum travels through the combo box as its name string: the setter writes
        /// value.ToString() and the getter parses the combo's Value back with StringConvert.ToEnum.
        /// </summary>
        public SceneComment.TopicTypes BCFStatus
        {
            get { return StringConvert.ToEnum<SceneComment.TopicTypes>(this.comboBoxWithHeadlineBCFStatus.Value); }
            set { this.comboBoxWithHeadlineBCFStatus.Value = value.ToString(); }
        }

        public DateTime Date
        {
            get { return this.dateTimePicker.Value; }
            // A default DateTime such as DateTime.MinValue lies below DateTimePicker.MinDateTime,
            // so anything at or below that bound is written as MinDateTime instead of the raw
            // value.
            set
            {
                if (value > DateTimePicker.MinDateTime)
                {
                    this.dateTimePicker.Value = value;
                }
                else
                {
                    this.dateTimePicker.Value = DateTimePicker.MinDateTime;
                }
            }
        }

        public string Author
        {
            get { return this.comboBoxWithHeadlineAuthor.Text; }
            set { this.comboBoxWithHeadlineAuthor.Text = value; }
        }

        /// <summary>
        /// The GUID is held only as the label's text, so reading it returns whatever string was
        /// last assigned.
        /// </summary>
        public string Guid
        {
            get { return this.labelGUID.Text; }
            set { this.labelGUID.Text = value; }
        }

        public MarkupMode MarkupMode
        {
            // The buttons are tested in a fixed order and the first checked one wins; with none
            // checked the result is MarkupMode.Non.
            get
            {
                MarkupMode mode = MarkupMode.Non;
                if (this.selectButton.Checked)
                {
                    mode = MarkupMode.Select;
                }
                else if (this.textButton.Checked)
                {
                    mode = MarkupMode.Text;
                }
                else if (this.lineTextButton.Checked)
                {
                    mode = MarkupMode.LineText;
                }
                else if (this.measureButton.Checked)
                {
                    mode = MarkupMode.Measure;
                }
                else if (this.lineButton.Checked)
                {
                    mode = MarkupMode.Line;
                }
                else if (this.arrowButton.Checked)
                {
                    mode = MarkupMode.Arrow;
                }
                else if (this.largeArrowButton.Checked)
                {
                    mode = MarkupMode.LargeArrow;
                }
                else if (this.ellipseButton.Checked)
                {
                    mode = MarkupMode.Ellipse;
                }
                else if (this.rectangleButton.Checked)
                {
                    mode = MarkupMode.Rectangle;
                }
                else if (this.roundedRectangleButton.Checked)
                {
                    mode = MarkupMode.RoundedRectangle;
                }
                else if (this.cloudButton.Checked)
                {
                    mode = MarkupMode.Cloud;
                }
                return mode;
            }
            set
            {
                // The comparison goes through the getter, so assigning the mode already shown
                // skips UpdateSubPagePanel and leaves the current drawing sub panel running.
                if (this.MarkupMode != value)
                {
                    // Every button is reassigned, so at most the matching one stays checked; a
                    // value with no button, such as Non or Spuit, unchecks all of them and the
                    // getter then reports Non.
                    this.selectButton.Checked = (value == MarkupMode.Select) ? true : false;
                    this.textButton.Checked = (value == MarkupMode.Text) ? true : false;
                    this.lineTextButton.Checked = (value == MarkupMode.LineText) ? true : false;
                    this.measureButton.Checked = (value == MarkupMode.Measure) ? true : false;
                    this.lineButton.Checked = (value == MarkupMode.Line) ? true : false;
                    this.arrowButton.Checked = (value == MarkupMode.Arrow) ? true : false;
                    this.largeArrowButton.Checked = (value == MarkupMode.LargeArrow) ? true : false;
                    this.ellipseButton.Checked = (value == MarkupMode.Ellipse) ? true : false;
                    this.rectangleButton.Checked = (value == MarkupMode.Rectangle) ? true : false;
                    this.roundedRectangleButton.Checked = (value == MarkupMode.RoundedRectangle) ? true : false;
                    this.cloudButton.Checked = (value == MarkupMode.Cloud) ? true : false;
                    this.UpdateSubPagePanel();
                }
            }
        }

        /// <summary>
        /// These getters expose the same sub panel instances that UpdateSubPagePanel places in
        /// currentPage and SetSelectPage places in selectPage.
        /// </summary>
        public ShadingMarkupSubTextPanel TextPanel
        {
            get
            {
                return this.textPanel;
            }
        }

        public ShadingMarkupSubLineTextPanel LineTextPanel
        {
            get
            {
                return this.lineTextPanel;
            }
        }

        public ShadingMarkupSubMeasurePanel MeasurePanel
        {
            get
            {
                return this.measurePanel;
            }
        }

        public ShadingMarkupSubLinePanel LinePanel
        {
            get
            {
                return this.linePanel;
            }
        }

        public ShadingMarkupSubArrowPanel ArrowPanel
        {
            get
            {
                return this.arrowPanel;
            }
        }

        public ShadingMarkupSubLargeArrowPanel LargeArrowPane
        {
            get
            {
                return this.largeArrowPane;
            }
        }

        public ShadingMarkupSubEllipsePanel EllipsePanel
        {
            get
            {
                return this.ellipsePanel;
            }
        }

        public ShadingMarkupSubRectanglePanel RectanglePanel
        {
            get
            {
                return this.rectanglePanel;
            }
        }

        public ShadingMarkupSubRoundedRectanglePanel RoundedRectanglePanel
        {
            get
            {
                return this.roundedRectanglePanel;
            }
        }

        public ShadingMarkupSubCloudPanel CloudPanel
        {
            get
            {
                return this.cloudPanel;
            }
        }

        public bool ViewChange
        {
            // Reports viewButton's check state; SceneViewPointMove treats it as the
            // highest-priority viewpoint-move button.
            get
            {
                return this.viewButton.Checked;
            }
            set
            {
                this.viewButton.Checked = value;
            }
        }

        public bool VisibleViewChange
        {
            get
            {
                return this.viewButton.Visible;
            }
            // Showing the button also expands Panel2 of splitContainerMarkupSubPanel and hiding it
            // collapses Panel2, so the two always change together.
            set
            {
                this.viewButton.Visible = value;
                if (value)
                {
                    this.splitContainerMarkupSubPanel.Panel2Collapsed = false;
                }
                else
                {
                    this.splitContainerMarkupSubPanel.Panel2Collapsed = true;
                }
            }
        }

        public bool EnabledViewChange
        {
            get
            {
                return this.viewButton.Enabled;
            }
            set
            {
                this.viewButton.Enabled = value;
            }
        }

        public bool ViewImage360Change
        {
            get
            {
                return this.viewButtonImage360.Checked;
            }
            set
            {
                this.viewButtonImage360.Checked = value;
            }
        }

        public bool EnabledViewImage360Change
        {
            get
            {
                return this.viewButtonImage360.Enabled;
            }
            set
            {
                this.viewButtonImage360.Enabled = value;
            }
        }

        public bool ViewPointChange
        {
            get
            {
                return this.flatButtonChangeViewpoint.Checked;
            }
            set
            {
                this.flatButtonChangeViewpoint.Checked = value;
            }
        }

        public bool EnabledViewPointChange
        {
            get
            {
                return this.flatButtonChangeViewpoint.Enabled;
            }
            set
            {
                this.flatButtonChangeViewpoint.Enabled = value;
            }
        }

        public bool InTempViewPointChange
        {
            // True while countTempViewPointChange is above zero, so nested temporary viewpoint
            // changes read as one active change.
            get
            {
                return (this.countTempViewPointChange > 0) ? true : false;
            }
        }

        public SceneViewPointMoveType SceneViewPointMove
        {
            // The getter checks viewButton, then viewButtonImage360, then
            // flatButtonChangeViewpoint; for example, with the first and third both checked it
            // returns Temporary. With none checked it returns EndTemporarily.
            get
            {
                SceneViewPointMoveType mode = SceneViewPointMoveType.EndTemporarily;
                if (this.ViewChange)
                {
                    mode = SceneViewPointMoveType.Temporary;
                }
                else if (this.ViewImage360Change)
                {
                    mode = SceneViewPointMoveType.OnlyRotate;
                }
                else if (this.ViewPointChange)
                {
                    mode = SceneViewPointMoveType.Update;
                }
                return mode;
            }
            set
            {
                // Each recognised value leaves at most one of the three buttons checked, and
                // EndTemporarily unchecks all three; any other value leaves the buttons unchanged.
                if (value == SceneViewPointMoveType.Temporary)
                {
                    this.ViewChange = true;
                    this.ViewImage360Change = false;
                    this.ViewPointChange = false;
                }
                else if (value == SceneViewPointMoveType.OnlyRotate)
                {
                    this.ViewChange = false;
                    this.ViewImage360Change = true;
                    this.ViewPointChange = false;
                }
                else if (value == SceneViewPointMoveType.Update)
                {
                    this.ViewChange = false;
                    this.ViewImage360Change = false;
                    this.ViewPointChange = true;
                }
                else if (value == SceneViewPointMoveType.EndTemporarily)
                {
                    this.ViewChange = false;
                    this.ViewImage360Change = false;
                    this.ViewPointChange = false;
                }
            }
        }

        public bool NextRouteInfoChecked
        {
            // Raised by SetMarkupText and cleared by UpdateRouteInfoChecked.
            get
            {
                return this.nextRouteInfoChecked;
            }
        }

        public CutPlanes CutPlanes
        {
            get
            {
                return this.cutPlanes;
            }
            set
            {
                this.cutPlanes = value;
            }
        }

        public CutPlanes PrevCutPlanes
        {
            get
            {
                return this.prevCutPlanes;
            }
            set
            {
                this.prevCutPlanes = value;
            }
        }

        public int[] ViewpointIndexList
        {
            // A null list yields an empty array, so callers can iterate the result without a null
            // check.
            get
            {
                if (this.viewpointIndexList != null)
                {
                    return this.viewpointIndexList.ToArray();
                }
                else
                {
                    return new int[0];
                }
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// Returns a fixed help topic key; the method is virtual so a derived panel can point to
        /// another topic.
        /// </summary>
        public virtual string GetHelpTopic()
        {
            return "Main.ShadingForm#CG_Scene";
        }
        
        /// <summary>
        /// A nesting counter rather than a flag: each true increments it and each false decrements
        /// it but never below zero. For example, true, true, false leaves the count at 1, so
        /// NoEvent still reads true.
        /// </summary>
        private bool NoEvent
        {
            get
            {
                return (this.countNoEvent > 0) ? true : false;
            }
            set
            {
                if (value)
                {
                    ++this.countNoEvent;
                }
                else
                {
                    if (this.countNoEvent > 0)
                    {
                        --this.countNoEvent;
                    }
                }
            }
        }
        /// <summary>
        /// Sets controls to move focus by enter key.
        /// </summary>
        /// <remarks>Enter キーで移動対象のコントロールを登録する</remarks>
        /// <param name="list">All focusing controls</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // The second argument puts each control into group 0 (position, floor, height,
            // direction, elevation, status, BCF status, date and author) or group 1 (the 360-image
            // rotation, direction and pitch boxes), in the order added here.
            list.Add(this.comboBoxWithHeadlineX, 0);
            list.Add(this.comboBoxWithHeadlineY, 0);
            list.Add(this.comboBoxWithHeadlineFloor, 0);
            list.Add(this.comboBoxWithHeadlineHeight, 0);
            list.Add(this.comboBoxWithHeadlineDirection, 0);
            list.Add(this.comboBoxWithHeadlineElevation, 0);
            list.Add(this.comboBoxWithHeadlineStatus, 0);
            list.Add(this.comboBoxWithHeadlineBCFStatus, 0);
            list.Add(this.dateTimePicker, 0);
            list.Add(this.comboBoxWithHeadlineAuthor, 0);

            list.Add(this.comboBoxWithHeadlineImage360Rotation, 1);
            list.Add(this.comboBoxWithHeadlineImage360DirectionY, 1);
            list.Add(this.comboBoxWithHeadlineImage360DirectionX, 1);
            list.Add(this.comboBoxWithHeadlineAnglePitch, 1);
            list.Add(this.comboBoxWithHeadlinePitch, 1);
        }
        /// <summary>
        /// 保存していたパラメータを設定する
        /// </summary>
        public void AcquireParameters()
        {
            string keyName;

            keyName = "ShadingMarkup.MarkupMode";
            // Assigning through the MarkupMode setter means a stored mode different from the
            // current one also switches the drawing sub panel. A missing key falls back to Text.
            this.MarkupMode = Application.Parameters.GetEnum(keyName, MarkupMode.Text);

            // The author list is cleared before reloading, but the status list below is not, so
            // status items already in the combo stay in front of the reloaded ones.
            this.comboBoxWithHeadlineAuthor.Items.Clear();
            keyName = "ShadingMarkup.AuthorCount";
            // AuthorCount says how many indexed keys to read. For example, a count of 3 reads
            // Author0, Author1 and Author2, skipping empty values and any value already in the
            // list.
            int count = Application.Parameters.GetInt32(keyName, 0);
            for (int i = 0; i < count; ++i)
            {
                string defaultValue = "";
                string baseKeyName = "ShadingMarkup.Author";
                string value = Application.Parameters.GetString(baseKeyName + i, defaultValue);

                if (!string.IsNullOrEmpty(value) && !this.comboBoxWithHeadlineAuthor.Items.Contains(value))
                {
                    this.comboBoxWithHeadlineAuthor.Items.Add(value);
                }
            }

            keyName = "ShadingMarkup.StatusCount";
            count = Application.Parameters.GetInt32(keyName, 0);
            // Loaded the same way as authors, from Status0 up to StatusCount-1. The Contains check
            // stops a stored value from duplicating an item already in the combo.
            for (int i = 0; i < count; ++i)
            {
                string defaultValue = "";
                string baseKeyName = "ShadingMarkup.Status";
                string value = Application.Parameters.GetString(baseKeyName + i, defaultValue);

                if (!string.IsNullOrEmpty(value) && !this.comboBoxWithHeadlineStatus.Items.Contains(value))
                {
                    this.comboBoxWithHeadlineStatus.Items.Add(value);
                }
            }

            keyName = "ShadingMarkup.BCF.Expanded";
            bool enabled = Application.Parameters.GetBoolean(keyName, true);
            // ExpandBCFGroup is called only when the toggle's state differs from the stored flag.
            // The default is expanded.
            if (this.flatButtonBCF.Checked != enabled)
            {
                this.ExpandBCFGroup(enabled);
            }

            keyName = "ShadingMarkup.Viewpoint.Expanded";
            enabled = Application.Parameters.GetBoolean(keyName, true);
            if (this.flatButtonViewpoint.Checked != enabled)
            {
                this.ExpandViewpointGroup(enabled);
            }


            // The delete button starts enabled only when a row in the target entity grid is
            // selected.
            if (this.dataGridViewTargetEntity.SelectedRows.Count == 0)
            {
                this.flatButtonEntityDelete.Enabled = false;
            }
            else
            {
                this.flatButtonEntityDelete.Enabled = true;
            }
        }

        /// <summary>
        /// パネルの状態を保存する
        /// </summary>
        public void UpdateParameters()
        {
            string keyName;

            keyName = "ShadingMarkup.MarkupMode";
            // The current mode is stored as an enum so AcquireParameters can read it back with
            // GetEnum.
            Application.Parameters.SetValue(keyName, this.MarkupMode);

            keyName = "ShadingMarkup.Author";
            // The prefix also matches "ShadingMarkup.AuthorCount", so that key is removed too and
            // rewritten after the loop. Author keys left over from a longer earlier list are
            // removed as well.
            Application.Parameters.RemoveStartsWith(keyName);
            int count = 0;
            // Only non-empty string items are written (as string turns any other item into null),
            // and at most 20 are kept. For example, items "A", "", "B" give Author0=A, Author1=B
            // and AuthorCount=2.
            foreach (object item in this.comboBoxWithHeadlineAuthor.Items)
            {
                string value = item as string;
                if (!string.IsNullOrEmpty(value))
                {
                    keyName = "ShadingMarkup.Author";
                    Application.Parameters.set_String(keyName + count, value);
                    ++count;
                }
                if (count == 20)
                {
                    break;
                }
            }
            keyName = "ShadingMarkup.AuthorCount";
            Application.Parameters.set_Int32(keyName, count);

            // The first two combo items are skipped and never stored. Past them, index counts
            // written items plus the offset, so index - offset is the next Status key number.
            int offset = 2;    // 先頭の固定項目分
            int index = 0;
            // For example, items [fixed, fixed, "Open", "", "Done"] give Status0=Open,
            // Status1=Done and StatusCount=2. Writing stops once 20 entries are stored. Old Status
            // keys are not removed, but AcquireParameters reads only StatusCount of them.
            foreach (object item in this.comboBoxWithHeadlineStatus.Items)
            {
                if (index < offset)
                {
                    ++index;
                    continue;
                }
                string value = item as string;
                if (!string.IsNullOrEmpty(value))
                {
                    keyName = "ShadingMarkup.Status";
                    Application.Parameters.set_String(keyName + (index - offset), value);
                    ++index;
                }
                if (index == offset + 20)
                {
                    break;
                }
            }
            keyName = "ShadingMarkup.StatusCount";
            Application.Parameters.set_Int32(keyName, index - offset);

            // グループ展開情報を更新
            FlatButton fb = null;
            // The expansion state of each group is taken from its toggle button's Checked value,
            // which AcquireParameters compares against when restoring.
            keyName = "ShadingMarkup.BCF.Expanded";
            fb = this.flatButtonBCF;
            Application.Parameters.set_Boolean(keyName, fb.Checked);

            keyName = "ShadingMarkup.Viewpoint.Expanded";
            fb = this.flatButtonViewpoint;
            Application.Parameters.set_Boolean(keyName, fb.Checked);

        }
        
        /// <summary>
        /// マークアップを開始する
        /// </summary>
        public void StartMarkup()
        {
            // Here the delete button follows the checked targets from GetCheckedTargets, whereas
            // AcquireParameters uses the grid's selected rows.
            if (this.GetCheckedTargets().Count == 0)
            {
                this.flatButtonEntityDelete.Enabled = false;
            }
            else
            {
                this.flatButtonEntityDelete.Enabled = true;
            }

            // The sub panel is refreshed before the undo/redo buttons and the scene comment target
            // selection.
            this.UpdateSubPagePanel();
            this.UpdateUndoRedoButton();
            this.UpdateSceneCommentTargetsSelection();
        }
        
        /// <summary>
        /// マークアップを終了する
        /// </summary>
        public void EndMarkup()
        {
            // Focus moves to the shading view first. Then the running drawing sub panel is ended
            // and currentPage cleared, so a later UpdateSubPagePanel does not end it a second
            // time.
            this.ShadingForm.ShadingPanel.Focus();
            IMarkupSubPanel subPanel = (IMarkupSubPanel)this.currentPage;
            if (subPanel != null)
            {
                subPanel.EndDrawingMode();
                this.currentPage = null;
            }
            // Hiding the view change button also collapses Panel2 of the split container. The
            // viewpoint and 360-image toggles are unchecked as well.
            this.VisibleViewChange = false;
            this.ViewPointChange = false;
            this.ViewImage360Change = false;

            this.AddDropDownAuthor();
            this.AddDropDownStatus();

            // Scene comment targets are cleared, and the viewpoint bar is cut back to one button
            // with no selection. The selection is reset without firing the bar's event.
            this.ShadingForm.ShadingPanel.ClearSceneCommentTargets();
            this.viewpointsBar.ButtonCount = 1;
            this.viewpointsBar.SetSelectedButtonIndexWithoutFireEvent(-1);
        }
        
        /// <summary>
        /// マークアップのマウス操作状態を取得する
        /// </summary>
        /// <returns>マークアップのマウス操作状態</returns>
        public MarkupMode GetMarkupMode()
        {
            // The MarkupMode property never yields Spuit; this method substitutes it. For example,
            // Text mode with textPanel.RouteInfoChecked set returns Spuit, while Text mode with it
            // unset returns Text.
            MarkupMode mode = this.MarkupMode;
            if (mode == MarkupMode.Text && this.textPanel.RouteInfoChecked)
            {
                mode = MarkupMode.Spuit;
            }
            else if (mode == MarkupMode.LineText && this.lineTextPanel.RouteInfoChecked)
            {
                mode = MarkupMode.Spuit;
            }
            return mode;
        }
        
        /// <summary>
        /// マークアップの文字を設定する
        /// </summary>
        /// <param name="text">マークアップの文字</param>
        public void SetMarkupText(string text)
        {
            MarkupMode mode = this.MarkupMode;
            // In the Text or LineText drawing modes the picked text goes to that panel and
            // route-info reading is switched off. nextRouteInfoChecked is raised so
            // UpdateRouteInfoChecked can switch it back on later.
            if (mode == MarkupMode.Text)
            {
                this.textPanel.MarkupText = text;
                this.textPanel.RouteInfoChecked = false;
                this.nextRouteInfoChecked = true;
            }
            else if (mode == MarkupMode.LineText)
            {
                this.lineTextPanel.MarkupText = text;
                this.lineTextPanel.RouteInfoChecked = false;
                this.nextRouteInfoChecked = true;
            }
            else if (mode == MarkupMode.Select)
            {
                IMarkupSubPanel subPanel = (IMarkupSubPanel)this.selectPage;
                if (subPanel == this.textPanel)
                {
                    this.textPanel.RouteInfoChecked = false;
                    this.textPanel.MarkupText = text;
                }
                else if (subPanel == this.lineTextPanel)
                {
                    this.lineTextPanel.RouteInfoChecked = false;
                    this.lineTextPanel.MarkupText = text;
                }
            }
        }
        
        /// <summary>
        /// 経路情報読み取りのオン/オフを更新する
        /// </summary>
        public void UpdateRouteInfoChecked()
        {
            // A one-shot step: the flag is cleared even when the mode is no longer Text or
            // LineText, in which case no panel gets route-info reading back.
            if (this.nextRouteInfoChecked)
            {
                this.nextRouteInfoChecked = false;
                MarkupMode mode = this.MarkupMode;
                if (mode == MarkupMode.Text)
                {
                    this.textPanel.RouteInfoChecked = true;
                }
                else if (mode == MarkupMode.LineText)
                {
                    this.lineTextPanel.RouteInfoChecked = true;
                }
            }
        }
        
        /// <summary>
        /// マークアップのマウス操作のサブパネルを変更する
        /// </summary>
        public void UpdateSubPagePanel()
        {
            // The previous drawing sub panel is always ended and the view change button hidden
            // before the new one is chosen. If no new panel starts, the button stays hidden.
            IMarkupSubPanel subPanel = (IMarkupSubPanel)this.currentPage;
            if (subPanel != null)
            {
                subPanel.EndDrawingMode();
                this.currentPage = null;
            }
            this.VisibleViewChange = false;

            // The buttons are checked in the same order as the MarkupMode getter. Select, or no
            // checked button, leaves currentPage null, so no sub panel draws.
            if (this.selectButton.Checked)
            {
                this.currentPage = null;
            }
            else if (this.textButton.Checked)
            {
                this.currentPage = this.textPanel;
            }
            else if (this.lineTextButton.Checked)
            {
                this.currentPage = this.lineTextPanel;
            }
            else if (this.measureButton.Checked)
            {
                this.currentPage = this.measurePanel;
            }
            else if (this.lineButton.Checked)
            {
                this.currentPage = this.linePanel;
            }
            else if (this.arrowButton.Checked)
            {
                this.currentPage = this.arrowPanel;
            }
            else if (this.largeArrowButton.Checked)
            {
                this.currentPage = this.largeArrowPane;
            }
            else if (this.ellipseButton.Checked)
            {
                this.currentPage = this.ellipsePanel;
            }
            else if (this.rectangleButton.Checked)
            {
                this.currentPage = this.rectanglePanel;
            }
            else if (this.roundedRectangleButton.Checked)
            {
                this.currentPage = this.roundedRectanglePanel;
            }
            else if (this.cloudButton.Checked)
            {
                this.currentPage = this.cloudPanel;
            }

            subPanel = (IMarkupSubPanel)this.currentPage;
            if (subPanel != null)
            {
                subPanel.StartDrawingMode();
                // Of all the drawing sub panels, only the measure panel shows the view change
                // button.
                if (this.currentPage == measurePanel)
                {
                    this.VisibleViewChange = true;
                }
                else
                {
                    this.VisibleViewChange = false;
                }
            }

            // The 360-image toggle is unchecked on every call, whichever sub panel is chosen.
            this.viewButtonImage360.Checked = false;
        }

        /// <summary>
        /// 戻す/やり直すボタンの状態を更新する
        /// </summary>
        public void UpdateUndoRedoButton()
        {
            // Each button is enabled only when the shading panel's markup items have at least one
            // step to undo or redo.
            this.undoButton.Enabled = (this.ShadingForm.ShadingPanel.MarkupItems.UndoCount > 0) ? true : false;
            this.redoButton.Enabled = (this.ShadingForm.ShadingPanel.MarkupItems.RedoCount > 0) ? true : false;
        }

        /// <summary>
        /// セレクトモードでの編集パネルを設定する
        /// </summary>
        /// <param name="markupItems">設定するマークアップアイテム</param>
        public void SetSelectPage(MarkupItems markupItems)
        {
            // The edit mode of any previously selected item's panel ends first. The view change
            // button is hidden only when such a panel existed.
            IMarkupSubPanel subPanel = (IMarkupSubPanel)this.selectPage;
            if (subPanel != null)
            {
                subPanel.EndEditMode();
                this.selectPage = null;
                this.VisibleViewChange = false;
            }

            // A null argument only ends the previous edit, leaving selectPage null.
            if (markupItems != null)
            {
                // The selected item's name picks the edit panel. "Base" reuses linePanel, and an
                // unknown name leaves selectPage null, so nothing enters edit mode.
                string name = markupItems.GetSelectedItemName();
                if (name == "Text")
                {
                    this.selectPage = this.textPanel;
                }
                else if (name == "LineText")
                {
                    this.selectPage = this.lineTextPanel;
                }
                else if (name == "Measure")
                {
                    this.selectPage = this.measurePanel;
                }
                else if (name == "Line")
                {
                    this.selectPage = this.linePanel;
                }
                else if (name == "Arrow")
                {
                    this.selectPage = this.arrowPanel;
                }
                else if (name == "LargeArrow")
                {
                    this.selectPage = this.largeArrowPane;
                }
                else if (name == "Ellipse")
                {
                    this.selectPage = this.ellipsePanel;
                }
                else if (name == "Rectangle")
                {
                    this.selectPage = this.rectanglePanel;
                }
                else if (name == "RoundedRectangle")
                {
                    this.selectPage = this.roundedRectanglePanel;
                }
                else if (name == "Cloud")
                {
                    this.selectPage = this.cloudPanel;
                }
                else if (name == "Base")
                {
                    this.selectPage = this.linePanel;
                }

                subPanel = (IMarkupSubPanel)this.selectPage;
                if (subPanel != null)
                {
                    subPanel.StartEditMode(markupItems);
                    // As in drawing mode, the view change button is shown only while editing a
                    // measure item.
                    if (this.selectPage == measurePanel)
                    {
                        this.VisibleViewChange = true;
                    }
                    else
                    {
                        this.VisibleViewChange = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// 外部からマークアップのセレクトモードへ設定する
        /// </summary>
        public void ToSelectMode()
        {
            // Goes through MarkupButton_ButtonClick with the select button as sender, the same
            // call path as a click on that button, rather than setting MarkupMode directly.
            FlatButton button = (FlatButton)this.selectButton;
            this.MarkupButton_ButtonClick(button, EventArgs.Empty);
        }

        /// <summary>
        /// 外部からマークアップモードを設定する
        /// </summary>
        /// <param name="mode">設定するマークアップモード</param>
        public void ToMarkupMode(string mode)
        {
            // The names match the MarkupMode member names and the item names used by
            // SetSelectPage. The comparison is exact and case-sensitive, and an unrecognised
            // string does nothing.
            FlatButton button;
            if (mode == "Text")
            {
                button = (FlatButton)this.textButton;
                this.MarkupButton_ButtonClick(button, EventArgs.Empty);
            }
            else if (mode == "LineText")
            {
                button = (FlatButton)this.lineTextButton;
                this.MarkupButton_ButtonClick(button, EventArgs.Empty);
            }
            else if (mode == "Measure")
            {
                button = (FlatButton)this.measureButton;
                this.MarkupButton_ButtonClick(button, EventArgs.Empty);
            }
            else if (mode == "Line")
            {
                button = (FlatButton)this.lineButton;
                this.MarkupButton_ButtonClick(button, EventArgs.Empty);
            }
            else if (mode == "Arrow")
            {
                button = (FlatButton)this.arrowButton;
                this.MarkupButton_ButtonClick(button, EventArgs.Empty);
            }
            else if (mode == "LargeArrow")
            {
                button = (FlatButton)this.largeArrowButton;
                this.MarkupButton_ButtonClick(button, EventArgs.Empty);
            }
            else if (mode == "Ellipse")
            {
                button = (FlatButton)this.ellipseButton;
                this.MarkupButton_ButtonClick(button, EventArgs.Empty);
            }
            else if (mode == "Rectangle")
            {
                button = (FlatButton)this.rectangleButton;
                this.MarkupButton_ButtonClick(button, EventArgs.Empty);
            }
            else if (mode == "RoundedRectangle")
            {
                button = (FlatButton)this.roundedRectangleButton;
                this.MarkupButton_ButtonClick(button, EventArgs.Empty);
            }
            else if (mode == "Cloud")
            {
                button = (FlatButton)this.cloudButton;
                this.MarkupButton_ButtonClick(button, EventArgs.Empty);
            }
            else if (mode == "Select")
            {
                button = (FlatButton)this.selectButton;
                this.MarkupButton_ButtonClick(button, EventArgs.Empty);
            }
        }

        /// <summary>
        /// スポイトをキャンセルする
        /// </summary>
        public void CancelSpuit()
        {
            // Both the edited panel and the drawing panel are checked. The text panel takes
            // precedence, so if selectPage is textPanel and currentPage is lineTextPanel, only
            // textPanel's route-info reading is cleared.
            IMarkupSubPanel selectSubPanel = (IMarkupSubPanel)this.selectPage;
            IMarkupSubPanel currentSubPanel = (IMarkupSubPanel)this.currentPage;
            if (selectSubPanel == this.textPanel || currentSubPanel == this.textPanel)
            {
                this.textPanel.RouteInfoChecked = false;
            }
            else if (selectSubPanel == this.lineTextPanel || currentSubPanel == this.lineTextPanel)
            {
                this.lineTextPanel.RouteInfoChecked = false;
            }
        }

        /// <summary>
        /// シーンコメントを設定する
        /// </summary>
        public void SetSceneComments(SceneComments comments, SceneViewpoints viewpoints)
        {
            // The grid is rebuilt from scratch, so rows from an earlier scene never mix with the
            // new comments.
            this.dataGridViewComments.Rows.Clear();

            foreach (SceneComment comment in comments)
            {
                // A negative index means the comment has no matching viewpoint and gets a blank
                // cell. Otherwise the index is shown one-based, so viewpoint 0 appears as 1.
                int viewpointIndex = viewpoints.GetViewpointIndex(comment.Guid);
                string date = comment.Date.ToString(Scene.GetDisplayDateFormat());
                object index;
                if (viewpointIndex >= 0)
                {
                    index = viewpointIndex + 1;
                }
                else
                {
                    index = "";
                }

                // The row's Tag keeps the SceneComment itself, which GetSceneComments reads back.
                // The Add result is checked before indexing the row.
                int i = this.dataGridViewComments.Rows.Add(new object[] { comment.Comment, date, index });
                if (i >= 0)
                {
                    this.dataGridViewComments.Rows[i].Tag = comment;
                }
            }

            // Sorting happens before the first row is selected, so the selected row, and the
            // preview built from it, is the first in sorted order.
            this.SortDataGridViewComments();

            if (this.dataGridViewComments.Rows.Count > 0)
            {
                this.dataGridViewComments.Rows[0].Selected = true;
            }

            this.UpdateCommentPreview();
        }

        public SceneComments GetSceneComments()
        {
            // The result is built only from the row Tags, so edits to cell text are not carried
            // into it. Grid order is discarded by the final SortByDate call.
            SceneComments comments = new SceneComments();
            foreach (DataGridViewRow row in this.dataGridViewComments.Rows)
            {
                comments.Add((SceneComment)row.Tag);
            }
            comments.SortByDate(true);

            return comments;
        }

        public void ClearTargetEntity()
        {
            // The ID list and the grid are cleared together so the two stay in step.
            this.targetEntityIDs.Clear();
            this.dataGridViewTargetEntity.Rows.Clear();
        }

        #endregion
    }
}
