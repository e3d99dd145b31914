/*
 * Provides the input panel for a cardboard rectangular hopper duct part: two width/height pairs,
 * an overall length L, an end length L1, and plane and height alignment with offsets. Values move
 * between the combo boxes and two stores: the per-part SettingsProvider through
 * GetSpotPartsParameters and SetSpotPartsParameters, and the application-wide Parameters under a
 * caller key through AcquireParameters and UpdateParameters. Radio button changes and every
 * parameter load end in UpdateEnabled, which toggles the offset boxes, locks alignment to center
 * in edit mode and raises ImageChanged so GetImagePath can pick a preview keyed by the alignment
 * pair. Typing a length proposes L1 from it, and IsValid requires twice L1 to stay below L.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
    //================================================:DuctCtrlCardboardRectHopper:=====
    // ダクトメイン：段ボール角ホッパー
    //----------------------------------------------------------------------------------
    public class DuctCtrlCardboardRectHopper : SpotPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Holds comboBoxW2 and comboBoxH2, the second width/height pair.
        /// </summary>
        private GroupBox groupBox2;
        private ComboBoxWithHeadline comboBoxW2;
        private ComboBoxWithHeadline comboBoxH2;
        /// <summary>
        /// Holds comboBoxW1 and comboBoxH1, the first width/height pair.
        /// </summary>
        private GroupBox groupBox1;
        private ComboBoxWithHeadline comboBoxW1;
        private ComboBoxWithHeadline comboBoxH1;
        /// <summary>
        /// Holds the two length boxes and both alignment panels; in edit mode the panels are
        /// disabled as a whole.
        /// </summary>
        private GroupBox groupBox3;
        /// <summary>
        /// Height alignment group with lower, upper and center buttons plus the Z offset box, which
        /// is enabled only while center is not checked.
        /// </summary>
        private Panel panelArrangeSection;
        private RadioButton radioButtonArrangeSectionLower;
        private RadioButton radioButtonArrangeSectionUpper;
        private Label labelArrangeSection;
        private RadioButton radioButtonArrangeSectionCenter;
        private ComboBoxWithHeadline comboBoxOffsetZ;
        /// <summary>
        /// Plane alignment group with left, right and center buttons plus the Y offset box; in
        /// connect mode GetSpotPartsParameters does not write its choice.
        /// </summary>
        private Panel panelArrangePlane;
        private Label labelArrangePlane;
        private RadioButton radioButtonArrangePlaneRight;
        private RadioButton radioButtonArrangePlaneLeft;
        private RadioButton radioButtonArrangePlaneCenter;
        private ComboBoxWithHeadline comboBoxOffsetY;
        /// <summary>
        /// Overall length L; each text change rewrites comboBoxL1 through
        /// ComboBoxLength_TextChanged.
        /// </summary>
        private ComboBoxWithHeadline comboBoxLength;
        /// <summary>
        /// End length L1; zero is accepted, but IsValid rejects it when twice its value reaches L.
        /// </summary>
        private ComboBoxWithHeadline comboBoxL1;
        /// <summary>
        /// Designer container; Dispose only disposes it when it is not null.
        /// </summary>
        private Container components;

        // コンストラクタ
        public DuctCtrlCardboardRectHopper()
        {
            // If designer or font setup throws, the partly built control is disposed before the
            // exception is rethrown, so its resources are released rather than left to the caller.
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }


        /// <summary>
        /// Disposes the designer container first, then the base control in a finally block so the
        /// base is released even if the container's disposal throws; the finalizer path only
        /// disposes the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (null != components)
                        components.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        #region コンポーネント デザイナで生成されたコード

        //-------------------------------------------------------方 法:InitializeComponent-----
        //	説 明:デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        //		コード エディタで変更しないでください。
        //	入 力:なし
        //	返 値:なし
        //-------------------------------------------------------------------------------------
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DuctCtrlCardboardRectHopper));
            this.groupBox2 = new GroupBox();
            this.comboBoxW2 = new ComboBoxWithHeadline();
            this.comboBoxH2 = new ComboBoxWithHeadline();
            this.groupBox1 = new GroupBox();
            this.comboBoxW1 = new ComboBoxWithHeadline();
            this.comboBoxH1 = new ComboBoxWithHeadline();
            this.groupBox3 = new GroupBox();
            this.comboBoxL1 = new ComboBoxWithHeadline();
            this.panelArrangeSection = new Panel();
            this.radioButtonArrangeSectionLower = new RadioButton();
            this.radioButtonArrangeSectionUpper = new RadioButton();
            this.labelArrangeSection = new Label();
            this.radioButtonArrangeSectionCenter = new RadioButton();
            this.comboBoxOffsetZ = new ComboBoxWithHeadline();
            this.panelArrangePlane = new Panel();
            this.labelArrangePlane = new Label();
            this.radioButtonArrangePlaneRight = new RadioButton();
            this.radioButtonArrangePlaneLeft = new RadioButton();
            this.radioButtonArrangePlaneCenter = new RadioButton();
            this.comboBoxOffsetY = new ComboBoxWithHeadline();
            this.comboBoxLength = new ComboBoxWithHeadline();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panelArrangeSection.SuspendLayout();
            this.panelArrangePlane.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxW2);
            this.groupBox2.Controls.Add(this.comboBoxH2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // comboBoxW2
            // 
            resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
            this.comboBoxW2.Name = "comboBoxW2";
            this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            // 
            // comboBoxH2
            // 
            resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
            this.comboBoxH2.Name = "comboBoxH2";
            this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.comboBoxW1);
            this.groupBox1.Controls.Add(this.comboBoxH1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBoxW1
            // 
            resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
            this.comboBoxW1.Name = "comboBoxW1";
            this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            // 
            // comboBoxH1
            // 
            resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
            this.comboBoxH1.Name = "comboBoxH1";
            this.comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxL1);
            this.groupBox3.Controls.Add(this.panelArrangeSection);
            this.groupBox3.Controls.Add(this.panelArrangePlane);
            this.groupBox3.Controls.Add(this.comboBoxLength);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // comboBoxL1
            // 
            resources.ApplyResources(this.comboBoxL1, "comboBoxL1");
            this.comboBoxL1.Name = "comboBoxL1";
            this.comboBoxL1.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            // 
            // panelArrangeSection
            // 
            resources.ApplyResources(this.panelArrangeSection, "panelArrangeSection");
            this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionLower);
            this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionUpper);
            this.panelArrangeSection.Controls.Add(this.labelArrangeSection);
            this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionCenter);
            this.panelArrangeSection.Controls.Add(this.comboBoxOffsetZ);
            this.panelArrangeSection.Name = "panelArrangeSection";
            // 
            // radioButtonArrangeSectionLower
            // 
            resources.ApplyResources(this.radioButtonArrangeSectionLower, "radioButtonArrangeSectionLower");
            this.radioButtonArrangeSectionLower.Name = "radioButtonArrangeSectionLower";
            this.radioButtonArrangeSectionLower.UseVisualStyleBackColor = true;
            this.radioButtonArrangeSectionLower.CheckedChanged += this.RadioButtonArrange_CheckedChanged;
            // 
            // radioButtonArrangeSectionUpper
            // 
            resources.ApplyResources(this.radioButtonArrangeSectionUpper, "radioButtonArrangeSectionUpper");
            this.radioButtonArrangeSectionUpper.Name = "radioButtonArrangeSectionUpper";
            this.radioButtonArrangeSectionUpper.UseVisualStyleBackColor = true;
            this.radioButtonArrangeSectionUpper.CheckedChanged += this.RadioButtonArrange_CheckedChanged;
            // 
            // labelArrangeSection
            // 
            resources.ApplyResources(this.labelArrangeSection, "labelArrangeSection");
            this.labelArrangeSection.Name = "labelArrangeSection";
            // 
            // radioButtonArrangeSectionCenter
            // 
            resources.ApplyResources(this.radioButtonArrangeSectionCenter, "radioButtonArrangeSectionCenter");
            this.radioButtonArrangeSectionCenter.Checked = true;
            this.radioButtonArrangeSectionCenter.Name = "radioButtonArrangeSectionCenter";
            this.radioButtonArrangeSectionCenter.TabStop = true;
            this.radioButtonArrangeSectionCenter.UseVisualStyleBackColor = true;
            this.radioButtonArrangeSectionCenter.CheckedChanged += this.RadioButtonArrange_CheckedChanged;
            // 
            // comboBoxOffsetZ
            // 
            resources.ApplyResources(this.comboBoxOffsetZ, "comboBoxOffsetZ");
            this.comboBoxOffsetZ.Name = "comboBoxOffsetZ";
            this.comboBoxOffsetZ.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            // 
            // panelArrangePlane
            // 
            resources.ApplyResources(this.panelArrangePlane, "panelArrangePlane");
            this.panelArrangePlane.Controls.Add(this.labelArrangePlane);
            this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneRight);
            this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneLeft);
            this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneCenter);
            this.panelArrangePlane.Controls.Add(this.comboBoxOffsetY);
            this.panelArrangePlane.Name = "panelArrangePlane";
            // 
            // labelArrangePlane
            // 
            resources.ApplyResources(this.labelArrangePlane, "labelArrangePlane");
            this.labelArrangePlane.Name = "labelArrangePlane";
            // 
            // radioButtonArrangePlaneRight
            // 
            resources.ApplyResources(this.radioButtonArrangePlaneRight, "radioButtonArrangePlaneRight");
            this.radioButtonArrangePlaneRight.Name = "radioButtonArrangePlaneRight";
            this.radioButtonArrangePlaneRight.UseVisualStyleBackColor = true;
            this.radioButtonArrangePlaneRight.CheckedChanged += this.RadioButtonArrange_CheckedChanged;
            // 
            // radioButtonArrangePlaneLeft
            // 
            resources.ApplyResources(this.radioButtonArrangePlaneLeft, "radioButtonArrangePlaneLeft");
            this.radioButtonArrangePlaneLeft.Name = "radioButtonArrangePlaneLeft";
            this.radioButtonArrangePlaneLeft.UseVisualStyleBackColor = true;
            this.radioButtonArrangePlaneLeft.CheckedChanged += this.RadioButtonArrange_CheckedChanged;
            // 
            // radioButtonArrangePlaneCenter
            // 
            resources.ApplyResources(this.radioButtonArrangePlaneCenter, "radioButtonArrangePlaneCenter");
            this.radioButtonArrangePlaneCenter.Checked = true;
            this.radioButtonArrangePlaneCenter.Name = "radioButtonArrangePlaneCenter";
            this.radioButtonArrangePlaneCenter.TabStop = true;
            this.radioButtonArrangePlaneCenter.UseVisualStyleBackColor = true;
            this.radioButtonArrangePlaneCenter.CheckedChanged += this.RadioButtonArrange_CheckedChanged;
            // 
            // comboBoxOffsetY
            // 
            resources.ApplyResources(this.comboBoxOffsetY, "comboBoxOffsetY");
            this.comboBoxOffsetY.Name = "comboBoxOffsetY";
            this.comboBoxOffsetY.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            // 
            // comboBoxLength
            // 
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            this.comboBoxLength.TextChanged += this.ComboBoxLength_TextChanged;
            // 
            // DuctCtrlCardboardRectHopper
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox3);
            this.Name = "DuctCtrlCardboardRectHopper";
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.panelArrangeSection.ResumeLayout(false);
            this.panelArrangeSection.PerformLayout();
            this.panelArrangePlane.ResumeLayout(false);
            this.panelArrangePlane.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        //-------------------------------------------------------方 法:OnInitializeCtrl---------
        //	説 明:コントロールが作成された直後に呼ばれます。
        //	入 力:
        //	返 値:
        //-------------------------------------------------------------------------------------
        public override void OnInitializeCtrl()
        {
            // Every setup step runs inside a catch-all, so a failing list or image lookup leaves
            // the control with whatever was set before the failure instead of aborting creation.
            try
            {
                // When an existing part is edited, alignment cannot be changed, so both alignment
                // panels are disabled before anything else.
                if (this.Arg.IsEdit)
                {
                    this.panelArrangePlane.Enabled = false;
                    this.panelArrangeSection.Enabled = false;
                }

                // The width and height boxes share the Cardboard.Width and Cardboard.Height lists;
                // the numeric third argument differs per box (300 and 250 for the first pair, 250
                // and 200 for the second), while Length and L1 get no such argument.
                SetComboBoxItem(this.comboBoxW1, "Cardboard.Width", 300d);
                SetComboBoxItem(this.comboBoxH1, "Cardboard.Height", 250d);
                SetComboBoxItem(this.comboBoxW2, "Cardboard.Width", 250d);
                SetComboBoxItem(this.comboBoxH2, "Cardboard.Height", 200d);
                SetComboBoxItem(this.comboBoxLength, "CardboardRectHopper.Length");
                // L1 is filled after Length, so if filling Length raises TextChanged, the L1 value
                // written by ComboBoxLength_TextChanged is followed by L1's own setup.
                SetComboBoxItem(this.comboBoxL1, "CardboardRectHopper.LengthL1");
                SetComboBoxItem(this.comboBoxOffsetY, "Duct.Offset", 0d);
                SetComboBoxItem(this.comboBoxOffsetZ, "Duct.Offset", 0d);
                // Image keys are built as Cmd.Parts. plus the control Name plus a dot and the
                // button name, e.g. Cmd.Parts.DuctCtrlCardboardRectHopper.ArrangePlaneLeft with
                // the Name set in InitializeComponent.
                string prmPrefix = "Cmd.Parts." + this.Name + ".";
                string prmName;
                prmName = "ArrangePlaneCenter"; this.radioButtonArrangePlaneCenter.Image = ValleLia.Application.SmallImages[prmPrefix + prmName];
                prmName = "ArrangePlaneLeft"; this.radioButtonArrangePlaneLeft.Image = ValleLia.Application.SmallImages[prmPrefix + prmName];
                prmName = "ArrangePlaneRight"; this.radioButtonArrangePlaneRight.Image = ValleLia.Application.SmallImages[prmPrefix + prmName];
                prmName = "ArrangeSectionCenter"; this.radioButtonArrangeSectionCenter.Image = ValleLia.Application.SmallImages[prmPrefix + prmName];
                prmName = "ArrangeSectionUpper"; this.radioButtonArrangeSectionUpper.Image = ValleLia.Application.SmallImages[prmPrefix + prmName];
                prmName = "ArrangeSectionLower"; this.radioButtonArrangeSectionLower.Image = ValleLia.Application.SmallImages[prmPrefix + prmName];

            }
            catch (Exception)
            {
            }
            GC.KeepAlive(this);
        }

        //-------------------------------------------------------方 法:GetSpotPartsParameters---
        //	説 明:
        //	入 力:
        //	返 値:
        //-------------------------------------------------------------------------------------
        public override SettingsProvider GetSpotPartsParameters()
        {
            // Builds a fresh settings set: the sizes are stored as the raw combo text, alignment
            // as fixed strings and offsets as doubles.
            SettingsProvider hash = new SettingsProvider();
            string prmName;

            prmName = "Duct_W1"; hash.set_String(prmName, this.comboBoxW1.Text);
            prmName = "Duct_H1"; hash.set_String(prmName, this.comboBoxH1.Text);
            prmName = "Duct_W2"; hash.set_String(prmName, this.comboBoxW2.Text);
            prmName = "Duct_H2"; hash.set_String(prmName, this.comboBoxH2.Text);
            prmName = "Length"; hash.set_String(prmName, this.comboBoxLength.Text);
            prmName = "StraightLength"; hash.set_String(prmName, this.comboBoxL1.Text);

            // In connect mode the plane alignment and its Y offset are not written at all, so
            // SetSpotPartsParameters, reading them back, falls back to center and the box's
            // current Y offset.
            if (!IsConnectMode())
            {
                // Left and right map to the left-end and right-end strings; anything else,
                // including no button checked, is written as center.
                if (radioButtonArrangePlaneLeft.Checked)
                {
                    hash.set_String("揃え(平面)(Ctrl)", "左端");
                }
                else if (radioButtonArrangePlaneRight.Checked)
                {
                    hash.set_String("揃え(平面)(Ctrl)", "右端");
                }
                else
                {
                    hash.set_String("揃え(平面)(Ctrl)", "中心");
                }
                // The Y offset is kept only for left or right alignment; center writes 0 whatever
                // the box shows, e.g. center with 50 typed writes 0.
                if (!radioButtonArrangePlaneLeft.Checked && !radioButtonArrangePlaneRight.Checked)
                {
                    hash.set_Double("ズレ幅(平面)(Ctrl)", 0);
                }
                else
                {
                    prmName = "ズレ幅(平面)(Ctrl)"; hash.set_Double(prmName, this.comboBoxOffsetY.ValueDouble);
                }
            }


            // Height alignment is written even in connect mode, as the lower-end, top-end or
            // center string that SetSpotPartsParameters reads back.
            if (radioButtonArrangeSectionLower.Checked)
            {
                hash.set_String("揃え(高さ)(Ctrl)", "下端");
            }
            else if (radioButtonArrangeSectionUpper.Checked)
            {
                hash.set_String("揃え(高さ)(Ctrl)", "天端");
            }
            else
            {
                hash.set_String("揃え(高さ)(Ctrl)", "中心");
            }
            // As with the plane offset, the Z offset is forced to 0 unless lower or upper is
            // checked.
            if (!radioButtonArrangeSectionLower.Checked && !radioButtonArrangeSectionUpper.Checked)
            {
                hash.set_Double("ズレ幅(高さ)(Ctrl)", 0);
            }
            else
            {
                prmName = "ズレ幅(高さ)(Ctrl)"; hash.set_Double(prmName, this.comboBoxOffsetZ.ValueDouble);
            }
            GC.KeepAlive(this);
            return hash;
        }


        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            // Both alignment strings start null, so an absent key leaves them null and they
            // resolve to center below.
            string alignAxisPlane = null;
            string alignAxisSection = null;
            string prmName;
            SpotPartsControl.ButtonArrangeSection bas;
            SpotPartsControl.ButtonArrangePlane bap;

            // Each size uses the box's current value as its default, so absent keys leave the box
            // unchanged; Length is set before StraightLength so the stored value replaces the L1
            // derived by ComboBoxLength_TextChanged.
            prmName = "Duct_W1"; this.comboBoxW1.ValueDouble = @params.GetDouble(prmName, this.comboBoxW1.ValueDouble);
            prmName = "Duct_H1"; this.comboBoxH1.ValueDouble = @params.GetDouble(prmName, this.comboBoxH1.ValueDouble);
            prmName = "Duct_W2"; this.comboBoxW2.ValueDouble = @params.GetDouble(prmName, this.comboBoxW2.ValueDouble);
            prmName = "Duct_H2"; this.comboBoxH2.ValueDouble = @params.GetDouble(prmName, this.comboBoxH2.ValueDouble);
            prmName = "Length"; this.comboBoxLength.ValueDouble = @params.GetDouble(prmName, this.comboBoxLength.ValueDouble);
            prmName = "StraightLength"; this.comboBoxL1.ValueDouble = @params.GetDouble(prmName, this.comboBoxL1.ValueDouble);
            
            // Alignment and offsets are applied only to new parts; in edit mode the buttons stay
            // at center, as UpdateEnabled enforces.
            if (!this.Arg.IsEdit)
            {
                alignAxisPlane = @params.GetString("揃え(平面)(Ctrl)", alignAxisPlane);
                // Any string other than the left-end or right-end text, null included, selects
                // center.
                if (alignAxisPlane == "左端")
                {
                    bap = ButtonArrangePlane.Left;
                }
                else
                {
                    bap = (alignAxisPlane == "右端") ? ButtonArrangePlane.Right : ButtonArrangePlane.Center;
                }
                // Checking a different button raises CheckedChanged, so UpdateEnabled already runs
                // here, before the offsets are loaded.
                this.SetRadioButtonArrangePlane(bap);
                alignAxisSection = @params.GetString("揃え(高さ)(Ctrl)", alignAxisSection);
                // The lower-end text selects lower, the top-end text selects upper, and anything
                // else selects center.
                if (alignAxisSection == "下端")
                {
                    bas = ButtonArrangeSection.Lower;
                }
                else
                {
                    bas = (alignAxisSection == "天端") ? ButtonArrangeSection.Upper : ButtonArrangeSection.Center;
                }
                this.SetRadioButtonArrangeSection(bas);
                // Offsets are loaded after the radio buttons, so a stored offset is kept in its
                // box even when the matching alignment is center; GetSpotPartsParameters still
                // writes 0 for it in that case.
                prmName = "ズレ幅(平面)(Ctrl)"; this.comboBoxOffsetY.ValueDouble = @params.GetDouble(prmName, this.comboBoxOffsetY.ValueDouble);
                prmName = "ズレ幅(高さ)(Ctrl)"; this.comboBoxOffsetZ.ValueDouble = @params.GetDouble(prmName, this.comboBoxOffsetZ.ValueDouble);
            }

            // Final refresh of offset enablement, edit-mode locking and ImageChanged, which runs
            // even when no button changed.
            this.UpdateEnabled();
        }

        //-------------------------------------------------------方 法:GetPartsItem-------
        //	説 明:部材を返します。
        //	入 力:
        //	返 値:部材
        //-------------------------------------------------------------------------------------
        public override PartsItem GetPartsItem()
        {
            // Only the four cross-section sizes, in the order W1, H1, W2, H2, are passed to the
            // base GetPartsItem; lengths and alignment take no part in choosing the item.
            List<double> list = new List<double>();
            
            list.Add(this.comboBoxW1.ValueDouble);
            list.Add(this.comboBoxH1.ValueDouble);
            list.Add(this.comboBoxW2.ValueDouble);
            list.Add(this.comboBoxH2.ValueDouble);

            PartsItem partsItem = GetPartsItem(list.ToArray());
            GC.KeepAlive(this);
            return partsItem;
        }

        //-------------------------------------------------------方 法:AcquireParameters--
        //	説 明:
        //	入 力:
        //	返 値:
        //-------------------------------------------------------------------------------------
        public override void AcquireParameters(string prmKey)
        {
            string prmName;
            // Application Parameters use short keys under prmKey (ArrangePlane, OffY, W1, L1 and
            // so on), unlike the Duct_ names used with the SettingsProvider; alignment is restored
            // only for new parts.
            if (!this.Arg.IsEdit)
            {
                // Stored enums default to center when absent, while offsets and sizes default to
                // the box's current value.
                prmName = "ArrangePlane"; this.SetRadioButtonArrangePlane(ValleLia.Application.Parameters.GetEnum<SpotPartsControl.ButtonArrangePlane>(prmKey + prmName, SpotPartsControl.ButtonArrangePlane.Center));
                prmName = "ArrangeSection"; this.SetRadioButtonArrangeSection(ValleLia.Application.Parameters.GetEnum<SpotPartsControl.ButtonArrangeSection>(prmKey + prmName, SpotPartsControl.ButtonArrangeSection.Center));
                prmName = "OffY"; this.comboBoxOffsetY.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + prmName, this.comboBoxOffsetY.ValueDouble);
                prmName = "OffZ"; this.comboBoxOffsetZ.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + prmName, this.comboBoxOffsetZ.ValueDouble);
            }

            prmName = "W1"; this.comboBoxW1.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + prmName, this.comboBoxW1.ValueDouble);
            prmName = "H1"; this.comboBoxH1.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + prmName, this.comboBoxH1.ValueDouble);
            prmName = "W2"; this.comboBoxW2.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + prmName, this.comboBoxW2.ValueDouble);
            prmName = "H2"; this.comboBoxH2.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + prmName, this.comboBoxH2.ValueDouble);

            // Length is read before L1, so the stored L1 replaces the value the Length change
            // handler writes.
            prmName = "Length"; this.comboBoxLength.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + prmName, this.comboBoxLength.ValueDouble);
            prmName = "L1"; this.comboBoxL1.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + prmName, this.comboBoxL1.ValueDouble);

            // Refreshes offset enablement and the preview image once all values are in place.
            this.UpdateEnabled();
        }

        //-------------------------------------------------------方 法:UpdateParameters---
        //	説 明:
        //	入 力:
        //	返 値:
        //-------------------------------------------------------------------------------------
        public override void UpdateParameters(string prmKey)
        {
            string prmName;
            // Mirrors AcquireParameters: alignment and offsets are saved only for new parts, so
            // editing a part never overwrites the stored alignment settings.
            if (!this.Arg.IsEdit)
            {
                ButtonArrangePlane bap;
                // Converts the button state to the enum with the same precedence used elsewhere:
                // left first, then right, else center.
                if (this.radioButtonArrangePlaneLeft.Checked)
                {
                    bap = ButtonArrangePlane.Left;
                }
                else
                {
                    bap = this.radioButtonArrangePlaneRight.Checked ? ButtonArrangePlane.Right : ButtonArrangePlane.Center;
                }
                prmName = "ArrangePlane"; ValleLia.Application.Parameters.SetValue(prmKey + prmName, bap);
                ButtonArrangeSection bas;
                if (this.radioButtonArrangeSectionLower.Checked)
                {
                    bas = ButtonArrangeSection.Lower;
                }
                else
                {
                    bas = this.radioButtonArrangeSectionUpper.Checked ? ButtonArrangeSection.Upper : ButtonArrangeSection.Center;
                }
                prmName = "ArrangeSection"; ValleLia.Application.Parameters.SetValue(prmKey + prmName, bas);
                // Offsets are saved as shown in the box even for center alignment, unlike
                // GetSpotPartsParameters, which writes 0 in that case.
                prmName = "OffY"; ValleLia.Application.Parameters.set_Double(prmKey + prmName, this.comboBoxOffsetY.ValueDouble);
                prmName = "OffZ"; ValleLia.Application.Parameters.set_Double(prmKey + prmName, this.comboBoxOffsetZ.ValueDouble);
            }

            // Sizes and lengths are saved in every mode, under prmKey plus W1, H1, W2, H2, Length
            // and L1.
            prmName = "W1"; ValleLia.Application.Parameters.set_Double(prmKey + prmName, this.comboBoxW1.ValueDouble);
            prmName = "H1"; ValleLia.Application.Parameters.set_Double(prmKey + prmName, this.comboBoxH1.ValueDouble);
            prmName = "W2"; ValleLia.Application.Parameters.set_Double(prmKey + prmName, this.comboBoxW2.ValueDouble);
            prmName = "H2"; ValleLia.Application.Parameters.set_Double(prmKey + prmName, this.comboBoxH2.ValueDouble);

            prmName = "Length"; ValleLia.Application.Parameters.set_Double(prmKey + prmName, this.comboBoxLength.ValueDouble);
            prmName = "L1"; ValleLia.Application.Parameters.set_Double(prmKey + prmName, this.comboBoxL1.ValueDouble);
            GC.KeepAlive(this);
        }

        //-------------------------------------------------------方 法:IsValid------------
        //	説 明:入力値が妥当か調べます。
        //	入 力:
        //	返 値:エラー情報
        //--------------------------------------------------------------------------------
        public override StringCollection IsValid()
        {
            // Collects the caption of each invalid field; an empty collection means all input
            // passed.
            StringCollection strings = new StringCollection();

            // A size fails when its text is empty or its value is zero or negative.
            if (string.IsNullOrEmpty(this.comboBoxW1.Text) || this.comboBoxW1.ValueDouble <= 0)
            {
                strings.Add("W1(幅)");
            }
            if (string.IsNullOrEmpty(this.comboBoxH1.Text) || this.comboBoxH1.ValueDouble <= 0)
            {
                strings.Add("H1(厚み)");
            }
            if (string.IsNullOrEmpty(this.comboBoxW2.Text) || this.comboBoxW2.ValueDouble <= 0)
            {
                strings.Add("W2(幅)");
            }
            if (string.IsNullOrEmpty(this.comboBoxH2.Text) || this.comboBoxH2.ValueDouble <= 0)
            {
                strings.Add("H2(厚み)");
            }

            if (string.IsNullOrEmpty(this.comboBoxLength.Text) || this.comboBoxLength.ValueDouble <= 0)
            {
                strings.Add("L(長さ)");
            }
            // L1 may be zero but not negative or empty.
            if(string.IsNullOrEmpty(this.comboBoxL1.Text) || this.comboBoxL1.ValueDouble < 0)
            {
                strings.Add("L1(端部長さ)");
            }
            // The length relation is checked only when both lengths passed on their own, and a
            // failure flags both fields: L=600 with L1=300 gives 600 >= 600 and fails, while
            // L1=290 passes.
            if (!strings.Contains("L(長さ)") && !strings.Contains("L1(端部長さ)"))
            {
                if((this.comboBoxL1.ValueDouble * 2)  >= this.comboBoxLength.ValueDouble)
                {
                    strings.Add("L(長さ)");
                    strings.Add("L1(端部長さ)");
                }
            }
            // An offset is required only when its box is enabled and a non-center alignment is
            // chosen; any non-empty text passes this check.
            if (this.comboBoxOffsetY.Enabled && (this.radioButtonArrangePlaneLeft.Checked || this.radioButtonArrangePlaneRight.Checked) && string.IsNullOrEmpty(this.comboBoxOffsetY.Text))
            {
                strings.Add("Y(振り幅)");
            }
            if (this.comboBoxOffsetZ.Enabled && (this.radioButtonArrangeSectionLower.Checked || this.radioButtonArrangeSectionUpper.Checked) && string.IsNullOrEmpty(this.comboBoxOffsetZ.Text))
            {
                strings.Add("Z(高さ)");
            }
            GC.KeepAlive(this);
            return strings;
        }

        //-------------------------------------------------------方 法:GetImagePath-------
        //	説 明:イメージパスを取得します。
        //	入 力:
        //	返 値:イメージパス
        //-------------------------------------------------------------------------------------
        public override string GetImagePath()
        {
            // Appends a suffix to the base image key from the plane choice (R, L, else C) and the
            // section choice (U, L, else C), giving nine keys; e.g. plane left with section lower
            // gives the base key plus .Arrange.PLSL, and no button checked counts as center.
            bool check = true;
            string key = base.GetImagePath();
            if (this.radioButtonArrangePlaneRight.Checked == check)
            {
                if (this.radioButtonArrangeSectionUpper.Checked == check)
                {
                    key = key + ".Arrange.PRSU";
                }
                else if (this.radioButtonArrangeSectionLower.Checked == check)
                {
                    key = key + ".Arrange.PRSL";
                }
                else
                {
                    key = key + ".Arrange.PRSC";
                }
            }
            else if (this.radioButtonArrangePlaneLeft.Checked == check)
            {
                if (this.radioButtonArrangeSectionUpper.Checked == check)
                {
                    key = key + ".Arrange.PLSU";
                }
                else if (this.radioButtonArrangeSectionLower.Checked == check)
                {
                    key = key + ".Arrange.PLSL";
                }
                else
                {
                    key = key + ".Arrange.PLSC";
                }
            }
            else
            {
                if (this.radioButtonArrangeSectionUpper.Checked == check)
                {
                    key = key + ".Arrange.PCSU";
                }
                else if (this.radioButtonArrangeSectionLower.Checked == check)
                {
                    key = key + ".Arrange.PCSL";
                }
                else
                {
                    key = key + ".Arrange.PCSC";
                }
            }
            GC.KeepAlive(this);
            return key;
        }
        #region IMoveFocusByEnterKey メンバ

        //-------------------------------------------------------方 法:MoveFocusByEnterKey-----
        //	説 明:エンターキー押下時のフォーカス移動グループ設定
        //	入 力:list	フォーカス移動グループ
        //	返 値:なし
        //-------------------------------------------------------------------------------------
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // All eight combo boxes join focus group 0 in this order: sizes, then lengths, then
            // the Y and Z offsets; offset boxes are registered even while disabled.
            list.Add(this.comboBoxW1, 0);
            list.Add(this.comboBoxH1, 0);
            list.Add(this.comboBoxW2, 0);
            list.Add(this.comboBoxH2, 0);
            list.Add(this.comboBoxLength, 0);
            list.Add(this.comboBoxL1, 0);
            list.Add(this.comboBoxOffsetY, 0);
            list.Add(this.comboBoxOffsetZ, 0);
            GC.KeepAlive(this);
        }

        #endregion

        //---------------------------------------------------------メソッド:UpdateEnabled------
        //	説　明:コンポーネントの使用可否状態を更新します。
        //	入　力:なし
        //	返　値:なし
        //-------------------------------------------------------------------------------------
        private void UpdateEnabled()
        {
            // Each offset box is enabled exactly when its center button is not checked.
            bool enabled = !this.radioButtonArrangePlaneCenter.Checked;
            this.comboBoxOffsetY.Enabled = enabled;
            enabled = !this.radioButtonArrangeSectionCenter.Checked;
            this.comboBoxOffsetZ.Enabled = enabled;
            // In edit mode the buttons are forced to center and the offsets cleared; checking a
            // center button raises CheckedChanged and re-enters this method, and the nesting stops
            // once both center buttons are already checked and the assignments change nothing.
            if (this.Arg.IsEdit)
            {
                this.radioButtonArrangePlaneCenter.Checked = true;
                this.radioButtonArrangeSectionCenter.Checked = true;
                this.comboBoxOffsetY.Text = "";
                this.comboBoxOffsetZ.Text = "";
                this.panelArrangePlane.Enabled = false;
                this.panelArrangeSection.Enabled = false;
            }
            // Raised on every call, so any ImageChanged listener sees each alignment change and
            // can ask GetImagePath for the new key.
            raise_ImageChanged(this, null);
        }

        //--------------------------------------------------------メソッド:SetRadioButtonArrangePlane----
        //	説　明:揃え(平面)のラジオボタンの設定を行います。
        //	入　力:selectButton 選択ボタン
        //	返　値:なし
        //-------------------------------------------------------------------------------------
        private void SetRadioButtonArrangePlane(ButtonArrangePlane selectButton)
        {
            // Left and Right check their own buttons and any other value falls to center; checking
            // one button clears the others in its panel and raises CheckedChanged.
            if (selectButton == ButtonArrangePlane.Left)
            {
                this.radioButtonArrangePlaneLeft.Checked = true;
            }
            else if (selectButton == ButtonArrangePlane.Right)
            {
                this.radioButtonArrangePlaneRight.Checked = true;
            }
            else
            {
                this.radioButtonArrangePlaneCenter.Checked = true;
            }
            GC.KeepAlive(this);
        }
        //--------------------------------------------------------メソッド:SetRadioButtonArrangeSection----
        //	説　明:揃え(高さ)のラジオボタンの設定を行います。
        //	入　力:selectButton 選択ボタン
        //	返　値:なし
        //-------------------------------------------------------------------------------------
        private void SetRadioButtonArrangeSection(ButtonArrangeSection selectButton)
        {
            // Same mapping for the height buttons: Lower, Upper, otherwise center.
            if (selectButton == ButtonArrangeSection.Lower)
            {
                this.radioButtonArrangeSectionLower.Checked = true;
            }
            else if (selectButton == ButtonArrangeSection.Upper)
            {
                this.radioButtonArrangeSectionUpper.Checked = true;
            }
            else
            {
                this.radioButtonArrangeSectionCenter.Checked = true;
            }
            GC.KeepAlive(this);
        }

        #region イベントメソッド

        //-------------------------------------------------------------------------------------
        private void RadioButtonArrange_CheckedChanged(object sender, EventArgs e)
        {
            // Any check change of the six alignment buttons refreshes enablement and the preview;
            // switching buttons raises this twice, once for the cleared and once for the newly
            // checked button.
            this.UpdateEnabled();
        }
        //-------------------------------------------------------------------------------------
        private void ComboBoxLength_TextChanged(object sender, EventArgs e)
        {
            // Proposes L1 as a third of the new length, rounded down by Calc.RoundDown with digit
            // argument -1; e.g. length 1000 passes 333.33…, and any earlier L1 is replaced on
            // every length edit.
            double valueLen = this.comboBoxLength.ValueDouble;
            this.comboBoxL1.ValueDouble = ValleLia.Math.Calc.RoundDown(valueLen / 3d, -1);
            GC.KeepAlive(this);
        }

        #endregion
    }
}
