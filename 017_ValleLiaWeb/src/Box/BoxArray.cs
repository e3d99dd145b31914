/*
 * Maps one page of a JSON list reply: the entries of type T, the total count across all pages, and
 * a marker for fetching the next page.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.Box;

internal class BoxArray<T>
{
	[JsonInclude]
	[JsonPropertyName("entries")]
	public T[] Entries { get; private set; }

	[JsonInclude]
	public T this[int index] => Entries[index];

	[JsonInclude]
	public int Count => Entries.Length;

	[JsonInclude]
	[JsonPropertyName("total_count")]
	public int TotalCount { get; private set; }

	[JsonInclude]
	[JsonPropertyName("next_marker")]
	public string NextMarker { get; private set; }

	private BoxArray()
	{
	}
}
