/*
 * Pairs a display name with a color for one value in a colored property list, and stores the pair
 * in a SettingsProvider under two keys built from a prefix the caller gives. The name is also the
 * text ToString returns, and Clone copies both fields.
 */
using System;
using System.Drawing;

namespace ValleLia.Tools {
	using String = System.String;
	using Int32 = System.Int32;
	using Boolean = System.Boolean;

	/// <summary>
	/// 色付きで属性情報のリストを表示させるデータのセット
	/// </summary>
	[Serializable]
	public class CheckCustomPropertyColorData {
		private String name;
		private Color color;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="color">色</param>
		public CheckCustomPropertyColorData(String name, Color color) {
			this.name = name;
			this.color = color;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="name">名称</param>
		public CheckCustomPropertyColorData(String name) {
			this.name = name;
			// Color.Empty means no color has been chosen; the parameterless constructor does the
			// same but leaves the name null.
			this.color = Color.Empty;
		}

		/// <summary>
		/// クローン生成のためのコンストラクタ
		/// </summary>
		/// <param name="source">複製元</param>
		public CheckCustomPropertyColorData(CheckCustomPropertyColorData source) {
			// One field is a string and the other a Color struct, so the copy shares nothing that
			// can be changed through the source.
			this.name = source.name;
			this.color = source.color;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public CheckCustomPropertyColorData() {
			this.color = Color.Empty;
		}

		/// <summary>名称</summary>
		public String Name {
			get { return this.name; }
			set { this.name = value; }
		}
		/// <summary>色</summary>
		public Color Color {
			get { return this.color; }
			set { this.color = value; }
		}

		/// <summary>
		/// 文字列にする
		/// </summary>
		/// <returns>自身内容の文字列</returns>
		public override String ToString() {
			return this.name;
		}

		/// <summary>
		/// クローンを作る
		/// </summary>
		/// <returns>クローン</returns>
		public virtual CheckCustomPropertyColorData Clone() {
			return new CheckCustomPropertyColorData(this);
		}

		/// <summary>
		/// ローディング
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="settings">設定群</param>
		public Boolean Load(string key, SettingsProvider settings) {
			const string suffixName = "Name";
			const string suffixColor = "Color";
			string value;
			uint rgb;
			Color colorValue;

			value = "";
			// Keys are the prefix plus a suffix, e.g. prefix "2." gives "2.Name" and "2.Color",
			// the same keys Save writes.
			settings.GetValue(key + suffixName, ref value);
			this.name = value;

			rgb = 0;
			settings.GetValue(key + suffixColor, ref rgb);
			// The stored value is the packed ARGB word, e.g. opaque red is 0xFFFF0000; a stored 0
			// loads as fully transparent black, which is not Color.Empty.
			colorValue = Color.FromArgb((int)rgb);
			this.color = colorValue;
			return true;
		}
		/// <summary>
		/// セーブ
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="settings">設定群</param>
		public void Save(string key, SettingsProvider settings) {
			const string suffixName = "Name";
			const string suffixColor = "Color";
			string value, key2;
			uint rgb;

			value = this.name;
			key2 = key + suffixName;
			settings.SetValue(key2, value);

			// ToArgb returns a signed value and the cast keeps its bits, so opaque red, -65536, is
			// stored as 4294901760; Color.Empty gives 0.
			rgb = (uint)this.color.ToArgb();
			key2 = key + suffixColor;
			settings.SetValue(key2, rgb);
		}
	}
}
