/*
 * Shows a borderless floating form for typing symbol subscript text, in which only the text box is
 * visible. The magenta background is also the transparency key, so the rest of the form is
 * see-through. The text box is placed with SetTextBoxPos using a screen point. Enter closes the
 * form with OK and Escape with Cancel, and the text is read through SubScriptText. Mouse events
 * from both the form and the text box feed one drag handler that moves the whole form.
 */
using System;
using System.Runtime.ExceptionServices;
using System.ComponentModel;
using static ValleLia.Application;

namespace ValleLia.Commands.Electric
{
    public class SymbolSubScriptEditDialog : System.Windows.Forms.Form
    {
        #region コンストラクタ
        public SymbolSubScriptEditDialog()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            // The font is replaced after the DPI helper runs, fixing the size at 14.25 points in
            // the default font family.
            this.Font = new System.Drawing.Font((System.Windows.Forms.Control.DefaultFont.FontFamily), 14.25f);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if( disposing ) {
                try {
                    // ユーザー コードをクリーン アップするために、Dispose(bool disposing) をオーバーライドします。
                    if(components != null) {
                        components.Dispose();
                    }
                }
                finally {
                    // スーパー クラスのDispose(bool disposing)を呼生成します。
                    base.Dispose( true );
                }
            }
            else{
                //スーパー クラスのDispose(bool disposing)を呼び生成します。
                base.Dispose( false );
            }
        }
        #endregion

        #region ComponentDesigner による InitializeComponent メソッド
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBox;

        private System.ComponentModel.Container components = null;
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SymbolSubScriptEditDialog));
            this.textBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.SuspendLayout();
            // 
            // textBox
            // 
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.textBox.TextChanged += this.textBox_TextChanged;
            this.textBox.MouseDown += this.textBox_MouseDown;
            this.textBox.MouseMove += this.textBox_MouseMove;
            this.textBox.MouseUp += this.textBox_MouseUp;
            // 
            // SymbolSubScriptEditDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Magenta;
            this.ControlBox = false;
            this.Controls.Add(this.textBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SymbolSubScriptEditDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TransparencyKey = System.Drawing.Color.Magenta;
            this.MouseDown += this.SymbolSubScriptEditDialog_MouseDown;
            this.MouseMove += this.SymbolSubScriptEditDialog_MouseMove;
            this.MouseUp += this.SymbolSubScriptEditDialog_MouseUp;
            this.ResumeLayout(false);
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 記号下付文字
        /// </summary>
        public string SubScriptText
        {
            get => textBox.Text;
            set => textBox.Text = value;
        }
        /// <summary>
        /// テキストボックス サイズ
        /// </summary>
        public System.Drawing.Size TextBoxSize
        {
            get => textBox.Size;
        }
        #endregion

        #region テキストボックスの表示位置
        /// <summary>
        /// テキストボックスの表示位置を設定する
        /// </summary>
        public void SetTextBoxPos(System.Drawing.Point point)
        {
            // A child control's Location is client-relative, so the screen point is converted into
            // the form's client coordinates first.
            point = this.PointToClient(point);
            // 表示位置を設定する
            textBox.Location = point;
        }
        #endregion

        #region テキストボックスの文字を選択状態にする
        /// <summary>
        /// テキストボックスの文字を選択状態にする
        /// </summary>
        public void SetTextBoxSelectAll()
        {
            textBox.SelectAll();
        }
        #endregion

        #region テキストボックスの文字位置を設定
        /// <summary>
        /// テキストボックスの文字位置を設定
        /// </summary>
        public void SetTextBoxAlignment(System.Windows.Forms.HorizontalAlignment alignment)
        {
            textBox.TextAlign = alignment;
        }
        #endregion

        #region TextChanged
        /// <summary>
        /// This event is raised with the dialog as sender whenever the text box's text changes.
        /// </summary>
        public event EventHandler TextChanged;
        protected void OnTextChanged(object sender, EventArgs e)
        {
            TextChanged?.Invoke(sender, e);
        }
        #endregion

        #region オーバーライド メソッド
        /// <summary>
        /// ダイアログのキーダウン
        /// </summary>
        /// <param name="keyData">.</param>
        /// <returns>.</returns>
        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            // Returning true marks the key as handled, so Enter and Escape only close the form.
            // All other keys go to the base handling.
            if (keyData == System.Windows.Forms.Keys.Return) {
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
                return true;
            }
            else if (keyData == System.Windows.Forms.Keys.Escape) {
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        #endregion

        #region ドラッグして移動できるように
        /// <summary>
        /// This drag state is shared by the form's handlers and the text box's forwarded handlers.
        /// </summary>
        private bool mouseDown;
        private System.Drawing.Point downPoint;

        private void SymbolSubScriptEditDialog_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            mouseDown = true;
            // The press point is in the coordinates of whichever control raised the event, either
            // the form or the text box.
            downPoint = e.Location;
        }
        private void SymbolSubScriptEditDialog_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //ドラッグする
            if (mouseDown) {
                System.Drawing.Rectangle rect = this.Bounds;
                System.Drawing.Point point = e.Location;
                // For example, a press at (10,5) and a pointer at (14,3) give a delta of (4,-2),
                // so the form moves 4 right and 2 up. Because the form moves with the pointer, the
                // grip point stays under the pointer for the next move.
                point = new System.Drawing.Point(point.X - downPoint.X, point.Y - downPoint.Y);
                rect.X = point.X + rect.X;
                rect.Y = point.Y + rect.Y;
                this.Bounds = rect;
            }
        }
        private void SymbolSubScriptEditDialog_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //ドラッグ中でもなくす
            mouseDown = false;
        }
        #endregion

        #region SubScriptTextBox
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // The dialog, not the text box, is passed as sender.
            OnTextChanged(this, e);
        }

        private void textBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Forwarding lets a drag that starts on the text box move the form as well.
            SymbolSubScriptEditDialog_MouseDown(sender, e);
        }
        private void textBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            SymbolSubScriptEditDialog_MouseMove(sender, e);
        }
        private void textBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            SymbolSubScriptEditDialog_MouseUp(sender, e);
        }
        #endregion
    }
}
