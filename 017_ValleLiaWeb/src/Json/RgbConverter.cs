using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// A colour as hexadecimal text, "#RRGGBB" or "#AARRGGBB" (the '#' may be left out), held as a
    /// 32-bit ARGB value. Six digits are opaque. An empty or null text reads as 0. Opaque colours
    /// are written as "#RRGGBB", others as "#AARRGGBB".
    /// </summary>
    public class RgbConverter : JsonConverter<int>
    {
        public override bool HandleNull => true;

        public override int Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
            {
                return 0;
            }
            if (reader.TokenType == JsonTokenType.Number)
            {
                return reader.GetInt32();
            }
            var text = reader.GetString()?.Trim().TrimStart('#');
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            if ((text.Length != 6 && text.Length != 8)
                || !uint.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var value))
            {
                throw new JsonException($"\"{text}\" is not an RGB colour.");
            }
            return unchecked((int)(text.Length == 6 ? 0xFF000000u | value : value));
        }

        public override void Write(Utf8JsonWriter writer, int value, JsonSerializerOptions options)
        {
            var argb = unchecked((uint)value);
            writer.WriteStringValue((argb >> 24) == 0xFF
                ? "#" + (argb & 0xFFFFFF).ToString("X6", CultureInfo.InvariantCulture)
                : "#" + argb.ToString("X8", CultureInfo.InvariantCulture));
        }
    }
}
