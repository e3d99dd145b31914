using System;
using System.Windows.Forms;

namespace RebroUp
{
    static class Program
    {
        /// <summary>
        /// The arguments are UpdateDialog's (see its constructor); args[8] is the update server's address.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            UpdateDialog dialog = new UpdateDialog(args);
            if (dialog.IsNeedShowDialog())
            {
                Application.Run(dialog);
            }
        }
    }
}
