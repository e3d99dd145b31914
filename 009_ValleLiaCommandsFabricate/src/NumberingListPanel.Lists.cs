/*
 * Builds the data behind each numbering list. Every list first reads a NumberingDictionary for one
 * kind and one classification from the database. Unit and fabrication lists then pass that
 * dictionary through a kind-specific chart utility to get a ChartCreateDocument, and cast each
 * block to that utility's block type. The debug and individual lists read blocks straight from the
 * dictionary instead. Each list fills only its own groupList, so lists share no state and can be
 * built in any order.
 */
namespace ValleLia.Commands.Fabricate
{
	using System;
	using System.Collections.Generic;
	using ValleLia.Databases;

	/// <summary>
	/// The constructors of the numbering lists the panel shows: each list reads the drawing's numbering
	/// of its kind and classification and makes one group per unit key (unit lists, debug list) or per
	/// numbering name (fabrication and individual lists), in the keys' sorted order.
	/// </summary>
	public partial class NumberingListPanel
	{
		/// <summary>
		/// Groups the keys of a chart document by their name, keeping the blocks of each name in key order.
		/// </summary>
		private static List<KeyValuePair<string, List<Tuple<NumberingKey, TBlock>>>> GroupByName<TBlock>(IList<NumberingKey> sortedKeys, Func<NumberingKey, TBlock> getBlock)
		{
			// Groups are kept as a list of pairs rather than a dictionary, so the groups appear in
			// the order each name first shows up in the sorted keys. For keys A-1, B-1, A-2 this
			// gives A:[A-1, A-2] then B:[B-1].
			var groups = new List<KeyValuePair<string, List<Tuple<NumberingKey, TBlock>>>>();
			foreach (NumberingKey key in sortedKeys)
			{
				// This is a linear search per key, so the time grows with keys times distinct
				// names. The == on strings is ordinal and case-sensitive, so names differing only
				// in case make separate groups.
				int index = groups.FindIndex(g => g.Key == key.Name);
				if (index < 0)
				{
					groups.Add(new KeyValuePair<string, List<Tuple<NumberingKey, TBlock>>>(key.Name, new List<Tuple<NumberingKey, TBlock>>()));
					// The group just added is always the last entry, so its index is Count - 1.
					index = groups.Count - 1;
				}
				// getBlock runs exactly once per key, in sorted order. A cast inside the caller's
				// lambda that does not match the document's block type throws here as
				// InvalidCastException.
				groups[index].Value.Add(Tuple.Create(key, getBlock(key)));
			}
			return groups;
		}

		/// <summary>
		/// This helper is shared by the pipe and spiral duct chart lists. The two nulls and the
		/// option are passed to the utility unchanged, and the unit lists pass a null option.
		/// </summary>
		private static ChartCreateDocument NewChartCreateDocument(ChartCreateUtility utility, Database database, NumberingKind kind, NumberingClassification classification, ChartCreateOption option)
		{
			NumberingDictionary numberingDictionary = NumberingUtility.CreateNumberingDictionary(database, kind, classification);
			return utility.NewChartCreateDocument(database, numberingDictionary, null, null, option);
		}

		public partial class DebugNumberingListRow
		{
			public DebugNumberingListRow(int subNumber, NumberingItem numberingItem)
			{
				this.subNumber = subNumber;
				this.numberingItem = numberingItem;
			}
		}

		public partial class DebugNumberingListGroup
		{
			public DebugNumberingListGroup(NumberingKey numberingKey, NumberingBlock numberingBlock)
			{
				this.numberingKey = numberingKey;
				this.numberingBlock = numberingBlock;
			}
		}

		public partial class DebugNumberingList
		{
			/// <summary>
			/// Unlike the other lists, this builds one group per block rather than per key. A key
			/// holding three blocks yields three groups that share that key.
			/// </summary>
			public DebugNumberingList(Database database, NumberingKind numberingKind, NumberingClassification numberingClassification)
			{
				this.numberingKind = numberingKind;
				this.numberingClassification = numberingClassification;
				// The list is created before reading, so a classification with no numbering leaves
				// an empty list rather than null.
				this.groupList = new List<DebugNumberingListGroup>();
				NumberingDictionary numberingDictionary = NumberingUtility.CreateNumberingDictionary(database, numberingKind, numberingClassification);
				foreach (NumberingKey key in numberingDictionary.SortedKeys)
				{
					// Blocks of one key are added in the order get_BlockList returns them, right
					// after the key's earlier blocks.
					foreach (NumberingBlock block in numberingDictionary.get_BlockList(key))
					{
						this.groupList.Add(new DebugNumberingListGroup(key, block));
					}
				}
			}
		}

		public partial class NumberingListPipeUnitRow
		{
			/// <summary>
			/// A unit row holds no key of its own, because its group stands for exactly one key.
			/// </summary>
			public NumberingListPipeUnitRow(PipeUnitChartCreateItem chartCreateItem)
			{
				this.chartCreateItem = chartCreateItem;
			}
		}

