/*
 * Steps that bring a drawing's entities and settings down to the 2023 format, as private methods
 * of the partial DownConvert command. Each step walks the entities of one type through
 * get_Entities or FindEntities. It then either calls that entity's own conversion method, rewrites
 * linked text as the plain string it currently shows, or removes data by unlinking, resetting or
 * deleting. Steps that delete first gather their targets into a DbEntities collection and pass it
 * to DeleteEntities once the walk is finished. The steps share the command's document state: its
 * entities, CurrentViewport, ExternalReferenceSetting and Scenes.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using ExternalPropertySettings = ValleLia.Entities.Drawing.ExternalPropertySettings;
using FireCompartment = ValleLia.Entities.Architecture.FireCompartment;
using SmokeExhaustAreaSetting = ValleLia.Entities.Facility.SmokeExhaustAreaSetting;

namespace ValleLia.Commands.Drawing
{
	public partial class DownConvert : Command
	{
		#region 保守スペースとアクセスドアの紐づきを見直し

		/// <summary>
		/// 保守スペースとアクセスドアの紐づきを削除
		/// </summary>
		private void DeleteLinkageMaintenanceSpaceAccessDoor()
		{
			// For every cube-bend maintenance space, the "MaintenanceSpace" linkage is dropped if
			// any of its linked items resolves to an entity whose type is exactly the air volume
			// measurement port type.
			foreach(MaintenanceSpaceCubeBend mcs in get_Entities(typeof(MaintenanceSpaceCubeBend)))
			{
				foreach(LinkageItem li in mcs.GetLinkageItems())
				{
					// Linked IDs that no longer resolve to an entity return null and are skipped.
					DbEntity apm = FindEntity(li.ID);
					if(apm != null)
					{
						const string contains = "Facility.Joint.AirVolumeMeasurementPort";
						if( apm.EntityType == contains )
						{
							// The break stops the loop right after the linkage is changed, so the
							// loop never resumes over the altered linkage items.
							mcs.DeleteLinkageItem("MaintenanceSpace");
							break;
						}
					}
				}
			}

			// The same check as above, repeated for polyface-solid maintenance spaces.
			foreach(MaintenanceSpacePolyfaceSolid mcs in get_Entities(typeof(MaintenanceSpacePolyfaceSolid)))
			{
				foreach(LinkageItem li in mcs.GetLinkageItems())
				{
					DbEntity apm = FindEntity(li.ID);
					if(apm != null)
					{
						const string contains = "Facility.Joint.AirVolumeMeasurementPort";
						if( apm.EntityType == contains )
						{
							mcs.DeleteLinkageItem("MaintenanceSpace");
							break;
						}
					}
				}
			}

			// Only machines whose EntityType exactly equals the access door type are handled;
			// every other machine is skipped by the equality test.
			foreach(Machine apm in get_Entities(typeof(Machine)))
			{
				const string startsWith = "Facility.Machine.Accessdoor";
				if(apm.EntityType != startsWith){
					continue;
				}
				// Linked items are scanned in order. Items that are null, or that resolve to one
				// of the types listed below, are passed over. The first item that resolves to any
				// other type removes the "AccessDoor" linkage and ends the scan for this door.
				foreach(LinkageItem li in apm.GetLinkageItems())
				{
					DbEntity entity = FindEntity(li.ID);
					if(entity != null)
					{
						string name = entity.EntityType;
						switch(name)
						{
							case "Facility.Machine.Generator":
							case "Facility.Machine.CoolingTower":
							case "Facility.Machine.Fan":
							case "Facility.Machine.Pump":
							case "Facility.Machine.Mount":
							case "Facility.Machine.AHU":
							case "Facility.Machine.FCU":
							case "Facility.Machine.PAC":
							case "Facility.Machine.Tank":
							case "Facility.Machine.Sanitary":
							case "Facility.Machine.WaterParts":
							case "Facility.Machine.HotWaterHeater":
							case "Facility.Machine.GasMeter":
							case "Facility.Machine.FireParts":
							case "Facility.Header":
							case "Facility.UBolt.UBolt":
							case "Facility.Machine.MeterUnit":
							case "Facility.UserPart.Generator":
							case "Facility.UserPart.CoolingTower":
							case "Facility.UserPart.Fan":
							case "Facility.UserPart.Pump":
							case "Facility.UserPart.Mount":
							case "Facility.UserPart.AHU":
							case "Facility.UserPart.FCU":
							case "Facility.UserPart.PAC":
							case "Facility.UserPart.Tank":
							case "Facility.UserPart.Sanitary":
							case "Facility.UserPart.CollectingPipe":
							case "Facility.UserPart.WaterParts":
							case "Facility.UserPart.HotWaterHeater":
							case "Facility.UserPart.DrainParts":
							case "Facility.UserPart.GasParts":
							case "Facility.UserPart.GasMeter":
							case "Facility.UserPart.FireParts":
							case "Facility.UserPart.Filtration":
							case "Facility.UserPart.Header":
							case "Facility.UserPart.MachineFoundation":
							case "Facility.UserPart.Support":
							case "Facility.UserPart.HangerBolt":
							case "Facility.UserPart.MeterUnit":
							case "Facility.UserPart.RefrigerantPipeRack":
							case "Facility.UserPart.PipeCover":
							case "Facility.UserPart.PipeTrap":
							case "Facility.UserPart.DiffuserCircle":
							case "Facility.UserPart.DiffuserSquare":
							case "Facility.UserPart.MaintenanceSpace":
							case "Facility.UserPart.Etc":
							case "Facility.Machine.Luminaire":
							case "Facility.Machine.Outlet":
							case "Facility.Machine.Switch":
							case "Facility.Machine.ElectricalAppliances":
							case "Facility.UserPart.Luminaire":
							case "Facility.UserPart.Outlet":
							case "Facility.UserPart.Switch":
							case "Facility.UserPart.ElectricalAppliances":
							case "Facility.Machine.Switchboard":
							case "Facility.Machine.Transformer":
							case "Facility.Machine.ElectricGenerator":
							case "Facility.Machine.FireAlarmSystem":
							case "Facility.Machine.Speaker":
							case "Facility.UserPart.Switchboard":
							case "Facility.UserPart.Transformer":
							case "Facility.UserPart.ElectricGenerator":
							case "Facility.UserPart.FireAlarmSystem":
							case "Facility.UserPart.Speaker":
							case "Facility.Support.Support":
							{
								// Inside the switch, continue moves the inner foreach on to the
								// next linkage item, so listed machine and part types never
								// trigger removal.
								continue;
							}
							default:
							{
								// Any linked type not in the list above removes the access door
								// linkage.
								apm.DeleteLinkageItem("AccessDoor");
								break;
							}
						}
						// This is reached only from the default branch, after the linkage has been
						// removed, and it leaves the loop over the door's linkage items.
						break;
					}
					else
					{
						continue;
					}
				}
			}

			// Keeps the command object reachable until the loops have finished; the same call ends
			// most steps below.
			System.GC.KeepAlive(this);
		}

		#endregion

		#region ルート案内図

		/// <summary>
		/// ルート案内図文字の書式を2023形式に変換
		/// </summary>
		private void ConvertRouteInfomationTextTo2023()
		{
		    foreach (RouteInfomationText routeInfomationText in get_Entities(typeof(RouteInfomationText)))
		    {
		        // Each route guide text converts its own format string; this step only enumerates
		        // the texts.
		        routeInfomationText.ConvertOriginFormatTo2023();
		    }
            System.GC.KeepAlive(this);
		}
		#endregion

		#region 角度寸法の接辞を2023形式に変換

		/// <summary>
		/// 角度寸法の接辞を2023形式に変換
		/// </summary>
		private void ConvertAngleMeasureTo2023()
		{
			foreach (AngleMeasure angleMeasure in get_Entities(typeof(AngleMeasure)))
			{
				angleMeasure.ConvertAffixTo2023();
			}
			System.GC.KeepAlive(this);
		}

		#endregion

		#region 空調ドレン継手について

		/// <summary>
		/// 空調ドレン継手を変換し、所属するコンテナの連結情報を更新
		/// </summary>
		private void ConvertACDrainFittingTo2023()
		{
			// Collects only the joints for which ConvertACDrainFitting(true) reports that a
			// conversion happened.
			DbEntities dbEntities = new DbEntities();
			foreach (Joint j in get_Entities(typeof(Joint)))
			{
				if (j.ConvertACDrainFitting(true))
				{
					dbEntities.Add(j);
				}
			}
			if (dbEntities.Count > 0)
			{
				// Groups the converted joints by the ID of the container that holds them, so each
				// container updates its pipe chain once with all of its changed joints.
				Dictionary<uint, DbEntities> def = Container.GetContainerEntities(dbEntities);
				foreach (uint id in def.Keys)
				{
					// IDs that do not resolve to a Container are skipped.
					Container container = FindEntity(id) as Container;
					if (container != null)
					{
						container.UpdatePipeChainedItem(def[id], true);
					}
				}
			}
			System.GC.KeepAlive(this);
		}
		#endregion

		#region 文書設定を変更

		/// <summary>
		///	文書設定の異種接続の設定を変換
		/// </summary>
		private void ConvertDocumentSettingsTo2023()
		{
			foreach (DocumentSettings documentSettings in get_Entities(typeof(DocumentSettings)))
			{
				documentSettings.ConvertDifferentConnections(true);
			}
			System.GC.KeepAlive(this);
		}
		#endregion

		#region 文字列中エンティティ属性リンク見直し
		/// <summary>
		/// 全ての文字列中エンティティ属性リンクを見直す
		/// </summary>
		private void ConvertEntityLinkedExternalPropertyTo2023()
		{
			List<RouteInfomationText> routeInfomationList = new List<RouteInfomationText>();
			List<MachineNumberLinked> machineNumberList = new List<MachineNumberLinked>();
			foreach (CommonEntity current in get_Entities(typeof(CommonEntity)))
			{
				// These are exact type comparisons, so subclasses of Text, RouteInfomationText or
				// MachineNumberLinked take none of these branches.
				if (current.GetType() == typeof(Text))
				{
					((Text)current).ConvertEntityLinkedExternalPropertyTo2023();
				}
				else if (current.GetType() == typeof(RouteInfomationText))
				{
					RouteInfomationText routeText = (RouteInfomationText)current;
					// Only route texts that contain an entity with an external property are
					// converted.
					if (routeText.ContainsEntityWithExternalProperty(false))
					{
						routeInfomationList.Add(routeText);
					}
				}
				else if (current.GetType() == typeof(MachineNumberLinked))
				{
					MachineNumberLinked machineNumber = (MachineNumberLinked)current;
					if (machineNumber.IsExternalPropertyLinking(false))
					{
						machineNumberList.Add(machineNumber);
					}
				}
			}
			DbEntities dbEntities = new DbEntities();
			foreach (RouteInfomationText routeInfomationText in routeInfomationList)
			{
				DbEntities converted = new DbEntities();
				// New entities are created on the text's own drawing surface, or on the current
				// viewport when the text has no owner surface.
				IDrawingSurface drawingSurface = routeInfomationText.OwnerDrawingSurface;
				if (drawingSurface == null)
				{
					drawingSurface = CurrentViewport;
				}
				// ConvertRouteInfomationTextToGeneral fills converted with the new general
				// entities. The original text is queued for deletion only when at least one entity
				// was produced, so a text that yields nothing is kept.
				ConvertRouteInfomationTextToGeneral(drawingSurface, routeInfomationText, converted);
				if (converted.Count > 0)
				{
					dbEntities.Add(routeInfomationText);
				}
			}
			foreach (MachineNumberLinked machineNumberLinked in machineNumberList)
			{
				IDrawingSurface drawingSurface = machineNumberLinked.OwnerDrawingSurface;
				if (drawingSurface == null)
				{
					drawingSurface = CurrentViewport;
				}
				// The same rule applies to linked machine numbers: the original is deleted only if
				// its conversion returned one or more entities.
				if (ConvertMachineNumberLinkedToGeneral(drawingSurface, machineNumberLinked).Count > 0)
				{
					dbEntities.Add(machineNumberLinked);
				}
			}
			// All originals are deleted in one call, after both lists have been processed.
			DeleteEntities(dbEntities);
		}
		#endregion

		#region 外部属性設定
		/// <summary>
		///	外部属性設定を2023形式に変換
		/// </summary>
		private void ConvertExternalPropertyTo2023()
		{
			foreach (ExternalPropertySettings externalPropertySettings in get_Entities(typeof(ExternalPropertySettings)))
			{
				externalPropertySettings.DownConvertExternalPropertySettingsTo2023();
			}
			System.GC.KeepAlive(this);
		}
		#endregion
		#region セル名連動全て一般文字列にする
		/// <summary>
		/// Turns tables and route guide texts that use cell-name linkage into plain entities and
		/// deletes the originals. Texts that carry such linkage are reduced to their current string
		/// instead.
		/// </summary>
		private void ConvertCellNameLinkToGeneralTo2023()
		{
			DbEntities deletions = new DbEntities();

			foreach (DbEntity oldChart in FindEntities(typeof(CellList)))
			{
				// FindEntities is asked for CellList, but only entries that are also Chart are
				// converted and deleted; any other CellList is left as it is.
				if(oldChart is Chart chart)
				{
					List<DbEntities> groups = new List<DbEntities>();
					// ConvertToChartEntity fills groups with the entity sets it creates. Each
					// non-null set is then made into a group, and the chart is deleted whatever
					// the number of sets.
					chart.ConvertToChartEntity(groups);
					foreach(var entities in groups)
					{
						if(entities != null)
						{
							Grouping(entities);
						}
					}

					deletions.Add(chart);
				}
			}

			foreach (DbEntity oldRouteInfomationText in FindEntities(typeof(RouteInfomationText)))
			{
				if(oldRouteInfomationText is RouteInfomationText routeInfomationText)
				{
					// Unlike the external property step above, the original route text is deleted
					// here even when its conversion produced no entities.
					if(routeInfomationText.ContainsCellNamePropertiesAndCell2024())
					{
						DbEntities result = new DbEntities();
						IDrawingSurface target = routeInfomationText.OwnerDrawingSurface;
						if (target == null)
						{
							target = CurrentViewport;
						}
						ConvertRouteInfomationTextToGeneral(target, routeInfomationText, result);

						deletions.Add(routeInfomationText);
					}
				}
			}

			foreach (DbEntity oldText in FindEntities(typeof(Text)))
			{
				if(oldText is Text text)
				{
					if(text.ContainsCellNamePropertiesAndCell2024())
					{
						// Replacing the format with the current rendered string removes every
						// embedded link while keeping the visible text.
						string def = text.String;
						text.StringFormat = def;
					}
				}
			}
			// DeleteEntities is called only when something was collected.
			if(deletions.Count > 0)
			{
				DeleteEntities(deletions);
			}
		}
		#endregion


		#region ダイフューザーのフレームを2023形式に変換

		/// <summary>
		/// ダイフューザーのフレームを2023形式に変換
		/// </summary>
		private void ConvertDiffuserFrameTo2023()
		{
		    foreach (Diffuser diffuser in get_Entities(typeof(Diffuser)))
		    {
		        diffuser.ConvertFrameTo2023();
		    }
		    System.GC.KeepAlive(this);
		}
		#endregion

		#region ダクト継手の端部補強を2023形式に変換

		/// <summary>
		/// ダクト継手の端部補強を2023形式に変換
		/// </summary>
		private void ConvertEdgeWovenWireTo2023()
		{
		    foreach (DuctJoint ductJoint in get_Entities(typeof(DuctJoint)))
		    {
		        ductJoint.DownConvertEdgeWovenWireTo2023();
		    }
		    System.GC.KeepAlive(this);
		}
		#endregion

		#region 耐火区画の区分け見直し

		/// <summary>
		/// 耐火区画の区分けを旧区分けに置き換え
		/// </summary>
		/// <remarks>
		/// <para>対象の区分けの耐火区画は旧区分けに置き換え、元の区分けの名称を引き継ぐ。</para>
		/// </remarks>
		private void ConvertFireCompartmentTo2023()
		{
			// Looks up the FireCompartmentDivisionType value list once, for use as the name source
			// for every compartment below.
			DbEntities fireCompartmentEntities = FindEntities(typeof(FireCompartment));
			ValueList valueList = Application.ValueLists["FireCompartmentDivisionType"];

			foreach (DbEntity item in fireCompartmentEntities)
			{
				FireCompartment fireCompartment = item as FireCompartment;
				if (fireCompartment != null)
				{
					// All four enduring division types are mapped to the same old division,
					// OldEnduring_Qurter. The compartment keeps the name of its original division,
					// looked up in the value list by that division's string. For example, an
					// Enduring_Half compartment becomes OldEnduring_Qurter and is named with the
					// value list entry for "Enduring_Half".
					if (fireCompartment.DivisionTypeName == FireCompartmentDivisionType.Enduring_Qurter
						|| fireCompartment.DivisionTypeName == FireCompartmentDivisionType.Enduring_Half
						|| fireCompartment.DivisionTypeName == FireCompartmentDivisionType.Enduring_ThreeQuarter
						|| fireCompartment.DivisionTypeName == FireCompartmentDivisionType.Enduring_Hour)
					{
						fireCompartment.SetDivisionTypeAndName(FireCompartmentDivisionType.OldEnduring_Qurter, valueList.get_NameOfValue(fireCompartment.DivisionTypeName.ToString()));
					}
				}
			}
			System.GC.KeepAlive(this);
		}

		#endregion

		#region 室明細書への属性リンクしている文字の変更
		/// <summary>
		/// 室明細書への属性リンクしている文字を一般文字列に変更し、室明細書を削除
		/// </summary>
		private void ConvertRoomSpecificationTo2023()
		{
			foreach (Text text in get_Entities(typeof(Text)))
			{
				// The format is split into components. If any component's PropertyID starts with
				// "RoomSpecificationText.", the whole format is replaced by the string the text
				// currently shows. The break avoids looking further at the components of a format
				// that has just been replaced.
				foreach (StringConvert.FormatComponent item in StringConvert.DivStringFormat(text.StringFormat))
				{
					if (item.PropertyID != null && item.PropertyID.StartsWith("RoomSpecificationText."))
					{
						text.StringFormat = text.String;
						break;
					}
				}
			}

			// Texts are flattened before the room specifications are deleted, so text.String is
			// read while its linked source still exists.
			DbEntities entities = new DbEntities();
			foreach (DbEntity item in FindEntities(typeof(RoomSpecification)))
			{
				entities.Add(item);
			}
			DeleteEntities(entities);

		}
		#endregion

		#region エルラックの計測リンクを外す

		/// <summary>
		/// エルラックの計測リンクを2023形式に変換
		/// </summary>
		private void ConvertElRackTo2023()
		{
		    foreach (ElRack elRack in get_Entities(typeof(ElRack)))
		    {
		        elRack.DownConvertRemovetMeasureLinkTo2023();
		    }
		    System.GC.KeepAlive(this);
		}
		#endregion

		#region 排煙区画設定の削除
		/// <summary>
		/// 排煙区画設定の削除
		/// </summary>
		private void ConvertSmokeExhaustAreaSettingTo2023()
		{
			// Every diffuser on a smoke exhaust edge has its area ID reset to 0, which clears its
			// link to any smoke exhaust area.
			foreach (EntityKey key in Document.GetSmokeExhaustEdgeEntityKeys())
			{
				ISmokeExhaustDiffuser smokeExhaustDiffuser = FindEntity(key) as ISmokeExhaustDiffuser;
				if (smokeExhaustDiffuser != null)
				{
					smokeExhaustDiffuser.SmokeExhaustAreaID = 0u;
				}
			}
			// Only one smoke exhaust area setting is looked up by type and deleted; nothing is
			// done when there is none.
			SmokeExhaustAreaSetting smokeExhaustAreaSetting = FindEntity(typeof(SmokeExhaustAreaSetting)) as SmokeExhaustAreaSetting;
			if (smokeExhaustAreaSetting != null)
			{
				smokeExhaustAreaSetting.Delete();
			}
			System.GC.KeepAlive(this);
		}
		#endregion

		#region 梁貫通指示の削除

		/// <summary>
		/// 梁貫通指示の削除
		/// </summary>
		private void DeleteInterferenceBeamPenetrationArea()
		{
			DbEntities dbEntities = new DbEntities();
			foreach (DbEntity item in FindEntities(typeof(InterferenceBeamPenetrationArea)))
			{
				// The cast guards against FindEntities returning entries that are not beam
				// penetration areas; only real ones are queued for deletion.
				InterferenceBeamPenetrationArea interferenceBeamPenetrationArea = item as InterferenceBeamPenetrationArea;
				if (interferenceBeamPenetrationArea != null)
				{
					dbEntities.Add(interferenceBeamPenetrationArea);
				}
			}
			DeleteEntities(dbEntities);
		}
		#endregion

		#region 折れ線のルート案内図文字を削除

		/// <summary>
		/// 折れ線のルート案内図文字を削除
		/// </summary>
		private void DeletePolylineRouteInformationTexts()
		{
			DbEntities dbEntities = new DbEntities();
			foreach (RouteInfomationText item in get_Entities(typeof(RouteInfomationText)))
			{
				// Only route guide texts drawn as polylines are deleted; all other route texts are
				// kept.
				if (item.Polyline)
				{
					dbEntities.Add(item);
				}
			}
			DeleteEntities(dbEntities);
		}
		#endregion

		#region ウェッジの属性の Y システム装置名称を削除
		/// <summary>
		/// ウェッジの属性の `Y システム装置名称` を削除
		/// </summary>
		private void ClearFabricateForWedge()
		{
			foreach (FacilityEntity item in get_Entities(typeof(FacilityEntity)))
			{
				// Fabrication data is cleared only for wedges that have a non-empty Y systematic
				// name under the Default numbering type. The name is tested first, so IsWedge is
				// not called for items without one.
				if (!string.IsNullOrEmpty(item.get_YSystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Default)) && item.IsWedge())
				{
					item.ClearFabricate();
				}
			}
			System.GC.KeepAlive(this);
		}
		#endregion

		#region ダクト切断寸法一覧表削除

		/// <summary>
		/// ダクト切断寸法一覧表削除
		/// </summary>
		private void ConvertSubsetDuctCutLengthListDelete()
		{
		    foreach (PartsSubSet partsSubSet in get_Entities(typeof(PartsSubSet)))
		    {
		        // Each parts subset removes its own duct cut length list through its 2022
		        // down-conversion method.
		        partsSubSet.EntityDownConvertTo2022();
		    }
		    System.GC.KeepAlive(this);
		}

		#endregion

		#region IFCの外部参照設定を削除
		/// <summary>
		/// 外部参照設定
		/// </summary>
		/// <remarks>
		/// <para>Ifc外部参照設定の削除</para>
		/// </remarks>
		private void DeleteIfcExternalReferenceSettings()
		{
			int i;
			List<int> indexes = new List<int>();
			// The first pass only records the indexes of IFC reference entries; null entries are
			// skipped.
			for (i = 0; i < this.ExternalReferenceSetting.Count; i++)
			{
				ExternalReferenceSetting.Item item = this.ExternalReferenceSetting[i];
				if (item != null && item.IsIfcFile)
				{
					indexes.Add(i);
				}
			}
			// Indexes are removed from the highest down, so each removal leaves the lower indexes
			// still to be removed unchanged. For example, with IFC entries at 1 and 3, index 3 is
			// removed first and then index 1. Removing 1 first would shift the entry at 3 to
			// position 2.
			for (i = indexes.Count - 1; i >= 0; i--)
			{
				this.ExternalReferenceSetting.Remove(indexes[i]);
			}
			System.GC.KeepAlive(this);
		}

		#endregion

		#region 冷媒サイズ呼び名を含むルート案内図文字を削除
		/// <summary>
		/// 冷媒サイズ呼び名を含むルート案内図文字を削除
		/// </summary>
		private void DeleteRefrigerantSizeNameSeriesRouteInformationTexts()
		{
			DbEntities deletions = new DbEntities();
			foreach (RouteInfomationText routeInfomationText in get_Entities(typeof(RouteInfomationText)))
			{
				if (routeInfomationText.ContainsRefrigerantSizeName2023() || routeInfomationText.ContainsRefrigerantSizeNameInCircle())
				{
					deletions.Add(routeInfomationText);
				}
			}
			DeleteEntities(deletions);
		}

		#endregion

		#region CGシーンの2番目以降の視点を削除
		/// <summary>
		/// シーン情報２以降の削除
		/// </summary>
		private void DeleteCGSceneSecondViewpoints()
		{
			foreach (Scene scene in Scenes)
			{
				// Walks from the end down to index 1, so only the first viewpoint is kept. With
				// three viewpoints, index 2 is removed and then index 1.
				for (int i = scene.Viewpoints.Count - 1; i >= 1; i--)
				{
					scene.Viewpoints.RemoveAt(i);
				}
				// The current viewpoint is set back to index 0, the one viewpoint that remains.
				scene.Viewpoints.CurrentIndex = 0;
			}
			System.GC.KeepAlive(this);
		}
		#endregion


		#region CGシーンの初期化

		/// <summary>
		/// CGシーンを既定値に戻し、視点を全て削除
		/// </summary>
		private void ClearCGSceneViewpoints()
		{
			foreach (Scene scene in Scenes)
			{
				// Every scene property that has a default (targets, view, transparency modes,
				// layer opacities, markup and cut planes) is reset to that default before the
				// viewpoints are cleared.
				scene.TargetEntityIDs = scene.DefaultTargetEntityIDs;
				ShadingView shadingView1 = scene.DefaultView;
				scene.View = shadingView1;
				scene.AlphaMode = scene.DefaultAlphaMode;
				scene.AlphaOfResistCoverMode = scene.DefaultAlphaOfResistCoverMode;
				scene.AlphaOfInsulationWrapMode = scene.DefaultAlphaOfInsulationWrapMode;
				scene.AlphaOfCoverMode = scene.DefaultAlphaOfCoverMode;
				scene.LayerOpacities = scene.DefaultLayerOpacities;
				scene.ExternalLayerOpacities = scene.DefaultExternalLayerOpacities;
				scene.MarkupItems = scene.DefaultMarkupItems;
				scene.CutPlaneSettings = scene.DefaultCutPlaneSettings;
				// This loop ends at index 0, unlike DeleteCGSceneSecondViewpoints, so every
				// viewpoint is removed.
				for (int i = scene.Viewpoints.Count - 1; i >= 0; i--)
				{
					scene.Viewpoints.RemoveAt(i);
				}
				// The current index is set to 0 even though the viewpoint list is now empty.
				scene.Viewpoints.CurrentIndex = 0;
			}
			System.GC.KeepAlive(this);
		}
		#endregion
	}

}
