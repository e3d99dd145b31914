/*
 * Describes a camera as a view point, a view direction and an up vector, serialized under camera_*
 * JSON names. The orthogonal variant adds a view-to-world scale, and the perspective variant adds
 * a field of view. The JSON serializer fills instances through the private setters, and code
 * builds them through static Create methods. Those methods convert ValleLia.Math Point values to
 * the JSON point and direction types.
 */
using System.Text.Json.Serialization;

using ValleLia.Math;

namespace ValleLia.Web.CatendaHub;

public abstract class CatendaHubCamera
{
    [JsonInclude, JsonPropertyName("camera_view_point")]
    public CatendaHubPoint Point { get; protected set; }
    [JsonInclude, JsonPropertyName("camera_direction")]
    public CatendaHubDirection Direction { get; protected set; }
    [JsonInclude, JsonPropertyName("camera_up_vector")]
    public CatendaHubDirection UpDirection { get; protected set; }

    protected CatendaHubCamera()
    {
    }
}

public class CatendaHubOrthogonalCamera : CatendaHubCamera
{
    [JsonInclude, JsonPropertyName("view_to_world_scale")]
    public double ViewToWorldScale { get; private set; }

    private CatendaHubOrthogonalCamera()
    {
    }

    /// <summary>
    /// Each Point goes through an explicit conversion, and the scale is stored unchecked.
    /// </summary>
    public static CatendaHubOrthogonalCamera Create(Point point, Point direction, Point upDirection, double viewToWorldScale)
    {
        return new CatendaHubOrthogonalCamera()
        {
            Point = (CatendaHubPoint) point,
            Direction = (CatendaHubDirection) direction,
            UpDirection = (CatendaHubDirection) upDirection,
            ViewToWorldScale = viewToWorldScale
        };
    }
}

public class CatendaHubPerspectiveCamera : CatendaHubCamera
{
    [JsonInclude, JsonPropertyName("field_of_view")]
    public double FieldOfView { get; private set; }

    private CatendaHubPerspectiveCamera()
    {
    }

    /// <summary>
    /// Uses 60 as the field of view when the caller gives none.
    /// </summary>
    public static CatendaHubPerspectiveCamera Create(Point point, Point direction, Point upDirection)
    {
        return Create(point, direction, upDirection, 60);
    }

    /// <summary>
    /// The field of view is stored exactly as given, with no range check.
    /// </summary>
    public static CatendaHubPerspectiveCamera Create(Point point, Point direction, Point upDirection, double fieldOfView)
    {
        return new CatendaHubPerspectiveCamera()
        {
            Point = (CatendaHubPoint) point,
            Direction = (CatendaHubDirection) direction,
            UpDirection = (CatendaHubDirection) upDirection,
            FieldOfView = fieldOfView
        };
    }
}
