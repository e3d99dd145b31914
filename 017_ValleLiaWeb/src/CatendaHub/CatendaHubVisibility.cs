/*
 * Visibility state read from JSON: a default flag, the components listed as exceptions to it, and
 * optional view setup hints.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub;

public class CatendaHubVisibility : IJsonOnDeserialized
{
	[JsonInclude]
	[JsonPropertyName("default_visibility")]
	public bool DefaultVisibility { get; private set; }

	[JsonInclude]
	[JsonPropertyName("exceptions")]
	public IList<CatendaHubComponent> Exceptions { get; private set; }

	[JsonInclude]
	[JsonPropertyName("view_setup_hints")]
	public CatendaHubViewSetupHints? ViewSetupHints { get; private set; }

	private CatendaHubVisibility()
	{
		// Exceptions is still null at this point, so this yields an empty read-only list.
		Exceptions = new ReadOnlyCollection<CatendaHubComponent>(Exceptions ?? []);
	}

	void IJsonOnDeserialized.OnDeserialized()
	{
		// Rewraps whatever the deserializer assigned, turning null into an empty list, so callers
		// get a read-only list.
		Exceptions = new ReadOnlyCollection<CatendaHubComponent>(Exceptions ?? []);
	}
}
