/*
 * Shows a property set list as a two-level checkbox tree and stores the checked items in
 * application settings. LoadSettings makes one top-level node per set name and one child per
 * value. Each child's Tag holds its value object. SaveSettings walks those children and writes the
 * checked ones as numbered name and item keys, then updates the stored count.
 */
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;

namespace ValleLia.Commands.IFCdirect
{
    public class TestIFCPsetDialog : Form
    {
        private Button cancelButton;
        private Button okButton;
        private ThreeStateCheckTreeView treeViewPset;
        private FlatButton checkallButton;
        private FlatButton uncheckallButton;
        private FlatButton minusButton;
        private FlatButton plusButton;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public TestIFCPsetDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                components?.Dispose( );
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestIFCPsetDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.treeViewPset = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
			this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
			this.minusButton = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton = new ValleLia.Forms.Controls.FlatButton();
			this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// treeViewPset
			// 
			resources.ApplyResources(this.treeViewPset, "treeViewPset");
			this.treeViewPset.CheckAllButton = this.checkallButton;
			this.treeViewPset.CollapseAllButton = this.minusButton;
			this.treeViewPset.ExpandAllButton = this.plusButton;
			this.treeViewPset.ItemHeight = 16;
			this.treeViewPset.Name = "treeViewPset";
			this.treeViewPset.UncheckAllButton = this.uncheckallButton;
			// 
			// checkallButton
			// 
			this.checkallButton.FlatStyle = false;
			resources.ApplyResources(this.checkallButton, "checkallButton");
			this.checkallButton.Name = "checkallButton";
			this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CENTER;
			this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CENTER;
			// 
			// minusButton
			// 
			this.minusButton.ButtonImageKey = "FolderMinus";
			this.minusButton.FlatStyle = false;
			resources.ApplyResources(this.minusButton, "minusButton");
			this.minusButton.Name = "minusButton";
			this.minusButton.ShowImage = true;
			this.minusButton.ShowText = false;
			this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CENTER;
			this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CENTER;
			// 
			// plusButton
			// 
			this.plusButton.ButtonImageKey = "FolderPlus";
			this.plusButton.FlatStyle = false;
			resources.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.Name = "plusButton";
			this.plusButton.ShowImage = true;
			this.plusButton.ShowText = false;
			this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CENTER;
			this.plusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CENTER;
			// 
			// uncheckallButton
			// 
			this.uncheckallButton.FlatStyle = false;
			resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
			this.uncheckallButton.Name = "uncheckallButton";
			this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CENTER;
			this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CENTER;
			// 
			// TestIFCPsetDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkallButton);
			this.Controls.Add(this.uncheckallButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.treeViewPset);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Name = "TestIFCPsetDialog";
			this.ShowIcon = false;
			this.ResumeLayout(false);
		}
		#endregion

        public void LoadSettings( IfcPropertySetList psetList )
        {
            // For example, values (A, x) and (A, y) yield one node A with children x and y.
            foreach ( IfcPropertySetValue psetValue in psetList )
            {
                TreeNode psetNode;
                // The search uses the set name as the key and covers only top-level nodes, so
                // values sharing a set name are grouped under one node.
                TreeNode[] psetNodes = treeViewPset.Nodes.Find( psetValue.PsetName, false );
					if ( psetNodes != null && psetNodes.Length > 0 ) { psetNode = psetNodes[ 0 ]; }
					else {
                treeViewPset.SetCheckBox( psetNode = treeViewPset.Nodes.Add( psetValue.PsetName, psetValue.PsetName ), false );
                }

                TreeNode itemNode;
                // Children are added without a duplicate check, so a repeated item name gives a
                // second child.
                treeViewPset.SetCheckBox( itemNode = psetNode.Nodes.Add( psetValue.ItemName, psetValue.ItemName ), false );
                // When the value has entries, the child's label also shows its first entry.
                if ( psetValue.Count > 0 ) { itemNode.Text += "　―　「 " + psetValue[ 0 ] + " 」"; }
                // The Tag is what SaveSettings reads back; a child without it is skipped when
                // saving.
                itemNode.Tag = psetValue;
            }
            // Expands the tree so every item is visible when the dialog opens.
            treeViewPset.ExpandAll();
        }

       public void SaveSettings( )
        {
            string sectionName = "Cmd.IFCdirect.ImportSettingsDialog";
            // Numbering continues from the stored count, defaulting to 0. For example, with 3
            // stored and two checked items, the keys .Pset.Name.3 and .Pset.Name.4 are written and
            // the count becomes 5.
            int count = ValleLia.Application.Settings.GetInt32( sectionName + @".Pset.Count", 0 );
            foreach ( TreeNode psetNode in treeViewPset.Nodes ) {
                foreach ( TreeNode psetItem in psetNode.Nodes ) {
                    // Only second-level item nodes are tested; a top-level node's own check state
                    // is never saved.
                    if ( treeViewPset.IsCheckBoxChecked( psetItem ) ) {
                        if ( psetItem.Tag is IfcPropertySetValue psetValue ) {
                            ValleLia.Application.Settings.set_String( sectionName + @".Pset.Name." + count.ToString(), psetValue.PsetName );
                            ValleLia.Application.Settings.set_String( sectionName + @".Pset.Item." + count.ToString(), psetValue.ItemName );
                            count++;
                        }
                    }
                }
            }
            // The count is written last, after all numbered keys, so it covers the new entries.
            ValleLia.Application.Settings.set_Int32( sectionName + @".Pset.Count", count );
        }
    }
}
