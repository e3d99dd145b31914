/*
 * Models a three-dimensional duct T-piece as a lower rectangle plus a right and a left branch
 * opening, each branch with its own size, elbow type, radius and two cut lengths. Every mesh comes
 * from CreateMeshSideFace, which passes the fields to DuctPartsCreator.AddMeshTjoint. The drawing,
 * hidden-line, shading and 2D-explode paths turn that mesh into lines, hatches, fills or shading
 * items. The drawing and hidden-line paths first clone the primitive and rotate and scale the
 * clone into drawing-surface space, because Rotate and Scale change the fields in place. Read,
 * Write, GetParameter and SetParameter share one set of key suffixes appended to a caller-given
 * prefix.
 */
using System;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives;

/// <summary>
/// Geometry lives in public fields that callers and the transform methods change directly. A new
/// field has to be added to Copy, Read, Write, GetParameter, SetParameter and IsNear, and to Scale
/// if it is a length, or clones and stored data will not carry it.
/// </summary>
[Serializable]
public class DuctTseparater : Primitive
{
	/// <summary>
	/// Palette index used as the pen colour of every outline, hatch and fill item. Read also turns
	/// it into CGColor when that key is absent.
	/// </summary>
	public short PenColor;

	/// <summary>
	/// Pen width copied onto outline items; hatch items get their width from
	/// GetDrawingHatchPenWidth instead.
	/// </summary>
	public short PenWidth;

	/// <summary>
	/// Pen pattern for outlines; hatch lines are always given pattern 1, whatever this value is.
	/// </summary>
	public short PenPattern;

	/// <summary>
	/// Hatch style number, where zero means no hatch. Every rendering path skips hatching when it
	/// is zero or when Application.HatchStyles returns null for it.
	/// </summary>
	public short HatchStyle;

	/// <summary>
	/// Pitch passed with HatchStyle to GetHatchStyle when the hatch is looked up.
	/// </summary>
	public float HatchPitch;

	/// <summary>
	/// Passed to GetDrawingHatchPenWidth to get the pen width of hatch lines.
	/// </summary>
	public short HatchWidth;

	/// <summary>
	/// Packed colour given to the shading item. It is set independently of PenColor except in the
	/// Read fallback.
	/// </summary>
	public uint CGColor;

	/// <summary>
	/// Base rectangle of the trunk. Its Normal, Vector and YVector form the frame in which the
	/// branches, the upper face, the bounding box and the search points are placed, and Read and
	/// Write store its parts under separate keys.
	/// </summary>
	public ValleLia.Math.Rectangle ShapeOfLower;

	/// <summary>
	/// Centre of the right branch opening; it is moved, rotated, scaled and mirrored together with
	/// ShapeOfLower.
	/// </summary>
	public Math.Point CenterOfRight;

	/// <summary>
	/// Size of the right opening. ShapeOfRight uses these values as its Width and Height, and
	/// CreateHideMesh grows both by twice the gap.
	/// </summary>
	public double WidthOfRight;

	public double HeightOfRight;

	/// <summary>
	/// Elbow type of the right branch. Corner turns off the cut search points, WithoutElbow makes
	/// the cuts equal the radius there, and CreateHideMesh forces Corner when the gap uses up the
	/// radius.
	/// </summary>
	public DuctPartsCreator.ElbowTypeFlag TypeOfRight;

	/// <summary>
	/// Bend radius of the right branch; CreateHideMesh reduces it by the gap, and Scale scales it
	/// with the primitive.
	/// </summary>
	public double RadiusOfRight;

	/// <summary>
	/// Cut lengths of the right branch; AddSearchPoints offsets the corner by CutX along Vector and
	/// by CutZ along Normal.
	/// </summary>
	public double CutXOfRight;

	public double CutZOfRight;

	/// <summary>
	/// Centre of the left branch opening; it also sets the level of ShapeOfUpper.
	/// </summary>
	public Math.Point CenterOfLeft;

	/// <summary>
	/// Size of the left opening, used as the Width and Height of ShapeOfLeft.
	/// </summary>
	public double WidthOfLeft;

	public double HeightOfLeft;

	/// <summary>
	/// Elbow type of the left branch, handled like TypeOfRight.
	/// </summary>
	public DuctPartsCreator.ElbowTypeFlag TypeOfLeft;

	/// <summary>
	/// Bend radius of the left branch, handled like RadiusOfRight.
	/// </summary>
	public double RadiusOfLeft;

	/// <summary>
	/// Cut lengths of the left branch. In AddSearchPoints, CutX is applied along -Vector, mirroring
	/// the right side.
	/// </summary>
	public double CutXOfLeft;

	public double CutZOfLeft;

	/// <summary>
	/// Top face: the lower rectangle with the same size and axes, moved along its Normal to the
	/// level of the left opening's edge. That level is Valvavan of the offset and Normal. The
	/// offset runs from the lower centre to CenterOfLeft plus half WidthOfLeft along Normal, and
	/// the result times Normal is added to the centre.
	/// </summary>
	public ValleLia.Math.Rectangle ShapeOfUpper
	{
		get
		{
			ValleLia.Math.Rectangle shapeOfLower = this.ShapeOfLower;
			// Half the left opening's width along Normal reaches from its centre to its edge on
			// the Normal side.
			Math.Point value = shapeOfLower.Normal * this.WidthOfLeft * 0.5;
			Math.Point value2 = this.CenterOfLeft + value - this.ShapeOfLower.Center;
			Math.Point value3 = this.ShapeOfLower.Normal * Math.Point.Valvavan(value2, this.ShapeOfLower.Normal);
			shapeOfLower.Center += value3;
			return shapeOfLower;
		}
	}

	/// <summary>
	/// Right opening face: centred on CenterOfRight with the right branch's size. Its Vector is set
	/// to -Normal of the lower rectangle and its Normal to the lower Vector, so it faces along the
	/// trunk's Vector.
	/// </summary>
	public ValleLia.Math.Rectangle ShapeOfRight
	{
		get
		{
			ValleLia.Math.Rectangle shapeOfLower = this.ShapeOfLower;
			shapeOfLower.Center = this.CenterOfRight;
			shapeOfLower.Width = this.WidthOfRight;
			shapeOfLower.Height = this.HeightOfRight;
			Math.Point point = (shapeOfLower.Vector = -this.ShapeOfLower.Normal);
			// Normal is read from this.ShapeOfLower and not from the local copy, because the
			// copy's Vector was already overwritten on the line above.
			shapeOfLower.Normal = this.ShapeOfLower.Vector;
			return shapeOfLower;
		}
	}

	/// <summary>
	/// Left opening face: centred on CenterOfLeft with the left branch's size. Its Vector runs
	/// along the lower Normal and its Normal along -Vector of the lower rectangle, so it faces
	/// opposite to the right opening.
	/// </summary>
	public ValleLia.Math.Rectangle ShapeOfLeft
	{
		get
		{
			ValleLia.Math.Rectangle shapeOfLower = this.ShapeOfLower;
			shapeOfLower.Center = this.CenterOfLeft;
			shapeOfLower.Width = this.WidthOfLeft;
			shapeOfLower.Height = this.HeightOfLeft;
			shapeOfLower.Vector = this.ShapeOfLower.Normal;
			Math.Point point = (shapeOfLower.Normal = -this.ShapeOfLower.Vector);
			return shapeOfLower;
		}
	}

	/// <summary>
	/// Builds the occluding mesh for hidden-line removal from a clone moved into drawing-surface
	/// space and inflated by gap on every side. A gap of 0 gives the plain transformed solid, and
	/// the cut lengths are left unchanged.
	/// </summary>
	private ValleLia.Math.Mesh CreateHideMesh(IDrawingSurface drawingSurface, double gap)
	{
		// Working on a clone keeps Rotate, Scale and the inflation from touching this primitive.
		DuctTseparater ductTseparater = this.Clone() as DuctTseparater;
		if (drawingSurface != null)
		{
			ValleLia.Math.Matrix transformMatrix = drawingSurface.TransformMatrix;
			ductTseparater.Rotate(transformMatrix);
			ductTseparater.Scale(drawingSurface.TransformScale);
		}
		// The lower face drops by gap along Normal, so the body also grows downward. With gap 5, a
		// 300 by 200 lower rectangle becomes 310 by 210, and its centre moves 5 against Normal.
		Math.Point value = ductTseparater.ShapeOfLower.Normal * gap;
		ductTseparater.ShapeOfLower.Center -= value;
		double growth = gap * 2.0;
		ductTseparater.ShapeOfLower.Height += growth;
		ductTseparater.ShapeOfLower.Width += growth;
		// Each branch opening grows by gap on both sides; the compound assignments update the
		// clone and keep the new values for the mesh call.
		double heightOfRight = (ductTseparater.HeightOfRight += growth);
		double widthOfRight = (ductTseparater.WidthOfRight += growth);
		double heightOfLeft = (ductTseparater.HeightOfLeft += growth);
		double widthOfLeft = (ductTseparater.WidthOfLeft += growth);
		// Radii shrink by the gap: radius 50 with gap 5 gives 45, and radius 3 gives -2.
		double radiusOfRight = (ductTseparater.RadiusOfRight -= gap);
		double radiusOfLeft = (ductTseparater.RadiusOfLeft -= gap);
		// If this primitive's own radius was positive but the shrunk one is zero or less, the
		// branch is built as a Corner rather than a bend with a non-positive radius, as with
		// radius 3 and gap 5.
		if (RadiusOfRight > 0.0 && radiusOfRight <= 0.0)
		{
			ductTseparater.TypeOfRight = DuctPartsCreator.ElbowTypeFlag.Corner;
		}
		if (RadiusOfLeft > 0.0 && radiusOfLeft <= 0.0)
		{
			ductTseparater.TypeOfLeft = DuctPartsCreator.ElbowTypeFlag.Corner;
		}
		// The grown and shrunk locals hold the same values as the clone's fields and are passed
		// straight to the mesh builder.
		return DuctTseparater.CreateMeshSideFace(Calc.DefaultDivideSetting, ductTseparater.ShapeOfLower, ductTseparater.CenterOfRight, widthOfRight, heightOfRight, ductTseparater.TypeOfRight, radiusOfRight, ductTseparater.CutXOfRight, ductTseparater.CutZOfRight, ductTseparater.CenterOfLeft, widthOfLeft, heightOfLeft, ductTseparater.TypeOfLeft, radiusOfLeft, ductTseparater.CutXOfLeft, ductTseparater.CutZOfLeft);
	}

