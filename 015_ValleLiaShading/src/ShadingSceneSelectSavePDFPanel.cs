/*
 * Builds a WinForms group of PDF output choices: two radio buttons for one page per scene or one
 * page per viewpoint, a paper-size list and a dpi list, all placed at fixed positions in the
 * constructor. The three properties read and set these controls, falling back to a listed entry
 * when a value is not offered. AcquireParameters loads the choices from Application.Parameters
 * through those setters, and UpdateParameters writes them back under the same keys. Calling
 * AcquireParameters first fills the controls before the user edits them, and UpdateParameters
 * afterwards keeps the edits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;
using ComboBox = System.Windows.Forms.ComboBox;

namespace ValleLia.Shading
{
	/// <summary>
	/// The PDF part of the scene select dialog: one page a scene or one page a viewpoint, the paper
	/// size and the resolution of the pictures. The choices are remembered under
	/// "ShadingSceneSelectSavePDFPanel.*" keys.
	/// </summary>
	public class ShadingSceneSelectSavePDFPanel : UserControl
	{
		private GroupBox groupBox;
		private RadioButton radioButtonPerScene;
		private RadioButton radioButtonPerPage;
		private ComboBox comboBoxPaperSize;
		private ComboBox comboBoxResolution;

		/// <summary>The paper sizes offered.</summary>
		private static readonly string[] PaperSizes = { "A4", "A3", "A2", "A1", "A0", "B5", "B4", "B3" };

		/// <summary>The resolutions offered (dpi).</summary>
		private readonly int[] resolutionList;

		/// <summary>Either radio button changed.</summary>
		public event EventHandler RadioButton_CheckedChanged;

		public ShadingSceneSelectSavePDFPanel(int[] resolutionList)
		{
			// A null list falls back to four fixed resolutions; an empty array is kept as is,
			// which leaves the resolution list with no items.
			this.resolutionList = resolutionList ?? new int[] { 96, 150, 200, 300 };
			this.groupBox = new GroupBox { Text = "PDF", Dock = DockStyle.Fill };
			this.radioButtonPerScene = new RadioButton { Text = "シーンごとに1ページ", Location = new Point(8, 18), AutoSize = true, Checked = true };
			this.radioButtonPerPage = new RadioButton { Text = "ビューポイントごとに1ページ", Location = new Point(8, 40), AutoSize = true };
			// Switching buttons raises CheckedChanged on both the button that turns off and the
			// one that turns on. Testing Checked makes the panel event fire once per switch, from
			// the newly checked button.
			EventHandler changed = (sender, e) =>
			{
				if (((RadioButton)sender).Checked)
				{
					this.RadioButton_CheckedChanged?.Invoke(this, EventArgs.Empty);
				}
			};
			this.radioButtonPerScene.CheckedChanged += changed;
			this.radioButtonPerPage.CheckedChanged += changed;
			this.comboBoxPaperSize = new ComboBox { Location = new Point(100, 64), Width = 100, DropDownStyle = ComboBoxStyle.DropDownList };
			this.comboBoxPaperSize.Items.AddRange(PaperSizes);
			this.comboBoxResolution = new ComboBox { Location = new Point(100, 92), Width = 100, DropDownStyle = ComboBoxStyle.DropDownList };
			foreach (int resolution in this.resolutionList)
			{
				this.comboBoxResolution.Items.Add(resolution.ToString() + " dpi");
			}
			this.groupBox.Controls.AddRange(new Control[]
			{
				this.radioButtonPerScene, this.radioButtonPerPage,
				new Label { Text = "用紙サイズ", Location = new Point(8, 68), AutoSize = true }, this.comboBoxPaperSize,
				new Label { Text = "解像度", Location = new Point(8, 96), AutoSize = true }, this.comboBoxResolution,
			});
			this.Controls.Add(this.groupBox);
			this.Height = 124;
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>Whether each viewpoint gets its own page.</summary>
		public bool SavePerPage
		{
			get { return this.radioButtonPerPage.Checked; }
			set
			{
				this.radioButtonPerPage.Checked = value;
				this.radioButtonPerScene.Checked = !value;
			}
		}

		/// <summary>The paper size name, such as "A4".</summary>
		public string PaperSize
		{
			// Until something is selected, by AcquireParameters or the setter, the getter reports
			// the first size rather than null.
			get { return this.comboBoxPaperSize.SelectedItem as string ?? PaperSizes[0]; }
			set
			{
				int index = this.comboBoxPaperSize.Items.IndexOf(value);
				// A name not in the list, such as a stored value no longer offered, selects the
				// first entry instead of clearing the selection.
				this.comboBoxPaperSize.SelectedIndex = index >= 0 ? index : 0;
			}
		}

		/// <summary>The resolution in dpi; a value not offered chooses the nearest one offered.</summary>
		public int Resolution
		{
			get
			{
				int index = this.comboBoxResolution.SelectedIndex;
				// The items were added in resolutionList order, so the index maps straight back to
				// the dpi; with no selection the result is 0.
				return index >= 0 ? this.resolutionList[index] : 0;
			}
			set
			{
				int best = -1;
				for (int i = 0; i < this.resolutionList.Length; i++)
				{
					// This finds the entry nearest to the value. The strict < keeps the earlier
					// entry on a tie, so with {96,150,200,300} a value of 175 (25 from both 150
					// and 200) picks 150, and 1000 picks 300. An empty list leaves best at -1,
					// which clears the selection.
					if (best < 0 || System.Math.Abs(this.resolutionList[i] - value) < System.Math.Abs(this.resolutionList[best] - value))
					{
						best = i;
					}
				}
				this.comboBoxResolution.SelectedIndex = best;
			}
		}

		public void AcquireParameters()
		{
			// The values go through the properties, so unknown sizes and resolutions snap to
			// offered entries. The defaults are one page per scene, the first paper size and 150
			// dpi.
			this.SavePerPage = Application.Parameters.GetBoolean("ShadingSceneSelectSavePDFPanel.SavePerPage", false);
			this.PaperSize = Application.Parameters.GetString("ShadingSceneSelectSavePDFPanel.PaperSize", PaperSizes[0]);
			this.Resolution = Application.Parameters.GetInt32("ShadingSceneSelectSavePDFPanel.Resolution", 150);
		}

		public void UpdateParameters()
		{
			Application.Parameters.set_Boolean("ShadingSceneSelectSavePDFPanel.SavePerPage", this.SavePerPage);
			Application.Parameters.set_String("ShadingSceneSelectSavePDFPanel.PaperSize", this.PaperSize);
			// Resolution writes 0 when no entry is selected.
			Application.Parameters.set_Int32("ShadingSceneSelectSavePDFPanel.Resolution", this.Resolution);
		}
	}
}
