/*
 * Web-link entry that adds only the target URL, read from the "url" property, to the fields shared
 * by every entry.
 */
using System;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Box {
	/// <summary>
	/// Represent a web link.
	/// </summary>
	public class BoxLink : BoxEntry {

		#region Properties

		/// <summary>
		/// Gets the URL of this instance.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("url")]
		public Uri Url { get; private set; }
		#endregion

		#region Constructors

		BoxLink() {
		}
		#endregion
	}
}
