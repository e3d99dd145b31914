using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Math;
using System;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Runs on every drawing the program opens (and on each referenced drawing it loads): a drawing
    /// saved by an older version is brought up to date by the conversion steps of each version
    /// (Command.ConvertForDatabaseConvert), and the user is told so. A drawing of this version is
    /// left as it is.
    /// </summary>
    public class DatabaseConvert : Command
    {
        public DatabaseConvert()
            : base()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // A batch or external run hands no selection in.
            if (selectEntity != null)
            {
                selectEntity.Clear();
            }
            return true;
        }

        public override void OnStart()
        {
            uint version = StringConvert.GetVersion(Settings.get_String("Application.Version"));
            // The same test as DatabaseFile.IsLowerVersionFile: the build byte of this version
            // does not count.
            uint myVersion = Application.Info.Version & 0xFFFFFF00;
            if (version < myVersion)
            {
                // A batch run (the referenced drawing loaded by the open) and an external run (a
                // referenced drawing converted for its document) are only viewed; an open by the
                // user is a normal open.
                DatabaseConvertOpenMode openMode = DatabaseConvertOpenMode.Normal;
                if (IsBatchRun)
                {
                    openMode = DatabaseConvertOpenMode.Batch;
                }
                else if (IsExternalRun)
                {
                    openMode = DatabaseConvertOpenMode.Viewer;
                }
                string language = DatabaseFile.GetLanguage(Settings);
                string convertMessage = "";
                string convertMessage3 = "";
                string convertMessage4 = "";
                ConvertForDatabaseConvert(version, openMode, language, ref convertMessage, ref convertMessage3, ref convertMessage4);

                if (openMode == DatabaseConvertOpenMode.Normal)
                {
                    // The drawing now differs from its file.
                    SetDirty(true, false);
                    FlushUpdateEntities();
                    string text = string.Format(LanguageText.DatabaseConvert.Format01, DocumentName);
                    foreach (string message in new string[] { convertMessage, convertMessage3, convertMessage4 })
                    {
                        if (!string.IsNullOrEmpty(message))
                        {
                            text += "\n\n" + message;
                        }
                    }
                    Application.MessageBox.ShowInformation(text, Name);
                }
            }
            CommandEnd();
            GC.KeepAlive(this);
        }
    }
}
