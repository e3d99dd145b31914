/*
 * Computes pipe lengths from the vertex list `vertexs` and repairs vertices, end vectors and
 * per-vertex radius limits around editing. GetCenterLength and GetRealLength snapshot the vertices
 * and simplify the working list in place by dropping duplicate, collinear and backward vertices.
 * They then sum lengths and restore the snapshot, so the stored vertices keep their sequence;
 * GetRealLength also writes the computed bend radii back into the snapshot first.
 * ReviceChainedItemVector flips end vectors that point back along the route and trims vertices,
 * and its overload fills in a missing Vector or Normal. RestoreMaxRadius carries MaxRadius
 * settings from an earlier vertex list, two methods prune vertices, and ReplaceLinkageItemPoint
 * re-expresses linked entities' positions on the current route.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
namespace ValleLia.Entities.Facility
{
	public partial class FlexiblePipe : FacilityEntity, IModifyPoint, IRoute
	{
		#region メソッド

		/// <summary>
		/// 配管芯線長さ
		/// </summary>
		private Double GetCenterLength()
		{
			// Works on a simplified working list; vertexs is rebuilt from the snapshot before
			// returning, so the lasting side effects are the reset straight lengths and line
			// buffers.
			Double length;
			Int32 i;
			Int32 i3;
			Int32 i4;
			ContainerNode container;
			List<FlexibleVertex> flexibleVertexs;
			Point point;
			Point point2;
			Point value;
			Point startPoint;
			Point endPoint;
			// Each vertex is re-created with new FlexibleVertex(item), so the removals below
			// change vertexs while flexibleVertexs keeps the original sequence.
			flexibleVertexs = new List<FlexibleVertex>();
			foreach (FlexibleVertex item in vertexs)
			{
				flexibleVertexs.Add(new FlexibleVertex(item));
			}
			straightLengthS = 0.0;
			straightLengthE = 0.0;
			linesBuff = null;
			linesHiddenBuff = null;
			RemoveSamePoints();
			RemoveUnnecessaryVertex();
			// Collapses a straight run at either end. With (0,0),(5,0),(10,0),(10,5), the first
			// two segments are parallel, so vertex 1 is removed, leaving (0,0),(10,0),(10,5).
			if (VertexCount > 2)
			{
				point = GetVertexPoint(VertexCount - 3);
				point2 = GetVertexPoint(VertexCount - 2) - point;
				point = GetVertexPoint(VertexCount - 2);
				value = GetVertexPoint(VertexCount - 1) - point;
				if (value.IsParallel(point2))
				{
					vertexs.RemoveAt(VertexCount - 2);
				}
				// Checked again because the first removal may have left only two vertices.
				if (VertexCount > 2)
				{
					point = GetVertexPoint(2);
					value = GetVertexPoint(1) - point;
					point = GetVertexPoint(1);
					point2 = GetVertexPoint(0) - point;
					if (point2.IsParallel(value))
					{
						vertexs.RemoveAt(1);
					}
				}
			}
			// The connection points are read here because the backward checks below measure
			// against them.
			startPoint = GetChainedItem(1).Point;
			endPoint = GetChainedItem(2).Point;
			// Removes a vertex lying on its predecessor; i-- re-tests the same index against the
			// vertex that slid into place, and the bound is re-read after each removal.
			for (i = 0; i < VertexCount - 1; i++)
			{
				point2 = GetVertexPoint(i + 1);
				point = GetVertexPoint(i);
				if (point.IsNear(point2))
				{
					vertexs.RemoveAt(i + 1);
					i--;
				}
			}
			// Vertex 1 is dropped when the start point's offset from it has a negative component
			// along the direction back to vertex 0. Example: vertex 0 (0,0), vertex 1 (10,0),
			// start (12,0) gives (2,0) against (-10,0), which is negative, so the route would
			// double back.
			point = GetVertexPoint(1);
			point2 = GetVertexPoint(0) - point;
			point = GetVertexPoint(1);
			value = startPoint - point;
			if (value.ComponentsOfVector(point2) < 0.0)
			{
				vertexs.RemoveAt(1);
			}
			// The same test at the end, against the second-to-last vertex.
			point = GetVertexPoint(VertexCount - 2);
			point2 = GetVertexPoint(VertexCount - 1) - point;
			point = GetVertexPoint(VertexCount - 2);
			value = endPoint - point;
			if (value.ComponentsOfVector(point2) < 0.0)
			{
				vertexs.RemoveAt(VertexCount - 2);
			}
			length = 0.0;

			// The do-while is guarded, so a list with zero or one vertex contributes 0.
			i3 = 0;
			if (0 < vertexs.Count - 1)
			{
				do
				{
					point = GetVertexPoint(i3);
					i4 = i3 + 1;
					value = GetVertexPoint(i4);
					length = value.Distance(point) + length;
					i3 = i4;
				} while (i3 < vertexs.Count - 1);
			}

			// Builds a line from each connection point along its vector; the end of each line is
			// replaced below.
			point = GetChainedItem(1).Point;
			value = GetChainedItem(1).Vector;
			point2 = point + value;
			Line line = new Line(point, point2);
			point = GetChainedItem(2).Point;
			value = GetChainedItem(2).Vector;
			point2 = point + value;
			Line line2 = new Line(point, point2);

			// End stubs are added only when a container node exists. Each line's end becomes the
			// projection of the route center-line point onto that line, and the stub length is
			// added. Without a container, the result is the polyline length alone.
			container = GetContainerNode();
			if (container != null)
			{
				point = GetRouteCenterLinePoint(line.S, container, GetPortNode(1, container));
				value = line.Project(point);
				line.E = value;
				point2 = GetRouteCenterLinePoint(line2.S, container, GetPortNode(2, container));
				value = line2.Project(point2);
				line2.E = value;
				length = line.Length() + length;
				length = line2.Length() + length;
			}
			// Restores the snapshot so the simplification does not persist.
			vertexs.Clear();
			foreach (FlexibleVertex item2 in flexibleVertexs)
			{
				vertexs.Add(new FlexibleVertex(item2));
			}
			// GC.KeepAlive(this) keeps this instance reachable until this point.
			GC.KeepAlive(this);
			return length;
		}

		private Double GetRealLength()
		{
			Double length;
			Int32 i;
			Int32 i2;
			Int32 i3;
			List<FlexibleVertex> flexibleVertexs;
			Point vector;
			Point point;
			Point point2;
			Point point3;
			Point point4;
			List<FlexibleVertex> list;
			List<FlexibleVertex> list2;
			straightLengthS = 0.0;
			straightLengthE = 0.0;
			linesBuff = null;
			linesHiddenBuff = null;

			// Stamps each vertex with its current index in No and zeroes its radii before the
			// snapshot is taken. The copies therefore carry No, and radii computed on the
			// simplified list can be written back to the right original vertex.
			for (i = 0; i < vertexs.Count; i++)
			{
				vertexs[i].No = i;
				vertexs[i].Radius = 0.0;
				vertexs[i].SingleRadius = 0.0;
			}
			flexibleVertexs = new List<FlexibleVertex>();
			foreach (FlexibleVertex item in vertexs)
			{
				flexibleVertexs.Add(new FlexibleVertex(item));
			}
			RemoveSamePoints();
			RemoveUnnecessaryVertex();
			// The same end-collinear pruning as in the center-length calculation.
			if (VertexCount > 2)
			{
				Point value3;
				point2 = GetVertexPoint(VertexCount - 3);
				point3 = GetVertexPoint(VertexCount - 2) - point2;
				point2 = GetVertexPoint(VertexCount - 2);
				value3 = GetVertexPoint(VertexCount - 1) - point2;
				if (value3.IsParallel(point3))
				{
					vertexs.RemoveAt(VertexCount - 2);
				}
				if (VertexCount > 2)
				{
					point2 = GetVertexPoint(2);
					value3 = GetVertexPoint(1) - point2;
					point2 = GetVertexPoint(1);
					point3 = GetVertexPoint(0) - point2;
					if (point3.IsParallel(value3))
					{
						vertexs.RemoveAt(1);
					}
				}
			}
			// Uses StartPoint and EndPoint as the outer ends of the first and last legs, where
			// GetCenterLength uses the connection points.
			Point point5 = StartPoint;
			Point endPoint = EndPoint;
			for (i3 = 0; i3 < VertexCount - 1; i3++)
			{
				point3 = GetVertexPoint(i3 + 1);
				Point point6 = GetVertexPoint(i3);
				if (point6.IsNear(point3))
				{
					vertexs.RemoveAt(i3 + 1);
					i3--;
				}
			}
			// The backward checks at both ends, as in GetCenterLength.
			point3 = GetVertexPoint(1);
			point2 = GetVertexPoint(0) - point3;
			point3 = GetVertexPoint(1);
			point4 = point5 - point3;
			if (point4.ComponentsOfVector(point2) < 0.0)
			{
				vertexs.RemoveAt(1);
			}
			point3 = GetVertexPoint(VertexCount - 2);
			point2 = GetVertexPoint(VertexCount - 1) - point3;
			point3 = GetVertexPoint(VertexCount - 2);
			point4 = endPoint - point3;
			if (point4.ComponentsOfVector(point2) < 0.0)
			{
				vertexs.RemoveAt(VertexCount - 2);
			}
			length = 0.0;
			// When only two vertices remain, inserts a vertex one unit from vertex 0 toward vertex
			// 1 so the bend loop, which starts at index 2, has a corner to visit. Example:
			// (0,0),(10,0) becomes (0,0),(1,0),(10,0).
			if (VertexCount == 2)
			{
				FlexibleVertex flexibleVertex = new FlexibleVertex(GetVertexPoint(0));
				point3 = GetVertexPoint(0);
				Point vector2 = GetVertexPoint(1) - point3;
				Point unitVector2 = vector2.UnitVector() * 1.0;
				Point point7 = GetVertexPoint(0) + unitVector2;
				flexibleVertex.Point = point7;
				vertexs.Insert(1, flexibleVertex);
			}
			// Each pass handles the corner at index = i2 - 1. vector points back toward the
			// previous vertex, or StartPoint for the first corner. point points toward the next
			// vertex, or EndPoint for the last corner.
			for (i2 = 2; i2 < VertexCount; i2++)
			{
				Int32 index = i2 - 1;
				if (i2 == 2)
				{
					point2 = GetVertexPoint(1);
					vector = point5 - point2;
				}
				else
				{
					point2 = GetVertexPoint(i2 - 1);
					vector = GetVertexPoint(i2 - 2) - point2;
				}
				if (i2 == VertexCount - 1)
				{
					point2 = GetVertexPoint(index);
					point = endPoint - point2;
				}
				else
				{
					point2 = GetVertexPoint(index);
					point = GetVertexPoint(i2) - point2;
				}
				// A zero-length leg skips the corner, so nothing is added for that corner.
				if (vector.IsNear() || point.IsNear())
				{
					continue;
				}
				Double availableS;
				Double availableE;
				Double segmentS;
				Double segmentE;
				Double straightS;
				Double straightE;
				// An end leg belongs to one corner only, less straightLengthS clamped at 0. An
				// inner leg is shared with the neighbouring corner, so only half of it is
				// available.
				if (i2 == 2)
				{
					availableS = vector.Length() - straightLengthS;
					if (availableS < 0.0)
					{
						availableS = 0.0;
					}
				}
				else
				{
					availableS = vector.Length() * 0.5;
				}
				if (i2 == VertexCount - 1)
				{
					availableE = point.Length() - straightLengthE;
					if (availableE < 0.0)
					{
						availableE = 0.0;
					}
				}
				else
				{
					availableE = point.Length() * 0.5;
				}
				// cut is the distance from the corner to the start of the arc, the smaller of the
				// two sides, scaled by a positive RadiusRate. Example: inner legs of 10 and 6 give
				// 5 and 3, so cut is 3, and RadiusRate 0.5 makes it 1.5.
				Double cut = System.Math.Min(availableS, availableE);
				if (vertexs[index].RadiusRate > 0.0)
				{
					cut = vertexs[index].RadiusRate * cut;
				}
				// segmentS and segmentE are the leg portions assigned to this corner; straightS
				// and straightE are what stays straight once the arc takes cut from each.
				if (i2 == 2)
				{
					segmentS = vector.Length();
				}
				else
				{
					segmentS = vector.Length() * 0.5;
				}
				straightS = segmentS - cut;
				if (i2 == VertexCount - 1)
				{
					segmentE = point.Length();
				}
				else
				{
					segmentE = point.Length() * 0.5;
				}
				straightE = segmentE - cut;
				Double angle = Point.Angle(vector, point);
				// Parallel legs get no arc: straight + cut equals each segment, so both portions
				// are added whole.
				if (vector.IsParallel(point))
				{
					length = straightE + cut + (straightS + cut) + length;
				}
				else
				{
					// The bend is 180 minus the angle between the legs, and radius = cut /
					// tan(bend / 2). Example: a 90° corner with cut 3 gives bend 90 and tan 45° =
					// 1, so the radius is 3.
					Double bendAngle = 180.0 - angle;
					Double halfAngle = bendAngle * 0.5;
					Double radius = cut / System.Math.Tan(Angle.ToRadian(halfAngle));
					Double maxRadius;
					// Refrigerant pipes are limited by MaxRadiusSingle and others by MaxRadius. A
					// positive limit below the computed radius clamps the radius and recomputes
					// cut, which lengthens the straight portions.
					if (IsRefrigerantPipe())
					{
						maxRadius = vertexs[index].MaxRadiusSingle;
					}
					else
					{
						maxRadius = vertexs[index].MaxRadius;
					}
					Double singleRadius = radius;
					if (maxRadius > 0.0 && radius > maxRadius)
					{
						radius = maxRadius;
						cut = System.Math.Tan(Angle.ToRadian(halfAngle)) * maxRadius;
						straightS = segmentS - cut;
						straightE = segmentE - cut;
					}
					// A negative straight remainder is not added.
					if (straightS > 0.0)
					{
						length = straightS + length;
					}
					vertexs[index].Radius = radius;
					// SingleRadius starts from the unclamped radius and is clamped only by
					// MaxRadiusSingle, whatever the pipe type.
					if (vertexs[index].MaxRadiusSingle > 0.0 && singleRadius > vertexs[index].MaxRadiusSingle)
					{
						singleRadius = vertexs[index].MaxRadiusSingle;
					}
					vertexs[index].SingleRadius = singleRadius;
					// The arc length is bend / 360 × 2πr; a 90° bend with r = 3 adds about 4.712.
					length = bendAngle / 360.0 * (radius * 2.0 * System.Math.PI) + length;
					if (straightE > 0.0)
					{
						length = straightE + length;
					}
				}
			}
			// Copies each working vertex's radii into the snapshot entry addressed by its No, then
			// restores the snapshot, so only the radii change.
			for (i3 = 0; i3 < vertexs.Count; i3++)
			{
				list = vertexs;
				Int32 radiusNo = vertexs[i3].No;
				flexibleVertexs[radiusNo].Radius = list[i3].Radius;
				list2 = vertexs;
				Int32 singleRadiusNo = vertexs[i3].No;
				flexibleVertexs[singleRadiusNo].SingleRadius = list2[i3].SingleRadius;
			}
			vertexs.Clear();
			foreach (FlexibleVertex item2 in flexibleVertexs)
			{
				vertexs.Add(new FlexibleVertex(item2));
			}
			GC.KeepAlive(this);
			return length;
		}
		private void ReviceChainedItemVector()
		{
			Boolean isOpposite;
			Int32 index;
			Int32 i;
			Int32 i2;
			Boolean isBackword;
			Point point;
			// For each end whose connection has ConnectEnd set, walks inward while the route stays
			// parallel to the connection vector. At the first opposite-direction vertex it flips
			// the vector, records how far in that vertex was, and stops; it also stops at the
			// first non-parallel vertex.
			isOpposite = false;
			RemoveSamePoints();
			i = 0;
			i2 = 0;
			if (VertexCount >= 2)
			{
				if (GetChainedItem(1) != null && GetChainedItem(1).ConnectEnd)
				{
					for (index = 1; index < VertexCount - 1; index++)
					{
						point = GetVertexPoint(index);
						point = GetVertexPoint(0) - point;
						isBackword = GetChainedItem(1).Vector.IsParallel(point, ref isOpposite);
						if (!isBackword)
						{
							break;
						}
						if (isOpposite)
						{
							GetChainedItem(1).Vector *= -1.0;
							i = index;
							break;
						}
					}
				}
				if (GetChainedItem(2) != null && GetChainedItem(2).ConnectEnd)
				{
					for (index = VertexCount - 2; index > 0; index--)
					{
						point = GetVertexPoint(index);
						point = GetVertexPoint(VertexCount - 1) - point;
						isBackword = GetChainedItem(2).Vector.IsParallel(point, ref isOpposite);
						if (!isBackword)
						{
							break;
						}
						if (isOpposite)
						{
							GetChainedItem(2).Vector *= -1.0;
							// Counted from the end, so the second-to-last vertex gives 1.
							i2 = VertexCount - index - 1;
							break;
						}
					}
				}
				// Removes vertices just inside the start until the recorded depth falls to 1,
				// never going below three vertices. Example: depth 3 with six vertices removes
				// index 1 twice, leaving four.
				if (i > 1)
				{
					while (VertexCount > 3)
					{
						vertexs.RemoveAt(1);
						i--;
						if (i <= 1)
						{
							break;
						}
					}
				}
				// The same trimming at the end, removing the second-to-last vertex each time.
				if (i2 > 1)
				{
					while (VertexCount > 3)
					{
						vertexs.RemoveAt(VertexCount - 2);
						i2--;
						if (i2 <= 1)
						{
							break;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		private void ReviceChainedItemVector(ref ChainedItem item)
		{
			Boolean vectorMissing;
			Boolean normalMissing;
			vectorMissing = false;
			normalMissing = false;
			// A vector counts as missing when any component is NaN or it IsNear zero. When both
			// are missing they become the X and Z axes; when only one is missing, it is derived
			// from the other with Vertical().
			if (double.IsNaN(item.Vector.X) || double.IsNaN(item.Vector.Y) || double.IsNaN(item.Vector.Z) || item.Vector.IsNear())
			{
				vectorMissing = true;
			}
			if (!double.IsNaN(item.Normal.X) && !double.IsNaN(item.Normal.Y) && !double.IsNaN(item.Normal.Z) && !item.Normal.IsNear())
			{
				normalMissing = false;
			}
			else
			{
				normalMissing = true;
			}
			Point point;
			Point point2;
			Point point3;
			if (vectorMissing)
			{
				if (normalMissing)
				{
					point = Point.XVector;
					item.Vector = point;
					point2 = Point.ZVector;
					item.Normal = point2;
				}
				else
				{
					point3 = item.Normal.Vertical();
					item.Vector = point3;
				}
			}
			else if (normalMissing)
			{
				point3 = item.Vector.Vertical();
				item.Normal = point3;
			}
			GC.KeepAlive(this);
		}

		private void RestoreMaxRadius(List<FlexibleVertex> items)
		{
			List<FlexibleVertex> vertexsBak = items;
			Int32 index;
			Int32 i;
			Int32 index2;
			List<FlexibleVertex> list;
			Point point2;
			Point point;
			List<Int32> matchedIndices;
			// Does nothing unless both the earlier and current lists are non-empty; Backup() runs
			// before any limits change.
			if (vertexsBak != null)
			{
				if (vertexsBak.Count != 0)
				{
					list = vertexs;
					if (list != null && list.Count != 0)
					{
						Backup();
						// The counts differ. A common limit survives only if every earlier
						// vertex's value is near vertex 0's value. Example: 50,50,50 keeps 50,
						// while 50,50,40 gives 0, meaning no common value.
						if (VertexCount != vertexsBak.Count)
						{
							Double commonMaxRadius;
							Double commonMaxRadiusSingle;
							Int32 bakIndex;
							Int32 vertexIndex;
							Dictionary<Int32, Int32> dictionary;
							commonMaxRadius = vertexsBak[0].MaxRadius;
							commonMaxRadiusSingle = vertexsBak[0].MaxRadiusSingle;
							bakIndex = 1;
							if (1 < vertexsBak.Count)
							{
								do
								{
									if (commonMaxRadius != 0.0 && Calc.IsNearValue(commonMaxRadius, vertexsBak[bakIndex].MaxRadius) == false)
									{
										commonMaxRadius = 0.0;
									}
									if (commonMaxRadiusSingle != 0.0 && Calc.IsNearValue(commonMaxRadiusSingle, vertexsBak[bakIndex].MaxRadiusSingle) == false)
									{
										commonMaxRadiusSingle = 0.0;
									}
									bakIndex++;
								} while (bakIndex < vertexsBak.Count);
							}
							matchedIndices = new List<Int32>();
							// An earlier vertex with a nonzero limit copies both limits to every
							// current vertex at a near position, and those indices are recorded.
							// If several earlier vertices match one current vertex, the last one
							// wins.
							foreach (FlexibleVertex current in vertexsBak)
							{
								if (current.MaxRadius != 0.0 || current.MaxRadiusSingle != 0.0)
								{
									vertexIndex = 0;
									foreach (FlexibleVertex current2 in vertexs)
									{
										Point point3 = current2.Point;
										point = current.Point;
										if (point.IsNear(point3))
										{
											current2.MaxRadius = current.MaxRadius;
											current2.MaxRadiusSingle = current.MaxRadiusSingle;
											matchedIndices.Add(vertexIndex);
										}
										vertexIndex++;
									}
								}
							}
							// For a current segment starting at an unmatched vertex, each parallel
							// earlier segment is checked. If an endpoint offset between the two
							// segments is perpendicular to the segment, that endpoint inherits the
							// earlier vertex's limits, so sideways-shifted runs keep their
							// settings. Later matches overwrite earlier ones.
							dictionary = new Dictionary<Int32, Int32>();
							for (index = 0; index < VertexCount - 1; index++)
							{
								if (!matchedIndices.Contains(index))
								{
									point2 = vertexs[index].Point;
									point = vertexs[index + 1].Point - point2;
									for (i = 0; i < vertexsBak.Count - 1; i++)
									{
										point2 = vertexsBak[i].Point;
										point2 = vertexsBak[i + 1].Point - point2;
										if (point.IsParallel(point2))
										{
											point2 = vertexsBak[i + 1].Point;
											point2 = vertexs[index + 1].Point - point2;
											if (point2.IsVertical(point))
											{
												dictionary[index] = i;
											}
											point2 = vertexsBak[i].Point;
											point2 = vertexs[index].Point - point2;
											if (point2.IsVertical(point))
											{
												dictionary[index + 1] = i + 1;
											}
										}
									}
								}
							}
							if (dictionary.Count > 0)
							{
								foreach (Int32 current3 in dictionary.Keys)
								{
									vertexs[current3].MaxRadius = vertexsBak[dictionary[current3]].MaxRadius;
									vertexs[current3].MaxRadiusSingle = vertexsBak[dictionary[current3]].MaxRadiusSingle;
								}
							}
							// A common limit overrides everything assigned above, on every vertex.
							if (commonMaxRadius != 0.0)
							{
								foreach (FlexibleVertex current4 in vertexs)
								{
									current4.MaxRadius = commonMaxRadius;
								}
							}
							if (commonMaxRadiusSingle != 0.0)
							{
								foreach (FlexibleVertex current5 in vertexs)
								{
									current5.MaxRadiusSingle = commonMaxRadiusSingle;
								}
							}
							GC.KeepAlive(this);
						}
						else
						{
							// The counts are equal, so limits are copied by index.
							index = 0;
							Int32 nextIndex;
							if (0 < vertexsBak.Count)
							{
								do
								{
									index2 = index;
									nextIndex = index2 + 1;
									vertexs[index].MaxRadius = vertexsBak[index2].MaxRadius;
									vertexs[index].MaxRadiusSingle = vertexsBak[index2].MaxRadiusSingle;
									index2 = nextIndex;
									index = index2;
								} while (index2 < vertexsBak.Count);
							}
							GC.KeepAlive(this);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		[return:MarshalAs(UnmanagedType.U1)]
		private Boolean RemoveVertexByStraight()
		{
			Int32 i;
			Int32 i2;
			Boolean anyRemoved;
			// Needs at least five vertices. Vertices 0 and 1 and the last two are never removed.
			if (VertexCount < 5)
			{
				return false;
			}
			Point point;
			Point point2;
			Point point3;
			Point filletPoint;
			point = vertexs[1].Point;
			point2 = vertexs[2].Point;
			filletPoint = point2 - point;
			// A zero-length first segment leaves the list unchanged.
			if (filletPoint.IsNear())
			{
				GC.KeepAlive(this);
				return false;
			}
			anyRemoved = false;
			for (i = 3; i < VertexCount - 1; i++)
			{
				point3 = vertexs[i].Point;
				i2 = i - 1;
				point = vertexs[i2].Point;
				point2 = point - point3;
				// Tracks the last kept direction; vertex i-1 is removed when the step from vertex
				// i to it is zero or parallel to that direction.
				if (!point2.IsNear() && !point2.IsParallel(filletPoint))
				{
					filletPoint = point2;
				}
				else
				{
					vertexs.RemoveAt(i2);
					// i-- keeps i on the same vertex, which is then compared with its new
					// predecessor.
					i--;
					i2--;
					anyRemoved = true;
				}
			}
			GC.KeepAlive(this);
			return anyRemoved;
		}
		[return:MarshalAs(UnmanagedType.U1)]
		private Boolean RemoveVertexByRadius()
		{
			Int32 i;
			Int32 i2;
			Boolean anyRemoved;
			anyRemoved = false;
			// Visits inner corners from index 2 to VertexCount-3 that have a positive MaxRadius
			// and non-degenerate, non-parallel legs. The fillet length is MaxRadius × tan((180 -
			// angle) / 2); for a 90° corner with MaxRadius 4, it is 4.
			for (i = 2; i < VertexCount - 2; i++)
			{
				if (vertexs[i].MaxRadius > 0.0)
				{
					Point point;
					Point prevVector;
					Point nextVector;
					Point center;
					Point segment;
					Point toCenter;
					point = vertexs[i].Point;
					prevVector = vertexs[i - 1].Point - point;
					point = vertexs[i].Point;
					nextVector = vertexs[i + 1].Point - point;
					if (!prevVector.IsNear() && !nextVector.IsNear() && !prevVector.IsParallel(nextVector))
					{
						Double angle = Point.Angle(prevVector, nextVector);
						Double filletLength = vertexs[i].MaxRadius * System.Math.Tan(Angle.ToRadian((180.0 - angle) * 0.5));
						i2 = i - 1;
						// Walks backward and removes vertices closer to the corner than the fillet
						// length that sit on a straight line into it. i-- keeps i on the same
						// corner, and vertex 1 is never removed.
						while (i2 > 1)
						{
							point = vertexs[i2].Point;
							center = vertexs[i].Point;
							if (!(center.Distance(point) < filletLength))
							{
								break;
							}
							point = vertexs[i2 - 1].Point;
							segment = vertexs[i2].Point - point;
							point = vertexs[i2].Point;
							toCenter = vertexs[i].Point - point;
							if (!toCenter.IsParallel(segment))
							{
								break;
							}
							vertexs.RemoveAt(i2);
							i--;
							anyRemoved = true;
							i2--;
						}
						i2 = i + 1;
						// Walks forward the same way; after each removal the next vertex slides
						// into i2, which is why i2 is not advanced.
						while (i2 < VertexCount - 2)
						{
							point = vertexs[i2].Point;
							center = vertexs[i].Point;
							if (!(center.Distance(point) < filletLength))
							{
								break;
							}
							point = vertexs[i2 + 1].Point;
							segment = vertexs[i2].Point - point;
							point = vertexs[i2].Point;
							toCenter = vertexs[i].Point - point;
							if (!toCenter.IsParallel(segment))
							{
								break;
							}
							vertexs.RemoveAt(i2);
							anyRemoved = true;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return anyRemoved;
		}
		private void ReplaceLinkageItemPoint(List<FlexibleVertex> begin)
		{
			List<FlexibleVertex> vertexsBak = begin;
			Int32 i;
			String str;
			Double interpolater;
			Int32 item = 0;
			LinkageItem linkageItem;
			DbEntity dbEntity;
			String current;
			String str3;
			String str2;
			Point point;
			Double parameter = 0.0;
			List<FlexibleVertex> list;
			List<UInt32> linkedIds;
			// For every linked entity that is found, each linkage item whose ID equals this pipe's
			// ID is processed. Its Parameter1 is resolved to a point on the earlier vertex list,
			// then located on the current route as a segment index and parameter. Items where
			// either step fails are left unchanged.
			if (vertexsBak != null)
			{
				if (vertexsBak.Count != 0)
				{
					list = vertexs;
					if (list != null && list.Count != 0)
					{
						linkedIds = GetLinkedList();
						if (linkedIds != null && linkedIds.Count != 0)
						{
							foreach (UInt32 current2 in linkedIds)
							{
								dbEntity = FindEntity(current2);
								if (dbEntity != null)
								{
									for (i = 0; i < dbEntity.CountLinkageItem(); i++)
									{
										linkageItem = dbEntity.GetLinkageItem(i);
										if (linkageItem != null && linkageItem.ID == ID)
										{
											point = default(Point);
											if (GetOnLinePoint(vertexsBak, linkageItem.Parameter1, ref point) && GetOnLineInterpolater(point, ref item, ref parameter))
											{
												interpolater = parameter;
												str2 = "]";
												str3 = ")[";
												current = "(";
												// Builds the text from the segment index and
												// parameter; index 2 with parameter 0.5 gives
												// "OnLine(2)[0.5]". It is stored on the item and
												// passed to AddLinkageItem with the item's name and
												// Parameter2.
												str = "OnLine" + current + item.ToString() + str3 + interpolater.ToString() + str2;
												linkageItem.Parameter1 = str;
												dbEntity.AddLinkageItem(linkageItem.Name, this, str, linkageItem.Parameter2);
											}
										}
									}
								}
							}
						}
						GC.KeepAlive(this);
					}
				}
			}
			GC.KeepAlive(this);
		}

		#endregion
	}
}
