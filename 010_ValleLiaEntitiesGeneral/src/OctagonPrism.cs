/*
 * Wraps a prism primitive as an editable drawing entity. The prism is a lower rectangle extruded
 * by Depth along Normal, with its four corners cut by TrimLength, either straight or as arcs when
 * TrimRadiusType is set. Each property setter ignores an equal value, otherwise calls Backup first
 * and then writes into the one primitive object, which holds every piece of geometry and style.
 * Named points link the members: CreateSearchPoints and CreateTrackers publish names, GetParameter
 * and SetParameter resolve them to text, and MeasureMove, ModifyOnAxis, ModifyTrimLength,
 * ModifyRectangleEdge and Stretch act on those same names. ArrangeBaseID picks which of eleven
 * points BasePoint means, and the size setters keep that point fixed while the shape changes.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using ValleLia;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// The wrapped primitive carries all pen, hatch, shading and shape data, so beyond CommonEntity
	/// this class stores only that primitive and the arrangement ID; Read and Write also handle the
	/// inherited base floor name.
	/// </summary>
	[Serializable]
	public class OctagonPrism : CommonEntity,
		IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyTrimLength, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch, IModifyRectangleEdge
	{
		//プリミティブデータ
		private ValleLia.Primitives.OctagonPrism primitive;
		//配置基点ID
		private int arrangeBaseID;

		/// <summary>
		/// Starts with a default primitive and ArrangeBaseID 0, so BasePoint means the lower face
		/// centre until it is changed; Clone builds on this and then calls Copy.
		/// </summary>
		public OctagonPrism()
		{
			this.primitive = new ValleLia.Primitives.OctagonPrism();
		}

		//プロパティ
		public Math.Point Normal
		{
			get
			{
				return this.primitive.ShapeOfLower.Normal;
			}
			// Normal is stored on the lower face rectangle and the whole prism takes its
			// orientation from it. An equal value returns at once, so no undo state is recorded
			// for it.
			set
			{
				if (this.primitive.ShapeOfLower.Normal == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.primitive.ShapeOfLower.Normal = value;
			}
		}

		public Math.Point Vector
		{
			get
			{
				return this.primitive.ShapeOfLower.Vector;
			}
			set
			{
				if (this.primitive.ShapeOfLower.Vector == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.primitive.ShapeOfLower.Vector = value;
			}
		}

		public Math.Point YVector
		{
			get
			{
				return this.primitive.ShapeOfLower.YVector;
			}
		}

		public override short PenColor
		{
			get
			{
				return this.primitive.PenColor;
			}
			// All setters in this class follow this pattern: return on an equal value, call Backup
			// so the undo copy holds the old state, then write through to the primitive.
			set
			{
				if (this.primitive.PenColor == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.primitive.PenColor = value;
			}
		}

		public override short PenWidth
		{
			get
			{
				return this.primitive.PenWidth;
			}
			set
			{
				if (this.primitive.PenWidth == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.primitive.PenWidth = value;
			}
		}

		public override short PenPattern
		{
			get
			{
				return this.primitive.PenPattern;
			}
			set
			{
				if (this.primitive.PenPattern == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.primitive.PenPattern = value;
			}
		}

		public override short HatchStyle
		{
			get
			{
				return this.primitive.HatchStyle;
			}
			set
			{
				// Choosing a style directly also replaces the stored pitch with that style's table
				// pitch from Application.HatchStyles, so a custom spacing set earlier through
				// HatchPitch does not survive this setter.
				if (this.primitive.HatchStyle == value)
					return;
				//変更前の状態を保存
				this.Backup();
				//ハッチングスタイルを保存
				this.primitive.HatchStyle = value;
				//高速化(不要な参照を減らす)
				{
					ValleLia.Primitives.OctagonPrism prism = this.primitive;
					//ハッチングパターン間隔を取得
					float f = Application.HatchStyles.GetHatchPitch(prism.HatchStyle);
					//ハッチングパターン間隔を保存
					prism.HatchPitch = f;
				}
			}
		}

		public override short HatchStyleType
		{
			get
			{
				short tmp = Application.HatchStyles.GetHatchStyleType(this.primitive.HatchStyle);
				return tmp;
			}
			set
			{
				// The type alone does not name a style; GetNearID turns the requested type and the
				// current HatchPitch into a style ID. The early return compares style IDs, so
				// asking for the current type again changes nothing.
				short val = Application.HatchStyles.GetNearID(value, this.HatchPitch);
				if (this.primitive.HatchStyle == val)
					return;
				//変更前の状態を保存
				this.Backup();
				//ハッチングスタイルを保存
				this.primitive.HatchStyle = val;
				//高速化(不要な参照を減らす)
				{
					ValleLia.Primitives.OctagonPrism prism = this.primitive;
					// The table pitch is copied in only when a hatch style above 0 is set and no
					// usable pitch is stored (below 0.1), so an existing custom pitch survives a
					// type change.
					if (prism.HatchStyle > 0 && prism.HatchPitch < 0.1f)
					{
						//ハッチングパターン間隔を取得
						float f = Application.HatchStyles.GetHatchPitch(prism.HatchStyle);
						//ハッチングパターン間隔を保存
						prism.HatchPitch = f;
					}
				}
			}
		}

		public override float HatchPitch
		{
			get
			{
				ValleLia.Primitives.OctagonPrism prism = this.primitive;
				float f = prism.HatchPitch;
				// A stored pitch below 0.1 counts as unset, and the getter then returns the
				// style's table pitch instead of the stored number.
				if (f < 0.1f)
				{
					f = Application.HatchStyles.GetHatchPitch(prism.HatchStyle);
				}
				return f;
			}
			set
			{
				// The pitch is stored before the style is re-picked, so the HatchPitch getter read
				// inside GetNearID already returns the new value. Values under 0.1 are refused
				// outright, matching the getter's rule that such values mean unset.
				if (this.primitive.HatchPitch == value)
				{
					return;
				}
				//0.1f未満は受け付けない
				if (value < 0.1f)
				{
					return;
				}
				//変更前の状態を保存
				this.Backup();
				//ハッチングパターンの間隔を保存
				this.primitive.HatchPitch = value;
				//ハッチングスタイルを保存
				this.primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
			}
		}

		public override short HatchWidth
		{
			get
			{
				short tmp = this.primitive.HatchWidth;
				// A stored width of 0 is reported as 1, and the setter below refuses 0, so a zero
				// width in the primitive, such as one loaded by Read, shows up as 1.
				if (tmp == 0)
				{
					tmp = 1;
				}
				return tmp;
			}
			set
			{
				if (this.primitive.HatchWidth == value)
				{
					return;
				}
				if (value == 0)
				{
					return;
				}
				//変更前の状態を保存
				this.Backup();
				this.primitive.HatchWidth = value;
			}
		}

		public override PaintFlags Paint
		{
			get
			{
				PaintFlags tmp = this.primitive.Paint;
				return tmp;
			}
			set
			{
				if (this.primitive.Paint == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.primitive.Paint = value;
			}
		}

		public override uint CGColor
		{
			get
			{
				return this.primitive.CGColor;
			}
			set
			{
				if (this.primitive.CGColor == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.primitive.CGColor = value;
			}
		}

		public override bool UsedBaseFloor
		{
			// Answers with IsModel. The MarshalAs attribute makes the bool cross to unmanaged
			// callers as a single byte, as on the other bool members here.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.IsModel;
			}
		}

		public bool HideShapeOfLower
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.primitive.HideShapeOfLower;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (this.HideShapeOfLower == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.primitive.HideShapeOfLower = value;
			}
		}

		public bool HideShapeOfUpper
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.primitive.HideShapeOfUpper;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (this.HideShapeOfUpper == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.primitive.HideShapeOfUpper = value;
			}
		}

		public double Width
		{
			get
			{
				return this.primitive.ShapeOfLower.Width;
			}
			set
			{
				//四捨五入
				value = Calc.RoundEntity(value);
				// The value is rounded with RoundEntity before the test, so the comparison and the
				// stored width use the same precision.
				if (this.primitive.ShapeOfLower.Width == value)
					return;
				//変更前の状態を保存
				this.Backup();
				//図形設定前の図形の基点を取得
				Math.Point basePoint = this.BasePoint;
				// The rectangle grows about its own centre, so without restoring BasePoint the
				// point chosen by ArrangeBaseID would drift. Example with ArrangeBaseID 3, the
				// lower left-top corner: widening 100 to 120 moves that corner 10 outward, and
				// reassigning the saved BasePoint moves the centre 10 along Vector, which puts the
				// corner back.
				this.primitive.ShapeOfLower.Width = value;
				//図形設定前の図形の基点を図形設定後の図形の基点に反映
				this.BasePoint = basePoint;
			}
		}

		public double Height
		{
			get
			{
				return this.primitive.ShapeOfLower.Height;
			}
			set
			{
				//四捨五入
				value = Calc.RoundEntity(value);
				// Height works like Width along YVector instead of Vector, so the point named by
				// ArrangeBaseID stays where it was.
				if (this.primitive.ShapeOfLower.Height == value)
					return;
				//変更前の状態を保存
				this.Backup();
				//図形設定前の図形の基点を取得
				Math.Point basePoint = this.BasePoint;
				this.primitive.ShapeOfLower.Height = value;
				//図形設定前の図形の基点を図形設定後の図形の基点に反映
				this.BasePoint = basePoint;
			}
		}

		public bool TrimRadiusType
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.primitive.TrimRadiusType;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// When true the corners are arcs and CreateSearchPoints offers the primitive's
				// arcs as snap lines; when false it offers the straight chamfer segments instead.
				if (this.TrimRadiusType == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.primitive.TrimRadiusType = value;
			}
		}

		public double TrimLength
		{
			get
			{
				return this.primitive.TrimLength;
			}
			set
			{
				//四捨五入
				value = Calc.RoundEntity(value);
				// Unlike the size setters, the value is stored without checking it against Width
				// and Height. CheckParameters reports a trim whose double exceeds either side,
				// while MeasureMove and ModifyTrimLength go through GetTrimLength first.
				if (this.primitive.TrimLength == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.primitive.TrimLength = value;
			}
		}

		public double Depth
		{
			get
			{
				return this.primitive.Depth;
			}
			set
			{
				//四捨五入
				value = Calc.RoundEntity(value);
				// With ArrangeBaseID 0 the lower centre stays put while the depth changes. With
				// ArrangeBaseID 1, restoring BasePoint moves the lower face so that the upper
				// centre keeps its place instead.
				if (this.primitive.Depth == value)
					return;
				//変更前の状態を保存
				this.Backup();
				//図形設定前の図形の基点を取得
				Math.Point basePoint = this.BasePoint;
				this.primitive.Depth = value;
				this.BasePoint = basePoint;
			}
		}

		public int ArrangeBaseID
		{
			get
			{
				return this.arrangeBaseID;
			}
			set
			{
				//同じ値ならリターン
				if (this.arrangeBaseID == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.arrangeBaseID = value;
			}
		}

		//BasePointプロパティをオーバーライド
		public override Math.Point BasePoint
		{
			get
			{
				// ArrangeBaseID maps to a point: 0 is the lower centre, 1 the upper centre, 2 the
				// point halfway between them, 3 to 6 the lower rectangle's corners and 7 to 10 the
				// upper rectangle's. The corners are the untrimmed rectangle corners from
				// get_Edge, not the cut points.
				switch (this.ArrangeBaseID)
				{
					case 0:
						return this.CenterPointOfLower;
					case 1:
						return this.CenterPointOfUpper;
					case 2:
						{
							Math.Point pt0 = this.CenterPointOfUpper;
							Math.Point pt1 = (this.CenterPointOfLower + pt0) / 2.0;
							// GC.KeepAlive keeps this entity reachable by the garbage collector
							// until this point; the same call closes most members below.
							GC.KeepAlive(this);
							return (pt1);
						}
					case 3:
						return this.LeftTopPointOfLower;
					case 4:
						return this.RightTopPointOfLower;
					case 5:
						return this.LeftBottomPointOfLower;
					case 6:
						return this.RightBottomPointOfLower;
					case 7:
						return this.LeftTopPointOfUpper;
					case 8:
						return this.RightTopPointOfUpper;
					case 9:
						return this.LeftBottomPointOfUpper;
					case 10:
						return this.RightBottomPointOfUpper;
				}
				// An ID outside 0 to 10 fails the assert in debug builds and otherwise reads as
				// the lower centre.
				System.Diagnostics.Debug.Assert(false);
				return this.CenterPointOfLower;
			}
			set
			{
				// Only the lower centre is stored, so each case turns the wanted base point into a
				// lower centre by subtracting that point's offset from the lower centre. The
				// offsets are read while the shape still sits in its old place, which is enough
				// because a translation does not change them. Example for ID 1: lower centre
				// (0,0,0), upper centre (0,0,10) and new base (5,0,10) give a lower centre of
				// (5,0,10) − (0,0,10) = (5,0,0).
				if (this.BasePoint == value)
				{
					GC.KeepAlive(this);
					return;
				}
				//変更前の状態を保存
				this.Backup();
				switch (this.ArrangeBaseID)
				{
					case 0:
						this.primitive.ShapeOfLower.Center = value;
						break;
					case 1:
						this.primitive.ShapeOfLower.Center = value - (this.CenterPointOfUpper - this.CenterPointOfLower);
						break;
					case 2:
						// Half of the lower-to-upper offset, matching the mid-height point the
						// getter returns for ID 2.
						this.primitive.ShapeOfLower.Center = value - (this.CenterPointOfUpper - this.CenterPointOfLower) / 2.0;
						break;
					case 3:
						this.primitive.ShapeOfLower.Center = value - (this.LeftTopPointOfLower - this.CenterPointOfLower);
						break;
					case 4:
						this.primitive.ShapeOfLower.Center = value - (this.RightTopPointOfLower - this.CenterPointOfLower);
						break;
					case 5:
						this.primitive.ShapeOfLower.Center = value - (this.LeftBottomPointOfLower - this.CenterPointOfLower);
						break;
					case 6:
						this.primitive.ShapeOfLower.Center = value - (this.RightBottomPointOfLower - this.CenterPointOfLower);
						break;
					case 7:
						this.primitive.ShapeOfLower.Center = value - (this.LeftTopPointOfUpper - this.CenterPointOfLower);
						break;
					case 8:
						this.primitive.ShapeOfLower.Center = value - (this.RightTopPointOfUpper - this.CenterPointOfLower);
						break;
					case 9:
						this.primitive.ShapeOfLower.Center = value - (this.LeftBottomPointOfUpper - this.CenterPointOfLower);
						break;
					case 10:
						this.primitive.ShapeOfLower.Center = value - (this.RightBottomPointOfUpper - this.CenterPointOfLower);
						break;
					default:
						System.Diagnostics.Debug.Assert(false);
						break;
				}
				GC.KeepAlive(this);
			}
		}

		public Math.Point CenterPoint
		{
			get
			{
				// The midpoint of the two face centres, the same point ArrangeBaseID 2 gives, but
				// read-only and independent of the arrangement ID.
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point basePoint = (this.primitive.ShapeOfLower.Center + upper.Center) / 2.0;
				GC.KeepAlive(this);
				return (basePoint);
			}
		}

		public Math.Point LeftBottomPointOfLower
		{
			get
			{
				// Rectangle corner indices as used throughout: 0 right-top, 1 left-top, 2
				// left-bottom, 3 right-bottom. These are untrimmed corners; the variants ending in
				// 0 and 1 come from the primitive.
				Math.Point tmp = (this.primitive.ShapeOfLower).get_Edge(2);
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point LeftBottomPointOfLower0
		{
			get
			{
				// Each cut corner has two points. The get_OnLine methods show where they lie:
				// point 1 of a corner lies on the top or bottom side, and point 0 on the left or
				// right side.
				Math.Point tmp = this.primitive.LeftBottomPointOfLower0;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point LeftBottomPointOfLower1
		{
			get
			{
				Math.Point tmp = this.primitive.LeftBottomPointOfLower1;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point LeftTopPointOfLower
		{
			get
			{
				Math.Point tmp = (this.primitive.ShapeOfLower).get_Edge(1);
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point LeftTopPointOfLower0
		{
			get
			{
				Math.Point tmp = this.primitive.LeftTopPointOfLower0;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point LeftTopPointOfLower1
		{
			get
			{
				Math.Point tmp = this.primitive.LeftTopPointOfLower1;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightBottomPointOfLower
		{
			get
			{
				Math.Point tmp = (this.primitive.ShapeOfLower).get_Edge(3);
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightBottomPointOfLower0
		{
			get
			{
				Math.Point tmp = this.primitive.RightBottomPointOfLower0;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightBottomPointOfLower1
		{
			get
			{
				Math.Point tmp = this.primitive.RightBottomPointOfLower1;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightTopPointOfLower
		{
			get
			{
				Math.Point tmp = (this.primitive.ShapeOfLower).get_Edge(0);
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightTopPointOfLower0
		{
			get
			{
				Math.Point tmp = this.primitive.RightTopPointOfLower0;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightTopPointOfLower1
		{
			get
			{
				Math.Point tmp = this.primitive.RightTopPointOfLower1;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point CenterPointOfLower
		{
			get
			{
				return this.primitive.ShapeOfLower.Center;
			}
			set
			{
				// Moves the whole prism rather than resizing it: the change from the current lower
				// centre is added to BasePoint, so whichever point ArrangeBaseID names moves by
				// the same amount. A value within IsNear tolerance returns without Backup.
				if (this.CenterPointOfLower.IsNear(value))
				{
					//再表示するのみ
					GC.KeepAlive(this);
					return;
				}
				//変更前の状態を保存
				this.Backup();
				Math.Point vector = (value - this.CenterPointOfLower);
				Math.Point basePoint = (this.BasePoint + vector);
				this.BasePoint = basePoint;
				GC.KeepAlive(this);
			}
		}

		public Math.Point LeftBottomPointOfUpper
		{
			get
			{
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				// The upper points are read from ShapeOfUpper, which this class never assigns; it
				// changes here only through the lower face, Depth and the transforms.
				Math.Point tmp = upper.get_Edge(2);
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point LeftBottomPointOfUpper0
		{
			get
			{
				Math.Point tmp = this.primitive.LeftBottomPointOfUpper0;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point LeftBottomPointOfUpper1
		{
			get
			{
				Math.Point tmp = this.primitive.LeftBottomPointOfUpper1;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point LeftTopPointOfUpper
		{
			get
			{
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point tmp = upper.get_Edge(1);
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point LeftTopPointOfUpper0
		{
			get
			{
				Math.Point tmp = this.primitive.LeftTopPointOfUpper0;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point LeftTopPointOfUpper1
		{
			get
			{
				Math.Point tmp = this.primitive.LeftTopPointOfUpper1;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightBottomPointOfUpper
		{
			get
			{
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point tmp = upper.get_Edge(3);
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightBottomPointOfUpper0
		{
			get
			{
				Math.Point tmp = this.primitive.RightBottomPointOfUpper0;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightBottomPointOfUpper1
		{
			get
			{
				Math.Point tmp = this.primitive.RightBottomPointOfUpper1;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightTopPointOfUpper
		{
			get
			{
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point tmp = upper.get_Edge(0);
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightTopPointOfUpper0
		{
			get
			{
				Math.Point tmp = this.primitive.RightTopPointOfUpper0;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightTopPointOfUpper1
		{
			get
			{
				Math.Point tmp = this.primitive.RightTopPointOfUpper1;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point CenterPointOfUpper
		{
			get
			{
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point tmp = upper.Center;
				GC.KeepAlive(this);
				return tmp;
			}
			set
			{
				// The same translation as CenterPointOfLower, measured from the upper centre:
				// setting it 5 units above its current place lifts the whole prism by 5 and leaves
				// Depth unchanged.
				if (this.CenterPointOfUpper.IsNear(value))
				{
					//再表示するのみ
					GC.KeepAlive(this);
					return;
				}
				//変更前の状態を保存
				this.Backup();
				Math.Point vector = (value - this.CenterPointOfUpper);
				Math.Point basePoint = (this.BasePoint + vector);
				this.BasePoint = basePoint;
				GC.KeepAlive(this);
			}
		}

		public Math.Point RightPointOfLower
		{
			get
			{
				// Rectangle side indices: 0 top, 1 left, 2 bottom, 3 right. The midpoints of the
				// untrimmed sides are the handles whose names ModifyOnAxis accepts.
				Math.Line line = this.primitive.ShapeOfLower.get_EdgeLine(3);
				Math.Point tmp = line.Middle;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point TopPointOfLower
		{
			get
			{
				Math.Line line = this.primitive.ShapeOfLower.get_EdgeLine(0);
				Math.Point tmp = line.Middle;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point LeftPointOfLower
		{
			get
			{
				Math.Line line = this.primitive.ShapeOfLower.get_EdgeLine(1);
				Math.Point tmp = line.Middle;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point BottomPointOfLower
		{
			get
			{
				Math.Line line = this.primitive.ShapeOfLower.get_EdgeLine(2);
				Math.Point tmp = line.Middle;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point RightPointOfUpper
		{
			get
			{
				Math.Rectangle rectangle = this.primitive.ShapeOfUpper;
				Math.Line line = rectangle.get_EdgeLine(3);
				Math.Point tmp = line.Middle;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point TopPointOfUpper
		{
			get
			{
				Math.Rectangle rectangle = this.primitive.ShapeOfUpper;
				Math.Line line = rectangle.get_EdgeLine(0);
				Math.Point tmp = line.Middle;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point LeftPointOfUpper
		{
			get
			{
				Math.Rectangle rectangle = this.primitive.ShapeOfUpper;
				Math.Line line = rectangle.get_EdgeLine(1);
				Math.Point tmp = line.Middle;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point BottomPointOfUpper
		{
			get
			{
				Math.Rectangle rectangle = this.primitive.ShapeOfUpper;
				Math.Line line = rectangle.get_EdgeLine(2);
				Math.Point tmp = line.Middle;
				GC.KeepAlive(this);
				return tmp;
			}
		}

		public Math.Point get_MiddlePoint(Int32 index)
		{
			// Averages the same corner index on both faces, giving the point halfway along a side
			// edge; index 0, for example, gives the midpoint between the lower and upper right-top
			// corners. GetParameter supplies the number in the parentheses of a MiddlePoint name.
			Math.Point point0 = (this.primitive.ShapeOfLower).get_Edge(index);
			Math.Rectangle rectangle = this.primitive.ShapeOfUpper;
			Math.Point basePoint = ( (rectangle.get_Edge(index) + point0) / 2.0);
			GC.KeepAlive(this);
			return (basePoint);
		}

		public Math.Point get_OnLineTopOfLowerPoint(double interpolater)
		{
			// Each get_OnLine method interpolates between the same two points, in the same order,
			// as the snap line of that name in CreateSearchPoints, so a position found on a snap
			// line maps back to the same place. Here the top side runs from the right-top (1)
			// point toward the left-top (1) point.
			Math.Point pt = this.LeftTopPointOfLower1;
			Math.Point tmp = Math.Line.Lerp(this.RightTopPointOfLower1, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftTopOfLowerPoint(double interpolater)
		{
			// Runs along the left-top chamfer from its top-side point (1) to its left-side point
			// (0); the matching snap line exists only while TrimRadiusType is false.
			Math.Point pt = this.LeftTopPointOfLower0;
			Math.Point tmp = Math.Line.Lerp(this.LeftTopPointOfLower1, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftOfLowerPoint(double interpolater)
		{
			// The left side between the two chamfers, from the left-top (0) point down to the
			// left-bottom (0) point.
			Math.Point pt = this.LeftBottomPointOfLower0;
			Math.Point tmp = Math.Line.Lerp(this.LeftTopPointOfLower0, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftBottomOfLowerPoint(double interpolater)
		{
			Math.Point pt = this.LeftBottomPointOfLower1;
			Math.Point tmp = Math.Line.Lerp(this.LeftBottomPointOfLower0, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineBottomOfLowerPoint(double interpolater)
		{
			// The bottom side from the left-bottom (1) point to the right-bottom (1) point.
			Math.Point pt = this.RightBottomPointOfLower1;
			Math.Point tmp = Math.Line.Lerp(this.LeftBottomPointOfLower1, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightBottomOfLowerPoint(double interpolater)
		{
			Math.Point pt = this.RightBottomPointOfLower0;
			Math.Point tmp = Math.Line.Lerp(this.RightBottomPointOfLower1, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightOfLowerPoint(double interpolater)
		{
			// The right side from the right-bottom (0) point up to the right-top (0) point.
			Math.Point pt = this.RightTopPointOfLower0;
			Math.Point tmp = Math.Line.Lerp(this.RightBottomPointOfLower0, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightTopOfLowerPoint(double interpolater)
		{
			Math.Point pt = this.RightTopPointOfLower1;
			Math.Point tmp = Math.Line.Lerp(this.RightTopPointOfLower0, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineTopOfUpperPoint(double interpolater)
		{
			// The upper face methods repeat the lower face ones point for point on the upper
			// corner points.
			Math.Point pt = this.LeftTopPointOfUpper1;
			Math.Point tmp = Math.Line.Lerp(this.RightTopPointOfUpper1, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftTopOfUpperPoint(double interpolater)
		{
			Math.Point pt = this.LeftTopPointOfUpper0;
			Math.Point tmp = Math.Line.Lerp(this.LeftTopPointOfUpper1, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftOfUpperPoint(double interpolater)
		{
			Math.Point pt = this.LeftBottomPointOfUpper0;
			Math.Point tmp = Math.Line.Lerp(this.LeftTopPointOfUpper0, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftBottomOfUpperPoint(double interpolater)
		{
			Math.Point pt = this.LeftBottomPointOfUpper1;
			Math.Point tmp = Math.Line.Lerp(this.LeftBottomPointOfUpper0, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineBottomOfUpperPoint(double interpolater)
		{
			Math.Point pt = this.RightBottomPointOfUpper1;
			Math.Point tmp = Math.Line.Lerp(this.LeftBottomPointOfUpper1, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightBottomOfUpperPoint(double interpolater)
		{
			Math.Point pt = this.RightBottomPointOfUpper0;
			Math.Point tmp = Math.Line.Lerp(this.RightBottomPointOfUpper1, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightOfUpperPoint(double interpolater)
		{
			Math.Point pt = this.RightTopPointOfUpper0;
			Math.Point tmp = Math.Line.Lerp(this.RightBottomPointOfUpper0, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightTopOfUpperPoint(double interpolater)
		{
			Math.Point pt = this.RightTopPointOfUpper1;
			Math.Point tmp = Math.Line.Lerp(this.RightTopPointOfUpper0, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftBottomPoint0(double interpolater)
		{
			// These lines join a lower corner point to the upper point of the same name, so the
			// interpolation runs from the lower face up. GetParameter reaches them through names
			// such as OnLineLeftBottom(0), compared without their bracket.
			Math.Point pt = this.LeftBottomPointOfUpper0;
			Math.Point tmp = Math.Line.Lerp(this.LeftBottomPointOfLower0, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftBottomPoint1(double interpolater)
		{
			Math.Point pt = this.LeftBottomPointOfUpper1;
			Math.Point tmp = Math.Line.Lerp(this.LeftBottomPointOfLower1, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftTopPoint0(double interpolater)
		{
			Math.Point pt = this.LeftTopPointOfUpper0;
			Math.Point tmp = Math.Line.Lerp(this.LeftTopPointOfLower0, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftTopPoint1(double interpolater)
		{
			Math.Point pt = this.LeftTopPointOfUpper1;
			Math.Point tmp = Math.Line.Lerp(this.LeftTopPointOfLower1, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightBottomPoint0(double interpolater)
		{
			Math.Point pt = this.RightBottomPointOfUpper0;
			Math.Point tmp = Math.Line.Lerp(this.RightBottomPointOfLower0, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightBottomPoint1(double interpolater)
		{
			Math.Point pt = this.RightBottomPointOfUpper1;
			Math.Point tmp = Math.Line.Lerp(this.RightBottomPointOfLower1, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightTopPoint0(double interpolater)
		{
			Math.Point pt = this.RightTopPointOfUpper0;
			Math.Point tmp = Math.Line.Lerp(this.RightTopPointOfLower0, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightTopPoint1(double interpolater)
		{
			Math.Point pt = this.RightTopPointOfUpper1;
			Math.Point tmp = Math.Line.Lerp(this.RightTopPointOfLower1, pt, (interpolater));
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftTopOfLowerArc(double angle)
		{
			// Arc positions take an angle rather than an interpolation factor. The arcs are
			// offered as snap targets only when TrimRadiusType is true, but these methods answer
			// in either mode.
			Math.Arc arc = this.primitive.LeftTopArcOfLower;
			Math.Point tmp = arc.GetPointInCircumference(angle);
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftBottomOfLowerArc(double angle)
		{
			Math.Arc arc = this.primitive.LeftBottomArcOfLower;
			Math.Point tmp = arc.GetPointInCircumference(angle);
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightTopOfLowerArc(double angle)
		{
			Math.Arc arc = this.primitive.RightTopArcOfLower;
			Math.Point tmp = arc.GetPointInCircumference(angle);
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightBottomOfLowerArc(double angle)
		{
			Math.Arc arc = this.primitive.RightBottomArcOfLower;
			Math.Point tmp = arc.GetPointInCircumference(angle);
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftTopOfUpperArc(double angle)
		{
			Math.Arc arc = this.primitive.LeftTopArcOfUpper;
			Math.Point tmp = arc.GetPointInCircumference(angle);
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineLeftBottomOfUpperArc(double angle)
		{
			Math.Arc arc = this.primitive.LeftBottomArcOfUpper;
			Math.Point tmp = arc.GetPointInCircumference(angle);
			GC.KeepAlive(this);
			return tmp;
		}

		public Math.Point get_OnLineRightTopOfUpperArc(double angle)
		{
			Math.Arc arc = this.primitive.RightTopArcOfUpper;
			Math.Point tmp = arc.GetPointInCircumference(angle);
			GC.KeepAlive(this);
			return tmp;
		}

		/// <summary>
		/// The right-bottom upper arc is reached through an indexer rather than a get_ method;
		/// IndexerName gives the indexer the metadata name OnLineRightBottomOfUpperArc, and
		/// GetParameter calls it as this[owner].
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OnLineRightBottomOfUpperArc")]
		public Math.Point this[double angle]
		{
			get
			{
				Math.Arc arc = this.primitive.RightBottomArcOfUpper;
				Math.Point tmp = arc.GetPointInCircumference(angle);
				GC.KeepAlive(this);
				return tmp;
			}
		}

		//メソッド(非公開)
		protected double GetTrimLength(double Shortlength, double MoveLength)
		{
			// Clamps a requested trim so that it fits the shorter side. A negative request becomes
			// 0, and a request whose double comes within 0.01 of the shorter side is cut to half
			// of (shorter side − 0.01), rounded. Example with a shorter side of 10: 3 stays 3
			// because 10 − 6 = 4; 5 and 6 both become RoundEntity(4.995) because 10 − 10 = 0 and
			// 10 − 12 = −2 are under 0.01; −2 becomes 0.
			double tmp = MoveLength;
			if (MoveLength < 0)
			{
				tmp = 0;
			}
			//丁度の場合は誤差が出るため、0.01減らす
			else if (Shortlength - MoveLength * 2 < 0.01)
			{
				tmp = Calc.RoundEntity((Shortlength - 0.01) * 0.5);
			}
			GC.KeepAlive(this);
			return tmp;
		}

		//メソッド定義
		private PointArray GetOctagonPrismEdgePoints()
		{
			// The order matters, because GetStretchType indexes the inside flags by position.
			// Indices 0 to 7 are the lower face's RightTop 0/1, LeftTop 0/1, LeftBottom 0/1 and
			// RightBottom 0/1, and 8 to 15 repeat that order on the upper face, so indices n and
			// n+8 name the same point on the two faces.
			PointArray list = new PointArray();
			Math.Point p;
			p = this.RightTopPointOfLower0;
			list.Add(p);
			p = this.RightTopPointOfLower1;
			list.Add(p);
			p = this.LeftTopPointOfLower0;
			list.Add(p);
			p = this.LeftTopPointOfLower1;
			list.Add(p);
			p = this.LeftBottomPointOfLower0;
			list.Add(p);
			p = this.LeftBottomPointOfLower1;
			list.Add(p);
			p = this.RightBottomPointOfLower0;
			list.Add(p);
			p = this.RightBottomPointOfLower1;
			list.Add(p);
			p = this.RightTopPointOfUpper0;
			list.Add(p);
			p = this.RightTopPointOfUpper1;
			list.Add(p);
			p = this.LeftTopPointOfUpper0;
			list.Add(p);
			p = this.LeftTopPointOfUpper1;
			list.Add(p);
			p = this.LeftBottomPointOfUpper0;
			list.Add(p);
			p = this.LeftBottomPointOfUpper1;
			list.Add(p);
			p = this.RightBottomPointOfUpper0;
			list.Add(p);
			p = this.RightBottomPointOfUpper1;
			list.Add(p);
			GC.KeepAlive(this);
			return (list);
		}

		private Int32Collection GetStretchType(bool[] cornerFlag)
		{
			int b, e, cnt;
			Int32Collection list = new Int32Collection();
			// Turns the sixteen inside flags into stretch types for OctagonPrismStretch: 0 moves
			// the top side (+YVector), 1 the left side (−Vector), 2 the bottom side (−YVector), 3
			// the right side (+Vector), 4 the lower face (−Normal) and 5 the upper face. Fewer
			// than sixteen flags give an empty list, and Stretch then returns without any change.
			cnt = cornerFlag.Length;
			if (cnt < 16)
				return (list);

			// More than three inside points are judged by whole sides and corners: a side counts
			// when all four of its points are inside, such as 1, 3, 9 and 11 for the top, unless
			// the opposite side is fully inside too. Three or fewer are judged by any adjacent
			// inside pair.
			e = 0;
			for (b = 0; b < cnt; ++b)
			{
				if (cornerFlag[b])
					++e;
			}

			//指定コーナー4つ以上なら・・・
			if (e > 3)
			{
				//指定角の左上が選択されていたら
				if (cornerFlag[1] && cornerFlag[3] && cornerFlag[9] && cornerFlag[11])
				{
					//指定辺から外れなければ・・・
					if (!(cornerFlag[5] && cornerFlag[7] && cornerFlag[13] && cornerFlag[15]))
						list.Add(0);

				}

				//指定角の右上が選択されていたら
				if (cornerFlag[2] && cornerFlag[4] && cornerFlag[10] && cornerFlag[12])
				{
					//指定辺から外れなければ・・・
					if (!(cornerFlag[0] && cornerFlag[6] && cornerFlag[8] && cornerFlag[14]))
						list.Add(1);

				}

				//指定角の右下が選択されていたら
				if (cornerFlag[5] && cornerFlag[7] && cornerFlag[13] && cornerFlag[15])
				{
					//指定辺から外れなければ・・・
					if (!(cornerFlag[1] && cornerFlag[3] && cornerFlag[9] && cornerFlag[11]))
						list.Add(2);

				}
				//指定角の左下が選択されていたら
				if (cornerFlag[0] && cornerFlag[6] && cornerFlag[8] && cornerFlag[14])
				{
					//指定辺から外れなければ・・・
					if (!(cornerFlag[2] && cornerFlag[4] && cornerFlag[10] && cornerFlag[12]))
						list.Add(3);
				}

				//上辺が選択されていたら
				if (cornerFlag[0] && cornerFlag[1] && cornerFlag[8] && cornerFlag[9])
				{
					//指定辺から外れなければ・・・
					if (!(cornerFlag[6] && cornerFlag[7] && cornerFlag[14] && cornerFlag[15]))
					{
						// A corner counts when both of its cut points on both faces are inside,
						// such as 0, 1, 8 and 9 for right-top. It then adds both sides that meet
						// there, 0 and 3 in this case, unless any other corner is fully inside as
						// well.
						if (!(cornerFlag[2] && cornerFlag[3] && cornerFlag[10] && cornerFlag[11]))
						{
							if (!(cornerFlag[4] && cornerFlag[5] && cornerFlag[12] && cornerFlag[13]))
							{
								if (!list.Contains(0))
									list.Add(0);
								if (!list.Contains(3))
									list.Add(3);
							}
						}
					}
				}
				//右辺が選択されていたら
				if (cornerFlag[2] && cornerFlag[3] && cornerFlag[10] && cornerFlag[11])
				{
					//指定辺から外れなければ・・・
					if (!(cornerFlag[0] && cornerFlag[1] && cornerFlag[8] && cornerFlag[9]))
					{
						if (!(cornerFlag[4] && cornerFlag[5] && cornerFlag[12] && cornerFlag[13]))
						{
							if (!(cornerFlag[6] && cornerFlag[7] && cornerFlag[14] && cornerFlag[15]))
							{
								if (!list.Contains(0))
									list.Add(0);
								if (!list.Contains(1))
									list.Add(1);
							}
						}
					}
				}
				//底辺が選択されていたら
				if (cornerFlag[4] && cornerFlag[5] && cornerFlag[12] && cornerFlag[13])
				{
					//指定辺から外れなければ・・・
					if (!(cornerFlag[2] && cornerFlag[3] && cornerFlag[10] && cornerFlag[11]))
					{
						if (!(cornerFlag[6] && cornerFlag[7] && cornerFlag[14] && cornerFlag[15]))
						{
							if (!(cornerFlag[0] && cornerFlag[1] && cornerFlag[8] && cornerFlag[9]))
							{
								if (!list.Contains(2))
									list.Add(2);
								if (!list.Contains(1))
									list.Add(1);
							}
						}
					}
				}
				//左辺が選択されていたら
				if (cornerFlag[6] && cornerFlag[7] && cornerFlag[14] && cornerFlag[15])
				{
					//指定辺から外れなければ・・・
					if (!(cornerFlag[4] && cornerFlag[5] && cornerFlag[12] && cornerFlag[13]))
					{
						if (!(cornerFlag[0] && cornerFlag[1] && cornerFlag[8] && cornerFlag[9]))
						{
							if (!(cornerFlag[2] && cornerFlag[3] && cornerFlag[10] && cornerFlag[11]))
							{
								if (!list.Contains(2))
									list.Add(2);
								if (!list.Contains(3))
									list.Add(3);
							}
						}
					}
				}
				//面が選択されていたら
				if (cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3] && cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7])
				{
					// A face is added only when all eight of its points are inside. With all
					// sixteen inside, every side and corner test is cancelled by its opposite, and
					// only types 4 and 5 remain.
					list.Add(4);

				}
				if (cornerFlag[8] && cornerFlag[9] && cornerFlag[10] && cornerFlag[11] && cornerFlag[12] && cornerFlag[13] && cornerFlag[14] && cornerFlag[15])
				{
					list.Add(5);

				}
			}
			else
			{
				//下面の隣り合う点が選択されていたら
				if (
					(cornerFlag[0] && cornerFlag[1])
					|| (cornerFlag[1] && cornerFlag[3])
					|| (cornerFlag[3] && cornerFlag[2])
					|| (cornerFlag[2] && cornerFlag[4])
					|| (cornerFlag[4] && cornerFlag[5])
					|| (cornerFlag[5] && cornerFlag[7])
					|| (cornerFlag[7] && cornerFlag[6])
					|| (cornerFlag[6] && cornerFlag[0])
					)
				{
					// Example with only indices 0 and 1, the two right-top points of the lower
					// face: the pair (0,1) adds 4 here, no side test finds a pair, and the corner
					// test further down adds 0 and 3, giving {4, 0, 3}.
					list.Add(4);
				}
				//上面の隣り合う点が選択されていたら
				if (
					(cornerFlag[8] && cornerFlag[9])
					|| (cornerFlag[9] && cornerFlag[11])
					|| (cornerFlag[11] && cornerFlag[10])
					|| (cornerFlag[10] && cornerFlag[12])
					|| (cornerFlag[12] && cornerFlag[13])
					|| (cornerFlag[13] && cornerFlag[15])
					|| (cornerFlag[15] && cornerFlag[14])
					|| (cornerFlag[14] && cornerFlag[8])
					)
				{
					list.Add(5);
				}
				if (
					(cornerFlag[1] && cornerFlag[3])
					|| (cornerFlag[3] && cornerFlag[11])
					|| (cornerFlag[11] && cornerFlag[9])
					|| (cornerFlag[9] && cornerFlag[1])
					)
				{
					// Each side test looks at that side's four points on both faces; any two
					// neighbours around them, such as 3 and 11 (the left-top (1) point on the
					// lower and upper faces), select the side.
					list.Add(0);
				}
				if (
					(cornerFlag[2] && cornerFlag[4])
					|| (cornerFlag[4] && cornerFlag[12])
					|| (cornerFlag[12] && cornerFlag[10])
					|| (cornerFlag[10] && cornerFlag[2])
					)
				{
					list.Add(1);
				}
				if (
					(cornerFlag[5] && cornerFlag[7])
					|| (cornerFlag[7] && cornerFlag[15])
					|| (cornerFlag[15] && cornerFlag[13])
					|| (cornerFlag[13] && cornerFlag[5])
					)
				{
					list.Add(2);
				}
				if (
					(cornerFlag[6] && cornerFlag[0])
					|| (cornerFlag[0] && cornerFlag[8])
					|| (cornerFlag[8] && cornerFlag[14])
					|| (cornerFlag[14] && cornerFlag[6])
					)
				{
					list.Add(3);
				}

				// A cut-corner pair on either face adds both sides that meet there, skipping any
				// type already listed, so these checks add no duplicates.
				if ((cornerFlag[0] && cornerFlag[1]) || (cornerFlag[8] && cornerFlag[9]))
				{
					if (!list.Contains(0))
						list.Add(0);
					if (!list.Contains(3))
						list.Add(3);
				}
				if ((cornerFlag[3] && cornerFlag[2]) || (cornerFlag[11] && cornerFlag[10]))
				{
					if (!list.Contains(0))
						list.Add(0);
					if (!list.Contains(1))
						list.Add(1);
				}
				if ((cornerFlag[4] && cornerFlag[5]) || (cornerFlag[12] && cornerFlag[13]))
				{
					if (!list.Contains(2))
						list.Add(2);
					if (!list.Contains(1))
						list.Add(1);
				}
				if ((cornerFlag[6] && cornerFlag[7]) || (cornerFlag[14] && cornerFlag[15]))
				{
					if (!list.Contains(2))
						list.Add(2);
					if (!list.Contains(3))
						list.Add(3);
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		private void OctagonPrismStretch(StretchArg arg, Int32Collection stretchTypes)
		{
			double vl, wl, dl;
			Math.Point movevl;
			// Builds one direction by adding the axis of every selected type; types {0, 3}, for
			// example, give YVector + Vector, pointing toward the right-top. Type 5 uses the upper
			// face's Normal.
			if (stretchTypes.Contains(0))
				movevl = this.primitive.ShapeOfLower.YVector;
			else
				movevl = new Math.Point();

			if (stretchTypes.Contains(1))
				movevl -= this.primitive.ShapeOfLower.Vector;
			if (stretchTypes.Contains(2))
				movevl -= this.primitive.ShapeOfLower.YVector;
			if (stretchTypes.Contains(3))
				movevl += this.primitive.ShapeOfLower.Vector;
			if (stretchTypes.Contains(4))
				movevl -= this.primitive.ShapeOfLower.Normal;
			if (stretchTypes.Contains(5))
				movevl += this.primitive.ShapeOfUpper.Normal;


			// The stretch value is measured along movevl. ComponentsOfVector splits it per axis.
			// The valvavan-product signs below restore direction, because a component taken along
			// -Vector must shrink or grow the same Width as one along +Vector.
			vl = arg.GetStretchValue(movevl);
			// vl is reused: here it holds the stretch amount, and further down it holds the new
			// width.
			double vx = movevl.ComponentsOfVector(this.primitive.ShapeOfLower.Vector) * vl;
			double vy = movevl.ComponentsOfVector(this.primitive.ShapeOfLower.YVector) * vl;
			double vz = movevl.ComponentsOfVector(this.primitive.ShapeOfLower.Normal) * vl;
			double vxp = Math.Point.Valvavan(movevl, this.primitive.ShapeOfLower.Vector);
			double vyp = Math.Point.Valvavan(movevl, this.primitive.ShapeOfLower.YVector);
			double vzp = Math.Point.Valvavan(movevl, this.primitive.ShapeOfLower.Normal);
			if (vxp < 0)
				vx = -vx;
			if (vyp < 0)
				vy = -vy;
			if (vzp < 0)
				vz = -vz;
			// wl becomes the new height, vl the new width and dl the new depth, each the current
			// size plus its signed component.
			wl = this.Height + vy;
			vl = this.Width + vx;
			dl = this.Depth + vz;

			//実体になる場合・・・
			if ((wl - this.primitive.TrimLength * 2) < 0)
				wl = this.primitive.TrimLength * 2;
			// Width and height may not fall below twice the trim, the smallest rectangle that
			// still holds both chamfers of one side; depth has no such floor.
			if ((vl - this.primitive.TrimLength * 2) < 0)
				vl = this.primitive.TrimLength * 2;

			// A size below 0.01 on any axis means the stretch collapsed the prism, and the entity
			// is deleted instead.
			if (wl >= 0.01 && vl >= 0.01 && dl >= 0.01)
			{
				// The centre moves by half of each size change so that the unselected side stays
				// put. Example with Width 100, vx = 20 and a positive vxp: the new width is 120
				// and Vx = (100 − 120) × 0.5 = −10, so subtracting Vector × −10 moves the centre
				// 10 along Vector. The opposite side, at −50 from the old centre, is still at 10 −
				// 60 = −50.
				double Vx = (this.Width - vl) * 0.5;
				double Vy = (this.Height - wl) * 0.5;
				double Vz = (this.Depth - dl);
				if (vxp < 0)
					Vx = -Vx;
				if (vyp < 0)
					Vy = -Vy;
				if (vzp < 0)
					Vz = -Vz;

				Math.Point wv = this.YVector * Vy;
				Math.Point vv = this.Vector * Vx;
				wv += vv;
				// The shift along Normal applies only when the lower face is a target (type 4);
				// with type 5 alone the lower centre gets no shift along Normal.
				if (stretchTypes.Contains(4))
				{
					Math.Point zv = this.Normal * Vz;
					wv += zv;
				}
				this.primitive.ShapeOfLower.Center -= wv;

				//ここから、求めた値で新しく面１を作成する
				//丸めを行う
				this.primitive.ShapeOfLower.Center.Round();
				// These values are rounded with Calc.Round rather than RoundEntity and written
				// straight to the primitive, so BasePoint is not re-anchored as it is in the
				// property setters.
				wl = Calc.Round(wl);
				vl = Calc.Round(vl);
				dl = Calc.Round(dl);
				this.primitive.ShapeOfLower.Width = vl;
				this.primitive.ShapeOfLower.Height = wl;
				this.primitive.Depth = dl;
			}
			//ストレッチ後の図形が不成立の場合・・・
			else
			{
				this.Delete();
			}
		}

		//メソッド(IEntity)
		public override string EntityType
		{
			get
			{
				// The same fixed identifier is returned for every instance of this entity class.
				return "General.OctagonPrism.OctagonPrism";
			}
		}

		public override DbEntity Clone()
		{
			// Clone is a fresh instance followed by Copy, so it copies exactly what Copy handles.
			OctagonPrism newEntity = new OctagonPrism();
			newEntity.Copy(this);
			return (newEntity);
		}

		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			// base.Copy runs for any source, but the primitive data and the arrangement ID are
			// copied only from another entity of this type; for any other source they keep their
			// current values. The primitive is copied into this entity's own object, not shared.
			OctagonPrism source = sourceEntity as OctagonPrism;
			if (source != null)
			{
				//プリミティブデータ
				this.primitive.Copy(source.primitive);
				//配置基点ID
				this.arrangeBaseID = source.arrangeBaseID;
			}
		}

		public override void Read(DictionaryReader reader)
		{
			// Reads the base floor name into the inherited baseFloor field, then the CommonEntity
			// data, then the primitive under an empty key prefix, and last the arrangement ID.
			// These are the same keys Write uses.
			String tmpStr = null;
			//IDefinition
			reader.ReadString("BaseFloorName", ref tmpStr);
			this.baseFloor = tmpStr;
			//CommonEntity読込
			base.Read(reader);
			//データ読込
			this.primitive.Read(reader, "");
			//配置基点ID
			reader.ReadInt32("ArrangeBaseID", ref this.arrangeBaseID);
			//保護
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the same keys Read expects: the base data, the primitive with an empty prefix,
		/// BaseFloorName and ArrangeBaseID.
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			//CommonEntity書出
			base.Write(writer);
			//データ書出
			this.primitive.Write(writer, "");
			//IDefinition
			writer.WriteString("BaseFloorName", this.baseFloor);
			//配置基点ID
			writer.WriteInt32("ArrangeBaseID", this.arrangeBaseID);
			//保護
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(String name, ref String value)
		{
			// Base names are tried first. Then three forms of the name are compared: baseName from
			// StringConvert.GetParameterName for plain and indexed names, the full name for corner
			// points whose (0) or (1) suffix picks a cut point, and enumName, the name cut at its
			// first '[', for the side-edge lines whose (0) or (1) must be kept.
			if (base.GetParameter(name, ref value))
				return (true);

			String baseName = StringConvert.GetParameterName(name);
			Int32 index;
			Double owner;
			String enumName = name;
			Int32 p = name.IndexOf('[');
			if (p >= 0)
			{
				//インデックスを除いた名前に変換する
				enumName = name.Substring(0, p);
			}
			if (baseName == "Normal")
			{
				Math.Point pt = this.Normal;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "Vector")
			{
				Math.Point pt = this.Vector;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "YVector")
			{
				Math.Point pt = this.YVector;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "PenColor")
			{
				Int16 value16 = this.PenColor;
				value = value16.ToString();
			}
			else if (baseName == "PenWidth")
			{
				Int16 value16 = this.PenWidth;
				value = value16.ToString();
			}
			else if (baseName == "PenPattern")
			{
				Int16 value16 = this.PenPattern;
				value = value16.ToString();
			}
			else if (baseName == "HatchStyleType")
			{
				Int16 value16 = this.HatchStyleType;
				value = value16.ToString();
			}
			else if (baseName == "HatchPitch")
			{
				Single value32 = this.HatchPitch;
				value = value32.ToString();
			}
			else if (baseName == "HatchWidth")
			{
				Int16 value16 = this.HatchWidth;
				value = value16.ToString();
			}
			else if (baseName == "Paint")
			{
				// Paint passes through Int32 and back, so the text is the PaintFlags enum's
				// ToString form, which SetParameter parses back with ToEnum.
				Int32 valueInt = (Int32)this.Paint;
				value = ((PaintFlags)valueInt).ToString();
			}
			else if (baseName == "CGColor")
			{
				UInt32 value32 = this.CGColor;
				value = value32.ToString();
			}
			else if (baseName == "Width")
			{
				// Sizes are reported after RoundEntity, the same rounding the setters apply, so
				// reading a size and setting it back gives an equal value and records no undo
				// state.
				Double value64 = Calc.RoundEntity(this.Width);
				value = value64.ToString();
			}
			else if (baseName == "Height")
			{
				Double value64 = Calc.RoundEntity(this.Height);
				value = value64.ToString();
			}
			else if (baseName == "TrimType")
			{
				// The parameter name TrimType maps to TrimRadiusType, and ArrangeBaseOfCube below
				// maps to ArrangeBaseID; the property IDs use these same names.
				Boolean value32 = this.TrimRadiusType;
				value = value32.ToString();
			}
			else if (baseName == "TrimLength")
			{
				Double value64 = Calc.RoundEntity(this.TrimLength);
				value = value64.ToString();
			}
			else if (baseName == "Depth")
			{
				Double value64 = Calc.RoundEntity(this.Depth);
				value = value64.ToString();
			}
			else if (baseName == "HideShapeOfLower")
			{
				Boolean valueBool = this.HideShapeOfLower;
				value = valueBool.ToString();
			}
			else if (baseName == "HideShapeOfUpper")
			{
				Boolean valueBool = this.HideShapeOfUpper;
				value = valueBool.ToString();
			}
			else if (baseName == "ArrangeBaseOfCube")
			{
				Int32 valueInt = this.ArrangeBaseID;
				value = valueInt.ToString();
			}
			else if (baseName == "BasePoint")
			{
				Math.Point pt = this.BasePoint;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "CenterPoint")
			{
				Math.Point pt = this.CenterPoint;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "CenterPointOfLower")
			{
				Math.Point pt = this.CenterPointOfLower;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "LeftBottomPointOfLower")
			{
				// Corner points are matched on the full name, so LeftBottomPointOfLower,
				// LeftBottomPointOfLower(0) and LeftBottomPointOfLower(1) reach three different
				// points.
				Math.Point pt = this.LeftBottomPointOfLower;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "LeftBottomPointOfLower" + "(0)")
			{
				Math.Point pt = this.LeftBottomPointOfLower0;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "LeftBottomPointOfLower" + "(1)")
			{
				Math.Point pt = this.LeftBottomPointOfLower1;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "LeftTopPointOfLower")
			{
				Math.Point pt = this.LeftTopPointOfLower;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "LeftTopPointOfLower" + "(0)")
			{
				Math.Point pt = this.LeftTopPointOfLower0;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "LeftTopPointOfLower" + "(1)")
			{
				Math.Point pt = this.LeftTopPointOfLower1;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "RightBottomPointOfLower")
			{
				Math.Point pt = this.RightBottomPointOfLower;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "RightBottomPointOfLower" + "(0)")
			{
				Math.Point pt = this.RightBottomPointOfLower0;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "RightBottomPointOfLower" + "(1)")
			{
				Math.Point pt = this.RightBottomPointOfLower1;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "RightTopPointOfLower")
			{
				Math.Point pt = this.RightTopPointOfLower;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "RightTopPointOfLower" + "(0)")
			{
				Math.Point pt = this.RightTopPointOfLower0;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "RightTopPointOfLower" + "(1)")
			{
				Math.Point pt = this.RightTopPointOfLower1;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "CenterPointOfUpper")
			{
				Math.Point pt = this.CenterPointOfUpper;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "LeftBottomPointOfUpper")
			{
				Math.Point pt = this.LeftBottomPointOfUpper;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "LeftBottomPointOfUpper" + "(0)")
			{
				Math.Point pt = this.LeftBottomPointOfUpper0;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "LeftBottomPointOfUpper" + "(1)")
			{
				Math.Point pt = this.LeftBottomPointOfUpper1;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "LeftTopPointOfUpper")
			{
				Math.Point pt = this.LeftTopPointOfUpper;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "LeftTopPointOfUpper" + "(0)")
			{
				Math.Point pt = this.LeftTopPointOfUpper0;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "LeftTopPointOfUpper" + "(1)")
			{
				Math.Point pt = this.LeftTopPointOfUpper1;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "RightBottomPointOfUpper")
			{
				Math.Point pt = this.RightBottomPointOfUpper;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "RightBottomPointOfUpper" + "(0)")
			{
				Math.Point pt = this.RightBottomPointOfUpper0;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "RightBottomPointOfUpper" + "(1)")
			{
				Math.Point pt = this.RightBottomPointOfUpper1;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "RightTopPointOfUpper")
			{
				Math.Point pt = this.RightTopPointOfUpper;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "RightTopPointOfUpper" + "(0)")
			{
				Math.Point pt = this.RightTopPointOfUpper0;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (name == "RightTopPointOfUpper" + "(1)")
			{
				Math.Point pt = this.RightTopPointOfUpper1;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "RightPointOfLower")
			{
				Math.Point pt = this.RightPointOfLower;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "TopPointOfLower")
			{
				Math.Point pt = this.TopPointOfLower;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "LeftPointOfLower")
			{
				Math.Point pt = this.LeftPointOfLower;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "BottomPointOfLower")
			{
				Math.Point pt = this.BottomPointOfLower;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "RightPointOfUpper")
			{
				Math.Point pt = this.RightPointOfUpper;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "TopPointOfUpper")
			{
				Math.Point pt = this.TopPointOfUpper;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "LeftPointOfUpper")
			{
				Math.Point pt = this.LeftPointOfUpper;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "BottomPointOfUpper")
			{
				Math.Point pt = this.BottomPointOfUpper;
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else if (baseName == "MiddlePoint")
			{
				// GetParameterParenthesisToInt supplies the corner index passed to
				// get_MiddlePoint.
				index = StringConvert.GetParameterParenthesisToInt(name, 0);
				Math.Point pt = this.get_MiddlePoint(index);
				value = pt.ToString(); //座標は","区切りの数値で保存する
			}
			else
			{
				// Every remaining name is a position on a line or arc: owner is the number in
				// brackets, used as the interpolation factor for lines and as the angle for arcs.
				// A name not matched here returns false and leaves value as it was.
				owner = StringConvert.GetParameterBracketToDouble(name, 0);

				if (baseName == "OnLineTopOfLower")
				{
					Math.Point pt = this.get_OnLineTopOfLowerPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineLeftTop" + "OfLower")
				{
					Math.Point pt = this.get_OnLineLeftTopOfLowerPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineLeftOfLower")
				{
					Math.Point pt = this.get_OnLineLeftOfLowerPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineLeftBottom" + "OfLower")
				{
					Math.Point pt = this.get_OnLineLeftBottomOfLowerPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineBottomOfLower")
				{
					Math.Point pt = this.get_OnLineBottomOfLowerPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineRightBottom" + "OfLower")
				{
					Math.Point pt = this.get_OnLineRightBottomOfLowerPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineRightOfLower")
				{
					Math.Point pt = this.get_OnLineRightOfLowerPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineRightTop" + "OfLower")
				{
					Math.Point pt = this.get_OnLineRightTopOfLowerPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineTopOfUpper")
				{
					Math.Point pt = this.get_OnLineTopOfUpperPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineLeftTop" + "OfUpper")
				{
					Math.Point pt = this.get_OnLineLeftTopOfUpperPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineLeftOfUpper")
				{
					Math.Point pt = this.get_OnLineLeftOfUpperPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineLeftBottom" + "OfUpper")
				{
					Math.Point pt = this.get_OnLineLeftBottomOfUpperPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineBottomOfUpper")
				{
					Math.Point pt = this.get_OnLineBottomOfUpperPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineRightBottom" + "OfUpper")
				{
					Math.Point pt = this.get_OnLineRightBottomOfUpperPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineRightOfUpper")
				{
					Math.Point pt = this.get_OnLineRightOfUpperPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineRightTop" + "OfUpper")
				{
					Math.Point pt = this.get_OnLineRightTopOfUpperPoint(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (enumName == "OnLineLeftBottom" + "(0)")
				{
					// These lines are matched on enumName because their (0) or (1) suffix is part
					// of what they are; the number in brackets that follows is then the position
					// along that line.
					Math.Point pt = this.get_OnLineLeftBottomPoint0(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (enumName == "OnLineLeftBottom" + "(1)")
				{
					Math.Point pt = this.get_OnLineLeftBottomPoint1(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (enumName == "OnLineLeftTop" + "(0)")
				{
					Math.Point pt = this.get_OnLineLeftTopPoint0(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (enumName == "OnLineLeftTop" + "(1)")
				{
					Math.Point pt = this.get_OnLineLeftTopPoint1(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (enumName == "OnLineRightBottom" + "(0)")
				{
					Math.Point pt = this.get_OnLineRightBottomPoint0(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (enumName == "OnLineRightBottom" + "(1)")
				{
					Math.Point pt = this.get_OnLineRightBottomPoint1(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (enumName == "OnLineRightTop" + "(0)")
				{
					Math.Point pt = this.get_OnLineRightTopPoint0(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (enumName == "OnLineRightTop" + "(1)")
				{
					Math.Point pt = this.get_OnLineRightTopPoint1(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineLeftTop" + "OfLowerArc")
				{
					Math.Point pt = this.get_OnLineLeftTopOfLowerArc(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineLeftBottom" + "OfLowerArc")
				{
					Math.Point pt = this.get_OnLineLeftBottomOfLowerArc(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineRightTop" + "OfLowerArc")
				{
					Math.Point pt = this.get_OnLineRightTopOfLowerArc(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineRightBottom" + "OfLowerArc")
				{
					Math.Point pt = this.get_OnLineRightBottomOfLowerArc(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineLeftTop" + "OfUpperArc")
				{
					Math.Point pt = this.get_OnLineLeftTopOfUpperArc(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineLeftBottom" + "OfUpperArc")
				{
					Math.Point pt = this.get_OnLineLeftBottomOfUpperArc(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineRightTop" + "OfUpperArc")
				{
					Math.Point pt = this.get_OnLineRightTopOfUpperArc(owner);
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else if (baseName == "OnLineRightBottom" + "OfUpperArc")
				{
					// this[owner] is the indexer for the right-bottom arc of the upper face.
					Math.Point pt = this[owner];
					value = pt.ToString(); //座標は","区切りの数値で保存する
				}
				else
				{
					GC.KeepAlive(this);
					return (false);
				}
			}
			return (true);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(String name, String value)
		{
			// Every write goes through a public property, so it keeps that property's rounding,
			// early return on an equal value, Backup and BasePoint anchoring. Only the names below
			// can be written; YVector, the derived points and the on-line positions have no entry
			// and return false.
			if (base.SetParameter(name, value))
				return (true);

			if (name == "Normal")
			{
				// The point text uses the same comma-separated form that GetParameter writes.
				Math.Point pt = Math.Point.Parse(value); //座標は","区切りの数値で保存する
				this.Normal = pt;
			}
			else if (name == "Vector")
			{
				Math.Point pt = Math.Point.Parse(value); //座標は","区切りの数値で保存する
				this.Vector = pt;
			}
			else if (name == "PenColor")
			{
				Int16 value16 = StringConvert.ToInt16(value);
				this.PenColor = value16;
			}
			else if (name == "PenWidth")
			{
				Int16 value16 = StringConvert.ToInt16(value);
				this.PenWidth = value16;
			}
			else if (name == "PenPattern")
			{
				Int16 value16 = StringConvert.ToInt16(value);
				this.PenPattern = value16;
			}
			else if (name == "HatchStyleType")
			{
				Int16 value16 = StringConvert.ToInt16(value);
				this.HatchStyleType = value16;
			}
			else if (name == "HatchPitch")
			{
				Single value32 = StringConvert.ToSingle(value);
				// The HatchPitch setter re-picks the style for the current type, while the
				// HatchStyleType setter uses the current pitch, so the order in which both are
				// applied can change the resulting style.
				this.HatchPitch = value32;
			}
			else if (name == "HatchWidth")
			{
				Int16 value16 = StringConvert.ToInt16(value);
				this.HatchWidth = value16;
			}
			else if (name == "Paint")
			{
				PaintFlags valueEnum = StringConvert.ToEnum<PaintFlags>(value);
				this.Paint = valueEnum;
			}
			else if (name == "CGColor")
			{
				UInt32 value32 = StringConvert.ToUInt32(value);
				this.CGColor = value32;
			}
			else if (name == "Width")
			{
				Double value64 = StringConvert.ToDouble(value);
				this.Width = value64;
			}
			else if (name == "Height")
			{
				Double value64 = StringConvert.ToDouble(value);
				this.Height = value64;
			}
			else if (name == "TrimType")
			{
				Boolean valueBool = StringConvert.ToBoolean(value);
				this.TrimRadiusType = valueBool;
			}
			else if (name == "TrimLength")
			{
				Double value64 = StringConvert.ToDouble(value);
				this.TrimLength = value64;
			}
			else if (name == "Depth")
			{
				Double value64 = StringConvert.ToDouble(value);
				this.Depth = value64;
			}
			else if (name == "HideShapeOfLower")
			{
				Boolean valueBool = StringConvert.ToBoolean(value);
				this.HideShapeOfLower = valueBool;
			}
			else if (name == "HideShapeOfUpper")
			{
				Boolean valueBool = StringConvert.ToBoolean(value);
				this.HideShapeOfUpper = valueBool;
			}
			else if (name == "ArrangeBaseOfCube")
			{
				int valueInt = StringConvert.ToInt32(value);
				this.ArrangeBaseID = valueInt;
			}
			else if (name == "BasePoint")
			{
				Math.Point pt = Math.Point.Parse(value); //座標は","区切りの数値で保存する
				this.BasePoint = pt;
			}
			else
			{
				GC.KeepAlive(this);
				return (false);
			}
			return (true);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters(StringCollection errs)
		{
			// Every failing rule is collected rather than stopping at the first, and errs may be
			// null when only the overall result is wanted. Example: Width 10, Height 6 and
			// TrimLength 3 pass because 6 is not greater than 6, while TrimLength 3.5 fails
			// because 7 > 6.
			bool errFlag = true;

			//横幅の最小値チェック
			if (this.Width < 0.01)
			{
				errFlag = false;
				if (errs != null)
					errs.Add("横に0以下の数値は指定できません");
			}
			//縦幅の最小値チェック
			if (this.Height < 0.01)
			{
				errFlag = false;
				if (errs != null)
					errs.Add("縦に0以下の数値は指定できません");
			}

			if (this.TrimLength < 0)
			{
				errFlag = false;
				if (errs != null)
					errs.Add("面取りに0未満の数値は指定できません");
			}

			//面取りの最大値チェック
			if ((this.TrimLength * 2) > this.Width || (this.TrimLength * 2) > this.Height)
			{
				errFlag = false;
				if (errs != null)
					errs.Add("面取りに縦または横の1/2以上の数値は指定できません");
			}

			//深さの最小値チェック
			if (this.Depth < 0.01)
			{
				errFlag = false;
				if (errs != null)
					errs.Add("高さに0以下の数値は指定できません");
			}

			GC.KeepAlive(this);
			return errFlag;
		}

		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// These are the parameters a parameter link may bind to. The list equals that of
			// GetPropertyIDs without Geometry.Normal and Geometry.Vector, which GetPropertyState
			// marks read-only.
			StringCollection dest = base.GetParameterNamesOfParameterLink();
			dest.Add("Design.PenColor");
			dest.Add("Design.PenWidth");
			dest.Add("Design.PenPattern");
			dest.Add("Design.HatchStyleType");
			dest.Add("Design.HatchPitch");
			dest.Add("Design.HatchWidth");
			dest.Add("Design.Paint");
			dest.Add("Design.CGColor");
			dest.Add("Shape.Height");
			dest.Add("Shape.Width");
			dest.Add("Shape.TrimType");
			dest.Add("Shape.TrimLength");
			dest.Add("Shape.Depth");
			dest.Add("Display.HideShapeOfLower");
			dest.Add("Display.HideShapeOfUpper");
			dest.Add("Geometry.ArrangeBaseOfCube");
			dest.Add("Geometry.BasePoint");
			GC.KeepAlive(this);
			return dest;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// This entity's IDs are appended after the base list, and each one has a state in
			// GetPropertyState.
			StringCollection result = base.GetPropertyIDs(arg);
			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyleType");
			result.Add("Design.HatchPitch");
			result.Add("Design.HatchWidth");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");
			result.Add("Shape.Height");
			result.Add("Shape.Width");
			result.Add("Shape.TrimType");
			result.Add("Shape.TrimLength");
			result.Add("Shape.Depth");
			result.Add("Display.HideShapeOfLower");
			result.Add("Display.HideShapeOfUpper");
			result.Add("Geometry.ArrangeBaseOfCube");
			result.Add("Geometry.BasePoint");
			result.Add("Geometry.Normal");
			result.Add("Geometry.Vector");
			GC.KeepAlive(this);
			return (result);
		}

		public override PropertyState GetPropertyState(String propertyID)
		{
			PropertyState tmp = base.GetPropertyState(propertyID);
			// The base class's state wins unless it is None. HatchPitch and HatchWidth become
			// read-only while HatchStyleType is 0 or less.
			if (tmp == PropertyState.None)
			{
				tmp = PropertyState.None;
				if (propertyID == "Design.PenColor") { tmp = PropertyState.Normal; }
				else if (propertyID == "Design.PenWidth") { tmp = PropertyState.Normal; }
				else if (propertyID == "Design.PenPattern") { tmp = PropertyState.Normal; }
				else if (propertyID == "Design.HatchStyleType") { tmp = PropertyState.Normal; }
				else if (propertyID == "Design.HatchPitch") { tmp = this.HatchStyleType > 0 ? PropertyState.Normal : PropertyState.ReadOnly; }
				else if (propertyID == "Design.HatchWidth") { tmp = this.HatchStyleType > 0 ? PropertyState.Normal : PropertyState.ReadOnly; }
				else if (propertyID == "Design.Paint") { tmp = PropertyState.Normal; }
				else if (propertyID == "Design.CGColor") { tmp = PropertyState.Normal; }
				else if (propertyID == "Shape.Height") { tmp = PropertyState.Normal; }
				else if (propertyID == "Shape.Width") { tmp = PropertyState.Normal; }
				else if (propertyID == "Shape.TrimType") { tmp = PropertyState.Normal; }
				else if (propertyID == "Shape.TrimLength") { tmp = PropertyState.Normal; }
				else if (propertyID == "Shape.Depth") { tmp = PropertyState.Normal; }
				else if (propertyID == "Display.HideShapeOfLower") { tmp = PropertyState.Normal; }
				else if (propertyID == "Display.HideShapeOfUpper") { tmp = PropertyState.Normal; }
				else if (propertyID == "Geometry.ArrangeBaseOfCube") { tmp = PropertyState.Normal; }
				else if (propertyID == "Geometry.BasePoint") { tmp = PropertyState.Normal; }
				else if (propertyID == "Geometry.Normal") { tmp = PropertyState.ReadOnly; }
				else if (propertyID == "Geometry.Vector") { tmp = PropertyState.ReadOnly; }
			}
			GC.KeepAlive(this);
			return (tmp);
		}

		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// The stored primitive is never changed for drawing: comparison mode and check mode
			// each work on a clone, and isCloned stops check mode from cloning a second time, so
			// the HiddenLine paint set for comparison is kept.
			DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
				return (null);

			//作成図面用
			Primitive primitive = this.primitive;
			Boolean isCloned = false;

			//作成図面が有効で、Normalならば・・・
			if (this.DrawingsComparison && primitive.Paint == PaintFlags.Normal)
			{
				isCloned = true;
				primitive = primitive.Clone();
				primitive.Paint = PaintFlags.HiddenLine;
			}

			//チェックモードならば、形状と線色を変更する
			if (this.CheckMode)
			{
				//コピーがまだならば・・・
				if (!isCloned)
					primitive = primitive.Clone();
				//線色を変更する
				System.Drawing.Color drawingsCheckColor = this.GetDisplayCheckColor();
				primitive.SetPenColor(drawingsCheckColor);
			}

			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

			GC.KeepAlive(this);
			return (drawEntity);
		}

		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Registers snap points and snap lines under the names that GetParameter answers, so a
			// snap chosen on screen can be turned back into coordinates. Each line is built from
			// the same two points, in the same order, as the get_OnLine method of that name.
			SearchPoints result = new SearchPoints();

			Math.Point pt;
			Math.Line ln;
			pt = this.CenterPointOfLower;
			result.AddPoint("CenterPointOfLower", pt, drawingSurface);
			pt = this.RightTopPointOfLower0;
			result.AddPoint("RightTopPointOfLower" + "(0)", pt, drawingSurface);
			pt = this.RightTopPointOfLower1;
			result.AddPoint("RightTopPointOfLower" + "(1)", pt, drawingSurface);
			pt = this.RightBottomPointOfLower0;
			result.AddPoint("RightBottomPointOfLower" + "(0)", pt, drawingSurface);
			pt = this.RightBottomPointOfLower1;
			result.AddPoint("RightBottomPointOfLower" + "(1)", pt, drawingSurface);
			pt = this.LeftTopPointOfLower0;
			result.AddPoint("LeftTopPointOfLower" + "(0)", pt, drawingSurface);
			pt = this.LeftTopPointOfLower1;
			result.AddPoint("LeftTopPointOfLower" + "(1)", pt, drawingSurface);
			pt = this.LeftBottomPointOfLower0;
			result.AddPoint("LeftBottomPointOfLower" + "(0)", pt, drawingSurface);
			pt = this.LeftBottomPointOfLower1;
			result.AddPoint("LeftBottomPointOfLower" + "(1)", pt, drawingSurface);
			pt = this.RightPointOfLower;
			result.AddPoint("RightPointOfLower", pt, drawingSurface);
			pt = this.TopPointOfLower;
			result.AddPoint("TopPointOfLower", pt, drawingSurface);
			pt = this.LeftPointOfLower;
			result.AddPoint("LeftPointOfLower", pt, drawingSurface);
			pt = this.BottomPointOfLower;
			result.AddPoint("BottomPointOfLower", pt, drawingSurface);
			pt = this.CenterPointOfUpper;
			result.AddPoint("CenterPointOfUpper", pt, drawingSurface);
			pt = this.RightTopPointOfUpper0;
			result.AddPoint("RightTopPointOfUpper" + "(0)", pt, drawingSurface);
			pt = this.RightTopPointOfUpper1;
			result.AddPoint("RightTopPointOfUpper" + "(1)", pt, drawingSurface);
			pt = this.RightBottomPointOfUpper0;
			result.AddPoint("RightBottomPointOfUpper" + "(0)", pt, drawingSurface);
			pt = this.RightBottomPointOfUpper1;
			result.AddPoint("RightBottomPointOfUpper" + "(1)", pt, drawingSurface);
			pt = this.LeftTopPointOfUpper0;
			result.AddPoint("LeftTopPointOfUpper" + "(0)", pt, drawingSurface);
			pt = this.LeftTopPointOfUpper1;
			result.AddPoint("LeftTopPointOfUpper" + "(1)", pt, drawingSurface);
			pt = this.LeftBottomPointOfUpper0;
			result.AddPoint("LeftBottomPointOfUpper" + "(0)", pt, drawingSurface);
			pt = this.LeftBottomPointOfUpper1;
			result.AddPoint("LeftBottomPointOfUpper" + "(1)", pt, drawingSurface);
			pt = this.RightPointOfUpper;
			result.AddPoint("RightPointOfUpper", pt, drawingSurface);
			pt = this.TopPointOfUpper;
			result.AddPoint("TopPointOfUpper", pt, drawingSurface);
			pt = this.LeftPointOfUpper;
			result.AddPoint("LeftPointOfUpper", pt, drawingSurface);
			pt = this.BottomPointOfUpper;
			result.AddPoint("BottomPointOfUpper", pt, drawingSurface);
			pt = this.CenterPoint;
			result.AddPoint("CenterPoint", pt, drawingSurface);
			pt = this.RightTopPointOfUpper0;
			Math.Point pt1 = this.RightTopPointOfLower0;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineRightTop" + "(0)", ln, drawingSurface);
			pt = this.RightTopPointOfUpper1;
			pt1 = this.RightTopPointOfLower1;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineRightTop" + "(1)", ln, drawingSurface);
			pt = this.RightBottomPointOfUpper0;
			pt1 = this.RightBottomPointOfLower0;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineRightBottom" + "(0)", ln, drawingSurface);
			pt = this.RightBottomPointOfUpper1;
			pt1 = this.RightBottomPointOfLower1;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineRightBottom" + "(1)", ln, drawingSurface);
			pt = this.LeftTopPointOfUpper0;
			pt1 = this.LeftTopPointOfLower0;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineLeftTop" + "(0)", ln, drawingSurface);
			pt = this.LeftTopPointOfUpper1;
			pt1 = this.LeftTopPointOfLower1;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineLeftTop" + "(1)", ln, drawingSurface);
			pt = this.LeftBottomPointOfUpper0;
			pt1 = this.LeftBottomPointOfLower0;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineLeftBottom" + "(0)", ln, drawingSurface);
			pt = this.LeftBottomPointOfUpper1;
			pt1 = this.LeftBottomPointOfLower1;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineLeftBottom" + "(1)", ln, drawingSurface);
			pt = this.RightTopPointOfLower0;
			pt1 = this.RightBottomPointOfLower0;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineRightOfLower", ln, drawingSurface);
			pt = this.LeftBottomPointOfLower0;
			pt1 = this.LeftTopPointOfLower0;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineLeftOfLower", ln, drawingSurface);
			pt = this.LeftTopPointOfLower1;
			pt1 = this.RightTopPointOfLower1;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineTopOfLower", ln, drawingSurface);
			pt = this.RightBottomPointOfLower1;
			pt1 = this.LeftBottomPointOfLower1;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineBottomOfLower", ln, drawingSurface);

			// Rounded corners publish the primitive's arcs and straight chamfers publish the cut
			// segments, so at any time only one of the two name sets exists for each face.
			if (this.TrimRadiusType)
			{
				Math.Arc arc = this.primitive.LeftTopArcOfLower;
				result.AddOnLine("OnLineLeftTop" + "OfLowerArc", arc, drawingSurface);
				arc = this.primitive.LeftBottomArcOfLower;
				result.AddOnLine("OnLineLeftBottom" + "OfLowerArc", arc, drawingSurface);
				arc = this.primitive.RightTopArcOfLower;
				result.AddOnLine("OnLineRightTop" + "OfLowerArc", arc, drawingSurface);
				arc = this.primitive.RightBottomArcOfLower;
				result.AddOnLine("OnLineRightBottom" + "OfLowerArc", arc, drawingSurface);
			}
			else
			{
				pt = this.LeftTopPointOfLower0;
				pt1 = this.LeftTopPointOfLower1;
				ln = new Math.Line(pt1, pt);
				result.AddOnLine("OnLineLeftTop" + "OfLower", ln, drawingSurface);
				pt = this.LeftBottomPointOfLower1;
				pt1 = this.LeftBottomPointOfLower0;
				ln = new Math.Line(pt1, pt);
				result.AddOnLine("OnLineLeftBottom" + "OfLower", ln, drawingSurface);
				pt = this.RightTopPointOfLower1;
				pt1 = this.RightTopPointOfLower0;
				ln = new Math.Line(pt1, pt);
				result.AddOnLine("OnLineRightTop" + "OfLower", ln, drawingSurface);
				pt = this.RightBottomPointOfLower0;
				pt1 = this.RightBottomPointOfLower1;
				ln = new Math.Line(pt1, pt);
				result.AddOnLine("OnLineRightBottom" + "OfLower", ln, drawingSurface);
			}

			pt = this.RightTopPointOfUpper0;
			pt1 = this.RightBottomPointOfUpper0;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineRightOfUpper", ln, drawingSurface);
			pt = this.LeftBottomPointOfUpper0;
			pt1 = this.LeftTopPointOfUpper0;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineLeftOfUpper", ln, drawingSurface);
			pt = this.LeftTopPointOfUpper1;
			pt1 = this.RightTopPointOfUpper1;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineTopOfUpper", ln, drawingSurface);
			pt = this.RightBottomPointOfUpper1;
			pt1 = this.LeftBottomPointOfUpper1;
			ln = new Math.Line(pt1, pt);
			result.AddOnLine("OnLineBottomOfUpper", ln, drawingSurface);

			if (this.TrimRadiusType)
			{
				Math.Arc arc = this.primitive.LeftTopArcOfUpper;
				result.AddOnLine("OnLineLeftTop" + "OfUpperArc", arc, drawingSurface);
				arc = this.primitive.LeftBottomArcOfUpper;
				result.AddOnLine("OnLineLeftBottom" + "OfUpperArc", arc, drawingSurface);
				arc = this.primitive.RightTopArcOfUpper;
				result.AddOnLine("OnLineRightTop" + "OfUpperArc", arc, drawingSurface);
				arc = this.primitive.RightBottomArcOfUpper;
				result.AddOnLine("OnLineRightBottom" + "OfUpperArc", arc, drawingSurface);
			}
			else
			{
				pt = this.LeftTopPointOfUpper0;
				pt1 = this.LeftTopPointOfUpper1;
				ln = new Math.Line(pt1, pt);
				result.AddOnLine("OnLineLeftTop" + "OfUpper", ln, drawingSurface);
				pt = this.LeftBottomPointOfUpper1;
				pt1 = this.LeftBottomPointOfUpper0;
				ln = new Math.Line(pt1, pt);
				result.AddOnLine("OnLineLeftBottom" + "OfUpper", ln, drawingSurface);
				pt = this.RightTopPointOfUpper1;
				pt1 = this.RightTopPointOfUpper0;
				ln = new Math.Line(pt1, pt);
				result.AddOnLine("OnLineRightTop" + "OfUpper", ln, drawingSurface);
				pt = this.RightBottomPointOfUpper0;
				pt1 = this.RightBottomPointOfUpper1;
				ln = new Math.Line(pt1, pt);
				result.AddOnLine("OnLineRightBottom" + "OfUpper", ln, drawingSurface);
			}

			GC.KeepAlive(this);
			return (result);
		}

		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// Tracker names match the names the Modify methods accept: corner handles go to
			// ModifyRectangleEdge, side and face-centre handles to ModifyOnAxis, and cut-point
			// handles to ModifyTrimLength.
			Trackers trackers = new Trackers();

			//プライベート変数の初期化
			Tracker ttracker;       //topPointOfLower
			Tracker btracker;       //bottomPointOfLower
			Tracker ltracker2;      //leftPointOfLower
			Tracker rtracker;       //rightPointOfLower
			Tracker ctracker1;      //centerPointOfUpper
			Tracker ctracker0;      //centerPointOfLower
			Tracker ttracker0;      //topTrimPointOfLower
			Tracker ltracker1;      //leftTopTrimPointOfLower
			Tracker lbtracker1;     //leftBottomTrimPointOfLower
			Tracker lbtracker0;     //bottomTrimPointOfLower
			Tracker rbtracker1;     //rightBottomTrimPointOfLower
			Tracker rbtracker0;     //rightTrimPointOfLower
			Tracker rttracker1;     //rightTopTrimPointOfLower
			Tracker rttracker0;     //topTrimPointOfLower
			// Normal is taken into view space to tell whether the face is seen edge-on; the four
			// corner handles are made only when the transformed normal has a Z part not near zero.
			// Without a drawing surface the normal is tested untransformed.
			Math.Point pt_Normal = this.Normal;
			if (drawingSurface != null)
			{
				Matrix matrix = (drawingSurface.TransformMatrix);
				pt_Normal *= matrix;
			}
			if (!Calc.IsNearZero(pt_Normal.Z))
			{
				Tracker ringTracker;
				//左上
				{
					Math.Point pt = this.LeftTopPointOfLower;
					Math.Point oppositePt = this.RightBottomPointOfLower;
					Math.Point nrv = this.Normal;
					Math.Point vrv = this.Vector;
					// Each corner handle is paired with the opposite corner, which
					// ModifyRectangleEdge keeps fixed while that handle is dragged.
					ringTracker = this.CreateModifyRectangleEdgeTracker(drawingSurface,
						"LeftTopPointOfLower", pt, oppositePt, nrv, vrv);
					if (ringTracker != null)
						ringTracker.Mode = TrackerMode.Modify;
					trackers.Add(ringTracker);
				}

				//左下
				{
					Math.Point pt = this.LeftBottomPointOfLower;
					Math.Point oppositePt = this.RightTopPointOfLower;
					Math.Point nrv = this.Normal;
					Math.Point vrv = this.Vector;
					ringTracker = this.CreateModifyRectangleEdgeTracker(drawingSurface,
						"LeftBottomPointOfLower", pt, oppositePt, nrv, vrv);
					if (ringTracker != null)
						ringTracker.Mode = TrackerMode.Modify;
					trackers.Add(ringTracker);
				}

				//右上
				{
					Math.Point pt = this.RightTopPointOfLower;
					Math.Point oppositePt = this.LeftBottomPointOfLower;
					Math.Point nrv = this.Normal;
					Math.Point vrv = this.Vector;
					ringTracker = this.CreateModifyRectangleEdgeTracker(drawingSurface,
						"RightTopPointOfLower", pt, oppositePt, nrv, vrv);
					if (ringTracker != null)
						ringTracker.Mode = TrackerMode.Modify;
					trackers.Add(ringTracker);
				}

				//右下
				{
					Math.Point pt = this.RightBottomPointOfLower;
					Math.Point oppositePt = this.LeftTopPointOfLower;
					Math.Point nrv = this.Normal;
					Math.Point vrv = this.Vector;
					ringTracker = this.CreateModifyRectangleEdgeTracker(drawingSurface,
						"RightBottomPointOfLower", pt, oppositePt, nrv, vrv);
					if (ringTracker != null)
						ringTracker.Mode = TrackerMode.Modify;
					trackers.Add(ringTracker);
				}
			}

			//辺の中心
			{
				Math.Point dir = this.YVector;
				Math.Point pt = this.TopPointOfLower;
				// Side handles drag along the outward axis of their own side: +YVector for the
				// top, −YVector for the bottom, −Vector for the left and +Vector for the right.
				ttracker = this.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", pt, pt, dir);
				if (ttracker != null)
					ttracker.Mode = TrackerMode.Modify;
				trackers.Add(ttracker);
			}
			{
				Math.Point dir = this.YVector * -1;
				Math.Point pt = this.BottomPointOfLower;
				btracker = this.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", pt, pt, dir);
				if (btracker != null)
					btracker.Mode = TrackerMode.Modify;
				trackers.Add(btracker);
			}
			{
				Math.Point dir = this.Vector * -1;
				Math.Point pt = this.LeftPointOfLower;
				ltracker2 = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", pt, pt, dir);
				if (ltracker2 != null)
					ltracker2.Mode = TrackerMode.Modify;
				trackers.Add(ltracker2);
			}
			{
				Math.Point dir = this.Vector;
				Math.Point pt = this.RightPointOfLower;
				rtracker = this.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", pt, pt, dir);
				if (rtracker != null)
					rtracker.Mode = TrackerMode.Modify;
				trackers.Add(rtracker);
			}

			//配置の基点
			{
				Math.Point dir = this.Normal;
				Math.Point pt = this.CenterPointOfUpper;
				// The face-centre handles move along +Normal for the upper face and −Normal for
				// the lower face and change Depth through ModifyOnAxis; unlike the other handles,
				// their Mode is left as created.
				ctracker1 = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", pt, pt, dir);
				trackers.Add(ctracker1);
			}
			{
				Math.Point dir = this.Normal * -1;
				Math.Point pt = this.CenterPointOfLower;
				ctracker0 = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", pt, pt, dir);
				trackers.Add(ctracker0);
			}

			//頂点の面取り
			//右上
			{
				Math.Point dir = (this.Vector * -1);
				Math.Point triPt = this.RightTopPointOfLower;
				Math.Point pt = this.RightTopPointOfLower1;
				// Each trim handle starts at a cut point and moves along its side away from the
				// untrimmed corner triPt; the right-top (1) point, for example, moves along
				// −Vector on the top side. ModifyTrimLength accepts exactly these eight names.
				rttracker1 = this.CreateModifyTrimLengthTracker(drawingSurface, "RightTopPointOfLower" + "(1)", pt, triPt, dir);
				if (rttracker1 != null)
					rttracker1.Mode = TrackerMode.Trim;
				trackers.Add(rttracker1);
			}
			//左上
			{
				Math.Point dir = this.Vector;
				Math.Point triPt = this.LeftTopPointOfLower;
				Math.Point pt = this.LeftTopPointOfLower1;
				ltracker1 = this.CreateModifyTrimLengthTracker(drawingSurface, "LeftTopPointOfLower" + "(1)", pt, triPt, dir);
				if (ltracker1 != null)
					ltracker1.Mode = TrackerMode.Trim;
				trackers.Add(ltracker1);
			}
			{
				Math.Point dir = this.YVector * -1;
				Math.Point triPt = this.LeftTopPointOfLower;
				Math.Point pt = this.LeftTopPointOfLower0;
				ttracker0 = this.CreateModifyTrimLengthTracker(drawingSurface, "LeftTopPointOfLower" + "(0)", pt, triPt, dir);
				if (ttracker0 != null)
					ttracker0.Mode = TrackerMode.Trim;
				trackers.Add(ttracker0);
			}
			//左下
			{
				Math.Point dir = this.YVector;
				Math.Point triPt = this.LeftBottomPointOfLower;
				Math.Point pt = this.LeftBottomPointOfLower0;
				lbtracker0 = this.CreateModifyTrimLengthTracker(drawingSurface, "LeftBottomPointOfLower" + "(0)", pt, triPt, dir);
				if (lbtracker0 != null)
					lbtracker0.Mode = TrackerMode.Trim;
				trackers.Add(lbtracker0);
			}
			{
				Math.Point dir = this.Vector;
				Math.Point triPt = this.LeftBottomPointOfLower;
				Math.Point pt = this.LeftBottomPointOfLower1;
				lbtracker1 = this.CreateModifyTrimLengthTracker(drawingSurface, "LeftBottomPointOfLower" + "(1)", pt, triPt, dir);
				if (lbtracker1 != null)
					lbtracker1.Mode = TrackerMode.Trim;
				trackers.Add(lbtracker1);
			}
			//右下
			{
				Math.Point dir = (this.Vector * -1);
				Math.Point triPt = this.RightBottomPointOfLower;
				Math.Point pt = this.RightBottomPointOfLower1;
				rbtracker1 = this.CreateModifyTrimLengthTracker(drawingSurface, "RightBottomPointOfLower" + "(1)", pt, triPt, dir);
				if (rbtracker1 != null)
					rbtracker1.Mode = TrackerMode.Trim;
				trackers.Add(rbtracker1);
			}
			{
				Math.Point dir = this.YVector;
				Math.Point triPt = this.RightBottomPointOfLower;
				Math.Point pt = this.RightBottomPointOfLower0;
				rbtracker0 = this.CreateModifyTrimLengthTracker(drawingSurface, "RightBottomPointOfLower" + "(0)", pt, triPt, dir);
				if (rbtracker0 != null)
					rbtracker0.Mode = TrackerMode.Trim;
				trackers.Add(rbtracker0);
			}
			{
				Math.Point dir = this.YVector * -1;
				Math.Point triPt = this.RightTopPointOfLower;
				Math.Point pt = this.RightTopPointOfLower0;
				rttracker0 = this.CreateModifyTrimLengthTracker(drawingSurface, "RightTopPointOfLower" + "(0)", pt, triPt, dir);
				if (rttracker0 != null)
					rttracker0.Mode = TrackerMode.Trim;
				trackers.Add(rttracker0);
			}

			{
				Math.Point rvt = this.Vector;
				Math.Point rvn = this.Normal;
				Math.Point angleTrackerBasePoint = this.BasePoint;
				// The rotate and move handles both sit at BasePoint, so ArrangeBaseID also sets
				// the pivot shown for rotation.
				Tracker rt = this.CreateRotateTracker(drawingSurface,
					angleTrackerBasePoint, this.GetRotateTrackerAngle(rvn, rvt, null));
				trackers.Add(rt);

				Math.Point moveTrackerBasePoint = this.BasePoint;
				Tracker mt = this.CreateMoveTracker(drawingSurface, moveTrackerBasePoint);
				trackers.Add(mt);
			}
			GC.KeepAlive(this);
			return (trackers);
		}

		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// Hidden-line items come straight from the primitive; when the base class returns
			// null, nothing is added and null is returned.
			HiddenEntity hiddenEntity = this.CreateBasicHiddenEntity(drawingSurface, gap);
			if (hiddenEntity == null)
				return (null);

			this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			GC.KeepAlive(this);
			return (hiddenEntity);
		}

		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity shadingEntity = this.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
				return (null);

			//チェックモードならば、複製して線色を変更する
			if (this.CheckMode)
			{
				// Check mode sets the CG colour on a clone, so the stored colour is unchanged.
				Primitive primitive = this.primitive.Clone();
				System.Drawing.Color drawingsCheckColor = this.GetDisplayCheckColor();
				primitive.SetCGColor(drawingsCheckColor);
				primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			else
			{
				this.primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			GC.KeepAlive(this);
			return (shadingEntity);
		}

		public override Box GetBoundingBox()
		{
			Box result = this.primitive.GetBoundingBox();
			GC.KeepAlive(this);
			return result;

		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			// Whether the entity is inside a viewport clip box is decided by BasePoint alone, not
			// by the bounding box.
			Boolean tmp = clipBox.Intersects(this.BasePoint);
			GC.KeepAlive(this);
			return tmp;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override Boolean IsNearShape(Entity entity)
		{
			// An external reference is compared after a clone of it is moved by ExternalBasePoint,
			// which puts both primitives in one frame without changing either entity; the
			// tolerance passed to IsNear is 0.001.
			OctagonPrism otherEntity = entity as OctagonPrism;
			if (otherEntity == null)
				return (false);

			ValleLia.Primitives.OctagonPrism thisPrimitive = this.primitive;
			ValleLia.Primitives.OctagonPrism otherPrimitive = otherEntity.primitive;
			if (this.IsExternal)
			{
				thisPrimitive = this.primitive.Clone() as ValleLia.Primitives.OctagonPrism;
				Math.Point movept = this.ExternalBasePoint;
				//外部参照配置のベースで移動
				thisPrimitive.Move(movept);
			}
			if (otherEntity.IsExternal)
			{
				otherPrimitive = otherEntity.primitive.Clone() as ValleLia.Primitives.OctagonPrism;
				Math.Point movept = otherEntity.ExternalBasePoint;
				//外部参照配置のベースで移動
				otherPrimitive.Move(movept);
			}
			if (!thisPrimitive.IsNear(otherPrimitive, 0.001))
			{
				GC.KeepAlive(this);
				return (false);
			}

			return (true);
		}

		public override Math.Point GetInterferenceNormal()
		{
			// Interference checks take the prism's orientation from the lower face's Normal and
			// Vector.
			return (this.Normal);
		}

		public override Math.Point GetInterferenceVector()
		{
			return (this.Vector);
		}

		public virtual void Move(MoveArg arg)
		{
			//変更前の状態を保存
			this.Backup();
			// A plain translation of the whole primitive; BasePoint and all derived points move
			// with it.
			this.primitive.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}

		public virtual void Rotate(RotateArg arg)
		{
			//変更前の状態を保存
			this.Backup();
			// Each transform pivots on arg.BasePoint: move it to the origin, apply the change,
			// move back. Example with base (10,0,0) and a 90° turn about Z: a point at (20,0,0)
			// goes to (10,0,0), turns to (0,10,0) and returns to (10,10,0).
			Math.Point movept = -arg.BasePoint;
			this.primitive.Move(movept);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		public virtual void Scale(ScaleArg arg)
		{
			//変更前の状態を保存
			this.Backup();
			Math.Point movept = -arg.BasePoint;
			this.primitive.Move(movept);
			// The same three steps: a uniform scale of 2 about (10,0,0) sends (20,0,0) to
			// (10,0,0), then to (20,0,0), then to (30,0,0).
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		public virtual void Reverse(ReverseArg arg)
		{
			//変更前の状態を保存
			this.Backup();
			Math.Point movept = -arg.BasePoint;
			this.primitive.Move(movept);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual Boolean MeasureMove(MeasureArg arg)
		{
			// Measuring a point against itself gives no distance, so nothing is done.
			if (arg.BasePointName == arg.MovePointName)
			{
				GC.KeepAlive(this);
				return (false);
			}

			//変更前の状態を保存
			this.Backup();

			String parameter = null;

			if (!this.GetParameter(arg.BasePointName, ref parameter))
			{
				GC.KeepAlive(this);
				return (false);
			}
			// Both ends are resolved through GetParameter, so any name it answers, including
			// on-line positions, can serve as a measure point.
			Math.Point basePt = Math.Point.Parse(parameter); //座標は","区切りの数値で保存する

			if (!this.GetParameter(arg.MovePointName, ref parameter))
			{
				GC.KeepAlive(this);
				return (false);
			}
			Math.Point movePt = Math.Point.Parse(parameter); //座標は","区切りの数値で保存する

			// When both names give the same base name, the measure is handled as a trim measure on
			// one corner rather than as a size change.
			String ownArgBasePointName = StringConvert.GetParameterName(arg.BasePointName);
			String ownArgMovePointName = StringConvert.GetParameterName(arg.MovePointName);
			//トリム辺ならboolno値をtrueにする
			if (ownArgBasePointName == ownArgMovePointName)
			{

				Boolean result = false;
				Boolean isTrimPoint = true;
				Math.Point normalVector = this.Normal;
				Math.Point directionVector = this.Vector;
				MeasureArg.AxisTypes axisType = arg.GetAxisType(normalVector, directionVector);
				ValleLia.Primitives.OctagonPrism ownPrimitive = this.primitive;
				Double ownWidth = ownPrimitive.ShapeOfLower.Width;
				Double ownHeight = ownPrimitive.ShapeOfLower.Height;
				Double ownShortLength;
				// The trim is limited by the shorter side of the lower rectangle, the same rule
				// ModifyTrimLength uses.
				if (ownWidth < ownHeight)
					ownShortLength = ownWidth;
				else
					ownShortLength = ownHeight;

				if (ownArgBasePointName == "RightTopPointOfLower" || ownArgBasePointName == "RightTopPointOfUpper")
				{
					// An X-axis measure changes the trim only when the moving point ends in (1),
					// and a Y-axis measure only when it ends in (0); any other combination returns
					// false without changing the shape.
					if (axisType == MeasureArg.AxisTypes.AXIS_X)
					{
						//選択が"(1)"で終わっているなら・・・
						String str1 = "(1)";
						if (arg.MovePointName.EndsWith(str1))
						{
							//設定値を更新
							this.primitive.TrimLength = this.GetTrimLength(ownShortLength, arg.MoveLength);
							result = true;
						}
					}
					else if (axisType == MeasureArg.AxisTypes.AXIS_Y)
					{
						//選択が"(0)"で終わっているなら・・・
						String str0 = "(0)";
						if (arg.MovePointName.EndsWith(str0))
						{
							//設定値を更新
							this.primitive.TrimLength = this.GetTrimLength(ownShortLength, arg.MoveLength);
							result = true;
						}
					}
				}
				else if (ownArgBasePointName == "RightBottomPointOfLower" || ownArgBasePointName == "RightBottomPointOfUpper")
				{
					if (axisType == MeasureArg.AxisTypes.AXIS_X)
					{
						//選択が"(1)"で終わっているなら・・・
						String str1 = "(1)";
						if (arg.MovePointName.EndsWith(str1))
						{
							//設定値を更新
							this.primitive.TrimLength = this.GetTrimLength(ownShortLength, arg.MoveLength);
							result = true;
						}
					}
					else if (axisType == MeasureArg.AxisTypes.AXIS_Y)
					{
						//選択が"(0)"で終わっているなら・・・
						String str0 = "(0)";
						if (arg.MovePointName.EndsWith(str0))
						{
							//設定値を更新
							this.primitive.TrimLength = this.GetTrimLength(ownShortLength, arg.MoveLength);
							result = true;
						}
					}
				}
				else if (ownArgBasePointName == "LeftTopPointOfLower" || ownArgBasePointName == "LeftTopPointOfUpper")
				{
					if (axisType == MeasureArg.AxisTypes.AXIS_X)
					{
						//選択が"(1)"で終わっているなら・・・
						String str1 = "(1)";
						if (arg.MovePointName.EndsWith(str1))
						{
							//設定値を更新
							this.primitive.TrimLength = this.GetTrimLength(ownShortLength, arg.MoveLength);
							result = true;
						}
					}
					else if (axisType == MeasureArg.AxisTypes.AXIS_Y)
					{
						//選択が"(0)"で終わっているなら・・・
						String str0 = "(0)";
						if (arg.MovePointName.EndsWith(str0))
						{
							//設定値を更新
							this.primitive.TrimLength = this.GetTrimLength(ownShortLength, arg.MoveLength);
							result = true;
						}
					}
				}
				else if (ownArgBasePointName == "LeftBottomPointOfLower" || ownArgBasePointName == "LeftBottomPointOfUpper")
				{
					if (axisType == MeasureArg.AxisTypes.AXIS_X)
					{
						//選択が"(1)"で終わっているなら・・・
						String str1 = "(1)";
						if (arg.MovePointName.EndsWith(str1))
						{
							//設定値を更新
							this.primitive.TrimLength = this.GetTrimLength(ownShortLength, arg.MoveLength);
							result = true;
						}
					}
					else if (axisType == MeasureArg.AxisTypes.AXIS_Y)
					{
						//選択が"(0)"で終わっているなら・・・
						String str0 = "(0)";
						if (arg.MovePointName.EndsWith(str0))
						{
							//設定値を更新
							this.primitive.TrimLength = this.GetTrimLength(ownShortLength, arg.MoveLength);
							result = true;
						}
					}
				}
				else
				{
					// Names that share a base name but are not corner names fall through to the
					// size measure below.
					isTrimPoint = false;
				}
				if (isTrimPoint)
					return (result);
			}

			Math.Point dirVector = this.Vector;
			Math.Point nrVector = this.Normal;
			MeasureArg.AxisTypes type = arg.GetAxisType(nrVector, dirVector);
			switch (type)
			{
				case MeasureArg.AxisTypes.AXIS_X:
				case MeasureArg.AxisTypes.AXIS_Y:
					{
						Math.Rectangle rectangle = this.primitive.ShapeOfLower;
						// The rectangle is copied, resized by MeasureMoveRectangle and written
						// back field by field; a false result leaves the shape unchanged.
						if (!arg.MeasureMoveRectangle(ref rectangle, basePt, movePt))
							return (false);
						this.primitive.ShapeOfLower.Width = rectangle.Width;
						this.primitive.ShapeOfLower.Height = rectangle.Height;
						this.primitive.ShapeOfLower.Center = rectangle.Center;
					}
					break;
				case MeasureArg.AxisTypes.AXIS_Z:
					{
						Math.Rectangle rectangle = this.primitive.ShapeOfLower;
						Double z0 = 0;
						// z0 receives the measured depth. When the moving point belongs to the
						// lower face, the lower centre first shifts by Normal × (Depth − z0):
						// Depth 50 measured to 40 moves the lower centre 10 along Normal. A point
						// on the upper face changes only Depth.
						if (arg.MeasureMoveDepth(rectangle, ref z0, basePt, movePt, false))
						{
							String strLower = "OfLower";
							if (arg.MovePointLabel.EndsWith(strLower))
							{
								//移動の差分だけ配置基点を移動（下面と上面で頂点を測るので、上面選択時は移動しない）
								Math.Point tmp = (this.Normal * (this.Depth - z0));
								this.primitive.ShapeOfLower.Center += tmp;
							}
							//寸法値を反映する
							this.primitive.Depth = z0;
						}
					}
					break;
				default:
					return (false);
			}
			return (true);
		}

		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList result = new PrimitiveList();
			result.Add(this.primitive.Clone());
			GC.KeepAlive(this);
			return result;
		}

		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			//変更前の状態を保存
			this.Backup();

			Double height, width, depth;
			// basePointIsCenter selects symmetric resizing, in which the drag value is doubled and
			// the centre stays. Otherwise only the dragged side moves, and the centre shifts by
			// half of the change.
			Boolean calcFlag = arg.basePointIsCenter;

			//上辺または下辺からのドラッグのみ
			if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
			{
				ValleLia.Primitives.OctagonPrism ownPrimitive;
				if (calcFlag)
				{
					Double inHeight = arg.Value * 2;
					height = Calc.GetAboveMinimumValue(false, this.Height, inHeight);
					ownPrimitive = this.primitive;
					Double shortLength = ownPrimitive.TrimLength * 2;
					if (height - shortLength < 0)
						height = shortLength;
					// These edits write to the primitive directly, so unlike the Width and Height
					// setters they neither round nor re-anchor BasePoint. The height may not drop
					// below twice the trim.
					ownPrimitive.ShapeOfLower.Height = height;
				}
				else
				{
					Double inHeight = (arg.Value);
					height = Calc.GetAboveMinimumValue(false, this.Height, inHeight);
					Double shortLength = this.primitive.TrimLength * 2;
					if (height - shortLength < 0)
						height = shortLength;
					if (arg.Name == "TopPointOfLower")
					{
						// Example with Height 100 and a top drag that GetAboveMinimumValue turns
						// into 120: the centre moves by −YVector × (100 − 120) × 0.5, that is 10
						// along YVector. The bottom side, at −50 from the old centre, stays at 10
						// − 60 = −50.
						Math.Point tmp = (this.YVector * ((this.Height - height) * 0.5));
						this.primitive.ShapeOfLower.Center -= tmp;
					}
					else
					{
						Math.Point tmp = (this.YVector * ((this.Height - height) * 0.5));
						this.primitive.ShapeOfLower.Center += tmp;
					}
					this.primitive.ShapeOfLower.Height = height;
				}
			}
			//左辺または右辺からのドラッグのみ
			else if (arg.Name == "RightPointOfLower" || arg.Name == "LeftPointOfLower")
			{
				ValleLia.Primitives.OctagonPrism ownPrimitive;
				if (calcFlag)
				{
					Double inWidth = arg.Value * 2;
					width = Calc.GetAboveMinimumValue(false, this.Width, inWidth);
					ownPrimitive = this.primitive;
					Double shortLength = ownPrimitive.TrimLength * 2;
					if (width - shortLength < 0)
						width = shortLength;
					ownPrimitive.ShapeOfLower.Width = width;
				}
				else
				{
					Double inWidth = arg.Value;
					width = Calc.GetAboveMinimumValue(false, this.Width, inWidth);
					Double shortLength = this.primitive.TrimLength * 2;
					if (width - shortLength < 0)
						width = shortLength;
					if (arg.Name == "RightPointOfLower")
					{
						Math.Point tmp = (this.Vector * ((this.Width - width) * 0.5));
						this.primitive.ShapeOfLower.Center -= tmp;
					}
					else
					{
						Math.Point tmp = (this.Vector * ((this.Width - width) * 0.5));
						this.primitive.ShapeOfLower.Center += tmp;
					}
					this.primitive.ShapeOfLower.Width = width;
				}
			}
			else if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
			{
				// Depth drags: from the lower-centre handle the lower face shifts along Normal by
				// the depth change; from the upper handle only Depth changes; in symmetric mode
				// the lower face shifts by half of the change.
				if (!calcFlag)
				{
					Double inDepth = arg.Value;
					depth = Calc.GetAboveMinimumValue(false, this.Depth, inDepth);
					if (arg.Name == "CenterPointOfLower")
					{
						Math.Point tmp = (this.Normal * (this.Depth - depth));
						this.primitive.ShapeOfLower.Center += tmp;
					}
					this.primitive.Depth = depth;
				}
				else
				{
					Double inDepth = arg.Value * 2;
					depth = Calc.GetAboveMinimumValue(false, this.Depth, inDepth);
					Math.Point tmp = (this.Normal * ((this.Depth - depth) * 0.5));
					this.primitive.ShapeOfLower.Center += tmp;
					this.primitive.Depth = depth;
				}
			}

			GC.KeepAlive(this);
		}

		public virtual void ModifyTrimLength(ModifyTrimLengthArg arg)
		{
			//変更前の状態を保存
			this.Backup();

			// Trim handles pass the dragged distance, and GetTrimLength clamps it against the
			// shorter side of the lower rectangle.
			ValleLia.Primitives.OctagonPrism ownPrimitive = this.primitive;
			Double ownWidth = ownPrimitive.ShapeOfLower.Width;
			Double ownHeight = ownPrimitive.ShapeOfLower.Height;
			Double ownShortLength;
			if (ownWidth < ownHeight)
				ownShortLength = ownWidth;
			else
				ownShortLength = ownHeight;

			if (arg.Name == "RightTopPointOfLower" + "(1)" ||
				arg.Name == "LeftTopPointOfLower" + "(1)" ||
				arg.Name == "LeftTopPointOfLower" + "(0)" ||
				arg.Name == "LeftBottomPointOfLower" + "(0)" ||
				arg.Name == "LeftBottomPointOfLower" + "(1)" ||
				arg.Name == "RightBottomPointOfLower" + "(1)" ||
				arg.Name == "RightBottomPointOfLower" + "(0)" ||
				arg.Name == "RightTopPointOfLower" + "(0)")
			{
				this.primitive.TrimLength = this.GetTrimLength(ownShortLength, arg.Value);
			}
		}

		public virtual ushort PrimitiveHL_Flags
		{
			get
			{
				// Passes straight through to the primitive's flags; the setter records Backup
				// before a change.
				UInt16 tmp = this.primitive.HL_Flags;
				GC.KeepAlive(this);
				return (tmp);
			}
			set
			{
				if (this.PrimitiveHL_Flags == value)
				{
					return;
				}
				//変更前の状態を保存
				this.Backup();
				//プリミティブデータに非表示情報を保存
				this.primitive.HL_Flags = value;
				GC.KeepAlive(this);
			}
		}

		public virtual ShadingSettings.AlphaTypes ShadingAlphaType
		{
			get
			{
				// Passes straight through to the primitive; the setter ignores an equal value and
				// otherwise records Backup first.
				ShadingSettings.AlphaTypes tmp = this.primitive.ShadingAlphaType;
				GC.KeepAlive(this);
				return tmp;
			}
			set
			{
				if (this.primitive.ShadingAlphaType == value)
					return;
				//変更前の状態を保存
				this.Backup();
				this.primitive.ShadingAlphaType = value;
				GC.KeepAlive(this);
			}
		}

		public virtual void Stretch(StretchArg arg)
		{
			// Lists the sixteen cut points, asks the selection range which are inside, maps those
			// flags to stretch types, then applies them. An empty type list returns before Backup,
			// so a stretch that catches no usable point leaves no undo state.
			PointArray pointList = this.GetOctagonPrismEdgePoints();
			Boolean[] cornerFlag = arg.SelectRange.GetIndexOfInsideEdgePoints(pointList);
			Int32Collection stretchTypes = this.GetStretchType(cornerFlag);

			if (stretchTypes.Count <= 0)
				return;

			//変更前の状態を保存
			this.Backup();

			this.OctagonPrismStretch(arg, stretchTypes);
		}

		public virtual void ModifyRectangleEdge(ModifyRectangleEdgeArg arg)
		{
			//横と縦の補正値
			double correctX, correctY;

			//左上なら・・・
			if (arg.Name == "LeftTopPointOfLower")
			{
				// correctX and correctY turn the drag values into sizes measured toward the
				// dragged corner: X is negated for the left corners and Y for the bottom corners.
				correctY = 1;
				correctX = -1;
			}
			//左下なら・・・
			else if (arg.Name == "LeftBottomPointOfLower")
			{
				correctY = -1;
				correctX = -1;
			}
			//右上なら・・・
			else if (arg.Name == "RightTopPointOfLower")
			{
				correctY = 1;
				correctX = 1;
			}
			//右下なら・・・
			else if (arg.Name == "RightBottomPointOfLower")
			{
				correctY = -1;
				correctX = 1;
			}
			else
			{
				GC.KeepAlive(this);
				return;
			}

			//変更前の状態を保存
			this.Backup();

			//指定辺寸法を求める
			Double newWidht = this.TrimLength * 2;
			Double newHeight = this.TrimLength * 2;
			// Example for LeftTopPointOfLower with Width 100, Height 60, TrimLength 5, XValue −120
			// and YValue 80: the width is max(120, 10) = 120 and the height max(80, 10) = 80. The
			// centre moves 10 along −Vector and 10 along YVector, so the right-bottom corner, at
			// (50, −30) from the old centre, stays at (−10 + 60, 10 − 40).
			newWidht = System.Math.Max(arg.XValue * correctX, newWidht);
			newHeight = System.Math.Max(arg.YValue * correctY, newHeight);

			Math.Point newSecondCenterPoint = this.YVector * ((newHeight - this.Height) * 0.5) * correctY;
			Math.Point newFirstCenterPoint = (this.Vector * ((newWidht - this.Width) * 0.5) * correctX) + newSecondCenterPoint;
			Math.Point newCenterPoint = this.CenterPointOfLower + newFirstCenterPoint;

			//センター座標更新
			this.CenterPointOfLower = newCenterPoint;
			//寸法値更新
			this.Width = newWidht;
			// The centre is set through CenterPointOfLower, which moves by way of BasePoint, and
			// the sizes go through their setters, which round and re-anchor BasePoint; with
			// ArrangeBaseID 0 that anchor is the centre just set, so the computed centre stands.
			this.Height = newHeight;
		}
	}
}
