using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands
{
	/// <summary>
	/// The design panel of a drawing command: the pen colour, width and pattern of what the command
	/// makes (0 = as the layer), whether it is painted, and in which model it is put. A change is
	/// passed on to the command's OnDesignChanged; the spuit button takes the design of an entity
	/// from the drawing.
	/// </summary>
	public class DesignPanel : UserControl
	{
		/// <summary>The design items, as passed to Command.OnDesignChanged.</summary>
		[Flags]
		public enum DesignItemType
		{
			None = 0,
			Color = 0x1,
			Width = 0x2,
			Pattern = 0x4,
			Paint = 0x8,
			ModelMode = 0x10,
			Design = Color | Width | Pattern | Paint | ModelMode,
		}

		private readonly FlowLayoutPanel flowPanel = new FlowLayoutPanel();
		private readonly ColorComboBox colorComboBox = new ColorComboBox();
		private readonly WidthComboBox widthComboBox = new WidthComboBox();
		private readonly PatternComboBox patternComboBox = new PatternComboBox();
		private readonly CheckBox paintCheckBox = new CheckBox();
		private readonly ComboBox modelModeComboBox = new ComboBox();
		private readonly CheckBox spuitButton = new CheckBox();
		private UserControl subPanel;
		private UserControl subPanelOnDropDown;
		private bool updating;

		// The models a new entity can be put in, as the model mode list shows them.
		private static readonly ModelMode[] modelModes = { ModelMode.Common, ModelMode.CommonTopPlane, ModelMode.Private };

		public DesignPanel()
		{
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.flowPanel.AutoSize = true;
			this.flowPanel.WrapContents = false;
			this.flowPanel.Dock = DockStyle.Fill;

			this.colorComboBox.ByLayer = true;
			this.widthComboBox.ByLayer = true;
			this.patternComboBox.ByLayer = true;
			this.paintCheckBox.Text = "塗り";
			this.paintCheckBox.AutoSize = true;
			this.modelModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.modelModeComboBox.Items.AddRange(new object[] { "共通", "共通(上面)", "個別" });
			this.modelModeComboBox.SelectedIndex = 0;
			this.spuitButton.Appearance = Appearance.Button;
			this.spuitButton.Text = "スポイト";
			this.spuitButton.AutoSize = true;

			this.colorComboBox.SelectedColorChanged += (s, e) => Changed(DesignItemType.Color);
			this.widthComboBox.ValueChanged += (s, e) => Changed(DesignItemType.Width);
			this.patternComboBox.SelectedIndexChanged += (s, e) => Changed(DesignItemType.Pattern);
			this.paintCheckBox.CheckedChanged += (s, e) => Changed(DesignItemType.Paint);
			this.modelModeComboBox.SelectedIndexChanged += (s, e) => Changed(DesignItemType.ModelMode);
			this.spuitButton.Click += SpuitButton_Click;

			this.flowPanel.Controls.AddRange(new Control[] { this.colorComboBox, this.widthComboBox, this.patternComboBox,
				this.paintCheckBox, this.modelModeComboBox, this.spuitButton });
			this.Controls.Add(this.flowPanel);
		}

		/// <summary>The command the panel belongs to; it is told of every change.</summary>
		public Command Command { get; set; }

		/// <summary>What the panel sets, for the command and the sub panels.</summary>
		public DesignPanelValueType ValueType { get; set; }

		public Colors Colors { set { this.colors = value; this.colorComboBox.Colors = value; } }
		public Widths Widths { set { this.widths = value; this.widthComboBox.Widths = value; } }
		public PatternsEx Patterns { set { this.patterns = value; this.patternComboBox.Patterns = value; } }

		public bool EnabledColor { set { this.colorComboBox.Enabled = value; } }
		public bool EnabledWidth { set { this.widthComboBox.Enabled = value; } }
		public bool EnabledPattern { set { this.patternComboBox.Enabled = value; } }
		public bool EnabledPaint { set { this.paintCheckBox.Enabled = value; } }

		public bool VisibleColor { set { this.colorComboBox.Visible = value; } }
		public bool VisibleWidth { set { this.widthComboBox.Visible = value; } }
		public bool VisiblePattern { set { this.patternComboBox.Visible = value; } }
		public bool VisiblePaint { get { return this.paintCheckBox.Visible; } set { this.paintCheckBox.Visible = value; } }
		public bool VisibleModelMode { set { this.modelModeComboBox.Visible = value; } }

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
			get { return this.paintCheckBox.Visible && this.paintCheckBox.Checked ? PaintFlags.Solid : PaintFlags.None; }
		}

		public ModelMode ModelMode
		{
			get
			{
				int index = this.modelModeComboBox.SelectedIndex;
				return index >= 0 && index < modelModes.Length ? modelModes[index] : ModelMode.Common;
			}
		}

		/// <summary>The colour, width and pattern of the current layer, shown for the "as the layer" choices.</summary>
		public short LayerColor { get { return this.colorComboBox.LayerColorNo; } }
		public short LayerWidth { get { return this.widthComboBox.LayerWidthNo; } }
		public short LayerPattern { get { return this.patternComboBox.LayerPatternNo; } }

		/// <summary>Whether a design left at 0 (as the layer) is shown in the layer's design.</summary>
		public bool UseDisplayDesign { get { return this.colorComboBox.ByLayer; } }

		public bool SpuitButtonChecked
		{
			get { return this.spuitButton.Checked; }
			set { this.spuitButton.Checked = value; }
		}

		/// <summary>A panel of the command's own design items, shown after the design items.</summary>
		public UserControl SubPanel
		{
			get { return this.subPanel; }
			set
			{
				if (this.subPanel != null)
					this.flowPanel.Controls.Remove(this.subPanel);
				this.subPanel = value;
				if (value != null)
					this.flowPanel.Controls.Add(value);
			}
		}

		/// <summary>The sub panel of the design dialog that ShowDropDown opens.</summary>
		public UserControl SubPanelOnDropDown
		{
			get { return this.subPanelOnDropDown; }
			set { this.subPanelOnDropDown = value; }
		}

		/// <summary>
		/// The spuit takes the colour (width, pattern) of an entity. The command is not told here: the
		/// spuit tells it once, of the whole design, when all three are set.
		/// </summary>
		public void SetSpuitColor(short color)
		{
			this.updating = true;
			this.Color = color;
			this.updating = false;
		}

		public void SetSpuitWidth(short width)
		{
			this.updating = true;
			this.Width = width;
			this.updating = false;
		}

		public void SetSpuitPattern(short pattern)
		{
			this.updating = true;
			this.Pattern = pattern;
			this.updating = false;
		}

		private Colors colors;
		private Widths widths;
		private PatternsEx patterns;

		/// <summary>
		/// Opens the design dialog below the panel, with the drop-down sub panel; on OK the chosen
		/// colour, width and pattern become the panel's and the command is told of the design.
		/// </summary>
		public void ShowDropDown()
		{
			using (DesignDialog dialog = new DesignDialog(this.colors, this.widths, this.patterns, this.Color, this.Width, this.Pattern,
				this.LayerColor, this.LayerWidth, this.LayerPattern, this.subPanelOnDropDown))
			{
				dialog.Location = this.PointToScreen(new System.Drawing.Point(0, this.Height));
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				this.updating = true;
				this.Color = dialog.Color;
				this.Width = dialog.Width;
				this.Pattern = dialog.Pattern;
				this.updating = false;
				Changed(DesignItemType.Color | DesignItemType.Width | DesignItemType.Pattern);
			}
		}

		private void Changed(DesignItemType type)
		{
			if (this.updating || this.Command == null)
				return;
			this.Command.OnDesignChanged(type);
		}

		private void SpuitButton_Click(object sender, EventArgs e)
		{
			if (this.Command == null)
				return;
			if (this.spuitButton.Checked)
				this.Command.StartSpuitDesign();
			else
				this.Command.CancelSpuit();
		}
	}
}
