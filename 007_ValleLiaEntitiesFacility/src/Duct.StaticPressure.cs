/*
 * Builds the static-pressure rows for one duct on a flow path and appends them, as
 * StaticPressureResult entries, to the caller's results. The duct's centre line is oriented first.
 * Then the wedge-branch list from GetWedgedList is trimmed to the span between beforeNode and
 * nextNode. That list decides whether the duct is one straight run or is split into segments at
 * each junction, with merge and branch rows at those junctions. A Chamber at either neighbouring
 * junction adds a contraction or expansion row. Loss coefficients come from named lookup tables,
 * keyed by ratios of volume, velocity or area, and rows are appended in flow order: inbound merge,
 * upstream chamber, duct runs and junctions, outbound branch, downstream chamber.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;   //Debug
using System.Linq;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    ///<summary>
    ///ダクト
    ///</summary>
    public partial class Duct : FacilityEntity, IMeasure, IMeasureWHNotation, IRoute, IReverse, IModifyOnAxis, IShowSectionMark,
		IDordeNoExport, IIFCExportInsulationThickness
    {
		#region IDordeNoインタフェース SPIDER_PLUSのExcelシート出力
		///<summary>
		///静圧計算結果取得
		///</summary>
		///<param name="node">接続情報</param>
		///<param name="reverseFlow">反流れ判定</param>
		///<param name="results">ResultsSP</param>
		///<returns>
		///true:正常終了,false:異常
		///</returns>
		public override bool GetStaticPressureResults(ContainerNode node, ContainerNode beforeNode, ContainerNode nextNode, bool reverseFlow
			, ValleLia.Tools.StaticPressureResults results)
		{
			// The base call fills shared fields first. Its return value is ignored, and every path
			// of this override ends by returning true.
			base.GetStaticPressureResults(node, beforeNode, nextNode, reverseFlow, results);

			// This is provisional and becomes HPipesWedged below when the duct has any wedge
			// branch.
			results.ObjectType = ValleLia.Tools.StaticPressureResults.ObjectTypes.HPipe;

			StaticPressureResult result;
            // Read once with a default of true. It chooses between circular-equivalent velocities
            // (AirCircleVelocity, or GetAirVelocity with true) and rectangular-section ones for
            // every row added here.
            bool useCircleWind = Application.Settings.GetBoolean("StaticSettings.Facility.Calculation.UseCircleSize", true);
			
			// The rubber-band line starts as the duct's own movement line. Each end is then moved
			// to the origin of the parent or first-branch main node when one exists, so row
			// endpoints sit on the connected items.
			Line line = node.Movement.GetLine();
			if (node.Parent != null) {
				line.S = node.Parent.GetMainNode().Movement.OrignPoint;
			}
			if (node.get_Branch(0) != null) {
				line.E = node.get_Branch(0).GetMainNode().Movement.OrignPoint;
			}
			// Flips the line when nextNode is on port 1, or on port 0 while reverseFlow is set, so
			// that line.S ends up on the beforeNode side, which later rows use as their start.
			int no = node.GetPortNo(nextNode);
			if (no == 1 || (no == 0 && reverseFlow)) {
				line.Swap();
			}


			// Each CalcWedgeData holds the nodes joined at one junction on this duct, the volumes
			// before and after it, the distance to it and In/Out flags. A non-empty list turns the
			// duct into a segmented run.
			List<CalcWedgeData> wedgeList = GetWedgedList(node, reverseFlow);
			if (wedgeList.Count > 0) {
				results.ObjectType = ValleLia.Tools.StaticPressureResults.ObjectTypes.HPipesWedged;
			}

			//ダクト自身のWedgeBranch分岐
			no = 0;
			// Trims the list to the span actually travelled. An entry holding beforeNode is marked
			// In and all entries before it are dropped. An entry holding nextNode is marked Out
			// and the scan stops one past it. Example: with [A,B,C,D], beforeNode in B and
			// nextNode in C, A is skipped, B becomes In and A is removed giving [B,C,D], C becomes
			// Out with no=2, and the cut leaves [B,C]. An entry holding both nodes is only marked
			// In.
			while (no < wedgeList.Count) {
				if (beforeNode != null && wedgeList[no].Nodes.Contains(beforeNode)) {
					wedgeList[no].In = true;
					if (no > 0) {
						wedgeList.RemoveRange(0, no);
					}
					no = 0;
				}
				else if (nextNode != null && wedgeList[no].Nodes.Contains(nextNode)) {
					wedgeList[no].Out = true;
					if (no != wedgeList.Count - 1) {
						no++;
						break;
					}
				}
				no++;
			}
			// Removes everything after the Out entry. When neither node matched, no equals Count
			// and nothing is removed.
			wedgeList.RemoveRange(no, wedgeList.Count - no);//不要ノード分離


			// Flow enters through a wedge branch on this duct, so a merge row is written at the
			// inbound junction before any duct segment.
			if (wedgeList.Count > 0 && wedgeList[0].In) {
				//曲線内輪へのWedgeBranch分岐(内で村合流)
				result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
				result.ResultType = StaticPressureResult.ResultTypes.Wedged;
				if (useCircleWind) {
					result.Velocity = AirCircleVelocity;
				}
				else {
					result.Velocity = AirVelocity;
				}
				// fe is the branch route behind beforeNode, and dj is the fitting at that junction
				// if it is a DuctJoint. Together they pick one of three merge tables.
				FacilityEntity fe = GetWedgeBranchRoute(beforeNode);
				DuctJoint dj = FindEntity(beforeNode.GetMainNode().ID) as DuctJoint;
				if (dj != null && dj.IsBumpHopper()) {
					#region 角丸ホッパー合流
					result.ObjectName = "長方形直角合流(ホッパー)";
					double afterVol = wedgeList[0].NextVolume;
					double afterVelocity = GetAirVelocity(afterVol, useCircleWind);
					double vol = 0;
					// The return value is discarded. Only vol, filled by reference for the
					// beforeNode connection, is used, as the numerator of the table ratio.
					GetAirVelocity(node, beforeNode, useCircleWind, ref vol);
					result.Velocity = afterVelocity;
					result.AirVolume = afterVol;
					string tableName = "RectWedgeBMix_HopperRect";
					PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
					if (pt != null && afterVol != 0) {
						double val = 0;
						// no is reused here as a table column: column 0 below an after-velocity of
						// 6 and column 1 at 6 or more. The trimming loop is already finished, so
						// the reuse is harmless.
						if (afterVelocity < 6) {
							no = 0;
						}
						else {
							no = 1;
						}
						// The row key is the volume ratio, e.g. vol 1200 over afterVol 3000 gives
						// 0.4. When the table has no near value, Coefficient keeps what
						// CreatePressureResult set.
						if (pt.GetNearValue(vol / afterVol, no, ref val)) {
							result.Coefficient = val;
						}
					}
					if (dj.get_ChainedItem(1) != null) {
						// For the hopper, the marker point is projected from the joint's own
						// chained item, not from the branch route.
						line.S = line.Project(dj.get_ChainedItem(1).Point);
					}
					#endregion
				}
				else if (fe != null && typeof(Duct).Equals(fe.GetType())) {
					#region 角ダクト合流
					result.ObjectName = "長方形直角合流";
					double afterVol = wedgeList[0].NextVolume;
					double afterVelocity = GetAirVelocity(afterVol, useCircleWind);
					double vol = 0;
					GetAirVelocity(node, beforeNode, useCircleWind, ref vol);
					result.Velocity = afterVelocity;
					result.AirVolume = afterVol;
					string tableName = "RectWedgeBMix_Rect";
					PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
					if (pt != null && afterVol != 0) {
						double val = 0;
						if (afterVelocity < 6) {
							no = 0;
						}
						else {
							no = 1;
						}
						if (pt.GetNearValue(vol / afterVol, no, ref val)) {
							result.Coefficient = val;
						}
					}
					#endregion
				}
				else {
					#region 角丸合流
					// Uses the same row name as the rectangular case and differs only in the
					// coefficient table.
					result.ObjectName = "長方形直角合流";
					double afterVol = wedgeList[0].NextVolume;
					double afterVelocity = GetAirVelocity(afterVol, useCircleWind);
					double vol = 0;
					GetAirVelocity(node, beforeNode, useCircleWind, ref vol);
					result.Velocity = afterVelocity;
					result.AirVolume = afterVol;
					string tableName = "RectWedgeBMix_Circle";
					PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
					if (pt != null && afterVol != 0) {
						double val = 0;
						if (afterVelocity < 6) {
							no = 0;
						}
						else {
							no = 1;
						}
						if (pt.GetNearValue(vol / afterVol, no, ref val)) {
							result.Coefficient = val;
						}
					}
					#endregion
				}
				// The hopper case has already projected from the joint. Otherwise the merge point
				// is moved onto the line at the branch route's chained item 1.
				if ((dj == null || !dj.IsBumpHopper()) && fe != null && fe.get_ChainedItem(1) != null) {
					line.S = line.Project(fe.get_ChainedItem(1).Point);
				}
				// The reported size is the branch's connection size. A rectangular size gives W
				// and H, and any other size gives D from Value1 with W and H zeroed.
				if (fe != null) {
					ChainedItem cItem = fe.get_ChainedItem(1);
					if (cItem != null) {
						if (cItem.Size.IsRectDuctCategory()) {
							result.W = cItem.Size.W;
							result.H = cItem.Size.H;
							result.D = 0;
						}
						else {//cItem.Size.IsCircleDuctCategory()
							result.W = 0;
							result.H = 0;
							result.D = cItem.Size.Value1;
						}
					}
				}
				// Start and end are the same point, so the row marks a single point on the line,
				// not a length.
				result.RubberS = line.S;
				result.RubberE = line.S;
				results.Add(result);
			}


			//本体内レジスタの場合
			if (beforeNode != null && beforeNode.GetMainNode().Movement.IsJunction()) {
				// A row is added only for a Chamber at a junction directly upstream, and not when
				// it is flagged IsStaticPressureSilentBoxNoSudden.
				Chamber ch = FindEntity(beforeNode.GetMainNode().ID) as Chamber;
				if (ch != null && !ch.IsStaticPressureSilentBoxNoSudden()) {
					no = beforeNode.GetPortNo(node);
					// A connecting duct joined on port 1 takes the gradual-change path. A duct
					// box, a chamber, or a connecting duct on any other port takes the
					// sudden-contraction path. Other Chamber kinds that pass this test add no row.
					if (!ch.IsDuctBox() && !ch.IsChamber() && !(ch.IsConnectingDuct() && no != 1)) {
						if (ch.IsConnectingDuct()) {
							ChainedItem cItem = ch.get_ChainedItem(1);
							if (cItem != null) {
								result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
								double boxArea = cItem.Size.Area;
								// A box smaller than the panel is a gradual contraction and a
								// larger one a gradual expansion. With equal areas ObjectName
								// matches neither and no row is added.
								double panelArea = ch.HeightSize * ch.DepthSize;
								if (boxArea < panelArea) {
									result.ObjectName = "漸縮小";
								}
								else if (boxArea > panelArea) {
									result.ObjectName = "漸拡大";
								}
								double h = cItem.Size.W;
								double b = System.Math.Abs(ch.HeightSize - h) * 0.5;
								// This is twice the half-taper angle. Example: HeightSize 600 and
								// W 400 give b = 100; with WidthSize - WidthSize2 = 100, atan(1) =
								// 45° and the angle is 90°.
								double angle = ValleLia.Math.Angle.ToDegree(System.Math.Atan(b / (ch.WidthSize - ch.WidthSize2))) * 2;
								result.WithBracketsSizeTextOnExcel = true;

								string tableName = "漸拡大";
								// ObjectName doubles as the branch selector. tableName is first
								// compared against the row name and then replaced by the real
								// table name.
								if (result.ObjectName == tableName) {
									double w = 0;
									double d = 0;
									result.SizeFormattedText = ch.GetPanelSizeText(cItem.Vector, true);
									if (ch.GetPanelSize(cItem.Vector, true, ref w, ref d)) {
										result.W = w;
										result.H = d;
									}
									tableName = "RectHopperUp";
									PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
									if (pt != null && panelArea != 0) {
										double val = 0;
										// The two-key lookup uses the area ratio and the taper
										// angle computed above.
										if (pt.GetNearValue(boxArea / panelArea, angle, ref val)) {
											result.Coefficient = val;
										}
									}
									result.RubberS = line.S;
									result.RubberE = line.E;
									results.Add(result);
								}
								else {
									tableName = "漸縮小";
									if (result.ObjectName == tableName) {
										tableName = "RectHopperDown";
										PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
										if (pt != null && panelArea != 0) {
											double val = 0;
											if (pt.GetNearValue(boxArea / panelArea, angle, ref val)) {
												result.Coefficient = val;
											}
										}
										string text = ch.GetPanelSizeText(cItem.Vector, true);
										if (!String.IsNullOrEmpty(text)) {
											result.Remark = String.Format("縮小前({0})", text);
										}
										result.RubberS = line.S;
										result.RubberE = line.E;
										results.Add(result);
									}
								}
							}
						}
					}
					else {
						// Uses this duct's connection on the port facing beforeNode. The panel of
						// the chamber in that direction is the pre-contraction area.
						no = node.GetPortNo(beforeNode);
						ChainedItem cItem = get_ChainedItem((short)no);
						if (cItem != null) {
							double spectedW = 0;
							double spectedH = 0;
							double spectedArea = 0;
							// spectedArea stays 0 when the panel size cannot be read. The area
							// guards below then leave Velocity as CreatePressureResult set it.
							if (ch.GetPanelSize(cItem.Vector, ch.IsConnectingDuct(), ref spectedW, ref spectedH)) {
								spectedArea = spectedH * spectedW;
							}
							double boxArea = cItem.Size.Area;
							result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
							result.ResultType = StaticPressureResult.ResultTypes.Sudden;
							result.ObjectName = "急縮小";
							result.W = this.Size.W;
							result.H = this.Size.H;
							result.WithBracketsSizeTextOnExcel = true;

							if (useCircleWind) {
								CalculationTables ct = Application.CalculationTables;
								// The circular-equivalent diameter is scaled by 0.001 and its
								// circle area πd²/4 is taken. Dividing AirVolume by 3600 turns an
								// hourly volume into one per second.
								double circleSize = ValleLia.Tools.CalculationTables.GetCircleDuctSize(spectedW, spectedH) * 0.001;
								double area = circleSize * circleSize * 0.25 * System.Math.PI;
								if (area != 0) {
									result.Velocity = this.AirVolume / 3600 / area;
								}
							}
							else {
								// Example: a 600×400 panel gives 240000 × 1E-06 = 0.24, so
								// AirVolume 3600 gives 1 / 0.24 ≈ 4.17.
								double area = spectedArea * 1E-06;
								if (area != 0) {
									result.Velocity = this.AirVolume / 3600 / area;
								}
							}
							string tableName = "RectBoxDown";
							PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
							if (pt != null && boxArea != 0) {
								double val = 0;
								// The key is the panel area over this duct's connection area.
								if (pt.GetNearValue(spectedArea / boxArea, ref val)) {
									result.Coefficient = val;
								}
							}
							string text = ch.GetPanelSizeText(cItem.Vector, true);
							if (!String.IsNullOrEmpty(text)) {
								result.Remark = String.Format("縮小前({0})", text);
							}
							result.RubberS = line.S;
							result.RubberE = line.E;
							results.Add(result);
						}
					}
				}
			}
			// With no junctions the duct is one straight row over its centre-line length. Neck
			// ducts and zero-length ducts add nothing here.
			if (wedgeList.Count == 0 && !IsNeck() && !ValleLia.Math.Calc.IsNearZero(LengthCenterLines)) {
				result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
				result.ResultType = StaticPressureResult.ResultTypes.Duct;
				result.ObjectName = "ダクト";
				result.Coefficient = 0.0;
				result.PressureLossUnit = PressureLossUnit;
				result.Length = LengthCenterLines * 0.001;
				result.W = this.Size.W;
				result.H = this.Size.H;
				if (useCircleWind) {
					result.Velocity = AirCircleVelocity;
				}
				else {
					result.Velocity = AirVelocity;
				}
				// Each end is moved onto the branch route point only when that neighbour is
				// reached through a wedge branch. Otherwise the line end is kept.
				TryGetPointIfWedgeBranchRoute(node, beforeNode, ref line.S);
				TryGetPointIfWedgeBranchRoute(node, nextNode, ref line.E);
				result.RubberS = line.S;
				result.RubberE = line.E;
				results.Add(result);
			}
			if (wedgeList.Count > 0) {
				//自身のWedge
				for (int ii = 0; ii < wedgeList.Count; ii++) {
					// Each junction not flagged In gets a straight duct segment ending at it,
					// carrying the volume before that junction. The pressure loss unit is
					// recomputed for that volume and always uses the circle-based velocity.
					if (!wedgeList[ii].In) {
						result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
						result.ResultType = StaticPressureResult.ResultTypes.Duct;
						result.ObjectName = "ダクト";
						result.Coefficient = 0.0;
						result.AirVolume = wedgeList[ii].BeforeVolume;
						result.PressureLossUnit = Application.CalculationTables.GetPressureLossUnitDuct(GetFrictionCoefficient(result.AirVolume), Diameter, 
							GetAirVelocity(result.AirVolume, true), RoughnessDegree);
						// The first segment runs from the duct's upstream end to the first
						// junction. Its length is the centre-line path with the projected junction
						// point inserted at the front.
						if (ii == 0) {
							PointArray pa;
							if (!reverseFlow) {
								pa = GetRectDuctCenterLinesForGeneralS();
							}
							else {
								pa = GetRectDuctCenterLinesForGeneralE();
							}
							Point junction = wedgeList[0].Nodes[0].Movement.OrignPoint;
							Point startPoint = node.Movement.GetOnLinePoint(junction);
							pa.Insert(0, startPoint);
							result.Length = pa.GetTotalLength() * 0.001;
							TryGetPointIfWedgeBranchRoute(node, beforeNode, ref line.S);
							result.RubberS = line.S;
							Point endPoint = pa[0];
							// pa[0] is the inserted junction projection, so the segment ends at
							// the first junction.
							result.RubberE = endPoint;
						}
						else {
							// A later segment spans from the previous junction's projection to
							// this one. Its length comes from the stored Distance, scaled by
							// 0.001.
							result.Length = wedgeList[ii].Distance * 0.001;

							Point prePoint = wedgeList[ii - 1].Nodes[0].Movement.OrignPoint;
							Point startPoint = node.Movement.GetOnLinePoint(prePoint);
							result.RubberS = startPoint;

							Point junction = wedgeList[ii].Nodes[0].Movement.OrignPoint;
							Point endPoint = node.Movement.GetOnLinePoint(junction);
							result.RubberE = endPoint;
						}
						result.W = this.Size.W;
						result.H = this.Size.H;
						result.Velocity = GetAirVelocity(result.AirVolume, useCircleWind);
						results.Add(result);
					}

					// A junction flagged neither In nor Out is passed through, so each node joined
					// there gets its own merge or branch row.
					if (!wedgeList[ii].In && !wedgeList[ii].Out) {
						for (int jj = 0; jj < wedgeList[ii].Nodes.Count; jj++) {		//分岐		
							result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
							result.ResultType = StaticPressureResult.ResultTypes.Wedged;
							FacilityEntity wbr = GetWedgeBranchRoute(wedgeList[ii].Nodes[jj]);
							ContainerNode nextContainer = wedgeList[ii].Nodes[jj].GetMainNode().GetWedgeBranchRouteNode();
							bool isWedgeNotAimed = false;
							if (nextContainer != null) {
								// This is true when the branch route node's parent is a different
								// main node from the node joined here, i.e. the branch is not
								// aimed at this junction.
								isWedgeNotAimed = !ReferenceEquals(nextContainer.Parent.GetMainNode(), wedgeList[ii].Nodes[jj].GetMainNode());
							}

							// This is true exactly when reverseFlow and isWedgeNotAimed differ;
							// that case is written as a straight-through merge.
							if ((reverseFlow && !isWedgeNotAimed) || (!reverseFlow && isWedgeNotAimed)) {		//曲線外輪の場合
								result.ObjectName = "長方形直角合流(直通)";
								double afterVol = wedgeList[ii].NextVolume;
								double vol = 0;
								GetAirVelocity(node, wedgeList[ii].Nodes[jj], useCircleWind, ref vol);
								result.AirVolume = wedgeList[ii].NextVolume;
								result.Velocity = GetAirVelocity(wedgeList[ii].NextVolume, useCircleWind);
								string tableName = "CircleT90_MixS";
								PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
								if (afterVol != 0 && pt != null) {
									double val = 0;
									// The key is the branch volume over the downstream volume,
									// looked up with threshold rounding and not nearest value.
									if (pt.GetNearValueThresholdByRounding(vol / afterVol, ref val)) {
										result.Coefficient = val;
									}
								}
							}
							else {
								result.ObjectName = "長方形直角分岐(直通)";
								result.AirVolume = wedgeList[ii].BeforeVolume;
								double vol = 0;
								double velocity = GetAirVelocity(wedgeList[ii].BeforeVolume, useCircleWind);
								// Despite its name, vol holds a velocity here. The key is
								// downstream velocity over upstream velocity, e.g. 5 / 8 = 0.625.
								vol = GetAirVelocity(wedgeList[ii].NextVolume, useCircleWind);
								result.Velocity = velocity;
								string tableName = "RectWedgeS";
								PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
								if (velocity != 0 && pt != null) {
									double val = 0;
									if (pt.GetNearValue(vol / velocity, ref val)) {
										result.Coefficient = val;
									}
								}
							}
							if (wbr != null) {
								ChainedItem cItem = wbr.get_ChainedItem(1);
								if (cItem != null) {
									if (cItem.Size.IsRectDuctCategory()) {
										result.W = cItem.Size.W;
										result.H = cItem.Size.H;
										result.D = 0;
									}
									else {//cItem.Size.IsCircleDuctCategory()
										result.W = 0;
										result.H = 0;
										result.D = cItem.Size.Value1;
									}
								}
							}

							// Nodes[0] is used for every jj, so all rows of one junction share the
							// same marker point.
							Point junction = wedgeList[ii].Nodes[0].Movement.OrignPoint;
							Point covePoint = node.Movement.GetOnLinePoint(junction);
							result.RubberS = covePoint;
							result.RubberE = covePoint;
							results.Add(result);
						}
					}
				}
				// Unless the last junction is the exit, a final segment runs from it to the duct's
				// downstream end, carrying the volume after that junction.
				if (!wedgeList[wedgeList.Count - 1].Out) {
					//最後のダクト作成
					result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
					result.ResultType = StaticPressureResult.ResultTypes.Duct;
					result.ObjectName = "ダクト";
					result.Coefficient = 0.0;
					result.AirVolume = wedgeList[wedgeList.Count - 1].NextVolume;
					result.PressureLossUnit = Application.CalculationTables.GetPressureLossUnitDuct(GetFrictionCoefficient(result.AirVolume), Diameter,
						GetAirVelocity(result.AirVolume, true), RoughnessDegree);
					PointArray pa;
					if (!reverseFlow) {
						pa = GetRectDuctCenterLinesForGeneralE();
					}
					else {
						pa = GetRectDuctCenterLinesForGeneralS();
					}
					Point junction = wedgeList[wedgeList.Count - 1].Nodes[0].Movement.OrignPoint;
					Point endPoint = node.Movement.GetOnLinePoint(junction);
					// The junction projection goes in front of the downstream centre lines, so
					// pa[0] is the segment start and the total length covers junction to end.
					pa.Insert(0, endPoint);
					result.Length = pa.GetTotalLength() * 0.001;
					result.W = this.Size.W;
					result.H = this.Size.H;
					result.Velocity = GetAirVelocity(result.AirVolume, useCircleWind);
					Point startPoint = pa[0];
					result.RubberS = startPoint;
					TryGetPointIfWedgeBranchRoute(node, nextNode, ref line.E);
					result.RubberE = line.E;
					results.Add(result);
				}
			}
			// Flow leaves through a wedge branch toward nextNode, so a branch row is written at
			// the outbound junction. The upstream volume of that junction is the reference.
			if (wedgeList.Count > 0 && wedgeList[wedgeList.Count - 1].Out) {
				result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
				result.ResultType = StaticPressureResult.ResultTypes.Wedged;
				if (useCircleWind) {
					result.Velocity = AirCircleVelocity;
				}
				else {
					result.Velocity = AirVelocity;
				}
				FacilityEntity fe = GetWedgeBranchRoute(nextNode);
				CalcWedgeData wedge = wedgeList[wedgeList.Count - 1];

				#region 角丸ホッパー分岐
				// The order of the checks matters: a bump hopper, then a cube-cylinder bump
				// hopper, then an exact Duct branch route, then the circle fallback.
				DuctJoint dj = FindEntity(nextNode.GetMainNode().ID) as DuctJoint;
				if (dj != null && dj.IsBumpHopper()) {
					result.ObjectName = "長方形直角分岐(ホッパー)";
					double outVol = wedge.BeforeVolume;
					double outVelocity = GetAirVelocity(outVol, useCircleWind);
					double vol = 0;
					// The returned velocity and the ref volume both describe the nextNode
					// connection. They are divided by the reference velocity and volume to give
					// two table keys.
					double velocity = GetAirVelocity(node, nextNode, useCircleWind, ref vol);
					result.AirVolume = outVol;
					result.Velocity = outVelocity;
					string tableName = "RectWedgeB_HopperRect";
					PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
					if (pt != null && outVol != 0 && outVelocity != 0) {
						double val = 0;
						if (pt.GetNearValue(velocity / outVelocity, vol / outVol, ref val)) {
							result.Coefficient = val;
						}
					}
					if (dj.get_ChainedItem(1) != null) {
						line.E = line.Project(dj.get_ChainedItem(1).Point);
					}
				}
				else if (dj != null && dj.IsCubeCylinderBumpHopper()) {
					result.ObjectName = "長方形直角分岐(角丸ホッパー)";
					double outVol = wedge.BeforeVolume;
					double outVelocity = GetAirVelocity(outVol, useCircleWind);
					// This overload's return value, a velocity despite the name vol, is the only
					// key, divided by outVelocity.
					double vol = GetAirVelocity(node, nextNode, useCircleWind);
					result.AirVolume = outVol;
					result.Velocity = outVelocity;
					string tableName = "RectWedgeB_HopperCircle";
					PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
					if (pt != null && outVelocity != 0) {
						double val = 0;
						if (pt.GetNearValue(vol / outVelocity, ref val)) {
							result.Coefficient = val;
						}
					}
					if (dj.get_ChainedItem(1) != null) {
						line.E = line.Project(dj.get_ChainedItem(1).Point);
					}
				}
				else if (fe != null && typeof(Duct).Equals(fe.GetType())) {
					result.ObjectName = "長方形直角分岐";
					double outVol = wedge.BeforeVolume;
					double outVelocity = GetAirVelocity(outVol, useCircleWind);
					double vol = 0;
					double velocity = GetAirVelocity(node, nextNode, useCircleWind, ref vol);
					result.AirVolume = outVol;
					result.Velocity = outVelocity;
					string tableName = "RectWedgeB_Rect";
					PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
					if (pt != null && outVol != 0 && outVelocity != 0) {
						double val = 0;
						if (pt.GetNearValue(velocity / outVelocity, vol / outVol, ref val)) {
							result.Coefficient = val;
						}
					}
				}
				else {
					result.ObjectName = "長方形直角分岐(円形)";
					double outVol = wedge.BeforeVolume;
					double outVelocity = GetAirVelocity(outVol, useCircleWind);
					double vol = 0;
					double velocity = GetAirVelocity(node, nextNode, useCircleWind, ref vol);
					result.AirVolume = outVol;
					result.Velocity = outVelocity;
					string tableName = "RectWedgeB_Circle";
					PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
					if (pt != null && outVol != 0 && outVelocity != 0) {
						double val = 0;
						if (pt.GetNearValue(velocity / outVelocity, vol / outVol, ref val)) {
							result.Coefficient = val;
						}
					}
				}
				#endregion
				// Both hopper kinds have already projected from the joint. Otherwise the exit
				// point is moved onto the line at the branch route's chained item 1.
				if ((dj == null || (!dj.IsBumpHopper() && !dj.IsCubeCylinderBumpHopper())) && fe != null && fe.get_ChainedItem(1) != null) {
					line.E = line.Project(fe.get_ChainedItem(1).Point);
				}
				if (fe != null) {
					ChainedItem cItem = fe.get_ChainedItem(1);
					if (cItem != null) {
						if (cItem.Size.IsRectDuctCategory()) {
							result.W = cItem.Size.W;
							result.H = cItem.Size.H;
							result.D = 0;
						}
						else {
							result.W = 0;
							result.H = 0;
							result.D = cItem.Size.Value1;
						}
					}
				}
				// This is a point marker at the outbound junction, like the inbound merge row.
				result.RubberS = line.E;
				result.RubberE = line.E;
				results.Add(result);
			}

			//本体内レジスタの場合
			if (nextNode != null && nextNode.GetMainNode().Movement.IsJunction()) {
				// This mirrors the upstream chamber check for a Chamber directly downstream. The
				// area comparison is inverted, because flow now goes from the duct into the panel.
				Chamber ch = FindEntity(nextNode.GetMainNode().ID) as Chamber;
				if (ch != null && !ch.IsStaticPressureSilentBoxNoSudden()) {
					no = nextNode.GetPortNo(node);
					if (!ch.IsDuctBox() && !ch.IsChamber() && !(ch.IsConnectingDuct() && no != 1)) {
						if (ch.IsConnectingDuct()) {
							ChainedItem cItem = ch.get_ChainedItem(1);
							if (cItem != null) {
								result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
								double boxArea = cItem.Size.Area;
								double panelArea = ch.HeightSize * ch.DepthSize;
								// A box larger than the panel is a gradual contraction here and a
								// smaller one an expansion. Equal areas add no row.
								if (boxArea > panelArea) {
									result.ObjectName = "漸縮小";
								}
								else if (boxArea < panelArea) {
									result.ObjectName = "漸拡大";
								}
								double h = cItem.Size.W;
								double b = System.Math.Abs(ch.HeightSize - h) * 0.5;
								double angle = ValleLia.Math.Angle.ToDegree(System.Math.Atan(b / (ch.WidthSize - ch.WidthSize2))) * 2;
								result.WithBracketsSizeTextOnExcel = true;
								string tableName = "漸拡大";
								if (result.ObjectName == tableName) {
									double w = 0;
									double d = 0;
									result.SizeFormattedText = ch.GetPanelSizeText(cItem.Vector, true);
									if (ch.GetPanelSize(cItem.Vector, true, ref w, ref d)) {
										result.W = w;
										result.H = d;
									}
									tableName = "RectHopperUp";
									PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
									if (pt != null && panelArea != 0) {
										double val = 0;
										if (pt.GetNearValue(boxArea / panelArea, angle, ref val)) {
											result.Coefficient = val;
										}
									}
									result.RubberS = line.S;
									result.RubberE = line.E;
									results.Add(result);
								}
								else {
									tableName = "漸縮小";
									if (result.ObjectName == tableName) {
										tableName = "RectHopperDown";
										PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
										if (pt != null && panelArea != 0) {
											double val = 0;
											if (pt.GetNearValue(boxArea / panelArea, angle, ref val)) {
												result.Coefficient = val;
											}
										}
										string text = ch.GetPanelSizeText(cItem.Vector, true);
										if (!String.IsNullOrEmpty(text)) {
											result.Remark = String.Format("縮小前({0})", text);
										}
										result.RubberS = line.S;
										result.RubberE = line.E;
										results.Add(result);
									}
								}
							}
						}
					}
					else {
						// Uses this duct's connection on the port facing nextNode. Entering a duct
						// box, a chamber, or a connecting duct on a port other than 1 is treated
						// as a sudden expansion.
						no = node.GetPortNo(nextNode);
						ChainedItem cItem = get_ChainedItem((short)no);
						if (cItem != null) {
							double activeBoxArea = cItem.Size.Area;
							double chPanelAreaOfDuctVector = ch.GetPanelArea(cItem.Vector);
							result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
							result.ResultType = StaticPressureResult.ResultTypes.Sudden;
							result.ObjectName = "急拡大";
							result.SizeFormattedText = ch.GetPanelSizeText(cItem.Vector, true);
							double w = 0;
							double h = 0;
							if (ch.GetPanelSize(cItem.Vector, true, ref w, ref h)) {
								result.W = w;
								result.H = h;
							}
							result.WithBracketsSizeTextOnExcel = true;
							if (useCircleWind) {
								result.Velocity = AirCircleVelocity;
							}
							else {
								result.Velocity = AirVelocity;
							}
							string tableName = "RectBoxUp";
							PressureLossCoefficientTable pt = Application.CalculationTables.get_PressureLossCoefficient(tableName);
							if (pt != null && chPanelAreaOfDuctVector != 0) {
								double val = 0;
								// The key is the duct area over the chamber panel area in the
								// duct's direction, e.g. 240000 / 480000 = 0.5. A zero panel area
								// skips the lookup.
								if (pt.GetNearValue(activeBoxArea / chPanelAreaOfDuctVector, ref val)) {
									result.Coefficient = val;
								}
							}
							result.RubberS = line.S;
							result.RubberE = line.E;
							results.Add(result);
						}
					}
				}
			}
			// Rows have been appended to results in place, and true is returned on every path.
			return true;
		}
		#endregion
    }
}
