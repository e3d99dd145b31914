/*
 * Contract with one parameterless, void UpdateState member that implementers provide.
 */
namespace ValleLia.Forms.DockingBar {
	public interface IDockingBarViewportChild
	{
		void UpdateState();
	}
}
