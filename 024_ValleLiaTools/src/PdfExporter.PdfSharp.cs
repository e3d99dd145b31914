// The drawing half of PDFExporter hands its calls on to PDFsharp (MIT); fonts come from the
// machine's TrueType files. PDFDocument's half (reading PDF pages as images) needs a PDF renderer,
// which is not rebuilt: it is a plain stand-in whose opening reports failure.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PointF = System.Drawing.PointF;

namespace ValleLia.Tools
{
    /// <summary>
    /// PDF出力の残りの部分。描画の呼び出しを PDFsharp の XGraphics に渡す。
    /// 座標: 描画座標（mm、Y は下向き）に平行移動を足し、Scale をかけて pt にする（ToX/ToY）。
    /// ページは BeginExpotPage の clip（用紙座標、Y は上向き）の左下を bounds の左下に置く。
    /// 線幅と線種は PenScale をかけた mm。
    /// </summary>
    public partial class PDFExporter
    {
        /// <summary>
        /// Set from the exception message when BeginExpot, BeginExpotPage or Save fails, and
        /// emptied when they succeed, so GetLastErrorMessage reports only the latest of those
        /// calls.
        /// </summary>
        private string lastErrorMessage = string.Empty;
        /// <summary>
        /// The pen fields are only stored by the setters and read when a shape is drawn, so a
        /// setter changes later drawing, never shapes already on the page.
        /// </summary>
        private Color penColor = Color.Black;
        /// <summary>
        /// Millimetres on the paper; CreatePen multiplies by ToPDFScale and PenScale and never goes
        /// below 0.1 pt, so the default 0 still draws a hairline.
        /// </summary>
        private float penWidth;
        /// <summary>
        /// Dash and gap lengths in millimetres; null, a single entry or all zeros leaves the line
        /// solid.
        /// </summary>
        private float[] penPattern;
        private bool roundCap;
        /// <summary>
        /// Exists only between BeginExpot and EndExpot; Save swaps it for the copy it read back,
        /// and EndExpot disposes whichever one is current.
        /// </summary>
        private PdfDocument document;
        /// <summary>
        /// Non-null only while a page is open; nearly every drawing call returns without effect
        /// when it is null.
        /// </summary>
        private XGraphics graphics;
        /// <summary>
        /// Pushed and popped together with the clip and translation stacks by SaveState and
        /// RestoreState, and cleared with them when a page ends.
        /// </summary>
        private readonly Stack<XGraphicsState> backupGraphicsState = new Stack<XGraphicsState>();
        /// <summary>
        /// Offsets in points that ToPage and PageMatrix subtract, so the clip's lower left corner
        /// lands on the lower left corner of bounds.
        /// </summary>
        private double pageOriginX;
        private double pageOriginY;
        /// <summary>
        /// Paper height in points, used to turn the upward paper Y into PDFsharp's downward page Y.
        /// </summary>
        private double pageHeight;

        /// <summary>出力を開始する（文書を作る）</summary>
        public bool BeginExpot()
        {
            // Any failure leaves document null, so a later BeginExpotPage reports that BeginExpot
            // has not been called.
            try
            {
                // The resolver must be in place before the first XFont is built; only the first
                // call scans the font folders.
                SystemFontResolver.Register();
                document = new PdfDocument();
                document.Info.Creator = Creator ?? string.Empty;
                lastErrorMessage = string.Empty;
                return true;
            }
            catch (Exception exception)
            {
                lastErrorMessage = exception.Message;
                document = null;
                return false;
            }
        }

        /// <summary>
        /// Closes any open page, then disposes the document without writing it, so Save has to come
        /// first if the output is wanted.
        /// </summary>
        public void EndExpot()
        {
            if (graphics != null)
            {
                EndExpotPage();
            }
            if (document != null)
            {
                document.Dispose();
                document = null;
            }
        }

