using ValleLia.Web.Json;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValleLia.Web.ACC
{
    /// <summary>
    /// The exception thrown for errors reported by the service; Code holds the HTTP status sent in
    /// the error body.
    /// </summary>
    public class AccException : Exception
    {
        /// <summary>
        /// Get the code.
        /// </summary>
        public string Code { get; }

        /// <summary>
        /// Initialize a new instance of the AccException class.
        /// </summary>
        /// <param name="error">The Forma error.</param>
        public AccException(AccError error)
            : base(GetMessage(error.Id, error.Status, error.Code, error.Detail))
        {
            // Code takes the error's status, not its code field; the code field appears only in
            // the message.
            Code = error.Status;
        }

        /// <summary>
        /// Initialize a new instance of the AccException class.
        /// </summary>
        /// <param name="code">The status code.</param>
        /// <param name="message">The message.</param>
        public AccException(string code, string message)
            : base(message)
        {
            this.Code = code;
        }

        /// <summary>
        /// Get the message.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="status">The status.</param>
        /// <param name="code">The code.</param>
        /// <param name="detail">The detail.</param>
        /// <returns>Returns the message.</returns>
        private static string GetMessage(string id, string status, string code, string detail)
        {
            // A missing detail is replaced by a generic text, giving "[id] code (status) : An
            // unknown error occurred.".
            if (detail == null)
            {
                return GetMessage(id, status, code, "An unknown error occurred.");
            }
            else
            {
                return $"[{id}] {code} ({status}) : {detail}";
            }
        }
    }
}
