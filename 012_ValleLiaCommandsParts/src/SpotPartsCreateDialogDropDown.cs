/*
 * Builds a borderless drop-down menu form of import/export buttons and decides in the constructor
 * which buttons to show and where to put them. That choice depends on the dialog type, the sharing
 * flag and Info.RevitAddin. The form's Height is then cut to just below the last button that
 * should show. Each button click re-raises a matching public event, passing the clicked button as
 * sender, so the caller's handlers run; then the form closes. Enter and Escape close the form
 * without raising anything. OnShown registers the form with FormManager as a drop-down, and
 * OnClosed removes it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

using DA = ValleLia.Application;
using DB = ValleLia.Databases;

#pragma warning disable 1591
#pragma warning disable CS1591
#pragma warning disable 618

namespace ValleLia.Commands.Parts
{
	public class SpotPartsCreateDialogDropDown: System.Windows.Forms.Form
	{
		#region 各フォーム独自のコントロール変数
		private System.Windows.Forms.PictureBox pictureBox1;
		private FlatButton buttonFileLoad;
		private FlatButton buttonFileSave;
        private FlatButton buttonPartsInfoLoad;
        private FlatButton buttonPartsInfoSave;
		private FlatButton buttonStemFileLoad;
        private FlatButton buttonSymbolSizeLoad;
        private FlatButton buttonSymbolSizeSave;
        private FlatButton buttonSymbolSizeReset;
        private FlatButton buttonRebroLinkFamilyFileLoad;

        #endregion

        #region フォーム共通コントロール
        private System.ComponentModel.Container components = null;
        #endregion

        #region コントロールイベントハンドラー宣言
        #endregion

        #region フォーム共通変数
        /// <summary>
        /// Set to true in OnShown after the form is registered as a drop-down.
        /// </summary>
        private bool init = false;              // Shownで一度だけ行う初期化
		#endregion

		#region コンストラクタ
		/// <summary>
		/// Hides and moves buttons after InitializeComponent has placed them at their designer
		/// positions, so every Top and Bottom read here starts from those positions.
		/// </summary>
		public SpotPartsCreateDialogDropDown(DialogType dialogType, bool isSharing)
		{
			// Stays false if InitializeComponent or the layout code throws, so the finally block
			// disposes the half-built form before the exception leaves the constructor.
			bool completed = false;
			try
			{
    			// InitializeComponent 呼出し
				InitializeComponent();

                // 各フォームで標準のフォントを設定
                DpiHelper.SetupDefaultFont(this);

                // ボタン
				if (dialogType == DialogType.MakerParts)
				{
                    this.buttonFileSave.Visible = false;
                    this.buttonPartsInfoSave.Visible = false;
                    this.buttonPartsInfoLoad.Visible = false;
                    this.buttonSymbolSizeLoad.Visible = false;
                    this.buttonSymbolSizeSave.Visible = false;
                    this.buttonSymbolSizeReset.Visible = false;
                    this.buttonStemFileLoad.Visible = false;
                    // For MakerParts the form ends just below buttonFileLoad, whatever sits lower
                    // in the layout.
                    this.Height = buttonFileLoad.Bottom + 1;
				}
				else
				{
                    // True for UserParts under the Revit add-in, for UserDesignSymbol, and for
                    // UserParts whenever isSharing is set; MakerParts never reaches this line.
                    bool symbolSize = ((dialogType == DialogType.UserParts && Info.RevitAddin) || dialogType == DialogType.UserDesignSymbol || isSharing);
                    if (symbolSize)
                    {
                        this.buttonPartsInfoSave.Visible = false;
                        this.buttonPartsInfoLoad.Visible = false;
                        this.buttonStemFileLoad.Visible = false;
                        this.buttonRebroLinkFamilyFileLoad.Visible = false;
                        this.buttonSymbolSizeReset.Top = this.buttonSymbolSizeLoad.Top;
                        this.buttonRebroLinkFamilyFileLoad.Top = this.buttonSymbolSizeSave.Top;
                        this.buttonSymbolSizeLoad.Top = this.buttonPartsInfoLoad.Top;
                        this.buttonSymbolSizeSave.Top = this.buttonPartsInfoSave.Top;
                        // Fits the form to the reset button, which is now the lowest symbol-size
                        // button after the shift.
                        this.Height = buttonSymbolSizeReset.Bottom + 1;
                    }
				    if (dialogType == DialogType.UserParts && Info.RevitAddin)
                    {
                        this.Height = buttonRebroLinkFamilyFileLoad.Bottom + 1;
                        buttonRebroLinkFamilyFileLoad.Visible = true;
                    }
                    else if (!symbolSize)
                    {
                        // Plain UserParts that is not sharing: no button moves, the form ends
                        // below the stem-file button, and the Rebro link button is hidden.
                        this.Height = buttonStemFileLoad.Bottom + 1;
                        buttonRebroLinkFamilyFileLoad.Visible = false;
                    }
                }
				completed = true;
            }
			finally
			{
				if (completed == false)
				{
					// Calls the base Dispose directly, so this class's override and its Closing
					// step do not run on this path.
					base.Dispose(true);
				}
			}
		}
        #endregion

        #region ガベージコレクション
        /// <summary>
        /// リソースが使用されているかどうかをクリーンアップする
        /// </summary>
        private void Closing()
        {
            // InitializeComponent in this class never assigns components, so it stays null unless
            // other code sets it.
            if (components != null)
            {
                components.Dispose();
            }
        }

        #endregion

        #region Windows フォーム デザイナで生成されたコード 
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCreateDialogDropDown));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.buttonFileLoad = new ValleLia.Forms.Controls.FlatButton();
            this.buttonFileSave = new ValleLia.Forms.Controls.FlatButton();
            this.buttonPartsInfoLoad = new ValleLia.Forms.Controls.FlatButton();
            this.buttonPartsInfoSave = new ValleLia.Forms.Controls.FlatButton();
            this.buttonStemFileLoad = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSymbolSizeLoad = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSymbolSizeSave = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSymbolSizeReset = new ValleLia.Forms.Controls.FlatButton();
            this.buttonRebroLinkFamilyFileLoad = new ValleLia.Forms.Controls.FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // buttonFileLoad
            // 
            resources.ApplyResources(this.buttonFileLoad, "buttonFileLoad");
            this.buttonFileLoad.ButtonImageKey = "Cmd.Parts.SpotPartsCreateDialogDropDown.Import";
            this.buttonFileLoad.Name = "buttonFileLoad";
            this.buttonFileLoad.ShowImage = true;
            this.buttonFileLoad.ButtonClick += new System.EventHandler(this.buttonFileLoad_ButtonClick);
            // 
            // buttonFileSave
            // 
            resources.ApplyResources(this.buttonFileSave, "buttonFileSave");
            this.buttonFileSave.ButtonImageKey = "Cmd.Parts.SpotPartsCreateDialogDropDown.Export";
            this.buttonFileSave.Name = "buttonFileSave";
            this.buttonFileSave.ShowImage = true;
            this.buttonFileSave.ButtonClick += new System.EventHandler(this.buttonFileSave_ButtonClick);
            // 
            // buttonPartsInfoLoad
            // 
            resources.ApplyResources(this.buttonPartsInfoLoad, "buttonPartsInfoLoad");
            this.buttonPartsInfoLoad.ButtonImageKey = "Cmd.Facility.PartsInfoInputCSV";
            this.buttonPartsInfoLoad.Name = "buttonPartsInfoLoad";
            this.buttonPartsInfoLoad.ShowImage = true;
            this.buttonPartsInfoLoad.ButtonClick += new System.EventHandler(this.buttonPartsInfoLoad_ButtonClick);
            // 
            // buttonPartsInfoSave
            // 
            resources.ApplyResources(this.buttonPartsInfoSave, "buttonPartsInfoSave");
            this.buttonPartsInfoSave.ButtonImageKey = "Cmd.Facility.PartsInfoOutputCSV";
            this.buttonPartsInfoSave.Name = "buttonPartsInfoSave";
            this.buttonPartsInfoSave.ShowImage = true;
            this.buttonPartsInfoSave.ButtonClick += new System.EventHandler(this.buttonPartsInfoSave_ButtonClick);
            // 
            // buttonStemFileLoad
            // 
            resources.ApplyResources(this.buttonStemFileLoad, "buttonStemFileLoad");
            this.buttonStemFileLoad.ButtonImageKey = "Cmd.Parts.SpotPartsCreateDialogDropDown.Import";
            this.buttonStemFileLoad.Name = "buttonStemFileLoad";
            this.buttonStemFileLoad.ShowImage = true;
            this.buttonStemFileLoad.ButtonClick += new System.EventHandler(this.buttonStemFileLoad_ButtonClick);
            // 
            // buttonSymbolSizeLoad
            // 
            resources.ApplyResources(this.buttonSymbolSizeLoad, "buttonSymbolSizeLoad");
            this.buttonSymbolSizeLoad.ButtonImageKey = "Cmd.Facility.PartsInfoInputCSV";
            this.buttonSymbolSizeLoad.Name = "buttonSymbolSizeLoad";
            this.buttonSymbolSizeLoad.ShowImage = true;
            this.buttonSymbolSizeLoad.ButtonClick += new System.EventHandler(this.buttonSymbolSizeLoad_ButtonClick);
            // 
            // buttonSymbolSizeSave
            // 
            resources.ApplyResources(this.buttonSymbolSizeSave, "buttonSymbolSizeSave");
            this.buttonSymbolSizeSave.ButtonImageKey = "Cmd.Facility.PartsInfoOutputCSV";
            this.buttonSymbolSizeSave.Name = "buttonSymbolSizeSave";
            this.buttonSymbolSizeSave.ShowImage = true;
            this.buttonSymbolSizeSave.ButtonClick += new System.EventHandler(this.buttonSymbolSizeSave_ButtonClick);
            // 
            // buttonSymbolSizeReset
            // 
            resources.ApplyResources(this.buttonSymbolSizeReset, "buttonSymbolSizeReset");
            this.buttonSymbolSizeReset.Name = "buttonSymbolSizeReset";
            this.buttonSymbolSizeReset.ShowImage = true;
            this.buttonSymbolSizeReset.ButtonClick += new System.EventHandler(this.buttonSymbolSizeReset_ButtonClick);
            // 
            // buttonRebroLinkFamilyFileLoad
            // 
            resources.ApplyResources(this.buttonRebroLinkFamilyFileLoad, "buttonRebroLinkFamilyFileLoad");
            this.buttonRebroLinkFamilyFileLoad.ButtonImageKey = "Cmd.Parts.SpotPartsCreateDialogDropDown.Import";
            this.buttonRebroLinkFamilyFileLoad.Name = "buttonRebroLinkFamilyFileLoad";
            this.buttonRebroLinkFamilyFileLoad.ShowImage = true;
            this.buttonRebroLinkFamilyFileLoad.ButtonClick += new System.EventHandler(this.buttonRebroLinkFamilyFileLoad_ButtonClick);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.buttonRebroLinkFamilyFileLoad);
            this.Controls.Add(this.buttonSymbolSizeReset);
            this.Controls.Add(this.buttonSymbolSizeSave);
            this.Controls.Add(this.buttonSymbolSizeLoad);
            this.Controls.Add(this.buttonStemFileLoad);
            this.Controls.Add(this.buttonPartsInfoLoad);
            this.Controls.Add(this.buttonPartsInfoSave);
            this.Controls.Add(this.buttonFileLoad);
            this.Controls.Add(this.buttonFileSave);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SpotPartsCreateDialogDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region フォームキー操作

        // フォーム上のキーを常時チェックする
        // ※厳密には常時ではなくKeyPreview = Trueの場合（規定はFalse）
        // フォーム上のButtonTypeがAccept/CancelのボタンがHotKeyとして働く
        // 有効（Enabled）/可視（Visible）も関係あり
        // Vista以降のOSでは使用しなくても良い様な気がする・・・
        //
        // Enterはプロテクトキーであり、処理イベントを発生させるターゲットは
        // どこにあってもその上で処理させられてしまう・・・
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter and Escape both just close the drop-down and raise no click event; returning
            // true marks the key as handled.
            if (keyData == Keys.Enter)
            {
                Close();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            // Any other key gets the standard Form dialog-key handling.
            return base.ProcessDialogKey(keyData);
        }

        #endregion

        #region 表示、非表示イベント
        // 公開を呼び出す場合は、これを使用して初期処理を記述する。

        // フォーム表示
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

        	FormManager.AddDropDown(this);		// ドロップダウンリストからこのフォームが起動された場合にドロップダウンを閉じるためのイベントハンドラを登録
            this.init = true;
        }

        // 自分自身のフォームの記録を終了
        protected override void OnClosed(EventArgs _e)
        {
			base.OnClosed(_e);

			// Pairs with FormManager.AddDropDown in OnShown, so the form is unregistered once it
			// has closed.
			FormManager.Remove(this);
        }
        #endregion

        #region フォーム公開用の変数、オブジェクト
        #endregion

        #region フォーム公開用のイベント

        // 親画面と共通化(START)----------------------------------------------
        // 呼び元のオブジェクトにイベントを起こすために必要
        // http://msdn.microsoft.com/ja-jp/library/edzehd2v(VS.80).aspx
		public event System.EventHandler FileLoadClick = null;
		/// <summary>
		/// Every raise_ method works the same way: it checks for null so a click with no subscriber
		/// does nothing, then forwards the original sender (the FlatButton) and the event arguments
		/// unchanged.
		/// </summary>
		protected void raise_FileLoadClick( System.Object value0, System.EventArgs value1 )
		{
			if ( FileLoadClick != null )
				FileLoadClick( value0, value1 );
		}

		public event System.EventHandler FileSaveClick = null;
		protected void raise_FileSaveClick( System.Object value0, System.EventArgs value1 )
		{
			if ( FileSaveClick != null )
				FileSaveClick( value0, value1 );
		}

		public event System.EventHandler PartsInfoLoadClick = null;
		protected void raise_PartsInfoLoadClick( System.Object value0, System.EventArgs value1 )
		{
			if ( PartsInfoLoadClick != null )
				PartsInfoLoadClick( value0, value1 );
		}

		public event System.EventHandler PartsInfoSaveClick = null;
		protected void raise_PartsInfoSaveClick( System.Object value0, System.EventArgs value1 )
		{
			if ( PartsInfoSaveClick != null )
				PartsInfoSaveClick( value0, value1 );
		}

		public event System.EventHandler SymbolSizeLoadClick = null;
		protected void raise_SymbolSizeLoadClick( System.Object value0, System.EventArgs value1 )
		{
			if ( SymbolSizeLoadClick != null )
				SymbolSizeLoadClick( value0, value1 );
		}

		public event System.EventHandler SymbolSizeSaveClick = null;
		protected void raise_SymbolSizeSaveClick( System.Object value0, System.EventArgs value1 )
		{
			if ( SymbolSizeSaveClick != null )
				SymbolSizeSaveClick( value0, value1 );
		}

		public event System.EventHandler SymbolSizeResetClick = null;
		protected void raise_SymbolSizeResetClick(System.Object value0, System.EventArgs value1)
		{
			if (SymbolSizeResetClick != null)
				SymbolSizeResetClick(value0, value1);
		}

        /// <summary>
        /// Raised by buttonStemFileLoad; the event name does not match the button name.
        /// </summary>
        public event System.EventHandler FileStemLoadClick = null;
		protected void raise_FileStemLoadClick( System.Object value0, System.EventArgs value1 )
		{
			if ( FileStemLoadClick != null )
				FileStemLoadClick( value0, value1 );
		}

        public event System.EventHandler RebroLinkFamilyFileLoadClick = null;
		protected void raise_RebroLinkFamilyFileLoadClick( System.Object value0, System.EventArgs value1 )
		{
			if ( RebroLinkFamilyFileLoadClick != null )
				RebroLinkFamilyFileLoadClick( value0, value1 );
		}
        // 親画面と共通化(END)------------------------------------------------
        #endregion

        #region 各コントロールのイベント
        // 読込/ファイル

        private void buttonFileLoad_ButtonClick(object sender, EventArgs e)
        {
			// The event is raised before Close, so subscriber handlers run while the drop-down is
			// still open. If a handler throws, Close is not reached.
			this.raise_FileLoadClick(sender, e);

    		Close();
        }

        // 保存/ファイル

        private void buttonFileSave_ButtonClick(object sender, EventArgs e)
        {
			this.raise_FileSaveClick(sender, e);

    		Close();
        }

        // 読込/パーツ情報

        private void buttonPartsInfoLoad_ButtonClick(object sender, EventArgs e)
        {
			this.raise_PartsInfoLoadClick(sender, e);

    		Close();
        }

        // 保存/パーツ情報

        private void buttonPartsInfoSave_ButtonClick(object sender, EventArgs e)
        {
			this.raise_PartsInfoSaveClick(sender, e);

    		Close();
        }

		// 読込/シンボルサイズ

		private void buttonSymbolSizeLoad_ButtonClick(object sender, EventArgs e)
		{
			this.raise_SymbolSizeLoadClick(sender, e);

			Close();
		}

		// 保存/シンボルサイズ

		private void buttonSymbolSizeSave_ButtonClick(object sender, EventArgs e)
		{
			this.raise_SymbolSizeSaveClick(sender, e);

			Close();
		}

		// リセット/シンボルサイズ

		private void buttonSymbolSizeReset_ButtonClick(object sender, EventArgs e)
		{
			this.raise_SymbolSizeResetClick(sender, e);

			Close();
		}

		// 読込/ファイル

		private void buttonStemFileLoad_ButtonClick(object sender, EventArgs e)
		{
			// Raises FileStemLoadClick, not FileLoadClick, even though its comment matches the
			// file-load button's comment.
			this.raise_FileStemLoadClick(sender, e);

    		Close();
        }

        // 読込/ファイル

        private void buttonRebroLinkFamilyFileLoad_ButtonClick(object sender, EventArgs e)
        {
			this.raise_RebroLinkFamilyFileLoadClick(sender, e);

    		Close();
        }
        #endregion

        #region フォームの終了
        /// <summary>
        /// With disposing true, Closing disposes components, and the finally block makes sure
        /// base.Dispose(true) still runs if that throws. The finalizer path only calls the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // コントロールパーツの後始末
                    Closing();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion

        #region アクセサ
        /// <summary>
        /// Picks the button set in the constructor: MakerParts gets the smallest menu,
        /// UserDesignSymbol always gets the shifted symbol-size layout, and UserParts depends on
        /// the Revit add-in and sharing flags.
        /// </summary>
        public enum DialogType
        {
            UserParts,
            MakerParts,
            UserDesignSymbol
        }

        #endregion
    }
}
#pragma warning restore CS1591
#pragma warning restore 1591
#pragma warning restore 618
