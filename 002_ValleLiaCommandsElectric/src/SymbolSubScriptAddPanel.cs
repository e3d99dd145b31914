namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// The subscript text panel of the add command: the edit command's panel (text box, history
	/// drop-down, ParamChanged on each change), the history shared by both.
	/// </summary>
	public class SymbolSubScriptAddPanel : SymbolSubScriptEditPanel
	{
	}
}
