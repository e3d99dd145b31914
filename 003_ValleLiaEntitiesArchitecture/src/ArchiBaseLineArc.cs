/*
 * Models an arc-shaped base line with balloons at its ends. Geometry and style are stored once on
 * the entity. The visible angles, balloon sizes and offsets, text layout and hidden spans live in
 * ShapeSetting records keyed by viewport ID, with key 0 acting as the default. Each per-viewport
 * getter falls back to the key 0 record unless the viewport's record has its ManualedPoint or
 * ManualedSize flag set for that group, and the per-viewport setters first make the viewport's
 * record exist and call Backup before writing. At draw time GetDrawShape and GetDrawFloating turn
 * these settings into Arc values, possibly trimmed to the viewport or paper frame, which then feed
 * GetPrimitive, CreateSearchPoints and CreateTrackers. Edits arrive through ModifyAngle,
 * ModifyOffset, the move, rotate, scale and reverse handlers and the string-based GetParameter and
 * SetParameter, while Read and Write persist everything under dotted keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Text;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using PointF = System.Drawing.PointF;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;
using Circle = ValleLia.Math.Circle;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// スケールなどで表示
	/// ※弧でのスケールデータは(真円・回転していない)楕円の場合に別途求める必要あり
	/// </summary>
	[Serializable]
	public class ArchiBaseLineArc : Entity, IMove, IRotate, IScale, IReverse, IModifyRadiusOfCircle, IMeasure
	{
		/// <summary>
		/// Plane, Lean and VerticalLean take the implicit values 0, 1 and 2, and Normal is pinned
		/// to 3. get_TextType only ever yields the first three, deriving them from the TextLean and
		/// TextVertical flag bits of a ShapeSetting.
		/// </summary>
		public enum TextTypes
		{
			Plane,
			Lean,
			VerticalLean,
			Normal = 3,
		}

		/// <summary>
		/// The key 0 record is created up front because every per-viewport getter falls back to it,
		/// and several members (DefaultHideAreaList, get_DefaultShowBalloon1 and its siblings,
		/// ReplacedEntityID) index it without a null check. The tentative list is created here
		/// because it is marked NonSerialized and Write does not save it.
		/// </summary>
		public ArchiBaseLineArc()
		{
			this.shapeSettings = new Dictionary<uint, ShapeSetting>();
			this.shapeSettings[0] = new ShapeSetting();
			this.tentativeViewportIDs = new List<uint>();
		}

		/// <summary>
		/// Entity
		/// </summary>
		/// <value></value>
		public override string EntityType => "Architecture.ArchiBaseLineArc.ArchiBaseLineArc";

		/// <summary>
		/// Entity
		/// </summary>
		/// <value></value>
		public override bool NotFit => true;

		/// <summary>
		/// Shared pen style used for every viewport. Each of these simple setters compares first
		/// and calls Backup only when the value actually changes, and always before the field is
		/// overwritten, so assigning the same value again records nothing. The same compare,
		/// Backup, assign order repeats for every stored property below.
		/// </summary>
		private Int16 penColor;
		/// <summary>
		/// Entity
		/// </summary>
		/// <value></value>
		public override Int16 PenColor
		{
			get
			{
				return this.penColor;
			}
			set
			{
				if (this.penColor != value)
				{
					Backup();
					this.penColor = value;
				}
			}
		}

		private Int16 penWidth;
		/// <summary>
		/// Entity
		/// </summary>
		/// <value></value>
		public override Int16 PenWidth
		{
			get
			{
				return this.penWidth;
			}
			set
			{
				if (this.penWidth != value)
				{
					Backup();
					this.penWidth = value;
				}
			}
		}

		private Int16 penPattern;
		/// <summary>
		/// Entity
		/// </summary>
		/// <value></value>
		public override Int16 PenPattern
		{
			get
			{
				return this.penPattern;
			}
			set
			{
				if (this.penPattern != value)
				{
					Backup();
					this.penPattern = value;
				}
			}
		}

		private uint cgColor;
		/// <summary>
		/// Entity
		/// </summary>
		/// <value></value>
		public override uint CGColor
		{
			get
			{
				return this.cgColor;
			}
			set
			{
				if (this.cgColor != value)
				{
					Backup();
					this.cgColor = value;
				}
			}
		}

		/// <summary>
		/// Stored as Point2D, so the getter hands back Z = 0 and the setter drops the incoming Z.
		/// For example, setting (10, 20, 5) stores (10, 20) and reads back (10, 20, 0). Move,
		/// Rotate, Scale and Reverse likewise write only X and Y.
		/// </summary>
		private Point2D basePoint;
		/// <summary>
		/// Entity
		/// </summary>
		/// <value></value>
		public override Point BasePoint
		{
			get
			{
				// GC.KeepAlive only keeps this object reachable up to this point. It does not
				// affect the returned value, and the same call recurs throughout the class.
				Point p = new Point(this.basePoint.X, this.basePoint.Y, 0);
				GC.KeepAlive(this);
				return p;
			}
			set
			{
				Point2D p = new Point2D(value.X, value.Y);
				if (this.basePoint == p)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				this.basePoint = p;
			}
		}

		/// <summary>
		/// Reference direction of the arc. Every Arc built in this class takes it as Arc.Vector, so
		/// all StartAngle values are measured from it. The setter does not normalize it; Reverse
		/// reduces it to an XY unit vector, while Rotate only multiplies it by the rotation matrix.
		/// </summary>
		Point2D vector;
		/// <summary>
		/// Entity
		/// </summary>
		/// <value></value>
		public Point Vector
		{
			get
			{
				Point p = new Point(this.vector.X, this.vector.Y, 0);
				GC.KeepAlive(this);
				return p;
			}
			set
			{
				Point2D p = new Point2D(value.X, value.Y);
				if (this.vector == p)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				this.vector = p;
			}
		}

		/// <summary>
		/// Entity
		/// </summary>
		/// <value></value>
		public Point Normal
		{
			// Not stored: the arc always lies in a plane whose normal is the Z axis. IsDrawShape
			// and IsDrawFloating decide visibility from the Z component of this normal after the
			// surface transform.
			get
			{
				Point p = Point.ZVector;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// A single radius shared by all viewports. The balloon and floating lengths are turned
		/// into degrees by dividing by Radius * scale * 2π / 360, and CheckParameters rejects a
		/// radius of 0 or less.
		/// </summary>
		private double radius;
		public double Radius
		{
			get
			{
				return this.radius;
			}
			set
			{
				if (this.radius != value)
				{
					Backup();
					this.radius = value;
				}
			}
		}

		/// <summary>
		/// Label of the base line. It is copied into the primitive and appears in every search
		/// point caption built by CreateSearchPoints. Two entities must share it for
		/// IsNearShapeForOverlapEntity to treat them as overlapping.
		/// </summary>
		private string baseLineName;
		public string BaseLineName
		{
			get
			{
				return this.baseLineName;
			}
			set
			{
				if (this.baseLineName == value)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				this.baseLineName = value;
			}
		}

		/// <summary>
		/// The font, bold, italic, text color and balloon color and width fields below are shared
		/// by all viewports. Text size, magnification, spacing and orientation live per viewport in
		/// ShapeSetting instead.
		/// </summary>
		private string textFamilyName;
		public string TextFamilyName
		{
			get
			{
				return this.textFamilyName;
			}
			set
			{
				if (this.textFamilyName == value)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				this.textFamilyName = value;
			}
		}

		private bool textItalic;
		public bool TextItalic
		{
			get
			{
				return this.textItalic;
			}
			set
			{
				if (this.textItalic != value)
				{
					Backup();
					this.textItalic = value;
				}
			}
		}
		private bool textBold;
		public bool TextBold
		{
			get
			{
				return this.textBold;
			}
			set
			{
				if (this.textBold != value)
				{
					Backup();
					this.textBold = value;
				}
			}
		}
		private Int16 textColor;
		public Int16 TextColor
		{
			get
			{
				return this.textColor;
			}
			set
			{
				if (this.textColor != value)
				{
					Backup();
					this.textColor = value;
				}
			}
		}
		private Int16 balloonColor;
		public Int16 BalloonColor
		{
			get
			{
				return this.balloonColor;
			}
			set
			{
				if (this.balloonColor != value)
				{
					Backup();
					this.balloonColor = value;
				}
			}
		}
		private Int16 balloonWidth;
		public Int16 BalloonWidth
		{
			get
			{
				return this.balloonWidth;
			}
			set
			{
				if (this.balloonWidth != value)
				{
					Backup();
					this.balloonWidth = value;
				}
			}
		}

		//shapeSettings

		private Dictionary<uint, ShapeSetting> shapeSettings;

		/// <summary>
		/// A viewport has its own settings exactly when shapeSettings holds an entry for its ID.
		/// This test ignores the ManualedPoint and ManualedSize flags inside the entry.
		/// </summary>
		private bool get_Manualed(uint viewportID)
		{
			bool b = this.shapeSettings.ContainsKey(viewportID);
			GC.KeepAlive(this);
			return b;
		}
		/// <summary>
		/// Turning the entry on for viewport 0 installs a fresh ShapeSetting with constructor
		/// defaults. Any other viewport receives a copy of the current key 0 record, hide areas
		/// included, so it starts out looking exactly like the default. Turning the entry off
		/// removes it, so the getters fall back to key 0 again. Nothing happens, and Backup is not
		/// called, when the entry is already in the requested state.
		/// </summary>
		private void set_Manualed(uint viewportID, bool value)
		{
			if (get_Manualed(viewportID) != value)
			{
				Backup();
				if (value)
				{
					if (viewportID == 0)
					{
						this.shapeSettings[0] = new ShapeSetting();
					}
					else
					{
						ShapeSetting shape = this[0];
						ShapeSetting cloneShape = new ShapeSetting();
						cloneShape.Copy(shape);
						this.shapeSettings[viewportID] = cloneShape;
					}
				}
				else
				{
					this.shapeSettings.Remove(viewportID);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Lookup returns null for a viewport without its own entry, so callers must either check
		/// or first call one of the set_Manualed methods. Assignment calls Backup and stores a new
		/// ShapeSetting filled through Copy, so the caller's object is never stored and later
		/// changes to it do not reach this entity.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Shape")]
		private ShapeSetting this[uint viewportID]
		{
			get
			{
				ShapeSetting shape = null;
				if (this.shapeSettings.TryGetValue(viewportID, out shape))
				{
					GC.KeepAlive(this);
					return shape;
				}
				return null;
			}

			set
			{
				Backup();
				ShapeSetting cloneShape = new ShapeSetting();
				cloneShape.Copy(value);
				this.shapeSettings[viewportID] = cloneShape;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Returns false for a viewport without an entry, even though such a viewport then shows
		/// the default angles.
		/// </summary>
		public bool get_ManualedPoint(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return false;
			}
			bool b = shape.ManualedPoint;
			GC.KeepAlive(this);
			return b;
		}
		/// <summary>
		/// Creating the entry first (a clone of key 0 for nonzero IDs) guarantees that the
		/// following lookup is not null. The flag then decides whether this entry's own StartAngle
		/// and SweepAngle are used instead of key 0's.
		/// </summary>
		public void set_ManualedPoint(uint viewportID, bool value)
		{
			if (!get_Manualed(viewportID))
			{
				set_Manualed(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.ManualedPoint == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			shape.ManualedPoint = value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Angle group rule: a nonzero viewport uses its own StartAngle only when it has an entry
		/// whose ManualedPoint flag is set; otherwise it uses DefaultStartAngle, which re-enters
		/// this method with 0. Viewport 0 always reads its own record, so the key 0 entry is a
		/// precondition for every fallback.
		/// </summary>
		public double get_StartAngle(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultStartAngle;
			}
			if (viewportID != 0 && !shape.ManualedPoint)
			{
				GC.KeepAlive(this);
				return DefaultStartAngle;
			}
			double a = Angle.Revise360(shape.StartAngle);
			GC.KeepAlive(this);
			return a;
		}
		/// <summary>
		/// The value is rounded, and the angle group is switched to manual for this viewport,
		/// before comparing. The end angle is captured before StartAngle changes and written back
		/// through set_EndAngle, so moving the start keeps the end fixed. With start 30 and sweep
		/// 60 (end 90), setting the start to 50 leaves the end at 90 and the sweep becomes 40.
		/// </summary>
		public void set_StartAngle(uint viewportID, double value)
		{
			value = Calc.RoundEntity(value);
			if (!get_ManualedPoint(viewportID))
			{
				set_ManualedPoint(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.StartAngle != value)
			{
				Backup();
				// Despite its name, this local holds the end angle, read while the old start is
				// still in place.
				double sweep = get_EndAngle(viewportID);
				shape.StartAngle = Angle.Revise(value);
				set_EndAngle(viewportID, sweep);
				// Hidden spans are rechecked against the new angle range, which can shift a span
				// by 360 (see UpdateHideArea).
				UpdateHideArea(viewportID);
			}
		}

		/// <summary>
		/// Same fallback rule as get_StartAngle. The stored sweep is returned exactly as
		/// set_SweepAngle wrote it, with no further wrapping.
		/// </summary>
		public double get_SweepAngle(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultSweepAngle;
			}
			if (viewportID != 0 && !shape.ManualedPoint)
			{
				GC.KeepAlive(this);
				return DefaultSweepAngle;
			}
			double a = shape.SweepAngle;
			return a;
		}
		/// <summary>
		/// A sweep within Calc.IsNearValue tolerance of 360 is replaced by 0 before rounding, so
		/// 360 is stored the same way as 0. The rest mirrors set_StartAngle: switch the angle group
		/// to manual, then, only when the stored value differs, call Backup, store the
		/// Angle.Revise360 form and recheck the hidden spans.
		/// </summary>
		public void set_SweepAngle(uint viewportID, double value)
		{
			if (Calc.IsNearValue(value, 360.0))
			{
				value = 0.0;
			}
			value = Calc.RoundEntity(value);
			if (!get_ManualedPoint(viewportID))
			{
				set_ManualedPoint(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.SweepAngle != value)
			{
				Backup();
				shape.SweepAngle = Angle.Revise360(value);
				UpdateHideArea(viewportID);
			}
		}

		/// <summary>
		/// The end is start plus sweep, and only totals of 360 or more pass through
		/// Angle.Revise360. Start 30 with sweep 60 gives 90, and start 30 with sweep -60 gives -30
		/// unchanged, since the wrap applies only on the upper side.
		/// </summary>
		public double get_EndAngle(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultEndAngle;
			}
			if (viewportID != 0 && !shape.ManualedPoint)
			{
				GC.KeepAlive(this);
				return DefaultEndAngle;
			}
			if (get_StartAngle(viewportID) + get_SweepAngle(viewportID) >= 360)
			{
				double a = Angle.Revise360(get_StartAngle(viewportID) + get_SweepAngle(viewportID));
				GC.KeepAlive(this);
				return a;
			}
			double b = get_StartAngle(viewportID) + get_SweepAngle(viewportID);
			GC.KeepAlive(this);
			return b;
		}
		/// <summary>
		/// Converts an end angle into a sweep from the current start. Values outside 0 to 360 are
		/// normalized first, values inside pass untouched, and an end below the start gets 360
		/// added so the sweep runs forward. Start 300 with end 30 gives end 390 and sweep 90; start
		/// 30 with end 90 gives sweep 60. set_SweepAngle then does the rounding, the manual switch
		/// and the Backup.
		/// </summary>
		public void set_EndAngle(uint viewportID, double value)
		{
			value = Calc.RoundEntity(value);
			double end = value;
			if (value >= 360 || value < 0)
			{
				end = Angle.Revise360(value);
			}
			if (get_StartAngle(viewportID) > end)
			{
				end += 360;
			}
			set_SweepAngle(viewportID, end - get_StartAngle(viewportID));
		}

		/// <summary>
		/// Returns false for a viewport without an entry. The flag governs the size group:
		/// visibility, balloon and text settings.
		/// </summary>
		public bool get_ManualedSize(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return false;
			}
			bool b = shape.ManualedSize;
			GC.KeepAlive(this);
			return b;
		}
		/// <summary>
		/// As in set_ManualedPoint, the entry is created as a copy of key 0 before the flag is
		/// touched. Switching the size group on therefore freezes this viewport at the default
		/// values of that moment, not at zeros.
		/// </summary>
		public void set_ManualedSize(uint viewportID, bool value)
		{
			if (!get_Manualed(viewportID))
			{
				set_Manualed(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.ManualedSize == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			shape.ManualedSize = value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Size group rule: a nonzero viewport reads its own value only when its entry has
		/// ManualedSize set; otherwise it reads the default, which re-enters with 0. The same
		/// getter shape is repeated for every size-group value down to get_TextReverse.
		/// </summary>
		public bool get_ShowShape(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultShowShape;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultShowShape;
			}
			bool b = shape.ShowShape;
			GC.KeepAlive(this);
			return b;
		}
		/// <summary>
		/// Any size-group setter first forces ManualedSize on for the viewport. After one change,
		/// the viewport stops following later default changes for the whole size group, not just
		/// this value.
		/// </summary>
		public void set_ShowShape(uint viewportID, bool value)
		{
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.ShowShape == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			shape.ShowShape = value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// This flag decides whether GetDrawFloating extends the arc by the balloons and
		/// FloatingLength, and whether print clipping in GetDrawShapeOfViewportArc widens the arc.
		/// </summary>
		public bool get_ShowFloating(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultShowFloating;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultShowFloating;
			}
			bool b = shape.ShowFloating;
			GC.KeepAlive(this);
			return b;
		}
		public void set_ShowFloating(uint viewportID, bool value)
		{
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.ShowFloating == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			shape.ShowFloating = value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The S balloon belongs to the arc start and the E balloon to its end. Which one the
		/// property grid calls top, bottom, left or right is decided by get_ShowBalloon1 and
		/// get_ShowBalloon2.
		/// </summary>
		public bool get_ShowBalloonS(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultShowBalloonS;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultShowBalloonS;
			}
			bool b = shape.ShowBalloonS;
			GC.KeepAlive(this);
			return b;
		}
		public void set_ShowBalloonS(uint viewportID, bool value)
		{
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.ShowBalloonS == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			shape.ShowBalloonS = value;
			GC.KeepAlive(this);
		}

		public bool get_ShowBalloonE(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultShowBalloonE;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultShowBalloonE;
			}
			bool b = shape.ShowBalloonE;
			GC.KeepAlive(this);
			return b;
		}
		public void set_ShowBalloonE(uint viewportID, bool value)
		{
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.ShowBalloonE == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			shape.ShowBalloonE = value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The balloon radius is treated as a length on the drawing surface. GetDrawFloating and
		/// the balloon point methods divide it by the surface scale, or by the length per degree,
		/// before using it as an angle.
		/// </summary>
		public double get_BalloonRadius(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultBalloonRadius;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultBalloonRadius;
			}
			double a = shape.BalloonRadius;
			return a;
		}
		/// <summary>
		/// Rounded first, then negatives are clamped to 0, so -2.5 is stored as 0. The same clamp
		/// applies to both balloon offsets and to text size, magnification and spacing.
		/// </summary>
		public void set_BalloonRadius(uint viewportID, double value)
		{
			value = Calc.RoundEntity(value);
			if (value < 0)
			{
				value = 0.0;
			}
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.BalloonRadius != value)
			{
				Backup();
				shape.BalloonRadius = value;
			}
		}

		/// <summary>
		/// Distance along the arc between the start point and the near edge of the start balloon,
		/// in the same units as BalloonRadius. get_StartBalloonInnerPoint turns it into an angle.
		/// </summary>
		public double get_BalloonOffsetS(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultBalloonOffsetS;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultBalloonOffsetS;
			}
			double a = shape.BalloonOffsetS;
			return a;
		}
		public void set_BalloonOffsetS(uint viewportID, double value)
		{
			value = Calc.RoundEntity(value);
			if (value < 0)
			{
				value = 0.0;
			}
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.BalloonOffsetS != value)
			{
				Backup();
				shape.BalloonOffsetS = value;
			}
		}

		/// <summary>
		/// Same as BalloonOffsetS, but measured beyond the arc end.
		/// </summary>
		public double get_BalloonOffsetE(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultBalloonOffsetE;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultBalloonOffsetE;
			}
			double a = shape.BalloonOffsetE;
			return a;
		}
		public void set_BalloonOffsetE(uint viewportID, double value)
		{
			value = Calc.RoundEntity(value);
			if (value < 0)
			{
				value = 0.0;
			}
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.BalloonOffsetE != value)
			{
				Backup();
				shape.BalloonOffsetE = value;
			}
		}

		/// <summary>
		/// Text size of the balloon label. Scale multiplies it together with the balloon radius and
		/// offsets.
		/// </summary>
		public double get_TextSize(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultTextSize;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultTextSize;
			}
			double a = shape.TextSize;
			return a;
		}
		public void set_TextSize(uint viewportID, double value)
		{
			value = Calc.RoundEntity(value);
			if (value < 0)
			{
				value = 0.0;
			}
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.TextSize != value)
			{
				Backup();
				shape.TextSize = value;
			}
		}

		/// <summary>
		/// Stored as a ratio. GetParameter reports it multiplied by 100 and SetParameter multiplies
		/// its input by 0.01, so a FontRatio of 80 is kept here as 0.8.
		/// </summary>
		public double get_TextMagnification(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultTextMagnification;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultTextMagnification;
			}
			double a = shape.TextMagnification;
			return a;
		}
		public void set_TextMagnification(uint viewportID, double value)
		{
			value = Calc.RoundEntity(value);
			if (value < 0)
			{
				value = 0.0;
			}
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.TextMagnification != value)
			{
				Backup();
				shape.TextMagnification = value;
			}
		}

		/// <summary>
		/// Character spacing. Scale multiplies it too, and GetParameter exposes it as CharVacancy.
		/// </summary>
		public double get_TextSpace(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultTextSpace;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultTextSpace;
			}
			double a = shape.TextSpace;
			return a;
		}
		public void set_TextSpace(uint viewportID, double value)
		{
			value = Calc.RoundEntity(value);
			if (value < 0)
			{
				value = 0.0;
			}
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.TextSpace != value)
			{
				Backup();
				shape.TextSpace = value;
			}
		}

		/// <summary>
		/// Lean flag, bit 0x0010. Together with TextVertical it defines TextType.
		/// </summary>
		public bool get_TextLean(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultTextLean;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultTextLean;
			}
			bool b = shape.TextLean;
			GC.KeepAlive(this);
			return b;
		}
		public void set_TextLean(uint viewportID, bool value)
		{
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.TextLean == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			shape.TextLean = value;
			GC.KeepAlive(this);
		}

		public bool get_TextVertical(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultTextVertical;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultTextVertical;
			}
			bool b = shape.TextVertical;
			GC.KeepAlive(this);
			return b;
		}
		public void set_TextVertical(uint viewportID, bool value)
		{
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.TextVertical == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			shape.TextVertical = value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads the raw bits instead of the Manualed properties: 0x8000 is the ManualedSize bit,
		/// 0x0010 the lean bit and 0x0020 the vertical bit. Flags 0x8030 give VerticalLean and
		/// 0x8010 gives Lean. Flags 0x8020 give Plane, because the vertical bit counts only
		/// together with lean. A nonzero viewport without the 0x8000 bit returns the default's
		/// type.
		/// </summary>
		public TextTypes get_TextType(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultTextType;
			}
			ushort flags = shape.baseLineFlags;
			if (viewportID != 0 && (flags & 0x8000) == 0)
			{
				GC.KeepAlive(this);
				return DefaultTextType;
			}
			if ((flags & 0x0010) != 0)
			{
				if ((flags & 0x0020) != 0)
				{
					GC.KeepAlive(this);
					return TextTypes.VerticalLean;
				}
				return TextTypes.Lean;
			}
			return TextTypes.Plane;
		}
		/// <summary>
		/// Compares through get_TextType after the entry exists, so Backup runs only when the
		/// derived type changes. Plane clears both bits, Lean sets only the lean bit, and
		/// VerticalLean sets both.
		/// </summary>
		public void set_TextType(uint viewportID, TextTypes value)
		{
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			if (get_TextType(viewportID) == value)
			{
				return;
			}
			Backup();
			ShapeSetting shape = this[viewportID];
			if (value == TextTypes.Plane)
			{
				shape.TextLean = false;
				shape.TextVertical = false;
			}
			else if (value == TextTypes.Lean)
			{
				shape.TextLean = true;
				shape.TextVertical = false;
			}
			else if (value == TextTypes.VerticalLean)
			{
				shape.TextLean = true;
				shape.TextVertical = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reverse flag, bit 0x0040, which is passed to the primitive as TextReverse.
		/// </summary>
		public bool get_TextReverse(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultTextReverse;
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return DefaultTextReverse;
			}
			bool b = shape.TextReverse;
			GC.KeepAlive(this);
			return b;
		}
		public void set_TextReverse(uint viewportID, bool value)
		{
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape.TextReverse == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			shape.TextReverse = value;
			GC.KeepAlive(this);
		}

		//Default

		public double DefaultStartAngle
		{
			// The Default properties read and write the key 0 record. They are also the fallback
			// of the per-viewport getters, so a change here reaches every viewport whose matching
			// group is not manual.
			get
			{
				return get_StartAngle(0);
			}
			set
			{
				set_StartAngle(0, value);
			}
		}

		public double DefaultSweepAngle
		{
			get
			{
				return get_SweepAngle(0);
			}
			set
			{
				set_SweepAngle(0, value);
			}
		}

		public double DefaultEndAngle
		{
			get
			{
				return get_EndAngle(0);
			}
			set
			{
				set_EndAngle(0, value);
			}
		}

		public List<HideArea> DefaultHideAreaList
		{
			get
			{
				// Returns key 0's own list object, not a copy. The indexer lookup gives null if
				// key 0 is missing.
				List<HideArea> l = this[0].hideAreaList;
				GC.KeepAlive(this);
				return l;
			}
		}

		public bool DefaultShowShape
		{
			get
			{
				return get_ShowShape(0);
			}
			set
			{
				set_ShowShape(0, value);
			}
		}

		public bool DefaultShowFloating
		{
			get
			{
				return get_ShowFloating(0);
			}
			set
			{
				set_ShowFloating(0, value);
			}
		}

		public bool DefaultShowBalloonS
		{
			get
			{
				return get_ShowBalloonS(0);
			}
			set
			{
				set_ShowBalloonS(0, value);
			}
		}

		public bool DefaultShowBalloonE
		{
			get
			{
				return get_ShowBalloonE(0);
			}
			set
			{
				set_ShowBalloonE(0, value);
			}
		}

		public double DefaultBalloonRadius
		{
			get
			{
				return get_BalloonRadius(0);
			}
			set
			{
				set_BalloonRadius(0, value);
			}
		}

		public double DefaultTextSize
		{
			get
			{
				return get_TextSize(0);
			}
			set
			{
				set_TextSize(0, value);
			}
		}

		public double DefaultBalloonOffsetS
		{
			get
			{
				return get_BalloonOffsetS(0);
			}
			set
			{
				set_BalloonOffsetS(0, value);
			}
		}

		public double DefaultBalloonOffsetE
		{
			get
			{
				return get_BalloonOffsetE(0);
			}
			set
			{
				set_BalloonOffsetE(0, value);
			}
		}

		public double DefaultTextMagnification
		{
			get
			{
				return get_TextMagnification(0);
			}
			set
			{
				set_TextMagnification(0, value);
			}
		}

		public double DefaultTextSpace
		{
			get
			{
				return get_TextSpace(0);
			}
			set
			{
				set_TextSpace(0, value);
			}
		}

		public bool DefaultTextLean
		{
			get
			{
				return get_TextLean(0);
			}
			set
			{
				set_TextLean(0, value);
			}
		}

		public bool DefaultTextVertical
		{
			get
			{
				return get_TextVertical(0);
			}
			set
			{
				set_TextVertical(0, value);
			}
		}

		public TextTypes DefaultTextType
		{
			get
			{
				return get_TextType(0);
			}
			set
			{
				set_TextType(0, value);
			}
		}
		public bool DefaultTextReverse
		{
			get
			{
				return get_TextReverse(0);
			}
			set
			{
				set_TextReverse(0, value);
			}
		}

		/// <summary>
		/// Balloon 1 is the first balloon in the viewport's drawing direction. GetShapeVector
		/// reports an inversion when the drawn chord runs backwards, and then balloon 1 is the E
		/// balloon instead of S. The fallback goes to get_DefaultShowBalloon1, which reads key 0
		/// but still applies this viewport's direction.
		/// </summary>
		public bool get_ShowBalloon1(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return get_DefaultShowBalloon1(viewportID);
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return get_DefaultShowBalloon1(viewportID);
			}
			bool inversion = false;
			// FindViewport may return null. GetShapeVector then returns the stored vector and
			// leaves inversion false, so balloon 1 is S.
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				bool b = shape.ShowBalloonE;
				GC.KeepAlive(this);
				return b;
			}
			bool b1 = shape.ShowBalloonS;
			GC.KeepAlive(this);
			return b1;
		}
		/// <summary>
		/// Forces the size group to manual first, then writes S or E using the same inversion test
		/// as the getter, so a value set through balloon 1 reads back through balloon 1.
		/// </summary>
		public void set_ShowBalloon1(uint viewportID, bool value)
		{
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				set_ShowBalloonE(viewportID, value);
			}
			else
			{
				set_ShowBalloonS(viewportID, value);
			}
		}

		/// <summary>
		/// Mirror of get_ShowBalloon1: balloon 2 is E normally and S when inverted.
		/// </summary>
		public bool get_ShowBalloon2(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return get_DefaultShowBalloon2(viewportID);
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return get_DefaultShowBalloon2(viewportID);
			}
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				bool b = shape.ShowBalloonS;
				GC.KeepAlive(this);
				return b;
			}
			bool b1 = shape.ShowBalloonE;
			GC.KeepAlive(this);
			return b1;
		}
		public void set_ShowBalloon2(uint viewportID, bool value)
		{
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				set_ShowBalloonS(viewportID, value);
			}
			else
			{
				set_ShowBalloonE(viewportID, value);
			}
		}

		/// <summary>
		/// Offset of balloon 1, with the same S/E swap on inversion.
		/// </summary>
		public double get_BalloonOffset1(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return get_DefaultBalloonOffset1(viewportID);
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return get_DefaultBalloonOffset1(viewportID);
			}
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				return shape.BalloonOffsetE;
			}
			return shape.BalloonOffsetS;
		}
		/// <summary>
		/// The value is rounded here and again inside set_BalloonOffsetS or set_BalloonOffsetE,
		/// which also clamp negatives to 0.
		/// </summary>
		public void set_BalloonOffset1(uint viewportID, double value)
		{
			value = Calc.RoundEntity(value);
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				set_BalloonOffsetE(viewportID, value);
			}
			else
			{
				set_BalloonOffsetS(viewportID, value);
			}
		}

		public double get_BalloonOffset2(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return get_DefaultBalloonOffset2(viewportID);
			}
			if (viewportID != 0 && !shape.ManualedSize)
			{
				GC.KeepAlive(this);
				return get_DefaultBalloonOffset2(viewportID);
			}
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				return shape.BalloonOffsetS;
			}
			return shape.BalloonOffsetE;
		}
		public void set_BalloonOffset2(uint viewportID, double value)
		{
			value = Calc.RoundEntity(value);
			if (!get_ManualedSize(viewportID))
			{
				set_ManualedSize(viewportID, true);
			}
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				set_BalloonOffsetS(viewportID, value);
			}
			else
			{
				set_BalloonOffsetE(viewportID, value);
			}
		}

		/// <summary>
		/// Reads key 0 directly, without a null check, and only borrows the viewport's drawing
		/// direction to decide whether balloon 1 is S or E.
		/// </summary>
		public bool get_DefaultShowBalloon1(uint viewportID)
		{
			ShapeSetting shape = this[0];
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				bool b = shape.ShowBalloonE;
				GC.KeepAlive(this);
				return b;
			}
			bool b1 = shape.ShowBalloonS;
			GC.KeepAlive(this);
			return b1;
		}
		/// <summary>
		/// Writes into key 0 through the normal setters, so one viewport's direction decides which
		/// default balloon flag changes.
		/// </summary>
		public void set_DefaultShowBalloon1(uint viewportID, bool value)
		{
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				set_ShowBalloonE(0, value);
			}
			else
			{
				set_ShowBalloonS(0, value);
			}
		}

		public bool get_DefaultShowBalloon2(uint viewportID)
		{
			ShapeSetting shape = this[0];
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				bool b = shape.ShowBalloonS;
				GC.KeepAlive(this);
				return b;
			}
			bool b1 = shape.ShowBalloonE;
			GC.KeepAlive(this);
			return b1;
		}
		public void set_DefaultShowBalloon2(uint viewportID, bool value)
		{
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				set_ShowBalloonS(0, value);
			}
			else
			{
				set_ShowBalloonE(0, value);
			}
		}

		public double get_DefaultBalloonOffset1(uint viewportID)
		{
			ShapeSetting shape = this[0];
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				return shape.BalloonOffsetE;
			}
			return shape.BalloonOffsetS;
		}
		public void set_DefaultBalloonOffset1(uint viewportID, double value)
		{
			value = Calc.RoundEntity(value);
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				set_BalloonOffsetE(0, value);
			}
			else
			{
				set_BalloonOffsetS(0, value);
			}
		}

		public double get_DefaultBalloonOffset2(uint viewportID)
		{
			ShapeSetting shape = this[0];
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				return shape.BalloonOffsetS;
			}
			return shape.BalloonOffsetE;
		}
		public void set_DefaultBalloonOffset2(uint viewportID, double value)
		{
			value = Calc.RoundEntity(value);
			bool inversion = false;
			Viewport viewport = FindViewport(viewportID);
			GetShapeVector(viewport, ref inversion);
			if (inversion)
			{
				set_BalloonOffsetS(0, value);
			}
			else
			{
				set_BalloonOffsetE(0, value);
			}
		}

		//Point
		public Point get_StartPoint(IDrawingSurface drawingSurface)
		{
			// Start of the arc as it is drawn on this surface. GetDrawShape may already have
			// trimmed or extended it for viewport fitting or floating print.
			Arc arc = GetDrawShape(drawingSurface);
			Point p = arc.S;
			GC.KeepAlive(this);
			return p;
		}

		public Point get_EndPoint(IDrawingSurface drawingSurface)
		{
			Arc arc = GetDrawShape(drawingSurface);
			Point p = arc.E;
			GC.KeepAlive(this);
			return p;
		}

		/// <summary>
		/// Moves the drawn start backwards along the arc by the offset plus the balloon radius. The
		/// length is divided by TransformScale, negated for a negative sweep, and turned into
		/// degrees by dividing by the circle length per degree. With radius 100, scale 1, offset 5
		/// and balloon radius 2.5, the distance 7.5 over 2π·100/360 ≈ 1.745 per degree moves the
		/// start back about 4.3 degrees, and arc.S is then the balloon center.
		/// </summary>
		public Point get_StartBalloonCenterPoint(IDrawingSurface drawingSurface)
		{
			Arc arc = GetDrawShape(drawingSurface);
			// When the shape is not drawn on this surface, the plain arc start is returned without
			// any balloon shift.
			if (IsDrawShape(drawingSurface))
			{
				uint viewportID;
				if (drawingSurface != null)
				{
					viewportID = drawingSurface.ViewportID;
				}
				else
				{
					viewportID = 0;
				}
				double radius = get_BalloonRadius(viewportID);
				double sweep = get_BalloonOffsetS(viewportID) + radius;
				if (drawingSurface != null)
				{
					sweep = sweep / drawingSurface.TransformScale;
				}
				if (get_SweepAngle(viewportID) < 0)
				{
					sweep = -sweep;
				}
				Circle circle = new Circle();
				circle.Center = arc.Center;
				circle.Vector = arc.Vector;
				circle.Normal = arc.Normal;
				circle.Radius = arc.Radius;
				double sweepToAngle = circle.Length() / 360.0;
				arc.StartAngle = arc.StartAngle - sweep / sweepToAngle;
			}
			Point p = arc.S;
			GC.KeepAlive(this);
			return p;
		}

		/// <summary>
		/// Same distance as for the start balloon center, but it is added to the sweep, so arc.E
		/// moves past the end; a negative sweep subtracts instead.
		/// </summary>
		public Point get_EndBalloonCenterPoint(IDrawingSurface drawingSurface)
		{
			Arc arc = GetDrawShape(drawingSurface);
			if (IsDrawShape(drawingSurface))
			{
				uint viewportID;
				if (drawingSurface != null)
				{
					viewportID = drawingSurface.ViewportID;
				}
				else
				{
					viewportID = 0;
				}
				double radius = get_BalloonRadius(viewportID);
				double sweep = get_BalloonOffsetE(viewportID) + radius;
				if (drawingSurface != null)
				{
					sweep = sweep / drawingSurface.TransformScale;
				}
				if (get_SweepAngle(viewportID) < 0)
				{
					sweep = -sweep;
				}
				Circle circle = new Circle();
				circle.Center = arc.Center;
				circle.Vector = arc.Vector;
				circle.Normal = arc.Normal;
				circle.Radius = arc.Radius;
				double sweepToAngle = circle.Length() / 360.0;
				arc.SweepAngle = arc.SweepAngle + sweep / sweepToAngle;
			}
			Point p = arc.E;
			GC.KeepAlive(this);
			return p;
		}
		/// <summary>
		/// Uses the offset alone. This gives the point where the gap before the start balloon ends:
		/// offset 5 lands 5 units beyond the start.
		/// </summary>
		public Point get_StartBalloonInnerPoint(IDrawingSurface drawingSurface)
		{
			Arc arc = GetDrawShape(drawingSurface);
			if (IsDrawShape(drawingSurface))
			{
				uint viewportID;
				if (drawingSurface != null)
				{
					viewportID = drawingSurface.ViewportID;
				}
				else
				{
					viewportID = 0;
				}
				double sweep = get_BalloonOffsetS(viewportID);
				if (drawingSurface != null)
				{
					sweep = sweep / drawingSurface.TransformScale;
				}
				if (get_SweepAngle(viewportID) < 0)
				{
					sweep = -sweep;
				}
				Circle circle = new Circle();
				circle.Center = arc.Center;
				circle.Vector = arc.Vector;
				circle.Normal = arc.Normal;
				circle.Radius = arc.Radius;
				double sweepToAngle = circle.Length() / 360.0;
				arc.StartAngle = arc.StartAngle - sweep / sweepToAngle;
			}
			Point p = arc.S;
			GC.KeepAlive(this);
			return p;
		}

		/// <summary>
		/// End-side counterpart of the inner point, extending the sweep by the E offset.
		/// </summary>
		public Point get_EndBalloonInnerPoint(IDrawingSurface drawingSurface)
		{
			Arc arc = GetDrawShape(drawingSurface);
			if (IsDrawShape(drawingSurface))
			{
				uint viewportID;
				if (drawingSurface != null)
				{
					viewportID = drawingSurface.ViewportID;
				}
				else
				{
					viewportID = 0;
				}
				double sweep = get_BalloonOffsetE(viewportID);
				if (drawingSurface != null)
				{
					sweep = sweep / drawingSurface.TransformScale;
				}
				if (get_SweepAngle(viewportID) < 0)
				{
					sweep = -sweep;
				}
				Circle circle = new Circle();
				circle.Center = arc.Center;
				circle.Vector = arc.Vector;
				circle.Normal = arc.Normal;
				circle.Radius = arc.Radius;
				double sweepToAngle = circle.Length() / 360.0;
				arc.SweepAngle = arc.SweepAngle + sweep / sweepToAngle;
			}
			Point p = arc.E;
			GC.KeepAlive(this);
			return p;
		}

		/// <summary>
		/// Offset plus the full balloon diameter, which is the far side of the start balloon. With
		/// offset 5 and radius 2.5, the point lies 10 units beyond the start.
		/// </summary>
		public Point get_StartBalloonOuterPoint(IDrawingSurface drawingSurface)
		{
			Arc arc = GetDrawShape(drawingSurface);
			if (IsDrawShape(drawingSurface))
			{
				uint viewportID;
				if (drawingSurface != null)
				{
					viewportID = drawingSurface.ViewportID;
				}
				else
				{
					viewportID = 0;
				}
				double balloonSize = get_BalloonRadius(viewportID) * 2;
				double sweep = get_BalloonOffsetS(viewportID) + balloonSize;
				if (drawingSurface != null)
				{
					sweep = sweep / drawingSurface.TransformScale;
				}
				if (get_SweepAngle(viewportID) < 0)
				{
					sweep = -sweep;
				}
				Circle circle = new Circle();
				circle.Center = arc.Center;
				circle.Vector = arc.Vector;
				circle.Normal = arc.Normal;
				circle.Radius = arc.Radius;
				double sweepToAngle = circle.Length() / 360.0;
				arc.StartAngle = arc.StartAngle - sweep / sweepToAngle;
			}
			Point p = arc.S;
			GC.KeepAlive(this);
			return p;
		}

		/// <summary>
		/// End-side counterpart of the outer point, extending the sweep by the E offset plus the
		/// diameter.
		/// </summary>
		public Point get_EndBalloonOuterPoint(IDrawingSurface drawingSurface)
		{
			Arc arc = GetDrawShape(drawingSurface);
			if (IsDrawShape(drawingSurface))
			{
				uint viewportID;
				if (drawingSurface != null)
				{
					viewportID = drawingSurface.ViewportID;
				}
				else
				{
					viewportID = 0;
				}
				double balloonSize = get_BalloonRadius(viewportID) * 2;
				double sweep = get_BalloonOffsetE(viewportID) + balloonSize;
				if (drawingSurface != null)
				{
					sweep = sweep / drawingSurface.TransformScale;
				}
				if (get_SweepAngle(viewportID) < 0)
				{
					sweep = -sweep;
				}
				Circle circle = new Circle();
				circle.Center = arc.Center;
				circle.Vector = arc.Vector;
				circle.Normal = arc.Normal;
				circle.Radius = arc.Radius;
				double sweepToAngle = circle.Length() / 360.0;
				arc.SweepAngle = arc.SweepAngle + sweep / sweepToAngle;
			}
			Point p = arc.E;
			GC.KeepAlive(this);
			return p;
		}

		/// <summary>
		/// Point on the full circle, not limited to the arc, obtained by passing the parameter
		/// straight to GetPointInCircumference. GetParameter resolves names such as OnXline[45]
		/// through this method, and CreateSearchPoints builds such names from arc.GetAngle results.
		/// </summary>
		public Point get_OnXlinePoint(double interpolator)
		{
			Circle circle = new Circle();
			Point center = CenterPoint;
			circle.Center = center;
			Point vector = Vector;
			circle.Vector = vector;
			Point normal = Normal;
			circle.Normal = normal;
			circle.Radius = Radius;
			Point p = circle.GetPointInCircumference(interpolator);
			GC.KeepAlive(this);
			return p;
		}

		/// <summary>
		/// Alias of BasePoint: this entity's base point is the arc's center.
		/// </summary>
		public Point CenterPoint
		{
			get
			{
				return BasePoint;
			}
		}

		public bool DefaultHide
		{
			get
			{
				// Hidden means the default record shows neither the arc shape nor the floating
				// form.
				return !DefaultShowShape && !DefaultShowFloating;
			}
			set
			{
				// Changing the flag rebuilds all per-viewport settings around the current
				// viewport. Groups that the current viewport does not manage itself are first
				// filled with the default's values; then every entry is cleared and that merged
				// record becomes the new key 0. When hiding, the current viewport also keeps a
				// copy, and only the default has shape and floating switched off. The entity
				// therefore stays visible in the current viewport and disappears from every other
				// one.
				if (DefaultHide != value)
				{
					Backup();
					ShapeSetting defaultShape = this[0];
					ShapeSetting currentShape = this[this.CurrentViewportID];
					// With no entry for the current viewport, the default itself is reused
					// unchanged.
					if (currentShape == null)
					{
						currentShape = defaultShape;
					}
					else
					{
						// 0x4000 is the ManualedPoint bit. When the current viewport follows the
						// default angles, the default's angles and flag are copied in, so the
						// merged record keeps showing what the viewport showed.
						if ((currentShape.baseLineFlags & 0x4000) == 0)
						{
							currentShape.ManualedPoint = ((defaultShape.baseLineFlags & 0x4000) != 0);
							currentShape.StartAngle = defaultShape.StartAngle;
							currentShape.SweepAngle = defaultShape.SweepAngle;
						}
						// 0x8000 is the ManualedSize bit. Each size-group bit (0x0001 shape,
						// 0x0002 floating, 0x0004 and 0x0008 balloons, 0x0010 lean, 0x0020
						// vertical, 0x0040 reverse) and each number is copied across individually.
						if ((currentShape.baseLineFlags & 0x8000) == 0)
						{
							currentShape.ManualedSize = ((defaultShape.baseLineFlags & 0x8000) != 0);
							currentShape.ShowFloating = ((defaultShape.baseLineFlags & 0x0002) != 0);
							currentShape.ShowShape = ((defaultShape.baseLineFlags & 0x0001) != 0);
							currentShape.ShowBalloonS = ((defaultShape.baseLineFlags & 0x0004) != 0);
							currentShape.ShowBalloonE = ((defaultShape.baseLineFlags & 0x0008) != 0);
							currentShape.BalloonRadius = defaultShape.BalloonRadius;
							currentShape.BalloonOffsetS = defaultShape.BalloonOffsetS;
							currentShape.BalloonOffsetE = defaultShape.BalloonOffsetE;
							currentShape.TextSize = defaultShape.TextSize;
							currentShape.TextMagnification = defaultShape.TextMagnification;
							currentShape.TextSpace = defaultShape.TextSpace;
							currentShape.TextLean = ((defaultShape.baseLineFlags & 0x0010) != 0);
							currentShape.TextVertical = ((defaultShape.baseLineFlags & 0x0020) != 0);
							currentShape.TextReverse = ((defaultShape.baseLineFlags & 0x0040) != 0);
						}
					}
					// Clearing drops every other viewport's overrides. The indexer below stores a
					// copy, so the merged record becomes an independent key 0 entry.
					shapeSettings.Clear();
					this[0] = currentShape;
					// DefaultShowShape and DefaultShowFloating go through the key 0 setters, which
					// may also switch key 0's ManualedSize on.
					if (value)
					{
						ShapeSetting cloneShape = new ShapeSetting();
						cloneShape.Copy(currentShape);
						this[CurrentViewportID] = cloneShape;
						DefaultShowShape = false;
						DefaultShowFloating = false;
					}
				}
			}
		}

		/// <summary>
		/// Returns the stored list object itself, so callers see later changes and can modify it.
		/// Unlike the other getters, it ignores the Manualed flags and falls back only when the
		/// viewport has no entry.
		/// </summary>
		public List<HideArea> get_HideAreaList(uint viewportID)
		{
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return DefaultHideAreaList;
			}
			List<HideArea> l = shape.hideAreaList;
			GC.KeepAlive(this);
			return l;
		}

		/// <summary>
		/// Entity
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public bool IsTopBottom(IDrawingSurface drawingSurface)
		{
			// Takes the drawn chord direction from GetShapeVector, carries it into surface
			// coordinates with TransformMatrix, and flattens it to an XY unit vector before
			// IsArchiBaseLineXType classifies it. The result selects the Top/Bottom or Left/Right
			// parameter names.
			Point v = GetShapeVector(drawingSurface);
			if (drawingSurface != null)
			{
				Matrix matrix = drawingSurface.TransformMatrix;
				v *= matrix;
				v = v.UnitVectorXY();
			}
			bool b = v.IsArchiBaseLineXType();
			GC.KeepAlive(this);
			return b;
		}
		/// <summary>
		/// Entity
		/// </summary>
		/// <returns></returns>
		public bool IsDefaultHide()
		{
			// Same test as the DefaultHide getter.
			return !DefaultShowFloating && !DefaultShowShape;
		}

		/// <summary>
		/// Returns the unit direction from the drawn arc start to its end, measured on the arc
		/// GetDrawShape produces for the viewport, so trimming can change it. With no surface, the
		/// stored Vector is returned and isInversion is left as passed in. When the surface is a
		/// Viewport, the inversion flag is computed on the paper projection of that direction.
		/// </summary>
		public Point GetShapeVector(IDrawingSurface drawingSurface, ref bool isInversion)
		{
			Point vector = this.Vector;
			if (drawingSurface == null)
			{
				return vector;
			}
			Viewport viewport = drawingSurface as Viewport;
			Arc paperArc = GetDrawShape(viewport);
			Point vector1 = paperArc.S;
			Point vector2 = paperArc.E - vector1;
			vector = vector2.UnitVector();
			Point xyProjection = vector;
			if (viewport != null)
			{
				xyProjection = viewport.VectorToPaper(vector);
			}
			// Inversion rule: for a chord that IsArchiBaseLineXType accepts, a positive paper Y
			// inverts; for any other chord, a negative paper X inverts. So a chord of (-1, 0) that
			// the test does not accept is inverted, while (1, 0) is not.
			isInversion = false;
			if (xyProjection.IsArchiBaseLineXType())
			{
				if (xyProjection.Y > 0)
				{
					isInversion = true;
				}
			}
			else if (xyProjection.X < 0)
			{
				isInversion = true;
			}
			GC.KeepAlive(this);
			return vector;
		}
		public Point GetShapeVector(IDrawingSurface drawingSurface)
		{
			bool inversion = false;
			return GetShapeVector(drawingSurface, ref inversion);
		}

		/// <summary>
		/// Viewports where the entity is shown temporarily. IsDrawShape forces the shape on there,
		/// IsDrawFloating forces the floating form off, and GetPrimitive applies a fixed style. The
		/// list is NonSerialized, is not saved by Write, and can hold the same ID more than once.
		/// </summary>
		[NonSerialized]
		private List<uint> tentativeViewportIDs;

		/// <summary>
		/// Records the viewport and asks the database to draw this entity there.
		/// </summary>
		public void TentativeDisplay(Viewport viewport)
		{
			tentativeViewportIDs.Add(viewport.ID);
			Database.AddDrawEntity(viewport, this);
		}

		/// <summary>
		/// Entity
		/// </summary>
		public void CancelTentativeDisplay(Viewport viewport)
		{
			// Removes one occurrence of the ID together with the draw registration.
			tentativeViewportIDs.Remove(viewport.ID);
			Database.RemoveDrawEntity(viewport, this);
		}

		public void ClearTentativeDisplay()
		{
			// Viewports that can no longer be found are skipped, but the list is emptied in every
			// case.
			foreach (uint viewportID in tentativeViewportIDs)
			{
				Viewport viewport = FindViewport(viewportID);
				if (viewport != null)
				{
					Database.RemoveDrawEntity(viewport, this);
				}
			}
			tentativeViewportIDs.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Entity
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public bool IsDrawFloating(IDrawingSurface drawingSurface)
		{
			// A surface on which the transformed normal has a Z component near zero never draws
			// the floating form. On a Viewport the answer depends on its kind. Bar viewports
			// follow the static ShowViewportBarArchiBaseLine setting and the default hide state,
			// and tentative viewports are off. External entities follow the viewport's per-entity
			// setting, true when none exists, and all others use get_ShowFloating.
			Matrix matrix = drawingSurface.TransformMatrix;
			Point projection = Normal * matrix;
			bool b = false;
			if (!Calc.IsNearZero(projection.Z))
			{
				if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					uint viewportID = drawingSurface.ViewportID;
					if (Viewport.IsViewportBarID((int)viewportID))
					{
						if (Viewport.IsViewportBarID((int)viewportID) && !Application.StaticSettings.ShowViewportBarArchiBaseLine)
						{
							b = false;
						}
						else
						{
							b = !IsDefaultHide();
						}
					}
					else if (tentativeViewportIDs.Contains(viewportID))
					{
						b = false;
					}
					else if (this.IsExternal)
					{
						Viewport viewport = drawingSurface as Viewport;
						if (viewport != null)
						{
							EntityKey key = EntityKey;
							ExternalArchiBaseLineSetting setting = viewport.ExternalArchiBaseLineSettings[key];
							if (setting != null)
							{
								b = setting.ShowFloating;
							}
							else
							{
								b = true;
							}
						}
					}
					else
					{
						b = get_ShowFloating(viewportID);
					}
				}
				else
				{
					// For PaperLayout this assigns false, and for other surface types b is already
					// false, so non-viewport surfaces never draw the floating form.
					b = drawingSurface.Type == DrawingSurfaceType.PaperLayout ? false : b;
				}
			}
			GC.KeepAlive(this);
			return b;
		}

		/// <summary>
		/// Shape counterpart of IsDrawFloating. Bar viewports never draw the shape and tentative
		/// viewports always do. External entities use ShowShape or TentativeDisplay from the
		/// viewport's setting (false when there is none), and other viewports use get_ShowShape.
		/// Unlike the floating test, a PaperLayout surface delegates to its BaseViewport.
		/// </summary>
		public bool IsDrawShape(IDrawingSurface drawingSurface)
		{
			Matrix matrix = drawingSurface.TransformMatrix;
			Point projection = Normal * matrix;
			bool b = false;
			if (!Calc.IsNearZero(projection.Z))
			{
				if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					uint viewportID = drawingSurface.ViewportID;
					if (Viewport.IsViewportBarID((int)viewportID))
					{
						b = false;
					}
					else if (tentativeViewportIDs.Contains(viewportID))
					{
						b = true;
					}
					else if (this.IsExternal)
					{
						Viewport viewport = drawingSurface as Viewport;
						if (viewport != null)
						{
							EntityKey key = EntityKey;
							ExternalArchiBaseLineSetting setting = viewport.ExternalArchiBaseLineSettings[key];
							if (setting != null)
							{
								b = setting.ShowShape || setting.TentativeDisplay;
							}
							else
							{
								b = false;
							}
						}
					}
					else
					{
						b = get_ShowShape(viewportID);
					}
				}
				else if (drawingSurface.Type == DrawingSurfaceType.PaperLayout)
				{
					if (this.IsExternal)
					{
						Viewport viewport = drawingSurface.BaseViewport;
						if (viewport != null)
						{
							EntityKey key = EntityKey;
							ExternalArchiBaseLineSetting setting = viewport.ExternalArchiBaseLineSettings[key];
							if (setting != null)
							{
								b = setting.ShowShape || setting.TentativeDisplay;
							}
							else
							{
								b = false;
							}
						}
					}
					else
					{
						uint viewportID = drawingSurface.BaseViewport.ViewportID;
						b = get_ShowShape(viewportID);
					}
				}
			}
			return b;
		}

		/// <summary>
		/// Builds the arc extended for the floating display. Offsets and balloon sizes are lengths,
		/// converted to degrees by dividing by Radius * scale * 2π / 360; for radius 100 and scale
		/// 1 that is about 1.745 per degree, so an offset of 5 is about 2.86 degrees. The start
		/// moves back by the S offset and the sweep grows by both offsets. When the floating form
		/// is shown, each end also gets a balloon diameter and FloatingLength, and the sweep is
		/// capped at 360.
		/// </summary>
		public Arc GetDrawFloating(IDrawingSurface drawingSurface)
		{
			uint viewportID;
			if (drawingSurface != null)
			{
				viewportID = drawingSurface.ViewportID;
			}
			else
			{
				viewportID = 0;
			}
			double magnification = 1.0;
			if (drawingSurface != null)
			{
				magnification = drawingSurface.TransformScale;
			}
			// Only the sign of the sweep is used here: for a negative sweep every correction below
			// is negated.
			double sweep = get_SweepAngle(viewportID);
			double sweepToAngleMagnification = Radius * magnification * 2 * System.Math.PI / 360;
			double balloonSOffset = get_BalloonOffsetS(viewportID) / sweepToAngleMagnification;
			if (sweep < 0)
			{
				balloonSOffset = -balloonSOffset;
			}
			double balloonEOffset = get_BalloonOffsetE(viewportID) / sweepToAngleMagnification;
			if (sweep < 0)
			{
				balloonEOffset = -balloonEOffset;
			}
			double balloonSize = (get_BalloonRadius(viewportID) * 2) / sweepToAngleMagnification;
			if (sweep < 0)
			{
				balloonSize = -balloonSize;
			}
			//ArchiBaseLine.FloatingLength値 / 半径 * 180 / π
			double floatingLength = ValleLia.Primitives.ArchiBaseLineArc.FloatingLength / sweepToAngleMagnification;
			if (sweep < 0)
			{
				floatingLength = -floatingLength;
			}
			double startAngle = this.get_StartAngle(viewportID) - balloonSOffset;
			double sweepAngle = this.get_SweepAngle(viewportID) + balloonSOffset + balloonEOffset;
			if (get_ShowFloating(viewportID))
			{
				startAngle = startAngle - balloonSize - floatingLength;
				// Example with start 30, sweep 60, both offsets 5 (about 2.86 degrees each) and
				// floating off: the result is start 27.14 and sweep 65.73.
				sweepAngle = (balloonSize * 2) + sweepAngle + floatingLength * 2;
			}
			startAngle = Angle.Revise(startAngle);
			if (sweepAngle > 360)
			{
				sweepAngle = 360;
			}
			Arc arc = new Arc();
			arc.Center = BasePoint;
			arc.Vector = Vector;
			arc.Normal = Normal;
			arc.Radius = Radius;
			arc.StartAngle = startAngle;
			arc.SweepAngle = sweepAngle;
			return arc;
		}

		/// <summary>
		/// 印刷用
		/// baseLine.Stert等角度および径変更用プロパティ用
		/// </summary>
		/// <returns></returns>
		public Arc GetDrawShapeOfViewportArc(Viewport viewport)
		{
			// Builds the paper rectangle the arc must fit in and passes it to the clipping
			// overload. By default it is the viewport Range, centered on the viewport center
			// mapped to paper. When the viewport fits base lines, prints a floating form that is
			// shown, or is a bar viewport, the rectangle is narrowed: it becomes its XY bounds
			// (intersected with PrintBounds except for bar viewports), shrunk by 0.3 and by twice
			// the print margin.
			bool isShowFloating;
			// isTentative is true for bar viewports.
			bool isTentative = Viewport.IsViewportBarID((int)viewport.ViewportID);
			if (this.IsExternal)
			{
				EntityKey key = EntityKey;
				ExternalArchiBaseLineSetting setting = viewport.ExternalArchiBaseLineSettings[key];
				if (setting != null)
				{
					isShowFloating = setting.ShowFloating;
				}
				else
				{
					isShowFloating = true;
				}
			}
			else
			{
				isShowFloating = this.get_ShowFloating(viewport.ViewportID);
			}
			Rectangle paperBoxPrintFitShape = new Rectangle();
			paperBoxPrintFitShape.Vector = Point.XVector;
			paperBoxPrintFitShape.Normal = Point.ZVector;
			paperBoxPrintFitShape.Width = viewport.Range.Width;
			paperBoxPrintFitShape.Height = viewport.Range.Height;
			Point viewportCenter = viewport.Center;
			Point paperCenter = viewport.PointToPaper(viewportCenter);
			paperBoxPrintFitShape.Center = paperCenter;
			// && binds tighter than ||, so this reads: IsFitArchiBaseLine, or printing floating
			// while it is shown, or a bar viewport.
			if (viewport.IsFitArchiBaseLine || viewport.IsPrintFloating && isShowFloating || isTentative)
			{
				RectangleF paperRect = paperBoxPrintFitShape.GetRangeOnXY();
				if (!isTentative)
				{
					// RectangleF.Intersect changes paperRect in place, leaving the overlap with
					// PrintBounds.
					paperRect.Intersect(viewport.PrintBounds);
				}
				// Example: a 200 by 150 overlap becomes 199.7 by 149.7, centered on the middle of
				// the overlap rather than on the viewport center.
				paperBoxPrintFitShape.Width = paperRect.Width - 0.3;
				paperBoxPrintFitShape.Height = paperRect.Height - 0.3;
				Point paperRectCenter = viewport.Center;
				double y = paperRect.Height / 2.0;
				double y2 = paperRect.Y + y;
				double x = paperRect.Width / 2.0;
				Point paperRectCenter2 = new Point(paperRect.X + x, y2, paperRectCenter.Z);
				paperBoxPrintFitShape.Center = paperRectCenter2;
				// A nonzero margin is removed from both sides, so a 10 by 5 margin takes another
				// 20 off the width and 10 off the height.
				if (!viewport.PrintMargin.Equals(SizeF.Empty))
				{
					double paperBoxWidth = viewport.PrintMargin.Width * 2;
					paperBoxPrintFitShape.Width = paperBoxPrintFitShape.Width - paperBoxWidth;
					double paperBoxHeight = viewport.PrintMargin.Height * 2;
					paperBoxPrintFitShape.Height = paperBoxPrintFitShape.Height - paperBoxHeight;
				}
			}
			GC.KeepAlive(this);
			return GetDrawShapeOfViewportArc(viewport, paperBoxPrintFitShape);
		}

		//ビューポートの枠から外にアークがはみ出した時の切り取りなどの処理

		/// <param name="rectanglePaper">用紙座標系</param>
		public Arc GetDrawShapeOfViewportArc(Viewport viewport, Rectangle rectanglePaper)
		{
			// Clips the base line arc to the paper rectangle. It starts from the viewport's or the
			// external setting's angles, widens the arc by balloon and floating lengths, and
			// returns it whole when both widened ends fall inside a rectangle shrunk by the
			// balloon size. Otherwise the widened arc is cut where it crosses that rectangle's
			// edges, and the ends that carry a balloon are pulled back to the nearest crossing.
			// The balloon offsets and sizes are then taken off again. If those corrections would
			// flip the sweep's sign, the unclipped base arc is returned.
			double startAngle;
			double sweepAngle;
			if (this.IsExternal)
			{
				EntityKey key = EntityKey;
				ExternalArchiBaseLineSetting setting = viewport.ExternalArchiBaseLineSettings[key];
				if (setting != null)
				{
					startAngle = setting.StartAngle;
					sweepAngle = setting.SweepAngle;
				}
				else
				{
					startAngle = get_StartAngle(0);
					sweepAngle = get_SweepAngle(0);
				}
			}
			else
			{
				startAngle = this.get_StartAngle(viewport.ID);
				sweepAngle = this.get_SweepAngle(viewport.ID);
			}
			uint viewportID = viewport.ViewportID;
			double magnification = viewport.TransformScale;
			// Length per degree at the viewport scale: Radius * scale * 2π / 360, about 1.745 for
			// radius 100 at scale 1.
			double sweepToAngle = Radius * magnification * 2 * System.Math.PI / 360;
			Arc arc = new Arc();
			arc.Center = BasePoint;
			arc.Vector = Vector;
			arc.Normal = Normal;
			arc.Radius = Radius;
			arc.StartAngle = startAngle;
			arc.SweepAngle = sweepAngle;
			Arc baseLineArc = arc;
			double balloonSize = get_BalloonRadius(viewportID);
			double balloonSOffset = get_BalloonOffsetS(viewportID);
			double balloonEOffset = get_BalloonOffsetE(viewportID);
			bool isShowFloating, isShowBalloonS, isShowBalloonE;
			if (this.IsExternal)
			{
				EntityKey key = EntityKey;
				ExternalArchiBaseLineSetting setting = viewport.ExternalArchiBaseLineSettings[key];
				if (setting != null)
				{
					isShowFloating = setting.ShowFloating;
					isShowBalloonS = setting.ShowBalloonS;
					isShowBalloonE = setting.ShowBalloonE;
				}
				else
				{
					isShowFloating = true;
					isShowBalloonS = get_ShowBalloonS(0);
					isShowBalloonE = get_ShowBalloonE(0);
				}
			}
			else
			{
				isShowFloating = this.get_ShowFloating(viewportID);
				isShowBalloonS = this.get_ShowBalloonS(viewportID);
				isShowBalloonE = this.get_ShowBalloonE(viewportID);
			}
			// When the floating form is printed, balloon visibility comes from four application
			// settings instead of the entity, chosen by chord direction. A mostly vertical chord
			// (|dx| ≤ |dy|) going up puts the start at the bottom, and going down at the top. A
			// mostly horizontal chord going right puts the start on the left, and going left on
			// the right. A chord of (3, 5) is vertical and upward, so S follows
			// ShowBottomArchiBalloon and E follows ShowTopArchiBalloon.
			if (viewport.IsPrintFloating && (isShowFloating || Viewport.IsViewportBarID((int)viewport.ViewportID)))
			{
				bool baloonTopSetting = Application.StaticSettings.ShowTopArchiBalloon;
				bool baloonBottomSetting = Application.StaticSettings.ShowBottomArchiBalloon;
				bool baloonLeftSetting = Application.StaticSettings.ShowLeftArchiBalloon;
				bool baloonRightSetting = Application.StaticSettings.ShowRightArchiBalloon;
				PointF pointF = default(PointF);
				Point point = baseLineArc.E - baseLineArc.S;
				pointF.X = (float)(point.X);
				Point point1 = baseLineArc.E - baseLineArc.S;
				pointF.Y = (float)(point1.Y);
				double xTest = System.Math.Abs(pointF.X);
				double yTest = System.Math.Abs(pointF.Y);
				if (xTest <= yTest)
				{
					if (pointF.Y > 0)
					{
						isShowBalloonS = baloonBottomSetting;
						isShowBalloonE = baloonTopSetting;
					}
					else
					{
						isShowBalloonS = baloonTopSetting;
						isShowBalloonE = baloonBottomSetting;
					}
				}
				else
				{
					if (pointF.X > 0)
					{
						isShowBalloonS = baloonLeftSetting;
						isShowBalloonE = baloonRightSetting;
					}
					else
					{
						isShowBalloonS = baloonRightSetting;
						isShowBalloonE = baloonLeftSetting;
					}
				}
				// For bar viewports, balloonSize is read from the command setting when that key
				// exists, and both offsets are dropped.
				if (viewport.IsPrintFloating && Viewport.IsViewportBarID((int)viewport.ViewportID))
				{
					string key = "CmdPanel.Architecture.ArchiBaseLineCreate.";
					if (Settings.ContainsKey(key + "BalloonDiameter"))
					{
						balloonSize = Settings.GetDouble(key + "BalloonDiameter", 10.0);
					}
					balloonSOffset = 0;
					balloonEOffset = 0;
				}
			}
			// Balloon size in degrees. The paper box is narrowed by twice the balloon size in
			// width and height: a size of 5 turns 200 by 150 into 190 by 140.
			double balloonSizeToAngle = balloonSize / sweepToAngle;
			Rectangle paperBoxSmall = rectanglePaper; //balloonSize分小さい座標から計算
			double balloonSizeToYPX = balloonSize * 2;
			paperBoxSmall.Width = paperBoxSmall.Width - balloonSizeToYPX;
			paperBoxSmall.Height = paperBoxSmall.Height - balloonSizeToYPX;

			//描画する弧
			Arc showArc = baseLineArc;
			// Each end with a visible balloon is extended by one balloon size in degrees. With
			// both balloons shown, the start moves back and the sweep grows by two sizes.
			if (isShowBalloonS)
			{
				if (isShowBalloonE)
				{
					showArc.StartAngle = showArc.StartAngle - balloonSizeToAngle;
					showArc.SweepAngle = showArc.SweepAngle + balloonSizeToAngle * 2;
				}
				else
				{
					showArc.StartAngle = showArc.StartAngle - balloonSizeToAngle;
					showArc.SweepAngle = showArc.SweepAngle + balloonSizeToAngle;
				}
			}
			else if (isShowBalloonE)
			{
				showArc.SweepAngle = showArc.SweepAngle + balloonSizeToAngle;
			}
			// When floating is printed, both ends also grow by FloatingLength in degrees (negated
			// for a negative sweep). A single visible balloon gets two more balloon sizes on the
			// opposite end.
			if (viewport.IsPrintFloating && get_ShowFloating(viewportID))
			{
				double floatingLength = ValleLia.Primitives.ArchiBaseLineArc.FloatingLength / sweepToAngle;
				if (showArc.SweepAngle < 0)
				{
					floatingLength = -floatingLength;
				}
				showArc.StartAngle = showArc.StartAngle - floatingLength;
				double sweep = showArc.SweepAngle + floatingLength * 2;
				showArc.SweepAngle = sweep;
				if (isShowBalloonS)
				{
					if (!isShowBalloonE)
					{
						showArc.SweepAngle = balloonSizeToAngle * 2 + sweep;
					}
				}
				else if (isShowBalloonE)
				{
					double angle = balloonSizeToAngle * 2;
					showArc.StartAngle = showArc.StartAngle - angle;
					showArc.SweepAngle = showArc.SweepAngle + angle;
				}
			}
			Point showArcStart = showArc.S;
			Point printShowArcStart = viewport.PointToPaper(showArcStart);
			// Fast path: both widened ends lie inside the shrunk box on paper, so no clipping is
			// needed. The widened arc is returned only when floating is printed; otherwise the
			// plain base arc is returned.
			if (paperBoxSmall.Contains(printShowArcStart))
			{
				Point showArcEnd = showArc.E;
				Point printShowArcEnd = viewport.PointToPaper(showArcEnd);
				if (paperBoxSmall.Contains(printShowArcEnd))
				{
					//白い線で弧を書く　弧を丸ごと描画する
					//黒い線で弧を書く　弧を丸ごと描画する
					if (viewport.IsPrintFloating && get_ShowFloating(viewportID))
					{
						return showArc;
					}
					else
					{
						return baseLineArc;
					}
				}
			}
			// The four edges of the shrunk box, in the order get_Edge returns them, closing back
			// to edge 0.
			Line[] paperLines = new Line[4];
			paperLines[0].S = paperBoxSmall.get_Edge(0);
			paperLines[0].E = paperBoxSmall.get_Edge(1);
			paperLines[1].S = paperBoxSmall.get_Edge(1);
			paperLines[1].E = paperBoxSmall.get_Edge(2);
			paperLines[2].S = paperBoxSmall.get_Edge(2);
			paperLines[2].E = paperBoxSmall.get_Edge(3);
			paperLines[3].S = paperBoxSmall.get_Edge(3);
			paperLines[3].E = paperBoxSmall.get_Edge(0);
			PointArray intersectArcPoints = new PointArray();
			Line[] intersectLines = new Line[4];
			for (int i = 0; i < 4; i++)
			{
				Line paperSideLine = paperLines[i];
				//printline変換
				Point p = viewport.PointToModel(paperSideLine.S);
				// Edges are mapped back to model space so they can be intersected with the
				// model-space arc.
				paperSideLine.S = p;
				Point p1 = viewport.PointToModel(paperSideLine.E);
				paperSideLine.E = p1;
				//当たり判定があった場合外部弧と内部弧を置き換える
				PointArray crossPoints = showArc.GetCrossPointXY(paperSideLine.S, paperSideLine.E);
				for (int j = 0; j < crossPoints.Count; j++)
				{
					Point crossPoint = crossPoints[j];
					// Only crossings whose projection parameter lies between 0 and 1 are kept,
					// meaning those on the edge segment rather than its extension. The edge is
					// remembered per index, and edges without a crossing keep the default Line
					// value.
					double t = paperSideLine.GetProjectInterpolaterXY(crossPoint);
					if (t < 0)
					{
						continue;
					}
					if (1 < t)
					{
						continue;
					}
					Point apoint = crossPoints[j];
					intersectArcPoints.Add(apoint);
					intersectLines[i] = paperSideLine;
				}
			}
			// The new ends default to the base arc. An end with a balloon, or any end when
			// floating is printed, uses the widened arc instead.
			Point newShowArcStart = baseLineArc.S;
			Point newShowArcEnd = baseLineArc.E;
			Line crossLineStart = Line.Empty;
			Line crossLineEnd = Line.Empty;
			if (isShowBalloonS || viewport.IsPrintFloating && get_ShowFloating(viewportID))
			{
				newShowArcStart = showArc.S;
			}
			if (isShowBalloonE || viewport.IsPrintFloating && get_ShowFloating(viewportID))
			{
				newShowArcEnd = showArc.E;
			}
			Point showArcStart2 = showArc.S;
			Point printShowArcStart2 = viewport.PointToPaper(showArcStart2);
			// A widened start that lies outside the box and carries a start balloon is pulled back
			// to the crossing reached first when sweeping from the start. Each candidate arc from
			// showArc.S to a crossing has a negative sweep wrapped to 360 - |sweep|, and the
			// smallest sweep wins. A crossing 20 degrees ahead therefore beats one at -30, which
			// counts as 330.
			if (!paperBoxSmall.Contains(printShowArcStart2))
			{
				if (isShowBalloonS)
				{
					//////////////////////////Modelに戻した座標で求める
					//始点から区切られた各弧のベースラインが最小という弧を求める
					Arc intersectArc = showArc;
					double sweepSmallValue = 360;
					for (int j = 0; j < intersectArcPoints.Count; j++)
					{
						Point crossPoint = intersectArcPoints[j];
						Point showArcPoint = showArc.S;
						intersectArc.SetAngle(showArcPoint, crossPoint);
						double sweep = intersectArc.SweepAngle;
						if (sweep < 0)
						{
							intersectArc.SweepAngle = 360 - System.Math.Abs(sweep);
						}
						if (intersectArc.SweepAngle < sweepSmallValue)
						{
							newShowArcStart = intersectArc.E;
							sweepSmallValue = intersectArc.SweepAngle;
						}
					}
					//交差した線の中でbaseLine.Startから距離が一番近い線を探す
					for (int i = 0; i < intersectLines.Length; i++)
					{
						// crossLineStart becomes the intersected edge nearest to the new start,
						// beginning from Line.Empty. It later decides whether the start sits on
						// the frame.
						Line line = intersectLines[i];
						if (crossLineStart.Distance(newShowArcStart) > line.Distance(newShowArcStart))
						{
							crossLineStart = line;
						}
					}
				}
			}
			Point showArcEnd2 = showArc.E;
			Point printShowArcEnd2 = viewport.PointToPaper(showArcEnd2);
			// Same search from the end: candidate arcs run from each crossing to showArc.E, and
			// the crossing with the smallest wrapped sweep becomes the new end.
			if (!paperBoxSmall.Contains(printShowArcEnd2))
			{
				if (isShowBalloonE)
				{
					//////////////////////////Modelに戻した座標で求める
					//終点から区切られた各弧のベースラインが最小という弧を求める
					Arc intersectArc = showArc;
					double sweepSmallValue = 360;
					for (int j = 0; j < intersectArcPoints.Count; j++)
					{
						Point showArcPoint = showArc.E;
						Point crossPoint = intersectArcPoints[j];
						intersectArc.SetAngle(crossPoint, showArcPoint);
						double sweep = intersectArc.SweepAngle;
						if (sweep < 0)
						{
							intersectArc.SweepAngle = 360 - System.Math.Abs(sweep);
						}
						if (intersectArc.SweepAngle < sweepSmallValue)
						{
							newShowArcEnd = intersectArc.S;
							sweepSmallValue = intersectArc.SweepAngle;
						}
					}
					//交差した線の中でbaseLine.Endから距離が一番近い線を探す
					for (int i = 0; i < intersectLines.Length; i++)
					{
						Line line = intersectLines[i];
						if (crossLineEnd.Distance(newShowArcEnd) > line.Distance(newShowArcEnd))
						{
							crossLineEnd = line;
						}
					}
				}
			}
			// Rebuilds the arc between the chosen ends and wraps a negative sweep to 360 -
			// |sweep|.
			showArc.SetAngle(newShowArcStart, newShowArcEnd);
			sweepAngle = showArc.SweepAngle;
			if (sweepAngle < 0)
			{
				showArc.SweepAngle = 360 - System.Math.Abs(sweepAngle);
			}
			//一時回転してArcを求める
			double startPatternValue = balloonSOffset / sweepToAngle;
			// Balloon offsets are converted to degrees. The start is pulled forward and the end
			// back by those amounts, so the drawn line stops short of the balloon-bearing ends by
			// the offset.
			sweepAngle = showArc.SweepAngle;
			if (sweepAngle < 0)
			{
				startPatternValue = -startPatternValue;
			}
			double endPatternValue = balloonEOffset / sweepToAngle;
			if (sweepAngle < 0)
			{
				endPatternValue = -endPatternValue;
			}
			if (sweepAngle < 0)
			{
				balloonSizeToAngle = -balloonSizeToAngle;
			}
			double startAngleChgValue = showArc.StartAngle;
			double oldShowArcStartAngle = startAngleChgValue + startPatternValue;
			double oldShowArcSweep = sweepAngle - startPatternValue - endPatternValue;
			// angleRotate records whether widening or clipping changed the arc at all compared
			// with the base arc.
			bool angleRotate = showArc.StartAngle != baseLineArc.StartAngle || showArc.SweepAngle != baseLineArc.SweepAngle; //回転したかどうか
			if (isShowBalloonS)
			{
				if (isShowBalloonE)
				{
					// With both balloons, each end is pulled in by a further balloon size. This is
					// skipped only when both ends lie inside the box and neither lies on its
					// crossing edge.
					bool isInside = false;
					Point ss = showArc.S;
					Point paperSPointX = viewport.PointToPaper(ss);
					if (paperBoxSmall.Contains(paperSPointX))
					{
						Point eS = showArc.E;
						Point paperEPointX = viewport.PointToPaper(eS);
						if (paperBoxSmall.Contains(paperEPointX))
						{
							Point s = showArc.S;
							Point e = showArc.E;
							isInside = !crossLineStart.IsOnLine(s) && !crossLineEnd.IsOnLine(e);
						}
					}
					if (!isInside)
					{
						oldShowArcStartAngle = oldShowArcStartAngle + balloonSizeToAngle;
						oldShowArcSweep = oldShowArcSweep - balloonSizeToAngle * 2;
					}
				}
				else if (angleRotate)
				{
					// With only the start balloon, the extra pull-in happens only when the arc
					// changed and its start is outside the box or on the crossing edge. The end
					// balloon case below mirrors this at the end.
					bool isInside = false;
					Point showArcStart3 = showArc.S;
					Point paperSPointX2 = viewport.PointToPaper(showArcStart3);
					if (paperBoxSmall.Contains(paperSPointX2))
					{
						Point s = showArc.S;
						isInside = !crossLineStart.IsOnLine(s);
					}
					if (!isInside)
					{
						oldShowArcStartAngle = oldShowArcStartAngle + balloonSizeToAngle;
						oldShowArcSweep = oldShowArcSweep - balloonSizeToAngle;
					}
				}
			}
			else if (isShowBalloonE)
			{
				if (angleRotate)
				{
					bool isInside = false;
					Point showArcEnd3 = showArc.E;
					Point paperEPointX2 = viewport.PointToPaper(showArcEnd3);
					if (paperBoxSmall.Contains(paperEPointX2))
					{
						Point e = showArc.E;
						isInside = !crossLineEnd.IsOnLine(e);
					}
					if (!isInside)
					{
						oldShowArcSweep = oldShowArcSweep - balloonSizeToAngle;
					}
				}
			}
			//回転し直して求めた弧を回転させる
			oldShowArcStartAngle = Angle.Revise360(oldShowArcStartAngle);
			// If the pull-ins reversed the direction, for example a 10 degree sweep minus 12
			// degrees of offsets, the clipped arc is abandoned and the plain base arc is returned.
			sweepAngle = showArc.SweepAngle;
			if (sweepAngle > 0 && oldShowArcSweep < 0 || sweepAngle < 0 && oldShowArcSweep > 0)
			{
				//弧を無視して返したほうがいい反転してしまう処理が入ったら無視して返す
				GC.KeepAlive(this);
				return baseLineArc;
			}
			showArc.StartAngle = oldShowArcStartAngle;
			showArc.SweepAngle = oldShowArcSweep;
			return showArc;
		}

		/// <summary>
		/// Plain arc for one viewport from its effective angles, with no clipping or balloon
		/// adjustment.
		/// </summary>
		public Arc GetDrawShape(UInt32 viewportID)
		{
			Arc shape = new Arc();
			shape.Center = BasePoint;
			shape.Vector = Vector;
			shape.Normal = Normal;
			shape.Radius = Radius;
			shape.StartAngle = get_StartAngle(viewportID);
			shape.SweepAngle = get_SweepAngle(viewportID);
			return shape;
		}

		/// <summary>
		/// Non-viewport surfaces use the viewport 0 angles. On a viewport, the angles come from the
		/// external setting for external entities (key 0 when absent, with floating treated as
		/// shown) or from the viewport's own record. Clipping through GetDrawShapeOfViewportArc
		/// happens only when the viewport fits base lines or prints a floating form that is shown.
		/// </summary>
		public Arc GetDrawShape(IDrawingSurface drawingSurface)
		{
			Viewport viewport = drawingSurface as Viewport;
			if (viewport == null)
			{
				return GetDrawShape(0);
			}
			bool isShowFloating;
			double startAngle;
			double sweepAngle;
			if (this.IsExternal)
			{
				EntityKey key = EntityKey;
				ExternalArchiBaseLineSetting setting = viewport.ExternalArchiBaseLineSettings[key];
				if (setting != null)
				{
					isShowFloating = setting.ShowFloating;
					startAngle = setting.StartAngle;
					sweepAngle = setting.SweepAngle;
				}
				else
				{
					isShowFloating = true;
					startAngle = get_StartAngle(0);
					sweepAngle = get_SweepAngle(0);
				}
			}
			else
			{
				isShowFloating = this.get_ShowFloating(viewport.ID);
				startAngle = this.get_StartAngle(viewport.ID);
				sweepAngle = this.get_SweepAngle(viewport.ID);
			}
			if (!viewport.IsFitArchiBaseLine && (!viewport.IsPrintFloating || !isShowFloating))
			{
				Arc arc = new Arc();
				arc.Center = BasePoint;
				arc.Vector = Vector;
				arc.Normal = Normal;
				arc.Radius = Radius;
				arc.StartAngle = startAngle;
				arc.SweepAngle = sweepAngle;
				return arc;
			}
			return GetDrawShapeOfViewportArc(viewport);
		}

		/// <summary>
		/// Adds a hidden span for one viewport, merging it into overlapping spans. A missing entry
		/// is created as a fresh ShapeSetting rather than a copy of key 0. Its ManualedPoint and
		/// ManualedSize bits stay off, so the viewport keeps showing the default angles and sizes.
		/// </summary>
		public void SetHideArea(uint viewportID, double startAngle, double sweepAngle)
		{
			Backup();
			if (this[viewportID] == null)
			{
				this[viewportID] = new ShapeSetting();
			}
			ShapeSetting shape = this[viewportID];
			shape.SetHideArea(startAngle, sweepAngle);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 用紙の内側に入っているかどうかチェック
		/// </summary>
		/// <param name="viewport"></param>
		/// <param name="paperRectangle"></param>
		public void SetHideArea(Viewport viewport, Rectangle paperRectangle)
		{
			// Maps the viewport's arc onto paper (matrix, then scale, then offset) and tests it
			// against the rectangle. NotIncluded and BoundedIncluded change nothing, and Included
			// records the whole angle range as one span. CrossOver splits the arc at the crossing
			// points and records the pieces that GetHideAreaArc keeps.
			uint viewportID = viewport.ID;
			Arc paperArc = GetDrawShape(viewport.ID);
			uint id = viewport.ID;
			Matrix matrix = viewport.TransformMatrix;
			paperArc *= matrix;
			paperArc *= viewport.TransformScale;
			Point offset = viewport.TransformOffset;
			paperArc.Move(offset);
			PointArray points = new PointArray();
			Rectangle.ContainsRes flg = paperRectangle.Intersect3D(paperArc, points);
			if (flg == Rectangle.ContainsRes.NotIncluded || flg == Rectangle.ContainsRes.BoundedIncluded)
			{
				GC.KeepAlive(this);
				return;
			}
			else if (flg == Rectangle.ContainsRes.Included)
			{
				Backup();
				// set_Manualed leaves an existing entry alone; otherwise it clones key 0, hide
				// areas included.
				set_Manualed(id, true);
				ShapeSetting shape = this[id];
				shape.SetHideArea(get_StartAngle(viewportID), get_SweepAngle(viewportID));
			}
			else if (flg == Rectangle.ContainsRes.CrossOver)
			{
				// Backup runs only once the pieces are known, so a crossing that yields no piece
				// records nothing.
				List<double> divisionAngles = GetHideAreaDivideAngle(viewport, paperArc, points);
				List<Arc> arcs = GetHideAreaArc(viewport, divisionAngles, paperRectangle);
				if (arcs.Count <= 0)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				set_Manualed(id, true);
				ShapeSetting shape = this[id];
				foreach (Arc arc in arcs)
				{
					shape.SetHideArea(arc.StartAngle, arc.SweepAngle);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Ensures an entry exists, cloning key 0 if needed, and then empties only that entry's
		/// list, leaving the default's spans untouched.
		/// </summary>
		public void ClearHideArea(uint viewportID)
		{
			if (get_Manualed(viewportID) == false)
			{
				set_Manualed(viewportID, true);
			}
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return;
			}
			Backup();
			shape.ClearHideArea();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Starting values for an external entity's per-viewport setting: shape off, floating on,
		/// and balloons and angles copied from the default record.
		/// </summary>
		public ExternalArchiBaseLineSetting CreateDefautExternalArchiBaseLineSetting()
		{
			ExternalArchiBaseLineSetting setting = new ExternalArchiBaseLineSetting();
			setting.IsXline = false;
			setting.ShowShape = false;
			setting.ShowFloating = true;
			setting.ShowBalloonS = this.DefaultShowBalloonS;
			setting.ShowBalloonE = this.DefaultShowBalloonE;
			setting.StartAngle = this.DefaultStartAngle;
			setting.SweepAngle = this.DefaultSweepAngle;
			GC.KeepAlive(this);
			return setting;
		}

		/// <summary>
		/// Assembles the drawable primitive. Geometry and shared style come from the entity, radius
		/// and angles from the arc drawn on this surface, and every per-viewport value from
		/// viewportID; the hidden spans are re-added one by one. Later branches then override
		/// visibility for external entities, bar viewports and tentative viewports, with that order
		/// of precedence.
		/// </summary>
		private Primitive GetPrimitive(IDrawingSurface drawingSurface, UInt32 viewportID)
		{
			Arc shape = GetDrawShape(drawingSurface);
			ValleLia.Primitives.ArchiBaseLineArc archiBaseLine = new ValleLia.Primitives.ArchiBaseLineArc();
			Point center = BasePoint;
			archiBaseLine.BasePoint = center;
			Point vector = Vector;
			archiBaseLine.Vector = vector;
			Point normal = Normal;
			archiBaseLine.Normal = normal;
			archiBaseLine.Radius = shape.Radius;
			archiBaseLine.PenColor = PenColor;
			archiBaseLine.PenWidth = PenWidth;
			archiBaseLine.PenPattern = PenPattern;
			archiBaseLine.CGColor = CGColor;
			archiBaseLine.BaseLineName = BaseLineName;
			archiBaseLine.TextBold = TextBold;
			archiBaseLine.TextFamilyName = TextFamilyName;
			archiBaseLine.TextItalic = TextItalic;
			archiBaseLine.TextColor = TextColor;
			archiBaseLine.BalloonColor = BalloonColor;
			archiBaseLine.BalloonWidth = BalloonWidth;
			archiBaseLine.TextMagnification = this.get_TextMagnification(viewportID);
			archiBaseLine.TextSpace = get_TextSpace(viewportID);
			archiBaseLine.TextLean = get_TextLean(viewportID);
			archiBaseLine.TextVertical = get_TextVertical(viewportID);
			archiBaseLine.TextReverse = get_TextReverse(viewportID);
			archiBaseLine.ShowFloating = get_ShowFloating(viewportID);
			archiBaseLine.ShowShape = get_ShowShape(viewportID);
			archiBaseLine.BalloonRadius = get_BalloonRadius(viewportID);
			archiBaseLine.TextSize = get_TextSize(viewportID);
			// The angles come from the drawn arc, so fitting or clipping replaces the stored
			// angles in the primitive.
			archiBaseLine.StartAngle = shape.StartAngle;
			archiBaseLine.SweepAngle = shape.SweepAngle;
			archiBaseLine.ShowBalloonS = get_ShowBalloonS(viewportID);
			archiBaseLine.ShowBalloonE = get_ShowBalloonE(viewportID);
			archiBaseLine.BalloonOffsetS = get_BalloonOffsetS(viewportID);
			archiBaseLine.BalloonOffsetE = get_BalloonOffsetE(viewportID);
			foreach (HideArea hideArea in get_HideAreaList(viewportID))
			{
				archiBaseLine.SetHideArea(hideArea.StartAngle, hideArea.SweepAngle);
			}
			// External entities follow the viewport's per-entity setting. Without one, or without
			// a Viewport surface, only the floating form is shown. A TentativeDisplay setting
			// swaps in the same fixed temporary style that tentative viewports use.
			if (this.IsExternal)
			{
				Viewport viewport = drawingSurface as Viewport;
				if (viewport != null)
				{
					EntityKey key = EntityKey;
					ExternalArchiBaseLineSetting setting = viewport.ExternalArchiBaseLineSettings[key];
					if (setting != null)
					{
						archiBaseLine.ShowFloating = setting.ShowFloating;
						archiBaseLine.ShowShape = setting.ShowShape;
						archiBaseLine.ShowBalloonS = setting.ShowBalloonS;
						archiBaseLine.ShowBalloonE = setting.ShowBalloonE;
						if (setting.TentativeDisplay)
						{
							archiBaseLine.PenColor = 1000;
							archiBaseLine.TextColor = 1000;
							archiBaseLine.BalloonColor = 1000;
							archiBaseLine.BalloonWidth = 1;
							archiBaseLine.PenWidth = 1;
							archiBaseLine.PenPattern = 24;
							archiBaseLine.ShowFloating = false;
							archiBaseLine.ShowShape = true;
						}
					}
					else
					{
						archiBaseLine.ShowFloating = true;
						archiBaseLine.ShowShape = false;
					}
				}
				else
				{
					archiBaseLine.ShowFloating = true;
					archiBaseLine.ShowShape = false;
				}
			}
			else if (Viewport.IsViewportBarID((int)viewportID))
			{
				// Bar viewports always show only the floating form.
				archiBaseLine.ShowFloating = true;
				archiBaseLine.ShowShape = false;
			}
			else if (tentativeViewportIDs.Contains(viewportID))
			{
				// Tentative viewports get a fixed pen, text and balloon style and show the shape
				// without the floating form.
				archiBaseLine.PenColor = 1000;
				archiBaseLine.TextColor = 1000;
				archiBaseLine.BalloonColor = 1000;
				archiBaseLine.BalloonWidth = 1;
				archiBaseLine.PenWidth = 1;
				archiBaseLine.PenPattern = 24;
				archiBaseLine.ShowFloating = false;
				archiBaseLine.ShowShape = true;
			}
			GC.KeepAlive(this);
			return archiBaseLine;
		}

		/// <summary>
		/// 弧の角度を変更するトラッカー生成
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <param name="name"></param>
		/// <param name="point"></param>
		/// <returns></returns>
		private Tracker CreateArchiBaseLineModifyAngleTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point normal, Point vector, double startAngle)
		{
			// Returns null when the view's Z axis, taken back into model space with
			// TransformReverseMatrix, satisfies IsVertical against the arc normal. Otherwise it
			// creates a basic tracker for the angle command at the given point.
			Point zVector = Point.ZVector;
			Matrix matrix = drawingSurface.TransformReverseMatrix;
			zVector *= matrix;
			if (zVector.IsVertical(normal))
			{
				GC.KeepAlive(this);
				return null;
			}
			// The pipe-separated info string carries the handle name, arc center, normal,
			// reference vector, the angle the tracker starts from, and the layout and viewport
			// IDs.
			string info = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|{5}|{6}", name, basePoint, normal, vector, startAngle, drawingSurface.LayoutID, drawingSurface.ViewportID);
			Tracker tracker = base.CreateBasicTracker(drawingSurface, point, "Cmd.Architecture.ArchiBaseLineModifyAngle.Angle", info);
			if (tracker == null)
			{
				return null;
			}
			tracker.ClientColorNo = SystemColorNo.Tracker;
			tracker.Type = TrackerType.Tracker;
			tracker.CursorName = "ModifyAngle";
			tracker.Mode = TrackerMode.Ortho;
			// The base tracker's tooltip is a format string; the handle name, resolved through
			// Application.get_Names, is inserted into it.
			string handle = tracker.ToolTipText;
			tracker.ToolTipText = string.Format(handle, Application.get_Names(name));
			GC.KeepAlive(this);
			return tracker;
		}

		/// <summary>
		/// バルーンオフセットを変更するトラッカー生成
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <param name="name"></param>
		/// <param name="point"></param>
		/// <returns></returns>
		private Tracker CreateArchiBaseLineModifyOffsetTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point normal, Point vector, double startAngle)
		{
			// Same as the angle tracker, except that it opens the balloon offset command.
			Point zVector = Point.ZVector;
			Matrix matrix = drawingSurface.TransformReverseMatrix;
			zVector *= matrix;
			if (zVector.IsVertical(normal))
			{
				GC.KeepAlive(this);
				return null;
			}
			string info = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|{5}|{6}", name, basePoint, normal, vector, startAngle, drawingSurface.LayoutID, drawingSurface.ViewportID);
			Tracker tracker = base.CreateBasicTracker(drawingSurface, point, "Cmd.Architecture.ArchiBaseLineModifyAngle.BalloonOffset", info);
			if (tracker == null)
			{
				return null;
			}
			tracker.ClientColorNo = SystemColorNo.Tracker;
			tracker.Type = TrackerType.Tracker;
			tracker.CursorName = "ModifyAngle";
			tracker.Mode = TrackerMode.Ortho;
			string handle = tracker.ToolTipText;
			tracker.ToolTipText = string.Format(handle, Application.get_Names(name));
			GC.KeepAlive(this);
			return tracker;
		}

		private List<double> GetHideAreaDivideAngle(Viewport viewport, Arc paperArc, PointArray points)
		{
			// Returns the sorted angles at which the paper arc crosses the rectangle, plus the
			// arc's own start and end when it is less than a full turn. GetHideAreaArc turns
			// consecutive pairs of these angles into pieces.
			double angle;
			List<double> angles = new List<double>();
			if (paperArc.SweepAngle < 360)
			{
				angles.Add(paperArc.StartAngle);
				angles.Add(paperArc.StartAngle + paperArc.SweepAngle);
			}
			for (int i = 0; i < points.Count; i++)
			{
				double shaftAngle, startValue, endValue;
				Point normal = paperArc.Vector * this.radius;
				Point startAnglePoint = paperArc.Center + normal - paperArc.Center;
				// The Point.Angle result between the crossing and the arc's reference direction is
				// checked by rebuilding the point at that angle. If the rebuilt point does not
				// land on the crossing, the angle is taken the other way round, as 360 - angle.
				angle = Point.Angle(points[i] - paperArc.Center, startAnglePoint);
				Point oldPoint = points[i];
				Point newPoint = paperArc.GetPointInCircumference(angle);
				if (newPoint.IsNear(oldPoint))
				{
					shaftAngle = angle;
				}
				else
				{
					shaftAngle = 360 - angle;
				}
				startValue = this.get_StartAngle(viewport.ID);
				endValue = this.get_SweepAngle(viewport.ID) + startValue;
				angle = Angle.Revise360(shaftAngle);
				// Angles outside the viewport's start-to-end range get 360 added so they sort
				// after the start. With start 300 and sweep 120 (end 420), a crossing at 30
				// becomes 390.
				if (!(startValue <= angle && angle <= endValue))
				{
					angle = angle + 360;
				}
				// Simple insertion: the angle goes before the first larger entry, or at the end,
				// which keeps the list ascending.
				int j = 0;
				for (; j < angles.Count; j++)
				{
					if (angle < angles[j])
					{
						break;
					}
				}
				if (j >= angles.Count)
				{
					angles.Add(angle);
				}
				else
				{
					angles.Insert(j, angle);
				}
			}
			GC.KeepAlive(this);
			return angles;
		}

		/// <summary>
		/// HideAreaの区切られた角度から区切りアークを作成する
		/// </summary>
		/// <param name="viewport"></param>
		/// <param name="angles"></param>
		/// <param name="paperRectangle"></param>
		/// <returns></returns>
		private List<Arc> GetHideAreaArc(Viewport viewport, List<double> angles, Rectangle paperRectangle)
		{
			// Each angle starts a piece that runs to the next angle, and the last piece wraps to
			// the first angle plus 360. Every piece is built on the viewport's arc, mapped to
			// paper the same way as in SetHideArea. A piece is kept when the rectangle contains
			// it, or when it crosses the rectangle but its middle point is inside.
			List<Arc> items = new List<Arc>();
			for (int i = 0; i < angles.Count; i++)
			{
				Arc arc = GetDrawShape(viewport.ID);
				Matrix matrix = viewport.TransformMatrix;
				arc *= matrix;
				arc *= viewport.TransformScale;
				Point offset = viewport.TransformOffset;
				arc.Move(offset);
				if (i < angles.Count - 1)
				{
					arc.StartAngle = angles[i];
					double startAngle = angles[i + 1];
					arc.SweepAngle = startAngle - arc.StartAngle;
				}
				else
				{
					arc.StartAngle = angles[i];
					double startAngle = angles[0] + 360;
					arc.SweepAngle = startAngle - arc.StartAngle;
				}
				double startAngle2 = arc.StartAngle;
				// A piece that starts exactly at the viewport's end angle is skipped.
				if (startAngle2 != get_EndAngle(viewport.ID))
				{
					// When the end passes 360, a piece whose start and end both stay below the end
					// after adding 360 is moved up by 360. For example, end 420 turns a piece at
					// 10..40 into 370..400.
					if (get_EndAngle(viewport.ID) > 360)
					{
						double startAngle = arc.StartAngle + 360;
						if (startAngle < get_EndAngle(viewport.ID))
						{
							startAngle = (arc.SweepAngle + arc.StartAngle) + 360;
							if (startAngle < get_EndAngle(viewport.ID))
							{
								arc.StartAngle = arc.StartAngle + 360;
							}
						}
					}
					PointArray crossPoints = new PointArray();
					Rectangle.ContainsRes res = paperRectangle.Intersect3D(arc, crossPoints);
					if (res == Rectangle.ContainsRes.Included)
					{
						items.Add(arc);
					}
					else if (res == Rectangle.ContainsRes.CrossOver)
					{
						Point point = arc.Middle;
						if (paperRectangle.Intersect3D(point, crossPoints) == Rectangle.ContainsRes.Included)
						{
							items.Add(arc);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return items;
		}

		private void UpdateHideArea(uint viewportID)
		{
			// Keeps hidden spans numerically next to the current angle range. Each span start is
			// normalized, and a span that crosses the arc but lies wholly above the end or below
			// the start in raw numbers is shifted up by 360.
			ShapeSetting shape = this[viewportID];
			if (shape == null)
			{
				return;
			}
			double sTartAngle = get_StartAngle(viewportID);
			double endValue = get_SweepAngle(viewportID) + sTartAngle;
			foreach (HideArea area in shape.hideAreaList)
			{
				area.StartAngle = Angle.Revise360(area.StartAngle);
				if (area.IsCrossOver(get_StartAngle(viewportID), get_SweepAngle(viewportID)))
				{
					double newValue = area.StartAngle;
					if (newValue > endValue || (area.SweepAngle + newValue) < sTartAngle)
					{
						area.StartAngle = newValue + 360;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>コマンド内の直近の値を設定しておく</summary>
		private void SetCommandPreviousValue(Primitive primitive)
		{
			// Used only for bar viewports while drawing the draft area (see CreateDrawEntity). The
			// primitive takes half the stored command diameter as balloon radius, zero offsets,
			// and the font, size, magnification and spacing of the balloon text format. The format
			// is read from the command panel keys first; if that load fails, it comes from the
			// application default format selected by its string key.
			ValleLia.Primitives.ArchiBaseLineArc obj = primitive as ValleLia.Primitives.ArchiBaseLineArc;
			if (obj != null)
			{
				string settingKey = "CmdPanel.Architecture.ArchiBaseLineCreate.";
				if (Settings.ContainsKey(settingKey + "BalloonDiameter"))
				{
					obj.BalloonRadius = Settings.GetDouble(settingKey + "BalloonDiameter", 10.0) / 2;
				}
				obj.BalloonOffsetS = 0;
				obj.BalloonOffsetE = 0;
				String textFormatFile = "ArchiBaseLineBalloon";
				TextFormatSetting textFormat = new TextFormatSetting();
				if (!textFormat.Load("Cmd.TextCreatePanelFormat." + textFormatFile + ".",
											 Settings))
				{
					textFormat.Load("Default.TextFormatSettings." + Application.Settings.GetString("Default.TextFormatSettings.StringKey." + textFormatFile, "0") + ".",
												 Application.Settings);
				}
				obj.TextFamilyName = textFormat.FamilyName;
				obj.TextBold = textFormat.Bold;
				obj.TextItalic = textFormat.Italic;
				obj.TextSize = textFormat.TextSize;
				obj.TextMagnification = textFormat.Magnification;
				obj.TextSpace = textFormat.Space;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds a fresh entity and fills it through Copy.
		/// </summary>
		public override DbEntity Clone()
		{
			ArchiBaseLineArc arc = new ArchiBaseLineArc();
			arc.Copy(this);
			return arc;
		}

		/// <summary>
		/// Entity
		/// </summary>
		/// <param name="sourceEntity"></param>
		public override void Copy(DbEntity sourceEntity)
		{
			// Copies the base state. For another ArchiBaseLineArc it also copies all shared fields
			// and an independent copy of every ShapeSetting, hide areas included, after discarding
			// the existing entries. The tentative list is copied too.
			base.Copy(sourceEntity);
			ArchiBaseLineArc entity = sourceEntity as ArchiBaseLineArc;
			if (entity != null)
			{
				this.penColor = entity.penColor;
				this.penWidth = entity.penWidth;
				this.penPattern = entity.penPattern;
				this.cgColor = entity.cgColor;
				this.basePoint = entity.basePoint;
				this.vector = entity.vector;
				this.radius = entity.radius;
				this.baseLineName = entity.baseLineName;
				this.textFamilyName = entity.textFamilyName;
				this.textItalic = entity.textItalic;
				this.textBold = entity.textBold;
				this.textColor = entity.textColor;
				this.balloonColor = entity.balloonColor;
				this.balloonWidth = entity.balloonWidth;
				this.shapeSettings.Clear();
				foreach (uint key in entity.shapeSettings.Keys)
				{
					ShapeSetting source = entity.shapeSettings[key];
					ShapeSetting shape = new ShapeSetting();
					shape.Copy(source);
					this.shapeSettings[key] = shape;
				}
				this.tentativeViewportIDs.Clear();
				List<uint> list = entity.tentativeViewportIDs;
				if (list != null)
				{
					this.tentativeViewportIDs.AddRange(list);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Entity
		/// </summary>
		/// <param name="reader"></param>
		public override void Read(DictionaryReader reader)
		{
			// Reads the shared fields under fixed keys and rebuilds shapeSettings from ShapeCount
			// records named Shape.0., Shape.1. and so on. The entries are replaced wholesale, so a
			// stream without a key 0 record leaves no default entry.
			base.Read(reader);
			reader.ReadInt16("PenColor", ref this.penColor);
			reader.ReadInt16("PenWidth", ref this.penWidth);
			reader.ReadInt16("PenPattern", ref this.penPattern);
			reader.ReadUInt32("CGColor", ref this.cgColor);
			reader.ReadDouble("BasePoint.X", ref this.basePoint.X);
			reader.ReadDouble("BasePoint.Y", ref this.basePoint.Y);
			reader.ReadDouble("Vector.X", ref this.vector.X);
			reader.ReadDouble("Vector.Y", ref this.vector.Y);
			reader.ReadDouble("Radius", ref this.radius);
			reader.ReadString("BaseLineName", ref this.baseLineName);
			reader.ReadString("TextFamilyName", ref this.textFamilyName);
			reader.ReadBoolean("TextItalic", ref this.textItalic);
			reader.ReadBoolean("TextBold", ref this.textBold);
			reader.ReadInt16("TextColor", ref this.textColor);
			// The Baloon spellings in these keys must match the keys Write uses.
			reader.ReadInt16("BaloonColor", ref this.balloonColor);
			reader.ReadInt16("BaloonWidth", ref this.balloonWidth);
			this.shapeSettings.Clear();
			int shapeCount = 0;
			reader.ReadInt32("ShapeCount", ref shapeCount);
			// viewportID is reused across iterations; each record's own ViewportID key sets it
			// before it is used.
			uint viewportID = 0;
			for (int i = 0; i < shapeCount; i++)
			{
				string key = "Shape." + i + ".";
				ShapeSetting shape = new ShapeSetting();
				reader.ReadUInt32(key + "ViewportID", ref viewportID);
				shape.Read(reader, key);
				shapeSettings[viewportID] = shape;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Entity
		/// </summary>
		/// <param name="writer"></param>
		public override void Write(DictionaryWriter writer)
		{
			// Writes the same keys that Read expects. Entries for nonzero viewports that
			// FindViewport no longer finds are skipped, and shapeCount counts only written
			// entries, so the Shape.n. indices stay consecutive. ShapeCount is written last
			// because it is known only after the loop, and the tentative list is not written.
			base.Write(writer);
			writer.WriteInt16("PenColor", this.penColor);
			writer.WriteInt16("PenWidth", this.penWidth);
			writer.WriteInt16("PenPattern", this.penPattern);
			writer.WriteUInt32("CGColor", this.cgColor);
			writer.WriteDouble("BasePoint.X", this.basePoint.X);
			writer.WriteDouble("BasePoint.Y", this.basePoint.Y);
			writer.WriteDouble("Vector.X", this.vector.X);
			writer.WriteDouble("Vector.Y", this.vector.Y);
			writer.WriteDouble("Radius", this.radius);
			writer.WriteString("BaseLineName", this.baseLineName);
			writer.WriteString("TextFamilyName", this.textFamilyName);
			writer.WriteBoolean("TextItalic", this.textItalic);
			writer.WriteBoolean("TextBold", this.textBold);
			writer.WriteInt16("TextColor", this.textColor);
			writer.WriteInt16("BaloonColor", this.balloonColor);
			writer.WriteInt16("BaloonWidth", this.balloonWidth);
			int shapeCount = 0;
			foreach (uint key in this.shapeSettings.Keys)
			{
				if (key != 0)
				{
					Viewport viewport = FindViewport(key);
					if (viewport == null)
					{
						continue;
					}
				}
				string str = "Shape." + shapeCount + ".";
				ShapeSetting shape = shapeSettings[key];
				writer.WriteUInt32(str + "ViewportID", key);
				shape.Write(writer, str);
				shapeCount++;
			}
			writer.WriteInt32("ShapeCount", shapeCount);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Entity
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override bool GetParameter(string name, ref string value)
		{
			// Resolves a property name to its text form, trying the base class first; per-viewport
			// values use CurrentViewportID. The balloon names depend on orientation: Top and
			// Bottom exist only when IsTopBottom is true, Left and Right only when it is false,
			// and otherwise the method returns false. Top and Left map to balloon 1, Bottom and
			// Right to balloon 2.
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
			else if (parameterName == "Paint")
			{
				value = this.Paint.ToString();
			}
			else if (parameterName == "CGColor")
			{
				value = this.CGColor.ToString();
			}
			else if (parameterName == "BaseLineName")
			{
				value = this.BaseLineName;
			}
			else if (parameterName == "Radius")
			{
				value = this.Radius.ToString();
			}
			else if (parameterName == "StartAngle")
			{
				value = this.get_StartAngle(CurrentViewportID).ToString();
			}
			else if (parameterName == "SweepAngle")
			{
				value = this.get_SweepAngle(CurrentViewportID).ToString();
			}
			else if (parameterName == "EndAngle")
			{
				value = this.get_EndAngle(CurrentViewportID).ToString();
			}
			else if (parameterName == "ShowFloating")
			{
				value = this.get_ShowFloating(CurrentViewportID).ToString();
			}
			else if (parameterName == "ShowShape")
			{
				value = this.get_ShowShape(CurrentViewportID).ToString();
			}
			else if (parameterName == "DefaultHide")
			{
				value = this.DefaultHide.ToString();
			}
			else if (parameterName == "ShowTopBalloon")
			{
				if (IsTopBottom(CurrentViewport))
				{
					value = get_ShowBalloon1(CurrentViewportID).ToString();
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "TopBalloonOffset")
			{
				if (IsTopBottom(CurrentViewport))
				{
					value = get_BalloonOffset1(CurrentViewportID).ToString();
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "ShowLeftBalloon")
			{
				if (!IsTopBottom(CurrentViewport))
				{
					value = get_ShowBalloon1(CurrentViewportID).ToString();
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "LeftBalloonOffset")
			{
				if (!IsTopBottom(CurrentViewport))
				{
					value = get_BalloonOffset1(CurrentViewportID).ToString();
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "ShowBottomBalloon")
			{
				if (IsTopBottom(CurrentViewport))
				{
					value = get_ShowBalloon2(CurrentViewportID).ToString();
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "BottomBalloonOffset")
			{
				if (IsTopBottom(CurrentViewport))
				{
					value = get_BalloonOffset2(CurrentViewportID).ToString();
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "ShowRightBalloon")
			{
				if (!IsTopBottom(CurrentViewport))
				{
					value = get_ShowBalloon2(CurrentViewportID).ToString();
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "RightBalloonOffset")
			{
				if (!IsTopBottom(CurrentViewport))
				{
					value = get_BalloonOffset2(CurrentViewportID).ToString();
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "FontName")
			{
				value = this.TextFamilyName;
			}
			else if (parameterName == "Bold")
			{
				value = this.TextBold.ToString();
			}
			else if (parameterName == "Italic")
			{
				value = this.TextItalic.ToString();
			}
			else if (parameterName == "TextColor")
			{
				value = this.TextColor.ToString();
			}
			else if (parameterName == "BalloonColor")
			{
				value = this.BalloonColor.ToString();
			}
			else if (parameterName == "BalloonWidth")
			{
				value = this.BalloonWidth.ToString();
			}
			else if (parameterName == "BalloonDiameter")
			{
				// The diameter is shown while the radius is stored, so radius 2.5 reads as 5.
				double doubleValue = this.get_BalloonRadius(CurrentViewportID) * 2;
				value = doubleValue.ToString();
			}
			else if (parameterName == "FontSize")
			{
				value = this.get_TextSize(CurrentViewportID).ToString();
			}
			else if (parameterName == "FontRatio")
			{
				// Magnification 0.8 reads as 80.
				double doubleValue = this.get_TextMagnification(CurrentViewportID) * 100;
				value = doubleValue.ToString();
			}
			else if (parameterName == "CharVacancy")
			{
				value = this.get_TextSpace(CurrentViewportID).ToString();
			}
			else if (parameterName == "TextType")
			{
				value = this.get_TextType(CurrentViewportID).ToString();
			}
			else if (parameterName == "TextReverse")
			{
				value = this.get_TextReverse(CurrentViewportID).ToString();
			}
			else if (parameterName == "BasePoint")
			{
				Point center = BasePoint;
				value = center.ToString();
			}
			else
			{
				// Any remaining name may carry a bracketed number, read by
				// StringConvert.GetParameterBracketToDouble. OnXline[45] yields the circle point
				// for 45, and unknown names return false.
				double index = StringConvert.GetParameterBracketToDouble(name, 0);
				if (parameterName == "BasePoint")
				{
					value = this.BasePoint.ToString();
				}
				else if (parameterName == "CenterPoint")
				{
					value = this.CenterPoint.ToString();
				}
				else
				{
					if (!(parameterName == "OnXline"))
					{
						GC.KeepAlive(this);
						return false;
					}
					value = this.get_OnXlinePoint(index).ToString();
				}
			}
			return true;
		}

		/// <summary>
		/// Entity
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override bool SetParameter(string name, string value)
		{
			// Inverse of GetParameter. Parsed values go through the normal setters, so rounding,
			// clamping, manual switches and Backup all apply. Normal, Paint, CenterPoint and
			// OnXline can be read but are not accepted here.
			if (base.SetParameter(name, value))
			{
				return true;
			}
			string parameterName = StringConvert.GetParameterName(name);
			if (parameterName == "Vector")
			{
				Vector = Point.Parse(value);
			}
			else if (parameterName == "PenColor")
			{
				this.PenColor = StringConvert.ToInt16(value);
			}
			else if (parameterName == "PenWidth")
			{
				this.PenWidth = StringConvert.ToInt16(value);
			}
			else if (parameterName == "PenPattern")
			{
				this.PenPattern = StringConvert.ToInt16(value);
			}
			else if (parameterName == "CGColor")
			{
				this.CGColor = StringConvert.ToUInt32(value);
			}
			else if (parameterName == "BaseLineName")
			{
				this.BaseLineName = value;
			}
			else if (parameterName == "Radius")
			{
				Radius = StringConvert.ToDouble(value);
			}
			else if (parameterName == "StartAngle")
			{
				set_StartAngle(CurrentViewportID, StringConvert.ToDouble(value));
			}
			else if (parameterName == "SweepAngle")
			{
				set_SweepAngle(CurrentViewportID, StringConvert.ToDouble(value));
			}
			else if (parameterName == "EndAngle")
			{
				set_EndAngle(CurrentViewportID, StringConvert.ToDouble(value));
			}
			else if (parameterName == "ShowFloating")
			{
				set_ShowFloating(CurrentViewportID, StringConvert.ToBoolean(value));
			}
			else if (parameterName == "ShowShape")
			{
				set_ShowShape(CurrentViewportID, StringConvert.ToBoolean(value));
			}
			else if (parameterName == "DefaultHide")
			{
				DefaultHide = StringConvert.ToBoolean(value);
			}
			else if (parameterName == "ShowTopBalloon")
			{
				if (IsTopBottom(CurrentViewport))
				{
					set_ShowBalloon1(CurrentViewportID, StringConvert.ToBoolean(value));
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "TopBalloonOffset")
			{
				if (IsTopBottom(CurrentViewport))
				{
					set_BalloonOffset1(CurrentViewportID, StringConvert.ToDouble(value));
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "ShowLeftBalloon")
			{
				if (!IsTopBottom(CurrentViewport))
				{
					set_ShowBalloon1(CurrentViewportID, StringConvert.ToBoolean(value));
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "LeftBalloonOffset")
			{
				if (!IsTopBottom(CurrentViewport))
				{
					set_BalloonOffset1(CurrentViewportID, StringConvert.ToDouble(value));
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "ShowBottomBalloon")
			{
				if (IsTopBottom(CurrentViewport))
				{
					set_ShowBalloon2(CurrentViewportID, StringConvert.ToBoolean(value));
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "BottomBalloonOffset")
			{
				if (IsTopBottom(CurrentViewport))
				{
					set_BalloonOffset2(CurrentViewportID, StringConvert.ToDouble(value));
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "ShowRightBalloon")
			{
				if (!IsTopBottom(CurrentViewport))
				{
					set_ShowBalloon2(CurrentViewportID, StringConvert.ToBoolean(value));
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "RightBalloonOffset")
			{
				if (!IsTopBottom(CurrentViewport))
				{
					set_BalloonOffset2(CurrentViewportID, StringConvert.ToDouble(value));
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (parameterName == "FontName")
			{
				TextFamilyName = value;
			}
			else if (parameterName == "Bold")
			{
				TextBold = StringConvert.ToBoolean(value);
			}
			else if (parameterName == "Italic")
			{
				TextItalic = StringConvert.ToBoolean(value);
			}
			else if (parameterName == "TextColor")
			{
				TextColor = StringConvert.ToInt16(value);
			}
			else if (parameterName == "BalloonColor")
			{
				BalloonColor = StringConvert.ToInt16(value);
			}
			else if (parameterName == "BalloonWidth")
			{
				BalloonWidth = StringConvert.ToInt16(value);
			}
			else if (parameterName == "BalloonDiameter")
			{
				// The input is a diameter, so 10 stores radius 5.
				double doubleValue = StringConvert.ToDouble(value) * 0.5;
				set_BalloonRadius(CurrentViewportID, doubleValue);
			}
			else if (parameterName == "FontSize")
			{
				set_TextSize(CurrentViewportID, StringConvert.ToDouble(value));
			}
			else if (parameterName == "FontRatio")
			{
				// Percent to ratio: 80 stores 0.8.
				double doubleValue = StringConvert.ToDouble(value) * 0.01;
				set_TextMagnification(CurrentViewportID, doubleValue);
			}
			else if (parameterName == "CharVacancy")
			{
				set_TextSpace(CurrentViewportID, StringConvert.ToDouble(value));
			}
			else if (parameterName == "TextType")
			{
				// Parsed by name through StringConvert.ToEnum. Only Plane, Lean and VerticalLean
				// set the flag bits in set_TextType.
				set_TextType(CurrentViewportID, StringConvert.ToEnum<TextTypes>(value));
			}
			else if (parameterName == "TextReverse")
			{
				set_TextReverse(CurrentViewportID, StringConvert.ToBoolean(value));
			}
			else
			{
				// BasePoint is the last accepted name; anything else returns false.
				if (!(parameterName == "BasePoint"))
				{
					GC.KeepAlive(this);
					return false;
				}
				Point p = Point.Parse(value);
				BasePoint = p;
			}
			return true;
		}

		/// <summary>
		/// Entity
		/// </summary>
		/// <param name="errs"></param>
		/// <returns></returns>
		public override bool CheckParameters(StringCollection errs)
		{
			// Only the radius is validated. A radius of 0 or less fails, and a message is added
			// when a collection is given.
			bool flg = true;
			if (Radius <= 0)
			{
				flg = false;
				if (errs != null)
				{
					errs.Add("直径、もしくは半径に0以下の数値は指定できません");
				}
			}
			GC.KeepAlive(this);
			return flg;
		}

		/// <summary>
		/// Entity
		/// </summary>
		/// <returns></returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Names of the properties this entity offers for parameter linking, added to the base
			// class's list.
			StringCollection names = base.GetParameterNamesOfParameterLink();
			names.Add("Design.PenColor");
			names.Add("Design.PenWidth");
			names.Add("Design.PenPattern");
			names.Add("ArchiBaseLine.BaseLineName");
			names.Add("ArchiBaseLineBalloon.FontName");
			names.Add("ArchiBaseLineBalloon.Bold");
			names.Add("ArchiBaseLineBalloon.Italic");
			names.Add("Geometry.BasePoint");
			GC.KeepAlive(this);
			return names;
		}

		/// <summary>
		/// Entity
		/// </summary>
		/// <returns></returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Property IDs for the property grid. The four balloon entries are either the
			// Top/Bottom pair or the Left/Right pair, chosen by IsTopBottom for the current
			// viewport, matching what GetParameter and SetParameter accept.
			StringCollection list = base.GetPropertyIDs(arg);
			list.Add("Design.PenColor");
			list.Add("Design.PenWidth");
			list.Add("Design.PenPattern");
			list.Add("ArchiBaseLine.BaseLineName");
			list.Add("ArchiBaseLine.ShowFloating");
			list.Add("ArchiBaseLine.ShowShape");
			list.Add("ArchiBaseLine.Radius");
			list.Add("ArchiBaseLine.StartAngle");
			list.Add("ArchiBaseLine.EndAngle");
			list.Add("ArchiBaseLine.DefaultHide");
			if (IsTopBottom(CurrentViewport))
			{
				list.Add("ArchiBaseLine.ShowTopBalloon");
				list.Add("ArchiBaseLine.TopBalloonOffset");
				list.Add("ArchiBaseLine.ShowBottomBalloon");
				list.Add("ArchiBaseLine.BottomBalloonOffset");
			}
			else
			{
				list.Add("ArchiBaseLine.ShowLeftBalloon");
				list.Add("ArchiBaseLine.LeftBalloonOffset");
				list.Add("ArchiBaseLine.ShowRightBalloon");
				list.Add("ArchiBaseLine.RightBalloonOffset");
			}
			list.Add("ArchiBaseLineBalloon.FontName");
			list.Add("ArchiBaseLineBalloon.Bold");
			list.Add("ArchiBaseLineBalloon.Italic");
			list.Add("ArchiBaseLineBalloon.TextColor");
			list.Add("ArchiBaseLineBalloon.BalloonColor");
			list.Add("ArchiBaseLineBalloon.BalloonWidth");
			list.Add("ArchiBaseLineBalloon.BalloonDiameter");
			list.Add("ArchiBaseLineBalloon.FontSize");
			list.Add("ArchiBaseLineBalloon.FontRatio");
			list.Add("ArchiBaseLineBalloon.CharVacancy");
			list.Add("ArchiBaseLineBalloon.TextType");
			list.Add("ArchiBaseLineBalloon.TextReverse");
			list.Add("Geometry.BasePoint");
			GC.KeepAlive(this);
			return list;
		}

		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			//作成失敗
			DrawEntity entity = base.CreateBasicDrawEntity(drawingSurface);
			// Builds the draw entity from the primitive for this surface's viewport ID. In
			// draft-area mode on a bar viewport, the primitive first takes the command panel's
			// balloon and text values. The base point, carried through the surface transform and
			// scale, is added as the search range.
			if (entity == null)
			{
				return null;
			}
			Primitive archiBaseLine = GetPrimitive(drawingSurface, drawingSurface.ViewportID);
			if (archiBaseLine != null)
			{
				if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.DrawDraftArea
					&& Viewport.IsViewportBarID((int)drawingSurface.ViewportID))
				{
					SetCommandPreviousValue(archiBaseLine);
				}
				archiBaseLine.AddDrawItemsToDrawEntity(entity, drawingSurface);
			}
			Point point = BasePoint;
			if (drawingSurface != null)
			{
				Matrix matrix = drawingSurface.TransformMatrix;
				point *= matrix;
				point *= drawingSurface.TransformScale;
			}
			PointF basePoint = point.op_Implicit();
			entity.AddSearchRange(basePoint);
			GC.KeepAlive(this);
			return entity;
		}

		/// <summary>
		/// No hidden-line or shading entity is produced for this type.
		/// </summary>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
		{
			return null;
		}

		/// <summary>Entity</summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			return null;
		}

		/// <summary>Entity</summary>
		public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			// Exports one primitive when the entity is drawn. On a paper layout, both the viewport
			// ID and the surface passed to GetPrimitive come from the base viewport, so external
			// settings and clipping follow that viewport.
			if (!this.IsDraw(drawingSurface))
			{
				return null;
			}

			UInt32 viewportID;
			IDrawingSurface layoutViewport;
			if (drawingSurface.Type == DrawingSurfaceType.PaperLayout)
			{
				viewportID = drawingSurface.BaseViewport.ViewportID;
				//layoutViewportは設定ないが、外部参照対応のため用意
				layoutViewport = drawingSurface.BaseViewport;
			}
			else
			{
				viewportID = drawingSurface.ViewportID;
				layoutViewport = drawingSurface;
			}

			ExportPrimitives results = new ExportPrimitives();
			Primitive archiBaseLine = GetPrimitive(layoutViewport, viewportID);
			if (archiBaseLine != null)
			{
				results.Add(archiBaseLine);
			}
			GC.KeepAlive(this);
			return results;
		}

		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Snap points: the floating arc itself is always added. When the shape is drawn, the
			// center, both ends and each visible balloon's center, inner and outer points are
			// added too. Each point on the arc is named OnXline[angle], with its angle on the
			// floating arc, which GetParameter later resolves through get_OnXlinePoint.
			SearchPoints points = new SearchPoints();
			String searchOnXlineName = "OnXline";
			uint viewportID = drawingSurface.ViewportID;
			Arc arc = GetDrawFloating(drawingSurface);
			if (IsDrawShape(drawingSurface))
			{
				Point startPointLakedenter = get_StartPoint(drawingSurface);
				double startPointLakedangle = arc.GetAngle(startPointLakedenter);
				Point startPointSpeakInside = get_StartBalloonInnerPoint(drawingSurface);
				double startPointSpeakInsideAngle = arc.GetAngle(startPointSpeakInside);
				Point startPointSpeakCenter = get_StartBalloonCenterPoint(drawingSurface);
				double startPointSpeakCenterAngle = arc.GetAngle(startPointSpeakCenter);
				Point startPointSpeakOutside = get_StartBalloonOuterPoint(drawingSurface);
				double startPointSpeakOutsideAngle = arc.GetAngle(startPointSpeakOutside);
				Point endPointLakedenter = get_EndPoint(drawingSurface);
				double endPointLakedangle = arc.GetAngle(endPointLakedenter);
				Point endPointSpeakInside = get_EndBalloonInnerPoint(drawingSurface);
				double endPointSpeakInsideAngle = arc.GetAngle(endPointSpeakInside);
				Point endPointSpeakCenter = get_EndBalloonCenterPoint(drawingSurface);
				double endPointSpeakCenterAngle = arc.GetAngle(endPointSpeakCenter);
				Point endPointSpeakOutside = get_EndBalloonOuterPoint(drawingSurface);
				double endPointSpeakOutsideAngle = arc.GetAngle(endPointSpeakOutside);
				// ベースライン
				{
					// 中心
					Point p = BasePoint;
					points.AddArchiBaseLine("BasePoint", BaseLineName + "の中心", p, drawingSurface);
					// 始点
					{
						Point p2 = get_StartPoint(drawingSurface);
						points.AddArchiBaseLine(searchOnXlineName + "[" + startPointLakedangle + "]", BaseLineName + "の端点", p2, drawingSurface);
						// 記号の中心
						if (get_ShowBalloonS(viewportID))
						{
							Point p3 = get_StartBalloonCenterPoint(drawingSurface);
							points.AddArchiBaseLine(searchOnXlineName + "[" + startPointSpeakCenterAngle + "]", BaseLineName + "の記号の中心", p3, drawingSurface);
							// The inner point is added only for a nonzero offset; with offset 0 it
							// would coincide with the end point.
							if (get_BalloonOffsetS(viewportID) != 0)
							{
								Point p4 = get_StartBalloonInnerPoint(drawingSurface);
								points.AddArchiBaseLine(searchOnXlineName + "[" + startPointSpeakInsideAngle + "]", BaseLineName + "の記号の中点", p4, drawingSurface);
							}
							Point p5 = get_StartBalloonOuterPoint(drawingSurface);
							points.AddArchiBaseLine(searchOnXlineName + "[" + startPointSpeakOutsideAngle + "]", BaseLineName + "の記号の中点", p5, drawingSurface);
						}
					}
					// 終点
					{
						Point p2 = get_EndPoint(drawingSurface);
						points.AddArchiBaseLine(searchOnXlineName + "[" + endPointLakedangle + "]", BaseLineName + "の端点", p2, drawingSurface);
						// 記号
						if (get_ShowBalloonE(viewportID))
						{
							Point p3 = get_EndBalloonCenterPoint(drawingSurface);
							points.AddArchiBaseLine(searchOnXlineName + "[" + endPointSpeakCenterAngle + "]", BaseLineName + "の記号の中心", p3, drawingSurface);
							if (get_BalloonOffsetE(viewportID) != 0)
							{
								Point p4 = get_EndBalloonInnerPoint(drawingSurface);
								points.AddArchiBaseLine(searchOnXlineName + "[" + endPointSpeakInsideAngle + "]", BaseLineName + "の記号の中点", p4, drawingSurface);
							}
							Point p5 = get_EndBalloonOuterPoint(drawingSurface);
							points.AddArchiBaseLine(searchOnXlineName + "[" + endPointSpeakOutsideAngle + "]", BaseLineName + "の記号の中点", p5, drawingSurface);
						}
					}
				}
			}
			points.AddArchiBaseLine(searchOnXlineName, BaseLineName, arc, drawingSurface);
			GC.KeepAlive(this);
			return points;
		}

		/// <summary>Entity</summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface, Point point)
		{
			// Builds the editing handles. A radius handle goes at the middle of the floating arc.
			// When the shape is drawn, an angle handle goes at each end, and each visible balloon
			// adds an offset handle at that end plus an angle and an offset handle at its center.
			// A rotation handle is added only for viewports whose BasePlaneNormal passes IsNearXY,
			// and a move handle at the base point is always added.
			Trackers trackers = new Trackers();
			uint viewportID = drawingSurface.ViewportID;
			Arc arc = GetDrawShape(drawingSurface);
			Arc floatingArc = GetDrawFloating(drawingSurface);
			Point vector = floatingArc.Middle - floatingArc.Center;
			vector = vector.UnitVector();
			Point floatingPoint = floatingArc.Middle;
			Tracker baseLineRadiusTracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "CenterPoint", floatingPoint, floatingArc.Center, arc.Normal, vector, this.Radius);
			trackers.Add(baseLineRadiusTracker);
			if (this.IsDrawShape(drawingSurface))
			{
				double balloonSOffset, balloonEOffset, balloonSize;
				double sweep = get_SweepAngle(viewportID);
				// Here the balloon size is the radius in degrees, not the diameter, so sPow and
				// ePow are the balloon centers: start - offset - radius and end + offset + radius.
				double sweepToAngle = drawingSurface.TransformScale * Radius * 2 * System.Math.PI / 360;
				balloonSOffset = get_BalloonOffsetS(viewportID) / sweepToAngle;
				if (sweep < 0)
				{
					balloonSOffset = -balloonSOffset;
				}
				balloonEOffset = get_BalloonOffsetE(viewportID) / sweepToAngle;
				if (sweep < 0)
				{
					balloonEOffset = -balloonEOffset;
				}
				balloonSize = get_BalloonRadius(viewportID) / sweepToAngle;
				if (sweep < 0)
				{
					balloonSize = -balloonSize;
				}
				// endPow holds the start angle and sweepPow the end angle; these are the angles
				// the end handles start from.
				double endPow = get_StartAngle(viewportID);
				double sPow = get_StartAngle(viewportID) - balloonSOffset - balloonSize;
				double sweepPow = get_EndAngle(viewportID);
				double ePow = get_EndAngle(viewportID) + balloonEOffset + balloonSize;
				Tracker startAngleTracker, showTopBalloonTracker, topBalloonOffsetTracker, startBalloonAngleTracker;
				//スタート地点　角度変更
				{
					Point p = arc.S;
					startAngleTracker = CreateArchiBaseLineModifyAngleTracker(drawingSurface, "StartPoint", p, arc.Center, arc.Normal, arc.Vector, endPow);
					if (startAngleTracker != null)
					{
						startAngleTracker.Mode = TrackerMode.Angle;
					}
					trackers.Add(startAngleTracker);
					//バルーン
					if (get_ShowBalloonS(viewportID))
					{
						//スタート地点からオフセットを変えるトラッカー
						{
							Point p1 = arc.S;
							// The offset handle at the arc start uses FixAngle mode and the
							// balloon tracker color.
							showTopBalloonTracker = CreateArchiBaseLineModifyOffsetTracker(drawingSurface, "StartPoint", p1, arc.Center, arc.Normal, arc.Vector, endPow);
							if (showTopBalloonTracker != null)
							{
								showTopBalloonTracker.Mode = TrackerMode.FixAngle;
								showTopBalloonTracker.ClientColorNo = SystemColorNo.TrackerBalloon;
							}
							trackers.Add(showTopBalloonTracker);
						}
						//バルーンスタート地点　角度変更
						{
							Point p2 = get_StartBalloonCenterPoint(drawingSurface);
							topBalloonOffsetTracker = CreateArchiBaseLineModifyAngleTracker(drawingSurface, "StartBalloonCenterPoint", p2, arc.Center, arc.Normal, arc.Vector, sPow);
							if (topBalloonOffsetTracker != null)
							{
								topBalloonOffsetTracker.Mode = TrackerMode.Angle;
							}
							trackers.Add(topBalloonOffsetTracker);
						}

						//バルーンスタート地点　オフセット変更
						{
							Point p2 = get_StartBalloonCenterPoint(drawingSurface);
							startBalloonAngleTracker = CreateArchiBaseLineModifyOffsetTracker(drawingSurface, "StartBalloonCenterPoint", p2, arc.Center, arc.Normal, arc.Vector, sPow);
							if (startBalloonAngleTracker != null)
							{
								startBalloonAngleTracker.Mode = TrackerMode.FixAngle;
								startBalloonAngleTracker.ClientColorNo = SystemColorNo.TrackerBalloon;
							}
							trackers.Add(startBalloonAngleTracker);
						}
					}
				}
				//エンド地点　角度変更
				Tracker endpowTracker, showbottomBalloonTracker, bottomBalloonOffsetTracker, endBalloonAngleTracker;
				{
					Point p = get_EndPoint(drawingSurface);
					endpowTracker = CreateArchiBaseLineModifyAngleTracker(drawingSurface, "EndPoint", p, arc.Center, arc.Normal, arc.Vector, sweepPow);
					if (endpowTracker != null)
					{
						endpowTracker.Mode = TrackerMode.Angle;
					}
					trackers.Add(endpowTracker);
					//バルーン
					if (get_ShowBalloonE(viewportID))
					{
						//エンド地点からオフセットを変えるトラッカー
						{
							Point p1 = get_EndPoint(drawingSurface);
							showbottomBalloonTracker = CreateArchiBaseLineModifyOffsetTracker(drawingSurface, "EndPoint", p1, arc.Center, arc.Normal, arc.Vector, sweepPow);
							if (showbottomBalloonTracker != null)
							{
								showbottomBalloonTracker.Mode = TrackerMode.FixAngle;
								showbottomBalloonTracker.ClientColorNo = SystemColorNo.TrackerBalloon;
							}
							trackers.Add(showbottomBalloonTracker);
						}
						//バルーン　角度変更
						{
							Point p1 = get_EndBalloonCenterPoint(drawingSurface);
							bottomBalloonOffsetTracker = CreateArchiBaseLineModifyAngleTracker(drawingSurface, "EndBalloonCenterPoint", p1, arc.Center, arc.Normal, arc.Vector, ePow);
							if (bottomBalloonOffsetTracker != null)
							{
								bottomBalloonOffsetTracker.Mode = TrackerMode.Angle;
							}
							trackers.Add(bottomBalloonOffsetTracker);
						}
						//バルーン　位置変更
						{
							Point p1 = get_EndBalloonCenterPoint(drawingSurface);
							endBalloonAngleTracker = CreateArchiBaseLineModifyOffsetTracker(drawingSurface, "EndBalloonCenterPoint", p1, arc.Center, arc.Normal, arc.Vector, ePow);
							if (endBalloonAngleTracker != null)
							{
								endBalloonAngleTracker.Mode = TrackerMode.FixAngle;
								endBalloonAngleTracker.ClientColorNo = SystemColorNo.TrackerBalloon;
							}
							trackers.Add(endBalloonAngleTracker);
						}
					}
				}
			}
			//回転トラッカー
			Viewport viewport = drawingSurface as Viewport;
			// The rotation handle sits on the base point, with the angle of the vector's
			// perpendicular.
			if (viewport != null)
			{
				Point p = viewport.BasePlaneNormal;
				if (p.IsNearXY())
				{
					Point vector1 = this.Vector;
					Point v = vector1.Vertical();
					Point point1 = BasePoint;
					Tracker rotateTracker = base.CreateRotateTracker(drawingSurface, point1, v.AngleXY());
					trackers.Add(rotateTracker);
				}
			}
			//移動トラッカー
			Point movePoint = BasePoint;
			Tracker moveTracker = base.CreateMoveTracker(drawingSurface, movePoint);
			trackers.Add(moveTracker);
			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>Entity</summary>
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			// Never clipped by the viewport box or margin, so trimming is left to
			// GetDrawShapeOfViewportArc.
			return true;
		}

		/// <summary>Entity</summary>
		public override bool IsMarginClip(Viewport viewport)
		{
			return false;
		}

		/// <summary>Entity</summary>
		public override bool IsSelectDrawingMode(DrawingMode drawingMode)
		{
			// Selectable only in plane drawing mode.
			return drawingMode == DrawingMode.Plane;
		}

		/// <summary>Entity</summary>
		public override bool IsDraw(IDrawingSurface drawingSurface)
		{
			// Drawn when the base class allows it and either the shape or the floating form is
			// visible.
			if (base.IsDraw(drawingSurface) == false)
				return false;

			return IsDrawShape(drawingSurface) || IsDrawFloating(drawingSurface);
		}

		/// <summary>Entity</summary>
		public override bool IsShading(Viewport viewport)
		{
			return false;
		}

		/// <summary>ShadingEntity</summary>
		public override ArchiBaseLineItem CreateShadingArchiBaseLineItem(ShadingDocument shadingDocument)
		{
			// Shading output is null for a hidden default or when grid line marks are off.
			// Otherwise the arc is re-expressed with its reference vector pointing at the default
			// start, start angle 0 and the matching sweep, then grown to cover every viewport's
			// arc. The item records center, name, radius, vector and sweep.
			if (this.DefaultHide)
			{
				return null;
			}
			ShadingSettings cSetting = shadingDocument.Settings;
			if (cSetting != null && ((ShadingCreateSettings)cSetting).CreateGridLineMark)
			{
				ArchiBaseLineItem item = new ArchiBaseLineItem();
				item.Center = (ValleLia.Math.PointF)this.BasePoint;
				item.Text = this.BaseLineName;
				item.Radius = this.Radius;
				Arc arc = new Arc();
				arc.Center = this.BasePoint;
				arc.Vector = this.Vector;
				arc.Normal = this.Normal;
				arc.Radius = this.Radius;
				arc.StartAngle = this.DefaultStartAngle;
				arc.SweepAngle = this.DefaultSweepAngle;
				Point start = arc.S;
				Point end = arc.E;
				// Re-basing the vector on the start point makes the start angle 0 and puts the end
				// at GetAngle(end).
				arc.Vector = (start - this.BasePoint).UnitVector();
				arc.StartAngle = 0;
				arc.SweepAngle = Angle.Revise360(arc.GetAngle(end));
				// Each pass may grow the merged arc. Passes repeat while something changed, at
				// most one more time than the number of entries.
				int loopCount = shapeSettings.Keys.Count;
				bool isArchiBaseLine;
				do
				{
					isArchiBaseLine = false;
					foreach (uint viewportID in shapeSettings.Keys)
					{
						if (viewportID != 0)
						{
							Arc sArc = new Arc();
							sArc.Center = this.BasePoint;
							sArc.Vector = this.Vector;
							sArc.Normal = this.Normal;
							sArc.Radius = this.Radius;
							sArc.StartAngle = this.get_StartAngle(viewportID);
							sArc.SweepAngle = this.get_SweepAngle(viewportID);
							// If the viewport arc's start lies inside the merged arc and its end
							// is inside too, nothing changes. If its end lies beyond, the merged
							// sweep is stretched to reach it.
							if (!arc.S.IsNear(sArc.S))
							{
								if (arc.IsInAngleRange(arc.GetAngle(sArc.S)))
								{
									if (!arc.E.IsNear(sArc.E))
									{
										if (arc.IsInAngleRange(arc.GetAngle(sArc.E)))
										{
											continue;
										}
									}
									if (!arc.E.IsNear(sArc.E))
									{
										arc.SweepAngle = Angle.Revise360(arc.GetAngle(sArc.E));
										isArchiBaseLine = true;
									}
									continue;
								}
							}
							// If the viewport arc's end is inside but its start is outside, the
							// merged arc is re-based on the viewport arc's start while keeping its
							// end.
							if (!arc.E.IsNear(sArc.E))
							{
								if (arc.IsInAngleRange(arc.GetAngle(sArc.E)))
								{
									end = arc.E;
									arc.Vector = (sArc.S - this.BasePoint).UnitVector();
									arc.StartAngle = 0;
									arc.SweepAngle = Angle.Revise360(arc.GetAngle(end));
									isArchiBaseLine = true;
									continue;
								}
							}
							// If the merged start lies within the viewport arc, the viewport arc
							// replaces it entirely.
							if (sArc.IsInAngleRange(sArc.GetAngle(arc.S)))
							{
								start = sArc.S;
								end = sArc.E;
								arc.Vector = (start - this.BasePoint).UnitVector();
								arc.StartAngle = 0;
								arc.SweepAngle = Angle.Revise360(arc.GetAngle(end));
								isArchiBaseLine = true;
							}
						}
					}
					--loopCount;
				}
				while (isArchiBaseLine && loopCount >= 0);
				item.Vector = (ValleLia.Math.PointF)arc.Vector;
				item.StartAngle = 0;
				item.SweepAngle = arc.SweepAngle;
				GC.KeepAlive(this);
				return item;
			}
			return null;
		}

		/// <summary>Entity</summary>
		public override Box GetBoundingBox()
		{
			// Square box of side 2 * Radius around the center, with zero depth, covering the whole
			// circle rather than just the arc.
			Box bound = new Box();
			bound.Width = this.Radius * 2;
			bound.Height = this.Radius * 2;
			bound.Depth = 0;
			Point point1 = this.CenterPoint;
			bound.Center = point1;
			Point normal = this.Normal;
			bound.Normal = normal;
			Point vector = this.Vector;
			bound.Vector = vector;
			return bound;
		}

		public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
		{
			// Copies one viewport's settings to another. The angle group is copied only when the
			// source manages its angles, the size group only when it manages sizes, and the hide
			// areas always. The source list is fetched before the target is cleared and is then
			// re-added span by span.
			base.CopyViewportInfo(sourceViewportID, copyViewportID);
			Backup(BackupHiddenLinesMode.Shared);
			if (this.get_ManualedPoint(sourceViewportID))
			{
				set_StartAngle(copyViewportID, get_StartAngle(sourceViewportID));
				set_SweepAngle(copyViewportID, get_SweepAngle(sourceViewportID));
			}
			if (this.get_ManualedSize(sourceViewportID))
			{
				set_ShowFloating(copyViewportID, get_ShowFloating(sourceViewportID));
				set_ShowShape(copyViewportID, get_ShowShape(sourceViewportID));
				set_ShowBalloonS(copyViewportID, get_ShowBalloonS(sourceViewportID));
				set_ShowBalloonE(copyViewportID, get_ShowBalloonE(sourceViewportID));
				set_BalloonRadius(copyViewportID, get_BalloonRadius(sourceViewportID));
				set_BalloonOffsetS(copyViewportID, get_BalloonOffsetS(sourceViewportID));
				set_BalloonOffsetE(copyViewportID, get_BalloonOffsetE(sourceViewportID));
				set_TextSize(copyViewportID, get_TextSize(sourceViewportID));
				set_TextMagnification(copyViewportID, get_TextMagnification(sourceViewportID));
				set_TextSpace(copyViewportID, get_TextSpace(sourceViewportID));
				set_TextType(copyViewportID, get_TextType(sourceViewportID));
				set_TextReverse(copyViewportID, get_TextReverse(sourceViewportID));
			}
			List<HideArea> hideAreaList = get_HideAreaList(sourceViewportID);
			ClearHideArea(copyViewportID);
			foreach (HideArea item in hideAreaList)
			{
				this.SetHideArea(copyViewportID, item.StartAngle, item.SweepAngle);
			}
		}

		public override void ReplacedEntityID(ReplacedInformation info)
		{
			// Rebuilds the settings for a replaced entity. Key 0 is copied, and every other entry
			// is moved to the ID that info.Dictionary maps it to; unmapped entries and entries
			// mapped to 0 are dropped. Then the same-name viewport IDs are adjusted for the copied
			// viewport.
			base.ReplacedEntityID(info);
			Dictionary<uint, ShapeSetting> settings = new Dictionary<uint, ShapeSetting>();
			ShapeSetting baseShape = shapeSettings[0];
			ShapeSetting defaultShape = new ShapeSetting();
			defaultShape.Copy(baseShape);
			settings[0] = defaultShape;
			ShapeSetting sameNameShape = null;
			foreach (uint viewportID in this.shapeSettings.Keys)
			{
				if (viewportID == info.CopyViewportID)
				{
					sameNameShape = shapeSettings[viewportID];
				}
				uint viewportSameID = 0;
				if (info.Dictionary.TryGetValue(viewportID, out viewportSameID) == false)
				{
					continue;
				}
				if (viewportSameID == 0)
				{
					continue;
				}
				ShapeSetting setting2 = shapeSettings[viewportID];
				ShapeSetting cloneShape = new ShapeSetting();
				cloneShape.Copy(setting2);
				settings[viewportSameID] = cloneShape;
			}
			// If the copied viewport had its own entry and the default is hidden, only the first
			// same-name ID is considered. When that ID is nonzero, everything but key 0 is dropped
			// and it receives the copied entry. If the default is not hidden, every nonzero
			// same-name ID receives a copy. Without an entry, the same-name IDs lose theirs.
			if (info.CopyViewportID != 0)
			{
				if (sameNameShape != null)
				{
					if (this.DefaultHide)
					{
						foreach (uint sameID in info.ViewportSameNameIDs)
						{
							if (sameID != 0)
							{
								ShapeSetting shape = settings[0].Clone();
								settings.Clear();
								settings[0] = shape;
								settings[sameID] = sameNameShape.Clone();
							}
							break;
						}
					}
					else
					{
						foreach (uint sameID in info.ViewportSameNameIDs)
						{
							if (sameID == 0)
							{
								continue;
							}
							ShapeSetting shape = sameNameShape.Clone();
							settings[sameID] = shape;
						}
					}
				}
				else
				{
					foreach (uint sameID in info.ViewportSameNameIDs)
					{
						if (sameID == 0)
						{
							continue;
						}
						settings.Remove(sameID);
					}
				}
			}
			// The rebuilt dictionary replaces the old one wholesale.
			shapeSettings = settings;
		}

		public override PointArray GetBasePointForOverlapEntity()
		{
			// External entities report their base point shifted by the XY part of
			// ExternalBasePoint, matching the comparison in IsNearShapeForOverlapEntity.
			PointArray ptary = new PointArray();
			Point p = BasePoint;
			ptary.Add(p);
			if (this.IsExternal)
			{
				Point p1 = base.ExternalBasePoint;
				Point delta = new Point(p1.X, p1.Y, 0);
				ptary.Move(delta);
			}
			GC.KeepAlive(this);
			return ptary;
		}

		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			// Two base lines overlap when radius, offset-adjusted center, vector, normal, name and
			// hidden state all match. Angles and per-viewport settings are not compared.
			ArchiBaseLineArc setting = dbEntity as ArchiBaseLineArc;
			if (setting == null)
			{
				return false;
			}
			if (!Calc.IsNearValue(this.radius, setting.radius))
			{
				GC.KeepAlive(this);
				return false;
			}
			Point dBasePoint = BasePoint;
			Point sBasePoint = setting.BasePoint;
			if (this.IsExternal)
			{
				Point dOffset = base.ExternalBasePoint;
				Point dMove = new Point(dOffset.X, dOffset.Y, 0);
				dBasePoint += dMove;
			}
			if (setting.IsExternal)
			{
				Point sOffset = setting.ExternalBasePoint;
				Point sMove = new Point(sOffset.X, sOffset.Y, 0);
				sBasePoint += sMove;
			}
			if (!dBasePoint.IsNear(sBasePoint))
			{
				GC.KeepAlive(this);
				return false;
			}
			Point sVector = setting.Vector;
			Point vector = Vector;
			if (!vector.IsNear(sVector))
			{
				GC.KeepAlive(this);
				return false;
			}
			Point sNormal = setting.Normal;
			Point normal = Normal;
			if (!normal.IsNear(sNormal))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.baseLineName != setting.baseLineName)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.DefaultHide != setting.DefaultHide)
			{
				GC.KeepAlive(this);
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		#region IArc メンバ
		/// <summary>
		/// Translates the center after Backup; the Z of the move vector is dropped by the Point2D
		/// store.
		/// </summary>
		public virtual void Move(MoveArg arg)
		{
			Point p = new Point(this.basePoint.X, this.basePoint.Y, 0);
			Backup();
			p += arg.MoveVector;
			this.basePoint = new Point2D(p.X, p.Y);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Rotates the center about arg.BasePoint, and the reference vector by the matrix alone,
		/// keeping only X and Y. The stored angles stay unchanged because they are measured from
		/// the rotated vector.
		/// </summary>
		public virtual void Rotate(RotateArg arg)
		{
			Point p1 = new Point(this.basePoint.X, this.basePoint.Y, 0);
			Point p2 = new Point(this.vector.X, this.vector.Y, 0);
			Backup();
			p1 -= arg.BasePoint;
			p1 *= arg.RotateMatrix;
			p1 += arg.BasePoint;
			p2 *= arg.RotateMatrix;
			this.basePoint = new Point2D(p1.X, p1.Y);
			this.vector = new Point2D(p2.X, p2.Y);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Scales the center about arg.BasePoint, and the radius, by arg.Scale. For the current
		/// viewport only, it also scales the balloon offsets, balloon radius, text size and
		/// spacing, after switching that viewport's size group to manual. With scale 2, radius 50
		/// and offset 3 become 100 and 6 in the current viewport, while other viewports keep their
		/// balloon values.
		/// </summary>
		public virtual void Scale(ScaleArg arg)
		{
			Point p1 = new Point(this.basePoint.X, this.basePoint.Y, 0);
			Backup();
			p1 -= arg.BasePoint;
			p1 *= arg.Scale;
			double scale = arg.Scale;
			this.Radius *= scale;
			uint viewportID = this.CurrentViewportID;
			if (this.get_ManualedSize(viewportID) == false)
			{
				this.set_ManualedSize(viewportID, true);
			}
			scale = arg.Scale;
			this.set_BalloonOffsetS(viewportID, this.get_BalloonOffsetS(viewportID) * scale);
			scale = arg.Scale;
			this.set_BalloonOffsetE(viewportID, this.get_BalloonOffsetE(viewportID) * scale);
			scale = arg.Scale;
			this.set_BalloonRadius(viewportID, this.get_BalloonRadius(viewportID) * scale);
			scale = arg.Scale;
			this.set_TextSize(viewportID, this.get_TextSize(viewportID) * scale);
			scale = arg.Scale;
			this.set_TextSpace(viewportID, this.get_TextSpace(viewportID) * scale);
			p1 += arg.BasePoint;
			this.basePoint = new Point2D(p1.X, p1.Y);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Mirrors the center and vector about arg.BasePoint and normalizes the vector in XY. An
		/// odd number of reversed axes flips the turning direction. Then, for the default and every
		/// viewport with manual angles, the span is mirrored (new start = -sweep - start, same
		/// sweep). For the default and every viewport with manual sizes, the S and E balloon flags
		/// and offsets are swapped. Start 30 with sweep 60 gives a start of -90 before
		/// Angle.Revise.
		/// </summary>
		public virtual void Reverse(ReverseArg arg)
		{
			Point p1 = new Point(this.basePoint.X, this.basePoint.Y, 0);
			Point p2 = new Point(this.vector.X, this.vector.Y, 0);
			Backup();

			bool reverseX = arg.ReverseX;
			bool reverseY = arg.ReverseY;
			bool reverseZ = arg.ReverseZ;
			p1 -= arg.BasePoint;
			p1.Reverse(reverseX, reverseY, reverseZ);
			p2.Reverse(reverseX, reverseY, reverseZ);
			p1 += arg.BasePoint;
			p2 = p2.UnitVectorXY();
			// XOR of the three axis flags: X alone or Y alone flips the direction, while X and Y
			// together do not.
			bool isReverseAngle = false;
			if (reverseX)
			{
				isReverseAngle = true;
			}
			if (reverseY)
			{
				isReverseAngle = !isReverseAngle;
			}
			if (reverseZ)
			{
				isReverseAngle = !isReverseAngle;
			}
			if (isReverseAngle)
			{
				foreach (uint viewportID in this.shapeSettings.Keys)
				{
					if (viewportID == 0 || this.get_ManualedPoint(viewportID))
					{
						double sweep = this.get_SweepAngle(viewportID);
						double startAngle = -this.get_SweepAngle(viewportID);
						double startValue = 0;
						startValue = startAngle - this.get_StartAngle(viewportID);
						this.set_StartAngle(viewportID, Angle.Revise(startValue));
						this.set_SweepAngle(viewportID, sweep);
					}
					if (viewportID == 0 || this.get_ManualedSize(viewportID))
					{
						bool balloonS = this.get_ShowBalloonS(viewportID);
						this.set_ShowBalloonS(viewportID, this.get_ShowBalloonE(viewportID));
						this.set_ShowBalloonE(viewportID, balloonS);
						double balloonOffset = this.get_BalloonOffsetS(viewportID);
						this.set_BalloonOffsetS(viewportID, this.get_BalloonOffsetE(viewportID));
						this.set_BalloonOffsetE(viewportID, balloonOffset);
					}
				}
			}
			this.basePoint = new Point2D(p1.X, p1.Y);
			this.vector = new Point2D(p2.X, p2.Y);
			GC.KeepAlive(this);
		}

		public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
		{
			// When IsBaseOppositePoint is set, the center moves toward the floating arc's middle
			// by the radius change, so the point opposite that middle stays put. Going from radius
			// 100 to 120 moves the center 20 toward the middle, and the opposite point remains 100
			// behind the old center.
			Backup();
			if (arg.IsBaseOppositePoint)
			{
				Arc vport = GetDrawFloating(CurrentViewport);
				Point distance = vport.Middle - BasePoint;
				Point dPoint = distance.UnitVector() * (arg.Radius - vport.Radius);
				Point radiusPoint = BasePoint + dPoint;
				BasePoint = radiusPoint;
			}
			Radius = arg.Radius;
		}

		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Resolves both named points through GetParameter, lets MeasureMoveArc move the
			// current viewport's floating arc, and takes the new radius and center from it.
			// Identical names, or any name that does not resolve, return false; once the names
			// differ, Backup has already run.
			String temp = null;
			if (arg.BasePointName == arg.MovePointName)
			{
				GC.KeepAlive(this);
				return false;
			}
			Backup();
			temp = null;
			if (this.GetParameter(arg.BasePointName, ref temp) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			Point basePoint = Point.Parse(temp);
			if (this.GetParameter(arg.MovePointName, ref temp) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			Point movePoint = Point.Parse(temp);
			Arc vport = GetDrawFloating(CurrentViewport);
			if (arg.MeasureMoveArc(ref vport, basePoint, movePoint) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			Radius = vport.Radius;
			BasePoint = vport.Center;
			return true;
		}

		#endregion

		/// <param name="isTrimming">trim：true extand：false</param>
		public void ModifyAngle(ModifyAngleArg arg, bool isTrimming, IDrawingSurface drawingSurface)
		{
			// Changes one viewport's angles from a handle drag, making its angle group manual
			// first. A Start handle adds arg.Angle to the start, which keeps the end fixed through
			// set_StartAngle; an End handle adds it to the sweep. When isTrimming is false, the
			// start may move forward at most by the current sweep and the end back at most by the
			// sweep. So sweep 60 with a drag of 80 at the start moves it only 60.
			Backup();
			uint viewportID = drawingSurface.ViewportID;
			if (this.get_ManualedPoint(viewportID) == false)
			{
				set_ManualedPoint(viewportID, true);
			}
			if (arg.Name.StartsWith("Start"))
			{
				double angle = arg.Angle;
				if (isTrimming == false && angle > get_SweepAngle(viewportID))
				{
					angle = get_SweepAngle(viewportID);
				}
				set_StartAngle(viewportID, get_StartAngle(viewportID) + angle);
			}
			else if (arg.Name.StartsWith("End"))
			{
				double angle = arg.Angle;
				if (isTrimming == false && angle < -get_SweepAngle(viewportID))
				{
					angle = -get_SweepAngle(viewportID);
				}
				set_SweepAngle(viewportID, get_SweepAngle(viewportID) + angle);
			}
		}

		/// <param name="isTrimming">trim：true extand：false</param>
		/// <param name="drawingSurface"></param>
		public void ModifyOffset(ModifyAngleArg arg, bool isTrimming, IDrawingSurface drawingSurface)
		{
			// Drags a balloon or an arc end while keeping the balloon offsets consistent, making
			// the size group manual first. Here sweepToAngle is the full circumference at surface
			// scale, so arg.Angle / 360 times it is an arc length. With radius 100 and scale 1, a
			// 10 degree drag is about 17.45 units of offset.
			Backup();
			uint viewportID = drawingSurface.ViewportID;
			if (this.get_ManualedSize(viewportID) == false)
			{
				this.set_ManualedSize(viewportID, true);
			}

			double angle;
			double sweepToAngle = drawingSurface.TransformScale * Radius * 2 * System.Math.PI;
			angle = arg.Angle / 360 * sweepToAngle;	//sweepToAngleMagnification

			// Moving the start balloon reduces its offset by the dragged length. If the offset
			// would go below 0, extending stops at 0 while trimming wraps the length once around
			// the circle. If the balloon's new angle falls between the start minus one balloon
			// radius and the end plus the end offset and three radii, the offset is reset to 0.
			if (arg.Name == "StartBalloonCenterPoint")	//始点起動記号移動
			{
				//trim
				if (get_BalloonOffsetS(viewportID) - angle < 0)
				{
					if (isTrimming == false)
					{
						angle = get_BalloonOffsetS(viewportID);
					}
					else
					{
						angle = angle - sweepToAngle;
					}
				}
				double balloonSize = get_BalloonRadius(viewportID) * 360 / sweepToAngle;
				double balloonEOffset = get_BalloonOffsetE(viewportID) * 360 / sweepToAngle;
				double startAngle = get_StartAngle(viewportID) - balloonSize, endAngle = get_EndAngle(viewportID) + balloonEOffset + balloonSize * 3;
				double newPoint = get_StartAngle(viewportID) - balloonSize;
				double newAngle = newPoint - ((get_BalloonOffsetS(viewportID) - angle) * 360 / sweepToAngle);
				startAngle = Angle.Revise360(startAngle);
				endAngle = Angle.Revise360(endAngle);
				newAngle = Angle.Revise360(newAngle);
				if (endAngle < startAngle)
				{
					endAngle = endAngle + 360;
				}
				if (newAngle < startAngle && endAngle > 360)
				{
					newAngle = newAngle + 360;
				}
				if (Angle.IsInRange(startAngle, endAngle - startAngle, newAngle))
				{
					angle = get_BalloonOffsetS(viewportID);
				}
				set_BalloonOffsetS(viewportID, get_BalloonOffsetS(viewportID) - angle);
			}
			else if (arg.Name == "StartPoint")	//始点移動
			{
				//trim
				double start = arg.Angle;
				// Moving the start point changes the start angle by arg.Angle and the S offset by
				// the same length, so the balloon stays where it was. Without trimming, a drag
				// that would make the offset negative is scaled down until the offset reaches 0,
				// and one beyond the sweep is scaled to the sweep. Offset 5 with a 10 degree drag
				// back (-17.45 units) becomes a start change of about -2.87 degrees and an offset
				// of 0.
				if (isTrimming == false)
				{
					if (get_BalloonOffsetS(viewportID) + angle < 0)
					{
						start = -get_BalloonOffsetS(viewportID) / angle * start;
						angle = -get_BalloonOffsetS(viewportID);
					}
					if (start > get_SweepAngle(viewportID))
					{
						angle = get_SweepAngle(viewportID) / start * angle;
						start = get_SweepAngle(viewportID);
					}
				}
				else
				{
					// When trimming, the new start is tested against the range from the start
					// balloon to the end. Outside that range, the drag snaps to the nearer bound
					// using the same scaling; inside it, a negative offset is wrapped by one
					// circumference.
					double balloonEOffset = get_BalloonOffsetS(viewportID) * 360 / sweepToAngle;
					double sPower = get_StartAngle(viewportID) - balloonEOffset;
					double sweep2 = get_EndAngle(viewportID);
					double newPoint = get_StartAngle(viewportID) + start;
					sPower = Angle.Revise360(sPower);
					sweep2 = Angle.Revise360(sweep2);
					newPoint = Angle.Revise360(newPoint);
					if (sweep2 < sPower)
					{
						sweep2 = sweep2 + 360;
					}
					if (newPoint < sPower && sweep2 > 360)
					{
						newPoint = newPoint + 360;
					}
					if (Angle.IsInRange(sPower, sweep2 - sPower, newPoint) == false)
					{
						if (Angle.GetSweepAngle(newPoint, sPower) < Angle.GetSweepAngle(sweep2, newPoint))
						{
							start = -get_BalloonOffsetS(viewportID) / angle * start;
							angle = -get_BalloonOffsetS(viewportID);
						}
						else
						{
							angle = get_SweepAngle(viewportID) / start * angle;
							start = get_SweepAngle(viewportID);
						}
					}
					else
					{
						if (get_BalloonOffsetS(viewportID) + angle < 0)
						{
							angle = angle + sweepToAngle;
						}
					}
				}

				// The offset is written first, then the start, which keeps the end fixed through
				// set_EndAngle; both writes go through the clamping setters.
				set_BalloonOffsetS(viewportID, get_BalloonOffsetS(viewportID) + angle);
				set_StartAngle(viewportID, get_StartAngle(viewportID) + start);
			}
			else if (arg.Name == "EndBalloonCenterPoint")	//終点起動記号移動
			{
				//trim
				if (get_BalloonOffsetE(viewportID) + angle < 0)
				{
					// Mirror of the start balloon. The E offset grows by the dragged length, stops
					// at 0 or wraps by one circumference, and is reset to 0 when the balloon lands
					// between the start minus the S offset and three radii and the end plus one
					// radius.
					if (isTrimming == false)
					{
						angle = -get_BalloonOffsetE(viewportID);
					}
					else
					{
						angle = angle + sweepToAngle;
					}
				}
				double balloonSize = get_BalloonRadius(viewportID) * 360 / sweepToAngle;
				double balloonSOffset = get_BalloonOffsetS(viewportID) * 360 / sweepToAngle;
				double startAngle = get_StartAngle(viewportID) - balloonSOffset - balloonSize * 3, endAngle = get_EndAngle(viewportID) + balloonSize;
				double newPoint = (get_BalloonOffsetE(viewportID) + angle) * 360 / sweepToAngle;
				double newAngle = get_EndAngle(viewportID) + balloonSize + newPoint;
				startAngle = Angle.Revise360(startAngle);
				endAngle = Angle.Revise360(endAngle);
				newAngle = Angle.Revise360(newAngle);
				if (endAngle < startAngle)
				{
					endAngle = endAngle + 360;
				}
				if (newAngle < startAngle && endAngle > 360)
				{
					newAngle = newAngle + 360;
				}

				if (Angle.IsInRange(startAngle, endAngle - startAngle, newAngle))
				{
					angle = -get_BalloonOffsetE(viewportID);
				}
				set_BalloonOffsetE(viewportID, get_BalloonOffsetE(viewportID) + angle);
			}
			else if (arg.Name == "EndPoint")	//終点移動
			{
				//trim
				double end = arg.Angle;
				// Moving the end point changes the sweep by arg.Angle and reduces the E offset by
				// the same length, so the end balloon stays put. The limits mirror the start point
				// case.
				if (isTrimming == false)
				{
					if (get_BalloonOffsetE(viewportID) - angle < 0)
					{
						end = get_BalloonOffsetE(viewportID) / angle * end;
						angle = get_BalloonOffsetE(viewportID);
					}
					if (end < -get_SweepAngle(viewportID))
					{
						angle = -get_SweepAngle(viewportID) / end * angle;
						end = -get_SweepAngle(viewportID);
					}
				}
				else
				{
					double balloonOffset = get_BalloonOffsetE(viewportID) * 360 / sweepToAngle;
					double startAngle = get_StartAngle(viewportID);
					double eWeight = get_EndAngle(viewportID) + balloonOffset;
					double newPoint = get_EndAngle(viewportID) + end;
					startAngle = Angle.Revise360(startAngle);
					eWeight = Angle.Revise360(eWeight);
					newPoint = Angle.Revise360(newPoint);
					if (eWeight < startAngle)
					{
						eWeight = eWeight + 360;
					}
					if (newPoint < startAngle && eWeight > 360)
					{
						newPoint = newPoint + 360;
					}
					if (Angle.IsInRange(startAngle, eWeight - startAngle, newPoint) == false)
					{
						if (Angle.GetSweepAngle(newPoint, startAngle) >= Angle.GetSweepAngle(eWeight, newPoint))
						{
							end = get_BalloonOffsetE(viewportID) / angle * end;
							angle = get_BalloonOffsetE(viewportID);
						}
						else
						{
							angle = -get_SweepAngle(viewportID) / end * angle;
							end = -get_SweepAngle(viewportID);
						}
					}
					else
					{
						if (get_BalloonOffsetE(viewportID) - angle < 0)
						{
							angle = angle - sweepToAngle;
						}
					}
				}
				set_BalloonOffsetE(viewportID, get_BalloonOffsetE(viewportID) - angle);
				set_SweepAngle(viewportID, get_SweepAngle(viewportID) + end);
			}
		}

		/// <summary>
		/// A hidden span on the unit circle, given as a start plus a sweep in degrees. Instances
		/// are ordered by start, and near-equal starts by end; SetHideArea relies on this order
		/// when sorting and merging.
		/// </summary>
		[Serializable]
		public class HideArea : IComparable
		{
			public double StartAngle;
			public double SweepAngle;

			public HideArea(double startAngle, double sweepAngle)
			{
				this.StartAngle = startAngle;
				this.SweepAngle = sweepAngle;
			}

			public HideArea()
			{
			}

			public double EndAngle
			{
				get
				{
					return (SweepAngle + StartAngle);
				}
			}

			/// <summary>
			/// Starts within Calc.IsNearValue tolerance compare by end angle instead, so a span at
			/// 10 sweeping 10 sorts before one at 10 sweeping 20.
			/// </summary>
			public virtual int CompareTo(object obj)
			{
				HideArea setting = obj as HideArea;
				double sStartAngle;
				if (Calc.IsNearValue(this.StartAngle, setting.StartAngle))
				{
					double sEndAngle = ((SweepAngle + StartAngle));
					sStartAngle = (setting.SweepAngle + setting.StartAngle);
					int value = sEndAngle.CompareTo(sStartAngle);
					GC.KeepAlive(this);
					return value;
				}
				sStartAngle = StartAngle;
				int value2 = sStartAngle.CompareTo(setting.StartAngle);
				GC.KeepAlive(this);
				return value2;
			}

			public void Copy(HideArea source)
			{
				this.StartAngle = source.StartAngle;
				this.SweepAngle = source.SweepAngle;
			}

			public HideArea Clone()
			{
				HideArea c = new HideArea();
				c.Copy(this);
				return c;
			}

			/// <summary>
			/// Keys are the given prefix plus StartAngle and SweepAngle, matching Write.
			/// </summary>
			public void Read(DictionaryReader reader, string key)
			{
				reader.ReadDouble(key + "StartAngle", ref this.StartAngle);
				reader.ReadDouble(key + "SweepAngle", ref this.SweepAngle);
			}

			public void Write(DictionaryWriter writer, string key)
			{
				double value;
				value = this.StartAngle;
				writer.WriteDouble(key + "StartAngle", value);
				value = this.SweepAngle;
				writer.WriteDouble(key + "SweepAngle", value);
			}

			/// <summary>
			/// 指定したarcと交差するかどうか
			/// </summary>
			/// <param name="startAngle"></param>
			/// <param name="sweepAngle"></param>
			/// <returns></returns>
			public bool IsCrossOver(double startAngle, double sweepAngle)
			{
				// Both spans are built as unit arcs at the origin, so only the angles decide the
				// overlap test.
				Arc setArc = GetArc(this.StartAngle, this.SweepAngle);
				Arc arc = GetArc(startAngle, sweepAngle);
				bool isHit = setArc.IsCrossOverLine(arc);
				GC.KeepAlive(this);
				return isHit;
			}

			/// <summary>
			/// 指定したarcとを結合し種AreaListの値を変更する
			/// </summary>
			/// <param name="startAngle"></param>
			/// <param name="sweepAngle"></param>
			/// <returns></returns>
			public bool JoinHideArea(double startAngle, double sweepAngle)
			{
				// Widens this span to the union with the given one when they overlap. The local
				// names are swapped: hideEnd holds this span's start and hideSweep its end. This
				// 10..40 with other 30..60 gives 10..60, and with other 0..20 gives 0..40. The
				// method returns false when the spans turn out to be apart on the side being
				// compared.
				if (IsCrossOver(startAngle, sweepAngle) == false)
				{
					return false;
				}
				Arc setArc = GetArc(this.StartAngle, this.SweepAngle);
				double hideSweep, hideEnd = setArc.StartAngle;
				hideSweep = setArc.SweepAngle + hideEnd;
				Arc arc = GetArc(startAngle, sweepAngle);
				double start = arc.StartAngle;
				double end = arc.SweepAngle + start;
				if (hideEnd > start)
				{
					if (hideEnd > end)
					{
						return false;
					}
					this.StartAngle = start;
					this.SweepAngle = hideSweep - start;
				}
				if (hideSweep < end)
				{
					if (hideSweep < start)
					{
						return false;
					}
					this.SweepAngle = end - this.StartAngle;
				}
				return true;
			}

			/// <summary>
			/// Unit arc at the origin in the XY plane with the given angles.
			/// </summary>
			private static Arc GetArc(double startAngle, double sweepAngle)
			{
				Arc arc = new Arc();
				Point emptyPoint = Point.Empty;
				arc.Center = emptyPoint;
				Point xVector = Point.XVector;
				arc.Vector = xVector;
				Point zVector = Point.ZVector;
				arc.Normal = zVector;
				arc.Radius = 1.0;
				arc.StartAngle = startAngle;
				arc.SweepAngle = sweepAngle;
				return arc;
			}
		}

		/// <summary>
		/// One viewport's view of the base line: flag bits for visibility, text orientation and the
		/// two Manualed groups, plus the angles, balloon and text numbers and the hidden spans.
		/// </summary>
		[Serializable]
		public class ShapeSetting
		{
			/// <summary>
			/// A new record shows the shape, the floating form and the start balloon but not the
			/// end balloon. Every number starts at 0, and the hide list is empty.
			/// </summary>
			public ShapeSetting()
			{
				this.ShowFloating = true;
				this.ShowShape = true;
				this.ShowBalloonS = true;
				this.ShowBalloonE = false;
				this.hideAreaList = new List<HideArea>();
			}

			//ビットでどのプロパティを使用するかを定義

			//ビットでShowShapeかShowFloating使用するかを定義
			//showその他
			private const UInt16 showShape = 0x0001;
			/// <summary>
			/// Bits 0 to 6 hold the visibility and text flags. These exact values are what
			/// DefaultHide and get_TextType test directly on baseLineFlags, and what Read and Write
			/// persist.
			/// </summary>
			private const UInt16 showFloating = 0x0002;
			private const UInt16 showBalloonS = 0x0004;
			private const UInt16 showBalloonE = 0x0008;
			private const UInt16 textLean = 0x0010;
			private const UInt16 textVertical = 0x0020;
			private const UInt16 textReverse = 0x0040;
			//操作のPointとSizeが使用されている場合のみ参照する
			private const UInt16 manualedPoint = 0x4000;
			/// <summary>
			/// Bits 14 and 15 mark the angle group and the size group as set for this viewport. For
			/// nonzero viewports, the owner reads this record's values for a group only when its
			/// bit is on.
			/// </summary>
			private const UInt16 manualedSize = 0x8000;

			/// <summary>
			/// Public so that DefaultHide and get_TextType can test bits directly; it is written
			/// and read as a single UInt16.
			/// </summary>
			public UInt16 baseLineFlags;
			//shapeSetting.Sizeプロパティ
			public double BalloonRadius;

			//shapeSetting.Pointプロパティ
			public double StartAngle;
			public double SweepAngle;
			public double BalloonOffsetS;
			public double BalloonOffsetE;
			public double TextSize;
			public double TextMagnification;
			public double TextSpace;

			/// <summary>
			/// Kept sorted by SetHideArea. Callers of get_HideAreaList receive this object
			/// directly.
			/// </summary>
			public List<HideArea> hideAreaList;

			public bool ManualedPoint
			{
				get
				{
					// Bit 14 is 0x4000, the same constant the setter ORs in or masks out.
					return (this.baseLineFlags >> 14 & 1) != 0;
				}
				set
				{
					if (value)
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags | manualedPoint);
					}
					else
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags & ~manualedPoint);
					}
				}
			}

			public bool ManualedSize
			{
				get
				{
					return (this.baseLineFlags >> 15 & 1) != 0;
				}
				set
				{
					if (value)
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags | manualedSize);
					}
					else
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags & ~manualedSize);
					}
				}
			}

			public bool ShowShape
			{
				get
				{
					// Each flag property reads its bit by shifting and masking, and writes it by
					// OR-ing in or AND-ing out the matching constant, leaving the other bits
					// untouched.
					return (this.baseLineFlags & 1) != 0;
				}
				set
				{
					if (value)
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags | showShape);
					}
					else
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags & ~showShape);
					}
				}
			}

			public bool ShowFloating
			{
				get
				{
					return (this.baseLineFlags >> 1 & 1) != 0;
				}
				set
				{
					if (value)
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags | showFloating);
					}
					else
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags & ~showFloating);
					}
				}
			}

			public bool ShowBalloonS
			{
				get
				{
					return (this.baseLineFlags >> 2 & 1) != 0;
				}
				set
				{
					if (value)
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags | showBalloonS);
					}
					else
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags & ~showBalloonS);
					}
				}
			}

			public bool ShowBalloonE
			{
				get
				{
					return (this.baseLineFlags >> 3 & 1) != 0;
				}
				set
				{
					if (value)
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags | showBalloonE);
					}
					else
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags & ~showBalloonE);
					}
				}
			}

			public bool TextLean
			{
				get
				{
					return (this.baseLineFlags >> 4 & 1) != 0;
				}
				set
				{
					if (value)
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags | textLean);
					}
					else
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags & ~textLean);
					}
				}
			}

			public bool TextVertical
			{
				get
				{
					return (this.baseLineFlags >> 5 & 1) != 0;
				}
				set
				{
					if (value)
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags | textVertical);
					}
					else
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags & ~textVertical);
					}
				}
			}

			public bool TextReverse
			{
				get
				{
					return (this.baseLineFlags >> 6 & 1) != 0;
				}
				set
				{
					if (value)
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags | textReverse);
					}
					else
					{
						this.baseLineFlags = (ushort)(this.baseLineFlags & ~textReverse);
					}
				}
			}

			/// <summary>
			/// Copies every field. Hide areas are duplicated one by one into this record's own
			/// list, which is cleared first and must already exist.
			/// </summary>
			public void Copy(ShapeSetting source)
			{
				this.baseLineFlags = source.baseLineFlags;
				this.BalloonRadius = source.BalloonRadius;
				this.StartAngle = source.StartAngle;
				this.SweepAngle = source.SweepAngle;
				this.BalloonOffsetS = source.BalloonOffsetS;
				this.BalloonOffsetE = source.BalloonOffsetE;
				this.TextSize = source.TextSize;
				this.TextMagnification = source.TextMagnification;
				this.TextSpace = source.TextSpace;
				List<HideArea> list = this.hideAreaList;
				if (list != null)
				{
					list.Clear();
					foreach (HideArea area in source.hideAreaList)
					{
						HideArea cloneHideArea = new HideArea();
						cloneHideArea.Copy(area);
						this.hideAreaList.Add(cloneHideArea);
					}
				}
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Fresh record filled through Copy, so the clone shares no HideArea objects with this
			/// one.
			/// </summary>
			public ShapeSetting Clone()
			{
				ShapeSetting c = new ShapeSetting();
				c.Copy(this);
				return c;
			}

			/// <summary>
			/// Reads the flags, the numbers and HideAreaCount spans under the given prefix, with
			/// spans named HideArea.0., HideArea.1. and so on, replacing the current list.
			/// </summary>
			public void Read(DictionaryReader reader, string key)
			{
				reader.ReadUInt16(key + "BaseLineFlags", ref this.baseLineFlags);
				reader.ReadDouble(key + "BalloonRadius", ref this.BalloonRadius);
				reader.ReadDouble(key + "StartAngle", ref this.StartAngle);
				reader.ReadDouble(key + "SweepAngle", ref this.SweepAngle);
				reader.ReadDouble(key + "BalloonOffsetS", ref this.BalloonOffsetS);
				reader.ReadDouble(key + "BalloonOffsetE", ref this.BalloonOffsetE);
				reader.ReadDouble(key + "TextSize", ref this.TextSize);
				reader.ReadDouble(key + "TextMagnification", ref this.TextMagnification);
				reader.ReadDouble(key + "TextSpace", ref this.TextSpace);
				List<HideArea> list = this.hideAreaList;
				if (list != null)
				{
					list.Clear();
					int hideAreaCount = 0;
					reader.ReadInt32(key + "HideAreaCount", ref hideAreaCount);
					for (int i = 0; i < hideAreaCount; i++)
					{
						HideArea hideArea = new HideArea();
						hideArea.Read(reader, key + "HideArea." + i + ".");
						hideAreaList.Add(hideArea);
					}
				}
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Counterpart of Read. The span count is written after the spans because it is counted
			/// while writing.
			/// </summary>
			public void Write(DictionaryWriter writer, string key)
			{
				UInt16 value1 = this.baseLineFlags;
				writer.WriteUInt16(key + "BaseLineFlags", value1);
				double value2 = this.BalloonRadius;
				writer.WriteDouble(key + "BalloonRadius", value2);
				value2 = this.StartAngle;
				writer.WriteDouble(key + "StartAngle", value2);
				value2 = this.SweepAngle;
				writer.WriteDouble(key + "SweepAngle", value2);
				value2 = this.BalloonOffsetS;
				writer.WriteDouble(key + "BalloonOffsetS", value2);
				value2 = this.BalloonOffsetE;
				writer.WriteDouble(key + "BalloonOffsetE", value2);
				value2 = this.TextSize;
				writer.WriteDouble(key + "TextSize", value2);
				value2 = this.TextMagnification;
				writer.WriteDouble(key + "TextMagnification", value2);
				value2 = this.TextSpace;
				writer.WriteDouble(key + "TextSpace", value2);
				List<HideArea> list = this.hideAreaList;
				if (list != null)
				{
					int hideCount = 0;
					foreach (HideArea hideArea in list)
					{
						hideArea.Write(writer, key + "HideArea." + hideCount + ".");
						hideCount++;
					}
					writer.WriteInt32(key + "HideAreaCount", hideCount);
				}
				GC.KeepAlive(this);
			}

			public List<HideArea> GetHideAreaList()
			{
				return this.hideAreaList;
			}

			//HideAreaのみ、デフォルト値なしで設定
			public void SetHideArea(double startAngle, double sweepAngle)
			{
				// Adds a span. The first existing span it overlaps absorbs it through
				// JoinHideArea; otherwise it is appended. The list is then sorted, and after a
				// join, entries overlapping the last one are folded together.
				if (this.hideAreaList == null)
				{
					this.hideAreaList = new List<HideArea>();
				}
				bool isSet = false;
				foreach (HideArea item in this.hideAreaList)
				{
					if (item.IsCrossOver(startAngle, sweepAngle))
					{
						item.JoinHideArea(startAngle, sweepAngle);
						isSet = true;
						break;
					}
				}
				this.hideAreaList.Sort();
				if (isSet)
				{
					// The start and end of the last entry are read once. Walking backwards, each
					// entry whose end passes that start is stretched to that end when shorter, and
					// the entry right after it is removed. Sorted spans 5..30 and 20..40 become
					// 5..40.
					if (this.hideAreaList.Count >= 2)
					{
						double endValue = this.hideAreaList[this.hideAreaList.Count - 1].StartAngle;
						HideArea cloneArea = this.hideAreaList[this.hideAreaList.Count - 1];
						double sweepValue = cloneArea.SweepAngle + cloneArea.StartAngle;
						for (int i = this.hideAreaList.Count - 2; i >= 0; i--)
						{
							HideArea item2 = this.hideAreaList[i];
							if (endValue < item2.SweepAngle + item2.StartAngle)
							{
								HideArea item3 = this.hideAreaList[i];
								if (item3.SweepAngle + item3.StartAngle < sweepValue)
								{
									HideArea item4 = this.hideAreaList[i];
									double value = item4.SweepAngle + item4.StartAngle;
									this.hideAreaList[i].SweepAngle = sweepValue - value;
								}
								this.hideAreaList.RemoveAt(i + 1);
							}
						}
					}
				}
				else
				{
					// No overlap: the span is appended as a new entry and the list is re-sorted.
					this.hideAreaList.Add(new HideArea(startAngle, sweepAngle));
					this.hideAreaList.Sort();
				}
				GC.KeepAlive(this);
			}

			public void ClearHideArea()
			{
				// Empties the list in place, so anyone holding the list object sees it empty.
				List<HideArea> list = this.hideAreaList;
				if (list != null)
				{
					list.Clear();
					GC.KeepAlive(this);
				}
			}
		}
	}
}