        /// <summary>
        /// ページの作成を開始する：paperSize の用紙（mm）を足し、clip（用紙座標の mm、Y は上向き）の
        /// 範囲を bounds（用紙の上の mm、左下から）に置いて、その外を切り取る。
        /// </summary>
        public bool BeginExpotPage(SizeF paperSize, RectangleF bounds, RectangleF clip)
        {
            // A page needs the document that BeginExpot creates.
            if (document == null)
            {
                lastErrorMessage = "BeginExpot has not been called.";
                return false;
            }
            try
            {
                // A page left open is finished first, so its stacks and clip do not carry over
                // into the new page.
                if (graphics != null)
                {
                    EndExpotPage();
                }
                pageSize = paperSize;
                PdfPage page = document.AddPage();
                // The page size is set in millimetres through XUnit, so the PDF page matches the
                // paper exactly.
                page.Width = XUnit.FromMillimeter(paperSize.Width);
                page.Height = XUnit.FromMillimeter(paperSize.Height);
                pageHeight = paperSize.Height * ToPDFScale;
                graphics = XGraphics.FromPdfPage(page);
                // Each page starts with no translation; SaveState and RestoreState work only
                // within a page.
                translate = new PointF(0, 0);
                // Example: Scale 1, clip.X 30 and bounds.X 10 give 20 mm in points, so a drawing
                // point at x 30 ends up 10 mm from the paper's left edge.
                pageOriginX = Scale * clip.X * ToPDFScale - bounds.X * ToPDFScale;
                pageOriginY = Scale * clip.Y * ToPDFScale - bounds.Y * ToPDFScale;
                // The clip is kept in drawing coordinates (Y down), as callers test their ranges.
                clipBounds = new RectangleF(clip.X, -(clip.Y + clip.Height), clip.Width, clip.Height);
                // The same area becomes the page clip. Example: clip.Y 10 and height 50 give
                // drawing Y from -60 to -10, which lands from bounds.Y up to bounds.Y plus 50 mm
                // on the paper.
                graphics.IntersectClip(ToPageRect(clipBounds));
                lastErrorMessage = string.Empty;
                return true;
            }
            catch (Exception exception)
            {
                lastErrorMessage = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// Disposing the graphics finishes the page's content stream; with no page open only the
        /// stacks are cleared, so calling it twice has no further effect.
        /// </summary>
        public void EndExpotPage()
        {
            if (graphics != null)
            {
                graphics.Dispose();
                graphics = null;
            }
            backupClipBounds.Clear();
            backupTranslate.Clear();
            backupGraphicsState.Clear();
        }

        /// <summary>
        /// ファイルへ保存する。password があれば開くときに求め、permission は PDF の利用権限の
        /// ビット（4 印刷、8 変更、16 コピー、32 注釈、256 フォーム、1024 組み立て、2048 高品質印刷。
        /// -1 はすべて）。制限があれば所有者パスワードを別に付ける。
        /// </summary>
        public bool Save(string fileName, string password, int permission)
        {
            // Save works on the document from BeginExpot; after EndExpot there is nothing left to
            // write.
            if (document == null)
            {
                lastErrorMessage = "There is no document to save.";
                return false;
            }
            // The open page is finished so its content is complete before anything is written.
            if (graphics != null)
            {
                EndExpotPage();
            }
            try
            {
                // A document without pages gets one blank page, so the written file always has at
                // least one.
                if (document.PageCount == 0)
                {
                    document.AddPage();
                }
                // PDFsharp ends its FlateDecode streams (page contents, fonts, images) without the
                // zlib Adler-32, so readers never reach their end: the document is read back and
                // each such stream gets its checksum before the file is written.
                var written = new MemoryStream();
                // The false argument leaves the memory stream open so PdfReader can read it
                // straight back.
                document.Save(written, false);
                // Modify mode lets the stream values be replaced and the document saved again.
                PdfDocument checkedDocument = PdfReader.Open(written, PdfDocumentOpenMode.Modify);
                foreach (PdfObject item in checkedDocument.Internals.GetAllObjects())
                {
                    PdfDictionary dictionary = item as PdfDictionary;
                    // Only streams whose /Filter is the single name FlateDecode are touched; every
                    // other stream is written as it was read.
                    if (dictionary != null && dictionary.Stream != null && dictionary.Elements.GetName("/Filter") == "/FlateDecode")
                    {
                        dictionary.Stream.Value = AppendAdler32(dictionary.Stream.Value);
                    }
                }
                // The first document is no longer needed; from here on the read-back copy is what
                // EndExpot and any later Save use.
                document.Dispose();
                document = checkedDocument;
                // Only -1 means unrestricted; any other value, 0 included, turns the permission
                // bits on below.
                bool restricted = permission != -1;
                if (!string.IsNullOrEmpty(password) || restricted)
                {
                    var security = document.SecuritySettings;
                    if (!string.IsNullOrEmpty(password))
                    {
                        security.UserPassword = password;
                    }
                    // A new random owner password is made on every save and kept nowhere, so the
                    // permission bits cannot be lifted with a known password.
                    security.OwnerPassword = Guid.NewGuid().ToString("N");
                    // Each flag is one bit of permission. Example: 20 is 4 plus 16, which allows
                    // printing and copying and nothing else; -1 has every bit set, so a password
                    // on its own limits nothing.
                    security.PermitPrint = (permission & 4) != 0;
                    security.PermitModifyDocument = (permission & 8) != 0;
                    security.PermitExtractContent = (permission & 16) != 0;
                    security.PermitAnnotations = (permission & 32) != 0;
                    security.PermitFormsFill = (permission & 256) != 0;
                    security.PermitAssembleDocument = (permission & 1024) != 0;
                    security.PermitFullQualityPrint = (permission & 2048) != 0;
                }
                // The security settings take effect in this write; the stream-based save above did
                // not encrypt anything.
                document.Save(fileName);
                lastErrorMessage = string.Empty;
                return true;
            }
            catch (Exception exception)
            {
                lastErrorMessage = exception.Message;
                return false;
            }
        }

        /// <summary>A zlib stream without its trailer, with the Adler-32 of its inflated bytes added.</summary>
        private static byte[] AppendAdler32(byte[] data)
        {
            // Adler-32 as zlib defines it: a starts at 1 and b at 0, both kept modulo 65521 after
            // every byte.
            uint a = 1, b = 0;
            // The first two bytes are the zlib header; DeflateStream reads the raw deflate data
            // after it. Data shorter than two bytes, or data that will not inflate, throws, and
            // Save's catch turns that into false.
            using (var deflate = new System.IO.Compression.DeflateStream(new MemoryStream(data, 2, data.Length - 2), System.IO.Compression.CompressionMode.Decompress))
            {
                byte[] buffer = new byte[65536];
                int count;
                while ((count = deflate.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        a = (a + buffer[i]) % 65521;
                        b = (b + a) % 65521;
                    }
                }
            }
            // Example: inflated data of the single byte 97 gives a = 98 and b = 98, so adler is
            // 0x00620062.
            uint adler = (b << 16) | a;
            // The original bytes are kept as they are, and the four checksum bytes follow them,
            // most significant byte first.
            byte[] result = new byte[data.Length + 4];
            Array.Copy(data, result, data.Length);
            result[data.Length] = (byte)(adler >> 24);
            result[data.Length + 1] = (byte)(adler >> 16);
            result[data.Length + 2] = (byte)(adler >> 8);
            result[data.Length + 3] = (byte)adler;
            return result;
        }

        /// <summary>permission true allows everything (every permission bit), false nothing.</summary>
        public bool Save(string fileName, string password, bool permission)
        {
            // true maps to -1, which allows everything; false maps to 0, which still adds an owner
            // password and clears every permission even without a user password.
            return Save(fileName, password, permission ? -1 : 0);
        }

        public string GetLastErrorMessage()
        {
            return lastErrorMessage;
        }

        public virtual void SetPenColor(Color color) { penColor = color; }
        /// <summary>
        /// Treated exactly like SetPenColor; the background is not used here.
        /// </summary>
        public virtual void SetPenWithBackgroundColor(Color color) { penColor = color; }
        public virtual void SetPenWidth(float width) { penWidth = width; }
        public virtual void SetPenPattern(float[] pattern) { penPattern = pattern; }
        public virtual void SetLineCap(bool round) { roundCap = round; }
        /// <summary>
        /// Alpha is clamped to 0..1 and scales the colour's own alpha, rounding half to even.
        /// Example: A 255 and alpha 0.5 give 127.5, stored as 128.
        /// </summary>
        public virtual void SetBrushColor(Color color, double alpha)
        {
            int a = (int)System.Math.Round(System.Math.Max(0.0, System.Math.Min(1.0, alpha)) * color.A);
            // Stored as an ARGB uint; CreateBrush casts it back to a colour when a fill is drawn.
            brushColor = (uint)Color.FromArgb(a, color).ToArgb();
        }
        /// <summary>
        /// The colour's alpha is used as it is, with no scaling.
        /// </summary>
        public virtual void SetBrushWithBackgroundColor(Color color) { brushColor = (uint)color.ToArgb(); }

        /// <summary>クリップと平行移動を退避する（RestoreState と対）</summary>
        public virtual void SaveState()
        {
            // The clip and translation are pushed even with no page open, but the PDFsharp state
            // only with one, so the three stacks can differ in depth.
            backupClipBounds.Push(clipBounds);
            backupTranslate.Push(translate);
            if (graphics != null)
            {
                // The saved PDFsharp state holds the page clip and transform, so clips added later
                // by IntersectClip or ExcludeClip are undone by RestoreState.
                backupGraphicsState.Push(graphics.Save());
            }
        }

        public virtual void RestoreState()
        {
            // Each stack is popped only when it has entries, so an extra RestoreState leaves that
            // part of the state as it is.
            if (backupClipBounds.Count > 0) clipBounds = backupClipBounds.Pop();
            if (backupTranslate.Count > 0) translate = backupTranslate.Pop();
            if (graphics != null && backupGraphicsState.Count > 0)
            {
                graphics.Restore(backupGraphicsState.Pop());
            }
        }

        public virtual void IntersectClip(PointF[] points)
        {
            if (points == null || points.Length == 0) return;
            // clipBounds takes only the bounding box of the points. Example: (0,0), (10,0), (0,5)
            // narrow it to the rectangle from 0,0 to 10,5.
            float left = points[0].X, top = points[0].Y, right = left, bottom = top;
            foreach (PointF p in points)
            {
                left = System.Math.Min(left, p.X); top = System.Math.Min(top, p.Y);
                right = System.Math.Max(right, p.X); bottom = System.Math.Max(bottom, p.Y);
            }
            // With no overlap, RectangleF.Intersect leaves an empty rectangle, and the ray and
            // line clipping then has nothing to draw into.
            clipBounds.Intersect(RectangleF.FromLTRB(left, top, right, bottom));
            // The page clip uses the exact polygon, which needs at least three points; one or two
            // points narrow only clipBounds.
            if (graphics != null && points.Length >= 3)
            {
                var path = new XGraphicsPath();
                path.AddPolygon(ToPage(points));
                graphics.IntersectClip(path);
            }
        }

        /// <summary>
        /// rect is in drawing coordinates; clipBounds takes it as is, while the page clip gets it
        /// through ToPageRect.
        /// </summary>
        public virtual void IntersectClip(RectangleF rect)
        {
            clipBounds.Intersect(rect);
            if (graphics != null)
            {
                graphics.IntersectClip(ToPageRect(rect));
            }
        }

        /// <summary>The clip loses rect: the even-odd rule over the current clip and rect.</summary>
        public virtual void ExcludeClip(RectangleF rect)
        {
            // Empty or inverted rectangles are ignored, and so is any call with no page open.
            if (graphics == null || rect.Width <= 0 || rect.Height <= 0) return;
            var path = new XGraphicsPath();
            // Points inside both rectangles are covered twice and fall outside under the alternate
            // rule, so the clip keeps only the part of clipBounds outside rect. clipBounds itself
            // is not changed.
            path.FillMode = XFillMode.Alternate;
            path.AddRectangle(ToPageRect(clipBounds));
            path.AddRectangle(ToPageRect(rect));
            graphics.IntersectClip(path);
        }

        public virtual unsafe void ExportFillPolyPolygon(void* points, int pointCount, void* counts, int count)
        {
            // points must hold pointCount PointF values and counts must hold count ints; Figures
            // splits the points in that order.
            if (graphics == null || points == null || counts == null) return;
            var path = new XGraphicsPath();
            // With the alternate rule a figure lying inside another becomes a hole.
            path.FillMode = XFillMode.Alternate;
            foreach (XPoint[] figure in Figures((PointF*)points, pointCount, (int*)counts, count))
            {
                // Figures of one point are skipped; every other figure is closed and filled as
                // part of one path.
                if (figure.Length >= 2)
                {
                    path.AddPolygon(figure);
                    path.CloseFigure();
                }
            }
            graphics.DrawPath(CreateBrush(), path);
        }

        public virtual unsafe void ExportPolyPolyline(void* points, int pointCount, void* counts, int count)
        {
            if (graphics == null || points == null || counts == null) return;
            // One pen serves every figure; each figure is its own open polyline, so the last point
            // of one figure is never joined to the first of the next.
            XPen pen = CreatePen();
            foreach (XPoint[] figure in Figures((PointF*)points, pointCount, (int*)counts, count))
            {
                if (figure.Length >= 2)
                {
                    graphics.DrawLines(pen, figure);
                }
            }
        }

        public virtual unsafe void ExportPolyPolygon(void* points, int pointCount, void* counts, int count)
        {
            if (graphics == null || points == null || counts == null) return;
            // DrawPolygon closes each figure, so a figure of two points is drawn as a line there
            // and back.
            XPen pen = CreatePen();
            foreach (XPoint[] figure in Figures((PointF*)points, pointCount, (int*)counts, count))
            {
                if (figure.Length >= 2)
                {
                    graphics.DrawPolygon(pen, figure);
                }
            }
        }

        /// <summary>Each figure is one Bezier run (1 + 3n points).</summary>
        public virtual unsafe void ExportPolyBezier(void* points, int pointCount, void* counts, int count)
        {
            if (graphics == null || points == null || counts == null) return;
            XPen pen = CreatePen();
            foreach (XPoint[] figure in Figures((PointF*)points, pointCount, (int*)counts, count))
            {
                // 4, 7, 10 and so on points make a Bezier run. Example: 5 points give (5 - 1) % 3
                // = 1, so the figure is drawn as four straight segments instead.
                if (figure.Length >= 4 && (figure.Length - 1) % 3 == 0)
                {
                    graphics.DrawBeziers(pen, figure);
                }
                else if (figure.Length >= 2)
                {
                    graphics.DrawLines(pen, figure);
                }
            }
        }

        /// <summary>The half line from p along v, cut at the clip.</summary>
        public virtual void ExportRay(PointF p, PointF v)
        {
            PointF np1 = default(PointF), np2 = default(PointF);
            // The clipping is done against clipBounds in drawing coordinates; when GetClipRayLine
            // returns false nothing is drawn.
            if (graphics != null && ValleLia.Math.Calc.GetClipRayLine(clipBounds, p, v, ref np1, ref np2))
            {
                graphics.DrawLine(CreatePen(), ToPage(np1), ToPage(np2));
            }
        }

        /// <summary>The whole line through p along v, cut at the clip.</summary>
        public virtual void ExportXline(PointF p, PointF v)
        {
            PointF np1 = default(PointF), np2 = default(PointF);
            // Like ExportRay, but GetClipXLine cuts the line on both sides of p.
            if (graphics != null && ValleLia.Math.Calc.GetClipXLine(clipBounds, p, v, ref np1, ref np2))
            {
                graphics.DrawLine(CreatePen(), ToPage(np1), ToPage(np2));
            }
        }

        /// <summary>A point mark 1 mm across on the paper.</summary>
        public virtual void ExportPoint(PointF point, ExporterPointType type)
        {
            if (graphics == null) return;
            XPoint c = ToPage(point);
            // Half of 1 mm in points; the mark ignores Scale and the pen width, so it has the same
            // size at every zoom.
            double r = 0.5 * ToPDFScale;
            // A fixed 0.1 mm stroke in the pen colour; pen width and pattern are not used.
            var pen = new XPen(ToXColor(penColor), 0.1 * ToPDFScale);
            switch (type)
            {
                case ExporterPointType.Rectangle:
                    graphics.DrawRectangle(pen, c.X - r, c.Y - r, 2 * r, 2 * r);
                    break;
                case ExporterPointType.Circle:
                    graphics.DrawEllipse(pen, c.X - r, c.Y - r, 2 * r, 2 * r);
                    break;
                case ExporterPointType.Plus:
                    graphics.DrawLine(pen, c.X - r, c.Y, c.X + r, c.Y);
                    graphics.DrawLine(pen, c.X, c.Y - r, c.X, c.Y + r);
                    break;
                case ExporterPointType.Cross:
                // Mark is drawn as the same diagonal cross as Cross.
                case ExporterPointType.Mark:
                    graphics.DrawLine(pen, c.X - r, c.Y - r, c.X + r, c.Y + r);
                    graphics.DrawLine(pen, c.X - r, c.Y + r, c.X + r, c.Y - r);
                    break;
                default:
                    // Any other type becomes a filled dot r/2 across, which is 0.25 mm.
                    graphics.DrawEllipse(new XSolidBrush(ToXColor(penColor)), c.X - r / 4, c.Y - r / 4, r / 2, r / 2);
                    break;
            }
        }

        /// <summary>
        /// An arrow from point along vector, length in screen pixels (96 dpi) as the screen draws
        /// it, with its head and the character at the tip.
        /// </summary>
        public virtual void ExportArrow(PointF point, PointF vector, float length, char character)
        {
            if (graphics == null) return;
            double vl = System.Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
            // A zero vector has no direction, so nothing is drawn.
            if (vl <= 0) return;
            // Pixels at 96 dpi become points at 72 per inch. Example: length 40 gives 30 pt.
            double size = length * 72.0 / 96.0;
            // The unit vector is used as it stands in page space, with Y downward, and is not
            // scaled, so the arrow keeps its length at every Scale.
            double ux = vector.X / vl, uy = vector.Y / vl;
            XPoint s = ToPage(point);
            var e = new XPoint(s.X + ux * size, s.Y + uy * size);
            var pen = new XPen(ToXColor(penColor), 0.1 * ToPDFScale);
            graphics.DrawLine(pen, s, e);
            // The head lines are a quarter of the length and open sideways by half that. Example:
            // size 30 gives head 7.5 pt and a sideways offset of 3.75 pt.
            double head = size / 4;
            for (int side = -1; side <= 1; side += 2)
            {
                graphics.DrawLine(pen, e, new XPoint(e.X - head * ux + side * head * 0.5 * -uy, e.Y - head * uy + side * head * 0.5 * ux));
            }
            // Control characters, such as the null character, draw the arrow with no label.
            if (!char.IsControl(character))
            {
                // The label is twice the head length tall but never smaller than 4 pt, and sits
                // one head length past the tip.
                var font = new XFont(SystemFontResolver.DefaultFamily, System.Math.Max(4.0, head * 2), XFontStyleEx.Regular);
                graphics.DrawString(character.ToString(), font, new XSolidBrush(ToXColor(penColor)), new XPoint(e.X + ux * head, e.Y + uy * head), XStringFormats.Center);
            }
        }

        /// <summary>The mark outline with its text, textSize high (mm), at textPoint.</summary>
        public virtual void ExportInterferenceMark(PointF[] markPoints, PointF textPoint, float textSize, string text)
        {
            if (graphics == null) return;
            if (markPoints != null && markPoints.Length >= 2)
            {
                // The outline is always closed; a mark of fewer than two points draws no outline
                // but its text is still drawn.
                graphics.DrawPolygon(CreatePen(), ToPage(markPoints));
            }
            if (!string.IsNullOrEmpty(text) && textSize > 0)
            {
                // ToValue converts the height given in millimetres into the font size; the text is
                // centred on textPoint.
                var font = new XFont(SystemFontResolver.DefaultFamily, ToValue(textSize), XFontStyleEx.Regular, FontOptions());
                graphics.DrawString(text, font, new XSolidBrush(ToXColor(penColor)), ToPage(textPoint), XStringFormats.Center);
            }
        }

        /// <summary>A filled path in the GDI+ form: point types 0 start, 1 line, 3 Bezier, 0x80 closes.</summary>
        public virtual void ExportFill(List<PointF> pathPoints, List<byte> pathTypes)
        {
            if (graphics == null || pathPoints == null || pathTypes == null) return;
            var path = new XGraphicsPath();
            path.FillMode = XFillMode.Alternate;
            // Only the shorter of the two lists counts, so unmatched points or types are ignored.
            int count = System.Math.Min(pathPoints.Count, pathTypes.Count);
            XPoint current = default(XPoint);
            for (int i = 0; i < count; i++)
            {
                XPoint p = ToPage(pathPoints[i]);
                // The low three bits give the point type, and the 0x80 bit closes the figure after
                // that point.
                int type = pathTypes[i] & 0x07;
                if (type == 0)
                {
                    path.StartFigure();
                }
                else if (type == 3 && i + 2 < count)
                {
                    XPoint p2 = ToPage(pathPoints[i + 1]);
                    XPoint p3 = ToPage(pathPoints[i + 2]);
                    path.AddBezier(current, p, p2, p3);
                    current = p3;
                    // Example: types 0, 1, 0x81 build a figure of two lines from the start point,
                    // then close it back to that start.
                    if ((pathTypes[i + 2] & 0x80) != 0)
                    {
                        path.CloseFigure();
                    }
                    i += 2;
                    continue;
                }
                else
                {
                    path.AddLine(current, p);
                }
                current = p;
                if ((pathTypes[i] & 0x80) != 0)
                {
                    path.CloseFigure();
                }
            }
            // One alternate-rule path is filled for all figures, so inner figures become holes.
            graphics.DrawPath(CreateBrush(), path);
        }

        public virtual void ExportFill(PointF[] points)
        {
            // Fewer than three points enclose no area, so the fill is skipped.
            if (graphics == null || points == null || points.Length < 3) return;
            graphics.DrawPolygon(CreateBrush(), ToPage(points), XFillMode.Alternate);
        }

        /// <summary>
        /// Each character at its point of textInfo.Points, in the text's own units (the font is
        /// fontInfo.Size high there), taken to the drawing by textInfo.Matrix.
        /// </summary>
        public virtual void ExportText(ExporterFontInfo fontInfe, ExporterTextInfo textInfo)
        {
            // Any missing input or a size of zero or less draws nothing.
            if (graphics == null || textInfo == null || string.IsNullOrEmpty(textInfo.Text) || textInfo.Points == null || fontInfe == null || fontInfe.Size <= 0) return;
            XFontStyleEx style = XFontStyleEx.Regular;
            // Bold and italic combine, so a font that is both asks the resolver for the bold
            // italic face.
            if ((fontInfe.FontStyle & FontStyle.Bold) != 0) style |= XFontStyleEx.Bold;
            if ((fontInfe.FontStyle & FontStyle.Italic) != 0) style |= XFontStyleEx.Italic;
            var font = new XFont(string.IsNullOrEmpty(fontInfe.FamilyName) ? SystemFontResolver.DefaultFamily : fontInfe.FamilyName, fontInfe.Size, style, FontOptions());
            var brush = CreateBrush();
            // The whole transform is wrapped in Save/Restore, and the restore sits in finally, so
            // even a failed DrawString leaves the page transform as it was.
            XGraphicsState state = graphics.Save();
            try
            {
                // With both matrices prepended, each point passes through the text matrix first
                // and then the page matrix, so the font size is in the text's own units.
                graphics.MultiplyTransform(PageMatrix(), XMatrixOrder.Prepend);
                if (textInfo.Matrix != null)
                {
                    float[] m = textInfo.Matrix.Elements;
                    // Elements holds m11, m12, m21, m22, dx and dy in that order, which is the
                    // order XMatrix takes them.
                    graphics.MultiplyTransform(new XMatrix(m[0], m[1], m[2], m[3], m[4], m[5]), XMatrixOrder.Prepend);
                }
                // Characters without a point, or points without a character, are skipped.
                int length = System.Math.Min(textInfo.Text.Length, textInfo.Points.Length);
                for (int i = 0; i < length; i++)
                {
                    char c = textInfo.Text[i];
                    // Spaces and control characters are skipped, because every visible character
                    // is placed at its own point.
                    if (char.IsControl(c) || char.IsWhiteSpace(c)) continue;
                    graphics.DrawString(c.ToString(), font, brush, new XPoint(textInfo.Points[i].X, textInfo.Points[i].Y), XStringFormats.TopLeft);
                }
            }
            finally
            {
                graphics.Restore(state);
            }
        }

        /// <summary>
        /// The bitmap over the parallelogram of points (left top, right top, left bottom), cut by
        /// clipPoints (or by all but them with clipExclude). A colour other than 0 draws every
        /// visible pixel in that colour (the fixed colour of monochrome output).
        /// </summary>
        public virtual void ExportImage(Bitmap bitmap, PointF[] points, PointF[] clipPoints, bool clipExclude, uint color)
        {
            if (graphics == null || bitmap == null || points == null || points.Length < 3) return;
            XGraphicsState state = graphics.Save();
            try
            {
                if (clipPoints != null && clipPoints.Length >= 3)
                {
                    var path = new XGraphicsPath();
                    path.FillMode = XFillMode.Alternate;
                    // With clipExclude the path covers clipBounds plus the polygon under the
                    // alternate rule, which leaves clipBounds minus the polygon; without it the
                    // polygon alone is the clip.
                    if (clipExclude)
                    {
                        path.AddRectangle(ToPageRect(clipBounds));
                    }
                    path.AddPolygon(ToPage(clipPoints));
                    graphics.IntersectClip(path);
                }
                using (var stream = new MemoryStream())
                {
                    // The uint is read as ARGB; any non-zero value recolours a copy, and the copy
                    // is disposed once it has been written out as PNG.
                    Bitmap source = color != 0 ? FixColor(bitmap, Color.FromArgb((int)color)) : bitmap;
                    try
                    {
                        source.Save(stream, ImageFormat.Png);
                    }
                    finally
                    {
                        if (source != bitmap) source.Dispose();
                    }
                    stream.Position = 0;
                    using (XImage image = XImage.FromStream(stream))
                    {
                        XPoint p0 = ToPage(points[0]), p1 = ToPage(points[1]), p2 = ToPage(points[2]);
                        // This matrix maps the unit square onto the parallelogram: (0,0) goes to
                        // p0, (1,0) to p1 and (0,1) to p2, so the fourth corner is p1 + p2 - p0.
                        graphics.MultiplyTransform(new XMatrix(p1.X - p0.X, p1.Y - p0.Y, p2.X - p0.X, p2.Y - p0.Y, p0.X, p0.Y), XMatrixOrder.Prepend);
                        // Drawn one unit square in size, so the matrix above sets the image's real
                        // size and slant.
                        graphics.DrawImage(image, 0, 0, 1, 1);
                    }
                }
            }
            finally
            {
                graphics.Restore(state);
            }
        }

        /// <summary>
        /// Only fully transparent or pure white pixels count as empty; they become white with their
        /// alpha kept. Every other pixel takes color with its own alpha. Example: an opaque grey
        /// pixel turns opaque in color.
        /// </summary>
        private static Bitmap FixColor(Bitmap bitmap, Color color)
        {
            var result = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    Color pixel = bitmap.GetPixel(x, y);
                    bool blank = pixel.A == 0 || (pixel.R == 255 && pixel.G == 255 && pixel.B == 255);
                    result.SetPixel(x, y, blank ? Color.FromArgb(pixel.A, 255, 255, 255) : Color.FromArgb(pixel.A, color));
                }
            }
            return result;
        }

