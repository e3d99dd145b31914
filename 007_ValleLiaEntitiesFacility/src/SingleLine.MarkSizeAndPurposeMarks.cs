/*
 * Works out the size and placement of the purpose marks drawn on a single-line route symbol. It
 * also finds the port numbers that link a junction to a route, and reads a property value shared
 * by the routes listed in OnLineIDs. In zone check mode it colours line areas by the zones they
 * cross. Automatic placement runs in this order: the public GetAutoPurposeMarkPoints gathers
 * LineArea segments from every on-line entity, then the private overload copies them with the
 * unset colour, adjusts them through ReviceLineAreas, and asks IsMarkDivide for points on each
 * single-line segment. Mark sizes come from measured text or from symbol part distances, divided
 * by the surface's TransformScale. Many methods call GC.KeepAlive(this) just before returning,
 * which keeps this instance reachable up to that point.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using ValleLia.Shading;
using System.Drawing;
using Point = ValleLia.Math.Point;
using SystemColors = ValleLia.Tools.SystemColors;
using Calc = ValleLia.Math.Calc;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 記号エンティティのクラス
	/// </summary>
	public partial class SingleLine : FacilityEntity, IRoute
	{
		/// <summary>
		/// 目的符号の幅を返す
		/// </summary>
		/// <param name="drawingSurface">描画サーフェイス</param>
		/// <returns>目的符号の幅</returns>
		private double GetMarkSize(IDrawingSurface drawingSurface, FacilityEntity doubleEntity)
		{
			// Stays 0 when Code is empty, or in parts path mode when there is no symbol part or no
			// drawing surface.
			double distance = 0;
			if (!String.IsNullOrEmpty(this.Code))
			{
				// Two ways of sizing: measure the text code in the purpose mark font, or sum the
				// two single-line distances stored on the symbol part.
				if (!this.CodePartsPathMode)
				{
					distance = this.GetCodeMarkSize(drawingSurface, doubleEntity);
				}
				else
				{
					PartsItem symbolParts = this.GetSymbolPartsItem();
					if (symbolParts != null && drawingSurface != null)
					{
						double markRatio;
						// When a paired entity is given, its ratio wins over this entity's own, so
						// both sides of a pair are sized alike.
						if (doubleEntity != null)
						{
							markRatio = doubleEntity.GetPurposeMarkRatio(drawingSurface);
						}
						else
						{
							markRatio = this.GetPurposeMarkRatio(drawingSurface);
						}
						double lineLength1 = StringConvert.ToDouble(symbolParts.GetPropertyValue("単線距離①"));
						double lineLength2 = StringConvert.ToDouble(symbolParts.GetPropertyValue("単線距離②"));
						// Converts a paper length into model units, e.g. distances 3 and 5, ratio
						// 2, TransformScale 4 give (3+5)*2/4 = 4.
						distance = (lineLength1 + lineLength2) * markRatio / drawingSurface.TransformScale;
					}
				}
			}
			GC.KeepAlive(this);
			return distance;
		}

		/// <summary>
		/// Measures the code text with a centred, scaled font Setting and returns its width in
		/// model units. A null surface skips the measurement and returns GetPaperMarkSize(null)
		/// with no TransformScale division.
		/// </summary>
		private double GetCodeMarkSize(IDrawingSurface drawingSurface, FacilityEntity doubleEntity)
		{
			if (drawingSurface != null)
			{
				Setting setting = new Setting();
				setting.FamilyName = this.SingleLineSetting.PurposeMarkFont;
				setting.Fitting = Alignment.Center;
				setting.Position = Alignment.Center;
				setting.Scaling = true;
				if (doubleEntity != null)
				{
					// The paired entity supplies the paper size, matching the choice of ratio in
					// GetMarkSize.
					setting.Size = doubleEntity.GetPaperMarkSize(drawingSurface);
				}
				else
				{
					setting.Size = this.GetPaperMarkSize(drawingSurface);
				}
				setting.String = this.code;
				// PurposeMarkRatio is treated as a percentage and divided by 100 to get the
				// magnification.
				setting.Magnification = this.SingleLineSetting.PurposeMarkRatio / 100;

				DrawingData data = setting.CreateDrawingData();
				if (data != null)
				{
					double n7 = data.Range.Width;
					// Scales the character width by the text range against MaxPaperMarkSize, then
					// adds one paper unit, e.g. CharacterWidth 2, Range.Width 10, MaxPaperMarkSize
					// 5 gives 2*10/5+1 = 5.
					double n6 = data.CharacterWidth * n7 / MaxPaperMarkSize + 1;
					double distance = n6 / drawingSurface.TransformScale;
					GC.KeepAlive(this);
					return distance;
				}
				else
				{
					// Without drawing data, each character is counted as setting.Size wide, e.g. 3
					// characters at size 2 give 2*3+1 = 7 before dividing by TransformScale.
					double length = code.Length;
					double n4 = setting.Size * length + 1;
					double distance = n4 / drawingSurface.TransformScale;
					GC.KeepAlive(this);
					return distance;
				}
			}
			GC.KeepAlive(this);
			return GetPaperMarkSize(drawingSurface);
		}

		/// <summary>
		/// 画面スケール
		/// </summary>
		/// <param name="drawingSurface">描画サーフェイス</param>
		/// <returns>画面スケール</returns>
		private double GetSingleScale(IDrawingSurface drawingSurface)
		{
			// Starts from the first route's SingleScale for the viewport and shrinks it by the
			// smallest mark interpolater of any wedge node next to the first or last route. lScale
			// starts at 1, so only interpolaters below 1 change the result. Without a surface or
			// first route the result is 1.
			Container container = null;
			double viewScale = 1;
			if (drawingSurface != null)
			{
				container = null;
				FacilityEntity fent = this.GetFirstRoute();
				if (fent != null)
				{
					viewScale = fent.get_SingleScale(drawingSurface.ViewportID);
					double lScale = 1;
					// At most two passes: the first route, then the last route. The last route is
					// dropped when it has the same ID as the first. If the node or container is
					// missing, fent is not advanced, so the second pass looks at the same route
					// again.
					for (int i = 0; i < 2 && fent != null; i++)
					{
						// container is passed by ref and filled in by GetContainerNode; the wedge
						// checks below need it to be non-null.
						ContainerNode node = fent.GetContainerNode(ref container);
						if (node != null && container != null)
						{
							ContainerNode node1 = node.GetMainNodeOfParentSide();
							if (node1 != null && node1.IsWedgeNode())
							{
								double scale = container.GetMarkInterpolater(node1, drawingSurface);
								if (lScale > scale)
								{
									lScale = scale;
								}
							}
							ContainerNode node2 = node.GetMainNodeOfBranchSide();
							if (node2 != null && node2.IsWedgeNode())
							{
								double scale = container.GetMarkInterpolater(node2, drawingSurface);
								if (lScale > scale)
								{
									lScale = scale;
								}
							}
							FacilityEntity entity = this.GetLastRoute();
							if (entity != null && entity.ID == fent.ID)
							{
								entity = null;
							}
							fent = entity;
						}
					}
					// Only the rounded minimum is applied, so a route with no wedge neighbours
					// keeps its plain SingleScale.
					viewScale = Calc.Round(lScale, 1) * viewScale;
				}
			}
			GC.KeepAlive(this);
			return viewScale;
		}

		/// <summary>
		/// Finds which port of junctionNode leads to routeNode. It tries the junction's own lookup
		/// first, then the parent port, then each branch port in order. It returns 0 when nothing
		/// matches or either node is null.
		/// </summary>
		private short GetPortNoJunctionToRoute(ContainerNode junctionNode, ContainerNode routeNode)
		{
			if (junctionNode != null && routeNode != null)
			{
				// 接続しているルートは PortNo に登録されているか
				short portNo = (short)(junctionNode.GetPortNo(routeNode));
				// 0 from GetPortNo means "not registered", so the port-side searches below are
				// tried.
				if (portNo != 0)
				{
					GC.KeepAlive(this);
					return portNo;
				}
				if (junctionNode.Parent != null)
				{
					ContainerNode node = junctionNode.GetRouteNodeOfPortNoSide(junctionNode.PortNo.Parent);
					// Casting to Object forces a reference comparison, so any == operator defined
					// on ContainerNode is bypassed.
					if ((Object)routeNode == (Object)node)
					{
						short result = junctionNode.PortNo.Parent;
						GC.KeepAlive(this);
						return result;
					}
				}
				for (int i = 0; i < junctionNode.PortNo.Branches.Count; i++)
				{
					ContainerNode node = junctionNode.GetRouteNodeOfPortNoSide(junctionNode.PortNo[i]);
					if ((Object)routeNode == (Object)node)
					{
						short result = junctionNode.PortNo[i];
						GC.KeepAlive(this);
						return result;
					}
				}
				GC.KeepAlive(this);
				return 0;
			}
			return 0;
		}

		/// <summary>
		/// Only the first entity in OnLineIDs that resolves to a route is checked. It is returned
		/// if it is a neck, otherwise null. Missing or non-route IDs before it are skipped.
		/// </summary>
		private FacilityEntity GetNeckRoute()
		{
			if (this.OnLineIDs.Count == 0)
			{
				GC.KeepAlive(this);
				return null;
			}
			else
			{
				foreach (uint id in this.OnLineIDs)
				{
					FacilityEntity obj = base.FindEntity(id) as FacilityEntity;
					if (obj != null && obj.IsRoute())
					{
						if (obj.IsNeck())
						{
							GC.KeepAlive(this);
							return obj;
						}
						else
						{
							GC.KeepAlive(this);
							return null;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// ルートが天ぷら表現かどうか
		/// </summary>
		/// <param name="fent">記号線が接続されているファシリティエンティティ</param>
		/// <returns>天ぷら表現ならTrue</returns>
		private bool IsInversionRoute(FacilityEntity fent)
		{
			// Asks the route itself whether it uses the inversion (tempura) drawing. Only Pipe,
			// Duct and ElRack can answer; any other type, or null, gives false.
			if (fent != null)
			{
				Pipe pipe = fent as Pipe;
				if (pipe != null)
				{
					bool tempura = pipe.IsInversionRoute();
					GC.KeepAlive(this);
					return tempura;
				}
				Duct duct = fent as Duct;
				if (duct != null)
				{
					bool tempura = duct.IsInversionRoute();
					GC.KeepAlive(this);
					return tempura;
				}
				ElRack rack = fent as ElRack;
				if (rack != null)
				{
					bool tempura = rack.IsInversionRoute();
					GC.KeepAlive(this);
					return tempura;
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Chooses the end point on item for a duct joint. The centres of chained items e1 and e2
		/// are projected onto item, and the projection lying further along item.Vector is kept. If
		/// the projections coincide, the e2 projection is used. If either chained item is missing,
		/// item's own centre is returned.
		/// </summary>
		private Point GetDuctJointPoint(FacilityEntity fent, ChainedItem item, short e1, short e2)
		{
			ChainedItem fromItem = fent.get_ChainedItem(e1);
			ChainedItem toItem = fent.get_ChainedItem(e2);
			Point endPoint = item.CenterPoint;
			if (fromItem != null && toItem != null)
			{
				Point fromPoint = fromItem.CenterPoint;
				Point projectFrom = item.Project(fromPoint);
				Point toPoint = toItem.CenterPoint;
				Point projectTo = item.Project(toPoint);
				if (!projectFrom.IsNear(projectTo))
				{
					Point dropProjectFrom = projectFrom - projectTo;
					// A positive component of (from minus to) along item.Vector means the e1
					// projection lies ahead of the e2 projection.
					if (dropProjectFrom.ComponentsOfVector(item.Vector) > 0)
					{
						endPoint = projectFrom;
					}
					else
					{
						endPoint = projectTo;
					}
				}
				else
				{
					endPoint = projectTo;
				}
			}
			GC.KeepAlive(this);
			return endPoint;
		}

		/// <summary>
		/// Builds the move handle for a purpose mark. None is built for unit charts, or when the
		/// base class gives no tracker.
		/// </summary>
		private Tracker CreatePurposeMarkMoveTracker(IDrawingSurface drawingSurface, int trackerNumber, Point point)
		{
			if (this.IsUnitChart())
			{
				return null;
			}
			// The tag joins layout ID, viewport ID, entity ID and tracker number with pipes, e.g.
			// "TrackerInfo|1|2|30|0", so the PurposeMarkMove command can tell which mark on which
			// view was dragged.
			string tag = string.Format("TrackerInfo|{0}|{1}|{2}|{3}", drawingSurface.LayoutID , drawingSurface.ViewportID ,this.ID , trackerNumber);
			Tracker tracker = base.CreateBasicTracker(drawingSurface, point, "Cmd.Facility.PurposeMarkMove", tag);
			if (tracker == null)
			{
				return null;
			}
			tracker.ClientColorNo = SystemColorNo.Red;
			tracker.Type = TrackerType.State;
			tracker.Mode = TrackerMode.Move;
			tracker.CursorName = "Move";
			return tracker;
		}

		/// <summary>
		/// Colours uncoloured line areas in zone check mode. It collects the zone lines inside
		/// every area, then splits single-line areas where zones begin and end, and gives mark
		/// areas the colour at their midpoint. areaList is changed in place, and pieces are
		/// inserted into it.
		/// </summary>
		private void SetZoneColor(List<LineArea> areaList)
		{
			if (!CheckModeSetting.IsZoneCheckMode() || areaList == null || areaList.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}
			// Nothing to do if every area already has a colour.
			if (!areaList.Exists(x => x.Color.IsEmpty))
			{
				GC.KeepAlive(this);
				return;
			}

			ZoneLines zoneLines = new ZoneLines();
			Pipe pipe = this.GetFirstRoute() as Pipe;
			foreach (LineArea area in areaList)
			{
				ZoneLines lines;
				if (pipe != null)
				{
					// Sprinkler flex pipes and flexible ducts get their zone lines from the pipe's
					// flex variant; all other routes use this entity's GetZoneInnerLines.
					if (!(pipe.PartsID.IsSprinklerFlex() || pipe.IsFlexibleDuct()))
					{
						lines = this.GetZoneInnerLines(area.S, area.E, true);
					}
					else
					{
						lines = pipe.GetZoneInnerLinesFlex(area.S, area.E);
					}
				}
				else
				{
					lines = this.GetZoneInnerLines(area.S, area.E, true);
				}
				if (lines != null && lines.Count > 0)
				{
					zoneLines.AddRange(lines);
				}
			}

			int i = 0;
			// An index loop rather than foreach, because pieces are inserted into areaList while
			// it is walked; i is moved to skip the inserted pieces.
			while (i < areaList.Count)
			{
				LineArea area = areaList[i];
				if (area.Color.IsEmpty)
				{
					Color color;
					color = Application.SystemColors.CheckModeUnsetEntity;
					area.Color = color;
					switch (area.Type)
					{
					case LineArea.LineType.SingleLine:
						foreach (ZoneLine zLine in zoneLines)
						{
							bool fromFlag = false;
							bool toFlag = false;
							Line lLine = new Line(area.S, area.E);
							// The flags tell which zone line ends fall inside the area: both set
							// means the zone sits in the middle, one set means it covers one end,
							// and neither set (with a clip) means it covers the whole area.
							if (this.ClipOnLine(lLine, zLine.Line, ref fromFlag, ref toFlag))
							{
								if (fromFlag || toFlag)
								{
									if (fromFlag)
									{
										if (toFlag)
										{
											// Three-way split: area keeps S up to the zone start;
											// fromArea takes the zone span in the zone colour;
											// toArea takes zone end to the old E in the unset
											// colour. fromArea goes in before area and toArea
											// after it, leaving i on toArea.
											LineArea fromArea = area.Clone();
											area.E = zLine.Line.S;

											fromArea.S = zLine.Line.S;

											fromArea.Color = zLine.Color;

											areaList.Insert(i++, fromArea);

											LineArea toArea = fromArea.Clone();
											fromArea.E = zLine.Line.E;

											toArea.S = zLine.Line.E;
											color = Application.SystemColors.CheckModeUnsetEntity;
											toArea.Color = color;

											Line line1 = new Line(area.S, area.E);
											area.DeleteHatchingLinesOutsideOfLine(line1);

											Line line2 = new Line(fromArea.S, fromArea.E);
											fromArea.DeleteHatchingLinesOutsideOfLine(line2);

											Line line3 = new Line(toArea.S, toArea.E);
											toArea.DeleteHatchingLinesOutsideOfLine(line3);

											// ClipFlag may carry an extra 10 on top of its bits.
											// The 10 is removed, bits are cleared, then the 10 is
											// added back, e.g. 13 becomes 3, 3 & ~2 is 1, and the
											// result is 11.
											int n = area.ClipFlag;
											bool tempFlag2 = (n >= 10);
											if (tempFlag2)
											{
												area.ClipFlag = n - 10;
											}
											int n1 = area.ClipFlag & ~2;
											area.ClipFlag = n1;
											if (tempFlag2)
											{
												area.ClipFlag = n1 + 10;
											}

											int n2 = fromArea.ClipFlag;
											bool tempFlag1 = (n2 >= 10);
											if (tempFlag1)
											{
												fromArea.ClipFlag = n2 - 10;
											}
											// The middle piece touches neither original end, so
											// both bits 1 and 2 are cleared (~3).
											int n3 = fromArea.ClipFlag & ~3;
											fromArea.ClipFlag = n3;
											if (tempFlag1)
											{
												fromArea.ClipFlag = n3 + 10;
											}

											int n4 = toArea.ClipFlag;
											bool tempFlag3 = (n4 >= 10);
											if (tempFlag3)
											{
												toArea.ClipFlag = n4 - 10;
											}
											int n5 = toArea.ClipFlag & ~1;
											toArea.ClipFlag = n5;
											if (tempFlag3)
											{
												toArea.ClipFlag = n5 + 10;
											}

											areaList.Insert(++i, toArea);
											// Later zone lines are clipped against the remaining
											// right-hand piece.
											area = toArea;
										}
										else
										{
											// The zone starts inside the area and runs past its
											// end: area ends at the zone start, and the tail in
											// the zone colour is inserted after it. area itself
											// stays current for later zone lines.
											LineArea fromArea = area.Clone();
											area.E = zLine.Line.S;

											fromArea.S = zLine.Line.S;

											fromArea.Color = zLine.Color;

											Line line1 = new Line(area.S, area.E);
											area.DeleteHatchingLinesOutsideOfLine(line1);

											Line line2 = new Line(fromArea.S, fromArea.E);
											fromArea.DeleteHatchingLinesOutsideOfLine(line2);

											int n = area.ClipFlag;
											bool tempFlag2 = (n >= 10);
											if (tempFlag2)
											{
												area.ClipFlag = n - 10;
											}
											int n1 = area.ClipFlag & ~2;
											area.ClipFlag = n1;
											if (tempFlag2)
											{
												area.ClipFlag = n1 + 10;
											}

											int n2 = fromArea.ClipFlag;
											bool tempFlag1 = (n2 >= 10);
											if (tempFlag1)
											{
												fromArea.ClipFlag = n2 - 10;
											}
											int n3 = fromArea.ClipFlag & ~1;
											fromArea.ClipFlag = n3;
											if (tempFlag1)
											{
												fromArea.ClipFlag = n3 + 10;
											}

											areaList.Insert(++i, fromArea);
										}
									}
									else
									{
										// The zone covers the area's start: area takes the zone
										// colour up to the zone end, and the unset remainder is
										// inserted after it and becomes current.
										LineArea fromArea = area.Clone();
										area.E = zLine.Line.E;
										area.Color = zLine.Color;

										fromArea.S = zLine.Line.E;

										color = Application.SystemColors.CheckModeUnsetEntity;
										fromArea.Color = color;

										Line line1 = new Line(area.S, area.E);
										area.DeleteHatchingLinesOutsideOfLine(line1);

										Line line2 = new Line(fromArea.S, fromArea.E);
										fromArea.DeleteHatchingLinesOutsideOfLine(line2);

										int n = area.ClipFlag;
										bool tempFlag2 = (n >= 10);
										if (tempFlag2)
										{
											area.ClipFlag = n - 10;
										}
										int n1 = area.ClipFlag & ~2;
										area.ClipFlag = n1;
										if (tempFlag2)
										{
											area.ClipFlag = n1 + 10;
										}

										int n2 = fromArea.ClipFlag;
										bool tempFlag1 = (n2 >= 10);
										if (tempFlag1)
										{
											fromArea.ClipFlag = n2 - 10;
										}
										int n3 = fromArea.ClipFlag & ~1;
										fromArea.ClipFlag = n3;
										if (tempFlag1)
										{
											fromArea.ClipFlag = n3 + 10;
										}

										areaList.Insert(++i, fromArea);
										area = fromArea;
									}
								}
								else
								{
									// The whole area lies in this zone, so it takes the colour and
									// no further zone lines are checked.
									area.Color = zLine.Color;
									break;
								}
							}
						}
						break;
					case LineArea.LineType.Mark:
						color = Application.SystemColors.CheckModeUnsetEntity;
						// Marks are coloured by the zone at their midpoint, e.g. S (0,0,0) and E
						// (4,2,0) sample (2,1,0); outside any zone the unset colour stays.
						Point point = (area.S + area.E) * 0.5;
						Color color2 = zoneLines.GetColor(point, color);
						area.Color = color2;
						break;
					}
				}
				++i;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads propertyName from every entity between the first and last route in OnLineIDs,
		/// inclusive. Entities in that span that are not routes are read too. Returns null without
		/// a container or a route, or when no entity has the parameter. Returns "" when two
		/// non-empty values differ, e.g. "A","A" gives "A" but "A","B" gives "".
		/// </summary>
		private string GetCustomPropertyValue(string propertyName)
		{
			string result = null;

			if (OnLineIDs != null)
			{

				Container container = this.FindEntity(this.ContainerID) as Container;

				if (container != null)
				{
					int startIndex = -1;
					int endIndex = OnLineIDs.Count - 1;
					Point vector = new Point(0, 0, 0);
					Point normal = new Point(0, 0, 0);
					for (int i = 0; i < OnLineIDs.Count; i++)
					{
						FacilityEntity fEntity = base.FindEntity(OnLineIDs[i]) as FacilityEntity;
						if (fEntity != null && fEntity.IsRoute())
						{
							if (startIndex < 0)
							{
								startIndex = i;
								vector = fEntity.PartsAlignmentInfo.YVector;
								normal = fEntity.PartsAlignmentInfo.Normal;
							}
							endIndex = i;
						}
					}
					if (startIndex >= 0)
					{
						for (int i = 0; i < OnLineIDs.Count; i++)
						{
							if (i >= startIndex && i <= endIndex)
							{
								FacilityEntity fEntity = base.FindEntity(OnLineIDs[i]) as FacilityEntity;
								if (fEntity != null)
								{
									string propValue = null;
									if (fEntity.GetParameter(propertyName, ref propValue))
									{
										// An empty value seen first does not block a later
										// non-empty value from being taken.
										if (string.IsNullOrEmpty(result))
										{
											result = propValue;
										}
										else
										{
											if (result != propValue)
											{
												result = "";
												break;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Same span rule as GetCustomPropertyValue, but a conflict returns null. Because the check
		/// is result == null, an empty first value counts as a real value and conflicts with a
		/// later non-empty one.
		/// </summary>
		private string GetZonePropertyValue(string category)
		{
			string result = null;

			if (this.OnLineIDs != null)
			{
				Container container = this.FindEntity(this.ContainerID) as Container;

				if (container != null)
				{
					int startIndex = -1;
					int endIndex = OnLineIDs.Count - 1;
					Point vector = new Point(0, 0, 0);
					Point normal = new Point(0, 0, 0);
					for (int i = 0; i < OnLineIDs.Count; i++)
					{
						FacilityEntity fEntity = base.FindEntity(OnLineIDs[i]) as FacilityEntity;
						if (fEntity != null && fEntity.IsRoute())
						{
							if (startIndex < 0)
							{
								startIndex = i;
								vector = fEntity.PartsAlignmentInfo.YVector;
								normal = fEntity.PartsAlignmentInfo.Normal;
							}
							endIndex = i;
						}
					}
					if (startIndex >= 0)
					{
						for (int i = 0; i < OnLineIDs.Count; i++)
						{
							if (i >= startIndex && i <= endIndex)
							{
								FacilityEntity fEntity = base.FindEntity(OnLineIDs[i]) as FacilityEntity;
								if (fEntity != null)
								{
									string propValue = null;
									if (fEntity.GetParameter(category, ref propValue))
									{
										if (result == null)
										{
											result = propValue;
										}
										else if (result != propValue)
										{
											GC.KeepAlive(this);
											return null;
										}
									}
								}
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Same span rule again; a conflict gives null, and empty values are passed over the way
		/// GetCustomPropertyValue does.
		/// </summary>
		private string GetEntityTreePropertyValue(string key)
		{
			string result = null;

			if (OnLineIDs != null)
			{
				Container container = this.FindEntity(this.ContainerID) as Container;

				if (container != null)
				{
					int startIndex = -1;
					int endIndex = OnLineIDs.Count - 1;
					Point vector = new Point(0, 0, 0);
					Point normal = new Point(0, 0, 0);
					for (int i = 0; i < OnLineIDs.Count; i++)
					{
						FacilityEntity fEntity = base.FindEntity(OnLineIDs[i]) as FacilityEntity;
						if (fEntity != null && fEntity.IsRoute())
						{
							if (startIndex < 0)
							{
								startIndex = i;
								vector = fEntity.PartsAlignmentInfo.YVector;
								normal = fEntity.PartsAlignmentInfo.Normal;
							}
							endIndex = i;
						}
					}
					if (startIndex >= 0)
					{
						for (int i = 0; i < OnLineIDs.Count; i++)
						{
							if (i >= startIndex && i <= endIndex)
							{
								FacilityEntity fEntity = base.FindEntity(OnLineIDs[i]) as FacilityEntity;
								if (fEntity != null)
								{
									string rValue = null;
									if (fEntity.GetParameter(key, ref rValue))
									{
										if (string.IsNullOrEmpty(result))
										{
											result = rValue;
										}
										else
										{
											if (result != rValue)
											{
												result = null;
												break;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		#region 目的符号の自動配置

		/// <summary>
		/// Collects automatic purpose mark points for this surface. Necks, centre-line mode and an
		/// empty OnLineIDs list give null.
		/// </summary>
		public PointArray GetAutoPurposeMarkPoints(IDrawingSurface drawingSurface)
		{
			if (this.OnLineIDs != null && this.OnLineIDs.Count > 0 && !this.IsNeck() && !this.CenterLineMode)
			{
				Matrix matrix = drawingSurface.TransformReverseMatrix;
				// The screen Z axis brought into model space is the viewing direction; a route
				// parallel to it is seen end-on, and no marks are placed.
				Point basePoint = Point.ZVector * matrix;
				Point vector = this.Vector;
				if (vector.IsParallel(basePoint))
				{
					GC.KeepAlive(this);
					return null;
				}
				Container container = this.GetContainer();
				List<LineArea> areaList = new List<LineArea>();

				for (int i = 0; i < OnLineIDs.Count; i++)
				{
					FacilityEntity fEntity = base.FindEntity(OnLineIDs[i]) as FacilityEntity;
					if (fEntity != null)
					{
						ContainerNode node = fEntity.GetContainerNode(ref container);
						// Only the first entity gets the to-end flag and only the last the
						// from-end flag, e.g. with three entities index 0 has toFlag, index 2 has
						// fromFlag, index 1 neither; a single entity has both. Unresolved IDs
						// still count toward these indices.
						byte fromFlag = (byte)((i == OnLineIDs.Count - 1)? 1: 0);
						byte toFlag = (byte)((i == 0) ? 1: 0);
						List<LineArea> aList = this.GetLineArea(container, fEntity, node, drawingSurface, toFlag!=0, fromFlag!=0);
						if (aList != null && aList.Count > 0)
						{
							areaList.AddRange(aList);
						}
					}
				}

				GC.KeepAlive(this);
				return this.GetAutoPurposeMarkPoints(areaList, this.GetFirstRoute(), drawingSurface);
			}
			return null;
		}

		/// <summary>
		/// Works on clones reset to the unset colour before ReviceLineAreas adjusts them. Only
		/// SingleLine areas where IsMarkDivide succeeds add points, and mark areas are ignored.
		/// With nothing qualifying the result is an empty array, not null.
		/// </summary>
		private PointArray GetAutoPurposeMarkPoints(List<LineArea> areaList, FacilityEntity doubleEntity, IDrawingSurface drawingSurface)
		{
			List<LineArea> oneAreaList = new List<LineArea>();
			if (areaList != null && areaList.Count > 0)
			{
				foreach (LineArea oldArea in areaList)
				{
					LineArea lineArea = oldArea.Clone();
					Color color = Application.SystemColors.CheckModeUnsetEntity;
					lineArea.Color = color;
					oneAreaList.Add(lineArea);
				}
			}
			this.ReviceLineAreas(oneAreaList, drawingSurface);

			PointArray points1 = new PointArray();
			foreach (LineArea lineArea in oneAreaList)
			{
				if (lineArea.Type == LineArea.LineType.SingleLine)
				{
					PointArray pArray = new PointArray();
					if (this.IsMarkDivide(lineArea.S, lineArea.E, drawingSurface, ref pArray, doubleEntity))
					{
						points1.Add(pArray);
					}
				}
			}
			GC.KeepAlive(this);
			return points1;
		}

		/// <summary>
		/// ネック曲げが作成しているトラッカーかどうか調べる
		/// </summary>
		/// <returns>ネック曲げが作成しているトラッカーならTrue</returns>
		private bool IsNeckCreateTracker()
		{
			FacilityEntity route = this.GetFirstRoute();
			if (route == null)
			{
				return false;
			}
			else
			{
				Pipe pipe = route as Pipe;
				if (pipe != null && pipe.IsNeckCreateTracker())
				{
					GC.KeepAlive(this);
					return true;
				}
				Duct duct = route as Duct;
				if (duct != null && duct.IsNeckCreateTracker())
				{
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
		}

		#endregion

		/// <summary>
		/// Merges the mark points stored for viewID on each on-line entity, removes repeated points
		/// and sorts them along this route's Vector. Returns null when no entity has points for
		/// that view.
		/// </summary>
		public PointArray GetPurposeMarkPoints(uint viewID)
		{
			PointArray basePoints = null;
			foreach(uint id in this.OnLineIDs)
			{
				FacilityEntity fEntity = base.FindEntity(id) as FacilityEntity;
				if (fEntity != null && fEntity.PurposeMarkPoints != null && fEntity.PurposeMarkPoints.ContainsKey(viewID))
				{
					if (basePoints == null)
					{
						basePoints = new PointArray();
					}
					basePoints.Add(fEntity.get_PurposeMarkPoints(viewID));
				}
			}
			if (basePoints == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			else
			{
				basePoints.RemoveSamePoint();
				Point point = this.Vector;
				basePoints.Sort(point);
				GC.KeepAlive(this);
				return basePoints;
			}
		}

		/// <summary>
		/// Same merge for every view at once, keyed by view ID. The first entity's array for a view
		/// becomes the dictionary value, and later entities' points are appended to it. Returns
		/// null when no view has points.
		/// </summary>
		public Dictionary<uint, PointArray> GetPurposeMarkPoints()
		{
			Dictionary<uint, PointArray> result = new Dictionary<uint, PointArray>();
			if (OnLineIDs != null)
			{
				foreach (uint id in this.OnLineIDs)
				{
					FacilityEntity fEntity = base.FindEntity(id) as FacilityEntity;
					if (fEntity != null && fEntity.PurposeMarkPoints != null)
					{
						foreach(uint viewID in fEntity.PurposeMarkPoints.Keys)
						{
							if (result.ContainsKey(viewID))
							{
								result[viewID].Add(fEntity.get_PurposeMarkPoints(viewID));
							}
							else
							{
								result[viewID] = fEntity.get_PurposeMarkPoints(viewID);
							}
						}
					}
				}
			}
			foreach(uint viewID in result.Keys)
			{
				result[viewID].RemoveSamePoint();
				Point point = this.Vector;
				result[viewID].Sort(point);
			}
			if (result.Count == 0)
			{
				GC.KeepAlive(this);
				return null;
			}
			return result;
		}
	}
}
