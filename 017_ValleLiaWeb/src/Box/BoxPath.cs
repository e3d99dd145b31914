/*
 * One ancestor in an entry's path collection, holding the id and name read from JSON. The
 * constructor is private, so outside code cannot create one with new.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.Box {
	/// <summary>
	/// Represent path.
	/// </summary>
	public class BoxPath {

		#region Properties

		/// <summary>
		/// Gets the id.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("id")]
		public string Id { get; protected set; }

		/// <summary>
		/// Gets the name.
		/// </summary>
		[JsonInclude]
		[JsonPropertyName("name")]
		public string Name { get; protected set; }
		#endregion

		#region Constructors

		BoxPath() {
		}
		#endregion
	}
}
