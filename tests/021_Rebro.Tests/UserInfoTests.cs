using System.IO;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Tests
{
    public class UserInfoTests
    {
        /// <summary>
        /// OK with the display name (the required item the markers carry) left empty says so
        /// (LanguageText2's UserInfoDialog.Error01) and keeps the dialog open.
        /// </summary>
        [Fact]
        public void OkWithTheDisplayNameEmptyShowsTheErrorAndKeepsTheDialogOpen()
        {
            using (UserInfoDialog dialog = new UserInfoDialog(new UserInfo()))
            {
                dialog.Show();
                string message = TheProgram.CloseMessageBoxes(() => ((Button)dialog.AcceptButton).PerformClick());

                Assert.Equal("ユーザー情報にある必須の項目を入力してください。\n", message);
                Assert.True(dialog.Visible);
                Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
            }
        }

        /// <summary>
        /// The display name entered in Main.UserInfo's dialog is saved with OK to the user's settings
        /// folder, and the start reads it again.
        /// </summary>
        [Fact]
        public void TheDisplayNameSavedWithOkIsThereAfterTheStart()
        {
            TheProgram.NewDrawing();
            string path = Application.Directories.LocalDataFiles + Program.UserInfoFileName;
            byte[] before = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                using (Timer timer = new Timer { Interval = 100 })
                {
                    timer.Tick += (s, e) =>
                    {
                        UserInfoDialog dialog = System.Windows.Forms.Application.OpenForms.OfType<UserInfoDialog>().FirstOrDefault();
                        if (dialog == null)
                            return;
                        dialog.Controls[0].Controls.OfType<TextBox>().First().Text = "設備 太郎";
                        ((Button)dialog.AcceptButton).PerformClick();
                    };
                    timer.Start();
                    TheProgram.MainForm.OnCommand("Main.UserInfo");
                }
                Application.UserInfo.CommandDispName = "";

                Program.Initialize();

                Assert.Equal("設備 太郎", Application.UserInfo.CommandDispName);
            }
            finally
            {
                if (before != null)
                    File.WriteAllBytes(path, before);
                else
                    File.Delete(path);
            }
        }
    }
}
