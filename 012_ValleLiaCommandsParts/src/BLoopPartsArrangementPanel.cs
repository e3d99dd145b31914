/*
 * Shows a panel holding a single start button and re-raises its click to outside listeners as
 * StartButtonClicked, with the panel as sender. The constructor builds the controls, sets the
 * default font and title, and disposes the half-built control if any of those steps throws.
 * AcquireParameters and UpdateParameters are empty virtual hooks that derived panels can override.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts {
    /// <summary>
    /// 環形ループパネル<br/><br/>
    /// ---------------------------------
    /// </summary>
    public class BLoopPartsArrangementPanel : UserControl, ICommandChildPanel {
        private Forms.Controls.FlatButton startButton;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// 初期化
        /// </summary>
        public BLoopPartsArrangementPanel() {
            // The flag stays false if any step throws, so the finally block disposes the partly
            // built control; the exception still propagates to the caller.
            bool success = false;
            try {
                // This call is required by the Windows.Forms Designer.
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "機器の配置";
                success = true;
            } finally {
                if (success == false)
                    this.Dispose(true);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        private void ComponentDispose() {
            if (components != null) {
                components.Dispose();
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BLoopPartsArrangementPanel));
            this.startButton = new Forms.Controls.FlatButton();
            this.SuspendLayout();
            //
            //startButton
            //
            this.startButton.ButtonImageKey = "Cmd.Operation.Enter";
            resources.ApplyResources(this.startButton, "startButton");
            this.startButton.FlatStyle = false;
            this.startButton.Name = "startButton";
            this.startButton.ShowImage = true;
            this.startButton.ButtonClick += new System.EventHandler(this.StartButton_ButtonClick);
            //
            //BLoopPartsArrangementPanel
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.startButton);
            this.Name = "BLoopPartsArrangementPanel";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 開始ボタンがクリックイベント
        /// </summary>
        public event System.EventHandler StartButtonClicked;

        /// <summary>
        /// BLoopPartsArrangementPanelコントロールで渡される
        /// 各種の引数情報を獲得するメソッド
        /// </summary>
        public virtual void AcquireParameters() {
        }

        /// <summary>
        /// BLoopPartsArrangementPanelコントロールで引数の各種情報を更新する動作
        /// </summary>
        public virtual void UpdateParameters() {
        }

        /// <summary>
        /// 開始イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartButton_ButtonClick(object sender, System.EventArgs e) {
            // The null check covers the case where nothing has subscribed; listeners get the panel
            // rather than the inner button as sender, and empty event args.
            if (this.StartButtonClicked != null)
                this.StartButtonClicked(this, System.EventArgs.Empty);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // Only an explicit dispose releases the designer container, and the try/finally makes
            // sure the base control is still disposed if that release throws.
            if (disposing) {
                try {
                    this.ComponentDispose();
                } finally {
                    base.Dispose(disposing);
                }
            } else {
                base.Dispose(disposing);
            }
        }
    }
}  // End of namespace
