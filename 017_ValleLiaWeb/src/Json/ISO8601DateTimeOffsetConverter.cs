/*
 * Reading adjusts the offset once and then tries a fixed list of exact formats. Writing always
 * uses millisecond precision and a colon offset.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// Reads ISO 8601 times, also the forms the services send that System.Text.Json refuses, such
    /// as "2023-01-12T09:33:23.000+0000" or a date alone. A time without an offset is UTC. Writes
    /// "yyyy-MM-ddTHH:mm:ss.fffzzz".
    /// </summary>
    public class ISO8601DateTimeOffsetConverter : JsonConverter<DateTimeOffset?>
    {
        /// <summary>
        /// FFFFFFF accepts from none up to seven fraction digits, so "10:00:00" and "10:00:00.5"
        /// both match; the date-only form gives midnight UTC.
        /// </summary>
        private static readonly string[] Formats =
        {
            "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFK",
            "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzzz",
            "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzz",
            "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'",
            "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF",
            "yyyy-MM-dd'T'HH:mmK",
            "yyyy-MM-dd",
        };

        /// <summary>
        /// HandleNull sends a JSON null to Read and a null value to Write, instead of leaving them
        /// to the serializer.
        /// </summary>
        public override bool HandleNull => true;

        public override DateTimeOffset? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
            {
                return null;
            }
            var text = reader.GetString();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            // "+0000" is rewritten as "+00:00", which zzz reads.
            if (text.Length > 5 && (text[text.Length - 5] == '+' || text[text.Length - 5] == '-') && text.IndexOf('T') > 0)
            {
                // A colon goes in two characters from the end, so "+0900" becomes "+09:00"; the
                // 'T' test means only texts with a time part are changed.
                text = text.Insert(text.Length - 2, ":");
            }
            // AssumeUniversal applies only when the text carries no offset or 'Z'.
            if (DateTimeOffset.TryParseExact(text, Formats, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var value))
            {
                return value;
            }
            throw new JsonException($"\"{reader.GetString()}\" is not an ISO 8601 time.");
        }

        public override void Write(Utf8JsonWriter writer, DateTimeOffset? value, JsonSerializerOptions options)
        {
            if (value.HasValue)
            {
                // Digits below a millisecond are dropped, and UTC is written as "+00:00" rather
                // than "Z".
                writer.WriteStringValue(value.Value.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz", CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteNullValue();
            }
        }
    }
}
