/*
 * Tests the updater dialog against a local UpdateServer that serves a versions folder on a free
 * loopback port, reaching private methods and fields by reflection through Call. The download test
 * asks for the newest version, reads the upload list from its version.txt, then downloads
 * setup.exe into the data folder. The other tests check how VersionInfo parses and formats dotted
 * versions, and that GetUpdateFileFlug reads back the history file written by SaveHistoryFile.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

namespace RebroUp.Tests
{
    // LocalApplicationData (the updater's data folder) comes from XDG_DATA_HOME under Mono: each
    // test points it at a folder of its own.
    public class UpdateDialogTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rebroup-" + Guid.NewGuid().ToString("N"));
        private readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public UpdateDialogTests()
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            Directory.Delete(folder, true);
        }

        private static object Call(object target, string name, params object[] args)
        {
            // A Type target means a static method, invoked with a null instance; any other object
            // is used as the instance.
            Type type = target as Type ?? target.GetType();
            MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return method.Invoke(target is Type ? null : target, args);
        }

        private static int FreePort()
        {
            // Port 0 makes the system pick a free port; the listener is stopped at once so the
            // server can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // A file counts as downloaded only when it is larger than the 10 KB read buffer.
        [Theory]
        [InlineData(20000, true)]
        [InlineData(10000, false)]
        public void AsksTheNewestVersionAndDownloadsItsFile(int size, bool downloaded)
        {
            string versions = Path.Combine(folder, "versions");
            Directory.CreateDirectory(Path.Combine(versions, "1.5.0.0"));
            Directory.CreateDirectory(Path.Combine(versions, "2.0.1.0"));
            // The file holds the version name, a date line and a tab-separated VerNotCheck flag,
            // which the upload item reports as true.
            File.WriteAllText(Path.Combine(versions, "2.0.1.0", "version.txt"), "Rebro 2.0 SP1\n2026/12/01\nVerNotCheck\tTrue\n");
            byte[] setup = new byte[size];
            new Random(1).NextBytes(setup);
            File.WriteAllBytes(Path.Combine(versions, "2.0.1.0", "setup.exe"), setup);

            using (UpdateServer.UpdateServer server = new UpdateServer.UpdateServer(versions, FreePort()))
            {
                server.Start();
                string data = Path.Combine(folder, "data");
                string[] args = { "1", "12345", "ND", "STD", "64", "1.0.0.0", "Rebro 1.0", data, server.Url };
                using (UpdateDialog dialog = new UpdateDialog(args))
                {
                    Assert.True((bool)Call(dialog, "IsNeedShowDialog"));
                    UpdateDialog.VersionInfo versionNew = (UpdateDialog.VersionInfo)typeof(UpdateDialog).GetField("VersionNew", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                    // Each part of a version is formatted with two digits.
                    Assert.Equal("02.00.01.00", versionNew.Version);
                    Assert.Equal("Rebro 2.0 SP1", versionNew.VersionName);

                    UpdateDialog.UploadItem[] items = (UpdateDialog.UploadItem[])Call(dialog, "DownloadUploadList");
                    UpdateDialog.UploadItem item = Assert.Single(items);
                    Assert.Equal("setup.exe", item.FileName);
                    Assert.True(item.VerNotCheck);

                    // The file is saved as the given prefix, then ".1.", then the file name, as
                    // the read-back below shows.
                    string saved = (string)Call(dialog, "DownloadInstaller", Path.Combine(data, "item"), 0, item);
                    Assert.Equal(downloaded, saved != null);
                    // The bytes are written in full in both cases; only the returned path differs,
                    // and it is null for a file no larger than the buffer.
                    Assert.Equal(setup, File.ReadAllBytes(Path.Combine(data, "item.1.setup.exe")));
                }
            }
        }

        [Theory]
        [InlineData("2.1.3.4", 2, 1, 3, 4, "02.01.03.04")]
        [InlineData("10.2", 10, 2, 0, 0, "10.02.00.00")]
        public void VersionInfoParsesDottedVersions(string text, int v1, int v2, int v3, int v4, string formatted)
        {
            UpdateDialog.VersionInfo version = new UpdateDialog.VersionInfo();
            // Missing parts read as zero, so "10.2" becomes 10.02.00.00.
            version.Version = text;
            Assert.Equal(new[] { v1, v2, v3, v4 }, new[] { version.Version1, version.Version2, version.Version3, version.Version4 });
            Assert.Equal(formatted, version.Version);
            // A part that is not a number throws FormatException.
            Assert.Throws<FormatException>(() => version.Version = "2.x");
        }

        [Fact]
        public void HistoryFileKeepsTheChoiceForTheNextStart()
        {
            string path = Path.Combine(folder, "update.txt");
            UpdateDialog.VersionInfo version = new UpdateDialog.VersionInfo { Version = "2.0.1.0", VersionName = "Rebro 2.0 SP1", VersionDate = new DateTime(2026, 12, 1) };
            Call(typeof(UpdateDialog), "SaveHistoryFile", path, version, "New", "02.00.01.00");

            // GetUpdateFileFlug fills three out parameters, which reflection hands back in args[1]
            // to args[3].
            object[] args = { path, null, null, null };
            Assert.True((bool)Call(typeof(UpdateDialog), "GetUpdateFileFlug", args));
            // The third value is today's date in yyyy/MM/dd form, so SaveHistoryFile stamps the
            // day of saving rather than VersionDate.
            Assert.Equal(new object[] { "New", "02.00.01.00", DateTime.Now.ToString("yyyy/MM/dd") }, new[] { args[1], args[2], args[3] });
        }
    }
}
