/*
 * Describes a mark's detail: a power line array, an earth line array, a plumbing flag and a
 * subscript, and gives value equality between details. The array properties store copies on write
 * and read a lone zero back as empty. Equals and GetHashCode treat an empty array and {0} as the
 * same, and ignore both arrays whenever the plumbing flag is set. Line counts are sums of the
 * array entries. CreateEmptyMarkDetail builds the reference value that IsEmptyDetail compares
 * against.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Tools {
	/// <summary>
	/// 記号の詳細クラス
	/// </summary>
	[Serializable]
	public class ArticleMarkDetail {
		#region フィールド
		/// <summary>
		/// 電力現示線配列
		/// </summary>
		private short[] powerLines;
		/// <summary>
		/// アース現示線配線
		/// </summary>
		private short[] earthLines;
		/// <summary>
		/// 継ぎ管
		/// </summary>
		private bool emptyPlumbing;
		/// <summary>
		/// 枝番
		/// </summary>
		private string subscript;
		#endregion

		#region インスタンス生成・破棄
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ArticleMarkDetail() {
			// Arrays start empty and the subscript starts at string.Empty, so a new instance
			// equals CreateEmptyMarkDetail and the getters and sums never see null.
			powerLines = new short[0];
			earthLines = new short[0];
			subscript = string.Empty;
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// 電力線配線の計算
		/// </summary>
		public short[] PowerLines {
			get {
				// 0の場合は空で返す
				short[] result = powerLines;
				// A stored array of exactly {0} reads back as an empty array. Any other array,
				// including {0,0}, is returned as the stored instance itself, so writing to its
				// elements changes this object.
				if (result.Length == 1 && (result[0] == 0)) {
					// 0の場合は空で返す
					return new short[0];
				}
				return result;
			}
			// Stores a copy, so later changes to the caller's array do not reach this object; a
			// null value throws.
			set { powerLines = (short[])value.Clone(); }
		}
		/// <summary>アース線配線</summary>
		public short[] EarthLines {
			get {
				short[] result = earthLines;
				if (result.Length == 1 && (result[0] == 0)) {
					// 0の場合は空で返す
					return new short[0];
				}
				return result;
			}
			set { earthLines = (short[])value.Clone(); }
		}
		/// <summary>枝番</summary>
		public string Subscript {
			get { return subscript; }
			set { subscript = value; }
		}
		/// <summary>電力線配線の計算</summary>
		public uint PowerLineCount {
			get {
				int result = 0;
				// Adds up the entries rather than counting them, e.g. {2,3} gives 5; a negative
				// total wraps when cast to uint.
				foreach (int p in powerLines) {
					result += p;
				}
				return (uint)result;
			}
		}
		/// <summary>アース線配線</summary>
		public uint EarthLineCount {
			get {
				int result = 0;
				foreach (int p in earthLines) {
					result += p;
				}
				return (uint)result;
			}
		}
		/// <summary>継ぎ管</summary>
		public bool EmptyPlumbing {
			get { return emptyPlumbing; }
			set { emptyPlumbing = value; }
		}
		/// <summary>枝番または現示、継ぎ間があるか</summary>
		public bool IsEmptyDetail {
			get {
				// True only when the plumbing flag is off, both line arrays are empty or {0}, and
				// the subscript is string.Empty; a null subscript does not match.
				return Equals(CreateEmptyMarkDetail());
			}
		}
		#endregion

		#region 公開メソッド
		/// <summary>ハッシュ値の取得</summary>
		public override int GetHashCode() {
			// The lines are left out when EmptyPlumbing is set, because Equals ignores them then.
			// Otherwise both arrays pass through the getters, so {0} and an empty array feed the
			// same input and equal objects keep equal hashes.
			if (EmptyPlumbing) {
				return ValleLia.Math.HashCode.Combine(EmptyPlumbing, Subscript);
			}
			return ValleLia.Math.HashCode.Combine(EmptyPlumbing, ValleLia.Math.StringConvert.ToString(PowerLines), ValleLia.Math.StringConvert.ToString(EarthLines), Subscript);
		}

		/// <summary>同一性の比較</summary>
		public static bool Equals(ArticleMarkDetail detailA, ArticleMarkDetail detailB) {
			// Both null gives true; exactly one null gives false.
			if ((object)detailA == null || (object)detailB == null) {
				// 両方がNULLなら同一
				return (object)detailA == (object)detailB;
			}
			return detailA.Equals(detailB);
		}

		/// <summary>同一性の比較</summary>
		public override bool Equals(object obj) {
			ArticleMarkDetail detail = obj as ArticleMarkDetail;
			if (detail == null) {
				return false;
			}
			if (emptyPlumbing != detail.emptyPlumbing) {
				// 途中配線のステータスが違う
				return false;
			}
			// The lines matter only when the plumbing flag is off. Both sides are normalised so an
			// empty array compares as {0}, e.g. {} equals {0} but not {0,0}.
			if (emptyPlumbing == false) {
				// 現示線の配線があるので比較する
				short[] powerLineA = PowerLines;
				if (PowerLines == null || PowerLines.Length == 0) {
					powerLineA = new short[] { 0 };
				}
				short[] powerLineB = detail.PowerLines;
				if (detail.PowerLines == null || detail.PowerLines.Length == 0) {
					powerLineB = new short[] { 0 };
				}
				if (powerLineA.Length != powerLineB.Length) {
					// 現示線の返還総数がことなるため結果が異なる
					return false;
				}

				int length = powerLineA.Length;
				for (int i = 0; i < length; ++i) {
					if (powerLineA[i] != powerLineB[i]) {
						// 現示線の配線が異なるため、結果が異なる
						return false;
					}
				}

				short[] earthLineA = EarthLines;
				// アース線の配列がNULLかzero長の場合は0線が一つの配列を作成する
				if (EarthLines == null || EarthLines.Length == 0) {
					earthLineA = new short[] { 0 };
				}
				short[] earthLineB = detail.EarthLines;
				// アース線の配列がNULLかzero長の場合は0線が一つの配列を作成する
				if (detail.EarthLines == null || detail.EarthLines.Length == 0) {
					earthLineB = new short[] { 0 };
				}
				if (earthLineA.Length != earthLineB.Length) {
					// アース線の変換総数がことなるため結果が異なる
					return false;
				}
				for (int i = 0; i < earthLineA.Length; ++i) {
					if (earthLineA[i] != earthLineB[i]) {
						// アース線の配線が異なるため、結果が異なる
						return false;
					}
				}
			}

			// Uses string equality, so null and string.Empty differ.
			return subscript == detail.subscript;
		}

		/// <summary>コピー</summary>
		public void Copy(ArticleMarkDetail source) {
			emptyPlumbing = source.emptyPlumbing;
			// The array references are shared with the source rather than copied, so a Clone
			// shares them too and changing an element in one shows in the other.
			powerLines = source.powerLines;
			earthLines = source.earthLines;
			subscript = source.subscript;
		}
		/// <summary>クローンの作成</summary>
		public ArticleMarkDetail Clone() {
			ArticleMarkDetail result = new ArticleMarkDetail();
			result.Copy(this);
			return result;
		}
		/// <summary>ゼロ値が設定されている記号詳細を作成する</summary>
		public static ArticleMarkDetail CreateEmptyMarkDetail() {
			ArticleMarkDetail detail = new ArticleMarkDetail();
			// Goes through the setters, which store copies of the arrays.
			detail.PowerLines = new short[0];
			detail.EarthLines = new short[0];
			detail.subscript = string.Empty;
			detail.emptyPlumbing = false;
			return detail;
		}
		#endregion
	}
}
