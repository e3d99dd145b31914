/*
 * Shows a small borderless tool window that holds one billboard check box and raises ParamChanged
 * whenever that box changes. Its lifetime is tied to FormManager: it is registered as a drop-down
 * once shown and removed once closed. Escape closes it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// ステンシルの記号下付文字テキスト形式ダイアログ  
    /// </summary>
    public class SymbolSubScriptEditTextFormatDialog : Form
    {
        /// <summary>
        /// ステンシルの記号下付文字テキスト形式ダイアログ 初期化  
        /// </summary>
        /// <param name="billboard">ビルボードの有無</param>
        public SymbolSubScriptEditTextFormatDialog(bool billboard)
        {
            // On any failure during construction the form is disposed and the exception rethrown.
            // Setting Billboard can raise CheckedChanged, but ParamChanged cannot have subscribers
            // yet inside the constructor.
            try
            {
                InitializeComponent();

                // This runs after InitializeComponent, so it replaces the None border set there
                // with a fixed tool-window border.
                FormBorderStyle = FormBorderStyle.FixedToolWindow ;

                DpiHelper.SetupDefaultFont(this);

                Billboard = billboard;
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        
        // Properties (1) 

        /// <summary>
        /// ビルボードの有無 取得/設定  
        /// </summary>
        public bool Billboard
        {
            get
            {
                return billboardCheckBox.Checked ;
            }
            set
            {
                billboardCheckBox.Checked = value ;
            }
        }
        
        /// <summary>
        /// ダイアログ表示後の処理（DropDownへウィンドウを追加）  
        /// </summary>
        /// <param name="e">ハンドルされたイベントのデータ</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registration happens after the base shown handling, and OnClosed below removes it,
            // so the form stays in FormManager only while it is open.
            FormManager.AddDropDown(this);
        }

        /// <summary>
        /// ダイアログ解放後の処理（DropDownからウィンドウを削除）  
        /// </summary>
        /// <param name="e">ハンドルされたイベントのデータ</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            FormManager.Remove(this);
        }

        /// <summary>
        /// キー押下時の処理  
        /// </summary>
        /// <param name="keyData">キーイベント情報を含む System.Windows.Forms.Keys の値の 1 つ</param>
        /// <returns>呼び出しの元となったコントロールで使用されるキー</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape closes the form and returns true so the key is consumed; every other key
            // falls through to the base handling.
            switch (keyData)
            {
            case Keys.Escape:
                Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// ビルボードチェックボックスチェック変更時の処理  
        /// </summary>
        /// <param name="sender">送信元 のオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void BillboardCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The event carries the dialog as sender and null arguments; listeners read Billboard
            // for the new state.
            ParamChanged?.Invoke(this, null);
        }
        
        // Instance Fields (2) 

        /// <summary>
        /// ビルボード  
        /// </summary>
        private CheckBox billboardCheckBox;
        /// <summary>
        /// 必須のデザイナ変数です  
        /// </summary>
        private Container components;

        // Events and Delegates (1) 

        /// <summary>
        /// 変更イベント  
        /// </summary>
        public event EventHandler ParamChanged;

        // Instance Members (1) 

        /// <summary>
        /// 使用されているすべてのリソースをクリーンアップします  
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is released only on the disposing path; base.Dispose runs in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。  
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SymbolSubScriptEditTextFormatDialog));
            this.billboardCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // billboardCheckBox
            // 
            resources.ApplyResources(this.billboardCheckBox, "billboardCheckBox");
            this.billboardCheckBox.Name = "billboardCheckBox";
            this.billboardCheckBox.UseVisualStyleBackColor = true;
            this.billboardCheckBox.CheckedChanged += new System.EventHandler(this.BillboardCheckBox_CheckedChanged);
            // 
            // SymbolSubScriptEditTextFormatDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.billboardCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SymbolSubScriptEditTextFormatDialog";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
