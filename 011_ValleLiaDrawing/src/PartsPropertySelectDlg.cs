/*
 * Shows a drop-down of the non-empty names in the "部材情報" property list and, when OK is pressed,
 * records the chosen name and resolves it to an ID for the caller to read through PropertyName and
 * PropertyID. The constructor builds the controls, applies the default font and fills the list
 * through Init with OK disabled. ItemValueBox_ValueChanged then enables OK only while the box
 * holds a non-empty value. AcquireParameters and UpdateParameters load and store the last name
 * under a key prefix plus "PropertyName", so a caller typically calls AcquireParameters before
 * showing the dialog and UpdateParameters after an OK result.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
    public class PartsPropertySelectDlg : Form
    {
        /// <summary>
        /// キャンセルボタン
        /// </summary>
        private System.Windows.Forms.Button cancelButton;

        /// <summary>
        /// OKボタン
        /// </summary>
        private System.Windows.Forms.Button okButton;

        /// <summary>
        /// 選択項目
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox itemValueBox;

        /// <summary>
        /// コンポーネント
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 選択プロパティ名
        /// </summary>
        private string propertyName = null;

        /// <summary>
        /// 選択プロパティID
        /// </summary>
        private string propertyID = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartsPropertySelectDlg()
        {
            // The flag becomes true only after Init finishes; if any earlier step throws, the
            // finally block disposes the base form so partly built controls are released, and the
            // exception still propagates.
            bool disposeFlag = false;
            try
            {
                InitializeComponent();

                // This replaces the None border set in InitializeComponent with a fixed,
                // non-resizable frame.
                FormBorderStyle = FormBorderStyle.FixedSingle;

                #region DPI対応フォント設定
                Application.DpiHelper.SetupDefaultFont(this);
                #endregion

                // Init must follow InitializeComponent because it fills itemValueBox and disables
                // okButton, which exist only after that call.
                Init();
                disposeFlag = true;
            }
            finally
            {
                if (!disposeFlag)
                {
                    base.Dispose(true);
                }
            }
        }

        #region Dispose
        /// <summary>
        /// コンポーネントを解放します。
        /// </summary>
        private void ReleaseComponents()
        {
            System.ComponentModel.Container container = this.components;
            if (container != null)
            {
                ((IDisposable)container).Dispose();
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージリソースを破棄する場合はtrue、
        /// 破棄しない場合はfalse
        /// </param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The finally block makes sure the base form is disposed even if releasing the
            // designer container throws.
            if (disposing)
            {
                try
                {
                    this.ReleaseComponents();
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

        #region Windows Form Designer generated code

        /// <summary>
        /// デザイナサポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsPropertySelectDlg));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.itemValueBox = new ValleLia.Forms.Controls.ValueBox();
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
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // itemValueBox
            // 
            resources.ApplyResources(this.itemValueBox, "itemValueBox");
            this.itemValueBox.Name = "itemValueBox";
            this.itemValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.itemValueBox.ValueChanged += new System.EventHandler(this.ItemValueBox_ValueChanged);
            // 
            // PartsPropertySelectDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.itemValueBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsPropertySelectDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// 選択プロパティ名
        /// </summary>
        public string PropertyName
        {
            get { return this.propertyName; }
        }

        /// <summary>
        /// 選択プロパティID
        /// </summary>
        public string PropertyID
        {
            get { return this.propertyID; }
        }

        /// <summary>
        /// パラメータ取得
        /// </summary>
        /// <param name="prmKey">PRMキー</param>
        public virtual void AcquireParameters(string prmKey)
        {
            string tempKey = "Drawing.PartsPropertySelectDlg.";
            // Trim is called on prmKey directly, so a null key throws here, while an empty or
            // whitespace key falls back to the default prefix; for example "" gives
            // "Drawing.PartsPropertySelectDlg.PropertyName". A non-blank key is used untrimmed.
            if (!string.IsNullOrEmpty(prmKey.Trim()))
            {
                tempKey = prmKey;
            }

            string tempKeyName = "PropertyName";

            this.propertyName = Application.Parameters.GetString(
                tempKey + tempKeyName, "");

            // A stored name found in the list is selected by index; any other value, including the
            // "" default when nothing was stored, is assigned to Value directly.
            if (this.itemValueBox.Items.Contains(
                this.PropertyName))
            {
                this.itemValueBox.SelectedIndex
                    = this.itemValueBox.Items.IndexOf(
                    this.PropertyName);
            }
            else
            {
                this.itemValueBox.Value = this.PropertyName;
            }
        }

        /// <summary>
        /// パラメータ更新
        /// </summary>
        /// <param name="prmKey">PRMキー</param>
        public virtual void UpdateParameters(string prmKey)
        {
            string tempKey = "Drawing.PartsPropertySelectDlg.";
            if (!string.IsNullOrEmpty(prmKey.Trim()))
            {
                tempKey = prmKey;
            }

            string tempKeyName = "PropertyName";

            // PropertyName holds whatever OK click or AcquireParameters last set, and stays null
            // if neither has run.
            Application.Parameters.set_String(
                tempKey + tempKeyName, this.PropertyName);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            // The enumerator is walked by hand and disposed in the finally block, the same as a
            // foreach loop; null or empty names are skipped.
            var it = Application.PropertyInfos.GetNameList("部材情報", true).GetEnumerator();
            try
            {
                while (it.MoveNext())
                {
                    string str = it.Current;
                    if (string.IsNullOrEmpty(str))
                    {
                        continue;
                    }

                    this.itemValueBox.Items.Add(str);
                }
            }
            finally
            {
                IDisposable disposable = it as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            // OK starts disabled and is enabled by ItemValueBox_ValueChanged once a non-empty
            // value is chosen.
            this.okButton.Enabled = false;
        }

        /// <summary>
        /// 選択項目値変更イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void ItemValueBox_ValueChanged(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(this.itemValueBox.Value))
            {
                this.okButton.Enabled = false;
            }
            else
            {
                this.okButton.Enabled = true;
            }
        }

        /// <summary>
        /// OKボタン押下ハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void OkButton_Click(object sender, System.EventArgs e)
        {
            // This runs before the form closes with DialogResult.OK, so the properties are set by
            // the time ShowDialog returns; Cancel leaves both fields as they were.
            this.propertyName = this.itemValueBox.Value;

            var idStrings = Application.PropertyInfos.GetIDs(
                "部材情報", PropertyName, true);

            // When no ID matches, one is built from the name, so "Width" becomes "Parts.Width";
            // when several match, the first one is used.
            if (idStrings.Count == 0)
            {
                this.propertyID = "Parts." + PropertyName;
            }
            else
            {
                this.propertyID = idStrings[0];
            }
        }
    }
}
