/*
 * Holds the automatic hidden-line options in a local settings dialog: a timeout value, a default
 * on/off flag, and two AutoHiddenLineSettings objects, one for normal drawing and one for around
 * views. ImportSettings fills the controls and creates both objects from LocalSettings keys. The
 * two setting buttons replace an object only when their dialog returns OK. ExportSettings writes
 * everything back under the same keys and flags an around-view redraw when those values changed,
 * so ImportSettings is expected to run before either button or ExportSettings.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing {
    public partial class OptionAutoHiddenLinePanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey {
        //------------------------------------------------------------------------
        #region Private変数の宣言
        private AutoHiddenLineSettings settings = null;
        /// <summary>
        /// Kept apart from settings because ExportSettings compares it with the stored copy to
        /// decide whether around views must be redrawn.
        /// </summary>
        private AutoHiddenLineSettings aroundViewSettings = null;
        #endregion

        //------------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OptionAutoHiddenLinePanel() {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            //---Setup control.-----------------------------------------------------
            Text = "自动断线";
        }
        //------------------------------------------------------------------------
        #region ILocalSettingsObject データの入出力
        /// <summary>
        /// データファイルから、ローカル設定を読み出してコントロールにセットする。
        /// </summary>
        /// <param name="data">ローカル設定データ。</param>
        public virtual void ImportSettings(LocalSettingsData data) {
            // 2.0 and true are passed as the default values for the timeout and the checkbox.
            timeTextBox.ValueDouble = data.LocalSettings.GetDouble("AutoHiddenLine.TimeoutTime", 2.0d);
            autoHiddenCheckBox.Checked = data.LocalSettings.GetBoolean("AutoHiddenLine.Default", true);
            settings = new AutoHiddenLineSettings();
            settings.Load(data.LocalSettings, "AutoHiddenLine.Settings.");
            aroundViewSettings = new AutoHiddenLineSettings();
            // Around-view defaults are applied before Load, so any stored value overrides them;
            // the normal settings get no such step.
            aroundViewSettings.SetDefaultForAroundView();
            aroundViewSettings.Load(data.LocalSettings, "AutoHiddenLine.AroundViewSettings.");
        }
        /// <summary>
        /// コントロールにセットした値を、データファイルに保存する。
        /// </summary>
        /// <param name="data">ローカル設定データ。</param>
        /// <param name="status">変更ステータス</param>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
            data.LocalSettings.SetDouble("AutoHiddenLine.TimeoutTime", timeTextBox.ValueDouble);
            data.LocalSettings.SetBoolean("AutoHiddenLine.Default", autoHiddenCheckBox.Checked);
            settings.Save(data.LocalSettings, "AutoHiddenLine.Settings.");
            // Reads the previously stored around-view values into a scratch object before they are
            // overwritten, so the comparison is against what was saved last time.
            AutoHiddenLineSettings tmpSettings = new AutoHiddenLineSettings();
            tmpSettings.Load(data.LocalSettings, "AutoHiddenLine.AroundViewSettings.");
            // Only sets the flag on a difference and never clears it, so another panel may also
            // have set it.
            if(tmpSettings.IsEqual(aroundViewSettings) == false) {
                status.AroundViewDrawingUpdate = true;
            }
            aroundViewSettings.Save(data.LocalSettings, "AutoHiddenLine.AroundViewSettings.");
        }
        /// <summary>
        /// このパネルの更新
        /// </summary>
        /// <param name="dialog">ローカル設定ダイアログ</param>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog) {

        }
        /// <summary>
        /// パネルで使用されたコマンドの通知受取先です。
        /// </summary>
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) {

        }
        /// <summary>
        /// このパネルで保有するコントロール情報をMoveFocusByEnterKeyManagerクラスへ
        /// 登録するときに呼び出されます。
        /// </summary>
        /// <param name="list">[out] 登録するグループリストへの参照</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {

        }
        #endregion
        //------------------------------------------------------------------------
        #region イベント処理
        private void SettingButton_Click(object sender, EventArgs e) {
            // On OK the object returned by GetSettings replaces the field; on cancel the field is
            // left as it was.
            AutoHiddenLineSettingsDialog dialog = new AutoHiddenLineSettingsDialog();
            dialog.SetSettings(settings, false);
            if(ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK) {
                settings = dialog.GetSettings();
            }
        }
        //--------------------------------------------------------------------------
        private void AroundViewSettingButton_Click(object sender, EventArgs e) {
            AutoHiddenLineSettingsDialog dialog = new AutoHiddenLineSettingsDialog();
            // Same flow as SettingButton_Click, but passes true to mark the around-view settings.
            dialog.SetSettings(aroundViewSettings, true);
            if(ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK) {
                aroundViewSettings = dialog.GetSettings();
            }
        }
        #endregion
    }
}