		public partial class NumberingListPipeUnitGroup
		{
			public NumberingListPipeUnitGroup(NumberingKey numberingKey, PipeUnitChartCreateBlock chartCreateBlock)
			{
				this.numberingKey = numberingKey;
				this.chartCreateBlock = chartCreateBlock;
			}
		}

		public partial class NumberingListPipeUnit
		{
			public NumberingListPipeUnit(Database database)
			{
				// groupList is assigned before the null check, so the early return still leaves an
				// empty, usable list.
				this.groupList = new List<NumberingListPipeUnitGroup>();
				ChartCreateDocument document = NewChartCreateDocument(new PipeUnitChartCreateUtility(), database, NumberingKind.Pipe, NumberingClassification.Unit, null);
				if (document == null)
				{
					return;
				}
				foreach (NumberingKey key in document.SortedKeys)
				{
					// The document comes from PipeUnitChartCreateUtility, so every block is
					// expected to be a PipeUnitChartCreateBlock; any other type throws here.
					this.groupList.Add(new NumberingListPipeUnitGroup(key, (PipeUnitChartCreateBlock)document[key]));
				}
			}
		}

		public partial class NumberingListPipeFabricateRow
		{
			/// <summary>
			/// Fabrication rows carry their own key because one group gathers the blocks of several
			/// keys under one name.
			/// </summary>
			public NumberingListPipeFabricateRow(NumberingKey numberingKey, PipeFabricateChartCreateItem chartCreateItem)
			{
				this.numberingKey = numberingKey;
				this.chartCreateItem = chartCreateItem;
			}
		}

		public partial class NumberingListPipeFabricateGroup
		{
			public NumberingListPipeFabricateGroup(string numberingName, List<Tuple<NumberingKey, PipeFabricateChartCreateBlock>> chartCreateBlocks)
			{
				this.numberingName = numberingName;
				this.chartCreateBlocks = chartCreateBlocks;
			}
		}

		public partial class NumberingListPipeFabricate
		{
			public NumberingListPipeFabricate(Database database)
			{
				this.groupList = new List<NumberingListPipeFabricateGroup>();
				// Unlike the unit lists, this passes a fabrication option and reads SortedKeys
				// without checking the document for null.
				ChartCreateDocument document = NewChartCreateDocument(new PipeFabricateChartCreateUtility(), database, NumberingKind.Pipe, NumberingClassification.Fabricate, new PipeFabricateChartCreateOption());
				// Each resulting group pairs a numbering name with its (key, block) tuples in key
				// order.
				foreach (var group in GroupByName(document.SortedKeys, key => (PipeFabricateChartCreateBlock)document[key]))
				{
					this.groupList.Add(new NumberingListPipeFabricateGroup(group.Key, group.Value));
				}
			}
		}

		public partial class NumberingListPipeIndividualRow
		{
			public NumberingListPipeIndividualRow(NumberingKey numberingKey, NumberingItem numberingItem)
			{
				this.numberingKey = numberingKey;
				this.numberingItem = numberingItem;
			}
		}

		public partial class NumberingListPipeIndividualGroup
		{
			public NumberingListPipeIndividualGroup(string numberingName, List<Tuple<NumberingKey, NumberingBlock>> numberingBlocks)
			{
				this.numberingName = numberingName;
				this.numberingBlocks = numberingBlocks;
			}
		}

		public partial class NumberingListPipeIndividual
		{
			public NumberingListPipeIndividual(Database database)
			{
				this.groupList = new List<NumberingListPipeIndividualGroup>();
				// Individual lists skip the chart utilities. The blocks are the dictionary's own
				// NumberingBlock values, fetched through its indexer.
				NumberingDictionary numberingDictionary = NumberingUtility.CreateNumberingDictionary(database, NumberingKind.Pipe, NumberingClassification.Individual);
				foreach (var group in GroupByName(numberingDictionary.SortedKeys, key => numberingDictionary[key]))
				{
					this.groupList.Add(new NumberingListPipeIndividualGroup(group.Key, group.Value));
				}
			}
		}

		public partial class NumberingListRectDuctIndividualRow
		{
			public NumberingListRectDuctIndividualRow(NumberingKey numberingKey, NumberingItem numberingItem)
			{
				this.numberingKey = numberingKey;
				this.numberingItem = numberingItem;
			}
		}

		public partial class NumberingListRectDuctFabricateRow
		{
			public NumberingListRectDuctFabricateRow(NumberingKey numberingKey, RectDuctPartChartCreateItem chartCreateItem)
			{
				this.numberingKey = numberingKey;
				this.chartCreateItem = chartCreateItem;
			}
		}

		public partial class NumberingListRectDuctFabricateGroup
		{
			public NumberingListRectDuctFabricateGroup(string numberingName, List<Tuple<NumberingKey, RectDuctPartChartCreateBlock>> chartCreateBlocks)
			{
				this.numberingName = numberingName;
				this.chartCreateBlocks = chartCreateBlocks;
			}
		}

