/*
 * Defines a closed cloud-shaped outline entity built from a polygon of user points, a plane
 * normal, a direction vector, a size and a size scale. Every setter or edit that changes geometry
 * follows the same order: call Backup first, then change the fields, then call UpdateBezier.
 * UpdateBezier places small steps along each edge of the polygon and turns the resulting vertices
 * into a closed chain of cubic segments in the Bezier primitive. Drawing, hidden-line output,
 * shading, bounding boxes and overlap tests all read that generated primitive, and the pen and
 * hatch properties are stored on it directly. When the entity is linked to another entity under
 * the linkage name "Marker", that entity supplies the visibility and the number text.
 */
using System;
using System.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Entities;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Shading;
using System.Collections.Specialized;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	#region CloudMark
	/// <summary>
	/// 雲マーククラス
	/// </summary>
	[Serializable]
	public class CloudMark :
		CommonEntity,
		IMove,
		IRotate,
		IScale,
		IReverse,
		ICreatePrimitiveList,
		IMeasure,
		IModifyPoint,
		IAddPoint,
		IDeletePoint,
		IModifyOnAxis,
		IDeleteRange,
		IMarker
	{
		/// <summary>
		/// ベジェ
		/// </summary>
		private Primitives.Bezier primitive;
		/// <summary>
		/// 法線ベクトル
		/// </summary>
		private Math.Point normal;
		/// <summary>
		/// 向きの方向ベクトル
		/// </summary>
		private Math.Point vector;
		/// <summary>
		/// 大きさ
		/// </summary>
		private double size;
		/// <summary>
		/// 縮小率
		/// </summary>
		private double scaleOfSize;
		/// <summary>
		/// 座標配列
		/// </summary>
		private PointArray points;

		/// <summary>
		/// Controls whether the "No.&lt;n&gt;" text is drawn for marker-linked clouds; it is
		/// copied, read and written along with the geometry.
		/// </summary>
		private bool isVisibleMarkerNo;

		/// <summary>
		/// 新しいインスタンスを構築する
		/// </summary>
		public CloudMark()
		{
			// The primitive is marked closed so that the generated segment chain is treated as a
			// loop.
			primitive = new Primitives.Bezier();
			primitive.Closed = true;

			points = new PointArray();
		}

		#region 共通イメージ
		#region ペーパー空間作成フラグ
		/// <summary>
		/// ペーパー空間作成フラグを取得、設定する
		/// </summary>
		/// <value>ペーパー空間作成フラグがtrueの場合はペーパー空間で作成される。
		///	falseの場合はモデルで作成される</value>
		public bool PaperModel
		{
			// Paper mode is simply the opposite of the inherited IsModel flag.
			get => !IsModel;
			set
			{
				// Returning here when nothing changes avoids both a Backup and a second coordinate
				// conversion of the points.
				if (PaperModel == value)
				{
					return;
				}

				Backup();

				if (value == true)
				{
					// モデルからペーパーに向かって描画する
					// 現状の基準座標系のイメージにする
					IDrawingSurface drawingSurface = OwnerDrawingSurface;
					if (drawingSurface != null)
					{
						// Converts model to paper by applying, to each point in this order, the
						// surface matrix, then the scale, then the offset. The paper-to-model
						// branch undoes these steps in reverse order.
						int count = points.Count;
						for (int i = 0; i < count; i++)
						{
							Math.Point p;

							p = points[i];
							points[i] = p * drawingSurface.TransformMatrix;

							p = points[i];
							points[i] = p * drawingSurface.TransformScale;

							p = points[i];
							points[i] = p + drawingSurface.TransformOffset;
						}

						// The points are now in paper units, so the size scale resets to 1. The
						// ScaleOfSize, Normal and Vector setters each call Backup and UpdateBezier
						// again when their value changes.
						ScaleOfSize = 1.0;
						Normal = Normal * drawingSurface.TransformMatrix;
						Vector = Vector * drawingSurface.TransformMatrix;
					}

					LayoutID = CurrentLayoutID;
				}
				else
				{
					// ペーパーからモデルに向かって描画する
					// ビューポートに合わせたイメージにする
					Viewport viewport = CurrentViewport;
					// With no current viewport the points stay as they are, but the bezier is
					// still rebuilt at the end of the setter.
					if (viewport != null)
					{
						int count = points.Count;
						for (int i = 0; i < count; i++)
						{
							Math.Point p;

							p = points[i];
							points[i] = p - viewport.TransformOffset;

							p = points[i];
							points[i] = p * viewport.TransformReverseMatrix;

							p = points[i];
							// With a viewport scale of 0.01, each point is multiplied by 100 and
							// ScaleOfSize becomes 0.01. In UpdateBezier, Size divided by 0.01 then
							// gives a step 100 times larger, so the arc spacing keeps pace with
							// the enlarged points.
							points[i] = p * (1.0 / viewport.Scale);
						}

						ScaleOfSize = viewport.Scale;
						Normal = Normal * viewport.TransformReverseMatrix;
						Vector = Vector * viewport.TransformReverseMatrix;

						LayoutID = 0; //ビューポート内ではレイアウトIDを消す
						ViewportName = viewport.Name; //ビューポート名をセットします

					}
				}

				// The bezier is rebuilt even when neither branch converted any points.
				UpdateBezier();
			}
		}
		#endregion
		#region ペン色
		/// <summary>
		/// ペン色を取得、設定する
		/// </summary>
		public override short PenColor
		{
			// All pen properties live on the primitive, and each setter calls Backup only when the
			// value actually changes.
			get => primitive.PenColor;
			set
			{
				if (primitive.PenColor != value)
				{
					Backup();
					primitive.PenColor = value;
				}
			}
		}
		#endregion
		#region ペン幅
		/// <summary>
		/// ペン幅を取得、設定する
		/// </summary>
		public override short PenWidth
		{
			get => primitive.PenWidth;
			set
			{
				if (primitive.PenWidth != value)
				{
					Backup();
					primitive.PenWidth = value;
				}
			}
		}
		#endregion
		#region ペンパターン
		/// <summary>
		/// ペンパターンを取得、設定する
		/// </summary>
		public override short PenPattern
		{
			get => primitive.PenPattern;
			set
			{
				if (primitive.PenPattern != value)
				{
					Backup();
					primitive.PenPattern = value;
				}
			}
		}
		#endregion

		#region ハッチングスタイルID
		/// <summary>
		/// ハッチングスタイルIDを取得、設定する
		/// </summary>
		public override short HatchStyle
		{
			get => primitive.HatchStyle;
			set
			{
				if (primitive.HatchStyle != value)
				{
					Backup();
					primitive.HatchStyle = value;
					//ハッチ線の幅をアップデート
					var pitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle); 
					primitive.HatchPitch = pitch;

					GC.KeepAlive(this);
				}
			}
		}
		#endregion
		#region ハッチングスタイルタイプ
		/// <summary>
		/// ハッチングスタイルタイプを取得、設定する
		/// </summary>
		public override short HatchStyleType
		{
			get
			{
				short ret = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				// The type is mapped to a concrete style ID using the current effective pitch. The
				// pitch is refreshed from the table only when the new style is above 0 and the
				// stored pitch is below 0.1.
				short newHatchStyle = Application.HatchStyles.GetNearID(value, HatchPitch);
				if (primitive.HatchStyle != newHatchStyle)
				{
					Backup();
					primitive.HatchStyle = newHatchStyle;

					float pitch;

					Primitives.Bezier tempPrimitive = primitive;

					short style = tempPrimitive.HatchStyle;
					if (style > 0 && tempPrimitive.HatchPitch < 0.1f)
					{
						pitch = Application.HatchStyles.GetHatchPitch(style);
						primitive.HatchPitch = pitch;
					}

					GC.KeepAlive(this);
				}
			}
		}
		#endregion
		#region ハッチングスタイルピッチ
		/// <summary>
		/// ハッチングスタイルピッチを取得、設定する
		/// </summary>
		public override float HatchPitch
		{
			get
			{
				float ret;
				Primitives.Bezier tempPrimitive = primitive;
				ret = tempPrimitive.HatchPitch;
				// A stored pitch below 0.1 is treated as unset, and the style's table pitch is
				// returned instead. For example, a stored 0 returns GetHatchPitch(style).
				if (ret < 0.1f)
				{
					short hatchStyle = tempPrimitive.HatchStyle;
					ret = Application.HatchStyles.GetHatchPitch(hatchStyle);
				}
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				if (primitive.HatchPitch != value)
				{
					// Values below 0.1 are ignored completely, with no Backup, so the unset
					// threshold used by the getter cannot be written here.
					if (value >= 0.1f)
					{
						Backup();
						primitive.HatchPitch = value;

						// The pitch is already stored (at least 0.1), so HatchPitch now returns
						// it. The style is then re-derived from the current type and this new
						// pitch.
						primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
						GC.KeepAlive(this);
					}
				}
			}
		}
		#endregion
		#region ハッチングパターン線幅
		/// <summary>
		/// ハッチングパターン線幅を取得、設定する
		/// </summary>
		public override short HatchWidth
		{
			get
			{
				short ret = primitive.HatchWidth;
				// A stored width of 0 is reported as 1.
				if (ret == 0)
				{
					ret = 1;
				}
				return ret;
			}
			set
			{
				if (primitive.HatchWidth != value)
				{
					// The cast is used only for the zero test. Zero is rejected without a Backup,
					// while a negative short such as -1 becomes 65535 and is accepted.
					UInt16 tValue = (UInt16)value;
					if (tValue != 0)
					{
						Backup();
						primitive.HatchWidth = value;
					}
				}
			}
		}
		#endregion
		#region ペイント
		/// <summary>
		/// ペイントフラグを取得、設定する
		/// </summary>
		public override PaintFlags Paint
		{
			get
			{
				PaintFlags ret = primitive.Paint;
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				// Setting the same paint flags again leaves the entity untouched and records no
				// Backup.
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
		#endregion
		#region ＣＧ特有の色
		/// <summary>
		/// ＣＧ特有の色を取得、設定する
		/// </summary>
		public override UInt32 CGColor
		{
			get => primitive.CGColor;
			set
			{
				if (primitive.CGColor != value)
				{
					Backup();
					primitive.CGColor = value;
				}
			}
		}
		#endregion
		#endregion

		#region 図面特有のイメージ
		/// <summary>
		/// 基準高さと距離を使うかを取得する
		/// (風配図、凡例、ビューポートは使わない)
		/// </summary>
		/// <value></value>
		public override bool UsedBaseFloor => IsModel;
		#endregion

		#region CloudMark特有のイメージ
		/// <summary>
		/// 法線ベクトルを取得、設定する
		/// </summary>
		public Math.Point Normal
		{
			get => normal;
			set
			{
				// Changing the normal changes which way the arcs bulge, so the outline is
				// regenerated.
				if (normal == value)
				{
					GC.KeepAlive(this);
					return;
				}

				Backup();

				normal = value;
				UpdateBezier();
			}
		}
		/// <summary>
		/// 向きの方向ベクトルを取得、設定する
		/// </summary>
		public Math.Point Vector
		{
			get => vector;
			set
			{
				if (vector == value)
				{
					GC.KeepAlive(this);
					return;
				}

				Backup();

				vector = value;
				UpdateBezier();
			}
		}
		/// <summary>
		/// 大きさを取得、設定する
		/// </summary>
		public double Size
		{
			get => size;
			set
			{
				if (size != value)
				{
					Backup();

					size = value;
					UpdateBezier();
				}
			}
		}
		/// <summary>
		/// 縮小率を取得、設定する
		/// </summary>
		public double ScaleOfSize
		{
			get => scaleOfSize;
			set
			{
				if (scaleOfSize != value)
				{
					Backup();

					scaleOfSize = value;
					UpdateBezier();
				}
			}
		}

		/// <summary>
		/// 座標配列を取得する
		/// </summary>
		public PointArray Points => points;
		#endregion

		#region CloudMarkの共通イメージ

		/// <summary>
		/// The base point is not stored; it is the center of the polygon points. Setting it moves
		/// every point by the difference: a center at (10,0) set to (15,0) shifts all points by
		/// (5,0).
		/// </summary>
		public override Math.Point BasePoint
		{
			get
			{
				Math.Point ret = points.CenterPoint;
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				if (points.CenterPoint == value)
				{
					GC.KeepAlive(this);
					return;
				}

				Backup();

				Math.Point move = value - points.CenterPoint;
				points.Move(move);
				UpdateBezier();
			}
		}
		#endregion

		/// <summary>
		/// A cloud counts as a marker shape only while it has a linkage item named "Marker".
		/// </summary>
		public virtual bool IsMarkerShape => GetLinkageItem("Marker") != null;
		#region マーカー
		public virtual bool IsVisible
		{
			get
			{
				if (IsMarkerShape == false)
				{
					return true;
				}
				// Visibility comes from the linked entity. If the cloud is not a marker shape, or
				// the linked ID does not resolve to an IMarker, the cloud is treated as visible.
				LinkageItem linkageItem = GetLinkageItem("Marker");
				IMarker marker = FindEntity(linkageItem.ID) as IMarker;
				if (marker == null)
				{
					return true;
				}

				bool ret = marker.IsVisible;
				GC.KeepAlive(this);
				return ret;
			}
		}
		/// <summary>
		/// Returns -1 when there is no marker linkage or the linked entity cannot be resolved;
		/// other code checks for -1 to mean there is no number.
		/// </summary>
		public virtual int MarkerNo
		{
			get
			{
				if (IsMarkerShape == false)
				{
					return -1;
				}

				LinkageItem linkageItem = GetLinkageItem("Marker");
				IMarker marker = FindEntity(linkageItem.ID) as IMarker;
				if (marker == null)
				{
					return -1;
				}
				int ret = marker.MarkerNo;
				GC.KeepAlive(this);
				return ret;
			}
		}
		public virtual bool IsVisibleMarkerNo
		{
			get => isVisibleMarkerNo;
			set
			{
				if (IsVisibleMarkerNo != value)
				{
					Backup();
					isVisibleMarkerNo = value;
				}
			}
		}
		public double MarkerNoTextSize
		{
			get
			{
				double ret;
				string item = "MarkerPanel.MarkerDispSettingsDlg.TextSizeValueBox.Value";
				// The text size comes from the application settings, with 10.0 as the fallback.
				ret = Settings.GetDouble(item, 10.0);
				GC.KeepAlive(this);
				return ret;
			}
		}

		private TextItem CreateMarkerNoText(IDrawingSurface drawingSurface)
		{
			if (IsMarkerShape == false)
			{
				return null;
			}

			// Text is produced only when the flag is on and a real marker number (not -1) is
			// available; otherwise the method returns null.
			if (IsVisibleMarkerNo == true && MarkerNo != -1)
			{
				ValleLia.Drawing.Text.Setting setting = new ValleLia.Drawing.Text.Setting();
				setting.FamilyName = "Arial";
				setting.Scaling = false;
				// With a configured size of 10 and a surface scale of 2, the setting size is 5,
				// and 2 is passed below as the item's size argument.
				setting.Size = MarkerNoTextSize / drawingSurface.TransformScale;
				setting.Magnification = 1;
				setting.Position = ValleLia.Drawing.Text.Alignment.LeftBottom;
				int no = MarkerNo;
				string markerNo = "No.";
				setting.String = markerNo + no.ToString();

				TextItem textItem = new TextItem();
				//色
				if (CheckMode)
				{
					Color displayCheckColor = GetDisplayCheckColor();
					textItem.PenColor = CustomColors.GetPenColor(displayCheckColor);
				}
				else
				{
					textItem.PenColor = PenColor;
				}

				//座標	
				Matrix matrix = drawingSurface.TransformMatrix;
				// The text is anchored at the left-bottom corner, at BasePoint transformed by the
				// surface matrix and then by the surface scale.
				Math.Point point = BasePoint * matrix;
				point *= drawingSurface.TransformScale;
				System.Drawing.PointF textPoint = point.op_Implicit();
				//サイズ
				float size = (float)(drawingSurface.TransformScale);
				textItem.Set(setting.CreateDrawingData(), textPoint, 0, size);

				GC.KeepAlive(this);
				return textItem;
			}

			return null;
		}
		#endregion

		#region 描画
		/// <summary>
		/// ベジェの更新
		/// </summary>
		protected void UpdateBezier()
		{
			//クリア
			primitive.Points.Clear();

			// Because the primitive's points are cleared first, fewer than two polygon points
			// leave the primitive empty. Otherwise the method first collects cloud vertices in
			// pa0, then converts each pair of consecutive vertices into one cubic segment.
			int pointCount = points.Count;

			//２点未満は無し
			if (pointCount < 2)
			{
				GC.KeepAlive(this);
				return;
			}

			PointArray pa0 = new PointArray();
			// A size below 0.001 uses the polygon points themselves as the cloud vertices, with no
			// subdivision.
			if (Size < 0.001)
			{
				// 下位互換
				for (int i = 0; i < pointCount; i++)
				{
					Math.Point p = points[i];
					pa0.Add(p);
				}
			}
			else
			{
				// 表面距離
				double size = Size / ScaleOfSize / 0.7 * 2.22;

				// 雲の数を計算（表面距離主体）
				Math.Point[] vectors = new Math.Point[pointCount];
				Math.Point[] crosses = new Math.Point[pointCount];
				List<int> cloudCounts = new List<int>();
				for (int i = 0; i < pointCount; i++)
				{
					// The index wraps around, so the last edge runs from the last point back to
					// the first.
					int n = (i + 1) == pointCount ? 0 : (i + 1);

					Math.Point p0 = points[i];
					Math.Point p1 = points[n];

					Math.Point l = p1 - p0;
					vectors[i] = l.UnitVector();

					Math.Point n0 = Normal;
					Math.Point c0 = Math.Point.Cross(vectors[i], n0); // 法線ベクトルと直行する外積
					crosses[i] = c0;

					Math.Point p5 = points[n];
					Math.Point p4 = points[i];
					// Example: Size 7 with ScaleOfSize 1 gives a step of 7 / 0.7 * 2.22 = 22.2. A
					// 100-long edge then gets (int)(100 / 22.2 * 1.7) = (int)7.66 = 7 fixed steps.
					int count = (int)(p4.Distance(p5) / size * 1.7);
					cloudCounts.Add(count);
				}

				// カスプ決め
				double[] cusps = new double[11];
				// Each step advances the given fraction of the step length. The index cycles
				// through these 11 fractions, and it restarts at 0 for every edge.
				cusps[0] = 0.5;
				cusps[1] = 0.7;
				cusps[2] = 0.55;
				cusps[3] = 0.5;
				cusps[4] = 0.7;
				cusps[5] = 0.6;
				cusps[6] = 0.3;
				cusps[7] = 0.7;
				cusps[8] = 0.5;
				cusps[9] = 0.7;
				cusps[10] = 0.7;

				// 雲の座標を計算
				for (int i = 0; i < pointCount; i++)
				{
					Math.Point p1 = points[i];

					int cusp = 0;

					int count = cloudCounts[i];
					pa0.Add(p1);
					// Continuing the example, the first seven fractions add up to 3.85, so the
					// steps advance 3.85 * 22.2 = 85.47 along the 100-long edge, adding 7 vertices
					// after the start point.
					for (int j = 0; j < count; j++)
					{
						p1 += (vectors[i] * size * cusps[cusp]);
						pa0.Add(p1);
						cusp += 1;
						cusp %= 11;
					}

					int n = ((i + 1) < pointCount) ? (i + 1) : 0;
					Math.Point p2 = points[n];
					// Further steps are added only while the distance to the next polygon point is
					// still greater than one step. In the example 14.53 remains, which is less
					// than 22.2, so the edge ends with 8 vertices.
					while (p1.Distance(p2) > size)
					{
						p1 += (vectors[i] * size * cusps[cusp]);
						pa0.Add(p1);
						cusp += 1;
						cusp %= 11;

						p2 = points[n];
					}
				}
			}

			#region 開始座標をセットする
			PointArray pa = new PointArray();
			ValleLia.Math.Bezier bezier = new ValleLia.Math.Bezier();

			////座標配列から雲の座標を作る...ここから

			int count0 = pa0.Count;
			if (count0 <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			int i0 = 0;
			// Each pass reads four consecutive vertices with wrap-around, and the segment runs
			// from the second to the third. With 3 vertices and i0 = 2, the indices are 2, 0, 1,
			// 2. The chain therefore starts at pa0[1] and closes back on it.
			for (i0 = 0; i0 < count0; i0++)
			{
				int _i = ((i0 + 1) == count0) ? 0 : (i0 + 1);
				int ic = ((_i + 1) == count0) ? 0 : (_i + 1);
				int _id = ((ic + 1) == count0) ? 0 : (ic + 1);

				Math.Point p1 = pa0[i0];
				Math.Point p2 = pa0[_i];
				Math.Point p3 = pa0[ic];
				Math.Point p4 = pa0[_id];
				// The negated normal, together with direction true, fixes which side of the travel
				// direction the arcs bulge toward.
				Math.Point normal = -this.normal;
				bezier = CreateBezier(normal, vector, true, p1, p2, p3, p4);

				// Each segment's end point equals the next segment's start point, so only S, C1
				// and C2 are added per segment, and E is added once after the last segment.
				pa.Add(bezier.S);
				pa.Add(bezier.C1);
				pa.Add(bezier.C2);
				if (i0 == (count0 - 1))
				{
					pa.Add(bezier.E);
				}
			}
			primitive.Points.Add(pa);    // ベジェに座標列を追加
			#endregion
			GC.KeepAlive(this);
		}
		#endregion

		/// <summary>
		/// 座標値からベジェを作成する
		/// </summary>
		/// <param name="normal">法線ベクトル</param>
		/// <param name="vector">向きの方向ベクトル</param>
		/// <param name="direction">向き</param>
		/// <param name="p1">始点</param>
		/// <param name="p2">終点</param>
		/// <param name="p3">始点</param>
		/// <param name="p4">終点</param>
		/// <returns>ベジェ(3)</returns>
		protected ValleLia.Math.Bezier CreateBezier(Math.Point normal, Math.Point vector, bool direction, Math.Point p1, Math.Point p2, Math.Point p3, Math.Point p4)
		{
			// S and E keep the original coordinates of p2 and p3. All four points are moved into
			// the plane given by the normal and vector, so the bulge can be computed in XY. Only
			// the control points are mapped back with FromPlane.
			ValleLia.Math.Bezier bezier = new ValleLia.Math.Bezier();
			bezier.S = p2;
			bezier.E = p3;

			Matrix matrix, matrix1;
			matrix = Matrix.ToPlane(normal, vector);
			matrix1 = Matrix.FromPlane(normal, vector);

			p1 *= matrix;
			p2 *= matrix;
			p3 *= matrix;
			p4 *= matrix;

			Math.Point vpre = p2 - p1;
			Math.Point vafter = p3 - p2;
			Math.Point vafter_mae = p4 - p3;
			Math.Point vpreXY = vpre;
			Math.Point vafterXY = vafter;
			Math.Point vafter_maeXY = vafter_mae;
			vpreXY.Z = 0;
			vafterXY.Z = 0;
			vafter_maeXY.Z = 0;

			// When the middle span has almost no XY length, the control points equal the end
			// points and the segment stays straight.
			if (vafterXY.IsNearXY() == false)
			{
				Math.Point afterV, preV, afterOppV;
				preV = new Math.Point();
				afterV = new Math.Point();
				afterOppV = new Math.Point();

				vafterXY.Normalize();
				// The unit direction of the middle span, rotated by +90 degrees (or -90 when
				// direction is false), is the default control direction at both ends.
				preV = vafterXY; // 後ベクトル
				if (direction == true)
				{
					preV.RotateZ(90);
				}
				else
				{
					preV.RotateZ(-90);
				}

				Math.Point direct1, direct2;
				direct1 = preV;
				direct2 = preV;

				// 開始点付近の頂点に合わせる
				if (!vpreXY.IsNearXY())
				{
					vpreXY.Normalize();
					afterOppV = vpreXY; // 前ベクトル
					if (direction == true)
					{
						afterOppV.RotateZ(90);
					}
					else
					{
						afterOppV.RotateZ(-90);
					}

					// At the start, when the Valvavan test against the previous span's
					// perpendicular is positive, the control direction becomes the average of the
					// two perpendiculars. At the end, the same averaging uses the following span
					// when the test is negative.
					if (Math.Point.Valvavan(vafterXY, afterOppV) > 0)
					{
						direct1 = (afterOppV + preV) / 2;
					}
				}

				// 次の線分とのズレを求める
				if (!vafter_maeXY.IsNearXY())
				{
					vafter_maeXY.Normalize();
					afterV = vafter_maeXY;
					if (direction == true)
					{
						afterV.RotateZ(90);
					}
					else
					{
						afterV.RotateZ(-90);
					}

					if (Math.Point.Valvavan(vafterXY, afterV) < 0)
					{
						direct2 = (afterV + preV) / 2;
					}
				}

				double dis = vafter.LengthXY();
				// Both control points sit 0.6 of the middle span's XY length away from their end
				// points. A span of length 10 places C1 and C2 6 units out along their control
				// directions.
				double length = dis * 0.6;

				Math.Point vector1 = (direct1) * length;
				Math.Point attachPoint1 = p2 + vector1;
				bezier.C1 = attachPoint1;

				Math.Point vector2 = (direct2) * length;
				Math.Point attachPoint2 = p3 + vector2;
				bezier.C2 = attachPoint2;

				bezier.C1 *= matrix1;
				bezier.C2 *= matrix1;
			}
			else
			{
				bezier.C1 = bezier.S;
				bezier.C2 = bezier.E;
			}

			GC.KeepAlive(this);
			return bezier;
		}

		#region 公開オーバーライド
		/// <summary>
		/// 各値を設定する
		/// </summary>
		/// <param name="normal">法線ベクトル</param>
		/// <param name="vector">向きの方向ベクトル</param>
		/// <param name="size">大きさ</param>
		/// <param name="scale">縮小率</param>
		/// <param name="points">座標配列</param>
		public void Set(Math.Point normal, Math.Point vector, double size, double scale, PointArray points)
		{
			// One Backup is taken, and the fields are then written directly rather than through
			// the setters, so the whole update costs a single backup and a single regeneration.
			Backup();

			this.normal = normal;
			this.vector = vector;
			this.size = size;
			scaleOfSize = scale;

			// The incoming array's points are added into the entity's own array after clearing it;
			// the entity keeps its own PointArray instance.
			this.points.Clear();
			this.points.Add(points);

			UpdateBezier();
		}

		/// <summary>
		/// 座標列を全てクリアする
		/// </summary>
		public void ClearPoints()
		{
			Backup();

			points.Clear();
			UpdateBezier();
		}
		/// <summary>
		/// 座標配列を追加する
		/// </summary>
		/// <param name="points">座標配列</param>
		public void Add(PointArray points)
		{
			// Each point edit below follows the same pattern: Backup, change the points, then
			// rebuild the bezier.
			Backup();

			this.points.Add(points);
			UpdateBezier();
		}
		/// <summary>
		/// 座標を追加する
		/// </summary>
		/// <param name="point">座標</param>
		public void Add(Math.Point point)
		{
			Backup();

			points.Add(point);
			UpdateBezier();
		}
		/// <summary>
		/// 選択している座標位置に、座標を挿入する
		/// </summary>
		/// <param name="index">挿入位置</param>
		/// <param name="point">座標</param>
		public void Insert(int index, Math.Point point)
		{
			Backup();

			points.Insert(index, point);
			UpdateBezier();
		}
		/// <summary>
		/// 座標を変更する
		/// </summary>
		/// <param name="index">編集する座標のインデックス</param>
		/// <param name="point">編集後の座標</param>
		public void Edit(int index, Math.Point point)
		{
			Backup();

			points[index] = point;
			UpdateBezier();
		}
		/// <summary>
		/// 選択している座標の位置にある座標を削除する
		/// </summary>
		/// <param name="index">削除する座標のインデックス</param>
		public void RemoveAt(int index)
		{
			Backup();

			points.RemoveAt(index);
			UpdateBezier();
		}

		#region データベース
		/// <summary>
		/// エンティティ種類名を取得する
		/// </summary>
		public override string EntityType => "General.CloudMark.CloudMark";
		/// <summary>
		/// 複写する
		/// </summary>
		/// <returns>複写したインスタンス</returns>
		public override DbEntity Clone()
		{
			CloudMark result = new CloudMark();
			result.Copy(this);
			return result;
		}
		/// <summary>
		/// 複写する
		/// </summary>
		/// <param name="sourceEntity">複写もとのエンティティ</param>
		public override void Copy(DbEntity sourceEntity)
		{
			// The base data is copied first. The cloud-specific fields are copied only when the
			// source is a CloudMark, and any other entity type leaves them as they were.
			base.Copy(sourceEntity);
			CloudMark sourceCloudMark = sourceEntity as CloudMark;

			if (sourceCloudMark != null)
			{
				primitive.Copy(sourceCloudMark.primitive);
				normal = sourceCloudMark.normal;
				vector = sourceCloudMark.vector;
				size = sourceCloudMark.size;
				scaleOfSize = sourceCloudMark.scaleOfSize;

				points.Clear();
				points.Add(sourceCloudMark.points);

				isVisibleMarkerNo = sourceCloudMark.isVisibleMarkerNo;
			}
		}
		/// <summary>
		/// データベースから読込
		/// </summary>
		/// <param name="reader">辞書読込ツール</param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			// The primitive is read back as stored; Read does not call UpdateBezier. The keys must
			// match the ones Write uses: "Bezier.", "Normal", "Vector", "Size", "ScaleOfSize",
			// "Point.Count", "Point.<i>" and "IsVisibleMarkerNo".
			primitive.Read(reader, "Bezier.");
			reader.ReadVector("Normal", ref normal);
			reader.ReadVector("Vector", ref vector);
			reader.ReadDouble("Size", ref size);
			reader.ReadDouble("ScaleOfSize", ref scaleOfSize);
			{
				string secHeader = "Point.";
				points.Clear();
				int count = 0;
				// The point count is read before the indexed points, and points "Point.0" through
				// "Point.<count-1>" are appended in order.
				reader.ReadInt32(secHeader + "Count", ref count);
				Math.Point point = new Math.Point();
				for (int i = 0; i < count; i++)
				{
					reader.ReadPoint(secHeader + i, ref point);
					points.Add(point);
				}
			}
			reader.ReadBoolean("IsVisibleMarkerNo", ref isVisibleMarkerNo);

			GC.KeepAlive(this);
		}
		/// <summary>
		/// データベースに書込
		/// </summary>
		/// <param name="writer">辞書書込ツール</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			primitive.Write(writer, "Bezier.");
			writer.WriteVector("Normal", normal);
			writer.WriteVector("Vector", vector);
			writer.WriteDouble("Size", size);
			writer.WriteDouble("ScaleOfSize", scaleOfSize);
			{
				string secHeader = "Point.";
				// The count is written before the points so that Read knows how many indexed keys
				// to fetch.
				writer.WriteInt32(secHeader + "Count", points.Count);
				for (int i = 0; i < points.Count; i++)
				{
					Math.Point point = points[i];
					writer.WritePoint(secHeader + i, point);
				}
			}
			writer.WriteBoolean("IsVisibleMarkerNo", isVisibleMarkerNo);
			GC.KeepAlive(this);
		}
		#endregion
		#region パラメータ
		/// <summary>
		/// パラメータを取得する
		/// </summary>
		/// <param name="name">取り出すパラメータ名</param>
		/// <param name="value">パラメータから取り出した値</param>
		/// <returns>実施結果</returns>
		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value) == true)
			{
				return true;
			}

			// Incoming names are reduced with GetParameterName before matching, so indexed forms
			// such as a PassPoint with a parenthesised index can be resolved.
			string filterName = StringConvert.GetParameterName(name);
			if (filterName == "PaperModel")
			{
				bool b = PaperModel;
				value = b.ToString();
			}
			else if (filterName == "PenColor")
			{
				short i16 = PenColor;
				value = i16.ToString();
			}
			else if (filterName == "PenWidth")
			{
				short i16 = PenWidth;
				value = i16.ToString();
			}
			else if (filterName == "PenPattern")
			{
				short i16;
				i16 = PenPattern;
				value = i16.ToString();
			}
			else if (filterName == "HatchStyleType")
			{
				short i16 = HatchStyleType;
				value = i16.ToString();
			}
			else if (filterName == "HatchPitch")
			{
				float f = HatchPitch;
				value = f.ToString();
			}
			else if (filterName == "HatchWidth")
			{
				short hatchWidthValue = HatchWidth;
				value = hatchWidthValue.ToString();
			}
			else if (filterName == "Paint")
			{
				int i = (int)Paint;
				value = ((PaintFlags)i).ToString();

			}
			else if (filterName == "CGColor")
			{
				uint i32;
				i32 = CGColor;
				value = i32.ToString();
			}
			else if (filterName == "Normal")
			{
				Math.Point p = Normal;
				value = p.ToString();
			}
			else if (filterName == "Vector")
			{
				Math.Point p = Vector;
				value = p.ToString();
			}
			else if (filterName == "PassPoint")
			{
				// The index comes from the parenthesised part of the name and selects one polygon
				// point.
				int index = StringConvert.GetParameterParenthesisToInt(name, 0);
				Math.Point p = Points[index];
				value = p.ToString();
			}
			else if (filterName == "SizeOfCloud")
			{
				double temp = Size;
				value = temp.ToString();
			}
			else if (filterName == "MarkerNo")
			{
				if (MarkerNo != -1)
				{
					int markerNo;
					markerNo = MarkerNo;
					value = markerNo.ToString();
				}
				else
				{
					// A cloud with no marker number reports an empty string instead of -1.
					value = "";
				}
			}
			else if (filterName == "IsVisibleMarkerNo")
			{
				bool temp = IsVisibleMarkerNo;
				value = temp.ToString();
			}
			else if (filterName == "BasePoint")
			{
				Math.Point p = BasePoint;
				value = p.ToString();
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}
		/// <summary>
		/// パラメータを設定する
		/// </summary>
		/// <param name="name">設定するパラメータ名</param>
		/// <param name="value">パラメータに設定する値</param>
		/// <returns>実施結果</returns>
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value) == true)
			{
				return true;
			}

			// Unlike GetParameter, names are matched as given, without filtering. Every branch
			// assigns through a property setter, so Backup and regeneration happen as they would
			// for a direct edit.
			if (name == "PaperModel")
			{
				PaperModel = StringConvert.ToBoolean(value);
			}
			else if (name == "PenColor")
			{
				// PenColor is parsed as an unsigned 16-bit value and then cast to short.
				PenColor = (short)StringConvert.ToUInt16(value);
			}
			else if (name == "PenWidth")
			{
				PenWidth = (short)StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				PenPattern = (short)StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyleType")
			{
				HatchStyleType = (short)StringConvert.ToInt16(value);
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
			else if (name == "Normal")
			{
				Math.Point p = Math.Point.Parse(value);
				Normal = p;
			}
			else if (name == "Vector")
			{
				Math.Point p = Math.Point.Parse(value);
				Vector = p;
			}
			else if (name == "SizeOfCloud")
			{
				Size = StringConvert.ToDouble(value);
			}
			else if (name == "IsVisibleMarkerNo")
			{
				IsVisibleMarkerNo = StringConvert.ToBoolean(value);
			}
			else if (name == "BasePoint")
			{
				Math.Point p = Math.Point.Parse(value);
				BasePoint = p;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}
		#endregion
		/// <summary>
		/// <param name="err">パラメータモードでエラーが見つた場合に出力するエラーリスト</param>
		/// </summary>

		public override bool CheckParameters(StringCollection errs)
		{
			// No checks are made, and no errors are ever added to the list.
			return true;
		}
		/// <summary>
		/// パラメータ実行の際に呼び出す、値を取得することができるプロパティ名の一覧を
		///	取得する
		/// </summary>
		/// <returns>プロパティ名のコレクション</returns>
		public override System.Collections.Specialized.StringCollection GetParameterNamesOfParameterLink()
		{
			// The parameter-link list names the base point "Geometry.CenterPoint", while the
			// property list below uses "Geometry.BasePoint".
			StringCollection ret = base.GetParameterNamesOfParameterLink();
			ret.Add("Common.PaperModel");
			ret.Add("Design.PenColor");
			ret.Add("Design.PenWidth");
			ret.Add("Design.PenPattern");
			ret.Add("Design.HatchStyleType");
			ret.Add("Design.HatchPitch");
			ret.Add("Design.HatchWidth");
			ret.Add("Design.Paint");
			ret.Add("Design.CGColor");
			ret.Add("Display.Normal");
			ret.Add("Display.Vector");
			ret.Add("Shape.SizeOfCloud");
			ret.Add("Geometry.CenterPoint");
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// プロパティウインドウで表示する項目リストを取得する
		/// </summary>
		/// <param name="arg">プロパティＩＤ取得引数</param>
		/// <returns>プロパティＩＤリスト</returns>
		public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection ret = base.GetPropertyIDs(arg);
			ret.Add("Common.PaperModel");
			ret.Add("Design.PenColor");
			ret.Add("Design.PenWidth");
			ret.Add("Design.PenPattern");
			ret.Add("Design.HatchStyleType");
			ret.Add("Design.HatchPitch");
			ret.Add("Design.HatchWidth");
			ret.Add("Design.Paint");
			ret.Add("Design.CGColor");
			ret.Add("Shape.SizeOfCloud");
			// The marker rows appear only while the "Marker" linkage exists.
			if (IsMarkerShape == true)
			{
				ret.Add("Marker.MarkerNo");
				ret.Add("Marker.IsVisibleMarkerNo");
			}
			ret.Add("Geometry.BasePoint");
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// プロパティウインドウで表示するときの状態を取得する
		/// </summary>
		/// <param name="propertyID">プロパティＩＤ</param>
		/// <returns>プロパティ状態</returns>
		public override PropertyState GetPropertyState(string propertyID)
		{
			// Any state decided by the base class (anything other than None) takes precedence over
			// the rules below.
			PropertyState ret = base.GetPropertyState(propertyID);
			if (ret != PropertyState.None)
			{
				GC.KeepAlive(this);
				return ret;
			}
			if (propertyID == "Common.PaperModel")
			{
				ret = PropertyState.Normal;
			}
			else if (propertyID == "Design.PenColor")
			{
				ret = PropertyState.Normal;
			}
			else if (propertyID == "Design.PenWidth")
			{
				ret = PropertyState.Normal;
			}
			else if (propertyID == "Design.PenPattern")
			{
				ret = PropertyState.Normal;
			}
			else if (propertyID == "Design.Paint")
			{
				ret = PropertyState.Normal;
			}
			else if (propertyID == "Design.HatchStyleType")
			{
				ret = PropertyState.Normal;
			}
			else if (propertyID == "Design.HatchPitch")
			{
				// Hatch pitch and width can be edited only when the hatch style type is above 0.
				ret = (HatchStyleType > 0 ? PropertyState.Normal : PropertyState.ReadOnly);
			}
			else if (propertyID == "Design.HatchWidth")
			{
				ret = (HatchStyleType > 0 ? PropertyState.Normal : PropertyState.ReadOnly);
			}
			else if (propertyID == "Design.CGColor")
			{
				ret = PropertyState.Normal;
			}
			else if (propertyID == "Shape.SizeOfCloud")
			{
				ret = PropertyState.Normal;
			}
			else if (propertyID == "Marker.MarkerNo")
			{
				// Returning None hides the marker rows for clouds that are not linked markers;
				// MarkerNo itself is always read-only.
				ret = (IsMarkerShape == false ? PropertyState.None : PropertyState.ReadOnly);
			}
			else if (propertyID == "Marker.IsVisibleMarkerNo")
			{
				ret = (IsMarkerShape == false ? PropertyState.None : PropertyState.Normal);
			}
			else if (propertyID == "Geometry.BasePoint")
			{
				ret = PropertyState.Normal; // 移動、回転、縮小時に必要
			}

			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// リンケージ元のエンティティが削除されたことを通知される
		/// </summary>
		/// <param name="linkageName">リンケージメニューコマンドで設定した、リンケージ名</param>
		/// <param name="senderEntity">リンク元のエンティティ</param>
		/// <param name="parameter1">リンケージアイテムパラメータ１</param>
		/// <param name="parameter2">リンケージアイテムパラメータ２</param>
		/// <returns>実施結果</returns>
		public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2) == true)
			{
				return true;
			}
			// When the linked marker entity is deleted, this cloud deletes itself, after a Backup.
			if (linkageName == "Marker") // リンケージ名
			{
				Backup();

				// 元データが削除された場合は、自分も削除される
				Delete();
				return true;
			}
			return false;
		}
		#endregion

		#region 図面エンティティ
		/// <summary>
		/// 描画するかを判断する
		/// </summary>
		/// <param name="drawingSurface">図面平面情報</param>
		/// <returns>評価結果(trueは描画する)</returns>
		public override bool IsDraw(IDrawingSurface drawingSurface)
		{
			if (base.IsDraw(drawingSurface) == false)
			{
				return false;
			}
			// Beyond the base checks, a marker-linked cloud is drawn only while its marker reports
			// itself as visible.
			if (IsVisible == false)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// 図面エンティティを作成する
		/// </summary>
		/// <param name="drawingSurface">作図面</param>
		/// <returns>図面エンティティ</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}

			// Check mode draws a cloned primitive recoloured with the check colour, leaving the
			// stored pen colour unchanged.
			if (CheckMode)
			{
				Primitives.Primitive primitive = this.primitive.Clone();
				Color displayCheckColor = GetDisplayCheckColor();
				primitive.SetPenColor(displayCheckColor);
				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			else
			{
				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}

			TextItem markerNoText = CreateMarkerNoText(drawingSurface);
			if (markerNoText != null)
			{
				drawEntity.AddTextItem(markerNoText);
			}
			GC.KeepAlive(this);
			return drawEntity;
		}
		/// <summary>
		/// オブジェクトスナップポイントを作成する
		/// </summary>
		/// <param name="drawingSurface">作図面</param>
		/// <returns>オブジェクトスナップポイント</returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// The cloud offers no object snap points.
			return new SearchPoints();
		}
		/// <summary>
		/// トラッカーを作成する
		/// </summary>
		/// <param name="drawingSurface">作図面</param>
		/// <returns>トラッカーリスト</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// Each polygon point gets a move tracker and a delete tracker. Each edge midpoint gets
			// an on-axis tracker and an add-point tracker. The base point gets one rotate tracker
			// and one move tracker.
			Trackers trackers = new Trackers();
			//座標
			int count = points.Count;
			for (int i = 0; i < count; i++)
			{
				Math.Point p0 = points[i];
				Math.Point p1 = points[i];
				Tracker tracker = CreateModifyPointTracker(drawingSurface, PrmName.get_PassPoints(i), p1, p0);
				if (tracker != null)
				{
					tracker.Mode = TrackerMode.MenuMove;
				}
				trackers.Add(tracker);

				Math.Point p2 = points[i];
				Math.Point p3 = points[i];
				tracker = CreateDeletePointTracker(drawingSurface, PrmName.get_PassPoints(i), p3, p2);
				if (tracker != null)
				{
					tracker.Mode = TrackerMode.MenuRemove;
				}
				trackers.Add(tracker);
			}
			//辺
			for (int i = 0; i < count; i++)
			{
				int j = i + 1;
				j = ((j == count) ? 0 : j);
				Math.Point p3 = points[j];
				Math.Point center = (points[i] + p3) / 2;

				Math.Point n0 = normal;
				Math.Point p4 = points[i];
				Math.Point p5 = points[j];
				Math.Point v0 = (p5 - p4).UnitVector();
				// The on-axis direction is the cross product of the edge direction and the normal,
				// the same perpendicular that ModifyOnAxis moves along.
				Math.Point cv = Math.Point.Cross(v0, n0);

				Tracker tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, PrmName.get_PassCenterPoints(i), center, center, cv);
				if (tracker != null)
				{
					tracker.Mode = TrackerMode.MenuMove;
				}
				trackers.Add(tracker);

				Math.Point p6 = points[i];
				tracker = CreateAddPointTracker(drawingSurface, PrmName.get_PassCenterPoints(i), center, p6);
				if (tracker != null)
				{
					tracker.Mode = TrackerMode.MenuRemove;
				}
				trackers.Add(tracker);
			}

			Math.Point p = BasePoint;
			Tracker rotateTracker = CreateRotateTracker(drawingSurface, p, 90);
			trackers.Add(rotateTracker);

			Math.Point bp = BasePoint;
			Tracker mt = CreateMoveTracker(drawingSurface, bp);
			trackers.Add(mt);
			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>
		/// 非表示線記録エンティティを作成する
		/// </summary>
		/// <param name="drawingSurface">作図面</param>
		/// <param name="hiddenLineSettings">非表示設定</param>
		/// <returns>非表示線記録エンティティ</returns>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
		{
			HiddenEntity hiddenEntity = CreateBasicHiddenEntity(drawingSurface, 0f);
			if (hiddenEntity == null)
			{
				return null;
			}

			// Hidden-line items come from the generated bezier, not from the polygon points.
			primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			GC.KeepAlive(this);
			return hiddenEntity;
		}
		#endregion

		#region シェーディング
		/// <summary>
		/// シェーディング描画するかを判断する
		/// </summary>
		/// <param name="viewport">ビューポート</param>
		/// <returns>評価結果(trueは描画する)</returns>
		public override bool IsShading(Viewport viewport)
		{
			if (base.IsShading(viewport) == false)
			{
				return false;
			}
			if (IsVisible == false)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// シェーディングエンティティを作成する
		/// </summary>
		/// <param name="shadingDocument">シェーディング対象ドキュメント</param>
		/// <returns>シェーディングエンティティ(生成しない場合はnull)</returns>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingCreateSettings settings = (ShadingCreateSettings)shadingDocument.Settings;
			// Shading output exists only when the settings ask for lines. Check mode applies the
			// check colour to the CG colour of a cloned primitive.
			if (settings.CreateLine == false)
			{
				return null;
			}

			ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
			{
				return null;
			}

			if (CheckMode)
			{
				Primitives.Primitive primitive = this.primitive.Clone();
				Color displayCheckColor = GetDisplayCheckColor();
				primitive.SetCGColor(displayCheckColor);
				primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			else
			{
				primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}

			GC.KeepAlive(this);
			return shadingEntity;
		}
		#endregion

		#region 汎用的機能
		#region 表示制御
		/// <summary>
		/// バウンディングボックスを取得する
		/// </summary>
		/// <returns>バウンディングボックス</returns>
		public override Box GetBoundingBox()
		{
			// The bounding box is that of the generated bezier, so it reflects the last
			// UpdateBezier.
			Box ret = primitive.GetBoundingBox();
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// ビューのクリップボックスと交差するか
		/// </summary>
		/// <param name="clipBox">ビューのクリップボックス</param>
		/// <returns>交差する場合はtrue</returns>
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			// Marker-linked clouds always count as intersecting the clip box and are never
			// margin-clipped. Other clouds test the bezier flattened to a polyline.
			if (IsMarkerShape == true)
			{
				return true;
			}

			Primitives.Bezier bezierClone = primitive;
			bool closed = bezierClone.Closed;
			bool ret = clipBox.Intersects(bezierClone.Points.BezierToMinPolyline(closed), closed);
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// ビューポートの用紙サイズでマーギンクリップをするか
		/// </summary>
		/// <param name="viewport">クリップ判定をするビューポート</param>
		/// <returns>クリップする場合はtrue</returns>
		public override bool IsMarginClip(Viewport viewport)
		{
			if (IsMarkerShape == true)
			{
				return false;
			}
			else
			{
				return base.IsMarginClip(viewport);
			}
		}

		#endregion

		#region データベースレベルの共通機能
		/// <summary>
		/// 形状部分が近似のエンティティかを判定する
		/// </summary>
		/// <param name="dbEntity">判定をするエンティティ</param>
		/// <returns>判定結果</returns>
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			General.CloudMark entity = dbEntity as General.CloudMark;
			if (entity == null)
			{
				return false;
			}

			// Clouds are compared cheapest test first: viewport name, normal, vector, size and
			// scale, then points, then the full primitive. Points are shifted by the external base
			// point when an entity is external.
			if (ViewportName != entity.ViewportName)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (normal.IsNear(entity.normal) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (vector.IsNear(entity.vector) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Math.Calc.IsNearValue(size, entity.size) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Math.Calc.IsNearValue(scaleOfSize, entity.scaleOfSize) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			//relative
			PointArray p = points;
			PointArray p1 = entity.points;
			if (IsExternal == true)
			{
				p = p.Clone();
				Math.Point p2 = ExternalBasePoint;
				p.Move(p2);
			}
			if (entity.IsExternal == true)
			{
				p1 = p1.Clone();
				Math.Point p2 = entity.ExternalBasePoint;
				p1.Move(p2);
			}
			if (p.IsNear(p1) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			Primitives.Bezier bezier0 = primitive;
			Primitives.Bezier bezier1 = entity.primitive;
			if (IsExternal == true)
			{
				bezier0 = (Primitives.Bezier)bezier0.Clone();
				Math.Point p2 = ExternalBasePoint;
				bezier0.Move(p2);
			}
			if (entity.primitive != null)
			{
				bezier1 = (Primitives.Bezier)bezier1.Clone();
				Math.Point p2 = entity.ExternalBasePoint;
				bezier1.Move(p2);
			}
			if (bezier0.IsNearPrimitiveForOverlapEntity(bezier1) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}
		#endregion
		#region IMove メンバ
		/// <summary>
		/// 移動する
		/// </summary>
		/// <param name="arg">移動引数</param>
		public virtual void Move(MoveArg arg)
		{
			// The cloud step does not depend on position, so moving only shifts the arcs.
			Backup();
			points.Move(arg.MoveVector);
			UpdateBezier();
		}
		#endregion
		#region IRotate メンバ
		/// <summary>
		/// 回転する
		/// </summary>
		/// <param name="arg">回転引数</param>
		public virtual void Rotate(RotateArg arg)
		{
			Backup();

			// Rotation works about the base point: translate it to the origin, rotate, then
			// translate back. The normal and vector are direction vectors, so they are rotated but
			// not translated.
			Math.Point move = -arg.BasePoint;
			points.Move(move);
			points.Rotate(arg.RotateMatrix);
			points.Move(arg.BasePoint);
			normal *= arg.RotateMatrix;
			vector *= arg.RotateMatrix;

			UpdateBezier();
		}
		#endregion
		#region IScale メンバ
		/// <summary>
		/// 縮小する
		/// </summary>
		/// <param name="arg">縮小引数</param>
		public virtual void Scale(ScaleArg arg)
		{
			Backup();

			Math.Point move = -arg.BasePoint;
			points.Move(move);
			// Size and ScaleOfSize stay the same, so scaling changes the number of arcs rather
			// than their size. With a 22.2 step, a 100-long edge scaled by 2 goes from 7 fixed
			// steps to (int)(200 / 22.2 * 1.7) = 15.
			points.Scale(arg.Scale);
			points.Move(arg.BasePoint);

			UpdateBezier();
		}
		#endregion
		#region IReverse メンバ
		/// <summary>
		/// 反転(鏡像)する
		/// </summary>
		/// <param name="arg">反転引数</param>
		public virtual void Reverse(ReverseArg arg)
		{
			Backup();

			// needRev ends true when an odd number of axes are mirrored. X alone gives true, X and
			// Y give false, and X, Y and Z give true. The point order, which decides the bulge
			// side in CreateBezier, is reversed only in that case.
			bool needRev = false;

			Math.Point move = -arg.BasePoint;
			Points.Move(move);
			Points.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			Points.Move(arg.BasePoint);

			normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

			if (arg.ReverseX == true)
			{
				needRev = true;
			}
			if (arg.ReverseY == true)
			{
				needRev = (needRev == true) ? false : true;
			}
			if (arg.ReverseZ == true)
			{
				needRev = (needRev == true) ? false : true;
			}
			if (needRev == true)
			{
				// GetReverse's result replaces the points field, so any PointArray previously
				// returned by Points is no longer the one the entity uses.
				points = points.GetReverse();
			}

			UpdateBezier();

		}
		#endregion
		#region IMeasure メンバ
		/// <summary>
		/// 計測する
		/// </summary>
		/// <param name="arg">計測引数</param>
		/// <returns>処理結果</returns>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Measuring is not supported; the method always reports false.
			return false;
		}
		#endregion
		#region ICreatePrimitiveList メンバ
		/// <summary>
		/// プリミティブリストを作成する
		/// </summary>
		/// <returns>プリミティブリスト</returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitiveList = new PrimitiveList();
			// The list holds a clone of the current bezier, so changes made through the list do
			// not reach this entity.
			primitiveList.Add(primitive.Clone());

			GC.KeepAlive(this);
			return primitiveList;
		}
		#endregion
		#region IModifyPoint メンバ
		/// <summary>
		/// 座標を修正する
		/// </summary>
		/// <param name="arg">設定する値の引数</param>
		public virtual void ModifyPoint(ModifyPointArg arg)
		{
			// The Backup is taken before the name and index are checked, so a backup is recorded
			// even when the name does not match or the index is out of range.
			Backup();

			string name = arg.Name;
			if (StringConvert.GetParameterName(name) == "PassPoint")
			{
				int index = StringConvert.GetParameterParenthesisToInt(name, 0);
				if (index < points.Count && index >= 0)
				{
					Math.Point p = points[index];
					p += arg.Vector;
					points[index] = p;
					UpdateBezier();
				}
				else
				{
					GC.KeepAlive(this);
				}

			}
		}
		#endregion
		#region IModifyOnAxis メンバ
		/// <summary>
		/// 座標を軸上修正する
		/// </summary>
		/// <param name="arg">設定する値の引数</param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			Backup();

			string name = arg.Name;
			if (StringConvert.GetParameterName(name) == "PassCenterPoint")
			{
				int index1 = StringConvert.GetParameterParenthesisToInt(name, 0);
				if (index1 < points.Count && index1 >= 0)
				{
					// Both end points of edge index1 move by Value along the edge's perpendicular.
					// The last edge wraps around: with 3 points, index 2 moves points 2 and 0.
					int index2 = index1 + 1;
					index2 = (index2 == points.Count) ? 0 : index2;
					Math.Point n0 = Normal;
					Math.Point p4 = points[index1];
					Math.Point p5 = points[index2];
					Math.Point v0 = (p5 - p4).UnitVector();
					Math.Point cv = Math.Point.Cross(v0, n0);

					Math.Point tmp1 = cv * arg.Value;
					Math.Point s1 = points[index1] + tmp1;
					points[index1] = s1;
					Math.Point tmp2 = cv * arg.Value;
					Math.Point s2 = points[index2] + tmp2;
					points[index2] = s2;
					UpdateBezier();
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}
		#endregion
		#region IAddPoint メンバ
		/// <summary>
		/// 座標を追加する
		/// </summary>
		/// <param name="arg">設定する値の引数</param>
		public virtual void AddPoint(AddPointArg arg)
		{
			Backup();

			string name = arg.Name;
			if (StringConvert.GetParameterName(name) == "PassCenterPoint")
			{
				int index = StringConvert.GetParameterParenthesisToInt(name, 0);
				if (index < points.Count && index >= 0)
				{
					// The new point goes between points index and index + 1. For the last edge it
					// is appended at the end, which places it between the last point and the
					// first.
					points.Insert(index + 1, arg.Point);
					UpdateBezier();
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}
		#endregion
		#region IDeletePoint メンバ
		/// <summary>
		/// 座標を削除する
		/// </summary>
		/// <param name="arg">設定する値の引数</param>
		public virtual void DeletePoint(DeletePointArg arg)
		{
			// Deletion is refused when two or fewer points remain, which keeps at least the two
			// points UpdateBezier needs to produce any outline.
			if (points.Count <= 2)
			{
				GC.KeepAlive(this);
			}
			else
			{
				Backup();

				string name = arg.Name;
				if (StringConvert.GetParameterName(name) == "PassPoint")
				{
					int index = StringConvert.GetParameterParenthesisToInt(name, 0);
					if (index < points.Count && index >= 0)
					{
						points.RemoveAt(index);
						UpdateBezier();
					}
					else
					{
						GC.KeepAlive(this);
					}
				}
			}
		}
		#endregion
		#endregion
	}
	#endregion
}