        /// <summary>Drawing coordinates (mm, Y down, before the translation) to the page (pt, Y down).</summary>
        private XMatrix PageMatrix()
        {
            // The same scale as ToPage, kept as a transform, so ExportText can place characters
            // with coordinates that have not been converted.
            double s = Scale * ToPDFScale;
            // Example: with no translation, drawing point (x, y) goes to (s·x - pageOriginX, s·y +
            // pageHeight + pageOriginY).
            return new XMatrix(s, 0, 0, s, s * translate.X - pageOriginX, pageHeight + s * translate.Y + pageOriginY);
        }

        private XPoint ToPage(PointF p)
        {
            // ToX and ToY apply the translation and scale; subtracting the origins and taking the
            // result from pageHeight puts it on PDFsharp's page with Y downward.
            return new XPoint(ToX(p.X) - pageOriginX, pageHeight - (ToY(p.Y) - pageOriginY));
        }

        private XPoint[] ToPage(PointF[] points)
        {
            var result = new XPoint[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                result[i] = ToPage(points[i]);
            }
            return result;
        }

        private XRect ToPageRect(RectangleF rect)
        {
            // The rectangle is built from two opposite corners, so Y turning over between the
            // coordinate systems needs no reordering.
            XPoint a = ToPage(new PointF(rect.Left, rect.Top));
            XPoint b = ToPage(new PointF(rect.Right, rect.Bottom));
            return new XRect(a, b);
        }