		public partial class NumberingListRectDuctFabricate
		{
			public NumberingListRectDuctFabricate(Database database, NumberingClassification numberingClassification)
			{
				this.groupList = new List<NumberingListRectDuctFabricateGroup>();
				// The rectangular duct list follows the classification the panel shows.
				ChartCreateDocument document = new RectDuctPartChartCreateDocument();
				// The document is built directly rather than through a utility, so Initialize must
				// run before SortedKeys or the indexer are read. The same classification goes both
				// to Initialize and to the dictionary, keeping the two consistent.
				document.Initialize(database, numberingClassification, NumberingUtility.CreateNumberingDictionary(database, NumberingKind.RectDuct, numberingClassification), null, null, null);
				// Blocks are cast to RectDuctPartChartCreateBlock, which matches the document type
				// created above.
				foreach (var group in GroupByName(document.SortedKeys, key => (RectDuctPartChartCreateBlock)document[key]))
				{
					this.groupList.Add(new NumberingListRectDuctFabricateGroup(group.Key, group.Value));
				}
			}
		}

		public partial class NumberingListSpiralDuctUnitRow
		{
			public NumberingListSpiralDuctUnitRow(SpiralDuctUnitChartCreateItem chartCreateItem)
			{
				this.chartCreateItem = chartCreateItem;
			}
		}

		public partial class NumberingListSpiralDuctUnitGroup
		{
			public NumberingListSpiralDuctUnitGroup(NumberingKey numberingKey, SpiralDuctUnitChartCreateBlock chartCreateBlock)
			{
				this.numberingKey = numberingKey;
				this.chartCreateBlock = chartCreateBlock;
			}
		}

		public partial class NumberingListSpiralDuctUnit
		{
			public NumberingListSpiralDuctUnit(Database database)
			{
				this.groupList = new List<NumberingListSpiralDuctUnitGroup>();
				// This mirrors the pipe unit list with the spiral duct kind and utility. A null
				// document gives an empty list.
				ChartCreateDocument document = NewChartCreateDocument(new SpiralDuctUnitChartCreateUtility(), database, NumberingKind.SpiralDuct, NumberingClassification.Unit, null);
				if (document == null)
				{
					return;
				}
				foreach (NumberingKey key in document.SortedKeys)
				{
					// A block of any type other than SpiralDuctUnitChartCreateBlock throws at this
					// cast.
					this.groupList.Add(new NumberingListSpiralDuctUnitGroup(key, (SpiralDuctUnitChartCreateBlock)document[key]));
				}
			}
		}

		public partial class NumberingListSpiralDuctFabricateRow
		{
			public NumberingListSpiralDuctFabricateRow(NumberingKey numberingKey, SpiralDuctFabricateChartCreateItem chartCreateItem)
			{
				this.numberingKey = numberingKey;
				this.chartCreateItem = chartCreateItem;
			}
		}

		public partial class NumberingListSpiralDuctFabricateGroup
		{
			public NumberingListSpiralDuctFabricateGroup(string numberingName, List<Tuple<NumberingKey, SpiralDuctFabricateChartCreateBlock>> chartCreateBlocks)
			{
				this.numberingName = numberingName;
				this.chartCreateBlocks = chartCreateBlocks;
			}
		}

		public partial class NumberingListSpiralDuctFabricate
		{
			public NumberingListSpiralDuctFabricate(Database database)
			{
				this.groupList = new List<NumberingListSpiralDuctFabricateGroup>();
				// The spiral duct fabrication option is passed just as the pipe fabrication list
				// passes its own option.
				ChartCreateDocument document = NewChartCreateDocument(new SpiralDuctFabricateChartCreateUtility(), database, NumberingKind.SpiralDuct, NumberingClassification.Fabricate, new SpiralDuctFabricateChartCreateOption());
				foreach (var group in GroupByName(document.SortedKeys, key => (SpiralDuctFabricateChartCreateBlock)document[key]))
				{
					this.groupList.Add(new NumberingListSpiralDuctFabricateGroup(group.Key, group.Value));
				}
			}
		}

		public partial class NumberingListSpiralDuctIndividualRow
		{
			public NumberingListSpiralDuctIndividualRow(NumberingKey numberingKey, NumberingItem numberingItem)
			{
				this.numberingKey = numberingKey;
				this.numberingItem = numberingItem;
			}
		}

		public partial class NumberingListSpiralDuctIndividualGroup
		{
			public NumberingListSpiralDuctIndividualGroup(string numberingName, List<Tuple<NumberingKey, NumberingBlock>> numberingBlocks)
			{
				this.numberingName = numberingName;
				this.numberingBlocks = numberingBlocks;
			}
		}

		public partial class NumberingListSpiralDuctIndividual
		{
			public NumberingListSpiralDuctIndividual(Database database)
			{
				this.groupList = new List<NumberingListSpiralDuctIndividualGroup>();
				NumberingDictionary numberingDictionary = NumberingUtility.CreateNumberingDictionary(database, NumberingKind.SpiralDuct, NumberingClassification.Individual);
				// As with the pipe individual list, keys sharing a name end up in one group, with
				// the raw dictionary blocks kept in key order.
				foreach (var group in GroupByName(numberingDictionary.SortedKeys, key => numberingDictionary[key]))
				{
					this.groupList.Add(new NumberingListSpiralDuctIndividualGroup(group.Key, group.Value));
				}
			}
		}
	}
}
