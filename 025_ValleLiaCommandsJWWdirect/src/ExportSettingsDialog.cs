using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using Layer = ValleLia.Drawing.Layer;
using Layout = ValleLia.Drawing.Layout;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.JWWdirect
{
	/// <summary>
	/// The settings of a JWW export: file version, paint, pictures inside the file, the no-SXF pen
	/// mapping, where the drawing's origin goes, the file name, and the JWW layer ("G-L: name", group
	/// and layer as one hex digit each) that each of the drawing's layers is written to.
	/// </summary>
	public class ExportSettingsDialog : Form
	{
		/// <summary>Which point of the drawing becomes the JWW origin.</summary>
		public enum StartingPoint
		{
			/// <summary>The centre of the paper, as JW_CAD places its origin.</summary>
			Center,
			/// <summary>The paper's lower left corner.</summary>
			LeftBottom,
			/// <summary>The point picked with the origin button (Origin).</summary>
			Origin,
		}

		/// <summary>The file versions offered, oldest first.</summary>
		public static readonly uint[] Versions = { 230, 300, 351, 420, 600, 700 };

		/// <summary>Files from this version on can hold their pictures.</summary>
		public const uint IncludeImageVersion = 700;

		private readonly ComboBox comboVersion = new ComboBox();
		private readonly CheckBox checkPaint = new CheckBox();
		private readonly CheckBox checkIncludeImage = new CheckBox();
		private readonly CheckBox checkNoSxf = new CheckBox();
		private readonly CheckBox checkNoSxfUseWidth = new CheckBox();
		private readonly CheckBox checkDrawFlowDirection = new CheckBox();
		private readonly CheckBox checkUseFilenameFormat = new CheckBox();
		private readonly NumericUpDown numericDivideLevel = new NumericUpDown();
		private readonly RadioButton[] radioStarting = new RadioButton[3];
		private readonly Label labelOrigin = new Label();
		private readonly Label labelFileName = new Label();
		private readonly Button buttonOrigin = new Button();
		private readonly DataGridView gridLayers = new DataGridView();
		private readonly FilenameSettingDialog filenameSetting = new FilenameSettingDialog();
		private readonly Dictionary<string, string> exportLayers = new Dictionary<string, string>();
		private Point origin;
		private string fileLastName = "jww";

		public List<string> ExPatternNames;
		public Colors Colors;
		public PatternsEx Patterns;
		public Widths Widths;
		public ConvertShortSettings NoSxfColorIDs;
		public ConvertShortSettings NoSxfWidthIDs;
		public ConvertPenPatternSettings NoSxfPatternIDs;

		/// <summary>Raised by the origin button; the command hides the dialog and lets the user pick.</summary>
		public event EventHandler OriginClick;

		public ExportSettingsDialog()
		{
			Text = "JWW出力";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(460, 560);

			labelFileName.SetBounds(12, 12, 436, 20);
			Label labelVersion = new Label();
			labelVersion.Text = "バージョン";
			labelVersion.SetBounds(12, 40, 100, 20);
			comboVersion.DropDownStyle = ComboBoxStyle.DropDownList;
			comboVersion.SetBounds(120, 36, 120, 20);
			foreach (uint v in Versions)
				comboVersion.Items.Add(String.Format("V{0:0.00}", v / 100.0));
			comboVersion.SelectedIndexChanged += delegate { checkIncludeImage.Enabled = EnabledIncludeImage; };

			AddCheck(checkPaint, "塗りつぶしを出力する", 68);
			AddCheck(checkIncludeImage, "画像をファイルに含める", 92);
			AddCheck(checkNoSxf, "SXF対応しない(線色・線種を割り当てる)", 116);
			AddCheck(checkNoSxfUseWidth, "線幅で線色を割り当てる", 140);
			AddCheck(checkDrawFlowDirection, "流れ方向を描く", 164);
			AddCheck(checkUseFilenameFormat, "ファイル名の書式を使う", 188);

			Label labelDivide = new Label();
			labelDivide.Text = "分割レベル";
			labelDivide.SetBounds(12, 218, 100, 20);
			numericDivideLevel.Minimum = 1;
			numericDivideLevel.Maximum = 10;
			numericDivideLevel.SetBounds(120, 214, 60, 20);

			string[] startings = { "用紙の中心", "用紙の左下", "指定点" };
			for (int i = 0; i < radioStarting.Length; ++i)
			{
				radioStarting[i] = new RadioButton();
				radioStarting[i].Text = startings[i];
				radioStarting[i].SetBounds(12 + 110 * i, 244, 105, 22);
				Controls.Add(radioStarting[i]);
			}
			labelOrigin.SetBounds(12, 272, 300, 20);
			buttonOrigin.Text = "基準点…";
			buttonOrigin.SetBounds(340, 268, 108, 24);
			buttonOrigin.Click += delegate { if (OriginClick != null) OriginClick(this, EventArgs.Empty); };

			gridLayers.SetBounds(12, 300, 436, 210);
			gridLayers.AllowUserToAddRows = false;
			gridLayers.AllowUserToDeleteRows = false;
			gridLayers.RowHeadersVisible = false;
			gridLayers.Columns.Add("layer", "レイヤ");
			gridLayers.Columns.Add("jww", "JWWレイヤ");
			gridLayers.Columns[0].ReadOnly = true;
			gridLayers.Columns[0].Width = 200;
			gridLayers.Columns[1].Width = 210;
			gridLayers.CellEndEdit += gridLayers_CellEndEdit;

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(292, 524, 75, 24);
			Button cancel = new Button();
			cancel.Text = "キャンセル";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(373, 524, 75, 24);
			AcceptButton = ok;
			CancelButton = cancel;

			Controls.AddRange(new Control[] { labelFileName, labelVersion, comboVersion, labelDivide, numericDivideLevel,
				labelOrigin, buttonOrigin, gridLayers, ok, cancel });
			FileVersion = 700;
			DivideLevel = 3;
			StartingPotision = StartingPoint.Center;
			Origin = Point.Empty;
		}

		private void AddCheck(CheckBox check, string text, int top)
		{
			check.Text = text;
			check.SetBounds(12, top, 400, 22);
			Controls.Add(check);
		}

		public uint FileVersion
		{
			get { return comboVersion.SelectedIndex < 0 ? Versions[Versions.Length - 1] : Versions[comboVersion.SelectedIndex]; }
			set
			{
				// A version not offered takes the newest one below it (or the oldest).
				int index = 0;
				for (int i = 0; i < Versions.Length; ++i)
					if (Versions[i] <= value)
						index = i;
				comboVersion.SelectedIndex = index;
			}
		}

		public bool Paint
		{
			get { return checkPaint.Checked; }
			set { checkPaint.Checked = value; }
		}

		public bool IncludeImage
		{
			get { return checkIncludeImage.Checked; }
			set { checkIncludeImage.Checked = value; }
		}

		/// <summary>Pictures can go inside the file only from IncludeImageVersion on.</summary>
		public bool EnabledIncludeImage
		{
			get { return FileVersion >= IncludeImageVersion; }
		}

		public bool NoSxf
		{
			get { return checkNoSxf.Checked; }
			set { checkNoSxf.Checked = value; }
		}

		public bool NoSxfUseWidth
		{
			get { return checkNoSxfUseWidth.Checked; }
			set { checkNoSxfUseWidth.Checked = value; }
		}

		public int DivideLevel
		{
			get { return (int)numericDivideLevel.Value; }
			set { numericDivideLevel.Value = System.Math.Max(numericDivideLevel.Minimum, System.Math.Min(numericDivideLevel.Maximum, value)); }
		}

		public StartingPoint StartingPotision
		{
			get
			{
				for (int i = 0; i < radioStarting.Length; ++i)
					if (radioStarting[i].Checked)
						return (StartingPoint)i;
				return StartingPoint.Center;
			}
			set
			{
				int i = (int)value;
				radioStarting[i >= 0 && i < radioStarting.Length ? i : 0].Checked = true;
			}
		}

		public bool IsDrawFlowDirection
		{
			get { return checkDrawFlowDirection.Checked; }
			set { checkDrawFlowDirection.Checked = value; }
		}

		public bool UseFilenameFormat
		{
			get { return checkUseFilenameFormat.Checked; }
			set { checkUseFilenameFormat.Checked = value; }
		}

		/// <summary>The file name format, used when UseFilenameFormat is set.</summary>
		public FilenameSettingDialog FilenameSetting
		{
			get { return filenameSetting; }
		}

		/// <summary>The picked origin; setting it selects StartingPoint.Origin.</summary>
		public Point Origin
		{
			get { return origin; }
			set
			{
				origin = value;
				labelOrigin.Text = String.Format("基準点 X={0} Y={1}", value.X, value.Y);
				if (value != Point.Empty)
					StartingPotision = StartingPoint.Origin;
			}
		}

		/// <summary>Shows the file name; a cloud save shows its cloud name.</summary>
		public void SetFilename(string fileName, string cloudFileNameWithoutExtension, string fileLastName)
		{
			this.fileLastName = String.IsNullOrEmpty(fileLastName) ? "jww" : fileLastName;
			string name = String.IsNullOrEmpty(cloudFileNameWithoutExtension) ? fileName : cloudFileNameWithoutExtension + "." + this.fileLastName;
			labelFileName.Text = name;
		}

		/// <summary>The file name (with extension) of the layout by the file name format.</summary>
		public string CreateFilename(Layout layout)
		{
			return filenameSetting.CreateFileBasename(layout, true) + "." + fileLastName;
		}

		/// <summary>
		/// Lists the layers (key: layer name with file name; value: the name to write) and gives each
		/// its JWW layer in order: 16 layers to a group, groups 0 to F.
		/// </summary>
		public void SetLayers(Dictionary<string, string> names, Dictionary<string, Layer> layers)
		{
			exportLayers.Clear();
			gridLayers.Rows.Clear();
			int index = 0;
			foreach (KeyValuePair<string, string> pair in names)
			{
				int slot = System.Math.Min(index, 255);
				string jwwName = String.Format("{0:X}-{1:X}: {2}", slot / 16, slot % 16, pair.Value);
				exportLayers[pair.Key] = jwwName;
				gridLayers.Rows.Add(pair.Key, jwwName);
				++index;
			}
		}

		/// <summary>The JWW layer of each layer, by layer name with file name.</summary>
		public Dictionary<string, string> ExportLayers
		{
			get { return exportLayers; }
		}

		private void gridLayers_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			string key = (string)gridLayers.Rows[e.RowIndex].Cells[0].Value;
			string value = Convert.ToString(gridLayers.Rows[e.RowIndex].Cells[1].Value);
			// Kept only in the "G-L: name" form, with hex digits; anything else goes back.
			if (IsJwwLayerName(value))
				exportLayers[key] = value.Substring(0, 1).ToUpperInvariant() + "-" + value.Substring(2, 1).ToUpperInvariant() + value.Substring(3);
			gridLayers.Rows[e.RowIndex].Cells[1].Value = exportLayers[key];
		}

		/// <summary>Whether name has the form "G-L: name" (G and L one hex digit each).</summary>
		public static bool IsJwwLayerName(string name)
		{
			const string hex = "0123456789ABCDEFabcdef";
			return name != null && name.Length >= 5 && hex.IndexOf(name[0]) >= 0 && name[1] == '-' &&
				hex.IndexOf(name[2]) >= 0 && name[3] == ':' && name[4] == ' ';
		}
	}
}
