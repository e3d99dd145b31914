using System;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ComboBox = System.Windows.Forms.ComboBox;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// The display panel of the frame commands (beams, pillars, footings, ...): the pen colour, width
	/// and pattern of the member (0 = as the layer), whether it is painted, the design of the
	/// resist cover of steel members, and whether a size label is put on it (none, tentative,
	/// final). The values are kept per DesignPanelValueType.
	/// </summary>
	public class FrameCreateDisplayPanel : UserControl, ICommandChildPanel
	{
		private readonly FlowLayoutPanel flowPanel = new FlowLayoutPanel();
		private readonly ColorComboBox colorComboBox = new ColorComboBox();
		private readonly WidthComboBox widthComboBox = new WidthComboBox();
		private readonly PatternComboBox patternComboBox = new PatternComboBox();
		private readonly CheckBox paintCheckBox = new CheckBox();
		private readonly FlowLayoutPanel coverPanel = new FlowLayoutPanel();
		private readonly ColorComboBox coverColorComboBox = new ColorComboBox();
		private readonly WidthComboBox coverWidthComboBox = new WidthComboBox();
		private readonly PatternComboBox coverPatternComboBox = new PatternComboBox();
		private readonly CheckBox coverPaintCheckBox = new CheckBox();
		private readonly ComboBox sizeTextComboBox = new ComboBox();
		private readonly CheckBox spuitButton = new CheckBox();

		private Colors colors;
		private Widths widths;
		private PatternsEx patterns;
		private bool useDisplayDesign = true;

		/// <summary>The spuit button was clicked: the command takes the design of an entity.</summary>
		public event EventHandler DesignSpuitClicked;

		public FrameCreateDisplayPanel()
		{
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.flowPanel.AutoSize = true;
			this.flowPanel.WrapContents = false;
			this.flowPanel.Dock = DockStyle.Fill;
			this.coverPanel.AutoSize = true;
			this.coverPanel.WrapContents = false;

			this.colorComboBox.ByLayer = true;
			this.widthComboBox.ByLayer = true;
			this.patternComboBox.ByLayer = true;
			this.coverColorComboBox.ByLayer = true;
			this.coverWidthComboBox.ByLayer = true;
			this.coverPatternComboBox.ByLayer = true;
			this.paintCheckBox.Text = "塗り";
			this.paintCheckBox.AutoSize = true;
			this.coverPaintCheckBox.Text = "耐火被覆塗り";
			this.coverPaintCheckBox.AutoSize = true;
			// The size label: none, tentative (仮) or final.
			this.sizeTextComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.sizeTextComboBox.Items.AddRange(new object[] { "寸法なし", "寸法(仮)", "寸法" });
			this.sizeTextComboBox.SelectedIndex = 0;
			this.spuitButton.Appearance = Appearance.Button;
			this.spuitButton.Text = "スポイト";
			this.spuitButton.AutoSize = true;
			this.spuitButton.Click += (s, e) => this.DesignSpuitClicked?.Invoke(this, EventArgs.Empty);

			this.coverPanel.Controls.AddRange(new Control[] { this.coverColorComboBox, this.coverWidthComboBox,
				this.coverPatternComboBox, this.coverPaintCheckBox });
			this.flowPanel.Controls.AddRange(new Control[] { this.colorComboBox, this.widthComboBox, this.patternComboBox,
				this.paintCheckBox, this.coverPanel, this.sizeTextComboBox, this.spuitButton });
			this.Controls.Add(this.flowPanel);
		}

		/// <summary>What the panel sets; its values are kept under this type.</summary>
		public DesignPanelValueType ValueType { get; set; }

		public Colors Colors { set { this.colors = value; this.colorComboBox.Colors = value; this.coverColorComboBox.Colors = value; } }
		public Widths Widths { set { this.widths = value; this.widthComboBox.Widths = value; this.coverWidthComboBox.Widths = value; } }
		public PatternsEx Patterns { set { this.patterns = value; this.patternComboBox.Patterns = value; this.coverPatternComboBox.Patterns = value; } }

		/// <summary>The current layer's colour, width and pattern, shown for the "as the layer" choices.</summary>
		public short LayerColor
		{
			get { return this.colorComboBox.LayerColorNo; }
			set { this.colorComboBox.LayerColorNo = value; this.coverColorComboBox.LayerColorNo = value; }
		}

		public short LayerWidth
		{
			get { return this.widthComboBox.LayerWidthNo; }
			set { this.widthComboBox.LayerWidthNo = value; this.coverWidthComboBox.LayerWidthNo = value; }
		}

		public short LayerPattern
		{
			get { return this.patternComboBox.LayerPatternNo; }
			set { this.patternComboBox.LayerPatternNo = value; this.coverPatternComboBox.LayerPatternNo = value; }
		}

		/// <summary>The pen colour number; 0 is the layer's colour.</summary>
		public short Color
		{
			get { return this.colorComboBox.ColorNo; }
			set { this.colorComboBox.ColorNo = value; }
		}

		/// <summary>The pen width number; 0 is the layer's width.</summary>
		public short Width
		{
			get { return this.widthComboBox.WidthNo; }
			set { this.widthComboBox.WidthNo = value; }
		}

		/// <summary>The pen pattern number; 0 is the layer's pattern.</summary>
		public short Pattern
		{
			get { return this.patternComboBox.PatternNo; }
			set { this.patternComboBox.PatternNo = value; }
		}

		public PaintFlags Paint
		{
			get { return this.paintCheckBox.Checked ? PaintFlags.Solid : PaintFlags.None; }
		}

		/// <summary>The resist cover's colour, width and pattern; 0 is the layer's.</summary>
		public short CoverColor
		{
			get { return this.coverColorComboBox.ColorNo; }
			set { this.coverColorComboBox.ColorNo = value; }
		}

		public short CoverWidth
		{
			get { return this.coverWidthComboBox.WidthNo; }
			set { this.coverWidthComboBox.WidthNo = value; }
		}

		public short CoverPattern
		{
			get { return this.coverPatternComboBox.PatternNo; }
			set { this.coverPatternComboBox.PatternNo = value; }
		}

		public PaintFlags CoverPaint
		{
			get { return this.coverPaintCheckBox.Checked ? PaintFlags.Solid : PaintFlags.None; }
			set { this.coverPaintCheckBox.Checked = value != PaintFlags.None; }
		}

		/// <summary>Whether the resist cover items are shown (steel H and O members only).</summary>
		public bool ShowResistCover
		{
			get { return this.coverPanel.Visible; }
			set { this.coverPanel.Visible = value; }
		}

		/// <summary>Whether the resist cover items can be set (the member has a resist cover).</summary>
		public bool EnabledResistCover
		{
			set { this.coverPanel.Enabled = value; }
		}

		/// <summary>The size label: 0 none, 1 tentative, 2 final.</summary>
		public int SizeText
		{
			get { return System.Math.Max(0, this.sizeTextComboBox.SelectedIndex); }
		}

		/// <summary>Whether a design left at 0 (as the layer) is shown in the layer's design.</summary>
		public bool UseDisplayDesign
		{
			get { return this.useDisplayDesign; }
		}

		public bool SpuitButtonChecked
		{
			get { return this.spuitButton.Checked; }
			set { this.spuitButton.Checked = value; }
		}

		/// <summary>
		/// Opens the design dialog below the panel; on OK the chosen colour, width and pattern become
		/// the panel's.
		/// </summary>
		public void ShowDropDown()
		{
			using (DesignDialog dialog = new DesignDialog(this.colors, this.widths, this.patterns, this.Color, this.Width, this.Pattern,
				this.LayerColor, this.LayerWidth, this.LayerPattern, null))
			{
				dialog.Location = this.PointToScreen(new System.Drawing.Point(0, this.Height));
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				this.Color = dialog.Color;
				this.Width = dialog.Width;
				this.Pattern = dialog.Pattern;
			}
		}

		private string Key(string name)
		{
			return "DesignPanel." + this.ValueType.ToString() + "." + name;
		}

		/// <summary>
		/// Loads the values kept for the current ValueType (a missing key gives 0, as the layer).
		/// The size label and UseDisplayDesign are shared by all value types.
		/// </summary>
		public void AcquireParameters()
		{
			SettingsProvider parameters = ValleLia.Application.Parameters;
			this.Color = parameters.GetInt16(Key("Color"), (short)0);
			this.Width = parameters.GetInt16(Key("Width"), (short)0);
			this.Pattern = parameters.GetInt16(Key("Pattern"), (short)0);
			this.paintCheckBox.Checked = parameters.GetBoolean(Key("Paint"), false);
			this.CoverColor = parameters.GetInt16(Key("CoverColor"), (short)0);
			this.CoverWidth = parameters.GetInt16(Key("CoverWidth"), (short)0);
			this.CoverPattern = parameters.GetInt16(Key("CoverPattern"), (short)0);
			this.coverPaintCheckBox.Checked = parameters.GetBoolean(Key("CoverPaint"), false);
			int sizeText = parameters.GetInt32("CmdPanel.Architecture.FrameCreateDisplayPanel.SizeText", 0);
			this.sizeTextComboBox.SelectedIndex = sizeText >= 0 && sizeText < this.sizeTextComboBox.Items.Count ? sizeText : 0;
			this.useDisplayDesign = parameters.GetBoolean("CmdPanel.Architecture.FrameCreateDisplayPanel.UseDisplayDesign", true);
		}

		/// <summary>Writes the keys that AcquireParameters reads.</summary>
		public void UpdateParameters()
		{
			SettingsProvider parameters = ValleLia.Application.Parameters;
			parameters.set_Int16(Key("Color"), this.Color);
			parameters.set_Int16(Key("Width"), this.Width);
			parameters.set_Int16(Key("Pattern"), this.Pattern);
			parameters.set_Boolean(Key("Paint"), this.paintCheckBox.Checked);
			parameters.set_Int16(Key("CoverColor"), this.CoverColor);
			parameters.set_Int16(Key("CoverWidth"), this.CoverWidth);
			parameters.set_Int16(Key("CoverPattern"), this.CoverPattern);
			parameters.set_Boolean(Key("CoverPaint"), this.coverPaintCheckBox.Checked);
			parameters.set_Int32("CmdPanel.Architecture.FrameCreateDisplayPanel.SizeText", this.SizeText);
			parameters.set_Boolean("CmdPanel.Architecture.FrameCreateDisplayPanel.UseDisplayDesign", this.useDisplayDesign);
		}
	}
}
