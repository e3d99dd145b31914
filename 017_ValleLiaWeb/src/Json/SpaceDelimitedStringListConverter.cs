/*
 * Converts between a list of words and one space-delimited JSON string.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// A list of words carried as one space-delimited string, such as an OAuth 2.0 scope
    /// "read write".
    /// </summary>
    public class SpaceDelimitedStringListConverter : JsonConverter<IList<string>>
    {
        public override IList<string> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
            {
                return null;
            }
            // Runs of spaces are skipped, so "read  write" gives two items and "" gives an empty
            // list; the result is a string array.
            return reader.GetString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public override void Write(Utf8JsonWriter writer, IList<string> value, JsonSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else
            {
                // An item that contains a space would read back as two items.
                writer.WriteStringValue(string.Join(" ", value));
            }
        }
    }
}
