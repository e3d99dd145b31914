using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// An image of a common format (PNG, JPEG, ...) carried as Base64 text. Images are written as
    /// PNG.
    /// </summary>
    public class MajorImageConverter : JsonConverter<Image>
    {
        public override Image Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
            {
                return null;
            }
            var bytes = reader.GetBytesFromBase64();
            // Image.FromStream needs its stream for the image's lifetime, so it is not disposed.
            return Image.FromStream(new MemoryStream(bytes));
        }

        public override void Write(Utf8JsonWriter writer, Image value, JsonSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            using (var stream = new MemoryStream())
            {
                value.Save(stream, ImageFormat.Png);
                writer.WriteBase64StringValue(stream.ToArray());
            }
        }
    }
}