	/// <summary>
	/// Creates sideFaceMesh only when the caller passes null, so a mesh built here comes back
	/// through the ref parameter for reuse by hatches or fills.
	/// </summary>
	private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, ValleLia.Math.Rectangle shapeOfLower, Math.Point centerOfRight, double widthOfRight, double heightOfRight, DuctPartsCreator.ElbowTypeFlag typeOfRight, double radiusOfRight, double cutXOfRight, double cutZOfRight, Math.Point centerOfLeft, double widthOfLeft, double heightOfLeft, DuctPartsCreator.ElbowTypeFlag typeOfLeft, double radiusOfLeft, double cutXOfLeft, double cutZOfLeft, ref ValleLia.Math.Mesh sideFaceMesh)
	{
		if (sideFaceMesh == null)
		{
			sideFaceMesh = DuctTseparater.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, centerOfRight, widthOfRight, heightOfRight, typeOfRight, radiusOfRight, cutXOfRight, cutZOfRight, centerOfLeft, widthOfLeft, heightOfLeft, typeOfLeft, radiusOfLeft, cutXOfLeft, cutZOfLeft);
		}
		// A list is allocated only for a target that exists, and GetDrawLine receives null for the
		// other kind. The polylines collected in lines go to showItem.
		System.Collections.Generic.List<ValleLia.Math.PointFArray> lines = null;
		System.Collections.Generic.List<ValleLia.Math.PointFArray> hideLines = null;
		if (showItem != null)
		{
			lines = new System.Collections.Generic.List<ValleLia.Math.PointFArray>();
		}
		if (hideItem != null)
		{
			hideLines = new System.Collections.Generic.List<ValleLia.Math.PointFArray>();
		}
		sideFaceMesh.GetDrawLine(lines, hideLines);
		if (showItem != null)
		{
			showItem.AddPolyline(lines);
		}
	}

	/// <summary>
	/// Public mesh builder that uses the caller's divide setting and the untransformed model
	/// fields. The draw paths differ: they use Calc.DefaultDivideSetting on a transformed clone.
	/// </summary>
	public override ValleLia.Math.Mesh CreateMesh(ValleLia.Math.DivideSetting divideSetting)
	{
		double cutZOfLeft = this.CutZOfLeft;
		double cutXOfLeft = this.CutXOfLeft;
		double radiusOfLeft = this.RadiusOfLeft;
		DuctPartsCreator.ElbowTypeFlag typeOfLeft = this.TypeOfLeft;
		double heightOfLeft = this.HeightOfLeft;
		double widthOfLeft = this.WidthOfLeft;
		Math.Point centerOfLeft = this.CenterOfLeft;
		double cutZOfRight = this.CutZOfRight;
		double cutXOfRight = this.CutXOfRight;
		double radiusOfRight = this.RadiusOfRight;
		DuctPartsCreator.ElbowTypeFlag typeOfRight = this.TypeOfRight;
		double heightOfRight = this.HeightOfRight;
		double widthOfRight = this.WidthOfRight;
		Math.Point centerOfRight = this.CenterOfRight;
		ValleLia.Math.Rectangle shapeOfLower = this.ShapeOfLower;
		return DuctTseparater.CreateMeshSideFace(divideSetting, shapeOfLower, centerOfRight, widthOfRight, heightOfRight, typeOfRight, radiusOfRight, cutXOfRight, cutZOfRight, centerOfLeft, widthOfLeft, heightOfLeft, typeOfLeft, radiusOfLeft, cutXOfLeft, cutZOfLeft);
	}

	/// <summary>
	/// Static overload taking explicit values, which it forwards unchanged to CreateMeshSideFace.
	/// </summary>
	private static ValleLia.Math.Mesh CreateMesh(ValleLia.Math.DivideSetting divideSetting, ValleLia.Math.Rectangle shapeOfLower, Math.Point centerOfRight, double widthOfRight, double heightOfRight, DuctPartsCreator.ElbowTypeFlag typeOfRight, double radiusOfRight, double cutXOfRight, double cutZOfRight, Math.Point centerOfLeft, double widthOfLeft, double heightOfLeft, DuctPartsCreator.ElbowTypeFlag typeOfLeft, double radiusOfLeft, double cutXOfLeft, double cutZOfLeft)
	{
		return DuctTseparater.CreateMeshSideFace(divideSetting, shapeOfLower, centerOfRight, widthOfRight, heightOfRight, typeOfRight, radiusOfRight, cutXOfRight, cutZOfRight, centerOfLeft, widthOfLeft, heightOfLeft, typeOfLeft, radiusOfLeft, cutXOfLeft, cutZOfLeft);
	}

	/// <summary>
	/// Builds the whole T-joint body in one mesh. The top centre c is the lower centre moved along
	/// Normal by the larger of two Valvavan values, one per branch. Each value is taken from Normal
	/// and the offset of that branch's Normal-side edge from the lower centre, so the top reaches
	/// the higher of the two branches.
	/// </summary>
	private static ValleLia.Math.Mesh CreateMeshSideFace(ValleLia.Math.DivideSetting divideSetting, ValleLia.Math.Rectangle shapeOfLower, Math.Point centerOfRight, double widthOfRight, double heightOfRight, DuctPartsCreator.ElbowTypeFlag typeOfRight, double radiusOfRight, double cutXOfRight, double cutZOfRight, Math.Point centerOfLeft, double widthOfLeft, double heightOfLeft, DuctPartsCreator.ElbowTypeFlag typeOfLeft, double radiusOfLeft, double cutXOfLeft, double cutZOfLeft)
	{
		ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();
		double value = Math.Point.Valvavan(shapeOfLower.Normal * widthOfRight * 0.5 + centerOfRight - shapeOfLower.Center, shapeOfLower.Normal);
		double value2 = Math.Point.Valvavan(shapeOfLower.Normal * widthOfLeft * 0.5 + centerOfLeft - shapeOfLower.Center, shapeOfLower.Normal);
		Math.Point value3 = shapeOfLower.Normal * System.Math.Max(value, value2);
		Math.Point c = shapeOfLower.Center + value3;
		// The segment counters and zero-length flags are outputs of AddMeshTjoint that only the
		// shading path reads; here they are discarded.
		int item1 = 0, item2 = 0, item3 = 0, item4 = 0, item5 = 0, item6 = 0, item7 = 0, item8 = 0, item9 = 0;
		bool zeroLengthOfLowerRight = false, zeroLengthOfUpperRight = false, zeroLengthOfLowerLeft = false, zeroLengthOfUpperLeft = false;
		// The flags false, true, true are the same ones the shading path passes, so lines, fills
		// and shading are built from the same joint options.
		DuctPartsCreator.AddMeshTjoint(mesh, divideSetting, shapeOfLower, false, true, true, c, shapeOfLower.Width, shapeOfLower.Height, centerOfRight, widthOfRight, heightOfRight, typeOfRight, radiusOfRight, cutXOfRight, cutZOfRight, centerOfLeft, widthOfLeft, heightOfLeft, typeOfLeft, radiusOfLeft, cutXOfLeft, cutZOfLeft, ref item1, ref item2, ref item3, ref item4, ref item5, ref item6, ref item7, ref item8, ref item9, ref zeroLengthOfLowerRight, ref zeroLengthOfUpperRight, ref zeroLengthOfLowerLeft, ref zeroLengthOfUpperLeft);
		return mesh;
	}

	/// <summary>
	/// The primitive is three-dimensional; 2D output goes through Explode2D.
	/// </summary>
	public override bool Is2D => false;

	/// <summary>
	/// Creates an empty instance and lets Copy fill it, so Copy is the one place that lists the
	/// cloned state.
	/// </summary>
	public override Primitive Clone()
	{
		DuctTseparater ductTseparater = new DuctTseparater();
		ductTseparater.Copy(this);
		return ductTseparater;
	}

	/// <summary>
	/// Copies the base state first. When the source is not a DuctTseparater, the as-cast yields
	/// null and only the base part is copied.
	/// </summary>
	public override void Copy(Primitive sourcePrimitive)
	{
		base.Copy(sourcePrimitive);
		DuctTseparater ductTseparater = sourcePrimitive as DuctTseparater;
		if (ductTseparater != null)
		{
			this.PenColor = ductTseparater.PenColor;
			this.PenWidth = ductTseparater.PenWidth;
			this.PenPattern = ductTseparater.PenPattern;
			this.HatchStyle = ductTseparater.HatchStyle;
			this.HatchPitch = ductTseparater.HatchPitch;
			this.HatchWidth = ductTseparater.HatchWidth;
			this.CGColor = ductTseparater.CGColor;
			// ShapeOfLower is assigned as a whole, including its Vector and Normal.
			this.ShapeOfLower = ductTseparater.ShapeOfLower;
			this.CenterOfRight = ductTseparater.CenterOfRight;
			this.WidthOfRight = ductTseparater.WidthOfRight;
			this.HeightOfRight = ductTseparater.HeightOfRight;
			this.TypeOfRight = ductTseparater.TypeOfRight;
			this.RadiusOfRight = ductTseparater.RadiusOfRight;
			this.CutXOfRight = ductTseparater.CutXOfRight;
			this.CutZOfRight = ductTseparater.CutZOfRight;
			this.CenterOfLeft = ductTseparater.CenterOfLeft;
			this.WidthOfLeft = ductTseparater.WidthOfLeft;
			this.HeightOfLeft = ductTseparater.HeightOfLeft;
			this.TypeOfLeft = ductTseparater.TypeOfLeft;
			this.RadiusOfLeft = ductTseparater.RadiusOfLeft;
			this.CutXOfLeft = ductTseparater.CutXOfLeft;
			this.CutZOfLeft = ductTseparater.CutZOfLeft;
		}
	}

	/// <summary>
	/// Reads each field by ref under key plus a fixed suffix, after the base class reads its own
	/// part. The suffixes are the ones Write uses.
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
		// A false return from ReadUInt32 for CGColor derives the colour from PenColor instead. It
		// takes the ARGB of that palette entry when Application.Colors accepts the index, and 0
		// otherwise.
		if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
		{
			int penColor = (int)this.PenColor;
			if (Application.Colors.IsEnableIndex(penColor))
			{
				int index = (int)this.PenColor;
				this.CGColor = (uint)Application.Colors[index].Color.ToArgb();
			}
			else
			{
				this.CGColor = 0u;
			}
		}
		// The lower rectangle is read part by part under the keys Normal, Vector, CenterOfLower,
		// WidthOfLower and HeightOfLower, the same keys that Write and GetParameter use.
		reader.ReadVector(key + "Normal", ref this.ShapeOfLower.Normal);
		reader.ReadVector(key + "Vector", ref this.ShapeOfLower.Vector);
		reader.ReadPoint(key + "CenterOfLower", ref this.ShapeOfLower.Center);
		reader.ReadDouble(key + "WidthOfLower", ref this.ShapeOfLower.Width);
		reader.ReadDouble(key + "HeightOfLower", ref this.ShapeOfLower.Height);
		reader.ReadPoint(key + "CenterOfRight", ref this.CenterOfRight);
		reader.ReadDouble(key + "WidthOfRight", ref this.WidthOfRight);
		reader.ReadDouble(key + "HeightOfRight", ref this.HeightOfRight);
		reader.ReadEnum<DuctPartsCreator.ElbowTypeFlag>(key + "TypeOfRight", ref this.TypeOfRight);
		reader.ReadDouble(key + "RadiusOfRight", ref this.RadiusOfRight);
		reader.ReadDouble(key + "CutXOfRight", ref this.CutXOfRight);
		reader.ReadDouble(key + "CutZOfRight", ref this.CutZOfRight);
		reader.ReadPoint(key + "CenterOfLeft", ref this.CenterOfLeft);
		reader.ReadDouble(key + "WidthOfLeft", ref this.WidthOfLeft);
		reader.ReadDouble(key + "HeightOfLeft", ref this.HeightOfLeft);
		reader.ReadEnum<DuctPartsCreator.ElbowTypeFlag>(key + "TypeOfLeft", ref this.TypeOfLeft);
		reader.ReadDouble(key + "RadiusOfLeft", ref this.RadiusOfLeft);
		reader.ReadDouble(key + "CutXOfLeft", ref this.CutXOfLeft);
		reader.ReadDouble(key + "CutZOfLeft", ref this.CutZOfLeft);
	}

	/// <summary>
	/// Mirror of Read: the base class writes first, then the same keys follow in the same order.
	/// The int round trips on the short fields leave the values unchanged.
	/// </summary>
	public override void Write(DictionaryWriter writer, string key)
	{
		base.Write(writer, key);
		int penColor = (int)this.PenColor;
		writer.WriteInt16(key + "PenColor", (short)penColor);
		int penWidth = (int)this.PenWidth;
		writer.WriteInt16(key + "PenWidth", (short)penWidth);
		int penPattern = (int)this.PenPattern;
		writer.WriteInt16(key + "PenPattern", (short)penPattern);
		int hatchStyle = (int)this.HatchStyle;
		writer.WriteInt16(key + "HatchStyle", (short)hatchStyle);
		float hatchPitch = this.HatchPitch;
		writer.WriteSingle(key + "HatchPitch", hatchPitch);
		int hatchWidth = (int)this.HatchWidth;
		writer.WriteInt16(key + "HatchWidth", (short)hatchWidth);
		// CGColor is written unconditionally, so data saved here does not go through the PenColor
		// fallback when it is read back.
		uint cGColor = this.CGColor;
		writer.WriteUInt32(key + "CGColor", cGColor);
		writer.WriteVector(key + "Normal", this.ShapeOfLower.Normal);
		writer.WriteVector(key + "Vector", this.ShapeOfLower.Vector);
		writer.WritePoint(key + "CenterOfLower", this.ShapeOfLower.Center);
		double width = this.ShapeOfLower.Width;
		writer.WriteDouble(key + "WidthOfLower", width);
		double height = this.ShapeOfLower.Height;
		writer.WriteDouble(key + "HeightOfLower", height);
		writer.WritePoint(key + "CenterOfRight", this.CenterOfRight);
		double widthOfRight = this.WidthOfRight;
		writer.WriteDouble(key + "WidthOfRight", widthOfRight);
		double heightOfRight = this.HeightOfRight;
		writer.WriteDouble(key + "HeightOfRight", heightOfRight);
		DuctPartsCreator.ElbowTypeFlag typeOfRight = this.TypeOfRight;
		writer.WriteEnum<DuctPartsCreator.ElbowTypeFlag>(key + "TypeOfRight", typeOfRight);
		double radiusOfRight = this.RadiusOfRight;
		writer.WriteDouble(key + "RadiusOfRight", radiusOfRight);
		double cutXOfRight = this.CutXOfRight;
		writer.WriteDouble(key + "CutXOfRight", cutXOfRight);
		double cutZOfRight = this.CutZOfRight;
		writer.WriteDouble(key + "CutZOfRight", cutZOfRight);
		writer.WritePoint(key + "CenterOfLeft", this.CenterOfLeft);
		double widthOfLeft = this.WidthOfLeft;
		writer.WriteDouble(key + "WidthOfLeft", widthOfLeft);
		double heightOfLeft = this.HeightOfLeft;
		writer.WriteDouble(key + "HeightOfLeft", heightOfLeft);
		DuctPartsCreator.ElbowTypeFlag typeOfLeft = this.TypeOfLeft;
		writer.WriteEnum<DuctPartsCreator.ElbowTypeFlag>(key + "TypeOfLeft", typeOfLeft);
		double radiusOfLeft = this.RadiusOfLeft;
		writer.WriteDouble(key + "RadiusOfLeft", radiusOfLeft);
		double cutXOfLeft = this.CutXOfLeft;
		writer.WriteDouble(key + "CutXOfLeft", cutXOfLeft);
		double cutZOfLeft = this.CutZOfLeft;
		writer.WriteDouble(key + "CutZOfLeft", cutZOfLeft);
	}

	/// <summary>
	/// Publishes every field to a SettingsProvider under targetName plus the same suffixes as
	/// Write, so SetParameter can read them back by the same names.
	/// </summary>
	public override void GetParameter(string targetName, SettingsProvider parameter)
	{
		int penColor = (int)this.PenColor;
		parameter.SetValue<short>(targetName + "PenColor", (short)penColor);
		int penWidth = (int)this.PenWidth;
		parameter.SetValue<short>(targetName + "PenWidth", (short)penWidth);
		int penPattern = (int)this.PenPattern;
		parameter.SetValue<short>(targetName + "PenPattern", (short)penPattern);
		int hatchStyle = (int)this.HatchStyle;
		parameter.SetValue<short>(targetName + "HatchStyle", (short)hatchStyle);
		float hatchPitch = this.HatchPitch;
		parameter.SetValue<float>(targetName + "HatchPitch", hatchPitch);
		int hatchWidth = (int)this.HatchWidth;
		parameter.SetValue<short>(targetName + "HatchWidth", (short)hatchWidth);
		uint cGColor = this.CGColor;
		parameter.SetValue<uint>(targetName + "CGColor", cGColor);
		parameter.SetValue<Math.Point>(targetName + "Normal", this.ShapeOfLower.Normal);
		parameter.SetValue<Math.Point>(targetName + "Vector", this.ShapeOfLower.Vector);
		parameter.SetValue<Math.Point>(targetName + "CenterOfLower", this.ShapeOfLower.Center);
		double width = this.ShapeOfLower.Width;
		parameter.SetValue<double>(targetName + "WidthOfLower", width);
		double height = this.ShapeOfLower.Height;
		parameter.SetValue<double>(targetName + "HeightOfLower", height);
		parameter.SetValue<Math.Point>(targetName + "CenterOfRight", this.CenterOfRight);
		double widthOfRight = this.WidthOfRight;
		parameter.SetValue<double>(targetName + "WidthOfRight", widthOfRight);
		double heightOfRight = this.HeightOfRight;
		parameter.SetValue<double>(targetName + "HeightOfRight", heightOfRight);
		DuctPartsCreator.ElbowTypeFlag typeOfRight = this.TypeOfRight;
		parameter.SetValue<DuctPartsCreator.ElbowTypeFlag>(targetName + "TypeOfRight", typeOfRight);
		double radiusOfRight = this.RadiusOfRight;
		parameter.SetValue<double>(targetName + "RadiusOfRight", radiusOfRight);
		double cutXOfRight = this.CutXOfRight;
		parameter.SetValue<double>(targetName + "CutXOfRight", cutXOfRight);
		double cutZOfRight = this.CutZOfRight;
		parameter.SetValue<double>(targetName + "CutZOfRight", cutZOfRight);
		parameter.SetValue<Math.Point>(targetName + "CenterOfLeft", this.CenterOfLeft);
		double widthOfLeft = this.WidthOfLeft;
		parameter.SetValue<double>(targetName + "WidthOfLeft", widthOfLeft);
		double heightOfLeft = this.HeightOfLeft;
		parameter.SetValue<double>(targetName + "HeightOfLeft", heightOfLeft);
		DuctPartsCreator.ElbowTypeFlag typeOfLeft = this.TypeOfLeft;
		parameter.SetValue<DuctPartsCreator.ElbowTypeFlag>(targetName + "TypeOfLeft", typeOfLeft);
		double radiusOfLeft = this.RadiusOfLeft;
		parameter.SetValue<double>(targetName + "RadiusOfLeft", radiusOfLeft);
		double cutXOfLeft = this.CutXOfLeft;
		parameter.SetValue<double>(targetName + "CutXOfLeft", cutXOfLeft);
		double cutZOfLeft = this.CutZOfLeft;
		parameter.SetValue<double>(targetName + "CutZOfLeft", cutZOfLeft);
	}

	/// <summary>
	/// Reverse of GetParameter, filling each field by ref. Unlike Read, it has no CGColor fallback,
	/// and the values are taken as given.
	/// </summary>
	public override void SetParameter(string targetName, SettingsProvider parameter)
	{
		parameter.GetValue(targetName + "PenColor", ref this.PenColor);
		parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
		parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
		parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
		parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
		parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
		parameter.GetValue(targetName + "CGColor", ref this.CGColor);
		parameter.GetValue(targetName + "Normal", ref this.ShapeOfLower.Normal);
		parameter.GetValue(targetName + "Vector", ref this.ShapeOfLower.Vector);
		parameter.GetValue(targetName + "CenterOfLower", ref this.ShapeOfLower.Center);
		parameter.GetValue(targetName + "WidthOfLower", ref this.ShapeOfLower.Width);
		parameter.GetValue(targetName + "HeightOfLower", ref this.ShapeOfLower.Height);
		parameter.GetValue(targetName + "CenterOfRight", ref this.CenterOfRight);
		parameter.GetValue(targetName + "WidthOfRight", ref this.WidthOfRight);
		parameter.GetValue(targetName + "HeightOfRight", ref this.HeightOfRight);
		parameter.GetValue<DuctPartsCreator.ElbowTypeFlag>(targetName + "TypeOfRight", ref this.TypeOfRight);
		parameter.GetValue(targetName + "RadiusOfRight", ref this.RadiusOfRight);
		parameter.GetValue(targetName + "CutXOfRight", ref this.CutXOfRight);
		parameter.GetValue(targetName + "CutZOfRight", ref this.CutZOfRight);
		parameter.GetValue(targetName + "CenterOfLeft", ref this.CenterOfLeft);
		parameter.GetValue(targetName + "WidthOfLeft", ref this.WidthOfLeft);
		parameter.GetValue(targetName + "HeightOfLeft", ref this.HeightOfLeft);
		parameter.GetValue<DuctPartsCreator.ElbowTypeFlag>(targetName + "TypeOfLeft", ref this.TypeOfLeft);
		parameter.GetValue(targetName + "RadiusOfLeft", ref this.RadiusOfLeft);
		parameter.GetValue(targetName + "CutXOfLeft", ref this.CutXOfLeft);
		parameter.GetValue(targetName + "CutZOfLeft", ref this.CutZOfLeft);
	}

	/// <summary>
	/// Builds screen draw items from a clone moved into drawing-surface space. The side-face mesh
	/// is created at most once and shared by the line items, the hatch and the fill.
	/// </summary>
	public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
	{
		// A zero TransformScale returns before any cloning, so nothing is drawn. A null surface
		// skips the transform and draws in model coordinates.
		if (drawingSurface != null && drawingSurface.TransformScale == 0.0)
		{
			return;
		}
		DuctTseparater ductTseparater = this.Clone() as DuctTseparater;
		if (drawingSurface != null)
		{
			ValleLia.Math.Matrix transformMatrix = drawingSurface.TransformMatrix;
			ductTseparater.Rotate(transformMatrix);
			ductTseparater.Scale(drawingSurface.TransformScale);
		}
		ValleLia.Math.Rectangle shapeOfLower = ductTseparater.ShapeOfLower;
		Math.Point centerOfRight = ductTseparater.CenterOfRight;
		double widthOfRight = ductTseparater.WidthOfRight;
		double heightOfRight = ductTseparater.HeightOfRight;
		DuctPartsCreator.ElbowTypeFlag typeOfRight = ductTseparater.TypeOfRight;
		double radiusOfRight = ductTseparater.RadiusOfRight;
		double cutXOfRight = ductTseparater.CutXOfRight;
		double cutZOfRight = ductTseparater.CutZOfRight;
		Math.Point centerOfLeft = ductTseparater.CenterOfLeft;
		double widthOfLeft = ductTseparater.WidthOfLeft;
		double heightOfLeft = ductTseparater.HeightOfLeft;
		DuctPartsCreator.ElbowTypeFlag typeOfLeft = ductTseparater.TypeOfLeft;
		double radiusOfLeft = ductTseparater.RadiusOfLeft;
		double cutXOfLeft = ductTseparater.CutXOfLeft;
		double cutZOfLeft = ductTseparater.CutZOfLeft;
		ValleLia.Math.Mesh sideFaceMesh = null;
		GdiItem gdiItem = null;
		GdiItem gdiItem2 = null;
		// Visible lines are added when the show part is enabled and one of three things holds: the
		// hidden-line pass has not finished, hidden-line removal is off for this primitive, or the
		// show part itself is drawn as hidden.
		if (!NoneShowPart && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
		{
			gdiItem = new GdiItem();
			gdiItem.Hide = HideShowPart;
			gdiItem.PenColor = PenColor;
			gdiItem.PenWidth = PenWidth;
			gdiItem.PenPattern = PenPattern;
		}
		// A second item with Hide set takes the lines that GetDrawLine returns as hidden, unless
		// NoneHidePart turns them off.
		if (!NoneHidePart)
		{
			gdiItem2 = new GdiItem();
			gdiItem2.Hide = true;
			gdiItem2.PenColor = PenColor;
			gdiItem2.PenWidth = PenWidth;
			gdiItem2.PenPattern = PenPattern;
		}
		if (gdiItem != null || gdiItem2 != null)
		{
			if (sideFaceMesh == null)
			{
				sideFaceMesh = DuctTseparater.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, centerOfRight, widthOfRight, heightOfRight, typeOfRight, radiusOfRight, cutXOfRight, cutZOfRight, centerOfLeft, widthOfLeft, heightOfLeft, typeOfLeft, radiusOfLeft, cutXOfLeft, cutZOfLeft);
			}
			System.Collections.Generic.List<ValleLia.Math.PointFArray> lines = null;
			System.Collections.Generic.List<ValleLia.Math.PointFArray> hideLines = null;
			if (gdiItem != null)
			{
				lines = new System.Collections.Generic.List<ValleLia.Math.PointFArray>();
			}
			if (gdiItem2 != null)
			{
				hideLines = new System.Collections.Generic.List<ValleLia.Math.PointFArray>();
			}
			// GetDrawLine fills only the lists that were allocated, so a null list marks a kind of
			// line that is not wanted.
			sideFaceMesh.GetDrawLine(lines, hideLines);
			if (gdiItem != null)
			{
				((IAddDrawItem)gdiItem).AddPolyline(lines);
				drawEntity.AddGdiItem(gdiItem);
			}
			if (gdiItem2 != null)
			{
				((IAddDrawItem)gdiItem2).AddPolyline(hideLines);
				drawEntity.AddGdiItem(gdiItem2);
			}
		}
		// Hatching uses the same visibility test as the visible lines, plus a non-zero HatchStyle.
		// A style that Application.HatchStyles cannot resolve yields null, and no hatch item is
		// made.
		if (!NoneShowPart && HatchStyle != 0 && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
		{
			float hatchPitch = HatchPitch;
			short hatchStyle = HatchStyle;
			ValleLia.Tools.HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
			if (hatchStyle2 != null)
			{
				GdiItem gdiItem3 = new GdiItem();
				gdiItem3.Hide = HideShowPart;
				gdiItem3.PenColor = PenColor;
				// The hatch pen width comes from the resolved style and HatchWidth, and its
				// pattern is fixed at 1.
				gdiItem3.PenWidth = (short)ValleLia.Primitives.Primitive.GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
				gdiItem3.PenPattern = 1;
				if (sideFaceMesh == null)
				{
					sideFaceMesh = DuctTseparater.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, centerOfRight, widthOfRight, heightOfRight, typeOfRight, radiusOfRight, cutXOfRight, cutZOfRight, centerOfLeft, widthOfLeft, heightOfLeft, typeOfLeft, radiusOfLeft, cutXOfLeft, cutZOfLeft);
				}
				gdiItem3.AddHatch(sideFaceMesh, hatchStyle2);
				drawEntity.AddGdiItem(gdiItem3);
			}
		}
		// The fill uses PenColor with AlphaPaint and AlwaysPaint, and it is skipped when the draw
		// entity turns painting off.
		if (ShowPaint && !drawEntity.NonePaint)
		{
			FillItem fillItem = new FillItem();
			fillItem.PenColor = PenColor;
			fillItem.Alpha = AlphaPaint;
			fillItem.Always = AlwaysPaint;
			if (sideFaceMesh == null)
			{
				sideFaceMesh = DuctTseparater.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, centerOfRight, widthOfRight, heightOfRight, typeOfRight, radiusOfRight, cutXOfRight, cutZOfRight, centerOfLeft, widthOfLeft, heightOfLeft, typeOfLeft, radiusOfLeft, cutXOfLeft, cutZOfLeft);
			}
			fillItem.AddMesh(sideFaceMesh);
			drawEntity.AddFillItem(fillItem);
		}
	}

	/// <summary>
	/// Feeds hidden-line removal with optional visible and hatch lines from the transformed clone,
	/// plus one occluding mesh and, for a positive gap, an inflated one. Unlike
	/// AddDrawItemsToDrawEntity, it has no early return for a zero TransformScale.
	/// </summary>
	public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
	{
		DuctTseparater ductTseparater = this.Clone() as DuctTseparater;
		if (drawingSurface != null)
		{
			ValleLia.Math.Matrix transformMatrix = drawingSurface.TransformMatrix;
			ductTseparater.Rotate(transformMatrix);
			ductTseparater.Scale(drawingSurface.TransformScale);
		}
		ValleLia.Math.Rectangle shapeOfLower = ductTseparater.ShapeOfLower;
		Math.Point centerOfRight = ductTseparater.CenterOfRight;
		double widthOfRight = ductTseparater.WidthOfRight;
		double heightOfRight = ductTseparater.HeightOfRight;
		DuctPartsCreator.ElbowTypeFlag typeOfRight = ductTseparater.TypeOfRight;
		double radiusOfRight = ductTseparater.RadiusOfRight;
		double cutXOfRight = ductTseparater.CutXOfRight;
		double cutZOfRight = ductTseparater.CutZOfRight;
		Math.Point centerOfLeft = ductTseparater.CenterOfLeft;
		double widthOfLeft = ductTseparater.WidthOfLeft;
		double heightOfLeft = ductTseparater.HeightOfLeft;
		DuctPartsCreator.ElbowTypeFlag typeOfLeft = ductTseparater.TypeOfLeft;
		double radiusOfLeft = ductTseparater.RadiusOfLeft;
		double cutXOfLeft = ductTseparater.CutXOfLeft;
		double cutZOfLeft = ductTseparater.CutZOfLeft;
		HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
		// HL_NotHiddenInEntity turns off hiding by other parts of the same entity, while hiding
		// within this item stays on.
		hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
		hiddenEntityItem.HiddenLineInItem = true;
		hiddenEntityItem.Insulation = InsulationMesh;
		hiddenEntityItem.CrossLinePenColor = PenColor;
		hiddenEntityItem.CrossLinePenWidth = PenWidth;
		hiddenEntityItem.CrossLinePenPattern = PenPattern;
		// Lines and hatches are handed over only when four things hold: the show part is visible,
		// it is not drawn hidden, hidden-line removal applies, and the entity has not finished its
		// pass.
		if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
		{
			HiddenLine hiddenLine = new HiddenLine();
			hiddenLine.PenColor = PenColor;
			hiddenLine.PenWidth = PenWidth;
			hiddenLine.PenPattern = PenPattern;
			ValleLia.Math.Mesh mesh = null;
			if (mesh == null)
			{
				mesh = DuctTseparater.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, centerOfRight, widthOfRight, heightOfRight, typeOfRight, radiusOfRight, cutXOfRight, cutZOfRight, centerOfLeft, widthOfLeft, heightOfLeft, typeOfLeft, radiusOfLeft, cutXOfLeft, cutZOfLeft);
			}
			System.Collections.Generic.List<ValleLia.Math.PointFArray> lines = null;
			System.Collections.Generic.List<ValleLia.Math.PointFArray> hideLines = null;
			if (hiddenLine != null)
			{
				lines = new System.Collections.Generic.List<ValleLia.Math.PointFArray>();
			}
			// Only visible lines are requested; hideLines stays null, so no hidden set is
			// produced.
			mesh.GetDrawLine(lines, hideLines);
			if (hiddenLine != null)
			{
				((IAddDrawItem)hiddenLine).AddPolyline(lines);
			}
			// The HiddenLine is added even when the mesh produced no polylines.
			hiddenEntityItem.HiddenLines.Add(hiddenLine);
			short hatchStyle = HatchStyle;
			if (hatchStyle != 0)
			{
				float hatchPitch = HatchPitch;
				ValleLia.Tools.HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
				if (hatchStyle2 != null)
				{
					HiddenLine hiddenLine2 = new HiddenLine();
					hiddenLine2.PenColor = PenColor;
					hiddenLine2.PenWidth = (short)ValleLia.Primitives.Primitive.GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
					hiddenLine2.PenPattern = 1;
					if (mesh == null)
					{
						mesh = DuctTseparater.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, centerOfRight, widthOfRight, heightOfRight, typeOfRight, radiusOfRight, cutXOfRight, cutZOfRight, centerOfLeft, widthOfLeft, heightOfLeft, typeOfLeft, radiusOfLeft, cutXOfLeft, cutZOfLeft);
					}
					hiddenLine2.AddHatch(mesh, hatchStyle2);
					hiddenEntityItem.HiddenLines.Add(hiddenLine2);
				}
			}
		}
		// CreateHideMesh is called on this and not on the transformed clone, because it clones and
		// transforms by itself; calling it on the clone would apply the surface transform twice.
		ValleLia.Math.Mesh mesh2 = this.CreateHideMesh(drawingSurface, 0.0);
		// Back faces are deleted and unused vertices purged before the mesh is shared.
		mesh2.DeleteBackFace();
		mesh2.PurgeVertex();
		// The single mesh2 instance goes into up to four lists, so a later change to it through
		// one list shows in all of them.
		if (!HL_NoneHideMesh)
		{
			hiddenEntityItem.HideMeshes.Add(mesh2);
			// The gap mesh is built only when hide meshes are on, gap meshes are not turned off
			// and the entity's Gap is above zero. A gap of 0 would give the same mesh as mesh2.
			if (!HL_NoneGapHideMesh)
			{
				float gap = hiddenEntity.Gap;
				if (gap > 0f)
				{
					ValleLia.Math.Mesh mesh3 = this.CreateHideMesh(drawingSurface, gap);
					mesh3.DeleteBackFace();
					mesh3.PurgeVertex();
					hiddenEntityItem.GapHideMeshes.Add(mesh3);
				}
			}
		}
		if (!HL_NoneCrossLineMesh)
		{
			hiddenEntityItem.CrossLineMeshes.Add(mesh2);
		}
		if (!HL_NoneHideMeshInEntity)
		{
			hiddenEntityItem.HideMeshesInEntity.Add(mesh2);
		}
		if (!HL_NoneCrossLineMeshInEntity)
		{
			hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh2);
		}
		hiddenEntity.Add(hiddenEntityItem);
	}

	/// <summary>
	/// Builds a shading item straight from the model fields, using
	/// Application.ShadingSettings.DivideSetting; no drawing-surface transform is applied.
	/// </summary>
	public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
	{
		// AddMeshTjoint fills these counters and flags, and AddShadingItemsTjoint reads them back,
		// so both calls have to see the same mesh and the same flag arguments.
		int item1 = 0, item2 = 0, item3 = 0, item4 = 0, item5 = 0, item6 = 0, item7 = 0, item8 = 0, item9 = 0;
		bool zeroLengthOfLowerRight = false, zeroLengthOfUpperRight = false, zeroLengthOfLowerLeft = false, zeroLengthOfUpperLeft = false;
		if (!NoneShowPart && !HideShowPart)
		{
			ValleLia.Math.DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;
			ShadingItem shadingItem = new ShadingItem();
			shadingItem.Color = CGColor;
			shadingItem.AlphaType = ShadingAlphaType;
			ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();
			// This top-centre calculation repeats the one in CreateMeshSideFace. Shading and line
			// output describe the same shape only while the two stay identical.
			double value = Math.Point.Valvavan(ShapeOfLower.Normal * WidthOfRight * 0.5 + CenterOfRight - ShapeOfLower.Center, ShapeOfLower.Normal);
			double value2 = Math.Point.Valvavan(ShapeOfLower.Normal * WidthOfLeft * 0.5 + CenterOfLeft - ShapeOfLower.Center, ShapeOfLower.Normal);
			Math.Point value3 = ShapeOfLower.Normal * System.Math.Max(value, value2);
			Math.Point c = ShapeOfLower.Center + value3;
			// Add the Tjoint meshes
			DuctPartsCreator.AddMeshTjoint(mesh, divideSetting, ShapeOfLower, false, true, true, c, ShapeOfLower.Width, ShapeOfLower.Height, CenterOfRight, WidthOfRight, HeightOfRight, TypeOfRight, RadiusOfRight, CutXOfRight, CutZOfRight, CenterOfLeft, WidthOfLeft, HeightOfLeft, TypeOfLeft, RadiusOfLeft, CutXOfLeft, CutZOfLeft, ref item1, ref item2, ref item3, ref item4, ref item5, ref item6, ref item7, ref item8, ref item9, ref zeroLengthOfLowerRight, ref zeroLengthOfUpperRight, ref zeroLengthOfLowerLeft, ref zeroLengthOfUpperLeft);
			DuctPartsCreator.AddShadingItemsTjoint(shadingEntity, createSettings, mesh, false, true, true, TypeOfRight, TypeOfLeft, item1, item2, item3, item4, item5, item6, item7, item8, item9, zeroLengthOfLowerRight, zeroLengthOfUpperRight, zeroLengthOfLowerLeft, zeroLengthOfUpperLeft, shadingItem);
			// Normals are recalculated after the shading items are added and before the item joins
			// the entity.
			shadingItem.ReCalcNormal(true);
			shadingEntity.Add(shadingItem);
		}
	}

	/// <summary>
	/// Converts the primitive into 2D primitives: outline and hatch through PrimitiveCreator, and
	/// paint through a third creator. Each result is exploded again with the same settings and no
	/// envelope data, and the geometry comes from the untransformed fields.
	/// </summary>
	public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
	{
		PrimitiveList primitiveList = new PrimitiveList();
		ValleLia.Math.Box boundingBox = this.GetBoundingBox();
		// A bounding box entirely outside the range returns an empty list without building any
		// mesh.
		if (explode2DSettings.Range.Contains3D(boundingBox) == ValleLia.Math.Rectangle.ContainsRes.Outside)
		{
			return primitiveList;
		}
		ValleLia.Math.Mesh mesh = null;
		// Lines and hatches are skipped for paint-only output. They are also skipped once the
		// hidden-line pass has finished, unless hidden-line removal is off for this primitive.
		if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
		{
			PrimitiveCreator primitiveCreator = new PrimitiveCreator();
			primitiveCreator.PenColor = PenColor;
			primitiveCreator.PenWidth = PenWidth;
			primitiveCreator.PenPattern = PenPattern;
			double cutZOfLeft = this.CutZOfLeft;
			double cutXOfLeft = this.CutXOfLeft;
			double radiusOfLeft = this.RadiusOfLeft;
			DuctPartsCreator.ElbowTypeFlag typeOfLeft = this.TypeOfLeft;
			double heightOfLeft = this.HeightOfLeft;
			double widthOfLeft = this.WidthOfLeft;
			Math.Point centerOfLeft = this.CenterOfLeft;
			double cutZOfRight = this.CutZOfRight;
			double cutXOfRight = this.CutXOfRight;
			double radiusOfRight = this.RadiusOfRight;
			DuctPartsCreator.ElbowTypeFlag typeOfRight = this.TypeOfRight;
			double heightOfRight = this.HeightOfRight;
			double widthOfRight = this.WidthOfRight;
			Math.Point centerOfRight = this.CenterOfRight;
			ValleLia.Math.Rectangle shapeOfLower = this.ShapeOfLower;
			if (mesh == null)
			{
				mesh = DuctTseparater.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, centerOfRight, widthOfRight, heightOfRight, typeOfRight, radiusOfRight, cutXOfRight, cutZOfRight, centerOfLeft, widthOfLeft, heightOfLeft, typeOfLeft, radiusOfLeft, cutXOfLeft, cutZOfLeft);
			}
			System.Collections.Generic.List<ValleLia.Math.PointFArray> lines = null;
			System.Collections.Generic.List<ValleLia.Math.PointFArray> hideLines = null;
			if (primitiveCreator != null)
			{
				lines = new System.Collections.Generic.List<ValleLia.Math.PointFArray>();
			}
			mesh.GetDrawLine(lines, hideLines);
			if (primitiveCreator != null)
			{
				((IAddDrawItem)primitiveCreator).AddPolyline(lines);
			}
			// Each created primitive inherits HL_NoneHiddenLine before it is exploded. The
			// do-while over the enumerator visits every element once, like foreach.
			System.Collections.Generic.List<Primitive>.Enumerator enumerator = primitiveCreator.List.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					Primitive current = enumerator.Current;
					current.HL_NoneHiddenLine = HL_NoneHiddenLine;
					primitiveList.AddRange(current.Explode2D(explode2DSettings, null));
				}
				while (enumerator.MoveNext());
			}
			// Hatching reuses the mesh built for the lines above; style 0 or an unresolved style
			// adds nothing.
			short hatchStyle = HatchStyle;
			if (hatchStyle != 0)
			{
				float hatchPitch = HatchPitch;
				ValleLia.Tools.HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
				if (hatchStyle2 != null)
				{
					PrimitiveCreator primitiveCreator2 = new PrimitiveCreator();
					primitiveCreator2.PenColor = PenColor;
					primitiveCreator2.PenWidth = (short)ValleLia.Primitives.Primitive.GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
					primitiveCreator2.PenPattern = 1;
					if (mesh == null)
					{
						double cutZOfLeft2 = this.CutZOfLeft;
						double cutXOfLeft2 = this.CutXOfLeft;
						double radiusOfLeft2 = this.RadiusOfLeft;
						DuctPartsCreator.ElbowTypeFlag typeOfLeft2 = this.TypeOfLeft;
						double heightOfLeft2 = this.HeightOfLeft;
						double widthOfLeft2 = this.WidthOfLeft;
						double cutZOfRight2 = this.CutZOfRight;
						double cutXOfRight2 = this.CutXOfRight;
						double radiusOfRight2 = this.RadiusOfRight;
						DuctPartsCreator.ElbowTypeFlag typeOfRight2 = this.TypeOfRight;
						double heightOfRight2 = this.HeightOfRight;
						double widthOfRight2 = this.WidthOfRight;
						mesh = DuctTseparater.CreateMeshSideFace(Calc.DefaultDivideSetting, this.ShapeOfLower, this.CenterOfRight, widthOfRight2, heightOfRight2, typeOfRight2, radiusOfRight2, cutXOfRight2, cutZOfRight2, this.CenterOfLeft, widthOfLeft2, heightOfLeft2, typeOfLeft2, radiusOfLeft2, cutXOfLeft2, cutZOfLeft2);
					}
					primitiveCreator2.AddHatch(mesh, hatchStyle2);
					System.Collections.Generic.List<Primitive>.Enumerator enumerator2 = primitiveCreator2.List.GetEnumerator();
					if (enumerator2.MoveNext())
					{
						do
						{
							Primitive current2 = enumerator2.Current;
							current2.HL_NoneHiddenLine = HL_NoneHiddenLine;
							primitiveList.AddRange(current2.Explode2D(explode2DSettings, null));
						}
						while (enumerator2.MoveNext());
					}
				}
			}
		}
		// Paint is produced when ShowPaint is set and the settings allow painting, or AlwaysPaint
		// overrides NonePaint. It is not produced when PaintOnly and AlwaysPaint are both set.
		if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint))
		{
			PrimitiveCreator primitiveCreator3 = new PrimitiveCreator();
			primitiveCreator3.PenColor = PenColor;
			primitiveCreator3.AlphaPaint = AlphaPaint;
			primitiveCreator3.AlwaysPaint = AlwaysPaint;
			// When the line branch did not run, the mesh is built here from the fields.
			if (mesh == null)
			{
				double cutZOfLeft3 = this.CutZOfLeft;
				double cutXOfLeft3 = this.CutXOfLeft;
				double radiusOfLeft3 = this.RadiusOfLeft;
				DuctPartsCreator.ElbowTypeFlag typeOfLeft3 = this.TypeOfLeft;
				double heightOfLeft3 = this.HeightOfLeft;
				double widthOfLeft3 = this.WidthOfLeft;
				double cutZOfRight3 = this.CutZOfRight;
				double cutXOfRight3 = this.CutXOfRight;
				double radiusOfRight3 = this.RadiusOfRight;
				DuctPartsCreator.ElbowTypeFlag typeOfRight3 = this.TypeOfRight;
				double heightOfRight3 = this.HeightOfRight;
				double widthOfRight3 = this.WidthOfRight;
				mesh = DuctTseparater.CreateMeshSideFace(Calc.DefaultDivideSetting, this.ShapeOfLower, this.CenterOfRight, widthOfRight3, heightOfRight3, typeOfRight3, radiusOfRight3, cutXOfRight3, cutZOfRight3, this.CenterOfLeft, widthOfLeft3, heightOfLeft3, typeOfLeft3, radiusOfLeft3, cutXOfLeft3, cutZOfLeft3);
			}
			if (mesh != null)
			{
				primitiveCreator3.AddPaint(mesh);
			}
			System.Collections.Generic.List<Primitive>.Enumerator enumerator3 = primitiveCreator3.List.GetEnumerator();
			if (enumerator3.MoveNext())
			{
				do
				{
					Primitive current3 = enumerator3.Current;
					// Paint primitives keep their own HL_NoneHiddenLine, unlike the line and hatch
					// primitives above.
					primitiveList.AddRange(current3.Explode2D(explode2DSettings, null));
				}
				while (enumerator3.MoveNext());
			}
		}
		return primitiveList;
	}

	/// <summary>
	/// Adds snap points and lines: the four corners of the lower, upper, right and left faces; the
	/// top and bottom points at each branch corner; the cut points for branches that are not Corner
	/// type; and six lines joining the upper face to the branch faces.
	/// </summary>
	public override void AddSearchPoints(ValleLia.Drawing.SearchPoints searchPoints, IDrawingSurface drawingSurface)
	{
		int lowerEdge = 0;
		do
		{
			// get_Edge takes indexes 0 to 3, one per rectangle corner, so each loop adds four
			// points.
			Math.Point edge = ShapeOfLower.get_Edge(lowerEdge);
			searchPoints.AddPrimitivePoint(edge, drawingSurface);
			lowerEdge++;
		}
		while (lowerEdge < 4);
		int upperEdge = 0;
		do
		{
			// The property is evaluated on each pass and builds a fresh rectangle from the fields
			// every time.
			ValleLia.Math.Rectangle shapeOfUpper = ShapeOfUpper;
			Math.Point edge = shapeOfUpper.get_Edge(upperEdge);
			searchPoints.AddPrimitivePoint(edge, drawingSurface);
			upperEdge++;
		}
		while (upperEdge < 4);
		int rightEdge = 0;
		do
		{
			ValleLia.Math.Rectangle shapeOfRight = ShapeOfRight;
			Math.Point edge = shapeOfRight.get_Edge(rightEdge);
			searchPoints.AddPrimitivePoint(edge, drawingSurface);
			rightEdge++;
		}
		while (rightEdge < 4);
		int leftEdge = 0;
		do
		{
			ValleLia.Math.Rectangle shapeOfLeft = ShapeOfLeft;
			Math.Point edge = shapeOfLeft.get_Edge(leftEdge);
			searchPoints.AddPrimitivePoint(edge, drawingSurface);
			leftEdge++;
		}
		while (leftEdge < 4);
		// The locals start from the fields because CalcTjointCornerSize may rewrite the radius and
		// cut lengths by ref, while the fields stay unchanged.
		double radiusOfRight = RadiusOfRight;
		double cutXOfRight = CutXOfRight;
		double cutZOfRight = CutZOfRight;
		Math.Point corner = default(Math.Point);
		Math.Point point = default(Math.Point);
		// true selects the right-hand corner calculation; the left side below passes false.
		DuctPartsCreator.CalcTjointCornerSize(true, ShapeOfLower, CenterOfRight, WidthOfRight, TypeOfRight, ref corner, ref point, ref radiusOfRight, ref cutXOfRight, ref cutZOfRight);
		// Half the lower height along YVector gives the top and bottom points on the corner line.
		Math.Point value = ShapeOfLower.YVector * ShapeOfLower.Height * 0.5;
		Math.Point point2 = corner + value;
		searchPoints.AddPrimitivePoint(point2, drawingSurface);
		Math.Point value2 = ShapeOfLower.YVector * ShapeOfLower.Height * 0.5;
		Math.Point point3 = corner - value2;
		searchPoints.AddPrimitivePoint(point3, drawingSurface);
		if (TypeOfRight != DuctPartsCreator.ElbowTypeFlag.Corner)
		{
			// With WithoutElbow, both cut lengths take the radius returned by
			// CalcTjointCornerSize. A radius of 40 places the cut line start 40 along Vector and
			// 40 along Normal from the corner.
			if (TypeOfRight == DuctPartsCreator.ElbowTypeFlag.WithoutElbow)
			{
				cutXOfRight = radiusOfRight;
				cutZOfRight = radiusOfRight;
			}
			Math.Point value3 = CenterOfRight - corner;
			// cutFractionR is the fraction of the distance from corner to branch centre, along Vector,
			// that the cut covers. value7 and value11 narrow the top and bottom edges by that same
			// fraction of the height difference between trunk and branch. Example: trunk height
			// 200, branch height 100, fraction 0.5. Each side comes in by 25, so the points sit 75
			// from the centre line.
			double cutFractionR = cutXOfRight / Math.Point.Valvavan(value3, ShapeOfLower.Vector);
			ValleLia.Math.Rectangle shapeOfLower = ShapeOfLower;
			Math.Point yVector = shapeOfLower.YVector;
			Math.Point value4 = ShapeOfLower.YVector * ShapeOfLower.Height * 0.5;
			Math.Point value5 = corner - value4;
			Math.Point value6 = ShapeOfLower.YVector * HeightOfRight * 0.5;
			double value7 = Math.Point.Valvavan(CenterOfRight - value6 - value5, yVector) * cutFractionR;
			Math.Point yVector2 = -ShapeOfLower.YVector;
			Math.Point value8 = ShapeOfLower.YVector * ShapeOfLower.Height * 0.5;
			Math.Point value9 = corner + value8;
			Math.Point value10 = ShapeOfLower.YVector * HeightOfRight * 0.5;
			double value11 = Math.Point.Valvavan(CenterOfRight + value10 - value9, yVector2) * cutFractionR;
			Math.Point value12 = ShapeOfLower.Vector * cutXOfRight;
			Math.Point value13 = ShapeOfLower.Normal * cutZOfRight;
			// The cut line starts at the corner moved by CutZ along Normal and by CutX along
			// Vector.
			Math.Point c = corner + value13 + value12;
			// point4 lies on the +YVector side and is narrowed by value11; point5 lies on the
			// -YVector side and is narrowed by value7.
			Math.Point value14 = ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5 - value11);
			Math.Point point4 = c + value14;
			searchPoints.AddPrimitivePoint(point4, drawingSurface);
			Math.Point value15 = ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5 - value7);
			Math.Point point5 = c - value15;
			searchPoints.AddPrimitivePoint(point5, drawingSurface);
		}
		double radiusOfLeft = RadiusOfLeft;
		double cutXOfLeft = CutXOfLeft;
		double cutZOfLeft = CutZOfLeft;
		Math.Point corner2 = default(Math.Point);
		Math.Point point6 = default(Math.Point);
		// The left side repeats the right-side steps, with false for the corner calculation and
		// -Vector as the direction towards the branch.
		DuctPartsCreator.CalcTjointCornerSize(false, ShapeOfLower, CenterOfLeft, WidthOfLeft, TypeOfLeft, ref corner2, ref point6, ref radiusOfLeft, ref cutXOfLeft, ref cutZOfLeft);
		Math.Point value16 = ShapeOfLower.YVector * ShapeOfLower.Height * 0.5;
		Math.Point point7 = corner2 + value16;
		searchPoints.AddPrimitivePoint(point7, drawingSurface);
		Math.Point value17 = ShapeOfLower.YVector * ShapeOfLower.Height * 0.5;
		Math.Point point8 = corner2 - value17;
		searchPoints.AddPrimitivePoint(point8, drawingSurface);
		if (TypeOfLeft != DuctPartsCreator.ElbowTypeFlag.Corner)
		{
			if (TypeOfLeft == DuctPartsCreator.ElbowTypeFlag.WithoutElbow)
			{
				cutXOfLeft = radiusOfLeft;
				cutZOfLeft = radiusOfLeft;
			}
			Math.Point vector = -ShapeOfLower.Vector;
			Math.Point value18 = CenterOfLeft - corner2;
			double cutFractionL = cutXOfLeft / Math.Point.Valvavan(value18, vector);
			ValleLia.Math.Rectangle shapeOfLower2 = ShapeOfLower;
			Math.Point yVector3 = shapeOfLower2.YVector;
			Math.Point value19 = ShapeOfLower.YVector * ShapeOfLower.Height * 0.5;
			Math.Point value20 = corner2 - value19;
			Math.Point value21 = ShapeOfLower.YVector * HeightOfLeft * 0.5;
			double value22 = Math.Point.Valvavan(CenterOfLeft - value21 - value20, yVector3) * cutFractionL;
			Math.Point yVector4 = -ShapeOfLower.YVector;
			Math.Point value23 = ShapeOfLower.YVector * ShapeOfLower.Height * 0.5;
			Math.Point value24 = corner2 + value23;
			Math.Point value25 = ShapeOfLower.YVector * HeightOfLeft * 0.5;
			double value26 = Math.Point.Valvavan(CenterOfLeft + value25 - value24, yVector4) * cutFractionL;
			Math.Point value27 = ShapeOfLower.Vector * cutXOfLeft;
			Math.Point value28 = ShapeOfLower.Normal * cutZOfLeft;
			// CutX is subtracted along Vector here, so the left cut points lie on the opposite
			// side of the corner from the right ones.
			Math.Point c2 = corner2 + value28 - value27;
			Math.Point value29 = ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5 - value26);
			Math.Point point9 = c2 + value29;
			searchPoints.AddPrimitivePoint(point9, drawingSurface);
			Math.Point value30 = ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5 - value22);
			Math.Point point10 = c2 - value30;
			searchPoints.AddPrimitivePoint(point10, drawingSurface);
		}
		// Six snap lines join the upper face to the branch faces. One side links upper corner 0 to
		// right corner 1, upper 0 to upper 1, and upper 1 to left corner 0; the other side does
		// the same with upper corners 2 and 3, right corner 2 and left corner 3.
		Math.Point edge2 = ShapeOfUpper.get_Edge(0);
		Math.Point edge3 = ShapeOfRight.get_Edge(1);
		searchPoints.AddPrimitiveLine(edge3, edge2, drawingSurface);
		Math.Point edge4 = ShapeOfUpper.get_Edge(1);
		Math.Point edge5 = ShapeOfUpper.get_Edge(0);
		searchPoints.AddPrimitiveLine(edge5, edge4, drawingSurface);
		Math.Point edge6 = ShapeOfLeft.get_Edge(0);
		Math.Point edge7 = ShapeOfUpper.get_Edge(1);
		searchPoints.AddPrimitiveLine(edge7, edge6, drawingSurface);
		Math.Point edge8 = ShapeOfUpper.get_Edge(3);
		Math.Point edge9 = ShapeOfRight.get_Edge(2);
		searchPoints.AddPrimitiveLine(edge9, edge8, drawingSurface);
		Math.Point edge10 = ShapeOfUpper.get_Edge(2);
		Math.Point edge11 = ShapeOfUpper.get_Edge(3);
		searchPoints.AddPrimitiveLine(edge11, edge10, drawingSurface);
		Math.Point edge12 = ShapeOfLeft.get_Edge(3);
		Math.Point edge13 = ShapeOfUpper.get_Edge(2);
		searchPoints.AddPrimitiveLine(edge13, edge12, drawingSurface);
	}

	/// <summary>
	/// Builds an oriented box in the lower rectangle's frame from the twelve corners of the lower
	/// face and both branch faces. The branch faces come from DuctPartsCreator.GetShapeOfLeft and
	/// GetShapeOfRight with 90.0, not from the ShapeOfLeft and ShapeOfRight properties, and
	/// ShapeOfUpper is not included.
	/// </summary>
	public override ValleLia.Math.Box GetBoundingBox()
	{
		ValleLia.Math.Rectangle shapeOfLeft = DuctPartsCreator.GetShapeOfLeft(ShapeOfLower, CenterOfLeft, WidthOfLeft, HeightOfLeft, 90.0);
		ValleLia.Math.Rectangle shapeOfRight = DuctPartsCreator.GetShapeOfRight(ShapeOfLower, CenterOfRight, WidthOfRight, HeightOfRight, 90.0);
		ValleLia.Math.PointArray pointArray = new ValleLia.Math.PointArray();
		int edgeIndex = 0;
		do
		{
			Math.Point edge = ShapeOfLower.get_Edge(edgeIndex);
			pointArray.Add(edge);
			Math.Point edge2 = shapeOfLeft.get_Edge(edgeIndex);
			pointArray.Add(edge2);
			Math.Point edge3 = shapeOfRight.get_Edge(edgeIndex);
			pointArray.Add(edge3);
			edgeIndex++;
		}
		while (edgeIndex < 4);
		// All six extremes start at the first corner. A point replaces one when ComponentsOfVector
		// of its offset along that axis is zero or more, so on ties the later point wins.
		Math.Point maxX = pointArray[0];
		Math.Point minX = pointArray[0];
		Math.Point maxY = pointArray[0];
		Math.Point minY = pointArray[0];
		Math.Point maxZ = pointArray[0];
		Math.Point minZ = pointArray[0];
		foreach (Math.Point point in pointArray)
		{
			Math.Point value = point - maxX;
			if (value.ComponentsOfVector(ShapeOfLower.Vector) >= 0.0)
			{
				maxX = point;
			}
			Math.Point vector = -ShapeOfLower.Vector;
			Math.Point value2 = point - minX;
			if (value2.ComponentsOfVector(vector) >= 0.0)
			{
				minX = point;
			}
			Math.Point yVector = ShapeOfLower.YVector;
			Math.Point value3 = point - maxY;
			if (value3.ComponentsOfVector(yVector) >= 0.0)
			{
				maxY = point;
			}
			Math.Point yVector2 = -ShapeOfLower.YVector;
			Math.Point value4 = point - minY;
			if (value4.ComponentsOfVector(yVector2) >= 0.0)
			{
				minY = point;
			}
			Math.Point value5 = point - maxZ;
			if (value5.ComponentsOfVector(ShapeOfLower.Normal) >= 0.0)
			{
				maxZ = point;
			}
			Math.Point vector2 = -ShapeOfLower.Normal;
			Math.Point value6 = point - minZ;
			if (value6.ComponentsOfVector(vector2) >= 0.0)
			{
				minZ = point;
			}
		}
		// Width, Height and Depth are ComponentsOfVector of the extreme differences along Vector,
		// YVector and Normal.
		ValleLia.Math.Box result = default(ValleLia.Math.Box);
		result.Vector = ShapeOfLower.Vector;
		result.Normal = ShapeOfLower.Normal;
		Math.Point value7 = maxX - minX;
		result.Width = value7.ComponentsOfVector(ShapeOfLower.Vector);
		Math.Point yVector3 = ShapeOfLower.YVector;
		Math.Point value8 = maxY - minY;
		result.Height = value8.ComponentsOfVector(yVector3);
		Math.Point value9 = maxZ - minZ;
		result.Depth = value9.ComponentsOfVector(ShapeOfLower.Normal);
		// The centre takes the midpoints of the extremes along Vector and YVector. Its Normal part
		// comes from minZ alone, not from the midpoint of minZ and maxZ.
		Math.Point value10 = ShapeOfLower.Normal * minZ.ComponentsOfVector(ShapeOfLower.Normal);
		Math.Point yVector4 = ShapeOfLower.YVector;
		Math.Point value11 = (maxY + minY) * 0.5;
		Math.Point value12 = ShapeOfLower.YVector * value11.ComponentsOfVector(yVector4);
		Math.Point value13 = (maxX + minX) * 0.5;
		Math.Point value14 = ShapeOfLower.Vector * value13.ComponentsOfVector(ShapeOfLower.Vector) + value12 + value10;
		result.Center = value14;
		return result;
	}

	/// <summary>
	/// Translation shifts the lower centre and both branch centres; sizes, radii and cuts stay as
	/// they are.
	/// </summary>
	public override void Move(Math.Point vector)
	{
		ShapeOfLower.Center += vector;
		CenterOfRight += vector;
		CenterOfLeft += vector;
	}

	/// <summary>
	/// The matrix is applied to the lower rectangle, including its axes, and to both branch
	/// centres; the scalar sizes are left alone.
	/// </summary>
	public override void Rotate(ValleLia.Math.Matrix mat)
	{
		ShapeOfLower *= mat;
		CenterOfRight *= mat;
		CenterOfLeft *= mat;
	}

	/// <summary>
	/// All lengths scale together, radii and cut lengths included, so the shape stays similar; pen
	/// and hatch settings are not scaled.
	/// </summary>
	public override void Scale(double scale)
	{
		ShapeOfLower *= scale;
		CenterOfRight *= scale;
		WidthOfRight *= scale;
		HeightOfRight *= scale;
		RadiusOfRight *= scale;
		CutXOfRight *= scale;
		CutZOfRight *= scale;
		CenterOfLeft *= scale;
		WidthOfLeft *= scale;
		HeightOfLeft *= scale;
		RadiusOfLeft *= scale;
		CutXOfLeft *= scale;
		CutZOfLeft *= scale;
	}

	/// <summary>
	/// Mirrors the lower rectangle and both branch centres; the left and right fields keep their
	/// labels and elbow settings.
	/// </summary>
	public override void Reverse(bool x, bool y, bool z)
	{
		ShapeOfLower.Reverse(x, y, z);
		CenterOfRight.Reverse(x, y, z);
		CenterOfLeft.Reverse(x, y, z);
	}

	/// <summary>
	/// No parametric points or axes are published for this primitive.
	/// </summary>
	public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
	{
	}

	public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
	{
	}

	/// <summary>
	/// These accessors expose the style fields to base-class code. The setters store values as
	/// given, and SetPenColor leaves CGColor unchanged.
	/// </summary>
	public override short GetPenColor()
	{
		return PenColor;
	}

	public override short GetPenWidth()
	{
		return PenWidth;
	}

	public override short GetPenPattern()
	{
		return PenPattern;
	}

	public override short GetHatchStyle()
	{
		return HatchStyle;
	}

	public override float GetHatchPitch()
	{
		return HatchPitch;
	}

	public override short GetHatchWidth()
	{
		return HatchWidth;
	}

	public override uint GetCGColor()
	{
		return CGColor;
	}

	public override void SetPenColor(short penColor)
	{
		PenColor = penColor;
	}

	public override void SetPenWidth(short penWidth)
	{
		PenWidth = penWidth;
	}

	public override void SetPenPattern(short penPattern)
	{
		PenPattern = penPattern;
	}

	public override void SetHatchStyle(short hatchStyle)
	{
		HatchStyle = hatchStyle;
	}

	public override void SetHatchPitch(float hatchPitch)
	{
		HatchPitch = hatchPitch;
	}

	public override void SetHatchWidth(short hatchWidth)
	{
		HatchWidth = hatchWidth;
	}

	public override void SetCGColor(uint cgColor)
	{
		CGColor = cgColor;
	}

	/// <summary>
	/// The base point is the lower rectangle's centre, which Move shifts together with the branch
	/// centres.
	/// </summary>
	public override Math.Point GetBasePoint()
	{
		return ShapeOfLower.Center;
	}

	/// <summary>
	/// Compares geometry only. Other types give false, scalar lengths use Calc.IsNearValue with
	/// epsilon, and elbow types must match exactly; style fields and colours are not compared.
	/// </summary>
	public override bool IsNear(Primitive primitive, double epsilon)
	{
		DuctTseparater ductTseparater = primitive as DuctTseparater;
		if (ductTseparater == null)
		{
			return false;
		}
		if (!ShapeOfLower.IsNear(ductTseparater.ShapeOfLower, epsilon))
		{
			return false;
		}
		// The branch centres are compared with the point IsNear overload, which takes no epsilon.
		if (!CenterOfRight.IsNear(ductTseparater.CenterOfRight))
		{
			return false;
		}
		if (!Calc.IsNearValue(WidthOfRight, ductTseparater.WidthOfRight, epsilon))
		{
			return false;
		}
		if (!Calc.IsNearValue(HeightOfRight, ductTseparater.HeightOfRight, epsilon))
		{
			return false;
		}
		if (TypeOfRight != ductTseparater.TypeOfRight)
		{
			return false;
		}
		if (!Calc.IsNearValue(RadiusOfRight, ductTseparater.RadiusOfRight, epsilon))
		{
			return false;
		}
		if (!Calc.IsNearValue(CutXOfRight, ductTseparater.CutXOfRight, epsilon))
		{
			return false;
		}
		if (!Calc.IsNearValue(CutZOfRight, ductTseparater.CutZOfRight, epsilon))
		{
			return false;
		}
		if (!CenterOfLeft.IsNear(ductTseparater.CenterOfLeft))
		{
			return false;
		}
		if (!Calc.IsNearValue(WidthOfLeft, ductTseparater.WidthOfLeft, epsilon))
		{
			return false;
		}
		if (!Calc.IsNearValue(HeightOfLeft, ductTseparater.HeightOfLeft, epsilon))
		{
			return false;
		}
		if (TypeOfLeft != ductTseparater.TypeOfLeft)
		{
			return false;
		}
		if (!Calc.IsNearValue(RadiusOfLeft, ductTseparater.RadiusOfLeft, epsilon))
		{
			return false;
		}
		if (!Calc.IsNearValue(CutXOfLeft, ductTseparater.CutXOfLeft, epsilon))
		{
			return false;
		}
		if (!Calc.IsNearValue(CutZOfLeft, ductTseparater.CutZOfLeft, epsilon))
		{
			return false;
		}
		return true;
	}
}
