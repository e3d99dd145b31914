/*
 * User control that chooses a text pattern for one format type from a combo box, with a button to
 * edit patterns and a button to open option settings. The combo items are the display names of
 * RouteInformationSettings.GetFormatList(formatType), in list order, so a combo index maps
 * straight back into that list. The chosen pattern is held in StringFormat and is loaded from or
 * saved to Parameters under a key built from the format type. Changes made through the combo or
 * the edit dialog raise the panel's own TextChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Math;

namespace ValleLia.Commands.Facility {
    /// <summary>
    /// RouteInfomationTextCreateFabricatePanel の概要の説明です。
    /// </summary>
    public partial class RouteInfomationTextCreateFabricatePanel : System.Windows.Forms.UserControl, ICommandChildPanel {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        private string stringFormat;    // 記入パターン
        private string formatType;

        /// <summary>
        /// The combo list is filled here, but StringFormat stays null until AcquireParameters or
        /// the setter supplies a pattern.
        /// </summary>
        public RouteInfomationTextCreateFabricatePanel(string formatType)
            : base() {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "内容";
            this.formatType = formatType;
            this.SetFlatComboBox();
        }
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteInfomationTextCreateFabricatePanel));
            this.buttonEditPattern = new ValleLia.Forms.Controls.FlatButton();
            this.buttonOptionSetting = new ValleLia.Forms.Controls.FlatButton();
            this.flatComboBoxPattern = new ValleLia.Forms.Controls.FlatComboBox();
            this.SuspendLayout();
            // 
            // buttonEditPattern
            // 
            resources.ApplyResources(this.buttonEditPattern, "buttonEditPattern");
            this.buttonEditPattern.FlatStyle = false;
            this.buttonEditPattern.Name = "buttonEditPattern";
            this.buttonEditPattern.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEditPattern.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEditPattern.ButtonClick += new System.EventHandler(this.ButtonEditPattern_ButtonClick);
            // 
            // buttonOptionSetting
            // 
            resources.ApplyResources(this.buttonOptionSetting, "buttonOptionSetting");
            this.buttonOptionSetting.ButtonImageKey = "Main.LocalSettings";
            this.buttonOptionSetting.FlatStyle = false;
            this.buttonOptionSetting.Name = "buttonOptionSetting";
            this.buttonOptionSetting.ShowImage = true;
            this.buttonOptionSetting.ButtonClick += new System.EventHandler(this.ButtonOptionSetting_ButtonClick);
            // 
            // flatComboBoxPattern
            // 
            resources.ApplyResources(this.flatComboBoxPattern, "flatComboBoxPattern");
            this.flatComboBoxPattern.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ForcusOnly;
            this.flatComboBoxPattern.FlatStyle = false;
            this.flatComboBoxPattern.ItemImageKeyArray = new string[0];
            this.flatComboBoxPattern.ItemWidth = 60;
            this.flatComboBoxPattern.Name = "flatComboBoxPattern";
            this.flatComboBoxPattern.NoSelectedImageKey = null;
            this.flatComboBoxPattern.SelectedChanged += new System.EventHandler(this.FlatComboBoxPattern_SelectedChanged);
            // 
            // RouteInfomationTextCreateFabricatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonEditPattern);
            this.Controls.Add(this.buttonOptionSetting);
            this.Controls.Add(this.flatComboBoxPattern);
            this.Name = "RouteInfomationTextCreateFabricatePanel";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// This event hides Control.TextChanged. It is raised only when the pattern changes through
        /// the combo or the edit dialog, not when Text changes.
        /// </summary>
        public new event EventHandler TextChanged;

        private void RaiseTextChanged(EventArgs e) {
            EventHandler handler = this.TextChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        public string FormatType {
            get { return this.formatType; }
        }

        /// <summary>
        /// 記入パターン
        /// </summary>
        public string StringFormat {
            get {
                return this.stringFormat;
            }
            set {
                // A null or empty value is ignored and the previous pattern is kept. Otherwise the
                // pattern's display name is matched against the items by string equality, so a
                // match at item 2 selects index 2. With no match, the index is -1 and the display
                // name is still shown as the unselected text.
                if (!string.IsNullOrEmpty(value)) {
                    this.stringFormat = value;
                    int index = -1;
                    this.flatComboBoxPattern.NoSelectedText = StringConvert.GetDisplayNameOfStringFormat(value);
                    for (int i = 0; i < this.flatComboBoxPattern.Items.Count; i++) {
                        if (this.flatComboBoxPattern.NoSelectedText == this.flatComboBoxPattern.Items[i]) {
                            index = i;
                            break;
                        }
                    }
                    this.flatComboBoxPattern.Selected = index;
                }
            }
        }

        /// <summary>
        /// 記入パターンのインデックス
        /// </summary>
        public int SelectedIndex {
            get {
                return this.flatComboBoxPattern.Selected;
            }
            set {
                this.flatComboBoxPattern.Selected = value;
            }
        }

        /// <summary>
        /// 記入パターンのアイテムをフラットコンボボックスに登録
        /// </summary>
        public void SetFlatComboBox() {
            // The items must stay in GetFormatList order, because
            // FlatComboBoxPattern_SelectedChanged uses the combo index to read back from that
            // list.
            this.flatComboBoxPattern.Items.Clear();
            foreach (string format in RouteInformationSettings.GetFormatList(this.formatType)) {
                this.flatComboBoxPattern.Items.Add(StringConvert.GetDisplayNameOfStringFormat(format));
            }
        }

        /// <summary>
        /// フラットコンボボックスのアイテムを返す
        /// </summary>
        /// <returns></returns>
        public StringCollection GetComboBoxItems() {
            return this.flatComboBoxPattern.Items;
        }

        /// <summary>
        /// StringFormatの文字列を表示用に変換した文字列を返す
        /// </summary>
        /// <returns></returns>
        public string GetDisplayFormatString() {
            // Returns an empty string while no pattern is set, instead of converting null.
            return string.IsNullOrEmpty(this.StringFormat) ? "" : StringConvert.GetDisplayNameOfStringFormat(this.StringFormat);
        }

        /// <summary>
        /// 記入パターン編集ボタンのクリックイベントのプログラム実行
        /// </summary>
        public void PerformEditPatternButtonClick() {
            this.ButtonEditPattern_ButtonClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// パラメータファイルを読み込む
        /// </summary>
        public virtual void AcquireParameters() {
            // For formatType "Duct", the key is
            // "CmdPanel.Facility.RouteInfomationTextCreateFabricatePanel.Duct.StringFormat". A
            // stored empty string, or an empty pattern list, ends in an empty value that the
            // setter ignores, so the current pattern stays.
            string stringMainFormat = "CmdPanel.Facility.RouteInfomationTextCreateFabricatePanel." + this.formatType;

            string stringFormatKey = stringMainFormat + ".StringFormat";
            if (Parameters.ContainsKey(stringFormatKey)){
                this.StringFormat = Parameters.GetString(stringFormatKey, string.Empty);
            } else {
                List<string> patternList = RouteInformationSettings.GetFormatList(this.formatType);
                if(patternList.Count > 0) {
                    this.StringFormat = patternList[0];
                } else {
                    this.StringFormat = string.Empty;
                }
            }
        }

        /// <summary>
        /// パラメータファイルに書き込む
        /// </summary>
        public virtual void UpdateParameters() {
            string stringMainFormat = "CmdPanel.Facility.RouteInfomationTextCreateFabricatePanel." + this.formatType;

            string stringFormatKey = stringMainFormat + ".StringFormat";
            // Writes the current pattern, which may still be null if nothing was ever loaded or
            // chosen.
            Parameters.set_String(stringFormatKey, this.StringFormat);
        }

        /// <summary>
        /// オプションの変更反映
        /// </summary>
        public void OnOptionSettingsChanged() {
            // The pattern is saved before the items are rebuilt and then reapplied. If the pattern
            // is no longer in the list, it appears as unselected text with index -1.
            string pattern = this.StringFormat;
            this.SetFlatComboBox();
            this.StringFormat = pattern;
            return;
        }

        /// <summary>
        /// コンボボックスの値が変更された時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FlatComboBoxPattern_SelectedChanged(object sender, EventArgs e) {
            // A negative index means no selection and is ignored. Otherwise the index is read from
            // a fresh GetFormatList, which must match the item order.
            if (this.flatComboBoxPattern.Selected >= 0) {
                this.StringFormat = RouteInformationSettings.GetFormatList(this.formatType)[this.flatComboBoxPattern.Selected];
                this.RaiseTextChanged(e);
            }
        }

        /// <summary>
        /// 記入パターン編集ボタンのクリック処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonEditPattern_ButtonClick(object sender, EventArgs e) {
            // The dialog starts with the current pattern. Cancel, or OK with an unchanged pattern,
            // changes nothing and raises no event.
            var dialog = new RouteInformationFabricateTextDialog(this.formatType, RouteInformationFabricateTextDialog.ModeType.SettingPattern, this.StringFormat);
            dialog.StringFormat = this.StringFormat;
            string oldValue = this.StringFormat;
            if (ModalDialog.Show(dialog, this, "Cmd.Facility.RouteInformationFabricateTextDialog.Size") == DialogResult.OK) {
                if (oldValue == dialog.StringFormat)
                {
                    return;
                }
                // The items are rebuilt before the new pattern is applied, so the setter matches
                // it against the current list.
                this.SetFlatComboBox();
                this.StringFormat = dialog.StringFormat;
                this.RaiseTextChanged(e);
            }
        }

        /// <summary>
        /// オプション設定ボタンのクリック処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOptionSetting_ButtonClick(object sender, EventArgs e) {
            // Stores the format type in a parameter before opening the option dialog. This method
            // does not refresh the combo box itself; OnOptionSettingsChanged rebuilds it.
            Parameters.set_String("OptionPanel.OptionRouteInfomationFormatPanel.TabPage",  this.formatType);
            ValleLia.Application.ShowOptionSettingsDialog("サイズ・名称記入", "記入内容");
        }
    }
}
