using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Commands
{
	/// <summary>
	/// 継手管工法情報管理クラス
	/// </summary>
	public class PartsSubSetPipeJoiningMethodFunctions
	{
	}
}
