/*
 * A floating entity-selection bar with a parts split button carrying three extra drop-down
 * entries, expand and narrow-down buttons, and a split button for the viewport bar. The
 * constructor builds the controls, switches to a tool window border and sets tooltips. OnShown
 * registers the bar with Application.FormManager and OnClosed removes it. It shows without taking
 * activation. Presses on controls other than the viewport button hand activation back to the main
 * form, and a right-click closes the bar. The viewport split button either sends its command to
 * the main form or opens a menu under itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Forms
{
    /// <summary>
    /// 縦平面図モードＭＤＩクライアント表示情報エンティティ選択オプション
    /// </summary>
    public partial class SelectEntityPropertyEquipmentBar : Form, IMainFormSelectBarItem, IHelpTopic
    {
        #region メンバ

        private MiniTitle miniTitle1;
        private Label label2;
        private Label label4;
        private CommandSplitButton partsButton;
        private CommandButton expandButton;
        private SplitFlatButton viewportBarSplitButton;
        private CommandButton narrowDownButton;
        /// <summary>
        /// コマンド名
        /// </summary>
        private string command;

        /// <summary>
        /// サイズ１パラメータ名
        /// </summary>
        private string size1ParameterName;

        /// <summary>
        /// サイズ１値
        /// </summary>
        private string size1Value;

        /// <summary>
        /// サイズ２パラメータ名
        /// </summary>
        private string size2ParameterName;

        /// <summary>
        /// サイズ２値
        /// </summary>
        private string size2Value;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelectEntityPropertyEquipmentBar()
        {
            // On failure the partly built form is disposed, then the exception is rethrown with
            // its stack.
            try
            {
                this.InitializeComponent();

                // Replaces the designer's None border with a tool window border.
                this.FormBorderStyle = FormBorderStyle.FixedToolWindow;

                Application.DpiHelper.SetupDefaultFont(this);

                // Three extra drop-down entries; the button's main command stays SameParts from
                // the designer.
                this.partsButton.Add("Cmd.Operation.SamePartsContainer", string.Empty, "同じ部材(系統内)");
                this.partsButton.Add("Cmd.Operation.SamePartsKind", string.Empty, "同じ種類");
                this.partsButton.Add("Cmd.Operation.SamePartsKindContainer", string.Empty, "同じ種類(系統内)");
                Application.ToolTip.SetByCommand(this.partsButton, this.partsButton.Command, true);
                Application.ToolTip.SetByCommand(this.expandButton, this.expandButton.Command, true);
                Application.ToolTip.SetByCommand(this.narrowDownButton, this.narrowDownButton.Command, true);
                // The viewport split button has no Command set, so its tooltip comes from a fixed
                // key.
                Application.ToolTip.Set(this.viewportBarSplitButton, "SelectEntityBar.ViewportBar", true);
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。<br />
        /// このメソッドの内容をコード エディタで変更しないでください。<br />
        /// InitializeComponent はフォームのコンストラクタより呼ばれます。<br />
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectEntityPropertyEquipmentBar));
            this.miniTitle1 = new ValleLia.Forms.Controls.MiniTitle();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.partsButton = new ValleLia.Forms.Controls.CommandSplitButton();
            this.expandButton = new ValleLia.Forms.Controls.CommandButton();
            this.narrowDownButton = new ValleLia.Forms.Controls.CommandButton();
            this.viewportBarSplitButton = new ValleLia.Forms.Controls.SplitFlatButton();
            this.SuspendLayout();
            // 
            // miniTitle1
            // 
            resources.ApplyResources(this.miniTitle1, "miniTitle1");
            this.miniTitle1.Name = "miniTitle1";
            this.miniTitle1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.label2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            this.label4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            // 
            // partsButton
            // 

            this.partsButton.Command = "Cmd.Operation.SameParts";
            this.partsButton.HelpTopic = null;
            this.partsButton.HorizontalSplitSize = 20;
            resources.ApplyResources(this.partsButton, "partsButton");
            this.partsButton.Name = "partsButton";
            this.partsButton.ShowImage = true;
            this.partsButton.ShowText = false;
            this.partsButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            // 
            // expandButton
            // 
            this.expandButton.CaptionButtonMode = false;
            this.expandButton.Command = "Cmd.Operation.Expand";
            resources.ApplyResources(this.expandButton, "expandButton");
            this.expandButton.Name = "expandButton";
            this.expandButton.ShowImage = true;
            this.expandButton.ShowText = false;
            this.expandButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            // 
            // narrowDownButton
            // 
            this.narrowDownButton.CaptionButtonMode = false;
            this.narrowDownButton.Command = "Cmd.Operation.NarrowDown";
            resources.ApplyResources(this.narrowDownButton, "narrowDownButton");
            this.narrowDownButton.Name = "narrowDownButton";
            this.narrowDownButton.ShowImage = true;
            this.narrowDownButton.ShowText = false;
            this.narrowDownButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            // 
            // viewportBarSplitButton
            // 
            this.viewportBarSplitButton.ButtonImageKey = "Cmd.Drawing.ViewportBarShow";
            this.viewportBarSplitButton.HelpTopic = null;
            resources.ApplyResources(this.viewportBarSplitButton, "viewportBarSplitButton");
            this.viewportBarSplitButton.Name = "viewportBarSplitButton";
            this.viewportBarSplitButton.ShowImage = true;
            this.viewportBarSplitButton.ShowText = false;
            this.viewportBarSplitButton.DropDownButtonClick += new System.EventHandler(this.ViewportBarSplitButton_DropDownButtonClick);
            this.viewportBarSplitButton.ButtonClick += new System.EventHandler(this.ViewportBarSplitButton_ButtonClick);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.viewportBarSplitButton);
            this.Controls.Add(this.expandButton);
            this.Controls.Add(this.narrowDownButton);
            this.Controls.Add(this.partsButton);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.miniTitle1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SelectEntityPropertyEquipmentBar";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 自身の Form を取得する
        /// </summary>
        public Form Form
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// 状態を更新
        /// </summary>
        public void UpdateState()
        {
            // The viewport split button is not refreshed here.
            this.partsButton.UpdateState();
            this.expandButton.UpdateState();
            this.narrowDownButton.UpdateState();
        }

        /// <summary>
        /// 属性値を設定
        /// </summary>
        /// <param name="dataList">属性値</param>
        /// <param name="command">コマンド</param>
        /// <param name="valueListCreator">値リスト作成オブジェクト</param>
        public void SetProperty(
            PropertyDataList dataList,
            string command,
            IMainFormSelectBarValueListCreator valueListCreator)
        {
        }

        /// <summary>
        /// ヘルプトピック取得
        /// </summary>
        /// <returns>ヘルプのトピック</returns>
        public string GetHelpTopic()
        {
            // Returns the same mini tool bar topic as the equipment bar.
            return "Guide.MiniToolBar";
        }

        #region プロパティ
        /// <summary>
        /// アクティブにならないで表示するか
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                // True lets the bar appear without taking activation from the active window.
                return true;
            }
        }
        #endregion

        #region イベント

        /// <summary>
        /// フォームがはじめて表示されるときに発生するイベント
        /// </summary>
        /// <param name="e">イベント</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Moves the form one pixel right and back, so Left ends unchanged but the position
            // change is processed twice.
            this.Left++;
            this.Left--;

            Application.FormManager.AddBar(this);
        }

        /// <summary>
        /// Form が閉じられた後に発生するイベント
        /// </summary>
        /// <param name="e">イベント</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
        }

        /// <summary>
        /// コントロール上でマウス ボタンが押されたときに発生するイベント
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.ContainsFocus)
            {
                // Activation goes back to the main form only while the bar holds focus. A press on
                // partsButton while its drop-down part is hot is exempt, so the bar keeps
                // activation there.
                if (sender != this.partsButton || !this.partsButton.IsHotDropDownButton())
                {
                    ((Form)Application.MainForm).Activate();
                }
            }

            // A right-click on any wired control closes the bar; OnClosed then unregisters it.
            if (e.Button == MouseButtons.Right)
            {
                Close();
            }
        }

        #endregion
        /// <summary>
        /// ビューポートバーボタン
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void ViewportBarSplitButton_ButtonClick(object sender, EventArgs e)
        {
            const string command = "Cmd.Drawing.ViewportBarShow";
            // Sends the same command string that the button uses as its image key.
            Application.MainForm.OnCommand(command);
        }


        /// <summary>
        /// ビューポートバーボタンのドロップボタンのクリックイベント
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void ViewportBarSplitButton_DropDownButtonClick(object sender, EventArgs e)
        {
            ContextMenuStrip menu = ViewportBarMenuPanel.CreateContextMenuStrip(true);

            Rectangle rect = this.viewportBarSplitButton.ClientRectangle;
            // Anchors the menu at the button's bottom-left in its own client coordinates.
            // ClientRectangle.Left is 0, so a button 24 pixels high gives the point (0, 24).
            Point point = new Point(this.viewportBarSplitButton.ClientRectangle.Left, rect.Bottom);
            Application.ContextMenu.Show(menu, this.viewportBarSplitButton, point);
        }

        #region メインフォーム アクティブ化
        /// <summary>
        /// メインフォームをアクティブにします
        /// </summary>
        private void MainFormActivate()
        {
            ((Form)Application.MainForm).Activate();
        }
        #endregion
    }
}
