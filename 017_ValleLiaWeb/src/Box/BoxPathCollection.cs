/*
 * Read-only list of an entry's ancestors, outermost first, read from "entries" and exposed by
 * index and Count. ToPathString drops the first element, the root, and joins the remaining names
 * after a leading backslash. So root, "Docs", "Reports" gives "\Docs\Reports", and a list holding
 * only the root gives "\".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using ValleLia.Web.Json;

namespace ValleLia.Web.Box {

	/// <summary>
	/// Represents a collection of path.
	/// </summary>
	public class BoxPathCollection : IJsonOnDeserialized {

		#region Properties

		/// <summary>
		/// Gets the entries.
		/// </summary>
		[JsonIncludeNonPublic]
		[JsonPropertyName("entries")]
		IList<BoxPath> Entries { get; set; }

		/// <summary>
		/// Gets the BoxPath element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to get.</param>
		public BoxPath this[int index] {
			get { return Entries[index]; }
		}

		/// <summary>
		/// Gets the number of elements.
		/// </summary>
		public int Count {
			get { return Entries.Count; }
		}
		#endregion

		#region Constructors

		BoxPathCollection() {
			// Starting with an empty list keeps Count and the indexer usable when the JSON has no
			// entries property.
			Entries = new System.Collections.ObjectModel.ReadOnlyCollection<BoxPath>(Array.Empty<BoxPath>());
		}
		#endregion

		#region Interface implementations of IJsonOnDeserialized

		/// <summary>
		/// Invoked when the deserialization was ended.
		/// </summary>
		void IJsonOnDeserialized.OnDeserialized() {
			// After deserialization, a missing entries array becomes empty and the list is wrapped
			// read-only, so callers cannot change the ancestor chain.
			Entries = new System.Collections.ObjectModel.ReadOnlyCollection<BoxPath>(Entries ?? Array.Empty<BoxPath>());
		}
		#endregion

		#region Methods

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		public string ToPathString() {
			//  skip root directory.
			return @"\" + String.Join(@"\", Entries.Skip(1).Select(c => c.Name));
		}
		#endregion
	}
}
