/*
 * Two arrowed-line primitives: LineArrowed extends Line and takes its endpoints from the inherited
 * Shape, while LineArrowedPlane stores a start Point, direction Vector, Length and plane Normal
 * and carries its own pen fields. Both persist their mark type, size and (for the plane variant)
 * geometry as dictionary and settings entries whose keys are the caller's prefix plus a fixed
 * suffix. To render, each rebuilds itself as a plain Line plus the parts returned by
 * ExplodeEdgeMark for the start and end marks. Shading then sorts those parts by exact type into
 * one ShadingFaceItem and one ShadingLineItem. LineArrowedPlane also supplies its own draw, 2D and
 * 3D explode, transform and bounding-box logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	//===========================================================================
	/// <summary>
	/// ValleLia 矢印付き線クラス
	/// </summary>
	[Serializable]
	public class LineArrowed : Line
	{
		/// <summary>
		/// Mark drawn at the inherited Shape.S end; CreatePrimitiveLineArrowed places it there.
		/// </summary>
		public EdgeMark.Type MarkTypeS;
		/// <summary>
		/// Mark drawn at the inherited Shape.E end.
		/// </summary>
		public EdgeMark.Type MarkTypeE;
		/// <summary>
		/// Length, width and diameter of both marks; Scale multiplies them and
		/// CreatePrimitiveLineArrowed divides them by the paper scale.
		/// </summary>
		public EdgeMark.Size MarkSize;
		//-------------------------------------------------------------------------
		public LineArrowed()
		{
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// 複写
		/// </summary>
		/// <returns></returns>
		public override Primitive Clone()
		{
			var primitive = new LineArrowed();
			primitive.Copy(this);
			return primitive;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="sourcePrimitive">コピー元プリミティブ</param>
		public override void Copy(Primitive sourcePrimitive)
		{
			// Base fields are copied for any Primitive, but the mark fields only when the source
			// is also a LineArrowed; otherwise they keep their current values.
			base.Copy(sourcePrimitive);
			var source = sourcePrimitive as LineArrowed;
			if (source != null)
			{
				MarkTypeS = source.MarkTypeS;
				MarkTypeE = source.MarkTypeE;
				MarkSize = source.MarkSize;
			}
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// 辞書からパラメータ読取り
		/// </summary>
		/// <param name="reader">辞書読取り</param>
		/// <param name="key">キー</param>
		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);

			// The key suffixes match Write and SetParameter, so a value written under a prefix is
			// read back under the same prefix.
			reader.ReadEnum(key + "MarkTypeS", ref MarkTypeS);
			reader.ReadEnum(key + "MarkTypeE", ref MarkTypeE);
			reader.ReadSingle(key + "MarkSizeLength", ref MarkSize.Length);
			reader.ReadSingle(key + "MarkSizeWidth", ref MarkSize.Width);
			reader.ReadSingle(key + "MarkSizeDiameter", ref MarkSize.Diameter);
		}
		//-------------------------------------------------------------------------
		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			writer.WriteEnum(key + "MarkTypeS", MarkTypeS);
			writer.WriteEnum(key + "MarkTypeE", MarkTypeE);
			writer.WriteSingle(key + "MarkSizeLength", MarkSize.Length);
			writer.WriteSingle(key + "MarkSizeWidth", MarkSize.Width);
			writer.WriteSingle(key + "MarkSizeDiameter", MarkSize.Diameter);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// 隠線図情報 内部投影線図インスタンスに登録
		/// </summary>
		/// <param name="hiddenEntity">隠線図情報 内部投影線図インスタンス</param>
		/// <param name="drawingSurface">描画対象インスタンス</param>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// シェーディング情報 内部シェーディングエンティティにアイテム登録
		/// </summary>
		/// <param name="shadingEntity">シェーディング情報 内部シェーディングエンティティ</param>
		/// <param name="createSettings">シェーディング作成設定情報</param>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			// Both items share the CG colour and alpha type; the face item receives filled mark
			// parts and the line item receives the shaft and outline parts.
			var shadingLineItem = new ShadingLineItem { Color = CGColor, AlphaType = ShadingAlphaType };
			shadingLineItem.AddPrimitive(Shape);

			var shadingFaceItem = new ShadingFaceItem { Color = CGColor, AlphaType = ShadingAlphaType };

			// Model scale 1.0 leaves the endpoints unchanged; the settings scale only divides the
			// mark sizes, so marks keep a constant size relative to that scale.
			var primitiveList = CreatePrimitiveLineArrowed(1.0, createSettings.Scale);

			for (var i = 0; i < primitiveList.Count; i++)
			{
				var primitive = primitiveList[i];
				// Exact type comparison, so a subclass of Line, Polyline or Circle matches none of
				// the branches and is not added to either item.
				if (primitive.GetType() == typeof(Line))
				{
					var line = (Line)primitive;
					shadingLineItem.AddPrimitive(line.Shape);
					continue;
				}

				if (primitive.GetType() == typeof(Polyline))
				{
					var polyline = (Polyline)primitive;
					// A filled three-point polyline becomes a triangle; any other polyline is
					// drawn as an outline, closed when Closed is set.
					if (polyline.ShowPaint && polyline.Points.Count == 3)
					{
						// Indices are taken before AddVertex appends the points, so they name the
						// three vertices about to be added; with 6 existing vertices the triangle
						// is (6, 7, 8).
						short p3 = (short)(shadingFaceItem.VertexCount + 2);
						short p2 = (short)(shadingFaceItem.VertexCount + 1);
						shadingFaceItem.AddTriangle((short)shadingFaceItem.VertexCount, p2, p3);
						shadingFaceItem.AddVertex(polyline.Points);
					}
					else
					{
						var isLoop = polyline.Closed;
						shadingLineItem.AddPrimitive(polyline.Points, isLoop);
					}
					continue;
				}

				if (primitive.GetType() == typeof(Circle))
				{
					var circle = (Circle)primitive;
					if (circle.ShowPaint)
					{
						shadingFaceItem.AddPrimitive(circle.Shape);
					}
					else
					{
						shadingLineItem.AddPrimitive(circle.Shape);
					}
					continue;
				}
			}

			// The face item is added to the entity before the line item.
			shadingEntity.Add(shadingFaceItem);
			shadingEntity.Add(shadingLineItem);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// スケール
		/// </summary>
		/// <param name="scale">スケール値</param>
		public override void Scale(double scale)
		{
			base.Scale(scale);
			// Mark sizes scale with the geometry, so after Scale(2) a length of 3 becomes 6.
			MarkSize.Scale((float)scale);
		}
		//------------------------------------------------------------------
		/// <summary>
		/// 設定
		/// </summary>
		/// <param name="targetName">対象名</param>
		/// <param name="parameter">パラメータ設定クラス</param>
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			base.SetParameter(targetName, parameter);

			// Read under the same suffixes as Read and Write, after the base class has taken its
			// own values.
			parameter.GetValue(targetName + "MarkTypeS", ref MarkTypeS);
			parameter.GetValue(targetName + "MarkTypeE", ref MarkTypeE);
			parameter.GetValue(targetName + "MarkSizeLength", ref MarkSize.Length);
			parameter.GetValue(targetName + "MarkSizeWidth", ref MarkSize.Width);
			parameter.GetValue(targetName + "MarkSizeDiameter", ref MarkSize.Diameter);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// メモリ上に作成したオーバーラップチェック用のプリミティブが、同一かを判定
		/// </summary>
		/// <param name="prim">対象プリミティブ</param>
		/// <returns>判定結果</returns>
		public override bool IsNearPrimitiveForOverlapEntity(Primitive prim)
		{
			// Two primitives count as the same only if both endpoints are near-equal, the mark types
			// match exactly and every mark dimension is near-equal.
			var lineArrowed = prim as LineArrowed;
			if (lineArrowed == null)
			{
				return false;
			}

			if (!Shape.S.IsNear(lineArrowed.Shape.S) || !Shape.E.IsNear(lineArrowed.Shape.E))
			{
				return false;
			}

			if (MarkTypeS != lineArrowed.MarkTypeS)
			{
				return false;
			}

			if (MarkTypeE != lineArrowed.MarkTypeE)
			{
				return false;
			}

			if (!Calc.IsNearValue((double)MarkSize.Length, (double)lineArrowed.MarkSize.Length))
			{
				return false;
			}

			if (!Calc.IsNearValue((double)MarkSize.Width, (double)lineArrowed.MarkSize.Width))
			{
				return false;
			}

			if (!Calc.IsNearValue((double)MarkSize.Diameter, (double)lineArrowed.MarkSize.Diameter))
			{
				return false;
			}

			return true;
		}
		//===========================================================================
		//***************************************************************************
		/// <summary>
		/// 自プリミティブ(線矢印)から、矢印プリミティブを作成 shading表示などで使用
		/// </summary>
		/// <param name="scaleModel">モデルスケール 測定/表示等の拡大縮小</param>
		/// <param name="scalePaper">ペーパースケール 印刷等の拡大縮小</param>
		/// <returns>作成プリミティブリスト</returns>
		protected PrimitiveList CreatePrimitiveLineArrowed(double scaleModel, double scalePaper)
		{
			// Result order is the shaft Line first, then the start-mark parts, then the end-mark
			// parts.
			PrimitiveList copyPrimitives = new PrimitiveList();

			var copyPrimitive = new Line();
			// The shaft copies the Line fields of this primitive, then both endpoints are
			// multiplied by scaleModel.
			copyPrimitive.Copy(this);
			copyPrimitive.Shape.S *= (float)scaleModel;
			copyPrimitive.Shape.E *= (float)scaleModel;
			copyPrimitives.Add(copyPrimitive);

			// Fixed +Z normal passed to ExplodeEdgeMark for both marks.
			var zPoint = new Math.Point(0, 0, 1);

			var copyMarkSize = MarkSize;
			var scale = (float)scalePaper;
			// Mark sizes are divided, not multiplied: a length of 4 with paper scale 2 becomes 2.
			// With a scale of 0 the float division gives infinity, or NaN for a size of 0.
			copyMarkSize.Diameter /= scale;
			copyMarkSize.Length /= scale;
			copyMarkSize.Width /= scale;

			// The start mark gets the negated shaft vector and the end mark the shaft vector
			// itself, both with Direction.Upper.
			var vec = -copyPrimitive.Shape.Vector;
			copyPrimitives.AddRange(ExplodeEdgeMark(MarkTypeS, EdgeMark.Direction.Upper, copyMarkSize, copyPrimitive.Shape.S, vec, zPoint, PenColor, PenWidth, PenPattern));

			vec = copyPrimitive.Shape.Vector;
			copyPrimitives.AddRange(ExplodeEdgeMark(MarkTypeE, EdgeMark.Direction.Upper, copyMarkSize, copyPrimitive.Shape.E, vec, zPoint, PenColor, PenWidth, PenPattern));

			return copyPrimitives;
		}
		//===========================================================================
	};
	//===========================================================================


	//===========================================================================
	/// <summary>
	/// ValleLia 矢印付き線(面上)
	/// </summary>
	[Serializable]
	public class LineArrowedPlane : Primitive
	{
		/// <summary>
		/// Pen and CG colour are held here, since this class derives from Primitive directly rather
		/// than from Line.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		public uint CGColor;

		/// <summary>
		/// Start of the segment; the end is Point + Vector * Length.
		/// </summary>
		public Math.Point Point;
		/// <summary>
		/// Plane normal passed to ExplodeEdgeMark and used as the bounding-box normal.
		/// </summary>
		public Math.Point Normal;
		public Math.Point Vector;
		/// <summary>
		/// Distance factor along Vector; the true length equals Length only when Vector has unit
		/// length.
		/// </summary>
		public double Length;

		public EdgeMark.Type MarkTypeS;
		public EdgeMark.Type MarkTypeE;
		public EdgeMark.Size MarkSize;

		/// <summary>
		/// Direction settings for each mark, persisted and compared, while the explode methods pass
		/// fixed Direction values to ExplodeEdgeMark.
		/// </summary>
		public EdgeMark.Direction MarkDirectionS;
		public EdgeMark.Direction MarkDirectionE;

		/// <summary>
		/// Always reports true.
		/// </summary>
		public override bool Is2D
		{
			get { return true; }
		}

		public Math.Point StartPoint
		{
			get { return Point; }
		}

		public Math.Point EndPoint
		{
			get
			{
				// With Point (0,0,0), Vector (1,0,0) and Length 10 the end point is (10,0,0).
				Math.Point vec = Vector * Length;
				Math.Point result = Point + vec;

				GC.KeepAlive(this);

				return result;
			}
		}

		public Math.Point MiddlePoint
		{
			get
			{
				// Half the length along Vector; the example above gives (5,0,0).
				Math.Point vec = Vector * (Length * 0.5);
				Math.Point result = Point + vec;

				GC.KeepAlive(this);

				return result;
			}
		}
		//------------------------------------------------------------------
		/// <summary>
		/// 複写
		/// </summary>
		/// <returns></returns>
		public override Primitive Clone()
		{
			LineArrowedPlane primitive = new LineArrowedPlane();
			primitive.Copy(this);
			return primitive;
		}
		//------------------------------------------------------------------
		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="sourcePrimitive">コピー元プリミティブ</param>
		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);
			LineArrowedPlane source = sourcePrimitive as LineArrowedPlane;
			// Every field is copied only when the source is a LineArrowedPlane; other sources
			// leave them as they were.
			if (source != null)
			{
				MarkTypeS = source.MarkTypeS;
				MarkTypeE = source.MarkTypeE;
				MarkSize = source.MarkSize;
				PenColor = source.PenColor;
				PenWidth = source.PenWidth;
				PenPattern = source.PenPattern;
				CGColor = source.CGColor;
				Point = source.Point;
				Normal = source.Normal;
				Vector = source.Vector;
				Length = source.Length;
				MarkDirectionS = source.MarkDirectionS;
				MarkDirectionE = source.MarkDirectionE;
			}
		}
		//------------------------------------------------------------------
		/// <summary>
		/// 辞書からパラメータ読取り
		/// </summary>
		/// <param name="reader">辞書読取り</param>
		/// <param name="key">キー</param>
		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);

			// Normal and Vector are read as vectors and Point as a point; the key suffixes match
			// Write.
			reader.ReadInt16(key + "PenColor", ref PenColor);
			reader.ReadInt16(key + "PenWidth", ref PenWidth);
			reader.ReadInt16(key + "PenPattern", ref PenPattern);
			reader.ReadUInt32(key + "CGColor", ref CGColor);
			reader.ReadVector(key + "Normal", ref Normal);
			reader.ReadVector(key + "Vector", ref Vector);
			reader.ReadPoint(key + "Point", ref Point);
			reader.ReadDouble(key + "Length", ref Length);
			reader.ReadEnum(key + "MarkTypeS", ref MarkTypeS);
			reader.ReadEnum(key + "MarkTypeE", ref MarkTypeE);
			reader.ReadSingle(key + "MarkSizeLength", ref MarkSize.Length);
			reader.ReadSingle(key + "MarkSizeWidth", ref MarkSize.Width);
			reader.ReadSingle(key + "MarkSizeDiameter", ref MarkSize.Diameter);
			reader.ReadEnum(key + "MarkDirectionS", ref MarkDirectionS);
			reader.ReadEnum(key + "MarkDirectionE", ref MarkDirectionE);
		}
		//------------------------------------------------------------------
		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			writer.WriteInt16(key + "PenColor", PenColor);
			writer.WriteInt16(key + "PenWidth", PenWidth);
			writer.WriteInt16(key + "PenPattern", PenPattern);
			writer.WriteUInt32(key + "CGColor", CGColor);
			writer.WriteVector(key + "Normal", Normal);
			writer.WriteVector(key + "Vector", Vector);
			writer.WritePoint(key + "Point", Point);
			writer.WriteDouble(key + "Length", Length);
			writer.WriteEnum(key + "MarkTypeS", MarkTypeS);
			writer.WriteEnum(key + "MarkTypeE", MarkTypeE);
			writer.WriteSingle(key + "MarkSizeLength", MarkSize.Length);
			writer.WriteSingle(key + "MarkSizeWidth", MarkSize.Width);
			writer.WriteSingle(key + "MarkSizeDiameter", MarkSize.Diameter);
			writer.WriteEnum(key + "MarkDirectionS", MarkDirectionS);
			writer.WriteEnum(key + "MarkDirectionE", MarkDirectionE);
		}
		//------------------------------------------------------------------
		/// <summary>
		/// 隠線図情報 内部投影線図インスタンスに登録
		/// </summary>
		/// <param name="hiddenEntity">隠線図情報 内部投影線図インスタンス</param>
		/// <param name="drawingSurface">描画対象インスタンス</param>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
		}
		//------------------------------------------------------------------
		/// <summary>
		/// The line and its end marks as primitives in model space: a Line carrying this
		/// primitive's display flags and pen, then the start mark (along the reversed vector, so it
		/// points outward) and the end mark. markScale divides the mark sizes, as the shaded view
		/// does with its scale.
		/// </summary>
		private PrimitiveList CreatePrimitiveLineArrowedPlane(double markScale)
		{
			PrimitiveList list = new PrimitiveList();

			Line line = new Line();
			// Line.Copy takes the base Primitive state; the pen, CG colour and endpoints are then
			// set from this primitive's own fields.
			line.Copy(this);
			line.PenColor = PenColor;
			line.PenWidth = PenWidth;
			line.PenPattern = PenPattern;
			line.CGColor = CGColor;
			line.Shape.S = StartPoint;
			line.Shape.E = EndPoint;
			list.Add(line);

			EdgeMark.Size markSize = MarkSize;
			float scale = (float)markScale;
			markSize.Diameter /= scale;
			markSize.Length /= scale;
			markSize.Width /= scale;

			Math.Point vector = -Vector;
			// The marks lie in the plane given by Normal, where LineArrowed passes a fixed +Z.
			list.AddRange(ExplodeEdgeMark(MarkTypeS, EdgeMark.Direction.Upper, markSize, StartPoint, vector, Normal, PenColor, PenWidth, PenPattern));
			list.AddRange(ExplodeEdgeMark(MarkTypeE, EdgeMark.Direction.Upper, markSize, EndPoint, Vector, Normal, PenColor, PenWidth, PenPattern));
			return list;
		}
		//------------------------------------------------------------------
		/// <summary>
		/// 描画図形要素を追加
		/// </summary>
		/// <param name="drawEntity">描画図形要素</param>
		/// <param name="drawingSurface">描画対象インスタンス</param>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			// Only NoneShowPart returns early here; the shading and explode paths also return for
			// HideShowPart.
			if (NoneShowPart)
			{
				return;
			}
			// Each part applies the surface transform itself when it adds its items.
			PrimitiveList list = CreatePrimitiveLineArrowedPlane(1.0);
			for (int i = 0; i < list.Count; i++)
			{
				list[i].AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
		}
		//------------------------------------------------------------------
		/// <summary>
		/// シェーディング図形要素を追加
		/// </summary>
		/// <param name="shadingEntity">シェーディング図形要素</param>
		/// <param name="createSettings">作成設定</param>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			if (NoneShowPart || HideShowPart)
			{
				return;
			}
			// The face and line items take the CG colour and the alpha type, as in LineArrowed.
			ShadingLineItem shadingLineItem = new ShadingLineItem { Color = CGColor, AlphaType = ShadingAlphaType };
			ShadingFaceItem shadingFaceItem = new ShadingFaceItem { Color = CGColor, AlphaType = ShadingAlphaType };

			// As in LineArrowed, lines and open polylines become line items, filled triangles and
			// filled circles become faces.
			PrimitiveList list = CreatePrimitiveLineArrowedPlane(createSettings.Scale);
			for (int i = 0; i < list.Count; i++)
			{
				Primitive primitive = list[i];
				if (primitive.GetType() == typeof(Line))
				{
					shadingLineItem.AddPrimitive(((Line)primitive).Shape);
				}
				else if (primitive.GetType() == typeof(Polyline))
				{
					Polyline polyline = (Polyline)primitive;
					if (polyline.ShowPaint && polyline.Points.Count == 3)
					{
						// Indices refer to vertices about to be appended: with VertexCount 3 the
						// triangle is (3, 4, 5).
						short p0 = (short)shadingFaceItem.VertexCount;
						shadingFaceItem.AddTriangle(p0, (short)(p0 + 1), (short)(p0 + 2));
						shadingFaceItem.AddVertex(polyline.Points);
					}
					else
					{
						shadingLineItem.AddPrimitive(polyline.Points, polyline.Closed);
					}
				}
				else if (primitive.GetType() == typeof(Circle))
				{
					Circle circle = (Circle)primitive;
					if (circle.ShowPaint)
					{
						shadingFaceItem.AddPrimitive(circle.Shape);
					}
					else
					{
						shadingLineItem.AddPrimitive(circle.Shape);
					}
				}
			}
			// Added face first, then line, matching LineArrowed.
			shadingEntity.Add(shadingFaceItem);
			shadingEntity.Add(shadingLineItem);
		}
		//------------------------------------------------------------------
		/// <summary>
		/// 取得
		/// </summary>
		/// <param name="targetName">対象名</param>
		/// <param name="parameter">パラメータ設定クラス</param>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			// The same keys that SetParameter reads.
			parameter.SetValue(targetName + "Point", Point);
			// Pen fields and CG colour are not written here; only geometry and mark settings are.
			parameter.SetValue(targetName + "Normal", Normal);
			parameter.SetValue(targetName + "Vector", Vector);
			parameter.SetValue(targetName + "Length", Length);
			parameter.SetValue(targetName + "MarkTypeS", MarkTypeS);
			parameter.SetValue(targetName + "MarkTypeE", MarkTypeE);
			parameter.SetValue(targetName + "MarkSizeLength", MarkSize.Length);
			parameter.SetValue(targetName + "MarkSizeWidth", MarkSize.Width);
			parameter.SetValue(targetName + "MarkSizeDiameter", MarkSize.Diameter);
			parameter.SetValue(targetName + "MarkDirectionS", MarkDirectionS);
			parameter.SetValue(targetName + "MarkDirectionE", MarkDirectionE);
		}
		//------------------------------------------------------------------
		/// <summary>
		/// 線図作成 2次元
		/// </summary>
		/// <param name="explode2DSettings">2次元分解設定情報</param>
		/// <param name="drawingSurface">描画対象インスタンス</param>
		/// <param name="envelopeData">包絡データ</param>
		/// <returns>作成プリミティブ</returns>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
		{
			PrimitiveList list = new PrimitiveList();

			// Returns an empty list rather than null when hidden or when only paint is requested,
			// so callers can always add the result.
			if (NoneShowPart || HideShowPart || explode2DSettings.PaintOnly)
			{
				return list;
			}

			// A clone is transformed so this primitive's own coordinates are not changed.
			LineArrowedPlane temp = (LineArrowedPlane)Clone();

			Matrix mat = drawingSurface.TransformMatrix;
			// Order is rotate, scale, then move, so the offset is added after rotation and is
			// neither rotated nor scaled.
			temp.Rotate(mat);
			// This class's Scale changes Point and Length only, so the marks below use the stored
			// MarkSize in their own units.
			temp.Scale(drawingSurface.TransformScale);
			Math.Point offset = drawingSurface.TransformOffset;
			temp.Move(offset);

			// The shaft gets only the pen fields; it is built from the transformed start and end
			// points.
			Line p = new Line();
			p.PenColor = temp.PenColor;
			p.PenWidth = temp.PenWidth;
			p.PenPattern = temp.PenPattern;
			Math.Point start = temp.Point;
			p.Shape.S = start;
			Math.Point end = temp.EndPoint;
			p.Shape.E = end;
			// The shaft and each mark part set HL_NoneHiddenLine before being exploded.
			p.HL_NoneHiddenLine = true;
			// The parts are already in surface coordinates, so they are exploded through the
			// overload without a drawing surface and with null envelope data.
			list.AddRange(p.Explode2D(explode2DSettings, (EnvelopeData)null));

			Math.Point pVec = new Math.Point();
			pVec = temp.Vector;
			// pVec now holds the direction used for the start mark, taken from the clone's vector
			// after Reverse().
			pVec.Reverse();
			Math.Point vecPoint = temp.Point;
			// The mark sizes come from this instance's MarkSize, and both marks use
			// Direction.Upper.
			PrimitiveList startMarks = ExplodeEdgeMark(MarkTypeS, EdgeMark.Direction.Upper, MarkSize, vecPoint, pVec, temp.Normal, temp.PenColor, temp.PenWidth, temp.PenPattern);
			for (int j = 0; j < startMarks.Count; j++)
			{
				startMarks[j].HL_NoneHiddenLine = true;
				list.AddRange(startMarks[j].Explode2D(explode2DSettings, (EnvelopeData)null));
			}

			// End mark sits at the transformed end point and uses the clone's vector as given.
			Math.Point e = temp.EndPoint;
			PrimitiveList endMarks = ExplodeEdgeMark(MarkTypeE, EdgeMark.Direction.Upper, MarkSize, e, temp.Vector, temp.Normal, temp.PenColor, temp.PenWidth, temp.PenPattern);
			for (int i = 0; i < endMarks.Count; i++)
			{
				endMarks[i].HL_NoneHiddenLine = true;
				list.AddRange(endMarks[i].Explode2D(explode2DSettings, (EnvelopeData)null));
			}

			return list;
		}
		//------------------------------------------------------------------
		/// <summary>
		/// 線図作成 3次元
		/// </summary>
		/// <param name="explode3DSettings">3次元分解設定情報</param>
		/// <returns>作成プリミティブ</returns>
		public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
		{
			// Returns null, not an empty list, when the part is hidden.
			if (NoneShowPart || HideShowPart)
			{
				return null;
			}

			// Works in model coordinates: the clone is not transformed, only its mark size is
			// changed.
			LineArrowedPlane temp = (LineArrowedPlane)Clone();

			Line line = new Line();
			line.PenColor = temp.PenColor;
			line.PenWidth = temp.PenWidth;
			line.PenPattern = temp.PenPattern;
			Math.Point start = temp.Point;
			line.Shape.S = start;
			Math.Point end = temp.EndPoint;
			line.Shape.E = end;
			PrimitiveList list = new PrimitiveList();
			list.Add(line);

			Math.Point pVec = new Math.Point();
			pVec = temp.Vector;
			pVec.Reverse();
			// Mark sizes are divided by the settings scale: scale 2 turns a length of 4 into 2.
			temp.MarkSize.Scale((float)(1.0 / explode3DSettings.Scale));
			Math.Point vecPoint = temp.Point;
			// The start mark uses Direction.AlongVector with the reversed vector; the end mark
			// below uses Direction.VertVectorNormal, and the parts are added without further
			// exploding.
			PrimitiveList startMarks = ExplodeEdgeMark(MarkTypeS, EdgeMark.Direction.AlongVector, temp.MarkSize, vecPoint, pVec, temp.Normal, temp.PenColor, temp.PenWidth, temp.PenPattern);
			for (int j = 0; j < startMarks.Count; j++)
			{
				list.Add(startMarks[j]);
			}

			Math.Point e = temp.EndPoint;
			PrimitiveList endMarks = ExplodeEdgeMark(MarkTypeE, EdgeMark.Direction.VertVectorNormal, temp.MarkSize, e, temp.Vector, temp.Normal, temp.PenColor, temp.PenWidth, temp.PenPattern);
			for (int i = 0; i < endMarks.Count; i++)
			{
				list.Add(endMarks[i]);
			}

			return list;
		}
		//------------------------------------------------------------------
		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="vector">移動ベクトル</param>
		public override void Move(Math.Point vector)
		{
			// Only the start point moves; direction, normal and length are unchanged, so the whole
			// segment translates.
			Point += vector;
		}
		//------------------------------------------------------------------
		/// <summary>
		/// 回転
		/// </summary>
		/// <param name="mat">回転移行行列</param>
		public override void Rotate(Matrix mat)
		{
			// Point, Normal and Vector are all transformed; Length is left unchanged.
			Point *= mat;
			Normal *= mat;
			Vector *= mat;
		}
		//------------------------------------------------------------------
		/// <summary>
		/// スケール
		/// </summary>
		/// <param name="scale">スケール値</param>
		public override void Scale(double scale)
		{
			// Scaling Point and Length together scales the end point too: Point (1,2,0) with
			// Length 5 and scale 2 gives Point (2,4,0) and Length 10, so the end becomes 2·(P +
			// V·5). Normal, Vector and MarkSize are not changed.
			Point *= scale;

			Length = Length * scale;

		}
		//------------------------------------------------------------------
		/// <summary>
		/// 反転
		/// </summary>
		/// <param name="x">X軸方向反転 true:反転する</param>
		/// <param name="y">Y軸方向反転 true:反転する</param>
		/// <param name="z">Z軸方向反転 true:反転する</param>
		public override void Reverse(bool x, bool y, bool z)
		{
			// Each chosen axis is mirrored for the point and both directions; Length stays the
			// same.
			Point.Reverse(x, y, z);
			Normal.Reverse(x, y, z);
			Vector.Reverse(x, y, z);
		}
		//------------------------------------------------------------------
		/// <summary>
		/// 外形枠情報
		/// </summary>
		/// <returns>外形枠情報 値を保持するインスタンス</returns>
		public override Box GetBoundingBox()
		{
			// A flat box: its width is the segment length, height and depth are 0, and it is
			// centred on MiddlePoint and oriented by Normal and Vector. Length 10 from the origin
			// along +X gives width 10 centred at (5,0,0).
			Box result = default(Box);
			result.Width = Length;
			result.Height = 0.0;
			result.Depth = 0.0;
			Math.Point middlePoint = MiddlePoint;
			result.Center = middlePoint;
			result.Normal = Normal;
			result.Vector = Vector;
			return result;
		}
		//------------------------------------------------------------------
		/// <summary>
		/// 設定
		/// </summary>
		/// <param name="targetName">対象名</param>
		/// <param name="parameter">パラメータ設定クラス</param>
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			// Keys mirror GetParameter, so the values it writes can be read back here under the
			// same target name.
			parameter.GetValue(targetName + "Point", ref Point);
			parameter.GetValue(targetName + "Normal", ref Normal);
			parameter.GetValue(targetName + "Vector", ref Vector);
			parameter.GetValue(targetName + "Length", ref Length);
			parameter.GetValue(targetName + "MarkTypeS", ref MarkTypeS);
			parameter.GetValue(targetName + "MarkTypeE", ref MarkTypeE);
			parameter.GetValue(targetName + "MarkSizeLength", ref MarkSize.Length);
			parameter.GetValue(targetName + "MarkSizeWidth", ref MarkSize.Width);
			parameter.GetValue(targetName + "MarkSizeDiameter", ref MarkSize.Diameter);
			parameter.GetValue(targetName + "MarkDirectionS", ref MarkDirectionS);
			parameter.GetValue(targetName + "MarkDirectionE", ref MarkDirectionE);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// 寸法値 パラメトリックポイント指定 パラメータから値取得設定
		/// </summary>
		/// <param name="targetName">対象名</param>
		/// <param name="parameter">対象名から値を取得する設定情報</param>
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// 寸法値 パラメトリック軸指定 パラメータから値取得設定
		/// </summary>
		/// <param name="vectorBaseAxis">基底軸</param>
		/// <param name="axis">パラメトリック軸指定</param>
		/// <param name="targetName">対象名</param>
		/// <param name="parameter">対象名から値を取得する設定情報</param>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// ペン色を取得
		/// </summary>
		/// <returns>設定値</returns>
		public override short GetPenColor()
		{
			return PenColor;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// ペン幅を取得
		/// </summary>
		/// <returns>設定値</returns>
		public override short GetPenWidth()
		{
			return PenWidth;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// ペン パターンを取得
		/// </summary>
		/// <returns>設定値</returns>
		public override short GetPenPattern()
		{
			return PenPattern;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// ハッチ 斜線種 取得
		/// </summary>
		/// <returns>設定値</returns>
		public override short GetHatchStyle()
		{
			// This primitive has no hatch: the hatch getters return 0 and the hatch setters
			// discard their value.
			return 0;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// ハッチ 線間隔 取得
		/// </summary>
		/// <returns>設定値</returns>
		public override float GetHatchPitch()
		{
			return 0;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// ハッチ 線幅 取得
		/// </summary>
		/// <returns>設定値</returns>
		public override short GetHatchWidth()
		{
			return 0;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// カラーペイント CG色指定を取得
		/// </summary>
		/// <returns>設定値</returns>
		public override uint GetCGColor()
		{
			return CGColor;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// ペン色を設定
		/// </summary>
		/// <param name="penColor">設定値</param>
		public override void SetPenColor(short penColor)
		{
			PenColor = penColor;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// ペン幅を設定
		/// </summary>
		/// <param name="penWidth">設定値</param>
		public override void SetPenWidth(short penWidth)
		{
			PenWidth = penWidth;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// ペン パターンを設定
		/// </summary>
		/// <param name="penPattern">設定値</param>
		public override void SetPenPattern(short penPattern)
		{
			PenPattern = penPattern;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// ハッチ 斜線種 設定
		/// </summary>
		/// <param name="hatchStyle">設定値</param>
		public override void SetHatchStyle(short hatchStyle)
		{
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// ハッチ 線間隔 設定
		/// </summary>
		/// <param name="hatchPitch">設定値</param>
		public override void SetHatchPitch(float hatchPitch)
		{
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// ハッチ 線幅 設定
		/// </summary>
		/// <param name="hatchWidth">設定値</param>
		public override void SetHatchWidth(short hatchWidth)
		{
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// カラーペイント CG色指定を設定
		/// </summary>
		/// <param name="cgColor">設定値</param>
		public override void SetCGColor(uint cgColor)
		{
			CGColor = cgColor;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// 基準表示点取得
		/// </summary>
		/// <returns>基準表示点</returns>
		public override Math.Point GetBasePoint()
		{
			// Middle of the segment, the same point used as the bounding-box centre.
			return MiddlePoint;
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// メモリ上に作成したオーバーラップチェック用のプリミティブが、同一かを判定
		/// </summary>
		/// <param name="prim">対象プリミティブ</param>
		/// <returns>判定結果</returns>
		public override bool IsNearPrimitiveForOverlapEntity(Primitive prim)
		{
			LineArrowedPlane lineArrowPlane = prim as LineArrowedPlane;
			if (lineArrowPlane == null)
			{
				return false;
			}

			// The start point, normal and direction are compared separately, so the same segment
			// stored from the other end, with Vector reversed, does not match.
			if (!Point.IsNear(lineArrowPlane.Point))
			{
				return false;
			}

			if (!Normal.IsNear(lineArrowPlane.Normal))
			{
				return false;
			}

			if (!Vector.IsNear(lineArrowPlane.Vector))
			{
				return false;
			}

			// Scalar values are compared within Calc.IsNearValue's tolerance, and the enum values
			// must match exactly.
			if (!Calc.IsNearValue(Length, lineArrowPlane.Length))
			{
				return false;
			}

			if (MarkTypeS != lineArrowPlane.MarkTypeS)
			{
				return false;
			}

			if (MarkTypeE != lineArrowPlane.MarkTypeE)
			{
				return false;
			}

			if (!Calc.IsNearValue((double)MarkSize.Diameter, (double)lineArrowPlane.MarkSize.Diameter))
			{
				return false;
			}

			if (!Calc.IsNearValue((double)MarkSize.Length, (double)lineArrowPlane.MarkSize.Length))
			{
				return false;
			}

			if (!Calc.IsNearValue((double)MarkSize.Width, (double)lineArrowPlane.MarkSize.Width))
			{
				return false;
			}

			// The mark directions must also match; the first differing field returns false.
			if (MarkDirectionS != lineArrowPlane.MarkDirectionS)
			{
				return false;
			}

			if (MarkDirectionE != lineArrowPlane.MarkDirectionE)
			{
				return false;
			}

			return true;
		}
	};
	//===========================================================================
}
