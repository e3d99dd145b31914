/*
 * Reports fixed facts about the running program and its licence through static properties. Every
 * version property is derived from one Version, read from the entry assembly or, when there is
 * none, from the assembly holding Application. Licence options, add-in flags and the serial number
 * are constants that read false, zero or empty, and GetOptions hands back an empty list.
 * MachineInfo and MachineSpec read the machine, user, culture and Windows version from the
 * environment on every call.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace ValleLia
{
    public partial class Application
    {
        /// <summary>
        /// What the program is: its name and version, and the options of its licence. The licence
        /// cannot be had here, so every licence option and add-in stays off; nothing sets them on.
        /// </summary>
        public static class Info
        {
            /// <summary>
            /// GetEntryAssembly returns null when the process was not started from a managed
            /// executable, so the assembly that defines Application is used instead. The lookup is
            /// repeated on every read.
            /// </summary>
            private static Assembly Program { get { return Assembly.GetEntryAssembly() ?? typeof(Application).Assembly; } }
            private static Version ProgramVersion { get { return Program.GetName().Version ?? new Version(0, 0, 0, 0); } }

            public static string ProductName { get { return "Rebro"; } }
            public static string CompanyName { get { return "TALDEVIA Systems"; } }
            public static string Description { get { return ProductName; } }
            public static string ProductVersion { get { return ProgramVersion.Major.ToString(CultureInfo.InvariantCulture); } }
            public static string Build { get { return ProgramVersion.Build.ToString(CultureInfo.InvariantCulture); } }
            public static string ShellType { get { return "Standard"; } }
            /// <summary>
            /// Follows the bitness of this process, not of Windows: a 32-bit process on 64-bit
            /// Windows gives "32".
            /// </summary>
            public static string Bit { get { return Environment.Is64BitProcess ? "64" : "32"; } }
            public static string Language { get { return "ja"; } }

            /// <summary>The version packed one byte a part: 1.2.3.0 is 0x01020300.</summary>
            public static uint Version
            {
                get
                {
                    Version v = ProgramVersion;
                    // Build and Revision are -1 when the version has fewer parts, so they are
                    // raised to 0 before masking. A two-part version 3.1 therefore packs to
                    // 0x03010000. Each part keeps only its low eight bits.
                    return ((uint)(v.Major & 0xff) << 24) | ((uint)(v.Minor & 0xff) << 16) | ((uint)(System.Math.Max(v.Build, 0) & 0xff) << 8) | (uint)(System.Math.Max(v.Revision, 0) & 0xff);
                }
            }
            public static string VersionText
            {
                get
                {
                    Version v = ProgramVersion;
                    return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", v.Major, v.Minor, System.Math.Max(v.Build, 0), System.Math.Max(v.Revision, 0));
                }
            }
            public static string VersionText00
            {
                get
                {
                    Version v = ProgramVersion;
                    return string.Format(CultureInfo.InvariantCulture, "{0:00}.{1:00}.{2:00}.{3:00}", v.Major, v.Minor, System.Math.Max(v.Build, 0), System.Math.Max(v.Revision, 0));
                }
            }
            public static long FileSize
            {
                get
                {
                    string path = Program.Location;
                    // Gives 0 instead of throwing when the assembly has no file location, as for
                    // one loaded from bytes, or when the file is no longer there.
                    return string.IsNullOrEmpty(path) || !File.Exists(path) ? 0 : new FileInfo(path).Length;
                }
            }

            // No licence: no serial number.
            public static int SerialNumber { get { return 0; } }
            /// <summary>
            /// Stays empty in step with SerialNumber being 0.
            /// </summary>
            public static string FullSerialNumber { get { return string.Empty; } }

            /// <summary>
            /// False until something sets it; RunModeIsNormal always reads as its opposite.
            /// </summary>
            public static bool RunModeIsBatch { get; set; }
            public static bool RunModeIsNormal { get { return !RunModeIsBatch; } }

            /// <summary>Minutes of no use after which the exit timer ends the program.</summary>
            public static int ExitWaitingTime { get { return 0; } }

            // Licence options and add-ins: all off.
            public static bool AcademicOption { get { return false; } }
            public static bool ElectricOption { get { return false; } }
            public static bool PartsOption { get { return false; } }
            public static bool PolykanOption { get { return false; } }
            public static bool OfficeLicense { get { return false; } }
            public static bool NetworkLicense { get { return false; } }
            public static bool ExitTimerOption { get { return false; } }
            public static bool ANDPADAddin { get { return false; } }
            public static bool BIMcloudAddin { get { return false; } }
            public static bool BLoopAddin { get { return false; } }
            public static bool BimXdAddin { get { return false; } }
            public static bool CatendaHubAddin { get { return false; } }
            public static bool CheXAddin { get { return false; } }
            public static bool DordeNoAddin { get { return false; } }
            public static bool DorritorIndustriesAddin { get { return false; } }
            public static bool DradaVanAddin { get { return false; } }
            public static bool InfiPointsAddin { get { return false; } }
            public static bool LuminousPlannerAddin { get { return false; } }
            public static bool MitsumoriAddin { get { return false; } }
            public static bool RevitAddin { get { return false; } }
            public static bool RebroToGoAddin { get { return false; } }

            /// <summary>The names of the options in force, used to pick the command files to load: none without a licence.</summary>
            public static StringCollection GetOptions()
            {
                // A new empty collection on every call, so a caller that adds to it does not
                // change what later callers get.
                return new StringCollection();
            }
        }

        public static class MachineInfo
        {
            public static string MachineName { get { return Environment.MachineName; } }
            public static string UserName { get { return Environment.UserName; } }
            public static string AccountName { get { return Environment.UserDomainName + "\\" + Environment.UserName; } }
            /// <summary>
            /// The current thread's culture name, such as "ja-JP"; the invariant culture gives an
            /// empty string.
            /// </summary>
            public static string Culture { get { return CultureInfo.CurrentCulture.Name; } }
        }

        public static class MachineSpec
        {
            public static bool IsWindows10Later
            {
                get
                {
                    OperatingSystem os = Environment.OSVersion;
                    // True only on the NT platform with a reported major version of 10 or more.
                    return os.Platform == PlatformID.Win32NT && os.Version.Major >= 10;
                }
            }
        }
    }
}
