using System.Collections.Generic;
using System.Text.Json.Serialization;
using ValleLia.Web.Json;

namespace ValleLia.Web.Box {
	/// <summary>
	/// Represent an error response with an HTTP status in the 4xx-5xx range.
	/// </summary>
	/// <remarks>
	/// See also : https://developer.box.com/guides/api-calls/permissions-and-errors/common-errors/#an-error-response-with-4xx-5xx-http-status
	/// </remarks>
	public class BoxError {

		#region Properties

		/// <summary>
		/// Gets the HTTP status.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("status")]
		public int Status { get; private set; }

		/// <summary>
		/// Gets the error code.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("code")]
		[JsonConverter(typeof(SnakeCaseStringEnumConverter))]
		public BoxCode Code { get; private set; }

		/// <summary>
		/// Gets the message.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("message")]
		public string Message { get; private set; }

		/// <summary>
		/// Gets the request id.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("request_id")]
		public string RequestId { get; private set; }

		/// <summary>
		/// Gets the help URL.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("help_url")]
		public string Url { get; private set; }

		/// <summary>
		/// Gets extra information associated with the error.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("context_info")]
		public Dictionary<string, object> ContextInfo { get; private set; }

		/// <summary>
		/// Gets the extra data set by the container.
		/// </summary>
		[JsonInclude]
		[JsonExtensionData]
		public Dictionary<string, object> ExtensionData { get; private set; }
		#endregion
	}
}
