/*
 * Base for converters of arrays sent as one delimited string, where a subclass supplies the
 * delimiter and the parsing of one value. Reading accepts null, a delimited string or a JSON
 * array. Writing always produces the delimited string, so both input forms are written back as a
 * string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// Reads an array either from one string of values split by <see cref="Delimiter"/> ("1,2,3")
    /// or from a JSON array; writes the delimited string. Empty parts are skipped.
    /// </summary>
    public abstract class DelimitedValueArrayConverter<T> : JsonConverter<T[]>
    {
        protected abstract char Delimiter { get; }

        protected abstract T Parse(string s);

        protected abstract bool TryParse(string s, out T result);

        public override T[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.Null:
                    return null;
                case JsonTokenType.String:
                    var values = new List<T>();
                    // Empty parts are dropped, so "1,,2" gives two values and "" gives an empty
                    // array; any part that TryParse rejects fails the whole read.
                    foreach (var part in reader.GetString().Split(new[] { Delimiter }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!TryParse(part, out var value))
                        {
                            throw new JsonException($"\"{part}\" is not a {typeof(T).Name}.");
                        }
                        values.Add(value);
                    }
                    return values.ToArray();
                case JsonTokenType.StartArray:
                    var items = new List<T>();
                    while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                    {
                        // Non-string elements are parsed from their raw JSON text, so the number 3
                        // reaches Parse as "3".
                        var text = reader.TokenType == JsonTokenType.String
                            ? reader.GetString()
                            : Encoding.UTF8.GetString(reader.ValueSpan.ToArray());
                        // In array form a bad element is left to the subclass's Parse instead of
                        // the JsonException used for strings.
                        items.Add(Parse(text));
                    }
                    return items.ToArray();
                default:
                    throw new JsonException($"Unexpected {reader.TokenType} for a delimited array.");
            }
        }

        public override void Write(Utf8JsonWriter writer, T[] value, JsonSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            var parts = new string[value.Length];
            for (var i = 0; i < value.Length; i++)
            {
                // Invariant culture keeps 1.5 as "1.5"; a culture that writes "1,5" would clash
                // with a comma delimiter.
                parts[i] = Convert.ToString(value[i], CultureInfo.InvariantCulture);
            }
            // An empty array is written as "", which reads back as an empty array.
            writer.WriteStringValue(string.Join(Delimiter.ToString(), parts));
        }
    }
}
