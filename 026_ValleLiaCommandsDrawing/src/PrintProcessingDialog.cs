/*
 * Collects the print command's settings and works out where the print range lands on the paper.
 * Choosing a printer reads its papers and hard margins once per printer name into a static cache.
 * Every other setting change runs OnSettingChanged, which recomputes ScalePer, redraws the preview
 * and raises InvalidateEntity. The command supplies layouts, sizes and stored values through
 * AddPlan, PlanSizes and SetBackup, and reads results through the properties and GetBackup. OK
 * writes printer, paper, orientation and copies into PrintDocument.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

using RectangleF = System.Drawing.RectangleF;
using PointF = System.Drawing.PointF;
using SizeF = System.Drawing.SizeF;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The print command's dialog: printer, paper, orientation, scale, place of the print range on
	/// the paper, copies, colour options and the layouts to print, with a preview drawn by the
	/// command. Lengths are in mm; the printer's paper sizes are in hundredths of an inch.
	/// </summary>
	public class PrintProcessingDialog : Form
	{
		/// <summary>Handles of the print range (and its place on the paper).</summary>
		public enum MoveTypes
		{
			/// <summary>
			/// The values run row by row from top left to bottom right, the same order as the
			/// position combo box's items. So a selected index casts straight to a value, and C is
			/// 4.
			/// </summary>
			LT, T, RT, L, C, R, LB, B, RB
		}

		/// <summary>What a printer offered when it was last read, kept per printer name.</summary>
		public class PrinterSettingsBuffer
		{
			public PrinterSettings.PaperSourceCollection PaperSources;
			public PaperSource PaperSource;
			public PrinterSettings.PaperSizeCollection PaperSizes;
			public PaperSize PaperSize;
			public SizeF HardMargin;
			public PointF Offset;
		}

		/// <summary>
		/// Static, so the papers and margins read for a printer are reused by every later dialog.
		/// ReadPrinter creates it on first use.
		/// </summary>
		public static Dictionary<string, PrinterSettingsBuffer> PrinterSettingsBuffers { get; set; }

		/// <summary>Opens the pen width/colour table of printing; the local settings are saved on OK.</summary>
		public static void ShowPrintProcessingPenSettingDialog(Form owner)
		{
			var data = Application.LocalSettingsData.GetData(false);
			using (var dialog = new PrintProcessingPenSettingDialog(data.PrintPenWidths, data.PrintPenColors)) {
				if (Application.ModalDialog.Show(dialog, owner) == DialogResult.OK) {
					Application.LocalSettingsData.Save();
				}
			}
		}

		/// <summary>
		/// Stored in PrintLayoutData.ScaleType. Scale type index 0 maps to Fit, 1 to Percent and 2
		/// to Viewport.
		/// </summary>
		private const string ScaleTypeFit = "Fit";
		private const string ScaleTypePercent = "Percent";
		private const string ScaleTypeViewport = "Viewport";

		private ComboBox printerComboBox = new ComboBox();
		private ComboBox paperComboBox = new ComboBox();
		private RadioButton portraitRadioButton = new RadioButton();
		private RadioButton landscapeRadioButton = new RadioButton();
		private ComboBox scaleTypeComboBox = new ComboBox();
		private NumericUpDown scaleUpDown = new NumericUpDown();
		private ComboBox positionComboBox = new ComboBox();
		private NumericUpDown countUpDown = new NumericUpDown();
		private CheckBox colorCheckBox = new CheckBox();
		private CheckBox paintCheckBox = new CheckBox();
		private CheckBox penScaleCheckBox = new CheckBox();
		private CheckBox flowDirectionCheckBox = new CheckBox();
		private CheckBox archiBaseLineCheckBox = new CheckBox();
		private CheckBox floatingCheckBox = new CheckBox();
		private CheckBox nonSearchColorCheckBox = new CheckBox();
		private CheckBox externalColorCheckBox = new CheckBox();
		private CheckedListBox planListBox = new CheckedListBox();
		private PictureBox previewBox = new PictureBox();
		private Button penButton = new Button();
		private Button resetButton = new Button();
		private Button okButton = new Button();
		private Button cancelButton = new Button();

		private readonly List<Layout> plans = new List<Layout>();
		/// <summary>
		/// While set, OnSettingChanged returns at once. It is set while the paper list is refilled
		/// and while stored values are applied.
		/// </summary>
		private bool updating;
		private MoveTypes position = MoveTypes.C;
		/// <summary>
		/// Null until ReadPrinter has run for a selected printer; until then MarginSize and Offset
		/// are empty.
		/// </summary>
		private PrinterSettingsBuffer printer;

		public PrintProcessing CmdPrintProcessing { get; set; }
		public PrintDocument PrintDocument { get; set; }
		public event EventHandler InvalidateEntity;
		/// <summary>Index 0 the layout (or the viewport bar's range), then its viewports.</summary>
		public List<RectangleF> PlanSizes { get; set; }
		public Dictionary<int, Point2DArrayArray> PlanRangeEdgeDict { get; set; }
		public Dictionary<int, Point2DArrayArray> PlanHollowDict { get; set; }
		/// <summary>1 / the current viewport's scale, for the "viewport scale" print scale.</summary>
		public double ViewportScale { get; set; } = 1.0;
		/// <summary>The print range on the layout (mm); a fitted scale follows it.</summary>
		public RectangleF PrintSize
		{
			get { return printSize; }
			set {
				printSize = value;
				// Only the scale is recomputed here; the preview is not redrawn.
				UpdateScale();
			}
		}
		private RectangleF printSize;
		/// <summary>
		/// Every OnSettingChanged sets it; this class never clears it.
		/// </summary>
		public bool PaperSizeChanged { get; set; }

		public double ScalePer { get; private set; } = 100.0;
		public bool IsLandscape { get { return landscapeRadioButton.Checked; } }
		public bool IsColorForOutputData { get { return colorCheckBox.Checked; } }
		public bool IsPaint { get { return paintCheckBox.Checked; } }
		public bool IsChangePenScale { get { return penScaleCheckBox.Checked; } }
		public bool IsDrawFlowDirection { get { return flowDirectionCheckBox.Checked; } }
		public bool IsFitArchiBaseLine { get { return archiBaseLineCheckBox.Checked; } }
		public bool IsPrintFloating { get { return floatingCheckBox.Checked; } }
		public bool IsPrintOriginalColorNonSearchLayer { get { return nonSearchColorCheckBox.Checked; } }
		public bool IsPrintOriginalColorExternalLayer { get { return externalColorCheckBox.Checked; } }
		public int PrintCount { get { return (int)countUpDown.Value; } }
		/// <summary>The driver makes the copies when the printer can (it takes more than one copy).</summary>
		public bool IsPrintDriverCount
		{
			// Example: 3 copies on a printer with MaximumCopies 99 gives true. One copy, or 3
			// copies with MaximumCopies 1, gives false.
			get { return PrintDocument != null && PrintDocument.PrinterSettings.MaximumCopies >= PrintCount && PrintCount > 1; }
		}

		/// <summary>The paper of the chosen printer (hundredths of an inch, portrait).</summary>
		public PaperSize PaperSize
		{
			get {
				var size = paperComboBox.SelectedItem as PaperSize;
				return size ?? new PaperSize("A4", 827, 1169);
			}
		}

		/// <summary>The printer's unprintable margin on each side (mm).</summary>
		public SizeF MarginSize
		{
			get { return printer != null ? printer.HardMargin : SizeF.Empty; }
		}

		/// <summary>The printer's own shift of the page (mm).</summary>
		public PointF Offset
		{
			get { return printer != null ? printer.Offset : PointF.Empty; }
		}

		/// <summary>The printable part of the paper as oriented (mm), from the top left corner.</summary>
		public RectangleF PaperBounds
		{
			get {
				var margin = MarginSize;
				// Landscape swaps the sides, and 0.254 turns hundredths of an inch into mm.
				// Example: A4 landscape with a 4.2 mm margin gives 296.9 - 8.4 = 288.5 by 210.1 -
				// 8.4 = 201.7 mm. Max keeps a margin wider than the paper from giving a negative
				// size.
				var width = (IsLandscape ? PaperSize.Height : PaperSize.Width) * 0.254F;
				var height = (IsLandscape ? PaperSize.Width : PaperSize.Height) * 0.254F;
				return new RectangleF(0, 0, System.Math.Max(0, width - 2 * margin.Width), System.Math.Max(0, height - 2 * margin.Height));
			}
		}

		/// <summary>
		/// The minus of the print range's place on the printable paper (mm from its top left), as
		/// the print origin and clip take it.
		/// </summary>
		public PointF PositionOffset
		{
			get {
				var paper = PaperBounds;
				var rate = ScalePer / 100.0;
				var freeX = paper.Width - PrintSize.Width * rate;
				var freeY = paper.Height - PrintSize.Height * rate;
				double x = 0, y = 0;
				switch (position) {
					case MoveTypes.T: case MoveTypes.C: case MoveTypes.B: x = freeX * 0.5; break;
					case MoveTypes.RT: case MoveTypes.R: case MoveTypes.RB: x = freeX; break;
				}
				switch (position) {
					case MoveTypes.L: case MoveTypes.C: case MoveTypes.R: y = freeY * 0.5; break;
					case MoveTypes.LB: case MoveTypes.B: case MoveTypes.RB: y = freeY; break;
				}
				// Left columns take none of the free space, middle columns half and right columns
				// all of it; rows work the same way. Example: 288.5 mm printable, a 200 mm range
				// at 100 % and C give 88.5 free and x = 44.25, returned as -44.25. Free space goes
				// negative when the scaled range is larger than the paper.
				return new PointF((float)-x, (float)-y);
			}
		}

		/// <summary>The whole paper laid over the layout (layout mm, Y up), around the print range.</summary>
		public RectangleF PreviewPaperSize
		{
			get {
				var rate = ScalePer / 100.0;
				// A zero rate would divide by zero below, so an empty rectangle is returned
				// instead.
				if (rate <= 0) {
					return RectangleF.Empty;
				}
				var margin = MarginSize;
				var offset = PositionOffset;
				var width = (IsLandscape ? PaperSize.Height : PaperSize.Width) * 0.254;
				var height = (IsLandscape ? PaperSize.Width : PaperSize.Height) * 0.254;
				// Paper mm become layout mm by dividing by the rate. Example: rate 0.5, place
				// 44.25 and margin 4.2 put the paper's left edge (44.25 + 4.2) / 0.5 = 96.9 mm
				// left of the range, and the paper is 593.9 wide.
				var left = PrintSize.X - (-offset.X + margin.Width) / rate;
				// With Y up, the range's Bottom is its upper edge. So the paper's top lies above
				// it, and the rectangle's Y is that top less the scaled height.
				var top = PrintSize.Bottom + (-offset.Y + margin.Height) / rate;
				return new RectangleF((float)left, (float)(top - height / rate), (float)(width / rate), (float)(height / rate));
			}
		}

		public PrintProcessingDialog()
		{
			Text = "印刷";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(640, 420);

			int y = 12;
			AddRow("プリンター", printerComboBox, ref y);
			AddRow("用紙", paperComboBox, ref y);
			portraitRadioButton.Text = "縦";
			portraitRadioButton.SetBounds(110, y, 60, 22);
			landscapeRadioButton.Text = "横";
			landscapeRadioButton.SetBounds(180, y, 60, 22);
			landscapeRadioButton.Checked = true;
			Controls.Add(portraitRadioButton);
			Controls.Add(landscapeRadioButton);
			y += 28;
			scaleTypeComboBox.Items.AddRange(new object[] { "用紙に合わせる", "倍率 (%)", "ビューポートの縮尺" });
			AddRow("倍率", scaleTypeComboBox, ref y);
			scaleUpDown.DecimalPlaces = 1;
			scaleUpDown.Minimum = 1;
			scaleUpDown.Maximum = 1000;
			scaleUpDown.Value = 100;
			AddRow("%", scaleUpDown, ref y);
			positionComboBox.Items.AddRange(new object[] { "左上", "上", "右上", "左", "中央", "右", "左下", "下", "右下" });
			AddRow("位置", positionComboBox, ref y);
			countUpDown.Minimum = 1;
			countUpDown.Maximum = 999;
			AddRow("部数", countUpDown, ref y);
			AddCheck(colorCheckBox, "カラー印刷", ref y);
			AddCheck(paintCheckBox, "塗りつぶし", ref y);
			AddCheck(penScaleCheckBox, "線幅を倍率に合わせる", ref y);
			AddCheck(flowDirectionCheckBox, "流れ方向を印刷", ref y);
			AddCheck(archiBaseLineCheckBox, "建築基準線を範囲に合わせる", ref y);
			AddCheck(floatingCheckBox, "フローティングを印刷", ref y);
			AddCheck(nonSearchColorCheckBox, "検索対象外レイヤーを元の色で印刷", ref y);
			AddCheck(externalColorCheckBox, "外部参照レイヤーを元の色で印刷", ref y);
			colorCheckBox.Checked = true;
			paintCheckBox.Checked = true;

			planListBox.SetBounds(330, 12, 298, 110);
			planListBox.CheckOnClick = true;
			previewBox.SetBounds(330, 130, 298, 240);
			previewBox.BorderStyle = BorderStyle.FixedSingle;
			Controls.Add(planListBox);
			Controls.Add(previewBox);

			penButton.Text = "ペン設定...";
			penButton.SetBounds(12, 384, 100, 26);
			resetButton.Text = "リセット";
			resetButton.SetBounds(120, 384, 90, 26);
			okButton.Text = "印刷";
			okButton.SetBounds(444, 384, 90, 26);
			okButton.DialogResult = DialogResult.OK;
			cancelButton.Text = "キャンセル";
			cancelButton.SetBounds(538, 384, 90, 26);
			cancelButton.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { penButton, resetButton, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;

			printerComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			paperComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			paperComboBox.DisplayMember = "PaperName";
			scaleTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			positionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			scaleTypeComboBox.SelectedIndex = 0;
			positionComboBox.SelectedIndex = (int)MoveTypes.C;
			// Printers are only listed here. OnLoad chooses one, and that choice triggers the
			// first ReadPrinter.
			foreach (string name in PrinterSettings.InstalledPrinters) {
				printerComboBox.Items.Add(name);
			}

			printerComboBox.SelectedIndexChanged += (s, e) => { ReadPrinter(); OnSettingChanged(); };
			paperComboBox.SelectedIndexChanged += (s, e) => OnSettingChanged();
			landscapeRadioButton.CheckedChanged += (s, e) => OnSettingChanged();
			scaleTypeComboBox.SelectedIndexChanged += (s, e) => OnSettingChanged();
			scaleUpDown.ValueChanged += (s, e) => OnSettingChanged();
			// Max turns the -1 of an empty selection into LT.
			positionComboBox.SelectedIndexChanged += (s, e) => { position = (MoveTypes)System.Math.Max(0, positionComboBox.SelectedIndex); OnSettingChanged(); };
			// ItemCheck is raised before the item's checked state changes, so the update is
			// deferred until the new state can be read.
			planListBox.ItemCheck += (s, e) => BeginInvokeSafe(OnSettingChanged);
			previewBox.Paint += PreviewBox_Paint;
			penButton.Click += (s, e) => ShowPrintProcessingPenSettingDialog(this);
			resetButton.Click += ButtonReset_Click;
			okButton.Click += OkButton_Click;
		}

		private void AddRow(string caption, Control control, ref int y)
		{
			var label = new Label();
			label.Text = caption;
			label.SetBounds(12, y + 3, 94, 20);
			control.SetBounds(110, y, 200, 22);
			Controls.Add(label);
			Controls.Add(control);
			y += 28;
		}

		private void AddCheck(CheckBox checkBox, string caption, ref int y)
		{
			checkBox.Text = caption;
			checkBox.SetBounds(12, y, 300, 20);
			Controls.Add(checkBox);
			y += 22;
		}

		/// <summary>
		/// BeginInvoke needs a window handle, so before the handle exists the action runs at once.
		/// </summary>
		private void BeginInvokeSafe(Action action)
		{
			if (IsHandleCreated) {
				BeginInvoke(action);
			}
			else {
				action();
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Prefers the printer that PrintDocument already names, otherwise the first one
			// listed. Setting the index raises SelectedIndexChanged, and through it ReadPrinter.
			if (printerComboBox.SelectedIndex < 0 && printerComboBox.Items.Count > 0) {
				var name = PrintDocument != null ? PrintDocument.PrinterSettings.PrinterName : null;
				int index = name != null ? printerComboBox.Items.IndexOf(name) : -1;
				printerComboBox.SelectedIndex = index >= 0 ? index : 0;
			}
			OnSettingChanged();
		}

		/// <summary>Reads the chosen printer's papers and margins (once a printer, kept in PrinterSettingsBuffers).</summary>
		private void ReadPrinter()
		{
			var name = printerComboBox.SelectedItem as string;
			if (name == null) {
				return;
			}
			if (PrinterSettingsBuffers == null) {
				PrinterSettingsBuffers = new Dictionary<string, PrinterSettingsBuffer>();
			}
			// A printer name seen before reuses its buffer, so its settings are read only once.
			if (!PrinterSettingsBuffers.TryGetValue(name, out printer)) {
				printer = new PrinterSettingsBuffer();
				var settings = new PrinterSettings();
				settings.PrinterName = name;
				printer.PaperSizes = settings.PaperSizes;
				printer.PaperSources = settings.PaperSources;
				var page = settings.DefaultPageSettings;
				printer.PaperSize = page.PaperSize;
				printer.PaperSource = page.PaperSource;
				try {
					// HardMargin is a field, so its parts can be set in place. If reading the
					// margin throws, it stays zero.
					printer.HardMargin.Width = page.HardMarginX * 0.254F;
					printer.HardMargin.Height = page.HardMarginY * 0.254F;
				}
				catch (Exception) {
					// A printer that reports no hard margin prints from the paper's corner.
				}
				PrinterSettingsBuffers[name] = printer;
			}
			// The previous paper's name is kept only if a paper was really selected, because
			// PaperSize otherwise returns the A4 fallback. The new printer then gets the same
			// paper if it offers one.
			var paperName = PaperSize != null && paperComboBox.SelectedItem != null ? PaperSize.PaperName : null;
			updating = true;
			paperComboBox.Items.Clear();
			foreach (PaperSize size in printer.PaperSizes) {
				paperComboBox.Items.Add(size);
			}
			updating = false;
			SelectPaper(paperName ?? (printer.PaperSize != null ? printer.PaperSize.PaperName : null), PaperKind.A4);
		}

		/// <summary>
		/// An exact name wins at once; otherwise the first paper of the given kind, otherwise the
		/// first paper. Example: name missing and A4 at index 3 selects index 3. An empty list sets
		/// -1.
		/// </summary>
		private void SelectPaper(string name, PaperKind kind)
		{
			int found = -1;
			for (int i = 0; i < paperComboBox.Items.Count; i++) {
				var size = (PaperSize)paperComboBox.Items[i];
				if (size.PaperName == name) {
					found = i;
					break;
				}
				if (found < 0 && size.Kind == kind) {
					found = i;
				}
			}
			if (found < 0 && paperComboBox.Items.Count > 0) {
				found = 0;
			}
			paperComboBox.SelectedIndex = found;
		}

		/// <summary>Works the scale out again, redraws the preview and tells the command.</summary>
		private void OnSettingChanged()
		{
			if (updating) {
				return;
			}
			scaleUpDown.Enabled = scaleTypeComboBox.SelectedIndex == 1;
			UpdateScale();
			PaperSizeChanged = true;
			previewBox.Invalidate();
			if (InvalidateEntity != null) {
				InvalidateEntity(this, EventArgs.Empty);
			}
		}

		private void UpdateScale()
		{
			switch (scaleTypeComboBox.SelectedIndex) {
				case 0: {
						var paper = PaperBounds;
						double rate = 1.0;
						if (PrintSize.Width > 0 && PrintSize.Height > 0) {
							// The smaller ratio makes the whole range fit. Example: 288.5 by 201.7
							// mm of paper and a 400 by 300 range give min(0.721, 0.672), which is
							// 67.2 %. A range without area keeps 100 %.
							rate = System.Math.Min(paper.Width / PrintSize.Width, paper.Height / PrintSize.Height);
						}
						ScalePer = rate * 100.0;
						break;
					}
				case 2:
					ScalePer = ViewportScale * 100.0;
					break;
				// Covers percent mode, and also a scale type index of -1.
				default:
					ScalePer = (double)scaleUpDown.Value;
					break;
			}
		}

		/// <summary>The command moved a handle of the print range: the fitted scale follows it.</summary>
		public void PrintSizeChange(MoveTypes moveType)
		{
			// Only the scale and the preview follow; InvalidateEntity is not raised.
			UpdateScale();
			previewBox.Invalidate();
		}

		/// <summary>The print range back to the whole layout (or the viewport bar's range), centred.</summary>
		public void ButtonReset_Click(object sender, EventArgs e)
		{
			if (PlanSizes != null && PlanSizes.Count > 0) {
				// Takes entry 0's width and height, with the range's corner at the origin. With no
				// plan sizes, the range stays as it is.
				PrintSize = new RectangleF(0, 0, PlanSizes[0].Width, PlanSizes[0].Height);
			}
			positionComboBox.SelectedIndex = (int)MoveTypes.C;
			OnSettingChanged();
		}

		public void SetViewportBarMode()
		{
			// With the list disabled, OK does not need a checked layout.
			planListBox.Enabled = false;
		}

		public void AddPlan(Layout layout, bool selected)
		{
			plans.Add(layout);
			// plans and the list's items grow together, so index i of one is index i of the other.
			// IsSelect and the preview rely on this.
			planListBox.Items.Add(layout.Name ?? string.Empty, selected);
		}

		public int GetSelectCount()
		{
			return planListBox.CheckedIndices.Count;
		}

		public bool IsSelect(uint layoutID)
		{
			for (int i = 0; i < plans.Count; i++) {
				if (plans[i].ID == layoutID) {
					return planListBox.GetItemChecked(i);
				}
			}
			// An ID not added through AddPlan counts as not selected.
			return false;
		}

		/// <summary>The dialog's values as the layout keeps them.</summary>
		public void GetBackup(ref PrintLayoutData data)
		{
			if (data == null) {
				data = new PrintLayoutData();
			}
			data.Position = (int)position;
			data.PaperName = PaperSize.PaperName;
			data.PaperSize = PaperSize.Kind;
			data.IsLandscape = IsLandscape;
			data.PrintSize = PrintSize;
			data.ScaleType = scaleTypeComboBox.SelectedIndex == 1 ? ScaleTypePercent : scaleTypeComboBox.SelectedIndex == 2 ? ScaleTypeViewport : ScaleTypeFit;
			// Invariant culture matches the parse in SetBackup, so the value reads back the same
			// in any locale.
			data.ScaleValue1 = scaleUpDown.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
			data.ScaleValue2 = null;
		}

		/// <summary>Takes the layout's stored values; null keeps the defaults (whole range, fitted, centred).</summary>
		public void SetBackup(PrintLayoutData data)
		{
			if (data == null) {
				return;
			}
			updating = true;
			// Clamped into 0..8, so a stored 12 becomes RB. The combo box change below runs its
			// handler, but OnSettingChanged returns because updating is set.
			position = (MoveTypes)System.Math.Max(0, System.Math.Min(8, data.Position));
			positionComboBox.SelectedIndex = (int)position;
			landscapeRadioButton.Checked = data.IsLandscape;
			portraitRadioButton.Checked = !data.IsLandscape;
			if (data.PrintSize.Width > 0 && data.PrintSize.Height > 0) {
				PrintSize = data.PrintSize;
			}
			scaleTypeComboBox.SelectedIndex = data.ScaleType == ScaleTypePercent ? 1 : data.ScaleType == ScaleTypeViewport ? 2 : 0;
			decimal value;
			// A value outside the box's range is skipped instead of being assigned.
			if (decimal.TryParse(data.ScaleValue1, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)
				&& value >= scaleUpDown.Minimum && value <= scaleUpDown.Maximum) {
				scaleUpDown.Value = value;
			}
			updating = false;
			// The paper is picked after updating is cleared, so the change reaches
			// OnSettingChanged. If no papers are listed yet, OnShown repeats the choice from
			// pendingPaper.
			if (paperComboBox.Items.Count > 0) {
				SelectPaper(data.PaperName, data.PaperSize);
			}
			pendingPaper = data;
		}

		private PrintLayoutData pendingPaper;

		private void OkButton_Click(object sender, EventArgs e)
		{
			if (PrintDocument == null) {
				return;
			}
			if (GetSelectCount() == 0 && planListBox.Enabled) {
				// Setting None keeps the dialog open when no layout is checked.
				DialogResult = DialogResult.None;
				return;
			}
			var name = printerComboBox.SelectedItem as string;
			if (name != null) {
				PrintDocument.PrinterSettings.PrinterName = name;
			}
			if (paperComboBox.SelectedItem != null) {
				PrintDocument.DefaultPageSettings.PaperSize = PaperSize;
			}
			PrintDocument.DefaultPageSettings.Landscape = IsLandscape;
			PrintDocument.PrinterSettings.Copies = (short)(IsPrintDriverCount ? PrintCount : 1);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// By now OnLoad has chosen a printer and filled the paper list, so the stored paper
			// can be selected.
			if (pendingPaper != null && paperComboBox.Items.Count > 0) {
				SelectPaper(pendingPaper.PaperName, pendingPaper.PaperSize);
				pendingPaper = null;
			}
		}

		private void PreviewBox_Paint(object sender, PaintEventArgs e)
		{
			if (CmdPrintProcessing == null || plans.Count == 0) {
				return;
			}
			// The preview shows the first checked layout, or the first layout when none is
			// checked.
			var layout = plans[0];
			for (int i = 0; i < plans.Count; i++) {
				if (planListBox.GetItemChecked(i)) {
					layout = plans[i];
					break;
				}
			}
			try {
				CmdPrintProcessing.PrintPreview(layout, e.Graphics, 0, 0, previewBox.ClientSize.Width, previewBox.ClientSize.Height, 1.0F);
			}
			catch (Exception) {
				// A preview that cannot be drawn leaves the box empty; printing is not affected.
			}
		}
	}
}
