/*
 * Edits a support part's material parameters held in a SupportCommandArg: steel size, bolt
 * diameter, category, hanger size and the own-weight flag. InitPanelDesign is expected to run
 * first: it shows only the controls whose parameters the arg has, fills the drop-down lists and
 * fits the panel height. AcquireParameters then copies the arg's values into the shown controls,
 * and UpdateParameters writes them back, so both rely on the visibility set by InitPanelDesign and
 * the category handler. Diameters are stored as numbers and shown as text with an "M" prefix.
 * Steel size is picked in a drop-down dialog, and the selection table button opens another dialog
 * on the same arg.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Databases;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Parts
{
    public class SupportCreatePartsMaterialParameterPanel :
        System.Windows.Forms.UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        private FlatButton selectionTableFlatButton;
        private ValueBox steelValueBox;
        private System.Windows.Forms.CheckBox steelCheckBox;
        private ValueBox categoryValueBox;
        private ValueBox hangerSizeValueBox;
        private System.Windows.Forms.CheckBox hangerSizeCheckBox;
        private ValueBox bMaterialValueBox;
        private System.Windows.Forms.CheckBox bothCheckBox;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Source and target of every value in the panel: read on init and acquire, written on
        /// update, and handed to each dialog the panel opens.
        /// </summary>
        private SupportCommandArg arg;

        public SupportCreatePartsMaterialParameterPanel(SupportCommandArg arg)
        {
            this.InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            this.arg = arg;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(SupportCreatePartsMaterialParameterPanel));
            this.selectionTableFlatButton = new FlatButton();
            this.steelValueBox = new ValueBox();
            this.steelCheckBox = new System.Windows.Forms.CheckBox();
            this.categoryValueBox = new ValueBox();
            this.hangerSizeValueBox = new ValueBox();
            this.hangerSizeCheckBox = new System.Windows.Forms.CheckBox();
            this.bMaterialValueBox = new ValueBox();
            this.bothCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // selectionTableFlatButton
            // 
            resources.ApplyResources(this.selectionTableFlatButton, "selectionTableFlatButton");
            this.selectionTableFlatButton.FlatStyle = false;
            this.selectionTableFlatButton.Name = "selectionTableFlatButton";
            this.selectionTableFlatButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.selectionTableFlatButton.ButtonClick += new EventHandler(this.SelectionTableFlatButton_ButtonClick);
            // 
            // steelValueBox
            // 
            resources.ApplyResources(this.steelValueBox, "steelValueBox");
            this.steelValueBox.Name = "steelValueBox";
            this.steelValueBox.OwnerDropDown = true;
            this.steelValueBox.Style = ValueBoxStyle.DropDownList;
            this.steelValueBox.DropDown += new EventHandler(this.SteelValueBox_DropDown);
            // 
            // steelCheckBox
            // 
            resources.ApplyResources(this.steelCheckBox, "steelCheckBox");
            this.steelCheckBox.Name = "steelCheckBox";
            this.steelCheckBox.UseVisualStyleBackColor = true;
            this.steelCheckBox.CheckedChanged += new EventHandler(this.SteelCheckBox_CheckedChanged);
            // 
            // categoryValueBox
            // 
            resources.ApplyResources(this.categoryValueBox, "categoryValueBox");
            this.categoryValueBox.Name = "categoryValueBox";
            this.categoryValueBox.Style = ValueBoxStyle.DropDownList;
            this.categoryValueBox.ValueChanged += new EventHandler(this.CategoryValueBox_ValueChanged);
            // 
            // hangerSizeValueBox
            // 
            resources.ApplyResources(this.hangerSizeValueBox, "hangerSizeValueBox");
            this.hangerSizeValueBox.Name = "hangerSizeValueBox";
            this.hangerSizeValueBox.OwnerDrawTitle = true;
            this.hangerSizeValueBox.Style = ValueBoxStyle.DropDownList;
            // 
            // hangerSizeCheckBox
            // 
            resources.ApplyResources(this.hangerSizeCheckBox, "hangerSizeCheckBox");
            this.hangerSizeCheckBox.Name = "hangerSizeCheckBox";
            this.hangerSizeCheckBox.UseVisualStyleBackColor = true;
            this.hangerSizeCheckBox.CheckedChanged += new EventHandler(this.HangerSizeCheckBox_CheckedChanged);
            // 
            // bMaterialValueBox
            // 
            resources.ApplyResources(this.bMaterialValueBox, "bMaterialValueBox");
            this.bMaterialValueBox.Name = "bMaterialValueBox";
            this.bMaterialValueBox.Style = ValueBoxStyle.DropDownList;
            // 
            // bothCheckBox
            // 
            resources.ApplyResources(this.bothCheckBox, "bothCheckBox");
            this.bothCheckBox.Name = "bothCheckBox";
            this.bothCheckBox.UseVisualStyleBackColor = true;
            // 
            // SupportCreatePartsMaterialParameterPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.bothCheckBox);
            this.Controls.Add(this.bMaterialValueBox);
            this.Controls.Add(this.hangerSizeValueBox);
            this.Controls.Add(this.hangerSizeCheckBox);
            this.Controls.Add(this.categoryValueBox);
            this.Controls.Add(this.selectionTableFlatButton);
            this.Controls.Add(this.steelValueBox);
            this.Controls.Add(this.steelCheckBox);
            this.Name = "SupportCreatePartsMaterialParameterPanel";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Shows the controls the chosen part has parameters for (steel size of material A, bolt
        /// material B, self weight, a category when the part has groups; the hanger size follows
        /// the category; their lists are the groups and the bolt sizes) and fits the panel's height to the lowest one shown. On the ribbon the
        /// selection table button is hidden.
        /// </summary>
        public void InitPanelDesign(bool isRibbon)
        {
            // TryGetValue serves only as a presence test here; value is a scratch output and is
            // never used.
            string value = null;
            bool steel = this.arg.TryGetValue("Material_a:Type", ref value);
            this.steelCheckBox.Visible = steel;
            this.steelValueBox.Visible = steel;
            this.bMaterialValueBox.Visible = this.arg.TryGetValue("Material_b:Diameter", ref value);
            this.bothCheckBox.Visible = this.arg.TryGetValue("UseOwnWeight", ref value);
            SupportPartsItem item = this.arg.GetSupportPartsItem();
            // The category list appears only when the part item exists and has at least one
            // subgroup.
            this.categoryValueBox.Visible = item != null && item.SubGroups.Count > 0;
            if (this.categoryValueBox.Visible)
            {
                this.categoryValueBox.Items.Clear();
                this.categoryValueBox.Items.AddRange(this.GetCategoryList());
            }
            // Both diameter boxes share one named value list, so the same names appear in both and
            // each parses back through GetHangerSizeToDouble.
            string[] bolts = this.GetHangerBoltList();
            this.bMaterialValueBox.Items.Clear();
            this.bMaterialValueBox.Items.AddRange(bolts);
            this.hangerSizeValueBox.Items.Clear();
            this.hangerSizeValueBox.Items.AddRange(bolts);
            if (isRibbon)
            {
                this.InitRibbonPanel();
            }
            // The height follows the lowest visible control plus a 3-pixel margin, so hidden rows
            // leave no gap. For example, a lowest bottom of 57 gives a height of 60.
            int bottom = 0;
            foreach (System.Windows.Forms.Control control in this.Controls)
            {
                if (control.Visible && control.Bottom > bottom)
                {
                    bottom = control.Bottom;
                }
            }
            this.Height = bottom + 3;
        }

        public virtual void AcquireParameters()
        {
            if (this.steelCheckBox.Visible)
            {
                // This box and the hanger size check box both read the same SizeCheck parameter.
                this.steelCheckBox.Checked = arg.GetPartsParametersBoolean("SizeCheck", false);
                // Setting Checked to its current value raises no CheckedChanged, so the handler is
                // called directly to sync the enabled state of the size boxes.
                this.SteelCheckBox_CheckedChanged(null, null);
            }
            if (this.steelValueBox.Visible)
            {
                this.steelValueBox.Value = GetSteelSizeText();
            }

            if (this.bMaterialValueBox.Visible)
            {
                // A missing diameter defaults to 8, which is shown as "M8".
                double sizeb = arg.GetPartsParametersDouble("Material_b:Diameter", 8.0);
                this.bMaterialValueBox.Value = GetHangerSizeToString(sizeb);
            }

            if (this.categoryValueBox.Visible)
            {
                this.categoryValueBox.Value = arg.GetPartsParameters("Group", "");
                // A stored group that is not in the list leaves no selection, so the first
                // category is selected instead.
                if (this.categoryValueBox.SelectedIndex < 0)
                {
                    this.categoryValueBox.SelectedIndex = 0;
                }
                // Called directly so the hanger size controls follow the chosen category even when
                // the value did not change.
                this.CategoryValueBox_ValueChanged(null, null);
            }

            // This runs whether or not the hanger controls are visible, so their state is ready if
            // a category change shows them.
            this.hangerSizeCheckBox.Checked = arg.GetPartsParametersBoolean("SizeCheck", false);
            this.HangerSizeCheckBox_CheckedChanged(null, null);
            var sizea = arg.GetPartsParametersDouble("Material_a:Diameter", 8.0);
            this.hangerSizeValueBox.Value = GetHangerSizeToString(sizea);

            if (this.bothCheckBox.Visible)
            {
                this.bothCheckBox.Checked = arg.GetPartsParametersBoolean("UseOwnWeight", false);
            }
        }

        public virtual void UpdateParameters()
        {
            if (this.steelCheckBox.Visible)
            {
				// When both size check boxes are visible, the hanger one is written later and its
				// value is the one kept.
				var parameterName = "SizeCheck";
				arg.SetPartsParameters(parameterName, this.steelCheckBox.Checked);
            }

            if (this.bMaterialValueBox.Visible)
            {
                arg.SetPartsParameters("Material_b:Type", "SteelOfBolt");
                {
					var parameterName = "Material_b:Diameter";
                	arg.SetPartsParameters(parameterName, GetHangerSizeToDouble(this.bMaterialValueBox.Value));
				}

                // For this key, material C mirrors the B bolt type and diameter.
                if (arg.Key.Equals("HangerSwingStopper"))
                {
                    arg.SetPartsParameters("Material_c:Type", "SteelOfBolt");
					var parameterName = "Material_c:Diameter";
                	arg.SetPartsParameters(parameterName, GetHangerSizeToDouble(this.bMaterialValueBox.Value));
                }

            }

            if (this.categoryValueBox.Visible)
            {
				var parameterName = "Group";
				arg.SetPartsParameters(parameterName, this.categoryValueBox.Value);
            }

            // For this key, the group is forced to the first subgroup key, overriding any category
            // written above. With no subgroups, it becomes an empty string.
            if (arg.Key.Equals("VerticalBand"))
            {
                SupportPartsItem item = arg.GetSupportPartsItem();
                string categoryKey = "";
                foreach (string key in item.SubGroups.Keys)
                {
					categoryKey = key;
                    break;
                }
				arg.SetPartsParameters("Group", categoryKey);
            }

            if (this.hangerSizeCheckBox.Visible)
            {
				var parameterName = "SizeCheck";
				arg.SetPartsParameters(parameterName, this.hangerSizeCheckBox.Checked);
            }

            if (this.hangerSizeValueBox.Visible)
            {
				var parameterName = "Material_a:Diameter";
				arg.SetPartsParameters(parameterName, GetHangerSizeToDouble(this.hangerSizeValueBox.Value));
            }

            if (this.bothCheckBox.Visible)
            {
				var parameterName = "UseOwnWeight";
				arg.SetPartsParameters(parameterName, this.bothCheckBox.Checked);
            }
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
        }

        private void InitRibbonPanel()
        {
            this.selectionTableFlatButton.Visible = false;
        }

        /// <summary>
        /// Category names are the subgroup keys in the dictionary's enumeration order. The first of
        /// them is also the fallback in CategoryValueBox_ValueChanged and for the VerticalBand key.
        /// </summary>
        private string[] GetCategoryList()
        {
            List<string> list = new List<string>();
            foreach (string key in arg.GetSupportPartsItem().SubGroups.Keys)
            {
                list.Add(key);
            }
            return list.ToArray();
        }

        private string[] GetHangerBoltList()
        {
			var listName = "InsertSize";
            return Application.ValueLists[listName].GetNameArray();
        }


        /// <summary>
        /// Drops the first character and parses the rest, so "M12" gives 12. The value needs at
        /// least one character for Substring(1).
        /// </summary>
        private double GetHangerSizeToDouble(string hagerSize)
        {
            return StringConvert.ToDouble(hagerSize.Substring(1));
        }

        /// <summary>
        /// The inverse of GetHangerSizeToDouble: 8.0 becomes "M8".
        /// </summary>
        private string GetHangerSizeToString(double hagerSize)
        {
            return "M" + hagerSize.ToString();
        }

        /// <summary>
        /// The dialog is created and loaded but never shown; it only formats the current steel size
        /// text from the arg.
        /// </summary>
        private string GetSteelSizeText()
        {
            SupportCreateSteelSizeSelectDialog dialog = new SupportCreateSteelSizeSelectDialog(arg);
            dialog.AcquireParameters();
            return dialog.GetSteelSizeText();
        }

        private void ShowSelectionTableDialog()
        {
            SupportCreateSelectionTableDialog dialog =
                new SupportCreateSelectionTableDialog(arg, this.bothCheckBox.Checked);
            dialog.AcquireParameters();

            // Under the named debug switch, the dialog opens modeless and owned by the main form.
            // Otherwise it is modal, with its size kept under the given key.
            if (Application.get_Debug("選定表"))
            {
                dialog.Show(Application.MainForm);
            }
            else
            {
                Application.ModalDialog.Show(dialog, "Cmd.Parts.SupportCreateSelectionTableDialog.Size");
            }
        }

        /// <summary>
        /// Copies the chosen steel size back when the drop-down dialog closes; a sender of any
        /// other type is ignored.
        /// </summary>
        private void SupportCreateSteelSizeSelectDialogClosed(object sender, EventArgs e)
        {
            SupportCreateSteelSizeSelectDialog dialog = sender as SupportCreateSteelSizeSelectDialog;
            if (dialog != null)
            {
                this.steelValueBox.Value = dialog.GetSteelSizeText();
            }
        }

        /// <summary>
        /// The bolt box follows the steel check only while it is shown; a hidden bolt box keeps its
        /// enabled state.
        /// </summary>
        private void SteelCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool boolean = this.steelCheckBox.Checked;
            this.steelValueBox.Enabled = boolean;
            if (this.bMaterialValueBox.Visible)
            {
                this.bMaterialValueBox.Enabled = boolean;
            }
        }

        private void SteelValueBox_DropDown(object sender, EventArgs e)
        {
            SupportCreateSteelSizeSelectDialog dialog =
                new SupportCreateSteelSizeSelectDialog(arg);

            Size size = dialog.Size;

            // Positions the dialog as a drop-down from the screen bounds of the value box's inner
            // box, sized to the dialog's own size.
            Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(
                steelValueBox.RectangleToScreen(steelValueBox.BoxBounds), size);

            dialog.Bounds = bounds;
            // The new value arrives only through this handler, because Show returns before the
            // user picks.
            dialog.Closed += new EventHandler(SupportCreateSteelSizeSelectDialogClosed);
            dialog.Show(this);
        }

        private void SelectionTableFlatButton_ButtonClick(object sender, EventArgs e)
        {
            this.ShowSelectionTableDialog();
        }

        /// <summary>
        /// The hanger size controls are shown only when the chosen category has the named diameter
        /// property. If the value matches no category, the first subgroup is used instead.
        /// </summary>
        private void CategoryValueBox_ValueChanged(object sender, EventArgs e)
        {
            PartsFolder category = null;
            SupportPartsItem supportItem = arg.GetSupportPartsItem();
            // Without a part item there are no categories, and the hanger controls keep their
            // current visibility.
            if (supportItem == null) return;
            
            if (!supportItem.SubGroups.TryGetValue(this.categoryValueBox.Value, out category))
            {
                foreach (PartsFolder folder in supportItem.SubGroups.Values)
                {
                    category = folder;
                    break;
                }
            }
            // An empty subgroup set leaves category null, so visibility stays unchanged.
            if (category == null) return;
            
            this.hangerSizeCheckBox.Visible
                = category.ContainsProperty("選定表[Material_a:Diameter]");
            this.hangerSizeValueBox.Visible
                = category.ContainsProperty("選定表[Material_a:Diameter]");
        }

        /// <summary>
        /// The hanger size can be edited only while its check box is ticked.
        /// </summary>
        private void HangerSizeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.hangerSizeValueBox.Enabled = this.hangerSizeCheckBox.Checked;
        }
    }    
}
