/*
 * Exposes the electric attribute tab's boxes as typed values. Most properties pass straight
 * through to a value box or check box, while the two load capacities convert between the unit
 * their box shows and a fixed unit. Each unit flag picks the unit from its combo box and also
 * records the chosen index in a matching field. The capacity setters convert by the unit chosen at
 * that moment, so set the unit flag before the capacity.
 */
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The electric attribute tab of the parts tree (tabPageElectricAttribute): its boxes read and
	/// written as values, in the same units and rules as the design symbol control's tab
	/// (DesignSymbolCtrl), which holds the same boxes.
	/// </summary>
	public partial class SpotPartsCtrlTree
	{
		public double ElExtraLength
		{
			get => valueBoxElExtraLength.ValueDouble;
			set => valueBoxElExtraLength.ValueDouble = value;
		}

		public bool UseElLoadCapacityW
		{
			get => flatComboBoxUseElLoadCapacityW.Selected == 0;
			// Index 0 means watts and 1 kilowatts; the matching field is set too, so it keeps the
			// same index as the combo box.
			set
			{
				int n = value ? 0 : 1;
				flatComboBoxUseElLoadCapacityW.Selected = n;
				flatComboBoxUseElLoadCapacityW_Selected = n;
			}
		}

		public double ElLoadCapacityKW
		{
			// A zero or negative box value reads as 0. In watts the box value is divided by 1000,
			// so 1500 W reads as 1.5.
			get
			{
				var value = valueBoxElLoadCapacityKW.ValueDouble;
				if (value <= 0.0)
					value = 0.0;
				if (UseElLoadCapacityW)
					value /= 1000.0;
				return value;
			}
			// Writing does not clamp: 2.5 written while watts is chosen shows 2500 in the box.
			set
			{
				if (UseElLoadCapacityW)
					value *= 1000.0;
				valueBoxElLoadCapacityKW.ValueDouble = value;
			}
		}

		public bool UseElLoadCapacityKVA
		{
			get => flatComboBoxUseElLoadCapacityKVA.Selected == 1;
			// Here index 1 means kVA, the reverse of the watts combo, where index 1 means the
			// larger unit.
			set
			{
				int n = value ? 1 : 0;
				flatComboBoxUseElLoadCapacityKVA.Selected = n;
				flatComboBoxUseElLoadCapacityKVA_Selected = n;
			}
		}

		public double ElLoadCapacityVA
		{
			// A box value of 2 with kVA chosen reads as 2000 VA; a zero or negative value reads as
			// 0.
			get
			{
				var value = valueBoxElLoadCapacityVA.ValueDouble;
				if (value <= 0.0)
					value = 0.0;
				if (UseElLoadCapacityKVA)
					value *= 1000.0;
				return value;
			}
			set
			{
				if (UseElLoadCapacityKVA)
					value /= 1000.0;
				valueBoxElLoadCapacityVA.ValueDouble = value;
			}
		}

		public string ElPhase
		{
			get => valueBoxElPhase.Value;
			set => valueBoxElPhase.Value = value;
		}

		public double ElVoltage
		{
			get => valueBoxElVoltage.ValueDouble;
			set => valueBoxElVoltage.ValueDouble = value;
		}

		public double ElOpeRatedCurrent
		{
			get => valueBoxElOpeRatedCurrent.ValueDouble;
			set => valueBoxElOpeRatedCurrent.ValueDouble = value;
		}

		public double ElOpeMaxCurrent
		{
			get => valueBoxElOpeMaxCurrent.ValueDouble;
			set => valueBoxElOpeMaxCurrent.ValueDouble = value;
		}

		public string ElConstructionSection
		{
			get => valueBoxElConstructionSection.Value;
			set => valueBoxElConstructionSection.Value = value;
		}

		public string ElStartMethod
		{
			get => valueBoxElStartMethod.Value;
			set => valueBoxElStartMethod.Value = value;
		}

		public bool IsMoveWithElWire
		{
			get => checkBoxMoveWithWire.Checked;
			set => checkBoxMoveWithWire.Checked = value;
		}

		public bool IsElWireAutoOffset
		{
			get => checkBoxIsAutoOffsetForElectricWire.Checked;
			set => checkBoxIsAutoOffsetForElectricWire.Checked = value;
		}
	}
}
