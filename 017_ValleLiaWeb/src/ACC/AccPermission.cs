/*
 * Reads a permission-check response and reduces it to three flags. The JSON nests them as
 * data.attributes.extension.data.permissions[].details, and the private Data_ and the public
 * nested classes mirror that path. The public properties walk the path with null checks. Count
 * reports how many permission entries came back, and each flag is taken from the first entry only,
 * defaulting to false when there is none or its details are missing.
 */
using ValleLia.Web.Json;
using System.Text.Json.Serialization;

namespace ValleLia.Web.ACC
{
    public sealed class AccPermission
    {
        /// <summary>
        /// Holds the root of the JSON. It is private, so callers see only the derived properties,
        /// and JsonIncludeNonPublic still lets deserialization fill it.
        /// </summary>
        [JsonIncludeNonPublic]
        [JsonPropertyName("data")]
        private Data_ Data { get; set; }

        /// <summary>
        /// Returns zero when any level of the nested path is null. Once Count is positive, the flag
        /// getters can dereference the path down to the array without null checks.
        /// </summary>
        public int Count
        {
            get => Data?.Attributes?.Extension?.Data?.Permissions?.Length ?? 0;
        }

        /// <summary>
        /// For example, permissions [{details:{download:true}}, {details:{download:false}}] gives
        /// true, because only index 0 is read.
        /// </summary>
        public bool Download
        {
            get => Count > 0 ? Data.Attributes.Extension.Data.Permissions[0]?.Details?.Download ?? false : false;
        }

        /// <summary>
        /// Follows the same rule as Download for the create flag: a null first entry or missing
        /// details yields false.
        /// </summary>
        public bool Create
        {
            get => Count > 0 ? Data.Attributes.Extension.Data.Permissions[0]?.Details?.Create ?? false : false;
        }

        public bool Upload
        {
            get => Count > 0 ? Data.Attributes.Extension.Data.Permissions[0]?.Details?.Upload ?? false : false;
        }

        /// <summary>
        /// Initialize a new instance of the AccPermission class.
        /// </summary>
        private AccPermission()
        {
        }

        /// <summary>
        /// Mirrors the attributes object, and only its extension member is mapped.
        /// </summary>
        public sealed class Attributes_
        {
            [JsonInclude]
            [JsonPropertyName("extension")]
            public Extension_ Extension { get; private set; }

            public class Extension_
            {
                [JsonInclude]
                [JsonPropertyName("data")]
                public Data_ Data { get; private set; }

                public class Data_
                {
                    /// <summary>
                    /// Get the permissions.
                    /// </summary>
                    [JsonInclude]
                    [JsonPropertyName("permissions")]
                    public Permissions_[] Permissions { get; private set; }

                    public class Permissions_
                    {
                        [JsonInclude]
                        [JsonPropertyName("details")]
                        public Details_ Details { get; private set; }

                        public class Details_
                        {
                            /// <summary>
                            /// Get a value indicating whether the entry can be downloaded.
                            /// </summary>
                            [JsonInclude]
                            [JsonPropertyName("download")]
                            public bool Download { get; private set; }

                            /// <summary>
                            /// Get a value indicating whether the entry can be created. 
                            /// </summary>
                            [JsonInclude]
                            [JsonPropertyName("create")]
                            public bool Create { get; private set; }

                            /// <summary>
                            /// Get a value indicating whether the entry can be uploaded. 
                            /// </summary>
                            [JsonInclude]
                            [JsonPropertyName("upload")]
                            public bool Upload { get; private set; }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wrapper for the top-level data object, holding only attributes.
        /// </summary>
        private class Data_
        {
            [JsonInclude]
            [JsonPropertyName("attributes")]
            public Attributes_ Attributes { get; private set; }
        }
    }
}
