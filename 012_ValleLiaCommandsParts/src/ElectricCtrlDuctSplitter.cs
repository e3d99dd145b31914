/*
 * Defines a Windows Forms panel for a split duct part. Two radio buttons choose between two
 * orientations, and two check boxes let the second width or the second height differ from the
 * first. OnInitializeCtrl fills the size combo boxes from named application value lists.
 * AcquireParameters and UpdateParameters load and save the control state under a caller-supplied
 * key prefix, while SetSpotPartsParameters and GetSpotPartsParameters translate between the
 * controls and a SettingsProvider keyed H, W1, W2 and 直部長さ. The orientation decides which control
 * feeds which key, which check box is enabled, the default matrix and the image name.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// 電気ケーブルラック分岐ダクトのスポット定義フォームクラスです。
    /// </summary>
    public class ElectricCtrlDuctSplitter : SpotPartsControl, IMoveFocusByEnterKey
    {
        #region コンストラクターメソッド

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public ElectricCtrlDuctSplitter()
        {
            // Creates the controls and wires the handlers. Both radio buttons share
            // radioButtonHaiti_CheckedChanged, so one handler reacts to either orientation being
            // chosen.
            InitializeComponent();

            //DPIに合わせてフォント等を再設定する
            Application.DpiHelper.SetupDefaultFont(this);
        }

        #endregion

        #region イベントに対するハンドラメソッド

        /// <summary>
        /// 初期化時のハンドラメソッドです。
        /// </summary>
        public override void OnInitializeCtrl()
        {
            try
            {
                // When an existing part is edited, the orientation comes from the entity's normal
                // in SetSpotPartsParameters rather than from the user, so both radio buttons are
                // locked.
                if (Arg.IsEdit)
                {
                    //編集の場合は、ハイチの位置と上下は変更不可
                    radioButtonHaitiUp.Enabled = false;
                    radioButtonHaiti.Enabled = false;
                }

                ValueList valueList = null;
                //ラック幅の値リスト
                string key = "ElDuct_W";
                // A missing list only leaves the combo boxes without preset items; it is not
                // treated as an error.
                valueList = Application.ValueLists[key];

                if (valueList != null)
                {
                    // The same width list fills both W1 and W2, so either can pick any preset
                    // width.
                    comboBoxW1.Items.AddRange(valueList.GetValueArray());
                    comboBoxW2.Items.AddRange(valueList.GetValueArray());
                }

                //ラック高さ①の値リスト
                key = "ElDuct_H";
                valueList = Application.ValueLists[key];
                if (valueList != null)
                {
                    comboBoxH1.Items.AddRange(valueList.GetValueArray());
                }

                //ラック高さ②の値リスト
                if (valueList != null)
                {
                    comboBoxH2.Items.AddRange(valueList.GetValueArray());
                }

                key = "RackStraightLength"; //直部長さの値リスト
                valueList = Application.ValueLists[key];
                if (valueList != null)
                {
                    // The straight-length combo gets the ValueListItem objects themselves rather
                    // than a value array, through a cast of the value list to List<ValueListItem>.
                    comboBoxSt.Items.AddRange(((List<ValueListItem>)valueList).ToArray());
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region プロパティメソッド

        /// <summary>
        /// スポット定義属性値を取得します。
        /// </summary>
        /// <returns>
        /// スポットダウト定義結果属性を設定できる設定プロバイダのインスタンスを返します。
        /// </returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            SettingsProvider parameters;
            {
                double h1 = comboBoxH1.ValueDouble;
                // H2 and W2 default to the first size, so with a check box cleared the part is
                // symmetric; only a checked box lets the second combo's value through.
                double h2 = comboBoxH1.ValueDouble;
                if (checkBoxSizeH.Checked)
                {
                    h2 = comboBoxH2.ValueDouble;
                }
                double w1 = comboBoxW1.ValueDouble;
                double w2 = comboBoxW1.ValueDouble;
                if (checkBoxSizeW.Checked)
                {
                    w2 = comboBoxW2.ValueDouble;
                }
                parameters = new SettingsProvider();
                // Worked example with W1=400, H1=200 and both boxes cleared: the Haiti orientation
                // writes H=200, W1=400, W2=400, while the other orientation swaps roles and writes
                // H=400, W1=200, W2=200.
                if (radioButtonHaiti.Checked)
                {
                    //ハイチの向きによって、計算結果が違う
                    parameters.set_String("H", h1.ToString());
                    parameters.set_String("W1", w1.ToString());
                    parameters.set_String("W2", w2.ToString());
                }
                else
                {
                    parameters.set_String("H", w1.ToString());
                    parameters.set_String("W1", h1.ToString());
                    parameters.set_String("W2", h2.ToString());
                }
                // The straight length is passed as the raw combo text, not as a parsed double.
                parameters.set_String("直部長さ", comboBoxSt.Text);
            }
            return parameters;
        }

        /// <summary>
        /// スポット定義属性値を設定します。
        /// </summary>
        /// <param name="params">
        /// スポットダウト定義結果属性を設定した設定プロバイダを設定します。
        /// </param>
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            // The cast requires the edited entity to be a PartsEntity. A normal parallel to the Z
            // axis selects the Haiti orientation; any other normal selects the upper one.
            Point v = ((PartsEntity)Arg.EditSelectEntityBase).Normal;
            if (Point.IsParallel(Point.ZVector, v))
            {
                radioButtonHaiti.Checked = true;
            }
            else
            {
                radioButtonHaitiUp.Checked = true;
            }
            //ハイチ向きによって、読み込む値も違う
            if (radioButtonHaiti.Checked)
            {
                // Reads back the keys written by GetSpotPartsParameters with the same mapping
                // reversed, and each missing key keeps the combo's current value. The single H
                // value fills both combos of the dimension that does not vary.
                comboBoxW1.ValueDouble = @params.GetDouble("W1", comboBoxW1.ValueDouble);
                comboBoxW2.ValueDouble = @params.GetDouble("W2", comboBoxW2.ValueDouble);
                comboBoxH1.ValueDouble = @params.GetDouble("H", comboBoxH1.ValueDouble);
                comboBoxH2.ValueDouble = @params.GetDouble("H", comboBoxH2.ValueDouble);
            }
            else
            {
                // In this orientation H came from the width combo, so it fills W1 and W2, and the
                // stored W1/W2 go to the height combos.
                comboBoxW1.ValueDouble = @params.GetDouble("H", comboBoxW1.ValueDouble);
                comboBoxW2.ValueDouble = @params.GetDouble("H", comboBoxW2.ValueDouble);
                comboBoxH1.ValueDouble = @params.GetDouble("W1", comboBoxH1.ValueDouble);
                comboBoxH2.ValueDouble = @params.GetDouble("W2", comboBoxH2.ValueDouble);
            }
            // The check boxes are derived rather than stored: for example, W1=400 and W2=300
            // checks checkBoxSizeW, while equal values leave it cleared.
            double w1 = comboBoxW1.ValueDouble;
            checkBoxSizeW.Checked = (w1 != comboBoxW2.ValueDouble);
            double h1 = comboBoxH1.ValueDouble;
            checkBoxSizeH.Checked = (h1 != comboBoxH2.ValueDouble);
            comboBoxSt.ValueDouble = @params.GetDouble("直部長さ", comboBoxSt.ValueDouble);

            // Assigning Checked raises CheckedChanged only when the value actually changes, so the
            // handlers are called directly to make the second-size combos' enabled state match the
            // check boxes.
            checkBoxSizeW_CheckedChanged(null, null);
            checkBoxSizeH_CheckedChanged(null, null);
            radioButtonHaiti_CheckedChanged(null, null);
        }

        /// <summary>
        /// スポットダウト定義ダイアログで初期表示するマトリクスを取得します。
        /// </summary>
        /// <returns>
        /// マトリクスのインスタンスを返します。
        /// </returns>
        public override Matrix GetDefaultMatrix()
        {
            Matrix matrix;
            // The initial matrix follows the orientation: a rotation about Z for Haiti, and a
            // rotation about X otherwise.
            if (radioButtonHaiti.Checked)
            {
                matrix = Matrix.RotationZ(180);
            }
            else
            {
                matrix = Matrix.RotationX(90);
            }
            return matrix;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 機器情報を取得します。
        /// </summary>
        /// <returns>
        /// 機器情報を返します。
        /// </returns>
        public override PartsItem GetPartsItem()
        {
            // The size list is ordered W1, H1, then H2 and W2, each added only when its check box
            // is both checked and enabled. Because the radio handler gives the two boxes opposite
            // enabled states, after an orientation change at most one extra size follows, e.g.
            // [400, 200, 300] for Haiti with W2=300.
            List<double> list = new List<double>();
            {
                //寸法
                list.Add(comboBoxW1.ValueDouble);
                list.Add(comboBoxH1.ValueDouble);

                if (checkBoxSizeH.Checked && checkBoxSizeH.Enabled)
                {
                    list.Add(comboBoxH2.ValueDouble);
                }
                if (checkBoxSizeW.Checked && checkBoxSizeW.Enabled)
                {
                    list.Add(comboBoxW2.ValueDouble);
                }
            }
            PartsItem partsItem = base.GetPartsItem(list.ToArray());
            return partsItem;
        }

        #endregion

        #region パラメータ保存メソッド

        /// <summary>
        /// 指定したキーを先頭に付加したパラメータを取得します。
        /// </summary>
        /// <param name="prmKey">パラメータキー名</param>
        public override void AcquireParameters(string prmKey)
        {
            // Restores the state saved by UpdateParameters under the same prefix. First-use
            // defaults are W1=W2=400, H1=H2=200, both boxes cleared, the Haiti orientation and a
            // straight length of 300.
            comboBoxW1.ValueDouble = Application.Parameters.GetDouble(prmKey + "W1", 400);
            comboBoxH1.ValueDouble = Application.Parameters.GetDouble(prmKey + "H1", 200);
            comboBoxW2.ValueDouble = Application.Parameters.GetDouble(prmKey + "W2", 400);
            comboBoxH2.ValueDouble = Application.Parameters.GetDouble(prmKey + "H2", 200);
            checkBoxSizeH.Checked = Application.Parameters.GetBoolean(prmKey + "SizeH", false);
            checkBoxSizeW.Checked = Application.Parameters.GetBoolean(prmKey + "SizeW", false);
            radioButtonHaiti.Checked = Application.Parameters.GetBoolean(prmKey + "Haiti", true);
            // Clearing one radio button does not check the other, so the upper orientation is set
            // explicitly to keep exactly one of them selected.
            radioButtonHaitiUp.Checked = !radioButtonHaiti.Checked;

            comboBoxSt.ValueDouble = Application.Parameters.GetDouble(prmKey + "St", 300);

            checkBoxSizeW_CheckedChanged(null, null);
            checkBoxSizeH_CheckedChanged(null, null);
            radioButtonHaiti_CheckedChanged(null, null);
        }

        /// <summary>
        /// 指定したキーを先頭に付加してパラメータを記録します。
        /// </summary>
        /// <param name="prmKey">パラメータキー名</param>
        public override void UpdateParameters(string prmKey)
        {
            // Saves every control, including W2 and H2 while their boxes are cleared, so these
            // keys and suffixes must stay in step with AcquireParameters.
            Application.Parameters.set_Double(prmKey + "W1", comboBoxW1.ValueDouble);
            Application.Parameters.set_Double(prmKey + "H1", comboBoxH1.ValueDouble);
            Application.Parameters.set_Double(prmKey + "W2", comboBoxW2.ValueDouble);
            Application.Parameters.set_Double(prmKey + "H2", comboBoxH2.ValueDouble);
            Application.Parameters.set_Boolean(prmKey + "SizeH", checkBoxSizeH.Checked);
            Application.Parameters.set_Boolean(prmKey + "SizeW", checkBoxSizeW.Checked);
            Application.Parameters.set_Boolean(prmKey + "Haiti", radioButtonHaiti.Checked);
            Application.Parameters.set_Double(prmKey + "St", comboBoxSt.ValueDouble);
        }

        #endregion

        #region

        /// <summary>
        /// 入力値の正当性を判定します。
        /// </summary>
        /// <returns>
        /// エラーのあった項目名の文字列コレクションを返します。 
        /// エラーがなければ項目数ゼロのコレクションが返ります。 
        /// </returns>
        public override StringCollection IsValid()
        {
            StringCollection collection = new StringCollection();
            // Empty text fails before the number is looked at, and widths and heights must be
            // strictly positive.
            if (string.IsNullOrEmpty(comboBoxW1.Text) || comboBoxW1.ValueDouble <= 0)
            {
                collection.Add("W1(幅)");
            }
            if (string.IsNullOrEmpty(comboBoxH1.Text) || comboBoxH1.ValueDouble <= 0)
            {
                collection.Add("H1(厚み)");
            }
            // A second size is validated only when it is in use, which is the same condition
            // GetPartsItem uses to include it.
            if (checkBoxSizeW.Checked && checkBoxSizeW.Enabled)
            {
                if (string.IsNullOrEmpty(comboBoxW2.Text) || comboBoxW2.ValueDouble <= 0)
                {
                    collection.Add("W2(幅)");
                }
            }
            if (checkBoxSizeH.Checked && checkBoxSizeH.Enabled)
            {
                if (string.IsNullOrEmpty(comboBoxH2.Text) || comboBoxH2.ValueDouble <= 0)
                {
                    collection.Add("H2(厚み)");
                }
            }
            // Unlike the sizes, the straight length may be zero; only negative values or empty
            // text fail.
            if (string.IsNullOrEmpty(comboBoxSt.Text) || comboBoxSt.ValueDouble < 0)
            {
                collection.Add("S(直部長さ)");
            }
            return collection;
        }
        #endregion

        #region 固有メソッド

        /// <summary>
        /// カラムでイメージ名を取得する
        /// </summary>
        /// <returns>返還値</returns>
        public override string GetImagePath()
        {
            // The upper orientation uses a variant image whose name is the base name with .Upper
            // appended, e.g. X becomes X.Upper.
            string imageName = base.GetImagePath();
            if (radioButtonHaitiUp.Checked)
            {
                imageName = string.Concat(imageName, ".Upper");
            }
            return imageName;
        }

        #endregion

        #region Enter Key

        /// <summary>
        /// 「Enter」Keyで移動していくコントロールグループを取得する
        /// </summary>
        /// <param name="list">返還するコントロールグループ</param>
        public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
        {
            // All five size combos are added with 0, in the order W1, W2, H1, H2, then straight
            // length.
            list.Add( comboBoxW1, 0 );
            list.Add( comboBoxW2, 0 );
            list.Add( comboBoxH1, 0 );
            list.Add( comboBoxH2, 0 );
            list.Add( comboBoxSt, 0 );
        }

        #endregion

        #region イベントに対するハンドラメソッド

        private void radioButtonHaiti_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons fire on every switch, once when cleared and once when checked.
            // Only the checked one passes this test, so the work runs once per change.
            if (sender is RadioButton radioButton && radioButton.Checked)
            {
                // Haiti allows only W2 to differ, and the upper orientation allows only H2 to
                // differ. Each second combo is enabled only if its box is both enabled and
                // checked.
                checkBoxSizeH.Enabled = !radioButtonHaiti.Checked;
                checkBoxSizeW.Enabled = radioButtonHaiti.Checked;
                comboBoxH2.Enabled = checkBoxSizeH.Enabled && checkBoxSizeH.Checked;
                comboBoxW2.Enabled = checkBoxSizeW.Enabled && checkBoxSizeW.Checked;
                // The image and matrix depend on the orientation (see GetImagePath and
                // GetDefaultMatrix), so both are refreshed.
                raise_ImageChanged(this, null);
                ResetMatrix();
            }
        }
        private void checkBoxSizeW_CheckedChanged(object sender, EventArgs e)
        {
            comboBoxW2.Enabled = checkBoxSizeW.Checked;
        }

        private void checkBoxSizeH_CheckedChanged(object sender, EventArgs e)
        {
            comboBoxH2.Enabled = checkBoxSizeH.Checked;
        }

        #endregion

        #region 「Windows フォーム デザイナ」で生成されたコード

        /// <summary>
        /// Visual Studio のコード エディタを使って、このメソッドの内容を
        /// 変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ElectricCtrlDuctSplitter));
            groupBox1 = new GroupBox();
            radioButtonHaiti = new RadioButton();
            radioButtonHaitiUp = new RadioButton();
            comboBoxH1 = new ComboBoxWithHeadline();
            comboBoxW1 = new ComboBoxWithHeadline();
            groupBox2 = new GroupBox();
            checkBoxSizeH = new CheckBox();
            checkBoxSizeW = new CheckBox();
            comboBoxH2 = new ComboBoxWithHeadline();
            comboBoxW2 = new ComboBoxWithHeadline();
            comboBoxSt = new ComboBoxWithHeadline();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(radioButtonHaiti);
            groupBox1.Controls.Add(radioButtonHaitiUp);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // radioButtonHaiti
            // 
            resources.ApplyResources(radioButtonHaiti, "radioButtonHaiti");
            radioButtonHaiti.Name = "radioButtonHaiti";
            radioButtonHaiti.UseVisualStyleBackColor = true;
            radioButtonHaiti.CheckedChanged += radioButtonHaiti_CheckedChanged;
            // 
            // radioButtonHaitiUp
            // 
            resources.ApplyResources(radioButtonHaitiUp, "radioButtonHaitiUp");
            radioButtonHaitiUp.Name = "radioButtonHaitiUp";
            radioButtonHaitiUp.UseVisualStyleBackColor = true;
            radioButtonHaitiUp.CheckedChanged += radioButtonHaiti_CheckedChanged;
            // 
            // comboBoxH1
            // 
            resources.ApplyResources(comboBoxH1, "comboBoxH1");
            comboBoxH1.Name = "comboBoxH1";
            comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // comboBoxW1
            // 
            resources.ApplyResources(comboBoxW1, "comboBoxW1");
            comboBoxW1.Name = "comboBoxW1";
            comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // groupBox2
            // 
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Controls.Add(checkBoxSizeH);
            groupBox2.Controls.Add(checkBoxSizeW);
            groupBox2.Controls.Add(comboBoxW1);
            groupBox2.Controls.Add(comboBoxH2);
            groupBox2.Controls.Add(comboBoxW2);
            groupBox2.Controls.Add(comboBoxSt);
            groupBox2.Controls.Add(comboBoxH1);
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // checkBoxSizeH
            // 
            resources.ApplyResources(checkBoxSizeH, "checkBoxSizeH");
            checkBoxSizeH.Name = "checkBoxSizeH";
            checkBoxSizeH.UseVisualStyleBackColor = true;
            checkBoxSizeH.CheckedChanged += checkBoxSizeH_CheckedChanged;
            // 
            // checkBoxSizeW
            // 
            resources.ApplyResources(checkBoxSizeW, "checkBoxSizeW");
            checkBoxSizeW.Name = "checkBoxSizeW";
            checkBoxSizeW.UseVisualStyleBackColor = true;
            checkBoxSizeW.CheckedChanged += checkBoxSizeW_CheckedChanged;
            // 
            // comboBoxH2
            // 
            resources.ApplyResources(comboBoxH2, "comboBoxH2");
            comboBoxH2.Name = "comboBoxH2";
            comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // comboBoxW2
            // 
            resources.ApplyResources(comboBoxW2, "comboBoxW2");
            comboBoxW2.Name = "comboBoxW2";
            comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // comboBoxSt
            // 
            resources.ApplyResources(comboBoxSt, "comboBoxSt");
            comboBoxSt.Name = "comboBoxSt";
            comboBoxSt.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // ElectricCtrlDuctSplitter
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Name = "ElectricCtrlDuctSplitter";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // When disposing, the component container is released first, and the finally block
            // makes sure the base class is disposed even if that throws; on finalization only the
            // base class is called.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private System.Windows.Forms.GroupBox groupBox1;

        private System.Windows.Forms.GroupBox groupBox2;

        /// <summary>
        /// Selected when the part's normal is parallel to Z; in this orientation H comes from H1
        /// and only W2 may differ.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonHaiti;

        private System.Windows.Forms.RadioButton radioButtonHaitiUp;

        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxRadius;

        /// <summary>
        /// Straight length. Most methods read it as a double, but GetSpotPartsParameters passes its
        /// text.
        /// </summary>
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxSt;

        /// <summary>
        /// When checked, H2 may differ from H1; the radio handler enables it only in the upper
        /// orientation.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxSizeH;

        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH1;

        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH2;

        /// <summary>
        /// When checked, W2 may differ from W1; the radio handler enables it only in the Haiti
        /// orientation.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxSizeW;

        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW1;

        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW2;

        private IContainer components;
    }
}
