using System;
using System.Drawing;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// アイコンを表します。
    /// </summary>
    /// <remarks>
    /// <para>アイコンの大きさを得るには <see cref="TagRender.IconSize"/> を、
    /// サブアイコンの大きさを得るには <see cref="TagRender.SubIconSize"/>、
    /// %ラベルアイコンの幅と高さを得るには <see cref="TagRender.LabelSize"/>、
    /// ラベルアイコンの文字間隔を得るには <see cref="TagRender.BetweenPadding"/> 
    /// ラベルアイコンの%右側の補正を行った文字間隔を得るには <see cref="TagRender.RLabelPadding"/>、
    /// ラベルアイコンの左側の補正を行った文字間隔を得るには <see cref="TagRender.LLabelPadding"/> 
    /// プロパティを参照してください。</para>
    /// </remarks>
    public class ColorTagIcon : ITagIcon
    {
        /// <summary>
        /// Set only in the constructor, so the icon's colour never changes.
        /// </summary>
        private Color color;

        /// <summary>
        /// 指定した色で初期化します
        /// </summary>
        /// <param name="color">色</param>
        public ColorTagIcon(Color color)
        {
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
            // Drawing is passed to TagRender with the stored colour.
            TagRender.DrawColorIcon(graphics, bounds, color);
            GC.KeepAlive(this);
        }
#endregion
    }
}
