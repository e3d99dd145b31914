/*
 * Builds a settings panel that hosts seven processing-database editor panels, one per tab, all
 * sharing the single PartsSheets instance created in the constructor. A language combo box is
 * hidden when the language pack is disabled or offers exactly one language. Its selection is
 * written to Application.SpotPartsTreeLanguage and pushed to every sub-panel. Import and export of
 * local settings fan out to each sub-panel's own section of LocalSettingsData, while the
 * multi-select checkbox state is kept in Application.Parameters instead. The check-off button and
 * the multi-select checkbox likewise broadcast to all seven panels.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Forms;
using System.Collections.Generic;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 加工DB設定画面
	/// </summary>
    public class OptionFablicateDBPanel : UserControl ,ILocalSettingsPanel
    {
        #region //フィールド定義

        private System.Windows.Forms.CheckBox checkBoxMul;
        private System.Windows.Forms.Button buttonCheckOff;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageWeld;
        private System.Windows.Forms.TabPage tabPageFlare;
        private System.Windows.Forms.TabPage tabPageGrooving;
        private System.Windows.Forms.TabPage tabPageExpansion;
        private System.Windows.Forms.TabPage tabPageClincher;
        private System.Windows.Forms.TabPage tabPageBend;
        private System.Windows.Forms.TabPage tabPageBurring;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline languageComboBox;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Passed to every sub-panel created in the constructor, so all tabs read and edit the same
        /// sheet object.
        /// </summary>
        private PartsSheets sheets; //!< 加工DB

        private OptionWeldDBPanel weldPanel;//!< 溶接DB設定
        private OptionDBPanel flarePanel; //!< フレア溶接DB設定
        private OptionDBPanel groovingPanel; //!< ミゾ掘りDB設定
        private OptionDBPanel expansionPanel; //!< エクスパンションDB設定
        private OptionDBPanel clincherPanel; //!< クリンチャーDB設定
        private OptionBurringDBPanel burringPanel; //!< バリ代DB設定
        private OptionDBPanel bendPanel; //!< 板金DB設定
        /// <summary>
        /// True only while the constructor fills the language combo box; it stops
        /// LanguageComboBox_SelectedIndexChanged from calling SetDBpanelLanguage before the
        /// sub-panels exist.
        /// </summary>
        private bool init;                  //!< 初期化フラグ
        /// <summary>
        /// Tracks whether the tab control is currently shifted down to make room for the combo box,
        /// so DisplayLanguageComboBox moves it only when visibility actually changes.
        /// </summary>
        private bool isVisibleLanguage; //!言語表示
       #endregion

        #region //コンストラクタ /デストラクタ
        public OptionFablicateDBPanel()
        {
            InitializeComponent();

            //デフォルトフォント設定
            Application.DpiHelper.SetupDefaultFont(this);

            // パネルの名称
            Text = "加工DB";
 
            // 加工シートオブジェクト生成
            sheets = new PartsSheets();
            //言語設定
            init = true;
            // Starting hidden means the first DisplayLanguageComboBox call that shows the combo
            // box shifts the tab control down exactly once.
            isVisibleLanguage = false;
            // Setting SelectedIndex inside this call fires the change handler while every
            // sub-panel field is still null, which is why init is true around it.
            DisplayLanguageComboBox();      //言語設定
            init = false;
            //溶接パネル作成
            weldPanel = new OptionWeldDBPanel(sheets, LanguageType);
            // The LanguageType passed to each sub-panel comes from the combo box filled just
            // above, so the language setup must precede panel creation.
            weldPanel.Dock = DockStyle.Fill;
            tabPageWeld.Controls.Add(weldPanel);

            //フレア溶接パネル作成
            flarePanel = new OptionDBPanel(sheets, SpotPartsTree.FablicateDbFlags.Flare,LanguageType);
            // The same OptionDBPanel class serves flare, grooving, expansion, clincher and bend,
            // distinguished only by the FablicateDbFlags value passed in.
            flarePanel.Dock = DockStyle.Fill;
            tabPageFlare.Controls.Add(flarePanel);

            //ミゾ掘りパネル
            groovingPanel = new OptionDBPanel(sheets, SpotPartsTree.FablicateDbFlags.Grooving,LanguageType);
            groovingPanel.Dock = DockStyle.Fill;
            tabPageGrooving.Controls.Add(groovingPanel);

            //エクスパンションパネル作成
            expansionPanel = new OptionDBPanel(sheets, SpotPartsTree.FablicateDbFlags.Expansion,LanguageType);
            expansionPanel.Dock = DockStyle.Fill;
            tabPageExpansion.Controls.Add(expansionPanel);

            //クリンチャーパネル作成
            clincherPanel = new OptionDBPanel(sheets, SpotPartsTree.FablicateDbFlags.Clincher, LanguageType);
            clincherPanel.Dock = DockStyle.Fill;
            tabPageClincher.Controls.Add(clincherPanel);

            //バリ代DBパネル作成
            burringPanel = new OptionBurringDBPanel(sheets, LanguageType);
            burringPanel.Dock = DockStyle.Fill;
            tabPageBurring.Controls.Add(burringPanel);

            //板金パネル作成
            bendPanel = new OptionDBPanel(sheets, SpotPartsTree.FablicateDbFlags.Bend,LanguageType);
            bendPanel.Dock = DockStyle.Fill;
            tabPageBend.Controls.Add(bendPanel);

        }

        #endregion

        #region //破棄処理

        /// <summary>
        /// Releases the designer container; the sub-panels, being children of the tab pages, are
        /// disposed by the base Control through the control tree.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing ) 
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		#endregion

		#region Windows フォーム デザイナて生成されたコード 

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFablicateDBPanel));
			this.checkBoxMul = new System.Windows.Forms.CheckBox();
			this.buttonCheckOff = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageWeld = new System.Windows.Forms.TabPage();
			this.tabPageFlare = new System.Windows.Forms.TabPage();
			this.tabPageGrooving = new System.Windows.Forms.TabPage();
			this.tabPageExpansion = new System.Windows.Forms.TabPage();
			this.tabPageClincher = new System.Windows.Forms.TabPage();
			this.tabPageBend = new System.Windows.Forms.TabPage();
			this.tabPageBurring = new System.Windows.Forms.TabPage();
			this.languageComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.tabControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// checkBoxMul
			// 
			resources.ApplyResources(this.checkBoxMul, "checkBoxMul");
			this.checkBoxMul.Name = "checkBoxMul";
			this.checkBoxMul.UseVisualStyleBackColor = true;
			this.checkBoxMul.CheckedChanged += new System.EventHandler(this.checkBoxMul_CheckedChanged);
			// 
			// buttonCheckOff
			// 
			resources.ApplyResources(this.buttonCheckOff, "buttonCheckOff");
			this.buttonCheckOff.Name = "buttonCheckOff";
			this.buttonCheckOff.UseVisualStyleBackColor = true;
			this.buttonCheckOff.Click += new System.EventHandler(this.buttonCheckOff_Click);
			// 
			// tabControl
			// 
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Controls.Add(this.tabPageWeld);
			this.tabControl.Controls.Add(this.tabPageFlare);
			this.tabControl.Controls.Add(this.tabPageGrooving);
			this.tabControl.Controls.Add(this.tabPageExpansion);
			this.tabControl.Controls.Add(this.tabPageClincher);
			this.tabControl.Controls.Add(this.tabPageBend);
			this.tabControl.Controls.Add(this.tabPageBurring);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			// 
			// tabPageWeld
			// 
			resources.ApplyResources(this.tabPageWeld, "tabPageWeld");
			this.tabPageWeld.Name = "tabPageWeld";
			this.tabPageWeld.UseVisualStyleBackColor = true;
			// 
			// tabPageFlare
			// 
			resources.ApplyResources(this.tabPageFlare, "tabPageFlare");
			this.tabPageFlare.Name = "tabPageFlare";
			this.tabPageFlare.UseVisualStyleBackColor = true;
			// 
			// tabPageGrooving
			// 
			resources.ApplyResources(this.tabPageGrooving, "tabPageGrooving");
			this.tabPageGrooving.Name = "tabPageGrooving";
			this.tabPageGrooving.UseVisualStyleBackColor = true;
			// 
			// tabPageExpansion
			// 
			resources.ApplyResources(this.tabPageExpansion, "tabPageExpansion");
			this.tabPageExpansion.Name = "tabPageExpansion";
			this.tabPageExpansion.UseVisualStyleBackColor = true;
			// 
			// tabPageClincher
			// 
			resources.ApplyResources(this.tabPageClincher, "tabPageClincher");
			this.tabPageClincher.Name = "tabPageClincher";
			this.tabPageClincher.UseVisualStyleBackColor = true;
			// 
			// tabPageBend
			// 
			resources.ApplyResources(this.tabPageBend, "tabPageBend");
			this.tabPageBend.Name = "tabPageBend";
			this.tabPageBend.UseVisualStyleBackColor = true;
			// 
			// tabPageBurring
			// 
			resources.ApplyResources(this.tabPageBurring, "tabPageBurring");
			this.tabPageBurring.Name = "tabPageBurring";
			this.tabPageBurring.UseVisualStyleBackColor = true;
			// 
			// languageComboBox
			// 
			resources.ApplyResources(this.languageComboBox, "languageComboBox");
			this.languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.languageComboBox.Name = "languageComboBox";
			this.languageComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_SelectedIndexChanged);
			// 
			// OptionFablicateDBPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.languageComboBox);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.checkBoxMul);
			this.Controls.Add(this.buttonCheckOff);
			this.Name = "OptionFablicateDBPanel";
			this.tabControl.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

        #region //プロパティ
        /// <summary>
		/// 言語タイプ
		/// </summary>
		public SpotPartsTreeLanguage LanguageType
		{
			// Reads the combo box only while it is visible and has a selection; any value other
			// than CN or EN maps to JP. With the combo hidden or unselected, the application's
			// default language is returned, not Application.SpotPartsTreeLanguage.
			get
			{
				if( isVisibleLanguage && languageComboBox.SelectedIndex >= 0 )
				{
					if ( languageComboBox.Value == "CN" )
					{
						return SpotPartsTreeLanguage.CN ;
					}
					else
						if ( languageComboBox.Value == "EN" )
					{
						return SpotPartsTreeLanguage.EN ;
					}
					else
					{
						return SpotPartsTreeLanguage.JP ;
					}
				}
				else
				{
					return Application.SpotPartsTreeDefaultLanguage	;
				}
			}
			// Does nothing when the combo already shows the value. Otherwise it selects the first
			// item whose Value equals the enum name and records that language in the application.
			// Changing SelectedIndex also raises LanguageComboBox_SelectedIndexChanged.
			set
			{
				if( languageComboBox.Value != value.ToString() )
				{
					for(int i = 0; i < languageComboBox.Items.Count;i++)
					{
						ValueListItem v = languageComboBox.Items[i] as ValueListItem ;
						if ( v != null )
						{
							if ( v.Value == value.ToString() )
							{
								if(i > -1)
								{
									languageComboBox.SelectedIndex = i ;
									Application.SpotPartsTreeLanguage = value ;
									return ;
								}
							}
						}
					}
					// Fallback, e.g. value EN while only JP and CN are listed: item 0 is selected
					// and the application language reverts to the default.
					languageComboBox.SelectedIndex = 0 ;
					Application.SpotPartsTreeLanguage = Application.SpotPartsTreeDefaultLanguage ;
				}
			}
		}

			#endregion

        #region //ILocalSettingsPanelインターフェース実装
        /// <summary>
        /// 設定インポート
        /// </summary>
        /// <param name="data">データ</param>
        /// <remarks>この関数を継承したクラスで、ローカル設定からデータを取り込みます</remarks>
        public virtual void ImportSettings( LocalSettingsData data )
        {
            // オプション情報の取得
            string key ;
            // The same key is written by ExportSettings; this flag lives in Application.Parameters
            // rather than in the LocalSettingsData passed in, and defaults to unchecked.
            key = "OptionPanel.Drawing.OptionFablicateDBPanel.SelectMulti" ;
            // Assigning Checked raises checkBoxMul_CheckedChanged when the value changes, which
            // pushes MultiSelect into every sub-panel.
            checkBoxMul.Checked = Application.Parameters.GetBoolean(key,false);

            // Each sub-panel reads only its own section of the data.
            weldPanel.ImportSettings(data.WeldDBSettings);
            flarePanel.ImportSettings(data.FlareDBSettings);
            groovingPanel.ImportSettings(data.GroovingDBSettings);
            expansionPanel.ImportSettings(data.ExpansionDBSettings);
            clincherPanel.ImportSettings(data.ClincherDBSettings);
            burringPanel.ImportSettings(data.BurringDBSettings);
            bendPanel.ImportSettings(data.BendDBSettings);
		}

        /// <summary>
        /// 設定エクスポート
        /// </summary>
        /// <param name="data">データ</param>
        /// <param name="status">ローカル設定状態</param>
        /// <remarks>この関数を継承したクラスで、ローカル設定にデータを書き込みます</remarks>
        public virtual void ExportSettings( LocalSettingsData data , LocalSettingsStatus status )
        {
            string key ;
            key = "OptionPanel.Drawing.OptionFablicateDBPanel.SelectMulti" ;
            // Mirrors the key read in ImportSettings.
            Application.Parameters.set_Boolean(key , checkBoxMul.Checked) ;

            weldPanel.ExportSettings(data.WeldDBSettings);
            flarePanel.ExportSettings(data.FlareDBSettings);
            groovingPanel.ExportSettings(data.GroovingDBSettings);
            expansionPanel.ExportSettings(data.ExpansionDBSettings);
            clincherPanel.ExportSettings(data.ClincherDBSettings);
            burringPanel.ExportSettings(data.BurringDBSettings);
            bendPanel.ExportSettings(data.BendDBSettings);

            // ローカル設定状態の更新
            status.ExportFablicateDBSettings = true ;
        }

        /// <summary>
        /// パネル更新
        /// </summary>
        /// <param name="dialog">設定ダイアログ</param>
        /// <remarks>この関数を継承したクラスで、ダイアログ表示中のパネル内容を更新する場合に記述して下さい</remarks>
        public virtual void UpdatePanel( ILocalSettingsDialog dialog )
        {
			// This local shadows the init field, so the change handler fired during
			// DisplayLanguageComboBox still refreshes the sub-panels.
			bool init = false;
            // Captured before the combo is rebuilt, because the change handler raised by
            // rebuilding can overwrite Application.SpotPartsTreeLanguage with the combo's
            // language.
            SpotPartsTreeLanguage language = Application.SpotPartsTreeLanguage ;

            // A mismatch means the application language differs from what this panel currently
            // shows.
            if ( LanguageType != language )
			{
				init = true;
			}
            DisplayLanguageComboBox();
			if(init == true)
			{
                // Reapplies the captured language to the rebuilt combo box, then pushes it to
                // every sub-panel.
                LanguageType = language;
                SetDBpanelLanguage();
			}
		}

        /// <summary>
        /// ユーザー対話
        /// </summary>
        /// <param name="args">引数</param>
        /// <remarks>ダイアログのイベント操作を検出したい場合は、この関数を継承して処理を実装して下さい</remarks>
        public virtual void OnActionMessage( LocalSettingsPanelActionMessageArgs args )
        {

        }

        #endregion


		#region //言語切り替え関連
		/// <summary>
		/// 言語コンボの表示
		/// </summary>
		public void DisplayLanguageComboBox()
		{
			ValueList vl;
            string fkey = "LaunguageType";

            // The value list named LaunguageType supplies the selectable items; the combo can be
            // shown only if that list exists and the language pack is enabled.
            vl = Application.ValueLists[fkey];
			if(Application.SpotPartsTreeLanguagePack.Enabled == true && vl != null)
			{
                // Names of the languages enabled in the pack, compared as strings to each list
                // item's Value.
                List<string> inacLanguage = new List<string>();

                //文書言語パック取得
                foreach (SpotPartsTreeLanguage language in Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack())
                {
                    inacLanguage.Add(language.ToString());
                }
				//言語が1つだけの時、言語コンボボックス非表示
				if(inacLanguage.Count == 1)
				{
					if(isVisibleLanguage == true)
					{
						// Undoes the downward shift made when the combo was shown: the tab control
						// moves up and grows by the combo height.
						tabControl.Location = new System.Drawing.Point( tabControl.Location.X,tabControl.Location.Y - (languageComboBox.Height));
						tabControl.Size = new System.Drawing.Size( tabControl.Size.Width,tabControl.Size.Height + (languageComboBox.Height));
					}
					isVisibleLanguage = false ;
					languageComboBox.Visible = false ;
				}
				else
				{
					// Shifting only on a hidden-to-visible transition keeps repeated calls from
					// moving the tab control further each time.
					if(isVisibleLanguage == false)
					{
						isVisibleLanguage = true ;
						languageComboBox.Visible = true ;
						tabControl.Location = new System.Drawing.Point( tabControl.Location.X,tabControl.Location.Y + (languageComboBox.Height));
						tabControl.Size = new System.Drawing.Size( tabControl.Size.Width,tabControl.Size.Height - ( languageComboBox.Height));
					}
					// id counts positions among the added items, not list indexes. With list JP,
					// EN, CN, enabled JP and CN, and current language CN, the items become JP, CN,
					// and id is 1 while i is 2.
					int id = -1 ;
                    int item = 0;
					languageComboBox.Items.Clear();
					for(int i=0;i<vl.Count; i++)
					{
						if(inacLanguage.Contains(vl[i].Value))
						{
							languageComboBox.Items.Add(vl[i]);
							if(vl[i].Value == Application.SpotPartsTreeLanguage.ToString())
							{
								id = item;
							}
							item++;
						}
					}
					// If the current language is not among the added items, the first item is
					// selected.
					if( id == -1)
					{
						id = 0;
					}
                    languageComboBox.SelectedIndex = id ;
				}
			}
			else
			{
				if( isVisibleLanguage == true)
				{
					// Same upward shift as above, applied when the pack is disabled or the value
					// list is missing.
					tabControl.Location = new System.Drawing.Point( tabControl.Location.X,tabControl.Location.Y - (languageComboBox.Height));
					tabControl.Size = new System.Drawing.Size( tabControl.Size.Width,tabControl.Size.Height + (languageComboBox.Height));
				}
				isVisibleLanguage = false;
				languageComboBox.Visible = false ;
			}
		}

        /// <summary>
		/// 各パネルの言語を更新する
		/// </summary>
		public void SetDBpanelLanguage()
		{
			// Every sub-panel receives LanguageType, so while the combo is hidden they get the
			// default language rather than Application.SpotPartsTreeLanguage.
			weldPanel.Language = LanguageType ;
			flarePanel.Language = LanguageType ;
			groovingPanel.Language = LanguageType ;
			expansionPanel.Language = LanguageType ;
			clincherPanel.Language = LanguageType ;
			burringPanel.Language = LanguageType ;
			bendPanel.Language = LanguageType ;
        }

        #endregion

        #region //チェックを全て外す
        /// <summary>
        /// Clears the tree checks in all seven tabs at once, not only the visible one.
        /// </summary>
        private void buttonCheckOff_Click(object sender, EventArgs e)
        {
            weldPanel.CheckOffTreeNodes();
            flarePanel.CheckOffTreeNodes();
            groovingPanel.CheckOffTreeNodes();
            expansionPanel.CheckOffTreeNodes();
            clincherPanel.CheckOffTreeNodes();
            burringPanel.CheckOffTreeNodes();
            bendPanel.CheckOffTreeNodes();
        }
        private void checkBoxMul_CheckedChanged(object sender, EventArgs e)
        {
            // One checkbox drives MultiSelect in every sub-panel; ImportSettings restores the
            // state through this handler.
            weldPanel.MultiSelect = checkBoxMul.Checked;
            flarePanel.MultiSelect = checkBoxMul.Checked;
            groovingPanel.MultiSelect = checkBoxMul.Checked;
            expansionPanel.MultiSelect = checkBoxMul.Checked;
            clincherPanel.MultiSelect = checkBoxMul.Checked;
            burringPanel.MultiSelect = checkBoxMul.Checked;
            bendPanel.MultiSelect = checkBoxMul.Checked;
        }

        #endregion

        private void LanguageComboBox_SelectedIndexChanged(object sender , EventArgs e)
        {
            // Records the selection in the application on every change, including changes raised
            // while the constructor or DisplayLanguageComboBox fill the combo. The sub-panels are
            // refreshed only once construction has finished.
            Application.SpotPartsTreeLanguage = LanguageType;
            if( init == false)
            {
                SetDBpanelLanguage();
            }
        }
    }
}
