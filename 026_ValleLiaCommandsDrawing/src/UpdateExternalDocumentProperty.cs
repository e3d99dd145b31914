using static ValleLia.Application;
using System;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Runs on every save, before a save as or an export, and after the external reference
    /// commands: the properties of the drawing that the document settings name as its property
    /// reference (ExternalDocumentPropertySetting) are read again from that file, and the layouts'
    /// linked texts follow them. A drawing with no such reference is left as it is.
    /// </summary>
    public class UpdateExternalDocumentProperty : Command
    {
        public UpdateExternalDocumentProperty()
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
            // The referenced file may have changed since it was last read, so it is read again
            // whatever its status says.
            if (LoadExternalDocumentProperty(true))
            {
                // The command's end takes back what is not flushed.
                FlushUpdateEntities();
            }
            CommandEnd();
            GC.KeepAlive(this);
        }
    }
}
