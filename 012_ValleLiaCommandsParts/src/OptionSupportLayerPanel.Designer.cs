using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
    public class OptionSupportLayerPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineUBolt;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineInsert;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineAnchorBolt;

        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        public OptionSupportLayerPanel()
        {
            this.InitializeComponent();

            DpiHelper.SetupDefaultFont(this);
        }

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region コンポーネント デザイナで生成されたコード
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionSupportLayerPanel));
			this.textBoxWithHeadlineAnchorBolt = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineInsert = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineUBolt = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.SuspendLayout();
			// 
			// textBoxWithHeadlineAnchorBolt
			// 
			resources.ApplyResources(this.textBoxWithHeadlineAnchorBolt, "textBoxWithHeadlineAnchorBolt");
			this.textBoxWithHeadlineAnchorBolt.Name = "textBoxWithHeadlineAnchorBolt";
			// 
			// textBoxWithHeadlineInsert
			// 
			resources.ApplyResources(this.textBoxWithHeadlineInsert, "textBoxWithHeadlineInsert");
			this.textBoxWithHeadlineInsert.Name = "textBoxWithHeadlineInsert";
			// 
			// textBoxWithHeadlineUBolt
			// 
			resources.ApplyResources(this.textBoxWithHeadlineUBolt, "textBoxWithHeadlineUBolt");
			this.textBoxWithHeadlineUBolt.Name = "textBoxWithHeadlineUBolt";
			// 
			// OptionSupportLayerPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textBoxWithHeadlineAnchorBolt);
			this.Controls.Add(this.textBoxWithHeadlineInsert);
			this.Controls.Add(this.textBoxWithHeadlineUBolt);
			this.Name = "OptionSupportLayerPanel";
			this.ResumeLayout(false);
		}
		#endregion

		#region ILocalSettingsPanel 実装 

		public virtual void ImportSettings(LocalSettingsData data)
		{
			this.textBoxWithHeadlineUBolt.Text = data.LocalSettings.GetString("Cmd.Parts.OptionSupportLayerPanel.LayerUBolt", "支持金物");
			this.textBoxWithHeadlineInsert.Text = data.LocalSettings.GetString("Cmd.Parts.OptionSupportLayerPanel.LayerInsert", "インサート");
			this.textBoxWithHeadlineAnchorBolt.Text = data.LocalSettings.GetString("Cmd.Parts.OptionSupportLayerPanel.LayerAnchorBolt", "アンカーボルト");
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			data.LocalSettings.set_String("Cmd.Parts.OptionSupportLayerPanel.LayerUBolt", this.textBoxWithHeadlineUBolt.Text);
			data.LocalSettings.set_String("Cmd.Parts.OptionSupportLayerPanel.LayerInsert", this.textBoxWithHeadlineInsert.Text);
			data.LocalSettings.set_String("Cmd.Parts.OptionSupportLayerPanel.LayerAnchorBolt", this.textBoxWithHeadlineAnchorBolt.Text);
		}
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		#endregion

		#region IMoveFocusByEnterKey 実装

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxWithHeadlineUBolt, 0);
			list.Add(this.textBoxWithHeadlineInsert, 0);
			list.Add(this.textBoxWithHeadlineAnchorBolt, 0);
		}

		#endregion
	}
}
