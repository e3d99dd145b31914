/*
 * Turns imported Revit data into ValleLia geometry and attribute values. The spatial and zone
 * methods flatten line and arc profiles into point arrays, and the zone method can also merge
 * several profiles into combined outlines. The board methods pool parameters from every loaded
 * file in revitFile that has a matching board type, then add the element's own parameters. They
 * compare that pool with a mapping list on group, name and value, and then set fire-proofing or a
 * wall or floor material, or build fire compartments. The mesh methods wrap the results of
 * CreatePolygonMeshes, and importSettingsDialog flags switch on debug behaviour.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Forms;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using RebroLinkForRevit.Geometries;
using VALLELIA_DB = ValleLia.Databases;
using FireCompartment = ValleLia.Entities.Architecture.FireCompartment;
using Point = ValleLia.Math.Point;
using PolygonMesh = ValleLia.Primitives.PolygonMesh;

namespace ValleLia.Commands.RebroLink
{
	public partial class RevitImport : FacilityCommand
	{
		/// <summary>
		/// Returns null when the spatial has no profile. A line adds both of its endpoints, so a
		/// rectangle of four lines gives eight points, and each shared corner appears twice. An arc
		/// adds the points returned by Shape.Divide. Curves of any other type add nothing. The
		/// whole list goes through RemoveOnLinePoint(true) once before it is returned.
		/// </summary>
		private PointArray GetSpatialPoints(RevitSpatial spatial)
		{
			if (spatial.Profile == null)
			{
				// GC.KeepAlive keeps this command instance reachable until this exit, the same as
				// at every return in this file.
				GC.KeepAlive(this);
				return null; 
			}

			PointArray points = new PointArray();

			foreach (var spatialCurve in spatial.Profile.Curves)
			{
				if (typeof(RevitLine).IsInstanceOfType(spatialCurve))
				{
					var line = (RevitLine)spatialCurve;
					var point = line.PointS;
					points.Add(point);
					point = line.PointE;
					points.Add(point);
				}
				else if (typeof(RevitArc).IsInstanceOfType(spatialCurve))
				{
					var arc = (RevitArc)spatialCurve;
					var arcPoints = arc.Shape.Divide();
					points.Add(arcPoints);
				}
			}
			points.RemoveOnLinePoint(true);

			GC.KeepAlive(this);
			return points;
		}

		/// <summary>
		/// Returns null when the zone has no space profiles. Otherwise it builds each profile's
		/// points the same way GetSpatialPoints does. The Polyface vertices are offset by 0.1 with
		/// Expend(true, 0.1). The HVACZoneNotCombine debug flag is read twice, and both reads must
		/// agree for the combine branch to have a base polyface.
		/// </summary>
		private List<PointArray> GetZonePointsList(RevitZone zone)
		{
			if (zone.SpaceProfiles.Count == 0)
			{
				GC.KeepAlive(this);
				return null; 
			}

			List<PointArray> result               = new List<PointArray>();
			Point2DArrayArray earsPointArrayArray = new Point2DArrayArray();
			Polyface          polyface            = null;

			foreach (var profile in zone.SpaceProfiles.Values)
			{
				PointArray points = new PointArray();

				foreach (var spatialCurve in profile.Curves)
				{
					if (typeof(RevitLine).IsInstanceOfType(spatialCurve))
					{
						var line = (RevitLine)spatialCurve;
						var point = line.PointS;
						points.Add(point);
						point = line.PointE;
						points.Add(point);
					}
					else if (typeof(RevitArc).IsInstanceOfType(spatialCurve))
					{
						var arc = (RevitArc)spatialCurve;
						var arcPoints = arc.Shape.Divide();
						points.Add(arcPoints);
					}
				}
				points.RemoveOnLinePoint(true);

				// Places the profile on the XY plane, with its origin at Point.Empty, the Z axis
				// as normal and the X axis as direction.
				Polyface polyfaceWk = new Polyface();
				polyfaceWk.Point = Point.Empty;
				polyfaceWk.Normal = Point.ZVector;
				polyfaceWk.Vector = Point.XVector;
				polyfaceWk.SetPoints(points);


				// In separate mode, each profile is returned with the 0.1 offset still applied,
				// because the later -0.1 step only runs in the combine branch.
				if (importSettingsDialog.get_DebugFlag("HVACZoneNotCombine") == true)
				{
					Point2DArray arearedensePoints = polyfaceWk.Vertexs.Expend(true, 0.1);
					polyfaceWk.Vertexs.Clear();
					polyfaceWk.Vertexs.Add(arearedensePoints);
					result.Add(polyfaceWk.GetPoints());
				}
				else
				{
					Point2DArray arearedensePoints = polyfaceWk.Vertexs.Expend(true, 0.1);
					polyfaceWk.Vertexs.Clear();
					polyfaceWk.Vertexs.Add(arearedensePoints);

					// The first profile becomes the base outline, and every later profile is
					// queued in earsPointArrayArray to be combined into it.
					if (polyface == null)
					{
						polyface = polyfaceWk;
					}
					else
					{
 						earsPointArrayArray.Add(polyfaceWk.Vertexs);
					}
				}
			}

			// The polyface is non-null here because SpaceProfiles is non-empty and the first
			// iteration always assigns it.
			if (importSettingsDialog.get_DebugFlag("HVACZoneNotCombine") == false)
			{
				// The dictionary starts empty and is passed to Combine. Nothing in this method
				// reads it afterwards.
				Dictionary<int, Point2DArrayArray> outlinePointsArrays = new Dictionary<int, Point2DArrayArray>();

				foreach (var poly in polyface.Combine(earsPointArrayArray, outlinePointsArrays))
				{
					// Each combined outline is offset by -0.1, undoing the 0.1 applied to the
					// inputs before Combine.
					result.Add(poly.GetPoints().ExpendXY(true, -0.1));
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Does nothing when the mapping list is empty. Each Entity gets at most one FireProof
		/// value: the MappingValue of the first list item, in list order, whose PsetName, PsetItem
		/// and PsetValue equal some parameter's Group, Name and Value. If nothing matches,
		/// FireProof is left unchanged.
		/// </summary>
		private void SetFireProofStructure(RevitElement element, DbEntities createEntities, IfcItemList<FireProofStructure> fireProofStructureList)
		{
			if (fireProofStructureList.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			foreach (DbEntity entityWk in createEntities)
			{
				Entity entity = entityWk as Entity;
				if (entity == null) continue;

				//	使用部材
				RevitParameters boardParams = new RevitParameters();
				// The cast throws if element is not a RevitBoard. The pooled parameters depend
				// only on element, so they are rebuilt with the same content for every entity.
				RevitBoard      board = (RevitBoard)element;
				RevitBoardType  boardType = null;

				// Board-type parameters from every file that holds BoardTypeID come first, and
				// instance parameters are added after them.
				foreach (var contents in revitFile.Values)
				{
					boardType = null;
					if(contents.BoardTypes.TryGetValue(board.BoardTypeID, out boardType))
					{
						foreach (RevitParameter param in boardType.Parameters)
						{
							boardParams.Add(param);
						}
					}
				}
				foreach (RevitParameter param in element.Parameters)
				{
					boardParams.Add(param);
				}

				//	防火材確認

				bool foundFlag = false;
				foreach (var fireProof in fireProofStructureList)
				{
					foreach (RevitParameter param in boardParams)
					{
						if (param.Group == fireProof.PsetName && param.Name == fireProof.PsetItem && param.Value == fireProof.PsetValue)
						{
							entity.FireProof = fireProof.MappingValue;
							foundFlag = true;
							break;
						}
					}
					// This break, together with the inner one, stops at the first match, so
					// earlier list items take priority.
					if (foundFlag == true)	break;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Has no early break, unlike the other board methods. Every list item that matches any
		/// parameter tries to build a compartment, so an entity can get several. height is declared
		/// outside the loop and passed by ref, so a value set for one entity carries into the next
		/// call.
		/// </summary>
		private void CreateFireCompartment(RevitElement element, DbEntities createEntities, IfcItemList<FireCompartmentType> fireCompartmentList)
		{
			double height = 0;

			if (fireCompartmentList.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			foreach (DbEntity entityWk in createEntities)
			{
				Entity entity = entityWk as Entity;
				if (entity == null) continue;

				//	使用部材
				RevitParameters boardParams = new RevitParameters();
				RevitBoard      board = (RevitBoard)element;
				RevitBoardType  boardType = null;

				foreach (var contents in revitFile.Values)
				{
					boardType = null;
					if(contents.BoardTypes.TryGetValue(board.BoardTypeID, out boardType))
					{
						foreach (RevitParameter param in boardType.Parameters)
						{
							boardParams.Add(param);
						}
					}
				}
				foreach (RevitParameter param in element.Parameters)
				{
					boardParams.Add(param);
				}

				foreach (var fireCompartment in fireCompartmentList)
				{
					foreach (RevitParameter param in boardParams)
					{
						if (param.Group == fireCompartment.PsetName && param.Name == fireCompartment.PsetItem && param.Value == fireCompartment.PsetValue)
						{
							PointArray points = new PointArray();
							FireCompartment.FireRetardingType fireRetardingType = default(FireCompartment.FireRetardingType);
							string meshTag = null;

							// A compartment is created only when GetPointsForFireCompartment
							// returns true. That call fills the points, the retarding type, the
							// mesh tag and the height, and these are passed with the mapping value
							// and layerGrpName.
							if (GetPointsForFireCompartment(entityWk, ref fireRetardingType, points, ref meshTag, ref height) == true)
							{
								FireCompartment fireCompartment1 = CreateFireCompartment(fireRetardingType, points, meshTag, height, fireCompartment.MappingValue, layerGrpName);

								// In debug mode, the source entity's GUID is written to a Debug
								// property set. A new IfcInformation is created when the
								// compartment has none.
								if (importSettingsDialog.DebugEnabled == true && fireCompartment1 != null)
								{
									IfcInformation ifcInformation = fireCompartment1.GetIfcInformation();
									if (ifcInformation == null) 
									{
										ifcInformation = new IfcInformation();
									}
									ifcInformation.PropertySet.Add("Debug", "FireCompartmentOriginalElementGUID", entity.GUID);
									fireCompartment1.SetIfcInformation(ifcInformation);
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return;
		}


		/// <summary>
		/// Only AWall entities are handled, and any other entity is skipped. The first match sets
		/// WallMaterialName, and FireProof is then looked up from that name in wallInfos, so the
		/// name must be assigned first.
		/// </summary>
		private void SetWallInfo(RevitElement element, DbEntities createEntities, IfcItemList<string> wallInfoList, WallInfos wallInfos)
		{
			if (wallInfoList.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			foreach (DbEntity entityWk in createEntities)
			{
				AWall entity = entityWk as AWall;
				if (entity == null) continue;

				//	使用部材パラメータ
				RevitParameters boardParams = new RevitParameters();
				RevitBoard      board       = (RevitBoard)element;
				RevitBoardType  boardType   = null;

				foreach (var contents in revitFile.Values)
				{
					boardType = null;
					if (contents.BoardTypes.TryGetValue(board.BoardTypeID, out boardType))
					{
						foreach (RevitParameter param in boardType.Parameters)
						{
							boardParams.Add(param);
						}
					}
				}
				foreach (RevitParameter param in element.Parameters)
				{
					boardParams.Add(param);
				}

				//	壁材料確認

				bool foundFlag = false;
				foreach (var wallInfo in wallInfoList)
				{
					foreach (RevitParameter param in boardParams)
					{
						if (param.Group == wallInfo.PsetName && param.Name == wallInfo.PsetItem && param.Value == wallInfo.PsetValue)
						{
							entity.WallMaterialName = wallInfo.MappingValue;
							//	防火材設定
							entity.FireProof        = wallInfos.GetFireProofStructureByWallMaterialName(entity.WallMaterialName);
							foundFlag               = true;
							break;
						}
					}
					if (foundFlag == true) break;
				}
			}
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Works like SetWallInfo, but for AFloor entities. The floor material name is set first,
		/// and FireProof is then derived from it through floorMaterialInfos.
		/// </summary>
		private void SetFloorMaterialInfos(RevitElement element, DbEntities createEntities, IfcItemList<string> floorMaterialInfoList, FloorMaterialInfos floorMaterialInfos)
		{
			if (floorMaterialInfoList.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			foreach (DbEntity entityWk in createEntities)
			{
				AFloor entity = entityWk as AFloor;
				if (entity == null) continue;

				//	使用部材パラメータ
				RevitParameters boardParams = new RevitParameters();
				RevitBoard board = (RevitBoard)element;
				RevitBoardType boardType = null;

				foreach (var contents in revitFile.Values)
				{
					boardType = null;
					if (contents.BoardTypes.TryGetValue(board.BoardTypeID, out boardType))
					{
						foreach (RevitParameter param in boardType.Parameters)
						{
							boardParams.Add(param);
						}
					}
				}
				foreach (RevitParameter param in element.Parameters)
				{
					boardParams.Add(param);
				}

				//	床材料確認

				bool foundFlag = false;
				foreach (var floorMaterial  in floorMaterialInfoList)
				{
					foreach (RevitParameter param in boardParams)
					{
						if (param.Group == floorMaterial.PsetName && param.Name == floorMaterial.PsetItem && param.Value == floorMaterial.PsetValue)
						{
							entity.FloorMaterialName = floorMaterial.MappingValue;
							//	防火材設定
							entity.FireProof         = floorMaterialInfos.GetFireProofStructureByFloorMaterialName(entity.FloorMaterialName);
							foundFlag                = true;
							break;
						}
					}
					if (foundFlag == true) break;
				}
			}
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Wraps each primitive, grouped by material ID, in a new general PolygonMesh entity and
		/// appends it to createEntities. It records the entity ID against its material ID in
		/// activeEntityOfTransparents, and the indexer overwrites any earlier entry for that ID.
		/// </summary>
		private void CreatePolygonMesh(RevitElement element, DbEntities createEntities, [MarshalAs(UnmanagedType.U1)]bool replaced, Dictionary<uint, int> activeEntityOfTransparents)
		{
			Dictionary<int, List<PolygonMesh>> boardPolygonMeshLists = CreatePolygonMeshes(element.Geometries, replaced);

			foreach (var materialID in boardPolygonMeshLists.Keys)
			{
				foreach (var primitive in boardPolygonMeshLists[materialID])
				{
					var polygonMesh = (ValleLia.Entities.General.PolygonMesh)CreateEntity(typeof(ValleLia.Entities.General.PolygonMesh));
					polygonMesh.SetPrimitive(primitive);
					createEntities.Add(polygonMesh);
					activeEntityOfTransparents[polygonMesh.ID] = materialID;
				}
			}
			GC.KeepAlive(this);
			return;
		}


		/// <summary>
		/// Flattens every material group into one list, so material IDs are lost. The list follows
		/// the dictionary's enumeration order.
		/// </summary>
		internal List<PolygonMesh> CreatePolygonMesh(RevitElement element, RevitGeometries geometries, [MarshalAs(UnmanagedType.U1)]bool replaced)
		{
			var ret = new List<PolygonMesh>();
			var meshs = CreatePolygonMeshes(element, geometries, replaced);
			foreach (var ms in meshs.Values)
			{
				ret.AddRange(ms);
			}
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// Passes a null element through to the overload above.
		/// </summary>
		internal List<PolygonMesh> CreatePolygonMesh(RevitGeometries geometries, [MarshalAs(UnmanagedType.U1)]bool replaced)
		{
			return CreatePolygonMesh(null, geometries, replaced);
		}
	}
}
