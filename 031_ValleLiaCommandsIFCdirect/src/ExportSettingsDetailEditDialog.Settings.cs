/*
 * Copies one export setting set between the dialog's controls and saveSets, in either direction:
 * the check boxes, the radio pairs, the insulation box, the divide track bar and the pset version
 * combo. SetSettings reads a set into the controls and SaveDialogSettingToSaveSet writes the
 * controls back into a set. Both pick the set by index and do nothing for an index outside the
 * list. A field added to one method needs the matching line in the other, or that field will not
 * round-trip.
 */
using System;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Tools.IFCdirect;

namespace ValleLia.Commands.IFCdirect
{
	/// <summary>
	/// Between the dialog's controls and the export setting sets.
	/// </summary>
	public partial class ExportSettingsDetailEditDialog
	{
		/// <summary>Shows the set at index in the controls (nothing for an index out of range).</summary>
		private void SetSettings(int index)
		{
			// This guard keeps saveSets[index] from throwing. For a negative index or one at Count
			// or beyond, the controls keep showing what they showed before.
			if (index < 0 || index >= this.saveSets.Count)
			{
				return;
			}
			ExportSaveSet set = this.saveSets[index];
			this.labelSaveSetComment.Text = set.comment;
			this.checkBoxEnableExternal.Checked = set.EnableExternal;
			this.checkBoxEnablePipe.Checked = set.EnablePipe;
			this.checkBoxEnableDuct.Checked = set.EnableDuct;
			this.checkBoxEnableDiffuser.Checked = set.EnableDiffuser;
			this.checkBoxEnableElectric.Checked = set.EnableElectric;
			this.checkBoxEnableMachine.Checked = set.EnableMachine;
			this.checkBoxEnableSteel.Checked = set.EnableSteel;
			this.checkBoxEnableArchitecture.Checked = set.EnableArchitecture;
			this.checkBoxEnableSleeve.Checked = set.EnableSleeve;
			this.checkBoxEnableSpace.Checked = set.EnableSpace;
			this.checkBoxEnableFireCompartment.Checked = set.EnableFireCompartment;
			this.checkBoxEnableCGColor.Checked = set.EnableCGColor;
			this.radioButtonShapeSwept.Checked = set.ShapeTypeSwept;
			// Each radio pair is set on both buttons, so the pair shows the set's choice whatever
			// was checked before.
			this.radioButtonShapeBrep.Checked = !set.ShapeTypeSwept;
			this.radioButtonStringJis.Checked = set.StringTypeSJis;
			this.radioButtonStringUtf.Checked = !set.StringTypeSJis;
			// The three-valued InsulationDrawing maps onto one check box and two radios. None
			// clears the box and leaves the diameter radio checked. CreateIfcType checks the box
			// and the covering radio. Any other value checks the box and the diameter radio.
			this.checkBoxInsulationThickness.Checked = set.InsulationDrawing != InsulationDrawings.None;
			this.radioButtonInsulationToDiameterOutSide.Checked = set.InsulationDrawing != InsulationDrawings.CreateIfcType;
			this.radioButtonInsulationToIfcCoveringType.Checked = set.InsulationDrawing == InsulationDrawings.CreateIfcType;
			// The stored level is clamped into the track bar's range, because TrackBar rejects a
			// Value outside Minimum..Maximum. For example, with a range of 1..5 a stored 9 shows
			// as 5, and a later save writes 5 back.
			this.divideTrackBar.Value = System.Math.Max(this.divideTrackBar.Minimum, System.Math.Min(this.divideTrackBar.Maximum, set.DivideLevel));
			// This selects the first item whose Value parses to exactly the stored version (double
			// equality). If no item matches, the combo keeps its current selection.
			for (int i = 0; i < this.comboBoxPsetVersion.Items.Count; i++)
			{
				ValueListItem item = this.comboBoxPsetVersion.Items[i] as ValueListItem;
				if (item != null && ValleLia.Math.StringConvert.ToDouble(item.Value) == set.PsetVersion)
				{
					this.comboBoxPsetVersion.SelectedIndex = i;
					break;
				}
			}
		}

		/// <summary>Takes the controls into the set at index (nothing for an index out of range).</summary>
		private void SaveDialogSettingToSaveSet(int index)
		{
			if (index < 0 || index >= this.saveSets.Count)
			{
				return;
			}
			ExportSaveSet set = this.saveSets[index];
			set.EnableExternal = this.checkBoxEnableExternal.Checked;
			set.EnablePipe = this.checkBoxEnablePipe.Checked;
			set.EnableDuct = this.checkBoxEnableDuct.Checked;
			set.EnableDiffuser = this.checkBoxEnableDiffuser.Checked;
			set.EnableElectric = this.checkBoxEnableElectric.Checked;
			set.EnableMachine = this.checkBoxEnableMachine.Checked;
			set.EnableSteel = this.checkBoxEnableSteel.Checked;
			set.EnableArchitecture = this.checkBoxEnableArchitecture.Checked;
			set.EnableSleeve = this.checkBoxEnableSleeve.Checked;
			set.EnableSpace = this.checkBoxEnableSpace.Checked;
			set.EnableFireCompartment = this.checkBoxEnableFireCompartment.Checked;
			set.EnableCGColor = this.checkBoxEnableCGColor.Checked;
			set.ShapeTypeSwept = this.radioButtonShapeSwept.Checked;
			set.StringTypeSJis = this.radioButtonStringJis.Checked;
			// This is the inverse of the mapping in SetSettings. An unchecked box gives None.
			// Otherwise the covering radio gives CreateIfcType and the other radio gives
			// ReplaceDiameter.
			set.InsulationDrawing = !this.checkBoxInsulationThickness.Checked ? InsulationDrawings.None
				: this.radioButtonInsulationToIfcCoveringType.Checked ? InsulationDrawings.CreateIfcType : InsulationDrawings.ReplaceDiameter;
			set.DivideLevel = this.divideTrackBar.Value;
			// With no selected item, or one that is not a ValueListItem, PsetVersion keeps its
			// previous value.
			ValueListItem item = this.comboBoxPsetVersion.SelectedItem as ValueListItem;
			if (item != null)
			{
				set.PsetVersion = ValleLia.Math.StringConvert.ToDouble(item.Value);
			}
		}
	}
}
