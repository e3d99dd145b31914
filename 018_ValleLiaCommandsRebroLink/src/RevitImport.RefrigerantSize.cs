/*
 * Works out refrigerant pipe sizes for imported Revit elements and builds the CEQItem records that
 * stand for Revit routes and parts. Sizes come from the first matching rule in the refrigerant
 * size mapping, checked against element and route type parameters. If no rule matches, they are
 * picked from the size list and outer diameters in the triple refrigerant pipe parts folder, using
 * the connector's pipe size. CreateCEQItem sends each element to a type-specific SetCEQItem_*
 * method by concrete type or category, then fills system data and a CEQ number. It registers the
 * finished item in the contentsItem lookup tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Commands;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;

using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using RebroLinkForRevit.Geometries;

namespace ValleLia.Commands.RebroLink
{
	public partial class RevitImport : ValleLia.Commands.FacilityCommand
	{
		/// <summary>
		/// 冷媒配管サイズを取得
		/// </summary>
		/// <param name="pipeSize"></param>
		/// <param name="contentsItem"></param>
		/// <param name="revitElement"></param>
		/// <param name="isRefrigerant3"></param>
		/// <param name="size"></param>
		private void GetRefrigerantSize(double pipeSize, RevitImport.ContentsItem contentsItem, RebroLinkForRevit.Documents.RevitElement revitElement, ref bool isRefrigerant3, ref Size size)
		{
			// 「冷媒配管」設定の「系統の冷媒タイプ」「配管分岐数」「ガス管サイズ」「液管サイズ」を参照
			// RevitElementのパラメータに「冷媒配管」があること
			if (!this.GetRefrigerantSettingSize(contentsItem, revitElement, ref isRefrigerant3, ref size))
			{
				// 配管サイズを取得
				ValleLia.Databases.PartsFolder refrigerant3Folder = this.CachePartsSheets.GetPartsFolder(ValleLia.Tools.PartsID.GetRefrigerant3PipeFolderPartsID());
				// Without the parts folder there is no size list or outer diameter table, so the
				// size is left as the caller passed it.
				if (refrigerant3Folder == null)
				{
					return;
				}
				// The same triple-pipe size list is used for pair pipes as well; only how many of
				// its entries are read differs.
				List<double> refrigerant3SizeList = ValleLia.Entities.Facility.PartsSubSet.GetRefrigerantPipe3SizeList(refrigerant3Folder.GetPropertyValue("サイズリスト", ""));
				// info starts at the last index, so when the loop below finds nothing it falls
				// back to the largest listed size.
				int info = refrigerant3SizeList.Count - 1;
				int index = 0;
				if (0 < refrigerant3SizeList.Count)
				{
					// The search compares each listed size's outer diameter against half the
					// connector size, not the full size.
					double halfPipeSize = pipeSize * 0.5;
					// Scans upward for the first size whose outer diameter reaches halfPipeSize.
					// For example, with connector size 40 the threshold is 20, and the first entry
					// with diameter 20 or more is chosen. If none reaches it, index becomes the
					// last entry.
					while (ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", refrigerant3SizeList[index]), "]"), "")) < halfPipeSize)
					{
						index = index + 1;
						if (index < refrigerant3SizeList.Count)
						{
							continue;
						}
						index = info;
						break;
					}
					// info now holds the chosen starting gas size index.
					info = index;
				}
				// The second gas line and the liquid line start one and two steps below the gas
				// size, clamped at index 0. Starting at info 3 gives gas2Index 2 and liquidIndex
				// 1; starting at info 0 leaves all three at 0.
				int gas2Index = info;
				if (info >= 1)
				{
					gas2Index = info - 1;
				}
				int liquidIndex = gas2Index;
				if (gas2Index >= 1)
				{
					liquidIndex = gas2Index - 1;
				}
				// A fresh Size replaces whatever the caller passed, so no earlier values carry
				// over into this result.
				Size meptypeSize = new Size();
				size = meptypeSize;
				if (isRefrigerant3)
				{
					meptypeSize.Category = "冷媒トリプル管系";
					// Steps the three sizes down together until RefrigerantPipe3W no longer
					// exceeds the connector size, or until info drops below 0. Each pass keeps the
					// values it assigned, so the last pass's sizes remain when the loop ends.
					do
					{
						size.GasInside = refrigerant3SizeList[info];
						size.Gas2Inside = refrigerant3SizeList[gas2Index];
						size.LiquidInside = refrigerant3SizeList[liquidIndex];
						size.GasOutside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", refrigerant3SizeList[info]), "]"), ""));
						size.Gas2Outside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", refrigerant3SizeList[gas2Index]), "]"), ""));
						size.LiquidOutside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", refrigerant3SizeList[liquidIndex]), "]"), ""));
						// Only info can go below 0, and that stops the loop. The other two indexes
						// stop at 0, so they never index out of range here.
						info = info - 1;
						if (gas2Index >= 1)
						{
							gas2Index = gas2Index - 1;
						}
						if (liquidIndex >= 1)
						{
							liquidIndex = liquidIndex - 1;
						}
					}
					while (size.RefrigerantPipe3W > pipeSize && info >= 0);
				}
				else
				{
					// The pair case uses two lines: gas at info and liquid at gas2Index. It steps
					// down the same way until RefrigerantPipe2W fits within the connector size.
					meptypeSize.Category = "冷媒ペア管系";
					do
					{
						size.GasInside = refrigerant3SizeList[info];
						size.LiquidInside = refrigerant3SizeList[gas2Index];
						size.GasOutside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", refrigerant3SizeList[info]), "]"), ""));
						size.LiquidOutside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", refrigerant3SizeList[gas2Index]), "]"), ""));
						info = info - 1;
						if (gas2Index >= 1)
						{
							gas2Index = gas2Index - 1;
						}
					}
					while (size.RefrigerantPipe2W > pipeSize && info >= 0);
				}
			}
		}

		/// <summary>
		/// 配管接続点から配管サイズを取得
		/// </summary>
		/// <param name="contentsItem"></param>
		/// <param name="revitConnector"></param>
		/// <param name="revitElement"></param>
		/// <param name="size"></param>
		/// <param name="isRefrigerantPipe3"></param>
		/// <returns></returns>
		private bool GetRefrigerantSize(RevitImport.ContentsItem contentsItem, RebroLinkForRevit.Documents.RevitConnector revitConnector, RebroLinkForRevit.Documents.RevitElement revitElement, ref Size size, ref bool isRefrigerantPipe3)
		{
			// Finds the refrigerant kind from the mapping of the connector's MEP system, then
			// sizes it with the overload above. It returns true once the subset is a pair or
			// triple refrigerant pipe, even when no size could be read.
			RevitMEPPipingSystemMapping systemMappingInfo = null;
			int mEPSystemID = revitConnector.MEPSystemID;
			RevitMEPSystemMapping revitMEPSystemMapping = null;
			if (this.mepMappings.TryGetSystemMappingInfo(contentsItem.Contents, mEPSystemID, ref revitMEPSystemMapping))
			{
				// A system mapping that is not a piping mapping leaves this null, and the method
				// returns false.
				systemMappingInfo = revitMEPSystemMapping as RevitMEPPipingSystemMapping;
			}
			if (systemMappingInfo != null)
			{
				uint pipePartsSubSetID = systemMappingInfo.PipePartsSubSetID;
				// A subset ID of 0 means the mapping names none, so the subset of the mapped
				// Purpose is used if that entity exists.
				if (pipePartsSubSetID == 0)
				{
					ValleLia.Entities.Facility.Purpose purpose = base.FindEntity(systemMappingInfo.PurposeID) as ValleLia.Entities.Facility.Purpose;
					if (purpose != null)
					{
						pipePartsSubSetID = purpose.SubSetID;
					}
				}
				ValleLia.Entities.Facility.PartsSubSet entity = base.FindEntity(pipePartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;
				if (entity != null && (entity.IsRefrigerantPipe2() || entity.IsRefrigerantPipe3()))
				{
					// The triple flag is set before the call, so the fallback size search in the
					// other overload knows whether to fill two lines or three.
					isRefrigerantPipe3 = entity.IsRefrigerantPipe3();
					// Size1 of the connector is the pipeSize the fallback search compares the
					// outer diameters against.
					this.GetRefrigerantSize(revitConnector.Size.Size1, contentsItem, revitElement, ref isRefrigerantPipe3, ref size);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 設定と「冷媒配管」のaddInパラメータから配管サイズを取得
		/// </summary>
		/// <param name="contentsItem"></param>
		/// <param name="revitElement"></param>
		/// <param name="isRefrigerant3"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		private bool GetRefrigerantSettingSize(RevitImport.ContentsItem contentsItem, RebroLinkForRevit.Documents.RevitElement revitElement, ref bool isRefrigerant3, ref Size size)
		{
			// Only route and parts instances can carry the parameters that the refrigerant size
			// rules match on.
			if (revitElement.ElementType != ElementTypes.MEPRouteInstance && revitElement.ElementType != ElementTypes.MEPPartsInstance)
			{
				return false;
			}
			// With no rules configured, the caller goes straight to the size-list search.
			if (this.mepMappings.RevitRefrigerantSizeMapping.Count == 0)
			{
				return false;
			}

			ValleLia.Databases.PartsFolder refrigerant3Folder = this.CachePartsSheets.GetPartsFolder(ValleLia.Tools.PartsID.GetRefrigerant3PipeFolderPartsID());
			if (refrigerant3Folder == null)
			{
				return false;
			}
			// Rules are tried in mapping order, and the first rule with a match decides the
			// result. For each rule, the element's own parameters are checked before the
			// parameters of its route type.
			foreach (Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue> tuple in this.mepMappings.RevitRefrigerantSizeMapping)
			{
				foreach (RevitParameter parameter in revitElement.Parameters)
				{
					// A parameter matches only when both its name and its value equal the rule's
					// key exactly.
					if (!(tuple.Item1.ParamName == parameter.Name) || !(tuple.Item1.ParamValue == parameter.Value))
					{
						continue;
					}
					// The rule value is either a triple or a pair size. The outer diameters come
					// from the folder's per-size 外径 properties, keyed by the inner size.
					RefrigerantTripleSizeValue tripleSize = tuple.Item2 as RefrigerantTripleSizeValue;
					// size is replaced as soon as a parameter matches. If the rule value is
					// neither a triple nor a pair, the scan goes on with this fresh empty Size.
					size = new Size();
					if (tripleSize != null)
					{
						isRefrigerant3 = true;
						size.GasInside = tripleSize.GasSize;
						size.Gas2Inside = tripleSize.GasSize2;
						size.LiquidInside = tripleSize.LiquidSize;
						size.GasOutside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", tripleSize.GasSize), "]"), ""));
						size.Gas2Outside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", tripleSize.GasSize2), "]"), ""));
						size.LiquidOutside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", tripleSize.LiquidSize), "]"), ""));
						return true;
					}
					RefrigerantPairSizeValue refrigerantPairSizeValue = tuple.Item2 as RefrigerantPairSizeValue;
					// A matching rule of another value kind does not end the search; the remaining
					// parameters and rules are still checked.
					if (refrigerantPairSizeValue == null)
					{
						continue;
					}
					isRefrigerant3 = false;
					size.GasInside = refrigerantPairSizeValue.GasSize;
					size.LiquidInside = refrigerantPairSizeValue.LiquidSize;
					size.GasOutside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", refrigerantPairSizeValue.GasSize), "]"), ""));
					size.LiquidOutside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", refrigerantPairSizeValue.LiquidSize), "]"), ""));
					return true;
				}
				// Type parameters are checked only for route instances. Parts instances are
				// matched on their own parameters alone.
				RebroLinkForRevit.Elements.RevitMEPRouteInstance revitMEPRouteInstance = revitElement as RebroLinkForRevit.Elements.RevitMEPRouteInstance;
				if (revitMEPRouteInstance == null)
				{
					continue;
				}
				RevitMEPRouteType revitMEPRouteType = null;
				int mEPTypeID = revitMEPRouteInstance.MEPTypeID;
				// If the route type ID is missing from the contents, the type-level check for this
				// rule is skipped.
				if (contentsItem.Contents.MEPRouteTypes.TryGetValue(mEPTypeID, out revitMEPRouteType))
				{
					foreach (RebroLinkForRevit.Documents.RevitParameter revitParameter in revitMEPRouteType.Parameters)
					{
						if (!(tuple.Item1.ParamName == revitParameter.Name) || !(tuple.Item1.ParamValue == revitParameter.Value))
						{
							continue;
						}
						RefrigerantTripleSizeValue refrigerantTripleSizeValue = tuple.Item2 as RefrigerantTripleSizeValue;
						size = new Size();
						if (refrigerantTripleSizeValue != null)
						{
							isRefrigerant3 = true;
							size.GasInside = refrigerantTripleSizeValue.GasSize;
							size.Gas2Inside = refrigerantTripleSizeValue.GasSize2;
							size.LiquidInside = refrigerantTripleSizeValue.LiquidSize;
							size.GasOutside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", refrigerantTripleSizeValue.GasSize), "]"), ""));
							size.Gas2Outside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", refrigerantTripleSizeValue.GasSize2), "]"), ""));
							size.LiquidOutside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", refrigerantTripleSizeValue.LiquidSize), "]"), ""));
							return true;
						}
						RefrigerantPairSizeValue pairSize = tuple.Item2 as RefrigerantPairSizeValue;
						if (pairSize == null)
						{
							continue;
						}
						isRefrigerant3 = false;
						size.GasInside = pairSize.GasSize;
						size.LiquidInside = pairSize.LiquidSize;
						size.GasOutside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", pairSize.GasSize), "]"), ""));
						size.LiquidOutside = ValleLia.Math.StringConvert.ToDouble(refrigerant3Folder.GetPropertyValue(String.Concat(String.Concat("外径[", pairSize.LiquidSize), "]"), ""));
						return true;
					}
				}
			}
			// No rule matched any parameter, so the caller falls back to the size-list search.
			return false;
		}

		/// <summary>
		/// CEQItemを作成します。
		/// </summary>
		/// <param name="contentsItem"></param>
		/// <param name="revitElement"></param>
		/// <param name="ceqNo"></param>
		/// <returns></returns>
		public ValleLia.Entities.FacilityItems.CEQItem CreateCEQItem(RevitImport.ContentsItem contentsItem, RebroLinkForRevit.Documents.RevitElement revitElement, int ceqNo)
		{
			// Elements that are neither route nor parts instances get no CEQItem, and the method
			// returns null.
			if (!typeof(RebroLinkForRevit.Elements.RevitMEPRouteInstance).IsInstanceOfType(revitElement) && !typeof(RebroLinkForRevit.Elements.RevitMEPPartsInstance).IsInstanceOfType(revitElement))
			{
				return null;
			}
			CEQItem cEQItem = new CEQItem();
			// Every imported item carries these fixed format version numbers and is marked as
			// loaded from Revit.
			cEQItem.Version = 6.1;
			cEQItem.PsetVersion = 1.2;
			cEQItem.IsRevitLoad = true;
			cEQItem.Facility = new CEQFacilityItem();
			// revitSystemID stays 0 unless a route's system or a connector majority sets it. It is
			// later used to look up the system name and mapping.
			int revitSystemID = 0;
			bool isSet = false;
			// For routes, the concrete class picks the setter. A route of any other class leaves
			// isSet false, and no item is created.
			if (typeof(RebroLinkForRevit.Elements.RevitMEPRouteInstance).IsInstanceOfType(revitElement))
			{
				if (typeof(RebroLinkForRevit.Elements.RevitMEPPipe).IsInstanceOfType(revitElement))
				{
					isSet = this.SetCEQItem_Pipe(contentsItem, (RebroLinkForRevit.Elements.RevitMEPPipe)revitElement, cEQItem);
				}
				else if (typeof(RebroLinkForRevit.Elements.RevitMEPFlexPipe).IsInstanceOfType(revitElement))
				{
					isSet = this.SetCEQItem_FlexPipe(contentsItem, (RebroLinkForRevit.Elements.RevitMEPFlexPipe)revitElement, cEQItem);
				}
				else if (typeof(RebroLinkForRevit.Elements.RevitMEPDuct).IsInstanceOfType(revitElement))
				{
					isSet = this.SetCEQItem_Duct(contentsItem, (RebroLinkForRevit.Elements.RevitMEPDuct)revitElement, cEQItem);
				}
				else if (typeof(RebroLinkForRevit.Elements.RevitMEPFlexDuct).IsInstanceOfType(revitElement))
				{
					isSet = this.SetCEQItem_FlexDuct(contentsItem, (RebroLinkForRevit.Elements.RevitMEPFlexDuct)revitElement, cEQItem);
				}
				else if (typeof(RebroLinkForRevit.Elements.RevitMEPCableTray).IsInstanceOfType(revitElement))
				{
					isSet = this.SetCEQItem_CableTray(contentsItem, (RebroLinkForRevit.Elements.RevitMEPCableTray)revitElement, cEQItem);
				}
				else if (typeof(RebroLinkForRevit.Elements.RevitMEPConduit).IsInstanceOfType(revitElement))
				{
					isSet = this.SetCEQItem_Conduit(contentsItem, (RebroLinkForRevit.Elements.RevitMEPConduit)revitElement, cEQItem);
				}
				if (!isSet)
				{
					return null;
				}
				revitSystemID = ((RebroLinkForRevit.Elements.RevitMEPRouteInstance)revitElement).MEPSystemID;
			}
			else if (typeof(RebroLinkForRevit.Elements.RevitMEPPartsInstance).IsInstanceOfType(revitElement))
			{
				RebroLinkForRevit.Elements.RevitMEPPartsInstance revitMEPPartsInstance = (RebroLinkForRevit.Elements.RevitMEPPartsInstance)revitElement;
				RevitMEPFamilyMapping revitMEPFamilyMapping = null;
				// The family mapping may not be found, leaving it null. Fittings do not need it,
				// but the accessory branch and MappingPartsList do.
				this.mepMappings.TryGetFamilyMappingInfo(contentsItem.Contents, revitMEPPartsInstance, ref revitMEPFamilyMapping);
				int categoryID = revitElement.CategoryID;
				RevitCategory category = contentsItem.Contents.Categories[categoryID];
				// Fitting categories clear this flag, so the mapping parts list added below is
				// dropped for them unless the debug flag is on.
				bool keepMappingParts = true;
				if (category != null)
				{
					if (category.BuiltInCategory == "OST_PipeFitting")
					{
						isSet = this.SetCEQItem_PipeFitting(contentsItem, revitMEPPartsInstance, cEQItem);
						keepMappingParts = false;
					}
					else if (category.BuiltInCategory == "OST_DuctFitting")
					{
						isSet = this.SetCEQItem_DuctFitting(contentsItem, revitMEPPartsInstance, cEQItem);
						keepMappingParts = false;
					}
					else if (category.BuiltInCategory == "OST_CableTrayFitting")
					{
						isSet = this.SetCEQItem_CableTrayFitting(contentsItem, revitMEPPartsInstance, cEQItem);
						keepMappingParts = false;
					}
					else if (category.BuiltInCategory == "OST_ConduitFitting")
					{
						isSet = this.SetCEQItem_ConduitFitting(contentsItem, revitMEPPartsInstance, cEQItem);
						keepMappingParts = false;
					}
					else
					{
						// The mapped PartsID may name a folder or a single item. For an item, its
						// parent folder is used to classify the part.
						ValleLia.Databases.PartsFolder partsFolder = null;
						if (revitMEPFamilyMapping != null)
						{
							partsFolder = this.partsCache.GetPartsFolder(this.thisDatabase, revitMEPFamilyMapping.PartsID);
							if (partsFolder == null)
							{
								ValleLia.Databases.PartsItem cachedPartsItem = this.partsCache.GetPartsItem(this.thisDatabase, revitMEPFamilyMapping.PartsID);
								if (cachedPartsItem != null)
								{
									partsFolder = cachedPartsItem.ParentFolder;
								}

							}
						}
						if (partsFolder != null)
						{
							// Valve folders become pipe accessories. Other folders become duct
							// accessories only when their PartsID is a damper, VAV, CAV, silent
							// elbow or canvas; anything else falls through to the machine setter.
							if (partsFolder.ClassName != "Valve")
							{
								ValleLia.Tools.PartsID partsID = new ValleLia.Tools.PartsID(partsFolder.FolderFullID);
								if (partsID != null && (partsID.IsDamper() || partsID.IsVAV() || partsID.IsCAV() || partsID.IsSilentElbow() || partsID.IsCanvas()))
								{
									isSet = this.SetCEQItem_DuctAccessory(contentsItem, revitMEPPartsInstance, cEQItem, partsFolder);
								}
							}
							else
							{
								isSet = this.SetCEQItem_PipeAccessory(contentsItem, revitMEPPartsInstance, cEQItem, partsFolder);
							}
						}
					}
					if (isSet)
					{
						// For non-E items, the system is the one most of the element's connectors
						// belong to. Connectors in systems 10, 10 and 20 give 10. A tie keeps the
						// key reached first, because only a strictly larger count replaces it. An
						// element with no connectors gives 0.
						if (cEQItem.DataClass != "E")
						{
							Dictionary<int, int> connectorCounts = new Dictionary<int, int>();
							foreach (RebroLinkForRevit.Documents.RevitConnector connector in revitElement.Connectors)
							{
								if (!connectorCounts.ContainsKey(connector.MEPSystemID))
								{
									connectorCounts[connector.MEPSystemID] = 1;
								}
								else
								{
									int count = connectorCounts[connector.MEPSystemID];
									count = count + 1;
									connectorCounts[connector.MEPSystemID] = count;
								}
							}
							int maxCount = 0;
							int maxSystemID = 0;
							foreach (int key in connectorCounts.Keys)
							{
								int systemCount = connectorCounts[key];
								if (systemCount <= maxCount)
								{
									continue;
								}
								maxCount = systemCount;
								maxSystemID = key;
							}
							revitSystemID = maxSystemID;
						}
						// The mapped family's PartsID is recorded as the only entry of a new
						// mapping parts list.
						if (isSet && revitMEPFamilyMapping != null)
						{
							ValleLia.Entities.FacilityItems.CEQParts cEQPart = new ValleLia.Entities.FacilityItems.CEQParts();
							cEQPart.PartsID = revitMEPFamilyMapping.PartsID;
							ValleLia.Entities.FacilityItems.CEQPartsList cEQPartsLists = new ValleLia.Entities.FacilityItems.CEQPartsList();
							cEQItem.MappingPartsList = cEQPartsLists;
							cEQPartsLists.Add(cEQPart);
						}
						if (!keepMappingParts && !this.importSettingsDialog.get_DebugFlag("AllFamilyMapping"))
						{
							cEQItem.MappingPartsList = null;
						}
					}

				}
				// A parts instance that no category-specific or accessory setter handled,
				// including one whose category is null, is tried as a machine. Its revitSystemID
				// stays 0 for the system lookup below.
				if (!isSet)
				{
					isSet = SetCEQItem_Machine(contentsItem, revitMEPPartsInstance, cEQItem);
				}
			}
			if (isSet)
			{
				// Items of data class E get no system: the name is blank and the number is "0".
				if (cEQItem.DataClass == "E")
				{
					cEQItem.Facility.SystemName = "";
					cEQItem.Facility.SystemNo = "0";
				}
				else
				{
					RevitMEPSystem revitMEPSystem = null;
					// If the system ID is not in the contents, the purpose code is blanked
					// instead.
					if (contentsItem.Contents.MEPSystems.TryGetValue(revitSystemID, out revitMEPSystem))
					{
						cEQItem.Facility.SystemName = revitMEPSystem.Name;
						cEQItem.Facility.SystemNo = "0";
						RevitMEPSystemType revitMEPSystemType = null;
						int systemTypeID = revitMEPSystem.SystemTypeID;
						if (contentsItem.Contents.MEPSystemTypes.TryGetValue(systemTypeID, out revitMEPSystemType))
						{
							// The Revit system type name becomes the IFC layer name. A system
							// mapping, if one exists, is then applied to the item.
							cEQItem.IfcLayerName = revitMEPSystemType.Name;
							RevitMEPSystemMapping revitMEPSystemMapping = null;
							if (this.mepMappings.TryGetSystemMappingInfo(contentsItem.Contents, revitSystemID, ref revitMEPSystemMapping))
							{
								this.SetSystemMappingToCEQItem(revitElement, contentsItem, revitMEPSystemMapping, cEQItem);
							}
						}
					}
					else
					{
						cEQItem.Facility.PurposeCode = "";
					}
				}
				// The CEQ number is the data class followed by ceqNo padded to five digits; for
				// example, class E with ceqNo 42 gives E00042.
				string ceqNoText = String.Concat(cEQItem.DataClass, String.Format("{0:D5}", ceqNo));
				cEQItem.CEQNo = ceqNoText;
				// Both lookups are filled by indexer, so a repeated CEQ number or element ID
				// overwrites the earlier entry.
				contentsItem.ElementsOfCEQNo[ceqNoText] = revitElement;
				contentsItem.CeqItemOfElements[revitElement.ID] = cEQItem;
				return cEQItem;
			}
			return null;
		}
	}
}
