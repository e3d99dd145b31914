/*
 * System templates are built from a command type, a name and a file path; user templates take only
 * a name and a file path.
 */
namespace ValleLia.Tools
{
	public partial class FabricateSystemTemplateInfo
	{
		public FabricateSystemTemplateInfo( FabricateTemplateCommandType commandType, string name, string filePath )
			: base( name, filePath )
		{
			this.commandType = commandType;
		}
	}

	public partial class FabricateUserTemplateInfo
	{
		public FabricateUserTemplateInfo( string name, string filePath )
			: base( name, filePath )
		{
		}
	}
}
