/*
 * Provides a panel of four large vertical image buttons for the viewport clipping commands: set,
 * edit, divide and reset. The constructor marks the button whose command name matches the string
 * passed in. Each button's ButtonClick goes through a private handler and a raise_ method to a
 * public event of the panel. Owners subscribe to those events to react. In this code the panel
 * itself runs no command.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    public class ViewportClipCommandPanel : UserControl
    {
        /// <summary>
        /// クリッピング編集
        /// </summary>
        private FlatButton viewportClipEditButton;

        /// <summary>
        /// クリッピング設定
        /// </summary>
        private FlatButton viewportClipSetButton;

        /// <summary>
        /// クリッピング分割
        /// </summary>
        private FlatButton viewportClipDivideButton;

        /// <summary>
        /// クリッピング解除
        /// </summary>
        private FlatButton viewportClipResetButton;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// クリッピング設定
        /// </summary>
        private EventHandler viewportClipSetButtonClick;

        /// <summary>
        /// クリッピング編集
        /// </summary>
        private EventHandler viewportClipEditButtonClick;

        /// <summary>
        /// クリッピング分割
        /// </summary>
        private EventHandler viewportClipDivideButtonClick;

        /// <summary>
        /// クリッピング解除
        /// </summary>
        private EventHandler viewportClipResetButtonClick;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="command">現在の状態に適したコマンド名</param>
        public ViewportClipCommandPanel(string command)
        {
            // isCompleted stays false if any step below throws. The finally block then releases
            // the half-built control instead of leaving it alive.
            bool isCompleted = false;
            try
            {
                // This call is required by the Windows.Forms Designer.
                this.InitializeComponent();

                // This call is required to set the font and size on this control.
                // Put any initialization after the InitializeComponent call
                DpiHelper.SetupDefaultFont(this);

                this.Text = "編集方法";

                // A button is checked only when command equals its name exactly. At most one can
                // be checked, and an unknown name or null leaves all four unchecked.
                this.viewportClipSetButton.Checked = command == "ViewportClipSet";
                this.viewportClipEditButton.Checked = command == "ViewportClipEdit";
                this.viewportClipDivideButton.Checked = command == "ViewportClipDivide";
                this.viewportClipResetButton.Checked = command == "ViewportClipReset";

                GC.KeepAlive(this);

                isCompleted = true;
            }
            finally
            {
                // Disposal runs only on the failure path. After a normal construction the caller
                // owns the control and its disposal.
                if (!isCompleted)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The container is released only on explicit disposal. The finally block ensures base
            // cleanup runs even if disposing the container throws.
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }

                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                // On the finalizer path only the base cleanup runs, and no managed objects are
                // touched.
                base.Dispose(disposing);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportClipCommandPanel));
            this.viewportClipEditButton = new FlatButton();
            this.viewportClipSetButton = new FlatButton();
            this.viewportClipDivideButton = new FlatButton();
            this.viewportClipResetButton = new FlatButton();
            this.SuspendLayout();
            // 
            // viewportClipEditButton
            // 
            resources.ApplyResources(this.viewportClipEditButton, "viewportClipEditButton");
            this.viewportClipEditButton.ButtonImageKey = "Cmd.Drawing.ViewportClipEdit";
            this.viewportClipEditButton.LargeImage = true;
            this.viewportClipEditButton.Name = "viewportClipEditButton";
            this.viewportClipEditButton.ShowImage = true;
            this.viewportClipEditButton.Vertical = true;
            this.viewportClipEditButton.ButtonClick += new EventHandler(this.ViewportClipEditButton_ButtonClick);
            // 
            // viewportClipSetButton
            // 
            resources.ApplyResources(this.viewportClipSetButton, "viewportClipSetButton");
            this.viewportClipSetButton.ButtonImageKey = "Cmd.Drawing.ViewportClipSet";
            this.viewportClipSetButton.LargeImage = true;
            this.viewportClipSetButton.Name = "viewportClipSetButton";
            this.viewportClipSetButton.ShowImage = true;
            this.viewportClipSetButton.Vertical = true;
            this.viewportClipSetButton.ButtonClick += new EventHandler(this.ViewportClipSetButton_ButtonClick);
            // 
            // viewportClipDivideButton
            // 
            resources.ApplyResources(this.viewportClipDivideButton, "viewportClipDivideButton");
            this.viewportClipDivideButton.ButtonImageKey = "Cmd.Drawing.ViewportClipDivide";
            this.viewportClipDivideButton.LargeImage = true;
            this.viewportClipDivideButton.Name = "viewportClipDivideButton";
            this.viewportClipDivideButton.ShowImage = true;
            this.viewportClipDivideButton.Vertical = true;
            this.viewportClipDivideButton.ButtonClick += new EventHandler(this.ViewportClipDivideButton_ButtonClick);
            // 
            // viewportClipResetButton
            // 
            resources.ApplyResources(this.viewportClipResetButton, "viewportClipResetButton");
            this.viewportClipResetButton.ButtonImageKey = "Cmd.Drawing.ViewportClipReset";
            this.viewportClipResetButton.LargeImage = true;
            this.viewportClipResetButton.Name = "viewportClipResetButton";
            this.viewportClipResetButton.ShowImage = true;
            this.viewportClipResetButton.Vertical = true;
            this.viewportClipResetButton.ButtonClick += new EventHandler(this.ViewportClipResetButton_ButtonClick);
            // 
            // ViewportClipCommandPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.viewportClipDivideButton);
            this.Controls.Add(this.viewportClipResetButton);
            this.Controls.Add(this.viewportClipSetButton);
            this.Controls.Add(this.viewportClipEditButton);
            this.Name = "ViewportClipCommandPanel";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// クリッピング設定
        /// </summary>
        public event EventHandler ViewportClipSetButtonClick
        {
            // Subscribers are kept in the private field that raise_ reads. Delegate.Combine and
            // Remove return new delegates, and removing a handler that was never added leaves the
            // field unchanged.
            add
            {
                this.viewportClipSetButtonClick = (EventHandler)Delegate.Combine(this.viewportClipSetButtonClick, value);
                GC.KeepAlive(this);
            }
            remove
            {
                this.viewportClipSetButtonClick = (EventHandler)Delegate.Remove(this.viewportClipSetButtonClick, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// クリッピング設定を発生
        /// </summary>
        /// <param name="value0">発生オブジェクト</param>
        /// <param name="value1">イベントの説明</param>
        protected void raise_ViewportClipSetButtonClick(object value0, EventArgs value1)
        {
            // Copying to a local before the null test means the invocation cannot see null even if
            // a handler is removed meanwhile. With no subscribers the click is simply dropped.
            EventHandler ev = viewportClipSetButtonClick;
            if (ev != null)
            {
                ev(value0, value1);
            }
        }

        /// <summary>
        /// クリッピング編集
        /// </summary>
        public event EventHandler ViewportClipEditButtonClick
        {
            add
            {
                // This uses the same storage pattern as ViewportClipSetButtonClick, with its own
                // field, so each button has independent subscribers.
                this.viewportClipEditButtonClick = (EventHandler)Delegate.Combine(this.viewportClipEditButtonClick, value);
                GC.KeepAlive(this);
            }
            remove
            {
                this.viewportClipEditButtonClick = (EventHandler)Delegate.Remove(this.viewportClipEditButtonClick, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// クリッピング編集を発生
        /// </summary>
        /// <param name="value0">発生オブジェクト</param>
        /// <param name="value1">イベントの説明</param>
        protected void raise_ViewportClipEditButtonClick(object value0, EventArgs value1)
        {
            // This uses the same local-copy null check as the set event; with no subscribers the
            // edit click is ignored.
            EventHandler ev = viewportClipEditButtonClick;
            if (ev != null)
            {
                ev(value0, value1);
            }
        }

        /// <summary>
        /// クリッピング分割
        /// </summary>
        public event EventHandler ViewportClipDivideButtonClick
        {
            add
            {
                // Divide subscribers go to their own field; handlers for the other three buttons
                // never receive divide clicks.
                this.viewportClipDivideButtonClick = (EventHandler)Delegate.Combine(this.viewportClipDivideButtonClick, value);
                GC.KeepAlive(this);
            }
            remove
            {
                this.viewportClipDivideButtonClick = (EventHandler)Delegate.Remove(this.viewportClipDivideButtonClick, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// クリッピング分割を発生
        /// </summary>
        /// <param name="value0">発生オブジェクト</param>
        /// <param name="value1">イベントの説明</param>
        protected void raise_ViewportClipDivideButtonClick(object value0, EventArgs value1)
        {
            // This uses the same local-copy invocation; nothing happens when no divide handler is
            // attached.
            EventHandler ev = viewportClipDivideButtonClick;
            if (ev != null)
            {
                ev(value0, value1);
            }
        }

        /// <summary>
        /// クリッピング解除
        /// </summary>
        public event EventHandler ViewportClipResetButtonClick
        {
            add
            {
                // Reset subscribers go to their own field, as for the other three events.
                this.viewportClipResetButtonClick = (EventHandler)Delegate.Combine(this.viewportClipResetButtonClick, value);
                GC.KeepAlive(this);
            }
            remove
            {
                this.viewportClipResetButtonClick = (EventHandler)Delegate.Remove(this.viewportClipResetButtonClick, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// クリッピング解除を発生
        /// </summary>
        /// <param name="value0">発生オブジェクト</param>
        /// <param name="value1">イベントの説明</param>
        protected void raise_ViewportClipResetButtonClick(object value0, EventArgs value1)
        {
            // This uses the same local-copy invocation; nothing happens when no reset handler is
            // attached.
            EventHandler ev = viewportClipResetButtonClick;
            if (ev != null)
            {
                ev(value0, value1);
            }
        }

        /// <summary>
        /// コマンドの選択
        /// </summary>
        /// <param name="sender">発生オブジェクト</param>
        /// <param name="e">イベントの説明</param>
        private void ViewportClipSetButton_ButtonClick(object sender, System.EventArgs e)
        {
            // Passes on the sender and arguments received from the button's ButtonClick unchanged,
            // so subscribers see what the button sent.
            this.raise_ViewportClipSetButtonClick(sender, e);
        }

        /// <summary>
        /// コマンドの選択
        /// </summary>
        /// <param name="sender">発生オブジェクト</param>
        /// <param name="e">イベントの説明</param>
        private void ViewportClipEditButton_ButtonClick(object sender, System.EventArgs e)
        {
            // Wired in InitializeComponent to the edit button; forwards to
            // ViewportClipEditButtonClick with the original sender.
            this.raise_ViewportClipEditButtonClick(sender, e);
        }

        /// <summary>
        /// コマンドの選択
        /// </summary>
        /// <param name="sender">発生オブジェクト</param>
        /// <param name="e">イベントの説明</param>
        private void ViewportClipDivideButton_ButtonClick(object sender, System.EventArgs e)
        {
            // Wired in InitializeComponent to the divide button; forwards to
            // ViewportClipDivideButtonClick with the original sender.
            this.raise_ViewportClipDivideButtonClick(sender, e);
        }

        /// <summary>
        /// コマンドの選択
        /// </summary>
        /// <param name="sender">発生オブジェクト</param>
        /// <param name="e">イベントの説明</param>
        private void ViewportClipResetButton_ButtonClick(object sender, System.EventArgs e)
        {
            // Wired in InitializeComponent to the reset button; forwards to
            // ViewportClipResetButtonClick with the original sender.
            this.raise_ViewportClipResetButtonClick(sender, e);
        }
    }
}
