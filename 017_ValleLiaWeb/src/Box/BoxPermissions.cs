using System.Text.Json.Serialization;

namespace ValleLia.Web.Box {
	/// <summary>
	/// Represents a set of permissions.
	/// </summary>
	public class BoxPermissions {

		#region Properties

		/// <summary>
		/// Gets a value indicating whether the item to be previewed.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("can_preview")]
		public bool CanPreview { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the file can be downloaded.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("can_download")]
		public bool CanDwonload { get; private set; }

		/// <summary>
		/// Gets a value indicating whether a new file version be uploaded.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("can_upload")]
		public bool CanUpload { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the name can be renamed.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("can_rename")]
		public bool CanRename { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the file can be move to the trash.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("can_delete")]
		public bool CanDelete { get; private set; }

		/// <summary>
		/// Gets a value indicating whether viewers can make comments.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("can_comment")]
		public bool CanComment { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the owner or co-owner can make annotations.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("can_annotate")]
		public bool CanAnnotate { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the user has optional permission to view all annotations.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("can_view_annotations_all")]
		public bool CanViewAnnotationsAll { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the user has optional permission to view other user's annotations.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("can_view_annotations_self")]
		public bool CanViewAnnotationsSelf { get; private set; }

		/// <summary>
		/// Gets a value indicating whether a shared link can be created.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("can_share")]
		public bool CanShare { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the shared link can be configured.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("can_set_share_access")]
		public bool CanShareAccess { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the new person can be invited.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("can_invite_collaborator")]
		public bool CanInvaite { get; private set; }
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BoxPermissions"/> class.
		/// </summary>
		BoxPermissions() {
		}
		#endregion
	}
}
