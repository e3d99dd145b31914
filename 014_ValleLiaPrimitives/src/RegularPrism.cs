/*
 * Models a prism whose base is the regular polygon ShapeOfLower, extruded along that polygon's
 * Normal by Depth, and turns it into outlines, hatching, fills, hidden-line data, shading
 * triangles, 2D primitives and snap points. All geometry comes from ShapeOfLower and Depth. The
 * upper cap is recomputed on demand by shifting the base along its normal, so Move, Rotate and
 * Reverse only touch the base, and Scale also scales Depth. The drawing, hidden-line and explode
 * paths share AddDrawItemTo for outlines. They also pass a side-face mesh by ref, which is built
 * at most once per call and then reused for hatching and painting. CreateMesh builds the closed
 * solid used for hiding, optionally inflated by a gap, while Read/Write and Get/SetParameter store
 * the same properties under key prefixes.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;

namespace ValleLia.Primitives
{
	/// <summary>
	/// The public fields hold both style (pen, hatch and colours) and the extra hide flags, and are
	/// read and written directly, often by ref, by Read, Copy and SetParameter.
	/// </summary>
	[Serializable]
	public class RegularPrism : Primitive
	{
		/// <summary>
		/// Pen colour index for outlines, hatch and fill; Read also uses it to look up
		/// Application.Colors when no CGColor key is stored.
		/// </summary>
		public short PenColor;

		public short PenWidth;

		public short PenPattern;

		/// <summary>
		/// Zero turns hatching off in every output path of this class; non-zero values are resolved
		/// with HatchPitch through Application.HatchStyles, and a null result also produces no
		/// hatch.
		/// </summary>
		public short HatchStyle;

		public float HatchPitch;

		/// <summary>
		/// Never used as a pen width as is: GetDrawingHatchPenWidth converts it together with the
		/// resolved hatch style.
		/// </summary>
		public short HatchWidth;

		/// <summary>
		/// Colour given to ShadingItem. It is kept apart from PenColor, but Read fills it from
		/// PenColor's colour-table entry (ARGB cast to uint) when the key is missing.
		/// </summary>
		public uint CGColor;

		/// <summary>
		/// When set, the bottom cap is left out of visible outlines, hatch, fill and shading, and
		/// gets no edge flags in the side mesh; AddDrawItemTo can still hand it to the hidden item.
		/// Stored as bit 0 of HideShapeBits.
		/// </summary>
		public bool HideShapeOfLower;

		/// <summary>
		/// Counterpart of HideShapeOfLower for the top cap; stored as bit 1 of HideShapeBits.
		/// </summary>
		public bool HideShapeOfUpper;

		/// <summary>
		/// Sends the prism's outline to a visible target and/or a hidden target, either of which
		/// may be null. It picks one of three cases: side view through the side-face mesh, lower
		/// cap only, or upper cap only. sideFaceMesh is in/out: if the caller passes null it is
		/// created here and handed back, so later hatch or paint code reuses it.
		/// </summary>
		private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, Polygon shapeOfLower, double depth, ref Math.Mesh sideFaceMesh)
		{
			List<PointFArray>? showPolylines;
			List<PointFArray>? hidePolylines;
			// The mesh path needs both a normal for which IsNearXY is false and a depth that is
			// not near zero; otherwise the prism is drawn as a single cap, chosen by the sign of
			// Normal.Z below.
			if ((!shapeOfLower.Normal.IsNearXY() && !Calc.IsNearZero(depth)))
			{
				showPolylines = null;
				hidePolylines = null;
				// A list is only allocated for a target that exists, so GetDrawLine gets null for
				// the side nobody asked for.
				if ((showItem != null))
				{
					showPolylines = new List<PointFArray>();
				}
				if ((hideItem != null))
				{
                    hidePolylines = new List<PointFArray>();
                }
				// Built only when the caller has none yet; the ref parameter carries it back for
				// reuse.
				if (sideFaceMesh == null)
				{
					sideFaceMesh = CreateMeshSideFace(shapeOfLower, depth, HideShapeOfLower, HideShapeOfUpper);
				}
				sideFaceMesh.GetDrawLine(showPolylines, hidePolylines);
				if ((showItem != null))
				{
					showItem.AddPolyline(showPolylines);
				}
				if ((hideItem != null))
				{
					hideItem.AddPolyline(hidePolylines);
					// Hidden caps go to the hidden item as whole polygons, added to the hidden
					// lines the mesh produced.
					if (HideShapeOfLower)
					{
						hideItem.AddPolygon(shapeOfLower);
					}
					if (HideShapeOfUpper)
					{
						// The lower cap has already been added before this shift. So with both
						// flags set, the hidden item gets the lower polygon and then the same
						// polygon moved by Normal*depth.
						Math.Point v;
						v = (shapeOfLower.Normal * depth);
						shapeOfLower.Center = (shapeOfLower.Center + v);
						hideItem.AddPolygon(shapeOfLower);
					}
				}
			}
			else if ((shapeOfLower.Normal.Z < 0d))
			{
				// Reached when Normal.Z < 0 and the mesh path was not taken: only the lower cap is
				// output, visible unless HideShapeOfLower moves it to the hidden item.
				if (!HideShapeOfLower)
				{
					if ((showItem != null))
					{
						showItem.AddPolygon(shapeOfLower);
					}
				}
				else if ((hideItem != null))
				{
					hideItem.AddPolygon(shapeOfLower);
				}
			}
			else
			{
				// Reached when Normal.Z >= 0, including exactly zero, and the mesh path was not
				// taken. Only the upper cap, the base moved by Normal*depth, is output.
				Polygon shapeOfUpper;
				shapeOfUpper = shapeOfLower;
				Math.Point v;
				v = (shapeOfLower.Normal * depth);
				shapeOfUpper.Center = (shapeOfUpper.Center + v);
				if (!HideShapeOfUpper)
				{
					if ((showItem != null))
					{
						showItem.AddPolygon(shapeOfUpper);
					}
				}
				else if ((hideItem != null))
				{
					hideItem.AddPolygon(shapeOfUpper);
				}
			}
		}
		
		/// <summary>
		/// 立面を描くためのメッシュを作る。
		/// </summary>
		public static Math.Mesh CreateMeshSideFace(Polygon shapeOfLower, double depth, [MarshalAs(UnmanagedType.U1)] Boolean hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] Boolean hideShapeOfUpper)
		{
			Math.Mesh createMesh;
			PointF pm;
			PointF vt;
			int i;
			short cornerCount;
			Math.Mesh.FaceEdgeFlags lowerFaceFlags;
			Math.Mesh.FaceEdgeFlags upperFaceFlags;
			// Vertex layout: 0..n-1 are the lower corners in get_Edge order, and n..2n-1 are the
			// same corners moved by Normal*depth, so upper vertex i+n lies over lower vertex i.
			// For example, a hexagon gives lower 0–5 and upper 6–11.
			createMesh = new Math.Mesh();
			for (i = 0; (i < shapeOfLower.Corners); i = (i + 1))
			{
				pm = (PointF)shapeOfLower.get_Edge(i);
				createMesh.AddVertex(pm);
			}
			//upper
			Math.Point u = shapeOfLower.Normal * depth;
			for (i = 0; (i) < shapeOfLower.Corners; ++i)
			{
				vt = (PointF)(u + createMesh.Vertexs[i].Point);
				createMesh.AddVertex(vt);
			}
			// A cap's border gets a flag only when that cap is not hidden. FrontEdge is used for
			// the lower border when Normal.Z ≤ -0.001 and for the upper when Normal.Z ≥ 0.001,
			// Edge otherwise. So for |Z| < 0.001 both visible borders get Edge.
			lowerFaceFlags = 0;
			upperFaceFlags = 0;
			if (!hideShapeOfLower)
			{
				if (shapeOfLower.Normal.Z <= -0.001)
				{
					lowerFaceFlags = Math.Mesh.FaceEdgeFlags.FrontEdge;
				}
				else
				{
					lowerFaceFlags = Math.Mesh.FaceEdgeFlags.Edge;
				}
			}
			if (!hideShapeOfUpper)
			{
				if (shapeOfLower.Normal.Z >= 0.001)
				{
					upperFaceFlags = Math.Mesh.FaceEdgeFlags.FrontEdge;
				}
				else
				{
					upperFaceFlags = Math.Mesh.FaceEdgeFlags.Edge;
				}
			}
			cornerCount = (short)shapeOfLower.Corners;
			// The corner count n is passed for both count arguments, matching upper vertices that
			// start at index n. The side flag is always Edge, while the lower and upper flags come
			// from the checks above.
			createMesh.AddLoopFace(0, cornerCount, cornerCount, lowerFaceFlags, upperFaceFlags, Math.Mesh.FaceEdgeFlags.Edge);
			return createMesh;
		}
		
		public override bool Is2D => false;

		/// <summary>
		/// ポリゴン作成。
		/// </summary>
		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			// DivideSetting is not used: the polygon's corners already define the faces exactly,
			// and the solid is built with no gap.
			return CreateMesh(ShapeOfLower, Depth, 0);
		}

		/// <summary>
		/// Builds the closed solid: side faces plus both caps. A non-zero gap inflates the prism by
		/// that distance on every face before the vertices are built.
		/// </summary>
		public static Math.Mesh CreateMesh(Polygon shapeOfLower, double depth, double gap)
		{
			Math.Mesh createMesh;
			int count;
			PointF pm = default;
			PointF vt = default;
			PointF ct2 = default;
			PointF ct1;
			Math.Point bt = default;
			int i;
			short cornerCount;
			// The edge midpoint of a regular polygon lies at Radius*cos(180°/n), so adding
			// gap/cos(180°/n) to the radius pushes each side out by gap. The base moves back by
			// gap and depth grows by 2*gap, pushing each cap out by gap too. For example, n=4 and
			// gap=1 give cos45°≈0.7071, radius +1.414, center −Normal and depth +2.
			if (gap != 0)
			{
				double angle = (360d / shapeOfLower.Corners) * 0.5;
				double cosAngle = System.Math.Cos(Angle.ToRadian(angle));
				Math.Point offset = shapeOfLower.Normal * gap;
				shapeOfLower.Center = shapeOfLower.Center - offset;
				shapeOfLower.Radius = shapeOfLower.Radius + (gap / cosAngle);
				depth += gap * 2;
			}
			createMesh = new Math.Mesh();
			for (i = 0; (i < shapeOfLower.Corners); i = (i + 1))
			{
				pm = (PointF)shapeOfLower.get_Edge(i);
				createMesh.AddVertex(pm);
			}
			//upper
			bt = shapeOfLower.Normal * depth;
			for (i = 0; (i < shapeOfLower.Corners); i = (i + 1))
			{
				vt = (PointF)(createMesh.Vertexs[i].Point + bt);
				createMesh.AddVertex(vt);
			}
			// With more than four corners, two hub vertices are appended: index 2n is the lower
			// center and 2n+1 is the upper center, which the fans below refer to as Count-2 and
			// Count-1.
			if (shapeOfLower.Corners > 4)
			{
				ct1 = (PointF)shapeOfLower.Center;
				createMesh.AddVertex(ct1);
				ct2 = (PointF)(shapeOfLower.Center + bt);
				createMesh.AddVertex(ct2);
			}
			cornerCount = (short)shapeOfLower.Corners;
			createMesh.AddLoopFace(0, cornerCount, cornerCount);

			count = (shapeOfLower.Corners);
			// Lower fan around hub Count-2 starts at corner 0, and the upper fan around hub
			// Count-1 starts at corner n, each spanning n corners.
			if (count > 4)
			{
				createMesh.AddCircleFace((short)(createMesh.Vertexs.Count - 2), 0, (short)count, true);
				short ctn = (short)shapeOfLower.Corners;
				createMesh.AddCircleFace((short)(createMesh.Vertexs.Count - 1), ctn, ctn, false);
			}
			else if (count == 4)
			{
				createMesh.AddFace(2, 1, 0, 3);
				createMesh.AddFace(4, 5, 6, 7);
			}
			else
			{
				createMesh.AddFace(2, 1, 0, 0);
				createMesh.AddFace(3, 4, 5, 5);
			}
			return createMesh;
		}
		/// <summary>
		/// All copying goes through Copy, so a new field needs handling only there.
		/// </summary>
		public override Primitive Clone()
		{
			RegularPrism obj;
			obj = new RegularPrism();
			obj.Copy(this);
			return obj;
		}
		/// <summary>
		/// Base state is always copied. The prism fields are copied only when the source is a
		/// RegularPrism, otherwise they keep their current values.
		/// </summary>
		public override void Copy(Primitive sourcePrimitive)
		{
			RegularPrism? sourceRegularPrism;
			base.Copy(sourcePrimitive);
			sourceRegularPrism = (sourcePrimitive as RegularPrism);
			if ((sourceRegularPrism != null))
			{
				this.PenColor = sourceRegularPrism.PenColor;
				this.PenWidth = sourceRegularPrism.PenWidth;
				this.PenPattern = sourceRegularPrism.PenPattern;
				this.HatchStyle = sourceRegularPrism.HatchStyle;
				this.HatchPitch = sourceRegularPrism.HatchPitch;
				this.HatchWidth = sourceRegularPrism.HatchWidth;
				this.CGColor = sourceRegularPrism.CGColor;
				this.HideShapeOfLower = sourceRegularPrism.HideShapeOfLower;
				this.HideShapeOfUpper = sourceRegularPrism.HideShapeOfUpper;
				this.ShapeOfLower = sourceRegularPrism.ShapeOfLower;
				this.Depth = sourceRegularPrism.Depth;
			}
		}
		public override void Read(DictionaryReader reader, string key)
		{
			Boolean hideShapeLinear;
			Byte hideShapeBits;
			base.Read(reader, key);
			// Starts at 0 so the bit tests below see no hide flags if ReadByte leaves the value
			// unassigned.
			hideShapeBits = 0;
			reader.ReadInt16((key + "PenColor"), ref this.PenColor);
			reader.ReadInt16((key + "PenWidth"), ref this.PenWidth);
			reader.ReadInt16((key + "PenPattern"), ref this.PenPattern);
			reader.ReadInt16((key + "HatchStyle"), ref this.HatchStyle);
			reader.ReadSingle((key + "HatchPitch"), ref this.HatchPitch);
			reader.ReadInt16((key + "HatchWidth"), ref this.HatchWidth);
			// Fallback when no CGColor is stored: the pen colour's ARGB from the application
			// colour table if PenColor is a valid index, otherwise 0.
			if (!reader.ReadUInt32((key + "CGColor"), ref this.CGColor))
			{
				if (Application.Colors.IsEnableIndex(this.PenColor))
				{
					this.CGColor = ((uint)Application.Colors[this.PenColor].Color.ToArgb());
				}
				else
				{
					this.CGColor = 0u;
				}
			}
			reader.ReadByte((key + "HideShapeBits"), ref hideShapeBits);
			// Geometry is read straight into ShapeOfLower's members; nothing is stored for the
			// upper cap because ShapeOfUpper is derived from these and Depth.
			reader.ReadVector((key + "Normal"), ref this.ShapeOfLower.Normal);
			reader.ReadVector((key + "Vector"), ref this.ShapeOfLower.Vector);
			reader.ReadPoint((key + "Center"), ref this.ShapeOfLower.Center);
			reader.ReadDouble((key + "Radius"), ref this.ShapeOfLower.Radius);
			reader.ReadInt32((key + "Corners"), ref this.ShapeOfLower.Corners);
			reader.ReadDouble((key + "Depth"), ref this.Depth);
			// Bit 0 is the lower flag and bit 1 the upper, so a stored 3 hides both caps and 2
			// hides only the upper.
			hideShapeLinear = ((hideShapeBits & 1) != 0);
			this.HideShapeOfLower = hideShapeLinear;
			hideShapeLinear = ((Byte)((hideShapeBits & 2) >> 1) != 0);
			this.HideShapeOfUpper = hideShapeLinear;
		}
		/// <summary>
		/// Writes exactly the keys Read expects. The two hide flags are packed into one byte, lower
		/// as 1 and upper as 2, so both set gives 3.
		/// </summary>
		public override void Write(DictionaryWriter writer, string key)
		{
			Byte hideShapeBits;
			short penColor;
			short penWidth;
			short penPattern;
			short hatchStyle;
			Single hatchPitch;
			short hatchWidth;
			uint cgColor;
			int corners;
			Double depth, radius;
			base.Write(writer, key);
			hideShapeBits = 0;
			hideShapeBits |= (Byte)(this.HideShapeOfLower ? 1 : 0);
			hideShapeBits |= (Byte)(this.HideShapeOfUpper ? (1 << 1) : 0);
			penColor = this.PenColor;
			writer.WriteInt16((key + "PenColor"), penColor);
			penWidth = this.PenWidth;
			writer.WriteInt16((key + "PenWidth"), penWidth);
			penPattern = this.PenPattern;
			writer.WriteInt16((key + "PenPattern"), penPattern);
			hatchStyle = this.HatchStyle;
			writer.WriteInt16((key + "HatchStyle"), hatchStyle);
			hatchPitch = this.HatchPitch;
			writer.WriteSingle((key + "HatchPitch"), hatchPitch);
			hatchWidth = this.HatchWidth;
			writer.WriteInt16((key + "HatchWidth"), hatchWidth);
			cgColor = this.CGColor;
			writer.WriteUInt32((key + "CGColor"), cgColor);
			writer.WriteByte((key + "HideShapeBits"), hideShapeBits);
			writer.WriteVector((key + "Normal"), this.ShapeOfLower.Normal);
			writer.WriteVector((key + "Vector"), this.ShapeOfLower.Vector);
			writer.WritePoint((key + "Center"), this.ShapeOfLower.Center);
			radius = this.ShapeOfLower.Radius;
			writer.WriteDouble((key + "Radius"), radius);
			corners = this.ShapeOfLower.Corners;
			writer.WriteInt32((key + "Corners"), corners);
			depth = this.Depth;
			writer.WriteDouble((key + "Depth"), depth);
		}
		/// <summary>
		/// Fills a DrawEntity with up to four items: visible outline, hidden outline, hatch and
		/// fill. All of them work on a transformed copy of the base and a scaled depth, and share
		/// one lazily built side-face mesh.
		/// </summary>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface? drawingSurface)
		{
			GdiItem showItem;
			GdiItem hideItem;
			GdiItem hatchShowItem;
			FillItem paintItem;
			double depth;
			Polygon shapeOfLower;
			Math.Mesh? sideFaceMesh;
			sideFaceMesh = null;
			shapeOfLower = ShapeOfLower;
			depth = this.Depth;
			// Without a surface the model-space polygon and depth are used as they are. With one,
			// the base gets the surface matrix and scale, and depth is multiplied by the same
			// scale so the upper cap stays consistent.
			if ((drawingSurface != null))
			{
				Matrix scaleMat;
				scaleMat = drawingSurface.TransformMatrix;
				shapeOfLower *= scaleMat;
				shapeOfLower *= drawingSurface.TransformScale;
				depth = drawingSurface.TransformScale * depth;
			}
			sideFaceMesh = null;
			showItem = null;
			hideItem = null;
			if ((!this.NoneShowPart))
			{
                // A visible item is made only if hidden-line removal has not finished, this prism
                // opts out of it, or the visible part is itself flagged hidden. Otherwise the
                // visible lines are expected from the hidden-line result.
                if (!drawEntity.FinishedHiddenLine
					|| this.HL_NoneHiddenLine
					|| this.HideShowPart)
				{
                    showItem = new GdiItem();
					showItem.Hide = HideShowPart;
					showItem.PenColor = PenColor;
					showItem.PenWidth = PenWidth;
					showItem.PenPattern = PenPattern;
				}
			}
			// The hidden-part item does not depend on FinishedHiddenLine and is always marked
			// Hide.
			if ((!this.NoneHidePart))
			{
				hideItem = new GdiItem();
				hideItem.Hide = true;
				hideItem.PenColor = PenColor;
				hideItem.PenWidth = PenWidth;
				hideItem.PenPattern = PenPattern;
			}
			if ((showItem != null)
				|| (hideItem != null))
			{
				// AddDrawItemTo may create sideFaceMesh here, and the hatch and paint blocks below
				// reuse it.
				AddDrawItemTo(showItem, hideItem, shapeOfLower, depth, ref sideFaceMesh);

                if (showItem != null)
				{
                    drawEntity.AddGdiItem(showItem);
				}
				if (hideItem != null)
				{
                    drawEntity.AddGdiItem(hideItem);
				}
			}
			if ((!this.NoneShowPart)
				&& (this.HatchStyle != 0))
			{
				if (!drawEntity.FinishedHiddenLine
					|| this.HL_NoneHiddenLine
					|| this.HideShowPart)
				{

					float hatchPitch;
					HatchStyle? hatchStyle;
					hatchPitch = HatchPitch;
					hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, hatchPitch);
					if ((hatchStyle != null))
					{
						hatchShowItem = new GdiItem();
                        hatchShowItem.Hide = HideShowPart;
						hatchShowItem.PenColor = PenColor;
						hatchShowItem.PenWidth = ((short)(GetDrawingHatchPenWidth(hatchStyle, HatchWidth)));
						hatchShowItem.PenPattern = 1;
						// Caps use the same ±0.001 thresholds on Normal.Z as CreateMeshSideFace.
						// With |Z| below 0.001 neither cap is hatched, and only the sides can be.
						if ((!this.HideShapeOfLower && (shapeOfLower.Normal.Z <= -0.001)))
						{
							hatchShowItem.AddHatch(shapeOfLower, hatchStyle);
						}
						if ((!this.HideShapeOfUpper && (shapeOfLower.Normal.Z >= 0.001)))
						{
							Polygon shapeOfUpper;
							Math.Point bt;
							shapeOfUpper = shapeOfLower;
							bt = (shapeOfLower.Normal * depth);
							shapeOfUpper.Center = (shapeOfUpper.Center + bt);
							hatchShowItem.AddHatch(shapeOfUpper, hatchStyle);
						}
						// Side faces are hatched only when IsNearXY is false, reusing the mesh
						// from the outline step when it was built.
						if ((!shapeOfLower.Normal.IsNearXY()))
						{
							if (sideFaceMesh == null)
							{
								sideFaceMesh = CreateMeshSideFace(shapeOfLower, depth, HideShapeOfLower, HideShapeOfUpper);
							}
							hatchShowItem.AddHatch(sideFaceMesh, hatchStyle);
						}
						drawEntity.AddGdiItem(hatchShowItem);
					}
				}
			}
			// Fill follows the same cap and side rules as the hatch, and is skipped when the
			// entity has painting turned off.
			if (this.ShowPaint
				&& (!drawEntity.NonePaint))
			{
				paintItem = new FillItem();
				paintItem.PenColor = PenColor;
				paintItem.Alpha = AlphaPaint;
				paintItem.Always = AlwaysPaint;
				if ((!this.HideShapeOfLower && (shapeOfLower.Normal.Z <= -0.001)))
				{
					paintItem.AddPolygon(shapeOfLower);
				}
				if ((!this.HideShapeOfUpper && (shapeOfLower.Normal.Z >= 0.001)))
				{
					Polygon shapeOfUpper;
					Math.Point bt;
					shapeOfUpper = shapeOfLower;
					bt = (shapeOfLower.Normal * depth);
					shapeOfUpper.Center = (shapeOfUpper.Center + bt);
					paintItem.AddPolygon(shapeOfUpper);
				}
				if ((!shapeOfLower.Normal.IsNearXY()))
				{
					if (sideFaceMesh == null)
					{
						sideFaceMesh = CreateMeshSideFace(shapeOfLower, depth, HideShapeOfLower, HideShapeOfUpper);
					}
					paintItem.AddMesh(sideFaceMesh);
				}
				drawEntity.AddFillItem(paintItem);
			}
		}
		/// <summary>
		/// Builds one HiddenEntityItem holding the visible lines to be clipped and the meshes that
		/// hide or cross other lines. Geometry is transformed exactly as in
		/// AddDrawItemsToDrawEntity.
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface? drawingSurface)
		{
			Polygon shapeOfLower;
			HiddenEntityItem hiddenLineEntityInfo;
			double depth;
			Math.Mesh? sideFaceMesh;
			Math.Mesh hideMesh;
			Math.Mesh gapHideMesh;
			sideFaceMesh = null;
			shapeOfLower = ShapeOfLower;
			depth = Depth;
			if (drawingSurface != null)
			{
				Matrix scaleMat;
				scaleMat = drawingSurface.TransformMatrix;
				shapeOfLower *= scaleMat;
				shapeOfLower *= drawingSurface.TransformScale;
				depth = drawingSurface.TransformScale * depth;
			}
			hiddenLineEntityInfo = new HiddenEntityItem();
			hiddenLineEntityInfo.HiddenLineInEntity = !HL_NotHiddenInEntity;
			hiddenLineEntityInfo.Insulation = InsulationMesh;
			hiddenLineEntityInfo.CrossLinePenColor = PenColor;
            hiddenLineEntityInfo.CrossLinePenWidth = PenWidth;
            hiddenLineEntityInfo.CrossLinePenPattern = PenPattern;
            // Visible lines and hatch enter hidden-line processing only for a shown, not-hidden
            // part, when this prism takes part and the entity has not finished already.
            if (!(NoneShowPart)
				&& !HideShowPart
				&& (!this.HL_NoneHiddenLine)
				&& (!hiddenEntity.FinishedHiddenLine))
			{
				HiddenLine hiddenLine;
				hiddenLine = new HiddenLine();
				hiddenLine.PenColor = PenColor;
				hiddenLine.PenWidth = PenWidth;
				hiddenLine.PenPattern = PenPattern;
				sideFaceMesh = null;
                // HiddenLine serves as the visible target with no hidden target. The side mesh
                // this may create is reused by the hatch block below.
                AddDrawItemTo(hiddenLine, null, shapeOfLower, depth, ref sideFaceMesh);
                hiddenLineEntityInfo.HiddenLines.Add(hiddenLine);
                if ((HatchStyle != 0))
				{
					float hatchPitch;
					HatchStyle? hatchStyle;
					hatchPitch = HatchPitch;
					hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, hatchPitch);
					if ((hatchStyle != null))
					{
						HiddenLine hiddenLine2;
						hiddenLine2 = new HiddenLine();
						hiddenLine2.PenColor = PenColor;
						hiddenLine2.PenWidth = ((short)(GetDrawingHatchPenWidth(hatchStyle, HatchWidth)));
						hiddenLine2.PenPattern = 1;
						if ((!this.HideShapeOfLower && (shapeOfLower.Normal.Z <= -0.001)))
						{
							hiddenLine2.AddHatch(shapeOfLower, hatchStyle);
						}
						if ((!this.HideShapeOfUpper && (shapeOfLower.Normal.Z >= 0.001)))
						{
							Polygon shapeOfUpper;
							Math.Point bt;
							shapeOfUpper = shapeOfLower;
							bt = (shapeOfLower.Normal * depth);
							shapeOfUpper.Center = (shapeOfUpper.Center + bt);
							hiddenLine2.AddHatch(shapeOfUpper, hatchStyle);
						}
						if ((!shapeOfLower.Normal.IsNearXY()))
						{
							if (sideFaceMesh == null)
							{
								sideFaceMesh = CreateMeshSideFace(shapeOfLower, depth, HideShapeOfLower, HideShapeOfUpper);
							}
							hiddenLine2.AddHatch(sideFaceMesh, hatchStyle);
						}
						hiddenLineEntityInfo.HiddenLines.Add(hiddenLine2);
					}
				}
			}
			// The hiding solid is the gap-free closed mesh with back faces deleted and unused
			// vertices purged; it is built even when no list below takes it.
			hideMesh = CreateMesh(shapeOfLower, depth, 0);
			hideMesh.DeleteBackFace();
            hideMesh.PurgeVertex();
			// The gap copy is only built when gap > 0; it is the same solid inflated by gap on
			// every face through CreateMesh.
			if (!HL_NoneHideMesh)
			{
				hiddenLineEntityInfo.HideMeshes.Add(hideMesh);
				if (!HL_NoneGapHideMesh)
				{
					float gap;
					gap = hiddenEntity.Gap;
					if (gap > 0)
					{
						gapHideMesh = CreateMesh(shapeOfLower, depth, gap);
						gapHideMesh.DeleteBackFace();
						gapHideMesh.PurgeVertex();
						hiddenLineEntityInfo.GapHideMeshes.Add(gapHideMesh);
					}
				}
			}
			// The same hideMesh is added to each further list whose HL_None flag is off.
			if ((!HL_NoneCrossLineMesh))
			{
				hiddenLineEntityInfo.CrossLineMeshes.Add(hideMesh);
			}
			if ((!HL_NoneHideMeshInEntity))
			{
				hiddenLineEntityInfo.HideMeshesInEntity.Add(hideMesh);
			}
			if ((!HL_NoneCrossLineMeshInEntity))
			{
				hiddenLineEntityInfo.CrossLineMeshesInEntity.Add(hideMesh);
			}
			hiddenEntity.Add(hiddenLineEntityInfo);
		}
		/// <summary>
		/// Emits the shading geometry: caps as polygons, and sides as flat-shaded quads with one
		/// outward normal per side. It uses the untransformed base and Depth.
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			if ((!NoneShowPart)
				&& (!HideShowPart))
			{
				ShadingItem shadingItem;
				shadingItem = new ShadingItem();
				shadingItem.Color = CGColor;
				shadingItem.AlphaType = ShadingAlphaType;
				Polygon shapeOfLower;
				shapeOfLower = ShapeOfLower;
				Math.Point pv;
				// From here on, shapeOfLower holds the upper cap: the base moved by Normal*Depth.
				pv = shapeOfLower.Normal * Depth;
				shapeOfLower.Center = shapeOfLower.Center + pv;
				if ((!HideShapeOfLower))
				{
					// The bottom cap is the base with its normal reversed, so it faces away from
					// the solid.
					Polygon shapeOfLower2;
					shapeOfLower2 = ShapeOfLower;
					shapeOfLower2.Normal.Reverse();
					shadingItem.AddPrimitive(shapeOfLower2, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
				}
				if ((!HideShapeOfUpper))
				{
					shadingItem.AddPrimitive(shapeOfLower, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
				}
				int numVertices;
				int loopIndex;
				numVertices = ShapeOfLower.Corners;
				PointArray points;
				points = new PointArray();
				// Four points per side i, going around: lower[i], lower[i+1], upper[i+1],
				// upper[i], with i+1 wrapping to 0 on the last side. For example, n=3 gives 12
				// points and the last quad uses corners 2 and 0.
				for (int loop = 0; loop < numVertices; loop++)
				{
					loopIndex = (loop + 1 != numVertices) ? (loop + 1) : 0;
					Math.Point p0 = ShapeOfLower.get_Edge(loop);
					points.Add(p0);
					Math.Point p1 = ShapeOfLower.get_Edge(loopIndex);
					points.Add(p1);
					Math.Point p2 = ShapeOfUpper.get_Edge(loopIndex);
					points.Add(p2);
					Math.Point p3 = ShapeOfUpper.get_Edge(loop);
					points.Add(p3);
				}
				PointArray normals;
				normals = new PointArray();
				Math.Point center = default;
				int loop3d;
				int preIndex;
				// A side's normal is its edge midpoint minus the base center, normalised, which
				// points outward across that edge. It is added four times so every vertex of the
				// quad shares it.
				for (loop3d = 0; loop3d < numVertices; loop3d++)
				{
					preIndex = (loop3d + 1 != numVertices) ? (loop3d + 1) : 0;
					Math.Point p0 = ShapeOfLower.get_Edge(preIndex);
					center = ShapeOfLower.get_Edge(loop3d) + p0;
					center *= 0.5;
					center -= ShapeOfLower.Center;
					center.Normalize();
					for (uint set = 4; set > 0; set--)
					{
						normals.Add(center);
					}
				}
				int startVertex;
				int loopSet;
				startVertex = shadingItem.VertexCount;
				shadingItem.AddVertex(points, normals);
				if (points.Count > 0)
				{
					// One call per quad, with four consecutive indices starting at startVertex+4k.
					// For example, with startVertex=10 and 12 points, loopSet takes 12, 16 and 20,
					// giving quads 10–13, 14–17 and 18–21; the loop stops when loopSet−12 reaches
					// 12.
					loopSet = startVertex + 2;
					for (; (loopSet - startVertex - 2) < points.Count; loopSet += 4)
					{
						shadingItem.AddTriangle((short)(loopSet - 2), (short)(loopSet - 1), (short)loopSet, (short)(loopSet + 1));
					}
				}
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) && (points.Count > 0))
				{
					int lineVertex;
					// Each line joins quad indices 1 and 2, that is lower[i+1] to upper[i+1], so
					// one vertical edge per side is drawn, covering all n vertical edges.
					lineVertex = startVertex + 1;
					for (; (lineVertex - startVertex - 1) < points.Count; lineVertex += 4)
					{
						shadingItem.AddLine((short)lineVertex, (short)(lineVertex + 1));
					}
				}
				shadingEntity.Add(shadingItem);
			}
		}
		/// <summary>
		/// Turns the prism into 2D primitives: outlines, hatch and fill built through
		/// PrimitiveCreator and then exploded themselves. It uses untransformed model geometry and
		/// shares one side mesh across all three.
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData? envelopeData)
		{
			PrimitiveList lst;
			lst = new PrimitiveList();
			Box bBox;
			bBox = GetBoundingBox();
			// Nothing is produced when Contains3D reports Include for the bounding box.
			if ((explode2DSettings.Range.Contains3D(bBox) != Math.Rectangle.ContainsRes.Include))
			{
                Math.Mesh? tempMesh;
                tempMesh = null;
				if ((!NoneShowPart)
					&& (!HideShowPart)
					&& (!explode2DSettings.PaintOnly))
				{
					// Outlines and hatch are emitted only if hidden-line removal has not finished
					// or this prism opts out. Each resulting primitive inherits HL_NoneHiddenLine
					// before it is exploded.
					if ((!explode2DSettings.FinishedHiddenLine)
						|| (this.HL_NoneHiddenLine))
					{
						PrimitiveCreator lineCreator;
						lineCreator = new PrimitiveCreator();
						lineCreator.PenColor = PenColor;
						lineCreator.PenWidth = PenWidth;
						lineCreator.PenPattern = PenPattern;
						AddDrawItemTo(lineCreator, null, ShapeOfLower, Depth, ref tempMesh);
						foreach (Primitive item in lineCreator.List)
						{
							item.HL_NoneHiddenLine = HL_NoneHiddenLine;
							lst.AddRange(item.Explode2D(explode2DSettings, null));
						}
						if ((this.HatchStyle != 0))
						{
							float hatchPitch;
							HatchStyle? hatchStyle;
							PrimitiveCreator hatchCreator;
							hatchPitch = HatchPitch;
							hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, hatchPitch);
							if ((hatchStyle != null))
							{
								hatchCreator = new PrimitiveCreator();
								hatchCreator.PenColor = PenColor;
								hatchCreator.PenWidth = ((short)(GetDrawingHatchPenWidth(hatchStyle, HatchWidth)));
								hatchCreator.PenPattern = 1;
								if ((!this.HideShapeOfLower && (ShapeOfLower.Normal.Z <= -0.001)))
								{
									hatchCreator.AddHatch(ShapeOfLower, hatchStyle);
								}
								if ((!this.HideShapeOfUpper && (ShapeOfLower.Normal.Z >= 0.001)))
								{
									Polygon upperPolygon;
									upperPolygon = (ShapeOfUpper);
									hatchCreator.AddHatch(upperPolygon, hatchStyle);
								}
								if ((!ShapeOfLower.Normal.IsNearXY()))
								{
									if (tempMesh == null)
									{
										tempMesh = CreateMeshSideFace(ShapeOfLower, Depth, HideShapeOfLower, HideShapeOfUpper);
									}
									hatchCreator.AddHatch(tempMesh, hatchStyle);
								}
								foreach (Primitive item in hatchCreator.List)
								{
									item.HL_NoneHiddenLine = HL_NoneHiddenLine;
									lst.AddRange(item.Explode2D(explode2DSettings, null));
								}
							}
						}
					}
				}
				// With AlwaysPaint set, fill is made whenever PaintOnly is off, whatever NonePaint
				// says. Without it, fill needs NonePaint to be off.
				if ((ShowPaint) && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint))
				{
					PrimitiveCreator paintCreator;
					paintCreator = new PrimitiveCreator();
					paintCreator.PenColor = PenColor;
					paintCreator.AlphaPaint = AlphaPaint;
					paintCreator.AlwaysPaint = AlwaysPaint;
					if ((!this.HideShapeOfLower && (ShapeOfLower.Normal.Z <= -0.001)))
					{
						paintCreator.AddPaint(ShapeOfLower);
					}
					if ((!this.HideShapeOfUpper && (ShapeOfLower.Normal.Z >= 0.001)))
					{
						Polygon shapeOfUpper;
						Math.Point bt;
						shapeOfUpper = ShapeOfLower;
						bt = (ShapeOfLower.Normal * Depth);
						shapeOfUpper.Center = (shapeOfUpper.Center + bt);
						paintCreator.AddPaint(shapeOfUpper);
					}
					if ((!ShapeOfLower.Normal.IsNearXY()))
					{
						if (tempMesh == null)
						{
							tempMesh = CreateMeshSideFace(ShapeOfLower, Depth, HideShapeOfLower, HideShapeOfUpper);
						}
						paintCreator.AddPaint(tempMesh);
					}
					foreach (Primitive item in paintCreator.List)
					{
						lst.AddRange(item.Explode2D(explode2DSettings, null));
					}
				}
			}
			return lst;
		}
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface? drawingSurface)
		{
			// Adds nothing for a polygon with no corners. Otherwise the points are the two cap
			// centers and their midpoint; per corner, both cap corners, both cap edge midpoints
			// and the vertical edge's midpoint; then both cap edges and the vertical edges as
			// lines.
			if (ShapeOfLower.Corners > 0)
			{
				int i;
				searchPoints.AddPrimitivePoint(ShapeOfLower.Center, drawingSurface);
				searchPoints.AddPrimitivePoint(ShapeOfUpper.Center, drawingSurface);
				Math.Point ct = ((ShapeOfLower.Center + ShapeOfUpper.Center) * 0.5);
				searchPoints.AddPrimitivePoint(ct, drawingSurface);
				for (i = 0; i < ShapeOfLower.Corners; i = i + 1)
				{
					Math.Point ptLower = ShapeOfLower.get_Edge(i);
					searchPoints.AddPrimitivePoint(ptLower, drawingSurface);
					Math.Point ptUpper = ShapeOfUpper.get_Edge(i);
					searchPoints.AddPrimitivePoint(ptUpper, drawingSurface);
					Math.Line ls1 = ShapeOfLower.get_EdgeLine(i);
					Math.Point ls1m = ls1.Middle;
					searchPoints.AddPrimitivePoint(ls1m, drawingSurface);
					Math.Line ls2 = ShapeOfUpper.get_EdgeLine(i);
					Math.Point ls2m = ls2.Middle;
					searchPoints.AddPrimitivePoint(ls2m, drawingSurface);
					Math.Point ptmUpper = ShapeOfUpper.get_Edge(i);
					Math.Point ptm = ((ShapeOfLower.get_Edge(i) + ptmUpper) * 0.5);
					searchPoints.AddPrimitivePoint(ptm, drawingSurface);
				}
				for (i = 0; i < ShapeOfLower.Corners; i = i + 1)
				{
					Math.Line lsLower = ShapeOfLower.get_EdgeLine(i);
					searchPoints.AddPrimitiveLine(lsLower, drawingSurface);
					Math.Line lsUpper = ShapeOfUpper.get_EdgeLine(i);
					searchPoints.AddPrimitiveLine(lsUpper, drawingSurface);
					Math.Point ptUpper = ShapeOfUpper.get_Edge(i);
					Math.Point ptLower = ShapeOfLower.get_Edge(i);
					searchPoints.AddPrimitiveLine(ptUpper, ptLower, drawingSurface);
				}
			}
		}
		/// <summary>
		/// Only the base moves; ShapeOfUpper follows because it is derived from the base.
		/// </summary>
		public override void Move(Math.Point vector)
		{
			ShapeOfLower.Move(vector);
		}
		public override void Rotate(Matrix mat)
		{
			// Rotating the base also turns its Normal, so the extrusion direction, and with it the
			// upper cap, rotates too.
			ShapeOfLower.Rotate(mat);
		}
		public override void Scale(double scale)
		{
			// Depth is scaled as well; otherwise the prism would grow in the base plane but keep
			// its height.
			ShapeOfLower.Scale(scale);
			Depth = (Depth * scale);
		}
		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			// Depth is untouched; the upper cap follows whatever the base's Normal becomes.
			ShapeOfLower.Reverse(x, y, z);
		}
		/// <summary>
		/// Returns a box aligned to the base plane: width and height span the corners projected by
		/// Matrix.ToPlane, depth is Depth, and the center lies in the lower plane.
		/// </summary>
		public override Box GetBoundingBox()
		{
			PointArray bufX, bufY;
			Matrix mat;
			Math.Point boxCenter;
			Box ret;
			Math.Point pf = default;
			mat = Matrix.ToPlane(ShapeOfLower.Normal, ShapeOfLower.Vector);
			bufX = new PointArray();
			bufY = new PointArray();
			// The code treats the first and last entries of bufX and bufY as the extreme X and Y
			// values, so it needs at least one corner.
			for (int loop = 0; loop < ShapeOfLower.Corners; ++loop)
			{
				pf = ShapeOfLower.get_Edge(loop) * mat;
				bufX.AddXSort(pf);
				bufY.AddYSort(pf);
			}
			ret = new Box();
			ret.Normal = ShapeOfLower.Normal;
			ret.Vector = ShapeOfLower.Vector;
			ret.Width = System.Math.Abs(bufX[0].X - bufX[bufX.Count - 1].X);
			ret.Height = System.Math.Abs(bufY[0].Y - bufY[bufY.Count - 1].Y);
			ret.Depth = Depth;
			// Starting at corner 0, the four steps add Vector*((minX+maxX)/2 − x0) and
			// YVector*((minY+maxY)/2 − y0), landing on the in-plane midpoint. For example, with
			// minX=−1, maxX=1 and x0=1, the shift along Vector is −1.
			ret.Center = ShapeOfLower.get_Edge(0);
			boxCenter = (ret.Center * mat);
			ret.Center += (ShapeOfLower.Vector * ((bufX[0].X - boxCenter.X) * 0.5));
			ret.Center += (ShapeOfLower.Vector * ((bufX[bufX.Count - 1].X - boxCenter.X) * 0.5));
			ret.Center += (ShapeOfLower.YVector * ((bufY[0].Y - boxCenter.Y) * 0.5));
			ret.Center += (ShapeOfLower.YVector * ((bufY[bufY.Count - 1].Y - boxCenter.Y) * 0.5));
			return ret;
		}
		/// <summary>
		/// Exposes the same values as Write, under the same key suffixes. The hide flags are kept
		/// as two separate booleans here instead of the packed HideShapeBits byte.
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			double depthFromItem;
			int cornersFromItem;
			double radiusFromItem;
			Boolean hideUpperFromItem, hideLowerFlgFromItem;
			UInt32 cgColorFromItem;
			short colorFromItem, widthFromItem, patternFromItem;
			short hatchStyleFromItem;
			float pitchFromItem;
			short hatchWidthPathitemwidth;
			colorFromItem = this.PenColor;
			parameter.SetValue(targetName + "PenColor", colorFromItem);
			widthFromItem = this.PenWidth;
			parameter.SetValue(targetName + "PenWidth", widthFromItem);
			patternFromItem = this.PenPattern;
			parameter.SetValue(targetName + "PenPattern", patternFromItem);
			hatchStyleFromItem = this.HatchStyle;
			parameter.SetValue(targetName + "HatchStyle", hatchStyleFromItem);
			pitchFromItem = this.HatchPitch;
			parameter.SetValue(targetName + "HatchPitch", pitchFromItem);
			hatchWidthPathitemwidth = this.HatchWidth;
			parameter.SetValue(targetName + "HatchWidth", hatchWidthPathitemwidth);
			cgColorFromItem = this.CGColor;
			parameter.SetValue(targetName + "CGColor", cgColorFromItem);
			hideLowerFlgFromItem = this.HideShapeOfLower;
			parameter.SetValue(targetName + "HideShapeOfLower", hideLowerFlgFromItem);
			hideUpperFromItem = this.HideShapeOfUpper;
			parameter.SetValue(targetName + "HideShapeOfUpper", hideUpperFromItem);
			parameter.SetValue(targetName + "Center", ShapeOfLower.Center);
			parameter.SetValue(targetName + "Normal", ShapeOfLower.Normal);
			parameter.SetValue(targetName + "Vector", ShapeOfLower.Vector);
			radiusFromItem = ShapeOfLower.Radius;
			parameter.SetValue(targetName + "Radius", radiusFromItem);
			cornersFromItem = ShapeOfLower.Corners;
			parameter.SetValue(targetName + "Corners", cornersFromItem);
			depthFromItem = this.Depth;
			parameter.SetValue(targetName + "Depth", depthFromItem);
		}
		/// <summary>
		/// Reads each value by ref into the fields and the base's members, with the same keys
		/// GetParameter writes.
		/// </summary>
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref PenPattern);
			parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
			parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
			parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
			parameter.GetValue(targetName + "CGColor", ref CGColor);
			parameter.GetValue(targetName + "HideShapeOfLower", ref HideShapeOfLower);
			parameter.GetValue(targetName + "HideShapeOfUpper", ref HideShapeOfUpper);
			parameter.GetValue(targetName + "Center", ref ShapeOfLower.Center);
			parameter.GetValue(targetName + "Normal", ref ShapeOfLower.Normal);
			parameter.GetValue(targetName + "Vector", ref ShapeOfLower.Vector);
			parameter.GetValue(targetName + "Radius", ref ShapeOfLower.Radius);
			parameter.GetValue(targetName + "Corners", ref ShapeOfLower.Corners);
			parameter.GetValue(targetName + "Depth", ref Depth);
		}
		public override void GetParametricPointParameter(String targetName, SettingsProvider parameter)
		{
			parameter.SetValue<Math.Point>(targetName + "Center", this.ShapeOfLower.Center);
		}
		/// <summary>
		/// The base's own axes (Vector, YVector, Normal) are matched to the requested axis.
		/// In-plane resizing maps to Radius, the normal axis maps to Depth, and any other result
		/// sets nothing.
		/// </summary>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, String targetName, SettingsProvider parameter)
		{
			Math.Point[] normalBaseVectors;
			normalBaseVectors = new Math.Point[]
			{
				ShapeOfLower.Vector, ShapeOfLower.YVector, ShapeOfLower.Normal
			};
			Primitive.ParameterAxis nearAxis;
			nearAxis = GetNearAxis(axis, vectorBaseAxis, normalBaseVectors);
			switch (nearAxis)
			{
				case Primitive.ParameterAxis.XY:
					{
						double r;
						r = ShapeOfLower.Radius;
						parameter.SetValue<double>(targetName + "Radius", r);
						break;
					}
				case Primitive.ParameterAxis.Z:
					{
						double d;
						d = Depth;
						parameter.SetValue<double>(targetName + "Depth", d);
						break;
					}
			}
		}

		public override Int16 GetPenColor() => this.PenColor;

		public override Int16 GetPenWidth() => this.PenWidth;

		public override Int16 GetPenPattern() => this.PenPattern;

		public override Int16 GetHatchStyle() => this.HatchStyle;


		public override float GetHatchPitch() => this.HatchPitch;

		public override Int16 GetHatchWidth() => this.HatchWidth;

		public override UInt32 GetCGColor() => this.CGColor;

		public override void SetPenColor(Int16 penColor) => this.PenColor = penColor;

		public override void SetPenWidth(Int16 penWidth) => this.PenWidth = penWidth;

		public override void SetPenPattern(Int16 penPattern) => this.PenPattern = penPattern;

		public override void SetHatchStyle(Int16 hatchStyle) => this.HatchStyle = hatchStyle;

		public override void SetHatchPitch(Single hatchPitch) => this.HatchPitch = hatchPitch;

		public override void SetHatchWidth(Int16 hatchWidth) => this.HatchWidth = hatchWidth;

		public override void SetCGColor(UInt32 cgColor) => this.CGColor = cgColor;

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsIfcSurfaceModelShape()
		{
			// For example, Radius 0.05 or Depth 0.08 returns true; both values must be at least
			// 0.1 to return false.
			if (ShapeOfLower.Radius < 0.1
				|| Depth < 0.1)
			{
				return true;
			}
			return false;
		}
		public override Math.Point GetBasePoint()
		{
			return ShapeOfLower.Center;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, Double epsilon)
		{
			// Only geometry is compared, the base polygon and depth within epsilon; pen, hatch,
			// colour and hide flags are ignored.
			RegularPrism? regularPrism = (primitive as RegularPrism);
			if (regularPrism == null) return false;
			if (!ShapeOfLower.IsNear(regularPrism.ShapeOfLower, epsilon)) return false;
			if (!Calc.IsNearValue(Depth, regularPrism.Depth, epsilon)) return false;
			return true;
		}

		public Polygon ShapeOfUpper
		{
			get
			{
				// The base with its center moved by Normal*Depth; corners, radius and orientation
				// are unchanged. A negative Depth puts the cap on the opposite side of the base.
				Polygon ret = ShapeOfLower;
				ret.Center += (Math.Point)(ShapeOfLower.Normal * Depth);
				return ret;
			}
		}
		
		/// <summary>
		/// 角柱の下面ポリゴン。
		/// </summary>
		public Polygon ShapeOfLower;

		/// <summary>
		/// 深さ。
		/// </summary>
		public double Depth;
	}
}
