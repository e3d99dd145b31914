/*
 * Gives the pillar entity its size limits, its outline shapes (rectangle, circle, corner polygon
 * and the side faces used for support frame stickers), its CEQ export row, and its DbEntity
 * handling: cloning, copying, reading and writing by named keys, and getting or setting properties
 * by parameter name. Width and height edits go through GetModifyWidth and GetModifyHeight, which
 * clamp each value to a floor worked out from the pillar type and the slope of its offset. Read
 * and Write use the same keys in the same order, and both store the resist cover block only for H
 * and O type pillars, so the two type checks must stay in step. GetParameter and SetParameter try
 * the base class first and only handle names it did not accept. Setting the type to N or cylinder
 * through SetParameter also removes measure links tied to the cover.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Circle = ValleLia.Math.Circle;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// Pillar class
	/// </summary>
	public partial class APillar : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyRadiusOfCircle, IModifyOnPlane, IModifyAngle, IRouteInfomation, IBaseFloorName, IBeamPenetrationAreaTarget
	{
		#region Override method

		/// <summary>
		/// Get width value on modification.
		/// </summary>
		/// <param name="width">current width</param>
		/// <returns>correct width</returns>
		private double GetModifyWidth(double width)
		{
			//Get limit of width
			double limit = GetModifyWidthLimit();

			//Correct width
			if (width < limit)
			{
				// Raises any value below the floor to the floor itself; for example a requested
				// width of 5 against a limit of 20.01 comes back as 20.01, while values at or
				// above the limit pass through unchanged.
				width = limit;
			}
			return width;
		}
		/// <summary>
		/// Get height value on modification.
		/// </summary>
		/// <param name="height">current height</param>
		/// <returns>correct height</returns>
		private double GetModifyHeight(double height)
		{
			//Get limit of height
			double limit = GetModifyHeightLimit();

			//Correct height
			if (height < limit)
			{
				// Same clamp as for width, but against GetModifyHeightLimit; a height of 0 or a
				// negative value is lifted to the limit.
				height = limit;
			}
			return height;
		}

		/// <summary>
		/// Get limit of width modification.
		/// </summary>
		/// <returns>limit</returns>
		private double GetModifyWidthLimit()
		{
			// Starts at zero, so pillar types other than O and H get only the 0.01 margin added at
			// the end as their minimum width.
			double limit = 0.0;

			// Get true minimum width
			if (Type == PillarType.OType)
			{
				// An O type pillar needs room for its wall on both sides, so its floor is twice
				// Thickness; with Thickness 10 the base limit is 20.
				limit = Thickness * 2.0;
			}
			else if (Type == PillarType.HType)
			{
				// An H type pillar's width floor is the single web thickness.
				limit = WebThickness;
			}
			// When the width offset is zero the pillar is not slanted along its width and the base
			// limit is used as is.
			if (OffsetOfWidth != 0.0)
			{
				//Get tangent of magn offset angle
				double tan = System.Math.Atan(Depth / OffsetOfWidth);

				//Get sine of magn offset angle
				double sin = System.Math.Sin(tan);

				//Set minimum width
				if (!Calc.IsNearZero(sin))
				{

					// Dividing by the sine of the slope angle widens the floor for a slanted
					// pillar. With Depth 100 and OffsetOfWidth 100 the angle is atan(1) and the
					// sine is about 0.7071, so a base of 20 becomes about 28.28 and the method
					// returns about 28.29. The near-zero check keeps the division from blowing up.
					limit /= sin;
				}
			}
			//Return limit
			GC.KeepAlive(this);
			// The 0.01 margin puts the returned floor strictly above the raw material thickness,
			// so a clamped size always exceeds it.
			return limit + 0.01;
		}
		/// <summary>
		/// Get limit of height modification
		/// </summary>
		/// <returns>limit</returns>
		private double GetModifyHeightLimit()
		{
			// Zero start again, so only O and H types get a thickness-based height floor.
			double limit = 0.0;

			// Get true minimum height
			if (Type == PillarType.OType)
			{
				// For O type the height floor matches the width floor: twice the wall Thickness.
				limit = Thickness * 2.0;
			}
			else if (Type == PillarType.HType)
			{
				// For H type the height has to hold both flanges, so the floor is twice
				// FlangeThickness; with FlangeThickness 12 that is 24.
				limit = FlangeThickness * 2.0;
			}
			// This branch runs when OffsetOfHeight is set, and also whenever OffsetOfWidth is
			// zero. With OffsetOfHeight zero and a positive Depth, Depth / 0 is positive infinity,
			// Atan gives a right angle and the sine is 1, so the limit stays unchanged.
			if (OffsetOfWidth == 0.0 || OffsetOfHeight != 0.0)
			{
				//Get tangent of magn offset angle
				double tan = System.Math.Atan(Depth / OffsetOfHeight);

				//Get sine of magn offset angle
				double sin = System.Math.Sin(tan);

				//Set minimum width
				if (!Calc.IsNearZero(sin))
				{

					// Same widening as for width, using the height offset: Depth 100 with
					// OffsetOfHeight 100 turns a base of 24 into about 33.94.
					limit /= sin;
				}
			}
			//Return limit
			GC.KeepAlive(this);
			return limit + 0.01;
		}

		/// <summary>
		/// 耐火被覆の項目を削除する
		/// </summary>
		private void ResistCoverDeleteLinkageItem()
		{
			// Walks every measure link of this pillar and acts only on items whose first parameter
			// names a resist cover property, so links to other properties are kept.
			foreach (MeasureLinkItem linkItem in GetMeasureLinkItems())
			{
				if (CheckMeasureResistCoverName(linkItem.Parameter1))
				{
					// The measuring entity is looked up by its ID. If it no longer exists, the
					// null-conditional call skips it and the loop moves on.
					DbEntity foundEntity = FindEntity(linkItem.MeasureID);
					foundEntity?.DeleteLinkageItem(linkItem.Name);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion

		/// <summary>
		/// Get rectangle of this member.
		/// </summary>
		/// <returns></returns>
		public Rectangle GetRectangle()
		{
			Rectangle rectangle = new Rectangle();
			Point ground = Point.ZVector;
			bool parallel = false;
			// IsParallel fills the flag that tells whether Normal lies along the Z axis. In that
			// case the rectangle takes the negated normal, which is the same case in which
			// GetCircle negates its normal and GetPolygonPoints reverses its corner order.
			Normal.IsParallel(ground, ref parallel);
			rectangle.Center = BasePoint;
			rectangle.Width = Width;
			rectangle.Height = Height;
			rectangle.Vector = Vector;
			switch (parallel)
			{
				case true:
					rectangle.Normal = -Normal;
					break;
				case false:
					rectangle.Normal = Normal;
					break;
			}
			return rectangle;
		}

		/// <summary>
		/// Get polygon points of this member.
		/// </summary>
		/// <returns></returns>
		public PointArray GetPolygonPoints()
		{
			PointArray polygonPoints = new PointArray();
			Point ground = Point.ZVector;
			bool parallel = false;
			Normal.IsParallel(ground, ref parallel);
			// Both branches list the same four lower corners, but in opposite turning order:
			// left-top first when Normal is parallel to Z, right-top first otherwise.
			if (parallel == true)
			{
				polygonPoints.Add(LeftTopPointOfLower);
				polygonPoints.Add(RightTopPointOfLower);
				polygonPoints.Add(RightBottomPointOfLower);
				polygonPoints.Add(LeftBottomPointOfLower);
			}
			else
			{
				polygonPoints.Add(RightTopPointOfLower);
				polygonPoints.Add(LeftTopPointOfLower);
				polygonPoints.Add(LeftBottomPointOfLower);
				polygonPoints.Add(RightBottomPointOfLower);
			}
			GC.KeepAlive(this);
			return polygonPoints;
		}

		/// <summary>
		/// Get circle of this member.
		/// </summary>
		/// <returns></returns>
		public Circle GetCircle()
		{
			Circle circle = new Circle();
			Point ground = Point.ZVector;
			bool parallel = false;
			Normal.IsParallel(ground, ref parallel);
			circle.Center = BasePoint;
			// Width serves as the diameter for round pillars, the same value the Diameter
			// parameter and the CEQ D= field use, so a Width of 600 gives a radius of 300.
			circle.Radius = Width * 0.5;
			circle.Vector = Vector;
			switch (parallel)
			{
				case true:
					circle.Normal = -Normal;
					break;
				case false:
					circle.Normal = Normal;
					break;
			}
			return circle;
		}

		/// <summary>
		/// 	支保シール作成用メッシュ取得
		///		polyfaceList[0]	左
		///		polyfaceList[1]	右
		///		polyfaceList[2]	手前
		///		polyfaceList[3]	奥
		/// </summary>
		/// <returns></returns>
		public List<Polyface> GetPolyfaceListForSupportFrameSticker()
		{
			List<Polyface> polyfaceList = new List<Polyface>();
			// Only N type pillars get faces; every other type returns an empty list, so callers
			// must check the count before indexing.
			switch (Type)
			{
				case PillarType.NType:
					{
						//	左
						Polyface polyface3 = new Polyface();
						polyface3.Vector = -YVector;
						// The left face uses -YVector as its direction and Vector as its normal.
						// The right face flips both signs, and the front and back faces swap the
						// roles of Vector and YVector.
						polyface3.Normal = Vector;
						// Each face's anchor point is the midpoint between the matching side
						// points of the upper and lower ends, and each face is built from two
						// upper and two lower corners.
						polyface3.Point = (LeftPointOfUpper + LeftPointOfLower) / 2.0;
						polyface3.AddPoint(LeftTopPointOfUpper);
						polyface3.AddPoint(LeftTopPointOfLower);
						polyface3.AddPoint(LeftBottomPointOfLower);
						polyface3.AddPoint(LeftBottomPointOfUpper);
						polyface3.Normalize();
						// Every face goes through the same Normalize, then Move(ExternalBasePoint)
						// sequence, in that order.
						polyface3.Move(ExternalBasePoint);

						//	右
						Polyface polyface2 = new Polyface();
						polyface2.Vector = YVector;
						polyface2.Normal = -Vector;
						polyface2.Point = (RightPointOfUpper + RightPointOfLower) / 2.0;
						polyface2.AddPoint(RightTopPointOfUpper);
						polyface2.AddPoint(RightTopPointOfLower);
						polyface2.AddPoint(RightBottomPointOfLower);
						polyface2.AddPoint(RightBottomPointOfUpper);
						polyface2.Normalize();
						polyface2.Move(ExternalBasePoint);

						//	手前
						Polyface polyface1 = new Polyface();
						polyface1.Vector = Vector;
						polyface1.Normal = YVector;
						polyface1.Point = (BottomPointOfUpper + BottomPointOfLower) / 2.0;
						polyface1.AddPoint(LeftBottomPointOfUpper);
						polyface1.AddPoint(LeftBottomPointOfLower);
						polyface1.AddPoint(RightBottomPointOfLower);
						polyface1.AddPoint(RightBottomPointOfUpper);
						polyface1.Normalize();
						polyface1.Move(ExternalBasePoint);

						//	奥
						Polyface polyface0 = new Polyface();
						polyface0.Vector = -Vector;
						polyface0.Normal = -YVector;
						polyface0.Point = (TopPointOfUpper + TopPointOfLower) / 2.0;
						polyface0.AddPoint(LeftTopPointOfUpper);
						polyface0.AddPoint(LeftTopPointOfLower);
						polyface0.AddPoint(RightTopPointOfLower);
						polyface0.AddPoint(RightTopPointOfUpper);
						polyface0.Normalize();
						polyface0.Move(ExternalBasePoint);

						// Added in left, right, front, back order so the indexes match the
						// summary; changing this order changes what callers find at each index.
						polyfaceList.Add(polyface3);
						polyfaceList.Add(polyface2);
						polyfaceList.Add(polyface1);
						polyfaceList.Add(polyface0);
						break;
					}
			}
			GC.KeepAlive(this);
			return polyfaceList;
		}

		/// <summary>
		/// 梁貫通エリアTOP・BOTTOM取得
		/// </summary>
		/// <returns></returns>
		public virtual Box GetBeamPenetrationAreaBaseBox()
		{
			// The base pillar returns a freshly built Box with nothing set on it here; because the
			// method is virtual, a subclass may return real top and bottom bounds.
			Box box = new Box();
			return box;
		}

		#region Architecture CEQ method

		/// <summary>
		/// Get architecture data of CEQ.
		/// </summary>
		/// <param name="fileVersion">The version of save file.</param>
		/// <returns>Architecture data</returns>
		public override string[] GetArchitectureCEQFormat(double fileVersion, Viewport activeViewport, bool isIfcLoad)
		{
			// Value of version 4 or deeper only is treatment object.
			if (fileVersion < 4)
			{
				// Files older than version 4 get no row at all, and callers receive null rather
				// than an empty array.
				return null;
			}
			// The row always has 37 slots; slots 0 and 1 are not assigned in this method and stay
			// null.
			string[] data = new string[37];
			data[2] = "1";
			string span0;
			string span1;
			string span2;
			string span3;
			string span4;
			string span5;
			string span6;
			string span7;
			string span8;
			// Slot 3 holds a shape code and slots 4 to 7 hold size strings. N and O types both
			// write code 1 with W= and H=. A cylinder writes 2 with only D=. An H type writes 3
			// with web thickness as T1 and flange thickness as T2, and any other type writes 0.
			// For example, an H type with Width 200, Height 100, WebThickness 5.5 and
			// FlangeThickness 8 yields W=200, H=100, T1=5.5, T2=8.
			switch (Type)
			{
				case PillarType.NType:
					data[3] = "1";
					// Numbers are appended with the default double ToString, so the decimal
					// separator follows the current culture.
					span0 = "W=" + Width;
					data[4] = span0;
					span1 = "H=" + Height;
					data[5] = span1;
					data[6] = "0";
					data[7] = "0";
					break;
				case PillarType.Cylinder:
					data[3] = "2";
					span2 = "D=" + Width;
					data[4] = span2;
					data[5] = "0";
					data[6] = "0";
					data[7] = "0";
					break;
				case PillarType.HType:
					data[3] = "3";
					span3 = "W=" + Width;
					data[4] = span3;
					span4 = "H=" + Height;
					data[5] = span4;
					span5 = "T1=" + WebThickness;
					data[6] = span5;
					span6 = "T2=" + FlangeThickness;
					data[7] = span6;
					break;

				case PillarType.OType:
					data[3] = "1";
					span7 = "W=" + Width;
					data[4] = span7;
					span8 = "H=" + Height;
					data[5] = span8;
					data[6] = "0";
					data[7] = "0";
					break;
				default:
					data[3] = "0";
					string span9 = "W=" + Width;
					data[4] = span9;
					string span10 = "H=" + Height;
					data[5] = span10;
					data[6] = "0";
					data[7] = "0";
					break;
			}

			// Slots 8 through 23 are fixed zeros.
			data[8] = "0";
			data[9] = "0";
			data[10] = "0";
			data[11] = "0";
			data[12] = "0";
			data[13] = "0";
			data[14] = "0";
			data[15] = "0";
			data[16] = "0";
			data[17] = "0";
			data[18] = "0";
			data[19] = "0";
			data[20] = "0";
			data[21] = "0";
			data[22] = "0";
			data[23] = "0";
			// Slots 24 and 25 both hold the base point.
			data[24] = BasePoint.ToCEQString();
			data[25] = BasePoint.ToCEQString();

			// The top point is the base point moved along Normal by Depth, then shifted by only
			// one of the two offsets.
			Point spanTop = new Point();
			Point spanNormal = Normal * Depth;
			spanTop = BasePoint + spanNormal;

			// A non-zero width offset takes precedence, and the height offset is then ignored.
			// With BasePoint (0,0,0), Normal (0,0,1), Depth 3000, OffsetOfWidth 0, OffsetOfHeight
			// 50 and YVector (0,1,0), the top point is (0,50,3000).
			if (Calc.IsNearZero(OffsetOfWidth))
			{
				Point spanOffset = YVector * OffsetOfHeight;
				spanTop += spanOffset;
			}
			else
			{
				Point spanOffset = Vector * OffsetOfWidth;
				spanTop += spanOffset;
			}

			data[26] = spanTop.ToCEQString();

			data[27] = "0";
			data[28] = "0";
			// Slots 29 and 30 carry the normal and the width direction; slots 27, 28 and 31 to 34
			// are zeros.
			data[29] = Normal.ToCEQString();
			data[30] = Vector.ToCEQString();
			data[31] = "0";
			data[32] = "0";
			data[33] = "0";
			data[34] = "0";

			// version更新
			if (fileVersion < 7)
			{
				// A5,A6を追加
				// パイプ・アーチ
				data[35] = "0";
				// Versions 4 to 6 get zeros in the trailing slots 35 and 36, while version 7 and
				// later get empty strings there, so the same pillar exports differently by file
				// version.
				data[36] = "0";
			}
			else
			{
				// A5,A6を追加
				// パイプ・アーチ
				data[35] = "";
				data[36] = "";
			}

			GC.KeepAlive(this);
			return data;
		}

		#endregion

		#region DbEntityObject methods

		/// <summary>
		/// Get clone object.
		/// </summary>
		/// <returns></returns>
		public override DbEntity Clone()
		{
			// A clone is a fresh APillar filled through Copy, so any field added to the pillar
			// must also be added to Copy to carry over into clones.
			APillar clone = new APillar();
			clone.Copy(this);
			return clone;
		}

		/// <summary>
		/// Copy form source to this.
		/// </summary>
		/// <param name="sourceEntity">Source entity.</param>
		public override void Copy(DbEntity sourceEntity)
		{
			// The base part is copied first for any source. The pillar fields below are copied
			// only when the source is itself an APillar; otherwise they keep their current values.
			base.Copy(sourceEntity);
			APillar source = sourceEntity as APillar;
			if (source != null)
			{
				type = source.type;
				basePoint = source.basePoint;
				baseFloorName = source.baseFloorName;
				vector = source.vector;
				normal = source.normal;
				width = source.width;
				height = source.height;
				depth = source.depth;
				cutVector = source.cutVector;
				offsetOfWidth = source.offsetOfWidth;
				offsetOfHeight = source.offsetOfHeight;
				webThickness = source.webThickness;
				flangeThickness = source.flangeThickness;
				thickness = source.thickness;
				paint = source.paint;
				penColor = source.penColor;
				penWidth = source.penWidth;
				penPattern = source.penPattern;
				hatchStyle = source.hatchStyle;
				hatchPitch = source.HatchPitch;
				hatchWidth = source.hatchWidth;
				cgColor = source.cgColor;
				haveBrokenLine = source.haveBrokenLine;
				resistCover = source.resistCover;
				// The cover setting is taken from coverSource.Clone() rather than the source's own
				// reference, and a null setting on the source clears this one.
				ResistCoverSetting coverSource = source.resistCoverSetting;
				if (coverSource != null)
				{
					resistCoverSetting = coverSource.Clone();
				}
				else
				{
					resistCoverSetting = null;
				}
			}
		}

		/// <summary>
		/// Read member from file.
		/// </summary>
		/// <param name="reader">File access object.</param>
		public override void Read(DictionaryReader reader)
		{
			// Keys and types here must match those in Write; the height is stored under
			// HeightSize, not Height.
			base.Read(reader);
			reader.ReadEnum("Type", ref type);
			reader.ReadPoint("BasePoint", ref basePoint);
			reader.ReadString("BaseFloorName", ref baseFloorName);
			reader.ReadVector("Vector", ref vector);
			reader.ReadVector("Normal", ref normal);
			reader.ReadDouble("Width", ref width);
			reader.ReadDouble("HeightSize", ref height);
			reader.ReadDouble("Depth", ref depth);
			reader.ReadDouble("OffsetOfWidth", ref offsetOfWidth);
			reader.ReadDouble("OffsetOfHeight", ref offsetOfHeight);
			reader.ReadDouble("WebThickness", ref webThickness);
			reader.ReadDouble("FlangeThickness", ref flangeThickness);
			reader.ReadDouble("Thickness", ref thickness);
			reader.ReadVector("CutVector", ref cutVector);
			reader.ReadInt16("PenColor", ref penColor);
			reader.ReadInt16("PenWidth", ref penWidth);
			reader.ReadInt16("PenPattern", ref penPattern);
			reader.ReadInt16("HatchStyle", ref hatchStyle);
			reader.ReadSingle("HatchPitch", ref hatchPitch);
			reader.ReadInt16("HatchWidth", ref hatchWidth);
			reader.ReadEnum("Paint", ref paint);
			// When ReadUInt32 reports false for CGColor, the color is derived instead: the ARGB
			// value of the palette entry at penColor if that index is valid, otherwise 0. This
			// depends on penColor having been read above.
			if (!reader.ReadUInt32("CGColor", ref cgColor))
			{
				if (Colors.IsEnableIndex(penColor))
				{
					cgColor = (uint)Colors[penColor].Color.ToArgb();
				}
				else
				{
					cgColor = 0;
				}
			}
			reader.ReadBoolean("HaveBrokenLine", ref haveBrokenLine);
			// The cover block is read only for H and O types, judged by the Type just read from
			// the file. If the flag is false, resistCoverSetting is not touched here.
			if (Type == PillarType.HType || Type == PillarType.OType)
			{
				reader.ReadBoolean("IsResistCoverSetting", ref resistCover);
				if (resistCover == true)
				{
					// A new setting object is created before its sub-block is read into it.
					resistCoverSetting = new ResistCoverSetting();
					resistCoverSetting.Read(reader, "ResistCoverSetting");
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Write member data to file.
		/// </summary>
		/// <param name="writer">File access object.</param>
		public override void Write(DictionaryWriter writer)
		{
			// Writes the same keys in the same order as Read, so the two methods must be changed
			// together.
			base.Write(writer);
			writer.WriteEnum("Type", type);
			writer.WritePoint("BasePoint", basePoint);
			writer.WriteString("BaseFloorName", baseFloorName);
			writer.WriteVector("Vector", vector);
			writer.WriteVector("Normal", normal);
			writer.WriteDouble("Width", width);
			writer.WriteDouble("HeightSize", height);
			writer.WriteDouble("Depth", depth);
			writer.WriteDouble("OffsetOfWidth", offsetOfWidth);
			writer.WriteDouble("OffsetOfHeight", offsetOfHeight);
			writer.WriteDouble("WebThickness", webThickness);
			writer.WriteDouble("FlangeThickness", flangeThickness);
			writer.WriteDouble("Thickness", thickness);
			writer.WriteVector("CutVector", cutVector);
			writer.WriteInt16("PenColor", penColor);
			writer.WriteInt16("PenWidth", penWidth);
			writer.WriteInt16("PenPattern", penPattern);
			writer.WriteInt16("HatchStyle", hatchStyle);
			writer.WriteSingle("HatchPitch", hatchPitch);
			writer.WriteInt16("HatchWidth", hatchWidth);
			writer.WriteEnum("Paint", paint);
			writer.WriteUInt32("CGColor", cgColor);
			writer.WriteBoolean("HaveBrokenLine", haveBrokenLine);
			// The cover flag is written for every H or O pillar, but the setting sub-block is
			// written only when a setting exists and the flag is true. Read reads the sub-block
			// back only when that flag is true.
			if (Type == PillarType.HType || Type == PillarType.OType)
			{
				string blockName = "IsResistCoverSetting";
				writer.WriteBoolean(blockName, this.IsResistCover);
				if (resistCoverSetting != null)
				{
					if (this.IsResistCover == true)
					{
						string subBlock = "ResistCoverSetting";
						resistCoverSetting.Write(writer, Database.Viewports, subBlock);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Get parameter value.
		/// </summary>
		/// <param name="name">Name of parameter.</param>
		/// <param name="value">Value of parameter.</param>
		/// <returns>True when parameter is valid.</returns>
		public override bool GetParameter(string name, ref string value)
		{

			//If paramter operation is finished, return value
			if (base.GetParameter(name, ref value))
			{
				// Names the base class accepts are answered there and never reach the
				// pillar-specific branches.
				return true;
			}
			// The branches below compare the name after StringConvert.GetParameterName, while the
			// fallback at the end receives both the original name and this derived one.
			string planeName = StringConvert.GetParameterName(name);
			//Get individual parameter
			if (planeName == "Normal")
			{
				value = Normal.ToString();
			}
			else if (planeName == "Vector")
			{
				value = Vector.ToString();
			}
			else if (planeName == "YVector")
			{
				value = YVector.ToString();
			}
			else if (planeName == "PenColor")
			{
				value = PenColor.ToString();
			}
			else if (planeName == "PenWidth")
			{
				value = PenWidth.ToString();
			}
			else if (planeName == "PenPattern")
			{
				value = PenPattern.ToString();
			}
			else if (planeName == "HatchStyleType")
			{
				value = HatchStyleType.ToString();
			}
			else if (planeName == "HatchPitch")
			{
				value = HatchPitch.ToString();
			}
			else if (planeName == "HatchWidth")
			{
				value = HatchWidth.ToString();
			}
			else if (planeName == "Paint")
			{
				value = Paint.ToString();
			}
			else if (planeName == "CGColor")
			{
				value = CGColor.ToString();
			}
			else if (planeName == "PillarType")
			{
				value = Type.ToString();
			}
			else if (planeName == "HeightSize")
			{
				// HeightSize is the parameter name for Height, matching the file key.
				value = Height.ToString();
			}
			else if (planeName == "Width")
			{
				value = Width.ToString();
			}
			else if (planeName == "Diameter")
			{
				// Diameter is an alias for Width.
				value = Width.ToString();
			}
			else if (planeName == "Depth")
			{
				value = Depth.ToString();
			}
			else if (planeName == "OffsetOfWidth")
			{
				value = OffsetOfWidth.ToString();
			}
			else if (planeName == "OffsetOfHeight")
			{
				value = OffsetOfHeight.ToString();
			}
			else if (planeName == "CutAngle")
			{
				value = CutAngle.ToString();
			}
			else if (planeName == "WebThickness")
			{
				value = WebThickness.ToString();
			}
			else if (planeName == "FlangeThickness")
			{
				value = FlangeThickness.ToString();
			}
			else if (planeName == "BottomHeight")
			{
				// BottomHeight is IntervalFromBottom rounded by Calc.RoundEntity. The _Meter
				// variant multiplies that rounded value by 0.001, so 1500 becomes 1.5.
				value = (Calc.RoundEntity(IntervalFromBottom)).ToString();
			}
			else if (planeName == "BottomHeight_Meter")
			{
				value = ((Calc.RoundEntity(IntervalFromBottom) * 0.001)).ToString();
			}
			else if (planeName == "BaseFloorName")
			{
				value = BaseFloorName;
			}
			else if (planeName == "BoardThickness")
			{
				value = Thickness.ToString();
			}
			else if (planeName == "HaveBrokenLine")
			{
				value = HaveBrokenLine.ToString();
			}
			else if (planeName == "ThicknessBrokenLine")
			{
				// ThicknessBrokenLine reports the same HaveBrokenLine flag.
				value = HaveBrokenLine.ToString();
			}
			else if (planeName == "ResistCover")
			{
				value = IsResistCover.ToString();
			}
			else if (planeName == "CoverShape")
			{
				value = ResistCoverShape.ToString();
			}
			else if (planeName == "CoverThickness")
			{
				value = ResistCoverThickness.ToString();
			}
			else if (planeName == "NonShowCover")
			{
				// NonShowCover is a per-viewport value, read through this entity's indexer for the
				// current viewport.
				value = this[CurrentViewportID].ToString();
			}
			else if (planeName == "CoverColor")
			{
				value = ResistCoverColor.ToString();
			}
			else if (planeName == "CoverWidth")
			{
				value = ResistCoverWidth.ToString();
			}
			else if (planeName == "CoverPattern")
			{
				value = ResistCoverPattern.ToString();
			}
			else if (planeName == "CoverHatchStyleType")
			{
				value = ResistCoverHatchStyleType.ToString();
			}
			else if (planeName == "CoverHatchPitch")
			{
				value = ResistCoverHatchPitch.ToString();
			}
			else if (planeName == "CoverHatchWidth")
			{
				value = ResistCoverHatchWidth.ToString();
			}
			else if (planeName == "CoverPaint")
			{
				value = ResistCoverPaint.ToString();
			}
			else if (planeName == "BasePoint")
			{
				value = BasePoint.ToString();
			}
			else if (planeName == "StartPoint")
			{
				// StartPoint and EndPoint are aliases for the centers of the lower and upper ends.
				value = CenterPointOfLower.ToString();
			}
			else if (planeName == "EndPoint")
			{
				value = CenterPointOfUpper.ToString();
			}
			else if (planeName == "OldFormatedSize")
			{
				// OldFormatedSize, FormatedSize and PartsItemName all return the same formatted
				// size string.
				value = FormatedSize;
			}
			else if (planeName == "FormatedSize")
			{
				value = FormatedSize;
			}
			//	20210623支保工名登録
			else if (planeName == "PartsItemName") {
				value = FormatedSize;
			}
			else if (planeName == "CenterPointOfLower")
			{
				value = CenterPointOfLower.ToString();
			}
			else if (planeName == "RightPointOfLower")
			{
				value = RightPointOfLower.ToString();
			}
			else if (planeName == "TopPointOfLower")
			{
				value = TopPointOfLower.ToString();
			}
			else if (planeName == "LeftPointOfLower")
			{
				value = LeftPointOfLower.ToString();
			}
			else if (planeName == "BottomPointOfLower")
			{
				value = BottomPointOfLower.ToString();
			}
			else if (planeName == "RightTopPointOfLower")
			{
				value = RightTopPointOfLower.ToString();
			}
			else if (planeName == "RightBottomPointOfLower")
			{
				value = RightBottomPointOfLower.ToString();
			}
			else if (planeName == "LeftTopPointOfLower")
			{
				value = LeftTopPointOfLower.ToString();
			}
			else if (planeName == "LeftBottomPointOfLower")
			{
				value = LeftBottomPointOfLower.ToString();
			}
			else if (planeName == "CenterPointOfUpper")
			{
				value = CenterPointOfUpper.ToString();
			}
			else if (planeName == "RightPointOfUpper")
			{
				value = RightPointOfUpper.ToString();
			}
			else if (planeName == "TopPointOfUpper")
			{
				value = TopPointOfUpper.ToString();
			}
			else if (planeName == "LeftPointOfUpper")
			{
				value = LeftPointOfUpper.ToString();
			}
			else if (planeName == "BottomPointOfUpper")
			{
				value = BottomPointOfUpper.ToString();
			}
			else if (planeName == "RightTopPointOfUpper")
			{
				value = RightTopPointOfUpper.ToString();
			}
			else if (planeName == "RightBottomPointOfUpper")
			{
				value = RightBottomPointOfUpper.ToString();
			}
			else if (planeName == "LeftTopPointOfUpper")
			{
				value = LeftTopPointOfUpper.ToString();
			}
			else if (planeName == "LeftBottomPointOfUpper")
			{
				value = LeftBottomPointOfUpper.ToString();
			}
			else if (planeName == "CenterPoint")
			{
				value = CenterPoint.ToString();
			}
			else if (planeName == "CoverRightTopPointOfLower" ||
				planeName == "CoverLeftTopPointOfLower" ||
				planeName == "CoverLeftBottomPointOfLower" ||
				planeName == "CoverRightBottomPointOfLower" ||
				planeName == "CoverRightTopPointOfUpper" ||
				planeName == "CoverLeftTopPointOfUpper" ||
				planeName == "CoverLeftBottomPointOfUpper" ||
				planeName == "CoverRightBottomPointOfUpper")
			{
				// The eight cover corner names are resolved by GetParameterOfSerchMeshPoint from
				// the name alone.
				value = GetParameterOfSerchMeshPoint(planeName);
			}
			else
			{
				// Any other name falls through to GetParameterOfSerchOnLinePoint, and its result
				// becomes this method's return value, so that call decides whether the name counts
				// as valid.
				return GetParameterOfSerchOnLinePoint(name, planeName, ref value);
			}
			return true;
		}

		/// <summary>
		/// Set parameter value.
		/// </summary>
		/// <param name="name">Name of parameter.</param>
		/// <param name="value">Value of parameter.</param>
		/// <returns>True when parameter is valid.</returns>
		public override bool SetParameter(string name, string value)
		{
			//If paramter operation is finished, return value
			if (base.SetParameter(name, value))
			{
				// Names handled by the base class stop here.
				return true;
			}

			//Get individual parameter
			if (name == "Normal")
			{
				// Unlike GetParameter, names here are compared as given, without GetParameterName.
				// Derived values such as YVector, the corner points, StartPoint or FormatedSize
				// have no setter branch and end in false.
				Normal = Point.Parse(value);
			}
			else if (name == "Vector")
			{
				Vector = Point.Parse(value);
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
			else if (name == "PillarType")
			{
				Type = StringConvert.ToEnum<PillarType>(value);
				// Switching to N type or a cylinder removes measure links on resist cover
				// properties, since only H and O types read and write a cover setting.
				if (Type == PillarType.NType || Type == PillarType.Cylinder)
				{
					ResistCoverDeleteLinkageItem();
				}
			}
			else if (name == "HeightSize")
			{
				Height = StringConvert.ToDouble(value);
			}
			else if (name == "Width")
			{
				Width = StringConvert.ToDouble(value);
			}
			else if (name == "Diameter")
			{
				// Diameter writes Width, as in GetParameter.
				Width = StringConvert.ToDouble(value);
			}
			else if (name == "Depth")
			{
				Depth = StringConvert.ToDouble(value);
			}
			else if (name == "OffsetOfWidth")
			{
				OffsetOfWidth = StringConvert.ToDouble(value);
			}
			else if (name == "OffsetOfHeight")
			{
				OffsetOfHeight = StringConvert.ToDouble(value);
			}
			else if (name == "CutAngle")
			{
				CutAngle = StringConvert.ToDouble(value);
			}
			else if (name == "WebThickness")
			{
				WebThickness = StringConvert.ToDouble(value);
			}
			else if (name == "FlangeThickness")
			{
				FlangeThickness = StringConvert.ToDouble(value);
			}
			else if (name == "BottomHeight")
			{
				// BottomHeight sets IntervalFromBottom as parsed; only the getter rounds it.
				IntervalFromBottom = StringConvert.ToDouble(value);
			}
			else if (name == "BaseFloorName")
			{
				BaseFloorName = value;
			}
			else if (name == "BoardThickness")
			{
				Thickness = StringConvert.ToDouble(value);
			}
			else if (name == "HaveBrokenLine")
			{
				HaveBrokenLine = StringConvert.ToBoolean(value);
			}
			else if (name == "ThicknessBrokenLine")
			{
				// ThicknessBrokenLine is an alias that sets the same HaveBrokenLine flag.
				HaveBrokenLine = StringConvert.ToBoolean(value);
			}
			else if (name == "ResistCover")
			{
				IsResistCover = StringConvert.ToBoolean(value);
			}
			else if (name == "CoverShape")
			{
				ResistCoverShape = StringConvert.ToEnum<ResistCoverSetting.Shape>(value);
			}
			else if (name == "CoverThickness")
			{
				double d = StringConvert.ToDouble(value);
				// The cover thickness is stored as an integer, so the parsed value is first
				// rounded to zero decimals; 12.6 becomes 13.
				ResistCoverThickness = (int)Calc.Round(d, 0);
			}
			else if (name == "NonShowCover")
			{
				// Sets the NonShowCover flag only for the current viewport and leaves other
				// viewports unchanged.
				this[CurrentViewportID] = StringConvert.ToBoolean(value);
			}
			else if (name == "CoverColor")
			{
				ResistCoverColor = StringConvert.ToInt16(value);
			}
			else if (name == "CoverWidth")
			{
				ResistCoverWidth = StringConvert.ToInt16(value);
			}
			else if (name == "CoverPattern")
			{
				ResistCoverPattern = StringConvert.ToInt16(value);
			}
			else if (name == "CoverHatchStyleType")
			{
				ResistCoverHatchStyleType = StringConvert.ToInt16(value);
			}
			else if (name == "CoverHatchPitch")
			{
				ResistCoverHatchPitch = StringConvert.ToSingle(value);
			}
			else if (name == "CoverHatchWidth")
			{
				ResistCoverHatchWidth = StringConvert.ToInt16(value);
			}
			else if (name == "CoverPaint")
			{
				ResistCoverPaint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "BasePoint")
			{
				Point point = Point.Parse(value);
				// The base point is parsed with Point.Parse, the same parser used for Normal and
				// Vector.
				BasePoint = point;
			}
			else
			{
				GC.KeepAlive(this);
				// Any name not matched above reports false, so the caller knows it was not
				// applied.
				return false;
			}
			return true;
		}
		#endregion
	}
}
