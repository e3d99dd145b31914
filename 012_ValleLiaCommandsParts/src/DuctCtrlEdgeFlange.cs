/*
 * Edits an edge flange's width and height, plus a T16 flag, and moves those values between the
 * combo boxes and three other places. GetSpotPartsParameters and SetSpotPartsParameters write and
 * read a SettingsProvider under fixed keys. UpdateParameters and AcquireParameters use the
 * Parameters store under keys prefixed by prmKey. GetPartsItem builds the part from width and
 * height. There is no length field, so every step handles only W, H and T16. Toggling T16 raises
 * an image-changed notice, and GetImagePath adds ".T16" while the box is checked.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// DuctCtrlEdgeFlange (ダクト部品[エッジフランジ])のコントロールクラスです。
    /// </summary>
    public class DuctCtrlEdgeFlange : SpotPartsControl, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox checkBoxT16;
        private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
        private System.ComponentModel.IContainer components = null;

        /// <summary>初期化処理</summary>
        public DuctCtrlEdgeFlange()
        {
            try
            {
                InitializeComponent(); DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                // If designer setup or font setup throws, this releases the controls already
                // created, and the bare throw rethrows the original exception with its stack
                // trace.
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is released only on the managed path; when disposing is
            // false, only the base cleanup runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls with layout suspended, placing W and H inside groupBox3;
        /// localized text and positions come from the resource file.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlEdgeFlange));
            this.comboBoxH = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxH
            // 
            resources.ApplyResources(this.comboBoxH, "comboBoxH");
            this.comboBoxH.MaxLength = 23;
            this.comboBoxH.Name = "comboBoxH";
            this.comboBoxH.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxH.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxW
            // 
            resources.ApplyResources(this.comboBoxW, "comboBoxW");
            this.comboBoxW.MaxLength = 23;
            this.comboBoxW.Name = "comboBoxW";
            this.comboBoxW.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxW.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxW);
            this.groupBox3.Controls.Add(this.comboBoxH);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkBoxT16
            // 
            resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
            this.checkBoxT16.Name = "checkBoxT16";
            this.checkBoxT16.UseVisualStyleBackColor = true;
            this.checkBoxT16.CheckedChanged += new System.EventHandler(this.CheckBoxT16_CheckedChanged);
            // 
            // helpIconUseThicknessMoreThan15
            // 
            resources.ApplyResources(this.helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
            this.helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
            this.helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
            // 
            // DuctCtrlEdgeFlange
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUseThicknessMoreThan15);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.groupBox3);
            this.Name = "DuctCtrlEdgeFlange";
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// コントロールを初期化します。
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // Any exception while filling the W and H lists is swallowed, so the control still
            // opens with whatever lists were filled before the failure.
            try
            {
                SetComboBoxItem(comboBoxW, "Duct.Width");
                SetComboBoxItem(comboBoxH, "Duct.Height");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 部品パラメータを取得する
        /// </summary>
        /// <returns>部品パラメータのコレクション</returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            SettingsProvider param = new SettingsProvider();
            // These keys must match the ones SetSpotPartsParameters reads; unlike the duct
            // control, no length key is written.
            param.set_String("Duct_W", comboBoxW.ValueDouble.ToString());
            param.set_String("Duct_H", comboBoxH.ValueDouble.ToString());
            param.set_Boolean("T16", checkBoxT16.Checked);
            return param;
        }

        /// <summary>
        /// 部品パラメータを設定する
        /// </summary>
        /// <param name="params">部品パラメータのコレクション</param>
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            // Each read passes the box's current value as the default, so a key absent from
            // @params leaves that field as it was.
            comboBoxH.ValueDouble = @params.GetDouble("Duct_H", comboBoxH.ValueDouble);
            comboBoxW.ValueDouble = @params.GetDouble("Duct_W", comboBoxW.ValueDouble);
            checkBoxT16.Checked = @params.GetBoolean("T16", checkBoxT16.Checked);
        }

        /// <summary>
        /// 部品アイテムを取得する
        /// </summary>
        /// <returns>部品アイテムのインスタンス</returns>
        public override PartsItem GetPartsItem()
        {
            // The item gets width then height, in that order; T16 is not part of it.
            List<double> l = new List<double>();
            l.Add(comboBoxW.ValueDouble);
            l.Add(comboBoxH.ValueDouble);
            return base.GetPartsItem(l.ToArray());
        }

        /// <summary>パラメータを取得</summary>
        public override void AcquireParameters(string prmKey)
        {
            // With prmKey "A" this reads "AW", "AH" and "AT16", the same keys UpdateParameters
            // writes.
            comboBoxW.ValueDouble = Parameters.GetDouble(prmKey + "W", comboBoxW.ValueDouble);
            comboBoxH.ValueDouble = Parameters.GetDouble(prmKey + "H", comboBoxH.ValueDouble);
            checkBoxT16.Checked = Parameters.GetBoolean(prmKey + "T16", checkBoxT16.Checked);
        }

        /// <summary>パラメータを設定</summary>
        public override void UpdateParameters(string prmKey)
        {
            Parameters.set_Double(prmKey + "W", comboBoxW.ValueDouble);
            Parameters.set_Double(prmKey + "H", comboBoxH.ValueDouble);
            Parameters.set_Boolean(prmKey + "T16", checkBoxT16.Checked);
        }


        /// <summary>
        /// 部品の入力が所定の形式に対して有効であるかを検証する。
        /// </summary>
        /// <returns>有効なら空、それ以外はエラーとする文言の集合</returns>
        public override StringCollection IsValid()
        {
            var arrLsb = new StringCollection();
            // A blank box or a value at or below zero adds that box's label; for example, a blank
            // H with W = 100 returns only "H(厚み)", and an empty collection means the input is
            // valid.
            if ((string.IsNullOrEmpty(comboBoxW.Text)) || (comboBoxW.ValueDouble <= 0.0)) arrLsb.Add("W(幅)");
            if ((string.IsNullOrEmpty(comboBoxH.Text)) || (comboBoxH.ValueDouble <= 0.0)) arrLsb.Add("H(厚み)");

            return arrLsb;
        }

        /// <summary>
        /// Enterキーのフォーカス移動のグループリストに、コントロールを追加する。
        /// </summary>
        /// <param name="list">Enterキーのフォーカス移動のグループリスト</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus from W to H, both in group 0.
            list.Add(comboBoxW, 0);
            list.Add(comboBoxH, 0);
        }


        /// <summary>
        /// 画像パスを取得する。
        /// </summary>
        /// <returns>画像パス</returns>
        public override string GetImagePath()
        {
            // With T16 checked, a base path "P" becomes "P.T16".
            string result = base.GetImagePath();
            if (checkBoxT16.Checked)
            {
                result += ".T16";
            }
            return result;
        }
        /// <summary>
        /// T16 のチェック変更時に表示画像の切り替え処理を実行する
        /// </summary>
        private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
        {
            // Signals that the image may have changed, because the checkbox state alters what
            // GetImagePath returns.
            raise_ImageChanged(null, null);
        }
    }
}
