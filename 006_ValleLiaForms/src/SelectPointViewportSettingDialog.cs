/*
 * Provides a small borderless drop-down panel for viewport point-selection settings: whether
 * points are revised on paper, and an optional base angle chosen in an editable angle combo box.
 * The combo box is filled from a most-recent-first angle history kept in Parameters under numbered
 * keys, and SaveBaseAngleHistory or the static AddBaseAngleHistory rewrite that history with the
 * chosen angle moved to the front. The split button and its menu record whether the caller should
 * next designate the base angle by a line or by points, then close the form. The form registers
 * itself with FormManager as a drop-down when shown and removes itself when closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;

namespace ValleLia.Forms
{
    public class SelectPointViewportSettingDialog : System.Windows.Forms.Form, IHelpTopic
    {
        private System.Windows.Forms.CheckBox onPaperCheckBox;
        private System.Windows.Forms.CheckBox baseAngleCheckBox;
        private ComboBoxWithHeadline baseAngleComboBox;
        /// <summary>
        /// Angles read from Parameters, newest first; the combo box items are string copies made
        /// from them at load time.
        /// </summary>
        private List<double> baseAngleHistory;
        private HelpIcon helpIcon1;
        private CommandSplitButton selectLineButton;
        private ContextMenuStrip selectLineButtonMenu;
        private ToolStripMenuItem selectPointToolStripMenu;
        
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Tells the caller how the base angle should be designated after the dialog closes; Line
        /// and Points share the values of LineDesignation and PointsDesignation.
        /// </summary>
        public enum NeedsBaseAngleDesignationType
        {
            None,
            LineDesignation,
            PointsDesignation,
            Line = LineDesignation,
            Points = PointsDesignation,
        }

        /// <summary>
        /// Stays None unless the split button or its menu item is clicked, so closing by Enter or
        /// Escape reports None.
        /// </summary>
        private NeedsBaseAngleDesignationType needsBaseAngleDesignation;
        
        public SelectPointViewportSettingDialog()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            // Replaces the None border style set in InitializeComponent, so the form ends up as a
            // fixed tool window.
            FormBorderStyle = FormBorderStyle.FixedToolWindow;

            DpiHelper.SetupDefaultFont(this);

            // Must run after InitializeComponent, because it adds items to the combo box created
            // there.
            LoadBaseAngleHistory();

            needsBaseAngleDesignation = NeedsBaseAngleDesignationType.None;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPointViewportSettingDialog));
            this.onPaperCheckBox = new System.Windows.Forms.CheckBox();
            this.baseAngleCheckBox = new System.Windows.Forms.CheckBox();
            this.baseAngleComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.selectLineButton = new ValleLia.Forms.Controls.CommandSplitButton();
            this.selectLineButtonMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectPointToolStripMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.selectLineButtonMenu.SuspendLayout();
            this.SuspendLayout();
            //
            // onPaperCheckBox
            //
            resources.ApplyResources(this.onPaperCheckBox, "onPaperCheckBox");
            this.onPaperCheckBox.Name = "onPaperCheckBox";
            this.onPaperCheckBox.UseVisualStyleBackColor = true;
            //
            // baseAngleCheckBox
            //
            resources.ApplyResources(this.baseAngleCheckBox, "baseAngleCheckBox");
            this.baseAngleCheckBox.Checked = true;
            this.baseAngleCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.baseAngleCheckBox.Name = "baseAngleCheckBox";
            this.baseAngleCheckBox.UseVisualStyleBackColor = true;
            this.baseAngleCheckBox.CheckedChanged += new System.EventHandler(this.BaseAngleCheckBox_CheckedChanged);
            //
            // baseAngleComboBox
            //
            resources.ApplyResources(this.baseAngleComboBox, "baseAngleComboBox");
            this.baseAngleComboBox.Name = "baseAngleComboBox";
            this.baseAngleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
            this.baseAngleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
            //
            // helpIcon1
            //
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "SelectPointViewportSettingDialog";
            //
            // selectLineButton
            //
            resources.ApplyResources(this.selectLineButton, "selectLineButton");
            this.selectLineButton.DropDownStyle = ValleLia.Forms.Controls.CommandSplitButton.DropDownStyleFlags.Menu;
            this.selectLineButton.FlatStyle = false;
            this.selectLineButton.HelpTopic = null;
            this.selectLineButton.Name = "selectLineButton";
            this.selectLineButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
            this.selectLineButton.DropDownButtonClick += new System.EventHandler(this.SelectLineButton_DropDownButtonClick);
            this.selectLineButton.ButtonClick += new System.EventHandler(this.SelectLineButton_ButtonClick);
            //
            // selectLineButtonMenu
            //
            resources.ApplyResources(this.selectLineButtonMenu, "selectLineButtonMenu");
            this.selectLineButtonMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectPointToolStripMenu});
            this.selectLineButtonMenu.Name = "selectLineButtonMenu";
            //
            // selectPointToolStripMenu
            //
            resources.ApplyResources(this.selectPointToolStripMenu, "selectPointToolStripMenu");
            this.selectPointToolStripMenu.Name = "selectPointToolStripMenu";
            this.selectPointToolStripMenu.Click += new System.EventHandler(this.SelectPointToolStripMenu_Click);
            //
            // SelectPointViewportSettingDialog
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.selectLineButton);
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.baseAngleCheckBox);
            this.Controls.Add(this.baseAngleComboBox);
            this.Controls.Add(this.onPaperCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectPointViewportSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.selectLineButtonMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public bool EnabledPointReviseOnPaper
        {
            get
            {
                return onPaperCheckBox.Enabled;
            }
            set
            {
                onPaperCheckBox.Enabled = value;
            }
        }

        public bool PointReviseOnPaper
        {
            get
            {
                return onPaperCheckBox.Checked;
            }
            set
            {
                onPaperCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Reads and writes the check state of the base angle check box; setting a different value
        /// raises CheckedChanged, which enables or disables the angle combo box to match.
        /// </summary>
        public bool EnabledPointReviseBaseAngle
        {
            get
            {
                return baseAngleCheckBox.Checked;
            }
            set
            {
                baseAngleCheckBox.Checked = value;
            }
        }

        public double PointReviseBaseAngle
        {
            get
            {
                return baseAngleComboBox.ValueDouble;
            }
            set
            {
                baseAngleComboBox.ValueDouble = value;
            }
        }

        public NeedsBaseAngleDesignationType NeedsBaseAngleDesignation
        {
            get
            {
                return needsBaseAngleDesignation;
            }
        }

        public virtual string GetHelpTopic()
        {
            return "Cmd.Drawing.ViewportBaseAngle";
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            FormManager.Remove(this);
        }

        /// <summary>
        /// Enter and Escape both close the form and return true so the key goes no further; neither
        /// sets a DialogResult, so the caller reads the properties the same way after either key.
        /// </summary>
        protected override Boolean ProcessDialogKey(Keys keyData)
        {
            if ((keyData == Keys.Return))
            {
                Close();
                return true;
            }
            else if ((keyData == Keys.Escape))
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        public void LoadBaseAngleHistory()
        {
            // An absent or zero count yields the single entry 0, and a missing numbered key also
            // reads as 0.
            baseAngleHistory = new List<double>();
            string keyString = "SelectPointViewportSettingDialog.History.Count";
            int count = Parameters.GetInt32(keyString, 0);
            if (count == 0)
            {
                baseAngleHistory.Add(0);
            }
            else
            {
                int i;
                for (i = 0; i < count; i++)
                {
                    keyString = "SelectPointViewportSettingDialog.History." + i.ToString();
                    double angle = Parameters.GetDouble(keyString, 0);
                    baseAngleHistory.Add(angle);
                }
            }
            foreach (double angle in baseAngleHistory)
            {
                // Each item is the angle's default ToString text in the current culture.
                baseAngleComboBox.Items.Add(angle.ToString());
            }
        }

        public void SaveBaseAngleHistory()
        {
            double angle = baseAngleComboBox.ValueDouble;
            // Remove drops only the first equal entry and Insert puts the value at the front; e.g.
            // history [0, 45, 90] with value 45 becomes [45, 0, 90].
            baseAngleHistory.Remove(angle);
            baseAngleHistory.Insert(0, angle);
            int count = baseAngleHistory.Count;
            // At most ten entries are written: with eleven in the list only indexes 0 to 9 are
            // stored, and the count key bounds what is read back, so numbered keys beyond it are
            // ignored.
            count = ((count <= 10) ? count : 10);
            string keyString = "SelectPointViewportSettingDialog.History.Count";
            Parameters.set_Int32(keyString, count);
            int i;
            for (i = 0; i < count; i++)
            {
                keyString = "SelectPointViewportSettingDialog.History." + i.ToString();
                Parameters.set_Double(keyString, baseAngleHistory[i]);
            }
        }

        /// <summary>
        /// Performs the same load, move-to-front and capped write as the instance methods, but on a
        /// local list with the given angle, so history can be updated without a dialog or its combo
        /// box.
        /// </summary>
        public static void AddBaseAngleHistory(double angle)
        {
            List<double> baseAngleHistory = new List<double>();
            string keyString = "SelectPointViewportSettingDialog.History.Count";
            int count = Parameters.GetInt32(keyString, 0);
            if (count == 0)
            {
                baseAngleHistory.Add(0);
            }
            else
            {
                int i;
                for (i = 0; i < count; i++)
                {
                    keyString = "SelectPointViewportSettingDialog.History." + i.ToString();
                    double a = Parameters.GetDouble(keyString, 0);
                    baseAngleHistory.Add(a);
                }
            }
            baseAngleHistory.Remove(angle);
            baseAngleHistory.Insert(0, angle);
            count = baseAngleHistory.Count;
            count = ((count <= 10) ? count : 10);
            keyString = "SelectPointViewportSettingDialog.History.Count";
            Parameters.set_Int32(keyString, count);
            int j;
            for (j = 0; j < count; j++)
            {
                keyString = "SelectPointViewportSettingDialog.History." + j.ToString();
                Parameters.set_Double(keyString, baseAngleHistory[j]);
            }
        }

        private void BaseAngleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            baseAngleComboBox.Enabled = baseAngleCheckBox.Checked;
        }

        private void SelectLineButton_ButtonClick(object sender, EventArgs e)
        {
            // The plain button click asks for line designation; point designation is offered only
            // through the drop-down menu.
            needsBaseAngleDesignation = NeedsBaseAngleDesignationType.LineDesignation;
            Close();
        }

        private void SelectLineButton_DropDownButtonClick(object sender, EventArgs e)
        {
            CommandSplitButton button = this.selectLineButton;
            // Opens the menu at x 0 and y equal to the button height, directly below the button's
            // left edge.
            this.selectLineButtonMenu.Show(button, 0, selectLineButton.Height);
        }

        private void SelectPointToolStripMenu_Click(object sender, EventArgs e)
        {
            needsBaseAngleDesignation = NeedsBaseAngleDesignationType.PointsDesignation;
            Close();
        }
    }
}
