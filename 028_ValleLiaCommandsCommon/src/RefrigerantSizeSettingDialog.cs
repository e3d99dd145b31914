/*
 * Provides a dialog for editing a RefrigerantSizeSetting through a panel built in code and placed
 * above the import button. The RefrigerantSizeSetting property passes straight through to that
 * panel, so loading replaces the panel's whole object. The import drop-down opens a menu to read
 * or write a user-chosen file, or the drawing default file under the local data folders. The last
 * folder used is remembered in Parameters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Facility
{
    public partial class RefrigerantSizeSettingDialog : Form
    {
        private Command command;
        private RefrigerantSizeSettingPanel panel;

        public RefrigerantSizeSettingDialog(Command command)
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                this.command = command;
                // 
                // panel
                // 
                panel = new RefrigerantSizeSettingPanel();
                // The panel fills the client width down to the top of the import button and is
                // anchored on all sides so it resizes with the dialog. It is built after
                // InitializeComponent so that flatButtonImport.Top is already set.
                panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                panel.Location = new System.Drawing.Point(0, 0);
                panel.Size = new System.Drawing.Size(ClientSize.Width, flatButtonImport.Top);
                panel.TabIndex = 0;
                Controls.Add(panel);
            }
            catch { Dispose(); throw; }
        }

        #region プロパティ

        public RefrigerantSizeSetting RefrigerantSizeSetting
        {
            get { return panel.RefrigerantSizeSetting; }
            set { panel.RefrigerantSizeSetting = value; }
        }

        #endregion

        #region 読込・保存
        private void FlatButtonImport_ButtonClick(object sender, EventArgs e)
        {
            FlatButton button = flatButtonImport;
            // The menu opens directly under the button, at offset (0, button.Height) relative to
            // it.
            settingContextMenuStrip.Show(button, 0, button.Height);
        }

        private void LoadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = Parameters.GetDirectory("RefrigerantSizeSettingDialog.SaveFolder");
            dialog.Filter = "冷媒サイズファイル (*.RebroRefrigerantSizeSetting)|*.RebroRefrigerantSizeSetting";
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            dialog.Title = "冷媒サイズの読み込み";
            // Cancelling returns before anything changes; the remembered folder is updated only
            // after OK.
            if (ModalDialog.Show(dialog) != DialogResult.OK) return;

            Parameters.set_String("RefrigerantSizeSettingDialog.SaveFolder", Path.GetDirectoryName(dialog.FileName));

            // The file is read into a fresh object, and the dialog's setting is replaced only when
            // Load returns true, so a failed read keeps the current values.
            RefrigerantSizeSetting setting = new RefrigerantSizeSetting();
            if (setting.Load(dialog.FileName)) this.RefrigerantSizeSetting = setting;
            else                            MessageBox.ShowError("読み込みに失敗しました。", "ファイルの読み込み");
        }

        private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // An empty setting is refused before any file dialog is shown.
            if (RefrigerantSizeSetting.Count == 0)
            {
                MessageBox.ShowError("保存する冷媒サイズがありません。", "ファイルに保存");
                return;
            }

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.InitialDirectory = Parameters.GetDirectory("RefrigerantSizeSettingDialog.SaveFolder");
            dialog.Filter = "冷媒サイズファイル (*.RebroRefrigerantSizeSetting)|*.RebroRefrigerantSizeSetting";
            dialog.RestoreDirectory = true;
            dialog.DefaultExt = "RebroRefrigerantSizeSetting";
            dialog.FileName = "冷媒サイズ" + DateTime.Today.ToString("yyMMdd");
            // The suggested name is a fixed prefix plus today's date as yyMMdd. It is passed
            // through GetUniqueFileName together with the initial folder and extension.
            dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);
            dialog.Title = "冷媒サイズの保存";
            if (ModalDialog.Show(dialog) != DialogResult.OK) return;

            Parameters.set_String("RefrigerantSizeSettingDialog.SaveFolder", Path.GetDirectoryName(dialog.FileName));

            if (!RefrigerantSizeSetting.Save(dialog.FileName)) MessageBox.ShowError("保存に失敗しました。", "ファイルに保存する");
        }

        private void LoadMasterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.ShowInformationYesNo("冷媒サイズの設定を「図面の初期値」から読み込みます。", "「図面の初期値」から読み込む") == DialogResult.Yes)
            {
                RefrigerantSizeSetting masterRefrigerantSizeSetting = new RefrigerantSizeSetting();
                // The short-circuit tries the local data file first and the default data file only
                // if that load fails. The error appears only when both fail.
                if (masterRefrigerantSizeSetting.Load(Directories.LocalDataFiles + "RefrigerantSizeSetting.dat")
                 || masterRefrigerantSizeSetting.Load(Directories.DefaultLocalDataFiles + "RefrigerantSizeSetting.dat"))
                {
                    this.RefrigerantSizeSetting = masterRefrigerantSizeSetting;
                }
                else
                    MessageBox.ShowError("「図面の初期値」から読み込み中にエラーが発生しました。", "「図面の初期値」から読み込む");
            }
        }

        private void SaveMasterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Saving writes only to LocalDataFiles, which is also the first path the master load
            // tries.
            if (MessageBox.ShowInformationYesNo("冷媒サイズの設定を「図面の初期値」に保存します。", "「図面の初期値」に保存する") == DialogResult.Yes)
                if (!RefrigerantSizeSetting.Save(Directories.LocalDataFiles + "RefrigerantSizeSetting.dat")) MessageBox.ShowError("「図面の初期値」に保存中にエラーが発生しました。", "「図面の初期値」に保存する");
        }

        #endregion
    }
}
