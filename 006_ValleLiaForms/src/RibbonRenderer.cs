using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
    /// <summary>
    /// Custom renderer for the <see cref="Ribbon"/>.
    /// </summary>
    public class RibbonRenderer : ToolStripProfessionalRenderer
    {
        public RibbonRenderer() : base()
        {
        }

        /// <summary>
        /// A custom renderer for the <see cref="RibbonPage"/>.
        /// </summary>
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs Args)
        {
            // they will be rendered differently
            RibbonPage Page = Args.Item as RibbonPage;
            // Items that are not pages fall through to the professional renderer.
            if (Page != null)
            {
                // draw the page around its edge
                Rectangle R = Page.Bounds;
                // Bounds are in the strip's coordinates, but the graphics here are item-relative,
                // so the origin is reset.
                R.X = 0;
                R.Y = 0;

                if (Page.Checked)
                {
                    // The checked page is filled and outlined on top and sides only, leaving its
                    // bottom open so it joins the area below.
                    Args.Graphics.FillRectangle(SystemBrushes.Control, R);
                    Args.Graphics.DrawLine(SystemPens.ActiveCaption, R.Left, R.Top, R.Right - 1, R.Top);
                    Args.Graphics.DrawLine(SystemPens.ActiveCaption, R.Left, R.Top, R.Left, R.Bottom - 1);
                    // Right and bottom are exclusive, so the last pixel column is Right - 1.
                    Args.Graphics.DrawLine(SystemPens.ActiveCaption, R.Right - 1, R.Top, R.Right - 1, R.Bottom - 1);
                }
                else if (Page.Selected)
                {
                    // A page that is neither checked nor selected gets no background at all.
                    base.OnRenderButtonBackground(Args);
                }
            }
            else
            {
                base.OnRenderButtonBackground(Args);
            }
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs Args)
        {
            base.OnRenderItemText(Args);
        }

        /// <summary>
        /// Renders the background of the <see cref="Ribbon"/>.
        /// </summary>
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs Args)
        {
            // fill the background behind the page buttons
            Rectangle R = Args.AffectedBounds;
            // Replaces the base gradient with a flat fill.
            Args.Graphics.FillRectangle(SystemBrushes.ControlLightLight, R);

            // draw a line along the bottom
            Rectangle Bottom = Args.AffectedBounds;
            Rectangle Right = Args.AffectedBounds;
            Rectangle Left = Args.AffectedBounds;

            // Every rectangle is the same AffectedBounds, so this is one horizontal line along its
            // last row.
            Args.Graphics.DrawLine(SystemPens.ActiveCaption, Left.Left, Right.Bottom - 1, Bottom.Right - 1, R.Bottom - 1);
        }

        /// <summary>
        /// Left empty so the base border cannot cover the bottom line.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // no border is drawn
        }
    }
}
