/*
 * Exports one page with a single filled triangle through PDFExporter. It then reads the file back
 * raw, finds the page's content stream and inflates its zlib data. It checks the stream's Adler-32
 * checksum and that the content closes and fills the path.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ValleLia.Tools.Tests
{
    public class PdfExporterTests
    {
        [Fact]
        public void ExportedPageStreamInflatesToItsChecksum()
        {
            // A unique temp name keeps parallel runs from sharing a file, and the finally block
            // deletes it.
            string path = Path.Combine(Path.GetTempPath(), "pdf_" + Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                var exporter = new PDFExporter();
                Assert.True(exporter.BeginExpot());
                Assert.True(exporter.BeginExpotPage(new SizeF(297, 210)));
                exporter.ExportFill(new[] { new PointF(10, -10), new PointF(100, -10), new PointF(100, -50) });
                Assert.True(exporter.Save(path, null, -1));
                exporter.EndExpot();

                // The page's content stream, as the file holds it.
                string file = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(path));
                // Finds the object number the page's /Contents points to.
                Match match = Regex.Match(file, @"/Contents (\d+) 0 R");
                // Finds that object's header, takes its /Length, and matches up to the line break
                // after "stream", so the match ends where the data begins.
                match = Regex.Match(file, @"\n" + match.Groups[1].Value + @" 0 obj\s*<<[^>]*/Length (\d+)[^>]*>>\s*stream\r?\n");
                // ISO-8859-1 maps each byte to one character, so a substring of Length characters
                // is exactly the stream's bytes.
                byte[] data = Encoding.GetEncoding("ISO-8859-1").GetBytes(file.Substring(match.Index + match.Length, int.Parse(match.Groups[1].Value)));

                // zlib: two header bytes, the deflate data, then the Adler-32 of what it inflates to.
                var inflated = new MemoryStream();
                // Skips the 2 zlib header bytes and the 4 trailing checksum bytes, leaving raw
                // deflate data for DeflateStream.
                using (var deflate = new DeflateStream(new MemoryStream(data, 2, data.Length - 6), CompressionMode.Decompress))
                    deflate.CopyTo(inflated);
                // Adler-32: a starts at 1 and b at 0, both kept modulo 65521, and the sum is b
                // shifted 16 bits combined with a.
                uint a = 1, b = 0;
                foreach (byte x in inflated.ToArray()) { a = (a + x) % 65521; b = (b + a) % 65521; }
                // The stored checksum is big-endian in the last four bytes.
                uint adler = (uint)(data[data.Length - 4] << 24 | data[data.Length - 3] << 16 | data[data.Length - 2] << 8 | data[data.Length - 1]);
                Assert.Equal((b << 16) | a, adler);
                // "h" closes the path and "f*" fills it with the even-odd rule, so the triangle
                // was written as a closed fill.
                Assert.Contains("h f*", Encoding.ASCII.GetString(inflated.ToArray()));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
