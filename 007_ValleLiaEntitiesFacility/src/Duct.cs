/*
 * Models a straight, two-port duct whose geometry lives in chained items 1 (start) and 2 (end).
 * From those ports it derives points on the centreline and on the offset outer and insulated
 * faces, lengths, surface areas and size labels. Size labels are built from templates read from
 * application settings. The air-flow figures form a chain: PressureLossUnit uses
 * FrictionCoefficient, which uses ReynoldsNumber, which uses the circular-equivalent velocity and
 * Diameter. Per-view section-mark visibility is stored as exceptions to one global flag. The Set
 * and Trim methods and the ShowSectionMark, HideMarkScale and HideMarkHide setters call Backup()
 * before they change state.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	public partial class Duct : FacilityEntity, IMeasure, IMeasureWHNotation, IRoute, IReverse, IModifyOnAxis, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
	{
		/// <summary>
		/// The duct's own cross-section. Set(Size) replaces it and also copies it into both chained
		/// items.
		/// </summary>
		private Size size;

		private Dictionary<uint, HideAreaList> hideAreas;

		private bool showSectionMark;

		/// <summary>
		/// View IDs whose section-mark visibility is the inverse of showSectionMark. It stays null
		/// until the first per-view set.
		/// </summary>
		private List<uint> ductSectionMarkViews;

		private Dictionary<uint, PointArray> purposeMarkPoints;

		/// <summary>
		/// The raw stored scale. The HideMarkScale property maps any non-positive value to 1.0.
		/// </summary>
		private double hideMarkScale;

		private bool hideMarkHide;

		public override Size Size => size;

		public Duct()
		{
			size = new Size();
			showSectionMark = true;
			hideMarkScale = 1.0;
			hideMarkHide = false;
		}

		/// <summary>
		/// Acts only when BECode is "0301" and returns true only in that case. The base point
		/// becomes connect item 0. The major vector runs from item 0 to item 1, but the old
		/// MajorVector is kept when the two points coincide, so no zero-length vector is
		/// normalised. Port 0 faces backward and port 1 faces forward.
		/// </summary>
		public static bool CEQDuct_SetParameter(CEQItem item)
		{
			bool result = false;
			if (item.BECode == "0301")
			{
				result = true;
				item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
				if (item.Facility.ConnectItems[1].Point != item.Facility.ConnectItems[0].Point)
				{
					item.Facility.MajorVector = (item.Facility.ConnectItems[1].Point - item.Facility.ConnectItems[0].Point).UnitVector();
				}
				Point majorVector = item.Facility.MajorVector * -1.0;
				item.Facility.ConnectItems[0].Vector = majorVector;
				item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
				double thickness = item.Duct.Thickness2;
				// The tolerance lets values just under 1.5 through. So a thickness of 1.5 sets
				// T16, while a thickness of exactly 5.0 does not.
				if (thickness > 1.5 || Calc.IsNearValue(thickness, 1.5))
				{
					CEQDuctItem duct = item.Duct;
					if (duct.Thickness2 < 5.0)
					{
						duct.Parameters["T16"] = "true";
					}
				}
			}
			return result;
		}

		public override Dictionary<uint, HideAreaList> HideAreas
		{
			get
			{
				return hideAreas;
			}
			set
			{
				hideAreas = value;
			}
		}

		/// <summary>
		/// Interpolates linearly between the points of chained items 1 and 2. For example, 0 gives
		/// the start, 1 gives the end and 0.5 gives the midpoint.
		/// </summary>
		public Point get_OnLinePoint(double interpolater)
		{
			Point result = Line.Lerp(items[1].Point, items[2].Point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Shifts both endpoints by half the outer height along item 1's Normal, then interpolates.
		/// Both ends use item 1's normal, so the offset line stays parallel to the centreline. For
		/// example, with HOutside 200 the line lies 100 above the centreline.
		/// </summary>
		public Point get_OnLineTopCenter(double L)
		{
			Point point = items[1].Normal * Size.HOutside * 0.5;
			Point end = items[2].Point + point;
			Point point2 = items[1].Normal * Size.HOutside * 0.5;
			Point result = Line.Lerp(items[1].Point + point2, end, L);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Mirrors the top-centre line by subtracting the same half-height offset.
		/// </summary>
		public Point get_OnLineBottomCenter(double L)
		{
			Point point = items[1].Normal * Size.HOutside * 0.5;
			Point end = items[2].Point - point;
			Point point2 = items[1].Normal * Size.HOutside * 0.5;
			Point result = Line.Lerp(items[1].Point - point2, end, L);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Uses item 1's YVector and half the outer width for the side faces. The left variant
		/// subtracts the same offset.
		/// </summary>
		public Point get_OnLineRightCenter(double L)
		{
			Point point = items[1].YVector * Size.WOutside * 0.5;
			Point end = items[2].Point + point;
			Point point2 = items[1].YVector * Size.WOutside * 0.5;
			Point result = Line.Lerp(items[1].Point + point2, end, L);
			GC.KeepAlive(this);
			return result;
		}

		public Point get_OnLineLeftCenter(double L)
		{
			Point point = items[1].YVector * Size.WOutside * 0.5;
			Point end = items[2].Point - point;
			Point point2 = items[1].YVector * Size.WOutside * 0.5;
			Point result = Line.Lerp(items[1].Point - point2, end, L);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// The insulated variants add InsulationThickness to the half size. For example, HOutside
		/// 200 with insulation 25 gives an offset of 125.
		/// </summary>
		public Point get_OnLineTopCenterInsulation(double L)
		{
			Point point = items[1].Normal * (InsulationThickness + Size.HOutside * 0.5);
			Point end = items[2].Point + point;
			Point point2 = items[1].Normal * (InsulationThickness + Size.HOutside * 0.5);
			Point result = Line.Lerp(items[1].Point + point2, end, L);
			GC.KeepAlive(this);
			return result;
		}

		public Point get_OnLineBottomCenterInsulation(double L)
		{
			Point point = items[1].Normal * (InsulationThickness + Size.HOutside * 0.5);
			Point end = items[2].Point - point;
			Point point2 = items[1].Normal * (InsulationThickness + Size.HOutside * 0.5);
			Point result = Line.Lerp(items[1].Point - point2, end, L);
			GC.KeepAlive(this);
			return result;
		}

		public Point get_OnLineRightCenterInsulation(double L)
		{
			Point point = items[1].YVector * (InsulationThickness + Size.WOutside * 0.5);
			Point end = items[2].Point + point;
			Point point2 = items[1].YVector * (InsulationThickness + Size.WOutside * 0.5);
			Point result = Line.Lerp(items[1].Point + point2, end, L);
			GC.KeepAlive(this);
			return result;
		}

		public Point get_OnLineLeftCenterInsulation(double L)
		{
			Point point = items[1].YVector * (InsulationThickness + Size.WOutside * 0.5);
			Point end = items[2].Point - point;
			Point point2 = items[1].YVector * (InsulationThickness + Size.WOutside * 0.5);
			Point result = Line.Lerp(items[1].Point - point2, end, L);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Gives the same result as get_OnLinePoint.
		/// </summary>
		public Point get_OnLine(double L)
		{
			Point end = items[2].Point;
			Point result = Line.Lerp(items[1].Point, end, L);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Returns the midpoint of the two ports when both exist, and otherwise falls back to the
		/// base implementation.
		/// </summary>
		public override Point BasePoint
		{
			get
			{
				if (items[1] != null && items[2] != null)
				{
					Point end = items[2].Point;
					Point result = (items[1].Point + end) * 0.5;
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				return base.BasePoint;
			}
		}

		/// <summary>
		/// An explicit BaseFloorName wins. Otherwise the floor name is looked up from a Z height:
		/// the centre point of item 1 when there are at least two chained items, else BasePoint.
		/// The height returned by the lookup is discarded.
		/// </summary>
		public string BaseFloorName1
		{
			get
			{
				string result = null;
				double height = 0.0;
				if (string.IsNullOrEmpty(BaseFloorName))
				{
					if (ChainedItems != null && ChainedItems.Count > 1)
					{
						Point centerPoint = get_ChainedItem(1).CenterPoint;
						GetReviceHeight(centerPoint.Z, ref result, ref height);
					}
					else
					{
						Point basePoint = BasePoint;
						GetReviceHeight(basePoint.Z, ref result, ref height);
					}
				}
				else
				{
					result = BaseFloorName;
				}
				return result;
			}
		}

		public string BaseFloorName2 => BaseFloorName1;

		/// <summary>
		/// A listed view inverts the global flag. For example, with showSectionMark true and view 5
		/// listed, view 5 gets false.
		/// </summary>
		public virtual bool get_ShowSectionMark(uint viewID)
		{
			if (ductSectionMarkViews != null && ductSectionMarkViews.Contains(viewID))
			{
				GC.KeepAlive(this);
				return !showSectionMark;
			}
			return showSectionMark;
		}

		public bool ShowSectionMark
		{
			get
			{
				return showSectionMark;
			}
			set
			{
				// Backs up only on a real change, so repeated assignments add no undo steps.
				if (!(showSectionMark == value))
				{
					Backup();
					showSectionMark = value;
				}
			}
		}

		/// <summary>
		/// Keeps the list holding exactly the views whose requested value differs from the global
		/// flag. A differing value adds the view and a matching value removes it. Entries are not
		/// rebuilt when the global flag later changes, so listed views keep showing the inverse of
		/// the new flag.
		/// </summary>
		public virtual void set_ShowSectionMark(uint viewID, bool value)
		{
			if (ductSectionMarkViews == null)
			{
				Backup();
				ductSectionMarkViews = new List<uint>();
			}
			if (showSectionMark)
			{
				if (value)
				{
					if (ductSectionMarkViews.Contains(viewID))
					{
						Backup();
						ductSectionMarkViews.Remove(viewID);
					}
				}
				else if (!ductSectionMarkViews.Contains(viewID))
				{
					Backup();
					ductSectionMarkViews.Add(viewID);
				}
			}
			else if (!value)
			{
				if (ductSectionMarkViews.Contains(viewID))
				{
					Backup();
					ductSectionMarkViews.Remove(viewID);
				}
			}
			else if (!ductSectionMarkViews.Contains(viewID))
			{
				Backup();
				ductSectionMarkViews.Add(viewID);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the placeholder text when UnfixedSize is set. It returns null when the size kind
		/// or its size list is missing. Otherwise it expands the template named by
		/// SizeList.SizeFormatName.
		/// </summary>
		public string FormatedSize
		{
			get
			{
				// Holds the template at first, then only the part not yet processed. Whatever
				// remains after the last link is appended as literal text.
				string result = null;
				string text = "";
				if (UnfixedSize)
				{
					text = "[サイズ未定]";
				}
				else
				{
					string partsSystemData = get_PartsSystemData("サイズ種類");
					if (string.IsNullOrEmpty(partsSystemData))
					{
						GC.KeepAlive(this);
						return null;
					}
					SizeList sizeLists = Application.SizeTable.get_SizeLists(partsSystemData);
					if (sizeLists == null)
					{
						GC.KeepAlive(this);
						return null;
					}
					string remaining;
					result = Application.Settings.GetString(sizeLists.SizeFormatName, "");
					// Each {#Link#}...{#/Link#} span is split on ':'. Field 2 is the property name
					// and field 3 is the snap number. For example, "{#Link#}:a:Route.Duct_W:1"
					// renders property Route.Duct_W for snap 1. Text before each span is copied
					// unchanged.
					int linkIndex = result.IndexOf("{#Link#}");
					if (linkIndex >= 0)
					{
						string propertyName;
						do
						{
							text += result.Substring(0, linkIndex);
							string linkSpan = result.Substring(linkIndex, result.IndexOf("{#/Link#}") - linkIndex);
							string[] array = linkSpan.Split(':');
							string snapno = array[3];
							propertyName = array[2];
							text += GetPropertyText(Application.PropertyInfos[propertyName], snapno);
							result = result.Substring(result.IndexOf("{#/Link#}") + "{#/Link#}".Length);
							remaining = result;
							linkIndex = remaining.IndexOf("{#Link#}");
						}
						while (linkIndex >= 0);
					}
					text += result;
				}
				GC.KeepAlive(this);
				return text;
			}
		}

		/// <summary>
		/// Formats LR×LU from chained item 1, without any units. It returns an empty string when
		/// item 1 is missing.
		/// </summary>
		public string FormatedSizeNoUnit
		{
			get
			{
				string text = "";
				if (UnfixedSize)
				{
					text = "[サイズ未定]";
				}
				else
				{
					ChainedItem chainedItem = get_ChainedItem(1);
					if (chainedItem != null)
					{
						double value = chainedItem.LUSize;
						double lrSize = chainedItem.LRSize;
						text = $"{lrSize}×{value}";
					}
				}
				GC.KeepAlive(this);
				return text;
			}
		}

		/// <summary>
		/// Works like FormatedSize, except that the rectangular-duct size kind reads a fixed
		/// settings key instead of the size list's format name.
		/// </summary>
		public string FormatedSizeVertical
		{
			get
			{
				string result = null;
				string text = "";
				if (UnfixedSize)
				{
					text = "[サイズ未定]";
				}
				else
				{
					string sizeKind = get_PartsSystemData("サイズ種類");
					if (string.IsNullOrEmpty(sizeKind))
					{
						GC.KeepAlive(this);
						return null;
					}
					if (sizeKind != "矩形ダクト系")
					{
						SizeList sizeLists = Application.SizeTable.get_SizeLists(sizeKind);
						if (sizeLists == null)
						{
							GC.KeepAlive(this);
							return null;
						}
						result = Application.Settings.GetString(sizeLists.SizeFormatName, "");
					}
					else
					{
						string section = "StaticSettings.Facility.SizeFormatDuctV";
						result = Application.Settings.GetString(section, "");
					}
					int linkIndex = result.IndexOf("{#Link#}");
					if (linkIndex >= 0)
					{
						do
						{
							text += result.Substring(0, linkIndex);
							string linkSpan = result.Substring(linkIndex, result.IndexOf("{#/Link#}") - linkIndex);
							string[] array = linkSpan.Split(':');
							string snapno = array[3];
							string name = array[2];
							text += GetPropertyText(Application.PropertyInfos[name], snapno);
							result = result.Substring(result.IndexOf("{#/Link#}") + "{#/Link#}".Length);
							linkIndex = result.IndexOf("{#Link#}");
						}
						while (linkIndex >= 0);
					}
					text += result;
				}
				GC.KeepAlive(this);
				return text;
			}
		}

		/// <summary>
		/// Swaps the Route.Duct_W and Route.Duct_H property names while expanding the template, so
		/// the two dimensions print in the opposite order.
		/// </summary>
		public string FormatedSizeReverse
		{
			get
			{
				string result = null;
				string text = "";
				if (UnfixedSize)
				{
					text = "[サイズ未定]";
				}
				else
				{
					string partsSystemData = get_PartsSystemData("サイズ種類");
					if (string.IsNullOrEmpty(partsSystemData))
					{
						GC.KeepAlive(this);
						return null;
					}
					SizeList sizeLists = Application.SizeTable.get_SizeLists(partsSystemData);
					if (sizeLists == null)
					{
						GC.KeepAlive(this);
						return null;
					}
					result = Application.Settings.GetString(sizeLists.SizeFormatName, "");
					int linkIndex = result.IndexOf("{#Link#}");
					if (linkIndex >= 0)
					{
						do
						{
							text += result.Substring(0, linkIndex);
							string str = result.Substring(linkIndex, result.IndexOf("{#/Link#}") - linkIndex);
							string[] array = str.Split(':');
							string name = array[2];
							if (name == "Route.Duct_W")
							{
								name = "Route.Duct_H";
							}
							else if (name == "Route.Duct_H")
							{
								name = "Route.Duct_W";
							}
							string snapno = array[3];
							text += GetPropertyText(Application.PropertyInfos[name], snapno);
							result = result.Substring(result.IndexOf("{#/Link#}") + "{#/Link#}".Length);
							linkIndex = result.IndexOf("{#Link#}");
						}
						while (linkIndex >= 0);
					}
					text += result;
				}
				GC.KeepAlive(this);
				return text;
			}
		}

		/// <summary>
		/// Gives the reverse of FormatedSizeNoUnit: LU×LR.
		/// </summary>
		public string FormatedSizeNoUnitReverse
		{
			get
			{
				string text = "";
				if (UnfixedSize)
				{
					text = "[サイズ未定]";
				}
				else
				{
					ChainedItem chainedItem = get_ChainedItem(1);
					if (chainedItem != null)
					{
						double lRSize = chainedItem.LRSize;
						double value = chainedItem.LUSize;
						text = $"{value}×{lRSize}";
					}
				}
				GC.KeepAlive(this);
				return text;
			}
		}

		/// <summary>
		/// Multiplies the rectangular perimeter 2×(Value1+Value2) by the real length. For example,
		/// 0.4 and 0.3 over a length of 2 give 2.8.
		/// </summary>
		public double SurfaceAreaReal
		{
			get
			{
				double realLength = LengthRealLines;
				double side1Area = Size.Value1 * realLength;
				double result = (Size.Value2 * realLength + side1Area) * 2.0;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Uses the same perimeter formula, but over the aggregate centreline length.
		/// </summary>
		public double SurfaceAreaCenter
		{
			get
			{
				double centerLength = LengthRectDuctCenterLinesForAggregate;
				double side1Area = Size.Value1 * centerLength;
				double result = (Size.Value2 * centerLength + side1Area) * 2.0;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Takes the straight distance between the ports. Rectangular cardboard ducts also add each
		/// port's insertion length, so 1000 plus two insertions of 50 gives 1100.
		/// </summary>
		public double LengthRealLines
		{
			get
			{
				double realLength = EndPoint.Distance(StartPoint);
				if (IsRectCardboardDuct())
				{
					if (get_ChainedItem(1) != null)
					{
						realLength = get_ChainedItem(1).InsertLength + realLength;
					}
					if (get_ChainedItem(2) != null)
					{
						realLength = get_ChainedItem(2).InsertLength + realLength;
					}
				}
				return realLength;
			}
		}

		public double LengthCenterLines
		{
			get
			{
				double result = GetRouteCenterLine().Length();
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// For rectangular ducts, sums the start-side, own and end-side centreline segments. Other
		/// ducts use the plain route centreline.
		/// </summary>
		public double LengthRectDuctCenterLinesForAggregate
		{
			get
			{
				if (!IsRectDuct())
				{
					return LengthCenterLines;
				}
				double totalLength = 0.0 + GetRectDuctCenterLinesForS().GetTotalLength();
				totalLength = GetOwnRectDuctCenterLine().GetTotalLength() + totalLength;
				totalLength = GetRectDuctCenterLinesForE().GetTotalLength() + totalLength;
				GC.KeepAlive(this);
				return totalLength;
			}
		}

		/// <summary>
		/// Returns Point.Empty rather than null when the port is missing. EndPoint does the same
		/// for port 2.
		/// </summary>
		public virtual Point StartPoint => (get_ChainedItem(1) == null) ? Point.Empty : get_ChainedItem(1).Point;

		public virtual Point EndPoint => (get_ChainedItem(2) == null) ? Point.Empty : get_ChainedItem(2).Point;

		/// <summary>
		/// Creates the dictionary lazily, so callers never see null unless null is assigned.
		/// </summary>
		public override Dictionary<uint, PointArray> PurposeMarkPoints
		{
			get
			{
				if (purposeMarkPoints == null)
				{
					purposeMarkPoints = new Dictionary<uint, PointArray>();
				}
				return purposeMarkPoints;
			}
			set
			{
				purposeMarkPoints = value;
			}
		}

		public string PartsSubSetCode => GetPropertyValue("略号");

		/// <summary>
		/// When item 1's vector is parallel to Z and its normal is parallel to X, prints LU×LR.
		/// Otherwise it prints LR×LU.
		/// </summary>
		public string DisplayVerticaliSize
		{
			get
			{
				string result = "";
				if (UnfixedSize)
				{
					result = "[サイズ未定]";
				}
				else
				{
					ChainedItem chainedItem = get_ChainedItem(1);
					if (chainedItem != null)
					{
						Point dirZ = Point.ZVector;
						if (chainedItem.Vector.IsParallel(dirZ) && Point.XVector.IsParallel(chainedItem.Normal))
						{
							double lUSize = chainedItem.LUSize;
							double value = chainedItem.LRSize;
							result = $"{lUSize}×{value}";
						}
						else
						{
							double lRSize = chainedItem.LRSize;
							double value2 = chainedItem.LUSize;
							result = $"{lRSize}×{value2}";
						}
					}
				}
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Gets a circular-equivalent size for the two side values from a table and scales it by
		/// 0.001. It returns 0 when Size is null.
		/// </summary>
		public double Diameter
		{
			get
			{
				if (Size == null)
				{
					return 0.0;
				}
				double result = CalculationTables.GetCircleDuctSize(Size.Value1, Size.Value2) * 0.001;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// The area is Value1×0.001 times Value2×0.001, and AirVolume is divided by 3600 and then
		/// by that area. For example, 400 by 300 with a volume of 1800 gives 0.5/0.12 ≈ 4.17. A
		/// zero area gives Infinity or NaN rather than an exception, so the catch handles only
		/// exceptions thrown while computing.
		/// </summary>
		public double AirVelocity
		{
			get
			{
				if (UnfixedSize)
				{
					return 0.0;
				}
				if (Size == null)
				{
					return 0.0;
				}
				double area = Size.Value1 * 0.001 * (Size.Value2 * 0.001);
				try
				{
					double result = AirVolume / 3600.0 / area;
					GC.KeepAlive(this);
					return result;
				}
				catch (Exception)
				{
					GC.KeepAlive(this);
					return 0.0;
				}
			}
		}

		public double AirCircleVelocity => GetAirCircleVelocity(AirVolume);

		public double ReynoldsNumber => GetReynoldsNumber(AirVolume);

		public double FrictionCoefficient => GetFrictionCoefficient(AirVolume);

		/// <summary>
		/// Returns 0 for an unfixed size. Otherwise it passes the friction coefficient, diameter,
		/// circular velocity and roughness to the table.
		/// </summary>
		public double PressureLossUnit
		{
			get
			{
				if (UnfixedSize)
				{
					return 0.0;
				}
				double result = Application.CalculationTables.GetPressureLossUnitDuct(FrictionCoefficient, Diameter, AirCircleVelocity, RoughnessDegree);
				GC.KeepAlive(this);
				return result;
			}
		}

		public double RoughnessDegree
		{
			get
			{
				double result = StringConvert.ToDouble(get_PartsSystemData("絶対粗度"));
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Passes the table an effective diameter of Diameter times MaxPaperMarkSize.
		/// </summary>
		public double RoughnessDegreeRevice
		{
			get
			{
				double effectiveDiameter = Diameter * MaxPaperMarkSize;
				double result = Application.CalculationTables.GetRoughnessDegreeRevice(RoughnessDegree, AirCircleVelocity, effectiveDiameter);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Both accessors map non-positive values to 1.0. The setter compares against the
		/// normalised getter, so assigning 0 while the scale is 1.0 makes no change and no backup.
		/// </summary>
		public double HideMarkScale
		{
			get
			{
				double scale = hideMarkScale;
				if (scale <= 0.0)
				{
					return 1.0;
				}
				return scale;
			}
			set
			{
				if (value <= 0.0)
				{
					value = 1.0;
				}
				if (value != HideMarkScale)
				{
					Backup();
					hideMarkScale = value;
				}
			}
		}

		public bool HideMarkHide
		{
			get
			{
				return hideMarkHide;
			}
			set
			{
				if (!(hideMarkHide == value))
				{
					Backup();
					hideMarkHide = value;
				}
			}
		}

		/// <summary>
		/// Port 2 is OUT and every other port number is IN. A purpose that reverses flow swaps
		/// this, so port 1 then reports OUT.
		/// </summary>
		public virtual ChainedItem.FlowDirection this[int portNo]
		{
			get
			{
				bool isOut = false;
				isOut = portNo == 2;
				Purpose purpose = GetPurpose();
				if (purpose != null && purpose.IsFlowReverse())
				{
					isOut = !isOut;
				}
				if (isOut)
				{
					GC.KeepAlive(this);
					return ChainedItem.FlowDirection.OUT;
				}
				return ChainedItem.FlowDirection.IN;
			}
		}

		public override ViewportClip.CutTypes ClipCutType => ViewportClip.CutTypes.Facility;

		/// <summary>
		/// Returns 0 when the roughness entry is missing or converts to zero. Otherwise the table
		/// lookup uses that roughness, Diameter and the Reynolds number for the given air volume.
		/// </summary>
		public double GetFrictionCoefficient(double airVolume)
		{
			string value = null;
			if (!GetPartsSystemData("絶対粗度", ref value) || StringConvert.ToDouble(value) == 0.0)
			{
				GC.KeepAlive(this);
				return 0.0;
			}
			double result = Application.CalculationTables.GetFrictionCoefficient(StringConvert.ToDouble(value), Diameter, GetReynoldsNumber(airVolume));
			GC.KeepAlive(this);
			return result;
		}

		private double GetReynoldsNumber(double airVolume)
		{
			double result = Application.CalculationTables.GetReynoldsNumberDuct(GetAirCircleVelocity(airVolume), Diameter);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Returns 0 for an unfixed size, which carries zero down through the Reynolds number and
		/// the friction coefficient.
		/// </summary>
		private double GetAirCircleVelocity(double airVolume)
		{
			if (UnfixedSize)
			{
				return 0.0;
			}
			return GetAirVelocity(airVolume, true);
		}

		/// <summary>
		/// Stores the size and copies it into both ports. A missing port item is created with No 1
		/// or 2 and added through items.Update. It returns true whenever it completes.
		/// </summary>
		public override bool Set(Size size)
		{
			Backup();
			this.size = size;
			ChainedItem chainedItem = items[1];
			if (chainedItem == null)
			{
				ChainedItem chainedItem2 = new ChainedItem();
				chainedItem2.No = 1;
				chainedItem2.Size.Copy(size);
				items.Update(chainedItem2);
			}
			else
			{
				chainedItem.Size.Copy(size);
			}
			ChainedItem chainedItem3 = items[2];
			if (chainedItem3 == null)
			{
				ChainedItem chainedItem4 = new ChainedItem();
				chainedItem4.No = 2;
				chainedItem4.Size.Copy(size);
				items.Update(chainedItem4);
			}
			else
			{
				chainedItem3.Size.Copy(size);
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Snapshots copies of the current ports before itemS and itemE overwrite them. The
		/// snapshots are swapped when the old end vector is parallel to the new start vector and
		/// not zero-length, so old and new ports pair up by direction.
		/// </summary>
		public bool Set(ChainedItem itemS, ChainedItem itemE)
		{
			Backup();
			ChainedItem chainedItem = null;
			ChainedItem chainedItem2 = null;
			if (get_ChainedItem(1) != null)
			{
				ChainedItem chainedItem3 = get_ChainedItem(1);
				chainedItem = new ChainedItem();
				chainedItem.Copy(chainedItem3);
			}
			if (get_ChainedItem(2) != null)
			{
				ChainedItem chainedItem4 = get_ChainedItem(2);
				chainedItem2 = new ChainedItem();
				chainedItem2.Copy(chainedItem4);
			}
			bool lengthIs0 = false;
			if (chainedItem2 != null && chainedItem2.Vector.IsParallel(itemS.Vector, ref lengthIs0) && !lengthIs0)
			{
				ChainedItem chainedItem5 = chainedItem;
				chainedItem = chainedItem2;
				chainedItem2 = chainedItem5;
			}
			bool reversed = false;
			bool same = false;
			// Classifies the move. "reversed" means the same endpoints in swapped order. "same"
			// means unchanged endpoints. The snapshot copies allow this check even after
			// items.Update replaces the ports.
			if (chainedItem != null && chainedItem2 != null && itemS != null && itemE != null)
			{
				reversed = chainedItem.Point.IsNear(itemE.Point) && chainedItem2.Point.IsNear(itemS.Point);
				same = !reversed && chainedItem.Point.IsNear(itemS.Point) && chainedItem2.Point.IsNear(itemE.Point);
			}
			// A reversed duct keeps its fabrication data and hide areas. Unchanged endpoints keep
			// the fabrication data but refresh the hide areas. Any other change clears the
			// fabrication data.
			if (!reversed)
			{
				if (!same)
				{
					ClearFabricate();
				}
				UpdateHideArea(chainedItem, itemS);
				UpdateHideArea(chainedItem2, itemE);
			}
			itemS.No = 1;
			items.Update(itemS);
			itemE.No = 2;
			items.Update(itemE);
			// Alignment uses the midpoint together with the end port's normal and vector. After
			// that, the hide areas are adjusted and an input slope that no longer matches is
			// cleared.
			Point basePoint = (itemS.Point + itemE.Point) / 2.0;
			SetPartsAlignmentInfo(basePoint, itemE.Normal, itemE.Vector);
			RouteSetReviceHide(itemS.Point, itemE.Point);
			if (!IsEqualSlopeForInputSlope())
			{
				ClearInputSlope();
			}
			return true;
		}

		/// <summary>
		/// Port 1's vector points from route1 towards route0, and port 2's vector points the
		/// opposite way, so both face outward. For example, route0 (0,0,0) and route1 (10,0,0) give
		/// (-1,0,0) and (1,0,0). Both ports share the normal Cross(vector1, vec).
		/// </summary>
		public bool Set(Point route0, Point route1, Point vec)
		{
			Backup();
			ChainedItem item = items[1];
			if (item == null)
			{
				item = new ChainedItem();
			}
			item.No = 1;
			item.Point = route0;
			item.Vector = (route0 - route1).UnitVector();
			item.Normal = Point.Cross(item.Vector, vec);
			items.Update(item);
			ChainedItem chainedItem = items[2];
			if (chainedItem == null)
			{
				chainedItem = new ChainedItem();
			}
			chainedItem.No = 2;
			chainedItem.Point = route1;
			chainedItem.Vector = (route1 - route0).UnitVector();
			chainedItem.Normal = item.Normal;
			items.Update(chainedItem);
			Point basePoint = (item.Point + chainedItem.Point) / 2.0;
			SetPartsAlignmentInfo(basePoint, item.Normal, item.Vector);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Delegates trimming of port no to items.Trim. If both ports still exist afterwards, it
		/// recomputes the alignment from their midpoint. The overload with movePoint follows the
		/// same pattern.
		/// </summary>
		public bool Trim(short no)
		{
			Backup();
			items.Trim(no);
			ChainedItem chainedItem = items[1];
			ChainedItem chainedItem2 = items[2];
			if (chainedItem != null && chainedItem2 != null)
			{
				Point basePoint = (chainedItem.Point + chainedItem2.Point) / 2.0;
				SetPartsAlignmentInfo(basePoint, chainedItem.Normal, chainedItem.Vector);
			}
			GC.KeepAlive(this);
			return true;
		}

		public bool Trim(short no, Point movePoint)
		{
			Backup();
			items.Trim(no, movePoint);
			ChainedItem chainedItem = items[1];
			ChainedItem chainedItem2 = items[2];
			if (chainedItem != null && chainedItem2 != null)
			{
				Point basePoint = (chainedItem.Point + chainedItem2.Point) / 2.0;
				SetPartsAlignmentInfo(basePoint, chainedItem.Normal, chainedItem.Vector);
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// The route is flat when ports 1 and 2 have Z values within tolerance. It returns false
		/// when there are fewer than two chained items.
		/// </summary>
		public override bool IsFlatRoute()
		{
			if (ChainedItems != null && ChainedItems.Count > 1)
			{
				double z = ChainedItems[2].Point.Z;
				if (Calc.IsNearValue(ChainedItems[1].Point.Z, z))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
	}
}
