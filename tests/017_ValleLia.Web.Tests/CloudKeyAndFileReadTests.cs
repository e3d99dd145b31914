using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Tools;
using ValleLia.Web.CloudStorage;
using ValleLia.Web.Synchronization;
using Xunit;

namespace ValleLia.Web.Tests
{
    /// <summary>
    /// Web repairs: a cloud key of a service this program does not know, and a
    /// shared file whose read failed once.
    /// </summary>
    public class CloudKeyAndFileReadTests
    {
        /// <summary>
        /// A file that holds its text and fails the first read, as a cancelled or unreadable
        /// read does.
        /// </summary>
        private class FailingOnceFile : SharedFile<string>
        {
            private bool failed;

            public FailingOnceFile(string path) : base(path) { }

            protected override async Task<string> ReadAsyncCore(Stream stream, CancellationToken cancellationToken)
            {
                string text = await new StreamReader(stream).ReadToEndAsync();
                if (!this.failed)
                {
                    this.failed = true;
                    throw new InvalidDataException();
                }
                return text;
            }

            protected override async Task WriteAsyncCore(Stream stream, string value, CancellationToken cancellationToken)
            {
                var writer = new StreamWriter(stream);
                await writer.WriteAsync(value);
                await writer.FlushAsync();
            }
        }

        /// <summary>
        /// A well-formed key naming a service this program does not know gives no client.
        /// </summary>
        [Fact]
        public void KeyOfAnUnknownServiceGivesNoClient()
        {
            Assert.Null(CloudStorageManager.GetClient("OneDrive", new SettingsProvider()));
        }

        /// <summary>
        /// After a read that failed, the next read goes to the file again and gives its text.
        /// </summary>
        [Fact]
        public void ReadAfterAFailedReadGivesTheFileText()
        {
            string path = Path.Combine(Path.GetTempPath(), "CloudKeyAndFileRead-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(path, "saved");
            try
            {
                using (var file = new FailingOnceFile(path))
                {
                    Assert.Throws<InvalidDataException>(() => file.Read());

                    Assert.Equal("saved", file.Read());
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
