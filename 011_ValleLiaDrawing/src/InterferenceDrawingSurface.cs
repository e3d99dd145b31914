/*
 * Drawing surface for interference work that holds no state: every member returns a constant.
 * Coordinates are left as they are, with identity forward and reverse matrices, a scale of 1 and
 * an empty offset, and every clip test answers true. Layers, base viewport and mouse search info
 * are null, all ids are zero and the draw range is empty. The setters of CreateDrawEntityMode and
 * SearchPointInfo discard their values.
 */
using System;
using System.Drawing;
using ValleLia.Math;
using PointF = System.Drawing.PointF;

namespace ValleLia.Drawing
{
	public class InterferenceDrawingSurface : IDrawingSurface
	{
		public virtual DrawingSurfaceType Type
		{
			get
			{
				return DrawingSurfaceType.Interference;
			}
		}
		public virtual bool IsCreateHiddenEntity
		{
			get
			{
				return false;
			}
		}
		public virtual bool IsNeedFlow
		{
			get
			{
				return false;
			}
		}

		#region 描画レイヤ
		public virtual DrawLayers DrawLayers
		{
			get
			{
				return null;
			}
		}
		#endregion

		#region 外部描画レイヤ情報
		public virtual ExternalDrawLayers ExternalDrawLayers
		{
			get
			{
				return null;
			}
		}
		#endregion

		#region 描画変換マトリックス
		public virtual Matrix TransformMatrix
		{
			get
			{
				// Identity, matching the reverse matrix below, so a point mapped through one and
				// back through the other comes out unchanged.
				Matrix result = Matrix.Identity;

				GC.KeepAlive(this);
				return result;
			}
		}
		#endregion

		#region 変換逆マトリックス
		public virtual Matrix TransformReverseMatrix
		{
			get
			{
				Matrix result = Matrix.Identity;

				GC.KeepAlive(this);
				return result;
			}
		}
		#endregion

		#region 変換スケーリング値
		/// <summary>
		/// 取得プロパティ
		/// </summary>
		public virtual double TransformScale
		{
			get
			{
				// 1, consistent with the identity matrices, so no length is rescaled.
				return 1;
			}
		}
		#endregion

		#region 変換オフセット値
		public virtual ValleLia.Math.Point TransformOffset
		{
			get
			{
				ValleLia.Math.Point result = ValleLia.Math.Point.Empty;

				GC.KeepAlive(this);
				return result;
			}
		}
		#endregion

		#region レイアウトID
		/// <summary>
		/// 取得プロパティ
		/// </summary>
		public virtual uint LayoutID
		{
			get
			{
				return 0;
			}
		}
		#endregion

		#region ビューポートID
		/// <summary>
		/// 取得プロパティ
		/// </summary>
		public virtual uint ViewportID
		{
			get
			{
				return 0;
			}
		}
		#endregion

		#region ベースビューポートID
		/// <summary>
		/// 取得プロパティ
		/// </summary>
		public virtual uint BaseViewportID
		{
			get
			{
				return 0;
			}
		}
		#endregion

		#region ベースビューポート
		/// <summary>
		/// 取得プロパティ
		/// </summary>
		public virtual Viewport BaseViewport
		{
			get
			{
				// Unlike the export and shading surfaces, this one has no setter, so a base
				// viewport can never be attached here.
				return null;
			}
		}
		#endregion

		#region 描画範囲
		/// <summary>
		/// 取得プロパティ
		/// </summary>
		public virtual RectangleF DrawRange
		{
			get
			{
				return RectangleF.Empty;
			}
		}
		#endregion

		#region 配置モード
		public virtual CreateDrawEntityMode CreateDrawEntityMode
		{
			get
			{
				return CreateDrawEntityMode.Display;
			}
			set
			{
			}
		}
		#endregion

		#region 現在のマウス位置情報
		public virtual SearchPointInfo SearchPointInfo
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		#endregion

		#region ビューポートクリップ描画要素配置
		public virtual bool ClipCreateDrawEntity
		{
			get
			{
				return false;
			}
		}
		#endregion

		#region レイヤ図面のサムネイル描画時
		public virtual bool LayerThumbnail
		{
			get
			{
				return false;
			}
		}
		#endregion

		#region ビューポートクリップに指定点が含まれるかどうか
		/// <summary>
		/// Every point, and below every rectangle, counts as inside the clip, so no entity is
		/// dropped for lying outside a viewport.
		/// </summary>
		public virtual bool ContainsClipRange(PointF point)
		{
			return true;
		}
		#endregion

		#region ビューポートクリップに指定矩形が交差するかどうか
		public virtual bool IntersectsClipRange(RectangleF range)
		{
			return true;
		}
		#endregion
	}
}
