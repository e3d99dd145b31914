using System;
using ValleLia.Databases;

namespace ValleLia.Commands {
	/// <summary>
	/// 高さパラメータパネルの機能を定義する
	/// </summary>
	public interface IHeightPanel {
		/// <summary>
		/// 高さ機能の有効無効フラグを得て、またセットする
		/// </summary>
		bool IsEnabledHeight {
			/// <summary>
			/// 有効フラグを得る
			/// </summary>
			get;
			/// <summary>
			/// 有効フラグをセットする
			/// </summary>
			set;
		}

		/// <summary>
		/// 高さ(ゼロ参照)を得て、またセットする
		/// </summary>
		double HeightFromZero {
			/// <summary>
			/// 高さ(ゼロ参照)を得る
			/// </summary>
			get;
			/// <summary>
			/// 高さ(ゼロ参照)をセットする
			/// </summary>
			set;
		}

		/// <summary>
		/// 高さ(基準階参照)を得て、またセットする
		/// </summary>
		double HeightFromBaseFloor {
			/// <summary>
			/// 高さ(基準階参照)を得る
			/// </summary>
			get;
			/// <summary>
			/// 高さ(基準階参照)をセットする
			/// </summary>
			set;
		}
		
		/// <summary>
		/// 基準階を得て、またセットする
		/// </summary>
		String BaseFloor {
			/// <summary>
			/// 基準階を得る
			/// </summary>
			get;
			/// <summary>
			/// 基準階をセットする
			/// </summary>
			set;
		}
		
	}
}
