namespace ValleLia.Commands.Drawing
{
    using ValleLia.Forms.Controls;
    using System.ComponentModel;
    using System.Resources;
    using System.Runtime.ExceptionServices;

    partial class LayoutDownConvertDialog
    {
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ThreeStateCheckTreeView treeViewLayout;
        private System.Windows.Forms.Label label1;
        private FlatButton checkallButton;
        private FlatButton uncheckallButton;
        private FlatButton minusButton;
        private FlatButton plusButton;
        private HelpIcon helpIconLayout;
        private IContainer components;

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    this.DisposeComponents();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LayoutDownConvertDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.treeViewLayout = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.helpIconLayout = new ValleLia.Forms.Controls.HelpIcon();
            base.SuspendLayout();
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.treeViewLayout, "treeViewLayout");
            this.treeViewLayout.CheckAllButton = this.checkallButton;
            this.treeViewLayout.CollapseAllButton = this.minusButton;
            this.treeViewLayout.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeViewLayout.ExpandAllButton = this.plusButton;
            this.treeViewLayout.Name = "treeViewLayout";
            this.treeViewLayout.UncheckAllButton = this.uncheckallButton;
            this.treeViewLayout.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeViewLayout_DrawNode);
            resources.ApplyResources(this.checkallButton, "checkallButton");
            this.checkallButton.FlatStyle = false;
            this.checkallButton.Name = "checkallButton";
            this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
            this.uncheckallButton.FlatStyle = false;
            this.uncheckallButton.Name = "uncheckallButton";
            this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.helpIconLayout, "helpIconLayout");
            this.helpIconLayout.Name = "helpIconLayout";
            this.helpIconLayout.PageName = "LayoutDownConvertDialog";
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            base.Controls.Add(this.helpIconLayout);
            base.Controls.Add(this.checkallButton);
            base.Controls.Add(this.uncheckallButton);
            base.Controls.Add(this.minusButton);
            base.Controls.Add(this.plusButton);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.treeViewLayout);
            base.Controls.Add(this.cancelButton);
            base.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            base.Name = "LayoutDownConvertDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            base.ResumeLayout(false);
        }
    }
}
