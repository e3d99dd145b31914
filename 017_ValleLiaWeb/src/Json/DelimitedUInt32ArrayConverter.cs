using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// Allows uint integer arrays to be passed as comma-separated or space-separated values
    /// </summary>
    public abstract class DelimitedUInt32ArrayConverter : DelimitedValueArrayConverter<uint>
    {
        /// <summary>
        /// Parse and TryParse use the current culture's number format, and a value outside the uint
        /// range fails rather than wrapping.
        /// </summary>
        protected override uint Parse(string s) => uint.Parse(s);
        protected override bool TryParse(string s, out uint result) => uint.TryParse(s, out result);
    }

    /// <summary>
    /// Allows uint integer arrays to be passed as comma-separated values
    /// </summary>
    public class CommaDelimitedUInt32ArrayConverter: DelimitedUInt32ArrayConverter
    {
        /// <summary>
        /// A comma inside a token is never seen by Parse, since the text is split on this character
        /// first.
        /// </summary>
        protected override char Delimiter => ',';
    }

    /// <summary>
    /// Allows uint integer arrays to be passed as space-separated values
    /// </summary>
    public class SpaceDelimitedUInt32ArrayConverter : DelimitedUInt32ArrayConverter
    {
        protected override char Delimiter => ' ';
    }
}
