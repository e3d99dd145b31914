/*
 * Panel for the symbol list's text format, wrapping one format-setting control and exposing its
 * format, font name and size. AcquireParameters loads the format from the Parameters store under a
 * fixed key prefix. If that load fails, it falls back to a default format from the shared
 * Settings. UpdateParameters saves the format back to Parameters. An Angle value is kept alongside
 * but stored in Settings, and clicks on the control's spuit button are forwarded through
 * TextSettingSpuitClicked.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 記号一覧化 文字パレットのサマリの説明です。
    /// </summary>
    public class DesignSymbolListCreateTextFormatPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        #region フィールド

        private TextFormatSettingButton textFormatSettingControls;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// A public field that this class reads and writes only in AcquireParameters and
        /// UpdateParameters, using Settings rather than Parameters.
        /// </summary>
        public double Angle = 0;

        #endregion
        #region コンストラクタ

        public DesignSymbolListCreateTextFormatPanel()
        {
            try
            {
                //
                // Windows フォーム デザイナ サポートに必要です。
                //

                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                this.Text = "Format of text";
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
		    if( disposing )
		    {
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSymbolListCreateTextFormatPanel));
            this.textFormatSettingControls = new ValleLia.Forms.Controls.TextFormatSettingButton();
            this.SuspendLayout();
            // 
            // textFormatSettingControls
            // 
            resources.ApplyResources(this.textFormatSettingControls, "textFormatSettingControls");
            this.textFormatSettingControls.ArchiBalloonATypeName = null;
            this.textFormatSettingControls.ArchiBalloonTypeName = "Plane";
            this.textFormatSettingControls.ArchiBalloonXTypeName = "Plane";
            this.textFormatSettingControls.ArchiBalloonYTypeName = "Plane";
            this.textFormatSettingControls.EnabledBackground = false;
            this.textFormatSettingControls.EnabledSpuitButton = true;
            this.textFormatSettingControls.EnabledStandardScale = false;
            this.textFormatSettingControls.Name = "textFormatSettingControls";
            this.textFormatSettingControls.VisibleHMargin = false;
            this.textFormatSettingControls.VisibleVMargin = false;
            this.textFormatSettingControls.TextFormatSpuitButtonClick += new System.EventHandler(this.TextFormatSettingControls_TextFormatSpuitButtonClick);
            // 
            // DesignSymbolListCreateTextFormatPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textFormatSettingControls);
            this.Name = "DesignSymbolListCreateTextFormatPanel";
            this.ResumeLayout(false);

		}
		#endregion

        #endregion
        #region プロパティ
        public event System.EventHandler TextSettingSpuitClicked;
        /// <summary>
        /// テキストの書式設定
        /// </summary>
        public TextFormatSetting Format
        {
            // The getter returns Clone of the control's format. A caller that changes the result,
            // as UpdateParameters does with FormatName, has to assign it back for the change to
            // reach the control.
            get { return this.textFormatSettingControls.TextFormat.Clone(); }
            set { this.textFormatSettingControls.TextFormat = value; }
        }
        /// <summary>
        /// フォント名
        /// </summary>
        public string FamilyName { get { return this.textFormatSettingControls.FontComboBox.FamilyName; } }
        /// <summary>
        /// grawingSizeのサイズ
        /// </summary>
        public double TextSize { get { return this.textFormatSettingControls.SizeComboBox.ValueDouble; } }
        /// <summary>
        /// 文字の設定スポイトボタンが下がっているかどうか.
        /// </summary>
        public bool TextSettingSpuitChecked
        {
            // Write-only: lets the owner push the spuit button's pressed state into the control.
            set
            {
                this.textFormatSettingControls.FontSpuitButton.Checked = value;
            }
        }

        #endregion

        #region ICommandChildPanel メンバ

        public virtual void AcquireParameters()
        {
            //記号一覧のテキスト書式を読み込み
            TextFormatSetting format = new TextFormatSetting();
            string keyPrefix = "Cmd.TextCreatePanelFormat.ArticleMarkList.";
            // When Load reports failure for this prefix, the format comes from the shared Settings
            // instead. The index stored under the RouteInfomation key, default 0, picks the
            // prefix; for example, index 2 gives "Default.TextFormatSettings.2.".
            if (!format.Load(keyPrefix, Parameters))
            {
                //Parametersから取得できないなら共通設定排線を使用する
                int i = Settings.GetInt32("Default.TextFormatSettings.Index." + "RouteInfomation", 0);
                format.Load("Default.TextFormatSettings." + i.ToString() + ".", Settings);
            }
            this.Format = format;

            //次回呼び出し用角度情報
            this.Angle = Settings.GetDouble(keyPrefix + "Angle", 0d);
        }

        public virtual void UpdateParameters()
        {
            //記号一覧のテキスト書式の更新をParameterへ保存
            TextFormatSetting format = this.Format;
            // A custom format has its FormatName emptied before saving. This edits the clone
            // returned by the getter, not the control's own format.
            if (format.Custom == true)
            {
                format.FormatName = "";
            }
            string keyPrefix = "Cmd.TextCreatePanelFormat.ArticleMarkList.";
            // Saved under the same prefix that AcquireParameters loads from, so the next load
            // finds it.
            format.Save(keyPrefix, Parameters);

            //次回呼び出し用角度情報
            Settings.set_Double(keyPrefix + "Angle", this.Angle);
        }

        #endregion

        private void TextFormatSettingControls_TextFormatSpuitButtonClick(object sender, System.EventArgs e)
        {
            // Forwarded only when a handler is attached, keeping the control as sender.
            if (this.TextSettingSpuitClicked != null)
            {
                this.TextSettingSpuitClicked(sender, e);
            }
        }
    }
}
