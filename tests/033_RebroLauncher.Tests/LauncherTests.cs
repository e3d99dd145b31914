/*
 * Drives the launcher's login-server dialog and Settings through their public members and the
 * dialog's named controls, and reaches the non-public LDKUtility class by reflection. Each test
 * starts with empty stored settings in a data folder of its own. The dialog therefore reads either
 * defaults or the values the test put into Settings. The dialog tests check that OK saves the
 * server, port and SSL choice, that OK is enabled only for a valid port, how a stored port is
 * shown and when the sub-server panel appears. The licence tests check that, with no login, every
 * licence query answers in the negative.
 */
using System;
using System.IO;
using System.Windows.Forms;
using RebroLauncher;
using Xunit;

namespace RebroLauncher.Tests
{
    // Settings live under LocalApplicationData, which Mono takes from XDG_DATA_HOME: each test
    // points it at a folder of its own.
    public class LauncherTests : IDisposable
    {
        /// <summary>
        /// Feature id passed to Settings and to every licence query.
        /// </summary>
        private const int featureID = 0;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rebro-" + Guid.NewGuid().ToString("N"));
        private readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public LauncherTests()
        {
            Directory.CreateDirectory(folder);
            // Set before any Settings object is made, so that Load and Save use this test's
            // folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }

        public void Dispose()
        {
            // Restores the previous value before the folder is deleted, so later tests do not
            // point at a removed folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            Directory.Delete(folder, true);
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls as well; an index exception here means no control has that
            // name.
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void OkSavesTheLoginServerAndLoadReadsItBack()
        {
            Settings settings = new Settings(featureID);
            settings.Load();
            using (LoginServerDialog dialog = new LoginServerDialog(settings))
            {
                // ShowDialog blocks until the dialog closes, so the fields are filled and OK is
                // clicked from the Shown handler, which runs once the modal loop has started.
                dialog.Shown += (s, e) =>
                {
                    dialog.Server = "license.example.local";
                    dialog.UseSsl = false;
                    dialog.Port = 8080;
                    Find<Button>(dialog, "okButton").PerformClick();
                };
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            }

            // A fresh Settings with the same feature id reads back what the dialog saved.
            Settings loaded = new Settings(featureID);
            loaded.Load();
            Assert.Equal("license.example.local", loaded.LoginServer);
            Assert.Equal(8080, loaded.LoginPort);
            Assert.False(loaded.LoginUseSsl);
            // The sub-server was never set, so it loads as an empty string rather than null.
            Assert.Equal(string.Empty, loaded.SubLoginServer);
        }

        [Theory]
        [InlineData("1", true)]
        [InlineData("65535", true)]
        [InlineData("0", false)]
        [InlineData("65536", false)]
        [InlineData("70000", false)]
        [InlineData("text", false)]
        [InlineData("", false)]
        public void OkIsEnabledOnlyForAPortFrom1To65535(string port, bool enabled)
        {
            using (LoginServerDialog dialog = new LoginServerDialog(new Settings(featureID)))
            {
                // A server name is set first, so that only the port text decides whether OK is
                // enabled.
                dialog.Server = "license.example.local";
                Find<TextBox>(dialog, "portTextBox").Text = port;
                Assert.Equal(enabled, Find<Button>(dialog, "okButton").Enabled);
            }
        }

        [Theory]
        [InlineData(0, "")]
        [InlineData(70000, "")]
        [InlineData(1947, "1947")]
        public void AnInvalidStoredPortLeavesThePortBoxEmpty(int port, string text)
        {
            Settings settings = new Settings(featureID);
            settings.LoginPort = port;
            using (LoginServerDialog dialog = new LoginServerDialog(settings))
            {
                Assert.Equal(text, Find<TextBox>(dialog, "portTextBox").Text);
            }
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("sub.example.local", true)]
        public void TheSubServerPanelShowsOnlyWhenASubServerIsStored(string subServer, bool shown)
        {
            Settings settings = new Settings(featureID);
            settings.SubLoginServer = subServer;
            using (LoginServerDialog dialog = new LoginServerDialog(settings))
            {
                // The dialog is shown first because a child control's Visible reads false until
                // its form is visible.
                dialog.Show();
                Panel subPanel = Find<Panel>(dialog, "subPanel");
                Assert.Equal(shown, subPanel.Visible);
                Assert.Equal(shown, subPanel.Enabled);
                dialog.Close();
            }
        }

        private static object CallLDKUtility(string name, Type[] types, object[] args)
        {
            // LDKUtility is not public, so it is looked up by name in the assembly that holds
            // Settings, and its static methods are invoked with a null target.
            Type utility = typeof(Settings).Assembly.GetType("RebroLauncher.LDKUtility");
            return utility.GetMethod(name, types).Invoke(null, args);
        }

        [Theory]
        [InlineData("HasLicense", false)]
        [InlineData("HasLicenseIncludeTooManyUsers", false)]
        [InlineData("IsTooManyUsers", false)]
        [InlineData("IsBorrowing", false)]
        [InlineData("GetSerialNumber", 0)]
        public void ARefusedLoginGivesNoLicence(string name, object expected)
        {
            Assert.Equal(expected, CallLDKUtility(name, new[] { typeof(int) }, new object[] { featureID }));
        }

        [Fact]
        public void ARefusedLoginReportsItsStatus()
        {
            object[] args = { featureID, null };
            // The second parameter is a by-ref string, so its type is built with MakeByRefType,
            // and the status written back is read from args[1] after the call.
            object result = CallLDKUtility("HasLicenseIncludeTooManyUsers", new[] { typeof(int), typeof(string).MakeByRefType() }, args);
            Assert.Equal(false, result);
            // The status has the form Name(number) and is not the OK status.
            Assert.Matches(@"^\w+\(\d+\)$", (string)args[1]);
            Assert.DoesNotContain("StatusOk", (string)args[1]);
        }
    }
}
