/*
 * A borderless-then-sizable dialog that shows a checked list of names with check-all and
 * uncheck-all buttons and OK/Cancel. The caller first calls SetItems, which fills the list with
 * Checked, Indeterminate or Unchecked states and grows the form to fit. After the dialog closes,
 * the caller reads the states back with GetResult. The form's minimum size is fixed in the
 * constructor, before SetItems adds height.
 */
namespace ValleLia.Commands.Common
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using static ValleLia.Application;
    using ValleLia.Drawing;
    using ValleLia.Tools;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;

    public class SharedViewportNamesSettingDialog : System.Windows.Forms.Form
    {
        private ValleLia.Forms.Controls.CheckedListBox checkedListBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private ValleLia.Forms.Controls.FlatButton checkallButton;
        private ValleLia.Forms.Controls.FlatButton uncheckallButton;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Designer layout, with text and geometry taken from the form's resources. The list drives
        /// its own check-all and uncheck-all buttons. OK and Cancel close the dialog through their
        /// DialogResult, and Escape maps to cancelButton.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SharedViewportNamesSettingDialog));
            this.checkedListBox = new ValleLia.Forms.Controls.CheckedListBox();
            this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkedListBox
            // 
            resources.ApplyResources(this.checkedListBox, "checkedListBox");
            this.checkedListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.checkedListBox.CheckAllButton = this.checkallButton;
            this.checkedListBox.MultiSelectMode = false;
            this.checkedListBox.Name = "checkedListBox";
            this.checkedListBox.UncheckAllButton = this.uncheckallButton;
            // 
            // checkallButton
            // 
            resources.ApplyResources(this.checkallButton, "checkallButton");
            this.checkallButton.FlatStyle = false;
            this.checkallButton.Name = "checkallButton";
            this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // uncheckallButton
            // 
            resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
            this.uncheckallButton.FlatStyle = false;
            this.uncheckallButton.Name = "uncheckallButton";
            this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // SharedViewportNamesSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.checkallButton);
            this.Controls.Add(this.uncheckallButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.checkedListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SharedViewportNamesSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// If any step throws, the finally block disposes the partly built form before the
        /// exception propagates.
        /// </summary>
        public SharedViewportNamesSettingDialog()
        {

            bool isSuccess = false;
            try
            {
                //
                // Windows フォーム デザイナ サポートに必要です。
                //
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                // This replaces the designer's None border, so the user can resize the dialog.
                FormBorderStyle = FormBorderStyle.Sizable;

                // Captured after the DPI font setup, so the user cannot shrink the form below its
                // scaled designer size.
                System.Drawing.Size siz = this.Size;

                this.MinimumSize = siz;

                isSuccess = true;
            }
            finally
            {
                if (!isSuccess)
                {
                    base.Dispose(true);
                }
            }
        }

        #region Code
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        private void ReleaseComponents()
        {
            if (components != null)
                ((IDisposable)(components)).Dispose();
            GC.KeepAlive(this);
        }
        #endregion
        /// <summary>
        /// コントロールのサイズを調整する
        /// </summary>
        private void SetSize()
        {
            int maxHeight = DpiHelper.ToDevice(300);

            System.Drawing.Size borders = System.Windows.Forms.SystemInformation.BorderSize;
            int height = borders.Height * 2 + this.checkedListBox.Items.Count * this.checkedListBox.ItemHeight;
            if (height > maxHeight)
            {
                int itemCountInMaxHeight = maxHeight / this.checkedListBox.ItemHeight;
                height = this.checkedListBox.ItemHeight * itemCountInMaxHeight;
                height = height + borders.Height * 2;
            }
            this.Height = this.Height + height;
        }

        /// <summary>
        /// 値をセットする
        /// </summary>
        /// <param name="items"></param>
        /// <param name="checkedValue"></param>
        /// <param name="indeterminatedValue"></param>
        public void SetItems(List<string> items, List<string> checkedValue, List<string> indeterminatedValue)
        {
            System.Windows.Forms.CheckState state = System.Windows.Forms.CheckState.Unchecked;
            foreach (string item in items)
            {
                state = System.Windows.Forms.CheckState.Unchecked;
                if (checkedValue.Contains(item) == true)
                    state = System.Windows.Forms.CheckState.Checked;
                else if (indeterminatedValue.Contains(item) == true)
                    state = System.Windows.Forms.CheckState.Indeterminate;
                this.checkedListBox.Add(item, state);
            }
            SetSize();
        }
        /// <summary>
        /// Both ref lists are replaced with new lists rather than appended to. Unchecked items
        /// appear in neither, and values are returned as strings via ToString.
        /// </summary>
        public void GetResult(ref List<string> @checked, ref List<string> indeterminated)
        {
            @checked = new List<string>();
            indeterminated = new List<string>();
            for (int i = 0; i < this.checkedListBox.Items.Count; i++)
            {
                if (this.checkedListBox.get_ItemCheckState(i) == System.Windows.Forms.CheckState.Checked)
                    @checked.Add(this.checkedListBox.get_ItemValue(i).ToString());
                else if (this.checkedListBox.get_ItemCheckState(i) == System.Windows.Forms.CheckState.Indeterminate)
                    indeterminated.Add(this.checkedListBox.get_ItemValue(i).ToString());
            }

            GC.KeepAlive(this);
        }
    }
}
