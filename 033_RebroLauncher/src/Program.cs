using System;
using System.Windows.Forms;

namespace RebroLauncher
{
    /// <summary>
    /// The launcher's start: loads the settings, checks the licence, and where the licence cannot
    /// be had offers the login server dialog, then ends. Nothing runs past a refused check.
    /// </summary>
    static class Program
    {
        // The licence key's default feature; this part names no feature of its own.
        private const int featureID = 0;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Settings settings = new Settings(featureID);
            settings.Load();

            // With the licence held there is nothing for the launcher to ask.
            if (LDKUtility.HasLicense(featureID))
            {
                return;
            }

            // ライセンスが取得できないときはログインサーバーを設定してもらう
            using (LoginServerDialog dialog = new LoginServerDialog(settings))
            {
                dialog.ShowDialog();
            }
        }
    }
}
