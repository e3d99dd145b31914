using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ValleLia
{
    public partial class Application
    {
        /// <summary>
        /// Registers the print pen tables for a print: the pen width set in force in the local
        /// settings, and the pen colours of the set of the same name.
        /// </summary>
        public static void CreatePrintPenSeting(ref PrintPenWidth printPenWidth, ref PrintPenColor printPenColor)
        {
            PrintPenWidths widths = LocalSettingsData.printPenWidths;
            if (widths.Count == 0)
            {
                widths.Reset(Widths);
            }
            printPenWidth = widths.GetCurrentSet();
            printPenColor = LocalSettingsData.printPenColors[printPenWidth.SetName] ?? new PrintPenColor();
        }

        /// <summary>
        /// Hands a mail to the user's mail program: the address, subject and message of the
        /// setting, with the files to attach named in the message.
        /// </summary>
        public static class MailSender
        {
            /// <summary>A new file name in the temporary folder for an attachment of that extension.</summary>
            public static string GetNewAttachmentFileName(string extension)
            {
                return Temporary.CreateFileName(extension);
            }

            public static bool SendImage(IWin32Window owner, MailSenderSetting setting, Image image)
            {
                string fileName = GetNewAttachmentFileName("png");
                image.Save(fileName, ImageFormat.Png);
                return Send(owner, setting, new List<string> { fileName });
            }

            public static bool Send(IWin32Window owner, MailSenderSetting setting, List<string> attachmentFileNames)
            {
                string body = setting.Message ?? string.Empty;
                foreach (string fileName in attachmentFileNames)
                {
                    body += Environment.NewLine + fileName;
                }
                string url = "mailto:" + Uri.EscapeDataString(setting.Address ?? string.Empty)
                    + "?subject=" + Uri.EscapeDataString(setting.Subject ?? string.Empty)
                    + "&body=" + Uri.EscapeDataString(body);
                try
                {
                    Process.Start(url);
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.ShowError(ex.Message);
                    return false;
                }
            }
        }
    }
}
