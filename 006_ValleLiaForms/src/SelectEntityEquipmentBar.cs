/*
 * A floating entity-selection bar with a tool window border, holding a parts split button with one
 * extra drop-down entry plus expand and narrow-down buttons. The constructor builds the controls
 * and tooltips. OnShown registers the bar with Application.FormManager and OnClosed removes it.
 * The bar shows without taking activation, a press on its controls hands activation back to the
 * main form, and a right-click closes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms
{
    /// <summary>
    /// 機器モード エンティティ選択オプション（系統エッジ線なし）
    /// </summary>
    public partial class SelectEntityEquipmentBar : Form, IMainFormSelectBarItem, IHelpTopic
    {
        private Controls.MiniTitle miniTitle1;
        private Label label2;
        private Controls.CommandButton narrowDownButton;
        private Controls.CommandButton expandButton;
        private Controls.CommandSplitButton partsButton;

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

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelectEntityEquipmentBar()
        {
            // If any step throws, the half-built form is disposed and the exception is rethrown
            // with its original stack.
            try
            {
                this.InitializeComponent();
                // Runs after InitializeComponent, so the controls it adjusts already exist.
                Application.DpiHelper.SetupDefaultFont(this);

                // Adds one drop-down entry to partsButton; its main click keeps the SameParts
                // command set in the designer.
                partsButton.Add("Cmd.Operation.SamePartsKind", string.Empty, "同じ種類");
                // partsButton takes its tooltip from a fixed key, while the two plain buttons take
                // theirs from their command names.
                Application.ToolTip.Set(this.partsButton, "SelectEntityBar.SameParts", true);
                Application.ToolTip.SetByCommand(this.expandButton, this.expandButton.Command, true);
                Application.ToolTip.SetByCommand(this.narrowDownButton, this.narrowDownButton.Command, true);
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 自身の Form を取得します
        /// </summary>
        public Form Form
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// 状態を更新します
        /// </summary>
        public void UpdateState()
        {
            // Only the three command buttons are refreshed; the labels have no state here.
            this.partsButton.UpdateState();
            this.expandButton.UpdateState();
            this.narrowDownButton.UpdateState();
        }

        /// <summary>
        /// 属性値を設定します
        /// </summary>
        /// <param name="dataList">属性値</param>
        /// <param name="command">コマンド</param>
        /// <param name="valueListCreator">値リスト作成オブジェクト</param>
        public void SetProperty(PropertyDataList dataList, string command, IMainFormSelectBarValueListCreator valueListCreator)
        {
        }

        /// <summary>
        /// ヘルプのトピックを取得します
        /// </summary>
        /// <returns>ヘルプのトピック</returns>
        public string GetHelpTopic()
        {
            // Returns the same mini tool bar topic as the property equipment bar.
            return "Guide.MiniToolBar";
        }

        #region プロパティ
        /// <summary>
        /// アクティブにならないで表示するかを取得します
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

            // Registration comes after the nudge; OnClosed undoes it with FormManager.Remove.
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
            // Activation goes back to the main form only while the bar holds focus. A press on
            // partsButton while its drop-down part is hot is exempt, so the bar keeps activation
            // in that case.
            if (this.ContainsFocus)
            {
                if (sender != this.partsButton || !this.partsButton.IsHotDropDownButton())
                {
                    ((Form)Application.MainForm).Activate();
                }
            }

            // A right-click on any wired control closes the bar, which runs OnClosed and
            // unregisters it.
            if (e.Button == MouseButtons.Right)
            {
                Close();
            }
        }
        #endregion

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
