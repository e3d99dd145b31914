/*
 * Lets the user pick one of three facility display levels (Normal, Simple, MoreSimple) with three
 * toggle buttons, and choose between two view scopes with a pair of radio buttons. Each change is
 * mirrored onto a linked ElBeamDispTypePanel when one has been attached. InitContextPanel copies
 * that panel's state before storing it, so the copying does not echo back. AcquireParameters and
 * UpdateParameters load and save the display level through Application.Parameters under one key,
 * while the view-only choice is reset to true on each load and is never saved.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// ElBeamDispTypeContextPanel の概要の説明です。
	/// </summary>
	public class ElBeamDispTypeContextPanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
        private ValleLia.Forms.Controls.FlatButton buttonDisplayNormal;
        private ValleLia.Forms.Controls.FlatButton buttonDisplayMoreSimple;
        private ValleLia.Forms.Controls.FlatButton buttonDisplaySimple;

        private System.Windows.Forms.RadioButton radioButtonOnly;
        private System.Windows.Forms.RadioButton radioButtonAll;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		///  デザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components;

        /// <summary>
        /// Linked panel that receives each change made here; it stays null until InitContextPanel
        /// runs, and every handler checks for null, so the panel also works unlinked.
        /// </summary>
        private ElBeamDispTypePanel contextRibbon;

        public ElBeamDispTypeContextPanel()
        {
            // この呼び出しはデザイナで必要です。
            InitializeComponent();
            
            DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// 使用されているすべてのリソースをクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElBeamDispTypeContextPanel));
            this.buttonDisplayNormal = new ValleLia.Forms.Controls.FlatButton();
            this.buttonDisplayMoreSimple = new ValleLia.Forms.Controls.FlatButton();
            this.buttonDisplaySimple = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonOnly = new System.Windows.Forms.RadioButton();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonDisplayNormal
            // 
            resources.ApplyResources(this.buttonDisplayNormal, "buttonDisplayNormal");
            this.buttonDisplayNormal.ButtonImageKey = "ElBeamNormal";
            this.buttonDisplayNormal.Name = "buttonDisplayNormal";
            this.buttonDisplayNormal.ShowImage = true;
            this.buttonDisplayNormal.Click += new System.EventHandler(this.ButtonDisplayNormal_Click);
            // 
            // buttonDisplayMoreSimple
            // 
            resources.ApplyResources(this.buttonDisplayMoreSimple, "buttonDisplayMoreSimple");
            this.buttonDisplayMoreSimple.ButtonImageKey = "ElBeamMoreSimple";
            this.buttonDisplayMoreSimple.Name = "buttonDisplayMoreSimple";
            this.buttonDisplayMoreSimple.ShowImage = true;
            this.buttonDisplayMoreSimple.Click += new System.EventHandler(this.ButtonDisplayMoreSimple_Click);
            // 
            // buttonDisplaySimple
            // 
            resources.ApplyResources(this.buttonDisplaySimple, "buttonDisplaySimple");
            this.buttonDisplaySimple.ButtonImageKey = "ElBeamSimple";
            this.buttonDisplaySimple.Name = "buttonDisplaySimple";
            this.buttonDisplaySimple.ShowImage = true;
            this.buttonDisplaySimple.Click += new System.EventHandler(this.ButtonDisplaySimple_Click);
            // 
            // radioButtonOnly
            // 
            resources.ApplyResources(this.radioButtonOnly, "radioButtonOnly");
            this.radioButtonOnly.Name = "radioButtonOnly";
            this.radioButtonOnly.UseVisualStyleBackColor = true;
            this.radioButtonOnly.CheckedChanged += new System.EventHandler(this.RadioButtonOnly_CheckedChanged);
            // 
            // radioButtonAll
            // 
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.RadioButtonAll_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.radioButtonAll);
            this.groupBox2.Controls.Add(this.radioButtonOnly);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.buttonDisplayNormal);
            this.groupBox1.Controls.Add(this.buttonDisplayMoreSimple);
            this.groupBox1.Controls.Add(this.buttonDisplaySimple);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // ElBeamDispTypeContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Name = "ElBeamDispTypeContextPanel";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Maps the three buttons to one flag: MoreSimple wins over Simple if both are checked, and
        /// Normal is returned when neither is, whatever state buttonDisplayNormal itself is in.
        /// </summary>
        public FacilityEntity.DisplayLevelFlag DisplayLevel
        {
            get
            {
                if (buttonDisplayMoreSimple.Checked)
                    return FacilityEntity.DisplayLevelFlag.MoreSimple;
                else if (buttonDisplaySimple.Checked)
                    return FacilityEntity.DisplayLevelFlag.Simple;
                else
                    return FacilityEntity.DisplayLevelFlag.Normal;
            }
            // Checks exactly one button for each of the three known flags; any other value leaves
            // all three buttons as they were.
            set
            {
                if (value == FacilityEntity.DisplayLevelFlag.MoreSimple)
                {
                    buttonDisplayMoreSimple.Checked = true;
                    buttonDisplaySimple.Checked = false;
                    buttonDisplayNormal.Checked = false;
                }
                else if (value == FacilityEntity.DisplayLevelFlag.Simple)
                {
                    buttonDisplayMoreSimple.Checked = false;
                    buttonDisplaySimple.Checked = true;
                    buttonDisplayNormal.Checked = false;
                }
                else if (value == FacilityEntity.DisplayLevelFlag.Normal)
                {
                    buttonDisplayMoreSimple.Checked = false;
                    buttonDisplaySimple.Checked = false;
                    buttonDisplayNormal.Checked = true;
                }
            }
        }

        /// <summary>
        /// The getter reads only radioButtonOnly, while the setter writes both buttons so the pair
        /// stays opposite; for example, false checks radioButtonAll and clears radioButtonOnly.
        /// </summary>
        public bool IsViewOnly
        {
            get
            {
                return radioButtonOnly.Checked;
            }
            set
            {
                radioButtonOnly.Checked = value;
                radioButtonAll.Checked = !value;
            }
        }

        /// <summary>
        /// State is copied before control is stored: setting IsViewOnly fires the CheckedChanged
        /// handlers, and with contextRibbon still null they do not write the same values back into
        /// control.
        /// </summary>
        public void InitContextPanel(ElBeamDispTypePanel control)
        {
            IsViewOnly = control.IsViewOnly;
            DisplayLevel = control.DisplayLevel;
            contextRibbon = control;
        }
        #region ICommandChildPanel メンバ
        /// <summary>
        /// The view scope always starts as view-only here, regardless of earlier use; only the
        /// display level is restored, with Normal as the fallback when nothing is stored.
        /// </summary>
        public virtual void AcquireParameters()
        {
            IsViewOnly = true;

            string key = "CmdPanel.Facility.ElBeamDispTypeContextPanel.DisplayLevel";
            DisplayLevel = Application.Parameters.GetEnum<FacilityEntity.DisplayLevelFlag>(key, FacilityEntity.DisplayLevelFlag.Normal);
        }

        /// <summary>
        /// Saves under the same key that AcquireParameters reads; IsViewOnly is not written.
        /// </summary>
        public virtual void UpdateParameters()
        {
            string key = "CmdPanel.Facility.ElBeamDispTypeContextPanel.DisplayLevel";
            Application.Parameters.SetValue<FacilityEntity.DisplayLevelFlag>(key, DisplayLevel);
        }
        #endregion
        public event EventHandler radioButton_CheckedChanged;

        /// <summary>
        /// Each display button sets the local state first, which makes the three buttons mutually
        /// exclusive, then pushes the resulting level to the linked panel if there is one.
        /// </summary>
        public void ButtonDisplayNormal_Click(object sender, System.EventArgs e)
        {
            DisplayLevel = FacilityEntity.DisplayLevelFlag.Normal;
            if (contextRibbon != null)
                contextRibbon.DisplayLevel = DisplayLevel;
        }

        public void ButtonDisplaySimple_Click(System.Object sender, System.EventArgs e)
        {
            DisplayLevel = FacilityEntity.DisplayLevelFlag.Simple;
            if (contextRibbon != null)
                contextRibbon.DisplayLevel = DisplayLevel;
        }

        public void ButtonDisplayMoreSimple_Click(System.Object sender, System.EventArgs e)
        {
            DisplayLevel = FacilityEntity.DisplayLevelFlag.MoreSimple;
            if (contextRibbon != null)
                contextRibbon.DisplayLevel = DisplayLevel;
        }

        /// <summary>
        /// Both radio handlers push IsViewOnly, which reads radioButtonOnly, so whichever of the
        /// pair fires, the linked panel receives the scope the Only button shows at that moment.
        /// </summary>
        public void RadioButtonAll_CheckedChanged(object sender, System.EventArgs e)
        {
            if (contextRibbon != null)
                contextRibbon.IsViewOnly = IsViewOnly;
        }

        public void RadioButtonOnly_CheckedChanged(object sender, System.EventArgs e)
        {
            if (contextRibbon != null)
                contextRibbon.IsViewOnly = IsViewOnly;
        }
    }
}
