/*
 * Derives the center line of a laceway drawn as two parallel outlines, sorting marks out of the
 * drawn primitives along the way. The longest line is paired with a same-direction, same-length
 * partner, and the distance between them becomes thicknessOfLaceway. Longer primitives recognised
 * as article marks are peeled off before that pairing. Each partner then grows into a chain of
 * lines by merging collinear pieces, attaching touching lines, bridging gaps into split lines and
 * stopping at end caps, removing what it uses from primitiveList. The two chains are averaged
 * segment by segment into the returned center lines, leftover marks near them go to
 * articleMarkPrimitives, and facing split lines become hidden mark lines.
 */
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Primitives;
using Arc = ValleLia.Primitives.Arc;
using EllipseArc = ValleLia.Primitives.EllipseArc;
using Line = ValleLia.Primitives.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Electric
{
	public partial class ElectricReplace : ElectricCommand
	{
		/// <summary>
		/// Returns an empty list when no Line or Arc remains, when the longest non-mark primitive
		/// is an arc, when no partner edge exists, or when the two traced sides end with different
		/// segment counts. Every primitive that is used, merged or classified is removed from
		/// primitiveList. The articleLineLength field is read and may be set here, so a value
		/// learned early affects later checks.
		/// </summary>
		private PrimitiveList CreateElectricLacewayWireCore(PrimitiveList primitiveList, List<PrimitiveList> wiredPrimitiveLists, List<Primitive> hiddenMarkPrimitives, List<Primitive> articleMarkPrimitives, ref double thicknessOfLaceway)
		{
			// In each pair the first word is the end of the first IsConnect argument and the
			// second the end of the candidate; startToEnd means the first line's start meets the
			// candidate's end, as the merges below rely on.
			const ConnectResult startToStart = ConnectResult.START_1 | ConnectResult.START_2;
			const ConnectResult startToEnd = ConnectResult.START_1 | ConnectResult.END_2;
			const ConnectResult endToStart = ConnectResult.END_1 | ConnectResult.START_2;
			const ConnectResult endToEnd = ConnectResult.END_1 | ConnectResult.END_2;

			// Collects the gap pieces cut while bridging; at the end they are matched in facing
			// pairs and turned into hidden marks.
			PrimitiveList splitLines = new PrimitiveList();
			PrimitiveList[] primitiveLists = new PrimitiveList[]
			{
				new PrimitiveList(),
				new PrimitiveList()
			};
			// Reset up front so returns made before a partner is found report a thickness of zero.
			thicknessOfLaceway = 0.0;
			double maxLength = 0.0;
			double startConnectDistance = 0.0;
			double endConnectDistance = 0.0;

			// Find the two parallel edges of the laceway, removing article marks on the way.
			bool paired = false;
			// Each pass picks the longest Line or Arc. If it is a mark it is removed and the pass
			// repeats, so marks longer than the outline edges are peeled off until a real edge is
			// on top.
			while (!paired && primitiveList.Count != 0)
			{
				double longest = 0.0;
				int longestIndex = -1;
				for (int i = 0; i < primitiveList.Count; i++)
				{
					if (primitiveList[i] is Line)
					{
						double length = ((Line)primitiveList[i]).Shape.LengthXY();
						if (longestIndex == -1 || length > longest)
						{
							longest = length;
							longestIndex = i;
						}
					}
					else if (primitiveList[i] is Arc)
					{
						double length = ((Arc)primitiveList[i]).Shape.Length();
						if (longestIndex == -1 || length > longest)
						{
							longest = length;
							longestIndex = i;
						}
					}
				}
				// Only Line and Arc lengths are measured, so a list holding nothing but other
				// primitive types ends here.
				if (longestIndex == -1)
				{
					return new PrimitiveList();
				}
				if (longest > maxLength)
				{
					maxLength = longest;
				}
				Primitive longestPrimitive = primitiveList[longestIndex];
				// A primitive counts as an article mark when its length matches an already known
				// article line length, or when IsMarkPrimitive accepts it against the wired lists.
				if ((articleLineLength != 0.0 && Calc.IsNearValue(longest, articleLineLength)) || IsMarkPrimitive(longestPrimitive, wiredPrimitiveLists))
				{
					// The article line length is learned only while still unknown and only once
					// some pass has seen a longest primitive above 1200. Since the length test
					// failed, learning happens only through IsMarkPrimitive.
					if (articleLineLength == 0.0 && maxLength > 1200.0)
					{
						articleLineLength = longest;
					}
					if (longestPrimitive is Line)
					{
						articleMarkPrimitives.Add(longestPrimitive);
						primitiveList.RemoveAt(longestIndex);
						// Every other line of about the same length is taken as a further mark;
						// i-- keeps the index on the element that slid into the removed slot.
						for (int i = 0; i < primitiveList.Count; i++)
						{
							if (primitiveList[i] is Line && Calc.IsNearValue(((Line)primitiveList[i]).Shape.LengthXY(), longest))
							{
								articleMarkPrimitives.Add(primitiveList[i]);
								primitiveList.RemoveAt(i);
								i--;
							}
						}
					}
					else
					{
						// Non-line marks are removed either way, but only arcs sweeping more than
						// 180 degrees are recorded as article marks.
						if (longestPrimitive is Arc)
						{
							if (((Arc)longestPrimitive).Shape.SweepAngle > 180.0)
							{
								articleMarkPrimitives.Add(longestPrimitive);
							}
						}
						else if (longestPrimitive is EllipseArc && ((EllipseArc)longestPrimitive).Shape.SweepAngle > 180.0)
						{
							articleMarkPrimitives.Add(longestPrimitive);
						}
						primitiveList.RemoveAt(longestIndex);
					}
					continue;
				}
				// An arc that is the longest remaining primitive and is not a mark cannot start
				// the outline, so the whole laceway is rejected.
				if (longestPrimitive is Arc)
				{
					return new PrimitiveList();
				}
				Line longestLine = (Line)longestPrimitive;
				int partnerIndex = -1;
				for (int i = 0; i < primitiveList.Count; i++)
				{
					if (i != longestIndex && primitiveList[i] is Line)
					{
						Line candidate = (Line)primitiveList[i];
						// A partner must point the same way (valvavan product near 1, so not reversed),
						// sit side by side with no offset along the edge direction, and have the
						// same length.
						if (Calc.IsNearValue(Point.Valvavan(longestLine.Shape.Vector, candidate.Shape.Vector), 1.0) && Calc.IsNearZero(Point.Valvavan(longestLine.Shape.Middle - candidate.Shape.Middle, longestLine.Shape.Vector)) && Calc.IsNearValue(longestLine.Shape.LengthXY(), candidate.Shape.LengthXY()))
						{
							partnerIndex = i;
							break;
						}
					}
				}
				if (partnerIndex == -1)
				{
					return new PrimitiveList();
				}
				// Thickness is the distance from the longest edge to the partner's middle; edges
				// along y=0 and y=100 give 100.
				thicknessOfLaceway = longestLine.Shape.DistanceXY(((Line)primitiveList[partnerIndex]).Shape.Middle);
				primitiveLists[0].Add(longestPrimitive);
				primitiveList.RemoveAt(longestIndex);
				// The longest edge was removed first, so a partner that sat after it has moved
				// down one slot.
				if (partnerIndex > longestIndex)
				{
					partnerIndex--;
				}
				primitiveLists[1].Add(primitiveList[partnerIndex]);
				primitiveList.RemoveAt(partnerIndex);
				paired = true;
			}

			// Trace each side of the laceway from its starting edge.
			for (int sideIndex = 0; sideIndex < 2; sideIndex++)
			{
				// Both sides start as one edge pointing the same way, and every extension keeps
				// each chain ordered from start to end, so the two chains later line up index by
				// index. Only lines are ever placed in a side, so the casts below hold.
				PrimitiveList side = primitiveLists[sideIndex];
				bool startClosed = false;
				bool endClosed = false;
				if (primitiveList.Count != 0)
				{
					do
					{
						Primitive firstPrimitive = side[0];
						int startIndex = -1;
						if (!startClosed)
						{
							Line first = (Line)firstPrimitive;
							for (int i = 0; i < primitiveList.Count; i++)
							{
								if (!(primitiveList[i] is Line))
								{
									continue;
								}
								Line candidate = (Line)primitiveList[i];
								ConnectResult connectResult = IsConnect(first.Shape, candidate.Shape);
								if ((connectResult & ConnectResult.CONNECT) == 0)
								{
									continue;
								}
								// A collinear piece is merged by moving the first line's start to
								// the candidate's far end, then removed rather than added; first
								// (100,0)-(200,0) with candidate (0,0)-(100,0) touching start to
								// end becomes (0,0)-(200,0).
								if ((connectResult & ConnectResult.PARALLEL) != 0)
								{
									if ((connectResult & startToEnd) == startToEnd)
									{
										first.Shape.S = candidate.Shape.S;
										startIndex = i;
										break;
									}
									if ((connectResult & startToStart) == startToStart)
									{
										first.Shape.S = candidate.Shape.E;
										startIndex = i;
										break;
									}
									continue;
								}
								// A candidate running parallel to side[1], square to the first
								// line and at laceway thickness from side[1] is taken as the
								// opposite edge, so the first line is a cap across the laceway.
								// That end is marked closed and the candidate stays in the list.
								if (side.Count >= 2)
								{
									Line next = (Line)side[1];
									if (Calc.IsNearValue(System.Math.Abs(Point.Valvavan(candidate.Shape.Vector, next.Shape.Vector)), 1.0) && Calc.IsNearZero(System.Math.Abs(Point.Valvavan(candidate.Shape.Vector, first.Shape.Vector))) && Calc.IsNearValue(candidate.Shape.DistanceXY(next.Shape.Middle), thicknessOfLaceway, ErrorRange))
									{
										startClosed = true;
										continue;
									}
								}
								if (!startClosed)
								{
									// Otherwise a touching line becomes the new first element; a
									// start-to-start one is swapped so its end meets the chain's
									// start and the chain keeps one direction.
									if ((connectResult & startToEnd) == startToEnd)
									{
										side.Insert(0, candidate);
										startIndex = i;
										break;
									}
									if ((connectResult & startToStart) == startToStart)
									{
										candidate.Shape.Swap();
										side.Insert(0, candidate);
										startIndex = i;
										break;
									}
								}
							}
							// Removal waits until the scan is over so the loop index stays valid.
							if (startIndex != -1)
							{
								primitiveList.RemoveAt(startIndex);
							}
						}

						// The end mirrors the start: collinear pieces move the last line's end, a
						// line at thickness from side[Count-2] closes the end, and other touching
						// lines are appended, swapped when end meets end.
						Primitive lastPrimitive = side[side.Count - 1];
						int endIndex = -1;
						if (!endClosed)
						{
							Line last = (Line)lastPrimitive;
							for (int i = 0; i < primitiveList.Count; i++)
							{
								if (!(primitiveList[i] is Line))
								{
									continue;
								}
								Line candidate = primitiveList[i] as Line;
								ConnectResult connectResult = IsConnect(last.Shape, candidate.Shape);
								if ((connectResult & ConnectResult.CONNECT) == 0)
								{
									continue;
								}
								if ((connectResult & ConnectResult.PARALLEL) != 0)
								{
									if ((connectResult & endToStart) == endToStart)
									{
										last.Shape.E = candidate.Shape.E;
										endIndex = i;
										break;
									}
									if ((connectResult & endToEnd) == endToEnd)
									{
										last.Shape.E = candidate.Shape.S;
										endIndex = i;
										break;
									}
									continue;
								}
								if (side.Count >= 2)
								{
									Line previous = (Line)side[side.Count - 2];
									if (Calc.IsNearValue(System.Math.Abs(Point.Valvavan(candidate.Shape.Vector, previous.Shape.Vector)), 1.0) && Calc.IsNearZero(System.Math.Abs(Point.Valvavan(candidate.Shape.Vector, last.Shape.Vector))) && Calc.IsNearValue(candidate.Shape.DistanceXY(previous.Shape.Middle), thicknessOfLaceway, ErrorRange))
									{
										endClosed = true;
										continue;
									}
								}
								if (!endClosed)
								{
									if ((connectResult & endToStart) == endToStart)
									{
										side.Add(candidate);
										endIndex = i;
										break;
									}
									if ((connectResult & endToEnd) == endToEnd)
									{
										candidate.Shape.Swap();
										side.Add(candidate);
										endIndex = i;
										break;
									}
								}
							}
							if (endIndex != -1)
							{
								primitiveList.RemoveAt(endIndex);
							}
						}

						// Nothing touches either end in this pass, so the nearest parallel line
						// flagged NEAR at each end is sought to bridge a gap.
						if (startIndex == -1 && endIndex == -1)
						{
							if (side.Count == 0)
							{
								break;
							}
							firstPrimitive = side[0];
							bool startReversed = false;
							double startDistance = 0.0;
							Line edge = (Line)firstPrimitive;
							for (int i = 0; i < primitiveList.Count; i++)
							{
								if (primitiveList[i] is Line)
								{
									Line candidate = (Line)primitiveList[i];
									// IsConnect writes the gap into the ref distance; the first
									// hit is accepted and later ones only when closer, so the
									// smallest gap wins.
									ConnectResult connectResult = IsConnect(edge.Shape, candidate.Shape, ref startConnectDistance);
									if (startIndex == -1 || startDistance > startConnectDistance)
									{
										if ((connectResult & ConnectResult.PARALLEL) != 0 && (connectResult & ConnectResult.NEAR) != 0)
										{
											ConnectResult startFlags = connectResult & startToStart;
											if (startFlags == startToStart || (connectResult & startToEnd) == startToEnd)
											{
												startDistance = startConnectDistance;
												startIndex = i;
												startReversed = startFlags == startToStart;
											}
										}
									}
								}
							}
							// The edge is stretched over the gap to the target's far end and the
							// gap is kept as a split line. With target (0,0)-(100,0) meeting start
							// to end and edge (150,0)-(300,0), the split line is (100,0)-(150,0)
							// and the edge becomes (0,0)-(300,0).
							if (startIndex != -1 && side.Count > 1)
							{
								Line target = (Line)primitiveList[startIndex];
								Line splitLine = (Line)edge.Clone();
								if (startReversed)
								{
									splitLine.Shape.S = target.Shape.S;
									splitLine.Shape.E = edge.Shape.S;
									edge.Shape.S = target.Shape.E;
								}
								else
								{
									splitLine.Shape.S = target.Shape.E;
									splitLine.Shape.E = edge.Shape.S;
									edge.Shape.S = target.Shape.S;
								}
								splitLines.Add(splitLine);
								primitiveList.RemoveAt(startIndex);
							}

							lastPrimitive = side[side.Count - 1];
							bool endReversed = false;
							double endDistance = 0.0;
							edge = (Line)lastPrimitive;
							for (int i = 0; i < primitiveList.Count; i++)
							{
								if (primitiveList[i] is Line)
								{
									Line candidate = (Line)primitiveList[i];
									ConnectResult connectResult = IsConnect(edge.Shape, candidate.Shape, ref endConnectDistance);
									if (endIndex == -1 || endDistance > endConnectDistance)
									{
										if ((connectResult & ConnectResult.PARALLEL) != 0 && (connectResult & ConnectResult.NEAR) != 0)
										{
											ConnectResult endFlags = connectResult & endToEnd;
											if (endFlags == endToEnd || (connectResult & endToStart) == endToStart)
											{
												endDistance = endConnectDistance;
												endIndex = i;
												endReversed = endFlags == endToEnd;
											}
										}
									}
								}
							}
							// Same bridging at the end, with the split line running from the
							// edge's old end to the target's near end.
							if (endIndex != -1 && side.Count > 1)
							{
								Line target = (Line)primitiveList[endIndex];
								Line splitLine = (Line)edge.Clone();
								if (endReversed)
								{
									splitLine.Shape.S = edge.Shape.E;
									splitLine.Shape.E = target.Shape.E;
									edge.Shape.E = target.Shape.S;
								}
								else
								{
									splitLine.Shape.S = edge.Shape.E;
									splitLine.Shape.E = target.Shape.S;
									edge.Shape.E = target.Shape.E;
								}
								splitLines.Add(splitLine);
								primitiveList.RemoveAt(endIndex);
							}

							// With a single line, first and last are the same line and both
							// indices point into the same list, so only the nearer bridge is
							// applied; removing one target would shift the other index. The other
							// end can be bridged on a later pass.
							if (side.Count == 1)
							{
								if (startIndex != -1 && (endIndex == -1 || startDistance < endDistance))
								{
									Line single = (Line)firstPrimitive;
									Line target = (Line)primitiveList[startIndex];
									Line splitLine = (Line)single.Clone();
									if (startReversed)
									{
										splitLine.Shape.S = target.Shape.S;
										splitLine.Shape.E = single.Shape.S;
										single.Shape.S = target.Shape.E;
									}
									else
									{
										splitLine.Shape.S = target.Shape.E;
										splitLine.Shape.E = single.Shape.S;
										single.Shape.S = target.Shape.S;
									}
									splitLines.Add(splitLine);
									primitiveList.RemoveAt(startIndex);
								}
								else if (endIndex != -1)
								{
									Line single = (Line)lastPrimitive;
									Line target = (Line)primitiveList[endIndex];
									Line splitLine = (Line)single.Clone();
									if (endReversed)
									{
										splitLine.Shape.S = single.Shape.E;
										splitLine.Shape.E = target.Shape.E;
										single.Shape.E = target.Shape.S;
									}
									else
									{
										splitLine.Shape.S = single.Shape.E;
										splitLine.Shape.E = target.Shape.S;
										single.Shape.E = target.Shape.E;
									}
									splitLines.Add(splitLine);
									primitiveList.RemoveAt(endIndex);
								}
							}
							// No touching and no nearby line at either end, so tracing of this
							// side stops.
							if (startIndex == -1 && endIndex == -1)
							{
								break;
							}
						}
						if (startClosed && endClosed)
						{
							break;
						}
					}
					while (primitiveList.Count != 0);
				}
				// A closed end, or an end line about as long as the thickness, is a cap across the
				// laceway and is dropped so only edge segments remain.
				if (startClosed || (side.Count >= 1 && Calc.IsNearValue(((Line)side[0]).Shape.LengthXY(), thicknessOfLaceway, ErrorRange)))
				{
					side.RemoveAt(0);
				}
				if (endClosed || (side.Count >= 1 && Calc.IsNearValue(((Line)side[side.Count - 1]).Shape.LengthXY(), thicknessOfLaceway, ErrorRange)))
				{
					side.RemoveAt(side.Count - 1);
				}
			}

			// Unequal segment counts mean the sides cannot be paired index by index.
			if (primitiveLists[0].Count != primitiveLists[1].Count)
			{
				return new PrimitiveList();
			}

			// Center line between both sides.
			PrimitiveList centerLines = new PrimitiveList();
			// Each center segment is a clone of the side-0 line with both ends averaged;
			// (0,0)-(1000,0) and (0,100)-(1000,100) give (0,50)-(1000,50).
			for (int i = 0; i < primitiveLists[0].Count; i++)
			{
				Line line = (Line)primitiveLists[0][i];
				Line line2 = (Line)primitiveLists[1][i];
				Line centerLine = (Line)line.Clone();
				centerLine.Shape.S = (line.Shape.S + line2.Shape.S) * 0.5;
				centerLine.Shape.E = (line.Shape.E + line2.Shape.E) * 0.5;
				centerLines.Add(centerLine);
			}
			List<PrimitiveList> centerLineLists = new List<PrimitiveList>();
			centerLineLists.Add(centerLines);

			// Leftover primitives that IsMarkPrimitive accepts against the new center lines become
			// marks. The first such line sets articleLineLength if still unknown, and every line
			// near that length, not near this line's own length, is removed with it.
			for (int i = 0; i < primitiveList.Count; i++)
			{
				Primitive primitive = primitiveList[i];
				if (!IsMarkPrimitive(primitive, centerLineLists))
				{
					continue;
				}
				if (primitive is Line)
				{
					double length = ((Line)primitive).Shape.LengthXY();
					if (articleLineLength == 0.0)
					{
						articleLineLength = length;
					}
					articleMarkPrimitives.Add(primitive);
					primitiveList.RemoveAt(i);
					i--;
					for (int j = 0; j < primitiveList.Count; j++)
					{
						if (primitiveList[j] is Line && Calc.IsNearValue(((Line)primitiveList[j]).Shape.LengthXY(), articleLineLength))
						{
							articleMarkPrimitives.Add(primitiveList[j]);
							primitiveList.RemoveAt(j);
							j--;
						}
					}
				}
				else
				{
					// As before, non-line marks are removed, and only arcs over 180 degrees are
					// recorded.
					if (primitive is Arc)
					{
						if (((Arc)primitive).Shape.SweepAngle > 180.0)
						{
							articleMarkPrimitives.Add(primitive);
						}
					}
					else if (primitive is EllipseArc && ((EllipseArc)primitive).Shape.SweepAngle > 180.0)
					{
						articleMarkPrimitives.Add(primitive);
					}
					primitiveList.RemoveAt(i);
					i--;
				}
			}

			// Opposite split lines become one hidden mark line between them.
			for (int i = 0; i < splitLines.Count; i++)
			{
				for (int j = i + 1; j < splitLines.Count; j++)
				{
					Line line = (Line)splitLines[i];
					Line other = (Line)splitLines[j];
					// Two split lines face each other when they are parallel in either direction,
					// one lies at laceway thickness from the other's middle, their lengths agree,
					// and the other's middle projects onto this line's middle.
					if (Calc.IsNearValue(System.Math.Abs(Point.Valvavan(line.Shape.Vector, other.Shape.Vector)), 1.0) && Calc.IsNearValue(line.Shape.DistanceXY(other.Shape.Middle), thicknessOfLaceway, ErrorRange) && Calc.IsNearValue(line.Shape.LengthXY(), other.Shape.LengthXY(), ErrorRange) && line.Shape.Middle.IsNearXY(line.Shape.ProjectXY(other.Shape.Middle)))
					{
						// The mark line is centered between the two middles, so (50,0) and
						// (50,100) give (50,50), and it runs along the first line's direction.
						Point center = (line.Shape.Middle + other.Shape.Middle) * 0.5;
						Point direction = line.Shape.Vector;
						double length = line.Shape.LengthXY();
						Line markLine = new Line();
						markLine.Shape.S = center - direction * length * 0.5;
						markLine.Shape.E = center + direction * length * 0.5;
						hiddenMarkPrimitives.Add(markLine);
						// j is greater than i, so removing j first leaves i valid; i-- makes the
						// outer loop revisit the line that moved into slot i.
						splitLines.RemoveAt(j);
						splitLines.RemoveAt(i);
						i--;
						break;
					}
				}
			}
			return centerLines;
		}
	}
}
