using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// Allows JSON enums to be deserialized in snake case
    /// </summary>
    public class SnakeCaseStringEnumConverter: JsonStringEnumConverter
    {
        /// <summary>
        /// The second argument true keeps integer values readable as well as snake case names.
        /// </summary>
        public SnakeCaseStringEnumConverter(): base(new SnakeCaseNamingPolicy(), true) { }
    }
}
