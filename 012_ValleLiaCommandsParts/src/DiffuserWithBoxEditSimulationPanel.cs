/*
 * Shows and edits two simulation settings, air volume and aperture ratio, for one or more
 * diffusers with boxes as a WinForms user control. InitializePanel fills the boxes with the values
 * that every given item shares, and ticks the air volume check box if any item has a positive air
 * volume. IsValid checks the entered text, and GetSpotPartsParameters packs the current values
 * into a SettingsProvider. The check box decides whether the air volume box is enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// DiffuserWithBoxSimulationPanel の概要の説明です。
    /// </summary>
    public class DiffuserWithBoxEditSimulationPanel : System.Windows.Forms.UserControl, IMoveFocusByEnterKey, IDiffuserWithBoxEditPanel
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private ValleLia.Forms.Controls.ValueBox valueBoxApertureRatio;
        private ValleLia.Forms.Controls.ValueBox valueBoxAirVolume;
        private System.Windows.Forms.CheckBox checkBoxAirVolume;
        private System.Windows.Forms.Label label;
        private System.Windows.Forms.Label labelSurfaceArea;
        private System.ComponentModel.Container components = null;

        public DiffuserWithBoxEditSimulationPanel()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            DpiHelper.SetupDefaultFont(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer で生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiffuserWithBoxEditSimulationPanel));
            groupBox1 = new System.Windows.Forms.GroupBox();
            labelSurfaceArea = new System.Windows.Forms.Label();
            label = new System.Windows.Forms.Label();
            checkBoxAirVolume = new System.Windows.Forms.CheckBox();
            valueBoxApertureRatio = new ValleLia.Forms.Controls.ValueBox();
            valueBoxAirVolume = new ValleLia.Forms.Controls.ValueBox();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(labelSurfaceArea);
            groupBox1.Controls.Add(label);
            groupBox1.Controls.Add(checkBoxAirVolume);
            groupBox1.Controls.Add(valueBoxApertureRatio);
            groupBox1.Controls.Add(valueBoxAirVolume);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // labelSurfaceArea
            // 
            resources.ApplyResources(labelSurfaceArea, "labelSurfaceArea");
            labelSurfaceArea.Name = "labelSurfaceArea";
            // 
            // label
            // 
            resources.ApplyResources(label, "label");
            label.Name = "label";
            // 
            // checkBoxAirVolume
            // 
            resources.ApplyResources(checkBoxAirVolume, "checkBoxAirVolume");
            checkBoxAirVolume.Name = "checkBoxAirVolume";            
            checkBoxAirVolume.UseVisualStyleBackColor = true;
            checkBoxAirVolume.CheckedChanged += new System.EventHandler(this.CheckBoxAirVolume_CheckedChanged);
            // 
            // valueBoxApertureRatio
            // 
            resources.ApplyResources(valueBoxApertureRatio, "valueBoxApertureRatio");
            valueBoxApertureRatio.Name = "valueBoxApertureRatio";
            valueBoxApertureRatio.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            // 
            // valueBoxAirVolume
            // 
            resources.ApplyResources(valueBoxAirVolume, "valueBoxAirVolume");
            valueBoxAirVolume.Name = "valueBoxAirVolume";
            valueBoxAirVolume.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(groupBox1);
            this.Name = "DiffuserWithBoxEditSimulationPanel";
            groupBox1.ResumeLayout(false);
            ResumeLayout(false);

        }
        #endregion

        #region インターフェース　IDiffuserWithBoxEditPanel メンバ
        public string SurfaceArea
        {
            get { return labelSurfaceArea.Text; }
            set { labelSurfaceArea.Text = value; }
        }

        public string ApertureRatio
        {
            get { return valueBoxApertureRatio.Text; }
            set { valueBoxApertureRatio.Text = value; }
        }

        /// <summary>
        /// Always returns true and leaves errorMessage unchanged. With an empty list both boxes
        /// receive null, and the check box stays cleared.
        /// </summary>
        public virtual bool InitializePanel(ValleLia.Databases.Database database, List<DiffuserWithBoxEditItem> diffuserItems, string previousKey, ref string errorMessage)
        {
            bool firstItem = true;
            string initAirVolume = null, initApertureRatio = null;
            checkBoxAirVolume.Checked = false;

            foreach (DiffuserWithBoxEditItem item in diffuserItems)
            {
                // Runs before AirVolume and the aperture ratio property are read for this item.
                item.Diffuser.GetSpotPartsParameters();
                if (item.Diffuser.AirVolume > 0) // 風量は不要なので0だったら0
                {
                    checkBoxAirVolume.Checked = true;
                }

                // 共通化
                if (firstItem)
                {
                    initAirVolume = item.Diffuser.AirVolume.ToString();
                    initApertureRatio = item.Diffuser.GetPropertyValue("開口比", "");

                    firstItem = false;
                }
                else
                {
                    // After a mismatch the shared value becomes "" and stays "". For example, air
                    // volumes 100, 100 and 200 give "100", then "100", then "".
                    if (initAirVolume != item.Diffuser.AirVolume.ToString())
                    {
                        initAirVolume = "";
                    }
                    if (initApertureRatio != item.Diffuser.GetPropertyValue("開口比", ""))
                    {
                        initApertureRatio = "";
                    }
                }
            }

            valueBoxAirVolume.Value = initAirVolume;
            valueBoxApertureRatio.Value = initApertureRatio;

            // Needed because setting Checked above may not raise CheckedChanged when the state is
            // unchanged.
            SetSimulationEnabled();

            return true;
        }

        /// <summary>
        /// The diffuserItem argument is not used. Every item gets the same values from this panel.
        /// </summary>
        public virtual SettingsProvider GetSpotPartsParameters(DiffuserWithBoxEditItem diffuserItem)
        {
            SettingsProvider spotPartsParams = new SettingsProvider();

            if (checkBoxAirVolume.Checked)
            {
                string key = "風量";
                spotPartsParams.set_String(key, valueBoxAirVolume.Value);
            }
            else
            {
                // When the check box is cleared, the air volume is written as "0" rather than the
                // box text.
                spotPartsParams.set_String("風量", "0");
            }
            spotPartsParams.set_String("開口比", valueBoxApertureRatio.Value);

            return spotPartsParams;
        }

        /// <summary>
        /// The local flag is set when a field fails the check. Each failing field adds its caption
        /// to invalidMessages, and the method returns the flag's negation. The air volume box is
        /// only checked while its check box is ticked.
        /// </summary>
        public virtual bool IsValid(ref string[] invalidMessages)
        {
            bool isValid = false;
            List<string> messages = new List<string>();

            if (checkBoxAirVolume.Checked && !IsValidSimulationDiffuser(valueBoxAirVolume.Value))
            {
                isValid = true;
                messages.Add(checkBoxAirVolume.Text);
            }
            if (!IsValidSimulationDiffuser(valueBoxApertureRatio.Value))
            {
                isValid = true;
                messages.Add(valueBoxApertureRatio.Title);
            }
            if (isValid)
            {
                invalidMessages = messages.ToArray();
            }

            return isValid ? false : true;
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(valueBoxAirVolume, 0);
            list.Add(valueBoxApertureRatio, 0);
        }

        #endregion
                
        /// <summary>
        /// Used for both air volume and aperture ratio. An empty value counts as valid, so mixed
        /// values left blank by InitializePanel pass.
        /// </summary>
        private bool IsValidSimulationDiffuser(string value)
        {
            if (value == "")
            {
                return true;
            }
            
            const double airVolumeMin = 0.0;

            double d = StringConvert.ToDouble(value);
            if (d < airVolumeMin)
            {
                return false;
            }

            // Requires the text to match the parsed number's own ToString form. So if "1.50"
            // parses to 1.5, the check compares "1.5" with "1.50" and rejects it.
            if (d.ToString() != value)
            {
                return false;
            }

            return true;
        }

        private void SetSimulationEnabled()
        {
            // The air volume box is only editable while the check box is ticked.
            valueBoxAirVolume.Enabled = checkBoxAirVolume.Checked;
        }

        #region 使用イベントハンドラ
        private void CheckBoxAirVolume_CheckedChanged(object sender, EventArgs e)
        {
            SetSimulationEnabled();
        }

        private void CheckBoxSurfaceArea_CheckedChanged(object sender, EventArgs e)
        {
            SetSimulationEnabled();
        }

        private void CheckBoxApertureRatio_CheckedChanged(object sender, EventArgs e)
        {
            SetSimulationEnabled();
        }
        #endregion
    }
}
