using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using RebroLinkForRevit.Geometries;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.RebroLink
{
	public partial class RevitImport
	{
		#region File

		/// <summary>Reads the link file into revitFile; false when it cannot be read.</summary>
		private bool LoadFile(string fileName)
		{
			string temporaryFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "RebroLinkFromRevit");
			this.revitFile = new RevitFile(temporaryFolder);
			return this.revitFile.Load(fileName);
		}

		/// <summary>One contents item for each contents of the file, by contents ID.</summary>
		private Dictionary<int, ContentsItem> LoadEntities_Elements_CreateContentsItems(RevitFile file)
		{
			Dictionary<int, ContentsItem> contentsItems = new Dictionary<int, ContentsItem>();
			foreach (RevitContents contents in file.Values)
			{
				contentsItems[contents.ContentsID] = new ContentsItem(contents);
			}
			return contentsItems;
		}

		#endregion

		#region Layers

		/// <summary>
		/// The layer of an imported entity: named after the element's category (the electrical
		/// system type for wires), drawn in the entity's own pen.
		/// </summary>
		private uint GetRevitLayerID(ContentsItem contentsItem, int categoryID, DbEntity entity, RevitElement element)
		{
			string categoryName = "";
			RevitCategory category = null;
			if (contentsItem.Contents.Categories.TryGetValue(categoryID, out category) && category != null)
			{
				categoryName = category.Name;
			}
			Entity drawingEntity = entity as Entity;
			short penColor = drawingEntity != null ? drawingEntity.PenColor : (short)1;
			short penWidth = drawingEntity != null ? drawingEntity.PenWidth : (short)0;
			short penPattern = drawingEntity != null ? drawingEntity.PenPattern : (short)0;
			return GetElectricalLayerNameAndPenColor(contentsItem, categoryName, entity, element, penColor, penWidth, penPattern);
		}

		#endregion

		#region CEQ items of routes, fittings, accessories and equipment

		/// <summary>
		/// Common part of every CEQ item made from an element: its data class, base point and
		/// directions, and the connection points of its connectors (recorded by connector ID for
		/// CreateConnectItemDictionary). CreateCEQItem numbers the item afterwards.
		/// </summary>
		private void SetCEQItem_Common(ContentsItem contentsItem, RevitElement element, CEQItem item, string dataClass, Point basePoint, Point majorVector, Point normalVector)
		{
			item.DataClass = dataClass;
			item.Facility.BasePoint = basePoint;
			item.Facility.IsBasePointEmpty = false;
			item.Facility.MajorVector = majorVector;
			item.Facility.NormalVector = normalVector;
			item.Facility.MinorVector = Point.Cross(normalVector, majorVector);

			CEQConnectItem[] connectItems = new CEQConnectItem[element.Connectors.Count];
			for (int i = 0; i < element.Connectors.Count; i++)
			{
				RevitConnector connector = element.Connectors[i];
				CEQConnectItem connectItem = new CEQConnectItem(item, i + 1);
				connectItem.Point = connector.Point;
				connectItem.Vector = connector.Vector;
				connectItems[i] = connectItem;
				contentsItem.ConnectItemDictionary[connector.ID] = connectItem;
			}
			item.Facility.ConnectItems = connectItems;
		}

		/// <summary>A route runs from its start connector to its end connector.</summary>
		private bool SetCEQItem_Route(ContentsItem contentsItem, RevitMEPRouteInstance route, CEQItem item, string dataClass)
		{
			RevitConnector connectorS = route.ConnectorS;
			RevitConnector connectorE = route.ConnectorE;
			if (connectorS == null || connectorE == null)
				return false;
			Point major = connectorE.Point - connectorS.Point;
			if (major.Length() == 0)
				return false;
			major = major.UnitVector();
			Point normal = Point.ZVector;
			if (major.IsParallel(normal))
				normal = Point.XVector;
			SetCEQItem_Common(contentsItem, route, item, dataClass, connectorS.Point, major, normal);
			return true;
		}

		/// <summary>Sizes of a duct (or tray) by its start connector: width, height and length.</summary>
		private static SettingsProvider GetSectionShapeDatas(RevitMEPRouteInstance route)
		{
			SettingsProvider shapeDatas = new SettingsProvider();
			RevitConnector connectorS = route.ConnectorS;
			RevitConnector connectorE = route.ConnectorE;
			shapeDatas.set_Double("WA", connectorS.Size.Size1);
			shapeDatas.set_Double("HA", connectorS.Size.Size2);
			shapeDatas.set_Double("LA", connectorE.Point.Distance(connectorS.Point));
			return shapeDatas;
		}

		private bool SetCEQItem_Pipe(ContentsItem contentsItem, RevitMEPPipe element, CEQItem item)
		{
			if (!SetCEQItem_Route(contentsItem, element, item, "P"))
				return false;
			item.Pipe = new CEQPipeItem();
			AddPipeSizeToPipe(contentsItem, element.ConnectorS, element, item.Pipe);
			return true;
		}

		private bool SetCEQItem_FlexPipe(ContentsItem contentsItem, RevitMEPFlexPipe element, CEQItem item)
		{
			if (!SetCEQItem_Route(contentsItem, element, item, "P"))
				return false;
			item.Pipe = new CEQPipeItem();
			AddPipeSizeToPipe(contentsItem, element.ConnectorS, element, item.Pipe);
			item.Facility.FlexiblePoints = new PointRArray();
			foreach (Point point in element.Points)
			{
				item.Facility.FlexiblePoints.Add(point, 0);
			}
			return true;
		}

		private bool SetCEQItem_Duct(ContentsItem contentsItem, RevitMEPDuct element, CEQItem item)
		{
			if (!SetCEQItem_Route(contentsItem, element, item, "D"))
				return false;
			item.Duct = new CEQDuctItem();
			item.Duct.ShapeDatas = GetSectionShapeDatas(element);
			return true;
		}

		private bool SetCEQItem_FlexDuct(ContentsItem contentsItem, RevitMEPFlexDuct element, CEQItem item)
		{
			if (!SetCEQItem_Route(contentsItem, element, item, "D"))
				return false;
			item.Duct = new CEQDuctItem();
			item.Duct.ShapeDatas = GetSectionShapeDatas(element);
			item.Facility.FlexiblePoints = new PointRArray();
			foreach (Point point in element.Points)
			{
				item.Facility.FlexiblePoints.Add(point, 0);
			}
			return true;
		}

		private bool SetCEQItem_CableTray(ContentsItem contentsItem, RevitMEPCableTray element, CEQItem item)
		{
			if (!SetCEQItem_Route(contentsItem, element, item, "E"))
				return false;
			item.Electric = new CEQElectricItem();
			item.Electric.ShapeDatas = new SettingsProvider();
			item.Electric.ShapeDatas.set_Double("W", element.ConnectorS.Size.Size1);
			item.Electric.ShapeDatas.set_Double("H", element.ConnectorS.Size.Size2);
			return true;
		}

		private bool SetCEQItem_Conduit(ContentsItem contentsItem, RevitMEPConduit element, CEQItem item)
		{
			if (!SetCEQItem_Route(contentsItem, element, item, "E"))
				return false;
			item.Electric = new CEQElectricItem();
			item.Electric.ShapeDatas = new SettingsProvider();
			item.Electric.ShapeDatas.set_Double("D", element.ConnectorS.Size.Size1);
			return true;
		}

		/// <summary>A placed part: at its insertion point, along its vector, with its connectors.</summary>
		private void SetCEQItem_Parts(ContentsItem contentsItem, RevitMEPPartsInstance element, CEQItem item, string dataClass)
		{
			Point normal = element.Normal;
			if (normal.Length() == 0)
				normal = Point.ZVector;
			Point vector = element.Vector;
			if (vector.Length() == 0)
				vector = Point.XVector;
			SetCEQItem_Common(contentsItem, element, item, dataClass, element.Point, vector, normal);
		}

		private bool SetCEQItem_PipeFitting(ContentsItem contentsItem, RevitMEPPartsInstance element, CEQItem item)
		{
			if (element.Connectors.Count == 0)
				return false;
			SetCEQItem_Parts(contentsItem, element, item, "P");
			item.Pipe = new CEQPipeItem();
			foreach (RevitConnector connector in element.Connectors)
			{
				AddPipeSizeToPipe(contentsItem, connector, element, item.Pipe);
			}
			return true;
		}

		private bool SetCEQItem_DuctFitting(ContentsItem contentsItem, RevitMEPPartsInstance element, CEQItem item)
		{
			if (element.Connectors.Count == 0)
				return false;
			SetCEQItem_Parts(contentsItem, element, item, "D");
			item.Duct = new CEQDuctItem();
			item.Duct.ShapeDatas = new SettingsProvider();
			item.Duct.ShapeDatas.set_Double("WA", element.Connectors[0].Size.Size1);
			item.Duct.ShapeDatas.set_Double("HA", element.Connectors[0].Size.Size2);
			return true;
		}

		private bool SetCEQItem_CableTrayFitting(ContentsItem contentsItem, RevitMEPPartsInstance element, CEQItem item)
		{
			if (element.Connectors.Count == 0)
				return false;
			SetCEQItem_Parts(contentsItem, element, item, "E");
			item.Electric = new CEQElectricItem();
			item.Electric.ShapeDatas = new SettingsProvider();
			item.Electric.ShapeDatas.set_Double("W", element.Connectors[0].Size.Size1);
			item.Electric.ShapeDatas.set_Double("H", element.Connectors[0].Size.Size2);
			return true;
		}

		private bool SetCEQItem_ConduitFitting(ContentsItem contentsItem, RevitMEPPartsInstance element, CEQItem item)
		{
			if (element.Connectors.Count == 0)
				return false;
			SetCEQItem_Parts(contentsItem, element, item, "E");
			item.Electric = new CEQElectricItem();
			item.Electric.ShapeDatas = new SettingsProvider();
			item.Electric.ShapeDatas.set_Double("D", element.Connectors[0].Size.Size1);
			return true;
		}

		/// <summary>A duct accessory (damper, VAV, CAV, silent elbow, canvas) of the mapped parts folder.</summary>
		private bool SetCEQItem_DuctAccessory(ContentsItem contentsItem, RevitMEPPartsInstance element, CEQItem item, PartsFolder partsFolder)
		{
			if (!SetCEQItem_DuctFitting(contentsItem, element, item))
				return false;
			item.BlockName = partsFolder.FolderFullID;
			return true;
		}

		/// <summary>A valve of the mapped parts folder.</summary>
		private bool SetCEQItem_PipeAccessory(ContentsItem contentsItem, RevitMEPPartsInstance element, CEQItem item, PartsFolder partsFolder)
		{
			if (!SetCEQItem_PipeFitting(contentsItem, element, item))
				return false;
			item.BlockName = partsFolder.FolderFullID;
			return true;
		}

		/// <summary>Equipment: a machine item named after its family, with its connection points.</summary>
		private bool SetCEQItem_Machine(ContentsItem contentsItem, RevitMEPPartsInstance element, CEQItem item)
		{
			SetCEQItem_Parts(contentsItem, element, item, "K");
			item.Machine = new CEQMachineItem();
			RevitMEPFamily family = null;
			if (contentsItem.Contents.MEPFamilies.TryGetValue(element.MEPFamilyID, out family))
			{
				item.Machine.PartsNo = family.Name;
				string typeName = null;
				if (family.TypeNames.TryGetValue(element.MEPTypeID, out typeName))
				{
					item.Machine.PatternNo = typeName;
				}
			}
			item.Machine.ScaleX = 1;
			item.Machine.ScaleY = 1;
			item.Machine.ScaleZ = 1;
			item.Machine.ConnectItems = new List<CEQConnectItem>(item.Facility.ConnectItems);
			return true;
		}

		/// <summary>The purpose that the system mapping gives the element's system.</summary>
		private void SetSystemMappingToCEQItem(RevitElement element, ContentsItem contentsItem, RevitMEPSystemMapping mapping, CEQItem item)
		{
			Purpose purpose = FindEntity(mapping.PurposeID) as Purpose;
			if (purpose == null)
				return;
			item.Facility.Purpose = purpose;
			item.Facility.PurposeName = purpose.Name;
		}

		/// <summary>
		/// Joins the connection points of the CEQ items along the file's connector linkages: each
		/// point learns the CEQ number and point of the connector it is joined to.
		/// </summary>
		private void CreateConnectItemDictionary(ContentsItem contentsItem)
		{
			foreach (RevitConnectorLinkage linkage in contentsItem.Contents.ConnectorLinkages.Values)
			{
				CEQConnectItem connectItem = null;
				CEQConnectItem nextItem = null;
				CEQItem nextCEQItem = null;
				if (!contentsItem.ConnectItemDictionary.TryGetValue(linkage.ConnectorID, out connectItem))
					continue;
				if (!contentsItem.CeqItemOfElements.TryGetValue(linkage.NextElementID, out nextCEQItem))
					continue;
				connectItem.NextCEQNo = nextCEQItem.CEQNo;
				if (contentsItem.ConnectItemDictionary.TryGetValue(linkage.NextConnectorID, out nextItem))
				{
					connectItem.NextItem = nextItem;
					if (nextItem.NextItem == null)
					{
						nextItem.NextItem = connectItem;
						nextItem.NextCEQNo = connectItem.Parent.CEQNo;
					}
				}
			}
		}

		/// <summary>
		/// Creates the facility entities of the contents' CEQ file (routes, fittings, accessories,
		/// equipment) and gives each new entity the common data of the import.
		/// </summary>
		private void LoadEntities_MEPElements(ref bool cancel, ContentsItem contentsItem, FloorHeightSetting floorHeightSetting,
			ref Dictionary<int, UInt32Collection> advanceRebuildPurposeEntityID, DbEntities loadedFacilityEntities, DbEntities failedReplaceEntities)
		{
			advanceRebuildPurposeEntityID = new Dictionary<int, UInt32Collection>();
			if (contentsItem.CeqItemOfElements.Count == 0)
				return;

			Dictionary<uint, bool> existing = new Dictionary<uint, bool>();
			foreach (DbEntity entity in FindEntities(typeof(FacilityEntity)))
			{
				existing[entity.ID] = true;
			}

			CEQImport_CreateItemsAll(contentsItem.CEQFile);

			foreach (DbEntity entity in FindEntities(typeof(FacilityEntity)))
			{
				if (existing.ContainsKey(entity.ID))
					continue;
				loadedFacilityEntities.Add(entity);
				RevitElement element = GetCEQElement(contentsItem, entity as PartsEntity);
				if (element == null)
					continue;
				LoadEntities_SetCommonData(contentsItem, entity as Entity, element, true, floorHeightSetting);
				if (!contentsItem.ImportedEntities.ContainsKey(element.ID))
					contentsItem.ImportedEntities[element.ID] = new DbEntities();
				contentsItem.ImportedEntities[element.ID].Add(entity);
			}
			foreach (int elementID in contentsItem.CeqItemOfElements.Keys)
			{
				if (Application.ProgressBar.PerformStep())
				{
					cancel = true;
					return;
				}
			}
		}

		/// <summary>
		/// The element an entity of the CEQ import was made from: the import marks each entity with
		/// "CEQCodeNo" = "[CEQ number] : [BE code]".
		/// </summary>
		private static RevitElement GetCEQElement(ContentsItem contentsItem, PartsEntity entity)
		{
			if (entity == null)
				return null;
			string code = entity.get_PartsSystemData("CEQCodeNo");
			if (string.IsNullOrEmpty(code))
				return null;
			int separator = code.IndexOf(" : ", StringComparison.Ordinal);
			string ceqNo = separator < 0 ? code : code.Substring(0, separator);
			RevitElement element = null;
			contentsItem.ElementsOfCEQNo.TryGetValue(ceqNo, out element);
			return element;
		}

		#endregion

		#region Architecture, rooms and grids

		// Building elements of these kinds have no entity of their own in this import: their
		// geometry comes in as polygon meshes (LoadEntities_ArchitectureElements creates them when
		// these return false, keeping any replaced geometry). Spaces, rooms and zones do (below).
		private bool CreateColumn(RevitColumn element, DbEntities dbEntities) { return false; }
		private bool CreateBeam(RevitBeam element, DbEntities dbEntities) { return false; }
		private bool CreateFooting(RevitFooting element, DbEntities dbEntities) { return false; }
		private bool CreateWall(RevitWall element, DbEntities dbEntities) { return false; }
		private bool CreateFloor(RevitFloor element, DbEntities dbEntities) { return false; }
		private bool CreateCeiling(RevitCeiling element, DbEntities dbEntities) { return false; }
		private bool CreateRoof(RevitRoof element, DbEntities dbEntities) { return false; }
		private bool CreateFixture(RevitFixture element, DbEntities dbEntities) { return false; }
		private bool CreateSleeve(RevitSleeve element, DbEntities dbEntities) { return false; }

		/// <summary>A space or room comes in as a room zone over its outline, its own geometry replaced.</summary>
		private bool CreateSpatial(ContentsItem contentsItem, RevitSpatial element, DbEntities dbEntities)
		{
			return CreateRoom(contentsItem, element.Name, element.CategoryID, element.LevelID, element.Point, GetSpatialPoints(element), element.Height);
		}

		/// <summary>
		/// An HVAC zone comes in as zones over the outlines of its spaces (joined into one outline
		/// unless the debug flag keeps them apart), its own geometry replaced.
		/// </summary>
		private bool CreateZone(RevitZone element, DbEntities dbEntities)
		{
			List<PointArray> outlines = GetZonePointsList(element);
			if (outlines == null || outlines.Count == 0)
				return false;
			foreach (PointArray outline in outlines)
			{
				ValleLia.Entities.General.Zone zone = (ValleLia.Entities.General.Zone)CreateEntity(typeof(ValleLia.Entities.General.Zone));
				zone.Paint = ValleLia.Drawing.PaintFlags.Solid;
				zone.ZoneName = string.IsNullOrEmpty(element.Name) ? "名前なし" : element.Name;
				zone.SetPoints(outline);
				dbEntities.Add(zone);
			}
			return true;
		}

		/// <summary>A parts instance comes in as polygon meshes of its parts, placed in the world.</summary>
		private void CreateGeneralUserParts(Dictionary<int, PartsItem> importedPartsItems, ContentsItem contentsItem,
			RevitPartsInstance element, DbEntities dbEntities, Dictionary<uint, int> entityOfTransparents)
		{
			ValleLia.Primitives.PrimitiveList primitives = SetupUserParts_GetPrimitiveList(contentsItem, element, false);
			foreach (ValleLia.Primitives.Primitive primitive in primitives)
			{
				ValleLia.Primitives.PolygonMesh mesh = primitive as ValleLia.Primitives.PolygonMesh;
				if (mesh == null)
					continue;
				ValleLia.Entities.General.PolygonMesh polygonMesh =
					(ValleLia.Entities.General.PolygonMesh)CreateEntity(typeof(ValleLia.Entities.General.PolygonMesh));
				polygonMesh.SetPrimitive(mesh);
				dbEntities.Add(polygonMesh);
			}
		}

		private bool CreateRoom(ContentsItem contentsItem, RevitRoomCompatible room)
		{
			return CreateRoom(contentsItem, room.Name, room.CategoryID, room.LevelID, room.Point, GetSpatialPoints(room), room.Height);
		}

		private bool CreateRoomNote(ContentsItem contentsItem, RevitRoomCompatible room)
		{
			return CreateRoomNote(contentsItem, room.Name, room.CategoryID, room.LevelID, room.Point, GetSpatialPoints(room));
		}

		/// <summary>A grid comes in as a line along its curve.</summary>
		private void CreateGrid(ContentsItem contentsItem, RevitGrid grid)
		{
			if (grid.Curve == null)
				return;
			ValleLia.Primitives.Polyline polyline = new ValleLia.Primitives.Polyline();
			foreach (Point point in grid.Curve.Tessellate())
			{
				polyline.Points.Add(point);
			}
			CreateEntities(polyline);
		}

		/// <summary>The curves of 2D geometry as polylines; filled regions go to the hidden area list.</summary>
		private void Create2DPrimitive(RevitGeometries geometries, ValleLia.Primitives.PrimitiveList primitiveList, ValleLia.Primitives.PrimitiveList hiddenAreaPrmList)
		{
			foreach (RevitGeometry geometry in geometries)
			{
				RevitCurve curve = geometry as RevitCurve;
				if (curve != null)
				{
					ValleLia.Primitives.Polyline polyline = new ValleLia.Primitives.Polyline();
					foreach (Point point in curve.Tessellate())
					{
						polyline.Points.Add(point);
					}
					primitiveList.Add(polyline);
					continue;
				}
				RevitPolyface polyface = geometry as RevitPolyface;
				if (polyface != null && hiddenAreaPrmList != null)
				{
					ValleLia.Primitives.Polyline area = new ValleLia.Primitives.Polyline();
					foreach (Point point in polyface.Shape.GetPoints())
					{
						area.Points.Add(point);
					}
					area.Closed = true;
					hiddenAreaPrmList.Add(area);
				}
			}
		}

		#endregion

		#region Properties and connections

		/// <summary>The element's identity in the host (family, type, unique ID) on the entity's IFC information.</summary>
		private void LoadEntities_Elements_SetManageProperties_SetRevitDebugInformation(ContentsItem contentsItem,
			Dictionary<int, UInt32Collection> mepEntityIDs, RevitElement revitElement, IfcInformation ifcInformation)
		{
			ifcInformation.RevitFamilyName = revitElement.FamilyName;
			ifcInformation.RevitTypeName = revitElement.TypeName;
			ifcInformation.RevitUniqueID = revitElement.UniqueID;
		}

		/// <summary>
		/// Whether two facility entities meet: a chained item of each at the same point. Entities
		/// that do not meet are left apart.
		/// </summary>
		private bool ConnectFent(FacilityEntity entity0, FacilityEntity entity1, ConnectArg connectArg)
		{
			if (entity0 == null || entity1 == null || entity0.ChainedItems == null || entity1.ChainedItems == null)
				return false;
			foreach (ChainedItem item0 in entity0.ChainedItems.Values)
			{
				foreach (ChainedItem item1 in entity1.ChainedItems.Values)
				{
					if (item0.Point.IsNear(item1.Point, 1.0))
						return true;
				}
			}
			return false;
		}

		private bool ConnectFent(FacilityEntity entity0, FacilityEntity entity1, ConnectArg connectArg, DbEntities replacedEntities)
		{
			return ConnectFent(entity0, entity1, connectArg);
		}

		#endregion

		#region Replacement of equipment by mapped parts

		/// <summary>
		/// Gives the new entity's connection ports the sizes of the instance's connectors, port by
		/// port in order (round ports one value, rectangular ports width and height).
		/// </summary>
		private void ReplacementMappingMachine_SetConnectorValueToEntity(ContentsItem contentsItem, FacilityEntity newEntity,
			RevitMEPPartsInstance mepPartsInstance, RevitMEPFamilyMapping mapping, PartsFolder partsFolder, PartsItem partsItem)
		{
			if (newEntity.ChainedItems == null)
				return;
			int index = 0;
			foreach (ChainedItem chainedItem in newEntity.ChainedItems.Values)
			{
				if (index >= mepPartsInstance.Connectors.Count)
					break;
				RevitConnector connector = mepPartsInstance.Connectors[index++];
				if (chainedItem.Size == null || connector.Size.Size1 <= 0)
					continue;
				if (connector.Type == RevitConnectorTypes.RectDuct || connector.Type == RevitConnectorTypes.CableTray)
					chainedItem.Size.Set(new double[] { connector.Size.Size1, connector.Size.Size2 });
				else
					chainedItem.Size.Set(new double[] { connector.Size.Size1 });
			}
		}

		/// <summary>
		/// The mapped parts carry no linked accessories in the link file, so there is no rule to
		/// break: the replacement goes on.
		/// </summary>
		private bool ReplacementMappingMachine_SetParametricValueToAccessory(ContentsItem contentsItem, FacilityEntity newEntity,
			RevitMEPPartsInstance mepPartsInstance, RevitMEPFamilyMapping mapping, PartsFolder partsFolder, ref PartsItem partsItem,
			TagRevitPartsBoundingInfo revitPartsBoundingInfo)
		{
			return true;
		}

		/// <summary>Thickness of the foundation put under equipment placed from a parts file.</summary>
		private const double MachineFoundationThickness = 100.0;

		/// <summary>A machine foundation under the outline of the equipment that is replaced.</summary>
		private void ReplacementMappingMachine_CreateBaseOfMechanicalEquipment(ContentsItem contentsItem,
			RevitMEPPartsInstance mepPartsInstance, DbEntity oldEntity, DbEntities replacedEntities)
		{
			Box box = oldEntity.GetBoundingBox();
			ValleLia.Primitives.Cube cube = new ValleLia.Primitives.Cube();
			cube.ShapeOfLower = new Rectangle(box.Center - box.Normal * MachineFoundationThickness, box.Normal, box.Vector, box.Width, box.Height);
			cube.Depth = MachineFoundationThickness;
			foreach (DbEntity foundation in CreateMachineFoundation(cube))
			{
				replacedEntities.Add(foundation);
			}
		}

		#endregion
	}
}
