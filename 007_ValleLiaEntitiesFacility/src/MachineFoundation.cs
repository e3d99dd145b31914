/*
 * Models a machine foundation as a closed outline of 2D vertices held in a Polyface (origin point,
 * normal and in-plane vector), extruded by a thickness between two parallel planes tilted by
 * NormalOfUpper. Setters call Backup before changing anything, keep the polyface placement and
 * PartsAlignmentInfo in step, and refresh the "型番" property from FormatedSize. GetPolyfaceSolid
 * turns the state into a solid that drawing, bounding boxes, search points, trackers and the
 * named-parameter lookup all use. Inserting or removing a vertex rewrites index-based link
 * parameters held by other entities, and Read rebuilds the polyface placement from
 * PartsAlignmentInfo, which Write does not store itself.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities.FacilityItems;
using ViewMaskFlags = ValleLia.Databases.Part.ViewMaskFlags;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 機械基礎
	/// </summary>
	[Serializable()]
	public class MachineFoundation : FacilityEntity,
			ICreatePrimitiveList,
			IModifyOnAxis
	{
		#region メンバ変数・プロパティ
		/// <summary>
		/// ポリフェイス情報
		/// </summary>
		Polyface polyface;
		
		/// <summary>
		/// 上面の勾配
		/// </summary>
		Point normalOfUpper;
		
		/// <summary>
		/// 厚み
		/// </summary>
		double foundationThickness = 0;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MachineFoundation() {
			// The polyface is created here so every property, Copy and Read can use it without a
			// null check.
			polyface = new Polyface();
		}
		
		/// <summary>
		/// 向きベクトル（作図専用バーチャル情報）
		/// </summary>
		public Point Normal {
			get {
				var result = polyface.Normal;
				
				return result;
			}
			set {
				// An assignment equal to the current normal returns before Backup, so a no-op
				// leaves no undo step.
				if (value == polyface.Normal) {
					return;
				}
				
				// Backup comes before any change; the alignment info is read, changed and assigned
				// back as a whole, then the polyface gets the same normal so both copies agree.
				Backup();
				var alignmentInfo = PartsAlignmentInfo;
				alignmentInfo.Normal = value;
				PartsAlignmentInfo = alignmentInfo;
				polyface.Normal = value;
			}
		}
		
		/// <summary>
		/// 方向ベクトル（作図専用バーチャル情報）
		/// </summary>
		public Point Vector {
			get {
				var result = polyface.Vector;
				
				return result;
			}
			set {
				if (value == polyface.Vector) {
					return;
				}
				
				// Same pattern as Normal: Backup first, then alignment info and polyface both
				// receive the new in-plane vector.
				Backup();
				var alignmentInfo = PartsAlignmentInfo;
				alignmentInfo.Vector = value;
				PartsAlignmentInfo = alignmentInfo;
				polyface.Vector = value;
			}
		}
		
		/// <summary>
		/// Y方向ベクトル
		/// </summary>
		public Point YVector {
			get {
				Point vector = Vector;
				// The cross product Normal × Vector gives the in-plane axis at right angles to
				// Vector; for Normal = Z and Vector = X it yields Y, normalised to unit length.
				Point yVector = Point.Cross(Normal, vector);
				Point unitVector = yVector.UnitVector();
				
				return unitVector;
			}
		}
		
		/// <summary>
		/// 作図点（下面の左下の点）
		/// </summary>
		public override Point BasePoint {
			get {
				// The getter reads PartsAlignmentInfo, while the setter compares against
				// polyface.Point and then writes both.
				var alignmentInfo = PartsAlignmentInfo;
				return alignmentInfo.Point;
			}
			set {
				if (polyface.Point == value) {
					return;
				}
				
				Backup();
				
				var alignmentInfo = PartsAlignmentInfo;
				alignmentInfo.Point = value;
				PartsAlignmentInfo = alignmentInfo;
				polyface.Point = value;
			}
		}
		
		/// <summary>
		/// 幅
		/// </summary>
		public double Width {
			get {
				// Width is the X extent of the polyface range, rounded to two decimals, so it
				// follows whatever the vertices currently span.
				Rectangle rectangle = polyface.GetRange();
				return Calc.Round(rectangle.Width, 2);
			}
			set {
				// RoundEntity is applied before the equality test so a value that rounds to the
				// current width does nothing.
				value = Calc.RoundEntity(value);
				if (value == Width) {
					return;
				}
				
				Backup();
				
				// Every vertex X is multiplied by the ratio of new to old width, scaling the
				// outline about the local X = 0 axis; e.g. width 1000 set to 1500 gives m = 1.5
				// and a vertex at X = 400 moves to 600.
				double m = value / Width;
				{
					int i = 0;
					int cnt = polyface.Vertexs.Count;
					if (cnt > 0) {
						do {
							Point2D p = polyface.Vertexs[i];
							p.X = p.X * m;
							polyface.Vertexs[i] = p;
							++i;
						} while (i < cnt);
					}
				}
				string name;
				name = "型番";
				string group;
				group = "";
				// The "型番" property is rewritten with the new size text so it follows the
				// geometry; the same refresh recurs after every size or shape change below.
				SetPropertyValue(name, FormatedSize, group, PartsDataTypes.StringResource);
			}
		}
		
		/// <summary>
		/// 縦、奥行
		/// </summary>
		public double HeightSize {
			get {
				// HeightSize is the Y extent of the polyface range, rounded to two decimals.
				Rectangle rectangle = polyface.GetRange();
				return Calc.Round(rectangle.Height, 2);
			}
			set {
				value = Calc.RoundEntity(value);
				if (value == HeightSize) {
					return;
				}
				
				Backup();
				
				// Vertex Y values are scaled by new/old height, the Y counterpart of the Width
				// setter; e.g. 2000 to 1000 halves every Y.
				double m = value / HeightSize;
				{
					int i = 0;
					int cnt = polyface.Vertexs.Count;
					if (cnt > 0) {
						do {
							Point2D p = polyface.Vertexs[i];
							p.Y = p.Y * m;
							polyface.Vertexs[i] = p;
							++i;
						} while (i < cnt);
					}
				}
				string name;
				name = "型番";
				string group;
				group = "";
				SetPropertyValue(name, FormatedSize, group, PartsDataTypes.StringResource);
			}
		}
		
		/// <summary>
		/// 厚み
		/// </summary>
		public double Thickness {
			get {
				return foundationThickness;
			}
			set {
				// Thickness is rounded to two decimals with Calc.Round, unlike Width and
				// HeightSize which use RoundEntity.
				value = Calc.Round(value, 2);
				if (value == Thickness) {
					return;
				}
				
				Backup();
				
				foundationThickness = value;
				string name;
				name = "型番";
				string group;
				group = "";
				SetPropertyValue(name, FormatedSize, group, PartsDataTypes.StringResource);
			}
		}
		
		/// <summary>
		/// 上面の勾配ベクトル
		/// </summary>
		public Point NormalOfUpper {
			get {
				return normalOfUpper;
			}
			set {
				if (value == normalOfUpper) {
					return;
				}
				
				Backup();
				var alignmentInfo = PartsAlignmentInfo;
				// Only the normalOfUpper field takes the new slope; the alignment normal is
				// refreshed from the polyface normal, not from the new value.
				alignmentInfo.Normal = polyface.Normal;
				PartsAlignmentInfo = alignmentInfo;
				normalOfUpper = value;
			}
		}
		
		/// <summary>
		/// ＧＬからの天端の高さ（属する階からの高さ）
		/// </summary>
		public double IntervalFromTop {
			get {
				double val;
				// The top height is the base Z plus Thickness, converted by FloorHeightSetting to
				// a height relative to BaseFloorName.
				double newHeight = BasePoint.Z + Thickness;
				val = FloorHeightSetting.GetReviceHeightFromFloor(newHeight, BaseFloorName);
				return val;
			}
			set {
				value = Calc.RoundEntity(value);
				Backup();
				// There is no equality check, so Backup runs even for an unchanged value; the
				// difference between requested and current top height shifts the origin Z, e.g.
				// current 500 and requested 800 raises Z by 300.
				double interval = value - IntervalFromTop;
				polyface.Point.Z = polyface.Point.Z + interval;
				
				// The alignment point is then copied from the moved polyface origin so BasePoint
				// reports the new height.
				var alignmentInfo = PartsAlignmentInfo;
				
				alignmentInfo.Point = polyface.Point;
				PartsAlignmentInfo = alignmentInfo;
			}
		}
		
		/// <summary>
		/// ＧＬからの底面の高さ（属する階からの高さ）
		/// </summary>
		public double IntervalFromBottom {
			get {
				double val;
				Point newPoint = BasePoint;
				// The bottom height is the base Z alone, converted relative to BaseFloorName.
				val = FloorHeightSetting.GetReviceHeightFromFloor(newPoint.Z, BaseFloorName);
				return val;
			}
			set {
				// Rounded with Calc.Round to two decimals, unlike IntervalFromTop which uses
				// RoundEntity.
				value = Calc.Round(value, 2);
				Backup();
				// Like IntervalFromTop, the difference moves only the Z of the origin; thickness
				// and outline stay as they are.
				double interval = value - IntervalFromBottom;
				polyface.Point.Z = polyface.Point.Z + interval;
				
				var alignmentInfo = PartsAlignmentInfo;
				
				alignmentInfo.Point = polyface.Point;
				PartsAlignmentInfo = alignmentInfo;
			}
		}
		
		/// <summary>
		/// 表面積（側面＋上面）
		/// </summary>
		public double SurfaceArea {
			get {
				PointArray points = polyface.GetPoints();
				// The plan area is taken in XY from the outline points in mm² and converted to m²
				// by two factors of 0.001.
				double val = (points.AreaXY() * 0.001 * 0.001);

				// Each edge, with the last vertex wrapping to the first, adds its XY length in
				// metres times Thickness in metres; e.g. a 1000×2000 outline 500 thick gives 2 m²
				// top plus 6 m × 0.5 m = 3 m² sides, 5 m² in all.
				int i = 0;
				while (i < points.Count) {
					int nextI = i + 1;
					if (nextI == points.Count) {
						nextI = 0;
					}
					
					Point vertex1 = points[i];
					Point vertex2 = points[nextI];
					Point vector = vertex2 - vertex1;
					double lengthInM = vector.LengthXY() * 0.001;
					val += (Thickness * lengthInM * 0.001);
					++i;
				}

				// Only the top face and sides are summed; the bottom face is not added.
				var result = Calc.Round(val, 2);
				
				return result;
			}
		}
		
		/// <summary>
		/// 体積
		/// </summary>
		public double Volume {
			get {
				// Volume is the XY plan area in m² times Thickness converted from mm to m; e.g. 2
				// m² × 0.5 m = 1 m³, rounded to two decimals.
				double val = (polyface.GetPoints().AreaXY() * 0.001 * 0.001);
				val = Thickness * val * 0.001;

				double result = Calc.Round(val, 2);
				return result;
			}
		}
		
		/// <summary>
		/// ＧＬからの機械基礎天端の高さ最大値（属する階からの高さ）
		/// </summary>
		public double RelativeHeight {
			get {
				double val;
				// Computed from the base point Z, the same value the IntervalFromBottom getter
				// returns.
				Point newPoint = BasePoint;
				val = FloorHeightSetting.GetReviceHeightFromFloor(newPoint.Z, BaseFloorName);
				return val;
			}
		}
		
		/// <summary>
		/// 頂点リスト
		/// </summary>
		public Point2DArray Vertexs => polyface.Vertexs;
		
		/// <summary>
		/// 頂点インデックス
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Vertex")]
		public Point2D this[int index] {
			get {
				// An out-of-range index reads as Point2D.Empty instead of throwing.
				if (index >= 0 && index < Vertexs.Count) {
					return polyface.Vertexs[index];
				}
				else {
					return Point2D.Empty;
				}
			}
			set {
				// An out-of-range write is ignored silently, and an unchanged value returns before
				// Backup.
				if (index >= 0 && index < Vertexs.Count) {
					if (this[index] == value) {
						return;
					}
					
					Backup();
					
					polyface.Vertexs[index] = value;
				}
			}
		}
		
		/// <summary>
		/// ポリフェース情報
		/// </summary>
		public Polyface Polyface => polyface;
		
		/// <summary>
		/// フォーマットされたサイズ文字列
		/// </summary>
		public string FormatedSize {
			get {
				string name;
				name = "×";
				string name1;
				name1 = "×";
				string name2;
				name2 = "H";
				string val;
				// Produces text such as "1000×2000×500H" (width × height × thickness), using the
				// rounded property values and default number formatting.
				val = Width + name1 + HeightSize + name + Thickness + name2;
				
				return val;
			}
		}
		
		/// <summary>
		/// フォーマット名称
		/// </summary>
		public override string Appellation {
			get {
				string name;
				name = " ";
				string val;
				// Item name and size text joined by one space, e.g. a parts name followed by
				// "1000×2000×500H".
				val = FormatedItemName + name + FormatedSize;
				
				return val;
			}
		}
		
		/// <summary>
		/// フォーマット品名
		/// </summary>
		public string FormatedItemName => PartsName;
		#endregion メンバ変数・プロパティ
	
		#region メソッド
		/// <summary>
		/// 頂点が削除されたら、リンク情報を変更する。
		/// </summary>
		/// <param name="deletePointIndex">(I/ ) 削除される頂点インデックス</param>
		protected void DeletePassPointChangeLinkedItem(int deletePointIndex) {
			// Rewrites link parameters that other entities hold on this foundation after vertex
			// deletePointIndex is removed; RemoveVertex calls it before the vertex is removed, so
			// Vertexs.Count here is still the old count.
			Backup();
			
			// Each linked entity is searched for link items that point back at this entity's ID
			// and carry a parameter such as "PassPointOfLower(3)" or "OnLineOfLower(2)[0.4]".
			List<UInt32> list = GetLinkedList();
			if (list != null) {
				List<LinkageItem> newLinkageItemList = new List<LinkageItem>();
				int pointIndex;
				string funcName;
				int parenthesisNum;
				string nameWork;
				string parameter1;
				DbEntity dbEntity;
				LinkageItem itemWork;
				LinkageItem newItem;
				double bracketNum;

				foreach (var currentId in list) {
					dbEntity = FindEntity(currentId);
					if (dbEntity != null) {
						// The count is re-read on every pass because items are deleted inside the
						// loop.
						for (int j = 0; j < dbEntity.CountLinkageItem(); ++j) {
							itemWork = dbEntity.GetLinkageItem(j);
							
							if (itemWork.ID == ID && string.IsNullOrEmpty(itemWork.Parameter1) == false) {
								parameter1 = itemWork.Parameter1;
								funcName = StringConvert.GetParameterName(parameter1);
								// The parenthesised number is a vertex or edge index and the
								// bracketed number a fraction along a line.
								pointIndex = StringConvert.GetParameterParenthesisToInt(parameter1, 0);
								bracketNum = StringConvert.GetParameterBracketToDouble(parameter1, 0);

								// These three names are indexed by vertex: the item on the deleted
								// vertex is dropped and items on higher vertices move down by one,
								// e.g. PassPointOfUpper(5) becomes PassPointOfUpper(4) when vertex
								// 3 is deleted.
								if (funcName == "PassPointOfLower" ||
										funcName == "PassPointOfUpper" ||
										funcName == "OnLine" ) {
								
									if (pointIndex == deletePointIndex) {
										dbEntity.DeleteLinkageItem(itemWork.Name);
										// Stepping j back keeps the item that slid into slot j
										// from being skipped after the deletion.
										--j;
										
									}
									else if (pointIndex > deletePointIndex) {
										// A copy of the item is kept before deleting it so its
										// name and second parameter survive into the rebuilt
										// entry.
										newItem = new LinkageItem(itemWork);
										dbEntity.DeleteLinkageItem(itemWork.Name);
										
										if (funcName == "OnLine") {
											parenthesisNum = pointIndex - 1;
											// OnLine keeps its bracket fraction; the point-only
											// names carry no bracket.
											nameWork = funcName + "(" + parenthesisNum + ")[" + bracketNum + "]";
										}
										else {
											parenthesisNum = pointIndex - 1;
											nameWork = funcName + "(" + parenthesisNum + ")";
										}
										
										newItem.Parameter1 = nameWork;
										newLinkageItemList.Add(newItem);
										--j;
									}
								}
								else if (funcName == "OnLineOfLower" ||
										funcName == "OnLineOfUpper") {

									// Edge-indexed names: edge i runs from vertex i to i+1, so
									// removing vertex d merges edges d-1 and d into one edge d-1,
									// and every edge from d-1 onward needs rewriting.
									if (pointIndex >= deletePointIndex - 1) {
										newItem = new LinkageItem(itemWork);
										dbEntity.DeleteLinkageItem(itemWork.Name);
										
										// The fraction on the first merged edge is halved so it
										// lands in [0, 0.5] of the new edge, e.g.
										// OnLineOfLower(2)[0.4] becomes (2)[0.2] when vertex 3 is
										// deleted.
										if (pointIndex == deletePointIndex - 1) {
											parenthesisNum = pointIndex;
											double br = bracketNum * 0.5;
											nameWork = funcName + "(" + parenthesisNum + ")[" + br + "]";
										}
										else if (pointIndex == deletePointIndex) {
											int nextIndex;
											// Fractions on the second merged edge map to [0.5, 1],
											// e.g. (3)[0.4] becomes (2)[0.7]; when vertex 0 is
											// deleted the merged edge wraps to Count-2, the last
											// edge index once one vertex is gone.
											if (pointIndex - 1 < 0) {
												nextIndex = Vertexs.Count - 2;
											}
											else {
												nextIndex = pointIndex - 1;
											}
											
											parenthesisNum = nextIndex;
											double br = bracketNum * 0.5 + 0.5;
											nameWork = funcName + "(" + parenthesisNum + ")[" + br + "]";
										}
										else if (deletePointIndex == 0 && pointIndex == Vertexs.Count - 1) {
											// When vertex 0 is removed the old closing edge (last
											// vertex back to 0) is the first part of the merged
											// edge, now indexed Count-2, so its fraction is
											// halved.
											parenthesisNum = Vertexs.Count - 2;
											double br = bracketNum * 0.5;
											nameWork = funcName + "(" + parenthesisNum + ")[" + br + "]";
										}
										else {
											// Edges beyond the merge keep their fraction and move
											// down by one index, e.g. (5)[0.3] becomes (4)[0.3].
											int nextIndex;
											if (pointIndex - 1 < 0) {
												nextIndex = Vertexs.Count - 2;
											}
											else {
												nextIndex = pointIndex - 1;
											}

											parenthesisNum = nextIndex;
											double br = bracketNum;
											nameWork = funcName + "(" + parenthesisNum + ")[" + br + "]";
										}

										newItem.Parameter1 = nameWork;
										newLinkageItemList.Add(newItem);
										--j;
									}
								}
							}
						}
						
						// Rebuilt items are added only after the scan, so they are not met again
						// and shifted twice; they are re-linked with this entity as target.
						foreach (LinkageItem item in newLinkageItemList) {
							dbEntity.AddLinkageItem(item.Name, this, item.Parameter1, item.Parameter2);
						}
						
						// The list is cleared so rebuilt items of one entity are not added to the
						// next.
						newLinkageItemList.Clear();
					}
				}
			}
		}
		
		/// <summary>
		/// 頂点が追加されたら、リンク情報を変更する。
		/// </summary>
		/// <param name="addPointIndex">(I/ ) 追加される頂点インデックス</param>
		protected void AddPassPointChangeLinkedItem(int addPointIndex) {
			// Counterpart of DeletePassPointChangeLinkedItem for a vertex inserted at
			// addPointIndex, with the same scan, delete-copy-re-add pattern and step-back of j.
			Backup();
			
			List<UInt32> list = GetLinkedList();
			if (list != null) {
				List<LinkageItem> newLinkageItemList = new List<LinkageItem>();
				int pointIndex;
				string funcName;
				string nameWork;
				string parameter1;
				DbEntity dbEntity;
				LinkageItem itemWork;
				LinkageItem newItem;
				double bracketNum;
				
				foreach (var currentId in list) {
					dbEntity = FindEntity(currentId);
					if (dbEntity != null) {
						for (int j = 0; j < dbEntity.CountLinkageItem(); ++j) {
							itemWork = dbEntity.GetLinkageItem(j);
							
							if (itemWork.ID == ID && string.IsNullOrEmpty(itemWork.Parameter1) == false) {
								parameter1 = itemWork.Parameter1;
								funcName = StringConvert.GetParameterName(parameter1);
								pointIndex = StringConvert.GetParameterParenthesisToInt(parameter1, 0);
								bracketNum = StringConvert.GetParameterBracketToDouble(parameter1, 0);
								if (funcName == "PassPointOfLower" ||
										funcName == "PassPointOfUpper" ||
										funcName == "OnLine" ) {
								
									// Vertex-indexed items at or after the insertion index move up
									// by one, e.g. PassPointOfLower(3) becomes (4) when inserting
									// at 3.
									if (pointIndex >= addPointIndex) {
										newItem = new LinkageItem(itemWork);
										dbEntity.DeleteLinkageItem(itemWork.Name);
										
										if (funcName == "OnLine") {
											int newIndex = pointIndex + 1;
											nameWork = funcName + "(" + newIndex + ")[" + bracketNum + "]";
										}
										else {
											int shiftedIndex = pointIndex + 1;
											nameWork = funcName + "(" + shiftedIndex + ")";
										}
										
										newItem.Parameter1 = nameWork;
										newLinkageItemList.Add(newItem);
										--j;
									}
								}
								else if (funcName == "OnLineOfLower" ||
										funcName == "OnLineOfUpper") {

									// Edge addPointIndex-1 is split in two by the new vertex, and
									// every later edge moves up by one.
									if (pointIndex >= addPointIndex - 1) {
										newItem = new LinkageItem(itemWork);
										dbEntity.DeleteLinkageItem(itemWork.Name);
										
										if (pointIndex == addPointIndex - 1) {
											// A fraction of 0.5 or more falls on the second half,
											// which becomes edge addPointIndex with (br-0.5)*2,
											// e.g. inserting at 3 turns OnLineOfLower(2)[0.75]
											// into (3)[0.5].
											if (bracketNum >= 0.5) {
												int parenthesisNum = pointIndex + 1;
												double br = (bracketNum - 0.5) * 2;
												nameWork = funcName + "(" + parenthesisNum + ")[" + br + "]";
											}
											else {
												// A fraction below 0.5 stays on the same edge and is
												// doubled, e.g. (2)[0.2] becomes (2)[0.4].
												double br = bracketNum * 2;
												int parenthesisNum = pointIndex;
												nameWork = funcName + "(" + parenthesisNum + ")[" + br + "]";
											}
										}
										else {
											// Later edges keep their fraction and move up one
											// index, e.g. (4)[0.3] becomes (5)[0.3].
											int parenthesisNum = pointIndex + 1;
											double br = bracketNum;
											nameWork = funcName + "(" + parenthesisNum + ")[" + br + "]";
										}

										newItem.Parameter1 = nameWork;
										newLinkageItemList.Add(newItem);
										--j;
									}
								}
							}
						}
						
						foreach (LinkageItem item in newLinkageItemList) {
							dbEntity.AddLinkageItem(item.Name, this, item.Parameter1, item.Parameter2);
						}
						
						newLinkageItemList.Clear();
					}
				}
			}
		}
		
		/// <summary>
		/// 平面図に描画するポリフェイスソリッド群を取得する。
		/// </summary>
		/// <param name="drawingSurface">(I/ ) 図面面</param>
		/// <returns>ポリフェイスソリッド群</returns>
		public PrimitiveList GetPolyfaceSolids(IDrawingSurface drawingSurface) {
			PrimitiveList plist = new PrimitiveList();

			var solid = GetPolyfaceSolid();
			
			// The HL_NoneCrossLineMeshInEntity flag is set only for this plan-view list;
			// GetPolyfaceSolid itself leaves it untouched.
			solid.HL_NoneCrossLineMeshInEntity = true;
			
			plist.Add(solid);
			
			return plist;
		}

		/// <summary>
		/// ポリフェイスソリッドを取得する。
		/// </summary>
		/// <returns>ポリフェイスソリッド</returns>
		public PolyfaceSolid GetPolyfaceSolid() {
			// Builds the solid fresh on each call from the shared polyface plus this entity's
			// hatch, pen, paint and CG settings.
			PolyfaceSolid solid = new PolyfaceSolid();
			solid.SetPolyface(polyface);
			solid.HatchStyle = HatchStyle;
			solid.HatchPitch = HatchPitch;
			solid.HatchWidth = HatchWidth;
			solid.PenColor = PenColor;
			solid.PenWidth = PenWidth;
			solid.PenPattern = PenPattern;
			solid.Paint = Paint;
			solid.CGColor = CGColor;

			// The upper plane passes through BasePoint moved by Thickness along Normal; e.g. base
			// Z 100, Normal +Z and thickness 500 put it through Z 600.
			Point thicknessVector = Normal * Thickness;

			solid.PlaneOfUpper.Point = BasePoint + thicknessVector;
			// Both caps use NormalOfUpper, so top and bottom stay parallel and tilt together.
			solid.PlaneOfUpper.Normal = NormalOfUpper;

			solid.PlaneOfLower.Point = BasePoint;
			solid.PlaneOfLower.Normal = NormalOfUpper;
			
			solid.Normalize(true);
			
			return solid;
		}
		
		/// <summary>
		/// 頂点リストを設定する。
		/// </summary>
		/// <param name="points">(I/ ) 頂点リスト</param>
		public void SetPoints(PointArray points) {
			Backup();
			
			// After replacing the outline the origin is moved to the outline centre.
			polyface.SetPoints(points);
			SetBasePointToCenter();
		}

		/// <summary>
		/// 頂点を追加する
		/// </summary>
		/// <param name="index">(I/ ) インデックス</param>
		/// <param name="vertex">(I/ ) 追加頂点座標</param>
		public void InsertVertex(int index, Point2D vertex) {
			Backup();
			
			// Link parameters are shifted before the vertex is inserted, while indices still match
			// the old numbering.
			AddPassPointChangeLinkedItem(index);
			polyface.Vertexs.Insert(index, vertex);

			string name;
			name = "型番";
			string group;
			group = "";
			SetPropertyValue(name, FormatedSize, group, PartsDataTypes.StringResource);
		}
		
		/// <summary>
		/// 頂点を削除する
		/// </summary>
		/// <param name="index">(I/ ) インデックス</param>
		public void RemoveVertex(int index) {
			Backup();
			
			// Links are rewritten before RemoveAt because the delete routine relies on the old
			// vertex count for its wrap-around index.
			DeletePassPointChangeLinkedItem(index);
			polyface.Vertexs.RemoveAt(index);

			string name;
			name = "型番";
			string group;
			group = "";
			SetPropertyValue(name, FormatedSize, group, PartsDataTypes.StringResource);
		}

		/// <summary>
		/// 作図点を中心に設定する。
		/// </summary>
		public void SetBasePointToCenter() {
			Backup();
			
			Plane lower = new Plane();
			lower.Point = BasePoint;
			lower.Normal = NormalOfUpper;

			// The outline is captured before BasePoint moves and handed back to SetPoints
			// afterwards, so the outline keeps its place while its origin moves.
			PointArray points = polyface.GetPoints();
			
			Point normal = Normal;
			Rectangle rect = polyface.GetRange();
			// The range centre is projected along Normal onto the lower plane through the current
			// base point tilted by NormalOfUpper, giving the new origin on the bottom face.
			Point newBasePoint = lower.Project(rect.Center, normal);
			BasePoint = newBasePoint;
			
			polyface.SetPoints(points);

			string name;
			name = "型番";
			string group;
			group = "";
			SetPropertyValue(name, FormatedSize, group, PartsDataTypes.StringResource);
		}

		/// <summary>
		/// 頂点数がＯＫかどうかを判定する。
		/// </summary>
		/// <returns>true:頂点数＝ＮＧ、false:頂点数＝ＯＫ</returns>
		public bool IsNGVertexCount() {
			// Vertexs is the polyface's own list, not a copy made here, so the clean-up passes
			// below act on it; the result is true when fewer than three vertices are left.
			Point2DArray vertexs = Vertexs;

			// 頂点リスト数が３未満
			if (vertexs.Count < 3) {
				return true;
			}

			// 同一値の頂点を削除
			vertexs.RemoveContinueSamePoint(true);

			// 頂点リスト数が３未満
			if (vertexs.Count < 3) {
				return true;
			}

			// 極接近した頂点を削除
			vertexs.RemoveContinueNearPoint(true);

			// 頂点リスト数が３未満
			if (vertexs.Count < 3) {
				return true;
			}

			//トゲの頂点を削除する
			vertexs.RemovePricklePoint(true);
			
			// 頂点リスト数が３未満
			if (vertexs.Count < 3) {
				return true;
			}

			// 直線上の頂点を削除
			vertexs.RemoveOnLinePoint(true);

			// 頂点リスト数が３未満
			if (vertexs.Count < 3) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// 交差している領域かどうかを判定する。
		/// </summary>
		/// <returns>true:交差している領域、false:交差いていな領域</returns>
		public bool IsCrossArea() {
			Point2DArray vertexs = Vertexs;

			// 頂点リスト数が３以下
			if (vertexs.Count <= 3) {
				return false;
			}

			// Every edge (i, i+1) is tested against every other edge (j, j+1), with the last
			// vertex wrapping to 0.
			for (int i = 0; i < vertexs.Count; ++i) {
				int i2 = i + 1;
				if (i + 1 >= vertexs.Count) {
					i2 = 0;
				}
					
				for (int j = 0; j < vertexs.Count; ++j) {
					if (j == i) {
						continue;
					}
					else {
						int j2 = j + 1;
						if (j + 1 >= vertexs.Count) {
							j2 = 0;
						}

						// The candidate crossing is filled by GetCrossPointXY only when the two
						// lines meet in XY.
						Point crossPoint = new Point();

						if (Line.GetCrossPointXY(
								vertexs[i].op_Implicit(),
								vertexs[i2].op_Implicit(),
								vertexs[j].op_Implicit(),
								vertexs[j2].op_Implicit(),
								ref crossPoint)) {
							
							Point basePoint1 = vertexs[i].op_Implicit();
							Point basePoint2 = vertexs[i2].op_Implicit();

							// A crossing counts only if it lies on both segments and away from
							// both ends of edge i, so neighbouring edges that share a vertex do
							// not count.
							if (crossPoint.IsNearXY(basePoint1) == false &&
									crossPoint.IsNearXY(basePoint2) == false &&
									Line.IsOnLineXY(vertexs[i].op_Implicit(), vertexs[i2].op_Implicit(), crossPoint) &&
									Line.IsOnLineXY(vertexs[j].op_Implicit(), vertexs[j2].op_Implicit(), crossPoint)
									) {
								// 交差部があったら、ＴＯＰへ
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 逆回りの領域になっているかをチェックする
		/// </summary>
		/// <returns>true:逆回り領域になっている、false:逆回り領域でない</returns>
		public bool IsReverseArea() {
			Point2DArray vertexs;
			{
				// Collinear vertices are removed from the polyface list first so straight runs are
				// not reported as overlapping parallel edges.
				vertexs = Vertexs;
				vertexs.RemoveOnLinePoint(true);
				if (vertexs.Count < 3) {
					return false;
				}
			}

			// For each edge, every other edge is checked for being parallel to it and overlapping
			// it.
			for (int i = 0; i < vertexs.Count; ++i) {
				int indexNext = CorrectIndex(i + 1, vertexs.Count);
				Point vector = vertexs[indexNext].op_Implicit() - vertexs[i].op_Implicit();
				
				for (int j = 0; j < vertexs.Count; ++j) {
					if (i == j){
						continue;
					}
					
					// j - 1 + 2 is simply j + 1, wrapped once by CorrectIndex.
					int jNext = CorrectIndex(j - 1 + 2, vertexs.Count);
					Point vectorCross = vertexs[jNext].op_Implicit() - vertexs[j].op_Implicit();
					
					if (vector.IsParallel(vectorCross)) {
						Line crossLine = new Line(vertexs[j].op_Implicit(), vertexs[jNext].op_Implicit());
						Line aroundLine = new Line(vertexs[i].op_Implicit(), vertexs[indexNext].op_Implicit());
						// Parallel edges that overlap and are not next to each other in either
						// direction are examined further.
						if (aroundLine.IsCrossOverLine(crossLine) && i != j - 1 && i != jNext + 1) {
							// Overlap with no endpoint shared between the two edges is reported at
							// once as a reversed region.
							if (vertexs[i].IsNear(vertexs[j]) == false && 
									vertexs[i].IsNear(vertexs[jNext]) == false && 
									vertexs[indexNext].IsNear(vertexs[j]) == false && 
									vertexs[indexNext].IsNear(vertexs[jNext]) == false) {
								// 交差部があったら、ＴＯＰへ
								// ←平行で交差しているものを拾うため
								return true;
							}

							{
								// When endpoints are shared, the edges before j and after jNext
								// are compared; if their unit directions point in opposite senses
								// the method returns true.
								int preIndex = CorrectIndex(j - 1, vertexs.Count);
								int aftIndex = CorrectIndex(jNext + 1, vertexs.Count);
								Point pre = (vertexs[preIndex] - vertexs[j]).UnitVector().op_Implicit();
								Point aft = (vertexs[aftIndex] - vertexs[jNext]).UnitVector().op_Implicit();
								if (pre.ComponentsOfVector(aft) < 0) {
									// 嵌め込みの場合は交差ではない
									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// インデックスを補正する
		/// </summary>
		/// <param name="index">(I/ ) インデックス</param>
		/// <param name="maxCount">(I/ ) 最大数</param>
		/// <returns>補正されたインデックス</returns>
		public int CorrectIndex(int index, int maxCount) {
			// Wraps an index by one lap only: with maxCount 5, -1 becomes 4 and 5 becomes 0, so
			// inputs must lie in [-maxCount, 2*maxCount).
			if (index < 0) {
				index += maxCount;
			}
			else if(index >= maxCount) {
				index -= maxCount;
			}
			
			return index;
		}
			
		/// <summary>
		/// インデックスを補正する
		/// </summary>
		/// <param name="index">(I/ ) インデックス</param>
		/// <returns>補正されたインデックス</returns>
		public int CorrectIndex(int index) {
			// Wrapping is left to Vertexs.CorrectIndexByLoop, which uses the current vertex count.
			int result = Vertexs.CorrectIndexByLoop(index);

			return result;
		}

		/// <summary>
		/// 中心面を取得。上面から底面に向かって垂直に、厚み半分の位置にある平面
		/// </summary>
		/// <returns>平面データ</returns>
		Plane GetMiddlePlane() {
			Plane result = new Plane();

			Point nUpper = NormalOfUpper;
			Point.Angle(Normal, nUpper);
			
			// The plane takes the top-face slope NormalOfUpper.
			result.Normal = NormalOfUpper;
			Point basePointDelta = Normal * Thickness * 0.5;
			// The plane point is half a thickness from BasePoint against Normal, e.g. base Z 100,
			// Normal +Z, thickness 500 gives Z -150.
			result.Point = BasePoint - basePointDelta;
			
			return result;
		}

		/// <summary>
		/// 中心面の底面の変形ポリフェイスを取得。
		/// 三角の場合は元図面の三角と合わないことに注意（平面図には影響が無いことから、仕様）
		/// </summary>
		/// <returns>中心面の底面の変形ポリフェイス</returns>
		Polyface GetProjectPolyfaceByMiddlePlane() {
			// Works on a clone so the entity's own polyface is never changed by this projection.
			Polyface result = polyface.Clone();
			
			Plane middlePlane = GetMiddlePlane();
			Plane defaultPlane = new Plane();
			defaultPlane.Point = BasePoint;
			defaultPlane.Normal = NormalOfUpper;
			
			// The outline is taken on the bottom plane through BasePoint tilted by NormalOfUpper,
			// then each point is projected along -Normal onto the middle plane.
			PointArray pointArray = polyface.GetPoints(defaultPlane);
			PointArray projectPointArray = new PointArray();
			for (int i = 0; i < pointArray.Count; i ++) {
				Point vector = -Normal;
				Point target = pointArray[i];
				Point projectPoint = middlePlane.Project(target, vector);
				projectPointArray.Add(projectPoint);
			}
			
			{
				Point vector = -Normal;
				// The clone's origin is projected the same way, so origin and vertices stay
				// consistent.
				Point polyfacePoint = middlePlane.Project(polyface.Point, vector);
				result.Point = polyfacePoint;
			}
			result.Normal = middlePlane.Normal;
			// The new in-plane vector is YVector × middle normal, normalised, so the frame follows
			// the tilted plane.
			Point newUpperYVector = Point.Cross(YVector, middlePlane.Normal);
			Point newUpperVector = newUpperYVector.UnitVector();
			result.Vector = newUpperVector;

			result.SetPoints(projectPointArray);
			// Spike vertices created by the projection are removed from the clone.
			result.Vertexs.RemovePricklePoint(true);

			// The result is reversed when clockwise, so it is always returned counter-clockwise.
			if (result.Vertexs.IsClockwise()) {
				result.Vertexs.Reverse();
			}
			
			return result;
		}
		
		/// <summary>
		/// 道符としての所属フロアを取得する
		/// </summary>
		/// <returns>道符としての所属フロア</returns>
		public override string GetExpSelFloor() {
			// The selection floor is the entity's base floor name as is.
			return BaseFloorName;
		}
		
		/// <summary>
		/// 通り芯選択に使用するサイズ情報を取得する。
		/// </summary>
		/// <returns>通り芯選択に使用するサイズ情報</returns>
		public override string GetExpSelItemSize() {
			// Backslash-joined key of type, height, width and thickness, e.g.
			// "Facility.MachineFoundation\2000\1000\500".
			return EntityType + "\\" + HeightSize + "\\" + Width + "\\" + Thickness;
		}
		#endregion メソッド
		
		#region Entityの規定メソッド（仮想・オーバーライド）
		/// <summary>
		/// エンティティタイプを取得する。
		/// </summary>
		public override string EntityType => "Facility.MachineFoundation";

		/// <summary>
		/// ツールチップに表示するメッセージを取得する
		/// </summary>
		public override string ToolTipMessage
		{
			get
			{
				string s = "";
				// In plan mode the floor and height text is skipped, so the tooltip may be empty
				// unless extended info is on.
				if (Application.PlanMode == false)
				{
					PropertyInfo baseFloorNamePropInfo = Application.PropertyInfos["Route.BaseFloorName"];
					s = GetPropertyText(baseFloorNamePropInfo);
					PropertyInfo bottomHeightPropInfo = Application.PropertyInfos["Route.BottomHeight"];
					// The bottom height text has "mm" stripped so it can be parsed and joined to
					// the floor name.
					string height = GetPropertyText(bottomHeightPropInfo).Replace("mm", "");

					// Zero and positive heights get an explicit "+", e.g. floor "1F" and "250mm"
					// give "1F+250"; negative values keep their own minus sign.
					if (StringConvert.ToDouble(height) >= 0)
					{
						s += "+" + height;
					}
					else
					{
						s += height;
					}
				}
				if (Application.PartsOptionSettings.ExtendedInfoToolTip)
				{
					s += GetDebugToolTipMessage();
				}
				return s;
			}
		}
		
		/// <summary>
		/// プロパティの骨組み入力を有効、無効にする
		/// </summary>
		public override bool EnableAggregate => true; 
		
		/// <summary>
		/// プロパティの表裏面入力を有効、無効にする
		/// </summary>
		public override bool EnablePropertyDoubleSingle => false;
		
		/// <summary>
		/// プロパティの通し番号入力を有効、無効にする
		/// </summary>
		public override bool EnablePropertySingleID => false;

		public override bool EnablePropertyInsulation => false; 

		/// <summary>
		/// プロパティの目的入力を有効、無効にする
		/// </summary>
		public override bool EnablePropertyPurpose => false;

		/// <summary>
		/// プロパティの親盤入力を有効、無効にする
		/// </summary>
		public override bool EnablePropertyElParentBoard
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// プロパティの軸入力を有効、無効にする
		/// </summary>
		public override bool EnabledShaft => false;

		/// <summary>
		/// 電灯動力盤プロパティの親盤入力を有効、無効にする
		/// </summary>
		public override bool EnabledPropertyElectricAttribute => false;

		/// <summary>
		/// 設計の骨組み入力を有効、無効にする
		/// </summary>
		public override bool EnablePropertyDesignDoubleSingle => false;
		
		/// <summary>
		/// 集計データを取得する。
		/// </summary>
		/// <param name="arg">(I/ ) 集計引数</param>
		/// <param name="aggregateFile">(I/O) 集計ファイル情報</param>
		/// <returns>集計データ配列</returns>
		public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile) {
			// Each foundation produces exactly one aggregate record with a count of 1.
			AggregateData[] rc = new AggregateData[1];
			
			AggregateDataMachine data = new AggregateDataMachine();
			rc[0] = data;
			
			data.GroupKey = AggregateGroupKey;
			data.AssortGroup = ((Entity)this).GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);
			Layer layer = FindLayer(LayerID);
			string layerName = "";
			// A missing layer leaves the layer name empty instead of failing.
			if (layer != null) {
				layerName = layer.Name;
			}
			data.Layer = layerName;
			data.Floor = BaseFloorName;
			data.Group1 = AggregateGroup1;
			data.Group2 = AggregateGroup2;
			data.Group3 = AggregateGroup3;
			data.MachineName = FormatedItemName;
			data.ModelNumber = FormatedSize;
			data.Value = 1;
			double s = (double)SurfaceArea;
			// The note combines volume and surface area, e.g. "1m³(5m²)".
			data.Note = (Volume).ToString() + "m³(" + s.ToString() + "m²)";
			SetAggregateCustomPropertyZoneData(arg, data);
			
			//臨時の集計対象になっているなら
			if (IsMachineAggregate()) {
				SetAggregatePartsInformationData(arg, data);
			}

			return rc;
		}

		/// <summary>
		/// 立体図に描画するプリミティブリストを取得する
		/// </summary>
		/// <param name="drawingSurface">(I/ ) 図面</param>
		/// <returns>プリミティブリスト</returns>
		public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface) {
			Primitives.Primitives primitives = new Primitives.Primitives();
			PolyfaceSolid solid = GetPolyfaceSolid();
			// The 3D view gets a single solid under the key "PolyfaceSolid".
			primitives.Add("PolyfaceSolid", solid);
			return primitives;
		}

		/// <summary>
		/// ＣＥＱ図面表示用（高速化のため、見る方向固定）
		/// </summary>
		/// <param name="drawingSurface">(I/ ) 図面情報。</param>
		/// <param name="mask">(I/ ) 見る方向に対応マスク値</param>
		/// <returns>見る方向別プリミティブリスト</returns>
		public Primitives.Primitives GetPrimitivesCEQ(IDrawingSurface drawingSurface, ViewMaskFlags mask) {
			Primitives.Primitives primitives = new Primitives.Primitives();
			
			Viewport viewport = drawingSurface as Viewport;
			
			// This local polyface shadows the field and holds a clone only to remember the
			// placement, which is restored at the end.
			Polyface polyface = Polyface.Clone();

			// The shared polyface is reset to the origin with X and Z axes, carried through the
			// viewport's reverse transform when there is one, before primitives are built.
			Polyface.Vector = Point.XVector;
			Polyface.Normal = Point.ZVector;
			Polyface.Point = Point.Empty;
			if (viewport != null) {
				Polyface.Vector = Point.XVector * viewport.TransformReverseMatrix;
				Polyface.Normal = Point.ZVector * viewport.TransformReverseMatrix;
			}

			Primitives.Primitives prims = GetPrimitives(drawingSurface);
			// Each view mask suffixes the keys with its view name; a mask not listed below adds
			// nothing, and every mask except Top and Other needs a viewport.
			if (mask == ViewMaskFlags.Top) {
				foreach (var key in prims.Keys) {
					primitives.Add(key + "_TOP", prims[key]);
				}	
			}
			else if (mask == ViewMaskFlags.Front) {
				if (viewport != null) {
					// Front view: primitives are turned -90 degrees about the viewport-adjusted X
					// axis.
					Matrix m = Matrix.RotationV(Point.XVector * viewport.TransformReverseMatrix, -90);
					foreach (var key in prims.Keys) {
						prims[key].Rotate(m);
					}
					foreach (var key in prims.Keys) {
						primitives.Add(key + "_FRONT", prims[key]);
					}	
				}
			}
			else if (mask == ViewMaskFlags.Right) {
				if (viewport != null) {
					// Side and back views first turn -90 degrees about X, then about Y by -90
					// (right), +90 (left) or 180 (back).
					Matrix m1 = Matrix.RotationV(Point.XVector * viewport.TransformReverseMatrix, -90);
					Matrix m2 = Matrix.RotationV(Point.YVector * viewport.TransformReverseMatrix, -90);
					foreach (var key in prims.Keys) {
						Primitive prim = prims[key];
						prim.Rotate(m1);
						prim.Rotate(m2);
					}
					foreach (var key in prims.Keys) {
						primitives.Add(key + "_RIGHT", prims[key]);
					}	
				}
			}
			else if (mask == ViewMaskFlags.Left) {
				if (viewport != null) {
					Matrix m1 = Matrix.RotationV(Point.XVector * viewport.TransformReverseMatrix, -90);
					Matrix m2 = Matrix.RotationV(Point.YVector * viewport.TransformReverseMatrix, 90);
					foreach (var key in prims.Keys) {
						Primitive prim = prims[key];
						prim.Rotate(m1);
						prim.Rotate(m2);
					}
					foreach (var key in prims.Keys) {
						primitives.Add(key + "_LEFT", prims[key]);
					}	
				}
			}
			else if (mask == ViewMaskFlags.Back) {
				if (viewport != null) {
					Matrix m1 = Matrix.RotationV(Point.XVector * viewport.TransformReverseMatrix, -90);
					Matrix m2 = Matrix.RotationV(Point.YVector * viewport.TransformReverseMatrix, 180);
					foreach (var key in prims.Keys) {
						Primitive prim = prims[key];
						prim.Rotate(m1);
						prim.Rotate(m2);
					}
					foreach (var key in prims.Keys) {
						primitives.Add(key + "_BACK", prims[key]);
					}	
				}
			}
			else if (mask == ViewMaskFlags.Bottom) {
				if (viewport != null) {
					// Bottom view turns the primitives 180 degrees about X.
					Matrix m = Matrix.RotationV(Point.XVector * viewport.TransformReverseMatrix, 180);
					foreach (var key in prims.Keys) {
						prims[key].Rotate(m);
					}
					foreach (var key in prims.Keys) {
						primitives.Add(key + "_BOTTOM", prims[key]);
					}	
				}
			}
			else if (mask == ViewMaskFlags.Other || mask == ViewMaskFlags.CEQAxonometricView) {
				foreach (var key in prims.Keys) {
					primitives.Add(key + "_OTHER", prims[key]);
				}	
			}
			
			// The placement saved in the clone is written back so drawing leaves the entity where
			// it was.
			Polyface.Vector = polyface.Vector;
			Polyface.Normal = polyface.Normal;
			Polyface.Point = polyface.Point;
			
			return primitives;
		}

		/// <summary>
		/// クローンを作成する
		/// </summary>
		/// <returns>クローン</returns>
		public override DbEntity Clone() {
			// A new instance is filled through Copy, so cloning and copying share one path.
			MachineFoundation clone = new MachineFoundation();
			clone.Copy(this);
			return clone;
		}

		/// <summary>
		/// このエンティティに元エンティティを複写する
		/// </summary>
		/// <param name="sourceEntity">(I/ ) 元エンティティ</param>
		public override void Copy(DbEntity sourceEntity) {
			// Base state is copied first; the foundation-specific fields are copied only when the
			// source is a MachineFoundation.
			base.Copy(sourceEntity);
			MachineFoundation src = sourceEntity as MachineFoundation;
			if (src != null) {
				polyface.Copy(src.polyface);
				foundationThickness = src.Thickness;
				normalOfUpper = src.normalOfUpper;
				// The alignment info is copied too so BasePoint and the polyface placement stay
				// matched on the copy.
				PartsAlignmentInfo = src.PartsAlignmentInfo;
			}
		}

		/// <summary>
		/// 辞書を読み込む。
		/// </summary>
		/// <param name="reader">(I/ ) 辞書リーダー</param>
		public override void Read(DictionaryReader reader) {
			// The base reader runs first, which is where PartsAlignmentInfo comes from before it
			// is used below.
			base.Read(reader);
			reader.ReadDouble("Thickness", ref foundationThickness);
			reader.ReadVector("NormalOfUpper", ref normalOfUpper);
			
			// Write does not store the polyface vector, normal or point, so they are rebuilt here
			// from the alignment info.
			PartsAlignmentInfo tmp = PartsAlignmentInfo;
			polyface.Vector = tmp.Vector;
			tmp = PartsAlignmentInfo;
			polyface.Normal = tmp.Normal;
			tmp = PartsAlignmentInfo;
			polyface.Point = tmp.Point;
			
			int vertexCount = 0;
			// Vertices are stored as "X.0", "Y.0", "X.1" and so on; without a VertexCount key no
			// vertices are added.
			if (reader.ReadInt32("VertexCount", ref vertexCount)) {
				polyface.Vertexs.Capacity = vertexCount;
				for (int i = 0; i < vertexCount; ++i) {
					Point2D p= new Point2D();
					reader.ReadDouble("X." + i, ref p.X);
					reader.ReadDouble("Y." + i, ref p.Y);
					polyface.Vertexs.Add(p);
				}
			}
		}

		/// <summary>
		/// 辞書に書き込む。
		/// </summary>
		/// <param name="writer">(I/ ) 辞書ライター</param>
		public override void Write(DictionaryWriter writer) {
			base.Write(writer);
			writer.WriteDouble("Thickness", foundationThickness);
			writer.WriteVector("NormalOfUpper", normalOfUpper);
			// Key layout matches Read: VertexCount, then X.i and Y.i for each vertex i.
			int vCnt = polyface.Vertexs.Count;
			writer.WriteInt32("VertexCount", vCnt);

			for (int i = 0; i < vCnt; ++i) {
				{
					var p = polyface.Vertexs[i];
					writer.WriteDouble("X." + i, p.X);
				}
				{
					var p = polyface.Vertexs[i];
					writer.WriteDouble("Y." + i, p.Y);
				}
			}
		}

		/// <summary>
		/// 名称で指定したパラメータの値を取得する。
		/// </summary>
		/// <param name="name">(I/ ) パラメータ名称</param>
		/// <param name="value">(I/O) パラメータ値</param>
		/// <returns>true:成功、false:失敗</returns>
		public override bool GetParameter(string name, ref string value) {
			// 以前のオブジェクトレスで使っていた空文字（新オブジェクトレスから廃止した機能）
			string funcName;
			// The name up to its parentheses selects the function, e.g. "PassPointOfLower(2)"
			// gives "PassPointOfLower".
			funcName = StringConvert.GetParameterName(name);
			// "PurposeType" is answered before the base class and always yields an empty string
			// with success.
			if (funcName == "PurposeType") {
				value = "";
				return true;
			}

			// Names the base class knows win over the foundation's own names.
			if (base.GetParameter(name, ref value)) {
				return true;
			}
			else {
				if (funcName == "Height") {
					double d = RelativeHeight;
					value = d.ToString();
				}
				else if (funcName == "HeightSize_Machine") {
					double d = HeightSize;
					value = d.ToString();
				}
				else if (funcName == "Width_Machine") {
					double d = Width;
					value = d.ToString();
				}
				else if (funcName == "Thickness_Machine") {
					double d = Thickness;
					value = d.ToString();
				}
				else if (funcName == "NormalOfUpper") {
					Point p= NormalOfUpper;
					value = p.ToString();
				}
				else if (funcName == "TopHeight") {
					double d = Calc.RoundEntity(IntervalFromTop);
					value = d.ToString();
				}
				else if (funcName == "BottomHeight") {
					double d = Calc.RoundEntity(IntervalFromBottom);
					value = d.ToString();
				}
				else if (funcName == "TopHeight_Meter") {
					double d = Calc.RoundEntity(IntervalFromTop) * 0.001;
					value = d.ToString();
				}
				else if (funcName == "BottomHeight_Meter") {
					double d = Calc.RoundEntity(IntervalFromBottom) * 0.001;
					value = d.ToString();
				}
				else if (funcName == "Volume") {
					double d = Volume;
					value = d.ToString();
				}
				else if (funcName == "SurfaceArea") {
					double d = SurfaceArea;
					value = d.ToString();
				}
				else if (funcName == "OldFormatedSize") {
					value = Appellation;
				}
				else if (funcName == "FormatedSize") {
					value = Appellation;
				}
				else if (name == "Machine") {
					value = get_PartsSystemData("名称");
				}
				else {
					// Any remaining name needs the solid's geometry, so it is built once here for
					// all point lookups.
					PolyfaceSolid solid = GetPolyfaceSolid();

					//実寸にするとバグる、off座標系からだとうまくいく
					Rectangle rectLower = solid.GetPolyface().GetRange();
					Rectangle rectUpper = solid.GetPolyface().GetRange();
					// The upper rectangle is the lower range moved along its normal by Thickness.
					rectUpper.Center += rectLower.Normal * Thickness;

					Plane upperOffPlane = new Plane();
					upperOffPlane.Normal = NormalOfUpper;
					upperOffPlane.Point = rectUpper.Center;
					
					Plane lowerOffPlane = new Plane();
					lowerOffPlane.Normal = NormalOfUpper;
					lowerOffPlane.Point = rectLower.Center;

					if (funcName == "CenterPointOfLower") {
						value = rectLower.Center.ToString();
					}
					else if (funcName == "RightPointOfLower") {
						// Side points of the range are projected along Normal onto the tilted cap
						// plane so they lie on the sloped face.
						Point projectionVector = Normal;
						Point point = rectLower.Right;
						Point projectPoint = lowerOffPlane.Project(point, projectionVector);
						value = projectPoint.ToString();
					}
					else if (funcName == "TopPointOfLower") {
						Point projectionVector = Normal;
						Point point = rectLower.Top;
						Point projectPoint = lowerOffPlane.Project(point, projectionVector);
						value = projectPoint.ToString();
					}
					else if (funcName == "LeftPointOfLower") {
						Point projectionVector = Normal;
						Point point = rectLower.Left;
						Point projectPoint = lowerOffPlane.Project(point, projectionVector);
						value = projectPoint.ToString();
					}
					else if (funcName == "BottomPointOfLower") {
						Point projectionVector = Normal;
						Point point = rectLower.Bottom;
						Point projectPoint = lowerOffPlane.Project(point, projectionVector);
						value = projectPoint.ToString();
					}
					else if (funcName == "CenterPointOfUpper") {
						value = rectUpper.Center.ToString();
					}
					else if (funcName == "RightPointOfUpper") {
						Point projectionVector = Normal;
						Point point = rectUpper.Right;
						Point projectPoint = upperOffPlane.Project(point, projectionVector);
						value = projectPoint.ToString();
					}
					else if (funcName == "TopPointOfUpper") {
						Point projectionVector = Normal;
						Point point = rectUpper.Top;
						Point projectPoint = upperOffPlane.Project(point, projectionVector);
						value = projectPoint.ToString();
					}
					else if (funcName == "LeftPointOfUpper") {
						Point projectionVector = Normal;
						Point point = rectUpper.Left;
						Point projectPoint = upperOffPlane.Project(point, projectionVector);
						value = projectPoint.ToString();
					}
					else if (funcName == "BottomPointOfUpper") {
						Point projectionVector = Normal;
						Point point = rectUpper.Bottom;
						Point projectPoint = upperOffPlane.Project(point, projectionVector);
						value = projectPoint.ToString();
					}
					else {
						// Vertex and edge names resolve against outline points on the solid's
						// bottom and top planes.
						PointArray lowers = polyface.GetPoints(solid.PlaneOfLower);
						PointArray uppers = polyface.GetPoints(solid.PlaneOfUpper);
					
						// The parenthesised index selects the vertex or edge; the next index wraps
						// to 0 after the last vertex.
						int parenCount = StringConvert.GetParameterParenthesisToInt(name, 0);
						int nextIndex;
						if (parenCount >= lowers.Count - 1) {
							nextIndex = 0;
						}
						else {
							nextIndex = parenCount + 1;
						}

						// The bracket value is the interpolation fraction, e.g.
						// OnLineOfLower(2)[0.25] on four vertices gives a quarter of the way from
						// lower[2] to lower[3]; index 3 would wrap to lower[0].
						double bracketsCount = StringConvert.GetParameterBracketToDouble(name, 0);
						
						if (funcName == "PassPointOfLower" && parenCount >= 0 && parenCount < lowers.Count) {
							Point point = lowers[parenCount];
							value = point.ToString();
						}
						else if (funcName == "PassPointOfUpper" && parenCount >= 0 && parenCount < lowers.Count) {
							Point point = uppers[parenCount];
							value = point.ToString();
						}
						else if (funcName == "OnLineOfLower" && parenCount >= 0 && parenCount < lowers.Count) {
							Point nextPoint = lowers[nextIndex];
							Point point = Line.Lerp(lowers[parenCount], nextPoint, bracketsCount);
							value = point.ToString();
						}
						else if (funcName == "OnLineOfUpper" && parenCount >= 0 && parenCount < lowers.Count) {
							Point nextPoint = uppers[nextIndex];
							Point point = Line.Lerp(uppers[parenCount], nextPoint, bracketsCount);
							value = point.ToString();
						}
						else if (funcName == "OnLine" && parenCount >= 0 && parenCount < lowers.Count) {
							Point nextPoint = uppers[parenCount];
							Point point = Line.Lerp(lowers[parenCount], nextPoint, bracketsCount);
							value = point.ToString();
						}
						else {
							// Unknown names and out-of-range indices return false; every matched
							// name returns true.
							return false;
						}
					}
				}
				return true;
			}
		}
		
		/// <summary>
		/// 名称で指定したパラメータを設定する
		/// </summary>
		/// <param name="name">(I/ ) パラメータ名称</param>
		/// <param name="value">(I/ ) パラメータ値</param>
		/// <returns>true:成功、false:失敗</returns>
		public override bool SetParameter(string name, string value) {
			// The base class is tried first; only names it rejects reach the foundation-specific
			// setters.
			if (base.SetParameter(name, value)) {
				return true;
			}
			
			// Names are compared in full and assigned through the properties, so rounding, Backup
			// and the "型番" refresh all apply.
			if (name == "HeightSize_Machine") {
				HeightSize = StringConvert.ToDouble(value);
			}
			else if (name == "Width_Machine") {
				Width = StringConvert.ToDouble(value);
			}
			else if (name == "Thickness_Machine") {
				Thickness = StringConvert.ToDouble(value);
			}
			else if (name == "NormalOfUpper") {
				// Vector values arrive as text and are parsed with Point.Parse before assignment.
				Point p = Point.Parse(value);
				NormalOfUpper = p;
			}
			else if (name == "TopHeight") {
				IntervalFromTop = StringConvert.ToDouble(value);
			}
			else if (name == "BottomHeight") {
				IntervalFromBottom = StringConvert.ToDouble(value);
			}
			else if (name == "BaseFloorName") {
				BaseFloorName = value;
			}
			else if (name == "BasePoint") {
				Point p = Point.Parse(value);
				BasePoint = p;
			}
			else {
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// パラメータの値をチェックする
		/// </summary>
		/// <param name="errs">(O/ ) エラーメッセージ格納文字列コレクション</param>
		/// <returns>true:エラーなし、false:エラーあり</returns>
		public override bool CheckParameters(StringCollection errs) {
			bool result = true;
			// All three dimensions are checked even after a failure, so errs collects one message
			// per bad value; errs may be null.
			if (Thickness < 1) {
				result = false;
				if (errs != null) errs.Add("厚みに1未満の数値は指定できません");
			}
			if (Width < 1) {
				result = false;
				if (errs != null) errs.Add("横に1未満の数値は指定できません");
			}
			if (HeightSize < 1) {
				result = false;
				if (errs != null) errs.Add("縦に1未満の数値は指定できません");
			}
			
			return result;
		}

		/// <summary>
		/// プロパティIDコレクションを取得する
		/// </summary>
		/// <param name="arg">(I/ ) 属性値取得用引数</param>
		/// <returns>プロパティIDコレクション</returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg) {
			// Foundation heights, sizes, volume, area and size text are added to the base property
			// list.
			StringCollection propIDs = base.GetPropertyIDs(arg);
			propIDs.Add("Route.TopHeight");
			propIDs.Add("Route.BottomHeight");
			propIDs.Add("Route.HeightSize_Machine");
			propIDs.Add("Route.Width_Machine");
			propIDs.Add("Route.Thickness_Machine");
			propIDs.Add("Route.Volume");
			propIDs.Add("Route.SurfaceArea");
			propIDs.Add("FormatedString.FormatedSize");
			// Normal and Vector are removed, so orientation is not offered in the property list.
			propIDs.Remove("Geometry.Normal");
			propIDs.Remove("Geometry.Vector");
			
			return UnionExternalPartsPropertyIDs(propIDs);
		}
		
		/// <summary>
		/// 標準プロパティウィンドウの状態を取得する
		/// </summary>
		/// <param name="propertyID">(I/ ) プロパティアイテムに対するID</param>
		/// <returns>プロパティ状態</returns>
		public override PropertyState GetPropertyState(string propertyID) {
			// Aggregate groups are always editable, bypassing the base state and the
			// external-parts check.
			if (propertyID == "Parts.AggregateGroup1" || propertyID == "Parts.AggregateGroup2" || propertyID == "Parts.AggregateGroup3") {
				return PropertyState.Normal;
			}
			
			PropertyState rc = base.GetPropertyState(propertyID);
			
			// The foundation-specific IDs are made read-only only when the base reported them as
			// Normal; any stricter base state is kept.
			if (rc == PropertyState.Normal) {
				if (propertyID == "Route.TopHeight") {
					rc = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.BottomHeight") {
					rc = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.HeightSize_Machine") {
					rc = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.Width_Machine") {
					rc = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.Thickness_Machine") {
					rc = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.Volume") {
					rc = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.SurfaceArea") {
					rc = PropertyState.ReadOnly;
				}
				else if (propertyID == "FormatedString.FormatedSize") {
					rc = PropertyState.ReadOnly;
				}
			}

			// Read-only "Parts." properties are finally left to GetExternalPartsPropertyState.
			if (rc == PropertyState.ReadOnly && propertyID.StartsWith("Parts.")) {
				rc = GetExternalPartsPropertyState(propertyID, PropertyState.ReadOnly);
			}

			return rc;
		}

		/// <summary>
		/// 探索点を作成する
		/// </summary>
		/// <param name="drawingSurface">(I/ ) 図面</param>
		/// <returns>探索点</returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface) {
			// Snap points come from the same solid planes that GetParameter uses.
			PolyfaceSolid solid = GetPolyfaceSolid();

			SearchPoints sPoints = new SearchPoints();
			PointArray uppers;
			uppers = polyface.GetPoints(solid.PlaneOfUpper);
			PointArray lowers;
			lowers = polyface.GetPoints(solid.PlaneOfLower);

			// Both arrays come from the same polyface, so lowers[i] pairs with uppers[i] in this
			// loop.
			for (int i = 0; i < uppers.Count; ++i) {
				Point upperPoint = uppers[i];
				sPoints.AddPoint(PrmName.get_PassPointsOfUpper(i), upperPoint, drawingSurface);

				int nextIndex;
				if (i == uppers.Count - 1) {
					nextIndex = 0;
				}
				else {
					nextIndex = i + 1;
				}

				Point upperNextPoint = uppers[nextIndex];
				Line upperLine = new Line(uppers[i], upperNextPoint);
				sPoints.AddOnLine(PrmName.get_OnLinesOfUpper(i), upperLine, drawingSurface);
				
				// A side line from each lower vertex to its upper vertex is added as an on-line
				// snap.
				Point lowerPoint = lowers[i];
				Line sideLine = new Line(lowerPoint, uppers[i]);
				sPoints.AddOnLine(PrmName.get_OnLines(i), sideLine, drawingSurface);
			}

			for (int i = 0; i < lowers.Count; ++i) {
				Point lowerPoint = lowers[i];
				sPoints.AddPoint(PrmName.get_PassPointsOfLower(i), lowerPoint, drawingSurface);

				int nextIndex;
				if (i == lowers.Count - 1) {
					nextIndex = 0;
				}
				else {
					nextIndex = i + 1;
				}

				Point lowerNextPoint = lowers[nextIndex];
				Line lowerLine = new Line(lowers[i], lowerNextPoint);
				sPoints.AddOnLine(PrmName.get_OnLinesOfLower(i), lowerLine, drawingSurface);
			}
										
			Point basePoint = BasePoint;
			// The base point is added as one more snap point.
			sPoints.AddPoint("BasePoint", basePoint, drawingSurface);

			return sPoints;
		}

		/// <summary>
		/// トラッカーを作成する
		/// </summary>
		/// <param name="drawingSurface">(I/ ) 図面情報</param>
		/// <returns>トラッカー</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface) {
			string name = null;
			Trackers trackers = new Trackers();
			
			// Handle positions are fetched as text through GetParameter and parsed back, so they
			// match the named points ModifyOnAxis handles.
			name = null;
			GetParameter("RightPointOfLower", ref name);
			Point pRight = Point.Parse(name);
			GetParameter("TopPointOfLower", ref name);
			Point pTop = Point.Parse(name);
			GetParameter("LeftPointOfLower", ref name);
			Point pLeft = Point.Parse(name);
			GetParameter("BottomPointOfLower", ref name);
			Point pBottom = Point.Parse(name);
			GetParameter("CenterPointOfLower", ref name);
			Point pCenter = Point.Parse(name);
			GetParameter("RightPointOfUpper", ref name);
			Point pRightUpper = Point.Parse(name);
			GetParameter("TopPointOfUpper", ref name);
			Point pTopUpper = Point.Parse(name);
			GetParameter("LeftPointOfUpper", ref name);
			Point pLeftUpper = Point.Parse(name);
			GetParameter("BottomPointOfUpper", ref name);
			Point pBottomUpper = Point.Parse(name);
			GetParameter("CenterPointOfUpper", ref name);
			Point pCenterUpper = Point.Parse(name);
			
			// Top and bottom handles stretch along YVector, left and right along Vector, each in
			// opposite senses.
			Point ySide = YVector;
			Tracker modifyForwardTracker = CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", pTop, pTop, ySide);
			if (modifyForwardTracker != null) {
				modifyForwardTracker.Mode = TrackerMode.Out;
				trackers.Add(modifyForwardTracker);
			}
			Point ySideNeg = -YVector;
			Tracker modifyBackTracker = CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", pBottom, pBottom, ySideNeg);
			if (modifyBackTracker != null) {
				modifyBackTracker.Mode = TrackerMode.Out;
				trackers.Add(modifyBackTracker);
			}
			Point xSideNeg = -Vector;
			Tracker modifyLeftTracker = CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", pLeft, pLeft, xSideNeg);
			if (modifyLeftTracker != null) {
				modifyLeftTracker.Mode = TrackerMode.Out;
				trackers.Add(modifyLeftTracker);
			}
			Point xSide = Vector;
			Tracker modifyRightTracker = CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", pRight, pRight, xSide);
			if (modifyRightTracker != null) {
				modifyRightTracker.Mode = TrackerMode.Out;
				trackers.Add(modifyRightTracker);
			}
			// Centre handles move along -Normal and +Normal and keep the default tracker mode.
			Point zSideNeg = -Normal;
			Tracker modifyCenterFrontTracker = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", pCenter, pCenter, zSideNeg);
			if (modifyCenterFrontTracker != null) {
				trackers.Add(modifyCenterFrontTracker);
			}
			Point zSide = Normal;
			Tracker modifyCenterUpperTracker = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", pCenterUpper, pCenterUpper, zSide);
			if (modifyCenterUpperTracker != null) {
				trackers.Add(modifyCenterUpperTracker);
			}
			
			Point basePoint = BasePoint;
			// A move tracker sits at the base point.
			Tracker moveTracker = CreateMoveTracker(drawingSurface, basePoint);
			if (moveTracker != null) {
				moveTracker.Mode = TrackerMode.Out;
				trackers.Add(moveTracker);
			}

			Point vec = Vector;
			Point nor = Normal;
			Point baseP = BasePoint;
			// The rotate tracker is placed at the base point with an angle taken from Normal and
			// Vector.
			Tracker rotateTracker = CreateRotateTracker(drawingSurface, baseP, GetRotateTrackerAngle(nor, vec, null));
			if (rotateTracker != null) {
				rotateTracker.Mode = TrackerMode.Out;
				trackers.Add(rotateTracker);
			}
			
			return trackers;
		}

		/// <summary>
		/// 平面図の領域形状を取得する
		/// </summary>
		/// <param name="drawingSurface">(I/ ) 図面情報</param>
		/// <returns>領域形状</returns>		
		public override Box GetBoundingBox(IDrawingSurface drawingSurface) {
			// The drawing surface is ignored; plan and 3D boxes both come from the solid.
			return GetBoundingBox();
		}

		/// <summary>
		/// 立体図の領域形状を取得する
		/// </summary>
		/// <returns>領域形状</returns>
		public override Box GetBoundingBox() {
			PolyfaceSolid solid = GetPolyfaceSolid();
			return solid.GetBoundingBox();
		}

		/// <summary>
		/// 表示ビューポートの図面編集範囲に、エンティティが含まれるかどうか調べる。
		/// </summary>
		/// <param name="viewport">(I/ ) 現在の表示ビューポート</param>
		/// <returns>true:含まれる、false:含まれない</returns>
		public override bool IntersectsViewportClipBox(Viewport viewport) {
			return base.IntersectsViewportClipBox(viewport);
		}

		/// <summary>
		/// 明示的にnearかどうか調べる。
		/// </summary>
		/// <param name="entity">(I/ ) 調べる対象のエンティティ</param>
		/// <returns>true:近い、false:遠い</returns>
		public override bool IsNearShape(Entity entity) {
			// Only another MachineFoundation can match.
			MachineFoundation ent = entity as MachineFoundation;
			if (ent == null) {
				return false;
			}
			
			if (!base.IsNearShape(entity)) {
				return false;
			}
			
			Point p1 = BasePoint;
			Point p2 = ent.BasePoint;
			
			{
				// External entities are compared with their external base offset added.
				if (IsExternal) {
					p1 += ExternalBasePoint;
				}
			}
				
			{
				if (ent.IsExternal) {
					p2 += ent.ExternalBasePoint;
				}
			}

			if (p1.IsNear(p2) == false) {
				return false;
			}

			if (Calc.IsNearValue(Thickness, ent.Thickness) == false) {
				return false;
			}

			
			// Only this entity's vertices are looked up in the other's outline in XY, so the other
			// may have extra vertices.
			PointArray vertexs = Polyface.GetPoints();
			PointArray entVertexs = ent.Polyface.GetPoints();
			for (int i = 0; i < vertexs.Count; ++i) {
				Point vertex = vertexs[i];
				if (entVertexs.ContainsXY(vertex) == false) {
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// 引数エンティティと、近似しているかどうか調べる。
		/// 元続Nearより、タイトであり、Equalより広い。
		/// 生き残りのドローイングエンティティには、マーキングをし、いつでも消える状況を除外する。
		/// </summary>
		/// <param name="dbEntity">(I/ ) エンティティ</param>
		/// <param name="drawingSurface">(I/ ) 図面エリア</param>
		/// <returns>true:近い、false:近くないもしくは未使用</returns>
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface) {
			// Same test as IsNearShape but built on the base overlap check.
			MachineFoundation ent = dbEntity as MachineFoundation;
			if (ent == null) {
				return false;
			}
			
			if (!base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface)) {
				return false;
			}

			Point p1 = BasePoint;
			Point p2 = ent.BasePoint;
			
			{
				if (IsExternal) {
					p1 += ExternalBasePoint;
				}
			}
				
			{
				if (ent.IsExternal) {
					p2 += ent.ExternalBasePoint;
				}
			}

			if (p1.IsNear(p2) == false) {
				return false;
			}

			if (Calc.IsNearValue(Thickness, ent.Thickness) == false) {
				return false;
			}

			
			PointArray vertexs = Polyface.GetPoints();
			PointArray entVertexs = ent.Polyface.GetPoints();
			for (int i = 0; i < vertexs.Count; ++i) {
				Point vertex = vertexs[i];
				if (entVertexs.ContainsXY(vertex) == false) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// 引数エンティティと、近似しているかどうか調べる。
		/// 元続Nearより、タイトであり、Equalより広い。
		/// 生き残りのドローイングエンティティには、マーキングをし、いつでも消える状況を除外する。
		/// </summary>
		/// <param name="dbEntity">(I/ ) エンティティ</param>
		/// <returns>true:近い、false:近くないもしくは未使用</returns>
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity) {
			// The overload without a surface passes null to the surface version.
			return IsNearShapeForOverlapEntity(dbEntity, null);
		}

		/// <summary>
		/// 入力データからＣＥＱ形式の文字列を作成する
		/// </summary>
		/// <param name="ceqFile">(I/ ) ＣＥＱファイル情報</param>
		/// <returns>ＣＥＱ形式の文字列</returns>
		public override string[] GetCEQFormat(CEQExportFile ceqFile) {
			// No CEQ text is produced for this entity; callers get null, not an empty array.
			return null;
		}
		
		/// <summary>
		/// 文字列を返す
		/// </summary>
		/// <returns>文字列</returns>
		public override string ToString() {
			return EntityTypeName;
		}
		#endregion Entityの規定メソッド（仮想・オーバーライド）

		#region Entityの規定メソッド（変形関連・オーバーライド）
		/// <summary>
		/// 作図点を中心に原点から移動する。
		/// </summary>
		/// <param name="arg">(I/ ) 移動パラメータ</param>
		public override void Move(MoveArg arg) {
			// Moving needs nothing beyond the base behaviour.
			base.Move(arg);
		}

		/// <summary>
		/// 作図点を中心に回転する。z軸に垂直に回転する。
		/// </summary>
		/// <param name="arg">(I/ ) 回転の基点、角度</param>
		public override void Rotate(RotateArg arg) {
			Backup();
			
			// The origin is moved relative to the pivot, rotated, and moved back, so the
			// foundation turns about arg.BasePoint.
			polyface.Point -= arg.BasePoint;
			polyface.Point *= arg.RotateMatrix;
			polyface.Normal *= arg.RotateMatrix;
			polyface.Vector *= arg.RotateMatrix;
			// Normal, vector and upper normal turn with the same matrix; the 2D vertices are not
			// touched and follow the rotated frame.
			normalOfUpper *= arg.RotateMatrix;
			polyface.Point += arg.BasePoint;
			
			// Alignment info is synced from the rotated polyface so BasePoint and the stored
			// orientation match.
			PartsAlignmentInfo tmp = PartsAlignmentInfo;
			tmp.Point = polyface.Point;
			tmp.Vector = polyface.Vector;
			tmp.Normal = polyface.Normal;
			PartsAlignmentInfo = tmp;

			{
				string name, group;
				name = "型番";
				group = "";
				SetPropertyValue(name, FormatedSize, group, PartsDataTypes.StringResource);
			}
		}

		/// <summary>
		/// 作図点を中心に拡大・縮小する。
		/// </summary>
		/// <param name="arg">(I/ ) 拡大縮小の基点となる中心座標、拡大率</param>
		public override void Scale(ScaleArg arg) {
			Backup();
			
			// Without PartsScale only Backup runs and nothing changes.
			if (arg.PartsScale) {
				polyface.Point -= arg.BasePoint;
				polyface.Scale(arg.Scale);
				// Thickness scales by the same factor as the outline, e.g. scale 2 turns 500 into
				// 1000.
				foundationThickness = arg.Scale * foundationThickness;
				polyface.Point += arg.BasePoint;

				// Only the alignment point is synced; scaling does not change the orientation.
				PartsAlignmentInfo tmp = PartsAlignmentInfo;
				tmp.Point = polyface.Point;
				PartsAlignmentInfo = tmp;
				
				{
					string name, group;
					name = "型番";
					group = "";
					SetPropertyValue(name, FormatedSize, group, PartsDataTypes.StringResource);
				}
			}
		}

		/// <summary>
		/// 作図点を中心に反転する。
		/// </summary>
		/// <param name="arg">(I/ ) 反転の中心座標、向き</param>
		public override void Reverse(ReverseArg arg) {
			Backup();
			
			// The base point is made relative to the mirror centre before reversing and restored
			// after, so mirroring happens about arg.BasePoint.
			Point newBasePoint = BasePoint - arg.BasePoint;
			BasePoint = newBasePoint;
			polyface.ReverseMachineFoundation(arg.ReverseX, arg.ReverseY, arg.ReverseZ, arg.PartsReverse);

			if (arg.PartsReverse) {
				// The upper slope is mirrored only when PartsReverse is set.
				normalOfUpper.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			}
			
			// Alignment info is synced from the reversed polyface before the offset is added back
			// through the BasePoint setter.
			PartsAlignmentInfo tmp = PartsAlignmentInfo;
			tmp.Point = polyface.Point;
			tmp.Vector = polyface.Vector;
			tmp.Normal = polyface.Normal;
			PartsAlignmentInfo = tmp;
			
			Point newBasePoint1 = BasePoint + arg.BasePoint;
			BasePoint = newBasePoint1;

			{
				string name, group;
				name = "型番";
				group = "";
				SetPropertyValue(name, FormatedSize, group, PartsDataTypes.StringResource);
			}
		}
		#endregion Entityの規定メソッド（変形関連・オーバーライド）

		#region 平面上トラッカー
		/// <summary>
		/// 平面上のトラッカー
		/// </summary>
		/// <param name="arg">(I/ ) 平面上頂点変更引数</param>
		public virtual void ModifyOnPlane(ModifyOnPlaneArg arg) {
			// Only "PassPointOfLower(i)" handles are handled; any other name is ignored.
			if (arg.Name.StartsWith("PassPointOfLower")) {
				int index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);

				if (index < Polyface.Vertexs.Count && index >= 0) {
					Backup();
					PointArray vertexs = Polyface.GetPoints();

					{
						// The vertex moves by XValue along the polyface vector and YValue along
						// its Y axis, in world coordinates.
						double xVal = arg.XValue;
						Point xVec = Polyface.Vector * xVal;
						Point vec = vertexs[index] + xVec;
						vertexs[index] = vec;
					}
					{
						Point yVec = Polyface.YVector * arg.YValue;
						Point vec = vertexs[index] + yVec;
						vertexs[index] = vec;
					}

					{
						// The origin moves to the centre of the new points' min-max box before
						// SetPoints, so the vertices are re-expressed around that centre.
						Point min = vertexs.Minimum();
						Point max = vertexs.Maximum();
						Point center = new Point((max.X + min.X) * 0.5, (max.Y + min.Y) * 0.5, (max.Z + min.Z) * 0.5);
						Polyface.Point = center;
					}

					Polyface.SetPoints(vertexs);

					string name, group;
					name = "型番";
					group = "";
					SetPropertyValue(name, FormatedSize, group, PartsDataTypes.StringResource);
				}
			}
		}
		
		/// <summary>
		/// 軸上トラッカー
		/// </summary>
		/// <param name="arg">(I/ ) 軸上の頂点変更引数</param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg) {
			// Backup runs for every call, even when the name matches no handle.
			Backup();
			
			if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower") {
				// In centre mode both sides move, so the drag value is doubled; the size is
				// clamped to at least 1.
				if (arg.basePointIsCenter) {
					double val = arg.Value * 2;
					HeightSize = Calc.GetAboveMinimumValue(false, HeightSize, val);
					
					if (HeightSize < 1) {
						HeightSize = 1;
					}
				}
				else {
					double val = arg.Value;
					// In one-sided mode the new height a is clamped to at least 1 and the opposite
					// edge stays put.
					double a = Calc.GetAboveMinimumValue(false, HeightSize, val);
					if (a < 1) {
						a = 1;
					}

					Point vec;
					vec = Vector;
					// The shift direction lies in the sloped top plane at right angles to Vector
					// and is divided by the cosine of the tilt between Normal and NormalOfUpper so
					// its in-plan part keeps the intended length.
					Point cross = Point.Cross(NormalOfUpper, vec);
					
					Point b = cross.UnitVector();
					Point c = NormalOfUpper;
					Point d = Normal;
					Point e = b / System.Math.Cos(Angle.ToRadian(d.Angle(c)));
					b = e;

					// The base point moves half the size change toward the dragged side; e.g.
					// height 2000 to 2400 gives vec1 = b * -200, so the centre moves 200 toward
					// the top and the bottom edge stays.
					if (arg.Name == "TopPointOfLower") {
						Point vec1;
						vec1 = b * ((HeightSize - a) * 0.5);
						Point vec2;
						vec2 = BasePoint - vec1;
						BasePoint = vec2;
					}
					else {
						Point vec1;
						vec1 = b * ((HeightSize - a) * 0.5);
						Point vec2;
						vec2 = BasePoint + vec1;
						BasePoint = vec2;
					}

					HeightSize = a;
				}
			}
			else if (arg.Name == "LeftPointOfLower" || arg.Name == "RightPointOfLower") {
				// Width handles follow the same scheme as height, with a minimum of 1.
				if (arg.basePointIsCenter) {
					double val = arg.Value * 2;
					Width = Calc.GetAboveMinimumValue(false, Width, val);
					
					if (Width < 1) {
						Width = 1;
					}
				}
				else {
					double val = arg.Value;
					double newWidth = Calc.GetAboveMinimumValue(false, Width, val);
					if (newWidth < 1) {
						newWidth = 1;
					}
					
					Point d = NormalOfUpper;
					// YVector × NormalOfUpper gives the sloped width direction.
					Point cross = Point.Cross(YVector, d);
					Point a = cross.UnitVector();
					Point c = NormalOfUpper;
					Point b = Normal;
					Point f = a / System.Math.Cos(Angle.ToRadian(b.Angle(c)));
					// Normalising again cancels the cosine division, so this shift has unit length
					// along that direction.
					a = f.UnitVector();

					// Dragging right moves the centre half the width change to the right, e.g.
					// 1000 to 1400 moves it 200 so the left edge stays.
					if (arg.Name == "RightPointOfLower") {
						Point vec1;
						vec1 = a * ((Width - newWidth) * 0.5);
						Point vec2;
						vec2 = BasePoint - vec1;
						BasePoint = vec2;
					}
					else {
						Point vec1;
						vec1 = a * ((Width - newWidth) * 0.5);
						Point vec2;
						vec2 = BasePoint + vec1;
						BasePoint = vec2;
					}

					Width = newWidth;
				}
			}
			else if (arg.Name == "CenterPointOfLower" || arg.Name == "CenterPointOfUpper") {
				// Thickness handles have no minimum of 1; in centre mode the base moves by half
				// the change against Normal, e.g. 500 to 700 lowers the base 100 and the top rises
				// 100.
				if (arg.basePointIsCenter) {
					double val = arg.Value * 2;
					double newVal = Calc.GetAboveMinimumValue(false, Thickness, val);
					Point vec = Normal * ((Thickness - newVal) * 0.5);
					Point p = BasePoint + vec;
					BasePoint = p;
					Thickness = newVal;
				}
				else {
					double val = arg.Value;
					double newVal = Calc.GetAboveMinimumValue(false, Thickness, val);
					// Dragging the lower centre moves the base by the whole change so the top
					// stays, e.g. 500 to 700 lowers the base 200; the upper handle changes only
					// Thickness, keeping the bottom.
					if (arg.Name == "CenterPointOfLower") {
						Point vec = Normal * (Thickness - newVal);
						Point p = BasePoint + vec;
						BasePoint = p;
					}
					Thickness = newVal;
				}
			}
		}
		#endregion

		#region ICreatePrimitiveListの規定メソッド
		/// <summary>
		/// プリミティブリストを作成する
		/// </summary>
		/// <returns>プリミティブリスト</returns>
		public virtual PrimitiveList CreatePrimitiveList() {
			// The list holds one solid from GetPolyfaceSolid, without the hidden-line flag
			// GetPolyfaceSolids sets.
			PrimitiveList result = new PrimitiveList();
			result.Add(GetPolyfaceSolid());
			
			return result;
		}
		#endregion
	}
}
