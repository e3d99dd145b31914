/*
 * Builds the drawable primitives for a wall, and keeps the wall's fixture-driven openings and
 * linkage data in step. GetPrimitives first picks the base shapes for an arc or a straight wall,
 * with or without a clip cut. When an auto-envelope fixture is linked, it then replaces the
 * solids' own fill with separate paint areas that leave the fixture openings unfilled. The fixture
 * helpers gather opening outlines from the fixtures that GetFixtureEntities returns.
 * DeleteOpeningChangeLinkedItem renumbers opening references held by linked entities after an
 * opening is removed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;
using Arc = ValleLia.Math.Arc;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Architecture
{
	public partial class AWall : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IOpeningEdit, IFireCompartmentArchitecture
	{
		protected PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped, List<Math.Line> envelopeLines)
		{
			// Reset first so that callers always see false unless a clip branch actually sets it.
			clipped = false;

			// The clip-cut test runs only when the caller asks for it; otherwise the unclipped
			// builders are used even if the wall is a clip target.
			bool isClip = (clipCheck && IsClipCutTarget(ClipCutType, false, drawingSurface));
			if (IsShapeArc())
			{
				PrimitiveList basePrims;
				if (isClip)
				{
					basePrims = GetBasePrimitivesForClip_TypeArc(drawingSurface, ref clipped);
				}
				else
				{
					basePrims = GetBasePrimitivesForNoClip_TypeArc(drawingSurface);
				}
				// Fixture fills are rebuilt only when a fixture is linked through an
				// "AutoEnvelope" item, a surface is given, the normal transformed by the surface
				// matrix passes IsNearXY, and the wall has a paint or hatch.
				if (IsExistAutoOpeningListByFixture() &&
					drawingSurface != null)
				{
					var matrix = drawingSurface.TransformMatrix;
					Point normal = Normal * matrix;
					if (normal.IsNearXY())
					{
						if (Paint != 0 ||
							HatchStyle != 0)
						{
							var fixtures = GetFixtureEntities();
							if (fixtures != null &&
								basePrims.Count > 0)
							{
								// Clear the fill on the bent solids so the paint areas built below
								// are the only filled faces and the fixture holes stay empty.
								foreach (Primitive prim in basePrims)
								{
									CubeBend cubeBend = prim as CubeBend;
									if (cubeBend != null)
									{
										cubeBend.Paint = 0;
										cubeBend.HatchStyle = 0;
									}
								}

								Arc arc = GetClipBaseArc();
								var results = GetClipBendResult(ClipCutType, false, arc, Depth, drawingSurface, true);
								Math.Point2DArrayArray paintAreaList = new Math.Point2DArrayArray();
								// Each drawn fixture's rectangle becomes one opening outline in
								// the wall's own frame, built from the wall base point, normal and
								// vector.
								foreach (Fixture fixture in fixtures.Values)
								{
									if (fixture.IsDraw(drawingSurface))
									{
										Math.PointArray points = new Math.PointArray();
										var rect = fixture.GetRectangle();
										points.Add(rect.Edges);
										var vector = Vector;
										var normal2 = Normal;
										var vPoint = BasePoint;
										paintAreaList.Add(Polyface.CreateOpeningPoints(points, vPoint, normal2, vector));
									}
								}
								foreach (var result in results)
								{
									Arc arc1 = result.Arc;
									ValleLia.Math.PointArray polygon1;
									{
										// Close a band around the centre arc: the outer edge is at
										// radius plus half the thickness and the inner edge at
										// radius minus half. For radius 5000 and thickness 200 the
										// edges are at 5100 and 4900.
										var radius = ThicknessOfWall * 0.5;
										arc1.Radius += radius;
										polygon1 = arc1.Divide();
									}
									ValleLia.Math.PointArray polygon2;
									{
										Arc arc2 = result.Arc;
										var radius = ThicknessOfWall * 0.5;
										arc2.Radius -= radius;
										polygon2 = arc2.Divide();
										// The inner edge is reversed so that appending it to the
										// outer edge walks one closed ring instead of crossing
										// itself.
										polygon2.Reverse();
									}
									polygon1.Add(polygon2);

									Polyface polyface = new Polyface();
									var vPoint = BasePoint;
									polyface.Point = vPoint;
									var vector = Vector;
									polyface.Vector = vector;
									var normal2 = Normal;
									polyface.Normal = normal2;
									polyface.SetPoints(polygon1);

									// Opening subtracts the fixture outlines, and every remaining
									// face becomes its own paint area that uses the wall's pen and
									// fill settings.
									var polyface2 = polyface.Opening(paintAreaList, null);
									foreach (ValleLia.Math.Polyface polyface1 in polyface2)
									{
										PaintArea paintArea = new PaintArea();
										paintArea.PenColor = PenColor;
										paintArea.PenPattern = PenPattern;
										paintArea.PenWidth = PenWidth;
										paintArea.Paint = Paint;
										paintArea.HatchStyle = HatchStyle;
										paintArea.HatchPitch = HatchPitch;
										paintArea.HatchWidth = HatchWidth;
										foreach (Point v in polyface1.GetPoints())
										{
											paintArea.Points.Add(v);
											// Every edge of a paint area is straight, so one false
											// spline flag is added per point.
											paintArea.IsSplines.Add(false);
										}
										basePrims.Add(paintArea);
									}
								}
							}
						}
					}
				}
				// GC.KeepAlive keeps this wall reachable until this point in the method.
				GC.KeepAlive(this);
				return basePrims;
			}
			else
			{
				PrimitiveList primitives;
				if (isClip)
				{
					primitives = GetBasePrimitivesForClip_TypeNormal(drawingSurface, envelopeLines, ref clipped);
				}
				else
				{
					primitives =GetBasePrimitivesForNoClip_TypeNormal(drawingSurface, envelopeLines);
				}
				if(IsExistAutoOpeningListByFixture() &&
					drawingSurface != null)
				{
					var matrix = drawingSurface.TransformMatrix;
					Point normal = Normal * matrix;
					if (normal.IsNearXY())
					{
						if (Paint != 0 ||
							HatchStyle != 0)
						{
							List<Math.Line> primsLineList = GetPrimsLineList(primitives);
							// Strip the fill from the straight wall's solids, whether a CubeLean
							// or a PolyfaceSolid, before the fill is added back in strips between
							// fixtures.
							foreach (Primitive prim in primitives)
							{
								CubeLean cubeLean = prim as CubeLean;
								if ((object)cubeLean !=null)
								{
									cubeLean.Paint = 0;
									cubeLean.HatchStyle = 0;
								}
								PolyfaceSolid polyfaceSolid = prim as PolyfaceSolid;
								if ((object)polyfaceSolid !=null)
								{
									polyfaceSolid.Paint = 0;
									polyfaceSolid.HatchStyle = 0;
								}
							}

							List < Math.Point2DArray> points =  GetPaintAreaListByFixture(drawingSurface);
							List<double> sLeftWorldX = new List<double>(points.Count);
							List<double> sRightWorldX = new List<double>(points.Count);
							// Reduce each fixture outline to its leftmost and rightmost X. The
							// gaps are then measured on the same axis as the wall breadth, which
							// runs from -BreadthOfWall/2 to +BreadthOfWall/2.
							foreach (var point in points)
							{
								var leftWorldX = point[0].X;
								var rightWorldX = point[0].X;
								for (int i = 1; i < point.Count; i++)
								{
									var wy = point[i].X;
									if (wy < leftWorldX)
									{
										leftWorldX = wy;
									}
									if (wy > rightWorldX)
									{
										rightWorldX= wy;
									}
								}
								sLeftWorldX.Add(leftWorldX);
								sRightWorldX.Add(rightWorldX);
							}
							double priorX = -BreadthOfWall * 0.5;
							// Lefts and rights are sorted separately, so pair i becomes the i-th
							// smallest left edge with the i-th smallest right edge.
							sLeftWorldX.Sort();
							sRightWorldX.Sort();

							List<double> sX1 = new List<double>();
							List<double> sX2 = new List<double>();
							// Walk the gaps between fixtures, starting at the wall's left end and
							// closing at its right end. With breadth 4000 and fixtures spanning
							// [-500,500] and [1000,1500], the gaps are [-2000,-500], [500,1000]
							// and [1500,2000]; a gap that is zero or negative is not recorded.
							for(int i=0;i<= points.Count; ++i)
							{
								double thisX;
								if (i == points.Count)
								{
									thisX = BreadthOfWall * 0.5;
								}
								else
								{
									thisX = sLeftWorldX[i];
								}
								if ((thisX - priorX) > 0)
								{
									sX1.Add(thisX);
									sX2.Add(priorX);
								}
								if (i != points.Count)
								{
									priorX = sRightWorldX[i];
								}
								else
								{
									break;
								}
							}
							for (int i = 0; i < sX1.Count; ++i)
							{
								var x2 = sX2[i];
								var x1 = sX1[i];
								// Clamp every primitive line's X range into the gap. A line wholly
								// outside the gap is skipped, and a paint area is made only where
								// the clamped start is still left of the clamped end.
								for (int j = 0; j < primsLineList.Count; j++)
								{
									var l = primsLineList[j];
									var sx = l.S.X;
									var ex = l.E.X;
									if (ex < x2 ||
										x1 < sx)
									{
										continue;
									}
									if (sx < x2)
									{
										sx = x2;
									}
									if (x1 < ex)
									{
										ex = x1;
									}
									if (sx < ex)
									{
										var paintArea = CreatePaintArea_TypeNormal(sx, ex);
										primitives.Add(paintArea);
									}
								}

							}
						}
					}
				}
				return primitives;
			}

		}
		/// <summary>
		/// Convenience overloads that discard the clipped flag. The two overrides pass no envelope
		/// lines, and the one-argument form also turns the clip check off.
		/// </summary>
		protected PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck, List<Math.Line> envelopeLines)
		{
			bool clipped = false;
			return GetPrimitives(drawingSurface, clipCheck, ref clipped, envelopeLines);
		}
		protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck)
		{
			bool clipped = false;
			return GetPrimitives(drawingSurface, clipCheck, ref clipped, null);
		}
		protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
		{
			bool clipped = false;
			return GetPrimitives(drawingSurface, false, ref clipped, null);
		}
		protected void DeleteOpeningChangeLinkedItem(int deleteOpeningIndex)
		{
			// Backup runs before any linked entity is changed.
			Backup();
			string itemType;
			var linkedItemIDs = GetLinkedList();
			if (linkedItemIDs != null)
			{
				List<LinkageItem>	addItems = new List<LinkageItem>();
				foreach (var id in linkedItemIDs)
				{
					var linkedEntity = FindEntity(id);
					if (linkedEntity != null)
					{
						for (int i = 0; i < linkedEntity.CountLinkageItem(); ++i)
						{
							var linkedItem = linkedEntity.GetLinkageItem(i);
							// Only items that point back at this wall and carry a first parameter
							// are looked at; other entities' links are left alone.
							if (linkedItem.ID == ID &&
								!String.IsNullOrEmpty(linkedItem.Parameter1))
							{
								string parameter = linkedItem.Parameter1;
								itemType = StringConvert.GetParameterName(parameter);
								switch (itemType)
								{
									case "OpeningPassPointOfTopFace":
									case "OpeningPassPointOfBottomFace":
									case "OnLineOpeningOfTopFace":
									case "OnLineOpeningOfBottomFace":
									case "OnLineOpening":
										// The parameter holds opening numbers in parentheses and a
										// value in brackets. The first number is the opening index
										// being compared with the deleted one.
										int openingNo1 = (int)StringConvert.GetParameterParenthesisToInt(parameter, 0);
										int openingNo2 = (int)StringConvert.GetParameterParenthesisToInt(parameter, 1);
										double height = StringConvert.GetParameterBracketToDouble(parameter, 0);
										if (openingNo1 == deleteOpeningIndex)
										{
											linkedEntity.DeleteLinkageItem(linkedItem.Name);
											// Deleting shifts the following items down by one, so
											// i is stepped back to look at the same position
											// again.
											--i;
										}
										else if (openingNo1 > deleteOpeningIndex)
										{
											// An item that refers to a later opening is copied,
											// deleted and queued for re-adding with its first
											// index lowered by one. If opening 2 is deleted, an
											// item on opening 3 comes back on 2, while items on 0
											// and 1 are untouched.
											LinkageItem newItem = new LinkageItem(linkedItem);
											linkedEntity.DeleteLinkageItem(linkedItem.Name);
											if (itemType == "OpeningPassPointOfTopFace" ||
												itemType == "OpeningPassPointOfBottomFace")
											{

												var openingNo2p = openingNo2;
												var openingNo1p = openingNo1-1;
												var endMark = ")";
												var middleMark = ")(";
												var startMark = itemType + "(";
												// The pass-point types are rebuilt as name(n1)(n2),
												// and the on-line types below as
												// name(n1)(n2)[value].
												newItem.Parameter1 = startMark + openingNo1p.ToString() + middleMark + openingNo2p.ToString() + endMark;
											}
											else
											{
												var height2 = openingNo2;
												var openingNo1p = openingNo1 - 1;
												var endMark = "]";
												var middleMark = ")[";
												var middleMark2 = ")(";
												var startMark = itemType + "(";
												newItem.Parameter1 = startMark+ openingNo1p.ToString() + middleMark2 + height2.ToString() + middleMark + height.ToString() + endMark;
											}
											addItems.Add(newItem);
											--i;
										}
										break;
								}
							}
						}
						// Queued items are added only after the scan of this entity, so the loop
						// above never meets them; the queue is emptied before the next entity is
						// scanned.
						foreach (var addItem in addItems)
						{
							linkedEntity.AddLinkageItem(addItem.Name, this as DbEntity, addItem.Parameter1, addItem.Parameter2);
						}
						addItems.Clear();
					}
				}
				GC.KeepAlive(this);
			}
		}
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool CanOpeningByFixture(Fixture fixture)
		{
			// A fixture can open the wall only if its normal and vector are parallel to the
			// wall's, and its base offset gives a Valvavan value against YVector that is near
			// zero.
			Point fixtureNormal = fixture.Normal;
			var normal = Normal;
			if (fixtureNormal.IsParallel(normal))
			{
				Point fixtureVector = fixture.Vector;
				var vector = Vector;
				if (fixtureVector.IsParallel(vector))
				{
					var yVector = YVector;
					var vPoint = BasePoint;
					double d = Point.Valvavan(fixture.BasePoint - vPoint, yVector);

					if (Calc.IsNearZero(d))
					{
						var basePoint = BasePoint;
						var vVector = Vector;
						var vVBase = fixture.BasePoint - basePoint;
						// The offset along the wall vector must be under half the summed breadths.
						// A 4000 wall with a 1000 fixture allows up to 2500.
						var depthOfWall = (fixture.BreadthOfMain + BreadthOfWall) * 0.5;
						if (System.Math.Abs(Point.Valvavan(vVBase, vVector)) < depthOfWall)
						{
							var vNormal = Normal;
							// Along the normal, the test measures from the wall's mid-depth point
							// and must stay under half the summed depths.
							var wallDepth = Normal * Depth * 0.5;
							var wallDepth2 = BasePoint + wallDepth;
							var vVBase2 = fixture.BasePoint - wallDepth2;
							var wallDepth2Length = (fixture.Depth + Depth) * 0.5;
							if (System.Math.Abs(Point.Valvavan(vVBase2, vNormal)) < wallDepth2Length)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		protected List<Math.Point2DArray> GetAutoOpeningListByFixture()
		{
			return GetPointsListByFixture(null, false);
		}
		protected List<Math.Point2DArray> GetPaintAreaListByFixture(IDrawingSurface drawingSurface)
		{
			return GetPointsListByFixture(drawingSurface, true);
		}
		/// <summary>
		/// With a null surface every fixture is included; with a surface only the fixtures it draws
		/// are included. Fixtures that yield no points are skipped, so an empty list is returned
		/// when nothing applies.
		/// </summary>
		protected List<Math.Point2DArray> GetPointsListByFixture(IDrawingSurface drawingSurface, bool paintArea)
		{
			List<Math.Point2DArray> pointsList = new List<Math.Point2DArray>();
			var fixtures = GetFixtureEntities();
			if (fixtures == null)
			{
				return pointsList;
			}
			foreach (var entity in fixtures.Values)
			{
				Fixture fixture = entity as Fixture;
				if (drawingSurface == null ||
					fixture.IsDraw(drawingSurface))
				{
					var fixturePoints = GetPointsByFixture(fixture, paintArea);
					if (fixturePoints != null)
					{
						pointsList.Add(fixturePoints);
					}
				}
			}
			GC.KeepAlive(this);
			return pointsList;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool IsExistAutoOpeningListByFixture()
		{
			var linkageItems = GetLinkageItems();
			if (linkageItems == null)
			{
				return false;
			}
			foreach (var item in linkageItems)
			{
				// True as soon as one "AutoEnvelope" item resolves to an entity that is a Fixture;
				// items pointing at other entity types do not count.
				if (item.Name.StartsWith("AutoEnvelope"))
				{
					var id = item.ID;
					var linkedEntity = FindEntity(id);
					if (linkedEntity as Fixture != null)
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}
		protected void UpdateAttachFixtures()
		{
			var fixtures = GetFixtureEntities();
			if (fixtures != null)
			{
				foreach (DbEntity entity in fixtures.Values)
				{
					Fixture fixture = entity as Fixture;
					if (fixture != null)
					{
						// Each fixture is asked to re-attach to its parent wall.
						fixture.AttachToParentWall();
					}
				}
				GC.KeepAlive(this);
			}
		}
		protected Math.Line GetWallLine()
		{
			var centerPoint = CenterPointOfLower;
			Math.Line result = new Math.Line();
			// The line runs along Vector through CenterPointOfLower, half the breadth each way;
			// breadth 3000 gives points at -1500 and +1500.
			result.S = centerPoint - Vector * (BreadthOfWall * 0.5);
			result.E = centerPoint + Vector * (BreadthOfWall * 0.5);
			GC.KeepAlive(this);
			return result;
		}
		protected Math.Arc GetWallLineArc()
		{
			Arc arc = GetArc();
			Arc result = new Arc();
			result.Center = arc.Center;
			result.Radius = arc.Radius;
			result.Vector = arc.Vector;
			result.Normal = arc.Normal;
			// A copy of GetArc with its start angle passed through Angle.Revise360; the sweep is
			// kept as it is.
			result.StartAngle = Angle.Revise360(arc.StartAngle);
			result.SweepAngle = arc.SweepAngle;
			GC.KeepAlive(this);
			return result;
		}
		
		protected PrimitiveList GetBasePrimitivesForClip_TypeNormal(IDrawingSurface drawingSurface, List<ValleLia.Math.Line> envelopeLines, ref bool clipped)
		{
			clipped = false;
			List<PolyfaceSolid> polyfaceSolids;
			PrimitiveList result;
			bool forceBackupPrims = false;

			bool rectangleCheck = true;
			// A plain wall with openings or offsets uses the opening/offset solid base, and its
			// clipped result is never turned back into a trimmed cube.
			if (type == WallType.Normal)
			{
				if (IsExistOpening() ||
					OffsetOfDepth != 0.0 ||
					OffsetOfThickness != 0.0)
				{
					polyfaceSolids = GetPolyfaceSolids(drawingSurface, CreatePolyfaceSolidBase_OpningOrOffset(), true, envelopeLines, ref clipped, ref forceBackupPrims);
					rectangleCheck = false;
				}
				else
				{
					polyfaceSolids = GetPolyfaceSolids(drawingSurface, CreatePolyfaceSolidForClip_TypeNormal(), true, envelopeLines, ref clipped, ref forceBackupPrims);
				}
			}
			else
			{
				polyfaceSolids = GetPolyfaceSolids(drawingSurface, CreatePolyfaceSolidForClip_TypeNormal(), true, envelopeLines, ref clipped, ref forceBackupPrims);
			}
			// If the clip changed nothing and no backup was forced, the unclipped shapes are drawn
			// instead.
			if (!clipped && !forceBackupPrims)
			{
				result = GetBasePrimitivesForNoClip_TypeNormal(drawingSurface, envelopeLines);
			}
			else
			{
				if (rectangleCheck &&
					polyfaceSolids.Count == 1)
				{
					// 矩形作成チェック
					Math.Rectangle r = new Rectangle();
					if (polyfaceSolids[0].GetPolyface().TryGetRectangle(ref r))
					{
						// Turn the rectangle so its width runs along the wall vector, swapping
						// width and height when they were found the other way round.
						if (r.Vector.IsVertical(Vector))
						{
							r.Vector = Vector;
							Calc.Swap(ref r.Width, ref r.Height);
						}
						var width = r.Width;
						// A full-breadth rectangle means the clip only trimmed along the normal.
						// The trims are the distance from the wall base to the rectangle's lower
						// edge and from its upper edge to BasePoint plus Normal times Depth. With
						// Depth 3000 and a 2000-high rectangle centred 1500 up, both trims are
						// 500.
						if (Calc.IsNearValue(BreadthOfWall, width))
						{
							var vNormal = Normal;
							var vPtBase = BasePoint;
							var vVBase1 = r.Center - Normal * r.Height * 0.5;
							var zClipLengthOfLower = Point.Valvavan(vVBase1 - vPtBase, vNormal);

							Point vVNormal2 = Normal;
							Point wallDepth2 = Normal * r.Height * 0.5;
							Point vVBase2 = r.Center + wallDepth2;
							Point wallDepth = Normal * Depth;
							Point ptBase2 = BasePoint + wallDepth;
							var zClipLengthOfUpper = Point.Valvavan(ptBase2 - vVBase2, vVNormal2);
							
							result = GetBasePrimitivesForOnlyZClip_TypeNormalCore(drawingSurface, envelopeLines, zClipLengthOfLower, zClipLengthOfUpper);
						}
						else
						{
							// Any other clip result is drawn as the clipped solids themselves.
							result = new PrimitiveList();
							for (int i = 0; i < polyfaceSolids.Count; ++i)
							{
								result.Add(polyfaceSolids[i]);
							}
						}
					}
					else
					{
						result = new PrimitiveList();
						for (int i=0;i< polyfaceSolids.Count; ++i)
						{
							result.Add(polyfaceSolids[i]);
						}
					}
				}
				else
				{
					result = new PrimitiveList();
					for (int i = 0; i < polyfaceSolids.Count; ++i)
					{
						result.Add(polyfaceSolids[i]);
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}
		protected PrimitiveList GetBasePrimitivesForClip_TypeNormal(IDrawingSurface drawingSurface, List<ValleLia.Math.Line> envelopeLines)
		{
			bool clipped = false;
			return GetBasePrimitivesForClip_TypeNormal(drawingSurface, envelopeLines, ref clipped);
		}
		protected PrimitiveList GetBasePrimitivesForNoClip_TypeNormal(IDrawingSurface drawingSurface, List<ValleLia.Math.Line> envelopeLines)
		{
			PrimitiveList result = new PrimitiveList();

			if (type == WallType.Normal)
			{
				// Plain walls with openings, offsets or a clip-cut target are built by
				// GetPolyfaceSolids and returned at once.
				if (IsExistOpening() ||
					OffsetOfDepth != 0.0 ||
					OffsetOfThickness != 0.0 ||
					IsClipCutTarget(ClipCutType, false, drawingSurface, false))
				{
					foreach (var prim in GetPolyfaceSolids(drawingSurface, false, envelopeLines))
					{
						result.Add(prim);
					}
					GC.KeepAlive(this);
					return result;
				}
			}

			// With no cut angles the wall is a single Cube whose lower face is centred on
			// BasePoint, BreadthOfWall wide and ThicknessOfWall high, extruded by Depth.
			if (CutAngle1 == 0 &&
				CutAngle2 == 0)
			{
				Cube cube = new Cube();
				cube.PenColor = PenColor;
				cube.PenPattern = PenPattern;
				cube.PenWidth = PenWidth;
				cube.HatchStyle = HatchStyle;
				cube.HatchPitch = HatchPitch;
				cube.HatchWidth = HatchWidth;
				cube.Paint = Paint;
				cube.CGColor = CGColor;
				var vPtBase = BasePoint;
				cube.ShapeOfLower.Center = vPtBase;
				cube.ShapeOfLower.Width = BreadthOfWall;
				cube.ShapeOfLower.Height = ThicknessOfWall;
				cube.Depth = Depth;
				var vVector = Vector;
				cube.ShapeOfLower.Vector = vVector;
				var vNormal = Normal;
				cube.ShapeOfLower.Normal = vNormal;
				result.Add(cube);
			}
			else
			{
				// Otherwise a PolyfaceSolid is built from the four lower corner points and bounded
				// by planes at the base and at Depth along the normal.
				Math.PointArray sPoints = new Math.PointArray();
				var vPtRightTop= RightTopPointOfLower;
				sPoints.Add(vPtRightTop);
				var vPtLeftTop= LeftTopPointOfLower;
				sPoints.Add(vPtLeftTop);
				var vPtLeftBottom= LeftBottomPointOfLower;
				sPoints.Add(vPtLeftBottom);
				var vPtRightBottom= RightBottomPointOfLower;
				sPoints.Add(vPtRightBottom);
				Plane planeOfLower;
				{
					Plane plane = new Plane();
					var ptBase= BasePoint;
					plane.Point = ptBase;
					var vNormal= Normal;
					plane.Normal = vNormal;
					planeOfLower = plane;
				}
				Plane planeOfUpper;
				{
					Plane plane = new Plane();
					var wallDepth = Normal * Depth;
					var ptBase = BasePoint +wallDepth;
					plane.Point = ptBase;
					var vNormal = Normal;
					plane.Normal = vNormal;
					planeOfUpper = plane;
				}
				PolyfaceSolid polyfaceSolid = new PolyfaceSolid();
				polyfaceSolid.PenColor = PenColor;
				polyfaceSolid.PenPattern = PenPattern;
				polyfaceSolid.PenWidth = PenWidth;
				polyfaceSolid.HatchStyle = HatchStyle;
				polyfaceSolid.HatchPitch = HatchPitch;
				polyfaceSolid.HatchWidth = HatchWidth;
				polyfaceSolid.Paint = Paint;
				polyfaceSolid.CGColor = CGColor;
				var vPtBase = BasePoint;
				polyfaceSolid.Point = vPtBase;
				var vVector = Vector;
				polyfaceSolid.Vector = vVector;
				var vNormal2 = Normal;
				polyfaceSolid.Normal = vNormal2;
				polyfaceSolid.SetPoints(sPoints);
				polyfaceSolid.PlaneOfLower = planeOfLower;
				polyfaceSolid.PlaneOfUpper = planeOfUpper;
				result.Add(polyfaceSolid);
			}
			GC.KeepAlive(this);
			return result;
		}
		protected PrimitiveList GetBasePrimitivesForOnlyZClip_TypeNormalCore(IDrawingSurface drawingSurface, List<ValleLia.Math.Line> envelopeLines, double clipLengthOfLower, double clipLengthOfUpper)
		{
			// Start from the unclipped shapes and shorten them along the normal.
			PrimitiveList result = GetBasePrimitivesForNoClip_TypeNormal(drawingSurface, envelopeLines);
			foreach (Primitive element in result)
			{
				if (typeof(Cube).IsInstanceOfType(element))
				{
					// Move the cube's base up by the lower trim and reduce its depth by both
					// trims; with Depth 3000 and trims of 500 the cube starts 500 up and is 2000
					// deep.
					Cube cube = (Cube)element;
					var clipNormal = cube.ShapeOfLower.Normal * clipLengthOfLower;
					cube.ShapeOfLower.Center += clipNormal;
					cube.Depth -= clipLengthOfLower;
					cube.Depth -= clipLengthOfUpper;
				}
				if (typeof(PolyfaceSolid).IsInstanceOfType(element))
				{
					PolyfaceSolid polyfaceSolid = (PolyfaceSolid)(element);
					var normal1 = Normal;
					var normal2 = polyfaceSolid.Normal;
					// Only solids whose normal is parallel to the wall's are trimmed, by moving
					// the lower plane up and the upper plane down.
					if (normal2.IsParallel(normal1))
					{
						var clipNormal = Normal * clipLengthOfLower;
						polyfaceSolid.PlaneOfLower.Point += clipNormal;
						var clipNormal2 = Normal * clipLengthOfUpper;
						polyfaceSolid.PlaneOfUpper.Point -= clipNormal2;
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}
	}
}