        private unsafe IEnumerable<XPoint[]> Figures(PointF* points, int pointCount, int* counts, int count)
        {
            var figures = new List<XPoint[]>();
            int start = 0;
            // Figures follow one another in points. Example: counts 3 and 2 with pointCount 5 give
            // points 0 to 2 and then 3 to 4.
            for (int i = 0; i < count && start < pointCount; i++)
            {
                // A count running past pointCount is cut to the points left, and the loop stops
                // once start reaches pointCount.
                int n = System.Math.Min(counts[i], pointCount - start);
                var figure = new XPoint[n];
                for (int j = 0; j < n; j++)
                {
                    figure[j] = ToPage(points[start + j]);
                }
                figures.Add(figure);
                start += counts[i];
            }
            return figures;
        }

        private XPen CreatePen()
        {
            // The width is in points with a floor of 0.1.
            double width = System.Math.Max(0.1, penWidth * ToPDFScale * PenScale);
            var pen = new XPen(ToXColor(penColor), width);
            pen.LineCap = roundCap ? XLineCap.Round : XLineCap.Flat;
            // A round cap also gets round joins; otherwise ends are flat and corners mitred.
            pen.LineJoin = roundCap ? XLineJoin.Round : XLineJoin.Miter;
            if (penPattern != null && penPattern.Length >= 2)
            {
                var dashes = new double[penPattern.Length];
                bool any = false;
                for (int i = 0; i < penPattern.Length; i++)
                {
                    // The dash lengths are mm on the paper; PDFsharp counts them in pen widths.
                    dashes[i] = System.Math.Max(0.01, System.Math.Abs(penPattern[i]) * ToPDFScale * PenScale / width);
                    any |= penPattern[i] != 0;
                }
                if (any)
                {
                    pen.DashStyle = XDashStyle.Custom;
                    pen.DashPattern = dashes;
                }
            }
            return pen;
        }

