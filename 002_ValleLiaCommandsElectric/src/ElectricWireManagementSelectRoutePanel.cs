/*
 * A panel that chooses how routes are edited: six radio buttons select a mode, a toggle button
 * switches route preview on and off, and two buttons show routes or return. It exposes no logic of
 * its own and reports each user action through four events. The Mode property maps the radio
 * buttons to and from ElectricWireManagementMode and falls back to AddRouteEntity.
 * AcquireParameters and UpdateParameters load and store the mode under one fixed key in the shared
 * Parameters store. While preview is on, all six mode buttons are disabled.
 */
namespace ValleLia.Commands.Electric
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using ValleLia.Forms.Controls;
    using static ValleLia.Application;
    using RadioButton = System.Windows.Forms.RadioButton;

    public class ElectricWireManagementSelectRoutePanel : UserControl, ICommandChildPanel
    {
        #region Windows Form Designer generated code
        private System.Windows.Forms.RadioButton addEntityRadioButton;
        private System.Windows.Forms.RadioButton addPointRadioButton;
        private System.Windows.Forms.RadioButton editRadioButton;
        private System.Windows.Forms.RadioButton removeRadioButton;
        private System.Windows.Forms.RadioButton swapRadioButton;
        private System.Windows.Forms.RadioButton convertRadioButton;
        private ValleLia.Forms.Controls.FlatButton showRoutesButton;
        private ValleLia.Forms.Controls.FlatButton returnButton;
        private ValleLia.Forms.Controls.FlatButton previewRoutesButton;

        private readonly Container components;

        public ElectricWireManagementSelectRoutePanel()
        {
            // If InitializeComponent or the font setup throws, the finally block disposes the
            // half-built control.
            bool success = false;
            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);
                Text = "Edit route";

                success = true;
            }
            finally
            {
                if (!success)
                {
                    Dispose();
                }
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricWireManagementSelectRoutePanel));
            this.addEntityRadioButton = new System.Windows.Forms.RadioButton();
            this.removeRadioButton = new System.Windows.Forms.RadioButton();
            this.swapRadioButton = new System.Windows.Forms.RadioButton();
            this.convertRadioButton = new System.Windows.Forms.RadioButton();
            this.showRoutesButton = new ValleLia.Forms.Controls.FlatButton();
            this.returnButton = new ValleLia.Forms.Controls.FlatButton();
            this.addPointRadioButton = new System.Windows.Forms.RadioButton();
            this.editRadioButton = new System.Windows.Forms.RadioButton();
            this.previewRoutesButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // addEntityRadioButton
            // 
            resources.ApplyResources(this.addEntityRadioButton, "addEntityRadioButton");
            this.addEntityRadioButton.Name = "addEntityRadioButton";
            this.addEntityRadioButton.TabStop = true;
            this.addEntityRadioButton.UseVisualStyleBackColor = true;
            this.addEntityRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // removeRadioButton
            // 
            resources.ApplyResources(this.removeRadioButton, "removeRadioButton");
            this.removeRadioButton.Name = "removeRadioButton";
            this.removeRadioButton.TabStop = true;
            this.removeRadioButton.UseVisualStyleBackColor = true;
            this.removeRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // swapRadioButton
            // 
            resources.ApplyResources(this.swapRadioButton, "swapRadioButton");
            this.swapRadioButton.Name = "swapRadioButton";
            this.swapRadioButton.TabStop = true;
            this.swapRadioButton.UseVisualStyleBackColor = true;
            this.swapRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // convertRadioButton
            // 
            resources.ApplyResources(this.convertRadioButton, "convertRadioButton");
            this.convertRadioButton.Name = "convertRadioButton";
            this.convertRadioButton.TabStop = true;
            this.convertRadioButton.UseVisualStyleBackColor = true;
            this.convertRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // showRoutesButton
            // 
            resources.ApplyResources(this.showRoutesButton, "showRoutesButton");
            this.showRoutesButton.FlatStyle = false;
            this.showRoutesButton.Name = "showRoutesButton";
            this.showRoutesButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.showRoutesButton.ButtonClick += new System.EventHandler(this.ShowRoutesButton_ButtonClick);
            // 
            // returnButton
            // 
            resources.ApplyResources(this.returnButton, "returnButton");
            this.returnButton.FlatStyle = false;
            this.returnButton.Name = "returnButton";
            this.returnButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.returnButton.ButtonClick += new System.EventHandler(this.ReturnButton_ButtonClick);
            // 
            // addPointRadioButton
            // 
            resources.ApplyResources(this.addPointRadioButton, "addPointRadioButton");
            this.addPointRadioButton.Name = "addPointRadioButton";
            this.addPointRadioButton.TabStop = true;
            this.addPointRadioButton.UseVisualStyleBackColor = true;
            this.addPointRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // editRadioButton
            // 
            resources.ApplyResources(this.editRadioButton, "editRadioButton");
            this.editRadioButton.Name = "editRadioButton";
            this.editRadioButton.TabStop = true;
            this.editRadioButton.UseVisualStyleBackColor = true;
            this.editRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // previewRoutesButton
            // 
            resources.ApplyResources(this.previewRoutesButton, "previewRoutesButton");
            this.previewRoutesButton.CheckOnClick = true;
            this.previewRoutesButton.FlatStyle = false;
            this.previewRoutesButton.Name = "previewRoutesButton";
            this.previewRoutesButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.previewRoutesButton.CheckedChange += new System.EventHandler(this.PreviewRoutesButton_CheckedChange);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.previewRoutesButton);
            this.Controls.Add(this.returnButton);
            this.Controls.Add(this.showRoutesButton);
            this.Controls.Add(this.convertRadioButton);
            this.Controls.Add(this.swapRadioButton);
            this.Controls.Add(this.removeRadioButton);
            this.Controls.Add(this.editRadioButton);
            this.Controls.Add(this.addPointRadioButton);
            this.Controls.Add(this.addEntityRadioButton);
            this.Name = "ElectricWireManagementSelectRoutePanel";
            this.ResumeLayout(false);
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 情報モードをゲットセットします。
        /// </summary>
        public ElectricWireManagementMode Mode
        {
            // The buttons are checked in a fixed order and the first checked one wins. If none is
            // checked, for example before a mode has been assigned, the getter returns
            // AddRouteEntity, which matches the setter's default.
            get
            {
                if (addEntityRadioButton.Checked)
                {
                    return ElectricWireManagementMode.AddRouteEntity;
                }
                else if (addPointRadioButton.Checked)
                {
                    return ElectricWireManagementMode.AddRoutePoint;
                }
                else if (editRadioButton.Checked)
                {
                    return ElectricWireManagementMode.EditRoute;
                }
                else if (removeRadioButton.Checked)
                {
                    return ElectricWireManagementMode.RemoveRoute;
                }
                else if (swapRadioButton.Checked)
                {
                    return ElectricWireManagementMode.SwapRoute;
                }
                else if (convertRadioButton.Checked)
                {
                    return ElectricWireManagementMode.ConvertRoute;
                }

                return ElectricWireManagementMode.AddRouteEntity;
            }
            set
            {
                // Setting Checked to true on a button that is not yet checked raises its
                // CheckedChanged event, so assigning a new mode also raises ModeChanged. Assigning
                // the current mode again raises nothing.
                switch (value)
                {
                    case ElectricWireManagementMode.AddRouteEntity:
                        addEntityRadioButton.Checked = true;
                        break;
                    case ElectricWireManagementMode.AddRoutePoint:
                        addPointRadioButton.Checked = true;
                        break;
                    case ElectricWireManagementMode.EditRoute:
                        editRadioButton.Checked = true;
                        break;
                    case ElectricWireManagementMode.RemoveRoute:
                        removeRadioButton.Checked = true;
                        break;
                    case ElectricWireManagementMode.SwapRoute:
                        swapRadioButton.Checked = true;
                        break;
                    case ElectricWireManagementMode.ConvertRoute:
                        convertRadioButton.Checked = true;
                        break;
                    // Any value outside the six listed modes selects the AddRouteEntity button.
                    default:
                        addEntityRadioButton.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// 経路表示をゲットセットします。
        /// </summary>
        public bool PreviewRoutes
        {
            get => previewRoutesButton.Checked;
            set => previewRoutesButton.Checked = value;
        }
        #endregion

        #region イベント
        public event System.EventHandler ModeChanged;

        public event System.EventHandler PreviewRoutesChanged;

        public event System.EventHandler ShowRoutesButtonClicked;

        public event System.EventHandler ReturnButtonClicked;
        #endregion

        #region パブリック メソッド 
        /// <summary>
        /// 初期化
        /// </summary>
        public void InitContextLayout()
        {
            // Edit, swap, convert, preview, show and return are stacked one directly below
            // another, starting under removeRadioButton, and each takes the left edge of the
            // control above it. The add and remove buttons keep their designer positions.
            this.editRadioButton.Top = this.removeRadioButton.Bottom;
            this.editRadioButton.Left = this.removeRadioButton.Left;
            this.swapRadioButton.Top = this.editRadioButton.Bottom;
            this.swapRadioButton.Left = this.editRadioButton.Left;
            this.convertRadioButton.Top = this.swapRadioButton.Bottom;
            this.convertRadioButton.Left = this.swapRadioButton.Left;
            this.previewRoutesButton.Top = this.convertRadioButton.Bottom;
            this.previewRoutesButton.Left = this.convertRadioButton.Left;
            this.showRoutesButton.Top = this.previewRoutesButton.Bottom;
            this.showRoutesButton.Left = this.previewRoutesButton.Left;
            this.returnButton.Top = this.showRoutesButton.Bottom;
            this.returnButton.Left = this.showRoutesButton.Left;

            // The panel is sized to fit the stack. For example, if removeRadioButton ends at 60
            // and the six stacked controls are 20 high each, returnButton ends at 180 and Height
            // becomes 180. Width assumes addEntityRadioButton reaches furthest right.
            Height = returnButton.Bottom;
            Width = addEntityRadioButton.Right;
        }

        public virtual void AcquireParameters()
        {
            // モード
            const string modeKey = "ElectricWireManagement.SelectRoute.Mode";
            // AddRouteEntity is used when no mode is stored. Assigning Mode checks a radio button
            // and can raise ModeChanged during loading.
            Mode = Parameters.GetEnum<ElectricWireManagementMode>(modeKey, ElectricWireManagementMode.AddRouteEntity);
        }

        public virtual void UpdateParameters()
        {
            // モード
            const string modeKey = "ElectricWireManagement.SelectRoute.Mode";
            // The mode is stored under the same key that AcquireParameters reads, so the next load
            // restores this choice.
            Parameters.SetValue<ElectricWireManagementMode>(modeKey, Mode);
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Event handlers ...
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Switching buttons raises CheckedChanged on both the newly checked button and the
            // unchecked one. Returning for the unchecked one makes ModeChanged fire once per
            // switch.
            if (!(sender is RadioButton radioButton) || radioButton.Checked == false)
            {
                return;
            }

            this.ModeChanged?.Invoke(this, e);
        }

        private void PreviewRoutesButton_CheckedChange(object sender, EventArgs e)
        {
            // Mode selection stays enabled only while preview is off.
            bool enabled = PreviewRoutes == false;

            // 経路表示がチェックされている場合はモード選択を無効にする。
            this.addEntityRadioButton.Enabled = enabled;
            this.addPointRadioButton.Enabled = enabled;
            this.editRadioButton.Enabled = enabled;
            this.removeRadioButton.Enabled = enabled;
            this.swapRadioButton.Enabled = enabled;
            this.convertRadioButton.Enabled = enabled;

            // The event is raised after the buttons are enabled or disabled, so handlers see the
            // panel in its final state.
            PreviewRoutesChanged?.Invoke(this, e);
        }

        private void ShowRoutesButton_ButtonClick(object sender, EventArgs e)
        {
            ShowRoutesButtonClicked?.Invoke(this, e);
        }

        private void ReturnButton_ButtonClick(object sender, EventArgs e)
        {
            ReturnButtonClicked?.Invoke(this, e);
        }
        #endregion
    }
}
