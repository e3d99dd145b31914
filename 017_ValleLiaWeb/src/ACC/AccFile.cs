using ValleLia.Web.CloudStorage;
using System;
using System.IO;
using System.Text.Json.Serialization;

namespace ValleLia.Web.ACC
{
    /// <summary>
    /// This class represents an BIM 360 file.
    /// </summary>
    public sealed class AccFile : AccEntry, IFile
    {
        /// <summary>
        /// Get the file extension.
        /// </summary>
        [JsonIgnore]
        public string Extension
        {
            get => System.IO.Path.GetExtension(Name);
        }

        /// <summary>
        /// Get the file size.
        /// </summary>
        public ulong? Size
        {
            // A file without attributes reports size 0, not null.
            get => Attributes?.Size ?? 0ul;
        }

        /// <summary>
        /// Get the date and time when the file was modified.
        /// </summary>
        public DateTimeOffset? ModifiedAt
        {
            get => Attributes?.ModifiedAt;
        }

        /// <summary>
        /// Get a hash of the file.
        /// </summary>
        public string Hash
        {
            // The last modified time in ticks acts as the hash, so a file counts as changed only
            // when its modified time changes.
            get => Attributes?.ModifiedAt.Ticks.ToString() ?? null;
        }

        /// <summary>
        /// Initialize a new instance of the AccFile class.
        /// </summary>
        private AccFile()
        {
        }
    }
}
