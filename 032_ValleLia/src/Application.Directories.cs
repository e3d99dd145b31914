/*
 * Derives every folder path the program uses from a few roots: the folder of the assembly holding
 * Application, the common and local application data folders, the documents folder and the
 * temporary folder. Each path is computed again on every access through Folder, which appends a
 * separator, so the nested classes build deeper paths by feeding one property into the next. Only
 * the backup folder keeps state: SetAutoBackupDirectory stores the user's choice, and AutoBackup
 * reads it and creates the folder on access. DirectoryCopy and FileCopy copy files between
 * folders, overwriting existing files.
 */
using System;
using System.IO;

namespace ValleLia
{
    public partial class Application
    {
        /// <summary>
        /// The program's folders. Every folder ends with a separator, so callers add a file name
        /// straight after it. The program's own files lie beside the program; what the user changes
        /// lies under the user's local data folder.
        /// </summary>
        public static class Directories
        {
            /// <summary>
            /// Kept as a string so it can be used directly with EndsWith and concatenation.
            /// </summary>
            private static readonly string separator = Path.DirectorySeparatorChar.ToString();
            /// <summary>
            /// Holds either null or a path ending in a separator, because SetAutoBackupDirectory
            /// stores it only in those forms.
            /// </summary>
            private static string autoBackupDirectory;

            private static string Folder(string parent, string name)
            {
                // Example: parent C:\App\ and name Files give C:\App\Files\. Path.Combine accepts
                // a parent with or without a trailing separator.
                return Path.Combine(parent, name) + separator;
            }

            private static string SpecialFolder(Environment.SpecialFolder folder)
            {
                string path = Environment.GetFolderPath(folder);
                // Under a bare account some special folders are empty: the temporary folder stands
                // in for them.
                return string.IsNullOrEmpty(path) ? Path.GetTempPath() : path;
            }

            /// <summary>The folder that holds the program: the one its assemblies are in.</summary>
            public static string Startup
            {
                get
                {
                    // Uses the assembly's Location, so the result is the folder the assembly file
                    // was loaded from.
                    string path = Path.GetDirectoryName(typeof(Application).Assembly.Location);
                    // Adds a separator unless the name already ends with one, as a drive root such
                    // as C:\ does.
                    return path.EndsWith(separator) ? path : path + separator;
                }
            }

            /// <summary>
            /// These properties only build paths; none of them creates a folder.
            /// </summary>
            public static string Files { get { return Folder(Startup, "Files"); } }
            public static string DefaultLocalDataFiles { get { return Folder(Startup, "LocalDataFiles"); } }
            public static string Templates { get { return Folder(Startup, "Templates"); } }
            public static string Helps { get { return Folder(Startup, "Helps"); } }
            public static string SmallImages { get { return Folder(Images.Folder, "Small"); } }
            public static string LargeImages { get { return Folder(Images.Folder, "Large"); } }
            public static string OtherImages { get { return Images.Others; } }

            /// <summary>
            /// Fixed folder names are placed under the special folders. A special folder that comes
            /// back empty is replaced by the temporary folder through SpecialFolder.
            /// </summary>
            public static string RebroCommonData { get { return Folder(SpecialFolder(Environment.SpecialFolder.CommonApplicationData), "TALDEVIA Systems"); } }
            public static string CommonData { get { return Folder(RebroCommonData, "Rebro"); } }
            /// <summary>
            /// Local data nests two fixed folder names under the user's local application data, so
            /// each user has their own copy.
            /// </summary>
            public static string LocalData { get { return Folder(Folder(SpecialFolder(Environment.SpecialFolder.LocalApplicationData), "TALDEVIA Systems"), "Rebro"); } }
            public static string LocalDataFiles { get { return Folder(LocalData, "Files"); } }
            public static string RebroDocuments { get { return Folder(SpecialFolder(Environment.SpecialFolder.MyDocuments), "Rebro"); } }
            public static string Temporary { get { return Folder(Path.GetTempPath(), "Rebro"); } }

            /// <summary>Where backups go: the folder the user chose, else AutoBackup under the local data.</summary>
            public static string AutoBackup
            {
                get
                {
                    // With no choice stored, backups go to AutoBackup under LocalData.
                    string path = string.IsNullOrEmpty(autoBackupDirectory) ? Folder(LocalData, "AutoBackup") : autoBackupDirectory;
                    // CreateDirectory does nothing when the folder already exists, so every read
                    // of this property makes sure the folder is there.
                    Directory.CreateDirectory(path);
                    return path;
                }
            }

            /// <summary>The folder the user chose for backups, empty when none was chosen.</summary>
            public static string AutoBackupDirectory { get { return autoBackupDirectory ?? string.Empty; } }

            public static void SetAutoBackupDirectory(string path)
            {
                // Null or empty clears the choice. Anything else gets a trailing separator to
                // match the other folders, so D:\Backup becomes D:\Backup\.
                if (string.IsNullOrEmpty(path))
                {
                    autoBackupDirectory = null;
                }
                else
                {
                    autoBackupDirectory = path.EndsWith(separator) ? path : path + separator;
                }
            }

