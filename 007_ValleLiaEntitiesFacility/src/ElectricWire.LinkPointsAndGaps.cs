/*
 * Splits this wire's hidden-line marks and linkage items with a newly divided wire, and computes
 * the wire's link points: the polyline with its first and last vertices moved onto the linked
 * facility entities. Divide_ReplaceHiddenLineMarks finds the divide point with PointsLerp and
 * copies hidden-line diff items lying past it to the new wire. It then rewrites the linkage items
 * that other entities hold for this wire, renumbering pass points, lines and beziers past the
 * divide onto the new wire. GetLinkPoints resolves each end's linked entity and asks GetLinkPoint
 * for the port location. It projects that location into the wire's plane and reshapes the
 * neighbouring segments through XY crossings. The gap getters and setters read and write
 * per-viewport start and end gaps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
	using Point = ValleLia.Math.Point;
	using Primitive = ValleLia.Primitives.Primitive;
	using Primitives = ValleLia.Primitives.Primitives;

	public partial class ElectricWire : CommonEntity, IBaseFloorName, IDeleteRange, IRouteInfomation, IScale, IMove, IRotate, IModifyPoint, IReverse
	{
		/// <summary>
		/// interpolater locates the divide along this wire. newWire must already hold the part past
		/// the divide, because its Points count, search points and beziers are read to bound and
		/// place the moved items. defLineNo is only compared with the divide's bezier index to
		/// decide an extra renumbering shift.
		/// </summary>
		private void Divide_ReplaceHiddenLineMarks(double interpolater, int defLineNo, ElectricWire newWire)
		{
			IDrawingSurface ownerDrawingSurface = OwnerDrawingSurface;
			Point lerpPoint = default(Point);
			int divideLineNo = 0;
			Point dividePoint = PointsLerp(ownerDrawingSurface, interpolater, false, ref lerpPoint, ref divideLineNo);
			// Maps the divided segment number to a bezier index, rounded down: for divideLineNo
			// 50, (50 - 2) / 24 = 2, and for divideLineNo 10, 8 / 24 rounds down to 0.
			int divideBezierNo = (int)Calc.RoundDown(((double)divideLineNo - 2.0) / 24.0, 0);
			List<HiddenLineMarkViewItem>.Enumerator markEnumerator = GetHiddenLineMarkViewItemsOfPrivateViewport().GetEnumerator();
			if (markEnumerator.MoveNext())
			{
				do
				{
					HiddenLineMarkViewItem mark = markEnumerator.Current;
					// Marks on a later segment go to the new wire with their segment number
					// rebased. With the divide on segment 4, a mark on segment 7 goes to segment
					// 3.
					if (mark.LineNo > divideLineNo)
					{
						IDrawingSurface viewport = FindViewport(mark.ViewportID);
						if (viewport != null)
						{
							AutoHiddenLineDiffItem diffItem = GetAutoHiddenLineDiffItem(mark.ID);
							if (diffItem != null)
							{
								Point point = mark.Point;
								bool exchange = diffItem.Exchange;
								int lineNo = mark.LineNo - divideLineNo;
								newWire.AddAutoHiddenLineDiffItem(viewport, lineNo, mark.OtherEntityID, mark.OtherLineNo, point, exchange);
							}
						}
					}
					else
					{
						// On the divided segment itself, only marks past the divide point's
						// projection go to the new wire, as segment 0. Marks on earlier segments
						// stay untouched.
						if (mark.LineNo != divideLineNo)
						{
							continue;
						}
						Line line = GetLine(ownerDrawingSurface, mark.LineNo);
						double projectInterpolater = line.GetProjectInterpolater(dividePoint);
						// A mark at or before the divide point's projection stays with this wire.
						if (!(mark.PositionOfLine > projectInterpolater))
						{
							continue;
						}
						IDrawingSurface viewport = FindViewport(mark.ViewportID);
						if (viewport != null)
						{
							AutoHiddenLineDiffItem diffItem = GetAutoHiddenLineDiffItem(mark.ID);
							if (diffItem != null)
							{
								Point point = mark.Point;
								bool exchange = diffItem.Exchange;
								newWire.AddAutoHiddenLineDiffItem(viewport, 0, mark.OtherEntityID, mark.OtherLineNo, point, exchange);
							}
						}
					}
				}
				while (markEnumerator.MoveNext());
			}
			// Marks are refreshed after the copies are made. Each entity linked to this wire then
			// has its linkage items rewritten against the divide.
			UpdateHiddenLineMarks();
			List<uint> linkedIds = new List<uint>();
			StringCollection linkedParameters = new StringCollection();
			GetLinkedItemParameters(linkedIds, linkedParameters);
			int linkedIndex = 0;
			long lineNoOfDefinition = defLineNo;
			long bezierNoOfDivision = divideBezierNo;
			// With no linked entities there is nothing to rewrite.
			if (0 >= linkedIds.Count)
			{
				return;
			}
			do
			{
				// Replacement items for this entity are collected here and added only once the
				// scan over its items has finished.
				List<LinkageItem> newItems = new List<LinkageItem>();
				DbEntity linkedEntity = FindEntity(linkedIds[linkedIndex]);
				int itemIndex = 0;
				if (0 < linkedEntity.CountLinkageItem())
				{
					do
					{
						LinkageItem linkageItem = linkedEntity.GetLinkageItem(itemIndex);
						// Only items that point at this wire by ID and have a non-empty Parameter1
						// are handled. Items named like either of this wire's linkage names are
						// skipped.
						if (linkageItem.Name != GetLinkageName(true) && linkageItem.Name != GetLinkageName(false) && linkageItem.ID == ID && !String.IsNullOrEmpty(linkageItem.Parameter1))
						{
							// An end-point link moves to the new wire and changes nothing but its
							// ID.
							if (linkageItem.Parameter1.StartsWith("EndLinkedPoint"))
							{
								LinkageItem newItem = new LinkageItem(linkageItem);
								newItem.ID = newWire.ID;
								newItems.Add(newItem);
								linkedEntity.DeleteLinkageItem(linkageItem.Name);
								// The deletion removes the item at itemIndex, so the index steps
								// back and the itemIndex++ below revisits the item that slid into
								// that slot.
								itemIndex--;
							}
							else if (linkageItem.Parameter1.StartsWith("PassLinkedPoint"))
							{
								// The point number comes from the parenthesis part of Parameter1.
								// Only points past the divide segment move.
								int pointNo = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);
								if (pointNo > divideLineNo)
								{
									LinkageItem newItem = new LinkageItem(linkageItem);
									newItem.ID = newWire.ID;
									// The point number is rebased onto the new wire: point 6 with
									// the divide on segment 4 becomes point 2.
									newItem.Parameter1 = PrmName.get_PassLinkedPoints(pointNo - divideLineNo);
									// The rebased copy is kept only if that point exists on the
									// new wire. In every case the old item is removed.
									if (pointNo - divideLineNo < newWire.Points.Count)
									{
										newItems.Add(newItem);
									}
									linkedEntity.DeleteLinkageItem(linkageItem.Name);
									itemIndex--;
								}
							}
							else if (linkageItem.Parameter1.StartsWith("PassLinkedCenterPoint"))
							{
								int pointNo = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);
								if (pointNo > divideLineNo)
								{
									LinkageItem newItem = new LinkageItem(linkageItem);
									newItem.ID = newWire.ID;
									newItem.Parameter1 = PrmName.get_PassLinkedCenterPoints(pointNo - divideLineNo);
									// Center points number one fewer than points, so the bound is
									// Points.Count - 1. With 5 points, rebased center point 4 is
									// dropped.
									if (pointNo - divideLineNo < newWire.Points.Count - 1)
									{
										newItems.Add(newItem);
									}
									linkedEntity.DeleteLinkageItem(linkageItem.Name);
									itemIndex--;
								}
							}
							else if (linkageItem.Parameter1.StartsWith("OnLinkedLine"))
							{
								// The parenthesis holds the segment number and the bracket holds
								// the position along that segment.
								int lineNo = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);
								double positionOfLine = StringConvert.GetParameterBracketToDouble(linkageItem.Parameter1, 0);
								PointArray searchPoints = GetSearchPoints(ownerDrawingSurface);
								bool isEmpty = false;
								Line line = GetLine(searchPoints, lineNo, ref isEmpty);
								// If the segment cannot be built from the search points, the item
								// is removed with no replacement.
								if (isEmpty)
								{
									linkedEntity.DeleteLinkageItem(linkageItem.Name);
									itemIndex--;
								}
								else
								{
									// Projecting the divide point onto the linked segment gives
									// the split position along it, compared with the stored
									// position below.
									double projectInterpolater = line.GetProjectInterpolater(dividePoint);
									// Links on later segments keep their position, and their
									// segment number is rebased by divideLineNo.
									if (lineNo > divideLineNo)
									{
										LinkageItem newItem = new LinkageItem(linkageItem);
										newItem.ID = newWire.ID;
										newItem.Parameter1 = PrmName.get_OnLinkedLines(lineNo - divideLineNo) + "[" + positionOfLine.ToString() + "]";
										newItems.Add(newItem);
										linkedEntity.DeleteLinkageItem(linkageItem.Name);
										itemIndex--;
									}
									else if (lineNo == divideLineNo)
									{
										PointArray newSearchPoints = newWire.GetSearchPoints(ownerDrawingSurface);
										// A link past the split moves to the new wire's first
										// segment, with its position rescaled by length. On a
										// segment 10 long, split at 0.6, with a new first segment
										// 4 long, position 0.8 becomes 10 / 4 * (0.8 - 0.6) = 0.5.
										if (positionOfLine > projectInterpolater)
										{
											Line newLine = newWire.GetLine(newSearchPoints, 0);
											double newPosition = line.Length() / newLine.Length() * (positionOfLine - projectInterpolater);
											LinkageItem newItem = new LinkageItem(linkageItem);
											newItem.ID = newWire.ID;
											newItem.Parameter1 = PrmName.get_OnLinkedLines(0) + "[" + newPosition.ToString() + "]";
											newItems.Add(newItem);
										}
										else
										{
											// A link at or before the split keeps this wire's ID
											// and segment number. Its position is re-expressed
											// along the shortened segment that runs from the
											// segment start to the divide point.
											Point linkedPoint = line.Lerp(positionOfLine);
											Line divideLine = GetLine(searchPoints, divideLineNo);
											double newPosition = new Line(divideLine.S, dividePoint).GetProjectInterpolater(linkedPoint);
											LinkageItem newItem = new LinkageItem(linkageItem);
											newItem.Parameter1 = PrmName.get_OnLinkedLines(lineNo) + "[" + newPosition.ToString() + "]";
											newItems.Add(newItem);
										}
										// The original item is replaced in both branches.
										linkedEntity.DeleteLinkageItem(linkageItem.Name);
										itemIndex--;
									}
								}
							}
							else if (linkageItem.Parameter1.StartsWith("OnLinkedBezier"))
							{
								int bezierNo = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);
								double positionOfBezier = StringConvert.GetParameterBracketToDouble(linkageItem.Parameter1, 0);
								List<Bezier> beziers = GetBeziers(GetSearchPoints(ownerDrawingSurface));
								// Items whose bezier index falls outside the current bezier list
								// are left untouched.
								if (beziers != null && bezierNo < beziers.Count)
								{
									Bezier bezier = beziers[bezierNo];
									double projectInterpolaterXY = bezier.GetProjectInterpolaterXY(dividePoint);
									if (bezierNo > divideBezierNo)
									{
										int shift = 0;
										// When defLineNo exceeds the divide's bezier index, the
										// rebased number drops by one more: bezier 5 with
										// divideBezierNo 2 becomes 2 instead of 3.
										if (lineNoOfDefinition > bezierNoOfDivision)
										{
											shift = 1;
										}
										LinkageItem newItem = new LinkageItem(linkageItem);
										newItem.ID = newWire.ID;
										newItem.Parameter1 = PrmName.get_OnLinkedBeziers(bezierNo - shift - divideBezierNo) + "[" + positionOfBezier.ToString() + "]";
										newItems.Add(newItem);
										linkedEntity.DeleteLinkageItem(linkageItem.Name);
										itemIndex--;
									}
									else if (bezierNo == divideBezierNo)
									{
										List<Bezier> newBeziers = newWire.GetBeziers(newWire.GetSearchPoints(ownerDrawingSurface));
										// If the new wire yields no beziers, the old item is still
										// removed below, with no replacement.
										if (newBeziers != null && newBeziers.Count > 0)
										{
											if (positionOfBezier > projectInterpolaterXY)
											{
												Bezier newBezier = newBeziers[0];
												// Both curves are divided with the same count so
												// that their polyline lengths compare like for like.
												// The length ratio rescales the remaining position
												// as in the line case.
												PointArray newSeparationPoints = newBezier.Divide(24);
												PointArray separationPoints = bezier.Divide(24);
												double newPosition = GetLength(separationPoints) / GetLength(newSeparationPoints) * (positionOfBezier - projectInterpolaterXY);
												LinkageItem newItem = new LinkageItem(linkageItem);
												newItem.ID = newWire.ID;
												newItem.Parameter1 = PrmName.get_OnLinkedBeziers(0) + "[" + newPosition.ToString() + "]";
												newItems.Add(newItem);
											}
											else
											{
												// The link stays on this wire. Its position is
												// re-expressed along the bezier trimmed at the
												// divide point's XY projection.
												Bezier trimmedBezier = bezier.Trim(projectInterpolaterXY, false);
												Point linkedPoint = bezier.Lerp(positionOfBezier);
												double newPosition = trimmedBezier.GetProjectInterpolaterXY(linkedPoint);
												LinkageItem newItem = new LinkageItem(linkageItem);
												newItem.Parameter1 = PrmName.get_OnLinkedBeziers(bezierNo) + "[" + newPosition.ToString() + "]";
												newItems.Add(newItem);
											}
										}
										linkedEntity.DeleteLinkageItem(linkageItem.Name);
										itemIndex--;
									}
								}
							}
						}
						itemIndex++;
					}
					while (itemIndex < linkedEntity.CountLinkageItem());
				}
				// Collected items are added back, with each target resolved from its ID. Moved
				// items resolve to the new wire and re-expressed items to this wire.
				List<LinkageItem>.Enumerator itemEnumerator = newItems.GetEnumerator();
				if (itemEnumerator.MoveNext())
				{
					do
					{
						LinkageItem newItem = itemEnumerator.Current;
						string parameter2 = newItem.Parameter2;
						string parameter1 = newItem.Parameter1;
						string name = newItem.Name;
						linkedEntity.AddLinkageItem(name, FindEntity(newItem.ID), parameter1, parameter2);
					}
					while (itemEnumerator.MoveNext());
				}
				linkedIndex++;
			}
			while (linkedIndex < linkedIds.Count);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Finds a link location. It tries a point primitive keyed exactly by parameterKey, then,
		/// for a symbol entity, the named base point or a FreePoint[...] ratio inside the symbol's
		/// extent. Returns false and leaves outPoint unchanged when none applies, including when
		/// prims is null.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetLinkPoint(Primitives prims, string parameterKey, FacilityEntity symbolEntity, IDrawingSurface drawingSurface, ref Point outPoint)
		{
			if (prims != null)
			{
				IEnumerator<string> enumerator = prims.Keys.GetEnumerator();
				while (enumerator.MoveNext())
				{
					string key = enumerator.Current;
					// The first key equal to parameterKey whose primitive is a point wins. A
					// matching key with another primitive type falls through to the symbol checks.
					if (String.Equals(key, parameterKey) && prims[key] is ValleLia.Primitives.Point pointPrimitive)
					{
						outPoint = pointPrimitive.Location;
						GC.KeepAlive(this);
						return true;
					}
				}
				if (symbolEntity != null)
				{
					// The symbol's base point is shifted by the offset GetSingleOffsetToModel
					// gives for this surface.
					Point offset = symbolEntity.GetSingleOffsetToModel(drawingSurface);
					Point basePoint = symbolEntity.BasePoint + offset;
					if (String.Equals(parameterKey, "BasePoint(DesignSymbolConnectingPortElectric)"))
					{
						outPoint = basePoint;
						GC.KeepAlive(this);
						return true;
					}
					if (parameterKey.StartsWith("FreePoint["))
					{
						// Starts from a zero-size box at the base point, oriented like the symbol,
						// and grows it to enclose the bounding-box edges of the primitives.
						Box box = default(Box);
						box.Center = basePoint;
						box.Normal = symbolEntity.Normal;
						box.Vector = symbolEntity.Vector;
						box.Width = 0.0;
						box.Height = 0.0;
						box.Depth = 0.0;
						IEnumerator<string> keyEnumerator = prims.Keys.GetEnumerator();
						while (keyEnumerator.MoveNext())
						{
							string primitiveKey = keyEnumerator.Current;
							Primitive primitive = prims[primitiveKey];
							// Text primitives with symbol subscript keys are left out of the
							// extent.
							if (typeof(ValleLia.Primitives.Text).IsInstanceOfType(primitive) && PartsItem.IsSymbolSubScriptKey(primitiveKey))
							{
								continue;
							}
							Box boundingBox = primitive.GetBoundingBox();
							foreach (Point edge in boundingBox.GetEdges())
							{
								box.ExpandArea(edge);
							}
						}
						// The text between the first brackets parses as a ratio point. For
						// example, ratios (0.5, 1, 0) on a box 20 wide and 10 high give an offset
						// of (10, 10, 0) from the base point.
						int start = parameterKey.IndexOf("[") + 1;
						int length = parameterKey.IndexOf("]") - start;
						Point ratio = Point.Parse(parameterKey.Substring(start, length));
						Point freeOffset = new Point(ratio.X * box.Width, ratio.Y * box.Height, ratio.Z * box.Depth);
						Point freePoint = basePoint + freeOffset;
						outPoint = freePoint;
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Runs in base-point mode with no gaps, so each linked facility end sits on the entity's
		/// base point rather than a port. The divide logic reads these points as its search points.
		/// </summary>
		private PointArray GetSearchPoints(IDrawingSurface drawingSurface)
		{
			Point gapSVector = Point.Empty;
			Point gapEVector = Point.Empty;
			Primitives sPrims = null;
			Primitives ePrims = null;
			PointArray linkPoints = GetLinkPoints(drawingSurface, gapSVector, gapEVector, true, ref sPrims, ref ePrims);
			GC.KeepAlive(this);
			return linkPoints;
		}

		/// <summary>
		/// Builds the shown vertex list. Interior vertices stay as stored, and the first and last
		/// vertices are replaced by the linked entity's base point or port point, projected into
		/// the plane through the first vertex with the wire's Normal and then shifted by the gap
		/// vector. The out-parameters report the primitives and facility entities used at each end.
		/// </summary>
		private PointArray GetLinkPoints(IDrawingSurface drawingSurface, Point gapSVector, Point gapEVector, [MarshalAs(UnmanagedType.U1)] bool basePointMode, ref Primitives sPrims, ref Primitives ePrims, ref FacilityEntity sLinkEntity, ref FacilityEntity eLinkEntity, double dispCGScale)
		{
			sPrims = null;
			ePrims = null;
			sLinkEntity = null;
			eLinkEntity = null;
			// With fewer than two vertices, a copy is returned with no link adjustment.
			if (pointArray.Count < 2)
			{
				PointArray result = pointArray.Clone();
				GC.KeepAlive(this);
				return result;
			}
			PointArray linkPoints = new PointArray();
			Point startDirection = Point.Empty;
			Point endDirection = Point.Empty;
			Point startOffset = Point.Empty;
			Point endOffset = Point.Empty;
			Point startLinkOffset = Point.Empty;
			Point endLinkOffset = Point.Empty;
			Point point = pointArray[0];
			LinkageItem linkageItem = null;
			DbEntity linkageEntity = GetLinkageEntity(true, ref linkageItem);
			ElectricWireHeightSymbol startHeightSymbol = linkageEntity as ElectricWireHeightSymbol;
			FacilityEntity startFacility = linkageEntity as FacilityEntity;
			sLinkEntity = startFacility;
			if (startFacility != null)
			{
				if (basePointMode)
				{
					Point basePoint = startFacility.BasePoint;
					Point normal = Normal;
					point = Plane.Project(pointArray[0], normal, basePoint);
					// The offset is the perpendicular from the first segment's line to the linked
					// point, so it is empty when the link already lies on that line.
					Point projected = Line.Project(pointArray[1], pointArray[0], point);
					startOffset = point - projected;
				}
				else
				{
					// Design-symbol connecting ports take their primitives at the CG display
					// scale. Other links use the entity's ordinary primitives.
					if (linkageItem.Parameter1.Contains("(DesignSymbolConnectingPortElectric)"))
					{
						sPrims = sLinkEntity.GetPrimitivesElectricDesignSymbolOfCG(drawingSurface, dispCGScale);
					}
					else
					{
						sPrims = sLinkEntity.GetPrimitives(drawingSurface);
					}
					Point outPoint = sLinkEntity.BasePoint;
					if (GetLinkPoint(sPrims, linkageItem.Parameter1, sLinkEntity, drawingSurface, ref outPoint))
					{
						Point normal = Normal;
						point = Plane.Project(pointArray[0], normal, outPoint);
						Point projected = Line.Project(pointArray[1], pointArray[0], point);
						startOffset = point - projected;
					}
					else
					{
						// When no link point resolves, sPrims is cleared so later steps treat the
						// start as having no port, and the first vertex stays as stored.
						sPrims = null;
					}
				}
			}
			// startLinkOffset keeps the offset before the gap is added, while startOffset also
			// carries the gap.
			startLinkOffset = startOffset;
			point += gapSVector;
			startOffset += gapSVector;
			// A non-zero offset records the original first segment's direction, used below to
			// rebuild the corner.
			if (!startOffset.IsNear())
			{
				Point direction = pointArray[1] - pointArray[0];
				startDirection = direction.UnitVector();
			}
			linkPoints.Add(point);
			for (int i = 1; i < pointArray.Count - 1; i++)
			{
				linkPoints.Add(pointArray[i]);
			}
			int lastIndex = pointArray.Count - 1;
			point = pointArray[lastIndex];
			linkageItem = null;
			linkageEntity = GetLinkageEntity(false, ref linkageItem);
			ElectricWireHeightSymbol endHeightSymbol = linkageEntity as ElectricWireHeightSymbol;
			FacilityEntity endFacility = linkageEntity as FacilityEntity;
			eLinkEntity = endFacility;
			if (endFacility != null)
			{
				if (basePointMode)
				{
					Point basePoint = endFacility.BasePoint;
					Point normal = Normal;
					// The plane still passes through the first vertex, so both ends share one
					// plane.
					point = Plane.Project(pointArray[0], normal, basePoint);
					Point lastPoint = pointArray[pointArray.Count - 1];
					Point prevPoint = pointArray[pointArray.Count - 2];
					Point projected = Line.Project(prevPoint, lastPoint, point);
					endOffset = point - projected;
				}
				else
				{
					if (linkageItem.Parameter1.Contains("(DesignSymbolConnectingPortElectric)"))
					{
						ePrims = eLinkEntity.GetPrimitivesElectricDesignSymbolOfCG(drawingSurface, dispCGScale);
					}
					else
					{
						ePrims = eLinkEntity.GetPrimitives(drawingSurface);
					}
					Point outPoint = default(Point);
					if (GetLinkPoint(ePrims, linkageItem.Parameter1, eLinkEntity, drawingSurface, ref outPoint))
					{
						Point normal = Normal;
						point = Plane.Project(pointArray[0], normal, outPoint);
						Point lastPoint = pointArray[pointArray.Count - 1];
						Point prevPoint = pointArray[pointArray.Count - 2];
						Point projected = Line.Project(prevPoint, lastPoint, point);
						endOffset = point - projected;
					}
					else
					{
						ePrims = null;
					}
				}
			}
			endLinkOffset = endOffset;
			point += gapEVector;
			endOffset += gapEVector;
			if (!endOffset.IsNear())
			{
				Point direction = pointArray[pointArray.Count - 2] - pointArray[pointArray.Count - 1];
				endDirection = direction.UnitVector();
			}
			linkPoints.Add(point);
			// A two-point wire has no corner to rebuild. If only one end resolved port primitives
			// and the other end is not a height symbol, the unlinked end is moved by the linked
			// end's offset so the wire keeps its direction. The far end's gap vector is also
			// applied when any gap was given.
			if (linkPoints.Count == 2)
			{
				if (sPrims == null && startHeightSymbol == null)
				{
					if (ePrims != null)
					{
						linkPoints[0] = linkPoints[0] - gapSVector;
						linkPoints[0] = linkPoints[0] + endLinkOffset;
						if (!gapEVector.IsEmpty() || !gapSVector.IsEmpty())
						{
							Point gapPoint = default(Point);
							// A negative dispCGScale passes 0.0. Otherwise its reciprocal is
							// passed, so 0.5 gives 2.0.
							if (dispCGScale < 0.0)
							{
								Point endGapVector = GetEndGapVector(drawingSurface, false, ref gapPoint, 0.0);
								linkPoints[0] = linkPoints[0] + endGapVector;
							}
							else
							{
								Point endGapVector = GetEndGapVector(drawingSurface, false, ref gapPoint, 1.0 / dispCGScale);
								linkPoints[0] = linkPoints[0] + endGapVector;
							}
						}
					}
				}
				else if (ePrims == null && endHeightSymbol == null)
				{
					linkPoints[1] = linkPoints[1] - gapEVector;
					linkPoints[1] = linkPoints[1] + startLinkOffset;
					if (!gapEVector.IsEmpty() || !gapSVector.IsEmpty())
					{
						Point gapPoint = default(Point);
						if (dispCGScale < 0.0)
						{
							Point startGapVector = GetStartGapVector(drawingSurface, false, ref gapPoint, 0.0);
							linkPoints[1] = linkPoints[1] + startGapVector;
						}
						else
						{
							Point startGapVector = GetStartGapVector(drawingSurface, false, ref gapPoint, 1.0 / dispCGScale);
							linkPoints[1] = linkPoints[1] + startGapVector;
						}
					}
				}
			}
			else if (linkPoints.Count == 3)
			{
				Line startLine = new Line(linkPoints[0], linkPoints[1]);
				if (!startDirection.IsEmpty())
				{
					startLine.E = linkPoints[0] + startDirection;
				}
				else if (sPrims != null && startLinkOffset.IsEmpty())
				{
					Point firstPoint = pointArray[0];
					Point secondPoint = pointArray[1];
					if (!secondPoint.IsNear(firstPoint))
					{
						Point direction = pointArray[1] - pointArray[0];
						Point unit = direction.UnitVector();
						startLine.E = linkPoints[0] + unit;
					}
				}
				// If the start line is still zero-length, the end's offset direction stands in,
				// provided the end has port primitives.
				if (startLine.IsZeroLength() && ePrims != null && !endOffset.IsEmpty())
				{
					Point unit = endOffset.UnitVector();
					startLine.E = linkPoints[0] + unit;
				}
				Line endLine = new Line(linkPoints[1], linkPoints[2]);
				if (!endDirection.IsEmpty())
				{
					endLine.S = linkPoints[2] + endDirection;
				}
				else if (ePrims != null && endLinkOffset.IsEmpty())
				{
					Point lastPoint = pointArray[pointArray.Count - 1];
					Point prevPoint = pointArray[pointArray.Count - 2];
					if (!prevPoint.IsNear(lastPoint))
					{
						Point direction = pointArray[pointArray.Count - 2] - pointArray[pointArray.Count - 1];
						Point unit = direction.UnitVector();
						endLine.S = linkPoints[2] + unit;
					}
				}
				if (endLine.IsZeroLength() && sPrims != null && !startOffset.IsEmpty())
				{
					Point unit = startOffset.UnitVector();
					endLine.S = linkPoints[2] + unit;
				}
				Point crossPoint = default(Point);
				// If the lines do not cross in XY, the interior vertex stays as stored.
				if (startLine.GetCrossPointXY(endLine.S, endLine.E, ref crossPoint))
				{
					Point normal = Normal;
					crossPoint = Plane.Project(pointArray[0], normal, crossPoint);
					linkPoints[1] = crossPoint;
				}
			}
			else if (linkPoints.Count > 3)
			{
				Line edgeLine = new Line(linkPoints[0], linkPoints[1]);
				if (!startDirection.IsEmpty())
				{
					edgeLine.E = linkPoints[0] + startDirection;
					Line nextLine = new Line(linkPoints[1], linkPoints[2]);
					Point thirdPoint = linkPoints[2];
					Point secondPoint = linkPoints[1];
					// If the next segment has zero length, it is given the offset's direction so
					// that a crossing can still be found.
					if (secondPoint.IsNear(thirdPoint))
					{
						nextLine.E = linkPoints[1] + startOffset;
					}
					Point crossPoint = default(Point);
					if (edgeLine.GetCrossPointXY(nextLine.S, nextLine.E, ref crossPoint))
					{
						Point normal = Normal;
						crossPoint = Plane.Project(pointArray[0], normal, crossPoint);
						linkPoints[1] = crossPoint;
					}
				}
				// edgeLine is reused for the end side, running from the last point back toward the
				// previous one.
				edgeLine.S = linkPoints[linkPoints.Count - 1];
				edgeLine.E = linkPoints[linkPoints.Count - 2];
				if (!endDirection.IsEmpty())
				{
					edgeLine.E = linkPoints[linkPoints.Count - 1] + endDirection;
					Line prevLine = new Line(linkPoints[linkPoints.Count - 2], linkPoints[linkPoints.Count - 3]);
					Point thirdLastPoint = linkPoints[linkPoints.Count - 3];
					Point secondLastPoint = linkPoints[linkPoints.Count - 2];
					if (secondLastPoint.IsNear(thirdLastPoint))
					{
						prevLine.E = linkPoints[linkPoints.Count - 2] + endOffset;
					}
					Point crossPoint = default(Point);
					if (edgeLine.GetCrossPointXY(prevLine.S, prevLine.E, ref crossPoint))
					{
						Point normal = Normal;
						crossPoint = Plane.Project(pointArray[0], normal, crossPoint);
						linkPoints[linkPoints.Count - 2] = crossPoint;
					}
				}
			}
			GC.KeepAlive(this);
			return linkPoints;
		}

		private PointArray GetLinkPoints(IDrawingSurface drawingSurface, Point gapSVector, Point gapEVector, [MarshalAs(UnmanagedType.U1)] bool basePointMode, ref Primitives sPrims, ref Primitives ePrims, ref FacilityEntity sLinkEntity, ref FacilityEntity eLinkEntity)
		{
			// Uses -1.0 for dispCGScale, which takes the negative-scale path for the gap vectors.
			return GetLinkPoints(drawingSurface, gapSVector, gapEVector, basePointMode, ref sPrims, ref ePrims, ref sLinkEntity, ref eLinkEntity, -1.0);
		}

		private PointArray GetLinkPoints(IDrawingSurface drawingSurface, Point gapSVector, Point gapEVector, [MarshalAs(UnmanagedType.U1)] bool basePointMode, ref Primitives sPrims, ref Primitives ePrims)
		{
			FacilityEntity eLinkEntity = null;
			FacilityEntity sLinkEntity = null;
			// The linked entities are resolved but discarded.
			return GetLinkPoints(drawingSurface, gapSVector, gapEVector, basePointMode, ref sPrims, ref ePrims, ref sLinkEntity, ref eLinkEntity);
		}

		private PointArray GetLinkPoints(IDrawingSurface drawingSurface, ref Primitives sPrims, ref Primitives ePrims)
		{
			Point gapSVector = Point.Empty;
			Point gapEVector = Point.Empty;
			// Port mode with no gaps, returning the primitives found at each end.
			PointArray linkPoints = GetLinkPoints(drawingSurface, gapSVector, gapEVector, false, ref sPrims, ref ePrims);
			GC.KeepAlive(this);
			return linkPoints;
		}

		private PointArray GetLinkPoints(IDrawingSurface drawingSurface, Point gapSVector, Point gapEVector)
		{
			Primitives ePrims = null;
			Primitives sPrims = null;
			return GetLinkPoints(drawingSurface, gapSVector, gapEVector, false, ref sPrims, ref ePrims);
		}

		private PointArray GetLinkPoints(IDrawingSurface drawingSurface)
		{
			Point gapSVector = Point.Empty;
			Point gapEVector = Point.Empty;
			Primitives sPrims = null;
			Primitives ePrims = null;
			PointArray linkPoints = GetLinkPoints(drawingSurface, gapSVector, gapEVector, false, ref sPrims, ref ePrims);
			GC.KeepAlive(this);
			return linkPoints;
		}

		/// <summary>
		/// Returns the start gap stored for the surface's viewport, or 0.0 when there is no
		/// surface.
		/// </summary>
		public double GetStartGap(IDrawingSurface drawingSurface)
		{
			if (drawingSurface != null)
			{
				double startGap = get_StartGap(drawingSurface.ViewportID);
				GC.KeepAlive(this);
				return startGap;
			}
			return 0.0;
		}

		/// <summary>
		/// The end gap is read through this class's indexer, keyed by viewport ID.
		/// </summary>
		public double GetEndGap(IDrawingSurface drawingSurface)
		{
			if (drawingSurface != null)
			{
				double endGap = this[drawingSurface.ViewportID];
				GC.KeepAlive(this);
				return endGap;
			}
			return 0.0;
		}

		/// <summary>
		/// Backup runs before any change. Viewport ID 0 clears every per-viewport end gap before
		/// the gap is stored.
		/// </summary>
		public void SetEndGap(uint viewId, double gap)
		{
			Backup();
			if (viewId == 0)
			{
				gapEs.Clear();
			}
			this[viewId] = gap;
		}

		/// <summary>
		/// This overload calls no Backup, and a null surface changes nothing.
		/// </summary>
		public void SetEndGap(IDrawingSurface drawingSurface, double gap)
		{
			if (drawingSurface != null)
			{
				this[drawingSurface.ViewportID] = gap;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Backup runs before any change, and viewId 0 clears every per-viewport start gap first.
		/// </summary>
		public void SetStartGap(uint viewId, double gap)
		{
			Backup();
			if (viewId == 0)
			{
				gapSs.Clear();
			}
			set_StartGap(0u, gap);
		}

		/// <summary>
		/// This overload calls no Backup, and a null surface changes nothing.
		/// </summary>
		public void SetStartGap(IDrawingSurface drawingSurface, double gap)
		{
			if (drawingSurface != null)
			{
				set_StartGap(drawingSurface.ViewportID, gap);
			}
			GC.KeepAlive(this);
		}
	}
}
