using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Commands
{
	#region デリゲート
	/// <summary>
	/// コンボボックスの状態変化イベント
	/// </summary>
	public delegate void LayerComboBoxMaskStateChangedEventHandler(object sender, Layer layer);
	#endregion
}
