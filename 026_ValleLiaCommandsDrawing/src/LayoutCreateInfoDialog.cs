/*
 * Edits one entry of a layout set in a dialog. Initialize clones the entry into source and fills
 * the controls, and OkButton_Click validates the names before closing with OK. The caller then
 * passes an entry to GetLayoutCreateInfo, which copies source into it and overwrites it with what
 * the dialog shows. UpdateEnabled keeps the paper size, viewport and frame controls enabled only
 * while they apply.
 */
using System;
using System.Collections.Specialized;
using StringCollection = System.Collections.Specialized.StringCollection;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using Button = System.Windows.Forms.Button;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// One entry of a layout set: its name and tab group, the layout it starts from (a saved
	/// layout, or a new one of the given paper size), a plan viewport over the paper (its name,
	/// or the layout's, and its scale denominator) and the frame laid on it. OK refuses an empty
	/// name, a name another entry has and a viewport name another entry's viewport has. Values the
	/// dialog does not show (print mark, tab colour, frame texts) are kept from the entry.
	/// </summary>
	public class LayoutCreateInfoDialog : Form
	{
		/// <summary>
		/// This item is always at index 0 of the layout box and means no saved layout;
		/// GetLayoutCreateInfo writes an empty layout name for it.
		/// </summary>
		private const string NewLayoutItem = "(新規作成)";

		private TextBox textBoxName;
		private ComboBox comboBoxGroup;
		private ComboBox comboBoxLayout;
		private NumericUpDown numericWidth;
		private NumericUpDown numericHeight;
		private CheckBox checkBoxViewport;
		private TextBox textBoxViewportName;
		private CheckBox checkBoxDependOnLayout;
		private NumericUpDown numericScale;
		private CheckBox checkBoxFrame;
		private ComboBox comboBoxFrame;
		/// <summary>
		/// These names are compared as given against the trimmed input. If they held this entry's
		/// own name, an unchanged name would be refused.
		/// </summary>
		private StringCollection infoNames = new StringCollection();
		private StringCollection viewportNames = new StringCollection();
		/// <summary>
		/// This clone keeps values the dialog does not show, and GetLayoutCreateInfo copies it
		/// before writing the shown values.
		/// </summary>
		private LayoutCreateInfo source = new LayoutCreateInfo();

		public LayoutCreateInfoDialog()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// Fills the choices and shows the entry (null: a new entry in selectedGroup).
		/// layoutNames are the layouts other entries start from; they stay offered, since entries
		/// may share a saved layout.
		/// </summary>
		public void Initialize(LayoutInfos layoutInfos, FrameInfos frameInfos, StringCollection groupNames, string selectedGroup,
			StringCollection infoNames, StringCollection layoutNames, StringCollection viewportNames, LayoutCreateInfo info)
		{
			this.infoNames = infoNames ?? new StringCollection();
			this.viewportNames = viewportNames ?? new StringCollection();
			// The entry is cloned, so the caller's object is not touched until
			// GetLayoutCreateInfo.
			this.source = info != null ? info.Clone() : new LayoutCreateInfo();

			this.comboBoxGroup.Items.Clear();
			foreach (string group in groupNames ?? new StringCollection())
			{
				this.comboBoxGroup.Items.Add(group);
			}
			this.comboBoxLayout.Items.Clear();
			this.comboBoxLayout.Items.Add(NewLayoutItem);
			foreach (LayoutInfo layoutInfo in layoutInfos ?? new LayoutInfos())
			{
				this.comboBoxLayout.Items.Add(layoutInfo.Name);
			}
			this.comboBoxFrame.Items.Clear();
			foreach (FrameInfo frameInfo in frameInfos ?? new FrameInfos())
			{
				this.comboBoxFrame.Items.Add(frameInfo.Name);
			}

			LayoutCreateInfo shown = this.source;
			this.textBoxName.Text = shown.Name ?? "";
			// A new entry starts in selectedGroup; an existing one keeps its own tab group.
			this.comboBoxGroup.Text = info != null ? (shown.TabGroup ?? "") : (selectedGroup ?? "");
			// A layout name that is no longer offered falls back to index 0, the new-layout item.
			int layoutIndex = string.IsNullOrEmpty(shown.LayoutName) ? 0 : this.comboBoxLayout.Items.IndexOf(shown.LayoutName);
			this.comboBoxLayout.SelectedIndex = layoutIndex < 0 ? 0 : layoutIndex;
			// A missing or non-positive size keeps the control defaults of 420 by 297.
			if (shown.Size.Width > 0 && shown.Size.Height > 0)
			{
				this.numericWidth.Value = Clamp(this.numericWidth, shown.Size.Width);
				this.numericHeight.Value = Clamp(this.numericHeight, shown.Size.Height);
			}
			// A new entry starts with a viewport that takes the layout's name.
			this.checkBoxViewport.Checked = info == null || shown.Viewport;
			this.textBoxViewportName.Text = shown.ViewportName ?? "";
			this.checkBoxDependOnLayout.Checked = info == null || shown.DependOnLayout;
			// A scale of 0 or less keeps the default denominator of 100.
			if (shown.ViewportScale > 0)
			{
				this.numericScale.Value = Clamp(this.numericScale, shown.ViewportScale);
			}
			this.checkBoxFrame.Checked = shown.Frame;
			int frameIndex = this.comboBoxFrame.Items.IndexOf(shown.FrameName ?? "");
			// An unknown frame name selects the first frame, or none when the list is empty.
			this.comboBoxFrame.SelectedIndex = frameIndex >= 0 ? frameIndex : (this.comboBoxFrame.Items.Count > 0 ? 0 : -1);
			// This runs after all values are set, so the enabled states match the entry shown.
			this.UpdateEnabled();
		}

		/// <summary>入力された設定を info に書く</summary>
		public void GetLayoutCreateInfo(LayoutCreateInfo info)
		{
			info.Copy(this.source);
			info.Name = this.textBoxName.Text.Trim();
			info.TabGroup = this.comboBoxGroup.Text.Trim();
			// Index 0 (new layout) and -1 (nothing selected) both give an empty layout name.
			info.LayoutName = this.comboBoxLayout.SelectedIndex > 0 ? (string)this.comboBoxLayout.SelectedItem : "";
			// The size is written even when a saved layout is chosen and the size boxes are
			// disabled.
			info.Size = new SizeF((float)this.numericWidth.Value, (float)this.numericHeight.Value);
			info.Viewport = this.checkBoxViewport.Checked;
			info.DependOnLayout = this.checkBoxDependOnLayout.Checked;
			// A viewport that follows the layout's name stores an empty viewport name.
			info.ViewportName = info.DependOnLayout ? "" : this.textBoxViewportName.Text.Trim();
			info.ViewportScale = (double)this.numericScale.Value;
			// If no frame is selected, for example when the frame list is empty, the frame stays
			// off even when its box is checked.
			info.Frame = this.checkBoxFrame.Checked && this.comboBoxFrame.SelectedIndex >= 0;
			info.FrameName = info.Frame ? (string)this.comboBoxFrame.SelectedItem : "";
		}

		private static decimal Clamp(NumericUpDown box, double value)
		{
			// Fits a value into the control's range so setting Value cannot throw. For the paper
			// boxes, 0.5 gives 1 and 20000 gives 10000.
			return (decimal)System.Math.Max((double)box.Minimum, System.Math.Min((double)box.Maximum, value));
		}

		private void UpdateEnabled()
		{
			// A SelectedIndex of -1 also counts as a new layout.
			bool newLayout = this.comboBoxLayout.SelectedIndex <= 0;
			this.numericWidth.Enabled = newLayout;
			this.numericHeight.Enabled = newLayout;
			this.checkBoxDependOnLayout.Enabled = this.checkBoxViewport.Checked;
			this.textBoxViewportName.Enabled = this.checkBoxViewport.Checked && !this.checkBoxDependOnLayout.Checked;
			this.numericScale.Enabled = this.checkBoxViewport.Checked;
			this.comboBoxFrame.Enabled = this.checkBoxFrame.Checked;
		}

		/// <summary>
		/// Only the first failed check is shown, and the dialog then stays open.
		/// </summary>
		private void OkButton_Click(object sender, EventArgs e)
		{
			string name = this.textBoxName.Text.Trim();
			string error = null;
			if (name.Length == 0)
			{
				error = "名前を入力してください。";
			}
			else if (this.infoNames.Contains(name))
			{
				// StringCollection.Contains is case-sensitive, so "A1" and "a1" count as different
				// names.
				error = "「" + name + "」は既に使用されています。";
			}
			else if (this.checkBoxViewport.Checked && !this.checkBoxDependOnLayout.Checked)
			{
				string viewportName = this.textBoxViewportName.Text.Trim();
				if (viewportName.Length == 0)
				{
					error = "ビュー名を入力してください。";
				}
				else if (this.viewportNames.Contains(viewportName))
				{
					error = "ビュー名「" + viewportName + "」は既に使用されています。";
				}
			}
			if (error != null)
			{
				ValleLia.Application.MessageBox.ShowError(error, this.Text);
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Lays out one row at the running top. A caption puts a label at x 10 with the control at
		/// x 115 and width 200. Without a caption, the control spans from x 10 with width 305. Each
		/// row moves top down by 28.
		/// </summary>
		private T AddRow<T>(string caption, T control, ref int top) where T : Control
		{
			if (caption != null)
			{
				Label label = new Label();
				label.Location = new Point(10, top + 3);
				label.Size = new Size(100, 20);
				label.Text = caption;
				this.Controls.Add(label);
			}
			control.Location = new Point(caption != null ? 115 : 10, top);
			control.Size = new Size(caption != null ? 200 : 305, 20);
			this.Controls.Add(control);
			top += 28;
			return control;
		}

		/// <summary>
		/// Every number box has a minimum of 1, so the paper size and scale are never zero.
		/// </summary>
		private static NumericUpDown NewNumber(decimal maximum, decimal value)
		{
			NumericUpDown box = new NumericUpDown();
			box.Minimum = 1;
			box.Maximum = maximum;
			box.Value = value;
			return box;
		}

		/// <summary>
		/// The rows are stacked in call order from top 10. Eleven rows leave top at 318, so the
		/// buttons sit at 323 and the client height is 359.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			int top = 10;
			this.textBoxName = this.AddRow("名前", new TextBox(), ref top);
			this.comboBoxGroup = this.AddRow("グループ", new ComboBox(), ref top);
			this.comboBoxLayout = this.AddRow("レイアウト", new ComboBox(), ref top);
			this.comboBoxLayout.DropDownStyle = ComboBoxStyle.DropDownList;
			this.numericWidth = this.AddRow("用紙の幅 (mm)", NewNumber(10000, 420), ref top);
			this.numericHeight = this.AddRow("用紙の高さ (mm)", NewNumber(10000, 297), ref top);
			this.checkBoxViewport = this.AddRow(null, new CheckBox(), ref top);
			this.checkBoxViewport.Text = "平面ビューを作成する";
			this.checkBoxDependOnLayout = this.AddRow(null, new CheckBox(), ref top);
			this.checkBoxDependOnLayout.Text = "ビュー名をレイアウト名と同じにする";
			this.textBoxViewportName = this.AddRow("ビュー名", new TextBox(), ref top);
			this.numericScale = this.AddRow("縮尺 1/", NewNumber(100000, 100), ref top);
			this.checkBoxFrame = this.AddRow(null, new CheckBox(), ref top);
			this.checkBoxFrame.Text = "図枠を配置する";
			this.comboBoxFrame = this.AddRow("図枠", new ComboBox(), ref top);
			this.comboBoxFrame.DropDownStyle = ComboBoxStyle.DropDownList;

			EventHandler update = (s, e) => this.UpdateEnabled();
			this.comboBoxLayout.SelectedIndexChanged += update;
			this.checkBoxViewport.CheckedChanged += update;
			this.checkBoxDependOnLayout.CheckedChanged += update;
			this.checkBoxFrame.CheckedChanged += update;

			Button okButton = new Button();
			okButton.Location = new Point(149, top + 5);
			okButton.Size = new Size(80, 26);
			okButton.Text = "OK";
			okButton.Click += new EventHandler(this.OkButton_Click);
			Button cancelButton = new Button();
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(235, top + 5);
			cancelButton.Size = new Size(80, 26);
			cancelButton.Text = "キャンセル";
			this.Controls.Add(okButton);
			this.Controls.Add(cancelButton);
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(325, top + 41);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LayoutCreateInfoDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "レイアウト設定";
			this.ResumeLayout(false);
		}
	}
}
