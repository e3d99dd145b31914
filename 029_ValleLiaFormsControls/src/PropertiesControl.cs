/*
 * Defines the data holders for parts shown in a properties control. These are name/value rows with
 * highlight flags, per-part data with two row lists and an image, and a collection keyed by each
 * part's full ID.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	#region クラス

	//パラメータデータクラス
	internal class PropertyData
	{
		//パラメータ名
		private string name;
		//パラメータ値
		private string val;
		//パラメータ名ハイライト使用
		private bool highlightName;
		//パラメータ値ハイライト使用
		private bool highlightValue;

        //コンストラクタ
        public PropertyData()
		{
		}

		//パラメータ名アクセサ
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
		//パラメータ値アクセサ
		public string Value
		{
			get { return this.val; }
			set { this.val = value; }
		}
		//パラメータ名ハイライト使用アクセサ
		public bool HighlightName
		{
			get { return this.highlightName; }
			set { this.highlightName = value; }
		}
		//パラメータ値ハイライト使用アクセサ
		public bool HighlightValue
		{
			get { return this.highlightValue; }
			set { this.highlightValue = value; }
		}
	}

	/// <summary>
	/// 部品データ
	/// </summary>
	internal class PartsData
	{
		public PartsID PartsID;
		public PartsID BasePartsID;
		public List<PropertyData> Properties;
		public List<PropertyData> PropertiesForTableMode;
		public Image Image;

		// パラメータ名が パラメータ値　の文字数の占める割合を指定する。
		public float PropertyNameFillWeight;
	}

	/// <summary>
	/// 部品データ
	/// </summary>
	internal class PartsDataCollection : System.Collections.ObjectModel.KeyedCollection<string,PartsData>
	{
		/// <summary>
		/// Items are keyed by PartsID.FullID, so adding a second part with the same full ID throws
		/// and lookup by that string returns the part.
		/// </summary>
		protected override string GetKeyForItem(PartsData item)
		{
			return item.PartsID.FullID;
		}
	}

	#endregion
}
