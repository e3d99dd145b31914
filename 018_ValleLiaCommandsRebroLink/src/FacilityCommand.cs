namespace ValleLia.Commands
{
	/// <summary>
	/// Base of the commands that create and edit facility entities (routes, parts, equipment) in
	/// the drawing: a common command (CommandCommon), which carries the entity creation, search
	/// and update members these commands use.
	/// </summary>
	public abstract class FacilityCommand : CommandCommon
	{
		protected FacilityCommand()
		{
		}
	}
}
