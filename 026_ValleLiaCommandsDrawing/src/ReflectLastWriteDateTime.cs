using static ValleLia.Application;
using System;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Runs after the program writes the drawing to its file (save, save as, worksharing save):
    /// the file's last write time is kept in the drawing's document settings
    /// (DocumentSettings.LastFileWriteDateTime, which the linked texts of
    /// DocumentSystemInfo.LastFileWriteDateTime show).
    /// </summary>
    public class ReflectLastWriteDateTime : Command
    {
        public ReflectLastWriteDateTime()
            : base()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The program runs it by id; no selection is handed on.
            if (selectEntity != null)
            {
                selectEntity.Clear();
            }
            return true;
        }

        public override void OnStart()
        {
            UpdateLastFileWriteDateTime();
            // The command's end takes back what is not flushed.
            FlushUpdateEntities();
            CommandEnd();
            GC.KeepAlive(this);
        }
    }
}
