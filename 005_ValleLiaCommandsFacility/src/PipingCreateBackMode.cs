/*
 * Public enumeration of the three Back-key behaviours available while creating piping.
 */
namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 配管作成時のBackキー動作。
	/// </summary>
	public enum PipingCreateBackMode
	{
		UndoRubber = 0,
		UndoOnly = 1,
		UndoSkip = 2,
	}
}
