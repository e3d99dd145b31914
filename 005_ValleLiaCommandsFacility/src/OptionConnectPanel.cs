/*
 * Provides a settings panel where the user edits two lengths and picks one of four combo-box
 * entries, loading and saving them under fixed local-settings keys. The constructor must finish
 * building the controls before ImportSettings fills them and ExportSettings writes them back. Both
 * methods go through PipeFolderID, which converts between the combo-box index and a string ID. The
 * two length boxes are also registered for Enter-key focus movement.
 */
#pragma warning disable 1591

namespace ValleLia.Commands.Facility
{
    public class OptionConnectPanel : System.Windows.Forms.UserControl, ValleLia.Forms.ILocalSettingsPanel, ValleLia.Forms.IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineVerticalLength;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineFlatLength;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline;
        private System.ComponentModel.Container components;

        public OptionConnectPanel()
        {
            // initialized becomes true only if every step completes; on any exception the finally
            // block disposes the partly built control before the exception propagates.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont((System.Windows.Forms.ContainerControl)this);
                this.Text = "クイック結合";
                // The order of these four Add calls fixes the indexes 0 to 3 that PipeFolderID
                // maps to and from IDs.
                this.comboBoxWithHeadline.Items.Add((object)"スプリンクラーフレキ(乾式)");
                this.comboBoxWithHeadline.Items.Add((object)"スプリンクラーフレキ(湿式)");
                this.comboBoxWithHeadline.Items.Add((object)"スプリンクラーフレキ(感知)");
                this.comboBoxWithHeadline.Items.Add((object)"スプリンクラーフレキ(泡)");
                System.GC.KeepAlive((object)this);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    base.Dispose(true);
            }
        }

        private void DisposeComponents()
        {
            // When the components field was never assigned it stays null, and the container
            // dispose is skipped.
            System.ComponentModel.IContainer components = this.components;
            if (components != null)
                components.Dispose();
            System.GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Creates the child controls, applies their layout and text from the resource manager, and
        /// nests the combo box, label and both text boxes inside the group box. Layout is suspended
        /// around the whole setup so it is not recomputed after each change.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Facility.OptionConnectPanel));
            this.textBoxWithHeadlineVerticalLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineFlatLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxWithHeadline = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            componentResourceManager.ApplyResources((object)this.textBoxWithHeadlineVerticalLength, "textBoxWithHeadlineVerticalLength");
            this.textBoxWithHeadlineVerticalLength.Name = "textBoxWithHeadlineVerticalLength";
            this.textBoxWithHeadlineVerticalLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            componentResourceManager.ApplyResources((object)this.textBoxWithHeadlineFlatLength, "textBoxWithHeadlineFlatLength");
            this.textBoxWithHeadlineFlatLength.Name = "textBoxWithHeadlineFlatLength";
            this.textBoxWithHeadlineFlatLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            componentResourceManager.ApplyResources((object)this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add((System.Windows.Forms.Control)this.comboBoxWithHeadline);
            this.groupBox1.Controls.Add((System.Windows.Forms.Control)this.label1);
            this.groupBox1.Controls.Add((System.Windows.Forms.Control)this.textBoxWithHeadlineVerticalLength);
            this.groupBox1.Controls.Add((System.Windows.Forms.Control)this.textBoxWithHeadlineFlatLength);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            componentResourceManager.ApplyResources((object)this.comboBoxWithHeadline, "comboBoxWithHeadline");
            this.comboBoxWithHeadline.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadline.Name = "comboBoxWithHeadline";
            this.comboBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            componentResourceManager.ApplyResources((object)this.label1, "label1");
            this.label1.Name = "label1";
            componentResourceManager.ApplyResources((object)this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add((System.Windows.Forms.Control)this.groupBox1);
            this.Name = "OptionConnectPanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Index 0, 1 and 2 map to "100", "101" and "103". Any other index, including 3 and -1 when
        /// nothing is selected, gives "102". The setter sends any unrecognized string, such as null
        /// or "999", to index 3, so an unknown ID reads back as "102".
        /// </summary>
        public string PipeFolderID
        {
            get
            {
                if (this.comboBoxWithHeadline.SelectedIndex == 0)
                {
                    System.GC.KeepAlive((object)this);
                    return "100";
                }
                if (this.comboBoxWithHeadline.SelectedIndex == 1)
                {
                    System.GC.KeepAlive((object)this);
                    return "101";
                }
                if (this.comboBoxWithHeadline.SelectedIndex == 2)
                {
                    System.GC.KeepAlive((object)this);
                    return "103";
                }
                return "102";
            }
            set
            {
                if ("100" == value)
                    this.comboBoxWithHeadline.SelectedIndex = 0;
                else if ("101" == value)
                    this.comboBoxWithHeadline.SelectedIndex = 1;
                else if ("103" == value)
                    this.comboBoxWithHeadline.SelectedIndex = 2;
                else
                    this.comboBoxWithHeadline.SelectedIndex = 3;
                System.GC.KeepAlive((object)this);
            }
        }

        public virtual void ImportSettings(ValleLia.Application.LocalSettingsData data)
        {
            // Missing keys fall back to 100.0, 300.0 and "101"; the last selects index 1 through
            // the PipeFolderID setter.
            this.textBoxWithHeadlineVerticalLength.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.ConnectSprinklerVerticalLength", 100.0);
            this.textBoxWithHeadlineFlatLength.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.ConnectSprinklerFlatLength", 300.0);
            this.PipeFolderID = data.LocalSettings.GetString("StaticSettings.Facility.ConnectSprinklerPipeFolderID", "101");
            System.GC.KeepAlive((object)this);
        }

        public virtual void ExportSettings(
          ValleLia.Application.LocalSettingsData data,
          ValleLia.Forms.LocalSettingsStatus status)
        {
            // Each length is rounded first and stored only when positive, so a zero or negative
            // entry leaves the previously stored value unchanged. The folder ID is written every
            // time.
            double length = ValleLia.Math.Calc.Round(this.textBoxWithHeadlineVerticalLength.ValueDouble);
            if (length > 0.0)
                data.LocalSettings.set_Double("StaticSettings.Facility.ConnectSprinklerVerticalLength", length);
            length = ValleLia.Math.Calc.Round(this.textBoxWithHeadlineFlatLength.ValueDouble);
            if (length > 0.0)
                data.LocalSettings.set_Double("StaticSettings.Facility.ConnectSprinklerFlatLength", length);
            data.LocalSettings.set_String("StaticSettings.Facility.ConnectSprinklerPipeFolderID", this.PipeFolderID);
            System.GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Both hooks do nothing, so dialog updates and action messages leave this panel's controls
        /// as they are.
        /// </summary>
        public virtual void UpdatePanel(ValleLia.Forms.ILocalSettingsDialog dialog)
        {
        }

        public virtual void OnActionMessage(ValleLia.Forms.LocalSettingsPanelActionMessageArgs args)
        {
        }

        public virtual void MoveFocusByEnterKey(
          ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
            // Registers the flat length box before the vertical length box, both under group 0;
            // the combo box is not added to the list.
            list.Add((System.Windows.Forms.Control)this.textBoxWithHeadlineFlatLength, 0);
            list.Add((System.Windows.Forms.Control)this.textBoxWithHeadlineVerticalLength, 0);
            System.GC.KeepAlive((object)this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // The base Dispose sits in a finally block so it still runs if disposing the component
            // container throws.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
