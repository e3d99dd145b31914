/*
 * Builds the joint list chart. A block walks its numbering blocks in sorted order and keeps only
 * spiral duct joint items. It makes one row for each joint that initialises, numbering the rows
 * from 1 within the block. When a row is initialised it copies the joint's individual name,
 * individual number, thickness and abbreviation. The document and utility classes only supply the
 * block type and start initialisation under the Fabricate numbering classification.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// ジョイント一覧表の1行(ジョイント1つ)です。
	/// </summary>
	public class SpiralDuctExportListJointChartCreateItem : ChartCreateItem
	{
		private int partNumber;
		private string individualName = "";
		private int individualNumber;
		private double thickness;
		private string jointAbbreviation = "";

		public SpiralDuctExportListJointChartCreateItem(ChartCreateBlock parentChartCreateBlock) : base(parentChartCreateBlock)
		{
		}

		/// <summary>ブロック内の通し番号(1から)</summary>
		public int PartNumber
		{
			get { return this.partNumber; }
			set { this.partNumber = value; }
		}

		/// <summary>単品略号</summary>
		public string IndividualName { get { return this.individualName; } }

		/// <summary>単品番号</summary>
		public int IndividualNumber { get { return this.individualNumber; } }

		/// <summary>板厚</summary>
		public double Thickness { get { return this.thickness; } }

		/// <summary>継手の略号</summary>
		public string JointAbbreviation { get { return this.jointAbbreviation; } }

		/// <summary>
		/// Fills the row from the first numbering item only. Fails when base initialisation fails,
		/// when the list is empty, or when that item is not a spiral duct joint, and in those cases
		/// no field of the row is set.
		/// </summary>
		public override bool Initialize(Database database, List<NumberingItem> numberingItems, IList<string> propertyKeys, EntityTreeNodes entityTreeNodes)
		{
			if (!base.Initialize(database, numberingItems, propertyKeys, entityTreeNodes) || numberingItems.Count == 0)
			{
				return false;
			}
			NumberingSpiralDuctJointBaseItem jointItem = numberingItems[0] as NumberingSpiralDuctJointBaseItem;
			if (jointItem == null)
			{
				return false;
			}
			this.individualName = jointItem.IndividualName;
			this.individualNumber = jointItem.IndividualNumber;
			this.thickness = jointItem.Thickness;
			this.jointAbbreviation = jointItem.Abbreviation;
			return true;
		}
	}

	/// <summary>
	/// ジョイント一覧表の採番ブロックです。ブロックのジョイントを並び順に1行ずつ出力します。
	/// </summary>
	public class SpiralDuctExportListJointChartCreateBlock : ChartCreateBlock
	{
		public SpiralDuctExportListJointChartCreateBlock(NumberingKey numberingKey) : base(numberingKey)
		{
		}

		public override ChartCreateItem NewChartCreateItem()
		{
			return new SpiralDuctExportListJointChartCreateItem(this);
		}

		public override bool Initialize(Database database, List<NumberingKey> numberingKeys, List<NumberingBlock> numberingBlocks, IList<string> propertyKeys, EntityTreeNodes entityTreeNodes, ChartCreateOption option)
		{
			if (!base.Initialize(database, numberingKeys, numberingBlocks, propertyKeys, entityTreeNodes, option))
			{
				return false;
			}
			int partNumber = 0;
			foreach (NumberingBlock numberingBlock in numberingBlocks)
			{
				foreach (NumberingItem numberingItem in numberingBlock.GetSortedNumberingItems())
				{
					// Routes are not listed; a joint that cannot be read takes no number.
					if (!(numberingItem is NumberingSpiralDuctJointBaseItem))
					{
						continue;
					}
					// The cast always holds because NewChartCreateItem here returns only
					// SpiralDuctExportListJointChartCreateItem.
					SpiralDuctExportListJointChartCreateItem chartCreateItem = (SpiralDuctExportListJointChartCreateItem)this.NewChartCreateItem();
					if (!chartCreateItem.Initialize(database, new List<NumberingItem> { numberingItem }, propertyKeys, entityTreeNodes))
					{
						continue;
					}
					// A number is taken only after Initialize succeeds, so numbering has no gaps.
					// Example: joints A, B and C, with B failing, become rows 1 and 2.
					partNumber++;
					chartCreateItem.PartNumber = partNumber;
					this.chartCreateItems.Add(chartCreateItem);
				}
			}
			// False when no joint made a row, for example in a block that holds only routes.
			return this.chartCreateItems.Count != 0;
		}
	}

	/// <summary>
	/// ジョイント一覧表の作成ドキュメントです。
	/// </summary>
	public class SpiralDuctExportListJointChartCreateDocument : ChartCreateDocument
	{
		public override ChartCreateBlock NewChartCreateBlock(NumberingKey numberingKey)
		{
			return new SpiralDuctExportListJointChartCreateBlock(numberingKey);
		}
	}

	/// <summary>
	/// ジョイント一覧表の作成ドキュメントを生成します(製作番号)。
	/// </summary>
	public class SpiralDuctExportListJointChartCreateUtility : ChartCreateUtility
	{
		public override ChartCreateDocument NewChartCreateDocument(Database database, NumberingDictionary numberingDictionary, TemplateDocumentInfo templateDocumentInfo, Dictionary<string, string> documentAttributes, ChartCreateOption option)
		{
			ChartCreateDocument document = new SpiralDuctExportListJointChartCreateDocument();
			document.Initialize(database, NumberingClassification.Fabricate, numberingDictionary, templateDocumentInfo, documentAttributes, option);
			return document;
		}
	}
}
