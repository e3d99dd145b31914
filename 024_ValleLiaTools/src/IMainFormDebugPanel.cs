using System.Windows.Forms;

namespace ValleLia.Tools
{
	/// <summary>デバッグ用のパネルを表示する必要がある場合に使用します。</summary>
	public interface IMainFormDebugPanel
	{
		/// <summary>表示するパネル。</summary>
		UserControl Panel { get; }
	}
}
