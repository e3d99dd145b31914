/*
 * A settings dialog for bulk marker placement that collects a classification, a tab, a type, a
 * title, a content text and two flags, and remembers them between runs through Parameters. The
 * constructor loads the last saved values, and the caller reads the results through the read-only
 * and read/write properties once the dialog returns. The classification and tab fields use list
 * drop-downs filled from the MarkerManagementInfos passed in, with the tab list depending on the
 * current classification. Type and title use history drop-downs, and any of the three text link
 * boxes can get property links from a property selection dialog. On OK, FormClosing validates the
 * input first, and only a close that is not cancelled reaches OnFormClosed, which saves the values
 * and history.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// マーカ一括配置設定ダイアログクラスです。
    /// </summary>
    public class MarkerBulkPlacementSettingDialog : Form, IMoveFocusByEnterKey
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="document">ドキュメント</param>
        /// <param name="infos">マーカ情報</param>
        /// <param name="propertyIDs">属性IDリスト</param>
        public MarkerBulkPlacementSettingDialog(ValleLia.Databases.Document document, ValleLia.Tools.MarkerManagementInfos infos, System.Collections.Specialized.StringCollection propertyIDs)
        {
            // The designer sets FormBorderStyle to None. Switching to Sizable after the layout is
            // built, and pinning MinimumSize to the designed size, lets the user enlarge the
            // dialog but not shrink it below its layout.
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MinimumSize = this.Size;

            Application.DpiHelper.SetupDefaultFont(this);                           // DPIに合わせてフォントサイズを調整するのに必要

            // These three are kept for later handlers: document for the MarkerPanel checks, infos
            // for the classification and tab lists, and propertyIDs for the property selection
            // dialog.
            this.document = document;
            this.infos = infos;
            this.propertyIDs = propertyIDs;

            // The casts assume the document passed in is a ValleLia.Drawing.Document. Any other
            // Document type throws InvalidCastException here, before the dialog is shown.
            this.classificationValueBox.Value = ((ValleLia.Drawing.Document)document).MarkerPanel.Classification;
            this.tabValueBox.Value = ((ValleLia.Drawing.Document)document).MarkerPanel.TabName;
            string parameterString;
            string parameterID;
            parameterID = "CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.Type";
            parameterString = "";
            // The saved type wins when it is non-empty. Otherwise the first entry of the type
            // history is used, but only when the stored history count is above zero. If neither is
            // available, Type keeps the designer's empty format.
            string type = Parameters.GetString(parameterID, parameterString);
            string parameterIntID;
            parameterIntID = "CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.Type.History.Count";
            int parameterIntNumber;
            parameterIntNumber = 0;
            int typeHistoryCount = Parameters.GetInt32(parameterIntID, parameterIntNumber);
            if (string.IsNullOrEmpty(type) == false)
            {
                this.Type = type;
            }
            else
            {
                if (typeHistoryCount > 0)
                {
                    string defaultValue;
                    defaultValue = "";
                    string parameterID1;
                    parameterID1 = "CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.Type.History.0.Name";
                    this.Type = Parameters.GetString(parameterID1, defaultValue);
                }
            }
            string description;
            string layer;
            string parameterID2;
            parameterID2 = "CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.Title";
            layer = "名称";
            description = "}{#/Link#}";
            // The default is built by concatenation to
            // "{#Link#}:{#EntityID/#}:Common.Appellation::{名称}{#/Link#}", which is a single link
            // whose shown text is the brace-wrapped name.
            this.Title = Parameters.GetString(parameterID2, "{#Link#}:{#EntityID/#}:Common.Appellation::{" + layer + description);
            string description1;
            string layer1;
            string markName;
            string parameterID3;
            parameterID3 = "CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.ContentText";
            layer1 = "レイヤー";
            description1 = "}{#/Link#} ";
            markName = "基準フロア";
            // The default joins two links, separated by the trailing space in description1:
            // "{#Link#}:{#EntityID/#}:Route.BaseFloorName::{基準フロア}{#/Link#}
            // {#Link#}:{#EntityID/#}:Common.LayerID::{レイヤー}{#/Link#}". It reuses description from
            // the title default to close the second link.
            this.ContentText = Parameters.GetString(parameterID3, "{#Link#}:{#EntityID/#}:Route.BaseFloorName::{" + markName + description1 + "{#Link#}:{#EntityID/#}:Common.LayerID::{" + layer1 + description);
            string parameterID4;
            parameterID4 = "CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.VisibleMarkerNo";
            // The defaults match the designer: marker numbers are shown and duplicate suppression
            // is off when nothing has been saved yet.
            this.isVisibleMarkerNoCheckBox.Checked = Parameters.GetBoolean(parameterID4, true);
            string parameterID5;
            parameterID5 = "CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.NotCreateWhenAlreadyExist";
            this.notCreateWhenAlreadyExistCheckBox.Checked = Parameters.GetBoolean(parameterID5, false);
        }
        #endregion

        #region プロパティ

        #region 分類
        /// <summary>
        /// 分類の取得です。
        /// </summary>
        public string Classification
        {
            get
            {
                // Read-only. It changes only by typing or by picking from the classification
                // drop-down, and FormClosing guarantees it is non-empty and free of '|' whenever
                // the dialog closes with OK.
                return this.classificationValueBox.Value;
            }
        }
        #endregion

        #region タブ
        /// <summary>
        /// タブの取得です。
        /// </summary>
        public string Tab
        {
            get
            {
                // Read-only. It is subject to the same OK-time checks as Classification, and
                // ClassificationDropDownSelected can overwrite it with the first tab of the chosen
                // classification.
                return this.tabValueBox.Value;
            }
        }
        #endregion

        #region 種別
        /// <summary>
        /// 種別の取得/設定です。
        /// </summary>
        public string Type
        {
            get
            {
                // The value is the link box's StringFormat, meaning the text together with any
                // embedded link markup, not just the visible text.
                return this.typeTextLinkBox.StringFormat;
            }
            set
            {
                this.typeTextLinkBox.StringFormat = value;
            }
        }
        #endregion

        #region タイトル
        /// <summary>
        /// タイトルの取得/設定です。
        /// </summary>
        public string Title
        {
            get
            {
                // Like Type, the title round-trips as StringFormat, so the link markup inserted by
                // InsertLinkButtonClicked is kept in what the caller reads.
                return this.titleTextLinkBox.StringFormat;
            }
            set
            {
                this.titleTextLinkBox.StringFormat = value;
            }
        }
        #endregion

        #region 内容テキスト
        /// <summary>
        /// 内容テキストの取得/設定です。
        /// </summary>
        public string ContentText
        {
            get
            {
                // Unlike Type and Title, this value is saved on OK but never added to a history
                // list, because it has no history drop-down.
                return this.contentsTextLinkBox.StringFormat;
            }
            set
            {
                this.contentsTextLinkBox.StringFormat = value;
            }
        }
        #endregion

        #region 見出し番号を表示するか
        /// <summary>
        /// 見出し番号を表示するかを取得します。
        /// </summary>
        public bool IsVisibleMarkerNo
        {
            get
            {
                // The designer's initial state is overridden by the constructor from the saved
                // parameter, so this reflects the last OK'd choice until the user changes it.
                return this.isVisibleMarkerNoCheckBox.Checked;
            }
        }
        #endregion

        #region 同一位置が存在したら作成しない
        /// <summary>
        /// 同一位置が存在したら作成しないかを取得します。
        /// </summary>
        public bool NotCreateWhenAlreadyExist
        {
            get
            {
                // The value is saved on OK in OnFormClosed and restored by the constructor, with
                // false as the first-run default.
                return this.notCreateWhenAlreadyExistCheckBox.Checked;
            }
        }
        #endregion

        #endregion

        #region オーバーライド

        #region OnFormClosed
        /// <summary>
        /// クローズ処理です。
        /// </summary>
        /// <param name="e">FormClosedEventArgs</param>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Saving happens only for an OK close. Because a cancelled FormClosing keeps the form
            // open, reaching this point with OK means the validation in
            // MarkerBulkPlacementSettingDialog_FormClosing passed.
            base.OnFormClosed(e);

            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                {
                    string parameterID;
                    parameterID = "CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.Type";
                    // The type is saved even when empty, so clearing it is remembered. It is added
                    // to the history only when non-empty, which keeps blanks out of the drop-down
                    // and out of the constructor's history fallback.
                    Parameters.set_String(parameterID, this.Type);
                    if (string.IsNullOrEmpty(this.Type) == false)
                    {
                        DropDownFormPinList.AddParameter("CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.Type.History", this.Type);
                    }
                }
                string id;
                id = "CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.Title";
                // The title follows the same pattern: the value is always saved, and history is
                // added only for non-empty text. This feeds the list that
                // TitleDropDownButton_ButtonClick shows.
                Parameters.set_String(id, this.Title);
                if (string.IsNullOrEmpty(this.Title) == false)
                {
                    DropDownFormPinList.AddParameter("CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.Title.History", this.Title);
                }
                string id1;
                id1 = "CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.ContentText";
                Parameters.set_String(id1, this.ContentText);
                CheckBox checkBox;
                checkBox = this.isVisibleMarkerNoCheckBox;
                string id2;
                id2 = "CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.VisibleMarkerNo";
                // Both check box states are written on every OK close, whether or not they
                // changed.
                Parameters.set_Boolean(id2, checkBox.Checked);
                CheckBox checkBox1;
                checkBox1 = this.notCreateWhenAlreadyExistCheckBox;
                string id3;
                id3 = "CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.NotCreateWhenAlreadyExist";
                Parameters.set_Boolean(id3, checkBox1.Checked);
            }
        }
        #endregion

        #endregion

        #region IMoveFocusByEnterKey メンバ

        #region MoveFocusByEnterKey
        /// <summary>
        /// エンターキーでフォーカスを移動させるグループリストを追加します。
        /// </summary>
        /// <param name="list">エンターキーでフォーカスを移動させるグループリスト</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // All five text controls go into group 0, so Enter moves through them in this order.
            // The two check boxes are not part of the chain.
            list.Add(this.classificationValueBox, 0);
            list.Add(this.tabValueBox, 0);
            list.Add(this.typeTextLinkBox, 0);
            list.Add(this.titleTextLinkBox, 0);
            list.Add(this.contentsTextLinkBox, 0);
        }
        #endregion

        #endregion

        #region 内部プロシージャ

        #region MarkerBulkPlacementSettingDialog_FormClosing
        /// <summary>
        /// クローズ処理です。
        /// </summary>
        /// <param name="sender">イベントの送り手</param>
        /// <param name="e">FormClosingEventArgs</param>
        private void MarkerBulkPlacementSettingDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Checks run only for OK, in a fixed order: an empty classification, then an empty
            // tab, then a '|' in either field. Only the first failure is reported, and focus moves
            // to that field so the user can correct it.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                if (string.IsNullOrEmpty(this.classificationValueBox.Value) == true)
                {
                    ValleLia.Application.MessageBox.ShowError("分類が入力されていません。", this.Text);
                    e.Cancel = true;
                    this.classificationValueBox.Focus();
                }
                else
                {
                    if (string.IsNullOrEmpty(this.tabValueBox.Value) == true)
                    {
                        ValleLia.Application.MessageBox.ShowError("タブが入力されていません。", this.Text);
                        e.Cancel = true;
                        this.tabValueBox.Focus();
                    }
                    else
                    {
                        System.Collections.Generic.List<ValueBox> valueBoxes;
                        valueBoxes = new System.Collections.Generic.List<ValueBox>();
                        valueBoxes.Add(this.classificationValueBox);
                        valueBoxes.Add(this.tabValueBox);
                        // Both boxes are already known to be non-empty here, so IndexOfAny never
                        // runs on null. For example, a classification of "A|B" gives charLoc 1,
                        // and the message names the box's Title and the character '|'. The loop
                        // then stops, so a '|' in the tab field is reported only once the
                        // classification is clean.
                        foreach (ValueBox box in valueBoxes)
                        {
                            int charLoc;
                            char[] c1;
                            c1 = new char[] {'|'};
                            charLoc = box.Value.IndexOfAny(c1);
                            if (charLoc >= 0)
                            {
                                ValleLia.Application.MessageBox.ShowError(string.Format("{0}に'{1}'は使用できません。", box.Title, box.Value[charLoc]), this.Text);
                                e.Cancel = true;
                                box.Focus();
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region ClassificationDropDownButton_ButtonClick
        /// <summary>
        /// 分類項目のドロップダウンボタンのクリック処理です。
        /// </summary>
        /// <param name="sender">イベントの送り手</param>
        /// <param name="e">EventArgs</param>
        private void ClassificationDropDownButton_ButtonClick(object sender, EventArgs e)
        {
            ValleLia.Forms.Controls.DropDownFormListBox box;
            int width;
            System.Drawing.Rectangle localBounds;
            int titleWidth;
            System.Drawing.Point point;
            point = this.classificationValueBox.Location;
            point = this.PointToScreen(point);
            titleWidth = this.classificationValueBox.TitleWidth;
            // The drop-down starts below the value box and to the right of its title area, so it
            // lines up with the input part rather than the label.
            point.X = point.X + titleWidth;
            System.Drawing.Size size;
            size = this.classificationValueBox.Size;
            point.Y = size.Height + point.Y;
            int space;
            System.Drawing.Point ddLoc;
            System.Drawing.Point valLoc;
            ddLoc = this.classificationDropDownButton.Location;
            valLoc = this.classificationValueBox.Location;
            int titleWid;
            titleWid = this.classificationValueBox.TitleWidth;
            // The width runs from the start of the input area to the right edge of the drop-down
            // button. For example, with the value box at X 10, a title width of 60, the button at
            // X 200 and a button width of 20: space is 130 and width is 150, which spans X 70 to
            // 220.
            space = ddLoc.X - titleWid - valLoc.X;
            width = this.classificationDropDownButton.Width + space;
            Form form;
            // An empty key makes CreateDropDown return a DropDownFormListBox, so the as cast on
            // the next line yields a usable list box.
            form = this.CreateDropDown("", point, width);
            box = form as ValleLia.Forms.Controls.DropDownFormListBox;
            box.Selected += new ValleLia.Forms.Controls.SelectedIndexEventHandler(this.ClassificationDropDownSelected);
            box.SetDropDownItems(this.infos.GetClassificationList());
            System.Drawing.Rectangle local;
            local = this.classificationValueBox.Bounds;
            localBounds = this.RectangleToScreen(local);
            localBounds.X = point.X;
            localBounds.Width = width;
            // The value box's screen rectangle is passed with its X and width replaced by the
            // drop-down's, so CalcBounds works with the same horizontal span that was computed
            // above.
            box.CalcBounds(localBounds);
            box.Show(this);
        }
        #endregion

        #region ClassificationDropDownSelected
        /// <summary>
        /// メニュー選択イベントプロシージャです。
        /// </summary>
        /// <param name="sender">イベント送呼出インスタンス</param>
        /// <param name="e">SelectedIndexEventArgs</param>
        private void ClassificationDropDownSelected(object sender, SelectedIndexEventArgs e)
        {
            ValleLia.Tools.MarkerManagementClassification classification;
            System.Collections.Generic.List<string> list;
            // The list is fetched again rather than taken from the drop-down, and the index is
            // range-checked against it. An out-of-range index leaves the classification text
            // unchanged.
            list = this.infos.GetClassificationList();
            if (list.Count > e.Index)
            {
                this.classificationValueBox.Value = list[e.Index];
            }

            // Whenever the document has a MarkerPanel, the tab is reset to the first tab of
            // whatever classification is now in the box. An unknown classification or an empty tab
            // list leaves the tab unchanged.
            if (((ValleLia.Drawing.Document)this.document).MarkerPanel != null)
            {
                classification = this.infos[this.classificationValueBox.Value];
                if (classification != null)
                {
                    if (classification.GetTabList().Count > 0)
                    {
                        this.tabValueBox.Value = classification.GetTabList()[0];
                    }
                }
            }
            this.classificationValueBox.Focus();
        }
        #endregion

        #region TabDropDownButton_ButtonClick
        /// <summary>
        /// タブ項目のドロップダウンボタンのクリック処理です。
        /// </summary>
        /// <param name="sender">イベントの送り手</param>
        /// <param name="e">EventArgs</param>
        private void TabDropDownButton_ButtonClick(object sender, EventArgs e)
        {
            ValleLia.Forms.Controls.DropDownFormListBox box;
            int width;
            System.Drawing.Rectangle localBounds;
            int titleWidth;
            System.Drawing.Point point;
            point = this.tabValueBox.Location;
            point = this.PointToScreen(point);
            titleWidth = this.tabValueBox.TitleWidth;
            point.X = point.X + titleWidth;
            System.Drawing.Size size;
            size = this.tabValueBox.Size;
            point.Y = size.Height + point.Y;
            int space;
            System.Drawing.Point ddLoc;
            System.Drawing.Point valLoc;
            ddLoc = this.tabDropDownButton.Location;
            valLoc = this.tabValueBox.Location;
            int titleWid;
            titleWid = this.tabValueBox.TitleWidth;
            space = ddLoc.X - titleWid - valLoc.X;
            width = this.tabDropDownButton.Width + space;
            Form form;
            // This uses the same geometry as the classification drop-down, based on the tab box
            // and its button.
            form = this.CreateDropDown("", point, width);
            box = form as ValleLia.Forms.Controls.DropDownFormListBox;
            box.Selected += new ValleLia.Forms.Controls.SelectedIndexEventHandler(this.TabDropDownSelected);
            // Items are set only when the document has a MarkerPanel and the current
            // classification text matches an entry in infos. Otherwise the list box is shown with
            // no items.
            if (((ValleLia.Drawing.Document)this.document).MarkerPanel != null)
            {
                ValleLia.Tools.MarkerManagementClassification classification;
                classification = this.infos[this.classificationValueBox.Value];
                if (classification != null)
                {
                    box.SetDropDownItems(classification.GetTabList());
                }
            }
            System.Drawing.Rectangle local;
            local = this.tabValueBox.Bounds;
            localBounds = this.RectangleToScreen(local);
            localBounds.X = point.X;
            localBounds.Width = width;
            box.CalcBounds(localBounds);
            box.Show(this);
        }
        #endregion

        #region TabDropDownSelected
        /// <summary>
        /// メニュー選択イベントプロシージャです。
        /// </summary>
        /// <param name="sender">イベント送呼出インスタンス</param>
        /// <param name="e">SelectedIndexEventArgs</param>
        private void TabDropDownSelected(object sender, SelectedIndexEventArgs e)
        {
            if (((ValleLia.Drawing.Document)this.document).MarkerPanel != null)
            {
                ValleLia.Tools.MarkerManagementClassification classification;
                classification = this.infos[this.classificationValueBox.Value];
                if (classification != null)
                {
                    // The index is checked against the tab list of the classification currently in
                    // the box, which is the same lookup that filled the drop-down.
                    if (classification.GetTabList().Count > e.Index)
                    {
                        this.tabValueBox.Value = classification.GetTabList()[e.Index];
                    }
                }
            }
            this.tabValueBox.Focus();
        }
        #endregion

        #region TypeDropDownButton_ButtonClick
        /// <summary>
        /// 種別項目のドロップダウンボタンのクリック処理です。
        /// </summary>
        /// <param name="sender">イベントの送り手</param>
        /// <param name="e">EventArgs</param>
        private void TypeDropDownButton_ButtonClick(object sender, EventArgs e)
        {
            ValleLia.Forms.Controls.DropDownFormPinList list;
            int width;
            System.Drawing.Point point;
            point = this.typeTextLinkBox.Location;
            point = this.PointToScreen(point);
            System.Drawing.Size size;
            size = this.typeTextLinkBox.Size;
            point.Y = size.Height + point.Y;
            int space;
            System.Drawing.Point ddLoc;
            System.Drawing.Point valLoc;
            ddLoc = this.typeDropDownButton.Location;
            valLoc = this.typeTextLinkBox.Location;
            // Type boxes have no title area, so the width spans from the text box's left edge to
            // the button's right edge. For example, with the box at X 10, the button at X 300 and
            // a button width of 20: space is 10 and width is 310, which covers X 10 to 320.
            space = this.typeDropDownButton.Width - valLoc.X;
            width = ddLoc.X + space;
            Form form;
            // A non-empty key makes CreateDropDown build a DropDownFormPinList over the type
            // history, which is the same key that OnFormClosed adds to.
            form = this.CreateDropDown("CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.Type.History", point, width);
            list = form as ValleLia.Forms.Controls.DropDownFormPinList;
            list.Closed += new ValleLia.Forms.Controls.DropDownFormPinList.TextHistoryCloseEventHandler(this.TypeDropDownButtonClosed);
            list.Show(this);
        }
        #endregion

        #region TypeDropDownButtonClosed
        /// <summary>
        /// 種別プルダウンボタン終了処理です。
        /// </summary>
        /// <param name="text">選択文字</param>
        /// <param name="checkes">チェック状態リスト</param>
        private void TypeDropDownButtonClosed(string text, System.Collections.Generic.List<bool> checkes)
        {
            // An empty text leaves the current type unchanged. The check states list is not used.
            if (string.IsNullOrEmpty(text) == false)
            {
                this.Type = text;
            }
        }
        #endregion

        #region TitleDropDownButton_ButtonClick
        /// <summary>
        /// タイトル項目のドロップダウンボタンのクリック処理です。
        /// </summary>
        /// <param name="sender">イベントの送り手</param>
        /// <param name="e">EventArgs</param>
        private void TitleDropDownButton_ButtonClick(object sender, EventArgs e)
        {
            ValleLia.Forms.Controls.DropDownFormPinList list;
            int width;
            System.Drawing.Point point;
            point = this.titleTextLinkBox.Location;
            point = this.PointToScreen(point);
            System.Drawing.Size size;
            size = this.titleTextLinkBox.Size;
            point.Y = size.Height + point.Y;
            int space;
            System.Drawing.Point ddLoc;
            System.Drawing.Point valLoc;
            ddLoc = this.titleDropDownButton.Location;
            valLoc = this.titleTextLinkBox.Location;
            // This uses the same span calculation as the type drop-down, applied to the title box
            // and its button.
            space = this.titleDropDownButton.Width - valLoc.X;
            width = ddLoc.X + space;
            Form form;
            form = this.CreateDropDown("CmdPanel.Drawing.MarkerBulkPlacementSettingDialog.Title.History", point, width);
            list = form as ValleLia.Forms.Controls.DropDownFormPinList;
            list.Closed += new ValleLia.Forms.Controls.DropDownFormPinList.TextHistoryCloseEventHandler(this.TitleDropDownButtonClosed);
            list.Show(this);
        }
        #endregion

        #region TitleDropDownButtonClosed
        /// <summary>
        /// タイトルプルダウンボタン終了処理です。
        /// </summary>
        /// <param name="text">選択文字</param>
        /// <param name="checkes">チェック状態リスト</param>
        private void TitleDropDownButtonClosed(string text, System.Collections.Generic.List<bool> checkes)
        {
            // Like the type handler, only a non-empty selection replaces the title.
            if (string.IsNullOrEmpty(text) == false)
            {
                this.Title = text;
            }
        }
        #endregion

        #region CreateDropDown
        /// <summary>
        /// ドロップダウンを作成します。
        /// </summary>
        /// <param name="pinListKey">履歴リストのパラメータ ID</param>
        /// <param name="location">位置</param>
        /// <param name="width">コントロールの幅</param>
        /// <returns>ドロップダウン</returns>
        private Form CreateDropDown(string pinListKey, System.Drawing.Point location, int width)
        {
            Form dropDown;
            ValleLia.Tools.StringCollection strings;
            strings = new ValleLia.Tools.StringCollection();
            // The key selects the kind of drop-down. Empty gives a plain list box for
            // classification and tab. Any other value gives a pin list bound to that history key,
            // built with an empty StringCollection. The form is only placed and sized here, and
            // the caller attaches handlers and shows it.
            if (string.IsNullOrEmpty(pinListKey) == true)
            {
                dropDown = new ValleLia.Forms.Controls.DropDownFormListBox();
            }
            else
            {
                dropDown = new ValleLia.Forms.Controls.DropDownFormPinList(pinListKey, strings, true);
            }
            dropDown.Location = location;
            dropDown.Width = width;
            return dropDown;
        }
        #endregion

        #region InsertLinkButtonClicked
        /// <summary>
        /// リンク挿入ボタンクリック処理です。
        /// </summary>
        /// <param name="sender">イベントの送り手</param>
        /// <param name="e">EventArgs</param>
        private void InsertLinkButtonClicked(object sender, EventArgs e)
        {
            ValleLia.Forms.Controls.TextLinkBox box;
            ValleLia.Forms.Controls.FlatButton button;
            button = sender as ValleLia.Forms.Controls.FlatButton;
            if (button != null)
            {
                // The sender is mapped to its own text link box, and any other button returns
                // without opening the dialog.
                if (button == this.typeInsertLinkButton)
                {
                    box = this.typeTextLinkBox;
                }
                else if (button == this.titleInsertLinkButton)
                {
                    box = this.titleTextLinkBox;
                }
                else if (button == this.contentsInsertLinkButton)
                {
                    box = this.contentsTextLinkBox;
                }
                else
                {
                    return;
                }

                ValleLia.Tools.PropertyInfo property;
                MarkerBulkPlacementPropertySelectDialog dialog;
                // The dialog is built from the propertyIDs passed to this form. Nothing is
                // inserted when it is cancelled or returns no property.
                dialog = new MarkerBulkPlacementPropertySelectDialog(this.propertyIDs);
                if (ValleLia.Application.ModalDialog.Show(dialog, "Cmd.Drawing.MarkerBulkPlacement.MarkerBulkPlacementPropertySelectDialog") == System.Windows.Forms.DialogResult.OK)
                {
                    property = dialog.GetSelectPropertyInfo();
                    if (property != null)
                    {
                        string primaryTable;
                        string ID;
                        string wordWrap;
                        primaryTable = "";
                        ID = property.ID;
                        wordWrap = "{#EntityID/#}";
                        // The link is inserted with an empty table, the EntityID wrapper, the
                        // property ID and the property name in braces as its shown text. This is
                        // the same shape as the constructor's default links. Select returns focus
                        // to the box afterwards.
                        box.InsertValue(primaryTable, wordWrap, ID, "", "{" + property.Name + "}");
                        box.Select();
                    }
                }
            }
        }
        #endregion

        #region LinkParameterClicked
        /// <summary>
        /// リンクパラメータクリック処理です。
        /// </summary>
        /// <param name="sender">イベントの送り手</param>
        /// <param name="e">EventArgs</param>
        private void LinkParameterClicked(object sender, EventArgs e)
        {
            ValleLia.Forms.Controls.TextLinkBox box;
            box = sender as ValleLia.Forms.Controls.TextLinkBox;
            if (box != null)
            {
                ValleLia.Tools.PropertyInfo property;
                MarkerBulkPlacementPropertySelectDialog dialog;
                dialog = new MarkerBulkPlacementPropertySelectDialog(this.propertyIDs);
                // The current link's property is preselected, and the link at onLinkIndex is then
                // replaced in place with SetAtValue rather than adding a new one.
                dialog.SelectedProperty = box.onLinkPropertyID;
                if (ValleLia.Application.ModalDialog.Show(dialog, "Cmd.Drawing.MarkerBulkPlacement.MarkerBulkPlacementPropertySelectDialog") == System.Windows.Forms.DialogResult.OK)
                {
                    property = dialog.GetSelectPropertyInfo();
                    if (property != null)
                    {
                        string primaryTable;
                        string ID;
                        int index;
                        string wordWrap;
                        primaryTable = "";
                        ID = property.ID;
                        wordWrap = "{#EntityID/#}";
                        index = box.onLinkIndex;
                        box.SetAtValue(index, primaryTable, wordWrap, ID, "", "{" + property.Name + "}");
                    }
                }
            }
        }
        #endregion

        #endregion

        #region Windows フォーム デザイナーで生成されたコード
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose. The finally block
            // makes sure base cleanup runs even if that throws.
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        #region InitializeComponent
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources;
            resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerBulkPlacementSettingDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.classificationValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.classificationDropDownButton = new ValleLia.Forms.Controls.FlatButton();
            this.tabDropDownButton = new ValleLia.Forms.Controls.FlatButton();
            this.tabValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.titleDropDownButton = new ValleLia.Forms.Controls.FlatButton();
            this.typeDropDownButton = new ValleLia.Forms.Controls.FlatButton();
            this.typeInsertLinkButton = new ValleLia.Forms.Controls.FlatButton();
            this.titleInsertLinkButton = new ValleLia.Forms.Controls.FlatButton();
            this.contentsTextLinkBox = new ValleLia.Forms.Controls.TextLinkBox();
            this.contentsInsertLinkButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.isVisibleMarkerNoCheckBox = new System.Windows.Forms.CheckBox();
            this.titleTextLinkBox = new ValleLia.Forms.Controls.TextLinkBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.typeTextLinkBox = new ValleLia.Forms.Controls.TextLinkBox();
            this.notCreateWhenAlreadyExistCheckBox = new System.Windows.Forms.CheckBox();
            this.helpIcon = new ValleLia.Forms.Controls.HelpIcon();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // classificationValueBox
            // 
            resources.ApplyResources(this.classificationValueBox, "classificationValueBox");
            this.classificationValueBox.Name = "classificationValueBox";
            // 
            // classificationDropDownButton
            // 
            resources.ApplyResources(this.classificationDropDownButton, "classificationDropDownButton");
            this.classificationDropDownButton.DropDownButton = true;
            this.classificationDropDownButton.FlatStyle = false;
            this.classificationDropDownButton.Name = "classificationDropDownButton";
            this.classificationDropDownButton.ShowText = false;
            this.classificationDropDownButton.ButtonClick += new System.EventHandler(this.ClassificationDropDownButton_ButtonClick);
            // 
            // tabDropDownButton
            // 
            resources.ApplyResources(this.tabDropDownButton, "tabDropDownButton");
            this.tabDropDownButton.DropDownButton = true;
            this.tabDropDownButton.FlatStyle = false;
            this.tabDropDownButton.Name = "tabDropDownButton";
            this.tabDropDownButton.ShowText = false;
            this.tabDropDownButton.ButtonClick += new System.EventHandler(this.TabDropDownButton_ButtonClick);
            // 
            // tabValueBox
            // 
            resources.ApplyResources(this.tabValueBox, "tabValueBox");
            this.tabValueBox.Name = "tabValueBox";
            // 
            // titleDropDownButton
            // 
            resources.ApplyResources(this.titleDropDownButton, "titleDropDownButton");
            this.titleDropDownButton.DropDownButton = true;
            this.titleDropDownButton.FlatStyle = false;
            this.titleDropDownButton.Name = "titleDropDownButton";
            this.titleDropDownButton.ShowText = false;
            this.titleDropDownButton.ButtonClick += new System.EventHandler(this.TitleDropDownButton_ButtonClick);
            // 
            // typeDropDownButton
            // 
            resources.ApplyResources(this.typeDropDownButton, "typeDropDownButton");
            this.typeDropDownButton.DropDownButton = true;
            this.typeDropDownButton.FlatStyle = false;
            this.typeDropDownButton.Name = "typeDropDownButton";
            this.typeDropDownButton.ShowText = false;
            this.typeDropDownButton.ButtonClick += new System.EventHandler(this.TypeDropDownButton_ButtonClick);
            // 
            // typeInsertLinkButton
            // 
            resources.ApplyResources(this.typeInsertLinkButton, "typeInsertLinkButton");
            this.typeInsertLinkButton.ButtonImageKey = "InsertTextLink";
            this.typeInsertLinkButton.FlatStyle = false;
            this.typeInsertLinkButton.Name = "typeInsertLinkButton";
            this.typeInsertLinkButton.ShowImage = true;
            this.typeInsertLinkButton.ShowText = false;
            this.typeInsertLinkButton.ButtonClick += new System.EventHandler(this.InsertLinkButtonClicked);
            // 
            // titleInsertLinkButton
            // 
            resources.ApplyResources(this.titleInsertLinkButton, "titleInsertLinkButton");
            this.titleInsertLinkButton.ButtonImageKey = "InsertTextLink";
            this.titleInsertLinkButton.FlatStyle = false;
            this.titleInsertLinkButton.Name = "titleInsertLinkButton";
            this.titleInsertLinkButton.ShowImage = true;
            this.titleInsertLinkButton.ShowText = false;
            this.titleInsertLinkButton.ButtonClick += new System.EventHandler(this.InsertLinkButtonClicked);
            // 
            // contentsTextLinkBox
            // 
            resources.ApplyResources(this.contentsTextLinkBox, "contentsTextLinkBox");
            this.contentsTextLinkBox.AddBrace = false;
            this.contentsTextLinkBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.contentsTextLinkBox.DetectUrls = false;
            this.contentsTextLinkBox.Name = "contentsTextLinkBox";
            this.contentsTextLinkBox.NonAltEnter = false;
            this.contentsTextLinkBox.NotLink = false;
            this.contentsTextLinkBox.StringFormat = "";
            this.contentsTextLinkBox.LinkParameterClicked += new System.EventHandler(this.LinkParameterClicked);
            // 
            // contentsInsertLinkButton
            // 
            resources.ApplyResources(this.contentsInsertLinkButton, "contentsInsertLinkButton");
            this.contentsInsertLinkButton.ButtonImageKey = "InsertTextLink";
            this.contentsInsertLinkButton.FlatStyle = false;
            this.contentsInsertLinkButton.Name = "contentsInsertLinkButton";
            this.contentsInsertLinkButton.ShowImage = true;
            this.contentsInsertLinkButton.ShowText = false;
            this.contentsInsertLinkButton.ButtonClick += new System.EventHandler(this.InsertLinkButtonClicked);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // isVisibleMarkerNoCheckBox
            // 
            resources.ApplyResources(this.isVisibleMarkerNoCheckBox, "isVisibleMarkerNoCheckBox");
            this.isVisibleMarkerNoCheckBox.Checked = true;
            this.isVisibleMarkerNoCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.isVisibleMarkerNoCheckBox.Name = "isVisibleMarkerNoCheckBox";
            this.isVisibleMarkerNoCheckBox.UseVisualStyleBackColor = true;
            // 
            // titleTextLinkBox
            // 
            resources.ApplyResources(this.titleTextLinkBox, "titleTextLinkBox");
            this.titleTextLinkBox.AddBrace = false;
            this.titleTextLinkBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.titleTextLinkBox.DetectUrls = false;
            this.titleTextLinkBox.Name = "titleTextLinkBox";
            this.titleTextLinkBox.NonAltEnter = false;
            this.titleTextLinkBox.NotLink = false;
            this.titleTextLinkBox.StringFormat = "";
            this.titleTextLinkBox.LinkParameterClicked += new System.EventHandler(this.LinkParameterClicked);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // typeTextLinkBox
            // 
            resources.ApplyResources(this.typeTextLinkBox, "typeTextLinkBox");
            this.typeTextLinkBox.AddBrace = false;
            this.typeTextLinkBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.typeTextLinkBox.DetectUrls = false;
            this.typeTextLinkBox.Name = "typeTextLinkBox";
            this.typeTextLinkBox.NonAltEnter = false;
            this.typeTextLinkBox.NotLink = false;
            this.typeTextLinkBox.StringFormat = "";
            this.typeTextLinkBox.LinkParameterClicked += new System.EventHandler(this.LinkParameterClicked);
            // 
            // notCreateWhenAlreadyExistCheckBox
            // 
            resources.ApplyResources(this.notCreateWhenAlreadyExistCheckBox, "notCreateWhenAlreadyExistCheckBox");
            this.notCreateWhenAlreadyExistCheckBox.Name = "notCreateWhenAlreadyExistCheckBox";
            this.notCreateWhenAlreadyExistCheckBox.UseVisualStyleBackColor = true;
            // 
            // helpIcon
            // 
            resources.ApplyResources(this.helpIcon, "helpIcon");
            this.helpIcon.Name = "helpIcon";
            this.helpIcon.PageName = "MarkerBulkPlacementSettingDialog";
            // 
            // MarkerBulkPlacementSettingDialog
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.helpIcon);
            this.Controls.Add(this.notCreateWhenAlreadyExistCheckBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.typeTextLinkBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.titleTextLinkBox);
            this.Controls.Add(this.isVisibleMarkerNoCheckBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.contentsInsertLinkButton);
            this.Controls.Add(this.contentsTextLinkBox);
            this.Controls.Add(this.titleInsertLinkButton);
            this.Controls.Add(this.typeInsertLinkButton);
            this.Controls.Add(this.titleDropDownButton);
            this.Controls.Add(this.typeDropDownButton);
            this.Controls.Add(this.tabDropDownButton);
            this.Controls.Add(this.tabValueBox);
            this.Controls.Add(this.classificationDropDownButton);
            this.Controls.Add(this.classificationValueBox);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MarkerBulkPlacementSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MarkerBulkPlacementSettingDialog_FormClosing);
            this.ResumeLayout(false);

        }
        #endregion

        private Button buttonCancel;
        private Button buttonOK;
        private ValueBox classificationValueBox;
        private FlatButton classificationDropDownButton;
        private FlatButton tabDropDownButton;
        private ValueBox tabValueBox;
        private FlatButton titleDropDownButton;
        private FlatButton typeDropDownButton;
        private FlatButton typeInsertLinkButton;
        private FlatButton titleInsertLinkButton;
        private TextLinkBox contentsTextLinkBox;
        private FlatButton contentsInsertLinkButton;
        private Label label1;
        private CheckBox isVisibleMarkerNoCheckBox;
        private TextLinkBox titleTextLinkBox;
        private Label label2;
        private Label label3;
        private TextLinkBox typeTextLinkBox;
        private CheckBox notCreateWhenAlreadyExistCheckBox;
        private ValleLia.Forms.Controls.HelpIcon helpIcon;
        /// <summary>
        /// Given by the constructor. It is cast to ValleLia.Drawing.Document at each use to reach
        /// MarkerPanel.
        /// </summary>
        private ValleLia.Databases.Document document;
        /// <summary>
        /// This is the source of the classification list and, through its indexer, of each
        /// classification's tab list.
        /// </summary>
        private ValleLia.Tools.MarkerManagementInfos infos;
        /// <summary>
        /// This is passed unchanged to each MarkerBulkPlacementPropertySelectDialog that this form
        /// opens.
        /// </summary>
        private System.Collections.Specialized.StringCollection propertyIDs;
        #endregion
    }
}
