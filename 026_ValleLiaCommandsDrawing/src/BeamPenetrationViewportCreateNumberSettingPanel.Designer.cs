namespace ValleLia.Commands.Drawing {
    partial class BeamPenetrationViewportCreateNumberSettingPanel {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BeamPenetrationViewportCreateNumberSettingPanel));
            this.typeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.suffixValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.prefixValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.numberValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // typeValueBox
            // 
            resources.ApplyResources(this.typeValueBox, "typeValueBox");
            this.typeValueBox.ItemHeight = 20;
            this.typeValueBox.Items.AddRange(new string[] {
            resources.GetString("typeValueBox.Items"),
            resources.GetString("typeValueBox.Items1"),
            resources.GetString("typeValueBox.Items2")});
            this.typeValueBox.Name = "typeValueBox";
            this.typeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.typeValueBox.SelectedIndexChanged += new System.EventHandler(this.TypeChanged);
            // 
            // suffixValueBox
            // 
            resources.ApplyResources(this.suffixValueBox, "suffixValueBox");
            this.suffixValueBox.ItemHeight = 20;
            this.suffixValueBox.Name = "suffixValueBox";
            this.suffixValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.suffixValueBox.UpDownMaximum = 99999;
            // 
            // prefixValueBox
            // 
            resources.ApplyResources(this.prefixValueBox, "prefixValueBox");
            this.prefixValueBox.ItemHeight = 20;
            this.prefixValueBox.Name = "prefixValueBox";
            this.prefixValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            // 
            // numberValueBox
            // 
            resources.ApplyResources(this.numberValueBox, "numberValueBox");
            this.numberValueBox.ItemHeight = 20;
            this.numberValueBox.Name = "numberValueBox";
            this.numberValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.numberValueBox.UpDownMaximum = 99999;
            this.numberValueBox.ValueType = ValleLia.Forms.Controls.ValueType.TextBoxAndUpDown;
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButton.ButtonClick += new System.EventHandler(this.PlusButtonClick);
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButton.ButtonClick += new System.EventHandler(this.MinusButtonClick);
            // 
            // BeamPenetrationViewportCreateNumberSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.numberValueBox);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.typeValueBox);
            this.Controls.Add(this.suffixValueBox);
            this.Controls.Add(this.prefixValueBox);
            this.Name = "BeamPenetrationViewportCreateNumberSettingPanel";
            this.ResumeLayout(false);
        }

        #endregion

        private ValleLia.Forms.Controls.ValueBox numberValueBox;
        private Forms.Controls.FlatButton plusButton;
        private Forms.Controls.FlatButton minusButton;
        private Forms.Controls.ValueBox typeValueBox;
        private Forms.Controls.ValueBox suffixValueBox;
        private Forms.Controls.ValueBox prefixValueBox;
    }
}
