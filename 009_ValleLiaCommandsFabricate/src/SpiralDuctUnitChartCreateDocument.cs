/*
 * Builds the parts table of the duct unit drawing. In each unit block, every route gets its own
 * numbered row, and all other parts are merged into one counted row per parts ID. A row is
 * initialised from a group of numbering items. The row class also saves its four values to XML and
 * reads them back under the same element names. The utility returns the document only when
 * initialisation under the Unit numbering classification succeeds, and null otherwise.
 */
using System.Collections.Generic;
using System.Xml;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// ダクトユニット図の部材(1行)です。ルートは1本ずつ番号付きで、それ以外の部材は同じ部品ごとに1行にまとめます。
	/// </summary>
	public class SpiralDuctUnitChartCreateItem : ChartCreateItem
	{
		private int partNumber;
		private string name = "";
		private double totalLength;
		private int partCount;

		public SpiralDuctUnitChartCreateItem(ChartCreateBlock parentChartCreateBlock) : base(parentChartCreateBlock)
		{
		}

		/// <summary>
		/// ルートの番号(1から)。ルート以外は0です。
		/// </summary>
		public int PartNumber
		{
			get { return this.partNumber; }
			set { this.partNumber = value; }
		}

		/// <summary>
		/// 部材名
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// 長さ(実長)。ルート以外は0です。
		/// </summary>
		public double TotalLength
		{
			get { return this.totalLength; }
		}

		/// <summary>
		/// 個数
		/// </summary>
		public int PartCount
		{
			get { return this.partCount; }
		}

		/// <summary>
		/// The name comes from the first item of the group. Length is the real length only for
		/// route items and 0 for any other item. The count is the group size, so three items of one
		/// part give a single row with PartCount 3.
		/// </summary>
		public override bool Initialize(Database database, List<NumberingItem> numberingItems, IList<string> propertyKeys, EntityTreeNodes entityTreeNodes)
		{
			if (!base.Initialize(database, numberingItems, propertyKeys, entityTreeNodes) || numberingItems.Count == 0)
			{
				return false;
			}
			NumberingSpiralDuctItem spiralDuctItem = numberingItems[0] as NumberingSpiralDuctItem;
			if (spiralDuctItem == null)
			{
				return false;
			}
			// The items of a group share their part, so the first one names the row.
			this.name = spiralDuctItem.PartName;
			this.totalLength = (spiralDuctItem as NumberingSpiralDuctRouteBaseItem)?.LengthRealLines ?? 0.0;
			this.partCount = numberingItems.Count;
			return true;
		}

		/// <summary>
		/// Child elements are matched by name in any order; unknown elements are skipped, and a
		/// missing one leaves its field unchanged.
		/// </summary>
		public override bool LoadFromXml(XmlElement xmlElement)
		{
			if (!base.LoadFromXml(xmlElement))
			{
				return false;
			}
			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if (element == null)
				{
					continue;
				}
				switch (element.Name)
				{
					case "PartNumber":
						this.partNumber = StringConvert.ToInt32(element.InnerText);
						break;
					case "Name":
						this.name = element.InnerText;
						break;
					case "TotalLength":
						this.totalLength = StringConvert.ToDouble(element.InnerText);
						break;
					case "PartCount":
						this.partCount = StringConvert.ToInt32(element.InnerText);
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// These element names are the ones LoadFromXml looks for, so renaming one here stops XML
		/// that is already saved from being read back.
		/// </summary>
		public override void SaveToXml(XmlDocument doc, XmlElement xmlElement)
		{
			base.SaveToXml(doc, xmlElement);
			PipeUnitChartCreateItem.SaveToXml_AddElement(doc, xmlElement, "PartNumber", this.partNumber.ToString());
			PipeUnitChartCreateItem.SaveToXml_AddElement(doc, xmlElement, "Name", this.name);
			PipeUnitChartCreateItem.SaveToXml_AddElement(doc, xmlElement, "TotalLength", this.totalLength.ToString());
			PipeUnitChartCreateItem.SaveToXml_AddElement(doc, xmlElement, "PartCount", this.partCount.ToString());
		}
	}

	/// <summary>
	/// ダクトユニット図1枚分のブロックです。
	/// </summary>
	public class SpiralDuctUnitChartCreateBlock : ChartCreateBlock
	{
		public SpiralDuctUnitChartCreateBlock(NumberingKey numberingKey) : base(numberingKey)
		{
		}

		public override ChartCreateItem NewChartCreateItem()
		{
			return new SpiralDuctUnitChartCreateItem(this);
		}

		public override bool Initialize(Database database, List<NumberingKey> numberingKeys, List<NumberingBlock> numberingBlocks, IList<string> propertyKeys, EntityTreeNodes entityTreeNodes, ChartCreateOption option)
		{
			if (!base.Initialize(database, numberingKeys, numberingBlocks, propertyKeys, entityTreeNodes, option))
			{
				return false;
			}

			// Parts other than routes are grouped by their parts ID, in the order first met.
			List<NumberingItem> routeItems = new List<NumberingItem>();
			List<List<NumberingItem>> partGroups = new List<List<NumberingItem>>();
			foreach (NumberingBlock numberingBlock in numberingBlocks)
			{
				foreach (NumberingItem numberingItem in numberingBlock.GetSortedNumberingItems())
				{
					if (numberingItem is INumberingRoute)
					{
						routeItems.Add(numberingItem);
						continue;
					}
					// Items whose entity is missing or is not a FacilityEntity are left out of the
					// table.
					FacilityEntity entity = database.FindEntity(numberingItem.ItemKey) as FacilityEntity;
					if (entity == null)
					{
						continue;
					}
					// Linear search that compares the PartsID of each group's first item; the cast
					// cannot fail because only FacilityEntity items ever enter a group.
					List<NumberingItem> group = partGroups.Find(g => ((FacilityEntity)database.FindEntity(g[0].ItemKey)).PartsID == entity.PartsID);
					if (group == null)
					{
						group = new List<NumberingItem>();
						partGroups.Add(group);
					}
					group.Add(numberingItem);
				}
			}

			// Part rows are added before route rows. Example: sorted items P1 (parts 5), R1, P2
			// (parts 7), P3 (parts 5), R2 give these rows in order: part 5 with count 2, part 7
			// with count 1, R1 as number 1, R2 as number 2.
			foreach (List<NumberingItem> group in partGroups)
			{
				ChartCreateItem chartCreateItem = this.NewChartCreateItem();
				if (chartCreateItem.Initialize(database, group, propertyKeys, entityTreeNodes))
				{
					this.chartCreateItems.Add(chartCreateItem);
				}
			}

			// Routes are numbered 1, 2, 3 in their sorted order; a route that fails takes no number.
			int partNumber = 0;
			foreach (NumberingItem routeItem in routeItems)
			{
				SpiralDuctUnitChartCreateItem chartCreateItem = (SpiralDuctUnitChartCreateItem)this.NewChartCreateItem();
				if (!chartCreateItem.Initialize(database, new List<NumberingItem> { routeItem }, propertyKeys, entityTreeNodes))
				{
					continue;
				}
				partNumber++;
				chartCreateItem.PartNumber = partNumber;
				this.chartCreateItems.Add(chartCreateItem);
			}
			// True even when no row was made; only a failed base initialisation returns false.
			return true;
		}
	}

	/// <summary>
	/// ダクトユニット図の作成ドキュメントです。
	/// </summary>
	public class SpiralDuctUnitChartCreateDocument : ChartCreateDocument
	{
		public SpiralDuctUnitChartCreateDocument()
		{
		}

		public override ChartCreateBlock NewChartCreateBlock(NumberingKey numberingKey)
		{
			return new SpiralDuctUnitChartCreateBlock(numberingKey);
		}
	}

	/// <summary>
	/// ダクトユニット図の作成ドキュメントを生成します(ユニット番号)。
	/// </summary>
	public class SpiralDuctUnitChartCreateUtility : ChartCreateUtility
	{
		public SpiralDuctUnitChartCreateUtility()
		{
		}

		public override ChartCreateDocument NewChartCreateDocument(Database database, NumberingDictionary numberingDictionary, TemplateDocumentInfo templateDocumentInfo, Dictionary<string, string> documentAttributes, ChartCreateOption option)
		{
			ChartCreateDocument document = new SpiralDuctUnitChartCreateDocument();
			if (!document.Initialize(database, NumberingClassification.Unit, numberingDictionary, templateDocumentInfo, documentAttributes, option))
			{
				// Callers get null here and must check for it.
				return null;
			}
			return document;
		}
	}
}
