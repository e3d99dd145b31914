/*
 * Builds display data for facility entities. It clips a shaft's display line to the floors that
 * the viewport's floor mask leaves visible, and it draws the question placeholder or cross at an
 * alignment point. It also draws the overlap cross, gathers zone lines, colours and hide areas for
 * a route line, and hides cable ellipses inside elbow joints. GetShaftClipLine with one viewport
 * argument drives the two-argument overload, and for external entities it may clip twice: first in
 * the base viewport, then each piece again in the current one. The question and overlap methods
 * both return an empty set for shape-conversion viewports, then ask a language-specific parts item
 * for primitives at the given alignment info.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Box = ValleLia.Math.Box;

namespace ValleLia.Entities.Facility
{
	public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale,
		IReverse, IDeleteRange,
		IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete,
		IContainerMove,
		IRouteInfomation,
		IBaseFloorName,
		IPrivateViewport,
		IElBoard,
		ISymbolSubscript,
		ISharedViewport
	{
		/// <summary>
		/// For an external entity whose viewport refers to a base viewport's layers, clipping is
		/// done in two passes; in every other case a single pass runs with original false.
		/// </summary>
		protected ViewportClipBox.ClipLineResultList GetShaftClipLine(Viewport viewport, Line clipDispLine)
		{
			if (IsExternal)
			{
				Viewport originalViewport = viewport.ExternalBaseViewport;
				if (originalViewport != null && viewport.ExternalBaseViewportReferLayer)
				{
					// The first pass uses original true, so this entity's own floor settings and
					// the base viewport's FloorMask apply. A null result means that pass could not
					// clip, so the current viewport is used alone.
					ViewportClipBox.ClipLineResultList clipShaftLines = GetShaftClipLine(originalViewport, true, clipDispLine);
					if (clipShaftLines == null)
					{
						return GetShaftClipLine(viewport, false, clipDispLine);
					}

					ViewportClipBox.ClipLineResultList externalClipShaftLines = new ViewportClipBox.ClipLineResultList();
					foreach (ViewportClipBox.ClipLineResult clipShaftLine in clipShaftLines)
					{
						Line line = new Line(clipShaftLine.S, clipShaftLine.E);
						ViewportClipBox.ClipLineResultList clipLines = GetShaftClipLine(viewport, false, line);
						if (clipLines != null)
						{
							foreach (ViewportClipBox.ClipLineResult clipLine in clipLines)
							{
								// Each sub-piece inherits the first piece's SW flag, and both of
								// its lengths are offset by the first piece's lenS. Example: if
								// the first piece has lenS 100 and a sub-piece has lenS 20 and
								// lenE 50, they become 120 and 150.
								clipLine.SW |= clipShaftLine.SW;
								clipLine.lenS += clipShaftLine.lenS;
								clipLine.lenE += clipShaftLine.lenS;
							}
							externalClipShaftLines.AddRange(clipLines);
						}
						else
						{
							// When the second pass gives null, the first-pass piece is kept
							// unchanged.
							externalClipShaftLines.Add(clipShaftLine);
						}

					}
					GC.KeepAlive(this);
					return externalClipShaftLines;
				}
			}

			return GetShaftClipLine(viewport, false, clipDispLine);
		}

		/// <summary>
		/// When original is false on an external entity, it uses the parent database's floor
		/// settings, the ExternalFloorMask entry whose ID equals ExternalID, and floor levels
		/// lowered by ExternalBasePoint.Z. Returns null when the viewport, floor settings, mask or
		/// layer entry is missing, or when the box clip gives null. Returns an empty list when no
		/// visible floor matches.
		/// </summary>
		protected ViewportClipBox.ClipLineResultList GetShaftClipLine(Viewport viewport,
			bool original, Line clipDispLine)
		{
			FloorHeightSetting floorHeightSetting = null;
			if (IsExternal && !original)
			{
				floorHeightSetting = Database.ParentDatabase?.FloorHeightSetting;
			}
			else
			{
				floorHeightSetting = FloorHeightSetting;
			}

			if (viewport != null && floorHeightSetting != null)
			{
				FloorMask floorMask = null;
				if (IsExternal && !original)
				{
					ExternalFloorMask externalFloorMask = viewport.ExternalFloorMask;
					if (externalFloorMask != null)
					{
						for (int i = 0; i < externalFloorMask.Count; i++)
						{
							ExternalFloorMask.Entry item = externalFloorMask[i];
							if (item != null && item.ID == ExternalID)
							{
								floorMask = item.Mask;
								break;
							}
						}
					}
				}
				else
				{
					floorMask = viewport.FloorMask;
				}
				if (floorMask != null)
				{
					// Floors named in this layer's list are skipped in both loops below.
					List<string> maskFloorNames = floorMask[LayerID];
					if (maskFloorNames != null)
					{
						Box box = new Box();
						// A SingleLine gets a 10 by 10 box from StartPoint whose Normal is the
						// line's Vector, with depth from Point.Valvavan of the line span and that
						// normal.
						if (typeof(SingleLine).IsInstanceOfType(this))
						{
							SingleLine sl = (SingleLine)(object)this;
							box.Center = sl.StartPoint;
							box.Vector = sl.Normal;
							box.Normal = sl.Vector;
							box.Width = 10;
							box.Height = 10;
							box.Depth = Point.Valvavan(sl.EndPoint - sl.StartPoint, box.Normal);
						}
						else if (IsElectricWireSymbol())
						{
							box = GetBoundingBox().GetSameBox(Point.ZVector);
						}
						else
						{
							box = GetBoundingBox().GetSameBox(Vector);
						}

						// Flipping keeps Normal.Z non-negative, so the box always extends from
						// Center toward higher Z.
						if (box.Normal.Z < 0)
						{
							box = box.GetSameBox(-box.Normal);
						}

						// angle is in degrees, as Angle.ToRadian below shows.
						double angle = Point.Angle(box.Normal, Point.ZVector);
						// For a nearly horizontal box, no per-floor slicing is done. The whole
						// display line is kept if either end, m or p, lies inside a visible
						// floor's band, widened by 0.1 on each side. Example: level 3000 and
						// height 4000 give the band 2999.9 to 7000.1. Without a height, any Z
						// above level minus 0.1 qualifies.
						if (angle > 80)
						{
							Point m = box.Center;
							Point p = m + (box.Normal * box.Depth);
							for (int i = 0; i < floorHeightSetting.FloorCount; i++)
							{
								string floor = floorHeightSetting.get_FloorName(i);
								double highPosition = 0;
								if (!maskFloorNames.Contains(floor) && floorHeightSetting.GetFloorLevel(floor, ref highPosition) >= 0)
								{
									if (IsExternal && !original)
									{
										highPosition = highPosition - ExternalBasePoint.Z;
									}
									double shaftLength = 0;
									if (floorHeightSetting.GetFloorHeight(floor, ref shaftLength))
									{
										double lowPosition = highPosition - 0.1;
										if ((m.Z > lowPosition && m.Z < highPosition + shaftLength + 0.1)
											|| (p.Z > lowPosition && p.Z < highPosition + shaftLength + 0.1))
										{
											GC.KeepAlive(this);
											return new ViewportClipBox.ClipLineResultList(clipDispLine.S, clipDispLine.E);
										}
									}
									else
									{
										double level = highPosition - 0.1;
										if ((m.Z > level) || (p.Z > level))
										{
											GC.KeepAlive(this);
											return new ViewportClipBox.ClipLineResultList(clipDispLine.S, clipDispLine.E);
										}
									}

								}
							}
							// No visible floor band contains either end, so nothing is shown.
							return new ViewportClipBox.ClipLineResultList();
						}

						//板は水平に貫通しているとして表示する。
						List<Box> clipBoxes = new List<Box>();
						// Each visible floor gets its own clip box, moved along Normal until its
						// centre Z reaches the floor level; the Z gap is divided by the cosine to
						// get the distance along the axis. Example: angle 60 gives cos 0.5, so a
						// centre Z of 1000 and a level of 3000 move the box 4000 along Normal, and
						// a floor height of 3000 gives a depth of 6000.
						for (int i = 0; i < floorHeightSetting.FloorCount; i++)
						{
							string floor = floorHeightSetting.get_FloorName(i);
							double highPosition = 0;
							if (!maskFloorNames.Contains(floor) && floorHeightSetting.GetFloorLevel(floor, ref highPosition) >= 0)
							{
								if (IsExternal && !original)
								{
									highPosition = highPosition - ExternalBasePoint.Z;
								}
								Box cb = box;
								double xyLength = System.Math.Cos(Angle.ToRadian(angle));
								cb.Center += cb.Normal * ((highPosition - cb.Center.Z) / xyLength);
								double length = 0;
								if (floorHeightSetting.GetFloorHeight(floor, ref length))
								{
									cb.Depth = length / xyLength;
								}
								else
								{
									// Without a floor height, the depth comes from Point.Valvavan
									// of the offset from get_Plane(0)'s centre to cb's centre
									// along the normal.
									cb.Depth = Point.Valvavan(box.get_Plane(0).Center - cb.Center, cb.Normal);
								}

								// A near-zero depth is replaced by 1 so the box still has
								// thickness.
								if (Calc.IsNearZero(cb.Depth))
								{
									cb.Depth = 1;
								}
								clipBoxes.Add(cb);
							}
						}

						// The display line is clipped against all floor boxes together.
						if (clipBoxes.Count > 0)
						{
							ViewportClipBox viewportClipBox = new ViewportClipBox();
							viewportClipBox.SetBoxes(clipBoxes, false, false);
							ViewportClipBox.ClipLineResultList clipLines = viewportClipBox.ClipLine(clipDispLine.S, clipDispLine.E);
							if (clipLines != null)
							{
								GC.KeepAlive(this);
								return clipLines;
							}
							return null;
						}
						return new ViewportClipBox.ClipLineResultList();
					}
				}
			}

			return null;
		}

		protected Primitives.Primitives GetQuestionPrimitives(IDrawingSurface drawingSurface)
		{
			// Uses the entity's own PartsAlignmentInfo as the anchor.
			PartsAlignmentInfo push = PartsAlignmentInfo;
			return GetQuestionPrimitives(drawingSurface, push);
		}

		/// <summary>
		/// パーツを作成しない場合に基準点を表示する処理
		/// </summary>
		protected Primitives.Primitives GetQuestionPrimitives(IDrawingSurface drawingSurface,
			PartsAlignmentInfo partsAlignmentInfo)
		{
			PartsItem partsItem;
			var viewport = drawingSurface as Viewport;
			if (viewport != null && viewport.IsCreateToShape)
			{
				// 図形化用の視点には表示しない。
				return new Primitives.Primitives();
			}

			// The language-specific question parts item is drawn only when QuestionDisplay
			// (default true) is on, the surface is not Memory, and IsQuestionToPointDisp is false.
			// A missing item yields an empty set rather than the fallback.
			var hasQuestionDisp = DrawingSettings.GetBoolean("StaticSettings.Facility.QuestionDisplay", true);
			if (hasQuestionDisp && (drawingSurface.Type != DrawingSurfaceType.Memory)
				&& !IsQuestionToPointDisp())
			{
				partsItem = GetPartsItem(PartsID.GetQuestionPartsID(PartsID.GetPartsLanguage()));
				if (partsItem == null)
				{
					GC.KeepAlive(this);
					return new Primitives.Primitives();
				}

				var result = partsItem.GetPrimitives(partsAlignmentInfo, ValueParameter, drawingSurface);
				GC.KeepAlive(this);
				return result;
			}

			// The fallback is a cross point mark in the entity's pen, placed at the alignment
			// point under the key "point".
			var prims = new Primitives.Primitives();

			var mark = new Primitives.Point();
			mark.PenColor = PenColor;
			mark.PenWidth = PenWidth;
			mark.PenPattern = PenPattern;
			mark.Type = PointMark.Type.Cross;
			mark.Location = partsAlignmentInfo.Point;
			prims.Add("point", mark);
			GC.KeepAlive(this);
			return prims;
		}


		/// <summary>
		/// 重ねて配置されました表示用のバツ印を、Primitivesで返す
		/// </summary>
		protected Primitives.Primitives GetOverLapCrossPrimitives(IDrawingSurface drawingSurface)
		{
			// Uses the entity's own PartsAlignmentInfo as the anchor.
			PartsAlignmentInfo push = PartsAlignmentInfo;
			return GetOverLapCrossPrimitives(drawingSurface, push);
		}
		protected Primitives.Primitives GetOverLapCrossPrimitives(IDrawingSurface drawingSurface,
			PartsAlignmentInfo partsAlignmentInfo)
		{
			var viewport = drawingSurface as Viewport;
			if (viewport != null && viewport.IsCreateToShape)
			{
				// 図形化用の視点には表示しない。
				return new Primitives.Primitives();
			}

			// The cross is drawn only on non-Memory surfaces with CrossMarkDisplay (default true)
			// on; otherwise the set is empty.
			var hasCrossMarkDisp = DrawingSettings.GetBoolean("StaticSettings.Facility.CrossMarkDisplay", true);
			if (drawingSurface.Type != DrawingSurfaceType.Memory && hasCrossMarkDisp)
			{
				var partsItem = GetPartsItem(PartsID.GetOverLapCrossPartsID(PartsID.GetPartsLanguage()));
				if (partsItem == null)
				{
					GC.KeepAlive(this);
					return new Primitives.Primitives();
				}

				var prims = partsItem.GetPrimitives(partsAlignmentInfo, ValueParameter, drawingSurface);

				// On a surface with a non-zero ViewportID, the cross switches to hide-area mode in
				// two cases: when the surface contains hide areas, or when the alignment point
				// lies in that viewport's hide area list.
				if (prims != null && drawingSurface != null && drawingSurface.ViewportID != 0)
				{
					if (ContainsHideAreas(drawingSurface))
					{
						SetHideAreaMode(prims);
					}
					else
					{
						if (get_HideAreaList(drawingSurface.ViewportID) != null &&
							get_HideAreaList(drawingSurface.ViewportID).IsHide(partsAlignmentInfo.Point))
						{
							SetHideAreaMode(prims);
						}
					}
				}

				return prims;
			}

			return new Primitives.Primitives();
		}

		/// <summary>
		/// 2011/08/26 ダクト変更仕様書（34.29）
		/// 経路部分用　部分的に非表示回避
		/// 2013/04/05 空調ダクト変更仕様書、室内機変更仕様書
		/// 2016.11.22 変更仕様書 3.2.2	管路図／PLAN２用経路ライン描画性能向上
		/// 管路図／PLAN研究用経路ライン描画（内部で切り取りも行う）
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="sourceClipDispLine">経路表示ライン</param>
		/// <param name="clipLineResults">経路表示ライン</param>
		/// <param name="clipHideAreaMark">切取：切り取り隠蔽区間か（EnvironmentFeaturesで機能の入不知）</param>
		/// <param name="clipped">切り取られたか（線分全体が切り取られる場合の不具合を考慮）</param>
		protected bool GetPrimitives_RouteAreaDivisionInformation(IDrawingSurface drawingSurface,
			Line sourceClipDispLine, bool clipCheck, ref ViewportClipBox.ClipLineResultList clipLineResults,
			ref bool clipHideAreaMark, ref bool clipped, ref ZoneLines zoneLines, ref HideAreaList area,
			ref List<System.Drawing.Color> colorList, ref List<int> clipMarkVisibleList)
		{
			// zoneLines is reset first. In zone check mode, the kind of inner lines depends on the
			// part: flex lines for sprinkler flex, flexible duct or a non-rectangular neck, and
			// neck lines for a rectangular neck. In floor check mode, only shafts get floor inner
			// lines. Both modes are skipped for ViewportID 0x80000003.
			zoneLines = null;

			if (CheckModeSetting.IsZoneCheckMode() && drawingSurface.ViewportID != 0x80000003u)
			{
				if (PartsID.IsSprinklerFlex() || IsFlexibleDuct() || (IsNeck() && !IsRectDuct()))
				{
					zoneLines = GetZoneInnerLinesFlex(sourceClipDispLine.S, sourceClipDispLine.E);
				}
				else if (IsNeck() && IsRectDuct())
				{
					zoneLines = GetZoneInnerLinesNeck(sourceClipDispLine.S, sourceClipDispLine.E);
				}
				else
				{
					zoneLines = GetZoneInnerLines(sourceClipDispLine.S, sourceClipDispLine.E, true);
				}
			}
			else if (CheckModeSetting.IsFloorCheckMode() && drawingSurface.ViewportID != 0x80000003u)
			{
				if (IsShaft)
				{
					zoneLines = GetFloorInnerLines(sourceClipDispLine.S, sourceClipDispLine.E, true);
				}
			}

			area = GetHideAreaList(drawingSurface);
			clipHideAreaMark = false;

			// When clipping leaves no piece, the method returns false before colorList,
			// clipMarkVisibleList and the area pruning are touched, so those keep their incoming
			// values.
			ViewportClipBox.ClipLineResultList results = GetClipLine(drawingSurface, clipCheck, sourceClipDispLine, ref clipHideAreaMark, ref clipped);
			clipLineResults = results;
			if (results.Count == 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			colorList = null;
			clipMarkVisibleList = null;
			// Colours are gathered in zone check mode, or in floor check mode for shafts, matching
			// the modes that filled zoneLines above.
			if (CheckModeSetting.IsZoneCheckMode()
				|| CheckModeSetting.IsFloorCheckMode() && IsShaft)
			{
				if (drawingSurface.ViewportID != 0x80000003u)
				{
					colorList = GetZoneColors(zoneLines, clipLineResults, ref clipMarkVisibleList);
				}
			}

			// 非表示区域で始点及び終点がクリップボックスで除かれている部分を削除
			if (area != null)
			{
				// Entries are removed from area.Clone(), not from the fetched list.
				area = area.Clone();
				// Unless the pieces ContainsSW(0), each hide area whose segment ClipOnLine matches
				// with no clip piece is dropped. The i-- keeps the index on the entry that
				// RemoveAt shifted down.
				if (!clipLineResults.ContainsSW(0))
				{
					bool hw = false;
					bool hx = false;
					for (int i = 0; i < area.Count; i++)
					{
						bool onLine = false;
						foreach (var clipLine in clipLineResults)
						{
							var line = clipLine.Line;
							var end = area[i].E;
							var start = area[i].S;
							var seg = new Line(start, end);
							if (ClipOnLine(seg, line, ref hw, ref hx))
							{
								onLine = true;
								break;
							}
						}
						if (!onLine)
						{
							area.RemoveAt(i);
							i--;
						}
					}
				}

				// A hide area list left empty is returned as null.
				if (area.Count == 0)
				{
					area = null;
				}
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 器具配線の繋ぎ目のエルボ内のケーブルは表示しないようにする。
		/// </summary>
		protected void ReviseShrimpBendPrimitives(Primitives.Primitives prims, IDrawingSurface drawingSurface)
		{
			// Acts only on Viewport surfaces, and only when Normal, transformed into the view, has
			// near-zero Z.
			if (drawingSurface.Type == DrawingSurfaceType.Viewport)
			{
				Matrix matrix = drawingSurface.TransformMatrix;
				Point normal = Normal * matrix;
				// 平面の経路の場合であること
				if (Calc.IsNearZero(normal.Z))
				{
					// 立上り配線は非表示にする
					var temp = new Primitives.Primitives();
					// Only exact CylinderPenne primitives are changed: both end ellipses and
					// crossing mesh lines are hidden. Their keys are collected in temp, and the
					// loops below read the cylinders back from prims by those keys.
					foreach (var key in prims.Keys)
					{
						var primitive = prims[key];
						if (primitive.GetType() == typeof(CylinderPenne))
						{
							var cylinder = (CylinderPenne)primitive;
							cylinder.HideShapeOfLower = true;
							cylinder.HideShapeOfUpper = true;
							cylinder.HL_NoneCrossLineMeshInEntity = true;
							temp.Add(key, cylinder);
						}
					}

					//VIEWPORT用垂直ベクトル
					Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
					// The view's Z axis is taken back into model space, and its cross product with
					// Normal gives the unit perpendicular perp.
					Point vVector = Point.ZVector * reverseMatrix;

					var vc = Normal;
					var wperp = Point.Cross(vVector, vc);
					var perp = wperp.UnitVector();

					// Ellipses are re-shown only when chained items 1 and 2 both exist.
					if (get_ChainedItem((short) 1) != null && get_ChainedItem((short) 2) != null)
					{
						double ci1pv = Point.Valvavan(get_ChainedItem(1).Vector, perp);
						double ci2pv = Point.Valvavan(get_ChainedItem(2).Vector, perp);

						// Ellipses are shown again only when both chained items bend to the same
						// side of the in-plan perpendicular. The perpendicular is reversed when
						// needed so that larger valvavan products always lie on the outer side of the
						// bend.
						if ((ci1pv < 0 && ci2pv < 0) || (ci1pv > 0 && ci2pv > 0))
						{
							double maxValue = 0.0d; // 最大値を設定
							var lowSet = false;
							// Reversing perp when both products are positive makes both negative
							// along it.
							if (ci1pv > 0)
							{
								perp.Reverse();
							}

							foreach (var key in temp.Keys)
							{
								var sz = (CylinderPenne) prims[key];
								// maxValue is seeded from edge 0 of the first cylinder's lower
								// ellipse. It then becomes the largest Point.Valvavan with perp
								// over edges 0 to 3 of both ellipses of every cylinder.
								if (!lowSet)
								{
									var lowerEllipse = sz.ShapeOfLowerEllipse;
									maxValue = Point.Valvavan(lowerEllipse.get_Edge(0), perp); // 最大値を決定
									lowSet = true;
								}

								for (var i = 0; i < 4; i++)
								{
									var el = sz.ShapeOfLowerEllipse;
									var plv = Point.Valvavan(el.get_Edge(i), perp);
									if (plv > maxValue)
									{
										maxValue = plv; // 最大値を更新
									}

									var ue = sz.ShapeOfUpperEllipse;
									var puv = Point.Valvavan(ue.get_Edge(i), perp);
									if (puv > maxValue)
									{
										maxValue = puv; // 最大値を更新
									}
								}
							}

							// 最大値を持つ円柱の上側楕円・下側楕円を表示する
							if (lowSet)
							{
								// Any ellipse with at least one edge near maxValue is shown again,
								// so ties across cylinders all reappear.
								foreach (var key in temp.Keys)
								{
									var sz = (CylinderPenne) prims[key];
									for (var i = 0; i < 4; i++)
									{
										var el = sz.ShapeOfLowerEllipse;
										var plv = Point.Valvavan(el.get_Edge(i), perp);
										if (Calc.IsNearValue(plv, maxValue))
										{
											sz.HideShapeOfLower = false;
										}

										var ue = sz.ShapeOfUpperEllipse;
										var puv = Point.Valvavan(ue.get_Edge(i), perp);
										if (Calc.IsNearValue(puv, maxValue))
										{
											sz.HideShapeOfUpper = false;
										}
									}
								}
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		protected void AddChainedItemQuestionPrimitives(Primitives.Primitives primitives,
			IDrawingSurface drawingSurface)
		{
			// Nothing is added in PlanMode.
			if (Application.PlanMode)
			{
				GC.KeepAlive(this);
				return;
			}

			PartsAlignmentInfo partsAlignmentInfo = PartsAlignmentInfo;
			// Chained items 1 to 20 are checked; one gets question primitives only if it exists
			// and the entity has a property QuestionDispChainedItem followed by its number. Its
			// primitives are built at the chained item's point.
			for (int num = 1; num <= 20; num++)
			{
				ChainedItem chainfirst = get_ChainedItem((short)num);
				if (chainfirst != null && ContainsProperty("QuestionDispChainedItem" + num))
				{
					partsAlignmentInfo.Point = chainfirst.Point;

					var primsFirst = GetQuestionPrimitives(drawingSurface, partsAlignmentInfo);
					if (primsFirst != null && primsFirst.Count > 0)
					{
						foreach (var key in primsFirst.Keys)
						{
							Primitive primitive = primsFirst[key];
							// Keys get "QDC" and the item number appended, so "point" from item 3
							// becomes "pointQDC3" and does not clash with existing keys.
							primitives.Add((key + "QDC") + num, primitive);
						}
					}
				}
			}

			GC.KeepAlive(this);
		}
	}
}
