/*
 * Describes a saved viewpoint read from JSON: its id, index, optional orthogonal or perspective
 * camera, optional snapshot and clipping planes. The clipping-plane list ends up wrapped
 * read-only, and is empty when the JSON gives none.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub;

public class CatendaHubViewpoint : IJsonOnDeserialized
{
	[JsonInclude]
	[JsonPropertyName("guid")]
	public string Id { get; private set; }

	[JsonInclude]
	[JsonPropertyName("index")]
	public int Index { get; private set; }

	[JsonInclude]
	[JsonPropertyName("orthogonal_camera")]
	public CatendaHubOrthogonalCamera? OrthogonalCamera { get; private set; }

	[JsonInclude]
	[JsonPropertyName("perspective_camera")]
	public CatendaHubPerspectiveCamera? PerspectiveCamera { get; private set; }

	[JsonInclude]
	[JsonPropertyName("clipping_planes")]
	public IList<CatendaHubClippingPlane> ClippingPlanes { get; private set; }

	[JsonInclude]
	[JsonPropertyName("snapshot")]
	public CatendaHubSnapshot? Snapshot { get; private set; }

	private CatendaHubViewpoint()
	{
		// Starts with an empty read-only list so the property is never null before deserialization
		// runs.
		ClippingPlanes = new ReadOnlyCollection<CatendaHubClippingPlane>([]);
	}

	void IJsonOnDeserialized.OnDeserialized()
	{
		// Rewraps whatever the deserializer assigned, turning null into an empty list, so callers
		// cannot edit the planes.
		ClippingPlanes = new ReadOnlyCollection<CatendaHubClippingPlane>(ClippingPlanes ?? []);
	}
}
