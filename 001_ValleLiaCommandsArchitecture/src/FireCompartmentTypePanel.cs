using System;
using System.Windows.Forms;

using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 防火区画の種類 (division type, and the user's name for the Other type) that
	/// FireCompartmentCreate reads for the layer and the entity; set through SetItem.
	/// </summary>
	public class FireCompartmentTypePanel : UserControl
	{
		private static FireCompartmentDivisionType divisionTypeBackup = FireCompartmentDivisionType.Area;
		private static string divisionNameBackup = string.Empty;

		private readonly bool isEdit;
		private FireCompartmentDivisionType divisionType;
		private string divisionName;

		public event EventHandler DivisionTypeChanged;

		/// <param name="isEdit">true when an existing compartment is edited; only a new one's choice is kept for the next command</param>
		public FireCompartmentTypePanel(bool isEdit)
		{
			Text = "Division";
			this.isEdit = isEdit;
			this.divisionType = divisionTypeBackup;
			this.divisionName = divisionNameBackup;
		}

		public FireCompartmentDivisionType DivisionType
		{
			get { return divisionType; }
		}

		public string DivisionName
		{
			get { return divisionName; }
		}

		public void SetItem(FireCompartmentDivisionType type, string name)
		{
			bool changed = type != divisionType || name != divisionName;
			divisionType = type;
			divisionName = name ?? string.Empty;
			if (!isEdit)
			{
				divisionTypeBackup = divisionType;
				divisionNameBackup = divisionName;
			}
			if (changed && DivisionTypeChanged != null)
				DivisionTypeChanged(this, EventArgs.Empty);
		}
	}
}
