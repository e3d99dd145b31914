/*
 * Holds a plane cutting a model view as a location and a normal, serialized as "location" and
 * "direction". Create takes two model Points and relies on the implicit conversions into
 * CatendaHubPoint and CatendaHubDirection, so the location is divided by 1000 and the normal goes
 * through UnitVector.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using ValleLia.Math;

namespace ValleLia.Web.CatendaHub
{
    /// <summary>
    /// clipping plane used to cut a model view.
    /// </summary>
    public class CatendaHubClippingPlane
    {
        [JsonInclude, JsonPropertyName("location")]
        public CatendaHubPoint Point { get; private set; }

        [JsonInclude, JsonPropertyName("direction")]
        public CatendaHubDirection Normal { get; private set; }

        private CatendaHubClippingPlane() { }

        public static CatendaHubClippingPlane Create(Point point, Point direction)
        {
            // Both assignments go through implicit operators, not plain copies of the coordinates.
            return new CatendaHubClippingPlane() { Point = point, Normal = direction };
        }
    }
}
