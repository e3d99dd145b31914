#if Use_GcdCloud
#nullable enable
#endif
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Tools.Patterns;
using Point = ValleLia.Math.Point;
using Arc = ValleLia.Primitives.Arc;
using Line = ValleLia.Primitives.Line;
using Color = System.Drawing.Color;

namespace ValleLia.Entities.Facility
{
	//---------------------------------------
	// SingleLine
	//---------------------------------------
	public partial class SingleLine : FacilityEntity, IRoute
	{
		// GetPrimitivesCutMarkPipe
#if Use_GcdCloud
		protected Primitives.Primitives? GetPrimitivesCutMarkPipe(FacilityEntity fent, HideArea area, Color colorS, Color colorE, IDrawingSurface? drawingSurface)
		{
#else
		protected Primitives.Primitives GetPrimitivesCutMarkPipe(FacilityEntity fent, HideArea area, Color colorS, Color colorE, IDrawingSurface drawingSurface)
		{
#endif
			var prims = new Primitives.Primitives();
			if (!(fent is null) && !((fent.get_ChainedItem(1) is null) || (fent.get_ChainedItem(2) is null)))
			{
				double markSize = fent.GetPaperHideMarkSize(drawingSurface) / drawingSurface!.TransformScale * 0.5;
				var zv = Point.ZVector * drawingSurface.TransformReverseMatrix;
				Point v = fent.Vector;
				v *= drawingSurface.TransformMatrix;
				v.Z = 0.0;
				v *= drawingSurface.TransformReverseMatrix;
				v = v.UnitVector();
				var h = Point.Cross(zv, v);
				double size = markSize * 0.5;
				double r = size * System.Math.Sqrt(2);
				if (! area.S.IsNear(fent.get_ChainedItem(1).Point))
				{
					var arc1 = new Arc();
					arc1.Shape.Radius = r;
					arc1.Shape.Center = area.S + h * size - v * size;
					arc1.Shape.StartAngle = -45.0;
					arc1.Shape.SweepAngle = 90.0;
					arc1.Shape.Normal = zv;
					arc1.Shape.Vector = v;
					if (!colorS.IsEmpty)
					{
						arc1.SetPenColor(colorS);
						arc1.SetCGColor(colorS);
					}
					arc1.HL_NotHiddenInEntity = true;
					prims.Add("arc1", arc1);
					var arc2 = new Arc();
					arc2.Shape.Radius = r;
					arc2.Shape.Center = area.S - h * size + v * size;
					arc2.Shape.StartAngle = 135.0;
					arc2.Shape.SweepAngle = 90.0;
					arc2.Shape.Normal = zv;
					arc2.Shape.Vector = v;
					if (!colorS.IsEmpty)
					{
						arc2.SetPenColor(colorS);
						arc2.SetCGColor(colorS);
					}
					arc2.HL_NotHiddenInEntity = true;
					prims.Add("arc2", arc2);
				}
				if (!area.E.IsNear(fent.get_ChainedItem(2).Point))
				{
					var arc3 = new Arc();
					arc3.Shape.Radius = r;
					arc3.Shape.Center = area.E + h * size - v * size;
					arc3.Shape.StartAngle = -45.0;
					arc3.Shape.SweepAngle = 90.0;
					arc3.Shape.Normal = zv;
					arc3.Shape.Vector = v;
					if (!colorE.IsEmpty)
					{
						arc3.SetPenColor(colorE);
						arc3.SetCGColor(colorE);
					}
					arc3.HL_NotHiddenInEntity = true;
					prims.Add("arc3", arc3);
					var arc4 = new Arc();
					arc4.Shape.Radius = r;
					arc4.Shape.Center = area.E - h * size + v * size;
					arc4.Shape.StartAngle = 135.0;
					arc4.Shape.SweepAngle = 90.0;
					arc4.Shape.Normal = zv;
					arc4.Shape.Vector = v;
					if (!colorE.IsEmpty)
					{
						arc4.SetPenColor(colorE);
						arc4.SetCGColor(colorE);
					}
					arc4.HL_NotHiddenInEntity = true;
					prims.Add("arc4", arc4);
				}
				GC.KeepAlive(this);
				return prims;
			}
			else // if the facility entities are not there 
			{
				GC.KeepAlive(this);
				return prims;
			}
		}

		// GetPrimitivesCutMarkDuct
#if Use_GcdCloud
		protected Primitives.Primitives? GetPrimitivesCutMarkDuct(FacilityEntity fent, HideArea area, Color colorS, Color colorE, IDrawingSurface? drawingSurface)
		{
#else
		protected Primitives.Primitives GetPrimitivesCutMarkDuct(FacilityEntity fent, HideArea area, Color colorS, Color colorE, IDrawingSurface drawingSurface)
		{
#endif
			var prims = new Primitives.Primitives();
			if (!(fent is null) && !((fent.get_ChainedItem(1) is null) || (fent.get_ChainedItem(2) is null)))
			{
				double fason2dim = fent.GetPaperHideMarkSize(drawingSurface) / drawingSurface!.TransformScale * 0.25;
				double size;
				var zv = Point.ZVector * drawingSurface.TransformReverseMatrix;
				Point v = fent.Vector;
				v *= drawingSurface.TransformMatrix;
				v.Z = 0.0;
				v *= drawingSurface.TransformReverseMatrix;
				v = v.UnitVector();
				var h = Point.Cross(zv, v);
				if (! area.S.IsNear(fent.get_ChainedItem(1).Point))
				{
					var polyS = new Polyline();
					polyS.HL_NotHiddenInEntity = true;
					polyS.PenPattern = 1;
					size = fason2dim * 2.0;
					polyS.Points.Add(area.S + h * size);
					size = fason2dim * 1.0;
					polyS.Points.Add(area.S + h * size);
					size = fason2dim * 0.5;
					polyS.Points.Add(area.S + h * size + v * size);
					polyS.Points.Add(area.S - h * size - v * size);
					size = fason2dim * 1.0;
					polyS.Points.Add(area.S - h * size);
					size = fason2dim * 2.0;
					polyS.Points.Add(area.S - h * size);
					if (!colorS.IsEmpty)
					{
						polyS.SetPenColor(colorS);
						polyS.SetCGColor(colorS);
					}
					prims.Add("polylineS", polyS);
				}
				if (! area.E.IsNear(fent.get_ChainedItem(2).Point))
				{
					var polyE = new Polyline();
					polyE.HL_NotHiddenInEntity = true;
					polyE.PenPattern = 1;
					size = fason2dim * 2.0;
					polyE.Points.Add(area.E + h * size);
					size = fason2dim * 1.0;
					polyE.Points.Add(area.E + h * size);
					size = fason2dim * 0.5;
					polyE.Points.Add(area.E + h * size + v * size);
					polyE.Points.Add(area.E - h * size - v * size);
					size = fason2dim * 1.0;
					polyE.Points.Add(area.E - h * size);
					size = fason2dim * 2.0;
					polyE.Points.Add(area.E - h * size);
					if (!colorE.IsEmpty)
					{
						polyE.SetPenColor(colorE);
						polyE.SetCGColor(colorE);
					}
					prims.Add("polylineE", polyE);
				}
				GC.KeepAlive(this);
				return prims;
			}
			else // if the facility entities are not there 
			{
				GC.KeepAlive(this);
				return prims;
			}
		}

		// GetPrimitivesCutMarkSlash
#if Use_GcdCloud
		protected Primitives.Primitives? GetPrimitivesCutMarkSlash(FacilityEntity fent, HideArea area, Color colorS, Color colorE, IDrawingSurface? drawingSurface)
		{
#else
		protected Primitives.Primitives GetPrimitivesCutMarkSlash(FacilityEntity fent, HideArea area, Color colorS, Color colorE, IDrawingSurface drawingSurface)
		{
#endif
			var prims = new Primitives.Primitives();
			if (!(fent is null) && !((fent.get_ChainedItem(1) is null) || (fent.get_ChainedItem(2) is null)))
			{
				double fason2dim = fent.GetPaperHideMarkSize(drawingSurface) / drawingSurface!.TransformScale * 0.5;
				var zv = Point.ZVector * drawingSurface.TransformReverseMatrix;
				Point v = fent.Vector;
				v *= drawingSurface.TransformMatrix;
				v.Z = 0.0;
				v *= drawingSurface.TransformReverseMatrix;
				v = v.UnitVector();
				var h = Point.Cross(zv, v);
				if (! area.S.IsNear(fent.get_ChainedItem(1).Point))
				{
					double size = fason2dim * 0.25;
					var lineS = (Line)GetPrimitiveLine(area.S + h * fason2dim + v * size, area.S - h * fason2dim - v * size);
					if (!(lineS is null))
						lineS.PenPattern = 1;
					if (!colorS.IsEmpty)
					{
						lineS.SetPenColor(colorS);
						lineS.SetCGColor(colorS);
					}
					prims.Add("SlashS", lineS);
				}
				if (! area.E.IsNear(fent.get_ChainedItem(2).Point))
				{
					double size = fason2dim * 0.25;
					var lineE = (Line)GetPrimitiveLine(area.E + h * fason2dim + v * size, area.E - h * fason2dim - v * size);
					if (!(lineE is null))
						lineE.PenPattern = 1;
					if (!colorE.IsEmpty)
					{
						lineE.SetPenColor(colorE);
						lineE.SetCGColor(colorE);
					}
					prims.Add("SlashE", lineE);
				}
				GC.KeepAlive(this);
				return prims;
			}
			else // if the facility entities are not there 
			{
				GC.KeepAlive(this);
				return prims;
			}
		}

		// GetPrimitiveLine
		protected Primitive GetPrimitiveLine(Point s, Point e)
		{
			var line = new Line();
			line.Shape.S = s;
			line.Shape.E = e;
			line.HL_NotHiddenInEntity = true;

			GC.KeepAlive(this);

			return line;
		}

		// GetFlexibleSingleSize
		protected bool GetFlexibleSingleSize(double scale, ref double length, ref double width)
		{
			if (scale == 0.0)
			{
				return false;
			}
			if (scale < 0.006666666666666667)
			{
				length = 0.8;
				width = 0.8 * 0.8;
			}
			else if (scale > 0.013333333333333334)
			{
				length = 1.25;
				width = 1.0;
			}
			else
			{
				length = 1.0;
				width = 0.8;
			}
			length /= scale;
			width /= scale;

			return true;
		}


		// IsFlowDispHide
		protected bool IsFlowDispHide(IDrawingSurface drawingSurface)
		{
			HideAreaList hal;
			FacilityEntity? fent;
			DbEntity ent;
			Point s, e;
			int i;

			foreach (var entid in OnLineIDs)
			{
				ent = FindEntity(entid);
				if (ent != null)
				{
					fent = ent as FacilityEntity;
					if (fent != null && fent.CanHideAreas())
					{
						if (fent.ContainsHideAreas(drawingSurface))
						{
							GC.KeepAlive(this);
							return true;
						}
						hal = GetHideAreaList(fent, drawingSurface.BaseViewportID);
						if (hal != null && hal.Count > 0)
						{
							for (i = 0;i < hal.Count;i++)
							{
								s = hal[i].E;
								e = hal[i].S;
								if (!e.IsNear(s))
								{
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


		// GetPrimitivesNormal
		protected Primitives.Primitives GetPrimitivesSingleLineNormal(List<LineArea> areaList, IDrawingSurface drawingSurface, ref bool noDisp)
		{
			LineArea area;
			double n, n2;
			double r;
			double plen, width;
			ValleLia.Primitives.Line line;

			FacilityEntity? fent = GetFirstRoute();

			int di = 0;

			var startPoint = StartPoint;
			var prims = new Primitives.Primitives();

			int paintIdx = 0;

			int i;
			Dictionary<string, ValleLia.Primitives.Primitive>.KeyCollection prsKeys;
			Arc? arc;

			LineArea.LineType lineType;

			for (i = 0;i < areaList.Count;i++)
			{
				area = areaList[i];

				lineType = area.Type;
				switch (lineType)
				{
					case LineArea.LineType.Mark:
						var prss = GetPrimitivesMark(area, drawingSurface, fent);
						if (prss != null)
						{
							prsKeys = prss.Keys;
							foreach (string key in prsKeys)
							{
								if (key.StartsWith("Barb2_"))
								{
									if (this.SingleLineSetting.UseSolidLineJointBarb)
									{
										prss[key].SetPenPattern((short)1);
									}
									if (drawingSurface!.TransformScale > 0.0)
									{
										double scale = (1.0 / drawingSurface.TransformScale);

										var penWidthSetting = this.SingleLineSetting.PurposeSymbolPenWidthGeneral;
										prss[key].SetPenWidth(penWidthSetting.GetPenWidth(scale));
									}
									else
									{
										prss[key].SetPenWidth((short)0);
									}
								}

								if (CheckModeSetting.IsZoneCheckMode() && !area.Color.IsEmpty)
								{
									prss[key].SetPenColor(area.Color);
									prss[key].SetCGColor(area.Color);
								}
								prims.Add(key + paintIdx, prss[key]);
								paintIdx++;
							}
						}
						break;
					case 0:
						break;
					default:
							noDisp = false;

							line = new ValleLia.Primitives.Line();
							line.Shape.S = area.S;
							line.Shape.E = area.E;
							arc = null;
							if (area.ArcPoints != null && area.ArcPoints.Count == 4)
							{
								if (i == 0)
								{
									if (!area.ArcPoints[0].IsEmpty() && !area.ArcPoints[1].IsEmpty() && !area.Vector.IsEmpty())
									{
										arc = new Arc();
										arc.Shape = ValleLia.Math.Arc.GetArc(area.S, area.Vector, -area.ArcPoints[1], area.ArcPoints[0].Length());
										line.Shape.S = line.Shape.E;
									}
								}
								if (arc == null && i == areaList.Count - 1)
								{
									if (!area.ArcPoints[2].IsEmpty() && !area.ArcPoints[3].IsEmpty() && !area.Vector.IsEmpty())
									{
										arc = new Arc();
										arc.Shape = ValleLia.Math.Arc.GetArc(area.E, -area.Vector, -area.ArcPoints[3], area.ArcPoints[2].Length());
										line.Shape.E = line.Shape.S;
									}
								}
							}

							if (CheckModeSetting.IsZoneCheckMode() && !area.Color.IsEmpty)
							{
								line.SetPenColor(area.Color);
								line.SetCGColor(area.Color);
								if (arc != null)
								{
									arc.SetPenColor(area.Color);
									arc.SetCGColor(area.Color);
								}
							}
							line.SetPenPattern(SinglePenPattern);
							if (arc != null)
							{
								arc.SetPenPattern(SinglePenPattern);
							}
							if (area.Type == LineArea.LineType.Hide)
							{
								SetHideAreaMode(line);
								if (arc != null)
								{
									SetHideAreaMode(arc);
								}
							}
							if (line.Shape.Length() != 0.0)
							{
								prims.Add("line" + paintIdx, line);
							}
							if (arc != null)
							{
								prims.Add("arc" + paintIdx, arc);
							}
							paintIdx++;
							break;
				}
			}

			var IsHatcingDamperDuctV1 = this.SingleLineSetting.HatchingForT16DuctSingleLine;

			if (IsHatcingDamperDuctV1)
			{
				var hatchPich = (float)this.DrawingSettings!.GetSingle("StaticSettings.Facility.t16HatchPitch", 1);
				var hatchWidth = this.DrawingSettings!.GetInt16("StaticSettings.Facility.t16HatchhWidth", (short)1);

				double hatchHeight;
				if (this.SingleLineSetting.HatchingWidth > 0)
				{
					hatchHeight = SingleLineSetting.HatchingWidth;
				}
				else
				{
					hatchHeight = 0;
				}
				hatchHeight = hatchHeight / drawingSurface.TransformScale;

				double currentScale = 1.0 / drawingSurface.TransformScale;
				hatchHeight = (SingleLineSetting.PurposeSymbolSizeDampers.GetSymbolSize(currentScale) * 0.5) * hatchHeight;
				var zv = Point.ZVector * drawingSurface.TransformReverseMatrix;

				for (var areaIdx = 0; areaIdx < areaList.Count; areaIdx++)
				{
					var lineArea = areaList[areaIdx];
					var hatchingLinesList = lineArea.HatchingLines;

					if (hatchingLinesList == null || hatchingLinesList.Count < 1)
						continue;

					var VvH = lineArea.Vector * drawingSurface.TransformMatrix;
					VvH.Z = 0.0;
					VvH = VvH.UnitVector();

					VvH.RotateZ(-90);
					VvH = VvH * drawingSurface.TransformReverseMatrix;
					var clearedColor = CheckModeSetting.IsZoneCheckMode() && !lineArea.Color.IsEmpty;
					var useClearedColor = clearedColor ? 1 : 0;
					var renderWithClearedColor = useClearedColor != 0;

					for (var kkIdx = 0; kkIdx < lineArea.HatchingLines.Count; kkIdx++)
					{
						var hatchRect = new ValleLia.Math.Rectangle();
						var lineSegment = lineArea.HatchingLines[kkIdx];
						var hatchCenter = lineSegment.Middle;

						hatchRect.Center = hatchCenter;

						var hatchLine = lineArea.HatchingLines[kkIdx];
						hatchRect.Width = hatchLine.Length();
						hatchRect.Height = hatchHeight;

						var hatchVector = lineArea.Vector;

						hatchRect.Vector = hatchVector;
						hatchRect.Normal = zv;

						var hatchPts = new PointArray();
						var point3_hr = hatchRect.get_Edge(1);
						hatchPts.Add(point3_hr);
						var point1_hr = hatchRect.get_Edge(0);
						hatchPts.Add(point1_hr);
						var point4_hr = hatchRect.get_Edge(3);
						hatchPts.Add(point4_hr);
						var point2_hr = hatchRect.get_Edge(2);
						hatchPts.Add(point2_hr);
						var hatchingPart = new ValleLia.Primitives.PaintArea();
						hatchingPart.Paint = PaintFlags.Off;
						hatchingPart.SetPoints(hatchPts);

						if (renderWithClearedColor)
						{
							hatchingPart.SetPenColor(lineArea.Color);
							hatchingPart.SetCGColor(lineArea.Color);
						}
						hatchingPart.SetPenPattern(SinglePenPattern);
						hatchingPart.SetHatchStyle((short)1);
						hatchingPart.SetHatchPitch(hatchPich);
						hatchingPart.SetHatchWidth(hatchWidth);
						if (lineArea.Type == LineArea.LineType.Hide)
						{
							SetHideAreaMode(hatchingPart);
						}
						prims.Add("hatch" + paintIdx, hatchingPart);
						paintIdx++;
					}
				}
			}

			if (drawingSurface.Type != DrawingSurfaceType.VCS
				&& drawingSurface.Type != DrawingSurfaceType.ClipVCS
				&& drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.Video
				&& areaList.Count != 0
				&& areaList[areaList.Count - 1].Type != LineArea.LineType.SingleLine)
			{
				if (GetDisplayPenPattern(drawingSurface) != 1)
				{
					Item pat;
					pat = Database.Patterns![GetDisplayPenPattern(drawingSurface)];

					if (pat != null)
					{

						double maxZoomLength = 2 / drawingSurface.TransformScale;
						n = pat.Pattern[0];
						plen = System.Math.Min(n / drawingSurface.TransformScale, maxZoomLength);

						width = 0;
						di = 0;
						for (i = areaList.Count - 1;i >= 0;i += -1)
						{
							var firstArea = areaList[i];
							if (firstArea.Type == LineArea.LineType.Mark)
							{
								break;
							}

							if ((firstArea.Type == LineArea.LineType.SingleLine) && !(firstArea.S.IsNear(firstArea.E)))
							{
								line = new ValleLia.Primitives.Line();
								line.PenPattern = 1;
								if (CheckModeSetting.IsZoneCheckMode() && !firstArea.Color.IsEmpty)
								{
									line.SetPenColor(firstArea.Color);
									line.SetCGColor(firstArea.Color);
								}
								r = areaList[i].S.Distance(areaList[i].E);
								n2 = plen - width;
								bool isNear = ValleLia.Math.Calc.IsNearValue(r, n2);
								if (!isNear && (r >= n2))
								{
									var areaLeft = areaList[i].S - areaList[i].E;
									var leftVector = areaLeft.UnitVector();
									Point pe = areaList[i].E + leftVector * n2;
									line.Shape.S = areaList[i].E;
									line.Shape.E = pe;
								}
								else
								{
									line.Shape.S = areaList[i].E;
									line.Shape.E = areaList[i].S;
								}
								prims.Add("solid_line" + di, line);
								if (isNear || (r > n2))
								{
									break;
								}

								width = r + width;
								di = di + 1;
							}

						}

					}

				}
			}
			GC.KeepAlive(this);
			return prims;
		}

		// GetBendRouteNodes
		protected List<ContainerNode>? GetBendRouteNodes()
		{
			Container? cont = null;

			if (ContainerID > 0)
			{
				cont = FindEntity(ContainerID) as Container;
			}
			if (cont != null && OnLineIDs != null && OnLineIDs.Count > 0)
			{
				ContainerNode? node = cont.GetNode(OnLineIDs[0]);
				List<ContainerNode>? containerNodes = cont.GetBendRouteNodes(GetFirstRoute());
				if (containerNodes == null)
				{
					containerNodes = new List<ContainerNode>();
				}
				if (containerNodes.Count == 0)
				{
					containerNodes.Add(node);
				}

				GC.KeepAlive(this);
				return containerNodes;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 非表示範囲の切断記号。配管・ダクトそれぞれの単線設定の記号(波・斜線・なし)で作る。
		/// </summary>
		protected Primitives.Primitives GetPrimitivesCutMark(FacilityEntity fent, HideArea area, Color colorS, Color colorE, IDrawingSurface drawingSurface)
		{
			bool isDuct = fent != null && fent.IsDuct();
			var markType = isDuct ? this.SingleLineSetting.DuctHideMark : this.SingleLineSetting.PipeHideMark;
			switch (markType)
			{
				case ValleLia.Tools.SingleLineSetting.HideMarkType.None:
					return null;
				case ValleLia.Tools.SingleLineSetting.HideMarkType.Slash:
					return GetPrimitivesCutMarkSlash(fent, area, colorS, colorE, drawingSurface);
				default:
					return isDuct ? GetPrimitivesCutMarkDuct(fent, area, colorS, colorE, drawingSurface) : GetPrimitivesCutMarkPipe(fent, area, colorS, colorE, drawingSurface);
			}
		}
	}
}
