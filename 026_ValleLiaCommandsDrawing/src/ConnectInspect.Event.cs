/*
 * Wires up the panel events. A panel change decides whether Start is enabled and refreshes the
 * prompt. Start runs the inspection and ends the command. The two setting buttons open the
 * excluded-purpose and excluded-pair dialogs, and these save only on OK.
 */
using static ValleLia.Application;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 端部チェッククラス
    /// </summary>
    public partial class ConnectInspect
    {
        /// <summary>メインパネルのイベント</summary>
        private void PanelChanged(object sender, EventArgs e)
        {
            if (panel.IsSelectEntities)
            {
                // In selection mode Start needs at least one selected element: TotalCount 0
                // disables it, and 1 or more enables it.
                bool enabled = (selectEntity.TotalCount >= 1);
                this.panel.StartButtonEnabled = enabled;
            }
            else
            {
                // The whole-drawing and current-view scans never read the selection, so it is
                // dropped and Start is always allowed.
                selectEntity.Clear();
                this.panel.StartButtonEnabled = true;
            }
            SetOperationMessage();
        }

        /// <summary>メインパネルのイベント</summary>
        private void StartButtonClicked(object sender, EventArgs e)
        {
            Inspect();
            this.CommandEnd();
        }

        /// <summary>許可設定パネルのイベント</summary>
        private void PurposeSettingButtonClicked(object sender, EventArgs e)
        {
            if (excludePurposes == null) LoadExcludePurposes();

            var dialog = new ConnectInspectPurposeSettingDialog();

            dialog.SetExcludePurposes(excludePurposes);

            if (ModalDialog.Show(dialog, "Cmd.Drawing.ConnectInspectPurposeSettingDialog.") != DialogResult.OK)
            {
                return;
            }

            // Only an OK result replaces the set, which is then written to both settings stores.
            excludePurposes = dialog.GetExcludePurposes();
            SaveExcludePurposes();
        }

        /// <summary>許可設定パネルのイベント</summary>
        private void ExcludeSettingButtonClicked(object sender, EventArgs e)
        {
            ShowExcludeEntityDialog();
        }
    }
}
