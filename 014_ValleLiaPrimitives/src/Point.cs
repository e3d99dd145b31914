/*
 * Point primitive that stores one location with pen color, width, pattern and a mark type. Drawing
 * copies the location, applies the drawing surface's matrix and then its scale, and registers a
 * GDI point item. Explode2D and DeleteRange decide whether to keep this instance by testing its
 * bounding box or location against a range, and CuttingForExplode2D reuses DeleteRange. The same
 * key suffixes are used by Read/Write and Get/SetParameter, so stored and parameter data stay
 * aligned. Hatch and shading colour do not apply here: their getters return 0 and their setters
 * ignore input, while a cube can be shaded with a colour supplied by the caller.
 */
using System;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Shading;

namespace ValleLia.Primitives
{
	/// <summary>
	/// ポイントプリミティブ
	/// </summary>
	[Serializable]
	public class Point : Primitive
	{
		/// <summary>
		/// 色
		/// </summary>
		public short PenColor;

		/// <summary>
		/// 線の太さ
		/// </summary>
		public short PenWidth;

		/// <summary>
		/// 線の模様
		/// </summary>
		public short PenPattern;

		/// <summary>
		/// ポイントの種類
		/// </summary>
		public PointMark.Type Type;

		/// <summary>
		/// ポイントの位置
		/// </summary>
		public ValleLia.Math.Point Location;

		/// <summary>
		/// 2D面か判定
		/// </summary>
		public override bool Is2D => true;

		/// <summary>
		/// 複製
		/// </summary>
		/// <returns></returns>
		public override Primitive Clone()
		{
			// A blank Point is created and filled by Copy, so base-class state and the Point
			// fields both come from this instance.
			Point newPrimitive = new Point();
			newPrimitive.Copy(this);
			return newPrimitive;
		}

		/// <summary>
		/// 複写
		/// </summary>
		/// <param name="sourcePrimitive"></param>
		public override void Copy(Primitive sourcePrimitive)
		{
			// Base state is copied first and regardless of the source type; the Point fields below
			// are copied only when the source is a Point, otherwise they keep their current
			// values.
			base.Copy(sourcePrimitive);

			if (sourcePrimitive is Point export)
			{
				PenColor = export.PenColor;
				PenWidth = export.PenWidth;
				PenPattern = export.PenPattern;
				Type = export.Type;
				Location = export.Location;
			}
		}

		/// <summary>
		/// 読込み
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="key"></param>
		public override void Read(DictionaryReader reader, string key)
		{
			// Keys are the caller's prefix plus a fixed suffix, so key "P1" reads "P1PenColor".
			// Write uses the same suffixes, so renaming one side breaks loading of saved data.
			base.Read(reader, key);

			reader.ReadInt16($"{key}PenColor", ref PenColor);
			reader.ReadInt16($"{key}PenWidth", ref PenWidth);
			reader.ReadInt16($"{key}PenPattern", ref PenPattern);
			reader.ReadEnum($"{key}Type", ref Type);
			reader.ReadPoint($"{key}Location", ref Location);
		}

		/// <summary>
		/// Writes the same suffixes that Read reads; keep the two lists in step.
		/// </summary>
		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			writer.WriteInt16($"{key}PenColor", PenColor);
			writer.WriteInt16($"{key}PenWidth", PenWidth);
			writer.WriteInt16($"{key}PenPattern", PenPattern);
			writer.WriteEnum($"{key}Type", Type);
			writer.WritePoint($"{key}Location", Location);
		}

		/// <summary>
		/// 描画項目の登録
		/// </summary>
		/// <param name="drawEntity"></param>
		/// <param name="drawingSurface"></param>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			//一部を隠す色の場合は描画しない
			if (NoneShowPart)
				return;

			// The transform result is assigned to this local, so the stored Location is not
			// reassigned by drawing.
			ValleLia.Math.Point point = Location;

			//変換マトリクスによる変換
			if (drawingSurface != null)
			{
				// The matrix is applied before the scale.
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				point *= transformMatrix;
				point *= drawingSurface.TransformScale;
			}

