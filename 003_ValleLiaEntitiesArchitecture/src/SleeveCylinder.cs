/*
 * Models a cylindrical sleeve entity whose geometry lives in one Cylinder primitive: the lower
 * circle holds the centre, the axis Normal, the in-plane Vector and the radius, and the cylinder
 * Depth is the sleeve length. Properties translate between that primitive and sleeve terms such as
 * base point, floor-relative heights, nominal size and flange size. Each setter calls Backup()
 * before a real change, and any change of position, orientation or size also drops the
 * non-serialized purpose cache. Purpose text comes from one of three modes: Auto reads that cache,
 * which is built on demand through the database's document; Manual resolves a stored purpose
 * entity id; Free returns stored strings. Drawing, hidden-line, shading, export, IFC and CEQ
 * output all start from the same cylinder, adding a flange cylinder for RealPipe2 and an optional
 * extended centre line.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Box = ValleLia.Math.Box;
using Circle = ValleLia.Math.Circle;
using Cylinder = ValleLia.Primitives.Cylinder;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// A sleeve entity held in one Cylinder primitive plus sizing, numbering and purpose fields.
	/// isVertical changes which end BasePoint names, so length edits keep that end fixed. Geometry
	/// edits clear cachePurposeInfo, so the Auto purpose and the passed-route set are rebuilt the
	/// next time they are read.
	/// </summary>
	[Serializable]
	public class SleeveCylinder : ArchitectureEntity, IMove, IRotate, IScale, IReverse, IMeasure, ICreatePrimitiveList, IModifyOnAxis, IModifyRadiusOfCircle, ISleeve, IRoute, IRouteInfomation, IFrameRoute, IBaseFloorName, IDordeNoExport
	{
		/// <summary>
		/// Chooses where purpose text comes from. Auto reads cachePurposeInfo. Manual resolves
		/// ManualPurposeID to an IPurpose entity, or uses the stored keys when the id is 0. Free
		/// returns freePurposeKind, freePurposeGroup and freePurpose. Read maps files that carry
		/// only a boolean flag onto Auto or Manual.
		/// </summary>
		public enum PurposeManualInfo
		{
			Auto,
			Manual,
			Free
		}

		/// <summary>
		/// Holds one Auto-mode purpose result. CreateCachePurposeData fills every field through ref
		/// arguments. PassedRouteEntities is created together with the holder, so callers get a
		/// non-null dictionary whenever a cache exists.
		/// </summary>
		private class CachePurposeInfo
		{
			private DbEntitiesDictionary passedRouteEntities = new DbEntitiesDictionary();

			public string Kind;

			public string GroupName;

			public string Name;

			public uint PurposeIDKey;

			public string PurposeKindKey;

			public string PurposeGroupKey;

			public string PurposeKey;

			public DbEntitiesDictionary PassedRouteEntities => passedRouteEntities;
		}

		/// <summary>
		/// The only store of geometry. ShapeOfLower supplies the centre, Normal (the axis), Vector
		/// and radius, and Depth is the length along Normal. Every far-end value is read back
		/// through ShapeOfUpper.
		/// </summary>
		private Cylinder primitive;

		/// <summary>
		/// When false, BasePoint is the lower-circle centre. When true, it is the centre reached by
		/// going Length along Normal, and Length edits then move the lower end instead of that
		/// point.
		/// </summary>
		private bool isVertical;

		private SleeveTypeCylinder sleeveType;

		/// <summary>
		/// The nominal size used in labels, totals and CEQ output. It is kept apart from the outer
		/// diameter (twice the lower radius) and is only tied to it by SetParameter,
		/// ModifyRadiusOfCircle and the fallback in Read.
		/// </summary>
		private double sleeveNominalDiameterSize;

		/// <summary>
		/// FormatedSleeveNumber joins this number with the optional prefix and suffix. The tooltip
		/// shows the formatted number only when the number is positive.
		/// </summary>
		private int sleeveNumber;

		private string sleeveNumberPrefix;

		private string sleeveNumberSuffix;

		/// <summary>
		/// The flange radius is added to the outer radius, and the flange thickness becomes the
		/// depth of the flange cylinder. Both are used only by ShapeOfTuba, which builds that
		/// cylinder for RealPipe2 alone.
		/// </summary>
		private double tubaRadiusOffset;

		private double tubaThickness;

		private bool isSupport;

		private string baseFloorName;

		/// <summary>
		/// The purpose mode. The PurposeManual setter copies or seeds the manual and free fields
		/// before it stores a new mode, because those getters depend on the mode still in force.
		/// </summary>
		private PurposeManualInfo purposeManual;

		/// <summary>
		/// The id of a purpose entity, looked up with FindEntity. 0 means no entity, and the manual
		/// key getters then fall back to manualPurposeKindKey and manualPurposeGroupKey.
		/// </summary>
		private uint manualPurposeID;

		private string manualPurposeKindKey;

		private string manualPurposeGroupKey;

		/// <summary>
		/// Free-mode purpose text. The getters only return it while the mode is Free and the string
		/// is non-empty; otherwise they return the "未定" placeholder.
		/// </summary>
		private string freePurposeKind;

		private string freePurposeGroup;

		private string freePurpose;

		/// <summary>
		/// Auto-mode purpose cache. It is not serialized and Copy does not touch it, so a loaded or
		/// cloned sleeve starts with null. Null means either not built yet or the last build
		/// failed.
		/// </summary>
		[NonSerialized]
		private CachePurposeInfo cachePurposeInfo;

		/// <summary>
		/// A new sleeve starts with a default Cylinder, a flange offset of 50 and a flange
		/// thickness of 6. Every other field keeps its default value.
		/// </summary>
		public SleeveCylinder()
		{
			primitive = new Cylinder();
			tubaRadiusOffset = 50.0;
			tubaThickness = 6.0;
		}

		/// <summary>
		/// The sleeve axis, taken from the lower circle. Setting an equal value does nothing. Any
		/// other value clears the purpose cache and calls Backup before the circle changes.
		/// </summary>
		public Point Normal
		{
			get
			{
				return primitive.ShapeOfLower.Normal;
			}
			set
			{
				if (Normal != value)
				{
					ClearCachePurposeData();
					Backup();
					primitive.ShapeOfLower.Normal = value;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The in-plane reference direction of the lower circle. CreateTrackers uses it for the
		/// left and right radius handles, and CEQ export writes it as the vector field.
		/// </summary>
		public Point Vector
		{
			get
			{
				return primitive.ShapeOfLower.Vector;
			}
			set
			{
				if (Vector != value)
				{
					ClearCachePurposeData();
					Backup();
					primitive.ShapeOfLower.Vector = value;
				}
				GC.KeepAlive(this);
			}
		}

		public Point YVector
		{
			get
			{
				Point result = primitive.ShapeOfLower.YVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Returns the angle between Normal and the axis's horizontal heading. A unit circle lying
		/// in the horizontal XY plane is placed at the lower centre, and the upper centre is
		/// projected onto it. The direction from the lower centre to that projection, made a unit
		/// vector, is then compared with Normal. For a level sleeve the two match and the angle is
		/// 0. IntervalFromTop and IntervalFromBottom feed this value to Angle.ToRadian.
		/// </summary>
		public double Angle
		{
			get
			{
				double result = 0.0;
				Circle circle = new Circle();
				circle.Radius = 1.0;
				circle.Center = primitive.ShapeOfLower.Center;
				circle.Vector = Point.XVector;
				circle.Normal = Point.ZVector;
				Circle shapeOfUpper = primitive.ShapeOfUpper;
				Point point = circle.Project(shapeOfUpper.Center);
				Point normal = Normal;
				Point direction = point - circle.Center;
				result = Point.Angle(direction.UnitVector(), normal);
				GC.KeepAlive(this);
				return result;
			}
		}

		public override short PenColor
		{
			get
			{
				return primitive.PenColor;
			}
			set
			{
				if (primitive.PenColor != value)
				{
					Backup();
					primitive.PenColor = value;
				}
			}
		}

		public override short PenWidth
		{
			get
			{
				return primitive.PenWidth;
			}
			set
			{
				if (primitive.PenWidth != value)
				{
					Backup();
					primitive.PenWidth = value;
				}
			}
		}

		public override short PenPattern
		{
			get
			{
				return primitive.PenPattern;
			}
			set
			{
				if (primitive.PenPattern != value)
				{
					Backup();
					primitive.PenPattern = value;
				}
			}
		}

		/// <summary>
		/// Changing the style also replaces the pitch with the style table's pitch for the new id,
		/// so a custom pitch is lost.
		/// </summary>
		public override short HatchStyle
		{
			get
			{
				return primitive.HatchStyle;
			}
			set
			{
				if (primitive.HatchStyle != value)
				{
					Backup();
					primitive.HatchStyle = value;
					primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The getter maps the stored style id to its type. The setter picks the style id nearest
		/// the requested type at the current HatchPitch. The pitch is refilled from the table only
		/// when that id is positive and the stored pitch is below 0.1, the value HatchPitch treats
		/// as unset.
		/// </summary>
		public override short HatchStyleType
		{
			get
			{
				short result = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				short nearID = Application.HatchStyles.GetNearID(value, HatchPitch);
				if (primitive.HatchStyle != nearID)
				{
					Backup();
					primitive.HatchStyle = nearID;
					Cylinder cylinder = primitive;
					short hatchStyle = cylinder.HatchStyle;
					if (hatchStyle > 0 && cylinder.HatchPitch < 0.1f)
					{
						float hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
						primitive.HatchPitch = hatchPitch;
					}
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// A stored pitch below 0.1 counts as unset, and the getter then returns the table pitch of
		/// the current style. For example, a stored pitch of 0 with a style whose table pitch is
		/// 2.5 reads as 2.5.
		/// </summary>
		public override float HatchPitch
		{
			get
			{
				Cylinder cylinder = primitive;
				float storedPitch = cylinder.HatchPitch;
				if (storedPitch < 0.1f)
				{
					short hatchStyle = cylinder.HatchStyle;
					storedPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
				}
				GC.KeepAlive(this);
				return storedPitch;
			}
			set
			{
				// Values below 0.1 are ignored. Once a new pitch is stored, the style id is
				// re-chosen as the nearest match for the current type at that pitch.
				// HatchStyleType still reads the old id at that moment, so the type itself is
				// kept.
				if ((double)primitive.HatchPitch != (double)value && !(value < 0.1f))
				{
					Backup();
					primitive.HatchPitch = value;
					primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// A stored width of 0 reads as 1, and the setter ignores 0. A width of 0 therefore can
		/// never be set through this property.
		/// </summary>
		public override short HatchWidth
		{
			get
			{
				short storedWidth = primitive.HatchWidth;
				if (storedWidth == 0)
				{
					storedWidth = 1;
				}
				return storedWidth;
			}
			set
			{
				if (primitive.HatchWidth != value && value != 0)
				{
					Backup();
					primitive.HatchWidth = value;
				}
			}
		}

		public override PaintFlags Paint
		{
			get
			{
				PaintFlags paint = primitive.Paint;
				GC.KeepAlive(this);
				return paint;
			}
			set
			{
				if (primitive.Paint != value)
				{
					Backup();
					primitive.Paint = value;
				}
				GC.KeepAlive(this);
			}
		}

		public override uint CGColor
		{
			get
			{
				return primitive.CGColor;
			}
			set
			{
				if (primitive.CGColor != value)
				{
					Backup();
					primitive.CGColor = value;
				}
			}
		}

		public virtual bool IsVertical
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return isVertical;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				isVertical = value;
			}
		}

		/// <summary>
		/// The value is rounded with Calc.RoundEntity first. A result within Calc.IsNearValue of
		/// the current size is ignored, with no Backup.
		/// </summary>
		public double SleeveNominalDiameterSize
		{
			get
			{
				return sleeveNominalDiameterSize;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (Calc.IsNearValue(value, sleeveNominalDiameterSize))
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				sleeveNominalDiameterSize = value;
			}
		}

		/// <summary>
		/// The getter doubles the lower radius. The setter rounds the value, compares it exactly
		/// and stores half as the radius, so 165.2 becomes a radius of 82.6. The nominal size is
		/// not changed here.
		/// </summary>
		public double DiameterOutSide
		{
			get
			{
				return primitive.ShapeOfLower.Radius * 2.0;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (primitive.ShapeOfLower.Radius * 2.0 != value)
				{
					ClearCachePurposeData();
					Backup();
					primitive.ShapeOfLower.Radius = value * 0.5;
				}
			}
		}

		/// <summary>
		/// The length is the cylinder Depth along Normal, rounded on set. A level (non-vertical)
		/// sleeve keeps its lower centre and extends the far end. A vertical sleeve keeps BasePoint
		/// fixed and moves the lower end.
		/// </summary>
		public double Length
		{
			get
			{
				return primitive.Depth;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (primitive.Depth != value)
				{
					ClearCachePurposeData();
					Backup();
					if (IsVertical)
					{
						// Moves the base point back by the growth. BasePoint's setter subtracts
						// Normal times the still-old Depth, so the lower centre ends at oldBase
						// minus Normal times the new value. For example, with Normal up, lower Z 0
						// and length 200 set to 300, the base stays at Z 200 and the lower centre
						// goes to Z -100. Depth must be assigned after this step, or BasePoint
						// would be read with the new length.
						Point offset = Normal * (value - primitive.Depth);
						Point basePoint = BasePoint;
						basePoint -= offset;
						BasePoint = basePoint;
					}
					primitive.Depth = value;
				}
			}
		}

		/// <summary>
		/// A floor-relative height of BasePoint.Z, converted by FloorHeightSetting against
		/// BaseFloorName. The setter applies the difference between the requested and the current
		/// value to the lower centre's Z. For example, reading 1200 and setting 1500 raises Z by
		/// 300.
		/// </summary>
		public double Height
		{
			get
			{
				Point basePoint = BasePoint;
				double result = FloorHeightSetting.GetReviceHeightFromFloor(basePoint.Z, BaseFloorName);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				value = Calc.RoundEntity(value);
				ClearCachePurposeData();
				Backup();
				Cylinder cylinder = primitive;
				double deltaZ = value - Height;
				primitive.ShapeOfLower.Center.Z = cylinder.ShapeOfLower.Center.Z + deltaZ;
			}
		}

		/// <summary>
		/// The top of the pipe relative to the floor. The higher end-centre Z is raised by
		/// |cos(Angle)| times the outer radius. For a level sleeve with radius 50 at Z 3000, 3050
		/// is converted. The setter shifts the lower centre's Z by requested minus current, like
		/// Height does.
		/// </summary>
		public double IntervalFromTop
		{
			get
			{
				Circle shapeOfUpper = primitive.ShapeOfUpper;
				double topZ = System.Math.Max(primitive.ShapeOfLower.Center.Z, shapeOfUpper.Center.Z);
				double outerRadius = DiameterOutSide * 0.5;
				double offset = System.Math.Abs(System.Math.Cos(ValleLia.Math.Angle.ToRadian(Angle))) * outerRadius;
				double result = FloorHeightSetting.GetReviceHeightFromFloor(offset + topZ, BaseFloorName);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				value = Calc.RoundEntity(value);
				ClearCachePurposeData();
				Backup();
				Cylinder cylinder = primitive;
				double deltaZ = value - IntervalFromTop;
				primitive.ShapeOfLower.Center.Z = cylinder.ShapeOfLower.Center.Z + deltaZ;
			}
		}

		/// <summary>
		/// The mirror of IntervalFromTop. The lower end-centre Z is reduced by the same
		/// |cos(Angle)| times radius term before the floor conversion: a level sleeve of radius 50
		/// at Z 3000 converts 2950.
		/// </summary>
		public double IntervalFromBottom
		{
			get
			{
				Circle shapeOfUpper = primitive.ShapeOfUpper;
				double bottomZ = System.Math.Min(primitive.ShapeOfLower.Center.Z, shapeOfUpper.Center.Z);
				double outerRadius = DiameterOutSide * 0.5;
				double drop = System.Math.Abs(System.Math.Cos(ValleLia.Math.Angle.ToRadian(Angle))) * outerRadius;
				double result = FloorHeightSetting.GetReviceHeightFromFloor(bottomZ - drop, BaseFloorName);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				value = Calc.RoundEntity(value);
				ClearCachePurposeData();
				Backup();
				Cylinder cylinder = primitive;
				double deltaZ = value - IntervalFromBottom;
				primitive.ShapeOfLower.Center.Z = cylinder.ShapeOfLower.Center.Z + deltaZ;
			}
		}

		/// <summary>
		/// Changes only take effect in the RealPipe2 flange built by ShapeOfTuba. Equal values skip
		/// Backup.
		/// </summary>
		public double TubaRadiusOffset
		{
			get
			{
				return tubaRadiusOffset;
			}
			set
			{
				if (TubaRadiusOffset != value)
				{
					Backup();
					tubaRadiusOffset = value;
				}
			}
		}

		public double TubaThickness
		{
			get
			{
				return tubaThickness;
			}
			set
			{
				if (TubaThickness != value)
				{
					Backup();
					tubaThickness = value;
				}
			}
		}

		/// <summary>
		/// The lower circle centre, whatever isVertical is. BasePoint differs from it only for
		/// vertical sleeves.
		/// </summary>
		public virtual Point StartPoint
		{
			get
			{
				return primitive.ShapeOfLower.Center;
			}
		}

		/// <summary>
		/// The centre of the upper circle of the cylinder. For a vertical sleeve this is the point
		/// BasePoint returns.
		/// </summary>
		public virtual Point EndPoint
		{
			get
			{
				Circle shapeOfUpper = primitive.ShapeOfUpper;
				Point center = shapeOfUpper.Center;
				GC.KeepAlive(this);
				return center;
			}
		}

		/// <summary>
		/// An empty stored name is not kept blank: the getter derives a floor name from BasePoint.Z
		/// through FloorHeightSetting.GetReviceHeight each time. That derived name is never written
		/// back to the field.
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				string text = baseFloorName;
				if (string.IsNullOrEmpty(text))
				{
					double z = 0.0;
					Point basePoint = BasePoint;
					FloorHeightSetting.GetReviceHeight(basePoint.Z, ref text, ref z);
				}
				GC.KeepAlive(this);
				return text;
			}
			set
			{
				if (baseFloorName == value)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				baseFloorName = value;
			}
		}

		/// <summary>
		/// Builds a floor-plus-height label from the formatted BaseFloorName and Height_NoCommand
		/// property texts, with "mm" removed. A height that is not negative gets a "+" added. For
		/// example, "2F" with "350mm" gives "2F+350", and "-120mm" gives "2F-120".
		/// </summary>
		public string FloorHeight
		{
			get
			{
				string text = GetPropertyText(Application.PropertyInfos["Route.BaseFloorName"]);
				string propertyText = GetPropertyText(Application.PropertyInfos["Route.Height_NoCommand"]);
				string oldValue = "mm";
				string newValue = "";
				string s = propertyText.Replace(oldValue, newValue);
				if (StringConvert.ToDouble(s) >= 0.0)
				{
					text += "+" + s;
				}
				else
				{
					text += s;
				}
				GC.KeepAlive(this);
				return text;
			}
		}

		/// <summary>
		/// Maps each known sleeve type to its display label. Any other enum value gets the generic
		/// sleeve label.
		/// </summary>
		public string SleeveTypeName
		{
			get
			{
				return SleeveType switch
				{
					SleeveTypeCylinder.Void => "ボイド", 
					SleeveTypeCylinder.RealPipe => "実管", 
					SleeveTypeCylinder.RealPipe2 => "ツバ付実管", 
					SleeveTypeCylinder.SteelFrameSleeve => "鉄骨スリーブ", 
					SleeveTypeCylinder.DryConduitPipe => "VU管", 
					_ => "スリーブ", 
				};
			}
		}

		/// <summary>
		/// The nominal size followed by "φ", so 100 gives "100φ". GetParameter returns this text
		/// for FormatedSize, OldFormatedSize and PartsItemName.
		/// </summary>
		public string FormatedSize
		{
			get
			{
				double nominalSize = SleeveNominalDiameterSize;
				string text = "φ";
				string result = nominalSize + text;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// For level sleeves this is the lower centre. For vertical sleeves it is the lower centre
		/// plus Normal times Length, the far end. The setter removes that offset again before
		/// storing, so reading back returns the value that was set.
		/// </summary>
		public override Point BasePoint
		{
			get
			{
				Point center = primitive.ShapeOfLower.Center;
				if (IsVertical)
				{
					Point offset = Normal * Length;
					center += offset;
				}
				GC.KeepAlive(this);
				return center;
			}
			set
			{
				// An unchanged point returns before the cache is cleared and before Backup. This
				// is why setters such as Length can call this setter without causing a second
				// Backup when nothing moves.
				if (BasePoint == value)
				{
					GC.KeepAlive(this);
					return;
				}
				ClearCachePurposeData();
				Backup();
				Point point = value;
				if (IsVertical)
				{
					Point offset = Normal * Length;
					point -= offset;
				}
				primitive.ShapeOfLower.Center = point;
			}
		}

		/// <summary>
		/// The midpoint of the two end centres. The flange, route-information point, overlap point,
		/// drill centre, viewport test and DordeNo point all start from it.
		/// </summary>
		public Point CenterPoint
		{
			get
			{
				Circle shapeOfUpper = primitive.ShapeOfUpper;
				Point result = (primitive.ShapeOfLower.Center + shapeOfUpper.Center) / 2.0;
				GC.KeepAlive(this);
				return result;
			}
		}

		public Point CenterPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.Center;
			}
		}

		/// <summary>
		/// Positions 0 to 3 of each end circle are exposed under Right, Top, Left and Bottom names.
		/// CreateSearchPoints offers them as snap points, and CreateTrackers uses the lower ones as
		/// radius handles.
		/// </summary>
		public Point RightPointOfLower
		{
			get
			{
				Point result = primitive.ShapeOfLower[0];
				GC.KeepAlive(this);
				return result;
			}
		}

		public Point TopPointOfLower
		{
			get
			{
				Point result = primitive.ShapeOfLower[1];
				GC.KeepAlive(this);
				return result;
			}
		}

		public Point LeftPointOfLower
		{
			get
			{
				Point result = primitive.ShapeOfLower[2];
				GC.KeepAlive(this);
				return result;
			}
		}

		public Point BottomPointOfLower
		{
			get
			{
				Point result = primitive.ShapeOfLower[3];
				GC.KeepAlive(this);
				return result;
			}
		}

		public Point CenterPointOfUpper
		{
			get
			{
				Circle shapeOfUpper = primitive.ShapeOfUpper;
				Point center = shapeOfUpper.Center;
				GC.KeepAlive(this);
				return center;
			}
		}

		public Point RightPointOfUpper
		{
			get
			{
				Circle shapeOfUpper = primitive.ShapeOfUpper;
				Point point = shapeOfUpper[0];
				GC.KeepAlive(this);
				return point;
			}
		}

		public Point TopPointOfUpper
		{
			get
			{
				Circle shapeOfUpper = primitive.ShapeOfUpper;
				Point point = shapeOfUpper[1];
				GC.KeepAlive(this);
				return point;
			}
		}

		public Point LeftPointOfUpper
		{
			get
			{
				Circle shapeOfUpper = primitive.ShapeOfUpper;
				Point point = shapeOfUpper[2];
				GC.KeepAlive(this);
				return point;
			}
		}

		public Point BottomPointOfUpper
		{
			get
			{
				Circle shapeOfUpper = primitive.ShapeOfUpper;
				Point point = shapeOfUpper[3];
				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// Returns the point on the lower circle's circumference at the given angle. GetParameter's
		/// OnLineOfLower and the ridge lines in CreateSearchPoints use it.
		/// </summary>
		[SpecialName]
		public Point get_OnLineCircumOfLower(double angle)
		{
			Point pointInCircumference = primitive.ShapeOfLower.GetPointInCircumference(angle);
			GC.KeepAlive(this);
			return pointInCircumference;
		}

		[SpecialName]
		public Point get_OnLineCircumOfUpper(double angle)
		{
			Circle shapeOfUpper = primitive.ShapeOfUpper;
			Point pointInCircumference = shapeOfUpper.GetPointInCircumference(angle);
			GC.KeepAlive(this);
			return pointInCircumference;
		}

		/// <summary>
		/// Despite its name, the parameter is passed to Line.Lerp as the interpolation argument
		/// between the lower and upper centres. GetParameter fills it from the first bracket value
		/// of an OnLineCenter name.
		/// </summary>
		[SpecialName]
		public Point get_OnLineCenter(double angle)
		{
			Point centerPointOfUpper = CenterPointOfUpper;
			Point result = ValleLia.Math.Line.Lerp(CenterPointOfLower, centerPointOfUpper, angle);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Takes the same angle on both end circles and interpolates between those two
		/// circumference points, which gives a point on a straight line along the cylinder's side.
		/// GetParameter's OnLineRidge passes both bracket values here.
		/// </summary>
		[IndexerName("OnLineRidge")]
		public Point this[double angle, double interpolater]
		{
			get
			{
				Point lowerPoint = get_OnLineCircumOfLower(angle);
				Point upperPoint = get_OnLineCircumOfUpper(angle);
				Point result = ValleLia.Math.Line.Lerp(lowerPoint, upperPoint, interpolater);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Setting the type by itself leaves both diameters alone. Only SetParameter's SleeveType
		/// branch also re-derives the nominal and outer diameter from the application settings.
		/// </summary>
		public SleeveTypeCylinder SleeveType
		{
			get
			{
				return sleeveType;
			}
			set
			{
				if (SleeveType != value)
				{
					Backup();
					sleeveType = value;
				}
			}
		}

		/// <summary>
		/// Returns null unless the type is RealPipe2. Otherwise it returns a fresh clone of the
		/// sleeve cylinder, TubaThickness deep and TubaRadiusOffset wider, centred on CenterPoint.
		/// With the defaults and an outer radius of 50, the flange has radius 100 and spans 3
		/// either side of the midpoint. Each read builds a new cylinder, so callers may recolour it
		/// freely.
		/// </summary>
		public Cylinder ShapeOfTuba
		{
			get
			{
				Cylinder cylinder = null;
				if (sleeveType == SleeveTypeCylinder.RealPipe2)
				{
					cylinder = (Cylinder)primitive.Clone();
					cylinder.Depth = TubaThickness;
					double radius = cylinder.ShapeOfLower.Radius;
					cylinder.ShapeOfLower.Radius = TubaRadiusOffset + radius;
					Point offset = Normal * cylinder.Depth / 2.0;
					Point point = CenterPoint - offset;
					cylinder.ShapeOfLower.Center = point;
				}
				GC.KeepAlive(this);
				return cylinder;
			}
		}

		/// <summary>
		/// Text joined in this order: top text, optional prefix, number, optional suffix, bottom
		/// text. The top text, bottom text and the prefix and suffix switches come from
		/// Application.SleeveSettings.
		/// </summary>
		public string FormatedSleeveNumber
		{
			get
			{
				string text = Application.SleeveSettings.NumberTopText;
				if (Application.SleeveSettings.IsUseNumberPrefix)
				{
					text += SleeveNumberPrefix;
				}
				text += SleeveNumber;
				if (Application.SleeveSettings.IsUseNumberSuffix)
				{
					text += SleeveNumberSuffix;
				}
				text += Application.SleeveSettings.NumberButtomText;
				GC.KeepAlive(this);
				return text;
			}
		}

		public virtual int SleeveNumber
		{
			get
			{
				return sleeveNumber;
			}
			set
			{
				if (sleeveNumber != value)
				{
					Backup();
					sleeveNumber = value;
				}
			}
		}

		public virtual string SleeveNumberPrefix
		{
			get
			{
				return sleeveNumberPrefix;
			}
			set
			{
				if (sleeveNumberPrefix == value)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				sleeveNumberPrefix = value;
			}
		}

		public virtual string SleeveNumberSuffix
		{
			get
			{
				return sleeveNumberSuffix;
			}
			set
			{
				if (sleeveNumberSuffix == value)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				sleeveNumberSuffix = value;
			}
		}

		/// <summary>
		/// Always true for this class. It is the only sleeve shape shown here to report itself as a
		/// cylinder.
		/// </summary>
		public virtual bool IsCylinder
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Manual and Free modes answer from their own fields. Auto mode reads the cache and builds
		/// it on first use.
		/// </summary>
		public virtual string PurposeKind
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					return ManualPurposeKind;
				}
				if (PurposeManual == PurposeManualInfo.Free)
				{
					return FreePurposeKind;
				}
				// Builds the cache on demand. An external database defers to its parent, and the
				// document is asked to create the sleeve purpose data. This class only assigns
				// cachePurposeInfo in CreateCachePurposeData, so the cache is checked again after
				// the call.
				if (cachePurposeInfo == null)
				{
					Database database = Database;
					if (database.IsExternal)
					{
						database = database.ParentDatabase;
					}
					if (database != null)
					{
						database.Document.CreateCacheSleevePurposeData(this);
					}
				}
				if (cachePurposeInfo != null)
				{
					return cachePurposeInfo.Kind;
				}
				// Reached when no cache could be built. The "未定" placeholder is the shared
				// fallback of every purpose getter.
				return "未定";
			}
		}

		/// <summary>
		/// Uses the same three-way choice and on-demand cache as PurposeKind, returning the group
		/// display name.
		/// </summary>
		public virtual string PurposeGroupName
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					return ManualPurposeGroup;
				}
				if (PurposeManual == PurposeManualInfo.Free)
				{
					return FreePurposeGroup;
				}
				if (cachePurposeInfo == null)
				{
					Database database = Database;
					if (database.IsExternal)
					{
						database = database.ParentDatabase;
					}
					if (database != null)
					{
						database.Document.CreateCacheSleevePurposeData(this);
					}
				}
				if (cachePurposeInfo != null)
				{
					return cachePurposeInfo.GroupName;
				}
				return "未定";
			}
		}

		/// <summary>
		/// Uses the same three-way choice as PurposeKind. Manual mode resolves the name through the
		/// referenced purpose entity.
		/// </summary>
		public virtual string PurposeName
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					return ManualPurpose;
				}
				if (PurposeManual == PurposeManualInfo.Free)
				{
					return FreePurpose;
				}
				if (cachePurposeInfo == null)
				{
					Database database = Database;
					if (database.IsExternal)
					{
						database = database.ParentDatabase;
					}
					if (database != null)
					{
						database.Document.CreateCacheSleevePurposeData(this);
					}
				}
				if (cachePurposeInfo != null)
				{
					return cachePurposeInfo.Name;
				}
				return "未定";
			}
		}

		/// <summary>
		/// Free mode has no separate key, so the free group text stands in for the key. Auto mode
		/// returns the cached group key rather than the display name.
		/// </summary>
		public virtual string PurposeGroupKey
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					return ManualPurposeGroupKey;
				}
				if (PurposeManual == PurposeManualInfo.Free)
				{
					return FreePurposeGroup;
				}
				if (cachePurposeInfo == null)
				{
					Database database = Database;
					if (database.IsExternal)
					{
						database = database.ParentDatabase;
					}
					if (database != null)
					{
						database.Document.CreateCacheSleevePurposeData(this);
					}
				}
				if (cachePurposeInfo != null)
				{
					return cachePurposeInfo.PurposeGroupKey;
				}
				return "未定";
			}
		}

		/// <summary>
		/// Manual mode returns ManualPurpose and Free mode returns FreePurpose. Auto mode returns
		/// the cached PurposeKey.
		/// </summary>
		public string PurposeKey
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					return ManualPurpose;
				}
				if (PurposeManual == PurposeManualInfo.Free)
				{
					return FreePurpose;
				}
				if (cachePurposeInfo == null)
				{
					Database database = Database;
					if (database.IsExternal)
					{
						database = database.ParentDatabase;
					}
					if (database != null)
					{
						database.Document.CreateCacheSleevePurposeData(this);
					}
				}
				if (cachePurposeInfo != null)
				{
					return cachePurposeInfo.PurposeKey;
				}
				return "未定";
			}
		}

		/// <summary>
		/// Joins kind, group and purpose keys with backslashes. Manual mode uses the manual keys,
		/// Free mode the free strings, and Auto mode the cached keys. If no cache can be built, the
		/// result is the single "未定" placeholder rather than three parts.
		/// </summary>
		public string PurposeFullKey
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					string result = ManualPurposeKindKey + "\\" + ManualPurposeGroupKey + "\\" + ManualPurpose;
					GC.KeepAlive(this);
					return result;
				}
				if (PurposeManual == PurposeManualInfo.Free)
				{
					string result2 = FreePurposeKind + "\\" + FreePurposeGroup + "\\" + FreePurpose;
					GC.KeepAlive(this);
					return result2;
				}
				if (cachePurposeInfo == null)
				{
					Database database = Database;
					if (database.IsExternal)
					{
						database = database.ParentDatabase;
					}
					if (database != null)
					{
						database.Document.CreateCacheSleevePurposeData(this);
					}
				}
				if (cachePurposeInfo == null)
				{
					return "未定";
				}
				string purposeKey = cachePurposeInfo.PurposeKey;
				string text = "\\";
				string purposeGroupKey = cachePurposeInfo.PurposeGroupKey;
				string result3 = cachePurposeInfo.PurposeKindKey + text + purposeGroupKey + text + purposeKey;
				GC.KeepAlive(this);
				return result3;
			}
		}

		/// <summary>
		/// Switching the mode seeds the target mode's fields from what is shown now. Auto to Manual
		/// copies the cached purpose id, or resets to id 0 with placeholder keys when there is no
		/// cache. Free to Manual resets. Any mode to Free snapshots the displayed texts.
		/// </summary>
		public PurposeManualInfo PurposeManual
		{
			get
			{
				return purposeManual;
			}
			set
			{
				if (purposeManual != value)
				{
					Backup();
					if (value == PurposeManualInfo.Manual)
					{
						if (purposeManual == PurposeManualInfo.Auto)
						{
							if (cachePurposeInfo == null)
							{
								Database database = Database;
								if (database.IsExternal)
								{
									database = database.ParentDatabase;
								}
								if (database != null)
								{
									database.Document.CreateCacheSleevePurposeData(this);
								}
							}
							if (cachePurposeInfo == null)
							{
								ManualPurposeID = 0u;
								ManualPurposeKindKey = "未定";
								ManualPurposeGroupKey = "未定";
							}
							else
							{
								ManualPurposeID = cachePurposeInfo.PurposeIDKey;
							}
						}
						else
						{
							ManualPurposeID = 0u;
							ManualPurposeKindKey = "未定";
							ManualPurposeGroupKey = "未定";
						}
					}
					else if (value == PurposeManualInfo.Free)
					{
						// These getters still see the old mode, because purposeManual is only
						// assigned at the end. Free text therefore captures the Auto or Manual
						// values on display. Moving that assignment earlier would copy the "未定"
						// placeholders instead.
						FreePurposeKind = PurposeKind;
						FreePurposeGroup = PurposeGroupName;
						FreePurpose = PurposeName;
					}
					purposeManual = value;
				}
			}
		}

		/// <summary>
		/// Only answers in Manual mode. The kind key is turned into display text through
		/// SleeveCreatePurposeDataArg.RouteItem, and a placeholder key passes through unchanged.
		/// </summary>
		public string ManualPurposeKind
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					var purposeKind = ManualPurposeKindKey;
					if (purposeKind == "未定")
					{
						GC.KeepAlive(this);
						return "未定";
					}
					string displayPurposeKind = SleeveCreatePurposeDataArg.RouteItem.GetDisplayPurposeKind(purposeKind);
					GC.KeepAlive(this);
					return displayPurposeKind;
				}
				GC.KeepAlive(this);
				return "未定";
			}
		}

		/// <summary>
		/// Same pattern as ManualPurposeKind, converting ManualPurposeGroupKey with
		/// GetDisplayPurposeGroupName.
		/// </summary>
		public string ManualPurposeGroup
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					var purposeGroup = ManualPurposeGroupKey;
					if (purposeGroup == "未定")
					{
						GC.KeepAlive(this);
						return "未定";
					}
					string displayPurposeGroup = SleeveCreatePurposeDataArg.RouteItem.GetDisplayPurposeGroupName(ManualPurposeGroupKey);
					GC.KeepAlive(this);
					return displayPurposeGroup;
				}
				GC.KeepAlive(this);
				return "未定";
			}
		}

		/// <summary>
		/// In Manual mode with a non-zero id, returns the PurposeName of the entity FindEntity
		/// finds, if that entity implements IPurpose. Id 0, a missing entity or another mode gives
		/// the placeholder.
		/// </summary>
		public string ManualPurpose
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					if (ManualPurposeID == 0)
					{
						return "未定";
					}
					if (FindEntity(ManualPurposeID) is IPurpose purpose)
					{
						string purposeName = purpose.PurposeName;
						GC.KeepAlive(this);
						return purposeName;
					}
				}
				GC.KeepAlive(this);
				return "未定";
			}
		}

		public uint ManualPurposeID
		{
			get
			{
				return manualPurposeID;
			}
			set
			{
				if (value != manualPurposeID)
				{
					Backup();
					manualPurposeID = value;
				}
			}
		}

		/// <summary>
		/// In Manual mode a non-zero id takes priority: the kind comes from the referenced entity's
		/// PurposeCategory. The stored key is only used when the id is 0 and the key is non-empty.
		/// The setter stores the raw value whatever the mode is.
		/// </summary>
		public string ManualPurposeKindKey
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					if (ManualPurposeID == 0)
					{
						if (!string.IsNullOrEmpty(manualPurposeKindKey))
						{
							GC.KeepAlive(this);
							return manualPurposeKindKey;
						}
					}
					else if (FindEntity(ManualPurposeID) is IPurpose purpose)
					{
						string kind = purpose.PurposeCategory.Kind;
						GC.KeepAlive(this);
						return kind;
					}
				}
				GC.KeepAlive(this);
				return "未定";
			}
			set
			{
				if (value == manualPurposeKindKey)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				manualPurposeKindKey = value;
			}
		}

		/// <summary>
		/// Mirrors ManualPurposeKindKey for the group, reading PurposeCategory.GroupName from the
		/// referenced purpose entity.
		/// </summary>
		public string ManualPurposeGroupKey
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					if (ManualPurposeID == 0)
					{
						if (!string.IsNullOrEmpty(manualPurposeGroupKey))
						{
							GC.KeepAlive(this);
							return manualPurposeGroupKey;
						}
					}
					else if (FindEntity(ManualPurposeID) is IPurpose purpose)
					{
						string groupName = purpose.PurposeCategory.GroupName;
						GC.KeepAlive(this);
						return groupName;
					}
				}
				GC.KeepAlive(this);
				return "未定";
			}
			set
			{
				if (value == manualPurposeGroupKey)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				manualPurposeGroupKey = value;
			}
		}

		/// <summary>
		/// A comma-separated id, kind, group, name string. For id 0, the display getters fill it.
		/// For a found entity, its category and name fill it. If the id points to nothing, the
		/// result is "0,未定,未定,未定".
		/// </summary>
		public string ManualPurposeFullKey
		{
			get
			{
				if (ManualPurposeID == 0)
				{
					string result = ManualPurposeID + "," + ManualPurposeKind + "," + ManualPurposeGroup + "," + ManualPurpose;
					GC.KeepAlive(this);
					return result;
				}
				if (FindEntity(ManualPurposeID) is IPurpose purpose)
				{
					string result2 = ManualPurposeID + "," + purpose.PurposeCategory.Kind + "," + purpose.PurposeCategory.GroupName + "," + purpose.PurposeName;
					GC.KeepAlive(this);
					return result2;
				}
				string result3 = "0" + "," + "未定" + "," + "未定" + "," + "未定";
				GC.KeepAlive(this);
				return result3;
			}
			set
			{
				// Needs at least four comma-separated fields. Only the id, kind key and group key
				// are stored, and the fourth field is not kept. For example, "12,A,B,C" sets id 12
				// with keys A and B. Fewer fields reset to id 0 and placeholder keys.
				string[] array = value.Split(',');
				if (array.Length > 3)
				{
					ManualPurposeID = (uint)StringConvert.ToInt32(array[0]);
					ManualPurposeKindKey = array[1];
					ManualPurposeGroupKey = array[2];
				}
				else
				{
					ManualPurposeID = 0u;
					ManualPurposeKindKey = "未定";
					ManualPurposeGroupKey = "未定";
				}
			}
		}

		/// <summary>
		/// The raw field is only visible in Free mode. In any other mode, or when the field is
		/// empty, the getter returns the placeholder, while the setter always stores.
		/// </summary>
		public string FreePurposeKind
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Free && !string.IsNullOrEmpty(freePurposeKind))
				{
					GC.KeepAlive(this);
					return freePurposeKind;
				}
				return "未定";
			}
			set
			{
				if (value == freePurposeKind)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				freePurposeKind = value;
			}
		}

		public string FreePurposeGroup
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Free && !string.IsNullOrEmpty(freePurposeGroup))
				{
					GC.KeepAlive(this);
					return freePurposeGroup;
				}
				return "未定";
			}
			set
			{
				if (value == freePurposeGroup)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				freePurposeGroup = value;
			}
		}

		public string FreePurpose
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Free && !string.IsNullOrEmpty(freePurpose))
				{
					GC.KeepAlive(this);
					return freePurpose;
				}
				return "未定";
			}
			set
			{
				if (value == freePurpose)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				freePurpose = value;
			}
		}

		public virtual bool IsSupport
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return isSupport;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (isSupport != value)
				{
					Backup();
					isSupport = value;
				}
			}
		}

		/// <summary>
		/// The axis midpoint, lower centre plus half of Length along Normal. For an external
		/// entity, ExternalBasePoint is added so the point is in host coordinates.
		/// </summary>
		public virtual Point SupportBasePoint
		{
			get
			{
				Point offset = primitive.ShapeOfLower.Normal * Length * 0.5;
				Point basePoint = primitive.ShapeOfLower.Center + offset;
				if (IsExternal)
				{
					Point externalBasePoint = ExternalBasePoint;
					basePoint += externalBasePoint;
				}
				GC.KeepAlive(this);
				return basePoint;
			}
		}

		public Point[] ShapeEdges
		{
			get
			{
				Point[] edges = primitive.ShapeOfLower.Edges;
				GC.KeepAlive(this);
				return edges;
			}
		}

		public override bool EnableZoneProperty
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The lower circle is centred at the midpoint of StartPoint and EndPoint. It is divided by
		/// Divide(8), its centre is appended, and the whole set is shifted by ExternalBasePoint
		/// when the entity is external.
		/// </summary>
		public PointArray GetCheckPointByBeamPenetrationArea()
		{
			Circle shapeOfLower = primitive.ShapeOfLower;
			Point point = EndPoint;
			Point center = (StartPoint + point) * 0.5;
			shapeOfLower.Center = center;
			PointArray pointArray = shapeOfLower.Divide(8);
			pointArray.Add(shapeOfLower.Center);
			if (IsExternal)
			{
				Point externalBasePoint = ExternalBasePoint;
				pointArray.Move(externalBasePoint);
			}
			GC.KeepAlive(this);
			return pointArray;
		}

		/// <summary>
		/// CenterPoint, shifted by ExternalBasePoint for external entities, as DordeNoBasePoint and
		/// GetBasePointForOverlapEntity also do.
		/// </summary>
		public virtual Point DordeNoBasePoint
		{
			get
			{
				if (IsExternal)
				{
					Point externalBasePoint = ExternalBasePoint;
					Point center = CenterPoint;
					return center + externalBasePoint;
				}
				return CenterPoint;
			}
		}

		/// <summary>
		/// Only the sleeve check type (what 026 asks sleeves for) produces a row: 12 columns, with columns 7–10 left null. Other
		/// types return null.
		/// </summary>
		public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
		{
			if (type != IDordeNoExport.DordeNoExportType.SleeveCheck)
			{
				return null;
			}
			string[] array = new string[12];
			// Column 0 is the GUID and column 1 the plain SleeveNumber rather than
			// FormatedSleeveNumber. Columns 3 to 5 resolve purpose text through the current mode,
			// and column 11 is the floor-plus-height label.
			array[0] = GUID;
			int number = SleeveNumber;
			array[1] = number.ToString();
			array[2] = Appellation;
			array[3] = PurposeKind;
			array[4] = PurposeGroupName;
			array[5] = PurposeName;
			array[6] = BaseFloorName;
			array[7] = null;
			array[8] = null;
			array[9] = null;
			array[10] = null;
			array[11] = FloorHeight;
			return array;
		}

		/// <summary>
		/// Collects clones of the sleeve cylinder and, for RealPipe2, the flange. When the
		/// database's centre-line setting is on, a centre line between the end centres is added,
		/// extended past both ends.
		/// </summary>
		protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
		{
			PrimitiveList primitiveList = new PrimitiveList();
			primitiveList.Add(primitive.Clone());
			Point offset;
			if (sleeveType == SleeveTypeCylinder.RealPipe2)
			{
				Cylinder cylinder = ShapeOfTuba;
				if (cylinder != null)
				{
					primitiveList.Add(cylinder.Clone());
				}
			}
			if (Database.SleeveCenterLineSettings.CenterLineEnabled)
			{
				ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
				line.Shape.S = primitive.ShapeOfLower.Center;
				Circle shapeOfUpper = primitive.ShapeOfUpper;
				line.Shape.E = shapeOfUpper.Center;
				Point direction = line.Shape.E - line.Shape.S;
				offset = direction.UnitVector() * Database.SleeveCenterLineSettings.CenterLineLength;
				// On a base surface, the extension is divided by the base viewport's
				// TransformScale; on other surfaces, by the surface's own scale. A scale of 0
				// leaves the extension undivided. CreateDrawEntity and CreateHiddenEntity always
				// use the surface's own scale.
				if (drawingSurface.Type == DrawingSurfaceType.Base)
				{
					if (drawingSurface.BaseViewport != null && drawingSurface.BaseViewport.TransformScale != 0.0)
					{
						offset /= drawingSurface.BaseViewport.TransformScale;
					}
				}
				else if (drawingSurface.TransformScale != 0.0)
				{
					offset /= drawingSurface.TransformScale;
				}
				line.Shape.S -= offset;
				line.Shape.E += offset;
				// A centre-line pen width, pattern or colour of 0 in the settings means the line
				// inherits the sleeve's own value. Any non-zero setting overrides it.
				if (Database.SleeveCenterLineSettings.CenterLinePenWidth == 0)
				{
					line.PenWidth = PenWidth;
				}
				else
				{
					line.SetSystemPenWidth(Database.SleeveCenterLineSettings.CenterLinePenWidth);
				}
				if (Database.SleeveCenterLineSettings.CenterLinePenPattern == 0)
				{
					line.PenPattern = PenPattern;
				}
				else
				{
					line.PenPattern = Database.SleeveCenterLineSettings.CenterLinePenPattern;
				}
				if (Database.SleeveCenterLineSettings.CenterLinePenColor == 0)
				{
					line.PenColor = PenColor;
				}
				else
				{
					line.PenColor = Database.SleeveCenterLineSettings.CenterLinePenColor;
				}
				line.HL_NoneHiddenLine = true;
				primitiveList.Add(line);
			}
			GC.KeepAlive(this);
			return primitiveList;
		}

		public override string EntityType => "Architecture.SleeveCylinder.SleeveCylinder";

		/// <summary>
		/// Shows the floor-plus-height label. FormatedSleeveNumber is appended after two spaces
		/// only when SleeveNumber is positive.
		/// </summary>
		public override string ToolTipMessage
		{
			get
			{
				if (0 < SleeveNumber)
				{
					string separator = "  ";
					string result = FloorHeight + separator + FormatedSleeveNumber;
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				return FloorHeight;
			}
		}

		public override bool EnableAggregate
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns null when an aggregate file is given that lacks the "Sleeve" group key.
		/// Otherwise it returns one row with value 1.0, so totals count sleeves.
		/// </summary>
		public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
		{
			if (aggregateFile != null)
			{
				if (!aggregateFile.ContainsGroupKey("Sleeve"))
				{
					GC.KeepAlive(this);
					return null;
				}
			}
			AggregateDataSleeve data = new AggregateDataSleeve();
			AggregateData[] result = new AggregateData[1] { data };
			data.GroupKey = "Sleeve";
			data.AssortGroup = GetAggregateGroupName("SleeveOrInsert", "Sleeve");
			Layer layerEntity = FindLayer(LayerID);
			string layer = "";
			if (layerEntity != null)
			{
				layer = layerEntity.Name;
			}
			data.Layer = layer;
			data.Floor = BaseFloorName;
			data.Item = SleeveTypeName;
			string format;
			// Length is added to the size only when the argument asks for it and the type is not
			// SteelFrameSleeve. For example, nominal 100 and length 249.6 give "100φ×250L".
			if (arg.IsSleeveLength && SleeveType != SleeveTypeCylinder.SteelFrameSleeve)
			{
				format = "{0}φ×{1}L";
				data.Size = string.Format(format, SleeveNominalDiameterSize, System.Math.Round(Length));
			}
			else
			{
				format = "{0}φ";
				data.Size = string.Format(format, SleeveNominalDiameterSize);
			}
			data.PurposeKind = PurposeKind;
			data.PurposeGroup = PurposeGroupName;
			data.Purpose = PurposeName;
			// The support flag's "True" or "False" text is mapped to a display name through the
			// IsSupport value list.
			string valueListName = "IsSupport";
			ValueList valueList = Application.ValueLists[valueListName];
			bool boolean = IsSupport;
			data.Support = valueList.get_NameOfValue(boolean.ToString());
			SetAggregateCustomPropertyZoneData(arg, data);
			data.Value = 1.0;
			GC.KeepAlive(this);
			return result;
		}

		public override DbEntity Clone()
		{
			SleeveCylinder entity = new SleeveCylinder();
			entity.Copy(this);
			return entity;
		}

		/// <summary>
		/// Copies the primitive geometry and every persisted field from another SleeveCylinder
		/// after the base copy. Any other entity type stops after the base copy. cachePurposeInfo
		/// is left as it was on the target.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			if (!(sourceEntity is SleeveCylinder source))
			{
				return;
			}
			primitive.Copy(source.primitive);
			isVertical = source.isVertical;
			baseFloorName = source.baseFloorName;
			sleeveType = source.sleeveType;
			sleeveNominalDiameterSize = source.sleeveNominalDiameterSize;
			sleeveNumber = source.sleeveNumber;
			sleeveNumberPrefix = source.sleeveNumberPrefix;
			sleeveNumberSuffix = source.sleeveNumberSuffix;
			tubaRadiusOffset = source.tubaRadiusOffset;
			tubaThickness = source.tubaThickness;
			purposeManual = source.purposeManual;
			manualPurposeID = source.manualPurposeID;
			manualPurposeKindKey = source.manualPurposeKindKey;
			manualPurposeGroupKey = source.manualPurposeGroupKey;
			freePurposeKind = source.freePurposeKind;
			freePurposeGroup = source.freePurposeGroup;
			freePurpose = source.freePurpose;
			isSupport = source.isSupport;
		}

		/// <summary>
		/// The primitive is read before the other fields because a missing nominal size falls back
		/// to DiameterOutSide, which comes from the primitive.
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			string text = null;
			string[] array = null;
			base.Read(reader);
			primitive.Read(reader, "");
			reader.ReadBoolean("IsVertical", ref isVertical);
			reader.ReadString("BaseFloorName", ref baseFloorName);
			reader.ReadEnum("SleeveType", ref sleeveType);
			if (!reader.ReadDouble("SleeveNominalDiameterSize", ref sleeveNominalDiameterSize))
			{
				sleeveNominalDiameterSize = DiameterOutSide;
			}
			reader.ReadInt32("SleeveNumber", ref sleeveNumber);
			reader.ReadString("SleeveNumberPrefix", ref sleeveNumberPrefix);
			reader.ReadString("SleeveNumberSuffix", ref sleeveNumberSuffix);
			reader.ReadDouble("TubaRadiusOffset", ref tubaRadiusOffset);
			reader.ReadDouble("TubaThickness", ref tubaThickness);
			text = null;
			// Newer files store the mode as enum text. Older files only store a boolean, mapped to
			// Manual when true and to Auto when false.
			if (reader.ReadString("PurposeManualInfo", ref text))
			{
				purposeManual = StringConvert.ToEnum<PurposeManualInfo>(text);
			}
			else
			{
				bool value = false;
				reader.ReadBoolean("PurposeManual", ref value);
				purposeManual = ((!value) ? PurposeManualInfo.Auto : PurposeManualInfo.Manual);
			}
			text = null;
			// Files carrying a backslash-joined full key keep it as Free text. Three parts fill
			// kind, group and purpose; anything else gives placeholders. A Manual mode read from
			// such a file becomes Free, because that form has no purpose id.
			if (reader.ReadString("ManualPurposeFullKey", ref text))
			{
				array = text.Split('\\');
				if (array.Length == 3)
				{
					freePurposeKind = array[0];
					freePurposeGroup = array[1];
					freePurpose = array[2];
				}
				else
				{
					freePurposeKind = "未定";
					freePurposeGroup = "未定";
					freePurpose = "未定";
				}
				if (purposeManual == PurposeManualInfo.Manual)
				{
					purposeManual = PurposeManualInfo.Free;
				}
			}
			else
			{
				reader.ReadUInt32("ManualPurposeID", ref manualPurposeID);
				reader.ReadString("ManualPurposeKindKey", ref manualPurposeKindKey);
				reader.ReadString("ManualPurposeGroupKey", ref manualPurposeGroupKey);
			}
			// The separate free keys are read last, so when a file has them they replace the text
			// taken from the full key.
			reader.ReadString("FreePurposeKind", ref freePurposeKind);
			reader.ReadString("FreePurposeGroup", ref freePurposeGroup);
			reader.ReadString("FreePurpose", ref freePurpose);
			reader.ReadBoolean("IsSupport", ref isSupport);
			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			primitive.Write(writer, "");
			writer.WriteBoolean("IsVertical", isVertical);
			writer.WriteString("BaseFloorName", baseFloorName);
			writer.WriteEnum("SleeveType", sleeveType);
			writer.WriteDouble("SleeveNominalDiameterSize", sleeveNominalDiameterSize);
			writer.WriteInt32("SleeveNumber", sleeveNumber);
			writer.WriteString("SleeveNumberPrefix", sleeveNumberPrefix);
			writer.WriteString("SleeveNumberSuffix", sleeveNumberSuffix);
			writer.WriteDouble("TubaRadiusOffset", tubaRadiusOffset);
			writer.WriteDouble("TubaThickness", tubaThickness);
			writer.WriteBoolean("IsSupport", isSupport);
			string fullKey;
			// Writer versions below this threshold get the boolean mode and one backslash-joined
			// key. That key is built only for Manual mode with a resolvable purpose entity; Free
			// text is not written in this form. Newer versions write every purpose field
			// separately.
			if (writer.Version < 134283267u)
			{
				writer.WriteBoolean("PurposeManual", purposeManual != PurposeManualInfo.Auto);
				var value = "未定";
				string text = "\\";
				fullKey = value + text + value + text + value;
				if (purposeManual == PurposeManualInfo.Manual && FindEntity(ManualPurposeID) is IPurpose purpose)
				{
					PurposeCategory purposeCategory = purpose.PurposeCategory;
					fullKey = purposeCategory.Kind;
					fullKey += "\\" + purposeCategory.GroupName;
					fullKey += "\\" + purpose.PurposeType;
				}
				writer.WriteString("ManualPurposeFullKey", fullKey);
			}
			else
			{
				writer.WriteString("PurposeManualInfo", purposeManual.ToString());
				writer.WriteUInt32("ManualPurposeID", manualPurposeID);
				writer.WriteString("ManualPurposeKindKey", manualPurposeKindKey);
				writer.WriteString("ManualPurposeGroupKey", manualPurposeGroupKey);
				writer.WriteString("FreePurposeKind", freePurposeKind);
				writer.WriteString("FreePurposeGroup", freePurposeGroup);
				writer.WriteString("FreePurpose", freePurpose);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The base class answers first. Names are reduced with StringConvert.GetParameterName, and
		/// each known name is formatted from its property. Unknown names return false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value))
			{
				return true;
			}
			string parameterName = StringConvert.GetParameterName(name);
			if (parameterName == "Normal")
			{
				Point normal = Normal;
				value = normal.ToString();
			}
			else if (parameterName == "Vector")
			{
				Point vector = Vector;
				value = vector.ToString();
			}
			else if (parameterName == "YVector")
			{
				Point yVector = YVector;
				value = yVector.ToString();
			}
			else if (parameterName == "PenColor")
			{
				short penColor = PenColor;
				value = penColor.ToString();
			}
			else if (parameterName == "PenWidth")
			{
				short penWidth = PenWidth;
				value = penWidth.ToString();
			}
			else if (parameterName == "PenPattern")
			{
				short penPattern = PenPattern;
				value = penPattern.ToString();
			}
			else if (parameterName == "HatchStyleType")
			{
				short hatchStyleType = HatchStyleType;
				value = hatchStyleType.ToString();
			}
			else if (parameterName == "HatchPitch")
			{
				float hatchPitch = HatchPitch;
				value = hatchPitch.ToString();
			}
			else if (parameterName == "HatchWidth")
			{
				short hatchWidth = HatchWidth;
				value = hatchWidth.ToString();
			}
			else if (parameterName == "Paint")
			{
				value = Paint.ToString();
			}
			else if (parameterName == "CGColor")
			{
				uint cGColor = CGColor;
				value = cGColor.ToString();
			}
			else if (parameterName == "SleeveType")
			{
				value = SleeveType.ToString();
			}
			else if (parameterName == "SleeveTypeName")
			{
				value = SleeveTypeName;
			}
			else if (parameterName == "SleeveNominalDiameterSize")
			{
				double sleeveNominalDiameterSize = SleeveNominalDiameterSize;
				value = sleeveNominalDiameterSize.ToString();
			}
			else if (parameterName == "DiameterOutSide")
			{
				double diameterOutSide = DiameterOutSide;
				value = diameterOutSide.ToString();
			}
			else if (parameterName == "Length")
			{
				// Length keeps two decimals, while NameLength is rounded to a whole number for
				// labels. Height values use Calc.RoundEntity.
				double length = Calc.Round(Length, 2);
				value = length.ToString();
			}
			else if (parameterName == "NameLength")
			{
				double length = Calc.Round(Length, 0);
				value = length.ToString();
			}
			else if (parameterName == "Height")
			{
				double height = Calc.RoundEntity(Height);
				value = height.ToString();
			}
			else if (parameterName == "Height_NoCommand")
			{
				double height = Calc.RoundEntity(Height);
				value = height.ToString();
			}
			else if (parameterName == "TopHeight")
			{
				double intervalFromTop = Calc.RoundEntity(IntervalFromTop);
				value = intervalFromTop.ToString();
			}
			else if (parameterName == "BottomHeight")
			{
				double intervalFromBottom = Calc.RoundEntity(IntervalFromBottom);
				value = intervalFromBottom.ToString();
			}
			else if (parameterName == "Height_Meter")
			{
				// The _Meter variants scale the rounded value by 0.001, so a Height of 1500 reads
				// as 1.5.
				double height = Calc.RoundEntity(Height) * 0.001;
				value = height.ToString();
			}
			else if (parameterName == "TopHeight_Meter")
			{
				double intervalFromTop = Calc.RoundEntity(IntervalFromTop) * 0.001;
				value = intervalFromTop.ToString();
			}
			else if (parameterName == "BottomHeight_Meter")
			{
				double intervalFromBottom = Calc.RoundEntity(IntervalFromBottom) * 0.001;
				value = intervalFromBottom.ToString();
			}
			else if (parameterName == "BaseFloorName")
			{
				value = BaseFloorName;
			}
			else if (parameterName == "SleeveNumber")
			{
				int sleeveNumber = SleeveNumber;
				value = sleeveNumber.ToString();
			}
			else if (parameterName == "SleeveNumberPrefix")
			{
				value = SleeveNumberPrefix;
			}
			else if (parameterName == "SleeveNumberSuffix")
			{
				value = SleeveNumberSuffix;
			}
			else if (parameterName == "FormatedSleeveNumber")
			{
				value = FormatedSleeveNumber;
			}
			else if (parameterName == "OldFormatedSize")
			{
				value = FormatedSize;
			}
			else if (parameterName == "FormatedSize")
			{
				value = FormatedSize;
			}
			else if (parameterName == "PartsItemName")
			{
				value = FormatedSize;
			}
			else if (parameterName == "TubaRadiusOffset")
			{
				double tubaRadiusOffset = TubaRadiusOffset;
				value = tubaRadiusOffset.ToString();
			}
			else if (parameterName == "TubaThickness")
			{
				double tubaThickness = TubaThickness;
				value = tubaThickness.ToString();
			}
			else if (parameterName == "PurposeManual")
			{
				value = PurposeManual.ToString();
			}
			else if (parameterName == "PurposeKind")
			{
				value = PurposeKind;
			}
			else if (parameterName == "PurposeGroupName")
			{
				value = PurposeGroupName;
			}
			else if (parameterName == "PurposeName")
			{
				value = PurposeName;
			}
			else if (parameterName == "PurposeFullKey")
			{
				value = PurposeFullKey;
			}
			else if (parameterName == "PurposeKey")
			{
				value = PurposeKey;
			}
			else if (parameterName == "ManualPurposeKindProperty")
			{
				value = ManualPurposeFullKey;
			}
			else if (parameterName == "ManualPurposeGroupNameProperty")
			{
				value = ManualPurposeFullKey;
			}
			else if (parameterName == "ManualPurposeNameProperty")
			{
				value = ManualPurposeFullKey;
			}
			else if (parameterName == "FreePurposeKindProperty")
			{
				value = FreePurposeKind;
			}
			else if (parameterName == "FreePurposeGroupNameProperty")
			{
				value = FreePurposeGroup;
			}
			else if (parameterName == "FreePurposeNameProperty")
			{
				value = FreePurpose;
			}
			else if (parameterName == "IsSupport")
			{
				bool isSupport = IsSupport;
				value = isSupport.ToString();
			}
			else if (parameterName == "BasePoint")
			{
				Point basePoint = BasePoint;
				value = basePoint.ToString();
			}
			else if (parameterName == "CenterPoint")
			{
				Point centerPoint = CenterPoint;
				value = centerPoint.ToString();
			}
			else if (parameterName == "StartPoint")
			{
				Point startPoint = StartPoint;
				value = startPoint.ToString();
			}
			else if (parameterName == "EndPoint")
			{
				Point endPoint = EndPoint;
				value = endPoint.ToString();
			}
			else if (parameterName == "CenterPointOfLower")
			{
				Point centerPointOfLower = CenterPointOfLower;
				value = centerPointOfLower.ToString();
			}
			else if (parameterName == "RightPointOfLower")
			{
				Point rightPointOfLower = RightPointOfLower;
				value = rightPointOfLower.ToString();
			}
			else if (parameterName == "TopPointOfLower")
			{
				Point topPointOfLower = TopPointOfLower;
				value = topPointOfLower.ToString();
			}
			else if (parameterName == "LeftPointOfLower")
			{
				Point leftPointOfLower = LeftPointOfLower;
				value = leftPointOfLower.ToString();
			}
			else if (parameterName == "BottomPointOfLower")
			{
				Point bottomPointOfLower = BottomPointOfLower;
				value = bottomPointOfLower.ToString();
			}
			else if (parameterName == "CenterPointOfUpper")
			{
				Point centerPointOfUpper = CenterPointOfUpper;
				value = centerPointOfUpper.ToString();
			}
			else if (parameterName == "RightPointOfUpper")
			{
				Point rightPointOfUpper = RightPointOfUpper;
				value = rightPointOfUpper.ToString();
			}
			else if (parameterName == "TopPointOfUpper")
			{
				Point topPointOfUpper = TopPointOfUpper;
				value = topPointOfUpper.ToString();
			}
			else if (parameterName == "LeftPointOfUpper")
			{
				Point leftPointOfUpper = LeftPointOfUpper;
				value = leftPointOfUpper.ToString();
			}
			else if (parameterName == "BottomPointOfUpper")
			{
				Point bottomPointOfUpper = BottomPointOfUpper;
				value = bottomPointOfUpper.ToString();
			}
			else
			{
				// Bracketed names carry up to two numbers. The first is the angle, or the
				// interpolation value for OnLineCenter; the second is OnLineRidge's interpolation
				// value along the side line.
				double parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(name, 0);
				double parameterBracketToDouble2 = StringConvert.GetParameterBracketToDouble(name, 1);
				if (parameterName == "OnLineOfLower")
				{
					Point onLineCircumOfLower = get_OnLineCircumOfLower(parameterBracketToDouble);
					value = onLineCircumOfLower.ToString();
				}
				else if (parameterName == "OnLineOfUpper")
				{
					Point onLineCircumOfUpper = get_OnLineCircumOfUpper(parameterBracketToDouble);
					value = onLineCircumOfUpper.ToString();
				}
				else if (parameterName == "OnLineRidge")
				{
					Point onLineRidge = this[parameterBracketToDouble, parameterBracketToDouble2];
					value = onLineRidge.ToString();
				}
				else if (parameterName == "OnLineCenter")
				{
					Point onLineCenter = get_OnLineCenter(parameterBracketToDouble);
					value = onLineCenter.ToString();
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Matches the raw name without GetParameterName, so bracketed names and read-only names
		/// such as CenterPoint fall through to false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value))
			{
				return true;
			}
			if (name == "Normal")
			{
				Point normal = Point.Parse(value);
				Normal = normal;
			}
			else if (name == "Vector")
			{
				Point vector = Point.Parse(value);
				Vector = vector;
			}
			else if (name == "PenColor")
			{
				PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyleType")
			{
				HatchStyleType = StringConvert.ToInt16(value);
			}
			else if (name == "HatchPitch")
			{
				HatchPitch = StringConvert.ToSingle(value);
			}
			else if (name == "HatchWidth")
			{
				HatchWidth = StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
				Paint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "SleeveType")
			{
				// The order matters. The type is stored first; the nominal size is then re-derived
				// for that type from the current size, and the outer diameter is derived from the
				// type and the new nominal size. UpdateDiameterOutSide reads SleeveType, so
				// storing the type later would size for the old type.
				SleeveType = StringConvert.ToEnum<SleeveTypeCylinder>(value);
				UpdateSleeveNominalDiameterSize(StringConvert.ToEnum<SleeveTypeCylinder>(value));
				UpdateDiameterOutSide(SleeveNominalDiameterSize);
			}
			else if (name == "SleeveNominalDiameterSize")
			{
				// Setting the nominal size also resets the outer diameter to the settings' value
				// for the current type. Setting DiameterOutSide directly leaves the nominal size
				// alone.
				SleeveNominalDiameterSize = StringConvert.ToDouble(value);
				UpdateDiameterOutSide(StringConvert.ToDouble(value));
			}
			else if (name == "DiameterOutSide")
			{
				DiameterOutSide = StringConvert.ToDouble(value);
			}
			else if (name == "Length")
			{
				Length = StringConvert.ToDouble(value);
			}
			else if (name == "Height")
			{
				Height = StringConvert.ToDouble(value);
			}
			else if (name == "Height_NoCommand")
			{
				Height = StringConvert.ToDouble(value);
			}
			else if (name == "TopHeight")
			{
				IntervalFromTop = StringConvert.ToDouble(value);
			}
			else if (name == "BottomHeight")
			{
				IntervalFromBottom = StringConvert.ToDouble(value);
			}
			else if (name == "BaseFloorName")
			{
				BaseFloorName = value;
			}
			else if (name == "SleeveNumber")
			{
				SleeveNumber = StringConvert.ToInt32(value);
			}
			else if (name == "SleeveNumberPrefix")
			{
				SleeveNumberPrefix = value;
			}
			else if (name == "SleeveNumberSuffix")
			{
				SleeveNumberSuffix = value;
			}
			else if (name == "TubaRadiusOffset")
			{
				TubaRadiusOffset = StringConvert.ToDouble(value);
			}
			else if (name == "TubaThickness")
			{
				TubaThickness = StringConvert.ToDouble(value);
			}
			else if (name == "PurposeManual")
			{
				PurposeManual = StringConvert.ToEnum<PurposeManualInfo>(value);
			}
			else if (name == "ManualPurposeKindProperty")
			{
				ManualPurposeFullKey = value;
			}
			else if (name == "ManualPurposeGroupNameProperty")
			{
				ManualPurposeFullKey = value;
			}
			else if (name == "ManualPurposeNameProperty")
			{
				ManualPurposeFullKey = value;
			}
			else if (name == "FreePurposeKindProperty")
			{
				FreePurposeKind = value;
			}
			else if (name == "FreePurposeGroupNameProperty")
			{
				FreePurposeGroup = value;
			}
			else if (name == "FreePurposeNameProperty")
			{
				FreePurpose = value;
			}
			else if (name == "IsSupport")
			{
				IsSupport = StringConvert.ToBoolean(value);
			}
			else if (name == "BasePoint")
			{
				Point center = Point.Parse(value);
				BasePoint = center;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Collects every failing rule rather than stopping at the first. errs may be null when
		/// only the result is needed. The flange checks run for every sleeve type, not only
		/// RealPipe2.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters(StringCollection errs)
		{
			bool result = true;
			if (SleeveNominalDiameterSize < 0.01)
			{
				result = false;
				errs?.Add("サイズ(φ)に0以下の数字は指定できません");
			}
			if (DiameterOutSide < 0.01)
			{
				result = false;
				errs?.Add("外径(mm)に0以下の数字は指定できません");
			}
			if (Length < 0.01)
			{
				result = false;
				errs?.Add("長さに0以下の数値は指定できません");
			}
			if (TubaRadiusOffset <= 0.0)
			{
				result = false;
				errs?.Add("ツバのサイズに0以下の数値は指定できません");
			}
			if (TubaThickness <= 0.0)
			{
				result = false;
				errs?.Add("ツバの厚みに0以下の数値は指定できません");
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Lists the parameters offered for parameter links. Unlike GetPropertyIDs, the flange
		/// entries are always included here.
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
			parameterNamesOfParameterLink.Add("Route.SleeveType");
			parameterNamesOfParameterLink.Add("Route.SleeveNominalDiameterSize");
			parameterNamesOfParameterLink.Add("Route.DiameterOutSide");
			parameterNamesOfParameterLink.Add("Route.TubaRadiusOffset");
			parameterNamesOfParameterLink.Add("Route.TubaThickness");
			parameterNamesOfParameterLink.Add("Route.Length");
			parameterNamesOfParameterLink.Add("Route.Height_NoCommand");
			parameterNamesOfParameterLink.Add("Route.TopHeight");
			parameterNamesOfParameterLink.Add("Route.BottomHeight");
			parameterNamesOfParameterLink.Add("Route.BaseFloorName");
			parameterNamesOfParameterLink.Add("Route.SleeveNumber");
			parameterNamesOfParameterLink.Add("Route.FormatedSleeveNumber");
			parameterNamesOfParameterLink.Add("FormatedString.FormatedSize");
			GC.KeepAlive(this);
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
			propertyIDs.Add("Route.SleeveType");
			propertyIDs.Add("Route.SleeveNominalDiameterSize");
			propertyIDs.Add("Route.DiameterOutSide");
			// The flange offset and thickness are only offered for RealPipe2, the one type that
			// draws a flange.
			if (sleeveType == SleeveTypeCylinder.RealPipe2)
			{
				propertyIDs.Add("Route.TubaRadiusOffset");
				propertyIDs.Add("Route.TubaThickness");
			}
			propertyIDs.Add("Route.Length");
			propertyIDs.Add("Route.Height_NoCommand");
			propertyIDs.Add("Route.TopHeight");
			propertyIDs.Add("Route.BottomHeight");
			propertyIDs.Add("Route.BaseFloorName");
			propertyIDs.Add("Route.SleeveNumber");
			propertyIDs.Add("Route.FormatedSleeveNumber");
			propertyIDs.Add("Route.SleeveNumberPrefix");
			propertyIDs.Add("Route.SleeveNumberSuffix");
			propertyIDs.Add("Route.PurposeManual");
			propertyIDs.Add("Route.PurposeKind");
			propertyIDs.Add("Route.PurposeGroupName");
			propertyIDs.Add("Route.PurposeName");
			propertyIDs.Add("Route.ManualPurposeKindProperty");
			propertyIDs.Add("Route.ManualPurposeGroupNameProperty");
			propertyIDs.Add("Route.ManualPurposeNameProperty");
			propertyIDs.Add("Route.FreePurposeKindProperty");
			propertyIDs.Add("Route.FreePurposeGroupNameProperty");
			propertyIDs.Add("Route.FreePurposeNameProperty");
			propertyIDs.Add("Route.IsSupport");
			propertyIDs.Add("FormatedString.FormatedSize");
			propertyIDs.Add("Geometry.BasePoint");
			propertyIDs.Add("Geometry.StartPoint");
			propertyIDs.Add("Geometry.EndPoint");
			propertyIDs.Add("Geometry.Normal");
			propertyIDs.Add("Geometry.Vector");
			GC.KeepAlive(this);
			return propertyIDs;
		}

		/// <summary>
		/// Only the axis line is offered for measuring, which MeasureMove then edits as the
		/// sleeve's length.
		/// </summary>
		public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
		{
			StringCollection measureIDs = new StringCollection();
			measureIDs.Add("Line.OnLineCenter");
			GC.KeepAlive(this);
			return measureIDs;
		}

		/// <summary>
		/// Enables PsetCEQ output for any class the base returns. IFC2x3 also gets an ObjectType
		/// label of "ProvisionForVoid".
		/// </summary>
		public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
		{
			IfcEntityClass ifcEntityClass = base.GetIfcEntityClass(representationType, schemaVersion);
			if (ifcEntityClass == null)
			{
				return ifcEntityClass;
			}
			ifcEntityClass.IsOutputPsetCEQ = true;
			if (schemaVersion == IfcSchemaVersionInfo.Versions.IFC2x3)
			{
				ifcEntityClass.AddEntityClassKey("ObjectType.IfcLabel", "ProvisionForVoid", true);
			}
			GC.KeepAlive(this);
			return ifcEntityClass;
		}

		/// <summary>
		/// For RealPipe2, items whose exact type is Cylinder are replaced by polygon meshes that
		/// keep their pen, paint and colour. Other sleeve types and non-cylinder items pass through
		/// unchanged.
		/// </summary>
		public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
		{
			PrimitiveList primitiveList = new PrimitiveList();
			foreach (Primitive item in CreatePrimitiveList())
			{
				if (SleeveType == SleeveTypeCylinder.RealPipe2 && item.GetType() == typeof(Cylinder))
				{
					Cylinder cylinder = item as Cylinder;
					ValleLia.Primitives.PolygonMesh polygonMesh = new ValleLia.Primitives.PolygonMesh();
					polygonMesh.PenColor = cylinder.PenColor;
					polygonMesh.PenPattern = cylinder.PenPattern;
					polygonMesh.PenWidth = cylinder.PenWidth;
					polygonMesh.Paint = cylinder.Paint;
					polygonMesh.CGColor = cylinder.CGColor;
					ValleLia.Math.PolygonMesh polygonMesh2 = new ValleLia.Math.PolygonMesh();
					polygonMesh2.Add(item.CreateMesh(divide));
					polygonMesh.SetShape(polygonMesh2);
					primitiveList.Add(polygonMesh);
				}
				else
				{
					primitiveList.Add(item);
				}
			}
			GC.KeepAlive(this);
			return primitiveList;
		}

		/// <summary>
		/// Draws the stored cylinder directly unless its look must change. In drawings comparison,
		/// an unpainted cylinder is cloned and drawn. In check mode, a check colour is applied to a
		/// clone, and at most one clone is made. Recolouring never reaches the entity's own
		/// cylinder.
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}
			Primitive primitive = this.primitive;
			bool isCopy = false;
			if (DrawingsComparison && primitive.Paint == PaintFlags.None)
			{
				isCopy = true;
				primitive = primitive.Clone();
				primitive.Paint = PaintFlags.Draw;
			}
			Color empty = Color.Empty;
			if (CheckMode)
			{
				Point basePoint = BasePoint;
				empty = GetDisplayCheckColor(basePoint);
				if (!isCopy)
				{
					primitive = primitive.Clone();
				}
				primitive.SetCGColor(empty);
				primitive.SetPenColor(empty);
			}
			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			// ShapeOfTuba builds a new cylinder each time, so the paint and check colour can be
			// set on it directly.
			if (sleeveType == SleeveTypeCylinder.RealPipe2)
			{
				Cylinder cylinder = ShapeOfTuba;
				if (cylinder != null)
				{
					if (DrawingsComparison && cylinder.Paint == PaintFlags.None)
					{
						cylinder.Paint = PaintFlags.Draw;
					}
					if (!empty.IsEmpty)
					{
						cylinder.SetCGColor(empty);
						cylinder.SetPenColor(empty);
					}
					cylinder.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
				}
			}
			// The centre line is rebuilt from this.primitive, not the possibly recoloured local.
			// Check mode colours it with the check colour, ahead of the centre-line colour
			// setting.
			if (Database.SleeveCenterLineSettings.CenterLineEnabled)
			{
				ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
				line.Shape.S = this.primitive.ShapeOfLower.Center;
				Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				line.Shape.E = shapeOfUpper.Center;
				Point direction = line.Shape.E - line.Shape.S;
				Point offset = direction.UnitVector() * Database.SleeveCenterLineSettings.CenterLineLength;
				if (drawingSurface.TransformScale != 0.0)
				{
					offset /= drawingSurface.TransformScale;
				}
				line.Shape.S -= offset;
				line.Shape.E += offset;
				if (Database.SleeveCenterLineSettings.CenterLinePenWidth == 0)
				{
					line.PenWidth = PenWidth;
				}
				else
				{
					line.SetSystemPenWidth(Database.SleeveCenterLineSettings.CenterLinePenWidth);
				}
				if (Database.SleeveCenterLineSettings.CenterLinePenPattern == 0)
				{
					line.PenPattern = PenPattern;
				}
				else
				{
					line.PenPattern = Database.SleeveCenterLineSettings.CenterLinePenPattern;
				}
				if (!empty.IsEmpty)
				{
					line.SetCGColor(empty);
					line.SetPenColor(empty);
				}
				else if (Database.SleeveCenterLineSettings.CenterLinePenColor == 0)
				{
					line.PenColor = PenColor;
				}
				else
				{
					line.PenColor = Database.SleeveCenterLineSettings.CenterLinePenColor;
				}
				line.HL_NoneHiddenLine = true;
				line.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			GC.KeepAlive(this);
			return drawEntity;
		}

		/// <summary>
		/// Offers snap points at the circle quadrants and centres, lines on both end circles and
		/// the axis, and two side lines on opposite sides of the cylinder.
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints searchPoints = new SearchPoints();
			Point centerPointOfLower = CenterPointOfLower;
			searchPoints.AddPoint("CenterPointOfLower", centerPointOfLower, drawingSurface);
			Point rightPointOfLower = RightPointOfLower;
			searchPoints.AddPoint("RightPointOfLower", rightPointOfLower, drawingSurface);
			Point leftPointOfLower = LeftPointOfLower;
			searchPoints.AddPoint("LeftPointOfLower", leftPointOfLower, drawingSurface);
			Point topPointOfLower = TopPointOfLower;
			searchPoints.AddPoint("TopPointOfLower", topPointOfLower, drawingSurface);
			Point bottomPointOfLower = BottomPointOfLower;
			searchPoints.AddPoint("BottomPointOfLower", bottomPointOfLower, drawingSurface);
			Point centerPointOfUpper = CenterPointOfUpper;
			searchPoints.AddPoint("CenterPointOfUpper", centerPointOfUpper, drawingSurface);
			Point rightPointOfUpper = RightPointOfUpper;
			searchPoints.AddPoint("RightPointOfUpper", rightPointOfUpper, drawingSurface);
			Point leftPointOfUpper = LeftPointOfUpper;
			searchPoints.AddPoint("LeftPointOfUpper", leftPointOfUpper, drawingSurface);
			Point topPointOfUpper = TopPointOfUpper;
			searchPoints.AddPoint("TopPointOfUpper", topPointOfUpper, drawingSurface);
			Point bottomPointOfUpper = BottomPointOfUpper;
			searchPoints.AddPoint("BottomPointOfUpper", bottomPointOfUpper, drawingSurface);
			Point centerPoint = CenterPoint;
			searchPoints.AddPoint("CenterPoint", centerPoint, drawingSurface);
			searchPoints.AddOnLine("OnLineOfLower", primitive.ShapeOfLower, drawingSurface);
			Circle shapeOfUpper = primitive.ShapeOfUpper;
			searchPoints.AddOnLine("OnLineOfUpper", shapeOfUpper, drawingSurface);
			Point upperCenter = CenterPointOfUpper;
			Point lowerCenter = CenterPointOfLower;
			searchPoints.AddOnLine("OnLineCenter", lowerCenter, upperCenter, drawingSurface);
			// Without a drawing surface, the side lines start from the circle's Vector. With a
			// surface, Normal is mapped into view space, its perpendicular is taken and mapped
			// back, so the lines lie where that view direction points.
			Cylinder cylinder = primitive;
			Point vector = cylinder.ShapeOfLower.Vector;
			if (drawingSurface != null)
			{
				Point normal = cylinder.ShapeOfLower.Normal;
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				normal *= transformMatrix;
				vector = normal.Vertical();
				Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
				vector *= transformReverseMatrix;
			}
			Point anglePoint = vector + primitive.ShapeOfLower.Center;
			double ridgeAngle = primitive.ShapeOfLower.GetAngle(anglePoint);
			ridgeAngle = ValleLia.Math.Angle.Revise360(ridgeAngle);
			// The second line is the first angle plus 180, and both are rounded. For example, 30.4
			// and 210.4 become 30 and 210 before their points and names are generated.
			double oppositeAngle = ValleLia.Math.Angle.Revise360(ridgeAngle + 180.0);
			ridgeAngle = Calc.Round(ridgeAngle);
			oppositeAngle = Calc.Round(oppositeAngle);
			Point upperPoint = get_OnLineCircumOfUpper(ridgeAngle);
			Point lowerPoint = get_OnLineCircumOfLower(ridgeAngle);
			ValleLia.Math.Line ridge = new ValleLia.Math.Line(lowerPoint, upperPoint);
			searchPoints.AddOnLine(PrmName.get_OnLineRidges(ridgeAngle), ridge, drawingSurface);
			Point upperPoint2 = get_OnLineCircumOfUpper(oppositeAngle);
			Point lowerPoint2 = get_OnLineCircumOfLower(oppositeAngle);
			ValleLia.Math.Line ridge2 = new ValleLia.Math.Line(lowerPoint2, upperPoint2);
			searchPoints.AddOnLine(PrmName.get_OnLineRidges(oppositeAngle), ridge2, drawingSurface);
			GC.KeepAlive(this);
			return searchPoints;
		}

		/// <summary>
		/// Radius handles sit on the lower circle, on-axis handles sit on both end centres, and
		/// rotate and move handles sit at BasePoint.
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();
			Matrix transformMatrix = drawingSurface.TransformMatrix;
			Point viewNormal = Normal * transformMatrix;
			// A near-zero view Z of Normal means the axis lies in the view plane. Only two radius
			// handles are made then, at the outline points across the axis. Otherwise all four
			// quadrant points get handles.
			if (Calc.IsNearZero(viewNormal.Z))
			{
				Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
				Point point = viewNormal.Vertical() * transformReverseMatrix;
				Point point2 = point * (DiameterOutSide * 0.5);
				Point point3 = CenterPointOfLower - point2;
				Point point4 = point * (DiameterOutSide * 0.5);
				Point rightPoint = CenterPointOfLower + point4;
				Point leftDirection = -point;
				Point normal = Normal;
				Point center = CenterPointOfLower;
				double radius = DiameterOutSide * 0.5;
				Tracker item = CreateModifyRadiusOfCircleTracker(drawingSurface, "LeftPointOfLower", point3, center, normal, leftDirection, radius, true, false);
				trackers.Add(item);
				Point normal2 = Normal;
				Point center2 = CenterPointOfLower;
				double radius2 = DiameterOutSide * 0.5;
				Tracker item2 = CreateModifyRadiusOfCircleTracker(drawingSurface, "RightPointOfLower", rightPoint, center2, normal2, point, radius2, true, false);
				trackers.Add(item2);
			}
			else
			{
				Point yVector = YVector;
				Point normal3 = Normal;
				Point center3 = CenterPointOfLower;
				Point topPoint = TopPointOfLower;
				double radius3 = DiameterOutSide * 0.5;
				Tracker item3 = CreateModifyRadiusOfCircleTracker(drawingSurface, "TopPointOfLower", topPoint, center3, normal3, yVector, radius3);
				trackers.Add(item3);
				Point bottomDirection = -YVector;
				Point normal4 = Normal;
				Point center4 = CenterPointOfLower;
				Point bottomPoint = BottomPointOfLower;
				double radius4 = DiameterOutSide * 0.5;
				Tracker item4 = CreateModifyRadiusOfCircleTracker(drawingSurface, "BottomPointOfLower", bottomPoint, center4, normal4, bottomDirection, radius4);
				trackers.Add(item4);
				Point leftDirection2 = -Vector;
				Point normal5 = Normal;
				Point center5 = CenterPointOfLower;
				Point leftPoint = LeftPointOfLower;
				double radius5 = DiameterOutSide * 0.5;
				Tracker item5 = CreateModifyRadiusOfCircleTracker(drawingSurface, "LeftPointOfLower", leftPoint, center5, normal5, leftDirection2, radius5);
				trackers.Add(item5);
				Point vector = Vector;
				Point normal6 = Normal;
				Point center6 = CenterPointOfLower;
				Point rightPoint2 = RightPointOfLower;
				double radius6 = DiameterOutSide * 0.5;
				Tracker item6 = CreateModifyRadiusOfCircleTracker(drawingSurface, "RightPointOfLower", rightPoint2, center6, normal6, vector, radius6);
				trackers.Add(item6);
			}
			// The upper handle drags along Normal and the lower one along its reverse.
			// ModifyOnAxis recognises these two names.
			Point upperDirection = Normal;
			Point upperCenter = CenterPointOfUpper;
			Point upperBasePoint = CenterPointOfUpper;
			Tracker item7 = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", upperBasePoint, upperCenter, upperDirection);
			trackers.Add(item7);
			Point lowerDirection = Normal * -1.0;
			Point lowerCenter = CenterPointOfLower;
			Point lowerBasePoint = CenterPointOfLower;
			Tracker item8 = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", lowerBasePoint, lowerCenter, lowerDirection);
			trackers.Add(item8);
			Point vector2 = Vector;
			Point normal7 = Normal;
			Point basePoint2 = BasePoint;
			Tracker item9 = CreateRotateTracker(drawingSurface, basePoint2, GetRotateTrackerAngle(normal7, vector2, null));
			trackers.Add(item9);
			Point basePoint3 = BasePoint;
			Tracker item10 = CreateMoveTracker(drawingSurface, basePoint3);
			trackers.Add(item10);
			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>
		/// Adds hidden-line items for the cylinder, the flange for RealPipe2 and, when enabled, the
		/// extended centre line, with the same pen fallbacks as drawing.
		/// </summary>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			HiddenEntity hiddenEntity = CreateBasicHiddenEntity(drawingSurface, gap);
			if (hiddenEntity == null)
			{
				return null;
			}
			primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			Point offset;
			if (sleeveType == SleeveTypeCylinder.RealPipe2)
			{
				Cylinder cylinder = ShapeOfTuba;
				if (cylinder != null)
				{
					cylinder.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
				}
			}
			if (Database.SleeveCenterLineSettings.CenterLineEnabled)
			{
				ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
				line.Shape.S = primitive.ShapeOfLower.Center;
				Circle shapeOfUpper = primitive.ShapeOfUpper;
				line.Shape.E = shapeOfUpper.Center;
				Point direction = line.Shape.E - line.Shape.S;
				offset = direction.UnitVector() * Database.SleeveCenterLineSettings.CenterLineLength;
				if (drawingSurface.TransformScale != 0.0)
				{
					offset /= drawingSurface.TransformScale;
				}
				line.Shape.S -= offset;
				line.Shape.E += offset;
				if (Database.SleeveCenterLineSettings.CenterLinePenWidth == 0)
				{
					line.PenWidth = PenWidth;
				}
				else
				{
					line.SetSystemPenWidth(Database.SleeveCenterLineSettings.CenterLinePenWidth);
				}
				if (Database.SleeveCenterLineSettings.CenterLinePenPattern == 0)
				{
					line.PenPattern = PenPattern;
				}
				else
				{
					line.PenPattern = Database.SleeveCenterLineSettings.CenterLinePenPattern;
				}
				if (Database.SleeveCenterLineSettings.CenterLinePenColor == 0)
				{
					line.PenColor = PenColor;
				}
				else
				{
					line.PenColor = Database.SleeveCenterLineSettings.CenterLinePenColor;
				}
				line.HL_NoneHiddenLine = true;
				line.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			}
			GC.KeepAlive(this);
			return hiddenEntity;
		}

		/// <summary>
		/// Shades a slightly oversized clone, 2 longer and 1 wider in radius, shifted back 1 so it
		/// sticks out 1 at each end. A length of 200 and radius 50 give a cylinder from -1 to 201
		/// of radius 51. The flange is shaded at its own size.
		/// </summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
			{
				return null;
			}
			Color displayCheckColor = default(Color);
			if (CheckMode)
			{
				Point basePoint = BasePoint;
				displayCheckColor = GetDisplayCheckColor(basePoint);
			}
			Cylinder cylinder = primitive.Clone() as Cylinder;
			cylinder.Depth += 2.0;
			cylinder.ShapeOfLower.Radius += 1.0;
			Point offset = cylinder.ShapeOfLower.Normal * 1.0;
			cylinder.ShapeOfLower.Center -= offset;
			if (CheckMode)
			{
				cylinder.SetCGColor(displayCheckColor);
			}
			cylinder.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			if (sleeveType == SleeveTypeCylinder.RealPipe2)
			{
				Cylinder cylinder3 = ShapeOfTuba;
				if (cylinder3 != null)
				{
					if (CheckMode)
					{
						cylinder3.SetCGColor(displayCheckColor);
					}
					cylinder3.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
				}
			}
			GC.KeepAlive(this);
			return shadingEntity;
		}

		/// <summary>
		/// The primitives come from the two-argument GetPrimitives. Check mode sets only the pen
		/// colour of each exported item.
		/// </summary>
		public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			ExportPrimitives exportPrimitives = CreateBasicExportPrimitives(drawingSurface);
			if (exportPrimitives == null)
			{
				return null;
			}
			exportPrimitives.AddRange(GetPrimitives(drawingSurface, true));
			if (CheckMode)
			{
				Point basePoint = BasePoint;
				Color displayCheckColor = GetDisplayCheckColor(basePoint);
				foreach (Primitive item in exportPrimitives)
				{
					item.SetPenColor(displayCheckColor);
				}
			}
			GC.KeepAlive(this);
			return exportPrimitives;
		}

		/// <summary>
		/// Returns a default box whose centre is set to BasePoint, with no extent from the
		/// cylinder. The parameterless overload returns the cylinder's real bounds.
		/// </summary>
		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			Box result = default(Box);
			Point basePoint = BasePoint;
			result.Center = basePoint;
			return result;
		}

		public override Box GetBoundingBox()
		{
			Box boundingBox = primitive.GetBoundingBox();
			GC.KeepAlive(this);
			return boundingBox;
		}

		/// <summary>
		/// Returns null, so a sleeve supplies no interference item.
		/// </summary>
		public override InterferenceItem GetInterferenceItem(double[] clearances, [MarshalAs(UnmanagedType.U1)] bool insulation, [MarshalAs(UnmanagedType.U1)] bool resistCover)
		{
			return null;
		}

		/// <summary>
		/// Tests only CenterPoint against the clip box, so a sleeve whose midpoint is outside
		/// counts as outside even if an end is inside.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			Point centerPoint = CenterPoint;
			bool result = viewport.ClipBox.Intersects(centerPoint);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// File versions below 5 return null. Otherwise a 37-field row is built, with indices 0 and
		/// 1 left null: a type code, nominal size, flag by sleeve type, base point twice, end
		/// point, normal and vector.
		/// </summary>
		public override string[] GetArchitectureCEQFormat(double fileVersion, Viewport activeViewport, [MarshalAs(UnmanagedType.U1)] bool isIfcLoad)
		{
			if (fileVersion < 5.0)
			{
				return null;
			}
			var ceqData = new string[37];
			Point endPoint = default(Point);
			Point vector = default(Point);
			Point normal = default(Point);
			ceqData[2] = "10";
			ceqData[3] = "2";
			string sizeText = "D=" + SleeveNominalDiameterSize;
			ceqData[4] = sizeText;
			switch (sleeveType)
			{
			case SleeveTypeCylinder.Void:
				ceqData[5] = "FG=1";
				break;
			case SleeveTypeCylinder.RealPipe:
				ceqData[5] = "FG=4";
				break;
			case SleeveTypeCylinder.RealPipe2:
				ceqData[5] = "FG=5";
				break;
			case SleeveTypeCylinder.SteelFrameSleeve:
				ceqData[5] = "FG=2";
				break;
			case SleeveTypeCylinder.DryConduitPipe:
				ceqData[5] = "FG=3";
				break;
			default:
				ceqData[5] = "FG=1";
				break;
			}
			ceqData[6] = "DT=P";
			ceqData[7] = "0";
			ceqData[8] = "0";
			ceqData[9] = "0";
			ceqData[10] = "0";
			ceqData[11] = "0";
			ceqData[12] = "0";
			ceqData[13] = "0";
			ceqData[14] = "0";
			ceqData[15] = "0";
			ceqData[16] = "0";
			ceqData[17] = "0";
			ceqData[18] = "0";
			ceqData[19] = "0";
			ceqData[20] = "0";
			ceqData[21] = "0";
			ceqData[22] = "0";
			ceqData[23] = "0";
			Point basePoint = BasePoint;
			ceqData[24] = GetCEQPoint(basePoint, isIfcLoad);
			Point basePoint2 = BasePoint;
			ceqData[25] = GetCEQPoint(basePoint2, isIfcLoad);
			// A vertical sleeve's BasePoint is its far end, so the end point goes back along
			// Normal and the normal is reversed. Either way the exported axis runs from the base
			// point to the other end with its true direction.
			if (IsVertical)
			{
				Point offset = Normal * Length;
				endPoint = BasePoint - offset;
				normal = -Normal;
				vector = Vector;
			}
			else
			{
				Point offset2 = Normal * Length;
				endPoint = BasePoint + offset2;
				normal = Normal;
				vector = Vector;
			}
			ceqData[26] = GetCEQPoint(endPoint, isIfcLoad);
			ceqData[27] = "0";
			ceqData[28] = "0";
			ceqData[29] = normal.ToCEQString();
			ceqData[30] = vector.ToCEQString();
			ceqData[31] = "0";
			ceqData[32] = "0";
			ceqData[33] = "0";
			ceqData[34] = "0";
			// The last two fields are "0" below version 7 and empty from version 7 on.
			if (fileVersion < 7.0)
			{
				ceqData[35] = "0";
				ceqData[36] = "0";
			}
			else
			{
				ceqData[35] = "";
				ceqData[36] = "";
			}
			GC.KeepAlive(this);
			return ceqData;
		}

		/// <summary>
		/// Without a viewport, this is BasePoint.Z. Otherwise each bounding-box corner is mapped to
		/// paper space and the largest paper Z is kept; the first corner seeds the value.
		/// </summary>
		public override double GetZOrderForExport2D(Viewport viewport)
		{
			if (viewport == null)
			{
				Point basePoint = BasePoint;
				return basePoint.Z;
			}
			Box boundingBox = primitive.GetBoundingBox();
			PointArray edges = boundingBox.GetEdges();
			Point result = default(Point);
			int edgeIndex = 0;
			if (0 < edges.Count)
			{
				do
				{
					Point edge = edges[edgeIndex];
					Point point = viewport.PointToPaper(edge);
					if (edgeIndex == 0 || result.Z < point.Z)
					{
						result = point;
					}
					edgeIndex++;
				}
				while (edgeIndex < edges.Count);
			}
			GC.KeepAlive(this);
			return result.Z;
		}

		/// <summary>
		/// Moves the whole cylinder by the move vector, after clearing the cache and calling
		/// Backup.
		/// </summary>
		public virtual void Move(MoveArg arg)
		{
			ClearCachePurposeData();
			Backup();
			primitive.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Moves the cylinder so the base point sits at the origin, rotates it, then moves it back,
		/// which rotates about arg.BasePoint. Scale and Reverse use the same bracket.
		/// </summary>
		public virtual void Rotate(RotateArg arg)
		{
			ClearCachePurposeData();
			Backup();
			Point toOrigin = -arg.BasePoint;
			primitive.Move(toOrigin);
			primitive.Rotate(arg.RotateMatrix);
			primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		public virtual void Scale(ScaleArg arg)
		{
			ClearCachePurposeData();
			Backup();
			Point toOrigin = -arg.BasePoint;
			primitive.Move(toOrigin);
			primitive.Scale(arg.Scale);
			primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		public virtual void Reverse(ReverseArg arg)
		{
			ClearCachePurposeData();
			Backup();
			Point toOrigin = -arg.BasePoint;
			primitive.Move(toOrigin);
			primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Measure edit of the sleeve's length along its axis, as a box sleeve's depth measure: a
		/// vertical sleeve follows a dragged upper-end point, a horizontal one a dragged lower-end
		/// point, and the other end stays where it is.
		/// </summary>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// The cache is cleared and Backup called before the point lookups, so a false return
			// after this step still follows a Backup.
			if (arg.BasePointName == arg.MovePointName)
			{
				return false;
			}
			ClearCachePurposeData();
			Backup();
			string str = null;
			if (!GetParameter(arg.BasePointName, ref str))
			{
				return false;
			}
			Point basePoint = Point.Parse(str);
			str = null;
			if (!GetParameter(arg.MovePointName, ref str))
			{
				return false;
			}
			Point movePoint = Point.Parse(str);
			double length = 0;
			if (!arg.MeasureMoveDepth(primitive.ShapeOfLower, ref length, basePoint, movePoint, false))
			{
				return false;
			}
			// Both branches keep the undragged end fixed. For a vertical sleeve of length 200 with
			// its upper end dragged to 300, the base moves 100 along Normal and then the Length
			// setter moves the lower end back to where it was. For a level sleeve with its lower
			// end dragged, the base moves against Normal while the upper end stays put.
			if (IsVertical)
			{
				if (arg.MovePointLabel.EndsWith("OfUpper"))
				{
					this.BasePoint = this.BasePoint + this.Normal * (length - this.Length);
				}
			}
			else if (arg.MovePointLabel.EndsWith("OfLower"))
			{
				this.BasePoint = this.BasePoint + this.Normal * (this.Length - length);
			}
			this.Length = length;
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Clones of the sleeve cylinder and, for RealPipe2, the flange, without a centre line.
		/// GetIfcPrimitiveList starts from this list.
		/// </summary>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitiveList = new PrimitiveList();
			primitiveList.Add(primitive.Clone());
			if (sleeveType == SleeveTypeCylinder.RealPipe2)
			{
				Cylinder cylinder = ShapeOfTuba;
				if (cylinder != null)
				{
					primitiveList.Add(cylinder.Clone());
				}
			}
			GC.KeepAlive(this);
			return primitiveList;
		}

		/// <summary>
		/// Handles only the two end-centre handles; other names just clear the cache and call
		/// Backup. Outside centre mode, the dragged end moves and the other stays. The new length
		/// passes through Calc.GetAboveMinimumValue with the current length.
		/// </summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			ClearCachePurposeData();
			Backup();
			if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
			{
				if (!arg.basePointIsCenter)
				{
					double value = arg.Value;
					double aboveMinimumValue = Calc.GetAboveMinimumValue(false, Length, value);
					if (IsVertical)
					{
						if (arg.Name == "CenterPointOfUpper")
						{
							Point point = Normal * (aboveMinimumValue - Length);
							Point newBasePoint = BasePoint + point;
							BasePoint = newBasePoint;
						}
					}
					else if (arg.Name == "CenterPointOfLower")
					{
						Point point2 = Normal * (Length - aboveMinimumValue);
						Point point3 = BasePoint + point2;
						BasePoint = point3;
					}
					Length = aboveMinimumValue;
				}
				else
				{
					// In centre mode, the drag distance counts for half the length, and each end
					// moves by half the change, so CenterPoint stays put. A length of 200 with a
					// value of 150 gives 300, and both ends move out by 50.
					double dragLength = arg.Value * 2.0;
					double length = Length;
					double aboveMinimumValue2 = Calc.GetAboveMinimumValue(false, length, dragLength);
					if (IsVertical)
					{
						Point offset = Normal * ((aboveMinimumValue2 - Length) * 0.5);
						Point basePoint2 = BasePoint + offset;
						BasePoint = basePoint2;
					}
					else
					{
						Point offset2 = Normal * ((Length - aboveMinimumValue2) * 0.5);
						Point basePoint = BasePoint + offset2;
						BasePoint = basePoint;
					}
					Length = aboveMinimumValue2;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Only handles names ending in "Lower", the only radius handles CreateTrackers makes. The
		/// nominal size is then set to the new outer diameter.
		/// </summary>
		public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
		{
			ClearCachePurposeData();
			Backup();
			double value = Calc.RoundEntity(arg.Radius);
			if (arg.Name.EndsWith("Lower"))
			{
				// When the opposite point is the anchor, the centre moves along the drag direction
				// by the radius change, after Normal times Point.Valvavan of Normal and that
				// offset is subtracted. Growing from 50 to 70 moves the centre 20 toward the
				// dragged side.
				if (arg.IsBaseOppositePoint)
				{
					Point offset = arg.Vector * (value - primitive.ShapeOfLower.Radius);
					Point normalPart = primitive.ShapeOfLower.Normal * Point.Valvavan(primitive.ShapeOfLower.Normal, offset);
					offset -= normalPart;
					primitive.ShapeOfLower.Center += offset;
				}
				primitive.ShapeOfLower.Radius = value;
				SleeveNominalDiameterSize = DiameterOutSide;
			}
		}

		/// <summary>
		/// A single-point wrapper over the list overload.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SleeveContains(Point point)
		{
			PointArray pointArray = default(PointArray);
			pointArray = new PointArray();
			pointArray.Add(point);
			GC.KeepAlive(this);
			return SleeveContains(ref pointArray);
		}

		/// <summary>
		/// Points are mapped into a frame where the axis is Z, and each must lie between the lower
		/// centre's Z and that plus Length, and within the radius in XY, each test widened by
		/// epsilonEnvAuto. The list runs from the end, so removing a contained point does not shift
		/// unvisited indices. The first point outside returns false and leaves the earlier removals
		/// in place. An empty list returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SleeveContains(ref PointArray points)
		{
			Point point = default(Point);
			if (IsExternal && ExternalID != 0)
			{
				point = ExternalBasePoint;
			}
			Matrix lineMatrix = Matrix.ToPlane(Normal, Vector);
			Circle shapeOfLower = primitive.ShapeOfLower;
			shapeOfLower.Center += point;
			shapeOfLower *= lineMatrix;
			for (int pointIndex = points.Count - 1; pointIndex >= 0; pointIndex--)
			{
				Point point2 = points[pointIndex] * lineMatrix;
				double z = point2.Z;
				if (shapeOfLower.Center.Z > z + epsilonEnvAuto || z - epsilonEnvAuto > Length + shapeOfLower.Center.Z)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (shapeOfLower.Radius + epsilonEnvAuto < shapeOfLower.Center.DistanceXY(point2))
				{
					GC.KeepAlive(this);
					return false;
				}
				points.RemoveAt(pointIndex);
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Matches only the exact same runtime type. The other sleeve's base point is shifted by
		/// this sleeve's external base point, then base point, Normal, outer diameter and length
		/// must all be near.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsNearSleeve(DbEntity dbEntity)
		{
			Point externalBasePoint = default(Point);
			if (IsExternal && ExternalID != 0)
			{
				externalBasePoint = ExternalBasePoint;
			}
			SleeveCylinder other = dbEntity as SleeveCylinder;
			bool result = false;
			if (other != null && GetType() == dbEntity.GetType())
			{
				Point otherBasePoint = other.BasePoint + externalBasePoint;
				Point basePoint = BasePoint;
				if (basePoint.IsNear(otherBasePoint))
				{
					Point normal = other.Normal;
					Point normal2 = Normal;
					if (normal2.IsNear(normal) && Calc.IsNearValue(DiameterOutSide, other.DiameterOutSide) && Calc.IsNearValue(Length, other.Length))
					{
						result = true;
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// True when the box contains any one of the midpoint, the start or the end, each shifted
		/// by ExternalBasePoint for external entities.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool BoxContainsBySleevePoints(Box box)
		{
			Point point = CenterPoint;
			Point startPoint = StartPoint;
			Point endPoint = EndPoint;
			if (IsExternal)
			{
				Point externalBasePoint = ExternalBasePoint;
				point += externalBasePoint;
				Point externalBasePoint2 = ExternalBasePoint;
				startPoint += externalBasePoint2;
				Point externalBasePoint3 = ExternalBasePoint;
				endPoint += externalBasePoint3;
			}
			int hit;
			if (!box.Contains(point) && !box.Contains(startPoint) && !box.Contains(endPoint))
			{
				hit = 0;
			}
			else
			{
				hit = 1;
			}
			GC.KeepAlive(this);
			return hit != 0;
		}

		/// <summary>
		/// Tests the segment s to e against each end circle in turn. The segment's line must pass
		/// within the radius of the circle's centre. The angle between the circle's Normal and the
		/// segment, folded by Angle.ReviseHalf, must be at most 60.1 in size. The segment's
		/// crossing of the circle plane must lie on the segment, strictly inside the radius. The
		/// first circle that passes returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SleeveContainsRoute(Point s, Point e)
		{
			Circle[] array = new Circle[2]
			{
				primitive.ShapeOfLower,
				primitive.ShapeOfUpper
			};
			for (int i = 0; i < 2; i++)
			{
				Circle circle = array[i];
				if (IsExternal)
				{
					Point externalBasePoint = ExternalBasePoint;
					circle.Move(externalBasePoint);
				}
				ValleLia.Math.Line line = new ValleLia.Math.Line(s, e);
				double distance = line.Distance(circle.Center);
				if (!(distance > circle.Radius))
				{
					Point routeVector = e - s;
					Point point = routeVector.UnitVector();
					double axisAngle = ValleLia.Math.Angle.ReviseHalf(circle.Normal.Angle(point));
					if (!(System.Math.Abs(axisAngle) > 60.1))
					{
						Point point2 = Plane.Project(circle.Center, circle.Normal, s, point);
						if (ValleLia.Math.Line.IsOnLine(s, e, point2))
						{
							double radius = circle.Radius;
							if (!(circle.Center.Distance(point2) >= radius))
							{
								GC.KeepAlive(this);
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the same on-demand cache build as the purpose getters. When no cache exists, a new
		/// empty dictionary is returned, so changes to it are not kept.
		/// </summary>
		public virtual DbEntitiesDictionary GetPassedRouteEntities()
		{
			if (cachePurposeInfo == null)
			{
				Database database = Database;
				if (database.IsExternal)
				{
					database = database.ParentDatabase;
				}
				if (database != null)
				{
					database.Document.CreateCacheSleevePurposeData(this);
				}
			}
			if (cachePurposeInfo != null)
			{
				DbEntitiesDictionary passedRouteEntities = cachePurposeInfo.PassedRouteEntities;
				GC.KeepAlive(this);
				return passedRouteEntities;
			}
			return new DbEntitiesDictionary();
		}

		/// <summary>
		/// Does nothing while a cache exists. Otherwise the holder is created first, so its fields
		/// can be passed by ref. If CreateCachePurposeInfo reports failure, the holder is dropped
		/// again, so the next read retries and falls back to placeholders meanwhile.
		/// </summary>
		public virtual void CreateCachePurposeData(SleeveCreatePurposeDataArg arg)
		{
			if (cachePurposeInfo == null)
			{
				cachePurposeInfo = new CachePurposeInfo();
				CachePurposeInfo info = cachePurposeInfo;
				if (!CreateCachePurposeInfo(arg, ref info.Kind, ref info.GroupName, ref info.Name, ref info.PurposeIDKey, ref info.PurposeKindKey, ref info.PurposeGroupKey, ref info.PurposeKey, info.PassedRouteEntities))
				{
					ClearCachePurposeData();
				}
			}
		}

		/// <summary>
		/// Called by every setter or edit that moves, turns or resizes the sleeve. Edits of pen,
		/// hatch, type, number or purpose mode leave the cache in place.
		/// </summary>
		public virtual void ClearCachePurposeData()
		{
			cachePurposeInfo = null;
		}

		/// <summary>
		/// Route information is placed at the axis midpoint whatever connectCenter is. The frame
		/// methods below use the axis as the route vector, YVector as the normal, and the outer
		/// diameter as both width and height.
		/// </summary>
		public virtual Point GetRouteInfomationBasePoint([MarshalAs(UnmanagedType.U1)] bool connectCenter)
		{
			return CenterPoint;
		}

		public virtual Point GetFrameRouteVector()
		{
			return Normal;
		}

		public virtual Point GetFrameRouteNormal()
		{
			return YVector;
		}

		public virtual double GetFrameShapeWidth()
		{
			return DiameterOutSide;
		}

		public virtual double GetFrameShapeHeight()
		{
			return DiameterOutSide;
		}

		public virtual Alignment GetFrameRouteInfomationTextAlignment()
		{
			return Alignment.Center;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsExpSelItem()
		{
			return true;
		}

		public override string GetExpSelFloor()
		{
			return BaseFloorName;
		}

		/// <summary>
		/// Grouping key of entity type and sleeve type, for example
		/// "Architecture.SleeveCylinder.SleeveCylinder\RealPipe". The item key adds the nominal
		/// size after one more backslash.
		/// </summary>
		public override string GetExpSelGroup()
		{
			string text = EntityType + "\\" + SleeveType.ToString();
			GC.KeepAlive(this);
			return text;
		}

		public override string GetExpSelItem()
		{
			string text = "\\";
			string item = EntityType + "\\" + SleeveType.ToString() + text + SleeveNominalDiameterSize;
			GC.KeepAlive(this);
			return item;
		}

		public override string GetExpSelItemPurposeKind()
		{
			return PurposeKind;
		}

		public override string GetExpSelItemPurposeGroupName()
		{
			return PurposeGroupName;
		}

		public override string GetExpSelItemPurposeName()
		{
			return PurposeName;
		}

		/// <summary>
		/// Compares two sleeves in host coordinates, with each shifted by its own external base
		/// point when external. Lower centre, normal within 0.001, parallel vector, radius and
		/// depth within 0.001, type, flange sizes for RealPipe2 and the vertical flag must all
		/// match.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShape(Entity entity)
		{
			Cylinder cylinder = null;
			if (!(entity is SleeveCylinder sleeveCylinder))
			{
				return false;
			}
			Cylinder cylinder2 = primitive;
			cylinder = sleeveCylinder.primitive;
			if (IsExternal)
			{
				cylinder2 = (Cylinder)cylinder2.Clone();
				Point externalBasePoint = ExternalBasePoint;
				cylinder2.Move(externalBasePoint);
			}
			if (entity.IsExternal)
			{
				cylinder = (Cylinder)cylinder.Clone();
				Point externalBasePoint2 = entity.ExternalBasePoint;
				cylinder.Move(externalBasePoint2);
			}
			if (!cylinder2.ShapeOfLower.Center.IsNear(cylinder.ShapeOfLower.Center))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!cylinder2.ShapeOfLower.Normal.IsNear(cylinder.ShapeOfLower.Normal, 0.001))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Point.IsParallel(cylinder2.ShapeOfLower.Vector, cylinder.ShapeOfLower.Vector))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(cylinder2.ShapeOfLower.Radius, cylinder.ShapeOfLower.Radius, 0.001))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(cylinder2.Depth, cylinder.Depth, 0.001))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (SleeveType != sleeveCylinder.SleeveType)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (SleeveType == SleeveTypeCylinder.RealPipe2)
			{
				if (!Calc.IsNearValue(TubaRadiusOffset, sleeveCylinder.TubaRadiusOffset))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (!Calc.IsNearValue(TubaThickness, sleeveCylinder.TubaThickness))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			if (IsVertical != sleeveCylinder.IsVertical)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		public override PointArray GetBasePointForOverlapEntity()
		{
			PointArray pointArray = default(PointArray);
			pointArray = new PointArray();
			Point centerPoint = CenterPoint;
			pointArray.Add(centerPoint);
			if (IsExternal)
			{
				Point externalBasePoint = ExternalBasePoint;
				pointArray.Move(externalBasePoint);
			}
			GC.KeepAlive(this);
			return pointArray;
		}

		/// <summary>
		/// Unlike IsNearShape, this compares no position or direction: outer diameter,
		/// floor-relative top and bottom, length, type, flange sizes for RealPipe2 and the vertical
		/// flag must match.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			if (!(dbEntity is SleeveCylinder sleeveCylinder))
			{
				return false;
			}
			Cylinder cylinder = primitive;
			Cylinder cylinder2 = sleeveCylinder.primitive;
			if (IsExternal)
			{
				cylinder = (Cylinder)cylinder.Clone();
				Point externalBasePoint = ExternalBasePoint;
				cylinder.Move(externalBasePoint);
			}
			if (dbEntity.IsExternal)
			{
				cylinder2 = (Cylinder)cylinder2.Clone();
				Point externalBasePoint2 = dbEntity.ExternalBasePoint;
				cylinder2.Move(externalBasePoint2);
			}
			if (!Calc.IsNearValue(DiameterOutSide, sleeveCylinder.DiameterOutSide))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(IntervalFromTop, sleeveCylinder.IntervalFromTop))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(IntervalFromBottom, sleeveCylinder.IntervalFromBottom))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(Length, sleeveCylinder.Length))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (SleeveType != sleeveCylinder.SleeveType)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (SleeveType == SleeveTypeCylinder.RealPipe2)
			{
				if (!Calc.IsNearValue(TubaRadiusOffset, sleeveCylinder.TubaRadiusOffset))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (!Calc.IsNearValue(TubaThickness, sleeveCylinder.TubaThickness))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			if (IsVertical != sleeveCylinder.IsVertical)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		public override bool HasDrill
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return true;
			}
		}

		public override Point DrillCenterPoint => CenterPoint;

		/// <summary>
		/// The drill cylinder is 20 longer and 1 wider in radius, shifted back 10 so it reaches 10
		/// past each end. A length of 200 gives a drill from -10 to 210.
		/// </summary>
		public override Primitive CreateDrillPrimitive()
		{
			Cylinder cylinder = primitive.Clone() as Cylinder;
			cylinder.Depth += 20.0;
			cylinder.ShapeOfLower.Radius += 1.0;
			Point offset = cylinder.ShapeOfLower.Normal * 10.0;
			cylinder.ShapeOfLower.Center -= offset;
			cylinder.DrillMesh = true;
			GC.KeepAlive(this);
			return cylinder;
		}

		/// <summary>
		/// Asks the outer-diameter settings for the nominal size that goes with the given type and
		/// the current size, then stores it through the rounding setter.
		/// </summary>
		private void UpdateSleeveNominalDiameterSize(SleeveTypeCylinder type)
		{
			double currentSize = sleeveNominalDiameterSize;
			SleeveNominalDiameterSize = Application.SleeveOuterDiameterSettings.GetNominalDiameter(type, currentSize);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sets the outer diameter from the settings for the current SleeveType and the given size.
		/// SetParameter passes the nominal size here, so the type must already be stored.
		/// </summary>
		private void UpdateDiameterOutSide(double outerDiameter)
		{
			DiameterOutSide = Application.SleeveOuterDiameterSettings.GetOuterDiameter(SleeveType, outerDiameter);
			GC.KeepAlive(this);
		}
	}
}
