/*
 * Applies one passing air speed to several smoke exhaust areas. Areas are listed with their
 * current diffuser size and count. GetSelectedAreaIds maps the checked positions back to area IDs,
 * and the speed is required only when the don't-change box is unchecked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// The diffuser selection of several areas at once: the areas to apply to (all checked at
	/// first) and their passing air speed, set or left automatic.
	/// </summary>
	public class SmokeExhaustAreaMultipleDiffuserSelectionDialog : InputDialogBase
	{
		private readonly CheckedListBox areasListBox;
		private readonly TextBox speedBox;
		private readonly CheckBox autoSpeedCheckBox;
		/// <summary>
		/// Parallel to the list items, so index i of the list holds the ID in areaIds[i].
		/// </summary>
		private readonly List<uint> areaIds = new List<uint>();

		/// <param name="apertures">per area: diffuser width, height and count</param>
		public SmokeExhaustAreaMultipleDiffuserSelectionDialog(SmokeExhaustAreaSetting setting, List<SmokeExhaustArea> areas, Dictionary<uint, Tuple<double, double, int>> apertures)
			: base(LanguageText.SmokeExhaustAreaDiffuserSelectionDialog.Title02)
		{
			areasListBox = AddRow("区画", new CheckedListBox { CheckOnClick = true, Height = 160, Width = 260 });
			foreach (SmokeExhaustArea area in areas)
			{
				Tuple<double, double, int> aperture;
				string text = area.Name;
				// The suffix appears only for a known aperture with a count above 0, for example "
				// (600×400, 2)".
				if (apertures.TryGetValue(area.ID, out aperture) && aperture.Item3 > 0)
				{
					text += string.Format(" ({0}×{1}, {2})", aperture.Item1, aperture.Item2, aperture.Item3);
				}
				areasListBox.Items.Add(text, true);
				areaIds.Add(area.ID);
			}
			autoSpeedCheckBox = AddRow("", new CheckBox { Text = "通過風速を変更しない", AutoSize = true, Checked = true });
			speedBox = AddNumberRow("通過風速 (m/s)", 0, false);
			// Disabled to match the don't-change box's initial checked state, since CheckedChanged
			// has not fired yet.
			speedBox.Enabled = false;
			autoSpeedCheckBox.CheckedChanged += (s, e) => { speedBox.Enabled = !autoSpeedCheckBox.Checked; };
		}

		public bool IsAutoPassingAirSpeed => autoSpeedCheckBox.Checked;

		public double PassingAirSpeed
		{
			get { return ReadNumber(speedBox) ?? 0; }
			set { speedBox.Text = value.ToString(); }
		}

		public List<uint> GetSelectedAreaIds()
		{
			var ids = new List<uint>();
			foreach (int index in areasListBox.CheckedIndices)
			{
				ids.Add(areaIds[index]);
			}
			return ids;
		}

		protected override bool IsValidInput()
		{
			// A null read makes the lifted comparison false, so empty text fails, as do zero and
			// negative speeds.
			return autoSpeedCheckBox.Checked || ReadNumber(speedBox) > 0;
		}
	}
}
