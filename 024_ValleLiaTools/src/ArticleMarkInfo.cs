/*
 * Holds one mark's ID, group ID, name, construction ID and ordered list of material IDs. Its line
 * arrays, subscript and plumbing flag live in an owned ArticleMarkDetail that the matching
 * properties read and write through. Copy and SetInfo both deep-copy from another mark: Copy
 * includes the ID and group ID, and SetInfo leaves them alone. Equality comes in three widths:
 * EqualsMaterials checks the material list, EqualsInfo adds the detail and construction ID, and
 * Equals adds the ID, group ID and name.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools {
	/// <summary>
	/// 記号の情報
	/// </summary>
	[Serializable]
	public class ArticleMarkInfo {
		#region フィールド
		/// <summary>
		/// 記号ID
		/// </summary>
		private uint id;
		/// <summary>
		/// 記号のグループID
		/// </summary>
		private uint groupID;
		/// <summary>
		/// 記号名
		/// </summary>
		private string name;
		/// <summary>
		/// 記号の詳細
		/// </summary>
		private ArticleMarkDetail detail;
		/// <summary>
		/// 施工IDのフィールド
		/// </summary>
		private uint constructionID;
		/// <summary>
		/// 材料情報IDリストのフィールド
		/// </summary>
		private List<uint> materialIDs;
		/// <summary>
		/// 施工名称
		/// </summary>
		public String ConstructionName;
		#endregion
		#region インスタンス生成・破棄
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ArticleMarkInfo(uint id) {
			this.id = id;
			// ConstructionName is not set here and stays null until assigned.
			this.materialIDs = new List<uint>();
			this.constructionID = 0;
			this.detail = new ArticleMarkDetail();
		}
		#endregion

		#region 内部設定メソッド
		/// <summary>
		/// 記号のグループIDの設定
		/// </summary>
		/// <param name="groupID"></param>
		internal void SetGroupID(uint groupID) {
			this.groupID = groupID;
		}
		/// <summary>
		/// Copies the name, a cloned detail, the construction ID and a fresh copy of the material
		/// IDs. The ID, group ID and ConstructionName keep their current values.
		/// </summary>
		internal void SetInfo(ArticleMarkInfo source) {
			this.name = source.name;
			this.detail = source.detail.Clone();
			this.constructionID = source.constructionID;
			this.materialIDs.Clear();
			foreach (uint id in source.materialIDs) {
				this.materialIDs.Add(id);
			}
		}
		#endregion

		#region プロパティ
		/// <summary>記号ID</summary>
		public uint ID {
			get { return id; }
		}
		/// <summary>記号のグループID</summary>
		public uint GroupID {
			get { return groupID; }
		}
		/// <summary>記号名</summary>
		public string Name {
			get { return name; }
			set { name = value; }
		}
		/// <summary>
		/// 電力線配線の計算
		/// </summary>
		public short[] PowerLines {
			get { short[] result = detail.PowerLines; return result; }
			// The array is cloned here and again in the detail setter; a null value throws.
			set { detail.PowerLines = (short[])value.Clone();}
		}
		/// <summary>アース線配線</summary>
		public short[] EarthLines {
			get { return detail.EarthLines; }
			set { detail.EarthLines = (short[])value.Clone(); }
		}
		/// <summary>枝番</summary>
		public string Subscript {
			get { string result = detail.Subscript; return result; }
			set { detail.Subscript = value;}
		}
		/// <summary>電力線配線の計算</summary>
		public uint PowerLineCount {
			get {
				int result = 0;
				// Sums the entries, so {2,3} gives 5, as in the detail's own count.
				foreach (int p in detail.PowerLines) {
					result += p;
				}
				return (uint)result;
			}
		}
		/// <summary>アース線配線</summary>
		public uint EarthLineCount {
			get {
				int result = 0;
				foreach (int p in detail.EarthLines) {
					result += p;
				}
				return (uint)result;
			}
		}
		/// <summary>継ぎ間</summary>
		public bool EmptyPlumbing {
			get { bool result = detail.EmptyPlumbing; return result; }
			set { detail.EmptyPlumbing = value;}
		}
		/// <summary>記号の詳細</summary>
		public ArticleMarkDetail Detail {
			get { return detail; }
			// Writes the values into the existing detail instead of replacing it, so anyone
			// already holding the Detail reference sees the change. The arrays are read through
			// the source's getters, so {0} arrives as empty, and each setter stores a copy.
			set {
				detail.EarthLines = value.EarthLines;
				detail.Subscript = value.Subscript;
				detail.PowerLines = value.PowerLines;
				detail.EmptyPlumbing = value.EmptyPlumbing;
				return;
			}
		}
		/// <summary>施工ID</summary>
		public uint ConstructionID {
			get { return constructionID; }
			set { constructionID = value; }
		}
		/// <summary>
		/// 材料情報IDリスト
		/// </summary>
		public List<uint> MaterialIDs {
			// Returns the live list, so a caller's changes alter this mark and its comparisons.
			get { return materialIDs; }
		}
		#endregion

		#region 公開メソッド
		/// <summary>文字列</summary>
		public override string ToString() {
			return Name;
		}
		/// <summary>空データかどうか</summary>
		public bool IsEmptyMark() {
			// Works from sums and accepts a null subscript, so power lines {0,0} or a null
			// subscript still count as empty, though IsEmptyDetail rejects both.
			if (detail.PowerLineCount == 0 && detail.EarthLineCount == 0 && String.IsNullOrEmpty(detail.Subscript) && detail.EmptyPlumbing == false) {
				return true;
			}
			return false;
		}
		/// <summary>コピー</summary>
		public void Copy(ArticleMarkInfo source) {
			id = source.id;
			groupID = source.groupID;
			name = source.name;
			// Unlike SetInfo, Copy also takes the ID and group ID; neither method copies
			// ConstructionName.
			detail = source.detail.Clone();
			constructionID = source.constructionID;
			materialIDs.Clear();
			foreach (uint id in source.materialIDs) {
				materialIDs.Add(id);
			}
		}
		/// <summary>クローンの作成</summary>
		public ArticleMarkInfo Clone() {
			// The ID passed to the constructor is overwritten again by Copy, together with every
			// other copied field.
			ArticleMarkInfo result = new ArticleMarkInfo(id);
			result.Copy(this);
			return result;
		}
		/// <summary>情報の同一性の比較</summary>
		public bool EqualsInfo(ArticleMarkInfo source) {
			// Compares the detail, the construction ID and the material ID list, but not the ID,
			// group ID, name or ConstructionName.
			if (source == null) {
				return false;
			}
			
			if (detail.Equals(source.detail) == false) {
				// 記号詳細が異なるため結果が異なる
				return false;
			}
			if (constructionID != source.constructionID) {
				// 施工IDが異なるため、結果が異なる
				return false;
			}

			int count = source.materialIDs.Count;
			if (materialIDs.Count != count) {
				// material の数が違うため結果が異なる
				return false;
			}
			// Order matters, so {1,2} and {2,1} differ.
			for (int index = 0; index < materialIDs.Count; ++index) {
				uint id = source.materialIDs[index];
				if (materialIDs[index] != id) {
					// 材料情報IDが異なるので結果が異なる
					return false;
				}
			}
			return true;
		}
		/// <summary>材料情報の同一性の比較</summary>
		public bool EqualsMaterials(ArticleMarkInfo source) {
			// Looks only at the material ID list, with the same order rule as EqualsInfo.
			if (source == null) {
				return false;
			}

			int count = source.materialIDs.Count;
			if (materialIDs.Count != count) {
				// material の数が違うため結果が異なる
				return false;
			}
			for (int index = 0; index < materialIDs.Count; ++index) {
				uint id = source.materialIDs[index];
				if (materialIDs[index] != id) {
					// 材料情報IDが異なるので結果が異なる
					return false;
				}
			}
			return true;
		}
		/// <summary>同一性の比較</summary>
		public override bool Equals(object obj) {
			ArticleMarkInfo info = obj as ArticleMarkInfo;
			if (info == null) {
				return false;
			}
			// The identity fields are checked first, then everything EqualsInfo checks;
			// ConstructionName takes no part.
			if (id != info.id) {
				// IDが異なるため結果が異なる
				return false;
			}
			if (groupID != info.groupID) {
				// グループIDが異なるため結果が異なる
				return false;
			}
			if (name != info.name) {
				// 名前が異なるため結果が異なる
				return false;
			}

			return EqualsInfo(info);
		}
		/// <summary>
		/// 材料情報IDのクリア
		/// </summary>
		public void ClearMaterialIDs() {
			this.materialIDs.Clear();
		}
		/// <summary>
		/// 材料情報IDを追加する
		/// </summary>
		public void AddMaterialID(uint id) {
			this.materialIDs.Add(id);
		}
		/// <summary>
		/// 材料情報IDをまとめて追加する
		/// </summary>
		/// <param name="ids"></param>
		public void AddMaterialIDs(List<uint> ids) {
			// A null list throws, and duplicates are added as given.
			foreach (uint id in ids) {
				this.materialIDs.Add(id);
			}
		}
		#endregion
	}
}
