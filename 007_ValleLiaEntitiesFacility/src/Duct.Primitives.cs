/*
 * Builds the drawing primitives for one duct segment between its two chained end items (1 and 2)
 * on a given drawing surface. GetPrimitives first handles the short cases: single-line depiction,
 * missing parts or ends, vertical necks, and zero-length or mismatched inverted routes. Otherwise
 * it asks GetPrimitives_RouteAreaDivisionInformation to split the route into clip segments, zone
 * colours, hide areas and per-segment part flags. It then adds, in order: overlap and aperture
 * cross marks, end flanges, duct bodies per clip segment or per gap between hide areas, section
 * marks, a flow mark and hide marks. Every piece is stored in one keyed Primitives collection,
 * with keys carrying S, E or a piece number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Color = System.Drawing.Color;

namespace ValleLia.Entities.Facility
{
	public partial class Duct : FacilityEntity, IMeasure, IMeasureWHNotation, IRoute, IReverse, IModifyOnAxis, IShowSectionMark, IDordeNoExport,IIFCExportInsulationThickness
	{
		#region Routingファンクション@ファンクション

		/// <summary>
		/// コネクション情報を受け取って、プリミティブ図形を返します。
		/// </summary>
		public Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode, [MarshalAs(UnmanagedType.U1)] bool clipCheck, ref bool clipped, [MarshalAs(UnmanagedType.U1)] bool alwaysDouble)
		{
			double radius = 0.0;
			double diameter = 0.0;
			double dim = 0.0;
			ZoneLines zoneLines = null;
			HideAreaList hideAreaList = null;
			ViewportClipBox.ClipLineResultList clipLineResultList = null;
			List<Color> colors = null;
			List<int> partIndexs = null;
			Primitives.Primitives primitives = new Primitives.Primitives();
			
			// In single-line depiction the duct body is not drawn unless alwaysDouble forces the
			// double-line form. Only a neck on a NeckRou surface leaves a trace: a dummy point at
			// end 1.
			bool canHideMark = canSingleDepiction(drawingSurface);
			if (canHideMark && !alwaysDouble)
			{
				ChainedItem chainedItem = GetChainedItem(1);
				if (drawingSurface.Type == DrawingSurfaceType.NeckRou && IsNeck() && chainedItem != null)
				{
					primitives.Add("point", GetDummyPointPrimitive(chainedItem.Point));
				}
				
				// Keeps this instance reachable until the primitives are returned.
				GC.KeepAlive(this);
				return primitives;
			}

			// With no parts item, or one with no parts and no property data, control drops to the
			// question-mark primitives at the end.
			PartsItem partsItem = GetPartsItem();
			if (partsItem != null)
			{
				if (partsItem.Parts.Count != 0 || !partsItem.IsEmptyPropertyDatas())
				{
					ChainedItem sChainedItem = GetChainedItem(1);
					ChainedItem eChainedItem = GetChainedItem(2);
					// Both ends are needed to define the route line. If either is missing, the
					// question-mark primitives are returned instead.
					if (sChainedItem != null && eChainedItem != null)
					{
						// The view's Z axis is mapped back into model coordinates. It is the
						// reference for parallel tests, hide mark points and section marks below.
						Point zVector = Point.ZVector * drawingSurface.TransformReverseMatrix;
						
						// A vertical neck gets only a dummy point and, unless single depiction is
						// possible, a dummy rectangle. They sit at end 2 when end 1 is the
						// connected end, otherwise at end 1. An inverted route starts from the
						// overlap cross primitives.
						if (IsVerticalNeck(drawingSurface, sChainedItem, eChainedItem))
						{
							if (IsInversionRoute())
							{
								primitives = GetOverLapCrossPrimitives(drawingSurface);
							}
							
							if (sChainedItem.ConnectEnd)
							{
								primitives.Add("point", GetDummyPointPrimitive(eChainedItem.Point));
								if (!canHideMark)
								{
									primitives.Add("rectangle", GetDummyRectanglePrimitive(eChainedItem));
								}
							}
							else
							{
								primitives.Add("point", GetDummyPointPrimitive(sChainedItem.Point));
								if (!canHideMark)
								{
									primitives.Add("rectangle", GetDummyRectanglePrimitive(sChainedItem));
								}
							}
							
							GC.KeepAlive(this);
							return primitives;
						}
						
						Line line = new Line(sChainedItem.Point, eChainedItem.Point);
						Line routeLine = new Line(sChainedItem.Point, eChainedItem.Point);
						zoneLines = null;
						hideAreaList = null;
						clipLineResultList = null;
						bool porCon = false;
						colors = null;
						partIndexs = null;
						// Fills the clip segments, porCon, zone lines, hide areas, per-segment
						// colours and per-segment part flags in one call. On failure nothing has
						// been added yet, so an empty collection is returned.
						if (!GetPrimitives_RouteAreaDivisionInformation(drawingSurface, routeLine, clipCheck, ref clipLineResultList, ref porCon, ref clipped, ref zoneLines, ref hideAreaList, ref colors, ref partIndexs))
						{
							return primitives;
						}

						//ルート色割を考慮しつつ各節点の色を求める
						Color sColor = default(Color);
						if (zoneLines != null)
						{
							Color checkModeUnsetEntity = Application.SystemColors.CheckModeUnsetEntity;
							sColor = zoneLines.GetColor(sChainedItem.Point, checkModeUnsetEntity);
						}

						//ルート色割を考慮しつつ各節点の色を求める
						Color eColor = default(Color);
						if (zoneLines != null)
						{
							Color checkModeUnsetEntity2 = Application.SystemColors.CheckModeUnsetEntity;
							eColor = zoneLines.GetColor(eChainedItem.Point, checkModeUnsetEntity2);
						}

						// The full drawing runs only for a non-zero-length route that is either
						// not inverted or has both ends with the same ConnectEnd value. All other
						// cases fall through to the single point primitive further down.
						if (!global::ValleLia.Math.Calc.IsNearZero(line.Length()) && (!IsInversionRoute() || sChainedItem.ConnectEnd == eChainedItem.ConnectEnd))
						{
							// If the start item cannot display a hide mark, hide marks are still
							// enabled but flagged as partial. So inside this branch canHideMark
							// always ends up true, and the hide-mark step at the end always runs.
							canHideMark = sChainedItem.canDispHideMark(zVector);
							bool partialHideMark = false;
							if (!canHideMark)
							{
								canHideMark = true;
								partialHideMark = true;
							}
							
							// Inverted routes, and minimum-length ducts outside SpaceDetail mode
							// that are not necks, start from the overlap cross primitives. For
							// minimum-length ducts this also requires the viewport flange type to
							// be other than Flange0 when the flange property is enabled.
							if (IsInversionRoute())
							{
								primitives = GetOverLapCrossPrimitives(drawingSurface);
							}
							else if (IsMinimumLengthDuct() && drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.SpaceDetail && !IsNeck() && (!EnablePropertyFlangeType || get_FlangeType(drawingSurface.ViewportID) != FlangeTypeFlag.Flange0))
							{
								primitives = GetOverLapCrossPrimitives(drawingSurface);
							}
							
							// The start end counts as visible when some clip segment has SW 0 or
							// 2, and the end end when some segment has SW 0 or 1. The same SW test
							// is used for the flanges below.
							bool sVisible = clipLineResultList.ContainsSW(0) || clipLineResultList.ContainsSW(2);
							bool eVisible = clipLineResultList.ContainsSW(0) || clipLineResultList.ContainsSW(1);
							Primitives.Primitives crossMarks = GetCheckApertureCrossMarkPrimitives(drawingSurface, sVisible, eVisible, line, sColor, eColor);
							
							foreach (string key in crossMarks.Keys)
							{
								primitives.Add(key, crossMarks[key]);
							}
							
							// Noted plan surfaces always use Flange3, whatever the viewport
							// setting. The flange radius taken from end 1 serves as the default
							// end dimension and as the length threshold for the flange checks
							// later.
							FlangeTypeFlag flangeTypeFlag = ((drawingSurface.Type == DrawingSurfaceType.PlanNoted) ? FlangeTypeFlag.Flange3 : get_FlangeType(drawingSurface.ViewportID));
							GetFlangeSize(get_ChainedItem(1), ref radius, ref diameter, ref dim);
							double sDim = radius;
							double eDim = radius;
							bool sFlagFlange = true;
							bool eFlagFlange = true;
							bool sCheck = false;
							bool eCheck = false;
							GetFlangeDesignFlag(sChainedItem, eChainedItem, flangeTypeFlag, ref sDim, ref eDim, ref sFlagFlange, ref eFlagFlange, ref sCheck, ref eCheck);
							bool sParallel = false;
							bool eParallel = false;
							// Outside the three plan types, and only when both end vectors pass
							// the parallel test against the view axis, each end vector flagged
							// parallel is reversed. It is written back to its chained item so that
							// Flange.Create below sees the flipped direction.
							if (drawingSurface.Type != DrawingSurfaceType.PlanNoted && drawingSurface.Type != DrawingSurfaceType.PlanFitOnly && drawingSurface.Type != DrawingSurfaceType.PlanFab && sChainedItem.Vector.IsParallel(zVector, ref sParallel) && eChainedItem.Vector.IsParallel(zVector, ref eParallel))
							{
								Point vector = default(Point);
								if (sParallel)
								{
									vector = sChainedItem.Vector;
									vector.Reverse();
									sChainedItem.Vector = vector;
								}
								if (eParallel)
								{
									vector = eChainedItem.Vector;
									vector.Reverse();
									eChainedItem.Vector = vector;
								}
							}
							
							Primitives.Primitives sFlanges = null;
							Primitives.Primitives eFlanges = null;
							// A flange is created only for an end that is visible and that
							// GetFlangeDesignFlag left enabled. If that end point lies in a hide
							// area, every flange piece is switched to hide-area mode.
							if (clipLineResultList.ContainsSW(0) || clipLineResultList.ContainsSW(2))
							{
								if (sFlagFlange)
								{
									sFlanges = Flange.Create(this, sChainedItem, drawingSurface);
									if (hideAreaList != null && hideAreaList.IsHide(line.S))
									{
										foreach (string key2 in sFlanges.Keys)
										{
											SetHideAreaMode(sFlanges[key2]);
										}
									}
								}
							}
							if (clipLineResultList.ContainsSW(0) || clipLineResultList.ContainsSW(1))
							{
								if (eFlagFlange)
								{
									eFlanges = Flange.Create(this, eChainedItem, drawingSurface);
									if (hideAreaList != null && hideAreaList.IsHide(line.E))
									{
										foreach (string key3 in eFlanges.Keys)
										{
											SetHideAreaMode(eFlanges[key3]);
										}
									}
								}
							}
							
							// Without hide areas the start flange is always eligible. With them,
							// both the start point and the point one radius along the route must
							// lie on a visible clip segment.
							bool sFlangeShown = hideAreaList == null || (clipLineResultList.IsOnLine(line.S) && clipLineResultList.IsOnLine(line.S + line.Vector * radius));
							if (sFlangeShown && sFlanges != null && sFlanges.Count > 0)
							{
								foreach (string key4 in sFlanges.Keys)
								{
									Primitive flange = sFlanges[key4];
									if (!sColor.IsEmpty)
									{
										flange.SetPenColor(sColor);
										flange.SetCGColor(sColor);
									}
									// The T16 flag adds the duct hatch to each flange piece.
									if (T16)
									{
										SetT16HatchDuct(flange, drawingSurface);
									}
									primitives.Add("FlangeS" + key4, flange);
								}
							}
							
							bool eFlangeShown = hideAreaList == null || (clipLineResultList.IsOnLine(line.E) && clipLineResultList.IsOnLine(line.E - line.Vector * radius));
							if (eFlangeShown && eFlanges != null && eFlanges.Count > 0)
							{
								foreach (string key5 in eFlanges.Keys)
								{
									Primitive flange2 = eFlanges[key5];
									if (!eColor.IsEmpty)
									{
										flange2.SetPenColor(eColor);
										flange2.SetCGColor(eColor);
									}
									if (T16)
									{
										SetT16HatchDuct(flange2, drawingSurface);
									}
									primitives.Add("FlangeE" + key5, flange2);
								}
							}
							
							bool eFlangeAdded = false;
							bool sFlangeAdded = false;
							int pieceNo = 0;
							// When the flange design step did not set a start check and some
							// segment has SW 1 or 3, the start check takes the porCon value. The
							// end check likewise uses SW 2 or 3.
							if (!sCheck && (clipLineResultList.ContainsSW(1) || clipLineResultList.ContainsSW(3)))
							{
								sCheck = porCon;
							}
							if (!eCheck && (clipLineResultList.ContainsSW(2) || clipLineResultList.ContainsSW(3)))
							{
								eCheck = porCon;
							}
							// One duct body is built per clip segment. When there are no hide
							// areas, this loop also adds deferred flanges and per-segment hide
							// marks at the clip points.
							for (int i = 0; i < clipLineResultList.Count; i++)
							{
								ViewportClipBox.ClipLineResult clipLineResult = clipLineResultList[i];
								Line ductLine = new Line(clipLineResult.S, clipLineResult.E);
								if (hideAreaList == null)
								{
									int sw = clipLineResult.SW;
									if (sw == 1 || sw == 3)
									{
										// The end flanges are added at most once, from the first
										// SW 1 or 3 segment longer than the flange radius,
										// recoloured with the end colour.
										if (!eFlangeAdded)
										{
											Line clipLine = clipLineResult.Line;
											if (clipLine.Length() > radius)
											{
												if (eFlanges != null && eFlanges.Count > 0)
												{
													foreach (string key6 in eFlanges.Keys)
													{
														if (!eColor.IsEmpty)
														{
															eFlanges[key6].SetPenColor(eColor);
															eFlanges[key6].SetCGColor(eColor);
														}
														primitives.Add("FlangeE" + key6, eFlanges[key6]);
													}
												}
												eFlangeAdded = true;
											}
										}
										// Hide marks at a clip start need porCon and, when part
										// flags exist, bit 1 of this segment's flag. The duct
										// body's start is then pulled back to the hide-mark point,
										// and the marks take this segment's colour, or the end
										// colour when there is no colour list. The S plus index
										// suffix keeps keys distinct per segment.
										if (porCon && (partIndexs == null || (i < partIndexs.Count && (partIndexs[i] & 1) != 0)))
										{
											ductLine.S = sChainedItem.GetHideMarkPoint(zVector, clipLineResult.S, 0.0, false);
											Primitives.Primitives primitivesDuctHideMarks = GetPrimitivesDuctHideMarks(drawingSurface, clipLineResult.S, partialHideMark);
											if (primitivesDuctHideMarks != null)
											{
												foreach (string key7 in primitivesDuctHideMarks.Keys)
												{
													if (colors != null)
													{
														Color color = colors[i];
														primitivesDuctHideMarks[key7].SetPenColor(color);
														Color color2 = colors[i];
														primitivesDuctHideMarks[key7].SetCGColor(color2);
													}
													else if (!eColor.IsEmpty)
													{
														primitivesDuctHideMarks[key7].SetPenColor(eColor);
														primitivesDuctHideMarks[key7].SetCGColor(eColor);
													}
													if (T16)
													{
														SetT16HatchDuct(primitivesDuctHideMarks[key7], drawingSurface);
													}
													primitives.Add(key7 + "S" + i, primitivesDuctHideMarks[key7]);
												}
											}
										}
									}
									sw = clipLineResult.SW;
									if (sw == 2 || sw == 3)
									{
										if (!sFlangeAdded)
										{
											Line clipLine2 = clipLineResult.Line;
											if (clipLine2.Length() > radius)
											{
												if (sFlanges != null && sFlanges.Count > 0)
												{
													foreach (string key8 in sFlanges.Keys)
													{
														if (!sColor.IsEmpty)
														{
															sFlanges[key8].SetPenColor(sColor);
															sFlanges[key8].SetCGColor(sColor);
														}
														primitives.Add("FlangeS" + key8, sFlanges[key8]);
													}
												}
												sFlangeAdded = true;
											}
										}
										// Mirror of the start case: bit 2 of the part flag gates
										// hide marks at the clip end. The body's end moves to the
										// end item's hide-mark point, and the start colour is the
										// fallback.
										if (porCon && (partIndexs == null || (i < partIndexs.Count && (partIndexs[i] & 2) != 0)))
										{
											ductLine.E = eChainedItem.GetHideMarkPoint(zVector, clipLineResult.E, 0.0, false);
											Primitives.Primitives primitivesDuctHideMarks2 = GetPrimitivesDuctHideMarks(drawingSurface, clipLineResult.E, partialHideMark);
											if (primitivesDuctHideMarks2 != null)
											{
												foreach (string key9 in primitivesDuctHideMarks2.Keys)
												{
													if (colors != null)
													{
														Color color3 = colors[i];
														primitivesDuctHideMarks2[key9].SetPenColor(color3);
														Color color4 = colors[i];
														primitivesDuctHideMarks2[key9].SetCGColor(color4);
													}
													else if (!sColor.IsEmpty)
													{
														primitivesDuctHideMarks2[key9].SetPenColor(sColor);
														primitivesDuctHideMarks2[key9].SetCGColor(sColor);
													}
													if (T16)
													{
														SetT16HatchDuct(primitivesDuctHideMarks2[key9], drawingSurface);
													}
													primitives.Add(key9 + "E" + i, primitivesDuctHideMarks2[key9]);
												}
											}
										}
									}
								}
								Point lineVector = line.Vector;
								Point ductVector = ductLine.Vector;
								// Segments whose direction no longer runs along the route are
								// skipped, for example when a moved hide-mark point made them zero
								// length or reversed.
								if (ductVector.ComponentsOfVector(lineVector) <= 0.0)
								{
									continue;
								}
								int switchValue = clipLineResult.SW;
								bool isS = switchValue == 0 || switchValue == 2;
								bool isE = switchValue == 0 || switchValue == 1;
								// A segment containing the start end uses the start check for its
								// lower face, and any other segment uses porCon; the upper face
								// works the same way. Hide areas and division points at a segment
								// end clear these flags.
								bool lowerFlag = isS ? sCheck : porCon;
								bool upperFlag = isE ? eCheck : porCon;
								if (hideAreaList != null)
								{
									lowerFlag = false;
									upperFlag = false;
								}
								if (clipLineResult.DivS)
								{
									lowerFlag = false;
								}
								if (clipLineResult.DivE)
								{
									upperFlag = false;
								}
								// Key suffix example: segments with SW 2, 3, 3, 1 give "ductS",
								// "duct1", "duct2", "ductE". A segment with SW 0 holds both ends
								// and gets plain "duct".
								string text = "";
								if (isS)
								{
									if (!isE)
									{
										text = "S";
									}
								}
								else if (isE)
								{
									text = "E";
								}
								else
								{
									pieceNo = pieceNo + 1;
									text = pieceNo.ToString();
								}
								// The body is laid along the route direction from the segment
								// start with the segment's length; YVector fixes its orientation.
								Primitive primitiveDuct = GetPrimitiveDuct(ductLine.S, ductLine.Length(), line.Vector, YVector, lowerFlag, upperFlag, drawingSurface);
								if (hideAreaList != null)
								{
									primitives.Add("ductHide" + text, primitiveDuct);
									SetHideAreaMode(primitiveDuct);
								}
								else
								{
									// For a cube body, an end face is hidden when its flag is set
									// or the segment ends at a division point.
									Primitives.Cube cube = primitiveDuct as Primitives.Cube;
									if (cube != null)
									{
										cube.HideShapeOfLower = lowerFlag || clipLineResult.DivS;
										cube.HideShapeOfUpper = upperFlag || clipLineResult.DivE;
										primitiveDuct = cube;
									}
									if (colors != null)
									{
										Color color5 = colors[i];
										primitiveDuct.SetPenColor(color5);
										Color color6 = colors[i];
										primitiveDuct.SetCGColor(color6);
									}
									primitives.Add("duct" + text, primitiveDuct);
								}
							}
							// With hide areas, the route is redrawn as the gaps between them. The
							// first gap runs from the route start to the first area, each middle
							// gap lies between consecutive areas, and the last runs from the last
							// area to the route end. Two areas give three candidate gaps, and
							// zero-length gaps are skipped.
							if (hideAreaList != null)
							{
								int hidePieceNo = 0;
								for (int j = 0; j < clipLineResultList.Count; j++)
								{
									ViewportClipBox.ClipLineResult clipLineResult = clipLineResultList[j];
									// An end counts as connected when the first area starts, or
									// the last area ends, at that route end, or when the matching
									// check flag is set.
									bool sConnect = hideAreaList[0].S.IsNear(line.S) || sCheck;
									bool eConnect = hideAreaList[hideAreaList.Count - 1].E.IsNear(line.E) || eCheck;
									for (int k = 0; k <= hideAreaList.Count; k++)
									{
										Line areaLine;
										if (k == hideAreaList.Count)
										{
											areaLine = new Line(hideAreaList[k - 1].E, line.E);
										}
										else if (k == 0)
										{
											areaLine = new Line(line.S, hideAreaList[0].S);
										}
										else
										{
											areaLine = new Line(hideAreaList[k - 1].E, hideAreaList[k].S);
										}
										if (!global::ValleLia.Math.Calc.IsNearZero(areaLine.Length()))
										{
											int switchValue = clipLineResult.SW;
											bool isS = (switchValue == 0 || switchValue == 2) && areaLine.S.IsNear(line.S);
											bool isE = (switchValue == 0 || switchValue == 1) && areaLine.E.IsNear(line.E);
											// Faces not at a route end default to hidden.
											bool lowerFlag = isS ? sConnect : true;
											bool upperFlag = isE ? eConnect : true;
											Line clipLine = clipLineResult.Line;
											// GetPrimitivesClipMarks may adjust the gap line and
											// both face flags. A gap is drawn only when it returns
											// true.
											if (GetPrimitivesClipMarks(primitives, ref areaLine, clipLine, sChainedItem, eChainedItem, ref lowerFlag, ref upperFlag, porCon, j, drawingSurface, zVector, colors, partIndexs, partialHideMark))
											{
												string text = "";
												if (isS)
												{
													if (!isE)
													{
														text = "S";
													}
												}
												else if (isE)
												{
													text = "E";
												}
												else
												{
													hidePieceNo = hidePieceNo + 1;
													text = hidePieceNo.ToString();
												}
												Primitive primitiveDuct2 = GetPrimitiveDuct(areaLine.S, areaLine.Length(), line.Vector, YVector, lowerFlag, upperFlag, drawingSurface);
												Primitives.Cube cube = primitiveDuct2 as Primitives.Cube;
												if (cube != null)
												{
													cube.HideShapeOfLower = lowerFlag || clipLineResult.DivS;
													cube.HideShapeOfUpper = upperFlag || clipLineResult.DivE;
													primitiveDuct2 = cube;
												}
												if (colors != null)
												{
													Color color7 = colors[j];
													primitiveDuct2.SetPenColor(color7);
													Color color8 = colors[j];
													primitiveDuct2.SetCGColor(color8);
												}
												primitives.Add("duct" + text, primitiveDuct2);
											}
										}
									}
								}
							}
							// Section marks are drawn only for non-neck ducts, at ends whose
							// vector equals the unit view direction and which IsDispSectionMark
							// accepts.
							if (!IsNeck())
							{
								Point sectionVector = Point.ZVector;
								sectionVector *= drawingSurface.TransformReverseMatrix;
								sectionVector = sectionVector.UnitVector();
								foreach (ChainedItem value in items.Dictionary.Values)
								{
									bool connectEnd = false;
									if (global::ValleLia.Math.Calc.IsNearZero(value.Vector.Distance(sectionVector)) && IsDispSectionMark(drawingSurface, value, ref connectEnd))
									{
										bool clippedEnd = false;
										ChainedItem sectionItem = value;
										ChainedItem chainedItem;
										// When the first segment's SW has bit 1 set, end 1's mark
										// moves to that segment's start. When the last segment's
										// SW has bit 2 set, end 2's mark moves to that segment's
										// end. Each moved mark is placed on a copy marked as
										// connected, leaving the stored item unchanged.
										if (clipLineResultList != null && clipLineResultList.Count > 0)
										{
											if (value.No == 1 && (clipLineResultList[0].SW & 1) != 0)
											{
												chainedItem = new ChainedItem();
												chainedItem.Copy(value);
												sectionItem = chainedItem;
												chainedItem.Point = clipLineResultList[0].S;
												chainedItem.ConnectEnd = true;
												clippedEnd = true;
											}
											else if (value.No == 2 && (clipLineResultList[clipLineResultList.Count - 1].SW & 2) != 0)
											{
												chainedItem = new ChainedItem();
												chainedItem.Copy(value);
												sectionItem = chainedItem;
												chainedItem.Point = clipLineResultList[clipLineResultList.Count - 1].E;
												chainedItem.ConnectEnd = true;
												clippedEnd = true;
											}
										}
										// An end reported as connected, but not already moved to a
										// clip point, is also copied and marked connected before
										// the mark is built.
										if (connectEnd && !clippedEnd)
										{
											chainedItem = new ChainedItem();
											chainedItem.Copy(value);
											sectionItem = chainedItem;
											chainedItem.ConnectEnd = true;
										}
										Primitives.Primitives primitivesSectionMark = GetPrimitivesSectionMark(GetSectionMarkType(), sectionItem, drawingSurface);
										if (primitivesSectionMark != null)
										{
											Color color9 = default(Color);
											// Marks at end 1 take the start colour, and marks at
											// end 2 the end colour. Other item numbers leave the
											// colour empty.
											switch (value.No)
											{
											case 1:
												color9 = sColor;
												break;
											case 2:
												color9 = eColor;
												break;
											}
											foreach (string key10 in primitivesSectionMark.Keys)
											{
												if (!color9.IsEmpty)
												{
													primitivesSectionMark[key10].SetPenColor(color9);
													primitivesSectionMark[key10].SetCGColor(color9);
												}
												primitives.Add("SectionMark" + value.No + key10, primitivesSectionMark[key10]);
											}
										}
									}
								}
							}
							// The flow mark is shown only when the surface needs flow, the type is
							// not one of the three plan types, the duct displays flow, and the
							// route midpoint is neither hidden nor off the visible segments.
							if (drawingSurface.IsNeedFlow && drawingSurface.Type != DrawingSurfaceType.PlanNoted && drawingSurface.Type != DrawingSurfaceType.PlanFitOnly && drawingSurface.Type != DrawingSurfaceType.PlanFab && IsFlowDisp())
							{
								bool isFlow = hideAreaList == null || !hideAreaList.IsHide(line.Middle);
								if (isFlow && !clipLineResultList.ContainsSW(0))
								{
									isFlow = clipLineResultList.IsOnLine(line.Middle);
								}
								if (isFlow)
								{
									ExpandRouteInfo expandRouteInfo = GetExpandRouteInfo();
									if (expandRouteInfo != null)
									{
										// A zero length becomes 1 so the flow line is not
										// degenerate. The line is centred on the expand point: L =
										// 200 spans from Point − 100·UpperVector to Point +
										// 100·UpperVector.
										if (global::ValleLia.Math.Calc.IsNearZero(expandRouteInfo.L))
										{
											expandRouteInfo.L = 1.0;
										}
										Point upper = expandRouteInfo.Point + expandRouteInfo.UpperVector * expandRouteInfo.L / 2.0;
										Point lower = expandRouteInfo.Point - expandRouteInfo.UpperVector * expandRouteInfo.L / 2.0;
										Line flowLine = new Line(lower, upper);
										Primitives.Primitives flowPrimitives = GetFlowDispPrimitive(flowLine, drawingSurface);
										if (flowPrimitives != null)
										{
											Color flowColor = default(Color);
											if (zoneLines != null)
											{
												Color checkModeUnsetEntity3 = Application.SystemColors.CheckModeUnsetEntity;
												flowColor = zoneLines.GetColor(expandRouteInfo.Point, checkModeUnsetEntity3);
											}
											foreach (string key11 in flowPrimitives.Keys)
											{
												if (!flowColor.IsEmpty)
												{
													flowPrimitives[key11].SetPenColor(flowColor);
													flowPrimitives[key11].SetCGColor(flowColor);
												}
												primitives.Add(key11, flowPrimitives[key11]);
											}
										}
									}
								}
							}
							if (canHideMark)
							{
								Primitives.Primitives hideMarks;
								// If some segment has SW 0 and check mode is off, the whole-duct
								// hide-mark overload is used. Otherwise the per-segment overload
								// takes the clip results, colours and hide areas.
								if (clipLineResultList.ContainsSW(0) && !CheckMode)
								{
									hideMarks = GetPrimitivesDuctHideMarks(drawingSurface, partialHideMark);
								}
								else
								{
									hideMarks = GetPrimitivesDuctHideMarks(drawingSurface, clipLineResultList, colors, hideAreaList, partialHideMark);
								}
								if (hideMarks != null)
								{
									// Only partial hide marks receive the T16 hatch here.
									if (partialHideMark && T16)
									{
										foreach (Primitive value2 in hideMarks.Values)
										{
											SetT16HatchDuct(value2, drawingSurface);
										}
									}
									foreach (string key12 in hideMarks.Keys)
									{
										primitives.Add(key12, hideMarks[key12]);
									}
								}
							}

							GC.KeepAlive(this);
							return primitives;
						}

						// Zero-length or mismatched inverted routes are drawn as one point: at end
						// 1, or at end 2 when end 1 is the connected end. It is marked
						// HideShowPart.
						Primitives.Point pointPrimitive = new Primitives.Point();
						pointPrimitive.Location = sChainedItem.Point;
						if (sChainedItem.ConnectEnd)
						{
							pointPrimitive.Location = eChainedItem.Point;
						}
						pointPrimitive.Type = default(PointMark.Type);
						pointPrimitive.PenWidth = 1;
						pointPrimitive.HideShowPart = true;
						if (!sColor.IsEmpty)
						{
							pointPrimitive.SetPenColor(sColor);
							pointPrimitive.SetCGColor(sColor);
						}
						primitives.Add("point", pointPrimitive);
						if (!IsNeck())
						{
							Point viewVector = Point.ZVector;
							viewVector *= drawingSurface.TransformReverseMatrix;
							viewVector = viewVector.UnitVector();
							ChainedItem markItem = null;
							// End 1 is tested first. A section mark is placed at the point
							// primitive's location using a copy of whichever end faces the view,
							// coloured by the zone colour there.
							if (global::ValleLia.Math.Calc.IsNearZero(sChainedItem.Vector.Distance(viewVector)))
							{
								markItem = new ChainedItem();
								markItem.Copy(sChainedItem);
							}
							else if (global::ValleLia.Math.Calc.IsNearZero(eChainedItem.Vector.Distance(viewVector)))
							{
								markItem = new ChainedItem();
								markItem.Copy(eChainedItem);
							}
							if (markItem != null)
							{
								markItem.Point = pointPrimitive.Location;
								Primitives.Primitives sectionMarks = GetPrimitivesSectionMark(GetSectionMarkType(), markItem, drawingSurface);
								Color markColor = default(Color);
								if (zoneLines != null)
								{
									Color checkModeUnsetEntity4 = Application.SystemColors.CheckModeUnsetEntity;
									markColor = zoneLines.GetColor(markItem.Point, checkModeUnsetEntity4);
								}
								if (sectionMarks != null)
								{
									foreach (string key13 in sectionMarks.Keys)
									{
										if (!markColor.IsEmpty)
										{
											sectionMarks[key13].SetPenColor(markColor);
											sectionMarks[key13].SetCGColor(markColor);
										}
										primitives.Add("SectionMark" + markItem.No + key13, sectionMarks[key13]);
									}
								}
							}
						}

						GC.KeepAlive(this);
						return primitives;
					}
					return GetQuestionPrimitives(drawingSurface);
				}
			}
			
			GC.KeepAlive(this);
			return GetQuestionPrimitives(drawingSurface);
		}
		#endregion

	}
}
