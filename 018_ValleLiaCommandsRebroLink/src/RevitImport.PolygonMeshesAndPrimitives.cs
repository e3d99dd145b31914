/*
 * Turns Revit link geometry into CAD primitives for import. CreatePolygonMeshes walks each visible
 * polygon-mesh geometry and packs its triangles into PolygonMesh entities. Entities are split by
 * face count and, in realistic mode, by material color, and the finished entities are grouped by
 * the alpha of their color. SetupUserParts_GetPrimitiveList gathers those meshes for a part's main
 * and sub-component geometry, while the other helpers build 2D primitive lists, map a category to
 * a group key, and chain curves into a closed counter-clockwise outline.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Commands.RebroLink
{
	/// <summary>
	///	Revit Linkデータのインポートを行うコマンド
	/// </summary>
	public partial class RevitImport : FacilityCommand
	{
		/// <summary>	PolygonMeshの生成		</summary>
		/// <param name="element">		Revit文書の要素<param>
		/// <param name="geometries">	要素の描画データ<param>
		/// <param name="replaced">		置き換え済みのジオメトリを対象とするか<param>
		/// <returns>	ポリゴンメッシュの辞書<returns>
		internal System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh>> CreatePolygonMeshes(
			RebroLinkForRevit.Documents.RevitElement element, RebroLinkForRevit.Geometries.RevitGeometries geometries, [MarshalAs(UnmanagedType.U1)] bool replaced)
		{
			// Result keyed by alpha value (0 is stored as 255); lists keep growing across all
			// geometries of the call.
			System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh>> colorMeshDictionary
				= new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh>>();

			// Rebuilt for each geometry: material color to the entities made for it, with key 0
			// holding entities not tied to a material color.
			System.Collections.Generic.Dictionary<uint, System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh>> primitivesByColorDictionary = null;
			ValleLia.Primitives.PolygonMesh polygonMesh = null;
			ValleLia.Math.PolygonMesh shape = null;
			System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh> primitives = null;
			// Maps a Revit vertex index to the vertex already added to the current shape, so a
			// vertex shared by several triangles is added only once.
			System.Collections.Generic.Dictionary<int, ValleLia.Math.PolygonMesh.Vertex> vertexDictionary = null;
			foreach (RebroLinkForRevit.Geometries.RevitGeometry geometry in geometries)
			{
				// Geometry with no visibility data is kept; only geometry explicitly not shown in
				// fine detail is skipped.
				if (geometry.GetVisibility() != null && !geometry.GetVisibility().IsShownInFine)
				{
					continue;
				}

				RebroLinkForRevit.Geometries.RevitPolygonMesh rebroLinkPolygonMesh;
				if ((rebroLinkPolygonMesh = geometry as RebroLinkForRevit.Geometries.RevitPolygonMesh) == null)
				{
					continue;
				}
				// With replaced set, geometry already marked Replaced is dropped unless the debug
				// flag ReplacedArchitectureNotDelete is on.
				if (replaced)
				{
					if (rebroLinkPolygonMesh.Replaced)
					{
						if (!this.importSettingsDialog.get_DebugFlag("ReplacedArchitectureNotDelete"))
						{
							continue;
						}
					}
				}

				primitivesByColorDictionary = new System.Collections.Generic.Dictionary<uint, System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh>>();
				polygonMesh = null;
				shape = null;
				foreach (RebroLinkForRevit.Geometries.RevitPolygonMesh.Mesh mesh in rebroLinkPolygonMesh.Meshes)
				{
					// In realistic mode a change of material color closes the open entity and
					// reopens the last entity of the new color, if any. With meshes colored A, B,
					// A, the third mesh keeps filling A's entity instead of starting another.
					if (this.importSettingsDialog.IsRealistic && polygonMesh != null && polygonMesh.CGColor != mesh.MaterialColor)
					{
						polygonMesh.SetShape(shape);
						polygonMesh = null;
						shape = null;
						primitives = null;
						if (primitivesByColorDictionary.TryGetValue(mesh.MaterialColor, out primitives))
						{
							int lastIndex = primitives.Count - 1;
							polygonMesh = primitives[lastIndex];
							shape = polygonMesh.GetShape();
						}
					}
					// Reset per Revit mesh because its face indices refer only to that mesh's
					// Vertexs.
					vertexDictionary = new System.Collections.Generic.Dictionary<int, ValleLia.Math.PolygonMesh.Vertex>();
					//	CADでのポリゴンメッシュエンティティあたりの面数制限
					if (polygonMesh != null && !this.importSettingsDialog.get_DebugFlag("PolygonMeshNotDivide") &&
						(mesh.Faces.Count + shape.FaceCount) > 1000)
					{
						// Adding a whole mesh must not push an open entity past 1000 faces; with
						// 800 faces open and a 300-face mesh (1100), the entity is closed and the
						// mesh starts a fresh one. The debug flag PolygonMeshNotDivide turns this
						// off.
						polygonMesh.SetShape(shape);
						polygonMesh = null;
						shape = null;
					}
					foreach (RebroLinkForRevit.Geometries.RevitPolygonMesh.Mesh.Face face in mesh.Faces)
					{
						// A new entity is started lazily on the first face that needs one and is
						// registered in its color list straight away, so the list keeps creation
						// order and its last item is the one reopened on a color change.
						if (polygonMesh == null)
						{
							primitives = null;
							polygonMesh = new ValleLia.Primitives.PolygonMesh();
							shape = polygonMesh.GetShape();
							polygonMesh.HL_NoneCrossLineMeshInEntity = true;
							if (this.importSettingsDialog.IsRealistic && mesh.MaterialColor != 0U)
							{
								uint materialColor = mesh.MaterialColor;
								// The entity color is only set when it differs from the element's
								// own material color, or when no element is given.
								if (element == null || element.MaterialColor != materialColor)
								{
									polygonMesh.CGColor = materialColor;
								}
								if (!primitivesByColorDictionary.TryGetValue(mesh.MaterialColor, out primitives))
								{
									primitives = new System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh>();
									primitivesByColorDictionary[mesh.MaterialColor] = primitives;
								}
							}
							else
							{
								// Non-realistic mode and meshes with color 0 both share the key 0
								// list.
								if (!primitivesByColorDictionary.TryGetValue(0U, out primitives))
								{
									primitives = new System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh>();
									primitivesByColorDictionary[0U] = primitives;
								}
							}
							primitives.Add(polygonMesh);
							// Cached vertices belong to the previous shape, so they cannot be
							// reused in the new one.
							vertexDictionary.Clear();
						}
						// Each face is a triangle of indices 0 to 2; each index is converted and
						// added with polygonVertexEpsilon the first time it appears in this shape.
						if (!vertexDictionary.ContainsKey(face.GetIndex(0)))
						{
							ValleLia.Math.PointF point = (ValleLia.Math.PointF)mesh.Vertexs[face.GetIndex(0)];
							vertexDictionary[face.GetIndex(0)] = shape.AddVertex(point, polygonVertexEpsilon, true);
						}
						if (!vertexDictionary.ContainsKey(face.GetIndex(1)))
						{
							ValleLia.Math.PointF point2 = (ValleLia.Math.PointF)mesh.Vertexs[face.GetIndex(1)];
							vertexDictionary[face.GetIndex(1)] = shape.AddVertex(point2, polygonVertexEpsilon, true);
						}
						if (!vertexDictionary.ContainsKey(face.GetIndex(2)))
						{
							ValleLia.Math.PointF point3 = (ValleLia.Math.PointF)mesh.Vertexs[face.GetIndex(2)];
							vertexDictionary[face.GetIndex(2)] = shape.AddVertex(point3, polygonVertexEpsilon, true);
						}
						//	エッジを表示しない
						//	四角面に見せる為にエッジフラグを使用する
						shape.AddFace(vertexDictionary[face.GetIndex(0)], vertexDictionary[face.GetIndex(1)], vertexDictionary[face.GetIndex(2)], vertexDictionary[face.GetIndex(0)], 
										(ValleLia.Math.Mesh.FaceEdgeFlags)0x10, (ValleLia.Math.Mesh.FaceEdgeFlags)0x10, (ValleLia.Math.Mesh.FaceEdgeFlags)0x10, (ValleLia.Math.Mesh.FaceEdgeFlags)0x10);

						//	CADでのポリゴンメッシュエンティティあたりの面数制限
						if (!this.importSettingsDialog.get_DebugFlag("PolygonMeshNotDivide") && 
							shape.FaceCount >= 2000)
						{
							// Hard cap checked after every face: at 2000 faces the entity is
							// closed and the next face starts a new one, even in the middle of a
							// Revit mesh.
							polygonMesh.SetShape(shape);
							polygonMesh = null;
							shape = null;
						}
					}
				}
				// The last open entity gets its shape written back here, as every closing point
				// above does.
				if (polygonMesh != null)
				{
					polygonMesh.SetShape(shape);
				}
				//	
				//	3Ｄモデルの設定
				//	
				foreach (int key in primitivesByColorDictionary.Keys)
				{
					//	アルファ値0は透明として扱われ表示されないため255とする
					System.Drawing.Color col = System.Drawing.Color.FromArgb(key);
					// FromArgb takes alpha from the top byte, so a key such as 0x00RRGGBB, or 0
					// for uncolored meshes, lands in the 255 group.
					int a = col.A;
					if (a == 0)
					{
						a = 255;
					}
					System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh> list = null;
					// Grouping is by alpha only, so different colors with the same alpha share one
					// list.
					if (!colorMeshDictionary.TryGetValue(a, out list))
					{
						list = new System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh>();
						colorMeshDictionary[a] = list;
					}
					foreach (ValleLia.Primitives.PolygonMesh primitive in primitivesByColorDictionary[(uint)key])
					{
						// Each finished entity has its face edges checked and its edge flags set
						// from polygonMeshEdgeAngle, then its shape is written back before being
						// added.
						ValleLia.Math.PolygonMesh polygonMesh2 = primitive.GetShape();
						polygonMesh2.CheckFaceEdge();
						polygonMesh2.SetEdgeFlag(polygonMeshEdgeAngle);
						primitive.SetShape(polygonMesh2);
						list.Add(primitive);
					}
				}
			}

			// Keeps this instance reachable until the method has finished.
			GC.KeepAlive(this);
			return colorMeshDictionary;
		}

		/// <summary>	PolygonMeshの生成		</summary>
		/// <param name="geometries">	要素の描画データ<param>
		/// <param name="replaced">		置き換え済みのジオメトリを対象とするか<param>
		/// <returns>	ポリゴンメッシュの辞書<returns>
		internal System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh>> CreatePolygonMeshes(
			RebroLinkForRevit.Geometries.RevitGeometries geometries, [MarshalAs(UnmanagedType.U1)] bool replaced)
		{
			// With no element, any nonzero material color is set on the entity in realistic mode.
			return this.CreatePolygonMeshes(null, geometries, replaced);
		}

		/// <summary>	Entitiesの生成		</summary>
		/// <param name="primBase">		もとになるエンティティ<param>
		/// <returns>	複数のジオメトリを一つのエンティティにしたエンティティ群<returns>
		internal ValleLia.Databases.DbEntities CreateEntities(ValleLia.Primitives.Primitive primBase)
		{
			// Passes straight through to the base class helper.
			return base.CreateEntitiesPrimitiveBase(primBase);
		}

		private static string GetAggregateGroupKeyByCategory(RevitEnum.BuiltInCategory builtInCategory)
		{
			// Several electrical and device categories share ElectricalAppliances, lighting
			// fixtures and devices get their own keys, and any other category falls back to Etc.
			switch (builtInCategory)
			{
			case RevitEnum.BuiltInCategory.OST_ElectricalFixtures:
			case RevitEnum.BuiltInCategory.OST_ElectricalEquipment:
			case RevitEnum.BuiltInCategory.OST_FireAlarmDevices:
			case RevitEnum.BuiltInCategory.OST_DataDevices:
			case RevitEnum.BuiltInCategory.OST_CommunicationDevices:
			case RevitEnum.BuiltInCategory.OST_SecurityDevices:
			case RevitEnum.BuiltInCategory.OST_NurseCallDevices:
			case RevitEnum.BuiltInCategory.OST_TelephoneDevices:
				return "ElectricalAppliances";
			case RevitEnum.BuiltInCategory.OST_LightingFixtures:
				//	照明器具
				return "Luminaire";
			case RevitEnum.BuiltInCategory.OST_LightingDevices:
				return "Switch";
			default:
				return "Etc";
			}
		}

		/// <summary>	世界座標系でのプリミティブリストの取得		</summary>
		/// <param name="contentsItem">		内容アイテム<param>
		/// <param name="element">			内容アイテムの要素(内容アイテムのルート要素か子要素であるRevitElement)<param>
		/// <returns>	プリミティブリスト<returns>
		private ValleLia.Primitives.PrimitiveList SetupUserParts_GetPrimitiveList(ContentsItem contentsItem,
			RebroLinkForRevit.Elements.RevitPartsInstance element, [MarshalAs(UnmanagedType.U1)] bool isCEQParts)
		{
			ValleLia.Primitives.PrimitiveList primitiveList = new ValleLia.Primitives.PrimitiveList();
			// Parts are looked up by the instance's PartsID; if none is found, an empty list is
			// returned.
			RebroLinkForRevit.Documents.RevitParts parts = contentsItem.Contents.GetParts(element.PartsID);
			if (parts != null)
			{
				//	パーツのプリミティブの生成
				if (!isCEQParts && this.importSettingsDialog.IsRealistic)
				{
					// Realistic mode for non-CEQ parts: meshes are built per alpha group and
					// merged with the sub-component meshes.
					System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh>>
						primitiveDictionary = this.CreatePolygonMeshes(element, parts.Geometries, false);
					// If the main geometry yields nothing, sub-components are not examined and an
					// empty list is returned.
					if (primitiveDictionary.Count == 0)
					{
						GC.KeepAlive(this);
						return new ValleLia.Primitives.PrimitiveList();
					}

					System.Collections.Specialized.StringCollection strColl = new System.Collections.Specialized.StringCollection();
					// For RGF families, sub-components whose key contains the fixed name are left
					// out.
					if (this.IsRGFFamily(contentsItem, element))
					{
						strColl.Add("サービススペース");
					}

					//	ジオメトリオブジェクトの取得
					foreach (string strKeyItem in parts.GeometriesOfSubComponents.Keys)
					{
						bool isIgnore = false;
						foreach (string strI in strColl)
						{
							if ((strKeyItem.IndexOf(strI)) >= 0)
							{
								isIgnore = true;
								break;
							}
						}
						if (!isIgnore)
						{
							System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh>>
								subPrimitivesDictionary = this.CreatePolygonMeshes(element, parts.GeometriesOfSubComponents[strKeyItem], false);
							// Sub-component meshes are appended to the matching alpha group, or
							// added as a new group.
							foreach (int key in subPrimitivesDictionary.Keys)
							{
								if (primitiveDictionary.ContainsKey(key))
								{
									primitiveDictionary[key].AddRange(subPrimitivesDictionary[key]);
								}
								else
								{
									primitiveDictionary[key] = subPrimitivesDictionary[key];
								}
							}
						}
					}

					//	ジオメトリオブジェクトの描画
					foreach (int key in primitiveDictionary.Keys)
					{
						// Groups with alpha below 240 are left out. An alpha of 128 is dropped,
						// while alpha 0 was already stored as 255 and is kept.
						if (key < 240)
						{
							continue;
						}
						foreach (ValleLia.Primitives.PolygonMesh polygonMesh in primitiveDictionary[key])
						{
							primitiveList.Add(polygonMesh);
						}
					}
				}
				else
				{
					// The other path uses CreatePolygonMesh's flat list and adds every mesh
					// without any alpha filtering.
					System.Collections.Generic.List<ValleLia.Primitives.PolygonMesh> primitives = this.CreatePolygonMesh(element, parts.Geometries, false);
					System.Collections.Specialized.StringCollection strColl = new System.Collections.Specialized.StringCollection();
					if (this.IsRGFFamily(contentsItem, element))
					{
						strColl.Add("サービススペース");
					}

					//	ジオメトリオブジェクトの取得
					foreach (string strKeyItem in parts.GeometriesOfSubComponents.Keys)
					{
						bool isIgnore = false;
						foreach (string strI in strColl)
						{
							if ((strKeyItem.IndexOf(strI)) >= 0)
							{
								isIgnore = true;
								break;
							}
						}
						if (!isIgnore)
						{
							primitives.AddRange(this.CreatePolygonMesh(element, parts.GeometriesOfSubComponents[strKeyItem], false));
						}
					}
					//	ジオメトリオブジェクトの描画
					foreach (ValleLia.Primitives.PolygonMesh polygonMesh in primitives)
					{
						primitiveList.Add(polygonMesh);
					}
				}
			}

			GC.KeepAlive(this);
			return primitiveList;
		}

		/// <summary>	世界座標系でのプリミティブリストの取得		</summary>
		/// <param name="contentsItem">		内容アイテム<param>
		/// <param name="element">			内容アイテムの要素(内容アイテムのルート要素か子要素であるRevitElement)<param>
		/// <param name="hiddenAreaPrmList">	非表示の領域のプリミティブ群<param>
		/// <returns>	プリミティブリスト<returns>
		private ValleLia.Primitives.PrimitiveList SetupUserParts_GetSinglePrimitiveList(ContentsItem contentsItem,
			RebroLinkForRevit.Elements.RevitPartsInstance element, ValleLia.Primitives.PrimitiveList hiddenAreaPrmList)
		{
			ValleLia.Primitives.PrimitiveList primitiveList = new ValleLia.Primitives.PrimitiveList();
			RebroLinkForRevit.Documents.RevitParts parts = contentsItem.Contents.GetParts(element.PartsID);
			if (parts != null)
			{
				// Create2DPrimitive fills primitiveList from the part's geometry, given the
				// hidden-area primitives.
				this.Create2DPrimitive(parts.Geometries, primitiveList, hiddenAreaPrmList);
			}

			GC.KeepAlive(this);
			return primitiveList;
		}

		/// <summary>
		///	タグファミリの描画用のプリミティブ群を取得
		/// </summary>
		/// <param name="mepFamily">画像を描画する対象のデータ</param>
		/// <param name="hiddenAreaPrmList">非表示の領域のプリミティブ群</param>
		/// <returns>描画用のプリミティブ群</returns>
		private ValleLia.Primitives.PrimitiveList SetupUserParts_GetAnnotationSymbolPrimitiveList(
			RebroLinkForRevit.Documents.RevitMEPFamily mepFamily, ValleLia.Primitives.PrimitiveList hiddenAreaPrmList)
		{
			ValleLia.Primitives.PrimitiveList primitiveList = new ValleLia.Primitives.PrimitiveList();
			if (mepFamily != null)
			{
				// Same as above for the family's annotation symbol geometry; a null family gives
				// an empty list.
				this.Create2DPrimitive(mepFamily.AnnotationSymbolGeometries, primitiveList, hiddenAreaPrmList);
			}

			GC.KeepAlive(this);
			return primitiveList;
		}

		private static ValleLia.Math.PointArray CreatePointArrayByCurves(System.Collections.Generic.List<RebroLinkForRevit.Geometries.RevitCurve> curveList,
			ref System.Collections.Generic.List<RebroLinkForRevit.Geometries.RevitCurve> remainCurveList)
		{
			// Curves are tessellated and joined end to end into one point chain.
			ValleLia.Math.PointArray pointArray = new ValleLia.Math.PointArray();
			System.Collections.Generic.List<RebroLinkForRevit.Geometries.RevitCurve> list = new System.Collections.Generic.List<RebroLinkForRevit.Geometries.RevitCurve>();
			list.AddRange(curveList);
			bool connected;
			do
			{
				connected = false;
				// Greedy chaining: the first curve is taken as is, then each pass takes the first
				// remaining curve whose start or end is near the chain's last point. Its points
				// are reversed when its end matches, and the loop stops when no curve connects.
				for (int num = 0; num < list.Count; num++)
				{
					RebroLinkForRevit.Geometries.RevitCurve revitCurve = list[num];
					bool reverse = false;
					if (pointArray.Count != 0)
					{
						ValleLia.Math.Point point = pointArray[pointArray.Count - 1];
						bool nearStart = point.IsNear(revitCurve.PointS);
						reverse = point.IsNear(revitCurve.PointE);
						if (!nearStart && !reverse)
						{
							continue;
						}
					}
					ValleLia.Math.PointArray pa = revitCurve.Tessellate();
					if (reverse)
					{
						pa.Reverse();
					}
					pointArray.Add(pa);
					list.RemoveAt(num);
					connected = true;
					break;
				}
			}
			while (list.Count != 0 && connected);

			// Curves that never joined the chain are handed back to the caller.
			remainCurveList = new System.Collections.Generic.List<RebroLinkForRevit.Geometries.RevitCurve>();
			remainCurveList.AddRange(list);
			if (pointArray.Count != 0)
			{
				ValleLia.Math.Point near = pointArray[pointArray.Count - 1];
				ValleLia.Math.Point near2 = pointArray[0];
				// An open chain, with first and last points not near each other, gives an empty
				// array, though remainCurveList is still filled.
				if (!near2.IsNear(near))
				{
					return new ValleLia.Math.PointArray();
				}
				// Collinear points are removed and a clockwise loop in XY is reversed, so a closed
				// result is always counter-clockwise.
				pointArray.RemoveOnLinePoint(true);
				if (pointArray.IsClockwiseXY())
				{
					pointArray.Reverse();
				}
			}
			return pointArray;
		}
	}
}
