/*
 * Collects the diffuser settings of one smoke exhaust area through number rows and auto check
 * boxes. Each auto check box disables its boxes while checked. Empty size or ratio boxes read as
 * -1, and setting a negative value empties the box. In table mode only the range row exists.
 */
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 排煙口の設定: the passing air speed and the diffusers of one smoke exhaust area (width,
	/// height, aperture ratio, count), each either set or left to the automatic selection; -1
	/// stands for several values. With table true (no area) it sets the range of the automatic
	/// selection only (排煙口の選定).
	/// </summary>
	public class SmokeExhaustAreaDiffuserSelectionDialog : InputDialogBase
	{
		private readonly TextBox rangeBox;
		private readonly TextBox speedBox;
		private readonly TextBox widthBox;
		private readonly TextBox heightBox;
		private readonly TextBox ratioBox;
		private readonly TextBox countBox;
		private readonly CheckBox autoSizeCheckBox;
		private readonly CheckBox autoRatioCheckBox;
		private readonly CheckBox autoCountCheckBox;

		public SmokeExhaustAreaDiffuserSelectionDialog(bool table, SmokeExhaustArea area)
			: base(table ? LanguageText.SmokeExhaustAreaDiffuserSelectionDialog.Title02 : LanguageText.SmokeExhaustAreaDiffuserSelectionDialog.Title01)
		{
			if (area != null)
			{
				AddTextRow("区画", area.Name, true);
			}
			rangeBox = AddNumberRow("自動選定の範囲", 0, false);
			if (table)
			{
				// In table mode every field below stays null, so only AutoSelectionRange is
				// usable.
				return;
			}
			speedBox = AddNumberRow("通過風速 (m/s)", 0, false);
			autoSizeCheckBox = AddRow("", new CheckBox { Text = "寸法を自動選定", AutoSize = true });
			widthBox = AddNumberRow("横 (mm)", 0, false);
			heightBox = AddNumberRow("縦 (mm)", 0, false);
			autoRatioCheckBox = AddRow("", new CheckBox { Text = "開口面積比を自動", AutoSize = true });
			ratioBox = AddNumberRow("開口面積比", 0, false);
			autoCountCheckBox = AddRow("", new CheckBox { Text = "個数を自動", AutoSize = true });
			countBox = AddNumberRow("個数", 0, false);
			// Checking an auto box disables its inputs; the handlers fire only on a change, and
			// the initial unchecked state already leaves the boxes enabled.
			autoSizeCheckBox.CheckedChanged += (s, e) => { widthBox.Enabled = heightBox.Enabled = !autoSizeCheckBox.Checked; };
			autoRatioCheckBox.CheckedChanged += (s, e) => { ratioBox.Enabled = !autoRatioCheckBox.Checked; };
			autoCountCheckBox.CheckedChanged += (s, e) => { countBox.Enabled = !autoCountCheckBox.Checked; };
		}

		public int AutoSelectionRange
		{
			// The cast truncates, so 2.7 gives 2; empty text gives 0.
			get { return (int)(ReadNumber(rangeBox) ?? 0); }
			set { rangeBox.Text = value.ToString(); }
		}

		public double PassingAirSpeed
		{
			get { return ReadNumber(speedBox) ?? 0; }
			set { speedBox.Text = value.ToString(); }
		}

		public bool IsAutoDiffuserWidth
		{
			get { return autoSizeCheckBox.Checked; }
			set { autoSizeCheckBox.Checked = value; }
		}

		/// <summary>
		/// Width and height share one check box, so setting either property sets both, and the last
		/// assignment wins.
		/// </summary>
		public bool IsAutoDiffuserHeight
		{
			get { return autoSizeCheckBox.Checked; }
			set { autoSizeCheckBox.Checked = value; }
		}

		public double DiffuserWidth
		{
			// Empty or unreadable text reads as -1, the several-values marker. The setter turns
			// any negative value into empty text, so setting -1 reads back as -1.
			get { return ReadNumber(widthBox) ?? -1; }
			set { widthBox.Text = value < 0 ? string.Empty : value.ToString(); }
		}

		public double DiffuserHeight
		{
			get { return ReadNumber(heightBox) ?? -1; }
			set { heightBox.Text = value < 0 ? string.Empty : value.ToString(); }
		}

		public bool IsAutoApertureRatio
		{
			get { return autoRatioCheckBox.Checked; }
			set { autoRatioCheckBox.Checked = value; }
		}

		public double ApertureRatio
		{
			get { return ReadNumber(ratioBox) ?? -1; }
			set { ratioBox.Text = value < 0 ? string.Empty : value.ToString(); }
		}

		public bool IsAutoDiffuserCount
		{
			get { return autoCountCheckBox.Checked; }
			set { autoCountCheckBox.Checked = value; }
		}

		public int DiffuserCount
		{
			// Unlike width and height, an empty count reads as 0, not -1.
			get { return (int)(ReadNumber(countBox) ?? 0); }
			set { countBox.Text = value.ToString(); }
		}

		/// <summary>
		/// A set size needs both width and height (one of them alone cannot be left mixed).
		/// </summary>
		protected override bool IsValidInput()
		{
			// The speedBox null test skips the check in table mode. For example, width 600 with an
			// empty height gives 600 and -1, which differ in sign, so a warning is shown; both
			// empty passes.
			if (speedBox != null && !autoSizeCheckBox.Checked && (DiffuserWidth < 0) != (DiffuserHeight < 0))
			{
				Application.MessageBox.Show(LanguageText.SmokeExhaustAreaDiffuserSelectionDialog.ErrorMessage01, null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}
	}
}
