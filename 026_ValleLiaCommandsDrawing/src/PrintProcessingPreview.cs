/*
 * Paints a scaled preview of a print layout on a label: the paper, the printable area and one or
 * more plan outlines. Callers set the write-only properties before the control paints. OnPaint
 * multiplies the print and plan rectangles by the scale and flips their Y axis so that model "up"
 * points up on screen. It then fits the union of paper, print area and first plan into the control
 * with a 10-pixel margin, and draws fills first and outlines last. Any exception thrown while
 * painting is caught and ignored, so the preview shows whatever was drawn before the failure.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using PlanHollowShapes = System.Collections.Generic.Dictionary<int, ValleLia.Math.Point2DArrayArray>;

namespace ValleLia.Commands.Drawing
{
    public class PrintProcessingPreview : Label
    {
        /// <summary>
        /// Width and height are used as they are in scaled space; unlike the print and plan
        /// rectangles they are not multiplied by scale.
        /// </summary>
        private SizeF paperSize;
        private RectangleF printSize;
        /// <summary>
        /// Entry 0 is drawn as the base sheet with a shadow; entries from 1 on are drawn as red
        /// outlines, and their indices are the keys looked up in the two polygon dictionaries.
        /// </summary>
        private List<RectangleF> planSizes;
        /// <summary>
        /// Per plan index, a set of point arrays in unscaled model coordinates; when an index is
        /// present, its polygons replace that plan's rectangle outline.
        /// </summary>
        private Dictionary<int, ValleLia.Math.Point2DArrayArray> planRangeEdgeDict;
        /// <summary>
        /// Per plan index, point arrays drawn as extra red polygons, in addition to the range edge
        /// or rectangle outline.
        /// </summary>
        private Dictionary<int, ValleLia.Math.Point2DArrayArray> planHollowDict;
        private float scale;
        private PointF positionOffset;

        public PrintProcessingPreview()
        {
        }

        #region プロパティ
        public SizeF PaperSize { set { paperSize = value; } }
        public RectangleF PrintSize { set { printSize = value; } }
        public List<RectangleF> PlanSizes { set { planSizes = value; } }
        public PlanHollowShapes PlanRangeEdgeDict { set { planRangeEdgeDict = value; } }
        public PlanHollowShapes PlanHollowDict { set { planHollowDict = value; } }
        /// <summary>
        /// Takes a percentage, so 50 stores a factor of 0.5.
        /// </summary>
        public float ScalePer { set { scale = value / 100; } }
        public PointF PositionOffset { set { positionOffset = value; } }
        #endregion プロパティ

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);

                // Negating Bottom mirrors the rectangle across the X axis: Y=10, Height=20 at
                // scale 0.5 becomes Y=-15, Height=10, spanning -15 to -5.
                RectangleF ToScaledRect(RectangleF source)
                {
                    return new RectangleF(
                        source.Left * scale,
                        -source.Bottom * scale,
                        source.Width * scale,
                        source.Height * scale);
                }

                RectangleF printRect = ToScaledRect(printSize);
                RectangleF paperRect = new RectangleF(
                    printRect.X + positionOffset.X,
                    printRect.Y + positionOffset.Y,
                    paperSize.Width,
                    paperSize.Height);
                // With no plans, the print rectangle stands in, so it adds nothing to the bounds
                // computed below.
                RectangleF firstPlanRect = planSizes.Count > 0 ? ToScaledRect(planSizes[0]) : printRect;

                // 全体の範囲
                float left = System.Math.Min(System.Math.Min(paperRect.Left, printRect.Left), firstPlanRect.Left);
                float top = System.Math.Min(System.Math.Min(paperRect.Top, printRect.Top), firstPlanRect.Top);
                float right = System.Math.Max(System.Math.Max(paperRect.Right, printRect.Right), firstPlanRect.Right);
                float bottom = System.Math.Max(System.Math.Max(paperRect.Bottom, printRect.Bottom), firstPlanRect.Bottom);
                RectangleF bounds = new RectangleF(left, top, right - left, bottom - top);

                // Taking the smaller ratio keeps the aspect ratio; a 220x120 control and 100x50
                // bounds give min(100/50, 200/100) = 2.
                float zoom = System.Math.Min(
                    (Size.Height - 20) / bounds.Height,
                    (Size.Width - 20) / bounds.Width);
                // Halving the leftover space centers the layout, and subtracting bounds.Left*zoom
                // moves the bounds' left edge onto the 10-pixel margin.
                float offsetX = (float)((Size.Width - 20d - bounds.Width * zoom) * 0.5 + (10d - bounds.Left * zoom));
                float offsetY = (float)((Size.Height - 20d - bounds.Height * zoom) * 0.5 + (10d - bounds.Top * zoom));

                if (planSizes.Count > 0)
                {
                    RectangleF planRect = ToScaledRect(planSizes[0]);
                    SolidBrush whiteBrush = new SolidBrush(Color.White);
                    SolidBrush shadowBrush = new SolidBrush(Color.Gray);
                    // The gray copy is shifted 5 pixels and drawn first, so the white sheet covers
                    // all of it except a lower-right shadow.
                    e.Graphics.FillRectangle(
                        shadowBrush,
                        planRect.X * zoom + offsetX + 5,
                        planRect.Y * zoom + offsetY + 5,
                        planRect.Width * zoom,
                        planRect.Height * zoom);
                    e.Graphics.FillRectangle(
                        whiteBrush,
                        planRect.X * zoom + offsetX,
                        planRect.Y * zoom + offsetY,
                        planRect.Width * zoom,
                        planRect.Height * zoom);
                }

                // Paper and print area are filled after the plan sheet, so they cover it where
                // they overlap.
                SolidBrush paperBrush = new SolidBrush(Color.FromArgb(240, 240, 240));
                e.Graphics.FillRectangle(
                    paperBrush,
                    paperRect.X * zoom + offsetX,
                    paperRect.Y * zoom + offsetY,
                    paperRect.Width * zoom,
                    paperRect.Height * zoom);

                SolidBrush printBrush = new SolidBrush(Color.FromArgb(220, 240, 255));
                e.Graphics.FillRectangle(
                    printBrush,
                    printRect.X * zoom + offsetX,
                    printRect.Y * zoom + offsetY,
                    printRect.Width * zoom,
                    printRect.Height * zoom);

                if (planSizes.Count > 0)
                {
                    RectangleF planRect = ToScaledRect(planSizes[0]);
                    // A 4-pixel pen is centered on its path, so insetting by 2 and shrinking by 4
                    // puts the stroke's outer edge exactly on the sheet's edge.
                    Pen framePen = new Pen(Color.White, 4f);
                    e.Graphics.DrawRectangle(
                        framePen,
                        planRect.X * zoom + offsetX + 2,
                        planRect.Y * zoom + offsetY + 2,
                        planRect.Width * zoom - 4,
                        planRect.Height * zoom - 4);
                }

                // Starts at 1 because entry 0 was already drawn as the base sheet.
                for (int index = 1; index < planSizes.Count; index++)
                {
                    if (planHollowDict != null && planHollowDict.ContainsKey(index))
                    {
                        // The transform maps raw model points the same way ToScaledRect plus zoom
                        // and offset map rectangles; restoring it afterwards keeps later rectangle
                        // calls in plain pixel coordinates.
                        GraphicsState state = e.Graphics.Save();
                        e.Graphics.TranslateTransform(offsetX, offsetY);
                        float factor = scale * zoom;
                        e.Graphics.ScaleTransform(factor, -factor);
                        foreach (ValleLia.Math.Point2DArray points in planHollowDict[index])
                        {
                            // Arrays with fewer than two points are skipped.
                            if (points.Count >= 2)
                            {
                                e.Graphics.DrawPolygon(Pens.Red, Array.ConvertAll(points.ToPointFArray(), p => (System.Drawing.PointF)p));
                            }
                        }
                        e.Graphics.Restore(state);
                    }

                    // A range-edge entry for this index replaces the plain rectangle outline in
                    // the else branch.
                    if (planRangeEdgeDict != null && planRangeEdgeDict.ContainsKey(index))
                    {
                        GraphicsState state = e.Graphics.Save();
                        e.Graphics.TranslateTransform(offsetX, offsetY);
                        float factor = scale * zoom;
                        e.Graphics.ScaleTransform(factor, -factor);
                        foreach (ValleLia.Math.Point2DArray points in planRangeEdgeDict[index])
                        {
                            if (points.Count >= 2)
                            {
                                e.Graphics.DrawPolygon(Pens.Red, Array.ConvertAll(points.ToPointFArray(), p => (System.Drawing.PointF)p));
                            }
                        }
                        e.Graphics.Restore(state);
                    }
                    else
                    {
                        RectangleF planRect = ToScaledRect(planSizes[index]);
                        e.Graphics.DrawRectangle(
                            Pens.Red,
                            planRect.X * zoom + offsetX,
                            planRect.Y * zoom + offsetY,
                            planRect.Width * zoom,
                            planRect.Height * zoom);
                    }
                }

                // Outlines are drawn last so they stay visible on top of every fill.
                Pen paperPen = new Pen(Color.SlateGray, 1f);
                e.Graphics.DrawRectangle(
                    paperPen,
                    paperRect.X * zoom + offsetX,
                    paperRect.Y * zoom + offsetY,
                    paperRect.Width * zoom,
                    paperRect.Height * zoom);
                e.Graphics.DrawRectangle(
                    Pens.SkyBlue,
                    printRect.X * zoom + offsetX,
                    printRect.Y * zoom + offsetY,
                    printRect.Width * zoom,
                    printRect.Height * zoom);
            }
            catch (Exception)
            {
            }
            // Keeps this control reachable until the end of the paint handler.
            GC.KeepAlive(this);
        }
    }
}
