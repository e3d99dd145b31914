using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ExternalPropertySettings = ValleLia.Entities.Drawing.ExternalPropertySettings;

namespace ValleLia.Commands.Drawing
{
	public partial class DownConvert : Command
	{
		/// <summary>
		///     directive to convert ElRack entities
		/// </summary>
		private void ConvertElRack()
		{
			// Zero means no ElRack container PartsSubSet was found. The method then returns before
			// any layer, purpose or deletion change is made.
			uint elRackContainerID = 0;

			// Collect the folder IDs used by the ElRack entities.
			List<string> folderFullIDs = new List<string>();
			// A folder is listed once even when several ElRacks share it. An ElRack PartsSubSet is
			// kept whenever its folder is in this list.
			foreach (DbEntity dbEntity in FindEntities(typeof(ElRack)))
			{
				if (!(dbEntity is ElRack elRack)) continue;
				if (elRack.IsElRack() == true)
					if (folderFullIDs.Contains(elRack.PartsFolderFullID) == false)
						folderFullIDs.Add(elRack.PartsFolderFullID);
			}

			// Collect delete objects.
			DbEntities deleteElRackPartsSubSetEntities = new DbEntities();
			PartsID elRackPartsSubSetPartsFolderFullID = PartsID.GetElRackFolderPartsID();
			foreach (DbEntity dbEntity in FindEntities(typeof(PartsSubSet)))
				if (dbEntity is PartsSubSet partsSubSet && partsSubSet.IsElRack())
				{
					// Convert to the 2021 designation regardless of the partial delete.
					partsSubSet.EntityDownConvertTo2021();

					PartsID pid = new PartsID(partsSubSet.GetPipeFolderFullID());
					// The PartsSubSet matching the ElRack folder becomes the container. If several
					// match, the last one found wins.
					if (pid.IsEqualFolder_Original(elRackPartsSubSetPartsFolderFullID))
					{
						elRackContainerID = dbEntity.ID;
					}
					else if (!folderFullIDs.Contains(pid.FolderFullID)) // Only ones that do not exist in elrack are deleted.
					{
						// Deletion is postponed until layers and purposes have been redirected, so
						// they never point at a removed PartsSubSet.
						deleteElRackPartsSubSetEntities.Add(dbEntity);
					}
				}

			// Nothing is deleted when no container exists, even though candidates may already have
			// been collected.
			if (elRackContainerID == 0)
				return; // elrack does not exist.

			// Change the ID of PartsSubSet handled by Layer to elRackPartsSubSetID.
			foreach (DbEntity dbEntity in FindEntities(typeof(Layer)))
				if (dbEntity is Layer layer)
				{
					// Only layers whose PartsSubSet is an ElRack set other than the container are
					// redirected. Layers pointing elsewhere are left unchanged.
					if (FindEntity(layer.PartsSubSetID) is PartsSubSet partsSubSet && partsSubSet.IsElRack())
						// Repair if another PartsSubSet is rotating inside.
						if (partsSubSet.ID != elRackContainerID)
						{
							layer.PartsSubSetID = elRackContainerID;
						}
				}

			// Change the ID of PartsSubSet handled by Purpose to elRackPartsSubSetID.
			foreach (DbEntity dbEntity in FindEntities(typeof(Purpose)))
				if (dbEntity is Purpose purpose)
				{
					if (FindEntity(purpose.SubSetID) is PartsSubSet partsSubSet && partsSubSet.IsElRack())
						// Repair if another PartsSubSet is rotating inside.
						if (partsSubSet.ID != elRackContainerID)
						{
							purpose.SubSetID = elRackContainerID;
						}
				}

			// Delete the target old data.
			DeleteEntities(deleteElRackPartsSubSetEntities);

			// Delete ElRackStraight entity from RectJoint maintained by Container.
			DbEntities deleteRectJointEntities = new DbEntities();
			foreach (DbEntity dbEntity in FindEntities(typeof(ElRackStraight)))
				if (dbEntity is FacilityEntity feFacility)
					if (feFacility.PartsID != null)
					{
						// Only joint no-draw straights with no container node, or on the main
						// node, are removed. Straights on other nodes stay for the per-container
						// pass below.
						if (feFacility.PartsID.IsElRackJointNoDrawSType())
						{
							var containerNode = feFacility.GetContainerNode();
							if (containerNode == null || containerNode.IsMainNode())
								deleteRectJointEntities.Add(dbEntity);
						}
					}

			// The straights are grouped again after this deletion, so the grouping only sees
			// ElRackStraight entities that are left.
			DeleteEntities(deleteRectJointEntities, DeleteMode.ContainerStraightSplit);

			// Troth for multiple containers.
			Dictionary<uint, DbEntities> useContainerIDandStraightIDs =
				Container.GetContainerEntities(FindEntities(typeof(ElRackStraight)));
			foreach (uint containerID in useContainerIDandStraightIDs.Keys)
				if (FindEntity(containerID) is Container container)
					container.DeleteElRackStraightTo2021Container(useContainerIDandStraightIDs[containerID]);

			// Keeps this command reachable until the pass ends. The same call closes most of the
			// other passes.
			GC.KeepAlive(this);
		}

