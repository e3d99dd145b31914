/*
 * Edits viewport print settings for a local settings dialog: whether viewports print and with
 * which color, pen width and pattern, and whether the viewport name prints (name only or name with
 * scale) with its color, text format, position, margin and decoration. The constructor fills the
 * drop-downs from the application's value lists. ImportSettings reads each value from the database
 * settings, falling back to a default, and ExportSettings writes the values back under the same
 * keys. The text style controls are backed by one working TextFormatSetting: their change handlers
 * copy edits into it and mark it custom, and export saves it whole under a key prefix.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;


namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// PrintSettingViewportExpressPanel の概要の説明です。
	/// </summary>
	public class PrintSettingViewportExpressPanel : System.Windows.Forms.UserControl , ILocalSettingsPanel
	{
		private System.Windows.Forms.GroupBox enableViewportNamePrintGroupBox;
		private System.Windows.Forms.GroupBox enablePrintGroupBox;
		private ValleLia.Forms.Controls.WidthComboBox widthComboBox;
		private ValleLia.Forms.Controls.ColorComboBox colorComboBox2;
		private ValleLia.Forms.Controls.PatternComboBox patternComboBox;
		private ValleLia.Forms.Controls.ColorComboBox colorComboBox1;
		private ComboBoxWithHeadline ratioComboBox;
		private ComboBoxWithHeadline sizeComboBox;
		private ComboBoxWithHeadline positionComboBox;
		private FlatButton italicButton;
		private FlatButton boldButton;
		private ComboBoxWithHeadline decorationComboBox;
		private FontComboBox fontComboBox;
		private Label label1;
		private TextBoxWithHeadline marginComboBox;
		private CheckBox enableViewportNamePrintCheckBox;
		private CheckBox enablePrintCheckBox;
		private RadioButton viewportNameAndScaleRadioButton;
		private RadioButton viewportNameRadioButton;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components;
		/// <summary>
		/// Working copy of the name text format (family, bold, italic, size, magnification). The
		/// controls display it, their handlers write into it, and ExportSettings saves it.
		/// </summary>
		private TextFormatSetting textFormatSetting;

		public PrintSettingViewportExpressPanel()
		{
			// If any setup step throws, the finally block disposes the half-built control, and the
			// exception still reaches the caller.
			bool completed = false;
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				textFormatSetting = new TextFormatSetting();

				// Both color boxes list the application's colors, with their ByLayer and ByPaper
				// options set to false.
				colorComboBox1.Colors = ValleLia.Application.Colors;
				colorComboBox1.ByLayer = false;
				colorComboBox1.ByPaper = false;

				colorComboBox2.Colors = ValleLia.Application.Colors;
				colorComboBox2.ByLayer = false;
				colorComboBox2.ByPaper = false;

				{
					string listType;
					ValueList vlist;

					// One list supplies presets to both the size box and the margin box. If the
					// list is missing, both boxes stay without presets but still accept typed
					// values, since both use the DropDown style.
					listType = "TextSizePaper";
					vlist = ValleLia.Application.ValueLists[listType];
					if (vlist != null)
					{
						this.sizeComboBox.Items.AddRange(vlist.GetValueArray());
						this.marginComboBox.Items.AddRange(vlist.GetValueArray());
					}
				}
				{
					string listType;
					ValueList vlist;

					listType = "Percent";
					vlist = ValleLia.Application.ValueLists[listType];
					if (vlist != null)
					{
						this.ratioComboBox.Items.AddRange(vlist.GetValueArray());
					}
				}
				{
					string listType;
					ValueList vlist;

					// The position and decoration boxes show display names. Import and export turn
					// a selected index back into a value through this same list, so the box items
					// must keep the list's order.
					listType = "ViewportNamePositionType";
					vlist = ValleLia.Application.ValueLists[listType];
					if (vlist != null)
					{
						this.positionComboBox.Items.AddRange(vlist.GetNameArray());
					}
				}
				{
					string listType;
					ValueList vlist;

					listType = "ViewportNameDecorationType";
					vlist = ValleLia.Application.ValueLists[listType];
					if (vlist != null)
					{
						this.decorationComboBox.Items.AddRange(vlist.GetNameArray());
					}
				}
				widthComboBox.Widths = ValleLia.Application.Widths;
				widthComboBox.ByLayer = false;
				patternComboBox.Patterns = new PatternsEx(ValleLia.Application.Patterns);
				patternComboBox.ByLayer = false;
				completed = true;
			}
			finally
			{
				if (!completed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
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

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintSettingViewportExpressPanel));
			this.enableViewportNamePrintGroupBox = new System.Windows.Forms.GroupBox();
			this.viewportNameRadioButton = new System.Windows.Forms.RadioButton();
			this.viewportNameAndScaleRadioButton = new System.Windows.Forms.RadioButton();
			this.marginComboBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.label1 = new System.Windows.Forms.Label();
			this.fontComboBox = new ValleLia.Forms.Controls.FontComboBox();
			this.decorationComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.positionComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.italicButton = new ValleLia.Forms.Controls.FlatButton();
			this.boldButton = new ValleLia.Forms.Controls.FlatButton();
			this.ratioComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.sizeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.colorComboBox1 = new ValleLia.Forms.Controls.ColorComboBox();
			this.enableViewportNamePrintCheckBox = new System.Windows.Forms.CheckBox();
			this.enablePrintGroupBox = new System.Windows.Forms.GroupBox();
			this.widthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
			this.colorComboBox2 = new ValleLia.Forms.Controls.ColorComboBox();
			this.patternComboBox = new ValleLia.Forms.Controls.PatternComboBox();
			this.enablePrintCheckBox = new System.Windows.Forms.CheckBox();
			this.enableViewportNamePrintGroupBox.SuspendLayout();
			this.enablePrintGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// enableViewportNamePrintGroupBox
			// 
			this.enableViewportNamePrintGroupBox.Controls.Add(this.viewportNameRadioButton);
			this.enableViewportNamePrintGroupBox.Controls.Add(this.viewportNameAndScaleRadioButton);
			this.enableViewportNamePrintGroupBox.Controls.Add(this.marginComboBox);
			this.enableViewportNamePrintGroupBox.Controls.Add(this.label1);
			this.enableViewportNamePrintGroupBox.Controls.Add(this.fontComboBox);
			this.enableViewportNamePrintGroupBox.Controls.Add(this.decorationComboBox);
			this.enableViewportNamePrintGroupBox.Controls.Add(this.positionComboBox);
			this.enableViewportNamePrintGroupBox.Controls.Add(this.italicButton);
			this.enableViewportNamePrintGroupBox.Controls.Add(this.boldButton);
			this.enableViewportNamePrintGroupBox.Controls.Add(this.ratioComboBox);
			this.enableViewportNamePrintGroupBox.Controls.Add(this.sizeComboBox);
			this.enableViewportNamePrintGroupBox.Controls.Add(this.colorComboBox1);
			resources.ApplyResources(this.enableViewportNamePrintGroupBox, "enableViewportNamePrintGroupBox");
			this.enableViewportNamePrintGroupBox.Name = "enableViewportNamePrintGroupBox";
			this.enableViewportNamePrintGroupBox.TabStop = false;
			// 
			// viewportNameRadioButton
			// 
			resources.ApplyResources(this.viewportNameRadioButton, "viewportNameRadioButton");
			this.viewportNameRadioButton.Name = "viewportNameRadioButton";
			this.viewportNameRadioButton.UseVisualStyleBackColor = true;
			// 
			// viewportNameAndScaleRadioButton
			// 
			resources.ApplyResources(this.viewportNameAndScaleRadioButton, "viewportNameAndScaleRadioButton");
			this.viewportNameAndScaleRadioButton.Name = "viewportNameAndScaleRadioButton";
			this.viewportNameAndScaleRadioButton.UseVisualStyleBackColor = true;
			// 
			// marginComboBox
			// 
			resources.ApplyResources(this.marginComboBox, "marginComboBox");
			this.marginComboBox.Name = "marginComboBox";
			this.marginComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.marginComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// fontComboBox
			// 
			this.fontComboBox.BoxOnly = true;
			resources.ApplyResources(this.fontComboBox, "fontComboBox");
			this.fontComboBox.Name = "fontComboBox";
			this.fontComboBox.SelectedIndexChanged += new System.EventHandler(this.FontComboBox_SelectedIndexChanged);
			// 
			// decorationComboBox
			// 
			resources.ApplyResources(this.decorationComboBox, "decorationComboBox");
			this.decorationComboBox.Name = "decorationComboBox";
			this.decorationComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.decorationComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// positionComboBox
			// 
			resources.ApplyResources(this.positionComboBox, "positionComboBox");
			this.positionComboBox.Name = "positionComboBox";
			this.positionComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.positionComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// italicButton
			// 
			resources.ApplyResources(this.italicButton, "italicButton");
			this.italicButton.BackColor = System.Drawing.SystemColors.Control;
			this.italicButton.ButtonImageKey = "TextItalic";
			this.italicButton.CheckOnClick = true;
			this.italicButton.FlatStyle = false;
			this.italicButton.Name = "italicButton";
			this.italicButton.ShowImage = true;
			this.italicButton.ShowText = false;
			this.italicButton.CheckedChange += new System.EventHandler(this.ItalicButton_CheckedChange);
			// 
			// boldButton
			// 
			resources.ApplyResources(this.boldButton, "boldButton");
			this.boldButton.BackColor = System.Drawing.SystemColors.Control;
			this.boldButton.ButtonImageKey = "TextBold";
			this.boldButton.CheckOnClick = true;
			this.boldButton.FlatStyle = false;
			this.boldButton.Name = "boldButton";
			this.boldButton.ShowImage = true;
			this.boldButton.ShowText = false;
			this.boldButton.CheckedChange += new System.EventHandler(this.BoldButton_CheckedChange);
			// 
			// ratioComboBox
			// 
			resources.ApplyResources(this.ratioComboBox, "ratioComboBox");
			this.ratioComboBox.Name = "ratioComboBox";
			this.ratioComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.ratioComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.ratioComboBox.SelectedIndexChanged += new System.EventHandler(this.RatioComboBox_TextChanged);
			// 
			// sizeComboBox
			// 
			resources.ApplyResources(this.sizeComboBox, "sizeComboBox");
			this.sizeComboBox.Name = "sizeComboBox";
			this.sizeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.sizeComboBox.SelectedIndexChanged += new System.EventHandler(this.SizeComboBox_TextChanged);
			// 
			// colorComboBox1
			// 
			this.colorComboBox1.BoxOnly = false;
			resources.ApplyResources(this.colorComboBox1, "colorComboBox1");
			this.colorComboBox1.Name = "colorComboBox1";
			// 
			// enableViewportNamePrintCheckBox
			// 
			this.enableViewportNamePrintCheckBox.Checked = true;
			this.enableViewportNamePrintCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.enableViewportNamePrintCheckBox, "enableViewportNamePrintCheckBox");
			this.enableViewportNamePrintCheckBox.Name = "enableViewportNamePrintCheckBox";
			this.enableViewportNamePrintCheckBox.UseVisualStyleBackColor = true;
			this.enableViewportNamePrintCheckBox.CheckedChanged += new System.EventHandler(this.EnableViewportNamePrintCheckBox_CheckedChanged);
			// 
			// enablePrintGroupBox
			// 
			this.enablePrintGroupBox.Controls.Add(this.widthComboBox);
			this.enablePrintGroupBox.Controls.Add(this.colorComboBox2);
			this.enablePrintGroupBox.Controls.Add(this.patternComboBox);
			resources.ApplyResources(this.enablePrintGroupBox, "enablePrintGroupBox");
			this.enablePrintGroupBox.Name = "enablePrintGroupBox";
			this.enablePrintGroupBox.TabStop = false;
			// 
			// widthComboBox
			// 
			this.widthComboBox.BoxOnly = false;
			resources.ApplyResources(this.widthComboBox, "widthComboBox");
			this.widthComboBox.Name = "widthComboBox";
			// 
			// colorComboBox2
			// 
			this.colorComboBox2.BoxOnly = false;
			resources.ApplyResources(this.colorComboBox2, "colorComboBox2");
			this.colorComboBox2.Name = "colorComboBox2";
			// 
			// patternComboBox
			// 
			this.patternComboBox.BoxOnly = false;
			resources.ApplyResources(this.patternComboBox, "patternComboBox");
			this.patternComboBox.Name = "patternComboBox";
			// 
			// enablePrintCheckBox
			// 
			this.enablePrintCheckBox.Checked = true;
			this.enablePrintCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.enablePrintCheckBox, "enablePrintCheckBox");
			this.enablePrintCheckBox.Name = "enablePrintCheckBox";
			this.enablePrintCheckBox.UseVisualStyleBackColor = true;
			this.enablePrintCheckBox.CheckedChanged += new System.EventHandler(this.EnablePrintCheckBox_CheckedChanged);
			// 
			// PrintSettingViewportExpressPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.enableViewportNamePrintCheckBox);
			this.Controls.Add(this.enablePrintCheckBox);
			this.Controls.Add(this.enableViewportNamePrintGroupBox);
			this.Controls.Add(this.enablePrintGroupBox);
			this.Name = "PrintSettingViewportExpressPanel";
			this.enableViewportNamePrintGroupBox.ResumeLayout(false);
			this.enableViewportNamePrintGroupBox.PerformLayout();
			this.enablePrintGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Copies the given format into the working setting unless it is null, then pushes it into
		/// the controls. Magnification is shown as a percent: 0.8 appears as 80. Any change
		/// handlers raised by these assignments compare against the values just copied, so font,
		/// bold and italic do not mark the format custom.
		/// </summary>
		private void ListInitText(TextFormatSetting settingSel)
		{
			if (settingSel != null)
			{
				this.textFormatSetting.Copy(settingSel);
			}
			this.fontComboBox.FamilyName = this.textFormatSetting.FamilyName;
			this.boldButton.Checked = this.textFormatSetting.Bold;
			this.italicButton.Checked = this.textFormatSetting.Italic;
			this.sizeComboBox.ValueDouble = this.textFormatSetting.TextSize;
			this.ratioComboBox.ValueDouble = 100.0 * this.textFormatSetting.Magnification;
		}

		/// <summary>
		/// Every key has a default for when it is absent, such as margin 2.0, position LeftBottom,
		/// decoration Color and print type name with scale.
		/// </summary>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			// The designer starts both check boxes checked. Reading false therefore raises
			// CheckedChanged and disables the matching group box, while reading true raises no
			// event and leaves the group enabled.
			enablePrintCheckBox.Checked = data.DatabaseSettings.GetBoolean("PrintSettingViewPort.EnablePrint", false);

			this.colorComboBox2.ColorNo = data.DatabaseSettings.GetInt16("PrintSettingViewPort.EnablePrint.Color", (short)7);
			this.widthComboBox.WidthNo = data.DatabaseSettings.GetInt16("PrintSettingViewPort.EnablePrint.PenWidth", (short)22);
			this.patternComboBox.PatternNo = data.DatabaseSettings.GetInt16("PrintSettingViewPort.EnablePrint.PenPattern", (short)1);

			enableViewportNamePrintCheckBox.Checked = data.DatabaseSettings.GetBoolean("PrintSettingViewPort.EnableViewportNamePrint", false);

			{
				// The enum maps to the two radio buttons through 0/1 flags. A value that is
				// neither of the two clears both buttons, and export then writes name with scale.
				ViewportNamePrintType v = data.DatabaseSettings.GetEnum<ViewportNamePrintType>("PrintSettingViewPort.EnableViewportNamePrint.PrintType", ViewportNamePrintType.ViewportNameAndScale);
				byte q = (v == ViewportNamePrintType.ViewportNameAndScale) ? (byte)1 : (byte)0;
				this.viewportNameAndScaleRadioButton.Checked = (q != 0);
				byte w = (v == ViewportNamePrintType.ViewportName) ? (byte)1 : (byte)0;
				this.viewportNameRadioButton.Checked = (w != 0);
			}
			this.colorComboBox1.ColorNo = data.DatabaseSettings.GetInt16("PrintSettingViewPort.EnableViewportNamePrint.Color", (short)7);

			// When no format is stored under this prefix, the default text format is loaded from
			// the local settings. Its index comes from the application settings and is 0 if
			// absent; index 2, for example, reads keys under "Default.TextFormatSettings.2.".
			if (!this.textFormatSetting.Load("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.", data.DatabaseSettings))
			{
				string path = "Default.TextFormatSettings.Index.Text";
				int index = ValleLia.Application.Settings.GetInt32(path, 0);
				this.textFormatSetting.Load("Default.TextFormatSettings." + index.ToString() + ".", data.LocalSettings);
			}
			// Passes the field itself, so Copy copies onto itself and only the push into the
			// controls has an effect.
			this.ListInitText(this.textFormatSetting);

			{
				string listType;
				ValueList vlist;

				listType = "ViewportNamePositionType";
				vlist = ValleLia.Application.ValueLists[listType];
				if (vlist != null)
				{
					// The stored enum is turned into its name, and the name's position in the
					// value list becomes the selected index.
					Alignment alignValue = data.DatabaseSettings.GetEnum<Alignment>("PrintSettingViewPort.EnableViewportNamePrint.Position", Alignment.LeftBottom);
					this.positionComboBox.SelectedIndex = vlist.IndexOfValue(alignValue.ToString());
				}
			}
			this.marginComboBox.ValueDouble = data.DatabaseSettings.GetDouble("PrintSettingViewPort.EnableViewportNamePrint.Margin", 2.0);
			{
				string listType;
				ValueList vlist;

				listType = "ViewportNameDecorationType";
				vlist = ValleLia.Application.ValueLists[listType];
				if (vlist != null)
				{
					ValleLia.Primitives.Text.DecorationType decorationValue = data.DatabaseSettings.GetEnum<ValleLia.Primitives.Text.DecorationType>("PrintSettingViewPort.EnableViewportNamePrint.Decoration", ValleLia.Primitives.Text.DecorationType.Color);
					this.decorationComboBox.SelectedIndex = vlist.IndexOfValue(decorationValue.ToString());
				}
			}
		}
		/// <summary>
		/// Writes the same keys that ImportSettings reads, taking each value from the control's
		/// current state.
		/// </summary>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			string nm;
			nm = "PrintSettingViewPort.EnablePrint";
			data.DatabaseSettings.SetBoolean(nm, enablePrintCheckBox.Checked);
			nm = "PrintSettingViewPort.EnablePrint.Color";
			data.DatabaseSettings.SetInt16(nm, this.colorComboBox2.ColorNo);
			nm = "PrintSettingViewPort.EnablePrint.PenWidth";
			data.DatabaseSettings.SetInt16(nm, this.widthComboBox.WidthNo);
			nm = "PrintSettingViewPort.EnablePrint.PenPattern";
			data.DatabaseSettings.SetInt16(nm, this.patternComboBox.PatternNo);

			nm = "PrintSettingViewPort.EnableViewportNamePrint";
			data.DatabaseSettings.SetBoolean(nm, enableViewportNamePrintCheckBox.Checked);

			// If neither radio button is checked, the default of name with scale is written.
			ViewportNamePrintType v = ViewportNamePrintType.ViewportNameAndScale;
			if (this.viewportNameAndScaleRadioButton.Checked) { v = ViewportNamePrintType.ViewportNameAndScale; }
			else if (this.viewportNameRadioButton.Checked) { v = ViewportNamePrintType.ViewportName; }
			data.DatabaseSettings.SetValue<ViewportNamePrintType>("PrintSettingViewPort.EnableViewportNamePrint.PrintType", v);

			nm = "PrintSettingViewPort.EnableViewportNamePrint.Color";
			data.DatabaseSettings.SetInt16(nm, colorComboBox1.ColorNo);
			if (this.textFormatSetting != null)
			{
				// Runs on every export, so a size that differs from the working setting marks the
				// format custom before it is saved.
				this.SizeComboBox_TextChanged(this.sizeComboBox, EventArgs.Empty);
				// The ratio box is compared by the expression that filled it, so an untouched box leaves a
				// named format as it is.
				if (this.ratioComboBox.ValueDouble != 100.0 * this.textFormatSetting.Magnification)
				{
					this.RatioComboBox_TextChanged(this.ratioComboBox, EventArgs.Empty);
				}
				this.textFormatSetting.Save("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.", data.DatabaseSettings);
			}
			{
				string listType;
				ValueList vlist;

				listType = "ViewportNamePositionType";
				vlist = ValleLia.Application.ValueLists[listType];
				if (vlist != null)
				{
					// The reverse of the import mapping: the selected index gives the list's value
					// string, which is parsed back into the enum.
					Alignment alignment = StringConvert.ToEnum<Alignment>(vlist.ValueOfIndex(this.positionComboBox.SelectedIndex));
					data.DatabaseSettings.SetValue<Alignment>("PrintSettingViewPort.EnableViewportNamePrint.Position", alignment);
				}
			}
			nm = "PrintSettingViewPort.EnableViewportNamePrint.Margin";
			data.DatabaseSettings.SetDouble(nm, this.marginComboBox.ValueDouble);
			{
				string listType;
				ValueList vlist;

				listType = "ViewportNameDecorationType";
				vlist = ValleLia.Application.ValueLists[listType];
				if (vlist != null)
				{
					ValleLia.Primitives.Text.DecorationType decorationType = StringConvert.ToEnum<ValleLia.Primitives.Text.DecorationType>(vlist.ValueOfIndex(this.decorationComboBox.SelectedIndex));
					data.DatabaseSettings.SetValue<ValleLia.Primitives.Text.DecorationType>("PrintSettingViewPort.EnableViewportNamePrint.Decoration", decorationType);
				}
			}
		}
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		/// <summary>
		/// The frame controls are enabled only while printing is checked.
		/// </summary>
		private void EnablePrintCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			enablePrintGroupBox.Enabled = enablePrintCheckBox.Checked;
			
		}
		/// <summary>
		/// The name text controls are enabled only while name printing is checked.
		/// </summary>
		private void EnableViewportNamePrintCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			enableViewportNamePrintGroupBox.Enabled = enableViewportNamePrintCheckBox.Checked;
			
		}
		/// <summary>
		/// An edit that actually changes the font marks the format custom and clears its name, so
		/// the saved setting no longer refers to a named format. An unchanged value leaves both as
		/// they are. The bold, italic, size and ratio handlers follow the same rule.
		/// </summary>
		private void FontComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.textFormatSetting.FamilyName != this.fontComboBox.FamilyName)
			{
				this.textFormatSetting.Custom = true;
				this.textFormatSetting.FormatName = "";
			}
			this.textFormatSetting.FamilyName = this.fontComboBox.FamilyName;
			
		}
		private void BoldButton_CheckedChange(object sender, System.EventArgs e)
		{
			TextFormatSetting settings = this.textFormatSetting;
			if (settings.Bold != this.boldButton.Checked)
			{
				this.textFormatSetting.Custom = true;
				this.textFormatSetting.FormatName = "";
			}
			this.textFormatSetting.Bold = this.boldButton.Checked;
			
		}
		private void ItalicButton_CheckedChange(object sender, System.EventArgs e)
		{
			TextFormatSetting settings = this.textFormatSetting;
			if (settings.Italic != this.italicButton.Checked)
			{
				this.textFormatSetting.Custom = true;
				this.textFormatSetting.FormatName = "";
			}
			this.textFormatSetting.Italic = this.italicButton.Checked;
			
		}
		/// <summary>
		/// This is wired to SelectedIndexChanged; text typed without choosing a list item reaches the
		/// setting when the settings are exported, which calls it too.
		/// </summary>
		private void SizeComboBox_TextChanged(object sender, System.EventArgs e)
		{
			if (this.textFormatSetting.TextSize != this.sizeComboBox.ValueDouble)
			{
				this.textFormatSetting.Custom = true;
				this.textFormatSetting.FormatName = "";
			}
			this.textFormatSetting.TextSize = this.sizeComboBox.ValueDouble;
			
		}
		/// <summary>
		/// Converts the percent in the box into a magnification factor: 80 becomes 0.8. The handler
		/// is wired to SelectedIndexChanged, so a typed ratio reaches the setting only through
		/// ExportSettings.
		/// </summary>
		private void RatioComboBox_TextChanged(object sender, System.EventArgs e)
		{
			TextFormatSetting settings = this.textFormatSetting;
			if (settings.Magnification != (0.01 * this.ratioComboBox.ValueDouble))
			{
				this.textFormatSetting.Custom = true;
				this.textFormatSetting.FormatName = "";
			}
			this.textFormatSetting.Magnification = 0.01 * this.ratioComboBox.ValueDouble;
			
		}
	}
}
