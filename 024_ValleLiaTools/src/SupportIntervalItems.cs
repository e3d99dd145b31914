/*
 * Loads a table of support intervals per size from an XML parameter element and keeps it in
 * memory. SupportIntervalItems reads a Rectangle flag, one SupportInterval child per size, and up
 * to four exclusion conditions from named children. Each SupportInterval child is handed to a
 * SupportIntervalItem, which reads ten interval values from its own SupportIntervalItem child into
 * an array indexed by ListIndex. Items are keyed by size as a double, and reading an unknown size
 * through the indexer stores a new all-zero item. Clone and Copy copy values into separate
 * objects, so a copy shares no item, array or condition with its source.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Xml = System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// 振れ止め間隔表 1サイズ分のデータ列挙用クラス
	/// </summary>
	public class SupportIntervalItem
	{

		#region フィールド

		/// <summary>
		/// 振れ止め間隔表 1サイズ分のデータ
		/// </summary>
		private double[] supportIntervalList;

		#endregion

		#region 初期化

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="xmlElement">パラメータファイルの貫通部処理</param>
		public SupportIntervalItem(System.Xml.XmlElement xmlElement)
		{
			// The array is always allocated, so an element without a matching child (or a null
			// element) gives an all-zero item.
			this.supportIntervalList = new double[(int)ListIndex.ListMax];
			if (xmlElement != null)
			{

				// ノードを順次取得する
				foreach (System.Xml.XmlNode xmlNode in xmlElement.ChildNodes)
				{
					// Children that are not elements, such as comments or text, fail this cast and
					// are skipped by the null check.
					System.Xml.XmlElement element = xmlNode as System.Xml.XmlElement;

					if (element != null)
					{

						XmlElement xmlNodeTmp;

						const string SupportIntervalNode = "SupportIntervalItem";
						double _tmp;

						xmlNodeTmp = element;
						// Only children named SupportIntervalItem are read. The array is
						// reallocated for each such child, so when there are several, the last one
						// decides every value.
						if (xmlNodeTmp.Name == SupportIntervalNode)
						{

							// 初期化
							this.supportIntervalList = new double[(int)ListIndex.ListMax];

							// 標準 横
							_tmp = StringConvert.ToDouble(xmlNodeTmp.GetAttribute("StandardHorizontal"));
							// Each attribute lands in the ListIndex slot of the same name, which
							// keeps the attribute names and the enum in step.
							this.supportIntervalList[(int)SupportIntervalItem.ListIndex.StandardHorizontal] = _tmp;

							// 標準 エッジ
							_tmp = StringConvert.ToDouble(xmlNodeTmp.GetAttribute("StandardEdge"));
							this.supportIntervalList[(int)SupportIntervalItem.ListIndex.StandardEdge] = _tmp;

							// 標準 枝管
							_tmp = StringConvert.ToDouble(xmlNodeTmp.GetAttribute("StandardBranch"));
							this.supportIntervalList[(int)SupportIntervalItem.ListIndex.StandardBranch] = _tmp;

							// 標準 縦
							_tmp = StringConvert.ToDouble(xmlNodeTmp.GetAttribute("StandardVertical"));
							this.supportIntervalList[(int)SupportIntervalItem.ListIndex.StandardVertical] = _tmp;

							// 耐振 横
							_tmp = StringConvert.ToDouble(xmlNodeTmp.GetAttribute("AntiseismicHorizontal"));
							this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicHorizontal] = _tmp;

							// 耐振 エッジ
							_tmp = StringConvert.ToDouble(xmlNodeTmp.GetAttribute("AntiseismicEdge"));
							this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicEdge] = _tmp;

							// 耐振 枝管
							_tmp = StringConvert.ToDouble(xmlNodeTmp.GetAttribute("AntiseismicBranch"));
							this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicBranch] = _tmp;

							// 耐振 縦 空管
							_tmp = StringConvert.ToDouble(xmlNodeTmp.GetAttribute("AntiseismicVerticalEmpty"));
							this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicVerticalEmpty] = _tmp;

							// 耐振 縦 満水管
							_tmp = StringConvert.ToDouble(xmlNodeTmp.GetAttribute("AntiseismicVerticalFull"));
							this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicVerticalFull] = _tmp;

							// 吊りボルト
							_tmp = StringConvert.ToDouble(xmlNodeTmp.GetAttribute("HangerBolt"));
							this.supportIntervalList[(int)SupportIntervalItem.ListIndex.HangerBolt] = _tmp;

						}
					}
				}
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SupportIntervalItem()
		{
			// 初期化
			this.supportIntervalList = new double[(int)ListIndex.ListMax];
		}

		#endregion

		/// <summary>
		/// 各データ列挙用クラス
		/// </summary>
		public enum ListIndex
		{
			/// <summary>
			/// The values are array slots, so their order fixes where each interval is stored.
			/// ListMax is the slot count, 10, and must stay last.
			/// </summary>
			StandardHorizontal = 0,
			StandardEdge,
			StandardBranch,
			StandardVertical,
			AntiseismicHorizontal,
			AntiseismicEdge,
			AntiseismicBranch,
			AntiseismicVerticalEmpty,
			AntiseismicVerticalFull,
			HangerBolt,

			ListMax
		}

		/// <summary>
		/// 振れ止め方向区分
		/// </summary>
		public enum SupportDirection
		{
			Horizontal = 0,
			Vertical,
		}

		/// <summary>
		/// 横振り止め - 方向区分
		/// </summary>
		public enum SupportHorizontalType
		{
			/// <summary>
			/// Horizontal, Edge and Branch take 0 to 2, the same order as the standard horizontal,
			/// edge and branch slots in ListIndex, and the caller-side values carry on from 3.
			/// </summary>
			Horizontal = 0,
			Edge,
			Branch,
			// 呼び出し側が使う項目
			IntermittentWork = 3,
			Joint = 4,
			Route = 5,
		}

		/// <summary>
		/// 縦振り止め - 目的区分
		/// </summary>
		public enum SupportPurposeType
		{
			/// <summary>
			/// Empty and Full follow the order of the two antiseismic vertical slots in ListIndex.
			/// </summary>
			Empty = 0,
			Full,
			// 呼び出し側が使う項目
			LSC = 2,
			Normal = 3,
		}

		/// <summary>
		/// 振れ止め区分
		/// </summary>
		public enum SupportType
		{
			/// <summary>
			/// Standard is 0 and Antiseismic is 1, the same order in which the standard and
			/// antiseismic blocks appear in ListIndex.
			/// </summary>
			Standard = 0,
			Antiseismic,
			// 呼び出し側が使う項目
			Normal = 2,
		}

		#region プロパティ

		/// <summary>
		/// 標準 横
		/// </summary>
		public double StandardHorizontal
		{
			get
			{
				// Each property reads and writes its own ListIndex slot, so the properties and
				// GetValue/SetValue see the same data.
				return this.supportIntervalList[(int)SupportIntervalItem.ListIndex.StandardHorizontal];
			}
			set
			{
				this.supportIntervalList[(int)SupportIntervalItem.ListIndex.StandardHorizontal] = value;
			}
		}

		/// <summary>
		/// 標準 エッジ
		/// </summary>
		public double StandardEdge
		{
			get
			{
				return this.supportIntervalList[(int)SupportIntervalItem.ListIndex.StandardEdge];
			}
			set
			{
				this.supportIntervalList[(int)SupportIntervalItem.ListIndex.StandardEdge] = value;
			}
		}

		/// <summary>
		/// 標準 枝管
		/// </summary>
		public double StandardBranch
		{
			get
			{
				return this.supportIntervalList[(int)SupportIntervalItem.ListIndex.StandardBranch];
			}
			set
			{
				this.supportIntervalList[(int)SupportIntervalItem.ListIndex.StandardBranch] = value;
			}
		}

		/// <summary>
		/// 標準 縦
		/// </summary>
		public double StandardVertical
		{
			get
			{
				return this.supportIntervalList[(int)SupportIntervalItem.ListIndex.StandardVertical];
			}
			set
			{
				this.supportIntervalList[(int)SupportIntervalItem.ListIndex.StandardVertical] = value;
			}
		}

		/// <summary>
		/// 耐振 横
		/// </summary>
		public double AntiseismicHorizontal
		{
			get
			{
				return this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicHorizontal];
			}
			set
			{
				this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicHorizontal] = value;
			}
		}

		/// <summary>
		/// 耐振 エッジ
		/// </summary>
		public double AntiseismicEdge
		{
			get
			{
				return this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicEdge];
			}
			set
			{
				this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicEdge] = value;
			}
		}

		/// <summary>
		/// 耐振 枝管
		/// </summary>
		public double AntiseismicBranch
		{
			get
			{
				return this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicBranch];
			}
			set
			{
				this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicBranch] = value;
			}
		}

		/// <summary>
		/// 耐振 縦 空管
		/// </summary>
		public double AntiseismicVerticalEmpty
		{
			get
			{
				return this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicVerticalEmpty];
			}
			set
			{
				this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicVerticalEmpty] = value;
			}
		}

		/// <summary>
		/// 耐振 縦 満水管
		/// </summary>
		public double AntiseismicVerticalFull
		{
			get
			{
				return this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicVerticalFull];
			}
			set
			{
				this.supportIntervalList[(int)SupportIntervalItem.ListIndex.AntiseismicVerticalFull] = value;
			}
		}

		/// <summary>
		/// 吊りボルト
		/// </summary>
		public double HangerBolt
		{
			get
			{
				return this.supportIntervalList[(int)SupportIntervalItem.ListIndex.HangerBolt];
			}
			set
			{
				this.supportIntervalList[(int)SupportIntervalItem.ListIndex.HangerBolt] = value;
			}
		}


		#endregion

		#region 複製

		/// <summary>
		/// 複製
		/// </summary>
		/// <returns></returns>
		public SupportIntervalItem Clone()
		{
			SupportIntervalItem val = new SupportIntervalItem();
			// The new item already has an array of ListMax slots, so CopyTo fills it without
			// reallocating.
			this.supportIntervalList.CopyTo(val.supportIntervalList, 0);
			return val;
		}

		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="source">設定</param>
		public void Copy(SupportIntervalItem source)
		{
			// Both arrays are allocated by the constructors and are of equal length.
			source.supportIntervalList.CopyTo(this.supportIntervalList, 0);
		}
		#endregion

		#region 便利関数

		/// <summary>
		/// ListIndexの値を返す
		/// </summary>
		/// <param name="index">値</param>
		/// <param name="defaultValue">デフォルトの返り値</param>
		/// <returns>ListIndexの値</returns>
		public double GetValue(ListIndex index, double defaultValue)
		{
			// The range check catches integers cast to ListIndex that fall outside the slots.
			// ListMax itself is excluded, so (ListIndex)10 returns defaultValue.
			if (index >= ListIndex.StandardHorizontal && index < ListIndex.ListMax)
			{
				return this.supportIntervalList[(int)index];
			}
			return defaultValue;
		}

		/// <summary>
		/// ListIndexの値を返す
		/// </summary>
		/// <param name="index">値</param>
		/// <returns>ListIndexの値</returns>
		public double GetValue(ListIndex index)
		{
			// Does the same lookup as the overload above, with 0.0 as the fallback.
			double val;
			if (index >= ListIndex.StandardHorizontal && index < ListIndex.ListMax)
			{
				val = this.supportIntervalList[(int)index];
			}
			else
			{
				val = 0.0;
			}
			return val;
		}

		/// <summary>
		/// ListIndexの値をセットする
		/// </summary>
		/// <param name="index">値</param>
		/// <param name="value">値</param>
		public void SetValue(ListIndex index, double value)
		{
			// Out-of-range indexes are ignored without an error, so a write to ListMax stores
			// nothing.
			if (index >= ListIndex.StandardHorizontal && index < ListIndex.ListMax)
			{
				this.supportIntervalList[(int)index] = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// 特別手配条件 除外条件
	/// </summary>
	public class SupportIntervalExcludeCondition
	{
		/// <summary>
		/// 有効無効
		/// </summary>
		public bool Enabled;

		/// <summary>
		/// 特別手配条件の値
		/// </summary>
		public double Value;

		#region 初期化

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="xmlElement">パラメータファイルの貫通部処理</param>
		public SupportIntervalExcludeCondition(System.Xml.XmlElement xmlElement)
		{
			// Reads the Enabled and Value attributes of the element and leaves their conversion to
			// StringConvert.
			this.Enabled = StringConvert.ToBoolean(xmlElement.GetAttribute("Enabled"));
			this.Value = StringConvert.ToDouble(xmlElement.GetAttribute("Value"));
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SupportIntervalExcludeCondition(bool enabled, double value)
		{
			// The values are stored as given, with no range check.
			this.Enabled = enabled;
			this.Value = value;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SupportIntervalExcludeCondition()
		{
		}
		#endregion


		#region 複製

		/// <summary>
		/// 複製
		/// </summary>
		/// <returns></returns>
		public SupportIntervalExcludeCondition Clone()
		{
			SupportIntervalExcludeCondition val = new SupportIntervalExcludeCondition();
			val.Copy(this);
			return val;
		}

		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="source">設定</param>
		public void Copy(SupportIntervalExcludeCondition source)
		{
			// Both fields are value types, so after this copy the two conditions can change
			// independently.
			this.Enabled = source.Enabled;
			this.Value = source.Value;
		}

		#endregion
	}


	/// <summary>
	/// 振れ止め間隔表
	/// </summary>
	public class SupportIntervalItems
    {

		#region フィールド

		/// <summary>
		/// 振れ止め間隔表
		/// </summary>
		private Dictionary<double, SupportIntervalItem> supportIntervalItems;

		/// <summary>
		/// 角管を使用するか
		/// </summary>
		private bool isRectangle;

		/// <summary>
		/// 特別手配条件 外径
		/// </summary>
		private SupportIntervalExcludeCondition outerDiameter;

		/// <summary>
		/// 特別手配条件 周長
		/// </summary>
		private SupportIntervalExcludeCondition perimeter;

		/// <summary>
		/// 特別手配条件 振れ止め横幅
		/// </summary>
		private SupportIntervalExcludeCondition supportWidth;

		/// <summary>
		/// 特別手配条件 吊りボルト長さ
		/// </summary>
		private SupportIntervalExcludeCondition hangerLength;
		#endregion

		#region 初期化

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="xmlElement">パラメータファイルの貫通部処理</param>
		public SupportIntervalItems(System.Xml.XmlElement xmlElement)
		{
			// Only the Rectangle flag, the size table and the four conditions come from the
			// element, and a condition whose child is missing stays null.
			if (xmlElement != null)
			{

				XmlElement xmlNodeTmp;

				bool _tmp;

				const string ExportNode = "SupportInterval";
				SupportIntervalItem _items;
				double _sizeTmp;


				// 角管か
				_tmp = StringConvert.ToBoolean(xmlElement.GetAttribute("Rectangle"));
				this.isRectangle = _tmp;

				this.supportIntervalItems = new Dictionary<double, SupportIntervalItem>();
				foreach (System.Xml.XmlNode xmlNode in xmlElement.ChildNodes)
                {
					System.Xml.XmlElement element = xmlNode as System.Xml.XmlElement;
					if(element == null)
                    {
						continue;
                    }

					const string NameOuterDiameter = "OuterDiameter";
					const string NamePerimeter = "Perimeter";
					const string NameSupportWidth = "SupportWidth";
					// The element names are compared with string ==, which is exact and
					// case-sensitive.
					const string NameHangerLength = "HangerLength";

					string name = element.Name;
					if (name == ExportNode)
                    {
						xmlNodeTmp = element;

                        // The Size attribute becomes the dictionary key. A second SupportInterval
                        // child with the same size replaces the first, because assigning through
                        // the dictionary indexer overwrites.
                        _sizeTmp = StringConvert.ToDouble(xmlNodeTmp.GetAttribute("Size"));

						// The whole SupportInterval element is passed on, and SupportIntervalItem
						// then looks for its SupportIntervalItem child inside it.
						_items = new SupportIntervalItem(xmlNodeTmp);
						this.supportIntervalItems[_sizeTmp] = _items;
                    }
					else if (name == NameOuterDiameter)
                    {
						// If a condition child appears more than once, the last one is kept.
						this.outerDiameter = new SupportIntervalExcludeCondition(element);
                    }
					else if (name == NamePerimeter)
                    {
						this.perimeter = new SupportIntervalExcludeCondition(element);
                    }
					else if(name == NameSupportWidth)
					{
						this.supportWidth = new SupportIntervalExcludeCondition(element);

					}
					else if (name == NameHangerLength)
					{
						this.hangerLength = new SupportIntervalExcludeCondition(element);
					}
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SupportIntervalItems()
		{
			// 初期化
			this.supportIntervalItems = new Dictionary<double, SupportIntervalItem>();
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// 項目のインデクサ
		/// </summary>
		/// <param name="size">サイズ</param>
		/// <returns></returns>
		public SupportIntervalItem this[double size]
		{
			get
			{
				// Reading an unknown size adds an all-zero item to the table, so a lookup also
				// changes the key list that GetKeysOrderByAsc returns. Keys match by exact double
				// equality, so 25 and 25.0 are the same key but 25.0001 is not.
				if(!this.supportIntervalItems.ContainsKey(size))
				{
					this.supportIntervalItems[size] = new SupportIntervalItem();
				}
				SupportIntervalItem val = this.supportIntervalItems[size];
				GC.KeepAlive( this );
				return val;
			}
		}

		/// <summary>
		/// 角管を使用するか
		/// </summary>
		public bool IsRectangle
		{
			get
			{
				return this.isRectangle;
			}
			set
			{
				this.isRectangle = value;
			}
		}

		/// <summary>
		/// 特別手配条件 外径
		/// </summary>
		public SupportIntervalExcludeCondition OuterDiameter
		{
			get
			{
				// Is null when the source element had no OuterDiameter child; the same holds for
				// the other three conditions.
				return this.outerDiameter;
			}
			set
			{
				this.outerDiameter = value;
			}
		}
		/// <summary>
		/// 特別手配条件 周長
		/// </summary>
		public SupportIntervalExcludeCondition Perimeter
		{
			get
			{
				return this.perimeter;
			}
			set
			{
				this.perimeter = value;
			}
		}
		/// <summary>
		/// 特別手配条件 振れ止め横幅
		/// </summary>
		public SupportIntervalExcludeCondition SupportWidth
		{
			get
			{
				return this.supportWidth;
			}
			set
			{
				this.supportWidth = value;
			}
		}
		/// <summary>
		/// 特別手配条件 吊りボルト長さ
		/// </summary>
		public SupportIntervalExcludeCondition HangerLength
		{
			get
			{
				return this.hangerLength;
			}
			set
			{
				this.hangerLength = value;
			}
		}

		#endregion

		#region 複製

		/// <summary>
		/// 複製
		/// </summary>
		/// <returns></returns>
		public SupportIntervalItems Clone()
		{
			SupportIntervalItems item = new SupportIntervalItems();
			item.Copy(this);
			return item;
		}

		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="source">設定</param>
		public void Copy(SupportIntervalItems source)
		{
			// Items are cleared and refilled in place. Each item and each non-null condition is
			// copied into a new object, and a null condition in the source stays null here.
			this.supportIntervalItems.Clear();

			foreach (double key in source.supportIntervalItems.Keys)
			{
				SupportIntervalItem item = source.supportIntervalItems[key];
				SupportIntervalItem copy = new SupportIntervalItem();
				copy.Copy(item);
				this.supportIntervalItems[key] = copy;
			}

			// The Rectangle flag is copied along with the table, so a Copy fully replaces this
			// object's state.
			this.isRectangle = source.isRectangle;


			var outerDiameter = source.outerDiameter;
			if (outerDiameter != null)
			{
				var oOuterDiameter = outerDiameter;
				var ooOuterDiameter = new SupportIntervalExcludeCondition();
				ooOuterDiameter.Copy(oOuterDiameter);
				this.outerDiameter = ooOuterDiameter;
			}
			else
			{
				this.outerDiameter = null;
			}

			var perimeter = source.perimeter;
			if (perimeter != null)
			{
				var oPerimeter = perimeter;
				var ooPerimeter = new SupportIntervalExcludeCondition();
				ooPerimeter.Copy(oPerimeter);
				this.perimeter = ooPerimeter;
			}
			else
			{
				this.perimeter = null;
			}

			var supportWidth = source.supportWidth;
			if (supportWidth != null)
			{
				var oSupportWidth = supportWidth;
				var ooSupportWidth = new SupportIntervalExcludeCondition();
				ooSupportWidth.Copy(oSupportWidth);
				this.supportWidth = ooSupportWidth;
			}
			else
			{
				this.supportWidth = null;
			}

			var hangerLength = source.hangerLength;
			if (hangerLength != null)
			{
				var oHangerLength = hangerLength;
				var ooHangerLength = new SupportIntervalExcludeCondition();
				ooHangerLength.Copy(oHangerLength);
				this.hangerLength = ooHangerLength;
			}
			else
			{
				this.hangerLength = null;
			}

		}

		#endregion

		#region ユーティリティ

		/// <summary>
		/// キーリストを取得(昇順)
		/// </summary>
		/// <returns></returns>
		public List<double> GetKeysOrderByAsc()
		{
			// Keys are copied into a new list and sorted in ascending order, so changing the
			// returned list does not change the table.
			List<double> val = new List<double>(supportIntervalItems.Keys);
			val.Sort();

			GC.KeepAlive(this);
			return val;
		}

		/// <summary>
		/// 指定された項目を削除する
		/// </summary>
		/// <param name="size">サイズ</param>
		public void Remove(double size)
		{
			// Removing a size that is not present does nothing, because Dictionary.Remove then
			// returns false.
			this.supportIntervalItems.Remove(size);
			GC.KeepAlive(this);
		}


        /// <summary>
        /// 消去する
        /// </summary>
        public void Clear()
		{
			// Clears only the size table, so the Rectangle flag and the four conditions keep their
			// values.
			this.supportIntervalItems.Clear();
			GC.KeepAlive(this);
		}

		#endregion
	}
}
