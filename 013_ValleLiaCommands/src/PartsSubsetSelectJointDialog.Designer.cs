using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Application = ValleLia.Application;

namespace ValleLia.Commands
{
    public class PartsSubsetSelectJointDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelRemarks;
        private ValleLia.Forms.Controls.SpotPartsTreeView treeView1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline languageComboBox;
        private System.ComponentModel.IContainer components = null;
        private int maxFolderLevel = 0;
        private int ductMode = 0;
        private ValleLia.Databases.PartsSheets partsSheets;
        public bool IsAddPipe = false;

        public PartsSubsetSelectJointDialog(int ductMode, ValleLia.Databases.PartsSheets sheets)
        {
            try
            {
                partsSheets = sheets;
                this.ductMode = ductMode;
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
			}
			catch
			{
                base.Dispose(true);
				throw;
			}
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try { DisposeComponents(); }
                finally { base.Dispose(true); }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.PartsSubsetSelectJointDialog));
            this.treeView1 = new ValleLia.Forms.Controls.SpotPartsTreeView();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelRemarks = new System.Windows.Forms.Label();
            this.languageComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.SuspendLayout();
            resources.ApplyResources(this.treeView1, "treeView1");
            this.treeView1.Name = "treeView1";
            this.treeView1.RowsDownButton = null;
            this.treeView1.RowsUpButton = null;
            this.treeView1.ShowNodeToolTips = true;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.DoubleClick += new System.EventHandler(this.treeView1_DoubleClick);
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.labelRemarks, "labelRemarks");
            this.labelRemarks.Name = "labelRemarks";
            resources.ApplyResources(this.languageComboBox, "languageComboBox");
            this.languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.languageComboBox.Name = "languageComboBox";
            this.languageComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_SelectedIndexChanged);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.languageComboBox);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.labelRemarks);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsSubsetSelectJointDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        public string JointName
        {
            get { string jointName = this.treeView1.SelectedNode.Text; GC.KeepAlive(this); return jointName; }
        }
        public string Path
        {
            get
            {
                ValleLia.Databases.PartsFolder partsFolder = this.GetPartsFolder();
                if (partsFolder != null) { string path = partsFolder.JointGroupName; GC.KeepAlive(this); return path; }
                else { GC.KeepAlive(this); return ""; }
            }
        }
        public bool DuctMode { set { this.ductMode = value ? 1 : 0; } }

        public SpotPartsTreeLanguage LanguageType
        {
            get
            {
                if (this.languageComboBox.SelectedIndex >= 0)
                {
                    string cn = "CN";
                    string en = "EN";

                    if (this.languageComboBox.Value == cn) { GC.KeepAlive(this); return SpotPartsTreeLanguage.CN; }
                    else if (this.languageComboBox.Value == en) { GC.KeepAlive(this); return SpotPartsTreeLanguage.EN; }
                    else { return SpotPartsTreeLanguage.JP; }
                }
                else { SpotPartsTreeLanguage result = Application.SpotPartsTreeDefaultLanguage; GC.KeepAlive(this); return result; }
            }
            set
            {
                string key;

                if (value == SpotPartsTreeLanguage.CN) { key = "CN"; }
                else if (value == SpotPartsTreeLanguage.EN) { key = "EN"; }
                else { key = "JP"; }

                if (this.languageComboBox.Value == key) { GC.KeepAlive(this); return; }

                int index = -1;
                for (int i = 0; i < this.languageComboBox.Items.Count; i++)
                {
                    ValueListItem valueListItem = this.languageComboBox.Items[i] as ValueListItem;
                    if (valueListItem != null && valueListItem.Value == value.ToString())
                    {
                        index = i;
                        break;
                    }
                }

                if (index > -1)
                {
                    this.languageComboBox.SelectedIndex = index;
                    if (this.IsAddPipe) { Application.SpotPartsTreeLanguage = value; }
                }
                else
                {
                    this.languageComboBox.SelectedIndex = 0;
                    if (this.IsAddPipe) { Application.SpotPartsTreeLanguage = Application.SpotPartsTreeDefaultLanguage; }
                }

                GC.KeepAlive(this);
            }
        }

        public void SetTree()
        {
            this.treeView1.Nodes.Clear();
            SpotPartsTree spotPartsTreeSystem = Application.get_SpotPartsTreeSystem(this.LanguageType);
            if (spotPartsTreeSystem != null)
            {
                int mode = this.ductMode;
                if (mode == 1)
                {
                    SpotPartsTree spotPartsTree = spotPartsTreeSystem.FindTreeByName("ダクト[材料]");
                    this.treeView1.InitTreeFolder(spotPartsTree, 3);
                }
                else if (mode == 2)
                {
                    SpotPartsTree spotPartsTree2 = spotPartsTreeSystem.FindTreeByName("電気[材料]");
                    this.treeView1.InitTreeFolder(spotPartsTree2, 1);
                }
                else if (mode == 3)
                {
                    SpotPartsTree spotPartsTree3 = spotPartsTreeSystem.FindTreeByName("電気[材料]");
                    this.treeView1.InitTreeFolder(spotPartsTree3, 1);
                }
                else if (mode == 4)
                {
                    SpotPartsTree spotPartsTree4 = spotPartsTreeSystem.FindTreeByName("材料");
                    this.treeView1.InitTreeFolder(spotPartsTree4, 1);
                }
                else
                {
                    SpotPartsTree spotPartsTree5 = spotPartsTreeSystem.FindTreeByName("配管[材料]");
                    this.treeView1.InitTreeFolder(spotPartsTree5, 2);
                }
            }

            if (this.treeView1.SelectedNode != null && (this.treeView1.SelectedNode.Nodes == null || this.treeView1.SelectedNode.Nodes.Count == 0))
            {
                this.buttonOK.Enabled = true;
                GC.KeepAlive(this);
            }
            else
            {
                this.buttonOK.Enabled = false;
                GC.KeepAlive(this);
            }
        }

        public void Expand(List<ValleLia.Databases.PartsFolder> partsFolders, SpotPartsTreeLanguage language)
        {
            SpotPartsTreeItem spotPartsTreeItem = null;
            int i = 0;
            if (0 < partsFolders.Count)
            {
                do
                {
                    spotPartsTreeItem = Application.get_SpotPartsTreeItemsSystem(language).FindSubset(partsFolders[i].FolderFullID);
                    if (spotPartsTreeItem != null) { break; }
                    i++;
                }
                while (i < partsFolders.Count);
            }

            if (spotPartsTreeItem == null) { GC.KeepAlive(this); return; }

            SpotPartsTree parent = spotPartsTreeItem.Parent;
            string text = "";
            if (parent != null)
            {
                do
                {
                    if (string.IsNullOrEmpty(text)) { text = parent.Name; }
                    else { text = parent.Name + "\\" + text; }
                    parent = parent.Parent;
                }
                while (parent != null);
            }

            string[] array = text.Split(new char[] { '\\' });
            System.Windows.Forms.TreeNodeCollection allNodes = this.treeView1.Nodes;
            int j = 1;
            if (1 < array.Length)
            {
                do
                {
                    if (allNodes.ContainsKey(array[j]))
                    {
                        this.treeView1.Expand(allNodes[array[j]]);
                        this.treeView1.SelectedNode = allNodes[array[j]];
                        if (allNodes[array[j]].Nodes == null) { break; }
                        allNodes = allNodes[array[j]].Nodes;
                    }
                    j++;
                }
                while (j < array.Length);
            }

            GC.KeepAlive(this);
        }

        public ValleLia.Databases.PartsFolder GetPartsFolder()
        {
            PartsID setectionPartsID = this.treeView1.GetSetectionPartsID();
            if (setectionPartsID != null && this.partsSheets != null)
            {
                ValleLia.Databases.PartsFolder partsFolder = this.partsSheets.GetPartsFolder(setectionPartsID.FolderFullID);
                GC.KeepAlive(this);
                return partsFolder;
            }
            else { GC.KeepAlive(this); return null; }
        }

        public void DisplayLanguageComboBox(SpotPartsTreeLanguage selectLanguage)
        {
            string text = "LaunguageType";
            ValueList valueList = Application.ValueLists[text];
            if (Application.SpotPartsTreeLanguagePack.Enabled && valueList != null)
            {
                List<string> list = new List<string>();
                List<SpotPartsTreeLanguage>.Enumerator enumerator = Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack().GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        SpotPartsTreeLanguage current = enumerator.Current;
                        list.Add(current.ToString());
                    }
                    while (enumerator.MoveNext());
                }

                if (list.Count == 1)
                {
                    this.languageComboBox.Visible = false;
                    this.SetTree();
                }
                else
                {
                    int selectedIndex = -1;
                    int itemIndex = 0;
                    this.languageComboBox.Items.Clear();
                    int i = 0;
                    if (0 < valueList.Count)
                    {
                        do
                        {
                            if (list.Contains(valueList[i].Value))
                            {
                                this.languageComboBox.Items.Add(valueList[i]);
                                selectedIndex = ((valueList[i].Value == selectLanguage.ToString()) ? itemIndex : selectedIndex);
                                itemIndex++;
                            }

                            i++;
                        }
                        while (i < valueList.Count);
                    }
                    if (selectedIndex == -1) { selectedIndex = 0; }

                    this.languageComboBox.SelectedIndex = selectedIndex;
                    System.Drawing.Point location = this.treeView1.Location;
                    System.Drawing.Point location2 = this.treeView1.Location;
                    int height = this.languageComboBox.Height;
                    int treeTop = location.Y + height;
                    var head = new System.Drawing.Point(location2.X, treeTop);
                    this.treeView1.Location = head;
                    System.Drawing.Size size = this.treeView1.Size;
                    System.Drawing.Size size2 = this.treeView1.Size;
                    int height2 = this.languageComboBox.Height;
                    int treeHeight = size.Height - height2;
                    var tableSize = new System.Drawing.Size(size2.Width, treeHeight);
                    this.treeView1.Size = tableSize;
                    this.SetTree();
                }
            }
            else
            {
                this.languageComboBox.Visible = false;
                this.SetTree();
            }
        }

        private void treeView1_DoubleClick(object sender, EventArgs e)
        {
            if (this.treeView1.SelectedNode == null) { GC.KeepAlive(this); return; }
            if (this.treeView1.SelectedNode.Nodes == null || this.treeView1.SelectedNode.Nodes.Count == 0)
            {
                base.DialogResult = System.Windows.Forms.DialogResult.OK; base.Close();
            }
        }

        private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (this.treeView1.SelectedNode.Nodes != null && this.treeView1.SelectedNode.Nodes.Count != 0)
            {
                this.buttonOK.Enabled = false;
                this.labelRemarks.Text = "備考";
            }
            else
            {
                this.buttonOK.Enabled = true;
                ValleLia.Databases.PartsFolder partsFolder = this.GetPartsFolder();
                if (partsFolder != null)
                {
                    this.labelRemarks.Text = partsFolder.GetPropertyValue("シートの備考", "備考");
                }
            }

            GC.KeepAlive(this);
        }

        private void LanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.IsAddPipe) { Application.SpotPartsTreeLanguage = this.LanguageType; }
            this.SetTree();
        }
	}
}
