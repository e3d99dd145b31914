namespace ValleLia.Shading
{
	/// <summary>
	/// Who wrote a markup and its state. The class name and the member names also key the markup
	/// settings that the markup panel and the scene dialogs keep: "ShadingMarkup.Author" + i and
	/// "ShadingMarkup.Status" + i (the history lists) and "ShadingMarkup.CreationAuthor".
	/// </summary>
	public class ShadingMarkup
	{
		/// <summary>The author of the markup.</summary>
		public string Author;

		/// <summary>The status of the markup (topic status).</summary>
		public string Status;

		/// <summary>The author who created the markup's topic.</summary>
		public string CreationAuthor;
	}
}
