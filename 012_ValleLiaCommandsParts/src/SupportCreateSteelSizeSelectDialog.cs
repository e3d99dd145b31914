using System;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The steel size drop-down of a support's material A: the steel size picker of the selection
	/// tables, on the part parameter "Material_a:Type", which holds "typekey-size" (e.g.
	/// "L-40x40x5") as the tables do. Closing writes the choice back to the parameter.
	/// </summary>
	public class SupportCreateSteelSizeSelectDialog : OptionSupportSelectionSteelSizeSelectDialog
	{
		/// <summary>The steel types a support's material A may take (the picker's short keys).</summary>
		private const string SteelTypeKeys = "L,[,C,H,PH";

		private const string ParameterKey = "Material_a:Type";

		private readonly SupportCommandArg arg;

		public SupportCreateSteelSizeSelectDialog(SupportCommandArg arg)
			: base(SteelTypeKeys)
		{
			this.arg = arg;
			// Opens on the stored steel, so closing without a choice keeps it.
			this.AcquireParameters();
		}

		/// <summary>Selects the type and size the parameter holds; a value of another form leaves the first ones.</summary>
		public void AcquireParameters()
		{
			string value = this.arg.GetPartsParameters(ParameterKey, "");
			string[] values = value.Split('-');
			if (values.Length == 2)
			{
				this.SelectedSteelTypeKey = values[0];
				this.SelectedSteelSize = SteelSizeTable.Item.Parse(values[1]);
			}
		}

		/// <summary>The chosen steel as "typekey-size".</summary>
		public string GetSteelSizeText()
		{
			SteelSizeTable.Item size = this.SelectedSteelSize;
			size.JIS = false;
			return this.SelectedSteelTypeKey + "-" + size.ToRoundString(false);
		}

		protected override void OnClosed(EventArgs e)
		{
			this.arg.SetPartsParameters(ParameterKey, this.GetSteelSizeText());
			base.OnClosed(e);
		}
	}
}
