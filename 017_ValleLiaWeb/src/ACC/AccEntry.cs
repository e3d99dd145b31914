using ValleLia.Web.CloudStorage;
using ValleLia.Web.Json;
using System;
using System.Text.Json.Serialization;

namespace ValleLia.Web.ACC
{
    /// <summary>
    /// This class represents an object stored in BIM 360.
    /// </summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "type", IgnoreUnrecognizedTypeDiscriminators = true)]
    [JsonDerivedType(typeof(AccDirectory), "folders")]
    [JsonDerivedType(typeof(AccFile), "items")]
    [JsonDerivedType(typeof(AccVersion), "versions")]
    [JsonDerivedType(typeof(AccObject), "objects")]
    public abstract class AccEntry : IEntry
    {
        /// <summary>
        /// Get the type of the item.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("type")]
        public string Type { get; private set; }

        /// <summary>
        /// Get the attributes of the item.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("attributes")]
        public AccEntryAttributes Attributes { get; private set; }

        /// <summary>
        /// Get the relationships of the item.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("relationships")]
        public AccEntryRelationships Relationships { get; private set; }

        /// <summary>
        /// Get the ID of the item.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("id")]
        public string Id { get; protected set; }

        /// <summary>
        /// Get the name of the item.
        /// </summary>
        public string Name
        {
            // A name set in code wins; otherwise the service name is used, falling back to the
            // display name when the name is null or empty.
            get
            {
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }

                if (string.IsNullOrEmpty(Attributes?.Name))
                {
                    return Attributes?.DisplayName;
                }
                else
                {
                    return Attributes?.Name;
                }
            }
            protected set => name = value;
        }
        private string name;

        /// <summary>
        /// Get the path of the item.
        /// </summary>
        public virtual string Path { get; internal set; }

        /// <summary>
        /// A value indicating whether the entry has a parent entry.
        /// </summary>
        public bool HasParent { get; internal set; }

        /// <summary>
        /// A value indicating whether the entry can be read. 
        /// </summary>
        public bool CanRead { get; internal set; }

        /// <summary>
        /// A value indicating whether the entry can be written.
        /// </summary>
        public bool CanWrite { get; internal set; }

        /// <summary>
        /// Get the parent ID.
        /// </summary>
        public string ParentId
        {
            // A parent ID set in code wins over the one read from the relationships.
            get
            {
                if (!string.IsNullOrEmpty(parentId))
                {
                    return parentId;
                }

                return Relationships?.ParentId;
            }
            protected set => parentId = value;
        }
        private string parentId;

        /// <summary>
        /// Get or set the hub id.
        /// </summary>
        public string HubId { get; set; }

        /// <summary>
        /// Get or set the project id.
        /// </summary>
        public string ProjectId { get; set; }

        /// <summary>
        /// The AccEntryAttributes class.
        /// </summary>
        public class AccEntryAttributes
        {
            /// <summary>
            /// Get the name.
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("name")]
            public string Name { get; private set; }