			GdiPointItem gdiPointItem = new GdiPointItem();
			// HideShowPart still registers the item but flags it hidden, whereas NoneShowPart
			// returns above without registering anything.
			gdiPointItem.Hide = HideShowPart;
			gdiPointItem.PenColor = PenColor;
			gdiPointItem.Point = point;
			gdiPointItem.Type = Type;
			drawEntity.AddGdiItem(gdiPointItem);
		}

		/// <summary>
		/// 隠線グループの項目を登録
		/// </summary>
		/// <param name="hiddenEntity">マージされる隠線グループ</param>
		/// <param name="drawingSurface"></param>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			// Points add nothing to hidden-line processing.
			return;
		}

		/// <summary>
		/// シェーディング項目を登録
		/// </summary>
		/// <param name="shadingEntity">マージされるシェーディング</param>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			// Normal shading adds nothing for a point; a cube for a point is built only through
			// AddShadingItemsToCubePoint with a caller-given colour.
			return;
		}

		/// <summary>
		/// 2D分離
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			// The result is either empty or holds this same instance, not a clone.
			PrimitiveList result = new PrimitiveList();

			ValleLia.Math.Box primitiveBoundingBox = GetBoundingBox();
			// The bounding box must be fully Inside the range; a crossing or outside result drops
			// the point, as do the two hide flags and a paint-only setting.
			if (explode2DSettings.Range.Contains3D(primitiveBoundingBox) == ValleLia.Math.Rectangle.ContainsRes.Inside
				&& !NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
			{
				result.Add(this);
			}
			return result;
		}

		/// <summary>
		/// 取り出し用の切取り
		/// </summary>
		/// <param name="explode2DSettings"></param>
		/// <param name="cuttingPoints"></param>
		/// <returns></returns>
		public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, PointArray cuttingPoints)
		{
			// Cutting delegates to DeleteRange with inside = true, so the point is kept when it
			// tests inside the cutting points.
			return DeleteRange(cuttingPoints, true);
		}

		/// <summary>
		/// 範囲でデータ削除
		/// </summary>
		/// <param name="rangePoints">範囲点列</param>
		/// <param name="inside">内側の点列</param>
		public override PrimitiveList DeleteRange(PointArray rangePoints, bool inside)
		{
			PrimitiveList notCuttingEdge = new PrimitiveList();

			// The result is a flag set tested bit by bit below.
			SpatialResult spatialResult = rangePoints.SpatialXY(Location);
			// && binds tighter than ||, so this reads OutsideCrossing || (inside && Inside) ||
			// (!inside && Outside); an OutsideCrossing result keeps the point whatever inside is.
			if ((spatialResult & SpatialResult.OutsideCrossing) != 0
				|| inside && (spatialResult & SpatialResult.Inside) != 0 || !inside && (spatialResult & SpatialResult.Outside) != 0)
			{
				notCuttingEdge.Add(this);
			}
			return notCuttingEdge;
		}

		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="vector">移動ベクトル</param>
		public override void Move(ValleLia.Math.Point vector)
		{
			// Moving is a translation by the vector.
			Location += vector;
		}

		/// <summary>
		/// 回転
		/// </summary>
		/// <param name="mat">回転マトリクス</param>
		public override void Rotate(Matrix mat)
		{
			Location *= mat;
		}

		/// <summary>
		/// 拡大縮小
		/// </summary>
		/// <param name="scaleX">X方向の拡大基率</param>
		/// <param name="scaleY">Y方向の拡大基率</param>
		/// <param name="scaleZ">Z方向の拡大基率</param>
		public override void Scale(double scaleX, double scaleY, double scaleZ)
		{
			// Each axis is scaled separately: (2,3,4) with factors (2,1,0) becomes (4,3,0).
			Location.X *= scaleX;
			Location.Y *= scaleY;
			Location.Z *= scaleZ;
		}

		/// <summary>
		/// 拡大縮小
		/// </summary>
		/// <param name="scale">拡大基率</param>
		public override void Scale(double scale)
		{
			// Uniform scaling multiplies the whole location by one factor.
			Location *= scale;
		}

		/// <summary>
		/// 反転
		/// </summary>
		/// <param name="x">x軸</param>
		/// <param name="y">y軸</param>
		/// <param name="z">z軸</param>
		public override void Reverse(bool x, bool y, bool z)
		{
			Location.Reverse(x, y, z);
		}

		/// <summary>
		/// バウンディングボックス取得
		/// </summary>
		/// <returns></returns>
		public override ValleLia.Math.Box GetBoundingBox()
		{
			ValleLia.Math.Box result = new ValleLia.Math.Box();

			// The box gets a 0.001 square footprint centred on Location, so a point at (5,5,0)
			// spans 4.9995 to 5.0005 in X and Y, with zero depth.
			result.Width = 0.001;
			result.Height = 0.001;
			result.Depth = 0;
			result.Center = Location;
			// Axes are fixed to Z as normal and X as direction, independent of any rotation
			// applied earlier.
			result.Normal = ValleLia.Math.Point.ZVector;
			result.Vector = ValleLia.Math.Point.XVector;

			return result;
		}

		/// <summary>
		/// パラメータの設定
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			// The same keys that SetParameter reads.
			parameter.SetValue($"{targetName}PenColor", PenColor);
			parameter.SetValue($"{targetName}PenWidth", PenWidth);
			parameter.SetValue($"{targetName}PenPattern", PenPattern);
			parameter.SetValue($"{targetName}Location", Location);
			parameter.SetValue($"{targetName}Type", Type);
		}

		/// <summary>
		/// Restores the same five fields under the keys GetParameter writes.
		/// </summary>
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue($"{targetName}PenColor", ref PenColor);
			parameter.GetValue($"{targetName}PenWidth", ref PenWidth);
			parameter.GetValue($"{targetName}PenPattern", ref PenPattern);
			parameter.GetValue($"{targetName}Location", ref Location);
			parameter.GetValue($"{targetName}Type", ref Type);
		}

		/// <summary>
		/// ポイントパラメータの取得
		/// </summary>
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
			// Only the location is exposed as a parametric point; GetParametricAxisParameter below
			// adds nothing.
			parameter.SetValue($"{targetName}Location", Location);
		}

		/// <summary>
		/// パラメトリック軸パラメータの取得
		/// </summary>
		public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
		}

		/// <summary>
		/// ペンの色を返す
		/// </summary>
		/// <returns></returns>
		public override short GetPenColor()
		{
			return PenColor;
		}

		/// <summary>
		/// ペンの幅を返す
		/// </summary>
		/// <returns></returns>
		public override short GetPenWidth()
		{
			return PenWidth;
		}

		/// <summary>
		/// ペンの模様を返す
		/// </summary>
		/// <returns></returns>
		public override short GetPenPattern()
		{
			return PenPattern;
		}

		/// <summary>
		/// ハッチの種類を返す
		/// </summary>
		/// <returns></returns>
		public override short GetHatchStyle()
		{
			// Hatch and shading values do not apply to points, so these getters return 0 and the
			// matching setters below ignore their input.
			return 0;
		}

		/// <summary>
		/// ハッチの細かさを返す
		/// </summary>
		/// <returns></returns>
		public override float GetHatchPitch()
		{
			return 0;
		}

		/// <summary>
		/// ハッチのペンの太さを返す
		/// </summary>
		/// <returns></returns>
		public override short GetHatchWidth()
		{
			return 0;
		}

		/// <summary>
		/// シェーディング色を返す
		/// </summary>
		/// <returns></returns>
		public override uint GetCGColor()
		{
			return 0;
		}

		/// <summary>
		/// ペンの色を設定
		/// </summary>
		/// <param name="penColor"></param>
		public override void SetPenColor(short penColor)
		{
			// Pen setters store the value as given, with no range check.
			PenColor = penColor;
		}

		/// <summary>
		/// ペンの幅を設定
		/// </summary>
		/// <param name="penWidth"></param>
		public override void SetPenWidth(short penWidth)
		{
			PenWidth = penWidth;
		}

		/// <summary>
		/// ペンの模様を設定
		/// </summary>
		/// <param name="penPattern"></param>
		public override void SetPenPattern(short penPattern)
		{
			PenPattern = penPattern;
		}

		/// <summary>
		/// ハッチの種類を設定
		/// </summary>
		/// <param name="hatchStyle"></param>
		public override void SetHatchStyle(short hatchStyle) { }

		/// <summary>
		/// ハッチの細かさを設定
		/// </summary>
		/// <param name="hatchPitch"></param>
		public override void SetHatchPitch(float hatchPitch) { }

		/// <summary>
		/// ハッチのペンの太さを設定
		/// </summary>
		/// <param name="hatchWidth"></param>
		public override void SetHatchWidth(short hatchWidth) { }

		/// <summary>
		/// シェーディング設定
		/// </summary>
		/// <param name="cgColor"></param>
		public override void SetCGColor(uint cgColor) { }

		/// <summary>
		/// ダミー点登録
		/// </summary>
		/// <param name="drawEntity"></param>
		/// <param name="drawingSurface"></param>
		public void AddDrawItemsToDummyPoint(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			//一部を隠す色の場合は描画しない
			if (NoneShowPart)
				return;

			// Uses the same matrix-then-scale transform as AddDrawItemsToDrawEntity.
			ValleLia.Math.Point point = Location;

			//変換マトリクスによる変換
			if (drawingSurface != null)
			{
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				point *= transformMatrix;
				point *= drawingSurface.TransformScale;
			}

			GdiPointItem gdiPointItem = new GdiPointItem();
			// The item is always hidden with mark type None and its pen colour is not set, so it
			// registers a transformed position without a visible mark.
			gdiPointItem.Hide = true;
			gdiPointItem.Point = point;
			gdiPointItem.Type = PointMark.Type.None;
			drawEntity.AddGdiItem(gdiPointItem);
		}

		/// <summary>
		/// シェーディング項目を登録
		/// </summary>
		/// <param name="shadingEntity">マージされるシェーディング</param>
		public void AddShadingItemsToCubePoint(ShadingEntity shadingEntity, ShadingCreateSettings createSettings, uint cgColor)
		{
			// Nothing is added unless point creation is enabled and neither hide flag is set.
			if (!createSettings.CreatePoint || NoneShowPart || HideShowPart)
				return;

			ShadingItem shadingItem = new ShadingItem();
			shadingItem.Color = cgColor;
			PointArray pointArray = new PointArray();

			// Edge length is a fixed 10 model units, not affected by Scale or the drawing surface.
			double dimension = 10;

			// The first four corners lie in the plane of Location ±5 in X and Y: index 0 (+,+), 1
			// (−,+), 2 (−,−), 3 (+,−); for Location (0,0,0) they are (5,5,0), (−5,5,0), (−5,−5,0),
			// (5,−5,0).
			ValleLia.Math.Point pointpXpYpZ = Location + ValleLia.Math.Point.XVector * dimension * 0.5 + ValleLia.Math.Point.YVector * dimension * 0.5;
			pointArray.Add(pointpXpYpZ);
			ValleLia.Math.Point pointmXpYpZ = Location - ValleLia.Math.Point.XVector * dimension * 0.5 + ValleLia.Math.Point.YVector * dimension * 0.5;
			pointArray.Add(pointmXpYpZ);
			ValleLia.Math.Point pointmXmYpZ = Location - ValleLia.Math.Point.XVector * dimension * 0.5 - ValleLia.Math.Point.YVector * dimension * 0.5;
			pointArray.Add(pointmXmYpZ);
			ValleLia.Math.Point pointpXmYpZ = Location + ValleLia.Math.Point.XVector * dimension * 0.5 - ValleLia.Math.Point.YVector * dimension * 0.5;
			pointArray.Add(pointpXmYpZ);
			// Indices 4 to 7 are corners 0 to 3 raised by 10 in Z, so the cube spans Location.Z to
			// Location.Z + 10 and is centred only in X and Y.
			ValleLia.Math.Point pointpXpYpZpZ = pointArray[0] + ValleLia.Math.Point.ZVector * dimension;
			pointArray.Add(pointpXpYpZpZ);
			ValleLia.Math.Point pointmXpYpZpZ = pointArray[1] + ValleLia.Math.Point.ZVector * dimension;
			pointArray.Add(pointmXpYpZpZ);
			ValleLia.Math.Point pointmXmYpZpZ = pointArray[2] + ValleLia.Math.Point.ZVector * dimension;
			pointArray.Add(pointmXmYpZpZ);
			ValleLia.Math.Point pointpXmYpZpZ = pointArray[3] + ValleLia.Math.Point.ZVector * dimension;
			pointArray.Add(pointpXmYpZpZ);

			int bottomVertexIndex;
			int topVertexIndex;
			int frontVertexIndex;
			int backVertexIndex;
			int leftVertexIndex;
			int rightVertexIndex;
			ValleLia.Math.Point normal = new ValleLia.Math.Point();

			normal = ValleLia.Math.Point.ZVector;
			normal.Reverse();
			// Each face adds four new vertices carrying that face's normal, so corners are
			// repeated per face (24 vertices in all); the base index is read from VertexCount
			// before adding so the indices passed next refer to these four.
			bottomVertexIndex = shadingItem.VertexCount;
			shadingItem.AddVertex(pointArray[3], normal);
			shadingItem.AddVertex(pointArray[2], normal);
			shadingItem.AddVertex(pointArray[1], normal);
			shadingItem.AddVertex(pointArray[0], normal);
			// AddTriangle receives four indices here, the face's corners in the order added;
			// indices are cast to short.
			shadingItem.AddTriangle((short)bottomVertexIndex, (short)(bottomVertexIndex + 1), (short)(bottomVertexIndex + 2), (short)(bottomVertexIndex + 3));

			normal = ValleLia.Math.Point.ZVector;
			topVertexIndex = shadingItem.VertexCount;
			shadingItem.AddVertex(pointArray[4], normal);
			shadingItem.AddVertex(pointArray[5], normal);
			shadingItem.AddVertex(pointArray[6], normal);
			shadingItem.AddVertex(pointArray[7], normal);
			shadingItem.AddTriangle((short)topVertexIndex, (short)(topVertexIndex + 1), (short)(topVertexIndex + 2), (short)(topVertexIndex + 3));

			// The front face is the one at −5 in Y, built from corners 2, 3, 7 and 6.
			normal = ValleLia.Math.Point.YVector;
			normal.Reverse();
			frontVertexIndex = shadingItem.VertexCount;
			shadingItem.AddVertex(pointArray[2], normal);
			shadingItem.AddVertex(pointArray[3], normal);
			shadingItem.AddVertex(pointArray[7], normal);
			shadingItem.AddVertex(pointArray[6], normal);
			shadingItem.AddTriangle((short)frontVertexIndex, (short)(frontVertexIndex + 1), (short)(frontVertexIndex + 2), (short)(frontVertexIndex + 3));

			normal = ValleLia.Math.Point.YVector;
			backVertexIndex = shadingItem.VertexCount;
			shadingItem.AddVertex(pointArray[0], normal);
			shadingItem.AddVertex(pointArray[1], normal);
			shadingItem.AddVertex(pointArray[5], normal);
			shadingItem.AddVertex(pointArray[4], normal);
			shadingItem.AddTriangle((short)backVertexIndex, (short)(backVertexIndex + 1), (short)(backVertexIndex + 2), (short)(backVertexIndex + 3));

			// The left face lies at −5 in X, using corners 1, 2, 6 and 5.
			normal = ValleLia.Math.Point.XVector;
			normal.Reverse();
			leftVertexIndex = shadingItem.VertexCount;
			shadingItem.AddVertex(pointArray[1], normal);
			shadingItem.AddVertex(pointArray[2], normal);
			shadingItem.AddVertex(pointArray[6], normal);
			shadingItem.AddVertex(pointArray[5], normal);
			shadingItem.AddTriangle((short)leftVertexIndex, (short)(leftVertexIndex + 1), (short)(leftVertexIndex + 2), (short)(leftVertexIndex + 3));

			normal = ValleLia.Math.Point.XVector;
			rightVertexIndex = shadingItem.VertexCount;
			shadingItem.AddVertex(pointArray[3], normal);
			shadingItem.AddVertex(pointArray[0], normal);
			shadingItem.AddVertex(pointArray[4], normal);
			shadingItem.AddVertex(pointArray[7], normal);
			shadingItem.AddTriangle((short)rightVertexIndex, (short)(rightVertexIndex + 1), (short)(rightVertexIndex + 2), (short)(rightVertexIndex + 3));

			// All six faces go into one shading item with the single given colour.
			shadingEntity.Add(shadingItem);
		}

		/// <summary>
		/// 代表点を返す
		/// </summary>
		/// <returns></returns>
		public override ValleLia.Math.Point GetBasePoint()
		{
			return Location;
		}

		/// <summary>
		/// 対象のプリミティブと同じ座標にあるか判定
		/// </summary>
		public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
		{
			// A primitive of another type is never near a point.
			if (!(primitive is Point targetPoint))
				return false;

			// Only the locations are compared, through Location.IsNear; pen fields and mark type
			// are ignored.
			return (Location.IsNear(targetPoint.Location));
		}

		/// <summary>
		/// 対象のプリミティブと近い状態か判定
		/// </summary>
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			// The single-tolerance overload passes the same epsilon for point, angle and size.
			return IsNear(primitive, epsilon, epsilon, epsilon);
		}
	}
}
