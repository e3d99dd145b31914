/*
 * Defines a wall entity whose geometry and drawing style live in one Cube primitive, with only the
 * base floor name stored beside it. The cube's lower rectangle is the footprint: its Width is the
 * breadth along Vector and its Height is the thickness along YVector. The cube's Depth is the
 * extrusion along Normal. Most properties read or write the primitive and call Backup only when a
 * value changes. Point names produced by CreateSearchPoints and CreateTrackers are resolved again
 * by GetParameter, MeasureMove and ModifyOnAxis. Move, rotate, scale and reverse shift the
 * primitive to the operation's base point, apply the change, and shift it back.
 */
namespace ValleLia.Entities.Architecture
{
	using System;
	using System.Collections.Specialized;
	using System.Drawing;
	using ValleLia.Math;
	using ValleLia.Primitives;
	using ValleLia.Drawing;
	using static ValleLia.Application;
	using ValleLia.Databases;
	using ValleLia.Entities;
	using ValleLia.Tools;
	using ValleLia.Shading;
	using Point = ValleLia.Math.Point;
	using Rectangle = ValleLia.Math.Rectangle;
	using Line = ValleLia.Math.Line;
	using StringCollection = System.Collections.Specialized.StringCollection;

	/// <summary>
	/// Wall entity that supports moving, rotating, scaling, reversing, measuring and on-axis
	/// editing by changing its single primitive, and publishes named points, trackers and
	/// parameters built from that primitive.
	/// </summary>
	[Serializable]
	public class Wall : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IRouteInfomation, IBaseFloorName
	{
		/// <summary>
		/// Holds all shape and style data: its lower rectangle is the footprint and its Depth the
		/// extrusion. Copy, Read and Write carry it together with the floor name.
		/// </summary>
		private Cube primitive;
		
		/// <summary>
		/// ç¾åœ¨å‚照中ã®æŽ¢ç´¢è¨­å‚™ã«æ‰€å±žã—ã¦ã„る基本高ã•レベルåç§°
		/// </summary>
		private string baseFloorName;

		public Wall()
		{
			// The primitive is created here and never reassigned, because Copy and Read fill the
			// existing instance. Every delegating property can therefore rely on it being present.
			this.primitive = new Cube();
		}
		
		#region å…¬é–‹ãƒ¡ãƒ³ãƒ

		#region ãƒ—ãƒ­ãƒ‘ティ

		#region åˆ¤æ–­

		/// <summary>
		/// æ³•線ã®å‘ã
		/// </summary>
		/// <value>æ³•線</value>
		public Point Normal 
		{
			get { return this.primitive.ShapeOfLower.Normal; }
			set
			{
				// Normal doubles as the extrusion direction. Depth is measured along it in
				// IntersectsViewportClipBox, ModifyOnAxis and MeasureMove, and the two Z trackers
				// use it. An equal value returns before Backup, so a no-op assignment does not
				// trigger it.
				if (this.primitive.ShapeOfLower.Normal == value)	return;
				this.Backup();
				this.primitive.ShapeOfLower.Normal = value;
			}
		}

		/// <summary>
		/// å‘ã‹ã„ã®å‘ã
		/// </summary>
		/// <value>å‘ã‹ã„</value>
		public Point Vector 
		{
			get { return this.primitive.ShapeOfLower.Vector; }
			set
			{
				// Vector is the width direction. Breadth edits in ModifyOnAxis move BasePoint
				// along it, the left and right trackers use it, and it feeds the rotate tracker's
				// angle.
				if (this.primitive.ShapeOfLower.Vector == value)	return;
				this.Backup();
				this.primitive.ShapeOfLower.Vector = value;
			}
		}

		/// <summary>
		/// Yベクトル
		/// </summary>
		public Point YVector 
		{
			// Read-only. YVector is the thickness direction used by the top and bottom trackers
			// and by ModifyOnAxis, and it becomes the normal of the clip-box test rectangle.
			get { return this.primitive.ShapeOfLower.YVector; }
		}

		#endregion
		#region ãƒ—ãƒªãƒŸãƒ†ã‚£ãƒ–åˆ—挙型

		#region Relayè¨­å®š

		/// <summary>
		/// 中央座標色(0-255)
		/// </summary>
		public override short PenColor
		{
			get	{ return this.primitive.PenColor; }
			set
			{
				// Each style setter follows the same pattern: return when equal, call Backup, then
				// store on the primitive. Only the primitive keeps the value.
				if (this.primitive.PenColor == value)	return;
				this.Backup();
				this.primitive.PenColor = value;
			}
		}

		/// <summary>
		/// 中央座標線幅(-2¨ã¯ã‚«ãƒ¡ãƒ©é ãにより変化)
		/// </summary>
		public override short PenWidth
		{
			get	{ return this.primitive.PenWidth; }
			set
			{
				if (this.primitive.PenWidth == value)	return;
				this.Backup();
				this.primitive.PenWidth = value;
			}
		}

		/// <summary>
		/// 中央座標パターン
		/// </summary>
		public override short PenPattern
		{
			get	{ return this.primitive.PenPattern; }
			set
			{
				if (this.primitive.PenPattern == value)	return;
				this.Backup();
				this.primitive.PenPattern = value;
			}
		}

		/// <summary>
		/// 塗りã¤ã¶ã—スタイル
		/// </summary>
		public override short HatchStyle
		{
			get	{ return this.primitive.HatchStyle; }
			set
			{
				if (this.primitive.HatchStyle == value)	return;
				this.Backup();
				this.primitive.HatchStyle = value;
			}
		}

		/// <summary>
		/// ãƒšã‚¤ãƒ³ãƒˆå±žæ€§
		/// </summary>
		public override PaintFlags Paint
		{
			get { return this.primitive.Paint;}
			set
			{
				// Paint also controls comparison drawing: when it is PaintFlags.None,
				// CreateDrawEntity draws a filled clone instead.
				if (this.primitive.Paint == value)	return;
				this.Backup();
				this.primitive.Paint = value;
			}
		}

		/// <summary>
		/// ãƒ¬ãƒ³ãƒ€ãƒ¼è‰²
		/// </summary>
		public override uint CGColor
		{
			get	{ return this.primitive.CGColor;}
			set
			{
				// CGColor is the colour the shading path reads; check mode replaces it on a clone
				// only, so this stored value is kept.
				if (this.primitive.CGColor == value)	return;
				this.Backup();
				this.primitive.CGColor = value;
			}
		}

		#endregion

