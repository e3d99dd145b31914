/*
 * Down-converts the entities in the open drawing's database: each private step finds entities of
 * one kind through the base command's lookup methods, then rewrites, converts or deletes them.
 * Several steps gather matches into a DbEntities set first and call DeleteEntities once at the
 * end, so every conversion runs while its entities still exist. The steps share no fields and work
 * on the database only through base-class calls.
 */
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using static ValleLia.Math.StringConvert;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using FireCompartment = ValleLia.Entities.Architecture.FireCompartment;
using Layer = ValleLia.Entities.Drawing.Layer;

namespace ValleLia.Commands.Drawing
{
	public partial class DownConvert : Command
	{
		/// <summary>
		/// Finds route information texts whose format has at least one component whose parameter
		/// type splits into a non-empty second part. Each one is converted to general entities on
		/// its drawing surface, and then the originals are deleted.
		/// </summary>
		private void ConvertRouteInfomationTextWithHeightStandard()
		{
			DbEntities ents = new DbEntities();
			foreach (RouteInfomationText ent in base.get_Entities(typeof(RouteInfomationText)))
			{
				// Components with no parameter type are skipped, and the inner loop breaks at the
				// first qualifying component, so each text is added at most once.
				List<FormatComponent>.Enumerator components = DivStringFormat(ent.OriginFormat).GetEnumerator();
				while (components.MoveNext())
				{
					FormatComponent comp = components.Current;
					if (string.IsNullOrEmpty(comp.ParameterType))
					{
						continue;
					}
					if (!string.IsNullOrEmpty(SplitParameterType(comp.ParameterType)[1]))
					{
						ents.Add(ent);
						break;
					}
				}
			}
			// Conversion starts only after the scan is finished. Deletion comes last, so each text
			// is still present while it is being converted.
			IEnumerator etr = ents.GetEnumerator();
			while (etr.MoveNext())
			{
				RouteInfomationText ent2 = ((DbEntity)etr.Current) as RouteInfomationText;
				if (ent2 != null)
				{
					DbEntities results = new DbEntities();
					// A text with no owning drawing surface falls back to the current viewport.
					IDrawingSurface surface = ent2.OwnerDrawingSurface;
					if (surface == null)
					{
						surface = base.CurrentViewport;
					}
					base.ConvertRouteInfomationTextToGeneral(surface, ent2, results);
				}
			}
			base.DeleteEntities(ents);
		}

		/// <summary>
		/// Uses the same collect, convert and delete pattern as the height-standard pass, but
		/// selects texts by ContainsSlopeBeamProperties2023.
		/// </summary>
		private void ConvertRouteInfomationTextWithSlopeBeamProperties()
		{
			DbEntities ents = new DbEntities();
			foreach (RouteInfomationText ent in base.get_Entities(typeof(RouteInfomationText)))
			{
				if (ent.ContainsSlopeBeamProperties2023())
				{
					ents.Add(ent);
				}
			}
			IEnumerator etr = ents.GetEnumerator();
			while (etr.MoveNext())
			{
				RouteInfomationText ent2 = ((DbEntity)etr.Current) as RouteInfomationText;
				if (ent2 != null)
				{
					DbEntities results = new DbEntities();
					IDrawingSurface surface = ent2.OwnerDrawingSurface;
					if (surface == null)
					{
						surface = base.CurrentViewport;
					}
					base.ConvertRouteInfomationTextToGeneral(surface, ent2, results);
				}
			}
			base.DeleteEntities(ents);
		}

		/// <summary>
		/// Uses the same pattern again, selecting texts for which
		/// ContainsSlopeDuctPropertiesAndRectDuctEntity2023 is true.
		/// </summary>
		private void ConvertRouteInfomationTextWithSlopeDuctProperties()
		{
			DbEntities ents = new DbEntities();
			foreach (RouteInfomationText ent in base.get_Entities(typeof(RouteInfomationText)))
			{
				if (ent.ContainsSlopeDuctPropertiesAndRectDuctEntity2023())
				{
					ents.Add(ent);
				}
			}
			IEnumerator etr = ents.GetEnumerator();
			while (etr.MoveNext())
			{
				RouteInfomationText ent2 = ((DbEntity)etr.Current) as RouteInfomationText;
				if (ent2 != null)
				{
					DbEntities results = new DbEntities();
					IDrawingSurface surface = ent2.OwnerDrawingSurface;
					if (surface == null)
					{
						surface = base.CurrentViewport;
					}
					base.ConvertRouteInfomationTextToGeneral(surface, ent2, results);
				}
			}
			base.DeleteEntities(ents);
		}

