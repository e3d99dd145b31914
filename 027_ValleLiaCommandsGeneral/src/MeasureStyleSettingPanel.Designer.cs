using ValleLia.Forms.Controls;
namespace ValleLia.Commands.General
{
    partial class MeasureStyleSettingPanel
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

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。コード エディターでは変更しないでください。
        /// このメソッドの内容をコード エディターで変更しても、
        /// コンポーネント デザイナーでは再生成されません。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureStyleSettingPanel));
            this.buttonEdit = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAdd = new ValleLia.Forms.Controls.FlatButton();
            this.buttonDelete = new ValleLia.Forms.Controls.FlatButton();
            this.buttonCopy = new ValleLia.Forms.Controls.FlatButton();
            this.labelArrow2 = new ValleLia.Forms.Controls.EdgeMarkLabel();
            this.labelArrow1 = new ValleLia.Forms.Controls.EdgeMarkLabel();
            this.label3 = new System.Windows.Forms.Label();
            this.listBoxSettings = new ValleLia.Forms.Controls.ListBox();
            this.buttonDown = new ValleLia.Forms.Controls.FlatButton();
            this.buttonUp = new ValleLia.Forms.Controls.FlatButton();
            this.labelLine3 = new System.Windows.Forms.Label();
            this.labelLine2 = new System.Windows.Forms.Label();
            this.labelLine1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.FlatStyle = false;
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.buttonEdit.ButtonClick += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.FlatStyle = false;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.buttonAdd.ButtonClick += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.FlatStyle = false;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.buttonDelete.ButtonClick += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonCopy
            // 
            resources.ApplyResources(this.buttonCopy, "buttonCopy");
            this.buttonCopy.FlatStyle = false;
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.buttonCopy.ButtonClick += new System.EventHandler(this.buttonCopy_Click);
            // 
            // labelArrow2
            // 
            resources.ApplyResources(this.labelArrow2, "labelArrow2");
            this.labelArrow2.BackColor = System.Drawing.SystemColors.Window;
            this.labelArrow2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelArrow2.EdgeMarkName = "";
            this.labelArrow2.Name = "labelArrow2";
            this.labelArrow2.Reverse = true;
            // 
            // labelArrow1
            // 
            resources.ApplyResources(this.labelArrow1, "labelArrow1");
            this.labelArrow1.BackColor = System.Drawing.SystemColors.Window;
            this.labelArrow1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelArrow1.EdgeMarkName = "";
            this.labelArrow1.Name = "labelArrow1";
            this.labelArrow1.Reverse = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // listBoxSettings
            // 
            resources.ApplyResources(this.listBoxSettings, "listBoxSettings");
            this.listBoxSettings.EnabledRowsMoveInsertByDragDrop = true;
            this.listBoxSettings.Name = "listBoxSettings";
            this.listBoxSettings.RowsDownButton = this.buttonDown;
            this.listBoxSettings.RowsUpButton = this.buttonUp;
            this.listBoxSettings.RowsMoveInserted += new ValleLia.Forms.Controls.ListBoxRowsMoveInsertEventHandler(this.listBoxSettings_RowsMoveInserted);
            this.listBoxSettings.SelectedIndexChanged += new System.EventHandler(this.listBoxSettings_SelectedIndexChanged);
            this.listBoxSettings.ItemDoubleClick += new System.EventHandler(this.listBoxSettings_MouseDoubleClick);
            // 
            // buttonDown
            // 
            resources.ApplyResources(this.buttonDown, "buttonDown");
            this.buttonDown.ButtonImageKey = "ArrowDown";
            this.buttonDown.FlatStyle = false;
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.ShowImage = true;
            this.buttonDown.ShowText = false;
            // 
            // buttonUp
            // 
            resources.ApplyResources(this.buttonUp, "buttonUp");
            this.buttonUp.ButtonImageKey = "ArrowUp";
            this.buttonUp.FlatStyle = false;
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.ShowImage = true;
            this.buttonUp.ShowText = false;
            // 
            // labelLine3
            // 
            resources.ApplyResources(this.labelLine3, "labelLine3");
            this.labelLine3.AutoEllipsis = true;
            this.labelLine3.Name = "labelLine3";
            // 
            // labelLine2
            // 
            resources.ApplyResources(this.labelLine2, "labelLine2");
            this.labelLine2.AutoEllipsis = true;
            this.labelLine2.Name = "labelLine2";
            // 
            // labelLine1
            // 
            resources.ApplyResources(this.labelLine1, "labelLine1");
            this.labelLine1.AutoEllipsis = true;
            this.labelLine1.Name = "labelLine1";
            // 
            // MeasureStyleSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.labelArrow2);
            this.Controls.Add(this.labelArrow1);
            this.Controls.Add(this.listBoxSettings);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.labelLine1);
            this.Controls.Add(this.buttonCopy);
            this.Controls.Add(this.labelLine3);
            this.Controls.Add(this.labelLine2);
            this.Name = "MeasureStyleSettingPanel";
            this.ResumeLayout(false);

        }

        #endregion
        private FlatButton buttonEdit;
        private FlatButton buttonAdd;
        private FlatButton buttonDelete;
        private FlatButton buttonCopy;
        private ListBox listBoxSettings;
        private System.Windows.Forms.Label labelLine1;
        private System.Windows.Forms.Label label3;
        private EdgeMarkLabel labelArrow1;
        private System.Windows.Forms.Label labelLine2;
        private EdgeMarkLabel labelArrow2;
        private System.Windows.Forms.Label labelLine3;
        private FlatButton buttonDown;
        private FlatButton buttonUp;
    }
}
