/*
 * Edits the sizes of wiring marks in a dialog of five tabbed grids, where each row shows values
 * read from a private clone of a WiringMarkSetting. Assigning WiringMarkSetting clones the input
 * and rebuilds every grid through FillTabs, which records each editable cell with a getter and
 * setter closure over that clone. Typed values are checked cell by cell as non-negative numbers in
 * the current culture. OK writes every parsable cell back into the clone in the order the cells
 * were added, and reading WiringMarkSetting returns another clone, so the caller never holds the
 * dialog's own object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 配線マーク表示設定ダイアログ: the sizes of the wiring marks (mm on paper) in a grid a tab:
	/// 0 the marks (length, width, diameter), 1 the number-of-wire mark, 2 the wire symbols (up, down,
	/// penetration, height change), 3 the end covers, 4 the automatic offset and hidden line distance.
	/// WiringMarkSetting is edited on a copy; the getter gives the edited copy.
	/// </summary>
	public class WiringMarkSettingDialog : Form
	{
		private TabControl tabControl;
		private Button okButton;
		private Button cancelButton;
		/// <summary>
		/// Holds a default instance until the setter runs, so the getter works on a fresh dialog;
		/// the tabs stay empty until then because only the setter calls FillTabs.
		/// </summary>
		private ValleLia.Tools.WiringMarkSetting setting = new ValleLia.Tools.WiringMarkSetting();

		// A value cell of a grid: reads the copy when the grid is filled, writes it back on OK.
		private class ValueCell
		{
			/// <summary>
			/// Get reads the current value from the clone when the row is filled; Set takes the
			/// parsed cell value on OK and writes it into that same clone.
			/// </summary>
			public Func<double> Get;
			public Action<double> Set;
		}
		/// <summary>
		/// Every value cell from the last FillTabs, in fill order; OkButton_Click walks this list,
		/// so it has to be cleared before the grids are rebuilt or cells of discarded grids would
		/// also be written.
		/// </summary>
		private readonly List<KeyValuePair<DataGridViewCell, ValueCell>> cells = new List<KeyValuePair<DataGridViewCell, ValueCell>>();

		public WiringMarkSettingDialog()
		{
			this.InitializeComponent();
			// Runs after InitializeComponent so the font reaches controls that already exist.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		public ValleLia.Tools.WiringMarkSetting WiringMarkSetting
		{
			get { return this.setting.Clone(); }
			set
			{
				// Cloning keeps the dialog's writes away from the caller's object; FillTabs must
				// follow the assignment because its closures capture this.setting as it is at fill
				// time.
				this.setting = value.Clone();
				this.FillTabs();
			}
		}

		public int DisplayTabIndex
		{
			get { return this.tabControl.SelectedIndex; }
			// Clamps into the tab range; with five tabs, 7 selects tab 4 and -2 selects tab 0.
			set { this.tabControl.SelectedIndex = System.Math.Max(0, System.Math.Min(value, this.tabControl.TabCount - 1)); }
		}

		private void FillTabs()
		{
			// Dropping the old pairs first means OK writes only the cells of the grids built
			// below.
			this.cells.Clear();
			// Every closure below captures this local, so all reads and writes go to the one clone
			// that the getter later copies.
			ValleLia.Tools.WiringMarkSetting s = this.setting;
			DataGridView marks = this.NewGrid(0, "Length", "Width", "Diameter");
			// keys and names are parallel arrays read with the same index, so a mark added to one
			// needs its entry at the same position in the other.
			string[] keys = { "ArticleMark", "ArticleMarkSubscript", "OmitMarkArrow", "OmitMarkTriangle", "OmitMarkHalfArrow", "OmitMarkHalfTriangle", "OmitMarkWave", "ConnectMark", "HiddenLineMark" };
			string[] names = { LanguageText.WiringMarkSettingPanel.CollectionText01, LanguageText.WiringMarkSettingPanel.CollectionText02, LanguageText.WiringMarkSettingPanel.CollectionText03, LanguageText.WiringMarkSettingPanel.CollectionText04, LanguageText.WiringMarkSettingPanel.CollectionText05, LanguageText.WiringMarkSettingPanel.CollectionText06, LanguageText.WiringMarkSettingPanel.CollectionText07, LanguageText.WiringMarkSettingPanel.CollectionText08, LanguageText.WiringMarkSettingPanel.CollectionText10 };
			for (int i = 0; i < keys.Length; i++)
			{
				this.AddMarkRow(marks, names[i], keys[i]);
			}
			DataGridView article = this.NewGrid(1, "Value");
			// Each row here writes through SetArticleMarkSize with only its own named argument, so
			// one edited value is stored without resetting the other nine.
			this.AddRow(article, "Length", () => s.GetArticleMarkLength(), v => this.SetArticleMarkSize(length: v));
			this.AddRow(article, "Length (B)", () => s.GetArticleMarkLengthB(), v => this.SetArticleMarkSize(lengthB: v));
			this.AddRow(article, "Angle", () => s.GetArticleMarkAngle(), v => this.SetArticleMarkSize(angle: v));
			this.AddRow(article, "Angle (B)", () => s.GetArticleMarkAngleB(), v => this.SetArticleMarkSize(angleB: v));
			this.AddRow(article, "Pitch 1", () => s.GetArticleMarkPitch1(), v => this.SetArticleMarkSize(pitch1: v));
			this.AddRow(article, "Pitch 2", () => s.GetArticleMarkPitch2(), v => this.SetArticleMarkSize(pitch2: v));
			this.AddRow(article, "Pitch 3", () => s.GetArticleMarkPitch3(), v => this.SetArticleMarkSize(pitch3: v));
			this.AddRow(article, "Envelope width", () => s.GetArticleMarkEpWidth(), v => this.SetArticleMarkSize(width: v));
			this.AddRow(article, "Envelope height", () => s.GetArticleMarkEpHeight(), v => this.SetArticleMarkSize(height: v));
			this.AddRow(article, "Envelope interval", () => s.GetArticleMarkEpInterval(), v => this.SetArticleMarkSize(interval: v));
			DataGridView symbol = this.NewGrid(2, "Value");
			// Wire symbol rows, and the two rows on the last tab, call the single-value setters
			// directly.
			this.AddRow(symbol, "Circle diameter", () => s.GetElectricWireSymbolDiameter(), v => s.SetElectricWireSymbolDiameter(v));
			this.AddRow(symbol, "Line length", () => s.GetElectricWireSymbolLineLength(), v => s.SetElectricWireSymbolLineLength(v));
			this.AddRow(symbol, "Arrow size", () => s.GetElectricWireSymbolArrowSize(), v => s.SetElectricWireSymbolArrowSize(v));
			this.AddRow(symbol, "Arrow angle", () => s.GetElectricWireSymbolArrowAngle(), v => s.SetElectricWireSymbolArrowAngle(v));
			this.AddRow(symbol, "Height change diameter", () => s.GetHeightChangeSymbolDiameter(), v => s.SetHeightChangeSymbolDiameter(v));
			DataGridView endCover = this.NewGrid(3, "Length", "Width", "Diameter");
			// End covers reuse the three-column mark rows with their own mark keys.
			this.AddMarkRow(endCover, LanguageText.WiringMarkSettingPanel.CollectionText09, "EndThlowMark");
			this.AddMarkRow(endCover, LanguageText.WiringMarkSettingPanel.CollectionText12, "EndThlowMarkCircle");
			DataGridView other = this.NewGrid(4, "Value");
			this.AddRow(other, LanguageText.WiringMarkSettingPanel.CollectionText13, () => s.GetElectricWireAutoGapPitch(), v => s.SetElectricWireAutoGapPitch(v));
			this.AddRow(other, "Hidden luminaire distance", () => s.GetHiddenLuminaireDistance(), v => s.SetHiddenLuminaireDistance(v));
		}

		// SetArticleMarkSize sets all ten values at once: the ones not given keep the copy's value.
		private void SetArticleMarkSize(double? length = null, double? lengthB = null, double? angle = null, double? angleB = null, double? pitch1 = null, double? pitch2 = null, double? pitch3 = null, double? width = null, double? height = null, double? interval = null)
		{
			ValleLia.Tools.WiringMarkSetting s = this.setting;
			// The setting's method takes its values in a different order from this helper's
			// parameters: length, three pitches, angle, envelope width, height and interval, then
			// length B and angle B. The two angles pass uncast and the rest become float; for
			// example, length: 12 calls it with 12f first and the current values for the other
			// nine.
			s.SetArticleMarkSize((float)(length ?? s.GetArticleMarkLength()), (float)(pitch1 ?? s.GetArticleMarkPitch1()), (float)(pitch2 ?? s.GetArticleMarkPitch2()), (float)(pitch3 ?? s.GetArticleMarkPitch3()),
				angle ?? s.GetArticleMarkAngle(), (float)(width ?? s.GetArticleMarkEpWidth()), (float)(height ?? s.GetArticleMarkEpHeight()), (float)(interval ?? s.GetArticleMarkEpInterval()),
				(float)(lengthB ?? s.GetArticleMarkLengthB()), angleB ?? s.GetArticleMarkAngleB());
		}

		private void AddMarkRow(DataGridView grid, string name, string markType)
		{
			ValleLia.Tools.WiringMarkSetting s = this.setting;
			// Each setter passes the other two sizes as read at write time, so when OK applies
			// length, width and diameter in turn, each write keeps the ones already applied; a
			// length of 5 becomes SetMarkSize(markType, 5, current width, current diameter).
			this.AddRow(grid, name,
				new ValueCell { Get = () => s.GetMarkLength(markType), Set = v => s.SetMarkSize(markType, (float)v, s.GetMarkWidth(markType), s.GetMarkDiameter(markType)) },
				new ValueCell { Get = () => s.GetMarkWidth(markType), Set = v => s.SetMarkSize(markType, s.GetMarkLength(markType), (float)v, s.GetMarkDiameter(markType)) },
				new ValueCell { Get = () => s.GetMarkDiameter(markType), Set = v => s.SetMarkSize(markType, s.GetMarkLength(markType), s.GetMarkWidth(markType), (float)v) });
		}

		private void AddRow(DataGridView grid, string name, Func<double> get, Action<double> set)
		{
			this.AddRow(grid, name, new ValueCell { Get = get, Set = set });
		}

		private void AddRow(DataGridView grid, string name, params ValueCell[] values)
		{
			int row = grid.Rows.Add();
			grid.Rows[row].Cells[0].Value = name;
			for (int i = 0; i < values.Length; i++)
			{
				// Value columns start at 1 because column 0 holds the read-only name, so values
				// must not outnumber the grid's value columns.
				DataGridViewCell cell = grid.Rows[row].Cells[i + 1];
				// Formatted with the current culture to match the parsing in Grid_CellValidating
				// and OkButton_Click; 2.5 shows as 2,5 where the comma is the decimal separator.
				cell.Value = values[i].Get().ToString(CultureInfo.CurrentCulture);
				this.cells.Add(new KeyValuePair<DataGridViewCell, ValueCell>(cell, values[i]));
			}
		}

		private DataGridView NewGrid(int tabIndex, params string[] valueColumns)
		{
			TabPage page = this.tabControl.TabPages[tabIndex];
			// Removes the grid from an earlier fill so each tab holds only the grid built here.
			page.Controls.Clear();
			DataGridView grid = new DataGridView();
			grid.Dock = DockStyle.Fill;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.AllowUserToResizeRows = false;
			grid.RowHeadersVisible = false;
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			grid.Columns.Add("name", "");
			grid.Columns[0].ReadOnly = true;
			// Value columns keep the default weight of 100, so the name column gets twice the
			// width of each of them.
			grid.Columns[0].FillWeight = 200;
			foreach (string column in valueColumns)
			{
				grid.Columns.Add(column, column);
			}
			// Every new grid gets its own subscription to the shared validator.
			grid.CellValidating += this.Grid_CellValidating;
			page.Controls.Add(grid);
			return grid;
		}

		private void Grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// Column 0 is skipped since it is read-only. Text such as abc or -1 is refused while 0
			// and 2.5 pass, and a refused value keeps the user in the cell.
			double value;
			// Sizes are numbers of 0 or more.
			if (e.ColumnIndex > 0 && (!double.TryParse(Convert.ToString(e.FormattedValue), NumberStyles.Float, CultureInfo.CurrentCulture, out value) || value < 0))
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Runs before the dialog closes with OK, since the button also sets DialogResult. A cell
		/// whose text does not parse leaves the clone's value as it was.
		/// </summary>
		private void OkButton_Click(object sender, EventArgs e)
		{
			foreach (KeyValuePair<DataGridViewCell, ValueCell> pair in this.cells)
			{
				double value;
				// Uses the same number style and culture as the validator, so any value that
				// passed validation also parses here.
				if (double.TryParse(Convert.ToString(pair.Key.Value), NumberStyles.Float, CultureInfo.CurrentCulture, out value))
				{
					pair.Value.Set(value);
				}
			}
		}

		/// <summary>
		/// Creates the five tab pages in the order FillTabs addresses by index 0 to 4; adding or
		/// moving a page shifts which grid lands on which tab.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl = new TabControl();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			foreach (string title in new[] { "Marks", "Number of wire", "Wire symbols", "End cover", "Other" })
			{
				this.tabControl.TabPages.Add(new TabPage(title));
			}
			this.tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tabControl.Location = new System.Drawing.Point(12, 12);
			this.tabControl.Size = new System.Drawing.Size(456, 300);
			this.tabControl.Name = "tabControl";
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(292, 322);
			this.okButton.Size = new System.Drawing.Size(85, 25);
			this.okButton.Text = "OK";
			this.okButton.Name = "okButton";
			this.okButton.Click += new EventHandler(this.OkButton_Click);
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(383, 322);
			this.cancelButton.Size = new System.Drawing.Size(85, 25);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Name = "cancelButton";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(480, 359);
			this.Controls.AddRange(new Control[] { this.tabControl, this.okButton, this.cancelButton });
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "WiringMarkSettingDialog";
			this.Text = "Wiring mark";
			this.ResumeLayout(false);
		}
	}
}
