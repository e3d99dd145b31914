using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tools;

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
		#region views
		// The bits of ViewMaskFlags that name a view (the others say how a part is drawn).
		private const Part.ViewMaskFlags ViewBits = (Part.ViewMaskFlags)0xF0FFFu;

		/// <summary>
		/// The views the edited part has figures in: the union of its figures' view masks.
		/// </summary>
		private Part.ViewMaskFlags GetViewType()
		{
			Part.ViewMaskFlags viewType = Part.ViewMaskFlags.None;
			if (editPartsItem != null && editPartsItem.Parts != null)
			{
				foreach (Part part in editPartsItem.Parts.Values)
					viewType |= part.ViewMask & ViewBits;
			}
			return viewType;
		}

		/// <summary>
		/// Takes the given views off the edited part's figures; a figure left in no view is
		/// removed. The previews are drawn again.
		/// </summary>
		private void DeleteParts(Part.ViewMaskFlags viewMask)
		{
			if (editPartsItem == null || editPartsItem.Parts == null)
				return;
			System.Collections.Generic.List<string> removeKeys = new System.Collections.Generic.List<string>();
			foreach (System.Collections.Generic.KeyValuePair<string, Part> pair in editPartsItem.Parts)
			{
				if ((pair.Value.ViewMask & viewMask) == Part.ViewMaskFlags.None)
					continue;
				pair.Value.ViewMask &= ~viewMask;
				if ((pair.Value.ViewMask & ViewBits) == Part.ViewMaskFlags.None)
					removeKeys.Add(pair.Key);
			}
			foreach (string key in removeKeys)
				editPartsItem.Parts.Remove(key);
			DrawPreviewImage();
		}
		#endregion
		#region chained items grid
		/// <summary>
		/// Fills the chain grid from the edited part's chained items: one row a size of each item,
		/// named ChainedSize_(item No)_(size number from 1), with the item in the row's Tag.
		/// </summary>
		private void LoadPartsChainedItem()
		{
			dataGridViewChain.Rows.Clear();
			if (editPartsItem == null || editPartsItem.ChainedItems == null)
			{
				UpdateChainButtons();
				return;
			}
			foreach (PartsChainedItem item in editPartsItem.ChainedItems)
			{
				string[] labels;
				switch (item.SizeType)
				{
					case PartsChainedItem.SizeTypes.RectDuct:
						labels = new string[] { "W", "H" };
						break;
					case PartsChainedItem.SizeTypes.RefrigerantPipe:
						labels = new string[] { "ガス", "液" };
						break;
					case PartsChainedItem.SizeTypes.RefrigerantPipe3:
						labels = new string[] { "吸入ガス", "吹出ガス", "液" };
						break;
					default:
						labels = new string[] { "サイズ" };
						break;
				}
				string flow = item.FlowDirection == PartsChainedItem.FlowDirections.None ? "" : item.FlowDirection.ToString();
				for (int i = 0; i < labels.Length; i++)
				{
					string size = (item.SizeList != null && i < item.SizeList.Count) ? ValleLia.Math.StringConvert.ToString(item.SizeList[i]) : "";
					int row = dataGridViewChain.Rows.Add("ChainedSize_" + item.No + "_" + (i + 1), item.No + ":" + labels[i], size, flow);
					dataGridViewChain.Rows[row].Tag = item;
				}
			}
			UpdateChainButtons();
		}

		// A size cell takes a number; text that is none keeps the cell's old value.
		private void dataGridViewChain_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
		{
			double value;
			if (double.TryParse(e.Value as string, out value))
			{
				e.Value = ValleLia.Math.StringConvert.ToString(value);
				e.ParsingApplied = true;
			}
			else
			{
				e.Value = dataGridViewChain[e.ColumnIndex, e.RowIndex].Value;
				e.ParsingApplied = true;
			}
		}

		// An edited size goes back into its chained item's size list, and the preview is drawn again.
		private void dataGridViewChain_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0 || e.ColumnIndex != columnChainSize.Index)
				return;
			DataGridViewRow row = dataGridViewChain.Rows[e.RowIndex];
			PartsChainedItem item = row.Tag as PartsChainedItem;
			string name = row.Cells[0].Value as string;
			double value;
			if (item == null || name == null || !double.TryParse(row.Cells[e.ColumnIndex].Value as string, out value))
				return;
			int index = name.Substring(name.LastIndexOf('_') + 1).ToInt32() - 1;
			if (index < 0)
				return;
			if (item.SizeList == null)
				item.SizeList = new System.Collections.Generic.List<double>();
			while (item.SizeList.Count <= index)
				item.SizeList.Add(0.0);
			item.SizeList[index] = value;
			DrawPreviewImage();
		}
		#endregion
		#region names, aggregation and views
		// The labels beside the aggregate name and model number show what is typed, as the parts
		// tree does.
		private void textBoxPartsName_TextChanged(object sender, EventArgs e)
		{
			labelPartsName.Text = textBoxPartsName.Text;
		}

		private void textBoxItemName_TextChanged(object sender, EventArgs e)
		{
			labelPartsNo.Text = textBoxItemName.Text;
		}

		// The aggregation groups are chosen only for a part that is aggregated.
		private void radioButtonAggregate_CheckedChanged(object sender, EventArgs e)
		{
			bool aggregate = radioButtonAggregate.Checked;
			comboBoxGroupType.Enabled = aggregate;
			comboBoxGroup1.Enabled = aggregate;
			comboBoxGroup2.Enabled = aggregate;
			comboBoxGroup3.Enabled = aggregate;
		}

		// The chosen group goes into the edited entity, and the IFC class shown follows it. Load
		// calls this with null arguments.
		private void comboBoxGroupType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (editEntity == null || comboBoxGroupType.SelectedIndex < 0)
				return;
			if (UpdateDummyEntityAggregateGroup())
				UpdateIfc4EntityInformation();
		}

		// Paper or real size of the single symbol: the chained items' single lengths follow it.
		private void radioButtonRealSize_CheckedChanged(object sender, EventArgs e)
		{
			if (init || editPartsItem == null)
				return;
			if (ResetSingleLength())
				LoadPartsChainedItem();
			DrawPreviewImage();
		}

		// Whether the plan figure stands for the other view / the single symbol; PartsItem reads
		// these flags back (IsPlaneViewInOther, IsPlaneViewInSingle).
		private void CheckBoxPlaneViewInOther_CheckedChanged(object sender, EventArgs e)
		{
			SetPlaneViewFlag("IsPlaneViewInOther", checkBoxPlaneViewInOther.Checked);
		}

		private void CheckBoxPlaneViewInSingle_CheckedChanged(object sender, EventArgs e)
		{
			SetPlaneViewFlag("IsPlaneViewInSingle", checkBoxPlaneViewInSingle.Checked);
		}

		private void SetPlaneViewFlag(string key, bool value)
		{
			if (init || editPartsItem == null)
				return;
			editPartsItem.PropertyDatasReferrer.SetData(key, value.ToString(), "", PartsDataTypes.ManualEntry);
			DrawPreviewImage();
		}
		#endregion
	}
}
