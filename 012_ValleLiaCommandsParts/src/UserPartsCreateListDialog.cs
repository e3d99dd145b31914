/*
 * Edits a list's name and layer name and keeps a history of entered layer names. The caller sets
 * Arg, TreeParent and TreeList before showing it. Load copies TreeList.Name into the text box, and
 * at construction the history stored in Application.Parameters fills the layer combo box. On OK,
 * both fields are checked and Arg.CheckTreeEdit decides whether the edit is allowed. Only then are
 * the values written back to TreeList and the history saved, at most 30 entries.
 */
using static ValleLia.Application;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
    public class UserPartsCreateListDialog : Form
    {
        private Button buttonCancel;
        private Button buttonOK;
        private Forms.Controls.TextBoxWithHeadline textBoxListName;
        private PictureBox pictureBoxList;
        private ComboBox comboBox1;
        private Label label1;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Passed to CheckTreeEdit as the add flag and picks the add or change window title.
        /// </summary>
        private bool modeAdd;

        public SpotPartsCommandArg Arg;
        public SpotPartsTree TreeParent;
        public SpotPartsTree TreeList;
        /// <summary>
        /// Set by FormClosing from CheckTreeEdit on the OK path, even when it is Error, and left at
        /// its default if the dialog is cancelled or a field is empty.
        /// </summary>
        public SpotPartsCommandArg.TreeEditTypes EditType;

        public UserPartsCreateListDialog(bool add)
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            this.modeAdd = add;
            this.pictureBoxList.Image = Application.SmallImages["Cmd.Parts.UserPartsCreateItemDialog.Dir2"];

            this.Text = this.modeAdd ? "リストの追加" : "リストの変更";
            CreateComboBoxList();
        }

        public string LayerName
        {
            get { return this.comboBox1.Text; }
            set { this.comboBox1.Text = value; }
        }
        /// <summary>
        /// Toggles the list-name text box, not the layer combo box.
        /// </summary>
        public bool LayerNameReadOnly
        {
            get { return this.textBoxListName.ReadOnly; }
            set { this.textBoxListName.ReadOnly = value; }
        }

        private void CreateComboBoxList()
        {
            // Keys run from suffix 0 to count minus 1, and empty entries are skipped, so a stored
            // count of 3 with an empty entry 1 gives two items.
            int count = Application.Parameters.GetInt32("Cmds.Parts.UserPartsCreateListDialog.HistoryCount", 0);
            for (int i = 0; count > i; i++)
            {
                string defLayerName = "";
                string layerName = Application.Parameters.GetString("Cmds.Parts.UserPartsCreateListDialog.LayerNameHistory_" + i.ToString(), defLayerName);
                if (!String.IsNullOrEmpty(layerName))
                {
                    this.comboBox1.Items.Add(layerName);
                }
            }
        }

        private void SaveComboBoxListHistory()
        {
            int count = this.comboBox1.Items.Count;
            // With 35 items, count becomes 30 and items 0 to 29 are written. Higher-numbered keys
            // from earlier saves stay in Parameters, but loading stops at the stored count.
            count = (count <= 30) ? count : 30;
            Application.Parameters.set_Int32("Cmds.Parts.UserPartsCreateListDialog.HistoryCount", count);
            for(int i = 0; count > i;i++)
            {
                Application.Parameters.set_String("Cmds.Parts.UserPartsCreateListDialog.LayerNameHistory_" + i.ToString(), this.comboBox1.Items[i].ToString());
            }
        }

        private void AddHistory(string value)
        {
            List<string> HistoryList = new List<string>();
            for (int i = 0; i < this.comboBox1.Items.Count; i++)
            {
                HistoryList.Add(this.comboBox1.Items[i].ToString());
            }
            // An existing value moves to the front, so A,B,C plus B gives B,A,C. A new value is
            // inserted first, and any entry pushed to index 30 is dropped.
            if (HistoryList.Contains(value))
            {
                HistoryList.Remove(value);
                HistoryList.Insert(0, value);
            }
            else
            {
                HistoryList.Insert(0, value);
                if (HistoryList.Count > 30)
                {
                    HistoryList.RemoveAt(30);
                }
            }
            this.comboBox1.Items.Clear();
            for (int i = 0; i < HistoryList.Count; i++)
            {
                this.comboBox1.Items.Add(HistoryList[i]);
            }
        }

        private void UserPartsCreateListDialog_Load(Object sender, EventArgs e)
        {
            this.textBoxListName.Text = this.TreeList.Name;
        }

        /// <summary>
        /// Only the OK result is validated, and Cancel closes without checks. Setting e.Cancel
        /// keeps the dialog open so the input can be corrected.
        /// </summary>
        private void UserPartsCreateListDialog_FormClosing(Object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                if (String.IsNullOrEmpty(this.textBoxListName.Text))
                {
                    Application.MessageBox.ShowError("リスト名が入力されていません。", this.Text);
                    e.Cancel = true;
                    return;
                }
                if (String.IsNullOrEmpty(this.comboBox1.Text))
                {
                    Application.MessageBox.ShowError("レイヤー名を空にすることはできません。", this.Text);
                    e.Cancel = true;
                    return;
                }

                // Backslashes become full-width yen signs before the check and before storing, so
                // a\b is checked and saved as a￥b.
                string newName = this.textBoxListName.Text.Replace(@"\", @"￥");
                SpotPartsCommandArg.TreeEditTypes ret = this.Arg.CheckTreeEdit(this.modeAdd, this.TreeParent, this.TreeList, newName);
                this.EditType = ret;
                if (ret == SpotPartsCommandArg.TreeEditTypes.Error)
                {
                    e.Cancel = true;
                    return;
                }

                // TreeList changes only after CheckTreeEdit passes, and the layer name is copied
                // before AddHistory rebuilds the combo box items.
                this.TreeList.Name = newName;
                this.TreeList.LayerName = this.comboBox1.Text;

                this.AddHistory(this.comboBox1.Text);
                this.SaveComboBoxListHistory();
            }
        }

        private void ReleaseComponents()
        {
            if (this.components != null)
                this.components.Dispose();
        }
            
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPartsCreateListDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.textBoxListName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.pictureBoxList = new System.Windows.Forms.PictureBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxList)).BeginInit();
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
            // textBoxListName
            // 
            resources.ApplyResources(this.textBoxListName, "textBoxListName");
            this.textBoxListName.Name = "textBoxListName";
            // 
            // pictureBoxList
            // 
            resources.ApplyResources(this.pictureBoxList, "pictureBoxList");
            this.pictureBoxList.Name = "pictureBoxList";
            this.pictureBoxList.TabStop = false;
            // 
            // comboBox1
            // 
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Name = "comboBox1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // UserPartsCreateListDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.textBoxListName);
            this.Controls.Add(this.pictureBoxList);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserPartsCreateListDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserPartsCreateListDialog_FormClosing);
            this.Load += new System.EventHandler(this.UserPartsCreateListDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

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
