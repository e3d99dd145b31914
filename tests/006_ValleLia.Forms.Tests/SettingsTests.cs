/*
 * Covers LocalFileSaveDirectorySetting, LocalSettingsDialog and FilenameFormatItemModifiablePanel.
 * The constructor and Dispose give each test its own XDG_DATA_HOME folder, so settings saved by
 * one test, and the defaults derived from that folder, never leak into another. The folder tests
 * check that the default path is stored as empty text, and that Reset records a pending move back
 * that a fresh instance reads again. The panel tests check that choosing a format copies the item,
 * and that an applied link reaches the item only on Flush.
 */
using System;
using System.IO;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Forms.Tests
{
    /// <summary>
    /// The save-folder setting (defaults kept as "", moves recorded as before/after) and the
    /// filename format panel's choice of a format.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly string dataHome;
        private readonly string oldDataHome;

        public SettingsTests()
        {
            oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            dataHome = Path.Combine(Path.GetTempPath(), "ValleLia.Forms.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            Directory.Delete(dataHome, true);
        }

        [Theory]
        [InlineData(null, true, "")]
        [InlineData("", true, "")]
        [InlineData("DEFAULT", true, "")]
        [InlineData("DEFAULT/", true, "")]
        [InlineData("/data/rebro/", false, "/data/rebro")]
        public void DefaultFolderIsKeptAsEmptyText(string path, bool isDefault, string formatted)
        {
            LocalFileSaveDirectorySetting setting = new LocalFileSaveDirectorySetting("Company", "Product", false);
            // DEFAULT stands for the setting's own default path, which depends on the temporary
            // data folder and so is substituted at run time. DEFAULT/ checks that a trailing
            // separator still counts as the default.
            if (path != null && path.StartsWith("DEFAULT"))
                path = setting.DefaultLocalDataDirectoryPath + path.Substring("DEFAULT".Length);
            Assert.Equal(isDefault, setting.IsDefaultLocalDataDirectory(path));
            // A path that is not the default keeps its text, with the trailing slash dropped.
            Assert.Equal(formatted, setting.FormattedLocalDataForXml(path));
        }

        [Fact]
        public void ResetRecordsTheMoveBackOnlyOnceAndSurvivesReload()
        {
            LocalFileSaveDirectorySetting setting = new LocalFileSaveDirectorySetting("Company", "Product", false);
            setting.AfterCommonDataDirectory = "/data/common";
            // Saving a common folder other than the default leaves a move from the default
            // pending.
            setting.Save();
            // From the default folder to the new one: a move is pending.
            Assert.True(setting.ShouldCopyCommonDataDirectory);

            Assert.True(setting.Reset());
            // The second Reset finds the setting already at the default, so it records nothing and
            // returns false.
            Assert.False(setting.Reset());

            // A new instance reads the saved file. The folder to move back from is the one set
            // above, the target is the default again, and the move is still pending.
            LocalFileSaveDirectorySetting reloaded = new LocalFileSaveDirectorySetting("Company", "Product", false);
            Assert.Equal("/data/common", reloaded.BeforeCommonDataDirectory);
            Assert.True(reloaded.IsDefaultCommonDataDirectory(reloaded.AfterCommonDataDirectory));
            Assert.True(reloaded.ShouldCopyCommonDataDirectory);
            // The academic edition keeps its own file.
            Assert.Equal(string.Empty, new LocalFileSaveDirectorySetting("Company", "Product", true).BeforeCommonDataDirectory);
        }

        [Fact]
        public void LocalSettingsDialogClosesWithCancel()
        {
            Exception error = null;
            // Exceptions thrown on the UI thread while the dialog runs are raised through
            // Application.ThreadException. The handler stores the exception so the test can fail
            // on it after the dialog closes.
            System.Threading.ThreadExceptionEventHandler handler = (sender, e) => error = e.Exception;
            System.Windows.Forms.Application.ThreadException += handler;
            try
            {
                using (LocalSettingsDialog dialog = new LocalSettingsDialog())
                {
                    // Null arguments and 0 must still initialise the dialog.
                    Assert.True(dialog.Initialize(null, null, null, 0));
                    // Clicking Cancel once the dialog is shown ends ShowDialog without any user
                    // input.
                    dialog.Shown += (sender, e) => ((System.Windows.Forms.Button)dialog.CancelButton).PerformClick();
                    Assert.Equal(System.Windows.Forms.DialogResult.Cancel, dialog.ShowDialog());
                    Assert.False(dialog.Visible);
                }
            }
            finally
            {
                // ThreadException is a static event, so the handler is removed in finally whatever
                // happens in the dialog.
                System.Windows.Forms.Application.ThreadException -= handler;
            }
            Assert.Null(error);
        }

        private static FilenameFormatItem Format(string name, string text)
        {
            FilenameFormatItem item = new FilenameFormatItem();
            item.Name = name;
            // UpdateByStringFormat sets the item's content from the text, and the name is set
            // separately.
            item.UpdateByStringFormat(text);
            return item;
        }

        [Fact]
        public void ChoosingAFormatCopiesItAndReportsIt()
        {
            FilenameFormatItemModifiablePanel panel = new FilenameFormatItemModifiablePanel();
            panel.FormatItems.Add(Format("single", "plan"));
            panel.FormatItems.Add(Format("layout", "sheet"));
            panel.Initialize();
            FilenameFormatItem reported = null;
            panel.NameSelectChanged += (sender, e) => reported = e.SelectItem;

            // Selecting by the second item's format makes the panel's Item a copy of that entry,
            // while the event reports the list entry itself.
            Assert.True(panel.SelectNameByFormat(panel.FormatItems[1].GetStringFormat()));
            Assert.Equal("layout", panel.Item.Name);
            Assert.Same(panel.FormatItems[1], reported);
            Assert.NotSame(panel.FormatItems[1], panel.Item);

            // An unknown name returns false and leaves the current Item as it was.
            Assert.False(panel.SelectName("missing"));
            Assert.Equal("layout", panel.Item.Name);
        }

        [Fact]
        public void AppliedLinkGoesIntoTheItemOnFlush()
        {
            FilenameFormatItemModifiablePanel panel = new FilenameFormatItemModifiablePanel();
            FilenameFormatLinkItem link = new FilenameFormatLinkItem();
            link.ID = "Layout.Name";
            link.Name = "layoutname";
            panel.LinkItems.Add(link);
            panel.Item.Copy(Format("name", "plan"));
            panel.Initialize();

            // What the component dialog does on OK for an "add".
            FilenameFormatLinkClickedArgs args = new FilenameFormatLinkClickedArgs(panel, new FilenameFormatComponent(), true);
            args.Component.LinkItem = args.LinkItems[0];
            args.Apply();
            // Apply alone does not change panel.Item; the change reaches it on Flush.
            Assert.False(panel.Item.ExistsLinkItem);
            panel.Flush();

            Assert.True(panel.Item.ExistsLinkItem);
            // The link's name is appended after the existing text "plan", and the item keeps its
            // own name.
            Assert.Equal("planlayoutname", panel.Item.GetPlaneStringFormat());
            Assert.Equal("name", panel.Item.Name);
        }
    }
}
