/*
 * Builds and maintains a stand-pipe mark in a facility drawing: a straight segment from a base
 * point, with an optional purpose code or parts symbol at its midpoint and an optional arrow at
 * one end. Length and arrow size are stored either in paper units, when StandardScale is zero, or
 * as values multiplied by StandardScale. GetModelLength and Vector turn them into model
 * coordinates for the current drawing surface. GetPrimitives builds every line, text and symbol
 * from those values, and drawing, export, draw range and bounding box all reuse its output.
 * Property setters call Backup before they change any state, and a linkage item under
 * LanceLinkageName ties the code to another facility entity that can push updates through
 * NotifyLinkage.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.Specialized;

using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Forms;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	using Point = ValleLia.Math.Point;
	using Line = ValleLia.Primitives.Line;
	using Text = ValleLia.Primitives.Text;
	using Primitives = ValleLia.Primitives.Primitives;

	[Serializable]
	public class StandPipeLance : CommonEntity, IMove, IRotate, IScale, IDeleteRange
	{
		/// <summary>
		/// Pen attributes are applied to the connecting lines and the code text, and are forced
		/// onto every primitive of a parts symbol.
		/// </summary>
		private short					penColor;
		private short					penWidth;
		private short					penPattern;
		/// <summary>
		/// Stored length, in paper units when standardScale is zero and otherwise multiplied by
		/// standardScale to get model length.
		/// </summary>
		private double					length;
		/// <summary>
		/// When true, code is read as a parts symbol reference and drawn through GetPrimitivesMark,
		/// and when false it is drawn as text.
		/// </summary>
		private bool					codePartsPathMode;
		private string					code;
		/// <summary>
		/// Chooses which end gets the arrow: UpperStream puts it at the far end, LowerStream at the
		/// base point, and None draws no arrow.
		/// </summary>
		public enum StreamType
		{
			UpperStream			= 0,
			LowerStream			= 1,
			None				= 2
		}
		private StreamType				arrowDirection;

		/// <summary>
		/// 矢印記号（STANDARD_ARROW_SYMBOL_KIND）のデフォルト値のEnum型。
		/// </summary>
		public enum ArrowType
		{
			Normal				= 0,
			Triangle			= 1,
			TriangleLean		= 2,
			/// <summary>矢印を描かない</summary>
			None				= 3,
		}
		/// <summary>
		/// Selects the arrow outline: Normal draws one stroke, Triangle and TriangleLean add a
		/// second stroke, and TriangleLean also shortens the arrow and widens its base angle.
		/// </summary>
		private ArrowType				arrowShape;
		/// <summary>
		/// Start of the segment, also exposed as BasePoint, and the one point moved by Move, Rotate
		/// and Scale.
		/// </summary>
		private Point					point;

		/// <summary>
		/// Zero means paper mode, where lengths are divided by the surface TransformScale. Any
		/// other value multiplies the stored lengths directly.
		/// </summary>
		private double					standardScale;
		/// <summary>
		/// Arrow length, kept in the same units as length, so StandardScale changes rescale both
		/// together.
		/// </summary>
		private double					arrowSize;
		/// <summary>
		/// Angle in degrees between the shaft and the arrow stroke. The getter clamps it to the 0
		/// to 60 range.
		/// </summary>
		private double					arrowAngle;
		/// <summary>
		/// Raw direction before the fixed 60 degree turn that Vector applies. A zero vector falls
		/// back to the X axis in Vector.
		/// </summary>
		private Point					arrowVector;
		/// <summary>
		/// Per-viewport size factors for the code mark, keyed by viewport ID. It stays null until a
		/// factor other than 1.0 is set, and entries equal to 1.0 are removed.
		/// </summary>
		private Dictionary<uint,double>	singleScales;

		/// <summary>
		/// Name of the linkage item whose ID is exposed through EntityID.
		/// </summary>
		public	const	string			LanceLinkageName = "LinkageStandPipeEntity";
		/// <summary>
		/// Lower bound on model length: GetPrimitives draws nothing below it, and CheckParameters
		/// rejects a stored Length below it.
		/// </summary>
		public	const	double			MinLength = 0.01;

		public StandPipeLance()
		{
		}

		public bool CodePartsPathMode
		{
			get
			{
				return this.codePartsPathMode;
			}
			set
			{
				if  (this.codePartsPathMode != value)
				{
					// Backup is called while the old value is still in place, and only when the
					// value really changes.
					this.Backup();
					this.codePartsPathMode = value;
				}
			}
		}
		public	override		Point			BasePoint
		{
			get
			{
				return this.Point;
			}
			set
			{
				this.Point	= value;
			}
		}

		public	Point			Point
		{
			get
			{
				return this.point;
			}
			set
			{
				// Equal values return early, so assigning an unchanged point triggers no Backup.
				if  (this.point == value)
				{
					return;
				}
				this.Backup();
				this.point = value;
			}
		}

		public	StreamType		ArrowDirection
		{
			get
			{
				return this.arrowDirection;
			}
			set
			{
				if  (this.arrowDirection == value)
				{
					return;
				}
				this.Backup();
				this.arrowDirection = value;
			}
		}

		public	ArrowType		ArrowShape
		{
			get
			{
				return this.arrowShape;
			}
			set
			{
				if  (this.arrowShape == value)
				{
					return;
				}
				this.Backup();
				this.arrowShape = value;
			}
		}

		public	double			Length
		{
			get
			{
				return this.length;
			}
			set
			{
				if  (this.length == value)
				{
					return;
				}
				this.Backup();
				this.length = value;
			}
		}

		public	string			Code
		{
			get
			{
				return this.code;
			}
			set
			{
				if  (this.code == value)
				{
					return;
				}
				this.Backup();
				this.code = value;
			}
		}

		public	double			ArrowSize
		{
			set
			{
				// Unlike the other setters, this one calls Backup even when the value is
				// unchanged, because it has no equality check.
				this.Backup();
				this.arrowSize = value;
			}
			get
			{
				return this.arrowSize;
			}
		}

		public	double			ArrowAngle
		{
			set
			{
				// Values whose absolute size after Angle.Revise reaches 180 are silently ignored.
				// The value is stored without clamping.
				if  (System.Math.Abs(Angle.Revise(value)) >= 180.0)
				{
					return;
				}
				this.Backup();
				this.arrowAngle = value;
			}
			get
			{
				// The stored value is clamped here and the clamp is written back. After setting
				// 75, for example, the first read returns 60 and the field holds 60.
				if  (this.arrowAngle < 0.0)
				{
					this.arrowAngle = 0.0;
				}
				else if  (this.arrowAngle > 60.0)
				{
					this.arrowAngle = 60.0;
				}
				return this.arrowAngle;
			}

		}

		public	Point			ArrowVector
		{
			get
			{
				return this.arrowVector;
			}
			set
			{
				if  (this.arrowVector == value)
				{
					return;
				}
				this.Backup();
				this.arrowVector = value;
			}
		}


		public	bool			ScaleModePaper
		{
			get
			{
				// Paper mode is not stored as its own flag: it is true exactly when StandardScale
				// is zero.
				if (this.StandardScale == 0.0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if  (this.ScaleModePaper == value)
				{
					return;
				}
				this.Backup();
				Viewport	viewport = this.CurrentViewport;
				// Switching to model mode takes the inverse of the current viewport's
				// TransformScale. A TransformScale of 0.01 gives StandardScale 100, and with no
				// viewport it falls back to 1.0.
				if  (value == true)
				{
					this.StandardScale = 0.0;
				}
				else if (viewport != null)
				{
					this.StandardScale = 1.0 / viewport.TransformScale;
				}
				else
				{
					this.StandardScale = 1.0;
				}
			}
		}
		public	double			StandardScale
		{
			get { return this.standardScale; }
			set
			{
				if  (this.StandardScale == value)
				{
					return;
				}
				this.Backup();

				// Length and ArrowSize are rescaled so the drawn model length stays the same. This
				// only happens when the old scale is nonzero and a current viewport exists.
				if  (this.StandardScale != 0.0)
				{
					Viewport	viewport = this.CurrentViewport;
					if  (viewport != null)
					{
						double	scale;
						if  (value == 0.0)
						{
							// Going from scale s to paper mode multiplies by TransformScale·s.
							// With s 100 and TransformScale 0.01 the factor is 1, so Length 10
							// stays 10 and is now read as paper units.
							scale = viewport.TransformScale * this.StandardScale;
						}
						else
						{
							// Going between two model scales multiplies by old over new. Going
							// from 100 to 50 doubles Length from 10 to 20, and the model length
							// stays at 1000.
							scale = this.StandardScale / value;
						}
						// These assignments go through the properties, so each one makes its own
						// Backup call after the one above.
						this.Length *= scale;
						this.ArrowSize *= scale;
					}
				}
				this.standardScale = value;
			}
		}


		[System.Runtime.CompilerServices.IndexerName("SingleScale")]
		public	double			this[uint viewportID]
		{
			get
			{
				// A missing dictionary or a missing key means the default factor 1.0.
				if  (this.singleScales == null)
				{
					return 1.0;
				}
				if  (this.singleScales.ContainsKey(viewportID))
				{
					double	ret = (double)this.singleScales[viewportID];
					
					return ret;
				}
				
				return 1.0;
			}
			set
			{
				// Negative factors are dropped without any effect.
				if  (value < 0.0)
				{
					return;
				}
				if  (this.singleScales == null)
				{
					// Setting the default 1.0 adds no entry, so the dictionary only ever holds
					// values that differ from 1.0.
					if  (value == 1.0)
					{
						return;
					}
					this.Backup();
					this.singleScales = new Dictionary<uint, double>();
					this.singleScales.Add(viewportID, value);
				}
				else if  (this.singleScales.ContainsKey(viewportID) == false)
				{
					if  (value == 1.0)
					{
						return;
					}
					this.Backup();
					this.singleScales.Add(viewportID, value);
				}
				else if  ((double)this.singleScales[viewportID] != value)
				{
					this.Backup();
					// Setting an existing entry back to 1.0 removes it instead of storing the
					// default.
					if  (value == 1.0)
					{
						this.singleScales.Remove(viewportID);
					}
					else
					{
						this.singleScales[viewportID] = value;
					}
				}
			}
		}

		/// <summary>
		/// 実体ID
		/// </summary>
		public uint EntityID
		{
			get
			{
				int		i;
				// Returns the ID of the first linkage item named LanceLinkageName, or 0 when there
				// is no such item.
				int		c = this.CountLinkageItem();
				for (i = 0; i < c; i++)
				{
					LinkageItem	linkageItem = this.GetLinkageItem(i);
					if  (linkageItem.Name == StandPipeLance.LanceLinkageName)
					{
						return linkageItem.ID;
					}
				}
				return 0;
			}
			set
			{
				if  (this.EntityID == value)
				{
					return;
				}
				int		i;
				FacilityEntity	entity = (FacilityEntity)null;
				// A nonzero ID that does not resolve to a FacilityEntity is ignored and leaves the
				// current link in place.
				if  (value != 0)
				{
					entity = this.FindEntity(value) as FacilityEntity;
					if  (entity != null)
					{
						int		c = this.CountLinkageItem();
						for (i = 0; i < c; i++)
						{
							LinkageItem	linkageItem = this.GetLinkageItem(i);
							if  (linkageItem.Name == StandPipeLance.LanceLinkageName)
							{
								// The link already points at this entity, so nothing is backed up
								// or re-added.
								if  (linkageItem.ID == value)
								{
									return;
								}
								break;
							}
						}
					}
					else
					{
						return;
					}
				}
				this.Backup();
				// A found entity gets a linkage item under the lance name. A zero value deletes
				// that item.
				if  (entity != null)
				{
					this.AddLinkageItem(StandPipeLance.LanceLinkageName, entity, null, null);
				}
				else
				{
					this.DeleteLinkageItem(StandPipeLance.LanceLinkageName);
				}
			}
		}

		public Point	Vector
		{
			get
			{
				// 配管は左にまわすの問題

				Point	v = this.ArrowVector;

				// The vector is scaled by 100 before the zero check, so only a vector that is
				// still zero length after scaling falls back to the X axis.
				Point	v2 = v * 100.0;
				if  (v2.Length() == 0.0)
				{
					v = Point.XVector;
				}
				// Every computed direction is ArrowVector turned 60 degrees about Z. The X-axis
				// fallback therefore points 60 degrees counterclockwise from X.
				v.RotateZ(60.0);
				return v;
			}
		}

		/// <summary>
		/// 実寸記入かどうかを示します。
		/// </summary>
		public override	bool	UsedBaseFloor
		{
			get
			{
				// 配管記号は実寸記入にする
				return (this.IsModel);
			}
		}

		public	override		short	PenColor
		{
			set
			{
				if  (this.penColor != value)
				{
					this.Backup();
					this.penColor = value;
				}
			}
			get
			{
				return this.penColor;
			}
		}

		public	override		short	PenWidth
		{
			set
			{
				if  (this.penWidth != value)
				{
					this.Backup();
					this.penWidth = value;
				}
			}
			get
			{
				return this.penWidth;
			}
		}

		public	override		short	PenPattern
		{
			set
			{
				if  (this.penPattern != value)
				{
					this.Backup();
					this.penPattern = value;
				}
			}
			get
			{
				return this.penPattern;
			}
		}

		public	double		GetModelLength(IDrawingSurface drawingSurface)
		{
			// A null surface yields 0, which is below MinLength, so GetPrimitives returns an empty
			// set.
			if  (drawingSurface == null)
			{
				return 0.0;
			}
			double		length = this.Length;
			if  (this.StandardScale == 0.0)
			{
				// In paper mode the stored length is divided by the view scale. Length 10 with
				// TransformScale 0.01 gives 1000 model units, and an Info surface with a base
				// viewport uses that viewport's scale instead.
				if  (drawingSurface.Type == DrawingSurfaceType.Info
						&& drawingSurface.BaseViewport != null)
				{
					// 情報参照画面で
					// 縮尺0で縮尺値を使った場合、
					length /= drawingSurface.BaseViewport.TransformScale;
				}
				else
				{
					length /= drawingSurface.TransformScale;
				}
			}
			else
			{
				// In model mode the length is multiplied by StandardScale: Length 10 with
				// StandardScale 100 also gives 1000.
				length = this.StandardScale * length;
			}
			return length;
		}
		public	Point		GetStartPoint()
		{
			return this.BasePoint;
		}
		/// <summary>
		/// The end point is the base point plus Vector times the model length. Without a surface it
		/// collapses onto the start point.
		/// </summary>
		public	Point		GetEndPoint(IDrawingSurface drawingSurface)
		{
			if  (drawingSurface == null)
			{
				return this.GetStartPoint();
			}
			Point	vector = this.Vector;
			Point	v = vector * this.GetModelLength(drawingSurface);
			return (this.GetStartPoint() + v);
		}


		private	double	GetPurposeMarkRatio(IDrawingSurface drawingSurface)
		{
			// The symbol scale ratio is half the paper mark size, so a mark size of 5 gives a
			// ratio of 2.5.
			return this.GetPaperMarkSize(drawingSurface) * 0.5;
		}

		private	double	GetPaperMarkSize(IDrawingSurface drawingSurface)
		{

			if  (drawingSurface == null)
			{
				return 0.0;
			}
			// A surface without a positive TransformScale yields size 0 rather than dividing by
			// it.
			if  (drawingSurface.TransformScale <= 0.0)
			{
				return 0.0;
			}
			double		scale = 1.0 / drawingSurface.TransformScale;

			// The mark size is looked up for the drawing scale (1/TransformScale) and then
			// multiplied by this viewport's single scale factor.
			double		pm = this.SingleLineSetting.PurposeMarkSize.GetMarkSize(scale);

			return this[drawingSurface.ViewportID] * pm;
		}

		/// <summary>
		/// Builds a line carrying this entity's color and width. The pattern comes from the
		/// argument, so arrow strokes can use pattern 1.
		/// </summary>
		protected	Line	GetLine(Point s, Point e, short linepattern)
		{
			Line	line = new Line();
			line.PenColor = this.PenColor;
			line.PenWidth = this.PenWidth;
			line.PenPattern = linepattern;
			line.Shape.S = s;
			line.Shape.E = e;
			return line;
		}
		protected	Line	GetLine(Point s, Point e)
		{
			return this.GetLine(s, e, this.PenPattern);
		}


		protected	Primitive	GetPrimitivesCode(Point s, Point e, IDrawingSurface drawingSurface,
										ref double markLengthS,
										ref double markLengthE)
		{

			Text	text = new Text();
			text.PenColor = this.PenColor;
			text.PenPattern = this.PenPattern;
			text.PenWidth = this.PenWidth;

			// The text normal is the Z axis mapped back through the reverse view matrix, so the
			// text lies in the viewing plane and reads along the s to e direction.
			Matrix	reverse = drawingSurface.TransformReverseMatrix;


			Point	normal = Point.ZVector * reverse;
			text.Normal = normal;

			Point	vector = (e - s).UnitVector();
			text.Vector = vector;

			Point	point = (s + e) * 0.5;
			text.Point = point;


			text.TypeOfText = Text.DrawingType.CenterCenter;
			text.Decoration = Text.DecorationType.None;

			ValleLia.Drawing.Text.Setting	setting = new ValleLia.Drawing.Text.Setting();
			setting.FamilyName = this.SingleLineSetting.PurposeMarkFont;
			setting.Fitting = ValleLia.Drawing.Text.Alignment.Center;
			setting.Position = ValleLia.Drawing.Text.Alignment.Center;
			setting.Scaling = true;
			setting.Size = this.GetPaperMarkSize(drawingSurface);
			setting.String = this.code;
			setting.Magnification = this.SingleLineSetting.PurposeMarkRatio / 100.0;
			text.Setting = setting;
			// The text width is measured in paper units and then divided by TransformScale to give
			// the model length of the gap in the line.
			ValleLia.Drawing.Text.DrawingData	drawingData = setting.CreateDrawingData();
			if  (drawingData != null)
			{
				double	width = drawingData.Range.Width;
				// Range width is scaled by CharacterWidth per thousand, and one paper unit is
				// added as clearance around the text.
				double	w = (drawingData.CharacterWidth * width / 1000.0) + 1.0;
				markLengthS = w / drawingSurface.TransformScale;
			}
			else
			{
				// Without drawing data, the width is estimated as size times character count plus
				// one. Size 3 with a two-character code gives 7, which is 700 model units at
				// TransformScale 0.01.
				double	length = this.code.Length;
				double	l = (setting.Size * length) + 1.0;
				markLengthS = l / drawingSurface.TransformScale;
			}

			// The measured width is split evenly, so each side of the midpoint gets half. In the
			// example above that is 350 per side.
			double	l1 = markLengthS * 0.5;
			markLengthE = l1;
			markLengthS = l1;



			return text;
		}

		protected	Primitives	GetPrimitivesMark(Point s, Point e, IDrawingSurface drawingSurface,
										ref double markLengthS,
										ref double markLengthE)
		{
			// Returns null outside parts mode, and also when no parts item matches the code.
			// GetPrimitives then falls back to text or to a plain line.
			if  (this.CodePartsPathMode == false)
			{
				return null;
			}
			double		ratio = this.GetPurposeMarkRatio(drawingSurface);
			PartsItem	partsItem = this.GetPartsItem(PartsID.GetPurposeSymbolPartsID(this.Code));
			if  (partsItem != null)
			{
				PartsAlignmentInfo	alignmentInfo = new PartsAlignmentInfo();
				Point	point = (s + e) * 0.5;
				alignmentInfo.Point = point;
				Matrix	reverse = drawingSurface.TransformReverseMatrix;
				Point	normal = Point.ZVector * reverse;
				alignmentInfo.Normal = normal;
				Matrix	reverse1 = drawingSurface.TransformMatrix;
				// The segment direction is taken in screen space with Z zeroed and then mapped
				// back to model space and normalized, so the symbol follows the on-screen
				// direction of the shaft.
				Point	to = s * reverse1;
				Matrix	reverse2 = drawingSurface.TransformMatrix;
				Point	to1 = e * reverse2 - to;
				alignmentInfo.Vector = to1;
				alignmentInfo.Vector.Z = 0;
				Matrix	reverse3 = drawingSurface.TransformReverseMatrix;
				Point	point1 = alignmentInfo.Vector * reverse3;
				alignmentInfo.Vector = point1.UnitVector();
				// The symbol scale converts the paper ratio into model units: ratio 2.5 at
				// TransformScale 0.01 gives scale 250.
				alignmentInfo.Scale = ratio / drawingSurface.TransformScale;

				double	transformScale = drawingSurface.TransformScale;
				// Each gap defaults to 1.5 symbol units when the parts item leaves the property
				// empty.
				double	markLengthS1 = 1.5;
				double	markLengthE1 = 1.5;

				string	s1 = partsItem.GetPropertyValue("単線距離①");
				if  (string.IsNullOrEmpty(s1) == false)
				{
					markLengthS1 = StringConvert.ToDouble(s1);
				}
				string	e2 = partsItem.GetPropertyValue("単線距離②");
				if  (string.IsNullOrEmpty(e2) == false)
				{
					markLengthE1 = StringConvert.ToDouble(e2);
				}
				// Symbol units become model units through ratio/TransformScale. A gap of 1.5 with
				// ratio 2.5 at 0.01 gives 375 on that side.
				markLengthS = markLengthS1 * ratio / transformScale;
				markLengthE = markLengthE1 * ratio / transformScale;

				Primitives	primitives = partsItem.GetPrimitives(alignmentInfo, null, drawingSurface);
				return primitives;
			}
			return null;
		}

		public	override		String	EntityType
		{
			get 
			{ 
				return "Facility.StandPipeLance.StandPipeLance"; 
			}
		}


		/// <summary>
		/// 図形を構成する全ての図形要素を取得します。
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public Primitives GetPrimitives(IDrawingSurface drawingSurface)
		{
			Primitives primitives = new Primitives();
			double	length = this.GetModelLength(drawingSurface);
			// Too short a model length, for example because the surface is null or the scale is
			// extreme, returns an empty collection rather than null.
			if  (length < StandPipeLance.MinLength)
			{
				return primitives;
			}
			Point	vector = this.Vector;

			// 記号 
			double	markLengthS = 0.0;
			double	markLengthE = 0.0;
			Primitives	primitivesMark = null;
			
			if  (this.CodePartsPathMode == true)
			{
				Point	markVector = vector * length;

				Point	e1 = this.BasePoint + markVector;
				Point	s1 = this.BasePoint;
				primitivesMark = this.GetPrimitivesMark(s1, e1, drawingSurface,
												ref markLengthS,
												ref markLengthE);
			}
			
			if  (primitivesMark != null)
			{
				int		i = 0;
				// Symbol primitives lose their own pens and take this entity's. Their keys run
				// mark0, mark1 and so on, so they never clash with the line keys.
				foreach (Primitive primitive in primitivesMark.Values)
				{
					primitive.SetPenColor(PenColor);
					primitive.SetPenPattern(PenPattern);
					primitive.SetPenWidth(PenWidth);

					primitives.Add("mark" + i, primitive);
					i++;
				}
			}
			else if  (string.IsNullOrEmpty(this.Code) == false)
			{
				Point	markVector = vector * length;

				Point	e1 = this.BasePoint + markVector;
				Point	s1 = this.BasePoint;

				string	key = "mark";
				primitives.Add(key, this.GetPrimitivesCode(s1, e1, drawingSurface,
											ref markLengthS,
											ref markLengthE));
			}
			else
			{
				// With neither symbol nor code, the shaft is one unbroken line from the base point
				// to the end point.
				Point	markVector = vector * length;

				Point	e1 = this.BasePoint + markVector;
				Point	s1 = this.BasePoint;

				string	key = "lineS";
				primitives.Add(key, this.GetLine(s1, e1));
			}
			// When a mark exists, the shaft is split around the midpoint. With length 10 and gaps
			// of 1.5, lineS runs from 0 to 3.5 and lineE from 6.5 to 10 along Vector.
			if  (primitivesMark != null || string.IsNullOrEmpty(this.Code) == false)
			{
				{
					double	range = length * 0.5;
					Point	markVector = vector * (range - markLengthS);
					Point	e1 = this.BasePoint + markVector;
					Point	s1 = this.BasePoint;

					string	key = "lineS";
					primitives.Add(key, this.GetLine(s1, e1));
				}
				{
					Point	markVector = vector * length;
					Point	e1 = this.BasePoint + markVector;
					double	range = length * 0.5;
					Point	markVector2 = vector * (range + markLengthE);
					Point	s1 = this.BasePoint + markVector2;

					string	key = "lineE";
					primitives.Add(key, this.GetLine(s1, e1));
				}
			}

			// 矢印

			double	arrowSize = 0.0;

			// The arrow size is converted with the same paper or model rule as GetModelLength, so
			// the arrow stays in proportion with the shaft.
			if  (this.StandardScale == 0.0)
			{
				if  (drawingSurface.Type == DrawingSurfaceType.Info
						&& drawingSurface.BaseViewport != null)
				{
					// 情報参照画面で
					// 縮尺0で縮尺値を使った場合、
					arrowSize = this.ArrowSize / drawingSurface.BaseViewport.TransformScale;
				}
				else
				{
					arrowSize = this.ArrowSize / drawingSurface.TransformScale;
				}
			}
			else
			{
				arrowSize = this.ArrowSize * this.StandardScale;
			}
			if  (this.ArrowShape == ArrowType.TriangleLean)
			{
				// 三角記号の場合 arrowAngle は斜めの角度を示している。
				double	rotateLength = System.Math.Tan(Angle.ToRadian(this.ArrowAngle)) * arrowSize;
				// TriangleLean shortens the arrow by the lean offset divided by tan 60. Size 2
				// with angle 30 gives an offset of 1.1547 and a new size of 2 - 0.6667 = 1.333.
				arrowSize = arrowSize - rotateLength / System.Math.Tan(Angle.ToRadian(60.0));
			}

			// Upstream puts the arrow at the end point. A None direction or shape draws no arrow.
			if  ((this.ArrowDirection == StreamType.UpperStream
				|| this.ArrowDirection == StreamType.LowerStream) && this.ArrowShape != ArrowType.None)
			{
				// For the far-end arrow, s1 is the tip at the end point and e1 lies arrowSize back
				// along the shaft.
				Point	a = vector * length;
				Point	s1 = this.BasePoint + a;
				Point	markVector = vector * (length - arrowSize);
				Point	e1 = this.BasePoint + markVector;

				Point	vector1 = vector;
				Point	vector2 = -vector;
				double	degree = -this.ArrowAngle;
				double	degree2 = 90.0;
				if  (this.ArrowShape == ArrowType.TriangleLean)
				{
					degree2 = 120.0;
				}
				// LowerStream moves both points back: s1 becomes the base point and e1 becomes
				// base + vector·arrowSize. With the angles negated, the arrow is mirrored onto the
				// start.
				if  (this.ArrowDirection == StreamType.LowerStream)
				{
					Point	markVector2 = vector * length;
					s1 -= markVector2;
					Point	markVector3 = vector * (length - arrowSize * 2.0);
					e1 -= markVector3;

					degree *= -1;
					degree2 *= -1;
				}

				// One ray leaves the tip at the arrow angle off the shaft. The other leaves e1 at
				// 90 degrees, or 120 for TriangleLean, to the reversed shaft, and their crossing
				// is the wing point.
				vector1.RotateZ(degree);
				vector2.RotateZ(degree2);

                Math.Line   line = new Math.Line();
				Point	p = vector2 * 1.0;
				Point	p0 = e1 + p;

				Point	p1 = vector1 * 1.0;
				Point	p2 = s1 + p1;
                // No arrow is added when the two rays have no crossing point. arrow2 closes the
                // triangle for every shape except Normal.
                if  (Math.Line.GetCrossPoint(s1, p2, e1, p0, ref line))
                {
                    Point   cross = line.S;
                    string	key1 = "arrow1";
                    primitives.Add(key1, this.GetLine(s1, cross, 1));
					if  (this.ArrowShape != ArrowType.Normal)
					{
                        string	key2 = "arrow2";
                        primitives.Add(key2, this.GetLine(e1, cross, 1));
                    }
                }
            }
			return primitives;
		}

		/// <summary>図形を複製し、新しい図形を作成します。</summary>
		/// <returns></returns>
		public	override		DbEntity	Clone()
		{
			// The clone is a new instance filled through Copy, so it holds no reference to this
			// instance's scale dictionary.
			StandPipeLance	standPipeLance = new StandPipeLance();
			standPipeLance.Copy(this);
			return standPipeLance;
		}

		/// <summary>
		/// 引数で指定した図形と、自分自身の図形属性をコピーします。
		/// </summary>
		public	override		void		Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			StandPipeLance	entity = sourceEntity as StandPipeLance;
			if  (entity != null)
			{
				this.penColor = entity.penColor;
				this.penWidth = entity.penWidth;
				this.penPattern = entity.penPattern;
				this.length = entity.length;

				this.code = entity.code;
				this.codePartsPathMode = entity.codePartsPathMode;

				this.arrowDirection = entity.arrowDirection;
				this.arrowShape = entity.arrowShape;
				this.point = entity.point;

				this.standardScale = entity.standardScale;

				this.arrowSize = entity.arrowSize;
				this.arrowAngle = entity.arrowAngle;
				this.arrowVector = entity.arrowVector;

				// The factors are copied entry by entry into this instance's own dictionary. A
				// source without factors leaves this one null, which keeps the lazy-null rule.
				if  (this.singleScales == null)
				{
					this.singleScales = new Dictionary<uint,double>();
				}
				this.singleScales.Clear();
				{
					if  (entity.singleScales != null)
					{
						foreach (uint viewportID in entity.singleScales.Keys)
						{
							this.singleScales.Add(viewportID, entity.singleScales[viewportID]);
						}
					}
					else
					{
						this.singleScales = null;
					}
				}
			}
		}


		/// <summary>
		/// 図形属性を読み込みます。
		/// </summary>
		/// <param name="reader"></param>
		public	override		void		Read(DictionaryReader reader)
		{
			base.Read(reader);

			reader.ReadInt16("PenColor", ref this.penColor);
			reader.ReadInt16("PenWidth", ref this.penWidth);
			reader.ReadInt16("PenPattern", ref this.penPattern);
			reader.ReadDouble("Length", ref this.length);

			reader.ReadBoolean("CodePartsPathMode", ref this.codePartsPathMode);
			reader.ReadString("Code", ref this.code);

			reader.ReadEnum<StreamType>("ArrowDirection", ref this.arrowDirection);
			reader.ReadEnum<ArrowType>("ArrowShape", ref this.arrowShape);
			reader.ReadPoint("Point", ref this.point);

			reader.ReadDouble("ArrowSize", ref this.arrowSize);
			reader.ReadDouble("ArrowAngle", ref this.arrowAngle);
			reader.ReadVector("ArrowVector", ref this.arrowVector);

			// A StandardScale of zero read here turns on paper mode, since paper mode is nothing
			// more than this value.
			reader.ReadDouble("StandardScale", ref this.standardScale);

			bool	singleScalesFlg = false;
			// A false flag means no factors. Otherwise each pair i is read from SingleScaleID.i
			// and SingleScale.i, and a duplicate ID would make Add throw.
			reader.ReadBoolean("SingleScales", ref singleScalesFlg);
			if  (singleScalesFlg == false)
			{
				this.singleScales = null;
			}
			else
			{
				this.singleScales = new Dictionary<uint,double>();
				int	singleScalesCount = 0;
				reader.ReadInt32("SingleScalesCount", ref singleScalesCount);
				int		i;
				for (i = 0; i < singleScalesCount; i++)
				{
					uint	viewportID = 0;
					double	scale = 1.0;
					reader.ReadID("SingleScaleID." + i, ref viewportID);
					reader.ReadDouble("SingleScale." + i, ref scale);
					this.singleScales.Add(viewportID, scale);
				}
			}
		}

		/// <summary>
		/// 図形属性を書き込みます。
		/// </summary>
		/// <param name="writer"></param>
		public	override		void		Write(DictionaryWriter writer)
		{
			base.Write(writer);

			writer.WriteInt16("PenColor", this.penColor);
			writer.WriteInt16("PenWidth", this.penWidth);
			writer.WriteInt16("PenPattern", this.penPattern);
			writer.WriteDouble("Length", this.length);

			writer.WriteBoolean("CodePartsPathMode", this.codePartsPathMode);
			writer.WriteString("Code", this.code);

			writer.WriteEnum<StreamType>("ArrowDirection", this.arrowDirection);
			writer.WriteEnum<ArrowType>("ArrowShape", this.arrowShape);
			writer.WritePoint("Point", this.point);

			writer.WriteDouble("ArrowSize", this.arrowSize);
			writer.WriteDouble("ArrowAngle", this.arrowAngle);
			writer.WriteVector("ArrowVector", this.arrowVector);

			writer.WriteDouble("StandardScale", this.standardScale);

			// The factors are written as indexed pairs matching Read. The count is written last
			// because it is counted while the pairs are written.
			if  (this.singleScales != null)
			{
				writer.WriteBoolean("SingleScales", true);
				int		singleScalesCount = 0;
				foreach (uint viewportID in this.singleScales.Keys)
				{
					writer.WriteID("SingleScaleID." + singleScalesCount, viewportID);
					writer.WriteDouble("SingleScale." + singleScalesCount,
										(double)this.singleScales[viewportID]);
					singleScalesCount++;
				}
				writer.WriteInt32("SingleScalesCount", singleScalesCount);
			}
			else
			{
				writer.WriteBoolean("SingleScales", false);
			}
		}

		
		/// <summary>
		/// パラメータを取得する。
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public	override		bool		GetParameter(string name, ref string value)
		{
			if  (base.GetParameter(name, ref value) == true)
			{
				return true;
			}
			bool	ret = false;
			if  (name == "PenColor")
			{
				ret = true;
				value = this.PenColor.ToString();
			}
			else if  (name == "PenWidth")
			{
				ret = true;
				value = this.PenWidth.ToString();
			}
			else if  (name == "PenPattern")
			{
				ret = true;
				value = this.PenPattern.ToString();
			}
			else if  (name == "BasePoint")
			{
				ret = true;
				value = this.BasePoint.ToString();
			}
			else if  (name == "Length")
			{
				ret = true;
				value = this.Length.ToString();
			}

			else if  (name == "PurposeCode")
			{
				ret = true;
				value = this.Code;

				// In parts mode the stored code is shown through the value list as its display
				// name. Codes without a list entry are shown as they are.
				if  (this.CodePartsPathMode == true)
				{
					string			valueListName = "OptionPurposeEditDialog.PurposeSymbol";
					ValueList		valueList = Application.ValueLists[valueListName];
					if  (valueList != null)
					{
						string	tmp = valueList.get_NameOfValue(value);
						if  (string.IsNullOrEmpty(tmp) == false)
						{
							value = tmp;
						}
					}
				}
				// A linked code gets a marker suffix, so users can tell it is filled from the
				// linked entity.
				if  (this.EntityID != 0)
				{
					value += "(自動)";
				}
			}
			else if  (name == "ArrowDirection")
			{
				ret = true;
				int	i = (int)this.ArrowDirection;
				value = ((StreamType)i).ToString();
			}
			else if  (name == "ArrowShape")
			{
				ret = true;
				int	i = (int)this.ArrowShape;
				value = ((ArrowType)i).ToString();
			}
			else if  (name == "ArrowSize")
			{
				ret = true;
				value = this.ArrowSize.ToString();
			}
			else if  (name == "ArrowAngle")
			{
				ret = true;
				value = this.ArrowAngle.ToString();
			}
			else if  (name == "ArrowVector")
			{
				ret = true;
				value = this.ArrowVector.ToString();
			}
			else if  (name == "ScaleModePaper")
			{
				ret = true;
				bool	modePaper = this.ScaleModePaper;
				value = modePaper.ToString();
			}
			else if  (name == "StandardScale")
			{
				ret = true;
				double	scale = this.StandardScale;
				value = scale.ToString();
			}
			else if  (name == "SingleScale")
			{
				ret = true;
				// The factor for the current viewport is exposed as a percentage: 1.5 appears as
				// 150.
				double	scale = this[this.CurrentViewportID] * 100.0;
				value = scale.ToString();
			}
			return ret;
		}


		/// <summary>
		/// パラメータを設定する。
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public	override		bool		SetParameter(string name, string value)
		{
			if  (base.SetParameter(name, value) == true)
			{
				return true;
			}
			bool	ret = false;
			if  (name == "PenColor")
			{
				ret = true;
				this.PenColor = (short)StringConvert.ToUInt16(value);
			}
			else if  (name == "PenWidth")
			{
				ret = true;
				this.PenWidth = (short)StringConvert.ToUInt16(value);
			}
			else if  (name == "PenPattern")
			{
				ret = true;
				this.PenPattern = (short)StringConvert.ToUInt16(value);
			}
			else if  (name == "BasePoint")
			{
				ret = true;
				Point	point = Point.Parse(value);
				this.BasePoint = point;
			}
			else if  (name == "Length")
			{
				ret = true;
				this.Length = StringConvert.ToDouble(value);
			}

			else if  (name == "PurposeCode")
			{
				ret = true;
				string	code = value;

				// The reverse of the display mapping: in parts mode the entered name is turned
				// back into its stored value when the list knows it.
				if  (this.CodePartsPathMode == true)
				{
					string			valueListName = "OptionPurposeEditDialog.PurposeSymbol";
					ValueList		valueList = Application.ValueLists[valueListName];
					if  (valueList != null)
					{
						string	tmp = valueList.get_ValueOfName(value);
						if  (string.IsNullOrEmpty(tmp) == false)
						{
							code = tmp;
						}
					}
				}

				this.Code = code;
				// Editing the code by hand clears the link, so NotifyLinkage-driven updates from
				// the linked entity stop overwriting it.
				this.EntityID = 0;
			}
			else if  (name == "ArrowDirection")
			{
				ret = true;
				this.ArrowDirection = StringConvert.ToEnum<StreamType>(value);
			}
			else if  (name == "ArrowShape")
			{
				ret = true;
				this.ArrowShape = StringConvert.ToEnum<ArrowType>(value);
			}
			else if  (name == "ArrowSize")
			{
				ret = true;
				this.ArrowSize = StringConvert.ToDouble(value);
			}
			else if  (name == "ArrowAngle")
			{
				ret = true;
				this.ArrowAngle = StringConvert.ToDouble(value);
			}
			else if  (name == "ArrowVector")
			{
				ret = true;
				Point	point = Point.Parse(value);
				this.ArrowVector = point;
			}
			else if  (name == "ScaleModePaper")
			{
				ret = true;
				bool	modePaper = StringConvert.ToBoolean(value);
				this.ScaleModePaper = modePaper;
			}
			else if  (name == "StandardScale")
			{
				ret = true;
				double	scale = StringConvert.ToDouble(value);
				this.StandardScale = scale;
			}
			else if  (name == "SingleScale")
			{
				ret = true;
				// Input is a percentage: 150 becomes a factor of 1.5, and 100 removes the
				// viewport's entry.
				double	scale = StringConvert.ToDouble(value) / 100.0;
				this[this.CurrentViewportID] = scale;
			}
			return ret;
		}

		/// <summary>
		/// パラメータの値が正常かどうかを調べる。
		/// </summary>
		/// <param name="errs"></param>
		/// <returns></returns>
		public	override		bool		CheckParameters(StringCollection errs)
		{
			bool	ret = true;
			// Only the stored Length is checked, against MinLength. The rule applies in both paper
			// and model modes.
			if  (this.Length < StandPipeLance.MinLength)
			{
				ret = false;
				if  (errs != null)
				{
					errs.Add(string.Format("竪管記号の長さに{0}未満の数値は指定できません。", StandPipeLance.MinLength));
				}
			}
			return ret;
		}


		/// <summary>
		/// プロパティIDリストを取得する。
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection	ret = base.GetPropertyIDs(arg);
			ret.Add("Design.PenColor");
			ret.Add("Design.PenWidth");
			ret.Add("Design.PenPattern");

			ret.Add("Facility.Length");
			ret.Add("Facility.PurposeCode");
			ret.Add("Facility.ArrowDirection");
			ret.Add("Facility.ArrowShape");
			ret.Add("Facility.ArrowSize");
			ret.Add("Facility.ArrowAngle");
			ret.Add("Facility.ScaleModePaper");
			// StandardScale is offered only in model mode, because in paper mode it is fixed at
			// zero.
			if  (this.ScaleModePaper == false)
			{
				ret.Add("Facility.StandardScale");
			}
			ret.Add("Facility.SingleScale");

			ret.Add("Geometry.BasePoint");

			return ret;
		}

		/// <summary>
		/// 指定したリンク情報へのコメントを通知する。
		/// 一度だけ呼び出される。
		/// </summary>
		/// <param name="linkageName"></param>
		/// <param name="senderEntity"></param>
		/// <param name="parameter1"></param>
		/// <param name="parameter2"></param>
		public override bool NotifyLinkage(string linkageName, DbEntity senderEntity,
											string parameter1, string parameter2)
		{
			if  (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2) == true)
			{
				return true;
			}

			// A single line sender hands over its code and mode directly.
			SingleLine	singleLine = senderEntity as SingleLine;
			if  (singleLine != null)
			{
				this.Code = singleLine.Code;
				this.CodePartsPathMode = singleLine.CodePartsPathMode;
				return false;
			}

			FacilityEntity	toEntity = senderEntity as FacilityEntity;
			if  (toEntity == null)
			{
				return true;
			}
			// Any other facility sender is resolved through its purpose. QuoteCode picks the note
			// text code as text, and otherwise the parts path as a symbol.
			Purpose	purpose = this.FindEntity(toEntity.PurposeID) as Purpose;
			if  (purpose == null)
			{
				return true;
			}
			if  (purpose.QuoteCode == true)
			{
				this.Code = purpose.GetNoteTextCode();
				this.CodePartsPathMode = false;
			}
			else
			{
				this.Code = purpose.CodePartsPath;
				this.CodePartsPathMode = true;
			}

			return false;
		}


		public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity,
									string parameter1, string parameter2)
		{
			if  (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2) == true)
			{
				return true;
			}

			// Dropping the lance link clears EntityID. The setter deletes the linkage item if it
			// still exists and returns early otherwise.
			if  (linkageName == StandPipeLance.LanceLinkageName)
			{
				this.EntityID = 0;
			}

			return false;
		}



		public	override		RectangleF	GetDrawRange(IDrawingSurface drawingSurface)
		{

			Primitives	primitives = this.GetPrimitives(drawingSurface);
			// With no primitives the result stays the rectangle (0, 0, -1, -1). Otherwise it is
			// the union of every primitive's range, seeded from the first one.
			RectangleF	drawRange = new RectangleF(0, 0, -1, -1);
			if (primitives != null)
			{
				bool		firstFlg = true;
				foreach (Primitive primitive in primitives.Values)
				{
					if  (firstFlg == true)
					{
						drawRange = primitive.GetDrawRange(drawingSurface);
						firstFlg = false;
						continue;
					}
					RectangleF	rect = primitive.GetDrawRange(drawingSurface);
					drawRange = RectangleF.Union(drawRange, rect);
				}
			}
			return drawRange;
		}

		/// <summary>
		/// DrawEntity　を作成する。
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public	override		DrawEntity	CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity	drawEntity = this.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}

			Primitives	primitives = this.GetPrimitives(drawingSurface);
			if (primitives != null)
			{
				Color		checkColor = new Color();
				// In check mode every primitive is recolored with the check color. An empty Color
				// leaves the entity's own pens unchanged.
				if  (this.CheckMode == true)
				{
					checkColor = this.GetDisplayCheckColor();
				}
				foreach (Primitive primitive in primitives.Values)
				{
					primitive.NoneHidePart = true;
					if (checkColor.IsEmpty == false)
					{
						primitive.SetPenColor(checkColor);
					}
					primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
				}
			}
			return drawEntity;
		}

		public	override		SearchPoints	CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints	points = new SearchPoints();

			Point		bp  = this.BasePoint;
			points.AddPoint("BasePoint", bp, drawingSurface);


			// The end point comes straight from ArrowVector turned 60 degrees and from Length. In
			// paper mode Length is divided by this surface's TransformScale.
			double	length = this.Length;
			// 配管は左にまわすの問題
			Point	vector = this.ArrowVector;
			vector.RotateZ(60.0);
			if  (this.StandardScale == 0.0)
			{
				length = length / drawingSurface.TransformScale;
			}
			else
			{
				length = this.StandardScale * length;
			}
			Point	v = vector * length;
			Point	ep = this.BasePoint + v;

			points.AddPoint("EndPoint", ep, drawingSurface);

			Point	s = this.BasePoint;
			Math.Line	line = new Math.Line(s, ep);

			points.AddOnLine("OnLine", line, drawingSurface);

			
			return points;
		}

		public	override	void		CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
		{
			base.CopyViewportInfo(sourceViewportID, copyViewportID);
			// Entries are replaced directly. The target viewport's factor becomes the source's, or
			// is removed so it reads back as 1.0.
			this.Backup(BackupHiddenLinesMode.HandleOnly);
			if  (this.singleScales != null)
			{
				if  (this.singleScales.ContainsKey(copyViewportID) == true)
				{
					this.singleScales.Remove(copyViewportID);
				}
				if  (this.singleScales.ContainsKey(sourceViewportID) == true)
				{
					this.singleScales.Add(copyViewportID, this.singleScales[sourceViewportID]);
				}
			}
		}

		public	override	Trackers	CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers	trackers = new Trackers();

			Point	point = this.BasePoint;
			// Only one move tracker, at the base point, is offered. Length and direction cannot be
			// dragged.
			Tracker	tracker = this.CreateMoveTracker(drawingSurface, point);
			if  (tracker != null)
			{
				trackers.Add(tracker);
			}
			return trackers;
		}

		/// <summary>
		/// ShadingEntity を作成する。
		/// </summary>
		/// <param name="shadingDocument"></param>
		/// <returns></returns>
		public	override		ShadingEntity	CreateShadingEntity(ShadingDocument shadingDocument)
		{
			return null;
		}


		public	override		ExportPrimitives	GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			ExportPrimitives	exportPrimitives = this.CreateBasicExportPrimitives(drawingSurface);
			if (exportPrimitives == null)
			{
				return null;
			}

			exportPrimitives.AddRange(this.GetPrimitives(drawingSurface));
			if (this.CheckMode == true)
			{
				Color checkColor = this.GetDisplayCheckColor();
				foreach (Primitive primitive in exportPrimitives)
				{
					primitive.SetPenColor(checkColor);
				}
			}
			return exportPrimitives;
		}

		public	override	bool		IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			StandPipeLance	entity = dbEntity as StandPipeLance;
			if  (entity == null)
			{
				return false;
			}
			if  (this.ViewportName != entity.ViewportName)
			{
				return false;
			}
			if  (Calc.IsNearValue(this.length, entity.length) == false)
			{
				return false;
			}
			if  (this.codePartsPathMode != entity.codePartsPathMode)
			{
				return false;
			}
			if  (this.code != entity.code)
			{
				return false;
			}
			if  (this.arrowDirection != entity.arrowDirection)
			{
				return false;
			}
			if  (this.arrowShape != entity.arrowShape)
			{
				return false;
			}

			Point	point1 = this.point;
			Point	point2 = entity.point;
			// Base points are compared after adding each entity's external offset when it is
			// external, so positions are compared the same way for both.
			if  (this.IsExternal == true)
			{
				Point	ex1 = this.ExternalBasePoint;
				point1 += ex1;
			}
			if  (entity.IsExternal == true)
			{
				Point	ex2 = entity.ExternalBasePoint;
				point2 += ex2;
			}
			if  (point1.IsNear(point2) == false)
			{
				return false;
			}
			if  (Calc.IsNearValue(this.standardScale, entity.standardScale) == false)
			{
				return false;
			}
			if  (Calc.IsNearValue(this.arrowSize, entity.arrowSize) == false)
			{
				return false;
			}
			if  (Calc.IsNearValue(this.arrowAngle, entity.arrowAngle) == false)
			{
				return false;
			}
			if  (this.arrowVector.IsNear(entity.arrowVector) == false)
			{
				return false;
			}
			// Factors match only when both dictionaries have the same keys with near-equal values,
			// or when both are null. One null and one set gives false.
			if  (this.singleScales != null)
			{
				Dictionary<uint,double>	entityScales = entity.singleScales;
				if  (entityScales != null)
				{
					int		c = entityScales.Count;
					if  (this.singleScales.Count != c)
					{
						return false;
					}
					foreach (uint key in this.singleScales.Keys)
					{
						if  (entity.singleScales.ContainsKey(key) == false)
						{
							return false;
						}
						Dictionary<uint,double>	tmp = entity.singleScales;
						double	scale = tmp[key];
						if  (Calc.IsNearValue(this.singleScales[key], scale) == false)
						{
							return false;
						}
					}
					return true;
				}
			}
			if  (this.singleScales == null && entity.singleScales == null)
			{
				return true;
			}
			return false;
		}


		/// <summary>
		/// 外接矩形を作成する。
		/// </summary>
		/// <returns></returns>
		public	override		Box		GetBoundingBox()
		{
			// The box is built from primitives for a ShadingDrawingSurface, expanding from the
			// first one. With no primitives the result is a default Box.
			Primitives	primitives = this.GetPrimitives(new ShadingDrawingSurface());
			Box		box = new Box();
			bool	firstFlg = true;
			foreach (string key in primitives.Keys)
			{
				Primitive	primitive = primitives[key];
				if  (firstFlg == true)
				{
					box = primitive.GetBoundingBox();
				}
				else
				{
					Box		tmp = primitive.GetBoundingBox();
					box.ExpandArea(tmp);
				}
				firstFlg = false;
			}
			return box;
		}


		public virtual void Move(MoveArg arg)
		{

			this.Backup();
			this.point += arg.MoveVector;
		}

		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();

			// The point is rotated about the given center by moving it to the origin, applying the
			// matrix and moving it back. ArrowVector gets only the matrix, because it is a
			// direction.
			this.point -= arg.BasePoint;
			this.point *= arg.RotateMatrix;
			this.point += arg.BasePoint;
			// 配管は左にまわすの問題
			this.arrowVector *= arg.RotateMatrix;
		}

		public virtual void Scale(ScaleArg arg)
		{
			this.Backup();
			// Length and arrow size scale together with the point, while StandardScale and the
			// per-viewport factors are left as they are.
			this.length = arg.Scale * this.length;
			this.arrowSize = arg.Scale * this.arrowSize;
			this.point -= arg.BasePoint;
			this.point *= arg.Scale;
			this.point += arg.BasePoint;
		}
	}
}
