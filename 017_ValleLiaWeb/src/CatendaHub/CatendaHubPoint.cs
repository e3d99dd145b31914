/*
 * Stores a point in meters, the Hub's unit, and converts it implicitly to and from the model's
 * Point and PointF in millimeters. Going out multiplies each coordinate by 1000, and coming in
 * divides by 1000. Stored values are never normalized, unlike CatendaHubDirection. For example, a
 * stored (1.5, 0, -2) becomes the model point (1500, 0, -2000), and converting that back gives the
 * original values.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using ValleLia.Math;

namespace ValleLia.Web.CatendaHub
{
    /// <summary>
    /// Catenda Hub uses a unit with meter point.
    /// </summary>
    public struct CatendaHubPoint
    {
        [JsonInclude, JsonPropertyName("x")]
        public double X { get; private set; }
        [JsonInclude, JsonPropertyName("y")]
        public double Y { get; private set; }
        [JsonInclude, JsonPropertyName("z")]
        public double Z { get; private set; }

        /// <summary>
        /// The values are taken as meters, with no scaling.
        /// </summary>
        public CatendaHubPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        //conversion from and to Catenda meter to model millimeter

        public static implicit operator Point(CatendaHubPoint point)
        {
            return new Point(point.X * 1000, point.Y * 1000, point.Z * 1000);
        }

        public static implicit operator PointF(CatendaHubPoint point)
        {
            // Each coordinate is cast to float before it is multiplied, so double precision is
            // lost before the scaling.
            return new PointF((float) point.X * 1000f, (float) point.Y * 1000f, (float) point.Z * 1000f);
        }

        public static implicit operator CatendaHubPoint(Point point)
        {
            return new CatendaHubPoint(point.X / 1000, point.Y / 1000, point.Z / 1000);
        }

        public static implicit operator CatendaHubPoint(PointF point)
        {
            // Dividing by 1000d makes the division happen in double, so for example 250f becomes
            // 0.25.
            return new CatendaHubPoint(point.X / 1000d, point.Y / 1000d, point.Z / 1000d);
        }
    }
}
