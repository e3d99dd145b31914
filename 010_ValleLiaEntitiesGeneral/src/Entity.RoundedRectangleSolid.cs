/*
 * Wraps a rounded-rectangle solid primitive, which has a lower and an upper shape, as an editable
 * drawing entity. Nearly all geometry and style live in the primitive. Property setters compare
 * with the current value and call base.Backup() before they write, so an undo snapshot exists
 * before each change and unchanged assignments record nothing. Named parameter access, dictionary
 * serialization, the transforms and the draw, hidden-line and shading output all work through that
 * one primitive. The base point is taken from the center of the lower or the upper shape, chosen
 * by ArrangeBaseID, and FloorHeight expresses its Z relative to a named floor's level.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// Serializable entity whose state is the primitive plus a base floor name and an arrange base
	/// ID. It takes part in move, rotate, scale, reverse, near-point modification and primitive
	/// export through the listed interfaces.
	/// </summary>
	[Serializable]
	public class RoundedRectangleSolid : CommonEntity, IMove, IRotate, IScale, IReverse, IMeasure, ICreatePrimitiveList, IModifyOnAxis, IModifyAngle, IModifyNearPoint, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IBaseFloorName
	{
		/// <summary>
		/// The primitive is created here because every member dereferences it without a null check.
		/// Copy and Read then fill it in place rather than replacing it.
		/// </summary>
		public RoundedRectangleSolid()
		{
			this.primitive = new ValleLia.Primitives.RoundedRectangleSolid();
		}

		/// <summary>
		/// The lower shape's normal; the near-point tracker and ModifyNearPoint use it as their
		/// direction. Setting it runs Backup only when the value differs.
		/// </summary>
		public Math.Point Normal
		{
			get
			{
				return this.primitive.ShapeOfLower.Normal;
			}
			set
			{
				if (this.primitive.ShapeOfLower.Normal != value)
				{
					base.Backup();
					this.primitive.ShapeOfLower.Normal = value;
				}
			}
		}

		public Math.Point Vector
		{
			get
			{
				return this.primitive.ShapeOfLower.Vector;
			}
			set
			{
				if (this.primitive.ShapeOfLower.Vector != value)
				{
					base.Backup();
					this.primitive.ShapeOfLower.Vector = value;
				}
			}
		}

		/// <summary>
		/// Read-only and reported by GetParameter, but SetParameter has no branch for YVector,
		/// Normal or Vector and returns false for those names.
		/// </summary>
		public Math.Point YVector
		{
			get
			{
				return this.primitive.ShapeOfLower.YVector;
			}
		}

		/// <summary>
		/// The upper shape keeps its own normal and vector, which are set independently of the
		/// lower shape's.
		/// </summary>
		public Math.Point NormalOfUpper
		{
			get
			{
				return this.primitive.ShapeOfUpper.Normal;
			}
			set
			{
				if (this.primitive.ShapeOfUpper.Normal != value)
				{
					base.Backup();
					this.primitive.ShapeOfUpper.Normal = value;
				}
			}
		}

		public Math.Point VectorOfUpper
		{
			get
			{
				return this.primitive.ShapeOfUpper.Vector;
			}
			set
			{
				if (this.primitive.ShapeOfUpper.Vector != value)
				{
					base.Backup();
					this.primitive.ShapeOfUpper.Vector = value;
				}
			}
		}

		public Math.Point YVectorOfUpper
		{
			get
			{
				return this.primitive.ShapeOfUpper.YVector;
			}
		}

		/// <summary>
		/// The pen, paint and color properties forward to the primitive. Like the geometry setters,
		/// they back up and write only on a real change.
		/// </summary>
		public override short PenColor
		{
			get
			{
				return this.primitive.PenColor;
			}
			set
			{
				if (this.primitive.PenColor != value)
				{
					base.Backup();
					this.primitive.PenColor = value;
				}
			}
		}

		public override short PenWidth
		{
			get
			{
				return this.primitive.PenWidth;
			}
			set
			{
				if (this.primitive.PenWidth != value)
				{
					base.Backup();
					this.primitive.PenWidth = value;
				}
			}
		}

		public override short PenPattern
		{
			get
			{
				return this.primitive.PenPattern;
			}
			set
			{
				if (this.primitive.PenPattern != value)
				{
					base.Backup();
					this.primitive.PenPattern = value;
				}
			}
		}

		/// <summary>
		/// Changing the style also resets HatchPitch to the default pitch for the new style, so a
		/// custom pitch is replaced.
		/// </summary>
		public override short HatchStyle
		{
			get
			{
				return this.primitive.HatchStyle;
			}
			set
			{
				if (this.primitive.HatchStyle != value)
				{
					base.Backup();
					this.primitive.HatchStyle = value;
					this.primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
				}
			}
		}

		/// <summary>
		/// The getter maps the stored style ID to its type. The setter resolves the ID nearest to
		/// the requested type at the current pitch. If that ID is positive and the stored pitch is
		/// below 0.1, which is treated as unset, the style's default pitch is filled in. For
		/// example, with a stored pitch of 0 and a resolved ID of 5, the pitch becomes
		/// GetHatchPitch(5).
		/// </summary>
		public override short HatchStyleType
		{
			get
			{
				short hatchStyle = this.primitive.HatchStyle;
				return Application.HatchStyles.GetHatchStyleType(hatchStyle);
			}
			set
			{
				short nearID = Application.HatchStyles.GetNearID(value, this.HatchPitch);
				if (this.primitive.HatchStyle != nearID)
				{
					base.Backup();
					this.primitive.HatchStyle = nearID;
					short hatchStyle = this.primitive.HatchStyle;
					if (hatchStyle > 0 && this.primitive.HatchPitch < 0.1f)
					{
						this.primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
					}
				}
			}
		}

		/// <summary>
		/// A stored pitch below 0.1 reads as the current style's default pitch. The setter ignores
		/// values below 0.1. Because the pitch is stored before the style is re-resolved, GetNearID
		/// sees the new pitch, and the style ID moves to the nearest one for the existing type at
		/// that pitch.
		/// </summary>
		public override float HatchPitch
		{
			get
			{
				float hatchPitch = this.primitive.HatchPitch;
				if (hatchPitch < 0.1f)
				{
					short hatchStyle = this.primitive.HatchStyle;
					hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
				}
				return hatchPitch;
			}
			set
			{
				if ((double)this.primitive.HatchPitch != (double)value && value >= 0.1f)
				{
					base.Backup();
					this.primitive.HatchPitch = value;
					this.primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
				}
			}
		}

		/// <summary>
		/// A stored zero reads as 1, and the setter ignores 0, so zero can't be written back
		/// through this property.
		/// </summary>
		public override short HatchWidth
		{
			get
			{
				short hatchWidth = this.primitive.HatchWidth;
				if (hatchWidth == 0)
				{
					return 1;
				}
				return hatchWidth;
			}
			set
			{
				if (this.primitive.HatchWidth != value && value != 0)
				{
					base.Backup();
					this.primitive.HatchWidth = value;
				}
			}
		}

		public override PaintFlags Paint
		{
			get
			{
				return this.primitive.Paint;
			}
			set
			{
				if (this.primitive.Paint != value)
				{
					base.Backup();
					this.primitive.Paint = value;
				}
			}
		}

		public override uint CGColor
		{
			get
			{
				return this.primitive.CGColor;
			}
			set
			{
				if (this.primitive.CGColor != value)
				{
					base.Backup();
					this.primitive.CGColor = value;
				}
			}
		}

		public bool HideShapeOfUpper
		{
			 get
			{
				return this.primitive.HideShapeOfUpper;
			}
			 set
			{
				if (this.HideShapeOfUpper != value)
				{
					base.Backup();
					this.primitive.HideShapeOfUpper = value;
				}
			}
		}

		public bool HideShapeOfLower
		{
			 get
			{
				return this.primitive.HideShapeOfLower;
			}
			 set
			{
				if (this.HideShapeOfLower != value)
				{
					base.Backup();
					this.primitive.HideShapeOfLower = value;
				}
			}
		}

		/// <summary>
		/// Each width, height, round and straight setter first rounds with Calc.RoundEntity. A
		/// value that rounds to the current one therefore triggers no backup.
		/// </summary>
		public double WidthOfLower
		{
			get
			{
				return this.primitive.ShapeOfLower.Width;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.ShapeOfLower.Width != value)
				{
					base.Backup();
					this.primitive.ShapeOfLower.Width = value;
				}
			}
		}

		public double WidthOfUpper
		{
			get
			{
				return this.primitive.ShapeOfUpper.Width;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.ShapeOfUpper.Width != value)
				{
					base.Backup();
					this.primitive.ShapeOfUpper.Width = value;
				}
			}
		}

		public double HeightOfLower
		{
			get
			{
				return this.primitive.ShapeOfLower.Height;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.ShapeOfLower.Height != value)
				{
					base.Backup();
					this.primitive.ShapeOfLower.Height = value;
				}
			}
		}

		public double HeightOfUpper
		{
			get
			{
				return this.primitive.ShapeOfUpper.Height;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.ShapeOfUpper.Height != value)
				{
					base.Backup();
					this.primitive.ShapeOfUpper.Height = value;
				}
			}
		}

		public double RoundOfLower
		{
			get
			{
				return this.primitive.RoundOfLower;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.RoundOfLower != value)
				{
					base.Backup();
					this.primitive.RoundOfLower = value;
				}
			}
		}

		public double RoundOfUpper
		{
			get
			{
				return this.primitive.RoundOfUpper;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.RoundOfUpper != value)
				{
					base.Backup();
					this.primitive.RoundOfUpper = value;
				}
			}
		}

		public double StraightOfLower
		{
			get
			{
				return this.primitive.StraightOfLower;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.StraightOfLower != value)
				{
					base.Backup();
					this.primitive.StraightOfLower = value;
				}
			}
		}

		public double StraightOfUpper
		{
			get
			{
				return this.primitive.StraightOfUpper;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.StraightOfUpper != value)
				{
					base.Backup();
					this.primitive.StraightOfUpper = value;
				}
			}
		}

		/// <summary>
		/// The solid type flag is stored on the primitive; SetParameter parses it by enum name.
		/// </summary>
		public ValleLia.Primitives.RoundedRectangleSolid.SolidTypeFlag SolidType
		{
			get
			{
				return this.primitive.SolidType;
			}
			set
			{
				if (this.primitive.SolidType != value)
				{
					base.Backup();
					this.primitive.SolidType = value;
				}
			}
		}

		/// <summary>
		/// The getter asks the floor settings for BasePoint.Z relative to the base floor. The
		/// setter adds the floor level when GetFloorLevel returns a non-negative result, otherwise
		/// it uses the value as an absolute Z. For example, a level of 3000 and a value of 500 give
		/// Z 3500. The new point goes through BasePoint, so X and Y are kept and the arrange base
		/// rules apply.
		/// </summary>
		public double FloorHeight
		{
			get
			{
				return base.FloorHeightSetting.GetReviceHeightFromFloor(this.BasePoint.Z, this.BaseFloorName);
			}
			set
			{
				if (this.FloorHeight != value)
				{
					base.Backup();
					double floorLevel = 0.0;
					if (base.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref floorLevel) >= 0)
					{
						value = floorLevel + value;
					}
					this.BasePoint = new Math.Point(this.BasePoint.X, this.BasePoint.Y, value);
				}
			}
		}

		/// <summary>
		/// A null field means the current floor of the settings is used. The setter compares
		/// against the raw field, so assigning the current floor's name stores it explicitly and
		/// fixes it from then on.
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				if (this.baseFloorName == null)
				{
					return base.FloorHeightSetting.CurrentFloorName;
				}
				return this.baseFloorName;
			}
			set
			{
				if (this.baseFloorName != value)
				{
					base.Backup();
					this.baseFloorName = value;
				}
			}
		}

		/// <summary>
		/// Chooses which shape's center acts as the base point: 1 selects the upper shape, and any
		/// other value selects the lower.
		/// </summary>
		public int ArrangeBaseID
		{
			get
			{
				return this.arrangeBaseID;
			}
			set
			{
				if (this.arrangeBaseID != value)
				{
					base.Backup();
					this.arrangeBaseID = value;
				}
			}
		}

		/// <summary>
		/// The getter returns the upper center for ID 1 and the lower center otherwise. The setter
		/// always writes the lower shape's center. For ID 1 it subtracts the upper-minus-lower
		/// offset first. For example, with lower (0,0,0), upper (0,0,100) and value (10,0,200), the
		/// lower center is set to (10,0,100).
		/// </summary>
		public Math.Point ArrangeBasePoint
		{
			get
			{
				int arrangeBaseID = this.ArrangeBaseID;
				if (arrangeBaseID == 0)
				{
					return this.CenterPointOfLower;
				}
				if (arrangeBaseID != 1)
				{
					return this.CenterPointOfLower;
				}
				return this.CenterPointOfUpper;
			}
			set
			{
				if (this.ArrangeBasePoint != value)
				{
					base.Backup();
					if (this.ArrangeBaseID == 1)
					{
						Math.Point point = this.CenterPointOfLower;
						Math.Point point2 = this.CenterPointOfUpper - point;
						this.primitive.ShapeOfLower.Center = value - point2;
						return;
					}
					this.primitive.ShapeOfLower.Center = value;
				}
			}
		}

		/// <summary>
		/// Routed through ArrangeBasePoint so moving the base point honors ArrangeBaseID.
		/// </summary>
		public override Math.Point BasePoint
		{
			get
			{
				return this.ArrangeBasePoint;
			}
			set
			{
				if (this.BasePoint != value)
				{
					base.Backup();
					this.ArrangeBasePoint = value;
				}
			}
		}

		/// <summary>
		/// Writes the lower shape's center directly, without the ArrangeBaseID offset used by
		/// ArrangeBasePoint.
		/// </summary>
		public Math.Point CenterPointOfLower
		{
			get
			{
				return this.primitive.ShapeOfLower.Center;
			}
			set
			{
				if (this.primitive.ShapeOfLower.Center != value)
				{
					base.Backup();
					this.primitive.ShapeOfLower.Center = value;
				}
			}
		}

		public Math.Point CenterPointOfUpper
		{
			get
			{
				return this.primitive.ShapeOfUpper.Center;
			}
			set
			{
				if (this.primitive.ShapeOfUpper.Center != value)
				{
					base.Backup();
					this.primitive.ShapeOfUpper.Center = value;
				}
			}
		}

		/// <summary>
		/// Fixed type identifier string for this entity kind.
		/// </summary>
		public override string EntityType
		{
			get
			{
				return "General.RoundedRectangleSolid.RoundedRectangleSolid";
			}
		}

		/// <summary>
		/// Formats the raw floor name field followed by the truncated floor height. Non-negative
		/// heights get an explicit plus, and negative ones carry their own minus. For example, a
		/// name of F1 with 250.7 gives F1+250, and with -30.5 gives F1-30. A null field formats as
		/// empty.
		/// </summary>
		public override string ToolTipMessage
		{
			get
			{
				if (this.FloorHeight >= 0.0)
				{
					return string.Format("{0:G}+{1:D}", this.baseFloorName, (int)this.FloorHeight);
				}
				return string.Format("{0:G}{1:D}", this.baseFloorName, (int)this.FloorHeight);
			}
		}

		/// <summary>
		/// Builds a fresh entity, which creates its own primitive, then fills it through Copy.
		/// </summary>
		public override DbEntity Clone()
		{
			RoundedRectangleSolid roundedRectangleSolid = new RoundedRectangleSolid();
			roundedRectangleSolid.Copy(this);
			return roundedRectangleSolid;
		}

		/// <summary>
		/// Base state is always copied. The primitive and the two fields are copied only when the
		/// source is also a RoundedRectangleSolid. The raw baseFloorName is copied, so a null that
		/// falls back to the current floor stays null.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			RoundedRectangleSolid roundedRectangleSolid = sourceEntity as RoundedRectangleSolid;
			if (roundedRectangleSolid != null)
			{
				this.primitive.Copy(roundedRectangleSolid.primitive);
				this.baseFloorName = roundedRectangleSolid.baseFloorName;
				this.arrangeBaseID = roundedRectangleSolid.arrangeBaseID;
			}
		}

		/// <summary>
		/// Reads base data, then the primitive with an empty key prefix, then the two keys. The
		/// keys and order must match Write.
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			this.primitive.Read(reader, "");
			reader.ReadString("BaseFloorName", ref this.baseFloorName);
			reader.ReadInt32("ArrangeBaseID", ref this.arrangeBaseID);
		}

		/// <summary>
		/// Mirror of Read: base, primitive with an empty prefix, then BaseFloorName and
		/// ArrangeBaseID.
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			this.primitive.Write(writer, "");
			writer.WriteString("BaseFloorName", this.baseFloorName);
			writer.WriteInt32("ArrangeBaseID", this.arrangeBaseID);
		}

		/// <summary>
		/// The base class answers first. Otherwise the name is normalized with GetParameterName and
		/// matched. An unrecognized name still returns true with value left unchanged. FloorHeight
		/// is rounded before formatting, and the parameter name ArrangeBaseOfBend reports
		/// ArrangeBaseID.
		/// </summary>
		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value))
			{
				return true;
			}
			string parameterName = StringConvert.GetParameterName(name);
			if (parameterName == "Normal")
			{
				value = this.Normal.ToString();
			}
			else if (parameterName == "Vector")
			{
				value = this.Vector.ToString();
			}
			else if (parameterName == "YVector")
			{
				value = this.YVector.ToString();
			}
			else if (parameterName == "PenColor")
			{
				value = this.PenColor.ToString();
			}
			else if (parameterName == "PenWidth")
			{
				value = this.PenWidth.ToString();
			}
			else if (parameterName == "PenPattern")
			{
				value = this.PenPattern.ToString();
			}
			else if (parameterName == "HatchStyleType")
			{
				value = this.HatchStyleType.ToString();
			}
			else if (parameterName == "HatchPitch")
			{
				value = this.HatchPitch.ToString();
			}
			else if (parameterName == "HatchWidth")
			{
				value = this.HatchWidth.ToString();
			}
			else if (parameterName == "Paint")
			{
				value = this.Paint.ToString();
			}
			else if (parameterName == "CGColor")
			{
				value = this.CGColor.ToString();
			}
			else if (parameterName == "WidthOfUpper")
			{
				value = this.WidthOfUpper.ToString();
			}
			else if (parameterName == "WidthOfLower")
			{
				value = this.WidthOfLower.ToString();
			}
			else if (parameterName == "HeightOfUpper")
			{
				value = this.HeightOfUpper.ToString();
			}
			else if (parameterName == "HeightOfLower")
			{
				value = this.HeightOfLower.ToString();
			}
			else if (parameterName == "RoundOfLower")
			{
				value = this.RoundOfLower.ToString();
			}
			else if (parameterName == "RoundOfUpper")
			{
				value = this.RoundOfUpper.ToString();
			}
			else if (parameterName == "StraightOfLower")
			{
				value = this.StraightOfLower.ToString();
			}
			else if (parameterName == "StraightOfUpper")
			{
				value = this.StraightOfUpper.ToString();
			}
			else if (parameterName == "SolidType")
			{
				value = this.SolidType.ToString();
			}
			else if (parameterName == "HideShapeOfUpper")
			{
				value = this.HideShapeOfUpper.ToString();
			}
			else if (parameterName == "HideShapeOfLower")
			{
				value = this.HideShapeOfLower.ToString();
			}
			else if (parameterName == "FloorHeight")
			{
				value = Calc.RoundEntity(this.FloorHeight).ToString();
			}
			else if (parameterName == "BaseFloorName")
			{
				value = this.BaseFloorName;
			}
			else if (parameterName == "ArrangeBaseOfBend")
			{
				value = this.ArrangeBaseID.ToString();
			}
			else if (parameterName == "BasePoint")
			{
				value = this.BasePoint.ToString();
			}
			return true;
		}

		/// <summary>
		/// Unlike GetParameter, the raw name is matched without normalization, and unrecognized
		/// names return false. Values go through the properties, so rounding, hatch resolution and
		/// Backup apply. BasePoint text is parsed with Math.Point.Parse.
		/// </summary>
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value))
			{
				return true;
			}
			if (name == "PenColor")
			{
				this.PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				this.PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				this.PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyleType")
			{
				this.HatchStyleType = StringConvert.ToInt16(value);
			}
			else if (name == "HatchPitch")
			{
				this.HatchPitch = StringConvert.ToSingle(value);
			}
			else if (name == "HatchWidth")
			{
				this.HatchWidth = StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
				this.Paint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				this.CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "WidthOfUpper")
			{
				this.WidthOfUpper = StringConvert.ToDouble(value);
			}
			else if (name == "WidthOfLower")
			{
				this.WidthOfLower = StringConvert.ToDouble(value);
			}
			else if (name == "HeightOfUpper")
			{
				this.HeightOfUpper = StringConvert.ToDouble(value);
			}
			else if (name == "HeightOfLower")
			{
				this.HeightOfLower = StringConvert.ToDouble(value);
			}
			else if (name == "RoundOfLower")
			{
				this.RoundOfLower = StringConvert.ToDouble(value);
			}
			else if (name == "RoundOfUpper")
			{
				this.RoundOfUpper = StringConvert.ToDouble(value);
			}
			else if (name == "StraightOfLower")
			{
				this.StraightOfLower = StringConvert.ToDouble(value);
			}
			else if (name == "StraightOfUpper")
			{
				this.StraightOfUpper = StringConvert.ToDouble(value);
			}
			else if (name == "SolidType")
			{
				this.SolidType = StringConvert.ToEnum<ValleLia.Primitives.RoundedRectangleSolid.SolidTypeFlag>(value);
			}
			else if (name == "HideShapeOfUpper")
			{
				this.HideShapeOfUpper = StringConvert.ToBoolean(value);
			}
			else if (name == "HideShapeOfLower")
			{
				this.HideShapeOfLower = StringConvert.ToBoolean(value);
			}
			else
			{
				if (name == "FloorHeight")
				{
					this.FloorHeight = StringConvert.ToDouble(value);
					return true;
				}
				if (name == "BaseFloorName")
				{
					this.BaseFloorName = value;
				}
				else
				{
					if (name == "ArrangeBaseOfBend")
					{
						this.ArrangeBaseID = StringConvert.ToInt32(value);
						return true;
					}
					if (!(name == "BasePoint"))
					{
						return false;
					}
					Math.Point basePoint = Math.Point.Parse(value);
					this.BasePoint = basePoint;
				}
			}
			return true;
		}

	   /// <summary>
	   /// Performs no validation and adds nothing to errs.
	   /// </summary>
	   public override bool CheckParameters(StringCollection errs)
	   {
		   return true;
	   }

		/// <summary>
		/// Appends the eight Design style IDs to the base list; GetPropertyIDs adds the same eight.
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			StringCollection parameterNamesOfParameterLink = base.GetParameterNamesOfParameterLink();
			parameterNamesOfParameterLink.Add("Design.PenColor");
			parameterNamesOfParameterLink.Add("Design.PenWidth");
			parameterNamesOfParameterLink.Add("Design.PenPattern");
			parameterNamesOfParameterLink.Add("Design.HatchStyleType");
			parameterNamesOfParameterLink.Add("Design.HatchPitch");
			parameterNamesOfParameterLink.Add("Design.HatchWidth");
			parameterNamesOfParameterLink.Add("Design.Paint");
			parameterNamesOfParameterLink.Add("Design.CGColor");
			return parameterNamesOfParameterLink;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection propertyIDs = base.GetPropertyIDs(arg);
			propertyIDs.Add("Design.PenColor");
			propertyIDs.Add("Design.PenWidth");
			propertyIDs.Add("Design.PenPattern");
			propertyIDs.Add("Design.HatchStyleType");
			propertyIDs.Add("Design.HatchPitch");
			propertyIDs.Add("Design.HatchWidth");
			propertyIDs.Add("Design.Paint");
			propertyIDs.Add("Design.CGColor");
			return propertyIDs;
		}

		/// <summary>
		/// A base state other than None takes precedence. Pitch and width become read-only when
		/// HatchStyleType is zero or negative. IDs not listed here return the base's None.
		/// </summary>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState propertyState = base.GetPropertyState(propertyID);
			if (propertyState != DbEntity.PropertyState.None)
			{
				return propertyState;
			}
			if (propertyID == "Design.PenColor")
			{
				return DbEntity.PropertyState.Normal;
			}
			if (propertyID == "Design.PenWidth")
			{
				return DbEntity.PropertyState.Normal;
			}
			if (propertyID == "Design.PenPattern")
			{
				return DbEntity.PropertyState.Normal;
			}
			if (propertyID == "Design.HatchStyleType")
			{
				return DbEntity.PropertyState.Normal;
			}
			if (propertyID == "Design.HatchPitch")
			{
				if (this.HatchStyleType <= 0)
				{
					return DbEntity.PropertyState.ReadOnly;
				}
				return DbEntity.PropertyState.Normal;
			}
			else
			{
				if (propertyID == "Design.HatchWidth")
				{
					if (this.HatchStyleType <= 0)
					{
						return DbEntity.PropertyState.ReadOnly;
					}
					return DbEntity.PropertyState.Normal;
				}
				if (propertyID == "Design.Paint")
				{
					return DbEntity.PropertyState.Normal;
				}
				if (!(propertyID == "Design.CGColor"))
				{
					return propertyState;
				}
				return DbEntity.PropertyState.Normal;
			}
		}

		/// <summary>
		/// A null basic draw entity means nothing is drawn. In check mode a clone of the primitive
		/// is given the check color, so the entity's own pen color is left as stored.
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}
			if (base.CheckMode)
			{
				ValleLia.Primitives.Primitive primitive = this.primitive.Clone();
				Color color = base.GetDisplayCheckColor();
				primitive.SetPenColor(color);
				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			else
			{
				this.primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			return drawEntity;
		}

		/// <summary>
		/// Returns an empty point set, so this entity offers no search points.
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			return new SearchPoints();
		}

		/// <summary>
		/// Adds a near-point tracker named CenterPointOfLower on the lower center along Normal, a
		/// rotate tracker at BasePoint angled from Normal and Vector, and a move tracker at
		/// BasePoint.
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();
			trackers.Add(base.CreateModifyNearPointTracker(drawingSurface, "CenterPointOfLower", this.CenterPointOfLower, this.CenterPointOfLower, this.Normal));
			trackers.Add(base.CreateRotateTracker(drawingSurface, this.BasePoint, base.GetRotateTrackerAngle(this.Normal, this.Vector, null)));
			trackers.Add(base.CreateMoveTracker(drawingSurface, this.BasePoint));
			return trackers;
		}

		/// <summary>
		/// Returns null when the base declines, otherwise adds the primitive's hidden-line items.
		/// </summary>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, gap);
			if (hiddenEntity == null)
			{
				return null;
			}
			this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			return hiddenEntity;
		}

		/// <summary>
		/// Works like CreateDrawEntity, but check mode recolors the clone's CG color. The document
		/// settings are cast to ShadingCreateSettings, so any other settings type throws
		/// InvalidCastException.
		/// </summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
			{
				return null;
			}
			if (base.CheckMode)
			{
				ValleLia.Primitives.Primitive primitive = this.primitive.Clone();
				Color color = base.GetDisplayCheckColor();
				primitive.SetCGColor(color);
				primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			else
			{
				this.primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			return shadingEntity;
		}

		public override Box GetBoundingBox()
		{
			return this.primitive.GetBoundingBox();
		}

		/// <summary>
		/// The clip test uses only BasePoint, so the entity counts as inside when that point is,
		/// whatever its extent.
		/// </summary>
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			return clipBox.Intersects(this.BasePoint);
		}

		/// <summary>
		/// Translates the whole primitive by the move vector after backing up.
		/// </summary>
		public virtual void Move(MoveArg arg)
		{
			base.Backup();
			this.primitive.Move(arg.MoveVector);
		}

		/// <summary>
		/// Translates to the origin, rotates, then translates back, so the rotation is about
		/// arg.BasePoint rather than the origin. Scale and Reverse use the same sandwich.
		/// </summary>
		public virtual void Rotate(RotateArg arg)
		{
			base.Backup();
			Math.Point point = -arg.BasePoint;
			this.primitive.Move(point);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
		}

		public virtual void Scale(ScaleArg arg)
		{
			base.Backup();
			Math.Point point = -arg.BasePoint;
			this.primitive.Move(point);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
		}

		public virtual void Reverse(ReverseArg arg)
		{
			base.Backup();
			Math.Point point = -arg.BasePoint;
			this.primitive.Move(point);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
		}

		/// <summary>
		/// Reports success without doing any measurement.
		/// </summary>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			return true;
		}

		/// <summary>
		/// A one-element list holding the result of primitive.Clone(), not the stored primitive
		/// itself.
		/// </summary>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitiveList = new PrimitiveList();
			primitiveList.Add(this.primitive.Clone());
			return primitiveList;
		}

		/// <summary>
		/// In on-line mode the lower center moves Value units along Normal. For example, Normal
		/// (0,0,1) with Value 50 adds 50 to Z. Otherwise it moves by arg.Vector. Both paths use the
		/// CenterPointOfLower setter, so Backup runs only on an actual change.
		/// </summary>
		public virtual void ModifyNearPoint(ModifyNearPointArg arg)
		{
			if (arg.ModifyOnLineMode)
			{
				Math.Point point = this.Normal * arg.Value;
				this.CenterPointOfLower = this.CenterPointOfLower + point;
				return;
			}
			this.CenterPointOfLower = this.CenterPointOfLower + arg.Vector;
		}

		/// <summary>
		/// Has no effect on this entity; ModifyAngle is likewise empty.
		/// </summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
		}

		public virtual void ModifyAngle(ModifyAngleArg arg)
		{
		}

		/// <summary>
		/// Hidden-line flags stored on the primitive; they back up on change.
		/// </summary>
		public virtual ushort PrimitiveHL_Flags
		{
			 get
			{
				return this.primitive.HL_Flags;
			}
			 set
			{
				if (this.PrimitiveHL_Flags != value)
				{
					base.Backup();
					this.primitive.HL_Flags = value;
				}
			}
		}

		public virtual ShadingSettings.AlphaTypes ShadingAlphaType
		{
			 get
			{
				return this.primitive.ShadingAlphaType;
			}
			 set
			{
				if (this.primitive.ShadingAlphaType != value)
				{
					base.Backup();
					this.primitive.ShadingAlphaType = value;
				}
			}
		}

		/// <summary>
		/// Holds both shapes and all style values. It is created in the constructor and only ever
		/// filled in place.
		/// </summary>
		private ValleLia.Primitives.RoundedRectangleSolid primitive;

		/// <summary>
		/// Null means the current floor from the floor settings is used; Copy, Read and Write
		/// handle the raw value.
		/// </summary>
		private string baseFloorName;

		/// <summary>
		/// 1 selects the upper shape's center as the base point; any other value selects the lower.
		/// </summary>
		private int arrangeBaseID;
	}
}
