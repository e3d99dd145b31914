/*
 * Builds what a facility entity draws, the snap (search) points it offers on a drawing surface,
 * and the copy of its per-viewport settings when a viewport is duplicated. CreateDrawEntity gets
 * primitives from GetPrimitives, can overlay a recolored clipped set, and revises them for
 * insulation or normal display. It then adds centerline and centerarc primitives ahead of the
 * rest, so a check-mode color reaches both passes. CreateSearchPoints returns null off 2D surfaces
 * and otherwise follows one of three paths: the plan-mode design symbol, single-line depiction, or
 * full depiction with duct corner and edge points. CopyViewportInfo mirrors each per-viewport
 * collection from the source ID onto the copy ID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using Math = System.Math;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Line = ValleLia.Math.Line;
using SizeType = ValleLia.Entities.FacilityItems.SizeType;

namespace ValleLia.Entities.Facility
{
	/// <summary>機器の基底クラス</summary>
	public abstract partial class FacilityEntity : PartsEntity,
		IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete,
		IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
	{
		/// <summary>
		/// Returns null when CreateBasicDrawEntity gives null. Otherwise items go into the draw
		/// entity in this order: the clipped overlay, centerline and centerarc primitives, the
		/// remaining primitives, dummy areas, and the debug center line.
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			ContainerNode containerNode = null;

			DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}
			drawEntity.SymbolDraw = IsSymbol;
			// The same canSingleDepiction check later decides, with the insulation conditions,
			// whether insulation revision or normal revision is applied.
			drawEntity.SingleLayerStyle = canSingleDepiction(drawingSurface);

			containerNode = null;
			bool isClipped = false;
			// The third argument is false when the draw entity uses a temporary color. isClipped
			// reports clipping back to this method. containerNode is filled here for
			// ReviseNormalPrimitives and AddDummyAreasToDrawEntity further down.
			Primitives.Primitives primitives = GetPrimitives(drawingSurface, ref containerNode, !drawEntity.TemporaryColor, ref isClipped);

			// A second primitive set is fetched with the third argument false and revised the same
			// way as the main set. It is drawn as clones with hidden-line processing turned off
			// and pen color 1000, so the fetched primitives keep their own settings.
			if (isClipped && IsShowClipped(drawingSurface))
			{
				bool isClippedUnused = false;
				Primitives.Primitives clippedPrimitives = GetPrimitives(drawingSurface, ref containerNode, false, ref isClippedUnused);
				// This condition is repeated at the main revision below: insulation revision needs
				// insulation display on for the surface, a positive thickness, no single depiction
				// and the insulation property enabled.
				if (IsInsulationDisp(drawingSurface) && InsulationThickness > 0.0
					&& !this.canSingleDepiction(drawingSurface)
					&& this.EnablePropertyInsulation)
				{
					clippedPrimitives = ReviseInsulationPrimitives(clippedPrimitives, drawingSurface);
				}
				else
				{
					clippedPrimitives = ReviseNormalPrimitives(clippedPrimitives, drawingSurface, ref containerNode);
				}
				foreach (Primitive clippedValue in clippedPrimitives.Values)
				{
					Primitive clippedPrimitive = clippedValue.Clone();
					clippedPrimitive.HL_NoneHiddenLine = true;
					clippedPrimitive.SetPenColor((short)1000);
					clippedPrimitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
				}
			}

			if (IsInsulationDisp(drawingSurface) && InsulationThickness > 0.0
				&& !this.canSingleDepiction(drawingSurface)
				&& this.EnablePropertyInsulation)
			{
				primitives = ReviseInsulationPrimitives(primitives, drawingSurface);
			}
			else
			{
				primitives = ReviseNormalPrimitives(primitives, drawingSurface, ref containerNode);
			}
			// primitives is passed by ref and can be replaced here, so the null check comes after
			// this call.
			GetPrimitivesSearchPoints(drawingSurface, ref primitives);

			if (primitives != null)
			{
				// color stays Color.Empty unless check mode picks one. An empty color means
				// primitives are drawn with their own pen and are not cloned for recoloring.
				Color color = Color.Empty;
				// Check-mode coloring is skipped for the surface with this viewport ID.
				if (CheckMode && drawingSurface.ViewportID != 2147483651u)
				{
					// In floor check mode, shafts that are neither routes nor electric wire
					// symbols are colored by floor. A negative CheckModePoint.Z, for example -1.0,
					// gives the unset color. Otherwise the nearest floor name picks the color,
					// with the unset color again when no name is found.
					if (CheckModeSetting.IsFloorCheckMode() && IsShaft && !IsRoute() && !IsElectricWireSymbol())
					{
						Point checkModePoint = this.CheckModePoint;
						if (checkModePoint.Z < 0.0)
						{
							color = Application.SystemColors.CheckModeUnsetEntity;
						}
						else
						{
							Point checkModePoint2 = this.CheckModePoint;
							string nearFloorName = base.FloorHeightSetting.GetNearFloorName(checkModePoint2.Z);
							if (!string.IsNullOrEmpty(nearFloorName))
							{
								color = CheckModeSetting.CheckFloorColorSettings.GetColor(nearFloorName);
							}
							else
							{
								color = Application.SystemColors.CheckModeUnsetEntity;
							}
						}
					}
					else if (EnableSetCheckModeColor)
					{
						Point checkModePoint3 = this.CheckModePoint;
						color = GetDisplayCheckColor(checkModePoint3);
					}
				}

				// The first pass adds only centerline and centerarc keys and the second pass adds
				// all other keys, so center lines always enter the draw entity first. Cloning
				// before SetPenColor leaves the stored primitive unchanged.
				foreach (string key in primitives.Keys)
				{
					if (key.StartsWith("centerline") || key.StartsWith("centerarc"))
					{
						Primitive primitive = primitives[key];
						if (!color.IsEmpty)
						{
							primitive = primitive.Clone();
							primitive.SetPenColor(color);
						}
						primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
					}
				}
				foreach (string key2 in primitives.Keys)
				{
					if (key2.StartsWith("centerline") || key2.StartsWith("centerarc"))
					{
						continue;
					}
					Primitive primitive2 = primitives[key2];
					bool isCloned = false;
					// In drawings comparison, NotEraseLine primitives are cloned and painted blue.
					// isCloned prevents a second clone when a check-mode color is also applied.
					if (DrawingsComparison && primitive2.Paint == PaintFlags.NotEraseLine)
					{
						isCloned = true;
						primitive2 = primitive2.Clone();
						primitive2.Paint = PaintFlags.Blue;
					}
					if (!color.IsEmpty)
					{
						if (!isCloned)
						{
							primitive2 = primitive2.Clone();
						}
						primitive2.SetPenColor(color);
					}
					// Point primitives whose keys name a search point, a design symbol port or an
					// electric wire port are not drawn. All other point primitives and all
					// non-point primitives are drawn.
					if (primitive2.GetType() == typeof(Primitives.Point))
					{
						if (key2.IndexOf("(SearchPoint)") <= 0 && key2.IndexOf("(SearchPointS)") <= 0
							&& key2.IndexOf("DesignSymbolConnectingPort") < 0 && key2.IndexOf("DesignSymbolSearchPoint") < 0
							&& key2.IndexOf("ConnectingPortElectricWire") < 0)
						{
							primitive2.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
						}
					}
					else
					{
						primitive2.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
					}
				}
			}

			// Uses the containerNode set by GetPrimitives and ReviseNormalPrimitives above, or
			// null if neither set it.
			AddDummyAreasToDrawEntity(drawEntity, drawingSurface, containerNode);

			// Debug-only output for exact Pipe or Duct types (the GetType comparison excludes
			// subclasses). The route center line is transformed by the surface matrix and then its
			// scale, and drawn hidden with cross-with-circle marks at its start S and end E.
			if (Application.Debug && Application.get_Debug("芯々の表示") && IsRoute())
			{
				if (GetType() == typeof(Pipe) || GetType() == typeof(Duct))
				{
					Line routeCenterLine = GetRouteCenterLine();
					Matrix transformMatrix = drawingSurface.TransformMatrix;
					routeCenterLine.op_MultiplicationAssignment(transformMatrix);
					routeCenterLine.op_MultiplicationAssignment(drawingSurface.TransformScale);

					GdiItem gdiItem = new GdiItem();
					gdiItem.Hide = true;
					gdiItem.AddLine(routeCenterLine);
					drawEntity.AddGdiItem(gdiItem);
					GdiPointItem gdiPointItem = new GdiPointItem();
					gdiPointItem.Hide = true;
					var s = routeCenterLine.S.op_Implicit();
					gdiPointItem.Point = s;
					gdiPointItem.Type = PointMark.Type.CrossWithCircle;
					drawEntity.AddGdiItem(gdiPointItem);
					GdiPointItem gdiPointItem2 = new GdiPointItem();
					gdiPointItem2.Hide = true;
					var e = routeCenterLine.E.op_Implicit();
					gdiPointItem2.Point = e;
					gdiPointItem2.Type = PointMark.Type.CrossWithCircle;
					drawEntity.AddGdiItem(gdiPointItem2);
				}
			}
			GC.KeepAlive(this);

			return drawEntity;
		}

		/// <summary>
		/// Only Drawing2D surfaces get search points. The plan-mode symbol path and the
		/// single-depiction path return early. The full-depiction path falls through to the end and
		/// also appends the base class points.
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			if (drawingSurface.Type != DrawingSurfaceType.Drawing2D)
			{
				GC.KeepAlive(this);
				return null;
			}

			// Plan-mode path for a design symbol that is single-depicted and can extend chained
			// items. It collects port points, primitive points except ChainedItemPoint keys,
			// BasePoint, and speaker points when the range circle is shown.
			if (Application.PlanMode && canSingleDepiction(drawingSurface) && CanExtendChainedItem(drawingSurface) && IsDesignSymbol())
			{
				SearchPoints searchPoints = new SearchPoints();
				AddDesignSymbolPortSearchPoints(searchPoints, drawingSurface, false, true);

				Primitives.Primitives primitives = GetPrimitives(drawingSurface);
				if (primitives != null)
				{
					foreach (string key in primitives.Keys)
					{
						if (key.StartsWith("ChainedItemPoint"))
						{
							continue;
						}
						Primitive primitive = primitives[key];
						primitive?.AddSearchPoints(searchPoints, drawingSurface);
					}
				}

				Point point = base.BasePoint;
				searchPoints.AddPoint("BasePoint", point, drawingSurface);

				if (IsSpeaker() && get_ShowSpeakerRangeCircle(drawingSurface.BaseViewportID))
				{
					AddSpeakerSearchPoints(searchPoints, drawingSurface);
				}
				return searchPoints;
			}
			// Single-depiction path. Chained-item connect points are added here only when chained
			// items cannot be extended on this surface.
			if (canSingleDepiction(drawingSurface))
			{
				SearchPoints searchPoints2 = new SearchPoints();
				AddDesignSymbolPortSearchPoints(searchPoints2, drawingSurface, true, true);
				if (!IsDesignSymbol())
				{
					AddConnectingPortElectricWire(searchPoints2, drawingSurface, false);
				}
				Primitives.Primitives primitives2 = GetPrimitives(drawingSurface);
				if (primitives2 != null)
				{
					foreach (string key2 in primitives2.Keys)
					{
						if (key2.StartsWith("ChainedItemPoint"))
						{
							continue;
						}
						Primitive primitive2 = primitives2[key2];
						primitive2?.AddSearchPoints(searchPoints2, drawingSurface);
					}
				}

				if (!CanExtendChainedItem(drawingSurface))
				{
					Point point2 = base.BasePoint;
					// The starting point is BasePoint. It becomes the mark point only when chained
					// items have no single point of their own and a single mark is shown.
					if (!CanSingleChainedItemPoint())
					{
						if (IsShowSingleMark())
						{
							point2 = GetMarkPoint(drawingSurface);
						}
					}
					// Each chained item's connect point is either taken from GetSingleChainedItem,
					// or built from a copy so the stored item is not changed. For non-machines the
					// copy is moved from the starting point and projected onto the item. Example:
					// start (0,0,0), Vector (1,0,0) and SingleBendLength 200 give (200,0,0) before
					// projection.
					if (items != null && items.Count > 0 && IsShowSingleMark())
					{
						foreach (ChainedItem value in items.Dictionary.Values)
						{
							ChainedItem chainedItem;
							if (CanSingleChainedItemPoint())
							{
								chainedItem = GetSingleChainedItem(value.No, drawingSurface);
							}
							else
							{
								ChainedItem chainedItem2 = new ChainedItem();
								chainedItem2.Copy(value);
								chainedItem = chainedItem2;
								if (!IsMachine())
								{
									// Duct bends move along the item's Vector. Other non-electric
									// bends move by GetSingleMoveVector only when
									// EqualRadiusSingleDouble is false. Electric bends keep the
									// copied point.
									if (IsPipeBend())
									{
										if (!IsElectric())
										{
											PipeBend pipeBend = this as PipeBend;
											if (pipeBend != null)
											{
												if (IsDuct())
												{
													Point vector = value.Vector * pipeBend.SingleBendLength;
													Point point3 = point2 + vector;
													Point point4 = chainedItem.Project(point3);
													chainedItem.Point = point4;
												}
												else if (!pipeBend.EqualRadiusSingleDouble())
												{
													Point singleMoveVector = GetSingleMoveVector(value.No, 0.0, drawingSurface);
													Point point5 = point2 + singleMoveVector;
													Point point6 = chainedItem.Project(point5);
													chainedItem.Point = point6;
												}
											}
										}
									}
									else
									{
										Point singleMoveVector2 = GetSingleMoveVector(value.No, 0.0, drawingSurface);
										Point point7 = point2 + singleMoveVector2;
										Point point8 = chainedItem.Project(point7);
										chainedItem.Point = point8;
									}
								}
							}
							// An empty purpose name falls back to the entity purpose's PurposeType
							// when the purpose property is enabled. It can stay empty when there
							// is no purpose.
							string text = value.PurposeName;
							if (string.IsNullOrEmpty(text) && EnablePropertyPurpose)
							{
								Purpose purpose = GetPurpose();
								if (purpose != null)
								{
									text = purpose.PurposeType;
								}
							}
							searchPoints2.AddConnectPoint("ConnectPoint" + "(" + chainedItem.No + ")", text, chainedItem.ConnectEnd, chainedItem.Point, drawingSurface);
						}
					}
				}
				// In electric option or mode, one electric connect point is added at BasePoint
				// only if no existing search point's property name contains the design-symbol
				// electric port tag. This keeps the port from being added twice.
				if (Application.Info.ElectricOption || Application.ElectricMode)
				{
					if (IsShowSingleConnectPortForElectricMode())
					{
						bool existsElectricPort = false;
						for (int i = 0; i < searchPoints2.Count; i++)
						{
							if (!string.IsNullOrEmpty(searchPoints2.List[i].PropertyName) && searchPoints2.List[i].PropertyName.IndexOf("(DesignSymbolConnectingPortElectric)") != -1)
							{
								existsElectricPort = true;
								break;
							}
						}
						if (!existsElectricPort)
						{
							Point point9 = base.BasePoint;
							Point empty = Point.Empty;
							searchPoints2.AddConnectPoint("SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))[" + empty.ToString() + "]", "電気(配線)", true, point9, drawingSurface, true);
						}
					}
				}
				Point point10 = base.BasePoint;
				searchPoints2.AddPoint("BasePoint", point10, drawingSurface);

				if (IsSpeaker() && get_ShowSpeakerRangeCircle(drawingSurface.BaseViewportID))
				{
					AddSpeakerSearchPoints(searchPoints2, drawingSurface);
				}
				return searchPoints2;
			}
			// Full-depiction path. Insulation search points come from a separate collection filled
			// by ReviseInsulationPrimitives, not from its return value.
			SearchPoints searchPoints3 = new SearchPoints();
			if (IsInsulationDisp(drawingSurface) && InsulationThickness > 0.0
				&& !this.canSingleDepiction(drawingSurface) && this.EnablePropertyInsulation)
			{
				Primitives.Primitives primitives3 = GetPrimitives(drawingSurface);
				if (primitives3 != null)
				{
					Primitives.Primitives primitives4 = new Primitives.Primitives();
					ReviseInsulationPrimitives(primitives3, drawingSurface, primitives4);
					foreach (Primitive value2 in primitives4.Values)
					{
						value2.AddSearchPoints(searchPoints3, drawingSurface);
					}
				}
			}
			// Electric wire ports are added directly with the flag false. The flag-true variant is
			// collected separately in searchPoints4 below.
			AddConnectingPortElectricWire(searchPoints3, drawingSurface, false);
			// The separately collected ports are merged only if there are any. With the
			// base-point-only setting, they are replaced by one electric connect point at
			// BasePoint.
			if (IsShowSingleConnectPort())
			{
				SearchPoints searchPoints4 = new SearchPoints();
				AddDesignSymbolPortSearchPoints(searchPoints4, drawingSurface, true, false);
				if (!IsDesignSymbol())
				{
					AddConnectingPortElectricWire(searchPoints4, drawingSurface, true);
				}
				if (searchPoints4.Count > 0)
				{
					if (IsShowSingleConnectPortOfBasePointOnly())
					{
						Point point11 = base.BasePoint;
						Point empty2 = Point.Empty;
						searchPoints3.AddConnectPoint("SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))[" + empty2.ToString() + "]", "電気(配線)", true, point11, drawingSurface, true);
					}
					else
					{
						searchPoints3.Add(searchPoints4);
					}
				}
			}
			// Same duplicate check as the single-depiction path: the base-point electric port is
			// added only when no listed property name already carries the tag.
			if (Application.Info.ElectricOption || Application.ElectricMode)
			{
				if (IsShowSingleConnectPortForElectricMode())
				{
					bool existsElectricPort2 = false;
					for (int j = 0; j < searchPoints3.Count; j++)
					{
						if (!string.IsNullOrEmpty(searchPoints3.List[j].PropertyName) && searchPoints3.List[j].PropertyName.IndexOf("(DesignSymbolConnectingPortElectric)") != -1)
						{
							existsElectricPort2 = true;
							break;
						}
					}
					if (!existsElectricPort2)
					{
						Point point12 = base.BasePoint;
						Point empty3 = Point.Empty;
						searchPoints3.AddConnectPoint("SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))[" + empty3.ToString() + "]", "電気(配線)", true, point12, drawingSurface, true);
					}
				}
			}
			// Connect points for chained items, skipped for both bump hopper kinds. Purpose names
			// fall back as in the single-depiction path.
			if (items != null && items.Count > 0 && !this.IsBumpHopper() && !this.IsCubeCylinderBumpHopper())
			{
				foreach (ChainedItem value3 in items.Dictionary.Values)
				{
					string purposeName = value3.PurposeName;
					if (string.IsNullOrEmpty(purposeName) && EnablePropertyPurpose)
					{
						Purpose purpose2 = GetPurpose();
						if (purpose2 != null)
						{
							purposeName = purpose2.PurposeType;
						}
					}
					searchPoints3.AddConnectPoint("ConnectPoint" + "(" + value3.No + ")", purposeName, value3.ConnectEnd, value3.Point, drawingSurface);
					// Rectangular duct corners are offset by half the outer width along YVector
					// and half the outer height along Normal. Example: point (0,0,0), YVector
					// (1,0,0), Normal (0,0,1), W 400, H 200 give LeftTop (-200,0,100), RightTop
					// (200,0,100), LeftBottom (-200,0,-100) and RightBottom (200,0,-100).
					if (value3.Size.Type == SizeType.RectDuct)
					{
						Point vector2 = value3.YVector * (value3.Size.WOutside * 0.5);
						double leftTopHalfHeight = value3.Size.HOutside * 0.5;
						Point vector3 = value3.Normal * leftTopHalfHeight;
						Point point13 = value3.Point + vector3 - vector2;
						Point vector4 = value3.YVector * (value3.Size.WOutside * 0.5);
						double rightTopHalfHeight = value3.Size.HOutside * 0.5;
						Point vector5 = value3.Normal * rightTopHalfHeight;
						Point point14 = value3.Point + vector5 + vector4;
						Point vector6 = value3.YVector * (value3.Size.WOutside * 0.5);
						double leftBottomHalfHeight = value3.Size.HOutside * 0.5;
						Point vector7 = value3.Normal * leftBottomHalfHeight;
						Point point15 = value3.Point - vector7 - vector6;
						Point vector8 = value3.YVector * (value3.Size.WOutside * 0.5);
						double rightBottomHalfHeight = value3.Size.HOutside * 0.5;
						Point vector9 = value3.Normal * rightBottomHalfHeight;
						Point point16 = value3.Point - vector9 + vector8;
						searchPoints3.AddPoint("LeftTopPoint" + "(" + value3.No + ")", point13, drawingSurface, true);
						searchPoints3.AddPoint("RightTopPoint" + "(" + value3.No + ")", point14, drawingSurface, true);
						searchPoints3.AddPoint("LeftBottomPoint" + "(" + value3.No + ")", point15, drawingSurface, true);
						searchPoints3.AddPoint("RightBottomPoint" + "(" + value3.No + ")", point16, drawingSurface, true);

						// Flange corner points are added only when the flange property is enabled,
						// the part is not a cardboard duct, and GetFlangeRectangle returns true.
						// Edges 0 to 3 are named right-top, left-top, left-bottom and
						// right-bottom.
						if (this.EnablePropertyFlangeType && !this.IsCardboardDuct())
						{
							Rectangle rectangle = default(Rectangle);
							if (Flange.GetFlangeRectangle(this, value3, ref rectangle))
							{
								Point edge = rectangle.get_Edge(0);
								searchPoints3.AddPoint("RightTopFlangePoint" + "(" + value3.No + ")", edge, drawingSurface, true);
								Point edge2 = rectangle.get_Edge(1);
								searchPoints3.AddPoint("LeftTopFlangePoint" + "(" + value3.No + ")", edge2, drawingSurface, true);
								Point edge3 = rectangle.get_Edge(2);
								searchPoints3.AddPoint("LeftBottomFlangePoint" + "(" + value3.No + ")", edge3, drawingSurface, true);
								Point edge4 = rectangle.get_Edge(3);
								searchPoints3.AddPoint("RightBottomFlangePoint" + "(" + value3.No + ")", edge4, drawingSurface, true);
							}
						}

						// On-line snaps run along the four sides of the outer outline, built from
						// the corner points computed above.
						Line line = new Line(point14, point13);
						searchPoints3.AddOnLine("OnLineTop" + "(" + value3.No + ")", line, drawingSurface);
						Line line2 = new Line(point15, point16);
						searchPoints3.AddOnLine("OnLineBottom" + "(" + value3.No + ")", line2, drawingSurface);
						Line line3 = new Line(point13, point15);
						searchPoints3.AddOnLine("OnLineLeft" + "(" + value3.No + ")", line3, drawingSurface);
						Line line4 = new Line(point16, point14);
						searchPoints3.AddOnLine("OnLineRight" + "(" + value3.No + ")", line4, drawingSurface);
					}
					else if (this.IsCircleDuctParts() || this.IsCubeCylinderHopper() || IsCubeCylinderCanvas()
						|| IsSpiralSilentElbow() || IsSpiralSilencer())
					{
						// Round duct parts, the listed hopper and canvas kinds, and spiral parts
						// take four edge points from the chained item's rectangle. Among these,
						// only circle duct parts also get flange edge points.
						var rectangle2 = value3.GetRectangle();
						Point top = rectangle2.Top;
						searchPoints3.AddPoint("TopEdgePoint" + "(" + value3.No + ")", top, drawingSurface, true);
						Point left = rectangle2.Left;
						searchPoints3.AddPoint("LeftEdgePoint" + "(" + value3.No + ")", left, drawingSurface, true);
						Point bottom = rectangle2.Bottom;
						searchPoints3.AddPoint("BottomEdgePoint" + "(" + value3.No + ")", bottom, drawingSurface, true);
						Point right = rectangle2.Right;
						searchPoints3.AddPoint("RightEdgePoint" + "(" + value3.No + ")", right, drawingSurface, true);

						if (this.EnablePropertyFlangeType && (this.IsCircleDuctParts()))
						{
							var rectangle3 = default(Rectangle);
							if (Flange.GetFlangeRectangle(this, value3, ref rectangle3))
							{
								Point top2 = rectangle3.Top;
								searchPoints3.AddPoint("TopFlangePoint" + "(" + value3.No + ")", top2, drawingSurface, true);
								Point left2 = rectangle3.Left;
								searchPoints3.AddPoint("LeftFlangePoint" + "(" + value3.No + ")", left2, drawingSurface, true);
								Point bottom2 = rectangle3.Bottom;
								searchPoints3.AddPoint("BottomFlangePoint" + "(" + value3.No + ")", bottom2, drawingSurface, true);
								Point right2 = rectangle3.Right;
								searchPoints3.AddPoint("RightFlangePoint" + "(" + value3.No + ")", right2, drawingSurface, true);
							}
						}
					}
				}
			}
			// Base class search points are appended after the entity's own points, followed by
			// speaker points when the range circle is shown.
			searchPoints3.Add(base.CreateSearchPoints(drawingSurface));

			if (IsSpeaker() && get_ShowSpeakerRangeCircle(drawingSurface.BaseViewportID))
			{
				AddSpeakerSearchPoints(searchPoints3, drawingSurface);
			}
			return searchPoints3;
		}

		/// <summary>多重図形の作図ID(図形IDまたは範囲ID)を取得</summary>
		public override uint GetSingleIdOfSearchPoints()
		{
			// Returns 0 for non-routes or when there is no container node. Otherwise it returns
			// the container node's single ID at index 0.
			uint result = 0u;
			if (IsRoute())
			{
				ContainerNode containerNode = GetContainerNode();
				if (containerNode != null)
				{
					result = containerNode.get_SingleID(0);
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
		{
			// The base copy runs first, then the backup is cleared before any per-viewport
			// collection changes.
			base.CopyViewportInfo(sourceViewportID, copyViewportID);

			base.Backup(BackupHiddenLinesMode.Clear);

			// For each ID list, any entry for the copy ID is removed first, then the copy ID is
			// added only if the source is present. The copy ends up matching the source's
			// membership: source in, copy out gives copy added; source out, copy in gives copy
			// removed.
			if (viewportIDs != null)
			{
				if (viewportIDs.Contains(copyViewportID))
				{
					viewportIDs.Remove(copyViewportID);
				}
				if (viewportIDs.Contains(sourceViewportID))
				{
					viewportIDs.Add(copyViewportID);
				}
			}
			if (hideViewportIDs != null)
			{
				if (hideViewportIDs.Contains(copyViewportID))
				{
					hideViewportIDs.Remove(copyViewportID);
				}
				if (hideViewportIDs.Contains(sourceViewportID))
				{
					hideViewportIDs.Add(copyViewportID);
				}
			}
			if (insulationDispViewportIDs != null)
			{
				if (insulationDispViewportIDs.Contains(copyViewportID))
				{
					insulationDispViewportIDs.Remove(copyViewportID);
				}
				if (insulationDispViewportIDs.Contains(sourceViewportID))
				{
					insulationDispViewportIDs.Add(copyViewportID);
				}
			}
			// Keyed maps follow the same rule. Removing the copy key first means the Add that
			// follows never meets an existing entry, and the copy takes the source's value.
			if (singleScales != null)
			{
				if (singleScales.ContainsKey(copyViewportID))
				{
					singleScales.Remove(copyViewportID);
				}
				if (singleScales.ContainsKey(sourceViewportID))
				{
					singleScales.Add(copyViewportID, singleScales[sourceViewportID]);
				}
			}
			if (singleHides != null)
			{
				if (singleHides.ContainsKey(copyViewportID))
				{
					singleHides.Remove(copyViewportID);
				}
				if (singleHides.ContainsKey(sourceViewportID))
				{
					singleHides.Add(copyViewportID, singleHides[sourceViewportID]);
				}
			}
			if (flangeTypes != null)
			{
				if (flangeTypes.ContainsKey(copyViewportID))
				{
					flangeTypes.Remove(copyViewportID);
				}
				if (flangeTypes.ContainsKey(sourceViewportID))
				{
					flangeTypes.Add(copyViewportID, flangeTypes[sourceViewportID]);
				}
			}
			if (displayLevels != null)
			{
				if (displayLevels.ContainsKey(copyViewportID))
				{
					displayLevels.Remove(copyViewportID);
				}
				if (displayLevels.ContainsKey(sourceViewportID))
				{
					displayLevels.Add(copyViewportID, displayLevels[sourceViewportID]);
				}
			}
			// Emergency lighting and speaker settings copy their own per-viewport data.
			if (emergencyLightingSetting != null)
			{
				emergencyLightingSetting.CopyViewportInfo(sourceViewportID, copyViewportID);
			}
			if (symbolSubScriptItems != null)
			{
				// Subscript item values are copied with the indexer, which overwrites. Unlike the
				// collections above, an existing copy entry is left in place when the source has
				// none.
				foreach (SymbolSubScriptItem symbolSubScriptItem in symbolSubScriptItems)
				{
					var rdPoint = default(Point);
					if (symbolSubScriptItem.Offsets != null && symbolSubScriptItem.Offsets.TryGetValue(sourceViewportID, out rdPoint))
					{
						symbolSubScriptItem.Offsets[copyViewportID] = rdPoint;
					}
					var rdPoint2 = default(Point);
					if (symbolSubScriptItem.Normals != null && symbolSubScriptItem.Normals.TryGetValue(sourceViewportID, out rdPoint2))
					{
						symbolSubScriptItem.Normals[copyViewportID] = rdPoint2;
					}
					var rdPoint3 = default(Point);
					if (symbolSubScriptItem.Vectors != null && symbolSubScriptItem.Vectors.TryGetValue(sourceViewportID, out rdPoint3))
					{
						symbolSubScriptItem.Vectors[copyViewportID] = rdPoint3;
					}
					double value;
					if (symbolSubScriptItem.Sizes != null && symbolSubScriptItem.Sizes.TryGetValue(sourceViewportID, out value))
					{
						symbolSubScriptItem.Sizes[copyViewportID] = value;
					}
					double value2;
					if (symbolSubScriptItem.Magnifications != null && symbolSubScriptItem.Magnifications.TryGetValue(sourceViewportID, out value2))
					{
						symbolSubScriptItem.Magnifications[copyViewportID] = value2;
					}
				}
			}
			if (speakerSetting != null)
			{
				speakerSetting.CopyViewportInfo(sourceViewportID, copyViewportID);
			}
			GC.KeepAlive(this);
		}
	}
}