		/// <summary>
		/// é«˜ã•ã®åˆè¨ˆ
		/// </summary>
		public double ThicknessOfWall
		{
			// Thickness is the lower rectangle's Height. The getter rounds with Calc.Round, while
			// the setter rounds with Calc.RoundEntity before comparing, so an assignment that
			// rounds to the current value does nothing.
			get	{ return Calc.Round(this.primitive.ShapeOfLower.Height);}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.ShapeOfLower.Height == value)	return;
				this.Backup();
				this.primitive.ShapeOfLower.Height = value;
			}
		}

		public double Depth
		{
			// Depth is stored on the primitive, not on the lower rectangle. It is the extrusion
			// length along Normal that ModifyOnAxis, MeasureMove and the clip-box centre use.
			get	{ return Calc.Round(this.primitive.Depth);}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.Depth == value)	return;
				this.Backup();
				this.primitive.Depth = value;
			}
		}

		/// <summary>
		/// 幅ã®åˆè¨ˆ
		/// </summary>
		public double BreadthOfWall
		{
			// Breadth is the lower rectangle's Width. FormatedSize and the BreadthOfWall parameter
			// both read this getter.
			get	{ return this.primitive.ShapeOfLower.Width; }
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.ShapeOfLower.Width == value)	return;
				this.Backup();
				this.primitive.ShapeOfLower.Width = value;
			}
		}

		/// <summary>
		/// 下ã‹ã‚‰ã®é–“éš”
		/// </summary>
		public double IntervalFromBottom
		{
			get
			{
				// The footprint centre's raw Z is converted by the floor-height setting relative
				// to BaseFloorName. Changing the floor name therefore changes this value without
				// moving the wall.
				double dataHeight = this.primitive.ShapeOfLower.Center.Z;
				return this.FloorHeightSetting.GetReviceHeightFromFloor(dataHeight, this.BaseFloorName);
			}
			set
			{
				// The setter calls Backup even when the value is unchanged. It then shifts the raw
				// Z by the difference between the requested and current interval: for example,
				// current 300 and requested 500 give a distance of 200, raising Center.Z by 200.
				value = Calc.RoundEntity(value);
				this.Backup();
				
				// èœçª“ãªã„å ´åˆã¯ã¾ãšãƒ‡ãƒ¼ã‚¿ã¨åŸºæº–床ã®è·é›¢ã‚’è¨ˆç®—ã™ã‚‹
				double distance = value - this.IntervalFromBottom ;
				this.primitive.ShapeOfLower.Center.Z = this.primitive.ShapeOfLower.Center.Z + distance;
			}
		}

		/// <summary>
		/// åŸºæœ¬é«˜ã•ãƒ¬ãƒ™ãƒ«åç§°ï¼ˆæ‰€å±žè¨­å‚™ã®åŸºæœ¬é«˜ã•ãƒ¬ãƒ™ãƒ«åç§°ãŒè¨­å®šã•ã‚Œã¦ã„ない時ã®ã¿è¨­å®šã™ã‚‹ï¼‰
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				// A non-empty stored name wins. Otherwise the name is looked up from BasePoint.Z
				// through GetReviceHeight on every read. Neither the computed name nor the revice
				// value is written back, so Write still saves the empty stored value.
				string result = this.baseFloorName ;
				if (String.IsNullOrEmpty(result))
				{
					// æœªè¨­å®šã®å ´åˆã¯ã€è¨ˆç®—ã—ã¦è¨­å®šã™ã‚‹
					Point position = this.BasePoint ;
					double revice = 0 ;
					this.FloorHeightSetting.GetReviceHeight(position.Z, ref result, ref revice);
				}
				return result ;
			}
			set
			{
				// Assigning null or an empty string makes the getter compute the name again on the
				// next read.
				if (this.baseFloorName == value)	return ;
				
				this.Backup();

				// è¨­å‚™ã«æ‰€å±žã—ã¦ã„ã‚‹å ´åˆã¯ã€æ‰€å±žè¨­å‚™ã®åŸºæº–床高ã•ã§å›ºå®šã™ã‚‹ãƒ—ãƒ­ãƒ‘ãƒ†ã‚£ãªã®ã§ã€ä½•もã—ãªã„ã€‚
				this.baseFloorName = value ;
			}
		}

		#endregion

		#region jã‡è½ç‚¹

		/// <summary>
		/// 基本ä½ç½® (底é¢ã®ä¸­å¤®)
		/// </summary>
		public override Point BasePoint
		{
			// BasePoint is the footprint centre itself. CenterPointOfLower, CenterPointOfUpper,
			// ModifyOnAxis and MeasureMove all reposition the wall through this setter.
			get	{ return this.primitive.ShapeOfLower.Center; }

			set
			{
				if (this.primitive.ShapeOfLower.Center == value)	return;
				this.Backup();
				this.primitive.ShapeOfLower.Center = value;
			}
		}

		/// <summary>
		/// 中央点 
		/// </summary>
		public Point CenterPoint
		{
			get
			{
				Rectangle lower = this.primitive.ShapeOfLower;
				Rectangle upper = this.primitive.ShapeOfUpper;
				// Midpoint of the two face centres; for example, lower centre Z 0 and upper centre
				// Z 3000 give Z 1500.
				return (lower.Center + upper.Center) / 2D;
			}
		}

		#endregion

		#region jã‡è½ç‚¹ï¼ˆ5ç‚¹ï¼‰

		/// <summary>
		/// ä¸‹é¢å·¦上ä½ç½®
		/// </summary>
		public Point LeftBottomPointOfLower
		{
			// Corner indices on both faces: get_Edge(0) is right-top, 1 left-top, 2 left-bottom
			// and 3 right-bottom. The upper-face properties below use the same index-to-name
			// mapping.
			get { return this.primitive.ShapeOfLower.get_Edge(2);}
		}
		
		/// <summary>
		/// ä¸‹é¢å·¦ä¸‹ä½ç½®
		/// </summary>
		public Point LeftTopPointOfLower
		{
			get { return this.primitive.ShapeOfLower.get_Edge(1);}
		}
		
		/// <summary>
		/// ä¸‹é¢å³上ä½ç½®
		/// </summary>
		public Point RightBottomPointOfLower
		{
			get { return this.primitive.ShapeOfLower.get_Edge(3);}
		}
		
		/// <summary>
		/// ä¸‹é¢å³ä¸‹ä½ç½®
		/// </summary>
		public Point RightTopPointOfLower
		{
			get { return this.primitive.ShapeOfLower.get_Edge(0);}
		}
		
		/// <summary>
		/// ä¸‹é¢ä¸­å¤®ä½ç½®
		/// </summary>
		public Point CenterPointOfLower
		{
			get
			{
				return this.primitive.ShapeOfLower.Center;
			}
			set
			{
				// Because BasePoint is this same centre, adding the difference amounts to
				// assigning value directly. The IsNear check ignores tiny moves, and the BasePoint
				// setter may call Backup a second time.
				if (this.CenterPointOfLower.IsNear(value))	return;

				this.Backup();

				Point vector = value - this.CenterPointOfLower;
				Point position = this.BasePoint + vector;
				this.BasePoint = position;
			}
		}
		
		#endregion
		#region jã‡è½ç‚¹ï¼ˆä¸Šé¢5ç‚¹ï¼‰

		/// <summary>
		/// ä¸Šé¢å·¦上ä½ç½®
		/// </summary>
		public Point LeftBottomPointOfUpper
		{
			get
			{
				Rectangle upper = this.primitive.ShapeOfUpper;
				return upper.get_Edge(2);
			}
		}
		
		/// <summary>
		/// ä¸Šé¢å·¦ä¸‹ä½ç½®
		/// </summary>
		public Point LeftTopPointOfUpper
		{
			get
			{
				Rectangle upper = this.primitive.ShapeOfUpper;
				return upper.get_Edge(1);
			}
		}
		
		/// <summary>
		/// ä¸Šé¢å³ä¸‹ä½ç½®
		/// </summary>
		public Point RightBottomPointOfUpper
		{
			get
			{
				Rectangle upper = this.primitive.ShapeOfUpper;
				return upper.get_Edge(3);
			}
		}
		
		/// <summary>
		/// ä¸Šé¢å³ä¸Šä½ç½®
		/// </summary>
		public Point RightTopPointOfUpper
		{
			get
			{
				Rectangle upper = this.primitive.ShapeOfUpper;
				return upper.get_Edge(0);
			}
		}
		
		/// <summary>
		/// 上é¢ä¸­å¤®ä½ç½®
		/// </summary>
		public Point CenterPointOfUpper
		{
			get
			{
				Rectangle upper = this.primitive.ShapeOfUpper;
				return upper.Center;
			}
			set
			{
				if (this.CenterPointOfUpper.IsNear(value))	return;

				this.Backup();

				// Setting the upper centre translates the wall rather than changing Depth. The
				// offset from the current upper centre is added to BasePoint; for example, upper
				// centre (0,0,3000) set to (100,0,3000) moves BasePoint by (100,0,0).
				Point vector = value - this.CenterPointOfUpper;
				Point position = this.BasePoint + vector;
				this.BasePoint = position;
			}
		}
		
		#endregion

		#region zã±çŽ¹

		/// <summary>
		/// å³é¢ä¸­å¤®ä½ç½®
		/// </summary>
		public Point RightPointOfLower
		{
			get
			{
				// Edge-line indices: 0 top, 1 left, 2 bottom, 3 right. Each property returns the
				// middle of that edge, and the lower-face names are the tracker keys that
				// ModifyOnAxis switches on.
				Line line = this.primitive.ShapeOfLower.get_EdgeLine(3);
				return line.Middle;
			}
		}

		/// <summary>
		/// ä¸Šé¢ä¸­å¤®ä½ç½®
		/// </summary>
		public Point TopPointOfLower
		{
			get
			{
				Line line = this.primitive.ShapeOfLower.get_EdgeLine(0);
				return line.Middle;
			}
		}

		/// <summary>
		/// å·¦é¢ä¸­å¤®ä½ç½®
		/// </summary>
		public Point LeftPointOfLower
		{
			get
			{
				Line line = this.primitive.ShapeOfLower.get_EdgeLine(1);
				return line.Middle;
			}
		}

		/// <summary>
		/// ä¸‹é¢ä¸­å¤®ä½ç½®
		/// </summary>
		public Point BottomPointOfLower
		{
			get
			{
				Line line = this.primitive.ShapeOfLower.get_EdgeLine(2);
				return line.Middle;
			}
		}

		/// <summary>
		/// 上é¢å³å´ä¸­å¤®ä½ç½®
		/// </summary>
		public Point RightPointOfUpper
		{
			get
			{
				// The same edge indices on the upper face. No tracker or GetParameter branch
				// refers to these midpoints.
				Line line = this.primitive.ShapeOfUpper.get_EdgeLine(3);
				return line.Middle;
			}
		}

		/// <summary>
		/// 上é¢ä¸Šå´ä¸­å¤®ä½ç½®
		/// </summary>
		public Point TopPointOfUpper
		{
			get
			{
				Line line = this.primitive.ShapeOfUpper.get_EdgeLine(0);
				return line.Middle;
			}
		}

		/// <summary>
		/// 上é¢å·¦å´ä¸­å¤®ä½ç½®
		/// </summary>
		public Point LeftPointOfUpper
		{
			get
			{
				Line line = this.primitive.ShapeOfUpper.get_EdgeLine(1);
				return line.Middle;
			}
		}

		/// <summary>
		/// 上é¢ä¸‹å´ä¸­å¤®ä½ç½®
		/// </summary>
		public Point BottomPointOfUpper
		{
			get
			{
				Line line = this.primitive.ShapeOfUpper.get_EdgeLine(2);
				return line.Middle;
			}
		}
		
		#endregion
		#region sÏ”‘ã©çŽ¹

		/// <summary>
		/// 下é¢ã®ç§»å‹•点用
		/// </summary>
		/// <param name="interpolater">ã€0-1:å·¦ã€1 - *:ä¸Šå´ã€0 -(-1):右ã€0:ä¸‹ã€‘</param>
		public Point get_OnLineTopOfLowerPoint(double interpolater)
		{
			// Interpolates along the lower top edge, with the right-top corner as the start and
			// the left-top corner as the end. The same start and end form the OnLineTopOfLower
			// search line, and GetParameter reads interpolater from the brackets of the parameter
			// name.
			Point left = this.LeftTopPointOfLower;
			return Line.Lerp(this.RightTopPointOfLower, left, interpolater);
		}

		/// <param name="interpolater">ã€0-1:ä¸‹ã€1 - *:å³å´ã€0 -(-1):左ã€0:上å´ã€‘</param>
		public Point get_OnLineLeftOfLowerPoint(double interpolater)
		{
			Point bottom = this.LeftBottomPointOfLower;
			return Line.Lerp(this.LeftTopPointOfLower, bottom, interpolater);
		}

		/// <param name="interpolater">ã€0-1:ä¸Šã€1 - *:å·¦ã€0 -(-1):å³ã€0:下】</param>
		public Point get_OnLineBottomOfLowerPoint(double interpolater)
		{
			Point right = this.RightBottomPointOfLower;
			return Line.Lerp(this.LeftBottomPointOfLower, right, interpolater);
		}

		/// <param name="interpolater">ã€0-1:右ã€1 - *:ä¸‹å´ã€0 -(-1):上ã€0:左】</param>
		public Point get_OnLineRightOfLowerPoint(double interpolater)
		{
			Point top = this.RightTopPointOfLower;
			return Line.Lerp(this.RightBottomPointOfLower, top, interpolater);
		}

		#endregion
		#region sÏ”‘ã©çŽ¹ï¼ˆä¸Šé¢ï¼‰

		/// <summary>
		/// 下é¢ã®ç§»å‹•点用
		/// </summary>
		/// <param name="interpolater">ã€0-1:å·¦ã€1 - *:ä¸Šå´ã€0 -(-1):右ã€0:ä¸‹ã€‘</param>
		public Point get_OnLineTopOfUpperPoint(double interpolater)
		{
			// The upper-face methods use the same start and end corners as the lower-face ones,
			// taken from the upper rectangle.
			Point left = this.LeftTopPointOfUpper;
			return Line.Lerp(this.RightTopPointOfUpper, left, interpolater);
		}

		/// <param name="interpolater">ã€0-1:ä¸‹ã€1 - *:å³å´ã€0 -(-1):左ã€0:上å´ã€‘</param>
		public Point get_OnLineLeftOfUpperPoint(double interpolater)
		{
			Point bottom = this.LeftBottomPointOfUpper;
			return Line.Lerp(this.LeftTopPointOfUpper, bottom, interpolater);
		}

		/// <param name="interpolater">ã€0-1:ä¸Šã€1 - *:å·¦ã€0 -(-1):å³ã€0:下】</param>
		public Point get_OnLineBottomOfUpperPoint(double interpolater)
		{
			Point right = this.RightBottomPointOfUpper;
			return Line.Lerp(this.LeftBottomPointOfUpper, right, interpolater);
		}

		/// <param name="interpolater">ã€0-1:右ã€1 - *:ä¸‹å´ã€0 -(-1):上ã€0:左】</param>
		public Point get_OnLineRightOfUpperPoint(double interpolater)
		{
			Point top = this.RightTopPointOfUpper;
			return Line.Lerp(this.RightBottomPointOfUpper, top, interpolater);
		}

		#endregion

		#region draw pointsï¼ˆä¸Šä¸‹4ç‚¹ï¼ˆå††ï¼‰ï¼‰

		/// <summary>
		/// AåŸŸç”¨a‰¹è‰²ç‚¹
		/// </summary>
		/// <param name="interpolater">ã€0-1:ä¸Šã€1 - *:å·¦ã€0 -(-1):å³ã€0:下】</param>
		public Point get_OnLineLeftBottomPoint(double interpolater)
		{
			// The vertical-edge methods run from a lower corner to the matching upper corner, in
			// the same direction as the OnLineLeftBottom, OnLineLeftTop, OnLineRightBottom and
			// OnLineRightTop search lines.
			Point bottom = this.LeftBottomPointOfUpper;
			return Line.Lerp(this.LeftBottomPointOfLower, bottom, interpolater);
		}

		/// <summary>
		/// BåŸŸç”¨a‰¹è‰²ç‚¹
		/// </summary>
		/// <param name="interpolater">ã€0-1:左ã€1 - *:上ã€0 −(-1):ä¸‹ã€0:右ã€‘</param>
		public Point get_OnLineLeftTopPoint(double interpolater)
		{
			Point top = this.LeftTopPointOfUpper;
			return Line.Lerp(this.LeftTopPointOfLower, top, interpolater);
		}

		/// <summary>
		/// CåŸŸç”¨a‰¹è‰²ç‚¹
		/// </summary>
		/// <param name="interpolater">ã€0-1:下ã€1 - *:右ã€0 −(-1):左ã€0:ä¸Šã€‘</param>
		public Point get_OnLineRightBottomPoint(double interpolater)
		{
			Point bottom = this.RightBottomPointOfUpper;
			return Line.Lerp(this.RightBottomPointOfLower, bottom, interpolater);
		}

		/// <summary>
		/// Dé ˜åŸŸç”¨a‹¹è‰²ç‚¹
		/// </summary>
		/// <param name="interpolater">ã€0-1:右ã€1 - *:下ã€0 −(-1):ä¸Šã€0:左ã€‘</param>
		[System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
		public Point this[double interpolater]
		{
			// IndexerName sets the name this indexer is exposed under to other .NET languages. C#
			// code, including GetParameter's OnLineRightTop branch, reaches it as
			// this[interpolater].
			get
			{
				Point top = this.RightTopPointOfUpper;
				return Line.Lerp(this.RightTopPointOfLower, top, interpolater);
			}
		}
		
		#endregion

		#region ãƒ•ã‚©ãƒ¼ãƒžãƒƒãƒˆæ–‡å­—åˆ—

		public string FormatedSize
		{
			get	
			{
				// BreadthOfWall formatted with the current culture's default double format. It is
				// read-only in the property window and is returned under both format-string names
				// in GetParameter.
				double value = this.BreadthOfWall;
				return value.ToString();
			}
		}

		#endregion

		#endregion
		#region ãƒ¡ã‚½ãƒƒãƒ‰
		#region ãƒ—ãƒ­ãƒ‘ティ

		/// <summary>
		/// エンティティ種別文字列
		/// </summary>
		/// <value>該当ã™ã‚‹å€¤ã¯ã€ï¼£ï¼¡ï¼¤ï¼§ï¼¥ï¼®ã‚’å‚ç…§ã®ã“ã¨ã€‚</value>
		public override string EntityType
		{
			// Fixed type identifier shared by every Wall instance.
			get { return "Architecture.Wall.Wall";}
		}

		#endregion
		#region ãƒ„ãƒ¼ãƒ«ãƒãƒƒãƒ—ãƒ¡ãƒƒã‚»ãƒ¼ã‚¸

		public override string ToolTipMessage
		{
			get	
			{
				// Builds the floor name followed by a signed height. The mm suffix is stripped,
				// and + is prepended only when the number is zero or positive, because negative
				// text already carries its sign; for example, 1F and 250mm give 1F+250, and -100mm
				// gives 1F-100.
				string result = this.GetPropertyText(Application.PropertyInfos["Route.BaseFloorName"]);
				
				string messageHeight = this.GetPropertyText(Application.PropertyInfos["Route.BottomHeight"]);
				string remove = "mm";
				string height = messageHeight.Replace(remove, "");
				if (StringConvert.ToDouble(height) >= 0)
				{
					result += "+" + height;
				}
				else
				{
					result += height;
				}
				
				return result;
			}
		}

		#endregion

		#region è¤‡å†™

		/// <summary>
		/// 対象物をコピーã™ã‚‹ã€‚
		/// </summary>
		/// <returns>ã‚³ãƒ”ãƒ¼ã—ãŸå€¤</returns>

		public override DbEntity Clone()
		{
			Wall result = new Wall();
			// Clone relies entirely on Copy, so any field added to Wall must be copied there to
			// survive cloning.
			result.Copy(this);
			return result;
		}
		
		public override void Copy(DbEntity sourceEntity)
		{
			// Base state is copied first. The primitive and floor name are copied only when the
			// source is a Wall, so any other DbEntity contributes base state only. Copy never
			// calls Backup.
			base.Copy (sourceEntity);

			Wall source = sourceEntity as Wall;
			if (source != null)
			{
				this.primitive.Copy(source.primitive);
				this.baseFloorName = source.baseFloorName ;
			}
		}

		#endregion
	
		#region ä¿å­˜ã¨èª­è¾¼ã¿

		public override void Read(DictionaryReader reader)
		{
			base.Read (reader);

			// Read and Write must keep the same order and keys: base data, then the primitive with
			// an empty name argument, then BaseFloorName.
			this.primitive.Read(reader, "");
			
			reader.ReadString("BaseFloorName", ref this.baseFloorName);
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write (writer);

			this.primitive.Write(writer, "");
			
			writer.WriteString("BaseFloorName", this.baseFloorName);
		}
		#endregion

		#region ãƒ‘ラメータ設定用

		#region è¨­å®š

		public override bool GetParameter(string name, ref string value)
		{
			// The base class answers first. Most branches compare paramName, the result of
			// GetParameterName, while the OnLine branches also take a number from the brackets of
			// the full name.
			if (base.GetParameter (name, ref value))	return true;

			string paramName = StringConvert.GetParameterName(name);

			//--------------------------------------------
			// ç‰¹æ®Šé …ç›®
			//--------------------------------------------
			if (paramName == "Normal")
			{
				value = this.Normal.ToString();
			}
			else if (paramName == "Vector")	// ã‹ã„ã®å‘ãï¼ˆzå›žã®å›žè»¢è§’)
			{
				value = this.Vector.ToString();
			}
			else if (paramName == "YVector")	// Yベクトル
			{
				value = this.YVector.ToString();
			}
			else if (paramName == "PenColor")	// ペンã®è‰²
			{
				short penColor = this.PenColor ;
				value = penColor.ToString();
			}
			else if (paramName == "PenWidth")	// ペンã®å¤ªã•
			{
				short penWidth = this.PenWidth ;
				value = penWidth.ToString();
			}
			else if (paramName == "PenPattern")	// ペンã®ç¨®é¡ž
			{
				short penPattern = this.PenPattern ;
				value = penPattern.ToString();
			}
			else if (paramName == "HatchStyle")	// fillå¡—ã‚Šã¤ã¶ã—スタイル
			{
				short hatchStyle = this.HatchStyle ;
				value = hatchStyle.ToString();
			}
			else if (paramName == "Paint")		// fillè‰²å“ã€å½±ã®è‰²ãªã©
			{
				// Paint is cast to int and back to PaintFlags, so value holds the enum's ToString
				// text, which SetParameter parses with ToEnum.
				int paint = (int)this.Paint;
				value = ((PaintFlags)paint).ToString();
			}
			else if (paramName == "CGColor")	// åæ˜ å…‰ã®è‰²ï¼ˆRGBã®ãŸã‚ã¤ã‘ãŸåå‰ï¼‰
			{
				uint cgColor = this.CGColor ;
				value = cgColor.ToString();
			}
			else if (paramName == "ThicknessOfWall")
			{
				double thicknessWall = this.ThicknessOfWall ;
				value = thicknessWall.ToString();
			}
			else if (paramName == "Depth")
			{
				double depth = this.Depth ;
				value = depth.ToString();
			}
			else if (paramName == "BreadthOfWall")
			{
				double breadthWall = this.BreadthOfWall ;
				value = breadthWall.ToString();
			}
			else if (paramName == "BottomHeight")
			{
				// Heights are rounded with RoundEntity. The _Meter form multiplies by 0.001, so
				// 2500 becomes 2.5.
				double height = Calc.RoundEntity(this.IntervalFromBottom);
				value = height.ToString();
			}
			else if (paramName == "BottomHeight_Meter")
			{
				double height = Calc.RoundEntity(this.IntervalFromBottom) * 0.001;
				value = height.ToString();
			}
			else if (paramName == "BaseFloorName")
			{
				value = this.BaseFloorName;
			}
			else if (paramName == "BasePoint")	// jã‡è½ç‚¹
			{
				Point point = this.BasePoint ;
				value = point.ToString();
			}
			else if (paramName == "CenterPoint")	// jã‡è½ç‚¹ï¼ˆ4点•½ï¼‰
			{
				Point point = this.CenterPoint ;
				value = point.ToString();
			}
			else if (name == "OldFormatedSize")	// ãƒ•ã‚©ãƒ¼ãƒžãƒƒãƒˆæ–‡å­—列(旧バージョン)
			{
				// Both format-string branches compare the full name, not paramName, and both
				// return the same FormatedSize text.
				value = this.FormatedSize;
			}
			else if (name == "FormatedSize")	// ãƒ•ã‚©ãƒ¼ãƒžãƒƒãƒˆæ–‡å­—列
			{
				value = this.FormatedSize;
			}
			else if (paramName == "CenterPointOfLower")
			{
				Point point = this.CenterPointOfLower ;
				value = point.ToString();
			}
			else if (paramName == "LeftBottomPointOfLower")
			{
				Point point = this.LeftBottomPointOfLower ;
				value = point.ToString();
			}
			else if (paramName == "LeftTopPointOfLower")
			{
				Point point = this.LeftTopPointOfLower ;
				value = point.ToString();
			}
			else if (paramName == "RightBottomPointOfLower")
			{
				Point point = this.RightBottomPointOfLower ;
				value = point.ToString();
			}
			else if (paramName == "RightTopPointOfLower")
			{
				Point point = this.RightTopPointOfLower ;
				value = point.ToString();
			}
			else if (paramName == "CenterPointOfUpper")
			{
				Point point = this.CenterPointOfUpper ;
				value = point.ToString();
			}
			else if (paramName == "LeftBottomPointOfUpper")
			{
				Point point = this.LeftBottomPointOfUpper ;
				value = point.ToString();
			}
			else if (paramName == "LeftTopPointOfUpper")
			{
				Point point = this.LeftTopPointOfUpper ;
				value = point.ToString();
			}
			else if (paramName == "RightBottomPointOfUpper")
			{
				Point point = this.RightBottomPointOfUpper ;
				value = point.ToString();
			}
			else if (paramName == "RightTopPointOfUpper")
			{
				Point point = this.RightTopPointOfUpper ;
				value = point.ToString();
			}
			else
			{
				// Names not matched above reach this point. The bracketed number in the name, with
				// 0 passed as the default, becomes the interpolater for the OnLine methods.
				double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);
				
				if (paramName == "OnLineTopOfLower")
				{
					Point point = this.get_OnLineTopOfLowerPoint(interpolater);
					value = point.ToString();
				}
				else if (paramName == "OnLineLeftOfLower")
				{
					Point point = this.get_OnLineLeftOfLowerPoint(interpolater);
					value = point.ToString();
				}
				else if (paramName == "OnLineBottomOfLower")
				{
					Point point = this.get_OnLineBottomOfLowerPoint(interpolater);
					value = point.ToString();
				}
				else if (paramName == "OnLineRightOfLower")
				{
					Point point = this.get_OnLineRightOfLowerPoint(interpolater);
					value = point.ToString();
				}
				else if (paramName == "OnLineTopOfUpper")
				{
					Point point = this.get_OnLineTopOfUpperPoint(interpolater);
					value = point.ToString();
				}
				else if (paramName == "OnLineLeftOfUpper")
				{
					Point point = this.get_OnLineLeftOfUpperPoint(interpolater);
					value = point.ToString();
				}
				else if (paramName == "OnLineBottomOfUpper")
				{
					Point point = this.get_OnLineBottomOfUpperPoint(interpolater);
					value = point.ToString();
				}
				else if (paramName == "OnLineRightOfUpper")
				{
					Point point = this.get_OnLineRightOfUpperPoint(interpolater);
					value = point.ToString();
				}
				else if (paramName == "OnLineLeftBottom")
				{
					Point point = this.get_OnLineLeftBottomPoint(interpolater);
					value = point.ToString();
				}
				else if (paramName == "OnLineLeftTop")
				{
					Point point = this.get_OnLineLeftTopPoint(interpolater);
					value = point.ToString();
				}
				else if (paramName == "OnLineRightBottom")
				{
					Point point = this.get_OnLineRightBottomPoint(interpolater);
					value = point.ToString();
				}
				else if (paramName == "OnLineRightTop")
				{
					Point point = this[interpolater];
					value = point.ToString();
				}
				else
				{
					// Unknown names return false, which makes callers such as MeasureMove stop.
					return false ;
				}
			}
			return true ;
		}
		
		#endregion
		#region æ›´æ–°

		public override bool SetParameter(string name, string value)
		{
			// Unlike GetParameter, names are compared exactly as given, with no GetParameterName
			// step. Only the names listed here can be set, so YVector, CenterPoint, the corners
			// and the OnLine points are read-only. Each branch goes through the property setter,
			// so rounding, equality checks and Backup apply where that setter has them.
			if (base.SetParameter (name, value))	return true;

			//--------------------------------------------
			// ç‰¹æ®Šé …ç›®
			//--------------------------------------------
			if (name == "Normal")	// æ³•ç·š
			{
				Point data = Point.Parse(value);
				this.Normal = data ;
			}
			else if (name == "Vector")	// ã‹ã„ã®å‘ãï¼ˆzå›žã®å›žè»¢è§’)
			{
				Point data = Point.Parse(value);
				this.Vector = data ;
			}
			else if (name == "PenColor")	// ペンã®è‰²
			{
				this.PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")	// ペンã®å¤ªã•
			{
				this.PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")	// ペンã®ç¨®é¡ž
			{
				this.PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyle")	// fillå¡—ã‚Šã¤ã¶ã—スタイル
			{
				this.HatchStyle = StringConvert.ToInt16(value);
			}
			else if (name == "Paint")	// fillè‰²å“ã€å½±ã®è‰²ãªã©
			{
				this.Paint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")	// åæ˜ å…‰ã®è‰²ï¼ˆRGBã®ãŸã‚ã¤ã‘ãŸåå‰ï¼‰
			{
				this.CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "ThicknessOfWall")
			{
				this.ThicknessOfWall = StringConvert.ToDouble(value);
			}
			else if (name == "Depth")
			{
				this.Depth = StringConvert.ToDouble(value);
			}
			else if (name == "BreadthOfWall")
			{
				this.BreadthOfWall = StringConvert.ToDouble(value);
			}
			else if (name == "BottomHeight")
			{
				// BottomHeight sets the interval above the base floor, not the raw Z.
				// BottomHeight_Meter has no branch here.
				this.IntervalFromBottom = StringConvert.ToDouble(value);
			}
			else if (name == "BaseFloorName")
			{
				this.BaseFloorName = value;
			}
			else if (name == "BasePoint")	// 基本ä½ç½®
			{
				Point basePoint = Point.Parse(value) ;
				this.BasePoint = basePoint ;
			}
			else if (name == "CenterPointOfLower")
			{
				Point basePoint = Point.Parse(value) ;
				this.CenterPointOfLower = basePoint ;
			}
			else if (name == "CenterPointOfUpper")
			{
				Point basePoint = Point.Parse(value) ;
				this.CenterPointOfUpper = basePoint ;
			}
			else
			{
				return false ;
			}
			
			return true ;
		}
		
		#endregion
		#region å€¤ãƒã‚§ãƒƒã‚«ãƒ¼

		public override bool CheckParameters(StringCollection errs)
		{
			// All three checks run even after one fails, so errs collects every message, and errs
			// may be null when only the result is wanted. Thickness, depth and breadth each need
			// at least 0.01.
			bool result = true ;

			if (this.ThicknessOfWall < 0.01)
			{
				result = false ;
				if (errs != null)	errs.Add("厚みに0以下の数値は指定できません");
			}

			if (Depth < 0.01)
			{
				result = false ;
				if (errs != null)	errs.Add("高さに0以下の数値は指定できません");
			}

			if (this.BreadthOfWall < 0.01)
			{
				result = false ;
				if (errs != null)	errs.Add("壁幅に0以下の数値は指定できません");
			}
			
			return result ;
		}
		
		#endregion
		#region ãƒ‘ラメータã®ãƒªãƒ³ã‚«ãƒ¼è¨­å®š

		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Extends the base list. Unlike GetPropertyIDs, it links the lower and upper centres
			// rather than BasePoint.
			StringCollection result = base.GetParameterNamesOfParameterLink();
			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyle");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");
			result.Add("Route.ThicknessOfWall");
			result.Add("Route.Depth");
			result.Add("Route.BreadthOfWall");
			result.Add("Route.BottomHeight");
			result.Add("Route.BaseFloorName");
			
			result.Add("Geometry.CenterPointOfLower");
			result.Add("Geometry.CenterPointOfUpper");
			result.Add("FormatedString.FormatedSize");
					
			return result;
		}

		#endregion
		#region ãƒ—ãƒ­ãƒ‘ティウィンドウ用

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Each ID added here has a matching branch in GetPropertyState, which raises it from
			// None.
			StringCollection result = base.GetPropertyIDs(arg);
			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyle");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");
			result.Add("Route.ThicknessOfWall");
			result.Add("Route.Depth");
			result.Add("Route.BreadthOfWall");
			result.Add("Route.BottomHeight");
			result.Add("Route.BaseFloorName");

			result.Add("Geometry.BasePoint");
			result.Add("FormatedString.FormatedSize");
			
			return result;
		}

		#endregion
		#region ãƒ—ãƒ­ãƒ‘ティウィンドウ用

		public override PropertyState GetPropertyState(string propertyID)
		{
			PropertyState result = base.GetPropertyState (propertyID);

			// Only properties the base leaves at None are raised to Normal. FormatedSize is made ReadOnly.
			if (result == PropertyState.None)
			{
				if (propertyID == "Design.PenColor")
				{
					result = PropertyState.Normal;
				}
				else if (propertyID == "Design.PenWidth")
				{
					result = PropertyState.Normal;
				}
				else if (propertyID == "Design.PenPattern")
				{
					result = PropertyState.Normal;
				}
				else if (propertyID == "Design.HatchStyle")
				{
					result = PropertyState.Normal;
				}
				else if (propertyID == "Design.Paint")
				{
					result = PropertyState.Normal;
				}
				else if (propertyID == "Design.CGColor")
				{
					result = PropertyState.Normal;
				}
				else if (propertyID == "Route.ThicknessOfWall")
				{
					result = PropertyState.Normal;
				}
				else if (propertyID == "Route.Depth")
				{
					result = PropertyState.Normal;
				}
				else if (propertyID == "Route.BreadthOfWall")
				{
					result = PropertyState.Normal;
				}
				else if (propertyID == "Route.BottomHeight")
				{
					result = PropertyState.Normal;
				}
				else if (propertyID == "Route.BaseFloorName")
				{
					result = PropertyState.Normal;
				}
				else if (propertyID == "Geometry.BasePoint")
				{
					result = PropertyState.Normal;
				}
				else if (propertyID == "FormatedString.FormatedSize")
				{
					result = PropertyState.ReadOnly;
				}
			}
			return result;
		}

		#endregion
		#region æç”»

		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			ValleLia.Drawing.DrawEntity result = base.CreateBasicDrawEntity(drawingSurface);
			// A null base draw entity means nothing is drawn and the primitive is not touched.
			if (result == null)	return null;

			// æç”»ã‚’è¡Œã†ãƒ—ãƒªãƒŸãƒ†ã‚£ãƒ–を選択する
			Primitive drawPrimitive = this.primitive ;

			// æ¯”較図æç”»ãƒ¢ãƒ¼ãƒ‰ã§ä¸Šé¢é–‰æ–¹å½¢çŠ¶ãŒæœªç™»éŒ²ã®å ´åˆã¯ã€ç«‹ä½“ã‚’ã¤ã¶ã—ã¦æç”»ã™ã‚‹
			bool isFilled = false ;
			// In comparison mode an unpainted wall is drawn filled. A clone gets
			// PaintFlags.Enable, so the stored primitive keeps None.
			if (this.DrawingsComparison && drawPrimitive.Paint == PaintFlags.None)
			{
				isFilled= true ;
				drawPrimitive = drawPrimitive.Clone();
				drawPrimitive.Paint = PaintFlags.Enable ;
			}

			// ãƒã‚§ãƒƒã‚¯æ™‚ã¯ã‚¯ãƒ­ãƒ¼ãƒ³ã‚’ã¤ã¶ã—ã¦ã€è¡¨ç¤ºä¸­ã®è‰²ã§è¡¨ç¤ºã™ã‚‹
			if (this.CheckMode)
			{
				if (isFilled == false)	drawPrimitive = drawPrimitive.Clone();	// ã¤ã¶ã—ãŒæ—¢ã«è¡Œã‚れた場åˆã¯å†è¤‡å†™ã¯è¡Œã‚ãªã„

				// 色を指定
				Color color = this.GetDisplayCheckColor();
				// Check mode recolours the pen on a clone only. When comparison mode has already
				// cloned, the same clone carries both the fill and the check colour.
				drawPrimitive.SetPenColor(color);
			}

			// é¸æŠžã•れãŸãƒ—ãƒªãƒŸãƒ†ã‚£ãƒ–を描画
			drawPrimitive.AddDrawItemsToDrawEntity(result, drawingSurface);
			
			return result;
		}

		#endregion
		#region æŽ¢ç´¢ç”¨ã®ãƒã‚¤ãƒ³ãƒˆç™»éŒ²

		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Registers eleven named points and twelve edge lines. Their names are the strings
			// GetParameter resolves, so a name taken from here can be passed back to it, as
			// MeasureMove does with its point names.
			SearchPoints result = new SearchPoints() ;

			//--------------------------------------------
			// åº§æ¨™ç‚¹
			//--------------------------------------------
			result.AddPoint("CenterPointOfLower", this.CenterPointOfLower, drawingSurface);
			result.AddPoint("RightTopPointOfLower", this.RightTopPointOfLower, drawingSurface);
			result.AddPoint("RightBottomPointOfLower", this.RightBottomPointOfLower, drawingSurface);
			result.AddPoint("LeftTopPointOfLower", this.LeftTopPointOfLower, drawingSurface);
			result.AddPoint("LeftBottomPointOfLower", this.LeftBottomPointOfLower, drawingSurface);
			result.AddPoint("CenterPointOfUpper", this.CenterPointOfUpper, drawingSurface);
			result.AddPoint("RightTopPointOfUpper", this.RightTopPointOfUpper, drawingSurface);
			result.AddPoint("RightBottomPointOfUpper", this.RightBottomPointOfUpper, drawingSurface);
			result.AddPoint("LeftTopPointOfUpper", this.LeftTopPointOfUpper, drawingSurface);
			result.AddPoint("LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, drawingSurface);
			result.AddPoint("CenterPoint", this.CenterPoint, drawingSurface);

			//--------------------------------------------
			// ç·š
			//--------------------------------------------
			Point point1, point2 ;
			Line line ;

			point1 = this.RightTopPointOfUpper ;
			point2 = this.RightTopPointOfLower ;
			// Each Line runs from point2 to point1, giving the same start and end as the Lerp call
			// in the OnLine method of the same name. The vertical edges run upward from the lower
			// corner.
			line = new Line(point2, point1);
			result.AddOnLine("OnLineRightTop", line, drawingSurface);

			point1 = this.RightBottomPointOfUpper ;
			point2 = this.RightBottomPointOfLower ;
			line = new Line(point2, point1);
			result.AddOnLine("OnLineRightBottom", line, drawingSurface);

			point1 = this.LeftTopPointOfUpper ;
			point2 = this.LeftTopPointOfLower ;
			line = new Line(point2, point1);
			result.AddOnLine("OnLineLeftTop", line, drawingSurface);

			point1 = this.LeftBottomPointOfUpper ;
			point2 = this.LeftBottomPointOfLower ;
			line = new Line(point2, point1);
			result.AddOnLine("OnLineLeftBottom", line, drawingSurface);

			point1 = this.RightTopPointOfLower;
			point2 = this.RightBottomPointOfLower ;
			line = new Line(point2, point1);
			result.AddOnLine("OnLineRightOfLower", line, drawingSurface);

			point1 = this.LeftBottomPointOfLower ;
			point2 = this.LeftTopPointOfLower ;
			line = new Line(point2, point1);
			result.AddOnLine("OnLineLeftOfLower", line, drawingSurface);

			point1 = this.LeftTopPointOfLower ;
			point2 = this.RightTopPointOfLower ;
			line = new Line(point2, point1);
			result.AddOnLine("OnLineTopOfLower", line, drawingSurface);

			point1 = this.RightBottomPointOfLower ;
			point2 = this.LeftBottomPointOfLower ;
			line = new Line(point2, point1);
			result.AddOnLine("OnLineBottomOfLower", line, drawingSurface);

			point1 = this.RightTopPointOfUpper ;
			point2 = this.RightBottomPointOfUpper ;
			line = new Line(point2, point1);
			result.AddOnLine("OnLineRightOfUpper", line, drawingSurface);

			point1 = this.LeftBottomPointOfUpper ;
			point2 = this.LeftTopPointOfUpper ;
			line = new Line(point2, point1);
			result.AddOnLine("OnLineLeftOfUpper", line, drawingSurface);

			point1 = this.LeftTopPointOfUpper ;
			point2 = this.RightTopPointOfUpper ;
			line = new Line(point2, point1);
			result.AddOnLine("OnLineTopOfUpper", line, drawingSurface);

			point1 = this.RightBottomPointOfUpper ;
			point2 = this.LeftBottomPointOfUpper ;
			line = new Line(point2, point1);
			result.AddOnLine("OnLineBottomOfUpper", line, drawingSurface);
			
			return result ;
		}

		#endregion
		#region ãƒˆãƒ©ãƒƒã‚«ãƒ¼

		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers result = new Trackers();
			Tracker tracker;

			Point basePoint, toPoint, vector;

			// x ã®è§’åº¦  
			//		しãŸé¢ æ‰‹å‰
			toPoint = this.TopPointOfLower ;
			vector = this.YVector;
			// Each axis tracker uses its handle point as both anchor and position, with a
			// direction pointing out of that side: +YVector top, -YVector bottom, -Vector left,
			// +Vector right, +Normal upper centre, -Normal lower centre. The names are the keys
			// ModifyOnAxis switches on.
			tracker = this.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", toPoint, toPoint , vector);
			result.Add(tracker);

			// -x ã®è§’åº¦
			//		下é¢ å¥¥å´
			vector = this.YVector * -1D ;
			toPoint = this.BottomPointOfLower ;
			tracker = this.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", toPoint, toPoint, vector);
			result.Add(tracker);

			// -y ã®è§’åº¦
			//		å·¦ã®é¢ å·¦å´
			vector = this.Vector * -1D ;
			toPoint = this.LeftPointOfLower ;
			tracker = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", toPoint, toPoint, vector);
			result.Add(tracker);

			// y ã®è§’åº¦
			//		å³ã®é¢ æ‰‹å‰
			vector = this.Vector;
			toPoint = this.RightPointOfLower ;
			tracker = this.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", toPoint, toPoint, vector);
			result.Add(tracker);

			// z ã®è§’åº¦
			//		上é¢ æ‰‹å‰
			vector = this.Normal ;
			toPoint = this.CenterPointOfUpper ;
			tracker = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", toPoint, toPoint, vector);
			result.Add(tracker);

			// -z ã®è§’åº¦
			//		下é¢ æ‰‹å‰
			vector = this.Normal * -1D ;
			toPoint = this.CenterPointOfLower;
			tracker = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", toPoint, toPoint, vector);
			result.Add(tracker);

			// å¤‰å½¢å›žè»¢
			basePoint = this.BasePoint;
			toPoint = this.Normal ;
			vector = this.Vector ;
			// After the six axis handles come a rotate tracker at BasePoint, whose angle the base
			// class derives from Normal and Vector, and a move tracker at BasePoint.
			tracker = this.CreateRotateTracker(drawingSurface, basePoint, base.GetRotateTrackerAngle(toPoint, vector, null));
			result.Add(tracker);

			// ç§»å‹•
			basePoint = this.BasePoint;
			tracker = this.CreateMoveTracker(drawingSurface, basePoint);
			result.Add(tracker);
			
			return result ;
		}

		#endregion

		#region éš ã‚Œç·šèµ·ç”Ÿ

		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			HiddenEntity result = base.CreateBasicHiddenEntity(drawingSurface, gap);
			if (result == null)	return null;

			// Hidden-line data comes straight from the stored primitive; neither check mode nor
			// comparison mode is applied here.
			this.primitive.AddHiddenItemsToHiddenEntity(result, drawingSurface);

			return result;
		}
		
		#endregion
		#region ã‚·ã‚§ãƒ¼ãƒ‡ã‚£ãƒ³ã‚°èµ·ç”Ÿ

		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity result = base.CreateBasicShadingEntity(shadingDocument);
			if (result == null)	return null;

			// ãƒã‚§ãƒƒã‚¯ãƒ¢ãƒ¼ãƒ‰ã®æ™‚ã¯è¡¨ç¤ºç”¨ã®è‰²ã‚’è¨­å®š
			if (this.CheckMode)
			{
				Color displayColor = this.GetDisplayCheckColor();
				// Check mode shades a clone whose CGColor is set to the check colour, so the
				// stored render colour is kept.
				Primitive copyPrimitive = this.primitive.Clone() ;
				copyPrimitive.SetCGColor(displayColor);
				copyPrimitive.AddShadingItemsToShadingEntity(result, (ShadingCreateSettings)shadingDocument.Settings);
			}
			else
			{
				this.primitive.AddShadingItemsToShadingEntity(result, (ShadingCreateSettings)shadingDocument.Settings);
			}
			
			return result;
		}
		
		#endregion

		#region è¨ˆç®—é–¢ä¿‚
		#region iå˜ä¸€ãƒ»ç°¡æ˜“ã‚¯ãƒ©ã‚¹ï¼‰

		/// <summary>
		/// ç°¡æ˜“çš„ãªå¤–å½¢åˆ¤å®šç”¨ã®çŸ©å½¢å½¢çŠ¶
		/// </summary>
		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			Point point ;
			// Only Center is set, to BasePoint; the rest of the Box keeps whatever new Box() gives
			// it. The parameterless overload below is the one that returns the primitive's extent.
			Box result = new Box();

			// BasePoint ã‚’ä¸­å¤®ã¨ã™ã‚‹ã€‚
			point = this.BasePoint ;
			result.Center = point ;
			
			return result ;
		}

		#endregion
		#region h[ãƒ—リミティブ利用範囲

		/// <summary>
		/// å¤–形判定用ã®ç«‹æ–¹ä½“
		/// </summary>
		public override Box GetBoundingBox()
		{
			// The full extent comes from the primitive.
			Box result = this.primitive.GetBoundingBox();
			
			return result ;
		}
		
		#endregion
		#region ãƒ“ãƒ¥ãƒ¼ãƒã‚¤ãƒ³ãƒˆã®ã‚¯ãƒªãƒƒãƒ—ボックス内ç”¨ã®åˆ¤å®šç”¨

		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			bool result;

			Point vector, point, direction;
			Rectangle testRectangle = new Rectangle();

			// ã‚µãƒ¼ãƒã‚¨ãƒªã‚¢ã®ä¸­å¿ƒä½ç½®
			vector = this.Normal * this.Depth * 0.5D;
			// Tests a single mid-depth rectangle centred half the Depth along Normal from
			// BasePoint, sized by BreadthOfWall and Depth, with YVector as its normal. For
			// example, BasePoint (0,0,0), Normal (0,0,1) and Depth 3000 centre it at (0,0,1500).
			// Thickness is not part of the test.
			point = this.BasePoint + vector;
			testRectangle.Center = point;

			// å‘ã‹ã„を抽出(法ç·ã«ç›´äº¤ã™ã‚‹Yベクトルã¨å‘ã‹ã„)
			direction = this.YVector;
			testRectangle.Normal = direction;
			direction = this.Vector;
			testRectangle.Vector = direction;
			
			// åŽšã¿ä»¥å¤–ã‚’指定
			testRectangle.Width = this.BreadthOfWall;
			testRectangle.Height = this.Depth;
			result = viewport.ClipBox.Intersects(testRectangle, true);
			
			return result;
		}

		#endregion
		#region õæ¸‰æŽƒãƒã‚¤ãƒ³ãƒˆ

		public override Point GetInterferenceNormal()
		{
			// Interference uses the extrusion direction and the width direction as the wall's
			// axes.
			return this.Normal ;
		}

		public override Point GetInterferenceVector()
		{
			return this.Vector ;
		}

		#endregion
		#region ç§»å‹•

		public virtual void Move(MoveArg arg)
		{
			this.Backup();

			// Only the primitive moves. A stored floor name stays as it is, while a computed
			// BaseFloorName is looked up again from the new Z.
			this.primitive.Move(arg.MoveVector);
		}

		#endregion
		#region å›žè»¢

		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();

			// ä¸€æ—¦中å¿ç‚¹ã¾ã§ç§»å‹•
			Point offset = -arg.BasePoint ;
			// The three steps make the matrix act about arg.BasePoint rather than the coordinate
			// origin; removing either Move would change the pivot. Scale and Reverse below use the
			// same three steps.
			this.primitive.Move(offset);
			// 回転
			this.primitive.Rotate(arg.RotateMatrix);
			// ç§»å‹•
			this.primitive.Move(arg.BasePoint);
		}

		#endregion
		#region æ‹¡ç¸®

		public virtual void Scale(ScaleArg arg)
		{
			this.Backup();

			// ä¸€æ—¦中å¿ç‚¹ã¾ã§ç§»å‹•
			Point offset = - arg.BasePoint ;
			// Scaling about arg.BasePoint: with a base point of (1000,0,0) and a uniform factor of
			// 2, a point at (1500,0,0) shifts to (500,0,0), scales to (1000,0,0) and shifts back
			// to (2000,0,0).
			this.primitive.Move(offset);
			// æ‹¡ç¸®
			this.primitive.Scale(arg.Scale);
			// ç§»å‹•
			this.primitive.Move(arg.BasePoint);
		}

		#endregion
		#region å¤‰å½¢å›žè»¢

		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();

			// ä¸€æ—¦中å¿ç‚¹ã¾ã§ç§»å‹•
			Point offset = - arg.BasePoint ;
			// The reversal flags are applied with arg.BasePoint at the origin, so the mirroring is
			// taken about that point.
			this.primitive.Move(offset);
			// æ‹¡ç¸®
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			// ç§»å‹•
			this.primitive.Move(arg.BasePoint);
		}

		#endregion

		#region ã‚µã‚¤ã‚ºç§»å‹•

		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Identical base and move names return false before Backup. Every later false return
			// happens after Backup has already run.
			if (arg.BasePointName == arg.MovePointName)	return false ;
			this.Backup();
			
			//--------------------------------------------
			// ãƒ‘ラメータ値
			//--------------------------------------------
			double dimension = 0;
			string parameter = null;

			// åŸºæº–ç‚¹ã®æŠ½å‡ºï¼ˆåŸºæœ¬ã¯ãƒ†ãƒ³ãƒ—ラリ点ã¨è¦ªæƒ…報が渡ã•ã‚Œã¦ã„ã‚‹ç‚¹ï¼‰ï¼ˆåŸºæº–ç‚¹æ–¹å½•^ç‚¹ï¼‰
			parameter = null;
			// Both ends are read back through GetParameter by name, so any name it accepts,
			// including bracketed OnLine positions, can be a measurement end. The parameter
			// variable is reused as the ref buffer for both calls.
			if (this.GetParameter(arg.BasePointName, ref parameter) == false)	return false ;
			Point basePoint = Point.Parse(parameter);

			// ç§»å‹•ç‚¹ã®æŠ½å‡ºï¼ˆç§»å‹•ç‚¹æ–¹å½•^ç‚¹ï¼‰
			if (this.GetParameter(arg.MovePointName, ref parameter) == false)	return false ;
			Point movePoint = Point.Parse(parameter);

			// ç”¨é€”ã«å¿œã˜ã¦ä½œæˆã—ã¦ã„ãんだ
			switch (arg.GetAxisType(this.Normal, this.Vector))
			{
			case MeasureArg.AxisTypes.AXIS_X:
			case MeasureArg.AxisTypes.AXIS_Y:
				Rectangle lower = this.primitive.ShapeOfLower ;
				// X and Y measurements let MeasureMoveRectangle edit the footprint rectangle taken
				// from the primitive. Width, thickness and centre are then written back through
				// the property setters, which round and call Backup.
				if (arg.MeasureMoveRectangle(ref lower, basePoint, movePoint) == false)	return false ;
				this.BreadthOfWall = lower.Width ;
				this.ThicknessOfWall = lower.Height ;
				this.BasePoint = lower.Center ;
				return true ;
			
			case MeasureArg.AxisTypes.AXIS_Z:	
				Rectangle test = this.primitive.ShapeOfLower ;
				if (arg.MeasureMoveDepth(test, ref dimension, basePoint, movePoint, false))
				{
					// When the moved point is on the lower face, BasePoint shifts along Normal by
					// the depth change so the upper face stays put; for example, Depth 3000
					// measured to 2500 moves BasePoint 500 along Normal. The offset uses the old
					// Depth, so it must come before Depth is assigned.
					if (arg.MovePointLabel.EndsWith("OfLower"))
					{
						Point offset = this.Normal * (this.Depth - dimension) ;
						Point position = this.BasePoint + offset ;
						this.BasePoint = position ;
					}
					this.Depth = dimension ;
				}
				return true ;
						
			default:
				return false ;
			}
		}

		#endregion

		#region ICreatePrimitiveList ãƒ¡ãƒ³ãƒ
	
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList result = new PrimitiveList() ;
			// The list holds a clone from Primitive.Clone rather than the field itself.
			result.Add(this.primitive.Clone()) ;
			return result ;
		}

		#endregion

		#region ç§»å‹•å‡¦ç†

		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			this.Backup();
			
			double height, depth, breadth ;
			Point vector, position ;
			
			if ((arg.Name == "TopPointOfLower") || (arg.Name == "BottomPointOfLower"))
			{
				// The top and bottom edge handles change thickness. In centre mode the drag value
				// is doubled and applied to both sides, so BasePoint, the footprint centre, stays
				// where it is.
				if (arg.basePointIsCenter)
				{
					height = arg.Value * 2D ;
					this.ThicknessOfWall = Calc.GetAboveMinimumValue(false, this.ThicknessOfWall, height);
				}
				else
				{
					height = arg.Value ;
					breadth = Calc.GetAboveMinimumValue(false, this.ThicknessOfWall, height);
					if (arg.Name == "TopPointOfLower")
					{
						// In the one-sided edit, BasePoint shifts by half the change so the
						// opposite edge stays fixed; for example, thickness 200 reduced to 150
						// from the top edge moves BasePoint 25 against YVector. The shift uses the
						// old thickness, so it must come before the assignment.
						vector = this.YVector * ((this.ThicknessOfWall - breadth)*0.5);
						position = this.BasePoint - vector;
						this.BasePoint = position;
					}
					else
					{
						vector = this.YVector * ((this.ThicknessOfWall - breadth)*0.5);
						position = this.BasePoint + vector;
						this.BasePoint = position;
					}
					this.ThicknessOfWall = breadth ;
				}
			}
			else if ((arg.Name == "RightPointOfLower") || (arg.Name == "LeftPointOfLower"))
			{
				if (arg.basePointIsCenter)
				{
					breadth = arg.Value * 2D ;
					this.BreadthOfWall = Calc.GetAboveMinimumValue(false, this.BreadthOfWall, breadth);
				}
				else
				{
					breadth = arg.Value ;
					breadth = Calc.GetAboveMinimumValue(false, this.BreadthOfWall, breadth);
					if (arg.Name == "RightPointOfLower")
					{
						// The same rule applies to breadth along Vector: the right edge subtracts
						// half the change and the left edge adds it, keeping the other edge in
						// place. For example, 1000 reduced to 800 from the right moves BasePoint
						// 100 against Vector.
						vector = this.Vector * ((this.BreadthOfWall - breadth) / 2);
						position = this.BasePoint - vector;
						this.BasePoint = position;
					}
					else
					{
						vector = this.Vector * ((this.BreadthOfWall - breadth) / 2);
						position = this.BasePoint + vector;
						this.BasePoint = position;
					}
					this.BreadthOfWall = breadth ;
				}
			}
			else if ((arg.Name == "CenterPointOfUpper") || (arg.Name == "CenterPointOfLower"))
			{
				if (arg.basePointIsCenter)
				{
					depth = arg.Value * 2D ;
					depth = Calc.GetAboveMinimumValue(false, this.Depth, depth);
					// A centre-mode depth change keeps the mid-depth point fixed by moving
					// BasePoint half the change along Normal. For example, 3000 reduced to 2000
					// moves it 500 along Normal, so the middle stays at 1500.
					vector = this.Normal * ((this.Depth - depth) / 2);
					position = this.BasePoint + vector;
					this.BasePoint = position;
					this.Depth = depth;
				}
				else
				{
					depth = arg.Value ;
					depth = Calc.GetAboveMinimumValue(false, this.Depth, depth);
					if (arg.Name == "CenterPointOfLower")
					{
						// Dragging the lower centre keeps the upper face in place by moving
						// BasePoint the full change along Normal; dragging the upper centre only
						// changes Depth. Names outside all branches still call Backup but change
						// nothing.
						vector = this.Normal * (this.Depth - depth);
						position = this.BasePoint + vector;
						this.BasePoint = position;
					}
					this.Depth = depth;
				}
			}
		}

		#endregion

		#region ãƒ«ãƒ¼ãƒˆæƒ…å ±

		public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
		{
			// Returns the footprint centre whether or not connectCenter is set.
			return this.BasePoint;
		}
		#endregion

		#endregion
		#endregion
		#endregion
		#endregion
	}
}
