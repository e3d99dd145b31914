using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// Allows long integer arrays to be passed as comma-separated or space-separated values
    /// </summary>
    public abstract class DelimitedInt64ArrayConverter : DelimitedValueArrayConverter<long>
    {
        /// <summary>
        /// Unlike the unsigned converters, a leading minus sign is accepted here, down to
        /// long.MinValue.
        /// </summary>
        protected override long Parse(string s) => long.Parse(s);
        /// <summary>
        /// TryParse returns false and sets result to 0 on bad or out-of-range text instead of
        /// throwing.
        /// </summary>
        protected override bool TryParse(string s, out long result) => long.TryParse(s, out result);
    }

    /// <summary>
    /// Allows long integer arrays to be passed as comma-separated values
    /// </summary>
    public class CommaDelimitedInt64ArrayConverter: DelimitedInt64ArrayConverter
    {
        protected override char Delimiter => ',';
    }

    /// <summary>
    /// Allows long integer arrays to be passed as space-separated values
    /// </summary>
    public class SpaceDelimitedInt64ArrayConverter : DelimitedInt64ArrayConverter
    {
        protected override char Delimiter => ' ';
    }
}
