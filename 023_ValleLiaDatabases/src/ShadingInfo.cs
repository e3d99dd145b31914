using ValleLia.Shading;

namespace ValleLia.Databases
{
    /// <summary>
    /// Shading information
    /// </summary>
    public class ShadingInfo
    {
        /// <summary>
        /// Shading document in use; the backup field holds the auto hidden line setting to restore.
        /// </summary>
        public ShadingDocument ShadingDocument;

        // Backup
        public bool BackupAutoHiddenLine;
    } 
}
