namespace ValleLia.Commands
{
    using System.IO;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Facility;
    using Layer = ValleLia.Entities.Drawing.Layer;
    using Matrix = ValleLia.Math.Matrix;
    using Point = ValleLia.Math.Point;
    using DrawingViewport = ValleLia.Entities.Drawing.Viewport;

    /// <summary>
    /// Members of CommandCommon that the common edit commands (paste) call.
    /// </summary>
    public abstract partial class CommandCommon
    {
            /// <summary>
        /// Reads what a copy left for pasting: from the clipboard (the copy file's name under
        /// CopyData.FormatFileName, or its stream under CopyData.FormatName) or from a library
        /// file (ForceCopy reads its file the same way). The drawing file's entities are sorted back into the copy's lists (layers;
        /// purposes and parts subsets; viewports; the rest) and its settings copied over.
        /// loadedFilename names the file read; null when nothing could be read.
        /// </summary>
        public CopyData LoadCopyData(PasteSourceType sourceType, string filename, ref string pdfTemporaryFolder, ref string imageTemporaryFolder, ref Matrix baseMatrix, ref double baseScale, ref string loadedFilename)
        {
            Stream stream = null;
            if (sourceType == PasteSourceType.Clipboard)
            {
                var data = System.Windows.Forms.Clipboard.GetDataObject();
                if (data != null && data.GetDataPresent(CopyData.FormatFileName))
                {
                    filename = data.GetData(CopyData.FormatFileName) as string;
                }
                else if (data != null && data.GetDataPresent(CopyData.FormatName))
                {
                    stream = data.GetData(CopyData.FormatName) as Stream;
                }
            }
            loadedFilename = filename;
            if (stream == null && (string.IsNullOrEmpty(filename) || !File.Exists(filename)))
            {
                return null;
            }
            var file = ((ValleLia.Databases.ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();
            DatabaseFile.ReadResult result;
            var type = sourceType == PasteSourceType.Clipboard ? SourceType.Clipboard : SourceType.Library;
            if (stream != null)
            {
                result = file.Read(stream, false, false, null, true, false, false, type);
            }
            else
            {
                using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    result = file.Read(fileStream, false, false, null, true, false, false, type);
                }
            }
            if (result != DatabaseFile.ReadResult.Success || file.Entities == null)
            {
                return null;
            }
            var copyData = new CopyData();
            foreach (DbEntity entity in file.Entities.Values)
            {
                if (entity is Layer)
                {
                    copyData.LayerEntities.Add(entity);
                }
                else if (entity is Purpose || entity is PartsSubSet)
                {
                    copyData.FacilityEntities.Add(entity);
                }
                else if (entity is DrawingViewport)
                {
                    copyData.ViewportEntities.Add(entity);
                }
                else
                {
                    copyData.Entities.Add(entity);
                }
            }
            if (file.Settings != null)
            {
                copyData.Settings.Copy(file.Settings);
                // The version that wrote the copy decides which conversions the paste runs.
                copyData.Version = ValleLia.Math.StringConvert.GetVersion(file.Settings.get_String("Application.Version"));
            }
            // The file's embedded PDFs and images are unpacked in its folder; the paste deletes
            // both folders when it ends.
            pdfTemporaryFolder = file.EmbbeddedFileFolderPath;
            imageTemporaryFolder = file.EmbbeddedFileFolderPath;
            baseMatrix = Matrix.Identity;
            baseScale = 1.0;
            return copyData;
        }
    }
}
