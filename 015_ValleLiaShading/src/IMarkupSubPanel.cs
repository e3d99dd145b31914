namespace ValleLia.Shading
{
	/// <summary>
	/// A tool page of the markup panel: shows the drawing defaults of its tool, or the parameters
	/// of the selected items while they are edited.
	/// </summary>
	public interface IMarkupSubPanel
	{
		void StartDrawingMode();
		void EndDrawingMode();
		void StartEditMode(MarkupItems markupItems);
		void EndEditMode();
	}
}
