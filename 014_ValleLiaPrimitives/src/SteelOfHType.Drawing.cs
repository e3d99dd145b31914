/*
 * Sends the line segments of a 24-point outline to two IAddDrawItem receivers, choosing which
 * edges to send from a direction code. AddDrawItemTo reads the class's HideShapeOfLower,
 * HideShapeOfUpper and HaveBrokenLine flags and the caller's PointArray. It only calls AddLine and
 * keeps no state of its own. Segments sent to showItem carry envelopeData, while segments sent to
 * hideItem are added without it. The caller must pass points that are already positioned, because
 * this code only indexes them.
 */
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Primitives
{
	public partial class SteelOfHType : Primitive
	{
		/// <summary>
		/// The switch handles 1 and 2, and eight base codes (4, 8, 16, 32, 20, 24, 36, 40), each
		/// alone, plus 1, or plus 2; for example 37 = 32 + 4 + 1. Adding 1 also traces the full
		/// closed lower loop, and adding 2 the full upper loop. Any other value adds nothing, since
		/// there is no default. points needs at least 24 entries. A null showItem skips every block
		/// it guards, including the hideItem calls nested inside it; only hideItem blocks placed
		/// after that guard still run.
		/// </summary>
		private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, PointArray points, byte direction, EnvelopeData envelopeData)
		{
			// Points 0..11 form the lower section outline, points 12..23 the upper one.
			switch (direction)
			{
				// Code 1 adds only the twelve lower edges, 0-1 through 11-0. It adds no connectors
				// between the two loops and no hideItem-only lines.
				case 1:
					if (showItem != null)
					{
						// Pairs each index with the next one; j wraps to 0 at i = 11, so the final
						// edge 11-0 closes the loop and exactly twelve edges result.
						for (var i = 0; i <= 11; i++)
						{
							int j;
							if (i != 11)
							{
								j = i + 1;
							}
							else
							{
								j = 0;
							}
							// When HideShapeOfLower is set, each edge goes to hideItem without
							// envelopeData instead of to showItem, and is dropped if hideItem is
							// null; an edge never reaches both receivers.
							if (HideShapeOfLower)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
					}
					break;

				// Code 2 is the upper counterpart of code 1 and adds only the twelve edges 12-13
				// through 23-12.
				case 2:
					if (showItem != null)
					{
						// The same wrap as the lower loop, offset by 12: at i = 23, j becomes 12,
						// so 23-12 closes the upper loop.
						for (var i = 12; i <= 23; i++)
						{
							int j;
							if (i != 23)
							{
								j = i + 1;
							}
							else
							{
								j = 12;
							}
							// HideShapeOfUpper sends upper-loop edges to hideItem in the same way
							// HideShapeOfLower does for the lower loop.
							if (HideShapeOfUpper)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
					}
					break;

				// Code 4 adds only the four-sided face 6-7-19-18. The lower edge 6-7 follows
				// HideShapeOfLower and the upper edge 19-18 follows HideShapeOfUpper, while the
				// two connectors always go to showItem.
				case 4:
					if (showItem != null)
					{
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[6], points[7]);
							}
						}
						else
						{
							showItem.AddLine(points[6], points[7], envelopeData);
						}
						// A connector joins lower index k to upper index k + 12, here 7 to 19;
						// connectors ignore both HideShape flags.
						showItem.AddLine(points[7], points[19], envelopeData);
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[19], points[18]);
							}
						}
						else
						{
							showItem.AddLine(points[19], points[18], envelopeData);
						}
						showItem.AddLine(points[18], points[6], envelopeData);
					}
					// The connectors 4-16 and 9-21 are added only when HaveBrokenLine is false.
					// This block sits outside the showItem guard, so it still runs when showItem
					// is null.
					if ((hideItem != null && !HaveBrokenLine))
					{
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[9], points[21]);
					}
					break;

				// Code 5 is 4 + 1: the full lower loop replaces the single 6-7 edge, the same
				// four-sided face is joined by two more connectors, and three upper edges are
				// shown.
				case 5:
					if (showItem != null)
					{
						for (var i = 0; i <= 11; i++)
						{
							int j;
							if (i != 11)
							{
								j = i + 1;
							}
							else
							{
								j = 0;
							}
							if (HideShapeOfLower)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						// These four connectors always go to showItem, whatever the HideShape
						// flags are.
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						// Of the twelve upper edges, 14-15, 18-19 and 22-23 follow the flag here,
						// 12-13, 16-17 and 20-21 go to hideItem below, and the other six are not
						// added at all.
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[14], points[15]);
								hideItem.AddLine(points[18], points[19]);
								hideItem.AddLine(points[22], points[23]);
							}
						}
						else
						{
							showItem.AddLine(points[14], points[15], envelopeData);
							showItem.AddLine(points[18], points[19], envelopeData);
							showItem.AddLine(points[22], points[23], envelopeData);
						}
					}
					// Unlike code 4, code 5 adds 4-16 and 9-21 to hideItem without checking
					// HaveBrokenLine.
					if (hideItem != null)
					{
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[9], points[21]);
						hideItem.AddLine(points[12], points[13]);
						hideItem.AddLine(points[16], points[17]);
						hideItem.AddLine(points[20], points[21]);
					}
					break;

				// Code 6 is 4 + 2. It adds the same four connectors as code 5 but swaps the roles
				// of the loops: the upper loop is traced in full, and only some lower edges are
				// chosen.
				case 6:
					if (showItem != null)
					{
						for (var i = 12; i <= 23; i++)
						{
							int j;
							if (i != 23)
							{
								j = i + 1;
							}
							else
							{
								j = 12;
							}
							if (HideShapeOfUpper)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						// Lower edges 2-3, 6-7 and 10-11 are the lower counterparts of the upper
						// edges that code 5 shows, each index less 12.
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[2], points[3]);
								hideItem.AddLine(points[6], points[7]);
								hideItem.AddLine(points[10], points[11]);
							}
						}
						else
						{
							showItem.AddLine(points[2], points[3], envelopeData);
							showItem.AddLine(points[6], points[7], envelopeData);
							showItem.AddLine(points[10], points[11], envelopeData);
						}
					}
					// The hideItem list matches code 5's, shifted to the lower loop: 0-1, 4-5 and
					// 8-9 instead of 12-13, 16-17 and 20-21.
					if (hideItem != null)
					{
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[9], points[21]);
						hideItem.AddLine(points[0], points[1]);
						hideItem.AddLine(points[4], points[5]);
						hideItem.AddLine(points[8], points[9]);
					}
					break;

				// Code 8 works like code 4 on the other face, 0-1-13-12. Edge 0-1 follows
				// HideShapeOfLower and edge 13-12 follows HideShapeOfUpper, while the connectors
				// 1-13 and 12-0 are always shown.
				case 8:
					if (showItem != null)
					{
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[0], points[1]);
							}
						}
						else
						{
							showItem.AddLine(points[0], points[1], envelopeData);
						}
						showItem.AddLine(points[1], points[13], envelopeData);
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[13], points[12]);
							}
						}
						else
						{
							showItem.AddLine(points[13], points[12], envelopeData);
						}
						showItem.AddLine(points[12], points[0], envelopeData);
					}
					// As in code 4, these connectors, here 3-15 and 10-22, depend on
					// HaveBrokenLine being false and run even when showItem is null.
					if ((hideItem != null && !HaveBrokenLine))
					{
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[10], points[22]);
					}
					break;

				// Code 9 is 8 + 1. It traces the lower loop and adds connectors 0-12, 1-13, 5-17
				// and 8-20 on the other side from code 5's.
				case 9:
					if (showItem != null)
					{
						for (var i = 0; i <= 11; i++)
						{
							int j;
							if (i != 11)
							{
								j = i + 1;
							}
							else
							{
								j = 0;
							}
							if (HideShapeOfLower)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						// The upper edges chosen here, 12-13, 16-17 and 20-21, are exactly the
						// ones code 5 sends to hideItem, and the reverse holds as well.
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[12], points[13]);
								hideItem.AddLine(points[16], points[17]);
								hideItem.AddLine(points[20], points[21]);
							}
						}
						else
						{
							showItem.AddLine(points[12], points[13], envelopeData);
							showItem.AddLine(points[16], points[17], envelopeData);
							showItem.AddLine(points[20], points[21], envelopeData);
						}
					}
					// Again, 3-15 and 10-22 go to hideItem without any HaveBrokenLine check once a
					// full loop is part of the code.
					if (hideItem != null)
					{
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[10], points[22]);
						hideItem.AddLine(points[14], points[15]);
						hideItem.AddLine(points[18], points[19]);
						hideItem.AddLine(points[22], points[23]);
					}
					break;

				// Code 10 is 8 + 2. It traces the upper loop and uses code 9's connectors. The
				// chosen lower edges 0-1, 4-5 and 8-9 follow HideShapeOfLower.
				case 10:
					if (showItem != null)
					{
						for (var i = 12; i <= 23; i++)
						{
							int j;
							if (i != 23)
							{
								j = i + 1;
							}
							else
							{
								j = 12;
							}
							if (HideShapeOfUpper)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[0], points[1]);
								hideItem.AddLine(points[4], points[5]);
								hideItem.AddLine(points[8], points[9]);
							}
						}
						else
						{
							showItem.AddLine(points[0], points[1], envelopeData);
							showItem.AddLine(points[4], points[5], envelopeData);
							showItem.AddLine(points[8], points[9], envelopeData);
						}
					}
					// Lower edges 2-3, 6-7 and 10-11 are the index-minus-12 counterparts of the
					// upper edges that code 9 hides.
					if (hideItem != null)
					{
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[10], points[22]);
						hideItem.AddLine(points[2], points[3]);
						hideItem.AddLine(points[6], points[7]);
						hideItem.AddLine(points[10], points[11]);
					}
					break;

				// Code 16 adds lower edges 1-2, 3-4 and 5-6, their upper counterparts 13-14, 15-16
				// and 17-18, and four connectors. There is no hideItem block after the guard, so a
				// null showItem means nothing is added at all.
				case 16:
					if (showItem != null)
					{
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[1], points[2]);
								hideItem.AddLine(points[3], points[4]);
								hideItem.AddLine(points[5], points[6]);
							}
						}
						else
						{
							showItem.AddLine(points[1], points[2], envelopeData);
							showItem.AddLine(points[3], points[4], envelopeData);
							showItem.AddLine(points[5], points[6], envelopeData);
						}
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[13], points[14]);
								hideItem.AddLine(points[15], points[16]);
								hideItem.AddLine(points[17], points[18]);
							}
						}
						else
						{
							showItem.AddLine(points[13], points[14], envelopeData);
							showItem.AddLine(points[15], points[16], envelopeData);
							showItem.AddLine(points[17], points[18], envelopeData);
						}
						// Connectors 1-13, 2-14, 5-17 and 6-18 join the ends of the first and last
						// of the three chosen edge pairs.
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
					}
					break;

				// Code 17 is 16 + 1. It traces the lower loop and keeps code 16's connectors and
				// three upper edges.
				case 17:
					if (showItem != null)
					{
						for (var i = 0; i <= 11; i++)
						{
							int j;
							if (i != 11)
							{
								j = i + 1;
							}
							else
							{
								j = 0;
							}
							if (HideShapeOfLower)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						// These upper edges follow HideShapeOfUpper. The complementary upper edges
						// 19-20, 21-22 and 23-12 are always sent to hideItem below.
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[13], points[14]);
								hideItem.AddLine(points[15], points[16]);
								hideItem.AddLine(points[17], points[18]);
							}
						}
						else
						{
							showItem.AddLine(points[13], points[14], envelopeData);
							showItem.AddLine(points[15], points[16], envelopeData);
							showItem.AddLine(points[17], points[18], envelopeData);
						}
					}
					// Connectors 9-21 and 10-22 and three upper edges go to hideItem whether or
					// not showItem is null; edges 12-13, 14-15, 16-17, 18-19, 20-21 and 22-23 are
					// not added.
					if (hideItem != null)
					{
						hideItem.AddLine(points[9], points[21]);
						hideItem.AddLine(points[10], points[22]);
						hideItem.AddLine(points[19], points[20]);
						hideItem.AddLine(points[21], points[22]);
						hideItem.AddLine(points[23], points[12]);
					}
					break;

				// Code 18 is 16 + 2. It traces the upper loop, and the lower edges 1-2, 3-4 and
				// 5-6 follow HideShapeOfLower.
				case 18:
					if (showItem != null)
					{
						for (var i = 12; i <= 23; i++)
						{
							int j;
							if (i != 23)
							{
								j = i + 1;
							}
							else
							{
								j = 12;
							}
							if (HideShapeOfUpper)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[1], points[2]);
								hideItem.AddLine(points[3], points[4]);
								hideItem.AddLine(points[5], points[6]);
							}
						}
						else
						{
							showItem.AddLine(points[1], points[2], envelopeData);
							showItem.AddLine(points[3], points[4], envelopeData);
							showItem.AddLine(points[5], points[6], envelopeData);
						}
					}
					// The lower edges 7-8, 9-10 and 11-0 are the index-minus-12 counterparts of
					// code 17's hidden upper edges.
					if (hideItem != null)
					{
						hideItem.AddLine(points[9], points[21]);
						hideItem.AddLine(points[10], points[22]);
						hideItem.AddLine(points[7], points[8]);
						hideItem.AddLine(points[9], points[10]);
						hideItem.AddLine(points[11], points[0]);
					}
					break;

				// Code 20 combines 16 and 4. It shows six connectors, at indices 1, 2, 3, 5, 6 and
				// 7, and five edges on each loop. The six remaining connectors (0, 4, 8, 9, 10,
				// 11) go to hideItem below, so each of the twelve k to k + 12 connectors is added
				// exactly once.
				case 20:
					if (showItem != null)
					{
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[3], points[15], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						// Lower edges 1-2, 2-3, 3-4, 5-6 and 6-7 link the shown connector ends.
						// The chain 4-5 is skipped, and the upper block repeats the pattern with
						// indices plus 12.
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[1], points[2]);
								hideItem.AddLine(points[2], points[3]);
								hideItem.AddLine(points[3], points[4]);
								hideItem.AddLine(points[5], points[6]);
								hideItem.AddLine(points[6], points[7]);
							}
						}
						else
						{
							showItem.AddLine(points[1], points[2], envelopeData);
							showItem.AddLine(points[2], points[3], envelopeData);
							showItem.AddLine(points[3], points[4], envelopeData);
							showItem.AddLine(points[5], points[6], envelopeData);
							showItem.AddLine(points[6], points[7], envelopeData);
						}
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[13], points[14]);
								hideItem.AddLine(points[14], points[15]);
								hideItem.AddLine(points[15], points[16]);
								hideItem.AddLine(points[17], points[18]);
								hideItem.AddLine(points[18], points[19]);
							}
						}
						else
						{
							showItem.AddLine(points[13], points[14], envelopeData);
							showItem.AddLine(points[14], points[15], envelopeData);
							showItem.AddLine(points[15], points[16], envelopeData);
							showItem.AddLine(points[17], points[18], envelopeData);
							showItem.AddLine(points[18], points[19], envelopeData);
						}
					}
					// This hideItem block sits outside the showItem guard, so the hidden
					// connectors are still added when showItem is null.
					if (hideItem != null)
					{
						hideItem.AddLine(points[0], points[12]);
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[8], points[20]);
						hideItem.AddLine(points[9], points[21]);
						hideItem.AddLine(points[10], points[22]);
						hideItem.AddLine(points[11], points[23]);
					}
					break;

				// Code 21 is 20 + 1. It traces the lower loop, adds connector 11-23 to code 20's
				// six shown connectors, and extends the chosen upper edges with 22-23.
				case 21:
					if (showItem != null)
					{
						for (var i = 0; i <= 11; i++)
						{
							int j;
							if (i != 11)
							{
								j = i + 1;
							}
							else
							{
								j = 0;
							}
							if (HideShapeOfLower)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[3], points[15], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						// Shown upper edges 13-14, 14-15, 15-16, 17-18, 18-19 and 22-23 together
						// with hidden 12-13, 16-17, 19-20, 20-21, 21-22 and 23-12 cover all twelve
						// upper edges once each; keep the two lists complementary when editing
						// them.
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[13], points[14]);
								hideItem.AddLine(points[14], points[15]);
								hideItem.AddLine(points[15], points[16]);
								hideItem.AddLine(points[17], points[18]);
								hideItem.AddLine(points[18], points[19]);
								hideItem.AddLine(points[22], points[23]);
							}
						}
						else
						{
							showItem.AddLine(points[13], points[14], envelopeData);
							showItem.AddLine(points[14], points[15], envelopeData);
							showItem.AddLine(points[15], points[16], envelopeData);
							showItem.AddLine(points[17], points[18], envelopeData);
							showItem.AddLine(points[18], points[19], envelopeData);
							showItem.AddLine(points[22], points[23], envelopeData);
						}
					}
					// The hidden connectors 0, 4, 8, 9 and 10, together with the seven shown ones,
					// again cover all twelve connectors.
					if (hideItem != null)
					{
						hideItem.AddLine(points[0], points[12]);
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[8], points[20]);
						hideItem.AddLine(points[9], points[21]);
						hideItem.AddLine(points[10], points[22]);
						hideItem.AddLine(points[12], points[13]);
						hideItem.AddLine(points[16], points[17]);
						hideItem.AddLine(points[19], points[20]);
						hideItem.AddLine(points[20], points[21]);
						hideItem.AddLine(points[21], points[22]);
						hideItem.AddLine(points[23], points[12]);
					}
					break;

				// Code 22 is 20 + 2. It traces the upper loop, uses the same seven shown
				// connectors as code 21, and chooses six lower edges.
				case 22:
					if (showItem != null)
					{
						for (var i = 12; i <= 23; i++)
						{
							int j;
							if (i != 23)
							{
								j = i + 1;
							}
							else
							{
								j = 12;
							}
							if (HideShapeOfUpper)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[3], points[15], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						// Lower edge 10-11 joins code 20's five edges here, so together with the
						// six lower edges hidden below they cover the lower loop exactly once.
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[1], points[2]);
								hideItem.AddLine(points[2], points[3]);
								hideItem.AddLine(points[3], points[4]);
								hideItem.AddLine(points[5], points[6]);
								hideItem.AddLine(points[6], points[7]);
								hideItem.AddLine(points[10], points[11]);
							}
						}
						else
						{
							showItem.AddLine(points[1], points[2], envelopeData);
							showItem.AddLine(points[2], points[3], envelopeData);
							showItem.AddLine(points[3], points[4], envelopeData);
							showItem.AddLine(points[5], points[6], envelopeData);
							showItem.AddLine(points[6], points[7], envelopeData);
							showItem.AddLine(points[10], points[11], envelopeData);
						}
					}
					// The hidden lower edges 0-1, 4-5, 7-8, 8-9, 9-10 and 11-0 are the complement
					// of the shown set above.
					if (hideItem != null)
					{
						hideItem.AddLine(points[0], points[12]);
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[8], points[20]);
						hideItem.AddLine(points[9], points[21]);
						hideItem.AddLine(points[10], points[22]);
						hideItem.AddLine(points[0], points[1]);
						hideItem.AddLine(points[4], points[5]);
						hideItem.AddLine(points[7], points[8]);
						hideItem.AddLine(points[8], points[9]);
						hideItem.AddLine(points[9], points[10]);
						hideItem.AddLine(points[11], points[0]);
					}
					break;

				// Code 24 combines 16 and 8. It shows connectors 0, 1, 2, 4, 5 and 6 and hides 3,
				// 7, 8, 9, 10 and 11, so all twelve are added once. Five edges per loop link the
				// shown connectors, and edge 2-3 is skipped.
				case 24:
					if (showItem != null)
					{
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[4], points[16], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[0], points[1]);
								hideItem.AddLine(points[1], points[2]);
								hideItem.AddLine(points[3], points[4]);
								hideItem.AddLine(points[4], points[5]);
								hideItem.AddLine(points[5], points[6]);
							}
						}
						else
						{
							showItem.AddLine(points[0], points[1], envelopeData);
							showItem.AddLine(points[1], points[2], envelopeData);
							showItem.AddLine(points[3], points[4], envelopeData);
							showItem.AddLine(points[4], points[5], envelopeData);
							showItem.AddLine(points[5], points[6], envelopeData);
						}
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[12], points[13]);
								hideItem.AddLine(points[13], points[14]);
								hideItem.AddLine(points[15], points[16]);
								hideItem.AddLine(points[16], points[17]);
								hideItem.AddLine(points[17], points[18]);
							}
						}
						else
						{
							showItem.AddLine(points[12], points[13], envelopeData);
							showItem.AddLine(points[13], points[14], envelopeData);
							showItem.AddLine(points[15], points[16], envelopeData);
							showItem.AddLine(points[16], points[17], envelopeData);
							showItem.AddLine(points[17], points[18], envelopeData);
						}
					}
					// As in code 20, the hidden connectors do not depend on showItem.
					if (hideItem != null)
					{
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[7], points[19]);
						hideItem.AddLine(points[8], points[20]);
						hideItem.AddLine(points[9], points[21]);
						hideItem.AddLine(points[10], points[22]);
						hideItem.AddLine(points[11], points[23]);
					}
					break;

				// Code 25 is 24 + 1. It traces the lower loop, adds connector 8-20 to code 24's
				// shown set, and adds 20-21 to the chosen upper edges.
				case 25:
					if (showItem != null)
					{
						for (var i = 0; i <= 11; i++)
						{
							int j;
							if (i != 11)
							{
								j = i + 1;
							}
							else
							{
								j = 0;
							}
							if (HideShapeOfLower)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[4], points[16], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						// The six upper edges here and the six upper edges hidden below together
						// make up the whole upper loop.
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[12], points[13]);
								hideItem.AddLine(points[13], points[14]);
								hideItem.AddLine(points[15], points[16]);
								hideItem.AddLine(points[16], points[17]);
								hideItem.AddLine(points[17], points[18]);
								hideItem.AddLine(points[20], points[21]);
							}
						}
						else
						{
							showItem.AddLine(points[12], points[13], envelopeData);
							showItem.AddLine(points[13], points[14], envelopeData);
							showItem.AddLine(points[15], points[16], envelopeData);
							showItem.AddLine(points[16], points[17], envelopeData);
							showItem.AddLine(points[17], points[18], envelopeData);
							showItem.AddLine(points[20], points[21], envelopeData);
						}
					}
					// The first five lines are the connectors left over from the seven shown
					// above; the last six are the complementary upper edges.
					if (hideItem != null)
					{
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[7], points[19]);
						hideItem.AddLine(points[9], points[21]);
						hideItem.AddLine(points[10], points[22]);
						hideItem.AddLine(points[11], points[23]);
						hideItem.AddLine(points[14], points[15]);
						hideItem.AddLine(points[18], points[19]);
						hideItem.AddLine(points[19], points[20]);
						hideItem.AddLine(points[21], points[22]);
						hideItem.AddLine(points[22], points[23]);
						hideItem.AddLine(points[23], points[12]);
					}
					break;

				// Code 26 is 24 + 2. It traces the upper loop and uses code 25's seven shown
				// connectors; edge 8-9 joins the chosen lower edges.
				case 26:
					if (showItem != null)
					{
						for (var i = 12; i <= 23; i++)
						{
							int j;
							if (i != 23)
							{
								j = i + 1;
							}
							else
							{
								j = 12;
							}
							if (HideShapeOfUpper)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[4], points[16], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[0], points[1]);
								hideItem.AddLine(points[1], points[2]);
								hideItem.AddLine(points[3], points[4]);
								hideItem.AddLine(points[4], points[5]);
								hideItem.AddLine(points[5], points[6]);
								hideItem.AddLine(points[8], points[9]);
							}
						}
						else
						{
							showItem.AddLine(points[0], points[1], envelopeData);
							showItem.AddLine(points[1], points[2], envelopeData);
							showItem.AddLine(points[3], points[4], envelopeData);
							showItem.AddLine(points[4], points[5], envelopeData);
							showItem.AddLine(points[5], points[6], envelopeData);
							showItem.AddLine(points[8], points[9], envelopeData);
						}
					}
					// The lower edges hidden here, 2-3, 6-7, 7-8, 9-10, 10-11 and 11-0, complement
					// the six lower edges chosen above.
					if (hideItem != null)
					{
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[7], points[19]);
						hideItem.AddLine(points[9], points[21]);
						hideItem.AddLine(points[10], points[22]);
						hideItem.AddLine(points[11], points[23]);
						hideItem.AddLine(points[2], points[3]);
						hideItem.AddLine(points[6], points[7]);
						hideItem.AddLine(points[7], points[8]);
						hideItem.AddLine(points[9], points[10]);
						hideItem.AddLine(points[10], points[11]);
						hideItem.AddLine(points[11], points[0]);
					}
					break;

				// Code 32 mirrors code 16 on the opposite indices. It uses lower edges 7-8, 9-10
				// and 11-0, upper edges 19-20, 21-22 and 23-12, and connectors 7-19, 8-20, 11-23
				// and 0-12. Like code 16, it adds nothing when showItem is null.
				case 32:
					if (showItem != null)
					{
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[7], points[8]);
								hideItem.AddLine(points[9], points[10]);
								hideItem.AddLine(points[11], points[0]);
							}
						}
						else
						{
							showItem.AddLine(points[7], points[8], envelopeData);
							showItem.AddLine(points[9], points[10], envelopeData);
							showItem.AddLine(points[11], points[0], envelopeData);
						}
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[19], points[20]);
								hideItem.AddLine(points[21], points[22]);
								hideItem.AddLine(points[23], points[12]);
							}
						}
						else
						{
							showItem.AddLine(points[19], points[20], envelopeData);
							showItem.AddLine(points[21], points[22], envelopeData);
							showItem.AddLine(points[23], points[12], envelopeData);
						}
						// Each connector starts at an end of one of the three chosen lower edges.
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						showItem.AddLine(points[0], points[12], envelopeData);
					}
					break;

				// Code 33 is 32 + 1. It traces the lower loop and keeps code 32's four connectors
				// and three upper edges.
				case 33:
					if (showItem != null)
					{
						for (var i = 0; i <= 11; i++)
						{
							int j;
							if (i != 11)
							{
								j = i + 1;
							}
							else
							{
								j = 0;
							}
							if (HideShapeOfLower)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[19], points[20]);
								hideItem.AddLine(points[21], points[22]);
								hideItem.AddLine(points[23], points[12]);
							}
						}
						else
						{
							showItem.AddLine(points[19], points[20], envelopeData);
							showItem.AddLine(points[21], points[22], envelopeData);
							showItem.AddLine(points[23], points[12], envelopeData);
						}
					}
					// Connectors 3-15 and 4-16 and the upper edges 13-14, 15-16 and 17-18 go to
					// hideItem; these edges complement the ones chosen above.
					if (hideItem != null)
					{
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[13], points[14]);
						hideItem.AddLine(points[15], points[16]);
						hideItem.AddLine(points[17], points[18]);
					}
					break;

				// Code 34 is 32 + 2. It traces the upper loop, and the chosen lower edges 7-8,
				// 9-10 and 11-0 follow HideShapeOfLower.
				case 34:
					if (showItem != null)
					{
						for (var i = 12; i <= 23; i++)
						{
							int j;
							if (i != 23)
							{
								j = i + 1;
							}
							else
							{
								j = 12;
							}
							if (HideShapeOfUpper)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[7], points[8]);
								hideItem.AddLine(points[9], points[10]);
								hideItem.AddLine(points[11], points[0]);
							}
						}
						else
						{
							showItem.AddLine(points[7], points[8], envelopeData);
							showItem.AddLine(points[9], points[10], envelopeData);
							showItem.AddLine(points[11], points[0], envelopeData);
						}
					}
					// The hidden lower edges 1-2, 3-4 and 5-6 are the lower counterparts of code
					// 33's hidden upper edges.
					if (hideItem != null)
					{
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[1], points[2]);
						hideItem.AddLine(points[3], points[4]);
						hideItem.AddLine(points[5], points[6]);
					}
					break;

				// Code 36 combines 32 and 4. It shows connectors 0, 6, 7, 8, 10 and 11 and hides
				// 1, 2, 3, 4, 5 and 9, so every connector is added once. The chosen edges on each
				// loop link the shown ends, and 8-9 is skipped.
				case 36:
					if (showItem != null)
					{
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						showItem.AddLine(points[10], points[22], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[6], points[7]);
								hideItem.AddLine(points[7], points[8]);
								hideItem.AddLine(points[9], points[10]);
								hideItem.AddLine(points[10], points[11]);
								hideItem.AddLine(points[11], points[0]);
							}
						}
						else
						{
							showItem.AddLine(points[6], points[7], envelopeData);
							showItem.AddLine(points[7], points[8], envelopeData);
							showItem.AddLine(points[9], points[10], envelopeData);
							showItem.AddLine(points[10], points[11], envelopeData);
							showItem.AddLine(points[11], points[0], envelopeData);
						}
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[18], points[19]);
								hideItem.AddLine(points[19], points[20]);
								hideItem.AddLine(points[21], points[22]);
								hideItem.AddLine(points[22], points[23]);
								hideItem.AddLine(points[23], points[12]);
							}
						}
						else
						{
							showItem.AddLine(points[18], points[19], envelopeData);
							showItem.AddLine(points[19], points[20], envelopeData);
							showItem.AddLine(points[21], points[22], envelopeData);
							showItem.AddLine(points[22], points[23], envelopeData);
							showItem.AddLine(points[23], points[12], envelopeData);
						}
					}
					// These hidden connectors are added regardless of showItem and of both
					// HideShape flags.
					if (hideItem != null)
					{
						hideItem.AddLine(points[1], points[13]);
						hideItem.AddLine(points[2], points[14]);
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[5], points[17]);
						hideItem.AddLine(points[9], points[21]);
					}
					break;

				// Code 37 is 36 + 1. It traces the lower loop, adds connector 2-14 to code 36's
				// set, and adds upper edge 14-15 to the chosen edges.
				case 37:
					if (showItem != null)
					{
						for (var i = 0; i <= 11; i++)
						{
							int j;
							if (i != 11)
							{
								j = i + 1;
							}
							else
							{
								j = 0;
							}
							if (HideShapeOfLower)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						showItem.AddLine(points[10], points[22], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[14], points[15]);
								hideItem.AddLine(points[18], points[19]);
								hideItem.AddLine(points[19], points[20]);
								hideItem.AddLine(points[21], points[22]);
								hideItem.AddLine(points[22], points[23]);
								hideItem.AddLine(points[23], points[12]);
							}
						}
						else
						{
							showItem.AddLine(points[14], points[15], envelopeData);
							showItem.AddLine(points[18], points[19], envelopeData);
							showItem.AddLine(points[19], points[20], envelopeData);
							showItem.AddLine(points[21], points[22], envelopeData);
							showItem.AddLine(points[22], points[23], envelopeData);
							showItem.AddLine(points[23], points[12], envelopeData);
						}
					}
					// The first five lines hide the remaining connectors. The next six hide the
					// upper edges not chosen above, so the upper loop is covered exactly once.
					if (hideItem != null)
					{
						hideItem.AddLine(points[1], points[13]);
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[5], points[17]);
						hideItem.AddLine(points[9], points[21]);
						hideItem.AddLine(points[12], points[13]);
						hideItem.AddLine(points[13], points[14]);
						hideItem.AddLine(points[15], points[16]);
						hideItem.AddLine(points[16], points[17]);
						hideItem.AddLine(points[17], points[18]);
						hideItem.AddLine(points[20], points[21]);
					}
					break;

				// Code 38 is 36 + 2. It traces the upper loop with code 37's seven connectors;
				// lower edge 2-3 is added to code 36's five.
				case 38:
					if (showItem != null)
					{
						for (var i = 12; i <= 23; i++)
						{
							int j;
							if (i != 23)
							{
								j = i + 1;
							}
							else
							{
								j = 12;
							}
							if (HideShapeOfUpper)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[2], points[14], envelopeData);
						showItem.AddLine(points[6], points[18], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						showItem.AddLine(points[10], points[22], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[2], points[3]);
								hideItem.AddLine(points[6], points[7]);
								hideItem.AddLine(points[7], points[8]);
								hideItem.AddLine(points[9], points[10]);
								hideItem.AddLine(points[10], points[11]);
								hideItem.AddLine(points[11], points[0]);
							}
						}
						else
						{
							showItem.AddLine(points[2], points[3], envelopeData);
							showItem.AddLine(points[6], points[7], envelopeData);
							showItem.AddLine(points[7], points[8], envelopeData);
							showItem.AddLine(points[9], points[10], envelopeData);
							showItem.AddLine(points[10], points[11], envelopeData);
							showItem.AddLine(points[11], points[0], envelopeData);
						}
					}
					// The hidden lower edges 0-1, 1-2, 3-4, 4-5, 5-6 and 8-9 complement the six
					// chosen above.
					if (hideItem != null)
					{
						hideItem.AddLine(points[1], points[13]);
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[5], points[17]);
						hideItem.AddLine(points[9], points[21]);
						hideItem.AddLine(points[0], points[1]);
						hideItem.AddLine(points[1], points[2]);
						hideItem.AddLine(points[3], points[4]);
						hideItem.AddLine(points[4], points[5]);
						hideItem.AddLine(points[5], points[6]);
						hideItem.AddLine(points[8], points[9]);
					}
					break;

				// Code 40 combines 32 and 8. It shows connectors 0, 1, 7, 8, 9 and 11 and hides 2,
				// 3, 4, 5, 6 and 10, covering all twelve once. The edges 0-1, 7-8, 8-9, 9-10 and
				// 11-0 and their upper counterparts link the shown ends.
				case 40:
					if (showItem != null)
					{
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						showItem.AddLine(points[9], points[21], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[0], points[1]);
								hideItem.AddLine(points[7], points[8]);
								hideItem.AddLine(points[8], points[9]);
								hideItem.AddLine(points[9], points[10]);
								hideItem.AddLine(points[11], points[0]);
							}
						}
						else
						{
							showItem.AddLine(points[0], points[1], envelopeData);
							showItem.AddLine(points[7], points[8], envelopeData);
							showItem.AddLine(points[8], points[9], envelopeData);
							showItem.AddLine(points[9], points[10], envelopeData);
							showItem.AddLine(points[11], points[0], envelopeData);
						}
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[12], points[13]);
								hideItem.AddLine(points[19], points[20]);
								hideItem.AddLine(points[20], points[21]);
								hideItem.AddLine(points[21], points[22]);
								hideItem.AddLine(points[23], points[12]);
							}
						}
						else
						{
							showItem.AddLine(points[12], points[13], envelopeData);
							showItem.AddLine(points[19], points[20], envelopeData);
							showItem.AddLine(points[20], points[21], envelopeData);
							showItem.AddLine(points[21], points[22], envelopeData);
							showItem.AddLine(points[23], points[12], envelopeData);
						}
					}
					// The hidden connectors here do not depend on showItem, as in codes 20, 24 and
					// 36.
					if (hideItem != null)
					{
						hideItem.AddLine(points[2], points[14]);
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[5], points[17]);
						hideItem.AddLine(points[6], points[18]);
						hideItem.AddLine(points[10], points[22]);
					}
					break;

				// Code 41 is 40 + 1. It traces the lower loop, adds connector 5-17 to the shown
				// set, and adds upper edge 16-17 to the chosen edges.
				case 41:
					if (showItem != null)
					{
						for (var i = 0; i <= 11; i++)
						{
							int j;
							if (i != 11)
							{
								j = i + 1;
							}
							else
							{
								j = 0;
							}
							if (HideShapeOfLower)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						showItem.AddLine(points[9], points[21], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						if (HideShapeOfUpper)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[12], points[13]);
								hideItem.AddLine(points[16], points[17]);
								hideItem.AddLine(points[19], points[20]);
								hideItem.AddLine(points[20], points[21]);
								hideItem.AddLine(points[21], points[22]);
								hideItem.AddLine(points[23], points[12]);
							}
						}
						else
						{
							showItem.AddLine(points[12], points[13], envelopeData);
							showItem.AddLine(points[16], points[17], envelopeData);
							showItem.AddLine(points[19], points[20], envelopeData);
							showItem.AddLine(points[20], points[21], envelopeData);
							showItem.AddLine(points[21], points[22], envelopeData);
							showItem.AddLine(points[23], points[12], envelopeData);
						}
					}
					// The first five lines are the connectors not shown above. The rest are the
					// six upper edges left out of the chosen set, so together they cover the upper
					// loop exactly once.
					if (hideItem != null)
					{
						hideItem.AddLine(points[2], points[14]);
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[6], points[18]);
						hideItem.AddLine(points[10], points[22]);
						hideItem.AddLine(points[13], points[14]);
						hideItem.AddLine(points[14], points[15]);
						hideItem.AddLine(points[15], points[16]);
						hideItem.AddLine(points[17], points[18]);
						hideItem.AddLine(points[18], points[19]);
						hideItem.AddLine(points[22], points[23]);
					}
					break;

				// Code 42 is 40 + 2. It traces the upper loop with code 41's connectors; lower
				// edge 4-5 joins code 40's five lower edges.
				case 42:
					if (showItem != null)
					{
						for (var i = 12; i <= 23; i++)
						{
							int j;
							if (i != 23)
							{
								j = i + 1;
							}
							else
							{
								j = 12;
							}
							if (HideShapeOfUpper)
							{
								if (hideItem != null)
									hideItem.AddLine(points[i], points[j]);
							}
							else
							{
								showItem.AddLine(points[i], points[j], envelopeData);
							}
						}
						showItem.AddLine(points[0], points[12], envelopeData);
						showItem.AddLine(points[1], points[13], envelopeData);
						showItem.AddLine(points[5], points[17], envelopeData);
						showItem.AddLine(points[7], points[19], envelopeData);
						showItem.AddLine(points[8], points[20], envelopeData);
						showItem.AddLine(points[9], points[21], envelopeData);
						showItem.AddLine(points[11], points[23], envelopeData);
						if (HideShapeOfLower)
						{
							if (hideItem != null)
							{
								hideItem.AddLine(points[0], points[1]);
								hideItem.AddLine(points[4], points[5]);
								hideItem.AddLine(points[7], points[8]);
								hideItem.AddLine(points[8], points[9]);
								hideItem.AddLine(points[9], points[10]);
								hideItem.AddLine(points[11], points[0]);
							}
						}
						else
						{
							showItem.AddLine(points[0], points[1], envelopeData);
							showItem.AddLine(points[4], points[5], envelopeData);
							showItem.AddLine(points[7], points[8], envelopeData);
							showItem.AddLine(points[8], points[9], envelopeData);
							showItem.AddLine(points[9], points[10], envelopeData);
							showItem.AddLine(points[11], points[0], envelopeData);
						}
					}
					// The hidden lower edges 1-2, 2-3, 3-4, 5-6, 6-7 and 10-11 complement the six
					// lower edges chosen above.
					if (hideItem != null)
					{
						hideItem.AddLine(points[2], points[14]);
						hideItem.AddLine(points[3], points[15]);
						hideItem.AddLine(points[4], points[16]);
						hideItem.AddLine(points[6], points[18]);
						hideItem.AddLine(points[10], points[22]);
						hideItem.AddLine(points[1], points[2]);
						hideItem.AddLine(points[2], points[3]);
						hideItem.AddLine(points[3], points[4]);
						hideItem.AddLine(points[5], points[6]);
						hideItem.AddLine(points[6], points[7]);
						hideItem.AddLine(points[10], points[11]);
					}
					break;
			}
		}
	}
}
