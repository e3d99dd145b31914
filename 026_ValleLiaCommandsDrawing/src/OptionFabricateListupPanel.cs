/*
 * Builds a settings panel with two drop-down lists, one for the number of length digits and one
 * for the rounding mode, and moves their selected indices to and from the local settings store.
 * The constructor fills both lists after InitializeComponent, so the index properties have items
 * to check against before ImportSettings is called. ImportSettings reads the two stored integers
 * through the Digits and RoundType setters, which replace any out-of-range value with 0.
 * ExportSettings writes the current selected indices back under the same keys. The panel stores
 * positions rather than item text, so the meaning of each saved number depends on the order in
 * which the items are added.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;

namespace ValleLia.Commands.Drawing {
    /// <summary>
    /// 「加工情報サマリー」設定パネルのユーザーインターフェイスを提供するクラスです。
    /// </summary>
    public class OptionFabricateListupPanel : global::System.Windows.Forms.UserControl, global::ValleLia.Forms.ILocalSettingsPanel {
        private global::System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Holds two choices, added in the constructor; its selected index is what Digits reports
        /// and what is saved.
        /// </summary>
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineDigits;
        /// <summary>
        /// Holds three rounding choices; index 0 is the first item added, and it is also the
        /// fallback for out-of-range values.
        /// </summary>
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineRoundType;
        private global::System.ComponentModel.IContainer components;

        /// <summary>
        /// クラスの新しいインスタンスを初期化します。
        /// </summary>
        public OptionFabricateListupPanel() {
            try {
                // Creates the controls before the item lists are filled, because the combo box
                // fields are assigned only inside InitializeComponent.
                InitializeComponent();

                this.Text = "长度精度";
                // Item order defines the stored values: index 0 is the first item and 1 is the
                // second, so reordering these lines changes how existing saved settings are read.
                this.comboBoxWithHeadlineDigits.Items.Add("整数");
                this.comboBoxWithHeadlineDigits.Items.Add("小数点一位");
                this.comboBoxWithHeadlineRoundType.Items.Add("四舍五入");
                this.comboBoxWithHeadlineRoundType.Items.Add("进位");
                this.comboBoxWithHeadlineRoundType.Items.Add("舍弃");
            }
            catch {
                // If initialization fails, the controls already created are released before the
                // exception is passed on, so a half-built panel does not keep them.
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// デザイナーサポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(OptionFabricateListupPanel));
            this.comboBoxWithHeadlineDigits = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineRoundType = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox1 = new global::System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxWithHeadlineDigits
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineDigits, "comboBoxWithHeadlineDigits");
            this.comboBoxWithHeadlineDigits.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineDigits.Name = "comboBoxWithHeadlineDigits";
            // 
            // comboBoxWithHeadlineRoundType
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineRoundType, "comboBoxWithHeadlineRoundType");
            this.comboBoxWithHeadlineRoundType.DropDownHeight = 310;
            this.comboBoxWithHeadlineRoundType.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineRoundType.Name = "comboBoxWithHeadlineRoundType";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineDigits);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineRoundType);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // OptionFabricateListupPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Name = "OptionFabricateListupPanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 桁数を示す整数値を返します。
        /// </summary>
        public int Digits {
            // Returns the raw selected index, so the value that ExportSettings saves is a position
            // in the item list.
            get => this.comboBoxWithHeadlineDigits.SelectedIndex;
            set {
                // Only an index that names an existing item is accepted; for example, a stored 5
                // or -1 with two items falls to the else branch and selects index 0.
                if(value >= 0 && value < this.comboBoxWithHeadlineDigits.Items.Count) {
                    this.comboBoxWithHeadlineDigits.SelectedIndex = value;
                }
                else {
                    this.comboBoxWithHeadlineDigits.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// 丸め方を示す整数値を返します。
        /// </summary>
        public int RoundType {
            get => this.comboBoxWithHeadlineRoundType.SelectedIndex;
            set {
                if(value >= 0 && value < this.comboBoxWithHeadlineRoundType.Items.Count) {
                    this.comboBoxWithHeadlineRoundType.SelectedIndex = value;
                }
                else {
                    this.comboBoxWithHeadlineRoundType.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// 指定されたデータからユーザー インターフェイスを取り込みます。
        /// </summary>
        /// <param name="data">反映する設定データ。</param>
        public virtual void ImportSettings(LocalSettingsData data) {
            // A missing key yields 0, and an invalid stored number is corrected by the setter, so
            // after import each list has a valid selection.
            this.Digits = data.LocalSettings.GetInt32("Fabricate.Length.Digits", 0);
            this.RoundType = data.LocalSettings.GetInt32("Fabricate.Length.RoundType", 0);
        }

        /// <summary>
        /// 指定されたデータにユーザー インターフェイスの内容を反映します。
        /// </summary>
        /// <param name="data">出力先の設定データ。</param>
        /// <param name="status">設定作業の状況。</param>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
            // Saves the indices exactly as selected under the keys ImportSettings reads, so a
            // round trip restores the same choices.
            data.LocalSettings.set_Int32("Fabricate.Length.Digits", this.Digits);
            data.LocalSettings.set_Int32("Fabricate.Length.RoundType", this.RoundType);
        }

        /// <summary>
        /// 指定された設定パネルの状態に併せてパネル表示を更新します。
        /// </summary>
        /// <param name="dialog">呼び出し元のオプション設定ダイアログ。</param>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog) {
        }
        
        /// <summary>
        /// このオプションダイアログにメッセージを送信します。
        /// </summary>
        /// <param name="args">メッセージ情報。</param>
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) {
        }

        /// <summary>
        /// 使用されているリソースにあるすべてのアンマネージ資源を解放し、オプションでマネージオブジェクトを解放します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合は true、破棄されない場合は false です。</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if(disposing) {
                try {
                    if(components != null) {
                        components.Dispose();
                    }
                }
                finally {
                    // Placed in finally so the base control is disposed even if disposing the
                    // component container throws.
                    base.Dispose(true);
                }
            }
            else {
                // On the finalizer path only the base class is told to release its resources, and
                // managed members are left untouched.
                base.Dispose(false);
            }
        }
    } // class OptionFabricateListupPanel
} // namespace ValleLia.Commands.Drawing
