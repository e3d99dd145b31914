/*
 * Provides a panel that paints its BackColor at reduced opacity over whatever lies beneath it. The
 * constructor and CreateParams set the Opaque and WS_EX_TRANSPARENT window styles, Alpha keeps its
 * value clamped to 0.0 to 1.0, and OnPaint fills the visible clip area with BackColor scaled by
 * Alpha. A designer class is attached to the panel for design-time use.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
    public class SemiTransparentPanelDesigner : ControlDesigner
    {
        /// <summary>
        /// Passes the property table to the base filter unchanged.
        /// </summary>
        protected override void PostFilterProperties(System.Collections.IDictionary Properties)
        {
            base.PostFilterProperties(Properties);
        }
    }

    [Designer(typeof(SemiTransparentPanelDesigner))]
    public class SemiTransparentPanel : Panel
    {
        private float alpha;

        public SemiTransparentPanel()
        {
            try
            {
                // With Opaque set, the background is not erased before painting, so with
                // WS_EX_TRANSPARENT the content beneath stays visible under the tint that OnPaint
                // draws.
                this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                this.SetStyle(ControlStyles.Opaque, true);
                this.SetStyle(ControlStyles.UserPaint, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
                alpha = 1.0f;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// ÊèèÁîªÊôÇ„ÅÆÂçäÈÄèÊòé„ÅÆÈÄèÊòéÂ∫¶„ÇíÂèñÂæó„ÉªË®≠ÂÆö„Åó„Åæ„Åô
        /// </summary>
        /// <remarks>0.0ÔΩû1.0„ÅÆÈñì„ÅßÊåáÂÆöÂèØËÉΩ</remarks>
        [
        DefaultValue(1.0),
        Description("背景色の透過度(0.0～1.0)"),
        Browsable(true),
        Category("SemiTransparentPanel"),
        ]
        public float Alpha
        {
            get
            {
                return alpha;
            }
            set
            {
                // Out-of-range values are clamped: -0.5 becomes 0.0 and 2.0 becomes 1.0. NaN fails
                // both comparisons and becomes 1.0.
                if (value >= 0.0f && value <= 1.0f)
                    alpha = value;
                else if (value < 0.0f)
                    alpha = 0.0f;
                else
                    alpha = 1.0f;
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;

                //ÈÄèÊòé„ÇíÊúâÂäπ„Å´„Åô„Çã
                cp.ExStyle |= 0x00000020; // WS_EX_TRANSPARENT

                return cp;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (alpha > 0.0f)
            {
                // The fill alpha is Alpha times BackColor.A, so Alpha 0.5 with A 255 gives 127
                // after truncation; with Alpha 0 the fill is skipped entirely.
                using (var sb = new SolidBrush(Color.FromArgb((int)(alpha * BackColor.A / 0xff * 0xff), BackColor)))
                {
                    var bound = e.Graphics.VisibleClipBounds;
                    e.Graphics.FillRectangle(sb, bound);
                }
            }
        }
    }
}
