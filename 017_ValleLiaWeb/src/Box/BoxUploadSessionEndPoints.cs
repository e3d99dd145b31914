using System;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Box {
	/// <summary>
	/// Represents information about a series of endpoints for chunked file uploading.
	/// </summary>
	public class BoxUploadSessionEndPoints {
		#region Properties

		/// <summary>
		/// Gets the URL to Upload parts.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("upload_part")]
		public Uri UploadPartsEndPointUrl { get; private set; }

		/// <summary>
		/// Gets the URL to retrieve the list of parts that have been uploaded.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("list_parts")]
		public Uri ListPartsEndPointUrl { get; private set; }

		/// <summary>
		/// Gets the URL to send logs to.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("log_event")]
		public Uri LogEndPointUrl { get; private set; }

		/// <summary>
		/// Gets the URL of the session's status.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("status")]
		public Uri GetSessionEndPointUrl { get; private set; }

		/// <summary>
		/// Gets the URL needed to commit the data after it has finished uploading.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("commit")]
		public Uri CommitSessionEndPointUrl { get; private set; }

		/// <summary>
		/// Gets the URL needed to abort the session.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("abort")]
		public Uri AbortSessionEndPointUrl { get; private set; }
		#endregion
	}
}
