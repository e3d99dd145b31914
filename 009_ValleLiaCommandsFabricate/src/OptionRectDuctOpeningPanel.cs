/*
 * Moves the three numeric offsets for rectangular duct openings (one for width, one for height,
 * one for circular openings) between the panel's ValueBoxes and stored settings, passing 2.5 as
 * the default on every read. Two pairs of methods do this. ImportSettings and ExportSettings go
 * through the DatabaseSettings of the local settings data. ImportDatabaseSettings and
 * ExportDatabaseSettings use a SettingsProvider directly. Both pairs use the same three
 * "FabricateDuctOpeningSettings.*" keys, so a value saved by one path is what the other path reads
 * back. UpdatePanel and OnActionMessage have empty bodies, so the panel reacts to no dialog
 * refresh or action message.
 */
using System.Data;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// 設定ダイアログの角ダクト用「加工・開口設定」のオプションパネル
	/// </summary>
	public partial class OptionRectDuctOpeningPanel : UserControl, ILocalSettingsPanel, IDrawingExpressionPanel
	{
		#region constructor ----------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OptionRectDuctOpeningPanel()
        {
            // デザイナのコード
            InitializeComponent();

            // フォント設定
            DpiHelper.SetupDefaultFont(this);
        }
        #endregion

        #region Implementation of ILocalSettingsPanel -----------------

        /// <summary>
		/// ローカル設定からパネル上のコントロールへの値のインポート
		/// </summary>
		/// <param name="data"></param>
		public virtual void ImportSettings(LocalSettingsData data)
		{
            // Each box is filled from its own key, and 2.5 is passed as the default. The width and
            // height keys are separate, so the two rectangular offsets can differ, for example 2.5
            // for width and 4.0 for height.
            rectOpeningOffsetWTextBox.ValueDouble = data.DatabaseSettings.GetDouble("FabricateDuctOpeningSettings.RectOpeningOffsetW", 2.5);
            rectOpeningOffsetHTextBox.ValueDouble = data.DatabaseSettings.GetDouble("FabricateDuctOpeningSettings.RectOpeningOffsetH", 2.5);
            circleOpeningOffsetTextBox.ValueDouble = data.DatabaseSettings.GetDouble("FabricateDuctOpeningSettings.CircleOpeningOffset", 2.5);
        }

		/// <summary>
		/// パネル上のコントロールからローカル設定へ値のエクスポート
		/// </summary>
		/// <param name="data"></param>
	    /// <param name="status"></param>
	    public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
            // Writes the current ValueDouble of each box back under the same keys that
            // ImportSettings reads, so an import followed by an export with no edits keeps the
            // three stored values.
            data.DatabaseSettings.set_Double("FabricateDuctOpeningSettings.RectOpeningOffsetW", rectOpeningOffsetWTextBox.ValueDouble);
            data.DatabaseSettings.set_Double("FabricateDuctOpeningSettings.RectOpeningOffsetH", rectOpeningOffsetHTextBox.ValueDouble);
            data.DatabaseSettings.set_Double("FabricateDuctOpeningSettings.CircleOpeningOffset", circleOpeningOffsetTextBox.ValueDouble);
		}

		/// <summary>
		/// オプションパネルの更新
		/// </summary>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		/// <summary>
		/// オプションパネルのイベント処理
		/// </summary>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
		#endregion

		#region Implementation of IDrawingExpressionPanel -----------------

		/// <summary>
		/// 図面設定からパネル上のコントロールへの値のインポート
		/// </summary>
		/// <param name="data"></param>
		public virtual void ImportDatabaseSettings(SettingsProvider data)
		{
            // Mirrors ImportSettings, but reads straight from the SettingsProvider instead of
            // going through LocalSettingsData.DatabaseSettings. The keys and the 2.5 default are
            // the same.
            rectOpeningOffsetWTextBox.ValueDouble = data.GetDouble("FabricateDuctOpeningSettings.RectOpeningOffsetW", 2.5);
            rectOpeningOffsetHTextBox.ValueDouble = data.GetDouble("FabricateDuctOpeningSettings.RectOpeningOffsetH", 2.5);
            circleOpeningOffsetTextBox.ValueDouble = data.GetDouble("FabricateDuctOpeningSettings.CircleOpeningOffset", 2.5);
		}

		/// <summary>
		/// パネル上のコントロールから図面設定へ値のエクスポート
		/// </summary>
		/// <param name="data"></param>
		/// <param name="drawingUpdateFlag"></param>
		public virtual void ExportDatabaseSettings(SettingsProvider data, ref bool drawingUpdateFlag)
		{
            data.set_Double("FabricateDuctOpeningSettings.RectOpeningOffsetW", rectOpeningOffsetWTextBox.ValueDouble);
            data.set_Double("FabricateDuctOpeningSettings.RectOpeningOffsetH", rectOpeningOffsetHTextBox.ValueDouble);
            data.set_Double("FabricateDuctOpeningSettings.CircleOpeningOffset", circleOpeningOffsetTextBox.ValueDouble);
		}
		#endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is set to null in its declaration and InitializeComponent
            // never assigns it, so the null check is what keeps this from dereferencing null. The
            // container is touched only when disposing is true.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
