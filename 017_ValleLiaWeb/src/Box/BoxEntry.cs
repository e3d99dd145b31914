/*
 * Shared base for folder, file and web-link entries read from JSON, where the "type" property
 * selects BoxDirectory, BoxFile or BoxLink. Id, ETag, Name and Permissions are filled straight
 * from JSON. Path, HasParent, ParentId, CanRead and CanWrite are recomputed on every read from the
 * ancestor list in PathCollection and from Permissions. An entry with no ancestors has no parent
 * and a null Path.
 */
using System.IO;
using System.Text.Json.Serialization;
using ValleLia.Web.CloudStorage;
using ValleLia.Web.Json;

namespace ValleLia.Web.Box {
	/// <summary>
	/// Represent a base class for files and folders.
	/// </summary>
	[JsonPolymorphic(TypeDiscriminatorPropertyName = "type", IgnoreUnrecognizedTypeDiscriminators = true)]
	[JsonDerivedType(typeof(BoxDirectory), "folder")]
	[JsonDerivedType(typeof(BoxFile), "file")]
	[JsonDerivedType(typeof(BoxLink), "web_link")]
	public abstract class BoxEntry : IEntry {

		#region Properties

		/// <summary>
		/// Gets or sets the id of this instance.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("id")]
		public string Id { get; protected set; }

		/// <summary>
		/// Gets the etag of this instance.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("etag")]
		public string ETag { get; protected set; }

		/// <summary>
		/// Gets the name of this instance.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("name")]
		public string Name { get; protected set; }

		/// <summary>
		/// Gets the path of this instance.
		/// </summary>
		public virtual string Path {
			get {
				// Example: ancestors root, "Docs" and "Reports" with Name "a.txt" give
				// "\Docs\Reports" from ToPathString. Combine then joins that with the name using
				// the platform separator, giving "\Docs\Reports\a.txt" on Windows. An absent or
				// empty ancestor list yields null.
				if (PathCollection?.Count >= 1) {
					return System.IO.Path.Combine(PathCollection.ToPathString(), Name);
				}
				return null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has parent directory.
		/// </summary>
		public bool HasParent {
			get { return PathCollection?.Count >= 1; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance has read permission.
		/// </summary>
		public bool CanRead {
			// Missing permissions count as no access, so both CanRead and CanWrite are false when
			// Permissions is null.
			get { return Permissions?.CanDwonload ?? false; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance has write permission.
		/// </summary>
		public bool CanWrite {
			get { return Permissions?.CanUpload ?? false; }
		}

		/// <summary>
		/// Gets the collection of path.
		/// </summary>
		[JsonIncludeNonPublic]
		[JsonPropertyName("path_collection")]
		protected BoxPathCollection PathCollection { get; set; }

		/// <summary>
		/// Gets the id of the parent directory.
		/// </summary>
		public string ParentId {
			get {
				if (PathCollection?.Count >= 1) {
					// The last ancestor is the nearest one, so its Id is the direct parent's Id. A
					// null element at that position yields null.
					return PathCollection[PathCollection.Count - 1]?.Id;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the permission.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("permissions")]
		public BoxPermissions Permissions { get; protected set; }

		#endregion

		#region Constructors

		protected BoxEntry() {
		}
		#endregion
	}
}
