/*
 * Represents a line whose ends are pushed outward along its own direction by two distances,
 * OffsetS at the start and OffsetE at the end. The offsets travel with the base Line data through
 * copying, dictionary read/write and parameter get/set, under keys made by appending their names
 * to the caller's prefix. Drawing, shading and both explosions work on a temporary line with
 * shifted ends, so the stored Shape is never changed by them. Transform methods act on Shape, and
 * only Scale touches the offsets.
 */
namespace ValleLia.Primitives
{
	using System;
	using System.Drawing;
	using ValleLia.Drawing;
	using ValleLia.Math;
	using ValleLia.Shading;
	using ValleLia.Tools;
	using Matrix = ValleLia.Math.Matrix;
	using Point = ValleLia.Math.Point;
	using PointF = System.Drawing.PointF;

	[Serializable]
	public class LineOffset : Line
	{
		public LineOffset()
		{
		}

		public override Primitive Clone()
		{
			LineOffset new_line_offset = new LineOffset();
			new_line_offset.Copy(this);
			return new_line_offset;
		}

		/// <summary>
		/// Base data is copied first; the offsets are taken only when the source is also a
		/// LineOffset, otherwise they keep their current values.
		/// </summary>
		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);
			LineOffset line_offset = sourcePrimitive as LineOffset;
			if (line_offset != null)
			{
				OffsetS = line_offset.OffsetS;
				OffsetE = line_offset.OffsetE;
			}
		}

		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);
			reader.ReadDouble(key + "OffsetS", ref OffsetS);
			reader.ReadDouble(key + "OffsetE", ref OffsetE);
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);
			double double_value = OffsetS;
			writer.WriteDouble(key + "OffsetS", double_value);
			double_value = OffsetE;
			writer.WriteDouble(key + "OffsetE", double_value);
		}

		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			if (!NoneShowPart)
			{
				PointF point_foS;
				PointF point_foE;
				GdiItem gdiitem_foS;
				// Shape is transformed into surface space by matrix then scale only;
				// TransformOffset is not applied here, unlike in Explode2D.
				ValleLia.Math.Line temp_line = Shape;
				if (drawingSurface != null)
				{
					Matrix matrix = drawingSurface.TransformMatrix;
					temp_line *= matrix;
					temp_line *= drawingSurface.TransformScale;
				}

				// The unit vector points from E toward S, so adding it to S and subtracting it at
				// E both lengthen the line for positive offsets. Example: S=(0,0), E=(10,0),
				// OffsetS=2, OffsetE=3 gives S=(-2,0), E=(13,0).
				ValleLia.Math.Point unit_vector = (temp_line.S - temp_line.E).UnitVector();
				ValleLia.Math.Point offset = new ValleLia.Math.Point();

				offset = unit_vector;
				offset *= OffsetS;
				temp_line.S += offset;

				offset = unit_vector;
				offset *= -OffsetE;
				temp_line.E += offset;

				gdiitem_foS = new GdiItem();
				gdiitem_foS.Hide = HideShowPart;
				gdiitem_foS.PenColor = PenColor;
				gdiitem_foS.PenWidth = PenWidth;
				gdiitem_foS.PenPattern = PenPattern;
				gdiitem_foS.AddLine(temp_line);
				drawEntity.AddGdiItem(gdiitem_foS);

				// The shifted endpoints, not the stored ones, are registered as the search range.
				point_foS = (PointF)temp_line.S;
				drawEntity.AddSearchRange(point_foS);
				point_foE = (PointF)temp_line.E;
				drawEntity.AddSearchRange(point_foE);
			}
		}

		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			// none hidden line
		}

		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			if (!NoneShowPart && !HideShowPart)
			{
				Line temp_line = new Line();
				temp_line.Copy(this);
				// Offsets are divided by the shading scale before shifting along Shape.Vector, and
				// a plain Line then produces the shading items.
				ValleLia.Math.Point p = temp_line.Shape.Vector * OffsetS / createSettings.Scale;
				temp_line.Shape.S -= p;
				p = temp_line.Shape.Vector * OffsetE / createSettings.Scale;
				temp_line.Shape.E += p;
				temp_line.AddShadingItemsToShadingEntity(shadingEntity, createSettings);
			}
		}

		/// <summary>
		/// Returns an empty list when the line is not shown, hidden, or only painted.
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
		{
			PrimitiveList primitive_list = new PrimitiveList();
			if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
			{
				Line temp_line = new Line();
				temp_line.Copy(this);
				Matrix matrix = drawingSurface.TransformMatrix;
				temp_line.Rotate(matrix);
				temp_line.Scale(drawingSurface.TransformScale);
				ValleLia.Math.Point move = drawingSurface.TransformOffset;
				temp_line.Move(move);

				// The line is already in surface coordinates here, so the offsets are applied
				// without dividing by any scale.
				ValleLia.Math.Point p = temp_line.Shape.Vector * OffsetS;
				temp_line.Shape.S -= p;
				p = temp_line.Shape.Vector * OffsetE;
				temp_line.Shape.E += p;
				// The exploded copy is flagged as a non-hidden line before it is exploded by the
				// base Line.
				temp_line.HL_NoneHiddenLine = true;
				primitive_list.AddRange(temp_line.Explode2D(explode2DSettings, null));
			}
			return primitive_list;
		}

		public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
		{
			if (!NoneShowPart && !HideShowPart)
			{
				PrimitiveList prim_list = new PrimitiveList();
				Line temp_line = new Line();
				temp_line.Copy(this);
				ValleLia.Math.Point p = temp_line.Shape.Vector * OffsetS / explode3DSettings.Scale;
				temp_line.Shape.S -= p;
				p = temp_line.Shape.Vector * OffsetE / explode3DSettings.Scale;
				temp_line.Shape.E += p;
				prim_list.Add(temp_line);
				return prim_list;
			}
			// Unlike Explode2D, a line that is not shown or is hidden yields null rather than an
			// empty list.
			return null;
		}

		public override void Move(ValleLia.Math.Point vector)
		{
			this.Shape.Move(vector);
		}

		public override void Rotate(Matrix mat)
		{
			this.Shape.Rotate(mat);
		}

		/// <summary>
		/// The offsets are scaled together with the shape so the extension keeps its proportion to
		/// the line; Move, Rotate and Reverse leave them as they are.
		/// </summary>
		public override void Scale(double scale)
		{
			this.Shape.Scale(scale);
			this.OffsetS *= scale;
			this.OffsetE *= scale;
		}

		public override void Reverse(bool x, bool y, bool z)
		{
			this.Shape.Reverse(x, y, z);
		}

		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			base.GetParameter(targetName, parameter);
			double double_value = OffsetS;
			parameter.SetValue<double>(targetName + "OffsetS", double_value);
			double_value = OffsetE;
			parameter.SetValue<double>(targetName + "OffsetE", double_value);
		}

		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			base.SetParameter(targetName, parameter);
			parameter.GetValue(targetName + "OffsetS", ref OffsetS);
			parameter.GetValue(targetName + "OffsetE", ref OffsetE);
		}

		public double OffsetS = 0;
		public double OffsetE = 0;
	}

}
