/*
 * Builds a fixed, auto-sized dialog of three by-layer combo boxes, an optional sub panel and a
 * Reset/OK/Cancel row, and forwards every selection change, Reset, load and close to the sub panel
 * when it implements IDesignDialogSubPanel. The caller reads the six short properties back after
 * the dialog closes. They come straight from the combo boxes, so they hold whatever was picked,
 * whichever button closed the dialog.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Button = System.Windows.Forms.Button;

namespace ValleLia.Commands
{
	/// <summary>
	/// The drop-down dialog of a design panel: the pen colour, width and pattern with the command's
	/// own sub panel below them. The sub panel (an IDesignDialogSubPanel) is told when the dialog
	/// opens and closes, when a design item is chosen and when Reset is pressed; OK gives the
	/// chosen design back to the design panel.
	/// </summary>
	public class DesignDialog : Form
	{
		private readonly ColorComboBox colorComboBox = new ColorComboBox();
		private readonly WidthComboBox widthComboBox = new WidthComboBox();
		private readonly PatternComboBox patternComboBox = new PatternComboBox();
		/// <summary>
		/// Kept as a plain UserControl for layout. The notification hooks reach it only when it
		/// also implements IDesignDialogSubPanel (see SubPanel).
		/// </summary>
		private readonly UserControl subPanel;

		public DesignDialog(Colors colors, Widths widths, PatternsEx patterns, short color, short width, short pattern,
			short layerColor, short layerWidth, short layerPattern, UserControl subPanel)
		{
			this.Text = "デザイン";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			// With a manual start position the form opens at its Location, so the caller places it
			// before showing it.
			this.StartPosition = FormStartPosition.Manual;
			// GrowAndShrink fits the form to the nested flow panels, so no size is ever set by
			// hand.
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

			this.colorComboBox.Colors = colors;
			this.widthComboBox.Widths = widths;
			this.patternComboBox.Patterns = patterns;
			this.colorComboBox.ByLayer = true;
			this.widthComboBox.ByLayer = true;
			this.patternComboBox.ByLayer = true;
			this.colorComboBox.LayerColorNo = layerColor;
			this.widthComboBox.LayerWidthNo = layerWidth;
			this.patternComboBox.LayerPatternNo = layerPattern;
			// The current numbers are set after the lists, ByLayer and the layer numbers.
			this.colorComboBox.ColorNo = color;
			this.widthComboBox.WidthNo = width;
			this.patternComboBox.PatternNo = pattern;
			this.subPanel = subPanel;

			FlowLayoutPanel designRow = new FlowLayoutPanel();
			designRow.AutoSize = true;
			designRow.WrapContents = false;
			// WrapContents off keeps the three combo boxes on one row, however narrow the form.
			designRow.Controls.AddRange(new Control[] { this.colorComboBox, this.widthComboBox, this.patternComboBox });

			Button okButton = new Button();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			Button cancelButton = new Button();
			cancelButton.Text = "キャンセル";
			cancelButton.DialogResult = DialogResult.Cancel;
			Button resetButton = new Button();
			resetButton.Text = "リセット";
			// Reset has no DialogResult, so it never closes the dialog. With no sub panel it does
			// nothing.
			resetButton.Click += (s, e) => { IDesignDialogSubPanel p = SubPanel; if (p != null) p.ResetButtonClicked(this); };
			FlowLayoutPanel buttonRow = new FlowLayoutPanel();
			buttonRow.AutoSize = true;
			buttonRow.Controls.AddRange(new Control[] { resetButton, okButton, cancelButton });

			FlowLayoutPanel all = new FlowLayoutPanel();
			all.AutoSize = true;
			all.FlowDirection = FlowDirection.TopDown;
			all.WrapContents = false;
			all.Controls.Add(designRow);
			if (subPanel != null)
				all.Controls.Add(subPanel);
			all.Controls.Add(buttonRow);
			this.Controls.Add(all);
			// Enter acts as OK and Escape as Cancel. Both close the dialog through their
			// DialogResult.
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;

			// The handlers are attached only after the initial values were assigned, so those
			// assignments notify no sub panel.
			this.colorComboBox.SelectedColorChanged += (s, e) => { IDesignDialogSubPanel p = SubPanel; if (p != null) p.ColorSelectedChanged(this); };
			this.widthComboBox.ValueChanged += (s, e) => { IDesignDialogSubPanel p = SubPanel; if (p != null) p.WidthSelectedChanged(this); };
			this.patternComboBox.SelectedIndexChanged += (s, e) => { IDesignDialogSubPanel p = SubPanel; if (p != null) p.PatternSelectedChanged(this); };
		}

		/// <summary>
		/// The "as" cast yields null both when there is no sub panel and when it lacks the
		/// interface. Every hook checks for that null.
		/// </summary>
		private IDesignDialogSubPanel SubPanel { get { return this.subPanel as IDesignDialogSubPanel; } }

		public short Color { get { return this.colorComboBox.ColorNo; } }
		public short Width { get { return this.widthComboBox.WidthNo; } }
		public short Pattern { get { return this.patternComboBox.PatternNo; } }
		public short LayerColor { get { return this.colorComboBox.LayerColorNo; } }
		public short LayerWidth { get { return this.widthComboBox.LayerWidthNo; } }
		public short LayerPattern { get { return this.patternComboBox.LayerPatternNo; } }

		protected override void OnLoad(EventArgs e)
		{
			// The base call raises Load first, so Load subscribers run before the sub panel's
			// DialogLoad.
			base.OnLoad(e);
			IDesignDialogSubPanel p = SubPanel;
			if (p != null)
				p.DialogLoad(this);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// DialogClosed runs while the sub panel is still inside the dialog's layout.
			IDesignDialogSubPanel p = SubPanel;
			if (p != null)
				p.DialogClosed(this);
			// The sub panel belongs to the design panel and outlives the dialog.
			if (this.subPanel != null && this.subPanel.Parent != null)
				this.subPanel.Parent.Controls.Remove(this.subPanel);
			// Called last, so FormClosed subscribers already see the sub panel detached.
			base.OnFormClosed(e);
		}
	}
}
