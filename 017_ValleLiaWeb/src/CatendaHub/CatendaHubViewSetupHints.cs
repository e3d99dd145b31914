/*
 * Read-only hints parsed from JSON that say whether spaces, space boundaries and openings are
 * shown; the private setters are filled through JsonInclude.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub;

public class CatendaHubViewSetupHints
{
	[JsonInclude]
	[JsonPropertyName("spaces_visible")]
	public bool SpacesVisible { get; private set; }

	[JsonInclude]
	[JsonPropertyName("space_boundaries_visible")]
	public bool SpaceBoundariesVisible { get; private set; }

	[JsonInclude]
	[JsonPropertyName("openings_visible")]
	public bool OpeningsVisible { get; private set; }

	private CatendaHubViewSetupHints()
	{
	}
}
