/*
 * A user control holding a single read-only value box, laid out from resources and sized for the
 * current DPI. It takes part in the process-panel interface, but its SetSetting leaves the box
 * unchanged.
 */
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// AutomaticConnectionSmokeExhaustProcessPanel の概要の説明です。
    /// </summary>
    public class AutomaticConnectionSmokeExhaustProcessPanel : UserControl, IAutomaticConnectionProcessPanel
    {
        private ValleLia.Forms.Controls.ValueBox materialValueBox;
        private System.ComponentModel.Container components = null;

        public AutomaticConnectionSmokeExhaustProcessPanel(UserControl parentPanel)
        {
            InitializeComponent();

            //Dpi設定
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionSmokeExhaustProcessPanel));
            this.materialValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // materialValueBox
            // 
            resources.ApplyResources(this.materialValueBox, "materialValueBox");
            this.materialValueBox.Name = "materialValueBox";
            this.materialValueBox.ReadOnly = true;
            // 
            // AutomaticConnectionSmokeExhaustProcessPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.materialValueBox);
            this.Name = "AutomaticConnectionSmokeExhaustProcessPanel";
            this.ResumeLayout(false);
        }

        #region IAutomaticConnectionProcessPanel メンバ

        /// <summary>
        /// Empty, so the value box keeps whatever the resources gave it.
        /// </summary>
        public virtual void SetSetting(ValleLia.Tools.AutomaticConnectionSetting setting) {
        }

        #endregion

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the container first, and the finally block runs base.Dispose even if that
            // fails.
            if (disposing) {
                try {
                if( components != null )
                    components.Dispose();
                } finally {
                    base.Dispose(disposing);
                }
            } else {
                base.Dispose(disposing);
            }
        }
    }
}
