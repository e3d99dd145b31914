namespace ValleLia.Forms
{
    partial class SelectEntityEquipmentBar
    {
        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectEntityEquipmentBar));
            this.label2 = new System.Windows.Forms.Label();
            this.expandButton = new Controls.CommandButton();
            this.narrowDownButton = new Controls.CommandButton();
            this.partsButton = new Controls.CommandSplitButton();
            this.miniTitle1 = new Controls.MiniTitle();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label2.Name = "label2";
            this.label2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            // 
            // expandButton
            // 
            resources.ApplyResources(this.expandButton, "expandButton");
            this.expandButton.Command = "Cmd.Operation.Expand";
            this.expandButton.Name = "expandButton";
            this.expandButton.ShowImage = true;
            this.expandButton.ShowText = false;
            this.expandButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            // 
            // narrowDownButton
            // 
            resources.ApplyResources(this.narrowDownButton, "narrowDownButton");
            this.narrowDownButton.Command = "Cmd.Operation.NarrowDown";
            this.narrowDownButton.Name = "narrowDownButton";
            this.narrowDownButton.ShowImage = true;
            this.narrowDownButton.ShowText = false;
            this.narrowDownButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            // 
            // partsButton
            // 
            resources.ApplyResources(this.partsButton, "partsButton");
            this.partsButton.Command = "Cmd.Operation.SameParts";
            this.partsButton.HelpTopic = null;
            this.partsButton.HorizontalSplitSize = 20;
            this.partsButton.Name = "partsButton";
            this.partsButton.ShowImage = true;
            this.partsButton.ShowText = false;
            this.partsButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);

            // 
            // miniTitle1
            // 
            resources.ApplyResources(this.miniTitle1, "miniTitle1");
            this.miniTitle1.Name = "miniTitle1";
            this.miniTitle1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.expandButton);
            this.Controls.Add(this.narrowDownButton);
            this.Controls.Add(this.partsButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.miniTitle1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SelectEntityEquipmentBar";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }

        #endregion

    }
}
