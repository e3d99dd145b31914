/*
 * Edits three length offsets, a width and a height for rectangular openings and one for circular
 * openings, in ValueBox controls set to the LENGTH value type. Two import/export pairs move these
 * values between the boxes and a settings store. ImportSettings and ExportSettings reach the store
 * through LocalSettingsData.DatabaseSettings, while ImportDatabaseSettings and
 * ExportDatabaseSettings take the SettingsProvider directly. Both pairs use the same three keys
 * and the same 2.5 default, so a value written by either pair is read back by the other.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

//------------------------------------------------------------

namespace ValleLia.Commands.Drawing
{
	public class OptionFabricateDuctOpeningPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel, IDrawingExpressionPanel
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.ValueBox rectOpeningOffsetWTextBox;
		private ValleLia.Forms.Controls.ValueBox circleOpeningOffsetTextBox;
		private ValleLia.Forms.Controls.ValueBox rectOpeningOffsetHTextBox;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OptionFabricateDuctOpeningPanel()
		{
			// If InitializeComponent or the font setup throws, the partly built control is
			// disposed before the exception is rethrown, so its window resources are released even
			// though the caller never receives the instance.
			try
			{
				InitializeComponent();

				// This runs after InitializeComponent, so the child controls already exist when
				// the font setup is applied.
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary> 
		/// 使用されているリソースに後始末をします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					// InitializeComponent here never assigns components, so it stays null and this
					// check skips the call.
					if(components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				// This is placed in finally so the base control is still released if disposing the
				// components throws.
				base.Dispose( disposing );
			}
		}


		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFabricateDuctOpeningPanel));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rectOpeningOffsetHTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.rectOpeningOffsetWTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.circleOpeningOffsetTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.rectOpeningOffsetHTextBox);
			this.groupBox1.Controls.Add(this.rectOpeningOffsetWTextBox);
			this.groupBox1.Controls.Add(this.circleOpeningOffsetTextBox);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// rectOpeningOffsetHTextBox
			// 
			resources.ApplyResources(this.rectOpeningOffsetHTextBox, "rectOpeningOffsetHTextBox");
			this.rectOpeningOffsetHTextBox.Name = "rectOpeningOffsetHTextBox";
			this.rectOpeningOffsetHTextBox.ValueType = ValleLia.Forms.Controls.ValueType.LENGTH;
			// 
			// rectOpeningOffsetWTextBox
			// 
			resources.ApplyResources(this.rectOpeningOffsetWTextBox, "rectOpeningOffsetWTextBox");
			this.rectOpeningOffsetWTextBox.Name = "rectOpeningOffsetWTextBox";
			this.rectOpeningOffsetWTextBox.ValueType = ValleLia.Forms.Controls.ValueType.LENGTH;
			// 
			// circleOpeningOffsetTextBox
			// 
			resources.ApplyResources(this.circleOpeningOffsetTextBox, "circleOpeningOffsetTextBox");
			this.circleOpeningOffsetTextBox.Name = "circleOpeningOffsetTextBox";
			this.circleOpeningOffsetTextBox.ValueType = ValleLia.Forms.Controls.ValueType.LENGTH;
			// 
			// OptionFabricateDuctOpeningPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Name = "OptionFabricateDuctOpeningPanel";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		public virtual void ImportSettings(LocalSettingsData data)
		{
			// Each key is read with 2.5 as its default. The key strings must match those in
			// ExportSettings and in the database pair exactly, or a saved value would not be
			// found.
			this.rectOpeningOffsetWTextBox.ValueDouble = data.DatabaseSettings.GetDouble("FabricateDuctOpeningSettings.RectOpeningOffsetW", 2.5);
			this.rectOpeningOffsetHTextBox.ValueDouble = data.DatabaseSettings.GetDouble("FabricateDuctOpeningSettings.RectOpeningOffsetH", 2.5);
			this.circleOpeningOffsetTextBox.ValueDouble = data.DatabaseSettings.GetDouble("FabricateDuctOpeningSettings.CircleOpeningOffset", 2.5);
		}
		public virtual void ExportSettings(LocalSettingsData data, ValleLia.Forms.LocalSettingsStatus status)
		{
			data.DatabaseSettings.set_Double("FabricateDuctOpeningSettings.RectOpeningOffsetW", this.rectOpeningOffsetWTextBox.ValueDouble);
			data.DatabaseSettings.set_Double("FabricateDuctOpeningSettings.RectOpeningOffsetH", this.rectOpeningOffsetHTextBox.ValueDouble);
			data.DatabaseSettings.set_Double("FabricateDuctOpeningSettings.CircleOpeningOffset", this.circleOpeningOffsetTextBox.ValueDouble);
		}
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
		public virtual void ImportDatabaseSettings(ValleLia.Tools.SettingsProvider data)
		{
			this.rectOpeningOffsetWTextBox.ValueDouble = data.GetDouble("FabricateDuctOpeningSettings.RectOpeningOffsetW", 2.5);
			this.rectOpeningOffsetHTextBox.ValueDouble = data.GetDouble("FabricateDuctOpeningSettings.RectOpeningOffsetH", 2.5);
			this.circleOpeningOffsetTextBox.ValueDouble = data.GetDouble("FabricateDuctOpeningSettings.CircleOpeningOffset", 2.5);
		}
		public virtual void ExportDatabaseSettings(ValleLia.Tools.SettingsProvider data, ref bool drawingUpdateFlag)
		{
			data.set_Double("FabricateDuctOpeningSettings.RectOpeningOffsetW", this.rectOpeningOffsetWTextBox.ValueDouble);
			data.set_Double("FabricateDuctOpeningSettings.RectOpeningOffsetH", this.rectOpeningOffsetHTextBox.ValueDouble);
			data.set_Double("FabricateDuctOpeningSettings.CircleOpeningOffset", this.circleOpeningOffsetTextBox.ValueDouble);
		}
	}
}
