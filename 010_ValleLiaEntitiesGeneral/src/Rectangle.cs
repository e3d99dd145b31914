/*
 * Implements a drawing entity for a square-cornered rectangle whose geometry and styling all live
 * in one wrapped rectangle primitive. Property setters compare the new value with the stored one
 * and call Backup() before changing the primitive, so a write that changes nothing leaves no undo
 * record. A string layer (GetParameter, SetParameter, property IDs and states) lets dialogs,
 * parameter links and measuring read and write the same values by name. GetParameter also resolves
 * corner, edge-midpoint and bracketed OnLine names into points, and MeasureMove and link rewriting
 * depend on that. Edit operations change the primitive in place. Drawing, hidden-line and shading
 * output is built from the primitive, or from a recoloured clone when CheckMode is on.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
namespace ValleLia.Entities.General;
/// <summary>
/// 角丸なし長方形のエンティティクラスです。
/// </summary>
[Serializable]
public class Rectangle : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch, IModifyRectangleEdge
{
	/// <summary>
	/// 高さの基準を指定するための列挙型です。
	/// </summary>
	public enum BaseHeight
	{
		/// <summary>上辺を基準にします。</summary>
		Top,
		/// <summary>下辺を基準にします。</summary>
		Bottom,
		/// <summary>軸ロックを行いません。</summary>
		Free
	}

	/// <summary>
	/// 幅の基準を指定するための列挙型です。
	/// </summary>
	public enum BaseWidth
	{
		/// <summary>右辺を基準にします。</summary>
		Right,
		/// <summary>左辺を基準にします。</summary>
		Left,
		/// <summary>軸ロックを行いません。</summary>
		Free
	}

	/// <summary>
	/// Single owner of the shape (centre, normal, long-side vector, width, height) and of the pen,
	/// hatch, paint and flag values; almost every property below reads or writes this object.
	/// </summary>
	private ValleLia.Primitives.Rectangle primitive;

	/// <summary>
	/// 新しい長方形エンティティを作成します。
	/// </summary>
	public Rectangle()
	{
		// Created here and never replaced, so members below use it without null checks; Copy and
		// Stretch change its contents or shape but keep the same object.
		primitive = new ValleLia.Primitives.Rectangle();
	}

	/// <summary>
	/// ペーパースペースのエンティティでは永続的にtrueを返し、レイアウトのエンティティではモデル
	/// スペースへ保存された時でのみtrueを返します。
	/// </summary>
	public bool PaperModel
	{
		get
		{
			return !base.IsModel;
		}
		set
		{
			// Only a real change of mode transforms the shape. Setting the current value again
			// does not back up or move anything.
			if (PaperModel != value)
			{
				// Backup is taken before any coordinate change so that undo restores the shape as
				// it was. In the false branch it is taken even when no viewport is current and
				// nothing else changes.
				Backup();
				// true moves the shape from model coordinates into layout coordinates; false is
				// the inverse and applies the same three steps in reverse order.
				if (value)
				{
					IDrawingSurface drawing = OwnerDrawingSurface;
					if (drawing != null)
					{
						// Forward order is rotation matrix, then scale, then offset. The inverse
						// branch undoes them as offset, reverse matrix, then 1/scale, which is
						// needed because the steps do not commute.
						primitive.Shape.op_MultiplicationAssignment(drawing.TransformMatrix);
						primitive.Shape.op_MultiplicationAssignment(drawing.TransformScale);
						Math.Point offset = drawing.TransformOffset;
						primitive.Shape.Move(offset);
					}
					// The layout ID is set even when there is no drawing surface, in which case
					// the shape keeps its coordinates.
					LayoutID = CurrentLayoutID;
				}
				else
				{
					// Converting back needs the current viewport to undo its view transform; with
					// none, the entity keeps its layout ID and shape.
					Viewport viewport = CurrentViewport;
					if (viewport != null)
					{
						// Example: a viewport with scale 2 and offset (10, 0) maps paper point
						// (30, 0) to (20, 0) after the move; the reverse matrix is then applied,
						// and the result is multiplied by 0.5 to give model size.
						Math.Point offset2 = -viewport.TransformOffset;
						primitive.Shape.Move(offset2);
						Matrix matrix = viewport.TransformReverseMatrix;
						primitive.Shape.op_MultiplicationAssignment(matrix);
						primitive.Shape.op_MultiplicationAssignment(1.0 / viewport.Scale);
						// LayoutID 0 together with the viewport name marks the entity as stored in
						// model space as seen through that viewport.
						LayoutID = 0u;
						ViewportName = viewport.Name;
					}
				}
			}
		}
	}

	/// <summary>
	/// 長方形の法線ベクトルを取得または設定します。
	/// </summary>
	public Math.Point Normal
	{
		get
		{
			return primitive.Shape.Normal;
		}
		set
		{
			// Equal normals return early so that no backup is recorded; the Vector setter below
			// follows the same pattern.
			if (primitive.Shape.Normal == value)
			{
				// GC.KeepAlive(this) keeps the entity reachable up to this call and has no effect
				// on the returned value; the same call appears throughout this class.
				GC.KeepAlive(this);
				return;
			}
			Backup();
			primitive.Shape.Normal = value;
		}
	}

	/// <summary>
	/// 長方形の長辺ベクトルを取得または設定します。
	/// </summary>
	public Math.Point Vector
	{
		get
		{
			return primitive.Shape.Vector;
		}
		set
		{
			if (primitive.Shape.Vector == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			primitive.Shape.Vector = value;
		}
	}

	/// <summary>
	/// 長方形の短辺ベクトルを取得します。
	/// </summary>
	public Math.Point YVector
	{
		get
		{
			// The short-side vector is read from the primitive and has no setter, so it changes
			// only through Normal, Vector or whole-shape edits.
			Math.Point result = primitive.Shape.YVector;
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// 線の色指定を取得または設定します。
	/// </summary>
	public override short PenColor
	{
		get
		{
			return primitive.PenColor;
		}
		set
		{
			// Pen colour, width and pattern setters all skip Backup when the value is unchanged,
			// so repeated dialog writes do not pile up undo steps.
			if (primitive.PenColor != value)
			{
				Backup();
				primitive.PenColor = value;
			}
		}
	}

	/// <summary>
	/// 線の太さを取得または設定します。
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
	/// 線の柄を取得または設定します。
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
	/// ハッチングスタイルを取得または設定します。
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
				// Changing the style also overwrites any custom pitch with that style's pitch from
				// the shared hatch style table.
				float stylePitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
				primitive.HatchPitch = stylePitch;
				GC.KeepAlive(this);
			}
		}
	}

	/// <summary>
	/// ハッチングスタイルの分類IDを取得または設定します。
	/// </summary>
	public override short HatchStyleType
	{
		get
		{
			short hatchStyleType = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
			GC.KeepAlive(this);
			return hatchStyleType;
		}
		set
		{
			// The type is mapped to a concrete style ID with the current HatchPitch getter, so the
			// style chosen is the one of that type nearest the pitch now shown.
			short nearID = Application.HatchStyles.GetNearID(value, HatchPitch);
			if (primitive.HatchStyle != nearID)
			{
				Backup();
				primitive.HatchStyle = nearID;
				ValleLia.Primitives.Rectangle shapePrimitive = primitive;
				short hatchStyle = shapePrimitive.HatchStyle;
				// If the new style is a real hatch (ID above 0) and the stored pitch is below 0.1,
				// meaning unset, the style's own pitch is stored so later reads have a value.
				if (hatchStyle > 0 && shapePrimitive.HatchPitch < 0.1f)
				{
					shapePrimitive.HatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
				}
				GC.KeepAlive(this);
			}
		}
	}

	/// <summary>
	/// ハッチングスタイルのピッチを取得または設定します。
	/// </summary>
	public override float HatchPitch
	{
		get
		{
			float hatchPitch = primitive.HatchPitch;
			// A stored pitch below 0.1 counts as unset; the getter then reports the current
			// style's table pitch without writing it back.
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
			// Values below 0.1 are ignored because they would read back as unset; an unchanged
			// value is also ignored.
			if ((double)primitive.HatchPitch != (double)value && !(value < 0.1f))
			{
				Backup();
				primitive.HatchPitch = value;
				// After the new pitch is stored, the style ID is re-picked as the nearest style of
				// the same type for that pitch. HatchStyleType still reads the old style here, so
				// the type is kept.
				primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
				GC.KeepAlive(this);
			}
		}
	}

	/// <summary>
	/// ハッチングスタイルの線幅を取得または設定します。
	/// </summary>
	public override short HatchWidth
	{
		get
		{
			short hatchWidth = primitive.HatchWidth;
			int result;
			// A stored width of 0 means unset and is reported as 1; the setter below refuses 0 for
			// the same reason.
			if (hatchWidth != 0)
			{
				result = hatchWidth;
			}
			else
			{
				int defaultWidth = 1;
				result = defaultWidth;
			}
			return (short)result;
		}
		set
		{
			if (primitive.HatchWidth != value && value != 0)
			{
				Backup();
				primitive.HatchWidth = value;
			}
		}
	}

	/// <summary>
	/// 塗り潰し／ハッチング指定フラグを取得または設定します。  
	/// </summary>
	public override PaintFlags Paint
	{
		get
		{
			PaintFlags paint = primitive.Paint;
			GC.KeepAlive(this);
			return paint;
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
	/// エンティティを常にすべての表示時期で描画するのか指定します。<br />
	/// trueを指定すると常に描画します。<br />
	/// falseを指定するとPaint指定にしたがって非表示にされます。  
	/// </summary>
	public override bool AlwaysPaint
	{
		get
		{
			bool alwaysPaint = primitive.AlwaysPaint;
			GC.KeepAlive(this);
			return alwaysPaint;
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
	/// エンティティ色（CgColorフィールド）をCG時に自動的にZの値で調整するのか指定しているフラグを取得または設定します。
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
	/// このエンティティがベースの基準位置（図面の下地）を使うのかtrue/falseで返します。
	/// </summary>
	public override bool UsedBaseFloor
	{
		get
		{
			return base.IsModel;
		}
	}

	/// <summary>
	/// 矩形の高さを取得または設定します。
	/// </summary>
	public double Height
	{
		get
		{
			return primitive.Shape.Height;
		}
		set
		{
			// Rounding happens before the comparison, so a value that rounds to the stored height
			// causes no backup; Width below does the same.
			value = Calc.RoundEntity(value);
			if (primitive.Shape.Height != value)
			{
				Backup();
				primitive.Shape.Height = value;
			}
		}
	}

	/// <summary>
	/// 矩形の幅を取得または設定します。
	/// </summary>
	public double Width
	{
		get
		{
			return primitive.Shape.Width;
		}
		set
		{
			value = Calc.RoundEntity(value);
			if (primitive.Shape.Width != value)
			{
				Backup();
				primitive.Shape.Width = value;
			}
		}
	}

	/// <summary>
	/// 矩形の面積を取得します。<br />
	/// (Height / 1000 * Width / 1000）
	/// </summary>
	public double Area
	{
		get
		{
			// Each side is divided by 1000 before multiplying. Example: Width 2000 and Height 3000
			// give 2.0 * 3.0 = 6.0.
			double heightM = Height / 1000.0;
			double widthM = Width / 1000.0;
			return widthM * heightM;
		}
	}

	/// <summary>
	/// 基準位置のポイントを取得または設定します。
	/// <para>
	/// プロパティBasePointは、<see cref="P:ValleLia.Entities.General.Rectangle.CenterPoint">CenterPoint</see>と等価です。
	/// </para>
	/// </summary>
	public override Math.Point BasePoint
	{
		get
		{
			// BasePoint and CenterPoint both read the shape centre; moving the base point moves
			// the whole rectangle without resizing it.
			return primitive.Shape.Center;
		}
		set
		{
			if (primitive.Shape.Center == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			primitive.Shape.Center = value;
		}
	}

	/// <summary>
	/// 基準位置へのショートカットプロパティです。
	/// </summary>
	public Math.Point CenterPoint
	{
		get
		{
			return primitive.Shape.Center;
		}
	}

	/// <summary>
	/// 矩形の右辺中点を取得します。
	/// </summary>
	public Math.Point RightPoint
	{
		get
		{
			// Edge line indices used in this class are 0 top, 1 left, 2 bottom, 3 right; the
			// middle of each line gives the edge midpoint.
			ValleLia.Math.Line line = primitive.Shape.get_EdgeLine(3);
			Math.Point middle = line.Middle;
			GC.KeepAlive(this);
			return middle;
		}
	}

	/// <summary>
	/// 矩形の上辺中点を取得します。
	/// </summary>
	public Math.Point TopPoint
	{
		get
		{
			ValleLia.Math.Line line = primitive.Shape.get_EdgeLine(0);
			Math.Point middle = line.Middle;
			GC.KeepAlive(this);
			return middle;
		}
	}

	/// <summary>
	/// 矩形の左辺中点を取得します。
	/// </summary>
	public Math.Point LeftPoint
	{
		get
		{
			ValleLia.Math.Line line = primitive.Shape.get_EdgeLine(1);
			Math.Point middle = line.Middle;
			GC.KeepAlive(this);
			return middle;
		}
	}

	/// <summary>
	/// 矩形の下辺中点を取得します。
	/// </summary>
	public Math.Point BottomPoint
	{
		get
		{
			ValleLia.Math.Line line = primitive.Shape.get_EdgeLine(2);
			Math.Point middle = line.Middle;
			GC.KeepAlive(this);
			return middle;
		}
	}

	/// <summary>
	/// 矩形の左下の頂点を取得します。
	/// </summary>
	public Math.Point LeftBottomPoint
	{
		get
		{
			// Corner indices used in this class are 0 right-top, 1 left-top, 2 left-bottom, 3
			// right-bottom.
			Math.Point result = primitive.Shape.get_Edge(2);
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// 矩形の左上の頂点を取得します。
	/// </summary>
	public Math.Point LeftTopPoint
	{
		get
		{
			Math.Point result = primitive.Shape.get_Edge(1);
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// 矩形の右下の頂点を取得します。
	/// </summary>
	public Math.Point RightBottomPoint
	{
		get
		{
			Math.Point result = primitive.Shape.get_Edge(3);
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// 矩形の右上の頂点を取得します。
	/// </summary>
	public Math.Point RightTopPoint
	{
		get
		{
			Math.Point result = primitive.Shape.get_Edge(0);
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// 矩形の上辺で指定した媒介変数から得られる上辺上の点を取得します。
	/// </summary>
	/// <param name="interpolater">媒介変数</param>
	/// <returns>上辺上の点</returns>
	[System.Runtime.CompilerServices.SpecialName]
	public Math.Point get_OnLineTopPoint(double interpolater)
	{
		ValleLia.Math.Line line = primitive.Shape.get_EdgeLine(0);
		// The point is the top edge line interpolated with the given parameter; 0 and 1 give the
		// line's two ends, following that line's own direction.
		Math.Point result = line.Lerp(interpolater);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// 矩形の左辺で指定した媒介変数から得られる左辺上の点を取得します。
	/// </summary>
	/// <param name="interpolater">媒介変数</param>
	/// <returns>左辺上の点</returns>
	[System.Runtime.CompilerServices.SpecialName]
	public Math.Point get_OnLineLeftPoint(double interpolater)
	{
		ValleLia.Math.Line line = primitive.Shape.get_EdgeLine(1);
		Math.Point result = line.Lerp(interpolater);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// 矩形の下辺で指定した媒介変数から得られる下辺上の点を取得します。
	/// </summary>
	/// <param name="interpolater">媒介変数</param>
	/// <returns>下辺上の点</returns>
	[System.Runtime.CompilerServices.SpecialName]
	public Math.Point get_OnLineBottomPoint(double interpolater)
	{
		ValleLia.Math.Line line = primitive.Shape.get_EdgeLine(2);
		Math.Point result = line.Lerp(interpolater);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// 矩形の右辺で指定した媒介変数から得られる右辺上の点を取得します。
	/// </summary>
	/// <param name="interpolater">媒介変数</param>
	/// <returns>右辺上の点</returns>
	[System.Runtime.CompilerServices.IndexerName("OnLineRightPoint")]
	public Math.Point this[double interpolater]
	{
		// This indexer is the right-edge counterpart of the get_OnLine methods. It is compiled
		// under the name OnLineRightPoint, and GetParameter reaches it for OnLineRight names.
		get
		{
			ValleLia.Math.Line line = primitive.Shape.get_EdgeLine(3);
			Math.Point result = line.Lerp(interpolater);
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// Tracker作成——3D表示化Tracker
	/// </summary>
	private Tracker CreateConvertTo3DTracker(IDrawingSurface drawingSurface, Math.Point basePoint, Math.Point vector)
	{
		// Entities that are not model entities get no convert-to-3D tracker.
		if (!base.IsModel)
		{
			return null;
		}
		Math.Point vector2 = vector;
		// The vector is checked in view orientation, so the result depends on how the drawing
		// surface is rotated.
		if (drawingSurface != null)
		{
			Matrix transformMatrix = drawingSurface.TransformMatrix;
			vector2.op_MultiplicationAssignment(transformMatrix);
		}
		// No tracker is offered when the transformed vector is reported as near the XY plane.
		if (vector2.IsNearXY())
		{
			GC.KeepAlive(this);
			return null;
		}
		// The client name carries the base point and the untransformed vector as text, so the
		// command that handles the tracker can recover them.
		string clientName = $"TrackerInfo|{basePoint}|{vector}";
		Tracker tracker = CreateBasicTracker(drawingSurface, basePoint, "Cmd.General.ConvertTo3D.Rectangle", clientName);
		if (tracker == null)
		{
			return null;
		}
		tracker.ClientColorNo = SystemColorNo.Gizmo_Tracker;
		tracker.Type = TrackerType.ConvertToThreeDimension;
		tracker.CursorName = "Modify";
		tracker.Mode = TrackerMode.ClientDraw;
		return tracker;
	}

	/// <summary>
	/// DeleteRangeメソッドにより長方形エンティティの一部を削除する時、
	/// リンク情報も変更します。
	/// </summary>
	private void DeleteRangeChangeLinkedItem(List<Line> entities)
	{
		// Rewrites parameter links that pointed at this rectangle so they point at the matching
		// point on one of the new line pieces. The links are still read from the unchanged
		// rectangle shape.
		string parameterValue = null;
		List<uint> list = new List<uint>();
		StringCollection stringCollection = new StringCollection();
		// Fills two parallel collections: link IDs in list and parameter names in
		// stringCollection, read by the same index below.
		GetLinkedItemParameters(list, stringCollection);
		int count = list.Count;
		for (int i = 0; i < count; i++)
		{
			string text = stringCollection[i];
			if (string.IsNullOrEmpty(text))
			{
				continue;
			}
			parameterValue = null;
			// The linked name is evaluated on this rectangle to get the actual point it refers to;
			// names this entity cannot resolve are skipped.
			if (!GetParameter(text, ref parameterValue))
			{
				continue;
			}
			Math.Point linkedPoint = Math.Point.Parse(parameterValue);
			int count2 = entities.Count;
			for (int j = 0; j < count2; j++)
			{
				Line line = entities[j];
				// Candidate names on each piece: its start, middle and end, plus for OnLine links
				// two ratio names for the same point, depending on which way the piece runs.
				StringCollection stringCollection2 = new StringCollection();
				stringCollection2.Add("StartPoint");
				stringCollection2.Add("MiddlePoint");
				stringCollection2.Add("EndPoint");
				string parameterName = StringConvert.GetParameterName(text);
				double startRatio;
				double endRatio;
				// By default the two candidates are t and 1 - t, which matches a piece covering
				// the whole edge in either direction.
				if (parameterName == "OnLineTop" || parameterName == "OnLineBottom")
				{
					startRatio = StringConvert.GetParameterBracketToDouble(text, 0);
					endRatio = 1.0 - startRatio;
					Math.Point vector = line.Vector;
					Math.Point vector3 = Vector;
					// When the piece is shorter than the edge, t is rescaled for the two ends the
					// piece could sit at. Example: Width 100, piece length 60, t 0.5 gives startOffset =
					// 50, so startRatio = 50/60 ≈ 0.833 if the piece starts at the edge start. endOffset = 50
					// - 40 = 10, so endRatio = 10/60 ≈ 0.167 if the piece ends at the edge end.
					if (vector3.IsParallel(vector) && !Calc.IsNearValue(Width, line.Length, 0.0001))
					{
						double startOffset = Width * startRatio;
						startRatio = startOffset / line.Length;
						double endOffset = startOffset - (Width - line.Length);
						endRatio = endOffset / line.Length;
					}
					// Ratios are written in the bracket form that Line.GetParameter reads, such as
					// OnLine[0.5].
					stringCollection2.Add($"OnLine{'['}{startRatio}{']'}");
					stringCollection2.Add($"OnLine{'['}{endRatio}{']'}");
				}
				else if (parameterName == "OnLineRight" || parameterName == "OnLineLeft")
				{
					startRatio = StringConvert.GetParameterBracketToDouble(text, 0);
					endRatio = 1.0 - startRatio;
					Math.Point vector2 = line.Vector;
					Math.Point yVector = YVector;
					if (yVector.IsParallel(vector2) && !Calc.IsNearValue(Height, line.Length, 0.0001))
					{
						double startOffset2 = Height * startRatio;
						startRatio = startOffset2 / line.Length;
						double endOffset2 = startOffset2 - (Height - line.Length);
						endRatio = endOffset2 / line.Length;
					}
					stringCollection2.Add($"OnLine{'['}{startRatio}{']'}");
					stringCollection2.Add($"OnLine{'['}{endRatio}{']'}");
				}
				// The first candidate whose point lies within 0.0001 of the linked point wins, and
				// the link is moved to that piece and name.
				foreach (string item in stringCollection2)
				{
					if (!line.GetParameter(item, ref parameterValue))
					{
						continue;
					}
					Math.Point linePoint = Math.Point.Parse(parameterValue);
					if (linkedPoint.IsNear(linePoint, 0.0001))
					{
						ChangeLinkedItem(text, line.ID, item);
						break;
					}
				}
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// DeleteRangeメソッドの補助関数。
	/// </summary>
	private bool DeleteRangeCutEntity(ValleLia.Math.Rectangle range, bool inside)
	{
		PointArray pointArray = new PointArray();
		// Only a crossing result cuts the rectangle; ranges that fully contain it or miss it
		// return false and create nothing.
		if (range.Intersect3D(primitive.Shape, pointArray) == ValleLia.Math.Rectangle.ContainsRes.Cross)
		{
			List<Line> list = new List<Line>();
			// Consecutive intersection points bound the segments of the outline; with fewer than
			// two points no piece is formed, but links are still processed with an empty list.
			int i = 1;
			if (1 < pointArray.Count)
			{
				do
				{
					Math.Point point = pointArray[i - 1];
					Math.Point point2 = pointArray[i];
					// The midpoint of each segment is projected onto the range plane and turned
					// into plane coordinates, so the in-range test is a plain 2D box check.
					Matrix matrix = Matrix.ToPlane(range.Normal, range.Vector);
					Math.Point point3 = (point + point2) / 2.0;
					Math.Point point4 = Plane.Project(range.Center, range.Normal, point3) * matrix;
					Math.Point point5 = range.get_Edge(0) * matrix;
					Math.Point point6 = range.get_Edge(2) * matrix;
					// Edge 0 gives the upper box corner and Edge 2 the lower one, and the test is
					// strict on all four sides. A segment is kept when its in-range state differs
					// from inside; with inside true, the outside pieces are kept.
					if (!inside == (point5.X > point4.X && point5.Y > point4.Y && point6.X < point4.X && point6.Y < point4.Y))
					{
						// Each kept piece becomes a Line that copies this entity's common fields
						// and then its pen values and CG colour.
						Line line = (Line)CreateEntity(typeof(Line));
						line.Copy(this);
						line.PenColor = PenColor;
						line.PenWidth = PenWidth;
						line.PenPattern = PenPattern;
						line.CGColor = CGColor;
						line.StartPoint = point;
						line.EndPoint = point2;
						list.Add(line);
					}
					i++;
				}
				while (i < pointArray.Count);
			}
			// Link rewriting runs after all pieces exist, so a link can move to any of them.
			DeleteRangeChangeLinkedItem(list);
			return true;
		}
		return false;
	}

	/// <summary>
	/// ゼロサイズかどうかを指定した誤差の範囲内で判断します。
	/// </summary>
	/// <param name="epsilon">ゼロサイズと判断する誤差の数値</param>
	/// <returns>ゼロサイズと判断したらtrueを返します。</returns>
	public bool IsZeroSize(double epsilon)
	{
		// Both sides must be within epsilon of zero; a rectangle with one zero side, such as 100
		// by 0, does not count as zero size.
		bool result = Calc.IsNearZero(Width, epsilon) && Calc.IsNearZero(Height, epsilon);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// ゼロサイズかどうかを誤差0.001で判定します。
	/// </summary>
	/// <returns>ゼロサイズならtrueを返します。</returns>
	public bool IsZeroSize()
	{
		return IsZeroSize(0.001);
	}

	/// <summary>
	/// エンティティの機能を表すテキスト情報です。
	/// <para>
	/// 各アプリケーションは、自身がサポートするエンティティの認識と作成にこの値を使用します。<br />
	/// 要するに、エンティティの種類情報を表すキー情報です。
	/// </para>
	/// </summary>
	public override string EntityType => "General.Rectangle.Rectangle";

	/// <summary>
	/// 自分自身のコピーを作成しそのコピーを返します。
	/// </summary>
	/// <returns>作成されたこのエンティティのコピーが返ります。</returns>
	public override DbEntity Clone()
	{
		Rectangle entity = new Rectangle();
		// Copy does the field transfer, so Clone and Copy stay in step when fields are added.
		entity.Copy(this);
		return entity;
	}

	/// <summary>
	/// 自分自身に指定されたエンティティのフィールド値をコピーします。
	/// </summary>
	/// <param name="sourceEntity">コピーデータを保持している（コピー元）エンティティ</param>
	public override void Copy(DbEntity sourceEntity)
	{
		base.Copy(sourceEntity);
		// The primitive is copied only from another Rectangle; any other entity type gives just
		// the base fields.
		if (sourceEntity is Rectangle rectangle)
		{
			primitive.Copy(rectangle.primitive);
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// エンティティのファイル読み込み関数です。<br />
	/// 引数に指定されたDictionryReaderから、このエンティティの
	/// メンバ変数の値を復帰させます。
	/// </summary>
	/// <param name="reader">ファイルから読み込んだ値を保持しているディクショナリ</param>
	public override void Read(DictionaryReader reader)
	{
		// The base fields are read first and then the primitive with an empty key prefix; Write
		// uses the same order and prefix, so both must change together.
		base.Read(reader);
		primitive.Read(reader, "");
		GC.KeepAlive(this);
	}

	/// <summary>
	/// エンティティのファイル書き込み関数です。<br />
	/// このエンティティのメンバ変数の値を引数に指定された
	/// DictionaryWriterに保存し、ファイル書き込みをします。
	/// </summary>
	/// <param name="writer">ファイルに書き込むデータを保持するディクショナリー</param>
	public override void Write(DictionaryWriter writer)
	{
		base.Write(writer);
		primitive.Write(writer, "");
		GC.KeepAlive(this);
	}

	/// <summary>
	/// このエンティティの状態を表す文字列を取得します。
	/// </summary>
	/// <param name="name">取得する状態を表す名前です。</param>
	/// <param name="value">状態を表す文字列が返ります。</param>
	/// <returns>成功ならtrueを返す。</returns>
	public override bool GetParameter(string name, ref string value)
	{
		// Base class names take priority, so a name handled there never reaches the rectangle
		// branches.
		if (base.GetParameter(name, ref value))
		{
			return true;
		}
		// Only the part before any bracket is compared, so OnLineTop[0.25] falls through to the
		// interpolated branch below.
		string parameterName = StringConvert.GetParameterName(name);
		if (parameterName == "Normal")
		{
			Math.Point normal = Normal;
			value = normal.ToString();
		}
		else if (parameterName == "Vector")
		{
			Math.Point vector = Vector;
			value = vector.ToString();
		}
		else if (parameterName == "YVector")
		{
			Math.Point yVector = YVector;
			value = yVector.ToString();
		}
		else if (parameterName == "PaperModel")
		{
			bool paperModel = PaperModel;
			value = paperModel.ToString();
		}
		else if (parameterName == "PenColor")
		{
			short penColor = PenColor;
			value = penColor.ToString();
		}
		else if (parameterName == "PenWidth")
		{
			short penWidth = PenWidth;
			value = penWidth.ToString();
		}
		else if (parameterName == "PenPattern")
		{
			short penPattern = PenPattern;
			value = penPattern.ToString();
		}
		else if (parameterName == "HatchStyleType")
		{
			short hatchStyleType = HatchStyleType;
			value = hatchStyleType.ToString();
		}
		else if (parameterName == "HatchPitch")
		{
			float hatchPitch = HatchPitch;
			value = hatchPitch.ToString();
		}
		else if (parameterName == "HatchWidth")
		{
			short hatchWidth = HatchWidth;
			value = hatchWidth.ToString();
		}
		else if (parameterName == "Paint")
		{
			PaintFlags paint = Paint;
			value = paint.ToString();
		}
		else if (parameterName == "CGColor")
		{
			uint cGColor = CGColor;
			value = cGColor.ToString();
		}
		else if (parameterName == "Height")
		{
			// Height and Width are rounded with the same rule the setters use, so a value read
			// here can be written back without creating a change.
			double roundedHeight = Calc.RoundEntity(Height);
			value = roundedHeight.ToString();
		}
		else if (parameterName == "Width")
		{
			double roundedWidth = Calc.RoundEntity(Width);
			value = roundedWidth.ToString();
		}
		else if (parameterName == "Area")
		{
			double area = Area;
			value = area.ToString();
		}
		else if (parameterName == "BasePoint")
		{
			Math.Point basePoint = BasePoint;
			value = basePoint.ToString();
		}
		else if (parameterName == "CenterPoint")
		{
			Math.Point centerPoint = CenterPoint;
			value = centerPoint.ToString();
		}
		else if (parameterName == "RightTopPoint")
		{
			Math.Point rightTopPoint = RightTopPoint;
			value = rightTopPoint.ToString();
		}
		else if (parameterName == "LeftTopPoint")
		{
			Math.Point leftTopPoint = LeftTopPoint;
			value = leftTopPoint.ToString();
		}
		else if (parameterName == "LeftBottomPoint")
		{
			Math.Point leftBottomPoint = LeftBottomPoint;
			value = leftBottomPoint.ToString();
		}
		else if (parameterName == "RightBottomPoint")
		{
			Math.Point rightBottomPoint = RightBottomPoint;
			value = rightBottomPoint.ToString();
		}
		else if (parameterName == "TopPoint")
		{
			Math.Point topPoint = TopPoint;
			value = topPoint.ToString();
		}
		else if (parameterName == "LeftPoint")
		{
			Math.Point leftPoint = LeftPoint;
			value = leftPoint.ToString();
		}
		else if (parameterName == "BottomPoint")
		{
			Math.Point bottomPoint = BottomPoint;
			value = bottomPoint.ToString();
		}
		else if (parameterName == "RightPoint")
		{
			Math.Point rightPoint = RightPoint;
			value = rightPoint.ToString();
		}
		else
		{
			// The bracket value is parsed before the name is matched. For OnLineTop[0.25] it is
			// 0.25, giving the point a quarter of the way along the top edge line.
			double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);
			if (parameterName == "OnLineTop")
			{
				Math.Point pt = get_OnLineTopPoint(interpolater);
				value = pt.ToString();
			}
			else if (parameterName == "OnLineLeft")
			{
				Math.Point pt = get_OnLineLeftPoint(interpolater);
				value = pt.ToString();
			}
			else if (parameterName == "OnLineBottom")
			{
				Math.Point pt = get_OnLineBottomPoint(interpolater);
				value = pt.ToString();
			}
			else if (parameterName == "OnLineRight")
			{
				Math.Point pt = this[interpolater];
				value = pt.ToString();
			}
			else
			{
				// Unknown names return false with value untouched, so callers can fall back to
				// other handling.
				GC.KeepAlive(this);
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// このエンティティの状態を文字列で設定します。
	/// </summary>
	/// <param name="name">状態の名前です。</param>
	/// <param name="value">状態の値を表す文字列です。</param>
	/// <returns>成功ならtrueを返す。</returns>
	public override bool SetParameter(string name, string value)
	{
		if (base.SetParameter(name, value))
		{
			return true;
		}
		// Unlike GetParameter, names are compared whole; bracketed or read-only names such as Area
		// are not accepted here.
		if (name == "PaperModel")
		{
			PaperModel = StringConvert.ToBoolean(value);
		}
		else if (name == "PenColor")
		{
			// The text is parsed as an unsigned 16-bit value and cast to short, so 65535 becomes
			// -1.
			PenColor = (short)StringConvert.ToUInt16(value);
		}
		else if (name == "PenWidth")
		{
			PenWidth = (short)StringConvert.ToUInt16(value);
		}
		else if (name == "PenPattern")
		{
			PenPattern = (short)StringConvert.ToUInt16(value);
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
		else if (name == "Height")
		{
			Height = StringConvert.ToDouble(value);
		}
		else if (name == "Width")
		{
			Width = StringConvert.ToDouble(value);
		}
		else if (name == "BasePoint")
		{
			Math.Point pt = Math.Point.Parse(value);
			BasePoint = pt;
		}
		else if (name == "CenterPoint")
		{
			Math.Point pt2 = Math.Point.Parse(value);
			// CenterPoint is an alias and writes through BasePoint, because CenterPoint has no
			// setter.
			BasePoint = pt2;
		}
		else
		{
			GC.KeepAlive(this);
			return false;
		}
		return true;
	}

	/// <summary>
	/// エンティティの値として不正な値が設定されていないか検査します。
	/// </summary>
	/// <param name="errs">文字列のコレクション</param>
	/// <returns>true ならば問題なし</returns>
	public override bool CheckParameters(StringCollection errs)
	{
		bool result = true;
		// Both sides are checked without stopping early, so a 0 by 0 rectangle adds both messages;
		// a null errs still gets the false result.
		if (Width <= 0.0)
		{
			result = false;
			errs?.Add("横に0以下の数値は指定できません");
		}
		if (Height <= 0.0)
		{
			result = false;
			errs?.Add("縦に0以下の数値は指定できません");
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// ダイアログのパラメータリンク項目名を取得します。
	/// </summary>
	/// <returns>
	/// プロパティのカテゴリ名付きの名前が文字列コレクションクラスになって返ります。
	/// </returns>
	public override StringCollection GetParameterNamesOfParameterLink()
	{
		StringCollection parameterNamesOfParameterLink = base.GetParameterNamesOfParameterLink();
		// The link list offers CenterPoint and no Normal or Vector, while GetPropertyIDs below
		// lists BasePoint, Normal and Vector instead.
		parameterNamesOfParameterLink.Add("Common.PaperModel");
		parameterNamesOfParameterLink.Add("Design.PenColor");
		parameterNamesOfParameterLink.Add("Design.PenWidth");
		parameterNamesOfParameterLink.Add("Design.PenPattern");
		parameterNamesOfParameterLink.Add("Design.HatchStyleType");
		parameterNamesOfParameterLink.Add("Design.HatchPitch");
		parameterNamesOfParameterLink.Add("Design.HatchWidth");
		parameterNamesOfParameterLink.Add("Design.Paint");
		parameterNamesOfParameterLink.Add("Design.CGColor");
		parameterNamesOfParameterLink.Add("Shape.Height");
		parameterNamesOfParameterLink.Add("Shape.Width");
		parameterNamesOfParameterLink.Add("Shape.Area");
		parameterNamesOfParameterLink.Add("Geometry.CenterPoint");
		GC.KeepAlive(this);
		return parameterNamesOfParameterLink;
	}

	/// <summary>
	/// このエンティティが持つ属性名称を格納した文字列コレクションを取得します。
	/// </summary>
	/// <param name="arg">属性名称ID列挙を取得するために必要な引数</param>
	/// <returns>属性名称のリスト</returns>
	public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
	{
		StringCollection propertyIDs = base.GetPropertyIDs(arg);
		// The order of additions here is the order in which rectangle properties follow the base
		// IDs.
		propertyIDs.Add("Common.PaperModel");
		propertyIDs.Add("Design.PenColor");
		propertyIDs.Add("Design.PenWidth");
		propertyIDs.Add("Design.PenPattern");
		propertyIDs.Add("Design.HatchStyleType");
		propertyIDs.Add("Design.HatchPitch");
		propertyIDs.Add("Design.HatchWidth");
		propertyIDs.Add("Design.Paint");
		propertyIDs.Add("Design.CGColor");
		propertyIDs.Add("Shape.Height");
		propertyIDs.Add("Shape.Width");
		propertyIDs.Add("Shape.Area");
		propertyIDs.Add("Geometry.BasePoint");
		propertyIDs.Add("Geometry.Normal");
		propertyIDs.Add("Geometry.Vector");
		GC.KeepAlive(this);
		return propertyIDs;
	}

	/// <summary>
	/// このエンティティの属性名称の状態を取得します。
	/// </summary>
	/// <param name="propertyID">属性名称</param>
	/// <returns>属性名称の状態（読み書き権限）</returns>
	public override DbEntity.PropertyState GetPropertyState(string propertyID)
	{
		DbEntity.PropertyState propertyState = base.GetPropertyState(propertyID);
		// The base class decides first; this method only answers IDs the base reports as None.
		if (propertyState == DbEntity.PropertyState.None)
		{
			if (propertyID == "Common.PaperModel")
			{
				propertyState = DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Design.PenColor")
			{
				propertyState = DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Design.PenWidth")
			{
				propertyState = DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Design.PenPattern")
			{
				propertyState = DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Design.HatchStyleType")
			{
				propertyState = DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Design.HatchPitch")
			{
				// With no hatch type (0 or below), pitch and width are shown but cannot be edited.
				propertyState = ((HatchStyleType <= 0) ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.Normal);
			}
			else if (propertyID == "Design.HatchWidth")
			{
				propertyState = ((HatchStyleType <= 0) ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.Normal);
			}
			else if (propertyID == "Design.Paint")
			{
				propertyState = DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Design.CGColor")
			{
				propertyState = DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Shape.Height")
			{
				propertyState = DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Shape.Width")
			{
				propertyState = DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Shape.Area")
			{
				propertyState = DbEntity.PropertyState.ReadOnly;
			}
			else if (propertyID == "Geometry.BasePoint")
			{
				propertyState = DbEntity.PropertyState.Normal;
			}
			else
			{
				// Normal and Vector are read-only; any other unknown ID keeps the None state from
				// the base class.
				propertyState = ((!(propertyID == "Geometry.Normal")) ? ((!(propertyID == "Geometry.Vector")) ? propertyState : DbEntity.PropertyState.ReadOnly) : DbEntity.PropertyState.ReadOnly);
			}
		}
		GC.KeepAlive(this);
		return propertyState;
	}

	/// <summary>
	/// 描画エンティティを作成します。
	/// </summary>
	public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
	{
		DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
		if (drawEntity == null)
		{
			return null;
		}
		// In check mode a clone is recoloured and drawn, so the stored pen colour is not changed
		// by displaying the check colour.
		if (CheckMode)
		{
			Primitives.Primitive primitive = this.primitive.Clone();
			System.Drawing.Color displayCheckColor = GetDisplayCheckColor();
			primitive.SetPenColor(displayCheckColor);
			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
		}
		else
		{
			this.primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
		}
		GC.KeepAlive(this);
		return drawEntity;
	}

	/// <summary>
	/// 追跡ポイントを作成します。
	/// </summary>
	public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
	{
		SearchPoints searchPoints = new SearchPoints();
		// The edge lines are fetched once and then offered as on-line snap targets after the nine
		// named points.
		ValleLia.Math.Line lineItem = primitive.Shape.get_EdgeLine(3);
		ValleLia.Math.Line line = primitive.Shape.get_EdgeLine(2);
		ValleLia.Math.Line line2 = primitive.Shape.get_EdgeLine(0);
		ValleLia.Math.Line line3 = primitive.Shape.get_EdgeLine(1);
		Math.Point point = CenterPoint;
		searchPoints.AddPoint("CenterPoint", point, drawingSurface);
		point = RightTopPoint;
		searchPoints.AddPoint("RightTopPoint", point, drawingSurface);
		point = LeftTopPoint;
		searchPoints.AddPoint("LeftTopPoint", point, drawingSurface);
		point = LeftBottomPoint;
		searchPoints.AddPoint("LeftBottomPoint", point, drawingSurface);
		point = RightBottomPoint;
		searchPoints.AddPoint("RightBottomPoint", point, drawingSurface);
		point = TopPoint;
		searchPoints.AddPoint("TopPoint", point, drawingSurface);
		point = RightPoint;
		searchPoints.AddPoint("RightPoint", point, drawingSurface);
		point = LeftPoint;
		searchPoints.AddPoint("LeftPoint", point, drawingSurface);
		point = BottomPoint;
		searchPoints.AddPoint("BottomPoint", point, drawingSurface);
		searchPoints.AddOnLine("OnLineTop", line2, drawingSurface);
		searchPoints.AddOnLine("OnLineLeft", line3, drawingSurface);
		searchPoints.AddOnLine("OnLineBottom", line, drawingSurface);
		searchPoints.AddOnLine("OnLineRight", lineItem, drawingSurface);
		GC.KeepAlive(this);
		return searchPoints;
	}

	/// <summary>
	/// トラッカーの配列を返します。
	/// </summary>
	public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
	{
		Trackers trackers = new Trackers();
		Math.Point normal = Normal;
		// The normal is turned into view orientation only to decide below whether corner trackers
		// are useful.
		if (drawingSurface != null)
		{
			Matrix transformMatrix = drawingSurface.TransformMatrix;
			normal.op_MultiplicationAssignment(transformMatrix);
		}
		Math.Point normal2 = Normal;
		Math.Point basePoint = BasePoint;
		// The convert-to-3D tracker gets the untransformed normal; the helper applies the view
		// transform itself and may return null.
		Tracker tracker = CreateConvertTo3DTracker(drawingSurface, basePoint, normal2);
		trackers.Add(tracker);
		// Corner trackers are added only when the viewed normal has a Z component, that is when
		// the face is not seen edge-on.
		if (!Calc.IsNearZero(normal.Z))
		{
			Math.Point vector = Vector;
			Math.Point normal3 = Normal;
			Math.Point rightBottomPoint = RightBottomPoint;
			Math.Point leftTopPoint = LeftTopPoint;
			// Each corner tracker passes the dragged corner and the opposite corner, which
			// ModifyRectangleEdge keeps fixed.
			Tracker tracker2 = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftTopPoint", leftTopPoint, rightBottomPoint, normal3, vector);
			trackers.Add(tracker2);
			Math.Point vector2 = Vector;
			Math.Point normal4 = Normal;
			Math.Point rightTopPoint = RightTopPoint;
			Math.Point leftBottomPoint = LeftBottomPoint;
			Tracker tracker3 = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftBottomPoint", leftBottomPoint, rightTopPoint, normal4, vector2);
			trackers.Add(tracker3);
			Math.Point vector3 = Vector;
			Math.Point normal5 = Normal;
			Math.Point leftBottomPoint2 = LeftBottomPoint;
			Math.Point rightTopPoint2 = RightTopPoint;
			Tracker tracker4 = CreateModifyRectangleEdgeTracker(drawingSurface, "RightTopPoint", rightTopPoint2, leftBottomPoint2, normal5, vector3);
			trackers.Add(tracker4);
			Math.Point vector4 = Vector;
			Math.Point normal6 = Normal;
			Math.Point leftTopPoint2 = LeftTopPoint;
			Math.Point rightBottomPoint2 = RightBottomPoint;
			Tracker tracker5 = CreateModifyRectangleEdgeTracker(drawingSurface, "RightBottomPoint", rightBottomPoint2, leftTopPoint2, normal6, vector4);
			trackers.Add(tracker5);
		}
		Math.Point yVector = YVector;
		Math.Point topPoint = TopPoint;
		Math.Point topPoint2 = TopPoint;
		// Edge trackers drag along the outward direction of their edge: +YVector for top, -YVector
		// for bottom, -Vector for left, +Vector for right.
		Tracker tracker6 = CreateModifyOnAxisTracker(drawingSurface, "TopPoint", topPoint2, topPoint, yVector);
		trackers.Add(tracker6);
		Math.Point yVector2 = YVector;
		Math.Point bottomPoint = BottomPoint;
		Math.Point bottomPoint2 = BottomPoint;
		Tracker tracker7 = CreateModifyOnAxisTracker(drawingSurface, "BottomPoint", bottomPoint2, bottomPoint, yVector2 * -1.0);
		trackers.Add(tracker7);
		Math.Point vector5 = Vector;
		Math.Point leftPoint = LeftPoint;
		Math.Point leftPoint2 = LeftPoint;
		Tracker tracker8 = CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", leftPoint2, leftPoint, vector5 * -1.0);
		trackers.Add(tracker8);
		Math.Point vector6 = Vector;
		Math.Point rightPoint = RightPoint;
		Math.Point rightPoint2 = RightPoint;
		Tracker tracker9 = CreateModifyOnAxisTracker(drawingSurface, "RightPoint", rightPoint2, rightPoint, vector6);
		trackers.Add(tracker9);
		Math.Point vector7 = Vector;
		Math.Point normal7 = Normal;
		Math.Point basePoint2 = BasePoint;
		// The rotate tracker's angle is derived from the normal and long-side vector for this
		// surface; the move tracker follows at the centre.
		Tracker tracker10 = CreateRotateTracker(drawingSurface, basePoint2, GetRotateTrackerAngle(normal7, vector7, drawingSurface));
		trackers.Add(tracker10);
		Math.Point basePoint3 = BasePoint;
		Tracker tracker11 = CreateMoveTracker(drawingSurface, basePoint3);
		trackers.Add(tracker11);
		GC.KeepAlive(this);
		return trackers;
	}

	/// <summary>
	/// ハイドエンティティを作成します。
	/// </summary>
	public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
	{
		HiddenEntity hiddenEntity = CreateBasicHiddenEntity(drawingSurface, 0f);
		if (hiddenEntity == null)
		{
			return null;
		}
		primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
		GC.KeepAlive(this);
		return hiddenEntity;
	}

	/// <summary>
	/// シェーディングエンティティを作成します。
	/// </summary>
	public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
	{
		// Shading settings that turn off line creation yield no shading entity at all.
		if (!shadingDocument.Settings.CreateLine)
		{
			return null;
		}
		ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
		if (shadingEntity == null)
		{
			return null;
		}
		// As in CreateDrawEntity, check mode shades a recoloured clone so the stored CG colour is
		// left as is.
		if (CheckMode)
		{
			Primitives.Primitive primitive = this.primitive.Clone();
			System.Drawing.Color displayCheckColor = GetDisplayCheckColor();
			primitive.SetCGColor(displayCheckColor);
			primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
		}
		else
		{
			this.primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
		}
		GC.KeepAlive(this);
		return shadingEntity;
	}

	/// <summary>
	/// 図形（プリミティブ）要素の外枠矩形を取得する関数です。
	/// </summary>
	/// <returns>図形要素の外枠矩形</returns>
	public override Box GetBoundingBox()
	{
		Box boundingBox = primitive.GetBoundingBox();
		GC.KeepAlive(this);
		return boundingBox;
	}

	/// <summary>
	/// 引数に指定されたViewportクリップボックスと交差テストを行います。
	/// </summary>
	/// <param name="clipBox">交差テストの対象となる矩形および球体のクリップボックス</param>
	/// <returns>交差しているならtrue</returns>
	public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
	{
		bool result = clipBox.Intersects(primitive.Shape);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// 引数に指定された同じ図形のエンティティと完全に重なっているか調べます。
	/// </summary>
	/// <param name="dbEntity">重ね合わせ検査を行うエンティティ</param>
	/// <returns>重なっているならtrue</returns>
	public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
	{
		if (!(dbEntity is Rectangle rectangle))
		{
			return false;
		}
		if (base.ViewportName != rectangle.ViewportName)
		{
			GC.KeepAlive(this);
			return false;
		}
		ValleLia.Primitives.Rectangle shape = primitive;
		ValleLia.Primitives.Rectangle shape2 = rectangle.primitive;
		// External entities are compared after shifting by their external base point. Clones are
		// moved so the stored shapes stay where they are.
		if (IsExternal)
		{
			shape = (ValleLia.Primitives.Rectangle)shape.Clone();
			Math.Point externalBasePoint = base.ExternalBasePoint;
			shape.Move(externalBasePoint);
		}
		if (rectangle.IsExternal)
		{
			shape2 = (ValleLia.Primitives.Rectangle)shape2.Clone();
			Math.Point externalBasePoint = rectangle.ExternalBasePoint;
			shape2.Move(externalBasePoint);
		}
		// Shapes count as overlapping when IsNear reports them equal within 0.001; different
		// viewport names have already returned false.
		bool result = shape.IsNear(shape2, 0.001);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// IMoveインターフェースのメンバです。
	/// </summary>
	/// <param name="arg">移動ベクトル</param>
	public virtual void Move(MoveArg arg)
	{
		Backup();
		primitive.Move(arg.MoveVector);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// IRotateインターフェースのメンバです。<br />
	/// 引数で指定された原点で回転移動を行います。
	/// </summary>
	/// <param name="arg">回転移動のためのオブジェクト</param>
	public virtual void Rotate(RotateArg arg)
	{
		Backup();
		// Rotation is about arg.BasePoint: shift to the origin, rotate, shift back. Example: base
		// (10, 0) and a 90° turn take (20, 0) to (10, 0), then (0, 10), then (10, 10).
		Math.Point vector = -arg.BasePoint;
		primitive.Move(vector);
		primitive.Rotate(arg.RotateMatrix);
		primitive.Move(arg.BasePoint);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// IScaleインターフェースのメンバです。<br />
	/// 引数で指定された原点で拡大縮小を行います。
	/// </summary>
	/// <param name="arg">拡大縮小に必要な情報を保持したオブジェクト</param>
	public virtual void Scale(ScaleArg arg)
	{
		Backup();
		// Scaling uses the same shift, scale, shift back order, so the base point is the only
		// fixed point. Base (10, 0) with scale 2 takes (20, 0) to (30, 0).
		Math.Point vector = -arg.BasePoint;
		primitive.Move(vector);
		primitive.Scale(arg.Scale);
		primitive.Move(arg.BasePoint);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// IReverseインターフェースのメンバです。<br />
	/// 引数で指定された原点で反転を行います。
	/// </summary>
	/// <param name="arg">反転情報を保持したオブジェクト</param>
	public virtual void Reverse(ReverseArg arg)
	{
		Backup();
		// Mirroring also happens about the base point, on the axes flagged in arg.
		Math.Point vector = -arg.BasePoint;
		primitive.Move(vector);
		primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
		primitive.Move(arg.BasePoint);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// IMeasureインターフェースのメンバです。<br />
	/// 二点間寸法計測に移動を適用させます。
	/// </summary>
	/// <param name="arg">移動させる基点と移動先（移動ベクトル）を含んだクラス</param>
	/// <returns>true：移動成功（二点間寸法計測を行う、正しい引数が渡された）</returns>
	public virtual bool MeasureMove(MeasureArg arg)
	{
		string parameterValue = null;
		// A measure needs two different named points; the same name twice is refused.
		if (arg.BasePointName == arg.MovePointName)
		{
			GC.KeepAlive(this);
			return false;
		}
		// Backup is taken before the point lookups, so the later false returns also follow a
		// backup.
		Backup();
		parameterValue = null;
		// Both points are resolved through GetParameter, so corner, midpoint and OnLine[t] names
		// can all be used.
		if (!GetParameter(arg.BasePointName, ref parameterValue))
		{
			GC.KeepAlive(this);
			return false;
		}
		Math.Point pt = Math.Point.Parse(parameterValue);
		if (!GetParameter(arg.MovePointName, ref parameterValue))
		{
			GC.KeepAlive(this);
			return false;
		}
		Math.Point pt2 = Math.Point.Parse(parameterValue);
		ValleLia.Math.Rectangle shape = primitive.Shape;
		// The measure helper edits a local copy of the shape; the result is applied through the
		// setters so rounding and backup rules still hold.
		if (!arg.MeasureMoveRectangle(ref shape, pt, pt2))
		{
			GC.KeepAlive(this);
			return false;
		}
		Height = shape.Height;
		Width = shape.Width;
		BasePoint = shape.Center;
		return true;
	}

	/// <summary>
	/// プリミティブ群を作成します。
	/// </summary>
	/// <returns>プリミティブ群への参照</returns>
	public virtual PrimitiveList CreatePrimitiveList()
	{
		// The list holds a clone of the primitive, so changes made through the list do not reach
		// this entity.
		PrimitiveList primitiveList = new PrimitiveList();
		((List<Primitives.Primitive>)primitiveList).Add(primitive.Clone());
		GC.KeepAlive(this);
		return primitiveList;
	}

	/// <summary>
	/// 指定された軸上でエンティティを変形をします。
	/// </summary>
	/// <param name="arg">変形に必要な情報です。</param>
	public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
	{
		Backup();
		// Backup runs before the name check, so an unknown name still records a backup and then
		// does nothing.
		if (arg.Name == "TopPoint" || arg.Name == "BottomPoint")
		{
			// With a centred base the drag value is doubled and the rectangle grows on both sides,
			// keeping the centre in place.
			if (arg.basePointIsCenter)
			{
				double value = arg.Value;
				value *= 2.0;
				Height = Calc.GetAboveMinimumValue(false, Height, value);
			}
			else
			{
				double value2 = arg.Value;
				// The new height comes from Calc.GetAboveMinimumValue, given the current height
				// and the drag value.
				double newHeight = Calc.GetAboveMinimumValue(false, Height, value2);
				if (arg.Name == "TopPoint")
				{
					// The centre is shifted by half the size change toward the dragged edge.
					// Example: Height 100 to 140 with a unit YVector gives YVector * -20, so
					// BasePoint - vector3 moves the centre up by 20 and the bottom edge stays.
					Math.Point vector3 = YVector * ((Height - newHeight) * 0.5);
					Math.Point pt3 = BasePoint - vector3;
					BasePoint = pt3;
				}
				else
				{
					Math.Point vector4 = YVector * ((Height - newHeight) * 0.5);
					Math.Point pt4 = BasePoint + vector4;
					BasePoint = pt4;
				}
				// Height is set after the centre move, because the shift above used the old
				// height.
				Height = newHeight;
			}
		}
		else
		{
			// Names other than the four edge midpoints return here without changing the shape.
			if (!(arg.Name == "RightPoint") && !(arg.Name == "LeftPoint"))
			{
				return;
			}
			if (arg.basePointIsCenter)
			{
				double value3 = arg.Value;
				value3 *= 2.0;
				Width = Calc.GetAboveMinimumValue(false, Width, value3);
			}
			else
			{
				double value4 = arg.Value;
				double aboveMinimumValue = Calc.GetAboveMinimumValue(false, Width, value4);
				if (arg.Name == "RightPoint")
				{
					Math.Point vector = Vector * ((Width - aboveMinimumValue) * 0.5);
					Math.Point pt = BasePoint - vector;
					BasePoint = pt;
				}
				else
				{
					Math.Point vector2 = Vector * ((Width - aboveMinimumValue) * 0.5);
					Math.Point pt2 = BasePoint + vector2;
					BasePoint = pt2;
				}
				Width = aboveMinimumValue;
			}
		}
	}

	/// <summary>
	/// ストレッチをします。
	/// </summary>
	/// <param name="arg">ストレッチに必要な情報を保持したオージェクトです。</param>
	public virtual void Stretch(StretchArg arg)
	{
		// StretchShape works on a copy, and the primitive is replaced only when it reports a
		// change.
		ValleLia.Math.Rectangle shape = primitive.Shape;
		if (arg.SelectRange.StretchShape(ref shape, arg.MoveVector))
		{
			Backup();
			primitive.Shape = shape;
			// A stretch that leaves both sides under 0.01 deletes the entity instead of keeping a
			// zero-size rectangle.
			if (IsZeroSize(0.01))
			{
				Delete();
			}
		}
	}

	/// <summary>
	/// 長方形の任意のエッジを変更し、矩形全体の形を再構成します。
	/// </summary>
	/// <param name="arg">どの頂点を、何ミリメートル移動させるか情報が含まれます。</param>
	public virtual void ModifyRectangleEdge(ModifyRectangleEdgeArg arg)
	{
		// The two sign factors give the dragged corner's direction along Vector (xSign) and YVector
		// (ySign). The opposite corner stays fixed while the dragged corner follows the handle; any
		// name other than the four corners returns without a backup.
		double ySign;
		double xSign;
		if (arg.Name == "LeftTopPoint")
		{
			xSign = -1.0;
			ySign = 1.0;
		}
		else if (arg.Name == "LeftBottomPoint")
		{
			xSign = -1.0;
			ySign = -1.0;
		}
		else if (arg.Name == "RightTopPoint")
		{
			xSign = 1.0;
			ySign = 1.0;
		}
		else
		{
			if (!(arg.Name == "RightBottomPoint"))
			{
				GC.KeepAlive(this);
				return;
			}
			xSign = 1.0;
			ySign = -1.0;
		}
		Backup();
		double value = arg.XValue * xSign;
		double value2 = arg.YValue * ySign;
		// Dragging past the fixed corner gives a negative signed size, which is clamped to 0.01 so
		// the rectangle never flips or collapses.
		value = System.Math.Max(value, 0.01);
		value2 = System.Math.Max(value2, 0.01);
		// The centre moves by half the size change, toward the dragged corner. Example:
		// RightTopPoint, XValue 120, Width 100 gives shiftX = (120 - 100) * 0.5 * 1 = 10, so the
		// centre moves 10 along Vector and the left edge stays put. For LeftTopPoint with XValue
		// -120, value becomes 120 and shiftX = -10, so the right edge stays put.
		double shiftX = (value - Width) * 0.5 * xSign;
		double shiftY = (value2 - Height) * 0.5 * ySign;
		Math.Point pt = YVector * shiftY + Vector * shiftX;
		Math.Point pt2 = BasePoint + pt;
		// The centre must be moved before Width and Height are set, because shiftX and shiftY were
		// computed from the old sizes.
		BasePoint = pt2;
		Width = value;
		Height = value2;
	}

	/// <summary>
	/// IPrimitiveHL_Flagsインターフェースのメンバです。<br />
	/// プリミティブ（図形）作成時に使用されるHL_Flagを指定するプロパティです。
	/// </summary>
	public virtual ushort PrimitiveHL_Flags
	{
		get
		{
			ushort hL_Flags = primitive.HL_Flags;
			GC.KeepAlive(this);
			return hL_Flags;
		}
		set
		{
			// The getter is compared so that an unchanged flag value records no backup.
			if (PrimitiveHL_Flags != value)
			{
				Backup();
				primitive.HL_Flags = value;
			}
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// IShadingAlphaTypeインターフェースのメンバです。<br />
	/// シェーディングされたときに線分（プリミティブ）がどう描画されるか設定するプロパティです。
	/// </summary>
	public virtual ShadingSettings.AlphaTypes ShadingAlphaType
	{
		get
		{
			ShadingSettings.AlphaTypes shadingAlphaType = primitive.ShadingAlphaType;
			GC.KeepAlive(this);
			return shadingAlphaType;
		}
		set
		{
			// As with the other setters, only a different alpha type records a backup and is
			// stored.
			if (primitive.ShadingAlphaType != value)
			{
				Backup();
				primitive.ShadingAlphaType = value;
			}
			GC.KeepAlive(this);
		}
	}
}
