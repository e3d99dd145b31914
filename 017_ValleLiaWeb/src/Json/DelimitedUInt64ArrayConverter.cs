using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// Allows ulong integer arrays to be passed as comma-separated or space-separated values
    /// </summary>
    public abstract class DelimitedUInt64ArrayConverter: DelimitedValueArrayConverter<ulong>
    {
        /// <summary>
        /// Negative text such as "-1" fails for ulong instead of wrapping to a large value.
        /// </summary>
        protected override ulong Parse(string s) => ulong.Parse(s);
        protected override bool TryParse(string s, out ulong result) => ulong.TryParse(s, out result);
    }

    /// <summary>
    /// Allows ulong integer arrays to be passed as comma-separated values
    /// </summary>
    public class CommaDelimitedUInt64ArrayConverter: DelimitedUInt64ArrayConverter
    {
        protected override char Delimiter => ',';
    }

    /// <summary>
    /// Allows ulong integer arrays to be passed as space-separated values
    /// </summary>
    public class SpaceDelimitedUInt64ArrayConverter : DelimitedUInt64ArrayConverter
    {
        /// <summary>
        /// Only a single space character is the separator here, not tabs or other white space.
        /// </summary>
        protected override char Delimiter => ' ';
    }
}
