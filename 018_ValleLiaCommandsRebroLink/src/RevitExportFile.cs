/*
 * Builds and saves a Revit export file by wrapping a RebroLinkForRevit RevitFile. The constructor
 * stamps it with the application version, build and language, and registers every BuiltInCategory
 * name. Callers then add contents and call Save. During a save, progress events from the wrapped
 * file move the application's progress bar.
 */
using System;
using ValleLia.Tools;
using ValleLia.Commands.RebroLink.RevitEnum;

namespace ValleLia.Commands.RebroLink
{
    public class RevitExportFile
    {
        protected RebroLinkForRevit.Documents.RevitFile revitFile;

        /// <summary>
        /// The progress handler is attached here, before any save, so updates raised during Save
        /// reach the bar.
        /// </summary>
        public RevitExportFile(string extractTemporaryFolder)
        {
            //初期化
            revitFile = new RebroLinkForRevit.Documents.RevitFile(extractTemporaryFolder);

            // 更新イベントの登録
            revitFile.UpdateProgress +=
                    new RebroLinkForRevit.Documents.RevitContentsUpdateProgressHandler(OnUpdateProgress);

            //*** version
            string appVersionName = "Rebro" + Application.Info.ProductVersion;
            revitFile.AppVersionName = appVersionName;
            string separatorString = "_";
            revitFile.AppVersionBuild = Application.Info.VersionText + separatorString + Application.Info.Build;
            // There is no default case, so any other language leaves AppLanguage unset.
            switch (Application.SpotPartsTreeDefaultLanguage)
            {
                case SpotPartsTreeLanguage.JP:
                    revitFile.AppLanguage = "Japanese";
                    break;
                case SpotPartsTreeLanguage.CN:
                    revitFile.AppLanguage = "Chinese_Simplified";
                    break;
                case SpotPartsTreeLanguage.EN:
                    revitFile.AppLanguage = "English_USA";
                    break;
            }
            revitFile.GeneratorVersionName = revitFile.AppVersionName;

            //*** BuiltInCategoryを追加
            foreach (BuiltInCategory builtInCategory in Enum.GetValues(typeof(BuiltInCategory)))
            {
                // The whole enum is copied, so the file carries a full id-to-name table, keyed by
                // each value's integer.
                revitFile.SetBuiltInCategory((int)builtInCategory, builtInCategory.ToString());
            }


        }

        public void AddContents(RevitExportContents contents)
        {
            revitFile.AddContents(contents.Contents);
            // KeepAlive keeps this wrapper reachable until the wrapped call has returned.
            GC.KeepAlive(this);
        }

        public void Save(string filename, uint version, string progressMessage)
        {
            // The bar spans 0 to 100, the range OnUpdateProgress writes into.
            Application.ProgressBar.Start(false, progressMessage, 0, 100, 1, 1);
            // The enum cast converts by underlying integer, so the two RevitFileType enums must
            // agree in value.
            revitFile.Save(filename, (RebroLinkForRevit.Documents.RevitFileType)RevitFileType.Rft, version);
            Application.ProgressBar.End();
            GC.KeepAlive(this);
        }
        public void Save(string filename, uint version)
        {
            Save(filename, version, "保存");
        }
        /// <summary>
        /// Revit変換進捗表示
        /// </summary>
        /// <param name="progressPosition">進捗状況の値</param>
        private bool OnUpdateProgress(int progressPosition)
        {
            Application.ProgressBar.Set(progressPosition);
            GC.KeepAlive(this);
            return false;
        }
    }

}
