/*
 * Classifies and consumes the drawn end marks of wire lines, tests whether a primitive crosses a
 * wire so it can be treated as a mark line, assigns article mark records to wire infos, and links
 * wire ends to the symbols they sit in. GetEdgeMark removes each primitive it recognises from the
 * list it is given, so calling it for successive wire ends leaves only unclaimed primitives.
 * SetArticleMarkID grows the shared article mark list so that wire infos with equal marks share
 * one entry. SetArticleMarkInfo later swaps those entries through an ID map and clears any that
 * have no mapping. ConnectToSymbols measures each symbol's extent before testing wire ends against
 * it, and steps the progress dialog for every wire and symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Security.AccessControl;
using static ValleLia.Application;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Arc = ValleLia.Primitives.Arc;
using Box = ValleLia.Math.Box;
using EllipseArc = ValleLia.Primitives.EllipseArc;
using Line = ValleLia.Primitives.Line;
using Point = ValleLia.Math.Point;
using Polyline = ValleLia.Primitives.Polyline;
using Text = ValleLia.Primitives.Text;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;

namespace ValleLia.Commands.Electric
{
	public partial class ElectricReplace : ElectricCommand
	{
		#region マーク描画

		/// <summary>
		/// マーク種類の取得
		/// </summary>
		/// <param name="primitiveList">支線の線分</param>
		/// <param name="connectPoint">支線の端点</param>
		/// <param name="connectVector">支線を引き延ばした方向の長さ１の単位ベクトル</param>
		/// <param name="extLength">接続点からマークの表示開始位置までの距離</param>
		/// <returns>マーク種類</returns>
		ElectricWireMark.Type GetEdgeMark(PrimitiveList primitiveList, Point connectPoint, Point connectVector, ref double extLength)
		{
			// The extent stays 0 unless a pseudo-edge mark is found, so callers get a defined
			// value even when the result is Non.
			extLength = 0.0;
			// Polylines are tried first over the whole list, then arcs, then plain lines, so a
			// polyline mark wins over a line that also touches the wire end.
			for (int i = 0; i < primitiveList.Count; i++)
			{
				if (primitiveList[i] is Polyline)
				{
					var polyline = (Polyline)primitiveList[i];
					//マーク種類：線分.支線終端
					if (polyline.Closed == false && polyline.Points.Count == 3)
					{
						// A three-point open polyline whose first or last vertex is at the wire
						// end is a bent mark; its middle vertex decides which side the mark leans
						// to.
						if (polyline.Points[0].IsNearXY(connectPoint) || polyline.Points[2].IsNearXY(connectPoint))
						{
							var vecB = polyline.Points[1] - connectPoint;
							// vecB runs from the wire end to the bend, and IsRightVectorXY says
							// whether it lies to the right of the wire direction.
							var isRight = connectVector.IsRightVectorXY(vecB);
							ElectricWireMark.Type markType;
							// The side is XOR-ed with IsReverse: right of a non-reversed direction
							// gives PolylineSE, while right of a reversed direction gives
							// PolylineNW.
							if (ValleLia.Drawing.Text.Calc.IsReverse(connectVector) ^ isRight) //反転マーク
							{
								markType = ElectricWireMark.Type.PolylineSE;
							}
							else                                            //通常マーク
							{
								markType = ElectricWireMark.Type.PolylineNW;
							}
							// The matched primitive is removed from the caller's list so later
							// calls for other wire ends cannot claim it again.
							primitiveList.RemoveAt(i);
							return markType;
						}
						// When the wire end sits on the bend itself, the polyline is an Edge mark
						// instead.
						if (polyline.Points[1].IsNearXY(connectPoint))
						{
							primitiveList.RemoveAt(i);
							return ElectricWireMark.Type.Edge;
						}
					}
					//マーク種類  擬似線分.支線終端
					if (polyline.Closed == true && polyline.Points.Count == 4)
					{
						var s = polyline.Points[3];
						var e = polyline.Points[0];
						// The first and last vertices must coincide, so the closing edge is
						// degenerate and only the edges 0-1, 1-2 and 2-3 are tested for the wire
						// end.
						if (e.IsNearXY(s))
						{
							for (int m = 0; m < polyline.Points.Count - 1; m++)
							{
								var p0 = polyline.Points[m];
								var p1 = polyline.Points[m + 1];
								if (ValleLia.Math.Line.IsOnLineXY(p0, p1, connectPoint))
								{
									var markType = ElectricWireMark.Type.PseudoEdge;

									//支線終端から各屈折点へのベクトルを支線の方向に正射影したベクトル長のうち一番長い線分にマーク表示開始位置を合わせます。
									for (int j = 0; j < primitiveList.Count; j++)
									{
										// Each Line whose both end points lie on the
										// quadrilateral's edges is taken as part of the same mark
										// and removed with it.
										if (primitiveList[j] is Line)
										{
											var prim = (Line)primitiveList[j];
											var isOnLineB = false;
											var isOnLineC = false;

											// The scan stops once both end points have been found
											// on some edge; the two points may lie on different
											// edges.
											for (int k = 0; k < polyline.Points.Count - 1 && (!isOnLineB || !isOnLineC); k++)
											{
												p0 = polyline.Points[k];
												p1 = polyline.Points[k + 1];
												if (!isOnLineB)
												{
													isOnLineB = ValleLia.Math.Line.IsOnLineXY(p0, p1, prim.Shape.S);
												}
												if (!isOnLineC)
												{
													isOnLineC = ValleLia.Math.Line.IsOnLineXY(p0, p1, prim.Shape.E);
												}
											}
											if(isOnLineB && isOnLineC)
											{
												// Removing an element before the polyline shifts it
												// down by one, so i is adjusted to keep indexing it;
												// j steps back so the next line is not skipped.
												if (j < i) i--;
												primitiveList.RemoveAt(j);
												j--;
											}
										}
									}
									var dis = 0.0;
									var point = new Point();
									// pointFlag makes the first vertex the initial candidate;
									// after that, a vertex replaces it only when it is strictly
									// farther from the wire end, so ties keep the earlier vertex.
									bool pointFlag = false;
									for (int j = 0; j < polyline.Points.Count; j++)
									{
										var connectVectorPt = polyline.Points[j];
										var dt = connectVectorPt.DistanceXY(connectPoint);
										if (pointFlag == false || dt > dis)
										{
											point = connectVectorPt;
											dis = dt;
											pointFlag = true;
										}
									}
									if(pointFlag == true)
									{
										var v1 = point - connectPoint;
										// The extent is derived with Point.Valvavan from the
										// vector to the farthest vertex and the unit wire
										// direction.
										extLength = Point.Valvavan(v1, connectVector);
									}
									// i still points at the polyline here because of the
									// adjustments made while removing lines.
									primitiveList.RemoveAt(i);
									return markType;
								}
							}
						}
					}
				}
			}
			for (int i = 0; i < primitiveList.Count; i++)
			{
				//マーク種類：円弧
				if (primitiveList[i] is Arc)
				{
					var primitive = (Arc)primitiveList[i];
					// An arc starting or ending at the wire end is an Arc mark. At most one other
					// arc touching the same point is consumed with it: the first one in list
					// order.
					if (primitive.Shape.S.IsNearXY(connectPoint))
					{
						for (int j = 0; j < primitiveList.Count; j++)
						{
							if (j != i && primitiveList[j] is Arc)
							{
								var prim = (Arc)primitiveList[j];
								if (prim.Shape.S.IsNearXY(connectPoint))
								{
									// Keeps i on the current arc when an earlier element is
									// removed, so the RemoveAt(i) below removes the right arc.
									if (j < i) i--;
									primitiveList.RemoveAt(j);
									break;
								}
								if (prim.Shape.E.IsNearXY(connectPoint))
								{
									if (j < i) i--;
									primitiveList.RemoveAt(j);
									break;
								}
							}
						}
						primitiveList.RemoveAt(i);
						GC.KeepAlive(this);
						return ElectricWireMark.Type.Arc;
					}
					// Same handling for an arc whose end point, rather than start point, is at the
					// wire end.
					if (primitive.Shape.E.IsNearXY(connectPoint))
					{
						for (int j = 0; j < primitiveList.Count; j++)
						{
							if (j != i && primitiveList[j] is Arc)
							{
								var prim = (Arc)primitiveList[j];
								if (prim.Shape.S.IsNearXY(connectPoint))
								{
									if (j < i) i--;
									primitiveList.RemoveAt(j);
									break;
								}
								if (prim.Shape.E.IsNearXY(connectPoint))
								{
									if (j < i) i--;
									primitiveList.RemoveAt(j);
									break;
								}
							}
						}
						primitiveList.RemoveAt(i);
						GC.KeepAlive(this);
						return ElectricWireMark.Type.Arc;
					}
				}
			}

			for (int i = 0; i < primitiveList.Count; i++)
			{
				//マーク種類：線分.NW、SE
				if (primitiveList[i] is Line)
				{
					var primitive = (Line)primitiveList[i];
					// A straight line with either end at the wire end is a tick mark; its far end
					// point gives the side vector.
					if (primitive.Shape.S.IsNearXY(connectPoint) || primitive.Shape.E.IsNearXY(connectPoint))
					{
						var ep = new Point();
						if (primitive.Shape.S.IsNearXY(connectPoint))
						{
							ep = primitive.Shape.E;
						}
						else
						{
							ep = primitive.Shape.S;
						}
						var vecB = ep - connectPoint;
						var isRight = connectVector.IsRightVectorXY(vecB);
						ElectricWireMark.Type markType;
						// Same XOR rule as for bent polylines, mapped to SE and NW.
						if (ValleLia.Drawing.Text.Calc.IsReverse(connectVector) ^ isRight) //反転マーク
						{
							markType = ElectricWireMark.Type.SE;
						}
						else                                            //通常マーク
						{
							markType = ElectricWireMark.Type.NW;
						}
						primitiveList.RemoveAt(i);
						return markType;
					}
				}
			}
			GC.KeepAlive(this);
			// Nothing touched the wire end, so the list is returned unchanged.
			return ElectricWireMark.Type.Non;
		}

		/// <summary>
		/// 対象のプリミティブが記号線であるかを判定
		/// </summary>
		/// <param name="primitiveMain">対象のプリミティブ</param>
		/// <param name="wiredPrimitiveLists">支線を含めた一連の支線群</param>
		bool IsMarkPrimitive(Primitive primitiveMain, List<PrimitiveList> wiredPrimitiveLists)
		{
			// Overload for callers that only need the yes/no answer and not the crossed wire
			// primitive.
			Primitive primitiveWire = null;
			return IsMarkPrimitive(primitiveMain, wiredPrimitiveLists, ref primitiveWire);
		}

		/// <summary>
		/// 対象のプリミティブが記号線であるかを判定
		/// </summary>
		/// <param name="primitiveMain">対象のプリミティブ</param>
		/// <param name="wiredPrimitiveLists">支線を含めた一連の支線群</param>
		/// <param name="primitiveWire">支線のプリミティブ</param>
		bool IsMarkPrimitive(Primitive primitiveMain, List<PrimitiveList> wiredPrimitiveLists, ref Primitive primitiveWire)
		{
			// Reset first so that a false result leaves primitiveWire null.
			primitiveWire = null;
			// Only Line, Arc and EllipseArc candidates can be mark lines; any other primitive type
			// falls through to false.
			if (primitiveMain is Line)
			{
				var linea = (Line)primitiveMain;
				foreach (var primitives in wiredPrimitiveLists)
				{
					foreach (var primitive in primitives)
					{
						if (primitive is Line)
						{
							var lineb = (Line)primitive;
							var position = new Point();
							// Lines with no crossing point are skipped.
							if (!linea.Shape.GetCrossPointXY(lineb.Shape.S, lineb.Shape.E, ref position))
							{
								continue;
							}
							if (!linea.Shape.IsOnLineXY(position))
							{
								continue;
							}
							if (!lineb.Shape.IsOnLineXY(position))
							{
								continue;
							}
							// The crossing must lie strictly inside the wire segment; a candidate
							// that merely meets the wire at its start or end point does not count.
							if (lineb.Shape.S.IsNear(position))
							{
								continue;
							}
							if (lineb.Shape.E.IsNear(position))
							{
								continue;
							}
							primitiveWire = primitive;
							GC.KeepAlive(this);
							return true;
						}

						if (primitive is Arc)
						{
							// For an arc wire, each crossing with the candidate's line is checked
							// against the candidate segment, and the first one inside it is
							// enough.
							foreach (Point position in ((Arc)primitive).Shape.GetCrossPointXY(linea.Shape.S, linea.Shape.E))
							{
								if (linea.Shape.IsOnLineXY(position))
								{
									primitiveWire = primitive;
									GC.KeepAlive(this);
									return true;
								}
							}
						}
					}
				}
			}
			if (primitiveMain is Arc)
			{
				var arca = (Arc)primitiveMain;
				foreach (var primitives in wiredPrimitiveLists)
				{
					foreach (var primitive in primitives)
					{
						if (primitive is Line)
						{
							Line lineb = (Line)primitive;
							// The arc candidate crosses a line wire when any intersection falls on
							// the wire segment.
							foreach (Point position in arca.Shape.GetCrossPointXY(lineb.Shape.S, lineb.Shape.E))
							{
								if (lineb.Shape.IsOnLineXY(position))
								{
									primitiveWire = primitive;
									GC.KeepAlive(this);
									return true;
								}
							}
						}

						if (primitive is Arc)
						{
							// Any intersection between the two arcs counts.
							if (((Arc)primitive).Shape.GetCrossPointXY(arca.Shape).Count > 0)
							{
								primitiveWire = primitive;
								GC.KeepAlive(this);
								return true;
							}
						}
					}
				}
			}
			if (primitiveMain is EllipseArc)
			{
				var ea = (EllipseArc)primitiveMain;
				// Ellipse arcs sweeping 180 degrees or less are never treated as mark lines.
				if (ea.Shape.SweepAngle > 180)
				{
					var sa = ea.Shape.get_Edge(2);
					var se = ea.Shape.get_Edge(0);
					// m0 joins edge points 0 and 2 and mi joins edge points 1 and 3; arc wires are
					// tested against these two lines instead of the ellipse itself.
					var m0 = new ValleLia.Math.Line(se,sa);
					var mi = new ValleLia.Math.Line(ea.Shape.get_Edge(1), ea.Shape.get_Edge(3));
					foreach (var primitives in wiredPrimitiveLists)
					{
						foreach (var primitive in primitives)
						{
							if (primitive is Line)
							{
								Line lb = (Line)primitive;
								foreach (Point position in ea.Shape.GetCrossPointXY(lb.Shape.S, lb.Shape.E))
								{
									if (lb.Shape.IsOnLineXY(position))
									{
										primitiveWire = primitive;
										GC.KeepAlive(this);
										return true;
									}
								}
							}

							if (primitive is Arc)
							{
								var ab = (Arc)primitive;
								var p0 = ab.Shape.GetCrossPointXY(m0.S, m0.E);
								var pi = ab.Shape.GetCrossPointXY(mi.S, mi.E);
								// Unlike the line case, no IsOnLineXY check follows, so any
								// returned crossing is accepted.
								if(p0.Count > 0 || pi.Count > 0)
								{
									primitiveWire = primitive;
									GC.KeepAlive(this);
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		#endregion マーク描画

		#region 記事標示データ

		/// <summary>
		/// 口径を設定
		/// </summary>
		/// <param name="entitiesOfWireList">グループに含まれるワイヤーたち</param>
		private void SetHeight(List<GroupingEntitiesForWire> entitiesOfWireList)
		{
			// Only wire infos with a mark whose construction ID is listed in
			// ConstructDivisionSetting.Infos get a height; the others are left as they are.
			foreach(var entitiesOfWire in entitiesOfWireList)
			{
				foreach(var electricWireInfo in entitiesOfWire.ElectricWireInfos)
				{
					var articleMarkInfo = electricWireInfo.MarkInfo;
					if(articleMarkInfo !=  null )
					{
						if (ConstructDivisionSetting.Infos.Contains(articleMarkInfo.ConstructionID))
						{
							var height = GetConstructDivisionHeight(electricWireInfo);
							electricWireInfo.SetHeight(height);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// マーク情報の記事標示データを決定
		/// </summary>
		/// <param name="electricWireInfos">マーク情報</param>
		/// <param name="articleMarkList">記事標示リスト</param>
		private void SetArticleMarkID(List<ElectricReplace.ElectricWireInfo> electricWireInfos, List<ArticleMarkInfo> articleMarkList)
		{
			foreach (var electricWireInfo in electricWireInfos)
			{
				var markInfo = electricWireInfo.MarkInfo;
				if(markInfo != null)
				{
					// Each mark is replaced by the first equal entry already in the list, so wires
					// with matching data end up sharing one record.
					foreach (var articleMarkInfo in articleMarkList)
					{
						if (articleMarkInfo.EqualsInfo(markInfo))
						{
							electricWireInfo.MarkInfo = articleMarkInfo;
							break;
						}
					}
					// An ID of 0 after the search means no usable entry was found. A new entry
					// numbered Count + 1 is then built from the mark's fields and appended; for
					// example, a list of 3 entries gives ID 4. Later wires with equal data then
					// match this new entry.
					if (electricWireInfo.MarkInfo.ID == 0)
					{
						var articleMarkInfo = new ArticleMarkInfo((uint)articleMarkList.Count + 1);
						articleMarkInfo.Name = electricWireInfo.MarkInfo.Name;
						articleMarkInfo.PowerLines = electricWireInfo.MarkInfo.PowerLines;
						articleMarkInfo.EarthLines = electricWireInfo.MarkInfo.EarthLines;
						articleMarkInfo.EmptyPlumbing = electricWireInfo.MarkInfo.EmptyPlumbing;
						articleMarkInfo.Subscript = electricWireInfo.MarkInfo.Subscript;
						articleMarkInfo.ConstructionID = electricWireInfo.MarkInfo.ConstructionID;
						articleMarkInfo.AddMaterialIDs(electricWireInfo.MarkInfo.MaterialIDs);
						electricWireInfo.MarkInfo = articleMarkInfo;
						articleMarkList.Add(articleMarkInfo);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// グループに含まれる想定年度の記事標示データを更新
		/// </summary>
		/// <param name="entitiesOfWireList">グループに含まれるワイヤーたち</param>
		/// <param name="articleMarkExchange">変更前ー変更後</param>
		private void SetArticleMarkInfo(List<GroupingEntitiesForWire> entitiesOfWireList, Dictionary<uint,ArticleMarkInfo> articleMarkExchange)
		{
			foreach(var  entitiesOfWire in entitiesOfWireList)
			{
				foreach(var electricWireInfo in entitiesOfWire.ElectricWireInfos)
				{
					var articleMarkInfo = electricWireInfo.MarkInfo;
					if(articleMarkInfo != null)
					{
						// A mark whose ID has no entry in the exchange map is dropped (MarkInfo
						// becomes null) rather than kept.
						if (articleMarkExchange.ContainsKey(articleMarkInfo.ID))
						{
							electricWireInfo.MarkInfo = articleMarkExchange[electricWireInfo.MarkInfo.ID];
						}
						else
						{
							electricWireInfo.MarkInfo = null;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		#endregion 記事標示データ

		/// <summary>
		/// シンボルA点とB点の線接続状態の確定
		/// </summary>
		/// <param name="createElectricWires">電線</param>
		/// <param name="createElectricSymbols">空間記号</param>
		private void ConnectToSymbols(DbEntities createElectricWires, DbEntities createElectricSymbols)
		{
			// One progress step is taken per symbol and per wire, which matches this total.
			int maxCount = createElectricWires.Count + createElectricSymbols.Count;
			progressDialog.StartProgressConnect(maxCount);

			// 記号の回転後BoundingBox保持
			var dicSymbolToBb = new Dictionary<uint, Box>();
			foreach (var symbol in createElectricSymbols)
			{
				// Only Machine symbols get a box; other entities still advance the progress.
				var machine = symbol as Machine;
				if (machine != null)
				{
					var primitiveDictionary = machine.GetPrimitivesElectricDesignSymbol(viewport);
					// The box starts with zero size at the base point, oriented by the symbol's
					// normal and vector, and grows to enclose the bounding-box corners of each
					// drawn primitive.
					var box = new Box();
					box.Center = machine.BasePoint;
					box.Normal = machine.Normal;
					box.Vector = machine.Vector;
					box.Width = 0.0;
					box.Height = 0.0;
					box.Depth = 0.0;

					foreach (var primitiveName in primitiveDictionary.Keys)
					{
						var primitive = primitiveDictionary[primitiveName];
						//参照文字の添字は判定外
						if (primitive is Text && PartsItem.IsSymbolSubScriptKey(primitiveName) == true)
						{
							continue;
						}
						var primitivebb = primitive.GetBoundingBox();
						foreach (Point point in primitivebb.GetEdges())
						{
							box.ExpandArea(point);
						}
					}
					dicSymbolToBb[machine.ID] = box;
				}
				progressDialog.Step();
			}

			foreach (var dbEntity in createElectricWires)
			{
				var electricWire = dbEntity as ElectricWire;
				if (electricWire != null)
				{
					foreach (uint symbolId in dicSymbolToBb.Keys)
					{
						// The symbol is looked up again by ID, and an ID that no longer resolves
						// to a Machine is skipped.
						var symbol = FindEntity(symbolId) as Machine;
						if (symbol == null)
						{
							continue;
						}
						var box = dicSymbolToBb[symbolId];
						var plane = box.get_Plane(0);    //最上面、平行

						// Only ends with an omit mark are linked; such an end inside several symbol
						// boxes is linked to each of them.
						if (electricWire.OmitMarkTypeS != ElectricWireMark.Type.None)
						{
							var point = electricWire.StartPoint;
							SpatialResult spatial = plane.SpatialXY(point);
							// A wire end counts when it lies inside the top face or on its edge,
							// tested in XY only.
							if ((spatial & SpatialResult.PointInArea) > 0 ||
								(spatial & SpatialResult.PointOnEdge) > 0)
							{
								var pointIns = symbol.BasePoint;
								var vec = electricWire.StartPoint - pointIns;
								// The link point is the offset from the symbol's base point
								// divided by the face size; for example, width 10, height 4 and
								// offset (5, -2) give (0.5, -0.5).
								var pointIns3 = new Point(vec.X / plane.Width, vec.Y / plane.Height, 0.0);
								// A near-zero face size would make the ratio huge or non-finite,
								// so that component is forced to 0.
								if (Calc.IsNearZero(plane.Width))
								{
									pointIns3.X = 0.0;
								}
								if (Calc.IsNearZero(plane.Height))
								{
									pointIns3.Y = 0.0;
								}
								// Passing true links the wire's start end; the end point case
								// below passes false.
								electricWire.AddSymbolLinkageItemNoRevision(true,symbol,"FreePoint[" + pointIns3.ToString() + "](DesignSymbolConnectingPortElectric)");

							}
						}

						// The end point is tested and scaled independently, so both ends of one
						// wire may link to the same symbol.
						if (electricWire.OmitMarkTypeE != ElectricWireMark.Type.None)
						{
							var point = electricWire.EndPoint;
							SpatialResult spatial = plane.SpatialXY(point);
							if ((spatial & SpatialResult.PointInArea) > 0 ||
								(spatial & SpatialResult.PointOnEdge) > 0)
							{
								var pointIns = symbol.BasePoint;
								var vec = electricWire.EndPoint - pointIns;
								var pointIns3 = new Point(vec.X / plane.Width, vec.Y / plane.Height, 0.0);
								if (Calc.IsNearZero(plane.Width))
								{
									pointIns3.X = 0.0;
								}
								if (Calc.IsNearZero(plane.Height))
								{
									pointIns3.Y = 0.0;
								}
								electricWire.AddSymbolLinkageItemNoRevision(false,symbol, "FreePoint[" + pointIns3.ToString() + "](DesignSymbolConnectingPortElectric)");
							}
						}
					}
				}
				progressDialog.Step();
			}
			progressDialog.EndProgress();
			GC.KeepAlive(this);
		}
	}
}
