/*
 * One uploaded chunk of an upload session, as read from JSON: its part id, the byte range it
 * covers and its SHA-1 hash. A part with Offset 0 and Size 8 covers bytes 0 through 7 of the file.
 */
using System.Text.Json.Serialization;
using ValleLia.Web.Json;

namespace ValleLia.Web.Box {
	/// <summary>
	/// Represents information about a chunk of an upload session.
	/// </summary>
	public class BoxUploadPart {

		#region Properties

		/// <summary>
		/// Gets the part ID that is used for referencing this part.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("part_id")]
		public string Id { get; private set; }

		/// <summary>
		/// Gets the byte position of this part within the file.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("offset")]
		public ulong Offset { get; private set; }

		/// <summary>
		/// Gets the size of this part in bytes.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("size")]
		public ulong Size { get; private set; }

		/// <summary>
		/// Gets the SHA1 hash of the part.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("sha1")]
		public string Hash { get; private set; }
		#endregion

		#region Constructors

		/// <summary>
		/// Private, so outside code cannot create parts with new; they come from deserialization.
		/// </summary>
		BoxUploadPart() {
		}
		#endregion
	}
}
