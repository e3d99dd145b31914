/*
 * Wraps a four-corner face primitive as a drawing entity. Every property and edit reads from or
 * writes to the one private primitive, and the setters call Backup before they change it. Edits
 * with a base point (rotate, scale, mirror) shift the face so the base point sits at the origin,
 * transform it, then shift it back; stretch, corner and edge-length edits move individual corners.
 * The hatch pattern, hatch type and hatch pitch setters keep one another consistent through the
 * application's hatch style table. String-named parameter access and the property ID lists map
 * onto the same properties, and the drawing, shading, hidden-line, snap and tracker builders
 * receive either the primitive or an altered clone of it.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// 面（General）。
	/// </summary>
	[Serializable]
	public class Face : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyPoint, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch
	{
		// 4 つの点の面プリミティブ
		private ValleLia.Primitives.Face primitive;

		
		/// <summary>
		/// 構築です。
		/// </summary>
		public Face()
		{
			// 公開プロパティでバックアップするので、ここでバックアップは不要
			this.primitive = new ValleLia.Primitives.Face();
		}

		/// <summary>
		/// 画層に共通状態になっているかどうきを得たり、設定したりします。
		/// </summary>
		/// <value>
		/// true=画層に共通状態になっている。false=画層に共通状態になっていない。
		/// </value>
		/// <remarks>
		/// 画層に共通状態になっている場合でも、レイアウトは画層に共通になっていないかもしれない。
		/// レイアウトの場合は、展開図要素の IsModel プロパティを参照することになる。
		/// 
		/// 図面に展開図要素を新規作成したとき、図面要素なら true、他の要素なら false に展開図要素の IsModel プロパティが変更される。
		/// そのため、対応するレイアウトデータベースを得てから最後に IsModel プロパティを設定する必要がある。
		/// </remarks>
		public virtual bool PaperModel
		{
			// Paper-model state is not stored separately; it is the inverse of IsModel, so
			// anything that changes IsModel flips this value too.
			get
			{
				return (! this.IsModel);
			}
			set
			{
				// Only a change to false (paper to model) does any work; setting true, or setting
				// the current value, is ignored and takes no backup.
				if ((this.PaperModel != value) && (! value))
				{
					Backup();

					// With no current viewport the backup still happens but the coordinates stay
					// as they are.
					Viewport currentViewport = this.CurrentViewport;
					if (currentViewport != null)
					{
						// The viewport's placement is removed in three steps: subtract its offset,
						// apply its reverse matrix, then scale by the reciprocal of its scale, so
						// a viewport scale of 2 multiplies coordinates by 0.5.
						Math.Point offset = - currentViewport.TransformOffset;
						this.primitive.Move(offset);

						Matrix matrix = currentViewport.TransformReverseMatrix;
						this.primitive.Rotate(matrix);

						this.primitive.Scale(1 / currentViewport.Scale);

						// After the geometry is converted, the layout ID is reset to 0 and the
						// name of the viewport whose transform was removed is stored in
						// ViewportName.
						this.LayoutID = 0;
						this.ViewportName = currentViewport.Name;
					}
				}
			}
		}

		/// <summary>
		/// ビットマップを得たり、設定したりします。
		/// </summary>
		public System.Drawing.Image Bitmap
		{
			get
			{
				return this.primitive.Bitmap;
			}
			set
			{
				// Image does not overload ==, so this compares references; assigning a different
				// Image object with identical pixels still takes a backup and replaces the bitmap.
				if (this.primitive.Bitmap != value)
				{
					Backup();
					this.primitive.Bitmap = value;
				}
			}
		}

		/// <summary>
		/// ペン色を得たり、設定したりします。
		/// </summary>
		public override short PenColor
		{
			get
			{
				return this.primitive.PenColor;
			}
			set
			{
				// The pen and other simple setters compare first, so writing an unchanged value
				// takes no backup and leaves the primitive alone.
				if (this.PenColor != value)
				{
					Backup();
					this.primitive.PenColor = value;
				}
			}
		}

		/// <summary>
		/// ペン幅を得たり、設定したりします。
		/// </summary>
		public override short PenWidth
		{
			get
			{
				return this.primitive.PenWidth;
			}
			set
			{
				if (this.PenWidth != value)
				{
					Backup();
					this.primitive.PenWidth = value;
				}
			}
		}

		/// <summary>
		/// ペンパターンを得たり、設定したりします。
		/// </summary>
		public override short PenPattern
		{
			get
			{
				return this.primitive.PenPattern;
			}
			set
			{
				if (this.PenPattern != value)
				{
					Backup();
					this.primitive.PenPattern = value;
				}
			}
		}

		/// <summary>
		/// ハッチパターンを得たり、設定したりします。
		/// </summary>
		public override short HatchStyle
		{
			get
			{
				return this.primitive.HatchStyle;
			}
			set
			{
				if (this.HatchStyle != value)
				{
					// Choosing a pattern also resets the pitch to that pattern's table pitch,
					// replacing any custom pitch set earlier.
					Backup();
					this.primitive.HatchStyle = value;

					// ハッチパターンを変更したならば、ハッチ線間隔も変更する
					short hatchStyle = this.primitive.HatchStyle;
					// The pitch is looked up from the pattern the primitive actually stored rather
					// than from value.
					float HatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
					this.primitive.HatchPitch = HatchPitch;

					// GC.KeepAlive(this) keeps this entity reachable up to this point while the
					// primitive is in use; the same call follows primitive access throughout the
					// class.
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// ハッチパターンの種類を得たり、設定したりします。
		/// </summary>
		public override short HatchStyleType
		{
			get
			{
				// The type is not stored; it is looked up from the current pattern ID in the hatch
				// style table on every read.
				short id = this.primitive.HatchStyle;
				short hatchStyleType = Application.HatchStyles.GetHatchStyleType(id);

				GC.KeepAlive(this);
				return hatchStyleType;
			}
			set
			{
                // The requested type is turned into a concrete pattern ID using the effective
                // pitch from the HatchPitch getter, so the same type can map to different IDs
                // depending on the current pitch.
                short id = Application.HatchStyles.GetNearID(value, this.HatchPitch);

                if (this.primitive.HatchStyle != id)
                {
                    Backup();
                    this.primitive.HatchStyle = id;

                    // ハッチ線間隔がゼロならばデフォルトのハッチ線間隔を算出する
					ValleLia.Primitives.Face primitive = this.primitive;
					short hatchStyle = primitive.HatchStyle;
					// Pattern IDs of 0 or less skip the pitch fix-up. For a positive ID, a stored
					// pitch under 0.1 (for example 0) is replaced by that pattern's table pitch,
					// and a pitch of 0.1 or more is kept.
					if (hatchStyle > 0)
					{
						if (primitive.HatchPitch < 0.1f)
						{
							float HatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
							this.primitive.HatchPitch = HatchPitch;
						}
					}

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// ハッチ線間隔を得たり、設定したりします。
		/// </summary>
		public override float HatchPitch
		{
			get
			{
				float hatchPitch;
				ValleLia.Primitives.Face primitive = this.primitive;
				hatchPitch = primitive.HatchPitch;
				// A stored pitch under 0.1 counts as unset: a stored 0 reads back as the table
				// pitch of the current pattern, while a stored 0.5 reads back as 0.5.
				if (hatchPitch < 0.1f)
				{
					short hatchStyle = primitive.HatchStyle;
					hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
				}

				GC.KeepAlive(this);
				return hatchPitch;
			}
			set
			{
				// 0.1 未満のハッチ線間隔は設定しない
				if ((this.primitive.HatchPitch != value) && (value >= 0.1f))
				{
					// Values below 0.1 and values equal to the stored pitch are dropped without a
					// backup.
					Backup();
					// After the pitch is stored, the pattern is re-picked from the current type
					// and the new pitch, so setting the pitch can change HatchStyle. Unlike the
					// HatchStyle setter, this does not overwrite the pitch with a table value.
					this.primitive.HatchPitch = value;

					// 指定されたハッチ線間隔から最も近いハッチ線間隔となるハッチパターンに変更する
					this.primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// ハッチ中間線の線幅を得たり、設定したりします。
		/// ゼロならば、外形線と同じ太さになります。
		/// </summary>
		public override short HatchWidth
		{
			get
			{
				short hatchWidth = this.primitive.HatchWidth;
				int hatchLimit;
				// A stored width of 0 reads as 1, and any other value reads unchanged; for
				// example, a stored 3 reads as 3.
				if (hatchWidth == 0)
				{
					hatchLimit = 1;
				}
				else
				{
					hatchLimit = hatchWidth;
				}

				return (short)hatchLimit;
			}
			set
			{
				// The setter ignores 0, so once a non-zero width is stored it cannot be set back
				// to 0 through this property.
				if ((this.primitive.HatchWidth != value) && (value != 0))
				{
					Backup();
					this.primitive.HatchWidth = value;
				}
			}
		}


		/// <summary>
		/// ペイントフラグを得たり、設定したりします。
		/// </summary>
		public override PaintFlags Paint
		{
			get
			{
				PaintFlags paintFlags = this.primitive.Paint;
				GC.KeepAlive(this);
				return paintFlags;
			}
			set
			{
				if (this.Paint != value)
				{
					Backup();
					this.primitive.Paint = value;

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// シェーディングカラーを得たり、設定したりします。
		/// </summary>
		public override uint CGColor
		{
			get
			{
				return this.primitive.CGColor;
			}
			set
			{
				if (this.primitive.CGColor != value)
				{
					Backup();
					this.primitive.CGColor = value;
				}
			}
		}

		/// <summary>
		/// 基準床をつかうかどうかを得ます。
		/// 画層に共通状態になっている場合には常に false を返します。
		/// </summary>
		/// <value>true = 基準床をつかう、false = 基準床をつかわない</value>
		public override bool UsedBaseFloor
		{
			get
			{
				// Returns IsModel, so it is false exactly when PaperModel is true.
				return this.IsModel;
			}
		}

		/// <summary>
		/// 辺０を隠す(true) かどうかを得たり、設定したりします。
		/// </summary>
		public bool HideLine0
		{
			get
			{
				// Edge 0 runs from Point0 to Point1, the same numbering used by Length0,
				// get_PassCenterPoint and the OnLinePoint indexer.
				bool on = this.primitive.HideLine0;
				GC.KeepAlive(this);
				return on;
			}
			set
			{
				if (this.HideLine0 != value)
				{
					Backup();
					this.primitive.HideLine0 = value;

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 辺１を隠す(true) かどうかを得たり、設定したりします。
		/// </summary>
		public bool HideLine1
		{
			get
			{
				// Edge 1 runs from Point1 to Point2.
				bool on = this.primitive.HideLine1;
				GC.KeepAlive(this);
				return on;
			}
			set
			{
				if(this.HideLine1 != value)
				{
					Backup();
					this.primitive.HideLine1 = value;

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 辺２を隠す(true) かどうかを得たり、設定したりします。
		/// </summary>
		public bool HideLine2
		{
			get
			{
				bool on = this.primitive.HideLine2;
				GC.KeepAlive(this);
				return on;
			}
			set
			{
				if(this.HideLine2 != value)
				{
					Backup();
					this.primitive.HideLine2 = value;

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 辺３を隠す(true) かどうかを得たり、設定したりします。
		/// </summary>
		public bool HideLine3
		{
			get
			{
				bool on = this.primitive.HideLine3;
				GC.KeepAlive(this);
				return on;
			}
			set
			{
				if(this.HideLine3 != value)
				{
					Backup();
					this.primitive.HideLine3 = value;

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 辺０の長さを得たり、設定したりします。
		/// </summary>
		public double Length0
		{
			get
			{
				double length = this.primitive.Length0;
				GC.KeepAlive(this);
				return length;
			}
			set
			{
				Math.Point p = new Math.Point();
				ValleLia.Primitives.Face primitive = this.primitive;
				// The edge is resized about its midpoint: each end moves half the length
				// difference along the edge direction. For example, with Point0=(0,0),
				// Point1=(10,0) and a new length of 14, the distance is 2 and the unit vector is
				// (1,0), so Point0 becomes (-2,0) and Point1 becomes (12,0). A shorter value gives
				// a negative distance and pulls both ends inward.
				double distance = (value - primitive.Length0) * 0.5;
				Math.Point p0 = primitive.Point0;
				Math.Point p1 = primitive.Point1;
				Math.Point unit = p1 - p0;
				p = unit.UnitVector() * distance;
				// There is no equality check here, so a backup is taken even when the value equals
				// the current length.
				Backup();
				// The corners are shared with neighbouring edges, so changing edge 0 also changes
				// the length and direction of edges 3 and 1.
				this.primitive.Point0 -= (p);
				this.primitive.Point1 += (p);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 辺１の長さを得たり、設定したりします。
		/// </summary>
		public double Length1
		{
			get
			{
				double length = this.primitive.Length1;
				GC.KeepAlive(this);
				return length;
			}
			set
			{
				Math.Point p = new Math.Point();
				ValleLia.Primitives.Face primitive = this.primitive;
				// Same midpoint-centred resize for edge 1 (Point1 to Point2); edges 0 and 2 change
				// with it.
				double distance = (value - primitive.Length1) * 0.5;
				Math.Point p0 = primitive.Point1;
				Math.Point p1 = primitive.Point2;
				Math.Point unit = p1 - p0;
				p = unit.UnitVector() * distance;
				Backup();
				this.primitive.Point1 -= (p);
				this.primitive.Point2 += (p);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 辺２の長さを得たり、設定したりします。
		/// </summary>
		public double Length2
		{
			get
			{
				double length = this.primitive.Length2;
				GC.KeepAlive(this);
				return length;
			}
			set
			{
				Math.Point p = new Math.Point();
				ValleLia.Primitives.Face primitive = this.primitive;
				// Same midpoint-centred resize for edge 2 (Point2 to Point3); edges 1 and 3 change
				// with it.
				double distance = (value - primitive.Length2) * 0.5;
				Math.Point p0 = primitive.Point2;
				Math.Point p1 = primitive.Point3;
				Math.Point unit = p1 - p0;
				p = unit.UnitVector() * distance;
				Backup();
				this.primitive.Point2 -= (p);
				this.primitive.Point3 += (p);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 辺３の長さを得たり、設定したりします。
		/// </summary>
		public double Length3
		{
			get
			{
				double length = this.primitive.Length3;
				GC.KeepAlive(this);
				return length;
			}
			set
			{
				Math.Point p = new Math.Point();
				ValleLia.Primitives.Face primitive = this.primitive;
				double distance = (value - primitive.Length3) * 0.5;
				Math.Point p0 = primitive.Point0;
				Math.Point p1 = primitive.Point3;
				// Edge 3 closes the loop from Point3 back to Point0, so its direction is Point0
				// minus Point3: Point3 is pulled backwards and Point0 pushed forwards along it.
				Math.Point unit = p0 - p1;
				p = unit.UnitVector() * distance;
				Backup();
				this.primitive.Point3 -= (p);
				this.primitive.Point0 += (p);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 点０を得たり、設定したりします。
		/// </summary>
		public Math.Point Point0
		{
			get
			{
				return this.primitive.Point0;
			}
			set
			{
				// An equal point returns early with no backup; any other point is stored as given,
				// with no check on the shape of the quadrilateral.
				if (this.Point0 == value)
				{
					GC.KeepAlive(this);
					return;
				}
				else
				{
					Backup();
					this.primitive.Point0 = value;
				}
			}
		}

		/// <summary>
		/// 点１を得たり、設定したりします。
		/// </summary>
		public Math.Point Point1
		{
			get
			{
				return this.primitive.Point1;
			}
			set
			{
				if (this.Point1 == value)
				{
					GC.KeepAlive(this);
					return;
				}
				else
				{
					Backup();
					this.primitive.Point1 = value;
				}
			}
		}

		/// <summary>
		/// 点２を得たり、設定したりします。
		/// </summary>
		public Math.Point Point2
		{
			get
			{
				return this.primitive.Point2;
			}
			set
			{
				if (this.Point2 == value)
				{
					GC.KeepAlive(this);
					return;
				}
				else
				{
					Backup();
					this.primitive.Point2 = value;
				}
			}
		}

		/// <summary>
		/// 点３を得たり、設定したりします。
		/// </summary>
		public Math.Point Point3
		{
			get
			{
				return this.primitive.Point3;
			}
			set
			{
				if (this.Point3 == value)
				{
					GC.KeepAlive(this);
					return;
				}
				else
				{
					Backup();
					this.primitive.Point3 = value;
				}
			}
		}

		/// <summary>
		/// 編集基準点を得たり、設定したりします。
		/// </summary>
		public override Math.Point BasePoint
		{
			get
			{
				Math.Point p = this.primitive.BasePoint;
				GC.KeepAlive(this);
				return p;
			}
			set
			{
				// The base point is derived from the primitive rather than stored, so the setter
				// moves the whole face instead. For example, an old base (1,1) and a new base
				// (4,3) shift all four corners by (3,2).
				if (this.BasePoint == value)
				{
					GC.KeepAlive(this);
					return;
				}
				else
				{
					Backup();
					Math.Point old = this.primitive.BasePoint;
					Math.Point Vector = value - old;
					this.primitive.Move(Vector);
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 部分点を得ます。
		/// </summary>
		/// <param name="index">0 or 1 or 2 or 3 = 部分点0 / 部分点1 / 部分点2 / 部分点3 / それ以外 = 部分点0</param>
		/// <returns>部分点</returns>
		public Math.Point get_PassPoint(int index)
		{
			// Any index other than 1, 2 or 3, including negatives and 4, returns Point0.
			if (index == 1) return this.primitive.Point1;
			if (index == 2) return this.primitive.Point2;
			if (index == 3) return this.primitive.Point3;
			return this.primitive.Point0;
		}

		/// <summary>
		/// 各辺の中央の部分点を得ます。
		/// </summary>
		/// <param name="index">0 or 1 or 2 or 3 = 部分中央点0 / 部分中央点1 / 部分中央点2 / 部分中央点3 / それ以外 = 部分中央点0</param>
		/// <returns>部分中央点</returns>
		public Math.Point get_PassCenterPoint(int index)
		{
			// Each midpoint is the average of an edge's two ends, for example (0,0) and (4,2) give
			// (2,1). Index 3 pairs Point3 with Point0 to close the loop, and any other index falls
			// back to edge 0.
			if (index == 1)
			{
				ValleLia.Primitives.Face primitive = this.primitive;
				Math.Point centerPoint = (primitive.Point1 + primitive.Point2) * 0.5;
				GC.KeepAlive(this);
				return centerPoint;
			}
			if (index == 2)
			{
				ValleLia.Primitives.Face primitive = this.primitive;
				Math.Point centerPoint = (primitive.Point2 + primitive.Point3) * 0.5;
				GC.KeepAlive(this);
				return centerPoint;
			}
			if (index == 3)
			{
				ValleLia.Primitives.Face primitive = this.primitive;
				Math.Point centerPoint = (primitive.Point3 + primitive.Point0) * 0.5;
				GC.KeepAlive(this);
				return centerPoint;
			}
			{
				ValleLia.Primitives.Face primitive = this.primitive;
				Math.Point centerPoint = (primitive.Point0 + primitive.Point1) * 0.5;
				GC.KeepAlive(this);
				return centerPoint;
			}
		}

		/// <summary>
		/// 線上の座標を得ます。
		/// </summary>
		/// <param name="index">0 or 1 or 2 or 3 = 点0〜点1 / 点1〜点2 / 点2〜点3 / 点3〜点0 / それ以外 = 点0〜点1</param>
		/// <param name="interpolater">二点を通る直線上で端点間の長さと比較した長さの比率。0=始点, 1=終点, 0.5=中間点, 2=始点より先, -1=終点より後, ...</param>
		/// <returns>二点を通る直線上の点</returns>
		/// <remarks>
		/// 面の辺は4つあります。
		/// </remarks>
		[System.Runtime.CompilerServices.IndexerName("OnLinePoint")]
		public Math.Point this[int index, double interpolater]
		{
			get
			{
				// Uses the same edge numbering as get_PassCenterPoint, with the edge's first-named
				// corner as the Lerp start, so an interpolater of 0 gives that corner. Indices
				// other than 1 to 3 use edge 0.
				if (index == 1)
				{
					ValleLia.Primitives.Face primitive = this.primitive;
					Math.Point onLinePoint = Math.Line.Lerp(primitive.Point1, primitive.Point2, interpolater);
					GC.KeepAlive(this);
					return onLinePoint;
				}
				if (index == 2)
				{
					ValleLia.Primitives.Face primitive = this.primitive;
					Math.Point onLinePoint = Math.Line.Lerp(primitive.Point2, primitive.Point3, interpolater);
					GC.KeepAlive(this);
					return onLinePoint;
				}
				if (index == 3)
				{
					ValleLia.Primitives.Face primitive = this.primitive;
					Math.Point onLinePoint = Math.Line.Lerp( primitive.Point3, primitive.Point0, interpolater);
					GC.KeepAlive(this);
					return onLinePoint;
				}
				{
					ValleLia.Primitives.Face primitive = this.primitive;
					Math.Point onLinePoint = Math.Line.Lerp(primitive.Point0, primitive.Point1, interpolater);
					GC.KeepAlive(this);
					return onLinePoint;
				}
			}
		}


		/// <summary>
		/// 稜線点セットを得ます。
		/// </summary>
		/// <returns>稜線点セット</returns>
		private PointArray GetFaceEdgePoints()
		{
			// Gathers the corners in index order 0 to 3, so position i in the array, and in the
			// flags computed from it, stands for corner i.
			PointArray pointArray = new PointArray();

			int index = 0;
			do
			{
				Math.Point p = this.get_PassPoint(index);
				pointArray.Add(p);

				index ++;
			}
			while (index < 4);

			GC.KeepAlive(this);
			return pointArray;
		}


		/// <summary>
		/// 各辺の伸縮方式を得ます。
		/// </summary>
		/// <param name="CornerFlag">
		/// 選択範囲に稜線点セットが内包されているか判定した結果を受けるための配列。
		/// １要素目=稜線点１が内包されているならば true, 内包されていないならば false
		/// ２要素目=稜線点２が内包されているならば true, 内包されていないならば false
		/// ３要素目=稜線点３が内包されているならば true, 内包されていないならば false
		/// ４要素目=稜線点４が内包されているならば true, 内包されていないならば false
		/// </param>
		/// <returns>伸縮方式を得ます。</returns>
		private Int32Collection GetStretchType(bool[] CornerFlag)
		{
			// Turns the per-corner inside flags into a list of corner indices to move, for example
			// flags {true, false, false, true} give [0, 3]. An empty list means no corner lies
			// inside the range.
			Int32Collection stretchType = new Int32Collection();

			if (CornerFlag.Length >= 3)
			{
				if (CornerFlag[0])
				{
					stretchType.Add(0);
				}
				if (CornerFlag[1])
				{
					stretchType.Add(1);
				}
				if (CornerFlag[2])
				{
					stretchType.Add(2);
				}
				if (CornerFlag[3])
				{
					stretchType.Add(3);
				}
			}

			GC.KeepAlive(this);
			return stretchType;
		}

		/// <summary>
		/// Moves each listed corner by the same vector: listing all four translates the face, and
		/// listing two adjacent corners drags one edge. No backup is taken here; Stretch takes it
		/// before calling.
		/// </summary>
		private void FaceStretch(StretchArg arg, Int32Collection stretchTypes)
		{
			// 四角形を伸縮する
			if (stretchTypes.Contains(0))
			{
				this.primitive.Point0 += (arg.MoveVector);
			}
			if (stretchTypes.Contains(1))
			{
				this.primitive.Point1 += (arg.MoveVector);
			}
			if (stretchTypes.Contains(2))
			{
				this.primitive.Point2 += (arg.MoveVector);
			}
			if (stretchTypes.Contains(3))
			{
				this.primitive.Point3 += (arg.MoveVector);
			}

			// 四角形の各辺がゼロの長さになった場合には自分自身を削除
			if ((this.Length0 < 0.01) && (this.Length1 < 0.01) && (this.Length2 < 0.01) && (this.Length3 < 0.01))
			{
				// The face deletes itself only when all four edges are shorter than 0.01, meaning
				// the corners have collapsed to nearly one point. A face squashed into a line
				// still has two long edges and is kept.
				this.Delete();
			}
		}

		/// <summary>
		/// 面を形を作ります。
		/// </summary>
		/// <param name="p0">始点</param>
		/// <param name="p1">点１</param>
		/// <param name="p2">点２</param>
		/// <param name="p3">点３</param>
		public void SetPoint(Math.Point p0, Math.Point p1, Math.Point p2, Math.Point p3)
		{
			// One backup covers all four assignments, and no equality check is made first.
			Backup();
			this.primitive.Point0 = p0;
			this.primitive.Point1 = p1;
			this.primitive.Point2 = p2;
			this.primitive.Point3 = p3;
		}


		/// <summary>
		/// 要素の種類名を返します。
		/// </summary>
		public override string EntityType
		{
			get
			{
				// The fixed type name string identifies this entity kind.
				return "General.Face.Face";
			}
		}

		/// <summary>
		/// 面と同じものを作り返す。
		/// </summary>
		/// <returns>このインスタンスと同じもの</returns>
		public override DbEntity Clone()
		{
			// Creates an empty face and lets Copy fill in both the base state and the primitive.
			Face other = new Face();
			other.Copy(this);
			return other;
		}

		/// <summary>
		/// 要素をコピーする。
		/// </summary>
		/// <param name="sourceEntity">コピー元のもの</param>
		public override void Copy(DbEntity sourceEntity)
		{
			// Base data is copied from any entity, but primitive data only when the source is also
			// a Face; otherwise this face keeps its own current geometry and style.
			base.Copy(sourceEntity);

			Face source = sourceEntity as Face;
			if (source != null)
			{
				this.primitive.Copy(source.primitive);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// カスタムデータを読み込みます。
		/// </summary>
		/// <param name="reader">ディスク読み込みに使われるクラス</param>
		public override void Read(DictionaryReader reader)
		{
			// The base floor name is read into the inherited baseFloor field before the base data
			// and the primitive's own values are read from the same reader.
			string baseFloor = null;
			reader.ReadString("BaseFloorName", ref baseFloor);
			this.baseFloor = baseFloor;

			base.Read(reader);
			this.primitive.Read(reader, "");

			GC.KeepAlive(this);
		}

		/// <summary>
		/// カスタムデータを書き出します。
		/// </summary>
		/// <param name="writer">ディスク書き込みに使われるクラス</param>
		public override void Write(DictionaryWriter writer)
		{
			// Writes the base data, then the primitive, then BaseFloorName; the key names must
			// stay the same as in Read for saved data to load back.
			base.Write(writer);
			this.primitive.Write(writer, "");
			writer.WriteString("BaseFloorName", this.baseFloor);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 名前から値を得ます。
		/// </summary>
		/// <param name="name">名前</param>
		/// <param name="value">値</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(string name, ref string value)
		{
			// Names the base class accepts win. Other names are first reduced with
			// StringConvert.GetParameterName; for the indexed PassPoint, PassCenterPoint and
			// OnLine branches, the index (and the OnLine interpolater) is parsed from the full
			// name, with 0 as the default.
			if (base.GetParameter(name, ref value)) return true;

			string fieldName = StringConvert.GetParameterName(name);

			if (fieldName == "PaperModel")
			{
				value  = this.PaperModel.ToString();
			}
			else if (fieldName == "PenColor")
			{
				value  = this.PenColor.ToString();
			}
			else if (fieldName == "PenWidth")
			{
				value  = this.PenWidth.ToString();
			}
			else if (fieldName == "PenPattern")
			{
				value  = this.PenPattern.ToString();
			}
			else if (fieldName == "HatchStyleType")
			{
				value  = this.HatchStyleType.ToString();
			}
			else if (fieldName == "HatchPitch")
			{
				value  = this.HatchPitch.ToString();
			}
			else if (fieldName == "HatchWidth")
			{
				value = this.HatchWidth.ToString();
			}
			else if (fieldName == "Paint")
			{
				value  = this.Paint.ToString();
			}
			else if (fieldName == "CGColor")
			{
				value  = this.CGColor.ToString();
			}
			else if (fieldName == "Length0")
			{
				value  = this.Length0.ToString();
			}
			else if (fieldName == "Length1")
			{
				value  = this.Length1.ToString();
			}
			else if (fieldName == "Length2")
			{
				value  = this.Length2.ToString();
			}
			else if (fieldName == "Length3")
			{
				value  = this.Length3.ToString();
			}
			else if (fieldName == "HideLine0")
			{
				value = this.HideLine0.ToString();
			}
			else if (fieldName == "HideLine1")
			{
				value = this.HideLine1.ToString();
			}
			else if (fieldName == "HideLine2")
			{
				value = this.HideLine2.ToString();
			}
			else if (fieldName == "HideLine3")
			{
				value = this.HideLine3.ToString();
			}
			else if (fieldName == "BasePoint")
			{
				value = this.BasePoint.ToString();
			}
			else if (fieldName == "PassPoint")
			{
				int index = StringConvert.GetParameterParenthesisToInt(name, 0);
				Math.Point p = this.get_PassPoint(index);
				value = p.ToString();
			}
			else if (fieldName == "PassCenterPoint")
			{
				int index = StringConvert.GetParameterParenthesisToInt(name, 0);
				Math.Point p = this.get_PassCenterPoint(index);
				value = p.ToString();
			}
			else if (fieldName == "OnLine")
			{
				int index = StringConvert.GetParameterParenthesisToInt(name, 0);
				double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);
				Math.Point p = this[index, interpolater];
				value = p.ToString();
			}
			else
			{
				// An unknown name leaves value untouched and returns false.
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		/// <summary>
		/// 名前と値を設定します。
		/// </summary>
		/// <param name="name">名前</param>
		/// <param name="value">値</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(string name, string value)
		{
			// Unlike GetParameter, names are compared exactly as given, and there are no
			// PassPoint, PassCenterPoint or OnLine branches, so those values can only be read.
			// Each branch goes through the public setter, so its guards and side effects apply:
			// backups, the 0.1 pitch floor, pattern re-picking and the ignored zero width.
			if (base.SetParameter(name, value)) return true;

			if (name == "PaperModel")
			{
				this.PaperModel = StringConvert.ToBoolean(value);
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
			else if (name == "HatchStyleType")
			{
				this.HatchStyleType = StringConvert.ToInt16(value);
			}
			else if (name == "HatchPitch")
			{
				this.HatchPitch = StringConvert.ToSingle(value);
			}
			else if (name == "HatchWidth")
			{
				this.HatchWidth = StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
				this.Paint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				this.CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "Length0")
			{
				this.Length0 = StringConvert.ToDouble(value);
			}
			else if (name == "Length1")
			{
				this.Length1 = StringConvert.ToDouble(value);
			}
			else if (name == "Length2")
			{
				this.Length2 = StringConvert.ToDouble(value);
			}
			else if (name == "Length3")
			{
				this.Length3 = StringConvert.ToDouble(value);
			}
			else if (name == "HideLine0")
			{
				this.HideLine0 = StringConvert.ToBoolean(value);
			}
			else if (name == "HideLine1")
			{
				this.HideLine1 = StringConvert.ToBoolean(value);
			}
			else if (name == "HideLine2")
			{
				this.HideLine2 = StringConvert.ToBoolean(value);
			}
			else if (name == "HideLine3")
			{
				this.HideLine3 = StringConvert.ToBoolean(value);
			}
			else if (name == "BasePoint")
			{
				// Assigning BasePoint moves the whole face by the difference, as in that setter.
				Math.Point basePoint = Math.Point.Parse(value);
				this.BasePoint = basePoint;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		/// <summary>
		/// 整合性点検で誤りを見つけた要素のエラーを修復します。
		/// </summary>
		/// <param name="errs">入力時＝自分以外のエラーメッセージ
		/// 出力時＝自分のエラーメッセージを加えたもの</param>
		/// <returns>true=再生成を要求する、false=再生成を要求しない</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters(StringCollection errs)
		{
			// Returns true without examining the face or adding anything to errs.
			return true;
		}

		/// <summary>
		/// パラメータリンク用のプロパティ名の配列を作り、返します。
		/// </summary>
		/// <returns>パラメータリンク用のプロパティ名の配列</returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// The same IDs as GetPropertyIDs except Common.PaperModel, which is not offered for
			// parameter links.
			StringCollection parameters = base.GetParameterNamesOfParameterLink();

			parameters.Add("Design.PenColor");
			parameters.Add("Design.PenWidth");
			parameters.Add("Design.PenPattern");
			parameters.Add("Design.HatchStyleType");
			parameters.Add("Design.HatchPitch");
			parameters.Add("Design.HatchWidth");
			parameters.Add("Design.Paint");
			parameters.Add("Design.CGColor");
			parameters.Add("Shape.Length0");
			parameters.Add("Shape.Length1");
			parameters.Add("Shape.Length2");
			parameters.Add("Shape.Length3");
			parameters.Add("Display.HideLine0");
			parameters.Add("Display.HideLine1");
			parameters.Add("Display.HideLine2");
			parameters.Add("Display.HideLine3");
			parameters.Add("Geometry.BasePoint");

			GC.KeepAlive(this);
			return parameters;
		}

		/// <summary>
		/// プロパティ名の配列を返します。
		/// </summary>
		/// <param name="arg">プロパティ名を作る引数のセット</param>
		/// <returns>プロパティ名の配列</returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection propertyIDs = base.GetPropertyIDs(arg);

			// Common.PaperModel is listed only for faces in paper space.
			if (this.PaperModel) propertyIDs.Add("Common.PaperModel");
			propertyIDs.Add("Design.PenColor");
			propertyIDs.Add("Design.PenWidth");
			propertyIDs.Add("Design.PenPattern");
			propertyIDs.Add("Design.HatchStyleType");
			propertyIDs.Add("Design.HatchPitch");
			propertyIDs.Add("Design.HatchWidth");
			propertyIDs.Add("Design.Paint");
			propertyIDs.Add("Design.CGColor");
			propertyIDs.Add("Shape.Length0");
			propertyIDs.Add("Shape.Length1");
			propertyIDs.Add("Shape.Length2");
			propertyIDs.Add("Shape.Length3");
			propertyIDs.Add("Display.HideLine0");
			propertyIDs.Add("Display.HideLine1");
			propertyIDs.Add("Display.HideLine2");
			propertyIDs.Add("Display.HideLine3");
			propertyIDs.Add("Geometry.BasePoint");

			GC.KeepAlive(this);
			return propertyIDs;
		}

		/// <summary>
		/// プロパティ編集を使用可能にするかを得ます。
		/// </summary>
		/// <param name="propertyID">プロパティID</param>
		/// <returns>DbEntity.PropertyState の値</returns>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			// Only IDs the base leaves as None are resolved here. PaperModel stays None for
			// model-space faces, and HatchPitch and HatchWidth become read-only when the hatch
			// type is 0 or less.
			DbEntity.PropertyState state = base.GetPropertyState(propertyID);

			if (state == PropertyState.None)
			{
				if (propertyID == "Common.PaperModel")
				{
					if (this.PaperModel)
					{
						state = PropertyState.Normal;
					}
				}
				else if (propertyID == "Design.PenColor")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Design.PenWidth")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Design.PenPattern")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Design.HatchStyleType")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Design.HatchPitch")
				{
					if (this.HatchStyleType > 0)
					{
						state = PropertyState.Normal;
					}
					else
					{
						state = PropertyState.ReadOnly;
					}
				}
				else if (propertyID == "Design.HatchWidth")
				{
					if (this.HatchStyleType > 0)
					{
						state = PropertyState.Normal;
					}
					else
					{
						state = PropertyState.ReadOnly;
					}
				}
				else if (propertyID == "Design.Paint")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Design.CGColor")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Shape.Length0")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Shape.Length1")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Shape.Length2")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Shape.Length3")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Display.HideLine0")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Display.HideLine1")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Display.HideLine2")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Display.HideLine3")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Geometry.BasePoint")
				{
					state = PropertyState.Normal;
				}
			}

			GC.KeepAlive(this);
			return state;
		}

		/// <summary>
		/// エンティティを描くために必要な範囲を返します。
		/// </summary>
		/// <param name="drawingSurface">描画レベル情報</param>
		/// <returns>要素を描くために必要な範囲</returns>
		public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
		{
			RectangleF range = this.primitive.GetDrawRange(drawingSurface);
			GC.KeepAlive(this);
			return range;
		}

		/// <summary>
		/// 描くための要素を作り返します。
		/// </summary>
		/// <param name="drawingSurface">描画レベル情報</param>
		/// <returns>描くための要素</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null) return null;

			Primitives.Primitive primitive = this.primitive;

			// Normally the stored primitive is drawn directly. When a mode needs changes, a clone
			// is altered instead so the entity's own primitive is never modified: comparison mode
			// turns an outline-only Border0 face into FillIN, and check mode sets the check pen
			// colour, reusing the comparison clone if there is one.
			bool comparisonDone = false;
			if(this.DrawingsComparison&&primitive.Paint==PaintFlags.Border0)
            {
                comparisonDone = true;
				primitive = primitive.Clone();
				primitive.Paint = PaintFlags.FillIN;
            }

			if (this.CheckMode)
			{
				if(!comparisonDone)
				   primitive = primitive.Clone();

				Color checkColor = this.GetDisplayCheckColor();
				primitive.SetPenColor(checkColor);
			}
			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			GC.KeepAlive(this);
			return drawEntity;
		}

		/// <summary>
		/// マグネットポイント
		/// </summary>
		/// <param name="drawingSurface">描画レベル情報</param>
		/// <returns>マグネットポイントを作り返す。</returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// For each corner index 0 to 3, registers the corner and the midpoint of the edge that
			// starts there. The four edges are then added as on-line snap targets, numbered as in
			// the OnLinePoint indexer.
			SearchPoints searchPoints = new SearchPoints();

			int index = 0;
			do
			{
				Math.Point p = this.get_PassPoint(index);
				searchPoints.AddPoint(PrmName.get_PassPoints(index), p, drawingSurface);

				Math.Point centerPoint = this.get_PassCenterPoint(index);
				searchPoints.AddPoint(PrmName.get_PassCenterPoints(index), centerPoint, drawingSurface);

				index ++;
			}
			while (index < 4);

			// 線
			{
				ValleLia.Primitives.Face primitive = this.primitive;
				searchPoints.AddOnLine(PrmName.get_OnLines(0), primitive.Point0, primitive.Point1, drawingSurface);
			}
			{
				ValleLia.Primitives.Face primitive = this.primitive;
				searchPoints.AddOnLine(PrmName.get_OnLines(1), primitive.Point1, primitive.Point2, drawingSurface);
			}
			{
				ValleLia.Primitives.Face primitive = this.primitive;
				searchPoints.AddOnLine(PrmName.get_OnLines(2), primitive.Point2, primitive.Point3, drawingSurface);
			}
			{
				ValleLia.Primitives.Face primitive = this.primitive;
				searchPoints.AddOnLine(PrmName.get_OnLines(3), primitive.Point3, primitive.Point0, drawingSurface);
			}

			GC.KeepAlive(this);
			return searchPoints;
		}

		/// <summary>
		/// 編集器を作り返す。
		/// </summary>
		/// <param name="drawingSurface">描画レベル情報</param>
		/// <returns>編集器</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();

			int index = 0;
			do
			{
				// The same corner is passed both as the tracker's part point and as its position.
				Math.Point p = this.get_PassPoint(index);
				Math.Point partPoint = this.get_PassPoint(index);
				Tracker partPointTracker = this.CreateModifyPointTracker(drawingSurface, PrmName.get_PassPoints(index), partPoint, p);
				trackers.Add(partPointTracker);

				index ++;
			}
			while (index < 4);

			// 回転
			{
				// Rotate and move trackers are placed at the base point after the four corner
				// trackers.
				Math.Point p = this.BasePoint;
				Tracker rotateTracker = this.CreateRotateTracker(drawingSurface, p, 90);
				trackers.Add(rotateTracker);
			}

			// 移動
			{
				Math.Point p = this.BasePoint;
				Tracker moveTracker = this.CreateMoveTracker(drawingSurface, p);
				trackers.Add(moveTracker);
			}

			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>
		/// 陰線消去用の面を作り返す。
		/// </summary>
		/// <param name="drawingSurface">描画レベル情報</param>
		/// <param name="gap">隠し面の膨らまし具合。マイナス値は認められない</param>
		/// <returns>陰線消去用の面。対象外ならば、null。</returns>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// Returns null when the base declines; otherwise the primitive adds its own items to
			// the hidden-line surface.
			HiddenEntity HiddenSurface = this.CreateBasicHiddenEntity(drawingSurface, gap);
			if (HiddenSurface == null) return null;

			this.primitive.AddHiddenItemsToHiddenEntity(HiddenSurface, drawingSurface);
			GC.KeepAlive(this);

			return HiddenSurface;
		}


		/// <summary>
		/// シェーディング用の要素を作り返す。
		/// </summary>
		/// <param name="shadingDocument">シェーディングドキュメント</param>
		/// <returns>シェーディング用の要素。対象外ならば、null。</returns>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity shadingEntity = this.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null) return null;

			if (this.CheckMode)
			{
				// In check mode a clone gets the check colour as its shading colour, leaving the
				// stored CGColor untouched.
				Primitives.Primitive checkPrimitive = this.primitive.Clone();
				Color checkColor = this.GetDisplayCheckColor();
				checkPrimitive.SetCGColor(checkColor);
				checkPrimitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			else
			{
				this.primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			GC.KeepAlive(this);

			return shadingEntity;
		}

		/// <summary>
		/// モデル空間の検索範囲を返します。
		/// </summary>
		/// <returns>検索範囲</returns>
		public override Box GetBoundingBox()
		{
			Box box = this.primitive.GetBoundingBox();
			GC.KeepAlive(this);
			return box;
		}

		/// <summary>
		/// ビューポートのクリップ領域と姿を検査する。
		/// </summary>
		/// <param name="clipBox">クリップ領域</param>
		/// <returns>true=交差しているかクリップ領域の内側にある, false=交差していなくクリップ領域の外側にある</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			ValleLia.Primitives.Face primitive = this.primitive;
			// The four corners are tested together as one quadrilateral against the clip box.
			bool intersects = clipBox.Intersects(primitive.Point0, primitive.Point1, primitive.Point2, primitive.Point3);
			GC.KeepAlive(this);
			return intersects;
		}

		/// <summary>
		/// 比較する要素を確保する位置と実質が一致するか判定します。
		/// </summary>
		/// <param name="entity">比較する要素</param>
		/// <returns>true=近い位置にある、false=近い位置にない</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShape(Entity entity)
		{
			// Only another Face can match. An external entity is compared through a clone of its
			// primitive shifted by its ExternalBasePoint, so the stored primitives are not moved;
			// the nearness tolerance is 0.001.
			Face other = entity as Face;
			if (other == null) return false;

			ValleLia.Primitives.Face thisPrimitive = this.primitive;
			ValleLia.Primitives.Face otherPrimitive = other.primitive;
			if (this.IsExternal)
			{
				ValleLia.Primitives.Primitive copyPrimitive = (ValleLia.Primitives.Primitive)thisPrimitive.Clone();
				Math.Point offset = this.ExternalBasePoint;
				copyPrimitive.Move(offset);
				thisPrimitive = (ValleLia.Primitives.Face)copyPrimitive;
			}
			if (other.IsExternal)
			{
				ValleLia.Primitives.Primitive copyPrimitive = (ValleLia.Primitives.Primitive)otherPrimitive.Clone();
				Math.Point offset = other.ExternalBasePoint;
				copyPrimitive.Move(offset);
				otherPrimitive = (ValleLia.Primitives.Face)copyPrimitive;
			}

			if (!thisPrimitive.IsNear(otherPrimitive, 0.001))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 移動します。
		/// </summary>
		/// <param name="arg">移動引数</param>
		public virtual void Move(MoveArg arg)
		{
			Backup();
			this.primitive.Move(arg.MoveVector);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 回転する。
		/// </summary>
		/// <param name="arg">回転引数</param>
		public virtual void Rotate(RotateArg arg)
		{
			Backup();

			// Rotates about arg.BasePoint by shifting it to the origin, applying the matrix and
			// shifting back. For example, with base (1,0), corner (2,0) and a quarter-turn
			// counter-clockwise matrix: (2,0) becomes (1,0), then (0,1), then (1,1).
			Math.Point offset = -arg.BasePoint;
			this.primitive.Move(offset);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 拡大縮小する。
		/// </summary>
		/// <param name="arg">拡大縮小引数</param>
		public virtual void Scale(ScaleArg arg)
		{
			Backup();

			// 基準点を原点に持ってきてから拡大縮小する
			Math.Point offset = -arg.BasePoint;
			// For example, with base (2,2), corner (3,2) and a factor of 2: (3,2) becomes (1,0),
			// then (2,0), then (4,2), so the base point stays fixed.
			this.primitive.Move(offset);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// x、y 軸の鏡像変換を行います。
		/// </summary>
		/// <param name="arg">鏡像引数</param>
		public virtual void Reverse(ReverseArg arg)
		{
			Backup();

			Math.Point offset = -arg.BasePoint;
			// Mirrors about the base point using the same shift, transform and shift-back pattern;
			// the three axis flags go straight to the primitive.
			this.primitive.Move(offset);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 長さ・角度計測用要素から始点と終点間必要な移動情報を作ります。
		/// </summary>
		/// <param name="arg">長さ計測用引数</param>
		/// <returns>１つ以上移動すべきならば true, 移動しないならば false</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// 始点と終点が同じならば何もしない
			if (arg.BasePointName != arg.MovePointName)
			{
				// 始点と終点がともに部分点
				if (arg.BasePointName.StartsWith("PassPoint") && arg.MovePointName.StartsWith("PassPoint"))
				{
					// Only two distinct PassPoint names are handled; anything else returns false
					// with no backup. Both points are fetched as text through GetParameter and
					// parsed back, so they use the same index rules as parameter access.
					Backup();

					string parameter = null;

					// パラメータリンク元点を得る
					if (! this.GetParameter(arg.BasePointName, ref parameter))
					{
						GC.KeepAlive(this);
						return false;
					}

					Math.Point basePoint = Math.Point.Parse(parameter);

					// パラメータリンク先点を得る
					if (! this.GetParameter(arg.MovePointName, ref parameter))
					{
						GC.KeepAlive(this);
						return false;
					}

					Math.Point movePoint = Math.Point.Parse(parameter);

					Math.Point globalBasePoint = basePoint;
					Math.Point globalMovePoint = movePoint;
					Math.Point normal;
					Math.Point globalMoveEndPoint;

					// 長さがゼロならば、何もしない
					Math.Point diff = movePoint - basePoint;
					double length = diff.Length();
					// If the base and moved points coincide, the geometry is left unchanged but
					// true is still returned.
					if (! Calc.IsNearZero(length))
					{
						// normal becomes the point at AfterRate of the way from the base point to
						// the moved point. For example, with base (0,0), moved point (10,0) and
						// AfterRate 0.6: length is 4 and normal is (10,0) minus 4 times (1,0),
						// which is (6,0).
						length = (1 - arg.AfterRate) * length;
						// 移動後長さぶん移動元平面内に近づける
						diff = movePoint - basePoint;
						normal = diff.UnitVector();
						normal *= length;
						normal = movePoint - normal;

						// The line from the current moved point to that point shifted by
						// arg.Vector is passed, with normal, to Math.Line.Project, and the result
						// becomes the corner's new position.
						globalMoveEndPoint = movePoint + (arg.Vector);

						// globalMovePoint を移動元平面に移動先点情報から平行に移動する
						movePoint = Math.Line.Project(globalMovePoint, globalMoveEndPoint, normal);

						// 移動すべき面の部分点を移動する
						int moveIndex = StringConvert.GetParameterParenthesisToInt(arg.MovePointName, 0);
						// Only the corner named by MovePointName is written; the base corner stays
						// where it is.
						if (moveIndex == 1)
						{
							this.primitive.Point1 = movePoint;
						}
						else if (moveIndex == 2)
						{
							this.primitive.Point2 = movePoint;
						}
						else if (moveIndex == 3)
						{
							this.primitive.Point3 = movePoint;
						}
						else if (moveIndex == 0)
						{
							this.primitive.Point0 = movePoint;
						}
					}

					return true;
				}
			}

			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 形を作ります。
		/// </summary>
		/// <returns>形</returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitiveList = new PrimitiveList();

			// The list holds a clone, so callers can change it without affecting this face.
			primitiveList.Add(this.primitive.Clone());

			GC.KeepAlive(this);
			return primitiveList;
		}

		/// <summary>
		/// 編集点を変更ます。
		/// </summary>
		/// <param name="arg">編集点引数</param>
		public virtual void ModifyPoint(ModifyPointArg arg)
		{
			// The backup is taken before the name check, so names that are not PassPoint still
			// take a backup but move nothing. Indices outside 0 to 3 also move nothing, unlike
			// get_PassPoint, which maps them to corner 0.
			Backup();
			int index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);

			// 部分点を含む
			if (arg.Name.StartsWith("PassPoint"))
			{
				if (index == 1)
				{
					this.primitive.Point1 += (arg.Vector);
				}
				else if (index == 2)
				{
					this.primitive.Point2 += (arg.Vector);
				}
				else if (index == 3)
				{
					this.primitive.Point3 += (arg.Vector);
				}
				else if (index == 0)
				{
					this.primitive.Point0 += (arg.Vector);
				}

			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// オブジェクトハイライト用のフラグを得たり、設定したりします。
		/// </summary>
		public virtual ushort PrimitiveHL_Flags
		{
			get
			{
				ushort HL_Flags = this.primitive.HL_Flags;
				GC.KeepAlive(this);
				return HL_Flags;
			}
			set
			{
				// Unchanged flags take no backup.
				if (this.PrimitiveHL_Flags != value)
				{
					Backup();
					this.primitive.HL_Flags = value;
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// シェーディングの計算優先順を得たり、設定したりします。
		/// </summary>
		public virtual ShadingSettings.AlphaTypes ShadingAlphaType
		{
			get
			{
				ShadingSettings.AlphaTypes alphaType = this.primitive.ShadingAlphaType;
				GC.KeepAlive(this);
				return alphaType;
			}
			set
			{
				// Unchanged alpha types take no backup.
				if (this.primitive.ShadingAlphaType != value)
				{
					Backup();
					this.primitive.ShadingAlphaType = value;
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 伸縮します。
		/// </summary>
		/// <param name="arg">伸縮引数</param>
		public virtual void Stretch(StretchArg arg)
		{
			// 稜線点セットを得ます
			PointArray edgePoints = this.GetFaceEdgePoints();

			// 各稜線点が選択範囲内に入っているか
			bool[] cornerFlag;
			// The flags come back per corner in the order GetFaceEdgePoints added them. The backup
			// and FaceStretch run only if at least one corner is inside the selection, so a range
			// that holds no corner leaves the face untouched.
			cornerFlag = arg.SelectRange.GetIndexOfInsideEdgePoints(edgePoints);

			// 四角形を伸縮する方式を得ます
			Int32Collection stretchType = this.GetStretchType(cornerFlag);

			// 要素を伸縮します
			if (stretchType.Count > 0)
			{
				Backup();

				this.FaceStretch(arg, stretchType);
			}
		}
	}
}
