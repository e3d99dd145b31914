/*
 * Defines two ITagIcon types whose Draw passes the stored settings to TagRender: LabelTagIcon to
 * DrawLabelIcon with its color, and ImageTagIcon to DrawImageIcon with an image key, a size choice
 * and a scale flag. Both types keep their settings fixed after construction.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace ValleLia.Forms.Controls
{
	public class LabelTagIcon : ITagIcon
	{
		/// <summary>
		/// This field is public and mutable; the parameterless constructor and
		/// TagRender.DrawLabelTag without a color read it at that moment, so changing it affects
		/// only later icons and later calls.
		/// </summary>
		public static Color DefaultColor = Color.FromArgb(221, 221, 221);
		private Color color;

		/// <summary>
		/// 指定した色で初期化します
		/// </summary>
		/// <param name="color">色</param>
		public LabelTagIcon(Color color)
		{
			this.color = color;
		}

		public LabelTagIcon()
		{
			var color = DefaultColor;
			this.color = color;
		}

		/// <summary>
		/// 色を取得します。
		/// </summary>
		/// <returns>アイコンの色。</returns>
		public Color Color
		{
			get
			{
				return color;
			}
		}

		#region ITagIcon 纀ｽ
		/// <summary>
		/// アイコンを指定した矩形に描画します。
		/// </summary>
		/// <param name="graphics">描画に使用するグラフィックスコンテキスト。</param>
		/// <param name="bounds">アイコンの矩形。</param>
		public virtual void Draw(Graphics graphics, Rectangle bounds)
		{
			TagRender.DrawLabelIcon(graphics, bounds, color);
			// KeepAlive keeps this instance reachable until the draw call has returned.
			GC.KeepAlive(this);
		}
		#endregion
	}

	public class ImageTagIcon : ITagIcon
	{
		private bool largeIcon;
		private string imageKey;
		private bool scale;

		/// <summary>
		/// 指定した画像、大きさで初期化します。
		/// </summary>
		public ImageTagIcon(string imageKey, bool largeIcon, bool scale)
		{
			// Null or empty keys are rejected here; whether the key names an existing image is
			// checked only when drawing, and a missing image draws nothing.
			if (imageKey == null)
				throw new ArgumentNullException(null, "imageKey");
			if (imageKey.Length == 0)
				throw new ArgumentException(null, "imageKey");

			this.imageKey = imageKey;
			this.largeIcon = largeIcon;
			this.scale = scale;
		}

		/// <summary>
		/// Scale defaults to false, so the image is drawn at its own pixel size.
		/// </summary>
		public ImageTagIcon(string imageKey, bool largeIcon) : this(imageKey, largeIcon, false) { }

		/// <summary>
		/// <see cref="ImageList"/> に格納されている画像に割り当てられたキーを取得します。
		/// </summary>
		/// <value><see cref="ImageList"/> に格納されている画像に割り当てられたキー。</value>
		public string ImageKey
		{
			get
			{
				return imageKey;
			}
		}

		/// <summary>
		/// 大きい画像を表示しているかどうかを示す値を取得します。
		/// </summary>
		/// <value><c>true</c> ならば大きい画像を表示しており、<c>false</c> ならば小さい画像を表示していることを示します。
		/// </value>
		public bool LargeIcon
		{
			get
			{
				return largeIcon;
			}
		}

		/// <summary>
		/// ImageKeyプロパティで指定した画像を拡大縮小するかどうかを示す値を取得します。
		/// </summary>
		public bool Scale
		{
			get
			{
				return scale;
			}
		}

		#region ITagIcon 纀ｽ
		/// <summary>
		/// アイコンを指定した矩形に描画します。
		/// </summary>
		/// <param name="graphics">描画に使用するグラフィックスコンテキスト。</param>
		/// <param name="bounds">アイコンの矩形。</param>
		public virtual void Draw(Graphics graphics, Rectangle bounds)
		{
			TagRender.DrawImageIcon(graphics, bounds, imageKey, largeIcon, scale);
			GC.KeepAlive(this);
		}
		#endregion
	}
}
