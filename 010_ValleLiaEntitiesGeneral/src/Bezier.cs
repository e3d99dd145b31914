/*
 * Wraps a Bezier primitive as a drawing-database entity. Nearly every property reads or writes the
 * private primitive, and each setter compares the new value first, calling Backup only when the
 * value differs. GetParameter and SetParameter route string names to those same properties, which
 * is how the measuring, relinking and tracker code address points as StartPoint, PassPoint(n) and
 * EndPoint. Geometric edits such as Move, Rotate, Scale, Reverse, ModifyPoint and MeasureMove call
 * Backup before changing points. The search-point and tracker builders treat the point list in
 * groups of three: indices 1 and 2 of each group are drawn as red control points, and indices 3, 6
 * and so on as anchors.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General;

/// <summary>
/// ベジエ曲線
/// </summary>
[Serializable]
public class Bezier : CommonEntity, IMove, IRotate, IScale, IReverse,
	ICreatePrimitiveList, IMeasure, IModifyPoint, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType
{
	/// <summary>
	/// Holds all geometry and style state. Every property, transform and output builder below reads
	/// or writes this instance, and Copy fills it from the source entity's primitive through
	/// primitive.Copy, so the field keeps pointing at its own object.
	/// </summary>
	private Primitives.Bezier primitive;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Bezier()
	{
		// Created in the constructor, so the field is not null for instances made this way; Clone
		// relies on this before it calls Copy.
		primitive = new();
	}

	/// <summary>
	/// 印刷用かどうか
	/// </summary>
	public bool PaperModel
	{
		get
		{
			// Paper mode is simply the inverse of the inherited IsModel flag.
			return (IsModel == false);
		}
		set
		{
			if (PaperModel != value)
			{
				// Backup is called once, before any point is rewritten, so it comes ahead of the
				// whole conversion.
				Backup();

				if (value == true)
				{
					var drawingSurface = OwnerDrawingSurface;
					if (drawingSurface != null)
					{
						// Model to paper: each point is transformed by the surface matrix, then
						// scaled, then offset, in that order. For example, with an identity
						// matrix, scale 2 and offset (10,0), the point (1,1) becomes (12,2). With
						// no drawing surface the points stay unchanged, but LayoutID is still set.
						int count = primitive.Points.Count;
						for (int i = 0; i < count; i++)
						{
							primitive.Points[i] = primitive.Points[i] * drawingSurface.TransformMatrix;	// [10.0] 対応
							primitive.Points[i] = primitive.Points[i] * drawingSurface.TransformScale;
							primitive.Points[i] = primitive.Points[i] + drawingSurface.TransformOffset;
						}
					}

					// 印刷用へ
					this.LayoutID = CurrentLayoutID;
				}
				else
				{
					// With no current viewport nothing changes in this branch: the points,
					// LayoutID and ViewportName are all kept, although Backup has already run.
					var viewport = CurrentViewport;
					if (viewport != null)
					{
						// Paper to model applies the opposite kind of steps in reverse order:
						// subtract the offset, apply the reverse matrix, then divide by the
						// viewport scale. For example, with offset (10,0), an identity matrix and
						// scale 2, the point (12,2) maps to (1,1).
						int count = primitive.Points.Count;
						for (int i = 0; i < count; i++)
						{
							primitive.Points[i] = primitive.Points[i] - viewport.TransformOffset;
							primitive.Points[i] = primitive.Points[i] * viewport.TransformReverseMatrix;	// [10.0] 対応
							primitive.Points[i] = primitive.Points[i] * (1 / viewport.Scale);
						}

						// モデルへ
						this.LayoutID = 0;
						// The viewport name is stored with the model-space entity;
						// IsNearShapeForOverlapEntity compares it before testing any geometry.
						this.ViewportName = viewport.Name;
					}
				}
			}
		}
	}

	/// <summary>
	/// ペン色
	/// </summary>
	public override short PenColor
	{
		get
		{
			return primitive.PenColor;
		}
		set
		{
			// Compare-then-Backup pattern used by the setters in this class: an equal value
			// returns without calling Backup.
			if (primitive.PenColor != value)
			{
				Backup();

				primitive.PenColor = value;
			}
		}
	}

	/// <summary>
	/// ペン幅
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
	/// ペンパターン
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
	/// ハッチスタイル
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

				// ハッチピッチを取得する
				primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);

				// GC.KeepAlive keeps this entity reachable until this point, after the call into
				// the application-wide hatch table; most members end with the same call.
				GC.KeepAlive(this);
			}
		}
	}

	/// <summary>
	/// ハッチスタイルタイプ
	/// </summary>
	public override short HatchStyleType
	{
		get
		{
			var res = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);

			GC.KeepAlive(this);
			return res;
		}
		set
		{
			// The setter combines the requested style type with the current effective pitch to
			// find the nearest concrete style ID, so the stored value is an ID and not the type.
			// If that ID equals the current one, nothing is backed up.
			short ID = Application.HatchStyles.GetNearID(value, HatchPitch);
			if (primitive.HatchStyle != ID)
			{
				Backup();

				primitive.HatchStyle = ID;

				var pri = primitive;
				short HatchStyle = pri.HatchStyle;
				// A pitch below 0.1 counts as unset. Only in that case, and only for a positive
				// style, is the pitch refilled from the style table.
				if (HatchStyle > 0 && pri.HatchPitch < 0.1f)		// [6.0.2]ハッチピッチに正しい値が入っていない場合は、ハッチスタイルから情報を取る
				{
					pri.HatchPitch = Application.HatchStyles.GetHatchPitch(HatchStyle);
				}

				GC.KeepAlive(this);
			}
		}
	}

	/// <summary>
	/// ハッチピッチ
	/// </summary>
	public override float HatchPitch
	{
		get
		{
			float res;
			var pri = primitive;
			res = pri.HatchPitch;
			// When the stored pitch is below 0.1 the getter falls back to the style's table pitch;
			// for example, a stored 0 returns the table pitch of the current style.
			if (res < 0.1f)
			{
				short HatchStyle = pri.HatchStyle;
				res = Application.HatchStyles.GetHatchPitch(HatchStyle);
			}

			GC.KeepAlive(this);
			return res;
		}
		set
		{
			// Values under 0.1 are ignored, which matches the getter's unset threshold. After the
			// pitch is stored, the style ID is derived again from the current type and the new
			// pitch, so the pitch and the style stay paired.
			if (primitive.HatchPitch != value && value >= 0.1f)
			{
				Backup();

				primitive.HatchPitch = value;
				primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
				GC.KeepAlive(this);
			}
		}
	}

	/// <summary>
	/// ハッチ細線
	/// </summary>
	public override short HatchWidth
	{
		get
		{
			short res = primitive.HatchWidth;		// [ 0.9.9]
			// A stored width of 0 reads as 1, and the setter drops 0, so callers never see a width
			// of 0.
			return (short)((res == 0) ? 1 : res);
		}
		set
		{
			if (primitive.HatchWidth != value)
			{
				// Zero is dropped without calling Backup.
				if (value != 0)
				{
					Backup();

					primitive.HatchWidth = value;
				}
			}
		}
	}

	/// <summary>
	/// 描画フラグ
	/// </summary>
	public override PaintFlags Paint
	{
		get
		{
			var res = primitive.Paint;
			GC.KeepAlive(this);
			return res;
		}
		set
		{
			if (primitive.Paint == value)
			{
				GC.KeepAlive(this);
				return;
			}

			Backup();

			primitive.Paint = value;
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// 常に解析描画するかどうか
	/// </summary>
	public override bool AlwaysPaint
	{
		get
		{
			var res = primitive.AlwaysPaint;
			GC.KeepAlive(this);
			return res;
		}
		set
		{
			if (primitive.AlwaysPaint == value)
			{
				GC.KeepAlive(this);
				return;
			}

			Backup();

			primitive.AlwaysPaint = value;
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// 陰影色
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
	/// 下絵基準かどうか
	/// </summary>
	public override bool UsedBaseFloor
	{
		get
		{
			// Read-only, and equal to IsModel, which is the inverse of PaperModel.
			return IsModel;
		}
	}

	/// <summary>
	/// 閉じた図形かどうか
	/// </summary>
	public bool Closed
	{
		get
		{
			return primitive.Closed;
		}
		set
		{
			if (primitive.Closed != value)
			{
				Backup();

				primitive.Closed = value;
			}
		}
	}

	/// <summary>
	/// ポイント数
	/// </summary>
	public int Count
	{
		get
		{
			int res = primitive.Points.Count;
			GC.KeepAlive(this);
			return res;
		}
	}

	/// <summary>
	/// 寝ているかどうか
	/// </summary>
	public bool Flat
	{
		get
		{
			// True when IsCoplanar reports that all points lie in one plane.
			bool res = primitive.Points.IsCoplanar();
			GC.KeepAlive(this);
			return res;
		}
	}

	/// <summary>
	/// 長さ
	/// </summary>
	public double Length
	{
		get
		{
			double length = primitive.Length;
			GC.KeepAlive(this);
			return length;
		}
	}

	/// <summary>
	/// ポイント
	/// </summary>
	public PointArray Points
	{
		get
		{
			var res = primitive.Points;
			GC.KeepAlive(this);
			return res;
		}
	}

	/// <summary>
	/// 始点座標
	/// </summary>
	public Math.Point StartPoint
	{
		get
		{
			Math.Point res;
			// An empty point list reads as Math.Point.Empty instead of throwing, and the setter
			// ignores assignments when there are no points.
			if (primitive.Points.Count > 0)
			{
				res = primitive.Points[0];
			}
			else
			{
				res = Math.Point.Empty;
			}

			GC.KeepAlive(this);
			return res;
		}
		set
		{
			if (primitive.Points.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			if (primitive.Points[0] == value)
			{
				GC.KeepAlive(this);
				return;
			}

			Backup();

			primitive.Points[0] = value;
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// 終点座標
	/// </summary>
	public Math.Point EndPoint
	{
		get
		{
			Math.Point res;
			if (primitive.Points.Count > 0)
			{
				int lastIndex = primitive.Points.Count - 1;
				res = primitive.Points[lastIndex];
			}
			else
			{
				res = Math.Point.Empty;
			}

			GC.KeepAlive(this);
			return res;
		}
		set
		{
			if (primitive.Points.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			int index = primitive.Points.Count - 1;
			if (primitive.Points[index] == value)
			{
				GC.KeepAlive(this);
				return;
			}

			Backup();

			int lastIndex = primitive.Points.Count - 1;
			primitive.Points[lastIndex] = value;
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// 基点座標取得
	/// </summary>
	public override Math.Point BasePoint
	{
		get
		{
			Math.Point res = primitive.CenterPoint;
			GC.KeepAlive(this);
			return res;
		}
		set
		{
			// BasePoint is the primitive's center point, so assigning it moves the whole curve by
			// the difference. For example, setting a center at (5,5) to (8,5) moves every point by
			// (3,0). Nothing is stored separately, so the next read is computed again from the
			// moved points.
			if (BasePoint == value)
			{
				GC.KeepAlive(this);
				return;
			}

			Backup();

			var vector = value - BasePoint;
			primitive.Move(vector);
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// 通過点
	/// </summary>
	/// <param name="index">インデックス</param>
	/// <returns>ポイント</returns>
	[System.Runtime.CompilerServices.IndexerName("PassPoint")]
	public Math.Point this[int index]
	{
		// Exposed under the name PassPoint. Out-of-range reads return Math.Point.Empty and
		// out-of-range writes are ignored, which keeps MeasureMove and GetParameter from throwing
		// when a name parses to a bad index.
		get
		{
			if (primitive.Points.Count > index && index >= 0)
			{
				Math.Point res = primitive.Points[index];
				GC.KeepAlive(this);
				return res;
			}

			Math.Point a = Math.Point.Empty;
			GC.KeepAlive(this);
			return a;
		}
		set
		{
			if (primitive.Points.Count <= index || index < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			if (primitive.Points[index] == value)
			{
				GC.KeepAlive(this);
				return;
			}

			Backup();

			primitive.Points[index] = value;
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// 計測線長変更
	/// </summary>
	/// <param name="arg">引数</param>
	public virtual bool MeasureMove(MeasureArg arg)
	{
		// When the base and move names are the same, the method returns false before Backup and
		// nothing changes.
		if (arg.BasePointName == arg.MovePointName)
		{
			GC.KeepAlive(this);
			return false;
		}

		Backup();

		// The index is parsed from a name such as PassPoint(n), and EndPoint is mapped to Count-1.
		// A negative result sends control to the named-point branches further down.
		int basePointIndex = StringConvert.GetParameterParenthesisToInt(arg.BasePointName, 0);
		if (arg.BasePointName == "EndPoint")
		{
			basePointIndex = Count - 1;
		}
		if (basePointIndex >= 0)
		{
			var basepoint = this[basePointIndex];

			int movePointIndex = StringConvert.GetParameterParenthesisToInt(arg.MovePointName, 0);
			if (arg.MovePointName == "EndPoint")
			{
				movePointIndex = Count - 1;
			}
			if (movePointIndex >= 0)
			{
				// Only points strictly after the base, up to and including the move point, are
				// adjusted. Base 1 with move 4 rescales indices 2 to 4; base 4 with move 1
				// rescales indices 1 to 3. Equal indices under different names fall through and
				// return false after Backup has run.
				if (basePointIndex < movePointIndex)
				{
					MeasureMove(arg, basepoint, basePointIndex + 1, movePointIndex);
					return true;
				}
				else if (basePointIndex > movePointIndex)
				{
					MeasureMove(arg, basepoint, movePointIndex, basePointIndex - 1);
					return true;
				}
			}
			else if (arg.MovePointName == "StartPoint")
			{
				// A StartPoint target adjusts every point before the base, an EndPoint target
				// every point after it, and a BasePoint target all points.
				MeasureMove(arg, basepoint, 0, basePointIndex - 1);
				return true;
			}
			else if (arg.MovePointName == "EndPoint")
			{
				MeasureMove(arg, basepoint, basePointIndex + 1, Count - 1);
				return true;
			}
			else if (arg.MovePointName == "BasePoint")
			{
				MeasureMove(arg, basepoint, 0, Count - 1);
				return true;
			}
		}

		else if (arg.BasePointName == "StartPoint")
		{
			// With StartPoint as the base, the index from the move name is the last point
			// adjusted, starting from index 1. A negative index means all points after the start.
			basePointIndex = StringConvert.GetParameterParenthesisToInt(arg.MovePointName, 0);
			if (basePointIndex < 0)
			{
				basePointIndex = Count - 1;
			}

			var basepoint = StartPoint;
			MeasureMove(arg, basepoint, 1, basePointIndex);
			return true;
		}

		else if (arg.BasePointName == "EndPoint")
		{
			// With EndPoint as the base, points from the move index up to the one before the end
			// are adjusted; a negative index starts from 0.
			basePointIndex = StringConvert.GetParameterParenthesisToInt(arg.MovePointName, 0);
			if (basePointIndex < 0)
			{
				basePointIndex = 0;
			}

			var basepoint = EndPoint;
			MeasureMove(arg, basepoint, basePointIndex, Count - 2);
			return true;
		}

		else if (arg.BasePointName == "BasePoint")
		{
			// With the center point as the base, every point is rescaled relative to it.
			var basepoint = BasePoint;
			MeasureMove(arg, basepoint, 0, Count - 1);
			return true;
		}

		GC.KeepAlive(this);
		return false;
	}

	/// <summary>
	/// 計測線長変更
	/// </summary>
	/// <param name="arg">引数</param>
	private void MeasureMove(MeasureArg arg, Math.Point basePoint, int startCount, int maxCount)
	{
		// Each point from startCount to maxCount is pulled along its line from basePoint so that
		// its distance becomes AfterRate times the current distance. The result is then passed to
		// Math.Line.Project together with the line from the point along arg.Vector. For example,
		// base (0,0), point (10,0) and AfterRate 0.5 give a length of 5 and a crossPoint of (5,0).
		Math.Point crossPoint = new();

		for (int i = startCount; i <= maxCount; i++)
		{
			var offset = this[i] - basePoint;

			double length = offset.Length();
			// A point lying on the base has no direction to scale along, so it is skipped instead
			// of producing a zero-length unit vector.
			if (Calc.IsNearZero(length))
			{
				// ほぼ0のときは何もしない
				continue;
			}

			length = (1 - arg.AfterRate) * length;
			var unitVector = (this[i] - basePoint).UnitVector();
			unitVector *= length;
			crossPoint = this[i] - unitVector;

			var defPoint = this[i] + arg.Vector;
			var pp = Math.Line.Project(this[i], defPoint, crossPoint);
			// Writes go through the indexer, so out-of-range indices are ignored, and every
			// changed point triggers its own Backup.
			this[i] = pp;
		}

		GC.KeepAlive(this);
	}

	/// <summary>
	/// 範囲削除及び範囲切断
	/// </summary>
	/// <param name="entities">元ベジェのリスト</param>
	private void DeleteRangeChangeLinkedItem(List<Bezier> entities)
	{
		// Relinks parameter links after a cut. For each linked parameter of this entity whose
		// value parses as a point, every new piece is searched for a named point within 0.0001 of
		// it. The first match in a piece re-targets the link to that piece and point name through
		// ChangeLinkedItem, so each piece gets at most one call per parameter.
		string? text = null;			// [9.1] ヌル配慮

		// リンク付きのものを取得する
		List<uint> idArray = new();
		// idArray and prmArray are filled in parallel, and the loop indexes prmArray by the count
		// of idArray.
		StringCollection prmArray = new();
		GetLinkedItemParameters(idArray, prmArray);
		int count1 = idArray.Count;
		for (int j = 0; j < count1; j++)
		{
			string prmName = prmArray[j];
			if (string.IsNullOrEmpty(prmName) == false)
			{
				text = null;
				if (GetParameter(prmName, ref text))
				{
					Math.Point basepoint = Math.Point.Parse(text);

					int c = entities.Count;
					for (int i = 0; i < c; i++)
					{
						var ent = entities[i];
						StringCollection prmnames = new();
						prmnames.Add("StartPoint");
						// The candidate names are StartPoint, PassPoint(1) to PassPoint(Count-2)
						// of this entity, and EndPoint. Any name a piece cannot answer is skipped
						// by the GetParameter check.
						int passIndex = 1;
						while (passIndex < Count - 1)
						{
							prmnames.Add(PrmName.get_PassPoints(passIndex));
							passIndex++;
						}
						prmnames.Add("EndPoint");
						foreach (var lineName in prmnames)
						{
							bool hasParameter = ent.GetParameter(lineName, ref text);
							if (hasParameter == false)
							{
								continue;
							}

							Math.Point entbase = Math.Point.Parse(text);
							{
								if (basepoint.IsNear(entbase, 0.0001) == true)
								{
									ChangeLinkedItem(prmName, ent.ID, lineName);
									break;
								}
							}
						}
					}
				}
			}
		}

		GC.KeepAlive(this);
	}


	/// <summary>
	/// 図形を切断する
	/// </summary>
	/// <param name="range">矩形</param>
	/// <param name="inside">矩形の内側</param>
	private bool DeleteRangeCutEntity(Math.Rectangle range, bool inside)
	{
		// Acts only when the bounding box is reported allin for the range and the crossing test on
		// the points also reports allin, and returns true only in that case. Consecutive pairs in
		// the intersection list are kept or dropped by comparing their midpoint's inside flag with
		// the requested side. Kept runs become new open Bezier entities.
		Bezier? bezier = null;
		Box box = GetBoundingBox();
		Math.Rectangle.ContainsRes boxState = range.Contains3D(box);
		PointArray points = Points.Clone();
		// A closed curve gets its first point appended, so the closing segment is tested as well.
		if (Closed)
		{
			Math.Point closePoint = points[0];
			points.Add(closePoint);
		}
		if (boxState == Math.Rectangle.ContainsRes.allin)
		{
			PointArray intersectArry = new();
			Math.Rectangle.ContainsRes crossState = range.Intersect3D(points, intersectArry);
			if (crossState == Math.Rectangle.ContainsRes.allin)
			{
				// 切断分離する
				List<Bezier> entities = new();

				// 分離する図形
				bezier = null;

				for (int j = 1; j < intersectArry.Count; j++)
				{
					Math.Point point1 = intersectArry[j - 1];
					Math.Point point2 = intersectArry[j];
					// The midpoint of each segment is projected onto the range plane and expressed
					// in plane coordinates, together with corners 0 and 2 of the range, so the
					// inside test works in two dimensions.
					Matrix matrixPlane = Matrix.ToPlane(range.Normal, range.Vector);
					Math.Point pp = (point1 + point2) * 0.5f;
					Math.Point centerPoint2Plane = Plane.Project(range.Center, range.Normal, pp) * matrixPlane;
					Math.Point minPoint = range.get_Edge(0) * matrixPlane;
					Math.Point maxPoint = range.get_Edge(2) * matrixPlane;
					double minPointX = minPoint.X;
					double minPointY = minPoint.Y;
					double maxPointX = maxPoint.X;
					double maxPointY = maxPoint.Y;

					int wantInside = inside ? 1 : 0;
					int midInside;
					if (minPointX > centerPoint2Plane.X &&
						minPointY > centerPoint2Plane.Y &&
						maxPointX < centerPoint2Plane.X &&
						maxPointY < centerPoint2Plane.Y)
					{
						midInside = 1;
					}
					else
					{
						midInside = 0;
					}

					// i)線分の中点から矩形のXY平面へ垂線をおろして、その点が矩形の内側にあるかを判定する(XY平面での判定)
					//   IntersectsInterval3Dで座標生成したとき、XY平面で内側に発生した座標点が切断するかを判定するため
					// ii)vecの外側の場合のみ切る設定の場合(inside=flase)、矩形の線分が(i)の条件を満たすとき切る 
					// iii)vecの内側の場合のみ切る設定の場合(inside=true)、矩形の線分が(i)の条件を満たさないとき切る
					// 上記のif文の中がiiとiiiの条件を判定
					if (wantInside != midInside)
					{
						// A new piece starts when there is none yet, or when the last kept point
						// is not the start of this segment because a dropped segment broke the
						// run. The piece copies this entity's settings but starts open and empty.
						if (bezier == null || bezier.Count == 0 || bezier.Points[bezier.Count - 1] != point1)
						{
							// 新規
							bezier = (Bezier)CreateEntity(typeof(Bezier));
							bezier.Copy(this);
							bezier.Points.Clear();
							bezier.Closed = false;
							bezier.Add(point1);
							entities.Add(bezier);
						}

						// Prevents a duplicate point when point2 equals the last point of the run.
						if (bezier.Points[bezier.Count - 1] != point2)
						{
							bezier.Points.Add(point2);
						}
					}
				}

				// Links are moved onto the new pieces before the method reports success.
				DeleteRangeChangeLinkedItem(entities);

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// ポイント全削除
	/// </summary>
	public void ClearPoints()
	{
		// After clearing, StartPoint and EndPoint read as Math.Point.Empty, and CheckParameters
		// reports the curve as invalid.
		Backup();

		primitive.Points.Clear();

		GC.KeepAlive(this);
	}

	/// <summary>
	/// ポイント追加
	/// </summary>
	/// <param name="point">ポイント</param>
	public void Add(Math.Point point)
	{
		Backup();

		// Points are appended as given; nothing here keeps the three-per-segment grouping that the
		// tracker and search-point code index by.
		primitive.Points.Add(point);

		GC.KeepAlive(this);
	}

	/// <summary>
	/// 図形種別名
	/// </summary>
	public override string EntityType
	{
		get
		{
			return @"General.Bezier.Bezier";
		}
	}

	/// <summary>
	/// 複製
	/// </summary>
	/// <returns>クローンオブジェクト</returns>
	public override DbEntity Clone()
	{
		// Builds the clone with the plain constructor and then Copy, so both the base state and
		// the primitive come from this entity.
		Bezier bezier = new();
		bezier.Copy(this);

		return bezier;
	}

	/// <summary>
	/// 複写
	/// </summary>
	/// <param name="sourceEntity">複写元の図形</param>
	public override void Copy(DbEntity sourceEntity)
	{
		base.Copy(sourceEntity);

		// A source that is not a Bezier copies only the base part, and the primitive keeps its
		// current values.
		if (sourceEntity is Bezier sourceBezier)
		{
			primitive.Copy(sourceBezier.primitive);
		}

		GC.KeepAlive(this);
	}

	/// <summary>
	/// 読み込み
	/// </summary>
	/// <param name="reader">辞書リーダー</param>
	public override void Read(DictionaryReader reader)
	{
		base.Read(reader);

		primitive.Read(reader, "");

		GC.KeepAlive(this);
	}

	/// <summary>
	/// 書き出し
	/// </summary>
	/// <param name="writer">辞書ライター</param>
	public override void Write(DictionaryWriter writer)
	{
		base.Write(writer);

		primitive.Write(writer, "");

		GC.KeepAlive(this);
	}

	/// <summary>
	/// 文字列取得
	/// </summary>
	/// <param name="name">名前</param>
	/// <param name="value">文字列</param>
	/// <returns>変換できたかどうか</returns>
	public override bool GetParameter(string name, ref string value)
	{
		// Base parameters take priority. Otherwise the name is reduced to its bare parameter name,
		// so PassPoint(3) matches PassPoint and the index is then parsed from the full name.
		// CenterPoint and BasePoint both return the center.
		if (base.GetParameter(name, ref value))
		{
			return true;
		}

		string prmName = StringConvert.GetParameterName(name);
		if (prmName == "PenColor")
		{
			var v = this.PenColor;
			value = v.ToString();
		}
		else if (prmName == "PenWidth")
		{
			var v = this.PenWidth;
			value = v.ToString();
		}
		else if (prmName == "PenPattern")
		{
			var v = this.PenPattern;
			value = v.ToString();
		}
		else if (prmName == "HatchStyleType")
		{
			var v = this.HatchStyleType;
			value = v.ToString();
		}
		else if (prmName == "HatchPitch")
		{
			var v = this.HatchPitch;
			value = v.ToString();
		}
		else if (prmName == "HatchWidth")
		{
			var v = this.HatchWidth;
			value = v.ToString();
		}
		else if (prmName == "Paint")
		{
			// Paint is written as the enum name, so SetParameter's ToEnum can read it back.
			int v = (int)this.Paint;
			value = ((PaintFlags)v).ToString();
		}
		else if (prmName == "CGColor")
		{
			var v = this.CGColor;
			value = v.ToString();
		}
		else if (prmName == "PaperModel")
		{
			var v = this.PaperModel;
			value = v.ToString();
		}
		else if (prmName == "Closed")
		{
			var v = this.Closed;
			value = v.ToString();
		}
		else if (prmName == "Count")
		{
			var v = this.Count;
			value = v.ToString();
		}
		else if (prmName == "Length")
		{
			var v = this.Length;
			value = v.ToString();
		}
		else if (prmName == "Flat")
		{
			var v = this.Flat;
			value = v.ToString();
		}
		else if (prmName == "CenterPoint")
		{
			var v = this.BasePoint;
			value = v.ToString();
		}
		else if (prmName == "BasePoint")
		{
			var v = this.BasePoint;
			value = v.ToString();
		}
		else if (prmName == "StartPoint")
		{
			var v = this.StartPoint;
			value = v.ToString();
		}
		else if (prmName == "EndPoint")
		{
			var v = this.EndPoint;
			value = v.ToString();
		}
		else if (prmName == "PassPoint")
		{
			int index = StringConvert.GetParameterParenthesisToInt(name, 0);
			var v = this[index];
			value = v.ToString();
		}
		else
		{
			GC.KeepAlive(this);
			return false;
		}

		return true;
	}

	/// <summary>
	/// 文字列設定
	/// </summary>
	/// <param name="name">名前</param>
	/// <param name="value">文字列</param>
	/// <returns>変換できたかどうか</returns>
	public override bool SetParameter(string name, string value)
	{
		if (base.SetParameter(name, value))
		{
			return true;
		}

		// Unlike GetParameter, names are compared whole here. PassPoint(n), Count, Length and Flat
		// are not handled and return false.
		if (name == "PenColor")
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
			this.Paint = StringConvert.ToEnum<PaintFlags>(value);
		}
		else if (name == "CGColor")
		{
			CGColor = StringConvert.ToUInt32(value);
		}
		else if (name == "PaperModel")
		{
			PaperModel = StringConvert.ToBoolean(value);
		}
		else if (name == "Closed")
		{
			Closed = StringConvert.ToBoolean(value);
		}
		else if (name == "CenterPoint")
		{
			Math.Point point = Math.Point.Parse(value);
			this.BasePoint = point;
		}
		else if (name == "BasePoint")
		{
			Math.Point point = Math.Point.Parse(value);
			this.BasePoint = point;
		}
		else if (name == "StartPoint")
		{
			Math.Point point = Math.Point.Parse(value);
			this.StartPoint = point;
		}
		else if (name == "EndPoint")
		{
			Math.Point point = Math.Point.Parse(value);
			this.EndPoint = point;
		}
		else
		{
			GC.KeepAlive(this);
			return false;
		}

		return true;
	}

	/// <summary>
	/// 図形の整合性チェック
	/// </summary>
	/// <param name="errs">エラー</param>
	public override bool CheckParameters(StringCollection errs)
	{
		bool isValid = true;

		// The two checks run independently, so both messages can be added. When errs is null, only
		// the result is reported.
		if (this.Count <= 1)
		{
			isValid = false;
			if (errs != null)
			{
				errs.Add(@"通過する位置が2点以上指定されていません");
			}
		}
		if (this.Length <= 0.0)
		{
			isValid = false;
			if (errs != null)
			{
				errs.Add(@"長さに0以下の数値は指定できません");
			}
		}

		GC.KeepAlive(this);
		return isValid;
	}

	/// <summary>
	/// パラメータリンク用変数リスト取得
	/// </summary>
	public override StringCollection GetParameterNamesOfParameterLink()
	{
		// Lists the parameters offered for linking. It names CenterPoint, while GetPropertyIDs
		// lists BasePoint, StartPoint and EndPoint instead.
		StringCollection res = base.GetParameterNamesOfParameterLink();
		res.Add("Common.PaperModel");
		res.Add("Design.PenColor");
		res.Add("Design.PenWidth");
		res.Add("Design.PenPattern");
		res.Add("Design.HatchStyleType");
		res.Add("Design.HatchPitch");
		res.Add("Design.HatchWidth");
		res.Add("Design.Paint");
		res.Add("Design.CGColor");
		res.Add("Shape.Length");
		res.Add("Shape.Count");
		res.Add("Shape.Closed");
		res.Add("Shape.Flat");
		res.Add("Geometry.CenterPoint");

		GC.KeepAlive(this);
		return res;
	}

	/// <summary>
	/// パラメータ名取得
	/// </summary>
	public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
	{
		StringCollection res = base.GetPropertyIDs(arg);
		res.Add("Common.PaperModel");
		res.Add("Design.PenColor");
		res.Add("Design.PenWidth");
		res.Add("Design.PenPattern");
		res.Add("Design.HatchStyleType");
		res.Add("Design.HatchPitch");
		res.Add("Design.HatchWidth");
		res.Add("Design.Paint");
		res.Add("Design.CGColor");
		res.Add("Shape.Length");
		res.Add("Shape.Count");
		res.Add("Shape.Closed");
		res.Add("Shape.Flat");
		res.Add("Geometry.BasePoint");
		res.Add("Geometry.StartPoint");
		res.Add("Geometry.EndPoint");

		GC.KeepAlive(this);
		return res;
	}

	/// <summary>
	/// 図形描画データ作成
	/// </summary>
	/// <param name="drawingSurface">ドローイングサーフェス情報</param>
	public override DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface)
	{
		var drawEntity = CreateBasicDrawEntity(drawingSurface);
		if (drawEntity == null)
		{
			return null;
		}
		// In check mode a clone receives the check colour, so the stored pen colour is left
		// untouched.
		if (this.CheckMode == true)
		{
			var newPrimitive = primitive.Clone();

			var color = GetDisplayCheckColor();
			newPrimitive.SetPenColor(color);

			newPrimitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
		}
		else
		{
			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
		}

		GC.KeepAlive(this);
		return drawEntity;
	}

	/// <summary>
	/// 捕捉点リスト作成
	/// </summary>
	/// <param name="drawingSurface">ドローイングサーフェス情報</param>
	public override SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
	{
		SearchPoints array = new();

		if (this.Count > 0)
		{
			// Snap points are the start, every third point (3, 6, ...) before the last, and the
			// end, unless the curve is closed with a count not of the form 3k+1. For example, an
			// open curve with a count of 7 snaps at 0, 3 and 6. Each segment from GetBezierList
			// adds an on-line snap named by its index.
			Math.Point defPoint45 = StartPoint;
			array.AddPoint(@"StartPoint", defPoint45, drawingSurface);
			for (int k = 3; k < Count - 1; k += 3)
			{
				Math.Point defPoint46 = this[k];
				array.AddPoint(PrmName.get_PassPoints(k), defPoint46, drawingSurface);
			}
			if ((Closed == false) || (Count - 1) % 3 == 0)
			{
				Math.Point endPoint = EndPoint;
				array.AddPoint(@"EndPoint", endPoint, drawingSurface);
			}

			var bezierList = primitive.GetBezierList();
			for (int index = 0; index < bezierList.Count; index++)
			{
				Math.Bezier bezier = bezierList[index];
				array.AddOnLine(PrmName.get_OnLines(index), bezier, drawingSurface);
			}
		}

		GC.KeepAlive(this);
		return array;
	}

	/// <summary>
	/// トラッカ作成
	/// </summary>
	/// <param name="drawingSurface">ドローイングサーフェス情報</param>
	public override Trackers CreateTrackers(ValleLia.Drawing.IDrawingSurface drawingSurface)
	{
		Trackers array = new();

		Math.Point startPoint = StartPoint;
		{
			Math.Point defPoint35 = StartPoint;

			var pp2 = CreateModifyPointTracker(drawingSurface, @"StartPoint", defPoint35, startPoint);
			array.Add(pp2);
		}
		// Indices 1, 4, 7 and 2, 5, 8 are control points with red trackers in Start mode, and
		// indices 3, 6, ... get plain offset trackers. For example, a count of 7 gives controls 1,
		// 2, 4 and 5 and anchor 3, with the start at 0 and the end at 6 handled separately.
		for (int index = 1; index < Count - 1; index += 3)
		{
			Math.Point defPoint36 = this[index];
			Math.Point pointArray2 = this[index];

			string displayName = @"制御点({0})";
			Tracker tracker2 = CreateModifyOffsetTracker(drawingSurface, PrmName.get_PassPoints(index),
				pointArray2, defPoint36, string.Format(displayName, index), SystemColorNo.Red);
			if (tracker2 != null)
			{
				tracker2.Mode = TrackerMode.Start;
			}
			array.Add(tracker2);
		}
		for (int index = 2; index < Count - 1; index += 3)
		{
			Math.Point defPoint37 = this[index];
			Math.Point point = this[index];
			string controlName = @"制御点({0})";
			Tracker tracker2 = CreateModifyOffsetTracker(drawingSurface, PrmName.get_PassPoints(index),
				point, defPoint37, string.Format(controlName, index), SystemColorNo.Red);
			if (tracker2 != null)
			{
				tracker2.Mode = TrackerMode.Start;
			}
			array.Add(tracker2);
		}
		for (int index = 3; index < Count - 1; index += 3)
		{
			Math.Point defPoint38 = this[index];
			Math.Point point2 = this[index];

			var tracker = CreateModifyOffsetTracker(drawingSurface, PrmName.get_PassPoints(index), point2, defPoint38);
			array.Add(tracker);
		}

		// A closed curve with a count not of the form 3k+1 gets a red end tracker like the
		// controls; every other curve gets a plain point tracker.
		if (Closed && (Count - 1) % 3 != 0)
		{
			var defPoint39 = EndPoint;
			Math.Point defPoint40 = EndPoint;

			var pp2 = CreateModifyPointTracker(drawingSurface, @"EndPoint", defPoint40, defPoint39, SystemColorNo.Red);
			array.Add(pp2);
		}
		else
		{
			Math.Point defPoint41 = EndPoint;
			var defPoint42 = EndPoint;

			var pp2 = CreateModifyPointTracker(drawingSurface, @"EndPoint", defPoint42, defPoint41);
			array.Add(pp2);
		}

		var basePoint = BasePoint;
		// The rotate and move trackers are both placed at the center point.
		var rotateTracker = CreateRotateTracker(drawingSurface, basePoint, 90.0);
		array.Add(rotateTracker);

		var defPoint = BasePoint;
		var tracker4 = CreateMoveTracker(drawingSurface, defPoint);
		array.Add(tracker4);

		GC.KeepAlive(this);
		return array;
	}

	/// <summary>
	/// 隠線処理用エンティティ作成
	/// </summary>
	/// <param name="drawingSurface">ドローイングサーフェス</param>
	/// <param name="hiddenLineSettings">隠線設定</param>
	public override HiddenEntity CreateHiddenEntity(ValleLia.Drawing.IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
	{
		HiddenEntity entity = CreateBasicHiddenEntity(drawingSurface, 0.0f);
		if (entity == null)
		{
			return null;
		}

		primitive.AddHiddenItemsToHiddenEntity(entity, drawingSurface);

		GC.KeepAlive(this);
		return entity;
	}

	/// <summary>
	/// シェーディングエンティティ作成
	/// </summary>
	/// <param name="shadingDocument">シェーディングドキュメント</param>
	public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
	{
		// Produces no shading output unless the settings ask for lines. The check-mode clone
		// follows CreateDrawEntity but sets the CG colour.
		if (shadingDocument.Settings.CreateLine == false)
		{
			return null;
		}

		ShadingEntity entity = CreateBasicShadingEntity(shadingDocument);
		if (entity == null)
		{
			return null;
		}

		if (CheckMode == true)
		{
			var newPrimitive = primitive.Clone();

			System.Drawing.Color color = GetDisplayCheckColor();
			newPrimitive.SetCGColor(color);

			newPrimitive.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
		}
		else
		{
			primitive.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
		}

		GC.KeepAlive(this);
		return entity;
	}

	/// <summary>
	/// 外接四角形を求める
	/// </summary>
	public override Box GetBoundingBox()
	{
		var res = primitive.GetBoundingBox();

		GC.KeepAlive(this);
		return res;
	}

	/// <summary>
	/// クリッピングボックスと交差するかどうか
	/// </summary>
	/// <param name="clipBox">クリッピングボックス</param>
	public override bool IntersectsViewportClipBox(ValleLia.Drawing.ViewportClipBox clipBox)
	{
		var pri = primitive;
		var closed = pri.Closed;
		// Tests a polyline built from the curve, and closed is used both to build it and in the
		// intersect test.
		bool res = clipBox.Intersects(pri.Points.BezierToMinPolyline(closed), closed);

		GC.KeepAlive(this);
		return res;
	}

	/// <summary>
	/// 領域との接触判定
	/// </summary>
	/// <param name="dbEntity">重なっているかどうかを判定する図形オブジェクト</param>
	/// <returns>True=重なっている(Shapeのみで判断すること)/False=重なっていない</returns>
	public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
	{
		if (dbEntity is not Bezier destBezier)
		{
			//未対応の場合はFalse
			return false;
		}

		// Overlap is tested only between two Beziers in the same viewport. External entities are
		// compared on clones moved by their ExternalBasePoint, so the stored primitives are not
		// shifted.
		if (ViewportName != destBezier.ViewportName)
		{
			GC.KeepAlive(this);
			return false;
		}

		var prm1 = primitive;
		var prm2 = destBezier.primitive;

		if (IsExternal)
		{
			prm1 = prm1.Clone() as Primitives.Bezier;

			var p1 = ExternalBasePoint;
			prm1.Move(p1);
		}
		if (destBezier.IsExternal)
		{
			prm2 = prm2.Clone() as Primitives.Bezier;

			var p2 = destBezier.ExternalBasePoint;
			prm2.Move(p2);
		}

		var res = prm1.IsNearPrimitiveForOverlapEntity(prm2);

		GC.KeepAlive(this);
		return res;
	}

	/// <summary>
	/// 移動
	/// </summary>
	/// <param name="arg">移動引数</param>
	public virtual void Move(MoveArg arg)
	{
		Backup();

		primitive.Move(arg.MoveVector);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// 回転
	/// </summary>
	/// <param name="arg">回転引数</param>
	public virtual void Rotate(RotateArg arg)
	{
		Backup();

		// Rotates about arg.BasePoint by shifting it to the origin, rotating, then shifting back.
		// For example, with base (1,0) and a rotation that maps (1,0) to (0,1), the point (2,0)
		// becomes (1,0), then (0,1), then (1,1).
		var vector = -arg.BasePoint;
		primitive.Move(vector);

		primitive.Rotate(arg.RotateMatrix);

		primitive.Move(arg.BasePoint);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// 縮小拡大
	/// </summary>
	/// <param name="arg">縮小拡大引数</param>
	public virtual void Scale(ScaleArg arg)
	{
		Backup();
		// Scales about arg.BasePoint in the same shift-transform-shift order. For example, with
		// base (1,1) and a factor of 2 on every axis, the point (3,1) becomes (2,0), then (4,0),
		// then (5,1).
		Math.Point point = -arg.BasePoint;
		primitive.Move(point);

		primitive.Scale(arg.Scale);

		primitive.Move(arg.BasePoint);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// 反転
	/// </summary>
	/// <param name="arg">反転引数</param>
	public virtual void Reverse(ReverseArg arg)
	{
		Backup();

		// Mirrors about arg.BasePoint in the same order, flipping only the axes whose flags are
		// set.
		Math.Point point = -arg.BasePoint;
		primitive.Move(point);

		primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

		primitive.Move(arg.BasePoint);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// プリミティブのリスト作成
	/// </summary>
	public virtual PrimitiveList CreatePrimitiveList()
	{
		PrimitiveList array = new();
		// Returns a clone of the primitive rather than the field itself.
		array.Add(primitive.Clone());
		GC.KeepAlive(this);
		return array;
	}

	/// <summary>
	/// ポイント移動
	/// </summary>
	/// <param name="arg">ポイント変更引数</param>
	public virtual void ModifyPoint(ModifyPointArg arg)
	{
		Backup();
		// arg.Vector is an offset added to the named point. Unknown names still call Backup but
		// change nothing, and the property setters used here call Backup again when the point
		// actually changes.
		string prmName = StringConvert.GetParameterName(arg.Name);
		if (prmName == "StartPoint")
		{
			Math.Point startPoint = StartPoint + arg.Vector;
			StartPoint = startPoint;
		}
		else if (prmName == "PassPoint")
		{
			int index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
			Math.Point passPoint = this[index] + arg.Vector;
			this[index] = passPoint;
		}
		else if (prmName == "EndPoint")
		{
			Math.Point endPoint = EndPoint + arg.Vector;
			EndPoint = endPoint;
		}

		GC.KeepAlive(this);
	}

	/// <summary>
	/// 点滅フラグ
	/// </summary>
	public virtual ushort PrimitiveHL_Flags
	{
		get
		{
			var res = this.primitive.HL_Flags;

			GC.KeepAlive(this);
			return res;
		}
		set
		{
			// Compares through the getter, then stores the value on the primitive.
			if (this.PrimitiveHL_Flags != value)
			{
				Backup();

				this.primitive.HL_Flags = value;
			}

			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// シェーディング面種別
	/// </summary>
	public virtual ShadingSettings.AlphaTypes ShadingAlphaType
	{
		get
		{
			var res = this.primitive.ShadingAlphaType;

			GC.KeepAlive(this);
			return res;
		}
		set
		{
			if (this.primitive.ShadingAlphaType != value)
			{
				Backup();

				this.primitive.ShadingAlphaType = value;
			}

			GC.KeepAlive(this);
		}
	}
}
