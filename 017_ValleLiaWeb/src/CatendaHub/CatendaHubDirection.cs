/*
 * Stores a unitless direction as three doubles and converts it implicitly to and from the model's
 * Point and PointF. Unlike CatendaHubPoint, no conversion scales anything. Each conversion calls
 * UnitVector instead, both going out and coming in. Only the conversions normalize; values passed
 * to the constructor or read from JSON are stored exactly as given.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using ValleLia.Math;

namespace ValleLia.Web.CatendaHub
{
    /// <summary>
    /// Catenda Hub uses a unit less vector pointing in a direction. The vector must have the length 1.
    /// </summary>
    /// <remarks>
    /// https://support.catenda.com/en/articles/5726154-bcf-support-in-catenda-hub#h_66e8288ce6
    /// </remarks>
    public struct CatendaHubDirection
    {
        [JsonInclude, JsonPropertyName("x")]
        public double X { get; private set; }
        [JsonInclude, JsonPropertyName("y")]
        public double Y { get; private set; }
        [JsonInclude, JsonPropertyName("z")]
        public double Z { get; private set; }

        /// <summary>
        /// Does not call UnitVector, so a vector built here keeps whatever length the caller
        /// passed.
        /// </summary>
        public CatendaHubDirection(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static implicit operator Point(CatendaHubDirection direction)
        {
            Point result = new Point(direction.X, direction.Y, direction.Z);
            return result.UnitVector();
        }

        /// <summary>
        /// The doubles are narrowed to float before UnitVector runs, so precision is lost before
        /// normalizing.
        /// </summary>
        public static implicit operator PointF(CatendaHubDirection direction)
        {
            PointF result = new PointF((float) direction.X, (float) direction.Y, (float) direction.Z);
            return result.UnitVector();
        }

        /// <summary>
        /// The incoming vector is normalized first, and its components are stored as they come
        /// back.
        /// </summary>
        public static implicit operator CatendaHubDirection(Point vector)
        {
            Point result = vector.UnitVector();
            return new CatendaHubDirection(result.X, result.Y, result.Z);
        }

        /// <summary>
        /// The float components widen to double without loss of precision.
        /// </summary>
        public static implicit operator CatendaHubDirection(PointF vector)
        {
            PointF result = vector.UnitVector();
            return new CatendaHubDirection(result.X, result.Y, result.Z);
        }
    }
}
