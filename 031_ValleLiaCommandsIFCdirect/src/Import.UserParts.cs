/*
 * Turns shapes built from imported IFC elements into project entities. CreateUserPart merges the
 * fixture-category entities built for one element into a single UserPart. Their primitives are
 * moved to its base point and rotated into its plane. It then reuses a parts item stored earlier
 * under the same class key when the geometry matches, or creates and registers a new one.
 * SetArchitectureEntity sorts created entities into envelope, door, window and opening lists and
 * counts them per layer. GetShapeData reads and fills the void-relation cache through
 * GetIfcRelVoidsItems, falling back to the element's own shape. SetupAutoEnvelope and
 * SetFloorHeight prepare envelopes and floor heights from importSettings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Databases;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.IFCdirect
{
	public partial class Import : DWGdirect.Import
	{
		/// <summary>
		/// Consumes every fixture entity in createEntities that can produce primitives and appends
		/// one UserPart carrying all their primitives in its place; when no such entity exists the
		/// list is left as it was.
		/// </summary>
		private void CreateUserPart(CreateEntityList createEntities, IfcEntity ifcEntity)
		{
			IfcEntity targetIfcEntity = null;
			List<UserPartsItem> userPartsItems = null;
			PartsItem partsItem = null;

			Entity entity;
			EntityInfo entityInfo;
			ICreatePrimitiveList iCreatePrimitiveList;
			PrimitiveList primitiveList;
			Primitive primitive;
			List<Entity> deleteEntities = new List<Entity>();
			string baseFloorName = "";
			// Set once, so layer, pen, paint and CG color come from the first qualifying fixture
			// and later fixtures do not overwrite them.
			bool first = false;
			uint destLayerID = 0u;
			short destColor = 0;
			short destPattern = 0;
			short destWidth = 0;
			uint destCGColor = 0u;
			PaintFlags destPaint = PaintFlags.ByLayer;
			PrimitiveList userPartsPrimitiveList = new PrimitiveList();
			foreach (Entity copyEntity in createEntities)
			{
				entity = copyEntity;
				entityInfo = Application.EntityInfos[entity.EntityType];
				if (entityInfo != null && entityInfo.CategoryType == EntityInfo.CategoryTypes.Fixture)
				{
					iCreatePrimitiveList = entity as ICreatePrimitiveList;
					if (iCreatePrimitiveList != null)
					{
						primitiveList = iCreatePrimitiveList.CreatePrimitiveList();
						if (primitiveList != null)
						{
							foreach (var item in primitiveList)
							{
								primitive = item;
								if (primitive != null)
								{
									// Style is zeroed and paint set to ByLayer on each primitive,
									// so the primitives carry no pen, pattern, hatch or CG color
									// of their own; the UserPart takes those from the first
									// fixture below.
									primitive.SetPenColor(0);
									primitive.SetPenWidth(0);
									primitive.SetPenPattern(0);
									primitive.SetHatchStyle(0);
									primitive.SetCGColor(0u);
									primitive.HL_NoneCrossLineMeshInEntity = true;
									primitive.Paint = PaintFlags.ByLayer;
									userPartsPrimitiveList.Add(primitive);
								}
							}
						}
						// The base floor comes from the first fixture that has one enabled and
						// non-empty.
						if (entity.EnabledBaseFloor && string.IsNullOrEmpty(baseFloorName))
						{
							baseFloorName = entity.BaseFloor;
						}
						if (first == false)
						{
							destLayerID = entity.LayerID;
							destColor = entity.PenColor;
							destPattern = entity.PenPattern;
							destWidth = entity.PenWidth;
							destPaint = entity.Paint;
							destCGColor = entity.CGColor;
							first = true;
						}
						deleteEntities.Add(entity);
						// Removal from createEntities waits for the second loop, so the list being
						// enumerated is not changed inside its own foreach.
						entity.Delete();
					}
				}
			}
			if (deleteEntities.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}
			foreach (var item in deleteEntities)
			{
				createEntities.Remove(item);
			}

			// Fixed alignment: scale 1, X axis as direction, Z axis as normal.
			PartsAlignmentInfo partsAlignmentInfo = new PartsAlignmentInfo();
			partsAlignmentInfo.Scale = 1.0;
			Point vector = Point.XVector;
			partsAlignmentInfo.Vector = vector;
			Point normal = Point.ZVector;
			partsAlignmentInfo.Normal = normal;

			var userParts = (UserPart)CreateEntity(typeof(UserPart));
			userParts.LayerID = destLayerID;
			userParts.PenColor = destColor;
			userParts.PenPattern = destPattern;
			userParts.PenWidth = destWidth;
			userParts.CGColor = destCGColor;
			userParts.Paint = destPaint;
			userParts.PartsAlignmentInfo = partsAlignmentInfo;
			userParts.BaseFloorName = baseFloorName;
			// The base point is reset from the IFC element and then corrected from the primitives;
			// the loop below relies on the corrected point. A base point of (100,50,0) moves a
			// primitive at (101,50,0) to (1,0,0), and it is then rotated into the part's plane.
			ResetMachineBasePoint(ifcEntity, userParts, null);
			CorrectMachineBasePoint(userPartsPrimitiveList, userParts);
			var basePoint = userParts.BasePoint;
			var vec = userParts.Vector;
			var convMatrix = Matrix.ToPlane(userParts.Normal, vec);

			var anotherPartsDictionary = new Dictionary<string, Part>();
			for (int i = 0; i < userPartsPrimitiveList.Count; i++)
			{
				var prim = userPartsPrimitiveList[i];
				var v = -basePoint;
				prim.Move(v);
				prim.Rotate(convMatrix);
			}
			// The lookup key is the element class, with the related type class appended after "|"
			// when importSettings maps one, so elements of one class but different types keep
			// separate caches.
			importSettings.TypeClassEntity.TryGetValue(ifcEntity.P21ID, out targetIfcEntity);
			string UserPartsKeyEntityClass = ifcEntity.EntityClass;
			if (targetIfcEntity != null)
			{
				var separator = "|";
				UserPartsKeyEntityClass += separator + targetIfcEntity.EntityClass;
			}
			if (UserPartsItems.TryGetValue(UserPartsKeyEntityClass, out userPartsItems))
			{
				// Matching tolerance is 0.1 unless debug mode supplies its own.
				var epsilon = 0.1;
				var debugMode = importSettings;
				if (debugMode.DebugMode)
				{
					epsilon = debugMode.DebugUserPartEpsilon;
				}
				foreach (var userPartsItem in userPartsItems)
				{
					var primitives = userPartsItem.PrimitiveList;
					// A stored item matches only when both lists are the same size and each stored
					// primitive consumes a different near primitive from a copy of the new list.
					// With three on each side, one stored primitive finding nothing leaves one in
					// the copy and no match. If several items match, the last one wins.
					if (primitives.Count == userPartsPrimitiveList.Count)
					{
						var temp = new PrimitiveList();
						temp.AddRange(userPartsPrimitiveList);
						for (int i = 0; i < primitives.Count; i++)
						{
							var storedPrimitive = primitives[i];
							for (int j = 0; j < temp.Count; j++)
							{
								if (temp[j].IsNear(storedPrimitive, epsilon))
								{
									temp.RemoveAt(j);
									break;
								}
							}
						}
						if (temp.Count == 0)
						{
							partsItem = userPartsItem.PartsItem;
						}
					}
				}
			}
			string name1 = ifcEntity.GetString("Name");
			string entityClass;
			// The EntityIDs value is split on "|". With a second field "Lamp" and class
			// IfcFlowTerminal the label is "Lamp(IfcFlowTerminal)"; an empty second field uses a
			// fixed prefix; no "|" leaves the bare class name.
			if (importSettings.EntityIDs.TryGetValue(ifcEntity.EntityClass, out string eid))
			{
				string[] eids = eid.Split('|');
				if (eids.Length > 1)
				{
					if (string.IsNullOrEmpty(eids[1]))
					{
						entityClass = "その他(" + ifcEntity.EntityClass + ")";
					}
					else
					{
						entityClass = eids[1] + "(" + ifcEntity.EntityClass + ")";
					}
				}
				else
				{
					entityClass = ifcEntity.EntityClass;
				}
			}
			else
			{
				entityClass = ifcEntity.EntityClass;
			}
			string entityClass2;
			string name2;
			if (targetIfcEntity != null)
			{
				entityClass2 = targetIfcEntity.EntityClass;
				name2 = targetIfcEntity.GetString("Name");
			}
			else
			{
				entityClass2 = ifcEntity.EntityClass;
				name2 = ifcEntity.GetString("Name");
			}
			// name1 is blanked when it equals name2, so the same text is not stored twice; an
			// empty name2 then falls back to the class label.
			if (name2 == name1)
			{
				name1 = "";
			}
			if (string.IsNullOrEmpty(name2))
			{
				name2 = entityClass;
			}

			LightDistributionData lightDistributionData = null;
			PartsSheets lightSheet = null;

			// Light distribution data comes from the pending key when user parts are being
			// created, and from the element's property sets otherwise.
			if (this.isCreateUserParts)
			{
				if (LpLightDistributionDatas.ContainsKey(this.lpUniqueKey))
				{
					lightDistributionData = LpLightDistributionDatas[this.lpUniqueKey];
				}
			}
			else
			{
				IfcPropertySets dictionary = null;
				if (importSettings.EntityProperties.TryGetValue(ifcEntity.P21ID, out dictionary))
				{
					TryGetLightDistributionDataByPsetLorvolin(dictionary, ref lightDistributionData);
				}
			}

			// A new parts item is built only when no cached geometry matched; it is then
			// registered under the key so later identical elements reuse it.
			if (partsItem == null)
			{
				if (lightDistributionData != null)
				{
					if (this.isCreateUserParts)
					{
						// The sheet is read-only common when shared, editable common otherwise,
						// and its ID comes from the light data; this is the only path that sets
						// lightSheet, which the save step below depends on.
						lightSheet = new PartsSheets();
						if (this.isCreateSharingParts)
						{
							lightSheet.FileType = PartsSheetFileTypes.ReadOnlyCommon;
						}
						else
						{
							lightSheet.FileType = PartsSheetFileTypes.EditCommon;
						}
						partsItem = lightSheet.CreateUserParts(lightDistributionData.UserPartsSheetID, false);
					}
					else
					{
						partsItem = CachePartsSheets.CreateUserParts(GUID.NewID, true);
					}
					// The item name falls back from Name2 to Name1 to Name3, then to "Item".
					string partsCode = lightDistributionData.Name2;
					if (string.IsNullOrEmpty(partsCode))
					{
						partsCode = lightDistributionData.Name1;
					}
					if (string.IsNullOrEmpty(partsCode))
					{
						partsCode = lightDistributionData.Name3;
					}
					if (string.IsNullOrEmpty(partsCode))
					{
						partsCode = "Item";
					}
					partsItem.PropertyDatasReferrer.SetData("IsAggregate", "True", "", PartsDataTypes.Boolean);
					partsItem.PropertyDatasReferrer.SetData("名称", lightDistributionData.Name2, "", PartsDataTypes.String130);
					partsItem.PropertyDatasReferrer.SetData("型番", lightDistributionData.Name1, "", PartsDataTypes.String130);
					partsItem.PropertyDatasReferrer.SetData("メーカー名", "パナソニック株式会社", "", PartsDataTypes.String130);
					partsItem.PropertyDatasReferrer.SetData("電気_負荷容量[kW]", (lightDistributionData.All_Wat / 1000.0).ToString(), "", PartsDataTypes.Boolean);
					partsItem.PropertyDatasReferrer.SetData("UseElLoadCapacityW", "TRUE", "", PartsDataTypes.Boolean);
					partsItem.PropertyDatasReferrer.SetData("Lp_Key", lightDistributionData.UniqueKey, "", PartsDataTypes.Boolean);
					partsItem.PropertyDatasReferrer.SetData("Lp_Maker", "パナソニック株式会社", "", PartsDataTypes.Boolean);
					partsItem.PropertyDatasReferrer.SetData("Lp_ProtectData", "True", "", PartsDataTypes.Boolean);
					partsItem.StemCategoryCode = "40300000000000";
					partsItem.ItemName = partsCode;
					partsItem.PartsCode = lightDistributionData.Name1;
					// Registered by full ID and sheet revision joined with a backslash.
					AddPartsItemToTemporary(partsItem.FullID + "\\" + partsItem.SheetRevisionID);
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroupKey", "Luminaire", "", PartsDataTypes.Boolean);
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroup1", "パナソニック", "", PartsDataTypes.Boolean);
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroup2", lightDistributionData.Name3, "", PartsDataTypes.Boolean);
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroup3", lightDistributionData.Name2, "", PartsDataTypes.Boolean);
				}
				else
				{
					partsItem = CachePartsSheets.CreateUserParts(GUID.NewID, true);
					partsItem.PropertyDatasReferrer.SetData("IsAggregate", "True", "", PartsDataTypes.Boolean);
					partsItem.PropertyDatasReferrer.SetData("名称", name2, "", PartsDataTypes.String130);
					partsItem.PropertyDatasReferrer.SetData("型番", name1, "", PartsDataTypes.String130);
					partsItem.ItemName = entityClass;
					AddPartsItemToTemporary(partsItem.FullID + "\\" + partsItem.SheetRevisionID);
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroupKey", "Etc", "", PartsDataTypes.Boolean);
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroupKey", "Etc", "", PartsDataTypes.Boolean);
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroup1", entityClass, "", PartsDataTypes.Boolean);
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroup2", entityClass2, "", PartsDataTypes.Boolean);
					var name3 = "";
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroup3", name3, "", PartsDataTypes.Boolean);
				}
				// Each primitive becomes a 3D-only Part keyed "Prim(0)", "Prim(1)" and so on, and
				// the combined mask becomes the ViewType; with no primitives the mask stays 0.
				Part.ViewMaskFlags viewMask = 0;
				for (int i = 0; i < userPartsPrimitiveList.Count; i++)
				{
					var part = new Part();
					part.Primitive = userPartsPrimitiveList[i];
					part.ViewMask = Part.ViewMaskFlags.View3D;
					anotherPartsDictionary["Prim(" + i + ")"] = part;
					viewMask |= part.ViewMask;
				}
				partsItem.Parts = anotherPartsDictionary;
				partsItem.PropertyDatasReferrer.SetData("ViewType", viewMask.ToString(), "", PartsDataTypes.Boolean);
				if (userPartsItems == null)
				{
					userPartsItems = new List<UserPartsItem>();
					this.UserPartsItems[UserPartsKeyEntityClass] = userPartsItems;
				}
				var userPartsItem2 = new UserPartsItem();
				userPartsItem2.PartsItem = partsItem;
				// The stored list is the same list already moved and rotated into local
				// coordinates, which is the form later matches compare against.
				userPartsItem2.PrimitiveList = userPartsPrimitiveList;
				userPartsItems.Add(userPartsItem2);
			}

			PartsDatas partsDatas = new PartsDatas();
			partsDatas.SetDatas(partsItem.PropertyDatasReferrer);
			var ifcInformation = ifcFile.GetIfcInformation(ifcEntity, true, false, importSettings.DebugPsetAll);
			ifcInformation.IsAutoSelect = false;
			foreach (var item in ifcInformation.PropertySet)
			{
				bool single = item.Count == 1;
				for (int i = 0; i < item.Count; i++)
				{
					var partsData = new PartsData();
					partsData.Key = item.ItemName + "　（" + item.PsetName + "）";
					partsData.Value = item[i];
					partsData.Unit = "";
					partsData.Type = PartsDataTypes.String130;
					if (!single)
					{
						partsData.Key = partsData.Key + "_" + (i + 1);
					}
					partsDatas.SetData(partsData);
				}
			}
			partsDatas.SetData("備考", "", "", PartsDataTypes.String130);
			userParts.EntityTypeName = partsItem.ParentFolder.EntityTypeName;
			userParts.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
			userParts.SetPropertiesCache(partsDatas);
			userParts.PartsCode = "";
			// Name and class parameters are set on the entity only when there is no light
			// distribution data.
			if (lightDistributionData != null)
			{
				userParts.IsEmergencyLighting = lightDistributionData.EmergencyLighting;
			}
			else
			{
				userParts.SetParameter("名称", name2);
				userParts.SetParameter("型番", name1);
				userParts.SetParameter("AggregateGroup1", entityClass);
				userParts.SetParameter("AggregateGroup2", entityClass2);
			}
			userParts.IFCPartsID = partsItem.PartsID.FullID;
			// Saving happens only when this call built a new light sheet, which needs
			// isCreateUserParts, light data and no cached match.
			if (this.isCreateUserParts)
			{
				if (partsItem != null && lightSheet != null)
				{
					string sheetSavePath = Application.Directories.Parts.CommonLpLuminousUserParts;
					bool canWrite = true;
					if (this.isCreateSharingParts)
					{
						sheetSavePath = Application.SharingSettings.FullPathLpLuminousUserParts;
						// In sharing mode WriteStartParts decides whether writing may proceed, and
						// WriteEndParts is still called whether or not it did.
						canWrite = Application.SharingSettings.WriteStartParts();
					}
					if (canWrite)
					{
						if (!System.IO.Directory.Exists(sheetSavePath))
						{
							System.IO.Directory.CreateDirectory(sheetSavePath);
						}
						lightSheet.GetPartsSheet(partsItem.SheetID).SaveFile(false);
						// History is updated and the success flag set only for the local,
						// non-sharing case when history updates are enabled.
						if (!this.isCreateSharingParts && !this.lpHistoryNoUpdate)
						{
							string fileName = "HistoryList.dat";
							string datfilepath = Application.Directories.Parts.CommonLpLuminousUserParts + fileName;
							LpUserPartsHistory lpUserPartsHistory = new LpUserPartsHistory();
							lpUserPartsHistory.LoadLuminousHistory(datfilepath);
							var temp = DateTime.Now;
							lpUserPartsHistory.InsertLuminousHistory(partsItem.FullID, partsItem.PartsCode, temp);
							lpUserPartsHistory.SaveLuminousHistory(datfilepath);
							var key = "SpotPartsCreate.CreateUserPartsLpLuminousLocal.IsCreateUserPartsSuccess";
							Application.TemporaryParameters.set_Boolean(key, true);
						}
					}
					if (this.isCreateSharingParts)
					{
						Application.SharingSettings.WriteEndParts();
					}
					Application.Temporary.DeleteFolder(this.tempPath);
				}
			}
			// The set_OriginalPropertySet call addresses the UserPart by index Count - 1, so it
			// must follow this Add.
			createEntities.Add(userParts);
			createEntities.set_OriginalPropertySet(createEntities.Count - 1, true);

			GC.KeepAlive(this);
		}
		/// <summary>
		/// Skips deleted entities, counts the rest per layer in layerCount, and routes them:
		/// auto-envelope architecture entities go to envelopeEntities; the others are routed by the
		/// source IFC class, not the entity's own type. Any other class is only counted.
		/// </summary>
		private void SetArchitectureEntity(IfcEntity ifcEntity, CreateEntityList createEntities,
			ref DbEntities envelopeEntities,
			ref List<Entity> doorEntities,
			ref List<Entity> windowEntities,
			ref List<Entity> openingEntities,
			ref Dictionary<uint, int> layerCount)
		{
			// A null or empty list returns with every output untouched.
			if (createEntities == null || createEntities.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			foreach (Entity entity in createEntities)
			{
				if (entity.IsStatusDelete)
				{
					continue;
				}

				int value = 0;
				layerCount.TryGetValue(entity.LayerID, out value);
				value++;
				layerCount[entity.LayerID] = value;

				var architectureEntity = entity as ArchitectureEntity;
				if (architectureEntity != null && architectureEntity.CanAutoEnvelope)
				{
					envelopeEntities.Add(architectureEntity);
				}
				else
				{
					if (ifcEntity.EntityClass == "IfcDoor")
					{
						doorEntities.Add(entity);
					}
					else if (ifcEntity.EntityClass == "IfcWindow")
					{
						windowEntities.Add(entity);
					}
					else if (ifcEntity.EntityClass == "IfcOpeningElement")
					{
						openingEntities.Add(entity);
					}
				}
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// When the element hosts voids, computes its shape and the shapes of its openings and
		/// fixtures into the shared ifcRelVoids cache. When it is an opening or fixture, reads the
		/// shape cached while its host was handled; if the host has not been handled yet that shape
		/// can be null. If neither lookup succeeds, ifcShapeItems stays as passed in.
		/// </summary>
		private IfcRelVoidsItems GetIfcRelVoidsItems(IfcEntity ifcEntity,
			ref IfcShapeItems ifcShapeItems,
			CacheCfsFaces cacheCfsFaces)
		{
			List<IfcRelVoidsItem> temp = null;
			IfcRelVoidsItems ifcRelVoidsItems = null;
			if (ifcRelVoids.TryGetValueOfFrame(ifcEntity.P21ID, ref ifcRelVoidsItems))
			{
				if (ifcRelVoidsItems.ifcArchitectureEntity.P21ID == ifcEntity.P21ID)
				{
					var shape = ifcEntity.GetShapeData(cacheCfsFaces);
					ifcShapeItems = shape;
					ifcRelVoidsItems.ifcArchitectureShapeItems = shape;
					foreach (var voids in ifcRelVoidsItems)
					{
						// With FlugLoadMeji set, the thin-thickness check is not called, so the
						// shapes of every void are computed.
						if (importSettings.FlugLoadMeji == true || !ifcEntity.DeleteRelVoidsElementThinThickness(voids))
						{
							var ifcEntityOpening = voids.ifcOpeningEntity;
							if (ifcEntityOpening != null)
							{
								voids.ifcOpeningShapeItems = ifcEntityOpening.GetShapeData(cacheCfsFaces);
							}
							var ifcEntityFixture = voids.ifcFixtureEntity;
							if (ifcEntityFixture != null)
							{
								voids.ifcFixtureShapeItems = ifcEntityFixture.GetShapeData(cacheCfsFaces);
							}
						}
					}
				}
			}
			else if (ifcRelVoids.TryGetValueOfOpening(ifcEntity.P21ID, ref temp))
			{
				if (temp.Count > 0)
				{
					// Only the first relation entry for the opening is used.
					var voids = temp[0];
					ifcRelVoidsItems = voids.ifcRelVoidsItems;
					if (voids.ifcOpeningEntity != null && voids.ifcOpeningEntity.P21ID == ifcEntity.P21ID)
					{
						ifcShapeItems = voids.ifcOpeningShapeItems;
					}
					else if (voids.ifcFixtureEntity != null && voids.ifcFixtureEntity.P21ID == ifcEntity.P21ID)
					{
						ifcShapeItems = voids.ifcFixtureShapeItems;
					}
				}
			}
			GC.KeepAlive(this);
			return ifcRelVoidsItems;
		}
		/// <summary>
		/// Falls back to the element's own shape and clears the void group when no void group was
		/// found or no cached shape was found.
		/// </summary>
		private void GetShapeData(IfcEntity ifcEntity,
			ref IfcShapeItems ifcShapeItems,
			ref IfcRelVoidsItems ifcRelVoidsItems,
			CacheCfsFaces cacheCfsFaces)
		{
			var items = GetIfcRelVoidsItems(ifcEntity, ref ifcShapeItems, cacheCfsFaces);
			ifcRelVoidsItems = items;
			if (items == null || ifcShapeItems == null)
			{
				ifcRelVoidsItems = null;
				ifcShapeItems = ifcEntity.GetShapeData(cacheCfsFaces);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Drops deleted entities before setup; their IDs are gathered first so Values is not
		/// changed while it is enumerated.
		/// </summary>
		private void SetupAutoEnvelope(DbEntities envelopeEntities)
		{
			List<uint> ids = new List<uint>();
			foreach (var envelopeEntity in envelopeEntities.Values)
			{
				if (envelopeEntity.IsStatusDelete)
				{
					ids.Add(envelopeEntity.ID);
				}
			}
			foreach (var id in ids)
			{
				envelopeEntities.Remove(id);
			}
			base.SetupAutoEnvelope(false, false, envelopeEntities);
			importSettings.WriteLog(",,," + "SetupAutoEnvelope");
			GC.KeepAlive(this);
		}
		/// <summary>
		/// When floor-height settings have floors but none at height 0, adds a floor at 0 under the
		/// first free name, then applies the settings to the floor-height entity.
		/// </summary>
		private void SetFloorHeight()
		{
			var floorHeight = this.GetFloorHeightEntity();
			var fhs = importSettings.FloorHeightNew;
			if (fhs != null)
			{
				if (fhs.FloorCount > 0 && floorHeight != null)
				{
					bool contains0 = false;
					foreach (FloorHeightSetting.FloorData item in importSettings.FloorHeightNew)
					{
						if (item.Height == 0.0)
						{
							contains0 = true;
						}
					}
					if (!contains0)
					{
						if (importSettings.FloorHeightNew.FloorCount > 0)
						{
							int i = 0;
							string name = null;
							// Tries "Z=0", then "Z=0(1)", "Z=0(2)" and so on; if "Z=0" is taken by
							// a floor at another height, "Z=0(1)" is used. After 100 tries no
							// floor is added.
							do
							{
								name = "Z=0";
								if (i > 0)
								{
									name += "(" + i + ")";
								}
								if (importSettings.FloorHeightNew.Contains(name) == false)
								{
									importSettings.FloorHeightNew.AddFloor(name, 0.0, true);
									break;
								}
								i++;
							} while (i < 100);
						}
					}
					floorHeight.SetSetting(importSettings.FloorHeightNew);
				}
			}
			GC.KeepAlive(this);
		}
	}
}