            /// <summary>
            /// Get the display name.
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("displayName")]
            public string DisplayName { get; private set; }

            /// <summary>
            /// Get the date and time when the entry was last modified.
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("lastModifiedTime")]
            public DateTimeOffset ModifiedAt { get; private set; }

            /// <summary>
            /// Get the reservation status.
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("reserved")]
            public bool Reserved { get; private set; }

            /// <summary>
            /// Get the user holding the reservation.
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("reservedUserId")]
            public string ReservedUserId { get; private set; }

            /// <summary>
            /// Get the size.
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("storageSize")]
            public ulong Size { get; internal set; }

            /// <summary>
            /// Get a value indicating whether the folder is the root.
            /// </summary>
            public bool IsRoot
            {
                // A missing extension or data block counts as not root.
                get => Extension?.Data?.IsRoot ?? false;
            }

            /// <summary>
            /// Get the parent.
            /// </summary>
            public Folder[] FolderParents
            {
                // Returns an empty array, never null, when the service sent no folder parents.
                get => Extension?.Data?.FolderParents ?? new Folder[0];
            }

            [JsonIncludeNonPublic]
            [JsonPropertyName("extension")]
            private Extension_ Extension { get; set; }
            private class Extension_
            {
                [JsonInclude]
                [JsonPropertyName("data")]
                public Data_ Data { get; private set; }

                public class Data_
                {
                    /// <summary>
                    /// Get a value indicating whether the folder is the root.
                    /// </summary>
                    [JsonInclude]
                    [JsonPropertyName("isRoot")]
                    public bool IsRoot { get; private set; }

                    /// <summary>
                    /// Get the folder parents.
                    /// </summary>
                    [JsonInclude]
                    [JsonPropertyName("folderParents")]
                    public Folder[] FolderParents { get; private set; }
                }
            }
        }

        /// <summary>
        /// The AccEntryRelationships class.
        /// </summary>
        public class AccEntryRelationships
        {
            /// <summary>
            /// Get the ID of the item.
            /// </summary>
            public string ItemId
            {
                // These getters return an empty string, not null, when the relationship is
                // missing.
                get => Item?.Data?.Id ?? "";
            }

            /// <summary>
            /// Get the latest subordinate version ID.
            /// </summary>
            public string LatestVersionId
            {
                get => Tip?.Data?.Id ?? "";
            }

            /// <summary>
            /// Get the parent ID.
            /// </summary>
            public string ParentId
            {
                get => Parent?.Data?.Id ?? "";
            }

            /// <summary>
            /// Get or set the storage URL.
            /// </summary>
            public string StorageUrl
            {
                // The storage link sent by the service wins over a value assigned through the
                // setter.
                get
                {
                    if (!string.IsNullOrEmpty(Storage?.Meta?.Link?.Href))
                    {
                        return Storage?.Meta?.Link?.Href;
                    }

                    return storageUrl;
                }
                set => storageUrl = value;
            }
            private string storageUrl = "";

            [JsonIncludeNonPublic]
            [JsonPropertyName("item")]
            private Item_ Item { get; set; }

            [JsonIncludeNonPublic]
            [JsonPropertyName("tip")]
            private Tip_ Tip { get; set; }

            [JsonIncludeNonPublic]
            [JsonPropertyName("parent")]
            private Item_ Parent { get; set; }

            [JsonIncludeNonPublic]
            [JsonPropertyName("storage")]
            private Storage_ Storage { get; set; }

            public class Data_
            {
                /// <summary>
                /// Get the type.
                /// </summary>
                [JsonInclude]
                [JsonPropertyName("type")]
                public string Type { get; private set; }

                /// <summary>
                /// Get the id.
                /// </summary>
                [JsonInclude]
                [JsonPropertyName("id")]
                public string Id { get; private set; }
            }

            private class Item_
            {
                [JsonInclude]
                [JsonPropertyName("data")]
                public Data_ Data { get; private set; }
            }

            private class Tip_
            {
                [JsonInclude]
                [JsonPropertyName("data")]
                public Data_ Data { get; private set; }
            }

            private class Storage_
            {
                [JsonInclude]
                [JsonPropertyName("meta")]
                public Meta_ Meta { get; private set; }

                public class Meta_
                {
                    [JsonInclude]
                    [JsonPropertyName("link")]
                    public Link_ Link { get; private set; }

                    public class Link_
                    {
                        [JsonInclude]
                        [JsonPropertyName("href")]
                        public string Href { get; private set; }
                    }
                }
            }
        }

        /// <summary>
        /// The folder information.
        /// </summary>
        public class Folder
        {
            /// <summary>
            /// Get the urn.
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("urn")]
            public string Urn { get; private set; }

            /// <summary>
            /// Get a value indicating whether the folder is the root.
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("isRoot")]
            public bool IsRoot { get; private set; }

            /// <summary>
            /// Get the title.
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("title")]
            public string Title { get; private set; }

            /// <summary>
            /// Get the parent's urn.
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("parentUrn")]
            public string ParentUrn { get; private set; }
        }
    }
}
