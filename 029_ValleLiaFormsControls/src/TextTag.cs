/*
 * Defines the tag types that TagRender draws: each pairs fixed text with an icon or none. TextTag
 * returns a null icon, so it gets the text-only layout. ColorTag, LabelTag and ImageTag each
 * create one icon in their constructor and expose it through a typed Icon property. An explicit
 * ITag.Icon returns that same instance for code that works through ITag.
 */
using System.Drawing;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 文字列だけで表示するタグを表します。
	/// </summary>
	public class TextTag : ITag
	{
		private string text;

		/// <summary>
		/// 指定した文字列でタグを初期化します。
		/// </summary>
		/// <param name="text">このタグに表示する文字列</param>
		public TextTag(string text)
		{
			this.text = text;
		}

		#region ITag 纀ｽ
		/// <summary>
		/// このタグに表示する文字列を取得します。
		/// </summary>
		/// <value>このタグに表示する文字列。</value>
		public virtual string Text
		{
			get
			{
				return text;
			}
		}

		/// <summary>
		/// アイコンを取得します。
		/// </summary>
		/// <value>アイコン。</value>
		public virtual ITagIcon Icon
		{
			get
			{
				// A null icon makes TagRender.DrawTag(ITag) use the layout without an icon and
				// makes MeasureTag reserve no icon width.
				return null;
			}
		}
		#endregion
	}

	public class ColorTag : ITag
	{
		private string text;
		private ColorTagIcon icon;

		/// <summary>
		/// 指定した文字列と色でタグを初期化します。
		/// </summary>
		/// <param name="text">このタグに表示する文字列。</param>
		/// <param name="color">文字列の横に表示する色。</param>
		public ColorTag(string text, Color color)
		{
			this.text = text;
			// The icon is created once here, so Icon always returns this same instance.
			this.icon = new ColorTagIcon(color);
		}

		/// <summary>
		/// このタグに表示する文字列を取得します。
		/// </summary>
		/// <value>このタグに表示する文字列。</value>
		public virtual string Text
		{
			get
			{
				return text;
			}
		}

		/// <summary>
		/// 文字列の横に表示する色を取得します。
		/// </summary>
		/// <value>文字列の横に表示する色。</value>
		public virtual ColorTagIcon Icon
		{
			get
			{
				return icon;
			}
		}

		#region ITag 纀ｽ
		/// <summary>
		/// The explicit implementation gives the typed icon to code that works through ITag, such
		/// as TagRender.
		/// </summary>
		ITagIcon ITag.Icon
		{
			get
			{
				return this.Icon;
			}
		}
		#endregion
	}

	public class LabelTag : ITag
	{
		private string text;
		private LabelTagIcon icon;

		/// <summary>
		/// 指定した文字列と色でタグを初期化します。
		/// </summary>
		/// <param name="text">このタグに表示する文字列。</param>
		/// <param name="color">文字列の横に表示する色。</param>
		public LabelTag(string text, Color color)
		{  
			this.text = text;
			this.icon = new LabelTagIcon(color);
		}

		public LabelTag(string text)
		{
			this.text = text;
			// Without a color, the icon takes LabelTagIcon.DefaultColor as it is at construction.
			this.icon = new LabelTagIcon();
		}

		/// <summary>
		/// このタグに表示する文字列を取得します。
		/// </summary>
		/// <value>このタグに表示する文字列。</value>
		public virtual string Text
		{
			get
			{
				return text;
			}
		}

		/// <summary>
		/// 文字列の横に表示する色を取得します。
		/// </summary>
		/// <value>文字列の横に表示する色。</value>
		public virtual LabelTagIcon Icon
		{
			get
			{
				return icon;
			}
		}

		#region ITag 纀ｽ
		ITagIcon ITag.Icon
		{
			get
			{
				return this.Icon;
			}
		}
		#endregion
	}

	public sealed class ImageTag : ITag
	{
		private string text;
		private ImageTagIcon icon;

		/// <summary>
		/// 指定した文字列と指定した画像でタグを初期化します。
		/// </summary>
		public ImageTag(string text, string imageKey, bool scale)
		{
			this.text = text;
			// Both constructors use the two-argument ImageTagIcon constructor, so the icon's Scale
			// is always false; a null or empty imageKey throws here.
			this.icon = new ImageTagIcon(imageKey, scale);
		}

		public ImageTag(string text, string imageKey)
		{
			this.text = text;
			this.icon = new ImageTagIcon(imageKey, false);
		}

		/// <summary>
		/// このタグに表示する文字列を取得します。
		/// </summary>
		/// <value>このタグに表示する文字列。</value>
		public string Text
		{
			get
			{
				return text;
			}
		}

		/// <summary>
		/// 文字列の横に表示する色を取得します。
		/// </summary>
		/// <value>文字列の横に表示する色。</value>
		public ImageTagIcon Icon
		{
			get
			{
				return icon;
			}
		}

		#region ITag 纀ｽ
		ITagIcon ITag.Icon
		{
			get
			{
				return this.Icon;
			}
		}
		#endregion
	}
}
