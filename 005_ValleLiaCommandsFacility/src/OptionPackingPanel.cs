/*
 * A settings panel that edits three local settings for facility packing: whether packing is
 * painted, its color number, and whether the packing base is the center or the flange.
 * ImportSettings reads the stored values into the controls and then syncs the color combo's
 * enabled state. ExportSettings first compares the stored values with the controls to decide
 * whether all drawings need updating, then writes all three values back.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Tools;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility {
	/// <summary>
	/// OptionPackingPanel の概要の説明です。
	/// </summary>
	public class OptionPackingPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel {
		/// <summary> 
		/// 必要なデザイン変数です。
		/// </summary>
		private ColorComboBox colorComboBoxPackingColor;
		private System.Windows.Forms.CheckBox checkBoxPaintPacking;
		private GroupBox groupBox1;
		private RadioButton radioButtonFlange;
		private RadioButton radioButtonCenter;
		private HelpIcon helpIcon1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region OptionPackingPanel の生成、およびリソースの解放
		public OptionPackingPanel() {
			// If any setup step throws, the partly built control is disposed before the exception
			// is rethrown.
			try {
				// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
				InitializeComponent();

				DpiHelper.SetupDefaultFont(this);

				Text = "パッキン";
				// The color list comes from the application; ImportSettings later selects an entry
				// by number.
				colorComboBoxPackingColor.Colors = Application.Colors;

				GC.KeepAlive(this);
			} catch {
				base.Dispose(true);
				throw;
			}
		}

		#endregion

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionPackingPanel));
			this.colorComboBoxPackingColor = new ValleLia.Forms.Controls.ColorComboBox();
			this.checkBoxPaintPacking = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.radioButtonFlange = new System.Windows.Forms.RadioButton();
			this.radioButtonCenter = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// colorComboBoxPackingColor
			// 
			resources.ApplyResources(this.colorComboBoxPackingColor, "colorComboBoxPackingColor");
			this.colorComboBoxPackingColor.Name = "colorComboBoxPackingColor";
			// 
			// checkBoxPaintPacking
			// 
			resources.ApplyResources(this.checkBoxPaintPacking, "checkBoxPaintPacking");
			this.checkBoxPaintPacking.Name = "checkBoxPaintPacking";
			this.checkBoxPaintPacking.UseVisualStyleBackColor = true;
			this.checkBoxPaintPacking.CheckedChanged += new System.EventHandler(this.checkBoxPaintPacking_CheckedChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.helpIcon1);
			this.groupBox1.Controls.Add(this.radioButtonFlange);
			this.groupBox1.Controls.Add(this.radioButtonCenter);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "OptionPackingPanel";
			// 
			// radioButtonFlange
			// 
			resources.ApplyResources(this.radioButtonFlange, "radioButtonFlange");
			this.radioButtonFlange.Name = "radioButtonFlange";
			this.radioButtonFlange.TabStop = true;
			this.radioButtonFlange.UseVisualStyleBackColor = true;
			// 
			// radioButtonCenter
			// 
			resources.ApplyResources(this.radioButtonCenter, "radioButtonCenter");
			this.radioButtonCenter.Name = "radioButtonCenter";
			this.radioButtonCenter.TabStop = true;
			this.radioButtonCenter.UseVisualStyleBackColor = true;
			// 
			// OptionPackingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.colorComboBoxPackingColor);
			this.Controls.Add(this.checkBoxPaintPacking);
			this.Name = "OptionPackingPanel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary> 使用されているリソースに後処理を実行します。 </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods")]
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			// Only managed disposal releases the designer container; the finalizer path just
			// forwards to the base class.
			if( disposing ) {
				try {
					Terminate();
				} finally {
					// finally makes base disposal run even when Terminate throws.
					base.Dispose( true );
				}
			} else {
				base.Dispose( false );
			}
		}

		private void Terminate() {
			if( components != null ) components.Dispose();
			GC.KeepAlive( this );
		}

		public virtual void ImportSettings( LocalSettingsData data ) {
			checkBoxPaintPacking.Checked = data.LocalSettings.GetBoolean( "StaticSettings.Facility.PaintPacking", false );
			colorComboBoxPackingColor.ColorNo = data.LocalSettings.GetInt16( "StaticSettings.Facility.PackingColor", (Int16) 1 );
			// A missing key defaults to center, and flange is set to its complement, so exactly
			// one radio button ends up checked.
			radioButtonCenter.Checked = data.LocalSettings.GetBoolean( "PackingBaseCenter", true );
			radioButtonFlange.Checked = ! radioButtonCenter.Checked;
			// Called directly with null arguments so the combo's enabled state matches the
			// imported checkbox even when Checked did not change and raised no event.
			checkBoxPaintPacking_CheckedChanged( null, null );
		}

		public virtual void ExportSettings( LocalSettingsData data, LocalSettingsStatus status ) {
			// Both booleans become 0 or 1 bytes before comparing, so turning painting on or off
			// always flags a full drawing update.
			if( Convert.ToByte( data.LocalSettings.GetBoolean( "StaticSettings.Facility.PaintPacking", false ) ) != Convert.ToByte( checkBoxPaintPacking.Checked ) ) {
				status.AllDrawingUpdate = true;
			} else if( checkBoxPaintPacking.Checked ) {
				if( data.LocalSettings.GetInt16( "StaticSettings.Facility.PackingColor", (Int16) 1 ) != colorComboBoxPackingColor.ColorNo ) {
					status.AllDrawingUpdate = true;
				}
			}
			String key = "StaticSettings.Facility.PaintPacking";
			data.LocalSettings.set_Boolean( key, checkBoxPaintPacking.Checked );
			key = "StaticSettings.Facility.PackingColor";
			data.LocalSettings.set_Int16( key, colorComboBoxPackingColor.ColorNo );
			// The base-position choice is saved without ever setting AllDrawingUpdate.
			key = "PackingBaseCenter";
			data.LocalSettings.set_Boolean( key, radioButtonCenter.Checked );
			GC.KeepAlive( this );
		}

		// 以下のメソッドは呼ばれることはほとんどないが、必要なためインタフェースから実装した

		public virtual void UpdatePanel( ILocalSettingsDialog dialog ) {
		}

		public virtual void OnActionMessage( LocalSettingsPanelActionMessageArgs args ) {
		}

		private void checkBoxPaintPacking_CheckedChanged( object sender, System.EventArgs e ) {
			// The color can only be edited while painting is checked.
			colorComboBoxPackingColor.Enabled = checkBoxPaintPacking.Checked;
			GC.KeepAlive( this );
		}
	}
}
