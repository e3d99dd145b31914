using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// 反映機能のある子パネルが備えるべき機能を定義する。
	/// </summary>
	public interface IReflectableChildPanel
	{
		/// <summary>
		/// パラメータを反映する。
		/// </summary>
		/// <param name="checkedIDs">チェックされたID</param>
		void ReflectParameters(StringCollection checkedIDs);
	}
}
