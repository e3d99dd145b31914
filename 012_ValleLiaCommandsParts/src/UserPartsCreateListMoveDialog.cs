/*
 * Lets the user pick a user parts tab as the new parent of an existing list. Load fills a
 * drop-down list with the trees in TreeParent.ParentTreeDialog for which IsUserPartsTab is true,
 * preselecting TreeParent.ParentTreeTab. On OK, the chosen tab goes to TreeParentNew, and
 * Arg.CheckTreeEdit judges the move. The caller reads TreeParentNew and EditType afterwards.
 */
using static ValleLia.Application;
using ValleLia.Tools;
using System;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
    public class UserPartsCreateListMoveDialog : Form
    {
        private Button buttonCancel;
        private Button buttonOK;
        private PictureBox pictureBoxTab;
        private Forms.Controls.ComboBoxWithHeadline comboBoxTabName;
        private Label label1;
        private System.ComponentModel.Container components = null;
        public SpotPartsCommandArg Arg;
        public SpotPartsTree TreeParent;
        public SpotPartsTree TreeParentNew;
        public SpotPartsTree TreeList;
        public SpotPartsCommandArg.TreeEditTypes EditType;

        public UserPartsCreateListMoveDialog()
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            this.pictureBoxTab.Image = Application.SmallImages["Cmd.Parts.UserPartsCreateItemDialog.Dir1"];
        }

        private void ReleaseComponents()
        {
            if (this.components != null)
                this.components.Dispose();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPartsCreateListMoveDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.pictureBoxTab = new System.Windows.Forms.PictureBox();
            this.comboBoxTabName = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTab)).BeginInit();
            this.SuspendLayout();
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
            // pictureBoxTab
            // 
            resources.ApplyResources(this.pictureBoxTab, "pictureBoxTab");
            this.pictureBoxTab.Name = "pictureBoxTab";
            this.pictureBoxTab.TabStop = false;
            // 
            // comboBoxTabName
            // 
            resources.ApplyResources(this.comboBoxTabName, "comboBoxTabName");
            this.comboBoxTabName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTabName.Name = "comboBoxTabName";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // UserPartsCreateListMoveDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.comboBoxTabName);
            this.Controls.Add(this.pictureBoxTab);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserPartsCreateListMoveDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserPartsCreateListMoveDialog_FormClosing);
            this.Load += new System.EventHandler(this.UserPartsCreateListMoveDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTab)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void UserPartsCreateListMoveDialog_Load(object sender, EventArgs e)
        {
            // Falls back to the first tab when the current tab is not among the user tabs.
            int index = 0;
            this.comboBoxTabName.Items.Clear();
            foreach (SpotPartsTree tree in this.TreeParent.ParentTreeDialog)
            {
                if (tree.IsUserPartsTab())
                {
                    if (this.TreeParent.ParentTreeTab == tree)
                    {
                        // Taken before Add, this is the index the current tab will get. For trees
                        // X (not a user tab), A and B with B current, the items are A,B and the
                        // index is 1.
                        index = this.comboBoxTabName.Items.Count;
                    }
                    this.comboBoxTabName.Items.Add(tree);
                }
            }
            // With no user tabs, the list stays empty and nothing is selected, since setting index
            // 0 would throw.
            if(this.comboBoxTabName.Items.Count > 0)
            {
                this.comboBoxTabName.SelectedIndex = index;
            }
        }

        private void UserPartsCreateListMoveDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                // Relies on the load step having selected an item; with no user tabs,
                // SelectedIndex stays -1 and parent is left null.
                SpotPartsTree parent = this.comboBoxTabName.SelectedIndex >= 0 ? this.comboBoxTabName.Items[this.comboBoxTabName.SelectedIndex] as SpotPartsTree : null;
                // Assigned before the null check, so a cancelled close can leave it null.
                this.TreeParentNew = parent;
                if (parent == null)
                {
                    e.Cancel = true;
                    return;
                }

                SpotPartsTree list = this.TreeList;

                // Passes false and the list's existing name, so the check concerns placing that
                // same list under the chosen tab; EditType is recorded even when the result is
                // Error.
                SpotPartsCommandArg.TreeEditTypes ret = this.Arg.CheckTreeEdit(false, parent, list, list.Name);
                EditType = ret;
                if (ret == SpotPartsCommandArg.TreeEditTypes.Error)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
