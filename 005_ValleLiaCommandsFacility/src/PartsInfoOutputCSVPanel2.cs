/*
 * Provides a Windows Forms panel for the parts list output command, with a two-entry drop-down and
 * two check boxes. AcquireParameters fills the controls from the shared Parameters store, and
 * UpdateParameters writes them back under the same keys, so the two form a round trip. IsSJis,
 * IsHtmlOutout and IsOpenDir read the current control state for the caller.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 部品表出力のパラメーター入力パネルです.
    /// </summary>
    public class PartsInfoOutputCSVPanel2 : UserControl, ICommandChildPanel
    {
        private CheckBox checkBoxSaveCode;
        private CheckBox checkBoxDir;
        private CheckBox checkBoxHtml;
        private Label label1;
        private ComboBox comboBoxText;
        private Container components = null;

        public PartsInfoOutputCSVPanel2() : base()
        {
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.Text = "保存方法";
            }
            catch
            {
                // If setup throws, the partly built control is disposed before the exception is
                // rethrown.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// The drop-down's two entries come from resources. Their order matters, because IsSJis and
        /// the stored setting both depend on the selected index.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PartsInfoOutputCSVPanel2));
            this.checkBoxDir = new CheckBox();
            this.checkBoxHtml = new CheckBox();
            this.label1 = new Label();
            this.comboBoxText = new ComboBox();
            this.SuspendLayout();
            // 
            // checkBoxDir
            // 
            resources.ApplyResources(this.checkBoxDir, "checkBoxDir");
            this.checkBoxDir.Name = "checkBoxDir";
            this.checkBoxDir.UseVisualStyleBackColor = true;
            // 
            // checkBoxHtml
            // 
            resources.ApplyResources(this.checkBoxHtml, "checkBoxHtml");
            this.checkBoxHtml.Name = "checkBoxHtml";
            this.checkBoxHtml.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxText
            // 
            resources.ApplyResources(this.comboBoxText, "comboBoxText");
            this.comboBoxText.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxText.FormattingEnabled = true;
            this.comboBoxText.Items.AddRange(new object[] {
            resources.GetString("comboBoxText.Items"),
            resources.GetString("comboBoxText.Items1")});
            this.comboBoxText.Name = "comboBoxText";
            // 
            // this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBoxText);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxHtml);
            this.Controls.Add(this.checkBoxDir);
            this.Name = "PartsInfoOutputCSVPanel2";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public bool IsSJis
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // Index 0 gives true; index 1, or -1 when nothing is selected, gives false.
                return this.comboBoxText.SelectedIndex == 0;
            }
        }

        public bool IsHtmlOutout
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return this.checkBoxHtml.Checked;
            }
        }

        public bool IsOpenDir
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return this.checkBoxDir.Checked;
            }
        }

        public virtual void AcquireParameters()
        {
            const string cc = "CmdPanel.Facility.PartsInfoOutputCSVPanel2.";
            // The stored flag is inverted relative to IsSJis: true selects index 1 and false
            // selects index 0. With no stored value, the default true gives index 1, so IsSJis
            // starts out false.
            this.comboBoxText.SelectedIndex = Parameters.GetBoolean(cc + "comboBoxText", true) ? 1 : 0;
            this.checkBoxHtml.Checked = Parameters.GetBoolean(cc + "checkBoxHtml", true);
            this.checkBoxDir.Checked = Parameters.GetBoolean(cc + "checkBoxDir", true);
        }
        public virtual void UpdateParameters()
        {
            const string cc = "CmdPanel.Facility.PartsInfoOutputCSVPanel2.";
            // Only index 1 saves true, so index 0 and -1 both save false, and the next load then
            // selects index 0.
            Parameters.set_Boolean(cc + "comboBoxText", this.comboBoxText.SelectedIndex == 1);
            Parameters.set_Boolean(cc + "checkBoxHtml", this.checkBoxHtml.Checked);
            Parameters.set_Boolean(cc + "checkBoxDir", this.checkBoxDir.Checked);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    // Running this in finally means the base cleanup still happens if disposing
                    // components throws.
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
