/*
 * Adjusts the open drawing for an older format by deleting entities that format lacks and
 * converting values it stores differently. The values converted are subscript sizes, insulation
 * viewport lists, loose-flange parts IDs, cable-pipe references and circular openings. Entities
 * are selected by runtime type, entity type string, sheet ID, parts ID or flags. The deleting
 * methods first gather their matches into a DbEntities list and then make one DeleteEntities call,
 * so nothing is removed while FindEntities results are being enumerated.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Shading;
using static ValleLia.Application;
using ValleLia.Entities.Architecture;
using ValleLia.Commands;
using System.Drawing.Imaging;
using Layer = ValleLia.Entities.Drawing.Layer;
using PolyfaceSolid = ValleLia.Entities.General.PolyfaceSolid;
using SteelOfDactorType = ValleLia.Entities.General.SteelOfDactorType;
using Viewport = ValleLia.Drawing.Viewport;
using Zone = ValleLia.Entities.General.Zone;


namespace ValleLia.Commands.Drawing
{
	public partial class DownConvert : Command
	{
		/// <summary>
		/// This applies only to facility entities that have subscripts and whose SinglePaperMode
		/// differs from SymbolSubscriptPaperMode. Each per-viewport subscript size is rescaled by
		/// that viewport's TransformScale: it is divided when the entity is in subscript paper mode
		/// and multiplied otherwise. For example, with a scale of 50, a size of 100 becomes 2 in
		/// paper mode, and 2 becomes 100 otherwise.
		/// </summary>
		private void ChangeSymbolSubscriptSize()
		{
			foreach (DbEntity entity in FindEntities(typeof(FacilityEntity)))
			{
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity == null) continue;

				if (facilityEntity.SymbolSubScriptCount <= 0) continue;
				if (facilityEntity.SinglePaperMode == facilityEntity.SymbolSubscriptPaperMode) continue;

				// The reference viewport is the current one, or else the first viewport with a
				// non-zero scale. The entity is skipped when no viewport has a non-zero scale.
				Viewport vp = CurrentViewport;
				if (vp == null || vp.TransformScale == 0)
				{
					foreach (Viewport vport in this.Viewports.Values)
					{
						if (vport.TransformScale == 0) continue;
						vp = vport;
						break;
					}
				}
				if (vp == null || vp.TransformScale == 0) continue;

				for (int index = 0; index < facilityEntity.SymbolSubScriptCount; ++index)
				{
					foreach (Viewport MatchedVP in Viewports.Values)
					{
						// Zero-scale viewports are skipped so the division below never divides by
						// zero.
						if (MatchedVP.TransformScale == 0) continue;

						if (facilityEntity.SymbolSubscriptPaperMode)
						{
							double sizeSub = facilityEntity.get_SymbolSubScriptSize(index, MatchedVP.ID);
							double sizeSub_Paper = sizeSub / MatchedVP.TransformScale;
							facilityEntity.set_SymbolSubScriptSize(index, MatchedVP.ID, sizeSub_Paper);
						}
						else
						{
							double sizeSub_Paper = facilityEntity.get_SymbolSubScriptSize(index, MatchedVP.ID);
							double sizeSub = MatchedVP.TransformScale * sizeSub_Paper;
							facilityEntity.set_SymbolSubScriptSize(index, MatchedVP.ID, sizeSub);
						}
					}
					// The common size is read from the reference viewport after its value has been
					// converted, so it reflects the new units.
					double size = facilityEntity.get_SymbolSubScriptSize(index, vp.ID);
					facilityEntity.SetSymbolSubScriptCommonSize(index, size, false);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Clears speaker settings on facility entities grouped under the "Speaker" aggregate key
		/// whose entity type is anything other than Facility.Machine.Speaker.
		/// </summary>
		private void ClearSpeakerOfUserPart()
		{
			foreach (DbEntity entity in FindEntities(typeof(FacilityEntity)))
			{
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity == null) continue;

				string type = "Facility.Machine.Speaker";
				if (facilityEntity.EntityType == type) continue;

				string key = "Speaker";
				if (facilityEntity.AggregateGroupKey != key) continue;
				facilityEntity.ClearSpeakerSetting();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Selects Support entities that are both FacilityEntity and PartsEntity. The language
		/// prefix is stripped from the sheet ID, and the result is compared against ten fixed sheet
		/// IDs.
		/// </summary>
		private void DeleteEntitiesForSupportTo2020SP1()
		{
			string sheetid;
			DbEntities FacilityEntities = new DbEntities();
			foreach (DbEntity entity in FindEntities(typeof(Support)))
			{
				FacilityEntity facilityEntity = entity as FacilityEntity;
				PartsEntity partsEntity = entity as PartsEntity;
				if (facilityEntity == null || partsEntity == null) continue;
				sheetid = PartsID.RemoveSheetIDLanguagePrifix(partsEntity.PartsSheetID);
				if (sheetid == "2-03-10-04-121"
					|| sheetid == "2-03-10-04-122"
					|| sheetid == "2-03-10-04-123"
					|| sheetid == "2-03-10-04-124"
					|| sheetid == "2-03-10-04-125"
					|| sheetid == "2-03-10-04-126"
					|| sheetid == "2-03-10-04-127"
					|| sheetid == "2-03-10-04-128"
					|| sheetid == "2-03-10-04-129"
					|| sheetid == "2-03-10-04-130")
				{
					FacilityEntities.Add(entity);
				}
			}
			DeleteEntities(FacilityEntities);
		}

		/// <summary>
		/// Deletes supports flagged IsSteelOfDactorType together with every SteelOfDactorType
		/// entity, all in one DeleteEntities call.
		/// </summary>
		private void DeleteEntitiesForDactor()
		{
			DbEntities DactorEntities = new DbEntities();
			foreach (DbEntity entity in FindEntities(typeof(Support)))
			{
				Support support = entity as Support;
				if (support != null && support.IsSteelOfDactorType)
				{
					DactorEntities.Add(entity);
				}
			}

			foreach (DbEntity entity in FindEntities(typeof(SteelOfDactorType)))
			{
				DactorEntities.Add(entity);
			}

			DeleteEntities(DactorEntities);
		}

		/// <summary>
		/// Walls, floors, ceilings, roofs and polyface solids are gathered, and each one is asked
		/// through IOpeningEdit to turn its circular openings into rectangles.
		/// </summary>
		private void OpeningCircleConvert()
		{
			DbEntities openingEntityes = new DbEntities();

			openingEntityes.Add(FindEntities(typeof(AWall)));
			openingEntityes.Add(FindEntities(typeof(AFloor)));
			openingEntityes.Add(FindEntities(typeof(ACeiling)));
			openingEntityes.Add(FindEntities(typeof(ARoof)));
			openingEntityes.Add(FindEntities(typeof(PolyfaceSolid)));

			foreach (DbEntity entity in openingEntityes)
			{
				IOpeningEdit opening = entity as IOpeningEdit;
				opening.OpeningCircleToRect();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Deletes electric-wire-symbol machines whose symbol data is of the circle-arrow or
		/// two-circle kind. Machines with no symbol data are kept.
		/// </summary>
		private void DeleteElectricWireSymbolTo2020SP1()
		{
			DbEntities machineEntities = new DbEntities();
			foreach (DbEntity entity in FindEntities(typeof(Machine)))
			{
				Machine machine = entity as Machine;
				if (machine != null && machine.IsElectricWireSymbol() == true)
				{
					if (machine.ElectricWireSymbolData == null) continue;

					if(machine.ElectricWireSymbolData.IsToCircleArrow() == true || machine.ElectricWireSymbolData.IsTwoCircles() == true) {
						machineEntities.Add(machine);
					}
				}
			}
			DeleteEntities(machineEntities);
		}

		private void DeleteSilencerTo2020SP1()
		{
			DbEntities silencerEntities = new DbEntities();
			foreach(DbEntity entity in FindEntities(typeof(Silencer)))
			{
				silencerEntities.Add(entity);
			}
			DeleteEntities(silencerEntities);
		}

		/// <summary>
		/// Joints are deleted when their PartsID matches the folder of either of these two PartsID
		/// values, as judged by IsEqualFolder_Original.
		/// </summary>
		private void DeleteJointTo2020SP1()
		{
			DbEntities jointEntities = new DbEntities();

			PartsID partsID1 = new PartsID("2-01-01-16-001", "150");
			PartsID partsID2 = new PartsID("2-01-01-16-001", "151");
			foreach (DbEntity entity in FindEntities(typeof(Joint)))
			{
				var joint = entity as Joint;
				if (joint != null)
				{
					if (partsID1.IsEqualFolder_Original(joint.PartsID) || partsID2.IsEqualFolder_Original(joint.PartsID))
					{
						jointEntities.Add(entity);
					}
				}
			}

			DeleteEntities(jointEntities);
		}

		private void LooseFlangeDownConvert()
		{
			// When the conversion table is null or empty, nothing is changed.
			PathConvertInfos infos = PartsSubSetCreateItem.GetLooseFlangePartsID2020SP1(true);
			if (infos != null && infos.Count > 0)
			{
				DeleteHiddenLinesByEveryTimeBackup = true;
				// Joints are grouped by container ID. If an ID resolves to a Container, that
				// container converts its own joints; otherwise each loose-flange joint in the
				// group is converted here.
				Dictionary<uint, DbEntities> entitis = Container.GetContainerEntities(FindEntities(typeof(Joint)));
				foreach (uint id in entitis.Keys)
				{
					Container container = FindEntity(id) as Container;
					if (container != null)
					{
						container.LooseFlangeDownConvertContainer(infos);
					}
					else
					{
						foreach (var e in entitis[id])
						{
							Joint joint = e as Joint;
							if (joint != null && joint.IsLooseFlange())
							{
								// The replacement ID is looked up in the table by the joint's
								// folder full ID.
								var id2 = new PartsID(infos[joint.PartsID.FolderFullID]);
								if (id2 != null && !id2.IsEmpty())
								{
									string sheetID = id2.SheetID;
									var sheet = this.Database.CachePartsSheets.GetPartsSheet(sheetID);
									// The new folder is registered in the cached parts sheet when
									// the sheet lacks it.
									if (sheet != null && !sheet.ContainsFolder(id2.FolderID))
									{
										sheet.Add(id2.FolderID, null);
									}
									// The old item ID is carried over, so only the sheet and
									// folder part of the joint's PartsID changes.
									id2.ItemID = joint.PartsID.ItemID;
									joint.PartsID = id2;
								}
							}
						}
					}
				}

				// The hidden-line backup flag is set only during the joint pass and is reset
				// before the subsets are converted.
				DeleteHiddenLinesByEveryTimeBackup = false;
				foreach (var e in FindEntities(typeof(PartsSubSet)))
				{
					PartsSubSet subset = e as PartsSubSet;
					if (subset != null && subset.IsPipe())
					{
						// Each pipe subset is backed up before its parts are converted.
						subset.Backup();
						subset.ConvertParts(infos);
					}
				}
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The runtime type is compared exactly, so subclasses of SteelPlate, Support, UBolt and
		/// BoltHole are not deleted.
		/// </summary>
		private void DeleteEntitiesForSupport()
		{
			DbEntities entities = new DbEntities();
			foreach (DbEntity entity in FindEntities())
			{
				Type type = entity.GetType();
				if (type == typeof(SteelPlate)
					|| type == typeof(Support)
					|| type == typeof(UBolt)
					|| type == typeof(BoltHole))
				{
					entities.Add(entity);
				}
			}
			DeleteEntities(entities);
		}

		private void DeleteInsertEntities()
		{
			DbEntities entities = FindEntities(typeof(Insert));
			DeleteEntities(entities);
		}

		/// <summary>
		/// For each entity with InsulationBasicNotDisp set, excluding exact SingleLine instances,
		/// the viewport list is inverted and the flag is cleared. The new list holds every non-bar
		/// viewport that was not in the old list. For example, with viewports 1, 2 and 3 and an old
		/// list of {2}, the new list is {1, 3}.
		/// </summary>
		private void ChangeInsulationDispViewportID()
		{
			foreach (DbEntity entity in this.Entities)
			{
				if (typeof(SingleLine) == entity.GetType())
				{
					continue;
				}
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity == null) continue;

				if (facilityEntity.InsulationBasicNotDisp)
				{
					// The old IDs are copied out before the list is cleared, because the clear
					// would otherwise empty the source being read.
					List<uint> oldIDs = new List<uint>();
					if (facilityEntity.InsulationDispViewportIDs != null)
					{
						foreach (uint id in facilityEntity.InsulationDispViewportIDs)
						{
							oldIDs.Add(id);
						}
					}
					facilityEntity.InsulationDispViewportIDClear();
					facilityEntity.InsulationBasicNotDisp = false;

					foreach (Viewport viewport in this.Viewports.Values)
					{
						if (!oldIDs.Contains(viewport.ID) && !viewport.IsViewportBar)
						{
							facilityEntity.InsulationDispViewportIDAdd(viewport.ID);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 2018 パイプ系列設定解除
		/// </summary>
		private void DeleteElPipeSeries2018()
		{
			uint subSetID1 = 0;
			uint purposeID1 = 0;

			PartsSubSet tmpSubSet;
			Purpose tmpPurpose;
			FacilityEntity tmpFacility;

			// Fills subSetID1 and purposeID1 by ref; these are the replacement IDs used below.
			GetElectricMaterial("ElThick", ref subSetID1, ref purposeID1, false, true);

			DbEntities tmpEntitis = new DbEntities();

			// Collects cable-pipe and flexible fixed-size pipe facilities (boxes excluded),
			// subsets of either kind, and cable-pipe purposes. Flexible fixed-size purposes are
			// not deleted; instead they are repointed to the replacement subset.
			foreach (DbEntity item in FindEntities())
			{
				tmpFacility = item as FacilityEntity;
				if (tmpFacility != null)
				{
					if (tmpFacility.IsElCablePipe() == true || tmpFacility.IsElFlexibleFixSizePipe() == true)
					{
						if (tmpFacility.IsElBox() == false)
						{
							tmpEntitis.Add(item);
						}
					}
				}
				else
				{
					tmpSubSet = item as PartsSubSet;
					if (tmpSubSet != null)
					{
						if (tmpSubSet.IsElCablePipe() == true || tmpSubSet.IsElFlexibleFixSizePipe() == true)
						{
							tmpEntitis.Add(item);
						}
					}
					else
					{
						tmpPurpose = item as Purpose;
						if (tmpPurpose != null)
						{
							if (tmpPurpose.IsElCablePipe() == true)
							{
								tmpEntitis.Add(item);
							}
							else if (tmpPurpose.IsElFlexibleFixSizePipe() == true)
							{
								tmpPurpose.SubSetID = subSetID1;
							}
						}
					}
				}
			}

			// Layers that refer by ID to a subset or purpose about to be deleted are switched to
			// the replacement IDs first, so no layer keeps a reference to a removed entity.
			foreach (DbEntity item in FindEntities(typeof(Layer)))
			{
				Layer tmpLayer = item as Layer;
				if (tmpEntitis.Contains(tmpLayer.PartsSubSetID) == true)
				{
					tmpLayer.PartsSubSetID = subSetID1;
				}
				if (tmpEntitis.Contains(tmpLayer.PurposeID) == true)
				{
					tmpLayer.PurposeID = purposeID1;
				}
			}

			DeleteEntities(tmpEntitis);
		}

		/// <summary>
		/// Deletes every zone whose entity type is Electric.Zone.BoardTerritory.
		/// </summary>
		private void DeleteBoardTerritory()
		{
			DbEntities entities = new DbEntities();
			foreach (DbEntity e in FindEntities(typeof(Zone)))
			{
				string windType = "Electric.Zone.BoardTerritory";
				if (e.EntityType == windType)
				{
					entities.Add(e);
				}
			}

			DeleteEntities(entities);

			// If a ZoneSetting entity exists, it is set from a clone of the drawing's zone setting
			// with the board-territory entry removed.
			ValleLia.Entities.General.ZoneSetting setting = FindEntity(typeof(ValleLia.Entities.General.ZoneSetting)) as ValleLia.Entities.General.ZoneSetting;
			if (setting != null)
			{
				ValleLia.Tools.ZoneSetting tmp = this.ZoneSetting.Clone();
				tmp.Remove("___BOARDTERRITORY___");
				setting.Set(tmp);
			}
			GC.KeepAlive(this);
		}
	}
}
