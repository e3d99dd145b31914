using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The item dialog's buttons and grids hand on to its property and chain operations, and its
	/// electric values are shown in the properties linked to them, as the parts tree does.
	/// </summary>
	public partial class UserPartsCreateItemDialog
	{
		#region properties
		private void buttonPropertyAdd_Click(object sender, EventArgs e)
		{
			AddProperty();
		}

		private void buttonPropertyEdit_Click(object sender, EventArgs e)
		{
			EditProperty();
		}

		private void buttonPropertyDelete_Click(object sender, EventArgs e)
		{
			DeleteProperty();
		}

		private void dataGridViewProperty_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0)
				EditProperty();
		}

		private void dataGridViewProperty_SelectionChanged(object sender, EventArgs e)
		{
			UpdatePropertyButtons();
		}
		#endregion

		#region chained items
		private void buttonChainEdit_Click(object sender, EventArgs e)
		{
			EditChain();
		}

		private void dataGridViewChain_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0)
				EditChain();
		}

		private void buttonChainUp_ButtonClick(object sender, EventArgs e)
		{
			ReorderChain(true);
		}

		private void buttonChainDown_ButtonClick(object sender, EventArgs e)
		{
			ReorderChain(false);
		}

		private void dataGridViewChain_SelectionChanged(object sender, EventArgs e)
		{
			UpdateChainButtons();
		}
		#endregion

		#region electric attributes
		private bool IsElectricValueChangedByUser
		{
			get { return this.arg != null && !this.arg.DataChangeing; }
		}

		private void ValueBoxElPhase_ValueChanged(object sender, EventArgs e)
		{
			if (IsElectricValueChangedByUser)
				UpdatePropertyTab("ElPhase", ElPhase);
		}

		private void ValueBoxElVoltage_ValueChanged(object sender, EventArgs e)
		{
			if (IsElectricValueChangedByUser)
				UpdatePropertyTab("ElVoltage", ElVoltage.ToString());
		}

		private void ValueBoxElOpeRatedCurrent_ValueChanged(object sender, EventArgs e)
		{
			if (IsElectricValueChangedByUser)
				UpdatePropertyTab("ElOpeRatedCurrent", ElOpeRatedCurrent.ToString());
		}

		private void ValueBoxElOpeMaxCurrent_ValueChanged(object sender, EventArgs e)
		{
			if (IsElectricValueChangedByUser)
				UpdatePropertyTab("ElOpeMaxCurrent", ElOpeMaxCurrent.ToString());
		}

		private void ValueBoxElStartMethod_ValueChanged(object sender, EventArgs e)
		{
			if (IsElectricValueChangedByUser)
				UpdatePropertyTab("ElStartMethod", ElStartMethod);
		}

		/// <summary>The property shows the load in W whatever unit the box is in.</summary>
		private void ValueBoxElLoadCapacityKW_ValueChanged(object sender, EventArgs e)
		{
			if (IsElectricValueChangedByUser)
				UpdatePropertyTab("ElLoadCapacityKW", (ElLoadCapacityKW * 1000).ToString());
		}

		private void ValueBoxElLoadCapacityVA_ValueChanged(object sender, EventArgs e)
		{
			if (IsElectricValueChangedByUser)
				UpdatePropertyTab("ElLoadCapacityVA", ElLoadCapacityVA.ToString());
		}

		/// <summary>A new unit converts the box's value (W and kW); the first choice only records it.</summary>
		private void FlatComboBoxUseElLoadCapacityW_SelectedChanged(object sender, EventArgs e)
		{
			if (this.flatComboBoxUseElLoadCapacityW_Selected == this.flatComboBoxUseElLoadCapacityW.Selected)
				return;
			bool isFirst = (this.flatComboBoxUseElLoadCapacityW_Selected == -1);
			this.flatComboBoxUseElLoadCapacityW_Selected = this.flatComboBoxUseElLoadCapacityW.Selected;
			if (!isFirst)
			{
				if (UseElLoadCapacityW)
					this.valueBoxElLoadCapacityKW.ValueDouble = this.valueBoxElLoadCapacityKW.ValueDouble * 1000;
				else
					this.valueBoxElLoadCapacityKW.ValueDouble = this.valueBoxElLoadCapacityKW.ValueDouble / 1000;
			}
		}

		/// <summary>A new unit converts the box's value (VA and kVA); the first choice only records it.</summary>
		private void FlatComboBoxUseElLoadCapacityKVA_SelectedChanged(object sender, EventArgs e)
		{
			if (this.flatComboBoxUseElLoadCapacityKVA_Selected == this.flatComboBoxUseElLoadCapacityKVA.Selected)
				return;
			bool isFirst = (this.flatComboBoxUseElLoadCapacityKVA_Selected == -1);
			this.flatComboBoxUseElLoadCapacityKVA_Selected = this.flatComboBoxUseElLoadCapacityKVA.Selected;
			if (!isFirst)
			{
				if (UseElLoadCapacityKVA)
					this.valueBoxElLoadCapacityVA.ValueDouble = this.valueBoxElLoadCapacityVA.ValueDouble / 1000;
				else
					this.valueBoxElLoadCapacityVA.ValueDouble = this.valueBoxElLoadCapacityVA.ValueDouble * 1000;
			}
		}
		#endregion
	}
}
