/*
 * Represents a flat rectangle with pen, hatch and fill settings plus a Math.Rectangle Shape
 * described by center, normal, in-plane Vector, width and height. Read/Write and Get/SetParameter
 * all map the same fields to keys made of a caller prefix plus the field name. The drawing and
 * hidden-line passes first multiply the shape by the surface matrix and scale, then build items.
 * Explode2D and DeleteRange split the rectangle into lines, hatch and paint primitives or a closed
 * polyline. Hatching is produced only when HatchStyle is nonzero and the application hatch table
 * returns a style.
 */
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives
{
	// C:	矩形
	[Serializable]
	public class Rectangle : Primitive
	{
		// プロパティ
		public short	PenColor;		// C  線色
		public short	PenWidth;		// C  線幅
		public short	PenPattern;		// C  線種
		public short	HatchStyle;		// C  ハッチング名称
		public float	HatchPitch;		// C  ハッチング倍率
		public short	HatchWidth;		// C  ハッチング線幅
		public uint		CGColor;		// C  塗りつぶし色
		/// <summary>
		/// The code reads Normal, Vector, Center, Width and Height from this shape and derives
		/// YVector, corners and edge lines from it.
		/// </summary>
		public Math.Rectangle	Shape;	// C  輪郭形状

		// 読み取り専用プロパティ
		// 該当オブジェクトが二次元図形である
		public override bool Is2D {
			// Marshals the bool result as a single byte for unmanaged callers.
			[return : MarshalAs(UnmanagedType.U1)]
			get { return true; }
		}


		// 矩形メッシュの生成
		public static Math.Mesh CreateMesh(Math.Rectangle shape, double gap)
		{
			// Gap zero gives one quad from the four corners; any nonzero gap, negative included,
			// gives an 8-vertex, 6-face box around the rectangle.
			Math.Mesh mesh = new Math.Mesh();

			if(gap == 0) {
				// When the normal has near-zero Z, the rectangle is edge-on and the mesh is
				// returned with no vertices or faces.
				if(!Calc.IsNearZero(shape.Normal.Z)) {
					// The normal is turned to face +Z before the corners are read, so the quad is
					// always built from the +Z-facing side.
					if(shape.Normal.Z < 0) shape.Normal.Reverse();
					for(int i = 0; i < 4; ++i) {
						PointF pointit = (PointF)shape.get_Edge(i);
						mesh.AddVertex(pointit);
					}
					// Indices refer to vertices in the order they were added, so 0..3 are the
					// corners from get_Edge.
					mesh.AddFace(0, 1, 2, 3);
				}
			} else {
				// 矩形のサイズを広げる
				double val2 = gap * 2;
				// Adding 2*gap moves each side out by gap; width 10 with gap 1 becomes 12.
				shape.Width = shape.Width + val2;		// ｘ方向
				shape.Height = shape.Height + val2;		// ｙ方向

				// 矩形を表裏に少しずらして六面体を作る
				PointF p;
				Math.Point pnt;

				// 矩形の中心位置を移動させる
				pnt = shape.Normal * gap;
				// The first cap lies gap behind the plane and the second 2*gap beyond it. With
				// center z=0, normal (0,0,1) and gap 1, vertices 0-3 sit at z=-1 and 4-7 at z=+1.
				shape.Center.op_SubtractionAssignment(pnt);

				// 上面
				for(int i = 0; i < 4; ++i) {
					p = (PointF)shape.get_Edge(i);
					mesh.AddVertex(p);
				}

				// 底面
				for(int i = 0; i < 4; ++i) {
					pnt = shape.Normal * gap * 2;
					p = (PointF)(shape.get_Edge(i) + pnt);
					mesh.AddVertex(p);
				}
				// The first cap lists its indices in reverse, so the two caps wind in opposite
				// directions.
				mesh.AddFace(3, 2, 1, 0);
				mesh.AddFace(4, 5, 6, 7);

				// 側面
				mesh.AddFace(0, 1, 5, 4);
				mesh.AddFace(1, 2, 6, 5);
				mesh.AddFace(2, 3, 7, 6);
				mesh.AddFace(3, 0, 4, 7);
			}

			return mesh;
		}

		// 該当クラスの複製を作成します。
		public override Primitive Clone()
		{
			// The fresh instance is filled through Copy, so base fields and rectangle fields go
			// through the same path.
			Rectangle dst = new Rectangle();
			dst.Copy(this);
			return dst;
		}


		// 元図形の内容を複製します。
		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);

			// A source that is not a Rectangle passes only the base fields through.
			Rectangle src = sourcePrimitive as Rectangle;
			if(src != null) {
				// パラメータのコピー
				PenColor = src.PenColor;
				PenWidth = src.PenWidth;
				PenPattern = src.PenPattern;
				HatchStyle = src.HatchStyle;
				HatchPitch = src.HatchPitch;
				HatchWidth = src.HatchWidth;
				CGColor = src.CGColor;
				Shape = src.Shape;
			}
		}

		// テキスト[.dat]から読み取ります。
		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);

			// Keys are the prefix plus the member name; nameof takes only the last identifier, so
			// with key "R" the keys are "RPenColor" and, for Shape.Normal, "RNormal".
			reader.ReadInt16(key + nameof(PenColor), ref PenColor);
			reader.ReadInt16(key + nameof(PenWidth), ref PenWidth);
			reader.ReadInt16(key + nameof(PenPattern), ref PenPattern);
			reader.ReadInt16(key + nameof(HatchStyle), ref HatchStyle);
			reader.ReadSingle(key + nameof(HatchPitch), ref HatchPitch);
			reader.ReadInt16(key + nameof(HatchWidth), ref HatchWidth);
			// When the file has no CGColor key, the fill color is taken as ARGB from the
			// application color table at the PenColor index, or 0 if that index is not enabled.
			if(!reader.ReadUInt32(key + nameof(CGColor), ref CGColor)) {
				int colorIndex = PenColor;
				if(Application.Colors.IsEnableIndex(colorIndex)) {
					colorIndex = PenColor;
					CGColor = (uint)Application.Colors[colorIndex].Color.ToArgb();
				} else {
					CGColor = 0;
				}
			}
			reader.ReadVector(key + nameof(Shape.Normal), ref Shape.Normal);
			reader.ReadVector(key + nameof(Shape.Vector), ref Shape.Vector);
			reader.ReadPoint(key + nameof(Shape.Center), ref Shape.Center);
			reader.ReadDouble(key + nameof(Shape.Width), ref Shape.Width);
			reader.ReadDouble(key + nameof(Shape.Height), ref Shape.Height);
		}


		// テキスト[.dat]へ書き込みます。
		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);
			// Keys and value types match Read one for one, so written data reads back the same;
			// CGColor is always written, so the fallback in Read only applies to data without that
			// key.
			writer.WriteInt16(key + nameof(PenColor), PenColor);
			writer.WriteInt16(key + nameof(PenWidth), PenWidth);
			writer.WriteInt16(key + nameof(PenPattern), PenPattern);
			writer.WriteInt16(key + nameof(HatchStyle), HatchStyle);
			writer.WriteSingle(key + nameof(HatchPitch), HatchPitch);
			writer.WriteInt16(key + nameof(HatchWidth), HatchWidth);
			writer.WriteUInt32(key + nameof(CGColor), CGColor);
			writer.WriteVector(key + nameof(Shape.Normal), Shape.Normal);
			writer.WriteVector(key + nameof(Shape.Vector), Shape.Vector);
			writer.WritePoint(key + nameof(Shape.Center), Shape.Center);
			writer.WriteDouble(key + nameof(Shape.Width), Shape.Width);
			writer.WriteDouble(key + nameof(Shape.Height), Shape.Height);
		}


		// 図形種類に合わせて、描画オブジェクトのリストを作成し、描画エンティティに追加します。
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			// Without a surface the items are built in model coordinates.
			Math.Rectangle rectangle = Shape;
			if(drawingSurface != null) {
				Matrix matrix = drawingSurface.TransformMatrix;
				rectangle *= matrix;
				rectangle *= drawingSurface.TransformScale;
			}

			// 輪郭線
			if(!NoneShowPart) {
				// 輪郭線の隠線処理
				if(!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart) {
					// Outline items are made when the hidden-line pass has not finished, when this
					// primitive opts out of hidden lines, or when it is a hidden part, which then
					// carries the Hide flag.
					GdiItem lineItem = new GdiItem();
					lineItem.Hide = HideShowPart;
					lineItem.PenColor = PenColor;
					lineItem.PenWidth = PenWidth;
					lineItem.PenPattern = PenPattern;
					lineItem.AddRectangle(rectangle);
					drawEntity.AddGdiItem(lineItem);

					// ハッチング
					if(HatchStyle != 0) {
						// The lookup uses the style index and pitch; a null result skips hatching
						// without error.
						HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, HatchPitch);
						if(hatchStyle != null) {
							GdiItem hatchItem = new GdiItem();
							hatchItem.Hide = HideShowPart;
							hatchItem.PenColor = PenColor;
							hatchItem.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
							// Hatch lines always use pattern 1, whatever PenPattern is.
							hatchItem.PenPattern = 1;
							hatchItem.AddHatch(rectangle, hatchStyle);
							drawEntity.AddGdiItem(hatchItem);
						}
					}
				}
			}

			// 塗りつぶし
			if(ShowPaint && !drawEntity.NonePaint && !Calc.IsNearZero(rectangle.Normal.Z)) { 
				FillItem fillItem = new FillItem();
				fillItem.PenColor = PenColor;
				fillItem.Alpha = AlphaPaint;
				fillItem.Always = AlwaysPaint;
				fillItem.AddRectangle(rectangle);
				drawEntity.AddFillItem(fillItem);
			}
		}


		// 図形種類に合わせて、隠線のオブジェクトのリストを作成し、隠線エンティティに追加します。
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			Math.Rectangle rectangle = Shape;
			if(drawingSurface != null) {
				Matrix matrix = drawingSurface.TransformMatrix;
				rectangle *= matrix;
				rectangle *= drawingSurface.TransformScale;
			}

			// 交線エンティティアイテムの作成
			HiddenEntityItem item = new HiddenEntityItem();
			// The item flag is the inverse of the primitive's opt-out flag.
			item.HiddenLineInEntity = (!HL_NotHiddenInEntity);
			item.Insulation = InsulationMesh;
			item.CrossLinePenColor = PenColor;
			item.CrossLinePenWidth = PenWidth;
			item.CrossLinePenPattern = PenPattern;

			// A flat mesh of the transformed rectangle has its back face removed and unused
			// vertices purged. The same mesh instance is then added to up to three of the lists
			// below.
			Math.Mesh shapeMesh = CreateMesh(rectangle, 0);
			shapeMesh.DeleteBackFace();
			shapeMesh.PurgeVertex();

			// 輪郭線の隠線処理
			if(!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine) {
				// Hidden-line outlines are only built for a visible, non-hidden part that takes
				// part in hidden lines, before the entity's pass has finished.
				HiddenLine outlineHiddenLine = new HiddenLine();
				outlineHiddenLine.PenColor = PenColor;
				outlineHiddenLine.PenWidth = PenWidth;
				outlineHiddenLine.PenPattern = PenPattern;
				outlineHiddenLine.AddRectangle(rectangle);
				item.HiddenLines.Add(outlineHiddenLine);

				// ハッチング
				if(HatchStyle != 0) {
					HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, HatchPitch);
					if(hatchStyle != null) {
						HiddenLine hatchHiddenLine = new HiddenLine();
						hatchHiddenLine.PenColor = PenColor;
						hatchHiddenLine.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
						hatchHiddenLine.PenPattern = 1;
						hatchHiddenLine.AddHatch(rectangle, hatchStyle);
						item.HiddenLines.Add(hatchHiddenLine);
					}
				}
			}

			// 隠面「ギャップ隠線メッシュ」
			if(!HL_NoneHideMesh && !HL_NoneGapHideMesh && hiddenEntity.Gap > 0) {
				// Each side runs from corner i to the next one; i=3 wraps to corner 0. GetGapRange
				// fills gapLine with four points when it returns true, and sides where it returns
				// false add nothing, so the mesh can be empty.
				PointF[] gapLine = new PointF[4];
				Math.Mesh gapHiddenMesh = new Math.Mesh();
				for(int i = 0; i < 4; ++i) {
					int point2 = i + 1 == 4 ? 0 : i + 1;
					PointF p = (PointF)rectangle.get_Edge(point2);
					if(Line.GetGapRange((PointF)rectangle.get_Edge(i), p, hiddenEntity.Gap, gapLine)) {
						gapHiddenMesh.AddVertexAndFace(gapLine);
					}
				}
				item.GapHideMeshes.Add(gapHiddenMesh);
			}

			// 隠面「交線メッシュ」の作成
			if(!HL_NoneCrossLineMesh) {
				item.CrossLineMeshes.Add(shapeMesh);
			}

			// 隠面「エンティティ内隠線メッシュ」の作成
			if(!HL_NoneHideMeshInEntity) {
				item.HideMeshesInEntity.Add(shapeMesh);
			}

			// 隠面「エンティティ内交線メッシュ」の作成
			if(!HL_NoneCrossLineMeshInEntity) {
				item.CrossLineMeshesInEntity.Add(shapeMesh);
			}

			hiddenEntity.Add(item);
		}


		// アイテムを陰影エンティティに追加します。
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			// The shading item uses the untransformed Shape and the fill color CGColor, not
			// PenColor.
			if(!NoneShowPart && !HideShowPart) {
				ValleLia.Shading.ShadingLineItem shadingItem = new ValleLia.Shading.ShadingLineItem();
				shadingItem.Color = CGColor;
				shadingItem.AlphaType = ShadingAlphaType;
				shadingItem.AddPrimitive(Shape);
				shadingEntity.Add(shadingItem);
			}
		}


		// 図形種類に合わせた、輪郭が直線のオブジェクトのリストを作成します。
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			// The bounding box is tested against the range in 3D. Inside keeps this instance
			// whole, Intersection splits it into pieces that are each clipped by Explode2D, and
			// any other result returns an empty list.
			Box box = GetBoundingBox();
			Math.Rectangle.ContainsRes contains = explode2DSettings.Range.Contains3D(box);
			PrimitiveList primitiveList = new PrimitiveList();
			if(contains == Math.Rectangle.ContainsRes.Inside) {		// すべて含まれる
				// 輪郭線の隠線処理
				if(!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly) {
					if(!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine) {
						// The list holds this same instance, not a clone.
						primitiveList.Add(this);

						// ハッチング
						if(HatchStyle != 0) {
							HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, HatchPitch);
							if(hatchStyle != null) {
								PrimitiveCreator creator = new PrimitiveCreator();
								creator.PenColor = PenColor;
								creator.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
								creator.PenPattern = 1;
								creator.AddHatch(Shape, hatchStyle);
								foreach(Primitive it in creator.List) {
									primitiveList.Add(it);
								}
							}
						}
					}
				}

				// 塗りつぶし
				if(ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint)) { 
					PrimitiveCreator creator = new PrimitiveCreator();
					creator.PenColor = PenColor;
					creator.AlphaPaint = AlphaPaint;
					creator.AlwaysPaint = AlwaysPaint;
					creator.AddPaint(Shape);
					primitiveList.AddRange(creator.List);
				}
			} else if(contains == Math.Rectangle.ContainsRes.Intersection) {
				// 輪郭線の隠線処理
				if(!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly) {
					if(!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine) {
						// The four edges become separate Line primitives, each clipped by its own
						// Explode2D.
						for(int i = 0; i < 4; ++i) {
							Line line = new Line();
							line.PenColor = PenColor;
							line.PenWidth = PenWidth;
							line.PenPattern = PenPattern;
							Math.Line tempLine = Shape.get_EdgeLine(i);
							line.Shape.S = tempLine.S;
							line.Shape.E = tempLine.E;
							// The hidden-line opt-out is copied so the pieces follow the same
							// hidden-line rule as the rectangle.
							line.HL_NoneHiddenLine = HL_NoneHiddenLine;
							primitiveList.AddRange(line.Explode2D(explode2DSettings, null));
						}

						// ハッチング図形
						if(HatchStyle != 0) {
							HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, HatchPitch);
							if(hatchStyle != null) {
								PrimitiveCreator creator = new PrimitiveCreator();
								creator.PenColor = PenColor;
								// Here the hatch width is HatchWidth, or the style's own PenWidth
								// when HatchWidth is 0.
								creator.PenWidth = (short)(HatchWidth == 0 ? hatchStyle.PenWidth : HatchWidth);
								creator.PenPattern = 1;
								creator.AddHatch(Shape, hatchStyle);
								foreach(Primitive it in creator.List) {
									it.HL_NoneHiddenLine = HL_NoneHiddenLine;
									primitiveList.AddRange(it.Explode2D(explode2DSettings, null));
								}
							}
						}
					}
				}

				// 塗りつぶし
				if(ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint)) { 
					PrimitiveCreator creator = new PrimitiveCreator();
					creator.PenColor = PenColor;
					creator.AlphaPaint = AlphaPaint;
					creator.AlwaysPaint = AlwaysPaint;
					creator.AddPaint(Shape);
					// Each paint primitive is clipped separately.
					foreach(Primitive it in creator.List) {
						primitiveList.AddRange(it.Explode2D(explode2DSettings, null));
					}
				}
			}
			return primitiveList;
		}


		// [部分抽出]処理用の2次元群要素の複数の図形に分割した図形リスト
		public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, PointArray cuttingPoints)
		{
			// Cutting goes through DeleteRange with inside set to true.
			return DeleteRange(cuttingPoints, true);
		}


		// [部分削除]処理用の範囲内（外）の点を削除した図形リスト
		public override PrimitiveList DeleteRange(PointArray rangePoints, bool inside)
		{
			// The rectangle becomes a closed four-corner polyline with the same pen and fill
			// color, and that polyline's DeleteRange produces the result.
			Polyline tempPolyline = new Polyline();
			{
				tempPolyline.PenColor = PenColor;
				tempPolyline.PenWidth = PenWidth;
				tempPolyline.PenPattern = PenPattern;
				tempPolyline.CGColor = CGColor;
				tempPolyline.Closed = true;
				tempPolyline.Points.Add(Shape.Edges);
			}
			PrimitiveList primitiveList = tempPolyline.DeleteRange(rangePoints, inside);
			// Keeps this object reachable until the polyline work has completed.
			GC.KeepAlive(this);
			return primitiveList;
		}
			
		// 特徴点を検索用座標リストへ追加します。
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			// Registers nine points in total (the center, four corners and four edge midpoints)
			// and then the four edges as lines.
			searchPoints.AddPrimitivePoint(Shape.Center, drawingSurface);
			for(int i = 0; i < 4; ++i) {
				Math.Point edge = Shape.get_Edge(i);
				searchPoints.AddPrimitivePoint(edge, drawingSurface);
			}

			// 辺の中点
			for(int i = 0; i < 4; ++i) {
				Math.Line edge = Shape.get_EdgeLine(i);
				Math.Point middle = edge.Middle;
				searchPoints.AddPrimitivePoint(middle, drawingSurface);
			}

			for(int i = 0; i < 4; ++i) {
				Math.Line edge = Shape.get_EdgeLine(i);
				searchPoints.AddPrimitiveLine(edge, drawingSurface);
			}
		}


		// 指定した移動量で図形を移動させます。
		public override void Move(Math.Point vector)
		{
			Shape.Move(vector);
		}


		// 行列情報を使って、図形の回転や移動をします。
		public override void Rotate(Matrix mat)
		{
			Shape.Rotate(mat);
		}


		// 指定した倍率で図形を拡大・縮小します。
		public override void Scale(double scaleX, double scaleY, double scaleZ)
		{
			// The center is scaled per axis. Width and height are scaled only by the world axis
			// that Vector or YVector lies along; if neither is near an axis, the size stays
			// unchanged.
			Shape.Center.Scale(scaleX, scaleY, scaleZ);

			// For example, Vector (0,-1,0) has |Y| near 1, so scaleY=2 doubles the width.
			if(Calc.IsNearValue(System.Math.Abs(Shape.Vector.X), 1)) {
				Shape.Width *= scaleX;
			} else if(Calc.IsNearValue(System.Math.Abs(Shape.Vector.Y), 1)) {
				Shape.Width *= scaleY;
			} else if(Calc.IsNearValue(System.Math.Abs(Shape.Vector.Z), 1)) {
				Shape.Width *= scaleZ;
			}
			Math.Point temp = Shape.YVector;
			if(Calc.IsNearValue(System.Math.Abs(temp.X), 1)) {
				Shape.Height *= scaleX;
			} else if(Calc.IsNearValue(System.Math.Abs(temp.Y), 1)) {
				Shape.Height *= scaleY;
			} else if(Calc.IsNearValue(System.Math.Abs(temp.Z), 1)) {
				Shape.Height *= scaleZ;
			}
		}


		// 図形サイズを指定した倍率で拡大・縮小します。
		public override void Scale(double scale)
		{
			Shape.Scale(scale);
		}


		// 図形を反転します。
		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			Shape.Reverse(x, y, z);
		}


		// 図形形状を囲む辺の平行なボックスを取得します。(ライブラリ登録時に参照されます）
		public override Box GetBoundingBox()
		{
			// 図形形状を囲む辺の平行なボックスを求める
			Box box = new Box();
			{
				// The box takes the rectangle's orientation and has zero depth.
				box.Width = Shape.Width;
				box.Height = Shape.Height;
				box.Depth = 0;
				box.Center = this.Shape.Center;
				box.Normal = this.Shape.Normal;
				box.Vector = this.Shape.Vector;
			}
			return box;
		}

		// 指定したパラメータを取得します。
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			// Keys follow the same prefix-plus-name scheme as Read and Write.
			parameter.SetValue<short>(targetName + nameof(PenColor), PenColor);
			parameter.SetValue<short>(targetName + nameof(PenWidth), PenWidth);
			parameter.SetValue<short>(targetName + nameof(PenPattern), PenPattern);
			parameter.SetValue<short>(targetName + nameof(HatchStyle), HatchStyle);
			parameter.SetValue<float>(targetName + nameof(HatchPitch), HatchPitch);
			parameter.SetValue<short>(targetName + nameof(HatchWidth), HatchWidth);
			parameter.SetValue<uint>(targetName + nameof(CGColor), CGColor);
			parameter.SetValue<Math.Point>(targetName + nameof(Shape.Center), Shape.Center);
			parameter.SetValue<Math.Point>(targetName + nameof(Shape.Normal), Shape.Normal);
			parameter.SetValue<Math.Point>(targetName + nameof(Shape.Vector), Shape.Vector);
			parameter.SetValue<double>(targetName + nameof(Shape.Width), Shape.Width);
			parameter.SetValue<double>(targetName + nameof(Shape.Height), Shape.Height);
		}


		// 指定したパラメータを設定します。
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			// Each field is passed by ref so the provider can fill it in place.
			parameter.GetValue(targetName + nameof(PenColor), ref PenColor);
			parameter.GetValue(targetName + nameof(PenWidth), ref PenWidth);
			parameter.GetValue(targetName + nameof(PenPattern), ref PenPattern);
			parameter.GetValue(targetName + nameof(HatchStyle), ref HatchStyle);
			parameter.GetValue(targetName + nameof(HatchPitch), ref HatchPitch);
			parameter.GetValue(targetName + nameof(HatchWidth), ref HatchWidth);
			parameter.GetValue(targetName + nameof(CGColor), ref CGColor);
			parameter.GetValue(targetName + nameof(Shape.Center), ref Shape.Center);
			parameter.GetValue(targetName + nameof(Shape.Normal), ref Shape.Normal);
			parameter.GetValue(targetName + nameof(Shape.Vector), ref Shape.Vector);
			parameter.GetValue(targetName + nameof(Shape.Width), ref Shape.Width);
			parameter.GetValue(targetName + nameof(Shape.Height), ref Shape.Height);
		}
			
		// 指定したパラメータを取得します。（任意配置ブロックの座標パラメータ格納用）
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
			// Only the center is stored as the placement point.
			parameter.SetValue<Math.Point>(targetName + nameof(Shape.Center), Shape.Center);
		}

		// 指定したパラメータを取得します。（任意配置ブロックの座標軸パラメータ格納用）
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
			// 指定した座標軸の近くの軸を取得します。
			Math.Point[] axisList = { Shape.Vector, Shape.YVector, Shape.Normal };
			// Axis list order maps X to Vector (width), Y to YVector (height) and Z to Normal. A Z
			// match stores nothing, since the rectangle has no depth.
			ParameterAxis parameterAxis = GetNearAxis(axis, vectorBaseAxis, axisList);
			if(parameterAxis == ParameterAxis.X) {
				parameter.SetValue<double>(targetName + nameof(Shape.Width), Shape.Width);
			} else if(parameterAxis == ParameterAxis.Y) {
				parameter.SetValue<double>(targetName + nameof(Shape.Height), Shape.Height);
			}
		}
		// 線色を取得します。
		public override short GetPenColor()
		{
			// These getters and setters read and write the fields directly, with no range or table
			// checks.
			return PenColor;
		}


		// 線幅を取得します。
		public override short GetPenWidth()
		{
			return PenWidth;
		}


		// 線種を取得します。
		public override short GetPenPattern()
		{
			return PenPattern;
		}


		// ハッチング図形名を取得します。
		public override short GetHatchStyle()
		{
			return HatchStyle;
		}


		// ハッチング倍率を取得します。
		public override float GetHatchPitch()
		{
			return HatchPitch;
		}


		// ハッチング線幅を取得します。
		public override short GetHatchWidth()
		{
			return HatchWidth;
		}


		// 塗りつぶし色を取得します。
		public override uint GetCGColor()
		{
			return CGColor;
		}


		// 線色を設定します。
		public override void SetPenColor(short penColor)
		{
			PenColor = penColor;
		}

		// 線幅を設定します。
		public override void SetPenWidth(short penWidth)
		{
			PenWidth = penWidth;
		}

		// 線種を設定します。
		public override void SetPenPattern(short penPattern)
		{
			PenPattern = penPattern;
		}

		// ハッチング図形名を設定します。
		public override void SetHatchStyle(short hatchStyle)
		{
			HatchStyle = hatchStyle;
		}

		// ハッチング倍率を設定します。
		public override void SetHatchPitch(float hatchPitch)
		{
			HatchPitch = hatchPitch;
		}

		// ハッチング線幅を設定します。
		public override void SetHatchWidth(short hatchWidth)
		{
			HatchWidth = hatchWidth;
		}

		// 塗りつぶし色を設定します。
		public override void SetCGColor(uint cgColor)
		{
			CGColor = cgColor;
		}


		// 基準位置を取得します。
		public override Math.Point GetBasePoint()
		{
			// The center is the base point used for placement.
			return Shape.Center;
		}


		// 指定したXY平面座標直線と、図形形状の交点を求めます。
		public override PointArray GetCrossPointXY(Math.Point s, Math.Point e)
		{
			// Corner points form a closed outline that is intersected with s-e at tolerance 0.001,
			// and the result goes through Line.ProjectXY with the same s and e.
			PointArray pointArray = ValleLia.Math.Line.ProjectXY(s, e, Shape.GetEdgePointArray().GetCrossPointXY(true, s, e, 0.001, false));
			GC.KeepAlive(this);
			return  pointArray;
		}


		// 比較対照の図形が、同じ図形かどうか
		public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
		{
			// Only another Rectangle can match; any other type, or null, returns false.
			Rectangle rectangle = primitive as Rectangle;
			if(rectangle == null) {
				return false;
			}

			// 中心位置と誤差のチェック
			if(!Shape.Center.IsNear(rectangle.Shape.Center, epsilonPoint)) {
				return false; 
			}

			// 法線ベクトルの並行性のチェック
			if(!ValleLia.Math.Point.IsParallel(Shape.Normal, rectangle.Shape.Normal, epsilonAngle)) {
				return false;
			}

			// A rectangle turned 90 degrees still matches when its YVector parallels this Vector;
			// width is then compared to the other's height. For example, this 10×4 along X matches
			// one with Vector along Y and width 4, height 10.
			if(!ValleLia.Math.Point.IsParallel(Shape.Vector, rectangle.Shape.Vector, epsilonAngle)) {
				Math.Point yVector = rectangle.Shape.YVector;
				if(!ValleLia.Math.Point.IsParallel(Shape.Vector, yVector, epsilonAngle)) {
					return false;
				}
				// 大きさの誤差のチェック
				if(!Calc.IsNearValue(Shape.Width, rectangle.Shape.Height, epsilonSize)) { 
					return false;
				} else if(!Calc.IsNearValue(Shape.Height, rectangle.Shape.Width, epsilonSize)) { 
					return false;
				}
			} else {
				// 大きさの誤差のチェック
				if(!Calc.IsNearValue(Shape.Width, rectangle.Shape.Width, epsilonSize)) { 
					return false;
				} else if(!Calc.IsNearValue(Shape.Height, rectangle.Shape.Height, epsilonSize)) { 
					return false;
				}
			}
			return true;
		}


		// 比較対照の図形が、同じ図形かどうか
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			// One epsilon is used for position, angle and size alike.
			return IsNear(primitive, epsilon, epsilon, epsilon);
		}
	}
}
