using ValleLia.Forms.Controls;

namespace ValleLia.Drawing
{
    partial class RoomSpecificationSortSettingDialog
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationSortSettingDialog));
            this.key1ValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.key2ValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.key3ValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.key4ValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.key5ValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.key1OrderByValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.key2OrderByValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.key3OrderByValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.key4OrderByValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.key5OrderByValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // key1ValueBox
            // 
            resources.ApplyResources(this.key1ValueBox, "key1ValueBox");
            this.key1ValueBox.Name = "key1ValueBox";
            this.key1ValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.key1ValueBox.SelectedIndexChanged += new System.EventHandler(this.KeyValueBox_SelectedIndexChanged);
            // 
            // key2ValueBox
            // 
            resources.ApplyResources(this.key2ValueBox, "key2ValueBox");
            this.key2ValueBox.Name = "key2ValueBox";
            this.key2ValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.key2ValueBox.SelectedIndexChanged += new System.EventHandler(this.KeyValueBox_SelectedIndexChanged);
            // 
            // key3ValueBox
            // 
            resources.ApplyResources(this.key3ValueBox, "key3ValueBox");
            this.key3ValueBox.Name = "key3ValueBox";
            this.key3ValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.key3ValueBox.SelectedIndexChanged += new System.EventHandler(this.KeyValueBox_SelectedIndexChanged);
            // 
            // key4ValueBox
            // 
            resources.ApplyResources(this.key4ValueBox, "key4ValueBox");
            this.key4ValueBox.Name = "key4ValueBox";
            this.key4ValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.key4ValueBox.SelectedIndexChanged += new System.EventHandler(this.KeyValueBox_SelectedIndexChanged);
            // 
            // key5ValueBox
            // 
            resources.ApplyResources(this.key5ValueBox, "key5ValueBox");
            this.key5ValueBox.Name = "key5ValueBox";
            this.key5ValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.key5ValueBox.SelectedIndexChanged += new System.EventHandler(this.KeyValueBox_SelectedIndexChanged);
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
            // key1OrderByValueBox
            // 
            resources.ApplyResources(this.key1OrderByValueBox, "key1OrderByValueBox");
            this.key1OrderByValueBox.Name = "key1OrderByValueBox";
            this.key1OrderByValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // key2OrderByValueBox
            // 
            resources.ApplyResources(this.key2OrderByValueBox, "key2OrderByValueBox");
            this.key2OrderByValueBox.Name = "key2OrderByValueBox";
            this.key2OrderByValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // key3OrderByValueBox
            // 
            resources.ApplyResources(this.key3OrderByValueBox, "key3OrderByValueBox");
            this.key3OrderByValueBox.Name = "key3OrderByValueBox";
            this.key3OrderByValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // key4OrderByValueBox
            // 
            resources.ApplyResources(this.key4OrderByValueBox, "key4OrderByValueBox");
            this.key4OrderByValueBox.Name = "key4OrderByValueBox";
            this.key4OrderByValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // key5OrderByValueBox
            // 
            resources.ApplyResources(this.key5OrderByValueBox, "key5OrderByValueBox");
            this.key5OrderByValueBox.Name = "key5OrderByValueBox";
            this.key5OrderByValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // RoomSpecificationSortSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.key5OrderByValueBox);
            this.Controls.Add(this.key4OrderByValueBox);
            this.Controls.Add(this.key3OrderByValueBox);
            this.Controls.Add(this.key2OrderByValueBox);
            this.Controls.Add(this.key1OrderByValueBox);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.key5ValueBox);
            this.Controls.Add(this.key4ValueBox);
            this.Controls.Add(this.key3ValueBox);
            this.Controls.Add(this.key2ValueBox);
            this.Controls.Add(this.key1ValueBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RoomSpecificationSortSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RoomSpecificationSortSettingDialog_FormClosed);
            this.Shown += new System.EventHandler(this.RoomSpecificationSortSettingDialog_Shown);
            this.ResumeLayout(false);

        }
        #endregion

        private ValleLia.Forms.Controls.ValueBox key1ValueBox;
        private ValleLia.Forms.Controls.ValueBox key2ValueBox;
        private ValleLia.Forms.Controls.ValueBox key3ValueBox;
        private ValleLia.Forms.Controls.ValueBox key4ValueBox;
        private ValleLia.Forms.Controls.ValueBox key5ValueBox;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private ValleLia.Forms.Controls.ValueBox key1OrderByValueBox;
        private ValleLia.Forms.Controls.ValueBox key2OrderByValueBox;
        private ValleLia.Forms.Controls.ValueBox key3OrderByValueBox;
        private ValleLia.Forms.Controls.ValueBox key4OrderByValueBox;
        private ValleLia.Forms.Controls.ValueBox key5OrderByValueBox;
    }
}
