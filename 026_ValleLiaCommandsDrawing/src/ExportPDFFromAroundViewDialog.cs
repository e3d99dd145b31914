/*
 * A modal PDF export dialog laid out in code. InitializeComponent stacks labelled rows and check
 * boxes from top to bottom through AddRow and AddCheckBox, which advance a shared y, and sizes the
 * form from the final y. The paper combo box always has the around-view size as item 0, followed
 * by five fixed landscape sizes. SetPaperItems rebuilds that list whenever the first label
 * changes. Callers set the dialog's state through its properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// アラウンドビューを PDF 形式で保存するときの設定ダイアログ: 用紙サイズ (アラウンドビューのサイズ
	/// または定形の用紙)、色、描画の指定、品質、フォントの内包、パスワードと権限、保存後に開くか。
	/// 図面ごとの指定は LoadBackup/SaveBackup で図面の設定に、品質と出力の指定は
	/// AcquireParameters/UpdateParameters で Parameters に残す。
	/// </summary>
	public class ExportPDFFromAroundViewDialog : Form
	{
		/// <summary>
		/// BACKUP keys hold the paper, colour and drawing flags. KEY keys hold the quality, font,
		/// permission and open-file flags.
		/// </summary>
		private const string BACKUP = "Cmd.Drawing.ExportPDFFromAroundViewDialog.";
		private const string KEY = "Dialog.Drawing.ExportPDFFromAroundViewDialog.";

		/// <summary>印刷の色</summary>
		public enum PrintColorTypes
		{
			Color,		// カラー
			Black,		// 白黒
			GrayScale,	// グレースケール
		}

		// 定形の用紙 (mm、横置き)。項目 0 はアラウンドビューのサイズ
		private static readonly string[] paperNames = { "A4", "A3", "A2", "A1", "A0" };
		/// <summary>
		/// Kept in step with paperNames. Combo box item i + 1 is paperSizes[i], which PaperSize
		/// relies on.
		/// </summary>
		private static readonly SizeF[] paperSizes = {
			new SizeF(297, 210), new SizeF(420, 297), new SizeF(594, 420), new SizeF(841, 594), new SizeF(1189, 841) };

		private TextBox textBoxFilename;
		private ComboBox comboBoxPaperSize;
		private ComboBox comboBoxPrintColor;
		private CheckBox checkBoxPaint;
		private CheckBox checkBoxFlowDirection;
		private CheckBox checkBoxScalePen;
		private CheckBox checkBoxNotUseNonSearchLayerColor;
		private CheckBox checkBoxOriginalColorExternalLayer;
		private CheckBox checkBoxFloating;
		private CheckBox checkBoxMicrofigure;
		private NumericUpDown numericDivide;
		private NumericUpDown numericDigits;
		private NumericUpDown numericImagePrecision;
		private CheckBox checkBoxEmbedFont;
		private TextBox textBoxPassword;
		private CheckBox checkBoxPermission;
		private CheckBox checkBoxOpenFile;
		private Button okButton;
		private Button cancelButton;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Label of paper item 0 until SetCurrentPaperSizeName replaces it.
		/// </summary>
		private string currentPaperSizeName = global::ValleLia.Commands.Drawing.LanguageText.ExportPDFFromAroundViewDialog.ValueListItem01;

		public ExportPDFFromAroundViewDialog()
		{
			// On any failure while building, the form is disposed and the exception rethrown, so
			// no half-built form stays alive.
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				this.comboBoxPrintColor.Items.AddRange(new object[] { "カラー", "白黒", "グレースケール" });
				// The items follow the PrintColorTypes order, so the selected index casts directly
				// to the enum.
				this.comboBoxPrintColor.SelectedIndex = 0;
				SetPaperItems();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			int y = 10;
			this.textBoxFilename = new TextBox();
			this.textBoxFilename.ReadOnly = true;
			AddRow("ファイル名", this.textBoxFilename, ref y);
			this.comboBoxPaperSize = new ComboBox();
			this.comboBoxPaperSize.DropDownStyle = ComboBoxStyle.DropDownList;
			AddRow("用紙サイズ", this.comboBoxPaperSize, ref y);
			this.comboBoxPrintColor = new ComboBox();
			this.comboBoxPrintColor.DropDownStyle = ComboBoxStyle.DropDownList;
			AddRow("印刷の色", this.comboBoxPrintColor, ref y);
			this.checkBoxPaint = AddCheckBox("塗りつぶしを出力する", true, ref y);
			this.checkBoxFlowDirection = AddCheckBox("流れ方向を表示する", false, ref y);
			this.checkBoxScalePen = AddCheckBox("線幅を縮尺に合わせる", true, ref y);
			this.checkBoxNotUseNonSearchLayerColor = AddCheckBox("検索対象外レイヤーの色を使わない", false, ref y);
			this.checkBoxOriginalColorExternalLayer = AddCheckBox("外部参照レイヤーを元の色で出力しない", true, ref y);
			this.checkBoxFloating = AddCheckBox("垂れ下がり線分を出力する", false, ref y);
			this.checkBoxMicrofigure = AddCheckBox("微小な図形を出力する", false, ref y);
			this.numericDivide = new NumericUpDown();
			this.numericDivide.Minimum = 1;
			this.numericDivide.Maximum = 5;
			this.numericDivide.Value = 3;
			AddRow("曲面の分割", this.numericDivide, ref y);
			this.numericDigits = new NumericUpDown();
			this.numericDigits.Minimum = 0;
			this.numericDigits.Maximum = 5;
			this.numericDigits.Value = 2;
			AddRow("図形の精度(桁)", this.numericDigits, ref y);
			this.numericImagePrecision = new NumericUpDown();
			this.numericImagePrecision.Minimum = 1;
			this.numericImagePrecision.Maximum = 5;
			this.numericImagePrecision.Value = 2;
			AddRow("イメージの精度", this.numericImagePrecision, ref y);
			this.checkBoxEmbedFont = AddCheckBox("フォントを埋め込む", false, ref y);
			this.textBoxPassword = new TextBox();
			this.textBoxPassword.UseSystemPasswordChar = true;
			AddRow("パスワード", this.textBoxPassword, ref y);
			this.checkBoxPermission = AddCheckBox("印刷と内容のコピーを許可する", true, ref y);
			this.checkBoxOpenFile = AddCheckBox("保存後にファイルを開く", false, ref y);
			y += 8;
			this.okButton = new Button();
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(190, y);
			this.okButton.Size = new Size(80, 26);
			this.okButton.Text = "OK";
			this.cancelButton = new Button();
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(276, y);
			this.cancelButton.Size = new Size(80, 26);
			this.cancelButton.Text = "キャンセル";
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(366, y + 36);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportPDFFromAroundViewDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "PDF形式で保存";
			this.ResumeLayout(false);
		}

		private void AddRow(string label, Control control, ref int y)
		{
			Label text = new Label();
			text.AutoSize = true;
			text.Location = new Point(10, y + 3);
			text.Text = label;
			control.Location = new Point(130, y);
			control.Size = new Size(226, 20);
			this.Controls.Add(text);
			this.Controls.Add(control);
			y += 28;
		}

		/// <summary>
		/// Check boxes start at x 10 and advance y by 24, less than a labelled row.
		/// </summary>
		private CheckBox AddCheckBox(string text, bool check, ref int y)
		{
			CheckBox checkBox = new CheckBox();
			checkBox.AutoSize = true;
			checkBox.Checked = check;
			checkBox.Location = new Point(10, y);
			checkBox.Text = text;
			this.Controls.Add(checkBox);
			y += 24;
			return checkBox;
		}

		private void SetPaperItems()
		{
			// The old index is kept so that rebuilding the list after a label change keeps the
			// chosen paper. At construction the index is -1, so item 0 is chosen.
			int index = this.comboBoxPaperSize.SelectedIndex;
			this.comboBoxPaperSize.Items.Clear();
			this.comboBoxPaperSize.Items.Add(currentPaperSizeName);
			for (int i = 0; i < paperNames.Length; i++)
			{
				// For example, item 2 reads "A3 (420 x 297 mm)".
				this.comboBoxPaperSize.Items.Add(string.Format("{0} ({1} x {2} mm)", paperNames[i], paperSizes[i].Width, paperSizes[i].Height));
			}
			this.comboBoxPaperSize.SelectedIndex = (index >= 0 && index < this.comboBoxPaperSize.Items.Count) ? index : 0;
		}

		/// <summary>
		/// 項目 0 (アラウンドビューのサイズ) の表示名、たとえば "420 x 297 mm"
		/// </summary>
		public void SetCurrentPaperSizeName(string name)
		{
			currentPaperSizeName = name;
			SetPaperItems();
		}

		/// <summary>保存するファイル名を示す</summary>
		public void SetFilename(string fileName)
		{
			this.textBoxFilename.Text = fileName;
		}

		/// <summary>用紙サイズ (mm)。アラウンドビューのサイズなら SizeF.Empty</summary>
		public SizeF PaperSize
		{
			get
			{
				int index = this.comboBoxPaperSize.SelectedIndex;
				// Index 0, or -1 with nothing selected, returns SizeF.Empty. Index 2 returns
				// paperSizes[1], 420 x 297.
				return (index >= 1 && index <= paperSizes.Length) ? paperSizes[index - 1] : SizeF.Empty;
			}
			set
			{
				// IndexOf compares SizeF values for equality, so only an exact standard size
				// selects its item. Any other size, including SizeF.Empty, selects item 0.
				int index = Array.IndexOf(paperSizes, value);
				this.comboBoxPaperSize.SelectedIndex = index >= 0 ? index + 1 : 0;
			}
		}

		/// <summary>印刷の色</summary>
		public PrintColorTypes PrintColor
		{
			// Max with 0 maps no selection (-1) to Color.
			get { return (PrintColorTypes)System.Math.Max(0, this.comboBoxPrintColor.SelectedIndex); }
			set { this.comboBoxPrintColor.SelectedIndex = (int)value; }
		}

		/// <summary>
		/// new hides the Paint event inherited from Control. Through this type, Paint is the fill
		/// flag.
		/// </summary>
		public new bool Paint { get { return this.checkBoxPaint.Checked; } set { this.checkBoxPaint.Checked = value; } }
		public bool IsDrawFlowDirection { get { return this.checkBoxFlowDirection.Checked; } set { this.checkBoxFlowDirection.Checked = value; } }
		public bool ScalePen { get { return this.checkBoxScalePen.Checked; } set { this.checkBoxScalePen.Checked = value; } }
		public bool NotUseNonSearchLayerColor { get { return this.checkBoxNotUseNonSearchLayerColor.Checked; } set { this.checkBoxNotUseNonSearchLayerColor.Checked = value; } }
		public bool IsPrintOriginalColorExternalLayer { get { return this.checkBoxOriginalColorExternalLayer.Checked; } set { this.checkBoxOriginalColorExternalLayer.Checked = value; } }
		public bool IsPrintFloating { get { return this.checkBoxFloating.Checked; } set { this.checkBoxFloating.Checked = value; } }
		public bool Microfigure { get { return this.checkBoxMicrofigure.Checked; } set { this.checkBoxMicrofigure.Checked = value; } }
		/// <summary>曲面の分割の細かさ</summary>
		public int Divide { get { return (int)this.numericDivide.Value; } set { this.numericDivide.Value = Clamp(value, this.numericDivide); } }
		/// <summary>図形の座標の桁数</summary>
		public int Digits { get { return (int)this.numericDigits.Value; } set { this.numericDigits.Value = Clamp(value, this.numericDigits); } }
		/// <summary>イメージの精度</summary>
		public int ImagePrecision { get { return (int)this.numericImagePrecision.Value; } set { this.numericImagePrecision.Value = Clamp(value, this.numericImagePrecision); } }
		public bool EmbedFont { get { return this.checkBoxEmbedFont.Checked; } set { this.checkBoxEmbedFont.Checked = value; } }
		/// <summary>PDF のパスワード。空ならなし (null)</summary>
		public string Password { get { return string.IsNullOrEmpty(this.textBoxPassword.Text) ? null : this.textBoxPassword.Text; } }
		/// <summary>パスワード欄の文字列そのもの</summary>
		public string RawPassword { get { return this.textBoxPassword.Text; } set { this.textBoxPassword.Text = passwordEnabled ? value ?? string.Empty : string.Empty; } }
		/// <summary>
		/// While this is false, assigning RawPassword empties the box instead of taking the value.
		/// A null value with the flag true also gives an empty box.
		/// </summary>
		private bool passwordEnabled = true;
		/// <summary>パスワードを付けるか: 欄が空でないとき。false を設定すると欄を空にする</summary>
		public bool EnabledPassword
		{
			// The getter reflects the box content, not the flag the setter stores: EnabledPassword
			// = true with an empty box still reads false.
			get { return this.textBoxPassword.Text.Length > 0; }
			set { passwordEnabled = value; if (!value) this.textBoxPassword.Text = string.Empty; }
		}

		/// <summary>
		/// 保存せず設定だけを編集する使い方 (PDF の自動出力の設定): ファイル名と保存後に開く指定は使わない
		/// </summary>
		public void EnableSettingMode()
		{
			this.textBoxFilename.Enabled = false;
			this.checkBoxOpenFile.Enabled = false;
		}

		/// <summary>
		/// Rebro To Go への出力の設定: 設定だけを編集し、用紙とパスワードは使わない
		/// </summary>
		public void EnableRebroToGoMode()
		{
			EnableSettingMode();
			this.comboBoxPaperSize.Enabled = false;
			this.textBoxPassword.Enabled = false;
		}
		/// <summary>パスワードで開いた読み手に印刷とコピーを許す場合に true</summary>
		public bool Permission { get { return this.checkBoxPermission.Checked; } set { this.checkBoxPermission.Checked = value; } }
		public bool OpenFile { get { return this.checkBoxOpenFile.Checked; } set { this.checkBoxOpenFile.Checked = value; } }

		/// <summary>
		/// 図面ごとの指定 (用紙、色、描画) を図面の設定から読む
		/// </summary>
		public void LoadBackup(SettingsProvider settings)
		{
			// A stored index out of range, such as 9 when there are six items, falls back to item
			// 0.
			int paper = settings.GetInt32(BACKUP + "PaperSize", 0);
			this.comboBoxPaperSize.SelectedIndex = (paper >= 0 && paper < this.comboBoxPaperSize.Items.Count) ? paper : 0;
			this.PrintColor = settings.GetEnum<PrintColorTypes>(BACKUP + "PrintColor", PrintColorTypes.Color);
			this.checkBoxPaint.Checked = settings.GetBoolean(BACKUP + "Paint", true);
			this.checkBoxFlowDirection.Checked = settings.GetBoolean(BACKUP + "FlowDirection", false);
			this.checkBoxScalePen.Checked = settings.GetBoolean(BACKUP + "ScalePen", true);
			this.checkBoxNotUseNonSearchLayerColor.Checked = settings.GetBoolean(BACKUP + "NotUseNonSearchLayerColor", false);
			this.checkBoxOriginalColorExternalLayer.Checked = settings.GetBoolean(BACKUP + "OriginalColorExternalLayer", true);
			this.checkBoxFloating.Checked = settings.GetBoolean(BACKUP + "Floating", false);
		}

		/// <summary>
		/// 図面ごとの指定を図面の設定に書く
		/// </summary>
		public void SaveBackup(SettingsProvider settings)
		{
			// Stores the raw index, so the around-view size is saved as 0 and A3 as 2. LoadBackup
			// reads the same index back.
			settings.set_Int32(BACKUP + "PaperSize", this.comboBoxPaperSize.SelectedIndex);
			settings.SetValue<PrintColorTypes>(BACKUP + "PrintColor", this.PrintColor);
			settings.set_Boolean(BACKUP + "Paint", this.Paint);
			settings.set_Boolean(BACKUP + "FlowDirection", this.IsDrawFlowDirection);
			settings.set_Boolean(BACKUP + "ScalePen", this.ScalePen);
			settings.set_Boolean(BACKUP + "NotUseNonSearchLayerColor", this.NotUseNonSearchLayerColor);
			settings.set_Boolean(BACKUP + "OriginalColorExternalLayer", this.IsPrintOriginalColorExternalLayer);
			settings.set_Boolean(BACKUP + "Floating", this.IsPrintFloating);
		}

		/// <summary>
		/// 品質と出力の指定を Parameters から読む
		/// </summary>
		public void AcquireParameters()
		{
			var parameters = ValleLia.Application.Parameters;
			// Stored values pass through Clamp, so a saved value outside a box's range is pulled
			// to the nearest bound instead of throwing.
			this.numericDivide.Value = Clamp(parameters.GetInt32(KEY + "Divide", 3), this.numericDivide);
			this.numericDigits.Value = Clamp(parameters.GetInt32(KEY + "Digits", 2), this.numericDigits);
			this.numericImagePrecision.Value = Clamp(parameters.GetInt32(KEY + "ImagePrecision", 2), this.numericImagePrecision);
			this.checkBoxMicrofigure.Checked = parameters.GetBoolean(KEY + "Microfigure", false);
			this.checkBoxEmbedFont.Checked = parameters.GetBoolean(KEY + "EmbedFont", false);
			this.checkBoxPermission.Checked = parameters.GetBoolean(KEY + "Permission", true);
			this.checkBoxOpenFile.Checked = parameters.GetBoolean(KEY + "OpenFile", false);
		}

		/// <summary>
		/// 品質と出力の指定を Parameters に書く
		/// </summary>
		public void UpdateParameters()
		{
			var parameters = ValleLia.Application.Parameters;
			// The values come from the spin boxes, so what AcquireParameters reads back later is
			// within range.
			parameters.set_Int32(KEY + "Divide", this.Divide);
			parameters.set_Int32(KEY + "Digits", this.Digits);
			parameters.set_Int32(KEY + "ImagePrecision", this.ImagePrecision);
			parameters.set_Boolean(KEY + "Microfigure", this.Microfigure);
			parameters.set_Boolean(KEY + "EmbedFont", this.EmbedFont);
			parameters.set_Boolean(KEY + "Permission", this.Permission);
			parameters.set_Boolean(KEY + "OpenFile", this.OpenFile);
		}

		/// <summary>
		/// Returns value limited to the box's Minimum and Maximum. With Divide's range of 1 to 5, 0
		/// gives 1 and 9 gives 5. This avoids the exception that NumericUpDown throws when Value is
		/// set out of range.
		/// </summary>
		private static decimal Clamp(int value, NumericUpDown box)
		{
			return System.Math.Min(box.Maximum, System.Math.Max(box.Minimum, value));
		}
	}
}
