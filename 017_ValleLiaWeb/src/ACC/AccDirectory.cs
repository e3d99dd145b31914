using ValleLia.Web.CloudStorage;
using System.Text.Json.Serialization;

namespace ValleLia.Web.ACC
{
    /// <summary>
    /// This class represents a BIM 360 directory.
    /// </summary>
    public sealed class AccDirectory : AccEntry, IDirectory
    {
        /// <summary>
        /// A path to the entry.
        /// </summary>
        public override string Path
        {
            // An entry without a parent is shown as the root path whatever path was stored.
            get
            {
                if (!HasParent)
                {
                    return @"\";
                }

                return base.Path;
            }
        }

        /// <summary>
        /// Initialize a new instance of the AccDirectory class.
        /// </summary>
        private AccDirectory()
        {
        }

        /// <summary>
        /// Create a dummy folder.
        /// </summary>
        /// <param name="id">The folder ID.</param>
        /// <param name="name">The folder name.</param>
        /// <param name="hasParent">The value indicating whether the folder has a parent.</param>
        /// <param name="parentId">The parent folder ID.</param>
        /// <param name="path">The folder path.</param>
        /// <returns>Returns the folder. If failed, returns null.</returns>
        public static AccDirectory CreateDummyDirectory(string id, string name, bool hasParent, string parentId, string path)
        {
            // Builds a folder that is not read from the service, with name and parent ID set
            // directly so they take priority over the empty attributes and relationships.
            return new AccDirectory
            {
                Id = id,
                Name = name,
                HasParent = hasParent,
                ParentId = parentId,
                Path = path,
            };
        }
    }
}
