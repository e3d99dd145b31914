/*
 * A small borderless pop-up form that edits two sets of drawing attributes: color, width and
 * pattern for the main entity and for its spray water circle, plus a fill check box and a
 * display-design check box. Callers fill the choice lists and layer defaults through the
 * properties, show the form, then read the selected numbers back, since each property only
 * forwards to one child control. Changing the main color, width or pattern copies the effective
 * value into the spray-circle combo's layer value. The form registers with FormManager as a
 * drop-down when shown and unregisters when closed. Return, Escape and the dropper button all
 * close it.
 */
#pragma warning disable format
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts {
	/// <summary>
	/// Holds no state of its own beyond the child controls; every public value lives in one of the
	/// combo boxes or check boxes.
	/// </summary>
	public class SprinklerDesignDialog : Form {
		private ValleLia.Forms.Controls.ColorComboBox colorComboBox;
		private ValleLia.Forms.Controls.WidthComboBox widthComboBox;
		private ValleLia.Forms.Controls.PatternComboBox patternComboBox;
		private System.Windows.Forms.Label textLabel;
		private ValleLia.Forms.Controls.FlatButton resetButton;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private ValleLia.Forms.Controls.FlatButton spuitButton;
		private System.Windows.Forms.CheckBox useDisplayDesignCheckBox;
		private ValleLia.Forms.Controls.PatternComboBox sprayWaterCirclePatternComboBox;
		private ValleLia.Forms.Controls.WidthComboBox sprayWaterCircleWidthComboBox;
		private ValleLia.Forms.Controls.ColorComboBox sprayWaterCircleColorComboBox;
		private System.Windows.Forms.CheckBox sprayWaterCirclePaintCheckBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.ComponentModel.Container components;

		/// <summary>
		/// The style is set after InitializeComponent, so FixedToolWindow replaces the None that
		/// the designer code assigns.
		/// </summary>
		public SprinklerDesignDialog() {
			try {
				InitializeComponent();
				FormBorderStyle = FormBorderStyle.FixedToolWindow;
				DpiHelper.SetupDefaultFont(this);
				// Attaches the tool tip stored under this resource key to the dropper button.
				ValleLia.Application.ToolTip.Set(spuitButton, "SprinklerDesignDialog.SpuitButton", 2);
				GC.KeepAlive(this);
			} catch {
				// If construction fails part way, the controls built so far are disposed before
				// the exception is rethrown, so a half-built form is not left holding them.
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Builds every control, applies the localized size, position and text from the form's
		/// resources, and wires the handlers. Only the three main combos and the two buttons get
		/// handlers; the spray-circle combos and both check boxes have none. SuspendLayout and
		/// ResumeLayout(false) defer layout until all controls are added.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SprinklerDesignDialog));
			patternComboBox = new ValleLia.Forms.Controls.PatternComboBox();
			widthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
			colorComboBox = new ValleLia.Forms.Controls.ColorComboBox();
			resetButton = new ValleLia.Forms.Controls.FlatButton();
			helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			spuitButton = new ValleLia.Forms.Controls.FlatButton();
			useDisplayDesignCheckBox = new System.Windows.Forms.CheckBox();
			textLabel = new System.Windows.Forms.Label();
			sprayWaterCirclePatternComboBox = new ValleLia.Forms.Controls.PatternComboBox();
			sprayWaterCircleWidthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
			sprayWaterCircleColorComboBox = new ValleLia.Forms.Controls.ColorComboBox();
			sprayWaterCirclePaintCheckBox = new System.Windows.Forms.CheckBox();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// patternComboBox
			// 
			resources.ApplyResources(this.patternComboBox, "patternComboBox");
			this.patternComboBox.BoxOnly = false;
			this.patternComboBox.Name = "patternComboBox";
			this.patternComboBox.SelectedIndexChanged += new System.EventHandler(this.PatternComboBox_SelectedIndexChanged);
			// 
			// widthComboBox
			// 
			resources.ApplyResources(this.widthComboBox, "widthComboBox");
			this.widthComboBox.BoxOnly = false;
			this.widthComboBox.Name = "widthComboBox";
			this.widthComboBox.SelectedIndexChanged += new System.EventHandler(this.WidthComboBox_SelectedIndexChanged);
			// 
			// colorComboBox
			// 
			resources.ApplyResources(this.colorComboBox, "colorComboBox");
			this.colorComboBox.BoxOnly = false;
			this.colorComboBox.ByPaper = true;
			this.colorComboBox.Name = "colorComboBox";
			this.colorComboBox.SelectedColorChanged += new System.EventHandler(this.ColorComboBox_SelectedColorChanged);
			// 
			// resetButton
			// 
			resources.ApplyResources(this.resetButton, "resetButton");
			this.resetButton.FlatStyle = false;
			this.resetButton.Name = "resetButton";
			this.resetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
			this.resetButton.ButtonClick += new System.EventHandler(this.ResetButton_ButtonClick);
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "SprinklerDesignPanel";
			// 
			// spuitButton
			// 
			resources.ApplyResources(this.spuitButton, "spuitButton");
			this.spuitButton.ButtonImageKey = "Dropper";
			this.spuitButton.FlatStyle = false;
			this.spuitButton.Name = "spuitButton";
			this.spuitButton.ShowImage = true;
			this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_ButtonClick);
			// 
			// useDisplayDesignCheckBox
			// 
			resources.ApplyResources(this.useDisplayDesignCheckBox, "useDisplayDesignCheckBox");
			this.useDisplayDesignCheckBox.Name = "useDisplayDesignCheckBox";
			this.useDisplayDesignCheckBox.UseVisualStyleBackColor = true;
			// 
			// textLabel
			// 
			resources.ApplyResources(this.textLabel, "textLabel");
			this.textLabel.Name = "textLabel";
			// 
			// sprayWaterCirclePatternComboBox
			// 
			resources.ApplyResources(this.sprayWaterCirclePatternComboBox, "sprayWaterCirclePatternComboBox");
			this.sprayWaterCirclePatternComboBox.BoxOnly = false;
			this.sprayWaterCirclePatternComboBox.Name = "sprayWaterCirclePatternComboBox";
			// 
			// sprayWaterCircleWidthComboBox
			// 
			resources.ApplyResources(this.sprayWaterCircleWidthComboBox, "sprayWaterCircleWidthComboBox");
			this.sprayWaterCircleWidthComboBox.BoxOnly = false;
			this.sprayWaterCircleWidthComboBox.Name = "sprayWaterCircleWidthComboBox";
			// 
			// sprayWaterCircleColorComboBox
			// 
			resources.ApplyResources(this.sprayWaterCircleColorComboBox, "sprayWaterCircleColorComboBox");
			this.sprayWaterCircleColorComboBox.BoxOnly = false;
			this.sprayWaterCircleColorComboBox.ByPaper = true;
			this.sprayWaterCircleColorComboBox.Name = "sprayWaterCircleColorComboBox";
			// 
			// sprayWaterCirclePaintCheckBox
			// 
			resources.ApplyResources(this.sprayWaterCirclePaintCheckBox, "sprayWaterCirclePaintCheckBox");
			this.sprayWaterCirclePaintCheckBox.Name = "sprayWaterCirclePaintCheckBox";
			this.sprayWaterCirclePaintCheckBox.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ControlText;
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BackColor = System.Drawing.SystemColors.ControlText;
			this.label2.Name = "label2";
			// 
			// SprinklerDesignDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.sprayWaterCirclePaintCheckBox);
			this.Controls.Add(this.sprayWaterCirclePatternComboBox);
			this.Controls.Add(this.sprayWaterCircleWidthComboBox);
			this.Controls.Add(this.sprayWaterCircleColorComboBox);
			this.Controls.Add(this.textLabel);
			this.Controls.Add(this.useDisplayDesignCheckBox);
			this.Controls.Add(this.spuitButton);
			this.Controls.Add(this.helpIcon1);
			this.Controls.Add(this.resetButton);
			this.Controls.Add(this.patternComboBox);
			this.Controls.Add(this.widthComboBox);
			this.Controls.Add(this.colorComboBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SprinklerDesignDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Every accessor below reads or writes one child control, then calls GC.KeepAlive(this).
		/// That call only keeps the form from being collected before that point and does not change
		/// the value.
		/// </summary>
		public Colors Colors {
			get {
				var r = colorComboBox.Colors;
				GC.KeepAlive(this);
				return r;
			}
			set {
				colorComboBox.Colors = value;
				GC.KeepAlive(this);
			}
		}

		public Widths Widths {
			get {
				var r = widthComboBox.Widths;
				GC.KeepAlive(this);
				return r;
			}
			set {
				widthComboBox.Widths = value;
				GC.KeepAlive(this);
			}
		}

		public PatternsEx Patterns {
			get {
				var r = patternComboBox.Patterns;
				GC.KeepAlive(this);
				return r;
			}
			set {
				patternComboBox.Patterns = value;
				GC.KeepAlive(this);
			}
		}

		public Colors SprayWaterCircleColors {
			get {
				var r = sprayWaterCircleColorComboBox.Colors;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCircleColorComboBox.Colors = value;
				GC.KeepAlive(this);
			}
		}

		public Widths SprayWaterCircleWidths {
			get {
				var r = sprayWaterCircleWidthComboBox.Widths;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCircleWidthComboBox.Widths = value;
				GC.KeepAlive(this);
			}
		}

		public PatternsEx SprayWaterCirclePatterns {
			get {
				var r = sprayWaterCirclePatternComboBox.Patterns;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCirclePatternComboBox.Patterns = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// This is the layer value held by the main color combo. ColorComboBox_SelectedColorChanged
		/// reads it as the fallback when Color is 0.
		/// </summary>
		public short LayerColor {
			get {
				var r = colorComboBox.LayerColorNo;
				GC.KeepAlive(this);
				return r;
			}
			set {
				colorComboBox.LayerColorNo = value;
				GC.KeepAlive(this);
			}
		}

		public short LayerWidth {
			get {
				var r = widthComboBox.LayerWidthNo;
				GC.KeepAlive(this);
				return r;
			}
			set {
				widthComboBox.LayerWidthNo = value;
				GC.KeepAlive(this);
			}
		}

		public short LayerPattern {
			get {
				var r = patternComboBox.LayerPatternNo;
				GC.KeepAlive(this);
				return r;
			}
			set {
				patternComboBox.LayerPatternNo = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Maps to the spray-circle combo's LayerColorNo, not its ColorNo. The change handlers
		/// write here, so the spray circle's layer entry follows the main color while its own
		/// selection is left alone.
		/// </summary>
		public short EntityColor {
			get {
				var r = sprayWaterCircleColorComboBox.LayerColorNo;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCircleColorComboBox.LayerColorNo = value;
				GC.KeepAlive(this);
			}
		}

		public short EntityWidth {
			get {
				var r = sprayWaterCircleWidthComboBox.LayerWidthNo;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCircleWidthComboBox.LayerWidthNo = value;
				GC.KeepAlive(this);
			}
		}

		public short EntityPattern {
			get {
				var r = sprayWaterCirclePatternComboBox.LayerPatternNo;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCirclePatternComboBox.LayerPatternNo = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The selected color number in the main combo; the reset button sets it to 0.
		/// </summary>
		public short Color {
			get {
				var r = colorComboBox.ColorNo;
				GC.KeepAlive(this);
				return r;
			}
			set {
				colorComboBox.ColorNo = value;
				GC.KeepAlive(this);
			}
		}

		public short Width {
			get {
				var r = widthComboBox.WidthNo;
				GC.KeepAlive(this);
				return r;
			}
			set {
				widthComboBox.WidthNo = value;
				GC.KeepAlive(this);
			}
		}

		public short Pattern {
			get {
				var r = patternComboBox.PatternNo;
				GC.KeepAlive(this);
				return r;
			}
			set {
				patternComboBox.PatternNo = value;
				GC.KeepAlive(this);
			}
		}

		public short SprayWaterCircleColor {
			get {
				var r = sprayWaterCircleColorComboBox.ColorNo;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCircleColorComboBox.ColorNo = value;
				GC.KeepAlive(this);
			}
		}

		public short SprayWaterCircleWidth {
			get {
				var r = sprayWaterCircleWidthComboBox.WidthNo;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCircleWidthComboBox.WidthNo = value;
				GC.KeepAlive(this);
			}
		}

		public short SprayWaterCirclePattern {
			get {
				var r = sprayWaterCirclePatternComboBox.PatternNo;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCirclePatternComboBox.PatternNo = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The getter yields only True or False. The setter treats any value other than
		/// PaintFlags.False as checked, so only False clears the box.
		/// </summary>
		public PaintFlags SprayWaterCirclePaint {
			get {
				PaintFlags r = sprayWaterCirclePaintCheckBox.Checked ? PaintFlags.True : PaintFlags.False;
				GC.KeepAlive(this);
				return r;
			}
			set {
				bool b = value == PaintFlags.False ? false : true;
				sprayWaterCirclePaintCheckBox.Checked = b;
				GC.KeepAlive(this);
			}
		}

		public bool UseDisplayDesign {
			get {
				var r = useDisplayDesignCheckBox.Checked;
				GC.KeepAlive(this);
				return r;
			}
			set {
				bool b = value;
				useDisplayDesignCheckBox.Checked = b;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Enabled and Visible pairs below each toggle exactly one control and do not affect the
		/// others or the stored values.
		/// </summary>
		public bool EnabledColor {
			get {
				var r = colorComboBox.Enabled;
				GC.KeepAlive(this);
				return r;
			}
			set {
				colorComboBox.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		public bool EnabledWidth {
			get {
				var r = widthComboBox.Enabled;
				GC.KeepAlive(this);
				return r;
			}
			set {
				widthComboBox.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		public bool EnabledPattern {
			get {
				var r = patternComboBox.Enabled;
				GC.KeepAlive(this);
				return r;
			}
			set {
				patternComboBox.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		public bool EnabledSprayWaterCircleColor {
			get {
				var r = sprayWaterCircleColorComboBox.Enabled;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCircleColorComboBox.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		public bool EnabledSprayWaterCircleWidth {
			get {
				var r = sprayWaterCircleWidthComboBox.Enabled;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCircleWidthComboBox.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		public bool EnabledSprayWaterCirclePattern {
			get {
				var r = sprayWaterCirclePatternComboBox.Enabled;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCirclePatternComboBox.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		public bool EnabledSprayWaterCirclePaint {
			get {
				var r = sprayWaterCirclePaintCheckBox.Enabled;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCirclePaintCheckBox.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		public bool VisibleColor {
			get {
				var r = colorComboBox.Visible;
				GC.KeepAlive(this);
				return r;
			}
			set {
				colorComboBox.Visible = value;
				GC.KeepAlive(this);
			}
		}

		public bool VisibleWidth {
			get {
				var r = widthComboBox.Visible;
				GC.KeepAlive(this);
				return r;
			}
			set {
				widthComboBox.Visible = value;
				GC.KeepAlive(this);
			}
		}

		public bool VisiblePattern {
			get {
				var r = patternComboBox.Visible;
				GC.KeepAlive(this);
				return r;
			}
			set {
				patternComboBox.Visible = value;
				GC.KeepAlive(this);
			}
		}

		public bool VisibleSprayWaterCircleColor {
			get {
				var r = sprayWaterCircleColorComboBox.Visible;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCircleColorComboBox.Visible = value;
				GC.KeepAlive(this);
			}
		}

		public bool VisibleSprayWaterCircleWidth {
			get {
				var r = sprayWaterCircleWidthComboBox.Visible;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCircleWidthComboBox.Visible = value;
				GC.KeepAlive(this);
			}
		}

		public bool VisibleSprayWaterCirclePattern {
			get {
				var r = sprayWaterCirclePatternComboBox.Visible;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCirclePatternComboBox.Visible = value;
				GC.KeepAlive(this);
			}
		}

		public bool VisibleSprayWaterCirclePaint {
			get {
				var r = sprayWaterCirclePaintCheckBox.Visible;
				GC.KeepAlive(this);
				return r;
			}
			set {
				sprayWaterCirclePaintCheckBox.Visible = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Exposes the dropper button's pressed state so the caller can show it as toggled.
		/// </summary>
		public bool SpuitButtonChecked {
			get {
				var r = spuitButton.Checked;
				GC.KeepAlive(this);
				return r;
			}
			set {
				spuitButton.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Raised by the dropper button just before the form closes.
		/// </summary>
		public event EventHandler SpuitButtonClick;

		/// <summary>
		/// Return and Escape both just close the form and set no DialogResult, so the caller cannot
		/// tell them apart. Returning true marks the key as handled; any other key goes to the
		/// default dialog handling.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData) {
			if (keyData == Keys.Return) {
				this.Close();
				return true;
			} else if (keyData == Keys.Escape) {
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnShown(EventArgs e) {
			base.OnShown(e);
			// Registration happens after the base Shown handling, so the form is already visible
			// when FormManager tracks it.
			FormManager.AddDropDown(this);
		}
		
		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);
			// Undoes the registration from OnShown once the form has closed.
			FormManager.Remove(this);
		}

		private void SpuitButton_ButtonClick(object sender, EventArgs e) {
			// Subscribers run while the form is still open. The close comes after them.
			SpuitButtonClick?.Invoke(sender, e);
			this.Close();
		}

		/// <summary>
		/// Resets the main attributes and the spray-circle color and pattern to 0. The spray-circle
		/// width goes to 1 rather than 0, fill is turned off and display design is turned on.
		/// </summary>
		private void ResetButton_ButtonClick(object sender, EventArgs e) {
			Color = 0;
			Pattern = 0;
			Width = 0;
			SprayWaterCircleColor = 0;
			SprayWaterCirclePattern = 0;
			SprayWaterCircleWidth = 1;
			SprayWaterCirclePaint = PaintFlags.False;
			UseDisplayDesign = true;
		}

        /// <summary>
        /// When the main color is 0, the layer color is copied instead. For example, Color 0 with
        /// LayerColor 5 gives EntityColor 5, while Color 3 gives EntityColor 3.
        /// </summary>
        private void ColorComboBox_SelectedColorChanged(object sender, EventArgs e) {
			if (Color == 0) {
				EntityColor = LayerColor;
            } else {
				EntityColor = Color;
            }
        }

        /// <summary>
        /// Same rule as the color handler, applied to width: 0 selects LayerWidth, any other value
        /// is copied as is.
        /// </summary>
        private void WidthComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			if (Width == 0) {
				EntityWidth = LayerWidth;
			} else {
				EntityWidth = Width;
			}
		}

        /// <summary>
        /// Same rule applied to pattern: 0 selects LayerPattern, otherwise Pattern is copied.
        /// </summary>
        private void PatternComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			if (Pattern == 0) {
				EntityPattern = LayerPattern;
			} else {
				EntityPattern = Pattern;
			}
		}

		/// <summary>
		/// On an explicit dispose, the components container is released first. The finally block
		/// makes sure base.Dispose(true) still runs if that step throws. The finalizer path only
		/// calls base.Dispose(false).
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					if (components != null) {
						components.Dispose();
					}
					GC.KeepAlive(this);
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
	}
}

#pragma warning restore format
