/*
 * Builds the settings panel for the fabrication number text, which is a format string shown in a
 * read-only link text box and stored in the local settings. ImportSettings loads the stored
 * string, or a default template when none is stored, and ExportSettings writes the box's current
 * format back under the same key. Because the box is read-only, the button is the way to edit the
 * format. It opens an OptionFabricateTextDialog seeded with the current format, and the edited
 * format is copied back only when that dialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using ValleLia.Tools;
using static ValleLia.Application;
// This panel names the application class by its other version's name.
using ApplicationBase = ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing {
    /// <summary>
    /// 「加工番号」設定パネルのユーザーインターフェイスを提供するクラスです。
    /// </summary>
    public class OptionFabricateTextPanel : global::System.Windows.Forms.UserControl, global::ValleLia.Forms.ILocalSettingsPanel {

        /// <summary>
        /// クラスの新しいインスタンスを初期化します。
        /// </summary>
        public OptionFabricateTextPanel() {
            try {
                this.InitializeComponent();

                // Applies the application's default font to the panel once the designer layout is
                // in place.
                ApplicationBase.DpiHelper.SetupDefaultFont(this);

                this.Text = "加工编号";
            }
            catch {
                // If setup fails, the controls already created are released before the exception
                // is rethrown.
                this.Dispose(true);
                throw;
            }
        }
        private global::System.Windows.Forms.Label label1;
        private global::ValleLia.Forms.Controls.TextLinkBox textLinkBox1;
        private global::System.Windows.Forms.Button button1;
        private global::System.ComponentModel.IContainer components;
        private string connectNameType = null;
        private bool buttonClick = false;
        /// <summary>
        /// デザイナーサポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(OptionFabricateTextPanel));
            this.label1 = new global::System.Windows.Forms.Label();
            this.textLinkBox1 = new global::ValleLia.Forms.Controls.TextLinkBox();
            this.button1 = new global::System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textLinkBox1
            // 
            resources.ApplyResources(this.textLinkBox1, "textLinkBox1");
            this.textLinkBox1.AddBrace = false;
            this.textLinkBox1.DetectUrls = false;
            this.textLinkBox1.Name = "textLinkBox1";
            this.textLinkBox1.NonAltEnter = false;
            this.textLinkBox1.NotLink = false;
            this.textLinkBox1.ReadOnly = true;
            this.textLinkBox1.StringFormat = "";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new global::System.EventHandler(this.button1_Click);
            //
            // OptionFabricateTextPanel
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textLinkBox1);
            this.Controls.Add(this.label1);
            this.Name = "OptionFabricateTextPanel";
            this.ResumeLayout(false);
        }

        #region ILocalSettingsPanel メンバ

        /// <summary>
        /// 指定されたデータからユーザー インターフェイスを取り込みます。
        /// </summary>
        /// <param name="data">反映する設定データ。</param>
        public virtual void ImportSettings(LocalSettingsData data) {
            // The default joins two {#Link#}…{#/Link#} segments with a hyphen, one naming
            // Fabricate.SystematicName and one naming Fabricate.SystematicNumber, each built
            // around the entity-ID placeholder and followed by a label.
            this.textLinkBox1.StringFormat = data.LocalSettings.GetString("StaticSettings.Drawing.FabricateText", 
                "{#Link#}:{#EntityID/#}:Fabricate.SystematicName::" + "系统名" + "{#/Link#}-" +
                "{#Link#}:{#EntityID/#}:Fabricate.SystematicNumber::" +  "系统编号"+ "{#/Link#}");
        }
        /// <summary>
        /// 指定されたデータにユーザー インターフェイスの内容を反映します。
        /// </summary>
        /// <param name="data">出力先の設定データ。</param>
        /// <param name="status">設定作業の状況。</param>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
            // Writes back whatever format the box holds, including an unchanged imported or
            // default one, under the key that ImportSettings reads.
            data.LocalSettings.set_String("StaticSettings.Drawing.FabricateText", this.textLinkBox1.StringFormat);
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

        #endregion

        private void button1_Click(object sender, EventArgs e) {
            // The using block disposes the dialog whether or not the user accepts.
            using(OptionFabricateTextDialog dialog = new OptionFabricateTextDialog()) {
                // Seeds the dialog with the current format, so the user edits it instead of
                // starting from an empty string.
                dialog.Format = textLinkBox1.StringFormat;
                // Any result other than OK, such as cancelling or closing, leaves the box
                // unchanged.
                if(ApplicationBase.ModalDialog.Show(dialog, this) == global::System.Windows.Forms.DialogResult.OK) {
                    textLinkBox1.StringFormat = dialog.Format;
                }
            }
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
                    // container throws.
                    base.Dispose(true);
                }
            }
            else {
                // On the finalizer path only the base class releases its resources.
                base.Dispose(false);
            }
        }
    } // class OptionFabricateTextPanel
} // namespace ValleLia.Commands.Drawing
