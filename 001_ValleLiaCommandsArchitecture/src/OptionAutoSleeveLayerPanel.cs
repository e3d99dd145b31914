/*
 * A settings page for automatic sleeve generation, holding six layer-name text boxes (sleeve and
 * reserved-opening layers for wall, beam and floor) and one checkbox. ImportSettings fills the
 * controls from LocalSettings under fixed "StaticSettings.Architecture" keys, and ExportSettings
 * writes the control values back under the same keys. MoveFocusByEnterKey registers the six text
 * boxes for Enter-key focus movement.
 */
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	public class OptionAutoSleeveLayerPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
	{
		private PictureBox pictureBox2;

		private Label label2;

		private TextBoxWithHeadline textBoxWithHeadlineSleeveWall;

		private TextBoxWithHeadline textBoxWithHeadlineSleeveBeam;

		private TextBoxWithHeadline textBoxWithHeadlineSleeveFloor;

		private TextBoxWithHeadline textBoxWithHeadlineBoxWall;

		private TextBoxWithHeadline textBoxWithHeadlineBoxBeam;

		private TextBoxWithHeadline textBoxWithHeadlineBoxFloor;

		private PictureBox pictureBox1;

		private Label label1;

		private CheckBox purposeGroupCheckBox;

		private Container components = null;

		public OptionAutoSleeveLayerPanel()
		{
			// The flag stays false if InitializeComponent or DpiHelper.SetupDefaultFont throws, so
			// the finally block disposes the half-built control before the exception propagates.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				base.Text = "自动生成套管图层";
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}
		
		/// <summary>
		/// base.Dispose sits in a finally block, so base cleanup still runs when disposing the
		/// component container throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (this.components != null)
					{
						this.components.Dispose();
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
		
		/// <summary>
		/// Text, position and size for each control come from the resource file, keyed by the
		/// control's name. SuspendLayout and ResumeLayout batch layout until every control is
		/// added, and BeginInit and EndInit bracket the picture-box setup.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionAutoSleeveLayerPanel));
			this.textBoxWithHeadlineBoxFloor = new TextBoxWithHeadline();
			this.textBoxWithHeadlineBoxBeam = new TextBoxWithHeadline();
			this.textBoxWithHeadlineBoxWall = new TextBoxWithHeadline();
			this.pictureBox2 = new PictureBox();
			this.label2 = new Label();
			this.textBoxWithHeadlineSleeveFloor = new TextBoxWithHeadline();
			this.textBoxWithHeadlineSleeveBeam = new TextBoxWithHeadline();
			this.textBoxWithHeadlineSleeveWall = new TextBoxWithHeadline();
			this.pictureBox1 = new PictureBox();
			this.label1 = new Label();
			this.purposeGroupCheckBox = new CheckBox();
			((ISupportInitialize)(this.pictureBox2)).BeginInit();
			((ISupportInitialize)(this.pictureBox1)).BeginInit();
			base.SuspendLayout();
			resources.ApplyResources(this.textBoxWithHeadlineBoxFloor, "textBoxWithHeadlineBoxFloor");
			this.textBoxWithHeadlineBoxFloor.Name = "textBoxWithHeadlineBoxFloor";
			resources.ApplyResources(this.textBoxWithHeadlineBoxBeam, "textBoxWithHeadlineBoxBeam");
			this.textBoxWithHeadlineBoxBeam.Name = "textBoxWithHeadlineBoxBeam";
			resources.ApplyResources(this.textBoxWithHeadlineBoxWall, "textBoxWithHeadlineBoxWall");
			this.textBoxWithHeadlineBoxWall.Name = "textBoxWithHeadlineBoxWall";
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.BorderStyle = BorderStyle.FixedSingle;
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			resources.ApplyResources(this.textBoxWithHeadlineSleeveFloor, "textBoxWithHeadlineSleeveFloor");
			this.textBoxWithHeadlineSleeveFloor.Name = "textBoxWithHeadlineSleeveFloor";
			resources.ApplyResources(this.textBoxWithHeadlineSleeveBeam, "textBoxWithHeadlineSleeveBeam");
			this.textBoxWithHeadlineSleeveBeam.Name = "textBoxWithHeadlineSleeveBeam";
			resources.ApplyResources(this.textBoxWithHeadlineSleeveWall, "textBoxWithHeadlineSleeveWall");
			this.textBoxWithHeadlineSleeveWall.Name = "textBoxWithHeadlineSleeveWall";
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this.purposeGroupCheckBox, "purposeGroupCheckBox");
			this.purposeGroupCheckBox.Name = "purposeGroupCheckBox";
			this.purposeGroupCheckBox.UseVisualStyleBackColor = true;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.Controls.Add(this.purposeGroupCheckBox);
			base.Controls.Add(this.textBoxWithHeadlineBoxFloor);
			base.Controls.Add(this.textBoxWithHeadlineBoxBeam);
			base.Controls.Add(this.textBoxWithHeadlineBoxWall);
			base.Controls.Add(this.pictureBox2);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.textBoxWithHeadlineSleeveFloor);
			base.Controls.Add(this.textBoxWithHeadlineSleeveBeam);
			base.Controls.Add(this.textBoxWithHeadlineSleeveWall);
			base.Controls.Add(this.pictureBox1);
			base.Controls.Add(this.label1);
			base.Name = "OptionAutoSleeveLayerPanel";
			((ISupportInitialize)(this.pictureBox2)).EndInit();
			((ISupportInitialize)(this.pictureBox1)).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
		
		/// <summary>
		/// Each key must match its key in ExportSettings, or values will not round-trip. A missing
		/// key falls back to the default given here; the checkbox defaults to checked.
		/// </summary>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			this.textBoxWithHeadlineSleeveWall.Text = data.LocalSettings.GetString("StaticSettings.Architecture.LayerSleeveWall", "套管(墙)");
			this.textBoxWithHeadlineSleeveBeam.Text = data.LocalSettings.GetString("StaticSettings.Architecture.LayerSleeveBeam", "套管(梁)");
			this.textBoxWithHeadlineSleeveFloor.Text = data.LocalSettings.GetString("StaticSettings.Architecture.LayerSleeveFloor", "套管(楼板)");
			this.textBoxWithHeadlineBoxWall.Text = data.LocalSettings.GetString("StaticSettings.Architecture.LayerBoxWall", "预留洞(墙)");
			this.textBoxWithHeadlineBoxBeam.Text = data.LocalSettings.GetString("StaticSettings.Architecture.LayerBoxBeam", "预留洞(梁)");
			this.textBoxWithHeadlineBoxFloor.Text = data.LocalSettings.GetString("StaticSettings.Architecture.LayerBoxFloor", "预留洞(楼板)");
			this.purposeGroupCheckBox.Checked = data.LocalSettings.GetBoolean("StaticSettings.Architecture.AutoSleeveLayerEachPurposeGroup", true);
		}
		
		/// <summary>
		/// Text is stored exactly as typed, so an empty box saves an empty layer name.
		/// </summary>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			data.LocalSettings.set_String("StaticSettings.Architecture.LayerSleeveWall", this.textBoxWithHeadlineSleeveWall.Text);
			data.LocalSettings.set_String("StaticSettings.Architecture.LayerSleeveBeam", this.textBoxWithHeadlineSleeveBeam.Text);
			data.LocalSettings.set_String("StaticSettings.Architecture.LayerSleeveFloor", this.textBoxWithHeadlineSleeveFloor.Text);
			data.LocalSettings.set_String("StaticSettings.Architecture.LayerBoxWall", this.textBoxWithHeadlineBoxWall.Text);
			data.LocalSettings.set_String("StaticSettings.Architecture.LayerBoxBeam", this.textBoxWithHeadlineBoxBeam.Text);
			data.LocalSettings.set_String("StaticSettings.Architecture.LayerBoxFloor", this.textBoxWithHeadlineBoxFloor.Text);
			data.LocalSettings.set_Boolean("StaticSettings.Architecture.AutoSleeveLayerEachPurposeGroup", this.purposeGroupCheckBox.Checked);
		}
		
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}
		
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
		
		/// <summary>
		/// Only the six text boxes join Enter-key navigation, each with group argument 0, and the
		/// checkbox is left out.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxWithHeadlineSleeveWall, 0);
			list.Add(this.textBoxWithHeadlineSleeveBeam, 0);
			list.Add(this.textBoxWithHeadlineSleeveFloor, 0);
			list.Add(this.textBoxWithHeadlineBoxWall, 0);
			list.Add(this.textBoxWithHeadlineBoxBeam, 0);
			list.Add(this.textBoxWithHeadlineBoxFloor, 0);
		}
	}
}
