using ValleLia.Math;

namespace ValleLia.Commands
{
    /// <summary>
    /// Conversions the command parts call on texts.
    /// </summary>
    public static class TextExtensions
    {
        /// <summary>The text as an int, read as StringConvert.ToInt32 reads it.</summary>
        public static int ToInt32(this string text)
        {
            return StringConvert.ToInt32(text);
        }
    }
}
