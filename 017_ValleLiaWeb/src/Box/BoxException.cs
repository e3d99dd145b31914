/*
 * Exception carrying the status, code, request id, help URL and extra data of a failed call. It is
 * built either from explicit values or from a deserialized BoxError. When built from a BoxError,
 * its message is composed by GetMessage. The two dictionaries are then the same instances the
 * error held, only viewed as read-only.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Web.Box {

	/// <summary>
	/// The exception class that is thrown when an error caused by box.com.
	/// </summary>
	public class BoxException : Exception {

		#region Properties

		/// <summary>
		/// Gets the HTTP status.
		/// </summary>
		public int Status { get; private set; }

		/// <summary>
		/// Gets the error code.
		/// </summary>
		public BoxCode Code { get; private set; }

		/// <summary>
		/// Gets the request id.
		/// </summary>
		public string RequestId { get; private set; }

		/// <summary>
		/// Gets the help URL.
		/// </summary>
		public string Url { get; private set; }

		/// <summary>
		/// Gets extra information associated with the error.
		/// </summary>
		public IReadOnlyDictionary<string, object> ContextInfo { get; private set; }

		/// <summary>
		/// Gets the extra data set by the container.
		/// </summary>
		public IReadOnlyDictionary<string, object> ExtensionData { get; private set; }
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BoxException"/> class.
		/// </summary>
		/// <param name="status"></param>
		/// <param name="code"></param>
		/// <param name="message"></param>
		public BoxException(int status, BoxCode code, string message) : base(message) {
			// This constructor has no response body to draw on, so the request id, URL and both
			// dictionaries stay null.
			this.Status = status;
			Code = code;
			this.RequestId = null;
			this.Url = null;
			this.ContextInfo = null;
			ExtensionData = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BoxException"/> class.
		/// </summary>
		/// <param name="error"></param>
		public BoxException(BoxError error) : base(GetMessage(error.Status, error.Code, error.Message, error.Url)) {
			this.Status = error.Status;
			Code = error.Code;
			this.RequestId = error.RequestId;
			this.Url = error.Url;
			ContextInfo = error.ContextInfo;
			ExtensionData = error.ExtensionData;
		}

		/// <summary>
		/// A null message is replaced by a fixed text and formatted again, so the recursion runs at
		/// most once. Example: status 404, message "Not found" and a URL give the code's enum name
		/// followed by " (404) : Not found", then a CRLF and "See also : " with the URL. Without a
		/// URL only the first line is returned.
		/// </summary>
		private static string GetMessage(int status, BoxCode code, string message, string url) {
			if (message == null) {
				return GetMessage(status, code, "An unknown error occurred.", url);
			}
			if (url != null) {
				return $"{code} ({status}) : {message}\r\nSee also : {url}";
			}
			return $"{code} ({status}) : {message}";
		}
		#endregion
	}
}
