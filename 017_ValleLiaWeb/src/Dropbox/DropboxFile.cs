/*
 * Defines the JSON shapes for shared file metadata and the DropboxFile entry. The metadata classes
 * mirror the reply field by field, with each ".tag" kept as a raw string. DropboxFile adds size,
 * modification time, content hash, revision and lock data to the base entry and decides write
 * access from the sharing flags and the lock holder.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Dropbox
{
    /// <summary>
    /// Top of the metadata reply: the file reference and its Result with access type, paths,
    /// permissions and policy.
    /// </summary>
    public class DropboxFileMetadata
    {
        [JsonPropertyName("file")]
        public string file { get; set; }
        [JsonPropertyName("result")]
        public Result result { get; set; }
    }

    public class AccessType
    {
        [JsonPropertyName(".tag")]
        public string tag { get; set; }
    }

    public class AclUpdatePolicy
    {
        [JsonPropertyName(".tag")]
        public string tag { get; set; }
    }

    public class Action
    {
        [JsonPropertyName(".tag")]
        public string tag { get; set; }
    }

    /// <summary>
    /// One allowed-or-denied flag for the action named by its tag.
    /// </summary>
    public class Permission
    {
        
        [JsonPropertyName("action")]
        public Action action { get; set; }
        
        [JsonPropertyName("allow")]
        public bool allow { get; set; }
    }

    public class Policy
    {
        [JsonPropertyName("acl_update_policy")]
        public AclUpdatePolicy acl_update_policy { get; set; }
        
        [JsonPropertyName("shared_link_policy")]
        public SharedLinkPolicy shared_link_policy { get; set; }
        
        [JsonPropertyName("viewer_info_policy")]
        public ViewerInfoPolicy viewer_info_policy { get; set; }
    }

    /// <summary>
    /// One shared item: the tag names its kind, while path_lower and path_display give the
    /// lowercased and displayed paths.
    /// </summary>
    public class Result
    {
        [JsonPropertyName(".tag")]
        public string tag { get; set; }
        
        [JsonPropertyName("access_type")]
        public AccessType access_type { get; set; }
        
        [JsonPropertyName("id")]
        public string id { get; set; }
        
        [JsonPropertyName("name")]                  
        public string name { get; set; }
        
        [JsonPropertyName("path_display")]
        public string path_display { get; set; }
        
        [JsonPropertyName("path_lower")]
        public string path_lower { get; set; }
        
        [JsonPropertyName("permissions")]
        public List<Permission> permissions { get; set; }
        
        [JsonPropertyName("policy")]
        public Policy policy { get; set; }
        
        [JsonPropertyName("preview_url")]
        public string preview_url { get; set; }
        
        /// <summary>
        /// Non-nullable, so when the reply omits this field the property keeps default(DateTime).
        /// </summary>
        [JsonPropertyName("time_invited")]
        public DateTime time_invited { get; set; }
    }

    public class SharedLinkPolicy
    {
        [JsonPropertyName(".tag")]
        public string tag { get; set; }
    }

    public class ViewerInfoPolicy
    {
        [JsonPropertyName(".tag")]
        public string tag { get; set; }
    }

    public sealed class DropboxFile : DropboxEntry, CloudStorage.IFile
    {
        [JsonIgnore]
        public string Extension
        {
            get
            {
                // Taken from Name, e.g. "report.pdf" gives ".pdf", and a name without a dot gives
                // an empty string.
                return System.IO.Path.GetExtension(this.Name);
            }
        }


        /// <summary>
        /// Size in bytes.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("size")]
        public ulong? Size { get; private set; }


        /// <summary>
        /// Kept with its offset; null when the reply has no client_modified field.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("client_modified")]
        public DateTimeOffset? ModifiedAt { get; private set; }


        [JsonInclude]
        [JsonPropertyName("content_hash")]
        public string Hash { get; private set; }


        /// <summary>
        /// The lock information for the file. This field is optional.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("file_lock_info")]
        public FileLockInfo FileLockInfo { get; set; }

        /// <summary>
        /// A unique identifier for the current revision of a file. This field is the same rev as elsewhere in the API and can be used to detect changes and avoid conflicts.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("rev")]
        public string Rev { get; set; }


        /// <summary>
        /// Whether the user is allowed to download the file.
        /// This field is optional.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("is_downloadable")]
        public override bool CanRead { get; set; }


        public override bool CanWrite
        {
            get
            {
                // Order matters: with no sharing info the file counts as writable before the lock
                // is looked at; with sharing info, a lock held by someone else forbids writing
                // whatever the flags say.
                if (SharingInfo == null)
                    return true;
                
                if (FileLockInfo != null && !FileLockInfo.IsLockholder)
                    return false;

                return !SharingInfo.ReadOnly && !SharingInfo.NoAccess;
            }
        }


        public bool IsLinkOnlyFile
        {
            get
            {
                // A file counts as link-only as soon as it carries a non-empty shared link URL.
                if (!String.IsNullOrEmpty(SharedLink))
                    return true;

                return false;
            }
        }


        private DropboxFile()
        {
        }
    }


    /// <summary>
    /// Optional lock data; only IsLockholder is read, by DropboxFile.CanWrite.
    /// </summary>
    public class FileLockInfo
    {
        /// <summary>
        ///  Is this file locked by the current user. 
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("is_lockholder")]
        public bool IsLockholder { get; set; }
    }
}