		/// <summary>
		/// Releases every module-base entity first. It then deletes any route information text
		/// whose format refers to a property ID starting with "Module.".
		/// </summary>
		private void ReleaseModule()
		{
			foreach (Entity ent in base.get_Entities(typeof(Entity)))
			{
				Entity cad = ent;
				if (cad.IsModuleBase)
				{
					cad.ReleaseModule();
				}
			}
			DbEntities ents = new DbEntities();
			foreach (RouteInfomationText ent2 in base.get_Entities(typeof(RouteInfomationText)))
			{
				// Components with a null PropertyID are skipped, and the first match adds the text
				// and ends its scan, so no text is added twice.
				List<FormatComponent>.Enumerator components = DivStringFormat(ent2.OriginFormat).GetEnumerator();
				while (components.MoveNext())
				{
					FormatComponent comp = components.Current;
					if (comp.PropertyID != null)
					{
						if (comp.PropertyID.StartsWith("Module."))
						{
							ents.Add(ent2);
							break;
						}
					}
				}
			}
			base.DeleteEntities(ents);
		}

		/// <summary>
		/// Works in two passes. First, in each board management entity, every board item's
		/// secondary table gets stored cell text for phase, voltage, operating max current,
		/// construction section and start method. This happens only for items the board's type
		/// defines and only in rows that have no cell for that item yet; existing cells keep their
		/// text. Second, those five item types are rewritten as Custom in every type setting
		/// entity.
		/// </summary>
		private void ConvertPhaseVoltageOpeMaxCurrentConstructionSectionStartMethodOfElectricBoardManagementInfo()
		{
			foreach (DbEntity ent in base.FindEntities(typeof(ValleLia.Entities.Facility.ElectricBoardManagementInfo)))
			{
				ValleLia.Entities.Facility.ElectricBoardManagementInfo cad = ent as ValleLia.Entities.Facility.ElectricBoardManagementInfo;
				if (cad != null)
				{
					ValleLia.Tools.ElectricBoardManagementInfo content = cad.GetElectricBoardManagementInfo();
					// The content is pointed at the base command's board type setting before each
					// item's type info is read below.
					content.SetReferenceBoardTypeSetting(base.ElectricBoardTypeSetting);
					foreach (ElectricBoardManagementInfoBoardItem item in content.BoardItems)
					{
						ElectricBoardTypeSettingTypeInfo info = item.BoardTypeSettingTypeInfo;
						ElectricBoardTypeSettingSecondaryItemInfo phaseInfo = null;
						// When the type defines no phase item, the rows are not touched. The four
						// blocks below follow the same rule for their own item types.
						if (info.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.Phase, ref phaseInfo))
						{
							List<ElectricBoardManagementSecondaryTableRow>.Enumerator rows = item.BoardManagementSecondaryTable.Rows.GetEnumerator();
							while (rows.MoveNext())
							{
								ElectricBoardManagementSecondaryTableRow row = rows.Current;
								ElectricBoardManagementSecondaryTableCell cell = null;
								if (!row.TryGetCell(phaseInfo.ItemId, ref cell))
								{
									// The stored text is the row's computed display value, so a
									// row lacking the phase cell gets whatever
									// GetDisplayTextOfPhase returns for it.
									row.SetCellText(phaseInfo.ItemId, row.GetDisplayTextOfPhase());
								}
							}
						}
						ElectricBoardTypeSettingSecondaryItemInfo info2 = null;
						if (info.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.Voltage, ref info2))
						{
							List<ElectricBoardManagementSecondaryTableRow>.Enumerator rows2 = item.BoardManagementSecondaryTable.Rows.GetEnumerator();
							while (rows2.MoveNext())
							{
								ElectricBoardManagementSecondaryTableRow row2 = rows2.Current;
								ElectricBoardManagementSecondaryTableCell cell2 = null;
								if (!row2.TryGetCell(info2.ItemId, ref cell2))
								{
									row2.SetCellText(info2.ItemId, row2.GetDisplayTextOfVoltage());
								}
							}
						}
						ElectricBoardTypeSettingSecondaryItemInfo info3 = null;
						if (info.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrent, ref info3))
						{
							List<ElectricBoardManagementSecondaryTableRow>.Enumerator rows3 = item.BoardManagementSecondaryTable.Rows.GetEnumerator();
							while (rows3.MoveNext())
							{
								ElectricBoardManagementSecondaryTableRow row3 = rows3.Current;
								ElectricBoardManagementSecondaryTableCell cell3 = null;
								if (!row3.TryGetCell(info3.ItemId, ref cell3))
								{
									row3.SetCellText(info3.ItemId, row3.GetDisplayTextOfOpeMaxCurrentIndividual());
								}
							}
						}
						ElectricBoardTypeSettingSecondaryItemInfo info4 = null;
						if (info.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.ConstructionSection, ref info4))
						{
							List<ElectricBoardManagementSecondaryTableRow>.Enumerator rows4 = item.BoardManagementSecondaryTable.Rows.GetEnumerator();
							while (rows4.MoveNext())
							{
								ElectricBoardManagementSecondaryTableRow row4 = rows4.Current;
								ElectricBoardManagementSecondaryTableCell cell4 = null;
								if (!row4.TryGetCell(info4.ItemId, ref cell4))
								{
									row4.SetCellText(info4.ItemId, row4.GetDisplayTextOfConstructionSection());
								}
							}
						}
						ElectricBoardTypeSettingSecondaryItemInfo info5 = null;
						if (info.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.StartMethod, ref info5))
						{
							List<ElectricBoardManagementSecondaryTableRow>.Enumerator rows5 = item.BoardManagementSecondaryTable.Rows.GetEnumerator();
							while (rows5.MoveNext())
							{
								ElectricBoardManagementSecondaryTableRow row5 = rows5.Current;
								ElectricBoardManagementSecondaryTableCell cell5 = null;
								if (!row5.TryGetCell(info5.ItemId, ref cell5))
								{
									row5.SetCellText(info5.ItemId, row5.GetDisplayTextOfStartMethod());
								}
							}
						}
					}
					// The edited content is written back to the entity once, after all its board
					// items are processed.
					cad.SetElectricBoardManagementInfo(content);
				}
			}
			// The board pass above looks items up by these five specific types, and it runs before
			// this loop turns them into Custom.
			foreach (DbEntity ent2 in base.FindEntities(typeof(ValleLia.Entities.Facility.ElectricBoardTypeSetting)))
			{
				ValleLia.Entities.Facility.ElectricBoardTypeSetting cad2 = ent2 as ValleLia.Entities.Facility.ElectricBoardTypeSetting;
				if (cad2 != null)
				{
					ValleLia.Tools.ElectricBoardTypeSetting content2 = cad2.Get();
					// テーブルタイプ一覧
					List<ElectricBoardTypeSettingTypeInfo>.Enumerator typeInfos = content2.TypeList.GetEnumerator();
					while (typeInfos.MoveNext())
					{
						List<ElectricBoardTypeSettingSecondaryItemInfo>.Enumerator itemInfos = typeInfos.Current.SecondaryItemList.GetEnumerator();
						while (itemInfos.MoveNext())
						{
							ElectricBoardTypeSettingSecondaryItemInfo info6 = itemInfos.Current;
							// Item types other than these five keep their value.
							if (info6.ItemType == ElectricBoardTypeSettingSecondaryItemType.Phase || info6.ItemType == ElectricBoardTypeSettingSecondaryItemType.Voltage || info6.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrent || info6.ItemType == ElectricBoardTypeSettingSecondaryItemType.ConstructionSection || info6.ItemType == ElectricBoardTypeSettingSecondaryItemType.StartMethod)
							{
								info6.ItemType = ElectricBoardTypeSettingSecondaryItemType.Custom;
							}
						}
					}
					cad2.Set(content2);
				}
			}
			// Keeps the command object reachable until this point.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Converts the data link setting of each data-link chart. Charts whose DataLinkSetting is
		/// null are skipped.
		/// </summary>
		private void ConvertPhaseVoltageOpeMaxCurrentConstructionSectionStartMethodOfDataLinkCharts()
		{
			foreach (Chart cad in base.get_Entities(typeof(Chart)))
			{
				if (cad.IsDataLinkChart())
				{
					ChartForm info = cad.ChartForm;
					if (info.DataLinkSetting != null)
					{
						info.DataLinkSetting.DownConvertForElBoardLinkTo2022();
						// The form is assigned back so that the chart entity receives the
						// converted setting.
						cad.ChartForm = info;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Down-converts only the duct joints that report themselves as elbows; all other joints
		/// are left untouched.
		/// </summary>
		private void ConvertRectDuctElbow()
		{
			foreach (DbEntity ent in base.FindEntities(typeof(DuctJoint)))
			{
				DuctJoint joint = ent as DuctJoint;
				if (joint != null && joint.IsElbow())
				{
					joint.DownConvertElbowTo2022();
				}
			}
			GC.KeepAlive(this);
		}

		private void ConvertDamper()
		{
			var ductEnts = base.FindEntities(typeof(Damper));
			// Yields a map keyed by container entity ID, with that container's dampers as the
			// value.
			var containerEnts = Container.GetContainerEntities(ductEnts);
			foreach (uint dVal in containerEnts.Keys)
			{
				// Keys that do not resolve to a Container are skipped.
				Container container = base.FindEntity(dVal) as Container;
				if (container != null)
				{
					container.DownConvertDamperTo2022(containerEnts[dVal]);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes the three parts subsets whose names match the strings below, but only those that
		/// no container uses. Before that, purpose and layer references to a removed subset are
		/// moved to a replacement subset.
		/// </summary>
		private void ConvertSubsetElOutdoorBusductDelete()
		{
			var subsets = Database.FindEntities(typeof(PartsSubSet));
			if (subsets == null)
			{
				GC.KeepAlive(this);
				return;
			}

			// These fresh objects stay in place when no subset has the matching name. The flags
			// start true and are cleared below by any container that uses the subset.
			PartsSubSet deletePs_3 = new PartsSubSet();
			PartsSubSet deletePs_4 = new PartsSubSet();
			PartsSubSet deletePs_t_3 = new PartsSubSet();
			bool isDeletePs_3 = true;
			bool isDeletePs_4 = true;
			bool isDeletePs_t_3 = true;
			uint changedPsId = 0;

			foreach (PartsSubSet ps in subsets.Values)
			{
				if (ps != null)
				{
					string delete_3Name = "三相・３線式-E-BD型絶縁バスダクト(屋外型・アルミ導体)";
					if (ps.Name == delete_3Name)
					{
						deletePs_3 = ps;
						continue;
					}

					string delete_4Name = "三相・４線式-E-BD型絶縁バスダクト(屋外型・アルミ導体)";
					if (ps.Name == delete_4Name)
					{
						deletePs_4 = ps;
						continue;
					}

					string delete_t_3Name = "単相・３線式-E-BD型絶縁バスダクト(屋外型・アルミ導体)";
					if (ps.Name == delete_t_3Name)
					{
						deletePs_t_3 = ps;
						continue;
					}

					// Any other subset whose first pipe is an electrical busduct can serve as the
					// replacement. The first one met in enumeration wins, and later ones are
					// ignored once changedPsId is nonzero.
					if (ps.Pipes != null && ps.Pipes.Count > 0)
					{
						if (ps.Pipes[0] != null && ps.Pipes[0].IsElBusduct())
						{
							if (changedPsId == 0)
							{
								changedPsId = ps.ID;
							}
						}
					}
				}
			}

			// When no such subset exists, one is created from the local data file if that file has
			// the entry keyed below. If the entry is missing, changedPsId stays 0 and redirected
			// references receive 0.
			if (changedPsId == 0)
			{
				PartsSubSetCreateItem createItem = new PartsSubSetCreateItem();
				var path = Directories.DefaultLocalDataFiles + "PartsSubSetInfos.dat";
				createItem.Load(path);
				if (createItem.PartsSubSetInfos.Infos.ContainsKey("バスダクト"))
				{
					PartsSubSet ps = (PartsSubSet)this.CreateEntity(typeof(PartsSubSet));
					ps.SetPartsSubSetInfo(createItem.PartsSubSetInfos.Infos["バスダクト"]);
					changedPsId = ps.ID;
				}
			}

			// Container
			{
				var dicItems = Database.FindEntities(typeof(Container));
				if (dicItems != null)
				{
					foreach (Container container in dicItems.Values)
					{
						// The &= runs across all containers, so a single container that uses a
						// subset marks it as kept.
						isDeletePs_3 &= !container.IsSubSetUsed(deletePs_3.ID);
						isDeletePs_4 &= !container.IsSubSetUsed(deletePs_4.ID);
						isDeletePs_t_3 &= !container.IsSubSetUsed(deletePs_t_3.ID);
					}
				}
			}

			// Purpose
			{
				var dicItems = Database.FindEntities(typeof(Purpose));
				if (dicItems != null)
				{
					foreach (Purpose content in dicItems.Values)
					{
						if (content != null)
						{
							// Only references to a subset that will be deleted are redirected. For
							// example, a SubSetID equal to deletePs_4.ID with isDeletePs_4 true
							// becomes changedPsId, while one whose subset a container still uses
							// stays as it is.
							if (content.SubSetID == deletePs_3.ID && isDeletePs_3)
							{
								content.SubSetID = changedPsId;
							}
							if (content.SubSetID == deletePs_4.ID && isDeletePs_4)
							{
								content.SubSetID = changedPsId;
							}
							if (content.SubSetID == deletePs_t_3.ID && isDeletePs_t_3)
							{
								content.SubSetID = changedPsId;
							}
						}
					}
				}
			}

			// Layer
			{
				var dicItems = Database.FindEntities(typeof(Layer));
				if (dicItems != null)
				{
					foreach (Layer layer in dicItems.Values)
					{
						if (layer != null)
						{
							// Layers follow the same rule as purposes, applied to PartsSubSetID.
							if (layer.PartsSubSetID == deletePs_3.ID && isDeletePs_3)
							{
								layer.PartsSubSetID = changedPsId;
							}
							if (layer.PartsSubSetID == deletePs_4.ID && isDeletePs_4)
							{
								layer.PartsSubSetID = changedPsId;
							}
							if (layer.PartsSubSetID == deletePs_t_3.ID && isDeletePs_t_3)
							{
								layer.PartsSubSetID = changedPsId;
							}
						}
					}
				}
			}

			// Deletion comes only after every purpose and layer reference has been redirected.
			if (isDeletePs_3) { deletePs_3.Delete(); }
			if (isDeletePs_4) { deletePs_4.Delete(); }
			if (isDeletePs_t_3) { deletePs_t_3.Delete(); }

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Clears image properties from every entity in the database that has any.
		/// </summary>
		private void DeleteImageProperties()
		{
			foreach (DbEntity ent in base.FindEntities())
			{
				DbEntity obj = ent;
				if (obj.GetImageProperties() != null)
				{
					obj.ClearImageProperties();
				}
			}
			GC.KeepAlive(this);
		}

		// タンクのいづれかを含んでいたら消す
		private void DeleteTALDEVIATank()
		{
			var ents = new DbEntities();
			foreach (DbEntity ent in base.FindEntities(typeof(SpecialShape)))
			{
				SpecialShape cad = ent as SpecialShape;
				if (cad != null)
				{
					if (cad.IsTankTopside) {
						ents.Add(ent);
					} else if (cad.IsTankSide)	{
						ents.Add(ent);
					} else if (cad.IsTankBottom)	{
						ents.Add(ent);
					} else if (cad.IsTankBottomEdge)	{
						ents.Add(ent);
					} else if (cad.IsTankBottomRib)	{
						ents.Add(ent);
					}
				}
			}

			base.DeleteEntities(ents);
		}

		// メンテナンススペースを消す
		private void DeleteMaintenanceSpace()
		{
			// Collects both maintenance space solid types in full, plus the user parts whose
			// EntityType equals the string below. A single DeleteEntities call then removes them
			// all.
			var ents = new DbEntities();

			foreach (DbEntity ent in base.FindEntities(typeof(MaintenanceSpaceCubeBend)))
			{
				ents.Add(ent);
			}
			foreach (DbEntity ent in base.FindEntities(typeof(MaintenanceSpacePolyfaceSolid)))
			{
				ents.Add(ent);
			}
			foreach (DbEntity ent in base.FindEntities(typeof(UserPart)))
			{
				string msName = "Facility.UserPart.MaintenanceSpace";
				if (ent.EntityType == msName)
				{
					ents.Add(ent);
				}
			}

			base.DeleteEntities(ents);
		}


		// マーカーを消す
		private void DeleteMarker()
		{
			// Markers and marker management entities are gathered into one set and deleted
			// together.
			var ents = new DbEntities();
			foreach (DbEntity ent in base.FindEntities(typeof(Marker)))
			{
				ents.Add(ent);
			}
			foreach (DbEntity ent in base.FindEntities(typeof(MarkerManagement)))
			{
				ents.Add(ent);
			}

			base.DeleteEntities(ents);
		}

		/// <summary>
		/// Remaps fire compartments of division type _100 to _180 with an empty name. All other
		/// division types are left unchanged.
		/// </summary>
		private void ConvertFireCompartmentType()
		{
			foreach (DbEntity ent in base.FindEntities(typeof(FireCompartment)))
			{
				FireCompartment cad = ent as FireCompartment;
				if (cad != null)
				{
					if (cad.DivisionTypeName == FireCompartmentDivisionType._100)
					{
						cad.SetDivisionTypeAndName(FireCompartmentDivisionType._180, "");
					}
				}
			}
			GC.KeepAlive(this);
		}
	}
}
