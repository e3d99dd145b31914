namespace ValleLia.Commands.Parts
{
	public partial class SpotPartsCtrlTree
	{
		/// <summary>
		/// The columns of the parametric grid (dataGridViewParam), as SetPartsItemData fills them:
		/// the label, the parameter's ID, the value shown and edited, and the value it started with.
		/// A value left empty falls back on the one it started with.
		/// </summary>
		private enum ParamDataColumn
		{
			Name = 0,
			ItemKey = 1,
			Data = 2,
			PrevData = Data,
			DefData = 3
		}

		/// <summary>
		/// The columns of the property grid (dataGridViewProperty) that are read by number: the
		/// property's key and its value (after the unit and the name).
		/// </summary>
		private enum EPropertyDataColumn
		{
			Key = 0,
			Value = 3
		}
	}

	/// <summary>
	/// The chained item numbers of the two ends of a route (PipeRoute in the entities: start 1,
	/// end 2).
	/// </summary>
	public enum ChainedItemType : short
	{
		Start = 1,
		End = 2
	}

	/// <summary>Chained item numbers the placing commands look up by role.</summary>
	internal static class ChainedItemTypes
	{
		/// <summary>The connector a placed part joins by: its first port.</summary>
		public const short Connecter = (short)ChainedItemType.Start;
	}
}
