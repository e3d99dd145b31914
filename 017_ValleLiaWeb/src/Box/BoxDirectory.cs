/*
 * Folder entry read from a "folder" item. The root folder, whose Id is "0", reports the path "\".
 * Every other folder uses the path that BoxEntry builds from its ancestors.
 */
using ValleLia.Web.CloudStorage;

namespace ValleLia.Web.Box {

	/// <summary>
	/// Represents a storage location for information in a folder.
	/// </summary>
	public sealed class BoxDirectory : BoxEntry, IDirectory {

		#region Properties

		/// <summary>
		/// Gets the path of this instance.
		/// </summary>
		public override string Path {
			get {
				//  box stores the top directory only with name and id.
				if (Id != "0") {
					return base.Path;
				}
				return "\\";
			}
		}
		#endregion

		#region Constructors

		BoxDirectory() {
		}
		#endregion
	}
}
