using System.Linq;
using System.Windows.Forms;
using ValleLia.Forms;
using Xunit;

namespace ValleLia.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// Main.BIMcloudLogin keeps the server, account and password given in its dialog and signs in
        /// with them; the BIMcloud service refuses here, and the command ends with the code's message.
        /// </summary>
        [Fact]
        public void TheBIMcloudSignInKeepsItsSettingsAndEndsWithTheRefusal()
        {
            TheProgram.NewDrawing();
            string message;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    BIMcloudLoginDialog dialog = System.Windows.Forms.Application.OpenForms.OfType<BIMcloudLoginDialog>().FirstOrDefault();
                    if (dialog == null)
                        return;
                    dialog.Server = "http://127.0.0.1:9/";
                    dialog.Account = "user";
                    dialog.Password = "password";
                    dialog.DialogResult = DialogResult.OK;
                };
                timer.Start();
                message = TheProgram.CloseMessageBoxes(() => TheProgram.MainForm.OnCommand("Main.BIMcloudLogin"));
            }

            Assert.Equal("http://127.0.0.1:9/", Application.Parameters.GetString("BIMcloud.Server", ""));
            Assert.Equal("user", Application.Parameters.GetString("BIMcloud.Account", ""));
            Assert.Equal("BIMcloudの接続に失敗しました。BIMcloudログイン設定を行ってください。\n", message);
        }
    }
}
