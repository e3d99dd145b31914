namespace ValleLia.Tools
{
	/// <summary>
	/// The kinds of parts the sleeve pipe setting's pickers list, as the int mode
	/// SayaPipeSettingSelFolderDialog and SayaPipeSettingSelPartsDialog take: pipes, sleeve pipes,
	/// sleeve pipe fittings. Only the sleeve pipe dialogs of this part use it; it stands in the
	/// namespace their calls name.
	/// </summary>
	public static class PartsKind
	{
		/// <summary>Pipes (the pipe material folders).</summary>
		public const int Pipe = 0;

		/// <summary>Sleeve pipes.</summary>
		public const int Saya = 3;

		/// <summary>Sleeve pipe fittings (the options).</summary>
		public const int Option = 4;
	}
}
