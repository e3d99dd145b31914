namespace ValleLia.Commands
{
	public partial class DataLinkDefineExcelDialog
	{
		/// <summary>
		/// A property that the data-link definition puts out to the sheet: its ID, category and
		/// display name, and whether it is the key that links a row back to its entity.
		/// </summary>
		public class PropertyIDItem
		{
			public string ID { get; set; }
			public string Category { get; set; }
			public string Name { get; set; }
			public bool IsKey { get; set; }
			/// <summary>A property the user defined (a custom property) rather than a built-in one.</summary>
			public bool IsUserDefined { get; set; }
		}
	}
}
