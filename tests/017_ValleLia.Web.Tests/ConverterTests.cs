/*
 * Checks two JSON converters through JsonSerializer. RgbConverter, attached to the Color property
 * of a small class, reads colour text into an ARGB int and writes it back.
 * CommaDelimitedInt64ArrayConverter reads a long array from comma-separated text or from a JSON
 * array.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using ValleLia.Web.Json;
using Xunit;

namespace ValleLia.Web.Tests
{
    public class ConverterTests
    {
        private class Colored
        {
            [JsonPropertyName("color"), JsonConverter(typeof(RgbConverter))]
            public int Color { get; set; }
        }

        /// <summary>
        /// Six hex digits get an alpha of FF, while eight keep their own alpha. The '#' is optional
        /// and letter case does not matter; an empty string or null gives 0.
        /// </summary>
        [Theory]
        [InlineData("\"#FF0000\"", unchecked((int)0xFFFF0000))]
        [InlineData("\"00ff7f\"", unchecked((int)0xFF00FF7F))]
        [InlineData("\"#80112233\"", unchecked((int)0x80112233))]
        [InlineData("\"\"", 0)]
        [InlineData("null", 0)]
        public void RgbTextIsReadAsArgb(string json, int expected)
        {
            var value = JsonSerializer.Deserialize<Colored>("{\"color\":" + json + "}");

            Assert.Equal(expected, value.Color);
        }

        /// <summary>
        /// An opaque colour is written as six upper-case digits after '#'; any other alpha is
        /// written with eight digits.
        /// </summary>
        [Theory]
        [InlineData(unchecked((int)0xFF00FF7F), "#00FF7F")]
        [InlineData(unchecked((int)0x80112233), "#80112233")]
        public void ArgbIsWrittenAsRgbText(int color, string expected)
        {
            var json = JsonSerializer.Serialize(new Colored { Color = color });

            Assert.Equal("{\"color\":\"" + expected + "\"}", json);
        }

        /// <summary>
        /// Text that is not hex, or that has five digits, throws JsonException.
        /// </summary>
        [Theory]
        [InlineData("\"red\"")]
        [InlineData("\"#12345\"")]
        public void BadRgbTextIsRefused(string json)
        {
            Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<Colored>("{\"color\":" + json + "}"));
        }

        /// <summary>
        /// Empty parts between commas are skipped, a lone negative number is read, and an array may
        /// mix numbers with numeric strings.
        /// </summary>
        [Theory]
        [InlineData("\"1,2,,3\"", new long[] { 1, 2, 3 })]
        [InlineData("\"-5\"", new long[] { -5 })]
        [InlineData("[4, \"5\"]", new long[] { 4, 5 })]
        public void DelimitedTextIsReadAsArray(string json, long[] expected)
        {
            var options = new JsonSerializerOptions { Converters = { new CommaDelimitedInt64ArrayConverter() } };

            Assert.Equal(expected, JsonSerializer.Deserialize<long[]>(json, options));
        }
    }
}
