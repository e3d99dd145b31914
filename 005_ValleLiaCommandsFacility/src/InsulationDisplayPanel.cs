/*
 * A WinForms panel with two radio groups: show or hide, and a scope of all views, plan views only,
 * or the current view only. Each property setter writes every button in its group explicitly, so a
 * group never relies on a single click. The private Mode maps the scope group to an integer of
 * InsulationDisplayMode for storage, and AcquireParameters and UpdateParameters move IsShow and
 * Mode to and from Application.Parameters. Toggling show or hide relabels the scope buttons.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    public class InsulationDisplayPanel : UserControl, ICommandChildPanel
    {

        #region コンストラクタ

        /// <summary>
        /// If building the controls throws, the partly built panel is disposed before the exception
        /// is rethrown.
        /// </summary>
        public InsulationDisplayPanel()
        {
            try
            {
                InitializeComponent();
                // Runs after InitializeComponent because the controls must exist before their font
                // is set.
                Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "保温";
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        #endregion

        #region インスタンスメソッド

        /// <summary>
        /// 入力内容を表示形式を表示状態にするよう変更する。
        /// </summary>
        public bool IsShow
        {
            get
            {
                return showRadioButton.Checked;
            }
            set
            {
                // Writes both buttons, so setting IsShow to false checks hide and unchecks show.
                showRadioButton.Checked = value;
                hideRadioButton.Checked = !value;
            }
        }

        /// <summary>
        /// 入力内容を表示形式を非表示状態にするよう変更する。
        /// </summary>
        public bool IsHide
        {
            get
            {
                return hideRadioButton.Checked;
            }
            set
            {
                // This is the mirror of IsShow, so IsHide is true exactly when IsShow is false
                // after either setter runs.
                showRadioButton.Checked = !value;
                hideRadioButton.Checked = value;
            }
        }

        /// <summary>
        /// 入力内容を表示許可範囲をすべてのビューにするよう変更する。
        /// </summary>
        public bool IsAllViewport
        {
            get
            {
                return allRadioButton.Checked;
            }
            set
            {
                // Setting this to false unchecks all three scope buttons and leaves no scope
                // chosen. The Mode getter then falls back to all views.
                this.allRadioButton.Checked = value;
                this.planeRadioButton.Checked = !value;
                this.currentRadioButton.Checked = !value;
            }
        }

        /// <summary>
        /// 入力内容を表示許可範囲を平面ビューのみにするよう変更する。
        /// </summary>
        public bool IsTopPlaneViewportOnly
        {
            get
            {
                return planeRadioButton.Checked;
            }
            set
            {
                // Setting true checks only the plan button, and that is the branch
                // InsulationDisplay tests first.
                this.allRadioButton.Checked = !value;
                this.planeRadioButton.Checked = value;
                this.currentRadioButton.Checked = !value;
            }
        }

        /// <summary>
        /// 入力内容を表示許可範囲を現在ビューのみにするよう変更する
        /// </summary>
        public bool IsCurrentViewportOnly
        {
            get
            {
                return currentRadioButton.Checked;
            }
            set
            {
                // Each scope setter writes all three buttons, so only one of them ends up checked
                // when the value is true.
                this.allRadioButton.Checked = !value;
                this.planeRadioButton.Checked = !value;
                this.currentRadioButton.Checked = value;
            }
        }

        /// <summary>
        /// 表示モード取得
        /// </summary>
        private int Mode
        {
            get
            {
                // Tests all, then plan, then current. With no button checked the getter still
                // returns AllView, so a stored mode is always one of the three.
                if (IsAllViewport)
                    return ((int)InsulationDisplayMode.AllView);
                else if (IsTopPlaneViewportOnly)
                    return ((int)InsulationDisplayMode.TopPlaneViewOnly);
                else if (IsCurrentViewportOnly)
                    return ((int)InsulationDisplayMode.CurrentViewOnly);
                else
                    return ((int)InsulationDisplayMode.AllView);
            }
            set
            {
                // An integer outside the enum, for example 7 read from the parameters, falls to
                // the default and selects all views.
                switch ((InsulationDisplayMode)value)
                {
                    case InsulationDisplayMode.AllView:
                        this.IsAllViewport = true;
                        break;
                    case InsulationDisplayMode.TopPlaneViewOnly:
                        this.IsTopPlaneViewportOnly = true;
                        break;
                    case InsulationDisplayMode.CurrentViewOnly:
                        this.IsCurrentViewportOnly = true;
                        break;
                    default:
                        this.IsAllViewport = true;
                        break;
                }
            }
        }

        /// <summary>
        /// パネルの入力内容をデータベースから読み込む。
        /// </summary>
        public virtual void AcquireParameters()
        {
            // IsShow is loaded first. Its setter raises CheckedChanged, which relabels the scope
            // buttons before Mode picks one. The defaults are show and all views.
            this.IsShow = Application.Parameters.GetBoolean("Cmd.Facility.InsulationDisplayPanel.IsShow", true);
            this.Mode = Application.Parameters.GetInt32("Cmd.Facility.InsulationDisplayPanel.Mode", (int)InsulationDisplayMode.AllView);
        }

        /// <summary>
        /// パネルの入力内容を書き込み用データベースに書き込む。
        /// </summary>
        public virtual void UpdateParameters()
        {
            // Only the show flag and the integer Mode are stored. IsHide and the scope flags are
            // rebuilt from them on the next load.
            Application.Parameters.set_Boolean("Cmd.Facility.InsulationDisplayPanel.IsShow", this.IsShow);
            Application.Parameters.set_Int32("Cmd.Facility.InsulationDisplayPanel.Mode", this.Mode);
        }

        /// <summary>
        /// ラジオボタンのチェック状態が変更された際の処理を行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowHideChangeHandler(object sender, EventArgs e)
        {
            // A toggle raises CheckedChanged on both buttons, one becoming unchecked and one
            // checked. Returning for the unchecked sender relabels once, and reading IsShow
            // instead of the sender gives the same result whichever button fired last.
            RadioButton button = sender as RadioButton;
            if (button == null)
                return;
            if (!button.Checked)
                return;
            if (this.IsShow)
            {
                this.allRadioButton.Text = "すべてのビューで保温を表示する";
                this.planeRadioButton.Text = "平面ビューで保温を表示する";
                this.currentRadioButton.Text = "現在のビューのみで保温を表示する";
            }
            else
            {
                this.allRadioButton.Text = "すべてのビューで保温を非表示にする";
                this.planeRadioButton.Text = "平面ビューで保温を非表示にする";
                this.currentRadioButton.Text = "現在のビューのみで保温を非表示にする";
            }
        }

        /// <summary>
        /// コンポーネントが使用しているリソースを破棄、必要に応じてマネージリソースを解放する
        /// </summary>
        /// <param name="isDisposing">破棄の場合は true。ファイナライズの場合は false</param>
        protected override void Dispose(bool isDisposing)
        {
            try
            {
                // The components container is disposed only on an explicit dispose. The finally
                // block makes sure the base class is disposed even if that throws.
                if (isDisposing)
                    if (components != null)
                        components.Dispose();
            }
            finally
            {
                base.Dispose(isDisposing);
            }
        }

        /// <summary>
        /// コンポーネントの初期化
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InsulationDisplayPanel));
            this.panel2 = new Panel();
            this.currentRadioButton = new RadioButton();
            this.planeRadioButton = new RadioButton();
            this.allRadioButton = new RadioButton();
            this.hideRadioButton = new RadioButton();
            this.showRadioButton = new RadioButton();
            this.label1 = new Label();
            this.panel1 = new Panel();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.currentRadioButton);
            this.panel2.Controls.Add(this.planeRadioButton);
            this.panel2.Controls.Add(this.allRadioButton);
            this.panel2.Name = "panel2";
            // 
            // currentRadioButton
            // 
            resources.ApplyResources(this.currentRadioButton, "currentRadioButton");
            this.currentRadioButton.Name = "currentRadioButton";
            this.currentRadioButton.UseVisualStyleBackColor = true;
            // 
            // planeRadioButton
            // 
            resources.ApplyResources(this.planeRadioButton, "planeRadioButton");
            this.planeRadioButton.Name = "planeRadioButton";
            this.planeRadioButton.UseVisualStyleBackColor = true;
            // 
            // allRadioButton
            // 
            resources.ApplyResources(this.allRadioButton, "allRadioButton");
            this.allRadioButton.Checked = true;
            this.allRadioButton.Name = "allRadioButton";
            this.allRadioButton.TabStop = true;
            this.allRadioButton.UseVisualStyleBackColor = true;
            // 
            // hideRadioButton
            // 
            resources.ApplyResources(this.hideRadioButton, "hideRadioButton");
            this.hideRadioButton.Name = "hideRadioButton";
            this.hideRadioButton.UseVisualStyleBackColor = true;
            this.hideRadioButton.CheckedChanged += new System.EventHandler(ShowHideChangeHandler);
            // 
            // showRadioButton
            // 
            resources.ApplyResources(this.showRadioButton, "showRadioButton");
            this.showRadioButton.Checked = true;
            this.showRadioButton.Name = "showRadioButton";
            this.showRadioButton.TabStop = true;
            this.showRadioButton.UseVisualStyleBackColor = true;
            this.showRadioButton.CheckedChanged += new System.EventHandler(ShowHideChangeHandler);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label1.Name = "label1";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.hideRadioButton);
            this.panel1.Controls.Add(this.showRadioButton);
            this.panel1.Name = "panel1";
            // 
            // InsulationDisplayPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.Name = "InsulationDisplayPanel";
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region 変数定義
        private Panel panel2;
        private RadioButton planeRadioButton;
        private RadioButton allRadioButton;
        private RadioButton hideRadioButton;
        private RadioButton showRadioButton;
        private Label label1;
        private Panel panel1;
        private RadioButton currentRadioButton;
        /// <summary>
        /// Stays null unless a container is created, which is why Dispose checks it before use.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #endregion

    }
}
