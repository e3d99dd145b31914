/*
 * Builds the drawing primitives for free-joint elbows and emergency lighting ranges on a facility
 * entity. GetUpDnAndSingleLength classifies each chained item by its direction after the surface
 * transform as level (0), rising (1) or falling (-1), and returns how long its single line is
 * drawn. The two elbow builders use that type to decide where the line stops and which barb is
 * added: a tick line, a half-arc cap, or the drop arc from GetPrimitiveDnArc.
 * GetFreeJointElbowType finds the item that lies along the view direction and sets the arc or
 * circle flag for it. The emergency lighting path gathers up to three range tables and passes each
 * one to GetEmergencyLightingEllipsePrimitive, which adds half-ellipses and an optional fill to
 * the caller's collection.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Entities.FacilityItems;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Forms;
using Arc = ValleLia.Primitives.Arc;
using Circle = ValleLia.Primitives.Circle;
using Line = ValleLia.Primitives.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 設備のエンティティの基本クラスです。
	/// </summary>
	public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
	{
		#region[描画用プリミティブ作成メソッド]
		/// <summary>
		/// フリージョイントで下曲がりから単線を引きます。
		/// </summary>
		/// <param name="drawingSurface">ドローイングサーフェイス</param>
		/// <param name="lineItem">単線内蔵物</param>
		/// <param name="barbArc">アーク矢印フラグ</param>
		/// <param name="noBarbType">矢印タイプがないことのフラグ</param>
		/// <param name="delBarb">矢印削除タイプのフラグ</param>
		/// <param name="intr">パスのサイズの倍数</param>
		/// <returns>プリミティブのコレクション</returns>
		protected ValleLia.Primitives.Primitives GetFreeJointDnElbowSinglePrimitives(IDrawingSurface drawingSurface, ChainedItem lineItem, bool barbArc, bool noBarbType, bool delBarb, double intr)
		{
			double length;
			ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
			Arc barb = GetPrimitiveDnArc(drawingSurface, lineItem, intr);
			double stlength = 0;
			length = 0;
			// length is overwritten through ref; for a level item with barbArc it is already 0.65
			// units shorter, so the arc cap fits.
			int type = GetUpDnAndSingleLength(drawingSurface, lineItem, barbArc, intr, ref length);
			double r;
			Line line;

			// For a rising item the line is shortened by R·|vz|/|vxy| of the transformed
			// direction, where R is 0.8 units times intr. t is perpendicular to v in its vertical
			// plane, so |t.xy| equals |v.z|. Example: v=(0.6,0,0.8) gives t=(0.8,0,-0.6) and
			// stlength=R·0.8/0.6≈1.33R.
			if (type == 1)
			{
				Point v;
				Point t;
				Point u;
				Matrix m = drawingSurface.TransformMatrix;
				v = (lineItem.Vector * m);
				u = Point.ZVector;
				t = Point.Cross(v, u);
				t = Point.Cross(v, t);
				t = t.UnitVector();
				stlength = 1.0d / t.LengthXY();
				stlength = this.GetSingleLength(0.8, drawingSurface) * intr / stlength;
				stlength = 1.0d / v.LengthXY() * stlength;
			}
			// Level and falling items keep stlength at 0, so they draw whenever length is
			// positive; a rising item whose cut reaches past its end gets no line.
			if (stlength < length)
			{
				line = new Line();
				line.Shape.S = PartsAlignmentInfo.Point;
				line.Shape.E = PartsAlignmentInfo.Point + lineItem.Vector * (length - stlength);
				primitives.Add("line", line);
			}

			Point bp;
			// bp is the unshortened end, so the arc is trimmed against the item's full extent;
			// TrimArcforCircle rewrites the start and sweep angles in place.
			bp = PartsAlignmentInfo.Point + lineItem.Vector * (length);
			if (!IsHideBarb(drawingSurface.TransformScale))
			{
				this.TrimArcforCircle(barb.Shape, bp, lineItem.Vector, ref barb.Shape.StartAngle, ref barb.Shape.SweepAngle);
			}
			primitives.Add("Barb2_Arc", barb);

			// With delBarb set, the only barb that survives is the arc cap on a level item;
			// noBarbType suppresses this whole block.
			if (!noBarbType && (!delBarb || (barbArc && type == 0)))
			{
				if (barbArc && type == 0)
				{
					Arc arc;
					Point e;

					r = GetSingleLength(0.65, drawingSurface) * intr;
					// The first and second chained items differ in two ways: item 1 centres the
					// half-arc at the line end and opens it backwards, while the other item moves
					// the centre r further along and opens it forwards.
					if (lineItem.No == 1)
					{
						Point t;
						Point u;
						e = base.BasePoint + lineItem.Vector * length;
						u = Normal;
						t = -lineItem.Vector;
						arc = GetPrimitiveBarbArc(r, t, u, e);
						primitives.Add("Barb2_Chained1", arc);
					}
					else
					{
						Point t;
						Point u;
						e = base.BasePoint + lineItem.Vector * (r + length);
						u = Normal;
						t = lineItem.Vector;
						arc = GetPrimitiveBarbArc(r, t, u, e);
						primitives.Add("Barb2_Chained2", arc);
					}
				}
				else
				{
					// The tick is 0.60 units each way, perpendicular to the item within the plane
					// of Normal; the two branches differ only in the key they add it under.
					r = GetSingleLength(0.60, drawingSurface) * intr;
					Point e;
					Point t;
					Point u;
					Line barb1;
					if (type != 0)
					{
						e = base.BasePoint + lineItem.Vector * length;
						u = Normal;
						t = Point.Cross(lineItem.Vector, u);
						barb1 = GetPrimitiveBarbLine(r, t, e);
						primitives.Add("Barb_1", barb1);
					}
					else
					{
						e = base.BasePoint + lineItem.Vector * length;
						u = Normal;
						t = Point.Cross(lineItem.Vector, u);
						barb1 = GetPrimitiveBarbLine(r, t, e);
						primitives.Add("Barb_Chained" + lineItem.No, barb1);
					}
				}
			}
			else
			{
				// If the barbs are suppressed, a rising or falling item still gets a "Barb_UpDn"
				// tick, and a level item gets no barb.
				if (type != 0)
				{
					r = GetSingleLength(0.6, drawingSurface) * intr;
					Point e;
					Point t;
					Point u;
					Line barb1;
					e = base.BasePoint + lineItem.Vector * length;
					u = Normal;
					t = Point.Cross(lineItem.Vector, u);
					barb1 = GetPrimitiveBarbLine(r, t, e);
					primitives.Add("Barb_UpDn", barb1);
				}
			}

			// GC.KeepAlive keeps this instance reachable until the primitives are built.
			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// フリージョイントでスロープ曲がりから単線を引きます。
		/// </summary>
		/// <param name="drawingSurface">ドローイングサーフェイス</param>
		/// <param name="item1">単線内蔵物1</param>
		/// <param name="item2">単線内蔵物2</param>
		/// <param name="barbArc">アーク矢印フラグ</param>
		/// <param name="noBarbType">矢印タイプがないことのフラグ</param>
		/// <param name="delBarb">矢印削除タイプのフラグ</param>
		/// <param name="intr">パスのサイズの倍数</param>
		/// <param name="noLine">単線を引くかどうか</param>
		/// <returns>プリミティブのコレクション</returns>
		protected ValleLia.Primitives.Primitives GetFreeJointSlopeElbowSinglePrimitives(IDrawingSurface drawingSurface, ChainedItem item1, ChainedItem item2, bool barbArc, bool noBarbType, bool delBarb, double intr, bool noLine)
		{
			ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
			int type1, type2;
			bool typeBarb1, typeBarb2;
			double length, length1;
			length1 = 0;
			length = 0;
			type1 = GetUpDnAndSingleLength(drawingSurface, item1, barbArc, intr, ref length);
			type2 = GetUpDnAndSingleLength(drawingSurface, item2, barbArc, intr, ref length1);
			double r;
			// The connecting line is built only when noLine is true.
			if (noLine)
			{
				Line line = new Line();
				// This uses the same rise-over-run cut as the down-elbow builder, but here it is
				// subtracted from each leg's length separately.
				if (type1 == 1)
				{
					Point v;
					Point t;
					Point u;
					Matrix m = drawingSurface.TransformMatrix;
					v = (item1.Vector * m);
					u = Point.ZVector;
					t = Point.Cross(v, u);
					t = Point.Cross(v, t);
					t = t.UnitVector();
					double s = 1.0d / t.LengthXY();
					s = GetSingleLength(0.8, drawingSurface) * intr / s;
					length = length - 1.0d / v.LengthXY() * s;
				}
				if (type2 == 1)
				{
					Point v;
					Point t;
					Point u;
					Matrix m = drawingSurface.TransformMatrix;
					v = (item2.Vector * m);
					u = Point.ZVector;
					t = Point.Cross(v, u);
					t = Point.Cross(v, t);
					t = t.UnitVector();
					double s = 1.0d / t.LengthXY();
					s = GetSingleLength(0.8, drawingSurface) * intr / s;
					length1 = length1 - 1.0d / v.LengthXY() * s;
				}
				// The line is a straight chord between the two leg ends; it does not pass through
				// the alignment point.
				line.Shape.S = PartsAlignmentInfo.Point + item1.Vector * length;
				line.Shape.E = PartsAlignmentInfo.Point + item2.Vector * length1;
				primitives.Add("line", line);
			}

			// These flags record whether the main block gave each item a barb, so the fallback
			// blocks at 293 and 308 add a tick only to a rising or falling item that got none.
			typeBarb1 = false;
			typeBarb2 = false;
			if (!noBarbType)
			{
				if (!delBarb || (barbArc && type1 == 0))
				{
					if (barbArc && type1 == 0)
					{
						Arc arc;
						r = GetSingleLength(0.65, drawingSurface) * intr;
						Point s = base.BasePoint + item1.Vector * GetSingleLength(item1.SingleLength - 0.65, drawingSurface) * intr;
						Point u = Normal;
						Point t = -item1.Vector;
						arc = GetPrimitiveBarbArc(r, t, u, s);
						primitives.Add("Barb2_Chained1", arc);
						typeBarb1 = true;
					}
					else
					{
						r = GetSingleLength(0.60, drawingSurface) * intr;
						Line barb1;
						Point t, e;
						if (type1 != 0)
						{
							e = item1.Vector * GetSingleLength(item1.SingleLength, drawingSurface) * intr;
							t = base.BasePoint + e;
							barb1 = GetPrimitiveBarbLine(r, YVector, t);
							primitives.Add("Barb2_1", barb1);
						}
						else
						{
							e = item1.Vector * GetSingleLength(item1.SingleLength, drawingSurface) * intr;
							t = base.BasePoint + e;
							barb1 = GetPrimitiveBarbLine(r, YVector, t);
							primitives.Add("Barb_Chained1", barb1);
						}
						typeBarb1 = true;
					}
				}

				if (!delBarb || (barbArc && type2 == 0))
				{
					if (barbArc && type2 == 0)
					{
						Arc arc;
						r = GetSingleLength(0.65, drawingSurface) * intr;
						Point s = base.BasePoint + item2.Vector * GetSingleLength(item2.SingleLength, drawingSurface) * intr;
						Point u = Normal;
						Point t = item2.Vector;
						arc = GetPrimitiveBarbArc(r, t, u, s);
						primitives.Add("Barb2_Chained2", arc);
						typeBarb2 = true;
					}
					else
					{
						r = GetSingleLength(0.60, drawingSurface) * intr;
						Line barb1;
						Point s, e;
						if (type2 != 0)
						{
							s = base.BasePoint + item2.Vector * GetSingleLength(item2.SingleLength, drawingSurface) * intr;
							e = Normal;
							Point v = Point.Cross(item2.Vector, e);
							barb1 = GetPrimitiveBarbLine(r, v, s);
							primitives.Add("Barb2_2", barb1);
						}
						else
						{
							s = base.BasePoint + item2.Vector * GetSingleLength(item2.SingleLength, drawingSurface) * intr;
							e = Normal;
							Point v = Point.Cross(item2.Vector, e);
							barb1 = GetPrimitiveBarbLine(r, v, s);
							primitives.Add("Barb_Chained2", barb1);
						}
						typeBarb2 = true;
					}
				}
			}

			// This key matches the main-block key for a rising or falling item 1, so the tick is
			// the same whether or not barbs were suppressed.
			if (typeBarb1 == false)
			{
				if (type1 != 0)
				{
					r = GetSingleLength(0.60, drawingSurface) * intr;
					Line barb1;
					Point e = item1.Vector * GetSingleLength(item1.SingleLength, drawingSurface) * intr;
					Point s = base.BasePoint + e;
					Point u = YVector;
					Point t = u;
					barb1 = GetPrimitiveBarbLine(r, t, s);
					primitives.Add("Barb2_1", barb1);
				}
			}

			if (typeBarb2 == false)
			{
				if (type2 != 0)
				{
					r = GetSingleLength(0.60, drawingSurface) * intr;
					Line barb1;
					Point e = item2.Vector * GetSingleLength(item2.SingleLength, drawingSurface) * intr;
					Point s = base.BasePoint + e;
					Point u = Normal;
					Point t = Point.Cross(item2.Vector, u);
					barb1 = GetPrimitiveBarbLine(r, t, s);
					primitives.Add("Barb2_2", barb1);
				}
			}
			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// 上曲がり件名円プリミティブを取得します。
		/// </summary>
		/// <param name="drawingSurface">ドローイングサーフェイス</param>
		/// <param name="lineItem">単線内蔵物</param>
		/// <param name="intr">パスのサイズの倍数</param>
		/// <returns>円のプリミティブ</returns>
		protected Circle GetPrimitiveUpCircle(IDrawingSurface drawingSurface, ChainedItem lineItem, double intr)
		{
			Circle circle = new Circle();
			circle.Shape.Center = PartsAlignmentInfo.Point;
			// The normal is the view's Z axis taken back into model space, so the circle faces the
			// viewer.
			Matrix m = drawingSurface.TransformReverseMatrix;
			Point v;
			Point t;
			v = (Point.ZVector * m);
			t = v;
			circle.Shape.Normal = t;
			Matrix m1 = drawingSurface.TransformMatrix;
			Point v1;
			// The item direction is carried into view space, its depth is dropped, and it is
			// mapped back and normalised, giving the item's on-screen direction in model
			// coordinates.
			v1 = (lineItem.Vector * m1);
			t = v1;
			circle.Shape.Vector = t;
			circle.Shape.Vector.Z = 0;
			Matrix m2 = drawingSurface.TransformReverseMatrix;
			Point v2, v3;
			v2 = circle.Shape.Vector;
			v3 = (v2 * m2);
			v2 = v3;
			circle.Shape.Vector = v2;
			v3 = circle.Shape.Vector.UnitVector();
			circle.Shape.Vector = v3;
			circle.Shape.Radius = GetSingleLength(0.8, drawingSurface) * intr;
			return circle;
		}

		/// <summary>
		/// 下曲がりの円弧のプリミティブを取得します。
		/// </summary>
		/// <param name="drawingSurface">ドローイングサーフェイス</param>
		/// <param name="lineItem">単線内蔵物</param>
		/// <param name="intr">パスのサイズの倍数</param>
		/// <returns>円弧のプリミティブ</returns>
		protected Arc GetPrimitiveDnArc(IDrawingSurface drawingSurface, ChainedItem lineItem, double intr)
		{
			Arc arc = new Arc();
			arc.Shape.Center = PartsAlignmentInfo.Point;
			// A start of 30° and a sweep of 300° leave a 60° gap; the rest of the method matches
			// GetPrimitiveUpCircle.
			arc.Shape.StartAngle = 30;
			arc.Shape.SweepAngle = 300;
			Matrix m = drawingSurface.TransformReverseMatrix;
			Point v;
			Point t;
			v = (Point.ZVector * m);
			t = v;
			arc.Shape.Normal = t;
			Matrix m1 = drawingSurface.TransformMatrix;
			Point v1;
			v1 = (lineItem.Vector * m1);
			t = v1;
			arc.Shape.Vector = t;
			arc.Shape.Vector.Z = 0;
			Matrix m2 = drawingSurface.TransformReverseMatrix;
			Point v2, v3;
			v2 = arc.Shape.Vector;
			v3 = (v2 * m2);
			v2 = v3;
			arc.Shape.Vector = v2;
			v3 = arc.Shape.Vector.UnitVector();
			arc.Shape.Vector = v3;
			arc.Shape.Radius = GetSingleLength(0.8, drawingSurface) * intr;
			return arc;
		}

		/// <summary>
		/// A start of 90° and a sweep of 180° give a half circle of radius r, oriented by the
		/// vector and normal the caller passes.
		/// </summary>
		protected Arc GetPrimitiveBarbArc(double r, Point vector, Point normal, Point center)
		{
			Arc arc = new Arc();
			arc.Shape.Center = center;
			arc.Shape.Vector = vector;
			arc.Shape.Normal = normal;
			arc.Shape.StartAngle = 90;
			arc.Shape.SweepAngle = 180;
			arc.Shape.Radius = r;
			return arc;
		}

		/// <summary>
		/// Builds a segment centred on center that extends halfLength·vector each way. Example:
		/// halfLength 2, vector (1,0,0), center (5,0,0) gives S=(7,0,0) and E=(3,0,0).
		/// </summary>
		protected Line GetPrimitiveBarbLine(double halfLength, Point vector, Point center)
		{
			Line barbLine;
			Point u = vector * halfLength;
			barbLine = new Line();
			Point e, s;
			s = center + u;
			barbLine.Shape.S = s;
			e = center - u;
			barbLine.Shape.E = e;
			GC.KeepAlive(this);
			return barbLine;
		}

		/// <summary>
		/// 非常照明設定によって指定された範囲の楕円形を取得します。
		/// </summary>
		/// <param name="primitives">プリミティブのコレクション</param>
		/// <param name="drawingSurface">描画ビュー</param>
		protected void GetEmergencyLightingEllipsePrimitives(ValleLia.Primitives.Primitives primitives, IDrawingSurface drawingSurface)
		{
			double angle;

			// Without a lighting item list nothing is added.
			EmergencyLightingItemList emergencyLightingItemList = GetFullEmergencyLightingItemList();
			if (emergencyLightingItemList != null)
			{
				// The elevation above the floor selects the automatic range data; manual settings
				// do not use it.
				double elevation = FloorHeightSetting.GetReviceHeightFromFloor(BasePoint.Z, BaseFloorName);
				angle = 0d;
				double firtAngl;
				// An AttachmentAngle that is missing or cannot be parsed leaves the angle at 0
				// before it is snapped by ReviseAngleTo90Multiple.
				if (double.TryParse(GetPropertyValue("AttachmentAngle"), out firtAngl))
				{
					angle = firtAngl + 0d;
				}
				angle = Angle.ReviseAngleTo90Multiple(angle);

				Point dimVector = new Point();
				Point dimYVector = new Point();
				// A viewport whose normal is parallel to world Z measures angles in its drawing
				// plane axes; any other surface uses world X and Y.
				Viewport viewport = drawingSurface as Viewport;
				if (viewport != null)
				{
					Point zd;
					Point nv;
					zd = Point.ZVector;
					nv = viewport.Normal;
					if (nv.IsParallel(zd))
					{
						dimVector = viewport.DrawingPlaneVector;
						dimYVector = viewport.DrawingPlaneYVector;
					}
					else
					{
						dimVector = Point.XVector;
						dimYVector = Point.YVector;
					}
				}
				else
				{
					dimVector = Point.XVector;
					dimYVector = Point.YVector;
				}

				Point vector;
				double viewAngle;
				vector = Vector;
				// AngleXY is made signed by negating it when the entity vector points to the
				// negative side of dimYVector; the attachment angle is then added.
				viewAngle = dimVector.AngleXY(vector);
				vector.Z = 0;
				{
					if (vector.ComponentsOfVector(dimYVector) < 0)
						viewAngle = -viewAngle;
				}
				angle = viewAngle + angle;

				// When the viewport shows the range of an external base viewport, the visibility
				// flags are read for the base viewport's ID.
				int viewportID = (int)drawingSurface.ViewportID;
				if ((viewport != null) && (viewport.ExternalBaseViewportShowEmergencyLightRange))
				{
					viewportID = (int)drawingSurface.BaseViewportID;
				}
				if (get_EmergencyLightingBrightestVisible((uint)viewportID))
				{
					Dictionary<string, double> dic;
					if ((this.emergencyLightingSetting != null) && (this.emergencyLightingSetting.IsManualed))
					{
						string subKey;
						subKey = "";
						// Manual settings take precedence over the item list. The subKeys "", "2"
						// and "4" select the brightest, middle and darkest data and also suffix
						// the primitive keys.
						dic = this.emergencyLightingSetting.GetManualedIlluminanceAreas(this.emergencyLightingSetting.ElectricLightShapeTypes(this), subKey);
					}
					else
					{
						dic = emergencyLightingItemList.GetBrightestSingleRangeData(elevation);
					}
					if (dic != null && dic.Count > 0)
					{
						string subKey;
						subKey = "";
						GetEmergencyLightingEllipsePrimitive(primitives, drawingSurface, dic, subKey, EmergencyLightingBrightestPattern, angle);
					}
				}
				if (get_EmergencyLightingMiddleVisible((uint)viewportID))
				{
					Dictionary<string, double> dic;

					if ((this.emergencyLightingSetting != null) && (this.emergencyLightingSetting.IsManualed))
					{
						string subKey;
						subKey = "2";
						dic = this.emergencyLightingSetting.GetManualedIlluminanceAreas(this.emergencyLightingSetting.ElectricLightShapeTypes(this), subKey);
					}
					else
					{
						dic = emergencyLightingItemList.GetMiddleSingleRangeData(elevation);
					}
					if (dic != null && dic.Count > 0)
					{
						string subKey;
						subKey = "2";
						GetEmergencyLightingEllipsePrimitive(primitives, drawingSurface, dic, subKey, EmergencyLightingMiddlePattern, angle);
					}
					// The brightest fill is removed whenever the middle level is visible, even if
					// that level had no data, so only the last visible level keeps its fill.
					primitives.Remove("EmergencyLightingEllipseAarea");
				}
				if (get_EmergencyLightingDarkestVisible((uint)viewportID))
				{
					Dictionary<string, double> dic;
					if ((this.emergencyLightingSetting != null) && (this.emergencyLightingSetting.IsManualed))
					{
						string subKey;
						subKey = "4";
						dic = this.emergencyLightingSetting.GetManualedIlluminanceAreas(this.emergencyLightingSetting.ElectricLightShapeTypes(this), subKey);
					}
					else
					{
						dic = emergencyLightingItemList.GetDarkestSingleRangeData(elevation);
					}
					if (dic != null && dic.Count > 0)
					{
						string subKey;
						subKey = "4";
						GetEmergencyLightingEllipsePrimitive(primitives, drawingSurface, dic, subKey, EmergencyLightingDarkestPattern, angle);
					}
					primitives.Remove("EmergencyLightingEllipseAarea");
					primitives.Remove("EmergencyLightingEllipseAarea2");
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 非常照明設定によって指定された範囲の楕円形を取得します。
		/// </summary>
		/// <param name="primitives">プリミティブのコレクション</param>
		/// <param name="drawingSurface">描画ビュー</param>
		/// <param name="dist">輝度に従った範囲の情報(所在地から距離へのマップ）</param>
		/// <param name="subKey">輝度に従った輪郭に柔った明細形のキーの添え字</param>
		/// <param name="pattern">線種</param>
		/// <param name="angle">回転角度</param>
		protected void GetEmergencyLightingEllipsePrimitive(ValleLia.Primitives.Primitives primitives, IDrawingSurface drawingSurface,
			Dictionary<string, double> dist, string subKey, short pattern, double angle)
		{
			// "A1" is required; without it the level draws nothing.
			if (dist.ContainsKey("A1" + subKey) == false)
			{
				GC.KeepAlive(this);
				return;
			}
			Primitive primitive;

			// Missing radii fall back in a chain: B1 to A1, B'1 to B1, and A'1 to A1. With only
			// A1=3, all four radii are 3.
			double radiusA1 = dist["A1" + subKey];
			double radiusB1;
			if (dist.ContainsKey("B1" + subKey))
				radiusB1 = dist["B1" + subKey];
			else
				radiusB1 = radiusA1;
			double radiusB1Dash;
			if (dist.ContainsKey("B'1" + subKey))
				radiusB1Dash = dist["B'1" + subKey];
			else
				radiusB1Dash = radiusB1;
			double radiusA1Dash;
			if (dist.ContainsKey("A'1" + subKey))
				radiusA1Dash = dist["A'1" + subKey];
			else
				radiusA1Dash = radiusA1;

			Point dimVector = new Point();
			Point dimYVector = new Point();
			Point dimNormal = new Point();
			Viewport viewport = drawingSurface as Viewport;
			if (viewport != null)
			{
				Point zd;
				Point nv;
				zd = Point.ZVector;
				nv = viewport.Normal;
				if (nv.IsParallel(zd))
				{
					dimVector = viewport.DrawingPlaneVector;
					dimYVector = viewport.DrawingPlaneYVector;
					dimNormal = viewport.DrawingPlaneNormal;
				}
				else
				{
					dimVector = Point.XVector;
					dimYVector = Point.YVector;
					dimNormal = Point.ZVector;
				}
			}
			else
			{
				dimVector = Point.XVector;
				dimYVector = Point.YVector;
				dimNormal = Point.ZVector;
			}

			ValleLia.Math.EllipseArc curve2;
			ValleLia.Math.EllipseArc curve1;
			curve2 = new ValleLia.Math.EllipseArc();
			curve1 = new ValleLia.Math.EllipseArc();
			// The presence of A'1 decides which axis splits the two halves: dimYVector when it
			// exists, otherwise dimVector, with A and B swapping between the X and Y radii.
			if (dist.ContainsKey("A'1" + subKey))
			{
				// Each half spans −90° to 90° and is built at the origin, so RotationZ turns it
				// about the entity's own centre before Move places it at BasePoint. curve2 uses
				// the negated vector to cover the opposite side.
				curve1.Center = Point.Empty;
				curve1.Normal = dimNormal;
				curve1.Vector = dimYVector;
				// The range values are multiplied by MaxPaperMarkSize to get drawing radii.
				curve1.XRadius = radiusA1 * MaxPaperMarkSize;
				curve1.YRadius = radiusB1 * MaxPaperMarkSize;
				curve1.StartAngle = -90d;
				curve1.SweepAngle = 180d;
				curve1.Rotate(Matrix.RotationZ(angle));
				curve1.Move(base.BasePoint);
				curve2.Center = Point.Empty;
				curve2.Normal = dimNormal;
				curve2.Vector = -dimYVector;
				curve2.XRadius = radiusA1Dash * MaxPaperMarkSize;
				curve2.YRadius = radiusB1Dash * MaxPaperMarkSize;
				curve2.StartAngle = -90d;
				curve2.SweepAngle = 180d;
				curve2.Rotate(Matrix.RotationZ(angle));
				curve2.Move(base.BasePoint);
			}
			else
			{
				curve1.Center = Point.Empty;
				curve1.Normal = dimNormal;
				curve1.Vector = dimVector;
				curve1.XRadius = radiusB1 * MaxPaperMarkSize;
				curve1.YRadius = radiusA1 * MaxPaperMarkSize;
				curve1.StartAngle = -90d;
				curve1.SweepAngle = 180d;
				curve1.Rotate(Matrix.RotationZ(angle));
				curve1.Move(base.BasePoint);
				curve2.Center = Point.Empty;
				curve2.Normal = dimNormal;
				curve2.Vector = -dimVector;
				curve2.XRadius = radiusB1Dash * MaxPaperMarkSize;
				curve2.YRadius = radiusA1Dash * MaxPaperMarkSize;
				curve2.StartAngle = -90d;
				curve2.SweepAngle = 180d;
				curve2.Rotate(Matrix.RotationZ(angle));
				curve2.Move(base.BasePoint);
			}

			ValleLia.Primitives.Primitives primitives1 = new ValleLia.Primitives.Primitives();
			ValleLia.Primitives.EllipseArc ellipse1 = new ValleLia.Primitives.EllipseArc();
			ellipse1.PenColor = EmergencyLightingRangeColor;
			ellipse1.PenWidth = EmergencyLightingRangeWidth;
			ellipse1.PenPattern = pattern;
			ellipse1.CGColor = 0;
			ellipse1.Shape = curve1;
			primitives1.Add("EmergencyLightingEllipse1" + subKey, ellipse1);
			ValleLia.Primitives.EllipseArc ellipse2 = new ValleLia.Primitives.EllipseArc();
			ellipse2.PenColor = this.EmergencyLightingRangeColor;
			ellipse2.PenWidth = this.EmergencyLightingRangeWidth;
			ellipse2.PenPattern = pattern;
			ellipse2.CGColor = 0;
			ellipse2.Shape = curve2;
			primitives1.Add("EmergencyLightingEllipse2" + subKey, ellipse2);
			// A non-zero paint value adds a fill: the outlines of both halves are divided into
			// points, joined, de-duplicated, and stored as a straight-edged area.
			if (EmergencyLightingRangePaint != 0)
			{
				PointArray points1 = curve1.Divide();
				points1.Add(curve2.Divide());
				points1.RemoveSamePoint();
				PaintArea paintarea = new PaintArea();
				foreach (Point p in points1)
				{
					paintarea.Points.Add(p);
					paintarea.IsSplines.Add(false);
				}
				paintarea.Paint = this.EmergencyLightingRangePaint;
				paintarea.PenColor = this.EmergencyLightingRangeColor;
				primitives1.Add("EmergencyLightingEllipseAarea" + subKey, paintarea);
			}

			// Every new primitive gets all five HL_ flags set to true and is then copied into the
			// caller's collection under the same key.
			foreach (string key in primitives1.Keys)
			{
				primitive = primitives1[key];
				if (primitive != null)
				{
					primitive.HL_NoneHideMesh = true;
					primitive.HL_NoneGapHideMesh = true;
					primitive.HL_NoneCrossLineMesh = true;
					primitive.HL_NoneHideMeshInEntity = true;
					primitive.HL_NoneCrossLineMeshInEntity = true;
				}
				primitives.Add(key, primitives1[key]);
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region[オーバー時などの処理]
		/// <summary>
		/// 二つの単線内蔵物のチェックし、パスの形をチェックし方向を決まります。
		/// </summary>
		/// <param name="drawingSurface">ドローイングサーフェイス</param>
		/// <param name="item1">単線内蔵物1</param>
		/// <param name="item2">単線内蔵物2</param>
		/// <param name="lineItem">単線内蔵物(参照引き渡し)</param>
		/// <param name="arc">型円弧のフラグ(参照引き渡し)</param>
		/// <param name="circle">型円のフラグ(参照引き渡し)</param>
		protected void GetFreeJointElbowType(IDrawingSurface drawingSurface, ChainedItem item1, ChainedItem item2, ref ChainedItem lineItem, ref bool arc, ref bool circle)
		{
			// The outputs are reset first; if neither item is parallel to the view direction,
			// lineItem stays null and both flags stay false.
			Point normal;
			ContainerNode node1 = null, node2 = null;
			lineItem = null;
			circle = false;
			arc = false;
			normal = new Point();
			Matrix m = drawingSurface.TransformReverseMatrix;
			Point v, v1;
			v = (Point.ZVector * m);
			v1 = v;

			normal = v1;
			// An item lying along the view direction is the vertical leg, and the other item is
			// drawn as the line. Pointing toward +normal sets circle only if IsSingleEdgeSymbol
			// agrees; pointing away sets arc.
			if (item1.Vector.IsParallel(normal))
			{
				lineItem = item2;
				if (item1.Vector.ComponentsOfVector(normal) > 0)
				{
					node1 = null;
					if (this.IsSingleEdgeSymbol(item1, drawingSurface, ref node1))
					{
						circle = true;
					}
				}
				else
				{
					arc = true;
				}
			}
			// Item 2 is checked second, so if both items are parallel, lineItem ends as item1 and
			// flags from both checks may be set.
			if (item2.Vector.IsParallel(normal))
			{
				lineItem = item1;
				if (item2.Vector.ComponentsOfVector(normal) > 0)
				{
					node2 = null;
					if (this.IsSingleEdgeSymbol(item2, drawingSurface, ref node2))
					{
						circle = true;
					}
				}
				else
				{
					arc = true;
				}
			}
		}


		/// <summary>
		/// 単線内蔵物に従って上下と単線の長さを検索します。
		/// </summary>
		/// <param name="drawingSurface">ドローイングサーフェイス</param>
		/// <param name="item">単線内蔵物</param>
		/// <param name="barbArc">アーク矢印フラグ</param>
		/// <param name="intr">パスのサイズの倍数</param>
		/// <param name="length">単線の長さ</param>
		/// <returns>種類(up = 1, dn = -1)</returns>
		protected int GetUpDnAndSingleLength(IDrawingSurface drawingSurface, ChainedItem item, bool barbArc, double intr, ref double length)
		{
			int type;
			double el;

			// The type comes from the Z component of the transformed vector: near zero (by
			// Calc.IsNearZero) gives 0, negative gives −1, and positive gives 1.
			Matrix m = drawingSurface.TransformMatrix;
			Point v;
			v = (item.Vector * m);
			el = v.Z;
			if (Calc.IsNearZero(el))
			{
				type = 0;

			}
			else
			{
				int i;
				if (el < 0.0d)
				{
					i = -1;
				}
				else
				{
					i = 1;
				}
				type = i;
			}
			// A level item with an arc cap loses 0.65 units. Example: SingleLength 3 gives
			// GetSingleLength(2.35)·intr.
			if (barbArc && type == 0)
			{
				length = GetSingleLength(item.SingleLength - 0.65, drawingSurface) * intr;
			}
			else
			{
				length = GetSingleLength(item.SingleLength, drawingSurface) * intr;
			}
			return type;
		}
		#endregion
	}
}
