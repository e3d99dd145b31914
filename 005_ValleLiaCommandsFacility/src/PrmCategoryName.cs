namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Categories of the reference parameters a command offers to take over from an entity; a
	/// key is category + PrefixName.Parameter + name, e.g. "Common.LayerID".
	/// </summary>
	public static class PrmCategoryName
	{
		public const string Common = nameof(Common);

		public const string PartsSubSet = nameof(PartsSubSet);

		public const string Route = nameof(Route);
	}

	/// <summary>Pieces of the reference parameter keys.</summary>
	public static class PrefixName
	{
		/// <summary>Joins a category and a name: "Route.PipeSize".</summary>
		public const string Parameter = ".";

		/// <summary>Prefix of the piping commands' stored choices: "Piping.Create.".</summary>
		public const string Piping_Create = "Piping.Create.";
	}
}
