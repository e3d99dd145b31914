/*
 * Models a rectangular sleeve as a box, keeping all its geometry and pen and hatch attributes in
 * one Cube primitive. The lower rectangle holds position, orientation (Normal, Vector, YVector),
 * width and height, and Depth holds the length along Normal. Setters round their input, call
 * Backup before changing anything, and clear the cached purpose data whenever geometry moves. The
 * purpose getters rebuild that cache on demand by asking the owning document, which calls back
 * into CreateCachePurposeData; purpose text comes from Auto (cache), Manual (a purpose entity
 * found by ID) or Free (stored text) mode. GetParameter, SetParameter, Read and Write map names
 * and file keys onto these same properties, and the remaining members derive drawing, snapping,
 * editing, containment, aggregation and export data from the primitive.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// Apart from primitive, the instance fields hold non-geometric sleeve data. The mutating
	/// setters follow one pattern: compare the new value with the current one, call Backup, then
	/// assign, so Backup runs only when something really changes. Setters that move or resize the
	/// box also call ClearCachePurposeData first, because the Auto purpose is derived from where
	/// the sleeve sits.
	/// </summary>
	[Serializable]
	public class SleeveCube : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, ISleeve, IRoute, IRouteInfomation, IFrameRoute, IBaseFloorName, IDordeNoExport
	{
		/// <summary>
		/// Chooses where the purpose getters take their text from. Auto reads the route-derived
		/// cache, Manual resolves a purpose entity through ManualPurposeID, and Free returns the
		/// stored free-text fields. Newer files persist the member name through ToString, so
		/// renaming a member changes the stored text.
		/// </summary>
		public enum PurposeManualInfo : int
		{
			Auto,
			Manual,
			Free
		}

		/// <summary>
		/// The only geometry store for the sleeve. In this class setters change only ShapeOfLower
		/// and Depth; ShapeOfUpper is only read, as the opposite face used for corners, centers and
		/// edge lines. Pen, hatch, paint and CG colour live on the primitive too.
		/// </summary>
		private Cube primitive;

		/// <summary>
		/// Nominal (inner) sizes, kept apart from the outside sizes on the primitive.
		/// UpdateSleeveNominalDiameterSize derives the outside sizes from these plus twice an outer
		/// thickness; measure and axis edits copy the outside size back into them.
		/// </summary>
		private double sleeveNominalDiameterWidthSize;

		private double sleeveNominalDiameterHeightSize;

		/// <summary>
		/// When true, BasePoint is reported as the lower center plus Normal times Length instead of
		/// the lower center itself. Length, BasePoint, MeasureMove, ModifyOnAxis and the CEQ export
		/// all branch on this flag.
		/// </summary>
		private bool isVertical;

		/// <summary>
		/// Combined with the optional prefix and suffix, and with the text set in the application's
		/// sleeve settings, in FormatedSleeveNumber.
		/// </summary>
		private int sleeveNumber;

		private string sleeveNumberPrefix;

		private string sleeveNumberSuffix;

		private SleeveTypeCube sleeveType;

		private bool isSupport;

		/// <summary>
		/// Null or empty means no stored floor. BaseFloorName then looks up a floor from
		/// BasePoint.Z on each read, without storing the result.
		/// </summary>
		private string baseFloorName;

		private PurposeManualInfo purposeManual;

		/// <summary>
		/// A value of 0 means no purpose entity is referenced, and the Manual key getters fall back
		/// to the two stored key strings below.
		/// </summary>
		private uint manualPurposeID;

		private string manualPurposeKindKey;

		private string manualPurposeGroupKey;

		/// <summary>
		/// Returned by the Free getters only while the mode is Free and the stored text is
		/// non-empty.
		/// </summary>
		private string freePurposeKind;

		private string freePurposeGroup;

		private string freePurpose;

		/// <summary>
		/// Excluded from serialization and never copied. Null means the purpose data has not been
		/// computed yet, or was cleared by a geometry change or a failed build; the purpose getters
		/// and GetPassedRouteEntities fill it on demand.
		/// </summary>
		[NonSerialized]
		private CachePurposeInfo cachePurposeInfo;

		/// <summary>
		/// The face normal of the lower rectangle, which is the sleeve axis; Depth is measured
		/// along it. The setter clears the purpose cache because turning the sleeve changes which
		/// routes pass through it.
		/// </summary>
		public Point Normal
		{
			get
			{
				return primitive.ShapeOfLower.Normal;
			}
			set
			{
				if (primitive.ShapeOfLower.Normal != value)
				{
					ClearCachePurposeData();
					Backup();
					primitive.ShapeOfLower.Normal = value;
				}
			}
		}

		/// <summary>
		/// The lower rectangle's width direction. WidthOutSide is measured along it, and
		/// ModifyOnAxis shifts the center along it when one side is dragged.
		/// </summary>
		public Point Vector
		{
			get
			{
				return primitive.ShapeOfLower.Vector;
			}
			set
			{
				if (primitive.ShapeOfLower.Vector != value)
				{
					ClearCachePurposeData();
					Backup();
					primitive.ShapeOfLower.Vector = value;
				}
			}
		}

		/// <summary>
		/// The rectangle's height direction, read-only here. HeightOutSide is measured along it,
		/// and it is the handle direction for the top and bottom trackers.
		/// </summary>
		public Point YVector
		{
			get
			{
				return primitive.ShapeOfLower.YVector;
			}
		}

		/// <summary>
		/// Pen and paint properties pass straight through to the primitive. They skip
		/// ClearCachePurposeData because appearance does not affect the purpose data.
		/// </summary>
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
		/// A new style ID also resets the pitch to the style's own default, so a custom pitch is
		/// dropped whenever the style changes.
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
			}
		}

		/// <summary>
		/// The getter derives the type from the stored style ID. The setter picks the style ID
		/// nearest to the requested type at the current effective pitch, and fills in the style's
		/// default pitch only when the new ID is positive and the stored pitch is below 0.1, so an
		/// existing custom pitch survives a type change.
		/// </summary>
		public override short HatchStyleType
		{
			get
			{
				return Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
			}
			set
			{
				short nearID = Application.HatchStyles.GetNearID(value, HatchPitch);

				if (primitive.HatchStyle != nearID)
				{
					Backup();
					primitive.HatchStyle = nearID;
					if (0 < primitive.HatchStyle &&
						primitive.HatchPitch < 0.1f)
					{
						primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
					}
				}
			}
		}

		/// <summary>
		/// A stored pitch below 0.1 counts as unset, and the getter falls back to the style's
		/// default pitch. The setter ignores values below 0.1; after storing a valid pitch it
		/// re-picks the style ID nearest to the current type at that pitch, so style and pitch stay
		/// consistent.
		/// </summary>
		public override float HatchPitch
		{
			get
			{
				float result = primitive.HatchPitch;
				if (result < 0.1f)
				{
					result = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
				}
				return result;
			}

			set
			{
				if (primitive.HatchPitch != value &&
					0.1f <= value)
				{
					Backup();
					primitive.HatchPitch = value;
					primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
				}
			}
		}

		/// <summary>
		/// A stored width of 0 is reported as 1. The setter ignores 0, so the stored value can only
		/// be 0 if it was never set through this property.
		/// </summary>
		public override short HatchWidth
		{
			get
			{
				short hatchWidth = primitive.HatchWidth;
				if (hatchWidth == 0)
				{
					return 1;
				}
				else
				{
					return hatchWidth;
				}
			}
			set
			{
				if (primitive.HatchWidth != value &&
					0 != value)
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
				return primitive.Paint;
			}
			set
			{
				if (primitive.Paint == value)
				{
					return;
				}
				Backup();
				primitive.Paint = value;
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

		/// <summary>
		/// The setter does no Backup, no rounding and no geometry change. Because the lower center
		/// stays put, flipping the flag moves the reported BasePoint by Normal times Length.
		/// </summary>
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
		/// The value is rounded with Calc.RoundEntity before the comparison, so a value that rounds
		/// to the current size does not trigger Backup. The outside size is not touched here;
		/// SetParameter follows with UpdateSleeveNominalDiameterSize.
		/// </summary>
		public double SleeveNominalDiameterWidthSize
		{
			get
			{
				return sleeveNominalDiameterWidthSize;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (sleeveNominalDiameterWidthSize != value)
				{
					Backup();
					sleeveNominalDiameterWidthSize = value;
				}
			}
		}

		public double SleeveNominalDiameterHeightSize
		{
			get
			{
				return sleeveNominalDiameterHeightSize;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (sleeveNominalDiameterHeightSize != value)
				{
					Backup();
					sleeveNominalDiameterHeightSize = value;
				}
			}
		}

		/// <summary>
		/// Writes the lower rectangle's width directly. Outside sizes are what the box is drawn and
		/// tested with, so the purpose cache is cleared.
		/// </summary>
		public double WidthOutSide
		{
			get
			{
				return primitive.ShapeOfLower.Width;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (primitive.ShapeOfLower.Width != value)
				{
					ClearCachePurposeData();
					Backup();
					primitive.ShapeOfLower.Width = value;
				}
			}
		}

		/// <summary>
		/// Changes the lower rectangle's height about its center, so both edges move by half the
		/// difference. SetParameter_HeightOutSide and ModifyOnAxis re-center afterwards when one
		/// edge has to stay fixed.
		/// </summary>
		public double HeightOutSide
		{
			get
			{
				return primitive.ShapeOfLower.Height;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (primitive.ShapeOfLower.Height != value)
				{
					ClearCachePurposeData();
					Backup();
					primitive.ShapeOfLower.Height = value;
				}
			}
		}

		/// <summary>
		/// For a vertical sleeve the reported BasePoint is lower center plus Normal times Depth.
		/// The block moves BasePoint back by the length change while the old Depth is still in
		/// place, and only then stores the new Depth. Example: Normal (0,0,1), Depth 100, lower
		/// center Z 0, new length 150 puts the lower center at Z -50 while the far end stays at Z
		/// 100. Swapping the two steps would make the BasePoint setter use the new Depth and move
		/// the far end instead.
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
						Point basePointPrev = BasePoint;
						Point vector = Normal * (value - primitive.Depth);
						Point basePointAfter = basePointPrev - vector;
						BasePoint = basePointAfter;
					}
					primitive.Depth = value;
				}
			}
		}
		/// <summary>
		/// The getter converts BasePoint.Z into a height relative to BaseFloorName through
		/// FloorHeightSetting. The setter has no equality check, so it always calls Backup, and it
		/// moves the lower center's Z by the difference between the requested and current height.
		/// Example: current 2500, requested 2700, Z rises by 200.
		/// </summary>
		public double Height
		{
			get
			{
				double result = FloorHeightSetting.GetReviceHeightFromFloor(BasePoint.Z, BaseFloorName);
				return result;
			}
			set
			{
				value = Calc.RoundEntity(value);
				ClearCachePurposeData();
				Backup();
				double vector = value - Height;
				primitive.ShapeOfLower.Center.Z = primitive.ShapeOfLower.Center.Z + vector;
			}
		}

		/// <summary>
		/// Takes the face whose center is higher, finds the highest of its four corners, and
		/// converts that Z to a floor-relative value. The setter moves the lower center by the
		/// difference between the requested and current value, just as Height does.
		/// </summary>
		public double IntervalFromTop
		{
			get
			{
				Rectangle shape;
				if (primitive.ShapeOfUpper.Center.Z > primitive.ShapeOfLower.Center.Z)
				{
					shape = primitive.ShapeOfUpper;
				}
				else
				{
					shape = primitive.ShapeOfLower;
				}
				Point max = shape.Edges[0];
				for (int index = 1; index < 4; ++index)
				{
					Point point = shape.Edges[index];
					if (max.Z < point.Z)
					{
						max = shape.Edges[index];
					}
				}
				double ret = FloorHeightSetting.GetReviceHeightFromFloor(max.Z, BaseFloorName);
				return ret;
			}
			set
			{
				value = Calc.RoundEntity(value);
				ClearCachePurposeData();
				Backup();
				double vector = value - IntervalFromTop;
				primitive.ShapeOfLower.Center.Z = primitive.ShapeOfLower.Center.Z + vector;
			}
		}

		/// <summary>
		/// Mirrors IntervalFromTop: takes the lower face, then its lowest corner, and reports that
		/// corner's floor-relative height. The setter shifts the whole box vertically by the
		/// difference.
		/// </summary>
		public double IntervalFromBottom
		{
			get
			{
				Rectangle shape;
				if (primitive.ShapeOfUpper.Center.Z < primitive.ShapeOfLower.Center.Z)
				{
					shape = primitive.ShapeOfUpper;
				}
				else
				{
					shape = primitive.ShapeOfLower;
				}
				Point min = shape.Edges[0];
				for (int index = 1; index < 4; ++index)
				{
					Point point = shape.Edges[index];
					if (min.Z > point.Z)
					{
						min = shape.Edges[index];
					}
				}
				double ret = FloorHeightSetting.GetReviceHeightFromFloor(min.Z, BaseFloorName);
				return ret;
			}
			set
			{
				value = Calc.RoundEntity(value);
				ClearCachePurposeData();
				Backup();
				double vector = value - IntervalFromBottom;
				primitive.ShapeOfLower.Center.Z = primitive.ShapeOfLower.Center.Z + vector;
			}
		}

		/// <summary>
		/// The two face centers, whatever IsVertical says; so for a vertical sleeve StartPoint is
		/// not BasePoint. CenterPoint is their midpoint.
		/// </summary>
		public virtual Point StartPoint
		{
			get
			{
				return primitive.ShapeOfLower.Center;
			}
		}

		public virtual Point EndPoint
		{
			get
			{
				return primitive.ShapeOfUpper.Center;
			}
		}

		/// <summary>
		/// With no stored name, the getter asks FloorHeightSetting which floor contains
		/// BasePoint.Z, and the floor value it returns is discarded. The setter stores the name as
		/// given, so an empty string restores the lookup.
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				string result = baseFloorName;
				if (string.IsNullOrEmpty(result))
				{
					double floor = 0;
					FloorHeightSetting.GetReviceHeight(BasePoint.Z, ref result, ref floor);
				}
				return result;
			}
			set
			{
				if (baseFloorName != value)
				{
					Backup();
					baseFloorName = value;
				}
			}
		}

		/// <summary>
		/// Joins the formatted base-floor property text with the formatted height text after
		/// removing the "mm" unit. A "+" is inserted only when the height parses as zero or more,
		/// because a negative value already carries its minus sign. Example: "2F" and "300mm" give
		/// "2F+300"; "2F" and "-150mm" give "2F-150".
		/// </summary>
		public string FloorHeight
		{
			get
			{
				string floorName;
				{
					string key = "Route.BaseFloorName";
					PropertyInfo floorNamePropertyInfo = Application.PropertyInfos[key];
					floorName = GetPropertyText(floorNamePropertyInfo);
				}

				string heightString;
				{
					string key = "Route.Height_NoCommand";
					PropertyInfo heightPropertyInfo = Application.PropertyInfos[key];
					string from = "mm";
					string to = "";
					heightString = GetPropertyText(heightPropertyInfo).Replace(from, to);
				}
				if (0 <= StringConvert.ToDouble(heightString))
				{
					floorName = floorName + "+" + heightString;
				}
				else
				{
					floorName = floorName + heightString;
				}
				return floorName;
			}
		}

		/// <summary>
		/// Display text for the two named sleeve types. Every other SleeveTypeCube value falls to
		/// the default text. Used in aggregation and returned by GetParameter for both "SleeveType"
		/// and "SleeveTypeName".
		/// </summary>
		public string SleeveTypeName
		{
			get
			{
				switch (SleeveType)
				{
					case SleeveTypeCube.Box:
						return "箱入れ";
					case SleeveTypeCube.Duct:
						return "実管(ダクト用)";
					default:
						return "スリーブ";
				}
			}
		}

		/// <summary>
		/// Built from the nominal sizes, not the outside sizes. Example: nominal width 200 and
		/// height 100 give "200×100".
		/// </summary>
		public string FormatedSize
		{
			get
			{
				string formatedSize =
					SleeveNominalDiameterWidthSize.ToString() +
					"×" +
					SleeveNominalDiameterHeightSize.ToString();
				return formatedSize;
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
				if (sleeveNumberPrefix != value)
				{
					Backup();
					sleeveNumberPrefix = value;
				}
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
				if (sleeveNumberSuffix != value)
				{
					Backup();
					sleeveNumberSuffix = value;
				}
			}
		}

		/// <summary>
		/// Fixed to false for this rectangular sleeve.
		/// </summary>
		public virtual bool IsCylinder
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Auto mode builds the cache lazily. An external database hands the request to its parent
		/// database, whose document computes the data and calls back CreateCachePurposeData on this
		/// sleeve. If that build fails, the cache stays null and the fallback text is returned. The
		/// next four getters follow the same pattern and differ only in the cache field they read.
		/// </summary>
		public virtual string PurposeKind
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					return ManualPurposeKind;
				}
				else if (PurposeManual == PurposeManualInfo.Free)
				{
					return FreePurposeKind;
				}
				else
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
					CachePurposeInfo cache = cachePurposeInfo;
					if (cache != null)
					{
						return cache.Kind;
					}
					else
					{
						return "未定";
					}
				}
			}
		}

		/// <summary>
		/// Group name for the current mode; Manual resolves it from the group key through the route
		/// item lookup.
		/// </summary>
		public virtual string PurposeGroupName
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					return ManualPurposeGroup;
				}
				else if (PurposeManual == PurposeManualInfo.Free)
				{
					return FreePurposeGroup;
				}
				else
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
					CachePurposeInfo cache = cachePurposeInfo;
					if (cache != null)
					{
						return cache.GroupName;
					}
					else
					{
						return "未定";
					}
				}
			}
		}

		/// <summary>
		/// Purpose name for the current mode; Manual reads PurposeName from the entity referenced
		/// by ManualPurposeID.
		/// </summary>
		public virtual string PurposeName
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					return ManualPurpose;
				}
				else if (PurposeManual == PurposeManualInfo.Free)
				{
					return FreePurpose;
				}
				else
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
					CachePurposeInfo cache = cachePurposeInfo;
					if (cache != null)
					{
						return cache.Name;
					}
					else
					{
						return "未定";
					}
				}
			}
		}

		/// <summary>
		/// In Manual mode this returns the stored or entity-derived group key. In Free mode, where
		/// no separate key exists, it returns the free group text.
		/// </summary>
		public virtual string PurposeGroupKey
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					return ManualPurposeGroupKey;
				}
				else if (PurposeManual == PurposeManualInfo.Free)
				{
					return FreePurposeGroup;
				}
				else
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
					CachePurposeInfo cache = cachePurposeInfo;
					if (cache != null)
					{
						return cache.PurposeGroupKey;
					}
					else
					{
						return "未定";
					}
				}
			}
		}

		/// <summary>
		/// Auto mode returns the cached purpose key. Manual and Free modes return the purpose name
		/// texts, the same values PurposeName returns in those modes.
		/// </summary>
		public string PurposeKey
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					return ManualPurpose;
				}
				else if (PurposeManual == PurposeManualInfo.Free)
				{
					return FreePurpose;
				}
				else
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
					CachePurposeInfo cache = cachePurposeInfo;
					if (cache != null)
					{
						return cache.PurposeKey;
					}
					else
					{
						return "未定";
					}
				}
			}
		}

		/// <summary>
		/// Joins kind, group and purpose with backslashes, e.g. kind "K", group "G", purpose "P"
		/// give "K\G\P". In Auto mode the three parts come from the cached keys. When there is no
		/// cache the whole result is the single fallback text, with no separators.
		/// </summary>
		public string PurposeFullKey
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					string result = ManualPurposeKindKey + @"\" + ManualPurposeGroupKey + @"\" + ManualPurpose;
					return result;
				}
				else if (PurposeManual == PurposeManualInfo.Free)
				{
					string result = FreePurposeKind + @"\" + FreePurposeGroup + @"\" + FreePurpose;
					return result;
				}
				else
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
					CachePurposeInfo cache = cachePurposeInfo;
					string result;
					if (cache != null)
					{
						string pk = cache.PurposeKey;
						string pgk = cache.PurposeGroupKey;
						result = cache.PurposeKindKey + @"\" + pgk + @"\" + pk;
					}
					else
					{
						result = "未定";
					}
					return result;
				}
			}
		}

		/// <summary>
		/// Leaving Auto for Manual seeds ManualPurposeID from the cached PurposeIDKey, so the
		/// manual choice starts at what Auto had found. Coming from Free resets the ID and both
		/// keys. Switching to Free copies the kind, group and name currently displayed, which must
		/// happen before purposeManual is assigned because those getters dispatch on the current
		/// mode. Switching back to Auto keeps the stored manual and free fields.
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
							CachePurposeInfo cache = cachePurposeInfo;
							if (cache != null)
							{
								ManualPurposeID = cache.PurposeIDKey;
							}
							else
							{
								ManualPurposeID = 0;
								ManualPurposeKindKey = "未定";
								ManualPurposeGroupKey = "未定";
							}
						}
						else
						{
							ManualPurposeID = 0;
							ManualPurposeKindKey = "未定";
							ManualPurposeGroupKey = "未定";
						}
					}
					else if (value == PurposeManualInfo.Free)
					{
						FreePurposeKind = PurposeKind;
						FreePurposeGroup = PurposeGroupName;
						FreePurpose = PurposeName;
					}
					purposeManual = value;
				}
			}
		}

		/// <summary>
		/// Turns the kind key into display text through the route item lookup. A key equal to the
		/// fallback text short-circuits to that text without a lookup.
		/// </summary>
		public string ManualPurposeKind
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					string deletedKey = "未定";
					if (ManualPurposeKindKey == deletedKey)
					{
						return "未定";
					}
					string kind = SleeveCreatePurposeDataArg.RouteItem.GetDisplayPurposeKind(ManualPurposeKindKey);
					return kind;
				}
				else
				{
					return "未定";
				}
			}
		}

		/// <summary>
		/// Same as ManualPurposeKind, for the group key, through GetDisplayPurposeGroupName.
		/// </summary>
		public string ManualPurposeGroup
		{
			get
			{
				if (PurposeManual == PurposeManualInfo.Manual)
				{
					string deletedKey = "未定";
					if (ManualPurposeGroupKey == deletedKey)
					{
						return "未定";
					}
					string group = SleeveCreatePurposeDataArg.RouteItem.GetDisplayPurposeGroupName(ManualPurposeGroupKey);
					return group;
				} 
				else
				{
					return "未定";
				}
			}
		}

		/// <summary>
		/// Looks up ManualPurposeID among entities. An ID of 0, a missing entity, or an entity that
		/// is not an IPurpose all give the fallback text.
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
					else
					{
						IPurpose purpose = FindEntity(ManualPurposeID) as IPurpose;
						if (purpose != null)
						{
							string result = purpose.PurposeName;
							return result;
						}
					}
				}

				return "未定";
			}
		}

		/// <summary>
		/// Only the number is stored; the referenced purpose entity is looked up through FindEntity
		/// each time it is needed.
		/// </summary>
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
		/// With a non-zero ID, the kind comes from the referenced purpose's category, so the stored
		/// key is ignored. With ID 0 the stored key is returned when non-empty. Outside Manual mode
		/// the result is the fallback text. The setter stores the raw string.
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
							return manualPurposeKindKey;
						}
					}
					else
					{
						IPurpose purpose = FindEntity(ManualPurposeID) as IPurpose;
						if (purpose != null)
						{
							string result = purpose.PurposeCategory.Kind;
							return result;
						}
					}
				}

				return "未定";
			}
			set
			{
				if (value != manualPurposeKindKey)
				{
					Backup();
					manualPurposeKindKey = value;
				}
			}
		}

		/// <summary>
		/// Same resolution order as ManualPurposeKindKey, using the category's GroupName.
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
							return manualPurposeGroupKey;
						}
					}
					else
					{
						IPurpose purpose = FindEntity(ManualPurposeID) as IPurpose;
						if (purpose != null)
						{
							string result = purpose.PurposeCategory.GroupName;
							return result;
						}
					}
				}

				return "未定";
			}
			set
			{
				if (value != manualPurposeGroupKey)
				{
					Backup();
					manualPurposeGroupKey = value;
				}
			}
		}

		/// <summary>
		/// Comma-separated "ID,kind,group,purpose". The getter uses display texts when the ID is 0
		/// and the entity's category values otherwise. The setter needs at least four parts and
		/// uses only the first three. Example: "12,K,G,P" sets ID 12, kind key "K" and group key
		/// "G" and ignores "P"; "12,K" resets to ID 0 with fallback keys. A non-numeric first part
		/// goes through StringConvert.ToInt32 and is cast to uint.
		/// </summary>
		public string ManualPurposeFullKey
		{
			get
			{
				if (ManualPurposeID == 0)
				{
					return ManualPurposeID + "," + ManualPurposeKind + "," + ManualPurposeGroup + "," + ManualPurpose;
				}
				else
				{
					IPurpose purpose = FindEntity(ManualPurposeID) as IPurpose;
					if (purpose != null)
					{
						return ManualPurposeID +
							"," +
							purpose.PurposeCategory.Kind +
							"," +
							purpose.PurposeCategory.GroupName +
							"," +
							purpose.PurposeName;
					}
				}
				return "0" + "," + "未定" + "," + "未定" + "," + "未定";
			}
			set
			{
				string[] items = value.Split(',');
				if (3 < items.Length)
				{
					ManualPurposeID = (uint)StringConvert.ToInt32(items[0]);
					ManualPurposeKindKey = items[1];
					ManualPurposeGroupKey = items[2];
				}
				else
				{
					ManualPurposeID = 0;
					ManualPurposeKindKey = "未定";
					ManualPurposeGroupKey = "未定";
				}
			}
		}

		/// <summary>
		/// The three Free getters return their stored text only in Free mode and only when it is
		/// non-empty; otherwise they return the fallback text. Their setters store in any mode.
		/// </summary>
		public string FreePurposeKind
		{
			get
			{
				if ((PurposeManual == PurposeManualInfo.Free) &&
					(!string.IsNullOrEmpty(freePurposeKind)))
				{
					return freePurposeKind;
				}

				return "未定";
			}
			set
			{
				if (value != freePurposeKind)
				{
					Backup();
					freePurposeKind = value;
				}
			}
		}

		public string FreePurposeGroup
		{
			get
			{
				if ((PurposeManual == PurposeManualInfo.Free) &&
					(!string.IsNullOrEmpty(freePurposeGroup)))
				{
					return freePurposeGroup;
				}

				return "未定";
			}
			set
			{
				if (value != freePurposeGroup)
				{
					Backup();
					freePurposeGroup = value;
				}
			}
		}
		public string FreePurpose
		{
			get
			{
				if ((PurposeManual == PurposeManualInfo.Free) &&
					(!string.IsNullOrEmpty(freePurpose)))
				{
					return freePurpose;
				}

				return "未定";
			}
			set
			{
				if (value != freePurpose)
				{
					Backup();
					freePurpose = value;
				}
			}
		}

		/// <summary>
		/// Shown in aggregation through the "IsSupport" value list.
		/// </summary>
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
		/// The point halfway along the axis from the lower center, plus the external base point for
		/// external entities. Example: Length 200 with Normal (1,0,0) gives lower center plus
		/// (100,0,0).
		/// </summary>
		public virtual Point SupportBasePoint
		{
			get
			{
				Point vector = primitive.ShapeOfLower.Normal * Length * 0.5;
				Point shapeBasePoint = primitive.ShapeOfLower.Center + vector;
				if (IsExternal)
				{
					Point externalBasePoint = ExternalBasePoint;
					shapeBasePoint += externalBasePoint;
				}
				return shapeBasePoint;
			}
		}

		/// <summary>
		/// Concatenates the settings' top text, the prefix if enabled, the number, the suffix if
		/// enabled and the settings' bottom text. Example: top "[", prefix "A" enabled, number 12,
		/// suffix disabled, bottom "]" give "[A12]".
		/// </summary>
		public string FormatedSleeveNumber
		{
			get
			{
				string number = Application.SleeveSettings.NumberTopText;
				if (Application.SleeveSettings.IsUseNumberPrefix)
				{
					number = number + SleeveNumberPrefix;
				}
				number = number + SleeveNumber.ToString();
				if (Application.SleeveSettings.IsUseNumberSuffix)
				{
					number = number + SleeveNumberSuffix;
				}
				number = number + Application.SleeveSettings.NumberButtomText;
				return number;
			}
		}

		/// <summary>
		/// Changing the type does not recompute outside sizes here; SetParameter calls
		/// UpdateSleeveNominalDiameterSize, because the outer thickness depends on the type.
		/// </summary>
		public SleeveTypeCube SleeveType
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
		/// For vertical sleeves BasePoint is offset from the lower center by Normal times Length,
		/// and the setter subtracts the same offset. Example: Normal (0,0,1), Length 300, new
		/// BasePoint (0,0,1000) put the lower center at (0,0,700). The comparison uses the derived
		/// BasePoint, so setting the current value does nothing.
		/// </summary>
		public override Point BasePoint
		{
			get
			{
				Point result = primitive.ShapeOfLower.Center;
				if (IsVertical)
				{
					Point offset = Normal * Length;
					result += offset;
				}
				return result;
			}
			set
			{
				if (BasePoint != value)
				{
					ClearCachePurposeData();
					Backup();
					Point offset;
					Point result = value;
					if (IsVertical)
					{
						offset = Normal * Length;
						result -= offset;
					}
					primitive.ShapeOfLower.Center = result;
				}
			}
		}

		/// <summary>
		/// Midpoint of the lower and upper face centers. It is the reference for route info, drill
		/// center, viewport clipping and export base points.
		/// </summary>
		public Point CenterPoint
		{
			get
			{
				Rectangle lower = primitive.ShapeOfUpper;
				return (primitive.ShapeOfLower.Center + lower.Center) / 2;
			}
		}

		/// <summary>
		/// Corner mapping used by all corner properties: Edges[0] is right-top, [1] left-top, [2]
		/// left-bottom and [3] right-bottom, the same on both faces.
		/// </summary>
		public Point LeftBottomPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.Edges[2];
			}
		}

		public Point LeftTopPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.Edges[1];
			}
		}

		public Point RightBottomPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.Edges[3];
			}
		}

		public Point RightTopPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.Edges[0];
			}
		}

		public Point CenterPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.Center;
			}
		}

		public Point LeftBottomPointOfUpper
		{
			get
			{
				Rectangle upper = primitive.ShapeOfUpper;
				return upper.Edges[2];
			}
		}

		public Point LeftTopPointOfUpper
		{
			get
			{
				Rectangle upper = primitive.ShapeOfUpper;
				return upper.Edges[1];
			}
		}

		public Point RightBottomPointOfUpper
		{
			get
			{
				Rectangle upper = primitive.ShapeOfUpper;
				return upper.Edges[3];
			}
		}

		public Point RightTopPointOfUpper
		{
			get
			{
				Rectangle upper = primitive.ShapeOfUpper;
				return upper.Edges[0];
			}
		}

		public Point CenterPointOfUpper
		{
			get
			{
				Rectangle upper = primitive.ShapeOfUpper;
				return upper.Center;
			}
		}

		/// <summary>
		/// Side midpoints use edge-line index 3 for right, 0 for top, 1 for left and 2 for bottom.
		/// The lower-face ones are the tracker positions that ModifyOnAxis handles by name.
		/// </summary>
		public Point RightPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(3);
				return line.Middle;
			}
		}
		public Point TopPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(0);
				return line.Middle;
			}
		}
		public Point LeftPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(1);
				return line.Middle;
			}
		}
		public Point BottomPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(2);
				return line.Middle;
			}
		}

		public Point RightPointOfUpper
		{
			get
			{
				Rectangle upperShape = primitive.ShapeOfUpper;
				Line upperLine1 = upperShape.get_EdgeLine(3);
				return upperLine1.Middle;
			}
		}
		public Point TopPointOfUpper
		{
			get
			{
				Rectangle upperShape = primitive.ShapeOfUpper;
				Line upperLine1 = upperShape.get_EdgeLine(0);
				return upperLine1.Middle;
			}
		}
		public Point LeftPointOfUpper
		{
			get
			{
				Rectangle upperShape = primitive.ShapeOfUpper;
				Line upperLine1 = upperShape.get_EdgeLine(1);
				return upperLine1.Middle;
			}
		}
		public Point BottomPointOfUpper
		{
			get
			{
				Rectangle upperShape = primitive.ShapeOfUpper;
				Line upperLine1 = upperShape.get_EdgeLine(2);
				return upperLine1.Middle;
			}
		}


		/// <summary>
		/// Exposed under the indexer name OnLineRightTop. It uses Line.Lerp from the lower face's
		/// right-top corner to the upper face's right-top corner, with interpolater as the Lerp
		/// parameter. GetParameter uses it for "OnLineRightTop".
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
		public Point this[double interpolater]
		{
			get
			{
				Point topRight = RightTopPointOfUpper;
				Point result = Line.Lerp(RightTopPointOfLower, topRight, interpolater);
				return result;
			}
		}

		/// <summary>
		/// Each get_OnLine method applies Line.Lerp along one face edge. Start and end are chosen
		/// so they match the Line objects that CreateSearchPoints registers under the same names,
		/// which lets a snapped position be re-evaluated through GetParameter.
		/// </summary>
		public Point get_OnLineTopOfLowerPoint(double interpolater)
		{
			Point bottomRight = LeftTopPointOfLower;
			Point result = Line.Lerp(RightTopPointOfLower, bottomRight, interpolater);
			return result;
		}

		public Point get_OnLineLeftOfLowerPoint(double interpolater)
		{
			Point bottomRight = LeftBottomPointOfLower;
			Point result = Line.Lerp(LeftTopPointOfLower, bottomRight, interpolater);
			return result;
		}

		public Point get_OnLineBottomOfLowerPoint(double interpolater)
		{
			Point bottomRight = RightBottomPointOfLower;
			Point result = Line.Lerp(LeftBottomPointOfLower, bottomRight, interpolater);
			return result;
		}

		public Point get_OnLineRightOfLowerPoint(double interpolater)
		{
			Point bottomRight = RightTopPointOfLower;
			Point result = Line.Lerp(RightBottomPointOfLower, bottomRight, interpolater);
			return result;
		}

		public Point get_OnLineTopOfUpperPoint(double interpolater)
		{
			Point bottomRight = LeftTopPointOfUpper;
			Point result = Line.Lerp(RightTopPointOfUpper, bottomRight, interpolater);
			return result;
		}

		public Point get_OnLineLeftOfUpperPoint(double interpolater)
		{
			Point bottomRight = LeftBottomPointOfUpper;
			Point result = Line.Lerp(LeftTopPointOfUpper, bottomRight, interpolater);
			return result;
		}

		public Point get_OnLineBottomOfUpperPoint(double interpolater)
		{
			Point bottomRight = RightBottomPointOfUpper;
			Point result = Line.Lerp(LeftBottomPointOfUpper, bottomRight, interpolater);
			return result;
		}

		public Point get_OnLineRightOfUpperPoint(double interpolater)
		{
			Point bottomRight = RightTopPointOfUpper;
			Point result = Line.Lerp(RightBottomPointOfUpper, bottomRight, interpolater);
			return result;
		}

		/// <summary>
		/// These three and the indexer run along the four long edges joining matching corners of
		/// the two faces; they are the IDs that GetMeasureIDs returns.
		/// </summary>
		public Point get_OnLineLeftBottomPoint(double interpolater)
		{
			Point bottomRight = LeftBottomPointOfUpper;
			Point result = Line.Lerp(LeftBottomPointOfLower, bottomRight, interpolater);
			return result;
		}

		public Point get_OnLineLeftTopPoint(double interpolater)
		{
			Point topRight = LeftTopPointOfUpper;
			Point result = Line.Lerp(LeftTopPointOfLower, topRight, interpolater);
			return result;
		}
		
		public Point get_OnLineRightBottomPoint(double interpolater)
		{
			Point bottomRight = RightBottomPointOfUpper;
			Point result = Line.Lerp(RightBottomPointOfLower, bottomRight, interpolater);
			return result;
		}

		/// <summary>
		/// Only the lower face's four corners. Edges, below, returns eight points: lower corners
		/// first, then upper.
		/// </summary>
		public Point[] ShapeEdges
		{
			get
			{
				return primitive.ShapeOfLower.Edges;
			}
		}

		public Point[] Edges
		{
			get
			{
				List<Point> pts = new List<Point>(8);

				pts.AddRange(primitive.ShapeOfLower.Edges);

				Rectangle upper = primitive.ShapeOfUpper;
				pts.AddRange(upper.Edges);

				Point[] edges = pts.ToArray();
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
		/// Starts with an empty Cube. Every other field keeps its default, so the purpose mode
		/// starts as Auto and the nominal sizes are 0 until set or read.
		/// </summary>
		public SleeveCube()
		{
			primitive = new Cube();
		}

		/// <summary>
		/// Keeps the edge with the lower Z fixed when the height changes. The center moves by half
		/// the change along YVector, reversed when YVector points downward. Example: height 100 to
		/// 200 with YVector up moves the center up 50, so the lower edge stays at the old center
		/// minus 50. When Normal is near the XY plane, as IsNearXY decides, the center is left
		/// alone and the height grows about it.
		/// </summary>
		private void SetParameter_HeightOutSide(string value)
		{
			double heightOutSide = StringConvert.ToDouble(value);
			if (heightOutSide != HeightOutSide)
			{
				Point vector = Normal;
				if (!vector.IsNearXY())
				{
					Point offset = YVector * (heightOutSide - HeightOutSide) * 0.5;
					Point zVector = Point.ZVector;
					if (YVector.ComponentsOfVector(zVector) < 0.0)
					{
						offset = -offset;
					}
					ClearCachePurposeData();
					Backup();
					primitive.ShapeOfLower.Center += offset;
				}
				HeightOutSide = heightOutSide;
			}
		}

		/// <summary>
		/// Puts the lower rectangle at the midpoint of the two face centers and collects nine check
		/// points: four corners, then the Top, Left, Right and Bottom points, then the center.
		/// </summary>
		public PointArray GetCheckPointByBeamPenetrationArea()
		{
			var result = new PointArray();
			var rect = this.primitive.ShapeOfLower;
			var pt1 = this.StartPoint;
			var pt2 = this.EndPoint;
			var pt = (pt1 + pt2) * 0.5;
			rect.Center = pt;
			for (var index = 0; index < 4; ++index)
			{
				var pt3 = rect.get_Edge(index);
				result.Add(pt3);
			}

			var top = rect.Top;
			result.Add(top);
			var pt7 = rect.Left;
			result.Add(pt7);
			var pt5 = rect.Right;
			result.Add(pt5);
			var bottom = rect.Bottom;
			result.Add(bottom);
			result.Add(rect.Center);
			return result;
		}

		/// <summary>
		/// Throws ArgumentNullException when either argument is null. If the base-line list has
		/// lines in X or Y, and the output type for this orientation (floor boxing when vertical,
		/// boxing otherwise) is RelayPoint, it returns the base-line point closest to the eight
		/// corners. Otherwise it returns the center. External entities are offset by
		/// ExternalBasePoint in both cases.
		/// </summary>
		public Point GetCenterOrClosestPoint(ArchiBaseLineList archiBaseLineList, SleeveCenterLineSettings sleeveCenterLineSettings)
		{
			if (archiBaseLineList != null &&
				sleeveCenterLineSettings != null)
			{
				List<Point> check = new List<Point>();

				if (IsExternal)
				{
					Point[] edges = Edges;
					for (int i = 0; i < edges.Length; ++i)
					{
						Point checkPoint = edges[i];
						checkPoint += ExternalBasePoint;
						check.Add(checkPoint);
					}
				}
				else
				{
					check.AddRange(Edges);
				}

				if ((0 != archiBaseLineList.CountX) ||
					(0 != archiBaseLineList.CountY))
				{
					if ((IsVertical && sleeveCenterLineSettings.FloorBoxingOutputType == SleeveCenterLineSettings.OutputType.RelayPoint) ||
						(!IsVertical && sleeveCenterLineSettings.BoxingOutputType == SleeveCenterLineSettings.OutputType.RelayPoint))
					{
						Point closest = archiBaseLineList.GetClosestPoint(check);
						return closest;
					}
				}
				Point point;
				if (IsExternal)
				{
					point = CenterPoint + ExternalBasePoint;
				}
				else
				{
					point = CenterPoint;
				}
				return point;
			}
			throw new ArgumentNullException();
		}

		/// <summary>
		/// Same offsetting as the non-relay case of GetCenterOrClosestPoint.
		/// </summary>
		public virtual Point DordeNoBasePoint
		{
			get
			{
				Point p;
				if (IsExternal)
				{
					Point ebp = ExternalBasePoint;
					p = CenterPoint + ebp;
				}
				else
				{
					p = CenterPoint;
				}
				return p;
			}
		}
		/// <summary>
		/// Produces a row only for the SleeveCheck export type; other types get null. The twelve
		/// columns are GUID, number, appellation, purpose kind, group and name, and base floor,
		/// with columns 7 to 10 left null and the floor-plus-height text last.
		/// </summary>
		public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
		{
			if (type != IDordeNoExport.DordeNoExportType.SleeveCheck)
			{
				return null;
			}
			string[] result = new string[12];
			result[0] = GUID;
			result[1] = SleeveNumber.ToString();
			result[2] = Appellation;
			result[3] = PurposeKind;
			result[4] = PurposeGroupName;
			result[5] = PurposeName;
			result[6] = BaseFloorName;
			result[7] = null;
			result[8] = null;
			result[9] = null;
			result[10] = null;
			result[11] = FloorHeight;
			return result;
		}

		/// <summary>
		/// Fixed type key. GetExpSelGroup and GetExpSelItem use it as the first path segment.
		/// </summary>
		public override string EntityType
		{
			get
			{
				return "Architecture.SleeveCube.SleeveCube";
			}
		}
		/// <summary>
		/// Shows the floor-and-height text, followed by the formatted number only when SleeveNumber
		/// is positive.
		/// </summary>
		public override string ToolTipMessage
		{
			get
			{
				if (0 < SleeveNumber)
				{
					string result = FloorHeight + "  " + FormatedSleeveNumber;
					return result;
				}
				else
				{
					return FloorHeight;
				}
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
		/// With an aggregate file that lacks the "SleeveBox" group, nothing is returned; a null
		/// file does not filter. One row is produced with Value 1. The size is "W×H", or "W×H×L"
		/// with the length rounded when the argument asks for length. Example: 200, 100 and length
		/// 349.6 give "200W×100H×350L". The layer text stays empty when FindLayer finds no layer.
		/// </summary>
		public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
		{
			if ((aggregateFile != null) &&
						(!aggregateFile.ContainsGroupKey("SleeveBox")))
			{
				return null;
			}

			var data = new AggregateData[1];
			AggregateDataSleeve item = new AggregateDataSleeve();
			data[0] = item;
			item.GroupKey = "SleeveBox";
			item.AssortGroup = GetAggregateGroupName("SleeveOrInsert", "SleeveBox");
			var baseFloor = FindLayer(LayerID);
			string floorText = "";
			if (null != baseFloor)
			{
				floorText = baseFloor.Name;
			}
			item.Layer = floorText;
			item.Floor = this.BaseFloorName;
			item.Item = this.SleeveTypeName;
			if (arg.IsSleeveLength)
			{
				item.Size = string.Format("{0}W×{1}H×{2}L",
						SleeveNominalDiameterWidthSize,
						SleeveNominalDiameterHeightSize,
						System.Math.Round(Length));

			}
			else
			{
				item.Size = string.Format("{0}W×{1}H",
						SleeveNominalDiameterWidthSize,
						SleeveNominalDiameterHeightSize);
			}
			item.PurposeKind = PurposeKind;
			item.PurposeGroup = PurposeGroupName;
			item.Purpose = PurposeName;
			{
				string key = "IsSupport";
				var valueListItem = Application.ValueLists[key];
				bool b = IsSupport;
				item.Support = valueListItem.get_NameOfValue(b.ToString());
			}

			this.SetAggregateCustomPropertyZoneData(arg, item);

			item.Value = 1;
			return data;
		}


		/// <summary>
		/// Builds an empty sleeve and then copies this one into it through Copy.
		/// </summary>
		public override DbEntity Clone()
		{
			var result = new SleeveCube();
			result.Copy(this);
			return result;
		}

		/// <summary>
		/// Copies every persisted field and the primitive contents but not cachePurposeInfo, so a
		/// copy recomputes its Auto purpose on first use. A source that is not a SleeveCube gets
		/// only the base copy.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			var source = sourceEntity as SleeveCube;
			if (source != null)
			{
				primitive.Copy(source.primitive);
				isVertical = source.isVertical;
				sleeveNominalDiameterWidthSize = source.sleeveNominalDiameterWidthSize;
				sleeveNominalDiameterHeightSize = source.sleeveNominalDiameterHeightSize;
				sleeveNumber = source.sleeveNumber;
				sleeveNumberPrefix = source.sleeveNumberPrefix;
				sleeveNumberSuffix = source.sleeveNumberSuffix;
				sleeveType = source.sleeveType;
				purposeManual = source.purposeManual;
				manualPurposeID = source.manualPurposeID;
				manualPurposeKindKey = source.manualPurposeKindKey;
				manualPurposeGroupKey = source.manualPurposeGroupKey;
				freePurposeKind = source.freePurposeKind;
				freePurposeGroup = source.freePurposeGroup;
				freePurpose = source.freePurpose;
				isSupport = source.isSupport;
				baseFloorName = source.baseFloorName;
			}
		}

		/// <summary>
		/// The primitive has to be read first, because missing nominal sizes default to the outside
		/// sizes read from it. Newer files carry PurposeManualInfo by name; older ones carry a
		/// boolean that maps to Manual or Auto. An old backslash-separated ManualPurposeFullKey
		/// such as "K\G\P" is loaded into the free fields, with exactly three parts required, and
		/// an old Manual mode becomes Free. The FreePurpose keys read last override those values
		/// whenever they are present.
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			primitive.Read(reader, "");

			reader.ReadBoolean("IsVertical", ref this.isVertical);

			if (!reader.ReadDouble("SleeveNominalDiameterWidthSize", ref this.sleeveNominalDiameterWidthSize))
			{
				this.sleeveNominalDiameterWidthSize = WidthOutSide;
			}

			if (!reader.ReadDouble("SleeveNominalDiameterHeightSize", ref this.sleeveNominalDiameterHeightSize))
			{
				this.sleeveNominalDiameterHeightSize = HeightOutSide;
			}

			reader.ReadString("BaseFloorName", ref this.baseFloorName);

			reader.ReadInt32("SleeveNumber", ref this.sleeveNumber);

			reader.ReadString("SleeveNumberPrefix", ref this.sleeveNumberPrefix);

			reader.ReadString("SleeveNumberSuffix", ref this.sleeveNumberSuffix);

			reader.ReadEnum<SleeveTypeCube>("SleeveType", ref this.sleeveType);
			{
				String tempPurposeManualInfo = null;
				Boolean tempManual = false;

				if (reader.ReadString("PurposeManualInfo", ref tempPurposeManualInfo))
				{
					purposeManual = StringConvert.ToEnum<PurposeManualInfo>(tempPurposeManualInfo);
				}
				else
				{
					reader.ReadBoolean("PurposeManual", ref tempManual);
					this.purposeManual = (tempManual) ? PurposeManualInfo.Manual : PurposeManualInfo.Auto;
				}

				String tempManualPurposeFullKey = null;
				if (reader.ReadString("ManualPurposeFullKey", ref tempManualPurposeFullKey))
				{
					char[] delimiters = { '\\' };
					var items = tempManualPurposeFullKey.Split(delimiters);
					if (items.Length == 3)
					{
						this.freePurposeKind = items[0];
						this.freePurposeGroup = items[1];
						this.freePurpose = items[2];
					}
					else
					{
						this.freePurposeKind = "未定";
						this.freePurposeGroup = "未定";
						this.freePurpose = "未定";
					}
					if (this.purposeManual == PurposeManualInfo.Manual)
						this.purposeManual = PurposeManualInfo.Free;
				}
				else
				{
					reader.ReadUInt32("ManualPurposeID", ref this.manualPurposeID);
					reader.ReadString("ManualPurposeKindKey", ref this.manualPurposeKindKey);
					reader.ReadString("ManualPurposeGroupKey", ref this.manualPurposeGroupKey);
				}

				reader.ReadString("FreePurposeKind", ref this.freePurposeKind);
				reader.ReadString("FreePurposeGroup", ref this.freePurposeGroup);
				reader.ReadString("FreePurpose", ref this.freePurpose);
			}

			reader.ReadBoolean("IsSupport", ref this.isSupport);
		}

		/// <summary>
		/// Writer versions below the threshold get the old purpose layout: a boolean that is true
		/// for Manual and Free, and a full key that is filled from the referenced entity's category
		/// and PurposeType only in Manual mode, so Free mode writes the fallback key. Newer
		/// versions write the mode name and all manual and free fields separately, which Read takes
		/// in its first branch.
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			this.primitive.Write(writer, "");

			writer.WriteBoolean("IsVertical", this.isVertical);

			writer.WriteDouble("SleeveNominalDiameterWidthSize", this.sleeveNominalDiameterWidthSize);

			writer.WriteDouble("SleeveNominalDiameterHeightSize", this.sleeveNominalDiameterHeightSize);

			writer.WriteString("BaseFloorName", this.baseFloorName);

			writer.WriteInt32("SleeveNumber", this.sleeveNumber);

			writer.WriteString("SleeveNumberPrefix", this.sleeveNumberPrefix);

			writer.WriteString("SleeveNumberSuffix", this.sleeveNumberSuffix);

			writer.WriteEnum<SleeveTypeCube>("SleeveType", this.sleeveType);

			writer.WriteBoolean("IsSupport", this.isSupport);

			if (writer.Version < 134283267)
			{
				Byte tempManual = (purposeManual == PurposeManualInfo.Auto) ? (Byte)0 : (Byte)1;
				writer.WriteBoolean("PurposeManual", tempManual != 0);

				String tempManualPurposeFullKey = "未定" + @"\" + "未定" + @"\" + "未定";
				if (this.purposeManual == PurposeManualInfo.Manual)
				{
					IPurpose purpose = this.FindEntity(this.ManualPurposeID) as IPurpose;
					if (purpose != null)
					{
						PurposeCategory category = purpose.PurposeCategory;
						tempManualPurposeFullKey = category.Kind;
						tempManualPurposeFullKey += @"\" + category.GroupName;
						tempManualPurposeFullKey += @"\" + purpose.PurposeType;
					}
				}
				writer.WriteString("ManualPurposeFullKey", tempManualPurposeFullKey);
			}
			else
			{
				writer.WriteString("PurposeManualInfo", this.purposeManual.ToString());
				writer.WriteUInt32("ManualPurposeID", this.manualPurposeID);
				writer.WriteString("ManualPurposeKindKey", this.manualPurposeKindKey);
				writer.WriteString("ManualPurposeGroupKey", this.manualPurposeGroupKey);
				writer.WriteString("FreePurposeKind", this.freePurposeKind);
				writer.WriteString("FreePurposeGroup", this.freePurposeGroup);
				writer.WriteString("FreePurpose", this.freePurpose);
			}
		}

		/// <summary>
		/// The base class gets the first chance. The name is then normalized through
		/// StringConvert.GetParameterName, and any name with no direct match is treated as an
		/// OnLine name whose bracketed number, defaulting to 0, comes from the raw name. Unknown
		/// names return false. Length is rounded to 2 decimals and NameLength to a whole number.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value))
			{
				return true;
			}
			string temp = StringConvert.GetParameterName(name);
			if (temp == "Normal")
			{
				Point p = Normal;
				value = p.ToString();
			}
			else if (temp == "Vector")
			{
				Point p = Vector;
				value = p.ToString();
			}
			else if (temp == "YVector")
			{
				Point p = YVector;
				value = p.ToString();
			}
			else if (temp == "PenColor")
			{
				short p = PenColor;
				value = p.ToString();
			}
			else if (temp == "PenWidth")
			{
				short p = PenWidth;
				value = p.ToString();
			}
			else if (temp == "PenPattern")
			{
				short p = PenPattern;
				value = p.ToString();
			}
			else if (temp == "HatchStyleType")
			{
				short p = HatchStyleType;
				value = p.ToString();
			}
			else if (temp == "HatchPitch")
			{
				float p = HatchPitch;
				value = p.ToString();
			}
			else if (temp == "HatchWidth")
			{
				short p = HatchWidth;
				value = p.ToString();
			}
			else if (temp == "Paint")
			{
				PaintFlags p = Paint;
				value = p.ToString();
			}
			else if (temp == "CGColor")
			{
				uint p = CGColor;
				value = p.ToString();
			}
			else if (temp == "CubeSleeveType")
			{
				SleeveTypeCube p = SleeveType;
				value = p.ToString();
			}
			else if (temp == "SleeveType")
			{
				value = SleeveTypeName;
			}
			else if (temp == "SleeveTypeName")
			{
				value = SleeveTypeName;
			}
			else if (temp == "SleeveNominalDiameterWidthSize")
			{
				double p = SleeveNominalDiameterWidthSize;
				value = p.ToString();
			}
			else if (temp == "SleeveNominalDiameterHeightSize")
			{
				double p = SleeveNominalDiameterHeightSize;
				value = p.ToString();
			}
			else if (temp == "WidthOutSide")
			{
				double p = WidthOutSide;
				value = p.ToString();
			}
			else if (temp == "HeightOutSide")
			{
				double p = HeightOutSide;
				value = p.ToString();
			}
			else if (temp == "Length")
			{
				double p = Calc.Round(Length, 2);
				value = p.ToString();
			}
			else if (temp == "NameLength")
			{
				double p = Calc.Round(Length, 0);
				value = p.ToString();
			}
			else if (temp == "Height")
			{
				double p = Calc.RoundEntity(Height);
				value = p.ToString();
			}
			else if (temp == "Height_NoCommand")
			{
				double p = Calc.RoundEntity(Height);
				value = p.ToString();
			}
			else if (temp == "TopHeight")
			{
				double p = Calc.RoundEntity(IntervalFromTop);
				value = p.ToString();
			}
			else if (temp == "BottomHeight")
			{
				double p = Calc.RoundEntity(IntervalFromBottom);
				value = p.ToString();
			}
			else if (temp == "Height_Meter")
			{
				// The meter variants scale the rounded millimetre value by 0.001, e.g. 2500 gives
				// 2.5.
				double p = Calc.RoundEntity(Height);
				p = p * 0.001;
				value = p.ToString();
			}
			else if (temp == "TopHeight_Meter")
			{
				double p = Calc.RoundEntity(IntervalFromTop);
				p = p * 0.001;
				value = p.ToString();
			}
			else if (temp == "BottomHeight_Meter")
			{
				double p = Calc.RoundEntity(IntervalFromBottom);
				p = p * 0.001;
				value = p.ToString();
			}
			else if (temp == "BaseFloorName")
			{
				value = this.BaseFloorName;
			}
			else if (temp == "SleeveNumber")
			{
				int p = SleeveNumber;
				value = p.ToString();
			}
			else if (temp == "SleeveNumberPrefix")
			{
				value = SleeveNumberPrefix;
			}
			else if (temp == "SleeveNumberSuffix")
			{
				value = SleeveNumberSuffix;
			}
			else if (temp == "SleeveNumber")
			{
				int p = SleeveNumber;
				value = p.ToString();
			}
			else if (temp == "FormatedSleeveNumber")
			{
				value = FormatedSleeveNumber;
			}
			else if (temp == "OldFormatedSize")
			{
				value = FormatedSize;
			}
			else if (temp == "FormatedSize")
			{
				value = FormatedSize;
			}
			else if (temp == "PartsItemName")
			{
				value = FormatedSize;
			}
			else if (temp == "PurposeManual")
			{
				PurposeManualInfo p = PurposeManual;
				value = p.ToString();
			}
			else if (temp == "PurposeKind")
			{
				value = PurposeKind;
			}
			else if (temp == "PurposeGroupName")
			{
				value = PurposeGroupName;
			}
			else if (temp == "PurposeName")
			{
				value = PurposeName;
			}
			else if (temp == "PurposeFullKey")
			{
				value = PurposeFullKey;
			}
			else if (temp == "PurposeKey")
			{
				value = PurposeKey;
			}
			else if (temp == "ManualPurposeKindProperty")
			{
				value = ManualPurposeFullKey;
			}
			else if (temp == "ManualPurposeGroupNameProperty")
			{
				value = ManualPurposeFullKey;
			}
			else if (temp == "ManualPurposeNameProperty")
			{
				value = ManualPurposeFullKey;
			}
			else if (temp == "FreePurposeKindProperty")
			{
				value = FreePurposeKind;
			}
			else if (temp == "FreePurposeGroupNameProperty")
			{
				value = this.FreePurposeGroup;
			}
			else if (temp == "FreePurposeNameProperty")
			{
				value = FreePurpose;
			}
			else if (temp == "IsSupport")
			{
				bool p = IsSupport;
				value = p.ToString();
			}
			else if (temp == "BasePoint")
			{
				Point p = BasePoint;
				value = p.ToString();
			}
			else if (temp == "CenterPoint")
			{
				Point p = CenterPoint;
				value = p.ToString();
			}
			else if (temp == "StartPoint")
			{
				Point p = StartPoint;
				value = p.ToString();
			}
			else if (temp == "EndPoint")
			{
				Point p = EndPoint;
				value = p.ToString();
			}
			else if (temp == "CenterPointOfLower")
			{
				Point p = CenterPointOfLower;
				value = p.ToString();
			}
			else if (temp == "LeftBottomPointOfLower")
			{
				Point p = LeftBottomPointOfLower;
				value = p.ToString();
			}
			else if (temp == "LeftTopPointOfLower")
			{
				Point p = LeftTopPointOfLower;
				value = p.ToString();
			}
			else if (temp == "RightBottomPointOfLower")
			{
				Point p = RightBottomPointOfLower;
				value = p.ToString();
			}
			else if (temp == "RightTopPointOfLower")
			{
				Point p = RightTopPointOfLower;
				value = p.ToString();
			}
			else if (temp == "CenterPointOfUpper")
			{
				Point p = CenterPointOfUpper;
				value = p.ToString();
			}
			else if (temp == "LeftBottomPointOfUpper")
			{
				Point p = LeftBottomPointOfUpper;
				value = p.ToString();
			}
			else if (temp == "LeftTopPointOfUpper")
			{
				Point p = LeftTopPointOfUpper;
				value = p.ToString();
			}
			else if (temp == "RightBottomPointOfUpper")
			{
				Point p = RightBottomPointOfUpper;
				value = p.ToString();
			}
			else if (temp == "RightTopPointOfUpper")
			{
				Point p = RightTopPointOfUpper;
				value = p.ToString();
			}
			else
			{
				// The interpolater is parsed before the name is checked, so it is computed for
				// unknown names too; they still return false.
				double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);
				if (temp == "OnLineTopOfLower")
				{
					Point p = get_OnLineTopOfLowerPoint(interpolater);
					value = p.ToString();
				}
				else if (temp == "OnLineLeftOfLower")
				{
					Point p = get_OnLineLeftOfLowerPoint(interpolater);
					value = p.ToString();
				}
				else if (temp == "OnLineBottomOfLower")
				{
					Point p = get_OnLineBottomOfLowerPoint(interpolater);
					value = p.ToString();
				}
				else if (temp == "OnLineRightOfLower")
				{
					Point p = get_OnLineRightOfLowerPoint(interpolater);
					value = p.ToString();
				}
				else if (temp == "OnLineTopOfUpper")
				{
					Point p = get_OnLineTopOfUpperPoint(interpolater);
					value = p.ToString();
				}
				else if (temp == "OnLineLeftOfUpper")
				{
					Point p = get_OnLineLeftOfUpperPoint(interpolater);
					value = p.ToString();
				}
				else if (temp == "OnLineBottomOfUpper")
				{
					Point p = get_OnLineBottomOfUpperPoint(interpolater);
					value = p.ToString();
				}
				else if (temp == "OnLineRightOfUpper")
				{
					Point p = get_OnLineRightOfUpperPoint(interpolater);
					value = p.ToString();
				}
				else if (temp == "OnLineLeftBottom")
				{
					Point p = get_OnLineLeftBottomPoint(interpolater);
					value = p.ToString();
				}
				else if (temp == "OnLineLeftTop")
				{
					Point p = get_OnLineLeftTopPoint(interpolater);
					value = p.ToString();
				}
				else if (temp == "OnLineRightBottom")
				{
					Point p = get_OnLineRightBottomPoint(interpolater);
					value = p.ToString();
				}
				else if (temp == "OnLineRightTop")
				{
					Point p = this[interpolater];
					value = p.ToString();
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Unlike GetParameter, names are compared as given, without GetParameterName
		/// normalization. Changing type or either nominal size recomputes both outside sizes.
		/// HeightOutSide goes through the helper that keeps the lower edge fixed. The three manual
		/// purpose property names all take the comma-separated full key.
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
				Point p = Point.Parse(value);
				Normal = p;
			}
			else if (name == "Vector")
			{
				Point p = Point.Parse(value);
				Vector = p;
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
			else if (name == "CubeSleeveType")
			{
				SleeveType = StringConvert.ToEnum<SleeveTypeCube>(value);
				UpdateSleeveNominalDiameterSize();
			}
			else if (name == "SleeveNominalDiameterWidthSize")
			{
				SleeveNominalDiameterWidthSize = StringConvert.ToDouble(value);
				UpdateSleeveNominalDiameterSize();
			}
			else if (name == "SleeveNominalDiameterHeightSize")
			{
				SleeveNominalDiameterHeightSize = StringConvert.ToDouble(value);
				UpdateSleeveNominalDiameterSize();
			}
			else if (name == "WidthOutSide")
			{
				WidthOutSide = StringConvert.ToDouble(value);
			}
			else if (name == "HeightOutSide")
			{
				SetParameter_HeightOutSide(value);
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
				Point p = Point.Parse(value);
				BasePoint = p;
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each size and the length must be at least 0.01; every failing check adds its own message
		/// when errs is given. A null errs still yields the combined result.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters(StringCollection errs)
		{
			bool result = true;
			if (this.SleeveNominalDiameterWidthSize < 0.01)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("サイズ(W)に0以下の数字は指定できません");
				}
			}
			if (this.SleeveNominalDiameterHeightSize < 0.01)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("サイズ(H)に0以下の数字は指定できません");
				}
			}
			if (this.WidthOutSide < 0.01)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("外形サイズ(W)に0以下の数字は指定できません");
				}
			}
			if (this.HeightOutSide < 0.01)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("外形サイズ(H)に0以下の数字は指定できません");
				}
			}
			if (this.Length < 0.01)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("長さに0以下の数値は指定できません");
				}
			}
			return result;
		}


		/// <summary>
		/// Parameter-link IDs, prefixed by group. The Route names after the dot match names handled
		/// by SetParameter or GetParameter here.
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			StringCollection result = base.GetParameterNamesOfParameterLink();
			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyleType");
			result.Add("Design.HatchPitch");
			result.Add("Design.HatchWidth");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");
			result.Add("Route.CubeSleeveType");
			result.Add("Route.SleeveNominalDiameterWidthSize");
			result.Add("Route.SleeveNominalDiameterHeightSize");
			result.Add("Route.WidthOutSide");
			result.Add("Route.HeightOutSide");
			result.Add("Route.Length");
			result.Add("Route.Height_NoCommand");
			result.Add("Route.TopHeight");
			result.Add("Route.BottomHeight");
			result.Add("Route.BaseFloorName");
			result.Add("Route.SleeveNumber");
			result.Add("Route.FormatedSleeveNumber");
			result.Add("FormatedString.FormatedSize");
			result.Add("Geometry.CenterPointOfLower");
			result.Add("Geometry.CenterPointOfUpper");
			return result;
		}

		/// <summary>
		/// Adds the editable and displayed property IDs, in order, after those from the base class.
		/// </summary>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection result = base.GetPropertyIDs(arg);
			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyleType");
			result.Add("Design.HatchPitch");
			result.Add("Design.HatchWidth");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");
			result.Add("Route.CubeSleeveType");
			result.Add("Route.SleeveNominalDiameterWidthSize");
			result.Add("Route.SleeveNominalDiameterHeightSize");
			result.Add("Route.WidthOutSide");
			result.Add("Route.HeightOutSide");
			result.Add("Route.Length");
			result.Add("Route.Height_NoCommand");
			result.Add("Route.TopHeight");
			result.Add("Route.BottomHeight");
			result.Add("Route.BaseFloorName");
			result.Add("Route.SleeveNumber");
			result.Add("Route.FormatedSleeveNumber");
			result.Add("Route.SleeveNumberPrefix");
			result.Add("Route.SleeveNumberSuffix");
			result.Add("Route.PurposeManual");
			result.Add("Route.PurposeKind");
			result.Add("Route.PurposeGroupName");
			result.Add("Route.PurposeName");
			result.Add("Route.ManualPurposeKindProperty");
			result.Add("Route.ManualPurposeGroupNameProperty");
			result.Add("Route.ManualPurposeNameProperty");
			result.Add("Route.FreePurposeKindProperty");
			result.Add("Route.FreePurposeGroupNameProperty");
			result.Add("Route.FreePurposeNameProperty");
			result.Add("Route.IsSupport");
			result.Add("FormatedString.FormatedSize");
			result.Add("Geometry.BasePoint");
			result.Add("Geometry.StartPoint");
			result.Add("Geometry.EndPoint");
			result.Add("Geometry.Normal");
			result.Add("Geometry.Vector");
			return result;
		}

		/// <summary>
		/// Offers only the four long-edge lines for measuring; the base class's IDs are not
		/// included.
		/// </summary>
		public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
		{
			var result = new StringCollection();
			result.Add("Line." + "OnLineLeftBottom");
			result.Add("Line." + "OnLineLeftTop");
			result.Add("Line." + "OnLineRightBottom");
			result.Add("Line." + "OnLineRightTop");
			return result;
		}

		/// <summary>
		/// A null result from the base passes through. Otherwise the CEQ property set is enabled,
		/// and for IFC2 the object type label is set.
		/// </summary>
		public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
		{
			IfcEntityClass ifcEntityClass = base.GetIfcEntityClass(representationType, schemaVersion);
			if (ifcEntityClass == null)
			{
				return ifcEntityClass;
			}

			ifcEntityClass.IsOutputPsetCEQ = true;

			if (schemaVersion == IfcSchemaVersionInfo.Versions.IFC2)
			{
				ifcEntityClass.AddEntityClassKey("ObjectType.IfcLabel", "ProvisionForVoid", true);
			}
			return ifcEntityClass;
		}

		/// <summary>
		/// The stored primitive is drawn directly unless its colours or paint must change. Drawing
		/// comparison gives an unpainted sleeve edge paint, and check mode applies the display
		/// check colour for BasePoint. Each changes a clone, and check mode reuses the comparison
		/// clone when there is one, so the stored primitive is never recoloured.
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			var drawEntity = CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}

			Primitive prim = primitive;
			var isDrawingComparisonColor = false;
			if (DrawingsComparison && prim.Paint == PaintFlags.None)
			{
				isDrawingComparisonColor = true;
				prim = prim.Clone();
				prim.Paint = PaintFlags.Edge;
			}

			if (CheckMode)
			{
				Point p = BasePoint;
				Color color = GetDisplayCheckColor(p);
				if (!isDrawingComparisonColor)
				{
					prim = prim.Clone();
				}
				prim.SetCGColor(color);
				prim.SetPenColor(color);
			}

			prim.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

			return drawEntity;
		}

		/// <summary>
		/// Registers eleven snap points and twelve snap lines. Their names are the same strings
		/// GetParameter accepts, which lets MeasureMove and the OnLine getters turn a snapped name
		/// back into coordinates.
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			var searchPoints = new SearchPoints();
			Point temp;
			temp = CenterPointOfLower;
			searchPoints.AddPoint("CenterPointOfLower", temp, drawingSurface);
			temp = RightTopPointOfLower;
			searchPoints.AddPoint("RightTopPointOfLower", temp, drawingSurface);
			temp = RightBottomPointOfLower;
			searchPoints.AddPoint("RightBottomPointOfLower", temp, drawingSurface);
			temp = LeftTopPointOfLower;
			searchPoints.AddPoint("LeftTopPointOfLower", temp, drawingSurface);
			temp = LeftBottomPointOfLower;
			searchPoints.AddPoint("LeftBottomPointOfLower", temp, drawingSurface);
			temp = CenterPointOfUpper;
			searchPoints.AddPoint("CenterPointOfUpper", temp, drawingSurface);
			temp = RightTopPointOfUpper;
			searchPoints.AddPoint("RightTopPointOfUpper", temp, drawingSurface);
			temp = RightBottomPointOfUpper;
			searchPoints.AddPoint("RightBottomPointOfUpper", temp, drawingSurface);
			temp = LeftTopPointOfUpper;
			searchPoints.AddPoint("LeftTopPointOfUpper", temp, drawingSurface);
			temp = LeftBottomPointOfUpper;
			searchPoints.AddPoint("LeftBottomPointOfUpper", temp, drawingSurface);
			temp = CenterPoint;
			searchPoints.AddPoint("CenterPoint", temp, drawingSurface);
			Line line;
			line = new Line(RightTopPointOfLower, RightTopPointOfUpper);
			searchPoints.AddOnLine("OnLineRightTop", line, drawingSurface);
			line = new Line(RightBottomPointOfLower, RightBottomPointOfUpper);
			searchPoints.AddOnLine("OnLineRightBottom", line, drawingSurface);
			line = new Line(LeftTopPointOfLower, LeftTopPointOfUpper);
			searchPoints.AddOnLine("OnLineLeftTop", line, drawingSurface);
			line = new Line(LeftBottomPointOfLower, LeftBottomPointOfUpper);
			searchPoints.AddOnLine("OnLineLeftBottom", line, drawingSurface);
			line = new Line(RightBottomPointOfLower, RightTopPointOfLower);
			searchPoints.AddOnLine("OnLineRightOfLower", line, drawingSurface);
			line = new Line(LeftTopPointOfLower, LeftBottomPointOfLower);
			searchPoints.AddOnLine("OnLineLeftOfLower", line, drawingSurface);
			line = new Line(RightTopPointOfLower, LeftTopPointOfLower);
			searchPoints.AddOnLine("OnLineTopOfLower", line, drawingSurface);
			line = new Line(LeftBottomPointOfLower, RightBottomPointOfLower);
			searchPoints.AddOnLine("OnLineBottomOfLower", line, drawingSurface);
			line = new Line(RightBottomPointOfUpper, RightTopPointOfUpper);
			searchPoints.AddOnLine("OnLineRightOfUpper", line, drawingSurface);
			line = new Line(LeftTopPointOfUpper, LeftBottomPointOfUpper);
			searchPoints.AddOnLine("OnLineLeftOfUpper", line, drawingSurface);
			line = new Line(RightTopPointOfUpper, LeftTopPointOfUpper);
			searchPoints.AddOnLine("OnLineTopOfUpper", line, drawingSurface);
			line = new Line(LeftBottomPointOfUpper, RightBottomPointOfUpper);
			searchPoints.AddOnLine("OnLineBottomOfUpper", line, drawingSurface);
			return searchPoints;
		}

		/// <summary>
		/// Six axis trackers: top and bottom side midpoints along plus and minus YVector, left and
		/// right along minus and plus Vector, and both face centers along plus and minus Normal.
		/// Their names are the ones ModifyOnAxis branches on. A rotate tracker at BasePoint and a
		/// move tracker follow.
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			var trackers = new Trackers();

			Point inputViewVector = this.YVector;
			Tracker tracker;
			Point vector;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", TopPointOfLower, TopPointOfLower, inputViewVector);
			trackers.Add(tracker);
			vector = this.YVector * -1;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", BottomPointOfLower, BottomPointOfLower, vector);
			trackers.Add(tracker);
			vector = (this.Vector) * -1;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", LeftPointOfLower, LeftPointOfLower, vector);
			trackers.Add(tracker);
			vector = this.Vector;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", RightPointOfLower, RightPointOfLower, vector);
			trackers.Add(tracker);
			vector = this.Normal;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", CenterPointOfUpper, CenterPointOfUpper, vector);
			trackers.Add(tracker);
			vector = this.Normal * -1;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", CenterPointOfLower, CenterPointOfLower, vector);
			trackers.Add(tracker);

			var faceVector = Vector;
			var faceNormal = Normal;
			Point faceBasePoint = BasePoint;
			tracker = base.CreateRotateTracker(drawingSurface, faceBasePoint, base.GetRotateTrackerAngle(faceNormal, faceVector, null));
			trackers.Add(tracker);
			var vertex = BasePoint;
			tracker = base.CreateMoveTracker(drawingSurface, vertex);
			trackers.Add(tracker);
			return trackers;
		}

		/// <summary>
		/// Hidden-line items come straight from the stored primitive.
		/// </summary>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			var hiddenEntity = CreateBasicHiddenEntity(drawingSurface, gap);
			if (hiddenEntity == null)
			{
				return null;
			}
			this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			return hiddenEntity;
		}

		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			var shadingEntity = CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
			{
				return null;
			}

			// 継ぎ目立面図でShadingに失敗するための回避処理
			// Hole方法がうまくいっていないため、形状の長さ切りで対応する
			Cube primitive = (this.primitive.Clone() as Cube);
			// The clone grows by 2 in depth, width and height, and the lower face moves back 1
			// along Normal, so the shaded box extends 1 beyond every face. Example: depth 200 from
			// 0 becomes 202 from -1 to 201.
			primitive.Depth = primitive.Depth + 2;
			primitive.ShapeOfLower.Width = primitive.ShapeOfLower.Width + 2;
			primitive.ShapeOfLower.Height = primitive.ShapeOfLower.Height + 2;
			Point vector = primitive.ShapeOfLower.Normal * 1;
			primitive.ShapeOfLower.Center -= vector;

			if (CheckMode)
			{
				Point p = BasePoint;
				Color color = GetDisplayCheckColor(p);
				primitive.SetCGColor(color);
				primitive.SetPenColor(color);
			}
			primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
			return shadingEntity;
		}

		/// <summary>
		/// Check mode sets the pen colour on every export primitive, including those from
		/// CreateBasicExportPrimitives, but not the CG colour.
		/// </summary>
		public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			var exportPrimitives = CreateBasicExportPrimitives(drawingSurface);
			if (exportPrimitives == null)
			{
				return null;
			}

			exportPrimitives.AddRange(GetPrimitives(drawingSurface, true));

			if (CheckMode)
			{
				Point p = BasePoint;
				Color color = GetDisplayCheckColor(p);
				foreach (var prim in exportPrimitives)
				{
					prim.SetPenColor(color);
				}
			}

			return exportPrimitives;
		}

		/// <summary>
		/// Only the center, BasePoint, is set; the box size is left at whatever Box defaults to.
		/// </summary>
		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			var box = new Box();
			var basePoint = BasePoint;
			box.Center = basePoint;
			return box;
		}

		public override Box GetBoundingBox()
		{
			var box = primitive.GetBoundingBox();
			return box;
		}

		/// <summary>
		/// Returns null for any arguments.
		/// </summary>
		public override InterferenceItem GetInterferenceItem(double[] clearances, bool insulation, bool resistCover)
		{
			return null;
		}

		/// <summary>
		/// Decided by the center point alone, so a sleeve whose center lies outside the clip box is
		/// excluded even if part of it is inside.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			bool result = viewport.ClipBox.Intersects(this.CenterPoint);
			return result;
		}

		/// <summary>
		/// Returns null for file versions below 5. Fields 0 and 1 stay null. Width and height are
		/// the nominal sizes, and field 6 is "FG=2" for Duct and "FG=4" otherwise. Field 26 is
		/// BasePoint minus Normal times Length with direction -Normal for vertical sleeves, which
		/// is the lower center, and BasePoint plus Normal times Length with direction Normal
		/// otherwise. Fields 35 and 36 are "0" before version 7 and empty from then on.
		/// </summary>
		public override string[] GetArchitectureCEQFormat(double fileVersion, Viewport activeViewport, [MarshalAs(UnmanagedType.U1)] bool isIfcLoad)
		{
			if (fileVersion < 5)
			{
				return null;
			}
			string[] keyValues = new string[37];
			Point p0 = new Point();
			Point dir = new Point();
			Point normal = new Point();
			Point vector = new Point();
			keyValues[2] = "10";
			keyValues[3] = "1";
			string kv4 = "W=" + SleeveNominalDiameterWidthSize;
			keyValues[4] = kv4;
			string kv5 = "H=" + SleeveNominalDiameterHeightSize;
			keyValues[5] = kv5;
			SleeveTypeCube st = this.sleeveType;
			switch (st)
			{
				default:
					keyValues[6] = "FG=4";
					break;

				case SleeveTypeCube.Duct:
					keyValues[6] = "FG=2";
					break;

				case SleeveTypeCube.Box:
					keyValues[6] = "FG=4";
					break;
			}
			keyValues[7] = "DT=D";
			keyValues[8] = "0";
			keyValues[9] = "0";
			keyValues[10] = "0";
			keyValues[11] = "0";
			keyValues[12] = "0";
			keyValues[13] = "0";
			keyValues[14] = "0";
			keyValues[15] = "0";
			keyValues[16] = "0";
			keyValues[17] = "0";
			keyValues[18] = "0";
			keyValues[19] = "0";
			keyValues[20] = "0";
			keyValues[21] = "0";
			keyValues[22] = "0";
			keyValues[23] = "0";
			Point bp = BasePoint;
			keyValues[24] = GetCEQPoint(bp, isIfcLoad);
			keyValues[25] = GetCEQPoint(bp, isIfcLoad);
			if (IsVertical)
			{
				Point offset = Normal * Length;
				p0 = BasePoint - offset;
				dir = -Normal;
				normal = Vector;
			}
			else
			{
				Point offset = Normal * Length;
				p0 = BasePoint + offset;
				dir = Normal;
				normal = Vector;
			}
			keyValues[26] = GetCEQPoint(p0, isIfcLoad);
			keyValues[27] = "0";
			keyValues[28] = "0";
			keyValues[29] = dir.ToCEQString();
			keyValues[30] = normal.ToCEQString();
			keyValues[31] = "0";
			keyValues[32] = "0";
			keyValues[33] = "0";
			keyValues[34] = "0";
			if (7 > fileVersion)
			{
				keyValues[35] = "0";
				keyValues[36] = "0";
			}
			else
			{
				keyValues[35] = "";
				keyValues[36] = "";
			}
			return keyValues;
		}

		/// <summary>
		/// Move, Rotate, Scale and Reverse all clear the purpose cache and call Backup. The last
		/// three shift the primitive so the argument's base point is at the origin, transform it,
		/// and shift it back, so the base point stays fixed.
		/// </summary>
		public virtual void Move(MoveArg arg)
		{
			ClearCachePurposeData();
			Backup();
			primitive.Move(arg.MoveVector);
		}

		public virtual void Rotate(RotateArg arg)
		{
			ClearCachePurposeData();
			Backup();
			Point neg = -arg.BasePoint;
			primitive.Move(neg);
			primitive.Rotate(arg.RotateMatrix);
			primitive.Move(arg.BasePoint);
		}

		public virtual void Scale(ScaleArg arg)
		{
			ClearCachePurposeData();
			Backup();
			Point neg = -arg.BasePoint;
			primitive.Move(neg);
			primitive.Scale(arg.Scale);
			primitive.Move(arg.BasePoint);
		}

		public virtual void Reverse(ReverseArg arg)
		{
			ClearCachePurposeData();
			Backup();
			Point neg = -arg.BasePoint;
			primitive.Move(neg);
			primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitive.Move(arg.BasePoint);
		}

		/// <summary>
		/// Returns false when base and move point names match or either name cannot be evaluated.
		/// Both points are read back as text through GetParameter. The cache is cleared and Backup
		/// called before those lookups, so they run even when false is returned. The axis type is
		/// derived from Normal and Vector and decides whether the cross-section or the length
		/// changes.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool MeasureMove(MeasureArg arg)
		{
			double length = 0;
			string str = null;
			if (arg.BasePointName == arg.MovePointName)
			{
				return false;
			}
			ClearCachePurposeData();
			Backup();
			str = null;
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
			switch (arg.GetAxisType(this.Normal, this.Vector)){

				case MeasureArg.AxisTypes.AXIS_X:
				case MeasureArg.AxisTypes.AXIS_Y:
					Rectangle shape = primitive.ShapeOfLower;
					if (!arg.MeasureMoveRectangle(ref shape, basePoint, movePoint))
					{
						return false;
					}
					this.WidthOutSide = shape.Width;
					this.HeightOutSide = shape.Height;
					this.SleeveNominalDiameterWidthSize = this.WidthOutSide;
					this.SleeveNominalDiameterHeightSize = this.HeightOutSide;
					// For vertical sleeves the BasePoint setter first puts the lower center at
					// shape.Center minus Normal times Length; adding Normal times Length and
					// setting again moves it onto shape.Center, where the measured rectangle lies.
					this.BasePoint = shape.Center;
					if (this.IsVertical)
					{
						Point vector = this.Normal * this.Length;
						Point after = this.BasePoint + vector;
						this.BasePoint = after;
					}
					break;

				case MeasureArg.AxisTypes.AXIS_Z:
					Rectangle upper = this.primitive.ShapeOfLower;
					if (arg.MeasureMoveDepth(upper, ref length, basePoint, movePoint, false))
					{
						// The Length setter keeps the far end fixed for vertical sleeves and the
						// lower face fixed otherwise. Moving BasePoint by the length change first,
						// only when the dragged label is on the end that Length would move, keeps
						// the opposite face in place. Example: horizontal, length 200 to 250 with
						// a lower-face label: lower moves back 50 and the upper face stays.
						if (this.IsVertical)
						{
							string key = "OfUpper";
							if (arg.MovePointLabel.EndsWith(key))
							{
								Point distPt = this.Normal * (length - this.Length);
								Point base1 = this.BasePoint + distPt;
								this.BasePoint = base1;
							}
						}
						else
						{
							string key = "OfLower";
							if (arg.MovePointLabel.EndsWith(key))
							{
								Point distPt = this.Normal * (this.Length - length);
								Point base1 = this.BasePoint + distPt;
								this.BasePoint = base1;
							}
						}
						this.Length = length;
					}
					break;

				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns a clone, so callers cannot change this sleeve's geometry through the list.
		/// </summary>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList result = new PrimitiveList();
			result.Add(primitive.Clone());
			return result;
		}

		/// <summary>
		/// Tracker names pick the dimension. With basePointIsCenter false, the new size comes from
		/// Calc.GetAboveMinimumValue on arg.Value, and the center shifts by half the change so the
		/// opposite side stays. Example: height 100 to 140 dragged at the top moves the center 20
		/// along YVector, leaving the bottom edge at its old place. With basePointIsCenter true the
		/// value is doubled and the size changes symmetrically. Width and height edits copy the
		/// outside size into the nominal size.
		/// </summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			double newVal;
			double offsetVal;
			double insideVal;
			Point dist;
			Point baseDistPt;
			Point baseVect;

			ClearCachePurposeData();
			Backup();
			if (arg.Name == "TopPointOfLower"
				|| arg.Name == "BottomPointOfLower")
			{
				if (!arg.basePointIsCenter)
				{
					offsetVal = arg.Value;
					newVal = Calc.GetAboveMinimumValue(false, this.HeightOutSide, offsetVal);
					if (arg.Name == "TopPointOfLower")
					{
						dist = this.YVector * ((this.HeightOutSide - newVal) * 0.5);
						Point result = this.BasePoint - dist;
						this.BasePoint = result;
					}
					else
					{
						dist = this.YVector * ((this.HeightOutSide - newVal) * 0.5);
						Point result = this.BasePoint + dist;
						this.BasePoint = result;
					}
					this.HeightOutSide = newVal;
					this.SleeveNominalDiameterHeightSize = this.HeightOutSide;
				}
				else
				{
					insideVal = arg.Value * 2;
					this.HeightOutSide = Calc.GetAboveMinimumValue(false, this.HeightOutSide, insideVal);
					this.SleeveNominalDiameterHeightSize = this.HeightOutSide;
				}
			}
			else if (arg.Name == "RightPointOfLower"
				|| arg.Name == "LeftPointOfLower")
			{
				if (!arg.basePointIsCenter)
				{
					offsetVal = arg.Value;
					newVal = Calc.GetAboveMinimumValue(false, this.WidthOutSide, offsetVal);
					if (arg.Name == "RightPointOfLower")
					{
						baseDistPt = this.Vector * ((this.WidthOutSide - newVal) * 0.5);
						Point base1 = this.BasePoint - baseDistPt;
						this.BasePoint = base1;
					}
					else
					{
						baseDistPt = this.Vector * ((this.WidthOutSide - newVal) * 0.5);
						Point base1 = this.BasePoint + baseDistPt;
						this.BasePoint = base1;
					}
					this.WidthOutSide = newVal;
					this.SleeveNominalDiameterWidthSize = this.WidthOutSide;
				}
				else
				{
					insideVal = arg.Value * 2;
					this.WidthOutSide = Calc.GetAboveMinimumValue(false, this.WidthOutSide, insideVal);
					this.SleeveNominalDiameterWidthSize = this.WidthOutSide;
				}
			}
			else if (arg.Name == "CenterPointOfUpper"
				|| arg.Name == "CenterPointOfLower")
			{
				// The end edits follow MeasureMove: for vertical sleeves only the upper-center
				// handle needs the BasePoint shift, for others only the lower-center handle, so
				// the opposite face stays fixed.
				if (!arg.basePointIsCenter)
				{
					double calcLength = arg.Value;
					double val = Calc.GetAboveMinimumValue(false, this.Length, calcLength);
					if (this.IsVertical)
					{
						if (arg.Name == "CenterPointOfUpper")
						{
							baseVect = this.Normal * (val - this.Length);
							Point base1 = this.BasePoint + baseVect;
							this.BasePoint = base1;
						}
					}
					else
					{
						if (arg.Name == "CenterPointOfLower")
						{
							baseVect = this.Normal * (this.Length - val);
							Point base1 = this.BasePoint + baseVect;
							this.BasePoint = base1;
						}
					}
					this.Length = val;
				}
				else
				{
					// The symmetric length edit shifts BasePoint by half the change before Length
					// is set. The setter then moves the other end by the full change, so each face
					// moves by half. Example: 200 to 260 moves each face 30 outward.
					double ins = arg.Value * 2;
					double val = Calc.GetAboveMinimumValue(false, this.Length, ins);
					if (this.IsVertical)
					{
						baseVect = this.Normal * ((val - this.Length) * 0.5);
						Point base1 = this.BasePoint + baseVect;
						this.BasePoint = base1;
					}
					else
					{
						baseVect = this.Normal * ((this.Length - val) * 0.5);
						Point base1 = this.BasePoint + baseVect;
						this.BasePoint = base1;
					}
					this.Length = val;
				}
			}
		}

		/// <summary>
		/// Wraps the point in a one-element array and delegates to the array overload.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SleeveContains(Point point)
		{
			PointArray points = null;

			points = new PointArray();
			points.Add(point);
			return SleeveContains(ref points);
		}

		/// <summary>
		/// Moves the lower rectangle and the points into a frame built from Normal and Vector, then
		/// requires each point's Z to lie between the rectangle's Z and that Z plus Length, and its
		/// X and Y inside the rectangle, each within epsilonEnvAuto. Points are checked from the
		/// last index down, and each contained point is removed, so earlier indices stay valid. On
		/// the first point outside, false is returned and that point and all earlier ones stay in
		/// the array. The external offset is applied only when IsExternal and ExternalID is
		/// non-zero.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SleeveContains(ref PointArray points)
		{
			Point offset = new Point();
			if ((this.IsExternal) && (this.ExternalID != 0))
			{
				offset = ExternalBasePoint;
			}
			Point vector = Vector;
			Matrix PO = Matrix.ToPlane(Normal, vector);
			Rectangle shape = primitive.ShapeOfLower;
			shape.Center += offset;
			shape *= PO;
			for (Int32 index = points.Count - 1; 0 <= index; --index)
			{
				Point pt = points[index] * PO;
				Double pZ = pt.Z;
				if (shape.Center.Z > pZ + epsilonEnvAuto ||
					pZ - epsilonEnvAuto > shape.Center.Z + Length)
				{
					return false;
				}
				Double pX = pt.X;
				if (shape.Left.X > pX + epsilonEnvAuto ||
					pX - epsilonEnvAuto > shape.Right.X)
				{
					return false;
				}
				Double pY = pt.Y;
				if (shape.Bottom.Y > pY + epsilonEnvAuto ||
					pY - epsilonEnvAuto > shape.Top.Y)
				{
					return false;
				}
				points.RemoveAt(index);
			}
			return true;
		}

		/// <summary>
		/// True only for an entity of exactly the same runtime type whose base point, offset by
		/// this sleeve's external base point, Normal, Vector, outside width, outside height and
		/// length are all near this sleeve's.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsNearSleeve(DbEntity dbEntity)
		{
			Point offset;
			offset = new Point();
			if ((this.IsExternal) && (this.ExternalID != 0))
			{
				offset = ExternalBasePoint;
			}
			SleeveCube sleeveCube = dbEntity as SleeveCube;
			if (sleeveCube != null &&
				(this.GetType() == dbEntity.GetType()))
			{
				Point dbEntityBasePoint = sleeveCube.BasePoint + offset;
				Point basePoint = this.BasePoint;
				if (basePoint.IsNear(dbEntityBasePoint))
				{
					Point nor = sleeveCube.Normal;
					Point normal = this.Normal;
					if (normal.IsNear(nor))
					{
						Point pt = sleeveCube.Vector;
						Point vector = this.Vector;
						if (vector.IsNear(pt))
						{
							if (Calc.IsNearValue(WidthOutSide, sleeveCube.WidthOutSide) &&
								Calc.IsNearValue(HeightOutSide, sleeveCube.HeightOutSide) &&
								Calc.IsNearValue(Length, sleeveCube.Length))
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// True when the box holds at least one of the center and the two face centers, each offset
		/// by the external base point for external entities.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool BoxContainsBySleevePoints(Box box)
		{
			Point center = CenterPoint;
			Point start = StartPoint;
			Point end = EndPoint;
			if (IsExternal)
			{
				Point externalOffset = this.ExternalBasePoint;
				center += externalOffset;
				start += externalOffset;
				end += externalOffset;
			}

			if ((!box.Contains(center)) &&
				(!box.Contains(start)) &&
				(!box.Contains(end)))
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Tests the lower face and then the upper face. A face passes when the route line is
		/// within half its width or height of the face center, the angle between face normal and
		/// route direction is at most 60.1 after Angle.ReviseHalf, the route crosses the face plane
		/// between its two end points, and at that crossing Point.Valvavan of the offset from the
		/// center is below half the width along Vector and half the height along YVector. The first
		/// passing face returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SleeveContainsRoute(Point startPoint, Point endPoint)
		{
			Rectangle[] shapes = new Rectangle[2] { primitive.ShapeOfLower, primitive.ShapeOfUpper };
			Int32 index = 0;
			do
			{
				Rectangle shape = shapes[index];
				if (this.IsExternal)
				{
					Point offset = this.ExternalBasePoint;
					shape.Move(offset);
				}
				Line line3d = new Line(startPoint, endPoint);
				Double distance = line3d.Distance(shape.Center);
				if (distance <= shape.Width * 0.5 ||
					distance <= shape.Height * 0.5)
				{
					Point fromSleevePoint = endPoint - startPoint;
					Point dir = fromSleevePoint.UnitVector();
					Double angle = Angle.ReviseHalf(shape.Normal.Angle(dir));
					if (System.Math.Abs(angle) <= 60.1)
					{
						Point onPlane = Plane.Project(shape.Center, shape.Normal, startPoint, dir);
						if (Line.IsOnLine(startPoint, endPoint, onPlane))
						{
							Point fromSleevePoint1 = onPlane - shape.Center;
							Double height = shape.Width * 0.5;
							if (System.Math.Abs(Point.Valvavan(fromSleevePoint1, shape.Vector)) < height)
							{
								Point axis = shape.YVector;
								Point fromSleevePoint2 = onPlane - shape.Center;
								Double width = shape.Height * 0.5;
								if (System.Math.Abs(Point.Valvavan(fromSleevePoint2, axis)) < width)
								{
									return true;
								}
							}
						}
					}
				}
				++index;
			}
			while (index < 2);
			return false;
		}

		/// <summary>
		/// Builds the cache the same way the purpose getters do. With no cache it returns a new
		/// empty dictionary, so callers need not check for null.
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
			CachePurposeInfo cache = cachePurposeInfo;
			if (cache != null)
			{
				DbEntitiesDictionary dictionary = cache.PassedRouteEntities;
				return dictionary;
			}
			else
			{
				return new DbEntitiesDictionary();
			}
		}

		/// <summary>
		/// Entry point for the document's CreateCacheSleevePurposeData. It does nothing if a cache
		/// already exists. The new cache is stored before it is filled, and CreateCachePurposeInfo
		/// writes into its fields by reference and adds to its route dictionary. On failure the
		/// cache is cleared, so getters show the fallback text and the next access tries again.
		/// </summary>
		public virtual void CreateCachePurposeData(SleeveCreatePurposeDataArg arg)
		{
			if (cachePurposeInfo == null)
			{
				cachePurposeInfo = new CachePurposeInfo();
				var cache = cachePurposeInfo;
				if (!CreateCachePurposeInfo(arg, ref cache.Kind, ref cache.GroupName, ref cache.Name,
						ref cache.PurposeIDKey, ref cache.PurposeKindKey, ref cache.PurposeGroupKey, ref cache.PurposeKey,
						cachePurposeInfo.PassedRouteEntities))
				{
					ClearCachePurposeData();
				}
			}
		}

		/// <summary>
		/// Called by every geometry-changing member so the next Auto purpose query sees the
		/// sleeve's new position.
		/// </summary>
		public virtual void ClearCachePurposeData()
		{
			cachePurposeInfo = null;
		}

		/// <summary>
		/// connectCenter is not used; the midpoint of the two faces is returned either way.
		/// </summary>
		public virtual Point GetRouteInfomationBasePoint([MarshalAs(UnmanagedType.U1)] bool connectCenter)
		{
			return this.CenterPoint;
		}

		/// <summary>
		/// Frame-route members describe the sleeve as a route segment: direction along Normal,
		/// frame normal YVector, cross-section from the outside sizes, and text aligned left.
		/// </summary>
		public virtual Point GetFrameRouteVector()
		{
			return this.Normal;
		}
		public virtual Point GetFrameRouteNormal()
		{
			return this.YVector;
		}
		public virtual double GetFrameShapeWidth()
		{
			return this.WidthOutSide;
		}
		public virtual double GetFrameShapeHeight()
		{
			return this.HeightOutSide;
		}
		public virtual Alignment GetFrameRouteInfomationTextAlignment()
		{
			return Alignment.Left;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsExpSelItem()
		{
			return true;
		}
		public override string GetExpSelFloor()
		{
			return this.BaseFloorName;
		}
		/// <summary>
		/// Groups by entity type and sleeve type name, e.g.
		/// "Architecture.SleeveCube.SleeveCube\Box" for a box sleeve.
		/// </summary>
		public override string GetExpSelGroup()
		{
			{
				int temp = (int)SleeveType;
				string result = EntityType + @"\" + ((SleeveTypeCube)temp).ToString();
				return result;
			}
		}
		/// <summary>
		/// Extends the group path with the nominal size, e.g. "...\Box\200×100".
		/// </summary>
		public override string GetExpSelItem()
		{
			int temp = (int)SleeveType;
			string result = EntityType + @"\" + ((SleeveTypeCube)temp).ToString() + @"\" + SleeveNominalDiameterWidthSize + "×" + SleeveNominalDiameterHeightSize;
			return result;
		}
		public override string GetExpSelItemPurposeKind()
		{
			return this.PurposeKind;
		}
		public override string GetExpSelItemPurposeGroupName()
		{
			return this.PurposeGroupName;
		}
		public override string GetExpSelItemPurposeName()
		{
			return this.PurposeName;
		}

		/// <summary>
		/// Without a viewport this is BasePoint.Z. Otherwise it is the largest paper-space Z among
		/// the primitive's bounding-box corners, with the first corner seeding the maximum.
		/// </summary>
		public override Double GetZOrderForExport2D(Viewport viewport)
		{
			if (viewport == null)
			{
				return BasePoint.Z;
			}
			Box boundingBox = primitive.GetBoundingBox();
			PointArray edges = boundingBox.GetEdges();
			Point max = new Point();
			for (int index = 0; index < edges.Count; ++index)
			{
				Point pt = edges[index];
				Point point2 = viewport.PointToPaper(pt);
				if ((index == 0) || (max.Z < point2.Z))
				{
					max = point2;
				}
			}
			return max.Z;
		}

		/// <summary>
		/// External offsets are applied to clones, so the stored primitives are not moved. Lower
		/// center, normal within 0.001, and the three sizes within 0.001 must match. Vectors only
		/// need to be parallel, so a sleeve turned 180 degrees about its axis still counts. Type
		/// and orientation flag must also match.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShape(Entity entity)
		{
			var dEnt = entity as SleeveCube;
			if (dEnt == null)
			{
				return false;
			}

			var tmpPrimitive = primitive;
			var dbPrimitive = dEnt.primitive;

			if (IsExternal)
			{
				tmpPrimitive = tmpPrimitive.Clone() as Cube;
				Point offset = ExternalBasePoint;
				tmpPrimitive.Move(offset);
			}

			if (entity.IsExternal)
			{
				dbPrimitive = dbPrimitive.Clone() as Cube;
				Point offset = entity.ExternalBasePoint;
				dbPrimitive.Move(offset);
			}

			if (!tmpPrimitive.ShapeOfLower.Center.IsNear(dbPrimitive.ShapeOfLower.Center))
			{
				return false;
			}

			if (!tmpPrimitive.ShapeOfLower.Normal.IsNear(dbPrimitive.ShapeOfLower.Normal, 0.001))
			{
				return false;
			}

			if (!Point.IsParallel(tmpPrimitive.ShapeOfLower.Vector, dbPrimitive.ShapeOfLower.Vector))
			{
				return false;
			}

			if (!Calc.IsNearValue(tmpPrimitive.ShapeOfLower.Width, dbPrimitive.ShapeOfLower.Width, 0.001))
			{
				return false;
			}

			if (!Calc.IsNearValue(tmpPrimitive.ShapeOfLower.Height, dbPrimitive.ShapeOfLower.Height, 0.001))
			{
				return false;
			}

			if (!Calc.IsNearValue(tmpPrimitive.Depth, dbPrimitive.Depth, 0.001))
			{
				return false;
			}

			//スリーブとダクトの存在は重複仕切りする場所として考慮しない。
			//形状情報からは取れない属性情報のため、形が同じで変なエラーが出るのを防ぐため。
			if (this.SleeveType != dEnt.SleeveType)
			{
				return false;
			}

			if (this.IsVertical != dEnt.IsVertical)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A looser overlap test than IsNearShape: the two bounding boxes, each offset for external
		/// entities, must be the same box per IsSameBox, and type and orientation flag must match.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			var dEnt = dbEntity as SleeveCube;
			if (dEnt == null)
			{
				return false;
			}

			Box boundingBox = this.GetBoundingBox();
			Box targetBoundingBox = dEnt.GetBoundingBox();

			if (IsExternal)
			{
				Point offset = this.ExternalBasePoint;
				boundingBox.Move(offset);
			}

			if (dbEntity.IsExternal)
			{
				Point dbOffset = dbEntity.ExternalBasePoint;
				targetBoundingBox.Move(dbOffset);
			}

			if (!boundingBox.IsSameBox(targetBoundingBox))
			{
				return false;
			}

			//スリーブとダクトの存在は重複仕切りする場所として考慮しない。
			//形状情報からは取れない属性情報のため、形が同じで変なエラーが出るのを防ぐため。
			if (this.SleeveType != dEnt.SleeveType)
			{
				return false;
			}

			if (this.IsVertical != dEnt.IsVertical)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A single point, the center, offset for external entities.
		/// </summary>
		public override PointArray GetBasePointForOverlapEntity()
		{
			var pointArray = new PointArray();
			Point pt = this.CenterPoint;
			pointArray.Add(pt);

			if (IsExternal)
			{
				Point offset = this.ExternalBasePoint;
				pointArray.Move(offset);
			}
			return pointArray;
		}

		public override bool HasDrill
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The drill is centered on the midpoint between the two faces.
		/// </summary>
		public override Point DrillCenterPoint
		{
			get
			{
				Point pt = this.CenterPoint;
				return pt;
			}
		}

		/// <summary>
		/// Builds a cutting body from a clone: depth grows by 20 and the lower face moves back 10
		/// along Normal, so it reaches 10 past each face; width and height grow by 2. Example:
		/// depth 200 from 0 becomes 220 from -10 to 210.
		/// </summary>
		public override Primitive CreateDrillPrimitive()
		{

			Cube item = this.primitive.Clone() as Cube;
			item.Depth += 20;
			item.ShapeOfLower.Width = item.ShapeOfLower.Width + 2;
			item.ShapeOfLower.Height = item.ShapeOfLower.Height + 2;
			Point vector = this.primitive.ShapeOfLower.Normal * 10;
			item.ShapeOfLower.Center -= vector;
			item.DrillMesh = true;
			return item;
		}

		/// <summary>
		/// Holds the Auto-mode purpose results. The public fields are filled through ref arguments
		/// in CreateCachePurposeData. The route dictionary is created in the constructor and
		/// exposed read-only, so it is never null.
		/// </summary>
		private class CachePurposeInfo
		{
			public String Kind;
			public String GroupName;
			public String Name;
			public UInt32 PurposeIDKey;
			public String PurposeKindKey;
			public String PurposeGroupKey;
			public String PurposeKey;
			private DbEntitiesDictionary passedRouteEntities;

			public CachePurposeInfo()
			{
				passedRouteEntities = new DbEntitiesDictionary();
			}

			public DbEntitiesDictionary PassedRouteEntities
			{
				get { return passedRouteEntities; }
			}
		}

		/// <summary>
		/// Looks up the outer thickness from the sleeve type and the larger nominal size, then sets
		/// both outside sizes to nominal plus twice that thickness. Example: nominal 200 by 100
		/// with a looked-up thickness of 5 give 210 by 110, where the lookup used 200. The outside
		/// setters resize about the center.
		/// </summary>
		private void UpdateSleeveNominalDiameterSize()
		{
			double newHeightOutSide;
			double widthOutLength;
			double sleeveNominalDiameterOutWidth = this.sleeveNominalDiameterWidthSize;
			double sleeveNominalDiameterOutHeight = this.sleeveNominalDiameterHeightSize;
			double outSize;
			if (sleeveNominalDiameterOutWidth < sleeveNominalDiameterOutHeight)
			{
				outSize = sleeveNominalDiameterOutHeight;
			}
			else
			{
				outSize = sleeveNominalDiameterOutWidth;
			}
			double thicknessOutSide = Application.SleeveOuterDiameterSettings.GetOuterThickness(SleeveType, outSize);
			widthOutLength = thicknessOutSide * 2;
			this.WidthOutSide = this.sleeveNominalDiameterWidthSize + widthOutLength;
			this.HeightOutSide = this.sleeveNominalDiameterHeightSize + widthOutLength;
		}
	}
}
