/*
 * File entry that adds the size, last-modified time and SHA-1 hash read from JSON, plus an
 * extension derived from Name. Size and time are nullable, so a response that omits them leaves
 * null rather than zero.
 */
using System;
using System.Text.Json.Serialization;
using ValleLia.Web.CloudStorage;
using IOPath = System.IO.Path;

namespace ValleLia.Web.Box {

	/// <summary>
	/// Represent file.
	/// </summary>
	public sealed class BoxFile : BoxEntry, IFile {

		#region Properties

		/// <summary>
		/// Gets the extension of this instance.
		/// </summary>
		[JsonIgnore]
		public string Extension {
			// GetExtension keeps the dot, so "a.txt" gives ".txt", and a name without a dot gives
			// an empty string.
			get { return IOPath.GetExtension(Name); }
		}

		/// <summary>
		/// Gets the size of this instance.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("size")]
		public ulong? Size { get; private set; }

		/// <summary>
		/// Gets the last modified date and time.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("modified_at")]
		public DateTimeOffset? ModifiedAt { get; private set; }

		/// <summary>
		/// Gets the hash.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("sha1")]
		public string Hash { get; private set; }
		#endregion

		#region Constructors

		BoxFile() {
		}
		#endregion
	}
}
