/*
 * Builds end marks and adjusts end geometry for a flexible pipe. Hide marks are two or three arcs
 * through the end point, sized from a chosen width or, in single-line drawing, from a paper size.
 * GetBunkiNode and IsSingleEdgeSymbol decide whether an unconnected end keeps its chained item,
 * and ReviceEdgePoint walks the container-node graph from each end to move the start and end
 * points. DividePipeArea splits a segment by hide ranges, carrying areaNo and hideStart between
 * calls; the other helpers remap points between lines, round lengths, clean vertices, clip hide
 * areas and build a stretch tracker.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility {
	public partial class FlexiblePipe : FacilityEntity, IModifyPoint, IRoute {
		/// <summary>
		/// 両端マークを作成する
		/// </summary>
		/// <param name="point">点</param>
		/// <param name="normal">法線</param>
		/// <param name="vector">方向ベクトル</param>
		/// <param name="width">幅</param>
		private ValleLia.Primitives.Primitives GetPrimitivesHideMark(ValleLia.Math.Point point, ValleLia.Math.Point normal, ValleLia.Math.Point vector, double width) {
			// The mark is sized from a quarter of the width. With width 40, offset is 10 and
			// radius is 10·√2 ≈ 14.14.
			double offset = (width * 0.25);
			ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
			ValleLia.Math.Point position;
			ValleLia.Math.Point scale;
			position = (vector * offset);
			// scale is not a scale factor but the cross product of direction and normal: a side
			// direction perpendicular to both, provided they are not parallel.
			scale = ValleLia.Math.Point.Cross(vector, normal);
			ValleLia.Primitives.Arc arc1;
			arc1 = new ValleLia.Primitives.Arc();
			double radius;
			radius = (offset * System.Math.Sqrt(2));
			arc1.Shape.Radius = radius;
			ValleLia.Math.Point value1;
			ValleLia.Math.Point value2;
			ValleLia.Math.Point value3;
			ValleLia.Math.Point value4;
			ValleLia.Math.Point value5;
			value1 = (scale * offset);
			value2 = (point + value1);
			value3 = (value2 - position);
			// arc1's center is moved offset along scale and offset back along vector, so it lies
			// offset·√2 from point, which equals the radius; the circle therefore passes through
			// point.
			arc1.Shape.Center = value3;
			arc1.Shape.StartAngle = -45;
			arc1.Shape.SweepAngle = 90;
			arc1.Shape.Normal = normal;
			arc1.Shape.Vector = vector;
			arc1.HL_NotHiddenInEntity = true;
			primitives.Add("arc1", arc1);
			ValleLia.Primitives.Arc arc2;
			arc2 = new ValleLia.Primitives.Arc();
			arc2.Shape.Radius = radius;
			value4 = (scale * offset);
			value5 = (point - value4);
			ValleLia.Math.Point value6;
			value6 = (value5 + position);
			// arc2's center mirrors arc1's through point (minus scale, plus vector), and its start
			// angle of 135 instead of -45 turns its 90-degree arc the opposite way.
			arc2.Shape.Center = value6;
			arc2.Shape.StartAngle = 135;
			arc2.Shape.SweepAngle = 90;
			arc2.Shape.Normal = normal;
			arc2.Shape.Vector = vector;
			arc2.HL_NotHiddenInEntity = true;
			primitives.Add("arc2", arc2);
			ValleLia.Primitives.Arc arc3;
			arc3 = new ValleLia.Primitives.Arc();
			arc3.Shape.Radius = radius;
			ValleLia.Math.Point value7;
			ValleLia.Math.Point value8;
			ValleLia.Math.Point value9;
			ValleLia.Math.Point value10;
			value7 = (vector * offset);
			value8 = (scale * offset);
			value9 = (point + value8);
			value10 = (value9 + value7);
			// arc3 is moved forward along vector on the same side as arc1, again at radius
			// distance from point. Only this full-width form adds a third arc; the single-line
			// form stops at two.
			arc3.Shape.Center = value10;
			arc3.Shape.StartAngle = 135;
			arc3.Shape.SweepAngle = 90;
			arc3.Shape.Normal = normal;
			arc3.Shape.Vector = vector;
			arc3.HL_NotHiddenInEntity = true;
			primitives.Add("arc3", arc3);
			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// 両端マークを作成する
		/// </summary>
		/// <param name="point">点</param>
		/// <param name="vector">方向ベクトル</param>
		/// <param name="drawingSurface">DrawingSurface</param>
		private ValleLia.Primitives.Primitives GetPrimitivesHideMark(ValleLia.Math.Point point, ValleLia.Math.Point vector, IDrawingSurface drawingSurface) {
			ValleLia.Math.Point normal;
			double width1;
			double width2;
			ValleLia.Math.Matrix reverse_matrix;
			ValleLia.Math.Matrix transform_matrix;
			reverse_matrix = drawingSurface.TransformReverseMatrix;
			// Transforming the Z unit vector by the reverse matrix gives the viewing axis in model
			// coordinates. It is used as the arc normal, so the mark lies in the screen plane.
			normal = (ValleLia.Math.Point.ZVector * reverse_matrix);
			transform_matrix = drawingSurface.TransformMatrix;
			vector = (vector * transform_matrix);
			// The direction is taken into surface coordinates, its depth component is dropped and
			// the result is normalized. It is then brought back with the reverse matrix, so only
			// its on-screen part remains.
			vector.Z = 0;
			vector = vector.UnitVector();
			ValleLia.Math.Matrix normal_reverse_matrix;
			normal_reverse_matrix = drawingSurface.TransformReverseMatrix;
			vector = (vector * normal_reverse_matrix);
			// In single-line drawing the mark size is a paper size divided by TransformScale, and
			// the two-arc form is used. For example, a paper size of 4 at scale 0.02 gives 200.
			if (canSingleDepiction(drawingSurface)) {
				double len;
				len = (GetPaperMarkSize(drawingSurface)/drawingSurface.TransformScale);
				GC.KeepAlive(this);
				return GetPrimitivesHideMarkSingle(point, normal, vector, len);
			}
			else {
				// Otherwise the width is the larger of the two size values plus insulation on both
				// sides. For example, Value1 100, Value2 150 and thickness 25 give 150+50 = 200.
				// Equal values take the Value1 branch, which yields the same number.
				if (Size.Value2>Size.Value1) {
					GC.KeepAlive(this);
					width2 = (InsulationThickness*2+Size.Value2);
					return GetPrimitivesHideMark(point, normal, vector, width2);
				}
				else {
					width1 = (InsulationThickness*2+Size.Value1);
					return GetPrimitivesHideMark(point, normal, vector, width1);
				}
			}
		}

		/// <summary>
		/// 単線化での両端マークを作成する
		/// </summary>
		/// <param name="point">点</param>
		/// <param name="normal">法線</param>
		/// <param name="vector">方向ベクトル</param>
		/// <param name="width">幅</param>
		private ValleLia.Primitives.Primitives GetPrimitivesHideMarkSingle(ValleLia.Math.Point point, ValleLia.Math.Point normal, ValleLia.Math.Point vector, double width) {
			double offset = (width * 0.25);
			ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
			ValleLia.Math.Point position;
			ValleLia.Math.Point scale;
			position = (vector * offset);
			scale = ValleLia.Math.Point.Cross(vector, normal);
			ValleLia.Primitives.Arc arc1;
			arc1 = new ValleLia.Primitives.Arc();
			double radius;
			radius = (offset * System.Math.Sqrt(2));
			arc1.Shape.Radius = radius;
			ValleLia.Math.Point value1;
			ValleLia.Math.Point value2;
			ValleLia.Math.Point value3;
			ValleLia.Math.Point value4;
			ValleLia.Math.Point value5;
			value1 = (scale * offset);
			value2 = (point + value1);
			value3 = (value2 - position);
			arc1.Shape.Center = value3;
			arc1.Shape.StartAngle = -45;
			arc1.Shape.SweepAngle = 90;
			arc1.Shape.Normal = normal;
			arc1.Shape.Vector = vector;
			arc1.HL_NotHiddenInEntity = true;
			primitives.Add("arc1", arc1);
			ValleLia.Primitives.Arc arc2;
			arc2 = new ValleLia.Primitives.Arc();
			arc2.Shape.Radius = radius;
			value4 = (scale * offset);
			value5 = (point - value4);
			ValleLia.Math.Point value6;
			value6 = (value5 + position);
			arc2.Shape.Center = value6;
			arc2.Shape.StartAngle = 135;
			arc2.Shape.SweepAngle = 90;
			arc2.Shape.Normal = normal;
			arc2.Shape.Vector = vector;
			arc2.HL_NotHiddenInEntity = true;
			primitives.Add("arc2", arc2);
			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// 単線化での端部分のChainedItemを取得
		/// </summary>
		/// <param name="no">端部分のチェインドアイテムID</param>
		/// <param name="drawingSurface">DrawingSurface</param>
		private ValleLia.Entities.FacilityItems.ChainedItem GetSingleEdgeChainedItem(short no, IDrawingSurface drawingSurface) {
			ValleLia.Entities.FacilityItems.ChainedItem chained;
			chained = null;
			// Only numbers 1 and 2 are handled; any other number returns null.
			if (no==1) {
				chained = items[1];
				// A missing or connected end item is returned as it is. An unconnected one is kept
				// only when the neighbouring node at that end counts as a single-line edge symbol.
				if ((chained!=null)&&(!chained.ConnectEnd)) {
					ContainerNode node;
					node = GetBunkiNode(1);
					if (!IsSingleEdgeSymbol(node, drawingSurface)) {
						chained = null;
					}
				}
			}
			else {
				if (no==2) {
					chained = items[2];
					if ((chained!=null)&&(!chained.ConnectEnd)) {
						ContainerNode node;
						node = GetBunkiNode(2);
						if (!IsSingleEdgeSymbol(node, drawingSurface)) {
							chained = null;
						}
					}
				}
			}
			return chained;
		}

		/// <summary>
		/// 単線化で使用したか
		/// </summary>
		/// <param name="node">ContainerNode</param>
		/// <param name="drawingSurface">DrawingSurface</param>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsSingleEdgeSymbol(ContainerNode node, IDrawingSurface drawingSurface) {
			bool isedge;
			isedge = false;
			if (node!=null) {
				// A node is a candidate when it has a nonzero ID and either exactly one parent or
				// branch link in total, or is a junction. A null node never qualifies.
				if (node.ParentNodeCount+node.BranchNodeCount==1) {
					if (node.ID!=0) {
						isedge = true;
					}
				}
				else {
					if (node.Movement.IsJunction()) {
						if (node.ID!=0) {
							isedge = true;
						}
					}
				}
				// Junction nodes skip the entity checks below and stay edges. Any other candidate
				// can still be rejected by the entity behind the node.
				if ((isedge)&&(!node.Movement.IsJunction())) {
					FacilityEntity entity;
					entity = FindEntity(node.ID) as FacilityEntity;
					if (entity!=null) {
						DuctParts duct;
						duct = entity as DuctParts;
						if (duct!=null) {
							// A duct part that is shown vertically as a single symbol cancels the
							// edge.
							if (duct.IsVerticalSingleDisp()) {
								isedge = false;
							}
						}
						else {
							PartsItem item;
							item = entity.GetSymbolPartsItem();
							if (item!=null) {
								ValleLia.Primitives.Primitives primitives;
								ValleLia.Databases.PartsAlignmentInfo info;
								info = PartsAlignmentInfo;
								// Any other entity is rejected when its symbol parts item yields
								// one or more primitives, evaluated with this pipe's
								// PartsAlignmentInfo and ValueParameter. A missing entity, item or
								// primitives collection leaves the flag as it was.
								primitives = item.GetPrimitives(info, ValueParameter, drawingSurface);
								if (primitives!=null) {
									isedge = ((primitives.Count<=0)&&(isedge));
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return isedge;
		}

		/// <summary>
		/// 分流しているContainerNodeを取得
		/// </summary>
		/// <param name="no">端部分のチェインドアイテムID</param>
		private ContainerNode GetBunkiNode(short no) {
			ContainerNode eNode;
			eNode = null;
			// End 1 looks toward the parent and end 2 toward the first branch, each resolved to
			// that node's main node. If there is no parent or branch, this pipe's own container
			// node is returned rather than null.
			if (no==1) {
				eNode = GetContainerNode();
				if ((eNode!=null)&&(eNode.Parent!=null)) {
					eNode = eNode.Parent.GetMainNode();
				}
			}
			else {
				if (no==2) {
					eNode = GetContainerNode();
					if ((eNode!=null)&&(eNode.get_Branch(0)!=null)) {
						eNode = eNode.get_Branch(0).GetMainNode();
					}
				}
			}
			GC.KeepAlive(this);
			return eNode;
		}

		/// <summary>
		/// 単線化時の端点を修正する
		/// </summary>
		/// <param name="drawingSurface">DrawingSurface</param>
		/// <param name="startPoint">始点</param>
		/// <param name="endPoint">終点</param>
		private void ReviceEdgePoint(IDrawingSurface drawingSurface, ref ValleLia.Math.Point startPoint, ref ValleLia.Math.Point endPoint) {
			ContainerNode eNode;
			// Both points start as the chained items' own points and are replaced only where a
			// neighbour on that side can be drawn as a single line. The start side follows Parent
			// and the end side follows Branch(0).
			eNode = GetContainerNode();
			ref ValleLia.Math.Point value1 = ref get_ChainedItem(1).Point;
			startPoint = value1;
			ref ValleLia.Math.Point value2 = ref get_ChainedItem(2).Point;
			endPoint = value2;
			if (eNode!=null) {
				ContainerNode nextNode;
				nextNode = eNode.Parent;
				// For a wedge neighbour, the start moves back along item 1's direction by the
				// single length: from the wedge's mark point when it shows a mark, otherwise from
				// item 1's center point using item 1's SingleLength.
				if ((nextNode!=null)&&(nextNode.IsWedgeNode())) {
					FacilityEntity entity;
					entity = FindEntity(nextNode.ID) as FacilityEntity;
					if ((entity!=null)&&(entity.canSingleDepiction(drawingSurface))) {
						if (entity.IsShowSingleMark()) {
							ValleLia.Math.Point vector;
							double len;
							ref ValleLia.Math.Point value3 = ref get_ChainedItem(1).Vector;
							len = entity.GetSingleLength(get_ChainedItem(1).No, drawingSurface);
							vector = (value3 * len);
							ValleLia.Math.Point value4;
							value4 = (entity.MarkPoint - vector);
							startPoint = value4;
						}
						else {
							ValleLia.Math.Point vector;
							ref ValleLia.Math.Point value5 = ref get_ChainedItem(1).Vector;
							double value6;
							value6 = get_ChainedItem(1).SingleLength;
							vector = (value5 * value6);
							ValleLia.Math.Point value7;
							ValleLia.Math.Point value8 = get_ChainedItem(1).CenterPoint;
							value7 = (value8 - vector);
							startPoint = value7;
						}
					}
					// Beyond the wedge, a route that can be single-drawn overrides this. The start
					// becomes the route's on-line point for item 1's point, then projected through
					// item 1.
					nextNode = nextNode.GetNodeToBranchingNodeOfOtherNodeSide(eNode);
					if ((nextNode!=null)&&(nextNode.Movement.IsRoute())) {
						FacilityEntity entity1;
						entity1 = FindEntity(nextNode.ID) as FacilityEntity;
						if ((entity1!=null)&&(entity1.canSingleDepiction(drawingSurface))) {
							ValleLia.Math.Point onLine;
							ref ValleLia.Math.Point value9 = ref get_ChainedItem(1).Point;
							onLine = nextNode.Movement.GetOnLinePoint(value9);
							startPoint = onLine;
							ValleLia.Math.Point value10;
							value10 = get_ChainedItem(1).Project(startPoint);
							startPoint = value10;
						}
					}
				}
				// endNode is the node the walk came from, so each step goes away from the pipe. If
				// Parent was not a wedge, the walk starts at Parent itself.
				ContainerNode endNode;
				endNode = eNode;
				if (nextNode!=null) {
					// The walk crosses non-route nodes until it reaches a route, runs out of
					// nodes, or meets an entity that shows a single mark. Every matching entity
					// overwrites startPoint, so the last one reached wins.
					while (!nextNode.Movement.IsRoute()) {
						FacilityEntity redentity;
						redentity = FindEntity(nextNode.ID) as FacilityEntity;
						if ((redentity!=null)&&(redentity.ChainedItems!=null)) {
							short i;
							short j = 0;
							bool found = false;
							// Chained item keys are tried as i, then as -i, for i from 1 to the
							// item count. A number for which neither key exists is skipped.
							for (i = 1; i<=redentity.ChainedItems.Count; i = (short)(i+1)) {
								if (!redentity.ChainedItems.ContainsKey(i)) {
									j = (short)(-i);
									if (!redentity.ChainedItems.ContainsKey(j)) {
										continue;
									}
								}
								else {
									j = i;
								}
								bool parallel = false;
								ref ValleLia.Math.Point value11 = ref get_ChainedItem(1).Vector;
								// A match must be parallel to item 1 and either share its point or
								// lie along item 1's axis. The axis test requires the length of
								// the difference between the two points to be near that
								// difference's component along item 1's vector.
								if (redentity.get_ChainedItem(j).Vector.IsParallel(value11, ref parallel)&&parallel) {
									ref ValleLia.Math.Point value12 = ref get_ChainedItem(1).Point;
									if (redentity.get_ChainedItem(j).Point.IsNear(value12)) {
										found = true;
										break;
									}
									else {
										ref ValleLia.Math.Point value13 = ref get_ChainedItem(1).Point;
										ValleLia.Math.Point value14;
										value14 = (redentity.get_ChainedItem(j).Point - value13);
										ref ValleLia.Math.Point value15 = ref get_ChainedItem(1).Point;
										ValleLia.Math.Point value16;
										value16 = (redentity.get_ChainedItem(j).Point - value15);
										ref ValleLia.Math.Point value17 = ref get_ChainedItem(1).Vector;
										if (ValleLia.Math.Calc.IsNearValue(value16.Length(), value14.ComponentsOfVector(value17))) {
											found = true;
											break;
										}
									}
								}
							}
							if (found) {
								// A single-drawn entity with a mark that is not real size gives
								// its mark point plus its item vector times its single length.
								// Real size gives the item's point, and otherwise its center point
								// is used. An entity that is not single-drawn gives the item's
								// point.
								if (redentity.canSingleDepiction(drawingSurface)) {
									if ((redentity.IsShowSingleMark())&&(!redentity.IsRealSizeSingle())) {
										ValleLia.Math.Point vector;
										vector = (redentity.get_ChainedItem(j).Vector * redentity.GetSingleLength(i, drawingSurface));
										ValleLia.Math.Point value18;
										value18 = (redentity.MarkPoint + vector);
										startPoint = value18;
									}
									else {
										if (redentity.IsRealSizeSingle()) {
											ref ValleLia.Math.Point value19 = ref redentity.get_ChainedItem(j).Point;
											startPoint = value19;
										}
										else {
											ValleLia.Math.Point value20 = redentity.get_ChainedItem(j).CenterPoint;
											startPoint = value20;
										}
									}
								}
								else {
									ref ValleLia.Math.Point value21 = ref redentity.get_ChainedItem(j).Point;
									startPoint = value21;
								}
							}
							// An entity that shows a single mark ends the walk whether or not it
							// matched.
							if (redentity.IsShowSingleMark()) {
								break;
							}
						}
						// The step from nextNode away from endNode gives the next node, and the
						// current node becomes the new origin.
						ContainerNode tempNode;
						tempNode = nextNode;
						nextNode = nextNode.GetNodeToBranchingNodeOfOtherNodeSide(endNode);
						endNode = tempNode;
						if (nextNode==null) {
							break;
						}
					}
				}
				// The end side repeats the start-side logic with item 2 and the first branch.
				// endNode is reset here because the start-side walk moved it.
				nextNode = eNode.get_Branch(0);
				if ((nextNode!=null)&&(nextNode.IsWedgeNode())) {
					FacilityEntity entity;
					entity = FindEntity(nextNode.ID) as FacilityEntity;
					if ((entity!=null)&&(entity.canSingleDepiction(drawingSurface))) {
						if (entity.IsShowSingleMark()) {
							ValleLia.Math.Point vector;
							ValleLia.Math.Point value6;
							short value7;
							value7 = get_ChainedItem(2).No;
							value6 = get_ChainedItem(2).Vector;
							vector = (value6 * entity.GetSingleLength(value7, drawingSurface));
							ValleLia.Math.Point value8;
							value8 = (entity.MarkPoint - vector);
							endPoint = value8;
						}
						else {
							ValleLia.Math.Point vector;
							ref ValleLia.Math.Point value9 = ref get_ChainedItem(2).Vector;
							double value10;
							value10 = get_ChainedItem(2).SingleLength;
							vector = (value9 * value10);
							ValleLia.Math.Point value11;
							ValleLia.Math.Point value12 = get_ChainedItem(2).CenterPoint;
							value11 = (value12 - vector);
							endPoint = value11;
						}
					}
					// As on the start side, a single-drawn route beyond the wedge overrides the
					// wedge result.
					nextNode = nextNode.GetNodeToBranchingNodeOfOtherNodeSide(eNode);
					if ((nextNode!=null)&&(nextNode.Movement.IsRoute())) {
						FacilityEntity entity1;
						entity1 = FindEntity(nextNode.ID) as FacilityEntity;
						if ((entity1!=null)&&(entity1.canSingleDepiction(drawingSurface))) {
							ValleLia.Math.Point onLine;
							ref ValleLia.Math.Point value13 = ref get_ChainedItem(2).Point;
							onLine = nextNode.Movement.GetOnLinePoint(value13);
							endPoint = onLine;
							ValleLia.Math.Point value14;
							value14 = get_ChainedItem(2).Project(endPoint);
							endPoint = value14;
						}
					}
				}
				endNode = eNode;
				if (nextNode!=null) {
					// This walk matches the start-side walk but compares against item 2 and writes
					// endPoint.
					while (!nextNode.Movement.IsRoute()) {
						FacilityEntity ahdentity;
						ahdentity = FindEntity(nextNode.ID) as FacilityEntity;
						if ((ahdentity!=null)&&(ahdentity.ChainedItems!=null)) {
							short i;
							short j = 0;
							bool found = false;
							for (i = 1; i<=ahdentity.ChainedItems.Count; i = (short)(i+1)) {
								if (!ahdentity.ChainedItems.ContainsKey(i)) {
									j = (short)(-i);
									if (!ahdentity.ChainedItems.ContainsKey(j)) {
										continue;
									}
								}
								else {
									j = i;
								}
								bool parallel = false;
								ref ValleLia.Math.Point value15 = ref get_ChainedItem(2).Vector;
								if (ahdentity.get_ChainedItem(j).Vector.IsParallel(value15, ref parallel)&&parallel) {
									ref ValleLia.Math.Point value16 = ref get_ChainedItem(2).Point;
									if (ahdentity.get_ChainedItem(j).Point.IsNear(value16)) {
										found = true;
										break;
									}
									else {
										ref ValleLia.Math.Point value17 = ref get_ChainedItem(2).Point;
										ValleLia.Math.Point value18;
										value18 = (ahdentity.get_ChainedItem(j).Point - value17);
										ref ValleLia.Math.Point value19 = ref get_ChainedItem(2).Point;
										ValleLia.Math.Point value20;
										value20 = (ahdentity.get_ChainedItem(j).Point - value19);
										ref ValleLia.Math.Point value21 = ref get_ChainedItem(2).Vector;
										if (ValleLia.Math.Calc.IsNearValue(value20.Length(), value18.ComponentsOfVector(value21))) {
											found = true;
											break;
										}
									}
								}
							}
							if (found) {
								if (ahdentity.canSingleDepiction(drawingSurface)) {
									if ((ahdentity.IsShowSingleMark())&&(!ahdentity.IsRealSizeSingle())) {
										ValleLia.Math.Point vector;
										vector = (ahdentity.get_ChainedItem(j).Vector * ahdentity.GetSingleLength(i, drawingSurface));
										ValleLia.Math.Point value22;
										value22 = (ahdentity.MarkPoint + vector);
										endPoint = value22;
									}
									else {
										if (ahdentity.IsRealSizeSingle()) {
											ref ValleLia.Math.Point value23 = ref ahdentity.get_ChainedItem(j).Point;
											endPoint = value23;
										}
										else {
											ValleLia.Math.Point value24 = ahdentity.get_ChainedItem(j).CenterPoint;
											endPoint = value24;
										}
									}
								}
								else {
									ref ValleLia.Math.Point value25 = ref ahdentity.get_ChainedItem(j).Point;
									endPoint = value25;
								}
							}
							if (ahdentity.IsShowSingleMark()) {
								break;
							}
						}
						ContainerNode tempNode;
						tempNode = nextNode;
						nextNode = nextNode.GetNodeToBranchingNodeOfOtherNodeSide(endNode);
						endNode = tempNode;
						if (nextNode==null) {
							break;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 保温外筒施工分割線で管路を分割する
		/// </summary>
		/// <param name="s">始点</param>
		/// <param name="length">長さ</param>
		/// <param name="vector">方向ベクトル</param>
		/// <param name="areas">分割線リスト</param>
		/// <param name="areaNo">分割線No</param>
		/// <param name="hideStart">隠ペイ許可区間の始点</param>
		private List<FlexiblePipe.Area> DividePipeArea(ValleLia.Math.Point s, double length, ValleLia.Math.Point vector, HideAreaList areas, ref int areaNo, ref bool hideStart) {
			List<FlexiblePipe.Area> areaList;
			ValleLia.Math.Point e;
			bool isHide;
			bool divided;
			ValleLia.Math.Point value1;
			isHide = false;
			divided = false;
			areaList = new List<FlexiblePipe.Area>();
			// e is s moved by length times vector. Every returned piece lies on the segment from s
			// to e.
			e = (s+(vector*length));
			// With no hide areas the whole segment becomes one plain piece.
			if ((areas!=null)&&(areas.Count!=0)) {
				// A negative areaNo skips the splitting and leaves a single piece.
				if (areaNo>=0) {
					while (areaNo<areas.Count) {
						int no;
						no = areaNo;
						// Outside a hide range, the next area's start must lie on this segment. If
						// it does not, the rest becomes one plain piece and the range is left for
						// later segments.
						if (!hideStart) {
							ValleLia.Math.Point value2;
							value2 = areas[no].S;
							if (!new ValleLia.Math.Line(s, e).IsOnLine(value2)) {
								areaList.Add(new FlexiblePipe.Area(s, e, false, isHide, false));
								divided = true;
								break;
							}
							else {
								value1 = areas[areaNo].S;
								areaList.Add(new FlexiblePipe.Area(s, value1, false, isHide, false));
								s = areas[areaNo].S;
								// hideStart is passed by ref, so a range that opens here but
								// closes on a later segment is still open when the next call
								// begins.
								hideStart = true;
								isHide = true;
							}
						}
						else {
							ValleLia.Math.Point value4;
							value4 = areas[no].E;
							// Inside a range, the area's end is looked for on this segment. If it
							// is absent, the rest is added with the in-range flag set and the
							// range stays open.
							if (!new ValleLia.Math.Line(s, e).IsOnLine(value4)) {
								areaList.Add(new FlexiblePipe.Area(s, e, true, isHide, false));
								divided = true;
								break;
							}
							else {
								ValleLia.Math.Point value5;
								ValleLia.Math.Point value6;
								value5 = areas[areaNo].E;
								// The range closes here: the piece ends at E with the closing
								// flag, s moves to E and areaNo advances. For example, segment
								// (0,0)-(100,0) with one area (20,0)-(60,0) gives 0-20 plain,
								// 20-60 hidden and closed, then 60-100.
								areaList.Add(new FlexiblePipe.Area(s, value5, true, isHide, true));
								value6 = areas[areaNo].E;
								s = value6;
								hideStart = false;
								isHide = false;
								areaNo = areaNo+1;
							}
						}
					}
				}
				// When the loop runs out of areas without breaking, the part from s to e is added
				// as the final piece.
				if (!divided) {
					areaList.Add(new FlexiblePipe.Area(s, e, false, isHide, false));
				}
			}
			else {
				areaList.Add(new FlexiblePipe.Area(s, e, false, false, false));
			}
			GC.KeepAlive(this);
			return areaList;
		}

		/// <summary>
		/// 線上にある点を修正する
		/// </summary>
		/// <param name="oldLines">旧線リスト</param>
		/// <param name="newLines">新線リスト</param>
		/// <param name="p">点</param>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool ReviseOnlinePoint(List<ValleLia.Math.Line> oldLines, List<ValleLia.Math.Line> newLines, ref ValleLia.Math.Point p) {
			ValleLia.Math.Line oldLine;
			ValleLia.Math.Line newLine;
			// Lines are paired by index, so both lists must be non-null and the same length.
			// Otherwise p is left unchanged and false is returned.
			if ((oldLines!=null)&&(newLines!=null)&&(oldLines.Count==newLines.Count)) {
				for (int i = 0; i<oldLines.Count; i = i+1) {
					newLine = newLines[i];
					oldLine = oldLines[i];
					// The first old line that contains p decides the result; later lines are not
					// tried.
					if (ReviseOnlinePoint(oldLine, newLine, ref p)) {
						return true;
					}
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 線上にある点を修正する
		/// </summary>
		/// <param name="oldLine">旧線</param>
		/// <param name="newLine">新線</param>
		/// <param name="p">点</param>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool ReviseOnlinePoint(ValleLia.Math.Line oldLine, ValleLia.Math.Line newLine, ref ValleLia.Math.Point p) {
			if (oldLine.IsOnLine(p)) {
				// Endpoints are checked first, so a point at an old end lands exactly on the new
				// end. Any other point on the old line is projected onto the new segment.
				if (p.IsNear(oldLine.S)) {
					p = newLine.S;
				}
				else if (p.IsNear(oldLine.E)) {
					p = newLine.E;
				}
				else {
					p = newLine.ProjectOnSegment(p);
				}
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 線上にある点を移動する
		/// </summary>
		/// <param name="moveLines">移動する線リスト</param>
		/// <param name="moveVector">移動ベクトル</param>
		/// <param name="p">点</param>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool MoveOnlinePoint(List<ValleLia.Math.Line> moveLines, ValleLia.Math.Point moveVector, ref ValleLia.Math.Point p) {
			if (moveLines==null) {
				return false;
			}
			else {
				for (int i = 0; i<moveLines.Count; i = i+1) {
					ValleLia.Math.Line line;
					line = moveLines[i];
					// p moves by moveVector only once, on the first line that contains it, even if
					// several lines do.
					if (line.IsOnLine(p)) {
						p = p+moveVector;
						return true;
					}
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 保温外筒施工可能部分をマークを描く
		/// </summary>
		/// <param name="hideStartMark">始点に線を引くか</param>
		/// <param name="hideEndMark">終点に線を引くか</param>
		/// <param name="drawingSurface">drawingSurface</param>
		/// <param name="primitives">描画要素</param>
		private void AddPrimitivesFlexibleMark([MarshalAs(UnmanagedType.U1)] bool hideStartMark, [MarshalAs(UnmanagedType.U1)] bool hideEndMark, IDrawingSurface drawingSurface, ref ValleLia.Primitives.Primitives primitives) {
			// A true flag suppresses the mark at that end. Keys from the end-1 mark get S appended
			// and keys from the end-2 mark get E, so key k becomes kS or kE in the shared
			// collection.
			if (!hideStartMark) {
				ValleLia.Primitives.Primitives mark1;
				mark1 = GetPrimitivesFlexibleMark(get_ChainedItem(1), drawingSurface);
				if (mark1!=null) {
					foreach (string key in mark1.Keys) {
						string markKey;
						markKey = key+"S";
						primitives.Add(markKey, mark1[key]);
					}
				}
			}
			if (!hideEndMark) {
				ValleLia.Primitives.Primitives mark2;
				mark2 = GetPrimitivesFlexibleMark(get_ChainedItem(2), drawingSurface);
				if (mark2!=null) {
					foreach (string key1 in mark2.Keys) {
						string markKey;
						markKey = key1+"E";
						primitives.Add(markKey, mark2[key1]);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 長さを10mm単位に切り上げる
		/// </summary>
		/// <param name="length">長さ</param>
		private double ReviceFlexibleLength(double length) {
			int size;
			// Rounds up to a multiple of 10 with a 0.001 tolerance. For example, 123.4 gives 12
			// tens with 3.4 left over, so the result is 130. Both 120 and 120.0005 stay 120.
			size = (int)(length / 10.0);
			if ((length - size * 10.0)>0.001) {
				size = size+1;
			}
		    double value = size * 10.0;
		    return value;
		}

		/// <summary>
		/// 同じ点を削除する
		/// </summary>
		private void RemoveSamePoints() {
			// Vertex 0 is never removed. VertexCount is read again on every pass, so removals
			// shorten the loop.
			for (int i = 1; i<VertexCount; i = i+1) {
				// An interior vertex whose incoming and outgoing directions are parallel is
				// dropped, and the same index is checked again. For example, (0,0),(5,0),(10,0)
				// loses (5,0).
				if (i<(VertexCount-1)) {
					ValleLia.Math.Point p1;
					ValleLia.Math.Point ref_p;
					ref_p = get_VertexPoint(i);
					p1 = (get_VertexPoint(i+1)-ref_p);
					ValleLia.Math.Point p0;
					p0 = (get_VertexPoint(i)-get_VertexPoint(i-1));
					bool ret = false;
					if (p0.IsParallel(p1, ref ret)&&ret) {
						vertexs.RemoveAt(i);
						i = i-1;
						continue;
					}
				}
				// After a removal above, the pass ends early, so this duplicate check runs on the
				// shifted index in the next pass.
				ValleLia.Math.Point p;
				ValleLia.Math.Point pp;
				pp = get_VertexPoint(i);
				p = get_VertexPoint(i-1);
				// A vertex near its predecessor is dropped, and so is one with any NaN coordinate.
				if (p.IsNear(pp)) {
					vertexs.RemoveAt(i);
					i = i-1;
				}
				else {
					ValleLia.Math.Point point;
					point = get_VertexPoint(i);
					if (!Double.IsNaN(point.X)&&!Double.IsNaN(point.Y)&&!Double.IsNaN(point.Z)) {
						continue;
					}
					vertexs.RemoveAt(i);
					i = i-1;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 保温外筒施工範囲をリビジョンする
		/// </summary>
		private void ReviceHideArea() {
			bool hidestart;
			bool hideend;
			// Each hide area is clipped to the pipe. If both ends are off the pipe, the area is
			// removed. A start off the pipe snaps to the first vertex, and an end off the pipe
			// snaps to the last.
			if ((hideAreas!=null)&&(hideAreas.Count!=0)) {
				foreach (uint value1 in hideAreas.Keys) {
					List<uint> removeIndex;
					removeIndex = new List<uint>();
					for (int j = 0; j<hideAreas[value1].Count; j = j+1) {
						ValleLia.Math.Point s;
						s = hideAreas[value1].get_Area(j).S;
						hidestart = IsOnLine(s);
						ValleLia.Math.Point e;
						e = hideAreas[value1].get_Area(j).E;
						hideend = IsOnLine(e);
						if (!hidestart) {
							if (!hideend) {
								removeIndex.Add((uint)j);
							}
							else {
								ValleLia.Math.Point first;
								first = get_VertexPoint(0);
								hideAreas[value1].get_Area(j).S = first;
							}
						}
						else if (!hideend) {
							ValleLia.Math.Point last;
							last = get_VertexPoint(VertexCount-1);
							hideAreas[value1].get_Area(j).E = last;
						}
					}
					// Indices were collected in ascending order and are removed from the back, so
					// earlier indices stay valid.
					for (int j = (int)removeIndex.Count-1; j>=0; j = j+-1) {
						hideAreas[value1].RemoveAt((int)removeIndex[j]);
					}
					hideAreas[value1].ReviceAreas(VertexPoints);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Trackerを作成する
		/// </summary>
		/// <param name="drawingSurface">DrawingSurface</param>
		/// <param name="chaindItemNo">チェインドアイテムNo</param>
		/// <param name="disppoint">表示POINT</param>
		/// <param name="basepoint">ベースPOINT</param>
		private Tracker CreatePipeCreateTracker(IDrawingSurface drawingSurface, short chaindItemNo, ValleLia.Math.Point disppoint, ValleLia.Math.Point basepoint) {
			string value1;
			// The tracker info string is pipe-separated: layout ID, viewport ID, this entity's ID,
			// chained item number and the base point's string form.
			value1 = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", drawingSurface.LayoutID, drawingSurface.ViewportID, ID, chaindItemNo, basepoint);
			Tracker value2;
			value2 = CreateBasicTracker(drawingSurface, disppoint, "Cmd.Facility.PipingCreate", value1);
			// A null basic tracker is returned as null. Otherwise it is set up as a black
			// point-stretch tracker with the Move cursor in standby stretch mode.
			if (value2==null) {
				return null;
			}
			else {
				value2.ClientColorNo = SystemColorNo.Black;
				value2.Type = TrackerType.PointStretch;
				value2.CursorName = "Move";
				value2.Mode = TrackerMode.StandbyStretch;
				return value2;
			}
		}
	}
}
