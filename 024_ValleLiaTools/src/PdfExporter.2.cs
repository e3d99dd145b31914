// Stand-in half of PDFExporter/PDFDocument: PDF-XChange Core (native) is not available here (see the class comments).
using System;
using System.Collections.Generic;
using System.Drawing;
using PointF = System.Drawing.PointF;

namespace ValleLia.Tools
{
    /// <summary>
    /// PDF出力の残りの部分。PDFの書き出しは PDF-XChange Core（ネイティブ）が行うが、
    /// このライブラリはここでは得られないため、出力の開始は失敗を返し、理由を GetLastErrorMessage で返す。
    /// 状態（ペン、ブラシ、クリップ、平行移動）の保持は行う。
    /// </summary>
    public partial class PDFExporter
    {
        private const string LibraryMissingMessage = "PDF-XChange Core is not available; PDF export cannot run here.";
        private string lastErrorMessage = string.Empty;
        private Color penColor;
        private float penWidth;
        private float[] penPattern;
        private bool roundCap;

        /// <summary>出力を開始する（ライブラリが無いので常に失敗）</summary>
        public bool BeginExpot()
        {
            lastErrorMessage = LibraryMissingMessage;
            return false;
        }

        public void EndExpot()
        {
        }

        /// <summary>ページの作成を開始する：用紙、ページの範囲、クリップ範囲（ライブラリが無いので失敗）</summary>
        public bool BeginExpotPage(SizeF paperSize, RectangleF bounds, RectangleF clip)
        {
            pageSize = paperSize;
            clipBounds = clip;
            translate = new PointF(0, 0);
            lastErrorMessage = LibraryMissingMessage;
            return false;
        }

        public void EndExpotPage()
        {
            backupClipBounds.Clear();
            backupTranslate.Clear();
        }

        /// <summary>ファイルへ保存する（ライブラリが無いので失敗）</summary>
        public bool Save(string fileName, string password, int permission)
        {
            lastErrorMessage = LibraryMissingMessage;
            return false;
        }

        /// <summary>permission true allows everything (every permission bit), false nothing.</summary>
        public bool Save(string fileName, string password, bool permission)
        {
            return Save(fileName, password, permission ? -1 : 0);
        }

        public string GetLastErrorMessage()
        {
            return lastErrorMessage;
        }

        public virtual void SetPenColor(Color color) { penColor = color; }
        public virtual void SetPenWithBackgroundColor(Color color) { penColor = color; }
        public virtual void SetPenWidth(float width) { penWidth = width; }
        public virtual void SetPenPattern(float[] pattern) { penPattern = pattern; }
        public virtual void SetLineCap(bool round) { roundCap = round; }
        public virtual void SetBrushColor(Color color, double alpha) { brushColor = (uint)color.ToArgb(); }
        public virtual void SetBrushWithBackgroundColor(Color color) { brushColor = (uint)color.ToArgb(); }

        /// <summary>クリップと平行移動を退避する（RestoreState と対）</summary>
        public virtual void SaveState()
        {
            backupClipBounds.Push(clipBounds);
            backupTranslate.Push(translate);
        }

        public virtual void RestoreState()
        {
            if (backupClipBounds.Count > 0) clipBounds = backupClipBounds.Pop();
            if (backupTranslate.Count > 0) translate = backupTranslate.Pop();
        }

        public virtual void IntersectClip(PointF[] points)
        {
            if (points == null || points.Length == 0) return;
            float left = points[0].X, top = points[0].Y, right = left, bottom = top;
            foreach (PointF p in points)
            {
                left = System.Math.Min(left, p.X); top = System.Math.Min(top, p.Y);
                right = System.Math.Max(right, p.X); bottom = System.Math.Max(bottom, p.Y);
            }
            IntersectClip(RectangleF.FromLTRB(left, top, right, bottom));
        }

        public virtual void IntersectClip(RectangleF rect) { clipBounds.Intersect(rect); }
        public virtual void ExcludeClip(RectangleF rect) { }

        public virtual unsafe void ExportFillPolyPolygon(void* points, int pointCount, void* counts, int count) { }
        public virtual unsafe void ExportPolyPolyline(void* points, int pointCount, void* counts, int count) { }
        public virtual unsafe void ExportPolyPolygon(void* points, int pointCount, void* counts, int count) { }
        public virtual unsafe void ExportPolyBezier(void* points, int pointCount, void* counts, int count) { }
        public virtual void ExportRay(PointF p, PointF v) { }
        public virtual void ExportXline(PointF p, PointF v) { }
        public virtual void ExportPoint(PointF point, ExporterPointType type) { }
        public virtual void ExportArrow(PointF point, PointF vector, float length, char character) { }
        public virtual void ExportInterferenceMark(PointF[] markPoints, PointF textPoint, float textSize, string text) { }
        public virtual void ExportFill(List<PointF> pathPoints, List<byte> pathTypes) { }
        public virtual void ExportFill(PointF[] points) { }
        public virtual void ExportText(ExporterFontInfo fontInfe, ExporterTextInfo textInfo) { }
        public virtual void ExportImage(Bitmap bitmap, PointF[] points, PointF[] clipPoints, bool clipExclude, uint color) { }
    }

    /// <summary>
    /// PDFの読み込みの残りの部分。PDF-XChange Core（ネイティブ）が得られないため、開く操作は失敗を返す。
    /// </summary>
    public partial class PDFDocument
    {
        public OpenResult Open(string filename, string password)
        {
            this.filename = filename;
            this.password = password;
            return OpenResult.Error;
        }

        public unsafe void Close()
        {
            pDocument = null;
        }

        /// <summary>ページ数（文書を開けないので 0）</summary>
        public int PageCount { get { return 0; } }

        /// <summary>ページの大きさ（mm）。開いたページが無いので空。</summary>
        public SizeF GetPageSize(int page) { return SizeF.Empty; }

        /// <summary>ページの画像（開いたページが無いので null）</summary>
        public Bitmap CreateImage(int page, Size size) { return null; }

        public Bitmap CreateImage(int page, Size size, Point leftTop, Point rightTop, Point leftBottom, Point rightBottom) { return null; }

        /// <summary>指定ページ以外を除く（開いたページが無いので何もしない）</summary>
        public void DeletePageExcept(int page) { }

        /// <summary>描く・印刷する（開いたページが無いので何もしない）</summary>
        public unsafe void Draw(int page, void* hDC, Rectangle clip, Point leftTop, Point rightTop, Point leftBottom, Color backColor) { }

        public unsafe void Print(int page, void* hDC, Rectangle clip, Point leftTop, Point rightTop, Point leftBottom) { }

        public void DrawPage(int page, Graphics graphics, Rectangle pageRect, Point origin, double scale) { }

        /// <summary>ファイルへ書き出す（開いた文書が無いので false）</summary>
        public bool Write(string fileName) { return false; }
    }
}
