/*
 * Tests application-wide settings and folders. It covers how Parameters switches to a separate
 * provider while a script runs, how settings-group properties are stored in Settings, how a copy
 * of local settings is applied, saved and loaded, and where the application folders lie. The tests
 * act on static members of ValleLia.Application, so a value written by one test stays visible to
 * later ones. The script test resets Script.Start in a finally block so that a failed assertion
 * cannot leave the script provider in place. The folder tests make temporary folders through
 * Temporary and delete them afterwards.
 */
using System;
using System.IO;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.ApplicationTests
{
    public class ParametersTests
    {
        /// <summary>
        /// The file stores "Left" under this key, and the script provider is expected to report
        /// "Center" instead.
        /// </summary>
        private const string HTypeKey = "CmdPanel.General.SteelCreatePanel.HType.Alignment";

        [Fact]
        public void ScriptRunReadsDefaultParametersAndCentresSteelPanelsWithoutTouchingInteractiveSettings()
        {
            Directory.CreateDirectory(ValleLia.Application.Directories.DefaultLocalDataFiles);
            // Writes a default Parameters.xml with two known keys for the script provider to read
            // when it is created.
            File.WriteAllText(ValleLia.Application.Directories.DefaultLocalDataFiles + "Parameters.xml",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><Root><Value Key=\"Test.Width\">42</Value><Value Key=\"" + HTypeKey + "\">Left</Value></Root>");
            SettingsProvider interactive = ValleLia.Application.Parameters;
            SettingsProvider interactiveTemporary = ValleLia.Application.TemporaryParameters;
            // A temporary value set before the script starts; its absence later shows that the
            // script run begins with an empty temporary provider.
            interactiveTemporary.SetValue("Test.Temporary", "1");
            ValleLia.Application.Script.Start = true;
            try
            {
                // Once Script.Start is true, Parameters returns a provider different from the
                // interactive one, and the same instance on every read while the script runs.
                SettingsProvider script = ValleLia.Application.Parameters;
                Assert.NotSame(interactive, script);
                Assert.Same(script, ValleLia.Application.Parameters);
                Assert.Equal(42, script.GetInt32("Test.Width", 0));
                Assert.Equal("Center", script.GetString(HTypeKey, null));
                // The CType key is not in the file but still reads "Center", so the script
                // provider forces the alignment for both steel types whatever the file holds.
                Assert.Equal("Center", script.GetString("CmdPanel.General.SteelCreatePanel.CType.Alignment", null));
                script.SetValue("Test.Width", "7");
                // Writes to the script provider do not reach the interactive one.
                Assert.NotEqual("7", interactive.GetString("Test.Width", null));
                Assert.False(ValleLia.Application.TemporaryParameters.ContainsKey("Test.Temporary"));
            }
            finally
            {
                // Script.Start is static, so it must be reset even when an assertion fails, or
                // every later test would run against the script provider.
                ValleLia.Application.Script.Start = false;
            }
            // Ending the script brings back the very provider instance that was in use before.
            Assert.Same(interactive, ValleLia.Application.Parameters);
        }

        [Theory]
        [InlineData(true, 3)]
        [InlineData(false, 12)]
        public void SettingsGroupsWriteTheirValuesIntoSettingsAndReadThemBack(bool useNonSearchColor, short nonSearchColor)
        {
            ValleLia.Application.StaticSettings.IsUseNonSearchColor = useNonSearchColor;
            ValleLia.Application.StaticSettings.NonSearchColor = nonSearchColor;
            // The fallback passed is the opposite value, so the assertion passes only if the
            // property really stored its value under "StaticSettings.IsNonSearchColor".
            Assert.Equal(useNonSearchColor, ValleLia.Application.Settings.GetBoolean("StaticSettings.IsNonSearchColor", !useNonSearchColor));
            Assert.Equal(nonSearchColor, ValleLia.Application.StaticSettings.NonSearchColor);
        }

        [Fact]
        public void LocalSettingsEditedInACopyComeIntoForceOnlyWithSetData()
        {
            // GetData returns a copy; edits to it stay out of Settings until SetData applies them.
            ValleLia.Application.LocalSettingsData data = ValleLia.Application.LocalSettingsData.GetData(false);
            data.LocalSettings.SetValue("Test.Edited", "yes");
            Assert.False(ValleLia.Application.Settings.ContainsKey("Test.Edited"));
            ValleLia.Application.LocalSettingsData.SetData(data, false, true);
            Assert.Equal("yes", ValleLia.Application.Settings.GetString("Test.Edited", null));
        }
    }

    public class LocalSettingsFileTests
    {
        [Fact]
        public void ExportedLocalSettingsAreReadBackAsTheCurrentFormat()
        {
            string fileName = ValleLia.Application.Temporary.CreateFileName("RebroLocalSettings");
            ValleLia.Application.LocalSettingsData exported = ValleLia.Application.LocalSettingsData.GetData(false);
            // The value holds characters that XML must escape, so the round trip also checks
            // escaping.
            exported.LocalSettings.SetValue("Test.Exported", "a<b&c");
            Assert.True(exported.Save(fileName));
            ValleLia.Application.LocalSettingsData imported = new ValleLia.Application.LocalSettingsData();
            // Load returns 0 on success.
            Assert.Equal(0, imported.Load(fileName, null));
            Assert.Equal("a<b&c", imported.LocalSettings.GetString("Test.Exported", null));
            ValleLia.Application.Temporary.DeleteFile(fileName);
            // Once the file is deleted, Load throws InvalidDataException rather than returning an
            // error code.
            Assert.Throws<InvalidDataException>(() => imported.Load(fileName, null));
        }
    }

    public class DirectoriesTests
    {
        /// <summary>
        /// Pairs each application folder with the root it must lie under: program folders under
        /// Startup, per-user data under LocalData and shared parts under CommonData.
        /// </summary>
        public static readonly TheoryData<string, string> Folders = new TheoryData<string, string>
        {
            { ValleLia.Application.Directories.Files, ValleLia.Application.Directories.Startup },
            { ValleLia.Application.Directories.DefaultLocalDataFiles, ValleLia.Application.Directories.Startup },
            { ValleLia.Application.Directories.Parts.ProgramFiles, ValleLia.Application.Directories.Startup },
            { ValleLia.Application.Directories.LocalDataFiles, ValleLia.Application.Directories.LocalData },
            { ValleLia.Application.Directories.Parts.CommonUserParts, ValleLia.Application.Directories.CommonData },
            { ValleLia.Application.Directories.OtherImages, ValleLia.Application.Directories.Startup },
        };

        [Theory]
        [MemberData(nameof(Folders))]
        public void FoldersLieUnderTheirRootAndEndWithASeparatorForFileNamesToFollow(string folder, string root)
        {
            Assert.StartsWith(root, folder);
            Assert.NotEqual(root, folder);
            Assert.EndsWith(Path.DirectorySeparatorChar.ToString(), folder);
            // Because every folder ends with a separator, plain string concatenation gives the
            // same path as Path.Combine, which is how file names are joined to these folders.
            Assert.Equal(Path.Combine(folder, "a.xml"), folder + "a.xml");
        }

        [Fact]
        public void AutoBackupGoesToTheChosenFolderUntilTheChoiceIsCleared()
        {
            string chosen = Path.Combine(Path.GetTempPath(), "ValleLiaBackupTest");
            ValleLia.Application.Directories.SetAutoBackupDirectory(chosen);
            // A chosen folder given without a trailing separator has one added in AutoBackup.
            Assert.Equal(chosen + Path.DirectorySeparatorChar, ValleLia.Application.Directories.AutoBackup);
            // An empty choice clears the setting: AutoBackup falls back to a folder under
            // LocalData, and AutoBackupDirectory reports the empty string.
            ValleLia.Application.Directories.SetAutoBackupDirectory(string.Empty);
            Assert.StartsWith(ValleLia.Application.Directories.LocalData, ValleLia.Application.Directories.AutoBackup);
            Assert.Equal(string.Empty, ValleLia.Application.Directories.AutoBackupDirectory);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DirectoryCopyTakesSubfoldersOnlyWhenAsked(bool copySubDirs)
        {
            string source = ValleLia.Application.Temporary.CreateFolder();
            string destination = ValleLia.Application.Temporary.CreateFolder();
            try
            {
                Directory.CreateDirectory(Path.Combine(source, "sub"));
                File.WriteAllText(Path.Combine(source, "a.txt"), "a");
                File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "b");
                ValleLia.Application.Directories.DirectoryCopy(source, destination, copySubDirs);
                Assert.Equal("a", File.ReadAllText(Path.Combine(destination, "a.txt")));
                // b.txt lies in a subfolder, so it reaches the destination only when copySubDirs
                // is true; the top-level a.txt is copied either way.
                Assert.Equal(copySubDirs, File.Exists(Path.Combine(destination, "sub", "b.txt")));
            }
            finally
            {
                // DeleteFolder returns true on success; after the finally block the test checks
                // again that the source folder is gone.
                Assert.True(ValleLia.Application.Temporary.DeleteFolder(source));
                ValleLia.Application.Temporary.DeleteFolder(destination);
            }
            Assert.False(Directory.Exists(source));
        }

        [Fact]
        public void FileCopyCopiesTheNamedFilesAndPassesOverMissingOnes()
        {
            string source = ValleLia.Application.Temporary.CreateFolder();
            string destination = ValleLia.Application.Temporary.CreateFolder();
            try
            {
                File.WriteAllText(Path.Combine(source, "a.xml"), "new");
                File.WriteAllText(Path.Combine(destination, "a.xml"), "old");
                // a.xml overwrites the file already at the destination, and missing.xml, which the
                // source lacks, is skipped without an exception.
                ValleLia.Application.Directories.FileCopy(source, destination, new[] { "a.xml", "missing.xml" });
                Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "a.xml")));
                Assert.False(File.Exists(Path.Combine(destination, "missing.xml")));
            }
            finally
            {
                ValleLia.Application.Temporary.DeleteFolder(source);
                ValleLia.Application.Temporary.DeleteFolder(destination);
            }
        }
    }
}
