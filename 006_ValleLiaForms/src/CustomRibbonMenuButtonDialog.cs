/*
 * Edits one ribbon menu button's caption, size and line placement in a modal form. The caller
 * loads an existing RibbonInfo.Button with SetValue, shows the form, and on an OK result copies
 * the inputs back with GetValue; the OK and Cancel buttons supply the form's DialogResult. Each
 * radio group has a fallback choice, small for size and next line for position, which stands for
 * any value that is neither of the group's other two choices.
 */
namespace ValleLia.Forms
{
	using System;
	using ValleLia.Forms.Controls;
	using ValleLia.Math;
	using ValleLia.Tools;

	/// <summary>
	/// リボンメニューボタンのプロパティダイアログです。
	/// </summary>
	public class CustomRibbonMenuButtonDialog : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Label sizeLabel;
        private ValueBox textValueBox;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Panel positionPanel;
        private System.Windows.Forms.RadioButton samelineRadioButton;
        private System.Windows.Forms.RadioButton firstlineRadioButton;
        private System.Windows.Forms.RadioButton nextlineRadioButton;
        private System.Windows.Forms.Label positionLabel;
        private System.Windows.Forms.Panel sizePanel;
        private System.Windows.Forms.RadioButton smallRadioButton;
        private System.Windows.Forms.RadioButton largeRadioButton;
        private System.Windows.Forms.RadioButton mediumRadioButton;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// ダイアログを初期化します。
        /// </summary>
        public CustomRibbonMenuButtonDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
            // The form is laid out borderless, so a resizable border is switched on only after
            // that layout is complete.
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            //
            // Adjust window size
            //
            MinimumSize = Size;
            // Minimum and maximum share the laid-out height, so the height is fixed; the width can
            // grow from the laid-out width up to 1280 units converted to device pixels.
            MaximumSize = new System.Drawing.Size(ValleLia.Application.DpiHelper.ToDevice(1280), Height);
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only when disposing; the base Dispose sits in finally so it
            // still runs if releasing the components throws.
            if (disposing) 
            {
                try {
                    if (components != null) 
                    {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomRibbonMenuButtonDialog));
            this.sizeLabel = new System.Windows.Forms.Label();
            this.textValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.positionPanel = new System.Windows.Forms.Panel();
            this.samelineRadioButton = new System.Windows.Forms.RadioButton();
            this.firstlineRadioButton = new System.Windows.Forms.RadioButton();
            this.nextlineRadioButton = new System.Windows.Forms.RadioButton();
            this.positionLabel = new System.Windows.Forms.Label();
            this.sizePanel = new System.Windows.Forms.Panel();
            this.smallRadioButton = new System.Windows.Forms.RadioButton();
            this.largeRadioButton = new System.Windows.Forms.RadioButton();
            this.mediumRadioButton = new System.Windows.Forms.RadioButton();
            this.positionPanel.SuspendLayout();
            this.sizePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // sizeLabel
            // 
            resources.ApplyResources(this.sizeLabel, "sizeLabel");
            this.sizeLabel.Name = "sizeLabel";
            // 
            // textValueBox
            // 
            resources.ApplyResources(this.textValueBox, "textValueBox");
            this.textValueBox.Name = "textValueBox";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // positionPanel
            // 
            resources.ApplyResources(this.positionPanel, "positionPanel");
            this.positionPanel.Controls.Add(this.samelineRadioButton);
            this.positionPanel.Controls.Add(this.firstlineRadioButton);
            this.positionPanel.Controls.Add(this.nextlineRadioButton);
            this.positionPanel.Name = "positionPanel";
            // 
            // samelineRadioButton
            // 
            resources.ApplyResources(this.samelineRadioButton, "samelineRadioButton");
            this.samelineRadioButton.Name = "samelineRadioButton";
            this.samelineRadioButton.UseVisualStyleBackColor = true;
            // 
            // firstlineRadioButton
            // 
            resources.ApplyResources(this.firstlineRadioButton, "firstlineRadioButton");
            this.firstlineRadioButton.Name = "firstlineRadioButton";
            this.firstlineRadioButton.UseVisualStyleBackColor = true;
            // 
            // nextlineRadioButton
            // 
            resources.ApplyResources(this.nextlineRadioButton, "nextlineRadioButton");
            this.nextlineRadioButton.Checked = true;
            this.nextlineRadioButton.Name = "nextlineRadioButton";
            this.nextlineRadioButton.TabStop = true;
            this.nextlineRadioButton.UseVisualStyleBackColor = true;
            // 
            // positionLabel
            // 
            resources.ApplyResources(this.positionLabel, "positionLabel");
            this.positionLabel.Name = "positionLabel";
            // 
            // sizePanel
            // 
            resources.ApplyResources(this.sizePanel, "sizePanel");
            this.sizePanel.Controls.Add(this.smallRadioButton);
            this.sizePanel.Controls.Add(this.largeRadioButton);
            this.sizePanel.Controls.Add(this.mediumRadioButton);
            this.sizePanel.Name = "sizePanel";
            // 
            // smallRadioButton
            // 
            resources.ApplyResources(this.smallRadioButton, "smallRadioButton");
            this.smallRadioButton.Checked = true;
            this.smallRadioButton.Name = "smallRadioButton";
            this.smallRadioButton.TabStop = true;
            this.smallRadioButton.UseVisualStyleBackColor = true;
            // 
            // largeRadioButton
            // 
            resources.ApplyResources(this.largeRadioButton, "largeRadioButton");
            this.largeRadioButton.Name = "largeRadioButton";
            this.largeRadioButton.UseVisualStyleBackColor = true;
            // 
            // mediumRadioButton
            // 
            resources.ApplyResources(this.mediumRadioButton, "mediumRadioButton");
            this.mediumRadioButton.Name = "mediumRadioButton";
            this.mediumRadioButton.UseVisualStyleBackColor = true;
            // 
            // CustomRibbonMenuButtonDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.sizePanel);
            this.Controls.Add(this.positionPanel);
            this.Controls.Add(this.positionLabel);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.sizeLabel);
            this.Controls.Add(this.textValueBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomRibbonMenuButtonDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.positionPanel.ResumeLayout(false);
            this.sizePanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
        /// <summary>
        /// Button の値を入力されている状態にします（GetValue の逆）。
        /// </summary>
        public void SetValue(RibbonInfo.Button button)
        {
            textValueBox.Value = button.Text;
            largeRadioButton.Checked = button.Size == RibbonInfo.ButtonSize.Large;
            mediumRadioButton.Checked = button.Size == RibbonInfo.ButtonSize.Medium;
            // Small is the fallback: a Size of Small, or any value other than Large or Medium,
            // checks small, and GetValue then writes Small back, so a round trip turns any such
            // value into Small.
            smallRadioButton.Checked = button.Size != RibbonInfo.ButtonSize.Large && button.Size != RibbonInfo.ButtonSize.Medium;
            samelineRadioButton.Checked = button.Position == RibbonInfo.ButtonPosition.SameLine;
            firstlineRadioButton.Checked = button.Position == RibbonInfo.ButtonPosition.FirstLine;
            // Position follows the same rule, with next line as the fallback for anything but
            // SameLine or FirstLine.
            nextlineRadioButton.Checked = button.Position != RibbonInfo.ButtonPosition.SameLine && button.Position != RibbonInfo.ButtonPosition.FirstLine;
        }
        /// <summary>
        /// ダイアログで入力された値を Button に反映します。
        /// </summary>
        public void GetValue(RibbonInfo.Button button)
        {
            string text = textValueBox.Value;
            //
            button.Text     = text;
            // The text is always stored, but it is shown only when it is non-empty; null or an
            // empty caption sets ShowText to false.
            button.ShowText = (! string.IsNullOrEmpty(text));
            //
            if (largeRadioButton.Checked) {
                button.Size = RibbonInfo.ButtonSize.Large;
            } else if (mediumRadioButton.Checked) { 
                    button.Size = RibbonInfo.ButtonSize.Medium;
                } else { 
                    // Reached whenever neither large nor medium is checked.
                    button.Size = RibbonInfo.ButtonSize.Small;
                }
            //
            if (samelineRadioButton.Checked) {
                button.Position = RibbonInfo.ButtonPosition.SameLine;
            } else if (firstlineRadioButton.Checked) { 
                    button.Position = RibbonInfo.ButtonPosition.FirstLine;
                } else { 
                    button.Position = RibbonInfo.ButtonPosition.NextLine;
                }
        }
    }
}
