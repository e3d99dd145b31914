/*
 * A panel with one check box and a help icon whose checked state is stored in the application's
 * Parameters store. AcquireParameters loads the flag and UpdateParameters saves it, both under a
 * name ending in the key given to the constructor. Toggling the box raises
 * RadioButton_CheckedChanged so the host can react.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Entities.Architecture;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// TiltDeletePanel の概要の説明です。
	/// </summary>
	public class TiltDeletePanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {

        private System.Windows.Forms.CheckBox sleeveExpandCheckBox;
        private ValleLia.Forms.Controls.HelpIcon sleeveExpandHelpIcon;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Suffix on the parameter name, so each key keeps its own flag.
        /// </summary>
        private string commandKey;

        public TiltDeletePanel(string key)
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                this.Text = "編集方法";
                this.commandKey = key;
            }
            catch
            {
                // Releases the partly built control before rethrowing the original exception.
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing )
        {
            if( disposing )
            {
				if(components != null)
				{
					components.Dispose();
				}
            }
            base.Dispose( disposing );
        }

		#region Windows フォーム デザイナで生成されたコード 

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TiltDeletePanel));
            this.sleeveExpandCheckBox = new System.Windows.Forms.CheckBox();
            this.sleeveExpandHelpIcon = new ValleLia.Forms.Controls.HelpIcon();
            this.SuspendLayout();
            // 
            // sleeveExpandCheckBox
            // 
            resources.ApplyResources(this.sleeveExpandCheckBox, "sleeveExpandCheckBox");
            this.sleeveExpandCheckBox.Name = "sleeveExpandCheckBox";
            this.sleeveExpandCheckBox.UseVisualStyleBackColor = true;
            this.sleeveExpandCheckBox.CheckedChanged += new System.EventHandler(this.SleeveExpandCheckBox_CheckedChanged);
            // 
            // sleeveExpandHelpIcon
            // 
            resources.ApplyResources(this.sleeveExpandHelpIcon, "sleeveExpandHelpIcon");
            this.sleeveExpandHelpIcon.Name = "sleeveExpandHelpIcon";
            this.sleeveExpandHelpIcon.PageName = "MoveSleeveWithRoute";
            // 
            // TiltDeletePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.sleeveExpandHelpIcon);
            this.Controls.Add(this.sleeveExpandCheckBox);
            this.Name = "TiltDeletePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        public System.Boolean IsSleeveExpand
        {
            get
            {
                return this.sleeveExpandCheckBox.Checked;
            }
            set
            {
                // Assigning a different value fires CheckedChanged, so AcquireParameters can raise
                // RadioButton_CheckedChanged.
                this.sleeveExpandCheckBox.Checked = value;
            }
        }

        public virtual void AcquireParameters()
        {
            string key = this.commandKey;
            // With key "Move" this reads "StaticSettings.Facility.IsSleeveExpandMove", falling
            // back to false.
            this.IsSleeveExpand = Parameters.GetBoolean("StaticSettings.Facility.IsSleeveExpand" + key, false);
        }

        public virtual void UpdateParameters()
        {
            string key = this.commandKey;
            // Must use the same name as AcquireParameters, or the saved value is never read back.
            Parameters.set_Boolean("StaticSettings.Facility.IsSleeveExpand" + key, this.IsSleeveExpand);
        }

        public event EventHandler RadioButton_CheckedChanged;

        private void SleeveExpandCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The local copy keeps the null check and the call on the same handler list; listeners
            // receive null event args.
            EventHandler eventHandler = this.RadioButton_CheckedChanged;
            if (eventHandler != null)
            {
                eventHandler(this, null);
            }
        }
    }
}
