/*
 * Provides the option panel of the linked-chart creation command. Three radio buttons choose which
 * data is collected, a start button begins creation, and a drop-down button opens
 * LinkedChartCreatePanelDropDown for the include-external option. User actions are re-raised as
 * the panel's own StartButtonClicked, CollectTypeChanged and IncludeExternalChanged events, each
 * with the panel as sender. AcquireParameters loads both settings from the application Parameters
 * store, and UpdateParameters writes them back under the same keys.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using RadioButton = ValleLia.Forms.Controls.RadioButton;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// リンク図作成パネル
    /// </summary>
    public class LinkedChartCreatePanel : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// 関連図データ集計対象
        /// </summary>
        public enum LinkEntityCollectType
        {
            /// <summary>全データ</summary>
            All,
            /// <summary>現在ビュー</summary>
            CurrentView,
            /// <summary>選択図形</summary>
            SelectEntities
        }

        private FlatButton startButton;
        private FlatButton optionButton;
        private RadioButton allRadioButton;
        private RadioButton currentViewRadioButton;
        private RadioButton selectEntitiesRadioButton;
        private System.ComponentModel.Container components = null;

        public LinkedChartCreatePanel()
        {
            // Builds the child controls and leaves allRadioButton checked, so CollectType starts
            // as All.
            InitializeComponent();

            // ダイアログフォント設定
            DpiHelper.SetupDefaultFont(this);

            // 開始
            Text = "開始";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkedChartCreatePanel));
            this.optionButton = new FlatButton();
            this.selectEntitiesRadioButton = new RadioButton();
            this.currentViewRadioButton = new RadioButton();
            this.allRadioButton = new RadioButton();
            this.startButton = new FlatButton();
            this.SuspendLayout();
            // 
            // optionButton
            // 
            resources.ApplyResources(this.optionButton, "optionButton");
            this.optionButton.DropDownButton = true;
            this.optionButton.FlatStyle = false;
            this.optionButton.Name = "optionButton";
            this.optionButton.ShowText = false;
            this.optionButton.ButtonClick += new EventHandler(this.OptionButton_ButtonClick);
            // 
            // selectEntitiesRadioButton
            // 
            resources.ApplyResources(this.selectEntitiesRadioButton, "selectEntitiesRadioButton");
            this.selectEntitiesRadioButton.Name = "selectEntitiesRadioButton";
            this.selectEntitiesRadioButton.UseVisualStyleBackColor = true;
            this.selectEntitiesRadioButton.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
            // 
            // currentViewRadioButton
            // 
            resources.ApplyResources(this.currentViewRadioButton, "currentViewRadioButton");
            this.currentViewRadioButton.Name = "currentViewRadioButton";
            this.currentViewRadioButton.UseVisualStyleBackColor = true;
            this.currentViewRadioButton.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
            // 
            // allRadioButton
            // 
            resources.ApplyResources(this.allRadioButton, "allRadioButton");
            this.allRadioButton.Checked = true;
            this.allRadioButton.Name = "allRadioButton";
            this.allRadioButton.TabStop = true;
            this.allRadioButton.UseVisualStyleBackColor = true;
            this.allRadioButton.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
            // 
            // startButton
            // 
            resources.ApplyResources(this.startButton, "startButton");
            this.startButton.ButtonImageKey = "Cmd.Operation.Enter";
            this.startButton.FlatStyle = false;
            this.startButton.Name = "startButton";
            this.startButton.ShowImage = true;
            this.startButton.ButtonClick += new EventHandler(this.StartButton_ButtonClick);
            // 
            // LinkedChartCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.optionButton);
            this.Controls.Add(this.allRadioButton);
            this.Controls.Add(this.currentViewRadioButton);
            this.Controls.Add(this.selectEntitiesRadioButton);
            this.Name = "LinkedChartCreatePanel";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Passes straight through to the start button, so callers can enable or disable starting
        /// without touching the control.
        /// </summary>
        public bool StartButtonEnabled
        {
            get { return startButton.Enabled; }
            set { startButton.Enabled = value; }
        }

        /// <summary>
        /// Not stored: the value is derived from the radio buttons. CurrentView is tested before
        /// SelectEntities, and All is returned whenever neither is checked, even if allRadioButton
        /// is also unchecked.
        /// </summary>
        public LinkEntityCollectType CollectType
        {
            get
            {
                if (currentViewRadioButton.Checked)
                    return LinkEntityCollectType.CurrentView;
                if (selectEntitiesRadioButton.Checked)
                    return LinkEntityCollectType.SelectEntities;
                return LinkEntityCollectType.All;
            }
            set
            {
                // Any value other than CurrentView or SelectEntities selects All, including an
                // undefined value cast from an integer.
                switch (value)
                {
                    case LinkEntityCollectType.CurrentView:
                        currentViewRadioButton.Checked = true;
                        break;
                    case LinkEntityCollectType.SelectEntities:
                        selectEntitiesRadioButton.Checked = true;
                        break;
                    default:
                        allRadioButton.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Kept only here, not in a control. The drop-down gets a copy when it opens and pushes
        /// changes back through DropDown_IncludeExternalChanged. Assigning it directly raises no
        /// event.
        /// </summary>
        public bool IncludeExternal { get; set; }

        public event EventHandler StartButtonClicked;

        /// <summary>
        /// With no subscribers, raising does nothing because of the null check.
        /// </summary>
        protected void raise_StartButtonClicked(object sender, EventArgs e)
        {
            if (StartButtonClicked != null)
                StartButtonClicked(sender, e);
        }

        public event EventHandler CollectTypeChanged;

        protected void raise_CollectTypeChanged(object sender, EventArgs e)
        {
            if (CollectTypeChanged != null)
                CollectTypeChanged(sender, e);
        }

        public event EventHandler IncludeExternalChanged;

        protected void raise_IncludeExternalChanged(object sender, EventArgs e)
        {
            if (IncludeExternalChanged != null)
                IncludeExternalChanged(sender, e);
        }

        /// <summary>
        /// パラメータ取得
        /// </summary>
        public virtual void AcquireParameters()
        {
            const string ctKey = "Cmd.Drawing.LinkedChartCreate.CollectType";
            // Missing entries fall back to All and false. Assigning CollectType checks the
            // matching radio button.
            CollectType = Parameters.GetEnum(ctKey, LinkEntityCollectType.All);
            const string ieKey = "Cmd.Drawing.LinkedChartCreate.IncludeExternal";
            IncludeExternal = Parameters.GetBoolean(ieKey, false);
        }

        /// <summary>
        /// パラメータ更新
        /// </summary>
        public virtual void UpdateParameters()
        {
            var ctKey = "Cmd.Drawing.LinkedChartCreate.CollectType";
            // CollectType is stored as its enum name, for example "CurrentView", under the same
            // key AcquireParameters reads back with GetEnum.
            Parameters.set_String(ctKey, CollectType.ToString());
            var ieKey = "Cmd.Drawing.LinkedChartCreate.IncludeExternal";
            Parameters.set_Boolean(ieKey, IncludeExternal);
        }

        #region コントロールイベントハンドラ

        /// <summary>
        /// 作成開始
        /// </summary>
        private void StartButton_ButtonClick(object sender, EventArgs e)
        {
            // Forwards the click with the panel, not the button, as sender.
            raise_StartButtonClicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// オプションボタンクリック
        /// </summary>
        private void OptionButton_ButtonClick(object sender, EventArgs e)
        {
            // Every click creates a new drop-down, seeded from the current IncludeExternal.
            var drop = new LinkedChartCreatePanelDropDown();
            // The value is assigned before the handler is attached. The checkbox change this
            // causes therefore does not echo back as the panel's IncludeExternalChanged.
            drop.IncludeExternal = IncludeExternal;

            // ドロップダウンフォーム表示位置
            var bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(
                RectangleToScreen(optionButton.Bounds), drop.Size);
            // Placement is computed from the option button's rectangle in screen coordinates
            // together with the drop-down's own size.
            drop.Bounds = bounds;
            drop.IncludeExternalChanged += DropDown_IncludeExternalChanged;

            // Shown modeless with this panel as owner, so the method returns at once.
            drop.Show(this);
        }

        /// <summary>
        /// オプションボタンクリック
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            var radio = sender as RadioButton;
            // Notifications from a button turning off are ignored, so CollectTypeChanged fires
            // only for the newly checked choice.
            if (radio != null && radio.Checked)
            {
                raise_CollectTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// オプション変更
        /// </summary>
        private void DropDown_IncludeExternalChanged(object sender, EventArgs e)
        {
            // The drop-down raises its event with itself as sender. The cast recovers it so the
            // new value can be read before the change is forwarded.
            var drop = sender as LinkedChartCreatePanelDropDown;
            if (drop != null)
            {
                IncludeExternal = drop.IncludeExternal;
                raise_IncludeExternalChanged(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
