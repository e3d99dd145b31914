using System;
using Info = ValleLia.Application.Info;
using Message = ValleLia.Application.Message;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// "ANDPADからの読み込み" command
    /// </summary>
    public class ANDPADImport:PropertyImport
    {
        /// <summary>
        /// operation before showing dialog
        /// </summary>
        protected override bool EnableAddin()
        {
            // Without the add-in, this stops the import before any dialog is shown, and the user
            // is told to add the add-in first.
            if (Info.ANDPADAddin == false)
            {
                Message.Error("アドインの追加を行ってください。");
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// return title
        /// </summary>
        protected override string GetTitle()
        {
            return "ANDPADからの読み込み";
        }

        /// <summary>
        /// return key for load directory
        /// </summary>
        protected override string GetLoadDir()
        {
            // The key under which the folder last used for loading is stored, so the file dialog
            // reopens there.
            return "Cmd.Drawing.ANDPADImport.Directory";
        }

        /// <summary>
        /// return filter
        /// </summary>
        protected override string GetFilter()
        {
            // This is a file dialog filter in "description|pattern" form, so only .csv files are
            // listed.
            return "CSV（カンマ区切り）(*.csv)|*.csv";
        }

        /// <summary>
        /// return ImportTypes
        /// </summary>
        protected override PropertyImportDialog.ImportTypes GetType()
        {
            // Tells the shared import dialog to read the file as this service's export format.
            return PropertyImportDialog.ImportTypes.ANDPAD;
        }

        /// <summary>
        /// return key for form size
        /// </summary>
        protected override string GetDialogKey()
        {
            return "Cmd.Drawing.ANDPADImport.PropertyImportDialog.Size";
        }
    }
}
