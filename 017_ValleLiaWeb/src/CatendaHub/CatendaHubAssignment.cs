/*
 * Holds the slim user and team of an assignment, filled from the JSON properties "user" and
 * "team".
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub;

public class CatendaHubAssignment
{
    [JsonInclude, JsonPropertyName("user")]
    public CatendaHubUserSlim User { get; private set; }
    [JsonInclude, JsonPropertyName("team")]
    public CatendaHubUserSlim Team { get; private set; }

    private CatendaHubAssignment()
    {
    }
}
