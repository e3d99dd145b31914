/*
 * A Windows Forms dialog that lists layouts in a two-level tree, with one node per tab group and
 * that group's layouts beneath it, and lets the user check which layouts to act on. Callers fill
 * it with SetLayoutGroups and AddLayout, may pre-check layouts with SetSelect, show it, then read
 * GetSelectLayouts and MaintainID. The MaintainID checkbox is loaded from Parameters at
 * construction. It is written back only when the dialog closes with OK and at least one layout is
 * checked. Closing with OK and nothing checked shows a message and keeps the dialog open.
 */
using static ValleLia.Application;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    public class LayoutSaveDocumentDialog : Form
    {
        private Button cancelButton;
        private Button okButton;
        private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeViewLayout;
        private Label label1;
        private ValleLia.Forms.Controls.FlatButton checkallButton;
        private ValleLia.Forms.Controls.FlatButton uncheckallButton;
        private ValleLia.Forms.Controls.FlatButton minusButton;
        private ValleLia.Forms.Controls.FlatButton plusButton;
        private CheckBox idCheckBox;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public LayoutSaveDocumentDialog()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            // InitializeComponent sets the border to None, so it is switched to Sizable here. The
            // designed size then becomes the minimum, so the window can grow but never shrink
            // below its layout.
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimumSize = Size;
            DpiHelper.SetupDefaultFont(this);
            // The list starts with only the group icon, and AddLayout appends one icon per tab
            // color to this same list.
            treeViewLayout.ImageList = Images.CreateSmallIconList(new string[] { "LayoutTabGroup" });
            // OnFormClosing builds the identical key, and the two must match for the setting to
            // round-trip.
            string key = nameof(LayoutSaveDocumentDialog) + "." + nameof(MaintainID);
            MaintainID = Parameters.GetBoolean(key, false);
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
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

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayoutSaveDocumentDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.treeViewLayout = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.idCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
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
            // treeViewLayout
            // 
            resources.ApplyResources(this.treeViewLayout, "treeViewLayout");
            this.treeViewLayout.CheckAllButton = this.checkallButton;
            this.treeViewLayout.CollapseAllButton = this.minusButton;
            this.treeViewLayout.ExpandAllButton = this.plusButton;
            this.treeViewLayout.Name = "treeViewLayout";
            this.treeViewLayout.UncheckAllButton = this.uncheckallButton;
            // 
            // checkallButton
            // 
            resources.ApplyResources(this.checkallButton, "checkallButton");
            this.checkallButton.FlatStyle = false;
            this.checkallButton.Name = "checkallButton";
            this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // uncheckallButton
            // 
            resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
            this.uncheckallButton.FlatStyle = false;
            this.uncheckallButton.Name = "uncheckallButton";
            this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // idCheckBox
            // 
            resources.ApplyResources(this.idCheckBox, "idCheckBox");
            this.idCheckBox.Name = "idCheckBox";
            this.idCheckBox.UseVisualStyleBackColor = true;
            // 
            // LayoutSaveDocumentDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.idCheckBox);
            this.Controls.Add(this.checkallButton);
            this.Controls.Add(this.uncheckallButton);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.treeViewLayout);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayoutSaveDocumentDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion

        public bool MaintainID
        {
            // The checkbox itself holds the value, with no separate field.
            get { return idCheckBox.Checked; }
            set { idCheckBox.Checked = value; }
        }

        /// <summary>
        /// Groups are added in array order, so they appear even when no layout is later added to
        /// them. A null array adds nothing.
        /// </summary>
        public void SetLayoutGroups(string[] groupNames)
        {
            if (groupNames != null)
            {
                for (int i = 0; i < groupNames.Length; ++i)
                {
                    var name = groupNames[i];
                    var groupNode = treeViewLayout.Nodes.Add(name, name, "LayoutTabGroup", "LayoutTabGroup");
                    treeViewLayout.SetCheckBox(groupNode, false);
                    groupNode.Expand();
                }
            }
        }

        public void AddLayout(ValleLia.Drawing.Layout layout)
        {
            // Null and tab-hidden layouts are skipped and can never be selected.
            if (layout != null && !layout.TabHide)
            {
                var groupName = layout.TabGroup;
                if (string.IsNullOrEmpty(groupName))
                {
                    // A layout with no group falls into a fixed default group, which is created
                    // below if it does not exist yet.
                    groupName = "レイアウトグループ1";
                }
                // This looks the group up by key, so it reuses a node from SetLayoutGroups or from
                // an earlier call. An unknown group is appended after the existing ones.
                var groupNode = treeViewLayout.Nodes[groupName];
                if (groupNode == null)
                {
                    groupNode = treeViewLayout.Nodes.Add(groupName, groupName, "LayoutTabGroup", "LayoutTabGroup");
                    treeViewLayout.SetCheckBox(groupNode, false);
                }

                // アイコンの設定
                var color = layout.TabColor;
                // Icons are cached by the color's string form, so layouts sharing a TabColor share
                // one image.
                string key = color.ToString();
                if (!treeViewLayout.ImageList.Images.ContainsKey(key))
                {
                    treeViewLayout.ImageList.Images.Add(key, Images.GetLayoutIcon(layout.TabColor));
                }
                var name = layout.Name;
                var node = groupNode.Nodes.Add(name, name, key, key);
                // The layout is kept in Tag, where GetSelectLayouts and SetSelect read it back.
                node.Tag = layout;
                treeViewLayout.SetCheckBox(node, false);
                groupNode.Expand();
            }
        }

        /// <summary>
        /// 選択したレイアウトを取得する
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<uint> GetSelectLayouts()
        {
            System.Collections.Generic.List<uint> ids = new System.Collections.Generic.List<uint>();
            // Only second-level nodes are examined, so a group's own check state has no effect on
            // the result.
            foreach (System.Windows.Forms.TreeNode groupNode in treeViewLayout.Nodes)
            {
                foreach (System.Windows.Forms.TreeNode node in groupNode.Nodes)
                {
                    if (treeViewLayout.IsCheckBoxChecked(node))
                    {
                        var layout = node.Tag as ValleLia.Drawing.Layout;
                        if (layout != null)
                        {
                            var id = layout.ID;
                            // ID 0 is skipped and repeated IDs are kept once. For example, checked
                            // layouts with IDs 5, 0 and 5 give [5].
                            if (id != 0 && !ids.Contains(id))
                            {
                                ids.Add(layout.ID);
                            }
                        }
                    }
                }
            }
            return ids;
        }

        public void SetSelect(uint id)
        {
            foreach (System.Windows.Forms.TreeNode groupNode in treeViewLayout.Nodes)
            {
                foreach (System.Windows.Forms.TreeNode node in groupNode.Nodes)
                {
                    var layout = node.Tag as ValleLia.Drawing.Layout;
                    if (layout != null && layout.ID == id)
                    {
                        treeViewLayout.SetCheckBox(node, true);
                        // This refreshes the group node's state so it reflects the newly checked
                        // child.
                        treeViewLayout.UpdateCheckBoxOfParentNode(node);
                        // This break leaves only the inner loop, so a layout with the same ID in a
                        // later group is also checked.
                        break;
                    }
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Validation runs only on OK, so Cancel closes without any check.
            if (DialogResult == DialogResult.OK)
            {
                var ids = GetSelectLayouts();
                if (ids != null && ids.Count > 0)
                {
                    string key = nameof(LayoutSaveDocumentDialog) + "." + nameof(MaintainID);
                    Parameters.set_Boolean(key, MaintainID);
                }
                else
                {
                    ValleLia.Application.MessageBox.ShowInformation("レイアウトが選択されていません。", Text);
                    // Cancelling the close keeps the dialog open and leaves the MaintainID setting
                    // unsaved.
                    e.Cancel = true;
                }
            }
        }
    }
}
