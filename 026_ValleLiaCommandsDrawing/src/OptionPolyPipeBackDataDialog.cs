/*
 * Shows a modal dialog that collects a column type, a title and an optional sort order, and checks
 * the input when OK is pressed. The type list is filled from the PolyBackDataType value list.
 * Callers set and read the values through ColumnType, Title and SortOrderNo. Picking a type copies
 * its display text into the title.
 */
using ValleLia.Tools;
using ValleLia.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    public class OptionPolyPipeBackDataDialog : Form
    {
        public OptionPolyPipeBackDataDialog()
        {
            this.InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            // If the value list is missing, the type list stays empty.
            ValueList list = Application.ValueLists["PolyBackDataType"];
            if (null != list)
            {
                this.comboBoxWithHeadlineType.Items.AddRange(list.ToArray());
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // base.Dispose runs in the finally block, so it still runs when disposing the
            // components throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionPolyPipeBackDataDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.comboBoxWithHeadlineType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.textBoxWithHeadlineTitle = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineSortOrderNo = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // comboBoxWithHeadlineType
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineType, "comboBoxWithHeadlineType");
            this.comboBoxWithHeadlineType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineType.Name = "comboBoxWithHeadlineType";
            this.comboBoxWithHeadlineType.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineType_SelectedIndexChanged);
            // 
            // textBoxWithHeadlineTitle
            // 
            resources.ApplyResources(this.textBoxWithHeadlineTitle, "textBoxWithHeadlineTitle");
            this.textBoxWithHeadlineTitle.Name = "textBoxWithHeadlineTitle";
            // 
            // textBoxWithHeadlineSortOrderNo
            // 
            resources.ApplyResources(this.textBoxWithHeadlineSortOrderNo, "textBoxWithHeadlineSortOrderNo");
            this.textBoxWithHeadlineSortOrderNo.Name = "textBoxWithHeadlineSortOrderNo";
            this.textBoxWithHeadlineSortOrderNo.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // OptionPolyPipeBackDataDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.textBoxWithHeadlineSortOrderNo);
            this.Controls.Add(this.textBoxWithHeadlineTitle);
            this.Controls.Add(this.comboBoxWithHeadlineType);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionPolyPipeBackDataDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        public string ColumnType
        {
            get
            {
                return this.comboBoxWithHeadlineType.Value;
            }
            set
            {
                this.comboBoxWithHeadlineType.Value = value;
            }
        }

        public string Title
        {
            get
            {
                return this.textBoxWithHeadlineTitle.Text;
            }
            set
            {
                this.textBoxWithHeadlineTitle.Text = value;
            }
        }

        public int SortOrderNo
        {
            get
            {
                return this.textBoxWithHeadlineSortOrderNo.ValueInteger;
            }
            set
            {
                // Zero stands for no sort order: setting 0 clears the box instead of showing 0.
                if (value == 0)
                {
                    this.textBoxWithHeadlineSortOrderNo.Text = string.Empty;
                }
                else
                {
                    this.textBoxWithHeadlineSortOrderNo.ValueInteger = value;
                }
            }
        }

        /// <summary>
        /// buttonOK closes the form with OK through its DialogResult, so each failed check resets
        /// DialogResult to None to keep the dialog open. The checks run in order and only the first
        /// failure is reported.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            //入力チェック
            if (string.IsNullOrEmpty(this.ColumnType) == true)
            {
                ValleLia.Application.MessageBox.ShowError("項目を選択してください。", this.Text);
                this.DialogResult = DialogResult.None;
                return;
            }

            if(string.IsNullOrEmpty(this.Title) == true)
            {
                ValleLia.Application.MessageBox.ShowError("タイトルを入力してください。", this.Text);
                this.DialogResult = DialogResult.None;
                return;
            }

            // A blank sort order passes, but a filled one must be 1 or more, so an entry of 0 or
            // -2 is rejected.
            if (string.IsNullOrEmpty(this.textBoxWithHeadlineSortOrderNo.Text) == false && 1 > this.SortOrderNo)
            {
                ValleLia.Application.MessageBox.ShowError("並び順の優先順位の指定は1以上の数値もしくは空欄にしてください。", this.Text);
                this.DialogResult = DialogResult.None;
                return;
            }
        }

        private void comboBoxWithHeadlineType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This overwrites any typed title with the chosen type's text, so a custom title has
            // to be entered after the type is picked.
            this.Title = this.comboBoxWithHeadlineType.Text;
        }

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineType;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineTitle;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineSortOrderNo;
        private System.ComponentModel.Container components = null;
    }
}
