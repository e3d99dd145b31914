using ValleLia.Databases;

namespace ValleLia.Commands
{
	/// <summary>
	/// 角度選択パラメータパネルの機能を定義する
	/// </summary>
	public interface ISelectAnglePanel
	{
        /// <summary>
        /// 修正チェックボタンを得て、またセットする
        /// </summary>
        bool Revise
        {
            /// <summary>
            /// チェックボタン状態を得る
            /// </summary>
            get;
            /// <summary>
            /// チェックボタン状態をセットする
            /// </summary>
            set;
        }

        /// <summary>
        /// 探すチェックボタンを得て、またセットする
        /// </summary>
        bool Search
        {
            /// <summary>
            /// チェックボタン状態を得る
            /// </summary>
            get;
            /// <summary>
            /// チェックボタン状態をセットする
            /// </summary>
            set;
        }

        /// <summary>
        /// 角度ピッチを得て、またセットする
        /// </summary>
		double AnglePitch
        {
            /// <summary>
            /// 角度ピッチを得る
            /// </summary>
			get;
            /// <summary>
            /// 角度ピッチをセットする
            /// </summary>
			set;
        }
	}
}
