/*
 * Keeps a read-only table whose columns are configured properties and whose rows summarize linked
 * entities. Local entities are tracked as linkage items named ChartLink(id), and entities of
 * external references are kept as stored snapshots. A column key is a constant text, an aggregate
 * such as Count, Sum, Average, Min or Max over another property, or a property key that resolves
 * to every property ID sharing its category and name; zone properties yield name lists joined by
 * ValueSeparator. Mutators call Backup, change the property list or the linked set, then run
 * Update or UpdateChart. That step groups entities whose grouped column values match, computes
 * aggregates per group, sorts the rows and rewrites the cells around the optional chart-header row
 * or column and the optional title row. Property objects point back to their chart so key or title
 * edits refresh it, and linkage notifications defer a refresh that deletes the chart once nothing
 * is linked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using SpreadsheetGear;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using Application = ValleLia.Application;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// State is persisted two ways: binary serialization of the fields below, and the keyed
	/// Read/Write format near the end. Copy duplicates the same fields, so a new field has to be
	/// handled in all three places.
	/// </summary>
	[Serializable()]
	public class LinkedChart : Chart, ILinkExternalEntity
	{
		#region 型の定義

		/// <summary>
		/// One column definition: Key selects what the column shows and Title is the text of its
		/// cell in the title row. Instances are created only inside LinkedChart through the
		/// internal constructor, which also sets the linkedChart back-reference.
		/// </summary>
		[Serializable()]
		public sealed class Property
		{
			#region メンバ変数

			/// <summary>
			/// Not serialized, and null until the owning chart assigns it; while it is null the Key
			/// and Title setters change only their field and notify no chart.
			/// </summary>
			[NonSerialized()]
			internal LinkedChart linkedChart;

			private string key;
			private string title;

			/// <summary>
			/// Cache of the IDs resolved from key, with zoneCategory derived from the same array;
			/// both are rebuilt lazily whenever propertyIDs is null, which happens after a key
			/// change or after deserialization.
			/// </summary>
			[NonSerialized()]
			private string[] propertyIDs;
			[NonSerialized()]
			private string zoneCategory;

			#endregion メンバ変数

			#region コンストラクタ

			internal Property() : base() { }

			#endregion コンストラクタ

			#region プロパティ

			public string Key
			{
				get
				{
					return this.key;
				}

				set
				{
					// Null or empty values are ignored, so a key cannot be cleared once set; an
					// unchanged value skips both the Backup and the refresh.
					if ((value == null) || (value == string.Empty)) return;
					if (value == this.key) return;
					var linkedChart = this.linkedChart;
					// Backup runs before the field changes so the recorded state still holds the
					// previous key.
					if (linkedChart != null) linkedChart.Backup();
					this.key = value;
					// Clearing the cache forces PropertyIDs and ZoneCategory to resolve the new
					// key on their next read.
					this.propertyIDs = null;
					// UpdatePropertyKey refreshes this column in the external snapshots and then
					// rebuilds the whole table.
					if (linkedChart != null) linkedChart.UpdatePropertyKey(this);
				}
			}

			public string Title
			{
				get
				{
					return this.title;
				}

				set
				{
					// Same rules as Key: null, empty or unchanged titles are ignored.
					if ((value == null) || (value == string.Empty)) return;
					if (value == this.title) return;
					var linkedChart = this.linkedChart;
					if (linkedChart != null) linkedChart.Backup();
					this.title = value;
					// Only the title-row cell of this property is rewritten; the data rows don't
					// depend on the title.
					if (linkedChart != null) linkedChart.UpdatePropertyTitle(this);
				}
			}

			/// <summary>
			/// True for keys starting with the constant prefix; such a column shows the text after
			/// the prefix in every row and is left out of grouping and sorting.
			/// </summary>
			public bool IsConstant => IsConstantKey(this.key);

			/// <summary>
			/// True for keys starting with the aggregate prefix; such a column is left out of
			/// grouping, and GetAggregateValues computes its value per group.
			/// </summary>
			public bool IsAggregate => IsAggregateKey(this.key);

			/// <summary>
			/// Reading IsZone resolves and caches PropertyIDs when needed; a zone column holds each
			/// entity's zone names joined with ValueSeparator.
			/// </summary>
			public bool IsZone => this.ZoneCategory != null;

			public string[] PropertyIDs
			{
				get
				{
					// propertyIDs and zoneCategory are filled together, so whichever of the two
					// getters runs first leaves both valid.
					if (this.propertyIDs == null) { var strings = GetPropertyIDs(this.key); this.propertyIDs = strings; this.zoneCategory = GetZoneCategory(strings); }
					return this.propertyIDs;
				}
			}

			public string ConstantValue => GetConstantValue(this.key);

			public string AggregateType => GetAggregateType(this.key);

			public string ZoneCategory
			{
				get
				{
					if (this.propertyIDs == null) { var strings = GetPropertyIDs(this.key); this.propertyIDs = strings; this.zoneCategory = GetZoneCategory(strings); }
					return this.zoneCategory;
				}
			}

			#endregion プロパティ
		}

		/// <summary>
		/// Read-only view that wraps the chart's own list instead of copying it, so inserts and
		/// removals show up without rebuilding the wrapper.
		/// </summary>
		public sealed class PropertyCollection : IReadOnlyList<Property>
		{
			#region メンバ変数

			private IList<Property> inner;

			#endregion メンバ変数

			#region コンストラクタ

			internal PropertyCollection(IList<Property> inner) : base()
			{
				this.inner = inner;
			}

			#endregion コンストラクタ

			#region インデクサ

			public Property this[int index] => this.inner[index];

			#endregion インデクサ

			#region プロパティ

			public int Count => this.inner.Count;

			#endregion プロパティ

			#region メソッド

			public IEnumerator<Property> GetEnumerator()
			{
				return this.inner.GetEnumerator();
			}

			protected IEnumerator GetEnumerator_()
			{
				return this.inner.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator_();
			}

			#endregion メソッド
		}

		/// <summary>
		/// Snapshot of an entity from an external reference: HeaderValue is its value for
		/// ChartHeaderProperty, and PropertyValues holds one string per chart property in column
		/// order. The Add, Update, Remove and ClearExternalEntityPropertyValues methods keep that
		/// array aligned with the column list.
		/// </summary>
		[Serializable()]
		private class ExternalEntity
		{
			#region メンバ変数

			public string HeaderValue;
			public string[] PropertyValues;

			#endregion メンバ変数

			#region コンストラクタ

			public ExternalEntity() : base()
			{
			}

			#endregion コンストラクタ
		}

		/// <summary>
		/// Compares and hashes whole rows column by column, skipping each column whose comparer is
		/// null, which GetPropertyValuesComparer uses for constant and aggregate columns.
		/// GetAggregateValues uses one instance both as the grouping key comparer and as the row
		/// sort order.
		/// </summary>
		private class PropertyValuesComparer : IComparer<string[]>, IEqualityComparer<string[]>
		{
			#region メンバ変数

			private IComparer<string>[] comparers;

			#endregion メンバ変数

			#region コンストラクタ

			public PropertyValuesComparer(IComparer<string>[] comparers) : base()
			{
				this.comparers = comparers;
			}

			#endregion コンストラクタ

			#region メソッド

			public virtual int Compare(string[] x, string[] y)
			{
				if ((x == null) && (y == null)) return 0;

				var length = this.comparers.Length;
				int retval;
				// The per-column path runs only when both arrays have one value per comparer;
				// other lengths go to the default comparer for string arrays.
				if ((x.Length == length) && (y.Length == length))
				{
					// The column comparer decides first and an ordinal comparison breaks its ties,
					// so Compare returns 0 exactly when all compared columns are ordinally equal,
					// matching Equals. Example with comparers [name, null]: rows ["b", "9"] and
					// ["b", "1"] compare as 0 because the second column is skipped.
					for (var i = 0; i < x.Length; i++)
					{
						var comparer = this.comparers[i];
						if (comparer == null) continue;
						retval = comparer.Compare(x[i], y[i]);
						if (retval != 0) return retval;
						retval = string.CompareOrdinal(x[i], y[i]);
						if (retval != 0) return retval;
					}
					return 0;
				}
				else
				{
					return Comparer<string[]>.Default.Compare(x, y);
				}
			}

			public virtual bool Equals(string[] x, string[] y)
			{
				if ((x == null) && (y == null)) return true;

				var length = this.comparers.Length;
				// Only columns with a comparer are compared, ordinally; arrays of another length
				// fall back to the default equality for arrays, which compares references.
				if ((x.Length == length) && (y.Length == length))
				{
					for (var i = 0; i < x.Length; i++)
					{
						if (this.comparers[i] != null)
						{
							if (!string.Equals(x[i], y[i])) return false;
						}
					}
					return true;
				}
				else
				{
					return EqualityComparer<string[]>.Default.Equals(x, y);
				}
			}

			public virtual int GetHashCode(string[] obj)
			{
				int hashCode;
				var length = obj.Length;
				// Arrays of another length hash by reference, consistent with the reference
				// equality Equals uses for them.
				if (length != this.comparers.Length) return obj.GetHashCode();
				hashCode = 0;
				for (var i = 0; i < obj.Length; i++)
				{
					if (this.comparers[i] != null)
					{
						// Multiplying by 33 before each xor makes the hash depend on column order.
						// Skipped columns add nothing, so rows that differ only in constant or
						// aggregate columns hash alike and land in the same group.
						hashCode *= 33;
						if (obj[i] != null) hashCode ^= obj[i].GetHashCode();
					}
				}
				return hashCode;
			}

			#endregion メソッド
		}

		/// <summary>
		/// Compares two ValueSeparator-joined lists element by element with the wrapped comparer,
		/// so zone lists order by their first differing name rather than as flat strings.
		/// </summary>
		private class JoinedValuesComparer : IComparer<string>
		{
			#region メンバ変数

			private IComparer<string> comparer;

			#endregion メンバ変数

			#region コンストラクタ

			public JoinedValuesComparer(IComparer<string> comparer) : base()
			{
				this.comparer = comparer;
			}

			#endregion コンストラクタ

			#region メソッド

			public virtual int Compare(string x, string y)
			{
				if ((x != null) && (y != null))
				{
					var lastIndexX = 0;
					var lastIndexY = 0;
					for (;;)
					{
						string valueX;
						string valueY;
						int retval;
						// Each pass cuts the next segment out of both strings; when no separator
						// is left, the segment runs to the end of the string.
						var indexX = x.IndexOf(ValueSeparator, lastIndexX);
						var indexY = y.IndexOf(ValueSeparator, lastIndexY);
						if (indexX >= 0)
							valueX = x.Substring(lastIndexX, indexX - lastIndexX);
						else
							valueX = x.Substring(lastIndexX);
						if (indexY >= 0)
							valueY = y.Substring(lastIndexY, indexY - lastIndexY);
						else
							valueY = y.Substring(lastIndexY);
						retval = this.comparer.Compare(valueX, valueY);
						if (retval != 0) return retval;
						// When every segment so far is equal, the list that ends first is smaller.
						// Example: "A<sep>B" against "A" yields 1 once the equal first segments
						// are compared.
						if (indexX < 0)
						{
							if (indexY < 0)
								return 0;
							else
								return -1;
						}
						if (indexY < 0) return 1;
						lastIndexX = indexX + 1;
						lastIndexY = indexY + 1;
					}
				}
				else
				{
					// A null on either side is handed to the wrapped comparer as is.
					return this.comparer.Compare(x, y);
				}
			}

			#endregion メソッド
		}

		/// <summary>
		/// Says where the chart header cell showing ChartHeaderValue sits: nowhere, in a joined row
		/// above everything, or in a joined column left of the data. A non-Hide value shifts the
		/// title row or the data columns by one, and the offsets used throughout the class account
		/// for that shift.
		/// </summary>
		public enum ChartHeaderPosition
		{
			#region 値

			Hide = 0, // ヘッダを表示しない
			Topmost = 1, // 先頭行
			Leftmost = 2, // 先頭列

			#endregion 値
		}

		#endregion 型の定義

		#region 定数

		/// <summary>
		/// Joins several zone names into one cell string; FormatJoinedValues replaces it with 、 for
		/// display, and SplitValues splits on it again.
		/// </summary>
		private const string ValueSeparator = "\x001F";

		/// <summary>
		/// Prefix of the linkage item names that link local entities; GetLinkageName builds
		/// ChartLink(id), and the linkage handlers recognize items by this prefix.
		/// </summary>
		private const string ChartLinkName = "ChartLink";

		/// <summary>
		/// Keys starting with these prefixes denote constant text or an aggregate;
		/// GetConstantValue, GetAggregateType and GetAggregatePropertyKey read the remainder of the
		/// key.
		/// </summary>
		private const string ConstantKeyPrefix = "LinkedChartConstant.";
		private const string AggregateKeyPrefix = "LinkedChartAggregate.";

		/// <summary>
		/// Shared zero-length array returned in place of null when there are no values.
		/// </summary>
		private static readonly string[] EmptyArray = new string[0];

		#endregion 定数

		#region メンバ変数

		/// <summary>
		/// Whether the property title row exists; ShowHeader inserts or removes that row.
		/// </summary>
		private bool showHeader;
		/// <summary>
		/// Position of the chart header cell; the ChartHeader setter moves it.
		/// </summary>
		private ChartHeaderPosition chartHeader;
		/// <summary>
		/// Property key that the chart header summarizes.
		/// </summary>
		private string chartHeaderProperty;
		/// <summary>
		/// Text last computed from chartHeaderProperty by UpdateChartHeaderValue; Write and Copy
		/// persist it as well.
		/// </summary>
		private string chartHeaderValue;

		/// <summary>
		/// Column definitions in display order; this is the serialized list, and properties wraps
		/// it.
		/// </summary>
		private List<Property> internalProperties;

		/// <summary>
		/// Not serialized; OnDeserialized builds the wrapper again.
		/// </summary>
		[NonSerialized()]
		private PropertyCollection properties;

		/// <summary>
		/// Snapshots of linked external entities keyed by external ID and entity ID. They are
		/// re-read from their reference only by UpdateExternalEntity and the property add and
		/// key-update paths, so other refreshes use the stored values.
		/// </summary>
		private Dictionary<EntityKey, ExternalEntity> externalEntities;

		#endregion メンバ変数

		#region コンストラクタ

		public LinkedChart() : base()
		{
			this.internalProperties = new List<Property>();
			// The public collection wraps the same list object that insert and remove operations
			// modify.
			this.properties = new PropertyCollection(this.internalProperties);
			this.externalEntities = new Dictionary<EntityKey, ExternalEntity>();
		}

		#endregion コンストラクタ

		#region プロパティ

		public override string EntityType
		{
			get
			{
				return "General.LinkedChart.LinkedChart";
			}
		}

		public override bool CanToChart => true;

		// ヘッダを表示するかどうか
		// 先頭行または、先頭列のヘッダを表示または非表示にする
		public bool ShowHeader
		{
			get
			{
				return this.showHeader;
			}

			set
			{
				// An unchanged flag returns before Backup.
				if (value == this.ShowHeader) return;
				Backup();
				if (value)
				{
					// The title row goes at index 1 below a Topmost header, otherwise at row 0,
					// and its cells begin after a Leftmost header column. Example: Leftmost with
					// two properties writes titles into cells [0,1] and [0,2].
					var topmostIndex = this.ChartHeader == ChartHeaderPosition.Topmost ? 1 : 0;
					var leftmostIndex = this.ChartHeader == ChartHeaderPosition.Leftmost ? 1 : 0;
					chartForm.InsertRow(topmostIndex);

					for (var i = leftmostIndex; (i - leftmostIndex) < this.Properties.Count; i++)
					{
						chartForm[topmostIndex, i].CreateStyle();
						var textSetting = GetHeaderCellTextSetting();
						chartForm[topmostIndex, i].Style.TextSetting = textSetting;
						chartForm[topmostIndex, i].Text = this.Properties[i - leftmostIndex].Title;
						chartForm[topmostIndex, i].CreateDisplayText();
					}
					// With a left header column, the corner cell above that column gets a
					// backslash border.
					if (this.ChartHeader == ChartHeaderPosition.Leftmost)
					{
						chartForm[0, 0].CreateStyle();
						chartForm[0, 0].Style.SetBorder(ChartBorderType.BackSlash, new ChartLineStyle());
					}
				}
				else
				{
					// Turning the row off removes index 1 below a Topmost header, otherwise row 0.
					if (this.ChartHeader == ChartHeaderPosition.Topmost)
						chartForm.RemoveRow(1);
					else
						chartForm.RemoveRow(0);
				}
				this.showHeader = value;
			}
		}

		public ChartHeaderPosition ChartHeader
		{
			get
			{
				return this.chartHeader;
			}

			set
			{
				// An unchanged position returns before Backup.
				if (value == this.ChartHeader) return;
				Backup();
				// The old header row or column is removed before the new one is inserted, so
				// switching between Topmost and Leftmost never leaves both in the table.
				if (this.ChartHeader == ChartHeaderPosition.Topmost)
				{
					chartForm.RemoveRow(0);
				}
				else if (this.ChartHeader == ChartHeaderPosition.Leftmost)
				{
					chartForm.RemoveColumn(0);
				}
				if (value == ChartHeaderPosition.Topmost)
				{
					chartForm.InsertRow(0);
					// The new top row is joined across every column and shows ChartHeaderValue;
					// with no columns it stays a single empty row.
					if (chartForm.Columns.Count >= 1)
					{
						chartForm.JointCells(0, 0, 1, chartForm.Columns.Count);
						chartForm[0, 0].CreateStyle();
						var textSetting = GetHeaderCellTextSetting();
						chartForm[0, 0].Style.TextSetting = textSetting;
						chartForm[0, 0].Text = this.ChartHeaderValue;
						chartForm[0, 0].CreateDisplayText();
					}
				}
				else if (value == ChartHeaderPosition.Leftmost)
				{
					chartForm.InsertColumn(0);
					// With a title row, the corner [0,0] gets the backslash border and the header
					// value is joined over the cells from row 1 down; without a title row, the
					// join starts at row 0.
					if (this.ShowHeader)
					{
						chartForm[0, 0].CreateStyle();
						chartForm[0, 0].Style.SetBorder(ChartBorderType.BackSlash, new ChartLineStyle());
						if (chartForm.Rows.Count >= 2)
						{
							var lastRowIndex = chartForm.Rows.Count - 1;
							chartForm.JointCells(1, 0, lastRowIndex, 1);
							chartForm[1, 0].CreateStyle();
							var textSetting = GetHeaderCellTextSetting();
							chartForm[1, 0].Style.TextSetting = textSetting;
							chartForm[1, 0].Text = this.ChartHeaderValue;
							chartForm[1, 0].CreateDisplayText();
						}
					}
					else
					{
						if (chartForm.Rows.Count >= 1)
						{
							chartForm.JointCells(0, 0, chartForm.Rows.Count, 1);
							chartForm[0, 0].CreateStyle();
							var textSetting = GetHeaderCellTextSetting();
							chartForm[0, 0].Style.TextSetting = textSetting;
							chartForm[0, 0].Text = this.ChartHeaderValue;
							chartForm[0, 0].CreateDisplayText();
						}
					}
				}
				this.chartHeader = value;
			}
		}

		public string ChartHeaderProperty
		{
			get
			{
				return this.chartHeaderProperty;
			}

			set
			{
				// An unchanged key returns before Backup.
				if (value == this.chartHeaderProperty) { GC.KeepAlive(this); return; }
				Backup();
				this.chartHeaderProperty = value;
				// External snapshots get their HeaderValue recomputed first, because
				// UpdateChartHeaderValue reads those stored values instead of querying the
				// external references.
				UpdateExternalEntityHeaderValue();
				UpdateChartHeaderValue();
			}
		}

		public string ChartHeaderValue => this.chartHeaderValue;

		// プロパティ
		public PropertyCollection Properties => this.properties;

		#endregion プロパティ

		#region メソッド

		// プロパティを追加する
		public void AddProperty(string key, string title)
		{
			// Appends by inserting at the current count.
			InsertProperty(this.Properties.Count, key, title);
			GC.KeepAlive(this);
		}

		// プロパティを挿入する
		public void InsertProperty(int index, string key, string title)
		{
			Backup();

			// Key and Title are set before linkedChart is assigned, so their setters neither call
			// Backup again nor try to refresh a chart that doesn't list this property yet. A null
			// or empty key or title leaves that field null.
			var property = new Property();
			property.Key = key;
			property.Title = title;
			property.linkedChart = this;
			// The property has to be in the list before the snapshots are touched:
			// AddExternalEntityPropertyValues sizes each snapshot to the new Properties.Count and
			// reads Properties[index].
			this.internalProperties.Insert(index, property);

			// テーブルを変更する
			var topmostRowCount = this.ChartHeader == ChartHeaderPosition.Topmost ? 1 : 0;
			var leftmostColumnCount = this.ChartHeader == ChartHeaderPosition.Leftmost ? 1 : 0;
			// The new column lands one place further right when a left header column exists; a
			// Topmost header row is then joined again over the widened column count.
			chartForm.InsertColumn(leftmostColumnCount + index);
			if (this.ChartHeader == ChartHeaderPosition.Topmost)
			{
				chartForm.JointCells(0, 0, 1, chartForm.Columns.Count);
				chartForm[0, 0].CreateStyle();
				var textSetting1 = GetHeaderCellTextSetting();
				chartForm[0, 0].Style.TextSetting = textSetting1;
			}
			// The title cell is written only when the title row exists; it sits one row lower
			// below a Topmost header.
			if (this.ShowHeader)
			{
				chartForm[topmostRowCount, leftmostColumnCount + index].CreateStyle();
				var textSetting = GetHeaderCellTextSetting();
				chartForm[topmostRowCount, leftmostColumnCount + index].Style.TextSetting = textSetting;
				chartForm[topmostRowCount, leftmostColumnCount + index].Text = title;
			}

			// 外部図形の項目値を追加する
			AddExternalEntityPropertyValues(index);

			// UpdateChart then fills the new column for every data row.
			UpdateChart();
		}

		// プロパティを削除する
		public void RemoveProperty(int index)
		{
			Backup();

			// The list shrinks first because RemoveExternalEntityPropertyValues sizes the
			// shortened snapshots from the new Properties.Count.
			this.internalProperties.RemoveAt(index);

			// テーブルを変更する
			if (this.ChartHeader == ChartHeaderPosition.Leftmost)
			{
				// The index is shifted by one to skip the left header column.
				chartForm.RemoveColumn(index + 1);
			}
			else
			{
				chartForm.RemoveColumn(index);
			}

			// 外部図形の項目値を削除する
			RemoveExternalEntityPropertyValues(index);

			UpdateChart();
		}

		// プロパティを消去する
		public void ClearProperty()
		{
			Backup();

			this.internalProperties.Clear();

			// テーブルを変更する
			if (this.ChartHeader == ChartHeaderPosition.Leftmost)
			{
				// Columns are removed from the right so indexes still to be visited don't shift.
				// Columns 0 and 1 stay when there is a left header column, and column 0 stays
				// otherwise.
				for (var i = chartForm.Columns.Count - 1; i > 1; i--)
				{
					chartForm.RemoveColumn(i);
				}
			}
			else
			{
				for (var i = chartForm.Columns.Count - 1; i > 0; i--)
				{
					chartForm.RemoveColumn(i);
				}
			}

			// 外部図形の項目値を消去する
			ClearExternalEntityPropertyValues();

			// UpdateChart rebuilds the rows for the now empty column list.
			UpdateChart();
		}

		// リンク図形を追加する
		public void AddLinkEntity(DbEntitiesDictionary entitiesDictionary)
		{
			// Nothing to add returns before Backup.
			if ((entitiesDictionary == null) || (entitiesDictionary.Count == 0)) { GC.KeepAlive(this); return; }
			Backup();

			// The header IDs and zone category are resolved once, on the first external entity,
			// and reused for the remaining ones.
			string[] headerPropertyIDs = null;
			string headerZoneCategory = null;
			foreach (var entities in entitiesDictionary.Values)
			{
				foreach (DbEntity entity in entities)
				{
					// External entities are stored as snapshots keyed by ExternalID and ID, and
					// adding the same key again replaces its snapshot. Local entities instead get
					// a ChartLink(id) linkage item and are re-read on every refresh.
					if (entity.IsExternal)
					{
						if (headerPropertyIDs == null)
						{
							headerPropertyIDs = GetPropertyIDs(this.ChartHeaderProperty);
							headerZoneCategory = GetZoneCategory(headerPropertyIDs);
						}

						var entityKey = new EntityKey(entity.ExternalID, entity.ID);
						var propertyIDs = entity.GetPropertyIDs();
						var externalEntity = new ExternalEntity();
						string headerValue;
						// A zone header stores all of the entity's zone names joined by
						// ValueSeparator; any other header stores the text of the first header
						// property ID the entity has.
						if (headerZoneCategory != null)
							headerValue = JoinValues(GetZoneValues(entity, headerZoneCategory));
						else
							headerValue = GetPropertyValue(entity, propertyIDs, headerPropertyIDs);
						externalEntity.HeaderValue = headerValue;
						externalEntity.PropertyValues = GetPropertyValues(entity);

						this.externalEntities[entityKey] = externalEntity;
					}
					else
					{
						var linkageName = GetLinkageName(entity.ID);
						AddLinkageItem(linkageName, entity, null, null);
					}
				}
			}

			// Update(false) skips re-reading the external references, since the snapshots were
			// just taken.
			Update(false);
		}

		// リンク図形を追加する
		public void AddLinkEntity(DbEntities entities)
		{
			if ((entities == null) || (entities.Count == 0)) { GC.KeepAlive(this); return; }
			Backup();

			string[] headerPropertyIDs = null;
			string headerZoneCategory = null;
			// Same snapshot-or-linkage choice as the dictionary overload, over one collection.
			foreach (DbEntity entity in entities)
			{
				if (entity.IsExternal)
				{
					if (headerPropertyIDs == null)
					{
						headerPropertyIDs = GetPropertyIDs(this.ChartHeaderProperty);
						headerZoneCategory = GetZoneCategory(headerPropertyIDs);
					}

					var entityKey = new EntityKey(entity.ExternalID, entity.ID);
					var propertyIDs = entity.GetPropertyIDs();
					var externalEntity = new ExternalEntity();
					string headerValue;
					if (headerZoneCategory != null)
						headerValue = JoinValues(GetZoneValues(entity, headerZoneCategory));
					else
						headerValue = GetPropertyValue(entity, propertyIDs, headerPropertyIDs);
					externalEntity.HeaderValue = headerValue;
					externalEntity.PropertyValues = GetPropertyValues(entity);

					this.externalEntities[entityKey] = externalEntity;
				}
				else
				{
					var linkageName = GetLinkageName(entity.ID);
					AddLinkageItem(linkageName, entity, null, null);
				}
			}

			Update(false);
		}

		// リンク図形を追加する
		public void AddLinkEntity(DbEntity entity)
		{
			if (entity == null) return;
			Backup();

			string[] headerPropertyIDs = null;
			string headerZoneCategory = null;
			// Same snapshot-or-linkage choice for a single entity.
			if (entity.IsExternal)
			{
				if (headerPropertyIDs == null)
				{
					headerPropertyIDs = GetPropertyIDs(this.ChartHeaderProperty);
					headerZoneCategory = GetZoneCategory(headerPropertyIDs);
				}

				var entityKey = new EntityKey(entity.ExternalID, entity.ID);
				var propertyIDs = entity.GetPropertyIDs();
				var externalEntity = new ExternalEntity();
				string headerValue;
				if (headerZoneCategory != null)
					headerValue = JoinValues(GetZoneValues(entity, headerZoneCategory));
				else
					headerValue = GetPropertyValue(entity, propertyIDs, headerPropertyIDs);
				externalEntity.HeaderValue = headerValue;
				externalEntity.PropertyValues = GetPropertyValues(entity);

				this.externalEntities[entityKey] = externalEntity;
			}
			else
			{
				var linkageName = GetLinkageName(entity.ID);
				AddLinkageItem(linkageName, entity, null, null);
			}

			Update(false);
		}

		// リンク図形を追加する
		public void AddLinkEntity(EntityKeys entityKeys)
		{
			// Keys that no longer resolve to an entity are skipped; the rest are grouped by
			// ExternalID and added through the dictionary overload.
			if ((entityKeys == null) || (entityKeys.Count == 0)) { GC.KeepAlive(this); return; }
			var entities = new DbEntitiesDictionary();
			for (var i = 0; i < entityKeys.Count; i++)
			{
				var entityKey = entityKeys[i];
				var entity = FindEntity(entityKeys[i].ExternalID, entityKey.EntityID);
				if(entity!=null)
				entities.Add(entityKeys[i].ExternalID, entity);
			}
			AddLinkEntity(entities);
		}

		// リンク図形を追加する
		public void AddLinkEntity(EntityKey entityKey)
		{
			// A key that resolves to no entity gives null, which the DbEntity overload ignores.
			AddLinkEntity(FindEntity(entityKey.ExternalID, entityKey.EntityID));
			GC.KeepAlive(this);
		}

		// リンク図形を追加する
		public void AddLinkEntity(uint externalID, uint entityID)
		{
			AddLinkEntity(FindEntity(externalID, entityID));
		}

		// リンク図形を追加する
		public void AddLinkEntity(uint entityID)
		{
			AddLinkEntity(FindEntity(entityID));
		}

		// リンク図形を削除する
		public void RemoveLinkEntity(DbEntitiesDictionary entitiesDictionary)
		{
			if ((entitiesDictionary == null) || (entitiesDictionary.Count == 0)) { GC.KeepAlive(this); return; }
			// Collects the keys and delegates to the EntityKeys overload, which calls Backup.
			EntityKeys entityKeys = new EntityKeys();
			foreach (var entities in entitiesDictionary.Values)
			{
				foreach (DbEntity entity in entities)
				{
					EntityKey entityKey = new EntityKey(entity.ExternalID, entity.ID);
					entityKeys.Add(entityKey);
				}
			}

			RemoveLinkEntity(entityKeys);
		}

		// リンク図形を削除する
		public void RemoveLinkEntity(DbEntities entities)
		{
			if ((entities == null) || (entities.Count == 0)) { GC.KeepAlive(this); return; }
			Backup();

			EntityKeys entityKeys = new EntityKeys();
			foreach (DbEntity entity in entities)
			{
				EntityKey entityKey = new EntityKey(entity.ExternalID, entity.ID);
				entityKeys.Add(entityKey);
			}

			RemoveLinkEntity(entityKeys);
		}

		// リンク図形を削除する
		public void RemoveLinkEntity(DbEntity entity)
		{
			if (entity == null) return;

			var entityKey = new EntityKey(entity.ExternalID, entity.ID);
			RemoveLinkEntity(entityKey);
			GC.KeepAlive(this);
		}

		// リンク図形を削除する
		public void RemoveLinkEntity(EntityKeys entityKeys)
		{
			if ((entityKeys == null) || (entityKeys.Count == 0)) { GC.KeepAlive(this); return; }
			// Backup runs before the change, and the table is rebuilt afterwards.
			Backup();
			foreach (var entityKey in entityKeys)
			{
				// An external key drops its snapshot, and a local key deletes its ChartLink(id)
				// linkage item.
				if (entityKey.IsExternal)
				{
					this.externalEntities.Remove(entityKey);
				}
				else
				{
					var linkageName = GetLinkageName(entityKey.EntityID);
					DeleteLinkageItem(linkageName);
				}
			}
			// Update(false) rebuilds the header value and rows from what remains.
			Update(false);
		}

		// リンク図形を削除する
		public void RemoveLinkEntity(EntityKey entityKey)
		{
			Backup();

			if (entityKey.IsExternal)
			{
				this.externalEntities.Remove(entityKey);
			}
			else
			{
				var linkageName = GetLinkageName(entityKey.EntityID);
				DeleteLinkageItem(linkageName);
			}
			Update(false);
		}

		// リンク図形を削除する
		public void RemoveLinkEntity(uint externalID, uint entityID)
		{
			var entityKey = new EntityKey(externalID, entityID);
			RemoveLinkEntity(entityKey);
			GC.KeepAlive(this);
		}

		// リンク図形を削除する
		public void RemoveLinkEntity(uint entityID)
		{
			// An entity ID alone is treated as external ID 0.
			RemoveLinkEntity(0, entityID);
		}

		// リンク図形を消去する
		public void ClearLinkEntity()
		{
			Backup();

			// Local links go through ClearLinkageItem, and external snapshots are dropped from the
			// dictionary.
			ClearLinkageItem();
			this.externalEntities.Clear();

			Update(false);
		}

		// 最小の列幅を得る
		public double GetMinimumColumnWidth(int index)
		{
			// An out-of-range index returns 0.
			if (index >= 0 && index < chartForm.Columns.Count)
			{
				// Row 0 is skipped below a Topmost header because that cell is joined across every
				// column.
				var rowStart = this.ChartHeader == ChartHeaderPosition.Topmost ? 1 : 0;
				// The width starts at 1.0, so the result is at least that value before
				// Calc.RoundUp is applied.
				var minimumWidth = 1.0;
				for (var i = rowStart; i < chartForm.Rows.Count; i++)
				{
					var valueWidth = chartForm[i, index].GetMinimumWidth();
					if (valueWidth > minimumWidth) minimumWidth = valueWidth;
				}
				var retval = Calc.RoundUp(minimumWidth, 1);
				GC.KeepAlive(this);
				return retval;
			}
			else
			{
				GC.KeepAlive(this);
				return 0;
			}
		}

		// 最小の行高を得る
		public double GetMinimumRowHeight()
		{
			// The left header column is skipped, while every row, including header rows, is
			// measured.
			var columnStart = this.ChartHeader == ChartHeaderPosition.Leftmost ? 1 : 0;
			var minimumHeight = 1.0;
			for (var i = columnStart; i < chartForm.Columns.Count; i++)
			{
				for (var j = 0; j < chartForm.Rows.Count; j++)
				{
					var valueHeight = chartForm[j, i].GetMinimumHeight();
					if (valueHeight > minimumHeight) minimumHeight = valueHeight;
				}
			}
			var retval = Calc.RoundUp(minimumHeight, 1);
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Order matters: externals are refreshed first, the header value then reads their stored
		/// HeaderValue, and UpdateChart regroups everything last.
		/// </summary>
		private void Update(bool updateExternal)
		{
			Backup();

			if (updateExternal)
			{
				// 外部図形を更新する
				UpdateExternalEntity();
			}

			// チャートのヘッダを更新する
			UpdateChartHeaderValue();

			// チャートを更新する
			UpdateChart();
		}

		/// <summary>
		/// Public refresh that also re-reads the external references, then deletes this chart when
		/// neither linkage items nor external snapshots remain.
		/// </summary>
		public void Update()
		{
			Update(true);
			if (GetLinkedEntityCount(true) == 0)
			{
				Delete();
			}
		}

		// チャートを更新する
		private void UpdateChart()
		{
			// 行数を計算する
			var headerPropertyRows = 0;
			// Rows needed: one per group from GetAggregateValues, plus one for a Topmost header
			// and one for the title row. Example: Topmost, ShowHeader and 3 groups give
			// headerPropertyRows 2 and requiredRowCount 5.
			var rowCount = chartForm.Rows.Count;
			var headerColumns = 0;
			var aggregateValues = GetAggregateValues();
			var requiredRowCount = aggregateValues.Length;
			if (this.ChartHeader == ChartHeaderPosition.Topmost)
			{
				headerPropertyRows = 1;
				requiredRowCount += 1;
			}
			else if (this.ChartHeader == ChartHeaderPosition.Leftmost)
			{
				headerColumns = 1;
			}
			if (this.ShowHeader)
			{
				headerPropertyRows += 1;
				requiredRowCount += 1;
			}

			// 行を調整する
			if (requiredRowCount > rowCount)
			{
				// When the table held only header rows, the first row appended is the first data
				// row, and its styles over the data columns are cleared; later rows skip this
				// step.
				var isWriteHead = rowCount <= headerPropertyRows;
				for (var i = rowCount; i < requiredRowCount; i++)
				{
					chartForm.AddRow();
					if (isWriteHead)
					{
						for (var j = headerColumns; j < chartForm.Columns.Count; j++)
						{
							chartForm[i, j].ClearStyle();
						}
						isWriteHead = false;
					}
				}
			}
			else if (requiredRowCount < rowCount)
			{
				// Surplus rows are removed from the bottom, so the header rows at the top stay.
				for (var i = rowCount - 1; i >= requiredRowCount; i--)
				{
					chartForm.RemoveRow(i);
				}
			}

			// 文字を書く
			for (var j = 0; j < this.Properties.Count; j++)
			{
				// Zone cells show 、 between names in place of ValueSeparator.
				if (this.Properties[j].IsZone)
				{
					for (var i = 0; i < aggregateValues.Length; i++)
					{
						var values = aggregateValues[i][j];
						chartForm[i + headerPropertyRows, j + headerColumns].Text = FormatJoinedValues(values);
					}
				}
				else
				{
					for (var i = 0; i < aggregateValues.Length; i++)
					{
						var value = aggregateValues[i][j];
						chartForm[i + headerPropertyRows, j + headerColumns].Text = value;
					}
				}
			}

			// The left header column is joined again over the data rows on each rebuild because
			// the row count may have changed.
			if (this.ChartHeader == ChartHeaderPosition.Leftmost)
			{
				var lastRow = aggregateValues.Length;
				if (lastRow >= 1)
				{
					chartForm.JointCells(headerPropertyRows, 0, lastRow, 1);
					chartForm[headerPropertyRows, 0].CreateStyle();
					var textSetting = GetHeaderCellTextSetting();
					chartForm[headerPropertyRows, 0].Style.TextSetting = textSetting;
					chartForm[headerPropertyRows, 0].Text = this.ChartHeaderValue;
				}
			}
			chartForm.UpdateDisplayText();
			GC.KeepAlive(this);
		}

		// チャートのヘッダの値を更新する
		private void UpdateChartHeaderValue()
		{
			// An empty key gives an empty header, and a constant key gives its text.
			if (string.IsNullOrEmpty(this.ChartHeaderProperty))
			{
				this.chartHeaderValue = string.Empty;
			}
			else if (IsConstantKey(this.ChartHeaderProperty))
			{
				if (GetConstantValue(this.ChartHeaderProperty) != null)
				{
					this.chartHeaderValue = GetConstantValue(this.ChartHeaderProperty);
				}
			}
			else
			{
				// Otherwise distinct values are gathered from every linked local entity, read now,
				// and from the stored HeaderValue of every external snapshot.
				var set = new HashSet<string>();
				var propertyIDs = GetPropertyIDs(this.ChartHeaderProperty);
				var zoneCategory = GetZoneCategory(propertyIDs);
				if (zoneCategory != null)
				{
					foreach (var id in GetLinkedEntityIDs())
					{
						var entity = FindEntity(id);
						if (entity == null) continue;
						string[] values = GetZoneValues(entity, zoneCategory);
						for (int i = 0; i < values.Length; i++)
						{
							set.Add(values[i]);
						}
					}
					foreach (var externalEntity in this.externalEntities.Values)
					{
						if (string.IsNullOrEmpty(externalEntity.HeaderValue)) continue;
						// External zone headers are split back into names so that each name is
						// counted once.
						var values = SplitValues(externalEntity.HeaderValue);
						for (int i = 0; i < values.Length; i++)
						{
							set.Add(values[i]);
						}
					}
				}
				else
				{
					foreach (var id in GetLinkedEntityIDs())
					{
						var entity = FindEntity(id);
						if (entity == null) continue;
						var value = GetPropertyValue(entity, propertyIDs);
						if (string.IsNullOrEmpty(value)) continue;
						set.Add(value);
					}
					foreach (var externalEntity in this.externalEntities.Values)
					{
						if (string.IsNullOrEmpty(externalEntity.HeaderValue)) continue;
						set.Add(externalEntity.HeaderValue);
					}
				}
				// Duplicates are already gone, so values B, A, B become two entries. They are
				// sorted by the zone setting's name order when a setting exists, by
				// StringNameComparer otherwise, and joined with 、.
				var list = new List<string>(set);
				if (zoneCategory != null)
				{
					var zoneSetting = this.Database.ZoneSettingWithExternal[zoneCategory];
					if (zoneSetting != null)
					{
						list.Sort(new StringListComparer(zoneSetting.GetUsingNames()));
					}
					else
					{
						list.Sort(new StringNameComparer());
					}
				}
				else
				{
					list.Sort(new StringNameComparer());
				}
				this.chartHeaderValue = string.Join("、", list);
			}

			// The text goes into the header cell of the current layout: [0,0] under Topmost, [1,0]
			// under Leftmost with a title row, and [0,0] under Leftmost without one.
			if (this.ChartHeader == ChartHeaderPosition.Topmost)
			{
				if (chartForm.Columns.Count >= 1)
				{
					chartForm[0, 0].Text = this.ChartHeaderValue;
					chartForm[0, 0].CreateDisplayText();
				}
			}
			else if (this.ChartHeader == ChartHeaderPosition.Leftmost)
			{
				if (this.ShowHeader)
				{
					if (chartForm.Rows.Count >= 2)
					{
						chartForm[1, 0].Text = this.ChartHeaderValue;
						chartForm[1, 0].CreateDisplayText();
					}
				}
				else
				{
					if (chartForm.Rows.Count >= 1)
					{
						chartForm[0, 0].Text = this.ChartHeaderValue;
						chartForm[0, 0].CreateDisplayText();
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Refreshes every snapshot from its external reference. Keys are copied to an array first
		/// because entries are removed inside the loop, and the reference status is fetched once
		/// per ExternalID and cached locally.
		/// </summary>
		private void UpdateExternalEntity()
		{
			if (this.externalEntities.Count == 0) { GC.KeepAlive(this); return; }

			var headerPropertyIDs = GetPropertyIDs(this.ChartHeaderProperty);
			var headerZoneCategory = GetZoneCategory(headerPropertyIDs);

			var entityKeys = this.externalEntities.Keys.ToArray();
			var retrievedDirectoryReferenceStatus = new Dictionary<uint, ExternalReferenceStatus>();

			for (var i = 0; i < entityKeys.Length; i++)
			{
				var entityKey = entityKeys[i];
				var status = ExternalReferenceStatus.NotExist;
				if (retrievedDirectoryReferenceStatus.TryGetValue(entityKey.ExternalID, out status) == false)
				{
					status = GetExternalReferenceStatus(entityKey.ExternalID);
					retrievedDirectoryReferenceStatus[entityKey.ExternalID] = status;
				}

				// A missing entity under an OK status, or a NotExist status, drops the snapshot;
				// any other status keeps the stored values unchanged.
				if (status == ExternalReferenceStatus.OK)
				{
					var entity = FindEntity(entityKey.ExternalID, entityKey.EntityID);
					if (entity != null)
					{
						var propertyIDs = entity.GetPropertyIDs();
						var externalEntity = this.externalEntities[entityKey];

						string headerValue;
						if (headerZoneCategory != null)
							headerValue = JoinValues(GetZoneValues(entity, headerZoneCategory));
						else
							headerValue = GetPropertyValue(entity, propertyIDs, headerPropertyIDs);
						externalEntity.HeaderValue = headerValue;

						externalEntity.PropertyValues = GetPropertyValues(entity, propertyIDs);
					}
					else
					{
						this.externalEntities.Remove(entityKey);
					}
				}
				else if (status == ExternalReferenceStatus.NotExist)
				{
					this.externalEntities.Remove(entityKey);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Recomputes only HeaderValue. Unlike UpdateExternalEntity, a missing entity or an
		/// unreachable reference keeps its entry, with an empty header.
		/// </summary>
		private void UpdateExternalEntityHeaderValue()
		{
			if (this.externalEntities.Count == 0) { GC.KeepAlive(this); return; }

			var headerPropertyIDs = GetPropertyIDs(this.ChartHeaderProperty);
			var headerZoneCategory = GetZoneCategory(headerPropertyIDs);

			var entityKeys = this.externalEntities.Keys.ToArray();
			var retrievedDirectoryReferenceStatus = new Dictionary<uint, ExternalReferenceStatus>();

			for (var i = 0; i < entityKeys.Length; i++)
			{
				var entityKey = entityKeys[i];
				var status = ExternalReferenceStatus.NotExist;
				if (retrievedDirectoryReferenceStatus.TryGetValue(entityKey.ExternalID, out status) == false)
				{
					status = GetExternalReferenceStatus(entityKey.ExternalID);
					retrievedDirectoryReferenceStatus[entityKey.ExternalID] = status;
				}
				ExternalEntity externalEntity = this.externalEntities[entityKey];
				if (status == ExternalReferenceStatus.OK)
				{
					var entity = FindEntity(entityKey.ExternalID, entityKey.EntityID);
					if (entity != null)
					{
						string headerValue;
						if (headerZoneCategory != null)
							headerValue = JoinValues(GetZoneValues(entity, headerZoneCategory));
						else
							headerValue = GetPropertyValue(entity, headerPropertyIDs);
						externalEntity.HeaderValue = headerValue;
					}
					else
					{
						externalEntity.HeaderValue = string.Empty;
					}
				}
				else
				{
					externalEntity.HeaderValue = string.Empty;
				}
			}
		}

		/// <summary>
		/// Widens each snapshot by one slot at index, after the property is already in the list.
		/// Example: stored [a, b, c], index 1 and Properties.Count 4 give [a, new, b, c].
		/// </summary>
		private void AddExternalEntityPropertyValues(int index)
		{
			if (this.externalEntities.Count == 0) { GC.KeepAlive(this); return; }

			var entityKeys = this.externalEntities.Keys.ToArray();
			var retrievedDirectoryReferenceStatus = new Dictionary<uint, ExternalReferenceStatus>();

			for (var i = 0; i < entityKeys.Length; i++)
			{
				var entityKey = entityKeys[i];
				var status = ExternalReferenceStatus.NotExist;
				if (retrievedDirectoryReferenceStatus.TryGetValue(entityKey.ExternalID, out status) == false)
				{
					status = GetExternalReferenceStatus(entityKey.ExternalID);
					retrievedDirectoryReferenceStatus[entityKey.ExternalID] = status;
				}

				var externalEntity = this.externalEntities[entityKey];

				var propertyValues = new string[Properties.Count];
				Array.Copy(externalEntity.PropertyValues, propertyValues, index);
				Array.Copy(externalEntity.PropertyValues, index, propertyValues, index + 1, externalEntity.PropertyValues.Length - index);

				// The new slot is read from the entity only when its reference is OK and the
				// entity still exists; otherwise it is empty.
				if (status == ExternalReferenceStatus.OK)
				{
					var entity = FindEntity(entityKey.ExternalID, entityKey.EntityID);
					if (entity != null)
					{
						propertyValues[index] = GetPropertyValue(entity, this.Properties[index]);
					}
					else
					{
						propertyValues[index] = string.Empty;
					}
				}
				else
				{
					propertyValues[index] = string.Empty;
				}
				externalEntity.PropertyValues = propertyValues;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Rewrites slot index in place after a property key change; the array length stays the
		/// same.
		/// </summary>
		private void UpdateExternalEntityPropertyValues(int index)
		{
			if (this.externalEntities.Count == 0) { GC.KeepAlive(this); return; }

			var entityKeys = this.externalEntities.Keys.ToArray();
			var retrievedDirectoryReferenceStatus = new Dictionary<uint, ExternalReferenceStatus>();

			for (var i = 0; i < entityKeys.Length; i++)
			{
				var entityKey = entityKeys[i];
				var status = ExternalReferenceStatus.NotExist;
				if (retrievedDirectoryReferenceStatus.TryGetValue(entityKey.ExternalID, out status) == false)
				{
					status = GetExternalReferenceStatus(entityKey.ExternalID);
					retrievedDirectoryReferenceStatus[entityKey.ExternalID] = status;
				}

				var externalEntity = this.externalEntities[entityKey];

				if (status == ExternalReferenceStatus.OK)
				{
					var entity = FindEntity(entityKey.ExternalID, entityKey.EntityID);
					if (entity != null)
					{
						externalEntity.PropertyValues[index] = GetPropertyValue(entity, this.Properties[index]);
					}
					else
					{
						externalEntity.PropertyValues[index] = string.Empty;
					}
				}
				else
				{
					externalEntity.PropertyValues[index] = string.Empty;
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Example: [a, b, c] with index 1 becomes [a, c]; Properties.Count has already been
		/// reduced by the caller.
		/// </summary>
		private void RemoveExternalEntityPropertyValues(int index)
		{
			if (this.externalEntities.Count == 0) { GC.KeepAlive(this); return; }

			var entityKeys = this.externalEntities.Keys.ToArray();
			for (var i = 0; i < entityKeys.Length; i++)
			{
				var entityKey = entityKeys[i];

				var externalEntity = this.externalEntities[entityKey];

				var propertyValues = new string[Properties.Count];
				Array.Copy(externalEntity.PropertyValues, propertyValues, index);
				Array.Copy(externalEntity.PropertyValues, index + 1, propertyValues, index, externalEntity.PropertyValues.Length - index - 1);
				externalEntity.PropertyValues = propertyValues;
			}

			GC.KeepAlive(this);
		}

		private void ClearExternalEntityPropertyValues()
		{
			if (this.externalEntities.Count == 0) { GC.KeepAlive(this); return; }

			var entityKeys = this.externalEntities.Keys.ToArray();
			for (var i = 0; i < entityKeys.Length; i++)
			{
				var entityKey = entityKeys[i];

				// Each snapshot shares the same empty array after a clear.
				this.externalEntities[entityKey].PropertyValues = EmptyArray;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Called from the Property.Key setter; a property not in the list gives index -1 and is
		/// ignored. Local entities need no step here because GetAggregateValues reads them again.
		/// </summary>
		private void UpdatePropertyKey(Property property)
		{
			var index = this.internalProperties.IndexOf(property);
			if (index < 0) { GC.KeepAlive(this); return; }
			UpdateExternalEntityPropertyValues(index);
			UpdateChart();
		}

		/// <summary>
		/// Only the title-row cell of that property is rewritten; without a title row, nothing
		/// changes.
		/// </summary>
		private void UpdatePropertyTitle(Property property)
		{
			if (this.ShowHeader)
			{
				var index = this.internalProperties.IndexOf(property);
				if (index < 0) { GC.KeepAlive(this); return; }
				int topmostRowCount;
				if (this.ChartHeader == ChartHeaderPosition.Topmost) topmostRowCount = 1; else topmostRowCount = 0;
				int leftmostColumnCount;
				if (this.ChartHeader == ChartHeaderPosition.Leftmost) leftmostColumnCount = 1; else leftmostColumnCount = 0;
				chartForm[topmostRowCount, leftmostColumnCount + index].Text = property.Title;
				chartForm[topmostRowCount, leftmostColumnCount + index].CreateDisplayText();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Only entities of type Entity have zone lists; other entities, and entities with no
		/// zones, yield an empty array.
		/// </summary>
		private string[] GetZoneValues(DbEntity entity, string category)
		{
			var viewableEntity = entity as Entity;
			if (viewableEntity == null) return EmptyArray;
			var values = viewableEntity.GetDependOnZoneListWithOutsideZone(category, true);
			if (values != null && values.Count > 0)
			{
				var retval = values.ToArray();
				GC.KeepAlive(this);
				return retval;
			}
			GC.KeepAlive(this);
			return EmptyArray;
		}

		/// <summary>
		/// One value per chart property in column order; the entity's property ID list is fetched
		/// once and shared across all columns.
		/// </summary>
		private string[] GetPropertyValues(DbEntity entity, StringCollection entityPropertyIDs)
		{
			if (this.Properties.Count == 0)
			{
				GC.KeepAlive(this);
				return EmptyArray;
			}
			if (entityPropertyIDs == null) entityPropertyIDs = entity.GetPropertyIDs();

			var values = new string[this.Properties.Count];
			for (var i = 0; i < this.Properties.Count; i++)
			{
				values[i] = GetPropertyValue(entity, entityPropertyIDs, this.Properties[i]);
			}
			GC.KeepAlive(this);
			return values;
		}

		private string[] GetPropertyValues(DbEntity entity)
		{
			return GetPropertyValues(entity, null);
		}

		/// <summary>
		/// Returns the export text of the first ID in propertyIDs that the entity has. Example: a
		/// key resolving to [P1, P2] on an entity with only P2 yields P2's text; with neither, the
		/// result is empty.
		/// </summary>
		private string GetPropertyValue(DbEntity entity, StringCollection entityPropertyIDs, string[] propertyIDs)
		{
			if (propertyIDs.Length == 0) return string.Empty;
			if (entityPropertyIDs == null) entityPropertyIDs = entity.GetPropertyIDs();
			for (var i = 0; i < propertyIDs.Length; i++)
			{
				if (!entityPropertyIDs.Contains(propertyIDs[i])) continue;
				var retval = entity.GetPropertyTextForCSVExport(propertyIDs[i]);
				GC.KeepAlive(this);
				return retval;
			}
			GC.KeepAlive(this);
			return string.Empty;
		}

		/// <summary>
		/// Constant columns give their text, zone columns the joined zone names, and other columns
		/// the first matching ID. Aggregate columns resolve through their underlying property in
		/// the same way, giving per-entity values that GetAggregateValues combines.
		/// </summary>
		private string GetPropertyValue(DbEntity entity, StringCollection entityPropertyIDs, Property property)
		{
			if (property.IsConstant)
			{
				var retval = property.ConstantValue;
				GC.KeepAlive(this);
				return retval;
			}
			else if (property.IsZone)
			{
				var retval = JoinValues(GetZoneValues(entity, property.ZoneCategory));
				GC.KeepAlive(this);
				return retval;
			}
			else
			{
				if (entityPropertyIDs == null) entityPropertyIDs = entity.GetPropertyIDs();
				var retval = GetPropertyValue(entity, entityPropertyIDs, property.PropertyIDs);
				GC.KeepAlive(this);
				return retval;
			}
		}

		private string GetPropertyValue(DbEntity entity, string[] propertyIDs)
		{
			return GetPropertyValue(entity, null, propertyIDs);
		}

		private string GetPropertyValue(DbEntity entity, Property property)
		{
			return GetPropertyValue(entity, null, property);
		}

		/// <summary>
		/// Returns an empty string when Application.PropertyInfos doesn't know the ID.
		/// </summary>
		private static string GetParameterName(string propertyID)
		{
			var propertyInfo = Application.PropertyInfos[propertyID];
			if (propertyInfo == null) return string.Empty;
			return propertyInfo.ParameterName;
		}

		/// <summary>
		/// Builds the table body. Each linked local entity, read now, and each external snapshot
		/// becomes a value row; rows equal in all grouped columns share a dictionary entry, and
		/// each entry becomes one output row.
		/// </summary>
		private string[][] GetAggregateValues()
		{
			var comparer = GetPropertyValuesComparer();
			var propertyValuesListDictionary = new Dictionary<string[], List<string[]>>(comparer);

			var entityIDs = GetLinkedEntityIDs();
			for (var i = 0; i < entityIDs.Length; i++)
			{
				var entity = FindEntity(entityIDs[i]);
				if (entity == null) continue;
				var propertyValues = GetPropertyValues(entity);
				List<string[]> propertyValuesList = null;
				if (!propertyValuesListDictionary.TryGetValue(propertyValues, out propertyValuesList))
				{
					propertyValuesList = new List<string[]>(); propertyValuesListDictionary.Add(propertyValues, propertyValuesList);
				}
				propertyValuesList.Add(propertyValues);
			}

			foreach (var externalEntity in this.externalEntities.Values)
			{
				List<string[]> propertyValuesList = null;
				if (!propertyValuesListDictionary.TryGetValue(externalEntity.PropertyValues, out propertyValuesList))
				{
					propertyValuesList = new List<string[]>(); propertyValuesListDictionary.Add(externalEntity.PropertyValues, propertyValuesList);
				}
				propertyValuesList.Add(externalEntity.PropertyValues);
			}

			var aggregateValuesList = new List<string[]>();
			foreach (var propertyValuesList in propertyValuesListDictionary.Values)
			{
				// The group's first row supplies the grouped columns and the constant columns;
				// only aggregate columns are recomputed below.
				var head = propertyValuesList[0];
				var aggregateValues = new string[head.Length];
				Array.Copy(head, aggregateValues, head.Length);
				for (var i = 0; i < this.Properties.Count; i++)
				{
					if (this.Properties[i].IsAggregate)
					{
						var aggregateType = this.Properties[i].AggregateType;
						if (aggregateType == "Count")
						{
							aggregateValues[i] = propertyValuesList.Count.ToString();
						}
						else if (aggregateType == "CountFullWidth")
						{
							var count = propertyValuesList.Count;
							aggregateValues[i] = StringConvert.ToFullNumber(count.ToString());
						}
						else if (aggregateType == "Sum")
						{
							var sum = 0.0;
							for (var j = 0; j < propertyValuesList.Count; j++)
							{
								sum += StringConvert.ToDouble(propertyValuesList[j][i]);
							}
							aggregateValues[i] = sum.ToString();
						}
						else if (aggregateType == "Average")
						{
							var sum = 0.0;
							for (var j = 0; j < propertyValuesList.Count; j++)
							{
								sum += StringConvert.ToDouble(propertyValuesList[j][i]);
							}
							var average = sum / propertyValuesList.Count;
							aggregateValues[i] = average.ToString();
						}
						else if (aggregateType == "Min")
						{
							var minValue = double.MaxValue;
							for (var j = 0; j < propertyValuesList.Count; j++)
							{
								var value = StringConvert.ToDouble(propertyValuesList[j][i]);
								if (value < minValue) minValue = value;
							}
							aggregateValues[i] = minValue.ToString();
						}
						else if (aggregateType == "Max")
						{
							var maxValue = double.MinValue;
							for (var j = 0; j < propertyValuesList.Count; j++)
							{
								var value = StringConvert.ToDouble(propertyValuesList[j][i]);
								if (value > maxValue) maxValue = value;
							}
							aggregateValues[i] = maxValue.ToString();
						}
					}
				}
				aggregateValuesList.Add(aggregateValues);
			}

			// Rows are sorted with the grouping comparer, so the order follows the grouped columns
			// from left to right. With only constant and aggregate columns, every comparer is
			// null, all entities fall into one group, and the table has one data row.
			aggregateValuesList.Sort(comparer);

			var retval = aggregateValuesList.ToArray();
			GC.KeepAlive(this);
			return retval;
		}

		private PropertyValuesComparer GetPropertyValuesComparer()
		{
			var comparers = new IComparer<string>[this.Properties.Count];
			for (var i = 0; i < this.Properties.Count; i++)
			{
				// A null comparer removes the column from grouping and ordering.
				if (this.Properties[i].IsConstant || this.Properties[i].IsAggregate)
				{
					comparers[i] = null;
				}
				else if (this.Properties[i].IsZone)
				{
					// Zone columns compare name by name, in the zone setting's order when one
					// exists, otherwise by StringNameComparer.
					var zoneSetting = this.Database.ZoneSettingWithExternal[this.Properties[i].ZoneCategory];
					if (zoneSetting != null)
					{
						comparers[i] = new JoinedValuesComparer(new StringListComparer(zoneSetting.GetUsingNames()));
					}
					else
					{
						comparers[i] = new JoinedValuesComparer(new StringNameComparer());
					}
				}
				else
				{
					comparers[i] = new StringNameComparer();
				}
			}

			GC.KeepAlive(this);
			return new PropertyValuesComparer(comparers);
		}

		private static bool IsConstantKey(string key)
		{
			if (string.IsNullOrEmpty(key)) return false;
			return key.StartsWith(ConstantKeyPrefix);
		}

		private static bool IsAggregateKey(string key)
		{
			if (string.IsNullOrEmpty(key)) return false;
			return key.StartsWith(AggregateKeyPrefix);
		}

		/// <summary>
		/// Example: LinkedChartConstant.Total gives Total; any other key gives an empty string.
		/// </summary>
		private static string GetConstantValue(string constantKey)
		{
			if (!IsConstantKey(constantKey)) return string.Empty;
			return constantKey.Substring(ConstantKeyPrefix.Length);
		}

		/// <summary>
		/// Example: LinkedChartAggregate.Sum_K gives Sum. Without an underscore, the whole rest of
		/// the key is the type, and keys without the prefix give None.
		/// </summary>
		private static string GetAggregateType(string aggregateKey)
		{
			if (!IsAggregateKey(aggregateKey)) return "None";
			var startIndex = AggregateKeyPrefix.Length;
			var length = aggregateKey.IndexOf('_') - startIndex;
			if (length >= 1)
				return aggregateKey.Substring(startIndex, length);
			else
				return aggregateKey.Substring(startIndex);
		}

		/// <summary>
		/// Gives K for the example above, and empty when there is no underscore.
		/// </summary>
		private static string GetAggregatePropertyKey(string aggregateKey)
		{
			if (!IsAggregateKey(aggregateKey)) return string.Empty;
			var index = aggregateKey.IndexOf('_');
			if (index >= 0)
				return aggregateKey.Substring(index + 1);
			else
				return string.Empty;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			return base.GetPropertyIDs(arg);
		}

		/// <summary>
		/// Constant keys have no IDs, and aggregate keys use their underlying key. The PropertyInfo
		/// of the key supplies a category and name, and every ID registered with that pair is
		/// returned, so one column can read whichever variant an entity has. Unknown keys give an
		/// empty array.
		/// </summary>
		private static string[] GetPropertyIDs(string key)
		{
			if (IsConstantKey(key)) return EmptyArray;
			string propertyKey;
			if (IsAggregateKey(key))
			{
				propertyKey = GetAggregatePropertyKey(key);
			}
			else
			{
				propertyKey = key;
			}
			if (string.IsNullOrEmpty(propertyKey)) return EmptyArray;
			var propertyInfo = Application.PropertyInfos[propertyKey];
			if (propertyInfo == null) return EmptyArray;

			var name = propertyInfo.Name;
			var category = propertyInfo.Category;
			var retval = Application.PropertyInfos.GetIDs(category, name).Cast<string>().ToArray();
			return retval;
		}

		/// <summary>
		/// Only the first ID is checked to tell whether the property is a zone property.
		/// </summary>
		private static bool IsZoneProperty(string[] propertyIDs)
		{
			if (propertyIDs.Length == 0) return false;
			if (propertyIDs[0].StartsWith("Zone.ZoneProperty_")) return true;
			if (propertyIDs[0].StartsWith("Zone.DependZoneProperty_")) return true;
			return false;
		}

		/// <summary>
		/// Example: Zone.ZoneProperty_X gives X. The category is the text after the first
		/// underscore, so it may contain further underscores.
		/// </summary>
		private static string GetZoneCategory(string[] propertyIDs)
		{
			if (!IsZoneProperty(propertyIDs)) return null;
			var index = propertyIDs[0].IndexOf('_');
			if (index < 0) return null;
			return propertyIDs[0].Substring(index + 1);
		}

		/// <summary>
		/// Local links are the linkage items whose names start with ChartLink; their IDs are the
		/// linked entity IDs.
		/// </summary>
		private uint[] GetLinkedEntityIDs()
		{
			var retval = new List<uint>();
			var linkageItems = GetLinkageItems();
			for (var i = 0; i < linkageItems.Count; i++)
			{
				var prefix = ChartLinkName;
				if (linkageItems[i].Name.StartsWith(prefix)) retval.Add(linkageItems[i].ID);
			}
			uint[] retArray = retval.ToArray();
			GC.KeepAlive(this);
			return retArray;
		}

		/// <summary>
		/// Counts ChartLink linkage items, plus external snapshots when external is true; Update
		/// and RecallNotifyLinkage delete the chart when the result is 0.
		/// </summary>
		private int GetLinkedEntityCount(bool external)
		{
			int retval = 0;
			var linkageItems = GetLinkageItems();
			for (var i = 0; i < linkageItems.Count; i++)
			{
				var prefix = ChartLinkName;
				if (linkageItems[i].Name.StartsWith(prefix))
					retval += 1;
			}
			if (external)
				retval += externalEntities.Count;
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Example: entity 42 gives ChartLink(42).
		/// </summary>
		private static string GetLinkageName(uint entityID)
		{
			var suffix = ")";
			return ChartLinkName + "(" + entityID + suffix;
		}

		/// <summary>
		/// Header cells use the default cell text setting with centered alignment.
		/// </summary>
		private ValleLia.Drawing.Text.Setting GetHeaderCellTextSetting()
		{
			var retval = this.chartForm.DefaultCellStyle.TextSetting;
			retval.Position = ValleLia.Drawing.Text.Alignment.Center;
			GC.KeepAlive(this);
			return retval;
		}

		private static string JoinValues(string[] values)
		{
			return string.Join(ValueSeparator, values);
		}

		/// <summary>
		/// Empty entries are dropped, so an empty joined string gives an empty array.
		/// </summary>
		private static string[] SplitValues(string joinedValues)
		{
			if (string.IsNullOrEmpty(joinedValues)) return EmptyArray;
			return joinedValues.Split(new string[] { ValueSeparator }, StringSplitOptions.RemoveEmptyEntries);
		}

		private static string FormatJoinedValues(string joinedValues)
		{
			// Null becomes an empty string, so cells never receive null here.
			if (joinedValues == null) return "";
			return joinedValues.Replace(ValueSeparator, "、");
		}

		/// <summary>
		/// Restores the state that binary serialization skips: each Property's back-reference and
		/// the read-only wrapper. The Property caches stay null and are rebuilt on first use.
		/// </summary>
		[OnDeserialized()]
		private void OnDeserialized(StreamingContext context)
		{
			for (var i = 0; i < this.internalProperties.Count; i++)
			{
				this.internalProperties[i].linkedChart = this;
			}
			this.properties = new PropertyCollection(this.internalProperties);
		}

		/// <summary>
		/// Every cell is rewritten by UpdateChart, and direct edits are refused; the two overrides
		/// below refuse row and column deletion in the same way.
		/// </summary>
		public override bool CanEdit(ChartCellAddress address)
		{
			return false;
		}

		public override bool CanDeleteRow(int rowIndex)
		{
			return false;
		}

		public override bool CanDeleteColumn(int columnIndex)
		{
			return false;
		}

		/// <summary>
		/// Produces a plain Chart with the same content and no linkage items, so later changes to
		/// the linked entities no longer update it.
		/// </summary>
		public override Chart ConvertToChartEntity(List<DbEntities> groupEntitiesList)
		{
			Chart chart = (Chart)CreateEntity(typeof(Chart));
			chart.Copy(this);
			chart.ClearLinkageItem();
			GC.KeepAlive(this);
			return chart;
		}

		/// <summary>
		/// A fresh instance filled by Copy, so properties and snapshots are duplicated rather than
		/// shared.
		/// </summary>
		public override DbEntity Clone()
		{
			LinkedChart entity = new LinkedChart();
			entity.Copy(this);
			return entity;
		}

		/// <summary>
		/// base.Copy runs first. For a LinkedChart source, properties are recreated as objects
		/// owned by this chart, with Key and Title set before linkedChart so no callbacks fire, and
		/// snapshot value arrays are cloned; other sources copy only the base state.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			LinkedChart sourceChart = sourceEntity as LinkedChart;
			if (sourceChart != null)
			{
				this.showHeader = sourceChart.showHeader;
				this.chartHeader = sourceChart.chartHeader;
				this.chartHeaderProperty = sourceChart.chartHeaderProperty;
				this.chartHeaderValue = sourceChart.chartHeaderValue;

				this.internalProperties.Clear();
				for (var i = 0; i < sourceChart.internalProperties.Count; i++)
				{
					var property = new Property();
					property.Key = sourceChart.internalProperties[i].Key;
					property.Title = sourceChart.internalProperties[i].Title;
					property.linkedChart = this;
					this.internalProperties.Add(property);
				}

				this.externalEntities.Clear();
				foreach (var pair in sourceChart.externalEntities)
				{
					var externalEntity = new ExternalEntity();
					externalEntity.HeaderValue = pair.Value.HeaderValue;
					var clone = pair.Value.PropertyValues.Clone();
					externalEntity.PropertyValues = (string[])clone;
					var entityKey = pair.Key;
					this.externalEntities.Add(entityKey, externalEntity);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Reads the keyed layout written by Write: Prop.Count, then Prop.{i}.Key and Title, then
		/// Ex.Count and, per entry, Ex.{i}.Key, HValue, Prop.Count and Prop.{j}. Missing keys leave
		/// the preset defaults, and an empty key or title leaves that Property field null because
		/// the setters ignore empty values.
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			string key, title; title = null; key = null; string headerValue = null;
			string entityKeyName; EntityKey entityKey; string valueName; int count; int propertyCount;
			base.Read(reader);
			reader.ReadBoolean("ShowHeader", ref this.showHeader);
			reader.ReadEnum<ChartHeaderPosition>("ChartHeader", ref this.chartHeader);
			reader.ReadString("ChartHeaderProp", ref this.chartHeaderProperty);
			reader.ReadString("ChartHeaderValue", ref this.chartHeaderValue);
			propertyCount = 0; reader.ReadInt32("Prop.Count", ref propertyCount);
			this.internalProperties.Clear();
			for (var i = 0; i < propertyCount; i++)
			{
				key = string.Empty; title = string.Empty; reader.ReadString("Prop." + i + ".Key", ref key); reader.ReadString("Prop." + i + ".Title", ref title);
				var property = new Property();
				property.Key = key;
				property.Title = title;
				property.linkedChart = this;
				this.internalProperties.Add(property);
			}
			count = 0; reader.ReadInt32("Ex.Count", ref count);
			this.externalEntities.Clear();
			for (var i = 0; i < count; i++)
			{
				entityKey = EntityKey.Empty; entityKeyName = "Ex." + i + ".Key";
				reader.ReadEntityKey(entityKeyName, ref entityKey);
				headerValue = null; valueName = "Ex." + i + ".HValue"; reader.ReadString(valueName, ref headerValue);
				propertyCount = 0; valueName = "Ex." + i + ".Prop.Count"; reader.ReadInt32(valueName, ref propertyCount);
				// Each snapshot is sized by its own stored count, not by the number of properties
				// read above.
				var propertyValues = new string[propertyCount];
				for (var j = 0; j < propertyCount; j++)
				{
					valueName = "Ex." + i + ".Prop." + j; reader.ReadString(valueName, ref propertyValues[j]);
				}
				var externalEntity = new ExternalEntity();
				externalEntity.HeaderValue = headerValue;
				externalEntity.PropertyValues = propertyValues;
				// Dictionary.Add throws if two entries carry the same key.
				this.externalEntities.Add(entityKey, externalEntity);
			}
			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			writer.WriteBoolean("ShowHeader", this.showHeader);
			writer.WriteEnum<ChartHeaderPosition>("ChartHeader", this.chartHeader);
			writer.WriteString("ChartHeaderProp", this.chartHeaderProperty);
			writer.WriteString("ChartHeaderValue", this.chartHeaderValue);
			writer.WriteInt32("Prop.Count", this.internalProperties.Count);
			for (var i = 0; i < this.internalProperties.Count; i++)
			{
				writer.WriteString("Prop." + i + ".Key", this.internalProperties[i].Key);
				writer.WriteString("Prop." + i + ".Title", this.internalProperties[i].Title);
			}
			// A running counter numbers the entries because the dictionary is enumerated, so Ex
			// indexes follow enumeration order.
			var count = 0;
			writer.WriteInt32("Ex.Count", this.externalEntities.Count);
			foreach (var pair in this.externalEntities)
			{
				var entityKey = pair.Key;
				writer.WriteEntityKey("Ex." + count + ".Key", entityKey);
				var headerValue = pair.Value.HeaderValue;
				writer.WriteString("Ex." + count + ".HValue", headerValue);
				var propertyCount = pair.Value.PropertyValues.Length;
				writer.WriteInt32("Ex." + count + ".Prop.Count", propertyCount);
				for (var i = 0; i < pair.Value.PropertyValues.Length; i++)
				{
					var propertyValue = pair.Value.PropertyValues[i];
					writer.WriteString("Ex." + count + ".Prop." + i, propertyValue);
				}

				count += 1;
			}
			GC.KeepAlive(this);
		}

		public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			// Changes on ChartLink items are not handled at once: SetRecallNotifyLinkage schedules
			// RecallNotifyLinkage, which does the refresh. Other names are reported as not
			// handled.
			if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2)) return true;
			if (linkageName.StartsWith(ChartLinkName))
			{
				SetRecallNotifyLinkage();
				return true;
			}
			else
			{
				return false;
			}
		}

		public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			// Deletions of ChartLink items are deferred the same way, so the refresh sees the
			// linkage list without the removed item.
			if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2)) return true;
			if (linkageName.StartsWith(ChartLinkName))
			{
				SetRecallNotifyLinkage();
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Deferred refresh from the notifications: it rebuilds from the stored snapshots without
		/// querying external references, and deletes the chart when nothing is linked.
		/// </summary>
		public override void RecallNotifyLinkage()
		{
			Backup();

			Update(false);
			if (GetLinkedEntityCount(true) == 0)
			{
				Delete();
			}
		}

		public override void ReplacedEntityID(ReplacedInformation info)
		{
			// After the base handles an ID replacement, each ChartLink item is renamed to
			// ChartLink(id) for its current ID so names keep matching GetLinkageName.
			base.ReplacedEntityID(info);

			LinkageItem linkageItem;
			List<LinkageItem> linkageItems = GetLinkageItems();
			if (linkageItems.Count >= 1)
			{
				foreach (LinkageItem itr in linkageItems)
				{
					if (!itr.Name.StartsWith(ChartLinkName)) continue;
					linkageItem = itr;
					string linkageName = GetLinkageName(linkageItem.ID);
					RenameLinkageItem(linkageItem.Name, linkageName);
				}
			}
		}

		public override bool GetParameter(string name, ref string value)
		{
			// Adds no parameters of its own; the results of the base call pass through.
			if (!base.GetParameter(name, ref value)) return false;
			return true;
		}

		public override bool SetParameter(string name, string value)
		{
			if (!base.SetParameter(name, value)) return false;
			return true;
		}

		public override PropertyState GetPropertyState(string propertyID)
		{
			return base.GetPropertyState(propertyID);
		}

		/// <summary>
		/// Only another LinkedChart can count as near, and only when the base test also agrees.
		/// </summary>
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			LinkedChart anotherChart = dbEntity as LinkedChart;
			if (anotherChart == null) return false;
			if (!base.IsNearShapeForOverlapEntity(anotherChart)) return false;
			return true;
		}

		public virtual bool IsLinkingExternalEntity(uint externalID)
		{
			// Reports true when at least one snapshot belongs to the given external reference.
			if (!IsLinkingExternalEntity()) return false;
			foreach (var key in this.externalEntities.Keys)
			{
				if (key.ExternalID != externalID) continue;
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public virtual bool IsLinkingExternalEntity()
		{
			var retval = this.externalEntities.Count >= 1;
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Returns false and does nothing when this chart is itself external. Otherwise it runs a
		/// full refresh including the external references, and deletes the chart if nothing remains
		/// linked.
		/// </summary>
		public virtual bool UpdateMeInLinkExternal()
		{
			if (this.IsExternal) return false;

			Update(true);
			if (GetLinkedEntityCount(true) == 0)
			{
				Delete();
			}

			return true;
		}

		/// <summary>
		/// Builds a new dictionary because keys can't change in place. Keys of externalID found in
		/// replaceIDs move to their new entity ID, keys of externalID without a mapping are
		/// dropped, and keys of other references are kept. Example: (5, 10) with replaceIDs {10→12}
		/// becomes (5, 12).
		/// </summary>
		public virtual bool ReplaceExternalEntityIDs(uint externalID, UInt32Dictionary replaceIDs)
		{
			if (this.IsExternal) return false;
			if (!IsLinkingExternalEntity(externalID)) return false;

			var updated = new Dictionary<EntityKey, ExternalEntity>();
			foreach (var key in this.externalEntities.Keys)
			{
				if (key.ExternalID == externalID)
				{
					if (replaceIDs.ContainsKey(key.EntityID))
					{
						var newKey = new EntityKey(externalID, replaceIDs[key.EntityID]);
						updated[newKey] = this.externalEntities[key];
					}
				}
				else
				{
					updated[key] = this.externalEntities[key];
				}
			}

			// Backup runs only once a change is certain, just before the new dictionary replaces
			// the old one.
			Backup();

			this.externalEntities = updated;

			return true;
		}

		#endregion メソッド
	}
}
