/*
 * A WinForms panel for the viewpoint movement settings. ImportSettings reads a ShadingSettings
 * snapshot from data.LocalSettings and fills the controls. ExportSettings loads a fresh snapshot
 * to compare against and writes values back to data.LocalSettings. Stored numeric values are
 * rewritten only when they changed and pass range checks; the interrupt settings are always
 * written. Changes that affect rendering are reported through LocalSettingsStatus flags. The three
 * interrupt radio buttons encode the two flags UseVertexBuffer and InterruptRender.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Shading
{
	///<summary>視点の動き設定パネル</summary>
	public class MoveSettingPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
	{
		private TextBoxWithHeadline textBoxSweepDistance;
		private GroupBox groupBox2;
		private GroupBox groupBox3;
		private TextBoxWithHeadline textBoxMouseAngle;
		private TextBoxWithHeadline textBoxMouseWheel;
		private TextBoxWithHeadline textBoxMovieLength;
		private TextBoxWithHeadline textBoxMovieAngle;
		private CheckBox checkBoxPoint;
		private Label interruptUnitLabel;
		/// <summary>
		/// Shows InterruptTime in seconds, while the stored value is in milliseconds; the box is
		/// enabled only while interrupt2RadioButton is checked.
		/// </summary>
		private TextBoxWithHeadline interruptTimeTextBox;
		private GroupBox groupBox4;
		private RadioButton interrupt2RadioButton;
		private RadioButton interrupt1RadioButton;
		private GroupBox groupBox5;
		private TextBoxWithHeadline textBoxControllerSecAngle;
		private TextBoxWithHeadline textBoxControllerSecLength;
		private TextBoxWithHeadline textBoxControllerClickLength;
		private TextBoxWithHeadline textBoxControllerClickAngle;
		private GroupBox groupBox6;
		private TextBoxWithHeadline textBoxSweepAngle;
		private TextBoxWithHeadline textBoxSweepLength;
		private TextBoxWithHeadline textBoxControllerClickHeight;
		private TextBoxWithHeadline textBoxWithHeadline1;
		private TextBoxWithHeadline textBoxControllerClickElevation;
		private RadioButton interrupt3RadioButton;
		private Label label12;
		private Label label11;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private System.ComponentModel.Container components;
		///<summary>コンストラクタ</summary>
		public MoveSettingPanel()
		{
			// If building the controls or setting the font throws, the partly built panel is
			// disposed before the exception is rethrown.
			try {
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				Text = "動作";
			}
			catch {
				Dispose(true);
				throw;
			}
		}
		/// <summary>
		/// Layout is suspended while children are added, and ApplyResources supplies each control's
		/// resource values. interrupt2RadioButton is checked before its handler is attached, so the
		/// handler does not run here and the time box stays in its initial enabled state.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MoveSettingPanel));
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textBoxMouseWheel = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxMouseAngle = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.textBoxMovieLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxMovieAngle = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.checkBoxPoint = new System.Windows.Forms.CheckBox();
			this.interruptUnitLabel = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.label12 = new System.Windows.Forms.Label();
			this.interrupt2RadioButton = new System.Windows.Forms.RadioButton();
			this.interrupt1RadioButton = new System.Windows.Forms.RadioButton();
			this.label11 = new System.Windows.Forms.Label();
			this.interruptTimeTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.interrupt3RadioButton = new System.Windows.Forms.RadioButton();
			this.textBoxSweepDistance = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.textBoxControllerSecAngle = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxControllerSecLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxControllerClickHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxControllerClickLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxControllerClickElevation = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxControllerClickAngle = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.textBoxSweepLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxSweepAngle = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.textBoxMouseWheel);
			this.groupBox2.Controls.Add(this.textBoxMouseAngle);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// textBoxMouseWheel
			// 
			resources.ApplyResources(this.textBoxMouseWheel, "textBoxMouseWheel");
			this.textBoxMouseWheel.BackColor = System.Drawing.Color.Transparent;
			this.textBoxMouseWheel.Name = "textBoxMouseWheel";
			this.textBoxMouseWheel.TabStop = true;
			this.textBoxMouseWheel.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxMouseAngle
			// 
			resources.ApplyResources(this.textBoxMouseAngle, "textBoxMouseAngle");
			this.textBoxMouseAngle.BackColor = System.Drawing.Color.Transparent;
			this.textBoxMouseAngle.Name = "textBoxMouseAngle";
			this.textBoxMouseAngle.TabStop = true;
			this.textBoxMouseAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.textBoxMovieLength);
			this.groupBox3.Controls.Add(this.textBoxMovieAngle);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// textBoxMovieLength
			// 
			resources.ApplyResources(this.textBoxMovieLength, "textBoxMovieLength");
			this.textBoxMovieLength.BackColor = System.Drawing.Color.Transparent;
			this.textBoxMovieLength.Name = "textBoxMovieLength";
			this.textBoxMovieLength.TabStop = true;
			this.textBoxMovieLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxMovieAngle
			// 
			resources.ApplyResources(this.textBoxMovieAngle, "textBoxMovieAngle");
			this.textBoxMovieAngle.BackColor = System.Drawing.Color.Transparent;
			this.textBoxMovieAngle.Name = "textBoxMovieAngle";
			this.textBoxMovieAngle.TabStop = true;
			this.textBoxMovieAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// checkBoxPoint
			// 
			resources.ApplyResources(this.checkBoxPoint, "checkBoxPoint");
			this.checkBoxPoint.Name = "checkBoxPoint";
			this.checkBoxPoint.UseVisualStyleBackColor = true;
			// 
			// interruptUnitLabel
			// 
			resources.ApplyResources(this.interruptUnitLabel, "interruptUnitLabel");
			this.interruptUnitLabel.Name = "interruptUnitLabel";
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.helpIcon1);
			this.groupBox4.Controls.Add(this.label12);
			this.groupBox4.Controls.Add(this.interrupt2RadioButton);
			this.groupBox4.Controls.Add(this.interrupt1RadioButton);
			this.groupBox4.Controls.Add(this.label11);
			this.groupBox4.Controls.Add(this.interruptUnitLabel);
			this.groupBox4.Controls.Add(this.interruptTimeTextBox);
			this.groupBox4.Controls.Add(this.interrupt3RadioButton);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "MoveSettingPanel";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// interrupt2RadioButton
			// 
			resources.ApplyResources(this.interrupt2RadioButton, "interrupt2RadioButton");
			this.interrupt2RadioButton.Checked = true;
			this.interrupt2RadioButton.Name = "interrupt2RadioButton";
			this.interrupt2RadioButton.TabStop = true;
			this.interrupt2RadioButton.UseVisualStyleBackColor = true;
			this.interrupt2RadioButton.CheckedChanged += new System.EventHandler(this.InterruptRadioButton_CheckedChanged);
			// 
			// interrupt1RadioButton
			// 
			resources.ApplyResources(this.interrupt1RadioButton, "interrupt1RadioButton");
			this.interrupt1RadioButton.Name = "interrupt1RadioButton";
			this.interrupt1RadioButton.UseVisualStyleBackColor = true;
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// interruptTimeTextBox
			// 
			resources.ApplyResources(this.interruptTimeTextBox, "interruptTimeTextBox");
			this.interruptTimeTextBox.Name = "interruptTimeTextBox";
			this.interruptTimeTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// interrupt3RadioButton
			// 
			resources.ApplyResources(this.interrupt3RadioButton, "interrupt3RadioButton");
			this.interrupt3RadioButton.Name = "interrupt3RadioButton";
			this.interrupt3RadioButton.UseVisualStyleBackColor = true;
			// 
			// textBoxSweepDistance
			// 
			resources.ApplyResources(this.textBoxSweepDistance, "textBoxSweepDistance");
			this.textBoxSweepDistance.BackColor = System.Drawing.Color.Transparent;
			this.textBoxSweepDistance.Name = "textBoxSweepDistance";
			this.textBoxSweepDistance.TabStop = true;
			this.textBoxSweepDistance.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox5
			// 
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Controls.Add(this.textBoxControllerSecAngle);
			this.groupBox5.Controls.Add(this.textBoxControllerSecLength);
			this.groupBox5.Controls.Add(this.textBoxControllerClickHeight);
			this.groupBox5.Controls.Add(this.textBoxControllerClickLength);
			this.groupBox5.Controls.Add(this.textBoxControllerClickElevation);
			this.groupBox5.Controls.Add(this.textBoxControllerClickAngle);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			// 
			// textBoxControllerSecAngle
			// 
			resources.ApplyResources(this.textBoxControllerSecAngle, "textBoxControllerSecAngle");
			this.textBoxControllerSecAngle.BackColor = System.Drawing.Color.Transparent;
			this.textBoxControllerSecAngle.Name = "textBoxControllerSecAngle";
			this.textBoxControllerSecAngle.TabStop = true;
			this.textBoxControllerSecAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxControllerSecLength
			// 
			resources.ApplyResources(this.textBoxControllerSecLength, "textBoxControllerSecLength");
			this.textBoxControllerSecLength.BackColor = System.Drawing.Color.Transparent;
			this.textBoxControllerSecLength.Name = "textBoxControllerSecLength";
			this.textBoxControllerSecLength.TabStop = true;
			this.textBoxControllerSecLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxControllerClickHeight
			// 
			resources.ApplyResources(this.textBoxControllerClickHeight, "textBoxControllerClickHeight");
			this.textBoxControllerClickHeight.BackColor = System.Drawing.Color.Transparent;
			this.textBoxControllerClickHeight.Name = "textBoxControllerClickHeight";
			this.textBoxControllerClickHeight.TabStop = true;
			this.textBoxControllerClickHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxControllerClickLength
			// 
			resources.ApplyResources(this.textBoxControllerClickLength, "textBoxControllerClickLength");
			this.textBoxControllerClickLength.BackColor = System.Drawing.Color.Transparent;
			this.textBoxControllerClickLength.Name = "textBoxControllerClickLength";
			this.textBoxControllerClickLength.TabStop = true;
			this.textBoxControllerClickLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxControllerClickElevation
			// 
			resources.ApplyResources(this.textBoxControllerClickElevation, "textBoxControllerClickElevation");
			this.textBoxControllerClickElevation.BackColor = System.Drawing.Color.Transparent;
			this.textBoxControllerClickElevation.Name = "textBoxControllerClickElevation";
			this.textBoxControllerClickElevation.TabStop = true;
			this.textBoxControllerClickElevation.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxControllerClickAngle
			// 
			resources.ApplyResources(this.textBoxControllerClickAngle, "textBoxControllerClickAngle");
			this.textBoxControllerClickAngle.BackColor = System.Drawing.Color.Transparent;
			this.textBoxControllerClickAngle.Name = "textBoxControllerClickAngle";
			this.textBoxControllerClickAngle.TabStop = true;
			this.textBoxControllerClickAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox6
			// 
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Controls.Add(this.textBoxSweepLength);
			this.groupBox6.Controls.Add(this.textBoxSweepAngle);
			this.groupBox6.Controls.Add(this.textBoxSweepDistance);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			// 
			// textBoxSweepLength
			// 
			resources.ApplyResources(this.textBoxSweepLength, "textBoxSweepLength");
			this.textBoxSweepLength.BackColor = System.Drawing.Color.Transparent;
			this.textBoxSweepLength.Name = "textBoxSweepLength";
			this.textBoxSweepLength.TabStop = true;
			this.textBoxSweepLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxSweepAngle
			// 
			resources.ApplyResources(this.textBoxSweepAngle, "textBoxSweepAngle");
			this.textBoxSweepAngle.BackColor = System.Drawing.Color.Transparent;
			this.textBoxSweepAngle.Name = "textBoxSweepAngle";
			this.textBoxSweepAngle.TabStop = true;
			this.textBoxSweepAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// MoveSettingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox6);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.checkBoxPoint);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox3);
			this.Name = "MoveSettingPanel";
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		///<summary>設定のインポート
		///</summary>
		///<param name="data"></param>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			ShadingSettings settings = new ShadingSettings();
			settings.Load(data.LocalSettings);
			textBoxControllerClickElevation.ValueDouble = settings.ControllerClickElevation;
			textBoxControllerClickAngle.ValueDouble = settings.ControllerClickAngle;
			textBoxControllerClickLength.ValueDouble = settings.ControllerClickLength;
			textBoxControllerClickHeight.ValueDouble = settings.ControllerClickHeight;
			textBoxControllerSecAngle.ValueDouble = settings.ControllerSecAngle;
			textBoxControllerSecLength.ValueDouble = settings.ControllerSecLength;
			textBoxSweepDistance.ValueDouble = settings.SweepDistance;
			textBoxSweepAngle.ValueDouble = settings.SweepAngle;
			textBoxSweepLength.ValueDouble = settings.SweepLength;
			textBoxMouseAngle.ValueDouble = settings.PanelMouseAngle;
			textBoxMouseWheel.ValueDouble = settings.PanelMouseWheel;
			textBoxMovieAngle.Text = settings.MovieAngle.ToString();
			textBoxMovieLength.Text = settings.MovieLength.ToString();
			checkBoxPoint.Checked = settings.PointShow;
			// Two flags map to three buttons: UseVertexBuffer selects button 3 whatever
			// InterruptRender is; otherwise InterruptRender selects button 2 over button 1.
			interrupt1RadioButton.Checked = (!settings.UseVertexBuffer && !settings.InterruptRender);
			interrupt2RadioButton.Checked = (!settings.UseVertexBuffer && settings.InterruptRender);
			interrupt3RadioButton.Checked = settings.UseVertexBuffer;
			// Milliseconds are converted to seconds for display, e.g. 1500 becomes 1.5.
			interruptTimeTextBox.ValueDouble = settings.InterruptTime / 1000.0;
			GC.KeepAlive(this);
		}
		///<summary>設定へのエクスポート
		///</summary>
		///<param name="data"></param>
		///<param name="status"></param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			ShadingSettings settings = new ShadingSettings();
			// This snapshot holds the values from before export, so the comparisons below still
			// see the old values after the setters run.
			settings.Load(data.LocalSettings);
			{
				//制御
				double tempDouble = 0.0;
				double tempDouble2 = 0.0;
				double newData = 0.0;
				//クリック
				newData = textBoxControllerClickAngle.ValueDouble;
				// A value of zero or below is ignored and the stored value is kept, and an
				// unchanged value is not rewritten; the following positive-only fields follow the
				// same rule.
				if (newData > 0.0 && settings.ControllerClickAngle != newData) {
					data.LocalSettings.set_Double("Shading.ControllerClickAngle", newData);
				}
				newData = textBoxControllerClickElevation.ValueDouble;
				if (newData > 0.0 && settings.ControllerClickElevation != newData) {
					data.LocalSettings.set_Double("Shading.ControllerClickElevation", newData);
				}
				newData = textBoxControllerClickLength.ValueDouble;
				if (newData > 0.0 && settings.ControllerClickLength != newData) {
					data.LocalSettings.set_Double("Shading.ControllerClickLength", newData);
				}
				newData = textBoxControllerClickHeight.ValueDouble;
				if (newData > 0.0 && settings.ControllerClickHeight != newData) {
					data.LocalSettings.set_Double("Shading.ControllerClickHeight", newData);
				}
				//移動
				newData = textBoxControllerSecAngle.ValueDouble;
				if (newData > 0.0 && settings.ControllerSecAngle != newData) {
					data.LocalSettings.set_Double("Shading.ControllerSecAngle", newData);
				}
				newData = textBoxControllerSecLength.ValueDouble;
				if (newData > 0.0 && settings.ControllerSecLength != newData) {
					data.LocalSettings.set_Double("Shading.ControllerSecLength", newData);
				}
				//スイープ
				newData = textBoxSweepDistance.ValueDouble;
				if (newData > 0.0 && settings.SweepDistance != newData) {
					data.LocalSettings.set_Double("Shading.SweepDistance", newData);
				}
				newData = textBoxSweepAngle.ValueDouble;
				// Unlike the other fields, the sweep angle accepts 0 and is limited to 0 through
				// 90 inclusive, so 95 or -5 are dropped.
				if (90.0 >= newData && newData >= 0.0 && settings.SweepAngle != newData) {
					data.LocalSettings.set_Double("Shading.SweepAngle", newData);
				}
				newData = textBoxSweepLength.ValueDouble;
				if (newData > 0.0 && settings.SweepLength != newData) {
					data.LocalSettings.set_Double("Shading.SweepLength", newData);
				}
				//マウス
				newData = textBoxMouseWheel.ValueDouble;
				if (newData > 0.0 && settings.PanelMouseWheel != newData) {
					data.LocalSettings.set_Double("Shading.PanelMouseWheel", newData);
				}
				newData = textBoxMouseAngle.ValueDouble;
				if (newData > 0.0 && settings.PanelMouseAngle != newData) {
					// The mouse angle is written under the key Shading.PanelMouseAngle2.
					data.LocalSettings.set_Double("Shading.PanelMouseAngle2", newData);
				}
				//ムービー
				tempDouble = (float)textBoxMovieLength.ValueDouble;
				if (tempDouble < 0f) tempDouble = 0f;
				tempDouble2 = tempDouble;
				if (settings.MovieLength != tempDouble2) {
					data.LocalSettings.set_Double("Shading.MovieLength", tempDouble2);
					status.AllShadingRedraw = true;
				}
				tempDouble = (float)textBoxMovieAngle.ValueDouble;
				if (tempDouble < 0f) tempDouble = 0f;
				tempDouble2 = tempDouble;
				if (settings.MovieAngle != tempDouble2) {
					data.LocalSettings.set_Double("Shading.MovieAngle", tempDouble2);
					status.AllShadingRedraw = true;
				}
				//ポイント
				bool tempBool = settings.PointShow;
				// Toggling point display also requests a full shading redraw.
				if (checkBoxPoint.Checked != tempBool) {
					data.LocalSettings.set_Boolean("Shading.PointShow", checkBoxPoint.Checked);
					status.AllShadingRedraw = true;
				}
				//動作中
				data.LocalSettings.set_Boolean("Shading.InterruptRender", interrupt2RadioButton.Checked);
				// Seconds become milliseconds with truncation, e.g. 1.2345 becomes 1234.
				int tempInt = (int)(interruptTimeTextBox.ValueDouble * 1000.0);
				data.LocalSettings.set_Int32("Shading.InterruptTime", tempInt);
				data.LocalSettings.set_Boolean("Shading.UseVertexBuffer", interrupt3RadioButton.Checked);
				// The snapshot still holds the old UseVertexBuffer even though it was just
				// written, so switching into or out of vertex buffer mode sets
				// AllShadingBufferUpdate.
				tempBool = settings.UseVertexBuffer;
				if (tempBool != interrupt3RadioButton.Checked) {
					status.AllShadingBufferUpdate = true;
				}
				GC.KeepAlive(this);
			}
		}

		///<summary>設定パネルの更新
		///</summary>
		///<param name="dialog"></param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}
		///<summary>操作
		///</summary>
		///<param name="args"></param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		///<summary>エンターキー押下でフォーカス移動
		///</summary>
		///<param name="list"></param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Boxes are registered with group indexes 0 to 3 in this order; interruptTimeTextBox
			// is not registered.
			list.Add(textBoxControllerClickLength, 0);
			list.Add(textBoxControllerClickHeight, 0);
			list.Add(textBoxControllerClickAngle, 0);
			list.Add(textBoxControllerClickElevation, 0);
			list.Add(textBoxControllerSecLength, 0);
			list.Add(textBoxControllerSecAngle, 0);
			list.Add(textBoxMovieLength, 1);
			list.Add(textBoxMovieAngle, 1);
			list.Add(textBoxSweepDistance, 2);
			list.Add(textBoxSweepAngle, 2);
			list.Add(textBoxSweepLength, 2);
			list.Add(textBoxMouseWheel, 3);
			list.Add(textBoxMouseAngle, 3);
		}
		/// <summary>
		/// Only button 2 is wired to this handler. The three buttons share groupBox4, so selecting
		/// button 1 or 3 unchecks button 2, and this handler then runs and disables the time box
		/// and its unit label.
		/// </summary>
		private void InterruptRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			interruptTimeTextBox.Enabled = interrupt2RadioButton.Checked;
			interruptUnitLabel.Enabled = interrupt2RadioButton.Checked;
			GC.KeepAlive(this);
		}
		///<summary>破棄
		///</summary>
		///<param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// When disposing, components is released first, and the finally block still runs
			// base.Dispose(true) if that throws. The finalizer path only calls
			// base.Dispose(false).
			if (disposing) {
				try {
					if (components != null) {
						components.Dispose();
					}
				}
				finally {
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
