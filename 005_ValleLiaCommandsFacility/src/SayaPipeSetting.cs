/*
 * Shows SayaPipeSettingDialog for the document's settings and saves the result. OnStart does all
 * the work. The dialog is filled from DocumentSettings, and on OK its values are exported into the
 * DocumentSettings entity, which is created when none exists, then committed with
 * FlushUpdateEntities. The command ends as soon as the dialog closes, whatever the result.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 鞘菅要素の延長表示
    /// </summary>
    public class SayaPipeSetting : Command
    {
        /// <summary>
        /// コマンド開始時の処理
        /// </summary>
        /// <param name="cmd">処理中のコマンド</param>
        /// <param name="args">起動時に渡された引数</param>
        /// <param name="selectEntity">選択状態の部材</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The current selection is cleared and the start always succeeds, since this command
            // uses no selected entities.
            selectEntity.Clear();
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// コマンド開始直後の処理
        /// </summary>
        public override void OnStart()
        {
            //現在の値を取得して、ダイアログ生成してそこに渡して、OKでSettings入れる
            SayaPipeSettingDialog sayaSettingDialog = new SayaPipeSettingDialog();
            sayaSettingDialog.ImportSettings(this.DocumentSettings);
            if (ModalDialog.Show(sayaSettingDialog) == DialogResult.OK)
            {
                // Looks up the document's settings entity by type and creates one if the lookup
                // finds none. If creation also yields null, nothing is saved.
                Entities.Drawing.DocumentSettings documentSettings = this.FindEntity(typeof(ValleLia.Entities.Drawing.DocumentSettings)) as ValleLia.Entities.Drawing.DocumentSettings;
                if (documentSettings == null)
                {
                    documentSettings = this.CreateEntity(typeof(DocumentSettings)) as ValleLia.Entities.Drawing.DocumentSettings;
                }
                if (documentSettings != null)
                {
                    SettingsProvider settings = documentSettings.Settings;
                    // ExportSettings writes the dialog values into the provider read from the
                    // entity. The provider is then set back through Settings before the flush
                    // commits it.
                    sayaSettingDialog.ExportSettings(settings);
                    //配列データの保存
                    documentSettings.Settings = settings;
                    this.FlushUpdateEntities();
                }
            }
            // Ends the command whether the dialog returned OK or not.
            this.CommandEnd();
        }
        /// <summary>
        /// コマンド終了時の処理
        /// </summary>
        public override void OnEnd()
        {

        }

        /// <summary>
        ///処理途中でのレイヤーの変更処理
        /// </summary>
        public override void OnModeChanged()
        {

        }

    }
}
