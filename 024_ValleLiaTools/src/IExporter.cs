/*
 * Declares the drawing calls made on an exporter: pen, brush, clip and transform settings, then
 * output of polygons, lines, points, arrows, fills, text and images. Every member is marked
 * unsafe, but only the four poly methods take raw pointers.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace ValleLia.Tools
{
	/// <summary>
	/// C++側でエミュレートレコードを作成(CMetaFile::Exporter)する為のC#側のインターフェイス
	/// </summary>
	public interface IExporter
	{
		unsafe void SetPenColor(System.Drawing.Color color);

		unsafe void SetPenWithBackgroundColor(System.Drawing.Color color);

		unsafe void SetPenWidth(float width);

		unsafe void SetPenPattern(float[] pattern);

		unsafe void SetLineCap(bool round);

		unsafe void SetBrushColor(System.Drawing.Color color, double alpha);

		unsafe void SetBrushWithBackgroundColor(System.Drawing.Color color);

		unsafe void SaveState();

		unsafe void RestoreState();

		unsafe void IntersectClip(System.Drawing.PointF[] points);

		unsafe void IntersectClip(System.Drawing.RectangleF rect);

		unsafe void ExcludeClip(System.Drawing.RectangleF rect);

		unsafe bool IntersectsWithClipBounds(System.Drawing.RectangleF rect);

		unsafe void TranslateTransform(System.Drawing.PointF point);

		unsafe System.Drawing.RectangleF GetClipBounds();

		/// <summary>
		/// A void* carries no length, so pointCount and count give the sizes behind points and
		/// counts. The callee cannot check them, so they must match the buffers passed.
		/// </summary>
		unsafe void ExportFillPolyPolygon(void* points, int pointCount, void* counts, int count);

		unsafe void ExportPolyPolyline(void* points, int pointCount, void* counts, int count);

		unsafe void ExportPolyPolygon(void* points, int pointCount, void* counts, int count);

		unsafe void ExportPolyBezier(void* points, int pointCount, void* counts, int count);

		unsafe void ExportRay(System.Drawing.PointF p, System.Drawing.PointF v);

		unsafe void ExportXline(System.Drawing.PointF p, System.Drawing.PointF v);

		/// <summary>
		/// The marker shape comes from ExporterPointType, which is declared with the data link
		/// enums.
		/// </summary>
		unsafe void ExportPoint(System.Drawing.PointF point, ExporterPointType type);

		unsafe void ExportArrow(System.Drawing.PointF point, System.Drawing.PointF vector, float length, char character);

		unsafe void ExportInterferenceMark(System.Drawing.PointF[] markPoints, System.Drawing.PointF textPoint, float textSize, string text);

		/// <summary>
		/// pathPoints and pathTypes have the shapes of GraphicsPath.PathPoints and PathTypes: a
		/// point list and a byte list.
		/// </summary>
		unsafe void ExportFill(System.Collections.Generic.List<System.Drawing.PointF> pathPoints, System.Collections.Generic.List<byte> pathTypes);

		unsafe void ExportFill(System.Drawing.PointF[] points);

		unsafe void ExportText(ExporterFontInfo fontInfe, ExporterTextInfo textInfo);

		unsafe void ExportImage(System.Drawing.Bitmap bitmap, System.Drawing.PointF[] points, System.Drawing.PointF[] clipPoints, bool clipExclude, uint color);
	}
}