		/// <summary>
		///     Convert outer diameter entity of sleeve.
		/// </summary>
		private void ConvertSleeveOutSide()
		{
			foreach (DbEntity dbEntity in FindEntities(typeof(ISleeve)))
				if (dbEntity is SleeveCylinder cylinder)
				{
					// Outer sizes are overwritten with the nominal sizes, so any separately set
					// outer size is lost.
					cylinder.DiameterOutSide = cylinder.SleeveNominalDiameterSize;
				}
				else
				{
					if (dbEntity is SleeveCube cube)
					{
						cube.WidthOutSide = cube.SleeveNominalDiameterWidthSize;
						cube.HeightOutSide = cube.SleeveNominalDiameterHeightSize;
					}
				}

			GC.KeepAlive(this);
		}

		private void ConvertDesignSymbols()
		{
			foreach (DbEntity dbEntity in FindEntities(typeof(FacilityEntity)))
			{
				if (!(dbEntity is FacilityEntity facilityEntity)) continue;
				facilityEntity.DownConvertDesignSymbolTo2021();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		///     Conversion directive of linked table
		/// </summary>
		private void ConvertLinkedChart()
		{
			DbEntities linkedCharts = FindEntities(typeof(LinkedChart));
			DbEntities chartMarkers = new DbEntities();

			foreach (DbEntity dbEntity in linkedCharts)
			{
				if (!(dbEntity is LinkedChart link)) continue;
				// Each linked chart is turned into a chart first, and only then is the linked
				// entity deleted. Deleting first would lose the table content.
				link.ConvertToChartEntity(null);
				chartMarkers.Add(link);
			}

			DeleteEntities(chartMarkers);
		}

		/// <summary>
		///     Directive to delete external property settings entity
		/// </summary>
		private void DeleteExternalPropertySettings()
		{
			foreach (DbEntity dbEntity in FindEntities(typeof(ExternalPropertySettings))) dbEntity.Delete();

			GC.KeepAlive(this);
		}

		private void ConvertPaperColor()
		{
			// Paper colour 999 is replaced with 255 separately for each colour parameter. Any
			// other value, and entities without the parameter, are left alone.
			foreach (DbEntity dbEntity in get_Entities(typeof(Entity)))
			{
				string parameterString = null;
				if (dbEntity.GetParameter("PenColor", ref parameterString))
					if (parameterString == "999")
						dbEntity.SetParameter("PenColor", "255");
			}

			foreach (DbEntity dbEntity in get_Entities(typeof(Entity)))
			{
				string parameterString = null;
				if (dbEntity.GetParameter("TextColor", ref parameterString))
					if (parameterString == "999")
						dbEntity.SetParameter("TextColor", "255");
			}

			foreach (DbEntity dbEntity in get_Entities(typeof(Entity)))
			{
				string parameterString = null;
				if (dbEntity.GetParameter("BalloonColor", ref parameterString))
					if (parameterString == "999")
						dbEntity.SetParameter("BalloonColor", "255");
			}

			foreach (DbEntity dbEntity in get_Entities(typeof(Entity)))
			{
				string parameterString = null;
				if (dbEntity.GetParameter("SpeakerRangeColor", ref parameterString))
					if (parameterString == "999")
						dbEntity.SetParameter("SpeakerRangeColor", "255");
			}

			foreach (DbEntity dbEntity in get_Entities(typeof(Entity)))
			{
				string parameterString = null;
				if (dbEntity.GetParameter("IlluminanceAreaColor", ref parameterString))
					if (parameterString == "999")
						dbEntity.SetParameter("IlluminanceAreaColor", "255");
			}

			foreach (DbEntity dbEntity in get_Entities(typeof(Entity)))
			{
				string parameterString = null;
				if (dbEntity.GetParameter("CoverColor", ref parameterString))
					if (parameterString == "999")
						dbEntity.SetParameter("CoverColor", "255");
			}

			foreach (DbEntity dbEntity in get_Entities(typeof(Entity)))
			{
				string parameterString = null;
				if (dbEntity.GetParameter("SprayWaterCircleColor", ref parameterString))
					if (parameterString == "999")
						dbEntity.SetParameter("SprayWaterCircleColor", "255");
			}

			foreach (Chart chart in get_Entities(typeof(Chart)))
			{
				bool updated = false;
				ChartForm chartForm = chart.ChartForm;
				// The chart form is written back only when a cell changed, so charts without
				// colour 999 are not reassigned.
				foreach (ChartCell cell in chartForm.GetAllCells())
				{
					if (cell.Style.TextColorNo == 999)
					{
						cell.Style.TextColorNo = 255;
						updated = true;
					}

					foreach (ChartBorderType borderType in new[]
					{
						ChartBorderType.Top, ChartBorderType.Left, ChartBorderType.Right, ChartBorderType.Bottom,
						ChartBorderType.SlashDown, ChartBorderType.SlashUp
					})
					{
						// A cell may have no style for a border, so a null line style is skipped.
						ChartLineStyle lineStyle = cell.Style.get_Borders(borderType);
						if (lineStyle != null)
							if (lineStyle.PenColorNo == 999)
							{
								lineStyle.PenColorNo = 255;
								updated = true;
							}
					}
				}

				// Cell edits are made on the chart form object read from the chart and take effect
				// when it is assigned back here.
				if (updated) chart.ChartForm = chartForm;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		///     Cabling manual setting data conversion directive
		/// </summary>
		private void ConvertElectricWireManualHide()
		{
			foreach (DbEntity entity in FindEntities(typeof(ElectricWire)))
			{
				if (!(entity is ElectricWire wire)) continue;
				wire.ConvertAllViewManualHiddenLineRanges();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		///     Instruction operation for data link drawing marker table deletion
		/// </summary>
		private void DeleteDataLinkMarkerCharts()
		{
			DbEntities deleteCharts = new DbEntities();
			foreach (Chart entity in get_Entities(typeof(Chart)))
				if (entity.IsDataLinkDrawingMarkerMode())
					deleteCharts.Add(entity);

			// Deletion happens after the chart loop ends so the enumerated collection is not
			// changed while it is being read.
			foreach (DbEntity entity in deleteCharts) entity.Delete();

			GC.KeepAlive(this);
		}

		private void DeleteFireCompartment()
		{
			DbEntities deleteEntities = new DbEntities();

			// reclaims FireCompartment
			DbEntities fireCompartments = FindEntities(typeof(FireCompartment));
			foreach (DbEntity dbEntity in fireCompartments)
			{
				string fcEntityType = "Architecture.FireCompartment.FireCompartment";
				// FindEntities may return subtypes, so only entities with this exact EntityType
				// string are deleted.
				if (dbEntity.EntityType == fcEntityType)
				{
					deleteEntities.Add(dbEntity);
				}
			}

			// Reclaims parts of Facilty inside with FireCompartment
			DbEntities fcParts = FindEntities(typeof(FireCompartmentParts));
			foreach (DbEntity dbEntity in fcParts)
			{
				string fcEntityType = "Architecture.FireCompartment.FireCompartmentParts";
				if (dbEntity.EntityType == fcEntityType)
				{
					deleteEntities.Add(dbEntity);
				}
			}

			DeleteEntities(deleteEntities);
		}

		/// <summary>
		///     Delete the end of use None settings.
		/// </summary>
		private void DeleteEndOfUseNone()
		{
			// collects machine entities type equipped with end of use symbol
			DbEntities endOfUses = new DbEntities();
			foreach (DbEntity dbEntity in FindEntities(typeof(Machine)))
			{
				string machineEndOfUseType = "Facility.Machine.EndOfUse";
				// Only the exact end-of-use machine type is checked. Other Machine subtypes are
				// skipped.
				if (dbEntity.EntityType != machineEndOfUseType)
					continue;

				if (dbEntity is Machine machine)
				{
					PartsID partsID = new PartsID(machine.GetSymbolPartsPath());
					if (partsID != null && partsID.IsEndOfUseSymbolNone()) endOfUses.Add(dbEntity);
				}
			}

			DeleteEntities(endOfUses);
		}

		/// <summary>
		///     Delete circuit number information configuration of electric board.
		/// </summary>
		private void ClearElCircuitNumberInfoOfElBox()
		{
			foreach (DbEntity dbEntity in FindEntities(typeof(Chamber)))
			{
				if (!(dbEntity is Chamber chamber)) continue;
				if (!chamber.IsElBox()) continue;
				chamber.ClearElCircuitNumberInfo();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		///     Gets DiffuserList and executes a method to set automatic room name renewal setting false.
		/// </summary>
		private void SetManualForDiffuserList()
		{
			DbEntities diffuserLists = FindEntities(typeof(DiffuserList1));
			// Both list types are merged so a single loop can turn off automatic room names for
			// each of them.
			diffuserLists.Add(FindEntities(typeof(DiffuserList2)));
			foreach (DbEntity dbEntity in diffuserLists) // Searches and loops through all diffuserList entity.
			{
				if (dbEntity is DiffuserList1 table1)
					table1.AutoInputOfRoomName = false;

				if (dbEntity is DiffuserList2 table2)
					table2.AutoInputOfRoomName = false;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		///     DELETE parts that do not rotate
		/// </summary>
		private void DeleteNotRotateParts()
		{
			DbEntities deleteEntities = new DbEntities();
			foreach (DbEntity dbEntity in FindEntities(typeof(FacilityEntity)))
			{
				if (!(dbEntity is FacilityEntity fcEntity)) continue;
				PartsItem partsItem = fcEntity.GetSymbolPartsItem();
				// The symbol parts item is preferred. The plain parts item is used only when no
				// symbol item exists, and entities with neither are kept.
				if (partsItem == null)
				{
					partsItem = fcEntity.GetPartsItem();
					if (partsItem == null)
						continue;
				}

				if (partsItem.NotRotate) deleteEntities.Add(dbEntity);
			}

			DeleteEntities(deleteEntities);
		}

		/// <summary>
		///     Busduct relationship position data deletion
		/// </summary>
		private void DeleteBusduct()
		{
			// Holds the ID of the first PartsSubSet, not queued for deletion, whose first pipe is a
			// busduct. Zero means none has been found yet.
			uint busductID = 0;

			//  collects busduct entities of PartsSubSet
			UInt32Collection deleteBusductPartsSubSetIDs = new UInt32Collection();
			DbEntities deleteBusductPartsSubSets = new DbEntities();
			foreach (DbEntity dbEntity in FindEntities(typeof(PartsSubSet)))
			{
				if (!(dbEntity is PartsSubSet busductPartsSubSet)) continue;
				if (busductPartsSubSet.IsElFixSizeBusduct())
				{
					// accumulates entities of PartsSubSet
					deleteBusductPartsSubSetIDs.Add(busductPartsSubSet.ID);
					deleteBusductPartsSubSets.Add(dbEntity);
				}

				// remembers the first PartsSubSet that holds a busduct and is kept.
				if (busductID == 0 && !busductPartsSubSet.IsElFixSizeBusduct())
					if (busductPartsSubSet.Pipes != null && busductPartsSubSet.Pipes.Count > 0 &&
					    busductPartsSubSet.Pipes[0] != null)
					{
						if (busductPartsSubSet.Pipes[0].IsElBusduct()) busductID = dbEntity.ID;
					}
			}

			// A busduct PartsSubSet that is also fixed-size is queued for deletion and never
			// becomes busductID, so the redirect target is not deleted later.
			if (busductID == 0) // no busduct PartsSubSet remains
			{
				// create a busduct PartsSubSet
				PartsSubSetCreateItem createItem = new PartsSubSetCreateItem();
				string filepath = "PartsSubSetInfos.dat";
				createItem.Load(Directories.DefaultLocalDataFiles + filepath);
				if (createItem.PartsSubSetInfos.Infos.ContainsKey("バスダクト"))
				{
					// The new PartsSubSet is created only when the data file has the busduct
					// entry. Otherwise no replacement exists.
					var partsSubSet = (PartsSubSet) CreateEntity(typeof(PartsSubSet));
					partsSubSet.SetPartsSubSetInfo(createItem.PartsSubSetInfos.Infos["バスダクト"]);
					busductID = partsSubSet.ID;
				}
			}

			// Purposes and layers are redirected before the busduct PartsSubSets are deleted at
			// the end, so no reference is left pointing at a deleted ID. If no busduct PartsSubSet
			// existed and the data file has no busduct entry, busductID stays 0 and the references
			// are set to 0.
			if (deleteBusductPartsSubSetIDs.Count != 0)
			{
				// Inherits purpose ID to the interface of busduct.
				foreach (DbEntity dbEntity in FindEntities(typeof(Purpose)))
				{
					if (!(dbEntity is Purpose purpose)) continue;
					foreach (uint deletePid in deleteBusductPartsSubSetIDs)
					{
						if (purpose.SubSetID == deletePid) purpose.SubSetID = busductID;
					}
				}

				// Carry the ratificated busduct ID over to layer
				foreach (DbEntity dbEntity in FindEntities(typeof(Layer)))
				{
					if (!(dbEntity is Layer layer)) continue;
					foreach (uint deletePid in deleteBusductPartsSubSetIDs)
					{
						if (layer.PartsSubSetID == deletePid) layer.PartsSubSetID = busductID;
					}
				}
			}

			// delete the old data
			DbEntities deleteEntities = new DbEntities();
			// Every RectJoint in the drawing is deleted here, so any RectJoint left by
			// ConvertElRack is removed whether or not it belongs to a busduct.
			deleteEntities.Add(FindEntities(typeof(RectJoint)));

			// delete busduct and related elrack
			foreach (DbEntity dbEntity in FindEntities(typeof(ElRack)))
				if (dbEntity is FacilityEntity feFacility)
					if (feFacility.IsElFixSizeBusduct())
						deleteEntities.Add(dbEntity);

			DeleteEntities(deleteEntities);

			// delete busduct from PartsSubSet of Container
			foreach (DbEntity dbEntity in FindEntities(typeof(Container)))
				if (dbEntity is Container container)
					container.ReplaceSubSetIDByElBusduct(deleteBusductPartsSubSetIDs);

			// delete all PartsSubSets to delete
			DeleteEntities(deleteBusductPartsSubSets);
		}

		/// <summary>
		///     Convert PartsEntry items of electric board management settings and remove in electric board parts code or electric
		///     board parts item name.
		/// </summary>
		private void ConvertPartsCodeAndPartsItemNameOfElectricBoardManagementInfo()
		{
			foreach (DbEntity dbEntity in FindEntities(typeof(ValleLia.Entities.Facility.ElectricBoardManagementInfo)))
				if (dbEntity is ValleLia.Entities.Facility.ElectricBoardManagementInfo electricBoardManagementInfo)
				{
					ValleLia.Tools.ElectricBoardManagementInfo info
						= electricBoardManagementInfo.GetElectricBoardManagementInfo();

					// PartsSubSet for designation of energizing board type in the board (PartsListRow) are not set.
					info.SetReferenceBoardTypeSetting(this.ElectricBoardTypeSetting);

					foreach (ElectricBoardManagementInfoBoardItem boardItem in info.BoardItems)
					{
						ElectricBoardTypeSettingTypeInfo typeInfo = boardItem.BoardTypeSettingTypeInfo;

						ElectricBoardTypeSettingSecondaryItemInfo partsCodeSecondaryItemInfo = null;
						if (typeInfo.TryGetSecondaryItemInfo(
							ElectricBoardTypeSettingSecondaryItemType.PartsCode, ref partsCodeSecondaryItemInfo))
							foreach (ElectricBoardManagementSecondaryTableRow secondaryTableRow in boardItem
								.BoardManagementSecondaryTable.Rows)
							{
								ElectricBoardManagementSecondaryTableCell secondaryTableCell = null;
								// A row that already has a parts code cell keeps it. Only missing
								// cells get the display text, so the value survives once the item
								// type becomes Standard below.
								if (secondaryTableRow.TryGetCell(
									partsCodeSecondaryItemInfo.ItemId, ref secondaryTableCell))
									continue;

								// If there is no parts code when deleting the parts code items, set the parts code.
								secondaryTableRow.SetCellText(partsCodeSecondaryItemInfo.ItemId,
									secondaryTableRow.GetDisplayTextOfPartsCode());
							}

						ElectricBoardTypeSettingSecondaryItemInfo partsItemNameSecondaryItemInfo = null;
						if (typeInfo.TryGetSecondaryItemInfo(
							ElectricBoardTypeSettingSecondaryItemType.PartsItemName, ref partsItemNameSecondaryItemInfo))
							foreach (ElectricBoardManagementSecondaryTableRow secondaryTableRow in boardItem
								.BoardManagementSecondaryTable.Rows)
							{
								ElectricBoardManagementSecondaryTableCell secondaryTableCell = null;
								// A row that already has a parts item name cell keeps it. Only
								// missing cells are filled in, the same way as the parts code.
								if (secondaryTableRow.TryGetCell(
									partsItemNameSecondaryItemInfo.ItemId, ref secondaryTableCell))
									continue;

								// If there is no parts item name when deleting parts item name items, set the parts item name.
								secondaryTableRow.SetCellText(partsItemNameSecondaryItemInfo.ItemId,
									secondaryTableRow.GetDisplayTextOfPartsItemName());
							}
					}

					// Reset the settings for settings items.
					electricBoardManagementInfo.SetElectricBoardManagementInfo(info);
				}

			// Converts electric board type settings (the whole project where 'electric board parts code' and 'electric board parts item' remain are the target).
			foreach (DbEntity dbEntity in FindEntities(typeof(ValleLia.Entities.Facility.ElectricBoardTypeSetting)))
				if (dbEntity is ValleLia.Entities.Facility.ElectricBoardTypeSetting electricBoardTypeSetting)
				{
					// Gets the electric board type settings
					ValleLia.Tools.ElectricBoardTypeSetting setting = electricBoardTypeSetting.Get();

					// This runs after the board rows are filled, because the rows look up their
					// item IDs by the PartsCode and PartsItemName types that are downgraded here.
					foreach (ElectricBoardTypeSettingTypeInfo typeInfo in setting.TypeList)
						foreach (ElectricBoardTypeSettingSecondaryItemInfo itemInfo in typeInfo.SecondaryItemList)
							if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.PartsCode ||
							    itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.PartsItemName)
								itemInfo.ItemType = ElectricBoardTypeSettingSecondaryItemType.Standard;

					// Resets the setting
					electricBoardTypeSetting.Set(setting);
				}

			GC.KeepAlive(this);
		}
	}
}