            /// <summary>Copies a folder's files, and its subfolders when copySubDirs is set, overwriting.</summary>
            public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
            {
                // Throws when the source folder is absent, before anything is created at the
                // destination.
                DirectoryInfo source = new DirectoryInfo(sourceDirName);
                if (!source.Exists)
                {
                    throw new DirectoryNotFoundException(sourceDirName);
                }
                // The destination is created first, with no effect if it already exists, so the
                // copied files have a folder to go into.
                Directory.CreateDirectory(destDirName);
                foreach (FileInfo file in source.GetFiles())
                {
                    file.CopyTo(Path.Combine(destDirName, file.Name), true);
                }
                if (copySubDirs)
                {
                    foreach (DirectoryInfo sub in source.GetDirectories())
                    {
                        // The recursive call always passes true, so below the first level every
                        // subfolder is copied.
                        DirectoryCopy(sub.FullName, Path.Combine(destDirName, sub.Name), true);
                    }
                }
            }

            /// <summary>Copies the named files from one folder to another, overwriting; missing files are passed over.</summary>
            public static void FileCopy(string sourceDirName, string destDirName, string[] fileNames)
            {
                // The destination folder is created even when none of the named files exists.
                Directory.CreateDirectory(destDirName);
                foreach (string name in fileNames)
                {
                    string source = Path.Combine(sourceDirName, name);
                    if (File.Exists(source))
                    {
                        File.Copy(source, Path.Combine(destDirName, name), true);
                    }
                }
            }

            public static class Images
            {
                /// <summary>
                /// Calls the outer class's Folder by its full name, because this property is also
                /// named Folder and would hide that method inside Images.
                /// </summary>
                public static string Folder { get { return Directories.Folder(Startup, "Images"); } }
                public static string Others { get { return Directories.Folder(Folder, "Others"); } }
            }

            /// <summary>The parts library: the program's own parts beside the program, the user's under the common data.</summary>
            public static class Parts
            {
                public static string Program { get { return Folder(Startup, "Parts"); } }
                public static string ProgramFiles { get { return Folder(Program, "Files"); } }
                public static string ProgramDefault { get { return Folder(Program, "Default"); } }
                public static string ProgramImages { get { return Folder(Program, "Images"); } }
                public static string ProgramSystem { get { return Folder(Program, "System"); } }
                public static string ProgramSheets { get { return Folder(Program, "Sheets"); } }
                public static string ProgramSystemSheets { get { return Folder(ProgramSystem, "Sheets"); } }
                public static string ProgramSearchSheets { get { return Folder(Program, "SearchSheets"); } }
                /// <summary>
                /// Uses the JP tree language as the fixed default.
                /// </summary>
                public static string ProgramLuminousPlannerStandard { get { return GetProgramLuminousPlannerStandard(ValleLia.Tools.SpotPartsTreeLanguage.JP); } }
                /// <summary>The standard light distribution data of a tree language: Standard_JP, Standard_CN, Standard_EN (the parts
                /// language converter finds the other languages' folders by the "_JP" in the Japanese one).</summary>
                public static string GetProgramLuminousPlannerStandard(ValleLia.Tools.SpotPartsTreeLanguage language) { return Folder(Folder(Program, "LuminousPlanner"), "Standard_" + language); }
                /// <summary>
                /// The user's parts sit under CommonData, which is the machine-wide application
                /// data folder, not beside the program.
                /// </summary>
                public static string Common { get { return Folder(CommonData, "Parts"); } }
                public static string CommonUserParts { get { return Folder(Common, "UserParts"); } }
                public static string CommonUserPartsIcon { get { return Folder(CommonUserParts, "Icon"); } }
                public static string CommonUserSearchSheets { get { return Folder(CommonUserParts, "SearchSheets"); } }
                public static string CommonUserSearchImages { get { return Folder(CommonUserParts, "SearchImages"); } }
                public static string CommonUserDesignSymbol { get { return Folder(Common, "UserDesignSymbol"); } }
                public static string CommonUserDesignSymbolIcon { get { return Folder(CommonUserDesignSymbol, "Icon"); } }
                public static string CommonMakerParts { get { return Folder(Common, "MakerParts"); } }
                public static string CommonMakerPartsIcon { get { return Folder(CommonMakerParts, "Icon"); } }
                public static string CommonMakerSearchSheets { get { return Folder(CommonMakerParts, "SearchSheets"); } }
                public static string CommonMakerSearchImages { get { return Folder(CommonMakerParts, "SearchImages"); } }
                public static string CommonLuminousPlanner { get { return Folder(Common, "LuminousPlanner"); } }
                public static string CommonLpLuminousUserParts { get { return Folder(CommonLuminousPlanner, "LuminousUserParts"); } }
                public static string CommonLpMachineUserParts { get { return Folder(CommonLuminousPlanner, "MachineUserParts"); } }
                /// <summary>
                /// These two sit under LocalData, so they are kept separately for each user.
                /// </summary>
                public static string LocalPrevious { get { return Folder(LocalData, "Previous"); } }
                public static string Develop { get { return Folder(LocalData, "Develop"); } }
            }

            public static class LuminousPlanner
            {
                /// <summary>
                /// These are file paths built with Path.Combine, so unlike the folder properties
                /// they carry no trailing separator.
                /// </summary>
                public static string LPBatch { get { return Path.Combine(Folder(Startup, "LuminousPlanner"), "LPBatch.exe"); } }
                public static string LPLicenseAgreement { get { return Path.Combine(Helps, "LuminousPlannerLicenseAgreement.pdf"); } }
            }

            public static class AcademicPipeFabricatePDF
            {
                public static string UnitChartExportPDFPath { get { return Path.Combine(Helps, "UnitChartExport.pdf"); } }
                public static string FabricateChartExportExcelPDFPath { get { return Path.Combine(Helps, "FabricateChartExportExcel.pdf"); } }
            }
        }
    }
}
