/*
 * Checks that SettingsProvider keeps string, int and bool values through a file save and load and
 * through a stream write and read. It also covers missing keys, rejected nulls, a missing file and
 * Copy.
 */
using System.IO;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Tools.Tests
{
    public class SettingsProviderTests
    {
        [Fact]
        public void SaveThenLoadKeepsEveryValue()
        {
            string path = Path.Combine(Path.GetTempPath(), "sp_" + System.Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                var settings = new SettingsProvider();
                // The value holds XML-special characters and non-ASCII text, so the round trip
                // also shows they are escaped and decoded.
                settings.SetValue("Window.Title", "配管 <A&B>");
                settings.SetValue("Window.Width", 640);
                settings.SetValue("Window.Visible", true);
                Assert.True(settings.Save(path));

                var loaded = new SettingsProvider();
                Assert.True(loaded.Load(path));
                Assert.Equal("配管 <A&B>", loaded["Window.Title"]);
                int width = 0;
                // GetValue reports success and writes through the ref argument only when the key
                // exists.
                Assert.True(loaded.GetValue("Window.Width", ref width));
                Assert.Equal(640, width);
                Assert.True(loaded.GetBoolean("Window.Visible", false));
                // Exactly the three keys set, so Save and Load add nothing of their own.
                Assert.Equal(3, loaded.Count);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void WriteThenReadStreamAddsOverExistingKeys()
        {
            var settings = new SettingsProvider();
            settings.SetValue("A", "1");
            settings.SetValue("B", "two");
            var stream = new MemoryStream();
            settings.Write(stream);
            stream.Position = 0;

            var target = new SettingsProvider();
            target.SetValue("A", "old");
            target.SetValue("C", "kept");
            // Read merges into what is already there: A is overwritten, B is added and C stays.
            target.Read(stream);

            Assert.Equal("1", target["A"]);
            Assert.Equal("two", target["B"]);
            Assert.Equal("kept", target["C"]);
        }

        [Fact]
        public void MissingKeyLeavesTheDefaultAndNullIsNotStored()
        {
            var settings = new SettingsProvider();
            double value = 2.5;
            // A missing key returns false and leaves the caller's 2.5 untouched.
            Assert.False(settings.GetValue("Missing", ref value));
            Assert.Equal(2.5, value);
            Assert.Equal(7, settings.GetInt32("Missing", 7));

            // Storing null is refused: SetValue returns false and no key is created.
            Assert.False(settings.SetValue("Key", (string)null));
            Assert.False(settings.ContainsKey("Key"));
            // The indexer returns an empty string, not null, for a missing key.
            Assert.Equal(string.Empty, settings["Key"]);
        }

        [Fact]
        public void LoadOfMissingFileFails()
        {
            var settings = new SettingsProvider();
            // A missing file makes Load return false rather than throw.
            Assert.False(settings.Load(Path.Combine(Path.GetTempPath(), "no_such_settings_file.xml")));
        }

        [Fact]
        public void CopyReplacesTheContent()
        {
            var source = new SettingsProvider();
            source.SetValue("X", "1");
            var target = new SettingsProvider();
            target.SetValue("Y", "2");
            // Copy replaces the whole content, so Y is gone after copying a source that only has
            // X.
            target.Copy(source);
            Assert.True(target.ContainsKey("X"));
            Assert.False(target.ContainsKey("Y"));
        }
    }
}
