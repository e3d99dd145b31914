/*
 * Edits a private working copy of an ArticleMarkSetting's groups through a list box whose items
 * are the ArticleMarkGroup objects themselves. Callers assign the ArticleMarkSetting property to
 * copy a setting in and fill the list, and read the property back to get a clone of the edited
 * copy. The add, edit, delete and drag-reorder handlers change both the list box and the working
 * copy, so the two stay matched. New and renamed names are offered to NameInputDialog together
 * with the names already taken, which for new groups also include the unclassified labels in three
 * languages. The up and down arrow buttons are re-enabled from the selected index after each
 * change.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Specialized;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Drawing;
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Commands.Electric
{
	public class ArticleMarkSettingGroupDialog : System.Windows.Forms.Form                                                                                                              
	{
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ValleLia.Forms.Controls.ListBox groupListBox;
        private FlatButton upButton;
        private FlatButton downButton;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Working copy that every handler edits; it is created in the constructor so the
        /// ArticleMarkSetting setter always has a target to copy into.
        /// </summary>
        private ArticleMarkSetting articleMarkSetting;
        public ArticleMarkSettingGroupDialog()
		{
            // If building the form fails, the half-built form is disposed before the exception is
            // rethrown.
            try
            {
                InitializeComponent();

                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.articleMarkSetting = new ArticleMarkSetting();
            }
            catch
            {
                this.Dispose();
                throw;
            }
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    // Keeps the form reachable up to this point; the same call closes most methods
                    // of this class.
                    GC.KeepAlive(this);
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkSettingGroupDialog));
			this.deleteButton = new System.Windows.Forms.Button();
			this.addButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.editButton = new System.Windows.Forms.Button();
			this.groupListBox = new ValleLia.Forms.Controls.ListBox();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.Name = "addButton";
			this.addButton.UseVisualStyleBackColor = true;
			this.addButton.Click += new System.EventHandler(this.AddButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// editButton
			// 
			resources.ApplyResources(this.editButton, "editButton");
			this.editButton.Name = "editButton";
			this.editButton.UseVisualStyleBackColor = true;
			this.editButton.Click += new System.EventHandler(this.EditButton_Click);
			// 
			// groupListBox
			// 
			resources.ApplyResources(this.groupListBox, "groupListBox");
			this.groupListBox.AllowDrop = true;
			this.groupListBox.EnabledRowsMoveInsertByDragDrop = true;
			this.groupListBox.FormattingEnabled = true;
			this.groupListBox.Name = "groupListBox";
			this.groupListBox.RowsDownButton = this.downButton;
			this.groupListBox.RowsUpButton = this.upButton;
			this.groupListBox.RowsMoveInsert += new ValleLia.Forms.Controls.ListBoxRowsMoveInsertEventHandler(this.GroupListBox_RowsMoveInsert);
			this.groupListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.GroupListBox_DrawItem);
			this.groupListBox.SelectedIndexChanged += new System.EventHandler(this.GroupListBox_SelectedIndexChanged);
			this.groupListBox.DoubleClick += new System.EventHandler(this.GroupListBox_DoubleClick);
			// 
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			// 
			// ArticleMarkSettingGroupDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.groupListBox);
			this.Controls.Add(this.editButton);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.deleteButton);
			this.Controls.Add(this.addButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ArticleMarkSettingGroupDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

        /// <summary>
        /// Collects the DisplayName of every group in GetGroupList, including any group with ID 0
        /// that the list box never shows, as the set of names already in use.
        /// </summary>
        private System.Collections.Specialized.StringCollection GetExistGroupNames()
        {
            System.Collections.Specialized.StringCollection nameList = new System.Collections.Specialized.StringCollection();
            foreach (ArticleMarkGroup articleMarkGroup in this.articleMarkSetting.GetGroupList())
            {
                nameList.Add(articleMarkGroup.DisplayName);
            }
            GC.KeepAlive(this);
            return nameList;
        }

        /// <summary>
        /// The getter returns the selected group's ID, or 0 when nothing is selected (SelectedIndex
        /// -1). The setter selects the first listed group with that ID and leaves the selection as
        /// it was when none matches, so it only works after the list has been filled.
        /// </summary>
        public uint SelectedID
        {
            get
            {
                int id;
                id = this.groupListBox.SelectedIndex;

                if (0 <= id && id < this.groupListBox.Items.Count)
                {
                    uint result = (this.groupListBox.Items[id] as ArticleMarkGroup).ID;
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    GC.KeepAlive(this);
                    return 0;
                }
            }
            set
            {
                for (int i = 0; i < this.groupListBox.Items.Count; i++)
                {
                    ArticleMarkGroup articleMarkGroup = this.groupListBox.Items[i] as ArticleMarkGroup;
                    if (value == articleMarkGroup.ID)
                    {
                        this.groupListBox.SelectedIndex = i;
                        break;
                    }
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// The getter hands out a clone, so later edits in the dialog do not reach the returned
        /// object. The setter copies the value in, then lists the groups in GetGroupList order,
        /// skipping ID 0.
        /// </summary>
        public ArticleMarkSetting ArticleMarkSetting
        {
            get
            {
                ArticleMarkSetting result = this.articleMarkSetting.Clone();
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.articleMarkSetting.Copy(value);
                foreach (ArticleMarkGroup articleMarkGroup in this.articleMarkSetting.GetGroupList())
                {
                    if(articleMarkGroup.ID != 0)
                    this.groupListBox.Items.Add(articleMarkGroup);
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Unclassified labels in Japanese, Chinese and English; AddButton_Click adds them to the
        /// taken names so a new group cannot use any of them.
        /// </summary>
        public static ValleLia.Tools.StringCollection GetNonClassificationsInAllLang()
        {
            ValleLia.Tools.StringCollection nonClassifications = new ValleLia.Tools.StringCollection();
            nonClassifications.Add("未分類");
            nonClassifications.Add("未分类");
            nonClassifications.Add("Non-classification");
            return nonClassifications;
        }

        private void GroupListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is negative when there is no item to draw, for example in an empty list.
            if (e.Index < 0)
            {
                GC.KeepAlive(this);
                return;
            }
            e.DrawBackground();
            ValleLia.Forms.Controls.ListBox listBox = this.groupListBox as ValleLia.Forms.Controls.ListBox;
            // NoPrefix shows '&' literally instead of as a mnemonic, and EndEllipsis cuts long
            // names with "..." to fit the row.
            TextRenderer.DrawText(e.Graphics, listBox.Items[e.Index].ToString(), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Collects the IDs of the moved rows in the order given by e.RowIndexes, skipping items
        /// that are not ArticleMarkGroup, and passes them with the target row to
        /// Groups.InsertOrders so the setting's group order follows the drag.
        /// </summary>
        private void GroupListBox_RowsMoveInsert(object sender, ListBoxRowsMoveInsertEventArgs e)
        {
            UInt32Collection targetIdOrder = new UInt32Collection();


            for (int i = 0; i < e.RowIndexes.Length; i++)
            {
                ArticleMarkGroup articleMarkGroup = this.groupListBox.Items[e.RowIndexes[i]] as ArticleMarkGroup;
                if (articleMarkGroup != null)
                {
                    targetIdOrder.Add(articleMarkGroup.ID);
                }
            }

            this.articleMarkSetting.Groups.InsertOrders(targetIdOrder, e.TargetRowIndex);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Double-clicking a row behaves like the Edit button.
        /// </summary>
        private void GroupListBox_DoubleClick(object sender, EventArgs e)
        {
            EditButton_Click(sender, e);
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            System.Collections.Specialized.StringCollection nameList = this.GetExistGroupNames();
            nameList.AddRange(GetNonClassificationsInAllLang().ToArray());
            int i;
            string displayName;
            // Picks the first unused default name: if "New classification1" and "New
            // classification2" are taken, i stops at 3. The loop ends because the name list is
            // finite.
            for (i = 1; ; i++)
            {
                displayName = "New classification" + i;
                if (!nameList.Contains(displayName))
                    break;
            }

            string newName = null;
            if (ValleLia.Forms.NameInputDialog.Show("Add classification", "Classification name", displayName, nameList, ref newName) == DialogResult.OK)
            {
                // AddGroup returns the new ID; the group is fetched back by that ID so the list
                // holds the setting's own object, then it is appended and selected.
                uint id = this.articleMarkSetting.AddGroup(newName);
                this.groupListBox.Items.Add(this.articleMarkSetting.Groups[id]);
                int lastIndex = this.groupListBox.Items.Count - 1;
                this.groupListBox.SelectedIndex = lastIndex;

            }

            // Up needs an item above the selection, down an item below it: with 3 items and index
            // 2, up is enabled and down disabled; with no selection both are off.
            this.upButton.Enabled = (0 < this.groupListBox.SelectedIndex);
            this.downButton.Enabled = (0 <= this.groupListBox.SelectedIndex && this.groupListBox.SelectedIndex < this.groupListBox.Items.Count - 1);
            GC.KeepAlive(this);
        }

        private void EditButton_Click(object sender, EventArgs e)
        {
            ArticleMarkGroup articleMarkGroup = this.groupListBox.SelectedItem as ArticleMarkGroup;
            if (articleMarkGroup == null)
            {
                GC.KeepAlive(this);
                return;
            }
            string orgDisplayName = articleMarkGroup.DisplayName;
            System.Collections.Specialized.StringCollection nameList = this.GetExistGroupNames();
            // The group's own name is dropped from the taken names so keeping it unchanged is not
            // treated as a clash.
            nameList.Remove(orgDisplayName);
            string newName = null;
            if (ValleLia.Forms.NameInputDialog.Show("Change classification name", "Classification name", orgDisplayName, nameList, ref newName) == DialogResult.OK)
            {
                // The rename goes through the setting by ID; Invalidate repaints the list so the
                // owner-drawn row shows the new text.
                this.articleMarkSetting.Groups[articleMarkGroup.ID].Name = newName;
                this.groupListBox.Invalidate();
            }
            GC.KeepAlive(this);
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            System.Collections.Specialized.StringCollection nameList = this.GetExistGroupNames();

            int id;
            id = this.groupListBox.SelectedIndex;
            if (0 <= id && id < this.groupListBox.Items.Count)
            {
                ArticleMarkGroup articleMarkGroup = this.groupListBox.Items[id] as ArticleMarkGroup;
                if (articleMarkGroup == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.articleMarkSetting.RemoveGroup(articleMarkGroup.ID);
                // The group is removed from the setting first, then from the list at the same
                // index.
                this.groupListBox.Items.RemoveAt(id);
                // Keeps the selection at the same position, or moves it to the new last row when
                // the last row was deleted: deleting index 2 of 3 selects index 1, and deleting
                // the only row sets -1.
                if (id >= this.groupListBox.Items.Count)
                {
                    int lastIndex = this.groupListBox.Items.Count - 1;
                    this.groupListBox.SelectedIndex = lastIndex;
                }
                else
                {
                    this.groupListBox.SelectedIndex = id;
                }

                this.upButton.Enabled = (0 < this.groupListBox.SelectedIndex);
                this.downButton.Enabled = (0 <= this.groupListBox.SelectedIndex && this.groupListBox.SelectedIndex < this.groupListBox.Items.Count - 1);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                return;
            }
        }
        /// <summary>
        /// Keeps the arrow buttons in step with selections made by mouse, keyboard or code.
        /// </summary>
        private void GroupListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.upButton.Enabled = (0 < this.groupListBox.SelectedIndex);
            this.downButton.Enabled = (0 <= this.groupListBox.SelectedIndex && this.groupListBox.SelectedIndex < this.groupListBox.Items.Count - 1);
            GC.KeepAlive(this);
        }
    }
}
