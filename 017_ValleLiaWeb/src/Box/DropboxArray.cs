/*
 * Generic page of entries read from JSON, exposing the element array by index and Count. It also
 * carries a cursor and a has-more flag used to fetch further pages. It maps the "entries",
 * "cursor" and "has_more" properties and is visible only inside this assembly.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.Box {
	/// <summary>
	/// Provides a read-only list of elements.
	/// </summary>
	/// <typeparam name="T">The type of element.</typeparam>
	internal class DropboxArray<T> {

		#region Properties

		/// <summary>
		/// Gets the elements.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("entries")]
		public T[] Entries { get; private set; }

		/// <summary>
		/// Gets the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to get.</param>
		[JsonInclude]
		public T this[int index] {
			// Indexing goes straight to the array, so an out-of-range index throws
			// IndexOutOfRangeException.
			get { return Entries[index]; }
		}

		/// <summary>
		/// Gets the number of elements.
		/// </summary>
		[JsonInclude]
		public int Count {
			// Count reads the array length, so it relies on "entries" having been present in the
			// JSON.
			get { return Entries.Length; }
		}

		/// <summary>
		/// Gets a cursor value, which is used to fetch future updates.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("cursor")]
		public string Cursor { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this collection has another page.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("has_more")]
		public bool HasMore { get; private set; }
		#endregion

		#region Constructors

		DropboxArray() {
		}
		#endregion
	}
}
