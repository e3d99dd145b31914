/*
 * A Windows Forms user control serving as a command's child panel, holding a single start button.
 * Clicking the button re-raises the click as StartButtonClicked, with the panel as sender.
 * AcquireParameters and UpdateParameters are empty virtual hooks. The constructor builds the
 * layout, applies the default font and sets the title. Disposal releases the components container
 * before the base control.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Primitives;
using ValleLia.Forms.Controls;
using ValleLia.Commands;

namespace ValleLia.Commands.Drawing {
    /// <summary>
    /// スペース作成コマンドのADDパネル
    /// </summary>
    public class RoomSpecificationFromBLoopPanel : UserControl, ICommandChildPanel {
        /// <summary>
        /// The only child control; its ButtonClick is wired to StartButton_ButtonClick in
        /// InitializeComponent.
        /// </summary>
        private FlatButton startButton;
        /// <summary>
        /// Never assigned here, so it can be null; DisposeComponents checks for that.
        /// </summary>
        private Container components;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RoomSpecificationFromBLoopPanel() {
            // If any setup step throws, the partly built control is disposed before the exception
            // is rethrown.
            try {
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);

                this.Text = "諸元情報";
            }
            catch { base.Dispose(true); throw; }
        }
        /// <summary>
        /// Dispose
        /// </summary>
        private void DisposeComponents() { if (components != null) { components.Dispose(); } GC.KeepAlive(this); }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationFromBLoopPanel));
            this.startButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // startButton
            // 
            this.startButton.ButtonImageKey = "Cmd.Operation.Enter";
            resources.ApplyResources(this.startButton, "startButton");
            this.startButton.FlatStyle = false;
            this.startButton.Name = "startButton";
            this.startButton.ShowImage = true;
            this.startButton.ButtonClick += new System.EventHandler(this.StartButton_ButtonClick);
            // 
            // RoomSpecificationFromBLoopPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.startButton);
            this.Name = "RoomSpecificationFromBLoopPanel";
            this.ResumeLayout(false);
        }
        /// <summary>
        /// StartButtonClickedイベントの宣言
        /// </summary>
        public event EventHandler StartButtonClicked;
        /// <summary>
        /// StartButtonClickedイベントの実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void RaiseStartButtonClickedEvent(object sender, EventArgs e) {
            // The null check means a click with no subscribers does nothing instead of throwing.
            if (StartButtonClicked != null) StartButtonClicked(sender, e);
        }
        /// <summary>
        /// 開始ボタンクリック時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartButton_ButtonClick(object sender, EventArgs e) {
            // The sender is replaced with this panel, so listeners get the panel rather than the
            // inner button.
            RaiseStartButtonClickedEvent(this, EventArgs.Empty);
        }
        #region ICommandChildPanel メンバ

        /// <summary>
        /// パラメータ構造体からの値の読み込み
        /// </summary>
        public virtual void AcquireParameters() {
        }
        /// <summary>
        /// パラメータ構造体への値の設定
        /// </summary>
        public virtual void UpdateParameters() {
        }
        #endregion
        /// <summary>
        /// 後始末
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                // The finally block ensures base disposal still runs if releasing the components
                // throws.
                try {
                    DisposeComponents();
                }
                finally {
                    base.Dispose(disposing);
                }
            } else {
                base.Dispose(disposing);
            }
        }
    }
}
