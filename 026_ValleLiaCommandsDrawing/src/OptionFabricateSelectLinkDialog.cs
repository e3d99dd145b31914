/*
 * Shows a fixed-height form with one drop-down list and OK and Cancel buttons, letting the user
 * pick one property ID from a list that the caller supplies. The constructor keeps that list and
 * fills the drop-down with the name each ID maps to in ApplicationBase.PropertyInfos, one item per
 * ID in list order. Because of that parallel order, a selected index can be turned back into an ID
 * by indexing the kept list, which is how PropertyID and GetCurrentPropertyInfo work. The buttons
 * carry the OK and Cancel dialog results, and the caller reads PropertyID to get the choice.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using static ValleLia.Application;
// This panel names the application class by its other version's name.
using ApplicationBase = ValleLia.Application;

namespace ValleLia.Commands.Drawing {
    /// <summary>
    /// 加工情報のリンク先選択ダイアログを表示するクラスです。
    /// </summary>
    public class OptionFabricateSelectLinkDialog : global::System.Windows.Forms.Form {
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        private System.ComponentModel.Container components;

        /// <summary>
        /// Kept by reference from the caller; position i here matches item i in the drop-down, so
        /// the list must not be reordered after SetPropertyComboBox runs.
        /// </summary>
        private List<string> propertyIDs;

        /// <summary>
        /// クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="propertyIDs">プロパティ ID のリスト。</param>
        public OptionFabricateSelectLinkDialog(List<string> propertyIDs) {
            try {
                InitializeComponent();

                ApplicationBase.DpiHelper.SetupDefaultFont(this);
                // MinimumSize is taken from the current Size and MaximumSize keeps the same
                // height, so the height is fixed and the width can only grow, up to 1280 logical
                // units converted to device pixels by DpiHelper.ToDevice.
                this.MinimumSize = this.Size;
                this.MaximumSize = new System.Drawing.Size(ApplicationBase.DpiHelper.ToDevice(1280), this.Height);

                this.propertyIDs = propertyIDs;

                // Runs only after propertyIDs has been assigned, because the method iterates that
                // field.
                this.SetPropertyComboBox();
            }
            catch {
                // On a failed setup, the controls already created are released before the
                // exception is passed on.
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// デザイナーサポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFabricateSelectLinkDialog));
            this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ValueBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboBoxWithHeadline1
            // 
            resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
            this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
            this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // OptionFabricateSelectLinkDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.comboBoxWithHeadline1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionFabricateSelectLinkDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// プロパティ ID を返します。
        /// </summary>
        public string PropertyID {
            get {
                // With no selection the ID is an empty string, not null.
                if(this.comboBoxWithHeadline1.SelectedIndex < 0) {
                    return "";
                }
                else {
                    return this.propertyIDs[this.comboBoxWithHeadline1.SelectedIndex];
                }
            }
            set {
                // An ID that is not in the list makes IndexOf return -1, and that value is passed
                // on to SelectedIndex unchanged.
                this.comboBoxWithHeadline1.SelectedIndex = this.propertyIDs.IndexOf(value);
            }
        }

        /// <summary>
        /// ドロップダウン ボックスで現在選択されているプロパティ情報オブジェクトを返します。
        /// </summary>
        private ValleLia.Tools.PropertyInfo GetCurrentPropertyInfo() {
            // Uses the same no-selection check as PropertyID, but the result here is null.
            if(this.comboBoxWithHeadline1.SelectedIndex < 0) {
                return null;
            }
            // Example: with IDs {"A", "B"} and index 1 selected, this looks up PropertyInfos["B"].
            return ApplicationBase.PropertyInfos[this.propertyIDs[this.comboBoxWithHeadline1.SelectedIndex]];
        }

        /// <summary>
        /// 保持しているプロパティ ID のリストに従ってコンボ ボックスを設定します。
        /// </summary>
        protected void SetPropertyComboBox() {
            foreach(string propertyID in this.propertyIDs) {
                // Each ID is looked up in PropertyInfos, and the item text is the Name of that
                // entry.
                this.comboBoxWithHeadline1.Items.Add(ApplicationBase.PropertyInfos[propertyID].Name);
            }
            // Preselects the first item, so a freshly opened dialog already returns the first ID
            // from PropertyID.
            this.comboBoxWithHeadline1.SelectedIndex = 0;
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
                    // Placed in finally so the base form is disposed even if disposing the
                    // container throws.
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// コンボ ボックスに使用されるクラス。
        /// </summary>
        private class ComboMember {

            /// <summary>
            /// 項目名を示す文字列を返します。
            /// </summary>
            public string Name;
            /// <summary>
            /// データとして使用される文字列を返します。
            /// </summary>
            public string Data;
            /// <summary>
            /// 項目の説明を示す文字列を返します。
            /// </summary>
            public string Explanation;
            /// <summary>
            /// クラスの新しいインスタンスを初期化します。
            /// </summary>
            /// <param name="name">項目名。</param>
            /// <param name="data">データとして使用される文字列。</param>
            public ComboMember(string name, string data) {
                // Explanation is not set here and stays null.
                this.Name = name;
                this.Data = data;
            }
            /// <summary>
            /// この項目に付随付けられた名前を返します。
            /// </summary>
            public override string ToString() {
                // A list control that displays this object shows this name.
                return this.Name;
            }
        } // class ComboMember

    } // class OptionFabricateSelectLinkDialog
} // namespace ValleLia.Commands.Drawing
