/*
 * Copies, saves, loads and draws a C-shaped steel primitive. Clone makes a blank instance and
 * fills it through Copy, which copies the base state first and then the pen, hatch, colour,
 * placement, section and end-cut fields. Read and Write use the same key suffixes in the same
 * order, each prefixed with the caller's key, so a written record maps back field for field.
 * Drawing moves the geometry into surface space and then takes one of two paths. With no end cut
 * it builds outline, hidden, hatch and fill items from a point array; with any cut it builds a
 * mesh, draws its visible and hidden polylines and skips segments already drawn.
 */
using ValleLia.Tools;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Primitives
{
	public partial class SteelOfCType : Primitive
	{
		/// <summary>
		/// Fills the new instance through Copy, so every field Copy handles is cloned and a field
		/// left out of Copy is also left out of the clone.
		/// </summary>
		public override Primitive Clone()
		{
			SteelOfCType steelOfCType = new SteelOfCType();
			steelOfCType.Copy(this);
			return steelOfCType;
		}

		public override void Copy(Primitive sourcePrimitive)
		{
			// The base fields are copied even when the source is another primitive type; in that
			// case only they change and this type's fields keep their current values.
			base.Copy(sourcePrimitive);
			// The as-cast yields null for a non-matching source instead of throwing, which is what
			// makes the partial copy above possible.
			SteelOfCType steelOfCType = sourcePrimitive as SteelOfCType;
			if (steelOfCType != null)
			{
				this.PenColor = steelOfCType.PenColor;
				this.PenWidth = steelOfCType.PenWidth;
				this.PenPattern = steelOfCType.PenPattern;
				this.HatchStyle = steelOfCType.HatchStyle;
				this.HatchPitch = steelOfCType.HatchPitch;
				this.HatchWidth = steelOfCType.HatchWidth;
				this.CGColor = steelOfCType.CGColor;
				this.BasePoint = steelOfCType.BasePoint;
				this.Normal = steelOfCType.Normal;
				this.Vector = steelOfCType.Vector;
				this.HeightA = steelOfCType.HeightA;
				this.HeightB = steelOfCType.HeightB;
				this.ThicknessA = steelOfCType.ThicknessA;
				this.ThicknessB = steelOfCType.ThicknessB;
				this.Depth = steelOfCType.Depth;
				this.HaveBrokenLine = steelOfCType.HaveBrokenLine;
				this.CutTypeOfLower = steelOfCType.CutTypeOfLower;
				this.CutAngleOfLower = steelOfCType.CutAngleOfLower;
				this.CutTopOfLower = steelOfCType.CutTopOfLower;
				this.CutCenterOfLower = steelOfCType.CutCenterOfLower;
				this.CutBottomOfLower = steelOfCType.CutBottomOfLower;
				this.CutTypeOfUpper = steelOfCType.CutTypeOfUpper;
				this.CutAngleOfUpper = steelOfCType.CutAngleOfUpper;
				this.CutTopOfUpper = steelOfCType.CutTopOfUpper;
				this.CutCenterOfUpper = steelOfCType.CutCenterOfUpper;
				this.CutBottomOfUpper = steelOfCType.CutBottomOfUpper;
			}
		}

		/// <summary>
		/// Each key is the caller's prefix plus the field name, so these suffixes must stay
		/// identical to those in Write or saved records stop matching.
		/// </summary>
		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);
			reader.ReadInt16(key + "PenColor", ref this.PenColor);
			reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
			reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
			// The fallback runs only when ReadUInt32 reports the key absent. It takes the palette
			// entry at PenColor, which is read above at the start of this method, so that read
			// must stay ahead of this one. For example, an enabled opaque black entry gives
			// ToArgb() = -16777216, which the uint cast turns into 4278190080. A disabled index
			// gives 0.
			if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
			{
				if (Application.Colors.IsEnableIndex((int)this.PenColor))
				{
					this.CGColor = (uint)Application.Colors[(int)this.PenColor].Color.ToArgb();
				}
				else
				{
					this.CGColor = 0u;
				}
			}
			reader.ReadPoint(key + "BasePoint", ref this.BasePoint);
			reader.ReadVector(key + "Normal", ref this.Normal);
			reader.ReadVector(key + "Vector", ref this.Vector);
			reader.ReadDouble(key + "HeightA", ref this.HeightA);
			reader.ReadDouble(key + "HeightB", ref this.HeightB);
			reader.ReadDouble(key + "ThicknessA", ref this.ThicknessA);
			reader.ReadDouble(key + "ThicknessB", ref this.ThicknessB);
			reader.ReadDouble(key + "Depth", ref this.Depth);
			reader.ReadBoolean(key + "HaveBrokenLine", ref this.HaveBrokenLine);
			reader.ReadEnum<SteelOfCType.CutTypeFlag>(key + "CutTypeOfLower", ref this.CutTypeOfLower);
			reader.ReadDouble(key + "CutAngleOfLower", ref this.CutAngleOfLower);
			reader.ReadDouble(key + "CutTopOfLower", ref this.CutTopOfLower);
			reader.ReadDouble(key + "CutCenterOfLower", ref this.CutCenterOfLower);
			reader.ReadDouble(key + "CutBottomOfLower", ref this.CutBottomOfLower);
			reader.ReadEnum<SteelOfCType.CutTypeFlag>(key + "CutTypeOfUpper", ref this.CutTypeOfUpper);
			reader.ReadDouble(key + "CutAngleOfUpper", ref this.CutAngleOfUpper);
			reader.ReadDouble(key + "CutTopOfUpper", ref this.CutTopOfUpper);
			reader.ReadDouble(key + "CutCenterOfUpper", ref this.CutCenterOfUpper);
			reader.ReadDouble(key + "CutBottomOfUpper", ref this.CutBottomOfUpper);
		}

		/// <summary>
		/// Writes CGColor unconditionally, so the palette fallback in Read is taken only for
		/// records that lack this key.
		/// </summary>
		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);
			writer.WriteInt16(key + "PenColor", this.PenColor);
			writer.WriteInt16(key + "PenWidth", this.PenWidth);
			writer.WriteInt16(key + "PenPattern", this.PenPattern);
			writer.WriteInt16(key + "HatchStyle", this.HatchStyle);
			writer.WriteSingle(key + "HatchPitch", this.HatchPitch);
			writer.WriteInt16(key + "HatchWidth", this.HatchWidth);
			writer.WriteUInt32(key + "CGColor", this.CGColor);
			writer.WritePoint(key + "BasePoint", this.BasePoint);
			writer.WriteVector(key + "Normal", this.Normal);
			writer.WriteVector(key + "Vector", this.Vector);
			writer.WriteDouble(key + "HeightA", this.HeightA);
			writer.WriteDouble(key + "HeightB", this.HeightB);
			writer.WriteDouble(key + "ThicknessA", this.ThicknessA);
			writer.WriteDouble(key + "ThicknessB", this.ThicknessB);
			writer.WriteDouble(key + "Depth", this.Depth);
			writer.WriteBoolean(key + "HaveBrokenLine", this.HaveBrokenLine);
			writer.WriteEnum<SteelOfCType.CutTypeFlag>(key + "CutTypeOfLower", this.CutTypeOfLower);
			writer.WriteDouble(key + "CutAngleOfLower", this.CutAngleOfLower);
			writer.WriteDouble(key + "CutTopOfLower", this.CutTopOfLower);
			writer.WriteDouble(key + "CutCenterOfLower", this.CutCenterOfLower);
			writer.WriteDouble(key + "CutBottomOfLower", this.CutBottomOfLower);
			writer.WriteEnum<SteelOfCType.CutTypeFlag>(key + "CutTypeOfUpper", this.CutTypeOfUpper);
			writer.WriteDouble(key + "CutAngleOfUpper", this.CutAngleOfUpper);
			writer.WriteDouble(key + "CutTopOfUpper", this.CutTopOfUpper);
			writer.WriteDouble(key + "CutCenterOfUpper", this.CutCenterOfUpper);
			writer.WriteDouble(key + "CutBottomOfUpper", this.CutBottomOfUpper);
		}

		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			// The method works on locals so that the surface transform never touches the stored
			// fields.
			Math.Point point = this.BasePoint;
			Math.Point point2 = this.Normal;
			Math.Point point3 = this.Vector;
			double depth = this.Depth;
			double thicknessA = this.ThicknessA;
			double thicknessB = this.ThicknessB;
			double heightA = this.HeightA;
			double heightB = this.HeightB;
			SteelOfCType.CutTypeFlag cutTypeFlag = this.CutTypeOfLower;
			double cutAngleOfLower = this.CutAngleOfLower;
			double cutTopOfLower = this.CutTopOfLower;
			double cutMiddleOfLower = this.CutCenterOfLower;
			double cutBottomOfLower = this.CutBottomOfLower;
			SteelOfCType.CutTypeFlag cutTypeFlag2 = this.CutTypeOfUpper;
			double cutAngleOfUpper = this.CutAngleOfUpper;
			double cutTopOfUpper = this.CutTopOfUpper;
			double cutMiddleOfUpper = this.CutCenterOfUpper;
			double cutBottomOfUpper = this.CutBottomOfUpper;
			// With no surface the geometry is drawn in model coordinates, unscaled.
			if (drawingSurface != null)
			{
				// The base point gets both the matrix and the scale, while Normal and Vector below
				// get only the matrix. For example, a TransformScale of 0.5 turns a depth of 200
				// into 100 below.
				point *= drawingSurface.TransformMatrix;
				point *= drawingSurface.TransformScale;
				point2 *= drawingSurface.TransformMatrix;
				point3 *= drawingSurface.TransformMatrix;
				// Lengths are scaled to match the base point. The cut angles (cutAngleOfLower, cutAngleOfUpper) stay
				// unscaled because they are angles.
				depth = drawingSurface.TransformScale * depth;
				thicknessA = drawingSurface.TransformScale * thicknessA;
				thicknessB = drawingSurface.TransformScale * thicknessB;
				heightA = drawingSurface.TransformScale * heightA;
				heightB = drawingSurface.TransformScale * heightB;
				cutTopOfLower = drawingSurface.TransformScale * cutTopOfLower;
				cutMiddleOfLower = drawingSurface.TransformScale * cutMiddleOfLower;
				cutBottomOfLower = drawingSurface.TransformScale * cutBottomOfLower;
				cutTopOfUpper = drawingSurface.TransformScale * cutTopOfUpper;
				cutMiddleOfUpper = drawingSurface.TransformScale * cutMiddleOfUpper;
				cutBottomOfUpper = drawingSurface.TransformScale * cutBottomOfUpper;
			}
			// The flag comes from the transformed directions, so the visible faces follow the
			// view. The branches below test bit 4 first, then 8, then 16. A flag of 5 (4|1)
			// therefore takes the bit-4 branch.
			byte directionFlag = GetDirectionFlag(point2, point3);
			// Computed on both paths. The cut path reads indices up to 27, so when a cut is set
			// the array must hold at least 28 points.
			PointArray points = SteelOfCType.GetPoints(point, point2, point3, heightA, heightB, thicknessA, thicknessB, depth, cutTypeFlag, cutAngleOfLower, cutTopOfLower, cutMiddleOfLower, cutBottomOfLower, cutTypeFlag2, cutAngleOfUpper, cutTopOfUpper, cutMiddleOfUpper, cutBottomOfUpper);
			// Without any cut, the precomputed points alone describe the outline, hatch and fill,
			// and no mesh is built.
			if (cutTypeFlag == SteelOfCType.CutTypeFlag.None && cutTypeFlag2 == SteelOfCType.CutTypeFlag.None)
			{
				GdiItem gdiItem = null;
				GdiItem gdiItem2 = null;
				// The visible outline is skipped when NoneShowPart is set. Once hidden-line
				// processing has finished, it is built only when HL_NoneHiddenLine or HideShowPart
				// allows it.
				if (!this.NoneShowPart && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
				{
					gdiItem = new GdiItem();
					gdiItem.Hide = this.HideShowPart;
					gdiItem.PenColor = this.PenColor;
					gdiItem.PenWidth = this.PenWidth;
					gdiItem.PenPattern = this.PenPattern;
					// The broken line is drawn only for the listed flag values, which are 4, 8 or
					// 16, each optionally plus 1 or 2.
					if (this.HaveBrokenLine && (directionFlag == 4 || directionFlag == 5 || directionFlag == 6 || directionFlag == 8 || directionFlag == 9 || directionFlag == 10 || directionFlag == 16 || directionFlag == 17 || directionFlag == 18))
					{
						GdiItem gdiItem3 = new GdiItem();
						gdiItem3.Hide = this.HideShowPart;
						gdiItem3.PenColor = this.PenColor;
						gdiItem3.PenWidth = this.PenWidth;
						// Uses the fixed pattern 2 instead of PenPattern, so it differs from the
						// solid outline.
						gdiItem3.PenPattern = 2;
						if ((directionFlag & 4) != 0)
						{
							gdiItem3.AddLine(points[5], points[13]);
						}
						else if ((directionFlag & 8) != 0)
						{
							gdiItem3.AddLine(points[6], points[14]);
						}
						else if ((directionFlag & 16) != 0)
						{
							gdiItem3.AddLine(points[6], points[14]);
							gdiItem3.AddLine(points[5], points[13]);
						}
						// Added before the outline item, so the entity gets broken line, outline,
						// hidden, hatch and fill in that order.
						drawEntity.AddGdiItem(gdiItem3);
					}
				}
				// The hidden item always has Hide set and is built whatever the FinishedHiddenLine
				// state.
				if (!this.NoneHidePart)
				{
					gdiItem2 = new GdiItem();
					gdiItem2.Hide = true;
					gdiItem2.PenColor = this.PenColor;
					gdiItem2.PenWidth = this.PenWidth;
					gdiItem2.PenPattern = this.PenPattern;
				}
				if (gdiItem != null || gdiItem2 != null)
				{
					// Either argument may be null here; this runs only when at least one of them
					// exists.
					this.AddDrawItemTo(gdiItem, gdiItem2, points, directionFlag);
					if (gdiItem != null)
					{
						drawEntity.AddGdiItem(gdiItem);
					}
					if (gdiItem2 != null)
					{
						drawEntity.AddGdiItem(gdiItem2);
					}
				}
				// Hatching uses the same visibility test as the outline plus a non-zero style. An
				// unknown style or pitch that GetHatchStyle returns null for produces no hatch
				// item.
				if (!this.NoneShowPart && this.HatchStyle != 0 && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
				{
					float hatchPitch = this.HatchPitch;
					short hatchStyle = this.HatchStyle;
					HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatchStyle2 != null)
					{
						GdiItem gdiItem4 = new GdiItem();
						gdiItem4.Hide = this.HideShowPart;
						gdiItem4.PenColor = this.PenColor;
						// The stroke width comes from the hatch style combined with HatchWidth,
						// not from PenWidth.
						gdiItem4.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle2, this.HatchWidth);
						gdiItem4.PenPattern = 1;
						this.AddHatchItemTo(gdiItem4, hatchStyle2, points, directionFlag);
						drawEntity.AddGdiItem(gdiItem4);
					}
				}
				if (this.ShowPaint && !drawEntity.NonePaint)
				{
					FillItem fillItem = new FillItem();
					fillItem.PenColor = this.PenColor;
					fillItem.Alpha = this.AlphaPaint;
					fillItem.Always = this.AlwaysPaint;
					this.AddPaintItemTo(fillItem, points, directionFlag);
					drawEntity.AddFillItem(fillItem);
				}
				// Returning here keeps the mesh path below from running for uncut members.
				return;
			}
			// GetDrawLine fills this list with visible polylines and hiddenLines with hidden ones.
			// The mesh uses the same scaled values as GetPoints.
			List<PointFArray> list = new List<PointFArray>();
			List<PointFArray> hiddenLines = new List<PointFArray>();
			Math.Mesh mesh = CreateMesh(point, point2, point3, heightA, heightB, thicknessA, thicknessB, depth, cutTypeFlag, cutAngleOfLower, cutTopOfLower, cutMiddleOfLower, cutBottomOfLower, cutTypeFlag2, cutAngleOfUpper, cutTopOfUpper, cutMiddleOfUpper, cutBottomOfUpper, 0.0);
			mesh.GetDrawLine(list, hiddenLines);
			// Collects every segment emitted so far, starting with the broken lines, then the
			// visible ones, then the hidden ones. Any later segment that matches an earlier one is
			// dropped.
			List<Math.Line> drawnLines = new List<Math.Line>();
			GdiItem gdiItem5 = null;
			if (!this.NoneShowPart && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
			{
				gdiItem5 = new GdiItem();
				gdiItem5.Hide = this.HideShowPart;
				gdiItem5.PenColor = this.PenColor;
				gdiItem5.PenWidth = this.PenWidth;
				gdiItem5.PenPattern = this.PenPattern;
				if (this.HaveBrokenLine && (directionFlag == 4 || directionFlag == 5 || directionFlag == 6 || directionFlag == 8 || directionFlag == 9 || directionFlag == 10 || directionFlag == 16 || directionFlag == 17 || directionFlag == 18))
				{
					GdiItem gdiItem6 = new GdiItem();
					gdiItem6.Hide = this.HideShowPart;
					gdiItem6.PenColor = this.PenColor;
					gdiItem6.PenWidth = this.PenWidth;
					gdiItem6.PenPattern = 2;
					if ((directionFlag & 4) != 0)
					{
						int index;
						// When the bottom cut is larger than the center cut, the outline keeps its
						// original corner point (5). Otherwise the broken line ends at the
						// cut-face point (22). The upper end and the 8/16 branches pick their ends
						// the same way.
						if (this.CutBottomOfLower > this.CutCenterOfLower)
						{
							index = 5;
						}
						else
						{
							index = 22;
						}
						int index2;
						if (this.CutBottomOfUpper > this.CutCenterOfUpper)
						{
							index2 = 13;
						}
						else
						{
							index2 = 26;
						}
						gdiItem6.AddLine(points[index], points[index2]);
						// Recording the broken line stops the mesh's coinciding edge from being
						// drawn again in the solid pen.
						Math.Line item = new Math.Line(points[index], points[index2]);
						drawnLines.Add(item);
					}
					else if ((directionFlag & 8) != 0)
					{
						int index3;
						if (this.CutTopOfLower > this.CutCenterOfLower)
						{
							index3 = 6;
						}
						else
						{
							index3 = 23;
						}
						int index4;
						if (this.CutTopOfUpper > this.CutCenterOfUpper)
						{
							index4 = 14;
						}
						else
						{
							index4 = 27;
						}
						gdiItem6.AddLine(points[index3], points[index4]);
						Math.Line item2 = new Math.Line(points[index3], points[index4]);
						drawnLines.Add(item2);
					}
					else if ((directionFlag & 16) != 0)
					{
						// Bit 16 draws two broken lines, one along the top ends and one along the
						// bottom ends, each end picked by the same comparison against the center
						// cut.
						double cutCenterOfLower = this.CutCenterOfLower;
						int index5;
						if (this.CutTopOfLower > cutCenterOfLower)
						{
							index5 = 6;
						}
						else
						{
							index5 = 23;
						}
						int index6;
						if (this.CutBottomOfLower > cutCenterOfLower)
						{
							index6 = 5;
						}
						else
						{
							index6 = 22;
						}
						double cutCenterOfUpper = this.CutCenterOfUpper;
						int index7;
						if (this.CutTopOfUpper > cutCenterOfUpper)
						{
							index7 = 14;
						}
						else
						{
							index7 = 27;
						}
						int index8;
						if (this.CutBottomOfUpper > cutCenterOfUpper)
						{
							index8 = 13;
						}
						else
						{
							index8 = 26;
						}
						gdiItem6.AddLine(points[index5], points[index7]);
						Math.Line item3 = new Math.Line(points[index5], points[index7]);
						drawnLines.Add(item3);
						gdiItem6.AddLine(points[index6], points[index8]);
						Math.Line item4 = new Math.Line(points[index6], points[index8]);
						drawnLines.Add(item4);
					}
					drawEntity.AddGdiItem(gdiItem6);
				}
			}
			GdiItem gdiItem7 = null;
			if (!this.NoneHidePart)
			{
				gdiItem7 = new GdiItem();
				gdiItem7.Hide = true;
				gdiItem7.PenColor = this.PenColor;
				gdiItem7.PenWidth = this.PenWidth;
				gdiItem7.PenPattern = this.PenPattern;
			}
			if (gdiItem5 != null)
			{
				// A polyline of n points gives n-1 segments, and a single-point polyline gives
				// none. Matching compares XY only and accepts either direction, so (0,0)-(10,0)
				// matches a recorded (10,0)-(0,0). Every segment is checked against every earlier
				// one.
				for (int i = 0; i < list.Count; i++)
				{
					for (int j = 0; j < list[i].Count - 1; j++)
					{
						Math.Line line2 = new Math.Line(list[i][j], list[i][j + 1]);
						bool exists = false;
						foreach (Math.Line added in drawnLines)
						{
							if ((line2.S.IsNearXY(added.S) && line2.E.IsNearXY(added.E)) || (line2.E.IsNearXY(added.S) && line2.S.IsNearXY(added.E)))
							{
								exists = true;
								break;
							}
						}
						if (!exists)
						{
							gdiItem5.AddLine(line2);
							drawnLines.Add(line2);
						}
					}
				}
				// When gdiItem5 is null the visible segments are never recorded, so hidden
				// segments that coincide with them are still drawn below.
				drawEntity.AddGdiItem(gdiItem5);
			}
			if (gdiItem7 != null)
			{
				// Hidden segments are checked against visible ones too, so an edge in both lists
				// is drawn only once, as visible.
				for (int k = 0; k < hiddenLines.Count; k++)
				{
					for (int l = 0; l < hiddenLines[k].Count - 1; l++)
					{
						Math.Line line3 = new Math.Line(hiddenLines[k][l], hiddenLines[k][l + 1]);
						bool exists2 = false;
						foreach (Math.Line added2 in drawnLines)
						{
							if ((line3.S.IsNearXY(added2.S) && line3.E.IsNearXY(added2.E)) || (line3.E.IsNearXY(added2.S) && line3.S.IsNearXY(added2.E)))
							{
								exists2 = true;
								break;
							}
						}
						if (!exists2)
						{
							gdiItem7.AddLine(line3);
							drawnLines.Add(line3);
						}
					}
				}
				drawEntity.AddGdiItem(gdiItem7);
			}
			// The visibility test matches the uncut path, but the hatch is laid over the mesh
			// through AddHatch instead of through AddHatchItemTo with the point array.
			if (!this.NoneShowPart && this.HatchStyle != 0 && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
			{
				float hatchPitch2 = this.HatchPitch;
				short hatchStyle3 = this.HatchStyle;
				HatchStyle hatchStyle4 = Application.HatchStyles.GetHatchStyle(hatchStyle3, hatchPitch2);
				if (hatchStyle4 != null)
				{
					GdiItem gdiItem8 = new GdiItem();
					gdiItem8.Hide = this.HideShowPart;
					gdiItem8.PenColor = this.PenColor;
					gdiItem8.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle4, this.HatchWidth);
					gdiItem8.PenPattern = 1;
					gdiItem8.AddHatch(mesh, hatchStyle4);
					drawEntity.AddGdiItem(gdiItem8);
				}
			}
			// The fill also comes from the mesh, so the cut faces are filled as the mesh shapes
			// them.
			if (this.ShowPaint && !drawEntity.NonePaint)
			{
				FillItem fillItem2 = new FillItem();
				fillItem2.PenColor = this.PenColor;
				fillItem2.Alpha = this.AlphaPaint;
				fillItem2.Always = this.AlwaysPaint;
				fillItem2.AddMesh(mesh);
				drawEntity.AddFillItem(fillItem2);
			}
		}
	}
}
