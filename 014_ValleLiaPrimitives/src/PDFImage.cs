using System;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Primitives
{
	/// <summary>
	/// Pdf画像プリミティブ
	/// </summary>
	[Serializable]
	public class PDFImage : Primitive
	{
		/// <summary>
		/// PDFドキュメントの参照
		/// </summary>
		[NonSerialized]
		public PDFDocument PDFDocument;

		/// <summary>
		/// 表示形状
		/// </summary>
		public ValleLia.Math.Rectangle Shape;

		/// <summary>
		/// 前面に表示
		/// </summary>
		public bool Front;

		/// <summary>
		/// 背面を隠す
		/// </summary>
		public bool HideBack;

		/// <summary>
		/// 基準高さ
		/// </summary>
		public double ImageBaseHeight
		{
			get
			{
				// With no document attached the base size is zero, so any ratio divided by this
				// value must guard against zero first.
				if (PDFDocument == null)
					return 0;
				// Both base sizes come from the first page only, so a multi-page document reports
				// the size of page 0 whatever page is placed.
				System.Drawing.SizeF sizeF = PDFDocument.GetPageSize(0);

				return sizeF.Height;
			}
		}

		/// <summary>
		/// 基準幅
		/// </summary>
		public double ImageBaseWidth
		{
			get
			{
				if (PDFDocument == null)
					return 0;
				System.Drawing.SizeF sizeF = PDFDocument.GetPageSize(0);

				return sizeF.Width;
			}
		}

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
			PDFImage newPrimitive = new PDFImage();
			newPrimitive.Copy(this);
			return newPrimitive;
		}

		/// <summary>
		/// 複写
		/// </summary>
		/// <param name="sourcePrimitive"></param>
		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);

			// Fields beyond the base are copied only when the source is also a PDF image; any
			// other primitive copies just the base part.
			if (sourcePrimitive is PDFImage export)
			{
				// The document reference is shared, not duplicated, so the clone and the source
				// draw from the same document object.
				PDFDocument = export.PDFDocument;
				Shape = export.Shape;
				Front = export.Front;
				HideBack = export.HideBack;
			}
		}

		/// <summary>
		/// 読込み
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="key"></param>
		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);

			// Keys are the prefix plus the field name and must match Write exactly, or a saved
			// image loads with missing fields.
			reader.ReadVector($"{key}Normal", ref Shape.Normal);
			reader.ReadVector($"{key}Vector", ref Shape.Vector);
			reader.ReadPoint($"{key}Center", ref Shape.Center);
			reader.ReadDouble($"{key}Width", ref Shape.Width);
			reader.ReadDouble($"{key}Height", ref Shape.Height);
			reader.ReadBoolean($"{key}Front", ref Front);
			reader.ReadBoolean($"{key}HideBack", ref HideBack);
		}

		/// <summary>
		/// 書込み
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="key"></param>
		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			// The document itself is never written; after loading, a document reference must be
			// attached separately before anything can be drawn.
			writer.WriteVector($"{key}Normal", Shape.Normal);
			writer.WriteVector($"{key}Vector", Shape.Vector);
			writer.WritePoint($"{key}Center", Shape.Center);
			writer.WriteDouble($"{key}Width", Shape.Width);
			writer.WriteDouble($"{key}Height", Shape.Height);
			writer.WriteBoolean($"{key}Front", Front);
			writer.WriteBoolean($"{key}HideBack", HideBack);
		}

		/// <summary>
		/// 描画項目の登録
		/// </summary>
		/// <param name="drawEntity"></param>
		/// <param name="drawingSurface"></param>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			ValleLia.Math.Rectangle rect = Shape;

			//変換マトリクスによる変換
			if (drawingSurface != null)
			{
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				// The surface matrix is applied before its scale, and the order matters if the
				// matrix also translates.
				rect *= transformMatrix;
				rect *= drawingSurface.TransformScale;
			}

			//背面を隠す設定で、後向きの場合は描画しない
			if (HideBack && rect.Normal.Z < 0.001)
				return;
			//一部を隠す設定の場合は描画しない
			if (NoneShowPart || HideShowPart)
				return;

			// A normal with a near-zero Z means the page is seen edge-on, so an image would
			// collapse to a line and only a frame is drawn.
			if (!Calc.IsNearZero(rect.Normal.Z))
			{
				//面が見えている場合
				PDFImageItem imageItem = new PDFImageItem();
				// Corners are passed as edge 1, 0, 2, 3; reordering them flips or skews the placed
				// page.
				imageItem.Set(PDFDocument, (System.Drawing.PointF)rect.get_Edge(1), (System.Drawing.PointF)rect.get_Edge(0), (System.Drawing.PointF)rect.get_Edge(2), (System.Drawing.PointF)rect.get_Edge(3));
				drawEntity.AddImageItem(imageItem, Front);
			}
			else
			{
				//面が視線と平行な場合は枠のみ
				GdiItem gdiItem = new GdiItem();
				// The edge-on frame is marked hidden and drawn with fixed pen values, ignoring any
				// pen settings of the primitive.
				gdiItem.Hide = true;
				gdiItem.PenColor = 0;
				gdiItem.PenWidth = 1;
				gdiItem.PenPattern = 1;
				gdiItem.AddRectangle(rect);
				drawEntity.AddGdiItem(gdiItem);
			}
		}

		/// <summary>
		/// 隠線グループの項目を登録
		/// </summary>
		/// <param name="hiddenEntity">マージされる隠線グループ</param>
		/// <param name="drawingSurface"></param>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			// The image adds nothing to hidden-line or shading output.
			return;
		}

		/// <summary>
		/// シェーディング項目を登録
		/// </summary>
		/// <param name="shadingEntity">マージされるシェーディング</param>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			return;
		}

		/// <summary>
		/// 2D分離
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			// A null result, not an empty list, comes back from explode, cutting and range
			// deletion, so callers must handle null.
			return null;
		}

		/// <summary>
		/// 取り出し用の切取り
		/// </summary>
		/// <param name="explode2DSettings"></param>
		/// <param name="cuttingPoints"></param>
		/// <returns></returns>
		public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, PointArray cuttingPoints)
		{
			return null;
		}

		/// <summary>
		/// 範囲でデータ削除
		/// </summary>
		/// <param name="rangePoints">範囲点列</param>
		/// <param name="inside">内側の点列</param>
		public override PrimitiveList DeleteRange(PointArray rangePoints, bool inside)
		{
			return null;
		}

		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="vector">移動ベクトル</param>
		public override void Move(ValleLia.Math.Point vector)
		{
			Shape.Move(vector);
		}

		/// <summary>
		/// 回転
		/// </summary>
		/// <param name="mat">回転マトリクス</param>
		public override void Rotate(Matrix mat)
		{
			Shape.Rotate(mat);
		}

		/// <summary>
		/// 拡大縮小
		/// </summary>
		/// <param name="scale">拡大基率</param>
		public override void Scale(double scale)
		{
			// Scaling is uniform only; the image keeps no separate per-axis scale.
			Shape.Scale(scale);
		}

		/// <summary>
		/// 反転
		/// </summary>
		/// <param name="x">x軸</param>
		/// <param name="y">y軸</param>
		/// <param name="z">z軸</param>
		public override void Reverse(bool x, bool y, bool z)
		{
			Shape.Reverse(x, y, z);
		}

		/// <summary>
		/// バウンディングボックス取得
		/// </summary>
		/// <returns></returns>
		public override ValleLia.Math.Box GetBoundingBox()
		{
			ValleLia.Math.Box result = new ValleLia.Math.Box();

			result.Width = Shape.Width;
			result.Height = Shape.Height;
			// The box has zero depth because the image is a flat rectangle lying in its own plane.
			result.Depth = 0;
			result.Center = Shape.Center;
			result.Normal = Shape.Normal;
			result.Vector = Shape.Vector;

			return result;
		}

		/// <summary>
		/// パラメータの取得
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.SetValue($"{targetName}Center", Shape.Center);
			parameter.SetValue($"{targetName}Normal", Shape.Normal);
			parameter.SetValue($"{targetName}Vector", Shape.Vector);
			parameter.SetValue($"{targetName}Width", Shape.Width);
			parameter.SetValue($"{targetName}Height", Shape.Height);
			parameter.SetValue($"{targetName}Front", Front);
			parameter.SetValue($"{targetName}HideBack", HideBack);
		}

		/// <summary>
		/// パラメータの設定
		/// </summary>
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue($"{targetName}Center", ref Shape.Center);
			parameter.GetValue($"{targetName}Normal", ref Shape.Normal);
			parameter.GetValue($"{targetName}Vector", ref Shape.Vector);
			parameter.GetValue($"{targetName}Width", ref Shape.Width);
			parameter.GetValue($"{targetName}Height", ref Shape.Height);
			parameter.GetValue($"{targetName}Front", ref Front);
			parameter.GetValue($"{targetName}HideBack", ref HideBack);
		}

		/// <summary>
		/// ポイントパラメータの取得
		/// </summary>
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
			parameter.SetValue($"{targetName}Center", Shape.Center);
		}

		/// <summary>
		/// パラメトリック軸パラメータの取得
		/// </summary>
		public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
			// The local axes are ordered X, Y, normal, so the nearest axis maps to width or
			// height; a match on the normal axis sets nothing.
			ValleLia.Math.Point[] vectors = new ValleLia.Math.Point[] { Shape.Vector, Shape.YVector, Shape.Normal };
			switch (GetNearAxis(axis, vectorBaseAxis, vectors))
			{
				case ParameterAxis.X:
					double width = Shape.Width;
					parameter.SetValue($"{targetName}Width", width);
					break;

				case ParameterAxis.Y:
					double height = Shape.Height;
					parameter.SetValue($"{targetName}Height", height);
					break;
			}
		}

		/// <summary>
		/// ペンの色を返す
		/// </summary>
		/// <returns></returns>
		public override short GetPenColor()
		{
			// The image has no pen, hatch or shading values: getters return zero and setters
			// ignore their input.
			return 0;
		}

		/// <summary>
		/// ペンの幅を返す
		/// </summary>
		/// <returns></returns>
		public override short GetPenWidth()
		{
			return 0;
		}

		/// <summary>
		/// ペンの模様を返す
		/// </summary>
		/// <returns></returns>
		public override short GetPenPattern()
		{
			return 0;
		}


		/// <summary>
		/// ハッチの種類を返す
		/// </summary>
		/// <returns></returns>
		public override short GetHatchStyle()
		{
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
		public override void SetPenColor(short penColor) { }

		/// <summary>
		/// ペンの幅を設定
		/// </summary>
		/// <param name="penWidth"></param>
		public override void SetPenWidth(short penWidth) { }

		/// <summary>
		/// ペンの模様を設定
		/// </summary>
		/// <param name="penPattern"></param>
		public override void SetPenPattern(short penPattern) { }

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
		/// シェーディング色を設定
		/// </summary>
		/// <param name="cgColor"></param>
		public override void SetCGColor(uint cgColor) { }

		/// <summary>
		/// 代表点を返す
		/// </summary>
		/// <returns></returns>
		public override ValleLia.Math.Point GetBasePoint()
		{
			return Shape.Center;
		}
	}
}
