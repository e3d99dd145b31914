/*
 * A WinForms panel for a round 45-degree duct elbow part. It collects the diameter, curvature
 * factor, bend angle, two end lengths and a T16 option, along with a placement orientation and a
 * choice between point mode and entity (connect) mode. OnInitializeCtrl fills the drop-down lists
 * first, and AcquireParameters then restores the values saved under a caller-supplied key prefix;
 * UpdateParameters writes them back under the same keys. The panel's values are turned into a
 * settings provider, an orientation matrix, a preview image path and a parts size. In entity mode,
 * SelectedEntity and SelectedConnectPoints instead take the diameter, angle and end lengths from
 * picked ducts and points.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Forms;

namespace ValleLia.Commands.Parts
{
    public class DuctCtrlCircleElbow45 : SpotPartsControl, IMoveFocusByEnterKey
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonHaiti;
        private System.Windows.Forms.RadioButton radioButtonHaitiDown;
        private System.Windows.Forms.RadioButton radioButtonHaitiUp;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.RadioButton radioButtonEntity;
        private System.Windows.Forms.RadioButton radioButtonPoint;
        private System.Windows.Forms.GroupBox groupBox3;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxL1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxL2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxD1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxTheta;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxAngle;
        private System.Windows.Forms.CheckBox checkBoxT16;
        private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
        private System.ComponentModel.IContainer components;

        private double offset;
        private int sideIndex;

        /// <summary>
        /// If building the child controls fails, the control disposes itself and rethrows, so a
        /// half-built instance does not keep its components alive.
        /// </summary>
        public DuctCtrlCircleElbow45()
        {
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Creates the child controls and applies their localized text and layout from the resource
        /// file. All three orientation radio buttons share one CheckedChanged handler. The point
        /// radio button has none, because switching modes is handled through the entity radio
        /// button alone.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Parts.DuctCtrlCircleElbow45));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonHaiti = new System.Windows.Forms.RadioButton();
            this.radioButtonHaitiDown = new System.Windows.Forms.RadioButton();
            this.radioButtonHaitiUp = new System.Windows.Forms.RadioButton();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.radioButtonEntity = new System.Windows.Forms.RadioButton();
            this.radioButtonPoint = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxL1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxL2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxD1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxTheta = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox1.SuspendLayout();
            this.groupBox.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radioButtonHaiti);
            this.groupBox1.Controls.Add(this.radioButtonHaitiDown);
            this.groupBox1.Controls.Add(this.radioButtonHaitiUp);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // radioButtonHaiti
            // 
            resources.ApplyResources(this.radioButtonHaiti, "radioButtonHaiti");
            this.radioButtonHaiti.Checked = true;
            this.radioButtonHaiti.Name = "radioButtonHaiti";
            this.radioButtonHaiti.TabStop = true;
            this.radioButtonHaiti.UseVisualStyleBackColor = true;
            this.radioButtonHaiti.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
            // 
            // radioButtonHaitiDown
            // 
            resources.ApplyResources(this.radioButtonHaitiDown, "radioButtonHaitiDown");
            this.radioButtonHaitiDown.Name = "radioButtonHaitiDown";
            this.radioButtonHaitiDown.UseVisualStyleBackColor = true;
            this.radioButtonHaitiDown.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
            // 
            // radioButtonHaitiUp
            // 
            resources.ApplyResources(this.radioButtonHaitiUp, "radioButtonHaitiUp");
            this.radioButtonHaitiUp.Name = "radioButtonHaitiUp";
            this.radioButtonHaitiUp.UseVisualStyleBackColor = true;
            this.radioButtonHaitiUp.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
            // 
            // groupBox
            // 
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.radioButtonEntity);
            this.groupBox.Controls.Add(this.radioButtonPoint);
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // radioButtonEntity
            // 
            resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
            this.radioButtonEntity.Name = "radioButtonEntity";
            this.radioButtonEntity.UseVisualStyleBackColor = true;
            this.radioButtonEntity.CheckedChanged += new System.EventHandler(this.radioButtonEntity_CheckedChanged);
            // 
            // radioButtonPoint
            // 
            resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
            this.radioButtonPoint.Checked = true;
            this.radioButtonPoint.Name = "radioButtonPoint";
            this.radioButtonPoint.TabStop = true;
            this.radioButtonPoint.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxAngle);
            this.groupBox3.Controls.Add(this.comboBoxL1);
            this.groupBox3.Controls.Add(this.comboBoxL2);
            this.groupBox3.Controls.Add(this.comboBoxD1);
            this.groupBox3.Controls.Add(this.comboBoxTheta);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // comboBoxAngle
            // 
            resources.ApplyResources(this.comboBoxAngle, "comboBoxAngle");
            this.comboBoxAngle.MaxLength = 23;
            this.comboBoxAngle.Name = "comboBoxAngle";
            this.comboBoxAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
            // 
            // comboBoxL1
            // 
            resources.ApplyResources(this.comboBoxL1, "comboBoxL1");
            this.comboBoxL1.MaxLength = 23;
            this.comboBoxL1.Name = "comboBoxL1";
            this.comboBoxL1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxL1.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
            // 
            // comboBoxL2
            // 
            resources.ApplyResources(this.comboBoxL2, "comboBoxL2");
            this.comboBoxL2.MaxLength = 23;
            this.comboBoxL2.Name = "comboBoxL2";
            this.comboBoxL2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxL2.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
            // 
            // comboBoxD1
            // 
            resources.ApplyResources(this.comboBoxD1, "comboBoxD1");
            this.comboBoxD1.MaxLength = 23;
            this.comboBoxD1.Name = "comboBoxD1";
            this.comboBoxD1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxD1.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
            // 
            // comboBoxTheta
            // 
            resources.ApplyResources(this.comboBoxTheta, "comboBoxTheta");
            this.comboBoxTheta.MaxLength = 23;
            this.comboBoxTheta.Name = "comboBoxTheta";
            this.comboBoxTheta.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxTheta.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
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
            // DuctCtrlCircleElbow45
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUseThicknessMoreThan15);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox);
            this.Controls.Add(this.groupBox1);
            this.Name = "DuctCtrlCircleElbow45";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 非線対応コントロールが初期化し終わった時イベント
        /// </summary>
        public override void OnInitializeCtrl()
        {
            //コントロールを初期化
            try
            {
                // When editing an existing part, the mode and orientation choices are locked, so
                // only sizes and angles can change.
                if (Arg.IsEdit)
                {
                    //移動時、編集時は線対応OFF
                    radioButtonHaitiUp.Enabled = false;
                    radioButtonHaiti.Enabled = false;
                    radioButtonHaitiDown.Enabled = false;
                    radioButtonPoint.Enabled = false;
                    radioButtonEntity.Enabled = false;
                }
                // D1 is filled from two value lists in turn, so its drop-down offers the entries
                // of both.
                SetComboBoxItem(this.comboBoxD1, "Duct.Diameter");
                SetComboBoxItem(this.comboBoxD1, "Duct.Diameter2");

                SetComboBoxItem(this.comboBoxL1, "Duct.StraightLength", 0.0);
                SetComboBoxItem(this.comboBoxL2, "Duct.StraightLength", 0.0);

                ValueList list = null;
                const string key_Angle = "ElbowAngle";
                list = Application.ValueLists[key_Angle];
                // A missing value list leaves that drop-down empty rather than failing.
                if (null != list)
                {
                    comboBoxAngle.Items.AddRange(list.GetValueArray());
                }

                const string key_Theta = "ElbowTheta";
                list = Application.ValueLists[key_Theta];
                if (null != list)
                {
                    comboBoxTheta.Items.AddRange(list.GetValueArray());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 標準化部品用パラメータを取得
        /// </summary>
        /// <returns></returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // Entity mode always uses the standard orientation, so it is forced before any values
            // are read.
            if (radioButtonEntity.Checked == true)
            {
                radioButtonHaiti.Checked = true;
            }

            //ダクトサイズの取得
            double ductSize = comboBoxD1.ValueDouble;

            if (radioButtonEntity.Checked == true)
            {
                radioButtonHaiti.Checked = true;
            }

            SettingsProvider provider = new SettingsProvider();
            const string key_Duct_D1 = "Duct_D1";
            provider.set_String(key_Duct_D1, ductSize.ToString());

            // End lengths are stored only in point mode. In entity mode, SelectedConnectPoints
            // writes EdgeLength1 and EdgeLength2 into the duct parameters from the picked points.
            if (!radioButtonEntity.Checked)
            {
                const string key_EdgeLength1 = "EdgeLength1";
                double edgeLength1 = comboBoxL1.ValueDouble;
                provider.set_String(key_EdgeLength1, edgeLength1.ToString());

                const string key_EdgeLength2 = "EdgeLength2";
                double edgeLength2 = comboBoxL2.ValueDouble;
                provider.set_String(key_EdgeLength2, edgeLength2.ToString());
            }

            //custom1 …角度
            const string CUSTOM_DATA1 = "角度";
            // The angle is stored as raw text under this key, which SelectedConnectPoints and
            // SelectedEntity read back as the bend angle.
            provider.set_String(CUSTOM_DATA1, comboBoxAngle.Text);

            //custom2 …曲率
            const string CUSTOM_DATA2 = "Curvature";
            // The curvature is stored as text. SelectedConnectPoints treats it as a multiple of
            // the diameter when deriving the bend radius.
            provider.set_String(CUSTOM_DATA2, comboBoxTheta.Text);

            //custom3　…　T16機能
            const string CUSTOM_DATA3 = "T16";
            provider.set_Boolean(CUSTOM_DATA3, checkBoxT16.Checked);

            return provider;
        }

        /// <summary>
        /// 部品図の初期値マトリックスを取得
        /// </summary>
        /// <returns></returns>
        public override Matrix GetDefaultMatrix()
        {
            // If no orientation radio button is checked, the identity matrix is returned
            // unchanged.
            Matrix matrix = Matrix.Identity;

            if (radioButtonHaiti.Checked == true)
            {
                //左を見る
                Matrix look = ValleLia.Math.Matrix.RotationY(180.0);
                // Standard orientation combines a 180-degree turn about Y with a -90-degree turn
                // about Z; the up and down cases combine a ±90-degree X turn with a +90-degree Z
                // turn.
                matrix = ValleLia.Math.Matrix.RotationZ(-90.0) * look;
            }
            else if (radioButtonHaitiUp.Checked == true)
            {
                Matrix look = ValleLia.Math.Matrix.RotationX(90.0);
                matrix = ValleLia.Math.Matrix.RotationZ(90.0) * look;
            }
            else if (radioButtonHaitiDown.Checked == true)
            {
                Matrix look = ValleLia.Math.Matrix.RotationX(-90.0);
                matrix = ValleLia.Math.Matrix.RotationZ(90.0) * look;
            }
            return matrix;
        }

        /// <summary>
        /// セットする部品サイズを取得
        /// </summary>
        /// <returns></returns>
        public override PartsItem GetPartsItem()
        {
            // Only the diameter is passed as a size when looking up the parts item.
            List<double> sizes = new List<double>();

            sizes.Add(comboBoxD1.ValueDouble);

            PartsItem item = GetPartsItem(sizes.ToArray());

            return item;
        }

        /// <summary>
        /// 標準化部品用コマンドパラメータを取得
        /// </summary>
        /// <param name="prmKey">キーの取得</param>
        public override void AcquireParameters(String prmKey)
        {
            // The point-or-entity choice uses one shared, unprefixed key, and it is restored only
            // when placing a new part, not when editing.
            if (Arg.IsEdit == false)
            {
                //点対応か線対応か
                const string SPOT_PRM_KEY = "Cmd.Parts.SpotParts.SetPoint";
                bool b = Application.Parameters.GetBoolean(SPOT_PRM_KEY, true);
                radioButtonPoint.Checked = b;
                radioButtonEntity.Checked = !b;
            }

            // Missing keys fall back to each control's current value for D1, L1, L2 and T16, but
            // to fixed defaults for the angle (45) and curvature (1).
            string key_D1 = prmKey + "D1";
            comboBoxD1.ValueDouble = Application.Parameters.GetDouble(key_D1, comboBoxD1.ValueDouble);
            string key_Angle = prmKey + "Angle";
            comboBoxAngle.ValueDouble = Application.Parameters.GetDouble(key_Angle, 45.0);
            string key_Theta = prmKey + "Theta";
            comboBoxTheta.ValueDouble = Application.Parameters.GetDouble(key_Theta, 1.0);
            string key_Haiti = prmKey + "Haiti";
            // These are restored one after another. Checking one button unchecks its siblings, but
            // setting all three to false leaves none checked, and GetDefaultMatrix then returns
            // the identity matrix.
            radioButtonHaiti.Checked = Application.Parameters.GetBoolean(key_Haiti, true);
            string key_HaitiUp = prmKey + "HaitiUp";
            radioButtonHaitiUp.Checked = Application.Parameters.GetBoolean(key_HaitiUp, false);
            string key_HaitiDown = prmKey + "HaitiDown";
            radioButtonHaitiDown.Checked = Application.Parameters.GetBoolean(key_HaitiDown, false);

            string key_EdgeLength1 = prmKey + "EdgeLength1";
            comboBoxL1.ValueDouble = Application.Parameters.GetDouble(key_EdgeLength1, comboBoxL1.ValueDouble);
            string key_EdgeLength2 = prmKey + "EdgeLength2";
            comboBoxL2.ValueDouble = Application.Parameters.GetDouble(key_EdgeLength2, comboBoxL2.ValueDouble);
            string key_T16 = prmKey + "T16";
            checkBoxT16.Checked = Application.Parameters.GetBoolean(key_T16, checkBoxT16.Checked);
            // This is called explicitly because restoring unchanged values may raise no
            // CheckedChanged event, and the enabled state and preview must still match the loaded
            // mode.
            UpdateEnabled();
        }

        /// <summary>
        /// 標準化部品用コマンドパラメータを保存
        /// </summary>
        /// <param name="prmKey"></param>
        public override void UpdateParameters(String prmKey)
        {
            // This mirrors AcquireParameters key for key, so a value saved here is read back under
            // the same prefixed name.
            if (Arg.IsEdit == false)
            {
                //点対応か線対応か
                const string SPOT_PRM_KEY = "Cmd.Parts.SpotParts.SetPoint";
                Application.Parameters.set_Boolean(SPOT_PRM_KEY, radioButtonPoint.Checked);
            }

            string key_D1 = prmKey + "D1";
            Application.Parameters.set_Double(key_D1, comboBoxD1.ValueDouble);
            string key_Angle = prmKey + "Angle";
            Application.Parameters.set_Double(key_Angle, comboBoxAngle.ValueDouble);
            string key_Theta = prmKey + "Theta";
            Application.Parameters.set_Double(key_Theta, comboBoxTheta.ValueDouble);
            string key_Haiti = prmKey + "Haiti";
            Application.Parameters.set_Boolean(key_Haiti, radioButtonHaiti.Checked);
            string key_HaitiUp = prmKey + "HaitiUp";
            Application.Parameters.set_Boolean(key_HaitiUp, radioButtonHaitiUp.Checked);
            string key_HaitiDown = prmKey + "HaitiDown";
            Application.Parameters.set_Boolean(key_HaitiDown, radioButtonHaitiDown.Checked);

            string key_EdgeLength1 = prmKey + "EdgeLength1";
            Application.Parameters.set_Double(key_EdgeLength1, comboBoxL1.ValueDouble);
            string key_EdgeLength2 = prmKey + "EdgeLength2";
            Application.Parameters.set_Double(key_EdgeLength2, comboBoxL2.ValueDouble);
            string key_T16 = prmKey + "T16";
            Application.Parameters.set_Boolean(key_T16, checkBoxT16.Checked);
        }

        /// <summary>
        /// 入力パラメータが正しいかを調べる
        /// </summary>
        /// <returns>問題がある時、文字列</returns>
        public override StringCollection IsValid()
        {
            // The method returns the labels of invalid fields; an empty collection means the input
            // is accepted.
            StringCollection errmsg = new StringCollection();

            if (string.IsNullOrEmpty(comboBoxD1.Text) || comboBoxD1.ValueDouble <= 0)
            {
                errmsg.Add("D(直径)");
            }

            if (string.IsNullOrEmpty(comboBoxTheta.Text) || comboBoxTheta.ValueDouble <= 0)
            {
                errmsg.Add("R(曲率)");
            }

            // The angle must lie in the range greater than 0 and up to 135. For example, 150 or 0
            // adds this label.
            if (string.IsNullOrEmpty(comboBoxAngle.Text) || comboBoxAngle.ValueDouble <= 0 || comboBoxAngle.ValueDouble > 135)
            {
                errmsg.Add("A(角度)");
            }

            // End lengths may be zero. There is no empty-text check here, so only the parsed value
            // decides.
            if (comboBoxL1.ValueDouble < 0)
            {
                errmsg.Add("L1(端部長さ)");
            }
            if (comboBoxL2.ValueDouble < 0)
            {
                errmsg.Add("L2(端部長さ)");
            }

            return errmsg;
        }

        /// <summary>
        /// 図のファイル名を取得
        /// </summary>
        /// <returns></returns>
        public override string GetImagePath()
        {
            string path = base.GetImagePath();

            // The suffixes stack on the base path: for example, the up orientation with T16
            // checked gives the base path plus ".Upper.T16".
            if (radioButtonHaitiUp.Checked == true)
            {
                path += ".Upper";
            }
            else if (radioButtonHaitiDown.Checked == true)
            {
                path += ".Lower";
            }
            else
            {
                // The standard orientation adds no suffix.
                path += "";
            }
            if (checkBoxT16.Checked)
            {
                path += ".T16";
            }
            return path;
        }

        /// <summary>
        /// 線対応モードのとき、trueを戻す
        /// </summary>
        /// <returns>線対応モードのとき、true</returns>
        public override bool IsConnectMode()
        {
            return radioButtonEntity.Checked;
        }

        /// <summary>
        /// 呼び出し元に戻す、接続向きの取得
        /// </summary>
        /// <returns></returns>
        public override int GetConnectAlignmentIndex()
        {
            // The connect alignment index is always 0 for this part.
            return 0;
        }

        /// <summary>
        /// 呼び出し元に戻す、点のリスト
        /// </summary>
        /// <param name="points"></param>
        /// <param name="baseVector"></param>
        /// <param name="ductParam"></param>
        public override void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam)
        {
            // Needs at least two points: points[0] is the start of the first leg and baseVector
            // gives its direction, while points[1] lies on the second leg.
            const string key_Duct_D1 = "Duct_D1";
            double d1 = ductParam.get_Double(key_Duct_D1);
            double r = ductParam.GetDouble("Curvature", 0);
            double angle = ductParam.GetDouble("角度", 45);

            double R;
            // With a curvature factor the bend radius is factor times diameter, for example 1 ×
            // 200 = 200. Otherwise it is the inside radius plus half the diameter.
            if (r > 0)
            {
                R = r * d1;
            }
            else
            {
                R = ductParam.GetDouble("CurveRadiusOfInside", 0) + d1 * 0.5;
            }
            Line vLine = new Line();

            Point vp2 = points[0] + baseVector;
            Point vp1 = points[0];
            Line baseLine = new Line(vp1, vp2);
            vLine = baseLine;

            Point vp3 = points[0];
            Point vp4 = points[1] - vp3;

            // The first leg's direction is turned by the bend angle toward the side where
            // points[1] lies, giving the direction of the second leg.
            if (vLine.Vector.IsLeftVectorXY(vp4))
            {
                vLine.RotateZ(angle);
            }
            else
            {
                vLine.RotateZ(-angle);
            }

            Point vp5 = vLine.Vector;

            Point vp6 = points[1] + vp5;
            Point vp7 = points[1];
            Line lnLine2 = new Line(vp7, vp6);

            // The crossing of the two legs becomes the elbow's corner. Both lines are cut to end
            // there, so their lengths run from each point to the corner.
            baseLine.GetCrossPoint(lnLine2, ref vLine);
            baseLine.E = vLine.S;
            lnLine2.E = vLine.S;

            // The tangent length of the bend is R / tan((180 − A) / 2). For A = 45 and R = 200,
            // the angle is 67.5°, tan is about 2.414, and the tangent length is about 82.8, which
            // is subtracted from each leg.
            angle = ValleLia.Math.Angle.ToRadian((180 - angle) * 0.5);
            // When A is 180, the half angle is 0 and its tangent is 0, so nothing is written and
            // any earlier end lengths remain.
            if (System.Math.Tan(angle) != 0)
            {
                double edgeLength2 = R / System.Math.Tan(angle);
                double edgeLength1 = baseLine.Length() - edgeLength2;
                double edgeLength3 = lnLine2.Length() - edgeLength2;

                // A leg shorter than the tangent length gives a negative remainder, which is
                // clamped to zero.
                if (edgeLength1 < 0) edgeLength1 = 0;
                ductParam.set_Double("EdgeLength1", edgeLength1);
                if (edgeLength3 < 0) edgeLength3 = 0;
                ductParam.set_Double("EdgeLength2", edgeLength3);
            }
        }

        /// <summary>
        /// 呼び出し元が、選択されたダクトにより、レイアウトパラメータを変更
        /// </summary>
        /// <param name="item"></param>
        /// <param name="baseVector"></param>
        /// <param name="ductParam"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        public override bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam)
        {
            // With no picked item, D1 comes from the panel only for the first pick (no == 0), the
            // angle comes from the panel text, and the method reports success.
            if (item == null)
            {
                if (no == 0)
                {
                    const string key_Duct_D1 = "Duct_D1";
                    ductParam.set_Double(key_Duct_D1, comboBoxD1.ValueDouble);
                }

                //角度
                const string CUSTOM_DATA1 = "角度";
                ductParam.set_String(CUSTOM_DATA1, this.comboBoxAngle.Text);
                return true;
            }
            else if (no == 1)
            {
                // For the second pick, the bend angle is the supplement of the angle between the
                // two ducts. For example, 135° between them gives 45. Parallel or opposite ducts
                // fall back to the panel's angle.
                double angle = baseVector.Angle(item.Vector);
                if (!ValleLia.Math.Calc.IsNearValue(angle, 180) && !Calc.IsNearZero(angle))
                {
                    ductParam.set_Double("角度", 180 - angle);
                }
                else
                {
                    ductParam.set_String("角度", comboBoxAngle.Text);
                }
            }
            else
            {
                ductParam.set_String("角度", comboBoxAngle.Text);
            }

            // A non-circular duct is rejected, but only after the angle has already been written
            // to ductParam.
            if (!item.Size.IsCircleDuctCategory()) return false;

            const string key_Item_D1 = "Duct_D1";
            ductParam.set_Double(key_Item_D1, item.Size.Value1);
            return true;
        }

        public override bool IsReverseLeftSide()
        {
            return true;
        }

        public override Point GetConnectDefaultVector()
        {
            return Point.YVector;
        }

        /// <summary>
        /// Enter moves focus through the diameter, curvature, angle and then both end lengths, all
        /// in group 0.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(comboBoxD1, 0);
            list.Add(comboBoxTheta, 0);
            list.Add(comboBoxAngle, 0);
            list.Add(comboBoxL1, 0);
            list.Add(comboBoxL2, 0);
        }

        /// <summary>
        /// In entity mode the end lengths and orientation are derived from the picked items, so
        /// their inputs are disabled. The preview is refreshed because the image depends on these
        /// choices.
        /// </summary>
        private void UpdateEnabled()
        {
            comboBoxL1.Enabled = (radioButtonEntity.Checked == false);
            comboBoxL2.Enabled = (radioButtonEntity.Checked == false);
            this.groupBox1.Enabled = (radioButtonEntity.Checked == false);

            raise_ImageChanged(this, null);
        }

        private void radioButtonHaiti_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabled();
        }

        private void radioButtonEntity_CheckedChanged(object sender, EventArgs e)
        {
            // The placement matrix is reset before the orientation is forced back to standard.
            ResetMatrix();

            if (radioButtonEntity.Checked == true)
            {
                // Checking this may itself run UpdateEnabled through the orientation handler. The
                // explicit call below covers the case where it was already checked.
                radioButtonHaiti.Checked = true;
            }

            UpdateEnabled();
        }

        private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
        {
            // The image path depends on T16, so the preview is refreshed.
            raise_ImageChanged(null, null);
        }

        #region IDisposable 実装
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The designer components are disposed first, and the base dispose sits in finally
                // so it still runs if that throws.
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
        #endregion

    }
}
