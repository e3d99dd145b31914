/*
 * Provides shared helpers for commands that build drawings from a chart template: locating the
 * layout named "Template", copying it into new named layouts, making per-block layers and
 * importing chart entities from a file. The nested ChartLoadLayoutInfo scans one layout and groups
 * its "**" marker texts and its viewports by block number into ChartLoadBlockInfo objects. Callers
 * usually copy the template first and then build a ChartLoadLayoutInfo from the new layout ID to
 * find what to fill in.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Math;

namespace ValleLia.Commands.Fabricate
{
	public abstract class ChartLoadCommand : ValleLia.Commands.Common.Reproduce
	{
		public ChartLoadCommand()
		{
		}

		/// <summary>
		/// Returns the ID of the first Layout whose Name is exactly "Template". The match is
		/// case-sensitive, and 0 is returned when no such layout exists.
		/// </summary>
		protected uint GetTemplateLayoutID()
		{
			foreach (ValleLia.Entities.Drawing.Layout entity in this.get_Entities(typeof(ValleLia.Entities.Drawing.Layout)))
			{
				ValleLia.Entities.Drawing.Layout layout = entity;
				string strA = "Template";
				if (layout.Name == strA)
				{
					return layout.ID;
				}
			}
			return 0;
		}

		/// <summary>
		/// Yields null when there is no template, because ID 0 is looked up and the result is cast
		/// with "as".
		/// </summary>
		protected ValleLia.Entities.Drawing.Layout GetTemplateLayout()
		{
			uint templateLayoutID = this.GetTemplateLayoutID();
			return this.FindEntity(templateLayoutID) as ValleLia.Entities.Drawing.Layout;
		}

		/// <summary>
		/// Copies the template layout, renames the copy and inserts it into the layout order,
		/// returning the new layout ID. It returns 0 if the copy or the lookup of the copied layout
		/// fails, so callers should test for 0 before using the ID.
		/// </summary>
		protected uint AddNewLayoutFromTemplate(string newLayoutName, string tabGroupName)
		{
			uint templateLayoutID = this.GetTemplateLayoutID();
			ValleLia.Commands.NewLayoutInfo newLayoutInfo = this.CopyLayout(templateLayoutID);
			if (newLayoutInfo == null)
			{
				return 0;
			}
			ValleLia.Entities.Drawing.Layout layout = this.FindEntity(newLayoutInfo.LayoutID) as ValleLia.Entities.Drawing.Layout;
			if (layout == null)
			{
				return 0;
			}
			layout.Name = newLayoutName;
			// With a tab group, the copy is assigned to that group and 0 is passed as the order
			// reference. Without one, the template ID is passed as the reference instead.
			if (!string.IsNullOrEmpty(tabGroupName))
			{
				layout.TabGroup = tabGroupName;
				this.InsertLayoutOrder(0, newLayoutInfo.LayoutID);
			}
			else
			{
				this.InsertLayoutOrder(templateLayoutID, newLayoutInfo.LayoutID);
			}
			return newLayoutInfo.LayoutID;
		}

		protected uint AddNewLayoutFromTemplate(string newLayoutName)
		{
			return this.AddNewLayoutFromTemplate(newLayoutName, null);
		}

		/// <summary>
		/// Returns the ID of a layer named after the base layer plus the block key, for example
		/// base "Pipe" with NameAndNumber "A-1" gives "Pipe(A-1)". An existing layer with that name
		/// and the same Filename is reused, so repeated calls do not create duplicates. baseLayerID
		/// must resolve to a layer, because its Name is read without a null check.
		/// </summary>
		protected uint CreateBlockLayer(uint baseLayerID, NumberingKey numberingKey)
		{
			ValleLia.Entities.Drawing.Layer layer = this.FindLayerEntity(baseLayerID);
			string name = layer.Name + "(" + numberingKey.NameAndNumber + ")";
			string filename = layer.Filename;
			ValleLia.Entities.Drawing.Layer layer2 = this.FindLayerEntity(name, filename);
			if (layer2 == null)
			{
				// The new layer is created from the base layer entity and only its name is changed
				// afterwards.
				layer2 = this.CreateEntity(layer) as ValleLia.Entities.Drawing.Layer;
				layer2.Name = name;
			}
			return layer2.ID;
		}

		/// <summary>
		/// Loads copy data from fileName as a forced copy and creates its entities with the
		/// replacement tables built by GetCreateEntityReplacedDatas. The entities are placed with
		/// an empty origin point. replacedInfo is passed by ref, so the caller receives the
		/// replacement data filled in here.
		/// </summary>
		protected ValleLia.Databases.DbEntities ImportChartEntities(string fileName, ref ValleLia.Databases.ReplacedInformation replacedInfo)
		{
			CopyData copyData;
			string filename = null;
			string withLinkFilename = null;
			ValleLia.Math.Matrix importMatrix = default(ValleLia.Math.Matrix);
			double importLengthScale = 0;
			string viewportCsvFilename = null;
			copyData = this.LoadCopyData(CommandCommon.PasteSourceType.ForceCopy, fileName, ref filename, ref withLinkFilename, ref importMatrix, ref importLengthScale, ref viewportCsvFilename);
			bool isOverwrite = false;
			ValleLia.Tools.Int16Dictionary layerValuePairs = null;
			ValleLia.Tools.UInt32Dictionary linetypeIDPairs = null;
			ValleLia.Tools.UInt32Dictionary textstyleIDPairs = null;
			ValleLia.Tools.UInt32Dictionary primitivedefIDPairs = null;
			ValleLia.Commands.SelectedPoint copyFromPoint = new ValleLia.Commands.SelectedPoint();
			this.GetCreateEntityReplacedDatas(copyData, false, copyFromPoint, true, true, ref replacedInfo, ref layerValuePairs, ref linetypeIDPairs, ref textstyleIDPairs, ref primitivedefIDPairs, ref isOverwrite);
			ValleLia.Databases.ReplacedInformation replacedData = replacedInfo;
			ValleLia.Databases.DbEntities entity = this.CreateEntities(copyData.Entities, replacedData);
			ValleLia.Math.Point originPoint = ValleLia.Math.Point.Empty;
			this.CreateEntity(copyData, entity, replacedInfo, layerValuePairs, linetypeIDPairs, textstyleIDPairs, primitivedefIDPairs, originPoint, null, copyFromPoint, null, null, false, 0, null, null, true, false);
			// Imported facility entities have their fabrication data, viewport IDs, FlowDisp and
			// Single flags reset, so none of these values carry over from the source file.
			foreach (ValleLia.Databases.DbEntity dbEntity in entity)
			{
				ValleLia.Entities.Facility.FacilityEntity facilityEntity = dbEntity as ValleLia.Entities.Facility.FacilityEntity;
				if (facilityEntity != null)
				{
					facilityEntity.ClearFabricate();
					facilityEntity.FlowDisp = false;
					facilityEntity.Single = false;
					facilityEntity.ViewportIDClear();
				}
			}
			return entity;
		}

		/// <summary>
		/// Scans one layout and splits its marker texts into block-level and layout-level groups,
		/// and groups its viewports by block number. BlockInfos[i] describes block number i + 1.
		/// </summary>
		protected class ChartLoadLayoutInfo
		{
			private uint layoutID;

			private List<ValleLia.Commands.Fabricate.ChartLoadCommand.ChartLoadBlockInfo> blockInfos;

			private Dictionary<string, ValleLia.Tools.UInt32Collection> layoutTexts;

			public ChartLoadLayoutInfo(ValleLia.Databases.Database database, uint layoutID)
			{
				this.layoutID = layoutID;
				this.blockInfos = new List<ValleLia.Commands.Fabricate.ChartLoadCommand.ChartLoadBlockInfo>();
				this.layoutTexts = new Dictionary<string, ValleLia.Tools.UInt32Collection>();
				Dictionary<int, Dictionary<string, ValleLia.Tools.UInt32Collection>> dictionary = new Dictionary<int, Dictionary<string, ValleLia.Tools.UInt32Collection>>();
				Dictionary<int, ValleLia.Tools.UInt32Collection> dictionary2 = new Dictionary<int, ValleLia.Tools.UInt32Collection>();
				foreach (ValleLia.Databases.DbEntity dbEntity in database.FindEntities(new ValleLia.Entities.FindEntitiesByLayoutID(layoutID)))
				{
					if (typeof(ValleLia.Entities.General.Text).IsInstanceOfType(dbEntity))
					{
						ValleLia.Entities.General.Text text = (ValleLia.Entities.General.Text)dbEntity;
						if (!string.IsNullOrEmpty(text.String))
						{
							string @string = text.String;
							if (@string.StartsWith("**"))
							{
								// A text that starts with "**" but not "***", and is not one of
								// the two fixed strings, is a block text. The other "**" texts go
								// to layoutTexts keyed by their full string.
								if (!@string.StartsWith("***") && !(@string == "**図面名") && !(@string == "**日付"))
								{
									string key = null;
									int blockNo = 0;
									// When DivideStringNumber cannot split off a number, the whole
									// string becomes the key and the text is put in block 1.
									if (!ValleLia.Math.StringConvert.DivideStringNumber(@string, ref key, ref blockNo))
									{
										key = @string;
										blockNo = 1;
									}
									Dictionary<string, ValleLia.Tools.UInt32Collection> dictionary3 = null;
									if (!dictionary.TryGetValue(blockNo, out dictionary3))
									{
										dictionary3 = new Dictionary<string, ValleLia.Tools.UInt32Collection>();
										dictionary[blockNo] = dictionary3;
									}
									string key2 = key;
									ValleLia.Tools.UInt32Collection uint32Collection = null;
									if (!dictionary3.TryGetValue(key2, out uint32Collection))
									{
										uint32Collection = new ValleLia.Tools.UInt32Collection();
										dictionary3[key2] = uint32Collection;
									}
									// Texts sharing the same block number and key accumulate in
									// one collection, so a key can map to several text IDs.
									uint32Collection.Add(text.ID);
								}
								else
								{
									ValleLia.Tools.UInt32Collection uint32Collection3 = null;
									if (!this.layoutTexts.TryGetValue(@string, out uint32Collection3))
									{
										uint32Collection3 = new ValleLia.Tools.UInt32Collection();
										this.layoutTexts[@string] = uint32Collection3;
									}
									uint32Collection3.Add(text.ID);
								}
							}
						}
					}
				}
				// All viewports in the database are read, and only those on this layout are kept.
				// They are grouped by the number split from the viewport name, with block 1 used
				// when no number can be split off.
				foreach (ValleLia.Databases.DbEntity dbEntity2 in database.get_Entities(typeof(ValleLia.Entities.Drawing.Viewport)))
				{
					ValleLia.Entities.Drawing.Viewport viewport = dbEntity2 as ValleLia.Entities.Drawing.Viewport;
					if (viewport != null)
					{
						if (viewport.LayoutID == layoutID)
						{
							string key4 = null;
							int viewportBlockNo = 0;
							if (!ValleLia.Math.StringConvert.DivideStringNumber(viewport.Name, ref key4, ref viewportBlockNo))
							{
								key4 = viewport.Name;
								viewportBlockNo = 1;
							}
							ValleLia.Tools.UInt32Collection uint32Collection4 = null;
							if (!dictionary2.TryGetValue(viewportBlockNo, out uint32Collection4))
							{
								uint32Collection4 = new ValleLia.Tools.UInt32Collection();
								dictionary2[viewportBlockNo] = uint32Collection4;
							}
							uint32Collection4.Add(viewport.ID);
						}
					}
				}
				// Blocks are collected from 1 upward and the loop stops at the first number that
				// has neither texts nor viewports. For example, with blocks 1, 2 and 4 present,
				// only two entries are added and block 4 is not collected; block numbers 0 or
				// below are never collected either.
				int block = 1;
				while (dictionary.ContainsKey(block) || dictionary2.ContainsKey(block))
				{
					// A block that has viewports but no texts, or texts but no viewports, gets an
					// empty dictionary or collection, so neither property is null.
					Dictionary<string, ValleLia.Tools.UInt32Collection> dictionary4 = null;
					if (!dictionary.TryGetValue(block, out dictionary4))
					{
						dictionary4 = new Dictionary<string, ValleLia.Tools.UInt32Collection>();
					}
					ValleLia.Tools.UInt32Collection uint32Collection5 = null;
					if (!dictionary2.TryGetValue(block, out uint32Collection5))
					{
						uint32Collection5 = new ValleLia.Tools.UInt32Collection();
					}
					ValleLia.Commands.Fabricate.ChartLoadCommand.ChartLoadBlockInfo chartLoadBlockInfo = new ValleLia.Commands.Fabricate.ChartLoadCommand.ChartLoadBlockInfo(dictionary4, uint32Collection5);
					this.blockInfos.Add(chartLoadBlockInfo);
					block++;
				}
			}

			public uint LayoutID
			{
				get
				{
					return this.layoutID;
				}
			}

			public List<ValleLia.Commands.Fabricate.ChartLoadCommand.ChartLoadBlockInfo> BlockInfos
			{
				get
				{
					return this.blockInfos;
				}
			}

			public Dictionary<string, ValleLia.Tools.UInt32Collection> LayoutTexts
			{
				get
				{
					return this.layoutTexts;
				}
			}
		}

		/// <summary>
		/// Holds one block's marker texts keyed by marker name and the IDs of its viewports. The
		/// collections are the ones passed in, not copies.
		/// </summary>
		protected class ChartLoadBlockInfo
		{
			private Dictionary<string, ValleLia.Tools.UInt32Collection> blockTexts;

			private ValleLia.Tools.UInt32Collection blockViewports;

			public ChartLoadBlockInfo(Dictionary<string, ValleLia.Tools.UInt32Collection> blockTexts, ValleLia.Tools.UInt32Collection blockViewports)
			{
				this.blockTexts = blockTexts;
				this.blockViewports = blockViewports;
			}

			public Dictionary<string, ValleLia.Tools.UInt32Collection> BlockTexts
			{
				get
				{
					return this.blockTexts;
				}
			}

			public ValleLia.Tools.UInt32Collection BlockViewports
			{
				get
				{
					return this.blockViewports;
				}
			}
		}
	}
}
