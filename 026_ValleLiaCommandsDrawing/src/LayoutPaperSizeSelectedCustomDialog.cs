/*
 * Collects a custom paper width and height as double values. The constructor fills the two boxes,
 * either blank or with the given numbers. When the form closes with OK, OnClosing rejects zero or
 * negative values and keeps the form open for correction. CustomWidth and CustomHeight read the
 * boxes again whenever they are called, and pressing Enter moves focus from width to height.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 図面レイアウト用紙サイズ選択前の前画面（ユーザ定義）の会話ボックス。
    /// </summary>
    public class LayoutPaperSizeSelectedCustomDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
    {
        #region Control

        private TextBoxWithHeadline widthTextBox;
        private TextBoxWithHeadline heightTextBox;
        private Label label1;
        private Button cancelButton;
        private Button okButton;

        #endregion

        /// <summary>
        /// コンポーネント。
        /// </summary>
        private Container components;

        /// <summary>
        /// 初期化
        /// <para>だるま落とし防止用の初期化のためフィールド初期化は行わない。</para>
        /// </summary>
        public LayoutPaperSizeSelectedCustomDialog(Boolean isEmptyPaperSize, Double width, Double height)
        {
            // If InitializeComponent or the setup below throws, complete stays false and the
            // finally block disposes the partly built form before the exception propagates.
            Boolean complete = false;
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);

                // Blank boxes appear only when the flag is set and both values are exactly zero;
                // (true, 0, 0) gives empty boxes, while (true, 210, 0) shows 210 and 0.
                if(isEmptyPaperSize && width == 0f && height == 0f)
                {
                    this.widthTextBox.Text = "";
                    this.heightTextBox.Text = "";
                }
                else
                {
                    this.widthTextBox.ValueDouble = width;
                    this.heightTextBox.ValueDouble = height;
                }

                // GC.KeepAlive(this) keeps the form reachable up to this point; the same call
                // closes the other members.
                GC.KeepAlive(this);
                complete = true;
            }
            finally
            {
                if (!complete)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの 内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayoutPaperSizeSelectedCustomDialog));

            this.widthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.heightTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.label1 = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // widthTextBox
            // 
            resources.ApplyResources(this.widthTextBox, "widthTextBox");
            this.widthTextBox.Name = "widthTextBox";
            this.widthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
            // 
            // heightTextBox
            // 
            resources.ApplyResources(this.heightTextBox, "heightTextBox");
            this.heightTextBox.Name = "heightTextBox";
            this.heightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            // this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(cancelButton);
            this.Controls.Add(okButton);
            this.Controls.Add(label1);
            this.Controls.Add(widthTextBox);
            this.Controls.Add(heightTextBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayoutPaperSizeSelectedCustomDialog";
            this.ShowIcon = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// カスタム用紙サイズの幅（m単位の数値）。
        /// </summary>
        public Double CustomWidth
        {
            get
            {
                // The value is read from the box on every call, so it reflects whatever text is
                // present when the caller asks.
                Double width = this.widthTextBox.ValueDouble;
                GC.KeepAlive(this);
                return width;

            }
        }

        /// <summary>
        /// カスタム用紙サイズの高さ（m単位の数値）。
        /// </summary>
        public Double CustomHeight
        {
            get
            {
                Double height = this.heightTextBox.ValueDouble;
                GC.KeepAlive(this);
                return height; ;
            }
        }

        #region Implements of IMoveFocusByEnterKey

        /// <summary>
        /// Enterキーを押下（OKボタンを押下）した場合のフォーカス移動順序を返す。
        /// </summary>
        /// <param name="list">Enterキーを押下した場合のフォーカス移動順序を格納するリスト。</param>
        /// <remarks>格納順にフォーカスを制御する。このリストに格納した以外のコントロールはフォーカスを持たない。</remarks>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Width is added before height, both in group 0, which fixes the Enter key order as
            // width then height.
            list.Add(this.widthTextBox, 0);
            list.Add(this.heightTextBox, 0);
            GC.KeepAlive(this);
        }

        #endregion

        /// <summary>
        /// クローズイベント（OKボタン押下時の入力チェック）
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base handler runs first, and the OK check below can still cancel the close
            // afterwards.
            base.OnClosing(e);

            if (this.DialogResult == DialogResult.OK)
            {
                // A size fails if it is negative or near zero by Calc.IsNearZero; for example
                // width 0 or -5 fails, and either failing value blocks the close.
                if ((Calc.IsNearZero(CustomWidth) || CustomWidth < 0f) ||
                   (Calc.IsNearZero(CustomHeight) || CustomHeight < 0f))
                {
                    Application.MessageBox.ShowError("幅、高さに0以下の値を設定することはできません。", this.Text);
                    // Cancelling keeps the dialog open with the entered text intact, so
                    // DialogResult OK is not returned until both values pass.
                    e.Cancel = true;
                }
                GC.KeepAlive(this);
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(Boolean disposing)
        {
            // With disposing true, the components are released first, and base.Dispose(true) still
            // runs in finally if that throws; otherwise only the base class is called.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
