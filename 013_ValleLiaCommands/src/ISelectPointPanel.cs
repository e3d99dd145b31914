using ValleLia.Databases;

namespace ValleLia.Commands
{
	/// <summary>
	/// 点選択パラメータパネルの機能を定義する
	/// </summary>
	public interface ISelectPointPanel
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
        /// 基準角パネルの有効無効を得て、またセットする
        /// </summary>
		bool EnabledBaseAngle
        {
            /// <summary>
            /// 有効無効状態を得る
            /// </summary>
			get;
            /// <summary>
            /// 有効無効状態をセットする
            /// </summary>
			set;
        }

        /// <summary>
        /// 基準角を得て、またセットする
        /// </summary>
		double BaseAngle
        {
            /// <summary>
            /// 基準角を得る
            /// </summary>
			get;
            /// <summary>
            /// 基準角をセットする
            /// </summary>
			set;
        }

        /// <summary>
        /// 線長さピッチ(イメージ)を得て、またセットする
        /// </summary>
		double LengthPitchPaper
        {
            /// <summary>
            /// 線長さピッチ(イメージ)を得る
            /// </summary>
			get;
            /// <summary>
            /// 線長さピッチ(イメージ)をセットする
            /// </summary>
			set;
        }

        /// <summary>
        /// 線長さピッチ(VP)を得て、またセットする
        /// </summary>
		double LengthPitchModel
        {
            /// <summary>
            /// 線長さピッチ(VP)を得る
            /// </summary>
			get;
            /// <summary>
            /// 線長さピッチ(VP)をセットする
            /// </summary>
			set;
        }

        /// <summary>
        /// 角度ピッチを得て、またセットする
        /// </summary>
		string AnglePitch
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
		
        /// <summary>
		/// パラメータのキーを設定する。
		/// </summary>
		/// <param name="key">パラメータのキー</param>
		/// <param name="defaultRevise">修正モードの初期値</param>
		/// <param name="defaultSearch">探すモードの初期値</param>
		/// <param name="defaultLengthPitchPaper">線長さピッチ(イメージ)の初期値</param>
		/// <param name="defaultLengthPitchModel">線長さピッチ(VP)の初期値</param>
		/// <param name="defaultAnglePitch">角度ピッチの初期値</param>
		void SetParameterKey(string key, bool defaultRevise, bool defaultSearch,  double defaultLengthPitchPaper, double defaultLengthPitchModel, string defaultAnglePitch);

		/// <summary>
		///　修正モードのパラメータのキーを設定する。
		/// </summary>
		/// <param name="key">パラメータのキー</param>
		/// <param name="defaultValue">修正モードの初期値</param>
		void SetParameterKeyOfRevise(string key, bool defaultValue);

		/// <summary>
		/// 探すモードのパラメータのキーを設定する。
		/// </summary>
		/// <param name="key">パラメータのキー</param>
		/// <param name="defaultValue">探すモードの初期値</param>
		void SetParameterKeyOfSearch(string key, bool defaultValue);

		/// <summary>
		/// 線長さピッチ(イメージ)のパラメータのキーを設定する。
		/// </summary>
		/// <param name="key">パラメータのキー</param>
		/// <param name="defaultValue">線長さピッチ(イメージ)の初期値</param>
		void SetParameterKeyOfLengthPitchPaper(string key, double defaultValue);

		/// <summary>
		/// 線長さピッチ(VP)のパラメータのキーを設定する。
		/// </summary>
		/// <param name="key">パラメータのキー</param>
		/// <param name="defaultValue">線長さピッチ(VP)の初期値</param>
		void SetParameterKeyOfLengthPitchModel(string key, double defaultValue);

		/// <summary>
		/// 角度ピッチのパラメータのキーを設定する。
		/// </summary>
		/// <param name="key">パラメータのキー</param>
		/// <param name="defaultValue">角度ピッチの初期値</param>
		void SetParameterKeyOfAnglePitch(string key, string defaultValue);
	}
}
