/*
 * Shows a ribbon panel with two split buttons, Append and Cancel, whose checked states together
 * encode the viewport selection mode: Append checked reads as Append, Cancel checked as Cancel,
 * neither as Select. A button click toggles that button, clears the other and raises
 * ViewportSelectModeChenged. UpdateState lets a held Ctrl or Shift key switch the mode for the
 * time the key is held. It saves the earlier states in isAppend and isCancel and restores them on
 * release, with isKeyDown marking an active override. Each button's drop-down part opens a
 * one-item menu whose item raises AllAppendView or AllCancelView.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ビューポートのアクティブ選択パネルクラスです。
    /// </summary>
    public sealed class ViewportResizeSelectPanel : UserControl, IRibbonItemPanel
    {
        /// <summary>
        /// ビューポートの選択モードを指定する列挙型です。
        /// </summary>
        public enum ViewportSelectModeType
        {
            /// <summary>
            /// Reported when neither button is checked; it is also the mode EnabledButton forces
            /// when the buttons are disabled.
            /// </summary>
            Select = 0,
            Append = 1,
            Cancel = 2,
        }

        private SplitFlatButton splitFlatButtonAppendView;
        private SplitFlatButton splitFlatButtonCancelView;
        private ContextMenuStrip appendViewContextMenuStrip;
        private ToolStripMenuItem allAppendViewToolStripMenuItem;
        private ContextMenuStrip cancelViewContextMenuStrip;
        private ToolStripMenuItem allCancelViewToolStripMenuItem;
        private IContainer components;
        /// <summary>
        /// Saved checked states of the two buttons. They are written when a key override starts and
        /// after every button click, and copied back to the buttons when UpdateState sees the keys
        /// released.
        /// </summary>
        private bool isAppend;
        private bool isCancel;
        /// <summary>
        /// True while a Ctrl or Shift override is in effect. It stops repeated UpdateState calls
        /// from toggling again and tells the no-key branch that a restore is due.
        /// </summary>
        private bool isKeyDown;
        /// <summary>
        /// Delegate fields behind the three events; each is null until a handler is added.
        /// </summary>
        private EventHandler viewportSelectModeChengedHandler;
        private EventHandler allAppendViewHandler;
        private EventHandler allCancelViewHandler;

        /// <summary>
        /// ViewportResizeSelectPanelクラスの新しいインスタンスを初期化します。
        /// </summary>
        public ViewportResizeSelectPanel()
        {
            // Lets the finally block dispose the partly built control if InitializeComponent or
            // the font setup throws.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont((ContainerControl)this);
                this.Text = "ビューの選択";
                this.isKeyDown = false;
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    base.Dispose(true);
            }
        }

        private void DisposeComponents()
        {
            // Disposing the container also disposes both context menus created with it; the
            // buttons are child controls and are disposed with the base control.
            IContainer icontainer = this.components;
            if (icontainer != null)
                icontainer.Dispose();
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Builds the two split buttons and their menus and applies localized resources for layout
        /// and text. It wires each button's main click, each button's drop-down click and each menu
        /// item's click to the handlers below. Layout is suspended on the menus and the panel so
        /// all property changes take effect in one pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = (IContainer)new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ViewportResizeSelectPanel));
            this.splitFlatButtonCancelView = new SplitFlatButton();
            this.splitFlatButtonAppendView = new SplitFlatButton();
            this.appendViewContextMenuStrip = new ContextMenuStrip(this.components);
            this.allAppendViewToolStripMenuItem = new ToolStripMenuItem();
            this.cancelViewContextMenuStrip = new ContextMenuStrip(this.components);
            this.allCancelViewToolStripMenuItem = new ToolStripMenuItem();
            this.appendViewContextMenuStrip.SuspendLayout();
            this.cancelViewContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            componentResourceManager.ApplyResources((object)this.splitFlatButtonCancelView, "splitFlatButtonCancelView");
            this.splitFlatButtonCancelView.ButtonImageKey = "Cmd.Operation.ChangeCancelMode";
            this.splitFlatButtonCancelView.FlatStyle = false;
            this.splitFlatButtonCancelView.HelpTopic = (string)null;
            this.splitFlatButtonCancelView.Name = "splitFlatButtonCancelView";
            this.splitFlatButtonCancelView.ShowImage = true;
            this.splitFlatButtonCancelView.DropDownButtonClick += new EventHandler(this.SplitFlatButtonCancelView_DropDownButtonClick);
            this.splitFlatButtonCancelView.ButtonClick += new EventHandler(this.SplitFlatButtonCancelView_ButtonClick);
            componentResourceManager.ApplyResources((object)this.splitFlatButtonAppendView, "splitFlatButtonAppendView");
            this.splitFlatButtonAppendView.ButtonImageKey = "Cmd.Operation.ChangeAppendMode";
            this.splitFlatButtonAppendView.FlatStyle = false;
            this.splitFlatButtonAppendView.HelpTopic = (string)null;
            this.splitFlatButtonAppendView.Name = "splitFlatButtonAppendView";
            this.splitFlatButtonAppendView.ShowImage = true;
            this.splitFlatButtonAppendView.DropDownButtonClick += new EventHandler(this.SplitFlatButtonAppendView_DropDownButtonClick);
            this.splitFlatButtonAppendView.ButtonClick += new EventHandler(this.SplitFlatButtonAppendView_ButtonClick);
            componentResourceManager.ApplyResources((object)this.appendViewContextMenuStrip, "appendViewContextMenuStrip");
            this.appendViewContextMenuStrip.Items.AddRange(new ToolStripItem[1]
            {
                (ToolStripItem) this.allAppendViewToolStripMenuItem
            });
            this.appendViewContextMenuStrip.Name = "settingContextMenuStrip";
            this.appendViewContextMenuStrip.ShowImageMargin = false;
            componentResourceManager.ApplyResources((object)this.allAppendViewToolStripMenuItem, "allAppendViewToolStripMenuItem");
            this.allAppendViewToolStripMenuItem.Name = "allAppendViewToolStripMenuItem";
            this.allAppendViewToolStripMenuItem.Click += new EventHandler(this.AllAppendViewToolStripMenuItem_Click);
            componentResourceManager.ApplyResources((object)this.cancelViewContextMenuStrip, "cancelViewContextMenuStrip");
            this.cancelViewContextMenuStrip.Items.AddRange(new ToolStripItem[1]
            {
                (ToolStripItem) this.allCancelViewToolStripMenuItem
            });
            this.cancelViewContextMenuStrip.Name = "settingContextMenuStrip";
            this.cancelViewContextMenuStrip.ShowImageMargin = false;
            componentResourceManager.ApplyResources((object)this.allCancelViewToolStripMenuItem, "allCancelViewToolStripMenuItem");
            this.allCancelViewToolStripMenuItem.Name = "allCancelViewToolStripMenuItem";
            this.allCancelViewToolStripMenuItem.Click += new EventHandler(this.AllCancelViewToolStripMenuItem_Click);
            componentResourceManager.ApplyResources((object)this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add((Control)this.splitFlatButtonAppendView);
            this.Controls.Add((Control)this.splitFlatButtonCancelView);
            this.Name = "ViewportResizeSelectPanel";
            this.appendViewContextMenuStrip.ResumeLayout(false);
            this.cancelViewContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// アクティブビューのビューポート選択モードを取得または設定します。
        /// </summary>
        public ViewportResizeSelectPanel.ViewportSelectModeType ViewportSelectMode
        {
            get
            {
                // Append is checked first, then Cancel, and Select is the fallback.
                ViewportResizeSelectPanel.ViewportSelectModeType selectModeType = !this.splitFlatButtonAppendView.Checked ? (!this.splitFlatButtonCancelView.Checked ? ViewportResizeSelectPanel.ViewportSelectModeType.Select : ViewportResizeSelectPanel.ViewportSelectModeType.Cancel) : ViewportResizeSelectPanel.ViewportSelectModeType.Append;
                GC.KeepAlive((object)this);
                return selectModeType;
            }
            set
            {
                // Checks the buttons from the value, so Select leaves both unchecked. It drops any
                // pending key override and saved states, and it raises no
                // ViewportSelectModeChenged.
                this.splitFlatButtonAppendView.Checked = value == ViewportResizeSelectPanel.ViewportSelectModeType.Append;
                this.splitFlatButtonCancelView.Checked = value == ViewportResizeSelectPanel.ViewportSelectModeType.Cancel;
                this.isKeyDown = false;
                this.isAppend = false;
                this.isCancel = false;
            }
        }

        /// <summary>
        /// パネルのボタン有効状態を取得または設定します。
        /// </summary>
        public bool EnabledButton
        {
            get
            {
                // Reads only the Append button, since the setter keeps both buttons in step.
                bool enabled = this.splitFlatButtonAppendView.Enabled;
                GC.KeepAlive((object)this);
                return enabled;
            }
            set
            {
                this.splitFlatButtonAppendView.Enabled = value;
                this.splitFlatButtonCancelView.Enabled = value;
                // Disabling also resets the mode to Select, which clears any key override;
                // enabling leaves the mode unchanged.
                if (value)
                    return;
                this.ViewportSelectMode = ViewportResizeSelectPanel.ViewportSelectModeType.Select;
            }
        }

        /// <summary>
        /// 選択モードが変更されたときに発生します。
        /// </summary>
        public event EventHandler ViewportSelectModeChenged
        {
            // Add and remove lock on this instance, so concurrent subscriptions cannot lose a
            // combined delegate.
            [MethodImpl(MethodImplOptions.Synchronized)] add
            {
                this.viewportSelectModeChengedHandler = (EventHandler)Delegate.Combine((Delegate)this.viewportSelectModeChengedHandler, (Delegate)value);
                GC.KeepAlive((object)this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)] remove
            {
                this.viewportSelectModeChengedHandler = (EventHandler)Delegate.Remove((Delegate)this.viewportSelectModeChengedHandler, (Delegate)value);
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// 現行ビューに追加モードを適用したときに発生します。
        /// </summary>
        public event EventHandler AllAppendView
        {
            [MethodImpl(MethodImplOptions.Synchronized)] add
            {
                this.allAppendViewHandler = (EventHandler)Delegate.Combine((Delegate)this.allAppendViewHandler, (Delegate)value);
                GC.KeepAlive((object)this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)] remove
            {
                this.allAppendViewHandler = (EventHandler)Delegate.Remove((Delegate)this.allAppendViewHandler, (Delegate)value);
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// 現行ビューに切取モードを適用したときに発生します。
        /// </summary>
        public event EventHandler AllCancelView
        {
            [MethodImpl(MethodImplOptions.Synchronized)] add
            {
                this.allCancelViewHandler = (EventHandler)Delegate.Combine((Delegate)this.allCancelViewHandler, (Delegate)value);
                GC.KeepAlive((object)this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)] remove
            {
                this.allCancelViewHandler = (EventHandler)Delegate.Remove((Delegate)this.allCancelViewHandler, (Delegate)value);
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Invokes the attached handlers; with none attached, nothing happens.
        /// </summary>
        protected void raise_ViewportSelectModeChenged(object sender, EventArgs e)
        {
            this.viewportSelectModeChengedHandler?.Invoke(sender, e);
        }

        protected void raise_AllAppendView(object sender, EventArgs e)
        {
            this.allAppendViewHandler?.Invoke(sender, e);
        }

        protected void raise_AllCancelView(object sender, EventArgs e)
        {
            this.allCancelViewHandler?.Invoke(sender, e);
        }

        /// <summary>
        /// パネルの表示状態を最新の選択状態に更新します。
        /// </summary>
        /// <param name="stateChanged">状態の変更有無。</param>
        public void UpdateState(bool stateChanged)
        {
            // Does nothing while the buttons are disabled, because disabling already cleared any
            // override through the ViewportSelectMode setter.
            if (!this.EnabledButton)
                return;
            // Ctrl and Shift together neither start nor end an override, so the current state
            // holds until both keys are released.
            if (ValleLia.Application.ModifierKeys.Ctrl && ValleLia.Application.ModifierKeys.Shift)
                return;
            if (ValleLia.Application.ModifierKeys.Ctrl)
            {
                // Only the first call made while Ctrl is held acts; later calls return here until
                // the key is released.
                if (this.isKeyDown)
                    return;
                this.isKeyDown = true;
                // Saves the current states so the no-key branch can put them back.
                this.isAppend = this.splitFlatButtonAppendView.Checked;
                this.isCancel = this.splitFlatButtonCancelView.Checked;
                // Ctrl toggles Append: from Append it goes to Select, and from Select or Cancel it
                // goes to Append. For example, with Cancel checked and Ctrl pressed, Append
                // becomes checked and Cancel cleared, and on release Cancel comes back.
                if (this.splitFlatButtonAppendView.Checked)
                    this.splitFlatButtonAppendView.Checked = false;
                else
                {
                    this.splitFlatButtonAppendView.Checked = true;
                    this.splitFlatButtonCancelView.Checked = false;
                }
                // Handlers receive a null sender and null args here, whereas button clicks pass
                // their own on.
                this.raise_ViewportSelectModeChenged((object)null, (EventArgs)null);
            }
            else if (ValleLia.Application.ModifierKeys.Shift)
            {
                if (this.isKeyDown)
                    return;
                this.isKeyDown = true;
                this.isAppend = this.splitFlatButtonAppendView.Checked;
                this.isCancel = this.splitFlatButtonCancelView.Checked;
                // Shift mirrors Ctrl for Cancel: from Cancel it goes to Select, and from any other
                // mode it goes to Cancel.
                if (this.splitFlatButtonCancelView.Checked)
                    this.splitFlatButtonCancelView.Checked = false;
                else
                {
                    this.splitFlatButtonAppendView.Checked = false;
                    this.splitFlatButtonCancelView.Checked = true;
                }
                this.raise_ViewportSelectModeChenged((object)null, (EventArgs)null);
            }
            else
            {
                // With no key held, only a pending override is acted on; otherwise the call
                // changes nothing.
                if (!this.isKeyDown)
                    return;
                this.isKeyDown = false;
                // Restores the states saved when the key went down and reports the change.
                this.splitFlatButtonAppendView.Checked = this.isAppend;
                this.splitFlatButtonCancelView.Checked = this.isCancel;
                this.raise_ViewportSelectModeChenged((object)null, (EventArgs)null);
            }
        }

        private void SplitFlatButtonCancelView_DropDownButtonClick(object sender, EventArgs e)
        {
            // Opens the menu under the button by offsetting it by the button's height from its
            // top-left corner.
            this.cancelViewContextMenuStrip.Show((Control)this.splitFlatButtonCancelView, 0, this.splitFlatButtonCancelView.Height);
            GC.KeepAlive((object)this);
        }

        private void SplitFlatButtonAppendView_DropDownButtonClick(object sender, EventArgs e)
        {
            this.appendViewContextMenuStrip.Show((Control)this.splitFlatButtonAppendView, 0, this.splitFlatButtonAppendView.Height);
            GC.KeepAlive((object)this);
        }

        private void SplitFlatButtonAppendView_ButtonClick(object sender, EventArgs e)
        {
            // Toggles Append and always clears Cancel, so a second click returns to Select.
            this.splitFlatButtonAppendView.Checked = !this.splitFlatButtonAppendView.Checked;
            this.splitFlatButtonCancelView.Checked = false;
            this.raise_ViewportSelectModeChenged(sender, e);
            // Saved states follow the click, so a later key release restores the clicked mode
            // rather than an older one.
            this.isAppend = this.splitFlatButtonAppendView.Checked;
            this.isCancel = this.splitFlatButtonCancelView.Checked;
            GC.KeepAlive((object)this);
        }

        private void SplitFlatButtonCancelView_ButtonClick(object sender, EventArgs e)
        {
            this.splitFlatButtonAppendView.Checked = false;
            // Mirrors the Append click: Append is cleared and Cancel toggles.
            this.splitFlatButtonCancelView.Checked = !this.splitFlatButtonCancelView.Checked;
            this.raise_ViewportSelectModeChenged(sender, e);
            this.isAppend = this.splitFlatButtonAppendView.Checked;
            this.isCancel = this.splitFlatButtonCancelView.Checked;
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Only forwards the click; applying the mode to the views is left to AllAppendView
        /// handlers.
        /// </summary>
        private void AllAppendViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.raise_AllAppendView(sender, e);
        }

        private void AllCancelViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.raise_AllCancelView(sender, e);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override sealed void Dispose(bool disposing)
        {
            // On the disposing path the menus' container is disposed first, and the finally still
            // disposes the base control if that throws. The other path skips the container.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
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
