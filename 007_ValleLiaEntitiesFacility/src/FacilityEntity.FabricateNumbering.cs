using System;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 製作・単品番号: the numbering the fabrication numbering command gives a part (unit, fabrication
	/// and individual names and numbers). Never null; the command clones it, edits the clone and
	/// assigns it back. Copied, read and shown as the part's other numbering values are.
	/// </summary>
	public abstract partial class FacilityEntity : IFabricateNumbering
	{
		private FabricateNumberingInfo fabricateNumbering = new FabricateNumberingInfo();

		public FabricateNumberingInfo FabricateNumbering
		{
			get
			{
				return this.fabricateNumbering;
			}
			set
			{
				Backup();
				this.fabricateNumbering = (value != null) ? value : new FabricateNumberingInfo();
			}
		}

		/// <summary>
		/// The numbering's property values (Fabricate.NumberingUnitName ... NumberingIndividualNumber);
		/// a pair that is not set shows empty. False for any other name.
		/// </summary>
		private bool GetFabricateNumberingParameter(string parameterName, ref string value)
		{
			FabricateNumberingInfo info = this.fabricateNumbering;
			switch (parameterName)
			{
				case "NumberingUnitName":
					value = info.ExistUnitNumbering() ? info.UnitName : "";
					return true;
				case "NumberingUnitNumber":
					value = info.ExistUnitNumbering() ? info.UnitNumber.ToString() : "";
					return true;
				case "NumberingFabricateName":
					value = info.ExistFabricateNumbering() ? info.FabricateName : "";
					return true;
				case "NumberingFabricateNumber":
					value = info.ExistFabricateNumbering() ? info.FabricateNumber.ToString() : "";
					return true;
				case "NumberingIndividualName":
					value = info.ExistIndividualNumbering() ? info.IndividualName : "";
					return true;
				case "NumberingIndividualNumber":
					value = info.ExistIndividualNumbering() ? info.IndividualNumber.ToString() : "";
					return true;
			}
			return false;
		}
	}
}
