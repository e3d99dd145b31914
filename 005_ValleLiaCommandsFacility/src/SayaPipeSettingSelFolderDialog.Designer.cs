namespace ValleLia.Commands.Facility
{
    using System;
    
    
    /// <summary>
    ///Represents a form that lets users choose a parts folder of pipes, sleeve pipes or sleeve pipe fittings.
    ///</summary>
    public partial class SayaPipeSettingSelFolderDialog : global::System.Windows.Forms.Form
    {
        private global::System.Windows.Forms.Button buttonOK;
        
        private global::System.Windows.Forms.Button buttonCancel;
        
        private global::ValleLia.Forms.Controls.SpotPartsTreeView treeView1;
        
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline languageComboBox;
        
        private global::System.ComponentModel.IContainer components;
        
        //
        //SayaPipeSettingSelFolderDialog.Designer.cs
        //
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(global::ValleLia.Commands.Facility.SayaPipeSettingSelFolderDialog));
            this.buttonOK = new global::System.Windows.Forms.Button();
            this.buttonCancel = new global::System.Windows.Forms.Button();
            this.treeView1 = new global::ValleLia.Forms.Controls.SpotPartsTreeView();
            this.languageComboBox = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.SuspendLayout();
            //
            //buttonOK
            //
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = global::System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            //
            //buttonCancel
            //
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            //
            //treeView1
            //
            resources.ApplyResources(this.treeView1, "treeView1");
            this.treeView1.Name = "treeView1";
            this.treeView1.RowsDownButton = null;
            this.treeView1.RowsUpButton = null;
            this.treeView1.ShowNodeToolTips = true;
            this.treeView1.AfterSelect += new global::System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.DoubleClick += new global::System.EventHandler(this.treeView1_DoubleClick);
            //
            //languageComboBox
            //
            resources.ApplyResources(this.languageComboBox, "languageComboBox");
            this.languageComboBox.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.languageComboBox.Name = "languageComboBox";
            this.languageComboBox.SelectedIndexChanged += new global::System.EventHandler(this.LanguageComboBox_SelectedIndexChanged);
            //
            //$this
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.languageComboBox);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SayaPipeSettingSelFolderDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new global::System.EventHandler(this.SayaPipeSettingSelFolderDialog_Load);
            this.ResumeLayout(false);
        }
        
        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
        
        private void DisposeComponents()
        {
            global::System.ComponentModel.IContainer components = this.components;
            if ((components != null))
            {
                components.Dispose();
            }
            global::System.GC.KeepAlive(this);
        }
    }
}
