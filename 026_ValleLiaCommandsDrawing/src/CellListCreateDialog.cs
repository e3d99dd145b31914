/*
 * A modal dialog that hosts a CellListCreateSettingPanel for editing the column list, the row
 * height and the font. The constructor builds the designer controls, stores the column list, loads
 * the header image by its key and then calls CreatePanel, which puts the settings panel into
 * panel1. RowHeight, FamilyName, FontSize and GetColumns pass straight through to that panel, so
 * callers read the edited values from the dialog after it closes with OK or Cancel.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using static ValleLia.Application;
using ValleLia.Drawing;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 桝・制気口リスト図形作成列設定ダイアログ
	/// </summary>
	public class CellListCreateDialog : Form
	{
		#region インスタンス変数
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.PictureBox pictureBox2;
        private Panel panel1;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Column settings given by the caller and handed to the settings panel when it is created.
		/// </summary>
		private List<ColumnFormatSetting> columns;
        private CellListCreateSettingPanel panel;
		#endregion

        #region 構築／消滅
        public CellListCreateDialog(List<ColumnFormatSetting> columns)
        {
            try
            {
            	//
            	// Windows フォーム デザイナ サポートに必要です。
            	//
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                // Stored before CreatePanel, which reads this field.
                this.columns = columns;

                const string LANGUAGE_KEY = "CellListSetting";

                // The header image is looked up by this key.
                pictureBox2.Image = OtherImages.get_LanguageImage(LANGUAGE_KEY);

                CreatePanel();
            }
            catch
            {
                // On failure the partly built form is disposed and the exception is rethrown.
                Dispose();
                throw;
            }
		}
        #endregion

        #region DIS-POSE
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        #endregion

        #region 列挙型
        #endregion

        #region protected メソッド
        #endregion

        #region public メソッド
		#endregion
		
		#region コンポーネント デザイナで生成されたコード 

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CellListCreateDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // CellListCreateDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CellListCreateDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        #region アクセサ
        /// <summary>
        /// 行幅を取得または設定する
        /// </summary>
        public double RowHeight
        {
            // Reads the value from the hosted panel; GC.KeepAlive keeps the form reachable until
            // the read is done.
            get
            {
			    double rowHeight = this.panel.RowHeight;
                GC.KeepAlive(this);
                return rowHeight;
    		}
            set
            {
                this.panel.RowHeight = value;
                GC.KeepAlive(this);
            }
	    }
        /// <summary>
        /// フォント名を取得または設定する
        /// </summary>
        public string FamilyName
        {
            get
            {
			    string familyName = this.panel.FamilyName;
                GC.KeepAlive(this);
                return familyName;
    		}
            set
            {
                this.panel.FamilyName = value;
                GC.KeepAlive(this);
            }
	    }
        /// <summary>
        /// フォントサイズを取得または設定する
        /// </summary>
        public double FontSize
        {
            get
            {
			    double fontSize = this.panel.FontSize;
                GC.KeepAlive(this);
                return fontSize;
    		}
            set
            {
                this.panel.FontSize = value;
                GC.KeepAlive(this);
            }
	    }
        #endregion

        #region イベント処理
        #endregion

        #region メソッド
        private void CreatePanel()
        {
            CellListCreateSettingPanel panel;
            try
            {
                const string COMPONENT_NAME = "Commands.Drawing.CellListCreateSettingPanel";
                // Any control already added under this name is removed first, so panel1 never
                // holds two settings panels.
                this.panel1.Controls.RemoveByKey(COMPONENT_NAME);

                panel = new CellListCreateSettingPanel(this.columns);
                this.panel = panel;

                if (panel != null)
                {
                    panel.Name = COMPONENT_NAME;
                    // The panel fills panel1 and scrolls when its content is larger than the area.
                    this.panel.Dock = DockStyle.Fill;
                    this.panel.AutoScroll = true;
                    this.panel.Visible = true;
                    this.panel1.Controls.Add(this.panel);
                }
            }
            catch (Exception e)
            {
                // When creation throws, a message with the panel name and the exception text is
                // shown and the panel reference is set to null.
                string name = "Commands.Drawing.CellListCreateSettingPanel";
                ValleLia.Application.MessageBox.Show(string.Format("ページパネル{0}の作成ができませんでした。\n（{1}）", name, e.Message));
                this.panel = null;
            }
        }
        /// <summary>
        /// Returns the column list as the settings panel reports it.
        /// </summary>
        public List<ColumnFormatSetting> GetColumns()
		{
			List<ColumnFormatSetting> columns = panel.GetColumns();
			GC.KeepAlive(this);
			return columns;
		}
        #endregion
	}
}
