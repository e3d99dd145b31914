namespace ValleLia.Commands.Drawing
{
    
    public partial class YOptionFabricateTextDialog
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YOptionFabricateTextDialog));
            this.richTextBoxString = new ValleLia.Forms.Controls.TextLinkBox();
            this.comboBoxWithUnit1 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxWithUnit2 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.buttonAdd = new ValleLia.Forms.Controls.FlatButton();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // richTextBoxString
            // 
            resources.ApplyResources(this.richTextBoxString, "richTextBoxString");
            this.richTextBoxString.AddBrace = false;
            this.richTextBoxString.DetectUrls = false;
            this.richTextBoxString.Name = "richTextBoxString";
            this.richTextBoxString.NonAltEnter = false;
            this.richTextBoxString.NotLink = false;
            this.richTextBoxString.StringFormat = "";
            this.richTextBoxString.LinkParameterClicked += new System.EventHandler(this.richTextBoxString_LinkParameterClicked);
            // 
            // comboBoxWithUnit1
            // 
            resources.ApplyResources(this.comboBoxWithUnit1, "comboBoxWithUnit1");
            this.comboBoxWithUnit1.DropDownHeight = 300;
            this.comboBoxWithUnit1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithUnit1.Name = "comboBoxWithUnit1";
            this.comboBoxWithUnit1.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithUnit1_SelectedIndexChanged);
            // 
            // comboBoxWithUnit2
            // 
            resources.ApplyResources(this.comboBoxWithUnit2, "comboBoxWithUnit2");
            this.comboBoxWithUnit2.DropDownHeight = 300;
            this.comboBoxWithUnit2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithUnit2.Name = "comboBoxWithUnit2";
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.FlatStyle = false;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.buttonAdd.ButtonClick += new System.EventHandler(this.buttonAdd_Click);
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
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // YOptionFabricateTextDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.comboBoxWithUnit2);
            this.Controls.Add(this.comboBoxWithUnit1);
            this.Controls.Add(this.richTextBoxString);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "YOptionFabricateTextDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Forms.Controls.TextLinkBox richTextBoxString;
        private Forms.Controls.ComboBoxWithUnit comboBoxWithUnit1;
        private Forms.Controls.ComboBoxWithUnit comboBoxWithUnit2;
        private Forms.Controls.FlatButton buttonAdd;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label label2;

    }
}
