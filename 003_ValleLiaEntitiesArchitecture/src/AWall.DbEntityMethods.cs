/*
 * Supplies a wall entity's outline geometry, its copying and persistence, and the lookup of named
 * parameters as text. Geometry methods build polygon outlines, a centre-line arc, or faces with
 * holes cut for the opening list. Clone, Copy, Read and Write all move the same set of fields, and
 * Read and Write share the same keys. Openings are stored under an index: a vertex count of 1
 * marks a circle given by centre and radius, and any other count lists that many 2D points.
 * GetParameter asks the base class first, then fixed names, then names carrying a bracketed
 * number, and last the names that index into openings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;
using Rectangle = ValleLia.Math.Rectangle;
using Circle = ValleLia.Math.Circle;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// AWallクラス
	/// </summary>
	public partial class AWall : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis,
							   IModifyAngle, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName,
							   IOpeningEdit, IFireCompartmentArchitecture
	{
		/// <summary>
		/// Returns one closed point list per wall piece. The polyface route is used only when no
		/// clip check is asked for, the wall has no openings and at least one cut angle is
		/// non-zero. Every other case builds its outlines from GetRectangles.
		/// </summary>
		public List<PointArray> GetPolygonPointsList(Viewport viewport, bool clipCheck)
		{
			List<PointArray> pointsList = new List<PointArray>();

			if (!clipCheck && !IsExistOpening())
			{
				if (CutAngle1 != 0.0 || CutAngle2 != 0.0)
				{
					// IsClipCutTarget is called only when a viewport is given, before the
					// primitives are built; its return value is not used here.
					if (viewport != null)
						IsClipCutTarget(ClipCutType, false, viewport);

					foreach (Primitive primitive in GetBasePrimitivesForNoClip_TypeNormal(viewport, null))
					{
						PolyfaceSolid polyfaceSolid = primitive as PolyfaceSolid;

						// Only PolyfaceSolid primitives that carry a polyface contribute, so other
						// primitive kinds are skipped and the result can be an empty list.
						if (polyfaceSolid != null && polyfaceSolid.GetPolyface() != null)
							pointsList.Add(polyfaceSolid.GetPoints());
					}

					return pointsList;
				}
			}

			foreach (Rectangle rectangle in GetRectangles(viewport, clipCheck))
			{
				// Each rectangle becomes its own four-edge point list, so a wall split by clipping
				// gives several entries.
				PointArray pointArray = new PointArray();
				pointArray.Add(rectangle.Edges);
				pointsList.Add(pointArray);
			}

			return pointsList;
		}

		/// <summary>
		/// 壁のArcを取得する
		/// </summary>
		public Arc GetArc()
		{
			// OffsetOfArc acts as the rise of the arc over a chord of length BreadthOfWall.
			// Example: breadth 2000 and offset 500 give half 1000, arcAngle = π − 2·atan2(1000,
			// 500) ≈ 0.927, and r = 1000 / 0.8 = 1250, which equals (1000² + 500²) / (2·500).
			double halfThickness = BreadthOfWall * 0.5;
			double arcAngle = System.Math.PI - System.Math.Atan2(halfThickness, OffsetOfArc) * 2.0;
			double r = BreadthOfWall * 0.5 / System.Math.Sin(arcAngle);
			// The centre lies r − offset behind BasePoint along YVector; in the example that is
			// 750. An offset of 1000 on a breadth of 2000 gives r = 1000, a zero shift, and a 180°
			// semicircle.
			Point offset = YVector * (r - OffsetOfArc);
			Point c = BasePoint - offset;
			Point v = (RightPointOfLower - c).UnitVector();
			// A negative offset makes arcAngle and r negative, which puts the centre on the
			// +YVector side. The normal is then flipped, and the radius and sweep are taken as
			// absolute values.
			Point n = OffsetOfArc < 0.0 ? -Normal : Normal;
			// The sweep is twice arcAngle in degrees, about 106.26° in the 1250 example. The arc
			// starts at RightPointOfLower, where StartAngle is 0.
			double sweepAngle = System.Math.Abs(Angle.ToDegree(arcAngle * 2));
			
			return new Arc { Center = c, Vector = v, Normal = n, Radius = System.Math.Abs(r), StartAngle = 0.0, SweepAngle = sweepAngle };
		}

		/// <summary>
		/// クリッピングしている場合、円弧の座標配列
		/// </summary>
		public List<Arc> GetArcs(Viewport viewport, bool clipCheck)
		{
			// The arc is built from GetClipBaseArc and not from GetArc, and the clip routine may
			// return several bend results. Each result gives one arc, so the list can be empty or
			// hold several pieces.
			Arc arc = GetClipBaseArc();

			ViewportClipBox.ClipBendResultList clipBendResultList = GetClipBendResult(ClipCutType, false, arc, Depth, viewport, clipCheck);
			List<Arc> arcs = new List<Arc>();

			foreach (ViewportClipBox.ClipBendResult clipBendResult in clipBendResultList)
				arcs.Add(clipBendResult.Arc);

			return arcs;
		}

		/// <summary>
		/// Builds one quadrilateral face lying across the wall, BreadthOfWall wide along Vector and
		/// Depth long along the normal, and then cuts the openings out of it.
		/// </summary>
		public List<Polyface> GetWallPolyface()
		{
			Point normal, vector, yVector = YVector;
			double dimension = Depth;

			normal = Normal;

			// A thickness offset tilts the face so that its far edge lands at the offset position.
			// Example: depth 3000 and offset 400 give pVector = normal·3000 + yVector·400, of
			// length ≈ 3026.5. That vector becomes the new normal and the new length.
			if (!Calc.IsNearZero(OffsetOfThickness))
			{
				Point pNormalOfThickness = yVector * OffsetOfThickness;
				Point pVector = normal * dimension + pNormalOfThickness;

				normal = pVector.UnitVector();
				// YVector is recomputed from the tilted normal so that it stays perpendicular to
				// the face; it is used as the face normal below.
				yVector = Point.Cross(normal, Vector);
				dimension = pVector.Length();
			}

			vector = Vector;

			// The corners run in order: +Vector side at the base, +Vector side at the far end,
			// −Vector side at the far end, −Vector side at the base.
			PointArray ePointArray = new PointArray(4);

			ePointArray.Add(BasePoint + vector * BreadthOfWall / 2);
			ePointArray.Add(BasePoint + vector * BreadthOfWall / 2 + normal * dimension);
			ePointArray.Add(BasePoint - vector * BreadthOfWall / 2 + normal * dimension);
			ePointArray.Add(BasePoint - vector * BreadthOfWall / 2);

			// Only one far corner is pulled back, which gives a slanted far edge. With depth 3000,
			// an OffsetOfDepth of 200 moves corner 2 to 2800, while an OffsetOfDepth of −200 moves
			// corner 1 to 2800, since adding a negative offset also shortens it.
			if (OffsetOfDepth > 0)
			{
				ePointArray[2] -= normal * OffsetOfDepth;
			}
			else if (OffsetOfDepth < 0)
			{
				ePointArray[1] += normal * OffsetOfDepth;
			}

			Polyface upperPolyface = new Polyface();

			upperPolyface.Normal = yVector;
			upperPolyface.Vector = vector;
			upperPolyface.Point = ePointArray.CenterPoint;
			upperPolyface.SetPoints(ePointArray);

			Point2DArrayArray openingPointArrayList = new Point2DArrayArray();

			// When the opening list is null no holes are added, and Opening receives an empty
			// collection.
			OpeningList openingList = this.openingList;
			if (openingList != null)
			{
				// Each opening's outline is taken clockwise, using the shading divide setting in
				// force, before it is cut from the face.
				for (int index = 0; index < openingList.Count(); index++)
					openingPointArrayList.Add(openingList.GetClockwisePoints(index, Application.ShadingSettings.DivideSetting));
			}

			return upperPolyface.Opening(openingPointArrayList, null);
		}

		/// <summary>
		/// 鋼製枠取り付け金物用のポリフェイスリストを取得する
		/// </summary>
		public List<Polyface> GetPolyfaceListForSupportFrameSticker()
		{
			// Gives two faces only for WallType.Normal walls; any other type gets an empty list.
			// The faces are placed half a wall thickness to either side of CenterPoint and point
			// in opposite directions.
			List<Polyface> list = new List<Polyface>();

			if (Type != WallType.Normal)
				return list;

			{
				Polyface upperPolyface = new Polyface();

				upperPolyface.Vector = Vector;
				upperPolyface.Normal = YVector;
				upperPolyface.Point = CenterPoint - YVector * (this.thicknessOfWall * 0.5);

				upperPolyface.AddPoint(LeftBottomPointOfLower);
				upperPolyface.AddPoint(LeftBottomPointOfUpper);
				upperPolyface.AddPoint(RightBottomPointOfUpper);
				upperPolyface.AddPoint(RightBottomPointOfLower);

				// Each face is normalized after its four corners are added and before it is moved
				// by ExternalBasePoint; the lower face repeats the same order.
				upperPolyface.Normalize();

				upperPolyface.Move(ExternalBasePoint);

				Polyface lowerPolyface = new Polyface();

				lowerPolyface.Vector = -Vector;
				lowerPolyface.Normal = -YVector;
				lowerPolyface.Point = CenterPoint + YVector * (this.thicknessOfWall * 0.5);

				lowerPolyface.AddPoint(LeftTopPointOfLower);
				lowerPolyface.AddPoint(LeftTopPointOfUpper);
				lowerPolyface.AddPoint(RightTopPointOfUpper);
				lowerPolyface.AddPoint(RightTopPointOfLower);

				lowerPolyface.Normalize();

				lowerPolyface.Move(ExternalBasePoint);

				list.Add(upperPolyface);
				list.Add(lowerPolyface);
			}

			return list;
		}

		/// <summary>
		/// 自分のデータをコピーしたデータを返す
		/// </summary>
		public override DbEntity Clone()
		{
			// The clone gets all of its state through Copy, so a field that Copy leaves out is
			// also missing from the clone.
			AWall wall = new AWall();

			wall.Copy(this);

			return wall;
		}

		/// <summary>
		/// DbEntity Copy const
		/// </summary>
		/// <param name="sourceEntity"></param>
		public override void Copy(DbEntity sourceEntity)
		{
			// Base state is copied first. The wall-specific fields are copied only when the source
			// really is an AWall; any other source carries over base state alone.
			base.Copy(sourceEntity);

			AWall item = sourceEntity as AWall;

			if (item != null)
			{
				this.type = item.type;
				this.basePoint = item.basePoint;
				this.baseFloorName = item.baseFloorName;
				this.vector = item.vector;
				this.normal = item.normal;
				this.thicknessOfWall = item.thicknessOfWall;
				this.depth = item.depth;
				this.breadthOfWall = item.breadthOfWall;
				this.offsetOfDepth = item.offsetOfDepth;
				this.offsetOfThickness = item.offsetOfThickness;
				this.offsetOfArc = item.offsetOfArc;
				this.cutVector1 = item.cutVector1;
				this.cutVector2 = item.cutVector2;
				this.paint = item.paint;
				this.penColor = item.penColor;
				this.penWidth = item.penWidth;
				this.penPattern = item.penPattern;
				this.hatchStyle = item.hatchStyle;
				this.hatchPitch = item.HatchPitch;
				this.hatchWidth = item.hatchWidth;
				this.cgColor = item.cgColor;
				// The target's openings are cleared before the source's are copied in, so no
				// earlier openings remain.
				this.openingList.Clear();
				this.openingList.Copy(item.openingList);
				this.wallMaterialName = item.wallMaterialName;
				this.fireProof = item.fireProof;
			}
		}

		/// <summary>
		/// Read function
		/// </summary>
		/// <param name="reader"></param>
		public override void Read(DictionaryReader reader)
		{
			// Each key matches one written by Write. Read adds openings to the current list
			// without clearing it first.
			base.Read(reader);

			reader.ReadEnum("Type", ref this.type);
			reader.ReadPoint("BasePoint", ref this.basePoint);
			reader.ReadString("BaseFloorName", ref this.baseFloorName);
			reader.ReadVector("Vector", ref this.vector);
			reader.ReadVector("Normal", ref this.normal);
			reader.ReadDouble("ThicknessOfWall", ref this.thicknessOfWall);
			reader.ReadDouble("Depth", ref this.depth);
			reader.ReadDouble("BreadthOfWall", ref this.breadthOfWall);
			reader.ReadDouble("OffsetOfDepth", ref this.offsetOfDepth);
			reader.ReadDouble("OffsetOfThickness", ref this.offsetOfThickness);
			reader.ReadDouble("OffsetOfArc", ref this.offsetOfArc);
			reader.ReadVector("CutVector1", ref this.cutVector1);
			reader.ReadVector("CutVector2", ref this.cutVector2);
			reader.ReadInt16("PenColor", ref this.penColor);
			reader.ReadInt16("PenWidth", ref this.penWidth);
			reader.ReadInt16("PenPattern", ref this.penPattern);
			reader.ReadInt16("HatchStyle", ref this.hatchStyle);
			reader.ReadSingle("HatchPitch", ref this.hatchPitch);
			reader.ReadInt16("HatchWidth", ref this.hatchWidth);
			reader.ReadEnum("Paint", ref this.paint);

			int index;

			if (!reader.ReadUInt32("CGColor", ref this.cgColor))
			{
				//  そのままCG色として登録する
				//  リーダーにはあらかじめメモリーにある、クラスのメンバを書き換える性質がある
				//   通常、まず最初の参照で書き換えられるので、ちゃんと値を渡すようにしている
				//   ここで、cgColor は値は書き換えられていないが、色コードを登録してよいので、
				//    そのままCG色として読み込む
				if (Colors.IsEnableIndex(this.penColor))
					this.cgColor = (UInt32)Colors[this.penColor].Color.ToArgb();
				else
					this.cgColor = 0;
			}

			Int32 openingCount = 0;

			// When OpeningCount is missing, the opening list is left as it was.
			if (reader.ReadInt32("OpeningCount", ref openingCount))
			{
				this.openingList.SetCapacity(openingCount);

				for (index = 0; index < openingCount; index++)
				{
					Int32 vertexCount = 0;
					reader.ReadInt32("Opening." + index + ".VertexCount", ref vertexCount);

					// A count of 1 is the circle form that Write produces. A VertexCount key that
					// is missing leaves the count at 0, and an empty polygon is then added.
					if (vertexCount == 1)
					{
						Point2D center = new Point2D();
						double radius = 0;

						reader.ReadDouble("Opening." + index + ".X.Center", ref center.X);
						reader.ReadDouble("Opening." + index + ".Y.Center", ref center.Y);
						reader.ReadDouble("Opening." + index + ".Radius", ref radius);

						this.openingList.Add(center, radius);
					}
					else
					{
						// Polygon vertices are read under the keys "Opening.{i}.X.{j}" and
						// "Opening.{i}.Y.{j}", in index order.
						Point2DArray openingPoints = new Point2DArray();
						openingPoints.Capacity = vertexCount;

						for (Int32 index2 = 0; index2 < vertexCount; index2++)
						{
							Point2D openingPoint = new Point2D();
							reader.ReadDouble("Opening." + index + ".X." + index2, ref openingPoint.X);
							reader.ReadDouble("Opening." + index + ".Y." + index2, ref openingPoint.Y);

							openingPoints.Add(openingPoint);
						}

						this.openingList.Add(openingPoints);
					}
				}
			}

			reader.ReadString("WallMaterialName", ref this.wallMaterialName);
			reader.ReadEnum("FireProof", ref this.fireProof);
		}

		/// <summary>
		/// AWall Write Function
		/// </summary>
		/// <param name="writer"></param>
		public override void Write(DictionaryWriter writer)
		{
			// Writes each field that Read restores, under the same keys.
			base.Write(writer);

			writer.WriteEnum("Type", this.type);
			writer.WritePoint("BasePoint", this.basePoint);
			writer.WriteString("BaseFloorName", this.baseFloorName);
			writer.WriteVector("Vector", this.vector);
			writer.WriteVector("Normal", this.normal);
			
			writer.WriteDouble("ThicknessOfWall", this.thicknessOfWall);
			writer.WriteDouble("Depth", this.depth);
			writer.WriteDouble("BreadthOfWall", this.breadthOfWall);
			writer.WriteDouble("OffsetOfDepth", this.offsetOfDepth);
			writer.WriteDouble("OffsetOfThickness", this.offsetOfThickness);
			writer.WriteDouble("OffsetOfArc", this.offsetOfArc);
			writer.WriteVector("CutVector1", this.cutVector1);
			writer.WriteVector("CutVector2", this.cutVector2);
			writer.WriteInt16("PenColor", this.penColor);
			writer.WriteInt16("PenWidth", this.penWidth);
			writer.WriteInt16("PenPattern", this.penPattern);
			writer.WriteInt16("HatchStyle", this.hatchStyle);
			writer.WriteSingle("HatchPitch", this.hatchPitch);
			writer.WriteInt16("HatchWidth", this.hatchWidth);
			writer.WriteEnum("Paint", this.paint);
			writer.WriteUInt32("CGColor", this.cgColor);

			{
				// Openings with no 2D points are removed from the live list before it is written,
				// so Write changes the entity. Stepping the index back after a removal re-checks
				// the item that shifted into that slot. Example: [A, null, null, B] becomes [A, B]
				// with both nulls caught.
				Int32 openingCount = this.openingList.Count();

				for (Int32 index = 0; index < openingCount; index++)
				{
					if (this.openingList.GetOpeningPoints2D(index) == null)
					{
						this.openingList.RemoveAt(index);
						openingCount--;
						index--;
					}
				}
			}

			// The count is taken after pruning, so OpeningCount matches the entries written and
			// Read sees dense indices 0 to count − 1.
			Int32 count = this.openingList.Count();
			writer.WriteInt32("OpeningCount", count);

			for (Int32 index = 0; index < count; index++)
			{
				if (this.openingList.IsCircle(index))
				{
					// A circle is written as a centre and radius from GetOpeningEditCircle, in the
					// one-vertex form that Read turns back into a circle.
					Circle editCircle = GetOpeningEditCircle(index);

					writer.WriteInt32("Opening." + index + ".VertexCount", 1);
					writer.WriteDouble("Opening." + index + ".X.Center", editCircle.Center.X);
					writer.WriteDouble("Opening." + index + ".Y.Center", editCircle.Center.Y);
					writer.WriteDouble("Opening." + index + ".Radius", editCircle.Radius);

				}
				else
				{
					Int32 vertexCount = this.openingList.GetOpeningPoints2D(index).Count;
					
					writer.WriteInt32("Opening." + index + ".VertexCount", vertexCount);
				
					for (Int32 index2 = 0; index2 < vertexCount; index2++)
					{
						Point2D openingPoint = this.openingList.GetOpeningPoints2D(index)[index2];
						writer.WriteDouble("Opening." + index + ".X." + index2, openingPoint.X);
						writer.WriteDouble("Opening." + index + ".Y." + index2, openingPoint.Y);
					}
				}
			}

			writer.WriteString("WallMaterialName", this.wallMaterialName);
			writer.WriteEnum("FireProof", this.fireProof);

		}

		/// <summary>
		/// function GetParameter Function
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public override bool GetParameter(string name, ref string value)
		{
			// A name the base class resolves keeps the base value. Otherwise the name is first
			// reduced by GetParameterName, and each recognised name sets the value and returns
			// true.
			if (!base.GetParameter(name, ref value))
			{
				string parameterName = StringConvert.GetParameterName(name);

				switch (parameterName)
				{
					case "Normal":
						value = Normal.ToString();
						break;
					case "Vector":
						value = Vector.ToString();
						break;
					case "YVector":
						value = YVector.ToString();
						break;
					case "PenColor":
						value = PenColor.ToString();
						break;
					case "PenWidth":
						value = PenWidth.ToString();
						break;
					case "PenPattern":
						value = PenPattern.ToString();
						break;
					case "HatchStyleType":
						value = HatchStyleType.ToString();
						break;
					case "HatchPitch":
						value = HatchPitch.ToString();
						break;
					case "HatchWidth":
						value = HatchWidth.ToString();
						break;
					case "Paint":
						value = Paint.ToString();
						break;
					case "CGColor":
						value = CGColor.ToString();
						break;
					case "WallType":
						value = Type.ToString();
						break;
					case "ThicknessOfWall":
						value = ThicknessOfWall.ToString();
						break;
					case "Depth":
						value = Depth.ToString();
						break;
					case "BreadthOfWall":
						value = BreadthOfWall.ToString();
						break;
					case "OffsetOfDepth":
						value = OffsetOfDepth.ToString();
						break;
					case "OffsetOfThickness":
						value = OffsetOfThickness.ToString();
						break;
					case "OffsetOfArc":
						value = OffsetOfArc.ToString();
						break;
					case "CutAngle1":
						value = CutAngle1.ToString();
						break;
					case "CutAngle2":
						value = CutAngle2.ToString();
						break;
					case "TopHeight":
						// Heights are rounded with RoundEntity. The _Meter variants scale the
						// rounded value by 0.001, and Height gives the same value as BottomHeight.
						value = Calc.RoundEntity(IntervalFromTop).ToString();
						break;
					case "BottomHeight":
						value = Calc.RoundEntity(IntervalFromBottom).ToString();
						break;
					case "Height":
						value = Calc.RoundEntity(IntervalFromBottom).ToString();
						break;
					case "Height_Meter":
						value = (Calc.RoundEntity(IntervalFromBottom) * 0.001d).ToString();
						break;
					case "TopHeight_Meter":
						value = (Calc.RoundEntity(IntervalFromTop) * 0.001d).ToString();
						break;
					case "BottomHeight_Meter":
						value = (Calc.RoundEntity(IntervalFromBottom) * 0.001d).ToString();
						break;
					case "BaseFloorName":
						value = BaseFloorName;
						break;
					case "WallMaterialName":
						value = WallMaterialName;
						break;
					case "FireProofStructure":
						value = FireProof.ToString();
						break;
					case "BasePoint":
						value = BasePoint.ToString();
						break;
					case "StartPoint":
						value = StartPoint.ToString();
						break;
					case "EndPoint":
						value = EndPoint.ToString();
						break;
					// OldFormatedSize, FormatedSize and PartsItemName all return FormatedSize.
					case "OldFormatedSize":
						value = FormatedSize;
						break;
					case "FormatedSize":
						value = FormatedSize;
						break;
					case "PartsItemName":
						value = FormatedSize;
						break;
					case "CenterPointOfLower":
						value = CenterPointOfLower.ToString();
						break;
					case "RightTopPointOfLower":
						value = RightTopPointOfLower.ToString();
						break;
					case "RightBottomPointOfLower":
						value = RightBottomPointOfLower.ToString();
						break;
					case "LeftTopPointOfLower":
						value = LeftTopPointOfLower.ToString();
						break;
					case "LeftBottomPointOfLower":
						value = LeftBottomPointOfLower.ToString();
						break;
					case "RightPointOfLower":
						value = RightPointOfLower.ToString();
						break;
					case "TopPointOfLower":
						value = TopPointOfLower.ToString();
						break;
					case "LeftPointOfLower":
						value = LeftPointOfLower.ToString();
						break;
					case "BottomPointOfLower":
						value = BottomPointOfLower.ToString();
						break;

					case "CenterPointOfUpper":
						value = CenterPointOfUpper.ToString();
						break;
					case "RightTopPointOfUpper":
						value = RightTopPointOfUpper.ToString();
						break;
					case "RightBottomPointOfUpper":
						value = RightBottomPointOfUpper.ToString();
						break;
					case "LeftTopPointOfUpper":
						value = LeftTopPointOfUpper.ToString();
						break;
					case "LeftBottomPointOfUpper":
						value = LeftBottomPointOfUpper.ToString();
						break;
					case "RightPointOfUpper":
						value = RightPointOfUpper.ToString();
						break;
					case "TopPointOfUpper":
						value = TopPointOfUpper.ToString();
						break;
					case "LeftPointOfUpper":
						value = LeftPointOfUpper.ToString();
						break;
					case "BottomPointOfUpper":
						value = BottomPointOfUpper.ToString();
						break;
					case "CenterPoint":
						value = CenterPoint.ToString();
						break;

					default:
						// The number in brackets, read as a double, is the position passed to the
						// OnLine point getters; OnLineLeftBottom uses the indexer instead.
						double parameterBracket = StringConvert.GetParameterBracketToDouble(name, 0);

						switch (parameterName)
						{
							case "OnLine":
								value = get_OnLinePoint(parameterBracket).ToString();
								break;
							case "OnLineRightOfLower":
								value = get_OnLineRightOfLowerPoint(parameterBracket).ToString();
								break;
							case "OnLineTopOfLower":
								value = get_OnLineTopOfLowerPoint(parameterBracket).ToString();
								break;
							case "OnLineLeftOfLower":
								value = get_OnLineLeftOfLowerPoint(parameterBracket).ToString();
								break;
							case "OnLineBottomOfLower":
								value = get_OnLineBottomOfLowerPoint(parameterBracket).ToString();
								break;
							case "OnLineRightOfUpper":
								value = get_OnLineRightOfUpperPoint(parameterBracket).ToString();
								break;
							case "OnLineTopOfUpper":
								value = get_OnLineTopOfUpperPoint(parameterBracket).ToString();
								break;
							case "OnLineLeftOfUpper":
								value = get_OnLineLeftOfUpperPoint(parameterBracket).ToString();
								break;
							case "OnLineBottomOfUpper":
								value = get_OnLineBottomOfUpperPoint(parameterBracket).ToString();
								break;
							case "OnLineRightBottom":
								value = get_OnLineRightBottomPoint(parameterBracket).ToString();
								break;
							case "OnLineRightTop":
								value = get_OnLineRightTopPoint(parameterBracket).ToString();
								break;
							case "OnLineLeftTop":
								value = get_OnLineLeftTopPoint(parameterBracket).ToString();
								break;
							case "OnLineLeftBottom":
								value = this[parameterBracket].ToString();
								break;
							
							default:
								{
									// The remaining names address opening points, which only
									// Normal walls answer. Two planes are placed half a thickness
									// to either side of BasePoint: pl2 for the top face and pl1
									// for the bottom face.
									if (type != WallType.Normal)
										return false;

									Plane pl1 = new Plane(), pl2 = new Plane();
									pl1.Point = BasePoint - YVector * (ThicknessOfWall * 0.5);
									pl1.Normal = -YVector;
									pl2.Point = BasePoint + YVector * (ThicknessOfWall * 0.5);
									pl2.Normal = -YVector;
									double offsetDegree;

									// Both plane normals are rotated about −Vector by
									// atan2(OffsetOfThickness, Depth), which for 400 and 3000 is
									// about 7.59°. This matches the tilt used in GetWallPolyface.
									if (OffsetOfThickness != 0)
									{
										offsetDegree = Angle.ToDegree(System.Math.Atan2(OffsetOfThickness, Depth));
										pl1.Normal.RotateV(-Vector, offsetDegree);
										pl2.Normal.RotateV(-Vector, offsetDegree);
									}

									PointArray[] topFaceOpeningList = new PointArray[GetOpeningCount()];

									for (int index = 0; index < GetOpeningCount(); index++)
										topFaceOpeningList[index] = GetOpeningPoints(index, pl2);

									PointArray[] bottomFaceOpeningList = new PointArray[GetOpeningCount()];

									for (int index = 0; index < GetOpeningCount(); index++)
										bottomFaceOpeningList[index] = GetOpeningPoints(index, pl1);

									// The first number in parentheses picks the opening and the
									// second picks a vertex; an index out of range returns false.
									Int32 index1 = StringConvert.GetParameterParenthesisToInt(name, 0);

									if (index1 >= 0 && index1 < topFaceOpeningList.Length)
									{
										Int32 index2 = StringConvert.GetParameterParenthesisToInt(name, 1);

										if (index2 >= 0 && index2 < topFaceOpeningList[index1].Count)
										{
											Int32 index3;

											// index3 is the next vertex and wraps from the last
											// back to 0, so edges close the outline. With 4
											// points, index2 = 3 gives index3 = 0.
											if (index2 >= topFaceOpeningList[index1].Count - 1)
												index3 = 0;
											else
												index3 = index2 + 1;

											// For a circle, the first projected point serves as
											// the centre on each face. An index2 below 4 picks one
											// of the circle's Edges for the centre-point names.
											if (this.openingList.IsCircle(index1))
											{
												Circle circle = GetOpeningEditCircle(index1);
												Circle bottomCircle = circle;
												circle.Center = topFaceOpeningList[index1][0];
												bottomCircle.Center = bottomFaceOpeningList[index1][0];

												if (parameterName == "OpeningCenterPointOfTopFace" && index2 < 4)
													value = circle.Edges[index2].ToString();
												else if (parameterName == "OpeningCenterPointOfBottomFace" && index2 < 4)
													value = bottomCircle.Edges[index2].ToString();
												else if (parameterName == "OnLineOpeningOfTopFace")
													value = circle.ToString();
												else if (parameterName == "OnLineOpeningOfBottomFace")
													value = bottomCircle.ToString();
												else if (parameterName == "OpeningCenterOfTopFace")
													value = topFaceOpeningList[index1][0].ToString();
												else if (parameterName == "OpeningCenterOfBottomFace")
													value = bottomFaceOpeningList[index1][0].ToString();
												else
													return false;
											}
											else
											{
												// For a polygon, pass points give vertices, face
												// edge names interpolate along edge index2 → index3,
												// and OnLineOpening interpolates from a top vertex
												// to the matching bottom vertex, across the
												// thickness. Any other name returns false.
												if (parameterName == "OpeningPassPointOfTopFace" && index2 < topFaceOpeningList[index1].Count)
													value = topFaceOpeningList[index1][index2].ToString();
												else if (parameterName == "OpeningPassPointOfBottomFace" && index2 < bottomFaceOpeningList[index1].Count)
													value = bottomFaceOpeningList[index1][index2].ToString();
												else if (parameterName == "OnLineOpeningOfTopFace" && index2 < topFaceOpeningList[index1].Count)
													value = Line.Lerp(topFaceOpeningList[index1][index2], topFaceOpeningList[index1][index3], parameterBracket).ToString();
												else if (parameterName == "OnLineOpeningOfBottomFace" && index2 < bottomFaceOpeningList[index1].Count)
													value = Line.Lerp(bottomFaceOpeningList[index1][index2],bottomFaceOpeningList[index1][index3], parameterBracket).ToString();
												else if (parameterName == "OnLineOpening" && index2 < topFaceOpeningList[index1].Count)
													value = Line.Lerp(topFaceOpeningList[index1][index2], bottomFaceOpeningList[index1][index2], parameterBracket).ToString();
												else
													return false;
											}
										}
										else
											return false;
									}
									else
										return false;
								}

								break;
						}

						break;
				}
			}

			// This is reached by every branch that set a value, and by names the base class
			// already answered.
			return true;
		}
	}
}
