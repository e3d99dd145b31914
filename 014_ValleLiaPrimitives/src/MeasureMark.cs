/*
 * Turns a stored line into a measurement mark that the drawing surface can render.
 * AddDrawItemsToDrawEntity builds two derived points from Shape using the Vector, YVector and
 * Normal axes, and can flatten the end point onto a plane. It then maps the points into surface
 * space, builds length and angle texts from the stored values, and registers one MeasureMarkItem.
 * Move, Rotate, Scale and Reverse pass through to Shape. Only Move also shifts AnglePoint. Pen
 * attributes are kept in public fields, and the hatch and CG attributes are not stored.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
namespace ValleLia.Primitives
{
	[Serializable]
	public class MeasureMark :
		Primitive
	{
		/// <summary>
		/// Number of decimal places that Calc.Round applies to the X, Y and Z detail length texts.
		/// </summary>
		private const int lengthRoundSize = 2;
		private const int angleRoundSize = 2;

		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		/// <summary>
		/// When set, the 2D length and angle are used instead of the 3D values, the end point is
		/// projected onto the plane through Shape.S with normal Normal, and the Z detail text is
		/// cleared.
		/// </summary>
		public bool Is2DMode;
		public Math.Line Shape;

		/// <summary>
		/// While LengthSet or AngleSet is false, the matching label stays an empty string.
		/// </summary>
		public bool LengthSet;
		public double Length3D;
		public double Length2D;
		public bool AngleSet;
		public double Angle3D;
		public double Angle2D;
		/// <summary>
		/// Carried through the surface transform and passed to the item as the point that goes with
		/// the angle text.
		/// </summary>
		public Math.Point AnglePoint;
		public Math.Point Vector;
		public Math.Point Normal;
		public bool ShowDetailLength;

		/// <summary>
		/// Returns true whatever the value of Is2DMode.
		/// </summary>
		public override bool Is2D {[return: MarshalAs(UnmanagedType.U1)] get{return true;}}
		/// <summary>
		/// Unit vector of Cross(Normal, Vector). Swapping the two operands would flip its
		/// direction, which would move Pos to the other side.
		/// </summary>
		public Math.Point YVector {get{Math.Point uy = Math.Point.Cross (Normal, Vector);Math.Point ret = uy.UnitVector ();GC.KeepAlive(this);return ret;}}

		public override Primitive Clone()
		{
			// Clone starts from a blank instance and lets Copy fill it, so both methods rely on a
			// single list of fields.
			MeasureMark clone = new MeasureMark();
			clone.Copy(this);
			return clone;
		}

		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy (sourcePrimitive);
			// If the source is not a MeasureMark, only the base state is copied and this instance
			// keeps its own fields.
			MeasureMark source = sourcePrimitive as MeasureMark;
			if (source != null)
			{
				this.PenColor = source.PenColor;
				this.PenWidth = source.PenWidth;
				this.PenPattern = source.PenPattern;
				this.Is2DMode = source.Is2DMode;
				this.Shape = source.Shape;
				this.Length3D = source.Length3D;
				this.Length2D = source.Length2D;

				this.LengthSet = source.LengthSet;
				this.AngleSet = source.AngleSet;
				this.Angle3D = source.Angle3D;
				this.Angle2D = source.Angle2D;
				this.AnglePoint = source.AnglePoint;
				this.Vector = source.Vector;
				this.Normal = source.Normal;
				this.ShowDetailLength = source.ShowDetailLength;
			}
		}

		public override void Read (
			DictionaryReader reader,
			string key)
		{
		}

		public override void Write (
			DictionaryWriter writer,
			string key)
		{
		}

		//-------------------------------------------
		public override void AddDrawItemsToDrawEntity (
			DrawEntity drawEntity,
			IDrawingSurface drawingSurface)
		{
			Math.Line line = this.Shape;
			Math.Point basePoint = this.AnglePoint;
			Math.Point Distance = line.E - line.S;
			// Vector is used as a unit axis here: the projection length is Valvavan(Distance, Vector)
			// only when Vector has length 1, so a non-unit Vector scales Base along that axis.
			Math.Point ProjectV = this.Vector * Math.Point.Valvavan (Distance, this.Vector);
			// Base sits on the Vector axis measured from Shape.S. Pos then adds the YVector
			// component, so both points come from the unflattened end point.
			Math.Point Base = line.S + ProjectV;
			Math.Point ProjectU = this.YVector;
			Math.Point Distance2 = line.E - line.S;
			Math.Point ProjectU2 = this.YVector * Math.Point.Valvavan (Distance2, ProjectU);
			Math.Point Pos = Base + ProjectU2;
			// Flattening happens after Base and Pos are computed and before lineView is taken.
			// Only the drawn line and the detail lengths see the projected end.
			if (this.Is2DMode == true)
			{
				Math.Point p = Plane.Project (line.S, this.Normal, line.E);
				line.E = p;
			}
			// Captured before the surface transform, so the detail lengths stay in model units
			// rather than screen units.
			Math.Line lineView = line;
			if (drawingSurface != null)
			{
				// Each of the four points gets the matrix and then the scale. Skipping either step
				// for one point would mix coordinate spaces inside a single item.
				line *= drawingSurface.TransformMatrix;
				line *= drawingSurface.TransformScale;
				basePoint *= drawingSurface.TransformMatrix;
				basePoint *= drawingSurface.TransformScale;
				Base *= drawingSurface.TransformMatrix;
				Base *= drawingSurface.TransformScale;
				Pos *= drawingSurface.TransformMatrix;
				Pos *= drawingSurface.TransformScale;
			}

			// No item is added when the transformed ends coincide in XY, so a mark seen end-on
			// draws nothing.
			if (!(line.S.IsNearXY(line.E)))
			{
				//描画アイテムを作成する。
				MeasureMarkItem dimensionDataItem = new MeasureMarkItem();

				//描画アイテムの値を補正する。
				{
					string length;
					string lengthX = "";
					string lengthY = "";
					string lengthZ = "";
					string angle = "";
					//長さを取得する。
					length = "";
					if(LengthSet)
					{
						// The stored value is not rounded here. For example, a Length2D of 12.5
						// gives "12.5 mm".
						if (Is2DMode) length = Length2D + " mm";
						else length = Length3D + " mm";

						if (ShowDetailLength == true)
						{
							// Each detail is the absolute value of Valvavan of the line vector
							// against one axis, rounded to lengthRoundSize places. In 2D mode this
							// uses the flattened line.
							lengthX = Calc.Round(System.Math.Abs(Math.Point.Valvavan(lineView.E - lineView.S, this.Vector)), lengthRoundSize) + " mm";
							lengthY = Calc.Round(System.Math.Abs(Math.Point.Valvavan(lineView.E - lineView.S, this.YVector)), lengthRoundSize) + " mm";
							lengthZ = Calc.Round(System.Math.Abs(Math.Point.Valvavan(lineView.E - lineView.S, this.Normal)), lengthRoundSize) + " mm";
						}
					}
					if (AngleSet)
					{
						if (Is2DMode) angle = Angle2D + " ﾟ";
						else angle = Angle3D + " ﾟ";
					}
					// In 2D mode the Z text is blank even when ShowDetailLength is set.
					if (this.Is2DMode == true)
					{
						lengthZ = "";
					}
					// The arguments go in this order: start, end, length text, Base, Pos, the X, Y
					// and Z texts, the angle point, and the angle text.
					dimensionDataItem.Set (
						(PointF)line.S,
						(PointF)line.E,
					length,
					(PointF)Base,
					(PointF)Pos,
					lengthX,
					lengthY,
					lengthZ,
					(ValleLia.Math.PointF)basePoint,
					angle);
				}
				//付加情報を作成する。
				dimensionDataItem.PenColor = this.PenColor;
				dimensionDataItem.PenWidth = this.PenWidth;
				dimensionDataItem.PenPattern = this.PenPattern;
				//作成した情報を登録する。
				drawEntity.AddMarkItem (dimensionDataItem);
			}
		}

		public override void AddHiddenItemsToHiddenEntity (
			HiddenEntity hiddenEntity,
			IDrawingSurface drawingSurface)
		{
		}

		public override void AddShadingItemsToShadingEntity (
			ShadingEntity shadingEntity,
			ShadingCreateSettings createSettings)
		{
			//何もしない。
		}

		public override PrimitiveList Explode2D (Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			return null;
		}

		//---------------------------------------------------------------
		public override void Move(Math.Point vector)
		{
			// A move shifts Shape and AnglePoint; other transforms change only Shape, so the
			// angle base and axes can drift from the line after a rotate, scale or mirror.
			this.Shape.Move (vector);
			this.AnglePoint = this.AnglePoint + vector;
		}

		public override void Rotate(Matrix mat)
		{
			this.Shape.Rotate (mat);
		}

		public override void Scale(double scale)
		{
			this.Shape.Scale (scale);
		}

		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			//鏡像する。
			this.Shape.Reverse (x, y, z);
		}

		public override Box GetBoundingBox()
		{
			Box box = new Box();

			// Describes the mark as a flat box: its width is the line length, height and depth are
			// zero, and it is centred on the midpoint and aligned with the line.
			box.Width = this.Shape.Length ();
			box.Height = 0.0;
			box.Depth = 0.0;
			box.Center = this.Shape.Middle;
			box.Normal = this.Shape.Vector.Vertical();
			box.Vector = this.Shape.Vector;

			return box;
		}

		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
		}

		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
		}

		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
		}

		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
		}

		//属性
		public override short GetPenColor()
		{
			// Only the pen attributes round-trip through these accessors. The hatch and CG getters
			// return 0 and their setters keep nothing.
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
			return 0;
		}
		public override float GetHatchPitch()
		{
			return 0;
		}
		public override short GetHatchWidth()
		{
			return 0;
		}
		public override uint GetCGColor()
		{
			return 0;
		}
		public override void SetPenColor(short penColor)
		{
			this.PenColor = penColor;
		}

		public override void SetPenWidth(short penWidth)
		{
			this.PenWidth = penWidth;
		}

		public override void SetPenPattern(short penPattern)
		{
			this.PenPattern = penPattern;
		}

		public override void SetHatchStyle(short hatchStyle)
		{
		}
		public override void SetHatchPitch(float hatchPitch)
		{
		}
		public override void SetHatchWidth(short hatchWidth)
		{
		}
		public override void SetCGColor(uint cgColor)
		{
		}

		public override Math.Point GetBasePoint()
		{
			// The base point is the midpoint of Shape, not AnglePoint.
			Math.Point point = this.Shape.Middle;
			GC.KeepAlive (this);
			return point;
		}
	}
}
