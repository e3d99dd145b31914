/*
 * Provides a panel with a check box and a floor-height combo for choosing a base height and floor
 * name and for formatting heights as floor-relative text. AcquireParameters loads the height
 * history, base height, check state and floor name from Application.Parameters under keys prefixed
 * CmdPanel.General.PartsConnectingPortCreateHeightPanel, and UpdateParameters writes the same keys
 * back. SetFloorHeightSetting hands one FloorHeightSetting to both the panel field and the combo.
 * GetFloorHeightText dereferences that field, so the setting must be supplied before any height is
 * formatted. The check box enables or disables the combo through its change handler.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
    public class PartsConnectingPortCreateHeightPanel : System.Windows.Forms.UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        #region Member data
        /// <summary>
        /// Null until SetFloorHeightSetting runs; GetFloorHeightText uses it without a check.
        /// </summary>
        private FloorHeightSetting floorHeightSetting;
        private System.Windows.Forms.CheckBox checkBoxHeight;
        private ValleLia.Forms.Controls.FloorHeightComboBox comboBoxFloorHeight;

        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region Constructor / Destructor
        public PartsConnectingPortCreateHeightPanel()
        {
            try
            {
                // この呼び出しは、Windows フォーム デザイナで必要です。
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.Text = "高さ";
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary> 
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // 管理リソース破棄
                if (components != null)
                {
                    components.Dispose();
                }
                GC.KeepAlive(this);
            }
            // 基本リソース破棄
            base.Dispose(disposing);
        }
        #endregion

        #region public property
        /// <summary>
        /// 標高値をｾｯﾄしている場合は、ｔｒｕｅ
        /// </summary>
        public bool IsHeight
        {
            get
            {
                bool value = checkBoxHeight.Checked;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                checkBoxHeight.Checked = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Height プロパティに指定された値
        /// </summary>
        public double BaseHeight
        {
            get
            {
                double value = comboBoxFloorHeight.BaseHeight;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                comboBoxFloorHeight.BaseHeight = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// FloorName プロパティで指定された階名
        /// </summary>
        public string FloorName
        {
            get
            {
                string value = comboBoxFloorHeight.FloorName;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                comboBoxFloorHeight.FloorName = value;
                GC.KeepAlive(this);
            }
        }
        public void SetFloorHeightSetting(FloorHeightSetting setting)
        {
            this.floorHeightSetting = setting;
            comboBoxFloorHeight.SetFloorHeightSetting(setting);
            GC.KeepAlive(this);
        }
        #endregion

        #region Public Method
        /// <summary>
        /// 高さをｿﾞｰﾝ表記に変換
        /// </summary>
        /// <param name="height"></param>
        /// <returns></returns>
        public String GetFloorHeightText(double height)
        {
            // Starts from the selected floor name. With the check box on, only the offset is
            // computed from that floor. With it off, GetReviceHeight may replace both the name and
            // the offset through its ref arguments.
            String text = null;
            text = this.FloorName;
            double revise = 0;

            if (IsHeight)
            {
                revise = this.floorHeightSetting.GetReviceHeightFromFloor(height, text);
            }
            else
            {
                floorHeightSetting.GetReviceHeight(height, ref text, ref revise);
            }

            // A plus sign is added for zero and positive offsets only: floor 1F with an offset of
            // 250 becomes 1F+ followed by the rounded 250, and a negative offset gets no added
            // sign.
            if (revise >= 0)
            {
                text += "+";
            }
            text += Calc.Round(revise);
            GC.KeepAlive(this);
            return text;
        }
        /// <summary>
        /// Adds the combo's current FloorHeight to the history list the combo itself keeps.
        /// </summary>
        public void AddHeightHistory()
        {
            // 確定前に追加(高さ取得でｺﾝﾎﾞﾎﾞｯｸｽに追加)
            comboBoxFloorHeight.AddHeightHistory(comboBoxFloorHeight.FloorHeight);
            GC.KeepAlive(this);
        }
        #endregion

        #region ICommandChildPanel Members

        /// <summary>
        /// パネルに値を表示 パネルに値をセット
        /// </summary>
        public virtual void AcquireParameters()
        {
            // 基準高履歴
            int count = 0;
            // Reads at most ten entries, History.0 to History.9; absent indices are skipped
            // without ending the loop, and an entry stored past index 9 is never read back.
            while (count < 10)
            {
                String parameterName = "CmdPanel.General.PartsConnectingPortCreateHeightPanel.History.";

                if (Application.Parameters.ContainsKey(parameterName + count))
                {
                    String eachParameterName = "CmdPanel.General.PartsConnectingPortCreateHeightPanel.History.";
                    comboBoxFloorHeight.AddHeightHistory(Application.Parameters.GetDouble(eachParameterName + count, 0d));
                }
                count++;
            }

            // 高さ
            String heightName = "CmdPanel.General.PartsConnectingPortCreateHeightPanel.BaseHeight";
            // Defaults apply when a key is absent: base height 0, check box on, empty floor name.
            BaseHeight = Application.Parameters.GetDouble(heightName, 0d);
            // 高さ生成
            String isHeightName = "CmdPanel.General.PartsConnectingPortCreateHeightPanel.IsHeight";
            IsHeight = Application.Parameters.GetBoolean(isHeightName, true);
            // Called directly because assigning an unchanged Checked value raises no
            // CheckedChanged, yet the combo's Enabled state must still match the loaded value.
            this.checkBoxHeight_CheckedChanged(null, null);

            // 階名をZone名orFloor名に切り替え
            string defaultHeight = "";
            String floorNameName = "CmdPanel.General.PartsConnectingPortCreateHeightPanel.FloorName";
            FloorName = Application.Parameters.GetString(floorNameName, defaultHeight);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 確定前に呼び出されるメソッド　パネルの値をパラメータ設定格納変数に設定
        /// </summary>
        public virtual void UpdateParameters()
        {
            // 基準高履歴
            int count = 0;
            // Writes every entry the combo returns from index 0 upward; keys beyond the current
            // count left by an earlier, longer history stay as they were.
            double[] historys = comboBoxFloorHeight.GetHeightHistory();
            while (count < historys.Length)
            {
                String eachParameterName = "CmdPanel.General.PartsConnectingPortCreateHeightPanel.History.";

                Application.Parameters.set_Double(eachParameterName + count, historys[count]);

                count++;
            }

            // 高さ
            String heightName = "CmdPanel.General.PartsConnectingPortCreateHeightPanel.BaseHeight";
            Application.Parameters.set_Double(heightName, BaseHeight);
            // 高さ生成
            String isHeightName = "CmdPanel.General.PartsConnectingPortCreateHeightPanel.IsHeight";
            Application.Parameters.set_Boolean(isHeightName, IsHeight);

            // 階名をZone名orFloor名に切り替え
            String floorNameName = "CmdPanel.General.PartsConnectingPortCreateHeightPanel.FloorName";
            Application.Parameters.set_String(floorNameName, FloorName);

            GC.KeepAlive(this);
        }
        #endregion

        #region IMoveFocusByEnterKey メンバ

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // 変更不可のため、未対応
        }

        #endregion

        #region Event handler
        /// <summary>
        /// Public and also called with null arguments from AcquireParameters; neither argument is
        /// used.
        /// </summary>
        public void checkBoxHeight_CheckedChanged(object sender, EventArgs e)
        {
            comboBoxFloorHeight.Enabled = checkBoxHeight.Checked;
            GC.KeepAlive(this);
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容
        /// をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxHeight = new System.Windows.Forms.CheckBox();
            this.comboBoxFloorHeight = new ValleLia.Forms.Controls.FloorHeightComboBox();
            this.SuspendLayout();
            // 
            // checkBoxHeight
            // 
            this.checkBoxHeight.Location = new System.Drawing.Point(16, 16);
            this.checkBoxHeight.Name = "checkBoxHeight";
            this.checkBoxHeight.Size = new System.Drawing.Size(136, 24);
            this.checkBoxHeight.TabIndex = 0;
            this.checkBoxHeight.Text = "高さ(&E)";
            this.checkBoxHeight.UseVisualStyleBackColor = true;
            this.checkBoxHeight.CheckedChanged += new System.EventHandler(this.checkBoxHeight_CheckedChanged);
            // 
            // comboBoxFloorHeight
            // 
            this.comboBoxFloorHeight.Location = new System.Drawing.Point(16, 48);
            this.comboBoxFloorHeight.Name = "comboBoxFloorHeight";
            this.comboBoxFloorHeight.Size = new System.Drawing.Size(176, 27);
            this.comboBoxFloorHeight.TabIndex = 2;
            // 
            // PartsConnectingPortCreateHeightPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxHeight);
            this.Controls.Add(this.comboBoxFloorHeight);
            this.Name = "PartsConnectingPortCreateHeightPanel";
            this.Size = new System.Drawing.Size(208, 88);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