        private XSolidBrush CreateBrush()
        {
            // brushColor holds ARGB, so the cast back to int restores the colour and its alpha.
            return new XSolidBrush(ToXColor(Color.FromArgb((int)brushColor)));
        }

        private static XColor ToXColor(Color color)
        {
            return XColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        private XPdfFontOptions FontOptions()
        {
            // Text is always Unicode-encoded; EmbedFont chooses whether the whole font file or
            // only a subset goes into the PDF.
            return new XPdfFontOptions(PdfFontEncoding.Unicode, EmbedFont ? PdfFontEmbedding.EmbedCompleteFontFile : PdfFontEmbedding.TryComputeSubset);
        }

        /// <summary>
        /// Fonts for PDFsharp from the machine's TrueType files (/usr/share/fonts, ~/.fonts, the
        /// Windows font folder), found by the family names their name tables hold. A family the
        /// machine lacks falls back to a Japanese Gothic face, else the first sans face found.
        /// </summary>
        private sealed class SystemFontResolver : IFontResolver
        {
            /// <summary>
            /// Guards the one-time construction in Register.
            /// </summary>
            private static readonly object sync = new object();
            private static SystemFontResolver instance;
            /// <summary>
            /// Maps keys from Key to face names; families compare without case, so any
            /// capitalisation of a family name finds the same face.
            /// </summary>
            private readonly Dictionary<string, string> faces = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Face names are the font file paths themselves, so this maps each path to itself for
            /// GetFont.
            /// </summary>
            private readonly Dictionary<string, string> files = new Dictionary<string, string>();
            /// <summary>
            /// Preference order for DefaultFamily: the first of these with a regular face on the
            /// machine is chosen.
            /// </summary>
            private static readonly string[] fallbackFamilies = { "IPAGothic", "IPAexGothic", "Noto Sans CJK JP", "TakaoGothic", "VL Gothic", "MS Gothic", "DejaVu Sans", "Liberation Sans", "Arial" };

            /// <summary>
            /// Keeps this initial value when none of the fallback families has a regular face.
            /// </summary>
            public static string DefaultFamily = "Arial";

            public static void Register()
            {
                lock (sync)
                {
                    // Only the first call scans the folders; the resolver is installed only if
                    // PDFsharp has none yet, but DefaultFamily is set either way.
                    if (instance != null) return;
                    instance = new SystemFontResolver();
                    if (GlobalFontSettings.FontResolver == null)
                    {
                        GlobalFontSettings.FontResolver = instance;
                    }
                }
            }

            private SystemFontResolver()
            {
                // Folders that are empty or missing are skipped below.
                var folders = new List<string> { "/usr/share/fonts", "/usr/local/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) };
                string home = Environment.GetEnvironmentVariable("HOME");
                if (!string.IsNullOrEmpty(home))
                {
                    folders.Add(Path.Combine(home, ".fonts"));
                    folders.Add(Path.Combine(home, ".local/share/fonts"));
                }
                foreach (string folder in folders)
                {
                    if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) continue;
                    string[] found;
                    try
                    {
                        // A folder whose search throws is skipped whole, and the search goes on
                        // with the next folder.
                        found = Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    // Sorting makes the order stable, so when two files give the same family and
                    // style the same file wins on every run.
                    Array.Sort(found, StringComparer.Ordinal);
                    foreach (string file in found)
                    {
                        // Only .ttf and .otf files are read; every other extension is ignored.
                        string ext = Path.GetExtension(file).ToLowerInvariant();
                        if (ext == ".ttf" || ext == ".otf")
                        {
                            AddFile(file);
                        }
                    }
                }
                foreach (string family in fallbackFamilies)
                {
                    // Only a regular face qualifies, so a family found only in bold or italic is
                    // passed over.
                    if (faces.ContainsKey(Key(family, false, false)))
                    {
                        DefaultFamily = family;
                        break;
                    }
                }
            }

            private static string Key(string family, bool bold, bool italic)
            {
                // Example: family Foo gives Foo| for regular, Foo|B for bold and Foo|BI for bold
                // italic.
                return family + "|" + (bold ? "B" : "") + (italic ? "I" : "");
            }

            private void AddFile(string file)
            {
                List<string> families;
                string subfamily;
                if (!ReadNames(file, out families, out subfamily)) return;
                string sub = (subfamily ?? string.Empty).ToLowerInvariant();
                bool bold = sub.Contains("bold");
                bool italic = sub.Contains("italic") || sub.Contains("oblique");
                // Bold or italic styles are kept, and so are styles such as regular, book, medium
                // or an empty one, which count as regular; any other style is dropped, so it never
                // stands in for the regular face.
                bool plain = bold || italic || sub == "regular" || sub == "book" || sub == "normal" || sub == "roman" || sub == "medium" || sub.Length == 0;
                if (!plain) return;
                string faceName = file;
                files[faceName] = file;
                foreach (string family in families)
                {
                    string key = Key(family, bold, italic);
                    // The first file to claim a key keeps it.
                    if (!faces.ContainsKey(key))
                    {
                        faces[key] = faceName;
                    }
                }
            }

            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                // Tries the name as given, then without spaces, then DefaultFamily. For each, the
                // exact style comes first, then the regular face with bold and italic simulated.
                // Example: Foo Bar bold checks Foo Bar|B, Foo Bar|, FooBar|B and FooBar|.
                foreach (string family in new[] { familyName, familyName.Replace(" ", string.Empty), DefaultFamily })
                {
                    string face;
                    if (faces.TryGetValue(Key(family, bold, italic), out face))
                    {
                        return new FontResolverInfo(face);
                    }
                    if (faces.TryGetValue(Key(family, false, false), out face))
                    {
                        return new FontResolverInfo(face, bold, italic);
                    }
                }
                // As a last resort any loaded face is used with the requested style simulated;
                // null means no font file was found at all.
                foreach (string face in files.Keys)
                {
                    return new FontResolverInfo(face, bold, italic);
                }
                return null;
            }

            public byte[] GetFont(string faceName)
            {
                string file;
                // Reads the whole file on every call; an unknown face name gives null.
                return files.TryGetValue(faceName, out file) ? File.ReadAllBytes(file) : null;
            }

            /// <summary>The family names (ID 1 and 16, every language) and the style name (ID 2) of a TrueType/OpenType file.</summary>
            private static bool ReadNames(string file, out List<string> families, out string subfamily)
            {
                families = new List<string>();
                subfamily = null;
                try
                {
                    using (var reader = new BinaryReader(File.OpenRead(file)))
                    {
                        uint version = ReadUInt32(reader);
                        // Only the three accepted sfnt version values go on, so font collections
                        // and other files are rejected.
                        if (version != 0x00010000 && version != 0x4F54544F && version != 0x74727565) return false;
                        int tables = ReadUInt16(reader);
                        // Skips the rest of the 12-byte offset table; each table record that
                        // follows is 16 bytes: tag, checksum, offset and length.
                        reader.BaseStream.Position = 12;
                        uint nameOffset = 0;
                        for (int i = 0; i < tables; i++)
                        {
                            string tag = Encoding.ASCII.GetString(reader.ReadBytes(4));
                            ReadUInt32(reader);
                            uint offset = ReadUInt32(reader);
                            ReadUInt32(reader);
                            if (tag == "name") nameOffset = offset;
                        }
                        // No name table means no family names, so the file is skipped.
                        if (nameOffset == 0) return false;
                        reader.BaseStream.Position = nameOffset;
                        // The name table header is format, record count and the offset of string
                        // storage; each 12-byte record follows from byte 6.
                        ReadUInt16(reader);
                        int count = ReadUInt16(reader);
                        int storage = ReadUInt16(reader);
                        for (int i = 0; i < count; i++)
                        {
                            reader.BaseStream.Position = nameOffset + 6 + i * 12;
                            int platform = ReadUInt16(reader);
                            int encoding = ReadUInt16(reader);
                            ReadUInt16(reader);
                            int nameID = ReadUInt16(reader);
                            int length = ReadUInt16(reader);
                            int offset = ReadUInt16(reader);
                            if (nameID != 1 && nameID != 2 && nameID != 16) continue;
                            // String offsets count from the start of string storage, which lies
                            // storage bytes past the table start.
                            reader.BaseStream.Position = nameOffset + storage + offset;
                            byte[] bytes = reader.ReadBytes(length);
                            string text;
                            if (platform == 3 || platform == 0)
                            {
                                // Platforms 0 and 3 hold UTF-16 big-endian; platform 1 with
                                // encoding 0 is read as ASCII, and every other combination is
                                // skipped.
                                text = Encoding.BigEndianUnicode.GetString(bytes);
                            }
                            else if (platform == 1 && encoding == 0)
                            {
                                text = Encoding.ASCII.GetString(bytes);
                            }
                            else
                            {
                                continue;
                            }
                            if (nameID == 2)
                            {
                                // A platform 3 style name overrides an earlier one; otherwise the
                                // first readable one is kept.
                                if (subfamily == null || platform == 3) subfamily = text;
                            }
                            else if (text.Length > 0 && !families.Contains(text))
                            {
                                families.Add(text);
                            }
                        }
                    }
                    // Any read error or short file ends in the catch, so a damaged font is just
                    // skipped.
                    return families.Count > 0;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            private static int ReadUInt16(BinaryReader reader)
            {
                byte[] b = reader.ReadBytes(2);
                // Big-endian. Example: bytes 0x01 0x02 give 258. At end of file fewer bytes come
                // back, the index throws, and ReadNames returns false.
                return (b[0] << 8) | b[1];
            }

            private static uint ReadUInt32(BinaryReader reader)
            {
                byte[] b = reader.ReadBytes(4);
                // b[0] << 24 can come out as a negative int, but the cast to uint keeps the same
                // bits.
                return (uint)((b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3]);
            }
        }
    }

    /// <summary>
    /// PDFの読み込みの残りの部分。PDF のページを画像にするにはレンダラーが要り、それは作り直さない:
    /// 開く操作は失敗を返す（スタンドイン）。
    /// </summary>
    public partial class PDFDocument
    {
        public OpenResult Open(string filename, string password)
        {
            // The name and password are kept, but the result is always Error, so PageCount stays 0
            // and the page methods below have nothing to act on.
            this.filename = filename;
            this.password = password;
            return OpenResult.Error;
        }

        public unsafe void Close()
        {
            // Only the document pointer is cleared; without a successful Open this changes nothing
            // else.
            pDocument = null;
        }

        /// <summary>ページ数（文書を開けないので 0）</summary>
        public int PageCount { get { return 0; } }

        /// <summary>ページの大きさ（mm）。開いたページが無いので空。</summary>
        public SizeF GetPageSize(int page) { return SizeF.Empty; }

        /// <summary>ページの画像（開いたページが無いので null）</summary>
        public Bitmap CreateImage(int page, Size size) { return null; }

        /// <summary>
        /// Always null, like the two-argument overload, whatever corners are given.
        /// </summary>
        public Bitmap CreateImage(int page, Size size, Point leftTop, Point rightTop, Point leftBottom, Point rightBottom) { return null; }

        /// <summary>指定ページ以外を除く（開いたページが無いので何もしない）</summary>
        public void DeletePageExcept(int page) { }

        /// <summary>描く・印刷する（開いたページが無いので何もしない）</summary>
        public unsafe void Draw(int page, void* hDC, Rectangle clip, Point leftTop, Point rightTop, Point leftBottom, Color backColor) { }

        /// <summary>
        /// Does nothing with the device context or the corners.
        /// </summary>
        public unsafe void Print(int page, void* hDC, Rectangle clip, Point leftTop, Point rightTop, Point leftBottom) { }

        /// <summary>
        /// Draws nothing; graphics is left untouched.
        /// </summary>
        public void DrawPage(int page, Graphics graphics, Rectangle pageRect, Point origin, double scale) { }

        /// <summary>ファイルへ書き出す（開いた文書が無いので false）</summary>
        public bool Write(string fileName) { return false; }
    }
}
