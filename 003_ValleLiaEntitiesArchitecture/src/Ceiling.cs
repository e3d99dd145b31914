/*
 * Models a ceiling slab as one Cube. The cube's lower rectangle holds the position, orientation,
 * width and height, and its depth is the thickness. Every property reads or writes that cube, and
 * each property setter that changes it calls Backup() before writing. Named points (corners, edge
 * midpoints, face centres, ratios along edges) are exposed as members. GetParameter/SetParameter
 * map string names onto them, and the search points, trackers and MeasureMove reuse those same
 * names. The height above a floor is resolved through FloorHeightSetting, and drawing, shading,
 * clipping and transforms all delegate to the cube.
 */
using System;
using System.Collections.Specialized;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// Ceiling。
	/// </summary>
	[Serializable()]
	public class Ceiling : ArchitectureEntity,
		IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IRouteInfomation,
		IBaseFloorName
	{
		#region Inner Fields

		/// <summary>
		/// Holds all geometry and style of the ceiling; the constructor always replaces this null
		/// with a new Cube, so members dereference it without checks.
		/// </summary>
		private Cube primitive = null;

		/// <summary>
		/// Empty or null means "not chosen"; BaseFloorName then derives a name from the base
		/// point's Z on each read instead of storing one.
		/// </summary>
		private string baseFloorName; // 基準となる床の名前

		#endregion // Inner Fields

		#region Constructors

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		public Ceiling()
		{
			// Created here rather than lazily, so Read, Copy and every getter can rely on a cube
			// being present from construction on.
			primitive = new Cube();
		}

		#endregion // Constructors

		#region Public Properties

		/// <summary>
		/// 法線ベクトルを取得／設定します。
		/// </summary>
		public Point Normal
		{
			get
			{
				return primitive.ShapeOfLower.Normal;
			}
			// Compares before calling Backup(), so assigning the current value records nothing and
			// changes nothing; the style and vector setters below follow the same pattern.
			set
			{
				if (primitive.ShapeOfLower.Normal != value)
				{
					Backup();
					primitive.ShapeOfLower.Normal = value;
				}
			}
		}

		/// <summary>
		/// 幅方向ベクトルを取得／設定します。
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
					Backup();
					primitive.ShapeOfLower.Vector = value;
				}
			}
		}

		/// <summary>
		/// 高さ方向のベクトルを取得します。
		/// </summary>
		public Point YVector
		{
			// Read-only: there is no setter and SetParameter has no "YVector" branch, so it
			// changes only through Normal, Vector or a transform of the cube.
			get
			{
				return primitive.ShapeOfLower.YVector;
			}
		}

		/// <summary>
		/// PenColorを示すshortを取得／設定します。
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

		/// <summary>
		/// PenWidthを示すshortを取得／設定します。
		/// </summary>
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

		/// <summary>
		/// PenPatternを示すshortを取得／設定します。
		/// </summary>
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
		/// HatchStyleを示すshortを取得／設定します。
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
				}
			}
		}

		/// <summary>
		/// ペイント方法を示すPaintFlagsを取得／設定します。
		/// </summary>
		public override PaintFlags Paint
		{
			get
			{
				return primitive.Paint;
			}
			set
			{
				if (primitive.Paint != value)
				{
					Backup();
					primitive.Paint = value;
				}
			}
		}

		/// <summary>
		/// 陰影の色を示すARGBを取得／設定します。
		/// 初期値はSkyBlue（0xff87ceeb)です。
		/// </summary>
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
		/// 高さをCeilingに垂直な方向で取得／設定します。
		/// </summary>
		public double Height
		{
			get
			{
				return primitive.ShapeOfLower.Height;
			}
			set
			{
				// Rounds with Calc.RoundEntity before comparing, so a value that differs from the
				// stored height only below that rounding does not trigger Backup(); Width and
				// Thickness do the same.
				value = Calc.RoundEntity(value);

				if (primitive.ShapeOfLower.Height != value)
				{
					Backup();
					primitive.ShapeOfLower.Height = value;
				}
			}
		}

		/// <summary>
		/// 幅をCeilingに平行な方向で取得／設定します。
		/// </summary>
		public double Width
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
					Backup();
					primitive.ShapeOfLower.Width = value;
				}
			}
		}

		/// <summary>
		/// 厚みを取得／設定します。
		/// </summary>
		public double Thickness
		{
			get
			{
				// The getter rounds with Calc.Round, while the setter stores the value rounded by
				// Calc.RoundEntity.
				return Calc.Round(primitive.Depth);
			}
			set
			{
				value = Calc.RoundEntity(value);

				if (primitive.Depth != value)
				{
					Backup();
					primitive.Depth = value;
				}
			}
		}

		/// <summary>
		/// 床からの間隔を取得／設定します。
		/// </summary>
		public double IntervalFromBottom
		{
			get
			{
				// The Z of the lower face centre (the base point) is turned into a height relative
				// to the floor named by BaseFloorName, which may itself be derived from that same
				// Z.
				double bottomHeight = primitive.ShapeOfLower.Center.Z;
				double height = this.FloorHeightSetting.GetReviceHeightFromFloor(bottomHeight, this.BaseFloorName);
				return height;
			}
			set
			{
				// Unlike the other setters, Backup() runs even when the new interval equals the
				// current one.
				value = Calc.RoundEntity(value);

				Backup();

				Cube Primitive = primitive;
				// Only the difference is applied, e.g. a current interval of 2400 set to 2500
				// gives margin 100 and raises the lower centre's Z by 100, whatever the floor's
				// own level is.
				double margin = value - this.IntervalFromBottom;
				primitive.ShapeOfLower.Center.Z = Primitive.ShapeOfLower.Center.Z + margin;
			}
		}

		/// <summary>
		/// Heightの計算などに使用する基準となる床の名前を取得／設定します。
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				// Reads the field into a local, so a derived name is returned but never written
				// back to baseFloorName.
				string baseFloorName = this.baseFloorName;

				// 基準とする床の名前を返します。
				// 初期設定では空です。
				if (String.IsNullOrEmpty(baseFloorName))
				{
					double height;
					{
						Point baseLocation = this.BasePoint;
						height = 0;
						// GetReviceHeight fills baseFloorName by ref from the base point's Z; the
						// height it also returns is discarded here.
						this.FloorHeightSetting.GetReviceHeight(baseLocation.Z, ref baseFloorName, ref height);
					}
				}
				return baseFloorName;
			}
			set
			{
				// Compares against the stored field, not the derived name, so setting the
				// currently derived name still stores it and calls Backup().
				if (this.baseFloorName != value)
				{
					Backup();
					this.baseFloorName = value;
				}
			}
		}

		/// <summary>
		/// 基点座標を取得／設定します。
		/// </summary>
		public override Point BasePoint
		{
			get
			{
				// The base point is the centre of the lower rectangle, so moving it moves the
				// whole cube while the sizes stay unchanged.
				return primitive.ShapeOfLower.Center;
			}
			set
			{
				if (primitive.ShapeOfLower.Center != value)
				{
					Backup();
					primitive.ShapeOfLower.Center = value;
				}
			}
		}

		/// <summary>
		/// 中心座標を取得します。
		/// </summary>
		public Point CenterPoint
		{
			get
			{
				// The midpoint of the lower and upper face centres, i.e. the centre of the slab's
				// volume.
				Rectangle upper = primitive.ShapeOfUpper;
				Point value = (primitive.ShapeOfLower.Center + upper.Center) / 2;
				return value;
			}
		}

		#region Lower, Upper

		/// <summary>
		/// 左下を示すPointを取得します。
		/// </summary>
		public Point LeftBottomPointOfLower
		{
			get
			{
				// get_Edge indices used throughout are 0 right-top, 1 left-top, 2 left-bottom and
				// 3 right-bottom, for both the lower and upper faces.
				Point value = primitive.ShapeOfLower.get_Edge(2);
				return value;
			}
		}

		/// <summary>
		/// 左上を示すPointを取得します。
		/// </summary>
		public Point LeftTopPointOfLower
		{
			get
			{
				Point value = primitive.ShapeOfLower.get_Edge(1);
				return value;
			}
		}

		/// <summary>
		/// 右下を示すPointを取得します。
		/// </summary>
		public Point RightBottomPointOfLower
		{
			get
			{
				Point value = primitive.ShapeOfLower.get_Edge(3);
				return value;
			}
		}

		/// <summary>
		/// 右上を示すPointを取得します。
		/// </summary>
		public Point RightTopPointOfLower
		{
			get
			{
				Point value = primitive.ShapeOfLower.get_Edge(0);
				return value;
			}
		}
		/// <summary>
		/// 中心を示すPointを取得／設定します。
		/// </summary>
		public Point CenterPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.Center;
			}
			set
			{
				// A point within IsNear tolerance of the current centre is ignored, so tiny jitter
				// does not create a Backup().
				if (CenterPointOfLower.IsNear(value))
				{
					goto endOfFunc;
				}

				Backup();

				{
					Point basePoint = CenterPointOfLower;
					// Since the lower centre is the base point, this amounts to setting BasePoint;
					// the BasePoint setter may call Backup() a second time.
					Point vector = value - basePoint;
					Point point = this.BasePoint + vector;
					this.BasePoint = point;
				}

				endOfFunc:
				;
			}
		}

		/// <summary>
		/// 左下を示すPointを取得します。
		/// </summary>
		public Point LeftBottomPointOfUpper
		{
			get
			{
				Rectangle upper = primitive.ShapeOfUpper;
				Point value = upper.get_Edge(2);
				return value;
			}
		}

		/// <summary>
		/// 左上を示すPointを取得します。
		/// </summary>
		public Point LeftTopPointOfUpper
		{
			get
			{
				Rectangle upper = primitive.ShapeOfUpper;
				Point value = upper.get_Edge(1);
				return value;
			}
		}

		/// <summary>
		/// 右下を示すPointを取得します。
		/// </summary>
		public Point RightBottomPointOfUpper
		{
			get
			{
				Rectangle upper = primitive.ShapeOfUpper;
				Point value = upper.get_Edge(3);
				return value;
			}
		}

		/// <summary>
		/// 右上を示すPointを取得します。
		/// </summary>
		public Point RightTopPointOfUpper
		{
			get
			{
				Rectangle upper = primitive.ShapeOfUpper;
				Point value = upper.get_Edge(0);
				return value;
			}
		}

		/// <summary>
		/// 中心を示すPointを取得／設定します。
		/// </summary>
		public Point CenterPointOfUpper
		{
			get
			{
				Rectangle upper = primitive.ShapeOfUpper;
				Point value = upper.Center;
				return value;
			}
			set
			{
				if (CenterPointOfUpper.IsNear(value))
				{
					goto endOfFunc;
				}

				Backup();

				{
					// Shifts the base point by how far the upper centre must move, e.g. an upper
					// centre at (0,0,3000) set to (100,0,3000) moves BasePoint by +100 in X and
					// keeps thickness and sizes.
					Point basePoint = CenterPointOfUpper;
					Point vector = value - basePoint;
					Point point = this.BasePoint + vector;
					this.BasePoint = point;
				}

				endOfFunc:
				;
			}
		}

		#endregion

		/// <summary>
		/// 右辺の中点を取得します。
		/// </summary>
		public Point RightPointOfLower
		{
			get
			{
				// get_EdgeLine indices are 0 top, 1 left, 2 bottom and 3 right; each edge-midpoint
				// property takes the Middle of one of them.
				Line line = primitive.ShapeOfLower.get_EdgeLine(3);
				var value = line.Middle;
				return value;
			}
		}

		/// <summary>
		/// 上辺の中点を取得します。
		/// </summary>
		public Point TopPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(0);
				var value = line.Middle;
				return value;
			}
		}

		/// <summary>
		/// 左辺の中点を取得します。
		/// </summary>
		public Point LeftPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(1);
				var value = line.Middle;
				return value;
			}
		}
		/// <summary>
		/// 下辺の中点を取得します。
		/// </summary>
		public Point BottomPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(2);
				var value = line.Middle;
				return value;
			}
		}

		/// <summary>
		/// 右辺の中点を取得します。
		/// </summary>
		public Point RightPointOfUpper
		{
			get
			{
				Line line = primitive.ShapeOfUpper.get_EdgeLine(3);
				var value = line.Middle;
				return value;
			}
		}
		/// <summary>
		/// 上辺の中点を取得します。
		/// </summary>
		public Point TopPointOfUpper
		{
			get
			{
				Line line = primitive.ShapeOfUpper.get_EdgeLine(0);
				var value = line.Middle;
				return value;
			}
		}
		/// <summary>
		/// 左辺の中点を取得します。
		/// </summary>
		public Point LeftPointOfUpper
		{
			get
			{
				Line line = primitive.ShapeOfUpper.get_EdgeLine(1);
				var value = line.Middle;
				return value;
			}
		}
		/// <summary>
		/// 下辺の中点を取得します。
		/// </summary>
		public Point BottomPointOfUpper
		{
			get
			{
				Line line = primitive.ShapeOfUpper.get_EdgeLine(2);
				var value = line.Middle;
				return value;
			}
		}

		/// <summary>
		/// 下面の上辺の上中心を求めます。
		/// </summary>
		/// <param name="interpolater">求める割合。0なら左端、1なら右端。</param>
		public Point get_OnLineTopOfLowerPoint(double interpolater)
		{
			Point p0 = this.LeftTopPointOfLower, p1 = this.RightTopPointOfLower;
			// Lerp receives the second point first; CreateSearchPoints builds its
			// "OnLineTopOfLower" line with the same endpoint order, so the ratio here and a snap
			// on that line refer to one parametrisation.
			var value = Line.Lerp(p1, p0, interpolater);
			return value;
		}

		/// <summary>
		/// 下面の左辺の左中心を求めます。
		/// </summary>
		/// <param name="interpolater">求める割合。0なら下端、1なら上端。</param>
		public Point get_OnLineLeftOfLowerPoint(double interpolater)
		{
			Point p0 = this.LeftBottomPointOfLower, p1 = this.LeftTopPointOfLower;
			// The endpoint order matches the "OnLineLeftOfLower" line in CreateSearchPoints.
			var value = Line.Lerp(p1, p0, interpolater);
			return value;
		}

		/// <summary>
		/// 下面の下辺の下中心を求めます。
		/// </summary>
		/// <param name="interpolater">求める割合。0なら左端、1なら右端。</param>
		public Point get_OnLineBottomOfLowerPoint(double interpolater)
		{
			// The endpoint order matches the "OnLineBottomOfLower" line in CreateSearchPoints.
			Point p0 = this.RightBottomPointOfLower, p1 = this.LeftBottomPointOfLower;
			var value = Line.Lerp(p1, p0, interpolater);
			return value;
		}

		/// <summary>
		/// 下面の右辺の右中心を求めます。
		/// </summary>
		/// <param name="interpolater">求める割合。0なら下端、1なら上端。</param>
		public Point get_OnLineRightOfLowerPoint(double interpolater)
		{
			// The endpoint order matches the "OnLineRightOfLower" line in CreateSearchPoints.
			Point p0 = this.RightTopPointOfLower, p1 = this.RightBottomPointOfLower;
			var value = Line.Lerp(p1, p0, interpolater);
			return value;
		}

		/// <summary>
		/// 上面の上辺の上中心を求めます。
		/// </summary>
		/// <param name="interpolater">求める割合。0なら左端、1なら右端。</param>
		public Point get_OnLineTopOfUpperPoint(double interpolater)
		{
			// The four upper-face ratio methods mirror the lower-face ones, taking the corners
			// from ShapeOfUpper instead.
			Point p0 = this.LeftTopPointOfUpper, p1 = this.RightTopPointOfUpper;
			var value = Line.Lerp(p1, p0, interpolater);
			return value;
		}

		/// <summary>
		/// 上面の左辺の左中心を求めます。
		/// </summary>
		/// <param name="interpolater">求める割合。0なら下端、1なら上端。</param>
		public Point get_OnLineLeftOfUpperPoint(double interpolater)
		{
			Point p0 = this.LeftBottomPointOfUpper, p1 = this.LeftTopPointOfUpper;
			var value = Line.Lerp(p1, p0, interpolater);
			return value;
		}

		/// <summary>
		/// 上面の下辺の下中心を求めます。
		/// </summary>
		/// <param name="interpolater">求める割合。0なら左端、1なら右端。</param>
		public Point get_OnLineBottomOfUpperPoint(double interpolater)
		{
			Point p0 = this.RightBottomPointOfUpper, p1 = this.LeftBottomPointOfUpper;
			var value = Line.Lerp(p1, p0, interpolater);
			return value;
		}

		/// <summary>
		/// 上面の右辺の右中心を求めます。
		/// </summary>
		/// <param name="interpolater">求める割合。0なら下端、1なら上端。</param>
		public Point get_OnLineRightOfUpperPoint(double interpolater)
		{
			Point p0 = this.RightTopPointOfUpper, p1 = this.RightBottomPointOfUpper;
			var value = Line.Lerp(p1, p0, interpolater);
			return value;
		}

		/// <summary>
		/// 左下の対角線上の位置を求めます。
		/// </summary>
		/// <param name="interpolater">求める割合。0なら左下角、1なら左上角。</param>
		public Point get_OnLineLeftBottomPoint(double interpolater)
		{
			// The four corner edges run between matching corners of the lower and upper faces, so
			// they follow the thickness direction.
			Point p0 = this.LeftBottomPointOfUpper, p1 = this.LeftBottomPointOfLower;
			var value = Line.Lerp(p1, p0, interpolater);
			return value;
		}

		/// <summary>
		/// 左上の対角線上の位置を求めます。
		/// </summary>
		/// <param name="interpolater">求める割合。0なら左下角、1なら左上角。</param>
		public Point get_OnLineLeftTopPoint(double interpolater)
		{
			Point p0 = this.LeftTopPointOfUpper, p1 = this.LeftTopPointOfLower;
			var value = Line.Lerp(p1, p0, interpolater);
			return value;
		}

		/// <summary>
		/// 右下の対角線上の位置を求めます。
		/// </summary>
		/// <param name="interpolater">求める割合。0なら右下角、1なら右上角。</param>
		public Point get_OnLineRightBottomPoint(double interpolater)
		{
			Point p0 = this.RightBottomPointOfUpper, p1 = this.RightBottomPointOfLower;
			var value = Line.Lerp(p1, p0, interpolater);
			return value;
		}

		/// <summary>
		/// 右上の対角線上の位置を求めます。
		/// </summary>
		/// <param name="interpolater">求める割合。0なら右下角、1なら右上角。</param>
		[System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
		public Point this[double interpolater]
		{
			get
			{
				// Exposed as an indexer named OnLineRightTop; GetParameter resolves
				// "OnLineRightTop" through this[interpolater].
				Point p0 = this.RightTopPointOfUpper, p1 = this.RightTopPointOfLower;
				var value = Line.Lerp(p1, p0, interpolater);
				return value;
			}
		}
		#endregion

		#region DbEntity

		/// <summary>
		/// EntityType を取得します。
		/// </summary>
		public override string EntityType
		{
			get
			{
				// A fixed type key independent of the instance state.
				return "Architecture.Ceiling.Ceiling";
			}
		}

		/// <summary>
		/// ツールチップで用いるメッセージを取得します。
		/// </summary>
		public override string ToolTipMessage
		{
			get
			{
				string value;
				{
					// The tooltip joins the floor name with the signed bottom height, e.g. "1F"
					// and "2400mm" give "1F+2400", and "-300mm" gives "1F-300".
					string parameterLabel1 = "Route.BaseFloorName";
					PropertyInfo info1 = Application.PropertyInfos[parameterLabel1];
					value = this.GetPropertyText(info1);
				}

				string heightText;
				{
					string parameterLabel2 = "Route.BottomHeight";
					PropertyInfo info2 = Application.PropertyInfos[parameterLabel2];

					string to = "";
					string from = "mm";
					heightText = this.GetPropertyText(info2).Replace(from, to);
				}
				if (StringConvert.ToDouble(heightText) >= 0)
				{
					value += "+" + heightText;
				}
				else
				{
					value += heightText;
				}

				return value;
			}
		}

		/// <summary>
		/// このインスタンスの複製を作成します。
		/// </summary>
		/// <returns>複製。</returns>
		public override DbEntity Clone()
		{
			Ceiling value = new Ceiling();
			// Clone relies on Copy for every value, so any new field must be added to Copy or
			// clones will lose it.
			value.Copy(this);
			return value;
		}

		/// <summary>
		/// あるインスタンスが持つ値を複写します。
		/// </summary>
		/// <param name="sourceEntity">複写元のインスタンス。</param>
		public override void Copy(DbEntity sourceEntity)
		{
			// The base part is always copied; the cube and floor name only when the source is also
			// a Ceiling.
			base.Copy(sourceEntity);

			if (sourceEntity is Ceiling)
			{
				Ceiling source = (Ceiling)sourceEntity;

				// The cube is copied into this instance's own Cube, so later changes to the source
				// do not alter this one.
				primitive.Copy(source.primitive);
				// The raw field is copied, so an empty name in the source stays empty and keeps
				// being derived in the copy.
				baseFloorName = source.baseFloorName;
			}
		}

		/// <summary>
		/// 内容を辞書から読み込みます。
		/// </summary>
		/// <param name="reader">内容を読み込む辞書。</param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			// The cube is read with an empty prefix before the floor name, matching the order
			// Write uses.
			primitive.Read(reader, "");
			reader.ReadString("BaseFloorName", ref baseFloorName);
		}

		/// <summary>
		/// 内容を辞書に書き込みます。
		/// </summary>
		/// <param name="writer">内容を保存する辞書。</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			primitive.Write(writer, "");
			// Writes the raw field, so an empty stored name stays empty after a save and load
			// rather than fixing the derived name.
			writer.WriteString("BaseFloorName", baseFloorName);
		}

		#endregion // DbEntity

		#region DefinedEntity

		/// <summary>
		/// Parameter値を取得します。
		/// </summary>
		/// <param name="name">Parameter名。</param>
		/// <param name="value">取得値を格納するための変数。</param>
		/// <returns>value引数に値を読み込んだ場合はtrue、それ以外はfalseを返します。</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// Names the base class handles take precedence; only names it rejects reach the
			// Ceiling-specific branches.
			if (base.GetParameter(name, ref value))
			{
				return true;
			}

			// The branches compare this basic name, so decorations that
			// StringConvert.GetParameterName strips do not affect which branch is taken.
			string basicName = StringConvert.GetParameterName(name);

			if (basicName == "Normal")
			{
				Point point = this.Normal;
				value = point.ToString();
			}
			else if (basicName == "Vector")
			{
				Point point = this.Vector;
				value = point.ToString();
			}
			else if (basicName == "YVector")
			{
				Point point = this.YVector;
				value = point.ToString();
			}

			else if (basicName == "PenColor")
			{
				short penColor = this.PenColor;
				value = penColor.ToString();
			}
			else if (basicName == "PenWidth")
			{
				short penWidth = this.PenWidth;
				value = penWidth.ToString();
			}
			else if (basicName == "PenPattern")
			{
				short penPattern = this.PenPattern;
				value = penPattern.ToString();
			}
			else if (basicName == "HatchStyle")
			{
				short hatchStyle = this.HatchStyle;
				value = hatchStyle.ToString();
			}
			else if (basicName == "Paint")
			{
				value = this.Paint.ToString();
			}
			else if (basicName == "CGColor")
			{
				uint cgColor = this.CGColor;
				value = cgColor.ToString();
			}

			else if (basicName == "HeightSize")
			{
				double heightSize = this.Height;
				value = heightSize.ToString();
			}
			else if (basicName == "Width")
			{
				double width = this.Width;
				value = width.ToString();
			}
			else if (basicName == "Thickness")
			{
				double thickness = this.Thickness;
				value = thickness.ToString();
			}
			else if (basicName == "BottomHeight")
			{
				double bottomHeight = Calc.RoundEntity(this.IntervalFromBottom);
				value = bottomHeight.ToString();
			}
			else if (basicName == "BottomHeight_Meter")
			{
				// The same rounded interval scaled by 0.001, e.g. 2400 becomes 2.4.
				double bottomHeight_Meter = Calc.RoundEntity(this.IntervalFromBottom) * 0.001;
				value = bottomHeight_Meter.ToString();
			}
			else if (basicName == "BaseFloorName")
			{
				value = this.BaseFloorName;
			}

			else if (basicName == "BasePoint")
			{
				Point basePoint = this.BasePoint;
				value = basePoint.ToString();
			}
			else if (basicName == "CenterPoint")
			{
				Point v = this.CenterPoint;
				value = v.ToString();
			}
			else if (basicName == "CenterPointOfLower")
			{
				Point v = this.CenterPointOfLower;
				value = v.ToString();
			}
			else if (basicName == "LeftBottomPointOfLower")
			{
				Point v = this.LeftBottomPointOfLower;
				value = v.ToString();
			}
			else if (basicName == "LeftTopPointOfLower")
			{
				Point v = this.LeftTopPointOfLower;
				value = v.ToString();
			}
			else if (basicName == "RightBottomPointOfLower")
			{
				Point v = this.RightBottomPointOfLower;
				value = v.ToString();
			}
			else if (basicName == "RightTopPointOfLower")
			{
				Point v = this.RightTopPointOfLower;
				value = v.ToString();
			}
			else if (basicName == "CenterPointOfUpper")
			{
				Point v = this.CenterPointOfUpper;
				value = v.ToString();
			}
			else if (basicName == "LeftBottomPointOfUpper")
			{
				Point v = this.LeftBottomPointOfUpper;
				value = v.ToString();
			}
			else if (basicName == "LeftTopPointOfUpper")
			{
				Point v = this.LeftTopPointOfUpper;
				value = v.ToString();
			}
			else if (basicName == "RightBottomPointOfUpper")
			{
				Point v = this.RightBottomPointOfUpper;
				value = v.ToString();
			}
			else if (basicName == "RightTopPointOfUpper")
			{
				Point v = this.RightTopPointOfUpper;
				value = v.ToString();
			}
			else
			{
				// The remaining names are ratio points; the ratio is read from the full name with
				// 0 passed as the second argument, and it is read before the name is known to
				// match.
				double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);

				if (basicName == "OnLineTopOfLower")
				{
					Point v = this.get_OnLineTopOfLowerPoint(interpolater);
					value = v.ToString();
				}
				else if (basicName == "OnLineLeftOfLower")
				{
					Point v = this.get_OnLineLeftOfLowerPoint(interpolater);
					value = v.ToString();
				}
				else if (basicName == "OnLineBottomOfLower")
				{
					Point v = this.get_OnLineBottomOfLowerPoint(interpolater);
					value = v.ToString();
				}
				else if (basicName == "OnLineRightOfLower")
				{
					Point v = this.get_OnLineRightOfLowerPoint(interpolater);
					value = v.ToString();
				}
				else if (basicName == "OnLineTopOfUpper")
				{
					Point v = this.get_OnLineTopOfUpperPoint(interpolater);
					value = v.ToString();
				}
				else if (basicName == "OnLineLeftOfUpper")
				{
					Point v = this.get_OnLineLeftOfUpperPoint(interpolater);
					value = v.ToString();
				}
				else if (basicName == "OnLineBottomOfUpper")
				{
					Point v = this.get_OnLineBottomOfUpperPoint(interpolater);
					value = v.ToString();
				}
				else if (basicName == "OnLineRightOfUpper")
				{
					Point v = this.get_OnLineRightOfUpperPoint(interpolater);
					value = v.ToString();
				}
				else if (basicName == "OnLineLeftBottom")
				{
					Point v = this.get_OnLineLeftBottomPoint(interpolater);
					value = v.ToString();
				}
				else if (basicName == "OnLineLeftTop")
				{
					Point v = this.get_OnLineLeftTopPoint(interpolater);
					value = v.ToString();
				}
				else if (basicName == "OnLineRightBottom")
				{
					Point v = this.get_OnLineRightBottomPoint(interpolater);
					value = v.ToString();
				}
				else if (basicName == "OnLineRightTop")
				{
					Point v = this[interpolater];
					value = v.ToString();
				}
				else
				{
					// An unrecognised name leaves value untouched and returns false.
					goto endOfFunc;
				}
			}
			return true;

			endOfFunc:
			return false;
		}

		/// <summary>
		/// Parameter値を設定します。
		/// </summary>
		/// <param name="name">Parameter名。</param>
		/// <param name="value">設定値。</param>
		/// <returns>value引数に値を設定した場合はtrue、それ以外はfalseを返します。</returns>
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value))
			{
				return true;
			}

			// Unlike GetParameter, this compares the full name, and only writable members are
			// listed: derived points such as YVector, CenterPoint or the corners cannot be set
			// here.
			if (name == "Normal")
			{
				Point point = Point.Parse(value);
				this.Normal = point;
			}
			else if (name == "Vector")
			{
				Point point = Point.Parse(value);
				this.Vector = point;
			}
			else if (name == "PenColor")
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
			else if (name == "HatchStyle")
			{
				this.HatchStyle = StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
				this.Paint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				this.CGColor = StringConvert.ToUInt32(value);
			}

			else if (name == "HeightSize")
			{
				this.Height = StringConvert.ToDouble(value);
			}
			else if (name == "Width")
			{
				this.Width = StringConvert.ToDouble(value);
			}
			else if (name == "Thickness")
			{
				this.Thickness = StringConvert.ToDouble(value);
			}
			else if (name == "BottomHeight")
			{
				// Goes through the IntervalFromBottom setter, which moves the cube vertically by
				// the difference from the current interval.
				this.IntervalFromBottom = StringConvert.ToDouble(value);
			}
			else if (name == "BaseFloorName")
			{
				this.BaseFloorName = value;
			}

			else if (name == "BasePoint")
			{
				Point point = Point.Parse(value);
				this.BasePoint = point;
			}
			else if (name == "CenterPointOfLower")
			{
				Point point = Point.Parse(value);
				// Setting either face centre moves the whole ceiling by the offset; neither
				// changes its size.
				this.CenterPointOfLower = point;
			}
			else if (name == "CenterPointOfUpper")
			{
				Point point = Point.Parse(value);
				this.CenterPointOfUpper = point;
			}
			else
			{
				// An unknown name changes nothing and returns false so callers can try elsewhere.
				goto endOfFunc;
			}
			return true;

			endOfFunc:
			return false;
		}

		/// <summary>
		/// DefinedEntity内のパラメータが正規のものかを検査します。
		/// </summary>
		/// <returns>正規のときtrue、使用できない値があるときfalse。</returns>
		/// <param name="errs">エラーメッセージを受け取るコレクション。</param>
		public override bool CheckParameters(StringCollection errs)
		{
			// All three checks run even after one fails, so errs collects every message; errs may
			// be null when only the result is needed.
			bool value = true;

			// 0.01 is the smallest accepted size, so a height of 0.005 fails even though it is
			// positive.
			if (this.Height < 0.01)
			{
				value = false;
				if (errs != null) errs.Add("縦に0以下の数値は指定できません");
			}

			if (this.Width < 0.01)
			{
				value = false;
				if (errs != null) errs.Add("横に0以下の数値は指定できません");
			}

			if (this.Thickness < 0.01)
			{
				value = false;
				if (errs != null) errs.Add("厚みに0以下の数値は指定できません");
			}

			return value;
		}

		/// <summary>
		/// ParameterLink対象のプロパティを一覧を取得します。
		/// </summary>
		/// <returns>プロパティ一覧。</returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// This list offers the two face centres for linking, while GetPropertyIDs lists
			// BasePoint instead.
			StringCollection value = base.GetParameterNamesOfParameterLink();
			value.Add("Design.PenColor");
			value.Add("Design.PenWidth");
			value.Add("Design.PenPattern");
			value.Add("Design.HatchStyle");
			value.Add("Design.Paint");
			value.Add("Design.CGColor");
			value.Add("Route.HeightSize");
			value.Add("Route.Width");
			value.Add("Route.Thickness");
			value.Add("Route.BottomHeight");
			value.Add("Route.BaseFloorName");
			value.Add("Geometry.CenterPointOfLower");
			value.Add("Geometry.CenterPointOfUpper");
			return value;
		}

		/// <summary>
		/// 既定のタブを作成時の並び順で、プロパティ名を追加したプロパティIDの配列を作成して取得します。
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// The ids are appended after the base class's ids, in the order they appear on the
			// default tab.
			StringCollection value = base.GetPropertyIDs(arg);
			value.Add("Design.PenColor");
			value.Add("Design.PenWidth");
			value.Add("Design.PenPattern");
			value.Add("Design.HatchStyle");
			value.Add("Design.Paint");
			value.Add("Design.CGColor");
			value.Add("Route.HeightSize");
			value.Add("Route.Width");
			value.Add("Route.Thickness");
			value.Add("Route.BottomHeight");
			value.Add("Route.BaseFloorName");
			value.Add("Geometry.BasePoint");
			return value;
		}

		/// <summary>
		/// プロパティの状態を取得します。
		/// </summary>
		/// <param name="propertyID"></param>
		/// <returns></returns>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState value = base.GetPropertyState(propertyID);

			// Only ids the base class reports as None are upgraded; the Normal set here matches
			// the ids added in GetPropertyIDs.
			if (value == DbEntity.PropertyState.None)
			{
				if (propertyID == "Design.PenColor")
				{
					value = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.PenWidth")
				{
					value = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.PenPattern")
				{
					value = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.HatchStyle")
				{
					value = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.Paint")
				{
					value = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.CGColor")
				{
					value = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.HeightSize")
				{
					value = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.Width")
				{
					value = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.Thickness")
				{
					value = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.BottomHeight")
				{
					value = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.BaseFloorName")
				{
					value = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Geometry.BasePoint")
				{
					value = DbEntity.PropertyState.Normal;
				}
			}

			return value;
		}

		#endregion // DefinedEntity

		#region Implement ArchitectureEntity

		/// <summary>
		/// DrawEntityの作成。
		/// </summary>
		/// <param name="drawingSurface">描画面。</param>
		/// <returns>作成したDrawEntity。</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// 描画面での描画要素
			DrawEntity value = this.CreateBasicDrawEntity(drawingSurface);
			if (value == null)
			{
				return value;
			}

			// The local shadows the field, so any changes below apply to a clone, never to the
			// stored cube.
			Primitive primitive = this.primitive;
			bool primitiveDuplicated = false;

			if (this.DrawingsComparison)
			{
				// In drawing comparison a normally painted cube is cloned and switched to
				// PaintFlags.Row; other paint modes are drawn as stored.
				if (primitive.Paint == PaintFlags.Normal)
				{
					// 複製して強制面描画にする
					primitiveDuplicated = true;
					primitive = primitive.Clone();
					primitive.Paint = PaintFlags.Row;
				}
			}

			if (this.CheckMode)
			{
				// Check mode reuses the comparison clone if there is one, so both adjustments land
				// on a single copy.
				if (!primitiveDuplicated)
				{
					// 複製していないときは複製しなおす
					primitive = primitive.Clone();
				}

				System.Drawing.Color displayCheckColor = this.GetDisplayCheckColor();
				primitive.SetPenColor(displayCheckColor);
			}

			primitive.AddDrawItemsToDrawEntity(value, drawingSurface);
			return value;
		}

		/// <summary>
		/// SearchPointsの作成。取っ掛かりとなる点を登録すること。
		/// </summary>
		/// <param name="drawingSurface">描画面。</param>
		/// <returns>作成したSearchPoints。</returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Each point is registered under the same name GetParameter accepts, so a snapped name
			// can be turned back into coordinates.
			SearchPoints value = new SearchPoints();

			#region 点
			{
				Point point = this.CenterPointOfLower;
				value.AddPoint("CenterPointOfLower", point, drawingSurface);
			}

			{
				Point point = this.RightTopPointOfLower;
				value.AddPoint("RightTopPointOfLower", point, drawingSurface);
			}

			{
				Point point = this.RightBottomPointOfLower;
				value.AddPoint("RightBottomPointOfLower", point, drawingSurface);
			}

			{
				Point point = this.LeftTopPointOfLower;
				value.AddPoint("LeftTopPointOfLower", point, drawingSurface);
			}

			{
				Point point = this.LeftBottomPointOfLower;
				value.AddPoint("LeftBottomPointOfLower", point, drawingSurface);
			}

			{
				Point point = this.CenterPointOfUpper;
				value.AddPoint("CenterPointOfUpper", point, drawingSurface);
			}

			{
				Point point = this.RightTopPointOfUpper;
				value.AddPoint("RightTopPointOfUpper", point, drawingSurface);
			}

			{
				Point point = this.RightBottomPointOfUpper;
				value.AddPoint("RightBottomPointOfUpper", point, drawingSurface);
			}

			{
				Point point = this.LeftTopPointOfUpper;
				value.AddPoint("LeftTopPointOfUpper", point, drawingSurface);
			}

			{
				Point point = this.LeftBottomPointOfUpper;
				value.AddPoint("LeftBottomPointOfUpper", point, drawingSurface);
			}

			{
				// Eleven points in all: five per face (centre and four corners) plus the volume
				// centre.
				Point point = this.CenterPoint;
				value.AddPoint("CenterPoint", point, drawingSurface);
			}
			#endregion // 点

			#region 線
			{
				// Each line is built as (p1, p0), the same order the matching get_OnLine method
				// passes to Line.Lerp.
				Point p0 = this.RightTopPointOfUpper;
				Point p1 = this.RightTopPointOfLower;
				Line line = new Line(p1, p0);
				value.AddOnLine("OnLineRightTop", line, drawingSurface);
			}

			{
				Point p0 = this.RightBottomPointOfUpper;
				Point p1 = this.RightBottomPointOfLower;
				Line line = new Line(p1, p0);
				value.AddOnLine("OnLineRightBottom", line, drawingSurface);
			}

			{
				Point p0 = this.LeftTopPointOfUpper;
				Point p1 = this.LeftTopPointOfLower;
				Line line = new Line(p1, p0);
				value.AddOnLine("OnLineLeftTop", line, drawingSurface);
			}

			{
				Point p0 = this.LeftBottomPointOfUpper;
				Point p1 = this.LeftBottomPointOfLower;
				Line line = new Line(p1, p0);
				value.AddOnLine("OnLineLeftBottom", line, drawingSurface);
			}

			{
				Point p0 = this.RightTopPointOfLower;
				Point p1 = this.RightBottomPointOfLower;
				Line line = new Line(p1, p0);
				value.AddOnLine("OnLineRightOfLower", line, drawingSurface);
			}

			{
				Point p0 = this.LeftBottomPointOfLower;
				Point p1 = this.LeftTopPointOfLower;
				Line line = new Line(p1, p0);
				value.AddOnLine("OnLineLeftOfLower", line, drawingSurface);
			}

			{
				Point p0 = this.LeftTopPointOfLower;
				Point p1 = this.RightTopPointOfLower;
				Line line = new Line(p1, p0);
				value.AddOnLine("OnLineTopOfLower", line, drawingSurface);
			}

			{
				Point p0 = this.RightBottomPointOfLower;
				Point p1 = this.LeftBottomPointOfLower;
				Line line = new Line(p1, p0);
				value.AddOnLine("OnLineBottomOfLower", line, drawingSurface);
			}

			{
				Point p0 = this.RightTopPointOfUpper;
				Point p1 = this.RightBottomPointOfUpper;
				Line line = new Line(p1, p0);
				value.AddOnLine("OnLineRightOfUpper", line, drawingSurface);
			}

			{
				Point p0 = this.LeftBottomPointOfUpper;
				Point p1 = this.LeftTopPointOfUpper;
				Line line = new Line(p1, p0);
				value.AddOnLine("OnLineLeftOfUpper", line, drawingSurface);
			}

			{
				Point p0 = this.LeftTopPointOfUpper;
				Point p1 = this.RightTopPointOfUpper;
				Line line = new Line(p1, p0);
				value.AddOnLine("OnLineTopOfUpper", line, drawingSurface);
			}

			{
				Point p0 = this.RightBottomPointOfUpper;
				Point p1 = this.LeftBottomPointOfUpper;
				Line line = new Line(p1, p0);
				value.AddOnLine("OnLineBottomOfUpper", line, drawingSurface);
			}

			#endregion // 線
			return value;
		}

		/// <summary>
		/// 追加機能つきのTrackersを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面。</param>
		/// <returns>作成されたTrackers。</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers value = new Trackers();

			#region 線上垂直ドラッグ
			{
				// Both tracker points are the same edge midpoint; the orientation gives the drag
				// direction, here along YVector for the top edge.
				string name = "TopPointOfLower";
				Point point0 = this.TopPointOfLower;
				Point point1 = this.TopPointOfLower;
				Point orientation = this.YVector;

				Tracker modifyOnAxisTracker = this.CreateModifyOnAxisTracker(drawingSurface, name, point0, point1, orientation);
				value.Add(modifyOnAxisTracker);
			}

			{
				string name = "BottomPointOfLower";
				Point point0 = this.BottomPointOfLower;
				Point point1 = this.BottomPointOfLower;
				// Opposite edges use negated vectors, so each tracker drags outward from its own
				// side.
				Point orientation = this.YVector * -1;

				Tracker modifyOnAxisTracker = this.CreateModifyOnAxisTracker(drawingSurface, name, point0, point1, orientation);
				value.Add(modifyOnAxisTracker);
			}

			{
				string name = "LeftPointOfLower";
				Point point0 = this.LeftPointOfLower;
				Point point1 = this.LeftPointOfLower;
				Point orientation = this.Vector * -1;

				Tracker modifyOnAxisTracker = this.CreateModifyOnAxisTracker(drawingSurface, name, point0, point1, orientation);
				value.Add(modifyOnAxisTracker);
			}

			{
				string name = "RightPointOfLower";
				Point point0 = this.RightPointOfLower;
				Point point1 = this.RightPointOfLower;
				Point orientation = this.Vector;

				Tracker modifyOnAxisTracker = this.CreateModifyOnAxisTracker(drawingSurface, name, point0, point1, orientation);
				value.Add(modifyOnAxisTracker);
			}

			{
				string name = "CenterPointOfUpper";
				Point point0 = this.CenterPointOfUpper;
				Point point1 = this.CenterPointOfUpper;
				// The face-centre trackers drag along the normal, +Normal for the upper face and
				// -Normal for the lower one, and change the thickness in ModifyOnAxis.
				Point orientation = this.Normal;

				Tracker modifyOnAxisTracker = this.CreateModifyOnAxisTracker(drawingSurface, name, point0, point1, orientation);
				value.Add(modifyOnAxisTracker);
			}

			{
				string name = "CenterPointOfLower";
				Point point0 = this.CenterPointOfLower;
				Point point1 = this.CenterPointOfLower;
				Point orientation = this.Normal * -1;

				Tracker modifyOnAxisTracker = this.CreateModifyOnAxisTracker(drawingSurface, name, point0, point1, orientation);
				value.Add(modifyOnAxisTracker);
			}

			#endregion // 線上垂直ドラッグ

			#region 回転
			{
				Point orientation = this.Vector;
				Point normal = this.Normal;

				Point point = this.BasePoint;
				// The rotation tracker sits at the base point, and its angle is taken from the
				// normal and width vector.
				Tracker rotateTracker = this.CreateRotateTracker(drawingSurface, point, this.GetRotateTrackerAngle(normal, orientation, null));
				value.Add(rotateTracker);
			}
			#endregion // 回転

			#region 移動
			{
				Point point = this.BasePoint;
				Tracker moveTracker = this.CreateMoveTracker(drawingSurface, point);
				value.Add(moveTracker);
			}
			#endregion // 移動

			return value;
		}

		/// <summary>
		/// HiddenEntityの作成。
		/// </summary>
		/// <param name="drawingSurface">描画面。</param>
		/// <param name="gap">隠しエンティティに課す隙間。</param>
		/// <returns>作成したHiddenEntity。</returns>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// HiddenEntity作成
			HiddenEntity value = this.CreateBasicHiddenEntity(drawingSurface, gap);
			// A null basic entity is returned as is, with nothing added.
			if (value == null)
			{
				return value;
			}

			primitive.AddHiddenItemsToHiddenEntity(value, drawingSurface);
			return value;
		}

		/// <summary>
		/// ShadingEntityの作成。
		/// </summary>
		/// <param name="shadingDocument">シェーディング文書。</param>
		/// <returns>作成したShadingEntity。</returns>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			// シェーディング要素
			ShadingEntity value = this.CreateBasicShadingEntity(shadingDocument);
			if (value == null)
			{
				return value;
			}

			// Check mode draws with a cloned cube recoloured by GetDisplayCheckColor, leaving the
			// stored CGColor unchanged.
			if (this.CheckMode)
			{
				// 正規 Primitive データを複製
				Primitive primitive = this.primitive.Clone();

				// 同じプリミティブでも独自の色を指定したいとき
				System.Drawing.Color color = this.GetDisplayCheckColor();
				primitive.SetCGColor(color);
				primitive.AddShadingItemsToShadingEntity(value, shadingDocument.Settings);
			}
			else
			{
				primitive.AddShadingItemsToShadingEntity(value, shadingDocument.Settings);
			}
			return value;
		}

		/// <summary>
		/// Boxを取得します。
		/// 特殊な要件を満たしていないので、IBounds.GetBoundingBox()は無効です。
		/// </summary>
		/// <returns></returns>
		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			// Only the centre is set, to BasePoint; all other fields keep whatever new Box() gives
			// them.
			Box value = new Box();
			Point point = this.BasePoint;
			value.Center = point;
			return value;
		}

		/// <summary>
		/// Boxを取得します。
		/// </summary>
		/// <returns></returns>
		public override Box GetBoundingBox()
		{
			// The full extent comes from the cube, unlike the surface overload above.
			Box value = primitive.GetBoundingBox();
			return value;
		}

		/// <summary>
		/// ビューポートのクリップ枠と交差するかを取得します。
		/// </summary>
		/// <param name="viewport">ビューポートまたはビューポート候補。</param>
		/// <returns>交わるときはtrue。</returns>
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			bool value;
			{
				Rectangle rect = new Rectangle();
				{
					// The test rectangle sits halfway through the slab, e.g. thickness 200 moves
					// it 100 along Normal from the lower face centre.
					Point v = this.Normal * this.Thickness * 0.5;
					Point bp = this.BasePoint + v;
					rect.Center = bp;
				}
				{
					Point n = this.Normal;
					rect.Normal = n;
				}
				{
					Point v = this.Vector;
					rect.Vector = v;
				}
				rect.Width = this.Width;
				rect.Height = this.Height;

				// Passes the flag true to ClipBox.Intersects together with a rectangle sized to
				// the ceiling's width and height.
				value = viewport.ClipBox.Intersects(rect, true);
			}

			return value;
		}

		/// <summary>
		/// 交差判定用の法線ベクトルを取得します。
		/// </summary>
		public override Point GetInterferenceNormal()
		{
			Point value = this.Normal;
			return value;
		}

		/// <summary>
		/// 交差判定用の幅方向ベクトルを取得します。
		/// </summary>
		public override Point GetInterferenceVector()
		{
			Point value = this.Vector;
			return value;
		}
		#endregion // Implements

		#region IMove

		/// <summary>
		/// 平行移動させるときのIMoveの実装部です。
		/// </summary>
		/// <param name="arg">平行移動の引数。</param>
		public virtual void Move(MoveArg arg)
		{
			// Backup() comes before the move so the prior state is recorded.
			Backup();

			primitive.Move(arg.MoveVector);
		}

		#endregion // IMove

		#region IRotate

		/// <summary>
		/// 回転させるときのIRotateの実装部です。
		/// </summary>
		/// <param name="arg">回転の引数。</param>
		public virtual void Rotate(RotateArg arg)
		{
			Backup();
			// Moves the base point to the origin, rotates, then moves back. For example, with base
			// (1000,0,0) and 90° about Z, (2000,0,0) becomes (1000,0,0), then (0,1000,0), then
			// (1000,1000,0).
			Point reversePoint = -arg.BasePoint;
			primitive.Move(reversePoint);
			primitive.Rotate(arg.RotateMatrix);
			primitive.Move(arg.BasePoint);
		}

		#endregion // IRotate

		#region IScale

		/// <summary>
		/// 拡大縮小させるときのIScaleの実装部です。
		/// </summary>
		/// <param name="arg">拡大縮小の引数。</param>
		public virtual void Scale(ScaleArg arg)
		{
			Backup();
			// The same move-to-origin, transform, move-back pattern, so scaling is about
			// arg.BasePoint rather than the world origin.
			Point reversePoint = -arg.BasePoint;
			primitive.Move(reversePoint);
			primitive.Scale(arg.Scale);
			primitive.Move(arg.BasePoint);
		}

		#endregion // IScale

		#region IReverse

		/// <summary>
		/// 鏡像反転させるときのIReverseの実装部です。
		/// </summary>
		/// <param name="arg">鏡像反転の引数。</param>
		public virtual void Reverse(ReverseArg arg)
		{
			Backup();
			// Mirroring also uses arg.BasePoint as the fixed centre.
			Point reversePoint = -arg.BasePoint;
			primitive.Move(reversePoint);
			primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitive.Move(arg.BasePoint);
		}

		#endregion // IReverse

		#region IMeasure

		/// <summary>
		/// 平行移動させる動作です。
		/// </summary>
		/// <param name="arg">測定時に渡す情報。</param>
		/// <returns>動いた場合はtrue、動いていない場合はfalse。</returns>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			double tmp = new double();
			string stringValue = null;

			// 同じ頂点を選択されているなら変更しない
			if (arg.BasePointName == arg.MovePointName)
			{
				// Selecting the same point twice returns false before Backup(), so nothing is
				// recorded.
				return false;
			}

			Backup();

			// 移動の基点
			stringValue = null;
			// Both names are resolved through GetParameter, so any name it accepts can be
			// measured, including ratio points on the edges.
			if (!this.GetParameter(arg.BasePointName, ref stringValue))
			{
				return false;
			}

			Point basePoint = Point.Parse(stringValue);

			// 移動先
			if (!this.GetParameter(arg.MovePointName, ref stringValue))
			{
				return false;
			}

			Point movePoint = Point.Parse(stringValue);

			// The axis type is judged against the ceiling's own normal and width vector; X and Y
			// resize the lower rectangle, Z the thickness, and every other type returns false.
			switch (arg.GetAxisType(this.Normal, this.Vector))
			{
				case MeasureArg.AxisTypes.AXIS_X:
				case MeasureArg.AxisTypes.AXIS_Y:
					{
						Rectangle rect = this.primitive.ShapeOfLower;

						if (!arg.MeasureMoveRectangle(ref rect, basePoint, movePoint))
						{
							return false;
						}

						// Width and height go through their setters, so they are rounded before
						// the rectangle's centre becomes the new base point.
						this.Width = rect.Width;
						this.Height = rect.Height;
						this.BasePoint = rect.Center;
						break;
					}
				case MeasureArg.AxisTypes.AXIS_Z:
					{
						Rectangle rect = this.primitive.ShapeOfLower;
						// tmp receives the new thickness measured between the two points.
						bool result = arg.MeasureMoveDepth(rect, ref tmp, basePoint, movePoint, false);

						if (result)
						{
							// 移動先名に「OfLower」が含まれていたら
							string moveSegment = "OfLower";
							if (arg.MovePointLabel.EndsWith(moveSegment))
							{
								// 片側の底面に垂直に伸ばす場合は、反対側から移動させる。
								Point v = this.Normal * (this.Thickness - tmp);
								Point p = this.BasePoint + v;
								this.BasePoint = p;
							}

							this.Thickness = tmp;
						}

						if (result)
						{
							return true;
						}
						break;
					}
				case MeasureArg.AxisTypes.AXIS_YZ:
				case MeasureArg.AxisTypes.AXIS_XZ:
				case MeasureArg.AxisTypes.AXIS_XY:
				case MeasureArg.AxisTypes.AXIS_3D:
				default:
					goto endOfFunc;
			}
			return true;

			endOfFunc:
			return false;
		}

		#endregion // IMeasure

		#region ICreatePrimitiveList

		/// <summary>
		/// PrimitiveListを作成します。
		/// </summary>
		/// <returns>作成されたPrimitiveList。</returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList value = new PrimitiveList();
			// A clone is handed out, not the field, so consumers of the list work on their own
			// cube.
			value.Add(this.primitive.Clone());
			return value;
		}

		#endregion // ICreatePrimitiveList

		#region IModifyOnAxis

		/// <summary>
		/// 線上ドラッグの実体。
		/// </summary>
		/// <param name="arg"></param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// One Backup() covers the whole drag; the branches below are chosen by the tracker
			// name given in CreateTrackers.
			Backup();

			if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
			{
				if (arg.basePointIsCenter)
				{
					// When the drag is relative to the centre, the amount is doubled, since both
					// sides move and the centre stays.
					double m = arg.Value * 2;
					this.Height = Calc.GetAboveMinimumValue(false, this.Height, m);
				}
				else
				{
					double length = arg.Value;
					double height = Calc.GetAboveMinimumValue(false, this.Height, length);
					if (arg.Name == "TopPointOfLower")
					{
						// もとの値から距離を引いたものを、ベクトルの方向で移動します。
						Point v = this.YVector * (this.Height - height) * 0.5;
						Point p = this.BasePoint - v;
						this.BasePoint = p;
					}
					else
					{
						// もとの値から距離を引いたものを、ベクトルの方向の逆で移動します。
						Point v = this.YVector * (this.Height - height) * 0.5;
						Point p = this.BasePoint + v;
						this.BasePoint = p;
					}
					this.Height = height;
				}
			} // 線上垂直ドラッグの上辺 or 下辺
			else if (arg.Name == "LeftPointOfLower" || arg.Name == "RightPointOfLower")
			{
				if (arg.basePointIsCenter)
				{
					double m = arg.Value * 2;
					this.Width = Calc.GetAboveMinimumValue(false, this.Width, m);
				}
				else
				{
					double length = arg.Value;
					double width = Calc.GetAboveMinimumValue(false, this.Width, length);
					if (arg.Name == "RightPointOfLower")
					{
						// もとの値から距離を引いたものを、ベクトルの方向で移動します。
						Point v = this.Vector * (this.Width - width) * 0.5;
						Point p = this.BasePoint - v;
						this.BasePoint = p;
					}
					else
					{
						// もとの値から距離を引いたものを、ベクトルの方向の逆で移動します。
						Point v = this.Vector * (this.Width - width) * 0.5;
						Point p = this.BasePoint + v;
						this.BasePoint = p;
					}
					this.Width = width;
				}
			}
			else if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
			{
				if (arg.basePointIsCenter)
				{
					double length = arg.Value * 2;
					double thickness = Calc.GetAboveMinimumValue(false, this.Thickness, length);
					// Half the thickness change is applied to the base, e.g. 200 becoming 300
					// moves it 50 against Normal, so both faces move outward evenly.
					Point v = this.Normal * (this.Thickness - thickness) * 0.5;
					Point p = this.BasePoint + v;
					this.BasePoint = p;
					this.Thickness = thickness;
				}
				else
				{
					double length = arg.Value;
					double thickness = Calc.GetAboveMinimumValue(false, this.Thickness, length);
					// Dragging the lower face shifts the base by the full change; dragging the
					// upper face changes only the thickness, so the lower face stays.
					if (arg.Name == "CenterPointOfLower")
					{
						// もとの値から距離を引いたものを、ベクトルの方向で移動します。
						Point v = this.Normal * (this.Thickness - thickness);
						Point p = this.BasePoint + v;
						this.BasePoint = p;
					}
					this.Thickness = thickness;
				}
			}
		}

		#endregion // IModifyOnAxis

		#region IRouteInformation

		/// <summary>
		/// 基準点座標を取得します。
		/// </summary>
		/// <param name="connectCenter"></param>
		/// <returns></returns>
		public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
		{
			// Returns BasePoint for either value of connectCenter.
			return this.BasePoint;
		}

		#endregion // IRouteInfomation
	}
}
