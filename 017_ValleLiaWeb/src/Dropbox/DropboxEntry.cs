/*
 * Holds the JSON shapes for Dropbox listing entries and error replies. Entries are read
 * polymorphically by their ".tag": "folder" and "file" become the derived types, and any other tag
 * falls back to the base entry, whose path, parent and access answers the subclasses adjust. Error
 * bodies deserialize into DropboxError, can fill a missing user message from the summary, and are
 * wrapped in DropboxException, whose message joins code, status and text.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Dropbox
{
    /// <summary>
    /// IgnoreUnrecognizedTypeDiscriminators makes an unknown ".tag" value deserialize as a plain
    /// DropboxEntry instead of failing.
    /// </summary>
    [JsonPolymorphic(
        TypeDiscriminatorPropertyName = ".tag", 
        IgnoreUnrecognizedTypeDiscriminators = true)]
    [JsonDerivedType(typeof(DropboxDirectory), "folder")]
    [JsonDerivedType(typeof(DropboxFile), "file")]
    public class DropboxEntry : CloudStorage.IEntry
    {

        /// <summary>
        /// Keeps path_lower exactly as received, with forward slashes; Path hands out a backslash
        /// copy and RawPath the original.
        /// </summary>
        private string _path;

        public string RawPath
        {
            get
            {
                return this._path;
            }
        }

        [JsonInclude]
        [JsonPropertyName("id")]
        public string Id { get; set; }


        [JsonInclude]
        [JsonPropertyName("name")]
        public string Name { get; private set; }


        [JsonInclude]
        [JsonPropertyName("path_lower")]
        public virtual string Path
        {
            get
            {
                if (_path == null)
                    return null;

                // Converts the Dropbox form to backslashes, e.g. "/photos/a.jpg" becomes
                // "\photos\a.jpg".
                return _path.Replace("/", "\\");
            }

            set
            {
                _path = value;
            }
        }


        [JsonInclude]
        [JsonPropertyName("url")]
        public string SharedLink { get; set; }


        public string Password { get; set; }


        [JsonInclude]
        [JsonPropertyName("sharing_info")]
        public DropboxSharingInfo SharingInfo { get; set; }


        public virtual bool HasParent
        {
            get
            {
                // Works on the raw forward-slash path: null (no path known) and "/" (the root)
                // both mean there is nothing above.
                if (RawPath == null)
                    return false;

                return RawPath != "/";
            }
        }


        [JsonInclude]
        [JsonPropertyName("is_downloadable")]
        public virtual bool CanRead { get; set; }


        public virtual bool CanWrite { get; set; }


        /// <summary>
        /// Both flags start false, so access is granted only when JSON data or a subclass override
        /// says so.
        /// </summary>
        protected DropboxEntry()
        {
            CanRead = false;
            CanWrite = false;
        }
    }


    public class DropboxError
    {
        /// <summary>
        /// This is the HTTP response status code.
        /// </summary>
        public int Status { get; set; }


        /// <summary>
        /// This a top-level summaries for the error.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("error_summary")]
        public string ErrorSummary { get; set; }


        /// <summary>
        /// This is the error detail information.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("error")]
        public ErrorDetail Error { get; set; }


        /// <summary>
        /// This is the user message information.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("user_message")]
        public UserMessage UserMessage { get; set; }


        [JsonInclude]
        [JsonExtensionData]
        public Dictionary<string, object> ExtensionData { get; set; }

        public void FillUserMessageFromErrorSummaryIfEmpty()
        {
            if (this.UserMessage == null)
            {
                this.UserMessage = new UserMessage();
            }

            // Only a missing Text is filled, and only when a summary exists; a summary such as
            // "path/not_found/..." becomes "path/not_found", cut at its last slash, and is stored
            // through PlaneText so no unescaping is applied.
            if (this.UserMessage.Text == null && this.ErrorSummary != null)
            {
                this.UserMessage.PlaneText = this.ErrorSummary.Substring(0, this.ErrorSummary.LastIndexOf("/"));
            }
        }
    }


    public class ErrorDetail
    {
        

        /// <summary>
        /// This is the error code.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName(".tag")]
        [JsonConverter(typeof(Json.SnakeCaseStringEnumConverter))]
        public DropboxCode Code { get; set; }


        [JsonInclude]
        [JsonExtensionData]
        public Dictionary<string, object> AdditionalFields { get; set; }
    }


    public class UserMessage
    {

        private string _text;


        /// <summary>
        /// Tells Text whether the stored string still carries escape sequences: the Text setter,
        /// which JSON uses, sets it, and the PlaneText setter clears it.
        /// </summary>
        private bool IsEncoded { get; set; }


        /// <summary>
        /// This is the locale in which the message is phrased.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("locale")]
        public string Locale { get; set; }

        [JsonInclude]
        [JsonPropertyName("text")]
        public string Text
        {
            get
            {
                if (_text == null)
                    return null;

                // Regex.Unescape turns escape sequences such as \n or \t into the characters they
                // denote; the stored string itself stays unchanged.
                if (IsEncoded)
                    return System.Text.RegularExpressions.Regex.Unescape(_text);
                else
                    return _text;
            }
            set
            {
                this._text = value;
                this.IsEncoded = true;
            }
        }


        /// <summary>
        /// Gives the raw stored string without unescaping; setting it marks the text as already
        /// plain.
        /// </summary>
        public string PlaneText
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;
                this.IsEncoded = false;
            }
        }
    }


    public class DropboxException : Exception
    {
        public int Status { get; private set; }


        public string ErrorSummary { get; private set; }


        public ErrorDetail Error { get; private set; }


        public string DecodedUserMessage { get; private set; }


        public IReadOnlyDictionary<string, object> ExtensionData { get; private set; }


        /// <summary>
        /// Builds an exception without a server body: only the status and the code are kept, the
        /// code wrapped in a new ErrorDetail.
        /// </summary>
        public DropboxException(int status, DropboxCode code, string message) : base(message)
        {
            this.Status = status;
            
            this.ErrorSummary = null;

            this.Error = new ErrorDetail
            {
                Code = code,
            };

            this.DecodedUserMessage = null;

            this.ExtensionData = null;
        }
        /// <summary>
        /// Requires error.Error to be non-null, since its Code is read before the body runs; the
        /// message is built from the unescaped user text.
        /// </summary>
        public DropboxException(DropboxError error) : base(GetMessage(error.Status, error.Error.Code, error.UserMessage?.Text))
        {
            Status = error.Status;
            ErrorSummary = error.ErrorSummary;
            Error = error.Error;
            DecodedUserMessage = error.UserMessage?.Text;
            ExtensionData = error.ExtensionData;
        }


        private static string GetMessage(int status, DropboxCode code, string message)
        {
            // A null text is swapped for a fixed phrase, so with status 409 the message reads as
            // the code name followed by "(409) : An unknown error occurred.".
            if (message == null)
                return GetMessage(status, code, "An unknown error occurred.");

            return $"{code} ({status}) : {message}";
        }
    }
}
