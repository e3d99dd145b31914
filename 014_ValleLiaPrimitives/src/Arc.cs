/*
 * Represents an arc drawing element: pen attributes, a packed 3D display colour and a
 * ValleLia.Math.Arc shape. The same shape feeds the 2D draw list, the hidden-line entity (lines
 * plus gap meshes) and the shading entity, and each of these reads its own visibility flags.
 * Explode2D (against a rectangle) and DeleteRange (against a polygon) both split the arc the same
 * way: they collect crossing angles, sort them, and keep each sub-arc whose middle lies in the
 * wanted region. Read/Write and GetParameter/SetParameter store every field under the caller's key
 * plus a fixed suffix, so each pair must keep the same suffixes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	// 円弧プリミティブクラス
	[Serializable()]
	public class Arc : Primitive
	{
		public short PenColor;				// ペン色
		public short PenWidth;				// ペン幅
		public short PenPattern;			// ペンパターン
		/// <summary>
		/// Packed colour value used only by the shading output; 2D output uses PenColor, PenWidth
		/// and PenPattern instead.
		/// </summary>
		public uint  CGColor;				// 3次元表示色
		public ValleLia.Math.Arc Shape;		// 円弧
		
		// 2次元プリミティブ？
		public override bool Is2D
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Always true, whatever the orientation of Shape.
				return true;
			}
		}

		// 角度の範囲に入っているか？
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsRangeAngle(double angle)
		{
			// Start and end are folded into 0..360 by repeated whole turns. Example: start 300,
			// sweep 100 gives sAngle 300 and eAngle 400, which folds to 40.
			double startAngle = Shape.StartAngle;
			double sAngle = startAngle;
			while (sAngle < 0.0)
			{
				sAngle += 360.0;
			}
			while (sAngle > 360.0)
			{
				sAngle -= 360.0;
			}
			double eAngle = Shape.SweepAngle + startAngle;
			while (eAngle < 0.0)
			{
				eAngle += 360.0;
			}
			while (eAngle > 360.0)
			{
				eAngle -= 360.0;
			}
			// With a negative sweep the arc runs from the end back to the start, so swapping makes
			// sAngle the low edge of the covered span. Example: start 30, sweep -60 gives 30 and
			// 330, which the swap turns into 330 and 30.
			if (Shape.SweepAngle < 0.0)
			{
				Calc.Swap(ref sAngle, ref eAngle);
			}
			// When the span does not cross 0 it is a single interval; otherwise it wraps, so
			// 300..40 accepts 350 and 20 but rejects 100. The angle argument is compared unfolded
			// and must already be in 0..360.
			if (sAngle < eAngle)
			{
				return sAngle <= angle && angle <= eAngle;
			}
			else
			{
				return sAngle <= angle && angle <= 360.0 ||
					   0.0 <= angle && angle <= eAngle;
			}
		}

		// 複製（Primitive型で帰ってしまう）
		public override Primitive Clone()
		{
			// Returns a new Arc typed as Primitive, so callers that need Arc members must cast it,
			// as Explode2D does.
			Arc arc = new Arc();
			arc.Copy(this);
			return arc;
		}
		// 複写
		public override void Copy(Primitive sourcePrimitive)
		{
			// When the source is not an Arc, only the state handled by the base class is copied
			// and the Arc fields keep their current values.
			base.Copy(sourcePrimitive);
			if (sourcePrimitive is Arc)
			{
				Arc sourceArc = sourcePrimitive as Arc;
				this.PenColor = sourceArc.PenColor;
				this.PenWidth = sourceArc.PenWidth;
				this.PenPattern = sourceArc.PenPattern;
				this.CGColor = sourceArc.CGColor;
				this.Shape = sourceArc.Shape;
			}
		}

		// 読む
		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);
			reader.ReadInt16(key + "PenColor", ref this.PenColor);
			reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
			reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
			// When a record has no CGColor, the colour is derived from the colour table entry at
			// PenColor, or set to 0 when that index is not enabled. PenColor must therefore be
			// read before this step.
			if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
			{
                int penColor = Convert.ToInt32(this.PenColor);
                if (Application.Colors.IsEnableIndex(penColor))
				{
					this.CGColor = (uint)Application.Colors[Convert.ToInt32(this.PenColor)].Color.ToArgb();
				}
				else
				{
					this.CGColor = (uint)0;
				}
			}
			// The shape is read field by field into Shape; a key missing from the record leaves
			// that field as it was.
			reader.ReadVector(key + "Normal", ref this.Shape.Normal);
			reader.ReadVector(key + "Vector", ref this.Shape.Vector);
			reader.ReadPoint(key + "Center", ref this.Shape.Center);
			reader.ReadDouble(key + "Radius", ref this.Shape.Radius);
			reader.ReadDouble(key + "StartAngle", ref this.Shape.StartAngle);
			reader.ReadDouble(key + "SweepAngle", ref this.Shape.SweepAngle);
		}
		// 書く
		public override void Write(DictionaryWriter writer, string key)
		{
			// Key suffixes must match those in Read, or saved arcs will not load back.
			base.Write(writer, key);
			short PenColor = this.PenColor;
			writer.WriteInt16(key + "PenColor", PenColor);
			short PenWidth = this.PenWidth;
			writer.WriteInt16(key + "PenWidth", PenWidth);
			short PenPattern = this.PenPattern;
			writer.WriteInt16(key + "PenPattern", PenPattern);
			uint CGColor = this.CGColor;
			writer.WriteUInt32(key + "CGColor", CGColor);
			writer.WriteVector(key + "Normal", this.Shape.Normal);
			writer.WriteVector(key + "Vector", this.Shape.Vector);
			writer.WritePoint(key + "Center", this.Shape.Center);
			double Radius = this.Shape.Radius;
			writer.WriteDouble(key + "Radius", Radius);
			double StartAngle = this.Shape.StartAngle;
			writer.WriteDouble(key + "StartAngle", StartAngle);
			double SweepAngle = this.Shape.SweepAngle;
			writer.WriteDouble(key + "SweepAngle", SweepAngle);
		}

        // ドローエンティティに描画要素を追加
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            // Only the matrix and scale of the surface are applied, not its offset; GetDrawRange
            // additionally adds TransformOffset.
            ValleLia.Math.Arc arcSource = this.Shape;
            if (drawingSurface != null)
			{
				// 画面に合わせて拡大縮小位置を変える
				arcSource *= drawingSurface.TransformMatrix;
				arcSource *= drawingSurface.TransformScale;
			}

            if (!this.NoneShowPart)
			{
				// Once hidden-line processing has finished, the hidden-line output already covers
				// normal arcs. Only arcs excluded from hidden-line processing, or shown as hidden,
				// are still drawn directly here.
				if (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart)
				{
					GdiItem drawItem = new GdiItem();
					drawItem.Hide = this.HideShowPart;
					drawItem.PenColor = this.PenColor;
					drawItem.PenWidth = this.PenWidth;
					drawItem.PenPattern = this.PenPattern;
					drawItem.AddArc(arcSource);
					drawEntity.AddGdiItem(drawItem);
				}
			}
        }

        // 隠れ線エンティティに隠れ線の要素を追加
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			// Uses the same matrix-and-scale transform as AddDrawItemsToDrawEntity, so hidden
			// lines and gap meshes line up with drawn items.
			ValleLia.Math.Arc arcSource = this.Shape;
			if (drawingSurface != null)
			{
				// 画面に合わせて拡大縮小位置を変える
				arcSource *= drawingSurface.TransformMatrix;
				arcSource *= drawingSurface.TransformScale;
			}

			// One item is added per arc even when it ends up with no hidden lines and no gap mesh,
			// because it still carries the cross-line pen and insulation settings.
			HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
			hiddenEntityItem.HiddenLineInEntity = !this.HL_NotHiddenInEntity;
			hiddenEntityItem.Insulation = this.InsulationMesh;
			hiddenEntityItem.CrossLinePenColor = this.PenColor;
			hiddenEntityItem.CrossLinePenWidth = this.PenWidth;
			hiddenEntityItem.CrossLinePenPattern = this.PenPattern;
			// A hidden line is produced only for a visible arc that takes part in hidden-line
			// processing and only while the entity has not yet finished that processing.
			if (!this.NoneShowPart && !this.HideShowPart)
			{
				if (!this.HL_NoneHiddenLine)
				{
					if (!hiddenEntity.FinishedHiddenLine)
					{
						HiddenLine hiddenLine = new HiddenLine();
						hiddenLine.PenColor = this.PenColor;
						hiddenLine.PenWidth = this.PenWidth;
						hiddenLine.PenPattern = this.PenPattern;
						hiddenLine.RouteCenterLine = this.HL_RouteCenterLine;
						hiddenLine.AddArc(arcSource);
						hiddenEntityItem.HiddenLines.Add(hiddenLine);
					}
				}
			}
			if (!this.HL_NoneHideMesh && !this.HL_NoneGapHideMesh)
			{
				// With a positive gap, the arc is flattened into points and every consecutive pair
				// becomes a segment. Each segment for which Line.GetGapRange succeeds contributes
				// one four-point face, and all faces go into a single mesh.
				if (hiddenEntity.Gap > 0)
				{
					// すき間がある場合
					PointF[] rect = new PointF[4];
					Math.Mesh gapHideMesh = new Math.Mesh();
					PointArray divideArray = arcSource.Divide();
					// Stops at Count - 1 because each step uses point i and point i + 1, so n
					// points yield n - 1 segments.
					for (int divideIndex = 0; divideIndex < divideArray.Count - 1; divideIndex++)
					{
						PointF s = (PointF)divideArray[divideIndex];
						PointF e = (PointF)divideArray[divideIndex + 1];
						if (Line.GetGapRange(s, e, hiddenEntity.Gap, rect))
						{
							gapHideMesh.AddVertexAndFace(rect);
						}
					}
					hiddenEntityItem.GapHideMeshes.Add(gapHideMesh);
				}
			}
			hiddenEntity.Add(hiddenEntityItem);
		}

        // 影エンティティに影の要素を追加
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // Shading uses the untransformed Shape and CGColor, and skips arcs that are not shown
            // or are shown as hidden.
            if (!this.NoneShowPart && !this.HideShowPart)
			{
				// 表示ありの場合
				ShadingLineItem shadingLine = new ShadingLineItem();
				shadingLine.Color = this.CGColor;
				shadingLine.AlphaType = this.ShadingAlphaType;
				shadingLine.AddPrimitive(this.Shape);
                shadingEntity.Add(shadingLine);
			}
        }

        // 展開（２次元）
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			PointArray crossPoints = new PointArray();
			// The cheap bounding-box test runs first. Only when it reports Intersect is the exact
			// arc/rectangle test made; that test may still settle on Inside or Outside, and it
			// fills crossPoints. Outside falls through the switch and returns an empty list.
			Box box = GetBoundingBox();
			ValleLia.Math.Rectangle.ContainsRes range = explode2DSettings.Range.Contains3D(box);
			if (range == ValleLia.Math.Rectangle.ContainsRes.Intersect)
			{
				range = explode2DSettings.Range.Intersect3D(this.Shape, crossPoints);
			}
			PrimitiveList result = new PrimitiveList();
			switch (range)
			{
				case ValleLia.Math.Rectangle.ContainsRes.Inside:
					if (!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly &&
					   (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine))
					{
						// When Normal.IsNearXY() holds, this instance itself is returned, not a
						// copy. Otherwise the arc is replaced by a Polyline through Shape.Divide()
						// points, which carries the pen attributes but no CGColor.
						if (this.Shape.Normal.IsNearXY())
						{
							result.Add(this);
						}
						else
						{
							Polyline polyline = new Polyline();
							polyline.PenColor = this.PenColor;
							polyline.PenWidth = this.PenWidth;
							polyline.PenPattern = this.PenPattern;
							polyline.Points.Add(this.Shape.Divide());
							result.Add(polyline);
						}
					}
					break;
				case ValleLia.Math.Rectangle.ContainsRes.Intersect:
					if (!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly)
					{
						if (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine)
						{
							List<double> angleList = new List<double>();
							// angle1 and angle2 bound the arc in increasing order. For a partial
							// arc, a negative sweep swaps them and an end below the start is
							// lifted by 360. Example: 300 and 40 become 300 and 400.
							double angle1 = ValleLia.Math.Angle.Revise360(this.Shape.StartAngle);

							double angle2 = angle1;
							// A sweep of 360 or more leaves angle1 equal to angle2 and the list
							// empty; the split angles then come from crossings alone.
							if (System.Math.Abs(this.Shape.SweepAngle) < 360.0)
							{
								angle2 = ValleLia.Math.Angle.Revise360(this.Shape.SweepAngle + this.Shape.StartAngle);
								if (this.Shape.SweepAngle < 0.0)
								{
									Calc.Swap(ref angle1, ref angle2);
								}
								if (angle2 < angle1)
								{
									angle2 = angle2 + 360.0;
								}
								angleList.Add(angle1);
								angleList.Add(angle2);
							}
							for (int index = 0; index < crossPoints.Count; index++)
							{
								// Each crossing angle is lifted above angle1 and kept if the arc
								// is a full circle or the angle is not past angle2. It is inserted
								// in sorted position, so the list stays in ascending order.
								double angle3 = ValleLia.Math.Angle.Revise360(this.Shape.GetAngle(crossPoints[index]));
								if (angle3 < angle1)
								{
									angle3 = angle3 + 360.0;
								}
								if (angle1 == angle2 || !(angle2 < angle3))
								{
									int i = 0;
									while (i < angleList.Count)
									{
										if (angle3 < angleList[i])
										{
											angleList.Insert(i, angle3);
											break;
										}
										i++;
									}
									if (i == angleList.Count)
									{
										angleList.Add(angle3);
									}
								}
							}
							// For a full circle, the first crossing plus 360 closes the loop, so
							// the last crossing connects back to the first one.
							if (angle1 == angle2 && angleList.Count > 0)
							{
								angleList.Add(angleList[0] + 360.0);
							}
							ValleLia.Math.Arc newArc = this.Shape;
							// Consecutive angles define sub-arcs. Example: start 0, sweep 180 and
							// a crossing at 90 give 0–90 and 90–180, tested at their middles of 45
							// and 135 degrees.
							for (int index = 0; index < angleList.Count - 1; index++)
							{
								newArc.StartAngle = angleList[index];
								double a = angleList[index + 1];
								newArc.SweepAngle = a - newArc.StartAngle;
								Math.Point m = newArc.Middle;
								// The middle must lie strictly inside the X and Y bounds of the
								// range; a middle on the border drops the sub-arc.
								if (explode2DSettings.Range.Left.X < m.X)
								{
									if (m.X < explode2DSettings.Range.Right.X)
									{
										if (explode2DSettings.Range.Bottom.Y < m.Y)
										{
											if (m.Y < explode2DSettings.Range.Top.Y)
											{
												// A clone keeps the flags and colours of this arc;
												// only its start and sweep are changed to the
												// sub-arc.
												var clonedPrimitive = this.Clone() as Arc;
												clonedPrimitive.Shape.StartAngle = newArc.StartAngle;
												clonedPrimitive.Shape.SweepAngle = newArc.SweepAngle;
												if (clonedPrimitive.Shape.Normal.IsNearXY())
												{
													result.Add(clonedPrimitive);
												}
												else
												{
													Polyline polyline = new Polyline();
													polyline.PenColor = this.PenColor;
													polyline.PenWidth = this.PenWidth;
													polyline.PenPattern = this.PenPattern;
													polyline.Points.Add(clonedPrimitive.Shape.Divide());
													result.Add(polyline);
												}
											}
										}
									}
								}
							}
						}
					}
					break;
			}
			return result;
		}
		public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, PointArray cuttingPoints)
		{
			// Keeps the pieces of the arc that lie inside the cutting polygon.
			return DeleteRange(cuttingPoints, true);
		}
		public override PrimitiveList DeleteRange(PointArray rangePoints, [MarshalAs(UnmanagedType.U1)] bool inside)
		{
			PointArray crossPointArray = new PointArray();
			// Walks every polygon edge, with the last edge closing back to the first point.
			for (int index1 = 0; index1 < rangePoints.Count; index1++)
			{
				int index2 = index1 + 1;
				if (index2 == rangePoints.Count)
				{
					index2 = 0;
				}
				Math.Point s = rangePoints[index1];
				Math.Point e = rangePoints[index2];
				foreach (Math.Point cp in this.Shape.GetCrossPointXY(s, e))
				{
					Math.Point cpe = rangePoints[index2];
					// GetCrossPointXY works with the whole line through s and e. A projection
					// parameter in 0..1 keeps only crossings that lie on the edge segment itself.
					double p = ValleLia.Math.Line.GetProjectInterpolaterXY(rangePoints[index1], cpe, cp);
					if (p >= 0.0 && p <= 1.0)
					{
						crossPointArray.Add(cp);
					}
				}
			}
			PrimitiveList drawList = new PrimitiveList();
			// With no crossings the arc is wholly on one side, so its middle decides. A middle on
			// an edge keeps the arc in both modes.
			if (crossPointArray.Count == 0)
			{
				Math.Point middle = this.Shape.Middle;
				SpatialResult spatialResult = rangePoints.SpatialXY(middle);
				if ((spatialResult & SpatialResult.Edge) != 0 ||
					(inside ? (spatialResult & SpatialResult.Inside) != 0 : (spatialResult & SpatialResult.Outside) != 0))
				{
					drawList.Add(this.Clone());
				}
				return drawList;
			}
			// The start, end and crossing angles are sorted, and each neighbouring pair is tried
			// as a piece. The last pair wraps to the first angle plus 360.
			List<double> angleList = new List<double>();
			angleList.Add(ValleLia.Math.Angle.Revise360(this.Shape.StartAngle));
			angleList.Add(ValleLia.Math.Angle.Revise360(this.Shape.SweepAngle + this.Shape.StartAngle));
			foreach (Math.Point cp in crossPointArray)
			{
				angleList.Add(ValleLia.Math.Angle.Revise360(this.Shape.GetAngle(cp)));
			}
			angleList.Sort();
			for (int index = 0; index < angleList.Count; index++)
			{
				int index2 = index + 1;
				if (index + 1 == angleList.Count)
				{
					index2 = 0;
				}
				double aS = angleList[index];
				double aE = angleList[index2];
				if (index == angleList.Count - 1)
				{
					aE = aE + 360.0;
				}
				double mA = (aE + aS) * 0.5;
				// Rejects the gaps between angles that lie outside the arc's own sweep. Example:
				// start 0, sweep 90 and a crossing at 30 give pieces 0–30, 30–90 and 90–360. The
				// last piece has a middle of 225, which is outside the sweep and is skipped.
				if (this.Shape.IsInAngleRange(mA))
				{
					// The point at the middle angle of the piece decides the piece, using the same
					// Edge/Inside/Outside rule as the no-crossing case.
					Math.Point mp = this.Shape.GetPointInCircumference(mA);
					SpatialResult spatialResult = rangePoints.SpatialXY(mp);
					if ((spatialResult & SpatialResult.Edge) != 0 ||
						(inside ? (spatialResult & SpatialResult.Inside) != 0 : (spatialResult & SpatialResult.Outside) != 0))
					{
						ValleLia.Math.Arc newArc = new ValleLia.Math.Arc();
						newArc.Center = this.Shape.Center;
						newArc.Vector = this.Shape.Vector;
						newArc.Normal = this.Shape.Normal;
						newArc.Radius = this.Shape.Radius;
						newArc.StartAngle = aS;
						newArc.SweepAngle = aE - aS;
						// The new arc gets the copied shape and the pen and colour fields.
						Arc newPrimitive = new Arc();
						newPrimitive.Shape = newArc;
						newPrimitive.PenColor = this.PenColor;
						newPrimitive.PenWidth = this.PenWidth;
						newPrimitive.PenPattern = this.PenPattern;
						newPrimitive.CGColor = this.CGColor;
						drawList.Add(newPrimitive);
					}
				}
			}
			return drawList;
		}
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			// Offers the start, end and middle points for snapping, plus the arc itself as a line
			// to snap onto.
			Math.Point p = this.Shape.S;
			searchPoints.AddPrimitivePoint(p, drawingSurface);
			p = this.Shape.E;
			searchPoints.AddPrimitivePoint(p, drawingSurface);
			p = this.Shape.Middle;
			searchPoints.AddPrimitivePoint(p, drawingSurface);
			searchPoints.AddPrimitiveLine(this.Shape, drawingSurface);
		}
		public override void Move(Math.Point vector)
		{
			this.Shape.Move(vector);
		}
		public override void Rotate(Matrix mat)
		{
			this.Shape.Rotate(mat);
		}
		public override void Scale(double scaleX, double scaleY, double scaleZ)
		{
			// Only the centre is scaled per axis. The radius takes the factor of whichever axis
			// Vector is aligned with, so the arc stays circular. When Vector is not near any axis,
			// the radius is left unchanged.
			this.Shape.Center.Scale(scaleX, scaleY, scaleZ);
			if(Calc.IsNearValue(System.Math.Abs(this.Shape.Vector.X), 1.0))
			{
				this.Shape.Radius = this.Shape.Radius * scaleX;
			}
			else if(Calc.IsNearValue(System.Math.Abs(this.Shape.Vector.Y), 1.0))
			{
				this.Shape.Radius = this.Shape.Radius * scaleY;
			}
			else if(Calc.IsNearValue(System.Math.Abs(this.Shape.Vector.Z), 1.0))
			{
				this.Shape.Radius = this.Shape.Radius * scaleZ;
			}
		}
		public override void Scale(double scale)
		{
			this.Shape.Scale(scale);
		}
		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			this.Shape.Reverse(x, y, z);
		}
		public override ValleLia.Math.Box GetBoundingBox()
		{
			// Builds a flat box (depth 0) from the extent rectangle of the arc, keeping its centre
			// and orientation.
			ValleLia.Math.Rectangle rect = this.Shape.GetRange();
			ValleLia.Math.Box circle = new ValleLia.Math.Box();
			circle.Width = rect.Width;
			circle.Height = rect.Height;
			circle.Depth = 0.0;
			circle.Center = rect.Center;
			circle.Normal = rect.Normal;
			circle.Vector = rect.Vector;
			return circle;
		}
		public override System.Drawing.RectangleF GetDrawRange(IDrawingSurface drawingSurface)
		{
			Math.Rectangle rangeRectangle = this.Shape.GetRange();
			if (drawingSurface != null)
			{
				// Applies matrix, scale and then offset, and projects the result onto XY for
				// screen invalidation. GC.KeepAlive keeps this object reachable until the
				// projection has been taken.
				rangeRectangle *= drawingSurface.TransformMatrix;
				rangeRectangle *= drawingSurface.TransformScale;
				rangeRectangle += drawingSurface.TransformOffset;
			}
			System.Drawing.RectangleF result = rangeRectangle.GetRangeOnXY();
			GC.KeepAlive(this);
			return result;
		}
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			// Key suffixes mirror those in SetParameter so that parameters can be round-tripped.
			short PenColor = this.PenColor;
			parameter.SetValue(targetName + "PenColor", PenColor);
			short PenWidth = this.PenWidth;
			parameter.SetValue(targetName + "PenWidth", PenWidth);
			short PenPattern = this.PenPattern;
			parameter.SetValue(targetName + "PenPattern", PenPattern);
			uint CGColor = this.CGColor;
			parameter.SetValue(targetName + "CGColor", CGColor);
			parameter.SetValue(targetName + "Center", this.Shape.Center);
			parameter.SetValue(targetName + "Normal", this.Shape.Normal);
			parameter.SetValue(targetName + "Vector", this.Shape.Vector);
			double Radius = this.Shape.Radius;
			parameter.SetValue(targetName + "Radius", Radius);
			double StartAngle = this.Shape.StartAngle;
			parameter.SetValue(targetName + "StartAngle", StartAngle);
			double SweepAngle = this.Shape.SweepAngle;
			parameter.SetValue(targetName + "SweepAngle", SweepAngle);
		}
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor", ref this.PenColor);
			parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
			parameter.GetValue(targetName + "CGColor", ref this.CGColor);
			parameter.GetValue(targetName + "Center", ref this.Shape.Center);
			parameter.GetValue(targetName + "Normal", ref this.Shape.Normal);
			parameter.GetValue(targetName + "Vector", ref this.Shape.Vector);
			parameter.GetValue(targetName + "Radius", ref this.Shape.Radius);
			parameter.GetValue(targetName + "StartAngle", ref this.Shape.StartAngle);
			parameter.GetValue(targetName + "SweepAngle", ref this.Shape.SweepAngle);
		}
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
			// Only the centre is exposed as a parametric point.
			parameter.SetValue(targetName + "Center", this.Shape.Center);
		}
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
			// The local frame of the arc is matched against the base axes. The radius is exposed
			// only when the nearest axis is XY, that is, in the plane of the arc.
			Math.Point[] circleAxis = new Math.Point[]
			{
				this.Shape.Vector, this.Shape.YVector, this.Shape.Normal
			};
			Primitive.ParameterAxis Aaxis = this.GetNearAxis(axis, vectorBaseAxis, circleAxis);
			if(Aaxis == Primitive.ParameterAxis.XY)
			{
				double Dradius = this.Shape.Radius;
				parameter.SetValue(targetName + "Radius", Dradius);
			}
		}
		public override short GetPenColor()
		{
			return this.PenColor;
		}
		public override short GetPenWidth()
		{
			return this.PenWidth;
		}
		public override short GetPenPattern()
		{
			return this.PenPattern;
		}
		public override short GetHatchStyle()
		{
			// The arc has no hatch, so the hatch getters return zeros and the hatch setters ignore
			// their arguments.
			return 0;
		}
		public override float GetHatchPitch()
		{
			return 0f;
		}
		public override short GetHatchWidth()
		{
			return 0;
		}
		public override uint GetCGColor()
		{
			return this.CGColor;
		}
		public override void SetPenColor(short penColor)
		{
			this.PenColor = penColor;
			return;
		}
		public override void SetPenWidth(short penWidth)
		{
			this.PenWidth = penWidth;
			return;
		}
		public override void SetPenPattern(short penPattern)
		{
			this.PenPattern = penPattern;
			return;
		}
		public override void SetHatchStyle(short hatchStyle)
		{
			return;
		}
		public override void SetHatchPitch(float hatchPitch)
		{
			return;
		}
		public override void SetHatchWidth(short hatchWidth)
		{
			return;
		}
		public override void SetCGColor(uint cgColor)
		{
			this.CGColor = cgColor;
			return;
		}
		public override ValleLia.Math.Point GetBasePoint()
		{
			return this.Shape.Center;
		}
		public override PointArray GetCrossPointXY(ValleLia.Math.Point s, ValleLia.Math.Point e)
		{
			// 垂線交点
			PointArray crossPoint = ValleLia.Math.Line.ProjectXY(s, e, this.Shape.GetCrossPoint(s, e));
			GC.KeepAlive(this);
			return crossPoint;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
		{
			// Two arcs match only if both are Arcs with close centres, middle points, radii and
			// lengths and parallel normals. Comparing the middle point and the length separates
			// arcs on the same circle that cover different spans.
			if (primitive is Arc == false)
			{
				return false;
			}
			else
			{
				Arc targetArc = primitive as Arc;
				if (!this.Shape.Center.IsNear(targetArc.Shape.Center, epsilonPoint))
				{
					return false;
				}
				else if (!this.Shape.Middle.IsNear(targetArc.Shape.Middle, epsilonPoint))
				{
					return false;
				}
				else if (!Math.Point.IsParallel(this.Shape.Normal, targetArc.Shape.Normal, epsilonAngle))
				{
					return false;
				}
				else if (!Calc.IsNearValue(this.Shape.Radius, targetArc.Shape.Radius, epsilonSize))
				{
					return false;
				}
				else if (!Calc.IsNearValue(this.Shape.Length(), targetArc.Shape.Length(), epsilonSize))
				{
					return false;
				}
				return true;
			}
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			// Uses the same tolerance for position, angle and size.
			return this.IsNear(primitive, epsilon, epsilon, epsilon);
		}
    }
}
