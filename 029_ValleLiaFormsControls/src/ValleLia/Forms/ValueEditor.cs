using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	/// <summary>
	/// セルのテキストを表示するテキストエディタの使用クラス
	/// </summary>
	public abstract class ValueEditor
	{

		#region プロパティ

		/// <summary>
		/// エディタはダイアログか
		/// </summary>
		public abstract bool IsDialog
		{
			// Tells callers whether to call ShowDialog or ShowDropDown for this editor.
			get ;
		}

		#endregion

		/// <summary>
		/// データ配列の値をテキストデータに変換します。
		/// </summary>
		/// <param name="value">表示テキスト</param>
		/// <returns>データテキスト</returns>
		public virtual string ValueToDisplayText( string value )
		{
			// By default the stored text is shown unchanged.
			return value;
		}

		/// <summary>
		/// ダイアログを表示します。
		/// </summary>
		/// <param name="owner">オーナー</param>
		/// <param name="cellBounds">セルの位置</param>
		/// <param name="value">テキスト配列</param>
		/// <returns>戻り値</returns>
		public virtual string ShowDialog( System.Windows.Forms.Control owner, Rectangle cellBounds, string value )
		{
			// By default the dialog returns the value it was given, so nothing changes.
			return value;
		}

		/// <summary>
		/// ドロップダウンを表示します。
		/// </summary>
		/// <param name="owner">オーナー</param>
		/// <param name="cellBounds">セルの位置</param>
		/// <param name="value">テキスト配列</param>
		/// <param name="eventHandler">値が決定したときのイベントハンドラ</param>
		public virtual void ShowDropDown( Control owner, Rectangle cellBounds, string value, ValueChangedEventHandler eventHandler )
		{
		}
	}
}
