/*
 * AccVersion exposes an AccEntry as a CloudStorage.IFile, deriving the file fields from Name and
 * Attributes.
 */
using System;
using System.Text.Json.Serialization;

namespace ValleLia.Web.ACC
{
    public sealed class AccVersion : AccEntry, CloudStorage.IFile
    {
        /// <summary>
        /// Extension is the text after the last dot of Name, and JSON serialization skips it.
        /// </summary>
        [JsonIgnore]
        public string Extension => System.IO.Path.GetExtension(Name);

        /// <summary>
        /// Reports 0 rather than null when Attributes or its size is missing.
        /// </summary>
        public ulong? Size => Attributes?.Size ?? 0;

        public DateTimeOffset? ModifiedAt => Attributes?.ModifiedAt;

        public string Hash { get; private set; }

        private AccVersion()
        {
        }
    }
}
