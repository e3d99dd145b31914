/*
 * Hosts the panel that holds the polygon drawing method, corner count, radius or diameter and
 * rotation angle for the polygon command. The two method choices are kept in static fields, so
 * they carry over to later panel instances, while corners, radius, angle and the diameter flag are
 * saved to Parameters in UpdateParameters and loaded again in AcquireParameters. A panel created
 * for the context form is linked to the main panel through contextRibbon. Its change handlers then
 * push each value back to the main panel, whereas the main panel raises RadioChanged or calls
 * RepeatTemp. The radius and angle boxes are enabled only for method 1, where the command takes
 * those values from the panel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 正多角形作図 ユーザコントロール
    /// </summary>
    public class RegularPolygonCreatePanel : UserControl, ICommandChildPanel
    {
        #region 変数

        /// <summary>
        /// Up-down box limited to 3 to 16 by InitializeComponent; Corners and CornersValidated both
        /// read its integer value.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox numericUpDownCorners;
        /// <summary>
        /// Drop-down angle box whose list holds 90 and 180/n + 90 for the current corner count.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox comboBoxAngle;
        private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox1;
        private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox2;
        private ValleLia.Forms.Controls.RadiusTextBox radiusTextBox;
        private IContainer components;

        /// <summary>
        /// Static fields, so the chosen methods are shared by every panel instance and restored by
        /// AcquireParameters for as long as the process runs.
        /// </summary>
        private static int radioTypeBackup1;
        private static int radioTypeBackup2;

        #endregion

        #region プロパティ

        /// <summary>
        /// 作図方法1のラジオボタン要素番号
        /// </summary>
        public int RadioType1
        {
            get
            {
                int result = this.radioTypeComboBox1.Selected;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.radioTypeComboBox1.Selected = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 作図方法2のラジオボタン要素番号
        /// </summary>
        public int RadioType2
        {
            get
            {
                int result = this.radioTypeComboBox2.Selected;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.radioTypeComboBox2.Selected = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 半径または直径
        /// </summary>
        public double Radius
        {
            get
            {
                double result = this.radiusTextBox.Radius;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.radiusTextBox.Radius = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 正多角形の頂点数
        /// </summary>
        public int Corners
        {
            get
            {
                int result = this.numericUpDownCorners.ValueInteger;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                int val = value;
                this.numericUpDownCorners.Text = val.ToString();
                // Corners writes the value as text, whereas Angle and Radius assign the control
                // value directly.
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 正多角形の頂点数（検証後の値）を取得する
        /// </summary>
        public int CornersValidated
        {
            get
            {
                int result = this.numericUpDownCorners.ValueInteger;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 角度
        /// </summary>
        public double Angle
        {
            get
            {
                double result = this.comboBoxAngle.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.comboBoxAngle.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 直径フラグ
        /// </summary>
        public bool IsDiameter
        {
            get
            {
                bool result = this.radiusTextBox.IsDiameter;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.radiusTextBox.IsDiameter = value;
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region イベント

        /// <summary>
        /// ラジオボタン選択イベント
        /// </summary>
        public event EventHandler RadioChanged;

        #endregion

        #region ICommandChildPanel メンバ

        #region メソッド

        /// <summary>
        /// 各コントロールに値を設定する
        /// </summary>
        public virtual void AcquireParameters()
        {
            // Restores the method choices from the static backups; they are not stored in
            // Parameters.
            this.RadioType1 = RegularPolygonCreatePanel.radioTypeBackup1;
            this.RadioType2 = RegularPolygonCreatePanel.radioTypeBackup2;

            string key = "CmdPanel.General.CreatePanel.EllipseRadiusX";
            // Falls back to 1000 for the radius, 5 corners and a 90 degree angle when no saved
            // value exists.
            this.Radius = Parameters.GetDouble(key, 1000.0);
            key = "CmdPanel.General.CreatePanel.Corners";
            this.Corners = Parameters.GetInt16(key, 5);
            key = "CmdPanel.General.RegularPolygonCreatePanel.Angle";
            this.comboBoxAngle.ValueDouble = Parameters.GetDouble(key, 90.0);
            key = "CmdPanel.General.CreatePanel.IsDiameter";
            this.radiusTextBox.IsDiameter = Parameters.get_Boolean(key);

            // Radius and angle only matter for method 1 (one pick), because two-point drawing
            // takes both from the picked points.
            this.radiusTextBox.Enabled = (this.radioTypeComboBox1.Selected == 1);
            this.comboBoxAngle.Enabled = (this.radioTypeComboBox1.Selected == 1);
        }

        /// <summary>
        /// 各コントロールの値のバックアップ
        /// </summary>
        public virtual void UpdateParameters()
        {
            RegularPolygonCreatePanel.radioTypeBackup1 = this.RadioType1;
            RegularPolygonCreatePanel.radioTypeBackup2 = this.RadioType2;

            string key = "CmdPanel.General.CreatePanel.EllipseRadiusX";
            Parameters.set_Double(key, this.Radius);
            key = "CmdPanel.General.CreatePanel.Corners";
            // The cast to short holds, since the up-down box keeps corners between 3 and 16.
            Parameters.set_Int16(key, (short)this.CornersValidated);
            key = "CmdPanel.General.RegularPolygonCreatePanel.Angle";
            Parameters.set_Double(key, this.comboBoxAngle.ValueDouble);

            key = "CmdPanel.General.CreatePanel.IsDiameter";
            Parameters.set_Boolean(key, this.radiusTextBox.IsDiameter);
        }

        /// <summary>
        /// コンテキストフォーム用コントロールに値をセットする
        /// </summary>
        public void InitContextPanel(RegularPolygonCreatePanel control)
        {
            this.RadioType1 = control.RadioType1;
            this.RadioType2 = control.RadioType2;
            this.Radius = control.Radius;
            this.Corners = control.Corners;
            this.Angle = control.Angle;
            this.IsDiameter = control.IsDiameter;
            // Setting contextRibbon after the copies means those assignments run while it is still
            // null; from here on, this panel's handlers forward edits to the source panel.
            this.contextRibbon = control;

            // Refreshes the enabled state of the radius and angle boxes; because contextRibbon is
            // now set, this writes RadioType1 back to the source instead of raising RadioChanged.
            this.RadioTypeComboBox1_SelectedChanged(null, null);
        }

        #endregion

        #endregion

        #region デリゲート

        /// <summary>
        /// コンテキストフォーム用コントロール
        /// </summary>
        private RegularPolygonCreatePanel contextRibbon;

        #endregion

        #region メソッド

        #region イベントハンドラ

        /// <summary>
        /// 作図方法1が変更された場合に呼び出される
        /// </summary>
        private void RadioTypeComboBox1_SelectedChanged(object sender, EventArgs e)
        {
            // Runs for both panel roles: a context-form copy forwards the value, and the main
            // panel notifies the command, which resets its picks.
            this.radiusTextBox.Enabled = (this.radioTypeComboBox1.Selected == 1);
            this.comboBoxAngle.Enabled = (this.radioTypeComboBox1.Selected == 1);
            if (contextRibbon != null)
                contextRibbon.RadioType1 = this.RadioType1;
            else
                RadioChanged?.Invoke(this, e);
        }

        /// <summary>
        /// コントロールの自動生成
        /// </summary>
        public RegularPolygonCreatePanel()
        {
            // Stays false if anything below throws, so the finally block disposes the half-built
            // control before the exception propagates.
            bool native = false;
            try
            {
                this.InitializeComponent();

                // 表示フォント設定
                DpiHelper.SetupDefaultFont(this);

                this.Text = "作図方法";

                // 角度欄を生成
                this.comboBoxAngle.Items.Clear();
                // Offers 90 and 180/n + 90 rounded; e.g. 5 corners gives 36 + 90 = 126.
                double angle = 180.0 / this.CornersValidated + 90.0;
                angle = System.Math.Round(angle);
                this.comboBoxAngle.Items.Add(90);
                this.comboBoxAngle.Items.Add(angle);

                // ラジオボタンのイメージへの対応
                this.radioTypeComboBox1.ImageList = SmallImages.CreateImageList(16, 16, new string[] {
                         "PolygonCenterToPoint",
                         "PolygonCenter",
                     }
                );
                GC.KeepAlive(this);
                native = true;
            }
            finally
            {
                if (!native)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// 正多角形の頂点数 変更イベントハンドラ
        /// </summary>
        private void numericUpDownCorners_TextChanged(object sender, EventArgs e)
        {
            // Rebuilds the same two angle choices as the constructor whenever the corner count
            // changes, e.g. 6 corners gives 30 + 90 = 120.
            this.comboBoxAngle.Items.Clear();
            double angle = 180.0 / this.Corners + 90.0;
            angle = Calc.Round(angle, 0);
            this.comboBoxAngle.Items.Add(90);
            this.comboBoxAngle.Items.Add(angle);

            // A context copy forwards the count to the main panel; the main panel instead calls
            // RepeatTemp on the running command.
            if (contextRibbon != null)
                contextRibbon.Corners = this.Corners;
            else
                CommandOperation.RepeatTemp();
        }

        /// <summary>
        /// 半径テキストボックス 変更イベントハンドラ
        /// </summary>
        private void radiusTextBox_TextChanged(object sender, EventArgs e)
        {
            // Same pattern as the other handlers: forward to the main panel when this is a context
            // copy, otherwise call RepeatTemp.
            if (contextRibbon != null)
                contextRibbon.Radius = this.Radius;
            else
                CommandOperation.RepeatTemp();
        }

        /// <summary>
        /// 半径または直径ラジオボタン 変更
        /// </summary>
        private void radiusTextBox_SelectedChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
                contextRibbon.IsDiameter = this.IsDiameter;
            else
                CommandOperation.RepeatTemp();
        }

        /// <summary>
        /// 作図方法2ラジオボタン 変更
        /// </summary>
        private void radioTypeComboBox2_SelectedChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
                contextRibbon.RadioType2 = this.RadioType2;
            else
                CommandOperation.RepeatTemp();
        }

        /// <summary>
        /// 角度 変更イベント
        /// </summary>
        private void comboBoxAngle_TextChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
                contextRibbon.Angle = this.Angle;
            else
                CommandOperation.RepeatTemp();
        }

        #endregion

        #endregion

        #region Windows フォーム デザイナによって生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。  
        /// コード エディタでこのメソッドの内容を変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegularPolygonCreatePanel));
            this.numericUpDownCorners = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxAngle = new ValleLia.Forms.Controls.ValueBox();
            this.radioTypeComboBox1 = new ValleLia.Forms.Controls.FlatComboBox();
            this.radioTypeComboBox2 = new ValleLia.Forms.Controls.FlatComboBox();
            this.radiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.SuspendLayout();
            // 
            // numericUpDownCorners
            // 
            resources.ApplyResources(this.numericUpDownCorners, "numericUpDownCorners");
            this.numericUpDownCorners.Name = "numericUpDownCorners";
            this.numericUpDownCorners.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDown;
            this.numericUpDownCorners.UpDownMaximum = 16;
            this.numericUpDownCorners.UpDownMinimum = 3;
            this.numericUpDownCorners.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.numericUpDownCorners.ValueChanged += new System.EventHandler(this.numericUpDownCorners_TextChanged);
            // 
            // comboBoxAngle
            // 
            resources.ApplyResources(this.comboBoxAngle, "comboBoxAngle");
            this.comboBoxAngle.Name = "comboBoxAngle";
            this.comboBoxAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
            this.comboBoxAngle.ValueChanged += new System.EventHandler(this.comboBoxAngle_TextChanged);
            // 
            // radioTypeComboBox1
            // 
            resources.ApplyResources(this.radioTypeComboBox1, "radioTypeComboBox1");
            this.radioTypeComboBox1.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox1.FlatStyle = false;
            this.radioTypeComboBox1.ItemImageKeyArray = new string[] {
        "PolygonCenterToPoint",
        "PolygonCenter"};
            this.radioTypeComboBox1.ItemWidth = 60;
            this.radioTypeComboBox1.Name = "radioTypeComboBox1";
            this.radioTypeComboBox1.Selected = 1;
            this.radioTypeComboBox1.ShowImage = true;
            this.radioTypeComboBox1.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox1_SelectedChanged);
            // 
            // radioTypeComboBox2
            // 
            resources.ApplyResources(this.radioTypeComboBox2, "radioTypeComboBox2");
            this.radioTypeComboBox2.ItemImageKeyArray = new string[0];
            this.radioTypeComboBox2.ItemWidth = 60;
            this.radioTypeComboBox2.Name = "radioTypeComboBox2";
            this.radioTypeComboBox2.Selected = 1;
            this.radioTypeComboBox2.SelectedChanged += new System.EventHandler(this.radioTypeComboBox2_SelectedChanged);
            // 
            // radiusTextBox
            // 
            resources.ApplyResources(this.radiusTextBox, "radiusTextBox");
            this.radiusTextBox.Name = "radiusTextBox";
            this.radiusTextBox.Radius = 1000D;
            this.radiusTextBox.SelectedChanged += new System.EventHandler(this.radiusTextBox_SelectedChanged);
            this.radiusTextBox.TextChanged += new System.EventHandler(this.radiusTextBox_TextChanged);
            // 
            // RegularPolygonCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi; 
            this.Controls.Add(this.comboBoxAngle);
            this.Controls.Add(this.numericUpDownCorners);
            this.Controls.Add(this.radioTypeComboBox2);
            this.Controls.Add(this.radiusTextBox);
            this.Controls.Add(this.radioTypeComboBox1);
            this.Name = "RegularPolygonCreatePanel";

            this.ResumeLayout(false);

        }

        /// <summary>
        /// コントロールで使用されているすべてのリソースをクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on explicit disposal; base Dispose runs in
            // both cases.
            if (disposing)
            {
                if (this.components != null)
                    this.components.Dispose();
                base.Dispose(disposing);
            }
            else
                base.Dispose(disposing);
        }

        #endregion
    }
}
