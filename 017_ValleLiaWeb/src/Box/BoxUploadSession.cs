/*
 * Upload session state read from JSON: the session id, the byte size each part must have, the
 * total number of parts expected and the expiry time. It also carries the endpoint URLs for
 * uploading parts, listing them, checking status, logging, committing and aborting. Every value
 * has a private setter, so a session is read-only once deserialized.
 */
using System;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Box {

	/// <summary>
	/// Represents information about an upload session.
	/// </summary>
	public class BoxUploadSession {

		#region Properties

		/// <summary>
		/// Gets the unique ID of the session.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("id")]
		public string Id { get; private set; }

		/// <summary>
		/// Gets the size in bytes that Box requires for each part you upload to this session
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("part_size")]
		public ulong PartSize { get; private set; }

		/// <summary>
		/// Gets the total number of parts expected to upload for this session.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("total_parts")]
		public ulong PartCount { get; private set; }

		/// <summary>
		/// Gets the date and time when the session expires.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("session_expires_at")]
		public DateTimeOffset ExpiresAt { get; private set; }

		/// <summary>
		/// Gets the end points array.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("session_endpoints")]
		public BoxUploadSessionEndPoints EndPoints { get; private set; }
		#endregion

		#region Constructors

		/// <summary>
		/// No public constructor, so sessions are not created with new outside this class.
		/// </summary>
		BoxUploadSession() {
		}
		#endregion
	}
}
