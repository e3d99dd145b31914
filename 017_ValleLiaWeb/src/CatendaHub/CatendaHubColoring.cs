/*
 * Holds a color, read and written as an int through RgbConverter, together with the list of
 * components that take it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;

using ValleLia.Web.Json;

namespace ValleLia.Web.CatendaHub;

public class CatendaHubColoring : IJsonOnDeserialized
{
    [JsonInclude, JsonPropertyName("color"), JsonConverter(typeof(RgbConverter))]
    public int Color { get; private set; }
    [JsonInclude, JsonPropertyName("components")]
    public IList<CatendaHubComponent> Components { get; private set; }

    private CatendaHubColoring()
    {
        Components = new ReadOnlyCollection<CatendaHubComponent>(Array.Empty<CatendaHubComponent>());
    }

    /// <summary>
    /// The serializer may leave a mutable list or null here. This wraps that list, or an empty
    /// array when it is null, so callers get a read-only list that is not null.
    /// </summary>
    void IJsonOnDeserialized.OnDeserialized()
    {
        Components = new ReadOnlyCollection<CatendaHubComponent>(Components ?? Array.Empty<CatendaHubComponent>());
    }
}
