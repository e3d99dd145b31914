/*
 * Describes one installed export engine: its product name, packed engine version and install
 * folder, with the executable path built from the folder and product name. Instances order
 * themselves by comparing their ToString text.
 */
using System;

namespace ValleLia.Commands.RebroLink
{
    public class BimRvExportEngineItem : IComparable
    {
        public const uint EnabledSupportBimRvEngineMajorVersion = 2;

        private string revitProductName;

        private uint engineVersion;

        private string installPath;

        public BimRvExportEngineItem(string revitProductName, uint engineVersion, string installPath)
        {
            this.revitProductName = revitProductName;
            this.engineVersion = engineVersion;
            this.installPath = installPath;
        }

        public string RevitProductName => revitProductName;

        public uint EngineVersion => engineVersion;

        /// <summary>
        /// Keeps only the low 8 bits of the packed version, so 0x02000105 gives 5.
        /// </summary>
        public uint EngineVersion4 => engineVersion & 0xFF;

        public string InstallPath => installPath;

        /// <summary>
        /// Adds a backslash separator, so folder "D:\Engines" and product "2022" give
        /// "D:\Engines\RebroLinkRv2022".
        /// </summary>
        public string RebroLinkRvExePath =>
        installPath + "\\RebroLinkRv" + revitProductName;

        /// <summary>
        /// A null argument throws NullReferenceException from the ToString call.
        /// </summary>
        public virtual int CompareTo(object @object) { return ToString().CompareTo(@object.ToString()); }
    }
}
